/*
 * Event data that pairs a tracked device with an alarm configuration, both set once in the
 * constructor and read-only afterwards.
 */
using System;

namespace DorlaTra
{
	public class DeviceAlarmChangedEventArgs : EventArgs
	{
		private TrackedDevice device = null;
		private AlarmConfiguration alarm = null;

		public DeviceAlarmChangedEventArgs(TrackedDevice device, AlarmConfiguration alarm)
		{
			this.device = device;
			this.alarm = alarm;
		}

		public TrackedDevice Device { get { return device; } }
		public AlarmConfiguration Alarm { get { return alarm; } }
	}
}
