using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using DorlaTra.Stubs;
using Xunit;

namespace DorlaTra.Tests
{
	public class MeterTests
	{
		[Fact]
		public void DiscoveryAddsANewMeterAndASecondAnswerUpdatesIt()
		{
			Dialogs.PointDiscoveryAtThisMachine();
			MeterStandIn meter = Meters.Start("127.0.0.9", ProductTypeEnum.DIGACOM_T, true, 5);
			AutoResetEvent answered = new AutoResetEvent(false);
			DeviceDiscoveredEventArgs last = null;
			// Keeps the latest event and signals, so each WaitOne(5000) waits up to five seconds
			// for one answer.
			DeviceDiscoveredEventHandler handler = delegate(object sender, DeviceDiscoveredEventArgs e) { last = e; answered.Set(); };
			DeviceDiscoveredEventHandler thrower = delegate { throw new InvalidOperationException("Listener failed"); };
			DeviceManager.DeviceDiscovered += handler;
			try
			{
				// Process takes a ref argument, so a static field is passed in.
				new BroadcastDiscoveryJob(true).Process(ref Unused);
				Assert.True(answered.WaitOne(5000));
				TrackedDevice device = last.Device;
				Assert.True(last.IsInitialDiscovery);
				Assert.StartsWith("Device ", device.DeviceName);
				Assert.Equal("00-40-7F-00-00-09", device.MACAddress);
				Assert.Equal(IPAddress.Parse("127.0.0.9"), device.IPAddress);

				// A broadcast aimed at this MAC updates the same TrackedDevice, now with
				// IsInitialDiscovery false.
				DeviceManager.SendDiscoveryBroadcast(device.MACAddressRaw);
				Assert.True(answered.WaitOne(5000));
				Assert.False(last.IsInitialDiscovery);
				Assert.Same(device, last.Device);
				Assert.Same(device, DeviceManager.GetDeviceByMACAddress("00-40-7F-00-00-09"));

				// No MAC address goes to every meter; a listener that throws does not stop discovery
				DeviceManager.DeviceDiscovered += thrower;
				DeviceManager.SendDiscoveryBroadcast(null);
				Assert.True(answered.WaitOne(5000));
				DeviceManager.DeviceDiscovered -= thrower;
				DeviceManager.SendDiscoveryBroadcast(null);
				// The broadcast after the throwing listener is detached is still answered by the
				// same device.
				Assert.True(answered.WaitOne(5000));
				Assert.Same(device, last.Device);
				// Removed inside the try, so the finally only detaches handlers and stops the
				// meter.
				DeviceManager.RemoveDevice(device);
			}
			finally
			{
				DeviceManager.DeviceDiscovered -= handler;
				DeviceManager.DeviceDiscovered -= thrower;
				meter.Stop();
			}
		}

		private static double Unused = 0;

