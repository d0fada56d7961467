using System;
using System.Runtime.InteropServices;

namespace DorlaTra.Modbus
{
    /// <summary>
    /// Adds serial line settings. They are held in fields and only reach native code when
    /// openProtocol is called.
    /// </summary>
    public abstract class MbusSerialMasterProtocol : MbusMasterFunctions
    {
        /// <summary>
        /// These values are passed unchanged to the native open call and must match what it
        /// expects. Parity is 0 for none, 1 for odd and 2 for even.
        /// </summary>
        public const int SER_DATABITS_7 = 7;
        public const int SER_DATABITS_8 = 8;
        public const int SER_PARITY_EVEN = 2;
        public const int SER_PARITY_NONE = 0;
        public const int SER_PARITY_ODD = 1;
        public const int SER_STOPBITS_1 = 1;
        public const int SER_STOPBITS_2 = 2;
        /// <summary>
        /// Defaults used by the parameterless openProtocol: COM1, 9600 baud, 8 data bits, no
        /// parity, 1 stop bit.
        /// </summary>
        protected int fBaudRate = 9600;
        protected int fDataBits = 8;
        protected int fParity = SER_PARITY_NONE;
        protected string fPortName = "COM1";
        protected int fStopBits = SER_STOPBITS_1;

        [DllImport("libmbusmaster.dll")]
        unsafe static extern int mbusMaster_enableRs485Mode(IntPtr mbusHdl, int rtsDelay);
        /// <summary>
        /// Declared Unicode so the port name is marshalled as a UTF-16 string.
        /// </summary>
        [DllImport("libmbusmaster.dll", CharSet = CharSet.Unicode)]
        unsafe static extern int mbusMaster_openSerialProtocol(IntPtr mbusHdl,
            string portName, int baudRate, int dataBits, int stopBits, int parity);

        /// <summary>
        /// Enable RS/485 mode of serial port. This method may not be available on every Windows CE host. Throws no exception but return -1
        /// on error.
        /// </summary>
        /// <param name="rtsDelay">Set this to zero when using RS/485 driver modules with a reliable automatic 
        /// transmit / receive switching. Give time for disabling the RS/485 driver after int-character in milliseconds
        /// when the RTS pin is not connected.
        /// </param>
        /// <returns>0 on succes / -1 on failure</returns>
        public int enableRs485Mode(int rtsDelay)
        {
            // Returns -1 rather than throwing when the host lacks RS-485 support.
            return mbusMaster_enableRs485Mode(mbusHdl, rtsDelay);
        }

        /// <summary>
        /// Execute protocol specific open function. Usually this is used to open a socket or port.
        /// </summary>
        /// <returns>0 on success</returns>
        public int openProtocol()
        {
            // Opens with the settings currently in the fields, including any changed through the
            // properties.
            return mbusMaster_openSerialProtocol(mbusHdl, fPortName, fBaudRate, fDataBits, fStopBits, fParity);
        }

        /// <summary>
        /// Execute protocol specific open function. Usually this is used to open a socket or port. This method allows
        /// to customize port name and baudrate.
        /// </summary>
        /// <returns>0 on success</returns>
        public int openProtocol(string portName, int baudRate)
        {
            // The fields are overwritten before opening, so the new port and baud rate stay in
            // effect for later parameterless opens even if this open fails.
            this.fPortName = portName;
            this.fBaudRate = baudRate;
            return mbusMaster_openSerialProtocol(mbusHdl, fPortName, fBaudRate, fDataBits, fStopBits, fParity);
        }

        /// <summary>
        /// Execute protocol specific open function. Usually this is used to open a socket or port. This method allows
        /// to customize port name and baudrate.
        /// </summary>
        /// <returns>0 on success</returns>
        public int openProtocol(string portName, int baudRate, int dataBits, int stopBits, int parity)
        {
            // All five settings are stored before the call and persist after a failed open. Values
            // are not validated against the SER_ constants.
            this.fPortName = portName;
            this.fBaudRate = baudRate;
            this.fDataBits = dataBits;
            this.fStopBits = stopBits;
            this.fParity = parity;
            return mbusMaster_openSerialProtocol(mbusHdl, fPortName, fBaudRate, fDataBits, fStopBits, fParity);
        }

        ///<summary>Set/Query the serial port baudrate.
        /// Deprecated, use open and closeProtocol().
        /// </summary>
        public int baudRate
        {
            // Changing this has no effect on a port that is already open. It applies at the next
            // openProtocol.
            set
            {
                fBaudRate = value;
            }
            get
            {
                return fBaudRate;
            }
        }

        ///<summary>Set/Query the number of data bits to use for serial communications.
        /// Deprecated, use open and closeProtocol().
        /// </summary>
        public int dataBits
        {
            set
            {
                fDataBits = value;
            }
            get
            {
                return fDataBits;
            }
        }

        ///<summary>Set/Query the serial port parity configuration.
        /// Deprecated, use open and closeProtocol().
        /// </summary>
        public int parity
        {
            set
            {
                fParity = value;
            }
            get
            {
                return fParity;
            }
        }

        ///<summary>Set/Query the name of the serial port the instance will open when opening is requested (e.g. "COM1" for no.1)
        /// Deprecated, use open and closeProtocol().
        /// </summary>
        public string portName
        {
            // Stored only. It takes effect at the next parameterless openProtocol.
            set
            {
                fPortName = value;
            }
            get
            {
                return fPortName;
            }
        }

        ///<summary>Set/Query the number of stop bits to use for serial communications (1 or 2)
        /// Deprecated, use open and closeProtocol().
        /// </summary>
        public int stopBits
        {
            // Not range-checked. Values other than SER_STOPBITS_1 or SER_STOPBITS_2 are passed to
            // the native open unchanged.
            set
            {
                fStopBits = value;
            }
            get
            {
                return fStopBits;
            }
        }
    }
}
