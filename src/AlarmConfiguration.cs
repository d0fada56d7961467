namespace DorlaTra
{
	using System;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml.Serialization;
    using System.Xml.XPath;
    using System.Reflection;
    using System.Configuration;
    using System.Collections.Generic;
    using System.Net.Mail;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;




	/// <summary>
	/// Contains the configuration information for a specific alarm.
	/// </summary>
	public class AlarmConfiguration
	{
		#region Declarations
		
        public System.Guid AlarmGuid = Guid.Empty;

		/// <summary>
		/// True to enable alarm... False to disable the alarm.
		/// </summary>
		public bool EnableAlarm = true;

		/// <summary>
		/// Indicates the type of alarm to generate.
		/// </summary>
		public AlarmTypeEnum AlarmType = AlarmTypeEnum.RATE_IS_ABOVE;

		/// <summary>
		/// The value the AlarmType must exceed before triggering the alarm.
		/// </summary>
		public float ThresholdValue = 0;

		/// <summary>
		/// The number of minutes to use when calculating data based alarms and sending the value.
		/// </summary>
		public int ThresholdMinutes = 0;
        /// <summary>
        /// Parallel to ThresholdIntervalNames: the same index gives the minutes and the display
        /// name, so both arrays must keep 19 entries in the same order. For example, index 7 is 120
        /// minutes, shown as "2 Hours".
        /// </summary>
        public static int[] ThresholdIntervalMinutes = new int[19] { 1, 2, 3, 5, 10, 30, 60, 120, 180, 240, 300, 360, 420, 480, 720, 1440, 2880, 4320, 10080 };

        public static string[] ThresholdIntervalNames = new string[19] {	"1 Minute", "2 Minutes", "3 Minutes", "5 Minutes",	"10 Minutes", "30 Minutes",	"1 Hour", "2 Hours",	"3 Hours", "4 Hours", "5 Hours", "6 Hours",	"7 Hours", "8 Hours", "12 Hours", "1 Day", "2 Days", "3 Days", "1 Week"	};

		/// <summary>
		/// True to allow alerts internally within the time range... False to allow only outside of the time range.
		/// </summary>
		public bool EnableTimeFilter = false;

		/// <summary>
		/// The start time for allowed alarms.
		/// </summary>
		public DateTime AllowAlarmsAfter = DateTime.MinValue;

		/// <summary>
		/// The end time for allowed alarms.
		/// </summary>
		public DateTime AllowAlarmsBefore = DateTime.MinValue;

		/// <summary>
		/// True to enable a popup alert rather than a dialog box.
		/// </summary>
		public bool EnablePopup = false;

		/// <summary>
		/// True to send an email to the recipients list when an alarm is triggered.
		/// </summary>
		public bool EnableEmail = false;

		/// <summary>
		/// The subject line for emails sent.
		/// </summary>
		public string EmailSubject = null;

		/// <summary>
		/// The list of recipients for alerts.
		/// </summary>

		public List<string> RecipientList = new List<string>();

		/// <summary>
		/// True to indicate that the alarm conditions have been met, else false.
		/// </summary>

		public bool IsTriggered = false;

		/// <summary>
		/// True to indicate that the device is within the trigger range, else false.
		/// </summary>
        public bool InTriggeredRange = false;

		/// <summary>
		/// The time when the alert will expire and allow a new alert to be sent.
		/// </summary>
		public DateTime TriggerExpiration = DateTime.MinValue;

		/// <summary>
		/// True to send an email at the next opportunity, else false.
		/// </summary>
		public bool EmailNeedsSent = false;

		/// <summary>
		/// True to display a popup alert at the next opportunity, else false.
		/// </summary>
		public bool PopupNeedsDisplayed = false;

        /// <summary>
        /// Storage for all of the trigger values found in the data.
        /// </summary>
        public List<float> TriggerValuesList = new List<float>();

        /// <summary>
        /// Storage for all of the trigger times in the data.
        /// </summary>
        public List<DateTime> TriggerTimesList = new List<DateTime>();

		/// <summary>
		/// The time in seconds of when the next notification should occur when an alarm condition is triggered.
		/// </summary>
		public double NotificationIntervalSeconds = (600.0);
		#endregion

		/// <summary>
		/// Copies every setting and state field into a new alarm. The three lists are assigned, not
		/// copied, so the clone and this alarm share the same recipient, trigger value and trigger
		/// time lists, and a change to one shows in the other.
		/// </summary>
		public AlarmConfiguration Clone()
		{
            AlarmConfiguration ac = new AlarmConfiguration();

            ac.AlarmGuid = this.AlarmGuid;
            ac.EnableAlarm = this.EnableAlarm;
            ac.AlarmType = this.AlarmType;
            ac.ThresholdValue = this.ThresholdValue;
            ac.ThresholdMinutes = this.ThresholdMinutes;
            ac.NotificationIntervalSeconds = this.NotificationIntervalSeconds;
            ac.EnableTimeFilter = this.EnableTimeFilter;
            ac.AllowAlarmsAfter = this.AllowAlarmsAfter;
            ac.AllowAlarmsBefore = this.AllowAlarmsBefore;
            ac.EnablePopup = this.EnablePopup;
            ac.EnableEmail = this.EnableEmail;
            ac.EmailSubject = this.EmailSubject;
            ac.RecipientList = this.RecipientList;
            ac.IsTriggered = this.IsTriggered;
            ac.InTriggeredRange = this.InTriggeredRange;
            ac.TriggerExpiration = this.TriggerExpiration;
            ac.EmailNeedsSent = this.EmailNeedsSent;
            ac.PopupNeedsDisplayed = this.PopupNeedsDisplayed;
            ac.TriggerValuesList = this.TriggerValuesList;
            ac.TriggerTimesList = this.TriggerTimesList;

            return ac;
		}

        #region FormatMessage
        public string FormatMessage(string deviceName, float triggerValue, DateTime triggerTime)
        {
            StringBuilder sb = new StringBuilder();

            // Notification header
            sb.Append("An alarm was triggered for device '");
            sb.Append(deviceName);
            sb.Append("'.");

            // Alarm types other than these four add nothing between the device header and the
            // time.
            switch (this.AlarmType)
            {
                case AlarmTypeEnum.RATE_IS_ABOVE:
                case AlarmTypeEnum.RATE_IS_BELOW:
                    // Example result: "An alarm was triggered for device 'Pump'.  The value went
                    // above its threshold of '5' to a value of '7.5' at ..." followed by the time.
                    sb.Append("  The value went ");
                    if (this.AlarmType == AlarmTypeEnum.RATE_IS_BELOW)
                        sb.Append("below");
                    else
                        sb.Append("above");

                    sb.Append(" its threshold of '");
                    // Numbers are formatted with the current culture, so the decimal separator can
                    // vary.
                    sb.Append(this.ThresholdValue);
                    sb.Append("' to a value of '");
                    sb.Append(triggerValue);
                    sb.Append("'");
                    break;

                case AlarmTypeEnum.INCREASES_BY:
                case AlarmTypeEnum.DECREASES_BY:
                    sb.Append("  The value ");
                    if (this.AlarmType == AlarmTypeEnum.DECREASES_BY)
                        sb.Append("decreased");
                    else
                        sb.Append("increased");

                    sb.Append(" more than its threshold of '");
                    sb.Append(this.ThresholdValue);
                    sb.Append("'");

                    // A ThresholdMinutes value not in the table, such as the default 0, adds no
                    // "within" phrase. A match on 120 adds " within 2 hours".
                    for (int i = 0; i < AlarmConfiguration.ThresholdIntervalMinutes.Length; i++)
                    {
                        if (AlarmConfiguration.ThresholdIntervalMinutes[i] == this.ThresholdMinutes)
                        {
                            sb.Append(" within ");
                            sb.Append(AlarmConfiguration.ThresholdIntervalNames[i].ToLower());
                            break;
                        }
                    }
                    break;
            }

            sb.Append(" at ");
            // "F" is the current culture's full date and long time pattern.
            sb.Append(triggerTime.ToString("F"));
            return sb.ToString();
        }
        #endregion

		#region Configuration Serialization Routines
		
        /// <summary>
        /// Wraps the Serialize_V3 array in BinaryFormatter bytes. Deserialize_V2 reverses this.
        /// </summary>
        public byte[] Serialize_V2()
        {
            object[] values = this.Serialize_V3();

            BinaryFormatter fmt = new BinaryFormatter();
            MemoryStream memStream = new MemoryStream();

            fmt.Serialize(memStream, values);

            return memStream.ToArray();
        }

		/// <summary>
		/// Serializes this alarm into an array of data values.
		/// </summary>
		/// <returns>an array of serialized data values</returns>
		public object[] Serialize_V3()
		{
			// The index of each value is the stored format, and Deserialize_V3 reads the same
			// indices. New fields go on the end; older arrays of 17 or 18 entries still load, with
			// the later fields keeping their defaults.
			object[] values = new object[19];

			values[0] = this.EnableAlarm;
			values[1] = this.AlarmType;
			values[2] = this.ThresholdValue;

			values[3] = this.EnableTimeFilter;

            // DateTime.MinValue marks an unset time and is stored as null. On reading, a null
            // leaves the field at its MinValue default, so the round trip is exact.
            if (DateTime.MinValue.Equals(this.AllowAlarmsAfter))
                values[4] = null;
            else
                values[4] = this.AllowAlarmsAfter;

            if (DateTime.MinValue.Equals(this.AllowAlarmsBefore))
                values[5] = null;
            else
                values[5] = this.AllowAlarmsBefore;

			values[6] = this.EnablePopup;
			values[7] = this.EnableEmail;
			values[8] = this.EmailSubject;
			values[9] = this.RecipientList.ToArray();

			values[10] = this.IsTriggered;

            if (DateTime.MinValue.Equals(this.TriggerExpiration))
                values[11] = null;
            else
                values[11] = this.TriggerExpiration;

			values[12] = this.EmailNeedsSent;
            values[13] = this.PopupNeedsDisplayed;
            values[14] = this.TriggerValuesList.ToArray();
            values[15] = this.TriggerTimesList.ToArray();

            values[16] = this.AlarmGuid;
            values[17] = this.NotificationIntervalSeconds;
            values[18] = this.ThresholdMinutes;

			return values;
		}

		public static AlarmConfiguration Deserialize_V2(byte[] data)
		{
			// Set up a binary formatter that only accepts the alarm's own value types
			BinaryFormatter fmt = new BinaryFormatter();
			// Without this binder the formatter would build any type named in the data.
			fmt.Binder = new AlarmSerializationBinder();
			MemoryStream memStream = new MemoryStream(data);

			object[] values = (object[])fmt.Deserialize(memStream);
			return Deserialize_V3(values);
		}

		/// <summary>
		/// Arrays shorter than 17 entries throw. A value of the wrong type makes its cast fail, and
		/// a null at index 9, 14 or 15 makes the list constructor throw.
		/// </summary>
		public static AlarmConfiguration Deserialize_V3(object[] values)
		{
			AlarmConfiguration ac = new AlarmConfiguration();

			ac.EnableAlarm = (bool)values[0];
			ac.AlarmType = (AlarmTypeEnum)values[1];
			ac.ThresholdValue = (float)values[2];

			ac.EnableTimeFilter = (bool)values[3];

            if (values[4] != null)
                ac.AllowAlarmsAfter = (DateTime)values[4];

            if (values[5] != null)
                ac.AllowAlarmsBefore = (DateTime)values[5];

			ac.EnablePopup = (bool)values[6];
			ac.EnableEmail = (bool)values[7];
			ac.EmailSubject = (string)values[8];
            ac.RecipientList = new List<string>((string[])values[9]);

			ac.IsTriggered = (bool)values[10];

            if (values[11] != null)
                ac.TriggerExpiration = (DateTime)values[11];

			ac.EmailNeedsSent = (bool)values[12];
            ac.PopupNeedsDisplayed = (bool)values[13];
            ac.TriggerValuesList = new List<float>((float[])values[14]);
            ac.TriggerTimesList = new List<DateTime>((DateTime[])values[15]);

            ac.AlarmGuid = (Guid)values[16];

            // An 18-entry array leaves NotificationIntervalSeconds at 600 and ThresholdMinutes at
            // 0.
            if (values.Length >= 18)
                ac.NotificationIntervalSeconds = (double)values[17];

            if (values.Length >= 19)
                ac.ThresholdMinutes = (int)values[18];

			return ac;
		}

		/// <summary>
		/// Restricts deserialization to the types stored in an alarm configuration.
		/// </summary>
		private sealed class AlarmSerializationBinder : SerializationBinder
		{
			private static readonly Type[] AllowedTypes = new Type[]
			{
				typeof(object[]), typeof(bool), typeof(AlarmTypeEnum), typeof(float),
				typeof(DateTime), typeof(string), typeof(string[]), typeof(float[]),
				typeof(DateTime[]), typeof(Guid), typeof(double), typeof(int)
			};

			/// <summary>
			/// Matches on the full type name only and ignores the assembly name. Any type not in
			/// the list throws, so the whole load fails rather than returning a partial alarm.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				foreach (Type t in AllowedTypes)
				{
					if (t.FullName == typeName)
						return t;
				}

				throw new SerializationException("Unexpected type in alarm data: " + typeName);
			}
		}
		#endregion

	}
}
