using System;
using System.Net;
using System.Threading;
using DorlaTra.Stubs;
using Xunit;

namespace DorlaTra.Tests
{
	/// <summary>
	/// Starts meter stand-ins and runs devices against them the way the engine runs a job.
	/// </summary>
	public static class Meters
	{
		public static MeterStandIn Start(string address, ProductTypeEnum product, bool modbus, float rate)
		{
			byte[] mac = IPAddress.Parse(address).GetAddressBytes();
			MeterStandIn meter = new MeterStandIn(IPAddress.Parse(address), new byte[] { 0x00, 0x40, mac[0], mac[1], mac[2], mac[3] },
				"Meter " + address, product, 2.1, modbus, rate);
			meter.Start();
			return meter;
		}

		public static TrackedDevice NewDevice(IPAddress address)
		{
			TrackedDevice device = new TrackedDevice();
			device.DeviceGuid = Guid.NewGuid();
			device.DeviceName = "Meter at " + address;
			device.IPAddress = address;
			device.QueryIntervalSeconds = 0.2;
			return device;
		}

		/// <summary>
		/// Calls Process as the engine does, waiting the retry time it asks for, until the
		/// condition holds; fails after the given seconds.
		/// </summary>
		public static void RunUntil(TrackedDevice device, Func<bool> condition, double seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "Timed out in state " + device.State + ": " + device.StatusMessage);
				double retry = device.DefaultRetryMilliseconds;
				device.Process(ref retry);
				Thread.Sleep((int)Math.Min(Math.Max(retry, 20), 200));
			}
		}

		public static TrackedDevice Monitored(MeterStandIn meter)
		{
			TrackedDevice device = NewDevice(meter.Address);
			RunUntil(device, delegate { return device.State == DeviceStateEnum.MONITORING; }, 20);
			return device;
		}
	}
}
