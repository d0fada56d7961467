/*
 * Tracks one measuring device that reports a rate and totals, reached over a serial COM port or
 * TCP, and runs it as a queue job whose Process method is a state machine. The state machine finds
 * the protocol (Modbus on port 2101 or text on 2001), reads the product type and version, then
 * polls rate and totals, logs values and evaluates alarms. All device I/O goes through Open/Close
 * pairs that hold the deviceAvailable handle for exclusive access. I/O failures are recorded in
 * statusMessage rather than thrown, and Process reads that field to move the device to
 * UNAVAILABLE. Configuration getters and setters read and write Modbus registers and commit writes
 * with WRITE_TO_FLASH, and settings, logs and alarms round-trip through a fixed 29-slot object
 * array.
 */
using System;
using System.Threading;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;

using DorlaTra.Telnet;
using DorlaTra.Modbus;


namespace DorlaTra
{
	/// <summary>
	/// Devices sort by DeviceName through IComparable. Process is the queue-job entry point, and
	/// its lock(this) serializes it with UpdateFromDiscovery.
	/// </summary>
	public class TrackedDevice : QueueJob, IComparable<TrackedDevice>
	{
		#region Members

		/// <summary>
		/// TCP port for the text protocol, used both for discovery probes and for Telnet sessions.
		/// </summary>
		private const int TEXT_PORT = 2001;
		/// <summary>
		/// TCP port probed first during discovery and used for every Modbus RTU-over-TCP
		/// connection.
		/// </summary>
		private const int MODBUS_PORT = 2101;
		private const int BUFFER_SIZE = 1024;
		/// <summary>
		/// Number of single connect attempts discovery makes across successive Process calls,
		/// alternating ports, before giving up. It also scales the pause between those attempts: 5
		/// * 40 = 200 ms.
		/// </summary>
		private const int DISCOVERY_RETRY_COUNT = 5;
		/// <summary>
		/// Attempts each OpenModbusConnection call makes to open a link, 100 ms apart.
		/// </summary>
		private const int CONNECTION_RETRY_COUNT = 20;
		/// <summary>
		/// Maximum read or write attempts per register, with a 500 ms pause and a reconnect between
		/// failures.
		/// </summary>
		private const int QUERY_RETRY_COUNT = 10;

		/// <summary>
		/// AutoReset handle used as a non-reentrant binary lock on the device. It is created
		/// signaled so the first WaitOne passes; each successful open consumes the signal and the
		/// matching close sets it again. A thread that already holds it and waits again blocks
		/// forever.
		/// </summary>
		private EventWaitHandle deviceAvailable = new EventWaitHandle(true, EventResetMode.AutoReset);
		/// <summary>
		/// Set by OnTelnetDeviceReply when a wanted reply or an error token arrives. GetTextValue
		/// resets it before sending and then waits on it.
		/// </summary>
		private EventWaitHandle telnetDataReadySignal = new EventWaitHandle(false, EventResetMode.AutoReset);

		private Guid deviceGuid = Guid.Empty;
		/// <summary>
		/// UNKNOWN until DiscoverMessageType picks MODBUS or TEXT. GetRate, GetTotal and
		/// GetGrandTotal switch on it and report an unsupported protocol for any other value.
		/// </summary>
		private MessageTypeEnum communicationType = MessageTypeEnum.UNKNOWN;
		/// <summary>
		/// UNKNOWN_MIN marks a product not yet identified, which makes DiscoverProductType run even
		/// when not forced.
		/// </summary>
		private ProductTypeEnum productTypeId = ProductTypeEnum.UNKNOWN_MIN;
		/// <summary>
		/// Major.minor number built in DiscoverProductType, e.g. 2.05. It is 0.0 when unread or out
		/// of range, and ProductVersion is looked up with it.
		/// </summary>
		private double softwareVersion = 0.0;
		private string deviceName = null;
		/// <summary>
		/// Formatted text of the latest value shown. lastDisplayedValueType says whether it was
		/// rate, total or grand total, and the MONITORING step uses it to pick what to show next.
		/// </summary>
		private string lastDisplayedValue = "0";
		private DisplayedValueTypeEnum lastDisplayedValueType = DisplayedValueTypeEnum.RATE;
		private bool discoveryEnabled = true;
		/// <summary>
		/// Seconds between queries while MONITORING. logIntervalSeconds is the longer spacing
		/// between stored log records, so with these defaults about one successful query in ten
		/// writes a record.
		/// </summary>
		private double queryIntervalSeconds = 3.0;
		private double logIntervalSeconds = 30.0;
		private double minChartValue = 0.0;
		private double maxChartValue = 5000.0;
		/// <summary>
		/// Passed to DeleteOldLogRecords each time a log record is written.
		/// </summary>
		private int logDataDeleteAfterMonths = 0;
		public DeviceLoggedData LoggedData = new DeviceLoggedData();
		public List<AlarmConfiguration> Alarms = new List<AlarmConfiguration>();
		public List<AlarmLog> AlarmLogs = new List<AlarmLog>();
		/// <summary>
		/// A value of 0 or less makes Modbus reads and writes use unit address 1.
		/// </summary>
		private int modBusAddress = 0;
        
        /// <summary>
        /// Selects whether alarms and the Calc methods work on rate records or on accumulated-time
        /// records.
        /// </summary>
        private ChartTypeEnum chartType = ChartTypeEnum.RATE_CHART;

		/// <summary>
		/// Current step of the Process state machine. It also chooses StateImage and gates
		/// AlarmImage.
		/// </summary>
		private DeviceStateEnum state = DeviceStateEnum.INITIAL;
		/// <summary>
		/// Shared error slot: null or empty means no error. Communication methods set it on
		/// failure, and the Save methods and the register helpers skip their work while it is
		/// non-empty. It therefore has to be cleared (by INITIAL, UNAVAILABLE, Rediscover or a
		/// discovery address change) before the device is usable again.
		/// </summary>
		private string statusMessage = null;

		// Images used to represent the device state, digits and alarms
		private static Image statusGreen = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.StatusGreen.png"));
		private static Image statusOrange = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.StatusOrange.png"));
		private static Image statusGray = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.StatusGray.png"));
		private static Image statusRed = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.StatusRed.png"));

		private static Image digitBlank = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.DigitBlank.png"));
		private static Image digitDot = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.DigitDot.png"));
		/// <summary>
		/// Indexed by digit value in GetDigitImage.
		/// </summary>
		private static Image[] digits = new Image[] {
            Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.Digit0.png")),
            Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.Digit1.png")),
            Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.Digit2.png")),
            Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.Digit3.png")),
            Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.Digit4.png")),
            Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.Digit5.png")),
            Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.Digit6.png")),
            Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.Digit7.png")),
            Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.Digit8.png")),
            Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.Digit9.png"))
		};


		/// <summary>
		/// AlarmImage returns alarmActive while any alarm is in triggered range, and alarmInactive
		/// otherwise.
		/// </summary>
		private static Image alarmActive = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.Alarm.png"));
		private static Image alarmInactive = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.NoAlarm.png"));
		
		/// <summary>
		/// Lookups cached by the ProductType and ProductVersion getters. DiscoverProductType nulls
		/// them whenever the type or version may have changed.
		/// </summary>
		private ProductType cachedProductType = null;
		private ProductVersion cachedProductVersion = null;
		/// <summary>
		/// Settings the MONITORING step formats values with. GetDisplaySettings and
		/// SaveDisplaySettings replace the object, and DiscoverProductType fills it in place.
		/// </summary>
		private DisplaySettings cachedDisplaySettings = new DisplaySettings();

		// This section contains information specific to serial-port connections
		private int comPort = 0;

		// This section contains information specific to network connections
		private IPAddress ipAddress = IPAddress.Any;

		// This section contains information specific to discovered devices
		private byte[] macAddressRaw = null;
		/// <summary>
		/// Formatted form of macAddressRaw, kept in step by the MACAddressRaw setter.
		/// </summary>
		private string cachedMACAddress = null;
		/// <summary>
		/// Non-null only between a successful OpenTextConnection and the matching
		/// CloseTextConnection, which is also the span during which text I/O holds deviceAvailable.
		/// </summary>
		private TelnetWrapper telnetSession = null;
		/// <summary>
		/// Receive buffer of BUFFER_SIZE bytes, reallocated for each text connection. Replies
		/// accumulate in it across receive callbacks.
		/// </summary>
		private byte[] queryBuffer = null;
		/// <summary>
		/// Value digits extracted by OnTelnetDeviceReply for GetTextValue to parse; null when the
		/// reply carried only an error token.
		/// </summary>
		private string telnetReplyData = null;

		/// <summary>
		/// When the device is next due for work in INITIAL, MONITORING or UNAVAILABLE. MinValue
		/// means it is due at once.
		/// </summary>
		private DateTime nextAttempt = DateTime.MinValue;
		/// <summary>
		/// When the next log record may be written; it only moves forward after a log write.
		/// </summary>
		private DateTime nextLogAttempt = DateTime.MinValue;
		/// <summary>
		/// Failed discovery connects so far. Its parity picks the port for the next attempt, and it
		/// returns to 0 on success or on the last allowed failure.
		/// </summary>
		private int discoverRetry = 0;

		#endregion Members

		#region Public_Methods

		public TrackedDevice() : base()
		{
			this.DefaultRetryMilliseconds = 1000;	// Closer to 1 second to keep the UI worker thread spinning
		}

