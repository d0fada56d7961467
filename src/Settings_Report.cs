/*
 * Edits one ReportConfiguration in a modal Windows Forms dialog. The edited values are the email
 * subject and recipients, send time and weekdays, how many past hours of data to include, the
 * report type, per-device summary options and the smart oil activity fields. LoadFormData copies
 * the report into the controls and keeps cloned device entries in deviceInfoList, which the device
 * list box shows as a sorted copy. The option checkboxes summarise the selected devices, and
 * clicking one writes back to them. Save and Apply run ValidateForm first. SaveFormData then
 * writes every control back under a lock on the report and either registers the report with
 * ReportManager or announces that it changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DorlaTra
{
    public class Settings_Report : BaseForm
    {
        /// <summary>
        /// Set by UpdateEmailServerStatus. When EmailConfiguration.Current is null this holds a new
        /// EmailConfiguration, so reading Host never dereferences null.
        /// </summary>
        EmailConfiguration CurrentConfiguration = null;
        /// <summary>
        /// The report passed to LoadFormData, which is the one being edited.
        /// </summary>
        public ReportConfiguration currentReport = null;
        /// <summary>
        /// Working copy of the report's device entries. LoadFormData fills it with clones, the
        /// remove button and OnCheckClick change it, and it is public; SelectDevices receives this
        /// form as reportForm. The report only sees it when SaveFormData clones it across.
        /// </summary>
        public List<ReportDeviceInfo> deviceInfoList = new List<ReportDeviceInfo>();
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Parallel to ReportDataNames: combo index x stands for ReportDataHours[x] hours, and both
        /// arrays hold 21 entries. For example, index 11 is "1 Day" = 24 and index 17 is "1 Week" =
        /// 168. Keep the two arrays aligned when editing either one.
        /// </summary>
        private static int[] ReportDataHours = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 12, 16, 20, 24, 48, 72, 96, 120, 144,
                                        168, 336, 504, 672 };
        private static string[] ReportDataNames = new string[] { "1 Hour", "2 Hours", "3 Hours", "4 Hours", "5 Hours", "6 Hours",
                                        "7 Hours", "8 Hours", "12 Hours", "16 Hours", "20 Hours", "1 Day", "2 Days",
                                        "3 Days", "4 Days", "5 Days", "6 Days", "1 Week", "2 Weeks", "3 Weeks", "4 Weeks" };
        private Button btnApply;
        private Button btnSave;
        private Button btnCancel;
        private TextBox emailRecipientsBox;
        private Label label10;
        private Label label9;
        private TextBox emailSubjectBox;
        private GroupBox emailConfiguredBox;
        private LinkLabel editConfigurationLink;
        private Label configurationVerifiedLabel;
        private Label label8;
        private Label configuredEmailServerName;
        private Label label7;
        private ComboBox lstSendTime;
        private Label label1;
        private Label label2;
        private CheckBox chkSun;
        private CheckBox chkMon;
        private CheckBox chkTue;
        private CheckBox chkWed;
        private CheckBox chkThu;
        private CheckBox chkFri;
        private CheckBox chkSat;
        private GroupBox emailNotConfiguredBox;
        private LinkLabel configureEmailNotifications;
        private Label noEmailConfigLabel;
        private Label label4;
        private ComboBox lstPastHoursIncluded;
        private Label label5;
        private ComboBox lstReportType;
        private Panel pnlSummary;
        private Button btnRemoveDevice;
        private Button btnAddDevice;
        private Label label3;
        private ListBox lstDevices;
        private CheckBox chkTotalDecrease;
        private CheckBox chkTotalIncrease;
        private CheckBox chkMaxDecrease;
        private CheckBox chkMaxIncrease;
        private CheckBox chkMax;
        private CheckBox chkMin;
        private CheckBox chkChart;
        private Panel pnlSmartOil;
        private Label label12;
        private TextBox reportingTo;
        private Label label11;
        private TextBox customerName;
        private Label label6;
        private TextBox extendedTitle;
        private NumericUpDown numberFryers;
        private Label samplePeriodLbl;
        private Label label16;
        private Label label15;
        private Label label14;
        private Label label13;
        private TextBox storeAddress;
        private ComboBox lstUsedOilDevice;
        private ComboBox lstFreshOilDevice;
        private ComboBox lstFilterDevice;

        public Settings_Report()
        {
            // Must run first, because every line below uses controls it creates. It also wires
            // lstReportType's SelectedIndexChanged before the items are added.
            InitializeComponent();
            FormClosed += new FormClosedEventHandler(OnBaseFormClosed);
            this.VisibleChanged += new EventHandler(OnBaseFormVisibleChanged);
            btnSave.Click += new EventHandler(validated_btnSave_Click);
            btnCancel.Click += new EventHandler(btnCancel_Click);
            btnApply.Click += new EventHandler(validated_btnApply_Click);
            // Items are added in ReportTypeEnum order. Summary sits at index 0, and selecting it
            // raises SelectedIndexChanged, so the summary panel shows before any report loads. The
            // smart oil item is appended only when the setting allows it.
            lstReportType.Items.Clear();
            lstReportType.Items.Add("Summary Report");
            lstReportType.SelectedIndex = 0;
            if (Properties.Settings.Default.EnableSmartOilReport)
                lstReportType.Items.Add("Smart Oil Activity Report");
            lstFilterDevice.Items.Clear();
            lstFreshOilDevice.Items.Clear();
            lstUsedOilDevice.Items.Clear();
            // All three smart oil combos hold the same TrackedDevice objects. LoadFormData finds a
            // saved device by comparing DeviceGuid, and SaveFormData reads DeviceGuid back from
            // the selected object.
            foreach (Guid g in DeviceManager.GetDeviceList())
            {
                TrackedDevice device = DeviceManager.GetDevice(g);
                lstFilterDevice.Items.Add(device);
                lstFreshOilDevice.Items.Add(device);
                lstUsedOilDevice.Items.Add(device);
            }
            // Picks which of the two overlapping email group boxes is visible, using the current
            // email configuration.
            UpdateEmailServerStatus();
        }

        /// <summary>
        /// The only check is that the email subject is not empty. Whitespace-only text fails
        /// because of the Trim. Recipients, send time and weekdays are not checked here.
        /// </summary>
        private bool ValidateForm()
        {
            if (string.IsNullOrEmpty(emailSubjectBox.Text.Trim()))
            {
                MessageBox.Show("The email subject is required.", "Validation Error");
                return (false);
            }
            else return (true);
        }

        /// <summary>
        /// The constructor wires Save and Apply to these wrappers rather than to the base handlers.
        /// An empty subject therefore stops both before any saving begins.
        /// </summary>
        public void validated_btnSave_Click(object sender, EventArgs e)
        {
            if (ValidateForm()) btnSave_Click(sender, e);
        }

        public void validated_btnApply_Click(object sender, EventArgs e)
        {
            if (ValidateForm()) btnApply_Click(sender, e);

        }

        /// <summary>
        /// Fills the controls from the report and keeps it in currentReport. Recipients are joined
        /// with commas. The Trim length test means no comma precedes the first entry, so [a, b]
        /// becomes "a,b", which SaveFormData splits back apart.
        /// </summary>
        protected override void LoadFormData(ReportConfiguration report)
        {
            currentReport = report;
            emailSubjectBox.Text = report.EmailSubject;
            emailRecipientsBox.Text = "";
            foreach (string s in report.RecipientList)
            {
                if (emailRecipientsBox.Text.Trim().Length > 0) emailRecipientsBox.AppendText(",");
                emailRecipientsBox.AppendText(s);
            }
            // Keeps only entries whose device DeviceManager still knows. Entries are cloned, so
            // checkbox edits touch the report only when SaveFormData copies them over.
            foreach (ReportDeviceInfo di in report.DeviceInfoList)
            {
                if (DeviceManager.GetDevice(di.DeviceGuid) != null)
                    deviceInfoList.Add(di.Clone());
            }
            // Rebuilds the send times from today's midnight in 30 minute steps, giving 48 entries
            // from 0:00 to 23:30. The current culture formats them, so they match
            // ReportTime.ToShortTimeString below and the DateTime.Parse in SaveFormData.
            // DateTime.MinValue means no time was ever saved, so the first entry (midnight) is
            // selected.
            lstSendTime.Items.Clear();
            DateTime d = DateTime.Today;
            for (int x = 0; x < 48; x++)
            {
                lstSendTime.Items.Add(d.ToShortTimeString());
                d = d.AddMinutes(30);
            }
            if (!DateTime.MinValue.Equals(report.ReportTime)) lstSendTime.Text = report.ReportTime.ToShortTimeString();
            else lstSendTime.SelectedIndex = 0;
            chkSun.Checked = report.EnableSunday;
            chkMon.Checked = report.EnableMonday;
            chkTue.Checked = report.EnableTuesday;
            chkWed.Checked = report.EnableWednesday;
            chkThu.Checked = report.EnableThursday;
            chkFri.Checked = report.EnableFriday;
            chkSat.Checked = report.EnableSaturday;
            // The default selection is index 11 (24 hours, "1 Day"). It changes only when
            // PastHoursIncluded equals a table value exactly. For example, 168 selects index 17,
            // while 10 keeps "1 Day".
            lstPastHoursIncluded.Items.AddRange(ReportDataNames);
            lstPastHoursIncluded.SelectedIndex = 11;
            for (int x = 0; x < ReportDataHours.Length; x++)
            {
                if (ReportDataHours[x] == report.PastHoursIncluded)
                {
                    lstPastHoursIncluded.SelectedIndex = x;
                    break;
                }
            }
            // With null, DisplayDevices keeps the list box's current selection. ClearSelected then
            // leaves nothing selected, so the option checkboxes end up cleared and disabled.
            DisplayDevices(null);
            lstDevices.ClearSelected();
            // The item order in lstReportType must match the ReportTypeEnum values. Index 1 exists
            // only when EnableSmartOilReport added the second item in the constructor; without it
            // the report shows as a summary report.
            if ((int)report.ReportType < lstReportType.Items.Count)
                lstReportType.SelectedIndex = (int)report.ReportType;
            extendedTitle.Text = report.ExtendedTitle;
            customerName.Text = report.CustomerName;
            reportingTo.Text = report.ReportingTo;
            // NumericUpDown accepts only values between Minimum (0 by default) and Maximum (1000
            // here). A stored count outside that range makes this assignment throw.
            numberFryers.Value = report.NumberOfFryers;
            storeAddress.Text = report.StoreAddress;
            // Index -1 means no device. A Guid.Empty in the report, or a device no longer listed,
            // leaves the combo empty, and SaveFormData then stores Guid.Empty. The fresh oil and
            // used oil combos below follow the same pattern.
            lstFilterDevice.SelectedIndex = -1;
            if (!Guid.Empty.Equals(report.FilterDeviceGuid))
            {
                for (int x = 0; x < lstFilterDevice.Items.Count; x++)
                {
                    TrackedDevice td = (TrackedDevice)lstFilterDevice.Items[x];
                    if (td.DeviceGuid.Equals(report.FilterDeviceGuid))
                    {
                        lstFilterDevice.SelectedIndex = x;
                        break;
                    }
                }
            }
            lstFreshOilDevice.SelectedIndex = -1;
            if (!Guid.Empty.Equals(report.FreshOilDeviceGuid))
            {
                for (int x = 0; x < lstFreshOilDevice.Items.Count; x++)
                {
                    TrackedDevice td = (TrackedDevice)lstFreshOilDevice.Items[x];
                    if (td.DeviceGuid.Equals(report.FreshOilDeviceGuid))
                    {
                        lstFreshOilDevice.SelectedIndex = x;
                        break;
                    }
                }
            }
            lstUsedOilDevice.SelectedIndex = -1;
            if (!Guid.Empty.Equals(report.UsedOilDeviceGuid))
            {
                for (int x = 0; x < lstUsedOilDevice.Items.Count; x++)
                {
                    TrackedDevice td = (TrackedDevice)lstUsedOilDevice.Items[x];
                    if (td.DeviceGuid.Equals(report.UsedOilDeviceGuid))
                    {
                        lstUsedOilDevice.SelectedIndex = x;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Everything is copied while holding the report's monitor, so code that locks the same
        /// object never sees a half-written report. Registration or notification happens after the
        /// lock is released.
        /// </summary>
        protected override void SaveFormData(ReportConfiguration report)
        {
            lock (report)
            {
                report.EmailSubject = emailSubjectBox.Text;
                // Recipients may be separated by commas, spaces or semicolons. Empty pieces are
                // dropped, and exact duplicates are removed by the case-sensitive Contains check.
                // For example, "a, b;;a" becomes [a, b].
                string[] recipients = emailRecipientsBox.Text.Split(new string[] { ",", " ", ";" },
                                                                        StringSplitOptions.RemoveEmptyEntries);
                report.RecipientList = new List<string>();
                foreach (string s in recipients)
                {
                    if (!report.RecipientList.Contains(s)) report.RecipientList.Add(s);
                }
                // The date part is today's date and the time comes from the selected entry. When
                // nothing is selected, the previous ReportTime is left unchanged.
                if (!string.IsNullOrEmpty(lstSendTime.Text))
                    report.ReportTime = DateTime.Parse(DateTime.Today.ToShortDateString() + " "
                                                        + lstSendTime.Text, System.Globalization.CultureInfo.CurrentCulture);
                report.EnableSunday = chkSun.Checked;
                report.EnableMonday = chkMon.Checked;
                report.EnableTuesday = chkTue.Checked;
                report.EnableWednesday = chkWed.Checked;
                report.EnableThursday = chkThu.Checked;
                report.EnableFriday = chkFri.Checked;
                report.EnableSaturday = chkSat.Checked;
                // The report receives copies, as the form loaded them, so edits after Apply change
                // the report only on another save.
                report.DeviceInfoList = new List<ReportDeviceInfo>();
                foreach (ReportDeviceInfo di in deviceInfoList)
                    report.DeviceInfoList.Add(di.Clone());
                // The combo index maps to hours through the parallel table. LoadFormData always
                // selects an entry, so the index is valid after a load.
                report.PastHoursIncluded = ReportDataHours[lstPastHoursIncluded.SelectedIndex];
                report.LastUpdateDate = DateTime.Now;
                // Relies on the report type combo's item order matching ReportTypeEnum, as set up
                // in the constructor.
                report.ReportType = (ReportTypeEnum)lstReportType.SelectedIndex;
                report.ExtendedTitle = extendedTitle.Text;
                report.CustomerName = customerName.Text;
                report.ReportingTo = reportingTo.Text;
                report.NumberOfFryers = (int)numberFryers.Value;
                report.StoreAddress = storeAddress.Text;
                // With no selection the report stores Guid.Empty, which LoadFormData reads back as
                // no device.
                if (lstFilterDevice.SelectedItem != null)
                    report.FilterDeviceGuid = ((TrackedDevice)lstFilterDevice.SelectedItem).DeviceGuid;
                else report.FilterDeviceGuid = Guid.Empty;
                if (lstFreshOilDevice.SelectedItem != null)
                    report.FreshOilDeviceGuid = ((TrackedDevice)lstFreshOilDevice.SelectedItem).DeviceGuid;
                else report.FreshOilDeviceGuid = Guid.Empty;
                if (lstUsedOilDevice.SelectedItem != null)
                    report.UsedOilDeviceGuid = ((TrackedDevice)lstUsedOilDevice.SelectedItem).DeviceGuid;
                else report.UsedOilDeviceGuid = Guid.Empty;
            }
            // An empty ReportGuid marks a new report: it gets a fresh guid and is added to
            // ReportManager. Because the guid is set on the report object, a later Apply or Save
            // of that same object takes the notify branch instead of adding it again.
            if (Guid.Empty.Equals(report.ReportGuid))
            {
                report.ReportGuid = Guid.NewGuid();
                ReportManager.AddReport(report);
            }
            else
            {
                ReportManager.NotifyReportUpdated(report.ReportGuid);
            }
        }

        /// <summary>
        /// Both email links set reportForm, so the dialog refreshes this form's email box.
        /// </summary>
        private void editConfigurationLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Settings_EmailConfiguration d = new Settings_EmailConfiguration();
            d.reportForm = this;
            d.ShowDialog(this);
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // explicitly. The link below follows the same steps.
            d.Dispose();
        }

        private void configureEmailNotifications_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Settings_EmailConfiguration d = new Settings_EmailConfiguration();
            d.reportForm = this;
            d.ShowDialog(this);
            d.Dispose();
        }

        /// <summary>
        /// Both email group boxes occupy the same location, so exactly one is made visible. A
        /// non-empty Host counts as configured, and the Verified flag chooses the status text.
        /// </summary>
        public void UpdateEmailServerStatus()
        {
            if (EmailConfiguration.Current != null)
                CurrentConfiguration = EmailConfiguration.Current;
            else CurrentConfiguration = new EmailConfiguration();
            if (!string.IsNullOrEmpty(CurrentConfiguration.Host))
            {
                emailConfiguredBox.Visible = true;
                emailNotConfiguredBox.Visible = false;
                configuredEmailServerName.Text = CurrentConfiguration.Host;
                if (CurrentConfiguration.Verified) configurationVerifiedLabel.Text = "Verified";
                else configurationVerifiedLabel.Text = "Needs Verification";
            }
            else
            {
                emailConfiguredBox.Visible = false;
                emailNotConfiguredBox.Visible = true;
            }
        }

        /// <summary>
        /// Passing null keeps the list box's current selection. The list is rebound to a sorted
        /// copy, so deviceInfoList keeps its own order. The copy holds the same objects, so
        /// reselecting them finds them in the new list. The last call refreshes the checkboxes for
        /// the restored selection.
        /// </summary>
        public void DisplayDevices(List<ReportDeviceInfo> selectedDevices)
        {
            if (selectedDevices == null)
            {
                selectedDevices = new List<ReportDeviceInfo>();
                foreach (ReportDeviceInfo info in lstDevices.SelectedItems)
                    selectedDevices.Add(info);
            }
            List<ReportDeviceInfo> sortedDevices = new List<ReportDeviceInfo>(deviceInfoList);
            sortedDevices.Sort();
            lstDevices.DataSource = sortedDevices;
            lstDevices.ClearSelected();
            foreach (ReportDeviceInfo info in selectedDevices)
            {
                lstDevices.SelectedItems.Add(info);
            }
            lstDevices_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// SelectDevices is given this form as reportForm. Once the dialog closes, focus returns to
        /// the device list.
        /// </summary>
        private void btnAddDevice_Click(object sender, EventArgs e)
        {
            SelectDevices sd = new SelectDevices();
            sd.reportForm = this;
            sd.ShowDialog(this);
            lstDevices.Focus();
        }

        /// <summary>
        /// The selection is copied first because entries are removed from deviceInfoList and the
        /// list is then rebound. One confirmation covers every selected device. With nothing
        /// selected, nothing is asked and nothing changes.
        /// </summary>
        private void btnRemoveDevice_Click(object sender, EventArgs e)
        {
            List<ReportDeviceInfo> tempList = new List<ReportDeviceInfo>();
            foreach (object o in lstDevices.SelectedItems)
            {
                ReportDeviceInfo ri = (ReportDeviceInfo)o;
                tempList.Add(ri);
            }
            if (tempList.Count > 0)
            {
                DialogResult reply = MessageBox.Show("Are you sure you wish to remove this device from the report?", "Remove Device", 
                                                        MessageBoxButtons.YesNo);
                if (reply == DialogResult.Yes)
                {
                    foreach (ReportDeviceInfo di in tempList)
                    {
                        deviceInfoList.Remove(di);
                    }
                    DisplayDevices(null);
                }
            }
        }

        private void lstDevices_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key behaves exactly like the remove button, including the confirmation.
            if (e.KeyCode == Keys.Delete)
            {
                btnRemoveDevice_Click(sender, e);
            }
        }

        /// <summary>
        /// With no selection, all seven options are cleared and disabled. Otherwise the first
        /// selected device sets each box, and each later device keeps a box's state only if it
        /// agrees; any disagreement makes the box Indeterminate. For example, chart flags true,
        /// true, false give Checked, Checked, then Indeterminate. An Indeterminate box stays
        /// Indeterminate, because it never compares equal to Checked.
        /// </summary>
        private void lstDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstDevices.SelectedItems == null || lstDevices.SelectedItems.Count == 0)
            {
                chkChart.Checked = false;
                chkMin.Checked = false;
                chkMax.Checked = false;
                chkMaxIncrease.Checked = false;
                chkMaxDecrease.Checked = false;
                chkTotalIncrease.Checked = false;
                chkTotalDecrease.Checked = false;
                chkChart.Enabled = false;
                chkMin.Enabled = false;
                chkMax.Enabled = false;
                chkMaxIncrease.Enabled = false;
                chkMaxDecrease.Enabled = false;
                chkTotalIncrease.Enabled = false;
                chkTotalDecrease.Enabled = false;
            }
            else
            {
                chkChart.Enabled = true;
                chkMin.Enabled = true;
                chkMax.Enabled = true;
                chkMaxIncrease.Enabled = true;
                chkMaxDecrease.Enabled = true;
                chkTotalIncrease.Enabled = true;
                chkTotalDecrease.Enabled = true;
                for (int x = 0; x < lstDevices.SelectedItems.Count; x++)
                {
                    ReportDeviceInfo ri = (ReportDeviceInfo)lstDevices.SelectedItems[x];
                    if (x == 0)
                    {
                        chkChart.CheckState = ri.IncludeChart ? CheckState.Checked : CheckState.Unchecked;
                        chkMin.CheckState = ri.IncludeMinValue ? CheckState.Checked : CheckState.Unchecked;
                        chkMax.CheckState = ri.IncludeMaxValue ? CheckState.Checked : CheckState.Unchecked;
                        chkMaxIncrease.CheckState = ri.IncludeMaxIncrease ? CheckState.Checked : CheckState.Unchecked;
                        chkMaxDecrease.CheckState = ri.IncludeMaxDecrease ? CheckState.Checked : CheckState.Unchecked;
                        chkTotalIncrease.CheckState = ri.IncludeTotalIncrease ? CheckState.Checked : CheckState.Unchecked;
                        chkTotalDecrease.CheckState = ri.IncludeTotalDecrease ? CheckState.Checked : CheckState.Unchecked;
                    }
                    else
                    {
                        chkChart.CheckState = ri.IncludeChart == (chkChart.CheckState == CheckState.Checked)
                                                ? chkChart.CheckState : CheckState.Indeterminate;
                        chkMin.CheckState = ri.IncludeMinValue == (chkMin.CheckState == CheckState.Checked) ? chkMin.CheckState
                                                : CheckState.Indeterminate;
                        chkMax.CheckState = ri.IncludeMaxValue == (chkMax.CheckState == CheckState.Checked) ? chkMax.CheckState
                                                : CheckState.Indeterminate;
                        chkMaxIncrease.CheckState = ri.IncludeMaxIncrease == (chkMaxIncrease.CheckState == CheckState.Checked) ? chkMaxIncrease.CheckState
                                                : CheckState.Indeterminate;
                        chkMaxDecrease.CheckState = ri.IncludeMaxDecrease == (chkMaxDecrease.CheckState == CheckState.Checked) ? chkMaxDecrease.CheckState
                                                : CheckState.Indeterminate;
                        chkTotalIncrease.CheckState = ri.IncludeTotalIncrease == (chkTotalIncrease.CheckState == CheckState.Checked) ? chkTotalIncrease.CheckState
                                                : CheckState.Indeterminate;
                        chkTotalDecrease.CheckState = ri.IncludeTotalDecrease == (chkTotalDecrease.CheckState == CheckState.Checked) ? chkTotalDecrease.CheckState
                                                : CheckState.Indeterminate;
                    }
                }
            }
        }

        /// <summary>
        /// Every option checkbox's Click is wired here. Each box that is not Indeterminate writes
        /// its state to every selected device. An Indeterminate box leaves each device's own value
        /// alone. The selected items are the same objects held in deviceInfoList, so the change
        /// lands there and reaches the report on the next save.
        /// </summary>
        private void OnCheckClick(object sender, EventArgs e)
        {
            for (int x = 0; x < lstDevices.SelectedItems.Count; x++)
            {
                ReportDeviceInfo ri = (ReportDeviceInfo)lstDevices.SelectedItems[x];
                if (chkChart.CheckState != CheckState.Indeterminate)
                    ri.IncludeChart = (chkChart.CheckState == CheckState.Checked ? true : false);
                if (chkMin.CheckState != CheckState.Indeterminate)
                    ri.IncludeMinValue = (chkMin.CheckState == CheckState.Checked ? true : false);
                if (chkMax.CheckState != CheckState.Indeterminate)
                    ri.IncludeMaxValue = (chkMax.CheckState == CheckState.Checked ? true : false);
                if (chkMaxIncrease.CheckState != CheckState.Indeterminate)
                    ri.IncludeMaxIncrease = (chkMaxIncrease.CheckState == CheckState.Checked ? true : false);
                if (chkMaxDecrease.CheckState != CheckState.Indeterminate)
                    ri.IncludeMaxDecrease = (chkMaxDecrease.CheckState == CheckState.Checked ? true : false);
                if (chkTotalIncrease.CheckState != CheckState.Indeterminate)
                    ri.IncludeTotalIncrease = (chkTotalIncrease.CheckState == CheckState.Checked ? true : false);
                if (chkTotalDecrease.CheckState != CheckState.Indeterminate)
                    ri.IncludeTotalDecrease = (chkTotalDecrease.CheckState == CheckState.Checked ? true : false);
            }
        }

        /// <summary>
        /// Both panels share one location. The smart oil activity report shows the oil activity
        /// fields, and any other index shows the summary panel.
        /// </summary>
        private void lstReportType_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (lstReportType.SelectedIndex)
            {
                case (int)ReportTypeEnum.SMART_OIL_ACTIVITY:
                    pnlSummary.Visible = false;
                    pnlSmartOil.Visible = true;
                    break;
                case (int)ReportTypeEnum.SUMMARY:
                default:
                    pnlSummary.Visible = true;
                    pnlSmartOil.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Disposes the components container when there is one, then lets the base form dispose its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls. The two email group boxes share one location, as do
        /// the summary and smart oil panels, and code switches which one is visible. The send time
        /// entries set here are replaced by LoadFormData. Enter triggers Save, and with no control
        /// box the dialog is closed through its buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnApply = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.emailRecipientsBox = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.emailSubjectBox = new System.Windows.Forms.TextBox();
            this.emailConfiguredBox = new System.Windows.Forms.GroupBox();
            this.editConfigurationLink = new System.Windows.Forms.LinkLabel();
            this.configurationVerifiedLabel = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.configuredEmailServerName = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.lstSendTime = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.chkSun = new System.Windows.Forms.CheckBox();
            this.chkMon = new System.Windows.Forms.CheckBox();
            this.chkTue = new System.Windows.Forms.CheckBox();
            this.chkWed = new System.Windows.Forms.CheckBox();
            this.chkThu = new System.Windows.Forms.CheckBox();
            this.chkFri = new System.Windows.Forms.CheckBox();
            this.chkSat = new System.Windows.Forms.CheckBox();
            this.emailNotConfiguredBox = new System.Windows.Forms.GroupBox();
            this.configureEmailNotifications = new System.Windows.Forms.LinkLabel();
            this.noEmailConfigLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lstPastHoursIncluded = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.lstReportType = new System.Windows.Forms.ComboBox();
            this.pnlSummary = new System.Windows.Forms.Panel();
            this.btnRemoveDevice = new System.Windows.Forms.Button();
            this.btnAddDevice = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.lstDevices = new System.Windows.Forms.ListBox();
            this.chkTotalDecrease = new System.Windows.Forms.CheckBox();
            this.chkTotalIncrease = new System.Windows.Forms.CheckBox();
            this.chkMaxDecrease = new System.Windows.Forms.CheckBox();
            this.chkMaxIncrease = new System.Windows.Forms.CheckBox();
            this.chkMax = new System.Windows.Forms.CheckBox();
            this.chkMin = new System.Windows.Forms.CheckBox();
            this.chkChart = new System.Windows.Forms.CheckBox();
            this.pnlSmartOil = new System.Windows.Forms.Panel();
            this.lstUsedOilDevice = new System.Windows.Forms.ComboBox();
            this.lstFreshOilDevice = new System.Windows.Forms.ComboBox();
            this.lstFilterDevice = new System.Windows.Forms.ComboBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.storeAddress = new System.Windows.Forms.TextBox();
            this.numberFryers = new System.Windows.Forms.NumericUpDown();
            this.samplePeriodLbl = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.reportingTo = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.customerName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.extendedTitle = new System.Windows.Forms.TextBox();
            this.emailConfiguredBox.SuspendLayout();
            this.emailNotConfiguredBox.SuspendLayout();
            this.pnlSummary.SuspendLayout();
            this.pnlSmartOil.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numberFryers)).BeginInit();
            this.SuspendLayout();
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(104, 550);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 101;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(11, 550);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(87, 23);
            this.btnSave.TabIndex = 100;
            this.btnSave.Text = "Save Report";
            this.btnSave.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(185, 550);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 102;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // emailRecipientsBox
            // 
            this.emailRecipientsBox.Location = new System.Drawing.Point(104, 77);
            this.emailRecipientsBox.Name = "emailRecipientsBox";
            this.emailRecipientsBox.Size = new System.Drawing.Size(281, 20);
            this.emailRecipientsBox.TabIndex = 4;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(19, 80);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(85, 13);
            this.label10.TabIndex = 3;
            this.label10.Text = "Email Recipients";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(19, 50);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(71, 13);
            this.label9.TabIndex = 1;
            this.label9.Text = "Email Subject";
            // 
            // emailSubjectBox
            // 
            this.emailSubjectBox.Location = new System.Drawing.Point(104, 47);
            this.emailSubjectBox.Name = "emailSubjectBox";
            this.emailSubjectBox.Size = new System.Drawing.Size(281, 20);
            this.emailSubjectBox.TabIndex = 2;
            // 
            // emailConfiguredBox
            // 
            this.emailConfiguredBox.Controls.Add(this.editConfigurationLink);
            this.emailConfiguredBox.Controls.Add(this.configurationVerifiedLabel);
            this.emailConfiguredBox.Controls.Add(this.label8);
            this.emailConfiguredBox.Controls.Add(this.configuredEmailServerName);
            this.emailConfiguredBox.Controls.Add(this.label7);
            this.emailConfiguredBox.Location = new System.Drawing.Point(19, 213);
            this.emailConfiguredBox.Name = "emailConfiguredBox";
            this.emailConfiguredBox.Size = new System.Drawing.Size(363, 68);
            this.emailConfiguredBox.TabIndex = 17;
            this.emailConfiguredBox.TabStop = false;
            this.emailConfiguredBox.Visible = false;
            // 
            // editConfigurationLink
            // 
            this.editConfigurationLink.AutoSize = true;
            this.editConfigurationLink.Location = new System.Drawing.Point(6, 50);
            this.editConfigurationLink.Name = "editConfigurationLink";
            this.editConfigurationLink.Size = new System.Drawing.Size(118, 13);
            this.editConfigurationLink.TabIndex = 4;
            this.editConfigurationLink.TabStop = true;
            this.editConfigurationLink.Text = "Edit Email Configuration";
            this.editConfigurationLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.editConfigurationLink_LinkClicked);
            // 
            // configurationVerifiedLabel
            // 
            this.configurationVerifiedLabel.AutoSize = true;
            this.configurationVerifiedLabel.Location = new System.Drawing.Point(79, 32);
            this.configurationVerifiedLabel.Name = "configurationVerifiedLabel";
            this.configurationVerifiedLabel.Size = new System.Drawing.Size(0, 13);
            this.configurationVerifiedLabel.TabIndex = 3;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 32);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(40, 13);
            this.label8.TabIndex = 2;
            this.label8.Text = "Status:";
            // 
            // configuredEmailServerName
            // 
            this.configuredEmailServerName.AutoSize = true;
            this.configuredEmailServerName.Location = new System.Drawing.Point(79, 13);
            this.configuredEmailServerName.Name = "configuredEmailServerName";
            this.configuredEmailServerName.Size = new System.Drawing.Size(0, 13);
            this.configuredEmailServerName.TabIndex = 1;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 13);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(72, 13);
            this.label7.TabIndex = 0;
            this.label7.Text = "Email Server: ";
            // 
            // lstSendTime
            // 
            this.lstSendTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstSendTime.FormattingEnabled = true;
            this.lstSendTime.Items.AddRange(new object[] {
            "12:00 am",
            "12:30 am",
            "1:00 am",
            "1:30 am",
            "2:00 am",
            "2:30 am",
            "3:00 am",
            "3:30 am",
            "4:00 am",
            "4:30 am",
            "5:00 am",
            "5:30 am",
            "6:00 am",
            "6:30 am",
            "7:00 am",
            "7:30 am",
            "8:00 am",
            "8:30 am",
            "9:00 am",
            "9:30 am",
            "10:00 am",
            "10:30 am",
            "11:00 am",
            "11:30 am",
            "12:00 pm",
            "12:30 pm",
            "1:00 pm",
            "1:30 pm",
            "2:00 pm",
            "2:30 pm",
            "3:00 pm",
            "3:30 pm",
            "4:00 pm",
            "4:30 pm",
            "5:00 pm",
            "5:30 pm",
            "6:00 pm",
            "6:30 pm",
            "7:00 pm",
            "7:30 pm",
            "8:00 pm",
            "8:30 pm",
            "9:00 pm",
            "9:30 pm",
            "10:00 pm",
            "10:30 pm",
            "11:00 pm",
            "11:30 pm"});
            this.lstSendTime.Location = new System.Drawing.Point(68, 113);
            this.lstSendTime.Name = "lstSendTime";
            this.lstSendTime.Size = new System.Drawing.Size(80, 21);
            this.lstSendTime.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 115);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Send at";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(21, 147);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(33, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "every";
            // 
            // chkSun
            // 
            this.chkSun.AutoSize = true;
            this.chkSun.Location = new System.Drawing.Point(60, 147);
            this.chkSun.Name = "chkSun";
            this.chkSun.Size = new System.Drawing.Size(45, 17);
            this.chkSun.TabIndex = 8;
            this.chkSun.Text = "Sun";
            this.chkSun.UseVisualStyleBackColor = true;
            // 
            // chkMon
            // 
            this.chkMon.AutoSize = true;
            this.chkMon.Location = new System.Drawing.Point(107, 147);
            this.chkMon.Name = "chkMon";
            this.chkMon.Size = new System.Drawing.Size(47, 17);
            this.chkMon.TabIndex = 9;
            this.chkMon.Text = "Mon";
            this.chkMon.UseVisualStyleBackColor = true;
            // 
            // chkTue
            // 
            this.chkTue.AutoSize = true;
            this.chkTue.Location = new System.Drawing.Point(156, 147);
            this.chkTue.Name = "chkTue";
            this.chkTue.Size = new System.Drawing.Size(45, 17);
            this.chkTue.TabIndex = 10;
            this.chkTue.Text = "Tue";
            this.chkTue.UseVisualStyleBackColor = true;
            // 
            // chkWed
            // 
            this.chkWed.AutoSize = true;
            this.chkWed.Location = new System.Drawing.Point(202, 147);
            this.chkWed.Name = "chkWed";
            this.chkWed.Size = new System.Drawing.Size(49, 17);
            this.chkWed.TabIndex = 11;
            this.chkWed.Text = "Wed";
            this.chkWed.UseVisualStyleBackColor = true;
            // 
            // chkThu
            // 
            this.chkThu.AutoSize = true;
            this.chkThu.Location = new System.Drawing.Point(254, 147);
            this.chkThu.Name = "chkThu";
            this.chkThu.Size = new System.Drawing.Size(45, 17);
            this.chkThu.TabIndex = 12;
            this.chkThu.Text = "Thu";
            this.chkThu.UseVisualStyleBackColor = true;
            // 
            // chkFri
            // 
            this.chkFri.AutoSize = true;
            this.chkFri.Location = new System.Drawing.Point(301, 147);
            this.chkFri.Name = "chkFri";
            this.chkFri.Size = new System.Drawing.Size(37, 17);
            this.chkFri.TabIndex = 13;
            this.chkFri.Text = "Fri";
            this.chkFri.UseVisualStyleBackColor = true;
            // 
            // chkSat
            // 
            this.chkSat.AutoSize = true;
            this.chkSat.Location = new System.Drawing.Point(340, 147);
            this.chkSat.Name = "chkSat";
            this.chkSat.Size = new System.Drawing.Size(42, 17);
            this.chkSat.TabIndex = 14;
            this.chkSat.Text = "Sat";
            this.chkSat.UseVisualStyleBackColor = true;
            // 
            // emailNotConfiguredBox
            // 
            this.emailNotConfiguredBox.Controls.Add(this.configureEmailNotifications);
            this.emailNotConfiguredBox.Controls.Add(this.noEmailConfigLabel);
            this.emailNotConfiguredBox.Location = new System.Drawing.Point(19, 213);
            this.emailNotConfiguredBox.Name = "emailNotConfiguredBox";
            this.emailNotConfiguredBox.Size = new System.Drawing.Size(363, 69);
            this.emailNotConfiguredBox.TabIndex = 18;
            this.emailNotConfiguredBox.TabStop = false;
            // 
            // configureEmailNotifications
            // 
            this.configureEmailNotifications.AutoSize = true;
            this.configureEmailNotifications.Location = new System.Drawing.Point(6, 45);
            this.configureEmailNotifications.Name = "configureEmailNotifications";
            this.configureEmailNotifications.Size = new System.Drawing.Size(97, 13);
            this.configureEmailNotifications.TabIndex = 11;
            this.configureEmailNotifications.TabStop = true;
            this.configureEmailNotifications.Text = "Setup Email Server";
            this.configureEmailNotifications.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.configureEmailNotifications_LinkClicked);
            // 
            // noEmailConfigLabel
            // 
            this.noEmailConfigLabel.ForeColor = System.Drawing.Color.DarkRed;
            this.noEmailConfigLabel.Location = new System.Drawing.Point(6, 17);
            this.noEmailConfigLabel.Name = "noEmailConfigLabel";
            this.noEmailConfigLabel.Size = new System.Drawing.Size(289, 28);
            this.noEmailConfigLabel.TabIndex = 10;
            this.noEmailConfigLabel.Text = "Note: To use email notifications, an outbound email server must first be configured";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(19, 183);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(125, 13);
            this.label4.TabIndex = 15;
            this.label4.Text = "Include data for the past ";
            // 
            // lstPastHoursIncluded
            // 
            this.lstPastHoursIncluded.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstPastHoursIncluded.FormattingEnabled = true;
            this.lstPastHoursIncluded.Location = new System.Drawing.Point(147, 180);
            this.lstPastHoursIncluded.Name = "lstPastHoursIncluded";
            this.lstPastHoursIncluded.Size = new System.Drawing.Size(80, 21);
            this.lstPastHoursIncluded.TabIndex = 16;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(19, 20);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(66, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Report Type";
            // 
            // lstReportType
            // 
            this.lstReportType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstReportType.FormattingEnabled = true;
            this.lstReportType.Location = new System.Drawing.Point(104, 17);
            this.lstReportType.Name = "lstReportType";
            this.lstReportType.Size = new System.Drawing.Size(156, 21);
            this.lstReportType.TabIndex = 1;
            this.lstReportType.SelectedIndexChanged += new System.EventHandler(this.lstReportType_SelectedIndexChanged);
            // 
            // pnlSummary
            // 
            this.pnlSummary.Controls.Add(this.btnRemoveDevice);
            this.pnlSummary.Controls.Add(this.btnAddDevice);
            this.pnlSummary.Controls.Add(this.label3);
            this.pnlSummary.Controls.Add(this.lstDevices);
            this.pnlSummary.Controls.Add(this.chkTotalDecrease);
            this.pnlSummary.Controls.Add(this.chkTotalIncrease);
            this.pnlSummary.Controls.Add(this.chkMaxDecrease);
            this.pnlSummary.Controls.Add(this.chkMaxIncrease);
            this.pnlSummary.Controls.Add(this.chkMax);
            this.pnlSummary.Controls.Add(this.chkMin);
            this.pnlSummary.Controls.Add(this.chkChart);
            this.pnlSummary.Location = new System.Drawing.Point(11, 292);
            this.pnlSummary.Name = "pnlSummary";
            this.pnlSummary.Size = new System.Drawing.Size(374, 220);
            this.pnlSummary.TabIndex = 40;
            // 
            // btnRemoveDevice
            // 
            this.btnRemoveDevice.Location = new System.Drawing.Point(34, 187);
            this.btnRemoveDevice.Name = "btnRemoveDevice";
            this.btnRemoveDevice.Size = new System.Drawing.Size(20, 23);
            this.btnRemoveDevice.TabIndex = 33;
            this.btnRemoveDevice.Text = "-";
            this.btnRemoveDevice.UseVisualStyleBackColor = true;
            this.btnRemoveDevice.Click += new System.EventHandler(this.btnRemoveDevice_Click);
            // 
            // btnAddDevice
            // 
            this.btnAddDevice.Location = new System.Drawing.Point(10, 187);
            this.btnAddDevice.Name = "btnAddDevice";
            this.btnAddDevice.Size = new System.Drawing.Size(20, 23);
            this.btnAddDevice.TabIndex = 32;
            this.btnAddDevice.Text = "+";
            this.btnAddDevice.UseVisualStyleBackColor = true;
            this.btnAddDevice.Click += new System.EventHandler(this.btnAddDevice_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(46, 13);
            this.label3.TabIndex = 30;
            this.label3.Text = "Devices";
            // 
            // lstDevices
            // 
            this.lstDevices.FormattingEnabled = true;
            this.lstDevices.Location = new System.Drawing.Point(11, 24);
            this.lstDevices.Name = "lstDevices";
            this.lstDevices.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstDevices.Size = new System.Drawing.Size(182, 160);
            this.lstDevices.TabIndex = 31;
            this.lstDevices.SelectedIndexChanged += new System.EventHandler(this.lstDevices_SelectedIndexChanged);
            this.lstDevices.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstDevices_KeyDown);
            // 
            // chkTotalDecrease
            // 
            this.chkTotalDecrease.AutoSize = true;
            this.chkTotalDecrease.Location = new System.Drawing.Point(214, 164);
            this.chkTotalDecrease.Name = "chkTotalDecrease";
            this.chkTotalDecrease.Size = new System.Drawing.Size(137, 17);
            this.chkTotalDecrease.TabIndex = 40;
            this.chkTotalDecrease.Text = "Include Total Decrease";
            this.chkTotalDecrease.UseVisualStyleBackColor = true;
            this.chkTotalDecrease.Click += new System.EventHandler(this.OnCheckClick);
            // 
            // chkTotalIncrease
            // 
            this.chkTotalIncrease.AutoSize = true;
            this.chkTotalIncrease.Location = new System.Drawing.Point(214, 141);
            this.chkTotalIncrease.Name = "chkTotalIncrease";
            this.chkTotalIncrease.Size = new System.Drawing.Size(132, 17);
            this.chkTotalIncrease.TabIndex = 39;
            this.chkTotalIncrease.Text = "Include Total Increase";
            this.chkTotalIncrease.UseVisualStyleBackColor = true;
            this.chkTotalIncrease.Click += new System.EventHandler(this.OnCheckClick);
            // 
            // chkMaxDecrease
            // 
            this.chkMaxDecrease.AutoSize = true;
            this.chkMaxDecrease.Location = new System.Drawing.Point(214, 118);
            this.chkMaxDecrease.Name = "chkMaxDecrease";
            this.chkMaxDecrease.Size = new System.Drawing.Size(157, 17);
            this.chkMaxDecrease.TabIndex = 38;
            this.chkMaxDecrease.Text = "Include Maximum Decrease";
            this.chkMaxDecrease.UseVisualStyleBackColor = true;
            this.chkMaxDecrease.Click += new System.EventHandler(this.OnCheckClick);
            // 
            // chkMaxIncrease
            // 
            this.chkMaxIncrease.AutoSize = true;
            this.chkMaxIncrease.Location = new System.Drawing.Point(214, 95);
            this.chkMaxIncrease.Name = "chkMaxIncrease";
            this.chkMaxIncrease.Size = new System.Drawing.Size(152, 17);
            this.chkMaxIncrease.TabIndex = 37;
            this.chkMaxIncrease.Text = "Include Maximum Increase";
            this.chkMaxIncrease.UseVisualStyleBackColor = true;
            this.chkMaxIncrease.Click += new System.EventHandler(this.OnCheckClick);
            // 
            // chkMax
            // 
            this.chkMax.AutoSize = true;
            this.chkMax.Location = new System.Drawing.Point(214, 72);
            this.chkMax.Name = "chkMax";
            this.chkMax.Size = new System.Drawing.Size(138, 17);
            this.chkMax.TabIndex = 36;
            this.chkMax.Text = "Include Maximum Value";
            this.chkMax.UseVisualStyleBackColor = true;
            this.chkMax.Click += new System.EventHandler(this.OnCheckClick);
            // 
            // chkMin
            // 
            this.chkMin.AutoSize = true;
            this.chkMin.Location = new System.Drawing.Point(214, 49);
            this.chkMin.Name = "chkMin";
            this.chkMin.Size = new System.Drawing.Size(135, 17);
            this.chkMin.TabIndex = 35;
            this.chkMin.Text = "Include Minimum Value";
            this.chkMin.UseVisualStyleBackColor = true;
            this.chkMin.Click += new System.EventHandler(this.OnCheckClick);
            // 
            // chkChart
            // 
            this.chkChart.AutoSize = true;
            this.chkChart.Location = new System.Drawing.Point(214, 24);
            this.chkChart.Name = "chkChart";
            this.chkChart.Size = new System.Drawing.Size(129, 17);
            this.chkChart.TabIndex = 34;
            this.chkChart.Text = "Include Graphic Chart";
            this.chkChart.UseVisualStyleBackColor = true;
            this.chkChart.Click += new System.EventHandler(this.OnCheckClick);
            // 
            // pnlSmartOil
            // 
            this.pnlSmartOil.Controls.Add(this.lstUsedOilDevice);
            this.pnlSmartOil.Controls.Add(this.lstFreshOilDevice);
            this.pnlSmartOil.Controls.Add(this.lstFilterDevice);
            this.pnlSmartOil.Controls.Add(this.label16);
            this.pnlSmartOil.Controls.Add(this.label15);
            this.pnlSmartOil.Controls.Add(this.label14);
            this.pnlSmartOil.Controls.Add(this.label13);
            this.pnlSmartOil.Controls.Add(this.storeAddress);
            this.pnlSmartOil.Controls.Add(this.numberFryers);
            this.pnlSmartOil.Controls.Add(this.samplePeriodLbl);
            this.pnlSmartOil.Controls.Add(this.label12);
            this.pnlSmartOil.Controls.Add(this.reportingTo);
            this.pnlSmartOil.Controls.Add(this.label11);
            this.pnlSmartOil.Controls.Add(this.customerName);
            this.pnlSmartOil.Controls.Add(this.label6);
            this.pnlSmartOil.Controls.Add(this.extendedTitle);
            this.pnlSmartOil.Location = new System.Drawing.Point(11, 292);
            this.pnlSmartOil.Name = "pnlSmartOil";
            this.pnlSmartOil.Size = new System.Drawing.Size(375, 247);
            this.pnlSmartOil.TabIndex = 50;
            // 
            // lstUsedOilDevice
            // 
            this.lstUsedOilDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstUsedOilDevice.FormattingEnabled = true;
            this.lstUsedOilDevice.Location = new System.Drawing.Point(93, 218);
            this.lstUsedOilDevice.Name = "lstUsedOilDevice";
            this.lstUsedOilDevice.Size = new System.Drawing.Size(195, 21);
            this.lstUsedOilDevice.TabIndex = 43;
            // 
            // lstFreshOilDevice
            // 
            this.lstFreshOilDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstFreshOilDevice.FormattingEnabled = true;
            this.lstFreshOilDevice.Location = new System.Drawing.Point(93, 188);
            this.lstFreshOilDevice.Name = "lstFreshOilDevice";
            this.lstFreshOilDevice.Size = new System.Drawing.Size(195, 21);
            this.lstFreshOilDevice.TabIndex = 42;
            // 
            // lstFilterDevice
            // 
            this.lstFilterDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstFilterDevice.FormattingEnabled = true;
            this.lstFilterDevice.Location = new System.Drawing.Point(93, 158);
            this.lstFilterDevice.Name = "lstFilterDevice";
            this.lstFilterDevice.Size = new System.Drawing.Size(195, 21);
            this.lstFilterDevice.TabIndex = 41;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(8, 221);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(84, 13);
            this.label16.TabIndex = 40;
            this.label16.Text = "Used Oil Device";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(8, 191);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(85, 13);
            this.label15.TabIndex = 39;
            this.label15.Text = "Fresh Oil Device";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(8, 161);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(66, 13);
            this.label14.TabIndex = 38;
            this.label14.Text = "Filter Device";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(8, 131);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(73, 13);
            this.label13.TabIndex = 36;
            this.label13.Text = "Store Address";
            // 
            // storeAddress
            // 
            this.storeAddress.Location = new System.Drawing.Point(93, 128);
            this.storeAddress.Name = "storeAddress";
            this.storeAddress.Size = new System.Drawing.Size(281, 20);
            this.storeAddress.TabIndex = 37;
            // 
            // numberFryers
            // 
            this.numberFryers.Location = new System.Drawing.Point(93, 98);
            this.numberFryers.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numberFryers.Name = "numberFryers";
            this.numberFryers.Size = new System.Drawing.Size(120, 20);
            this.numberFryers.TabIndex = 34;
            this.numberFryers.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // samplePeriodLbl
            // 
            this.samplePeriodLbl.AutoSize = true;
            this.samplePeriodLbl.Location = new System.Drawing.Point(8, 101);
            this.samplePeriodLbl.Name = "samplePeriodLbl";
            this.samplePeriodLbl.Size = new System.Drawing.Size(57, 13);
            this.samplePeriodLbl.TabIndex = 35;
            this.samplePeriodLbl.Text = "# of Fryers";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(8, 71);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(69, 13);
            this.label12.TabIndex = 7;
            this.label12.Text = "Reporting To";
            // 
            // reportingTo
            // 
            this.reportingTo.Location = new System.Drawing.Point(93, 68);
            this.reportingTo.Name = "reportingTo";
            this.reportingTo.Size = new System.Drawing.Size(281, 20);
            this.reportingTo.TabIndex = 8;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(8, 41);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(82, 13);
            this.label11.TabIndex = 5;
            this.label11.Text = "Customer Name";
            // 
            // customerName
            // 
            this.customerName.Location = new System.Drawing.Point(93, 38);
            this.customerName.Name = "customerName";
            this.customerName.Size = new System.Drawing.Size(281, 20);
            this.customerName.TabIndex = 6;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(8, 11);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(75, 13);
            this.label6.TabIndex = 3;
            this.label6.Text = "Extended Title";
            // 
            // extendedTitle
            // 
            this.extendedTitle.Location = new System.Drawing.Point(93, 8);
            this.extendedTitle.Name = "extendedTitle";
            this.extendedTitle.Size = new System.Drawing.Size(281, 20);
            this.extendedTitle.TabIndex = 4;
            // 
            // Settings_Report
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(396, 585);
            this.ControlBox = false;
            this.Controls.Add(this.lstReportType);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.lstPastHoursIncluded);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.emailConfiguredBox);
            this.Controls.Add(this.emailNotConfiguredBox);
            this.Controls.Add(this.chkSat);
            this.Controls.Add(this.chkFri);
            this.Controls.Add(this.chkThu);
            this.Controls.Add(this.chkWed);
            this.Controls.Add(this.chkTue);
            this.Controls.Add(this.chkMon);
            this.Controls.Add(this.chkSun);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lstSendTime);
            this.Controls.Add(this.emailRecipientsBox);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.emailSubjectBox);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.pnlSmartOil);
            this.Controls.Add(this.pnlSummary);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "Settings_Report";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Report";
            this.emailConfiguredBox.ResumeLayout(false);
            this.emailConfiguredBox.PerformLayout();
            this.emailNotConfiguredBox.ResumeLayout(false);
            this.emailNotConfiguredBox.PerformLayout();
            this.pnlSummary.ResumeLayout(false);
            this.pnlSummary.PerformLayout();
            this.pnlSmartOil.ResumeLayout(false);
            this.pnlSmartOil.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numberFryers)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
