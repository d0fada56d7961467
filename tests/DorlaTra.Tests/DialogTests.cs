/*
 * Each test shows one of the program's settings dialogs over a parent window through
 * Dialogs.ShowWithMask, sets its controls and calls its save (or apply) handler inside the Shown
 * action, then checks the device, the MeterStandIn or the report once the dialog has closed. Tests
 * that talk to a meter start a MeterStandIn on a loopback address and stop it in finally, even
 * after a failed assertion. The report test also registers a device and a report with the
 * program's managers and removes both at the end.
 */
using System;
using System.Net;
using System.Windows.Forms;
using DorlaTra.Stubs;
using Xunit;

namespace DorlaTra.Tests
{
	public class DialogTests
	{
		[Fact]
		public void ConnectionSettingsChangeNameIntervalAddressAndModbusAddress()
		{
			TrackedDevice device = Meters.NewDevice(IPAddress.Parse("127.0.0.50"));
			// Starting at 3 seconds means the 60 asserted after saving can only come from the
			// refresh list.
			device.QueryIntervalSeconds = 3;
			Settings_Connections dialog = new Settings_Connections();
			Dialogs.ShowWithMask(dialog, device, delegate
			{
				// The device was created with an IP address, so the dialog is expected to open in
				// manual mode.
				Assert.True(Dialogs.Find<RadioButton>(dialog, "radManual").Checked);
				Dialogs.Find<TextBox>(dialog, "txtDeviceName").Text = "Boiler feed";
				Dialogs.Find<ComboBox>(dialog, "lstRefreshInterval").SelectedIndex = 2;
				Dialogs.Find<TextBox>(dialog, "txtIPAddress").Text = "127.0.0.51";
				Dialogs.Find<ComboBox>(dialog, "modBusAddressList").SelectedIndex = 7;
				// The handler is called directly with null sender and arguments while the dialog
				// is still open from the Shown action.
				dialog.btnSave_Click(null, null);
			});

			Assert.Equal("Boiler feed", device.DeviceName);
			// Index 2 of the refresh list is expected to save as 60 seconds.
			Assert.Equal(60.0, device.QueryIntervalSeconds);
			Assert.Equal(IPAddress.Parse("127.0.0.51"), device.IPAddress);
			Assert.Equal(7, device.ModBusAddress);
			Assert.Equal(0, device.ComPort);
			Assert.Equal(DeviceStateEnum.NEGOTIATING, device.State);

			// A meter on a COM port, with discovery already on, goes back to automatic discovery
			TrackedDevice onComPort = Meters.NewDevice(null);
			onComPort.MACAddressRaw = new byte[] { 0, 0x40, 0x7F, 0, 0, 0x50 };
			onComPort.ComPort = 3;
			onComPort.DiscoveryEnabled = true;
			dialog = new Settings_Connections();
			Dialogs.ShowWithMask(dialog, onComPort, delegate
			{
				// Switching to automatic discovery and saving is expected to clear the COM port
				// and restart negotiation.
				Dialogs.Find<RadioButton>(dialog, "radAuto").Checked = true;
				dialog.btnSave_Click(null, null);
			});
			Assert.Equal(0, onComPort.ComPort);
			Assert.Equal(DeviceStateEnum.NEGOTIATING, onComPort.State);

			// With the main window reported active by a window manager, Save still finds the mask
			dialog = new Settings_Connections();
			// This part runs under Application.Run and writes the X root window property, so it
			// needs an X display to run.
			Dialogs.ShowWithMaskOverActiveParent(dialog, device, delegate
			{
				Dialogs.Find<TextBox>(dialog, "txtDeviceName").Text = "Boiler return";
				dialog.btnSave_Click(null, null);
			});
			Assert.Equal("Boiler return", device.DeviceName);
		}

