using System;

namespace DorlaTra.Modbus
{
    public class ModbusHelper
    {
        /// <summary>
        /// This function can be used to find the CRC given 
        /// an array of bytes
        /// </summary>
        /// <param name="message"></param>
        /// <returns>A byte array containing the 2 byte CRC.  The Least Significant
        /// Byte is the first element of the array (index 0).</returns>
        private static Byte[] GetCRC(Byte[] message)
        {
            Byte[] CRC = new Byte[2];
            UInt16 CRCFull = 0xFFFF;
            Byte CRCHigh = 0xFF, CRCLow = 0xFF;
            char CRCLSB;

            for (int i = 0; i < (message.Length) - 2; i++)
            {
                CRCFull = (UInt16)(CRCFull ^ message[i]);

                for (int j = 0; j < 8; j++)
                {
                    CRCLSB = (char)(CRCFull & 0x0001);
                    // Masking off bit 15 keeps the shift logical.
                    CRCFull = (UInt16)((CRCFull >> 1) & 0x7FFF);

                    if (CRCLSB == 1)
                        CRCFull = (UInt16)(CRCFull ^ 0xA001);
                }
            }
            CRC[1] = CRCHigh = (byte)((CRCFull >>8) & 0xFF);
            CRC[0] = CRCLow = (byte)(CRCFull & 0xFF);
            return CRC;
        }



		 /// <summary>
		 /// This function can be used to create a message to read multiple input registers
		 /// </summary>
		 /// <param name="address">This indicates the device to address the message.  It
		 /// can be a value from 0 - 247, depending on the Slave ID of the device in question.</param>
		 /// <param name="registerNumber">First modbus register to read.</param>
		 /// <param name="registerCount">Number of registers to read.</param>
		public static byte[] BuildReadInputRegistersMessage(byte address, ushort registerNumber, ushort registerCount)
		{
			Byte[] message = new Byte[8];

			//Convert registerNumber to zero indexed
			registerNumber--;
			// Build the message to request the input registers
			message[0] = address;
			message[1] = (byte)OpCodeEnum.READ_INPUT;

			message[2] = (byte)(registerNumber >> 8);
			message[3] = (byte)registerNumber;

			message[4] = (byte)(registerCount >> 8);
			message[5] = (byte)registerCount;

			// This will set the last 2 bytes of the buffer
			Byte[] crc = GetCRC(message);
			message[6] = crc[0];   
			message[7] = crc[1];   
			return message;

		}

		/// <summary>
		/// This function is used to check the checksum of a response
		/// which was sent on the modbus network.
		/// </summary>
		/// <param name="response">The response message to be checked
		/// Will return true if there are no errors</param>
		public static bool CheckResponse(byte[] response)
		{
			//perform a basic CRC check:
			Byte[] CRC = GetCRC(response);
			if((CRC[0] == response[response.Length-2]) && (CRC[1] == response[response.Length-1]))
				return true;
			return false;
		}

    }
}
