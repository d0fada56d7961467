/*
 * Moves a device's DisplaySettings between the controls and the device. LoadFormData sets the two
 * drop-down lists by enum value, the two numeric boxes and the check box, and SaveFormData builds
 * a new DisplaySettings from them and hands it to the device. Both report failure by throwing
 * ApplicationException, and the closing, visibility and button handlers hooked up in the
 * constructor come from BaseForm.
 */
using System;
using System.Windows.Forms;

namespace DorlaTra
{
	/// <summary>
	/// Display settings of a device: what it shows, decimal places, low flow cutoff, total format
	/// and grand total. Offered when Properties.Settings EnableDisplayTab is set.
	/// </summary>
	public class Settings_Display : DorlaTra.BaseForm
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox lstDisplayMode;
		private System.Windows.Forms.NumericUpDown DisplayedDecimalPlaces;
		private System.Windows.Forms.NumericUpDown LowFlowCutoff;
		private System.Windows.Forms.ComboBox lstTotalFormat;
		private System.Windows.Forms.CheckBox GrandTotalEnabled;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnApply;

		public Settings_Display()
		{
			InitializeComponent();

			this.FormClosed += new FormClosedEventHandler(this.OnBaseFormClosed);
			this.VisibleChanged += new EventHandler(this.OnBaseFormVisibleChanged);

			btnSave.Click += new EventHandler(this.btnSave_Click);
			btnCancel.Click += new EventHandler(this.btnCancel_Click);
			btnApply.Click += new EventHandler(this.btnApply_Click);
		}

		protected override void LoadFormData(TrackedDevice device)
		{
			// Both checks throw before any control is touched, so a failed load leaves the form as
			// it was.
			if (device.ProductVersion == null)
				throw new System.ApplicationException("Unrecognized product version.");

			DisplaySettings settings = device.GetDisplaySettings();
			if (settings == null)
				throw new System.ApplicationException("Unable to load display settings.");

			// The lists hold the enum values in order; UNKNOWN_MIN (-1) selects nothing
			this.lstDisplayMode.SelectedIndex = (int)settings.DisplayMode;
			// NumericUpDown throws ArgumentOutOfRangeException for a value outside its Minimum 0
			// and Maximum 5, so a device reporting 6 decimal places or a cutoff of 7.5 fails the
			// load here.
			this.DisplayedDecimalPlaces.Value = settings.DisplayedDecimalPlaces;
			this.LowFlowCutoff.Value = (decimal)settings.LowFlowCutoff;
			this.lstTotalFormat.SelectedIndex = (int)settings.TotalFormat;
			this.GrandTotalEnabled.Checked = settings.GrandTotalEnabled;
		}

		protected override void SaveFormData(TrackedDevice device)
		{
			DisplaySettings settings = new DisplaySettings();

			// Nothing selected gives SelectedIndex -1, which is cast straight to the enum, so an
			// empty mode list saves UNKNOWN_MIN.
			settings.DisplayMode = (DisplayModeEnum)this.lstDisplayMode.SelectedIndex;
			settings.DisplayedDecimalPlaces = (int)this.DisplayedDecimalPlaces.Value;
			settings.LowFlowCutoff = (float)this.LowFlowCutoff.Value;
			settings.TotalFormat = (TotalFormatEnum)this.lstTotalFormat.SelectedIndex;
			settings.GrandTotalEnabled = this.GrandTotalEnabled.Checked;

			// On failure the new settings object is dropped and the controls keep the user's
			// entries.
			if (!device.SaveDisplaySettings(settings))
				throw new ApplicationException("Unable to save settings.");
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
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lstDisplayMode = new System.Windows.Forms.ComboBox();
			this.DisplayedDecimalPlaces = new System.Windows.Forms.NumericUpDown();
			this.LowFlowCutoff = new System.Windows.Forms.NumericUpDown();
			this.lstTotalFormat = new System.Windows.Forms.ComboBox();
			this.GrandTotalEnabled = new System.Windows.Forms.CheckBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.DisplayedDecimalPlaces)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LowFlowCutoff)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Text = "Display Mode:";
			// 
			// lstDisplayMode
			// 
			this.lstDisplayMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstDisplayMode.Items.AddRange(new object[] {
            "Rate",
            "Total",
            "Rate and Total"});
			this.lstDisplayMode.Location = new System.Drawing.Point(130, 12);
			this.lstDisplayMode.Name = "lstDisplayMode";
			this.lstDisplayMode.Size = new System.Drawing.Size(121, 21);
			this.lstDisplayMode.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 42);
			this.label2.Name = "label2";
			this.label2.Text = "Decimal Places:";
			// 
			// DisplayedDecimalPlaces
			// 
			this.DisplayedDecimalPlaces.Location = new System.Drawing.Point(130, 40);
			this.DisplayedDecimalPlaces.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.DisplayedDecimalPlaces.Name = "DisplayedDecimalPlaces";
			this.DisplayedDecimalPlaces.Size = new System.Drawing.Size(60, 20);
			this.DisplayedDecimalPlaces.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 68);
			this.label3.Name = "label3";
			this.label3.Text = "Low Flow Cutoff:";
			// 
			// LowFlowCutoff
			// 
			this.LowFlowCutoff.Location = new System.Drawing.Point(130, 66);
			this.LowFlowCutoff.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.LowFlowCutoff.Name = "LowFlowCutoff";
			this.LowFlowCutoff.Size = new System.Drawing.Size(60, 20);
			this.LowFlowCutoff.TabIndex = 2;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 95);
			this.label4.Name = "label4";
			this.label4.Text = "Total Format:";
			// 
			// lstTotalFormat
			// 
			this.lstTotalFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstTotalFormat.Items.AddRange(new object[] {
            "Hundredths",
            "Tenths",
            "Ones",
            "Tens",
            "Hundreds",
            "Thousands"});
			this.lstTotalFormat.Location = new System.Drawing.Point(130, 92);
			this.lstTotalFormat.Name = "lstTotalFormat";
			this.lstTotalFormat.Size = new System.Drawing.Size(121, 21);
			this.lstTotalFormat.TabIndex = 3;
			// 
			// GrandTotalEnabled
			// 
			this.GrandTotalEnabled.AutoSize = true;
			this.GrandTotalEnabled.Location = new System.Drawing.Point(130, 120);
			this.GrandTotalEnabled.Name = "GrandTotalEnabled";
			this.GrandTotalEnabled.TabIndex = 4;
			this.GrandTotalEnabled.Text = "Show Grand Total";
			this.GrandTotalEnabled.UseVisualStyleBackColor = true;
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(6, 152);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(87, 23);
			this.btnSave.TabIndex = 5;
			this.btnSave.Text = "Save Settings";
			this.btnSave.UseVisualStyleBackColor = true;
			// 
			// btnApply
			// 
			this.btnApply.Location = new System.Drawing.Point(99, 152);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(75, 23);
			this.btnApply.TabIndex = 6;
			this.btnApply.Text = "Apply";
			this.btnApply.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(180, 152);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// Settings_Display
			// 
			this.AcceptButton = this.btnSave;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(263, 185);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lstDisplayMode);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.DisplayedDecimalPlaces);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.LowFlowCutoff);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.lstTotalFormat);
			this.Controls.Add(this.GrandTotalEnabled);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "Settings_Display";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Display Settings";
			((System.ComponentModel.ISupportInitialize)(this.DisplayedDecimalPlaces)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LowFlowCutoff)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
