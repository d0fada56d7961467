using System;
using System.Xml.Serialization;

namespace DorlaTra
{
    /// <summary>
    /// A CommandType is a container for storing Modbus Mons parameters which are
    /// used to read/write registers from an OL3000 or Firwave device. A configuration
    /// file is used to store a list of CommandType objects at runtime.
    /// </summary>
    public class CommandType
    {
        /// <summary>
        /// The ID of the command type (UNKNOWN_MIN is the lowest available ID)
        /// </summary>
        [XmlAttribute]
        public CommandTypeEnum CommandTypeId = CommandTypeEnum.UNKNOWN_MIN;

        /// <summary>
        /// The OpCode which defines whether this is a READ or WRITE command.
        /// If READ is specified, DorlaTra will request a response fomr the Modbus
        /// Mon protocol to store the value of the read operation.
        /// </summary>
        [XmlAttribute]
        public OpCodeEnum OpCode = OpCodeEnum.READ_INPUT;

        /// <summary>
        /// Determines whether the request data is a Boolean or an Integer.
        /// This effects how DorlaTra requests the data, by using a different Modbus
        /// Mons function call to retrieve an INT (0-65535) or a BOOL (2 states)'
        /// </summary>
        [XmlAttribute]
        public RegisterTypeEnum RegisterType = RegisterTypeEnum.INT;

        /// <summary>
        /// Depending on the OpCode, AddressOffset reads/writes to an OL3000/Firewave
        /// register using an 'offset'
        /// which specifies the register data location to 'jump' to.
        /// </summary>
        [XmlAttribute]
        public int AddressOffset = 0;
    }
}
