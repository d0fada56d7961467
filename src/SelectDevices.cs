/*
 * Fills a checked list with each tracked device that DeviceManager returns and the report dialog's
 * deviceInfoList does not already hold, sorted. OK appends one new ReportDeviceInfo per checked
 * device to that list, passes just those new entries to the report dialog's DisplayDevices and
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DorlaTra
{
	/// <summary>
	/// Picks tracked devices to add to a report: lists those not in it yet and hands the chosen
	/// ones to the report dialog.
	/// </summary>
	public class SelectDevices : System.Windows.Forms.Form
	{
		/// <summary>
		/// The report dialog that opened this one; set before it is shown.
		/// </summary>
		public Settings_Report reportForm = null;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckedListBox lstDevices;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public SelectDevices()
		{
			InitializeComponent();

			this.Load += new EventHandler(this.SelectDevices_Load);
			btnOK.Click += new EventHandler(this.btnOK_Click);
			btnCancel.Click += new EventHandler(this.btnCancel_Click);
		}

		/// <summary>
		/// Runs on Load, so reportForm has to be set before the dialog is shown; with it null, the
		/// loop over its deviceInfoList throws.
		/// </summary>
		private void SelectDevices_Load(object sender, EventArgs e)
		{
			List<TrackedDevice> devices = new List<TrackedDevice>();
			foreach (Guid g in DeviceManager.GetDeviceList())
			{
				bool inReport = false;
				foreach (ReportDeviceInfo info in reportForm.deviceInfoList)
				{
					if (info.DeviceGuid.Equals(g))
						inReport = true;
				}

				// A guid for which GetDevice gives null is left out, even when the report doesn't
				// hold it.
				TrackedDevice device = DeviceManager.GetDevice(g);
				if (!inReport && device != null)
					devices.Add(device);
			}
			devices.Sort();
			lstDevices.Items.AddRange(devices.ToArray());
		}

		public void btnOK_Click(object sender, EventArgs e)
		{
			List<ReportDeviceInfo> added = new List<ReportDeviceInfo>();
			// The cast holds because Load fills the list only with TrackedDevice objects; with
			// nothing checked, DisplayDevices gets an empty list.
			foreach (TrackedDevice device in lstDevices.CheckedItems)
			{
				ReportDeviceInfo info = new ReportDeviceInfo();
				info.DeviceGuid = device.DeviceGuid;
				reportForm.deviceInfoList.Add(info);
				added.Add(info);
			}

			// The new devices come up selected, so their statistics can be chosen next
			reportForm.DisplayDevices(added);
			this.Close();
		}

		public void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		#region Designer Code

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.lstDevices = new System.Windows.Forms.CheckedListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Text = "Devices to add to the report:";
			// 
			// lstDevices
			// 
			this.lstDevices.CheckOnClick = true;
			this.lstDevices.Location = new System.Drawing.Point(12, 28);
			this.lstDevices.Name = "lstDevices";
			this.lstDevices.Size = new System.Drawing.Size(240, 184);
			this.lstDevices.TabIndex = 0;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(96, 222);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(177, 222);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// SelectDevices
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(264, 257);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lstDevices);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "SelectDevices";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Devices";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
