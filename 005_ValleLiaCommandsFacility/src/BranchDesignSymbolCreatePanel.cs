/*
 * A WinForms panel that edits two lengths, a two-item route type and an either-or choice between
 * two radio buttons. These are exposed through the Length0, Length1, SingleRouteMode and
 * AllTrackerMode properties. AcquireParameters loads those properties from the application's
 * Parameters store, with defaults, and UpdateParameters writes them back under the same keys. When
 * given another panel of this type, the constructor copies that panel's values and moves its own
 * controls into a second band below the first. Each change handler then mirrors the new value into
 * that panel. Length and radio changes raise TrackerChanged, while route-type changes raise
 * ClearTrackerChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using Point = System.Drawing.Point;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
    public class BranchDesignSymbolCreatePanel : UserControl, ICommandChildPanel
    {
        private IContainer components;

        private FlatComboBox flatComboBox;

        private RadioButton radioButtonAll;

        private Label label1;

        private RadioButton radioButtonAlone;

        private ComboBoxWithHeadline comboBoxWithHeadlineLength1;

        private ComboBoxWithHeadline comboBoxWithHeadlineLength0;

        /// <summary>
        /// Optional panel of the same type, passed to the constructor. When it is not null, its
        /// values are copied in during construction, and every change made here is written back
        /// into it so the two stay in step.
        /// </summary>
        private BranchDesignSymbolCreatePanel ribbonPanel;

        public double Length0
        {
            get
            {
                double valueDouble = comboBoxWithHeadlineLength0.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                comboBoxWithHeadlineLength0.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double Length1
        {
            get
            {
                double valueDouble = comboBoxWithHeadlineLength1.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }
            set
            {
                comboBoxWithHeadlineLength1.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Maps the route-type selection to a flag: index 0 reads as true and any other index reads
        /// as false. Setting true selects index 0, and setting false selects index 1.
        /// </summary>
        public bool SingleRouteMode
        {
            get
            {
                if (flatComboBox.Selected == 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    flatComboBox.Selected = 0;
                }
                else
                {
                    flatComboBox.Selected = 1;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The setter writes both buttons, so radioButtonAlone always ends up opposite to the
        /// value. The getter reads only radioButtonAll.
        /// </summary>
        public bool AllTrackerMode
        {
            get
            {
                bool @checked = radioButtonAll.Checked;
                GC.KeepAlive(this);
                return @checked;
            }
            set
            {
                radioButtonAll.Checked = value;
                radioButtonAlone.Checked = !value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ductMode chooses between the duct and pipe image keys for the two route-type items.
        /// ribbonPanel may be null, in which case no values are copied and the layout is left as
        /// designed.
        /// </summary>
        public BranchDesignSymbolCreatePanel(BranchDesignSymbolCreatePanel ribbonPanel, bool ductMode)
        {
            bool constructed = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                // The list is cleared before exactly two items are added, so their indices are 0
                // and 1, matching what SingleRouteMode reads and writes.
                this.flatComboBox.ClearButtonItem();
                if (ductMode)
                {
                    this.flatComboBox.AddButtonItem(0, 0, "", "BranchDesignSymbolRouteType0.Duct");
                    this.flatComboBox.AddButtonItem(1, 0, "", "BranchDesignSymbolRouteType1.Duct");
                }
                else
                {
                    this.flatComboBox.AddButtonItem(0, 0, "", "BranchDesignSymbolRouteType0.Pipe");
                    this.flatComboBox.AddButtonItem(1, 0, "", "BranchDesignSymbolRouteType1.Pipe");
                }
                // Fills both length lists with 1.0 through 20.0; the loop stops once length reaches
                // 21.0, giving 20 entries each.
                double length = 1.0;
                do
                {
                    this.comboBoxWithHeadlineLength0.Items.Add(length);
                    this.comboBoxWithHeadlineLength1.Items.Add(length);
                    length += 1.0;
                }
                while (length < 21.0);
                // The reference is stored before the values below are copied. Any change handlers
                // fired by those assignments therefore already see ribbonPanel and write the same
                // values straight back into it.
                this.ribbonPanel = ribbonPanel;
                if (ribbonPanel != null)
                {
                    this.comboBoxWithHeadlineLength0.ValueDouble = ribbonPanel.comboBoxWithHeadlineLength0.ValueDouble;
                    this.comboBoxWithHeadlineLength1.ValueDouble = ribbonPanel.comboBoxWithHeadlineLength1.ValueDouble;
                    this.SingleRouteMode = ribbonPanel.SingleRouteMode;
                    this.AllTrackerMode = ribbonPanel.AllTrackerMode;
                    // Each control keeps its own Y but is shifted down by the panel's current
                    // height, and it takes its X from the route-type picker. This lines the
                    // lengths and label up in the picker's column in a second band. For example,
                    // with Height 80, a label at Y 10 moves to Y 90.
                    Point location = this.comboBoxWithHeadlineLength0.Location;
                    Point location2 = this.flatComboBox.Location;
                    int y = this.Height + location.Y;
                    Point point = new Point(location2.X, y);
                    this.comboBoxWithHeadlineLength0.Location = point;
                    Point location3 = this.comboBoxWithHeadlineLength1.Location;
                    Point location4 = this.flatComboBox.Location;
                    int y2 = this.Height + location3.Y;
                    Point point2 = new Point(location4.X, y2);
                    this.comboBoxWithHeadlineLength1.Location = point2;
                    Point location5 = this.label1.Location;
                    Point location6 = this.flatComboBox.Location;
                    int y3 = this.Height + location5.Y;
                    Point point3 = new Point(location6.X, y3);
                    this.label1.Location = point3;
                    // The radio buttons keep their own X but move left by the picker's width. For
                    // example, with X 150 and width 60 the new X is 90, and Y shifts down by
                    // Height as above.
                    Point location7 = this.radioButtonAll.Location;
                    Point location8 = this.radioButtonAll.Location;
                    int y4 = this.Height + location7.Y;
                    int width = this.flatComboBox.Width;
                    Point point4 = new Point(location8.X - width, y4);
                    this.radioButtonAll.Location = point4;
                    Point location9 = this.radioButtonAlone.Location;
                    Point location10 = this.radioButtonAlone.Location;
                    int y5 = this.Height + location9.Y;
                    int width2 = this.flatComboBox.Width;
                    Point point5 = new Point(location10.X - width2, y5);
                    this.radioButtonAlone.Location = point5;
                    // The height is doubled only after every move, because each move reads Height.
                    // Doubling it first would push the controls twice as far down.
                    this.Height *= 2;
                }
                base.Text = "結合方法";
                constructed = true;
            }
            finally
            {
                // constructed is set only as the last step, so any exception during construction disposes
                // the partly built control before the exception leaves the constructor.
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BranchDesignSymbolCreatePanel));
            this.flatComboBox = new FlatComboBox();
            this.radioButtonAll = new RadioButton();
            this.label1 = new Label();
            this.radioButtonAlone = new RadioButton();
            this.comboBoxWithHeadlineLength1 = new ComboBoxWithHeadline();
            this.comboBoxWithHeadlineLength0 = new ComboBoxWithHeadline();
            this.SuspendLayout();
            resources.ApplyResources(this.flatComboBox, "flatComboBox");
            this.flatComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDown | FlatComboBox.DropDownStyleFlags.List;
            this.flatComboBox.FlatStyle = false;
            this.flatComboBox.ItemImageKeyArray = new string[0];
            this.flatComboBox.ItemWidth = 60;
            this.flatComboBox.LargeImage = true;
            this.flatComboBox.Name = "flatComboBox";
            this.flatComboBox.Selected = 0;
            this.flatComboBox.ShowImage = true;
            this.flatComboBox.ShowText = false;
            this.flatComboBox.Vertical = true;
            this.flatComboBox.SelectedChanged += new EventHandler(this.flatComboBox_SelectedChanged);
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new EventHandler(this.radioButtonAll_CheckedChanged);
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.radioButtonAlone, "radioButtonAlone");
            this.radioButtonAlone.Name = "radioButtonAlone";
            this.radioButtonAlone.TabStop = true;
            this.radioButtonAlone.UseVisualStyleBackColor = true;
            this.radioButtonAlone.CheckedChanged += new EventHandler(this.radioButtonAlone_CheckedChanged);
            resources.ApplyResources(this.comboBoxWithHeadlineLength1, "comboBoxWithHeadlineLength1");
            this.comboBoxWithHeadlineLength1.Name = "comboBoxWithHeadlineLength1";
            this.comboBoxWithHeadlineLength1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineLength1.TextChanged += new EventHandler(this.comboBoxWithHeadlineLength1_TextChanged);
            resources.ApplyResources(this.comboBoxWithHeadlineLength0, "comboBoxWithHeadlineLength0");
            this.comboBoxWithHeadlineLength0.Name = "comboBoxWithHeadlineLength0";
            this.comboBoxWithHeadlineLength0.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineLength0.TextChanged += new EventHandler(this.comboBoxWithHeadlineLength0_TextChanged);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBoxWithHeadlineLength0);
            this.Controls.Add(this.comboBoxWithHeadlineLength1);
            this.Controls.Add(this.radioButtonAlone);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.radioButtonAll);
            this.Controls.Add(this.flatComboBox);
            this.Name = "BranchDesignSymbolCreatePanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Base disposal sits in finally, so it still runs if disposing components throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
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

        public event EventHandler ClearTrackerChanged;

        /// <summary>
        /// The delegate is copied to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation. The original sender and args are passed through
        /// unchanged.
        /// </summary>
        protected void raise_ClearTrackerChanged(object value0, EventArgs value1)
        {
            EventHandler clearTrackerChangedEvent = this.ClearTrackerChanged;
            if (clearTrackerChangedEvent != null)
            {
                clearTrackerChangedEvent(value0, value1);
            }
        }

        public event EventHandler TrackerChanged;

        /// <summary>
        /// Uses the same local-copy pattern as raise_ClearTrackerChanged. It is raised for length
        /// and radio-button changes.
        /// </summary>
        protected void raise_TrackerChanged(object value0, EventArgs value1)
        {
            EventHandler trackerChangedEvent = this.TrackerChanged;
            if (trackerChangedEvent != null)
            {
                trackerChangedEvent(value0, value1);
            }
        }

        /// <summary>
        /// The second argument of each Get call is the value used when the key is absent: 5.0 and
        /// 7.0 for the lengths, and true for both flags. Setting the properties can fire the change
        /// handlers, which push the values into ribbonPanel and raise the panel's events.
        /// </summary>
        public virtual void AcquireParameters()
        {
            string text = "CmdPanel.Facility.BranchDesignSymbolCreatePanel.Length0";
            this.Length0 = Parameters.GetDouble(text, 5.0);
            string length1Key = "CmdPanel.Facility.BranchDesignSymbolCreatePanel.Length1";
            this.Length1 = Parameters.GetDouble(length1Key, 7.0);
            string singleRouteModeKey = "CmdPanel.Facility.BranchDesignSymbolCreatePanel.SingleRouteMode";
            this.SingleRouteMode = Parameters.GetBoolean(singleRouteModeKey, true);
            string allTrackerModeKey = "CmdPanel.Facility.BranchDesignSymbolCreatePanel.AllTrackerMode";
            this.AllTrackerMode = Parameters.GetBoolean(allTrackerModeKey, true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes to the same four keys that AcquireParameters reads, so the next load restores
        /// what the user left in the panel.
        /// </summary>
        public virtual void UpdateParameters()
        {
            string text = "CmdPanel.Facility.BranchDesignSymbolCreatePanel.Length0";
            Parameters.set_Double(text, this.Length0);
            string length1Key = "CmdPanel.Facility.BranchDesignSymbolCreatePanel.Length1";
            Parameters.set_Double(length1Key, this.Length1);
            string singleRouteModeKey = "CmdPanel.Facility.BranchDesignSymbolCreatePanel.SingleRouteMode";
            Parameters.set_Boolean(singleRouteModeKey, this.SingleRouteMode);
            string allTrackerModeKey = "CmdPanel.Facility.BranchDesignSymbolCreatePanel.AllTrackerMode";
            Parameters.set_Boolean(allTrackerModeKey, this.AllTrackerMode);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The value is pushed into ribbonPanel before TrackerChanged is raised, so listeners run
        /// after both panels agree. The sender is the combo box, not this panel.
        /// </summary>
        private void comboBoxWithHeadlineLength0_TextChanged(object sender, EventArgs e)
        {
            if (ribbonPanel != null)
            {
                ribbonPanel.Length0 = this.Length0;
            }
            this.raise_TrackerChanged(sender, e);
        }

        /// <summary>
        /// Works the same way as the Length0 handler, but for the second length.
        /// </summary>
        private void comboBoxWithHeadlineLength1_TextChanged(object sender, EventArgs e)
        {
            if (ribbonPanel != null)
            {
                ribbonPanel.Length1 = this.Length1;
            }
            this.raise_TrackerChanged(sender, e);
        }

        /// <summary>
        /// Forwards AllTrackerMode, which is read from radioButtonAll, rather than this button's
        /// own state.
        /// </summary>
        private void radioButtonAll_CheckedChanged(object sender, EventArgs e)
        {
            if (ribbonPanel != null)
            {
                ribbonPanel.AllTrackerMode = this.AllTrackerMode;
            }
            this.raise_TrackerChanged(sender, e);
        }

        /// <summary>
        /// Also forwards AllTrackerMode from radioButtonAll. As a result, whichever button raised
        /// the event, ribbonPanel receives the same flag.
        /// </summary>
        private void radioButtonAlone_CheckedChanged(object sender, EventArgs e)
        {
            if (this.ribbonPanel != null)
            {
                this.ribbonPanel.AllTrackerMode = this.AllTrackerMode;
            }
            this.raise_TrackerChanged(sender, e);
        }

        /// <summary>
        /// A route-type change raises ClearTrackerChanged instead of TrackerChanged, so listeners
        /// can tell it apart from a length or radio change.
        /// </summary>
        private void flatComboBox_SelectedChanged(object sender, EventArgs e)
        {
            if (ribbonPanel != null)
            {
                ribbonPanel.SingleRouteMode = this.SingleRouteMode;
            }
            this.raise_ClearTrackerChanged(sender, e);
        }
    }
}
