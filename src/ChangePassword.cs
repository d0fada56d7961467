/*
 * Reads a device's password into a numeric box and writes the edited value back to that device.
 * LoadForm must run before the dialog is shown, because btnSave_Click uses the device that
 * LoadForm stores.
 */
using System;
using System.Windows.Forms;

namespace DorlaTra
{
	/// <summary>
	/// Shows a device's password and writes a new one to it.
	/// </summary>
	public class ChangePassword : System.Windows.Forms.Form
	{
		private TrackedDevice curDevice = null;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown password;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;

		public ChangePassword()
		{
			InitializeComponent();

			btnSave.Click += new EventHandler(this.btnSave_Click);
			btnCancel.Click += new EventHandler(this.btnCancel_Click);
		}

		public void LoadForm(TrackedDevice device)
		{
			curDevice = device;
			password.Value = device.GetPassword();
		}

		public void btnSave_Click(object sender, EventArgs e)
		{
			// The box runs from 0 to 32767, so the cast to int cannot overflow. If the device
			// refuses the value, the dialog stays open so the user can try again.
			if (curDevice.SavePassword((int)password.Value))
				this.Close();
			else
				MessageBox.Show("Unable to save the password.");
		}

		public void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		#region Designer Code

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.password = new System.Windows.Forms.NumericUpDown();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.password)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 16);
			this.label1.Name = "label1";
			this.label1.Text = "Password:";
			// 
			// password
			// 
			this.password.Location = new System.Drawing.Point(90, 14);
			this.password.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.password.Name = "password";
			this.password.Size = new System.Drawing.Size(100, 20);
			this.password.TabIndex = 0;
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(22, 48);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(87, 23);
			this.btnSave.TabIndex = 1;
			this.btnSave.Text = "Save";
			this.btnSave.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(115, 48);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// ChangePassword
			// 
			this.AcceptButton = this.btnSave;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(212, 83);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.password);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "ChangePassword";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Change Password";
			((System.ComponentModel.ISupportInitialize)(this.password)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