		/// <summary>
		/// Runs one step of the device state machine under lock(this). New devices go INITIAL,
		/// DISCOVERING, MONITORING. A failed read in MONITORING moves the device to UNAVAILABLE,
		/// which after its delay tries NEGOTIATING and goes back to MONITORING or UNAVAILABLE.
		/// millisecondsRetry is overwritten only after a timed transition (set to 0) or while a
		/// discovery connect is still being retried (set to 200 ms).
		/// </summary>
		public override void Process(ref double millisecondsRetry)
		{
			// Refresh the displayed status if the device state has changed
			bool refreshDisplay = false;

			lock (this)
			{
				switch(state)
				{
					case DeviceStateEnum.INITIAL:
					{
						if (DateTime.Compare(nextAttempt, DateTime.Now) > 0)
							break;	// Time to deal with this device has not arrived

						// Clearing statusMessage here is required, because the discovery and
						// product checks that follow treat any leftover message as a failure.
						state = DeviceStateEnum.DISCOVERING;
						statusMessage = null;
						millisecondsRetry = 0;
						refreshDisplay = true;
						break;
					}
					case DeviceStateEnum.DISCOVERING:
					{
						// Passing true resets the protocol, so each pass makes at most one socket
						// attempt, or picks Modbus outright when a COM port is set. A true result
						// means either a protocol was found or the last attempt failed and set
						// statusMessage. That is why the message is checked both before and after
						// DiscoverProductType.
						if (this.DiscoverMessageType(true))
						{
							// Device responded, so attempt to determine the product type, version
							if (string.IsNullOrEmpty(statusMessage))
								this.DiscoverProductType(true);

							if (string.IsNullOrEmpty(statusMessage))
							{
								// Everything looks good, so we're ready to monitor the device
								state = DeviceStateEnum.MONITORING;
							}
							else
							{
								// Something went wrong...wait for 20 seconds to try to give the device time
								// to respond to the next request from another host
								state = DeviceStateEnum.INITIAL;
								nextAttempt = DateTime.Now.AddSeconds(20.0);
							}
						}
						else
						{
							// Device did not respond, so try again shortly
							millisecondsRetry = DISCOVERY_RETRY_COUNT * 40;
						}

						refreshDisplay = true;
						break;
					}
					// Same sequence as DISCOVERING, reached after a monitored device failed or
					// after Rediscover. On failure it goes to UNAVAILABLE instead of INITIAL, so
					// the status image turns red rather than gray.
					case DeviceStateEnum.NEGOTIATING:
					{
						if (this.DiscoverMessageType(true))
						{
							// Device responded, so attempt to determine the product type, version
							if (string.IsNullOrEmpty(statusMessage))
								this.DiscoverProductType(true);

							if (string.IsNullOrEmpty(statusMessage))
							{
								// Everything looks good, so we're ready to monitor the device
								state = DeviceStateEnum.MONITORING;
							}
							else
							{
								// Something went wrong...wait for 20 seconds to try to give the device time
								// to respond to the next request from another host
								state = DeviceStateEnum.UNAVAILABLE;
								nextAttempt = DateTime.Now.AddSeconds(20.0);
							}
						}
						else
						{
							// Device did not respond, so try again shortly
							millisecondsRetry = DISCOVERY_RETRY_COUNT * 40;
						}

						refreshDisplay = true;
						break;
					}
					case DeviceStateEnum.UNCONFIGURED:
					case DeviceStateEnum.CONFIGURING:
					case DeviceStateEnum.CONFIGURED:
					{
						// NOTE: These states are not implemented/supported now
						state = DeviceStateEnum.MONITORING;
						refreshDisplay = true;
						break;
					}
					case DeviceStateEnum.MONITORING:
					{
						// Nothing is read until nextAttempt has passed; the previous successful
						// query set it QueryIntervalSeconds ahead.
						if (DateTime.Compare(nextAttempt, DateTime.Now) > 0)
							break;	// Time to query this booth has not arrived

						// The rate is read on every query whatever the DisplayMode, because
						// logging and alarms below always use it. Each Get call opens and closes
						// its own Modbus or text connection.
						float displayRate = 0;
						float displayTotal = 0;

					   
						// Get a value calculator that will be used for alarms...we're cheating a bit and calculating this
						// always, even in accum time mode (but only calculating accum time stuff if in accum time mode...wasting)
						float rateValue = GetRate();

						// Retrieve the values needed for our chart
						switch (cachedDisplaySettings.DisplayMode)
						{
							// With grand total enabled, TOTAL mode alternates total and grand
							// total on successive queries, reading the total first either way.
							// With grand total disabled, the total is shown every time.
							case DisplayModeEnum.TOTAL:
							{								
								//get the total value first to pad the eeprom read delay
								displayTotal = GetTotal();

								if (cachedDisplaySettings.GrandTotalEnabled == true && lastDisplayedValueType != DisplayedValueTypeEnum.GRAND_TOTAL)
								{
									// Toggle grand total this round
									displayTotal = GetGrandTotal();
									lastDisplayedValueType = DisplayedValueTypeEnum.GRAND_TOTAL;
								}
								else
								{
									// Toggle non-grand total this round
									displayTotal = GetTotal();
									lastDisplayedValueType = DisplayedValueTypeEnum.TOTAL;
								}
								lastDisplayedValue = cachedDisplaySettings.FormatTotal(displayTotal);

								break;
							}
							// BOTH mode cycles on lastDisplayedValueType. With grand total enabled
							// and starting from RATE, the sequence is RATE, GRAND_TOTAL, RATE, and
							// so on; a TOTAL left over from TOTAL mode is followed by GRAND_TOTAL.
							// With grand total disabled, the sequence is RATE, TOTAL, RATE.
							case DisplayModeEnum.BOTH:
							{
								if (lastDisplayedValueType == DisplayedValueTypeEnum.RATE)
								{
									// Toggle total this round
									if (cachedDisplaySettings.GrandTotalEnabled == true)
									{
										displayTotal = GetGrandTotal();
										lastDisplayedValueType = DisplayedValueTypeEnum.GRAND_TOTAL;
									}
									else
									{
										displayTotal = GetTotal();
										lastDisplayedValueType = DisplayedValueTypeEnum.TOTAL;
									}
									lastDisplayedValue = cachedDisplaySettings.FormatTotal(displayTotal);
								}
								else if (cachedDisplaySettings.GrandTotalEnabled == true&& lastDisplayedValueType == DisplayedValueTypeEnum.TOTAL)
								{
									// Toggle grand-total this round
									displayTotal = GetGrandTotal();
									lastDisplayedValueType = DisplayedValueTypeEnum.GRAND_TOTAL;
									lastDisplayedValue = cachedDisplaySettings.FormatTotal(displayTotal);
								}
								else
								{
									// Toggle rate this round
									displayRate = rateValue;
									lastDisplayedValueType = DisplayedValueTypeEnum.RATE;
									lastDisplayedValue = cachedDisplaySettings.FormatRate(displayRate);
								}
								break;
							}
							// Also the path for UNKNOWN_MIN, which DiscoverProductType and
							// GetDisplaySettings store when the device reports a mode outside the
							// enum range.
							case DisplayModeEnum.RATE:
							default:
							{
								// Read only the rate value
								displayRate = rateValue;
								lastDisplayedValueType = DisplayedValueTypeEnum.RATE;
								lastDisplayedValue = cachedDisplaySettings.FormatRate(displayRate);
								break;
							}
						}

						// One timestamp serves the next-attempt time, the log record and alarm
						// evaluation, so all three agree.
						DateTime now = DateTime.Now;

						// Figure out our processing if an error has occurred
						if (statusMessage != null && statusMessage.Length > 0)
						{
							// Some form of error occurred...force status to unavailable
							state = DeviceStateEnum.UNAVAILABLE;
							// Any read above that failed has set statusMessage. Logging and alarms
							// are then skipped, and after 5 s the UNAVAILABLE case moves the
							// device to NEGOTIATING for a full rediscovery.
							nextAttempt = now.AddSeconds(5.0);
						}
						else
						{
							nextAttempt = now.AddSeconds(QueryIntervalSeconds);

							// Check if it is time to log the data record
							if (DateTime.Compare(nextLogAttempt, now) <= 0)
							{
								// Create a new log record
								LoggedData.AddLogRecord(now, rateValue);
								// Pruning runs after every added record.
								LoggedData.DeleteOldLogRecords(LogDataDeleteAfterMonths);

								nextLogAttempt = now.AddSeconds(LogIntervalSeconds);
							}

							// Process the list of alarms to see if any notifications are warranted
							ProcessAlarms(now, rateValue);
						}

						refreshDisplay = true;
						break;
					}
					// Leaves UNAVAILABLE only once the delay has passed. Clearing statusMessage
					// first lets the checks in NEGOTIATING start clean.
					case DeviceStateEnum.UNAVAILABLE:
					{
						if (DateTime.Compare(nextAttempt, DateTime.Now) > 0)
							break;	// Time to deal with this device has not arrived

						state = DeviceStateEnum.NEGOTIATING;
						statusMessage = null;
						millisecondsRetry = 0;
						refreshDisplay = true;
						break;
					}
				}
			}

			// The notification is raised after lock(this) is released, and only when the step
			// acted. A state still waiting for nextAttempt sends nothing.
			if (refreshDisplay)
				DeviceManager.NotifyDeviceUpdated(DeviceGuid);
		}

		#endregion Public_Methods

		#region Properties

		public Guid DeviceGuid
		{
			get { return deviceGuid; }
			set { deviceGuid = value; }
		}

		/// <summary>
		/// Looked up from global settings by productTypeId and cached. A null lookup result is not
		/// cached, so it is retried on every access.
		/// </summary>
		public ProductType ProductType
		{
			get
			{
				// Optimize performance by caching these values once located
				if (cachedProductType == null)
					cachedProductType = DorlaTraSettings.Settings.GetProductType(productTypeId);

				return cachedProductType;
			}
		}

		/// <summary>
		/// Depends on ProductType and softwareVersion, and is null when either lookup fails. Most
		/// configuration methods require it to be non-null and IsConfigurable.
		/// </summary>
		public ProductVersion ProductVersion
		{
			get
			{
				// Optimize performance by caching these values once located
				if (cachedProductVersion == null && this.ProductType != null)
					cachedProductVersion = ProductType.GetProductVersion(softwareVersion);

				return cachedProductVersion;
			}
		}

		public DisplaySettings CachedDisplaySettings
		{
			get { return cachedDisplaySettings; }
		}

		#region Communication_Properties

		public IPAddress IPAddress
		{
			get { return ipAddress; }
			set { ipAddress = value; }
		}

		public int ComPort
		{
			get { return comPort; }
			set { comPort = value; }
		}

		#endregion Communication_Properties

		#region Discovery_Properties

		/// <summary>
		/// Accepts null or exactly 6 bytes and throws ArgumentException for other lengths.
		/// MACAddress is recomputed on every set, so it becomes null when null is assigned.
		/// </summary>
		public byte[] MACAddressRaw
		{
			get { return macAddressRaw; }
			set 
			{
				if (value != null && value.Length != 6)
					throw new ArgumentException("Invalid MAC Address array length.");

				macAddressRaw = value;
                cachedMACAddress = FormatMACAddress(value);
                
			}
		}

		public string MACAddress
		{
			get { return cachedMACAddress; }
		}

		public double SoftwareVersion
		{
			get { return softwareVersion; }
		}

		#endregion Discovery_Properties

		#region Device_Properties
		
		public string DeviceName
		{
			get { return deviceName; }
			set { deviceName = value; }
		}

		public string LastDisplayedValue
		{
			get { return lastDisplayedValue; }
		}

        public DisplayedValueTypeEnum LastDisplayedValueType
		{
			get { return lastDisplayedValueType; }
		}

		#endregion Device_Properties

		#region User_Settings_Properties

		public bool DiscoveryEnabled
		{
			get { return discoveryEnabled; }
			set { discoveryEnabled = value; }
		}

		public double QueryIntervalSeconds
		{
			get { return queryIntervalSeconds; }
			set { queryIntervalSeconds = value; }
		}

		public double LogIntervalSeconds
		{
			get { return logIntervalSeconds; }
			set { logIntervalSeconds = value; }
		}

		public double MinChartValue
		{
			get { return minChartValue; }
			set { minChartValue = value; }
		}

		public double MaxChartValue
		{
			get { return maxChartValue; }
			set { maxChartValue = value; }
		}

		public int LogDataDeleteAfterMonths
		{
			get { return logDataDeleteAfterMonths; }
			set { logDataDeleteAfterMonths = value; }
		}

		public int ModBusAddress
		{
			get { return modBusAddress; }
			set { modBusAddress = value; }
		}

        public ChartTypeEnum ChartType
        {
            get { return chartType; }
            set { chartType = value; }
        }

		#endregion User_Settings_Properties

		#region Logged_Values_Calculated_Properties

