/*
 * Hosts the length, direction and section settings panel for the cut-length command and saves
 * those settings to the application's Parameters store. The constructor picks the layout from a
 * CutlengthM.PanelMode. Duct mode shows a drop-down of saved lengths, and the other modes show a
 * free text box with real/center length radios. AcquireParameters loads the settings into the
 * controls through the public properties, and UpdateParameters writes them back. Both build the
 * same keys and add a mode-specific suffix, so each mode keeps its own stored values. In Duct
 * mode, both methods also load or store the length history list.
 */
namespace ValleLia.Commands.Facility
{
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using CheckBox = System.Windows.Forms.CheckBox;
    using RadioButton = System.Windows.Forms.RadioButton;

    /// <summary>
    /// Exposes every setting as a property that wraps a child control. Nearly every member ends
    /// with GC.KeepAlive(this), which keeps the panel reachable until that point in the call.
    /// </summary>
    public class CutlengthMPanel2 : UserControl, ICommandChildPanel
    {
        private IContainer components;
        private CheckBox checkBoxRev;
        private TextBoxWithHeadline textBoxWithHeadlineLength;
        private RadioButton radioButtonRealLength;
        private RadioButton radioButtonCenterLength;
        private RadioButton radioButtonOtherSection;
        private RadioButton radioButtonDirectSection;
        private Panel panel1;
        /// <summary>
        /// Holds the cap on the number of lengths kept in the drop-down and stored as LengthList
        /// keys. The constructor sets it to 20.
        /// </summary>
        private int maxlengthHistory;
        private ValueBox comboBoxWithHeadlineLength;
        /// <summary>
        /// Set once in the constructor. Length, DivideCenterLength and the load and save methods
        /// all branch on this value.
        /// </summary>
        private CutlengthM.PanelMode mode;

        /// <summary>
        /// Raised whenever the center-length radio changes its checked state, in either direction.
        /// </summary>
        public event EventHandler DivideCenterLengthChanged;

