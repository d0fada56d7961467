/*
 * A queue job that sends a discovery broadcast through DeviceManager on each run, either once or
 * every 30 seconds, and reports when 10 seconds have passed since the latest send.
 */
using System;

namespace DorlaTra
{
	public class BroadcastDiscoveryJob : QueueJob
	{
		private const int DISCOVERY_RETRY_INTERVAL_SECONDS = 30;
		private const int DISCOVERY_TIMEOUT_SECONDS = 10;
		
		private byte[] macAddressRaw = null;
		private DateTime lastDiscoveryAttempt = DateTime.MinValue;
		private DateTime nextDiscoveryAttempt = DateTime.MinValue;
		private bool isSingleFireJob = true;
		
		public BroadcastDiscoveryJob(bool isSingleFireJob)
		{
			macAddressRaw = new Byte[] {255, 255, 255, 255, 255, 255};
			this.isSingleFireJob = isSingleFireJob;
		}
		
		public BroadcastDiscoveryJob(Byte[] macAddressRaw, bool isSingleFireJob)
		{
			this.macAddressRaw = macAddressRaw;
			this.isSingleFireJob = isSingleFireJob;
		}
		
		public override void Process(ref double millisecondsRetry)
		{
			lastDiscoveryAttempt = DateTime.Now;
			nextDiscoveryAttempt = lastDiscoveryAttempt.AddSeconds(DISCOVERY_RETRY_INTERVAL_SECONDS);
			DeviceManager.SendDiscoveryBroadcast(macAddressRaw);
			if (!isSingleFireJob)
			{
				// The retry is measured from the send's start, so time spent sending is
				// subtracted: a 200 ms send gives 29800. Single-fire jobs leave the caller's value
				// untouched.
				millisecondsRetry = Convert.ToInt32(nextDiscoveryAttempt.Subtract(DateTime.Now).TotalMilliseconds);
			}
		}
		
		public bool TimeoutExpired
		{
			get
			{
				// This stays false until the first send, while lastDiscoveryAttempt still holds
				// MinValue.
				return !DateTime.MinValue.Equals(lastDiscoveryAttempt) && DateTime.Compare(DateTime.Now, lastDiscoveryAttempt.AddSeconds(DISCOVERY_TIMEOUT_SECONDS)) > 0;
			}
		}
	}
}
