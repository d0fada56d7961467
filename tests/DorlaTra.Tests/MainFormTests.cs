/*
 * Tests MainForm together with the data log, adding and removing devices, and alarm popups. The
 * data log is static, so the two data-log tests run their work in FreshDomain. They write
 * datalog.dat under the Personal folder with BinaryFormatter as an object array of version 3,
 * email settings, device arrays and report arrays, then read back what the program saves. Message
 * boxes are answered ahead of time through Dialogs.WhenOpen, which must be registered before the
 * action that opens the box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Xunit;

namespace DorlaTra.Tests
{
	public class MainFormTests
	{
		/// <summary>
		/// The data log is static state, so the window restores it in a fresh AppDomain.
		/// </summary>
		[Fact]
		public void RestoresTheDataLogIntoTheListAndSavesItOnClose()
		{
			FreshDomain.Run(RestoreAndSaveInThisDomain);
		}

		[Fact]
		public void ALogResetAfterAYesKeepsTheBadLogAndLaterSavesGoToTheLog()
		{
			FreshDomain.Run(ResetAndSaveInThisDomain);
		}

		private static void ResetAndSaveInThisDomain()
		{
			// The same folder and file names the data log reads from and writes to.
			string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SelmeNix/DorlaTra");
			string path = Path.Combine(dir, "datalog.dat");
			string errPath = Path.Combine(dir, "datalog.err");
			Directory.CreateDirectory(dir);
			File.Delete(errPath);
			// Three bytes that don't deserialize as a data log, so Initialize reports a bad file.
			File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
			try
			{
				Dialogs.WhenOpen("MessageBoxForm", delegate(Form box) { box.DialogResult = DialogResult.Yes; });
				DataLog.Initialize();
				DataLog.Save();

				Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(errPath));
				// After Save, the file holds a version-3 array again.
				using (FileStream fs = new FileStream(path, FileMode.Open))
					Assert.Equal(3, (int)((object[])new BinaryFormatter().Deserialize(fs))[0]);
			}
			finally
			{
				File.Delete(path);
				File.Delete(errPath);
			}
		}

		private static void RestoreAndSaveInThisDomain()
		{
			string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SelmeNix/DorlaTra");
			string path = Path.Combine(dir, "datalog.dat");
			Directory.CreateDirectory(dir);
			// Keeps any existing data log so the finally block can put it back.
			byte[] previous = File.Exists(path) ? File.ReadAllBytes(path) : null;
			try
			{
				TrackedDevice tank = NewDevice("Tank", "127.0.0.201");
				// These raw bytes are expected back formatted as 00-01-02-03-04-05.
				tank.MACAddressRaw = new byte[] { 0, 1, 2, 3, 4, 5 };
				tank.LoggedData.AddLogRecord(DateTime.Now.AddMinutes(-2), 10f);
				tank.LoggedData.AddLogRecord(DateTime.Now.AddMinutes(-1), 12.5f);
				AlarmConfiguration alarm = new AlarmConfiguration();
				alarm.AlarmGuid = Guid.NewGuid();
				alarm.ThresholdValue = 40f;
				alarm.RecipientList.Add("ops@example.com");
				tank.Alarms.Add(alarm);
				AlarmLog log = new AlarmLog();
				log.AlarmGuid = alarm.AlarmGuid;
				log.TriggerDate = DateTime.Now.AddMinutes(-1);
				log.AlarmText = "Tank went above 40";
				tank.AlarmLogs.Add(log);
				TrackedDevice pump = NewDevice("Pump", "127.0.0.202");

				ReportConfiguration report = new ReportConfiguration();
				report.ReportGuid = Guid.NewGuid();
				report.EmailSubject = "Daily flow";
				report.RecipientList.Add("boss@example.com");
				ReportDeviceInfo info = new ReportDeviceInfo();
				info.DeviceGuid = pump.DeviceGuid;
				report.DeviceInfoList.Add(info);

				EmailConfiguration email = new EmailConfiguration();
				email.Host = "127.0.0.1";
				email.FromAddress = "dorlatra@example.com";

				object[] objs = new object[] { 3, email.Serialize_V3(),
					new object[][] { tank.Serialize_V3(), pump.Serialize_V3() }, new object[][] { report.Serialize_V3() } };
				using (FileStream fs = new FileStream(path, FileMode.Create))
					new BinaryFormatter().Serialize(fs, objs);

				Dialogs.PointDiscoveryAtThisMachine();
				MainForm form = new MainForm();
				// The form restores the file while it is being constructed, and both devices
				// appear enabled in the list.
				Assert.True(form.Initialized);
				ListView list = (ListView)form.Controls.Find("lstDevices", true)[0];
				List<string> names = new List<string>();
				foreach (ListViewItem item in list.Items)
				{
					names.Add(item.Text);
					Assert.True(((TrackedDevice)item.Tag).Enabled);
				}
				// Sorted because the list order isn't part of what is checked.
				names.Sort();
				Assert.Equal(new string[] { "Pump", "Tank" }, names.ToArray());

				// Closing the shown form saves the data log, which is read back below.
				form.Show();
				form.Close();

				using (FileStream fs = new FileStream(path, FileMode.Open))
					objs = (object[])new BinaryFormatter().Deserialize(fs);
				Assert.Equal(3, (int)objs[0]);
				Assert.Equal("127.0.0.1", EmailConfiguration.Deserialize_V3((object[])objs[1]).Host);
				Dictionary<string, TrackedDevice> saved = new Dictionary<string, TrackedDevice>();
				foreach (object[] values in (object[][])objs[2])
				{
					TrackedDevice device = TrackedDevice.Deserialize_V3(values);
					saved.Add(device.DeviceName, device);
				}
				Assert.Equal(2, saved.Count);
				Assert.Equal(tank.DeviceGuid, saved["Tank"].DeviceGuid);
				Assert.Equal("00-01-02-03-04-05", saved["Tank"].MACAddress);
				Assert.Equal(2, saved["Tank"].LoggedData.LogRecordCount);
				Assert.Equal(alarm.AlarmGuid, saved["Tank"].Alarms[0].AlarmGuid);
				Assert.Equal("Tank went above 40", saved["Tank"].AlarmLogs[0].AlarmText);
				Assert.Equal(IPAddress.Parse("127.0.0.202"), saved["Pump"].IPAddress);
				ReportConfiguration savedReport = ReportConfiguration.Deserialize_V3(((object[][])objs[3])[0]);
				Assert.Equal("Daily flow", savedReport.EmailSubject);
				Assert.Equal(pump.DeviceGuid, savedReport.DeviceInfoList[0].DeviceGuid);
			}
			finally
			{
				if (previous != null)
					File.WriteAllBytes(path, previous);
				else
					File.Delete(path);
			}
		}

		[Fact]
		public void AddsADeviceByHandAndRemovesItAfterAYes()
		{
			Dialogs.PointDiscoveryAtThisMachine();
			MainForm form = new MainForm();
			form.Show();
			try
			{
				ListView list = Dialogs.Find<ListView>(form, "lstDevices");
				// Cancelling the connections dialog that Add opens still leaves the new device
				// added and selected.
				Dialogs.WhenOpen("Settings_Connections", delegate(Form dialog) { ((BaseForm)dialog).btnCancel_Click(null, null); });
				Dialogs.Find<Button>(form, "btnAddDevice").PerformClick();

				TrackedDevice device = (TrackedDevice)list.SelectedItems[0].Tag;
				// The default name is "Device" plus the device count after the add.
				Assert.Equal("Device " + DeviceManager.GetDeviceList().Count, device.DeviceName);
				Assert.Same(device, DeviceManager.GetDevice(device.DeviceGuid));
				Assert.True(device.Enabled);

				// The engine finds no address yet; the window shows why, with the device's display and chart
				Label status = Dialogs.Find<Label>(form, "lblStatusMessage");
				// Waits up to ten seconds, running the message loop so the status label can
				// change.
				DateTime end = DateTime.Now.AddSeconds(10);
				while (status.Text != "Invalid IP address" && DateTime.Now < end)
					Application.DoEvents();
				Assert.Equal("Invalid IP address", status.Text);
				Assert.NotNull(Dialogs.Find<PictureBox>(form, "picDevice").Image);
				Assert.NotNull(Dialogs.Find<PictureBox>(form, "picChart").Image);

				// Confirming removal takes the device out of the list and the manager and disables
				// it.
				Dialogs.WhenOpen("MessageBoxForm", delegate(Form box) { box.DialogResult = DialogResult.Yes; });
				Dialogs.Find<Button>(form, "btnRemoveDevice").PerformClick();
				Assert.Empty(list.Items);
				Assert.Null(DeviceManager.GetDevice(device.DeviceGuid));
				Assert.False(device.Enabled);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void AlarmPopsUpOnceAndKeepsTriggersOnlyForAPendingEmail()
		{
			Dialogs.PointDiscoveryAtThisMachine();
			EmailConfiguration.Current = new EmailConfiguration();		// no email job sends meanwhile
			TrackedDevice device = NewDevice("Fryer", "127.0.0.203");
			AlarmConfiguration popupOnly = NewTriggeredAlarm(false);
			AlarmConfiguration popupAndEmail = NewTriggeredAlarm(true);
			device.Alarms.Add(popupOnly);
			device.Alarms.Add(popupAndEmail);
			MainForm form = new MainForm();
			form.Show();
			DeviceManager.LoadKnownDevice(device);
			try
			{
				int popups = 0;
				foreach (AlarmConfiguration alarm in device.Alarms)
				{
					// One handler per expected popup, each counting its box and closing it with
					// OK.
					Dialogs.WhenOpen("MessageBoxForm", delegate(Form box) { popups++; box.DialogResult = DialogResult.OK; });
					DeviceManager.NotifyDeviceAlarmChanged(device.DeviceGuid, alarm);
					Assert.False(alarm.PopupNeedsDisplayed);
				}
				Assert.Equal(2, popups);
				// Once shown, a popup-only alarm drops its triggers. The alarm with an email
				// pending keeps its one trigger for the email.
				Assert.Empty(popupOnly.TriggerValuesList);
				Assert.Single(popupAndEmail.TriggerTimesList);

				// Already shown: no second popup
				DeviceManager.NotifyDeviceAlarmChanged(device.DeviceGuid, popupAndEmail);
				Assert.Equal(2, popups);
			}
			finally
			{
				form.Close();
				// The device's monitoring job is removed as well as the device.
				MonitoringEngine.Engine.RemoveJob(device);
				DeviceManager.RemoveDevice(device);
			}
		}

		/// <summary>
		/// The alarm is already triggered at 48, with a popup due and the email flag set by the
		/// caller.
		/// </summary>
		private static AlarmConfiguration NewTriggeredAlarm(bool emailNeedsSent)
		{
			AlarmConfiguration alarm = new AlarmConfiguration();
			alarm.AlarmGuid = Guid.NewGuid();
			alarm.EnablePopup = true;
			alarm.PopupNeedsDisplayed = true;
			alarm.EmailNeedsSent = emailNeedsSent;
			alarm.TriggerValuesList.Add(48f);
			alarm.TriggerTimesList.Add(DateTime.Now);
			return alarm;
		}

		/// <summary>
		/// The device is not registered with DeviceManager; callers do that where needed.
		/// </summary>
		private static TrackedDevice NewDevice(string name, string ipAddress)
		{
			TrackedDevice device = new TrackedDevice();
			device.DeviceGuid = Guid.NewGuid();
			device.DeviceName = name;
			device.IPAddress = IPAddress.Parse(ipAddress);
			return device;
		}
	}
}