		[Fact]
		public void DataLogDialogAddsAnAlarmAndRemovesAnother()
		{
			TrackedDevice device = Meters.NewDevice(IPAddress.Parse("127.0.0.52"));
			AlarmConfiguration old = new AlarmConfiguration();
			old.AlarmGuid = Guid.NewGuid();
			// With one existing alarm the dialog starts with two tabs: that alarm and "New Alarm".
			device.Alarms.Add(old);
			// Regional format and display language differ
			Dialogs.InCultures("en-US", "en-GB", delegate
			{
				Settings_DataLog dialog = new Settings_DataLog();
				Dialogs.ShowWithMask(dialog, device, delegate
				{
					TabControl tabs = Dialogs.Find<TabControl>(dialog, "alarmTabs");
					Assert.Equal(2, tabs.TabCount);
					// Selecting "New Alarm" creates the new alarm and adds a tab, so the count
					// goes from 2 to 3.
					tabs.SelectedIndex = 1;		// "New Alarm"
					Assert.Equal(3, tabs.TabCount);
					Dialogs.Find<ComboBox>(dialog, "AlarmTypeList").SelectedIndex = (int)AlarmTypeEnum.RATE_IS_BELOW;
					Dialogs.Find<TextBox>(dialog, "AlarmValueText").Text = "55";
					Dialogs.Find<CheckBox>(dialog, "PopupCheck").Checked = true;
					Dialogs.Find<CheckBox>(dialog, "FilterCheck").Checked = true;
					Dialogs.Find<ComboBox>(dialog, "FilterStart").SelectedIndex = 8;
					// Index 3 is the one minute entry, checked as 60 seconds after saving.
					Dialogs.Find<ComboBox>(dialog, "lstLoggingInterval").SelectedIndex = 3;	// 1 Minute

					tabs.SelectedIndex = 0;
					Dialogs.Find<TextBox>(dialog, "AlarmValueText").Text = "5..5";	// no number: the threshold stays
					tabs.SelectedIndex = 1;
					// Leaving the tab and coming back reloads it from its alarm, so the unparsable
					// text is replaced by the stored threshold.
					tabs.SelectedIndex = 0;
					Assert.Equal("0", Dialogs.Find<TextBox>(dialog, "AlarmValueText").Text);
					// The link removes the alarm on the selected tab, which is the old one at
					// index 0.
					Dialogs.ClickLink(Dialogs.Find<LinkLabel>(dialog, "removeAlarmLinkBtn"));
					dialog.btnSave_Click(null, null);
				});
			});

			Assert.Equal(60.0, device.LogIntervalSeconds);
			Assert.Single(device.Alarms);
			AlarmConfiguration added = device.Alarms[0];
			// A different Guid proves that the remaining alarm is the new one and the old one was
			// removed.
			Assert.NotEqual(old.AlarmGuid, added.AlarmGuid);
			Assert.Equal(AlarmTypeEnum.RATE_IS_BELOW, added.AlarmType);
			Assert.Equal(55f, added.ThresholdValue);
			Assert.True(added.EnablePopup);
			Assert.Equal(DateTime.Today, added.AllowAlarmsAfter.Date);		// the day of saving
		}

