/*
 * Copies EmailConfiguration.Current into the controls when constructed, and on Save writes the
 * controls back into that copy and passes it to VerifyEmailSettings. On true the copy becomes
 * Current, whichever of the data log and report dialogs was set refreshes its email server status,
 * and the dialog closes; on false it stays open.
 */
using System;
using System.Windows.Forms;

namespace DorlaTra
{
	/// <summary>
	/// Edits the outgoing mail server settings. Save sends a test message first, and the settings
	/// replace the current ones only when that succeeds or the user keeps them unverified.
	/// </summary>
	public class Settings_EmailConfiguration : System.Windows.Forms.Form
	{
		/// <summary>
		/// The dialog that opened this one, if any; its email box is refreshed after a save.
		/// </summary>
		public Settings_DataLog dataLogForm = null;
		/// <summary>
		/// Like dataLogForm: either, both or neither may be set, and each one that is set gets its
		/// email server status refreshed after a good save.
		/// </summary>
		public Settings_Report reportForm = null;

		private EmailConfiguration configuration = null;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox txtHost;
		private System.Windows.Forms.NumericUpDown numPort;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.TextBox txtFromAddress;
		private System.Windows.Forms.CheckBox chkUseSSL;
		private System.Windows.Forms.ComboBox lstThrottle;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;

		public Settings_EmailConfiguration()
		{
			InitializeComponent();

			btnSave.Click += new EventHandler(this.btnSave_Click);
			btnCancel.Click += new EventHandler(this.btnCancel_Click);

			// The dialog edits a copy, so the current settings stay in use until a save
			configuration = EmailConfiguration.Current.Clone();
			txtHost.Text = configuration.Host;
			// The box allows 1 to 65535, so a stored port outside that range makes the constructor
			// throw ArgumentOutOfRangeException; the same holds for a throttle value past the last
			// list entry.
			numPort.Value = configuration.Port;
			txtUserName.Text = configuration.UserName;
			txtPassword.Text = configuration.Password;
			txtFromAddress.Text = configuration.FromAddress;
			chkUseSSL.Checked = configuration.UseSSL;
			// The list holds the EmailThrottleEnum values in order
			lstThrottle.SelectedIndex = (int)configuration.ThrottleSetting;
		}

		public void btnSave_Click(object sender, EventArgs e)
		{
			// Only the host and sender address are trimmed; the user name and password go in
			// exactly as typed.
			configuration.Host = txtHost.Text.Trim();
			configuration.Port = (int)numPort.Value;
			configuration.UserName = txtUserName.Text;
			configuration.Password = txtPassword.Text;
			configuration.FromAddress = txtFromAddress.Text.Trim();
			configuration.UseSSL = chkUseSSL.Checked;
			configuration.ThrottleSetting = (EmailThrottleEnum)lstThrottle.SelectedIndex;

			// On false nothing else happens: Current is unchanged and the dialog stays open for
			// another try.
			if (configuration.VerifyEmailSettings(this))
			{
				EmailConfiguration.Current = configuration;
				if (dataLogForm != null)
					dataLogForm.UpdateEmailServerStatus();
				if (reportForm != null)
					reportForm.UpdateEmailServerStatus();
				this.Close();
			}
		}

		public void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		#region Designer Code

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.txtHost = new System.Windows.Forms.TextBox();
			this.numPort = new System.Windows.Forms.NumericUpDown();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.txtFromAddress = new System.Windows.Forms.TextBox();
			this.chkUseSSL = new System.Windows.Forms.CheckBox();
			this.lstThrottle = new System.Windows.Forms.ComboBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numPort)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Text = "Mail Server:";
			// 
			// txtHost
			// 
			this.txtHost.Location = new System.Drawing.Point(120, 12);
			this.txtHost.Name = "txtHost";
			this.txtHost.Size = new System.Drawing.Size(180, 20);
			this.txtHost.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 41);
			this.label2.Name = "label2";
			this.label2.Text = "Port:";
			// 
			// numPort
			// 
			this.numPort.Location = new System.Drawing.Point(120, 38);
			this.numPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.numPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numPort.Name = "numPort";
			this.numPort.Size = new System.Drawing.Size(80, 20);
			this.numPort.TabIndex = 1;
			this.numPort.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
			// 
			// chkUseSSL
			// 
			this.chkUseSSL.AutoSize = true;
			this.chkUseSSL.Location = new System.Drawing.Point(210, 39);
			this.chkUseSSL.Name = "chkUseSSL";
			this.chkUseSSL.TabIndex = 2;
			this.chkUseSSL.Text = "Use SSL";
			this.chkUseSSL.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 67);
			this.label3.Name = "label3";
			this.label3.Text = "User Name:";
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(120, 64);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(180, 20);
			this.txtUserName.TabIndex = 3;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 93);
			this.label4.Name = "label4";
			this.label4.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(120, 90);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.Size = new System.Drawing.Size(180, 20);
			this.txtPassword.TabIndex = 4;
			this.txtPassword.UseSystemPasswordChar = true;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(12, 119);
			this.label5.Name = "label5";
			this.label5.Text = "From Address:";
			// 
			// txtFromAddress
			// 
			this.txtFromAddress.Location = new System.Drawing.Point(120, 116);
			this.txtFromAddress.Name = "txtFromAddress";
			this.txtFromAddress.Size = new System.Drawing.Size(180, 20);
			this.txtFromAddress.TabIndex = 5;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(12, 145);
			this.label6.Name = "label6";
			this.label6.Text = "Send Alarm Emails:";
			// 
			// lstThrottle
			// 
			this.lstThrottle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lstThrottle.Items.AddRange(new object[] {
            "Every Time",
            "At Most One Per Hour",
            "At Most One Per Day"});
			this.lstThrottle.Location = new System.Drawing.Point(120, 142);
			this.lstThrottle.Name = "lstThrottle";
			this.lstThrottle.Size = new System.Drawing.Size(180, 21);
			this.lstThrottle.TabIndex = 6;
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(132, 178);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(87, 23);
			this.btnSave.TabIndex = 7;
			this.btnSave.Text = "Save Settings";
			this.btnSave.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(225, 178);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// Settings_EmailConfiguration
			// 
			this.AcceptButton = this.btnSave;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(314, 213);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtHost);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.numPort);
			this.Controls.Add(this.chkUseSSL);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtUserName);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.txtFromAddress);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.lstThrottle);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "Settings_EmailConfiguration";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Email Settings";
			((System.ComponentModel.ISupportInitialize)(this.numPort)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
