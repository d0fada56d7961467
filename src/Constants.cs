/*
 * Byte constants for the namespace: one-byte tag codes under the existing response-data heading,
 * lengths for many of those tags, and one control byte.
 */
namespace DorlaTra
{
    /// <summary>
    /// Holds only const members, which the compiler copies into each place that uses them, so
    /// callers in other assemblies keep old values until rebuilt.
    /// </summary>
    public class Constants
    {
        //CHANGE TAGS FOR RESPONSE DATA

        public const byte FIELD_MAC_ADDRESS = 0x01;
        public const byte FIELD_IP_ADDRESS = 0x02;
        public const byte FIELD_NETMASK = 0x03;
        public const byte FIELD_FIRMWARE_VERSION = 0x08;
        public const byte FIELD_RESULT_MESSAGE = 0x09;
        public const byte FIELD_RESULT_FLAG = 0x0a;
        public const byte FIELD_DEFAULT_GATEWAY = 0x0b;
        public const byte FIELD_CONFIG_ERROR = 0x0c;
        public const byte FIELD_DEVICE_NAME = 0x0d;
        public const byte FIELD_REAL_PORT_NUM = 0x0e;
        public const byte FIELD_DHCP_ENABLED = 0x10;
        public const byte FIELD_ERROR_CODE = 0x11;
        public const byte FIELD_SERIAL_PORT_CNT = 0x12;
        public const byte FIELD_ENCRYPTED_REAL_PORT_NUM = 0x13;

        /// <summary>
        /// Each length pairs with the tag of the same suffix, e.g. FIELDLEN_IP_ADDRESS with
        /// FIELD_IP_ADDRESS; FIRMWARE_VERSION, RESULT_MESSAGE and DEVICE_NAME have no length here.
        /// </summary>
        public const byte FIELDLEN_MAC_ADDRESS = 6;
        public const byte FIELDLEN_IP_ADDRESS = 4;
        public const byte FIELDLEN_NETMASK = 4;
        public const byte FIELDLEN_RESULT_FLAG = 1;
        public const byte FIELDLEN_DEFAULT_GATEWAY = 4;
        public const byte FIELDLEN_CONFIG_ERROR = 2;
        public const byte FIELDLEN_REAL_PORT_NUM = 4;
        public const byte FIELDLEN_DHCP_ENABLED = 1;
        public const byte FIELDLEN_ERROR_CODE = 1;
        public const byte FIELDLEN_SERIAL_PORT_CNT = 1;
        public const byte FIELDLEN_ENCRYPTED_REAL_PORT_NUM = 4;

        public const byte CONTROL_B = 0x02; //STX
    }
}