		[Fact]
		public void ScaleDialogSavesTwoMorePointsCapturesAndChangesThePassword()
		{
			MeterStandIn meter = Meters.Start("127.0.0.53", ProductTypeEnum.DIGACOM_T, true, 10);
			try
			{
				TrackedDevice device = Meters.Monitored(meter);
				Settings_Input dialog = new Settings_Input();
				Dialogs.ShowWithMask(dialog, device, delegate
				{
					// Index 2 selects four calibration points, and the grid is expected to grow to
					// four rows to match.
					Dialogs.Find<ComboBox>(dialog, "linearList").SelectedIndex = 2;	// 4 points
					DataGridView grid = Dialogs.Find<DataGridView>(dialog, "linearGridView");
					Assert.Equal(4, grid.Rows.Count);
					// Only the two middle rows are edited; the end points, inputs 4 and 20 with
					// display 100, are expected to come from the dialog unchanged.
					grid.Rows[1].Cells[0].Value = 8;
					grid.Rows[1].Cells[1].Value = 25;
					grid.Rows[2].Cells[0].Value = 12;
					grid.Rows[2].Cells[1].Value = 50;

					// Capturing writes to the meter at once, without waiting for Save.
					Dialogs.Find<Button>(dialog, "capture4mAInputBtn").PerformClick();
					Assert.Equal(1f, meter.Read(CommandTypeEnum.CAPTURE_4mA_INPUT));

					// The handler is registered before the link is clicked because the click shows
					// ChangePassword modally and does not return until it closes; the timer ticks
					// inside that modal loop.
					Dialogs.WhenOpen("ChangePassword", delegate(Form form)
					{
						Assert.Equal(1234m, Dialogs.Find<NumericUpDown>(form, "password").Value);
						Dialogs.Find<NumericUpDown>(form, "password").Value = 2468;
						((ChangePassword)form).btnSave_Click(null, null);
					});
					Dialogs.ClickLink(Dialogs.Find<LinkLabel>(dialog, "changePasswordLink"));
					dialog.btnSave_Click(null, null);
				});

				Assert.Equal(2468f, meter.Read(CommandTypeEnum.GET_PASSWORD));
				Assert.Equal(4f, meter.Read(CommandTypeEnum.GET_NUM_CALIB_POINTS));
				Assert.Equal(4f, meter.Read(CommandTypeEnum.GET_LINEAR_INPUT_1));
				Assert.Equal(8f, meter.Read(CommandTypeEnum.GET_LINEAR_INPUT_2));
				// Row 2 of the grid holds point 3, whose display value was set to 50.
				Assert.Equal(50f, meter.Read(CommandTypeEnum.GET_LINEAR_DISPLAY_3));
				Assert.Equal(20f, meter.Read(CommandTypeEnum.GET_LINEAR_INPUT_4));
				Assert.Equal(100f, meter.Read(CommandTypeEnum.GET_LINEAR_DISPLAY_4));
			}
			finally
			{
				meter.Stop();
			}
		}

		[Fact]
		public void OutputAndDisplayDialogsSaveValuesTheMeterHolds()
		{
			MeterStandIn meter = Meters.Start("127.0.0.54", ProductTypeEnum.DIGACOM_T, true, 10);
			try
			{
				TrackedDevice device = Meters.Monitored(meter);
				Settings_Output output = new Settings_Output();
				Dialogs.ShowWithMask(output, device, delegate
				{
					Dialogs.Find<NumericUpDown>(output, "SetPoint2").Value = 12.5m;
					Dialogs.Find<NumericUpDown>(output, "Output4mAAtRate").Value = 3.25m;
					output.btnSave_Click(null, null);
				});
				Assert.Equal(12.5f, meter.Read(CommandTypeEnum.GET_SETPOINT_2));
				Assert.Equal(3.25f, meter.Read(CommandTypeEnum.GET_DISPLAYED_VALUE_4mA));

				Settings_Display display = new Settings_Display();
				Dialogs.ShowWithMask(display, device, delegate
				{
					Dialogs.Find<ComboBox>(display, "lstDisplayMode").SelectedIndex = (int)DisplayModeEnum.BOTH;
					Dialogs.Find<NumericUpDown>(display, "DisplayedDecimalPlaces").Value = 2;
					Dialogs.Find<CheckBox>(display, "GrandTotalEnabled").Checked = true;
					display.btnApply_Click(null, null);
					// Apply has already written to the meter, so closing with Cancel is expected
					// to leave those values in place.
					display.btnCancel_Click(null, null);
				});
				Assert.Equal((float)DisplayModeEnum.BOTH, meter.Read(CommandTypeEnum.GET_DISPLAY_MODE));
				Assert.Equal(2f, meter.Read(CommandTypeEnum.GET_DECIMAL_POSITION));
				Assert.Equal(1f, meter.Read(CommandTypeEnum.GET_GRAND_TOTAL_ENABLED));
			}
			finally
			{
				meter.Stop();
			}
		}