		/// <summary>
		/// Checks if any alarms have triggered or expired and sets the expiration
		/// time or flags the notifications if necessary
		/// </summary>
		/// <param name="eventTime">Time of new log entry</param>
		/// <param name="rateValue">Rate log entry</param>
		private void ProcessAlarms(DateTime eventTime, float rateValue)
		{
			// Calculate the value of the instantaneous rate or the accumulated time used for
			// comparing to alarm setpoints and triggers
			float triggerValue = rateValue;
			// In ACCUM_TIME_CHART mode, alarms compare against LoggedData's accumulated-seconds
			// estimate at eventTime instead of the rate, and the Calc methods used below read
			// accumulated-time records.
			switch (ChartType)
			{
				case ChartTypeEnum.RATE_CHART:
					break;
				case ChartTypeEnum.ACCUM_TIME_CHART:
					triggerValue = LoggedData.EstimateAccumulatedSeconds(eventTime, rateValue);
					break;
			}

			// Each alarm is locked while it is evaluated. InTriggeredRange is cleared first and
			// set again only if the alarm is enabled, its condition holds and any time filter
			// passes.
			foreach (AlarmConfiguration ac in Alarms)
			{
				lock (ac)
				{
					DateTime now = DateTime.Now;
					ac.InTriggeredRange = false;

					// Check if we're currently within triggering range on this alarm
					if (ac.EnableAlarm)
					{
						bool withinRange = false;

						switch (ac.AlarmType)
						{
							case AlarmTypeEnum.RATE_IS_ABOVE:
								withinRange = (triggerValue > ac.ThresholdValue);
								break;
							case AlarmTypeEnum.RATE_IS_BELOW:
								withinRange = (triggerValue < ac.ThresholdValue);
								break;
							case AlarmTypeEnum.INCREASES_BY:
								// INCREASES_BY and DECREASES_BY look back ThresholdMinutes from
								// now over the logged records, not at the current triggerValue.
								// For example, logged values 5, 3, 8 within the window give a rise
								// of 5, which fires at ThresholdValue 5 because the test is >=.
								withinRange = (CalcMaxIncrease(now.AddMinutes(-ac.ThresholdMinutes), now) >= ac.ThresholdValue);
								break;
							case AlarmTypeEnum.DECREASES_BY:
								withinRange = (CalcMaxDecrease(now.AddMinutes(-ac.ThresholdMinutes), now) >= ac.ThresholdValue);
								break;
						}

						if (withinRange)
						{
							// Verify we're in the right time bounds if time filtering is enabled
							if (ac.EnableTimeFilter)
							{
								bool timeValid = false;
								// The time filter compares time of day only, with strict bounds,
								// and MinValue disables a bound. For example, After 08:00 and
								// Before 17:00 admits 08:00:01 to 16:59:59 on any date; both
								// bounds must hold at the same time.
								if (DateTime.MinValue.Equals(ac.AllowAlarmsAfter) || ac.AllowAlarmsAfter.TimeOfDay.CompareTo(now.TimeOfDay) < 0)
								{
									if (DateTime.MinValue.Equals(ac.AllowAlarmsBefore) || ac.AllowAlarmsBefore.TimeOfDay.CompareTo(now.TimeOfDay) > 0)
									{
										timeValid = true;
									}
								}

								if (timeValid)
								{
									ac.InTriggeredRange = true;
								}
							}
							else
							{
								ac.InTriggeredRange = true;
							}
						}
					}

					// Check if the alarm has triggered or expired which can cause state changes
					if (ac.IsTriggered)
					{
						// A triggered alarm stays triggered while in range, and after leaving
						// range it clears only once TriggerExpiration has passed. For example,
						// with NotificationIntervalSeconds 60 and a trigger at 10:00:00, being out
						// of range at 10:00:30 keeps it set, while being out of range at 10:01:05
						// clears it and notifies.
						if (ac.InTriggeredRange == false)
						{
							// See if the trigger has been out of range long enough to re-enable this
							if (ac.TriggerExpiration.CompareTo(now) < 0)
							{
								// Clear the trigger now that the alarm is out of range and ready
								// for another trigger
								ac.IsTriggered = false;

								// Clear our lists of trigger values and times
								if (ac.EmailNeedsSent == false && ac.PopupNeedsDisplayed == false)
								{
									// The value and time lists are emptied only when no email or
									// popup is pending; otherwise they are left as they are.
									ac.TriggerValuesList.Clear();
									ac.TriggerTimesList.Clear();
								}

								// Signal that an alarm is no longer triggered
								DeviceManager.NotifyDeviceAlarmChanged(DeviceGuid, ac);
							}
						}
					}
					else
					{
						// Rising edge only: entering range while not triggered fires once. It sets
						// the expiration, the pending-notification flags and the history, and
						// writes an alarm log entry.
						if (ac.InTriggeredRange)
						{
							// Perform the trigger since we just went in range and we didn't have a trigger before
							ac.IsTriggered = true;
							ac.TriggerExpiration = now.AddSeconds(ac.NotificationIntervalSeconds);

							if (ac.EnableEmail)
								ac.EmailNeedsSent = true;

							if(ac.EnablePopup)
								ac.PopupNeedsDisplayed = true;

							if (ac.EnableEmail || ac.EnablePopup)
							{							
								// History is recorded only when email or popup notification is
								// enabled.
								ac.TriggerValuesList.Add(triggerValue);
								ac.TriggerTimesList.Add(now);
							}

							// Add a log entry for the alarm trigger
							AlarmLog log = new AlarmLog();
							log.AlarmGuid = ac.AlarmGuid;
							log.TriggerDate = now;
							log.AlarmText = ac.FormatMessage(DeviceName, triggerValue, now);

							// Newest entries go first and the list is trimmed from the end,
							// keeping the 100 most recent.
							AlarmLogs.Insert(0, log);
							while (AlarmLogs.Count > 100)
								AlarmLogs.RemoveAt(AlarmLogs.Count - 1);

							// Signal that an alarm is triggered NOW
							DeviceManager.NotifyDeviceAlarmChanged(DeviceGuid, ac);
						}
					}
				}
			}
		}

		/// <summary>
		/// Largest rise within [startDate, endDate], both ends inclusive, measured as each record
		/// minus the lowest value seen before it in list order. For example, 5, 3, 8, 6 gives
		/// running lows 5, 3, 3, 3 and rises 0, 0, 5, 3, so 5. Returns 0 when no record is in range
		/// or the values only fall. ChartType decides whether log or accumulated-time records are
		/// read.
		/// </summary>
		public float CalcMaxIncrease(DateTime startDate, DateTime endDate)
		{
			float increaseVal = 0.00F;

			List<LogRecord> vals = null;
			switch (ChartType)
			{
				case ChartTypeEnum.RATE_CHART:
					vals = LoggedData.GetAllLogRecords();
					break;
				case ChartTypeEnum.ACCUM_TIME_CHART:
					vals = LoggedData.GetAllAccumulatedTimeRecords();
					break;
			}
			// float.MinValue marks that no in-range record has been seen yet.
			float prevVal = float.MinValue;
			if (vals != null)
			{
				foreach (LogRecord val in vals)
				{
					if (DateTime.Compare(startDate, val.EventTime) <= 0 && DateTime.Compare(endDate, val.EventTime) >= 0)
					{
						if (float.MinValue.Equals(prevVal) || prevVal > val.Value)
							prevVal = val.Value;

						float currIncVal = val.Value - prevVal;
						if (currIncVal > increaseVal)
							increaseVal = currIncVal;
					}
				}
			}

			return increaseVal;
		}

		/// <summary>
		/// Mirror of CalcMaxIncrease: the largest drop from the highest earlier value in list
		/// order. For example, 5, 9, 4, 6 gives running highs 5, 9, 9, 9 and drops 0, 0, 5, 3, so
		/// 5.
		/// </summary>
		public float CalcMaxDecrease(DateTime startDate, DateTime endDate)
		{
			float decreaseVal = 0.00F;

			List<LogRecord> vals = null;            
            switch (ChartType)
            {
                case ChartTypeEnum.RATE_CHART:
                    vals = LoggedData.GetAllLogRecords();
                    break;
                case ChartTypeEnum.ACCUM_TIME_CHART:
                    vals = LoggedData.GetAllAccumulatedTimeRecords();
                    break;
            }
			float prevVal = float.MinValue;
			if (vals != null)
			{
				foreach (LogRecord val in vals)
				{
					if (DateTime.Compare(startDate, val.EventTime) <= 0 && DateTime.Compare(endDate, val.EventTime) >= 0)
					{
						if (float.MinValue.Equals(prevVal) || prevVal < val.Value)
							prevVal = val.Value;

						float currDecVal = prevVal - val.Value;
						if (currDecVal > decreaseVal)
							decreaseVal = currDecVal;
					}
				}
			}

			return decreaseVal;
		}

		/// <summary>
		/// Smallest value in the inclusive range, or 0 when no record falls in it, with
		/// float.MinValue as the unset marker.
		/// </summary>
		public float CalcMinValue(DateTime startDate, DateTime endDate)
		{
			List<LogRecord> vals =  null;
            switch (ChartType)
            {
                case ChartTypeEnum.RATE_CHART:
                    vals = LoggedData.GetAllLogRecords();
                    break;
                case ChartTypeEnum.ACCUM_TIME_CHART:
                    vals = LoggedData.GetAllAccumulatedTimeRecords();
                    break;
            }

			float minVal = float.MinValue;
			if (vals != null)
			{
				foreach (LogRecord val in vals)
				{
					if (DateTime.Compare(startDate, val.EventTime) <= 0 && DateTime.Compare(endDate, val.EventTime) >= 0)
					{
						if (float.MinValue.Equals(minVal) || minVal > val.Value)
							minVal = val.Value;
					}
				}
			}

			if (float.MinValue.Equals(minVal))
				minVal = 0.00F;

			return minVal;
		}

		/// <summary>
		/// Largest value in the inclusive range, or 0 when no record falls in it. The first
		/// in-range record always seeds maxVal, so a range of all-negative values still returns its
		/// true maximum.
		/// </summary>
		public float CalcMaxValue(DateTime startDate, DateTime endDate)
		{
			List<LogRecord> vals = null;
            switch (ChartType)
            {
                case ChartTypeEnum.RATE_CHART:
                    vals = LoggedData.GetAllLogRecords();
                    break;
                case ChartTypeEnum.ACCUM_TIME_CHART:
                    vals = LoggedData.GetAllAccumulatedTimeRecords();
                    break;
            }

			float maxVal = float.MinValue;
			if (vals != null)
			{
				foreach (LogRecord val in vals)
				{
					if (DateTime.Compare(startDate, val.EventTime) <= 0 && DateTime.Compare(endDate, val.EventTime) >= 0)
					{
						if (float.MinValue.Equals(maxVal) || maxVal < val.Value)
							maxVal = val.Value;
					}
				}
			}

			if (float.MinValue.Equals(maxVal))
				maxVal = 0.00F;

			return maxVal;
		}

		/// <summary>
		/// Sum of the upward steps between consecutive in-range records, ignoring steps of 0.001 or
		/// less. For example, 5, 8, 6, 9 adds 3 and 3 for 6; the first record only seeds prevVal.
		/// </summary>
		public float CalcTotalIncrease(DateTime startDate, DateTime endDate)
		{
			float increaseVal = 0.00F;

			List<LogRecord> vals = null;
			switch (ChartType)
			{
				case ChartTypeEnum.RATE_CHART:
					vals = LoggedData.GetAllLogRecords();
					break;
				case ChartTypeEnum.ACCUM_TIME_CHART:
					vals = LoggedData.GetAllAccumulatedTimeRecords();
					break;
			}
			float prevVal = float.MinValue;
			if (vals != null)
			{
				foreach (LogRecord val in vals)
				{
					if (DateTime.Compare(startDate, val.EventTime) <= 0 && DateTime.Compare(endDate, val.EventTime) >= 0)
					{
						if (float.MinValue.Equals(prevVal))
							prevVal = val.Value;

						float currIncVal = val.Value - prevVal;
						if (currIncVal > 0.001)
							increaseVal = increaseVal + currIncVal;

						prevVal = val.Value;
					}
				}
			}

			return increaseVal;
		}

		/// <summary>
		/// Sum of the downward steps between consecutive in-range records that exceed 0.001. For
		/// example, 5, 8, 6, 9 gives 2.
		/// </summary>
		public float CalcTotalDecrease(DateTime startDate, DateTime endDate)
		{
			float decreaseVal = 0.00F;

			List<LogRecord> vals = null;
			switch (ChartType)
			{
				case ChartTypeEnum.RATE_CHART:
					vals = LoggedData.GetAllLogRecords();
					break;
				case ChartTypeEnum.ACCUM_TIME_CHART:
					vals = LoggedData.GetAllAccumulatedTimeRecords();
					break;
			}
			float prevVal = float.MinValue;
			if (vals != null)
			{
				foreach (LogRecord val in vals)
				{
					if (DateTime.Compare(startDate, val.EventTime) <= 0 && DateTime.Compare(endDate, val.EventTime) >= 0)
					{
						if (float.MinValue.Equals(prevVal))
							prevVal = val.Value;

						float currDecVal = prevVal - val.Value;
						if (currDecVal > 0.001)
							decreaseVal = decreaseVal + currDecVal;

						prevVal = val.Value;
					}
				}
			}

			return decreaseVal;
		}

		#endregion Logged_Values_Calculated_Properties

		#endregion Properties

		#region Device_Communication

		/// <summary>
		/// Reads the instantaneous rate with the text M0001 command or the Modbus GET_VALUE
		/// register. Text failures come back as float.MinValue or 0, as described at GetTextValue.
		/// Any other protocol sets statusMessage and returns 0.
		/// </summary>
		public float GetRate()
		{
			float rateValue = 0;

			switch (communicationType)
			{
				case MessageTypeEnum.TEXT:
					rateValue = GetTextValue("\u0002M0001\r\n");
					break;
				case MessageTypeEnum.MODBUS:
					rateValue = GetModbusValue(CommandTypeEnum.GET_VALUE);
					break;
				default:
					statusMessage = "Unsupported communication protocol.";
					break;
			}

			return rateValue;
		}

