/*
 * A Modbus ASCII master protocol object: each constructor asks libmbusmaster.dll for a native
 * protocol handle and stores it in the inherited mbusHdl field. The second constructor first
 * copies the serial port settings into inherited fields. A zero handle from the native call is
 * raised as OutOfMemoryException, so every constructed instance holds a nonzero handle.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;

namespace DorlaTra.Modbus
{
    /// <summary>
    /// Summary description for modbusMasterAscii.
    /// </summary>
    public class MbusAsciiMasterProtocol : MbusSerialMasterProtocol
    {
        #region Constructor
        /// <summary>
        /// The native factory takes no arguments, so the port settings are not passed to it when
        /// the handle is created.
        /// </summary>
        [DllImport("libmbusmaster.dll", EntryPoint = "mbusMaster_createAsciiProtocol")]
        static extern IntPtr mbusMaster_createAsciiProtocol();

        /// <summary>
        /// Constructor
        /// </summary>
        public MbusAsciiMasterProtocol()
        {
            // setup
            mbusHdl = mbusMaster_createAsciiProtocol();

            if (mbusHdl.Equals(IntPtr.Zero))
            {
                throw new OutOfMemoryException("Instanciation of protocol object failed");
            }
        }

        /// <summary>
        /// constructor...
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="baudRate"></param>
        /// <param name="dataBits"></param>
        /// <param name="stopBits"></param>
        /// <param name="parity"></param>
        public MbusAsciiMasterProtocol(
            string portName,
            int baudRate,
            int dataBits,
            int stopBits,
            int parity)
        {
            fPortName = portName;
            fBaudRate = baudRate;
            fDataBits = dataBits;
            fStopBits = stopBits;
            fParity = parity;

            // setup
            mbusHdl = mbusMaster_createAsciiProtocol();

            if (mbusHdl.Equals(IntPtr.Zero))
            {
                throw new OutOfMemoryException("Instanciation of protocol object failed");
            }
        }
        #endregion

    }
}
