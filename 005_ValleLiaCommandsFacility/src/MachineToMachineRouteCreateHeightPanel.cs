/*
 * Windows Forms panel that chooses how a route height is given: either an absolute floor height
 * (radioButton1) or a ceiling-or-floor base plus an offset (radioButton2). The radio
 * CheckedChanged handlers call SetEnabled, which keeps only the active option's inputs editable.
 * Values are loaded from an AutomaticConnectionRefrigerantOrDrainSetting or from SettingsProvider
 * keys, and written back by CommandUpdateParameters. Floor heights are also kept as a
 * most-recent-first history of at most ten entries, stored under indexed keys.
 * CommandAcquireParameters must run before AddFloorHeightHistory or CommandUpdateParameters,
 * because it creates the history list.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
    public class MachineToMachineRouteCreateHeightPanel : UserControl, ICommandChildPanel
    {
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private TextBoxWithHeadline heighTtextBoxWithHeadline2;
        private ValleLia.Forms.Controls.ComboBox comboBox;
        private ComboBoxWithHeadline scaleComboBox;
        private IContainer components;

        /// <summary>
        /// Most-recent-first floor heights, at most ten; null until CommandAcquireParameters
        /// creates it.
        /// </summary>
        private List<double> historiesBuckup;

        public MachineToMachineRouteCreateHeightPanel()
        {
            string str3;
            // If anything before the flag is set throws, the finally block disposes the half-built
            // control, and the exception still propagates.
            bool initFinished = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont((ContainerControl)this);
                this.Text = "高さ";

                // Item order matters: IsCeiling treats index 0 as ceiling and index 1 as floor.
                this.comboBox.Items.Add((object)"天井");
                str3 = "床";

                this.comboBox.Items.Add((object)str3);
                initFinished = true;
            }
            finally
            {
                if (!initFinished)
                    base.Dispose(true);
            }
        }

        public bool IsFloorHeight
        {
            // Only radioButton1 is set, so callers also set radioButton2 explicitly to keep the
            // pair consistent.
            set => this.radioButton1.Checked = value;
            get => this.radioButton1.Checked;
        }

        public bool IsCeiling
        {
            // Any index other than 0, including -1 for no selection, reads as not ceiling.
            set => this.comboBox.SelectedIndex = value ? 0 : 1;
            get => this.comboBox.SelectedIndex == 0;
        }

        public double FloorHeight
        {
            get => this.scaleComboBox.ValueDouble;
            set => this.scaleComboBox.ValueDouble = value;
        }

        public double OffSetHeight
        {
            get => this.heighTtextBoxWithHeadline2.ValueDouble;
            set => this.heighTtextBoxWithHeadline2.ValueDouble = value;
        }

        public virtual void AcquireParameters()
        {
        }

        public virtual void UpdateParameters()
        {
        }

        /// <summary>
        /// Floor mode enables the floor-height combo; base mode enables the ceiling/floor combo and
        /// the offset box.
        /// </summary>
        private void SetEnabled()
        {
            this.scaleComboBox.Enabled = this.radioButton1.Checked;
            this.comboBox.Enabled = this.radioButton2.Checked;
            this.heighTtextBoxWithHeadline2.Enabled = this.radioButton2.Checked;
        }

        /// <summary>
        /// Moves the current floor height to the front and trims the list to ten. For example,
        /// [100, 200, 300] with 200 becomes [200, 100, 300]; a new 400 added to ten entries is
        /// inserted at the front and the eleventh is dropped.
        /// </summary>
        public void AddFloorHeightHistory()
        {
            double valueDouble = this.scaleComboBox.ValueDouble;
            // Matching uses exact double equality, so 100 and 100.0000001 count as different
            // entries.
            if (this.historiesBuckup.Contains(valueDouble))
                this.historiesBuckup.Remove(valueDouble);

            this.historiesBuckup.Insert(0, valueDouble);
            if (this.historiesBuckup.Count > 10)
            {
                do
                {
                    this.historiesBuckup.RemoveAt(10);
                }
                while (this.historiesBuckup.Count > 10);
            }

            // Items are rebuilt in the new order, then the value is reassigned so the box still
            // shows the height just recorded.
            this.scaleComboBox.Items.Clear();
            foreach (double historiesBuckup in this.historiesBuckup)
                this.scaleComboBox.Items.Add((object)historiesBuckup);

            this.scaleComboBox.ValueDouble = valueDouble;
        }

        public void SetAutomaticConnectionSetting(
          AutomaticConnectionRefrigerantOrDrainSetting automaticConnectionSetting)
        {
            this.IsFloorHeight = automaticConnectionSetting.IsFloorHeight;
            this.radioButton2.Checked = !this.IsFloorHeight;
            // Every HeightBaseType other than Ceiling maps to the floor item.
            if (automaticConnectionSetting.HeightBaseType == AutomaticConnectionRefrigerantOrDrainSetting.HeightBaseTypes.Ceiling)
                this.IsCeiling = true;
            else
                this.IsCeiling = false;
            this.OffSetHeight = automaticConnectionSetting.OffSetHeight;
            this.FloorHeight = automaticConnectionSetting.FloorHeight;
        }

        public void CommandAcquireParameters(SettingsProvider parameters)
        {
            // With no stored settings, the panel defaults to floor mode, floor base, offset 0.0
            // and floor height 0.0.
            this.IsFloorHeight = parameters.GetBoolean("CmdPanel.Facility.MachineToMachineRouteCreateHeightPanel.IsFloorHeight", true);
            this.radioButton2.Checked = !this.IsFloorHeight;
            this.IsCeiling = parameters.GetBoolean("CmdPanel.Facility.MachineToMachineRouteCreateHeightPanel.HeightBase", false);
            this.OffSetHeight = parameters.GetDouble("CmdPanel.Facility.MachineToMachineRouteCreateHeightPanel.OffSetHeight", 0.0);
            this.historiesBuckup = new List<double>();
            // Reads keys with suffixes .0 through .9 in order; a missing key is skipped, so the
            // loaded list has no gaps.
            for (int index = 0; index < 10; ++index)
            {
                if (parameters.ContainsKey(string.Format("{0}.{1}", (object)"CmdPanel.Facility.MachineToMachineRouteCreateHeightPanel.FloorHeight", (object)index)))
                    this.historiesBuckup.Add(parameters.GetDouble(string.Format("{0}.{1}", (object)"CmdPanel.Facility.MachineToMachineRouteCreateHeightPanel.FloorHeight", (object)index), 0.0));
            }
            foreach (double historiesBuckup in this.historiesBuckup)
                this.scaleComboBox.Items.Add((object)historiesBuckup);
            // The current value is stored under the base key without an index suffix, apart from
            // the history entries.
            this.FloorHeight = parameters.GetDouble("CmdPanel.Facility.MachineToMachineRouteCreateHeightPanel.FloorHeight", 0.0);
        }

        public void CommandUpdateParameters(SettingsProvider parameters)
        {
            parameters.SetValue("CmdPanel.Facility.MachineToMachineRouteCreateHeightPanel.IsFloorHeight", this.IsFloorHeight);
            parameters.SetValue("CmdPanel.Facility.MachineToMachineRouteCreateHeightPanel.HeightBase", this.IsCeiling);
            parameters.SetValue("CmdPanel.Facility.MachineToMachineRouteCreateHeightPanel.OffSetHeight", this.OffSetHeight);
            // The current value is pushed into the history first, so the saved list starts with
            // it; entries are written at indices 0 to Count−1.
            this.AddFloorHeightHistory();
            for (int index = 0; index < this.historiesBuckup.Count; ++index)
                parameters.SetValue(string.Format("{0}.{1}", (object)"CmdPanel.Facility.MachineToMachineRouteCreateHeightPanel.FloorHeight", (object)index), this.historiesBuckup[index]);
            parameters.SetValue("CmdPanel.Facility.MachineToMachineRouteCreateHeightPanel.FloorHeight", this.FloorHeight);
        }

        private void radioButton2_CheckedChanged(object sender, EventArgs e) => this.SetEnabled();

        private void radioButton1_CheckedChanged(object sender, EventArgs e) => this.SetEnabled();

        /// <summary>
        /// When disposing, components are released in try, so base.Dispose runs even if that
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(disposing);
            }
            else
            {
                try
                {
                    if (this.components != null)
                        this.components.Dispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// Designer layout: each control takes its position and text from resources, and both radio
        /// buttons are wired to SetEnabled through CheckedChanged.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MachineToMachineRouteCreateHeightPanel));

            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.heighTtextBoxWithHeadline2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.comboBox = new ValleLia.Forms.Controls.ComboBox();
            this.scaleComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.SuspendLayout();
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.TabStop = true;
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // heighTtextBoxWithHeadline2
            // 
            resources.ApplyResources(this.heighTtextBoxWithHeadline2, "heighTtextBoxWithHeadline2");
            this.heighTtextBoxWithHeadline2.MaxLength = 23;
            this.heighTtextBoxWithHeadline2.Name = "heighTtextBoxWithHeadline2";
            this.heighTtextBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.Real;
            // 
            // comboBox
            // 
            resources.ApplyResources(this.comboBox, "comboBox");
            this.comboBox.BoxOnly = true;
            this.comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox.MaxLength = 32766;
            this.comboBox.Name = "comboBox";
            this.comboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Popup;
            // 
            // scaleComboBox
            // 
            resources.ApplyResources(this.scaleComboBox, "scaleComboBox");
            this.scaleComboBox.MaxLength = 23;
            this.scaleComboBox.Name = "scaleComboBox";
            this.scaleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
            this.scaleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Real;
            // 
            // MachineToMachineRouteCreateHeightPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.scaleComboBox);
            this.Controls.Add(this.comboBox);
            this.Controls.Add(this.heighTtextBoxWithHeadline2);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Name = "MachineToMachineRouteCreateHeightPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