		public float GetTotal()
		{
			float totalValue = 0;

			switch (communicationType)
			{
				case MessageTypeEnum.TEXT:
					totalValue = GetTextValue("\u0002M0002\r\n");
					break;
				case MessageTypeEnum.MODBUS:
					totalValue = GetModbusValue(CommandTypeEnum.GET_TOTAL);
					break;
				default:
					statusMessage = "Unsupported communication protocol.";
					break;
			}

			return totalValue;
		}

		/// <summary>
		/// Text devices have no grand total, so 0 is returned without contacting the device.
		/// </summary>
		public float GetGrandTotal()
		{
			float totalValue = 0;

			switch (communicationType)
			{
				case MessageTypeEnum.TEXT:
					// not supported
					totalValue = 0;
					break;
				case MessageTypeEnum.MODBUS:
					totalValue = GetModbusValue(CommandTypeEnum.GET_GRAND_TOTAL);
					break;
				default:
					statusMessage = "Unsupported communication protocol.";
					break;
			}

			return totalValue;
		}

		/// <summary>
		/// Reads five display registers over one held connection. Returns null whenever
		/// statusMessage is set at the end, including an error left over from earlier. For a
		/// product that is not configurable, it returns default settings without touching the
		/// device or the cache.
		/// </summary>
		public DisplaySettings GetDisplaySettings()
		{
			DisplaySettings displaySettings = new DisplaySettings();

			if (ProductVersion != null && ProductVersion.IsConfigurable)
			{
				MbusMasterFunctions mbusProtocol = OpenModbusConnection();
				try
				{
					if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
					{
						// Out-of-range modes map to UNKNOWN_MIN, which SaveDisplaySettings
						// declines to write back.
						int results = (int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_DISPLAY_MODE);
						if (results > (int)DisplayModeEnum.UNKNOWN_MIN && results < (int)DisplayModeEnum.UNKNOWN_MAX)
							displaySettings.DisplayMode = (DisplayModeEnum)results;
						else
							displaySettings.DisplayMode = DisplayModeEnum.UNKNOWN_MIN;

						displaySettings.DisplayedDecimalPlaces = (int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_DECIMAL_POSITION);
						displaySettings.LowFlowCutoff = (int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_LOW_FLOW_CUTOFF);

						results = (int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_TOTAL_DISPLAY_FORMAT);
						if (results > (int)TotalFormatEnum.UNKNOWN_MIN && results < (int)TotalFormatEnum.UNKNOWN_MAX)
							displaySettings.TotalFormat = (TotalFormatEnum)results;
						else
							displaySettings.TotalFormat = TotalFormatEnum.UNKNOWN_MIN;

						displaySettings.GrandTotalEnabled = ((int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_GRAND_TOTAL_ENABLED) == 1);
					}
				}
				catch (Exception e)
				{
					statusMessage = "Error communicating with device - " + e.Message;
				}
				finally
				{
					CloseModbusConnection(mbusProtocol);
				}

				// Cache the values for the chart display
				if (string.IsNullOrEmpty(statusMessage))
					cachedDisplaySettings = displaySettings;
			}

			return (string.IsNullOrEmpty(statusMessage)) ? displaySettings : null;
		}

		/// <summary>
		/// Requires no pending statusMessage and a configurable product. Once one write fails,
		/// statusMessage makes every later SetModbusValue call skip its write, WRITE_TO_FLASH is
		/// not sent, and false is returned; writes that already succeeded are not undone.
		/// </summary>
		public bool SaveDisplaySettings(DisplaySettings settings)
		{
			bool saved = false;

			if (settings != null && string.IsNullOrEmpty(statusMessage) && ProductVersion != null && ProductVersion.IsConfigurable)
			{
				MbusMasterFunctions mbusProtocol = OpenModbusConnection();
				try
				{
					if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
					{
						if (settings.DisplayMode != DisplayModeEnum.UNKNOWN_MIN)
                           SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_DISPLAY_MODE, (int)settings.DisplayMode);

						SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_DECIMAL_POSITION, settings.DisplayedDecimalPlaces);
						SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_LOW_FLOW_CUTOFF, settings.LowFlowCutoff);

						if (settings.TotalFormat != TotalFormatEnum.UNKNOWN_MIN)
                           SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_TOTAL_DISPLAY_FORMAT, (int)settings.TotalFormat);

						SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_GRAND_TOTAL_ENABLED, (settings.GrandTotalEnabled) ? 1 : 0);

						// Finally, save the flash records and force a device reboot
						if (string.IsNullOrEmpty(statusMessage))
							SetModbusValue(ref mbusProtocol, CommandTypeEnum.WRITE_TO_FLASH, 1f);

