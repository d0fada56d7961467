using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace DorlaTra
{
    /// <summary>
    /// One scheduled email report. Instances sort by ReportTime. The Serialize and Deserialize
    /// methods define the stored layout, so field order there must not change.
    /// </summary>
    public class ReportConfiguration : IComparable<ReportConfiguration>
    {
        /// <summary>
        /// Type of the report.
        /// </summary>
        public ReportTypeEnum ReportType = ReportTypeEnum.SUMMARY;

        /// <summary>
        /// Uniquely identifies this report so we can identify it in the widget.
        /// </summary>
        public Guid ReportGuid = Guid.Empty;

        /// <summary>
        /// Subject of the email.
        /// </summary>
        public string EmailSubject = null;

        /// <summary>
        /// List of recipients who receive this email.
        /// </summary>
        public List<string> RecipientList = new List<string>();

        /// <summary>
        /// The report will be sent at approximately this time every day.
        /// NOTE: The program uses a form timer to check this time so it may not send the email at exactly this time.
        /// Only the Hour and Minute are saved in this value.
        /// </summary>
        public DateTime ReportTime = DateTime.MinValue;

        /// <summary>
        /// Send on Sunday?
        /// </summary>
        public bool EnableSunday = true;

        /// <summary>
        /// Send on Monday?
        /// </summary>
        public bool EnableMonday = true;

        /// <summary>
        /// Send on Tuesday?
        /// </summary>
        public bool EnableTuesday = true;

        /// <summary>
        /// Send on Wednesday?
        /// </summary>
        public bool EnableWednesday = true;

        /// <summary>
        /// Send on Thursday?
        /// </summary>
        public bool EnableThursday = true;

        /// <summary>
        /// Send on Friday?
        /// </summary>
        public bool EnableFriday = true;

        /// <summary>
        /// Send on Saturday?
        /// </summary>
        public bool EnableSaturday = true;

        /// <summary>
        /// Number of past hours included in email.
        /// </summary>
        public int PastHoursIncluded = 24;

        /// <summary>
        /// List of devices that this report will send.
        /// Each ReportDeviceInfo object has the information about how each of the devices will be included in that report.
        /// </summary>
        public List<ReportDeviceInfo> DeviceInfoList = new List<ReportDeviceInfo>();

        /// <summary>
        /// Last time the report was sent.
        /// </summary>
        public DateTime LastSentDate = DateTime.MinValue;

        /// <summary>
        /// Last time the report's configuration was updated.
        /// </summary>
        public DateTime LastUpdateDate = DateTime.MinValue;

        /// <summary>
        /// List of times in the past 24 hours that should send the report.
        /// </summary>
        public List<DateTime> TriggerTimesList = new List<DateTime>();

        /// <summary>
        /// Part of report only for the ExtendedReport version
        /// </summary>
        public string ExtendedTitle = null;
        /// <summary>
        /// Part of report only for the ExtendedReport version
        /// </summary>
        public string CustomerName = null;
        /// <summary>
        /// Part of report only for the ExtendedReport version
        /// </summary>
        public string ReportingTo = null;
        /// <summary>
        /// Part of report only for the ExtendedReport version
        /// </summary>
        public int NumberOfFryers = 1;
        /// <summary>
        /// Part of report only for the ExtendedReport version
        /// </summary>
        public string StoreAddress = null;

        /// <summary>
        /// GUID to use of a device if either of the next two devices don't have the correct GUID
        /// Part of report only for the ExtendedReport version
        /// </summary>
        public Guid FilterDeviceGuid = Guid.Empty;
        /// <summary>
        /// Part of report only for the ExtendedReport version
        /// </summary>
        public Guid FreshOilDeviceGuid = Guid.Empty;
        /// <summary>
        /// Part of report only for the ExtendedReport version
        /// </summary>
        public Guid UsedOilDeviceGuid = Guid.Empty;

        /// <summary>
        /// Format the display string for the report time.
        /// </summary>
        /// <returns></returns>
        public string FormatReportTime()
        {
            string rptTime = null;

            List<string> uniqueDayList, shortDayList;

            // DateTime.MinValue means no time has been set. Either no time or no enabled day shows
            // as "None".
            if ((ReportTime != DateTime.MinValue) && (EnableSunday || EnableMonday || EnableTuesday || EnableWednesday || EnableThursday || EnableFriday || EnableSaturday))
            {
                uniqueDayList = new List<string>();
                shortDayList = new List<string>();

                if (EnableSunday)
                {
                    uniqueDayList.Add("Sunday");
                    shortDayList.Add("Sun.");
                }
                if (EnableMonday)
                {
                    uniqueDayList.Add("Monday");
                    shortDayList.Add("Mon.");
                }
                if (EnableTuesday)
                {
                    uniqueDayList.Add("Tuesday");
                    shortDayList.Add("Tue.");
                }
                if (EnableWednesday)
                {
                    uniqueDayList.Add("Wednesday");
                    shortDayList.Add("Wed.");
                }
                if (EnableThursday)
                {
                    uniqueDayList.Add("Thursday");
                    shortDayList.Add("Thu.");
                }
                if (EnableFriday)
                {
                    uniqueDayList.Add("Friday");
                    shortDayList.Add("Fri.");
                }
                if (EnableSaturday)
                {
                    uniqueDayList.Add("Saturday");
                    shortDayList.Add("Sat.");
                }

                // The order of these checks matters. For example, Monday to Friday gives "9:00 AM
                // on weekdays", Saturday and Sunday give "on weekends", and Monday, Wednesday and
                // Friday give full names. Four to six days use short names, such as "Sun., Mon.,
                // Tue., Wed.". ToShortTimeString follows the current culture.
                if (uniqueDayList.Count == 7)
                    rptTime = ReportTime.ToShortTimeString() + " every day";
                else if (uniqueDayList.Count == 5 && !uniqueDayList.Contains("Sunday") && !uniqueDayList.Contains("Saturday"))
                    rptTime = ReportTime.ToShortTimeString() + " on weekdays";
                else if (uniqueDayList.Count == 2 && uniqueDayList.Contains("Sunday") && uniqueDayList.Contains("Saturday"))
                    rptTime = ReportTime.ToShortTimeString() + " on weekends";
                else if (uniqueDayList.Count <= 3)
                    rptTime = ReportTime.ToShortTimeString() + " on " + String.Join(", ", uniqueDayList.ToArray());
                else
                    rptTime = ReportTime.ToShortTimeString() + " on " + String.Join(", ", shortDayList.ToArray());
            }
            else
            {
                rptTime = "None";
            }

            return rptTime;
        }

        /// <summary>
        /// Format the display string for when the report was last sent.
        /// </summary>
        /// <returns></returns>
        public string FormatLastSent()
        {
            string lastSent = null;
            // MinValue means the report has never been sent.
            if (LastSentDate != DateTime.MinValue)
            {
                lastSent = LastSentDate.ToShortDateString() + " " + LastSentDate.ToShortTimeString();
            }
            else
            {
                lastSent = "Never";
            }
            return lastSent;
        }

        /// <summary>
        /// Determine if this report needs to be sent.
        /// This function causes the trigger times to be calculated any time it is called.
        /// </summary>
        public bool ReportNeedsSent
        {
            get
            {
                // With no ReportTime set no trigger is added, but triggers collected earlier still
                // decide the result.
                if (ReportTime != DateTime.MinValue)
                {
                    // check to see if the report can be sent today
                    if ((DateTime.Today.DayOfWeek == DayOfWeek.Sunday && EnableSunday) ||
                        (DateTime.Today.DayOfWeek == DayOfWeek.Monday && EnableMonday) ||
                        (DateTime.Today.DayOfWeek == DayOfWeek.Tuesday && EnableTuesday) ||
                        (DateTime.Today.DayOfWeek == DayOfWeek.Wednesday && EnableWednesday) ||
                        (DateTime.Today.DayOfWeek == DayOfWeek.Thursday && EnableThursday) ||
                        (DateTime.Today.DayOfWeek == DayOfWeek.Friday && EnableFriday) ||
                        (DateTime.Today.DayOfWeek == DayOfWeek.Saturday && EnableSaturday))
                    {
                        // the report can be sent today
                        // check to see if the report needs to have be triggered due to report time

                        // get the report's last trigger time
                        DateTime reportTriggerTime = DateTime.Today.Add(ReportTime.TimeOfDay);

                        // figure out if the report needs to be sent today
                        // the LastSentDate is probably the most relevant date, but if there is no LastSentDate then use LastUpdateDate
                        DateTime reportLastSentTime = LastSentDate;
                        // If the report was never sent, the last configuration change is used
                        // instead. Example: ReportTime 9:00 and an update at 10:00 today means
                        // today's 9:00 trigger is not after 10:00, so the first send happens
                        // tomorrow.
                        if (DateTime.MinValue.Equals(reportLastSentTime))
                            reportLastSentTime = LastUpdateDate;

                        // The trigger must be later than the last send and already past. Example:
                        // ReportTime 8:00, last sent yesterday at 8:01, now 8:05, so today's 8:00
                        // is added. The Contains check keeps repeated polling from adding the same
                        // trigger twice.
                        if (reportTriggerTime.CompareTo(reportLastSentTime) > 0 && reportTriggerTime.CompareTo(DateTime.Now) < 0)
                        {
                            // if the report second triggered time came later than the first time then send the report
                            // also only send the report if the trigger time is in the past (not in the future)
                            if (!TriggerTimesList.Contains(reportTriggerTime))
                                TriggerTimesList.Add(reportTriggerTime);
                        }
                    }
                }

                // This getter never clears TriggerTimesList. It stays true until something else
                // empties the list.
                return TriggerTimesList.Count > 0;
            }
        }
        
        /// <summary>
        /// Version 2 serialization.
        /// </summary>
        /// <returns></returns>
        public byte[] Serialize_V2()
        {
            // Version 2 is the version 3 slot array wrapped in BinaryFormatter bytes.
            // Deserialize_V2 reverses this.
            object[] buffer = Serialize_V3();

            BinaryFormatter fmt = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            stream.Position = 0;
            fmt.Serialize(stream, buffer);
            return stream.ToArray();
        }

        /// <summary>
        /// Version 3 serialization.
        /// </summary>
        /// <returns></returns>
        public object[] Serialize_V3()
        {
            // The slot indices are the stored format. New fields must be appended, never inserted.
            // Guids are written as 32-digit strings without hyphens, and dates use ToBinary so
            // their Kind survives the round trip.
            object[] results = new object[25];
            results[0] = ReportGuid.ToString("N");
            results[1] = EmailSubject;
            results[2] = RecipientList.ToArray();
            results[3] = ReportTime.ToBinary();
            results[4] = EnableSunday;
            results[5] = EnableMonday;
            results[6] = EnableTuesday;
            results[7] = EnableWednesday;
            results[8] = EnableThursday;
            results[9] = EnableFriday;
            results[10] = EnableSaturday;
            results[11] = PastHoursIncluded;

            List<object[]> newDeviceInfoList = new List<object[]>();
            foreach (ReportDeviceInfo info in DeviceInfoList)
                newDeviceInfoList.Add(info.Serialize_V3());

            results[12] = newDeviceInfoList.ToArray();
            results[13] = LastSentDate.ToBinary();
            results[14] = LastUpdateDate.ToBinary();
            // The enum itself is stored here, which is why ReportDataBinder admits ReportTypeEnum
            // by name.
            results[15] = ReportType;
            results[16] = ExtendedTitle;
            results[17] = CustomerName;
            results[18] = ReportingTo;
            results[19] = NumberOfFryers;
            results[20] = StoreAddress;
            results[21] = FilterDeviceGuid.ToString("N");
            results[22] = FreshOilDeviceGuid.ToString("N");
            results[23] = UsedOilDeviceGuid.ToString("N");
            results[24] = TriggerTimesList.ToArray();
            return results;
        }

        /// <summary>
        /// Version 2 deserializarion.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ReportConfiguration Deserialize_V2(byte[] data)
        {
            BinaryFormatter fmt = new BinaryFormatter();
            // Deserialization goes through the binder, so data containing any type it rejects
            // throws SerializationException.
            fmt.Binder = new ReportDataBinder();
            MemoryStream stream = new MemoryStream(data);
            stream.Position = 0;
            object[] buffer = (object[])fmt.Deserialize(stream);

            return Deserialize_V3(buffer);

        }

        /// <summary>
        /// Version 3 deserializarion.
        /// </summary>
        public static ReportConfiguration Deserialize_V3(object[] values)
        {
            ReportConfiguration rptConfig = new DorlaTra.ReportConfiguration();

            // The casts must match the slot types Serialize_V3 writes. A missing or differently
            // typed slot throws InvalidCastException or IndexOutOfRangeException.
            rptConfig.ReportGuid = new Guid((string)values[0]);
            rptConfig.EmailSubject = (string)values[1];
            rptConfig.RecipientList = new List<string>((string[])values[2]);
            rptConfig.ReportTime = DateTime.FromBinary((long)values[3]);
            rptConfig.EnableSunday = (bool)values[4];
            rptConfig.EnableMonday = (bool)values[5];
            rptConfig.EnableTuesday = (bool)values[6];
            rptConfig.EnableWednesday = (bool)values[7];
            rptConfig.EnableThursday = (bool)values[8];
            rptConfig.EnableFriday = (bool)values[9];
            rptConfig.EnableSaturday = (bool)values[10];
            rptConfig.PastHoursIncluded = (int)values[11];

            // Older data stores each device as a version 2 byte array, newer data as an object
            // array. The runtime type picks the matching reader.
            if (values[12].GetType() == typeof(byte[][]))
            {
                byte[][] oldDeviceInfo = (byte[][])values[12];
                foreach (byte[] data in oldDeviceInfo)
                    rptConfig.DeviceInfoList.Add(ReportDeviceInfo.Deserialize_V2(data));
            }
            else
            {
                object[][] objectDeviceInfo = (object[][])values[12];
                foreach (object[] objectInfo in objectDeviceInfo)
                    rptConfig.DeviceInfoList.Add(ReportDeviceInfo.Deserialize_V3(objectInfo));
            }

            rptConfig.LastSentDate = DateTime.FromBinary((long)values[13]);
            rptConfig.LastUpdateDate = DateTime.FromBinary((long)values[14]);

            // Arrays shorter than 25 predate the extended fields. Those fields keep their
            // defaults: SUMMARY, one fryer, empty guids and no trigger times.
            if (values.Length >= 25)
            {
                rptConfig.ReportType = (ReportTypeEnum)values[15];
                rptConfig.ExtendedTitle = (string)values[16];
                rptConfig.CustomerName = (string)values[17];
                rptConfig.ReportingTo = (string)values[18];
                rptConfig.NumberOfFryers = (int)values[19];
                rptConfig.StoreAddress = (string)values[20];
                rptConfig.FilterDeviceGuid = new Guid((string)values[21]);
                rptConfig.FreshOilDeviceGuid = new Guid((string)values[22]);
                rptConfig.UsedOilDeviceGuid = new Guid((string)values[23]);
                rptConfig.TriggerTimesList = new List<DateTime>((DateTime[])values[24]);
            }

            return rptConfig;
        }

        /// <summary>
        /// Sort reports based on their trigger times.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(ReportConfiguration other)
        {
            // Compares the whole ReportTime value, date part included, not only the time of day.
            return this.ReportTime.CompareTo(other.ReportTime);
        }

        /// <summary>
        /// Only lets the types a stored report is made of through deserialization.
        /// </summary>
        private sealed class ReportDataBinder : SerializationBinder
        {
            /// <summary>
            /// Allows only ReportTypeEnum, primitives, string, object and DateTime, and arrays of
            /// these nested to any depth. ReportTypeEnum is matched by full name alone, so the
            /// stored assembly name does not have to resolve.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(ReportTypeEnum).FullName)
                    return typeof(ReportTypeEnum);

                // A name that cannot be resolved yields null and falls through to the exception.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                Type element = type;
                // Unwraps nested arrays so that, for example, object[][] and byte[][] are judged
                // by their element type.
                while (element != null && element.IsArray)
                    element = element.GetElementType();

                if (element != null && (element.IsPrimitive || element == typeof(string) || element == typeof(object) || element == typeof(DateTime)))
                    return type;

                throw new SerializationException("Unexpected type in report data: " + typeName);
            }
        }
    }
    
}
