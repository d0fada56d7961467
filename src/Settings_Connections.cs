using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Net;
using System.Text;

namespace DorlaTra
{
    public partial class Settings_Connections : BaseForm
    {
    #region Form Code
        public Settings_Connections()
        {
            //
            // The InitializeComponent() call is required to set controls for the designer of the form.
            //
            InitializeComponent();

            //
            // Adds a FormClosedEventHandler that calls the base form OnBaseFormClosed method so
            // resources are released when the form has been closed.
            //
            FormClosed += new FormClosedEventHandler(this.OnBaseFormClosed);

            //
            // This method is called when the form visibility is changed to update form controls if
            // needed to match the current device setting values in case they were changed outside
            // of the form.
            //
            this.VisibleChanged += new EventHandler(this.OnBaseFormVisibleChanged);

            //
            // Register button event handlers
            //
            btnSave.Click += new EventHandler(this.btnSave_Click);
            btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            btnApply.Click += new System.EventHandler(this.btnApply_Click);
        }

        /// <summary>
        /// Refresh interval values in seconds and their matching display names. Two parallel lists
        /// are kept so the combo box shows one list while the other holds the value that is recorded.
        /// </summary>
        static double[] RefreshIntervalSeconds = new double[] { 3.0, 30.0, 60.0, 300.0,   //  3 Seconds, 30 Seconds,  1 Minute, 5 Minutes
                                                              600.0, 900.0, 1800.0, 3600.0, //  10 Minutes, 15 Minutes, 30 Minutes, 1 Hour
                                                              86400.0, 604800.0 };          // 1 Day, 1 Week
        static string[] RefreshIntervalNames = new string[] { "3 Seconds", "30 Seconds", "1 Minute", "5 Minutes",     //  3 Seconds, 30 Seconds,  1 Minute, 5 Minutes
                                                              "10 Minutes", "15 Minutes", "30 Minutes", "1 Hour",    //  10 Minutes, 15 Minutes, 30 Minutes, 1 Hour
                                                              "1 Day", "1 Week" };                                  //  1 Day, 1 Week


        //
        // These two methods overriden from the base class to allow the form settings to be loaded/saved by the base form class.
        //
        protected override void LoadFormData(TrackedDevice device)
        {
            //
            // Always do form initialization here in LoadFormData and not the form constructor since LoadFormData is not called
            // until the device connection has been made and most form data needs to be initialized after device connection.
            //

            //
            // Populate Refresh Interval List
            //
            this.lstRefreshInterval.Items.AddRange(RefreshIntervalNames);

            // The blank first entry makes each item's index equal its Modbus address (1 to 126).
            // Index 0 means no address is set.
            this.modBusAddressList.Items.Add("");

            for (int i = 1; i < 127; i++)
            {
                this.modBusAddressList.Items.Add(i.ToString());
            }

            this.txtDeviceName.Text = "Device 1";
            this.lstRefreshInterval.SelectedIndex = 0;

            this.Owner = MaskForm.Current;

            this.txtDeviceName.Text = device.DeviceName;

            //
            // Logging Refresh Rate
            //
            this.lstRefreshInterval.SelectedIndex = 0;
            //
            // Set the refresh interval list to the current value by searching the values to find the match of the interval
            //
            for (int i = 0; i < Settings_Connections.RefreshIntervalSeconds.Length; i++)
            {
                // Exact double match against the table. An interval not in the table leaves index
                // 0 selected, so a save then records 3 seconds.
                if (Settings_Connections.RefreshIntervalSeconds[i] == device.QueryIntervalSeconds)
                {
                    this.lstRefreshInterval.SelectedIndex = i;
                    break;
                }
            }
            // No port is selected unless COM mode applies below.
            this.lstCom.SelectedIndex = -1;

            if (device.IPAddress != null)
                this.priorIPAddress = device.IPAddress.ToString();
            else
                this.priorIPAddress = "0.0.0.0";
            this.txtIPAddress.Text = priorIPAddress;
            this.txtIPAddress.SelectionStart = 0;
            this.txtIPAddress.SelectionLength = 0;

            this.radCom.Enabled = true;
            this.radManual.Enabled = true;
            // Without a MAC address automatic discovery cannot be chosen, so only COM and manual
            // remain.
            if (device.MACAddressRaw == null)
            {
                this.macAddressToolTip.RemoveAll();
                this.radAuto.Enabled = false;
                // ComPort 1 to 12 maps to lstCom index ComPort - 1, matching the twelve designer
                // items. Any other value is shown as a network connection.
                if ((device.ComPort >= 1) && (device.ComPort <= 12))
                {
                    this.radCom.Checked = true;
                    this.lstCom.SelectedIndex = device.ComPort - 1;
                    this.radManual.Checked = false;
                }
                else
                {
                    this.radCom.Checked = false;
                    this.radManual.Checked = true;
                }
            }
            else
            {
                this.macAddressToolTip.SetToolTip(this.macAddress, device.MACAddress);
                this.radAuto.Enabled = true;
                if ((device.ComPort >= 1) && (device.ComPort <= 12))
                {
                    this.radCom.Checked = true;
                    this.lstCom.SelectedIndex = device.ComPort - 1;
                    this.radAuto.Checked = false;
                    this.radManual.Checked = false;
                }
                else
                {
                    this.radCom.Checked = false;
                    this.radAuto.Checked = device.DiscoveryEnabled;
                    this.radManual.Checked = !device.DiscoveryEnabled;
                }
            }

            this.modBusAddressList.SelectedIndex = 0;
            if (device.ModBusAddress > 0 && device.ModBusAddress < this.modBusAddressList.Items.Count)
                this.modBusAddressList.SelectedIndex = device.ModBusAddress;
        }

