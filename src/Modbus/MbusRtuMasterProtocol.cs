using System;
using System.Runtime.InteropServices;

namespace DorlaTra.Modbus
{
    /// <summary>
    /// Concrete RTU master. It supplies the native handle that the base classes rely on.
    /// </summary>
    public class MbusRtuMasterProtocol : MbusSerialMasterProtocol
    {
        [DllImport("libmbusmaster.dll")]
        private static extern IntPtr mbusMaster_createRtuProtocol();

        ///<summary>Create instance of object with default parameter settings.
        /// An exception is raised by the constructor if the instantiation fails.
        /// </summary>
        public MbusRtuMasterProtocol()
            : base()
        {
            // The handle is created after the base constructor has already applied the defaults. A
            // zero handle means native creation failed and is reported as OutOfMemoryException.
            mbusHdl = mbusMaster_createRtuProtocol();
            if (mbusHdl.Equals(System.IntPtr.Zero))
            {
                throw new OutOfMemoryException("Instanciation of protocol object failed");
            }
        }

        ///<summary>Create instance of object with customized parameter settings
        /// </summary>
        public MbusRtuMasterProtocol(string portName, int baudRate, int dataBits, int stopBits, int parity) : base()
        {
            // The serial settings are stored before the handle is created. They are only used when
            // openProtocol is called, so construction never opens the port.
            this.fPortName = portName;
            this.fBaudRate = baudRate;
            this.fDataBits = dataBits;
            this.fStopBits = stopBits;
            this.fParity = parity;
            mbusHdl = mbusMaster_createRtuProtocol();
            // On failure mbusHdl stays zero, so the finalizer skips destroyProtocol for this
            // partly built object.
            if (mbusHdl.Equals(System.IntPtr.Zero))
            {
                throw new OutOfMemoryException("Instanciation of protocol object failed");
            }
        }
    }
}
