using System;
using System.Runtime.InteropServices;

namespace DorlaTra.Modbus
{
    /// <summary>
    /// MbusRtuOverTcpMasterProtocol is a sub-protocol of MbusTcpMasterProtocol which is used
    /// to connect a Firewave or OL3000 device to a DigaCom
    /// </summary>
    public class MbusRtuOverTcpMasterProtocol : MbusTcpMasterProtocol
    {
        /// <summary>
        /// A third-party DLL is used for this function call, which creates an Modbus Mon TCP/IP protocol.
        /// </summary>
        /// <returns></returns>
        [DllImport("libmbusmaster.dll")]
        private static extern IntPtr mbusMaster_createRtuOverTcpProtocol();

        /// <summary>
        /// Releases the TCP protocol that the base constructor created before this one replaces it.
        /// </summary>
        [DllImport("libmbusmaster.dll")]
        private static extern void mbusMaster_destroyProtocol(IntPtr mbusHdl);

        /// <summary>
        /// Default constructor for the protocol.
        /// </summary>
        public MbusRtuOverTcpMasterProtocol()
        {
            // Defaults to loopback on port 1100. A zero handle means the native library could not
            // create the protocol, reported as OutOfMemoryException after host and port are
            // already set.
            mbusMaster_destroyProtocol(mbusHdl);
            mbusHdl = mbusMaster_createRtuOverTcpProtocol();
            fHostName = "127.0.0.1";
            setPort(1100);
            if (mbusHdl.Equals(IntPtr.Zero))
            {
                throw new OutOfMemoryException("Instanciation of protocol object failed");
            }
        }

        /// <summary>
        /// Constructor for the protocol.
        /// </summary>
        public MbusRtuOverTcpMasterProtocol(string hostName, short portNumber)
        {
            // Same as the default constructor, with the caller's host and port. The port is a
            // short, so values above 32767 cannot be passed.
            mbusMaster_destroyProtocol(mbusHdl);
            mbusHdl = mbusMaster_createRtuOverTcpProtocol();
            fHostName = hostName;
            setPort(portNumber);
            if (mbusHdl.Equals(IntPtr.Zero))
            {
                throw new OutOfMemoryException("Instanciation of protocol object failed");
            }
        }
    }
}