        /// <summary>
        /// Writes changed values back and sets rediscover when the COM port, manual address,
        /// enabled discovery or Modbus address changes.
        /// </summary>
        protected override void SaveFormData(TrackedDevice device)
        {
            //
            // Set device name if a name has been entered on the form.
            //
            if (!string.IsNullOrEmpty(this.txtDeviceName.Text))
                device.DeviceName = this.txtDeviceName.Text;

            //
            // Logging Rate Setting
            //
            double queryIntervalSeconds = RefreshIntervalSeconds[this.lstRefreshInterval.SelectedIndex];
            // The query cycle is reset only when the interval actually changes.
            if (device.QueryIntervalSeconds != queryIntervalSeconds)
            {
                device.QueryIntervalSeconds = queryIntervalSeconds;
                device.ResetQueryCycle();
            }

            bool rediscover = false;

            if (this.radCom.Checked)
            {
                device.IPAddress = null;
                // Choosing COM without picking a port means COM 1.
                if (this.lstCom.SelectedIndex == -1)
                    this.lstCom.SelectedIndex = 0;

                if ((this.lstCom.SelectedIndex >= 0) && (device.ComPort != this.lstCom.SelectedIndex + 1))
                {
                    device.ComPort = this.lstCom.SelectedIndex + 1;
                    rediscover = true;
                }
            }
            else
            {
                // ComPort 0 marks network mode. LoadFormData treats any value outside 1 to 12 the
                // same way. Leaving a COM port changes the connection, so it is rediscovered.
                if (device.ComPort != 0)
                    rediscover = true;
                device.ComPort = 0;

                if (this.radManual.Checked)
                {
                    // Parse throws FormatException on text that is not an address. The key and
                    // TextChanged handlers keep the text at the last value matching ipRegEx.
                    System.Net.IPAddress ip = System.Net.IPAddress.Parse(this.txtIPAddress.Text);
                    if ((device.IPAddress == null) || !ip.Equals(device.IPAddress))
                    {
                        device.IPAddress = System.Net.IPAddress.Parse(this.txtIPAddress.Text);
                        rediscover = true;
                    }
                }
                // Only turning discovery on forces a rediscover. In manual mode radAuto is
                // unchecked, so this turns discovery off.
                if (device.DiscoveryEnabled != this.radAuto.Checked)
                {
                    device.DiscoveryEnabled = this.radAuto.Checked;
                    if (device.DiscoveryEnabled)
                        rediscover = true;
                }
            }

            // The selected index is the address itself, 0 for the blank entry. An address outside
            // 1 to 126 was shown as blank, so any save then writes 0.
            if (device.ModBusAddress != this.modBusAddressList.SelectedIndex)
            {
                device.ModBusAddress = this.modBusAddressList.SelectedIndex;
                rediscover = true;
            }

            // Sent on every save, even when nothing changed. Rediscover runs afterwards, only when
            // the connection or Modbus address changed.
            DeviceManager.NotifyDeviceUpdated(device.DeviceGuid);

            if (rediscover)
                device.Rediscover();
        }
    #endregion

