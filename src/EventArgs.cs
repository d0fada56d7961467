/*
 * Event argument types, each carrying one reference from the code that raises the event to its
 * handlers: an updated report, a monitoring exception or an updated device. The value is set once
 * in the constructor and exposed through a get-only property.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net.Mail;
using System.Windows.Forms;

namespace DorlaTra {
    public class ReportUpdatedEventArgs : EventArgs {

        ReportConfiguration report = null;

        public ReportUpdatedEventArgs(ReportConfiguration report) {
            this.report = report;
        }

        public ReportConfiguration Report {
            get { return report; }
        }
    }



    public class MonitoringErrorEventArgs {

        private Exception exception = null;

        public MonitoringErrorEventArgs(Exception exception) {
            this.exception = exception;
        }

        public Exception Exception {
            get { return this.exception; }
        }
    }


    public class DeviceUpdatedEventArgs : EventArgs {

        private TrackedDevice device = null;

        /// <summary>
        /// A null device is stored as given, with no check.
        /// </summary>
        public DeviceUpdatedEventArgs(TrackedDevice device) {
            this.device = device;
        }

        public TrackedDevice Device {
            get { return this.device; }
        }
    }
}
