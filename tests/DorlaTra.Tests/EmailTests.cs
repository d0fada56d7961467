/*
 * Drives the email path end to end against a captured SmtpServer. Each test first sets
 * EmailConfiguration.Current and registers devices, alarms or reports in the static DeviceManager
 * and ReportManager. It then runs EmailMonitorJob.Process and inspects the raw messages the server
 * received. Sent alarms and reports must have their pending triggers cleared, and failed ones must
 * keep them. Because the managers are static, every test removes what it added in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace DorlaTra.Tests
{
	/// <summary>
	/// xUnit shares one SmtpServer across the tests in this class but builds a new EmailTests for
	/// each test.
	/// </summary>
	public class EmailTests : IClassFixture<SmtpServer>
	{
		private SmtpServer smtp;

		public EmailTests(SmtpServer smtp)
		{
			this.smtp = smtp;
			// Drains messages left over from an earlier test so each test counts only its own.
			smtp.TakeMessages();
		}

		/// <summary>
		/// Logs one record per value, one minute apart from start: 10:00 with 30, 45, 12 gives
		/// 10:00, 10:01 and 10:02. The device is then registered so the job can find it, and the
		/// caller must remove it.
		/// </summary>
		private static TrackedDevice LoggedDevice(string name, DateTime start, params float[] values)
		{
			TrackedDevice device = Meters.NewDevice(IPAddress.Parse("127.0.0.60"));
			device.DeviceName = name;
			for (int i = 0; i < values.Length; i++)
				device.LoggedData.AddLogRecord(start.AddMinutes(i), values[i]);
			DeviceManager.LoadKnownDevice(device);
			return device;
		}

		/// <summary>
		/// The alarm is already triggered: threshold 40, one trigger of 48.5 a minute ago, and an
		/// email pending.
		/// </summary>
		private static AlarmConfiguration TriggeredAlarm(string subject, params string[] recipients)
		{
			AlarmConfiguration alarm = new AlarmConfiguration();
			alarm.AlarmGuid = Guid.NewGuid();
			alarm.ThresholdValue = 40;
			alarm.EnableEmail = true;
			alarm.EmailSubject = subject;
			alarm.RecipientList.AddRange(recipients);
			alarm.EmailNeedsSent = true;
			alarm.TriggerValuesList.Add(48.5f);
			alarm.TriggerTimesList.Add(DateTime.Now.AddMinutes(-1));
			return alarm;
		}

		private static ReportConfiguration DueReport(ReportTypeEnum type, params string[] recipients)
		{
			ReportConfiguration report = new ReportConfiguration();
			report.ReportGuid = Guid.NewGuid();
			report.ReportType = type;
			report.EmailSubject = "Daily " + type;
			report.RecipientList.AddRange(recipients);
			report.ReportTime = DateTime.Today;		// due since midnight, for the day before
			// Last sent at 01:00 yesterday, which is before today's report time, so this run sends
			// the report.
			report.LastSentDate = DateTime.Today.AddDays(-1).AddHours(1);
			ReportManager.AddReport(report);
			return report;
		}

		/// <summary>
		/// The HTML part of a message, decoded from base64.
		/// </summary>
		private static string Body(string message)
		{
			// Takes the text after the first blank line that follows the HTML part's header, up to
			// the next line starting with "--". It then strips line breaks so the base64 decodes.
			int part = message.IndexOf("content-type: text/html", StringComparison.OrdinalIgnoreCase);
			int start = message.IndexOf("\n\n", part) + 2;
			string base64 = message.Substring(start, message.IndexOf("\n--", start) - start);
			return Encoding.UTF8.GetString(Convert.FromBase64String(base64.Replace("\n", "").Replace("\r", "")));
		}

		[Fact]
		public void SummaryReportGoesToEachRecipientWithTheChosenStatisticsAndChart()
		{
			EmailConfiguration.Current = smtp.Configuration(EmailThrottleEnum.EVERY_TIME);
			DateTime yesterday = DateTime.Today.AddDays(-1);
			TrackedDevice device = LoggedDevice("Line 2", yesterday.AddHours(10), 30, 45, 12);
			ReportConfiguration report = DueReport(ReportTypeEnum.SUMMARY, "a@example.com", "b@example.com");
			ReportDeviceInfo info = new ReportDeviceInfo();
			info.DeviceGuid = device.DeviceGuid;
			info.IncludeMaxValue = true;
			info.IncludeTotalDecrease = true;
			report.DeviceInfoList.Add(info);
			try
			{
				double retry = 0;
				new EmailMonitorJob().Process(ref retry);

				List<string> messages = smtp.TakeMessages();
				// Each of the two recipients gets a separate message.
				Assert.Equal(2, messages.Count);
				Assert.Contains("Subject: Daily SUMMARY", messages[1]);
				Assert.Contains("content-type: image/jpeg; name=ReportChart.jpg", messages[1]);
				string body = Body(messages[1]);
				Assert.Contains("Reporting on data from " + yesterday.ToShortDateString(), body);
				Assert.Contains("Line 2:<br />&nbsp;&nbsp;&nbsp;&nbsp;Maximum Value: 45<br />&nbsp;&nbsp;&nbsp;&nbsp;Total Decrease: 33<br />", body);
				// A sent report has its trigger times cleared and its LastSentDate set to the time
				// of sending.
				Assert.Empty(report.TriggerTimesList);
				Assert.True(report.LastSentDate > DateTime.Now.AddMinutes(-1));
			}
			finally
			{
				ReportManager.RemoveReport(report.ReportGuid);
				DeviceManager.RemoveDevice(device);
			}
		}

		/// <summary>
		/// Each period the filter ran (its accumulated time rose) is a row between the beginning and
		/// ending inventory, with the oil levels last read at its start.
		/// </summary>
		[Fact]
		public void SmartOilReportListsTheFilterRunsWithTheOilLevels()
		{
			EmailConfiguration.Current = smtp.Configuration(EmailThrottleEnum.EVERY_TIME);
			DateTime ten = DateTime.Today.AddDays(-1).AddHours(10);
			// Filter readings are one per minute from 10:00. The expected runs are 10:00–10:02 and
			// 10:04–10:05. Fresh oil reads 500 at 9:00 and 450 at 10:03; used oil reads 20 at 9:30
			// and 70 at 10:05. So the first run shows 500 and 20, the second shows 450 and 20
			// because 70 comes after 10:04, and the ending inventory shows 450 and 70.
			TrackedDevice filter = LoggedDevice("Filter", ten, 0, 5, 5, 0, 0, 5, 0);
			filter.LoggedData.AccumulatedMinThresholdValue = 1;
			filter.LoggedData.AccumulatedMaxThresholdValue = 1000;
			TrackedDevice fresh = LoggedDevice("Fresh", ten.AddHours(-1), 500);
			fresh.LoggedData.AddLogRecord(ten.AddMinutes(3), 450);
			TrackedDevice used = LoggedDevice("Used", ten.AddMinutes(-30), 20);
			used.LoggedData.AddLogRecord(ten.AddMinutes(5), 70);
			ReportConfiguration report = DueReport(ReportTypeEnum.SMART_OIL_ACTIVITY, "a@example.com");
			report.FilterDeviceGuid = filter.DeviceGuid;
			report.FreshOilDeviceGuid = fresh.DeviceGuid;
			report.UsedOilDeviceGuid = used.DeviceGuid;
			report.CustomerName = "Fish & Chips";
			try
			{
				double retry = 0;
				new EmailMonitorJob().Process(ref retry);

				string body = Body(smtp.TakeMessages()[0]);
				// The customer name is HTML-encoded in the body.
				Assert.Contains("Fish &amp; Chips", body);
				// The separator the report writes between table cells.
				string cell = "</td><td style='padding-left:5px;padding-right:5px;'>";
				string day = ten.ToString("MM/dd");
				Assert.Contains(">Beginning Inventory" + cell + "&nbsp;" + cell + "&nbsp;" + cell + "&nbsp;" + cell + "0 Lbs" + cell + "0 Lbs</td></tr>"
					+ "<tr><td style='padding-left:5px;padding-right:5px;'>" + day + cell + "10:00 AM" + cell + "10:02 AM" + cell + "2 min 0 sec" + cell + "500 Lbs" + cell + "20 Lbs</td></tr>"
					+ "<tr><td style='padding-left:5px;padding-right:5px;'>" + day + cell + "10:04 AM" + cell + "10:05 AM" + cell + "1 min 0 sec" + cell + "450 Lbs" + cell + "20 Lbs</td></tr>"
					+ "<tr><td style='padding-left:5px;padding-right:5px;'>Ending Inventory" + cell + "&nbsp;" + cell + "&nbsp;" + cell + "&nbsp;" + cell + "450 Lbs" + cell + "70 Lbs</td></tr></table>", body);
			}
			finally
			{
				ReportManager.RemoveReport(report.ReportGuid);
				DeviceManager.RemoveDevice(filter);
				DeviceManager.RemoveDevice(fresh);
				DeviceManager.RemoveDevice(used);
			}
		}

		[Fact]
		public void FailedSendsLeaveTheirAlarmsAndReportsPending()
		{
			EmailConfiguration.Current = smtp.Configuration(EmailThrottleEnum.EVERY_TIME);
			TrackedDevice device = LoggedDevice("Pump", DateTime.Now.AddMinutes(-2), 10, 12);
			AlarmConfiguration alarm = TriggeredAlarm("Pump alarm", "ops@example.com");
			AlarmConfiguration misaddressed = TriggeredAlarm("Pump alarm", "not an address");
			device.Alarms.Add(alarm);
			device.Alarms.Add(misaddressed);
			ReportConfiguration report = DueReport(ReportTypeEnum.SUMMARY, "a@example.com", "not an address");
			try
			{
				Dictionary<Guid, List<AlarmConfiguration>> alarms = new Dictionary<Guid, List<AlarmConfiguration>>();
				alarms.Add(device.DeviceGuid, device.Alarms);
				// An unparseable address makes the send return false, and nothing reaches the
				// server.
				Assert.False(EmailConfiguration.Current.SendEmailToRecepient("not an address", alarms));
				Assert.Empty(smtp.TakeMessages());

				// A device removed meanwhile has nothing to send
				Dictionary<Guid, List<AlarmConfiguration>> removed = new Dictionary<Guid, List<AlarmConfiguration>>();
				// A fresh Guid matches no registered device.
				removed.Add(Guid.NewGuid(), device.Alarms);
				Assert.True(EmailConfiguration.Current.SendEmailToRecepient("ops@example.com", removed));
				Assert.Empty(smtp.TakeMessages());

				// One recipient's send succeeds, the other's fails: only the failed ones stay pending
				double retry = 0;
				// Only one message arrives. The good alarm is cleared, the misaddressed alarm
				// keeps its trigger, and the report keeps one pending trigger time.
				new EmailMonitorJob().Process(ref retry);
				Assert.Single(smtp.TakeMessages());
				Assert.False(alarm.EmailNeedsSent);
				Assert.True(misaddressed.EmailNeedsSent);
				Assert.Single(misaddressed.TriggerValuesList);
				Assert.Single(report.TriggerTimesList);

				// Points at a port with no listener and marks the server verified, so the job
				// tries to send and the connection fails.
				EmailConfiguration refused = smtp.Configuration(EmailThrottleEnum.EVERY_TIME);
				refused.Port = SmtpServer.FreePort();
				refused.Verified = true;
				EmailConfiguration.Current = refused;
				// Removing the misaddressed alarm leaves only the re-triggered alarm to send.
				// After the failure it stays pending with its one trigger.
				device.Alarms.Remove(misaddressed);
				alarm.EmailNeedsSent = true;
				alarm.TriggerValuesList.Add(50f);
				alarm.TriggerTimesList.Add(DateTime.Now);
				new EmailMonitorJob().Process(ref retry);
				Assert.True(alarm.EmailNeedsSent);
				Assert.Single(alarm.TriggerValuesList);
			}
			finally
			{
				ReportManager.RemoveReport(report.ReportGuid);
				DeviceManager.RemoveDevice(device);
			}
		}

		[Fact]
		public void EmailDialogSendsATestMessageAndTheDataLogDialogShowsTheServerVerified()
		{
			// Starts from an empty configuration so the email dialog begins blank.
			EmailConfiguration.Current = new EmailConfiguration();
			Settings_DataLog dialog = new Settings_DataLog();
			Dialogs.ShowWithMask(dialog, Meters.NewDevice(IPAddress.Parse("127.0.0.61")), delegate
			{
				// Registered before the link is clicked, because the click opens the email dialog
				// and this handler fills it in and saves. Saving sends the test message checked at
				// the end.
				Dialogs.WhenOpen("Settings_EmailConfiguration", delegate(Form form)
				{
					Dialogs.Find<TextBox>(form, "txtHost").Text = "127.0.0.1";
					Dialogs.Find<NumericUpDown>(form, "numPort").Value = smtp.Port;
					Dialogs.Find<TextBox>(form, "txtFromAddress").Text = "dorlatra@example.com";
					// The index is the enum's integer value, so the list items must follow the
					// enum's order.
					Dialogs.Find<ComboBox>(form, "lstThrottle").SelectedIndex = (int)EmailThrottleEnum.ONE_PER_DAY;
					((Settings_EmailConfiguration)form).btnSave_Click(null, null);
				});
				Dialogs.ClickLink(Dialogs.Find<LinkLabel>(dialog, "configureEmailNotifications"));
				Assert.Equal("127.0.0.1", Dialogs.Find<Label>(dialog, "configuredEmailServerName").Text);
				Assert.Equal("Verified", Dialogs.Find<Label>(dialog, "configurationVerifiedLabel").Text);
				dialog.btnCancel_Click(null, null);
			});

			Assert.True(EmailConfiguration.Current.Verified);
			Assert.Equal(EmailThrottleEnum.ONE_PER_DAY, EmailConfiguration.Current.ThrottleSetting);
			List<string> messages = smtp.TakeMessages();
			Assert.Single(messages);
			Assert.Contains("To: verify@mailcheck.example", messages[0]);
			Assert.Contains("Subject: Verifying", messages[0]);
		}

		[Fact]
		public void AlarmEmailsGoToEachRecipientWithChartAndThrottle()
		{
			EmailConfiguration.Current = smtp.Configuration(EmailThrottleEnum.ONE_PER_HOUR);
			TrackedDevice device = LoggedDevice("Tank <A> & B", DateTime.Now.AddMinutes(-5), 30, 45, 48.5f);
			AlarmConfiguration high = TriggeredAlarm("Tank is high", "a@example.com", "b@example.com");
			AlarmConfiguration rising = TriggeredAlarm("Tank is rising", "b@example.com");
			device.Alarms.Add(high);
			device.Alarms.Add(rising);
			try
			{
				double retry = 0;
				new EmailMonitorJob().Process(ref retry);
				Assert.Equal(5000, retry);

				Dictionary<string, string> byRecipient = new Dictionary<string, string>();
				foreach (string message in smtp.TakeMessages())
					byRecipient.Add(message.Substring(message.IndexOf("X-RcptTo: ") + 10).Split('\r', '\n')[0], message);
				Assert.Equal(2, byRecipient.Count);
				Assert.Contains("Subject: Tank is high", byRecipient["a@example.com"]);
				Assert.Contains("Subject: Multiple alarms were triggered", byRecipient["b@example.com"]);
				Assert.Contains("An alarm was triggered for device &#39;Tank &lt;A&gt; &amp; B&#39;.  The value went above its threshold of &#39;40&#39;", Body(byRecipient["a@example.com"]));
				Assert.Contains("content-type: image/jpeg; name=AlarmChart.jpg", byRecipient["a@example.com"]);
				Assert.Contains("content-type: image/gif; name=logo.gif", byRecipient["a@example.com"]);
				Assert.False(high.EmailNeedsSent);
				Assert.Empty(high.TriggerValuesList);
				Assert.Empty(rising.TriggerTimesList);

				// Within the hour a new trigger waits
				device.Alarms.Add(TriggeredAlarm("Again", "a@example.com"));
				new EmailMonitorJob().Process(ref retry);
				Assert.Empty(smtp.TakeMessages());
				Assert.True(device.Alarms[2].EmailNeedsSent);
			}
			finally
			{
				DeviceManager.RemoveDevice(device);
			}
		}
	}
}