    #region IP Address Code
        private string priorIPAddress = "0.0.0.0";
        private readonly Regex ipRegEx = new Regex(@"\b(?<seg1>25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(?<seg2>25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(?<seg3>25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(?<seg4>25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\b", RegexOptions.Compiled);

        private void txtIPAddress_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Handled is set first so the TextBox inserts nothing itself. Only the final branch
            // hands a key back. A null e is treated like '.'.
            if (e != null)
                e.Handled = true; // only manual processing of key perssed is done in this method
            
            //
            // Look at the key values allowed and force the text to correct value. When the
            // '.' key is selected then advance the cursor to the next segment if any.
            //
            if ((e == null) || (e.KeyChar == '.'))
            {
                int currentSegmentEndIdx = txtIPAddress.Text.IndexOf('.', txtIPAddress.SelectionStart);
                if (currentSegmentEndIdx >= 0)
                {
                    int nextSegmentEndIdx = txtIPAddress.Text.IndexOf('.', currentSegmentEndIdx + 1);
                    if (nextSegmentEndIdx > currentSegmentEndIdx)
                    {
                        txtIPAddress.SelectionStart = currentSegmentEndIdx + 1;
                        txtIPAddress.SelectionLength = nextSegmentEndIdx - currentSegmentEndIdx - 1;
                    }
                    else
                    {
                        txtIPAddress.SelectionStart = currentSegmentEndIdx + 1;
                        txtIPAddress.SelectionLength = txtIPAddress.Text.Length - currentSegmentEndIdx - 1;
                    }
                }
            }
            //
            // If backspace key 
            //
            else if (e.KeyChar == 8)
            {
                // Backspace without a selection. When the previous character is '.', the digit
                // before it is included. Example: "10.5" with the caret at 3 selects "0." and the
                // '.' survives the deletion.
                if ((txtIPAddress.SelectionStart > 0) && (txtIPAddress.SelectionLength == 0))
                {
                    if ((txtIPAddress.SelectionStart > 1) && string.Compare(txtIPAddress.Text.Substring(txtIPAddress.SelectionStart - 1, 1), ".").Equals(0))
                    {
                        txtIPAddress.SelectionStart = txtIPAddress.SelectionStart - 2;
                        txtIPAddress.SelectionLength = 2;
                    }
                    else
                    {
                        txtIPAddress.SelectionStart = txtIPAddress.SelectionStart - 1;
                        txtIPAddress.SelectionLength = 1;
                    }
                    this.backspaceOverIPSelection('\0');
                }
                else
                {
                    this.backspaceOverIPSelection('\0');
                    this.selectCurrentIPSegment();
                }
            }
            //
            // If digit entered try to insert it replacing .'s where needed
            //
            else if (char.IsDigit(e.KeyChar))
            {
                int curSelStart = txtIPAddress.SelectionStart;
                if (txtIPAddress.SelectionLength > 0)
                {
                    this.backspaceOverIPSelection(e.KeyChar);
                    txtIPAddress.SelectionStart = curSelStart + 1;
                }
                else
                {
                    string newValue = txtIPAddress.Text;
                    newValue = (txtIPAddress.SelectionStart > 0 ? newValue.Substring(0, txtIPAddress.SelectionStart) : "") +
                               e.KeyChar +
                               (newValue.Length > txtIPAddress.SelectionStart ? newValue.Substring(txtIPAddress.SelectionStart) : "");

                    Match ma = ipRegEx.Match(newValue);
                    if (ma.Success)
                    {
                        txtIPAddress.Text = newValue;
                        txtIPAddress.SelectionStart = curSelStart + 1;
                    }
                }
                txtIPAddress.SelectionLength = 0;
            }
            //
            // If any of the following reject key press
            //
            else if (char.IsLetter(e.KeyChar) ||
                     char.IsSymbol(e.KeyChar) ||
                      char.IsWhiteSpace(e.KeyChar) ||
                      char.IsSeparator(e.KeyChar) ||
                     char.IsPunctuation(e.KeyChar))
            {
                return;
            }
            //
            // Let any other key be processed normally
            //
            else
            {
                // Control characters such as Ctrl+V reach the TextBox. Pasted text is then checked
                // in TextChanged.
                e.Handled = false;
            }
        }