		[Fact]
		public void ReportDialogAddsAReportWithADeviceFromSelectDevices()
		{
			TrackedDevice device = Meters.NewDevice(IPAddress.Parse("127.0.0.55"));
			// The device must be known to DeviceManager for SelectDevices to list it; it is
			// removed again in the final block.
			DeviceManager.LoadKnownDevice(device);
			ReportConfiguration report = new ReportConfiguration();
			Settings_Report dialog = new Settings_Report();
			// A failed load or save shows a message box; this timer answers it and closes the
			// dialog so the test fails instead of hanging.
			Timer refused = Dialogs.WhenRefused(dialog);
			try
			{
				// Regional format and display language differ
				Dialogs.InCultures("en-US", "en-GB", delegate
				{
					Dialogs.ShowWithMask(dialog, report, delegate
					{
						Dialogs.Find<TextBox>(dialog, "emailSubjectBox").Text = "Weekly flow";
						// The recipients are expected to be split on the semicolon and trimmed
						// into two entries.
						Dialogs.Find<TextBox>(dialog, "emailRecipientsBox").Text = "a@example.com; b@example.com";
						Dialogs.WhenOpen("SelectDevices", delegate(Form form)
						{
							CheckedListBox list = Dialogs.Find<CheckedListBox>(form, "lstDevices");
							list.SetItemChecked(list.Items.IndexOf(device), true);
							((SelectDevices)form).btnOK_Click(null, null);
						});
						Dialogs.Find<Button>(dialog, "btnAddDevice").PerformClick();
						// The check box is driven through OnClick, as a user click would be,
						// rather than by setting Checked.
						Dialogs.Raise(Dialogs.Find<CheckBox>(dialog, "chkMax"), "OnClick", EventArgs.Empty);
						dialog.validated_btnSave_Click(null, null);
					});
				});

				// The saved report is registered under its Guid as the very same instance.
				Assert.Same(report, ReportManager.GetReport(report.ReportGuid));
				Assert.Equal("Weekly flow", report.EmailSubject);
				Assert.Equal(new string[] { "a@example.com", "b@example.com" }, report.RecipientList.ToArray());
				Assert.Equal(DateTime.Today, report.ReportTime.Date);		// the day of saving
				Assert.Equal(device.DeviceGuid, report.DeviceInfoList[0].DeviceGuid);
				Assert.True(report.DeviceInfoList[0].IncludeMaxValue);

				// With smart oil reports off, a smart oil report opens as a summary report
				report.ReportType = ReportTypeEnum.SMART_OIL_ACTIVITY;
				// The settings are shared by the whole process, so the old value is kept and
				// restored in finally.
				object smartOil = Dialogs.Settings["EnableSmartOilReport"];
				Dialogs.Settings["EnableSmartOilReport"] = false;
				try
				{
					dialog = new Settings_Report();
					// The previous timer closes only the dialog it was given, so a new one is made
					// for this dialog.
					refused.Dispose();
					refused = Dialogs.WhenRefused(dialog);
					int shownType = -1;
					Dialogs.ShowWithMask(dialog, report, delegate
					{
						shownType = Dialogs.Find<ComboBox>(dialog, "lstReportType").SelectedIndex;
						dialog.btnCancel_Click(null, null);
					});
					Assert.Equal((int)ReportTypeEnum.SUMMARY, shownType);
				}
				finally
				{
					Dialogs.Settings["EnableSmartOilReport"] = smartOil;
				}
			}
			finally
			{
				// Cleanup runs even after a failed assertion, so later tests do not see this
				// report or device.
				refused.Dispose();
				ReportManager.RemoveReport(report.ReportGuid);
				DeviceManager.RemoveDevice(device);
			}
		}
	}
}
