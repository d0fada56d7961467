/*
 * Shows a device's output settings as a modal dialog and writes them back, relying on BaseForm for
 * masking, error messages and closing. BaseForm.ShowWithMask calls LoadFormData before showing the
 * dialog. Save and Apply call SaveFormData, and any exception there keeps the dialog open with an
 * error message. Values pass between the device's float fields and the decimal NumericUpDown
 * controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DorlaTra
{
	public class Settings_Output : DorlaTra.BaseForm
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.NumericUpDown SetPoint4;
		private System.Windows.Forms.NumericUpDown SetPoint3;
		private System.Windows.Forms.NumericUpDown SetPoint2;
		private System.Windows.Forms.NumericUpDown SetPoint1;
		private System.Windows.Forms.NumericUpDown Output4mAAtRate;
		private System.Windows.Forms.Label Output4mAAtRateLabel;
		private System.Windows.Forms.NumericUpDown Output20mAAtRate;
		private System.Windows.Forms.Label Output20mAAtRateLabel;
		private TrackedDevice curDevice = null;

		public Settings_Output()
		{
			InitializeComponent();

			// BaseForm does not subscribe these handlers itself; without them the shared mask
			// would stay visible after the dialog closes or hides.
			this.FormClosed += new FormClosedEventHandler(this.OnBaseFormClosed);
			this.VisibleChanged += new EventHandler(this.OnBaseFormVisibleChanged);

			btnSave.Click += new EventHandler(this.btnSave_Click);
			btnCancel.Click += new EventHandler(this.btnCancel_Click);
			btnApply.Click += new EventHandler(this.btnApply_Click);
		}

		protected override void LoadFormData(TrackedDevice device)
		{
			curDevice = device;

			ProductVersion productVersion = device.ProductVersion;
			// An ApplicationException message is shown as it stands by BaseForm, and the dialog is
			// never opened.
			if (productVersion == null)
				throw new System.ApplicationException("Unrecognized product version.");

			// The calibration fields are hidden, not disabled, so SaveFormData still sends
			// whatever values they hold.
			Output4mAAtRate.Visible = productVersion.AllowOutputCalibration;
			Output4mAAtRateLabel.Visible = productVersion.AllowOutputCalibration;
			Output20mAAtRate.Visible = productVersion.AllowOutputCalibration;
			Output20mAAtRateLabel.Visible = productVersion.AllowOutputCalibration;

			OutputSettings settings = device.GetOutputSettings();
			if (settings != null)
			{
				// NumericUpDown throws if a value lies outside its range (0 to 999999 for
				// setpoints); BaseForm reports that through its generic load error.
				this.SetPoint1.Value = (decimal)settings.SetPoint1;
				this.SetPoint2.Value = (decimal)settings.SetPoint2;
				this.SetPoint3.Value = (decimal)settings.SetPoint3;
				this.SetPoint4.Value = (decimal)settings.SetPoint4;
				this.Output4mAAtRate.Value = (decimal)settings.Output4mAAtRate;
				this.Output20mAAtRate.Value = (decimal)settings.Output20mAAtRate;
			}
			else
				throw new System.ApplicationException("Unable to load output settings.");
		}

		protected override void SaveFormData(TrackedDevice device)
		{
			// A fresh OutputSettings is built from the controls alone, so fields not shown here
			// keep their defaults.
			OutputSettings settings = new OutputSettings();

			settings.SetPoint1 = (float)this.SetPoint1.Value;
			settings.SetPoint2 = (float)this.SetPoint2.Value;
			settings.SetPoint3 = (float)this.SetPoint3.Value;
			settings.SetPoint4 = (float)this.SetPoint4.Value;
			settings.Output4mAAtRate = (float)this.Output4mAAtRate.Value;
			settings.Output20mAAtRate = (float)this.Output20mAAtRate.Value;

			// A false return is thrown, so Save reports it and keeps the dialog open.
			if (!device.SaveOutputSettings(settings))
			{
				throw new ApplicationException("Unable to save settings.");
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer Code
		
		/// <summary>
		/// Enter triggers Save through AcceptButton; Escape cancels, and with no ControlBox the
		/// buttons are the only way out.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.SetPoint4 = new System.Windows.Forms.NumericUpDown();
			this.SetPoint3 = new System.Windows.Forms.NumericUpDown();
			this.SetPoint2 = new System.Windows.Forms.NumericUpDown();
			this.SetPoint1 = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.Output4mAAtRate = new System.Windows.Forms.NumericUpDown();
			this.Output4mAAtRateLabel = new System.Windows.Forms.Label();
			this.Output20mAAtRate = new System.Windows.Forms.NumericUpDown();
			this.Output20mAAtRateLabel = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.SetPoint4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.SetPoint3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.SetPoint2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.SetPoint1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Output4mAAtRate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Output20mAAtRate)).BeginInit();
			this.SuspendLayout();
			// 
			// btnSave
			//
			this.btnSave.Location = new System.Drawing.Point(6, 209);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(87, 23);
			this.btnSave.TabIndex = 7;
			this.btnSave.Text = "Save Settings";
			this.btnSave.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			//
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(180, 209);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnApply
			//
			this.btnApply.Location = new System.Drawing.Point(99, 209);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(75, 23);
			this.btnApply.TabIndex = 8;
			this.btnApply.Text = "Apply";
			this.btnApply.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			//
			this.groupBox1.Controls.Add(this.SetPoint4);
			this.groupBox1.Controls.Add(this.SetPoint3);
			this.groupBox1.Controls.Add(this.SetPoint2);
			this.groupBox1.Controls.Add(this.SetPoint1);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Location = new System.Drawing.Point(14, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(241, 133);
			this.groupBox1.TabIndex = 29;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Relays";
			// 
			// SetPoint4
			// 
			this.SetPoint4.DecimalPlaces = 1;
			this.SetPoint4.Location = new System.Drawing.Point(89, 103);
			this.SetPoint4.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
			this.SetPoint4.Name = "SetPoint4";
			this.SetPoint4.Size = new System.Drawing.Size(100, 20);
			this.SetPoint4.TabIndex = 27;
			// 
			// SetPoint3
			// 
			this.SetPoint3.DecimalPlaces = 1;
			this.SetPoint3.Location = new System.Drawing.Point(89, 78);
			this.SetPoint3.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
			this.SetPoint3.Name = "SetPoint3";
			this.SetPoint3.Size = new System.Drawing.Size(100, 20);
			this.SetPoint3.TabIndex = 26;
			// 
			// SetPoint2
			// 
			this.SetPoint2.DecimalPlaces = 1;
			this.SetPoint2.Location = new System.Drawing.Point(89, 51);
			this.SetPoint2.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
			this.SetPoint2.Name = "SetPoint2";
			this.SetPoint2.Size = new System.Drawing.Size(100, 20);
			this.SetPoint2.TabIndex = 25;
			// 
			// SetPoint1
			// 
			this.SetPoint1.DecimalPlaces = 1;
			this.SetPoint1.Location = new System.Drawing.Point(89, 23);
			this.SetPoint1.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
			this.SetPoint1.Name = "SetPoint1";
			this.SetPoint1.Size = new System.Drawing.Size(100, 20);
			this.SetPoint1.TabIndex = 24;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(15, 105);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(55, 13);
			this.label1.TabIndex = 11;
			this.label1.Text = "Setpoint 4";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(15, 80);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(55, 13);
			this.label2.TabIndex = 10;
			this.label2.Text = "Setpoint 3";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(15, 53);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(55, 13);
			this.label5.TabIndex = 9;
			this.label5.Text = "Setpoint 2";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(15, 25);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(55, 13);
			this.label6.TabIndex = 8;
			this.label6.Text = "Setpoint 1";
			// 
			// Output4mAAtRate
			// 
			this.Output4mAAtRate.DecimalPlaces = 2;
			this.Output4mAAtRate.Location = new System.Drawing.Point(135, 155);
			this.Output4mAAtRate.Maximum = new decimal(new int[] {
            99999999,
            0,
            0,
            131072});
			this.Output4mAAtRate.Name = "Output4mAAtRate";
			this.Output4mAAtRate.Size = new System.Drawing.Size(68, 20);
			this.Output4mAAtRate.TabIndex = 35;
			// 
			// Output4mAAtRateLabel
			// 
			this.Output4mAAtRateLabel.AutoSize = true;
			this.Output4mAAtRateLabel.Location = new System.Drawing.Point(29, 157);
			this.Output4mAAtRateLabel.Name = "Output4mAAtRateLabel";
			this.Output4mAAtRateLabel.Size = new System.Drawing.Size(75, 13);
			this.Output4mAAtRateLabel.TabIndex = 34;
			this.Output4mAAtRateLabel.Text = "Output at 4mA";
			// 
			// Output20mAAtRate
			// 
			this.Output20mAAtRate.DecimalPlaces = 2;
			this.Output20mAAtRate.Location = new System.Drawing.Point(135, 181);
			this.Output20mAAtRate.Maximum = new decimal(new int[] {
            99999999,
            0,
            0,
            131072});
			this.Output20mAAtRate.Name = "Output20mAAtRate";
			this.Output20mAAtRate.Size = new System.Drawing.Size(68, 20);
			this.Output20mAAtRate.TabIndex = 37;
			// 
			// Output20mAAtRateLabel
			// 
			this.Output20mAAtRateLabel.AutoSize = true;
			this.Output20mAAtRateLabel.Location = new System.Drawing.Point(29, 183);
			this.Output20mAAtRateLabel.Name = "Output20mAAtRateLabel";
			this.Output20mAAtRateLabel.Size = new System.Drawing.Size(81, 13);
			this.Output20mAAtRateLabel.TabIndex = 36;
			this.Output20mAAtRateLabel.Text = "Output at 20mA";
			// 
			// Settings_Output
			// 
			this.AcceptButton = this.btnSave;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(261, 242);
			this.ControlBox = false;
			this.Controls.Add(this.Output20mAAtRate);
			this.Controls.Add(this.Output20mAAtRateLabel);
			this.Controls.Add(this.Output4mAAtRate);
			this.Controls.Add(this.Output4mAAtRateLabel);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "Settings_Output";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Output Settings";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.SetPoint4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.SetPoint3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.SetPoint2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.SetPoint1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Output4mAAtRate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Output20mAAtRate)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
