/*
 * Edits a tracked device's input scaling: the input type, a sample period and a table of 2 to 16
 * linearization points, each pairing an input value with a display value. LoadFormData copies the
 * device's InputSettings into the controls, and SaveFormData builds a new InputSettings from them
 * and throws if the device rejects it. Changing the input type or the point count reshapes the
 * grid, then manageLinearizationBoundaries pins the first and last input values to the type's
 * range. The capture buttons send one capture command each to the device kept in curDevice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web;
namespace DorlaTra
{
    public class Settings_Input : BaseForm
    {
        private IContainer components = null;

        private Label samplePeriodLbl;
        private Label label1;
        private ComboBox inputList;
        private Label label3;
        private Button btnSave;
        private Button btnCancel;
        private DataGridView linearGridView;
        private Label label6;
        private ComboBox linearList;
        private LinkLabel changePasswordLink;
        private Button btnApply;
        private DataGridViewTextBoxColumn input;
        private DataGridViewTextBoxColumn span;
        private NumericUpDown samplePeriod;
        private Button capture4mAInputBtn;
        private Button capture20mAInputBtn;
        private Button capture1VInputBtn;
        private Button capture5VInputBtn;
        private Button capture10VInputBtn;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// linearList offers the counts 2 to 16, so a point count is always its SelectedIndex plus
        /// 2; samplePeriod accepts 1 to 60.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.changePasswordLink = new System.Windows.Forms.LinkLabel();
            this.linearList = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.linearGridView = new System.Windows.Forms.DataGridView();
            this.input = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.span = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.inputList = new System.Windows.Forms.ComboBox();
            this.samplePeriodLbl = new System.Windows.Forms.Label();
            this.samplePeriod = new System.Windows.Forms.NumericUpDown();
            this.capture4mAInputBtn = new System.Windows.Forms.Button();
            this.capture20mAInputBtn = new System.Windows.Forms.Button();
            this.capture1VInputBtn = new System.Windows.Forms.Button();
            this.capture5VInputBtn = new System.Windows.Forms.Button();
            this.capture10VInputBtn = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.linearGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.samplePeriod)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(15, 352);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(87, 23);
            this.btnSave.TabIndex = 12;
            this.btnSave.Text = "Save Settings";
            this.btnSave.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(189, 352);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 14;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(108, 352);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 13;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            // 
            // changePasswordLink
            // 
            this.changePasswordLink.AutoSize = true;
            this.changePasswordLink.Location = new System.Drawing.Point(165, 18);
            this.changePasswordLink.Name = "changePasswordLink";
            this.changePasswordLink.Size = new System.Drawing.Size(93, 13);
            this.changePasswordLink.TabIndex = 1;
            this.changePasswordLink.TabStop = true;
            this.changePasswordLink.Text = "Change Password";
            this.changePasswordLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.changePasswordLink_LinkClicked);
            // 
            // linearList
            // 
            this.linearList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.linearList.FormattingEnabled = true;
            this.linearList.Items.AddRange(new object[] {
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15",
            "16"});
            this.linearList.Location = new System.Drawing.Point(168, 122);
            this.linearList.Name = "linearList";
            this.linearList.Size = new System.Drawing.Size(121, 21);
            this.linearList.TabIndex = 10;
            this.linearList.SelectedIndexChanged += new System.EventHandler(this.linearList_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 18);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(56, 13);
            this.label6.TabIndex = 40;
            this.label6.Text = "Password:";
            // 
            // linearGridView
            // 
            this.linearGridView.AllowUserToAddRows = false;
            this.linearGridView.AllowUserToDeleteRows = false;
            this.linearGridView.AllowUserToResizeColumns = false;
            this.linearGridView.AllowUserToResizeRows = false;
            this.linearGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.linearGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.input,
            this.span});
            this.linearGridView.Location = new System.Drawing.Point(13, 157);
            this.linearGridView.MultiSelect = false;
            this.linearGridView.Name = "linearGridView";
            this.linearGridView.RowHeadersWidth = 53;
            this.linearGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.linearGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.linearGridView.Size = new System.Drawing.Size(308, 181);
            this.linearGridView.TabIndex = 11;
            this.linearGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.linearGridView_EditingControlShowing);
            // 
            // input
            // 
            this.input.HeaderText = "Input Value";
            this.input.Name = "input";
            this.input.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.input.Width = 125;
            // 
            // span
            // 
            this.span.HeaderText = "Display Value";
            this.span.Name = "span";
            this.span.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.span.Width = 125;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 125);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(150, 13);
            this.label3.TabIndex = 35;
            this.label3.Text = "Number of Linearization Points";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 56);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 13);
            this.label1.TabIndex = 32;
            this.label1.Text = "Select Input:";
            // 
            // inputList
            // 
            this.inputList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.inputList.FormattingEnabled = true;
            this.inputList.Items.AddRange(new object[] {
            "4mA - 20mA",
            "0V - 5V",
            "0V - 10V",
            "Frequency",
            "Pulse"});
            this.inputList.Location = new System.Drawing.Point(168, 56);
            this.inputList.Name = "inputList";
            this.inputList.Size = new System.Drawing.Size(121, 21);
            this.inputList.TabIndex = 2;
            this.inputList.SelectedIndexChanged += new System.EventHandler(this.inputList_SelectedIndexChanged);
            // 
            // samplePeriodLbl
            // 
            this.samplePeriodLbl.AutoSize = true;
            this.samplePeriodLbl.Location = new System.Drawing.Point(12, 91);
            this.samplePeriodLbl.Name = "samplePeriodLbl";
            this.samplePeriodLbl.Size = new System.Drawing.Size(78, 13);
            this.samplePeriodLbl.TabIndex = 33;
            this.samplePeriodLbl.Text = "Sample Period:";
            // 
            // samplePeriod
            // 
            this.samplePeriod.Location = new System.Drawing.Point(168, 89);
            this.samplePeriod.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.samplePeriod.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.samplePeriod.Name = "samplePeriod";
            this.samplePeriod.Size = new System.Drawing.Size(120, 20);
            this.samplePeriod.TabIndex = 9;
            this.samplePeriod.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // capture4mAInputBtn
            // 
            this.capture4mAInputBtn.Location = new System.Drawing.Point(330, 157);
            this.capture4mAInputBtn.Name = "capture4mAInputBtn";
            this.capture4mAInputBtn.Size = new System.Drawing.Size(87, 23);
            this.capture4mAInputBtn.TabIndex = 15;
            this.capture4mAInputBtn.Text = "Capture 4mA";
            this.capture4mAInputBtn.UseVisualStyleBackColor = true;
            this.capture4mAInputBtn.Click += new System.EventHandler(this.capture4mAInputBtn_Click);
            // 
            // capture20mAInputBtn
            // 
            this.capture20mAInputBtn.Location = new System.Drawing.Point(330, 186);
            this.capture20mAInputBtn.Name = "capture20mAInputBtn";
            this.capture20mAInputBtn.Size = new System.Drawing.Size(87, 23);
            this.capture20mAInputBtn.TabIndex = 16;
            this.capture20mAInputBtn.Text = "Capture 20mA";
            this.capture20mAInputBtn.UseVisualStyleBackColor = true;
            this.capture20mAInputBtn.Click += new System.EventHandler(this.capture20mAInputBtn_Click);
            // 
            // capture1VInputBtn
            // 
            this.capture1VInputBtn.Location = new System.Drawing.Point(330, 215);
            this.capture1VInputBtn.Name = "capture1VInputBtn";
            this.capture1VInputBtn.Size = new System.Drawing.Size(87, 23);
            this.capture1VInputBtn.TabIndex = 17;
            this.capture1VInputBtn.Text = "Capture 1V";
            this.capture1VInputBtn.UseVisualStyleBackColor = true;
            this.capture1VInputBtn.Click += new System.EventHandler(this.capture1VInputBtn_Click);
            // 
            // capture5VInputBtn
            // 
            this.capture5VInputBtn.Location = new System.Drawing.Point(330, 244);
            this.capture5VInputBtn.Name = "capture5VInputBtn";
            this.capture5VInputBtn.Size = new System.Drawing.Size(87, 23);
            this.capture5VInputBtn.TabIndex = 18;
            this.capture5VInputBtn.Text = "Capture 5V";
            this.capture5VInputBtn.UseVisualStyleBackColor = true;
            this.capture5VInputBtn.Click += new System.EventHandler(this.capture5VInputBtn_Click);
            // 
            // capture10VInputBtn
            // 
            this.capture10VInputBtn.Location = new System.Drawing.Point(330, 273);
            this.capture10VInputBtn.Name = "capture10VInputBtn";
            this.capture10VInputBtn.Size = new System.Drawing.Size(87, 23);
            this.capture10VInputBtn.TabIndex = 19;
            this.capture10VInputBtn.Text = "Capture 10V";
            this.capture10VInputBtn.UseVisualStyleBackColor = true;
            this.capture10VInputBtn.Click += new System.EventHandler(this.capture10VInputBtn_Click);
            // 
            // Settings_Input
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(429, 384);
            this.ControlBox = false;
            this.Controls.Add(this.capture4mAInputBtn);
            this.Controls.Add(this.capture20mAInputBtn);
            this.Controls.Add(this.capture1VInputBtn);
            this.Controls.Add(this.capture5VInputBtn);
            this.Controls.Add(this.capture10VInputBtn);
            this.Controls.Add(this.samplePeriod);
            this.Controls.Add(this.samplePeriodLbl);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.changePasswordLink);
            this.Controls.Add(this.linearList);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.linearGridView);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.inputList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "Settings_Input";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Scale Settings";
            ((System.ComponentModel.ISupportInitialize)(this.linearGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.samplePeriod)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Set by LoadFormData and used later by the password link and the capture buttons.
        /// </summary>
        private TrackedDevice curDevice = null;

        /// <summary>
        /// These start at the 4 mA to 20 mA range because inputList starts on that item;
        /// inputList_SelectedIndexChanged rewrites both.
        /// </summary>
        private int minLinearizationValue = 4;
        private int maxLinearizationValue = 20;

        public Settings_Input()
        {
            InitializeComponent();
            // This fires inputList_SelectedIndexChanged while the grid is still empty, so only the
            // bounds and the sample period visibility change.
            inputList.SelectedIndex = 0;

            FormClosed += new FormClosedEventHandler(OnBaseFormClosed);
            VisibleChanged += new EventHandler(OnBaseFormVisibleChanged);

            btnSave.Click += new EventHandler(btnSave_Click);
            btnCancel.Click += new EventHandler(btnCancel_Click);
            btnApply.Click += new EventHandler(btnApply_Click);

        }






        protected override void LoadFormData(TrackedDevice device)
        {
            curDevice = device;
            // When ProductType is null, inputList keeps its current Enabled state.
            if (device.ProductType != null)
            {
                inputList.Enabled = device.ProductVersion != null
                    && device.ProductVersion.AllowInputSelection;
            }

            InputSettings settings = device.GetInputSettings();
            if (settings != null)
            {
                // UNKNOWN_MIN leaves the index already chosen. The cast relies on the inputList
                // items being in the same order as the SelectedInputEnum values.
                if (settings.SelectedInput != SelectedInputEnum.UNKNOWN_MIN)
                    inputList.SelectedIndex = (int)settings.SelectedInput;
                // NumericUpDown.Value throws for values outside Minimum and Maximum, so a stored
                // period outside 1 to 60 is ignored and the current value stays.
                if (settings.SamplePeriod >= samplePeriod.Minimum && settings.SamplePeriod <= samplePeriod.Maximum)
                    samplePeriod.Value = settings.SamplePeriod;

                // The count is limited to the points actually stored and then clamped to 2 to 16;
                // for example 5 stored points select index 3, which shows "5".
                int numPoints = settings.NumberOfLinearizationPoints;
                if (settings.LinearizationPoints.Count < numPoints) numPoints = settings.LinearizationPoints.Count;
                if (numPoints < 2) numPoints = 2;
                if (numPoints > 16) numPoints = 16;

                // If the grid is empty, the linearList handler this may fire leaves it alone, so
                // the rows come only from the loop below.
                linearList.SelectedIndex = numPoints - 2;
              
                for (int i = 0; i < numPoints; i++)
                {
                    LinearizationPoint point = settings.LinearizationPoints[i];
                    linearGridView.Rows.Add(new object[] { point.InputValue, point.DisplayValue });
                }
                // Runs after the rows exist so the first and last inputs are overwritten with the
                // current type's range.
                manageLinearizationBoundaries();
            }
            else
            {
                throw new ApplicationException("Unable to load scale settings.");
            }
        }

        protected override void SaveFormData(TrackedDevice device)
        {
            InputSettings settings = new InputSettings();
            // Inverse of the cast in LoadFormData, so the list order must match the enum here as
            // well.
            settings.SelectedInput = (SelectedInputEnum)inputList.SelectedIndex;
            settings.SamplePeriod = (int)samplePeriod.Value;
            settings.NumberOfLinearizationPoints = linearList.SelectedIndex + 2;
            // Every grid row is saved, and the row count always equals the selected point count
            // because linearList_SelectedIndexChanged keeps them in step. A null cell converts to
            // 0.
            for (int i = 0; i < linearGridView.Rows.Count; i++)
            {
                LinearizationPoint point = new LinearizationPoint();
                point.InputValue = (float)Convert.ToDouble(linearGridView.Rows[i].Cells[0].Value);
                point.DisplayValue = (float)Convert.ToDouble(linearGridView.Rows[i].Cells[1].Value);
                settings.LinearizationPoints.Add(point);
            }

            // A failed save is thrown, so the caller reports it and keeps the dialog open.
            if (!device.SaveInputSettings(settings))
            {
                throw new ApplicationException("Unable to save settings.");
            }
        }

        /// <summary>
        /// The first row's input is set to the minimum and made read-only. The last row's input is
        /// set to the maximum and is read-only except for frequency and pulse inputs, where the top
        /// of the range can still be edited. Middle rows stay editable, and every row header shows
        /// its 1-based number.
        /// </summary>
        private void manageLinearizationBoundaries()
        {
            for (int i = 0; i < linearGridView.Rows.Count; i++)
            {
                bool selRead = false;
                if (i == 0)
                {
                    selRead = true;
                    linearGridView.Rows[i].Cells[0].Value = minLinearizationValue;
                }
                else if (i == linearGridView.Rows.Count - 1)
                {
                    if (inputList.SelectedIndex == (int)SelectedInputEnum.INPUT_FREQ || inputList.SelectedIndex == (int)SelectedInputEnum.INPUT_PULSE)
                        selRead = false;
                    else
                        selRead = true;
                    linearGridView.Rows[i].Cells[0].Value = maxLinearizationValue;
                }
                if (selRead)
                {
                    linearGridView.Rows[i].Cells[0].ReadOnly = true;
                    linearGridView.Rows[i].Cells[0].Style.BackColor = System.Drawing.Color.LightGray;
                }
                else
                {
                    linearGridView.Rows[i].Cells[0].ReadOnly = false;
                    linearGridView.Rows[i].Cells[0].Style.BackColor = System.Drawing.Color.White;
                }
                linearGridView.Rows[i].HeaderCell.Value = (i + 1).ToString();
            }
        }

        private void linearList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The last row is taken out, rows are added or removed before it, and then it is put
            // back, so the last point keeps its display value. From 4 rows to 6: remove last (3),
            // add two zero rows (5), re-add (6). From 5 to 3: remove last (4), RemoveAt(3) and
            // RemoveAt(2) (2), re-add (3).
            int val = linearList.SelectedIndex + 2;
            int currentCount = linearGridView.Rows.Count;
            // An empty grid means no settings are loaded yet, so there is no last row to move.
            if (currentCount > 0)
            {
                DataGridViewRow lastRow = linearGridView.Rows[linearGridView.Rows.Count - 1];
                linearGridView.Rows.Remove(lastRow);
                if (val > currentCount)
                    for (int i = 0; i < val - currentCount; i++)
                        linearGridView.Rows.Add(new object[] { 0, 0 });
                else
                    for (int i = (currentCount - 1); i > val - 1; i--)
                        linearGridView.Rows.RemoveAt(i - 1);
                linearGridView.Rows.Add(lastRow);
                manageLinearizationBoundaries();
            }
        }

        private void inputList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The sample period is hidden by default and shown again only for the pulse input.
            samplePeriodLbl.Visible = samplePeriod.Visible = false;
            switch (inputList.SelectedIndex)
            {
                case (int)SelectedInputEnum.INPUT_4mA_20mA:
                    {
                        minLinearizationValue = 4;
                        maxLinearizationValue = 20;
                        break;
                    }
                case (int)SelectedInputEnum.INPUT_0V_5V:
                    {
                        minLinearizationValue = 0;
                        maxLinearizationValue = 5;
                        break;
                    }
                case (int)SelectedInputEnum.INPUT_0V_10V:
                    {
                        minLinearizationValue = 0;
                        maxLinearizationValue = 10;
                        break;
                    }
                case (int)SelectedInputEnum.INPUT_FREQ:
                    {
                        minLinearizationValue = 0;
                        maxLinearizationValue = 30000;
                        break;
                    }
                case (int)SelectedInputEnum.INPUT_PULSE:
                    {
                        samplePeriodLbl.Visible = samplePeriod.Visible = true;
                        minLinearizationValue = 0;
                        maxLinearizationValue = 3500;
                        break;
                    }
            }
            // Re-pins the end inputs to the new range; middle values the user typed are kept as
            // they are.
            manageLinearizationBoundaries();
        }

        private void changePasswordLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // No device has been loaded yet, so there is nothing to open the password dialog for.
            if (curDevice != null)
            {
                ChangePassword dlg = new ChangePassword();
                dlg.LoadForm(curDevice);
                dlg.ShowDialog();
            }
        }

        private void captureClick(CommandTypeEnum command)
        {
            try
            {
                // The whole form is disabled while the device command runs, and the finally block
                // re-enables it even if CaptureValue throws.
                this.Enabled = false;
                if (!curDevice.CaptureValue(command))
                {
                    MessageBox.Show("Unable to capture value.");
                }
            }
            finally
            {
                this.Enabled = true;
            }
        }

        private void capture1VInputBtn_Click(object sender, EventArgs e)
        {
            captureClick(CommandTypeEnum.CAPTURE_1V_INPUT);
        }

        private void capture5VInputBtn_Click(object sender, EventArgs e)
        {
            captureClick(CommandTypeEnum.CAPTURE_5V_INPUT);
        }

        private void capture10VInputBtn_Click(object sender, EventArgs e)
        {
            captureClick(CommandTypeEnum.CAPTURE_10V_INPUT);
        }

        private void capture4mAInputBtn_Click(object sender, EventArgs e)
        {
            captureClick(CommandTypeEnum.CAPTURE_4mA_INPUT);
        }

        private void capture20mAInputBtn_Click(object sender, EventArgs e)
        {
            captureClick(CommandTypeEnum.CAPTURE_20mA_INPUT);
        }

        private void cell_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits, backspace and the decimal point get through, so a minus sign cannot be
            // typed.
            if (!Char.IsDigit(e.KeyChar) && e.KeyChar != '\b' && e.KeyChar != '.')
                e.Handled = true;
        }

        private void linearGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Both grid columns are text box columns, so the editing control is a TextBox.
            TextBox tb = e.Control as TextBox;
            // The grid reuses its text box, so the filter is attached only once.
            tb.KeyPress -= new KeyPressEventHandler(cell_KeyPress);
            tb.KeyPress += new KeyPressEventHandler(cell_KeyPress);
        }

        

    }
}
