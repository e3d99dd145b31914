/*
 * Provides a WinForms panel for picking one of four hatching styles and editing that style's
 * pitch, offset, angle, size, reverse and single settings. AcquireParameters fills per-style
 * dictionaries from stored settings and loads the controls, style switches swap values in and out
 * of those dictionaries, and UpdateParameters writes them back. A panel can be tied to another one
 * through InitContextPanel. After that, its control changes are pushed into the other panel
 * instead of raising its own events. SetControlEnabled decides which inputs are shown for the
 * current style, and every style change and the Single box lead to it.
 */
namespace ValleLia.Commands.Architecture {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Drawing;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using CheckBox = System.Windows.Forms.CheckBox;

    /// <summary>
    /// Owners must call AcquireParameters after construction and before use, because the per-style
    /// dictionaries start empty and the controls hold no stored values until then.
    /// </summary>
    public class TerritoryDivideHatchingPanel : System.Windows.Forms.UserControl, ICommandChildPanel, Forms.IMoveFocusByEnterKey
    {
        Forms.Controls.FlatComboBox styleFlatComboBox;
        readonly System.ComponentModel.IContainer components;
        Forms.Controls.ValueBox pitchTextBox;
        Forms.Controls.ValueBox offsetTextBox;
        CheckBox reverseCheckBox;
        CheckBox singleCheckBox;
        Forms.Controls.ValueBox angleComboBox;
        Forms.Controls.ValueBox sizeComboBox;
        /// <summary>
        /// Null unless InitContextPanel was called. When set, every change handler copies its value
        /// into this panel instead of raising ParamChanged or HatchingTypeChanged.
        /// </summary>
        TerritoryDivideHatchingPanel contextRibbon;
        public event System.EventHandler ParamChanged;
        public event System.EventHandler HatchingTypeChanged;
        /// <summary>
        /// The member order must match the image key order in styleFlatComboBox, because
        /// HatchingType converts between enum values and combo indices by integer cast.
        /// </summary>
        public enum HatchingTypeFlags {
            RC,  ALC,  LightweightBlock,  LightweightPartition
        }

        /// <summary>
        /// Each of these dictionaries only holds keys for the styles that support that setting, so
        /// pitch has all four styles, offset and reverse have three, and angle has two. The
        /// ContainsKey checks elsewhere rely on this, and the keys present also decide what
        /// UpdateParameters persists.
        /// </summary>
        Dictionary<HatchingTypeFlags, double> hatchingPitchies;
        Dictionary<HatchingTypeFlags, double> hatchingOffsets;
        Dictionary<HatchingTypeFlags, double> hatchingAngles;
        Dictionary<HatchingTypeFlags, bool> hatchingReverses;
        /// <summary>
        /// Holds the style whose values the controls showed most recently. It can lag behind the
        /// HatchingType property until StyleFlatComboBox_SelectedChanged updates it, and that lag
        /// lets the handler save outgoing values under the old style.
        /// </summary>
        HatchingTypeFlags hatchingType;
        ValleLia.Tools.SettingsProvider parameterSetting;
        /// <summary>
        /// If anything throws before initialized is set, the finally block disposes the half-built
        /// control and the exception still propagates to the caller.
        /// </summary>
        public TerritoryDivideHatchingPanel(ValleLia.Tools.SettingsProvider settings) : base( ) {
            bool initialized = false;
            try {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont((System.Windows.Forms.ContainerControl)this);
                this.Text = "Drawing method";
                // The angle box is lined up with the offset box's left edge. 30, 45 and 60 are
                // preset angle choices, and 65, 75, 90 and 100 are preset size choices. Users can
                // still type other numbers because both boxes use the Combo style.
                this.angleComboBox.Left = this.offsetTextBox.Left;
                string item;
                item = "30";
                this.angleComboBox.Items.Add((object)item);
                item = "45";
                this.angleComboBox.Items.Add((object)item);
                item = "60";
                this.angleComboBox.Items.Add((object)item);
                item = "65";
                this.sizeComboBox.Items.Add((object)item);
                item = "75";
                this.sizeComboBox.Items.Add((object)item);
                item = "90";
                this.sizeComboBox.Items.Add((object)item);
                item = "100";
                this.sizeComboBox.Items.Add((object)item);
                // The dictionaries stay empty here and are only filled by AcquireParameters.
                this.hatchingPitchies = new Dictionary<HatchingTypeFlags, double>();
                this.hatchingOffsets = new Dictionary<HatchingTypeFlags, double>();
                this.hatchingAngles = new Dictionary<HatchingTypeFlags, double>();
                this.hatchingReverses = new Dictionary<HatchingTypeFlags, bool>();
                this.parameterSetting = settings;
                initialized = true;
            } finally {
                if ( !initialized ) {
                    base.Dispose(true);
                }
            }
        }

