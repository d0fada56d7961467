using System;

namespace DorlaTra
{
    /// <summary>
    /// Information provided with the 'device removed' event.
    /// </summary>
    public class DeviceRemovedEventArgs : EventArgs
    {
        /// <summary>
        /// Assigned only in the constructor, so every handler of one event sees the same device.
        /// </summary>
        private TrackedDevice device = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">The device that was removed</param>
        public DeviceRemovedEventArgs(TrackedDevice device)
        {
            // Null is not rejected, so Device returns null if the raiser passes null.
            this.device = device;
        }

        /// <summary>
        /// The device that was removed
        /// </summary>
        public TrackedDevice Device
        {
            get { return device; }
        }
    }
}
