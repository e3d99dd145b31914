/*
 * A WinForms panel that collects two floor-relative heights and a shaft flag for wire symbol
 * input, in one of four modes set by an integer type. The mode decides the label texts, the
 * Parameters key under which the heights and shaft flag are saved and restored, and which combo
 * box follows the other. In modes 0, 1 and 3 a new upper floor recomputes the lower floor from a
 * stored per-mode offset, and in mode 2 the lower floor drives the upper one. Choosing a floor
 * directly stores a new offset. A panel linked by InitContextPanel is sent each selection and
 * shaft change.
 */
using ValleLia.Forms;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// Display the panel for height-length input.
    /// </summary>
    /// <remarks>
    /// Up: The height H1 from the floor F1 and length as the wire height.
    /// Down: The height H1 and the length from the floor F2.
    /// Between floor: The height H1 from the floor F1 &amp; the height H2 height from the floor F2.
    /// Change height: The height H1 from floor F1 and the height H2 as a height from floor F2.
    /// </remarks>
    public class ElectricWireSymbolCreateHeightPanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel, IMoveFocusByEnterKey
    {
        public event EventHandler ChangePanel;

        public event EventHandler ConfigureWiringMarkClick;

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricWireSymbolCreateHeightPanel));
            this.upComboBoxFloorHeight = new ValleLia.Forms.Controls.FloorHeightComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lowComboBoxFloorHeight = new ValleLia.Forms.Controls.FloorHeightComboBox();
            this.shaftCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // upComboBoxFloorHeight
            // 
            resources.ApplyResources(this.upComboBoxFloorHeight, "upComboBoxFloorHeight");
            this.upComboBoxFloorHeight.Name = "upComboBoxFloorHeight";
            this.upComboBoxFloorHeight.SelectedFloor += new System.EventHandler(this.upComboBoxFloorHeight_SelectedFloor);
            this.upComboBoxFloorHeight.SelectedChanged += new System.EventHandler(this.upComboBoxFloorHeight_SelectedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lowComboBoxFloorHeight
            // 
            resources.ApplyResources(this.lowComboBoxFloorHeight, "lowComboBoxFloorHeight");
            this.lowComboBoxFloorHeight.Name = "lowComboBoxFloorHeight";
            this.lowComboBoxFloorHeight.SelectedFloor += new System.EventHandler(this.lowComboBoxFloorHeight_SelectedFloor);
            this.lowComboBoxFloorHeight.SelectedChanged += new System.EventHandler(this.lowComboBoxFloorHeight_SelectedChanged);
            // 
            // shaftCheckBox
            // 
            resources.ApplyResources(this.shaftCheckBox, "shaftCheckBox");
            this.shaftCheckBox.Name = "shaftCheckBox";
            this.shaftCheckBox.UseVisualStyleBackColor = true;
            this.shaftCheckBox.CheckedChanged += new System.EventHandler(this.shaftCheckBox_CheckedChanged);
            // 
            // ElectricWireSymbolCreateHeightPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.shaftCheckBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lowComboBoxFloorHeight);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.upComboBoxFloorHeight);
            this.Name = "ElectricWireSymbolCreateHeightPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private ValleLia.Forms.Controls.FloorHeightComboBox upComboBoxFloorHeight;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private ValleLia.Forms.Controls.FloorHeightComboBox lowComboBoxFloorHeight;
        private System.Windows.Forms.CheckBox shaftCheckBox;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Supplies FloorHeightSetting, which turns a floor plus an offset into a floor name and
        /// two floors back into an offset.
        /// </summary>
        private Command command;

        /// <summary>
        /// Mode from 0 to 3, set only by LabelReNew and read by every mode switch below;
        /// GetParametersKey treats any value other than 0, 1 or 2 like mode 3.
        /// </summary>
        private int type;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Acquire upper floor height.
        /// </summary>
        /// <seealso cref="ElectricWireSymbolCreateHeightPanel.Height2"/>
        public double Height1 { get => this.upComboBoxFloorHeight.FloorHeight; set => this.upComboBoxFloorHeight.FloorHeight = value; }

        /// <summary>
        /// Lower combo box height; in mode 2 its floor drives the upper floor.
        /// </summary>
        public double Height2 { get => this.lowComboBoxFloorHeight.FloorHeight; set => this.lowComboBoxFloorHeight.FloorHeight = value; }

        public string Floor1 { get => this.upComboBoxFloorHeight.FloorName; set => this.upComboBoxFloorHeight.FloorName = value; }

        public string Floor2 { get => this.lowComboBoxFloorHeight.FloorName; set => this.lowComboBoxFloorHeight.FloorName = value; }

        public bool IsShaft { get => this.shaftCheckBox.Checked; set => this.shaftCheckBox.Checked = value; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="command">command</param>
        /// <param name="labeltype">destination panel</param>
        public ElectricWireSymbolCreateHeightPanel(Command command, int labeltype)
        {
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            this.Text = "Height";
            this.command = command;
            // No linked panel until InitContextPanel, so the change handlers mirror nothing.
            this.contextRibbon = null;

            // control initialization
            this.upComboBoxFloorHeight.SetFloorHeightSetting(command.FloorHeightSetting);
            // Both combo boxes get the floor setting before LabelReNew assigns heights through
            // them.
            this.lowComboBoxFloorHeight.SetFloorHeightSetting(command.FloorHeightSetting);

            // Label re-display.
            LabelReNew(labeltype);
        }

        /// <summary>
        /// Acquire input parameters.
        /// </summary>
        public virtual void AcquireParameters()
        {
            // parameters key
            const string parametersKey = "CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel";

            // acquire height-history
            List<double> dlist = new List<double>();
            // Reads Height0 to Height9 and skips missing keys, so the list closes gaps: if only
            // Height0 and Height3 exist, the history is [h0, h3].
            for (int i = 0; i < 10; ++i)
            {
                if (Parameters.ContainsKey($"{parametersKey}.Height{i}"))
                    dlist.Add(Parameters.GetDouble($"{parametersKey}.Height{i}", 0.0));
            }
            // Both combo boxes start with the same shared history.
            this.upComboBoxFloorHeight.SetHeightHistory(dlist.ToArray());
            this.lowComboBoxFloorHeight.SetHeightHistory(dlist.ToArray());
        }

        /// <summary>
        /// Store input parameters.
        /// </summary>
        public virtual void UpdateParameters()
        {
            // Save the input parameters.
            const string parametersKey = "CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel";
            // Only the upper combo box history is written; AddHeightHistory feeds both boxes the
            // same values.
            var dlist = this.upComboBoxFloorHeight.GetHeightHistory();
            int cnt = dlist.Length;
            // Capped at ten to match the ten keys AcquireParameters reads.
            if (cnt > 10)
                cnt = 10;
            for (int i = 0; i < cnt; ++i)
            {
                Parameters.set_Double($"{parametersKey}.Height{i}", dlist[i]);
            }

            // Heights and shaft flag are saved per mode, unlike the shared history.
            string key = GetParametersKey();
            Parameters.set_Double($"{key}.upFloorHeight", this.upComboBoxFloorHeight.FloorHeight);
            Parameters.set_Double($"{key}.lowFloorHeight", this.lowComboBoxFloorHeight.FloorHeight);
            Parameters.set_Boolean($"{key}.shaftCheckBox", this.shaftCheckBox.Checked);
        }

        /// <summary>
        /// Places the base floor in the box that holds the base role for the mode and derives the
        /// other floor from the stored offset for that mode. If no offset is stored, the default is
        /// 1 for modes 0 and 2 and 0 for modes 1 and 3. Modes outside 0 to 3 change nothing.
        /// </summary>
        public virtual void AcquireBaseFloor(string baseFloor)
        {
            switch (type)
            {
                case 0:
                    Floor1 = baseFloor;
                    Floor2 = command.FloorHeightSetting.GetFloorName(baseFloor, Parameters.GetInt32(
                        $"CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel.OffsetFloorType0", 1));
                    break;

                case 1:
                    Floor1 = baseFloor;
                    Floor2 = command.FloorHeightSetting.GetFloorName(baseFloor, Parameters.GetInt32(
                        $"CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel.OffsetFloorType1", 0));
                    break;

                // Mode 2 reverses the roles: the lower floor is the base and the upper floor is
                // derived from it.
                case 2:
                    Floor2 = baseFloor;
                    Floor1 = command.FloorHeightSetting.GetFloorName(baseFloor, Parameters.GetInt32(
                        $"CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel.OffsetFloorType2", 1));
                    break;

                case 3:
                    Floor1 = baseFloor;
                    Floor2 = command.FloorHeightSetting.GetFloorName(baseFloor, Parameters.GetInt32(
                        $"CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel.OffsetFloorType3", 0));
                    break;
            }
        }

        /// <summary>
        /// Inverse of AcquireBaseFloor: returns Floor2 in mode 2 and Floor1 in modes 0, 1 and 3.
        /// Any other mode leaves baseFloor unchanged.
        /// </summary>
        public virtual void UpdateBaseFloor(ref string baseFloor)
        {
            switch (type)
            {
                case 0:
                    baseFloor = Floor1;
                    break;

                case 1:
                    baseFloor = Floor1;
                    break;

                case 2:
                    baseFloor = Floor2;
                    break;

                case 3:
                    baseFloor = Floor1;
                    break;
            }
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus from the upper box to the lower box, then to the shaft check box.
            list.Add(this.upComboBoxFloorHeight, 0);
            list.Add(this.lowComboBoxFloorHeight, 0);
            list.Add(this.shaftCheckBox, 0);
        }

        /// <summary>
        /// Each box gets both current heights, upper first; with 3.0 up and 0.5 low, both histories
        /// receive 3.0 and then 0.5.
        /// </summary>
        public void AddHeightHistory()
        {
            this.upComboBoxFloorHeight.AddHeightHistory(this.upComboBoxFloorHeight.FloorHeight);
            this.lowComboBoxFloorHeight.AddHeightHistory(this.upComboBoxFloorHeight.FloorHeight);
            this.upComboBoxFloorHeight.AddHeightHistory(this.lowComboBoxFloorHeight.FloorHeight);
            this.lowComboBoxFloorHeight.AddHeightHistory(this.lowComboBoxFloorHeight.FloorHeight);
        }

        /// <summary>
        /// Copies histories, floors, heights and shaft flag from another panel, then links it so
        /// that later selection and shaft changes made here are pushed to it. The link goes one way
        /// only.
        /// </summary>
        public void InitContextPanel(ElectricWireSymbolCreateHeightPanel control)
        {
            double[] dlist = control.upComboBoxFloorHeight.GetHeightHistory();
            this.upComboBoxFloorHeight.SetHeightHistory(dlist);
            double[] bandlist = control.lowComboBoxFloorHeight.GetHeightHistory();
            this.lowComboBoxFloorHeight.SetHeightHistory(bandlist);
            this.upComboBoxFloorHeight.FloorName = control.upComboBoxFloorHeight.FloorName;
            this.upComboBoxFloorHeight.FloorHeight = control.upComboBoxFloorHeight.FloorHeight;
            this.lowComboBoxFloorHeight.FloorName = control.lowComboBoxFloorHeight.FloorName;
            this.lowComboBoxFloorHeight.FloorHeight = control.lowComboBoxFloorHeight.FloorHeight;
            this.shaftCheckBox.Checked = control.IsShaft;
            this.contextRibbon = control;
        }

        private void LabelReNew(int type)
        {
            // Must be set first, because GetParametersKey and AcquireBaseFloor below both read it.
            this.type = type;

            switch (type)
            {
                case 0:
                    label1.Text = "Symbol Height";
                    label2.Text = "Wire top end height";
                    break;

                case 1:
                    label1.Text = "Symbol Height";
                    label2.Text = "Wire bottom end height";
                    break;

                default:
                    label1.Text = "Wire top end height";
                    label2.Text = "Wire bottom end height";
                    break;
            }

            string key = GetParametersKey();

            // Restores the values last saved for this mode, with 0.0 when nothing is stored.
            this.upComboBoxFloorHeight.FloorHeight = Parameters.GetDouble($"{key}.upFloorHeight", 0.0);
            this.lowComboBoxFloorHeight.FloorHeight = Parameters.GetDouble($"{key}.lowFloorHeight", 0.0);
            // When no value is stored, the shaft box starts checked only in mode 2.
            this.shaftCheckBox.Checked = Parameters.GetBoolean($"{key}.shaftCheckBox", type == 2);

            // baseFloor stays null until OnLabelReNew has run, so the constructor call skips this
            // step.
            if (this.baseFloor != null)
            {
                AcquireBaseFloor(this.baseFloor);
            }
        }

        /// <summary>
        /// Maps modes 0, 1 and 2 to their own keys; mode 3 and any other value share the
        /// height-change key.
        /// </summary>
        private string GetParametersKey()
        {
            // parameters key
            switch (type)
            {
                case 0:
                    return "CmdPanel.Electric.ElectricWireSymbolCreateHeightPaneUP";

                case 1:
                    return "CmdPanel.Electric.ElectricWireSymbolCreateHeightPaneDN";

                case 2:
                    return "CmdPanel.Electric.ElectricWireSymbolCreateHeightPaneUPDN";
            }

            return "CmdPanel.Electric.ElectricWireSymbolCreateHeightPaneHeightChange";
        }

        /// <summary>
        /// Handles a mode switch from the owning create panel; any other sender is ignored.
        /// </summary>
        public void OnLabelReNew(object sender, EventArgs e)
        {
            var p = sender as ElectricWireSymbolCreatePanel;
            if (p != null)
            {
                // Saving happens while type still holds the old mode; after LabelReNew the key
                // would point to the new mode and overwrite its values.
                string key = GetParametersKey();

                // Save the input parameters.
                Parameters.set_Double($"{key}.upFloorHeight", this.upComboBoxFloorHeight.FloorHeight);
                Parameters.set_Double($"{key}.lowFloorHeight", this.lowComboBoxFloorHeight.FloorHeight);
                Parameters.set_Boolean($"{key}.shaftCheckBox", this.shaftCheckBox.Checked);

                // Takes the base floor through the old mode's mapping before LabelReNew applies it
                // through the new one. For example, moving from mode 2 to mode 0 carries the lower
                // floor over as the new upper floor.
                UpdateBaseFloor(ref this.baseFloor);

                LabelReNew(p.LabelType());
            }
        }

        /// <summary>
        /// Linked panel that receives this panel's changes; it is set only by InitContextPanel.
        /// </summary>
        private ElectricWireSymbolCreateHeightPanel contextRibbon = null;

        /// <summary>
        /// Base floor carried across mode switches; it is null until the first switch.
        /// </summary>
        private string baseFloor = null;

        /// <summary>
        /// After mirroring to the linked panel, modes 0, 1 and 3 derive the lower floor from the
        /// new upper floor with the stored offset. Mode 2 leaves the lower floor alone, because
        /// there the lower floor is the base.
        /// </summary>
        public void upComboBoxFloorHeight_SelectedChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
            {
                contextRibbon.Height1 = this.Height1;
                contextRibbon.Floor1 = this.Floor1;
            }

            switch (type)
            {
                case 0:
                    Floor2 = command.FloorHeightSetting.GetFloorName(Floor1, Parameters.GetInt32(
                        $"CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel.OffsetFloorType0", 1));
                    break;

                case 1:
                    Floor2 = command.FloorHeightSetting.GetFloorName(Floor1, Parameters.GetInt32(
                        $"CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel.OffsetFloorType1", 0));
                    break;

                case 3:
                    Floor2 = command.FloorHeightSetting.GetFloorName(Floor1, Parameters.GetInt32(
                        $"CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel.OffsetFloorType3", 0));
                    break;
            }
        }

        /// <summary>
        /// In mode 2 the user's upper floor choice becomes the new offset from the lower floor,
        /// which lowComboBoxFloorHeight_SelectedChanged reuses.
        /// </summary>
        public void upComboBoxFloorHeight_SelectedFloor(object sender, EventArgs e)
        {
            if (type == 2)
            {
                Parameters.set_Int32($"CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel.OffsetFloorType2", command.FloorHeightSetting.GetOffset(Floor2, Floor1));
            }
        }

        /// <summary>
        /// Only mode 2 lets the lower floor drive the upper floor, using the offset that
        /// upComboBoxFloorHeight_SelectedFloor stored.
        /// </summary>
        public void lowComboBoxFloorHeight_SelectedChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
            {
                contextRibbon.Height2 = this.Height2;
                contextRibbon.Floor2 = this.Floor2;
            }

            switch (type)
            {
                case 2:
                    Floor1 = command.FloorHeightSetting.GetFloorName(Floor2, Parameters.GetInt32(
                        $"CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel.OffsetFloorType2", 1));
                    break;
            }
        }

        /// <summary>
        /// In modes 0, 1 and 3 a direct lower floor choice is stored as the offset from the upper
        /// floor, so later upper floor changes keep the same spacing.
        /// </summary>
        public void lowComboBoxFloorHeight_SelectedFloor(object sender, EventArgs e)
        {
            switch (type)
            {
                case 0:
                    Parameters.set_Int32($"CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel.OffsetFloorType0", command.FloorHeightSetting.GetOffset(Floor1, Floor2));
                    break;

                case 1:
                    Parameters.set_Int32($"CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel.OffsetFloorType1", command.FloorHeightSetting.GetOffset(Floor1, Floor2));
                    break;

                case 3:
                    Parameters.set_Int32($"CmdPanel.Electric.ElectricWireSymbolCreateHeightPanel.OffsetFloorType3", command.FloorHeightSetting.GetOffset(Floor1, Floor2));
                    break;
            }
        }

        /// <summary>
        /// Mirrors the shaft flag to the linked panel, if there is one.
        /// </summary>
        public void shaftCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
            {
                contextRibbon.IsShaft = this.IsShaft;
            }
        }
    }
}