        void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TerritoryDivideHatchingPanel));
            this.styleFlatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.pitchTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.offsetTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.reverseCheckBox = new System.Windows.Forms.CheckBox();
            this.singleCheckBox = new System.Windows.Forms.CheckBox();
            this.angleComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.sizeComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // styleFlatComboBox
            resources.ApplyResources(this.styleFlatComboBox, "styleFlatComboBox");
            this.styleFlatComboBox.ButtonBreakCount = 4;
            this.styleFlatComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDown;
            this.styleFlatComboBox.FlatStyle = false;
            this.styleFlatComboBox.ItemImageKeyArray = new string[4] {
    "Cmd.Architecture.TerritoryDivide.Hatching.RC",
    "Cmd.Architecture.TerritoryDivide.Hatching.ALC",
    "Cmd.Architecture.TerritoryDivide.Hatching.LightweightBlock",
    "Cmd.Architecture.TerritoryDivide.Hatching.LightweightPartition"};
            this.styleFlatComboBox.ItemWidth = 75;
            this.styleFlatComboBox.LargeImage = true;
            this.styleFlatComboBox.Name = "styleFlatComboBox";
            this.styleFlatComboBox.Selected = 0;
            this.styleFlatComboBox.ShowImage = true;
            this.styleFlatComboBox.Vertical = true;
            this.styleFlatComboBox.SelectedChanged += StyleFlatComboBox_SelectedChanged;
            // pitchTextBox
            resources.ApplyResources(this.pitchTextBox, "pitchTextBox");
            this.pitchTextBox.Name = "pitchTextBox";
            this.pitchTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            this.pitchTextBox.TextChanged += PitchTextBox_TextChanged;
            // offsetTextBox
            resources.ApplyResources(this.offsetTextBox, "offsetTextBox");
            this.offsetTextBox.Name = "offsetTextBox";
            this.offsetTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            this.offsetTextBox.TextChanged += OffsetTextBox_TextChanged;
            // reverseCheckBox
            resources.ApplyResources(this.reverseCheckBox, "reverseCheckBox");
            this.reverseCheckBox.Name = "reverseCheckBox";
            this.reverseCheckBox.UseVisualStyleBackColor = true;
            this.reverseCheckBox.CheckedChanged += ReverseCheckBox_CheckedChanged;
            // singleCheckBox
            resources.ApplyResources(this.singleCheckBox, "singleCheckBox");
            this.singleCheckBox.Name = "singleCheckBox";
            this.singleCheckBox.UseVisualStyleBackColor = true;
            this.singleCheckBox.CheckedChanged += SingleCheckBox_CheckedChanged;
            // angleComboBox
            resources.ApplyResources(this.angleComboBox, "angleComboBox");
            this.angleComboBox.Name = "angleComboBox";
            this.angleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Combo;
            this.angleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            this.angleComboBox.TextChanged += AngleComboBox_TextChanged;
            // sizeComboBox
            resources.ApplyResources(this.sizeComboBox, "sizeComboBox");
            this.sizeComboBox.Name = "sizeComboBox";
            this.sizeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Combo;
            this.sizeComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            this.sizeComboBox.TextChanged += SizeComboBox_TextChanged;
            // $this
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.sizeComboBox);
            this.Controls.Add(this.angleComboBox);
            this.Controls.Add(this.singleCheckBox);
            this.Controls.Add(this.reverseCheckBox);
            this.Controls.Add(this.offsetTextBox);
            this.Controls.Add(this.pitchTextBox);
            this.Controls.Add(this.styleFlatComboBox);
            this.Name = "TerritoryDivideHatchingPanel";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Copies the delegate to a local before the null check, so an unsubscribe between the
        /// check and the call cannot lead to invoking null.
        /// </summary>
        protected void raise_ParamChanged(object value0, System.EventArgs value1) {

            System.EventHandler p0 = this.ParamChanged;
            if ( p0 != null ) {
                p0(value0, value1);
            }
        }

        protected void raise_HatchingTypeChanged(object value0, System.EventArgs value1) {

            System.EventHandler p0 = this.HatchingTypeChanged;
            if ( p0 != null ) {
                p0(value0, value1);
            }
        }

        /// <summary>
        /// The getter maps any selection outside 0–3, for example -1, to RC. The setter leaves the
        /// selection unchanged for an undefined enum value but still reapplies visibility through
        /// SetControlEnabled.
        /// </summary>
        public HatchingTypeFlags HatchingType {
            get {
                switch ( this.styleFlatComboBox.Selected ) {
                    case (int)HatchingTypeFlags.RC:
                    return HatchingTypeFlags.RC;
                    case (int)HatchingTypeFlags.ALC:
                    return HatchingTypeFlags.ALC;
                    case (int)HatchingTypeFlags.LightweightBlock:
                    return HatchingTypeFlags.LightweightBlock;
                    case (int)HatchingTypeFlags.LightweightPartition:
                    return HatchingTypeFlags.LightweightPartition;
                }
                return HatchingTypeFlags.RC;
            }
            set {
                switch ( value ) {
                    case HatchingTypeFlags.RC:
                    this.styleFlatComboBox.Selected = (int)HatchingTypeFlags.RC;
                    break;
                    case HatchingTypeFlags.ALC:
                    this.styleFlatComboBox.Selected = (int)HatchingTypeFlags.ALC;
                    break;
                    case HatchingTypeFlags.LightweightBlock:
                    this.styleFlatComboBox.Selected = (int)HatchingTypeFlags.LightweightBlock;
                    break;
                    case HatchingTypeFlags.LightweightPartition:
                    this.styleFlatComboBox.Selected = (int)HatchingTypeFlags.LightweightPartition;
                    break;
                }
                this.SetControlEnabled();
            }
        }

        public double HatchingPitch {
            get {
                return this.pitchTextBox.ValueDouble;
            }
            set {
                this.pitchTextBox.ValueDouble = value;
            }
        }

        public double HatchingOffset {
            get {
                return this.offsetTextBox.ValueDouble;
            }
            set {
                this.offsetTextBox.ValueDouble = value;
            }
        }

        public double HatchingSize {
            get {
                return this.sizeComboBox.ValueDouble;
            }
            set {
                this.sizeComboBox.ValueDouble = value;
            }
        }

        public double HatchingAngle {
            get {
                return this.angleComboBox.ValueDouble;
            }
            set {
                this.angleComboBox.ValueDouble = value;
            }
        }

        public bool HatchingReverse {
            get {
                return this.reverseCheckBox.Checked;
            }
            set {
                this.reverseCheckBox.Checked = value;
            }
        }

        public bool HatchingSingle {
            get {
                return this.singleCheckBox.Checked;
            }
            set {
                this.singleCheckBox.Checked = value;
            }
        }

        public string HatchingTypeName {
            get {
                // Returns an empty name when the selection index is outside the combo's item
                // range.
                if ( styleFlatComboBox.Selected >= 0 && styleFlatComboBox.Selected < this.styleFlatComboBox.Items.Count ) {
                    return styleFlatComboBox.Items[styleFlatComboBox.Selected];
                } else {
                    return "";
                }
            }
        }

        /// <summary>
        /// Default pitches are matched by index to hatchingTypes, giving RC 1000, ALC 800,
        /// LightweightBlock 400 and LightweightPartition 300. The default offset is 40 for
        /// LightweightPartition and 1 for the others, and the default angle is 45.
        /// </summary>
        public virtual void AcquireParameters() {
            HatchingTypeFlags[] hatchingTypes = new HatchingTypeFlags[] {
                HatchingTypeFlags.RC,
                HatchingTypeFlags.ALC,
                HatchingTypeFlags.LightweightBlock,
                HatchingTypeFlags.LightweightPartition
            };
            HatchingTypeFlags[] hatchingSupportedOffsets = new HatchingTypeFlags[] { 
                HatchingTypeFlags.RC,
                HatchingTypeFlags.ALC,
                HatchingTypeFlags.LightweightPartition
            };
            HatchingTypeFlags[] hatchingSupportedAngles = new HatchingTypeFlags[] {
                HatchingTypeFlags.RC,
                HatchingTypeFlags.ALC
            };
            HatchingTypeFlags[] hatchingSupportedReverses = new HatchingTypeFlags[] {
                HatchingTypeFlags.RC,
                HatchingTypeFlags.ALC,
                HatchingTypeFlags.LightweightPartition
            };
            double[] hatchingDefaultPitchies = new double[] {
                1000,
                800,
                400,
                300
            };
            // The stored style is read first, so that the loads further down can pick the matching
            // dictionary entries.
            this.hatchingType = (HatchingTypeFlags)this.parameterSetting.GetEnum<HatchingTypeFlags>("CmdPanel.Architecture.TerritoryDivideHatchingPanel.HatchingType", HatchingTypeFlags.RC);
            int i;
            for ( i = 0; i < hatchingTypes.Length; i = i + 1 ) {
                HatchingTypeFlags hatchingType = hatchingTypes[i];
                this.hatchingPitchies[hatchingType] = this.parameterSetting.GetDouble("CmdPanel.Architecture.TerritoryDivideHatchingPanel." + hatchingType.ToString() + ".HatchingPitch", hatchingDefaultPitchies[i]);
            }
            for ( i = 0; i < hatchingSupportedOffsets.Length; i = i + 1 ) {
                HatchingTypeFlags hatchingType = hatchingSupportedOffsets[i];
                this.hatchingOffsets[hatchingType] = this.parameterSetting.GetDouble("CmdPanel.Architecture.TerritoryDivideHatchingPanel." + hatchingType.ToString() + ".HatchingOffset", (hatchingType == HatchingTypeFlags.LightweightPartition) ? 40 : 1);
            }
            for ( i = 0; i < hatchingSupportedAngles.Length; i = i + 1 ) {
                HatchingTypeFlags hatchingType = hatchingSupportedAngles[i];
                this.hatchingAngles[hatchingType] = this.parameterSetting.GetDouble("CmdPanel.Architecture.TerritoryDivideHatchingPanel." + hatchingType.ToString() + ".HatchingAngle", 45);
            }
            for ( i = 0; i < hatchingSupportedReverses.Length; i = i + 1 ) {
                HatchingTypeFlags hatchingType = hatchingSupportedReverses[i];
                // The reverse flags and the Single flag are read from Parameters, not from
                // parameterSetting, and UpdateParameters writes them back the same way.
                this.hatchingReverses[hatchingType] = Parameters.GetBoolean("CmdPanel.Architecture.TerritoryDivideHatchingPanel." + hatchingType.ToString() + ".HatchingReverse", false);
            }
            // The size setting is stored once under the LightweightPartition key, and the Single
            // setting once under the RC key, because only those styles show those controls.
            this.HatchingSize = this.parameterSetting.GetDouble("CmdPanel.Architecture.TerritoryDivideHatchingPanel." + HatchingTypeFlags.LightweightPartition.ToString() + ".HatchingSize", 75);
            this.HatchingSingle = Parameters.GetBoolean("CmdPanel.Architecture.TerritoryDivideHatchingPanel." + HatchingTypeFlags.RC.ToString() + ".HatchingSingle", false);
            // Each lookup is guarded because a style can lack entries. For example,
            // LightweightBlock has no offset, angle or reverse entry, so those controls keep
            // whatever values they already held.
            if ( this.hatchingPitchies.ContainsKey(this.hatchingType) ) {
                this.HatchingPitch = this.hatchingPitchies[this.hatchingType];
            }
            if ( this.hatchingOffsets.ContainsKey(this.hatchingType) ) {
                this.HatchingOffset = this.hatchingOffsets[this.hatchingType];
            }
            if ( this.hatchingAngles.ContainsKey(this.hatchingType) ) {
                this.HatchingAngle = this.hatchingAngles[this.hatchingType];
            }
            if ( this.hatchingReverses.ContainsKey(this.hatchingType) ) {
                this.HatchingReverse = this.hatchingReverses[this.hatchingType];
            }
            // The style is selected last, after all dictionaries are filled and the controls are
            // loaded, so SetControlEnabled sees the final values.
            this.HatchingType = this.hatchingType;
        }

        /// <summary>
        /// First folds the current control values into the slot of the selected style, then writes
        /// every dictionary entry. Values for styles the user visited but is not on now come from
        /// the swaps done in the selection handler.
        /// </summary>
        public virtual void UpdateParameters() {
            if ( this.hatchingPitchies.ContainsKey(this.HatchingType) ) {
                this.hatchingPitchies[this.HatchingType] = this.HatchingPitch;
            }
            if ( this.hatchingOffsets.ContainsKey(this.HatchingType) ) {
                this.hatchingOffsets[this.HatchingType] = this.HatchingOffset;
            }
            if ( this.hatchingAngles.ContainsKey(this.HatchingType) ) {
                this.hatchingAngles[this.HatchingType] = this.HatchingAngle;
            }
            if ( this.hatchingReverses.ContainsKey(this.HatchingType) ) {
                this.hatchingReverses[this.HatchingType] = this.HatchingReverse;
            }
            // The field is persisted, not the property. With a context panel attached the field is
            // never updated, so the stored style stays what AcquireParameters read.
            this.parameterSetting.SetValue<HatchingTypeFlags>("CmdPanel.Architecture.TerritoryDivideHatchingPanel.HatchingType", this.hatchingType);
            foreach ( HatchingTypeFlags hatchingType in this.hatchingPitchies.Keys ) {
                this.parameterSetting.set_Double("CmdPanel.Architecture.TerritoryDivideHatchingPanel." + hatchingType.ToString() + ".HatchingPitch", this.hatchingPitchies[hatchingType]);
            }
            foreach ( HatchingTypeFlags hatchingType in this.hatchingOffsets.Keys ) {
                this.parameterSetting.set_Double("CmdPanel.Architecture.TerritoryDivideHatchingPanel." + hatchingType.ToString() + ".HatchingOffset", this.hatchingOffsets[hatchingType]);
            }
            foreach ( HatchingTypeFlags hatchingType in this.hatchingAngles.Keys ) {
                this.parameterSetting.set_Double("CmdPanel.Architecture.TerritoryDivideHatchingPanel." + hatchingType.ToString() + ".HatchingAngle", this.hatchingAngles[hatchingType]);
            }
            foreach ( HatchingTypeFlags hatchingType in this.hatchingReverses.Keys ) {
                Parameters.set_Boolean("CmdPanel.Architecture.TerritoryDivideHatchingPanel." + hatchingType.ToString() + ".HatchingReverse", this.hatchingReverses[hatchingType]);
            }
            this.parameterSetting.set_Double("CmdPanel.Architecture.TerritoryDivideHatchingPanel." + HatchingTypeFlags.LightweightPartition.ToString() + ".HatchingSize", this.HatchingSize);
            Parameters.set_Boolean("CmdPanel.Architecture.TerritoryDivideHatchingPanel." + HatchingTypeFlags.RC.ToString() + ".HatchingSingle", this.HatchingSingle);
        }

        /// <summary>
        /// Only the four value boxes join the Enter-key chain, in the order pitch, offset, size,
        /// angle. The style combo and the check boxes are skipped.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
            list.Add((System.Windows.Forms.Control)this.pitchTextBox, 0);
            list.Add((System.Windows.Forms.Control)this.offsetTextBox, 0);
            list.Add((System.Windows.Forms.Control)this.sizeComboBox, 0);
            list.Add((System.Windows.Forms.Control)this.angleComboBox, 0);
        }

        /// <summary>
        /// Lays this panel out as a compact copy of another panel and mirrors all its values. As an
        /// example, if the style combo is 300 wide, spacing is 3 device pixels and the Single box
        /// is 80 wide, the panel becomes 300 + 6 + 80 = 386 wide.
        /// </summary>
        public void InitContextPanel(TerritoryDivideHatchingPanel control) {
            int spacing = DpiHelper.ToDevice(3);
            int secondRowOffset = DpiHelper.ToDevice(22);
            int thirdRowOffset = DpiHelper.ToDevice(44);
            this.pitchTextBox.Location = new System.Drawing.Point(0, this.styleFlatComboBox.Bottom);
            this.offsetTextBox.Location = new System.Drawing.Point(0, this.styleFlatComboBox.Bottom + secondRowOffset);
            // Size and angle share the third row. That is fine because SetControlEnabled never
            // shows both: size shows only for LightweightPartition, and angle only for RC or ALC.
            this.sizeComboBox.Location = new System.Drawing.Point(0, this.styleFlatComboBox.Bottom + thirdRowOffset);
            this.angleComboBox.Location = new System.Drawing.Point(0, this.styleFlatComboBox.Bottom + thirdRowOffset);
            this.reverseCheckBox.Left = this.styleFlatComboBox.Right + spacing;
            this.singleCheckBox.Left = this.styleFlatComboBox.Right + spacing;
            int width = this.singleCheckBox.Width;
            this.Width = this.styleFlatComboBox.Width + spacing * 2 + width;
            this.Height = this.styleFlatComboBox.Height * 2;
            // Values are copied before contextRibbon is assigned, so any change handler that fires
            // during the copy still takes the non-forwarding branch and does not write back into
            // the source panel.
            this.HatchingType = control.HatchingType;
            this.HatchingPitch = control.HatchingPitch;
            this.HatchingSize = control.HatchingSize;
            this.HatchingOffset = control.HatchingOffset;
            this.HatchingAngle = control.HatchingAngle;
            this.HatchingReverse = control.HatchingReverse;
            this.HatchingSingle = control.HatchingSingle;
            this.contextRibbon = control;
        }

        /// <summary>
        /// Offset and reverse are hidden only for LightweightBlock, and Single is shown only for
        /// RC. Pitch is disabled when RC is selected with Single checked. The offset box's title
        /// changes meaning for LightweightPartition.
        /// </summary>
        public void SetControlEnabled() {
            this.offsetTextBox.Visible = !(this.HatchingType == HatchingTypeFlags.LightweightBlock);
            this.sizeComboBox.Visible = (this.HatchingType == HatchingTypeFlags.LightweightPartition);
            this.angleComboBox.Visible = ((this.HatchingType == HatchingTypeFlags.RC) || (this.HatchingType == HatchingTypeFlags.ALC));
            this.reverseCheckBox.Visible = !(this.HatchingType == HatchingTypeFlags.LightweightBlock);
            this.singleCheckBox.Visible = (this.HatchingType == HatchingTypeFlags.RC);
            this.pitchTextBox.Enabled = !((this.HatchingType == HatchingTypeFlags.RC) && this.HatchingSingle);
            this.offsetTextBox.Title = ((this.HatchingType == HatchingTypeFlags.LightweightPartition) ? "Width of back side materials" : "Interval between slanted lines");
        }

        /// <summary>
        /// The four value handlers share one pattern: forward the new value to the linked panel if
        /// one exists, otherwise notify listeners through ParamChanged.
        /// </summary>
        void PitchTextBox_TextChanged(object sender, System.EventArgs e) {
            if ( this.contextRibbon != null ) {
                this.contextRibbon.HatchingPitch = this.HatchingPitch;
            } else {
                raise_ParamChanged(sender, e);
            }
        }

        void OffsetTextBox_TextChanged(object sender, System.EventArgs e) {
            if ( this.contextRibbon != null ) {
                this.contextRibbon.HatchingOffset = this.HatchingOffset;
            } else {
                raise_ParamChanged(sender, e);
            }
        }

        void SizeComboBox_TextChanged(object sender, System.EventArgs e) {
            if ( this.contextRibbon != null ) {
                this.contextRibbon.HatchingSize = this.HatchingSize;
            } else {
                raise_ParamChanged(sender, e);
            }
        }

        void AngleComboBox_TextChanged(object sender, System.EventArgs e) {
            if ( this.contextRibbon != null ) {
                this.contextRibbon.HatchingAngle = this.HatchingAngle;
            } else {
                raise_ParamChanged(sender, e);
            }
        }

        /// <summary>
        /// In the linked branch the other panel becomes the source of truth. Its style is set
        /// first, so its own handler swaps in that style's stored values, and then they are copied
        /// back here.
        /// </summary>
        void StyleFlatComboBox_SelectedChanged(object sender, System.EventArgs e) {
            if ( this.contextRibbon != null ) {
                this.contextRibbon.HatchingType = this.HatchingType;
                this.HatchingPitch = this.contextRibbon.HatchingPitch;
                this.HatchingSize = this.contextRibbon.HatchingSize;
                this.HatchingOffset = this.contextRibbon.HatchingOffset;
                this.HatchingAngle = this.contextRibbon.HatchingAngle;
                this.HatchingReverse = this.contextRibbon.HatchingReverse;
                this.HatchingSingle = this.contextRibbon.HatchingSingle;
            } else {
                //
                // Save current values and retrieve last values 
                // stored for the hatching type associated with 
                // the new selection.
                //
                if ( this.hatchingPitchies.ContainsKey(this.hatchingType) ) {
                    this.hatchingPitchies[this.hatchingType] = this.HatchingPitch;
                }
                if ( this.hatchingPitchies.ContainsKey(this.HatchingType) ) {
                    this.HatchingPitch = this.hatchingPitchies[this.HatchingType];
                }
                if ( this.hatchingOffsets.ContainsKey(this.hatchingType) ) {
                    this.hatchingOffsets[this.hatchingType] = this.HatchingOffset;
                }
                if ( this.hatchingOffsets.ContainsKey(this.HatchingType) ) {
                    this.HatchingOffset = this.hatchingOffsets[this.HatchingType];
                }
                if ( this.hatchingAngles.ContainsKey(this.hatchingType) ) {
                    this.hatchingAngles[this.hatchingType] = this.HatchingAngle;
                }
                if ( this.hatchingAngles.ContainsKey(this.HatchingType) ) {
                    this.HatchingAngle = this.hatchingAngles[this.HatchingType];
                }
                if ( this.hatchingReverses.ContainsKey(this.hatchingType) ) {
                    this.hatchingReverses[this.hatchingType] = this.HatchingReverse;
                }
                if ( this.hatchingReverses.ContainsKey(this.HatchingType) ) {
                    this.HatchingReverse = this.hatchingReverses[this.HatchingType];
                }
                // The field is updated only after all saves and loads, since the save steps must
                // still key on the outgoing style.
                this.hatchingType = this.HatchingType;
                // The event is raised with null event arguments.
                raise_HatchingTypeChanged(this, null);
            }
            // Runs in both branches so visibility always matches the newly selected style.
            SetControlEnabled();
        }

        void SingleCheckBox_CheckedChanged(object sender, System.EventArgs e) {
            if ( this.contextRibbon != null ) {
                this.contextRibbon.HatchingSingle = this.HatchingSingle;
            } else {
                raise_ParamChanged(sender, e);
            }
            // Visibility is re-evaluated here because the Single box decides whether pitch is
            // enabled for RC.
            SetControlEnabled();
        }

        void ReverseCheckBox_CheckedChanged(object sender, System.EventArgs e) {
            if ( this.contextRibbon != null ) {
                this.contextRibbon.HatchingReverse = this.HatchingReverse;
            } else {
                raise_ParamChanged(sender, e);
            }
        }

        /// <summary>
        /// With disposing set, the finally block ensures base disposal runs even if disposing
        /// components throws. Without it, the call just forwards to the base with false.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing) {
            if ( disposing ) {
                try {
                    if ( this.components != null ) {
                        this.components.Dispose();
                    }
                    GC.KeepAlive(this);
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
    }
}
