/*
 * Joins the device and report managers to the controls of the main window. Their events refresh
 * the device list, the selected device's display and chart, the report list, the status bar and
 * the alarm popups. Each handler may be raised on another thread; it then posts itself to the UI
 * thread with BeginInvoke and returns at once. A new device gets its list item and its monitoring
 * job only when it is first discovered. A timer saves the data log once a minute. Closing the
 * window detaches every handler, stops monitoring and saves the log one last time.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace DorlaTra
{
	/// <summary>
	/// The main window: lists the tracked devices with their state, shows the selected one's display,
	/// chart and status, opens its settings dialogs, lists the reports, pops up alarms, and keeps
	/// the monitoring engine and the data log going while it is open.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set once the data log is restored and the jobs are scheduled; Program only runs the
		/// window when it is set.
		/// </summary>
		public bool Initialized = false;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lstDevices;
		private System.Windows.Forms.ColumnHeader colDevice;
		private System.Windows.Forms.ImageList deviceImages;
		private System.Windows.Forms.Button btnAddDevice;
		private System.Windows.Forms.Button btnRemoveDevice;
		private System.Windows.Forms.PictureBox picDevice;
		private System.Windows.Forms.Label lblStatusMessage;
		private System.Windows.Forms.PictureBox picChart;
		private System.Windows.Forms.Button btnConnection;
		private System.Windows.Forms.Button btnDataLog;
		private System.Windows.Forms.Button btnDisplay;
		private System.Windows.Forms.Button btnScale;
		private System.Windows.Forms.Button btnOutput;
		private System.Windows.Forms.Button btnEmailSettings;
		private System.Windows.Forms.Label lblReports;
		private System.Windows.Forms.ListView lstReports;
		private System.Windows.Forms.ColumnHeader colSubject;
		private System.Windows.Forms.ColumnHeader colSchedule;
		private System.Windows.Forms.ColumnHeader colLastSent;
		private System.Windows.Forms.Button btnAddReport;
		private System.Windows.Forms.Button btnEditReport;
		private System.Windows.Forms.Button btnRemoveReport;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel lblStatus;
		private System.Windows.Forms.Timer autoSaveTimer;

		public MainForm()
		{
			InitializeComponent();

			// The handle must exist before the events below can be marshalled to this thread
			this.CreateHandle();

			// These handlers are attached before DataLog.Initialize, so the devices it restores
			// already reach the list.
			DeviceManager.DeviceDiscovered += new DeviceDiscoveredEventHandler(this.OnDeviceDiscovered);
			DeviceManager.DeviceUpdated += new DeviceUpdatedEventHandler(this.OnDeviceUpdated);
			DeviceManager.DeviceRemoved += new DeviceRemovedEventHandler(this.OnDeviceRemoved);
			DeviceManager.DeviceError += new DeviceErrorEventHandler(this.OnDeviceError);
			DeviceManager.DeviceAlarmChanged += new DeviceAlarmChangedEventHandler(this.OnDeviceAlarmChanged);
			ReportManager.ReportUpdated += new ReportUpdatedEventHandler(this.OnReportUpdated);

			// Known devices come back through DeviceDiscovered
			DataLog.Initialize();

			MonitoringEngine.Engine.ScheduleJob(new BroadcastDiscoveryJob(false));
			MonitoringEngine.Engine.ScheduleJob(new EmailMonitorJob());

			lstDevices.SelectedIndexChanged += new EventHandler(this.lstDevices_SelectedIndexChanged);
			btnAddDevice.Click += new EventHandler(this.btnAddDevice_Click);
			btnRemoveDevice.Click += new EventHandler(this.btnRemoveDevice_Click);
			btnConnection.Click += new EventHandler(this.btnConnection_Click);
			btnDataLog.Click += new EventHandler(this.btnDataLog_Click);
			btnDisplay.Click += new EventHandler(this.btnDisplay_Click);
			btnScale.Click += new EventHandler(this.btnScale_Click);
			btnOutput.Click += new EventHandler(this.btnOutput_Click);
			btnEmailSettings.Click += new EventHandler(this.btnEmailSettings_Click);
			btnAddReport.Click += new EventHandler(this.btnAddReport_Click);
			btnEditReport.Click += new EventHandler(this.btnEditReport_Click);
			btnRemoveReport.Click += new EventHandler(this.btnRemoveReport_Click);
			// This controls only visibility. ShowSelectedDevice changes only Enabled, so a button
			// hidden here stays hidden even when a device is selected.
			btnDisplay.Visible = Properties.Settings.Default.EnableDisplayTab;
			// With nothing selected yet, this disables the per-device buttons and clears the chart
			// and the status text.
			ShowSelectedDevice();
			RefreshReports();

			autoSaveTimer.Tick += new EventHandler(this.autoSaveTimer_Tick);
			autoSaveTimer.Start();
			this.FormClosed += new FormClosedEventHandler(this.MainForm_FormClosed);

			Initialized = true;
		}

		/// <summary>
		/// Matches on DeviceGuid rather than object identity, so any TrackedDevice carrying the
		/// same guid finds the item. Returns null when no item matches.
		/// </summary>
		private ListViewItem FindDeviceItem(TrackedDevice device)
		{
			foreach (ListViewItem item in lstDevices.Items)
			{
				if (((TrackedDevice)item.Tag).DeviceGuid.Equals(device.DeviceGuid))
					return item;
			}
			return null;
		}

		/// <summary>
		/// MultiSelect is off, so the first selected item is the only one. The value is null when
		/// nothing is selected.
		/// </summary>
		private TrackedDevice SelectedDevice
		{
			get { return (lstDevices.SelectedItems.Count > 0) ? (TrackedDevice)lstDevices.SelectedItems[0].Tag : null; }
		}

		/// <summary>
		/// Works like SelectedDevice but for the report list, which is also single-select.
		/// </summary>
		private ReportConfiguration SelectedReport
		{
			get { return (lstReports.SelectedItems.Count > 0) ? (ReportConfiguration)lstReports.SelectedItems[0].Tag : null; }
		}

		/// <summary>
		/// Shows the device's name, state image and alarm image in its list item.
		/// </summary>
		private void UpdateDeviceItem(ListViewItem item)
		{
			TrackedDevice device = (TrackedDevice)item.Tag;
			Image stateImage = device.StateImage;
			Image alarmImage = device.AlarmImage;
			// The key is made from the hash codes of the two Image objects. Image does not
			// override GetHashCode, so one composed bitmap is built and cached for each pair of
			// image instances. It is reused only while StateImage and AlarmImage keep returning
			// those same instances.
			string key = stateImage.GetHashCode().ToString(CultureInfo.InvariantCulture) + "-" + alarmImage.GetHashCode().ToString(CultureInfo.InvariantCulture);
			if (!deviceImages.Images.ContainsKey(key))
			{
				// A 32x16 bitmap matches the ImageSize of deviceImages: the state image takes the
				// left half and the alarm image the right half.
				Bitmap both = new Bitmap(32, 16);
				using (Graphics g = Graphics.FromImage(both))
				{
					g.DrawImage(stateImage, 0, 0, 16, 16);
					g.DrawImage(alarmImage, 16, 0, 16, 16);
				}
				deviceImages.Images.Add(key, both);
			}
			item.ImageKey = key;
			// The text is set again on every update so that a renamed device shows its new name.
			item.Text = device.ToString();
		}

		/// <summary>
		/// Draws the selected device's display and chart and shows its status message.
		/// </summary>
		private void ShowSelectedDevice()
		{
			TrackedDevice device = SelectedDevice;
			// Every per-device button follows whether a device is selected.
			btnRemoveDevice.Enabled = btnConnection.Enabled = btnDataLog.Enabled = btnDisplay.Enabled = btnScale.Enabled = btnOutput.Enabled = (device != null);

			// The previous bitmaps are kept here and disposed only at the end, after both pictures
			// have been drawn again.
			Image oldDisplay = picDevice.Image;
			Image oldChart = picChart.Image;
			DeviceRenderer.DrawDevice(picDevice, device);
			if (device != null)
			{
				// The time axis covers the span from the device's first to its last log event. The
				// value range comes from the device's chart limits, and the chart is drawn at the
				// picture box's current size.
				AxisInfo axis = ChartRenderer.CalculateHorizontalAxisInfo(device.LoggedData.FirstLogEventTime, device.LoggedData.LastLogEventTime);
				picChart.Image = ChartRenderer.DrawChart(picChart.Width, picChart.Height, device, axis.DateOrigin, axis.DateExtent, device.MinChartValue, device.MaxChartValue);
				lblStatusMessage.Text = device.StatusMessage;
			}
			else
			{
				picChart.Image = null;
				lblStatusMessage.Text = "";
			}
			if (oldDisplay != null)
				oldDisplay.Dispose();
			if (oldChart != null)
				oldChart.Dispose();
		}

		/// <summary>
		/// Rebuilds the whole list from ReportManager. The selection is restored by ReportGuid, so
		/// it survives even if the list hands back different objects.
		/// </summary>
		private void RefreshReports()
		{
			ReportConfiguration selected = SelectedReport;
			lstReports.Items.Clear();
			foreach (ReportConfiguration report in ReportManager.GetReportList())
			{
				ListViewItem item = new ListViewItem(new string[] { report.EmailSubject, report.FormatReportTime(), report.FormatLastSent() });
				item.Tag = report;
				item.Selected = (selected != null && selected.ReportGuid.Equals(report.ReportGuid));
				lstReports.Items.Add(item);
			}
		}

		private void OnDeviceDiscovered(object sender, DeviceDiscoveredEventArgs e)
		{
			// The IsDisposed check stops posting to a window that is gone. The posted call runs
			// this method again on the UI thread, where InvokeRequired is false.
			if (this.InvokeRequired)
			{
				if (!this.IsDisposed)
					this.BeginInvoke(new DeviceDiscoveredEventHandler(this.OnDeviceDiscovered), new object[] { sender, e });
				return;
			}

			// A device is told of for the first time once; later answers only update it
			if (e.IsInitialDiscovery)
			{
				ListViewItem item = new ListViewItem(e.Device.ToString());
				item.Tag = e.Device;
				UpdateDeviceItem(item);
				lstDevices.Items.Add(item);
				// The device object itself is the job. btnRemoveDevice_Click later passes that
				// same object to RemoveJob.
				MonitoringEngine.Engine.ScheduleJob(e.Device);
			}
		}

		private void OnDeviceUpdated(object sender, DeviceUpdatedEventArgs e)
		{
			if (this.InvokeRequired)
			{
				if (!this.IsDisposed)
					this.BeginInvoke(new DeviceUpdatedEventHandler(this.OnDeviceUpdated), new object[] { sender, e });
				return;
			}

			ListViewItem item = FindDeviceItem(e.Device);
			if (item != null)
				UpdateDeviceItem(item);
			// Other devices' updates change only their own list item. The display and chart are
			// redrawn only for the selected device.
			if (e.Device == SelectedDevice)
				ShowSelectedDevice();
		}

		private void OnDeviceRemoved(object sender, DeviceRemovedEventArgs e)
		{
			if (this.InvokeRequired)
			{
				if (!this.IsDisposed)
					this.BeginInvoke(new DeviceRemovedEventHandler(this.OnDeviceRemoved), new object[] { sender, e });
				return;
			}

			ListViewItem item = FindDeviceItem(e.Device);
			if (item != null)
				lstDevices.Items.Remove(item);
			// This runs even when no item was found. If the removed device was the selected one,
			// the selection is gone and the display and chart are cleared.
			ShowSelectedDevice();
		}

		private void OnDeviceError(object sender, DeviceErrorEventArgs e)
		{
			if (this.InvokeRequired)
			{
				if (!this.IsDisposed)
					this.BeginInvoke(new DeviceErrorEventHandler(this.OnDeviceError), new object[] { sender, e });
				return;
			}

			// Discovery errors carry no device, so only their message is shown. The status bar
			// keeps the latest error until another one arrives.
			lblStatus.Text = (e.Device != null) ? e.Device.DeviceName + ": " + e.ErrorMessage : e.ErrorMessage;
		}

		private void OnReportUpdated(object sender, ReportUpdatedEventArgs e)
		{
			if (this.InvokeRequired)
			{
				if (!this.IsDisposed)
					this.BeginInvoke(new ReportUpdatedEventHandler(this.OnReportUpdated), new object[] { sender, e });
				return;
			}

			RefreshReports();
			// Each report change is saved at once rather than waiting for the auto-save timer.
			DataLog.Save();
		}

		/// <summary>
		/// Pops up an alarm's triggers once, then lets them go unless an email still needs them.
		/// </summary>
		private void OnDeviceAlarmChanged(object sender, DeviceAlarmChangedEventArgs e)
		{
			if (this.InvokeRequired)
			{
				if (!this.IsDisposed)
					this.BeginInvoke(new DeviceAlarmChangedEventHandler(this.OnDeviceAlarmChanged), new object[] { sender, e });
				return;
			}

			AlarmConfiguration alarm = e.Alarm;
			StringBuilder message = new StringBuilder();
			// The lock covers only reading and changing the alarm's flags and lists. The modal
			// message box is shown after the lock is released, so it never holds the alarm while
			// waiting for the user.
			lock (alarm)
			{
				// Once the popup has been shown, the flag is false, so further change events for
				// the same triggers show nothing.
				if (!alarm.PopupNeedsDisplayed)
					return;

				// The two lists are walked side by side up to the shorter length. For example, 3
				// values and 2 times give 2 lines.
				for (int i = 0; i < alarm.TriggerValuesList.Count && i < alarm.TriggerTimesList.Count; i++)
					message.AppendLine(alarm.FormatMessage(e.Device.DeviceName, alarm.TriggerValuesList[i], alarm.TriggerTimesList[i]));

				alarm.PopupNeedsDisplayed = false;
				// Triggers that an email still needs are left in the lists; only the popup flag is
				// cleared.
				if (!alarm.EmailNeedsSent)
				{
					alarm.TriggerValuesList.Clear();
					alarm.TriggerTimesList.Clear();
				}
			}
			MessageBox.Show(this, message.ToString(), "DorlaTra Alarm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void lstDevices_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowSelectedDevice();
		}

		/// <summary>
		/// Adds a device by hand, named as discovery names them, and opens its connection settings.
		/// </summary>
		private void btnAddDevice_Click(object sender, EventArgs e)
		{
			TrackedDevice device = new TrackedDevice();
			device.DeviceGuid = Guid.NewGuid();
			device.DeviceName = "Device " + (DeviceManager.GetDeviceList().Count + 1).ToString(CultureInfo.GetCultureInfo("en-US"));
			// The new device is selected only if the list already holds its item when
			// LoadKnownDevice returns.
			DeviceManager.LoadKnownDevice(device);

			ListViewItem item = FindDeviceItem(device);
			if (item != null)
				item.Selected = true;
			new Settings_Connections().ShowWithMask(this, device);
		}

		private void btnRemoveDevice_Click(object sender, EventArgs e)
		{
			TrackedDevice device = SelectedDevice;
			if (device != null && MessageBox.Show(this, "Are you sure you wish to remove the device '" + device.DeviceName + "'?", "Remove Device", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				// The engine job is removed first. The list item is not removed here; it goes away
				// in OnDeviceRemoved.
				MonitoringEngine.Engine.RemoveJob(device);
				DeviceManager.RemoveDevice(device);
			}
		}

		private void btnConnection_Click(object sender, EventArgs e)
		{
			// These buttons are disabled while nothing is selected, so SelectedDevice is not null
			// when they are clicked.
			new Settings_Connections().ShowWithMask(this, SelectedDevice);
		}

		private void btnDataLog_Click(object sender, EventArgs e)
		{
			new Settings_DataLog().ShowWithMask(this, SelectedDevice);
		}

		private void btnDisplay_Click(object sender, EventArgs e)
		{
			new Settings_Display().ShowWithMask(this, SelectedDevice);
		}

		private void btnScale_Click(object sender, EventArgs e)
		{
			new Settings_Input().ShowWithMask(this, SelectedDevice);
		}

		private void btnOutput_Click(object sender, EventArgs e)
		{
			new Settings_Output().ShowWithMask(this, SelectedDevice);
		}

		private void btnEmailSettings_Click(object sender, EventArgs e)
		{
			// This dialog is modal and is disposed when it closes, unlike the device dialogs
			// opened with ShowWithMask.
			using (Settings_EmailConfiguration emailForm = new Settings_EmailConfiguration())
				emailForm.ShowDialog(this);
		}

		private void btnAddReport_Click(object sender, EventArgs e)
		{
			// The report dialog registers the report when it is saved
			new Settings_Report().ShowWithMask(this, new ReportConfiguration());
		}

		private void btnEditReport_Click(object sender, EventArgs e)
		{
			if (SelectedReport != null)
				new Settings_Report().ShowWithMask(this, SelectedReport);
		}

		private void btnRemoveReport_Click(object sender, EventArgs e)
		{
			if (SelectedReport != null)
				ReportManager.RemoveReport(SelectedReport.ReportGuid);
		}

		private void autoSaveTimer_Tick(object sender, EventArgs e)
		{
			DataLog.AutoSave();
		}

		/// <summary>
		/// Removing a handler through a new delegate works because delegates compare equal by
		/// target and method. Detaching first keeps further events from being posted to the closing
		/// window.
		/// </summary>
		private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			autoSaveTimer.Stop();
			DeviceManager.DeviceDiscovered -= new DeviceDiscoveredEventHandler(this.OnDeviceDiscovered);
			DeviceManager.DeviceUpdated -= new DeviceUpdatedEventHandler(this.OnDeviceUpdated);
			DeviceManager.DeviceRemoved -= new DeviceRemovedEventHandler(this.OnDeviceRemoved);
			DeviceManager.DeviceError -= new DeviceErrorEventHandler(this.OnDeviceError);
			DeviceManager.DeviceAlarmChanged -= new DeviceAlarmChangedEventHandler(this.OnDeviceAlarmChanged);
			ReportManager.ReportUpdated -= new ReportUpdatedEventHandler(this.OnReportUpdated);

			MonitoringEngine.Engine.StopMonitoring();
			DataLog.Save();
		}

		/// <summary>
		/// components owns the image list and the auto-save timer, so both are released here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Designer Code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lstDevices = new System.Windows.Forms.ListView();
			this.colDevice = new System.Windows.Forms.ColumnHeader();
			this.deviceImages = new System.Windows.Forms.ImageList(this.components);
			this.btnAddDevice = new System.Windows.Forms.Button();
			this.btnRemoveDevice = new System.Windows.Forms.Button();
			this.btnConnection = new System.Windows.Forms.Button();
			this.btnDataLog = new System.Windows.Forms.Button();
			this.btnDisplay = new System.Windows.Forms.Button();
			this.btnScale = new System.Windows.Forms.Button();
			this.btnOutput = new System.Windows.Forms.Button();
			this.btnEmailSettings = new System.Windows.Forms.Button();
			this.btnAddReport = new System.Windows.Forms.Button();
			this.btnEditReport = new System.Windows.Forms.Button();
			this.btnRemoveReport = new System.Windows.Forms.Button();
			this.picDevice = new System.Windows.Forms.PictureBox();
			this.lblStatusMessage = new System.Windows.Forms.Label();
			this.picChart = new System.Windows.Forms.PictureBox();
			this.lblReports = new System.Windows.Forms.Label();
			this.lstReports = new System.Windows.Forms.ListView();
			this.colSubject = new System.Windows.Forms.ColumnHeader();
			this.colSchedule = new System.Windows.Forms.ColumnHeader();
			this.colLastSent = new System.Windows.Forms.ColumnHeader();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.autoSaveTimer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.picDevice)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picChart)).BeginInit();
			this.statusStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// lstDevices
			// 
			this.lstDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colDevice });
			this.lstDevices.FullRowSelect = true;
			this.lstDevices.HideSelection = false;
			this.lstDevices.Location = new System.Drawing.Point(12, 12);
			this.lstDevices.MultiSelect = false;
			this.lstDevices.Name = "lstDevices";
			this.lstDevices.Size = new System.Drawing.Size(260, 260);
			this.lstDevices.SmallImageList = this.deviceImages;
			this.lstDevices.TabIndex = 0;
			this.lstDevices.View = System.Windows.Forms.View.Details;
			// 
			// colDevice
			// 
			this.colDevice.Text = "Device";
			this.colDevice.Width = 250;
			// 
			// deviceImages
			// 
			this.deviceImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.deviceImages.ImageSize = new System.Drawing.Size(32, 16);
			// 
			// btnAddDevice
			// 
			this.btnAddDevice.Location = new System.Drawing.Point(12, 278);
			this.btnAddDevice.Name = "btnAddDevice";
			this.btnAddDevice.Size = new System.Drawing.Size(125, 23);
			this.btnAddDevice.TabIndex = 1;
			this.btnAddDevice.Text = "Add Device";
			this.btnAddDevice.UseVisualStyleBackColor = true;
			// 
			// btnRemoveDevice
			// 
			this.btnRemoveDevice.Location = new System.Drawing.Point(147, 278);
			this.btnRemoveDevice.Name = "btnRemoveDevice";
			this.btnRemoveDevice.Size = new System.Drawing.Size(125, 23);
			this.btnRemoveDevice.TabIndex = 2;
			this.btnRemoveDevice.Text = "Remove Device";
			this.btnRemoveDevice.UseVisualStyleBackColor = true;
			// 
			// btnConnection
			// 
			this.btnConnection.Location = new System.Drawing.Point(284, 278);
			this.btnConnection.Name = "btnConnection";
			this.btnConnection.Size = new System.Drawing.Size(90, 23);
			this.btnConnection.TabIndex = 3;
			this.btnConnection.Text = "Connection";
			this.btnConnection.UseVisualStyleBackColor = true;
			// 
			// btnDataLog
			// 
			this.btnDataLog.Location = new System.Drawing.Point(378, 278);
			this.btnDataLog.Name = "btnDataLog";
			this.btnDataLog.Size = new System.Drawing.Size(110, 23);
			this.btnDataLog.TabIndex = 4;
			this.btnDataLog.Text = "Data Log && Alarms";
			this.btnDataLog.UseVisualStyleBackColor = true;
			// 
			// btnDisplay
			// 
			this.btnDisplay.Location = new System.Drawing.Point(492, 278);
			this.btnDisplay.Name = "btnDisplay";
			this.btnDisplay.Size = new System.Drawing.Size(70, 23);
			this.btnDisplay.TabIndex = 5;
			this.btnDisplay.Text = "Display";
			this.btnDisplay.UseVisualStyleBackColor = true;
			// 
			// btnScale
			// 
			this.btnScale.Location = new System.Drawing.Point(566, 278);
			this.btnScale.Name = "btnScale";
			this.btnScale.Size = new System.Drawing.Size(70, 23);
			this.btnScale.TabIndex = 6;
			this.btnScale.Text = "Scale";
			this.btnScale.UseVisualStyleBackColor = true;
			// 
			// btnOutput
			// 
			this.btnOutput.Location = new System.Drawing.Point(640, 278);
			this.btnOutput.Name = "btnOutput";
			this.btnOutput.Size = new System.Drawing.Size(70, 23);
			this.btnOutput.TabIndex = 7;
			this.btnOutput.Text = "Output";
			this.btnOutput.UseVisualStyleBackColor = true;
			// 
			// btnEmailSettings
			// 
			this.btnEmailSettings.Location = new System.Drawing.Point(748, 278);
			this.btnEmailSettings.Name = "btnEmailSettings";
			this.btnEmailSettings.Size = new System.Drawing.Size(100, 23);
			this.btnEmailSettings.TabIndex = 8;
			this.btnEmailSettings.Text = "Email Settings";
			this.btnEmailSettings.UseVisualStyleBackColor = true;
			// 
			// btnAddReport
			// 
			this.btnAddReport.Location = new System.Drawing.Point(764, 330);
			this.btnAddReport.Name = "btnAddReport";
			this.btnAddReport.Size = new System.Drawing.Size(84, 23);
			this.btnAddReport.TabIndex = 10;
			this.btnAddReport.Text = "Add Report";
			this.btnAddReport.UseVisualStyleBackColor = true;
			// 
			// btnEditReport
			// 
			this.btnEditReport.Location = new System.Drawing.Point(764, 359);
			this.btnEditReport.Name = "btnEditReport";
			this.btnEditReport.Size = new System.Drawing.Size(84, 23);
			this.btnEditReport.TabIndex = 11;
			this.btnEditReport.Text = "Edit Report";
			this.btnEditReport.UseVisualStyleBackColor = true;
			// 
			// btnRemoveReport
			// 
			this.btnRemoveReport.Location = new System.Drawing.Point(764, 388);
			this.btnRemoveReport.Name = "btnRemoveReport";
			this.btnRemoveReport.Size = new System.Drawing.Size(84, 23);
			this.btnRemoveReport.TabIndex = 12;
			this.btnRemoveReport.Text = "Remove Report";
			this.btnRemoveReport.UseVisualStyleBackColor = true;
			// 
			// picDevice
			// 
			this.picDevice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picDevice.Location = new System.Drawing.Point(284, 12);
			this.picDevice.Name = "picDevice";
			this.picDevice.Size = new System.Drawing.Size(130, 75);
			this.picDevice.TabStop = false;
			// 
			// lblStatusMessage
			// 
			this.lblStatusMessage.Location = new System.Drawing.Point(424, 12);
			this.lblStatusMessage.Name = "lblStatusMessage";
			this.lblStatusMessage.Size = new System.Drawing.Size(424, 75);
			// 
			// picChart
			// 
			this.picChart.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picChart.Location = new System.Drawing.Point(284, 95);
			this.picChart.Name = "picChart";
			this.picChart.Size = new System.Drawing.Size(564, 177);
			this.picChart.TabStop = false;
			// 
			// lblReports
			// 
			this.lblReports.AutoSize = true;
			this.lblReports.Location = new System.Drawing.Point(12, 312);
			this.lblReports.Name = "lblReports";
			this.lblReports.Text = "Reports:";
			// 
			// lstReports
			// 
			this.lstReports.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colSubject, this.colSchedule, this.colLastSent });
			this.lstReports.FullRowSelect = true;
			this.lstReports.HideSelection = false;
			this.lstReports.Location = new System.Drawing.Point(12, 330);
			this.lstReports.MultiSelect = false;
			this.lstReports.Name = "lstReports";
			this.lstReports.Size = new System.Drawing.Size(744, 160);
			this.lstReports.TabIndex = 9;
			this.lstReports.View = System.Windows.Forms.View.Details;
			// 
			// colSubject
			// 
			this.colSubject.Text = "Subject";
			this.colSubject.Width = 300;
			// 
			// colSchedule
			// 
			this.colSchedule.Text = "Sent At";
			this.colSchedule.Width = 260;
			// 
			// colLastSent
			// 
			this.colLastSent.Text = "Last Sent";
			this.colLastSent.Width = 170;
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.lblStatus });
			this.statusStrip.Name = "statusStrip";
			// 
			// lblStatus
			// 
			this.lblStatus.Name = "lblStatus";
			// 
			// autoSaveTimer
			// 
			this.autoSaveTimer.Interval = 60000;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(860, 524);
			this.Controls.Add(this.lstDevices);
			this.Controls.Add(this.btnAddDevice);
			this.Controls.Add(this.btnRemoveDevice);
			this.Controls.Add(this.btnConnection);
			this.Controls.Add(this.btnDataLog);
			this.Controls.Add(this.btnDisplay);
			this.Controls.Add(this.btnScale);
			this.Controls.Add(this.btnOutput);
			this.Controls.Add(this.btnEmailSettings);
			this.Controls.Add(this.btnAddReport);
			this.Controls.Add(this.btnEditReport);
			this.Controls.Add(this.btnRemoveReport);
			this.Controls.Add(this.picDevice);
			this.Controls.Add(this.lblStatusMessage);
			this.Controls.Add(this.picChart);
			this.Controls.Add(this.lblReports);
			this.Controls.Add(this.lstReports);
			this.Controls.Add(this.statusStrip);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DorlaTra";
			((System.ComponentModel.ISupportInitialize)(this.picDevice)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picChart)).EndInit();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
