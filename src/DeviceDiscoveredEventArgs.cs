/*
 * Event data carrying a tracked device and a flag for whether this was its initial discovery, both
 * set once in the constructor and read-only afterwards.
 */
using System;

namespace DorlaTra
{
	public class DeviceDiscoveredEventArgs : EventArgs
	{
		private TrackedDevice device = null;
		private bool initialDiscovery = false;

		public DeviceDiscoveredEventArgs(TrackedDevice device, bool initialDiscovery)
		{
			this.device = device;
			this.initialDiscovery = initialDiscovery;
		}

		public TrackedDevice Device { get { return device; } }
		public bool IsInitialDiscovery { get { return initialDiscovery; } }
	}
}
