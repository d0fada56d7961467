using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DorlaTra
{
	/// <summary>
	/// The main window: lists the tracked devices and keeps the monitoring engine and the data log
	/// going while it is open.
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
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel lblStatus;
		private System.Windows.Forms.Timer autoSaveTimer;
		private List<Guid> scheduledDevices = new List<Guid>();

		public MainForm()
		{
			InitializeComponent();

			// The handle must exist before the events below can be marshalled to this thread
			this.CreateHandle();

			DeviceManager.DeviceDiscovered += new DeviceDiscoveredEventHandler(this.OnDeviceDiscovered);
			DeviceManager.DeviceUpdated += new DeviceUpdatedEventHandler(this.OnDeviceUpdated);
			DeviceManager.DeviceRemoved += new DeviceRemovedEventHandler(this.OnDeviceRemoved);
			DeviceManager.DeviceError += new DeviceErrorEventHandler(this.OnDeviceError);
			ReportManager.ReportUpdated += new ReportUpdatedEventHandler(this.OnReportUpdated);

			// Known devices come back through DeviceDiscovered
			DataLog.Initialize();

			MonitoringEngine.Engine.ScheduleJob(new BroadcastDiscoveryJob(false));
			MonitoringEngine.Engine.ScheduleJob(new EmailMonitorJob());

			autoSaveTimer.Tick += new EventHandler(this.autoSaveTimer_Tick);
			autoSaveTimer.Start();
			this.FormClosed += new FormClosedEventHandler(this.MainForm_FormClosed);

			Initialized = true;
		}

		private ListViewItem FindDeviceItem(TrackedDevice device)
		{
			foreach (ListViewItem item in lstDevices.Items)
			{
				if (((TrackedDevice)item.Tag).DeviceGuid.Equals(device.DeviceGuid))
					return item;
			}
			return null;
		}

		private void OnDeviceDiscovered(object sender, DeviceDiscoveredEventArgs e)
		{
			if (this.InvokeRequired)
			{
				if (!this.IsDisposed)
					this.BeginInvoke(new DeviceDiscoveredEventHandler(this.OnDeviceDiscovered), new object[] { sender, e });
				return;
			}

			if (FindDeviceItem(e.Device) == null)
			{
				ListViewItem item = new ListViewItem(e.Device.ToString());
				item.Tag = e.Device;
				lstDevices.Items.Add(item);
			}

			if (!scheduledDevices.Contains(e.Device.DeviceGuid))
			{
				scheduledDevices.Add(e.Device.DeviceGuid);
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
				item.Text = e.Device.ToString();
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
		}

		private void OnDeviceError(object sender, DeviceErrorEventArgs e)
		{
			if (this.InvokeRequired)
			{
				if (!this.IsDisposed)
					this.BeginInvoke(new DeviceErrorEventHandler(this.OnDeviceError), new object[] { sender, e });
				return;
			}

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

			DataLog.Save();
		}

		private void autoSaveTimer_Tick(object sender, EventArgs e)
		{
			DataLog.AutoSave();
		}

		private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			autoSaveTimer.Stop();
			DeviceManager.DeviceDiscovered -= new DeviceDiscoveredEventHandler(this.OnDeviceDiscovered);
			DeviceManager.DeviceUpdated -= new DeviceUpdatedEventHandler(this.OnDeviceUpdated);
			DeviceManager.DeviceRemoved -= new DeviceRemovedEventHandler(this.OnDeviceRemoved);
			DeviceManager.DeviceError -= new DeviceErrorEventHandler(this.OnDeviceError);
			ReportManager.ReportUpdated -= new ReportUpdatedEventHandler(this.OnReportUpdated);

			MonitoringEngine.Engine.StopMonitoring();
			DataLog.Save();
		}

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
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.autoSaveTimer = new System.Windows.Forms.Timer(this.components);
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
			this.lstDevices.Size = new System.Drawing.Size(260, 400);
			this.lstDevices.TabIndex = 0;
			this.lstDevices.View = System.Windows.Forms.View.Details;
			// 
			// colDevice
			// 
			this.colDevice.Text = "Device";
			this.colDevice.Width = 250;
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
			this.ClientSize = new System.Drawing.Size(284, 446);
			this.Controls.Add(this.lstDevices);
			this.Controls.Add(this.statusStrip);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DorlaTra";
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
