/*
 * Provides the settings panel for a chart-creation command: a two-image selector chooses range
 * mode (index 0) or another mode, and four inputs hold column count, row count, column size and
 * row size. AcquireParameters fills these inputs from the application's Parameters store, and
 * UpdateParameters writes them back under the same keys. Leaving range mode, or calling
 * CheckedChangedRadio, raises ButtonPointClick for the owner. Any edit to the four inputs calls
 * CommandOperation.RepeatTemp. Range mode disables the two size inputs, and both the RangeChecked
 * setter and the selector's change handler keep that link.
 */
namespace ValleLia.Commands.General
{
    using static ValleLia.Application;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using System;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;

    public class ChartCreatePanel : UserControl, ICommandChildPanel
    {
        /// <summary>
        /// Index 0 means range mode; any other index, including the initial 2, counts as not range
        /// mode in RangeChecked and in the change handler.
        /// </summary>
        private FlatComboBox radioTypeComboBox;
        private TextBoxWithHeadline textBoxWithHeadlineColumnSize;
        private TextBoxWithHeadline textBoxWithHeadlineRowSize;
        private ComboBoxWithHeadline comboBoxWithHeadlineColumnCount;
        private ComboBoxWithHeadline comboBoxWithHeadlineRowCount;
        private Container components;

        public event EventHandler ButtonPointClick;

