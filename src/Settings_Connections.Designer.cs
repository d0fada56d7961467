using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DorlaTra
{
    public partial class Settings_Connections
    {
        private System.Windows.Forms.GroupBox grpNetSettings;
        private System.Windows.Forms.ComboBox lstCom;
        private System.Windows.Forms.RadioButton radCom;
        private System.Windows.Forms.TextBox txtIPAddress;
        private System.Windows.Forms.RadioButton radAuto;
        private System.Windows.Forms.RadioButton radManual;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ComboBox lstRefreshInterval;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblDeviceName;
        private System.Windows.Forms.TextBox txtDeviceName;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Label macAddress;
        private System.Windows.Forms.ToolTip macAddressToolTip;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox modBusAddressList;
        private System.ComponentModel.IContainer components = null;

        #region InitializeComponent
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grpNetSettings = new System.Windows.Forms.GroupBox();
            this.lstCom = new System.Windows.Forms.ComboBox();
            this.radCom = new System.Windows.Forms.RadioButton();
            this.txtIPAddress = new System.Windows.Forms.TextBox();
            this.radAuto = new System.Windows.Forms.RadioButton();
            this.radManual = new System.Windows.Forms.RadioButton();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lstRefreshInterval = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblDeviceName = new System.Windows.Forms.Label();
            this.txtDeviceName = new System.Windows.Forms.TextBox();
            this.btnApply = new System.Windows.Forms.Button();
            this.macAddress = new System.Windows.Forms.Label();
            this.macAddressToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.label7 = new System.Windows.Forms.Label();
            this.modBusAddressList = new System.Windows.Forms.ComboBox();
            this.grpNetSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpNetSettings
            // 
            this.grpNetSettings.Controls.Add(this.lstCom);
            this.grpNetSettings.Controls.Add(this.radCom);
            this.grpNetSettings.Controls.Add(this.txtIPAddress);
            this.grpNetSettings.Controls.Add(this.radAuto);
            this.grpNetSettings.Controls.Add(this.radManual);
            this.grpNetSettings.Location = new System.Drawing.Point(12, 87);
            this.grpNetSettings.Name = "grpNetSettings";
            this.grpNetSettings.Size = new System.Drawing.Size(257, 104);
            this.grpNetSettings.TabIndex = 25;
            this.grpNetSettings.TabStop = false;
            this.grpNetSettings.Text = "Device Connection";
            // 
            // lstCom
            // 
            this.lstCom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstCom.FormattingEnabled = true;
            this.lstCom.Items.AddRange(new object[] {
            "COM 1",
            "COM 2",
            "COM 3",
            "COM 4",
            "COM 5",
            "COM 6",
            "COM 7",
            "COM 8",
            "COM 9",
            "COM 10",
            "COM 11",
            "COM 12"});
            this.lstCom.Location = new System.Drawing.Point(107, 23);
            this.lstCom.Name = "lstCom";
            this.lstCom.Size = new System.Drawing.Size(94, 21);
            this.lstCom.TabIndex = 4;
            // 
            // radCom
            // 
            this.radCom.AutoSize = true;
            this.radCom.Location = new System.Drawing.Point(9, 24);
            this.radCom.Name = "radCom";
            this.radCom.Size = new System.Drawing.Size(71, 17);
            this.radCom.TabIndex = 3;
            this.radCom.TabStop = true;
            this.radCom.Text = "COM Port";
            this.radCom.UseVisualStyleBackColor = true;
            this.radCom.CheckedChanged += new System.EventHandler(this.radCom_CheckedChanged);
            // 
            // txtIPAddress
            // 
            this.txtIPAddress.Location = new System.Drawing.Point(107, 70);
            this.txtIPAddress.Name = "txtIPAddress";
            this.txtIPAddress.Size = new System.Drawing.Size(94, 20);
            this.txtIPAddress.TabIndex = 7;
            this.txtIPAddress.Text = "0.0.0.0";
            this.txtIPAddress.TextChanged += new System.EventHandler(this.txtIPAddress_TextChanged);
            this.txtIPAddress.Enter += new System.EventHandler(this.txtIPAddress_Enter);
            this.txtIPAddress.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtIPAddress_KeyPress);
            // 
            // radAuto
            // 
            this.radAuto.AutoSize = true;
            this.radAuto.Location = new System.Drawing.Point(9, 47);
            this.radAuto.Name = "radAuto";
            this.radAuto.Size = new System.Drawing.Size(161, 17);
            this.radAuto.TabIndex = 5;
            this.radAuto.TabStop = true;
            this.radAuto.Text = "TCP/IP Automatic Discovery";
            this.radAuto.UseVisualStyleBackColor = true;
            this.radAuto.CheckedChanged += new System.EventHandler(this.radAuto_CheckedChanged);
            // 
            // radManual
            // 
            this.radManual.AutoSize = true;
            this.radManual.Location = new System.Drawing.Point(9, 70);
            this.radManual.Name = "radManual";
            this.radManual.Size = new System.Drawing.Size(99, 17);
            this.radManual.TabIndex = 6;
            this.radManual.TabStop = true;
            this.radManual.Text = "TCP/IP Manual";
            this.radManual.UseVisualStyleBackColor = true;
            this.radManual.CheckedChanged += new System.EventHandler(this.radManual_CheckedChanged);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(12, 246);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(87, 23);
            this.btnSave.TabIndex = 9;
            this.btnSave.Text = "Save Settings";
            this.btnSave.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(186, 246);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lstRefreshInterval
            // 
            this.lstRefreshInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstRefreshInterval.FormattingEnabled = true;
            this.lstRefreshInterval.Location = new System.Drawing.Point(145, 51);
            this.lstRefreshInterval.Name = "lstRefreshInterval";
            this.lstRefreshInterval.Size = new System.Drawing.Size(127, 21);
            this.lstRefreshInterval.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 54);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(130, 13);
            this.label1.TabIndex = 38;
            this.label1.Text = "DorlaTra Refresh Interval:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblDeviceName
            // 
            this.lblDeviceName.AutoSize = true;
            this.lblDeviceName.Location = new System.Drawing.Point(9, 19);
            this.lblDeviceName.Name = "lblDeviceName";
            this.lblDeviceName.Size = new System.Drawing.Size(120, 13);
            this.lblDeviceName.TabIndex = 36;
            this.lblDeviceName.Text = "DorlaTra Device Name:";
            this.lblDeviceName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtDeviceName
            // 
            this.txtDeviceName.Location = new System.Drawing.Point(145, 16);
            this.txtDeviceName.Name = "txtDeviceName";
            this.txtDeviceName.Size = new System.Drawing.Size(127, 20);
            this.txtDeviceName.TabIndex = 1;
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(105, 246);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 10;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            // 
            // macAddress
            // 
            this.macAddress.Location = new System.Drawing.Point(275, -1);
            this.macAddress.Name = "macAddress";
            this.macAddress.Size = new System.Drawing.Size(10, 10);
            this.macAddress.TabIndex = 46;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(9, 208);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(89, 13);
            this.label7.TabIndex = 23;
            this.label7.Text = "Modbus Address:";
            // 
            // modBusAddressList
            // 
            this.modBusAddressList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.modBusAddressList.FormattingEnabled = true;
            this.modBusAddressList.Location = new System.Drawing.Point(119, 205);
            this.modBusAddressList.Name = "modBusAddressList";
            this.modBusAddressList.Size = new System.Drawing.Size(94, 21);
            this.modBusAddressList.TabIndex = 8;
            // 
            // Settings_Connections
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(286, 281);
            this.ControlBox = false;
            this.Controls.Add(this.modBusAddressList);
            this.Controls.Add(this.macAddress);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.lstRefreshInterval);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblDeviceName);
            this.Controls.Add(this.txtDeviceName);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.grpNetSettings);
            this.Controls.Add(this.label7);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "Settings_Connections";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Device Connection";
            this.grpNetSettings.ResumeLayout(false);
            this.grpNetSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