		[Fact]
		public void ModbusMeterIsMonitoredByDisplayModeWithLogsAndAlarms()
		{
			MeterStandIn meter = Meters.Start("127.0.0.21", ProductTypeEnum.DIGACOM_T, true, 25);
			try
			{
				TrackedDevice device = Meters.NewDevice(meter.Address);
				// Half-second logging gives two records quickly.
				device.LogIntervalSeconds = 0.5;
				AlarmConfiguration alarm = new AlarmConfiguration();
				alarm.AlarmGuid = Guid.NewGuid();
				// A threshold of 20 is below the rate of 25, so the alarm triggers and writes an
				// alarm log.
				alarm.ThresholdValue = 20;
				device.Alarms.Add(alarm);

				Meters.RunUntil(device, delegate { return device.State == DeviceStateEnum.MONITORING; }, 20);
				Assert.Equal(ProductTypeEnum.DIGACOM_T, device.ProductType.ProductTypeId);
				// The software version is compared to three decimal places.
				Assert.Equal(2.1, device.SoftwareVersion, 3);
				Meters.RunUntil(device, delegate { return device.LoggedData.LogRecordCount >= 2; }, 10);
				Assert.Equal("25.0", device.LastDisplayedValue);
				Assert.Equal(25f, device.LoggedData.GetAllLogRecords()[0].Value);
				Assert.True(alarm.IsTriggered);
				Assert.Equal(alarm.AlarmGuid, device.AlarmLogs[0].AlarmGuid);
				meter.Rate = 31.5f;
				Meters.RunUntil(device, delegate { return device.LastDisplayedValue == "31.5"; }, 5);

				// The total mode shows the grand total and the total in turn
				meter.Write(CommandTypeEnum.SET_DISPLAY_MODE, (int)DisplayModeEnum.TOTAL);
				meter.Write(CommandTypeEnum.SET_GRAND_TOTAL_ENABLED, 1);
				Assert.NotNull(device.GetDisplaySettings());
				Meters.RunUntil(device, delegate { return device.LastDisplayedValueType == DisplayedValueTypeEnum.GRAND_TOTAL; }, 5);
				Meters.RunUntil(device, delegate { return device.LastDisplayedValueType == DisplayedValueTypeEnum.TOTAL; }, 5);
			}
			finally
			{
				meter.Stop();
			}
		}

		[Fact]
		public void MeterThatStopsAnsweringBecomesUnavailable()
		{
			// Monitored returns a device already monitoring, so stopping the meter afterwards
			// leads to UNAVAILABLE.
			MeterStandIn meter = Meters.Start("127.0.0.22", ProductTypeEnum.DIGACOM_S, true, 3);
			TrackedDevice device = Meters.Monitored(meter);
			meter.Stop();

			Meters.RunUntil(device, delegate { return device.State == DeviceStateEnum.UNAVAILABLE; }, 30);
			Assert.Contains("TCP/IP connection error", device.StatusMessage);
		}

		[Fact]
		public void TextMetersAreToldApartByTheirTotalAndTheirRateIsRead()
		{
			MeterStandIn touch = Meters.Start("127.0.0.23", ProductTypeEnum.DIGATOUCH, false, 12.5f);
			MeterStandIn digaCom = Meters.Start("127.0.0.24", ProductTypeEnum.DIGACOM, false, 7);
			try
			{
				TrackedDevice touchDevice = Meters.Monitored(touch);
				Meters.RunUntil(touchDevice, delegate { return touchDevice.LastDisplayedValue == "12"; }, 10);
				Assert.Equal(ProductTypeEnum.DIGATOUCH, touchDevice.ProductType.ProductTypeId);

				TrackedDevice digaComDevice = Meters.Monitored(digaCom);
				Assert.Equal(ProductTypeEnum.DIGACOM, digaComDevice.ProductType.ProductTypeId);
			}
			finally
			{
				touch.Stop();
				digaCom.Stop();
			}
		}

		[Fact]
		public void MeterOnAComPortIsMonitored()
		{
			// Finds the first free /dev/ttyS name from ttyS1 up. If ttyS1 and ttyS2 exist, comPort
			// ends at 4 and the link is /dev/ttyS3, one below the COM number.
			int comPort = 2;
			while (File.Exists("/dev/ttyS" + (comPort - 1)))
				comPort++;
			MeterStandIn meter = Meters.Start("127.0.0.25", ProductTypeEnum.DIGACOM_T, true, 8);
			Process socat = Process.Start("socat", "PTY,link=/dev/ttyS" + (comPort - 1) + ",raw,echo=0 TCP:127.0.0.25:" + MeterStandIn.MODBUS_PORT);
			try
			{
				// Waits until socat has created the link before the device opens it.
				while (!File.Exists("/dev/ttyS" + (comPort - 1)))
					Thread.Sleep(50);
				// With no IP address, only the COM port leads to the meter.
				TrackedDevice device = Meters.NewDevice(null);
				device.ComPort = comPort;

				Meters.RunUntil(device, delegate { return device.State == DeviceStateEnum.MONITORING && device.LastDisplayedValue == "8.0"; }, 20);
				Assert.Equal(ProductTypeEnum.DIGACOM_T, device.ProductType.ProductTypeId);
			}
			finally
			{
				// Waits for socat to exit before the meter stops.
				socat.Kill();
				socat.WaitForExit();
				meter.Stop();
			}
		}