        public ChartCreatePanel()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "作図方法";
            // Offers counts 2 through 10, nine entries per list; the defaults 3 and 5 used by
            // AcquireParameters fall inside this list.
            for (int i = 2; i <= 10; i++)
            {
                comboBoxWithHeadlineColumnCount.Items.Add(i);
                comboBoxWithHeadlineRowCount.Items.Add(i);
            }
            // Keeps the panel reachable until construction has finished, as the other members also
            // do at their end.
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // base.Dispose sits in finally so the control itself is still released if
                // disposing the container throws.
                try
                {
                    if (this.components != null)
                    {
                        ((IDisposable)this.components).Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally
                {
                    base.Dispose(disposing);
                }
                return;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Pauses layout while the children are built, and ResumeLayout(false) resumes it without
        /// forcing an immediate layout pass. ApplyResources loads each control's resource values
        /// before the properties set in code.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ChartCreatePanel));
            this.radioTypeComboBox = new FlatComboBox();
            this.textBoxWithHeadlineColumnSize = new TextBoxWithHeadline();
            this.textBoxWithHeadlineRowSize = new TextBoxWithHeadline();
            this.comboBoxWithHeadlineColumnCount = new ComboBoxWithHeadline();
            this.comboBoxWithHeadlineRowCount = new ComboBoxWithHeadline();
            this.SuspendLayout();
            //
            // radioTypeComboBox
            //
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            radioTypeComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.Plane;
            radioTypeComboBox.FlatStyle = false;
            radioTypeComboBox.ItemImageKeyArray = new String[] { "Cmd.General.ChartCreate.TwoPoints", "Cmd.General.ChartCreate.OnePoint" };
            radioTypeComboBox.ItemWidth = 60;
            radioTypeComboBox.Name = "radioTypeComboBox";
            radioTypeComboBox.Selected = 2;
            radioTypeComboBox.ShowImage = true;
            radioTypeComboBox.SelectedChanged += new EventHandler(this.radioTypeComboBox_SelectedChanged);
            //
            // textBoxWithHeadlineColumnSize
            //
            resources.ApplyResources(this.textBoxWithHeadlineColumnSize, "textBoxWithHeadlineColumnSize");
            textBoxWithHeadlineColumnSize.Name = "textBoxWithHeadlineColumnSize";
            textBoxWithHeadlineColumnSize.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
            textBoxWithHeadlineColumnSize.TextChanged += new EventHandler(this.textBoxWithHeadlineColumnSize_TextChanged);
            //
            // textBoxWithHeadlineRowSize
            //
            resources.ApplyResources(this.textBoxWithHeadlineRowSize, "textBoxWithHeadlineRowSize");
            textBoxWithHeadlineRowSize.Name = "textBoxWithHeadlineRowSize";
            textBoxWithHeadlineRowSize.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
            textBoxWithHeadlineRowSize.TextChanged += new EventHandler(this.textBoxWithHeadlineRowSize_TextChanged);
            //
            // comboBoxWithHeadlineColumnCount
            //
            resources.ApplyResources(this.comboBoxWithHeadlineColumnCount, "comboBoxWithHeadlineColumnCount");
            comboBoxWithHeadlineColumnCount.Name = "comboBoxWithHeadlineColumnCount";
            comboBoxWithHeadlineColumnCount.ValueType = ValleLia.Forms.Controls.ValueType.NaturalNumber;
            comboBoxWithHeadlineColumnCount.TextChanged += new EventHandler(this.comboBoxWithHeadlineColumnCount_TextChanged);
            //
            // comboBoxWithHeadlineRowCount
            //
            resources.ApplyResources(this.comboBoxWithHeadlineRowCount, "comboBoxWithHeadlineRowCount");
            comboBoxWithHeadlineRowCount.Name = "comboBoxWithHeadlineRowCount";
            comboBoxWithHeadlineRowCount.ValueType = ValleLia.Forms.Controls.ValueType.NaturalNumber;
            comboBoxWithHeadlineRowCount.TextChanged += new EventHandler(this.comboBoxWithHeadlineRowCount_TextChanged);
            //
            // $this
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            //
            // Parent Controls
            //
            this.Controls.AddRange(new Control[] { this.radioTypeComboBox, comboBoxWithHeadlineRowCount, comboBoxWithHeadlineColumnCount, textBoxWithHeadlineRowSize, textBoxWithHeadlineColumnSize });
            this.Name = "ChartCreatePanel";
            this.ResumeLayout(false);
        }

        protected void OnButtonPointClick(object sender, EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot leave a null to invoke.
            EventHandler handler = ButtonPointClick;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// 範囲指定
        /// </summary>
        public Boolean RangeChecked
        {
            get
            {
                // Only index 0 gives true, so both 1 and 2 read as false.
                Boolean returnValue = (radioTypeComboBox.Selected == 0);
                GC.KeepAlive(this);
                return returnValue;
            }
            set
            {
                // The setter updates the size inputs itself instead of waiting for
                // radioTypeComboBox_SelectedChanged, so the enabled state matches the mode
                // immediately.
                if (value == true)
                {
                    radioTypeComboBox.Selected = 0;
                    textBoxWithHeadlineColumnSize.Enabled = false;
                    textBoxWithHeadlineRowSize.Enabled = false;
                }
                else
                {
                    radioTypeComboBox.Selected = 1;
                    textBoxWithHeadlineColumnSize.Enabled = true;
                    textBoxWithHeadlineRowSize.Enabled = true;
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 列数
        /// </summary>
        public Int32 ColumnCount
        {
            get
            {
                // Reads the number from the combo box's ValueInteger property.
                Int32 returnValue = comboBoxWithHeadlineColumnCount.ValueInteger;
                GC.KeepAlive(this);
                return returnValue;
            }
            set
            {
                comboBoxWithHeadlineColumnCount.ValueInteger = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 行数
        /// </summary>
        public Int32 RowCount
        {
            get
            {
                Int32 returnValue = comboBoxWithHeadlineRowCount.ValueInteger;
                GC.KeepAlive(this);
                return returnValue;
            }
            set
            {
                comboBoxWithHeadlineRowCount.ValueInteger = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 列幅
        /// </summary>
        public Double ColumnSize
        {
            get
            {
                Double returnValue = textBoxWithHeadlineColumnSize.ValueDouble;
                GC.KeepAlive(this);
                return returnValue;
            }
            set
            {
                textBoxWithHeadlineColumnSize.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 行幅
        /// </summary>
        public Double RowSize
        {
            get
            {
                Double returnValue = textBoxWithHeadlineRowSize.ValueDouble;
                GC.KeepAlive(this);
                return returnValue;
            }
            set
            {
                textBoxWithHeadlineRowSize.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public virtual void AcquireParameters()
        {
            String NameKey;
            NameKey = "CmdPanel.General.ChartCreatePanel.RangeChecked";
            // With nothing stored, this gives the non-range mode with the size boxes enabled, 3
            // columns, 5 rows, column size 30 and row size 5.
            this.RangeChecked = Parameters.GetBoolean(NameKey, false);      // 範囲指定
            NameKey = "CmdPanel.General.ChartCreatePanel.ColumnCount";
            this.ColumnCount = Parameters.GetInt32(NameKey, 3);             // 列数
            NameKey = "CmdPanel.General.ChartCreatePanel.RowCount";
            this.RowCount = Parameters.GetInt32(NameKey, 5);                // 行数
            NameKey = "CmdPanel.General.ChartCreatePanel.ColumnSize";
            this.ColumnSize = Parameters.GetDouble(NameKey, 30);            // 列幅
            NameKey = "CmdPanel.General.ChartCreatePanel.RowSize";
            this.RowSize = Parameters.GetDouble(NameKey, 5);                // 行幅
            GC.KeepAlive(this);
        }

        public virtual void UpdateParameters()
        {
            String NameKey;
            NameKey = "CmdPanel.General.ChartCreatePanel.RangeChecked";
            // Each key must match the one read in AcquireParameters; a mismatch means the saved
            // value is never read back and the default returns on the next load.
            Parameters.set_Boolean(NameKey, this.RangeChecked);             // 範囲指定
            NameKey = "CmdPanel.General.ChartCreatePanel.ColumnCount";
            Parameters.set_Int32(NameKey, this.ColumnCount);                // 列数
            NameKey = "CmdPanel.General.ChartCreatePanel.RowCount";
            Parameters.set_Int32(NameKey, this.RowCount);                   // 行数
            NameKey = "CmdPanel.General.ChartCreatePanel.ColumnSize";
            Parameters.set_Double(NameKey, this.ColumnSize);                // 列幅
            NameKey = "CmdPanel.General.ChartCreatePanel.RowSize";
            Parameters.set_Double(NameKey, this.RowSize);                   // 行幅
            GC.KeepAlive(this);
        }

        public void CheckedChangedRadio()
        {
            // Passes null as the event arguments, so ButtonPointClick handlers must not rely on e.
            OnButtonPointClick(this, null);
        }

        private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // Recomputes the mode from the selector the same way the RangeChecked getter does.
            Boolean rangeChecked = (radioTypeComboBox.Selected == 0);
            if (rangeChecked == true)
            {
                textBoxWithHeadlineColumnSize.Enabled = false;
                textBoxWithHeadlineRowSize.Enabled = false;
            }
            else
            {
                textBoxWithHeadlineColumnSize.Enabled = true;
                textBoxWithHeadlineRowSize.Enabled = true;
                // Only a switch away from range mode raises ButtonPointClick; switching into range
                // mode just disables the size inputs.
                OnButtonPointClick(this, null);
            }
        }

        private void comboBoxWithHeadlineColumnCount_TextChanged(object sender, EventArgs e)
        {
            // Every text change in the column count calls CommandOperation.RepeatTemp. The row
            // count and both size inputs do the same, so typing a multi-digit value makes one call
            // per change.
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        private void comboBoxWithHeadlineRowCount_TextChanged(object sender, EventArgs e)
        {
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        private void textBoxWithHeadlineColumnSize_TextChanged(object sender, EventArgs e)
        {
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }

        private void textBoxWithHeadlineRowSize_TextChanged(object sender, EventArgs e)
        {
            CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
        }
    }
}