        private bool supressIPValidation = false;

        /// <summary>
        /// Deletes the selected characters from the end backwards, one per pass, never deleting a
        /// '.'. A non-null overwriteChar is written on the last pass, which is the first selected
        /// character. A result is kept only if it still matches ipRegEx.
        /// </summary>
        private void backspaceOverIPSelection(char overwriteChar)
        {
            // While set, TextChanged neither reverts nor moves the selection, so the partial edits
            // below are not undone mid-way.
            this.supressIPValidation = true;
            try
            {
                // Cached because setting Text resets the selection, and the loop needs the
                // original end. Example: start 3, length 2 gives passes at indexes 5 and 4.
                int delNumChars = txtIPAddress.SelectionLength;
                // keep a cached copy since selection length will contiually change
                int selEndIdx = txtIPAddress.SelectionStart + delNumChars;
                txtIPAddress.SelectionLength = 0;
                for (int i = 0; i < delNumChars; i++)
                {
                    int selIdx = selEndIdx - i;
                    if ((selIdx > 0) && (string.Compare(txtIPAddress.Text.Substring(selIdx - 1, 1), ".") != 0))
                    {
                        StringBuilder ip = new StringBuilder(this.txtIPAddress.Text);
                        //
                        // If delete of just a character of a full segment without '.'(s)
                        // then turn the segment to zero
                        //
                        if ((selIdx == 1 && string.Compare(txtIPAddress.Text.Substring(selIdx, 1), ".") == 0) ||
                            ((selIdx > 1) &&
                             string.Compare(txtIPAddress.Text.Substring(selIdx - 2, 1), ".") == 0 &&
                             (((selIdx == txtIPAddress.Text.Length) || (string.Compare(txtIPAddress.Text.Substring(selIdx, 1), ".") == 0)))))
                        {
                            //
                            // overwrite the char with input if given
                            //
                            if ((i == (delNumChars - 1)) && !'\0'.Equals(overwriteChar))
                                ip[selIdx - 1] = overwriteChar;
                            else
                                ip[selIdx - 1] = '0';
                            Match ma = this.ipRegEx.Match(ip.ToString());
                            if (ma.Success)
                                txtIPAddress.Text = ip.ToString();
                            txtIPAddress.SelectionStart = selIdx - 1;
                        }
                        //
                        // If partial segment update segment to not include '.'
                        //
                        else if (selIdx > 0)
                        {
                            //
                            // overwrite the char with input if given
                            //
                            if ((i == (delNumChars - 1)) && !'\0'.Equals(overwriteChar))
                                ip[selIdx - 1] = overwriteChar;
                            else
                                ip.Remove(selIdx - 1, 1);

                            Match ma = this.ipRegEx.Match(ip.ToString());
                            if (ma.Success)
                                txtIPAddress.Text = ip.ToString();
                            txtIPAddress.SelectionStart = selIdx - 1;
                        }
                    }
                }
            }
            finally
            {
                this.supressIPValidation = false;
            }
        }