						if (string.IsNullOrEmpty(statusMessage))
							saved = true;
					}
				}
				catch (Exception e)
				{
					statusMessage = "Error communicating with device - " + e.Message;
				}
				finally
				{
					CloseModbusConnection(mbusProtocol);
				}

                // The caller's object itself becomes the cached settings, so later changes to it
                // affect how MONITORING formats values.
                if (saved)
                    cachedDisplaySettings = settings;
            }

            return saved;
        }

		/// <summary>
		/// Reads the four setpoints and, when the version allows output calibration, the displayed
		/// values at 4 mA and 20 mA. Like GetDisplaySettings, it returns null whenever
		/// statusMessage is set.
		/// </summary>
		public OutputSettings GetOutputSettings()
		{
			OutputSettings outputSettings = new OutputSettings();

			if (ProductVersion != null && ProductVersion.IsConfigurable)
			{
				MbusMasterFunctions mbusProtocol = OpenModbusConnection();
				try
				{
					if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
					{
						outputSettings.SetPoint1 = GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_SETPOINT_1);
						outputSettings.SetPoint2 = GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_SETPOINT_2);
						outputSettings.SetPoint3 = GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_SETPOINT_3);
						outputSettings.SetPoint4 = GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_SETPOINT_4);

						if (ProductVersion.AllowOutputCalibration)
						{
							outputSettings.Output4mAAtRate = GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_DISPLAYED_VALUE_4mA);
							outputSettings.Output20mAAtRate = GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_DISPLAYED_VALUE_20mA);
						}
					}
				}
				catch (Exception e)
				{
					statusMessage = "Error communicating with device - " + e.Message;
				}
				finally
				{
					CloseModbusConnection(mbusProtocol);
				}
			}

			return (string.IsNullOrEmpty(statusMessage)) ? outputSettings : null;
		}

		/// <summary>
		/// Same write-then-commit pattern as SaveDisplaySettings, applied to the setpoints and the
		/// optional calibration values. Returns true only if the flash commit also left no error.
		/// </summary>
		public bool SaveOutputSettings(OutputSettings settings)
		{
			bool saved = false;

			if (settings != null && string.IsNullOrEmpty(statusMessage) && ProductVersion != null && ProductVersion.IsConfigurable)
			{
				MbusMasterFunctions mbusProtocol = OpenModbusConnection();
				try
				{
					if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
					{
						SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_SETPOINT_1, settings.SetPoint1);
						SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_SETPOINT_2, settings.SetPoint2);
						SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_SETPOINT_3, settings.SetPoint3);
						SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_SETPOINT_4, settings.SetPoint4);

						if (ProductVersion.AllowOutputCalibration)
						{
							SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_DISPLAYED_VALUE_4mA, settings.Output4mAAtRate);
							SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_DISPLAYED_VALUE_20mA, settings.Output20mAAtRate);
						}

						// Finally, save the flash records and force a device reboot
						if (string.IsNullOrEmpty(statusMessage))
							SetModbusValue(ref mbusProtocol, CommandTypeEnum.WRITE_TO_FLASH, 1f);						

						if (string.IsNullOrEmpty(statusMessage))
							saved = true;
					}
				}
				catch (Exception e)
				{
					statusMessage = "Error communicating with device - " + e.Message;
				}
				finally
				{
					CloseModbusConnection(mbusProtocol);
				}
			}

			return saved;
		}

		/// <summary>
		/// Has no product-version check. Returns 0 when the connection or read fails, with the
		/// cause left in statusMessage.
		/// </summary>
		public int GetPassword()
		{
			int password = 0;

			MbusMasterFunctions mbusProtocol = OpenModbusConnection();
			try
			{
				if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
					password = (int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_PASSWORD);
			}
			catch (Exception e)
			{
				statusMessage = "Error communicating with device - " + e.Message;
			}
			finally
			{
				CloseModbusConnection(mbusProtocol);
			}

			return password;
		}

		/// <summary>
		/// Writes the password and commits it to flash. Unlike the settings savers, it does not
		/// check the product version or a pending statusMessage before opening.
		/// </summary>
		public bool SavePassword(int password)
		{
			bool saved = false;

			MbusMasterFunctions mbusProtocol = OpenModbusConnection();
			try
			{
				if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
				{
					SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_PASSWORD, password);

					// Finally, save the flash records and force a device reboot
					if (string.IsNullOrEmpty(statusMessage))
						SetModbusValue(ref mbusProtocol, CommandTypeEnum.WRITE_TO_FLASH, 1f);					

					if (string.IsNullOrEmpty(statusMessage))
						saved = true;
				}
			}
			catch (Exception e)
			{
				statusMessage = "Error communicating with device - " + e.Message;
			}
			finally
			{
				CloseModbusConnection(mbusProtocol);
			}		

			return saved;
		}

		// Writes the GUI selected/configurad 4mA (0%) value to the target device
		public bool SetDAC4mA(int dacValue)
		{
			bool saved = false;

			MbusMasterFunctions mbusProtocol = OpenModbusConnection();
			try
			{
				if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
				{
					// No WRITE_TO_FLASH follows this write, and the same holds in SetDAC20mA.
					SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_DAC_4mA, dacValue);					

					if (string.IsNullOrEmpty(statusMessage))
						saved = true;
				}
			}
			catch (Exception e)
			{
				statusMessage = "Error communicating with device - " + e.Message;
			}
			finally
			{
				CloseModbusConnection(mbusProtocol);
			}		

			return saved;
		}

		// Writes the GUI selected/configurad 20mA (100%) value to the target device
		public bool SetDAC20mA(int dacValue)
		{
			bool saved = false;

			MbusMasterFunctions mbusProtocol = OpenModbusConnection();
			try
			{
				if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
				{
					SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_DAC_20mA, dacValue);					

					if (string.IsNullOrEmpty(statusMessage))
						saved = true;
				}
			}
			catch (Exception e)
			{
				statusMessage = "Error communicating with device - " + e.Message;
			}
			finally
			{
				CloseModbusConnection(mbusProtocol);
			}		

			return saved;
		}

		/// <summary>
		/// When input selection is supported, reads the selected input and sample period; otherwise
		/// assumes 4-20 mA and reads neither. It then reads the point count, replacing values
		/// outside 2..16 with 2, and one input/display register pair per point.
		/// </summary>
		public InputSettings GetInputSettings()
		{
			InputSettings inputSettings = new InputSettings();

			if (ProductVersion != null && ProductVersion.IsConfigurable)
			{
				MbusMasterFunctions mbusProtocol = OpenModbusConnection();
				try
				{
					if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
					{
                        int results;

                        if (ProductVersion.AllowInputSelection)
                        {
                            // Product supports multiple input types
                            results = (int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_SELECTED_INPUT);
                            if (results > (int)SelectedInputEnum.UNKNOWN_MIN && results < (int)SelectedInputEnum.UNKNOWN_MAX)
                                inputSettings.SelectedInput = (SelectedInputEnum)results;
                            else
							    inputSettings.SelectedInput = SelectedInputEnum.UNKNOWN_MIN;

                            inputSettings.SamplePeriod = (int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_SAMPLE_PERIOD);                             
                        }
                        else
                        {
							// Only one input type, so we assume 4-20 mA
							inputSettings.SelectedInput = SelectedInputEnum.INPUT_4mA_20mA;
                        }

						results = (int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_NUM_CALIB_POINTS);
						if (results < 2 || results > 16)
							results = 2;
						inputSettings.NumberOfLinearizationPoints = results;

						for (int i = 0; i < results; i++)
						{
							LinearizationPoint lp = new LinearizationPoint();
							// Command ids for the points are laid out in pairs, so point i uses
							// GET_LINEAR_INPUT_1 + 2i and GET_LINEAR_DISPLAY_1 + 2i. For example,
							// i = 3 adds 6 to each base id.
							lp.InputValue = GetModbusValue(ref mbusProtocol, (CommandTypeEnum)((int)CommandTypeEnum.GET_LINEAR_INPUT_1 + (i * 2)));
							lp.DisplayValue = GetModbusValue(ref mbusProtocol, (CommandTypeEnum)((int)CommandTypeEnum.GET_LINEAR_DISPLAY_1 + (i * 2)));
							inputSettings.LinearizationPoints.Add(lp);
						}
					}
				}
				catch (Exception e)
				{
					statusMessage = "Error communicating with device - " + e.Message;
				}
				finally
				{
					CloseModbusConnection(mbusProtocol);
				}
			}

			return (string.IsNullOrEmpty(statusMessage)) ? inputSettings : null;
		}

		/// <summary>
		/// Writes the input type only when selection is supported and the type is known, and the
		/// sample period only for INPUT_PULSE. It then writes the point count and the points and
		/// commits to flash, under the same skip-after-failure rule as the other savers.
		/// </summary>
		public bool SaveInputSettings(InputSettings settings)
		{
			bool saved = false;

			if (settings != null && string.IsNullOrEmpty(statusMessage) && ProductVersion != null && ProductVersion.IsConfigurable)
			{
				MbusMasterFunctions mbusProtocol = OpenModbusConnection();
				try
				{
					if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
					{
                        if (ProductVersion.AllowInputSelection && settings.SelectedInput != SelectedInputEnum.UNKNOWN_MIN)
                        {
                            // Product supports multiple input types
						    SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_SELECTED_INPUT, (int)settings.SelectedInput);

                            // Save the sample period if pulse mode is selected
                            if (settings.SelectedInput == SelectedInputEnum.INPUT_PULSE)
                                SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_SAMPLE_PERIOD, settings.SamplePeriod);
                        }

						// The count written is the smaller of the requested count and the points
						// actually supplied. For example, 8 requested with 5 points in the list
						// writes 5.
						int numberOfPoints = settings.NumberOfLinearizationPoints;
						if (settings.LinearizationPoints.Count < numberOfPoints)
							numberOfPoints = settings.LinearizationPoints.Count;

						SetModbusValue(ref mbusProtocol, CommandTypeEnum.SET_NUM_CALIB_POINTS, numberOfPoints);

						for (int i = 0; i < numberOfPoints; i++)
						{
							LinearizationPoint lp = settings.LinearizationPoints[i];
							SetModbusValue(ref mbusProtocol, (CommandTypeEnum)((int)CommandTypeEnum.SET_LINEAR_INPUT_1 + (i * 2)), lp.InputValue);
							SetModbusValue(ref mbusProtocol, (CommandTypeEnum)((int)CommandTypeEnum.SET_LINEAR_DISPLAY_1 + (i * 2)), lp.DisplayValue);
						}

						// Finally, save the flash records and force a device reboot
						if (string.IsNullOrEmpty(statusMessage))
							SetModbusValue(ref mbusProtocol, CommandTypeEnum.WRITE_TO_FLASH, 1f);						

						if (string.IsNullOrEmpty(statusMessage))
							saved = true;
					}
				}
				catch (Exception e)
				{
					statusMessage = "Error communicating with device - " + e.Message;
				}
				finally
				{
					CloseModbusConnection(mbusProtocol);
				}
			}

			return saved;
		}

		/// <summary>
		/// Writes 1 to whatever register or coil commandType maps to, without a flash commit.
		/// Returns true when no error was recorded.
		/// </summary>
		public bool CaptureValue(CommandTypeEnum commandType)
		{
			bool saved = false;

			MbusMasterFunctions mbusProtocol = OpenModbusConnection();
			try
			{
				if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
				{
					SetModbusValue(ref mbusProtocol, commandType, 1);					

					if (string.IsNullOrEmpty(statusMessage))
						saved = true;
				}
			}
			catch (Exception e)
			{
				statusMessage = "Error communicating with device - " + e.Message;
			}
			finally
			{
				CloseModbusConnection(mbusProtocol);
			}		

			return saved;
		}
		
		#endregion Device_Communication

		#region Discovery_Methods

		// Determine the protocol by attempting connections on the Modbus and text ports
        protected bool DiscoverMessageType(bool forceRediscovery)
		{
			// Starts true, so every path without a network connect attempt reports done: COM port,
			// bad address or retries exhausted. Only a failed attempt with retries left returns
			// false.
			bool discovered = true;

			if (forceRediscovery)
				communicationType = MessageTypeEnum.UNKNOWN;

			// Check if the message type has already be determined
			if (communicationType == MessageTypeEnum.UNKNOWN)
			{
				// A COM port means Modbus RTU over serial, chosen without probing.
				if (comPort > 0)
				{
					communicationType = MessageTypeEnum.MODBUS;
				}
				else
				{
					// IPAddress.Any, the field's default, has 0 as its first byte, so an unset
					// address is reported as invalid.
					if (ipAddress == null)
						statusMessage = "Missing IP address";
					else if (ipAddress.GetAddressBytes()[0] == 0)
						statusMessage = "Invalid IP address";
					else
					{
						if (discoverRetry < DISCOVERY_RETRY_COUNT)
						{
							// Haven't exceeded max number of retries, so check if the device listens on either port
							discovered = false;

							// See if the device responds on 2001/2101
							Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

							try
							{
								// Even retry counts try the Modbus port and odd ones the text
								// port. Attempts 0, 2 and 4 use 2101 and attempts 1 and 3 use
								// 2001. The socket is only connected and closed; a successful
								// connect alone decides the protocol.
								if ((discoverRetry % 2) == 0)
								{
									s.Connect(ipAddress, MODBUS_PORT);
									communicationType = MessageTypeEnum.MODBUS;
								}
								else
								{
									s.Connect(ipAddress, TEXT_PORT);
									communicationType = MessageTypeEnum.TEXT;
								}

								discovered = true;
								discoverRetry = 0;
							}
							catch (SocketException e)
							{
								// The fifth failure (retry index 4) ends discovery with
								// statusMessage set and returns true, so Process can leave the
								// discovery state.
								if (discoverRetry == (DISCOVERY_RETRY_COUNT - 1))
								{
									statusMessage = "Unable to connect to device - " + e.Message;
									discovered = true;	// Force loop exit
									discoverRetry = 0;
								}
								else
								{
									// Stil have one or more attempts left, don't update the last error status so the
									// GUI doesn't indicate an error
									discoverRetry++;
								}
							}
							finally
							{
								s.Close();
							}
						}
					}
				}
			}

			return discovered;
		}

		// Determine the product type and software version over the text or Modbus protocol
		protected void DiscoverProductType(bool forceRediscovery)
		{
			// For text devices, the product is inferred from the total command (M0002). A
			// float.MinValue result, meaning a timeout or an error-only reply, selects one product
			// type, and any other result selects the other.
			if (productTypeId == ProductTypeEnum.UNKNOWN_MIN || forceRediscovery)
			{
				switch (communicationType)
				{
					case MessageTypeEnum.TEXT:
					{
						float totalValue = GetTextValue("\u0002M0002\r\n");
						if (float.MinValue.Equals(totalValue))
						{
							productTypeId = ProductTypeEnum.DIGACOM;
						}
						else
						{
							productTypeId = ProductTypeEnum.DIGATOUCH;
						}
						// Both caches are cleared so the getters look up the newly chosen type.
						cachedProductType = null;
						cachedProductVersion = null;
						break;
					}
					case MessageTypeEnum.MODBUS:
					{
						// Read the product type & version over Modbus
						MbusMasterFunctions mbusProtocol = OpenModbusConnection();
						try
						{
							if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
							{
								// Reads the product type, then the version and, for configurable
								// versions, the display settings, all over one held connection. A
								// type outside the enum range is treated as an invalid response.
								int results = (int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.DISCOVER_PRODUCT_TYPE);
								if (string.IsNullOrEmpty(statusMessage))
								{
									// Confirm the product type is valid before storing
									if (results > (int)ProductTypeEnum.UNKNOWN_MIN && results < (int)ProductTypeEnum.UNKNOWN_MAX)
									{
										productTypeId = (ProductTypeEnum)results;
										cachedProductType = null;

										// Read the software version next
										ushort swVersion = (ushort)GetModbusValue(ref mbusProtocol, CommandTypeEnum.DISCOVER_SOFTWARE_VERSION);
										if (string.IsNullOrEmpty(statusMessage))
										{
											// Parse into major/minor version numbers
											byte maj = (byte)(swVersion >> 8);
											// The version register packs the major number in the
											// high byte and the minor in the low byte. For
											// example, 0x0205 gives 2 + 5/100 = 2.05. Either part
											// above 99 yields 0.0.
											byte min = (byte)(swVersion & 0xFF);

											if (maj > 99 || min > 99)
												softwareVersion = 0.0;
											else
												softwareVersion = maj + (min / 100f);
										}
										else
										{
											softwareVersion = 0.0;
										}
										// Cleared after the version changes, so the ProductVersion
										// check below looks it up afresh.
										cachedProductVersion = null;

										// Get the current product settings while connected
										if (ProductVersion != null && ProductVersion.IsConfigurable)
										{
											// Read only the settings, not the SetPoints

											// Get the display mode and check bounds against the fRate/3 enumeration
											results = (int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_DISPLAY_MODE);
											if (results > (int)DisplayModeEnum.UNKNOWN_MIN && results < (int)DisplayModeEnum.UNKNOWN_MAX)
												cachedDisplaySettings.DisplayMode = (DisplayModeEnum)results;
											else
												cachedDisplaySettings.DisplayMode = DisplayModeEnum.UNKNOWN_MIN;

											cachedDisplaySettings.DisplayedDecimalPlaces = (int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_DECIMAL_POSITION);
											cachedDisplaySettings.LowFlowCutoff = (int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_LOW_FLOW_CUTOFF);

											results = (int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_TOTAL_DISPLAY_FORMAT);
											if (results > (int)TotalFormatEnum.UNKNOWN_MIN && results < (int)TotalFormatEnum.UNKNOWN_MAX)
												cachedDisplaySettings.TotalFormat = (TotalFormatEnum)results;
											else
												cachedDisplaySettings.TotalFormat = TotalFormatEnum.UNKNOWN_MIN;

											cachedDisplaySettings.GrandTotalEnabled = ((int)GetModbusValue(ref mbusProtocol, CommandTypeEnum.GET_GRAND_TOTAL_ENABLED) == 1);
										}
									}
									else
									{
										statusMessage = "Invalid response to product type request";
									}
								}
							}
						}
						catch (Exception e)
						{
							statusMessage = "Error communicating with device - " + e.Message;
						}
						finally
						{
							CloseModbusConnection(mbusProtocol);
						}
						break;
					}
					default:
					{
						statusMessage = "Unsupported communication protocol.";
						break;
					}
				}
			}
		}

		/// <summary>
		/// Each call must be balanced by exactly one UnlockDevice. The Open methods do this
		/// themselves on failure, and the Close methods do it after a successful open.
		/// </summary>
		private void LockDevice()
		{
			// Wait indefinitely for the device to become available for exclusive access
			deviceAvailable.WaitOne();
		}

		private void UnlockDevice()
		{
			// Release our exclusive access/lock to this device
			deviceAvailable.Set();
		}

		#endregion Discovery_Methods

		#region External_Notification_Methods


        /// <summary>
        /// Applies a discovery result when DiscoveryEnabled is set. A change in the MAC or IP
        /// address moves the device straight to DISCOVERING, bypassing the nextAttempt wait in
        /// INITIAL.
        /// </summary>
        public void UpdateFromDiscovery(byte[] macAddressRaw, IPAddress ipAddress, IPAddress netMask, IPAddress defaultGateway, string networkModuleName, string firmwareVersion, bool dhcpEnabled)
		{
			if (discoveryEnabled)
			{
				bool forceDiscovery = false;

				lock (this)
				{
					// Check whether the MAC address or IP address reported by discovery differs from the stored values

					if (this.MACAddressRaw == null || string.Compare(this.MACAddress, FormatMACAddress(macAddressRaw)) != 0)
					{
						// MAC addresses are compared as formatted hex strings, so an equal address
						// held in another array instance is not treated as a change.
						forceDiscovery = true;
						this.MACAddressRaw = macAddressRaw;
					}

					if (this.IPAddress == null || string.Compare(this.IPAddress.ToString(), ipAddress.ToString()) != 0)
					{
						forceDiscovery = true;
						this.IPAddress = ipAddress;
					}

					if (forceDiscovery)
					{
						// Address changed, so force another discovery
						state = DeviceStateEnum.DISCOVERING;
						statusMessage = null;
						DeviceManager.NotifyDeviceUpdated(DeviceGuid);
					}
				}
			}
		}

		/// <summary>
		/// Does not take lock(this). If the device is MONITORING, the next Process call finds both
		/// timers due, so it queries and logs at once.
		/// </summary>
		public void ResetQueryCycle()
		{
			// Set both timers to be ready to process the next query/log, instead of 
			// waiting for the configured wait time to expire

			nextAttempt = DateTime.MinValue;
			nextLogAttempt = DateTime.MinValue;
		}

		/// <summary>
		/// Forces NEGOTIATING with the timers due, so the next Process call probes the protocol and
		/// product again. Like ResetQueryCycle, it does not take lock(this).
		/// </summary>
		public void Rediscover()
		{
			nextAttempt = DateTime.MinValue;
			nextLogAttempt = DateTime.MinValue;
			statusMessage = null;
			state = DeviceStateEnum.NEGOTIATING;
		}

		#endregion External_Notification_Methods
		
		#region Device_Communication_Methods

		/// <summary>
		/// On success, returns an open protocol while still holding deviceAvailable, and the caller
		/// must pass it to CloseModbusConnection. On failure, returns null with statusMessage set
		/// and the lock already released. Serial links use COM&lt;n&gt; at 9600 baud, 8 data bits,
		/// 1 stop bit and no parity; network links use RTU over TCP on MODBUS_PORT. Each makes up
		/// to 20 attempts with a 1.5 s timeout.
		/// </summary>
		protected MbusMasterFunctions OpenModbusConnection()
		{
			MbusMasterFunctions mbusProtocol = null;

			LockDevice();

			try
			{
				int errorCode;
				int i;

				if (comPort > 0)
				{
					errorCode = 0;
					for (i = 0; i < CONNECTION_RETRY_COUNT; i++)
					{
						// The port name is built with en-US formatting; ComPort 3 becomes COM3.
						MbusRtuMasterProtocol prot = new MbusRtuMasterProtocol("COM" + comPort.ToString(CultureInfo.GetCultureInfo("en-US")), 9600, MbusSerialMasterProtocol.SER_DATABITS_8, MbusSerialMasterProtocol.SER_STOPBITS_1, MbusSerialMasterProtocol.SER_PARITY_NONE);
						prot.setTimeout(1500);
						errorCode = prot.openProtocol();
						if (errorCode == 0)
						{
							mbusProtocol = prot;
							break;
						}
						else
						{
							prot.closeProtocol();
							Thread.Sleep(100);
						}
					}

					// Only the last attempt's error code is reported: FTALK_OPEN_ERR as device not
					// found, and any other code with the library's error text.
					if (errorCode == BusProtocolErrors.FTALK_OPEN_ERR)
						statusMessage = "Device not found";
					else if (errorCode != 0)
						statusMessage = "Error establishing connection " + BusProtocolErrors.getBusProtocolErrorText(errorCode);
				}
				else
				{
					if (ipAddress == null)
						statusMessage = "Missing IP address";
					else if (ipAddress.GetAddressBytes()[0] == 0)
						statusMessage = "Invalid IP address";
					else
					{
						errorCode = 0;
						for (i = 0; i < CONNECTION_RETRY_COUNT; i++)
						{
							// Open a Modbus RTU over TCP connection to the device
							MbusRtuOverTcpMasterProtocol prot = new MbusRtuOverTcpMasterProtocol(ipAddress.ToString(), (short)MODBUS_PORT);
							prot.setTimeout(1500);
							errorCode = prot.openProtocol();
							if (errorCode == 0)
							{
								mbusProtocol = prot;
								break;
							}
							else
							{
								prot.closeProtocol();
								Thread.Sleep(100);
							}
						}

						if (errorCode == BusProtocolErrors.FTALK_OPEN_ERR)
							statusMessage = "Device not found";
						else if (errorCode != 0)
							statusMessage = "Error establishing connection " + BusProtocolErrors.getBusProtocolErrorText(errorCode);
					}
				}
			}
			catch (Exception e)
			{
				statusMessage = "Error connecting to device - " + e.Message;
			}
			finally
			{
				// Releasing the lock here only on failure makes the Close method the single
				// release point for an open connection.
				if (mbusProtocol == null)
					UnlockDevice();
			}

			return mbusProtocol;
		}

		#region Text_Communication

		/// <summary>
		/// Holds deviceAvailable from here until CloseTextConnection. On any exception the message
		/// is recorded, and because telnetSession is still null, finally releases the lock.
		/// </summary>
		protected void OpenTextConnection()
		{
			LockDevice();

			try
			{
				if (ipAddress == null)
					statusMessage = "Missing IP address";
				else if (ipAddress.GetAddressBytes()[0] == 0)
					statusMessage = "Invalid IP address";

				TelnetWrapper telnet = new TelnetWrapper();
				telnet.Connect(ipAddress, TEXT_PORT);

				// A fresh buffer per connection means each query's reply starts at offset 0.
				queryBuffer = new byte[BUFFER_SIZE];

				telnetSession = telnet;
			}
			catch (Exception e)
			{
				statusMessage = "Error connecting to device - " + e.Message;
			}
			finally
			{
				if (telnetSession == null)
					UnlockDevice();
			}
		}
		
		/// <summary>
		/// Convenience overload that opens and closes its own connection. It must not be called
		/// while this thread already holds an open connection, because deviceAvailable is not
		/// reentrant and the open would wait forever.
		/// </summary>
		protected float GetModbusValue(CommandTypeEnum commandTypeId)
		{
			MbusMasterFunctions mbusProtocol = null;
			return GetModbusValue(ref mbusProtocol, commandTypeId);
		}

		/// <summary>
		/// Reads one register value. When mbusProtocol is null, it opens a connection and closes it
		/// in finally; otherwise it uses the caller's. A failed attempt closes and reopens the
		/// connection, and since the parameter is ref, the caller receives the replacement (or
		/// null) and closes that. Returns 0 on failure, with statusMessage set.
		/// </summary>
		protected float GetModbusValue(ref MbusMasterFunctions mbusProtocol, CommandTypeEnum commandTypeId)
		{
			float resultsValue = 0;

			// Use the default 7K+ ModBus address if the user has not specified otherwise
			int modBusAddress = 1;
			if (this.ModBusAddress > 0)
				modBusAddress = this.ModBusAddress;

			bool closeConnection = false;
        
			try
			{
				if (mbusProtocol == null)
				{
					// Delay closing since called method does not know whether to close connections
					closeConnection = true;

					mbusProtocol = OpenModbusConnection();
				}

				if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
				{
					// Retrieve the command type for this command
					CommandType cmdType = DorlaTraSettings.Settings.GetCommandType(commandTypeId);
					if (cmdType == null)
						throw new ApplicationException("Unknown command type");

					// Check if this is a float operation or not
					bool isFloat = (cmdType.RegisterType == RegisterTypeEnum.FLOAT);
					int readAddress = cmdType.AddressOffset + 1;
					OpCodeEnum opCode = cmdType.OpCode;

					int errorCode = 0;
					short[] regValue = new short[1];
					float[] flValue = new float[1];

					// Retry requests which fail due to Command Not Acknowledged which indicates the product
					// is busy and did not respond in time...sleep for .5 second and try up to 10 times
					for (int i = 0; i < QUERY_RETRY_COUNT && mbusProtocol != null; i++)
					{
						if (isFloat)
						{
							switch (opCode)
							{
								case OpCodeEnum.READ_HOLDING:
									errorCode = mbusProtocol.readMultipleFloats(modBusAddress, readAddress, flValue, 1);
									break;
								case OpCodeEnum.READ_INPUT:
									errorCode = mbusProtocol.readInputFloats(modBusAddress, readAddress, flValue, 1);
									break;
								default:
									throw new ApplicationException("Invalid Operation Code");
							}

							if (errorCode == 0)
							{
								resultsValue = flValue[0];
								break;
							}
						}
						else
						{
							switch (opCode)
							{
								case OpCodeEnum.READ_HOLDING:
									errorCode = mbusProtocol.readMultipleRegisters(modBusAddress, readAddress, regValue, 1);
									break;
								case OpCodeEnum.READ_INPUT:
									errorCode = mbusProtocol.readInputRegisters(modBusAddress, readAddress, regValue, 1);
									break;
								default:
									throw new ApplicationException("Invalid Operation Code");
							}

							if (errorCode == 0)
							{
								// 16-bit registers are read as signed short, so a raw 0xFFFF comes
								// back as -1 before widening to float.
								resultsValue = regValue[0];
								break;
							}
						}

						// After a failed attempt, the connection is closed (releasing the lock),
						// the thread sleeps 500 ms and a new connection is opened; no reconnect
						// follows the tenth failure. If reopening fails, mbusProtocol is null and
						// the loop condition ends the retries.
						if (errorCode != 0 && i < QUERY_RETRY_COUNT - 1)
						{
							// Don't require two invocations to close, so close connection now
							CloseModbusConnection(mbusProtocol);
							mbusProtocol = null;

							// Wait a bit and retry the connection (which will be closed on the next loop)
							System.Threading.Thread.Sleep(500);
							mbusProtocol = OpenModbusConnection();
						}
					}

					// The final error code overwrites any message OpenModbusConnection wrote
					// during a failed reconnect.
					if (errorCode == BusProtocolErrors.FTALK_OPEN_ERR)
						statusMessage = "Device not found";
					else if (errorCode != 0)
						statusMessage = "Error establishing connection " + BusProtocolErrors.getBusProtocolErrorText(errorCode);
				}
			}
			catch (Exception e)
			{
				statusMessage = "Error communicating with device - " + e.Message;
			}
			finally
			{
				if (closeConnection)
					CloseModbusConnection(mbusProtocol);
			}

            return resultsValue;
		}

		/// <summary>
		/// Writes one value under the same connection, retry and reconnect rules as GetModbusValue.
		/// Float registers take the value as is. 16-bit registers take it truncated to short, so
		/// 3.7 becomes 3. Coils are switched on only when the value equals 1.
		/// </summary>
		protected void SetModbusValue(ref MbusMasterFunctions mbusProtocol, CommandTypeEnum commandTypeId, float value)
		{
			bool closeConnection = false;

			// Use the default 7K+ ModBus address if the user has not specified otherwise
			int modBusAddress = 1;
			if (this.ModBusAddress > 0)
				modBusAddress = this.ModBusAddress;

			try
			{
				if (mbusProtocol == null)
				{
					// Delay closing since called method does not know whether to close connections
					closeConnection = true;
					mbusProtocol = OpenModbusConnection();
				}

				if (mbusProtocol != null && string.IsNullOrEmpty(statusMessage))
				{
					// Retrieve the command type for this command
					CommandType cmdType = DorlaTraSettings.Settings.GetCommandType(commandTypeId);
					if (cmdType == null)
						throw new ApplicationException("Unknown command type");

					// Check if this is a float operation or not
					bool isFloat = (cmdType.RegisterType == RegisterTypeEnum.FLOAT);
					int writeAddress = cmdType.AddressOffset + 1;
					OpCodeEnum opCode = cmdType.OpCode;

					int errorCode = 0;

					// Retry requests which fail due to Command Not Acknowledged which indicates the product
					// is busy and did not respond in time...sleep for .5 second and try up to 10 times
					for (int i = 0; i < QUERY_RETRY_COUNT && mbusProtocol != null; i++)
					{
						if (isFloat)
						{
							float[] flValue = new float[1];
							flValue[0] = value;

							switch (opCode)
							{
								case OpCodeEnum.WRITE_REGISTER:
									errorCode = mbusProtocol.writeMultipleFloats(modBusAddress, writeAddress, flValue, 1);
									break;
								case OpCodeEnum.WRITE_COIL:
									errorCode = mbusProtocol.writeCoil(modBusAddress, writeAddress, (flValue[0] == 1));
									break;
								default:
									throw new ApplicationException("Invalid Operation Code");
							}

							if (errorCode == 0)
							{
								break;
							}
						}
						else
						{
							short[] regValue = new short[1];
							regValue[0] = (short)value;

							switch (opCode)
							{
								case OpCodeEnum.WRITE_REGISTER:
									errorCode = mbusProtocol.writeMultipleRegisters(modBusAddress, writeAddress, regValue);
									break;
								case OpCodeEnum.WRITE_COIL:
									errorCode = mbusProtocol.writeCoil(modBusAddress, writeAddress, (regValue[0] == 1));
									break;
								default:
									throw new ApplicationException("Invalid Operation Code");
							}

							if (errorCode == 0)
							{
								break;
							}
						}

						if (errorCode != 0 && i < QUERY_RETRY_COUNT - 1)
						{
							// Don't require two invocations to close, so close connection now
							CloseModbusConnection(mbusProtocol);
							mbusProtocol = null;

							// Wait a bit and retry the connection (which will be closed on the next loop)
							System.Threading.Thread.Sleep(500);
							mbusProtocol = OpenModbusConnection();
						}
					}

					if (errorCode == BusProtocolErrors.FTALK_OPEN_ERR)
						statusMessage = "Device not found";
					else if (errorCode != 0)
						statusMessage = "Error establishing connection " + BusProtocolErrors.getBusProtocolErrorText(errorCode);
				}
			}
			catch (Exception e)
			{
				statusMessage = "Error communicating with device - " + e.Message;
			}
			finally
			{
				if (closeConnection)
					CloseModbusConnection(mbusProtocol);
			}
		}

		/// <summary>
		/// Sends one text command over a fresh Telnet session and waits up to 10 s for
		/// OnTelnetDeviceReply. Returns float.MinValue on a timeout, a failed connection or an
		/// error-only reply. Otherwise it returns the parsed number, or 0 when parsing fails,
		/// because TryParse sets its output to 0 in that case.
		/// </summary>
		private float GetTextValue(string command)
		{
			float value = float.MinValue;

			OpenTextConnection();

			try
			{
                if (telnetSession != null)
                {
					// Prime the pump for the EventHandler that will process command replies from the Telnet interface
					telnetSession.WaitForData(queryBuffer, 0, queryBuffer.Length, OnTelnetDeviceReply);

                    // Since we are reusing our event handles, it is important that
                    // the clearing of the signal below occurs before the command is sent.
                    telnetDataReadySignal.Reset();
                    
                    telnetSession.Send(command, false);

					// Wait for the receipt of a reply message from the Telnet event handler
					if (telnetDataReadySignal.WaitOne(10000, false))
					{
						// The callback writes telnetReplyData before setting the signal, so the
						// field is read only after WaitOne succeeds.
						if (telnetReplyData != null && telnetReplyData.Length > 0)
						{
							// Convert the string response to a float numeric value
							Single.TryParse(telnetReplyData, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out value);
						}
					}
					else
					{
						// A socket error inside the callback does not set the signal, so it shows
						// up here as this timeout message, which replaces the callback's message.
						statusMessage = "Timeout error communicating with device.";
					}
				}
            }
            catch (Exception e)
            {
				statusMessage = "Error communicating with device - " + e.Message;
            }
			finally
			{
				CloseTextConnection();
			}

            return value;
        }

		/// <summary>
		/// Runs on the thread that completes the asynchronous receive. It decodes the received
		/// bytes as ASCII, splits them into CR/LF lines and looks for a rate or total reply or an
		/// error token. Finding one sets telnetDataReadySignal; otherwise it re-arms the receive
		/// just after the bytes already held, so the next packet is appended.
		/// </summary>
		void OnTelnetDeviceReply(object sender, SocketAsyncEventArgs e)
		{
			// Received a packet response from the targeted device so extract, verify, and use them
			try
			{
				if (e.SocketError == SocketError.Success)
				{
					// Cleared on each callback, so an error-only reply leaves it null, which
					// GetTextValue reads as no value.
					this.telnetReplyData = null;

					bool signal = false;

					int recvOffset = e.Offset + e.BytesTransferred;
					int dataStart = TelnetWrapper.FindDataStart(e.Buffer, recvOffset);

					string reply = Encoding.ASCII.GetString(e.Buffer, dataStart, recvOffset - dataStart);

					// Responses to queries generally look like this where the P is the protocol in use (2001)...in
					// the case of a multi-response, each one is CRLF delimited and all are included in a single packet
					// and the number at the end represents the value...well, we just find the one(s) we've queued...
					// 
					// 02 P M 0002 F 000000000005 00

					// Split any responses over multiple lines (which are quite common in our accumulator mode)
					string[] reply_segs = reply.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
					foreach (string reply_seg in reply_segs)
					{
						// A line matches in one of two ways. The first is STX, a 5-character
						// command, one data-type character, 1 to 10 digits, a dot and any
						// remainder. The second is E followed by digits anywhere in the line. Only
						// the digits before the dot become the value: a line ending M0001F123.45
						// yields 123.
						Regex regEx = new Regex(@"^((.)*(\u0002)(?<command>.{5})(?<datatype>.{1})(?<value>\d{1,10})(\.)(?<extra>.*))|(?<error>E\d{1,10})", RegexOptions.Compiled);
						Match match = regEx.Match(reply_seg);
						if (match.Success)
						{
							// Check if the error detection group has a value
							if (string.IsNullOrEmpty(match.Result("${error}")))
							{
								// M0001 and M0002 replies both fill telnetReplyData. V0001 and
								// unknown commands set nothing, and if no other line matched, the
								// receive is re-armed.
								switch (match.Result("${command}"))
								{
									case "M0001":
									{
										telnetReplyData = match.Result("${value}");
										signal = true;
										break;
									}
									case "M0002":
									{
										telnetReplyData = match.Result("${value}");
										signal = true;
										break;
									}
									// Ignore the version reply, nothing is assigned for it
									case "V0001":
									{
										break;
									}
								}
							}
							else
							{
								signal = true;	// Error occured, so signal release the listening wait
							}
						}
					}

					if (signal)
					{
						// Set signal to notify master thread data arrived to be processed...don't rearm the listener
						// so long as we have the data we need returned...otherwise, rearm and call again
						telnetDataReadySignal.Set();
					}
					else
						telnetSession.WaitForData(queryBuffer, recvOffset, BUFFER_SIZE - recvOffset, OnTelnetDeviceReply);
				}
				else
				{
					// Failed receives only record the socket error, and nothing re-arms the
					// receive.
					this.statusMessage = e.SocketError.ToString();
				}
			}
			catch (Exception exc)
			{
				this.statusMessage = exc.Message;
			}
		}

		#endregion Text_Communication

		/// <summary>
		/// Releases deviceAvailable only when given a connection, matching OpenModbusConnection,
		/// which has already released the lock whenever it returns null. It must be called exactly
		/// once per successful open, because a second Set would let another caller in while the
		/// first still holds the connection.
		/// </summary>
		protected void CloseModbusConnection(MbusMasterFunctions mbusProtocol)
		{
			if (mbusProtocol != null)
			{
				mbusProtocol.closeProtocol();
				UnlockDevice();
			}
		}

		/// <summary>
		/// Nulls telnetSession before releasing the lock, so later opens and OpenTextConnection's
		/// finally check see no session.
		/// </summary>
		protected void CloseTextConnection()
		{
			// Verify there's an active connection to close
			if (telnetSession != null)
			{
				// Close the text connection using the supported close function
				telnetSession.Close();
				telnetSession = null;
				UnlockDevice();
			}
		}

		#endregion Device_Communication_Methods

		#region QueueJob_Overrides

		public DeviceStateEnum State
		{
			get { return state; }
		}

		// Returns the status - or error - message that has been set while performing the previous processing step
		public string StatusMessage
		{
			get { return statusMessage; }
		}

		#endregion QueueJob_Overrides

		#region State_Logic_Methods

		/// <summary>
		/// Wraps by modulo 10, so 12 returns the image for 2.
		/// </summary>
		public Image GetDigitImage(int digit)
		{
			return digits[digit % digits.Length];
		}
		public Image GetDigitDot()
		{
			return digitDot;
		}


		// Image to represent the state
		public Image StateImage
		{
			get 
			{
				Image img = null;
				// Gray for a device not yet reached (INITIAL, DISCOVERING), orange while
				// negotiating or in the configuration states, green while MONITORING, and red
				// otherwise.
				switch (state)
				{
					case DeviceStateEnum.INITIAL:
					case DeviceStateEnum.DISCOVERING:
						img = statusGray;
						break;
					case DeviceStateEnum.NEGOTIATING:
					case DeviceStateEnum.UNCONFIGURED:
					case DeviceStateEnum.CONFIGURING:
					case DeviceStateEnum.CONFIGURED:
						img = statusOrange;
						break;
					case DeviceStateEnum.MONITORING:
						img = statusGreen;
						break;
					case DeviceStateEnum.UNAVAILABLE:
					default:
						img = statusRed;
						break;
				}

				return img;
			}
		}

		// Image to represent an alarm has been triggered...only valid when in MONITORING state, meaningless elsewhere
		public Image AlarmImage
		{
			get
			{
				// Uses InTriggeredRange, which ProcessAlarms recomputes on each query, so the icon
				// clears as soon as the value leaves range even while IsTriggered stays set.
				if (state == DeviceStateEnum.MONITORING)
				{
					// See if any alarms are currently triggered
					bool triggered = false;
					foreach(AlarmConfiguration ac in Alarms)
					{
						if (ac.InTriggeredRange)
						{
							triggered = true;
							break;
						}
					}

					if (triggered)
						return alarmActive;
					else
						return alarmInactive;
				}
				else
				{
					return alarmInactive;
				}
			}
		}

		#endregion State_Logic_Methods

		#region Operator_Overrides

		/// <summary>
		/// Each byte becomes two uppercase hex digits joined by hyphens, 17 characters in all.
		/// Returns null for null or for any length other than 6.
		/// </summary>
		public static string FormatMACAddress(byte[] macAddress)
		{
			string formattedMACAddress = null;
			if (macAddress != null && macAddress.Length == 6)
			{
				formattedMACAddress = string.Format("{0:X2}-{1:X2}-{2:X2}-{3:X2}-{4:X2}-{5:X2}", macAddress[0], macAddress[1], macAddress[2], macAddress[3], macAddress[4], macAddress[5]);
			}

			return formattedMACAddress;
		}

		/// <summary>
		/// Inverse of FormatMACAddress. Accepts only 17-character strings and reads hex pairs at
		/// offsets 0, 3, 6, 9, 12 and 15, without checking the separator characters between them. A
		/// non-hex pair makes byte.Parse throw FormatException, and other lengths give null.
		/// </summary>
		public static byte[] ParseMACAddress(string macAddress)
		{
			byte[] rawMACAddress = null;
			if (macAddress != null && macAddress.Length == 17)
			{
				rawMACAddress = new byte[6];
				rawMACAddress[0] = byte.Parse(macAddress.Substring(0, 2), NumberStyles.HexNumber);
				rawMACAddress[1] = byte.Parse(macAddress.Substring(3, 2), NumberStyles.HexNumber);
				rawMACAddress[2] = byte.Parse(macAddress.Substring(6, 2), NumberStyles.HexNumber);
				rawMACAddress[3] = byte.Parse(macAddress.Substring(9, 2), NumberStyles.HexNumber);
				rawMACAddress[4] = byte.Parse(macAddress.Substring(12, 2), NumberStyles.HexNumber);
				rawMACAddress[5] = byte.Parse(macAddress.Substring(15, 2), NumberStyles.HexNumber);
			}

			return rawMACAddress;
		}

		/// <summary>
		/// Binary form: the Serialize_V3 array written with BinaryFormatter, which Deserialize_V2
		/// reverses.
		/// </summary>
		public byte[] Serialize_V2()
		{
			object[] values = Serialize_V3();
			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream stream = new MemoryStream();
			formatter.Serialize(stream, values);
			return stream.ToArray();
		}

		/// <summary>
		/// Builds the fixed 29-slot layout that Deserialize_V3 reads by index. Each slot number
		/// keeps its meaning, and the trailing slots 25-28 are the only ones length-checked on
		/// load. Most numbers are stored as en-US strings; the exceptions are the log arrays,
		/// binary dates, chart type and accumulated thresholds.
		/// </summary>
		public object[] Serialize_V3()
		{
			object[] values = new object[29];

			// Product Type - 0
			values[0] = (int)this.productTypeId;

			// User Settings - 1-8
			values[1] = this.DeviceName;
			values[2] = this.MACAddress;
			if (this.IPAddress != null)
				values[3] = this.IPAddress.ToString();
			else
				values[3] = null;

			values[4] = null;  // Removed and replaced with Serialized Alarm Configuration
			values[5] = null;  // Removed and replaced with Serialized Alarm Configuration
			values[6] = null;  // Removed GPSOffset
			values[7] = null;  // Unused
			values[8] = null;  // Removed BaseEmailAddress, PrimaryEmail, CarbonCopyEmail

			// Selections
			values[9] = this.QueryIntervalSeconds.ToString("#0", CultureInfo.GetCultureInfo("en-US"));
			// The "#0" format writes whole numbers: 3.4 becomes "3", so fractional intervals and
			// chart limits do not survive a round trip.
			values[10] = this.LogIntervalSeconds.ToString("#0", CultureInfo.GetCultureInfo("en-US"));

			// Log Records
			List<LogRecord> ltLogs = this.LoggedData.GetAllLogRecords();
			DateTime startLog = DateTime.MinValue;
			int[] logDeltaTimes = null;
			float[] logValues = null;

			if (ltLogs.Count > 0)
			{
				startLog = ltLogs[0].EventTime;
				DateTime currLog = startLog;

				logDeltaTimes = new int[ltLogs.Count];
				logValues = new float[ltLogs.Count];

				for (int i = 0; i < ltLogs.Count; i++)
				{
					LogRecord lr = ltLogs[i];
					// Times are stored as tenths of a second after the first record, rounded up. A
					// record 2.35 s after the first stores 24 and reloads 2.4 s after it. currLog
					// stays at startLog, so every delta is measured from the first record.
					logDeltaTimes[i] = Convert.ToInt32(Math.Ceiling(lr.EventTime.Subtract(currLog).TotalMilliseconds / 100));
					logValues[i] = lr.Value;
				}
			}

			// With no records, startLog stays MinValue and both arrays are null; Deserialize_V3
			// skips the log block when any of slots 11-13 is null.
			values[11] = startLog.ToBinary();
			values[12] = logDeltaTimes;
			values[13] = logValues;

			// Min/Max Chart Values
			values[14] = this.MinChartValue.ToString("#0", CultureInfo.GetCultureInfo("en-US"));
			values[15] = this.MaxChartValue.ToString("#0", CultureInfo.GetCultureInfo("en-US"));

			values[16] = (this.DiscoveryEnabled) ? "1" : "0";

			// The "N" format gives 32 hex digits without hyphens.
			values[17] = this.DeviceGuid.ToString("N");

			values[18] = this.ComPort.ToString(CultureInfo.GetCultureInfo("en-US"));

			values[19] = this.LogDataDeleteAfterMonths.ToString(CultureInfo.GetCultureInfo("en-US"));

			values[20] = this.ModBusAddress.ToString(CultureInfo.GetCultureInfo("en-US"));
            
			// Alarms
            List<object[]> serializedAlarms = new List<object[]>();
			foreach (AlarmConfiguration ac in Alarms)
			{
				serializedAlarms.Add(ac.Serialize_V3());
			}
            // Each alarm contributes its own object array, so slot 21 holds an object[][].
            values[21] = serializedAlarms.ToArray();
            
			// Alarm Logs
			string[] alarmLogGuids = null;
			long[] alarmLogDates = null;
			string[] alarmLogText = null;

			// Parallel arrays in list order, newest first, left null when there are no alarm logs.
			if (AlarmLogs.Count > 0)
			{
				alarmLogGuids = new string[AlarmLogs.Count];
				alarmLogDates = new long[AlarmLogs.Count];
				alarmLogText = new string[AlarmLogs.Count];

				for (int i = 0; i < AlarmLogs.Count; i++)
				{
					AlarmLog al = AlarmLogs[i];

					alarmLogGuids[i] = al.AlarmGuid.ToString("N");
					alarmLogDates[i] = al.TriggerDate.ToBinary();
					alarmLogText[i] = al.AlarmText;
				}
			}

			values[22] = alarmLogGuids;
			values[23] = alarmLogDates;
			values[24] = alarmLogText;

			// Stored as the enum value itself rather than as a string.
			values[25] = chartType;

			values[26] = LoggedData.AccumulatedMinThresholdValue;
			values[27] = LoggedData.AccumulatedResetTime.ToBinary();
			values[28] = LoggedData.AccumulatedMaxThresholdValue;
            
			return values;
		}

		/// <summary>
		/// The stream must hold an object array, or the cast throws.
		/// </summary>
		public static TrackedDevice Deserialize_V2(byte[] data)
		{
			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream stream = new MemoryStream(data);
			
			object[] values = (object[])formatter.Deserialize(stream);

			return Deserialize_V3(values);
		}

        /// <summary>
        /// Rebuilds a device from the slot array. Slots 0-24 are read without a length check, while
        /// 25-28 are checked against values.Length so shorter arrays still load. State, protocol
        /// and timers start at their defaults, so the device goes through discovery again.
        /// </summary>
        public static TrackedDevice Deserialize_V3(object[] values)
		{
			TrackedDevice newDevice = new TrackedDevice();

			// User Settings - 1-3
			newDevice.DeviceName = (string)values[1];
			newDevice.MACAddressRaw = TrackedDevice.ParseMACAddress((string)values[2]);
			IPAddress ip = null;
			if (values[3] != null)
                ip = IPAddress.Parse((string)values[3]);
			newDevice.IPAddress = ip;

			Guid deviceGuid = Guid.Empty;
			// A missing or empty GUID is replaced with a new one, so every loaded device gets a
			// non-empty identity.
			if (values[17] != null)
				deviceGuid = new Guid((string)values[17]);
			if (Guid.Empty.Equals(deviceGuid))
				deviceGuid = Guid.NewGuid();
			newDevice.DeviceGuid = deviceGuid;

			newDevice.productTypeId = (ProductTypeEnum)values[0];

			// Selections - 9-10
			if (values[9] != null)
				newDevice.QueryIntervalSeconds = double.Parse((string)values[9], NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"));
			if (values[10] != null)
				newDevice.LogIntervalSeconds = double.Parse((string)values[10], NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"));

			// Log Records - 11-13
			if (values[11] != null && values[12] != null && values[13] != null)
			{
				DateTime dt = DateTime.FromBinary((long)values[11]);
				int[] logDeltaTimes = (int[])values[12];
				float[] logValues = (float[])values[13];

				for (int i = 0; i < logDeltaTimes.Length && i < logValues.Length; i++)
				{
					// Reverses the tenths-of-a-second deltas from Serialize_V3. If the two arrays
					// differ in length, only the shorter count is loaded.
					DateTime newDate = dt.AddMilliseconds(logDeltaTimes[i] * 100);
					newDevice.LoggedData.AddLogRecord(newDate, logValues[i]);
				}
			}

			// Min/max Chart Values - 14-15
			if (values[14] != null)
				newDevice.MinChartValue = double.Parse((string)values[14], NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"));
			if (values[15] != null)
				newDevice.MaxChartValue = double.Parse((string)values[15], NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"));

			// Only the exact string "1" enables discovery; any other non-null value disables it.
			if (values[16] != null)
				newDevice.DiscoveryEnabled = (string.Compare("1", (string)values[16]) == 0) ? true : false;

			if (values[18] != null)
				newDevice.ComPort = int.Parse((string)values[18], NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"));

			if (values[19] != null)
				newDevice.LogDataDeleteAfterMonths = int.Parse((string)values[19], NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"));

			if (values[20] != null)
				newDevice.ModBusAddress = int.Parse((string)values[20], NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"));

            // Need to handle null as a possible value for values[21]
			if(values[21] != null && values[21].GetType() == typeof(byte[][]))
			{
				// Alarm Configuration 
				byte[][] serializedAlarms = (byte[][])values[21];
				// A byte[][] slot holds per-alarm binary blobs for
				// AlarmConfiguration.Deserialize_V2. Anything else, including null, takes the
				// object[][] branch, where a null cast yields null and no alarms are added.
				if (serializedAlarms != null)
				{
					foreach (byte[] sa in serializedAlarms)
					{
						AlarmConfiguration ac = AlarmConfiguration.Deserialize_V2(sa);
						newDevice.Alarms.Add(ac);
					}
				}
			}
			else 
			{
				// Alarm Configuration - 21
				object[][] serializedAlarms = (object[][])values[21];
				if (serializedAlarms != null)
				{
					foreach (object[] sa in serializedAlarms)
					{
						AlarmConfiguration ac = AlarmConfiguration.Deserialize_V3(sa);
						newDevice.Alarms.Add(ac);
					}
				} 
			}

			if (values[22] != null && values[23] != null && values[24] != null)
			{
				string[] alarmLogGuids = (string[])values[22];
				long[] alarmLogDates = (long[])values[23];
				string[] alarmLogText = (string[])values[24];

				for (int i = 0; i < alarmLogGuids.Length && i < alarmLogDates.Length && i < alarmLogText.Length; i++)
				{
					AlarmLog al = new AlarmLog();
					// Restores each GUID from the "N" string written by Serialize_V3.
					al.AlarmGuid = new Guid(alarmLogGuids[i]);
					al.TriggerDate = DateTime.FromBinary(alarmLogDates[i]);
					al.AlarmText = alarmLogText[i];

					newDevice.AlarmLogs.Add(al);
				}
			}

			// Missing trailing slots keep the defaults set by the constructor and by
			// DeviceLoggedData.
			if (values.Length >= 26 && values[25] != null)
				newDevice.chartType = (ChartTypeEnum)values[25];

			if (values.Length >= 27 && values[26] != null)
				newDevice.LoggedData.AccumulatedMinThresholdValue = (float)values[26];

			if (values.Length >= 28 && values[27] != null)
				newDevice.LoggedData.AccumulatedResetTime = DateTime.FromBinary((long)values[27]);

			if (values.Length >= 29 && values[28] != null)
				newDevice.LoggedData.AccumulatedMaxThresholdValue = (float)values[28];

			return newDevice;
		}

		/// <summary>
		/// Orders devices by DeviceName using the culture-sensitive comparison of string.CompareTo.
		/// </summary>
		public int CompareTo(TrackedDevice other)
		{
			return DeviceName.CompareTo(other.DeviceName);
		}

		public override string ToString()
		{
			// The parent is responsible for returning a meaningful name to be placed in the ListView
			return this.DeviceName;
		}

		#endregion Operator_Overrides
	}
}