        public CutlengthMPanel2(CutlengthM.PanelMode mode)
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "作図設定";
            this.mode = mode;
            // Duct mode hides the text box and both length radios, leaving the drop-down as the
            // only length input. The other modes hide the drop-down instead, shrink the panel to
            // the radios, and move the section group to the left edge.
            if (mode == CutlengthM.PanelMode.Duct)
            {
                this.radioButtonRealLength.Visible = false;
                this.radioButtonCenterLength.Visible = false;
                this.textBoxWithHeadlineLength.Visible = false;
                this.Width = this.Width / 2;
            }
            else
            {
                this.comboBoxWithHeadlineLength.Visible = false;
                this.Width = this.radioButtonRealLength.Left + this.radioButtonCenterLength.Left + this.radioButtonCenterLength.Width;
                this.panel1.Location = new Point(0, this.panel1.Location.Y);
            }
            // Assigned after InitializeComponent, so the history cap is in place before
            // AcquireLengthHistory or AddlengthHistory can run.
            this.maxlengthHistory = 20;
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CutlengthMPanel2));
            this.checkBoxRev = new CheckBox();
            this.textBoxWithHeadlineLength = new TextBoxWithHeadline();
            this.radioButtonRealLength = new RadioButton();
            this.radioButtonCenterLength = new RadioButton();
            this.radioButtonOtherSection = new RadioButton();
            this.radioButtonDirectSection = new RadioButton();
            this.panel1 = new Panel();
            this.comboBoxWithHeadlineLength = new ValueBox();
            this.panel1.SuspendLayout();
            base.SuspendLayout();
            resources.ApplyResources(this.checkBoxRev, "checkBoxRev");
            this.checkBoxRev.Name = "checkBoxRev";
            this.checkBoxRev.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.textBoxWithHeadlineLength, "textBoxWithHeadlineLength");
            this.textBoxWithHeadlineLength.DropDownMaximumHeight = 0x177;
            this.textBoxWithHeadlineLength.ItemHeight = 20;
            this.textBoxWithHeadlineLength.MaxLength = 0x17;
            this.textBoxWithHeadlineLength.Name = "textBoxWithHeadlineLength";
            this.textBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.DoubleType;
            resources.ApplyResources(this.radioButtonRealLength, "radioButtonRealLength");
            this.radioButtonRealLength.Checked = true;
            this.radioButtonRealLength.Name = "radioButtonRealLength";
            this.radioButtonRealLength.TabStop = true;
            this.radioButtonRealLength.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.radioButtonCenterLength, "radioButtonCenterLength");
            this.radioButtonCenterLength.Name = "radioButtonCenterLength";
            this.radioButtonCenterLength.UseVisualStyleBackColor = true;
            this.radioButtonCenterLength.CheckedChanged += new EventHandler(this.radioButtonCenterLength_CheckedChanged);
            resources.ApplyResources(this.radioButtonOtherSection, "radioButtonOtherSection");
            this.radioButtonOtherSection.Name = "radioButtonOtherSection";
            this.radioButtonOtherSection.UseVisualStyleBackColor = true;
            this.radioButtonOtherSection.CheckedChanged += new EventHandler(this.radioButtonOtherSection_CheckedChanged);
            resources.ApplyResources(this.radioButtonDirectSection, "radioButtonDirectSection");
            this.radioButtonDirectSection.Checked = true;
            this.radioButtonDirectSection.Name = "radioButtonDirectSection";
            this.radioButtonDirectSection.TabStop = true;
            this.radioButtonDirectSection.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.radioButtonDirectSection);
            this.panel1.Controls.Add(this.radioButtonOtherSection);
            this.panel1.Name = "panel1";
            resources.ApplyResources(this.comboBoxWithHeadlineLength, "comboBoxWithHeadlineLength");
            this.comboBoxWithHeadlineLength.DropDownMaximumHeight = 350;
            this.comboBoxWithHeadlineLength.Name = "comboBoxWithHeadlineLength";
            this.comboBoxWithHeadlineLength.Style = ValueBoxStyle.DropDownList;
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.Controls.Add(this.comboBoxWithHeadlineLength);
            base.Controls.Add(this.panel1);
            base.Controls.Add(this.radioButtonCenterLength);
            base.Controls.Add(this.radioButtonRealLength);
            base.Controls.Add(this.textBoxWithHeadlineLength);
            base.Controls.Add(this.checkBoxRev);
            base.Name = "CutlengthMPanel2";
            this.panel1.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Rebuilds the drop-down from the stored keys LengthList0, LengthList1 and so on. Reading
        /// stops at the first missing index. If only keys 0, 1 and 3 exist, then only 0 and 1 are
        /// read.
        /// </summary>
        public void AcquireLengthHistory()
        {
            this.comboBoxWithHeadlineLength.Items.Clear();
            for (int i = 0; i < this.maxlengthHistory && Parameters.ContainsKey("CmdPanel.General.CutlengthMPanel2.LengthList" + i); i++)
            {
                double savedLength = Parameters.GetDouble("CmdPanel.General.CutlengthMPanel2.LengthList" + i, 0.0);
                // A stored zero is skipped, but reading continues with the next index, so one zero
                // does not cut off the rest of the list.
                if (savedLength != 0.0)
                {
                    this.comboBoxWithHeadlineLength.Items.Add(savedLength);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Loads saved settings into the controls for the current mode. SpiralDuct uses the ".Duct"
        /// suffix, ElBusDuct uses ".ElBusDuct" with a default of 3000, and Duct uses ".RectDuct"
        /// with a default of 910. Any other mode uses no suffix and a default of 4000.
        /// </summary>
        public virtual void AcquireParameters()
        {
            string str = "";
            double length = 4000.0;
            switch (this.mode)
            {
                case CutlengthM.PanelMode.SpiralDuct:
                    str = ".Duct";
                    break;

                case CutlengthM.PanelMode.ElBusDuct:
                    str = ".ElBusDuct";
                    length = 3000.0;
                    break;

                case CutlengthM.PanelMode.Duct:
                    str = ".RectDuct";
                    length = 910.0;
                    // Runs before the Length property is set, so the saved length is assigned
                    // after the drop-down has been filled.
                    this.AcquireLengthHistory();
                    break;
            }
            this.SelectedRev = Parameters.GetBoolean("CmdPanel.General.CutlengthMPanel2.SelectedRev" + str, false);
            this.Length = Parameters.GetDouble("CmdPanel.General.CutlengthMPanel2.Length" + str, length);
            this.DivideCenterLength = Parameters.GetBoolean("CmdPanel.General.CutlengthMPanel2.DivideCenterLength" + str, false);
            // If no SelectedSection key exists for this suffix, the value of the SelectedOnly key
            // is used, which itself defaults to false.
            this.SelectedSection = Parameters.GetBoolean("CmdPanel.General.CutlengthMPanel2.SelectedSection" + str, Parameters.GetBoolean("CmdPanel.General.CutlengthMPanel2.SelectedOnly" + str, false));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Merges new lengths into the drop-down, trims the list to the cap, and reselects the
        /// current length. Each value not already present goes to the top, so later entries in
        /// lengthList end up above earlier ones. Example: items [910, 1820] and input [600, 910]
        /// give [600, 910, 1820].
        /// </summary>
        public void AddlengthHistory(List<double> lengthList)
        {
            int itemIndex;
            // Read before the list changes, so the same length can be reselected by value after
            // the inserts and trims.
            double length = this.Length;
            if ((lengthList != null) && (lengthList.Count > 0))
            {
                for (itemIndex = 0; itemIndex < lengthList.Count; itemIndex++)
                {
                    if (!this.comboBoxWithHeadlineLength.Items.Contains(lengthList[itemIndex]))
                    {
                        this.comboBoxWithHeadlineLength.Items.Insert(0, lengthList[itemIndex]);
                    }
                }
            }
            // Trims from the end, which drops the oldest entries because new values are inserted
            // at index 0.
            while (this.comboBoxWithHeadlineLength.Items.Count > this.maxlengthHistory)
            {
                itemIndex = this.comboBoxWithHeadlineLength.Items.Count - 1;
                this.comboBoxWithHeadlineLength.Items.RemoveAt(itemIndex);
            }
            itemIndex = this.comboBoxWithHeadlineLength.Items.IndexOf(length);
            // Falls back to the first item when the current length is no longer in the list.
            this.comboBoxWithHeadlineLength.SelectedIndex = (itemIndex >= 0) ? itemIndex : 0;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A convenience overload that wraps one value in a list and goes through the same merge,
        /// trim and reselect steps.
        /// </summary>
        public void AddlengthHistory(double length)
        {
            List<double> lengthList = new List<double>();
            lengthList.Add(length);
            this.AddlengthHistory(lengthList);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsComboBoxLength() => 
            this.mode == CutlengthM.PanelMode.Duct;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call does not cause a null invocation.
        /// </summary>
        protected void raise_DivideCenterLengthChanged(object sender, EventArgs e)
        {
            EventHandler divideCenterLengthChangedEvent = this.DivideCenterLengthChanged;
            if (divideCenterLengthChangedEvent != null)
            {
                divideCenterLengthChangedEvent(sender, e);
            }
        }

        private void radioButtonCenterLength_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_DivideCenterLengthChanged(sender, e);
        }

        private void radioButtonOtherSection_CheckedChanged(object sender, EventArgs e)
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // When called from a finalizer, only base disposal runs, and the components container
            // is left untouched.
            if (!disposing)
            {
                base.Dispose(false);
            }
            else
            {
                try
                {
                    // Base disposal is in the finally block, so it still runs if disposing the
                    // components container throws.
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
        }

        public bool DivideCenterLength
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Always returns false in Duct mode, where the length radios are hidden, whatever
                // state they hold.
                if (this.mode == CutlengthM.PanelMode.Duct)
                {
                    return false;
                }
                bool centerLength = this.radioButtonCenterLength.Checked;
                GC.KeepAlive(this);
                return centerLength;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Both radios are set explicitly, so the pair always shows exactly one choice.
                // Changing the center radio also raises DivideCenterLengthChanged.
                this.radioButtonCenterLength.Checked = value;
                this.radioButtonRealLength.Checked = !value;
                GC.KeepAlive(this);
            }
        }

        public bool DivideCenterLengthEnable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool enabled = this.radioButtonCenterLength.Enabled;
                GC.KeepAlive(this);
                return enabled;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Enables or disables the two length radios together.
                this.radioButtonCenterLength.Enabled = value;
                this.radioButtonRealLength.Enabled = value;
                GC.KeepAlive(this);
            }
        }

        public double Length
        {
            get
            {
                // Duct mode reads from the drop-down and every other mode reads from the text box,
                // so callers never need to know which input is visible.
                if (this.mode == CutlengthM.PanelMode.Duct)
                {
                    double valueDouble = this.comboBoxWithHeadlineLength.ValueDouble;
                    GC.KeepAlive(this);
                    return valueDouble;
                }
                double length = this.textBoxWithHeadlineLength.ValueDouble;
                GC.KeepAlive(this);
                return length;
            }
            set
            {
                if (this.mode == CutlengthM.PanelMode.Duct)
                {
                    this.comboBoxWithHeadlineLength.ValueDouble = value;
                }
                else
                {
                    this.textBoxWithHeadlineLength.ValueDouble = value;
                }
                GC.KeepAlive(this);
            }
        }

        public bool LengthEnable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Reads only the text box, while the setter below changes both inputs. The two
                // inputs therefore stay in step only when they are set through this property.
                bool enabled = this.textBoxWithHeadlineLength.Enabled;
                GC.KeepAlive(this);
                return enabled;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.textBoxWithHeadlineLength.Enabled = value;
                this.comboBoxWithHeadlineLength.Enabled = value;
                GC.KeepAlive(this);
            }
        }

        public bool SelectedRev
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool reversed = this.checkBoxRev.Checked;
                GC.KeepAlive(this);
                return reversed;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.checkBoxRev.Checked = value;
                GC.KeepAlive(this);
            }
        }

        public bool SelectedRevEnable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool enabled = this.checkBoxRev.Enabled;
                GC.KeepAlive(this);
                return enabled;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.checkBoxRev.Enabled = value;
                GC.KeepAlive(this);
            }
        }

        public bool SelectedRevVisible
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool visible = this.checkBoxRev.Visible;
                GC.KeepAlive(this);
                return visible;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.checkBoxRev.Visible = value;
                GC.KeepAlive(this);
            }
        }

        public bool SelectedSection
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // True means the direct-section radio is checked. False means the other-section
                // radio, whose label comes from SetOtherSectionText, is checked.
                bool directSection = this.radioButtonDirectSection.Checked;
                GC.KeepAlive(this);
                return directSection;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Sets both radios so the choice stays exclusive even if they do not uncheck each
                // other automatically.
                this.radioButtonDirectSection.Checked = value;
                this.radioButtonOtherSection.Checked = !value;
                GC.KeepAlive(this);
            }
        }

        public bool SelectedSectionVisible
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool visible = this.panel1.Visible;
                GC.KeepAlive(this);
                return visible;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Shows or hides the whole section group, both radios together, through their
                // container panel.
                this.panel1.Visible = value;
                GC.KeepAlive(this);
            }
        }

        public string CenterLengthText
        {
            get
            {
                string text = this.radioButtonCenterLength.Text;
                GC.KeepAlive(this);
                return text;
            }
        }

        public string RealLengthText
        {
            get
            {
                string text = this.radioButtonRealLength.Text;
                GC.KeepAlive(this);
                return text;
            }
        }

        /// <summary>
        /// Replaces the labels of the real-length and center-length radios. The CenterLengthText
        /// and RealLengthText getters return them.
        /// </summary>
        public void SetRadioText(string realText, string centerText)
        {
            this.radioButtonRealLength.Text = realText;
            this.radioButtonCenterLength.Text = centerText;
            GC.KeepAlive(this);
        }

        public void SetOtherSectionText([MarshalAs(UnmanagedType.U1)] bool isSystem)
        {
            // Chooses between two fixed labels for the other-section radio. GetOtherSectionText
            // reads back whichever one is current.
            if (isSystem)
            {
                this.radioButtonOtherSection.Text = "系統";
            }
            else
            {
                this.radioButtonOtherSection.Text = "単体";
            }
            GC.KeepAlive(this);
        }

        public string GetOtherSectionText()
        {
            string text = this.radioButtonOtherSection.Text;
            GC.KeepAlive(this);
            return text;
        }

        /// <summary>
        /// Returns the drop-down's current entries, in display order with the newest first.
        /// </summary>
        public object[] GetlengthHistoryToArray()
        {
            object[] objArray = this.comboBoxWithHeadlineLength.Items.ToArray();
            GC.KeepAlive(this);
            return objArray;
        }

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
            GC.KeepAlive(this);
        }

        public void UpdateLengthHistory()
        {
            // Clears every stored LengthList key first, so a shorter list leaves no stale higher
            // indices behind. The rewrite then uses contiguous indices from 0, which
            // AcquireLengthHistory needs because it stops reading at the first gap.
            Parameters.RemoveStartsWith("CmdPanel.General.CutlengthMPanel2.LengthList");
            for (int i = 0; i < this.comboBoxWithHeadlineLength.Items.Count; i++)
            {
                // Every item must be a boxed double. AcquireLengthHistory and AddlengthHistory
                // only ever add doubles.
                double listLength = (double) this.comboBoxWithHeadlineLength.Items[i];
                Parameters.set_Double("CmdPanel.General.CutlengthMPanel2.LengthList" + i, listLength);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Saves the controls back under the same suffixed keys that AcquireParameters reads, so a
        /// save followed by a load restores the same values for the mode. In Duct mode the length
        /// history is written first, and then the four settings follow.
        /// </summary>
        public virtual void UpdateParameters()
        {
            string str = "";
            switch (this.mode)
            {
                case CutlengthM.PanelMode.SpiralDuct:
                    str = ".Duct";
                    break;

                case CutlengthM.PanelMode.ElBusDuct:
                    str = ".ElBusDuct";
                    break;

                case CutlengthM.PanelMode.Duct:
                    str = ".RectDuct";
                    this.UpdateLengthHistory();
                    break;
            }
            Parameters.set_Boolean("CmdPanel.General.CutlengthMPanel2.SelectedRev" + str, this.SelectedRev);
            Parameters.set_Double("CmdPanel.General.CutlengthMPanel2.Length" + str, this.Length);
            Parameters.set_Boolean("CmdPanel.General.CutlengthMPanel2.DivideCenterLength" + str, this.DivideCenterLength);
            Parameters.set_Boolean("CmdPanel.General.CutlengthMPanel2.SelectedSection" + str, this.SelectedSection);
            GC.KeepAlive(this);
        }
    }
}