        private void txtIPAddress_TextChanged(object sender, EventArgs e)
        {
            if (!this.supressIPValidation)
            {
                Match ma = this.ipRegEx.Match(txtIPAddress.Text);
                //
                // Correct pasted IP Addresses or other invalid text reverting to last known good value
                //
                if (ma.Success)
                {
                    this.priorIPAddress = txtIPAddress.Text;

                    int curSelectionIdx = txtIPAddress.SelectionStart;
                    // When the caret is inside or at the end of a three-digit segment, the next
                    // segment is selected, so typing continues there.
                    if (ma.Groups["seg1"].Index <= curSelectionIdx &&
                        ma.Groups["seg1"].Index + ma.Groups["seg1"].Length >= curSelectionIdx &&
                        ma.Groups["seg1"].Length >= 3) 
                    {
                        txtIPAddress.SelectionStart = ma.Groups["seg2"].Index;
                        txtIPAddress.SelectionLength = ma.Groups["seg2"].Length;
                    }
                    else if (ma.Groups["seg2"].Index <= curSelectionIdx &&
                             ma.Groups["seg2"].Index + ma.Groups["seg2"].Length >= curSelectionIdx &&
                             ma.Groups["seg2"].Length >= 3)
                    {
                        txtIPAddress.SelectionStart = ma.Groups["seg3"].Index;
                        txtIPAddress.SelectionLength = ma.Groups["seg3"].Length;
                    }
                    else if (ma.Groups["seg3"].Index <= curSelectionIdx &&
                             ma.Groups["seg3"].Index + ma.Groups["seg3"].Length >= curSelectionIdx &&
                             ma.Groups["seg3"].Length >= 3)
                    {
                        txtIPAddress.SelectionStart = ma.Groups["seg4"].Index;
                        txtIPAddress.SelectionLength = ma.Groups["seg4"].Length;
                    }
                }
                else
                {
                    // Setting Text raises TextChanged again; the prior value matches and is stored
                    // again.
                    this.txtIPAddress.Text = this.priorIPAddress;
                }
            }
        }

        /// <summary>
        /// Entering the box always selects the first segment.
        /// </summary>
        private void txtIPAddress_Enter(object sender, EventArgs e)
        {
            txtIPAddress.SelectionStart = 0;
            this.selectCurrentIPSegment();
        }

        private void selectCurrentIPSegment()
        {
            Match ma = this.ipRegEx.Match(txtIPAddress.Text);
            if (ma.Success)
            {
                int curSelectionIdx = txtIPAddress.SelectionStart;
                // Ranges include the end index, so a caret just before a '.' picks the segment on
                // its left.
                if (ma.Groups["seg1"].Index <= curSelectionIdx && ma.Groups["seg1"].Index + ma.Groups["seg1"].Length >= curSelectionIdx)
                {
                    txtIPAddress.SelectionStart = ma.Groups["seg1"].Index;
                    txtIPAddress.SelectionLength = ma.Groups["seg1"].Length;
                }
                else if (ma.Groups["seg2"].Index <= curSelectionIdx && ma.Groups["seg2"].Index + ma.Groups["seg2"].Length >= curSelectionIdx)
                {
                    txtIPAddress.SelectionStart = ma.Groups["seg2"].Index;
                    txtIPAddress.SelectionLength = ma.Groups["seg2"].Length;
                }
                else if (ma.Groups["seg3"].Index <= curSelectionIdx && ma.Groups["seg3"].Index + ma.Groups["seg3"].Length >= curSelectionIdx)
                {
                    txtIPAddress.SelectionStart = ma.Groups["seg3"].Index;
                    txtIPAddress.SelectionLength = ma.Groups["seg3"].Length;
                }
                else if (ma.Groups["seg4"].Index <= curSelectionIdx && ma.Groups["seg4"].Index + ma.Groups["seg4"].Length >= curSelectionIdx)
                {
                    txtIPAddress.SelectionStart = ma.Groups["seg4"].Index;
                    txtIPAddress.SelectionLength = ma.Groups["seg4"].Length;
                }
            }
        }
    #endregion

    #region Common Radio Button and Dispose Event Handlers
        /// <summary>
        /// CheckedChanged fires on both the unchecked and the checked button. Each handler
        /// therefore recomputes both enables from all three buttons.
        /// </summary>
        private void radAuto_CheckedChanged(object sender, EventArgs e)
        {
            this.lstCom.Enabled = this.radCom.Checked;
            this.txtIPAddress.Enabled = this.radManual.Checked;
        }

        private void radManual_CheckedChanged(object sender, EventArgs e)
        {
            this.lstCom.Enabled = this.radCom.Checked;
            this.txtIPAddress.Enabled = this.radManual.Checked;
        }

        private void radCom_CheckedChanged(object sender, EventArgs e)
        {
            this.lstCom.Enabled = this.radCom.Checked;
            this.txtIPAddress.Enabled = this.radManual.Checked;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    #endregion
    }
}