		/// <summary>
		/// What each settings call writes to the meter, it reads back (or the meter holds).
		/// </summary>
		[Fact]
		public void SettingsWrittenToTheMeterReadBack()
		{
			MeterStandIn meter = Meters.Start("127.0.0.26", ProductTypeEnum.DIGACOM_T, true, 10);
			try
			{
				TrackedDevice device = Meters.Monitored(meter);

				InputSettings input = device.GetInputSettings();
				Assert.Equal(2, input.LinearizationPoints.Count);
				input.SelectedInput = SelectedInputEnum.INPUT_PULSE;
				input.SamplePeriod = 7;
				// Raises the count to three and adds the third point before saving.
				input.NumberOfLinearizationPoints = 3;
				LinearizationPoint point = new LinearizationPoint();
				point.InputValue = 2000;
				point.DisplayValue = 55.5f;
				input.LinearizationPoints.Add(point);
				Assert.True(device.SaveInputSettings(input));
				input = device.GetInputSettings();
				Assert.Equal(SelectedInputEnum.INPUT_PULSE, input.SelectedInput);
				Assert.Equal(7, input.SamplePeriod);
				Assert.Equal(3, input.LinearizationPoints.Count);
				Assert.Equal(55.5f, input.LinearizationPoints[2].DisplayValue);
				Assert.Equal(20f, input.LinearizationPoints[1].InputValue);

				// A fresh OutputSettings with only two set points filled in.
				OutputSettings output = new OutputSettings();
				output.SetPoint3 = 42.5f;
				output.Output20mAAtRate = 250f;
				Assert.True(device.SaveOutputSettings(output));
				output = device.GetOutputSettings();
				Assert.Equal(42.5f, output.SetPoint3);
				Assert.Equal(250f, output.Output20mAAtRate);

				DisplaySettings display = new DisplaySettings();
				display.DisplayMode = DisplayModeEnum.BOTH;
				display.DisplayedDecimalPlaces = 3;
				display.TotalFormat = TotalFormatEnum.TENTHS;
				display.GrandTotalEnabled = true;
				Assert.True(device.SaveDisplaySettings(display));
				display = device.GetDisplaySettings();
				Assert.Equal(DisplayModeEnum.BOTH, display.DisplayMode);
				Assert.Equal(3, display.DisplayedDecimalPlaces);
				Assert.Equal(TotalFormatEnum.TENTHS, display.TotalFormat);
				Assert.True(display.GrandTotalEnabled);

				Assert.Equal(1234, device.GetPassword());
				Assert.True(device.SavePassword(4321));
				Assert.Equal(4321, device.GetPassword());

				Assert.True(device.SetDAC4mA(812));
				Assert.True(device.SetDAC20mA(3977));
				Assert.Equal(812f, meter.Read(CommandTypeEnum.SET_DAC_4mA));
				Assert.Equal(3977f, meter.Read(CommandTypeEnum.SET_DAC_20mA));

				// A capture writes 1 to the capture command and also sets WRITE_TO_FLASH, as the
				// next two lines check.
				Assert.True(device.CaptureValue(CommandTypeEnum.CAPTURE_20mA_INPUT));
				Assert.Equal(1f, meter.Read(CommandTypeEnum.CAPTURE_20mA_INPUT));
				Assert.Equal(1f, meter.Read(CommandTypeEnum.WRITE_TO_FLASH));
				// None of the settings calls above left an error status.
				Assert.Null(device.StatusMessage);
			}
			finally
			{
				meter.Stop();
			}
		}
	}
}
