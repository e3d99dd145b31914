/*
 * A context-form control that mirrors a ChartCreatePanel. It offers a mode selector (index 0 is
 * range placement, other indexes are one-point placement), row and column count lists, and cell
 * size boxes. InitContextPanel copies the panel's values into the controls, and afterwards each
 * control's change handler writes its value back to the linked panel. The size boxes are enabled
 * only in one-point mode.
 */
namespace ValleLia.Commands.General
{
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;
    using System;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public partial class ChartCreateContext : UserControl
    {
        /// <summary>
        /// Linked panel. It stays null until InitContextPanel, and the handlers skip write-back
        /// while it is null.
        /// </summary>
        private ChartCreatePanel panelChartCreate;

        /// <summary>
        /// Fills both count lists with 2 through 10.
        /// </summary>
        public ChartCreateContext()
        {
            this.InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            base.Text = "作図方法";
            int count = 2;
            do
            {
                this.comboBoxWithHeadlineColumnCount.Items.Add(count);
                this.comboBoxWithHeadlineRowCount.Items.Add(count);
                count++;
            }
            while (count <= 10);
            GC.KeepAlive(this);
        }

        public virtual void AcquireParameters()
        {
        }

        /// <summary>
        /// Pushes the chosen column count to the panel; RowCount below does the same for rows.
        /// </summary>
        private void comboBoxWithHeadlineColumnCount_TextChanged(object sender, EventArgs e)
        {
            if (this.panelChartCreate != null)
            {
                this.panelChartCreate.ColumnCount = this.ColumnCount;
            }
            GC.KeepAlive(this);
        }

        private void comboBoxWithHeadlineRowCount_TextChanged(object sender, EventArgs e)
        {
            if (this.panelChartCreate != null)
            {
                this.panelChartCreate.RowCount = this.RowCount;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The base Dispose runs in finally, so it still runs if disposing the components throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void DisposeComponents()
        {
            System.ComponentModel.Container components = this.components;
            if (components != null)
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies values in before linking the panel, so change events raised by these setters find
        /// the field null and write nothing back.
        /// </summary>
        public void InitContextPanel(ChartCreatePanel panel)
        {
            this.RangeChecked = panel.RangeChecked;
            this.ColumnCount = panel.ColumnCount;
            this.RowCount = panel.RowCount;
            this.ColumnSize = panel.ColumnSize;
            this.RowSize = panel.RowSize;
            this.panelChartCreate = panel;
        }

        /// <summary>
        /// Index 0 disables the size boxes; any other index enables them. The panel then gets the
        /// new mode and a CheckedChangedRadio call.
        /// </summary>
        private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            if (this.radioTypeComboBox.Selected == 0)
            {
                this.textBoxWithHeadlineColumnSize.Enabled = false;
                this.textBoxWithHeadlineRowSize.Enabled = false;
            }
            else
            {
                this.textBoxWithHeadlineColumnSize.Enabled = true;
                this.textBoxWithHeadlineRowSize.Enabled = true;
            }
            if (this.panelChartCreate != null)
            {
                this.panelChartCreate.RangeChecked = this.RangeChecked;
                this.panelChartCreate.CheckedChangedRadio();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// True exactly when index 0 is selected. The setter selects 0 or 1 and sets the size
        /// boxes' enabled state to match.
        /// </summary>
        public bool RangeChecked
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool rangeChecked = this.radioTypeComboBox.Selected == 0;
                GC.KeepAlive(this);
                return rangeChecked;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    this.radioTypeComboBox.Selected = 0;
                    this.textBoxWithHeadlineColumnSize.Enabled = false;
                    this.textBoxWithHeadlineRowSize.Enabled = false;
                }
                else
                {
                    this.radioTypeComboBox.Selected = 1;
                    this.textBoxWithHeadlineColumnSize.Enabled = true;
                    this.textBoxWithHeadlineRowSize.Enabled = true;
                }
                GC.KeepAlive(this);
            }
        }

        public int ColumnCount
        {
            get
            {
                int valueInteger = this.comboBoxWithHeadlineColumnCount.ValueInteger;
                GC.KeepAlive(this);
                return valueInteger;
            }
            set
            {
                this.comboBoxWithHeadlineColumnCount.ValueInteger = value;
                GC.KeepAlive(this);
            }
        }

        public int RowCount
        {
            get
            {
                int valueInteger = this.comboBoxWithHeadlineRowCount.ValueInteger;
                GC.KeepAlive(this);
                return valueInteger;
            }
            set
            {
                this.comboBoxWithHeadlineRowCount.ValueInteger = value;
                GC.KeepAlive(this);
            }
        }

        public double ColumnSize
        {
            get
            {
                double valueDouble = this.textBoxWithHeadlineColumnSize.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.textBoxWithHeadlineColumnSize.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double RowSize
        {
            get
            {
                double valueDouble = this.textBoxWithHeadlineRowSize.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                this.textBoxWithHeadlineRowSize.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public virtual void UpdateParameters()
        {
        }

        /// <summary>
        /// Pushes the typed column width to the panel; the row handler below does the same for
        /// RowSize.
        /// </summary>
        private void textBoxWithHeadlineColumnSize_TextChanged(object sender, EventArgs e)
        {
            if (this.panelChartCreate != null)
            {
                this.panelChartCreate.ColumnSize = this.ColumnSize;
            }
            GC.KeepAlive(this);
        }

        private void textBoxWithHeadlineRowSize_TextChanged(object sender, EventArgs e)
        {
            if (this.panelChartCreate != null)
            {
                this.panelChartCreate.RowSize = this.RowSize;
            }
            GC.KeepAlive(this);
        }
    }
}
