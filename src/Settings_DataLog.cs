/*
 * Edits a device's logging and retention settings and up to seven alarm definitions in a Windows
 * Forms dialog. LoadFormData fills the lists from static lookup tables and copies each device
 * alarm into a working list of clones. The tab strip picks which clone the shared alarm panel
 * shows: SaveAlarmConfig writes the panel into the current clone before LoadAlarmConfig fills it
 * from the next one. SaveFormData writes the interval and retention choices back, merges the
 * clones into the device's alarm objects by matching GUIDs, and replaces the device's alarm list
 * under a lock. The email area mirrors the global email configuration and can open the email
 * settings form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;

namespace DorlaTra
{
    /// <summary>
    ///  UI logic for the Data Log and Alarm management window
    /// </summary>
    public class Settings_DataLog : BaseForm
    {
        private IContainer components = null;
        private System.Windows.Forms.ComboBox lstLoggingInterval;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox deleteLogAfterList;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TabControl alarmTabs;
        private System.Windows.Forms.Panel AlarmPanel;
        private System.Windows.Forms.TextBox AlarmValueText;
        private System.Windows.Forms.ComboBox AlarmTypeList;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox FilterCheck;
        private System.Windows.Forms.ComboBox FilterEnd;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox FilterStart;
        private System.Windows.Forms.CheckBox PopupCheck;
        private System.Windows.Forms.CheckBox EmailCheck;
        /// <summary>
        /// Holds EmailConfiguration.Current, or a blank EmailConfiguration when there is none, so
        /// the status check below never reads a null.
        /// </summary>
        private EmailConfiguration CurrentConfiguration = null;

        private Label noEmailConfigLabel;
        private LinkLabel configureEmailNotifications;
        private GroupBox emailNotConfiguredBox;
        private GroupBox emailConfiguredBox;
        private Label configuredEmailServerName;
        private Label label7;
        private Label configurationVerifiedLabel;
        private Label label8;
        private LinkLabel editConfigurationLink;
        private Label disabledMessageLabel;
        private LinkLabel disableAlarmBtn;
        private LinkLabel removeAlarmLinkBtn;
        /// <summary>
        /// Starts as an empty placeholder and is replaced by the device passed to LoadFormData.
        /// SaveFormData commits alarms to this object, not to its own argument.
        /// </summary>
        private TrackedDevice CurrentDevice = new TrackedDevice();
        /// <summary>
        /// Working copies of the device's alarms plus any added in this dialog. Its order matches
        /// the alarm tabs, so tab index N shows AlarmsColl[N]. Edits stay here until SaveFormData
        /// runs.
        /// </summary>
        private List<AlarmConfiguration> AlarmsColl = new List<AlarmConfiguration>();
        /// <summary>
        /// The alarm whose values the panel currently shows. It is null until an alarm exists, and
        /// null again right after a removal.
        /// </summary>
        private AlarmConfiguration CurrentSelectedAlarm = null;
        private TextBox emailRecipientsBox;
        private Label label10;
        private Label label9;
        private TextBox emailSubjectBox;
        private Panel EmptyPanel;
        private Label label11;
        private Label label12;
        private Panel panel1;
        private Label label13;
        private ComboBox lstAlarmNotificationInterval;
        /// <summary>
        /// Parallel to LoggingIntervalNames: entry i holds the seconds for name i, e.g. 300 for "5
        /// Minutes". The alarm notification list indexes it directly. The logging list is offset by
        /// one because of its extra "Disabled" entry.
        /// </summary>
        private static double[] LoggingIntervalSeconds = new double[] { 3, 30, 60, 300, 600, 900, 1800, 3600, 86400, 604800 };
        private static string[] LoggingIntervalNames = new string[] { "3 Seconds", "30 Seconds", "1 Minute", "5 Minutes", "10 Minutes", "15 Minutes", "30 Minutes", "1 Hour", "1 Day", "1 Week" };
        /// <summary>
        /// Parallel to LogDeleteAfterNames. Zero months pairs with "Never Delete", and the list has
        /// no offset.
        /// </summary>
        private static int[] LogDeleteAfterMonths = new int[] { 0, 1, 3, 6, 12 };
        private static string[] LogDeleteAfterNames = new string[] { "Never Delete", "1 Month", "3 Months", "6 Months", "1 Year" };
        /// <summary>
        /// Caps the alarm count. At the cap the "New Alarm" tab is left off and AddNewAlarm does
        /// nothing.
        /// </summary>
        private static int MAX_ALARMS = 7;
        private Label timeFrameLbl;
        private ComboBox lstTimeFrame;

        /// <summary>
        /// Initialize, set events
        /// </summary>
        public Settings_DataLog()
        {
            // The designer controls must exist before the handlers below are attached and before
            // the email status labels are set.
            InitializeComponent();
            this.FormClosed += new FormClosedEventHandler(this.OnBaseFormClosed);
            this.VisibleChanged += new EventHandler(this.OnBaseFormVisibleChanged);
            this.btnSave.Click += new EventHandler(btnSave_Click);
            this.btnCancel.Click += new EventHandler(btnCancel_Click);
            this.btnApply.Click += new EventHandler(btnApply_Click);
            // Sets the email box visibility before any device data is loaded, since it depends
            // only on the global configuration.
            UpdateEmailServerStatus();
        }

        /// <summary>
        ///  Load up the values from the TrackedDevice object into the UI
        /// </summary>
        protected override void LoadFormData(TrackedDevice device)
        {
            // Kept for SaveFormData, which commits alarms to this device and matches originals
            // against its alarm list.
            this.CurrentDevice = device;

            // Set the logging interval selection
            lstLoggingInterval.Items.Add("Disabled");
            // "Disabled" sits at index 0, so interval i appears at index i + 1. For example, 300
            // seconds matches i = 3 and selects index 4, "5 Minutes". An interval missing from the
            // table leaves "Disabled" selected.
            lstLoggingInterval.Items.AddRange(LoggingIntervalNames);
            lstLoggingInterval.SelectedIndex = 0;
            for (int i = 0; i < LoggingIntervalSeconds.Length; i++)
            {
                if (LoggingIntervalSeconds[i] == device.LogIntervalSeconds)
                {
                    lstLoggingInterval.SelectedIndex = i + 1;
                    break;
                }
            }

            // Set the delete after selection
            deleteLogAfterList.Items.AddRange(LogDeleteAfterNames);
            // Index 0 is the fallback when the stored month count is not in the table. For
            // example, 6 months matches i = 3.
            deleteLogAfterList.SelectedIndex = 0;
            for (int i = 0; i < LogDeleteAfterMonths.Length; i++)
            {
                if (LogDeleteAfterMonths[i] == device.LogDataDeleteAfterMonths)
                {
                    deleteLogAfterList.SelectedIndex = i;
                    break;
                }
            }

            // This list has no "Disabled" entry, so its indices line up with
            // LoggingIntervalSeconds directly.
            lstAlarmNotificationInterval.Items.AddRange(LoggingIntervalNames);
            lstAlarmNotificationInterval.SelectedIndex = 0;
            lstTimeFrame.Items.AddRange(AlarmConfiguration.ThresholdIntervalNames);
            lstTimeFrame.SelectedIndex = 0;

            // Replaces the designer's fixed item strings with times in the current culture's short
            // format. SaveAlarmConfig parses them back with the same culture.
            FilterStart.Items.Clear();
            FilterEnd.Items.Clear();
            DateTime d = DateTime.Today;
            // 48 steps of 30 minutes give every half hour from midnight through 23:30.
            for (int i = 0; i < 48; i++)
            {
                FilterStart.Items.Add(d.ToShortTimeString());
                FilterEnd.Items.Add(d.ToShortTimeString());
                d = d.AddMinutes(30);
            }

            foreach (AlarmConfiguration curAlarm in CurrentDevice.Alarms)
            {
                // Each clone is taken while holding that alarm's lock, so the dialog edits a
                // consistent snapshot while the device's own alarm objects stay untouched.
                lock (curAlarm)
                {
                    AlarmsColl.Add(curAlarm.Clone());
                }
            }

            if (AlarmsColl.Count > 0)
            {
                // The first alarm is shown by default. With no alarms, AlarmPanel stays hidden and
                // the designer-visible EmptyPanel stays in place.
                CurrentSelectedAlarm = AlarmsColl[0];
                AlarmPanel.Visible = true;
                EmptyPanel.Visible = false;
            }
            // Creates the tabs and, through LoadAlarmConfig, fills the panel from
            // CurrentSelectedAlarm.
            BuildAlarmTabs();
        }

        /// <summary>
        ///  Save the UI values to the TrackedDevice object.
        /// </summary>
        protected override void SaveFormData(TrackedDevice device)
        {
            // Logging Interval
            double logInterval = 0;
            // Set when either the interval or the retention changes. The device's query cycle is
            // then reset once, after both are written.
            bool resetQueryCycle = false;

            if (lstLoggingInterval.SelectedIndex > 0)
                logInterval = LoggingIntervalSeconds[lstLoggingInterval.SelectedIndex - 1];
            if (device.LogIntervalSeconds != logInterval)
            {
                device.LogIntervalSeconds = logInterval;
                resetQueryCycle = true;
            }

            // Delete log entries after N Months
            int deleteAfter = 0;
            if (deleteLogAfterList.SelectedIndex > 0)
                deleteAfter = LogDeleteAfterMonths[deleteLogAfterList.SelectedIndex];
            if (device.LogDataDeleteAfterMonths != deleteAfter)
            {
                device.LogDataDeleteAfterMonths = deleteAfter;   // Months
                resetQueryCycle = true;
            }

            // Reset the query cycle so the new log interval is honored ASAP
            if (resetQueryCycle)
                device.ResetQueryCycle();

            // Captures the edits of the alarm on screen, which have not been written to its clone
            // yet.
            SaveAlarmConfig(CurrentSelectedAlarm);
            List<AlarmConfiguration> newAlarmList = new List<AlarmConfiguration>();
            foreach (AlarmConfiguration curAlarm in AlarmsColl)
            {
                // Existing alarms are updated in place so the device keeps the same objects.
                // Alarms added in this dialog have fresh GUIDs, find no match and are stored as
                // they are.
                AlarmConfiguration existingAlarm = FindOriginalAlarm(curAlarm);
                if (existingAlarm != null)
                {
                    // The fields are copied under the alarm's own lock, the same lock used when
                    // cloning it.
                    lock (existingAlarm)
                    {
                        existingAlarm.AlarmType = curAlarm.AlarmType;
                        existingAlarm.ThresholdValue = curAlarm.ThresholdValue;
                        existingAlarm.ThresholdMinutes = curAlarm.ThresholdMinutes;
                        existingAlarm.NotificationIntervalSeconds = curAlarm.NotificationIntervalSeconds;
                        existingAlarm.EnableTimeFilter = curAlarm.EnableTimeFilter;
                        existingAlarm.AllowAlarmsAfter = curAlarm.AllowAlarmsAfter;
                        existingAlarm.AllowAlarmsBefore = curAlarm.AllowAlarmsBefore;
                        existingAlarm.EnablePopup = curAlarm.EnablePopup;
                        existingAlarm.EnableEmail = curAlarm.EnableEmail;
                        existingAlarm.EmailSubject = curAlarm.EmailSubject;
                        existingAlarm.RecipientList = curAlarm.RecipientList;
                    }
                    newAlarmList.Add(existingAlarm);
                }
                else
                {
                    // Device alarms whose clones were removed from AlarmsColl are missing from the
                    // new list, so assigning it below drops them.
                    newAlarmList.Add(curAlarm);
                }
            }

            // Commit the changes.
            lock (CurrentDevice)
            {
                // The whole list is replaced rather than edited, and only while holding the
                // device's lock.
                CurrentDevice.Alarms = newAlarmList;
            }
            // Announces the change by device GUID after the lock is released.
            DeviceManager.NotifyDeviceUpdated(CurrentDevice.DeviceGuid);
        }


        /// <summary>
        /// Build/Rebuild the alarm tab control.
        /// </summary>
        private void BuildAlarmTabs()
        {
            // The selection is remembered because clearing and re-adding the tab pages resets it.
            int curTab = alarmTabs.SelectedIndex;
            alarmTabs.Controls.Clear();
            int tabIndex = 0;
            if (AlarmsColl.Count > 0)
            {
                foreach (AlarmConfiguration curAlarm in AlarmsColl)
                {
                    tabIndex++;
                    TabPage alarmTab = new TabPage(string.Format("Alarm {0}", tabIndex));
                    alarmTabs.Controls.Add(alarmTab);
                }
            }
            // For example, 3 alarms give "Alarm 1" to "Alarm 3" plus "New Alarm", 4 tabs in all.
            // Seven alarms give 7 tabs and no "New Alarm" tab.
            if (tabIndex < MAX_ALARMS)
            {
                TabPage newAlarmTab = new TabPage("New Alarm");
                alarmTabs.Controls.Add(newAlarmTab);
            }
            if (curTab < 0) curTab = 0;
            alarmTabs.SelectedIndex = curTab;
            // Refreshes the panel from CurrentSelectedAlarm. It does nothing when that is null.
            LoadAlarmConfig();
        }

        /// <summary>
        ///  Match the local alarm to the original one
        /// </summary>
        private AlarmConfiguration FindOriginalAlarm(AlarmConfiguration curAlarm)
        {
            AlarmConfiguration result = null;
            lock (CurrentDevice)
            {
                foreach (AlarmConfiguration origAlarm in CurrentDevice.Alarms)
                {
                    // Alarms with an empty GUID are never matched, so their clones are added to
                    // the device as new objects.
                    if ((origAlarm.AlarmGuid != Guid.Empty) &&
                        (origAlarm.AlarmGuid == curAlarm.AlarmGuid))
                    {
                        result = origAlarm;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the email settings form modally and hands it this form. The form is disposed once
        /// it closes.
        /// </summary>
        private void configureEmailNotifications_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Settings_EmailConfiguration emailForm = new Settings_EmailConfiguration();
            emailForm.dataLogForm = this;
            emailForm.ShowDialog(this);
            emailForm.Dispose();
        }

        private void editConfigurationLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Settings_EmailConfiguration emailForm = new Settings_EmailConfiguration();
            emailForm.dataLogForm = this;
            emailForm.ShowDialog(this);
            emailForm.Dispose();
        }

        /// <summary>
        /// A negative index means no tab is selected, and nothing is saved or loaded then.
        /// </summary>
        private void alarmTabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (alarmTabs.SelectedIndex >= 0)
            {
                // Saves the panel into the previously shown alarm before CurrentSelectedAlarm
                // moves on. Reversing this order would write the old panel values into the new
                // alarm.
                SaveAlarmConfig(CurrentSelectedAlarm);
                int curAlarmIndex = alarmTabs.SelectedIndex;
                if (curAlarmIndex < 0) curAlarmIndex = 0;
                // An index past the list can only be the "New Alarm" tab, so a fresh alarm is
                // created before it is read.
                if (AlarmsColl.Count <= curAlarmIndex)
                    AddNewAlarm();
                CurrentSelectedAlarm = AlarmsColl[curAlarmIndex];
                LoadAlarmConfig();
            }
        }

        private void SaveAlarmConfig(AlarmConfiguration curAlarm)
        {
            if (curAlarm != null)
            {
                // Relies on the list positions ("is above", "is below", "increases by", "decreases
                // by") matching the enum's values in that order.
                curAlarm.AlarmType = (AlarmTypeEnum)AlarmTypeList.SelectedIndex;
                // Blank text, or text that is no number, keeps the previous threshold.
                float thresholdValue;
                if (float.TryParse(AlarmValueText.Text.Trim(), out thresholdValue))
                    curAlarm.ThresholdValue = thresholdValue;
                // The time frame is stored even when the list is hidden for the above and below
                // types.
                curAlarm.ThresholdMinutes = AlarmConfiguration.ThresholdIntervalMinutes[lstTimeFrame.SelectedIndex];
                // Indexes the table directly because this list has no "Disabled" entry.
                curAlarm.NotificationIntervalSeconds = LoggingIntervalSeconds[lstAlarmNotificationInterval.SelectedIndex];
                curAlarm.EnableTimeFilter = FilterCheck.Checked;
                // Today's date is joined to the chosen time and parsed with the culture that
                // formatted it. An empty text, from a cleared selection, keeps the stored value.
                if (!string.IsNullOrEmpty(FilterStart.Text))
                    curAlarm.AllowAlarmsAfter = DateTime.Parse(DateTime.Today.ToShortDateString() + " " + FilterStart.Text, CultureInfo.CurrentCulture);
                if (!string.IsNullOrEmpty(FilterEnd.Text))
                    curAlarm.AllowAlarmsBefore = DateTime.Parse(DateTime.Today.ToShortDateString() + " " + FilterEnd.Text, CultureInfo.CurrentCulture);
                curAlarm.EnablePopup = PopupCheck.Checked;
                curAlarm.EnableEmail = EmailCheck.Checked;
                curAlarm.EmailSubject = emailSubjectBox.Text;

                // Get the recipients

                string[] recips = emailRecipientsBox.Text.Split(new string[] { ",", " ", ";" }, StringSplitOptions.RemoveEmptyEntries);
                curAlarm.RecipientList = new List<string>();
                foreach (string curStr in recips)
                {
                    if (!curAlarm.RecipientList.Contains(curStr))
                        curAlarm.RecipientList.Add(curStr);
                }
            }
        }

        private void LoadAlarmConfig()
        {
            if (CurrentSelectedAlarm != null)
            {
                // The inverse of the cast in SaveAlarmConfig, with the same ordering rule.
                AlarmTypeList.SelectedIndex = (int)CurrentSelectedAlarm.AlarmType;
                // "#0.##" shows at most two decimals, so 3.14159 displays as "3.14". Saving
                // re-reads this text, so the shorter value is stored.
                AlarmValueText.Text = CurrentSelectedAlarm.ThresholdValue.ToString("#0.##");
                // Falls back to the first time frame when the stored minutes are not in the table.
                lstTimeFrame.SelectedIndex = 0;
                for (int i = 0; i < AlarmConfiguration.ThresholdIntervalMinutes.Length; i++)
                {
                    if (AlarmConfiguration.ThresholdIntervalMinutes[i] == CurrentSelectedAlarm.ThresholdMinutes)
                    {
                        lstTimeFrame.SelectedIndex = i;
                        break;
                    }
                }

                lstAlarmNotificationInterval.SelectedIndex = 0;
                for (int i = 0; i < LoggingIntervalSeconds.Length; i++)
                {
                    if (LoggingIntervalSeconds[i] == CurrentSelectedAlarm.NotificationIntervalSeconds)
                    {
                        lstAlarmNotificationInterval.SelectedIndex = i;
                        break;
                    }
                }

                FilterCheck.Checked = CurrentSelectedAlarm.EnableTimeFilter;
                // DateTime.MinValue stands for a time that was never set. The selection is cleared
                // then, and SaveAlarmConfig keeps the old value because the text is empty.
                if (!DateTime.MinValue.Equals(CurrentSelectedAlarm.AllowAlarmsAfter))
                    FilterStart.Text = CurrentSelectedAlarm.AllowAlarmsAfter.ToShortTimeString();
                else
                    FilterStart.SelectedIndex = -1;

                if (!DateTime.MinValue.Equals(CurrentSelectedAlarm.AllowAlarmsBefore))
                    FilterEnd.Text = CurrentSelectedAlarm.AllowAlarmsBefore.ToShortTimeString();
                else
                    FilterEnd.SelectedIndex = -1;
                PopupCheck.Checked = CurrentSelectedAlarm.EnablePopup;
                EmailCheck.Checked = CurrentSelectedAlarm.EnableEmail;
                emailSubjectBox.Text = CurrentSelectedAlarm.EmailSubject;
                // Rebuilds the recipients as a comma-separated list, which SaveAlarmConfig splits
                // again.
                emailRecipientsBox.Text = "";
                foreach (string strRecip in CurrentSelectedAlarm.RecipientList)
                {
                    if (emailRecipientsBox.Text.Trim().Length > 0)
                        emailRecipientsBox.AppendText(",");
                    emailRecipientsBox.AppendText(strRecip);
                }

                // The link label and the warning always show opposite states of EnableAlarm.
                if (CurrentSelectedAlarm.EnableAlarm)
                {
                    disableAlarmBtn.Text = "Disable Alarm";
                    disabledMessageLabel.Visible = false;
                }
                else
                {
                    disableAlarmBtn.Text = "Enable Alarm";
                    disabledMessageLabel.Visible = true;
                }
            }
        }

        /// <summary>
        /// Public so that other code, such as the email settings form it is handed to, can refresh
        /// this status. A non-empty host counts as configured.
        /// </summary>
        public void UpdateEmailServerStatus()
        {
            if (EmailConfiguration.Current != null)
                CurrentConfiguration = EmailConfiguration.Current;
            else
                CurrentConfiguration = new EmailConfiguration();

            if (!string.IsNullOrEmpty(CurrentConfiguration.Host))
            {
                emailConfiguredBox.Visible = true;
                emailNotConfiguredBox.Visible = false;
                configuredEmailServerName.Text = CurrentConfiguration.Host;
                if (CurrentConfiguration.Verified)
                    configurationVerifiedLabel.Text = "Verified";
                else
                    configurationVerifiedLabel.Text = "Needs Verification";
            }
            else
            {
                emailConfiguredBox.Visible = false;
                emailNotConfiguredBox.Visible = true;
            }
        }

        /// <summary>
        /// Flips EnableAlarm on the working copy only. The change reaches the device only through
        /// SaveFormData.
        /// </summary>
        private void disableAlarmBtn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if ((CurrentSelectedAlarm != null) && (CurrentSelectedAlarm.EnableAlarm))
            {
                CurrentSelectedAlarm.EnableAlarm = false;
                disableAlarmBtn.Text = "Enable Alarm";
                disabledMessageLabel.Visible = true;
            }
            else if (CurrentSelectedAlarm != null)
            {
                CurrentSelectedAlarm.EnableAlarm = true;
                disableAlarmBtn.Text = "Disable Alarm";
                disabledMessageLabel.Visible = false;
            }
        }

        private void removeAlarmLinkBtn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The index is read before the selection moves to the previous tab. For example, with
            // Alarm 1, Alarm 2 and New Alarm, removing on index 1 selects index 0 and removes
            // AlarmsColl[1].
            int curSelectedTab = alarmTabs.SelectedIndex;
            if (alarmTabs.SelectedIndex > 0)
                alarmTabs.SelectedIndex = alarmTabs.SelectedIndex - 1;
            // On the "New Alarm" tab the index is past the list, and nothing is removed.
            if (curSelectedTab < AlarmsColl.Count)
                AlarmsColl.RemoveAt(curSelectedTab);

            // Cleared so that the removed object is no longer treated as the alarm on screen.
            CurrentSelectedAlarm = null;
            if (AlarmsColl.Count == 0)
            {
                AlarmPanel.Visible = false;
                EmptyPanel.Visible = true;
            }
            else
            {
                AlarmPanel.Visible = true;
                EmptyPanel.Visible = false;
            }
            this.BuildAlarmTabs();
        }

        /// <summary>
        /// Does nothing at MAX_ALARMS. Otherwise it appends a new alarm with a fresh GUID and makes
        /// it current.
        /// </summary>
        private void AddNewAlarm()
        {
            if (AlarmsColl.Count < MAX_ALARMS)
            {
                CurrentSelectedAlarm = new AlarmConfiguration();
                CurrentSelectedAlarm.AlarmGuid = Guid.NewGuid();
                AlarmsColl.Add(CurrentSelectedAlarm);

                // The new alarm's tab is selected, and the controls below are reset.
                // BuildAlarmTabs then ends with LoadAlarmConfig, which fills the panel from the
                // new object.
                alarmTabs.SelectedIndex = AlarmsColl.Count - 1;
                AlarmTypeList.SelectedIndex = 0;
                AlarmValueText.Text = "";
                lstAlarmNotificationInterval.SelectedItem = "10 Minutes";
                FilterCheck.Checked = false;
                FilterStart.SelectedIndex = -1;
                FilterEnd.SelectedIndex = -1;
                PopupCheck.Checked = false;
                EmailCheck.Checked = false;
                disableAlarmBtn.Text = "Disable Alarm";
                disabledMessageLabel.Visible = false;
                emailSubjectBox.Text = "";
                emailRecipientsBox.Text = "";

                AlarmPanel.Visible = true;
                EmptyPanel.Visible = false;
                this.BuildAlarmTabs();
            }
        }

        private void alarmTabs_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicking the last tab adds an alarm. When seven alarms fill every tab, AddNewAlarm's
            // cap check blocks the call.
            if (alarmTabs.SelectedIndex == (alarmTabs.TabCount - 1))
                AddNewAlarm();
        }

        /// <summary>
        /// Shows the time-frame controls only for the two change types.
        /// </summary>
        private void AlarmTypeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the "increases by" and "decreases by" change alarms use a time frame.
            if ((AlarmTypeList.SelectedIndex == (int)AlarmTypeEnum.INCREASES_BY) || (AlarmTypeList.SelectedIndex == (int)AlarmTypeEnum.DECREASES_BY))
            {
                timeFrameLbl.Visible = true;
                lstTimeFrame.Visible = true;
            }
            else
            {
                timeFrameLbl.Visible = false;
                lstTimeFrame.Visible = false;
            }
        }

        private void AlarmValueText_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Blocks every typed key except digits, '.' and backspace (character 8). Text that
            // still fails to parse is ignored when saving.
            if ((!char.IsDigit(e.KeyChar)) && (e.KeyChar != '.') && (e.KeyChar != 8))
                e.Handled = true;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed disposal releases the designer components. The base class always runs.
            if (disposing)
            {
				if ( components != null )
				{
					components.Dispose();
				}
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls. AlarmPanel starts hidden over the same spot as
        /// EmptyPanel, the Save and Cancel buttons act as the form's accept and cancel buttons, and
        /// both time filter lists are refilled in LoadFormData.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstLoggingInterval = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.deleteLogAfterList = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.alarmTabs = new System.Windows.Forms.TabControl();
            this.AlarmPanel = new System.Windows.Forms.Panel();
            this.timeFrameLbl = new System.Windows.Forms.Label();
            this.lstTimeFrame = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.lstAlarmNotificationInterval = new System.Windows.Forms.ComboBox();
            this.emailRecipientsBox = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.emailSubjectBox = new System.Windows.Forms.TextBox();
            this.removeAlarmLinkBtn = new System.Windows.Forms.LinkLabel();
            this.disableAlarmBtn = new System.Windows.Forms.LinkLabel();
            this.disabledMessageLabel = new System.Windows.Forms.Label();
            this.emailConfiguredBox = new System.Windows.Forms.GroupBox();
            this.editConfigurationLink = new System.Windows.Forms.LinkLabel();
            this.configurationVerifiedLabel = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.configuredEmailServerName = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.emailNotConfiguredBox = new System.Windows.Forms.GroupBox();
            this.configureEmailNotifications = new System.Windows.Forms.LinkLabel();
            this.noEmailConfigLabel = new System.Windows.Forms.Label();
            this.EmailCheck = new System.Windows.Forms.CheckBox();
            this.PopupCheck = new System.Windows.Forms.CheckBox();
            this.FilterCheck = new System.Windows.Forms.CheckBox();
            this.FilterEnd = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.FilterStart = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.AlarmValueText = new System.Windows.Forms.TextBox();
            this.AlarmTypeList = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.EmptyPanel = new System.Windows.Forms.Panel();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.AlarmPanel.SuspendLayout();
            this.emailConfiguredBox.SuspendLayout();
            this.emailNotConfiguredBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstLoggingInterval
            // 
            this.lstLoggingInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstLoggingInterval.FormattingEnabled = true;
            this.lstLoggingInterval.Location = new System.Drawing.Point(141, 37);
            this.lstLoggingInterval.Name = "lstLoggingInterval";
            this.lstLoggingInterval.Size = new System.Drawing.Size(122, 21);
            this.lstLoggingInterval.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(86, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Logging Interval:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // deleteLogAfterList
            // 
            this.deleteLogAfterList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.deleteLogAfterList.FormattingEnabled = true;
            this.deleteLogAfterList.Location = new System.Drawing.Point(141, 67);
            this.deleteLogAfterList.Name = "deleteLogAfterList";
            this.deleteLogAfterList.Size = new System.Drawing.Size(122, 21);
            this.deleteLogAfterList.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 70);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(123, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Delete Logs Older Than:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(16, 519);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(87, 23);
            this.btnSave.TabIndex = 100;
            this.btnSave.Text = "Save Settings";
            this.btnSave.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(190, 519);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 102;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(109, 519);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 101;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 139);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Alarms:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // alarmTabs
            // 
            this.alarmTabs.Location = new System.Drawing.Point(63, 139);
            this.alarmTabs.Name = "alarmTabs";
            this.alarmTabs.SelectedIndex = 0;
            this.alarmTabs.Size = new System.Drawing.Size(429, 27);
            this.alarmTabs.TabIndex = 11;
            this.alarmTabs.SelectedIndexChanged += new System.EventHandler(this.alarmTabs_SelectedIndexChanged);
            this.alarmTabs.MouseClick += new System.Windows.Forms.MouseEventHandler(this.alarmTabs_MouseClick);
            // 
            // AlarmPanel
            // 
            this.AlarmPanel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.AlarmPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.AlarmPanel.Controls.Add(this.timeFrameLbl);
            this.AlarmPanel.Controls.Add(this.lstTimeFrame);
            this.AlarmPanel.Controls.Add(this.label13);
            this.AlarmPanel.Controls.Add(this.lstAlarmNotificationInterval);
            this.AlarmPanel.Controls.Add(this.emailRecipientsBox);
            this.AlarmPanel.Controls.Add(this.label10);
            this.AlarmPanel.Controls.Add(this.label9);
            this.AlarmPanel.Controls.Add(this.emailSubjectBox);
            this.AlarmPanel.Controls.Add(this.removeAlarmLinkBtn);
            this.AlarmPanel.Controls.Add(this.disableAlarmBtn);
            this.AlarmPanel.Controls.Add(this.disabledMessageLabel);
            this.AlarmPanel.Controls.Add(this.emailConfiguredBox);
            this.AlarmPanel.Controls.Add(this.emailNotConfiguredBox);
            this.AlarmPanel.Controls.Add(this.EmailCheck);
            this.AlarmPanel.Controls.Add(this.PopupCheck);
            this.AlarmPanel.Controls.Add(this.FilterCheck);
            this.AlarmPanel.Controls.Add(this.FilterEnd);
            this.AlarmPanel.Controls.Add(this.label5);
            this.AlarmPanel.Controls.Add(this.FilterStart);
            this.AlarmPanel.Controls.Add(this.label6);
            this.AlarmPanel.Controls.Add(this.AlarmValueText);
            this.AlarmPanel.Controls.Add(this.AlarmTypeList);
            this.AlarmPanel.Controls.Add(this.label4);
            this.AlarmPanel.Location = new System.Drawing.Point(63, 158);
            this.AlarmPanel.Name = "AlarmPanel";
            this.AlarmPanel.Size = new System.Drawing.Size(429, 353);
            this.AlarmPanel.TabIndex = 12;
            this.AlarmPanel.Visible = false;
            // 
            // timeFrameLbl
            // 
            this.timeFrameLbl.AutoSize = true;
            this.timeFrameLbl.Location = new System.Drawing.Point(302, 38);
            this.timeFrameLbl.Name = "timeFrameLbl";
            this.timeFrameLbl.Size = new System.Drawing.Size(15, 13);
            this.timeFrameLbl.TabIndex = 20;
            this.timeFrameLbl.Text = "in";
            // 
            // lstTimeFrame
            // 
            this.lstTimeFrame.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstTimeFrame.FormattingEnabled = true;
            this.lstTimeFrame.Location = new System.Drawing.Point(320, 35);
            this.lstTimeFrame.Name = "lstTimeFrame";
            this.lstTimeFrame.Size = new System.Drawing.Size(88, 21);
            this.lstTimeFrame.TabIndex = 19;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(20, 104);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(130, 13);
            this.label13.TabIndex = 8;
            this.label13.Text = "Alarm Notification Interval:";
            this.label13.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lstAlarmNotificationInterval
            // 
            this.lstAlarmNotificationInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstAlarmNotificationInterval.FormattingEnabled = true;
            this.lstAlarmNotificationInterval.Location = new System.Drawing.Point(156, 101);
            this.lstAlarmNotificationInterval.Name = "lstAlarmNotificationInterval";
            this.lstAlarmNotificationInterval.Size = new System.Drawing.Size(122, 21);
            this.lstAlarmNotificationInterval.TabIndex = 9;
            // 
            // emailRecipientsBox
            // 
            this.emailRecipientsBox.Location = new System.Drawing.Point(127, 222);
            this.emailRecipientsBox.Name = "emailRecipientsBox";
            this.emailRecipientsBox.Size = new System.Drawing.Size(281, 20);
            this.emailRecipientsBox.TabIndex = 15;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(42, 225);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(85, 13);
            this.label10.TabIndex = 14;
            this.label10.Text = "Email Recipients";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(42, 195);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(71, 13);
            this.label9.TabIndex = 12;
            this.label9.Text = "Email Subject";
            // 
            // emailSubjectBox
            // 
            this.emailSubjectBox.Location = new System.Drawing.Point(127, 192);
            this.emailSubjectBox.Name = "emailSubjectBox";
            this.emailSubjectBox.Size = new System.Drawing.Size(281, 20);
            this.emailSubjectBox.TabIndex = 13;
            // 
            // removeAlarmLinkBtn
            // 
            this.removeAlarmLinkBtn.AutoSize = true;
            this.removeAlarmLinkBtn.Location = new System.Drawing.Point(333, 327);
            this.removeAlarmLinkBtn.Name = "removeAlarmLinkBtn";
            this.removeAlarmLinkBtn.Size = new System.Drawing.Size(76, 13);
            this.removeAlarmLinkBtn.TabIndex = 18;
            this.removeAlarmLinkBtn.TabStop = true;
            this.removeAlarmLinkBtn.Text = "Remove Alarm";
            this.removeAlarmLinkBtn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.removeAlarmLinkBtn_LinkClicked);
            // 
            // disableAlarmBtn
            // 
            this.disableAlarmBtn.AutoSize = true;
            this.disableAlarmBtn.Location = new System.Drawing.Point(252, 327);
            this.disableAlarmBtn.Name = "disableAlarmBtn";
            this.disableAlarmBtn.Size = new System.Drawing.Size(71, 13);
            this.disableAlarmBtn.TabIndex = 17;
            this.disableAlarmBtn.TabStop = true;
            this.disableAlarmBtn.Text = "Disable Alarm";
            this.disableAlarmBtn.Visible = false;
            this.disableAlarmBtn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.disableAlarmBtn_LinkClicked);
            // 
            // disabledMessageLabel
            // 
            this.disabledMessageLabel.AutoSize = true;
            this.disabledMessageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.disabledMessageLabel.ForeColor = System.Drawing.Color.Maroon;
            this.disabledMessageLabel.Location = new System.Drawing.Point(20, 9);
            this.disabledMessageLabel.Name = "disabledMessageLabel";
            this.disabledMessageLabel.Size = new System.Drawing.Size(159, 13);
            this.disabledMessageLabel.TabIndex = 16;
            this.disabledMessageLabel.Text = "Alarm is currently disabled.";
            this.disabledMessageLabel.Visible = false;
            // 
            // emailConfiguredBox
            // 
            this.emailConfiguredBox.Controls.Add(this.editConfigurationLink);
            this.emailConfiguredBox.Controls.Add(this.configurationVerifiedLabel);
            this.emailConfiguredBox.Controls.Add(this.label8);
            this.emailConfiguredBox.Controls.Add(this.configuredEmailServerName);
            this.emailConfiguredBox.Controls.Add(this.label7);
            this.emailConfiguredBox.Location = new System.Drawing.Point(45, 246);
            this.emailConfiguredBox.Name = "emailConfiguredBox";
            this.emailConfiguredBox.Size = new System.Drawing.Size(363, 68);
            this.emailConfiguredBox.TabIndex = 16;
            this.emailConfiguredBox.TabStop = false;
            this.emailConfiguredBox.Visible = false;
            // 
            // editConfigurationLink
            // 
            this.editConfigurationLink.AutoSize = true;
            this.editConfigurationLink.Location = new System.Drawing.Point(6, 49);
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
            this.configurationVerifiedLabel.Location = new System.Drawing.Point(79, 31);
            this.configurationVerifiedLabel.Name = "configurationVerifiedLabel";
            this.configurationVerifiedLabel.Size = new System.Drawing.Size(0, 13);
            this.configurationVerifiedLabel.TabIndex = 3;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 31);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(40, 13);
            this.label8.TabIndex = 2;
            this.label8.Text = "Status:";
            // 
            // configuredEmailServerName
            // 
            this.configuredEmailServerName.AutoSize = true;
            this.configuredEmailServerName.Location = new System.Drawing.Point(79, 12);
            this.configuredEmailServerName.Name = "configuredEmailServerName";
            this.configuredEmailServerName.Size = new System.Drawing.Size(0, 13);
            this.configuredEmailServerName.TabIndex = 1;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 12);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(72, 13);
            this.label7.TabIndex = 0;
            this.label7.Text = "Email Server: ";
            // 
            // emailNotConfiguredBox
            // 
            this.emailNotConfiguredBox.Controls.Add(this.configureEmailNotifications);
            this.emailNotConfiguredBox.Controls.Add(this.noEmailConfigLabel);
            this.emailNotConfiguredBox.Location = new System.Drawing.Point(45, 246);
            this.emailNotConfiguredBox.Name = "emailNotConfiguredBox";
            this.emailNotConfiguredBox.Size = new System.Drawing.Size(333, 69);
            this.emailNotConfiguredBox.TabIndex = 14;
            this.emailNotConfiguredBox.TabStop = false;
            // 
            // configureEmailNotifications
            // 
            this.configureEmailNotifications.AutoSize = true;
            this.configureEmailNotifications.Location = new System.Drawing.Point(6, 44);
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
            this.noEmailConfigLabel.Location = new System.Drawing.Point(6, 16);
            this.noEmailConfigLabel.Name = "noEmailConfigLabel";
            this.noEmailConfigLabel.Size = new System.Drawing.Size(289, 28);
            this.noEmailConfigLabel.TabIndex = 10;
            this.noEmailConfigLabel.Text = "Note: To use email notifications, an outbound email server must first be configure" +
                "d";
            // 
            // EmailCheck
            // 
            this.EmailCheck.AutoSize = true;
            this.EmailCheck.Location = new System.Drawing.Point(23, 166);
            this.EmailCheck.Name = "EmailCheck";
            this.EmailCheck.Size = new System.Drawing.Size(143, 17);
            this.EmailCheck.TabIndex = 11;
            this.EmailCheck.Text = "Enable Email Notification";
            this.EmailCheck.UseVisualStyleBackColor = true;
            // 
            // PopupCheck
            // 
            this.PopupCheck.AutoSize = true;
            this.PopupCheck.Location = new System.Drawing.Point(23, 133);
            this.PopupCheck.Name = "PopupCheck";
            this.PopupCheck.Size = new System.Drawing.Size(135, 17);
            this.PopupCheck.TabIndex = 10;
            this.PopupCheck.Text = "Enable Popup Window";
            this.PopupCheck.UseVisualStyleBackColor = true;
            // 
            // FilterCheck
            // 
            this.FilterCheck.AutoSize = true;
            this.FilterCheck.Location = new System.Drawing.Point(23, 72);
            this.FilterCheck.Name = "FilterCheck";
            this.FilterCheck.Size = new System.Drawing.Size(15, 14);
            this.FilterCheck.TabIndex = 3;
            this.FilterCheck.UseVisualStyleBackColor = true;
            // 
            // FilterEnd
            // 
            this.FilterEnd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FilterEnd.FormattingEnabled = true;
            this.FilterEnd.Items.AddRange(new object[] {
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
            "11:30 pm",
            "12:00 am"});
            this.FilterEnd.Location = new System.Drawing.Point(219, 69);
            this.FilterEnd.Name = "FilterEnd";
            this.FilterEnd.Size = new System.Drawing.Size(80, 21);
            this.FilterEnd.TabIndex = 7;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(204, 72);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(16, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "to";
            // 
            // FilterStart
            // 
            this.FilterStart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FilterStart.FormattingEnabled = true;
            this.FilterStart.Items.AddRange(new object[] {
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
            this.FilterStart.Location = new System.Drawing.Point(121, 69);
            this.FilterStart.Name = "FilterStart";
            this.FilterStart.Size = new System.Drawing.Size(80, 21);
            this.FilterStart.TabIndex = 5;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(39, 72);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(79, 13);
            this.label6.TabIndex = 4;
            this.label6.Text = "Only alarm from";
            // 
            // AlarmValueText
            // 
            this.AlarmValueText.Location = new System.Drawing.Point(219, 35);
            this.AlarmValueText.Name = "AlarmValueText";
            this.AlarmValueText.Size = new System.Drawing.Size(80, 20);
            this.AlarmValueText.TabIndex = 2;
            this.AlarmValueText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.AlarmValueText_KeyPress);
            // 
            // AlarmTypeList
            // 
            this.AlarmTypeList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AlarmTypeList.FormattingEnabled = true;
            this.AlarmTypeList.Items.AddRange(new object[] {
            "is above",
            "is below",
            "increases by",
            "decreases by"});
            this.AlarmTypeList.Location = new System.Drawing.Point(121, 34);
            this.AlarmTypeList.Name = "AlarmTypeList";
            this.AlarmTypeList.Size = new System.Drawing.Size(89, 21);
            this.AlarmTypeList.TabIndex = 1;
            this.AlarmTypeList.SelectedIndexChanged += new System.EventHandler(this.AlarmTypeList_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(21, 37);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(98, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Trigger when value";
            // 
            // EmptyPanel
            // 
            this.EmptyPanel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.EmptyPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.EmptyPanel.Location = new System.Drawing.Point(63, 158);
            this.EmptyPanel.Name = "EmptyPanel";
            this.EmptyPanel.Size = new System.Drawing.Size(393, 330);
            this.EmptyPanel.TabIndex = 15;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(13, 13);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(155, 15);
            this.label11.TabIndex = 16;
            this.label11.Text = "Data Log Configuration";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(12, 114);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(134, 15);
            this.label12.TabIndex = 17;
            this.label12.Text = "Alarm Configuration";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.panel1.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            this.panel1.Location = new System.Drawing.Point(2, 101);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(600, 2);
            this.panel1.TabIndex = 18;
            // 
            // Settings_DataLog
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(509, 556);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.AlarmPanel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.deleteLogAfterList);
            this.Controls.Add(this.lstLoggingInterval);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.EmptyPanel);
            this.Controls.Add(this.alarmTabs);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "Settings_DataLog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Log and Alarm Settings";
            this.AlarmPanel.ResumeLayout(false);
            this.AlarmPanel.PerformLayout();
            this.emailConfiguredBox.ResumeLayout(false);
            this.emailConfiguredBox.PerformLayout();
            this.emailNotConfiguredBox.ResumeLayout(false);
            this.emailNotConfiguredBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
