/*
 * Turns integer error codes from the native Modbus master library into text, and names those codes
 * as constants. getBusProtocolErrorText passes a code to the library's mbusMaster_getErrorText
 * export and reads the returned pointer as a UTF-16 string. The private constructor stops
 * instances, so callers use the static method and constants directly.
 */
using System;
using System.Runtime.InteropServices;

namespace DorlaTra.Modbus
{
    /// <summary>
    /// Contains the possible error codes which Modbus Mons may return in an error.
    /// </summary>
    public class BusProtocolErrors
    {
        /// <summary>
        /// Private constructor, static usage only
        /// </summary>
        private BusProtocolErrors()
        {
        }

        /// <summary>
        /// Retrieve the error text for a specific error
        /// </summary>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public static string getBusProtocolErrorText(int errCode)
        {
            // PtrToStringUni reads UTF-16 characters up to the first null terminator, and gives
            // null if the native call returns IntPtr.Zero.
            return Marshal.PtrToStringUni(mbusMaster_getErrorText(errCode));
        }
        [DllImport("libmbusmaster.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr mbusMaster_getErrorText(int errCode);

        /// <summary>
        /// Codes sit in bands: 64 and 128 are the class values, just below their members, e.g.
        /// FTALK_IO_ERROR is 65 and FTALK_CHECKSUM_ERROR is 129, and 160–164 are the Modbus
        /// exception responses.
        /// </summary>
        public const int FTALK_BUS_PROTOCOL_ERROR_CLASS = 128;
        public const int FTALK_CHECKSUM_ERROR = 129;
        public const int FTALK_CONNECTION_WAS_CLOSED = 69;
        public const int FTALK_EVALUATION_EXPIRED = 3;
        public const int FTALK_FILEDES_EXCEEDED = 73;
        public const int FTALK_ILLEGAL_ARGUMENT_ERROR = 1;
        public const int FTALK_ILLEGAL_STATE_ERROR = 2;
        public const int FTALK_INVALID_FRAME_ERROR = 130;
        public const int FTALK_INVALID_REPLY_ERROR = 131;
        public const int FTALK_IO_ERROR = 65;
        public const int FTALK_IO_ERROR_CLASS = 64;
        public const int FTALK_LISTEN_FAILED = 72;
        public const int FTALK_MBUS_EXCEPTION_RESPONSE = 160;
        public const int FTALK_MBUS_ILLEGAL_ESS_RESPONSE = 162;
        public const int FTALK_MBUS_ILLEGAL_FUNCTION_RESPONSE = 161;
        public const int FTALK_MBUS_ILLEGAL_VALUE_RESPONSE = 163;
        public const int FTALK_MBUS_SLAVE_FAILURE_RESPONSE = 164;
        public const int FTALK_OPEN_ERR = 66;
        public const int FTALK_PORT_ALREADY_BOUND = 71;
        public const int FTALK_PORT_ALREADY_OPEN = 67;
        public const int FTALK_PORT_NO_ACCESS = 74;
        public const int FTALK_PORT_NOT_AVAIL = 75;
        public const int FTALK_REPLY_TIMEOUT_ERROR = 132;
        public const int FTALK_SEND_TIMEOUT_ERROR = 133;
        public const int FTALK_SOCKET_LIB_ERROR = 70;
        public const int FTALK_SUCCESS = 0;
        public const int FTALK_TCPIP_CONNECT_ERR = 68;
    }
}
