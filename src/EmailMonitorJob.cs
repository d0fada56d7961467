using System;
using System.Collections.Generic;

namespace DorlaTra
{
	/// <summary>
	/// Runs every 5 seconds, sending pending alarm notices and reports once the throttle interval
	/// since the last successful send has passed.
	/// </summary>
	public class EmailMonitorJob : QueueJob
	{
		public override void Process(ref double millisecondsRetry)
		{
			EmailConfiguration c = EmailConfiguration.Current;
			
			// Determine whether it is time to send any email
			bool timeToSendEmail = false;
			switch (c.ThrottleSetting)
			{
				case EmailThrottleEnum.EVERY_TIME:
					// MinValue means nothing has been sent yet, so the first pass always sends.
					if (DateTime.MinValue.Equals(c.LastSendSuccess) || DateTime.Now.CompareTo(c.LastSendSuccess.AddMinutes(1)) >= 0) timeToSendEmail = true;
					break;
				case EmailThrottleEnum.ONE_PER_HOUR:
					if (DateTime.MinValue.Equals(c.LastSendSuccess) || DateTime.Now.CompareTo(c.LastSendSuccess.AddHours(1)) >= 0) timeToSendEmail = true;
					break;
				case EmailThrottleEnum.ONE_PER_DAY:
					if (DateTime.MinValue.Equals(c.LastSendSuccess) || DateTime.Now.CompareTo(c.LastSendSuccess.AddDays(1)) >= 0) timeToSendEmail = true;
					break;
			}
			
			if (c.Verified && timeToSendEmail)
			{
				// Organize the alarm information into something that
				// can be sent out.  In some cases all alarms for a single
				// device must be sent in the same email, so the data
				// structure needs to be keyed on recipient and device
				Dictionary<string, Dictionary<Guid, List<AlarmConfiguration>>> alarmsToProcess = new Dictionary<string, Dictionary<Guid, List<AlarmConfiguration>>>();
				// How many triggers each alarm had when gathered; one that triggers again while
				// the emails go out stays pending.
				Dictionary<AlarmConfiguration, int> triggerCounts = new Dictionary<AlarmConfiguration, int>();
				foreach(Guid deviceGuid in DeviceManager.GetDeviceList())
				{
					TrackedDevice device = DeviceManager.GetDevice(deviceGuid);
					// A device removed since the list was taken has nothing to send.
					if (device == null)
						continue;
					List<AlarmConfiguration> alarms = device.Alarms;
					foreach(AlarmConfiguration alarm in alarms)
					{
						// Alarm flags are shared with other threads, so each alarm is read under
						// its own lock.
						lock(alarm)
						{
							if (alarm.EmailNeedsSent)
							{
								triggerCounts[alarm] = alarm.TriggerTimesList.Count;
								foreach(string t in alarm.RecipientList)
								{
									// Lower case the recipient to allow for a case insensitive
									// comparison
									string recipient = t.ToLower();
									
									// Check to see if an entry exists for this recipient in the 
									// alarm list, if not create a new one
									Dictionary<Guid, List<AlarmConfiguration>> sendList = null;
									if(alarmsToProcess.ContainsKey(recipient))
									{
										sendList = alarmsToProcess[recipient];
									}
									else
									{
										sendList = new Dictionary<Guid, List<AlarmConfiguration>>();
										alarmsToProcess.Add(recipient, sendList);
									}
									
									// Check to see if there is an entry for this device in the current
									// recipient's list.  If not create a new one.  These need to be 
									// device specific.
									List<AlarmConfiguration> deviceAlarms = null;
									
									if(sendList.ContainsKey(deviceGuid))
									{
										deviceAlarms = sendList[deviceGuid];
									}
									else
									{
										deviceAlarms = new List<AlarmConfiguration>();
										sendList.Add(deviceGuid, deviceAlarms);
									}
									
									// Finally, add the alarm to the specified location
									deviceAlarms.Add(alarm);
								}
							}
						}
					}
				}
				
				// Process each recipient
				bool anyEmailSent = false;
				List<AlarmConfiguration> unsentAlarms = new List<AlarmConfiguration>();
				foreach (string recipient in alarmsToProcess.Keys)
				{
					// Every recipient gets a send attempt even after an earlier one succeeds; the
					// alarms of a failed send stay pending.
					if (c.SendEmailToRecepient(recipient, alarmsToProcess[recipient]))
						anyEmailSent = true;
					else
						foreach (List<AlarmConfiguration> deviceAlarms in alarmsToProcess[recipient].Values)
							unsentAlarms.AddRange(deviceAlarms);
				}
				
				// If any send succeeds, the gathered alarms are marked sent, but for those of a
				// failed send and those that triggered again meanwhile.
				if (anyEmailSent)
				{
					// Update the various alarms
					foreach(Dictionary<Guid, List<AlarmConfiguration>> sendList in alarmsToProcess.Values)
					{
						foreach(Guid deviceGuid in sendList.Keys)
						{
							List<AlarmConfiguration> deviceAlarms = sendList[deviceGuid];
							foreach(AlarmConfiguration alarm in deviceAlarms)
							{
								lock(alarm)
								{
									if (!unsentAlarms.Contains(alarm) && alarm.TriggerTimesList.Count == triggerCounts[alarm])
										alarm.EmailNeedsSent = false;
									// Trigger history is kept until both the email and the popup
									// have been handled.
									if (!alarm.EmailNeedsSent && !alarm.PopupNeedsDisplayed)
									{
										alarm.TriggerValuesList.Clear();
										alarm.TriggerTimesList.Clear();
									}
									DeviceManager.NotifyDeviceAlarmChanged(deviceGuid, alarm);
								}
							}
						}
					}
				}
				// The throttle clock restarts once a send succeeds.
				if (anyEmailSent) c.LastSendSuccess = DateTime.Now;
			}
			
			if (c.Verified && timeToSendEmail)
			{
				foreach(ReportConfiguration report in ReportManager.GetReportList())
				{
					lock(report)
					{
						if (report.ReportNeedsSent)
						{
							bool anyEmailSent = false;
							List<DateTime> sentTriggerTimes = new List<DateTime>();
							while (report.TriggerTimesList.Count > 10) report.TriggerTimesList.RemoveAt(0);
							foreach (DateTime triggerTime in report.TriggerTimesList)
							{
								bool allEmailsSent = true;
								foreach(string recipient in report.RecipientList)
								{
									bool emailSent = false;
									switch(report.ReportType)
									{
										case ReportTypeEnum.SMART_OIL_ACTIVITY:
											emailSent = c.SendSmartOilActivityReportToRecepient(recipient, report, triggerTime);
											break;
										case ReportTypeEnum.SUMMARY:
										default:
											emailSent = c.SendReportToRecepient(recipient, report, triggerTime);
											break;
									}
									anyEmailSent |= emailSent;
									allEmailsSent &= emailSent;
								}
								if (allEmailsSent) sentTriggerTimes.Add(triggerTime);
							}
							
							// Only the trigger times sent to every recipient are cleared, so failed
							// reports are tried again next pass; the throttle restarts once a send
							// succeeds.
							if(anyEmailSent)
							{
								foreach (DateTime triggerTime in sentTriggerTimes)
									report.TriggerTimesList.Remove(triggerTime);
								report.LastSentDate = DateTime.Now;
								c.LastSendSuccess = DateTime.Now;
							}
						}
					}
					ReportManager.NotifyReportUpdated(report.ReportGuid);
				}
			}
			
			// Runs again in 5 seconds; a negative value here would end the job.
			millisecondsRetry = 5000;
		}
	}
}
