using System;

namespace DorlaTra
{
	/// <summary>
	/// Carries the device (null for a discovery error), the message and the exception of an error.
	/// </summary>
	public class DeviceErrorEventArgs : EventArgs
	{
		private TrackedDevice device = null;
		private String errorMessage = null;
		private Exception exception = null;

		public DeviceErrorEventArgs(TrackedDevice device, String errorMessage, Exception exception)
		{
			this.device = device;
			this.errorMessage = errorMessage;
			this.exception = exception;
		}

		public TrackedDevice Device { get { return device; } }
		public String ErrorMessage { get { return errorMessage; } }
		public Exception Exception { get { return exception; } }
	}
}
