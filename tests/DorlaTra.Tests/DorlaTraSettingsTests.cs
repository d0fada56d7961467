/*
 * Checks the settings that ship with the program through DorlaTraSettings.Settings. One test looks
 * up the four products and a few commands the monitor reads. The other walks every SET_ command,
 * matches it with its GET_ command, and maps the holding registers each one writes so that no two
 * settings overlap.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace DorlaTra.Tests
{
	public class DorlaTraSettingsTests
	{
		[Fact]
		public void ShippedFileHoldsTheFourProductsAndTheCommandsTheMonitorReads()
		{
			DorlaTraSettings settings = DorlaTraSettings.Settings;

			// Each product id must map back to itself, have a version that matches 1.5, and carry
			// an image.
			foreach (ProductTypeEnum id in new ProductTypeEnum[] { ProductTypeEnum.DIGACOM, ProductTypeEnum.DIGATOUCH, ProductTypeEnum.DIGACOM_S, ProductTypeEnum.DIGACOM_T })
			{
				Assert.Equal(id, settings.GetProductType(id).ProductTypeId);
				Assert.NotNull(settings.GetProductType(id).GetProductVersion(1.5));
				Assert.NotNull(settings.GetProductType(id).ProductImage);
			}
			Assert.Null(settings.GetProductType(ProductTypeEnum.UNKNOWN_MIN));
			Assert.True(settings.GetProductType(ProductTypeEnum.DIGACOM_T).GetProductVersion(2.01).IsConfigurable);

			CommandType rate = settings.GetCommandType(CommandTypeEnum.GET_VALUE);
			Assert.Equal(OpCodeEnum.READ_INPUT, rate.OpCode);
			Assert.Equal(RegisterTypeEnum.FLOAT, rate.RegisterType);
			Assert.Equal(OpCodeEnum.WRITE_COIL, settings.GetCommandType(CommandTypeEnum.WRITE_TO_FLASH).OpCode);
			Assert.Null(settings.GetCommandType(CommandTypeEnum.UNKNOWN_MAX));
		}

		/// <summary>
		/// What a SET writes must be what its GET reads, and no two settings may share a register.
		/// </summary>
		[Fact]
		public void EachSetWritesTheRegisterItsGetReadsAndRegistersDoNotOverlap()
		{
			Dictionary<int, string> holdingRegisters = new Dictionary<int, string>();
			foreach (CommandType set in DorlaTraSettings.Settings.CommandTypes)
			{
				string name = set.CommandTypeId.ToString();
				if (!name.StartsWith("SET_"))
					continue;

				Assert.Equal(OpCodeEnum.WRITE_REGISTER, set.OpCode);
				// The name SET_X becomes GET_X by swapping the first letter, so SET_DISPLAY_MODE
				// becomes GET_DISPLAY_MODE. Enum.Parse throws when no such enum name exists. get
				// is null only when the name exists but the settings hold no command for it.
				CommandType get = DorlaTraSettings.Settings.GetCommandType((CommandTypeEnum)Enum.Parse(typeof(CommandTypeEnum), "G" + name.Substring(1)));
				if (get != null)
				{
					Assert.Equal(OpCodeEnum.READ_HOLDING, get.OpCode);
					Assert.Equal(set.RegisterType, get.RegisterType);
					Assert.Equal(set.AddressOffset, get.AddressOffset);
				}

				// A FLOAT takes two registers and any other type takes one. A FLOAT at offset 10
				// claims 10 and 11, so a later setting at 11 fails.
				int width = (set.RegisterType == RegisterTypeEnum.FLOAT) ? 2 : 1;
				for (int i = 0; i < width; i++)
				{
					// The ternary reads the dictionary only when the key is present, so building
					// the message can't throw.
					Assert.False(holdingRegisters.ContainsKey(set.AddressOffset + i), name + " overlaps " + (holdingRegisters.ContainsKey(set.AddressOffset + i) ? holdingRegisters[set.AddressOffset + i] : ""));
					holdingRegisters.Add(set.AddressOffset + i, name);
				}
			}
		}
	}
}
