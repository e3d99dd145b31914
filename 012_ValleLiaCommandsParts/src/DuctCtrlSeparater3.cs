/*
 * Drives the input panel for a three-section rectangular duct part. The sections are a first
 * cross-section (W1/H1) and a second and a third section, each with width, height, bend length Y,
 * inner radius and height offset Z, plus an elbow type, an overall length L and a T16 option.
 * Values move between the combo boxes and three stores: application Parameters under a
 * caller-supplied prefix (AcquireParameters/UpdateParameters), a part SettingsProvider
 * (Get/SetSpotPartsParameters), and a connection SettingsProvider that SelectedEntity fills per
 * pick and SelectedConnectPoints turns into lengths and offsets. The manual flag mutes change
 * handlers while stored values load. In edit mode the placement radios and both Z boxes are
 * locked, and Z values are neither written nor read back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    public class DuctCtrlSeparater3 : SpotPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Inner bend radii of sections 2 and 3; their TextChanged handlers raise the matching
        /// LengthY box so a radius never exceeds its bend length, the same rule IsValid reports as
        /// R2/R3.
        /// </summary>
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxRadius2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW3;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH3;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxRadius3;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox4;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxElbowType;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLengthY3;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.RadioButton radioButtonEntity;
        private System.Windows.Forms.RadioButton radioButtonPoint;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLength;
        private System.Windows.Forms.GroupBox groupBox1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxSideZ2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLengthY2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxSideZ3;
        /// <summary>
        /// Feeds the "T16" parameter and adds a ".T16" suffix to the preview image path, so
        /// toggling it only needs an image refresh.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxT16;
        private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// True only while AcquireParameters loads stored values. It keeps the radius handlers from
        /// pushing LengthY values around and stops the elbow and radio handlers from running
        /// UpdateEnabled on half-loaded state. UpdateEnabled is then called once at the end.
        /// </summary>
        private bool manual;

        /// <summary>
        /// The disposeEx flag becomes true only after layout and font setup both finish. If either
        /// throws, the finally block disposes the half-built control before the exception leaves
        /// the constructor.
        /// </summary>
        public DuctCtrlSeparater3()
        {
            bool disposeEx = false;
            try
            {
                InitializeComponent();
                // フォント初期化
                DpiHelper.SetupDefaultFont(this);
                disposeEx = true;
            }
            finally
            {
                if (!disposeEx)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Disposes the designer component container only on an explicit dispose, not from a
        /// finalizer, and then lets the base control release its own resources.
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
        /// Builds the layout from the resource file. Every numeric box is a drop-down holding
        /// doubles with a 23-character limit, and the elbow box is a fixed drop-down list. Point
        /// placement starts checked, and the handlers for the radii, elbow type, radios and T16 are
        /// attached here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlSeparater3));
            this.comboBoxRadius3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxRadius2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxH2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxH3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxElbowType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.comboBoxSideZ2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxLengthY2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.comboBoxSideZ3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxLengthY3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.radioButtonEntity = new System.Windows.Forms.RadioButton();
            this.radioButtonPoint = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxH1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.comboBoxRadius3, "comboBoxRadius3");
            this.comboBoxRadius3.MaxLength = 23;
            this.comboBoxRadius3.Name = "comboBoxRadius3";
            this.comboBoxRadius3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxRadius3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxRadius3.TextChanged += new System.EventHandler(this.comboBoxRadius3_TextChanged);

            resources.ApplyResources(this.comboBoxRadius2, "comboBoxRadius2");
            this.comboBoxRadius2.MaxLength = 23;
            this.comboBoxRadius2.Name = "comboBoxRadius2";
            this.comboBoxRadius2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxRadius2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxRadius2.TextChanged += new System.EventHandler(this.comboBoxRadius2_TextChanged);

            resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
            this.comboBoxH2.MaxLength = 23;
            this.comboBoxH2.Name = "comboBoxH2";
            this.comboBoxH2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
            this.comboBoxW2.MaxLength = 23;
            this.comboBoxW2.Name = "comboBoxW2";
            this.comboBoxW2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.comboBoxW3, "comboBoxW3");
            this.comboBoxW3.MaxLength = 23;
            this.comboBoxW3.Name = "comboBoxW3";
            this.comboBoxW3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxW3.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.comboBoxH3, "comboBoxH3");
            this.comboBoxH3.MaxLength = 23;
            this.comboBoxH3.Name = "comboBoxH3";
            this.comboBoxH3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxH3.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxLength);
            this.groupBox3.Controls.Add(this.comboBoxElbowType);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;

            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.MaxLength = 23;
            this.comboBoxLength.Name = "comboBoxLength";
            this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.comboBoxElbowType, "comboBoxElbowType");
            this.comboBoxElbowType.MaxLength = 32766;
            this.comboBoxElbowType.Name = "comboBoxElbowType";
            this.comboBoxElbowType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxElbowType.SelectedIndexChanged += new System.EventHandler(this.comboBoxElbowType_SelectedIndexChanged);

            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxH2);
            this.groupBox2.Controls.Add(this.comboBoxRadius2);
            this.groupBox2.Controls.Add(this.comboBoxSideZ2);
            this.groupBox2.Controls.Add(this.comboBoxW2);
            this.groupBox2.Controls.Add(this.comboBoxLengthY2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;

            resources.ApplyResources(this.comboBoxSideZ2, "comboBoxSideZ2");
            this.comboBoxSideZ2.MaxLength = 23;
            this.comboBoxSideZ2.Name = "comboBoxSideZ2";
            this.comboBoxSideZ2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxSideZ2.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.comboBoxLengthY2, "comboBoxLengthY2");
            this.comboBoxLengthY2.MaxLength = 23;
            this.comboBoxLengthY2.Name = "comboBoxLengthY2";
            this.comboBoxLengthY2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLengthY2.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.comboBoxH3);
            this.groupBox4.Controls.Add(this.comboBoxRadius3);
            this.groupBox4.Controls.Add(this.comboBoxSideZ3);
            this.groupBox4.Controls.Add(this.comboBoxW3);
            this.groupBox4.Controls.Add(this.comboBoxLengthY3);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;

            resources.ApplyResources(this.comboBoxSideZ3, "comboBoxSideZ3");
            this.comboBoxSideZ3.MaxLength = 23;
            this.comboBoxSideZ3.Name = "comboBoxSideZ3";
            this.comboBoxSideZ3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxSideZ3.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.comboBoxLengthY3, "comboBoxLengthY3");
            this.comboBoxLengthY3.MaxLength = 23;
            this.comboBoxLengthY3.Name = "comboBoxLengthY3";
            this.comboBoxLengthY3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLengthY3.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Controls.Add(this.radioButtonEntity);
            this.groupBox.Controls.Add(this.radioButtonPoint);
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;

            resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
            this.radioButtonEntity.Name = "radioButtonEntity";
            this.radioButtonEntity.UseVisualStyleBackColor = true;
            this.radioButtonEntity.CheckedChanged += new System.EventHandler(this.radioButtonEntity_CheckedChanged);

            resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
            this.radioButtonPoint.Checked = true;
            this.radioButtonPoint.Name = "radioButtonPoint";
            this.radioButtonPoint.TabStop = true;
            this.radioButtonPoint.UseVisualStyleBackColor = true;
            this.radioButtonPoint.CheckedChanged += new System.EventHandler(this.radioButtonPoint_CheckedChanged);

            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.comboBoxH1);
            this.groupBox1.Controls.Add(this.comboBoxW1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;

            resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
            this.comboBoxH1.MaxLength = 23;
            this.comboBoxH1.Name = "comboBoxH1";
            this.comboBoxH1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
            this.comboBoxW1.MaxLength = 23;
            this.comboBoxW1.Name = "comboBoxW1";
            this.comboBoxW1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Double;

            resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
            this.checkBoxT16.Name = "checkBoxT16";
            this.checkBoxT16.UseVisualStyleBackColor = true;
            this.checkBoxT16.CheckedChanged += new System.EventHandler(this.CheckBoxT16_CheckedChanged);

            resources.ApplyResources(this.helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
            this.helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
            this.helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconUseThicknessMoreThan15);
            this.Controls.Add(this.checkBoxT16);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Name = "DuctCtrlSeparater3";
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Fills each box's choice list from its named value list. Any exception is caught and
        /// dropped, so a failure partway leaves the later boxes unfilled while the panel still
        /// opens.
        /// </summary>
        public override void OnInitializeCtrl()
        {
            try
            {
                // Edit mode keeps the existing placement, so the placement mode and both Z offsets
                // cannot be changed.
                if (Arg.IsEdit)
                {
                    radioButtonPoint.Enabled = false;
                    radioButtonEntity.Enabled = false;
                    comboBoxSideZ2.Enabled = false;
                    comboBoxSideZ3.Enabled = false;
                }

                SetComboBoxItem(comboBoxW1, "Duct.Width", 800);
                SetComboBoxItem(comboBoxH1, "Duct.Height");
                SetComboBoxItem(comboBoxW2, "Duct.Width");
                SetComboBoxItem(comboBoxH2, "Duct.Height");
                // The bend length default is derived from the width box just filled. For example,
                // a W2 of 800 passes 400 for LengthY2, and section 3 repeats this with W3.
                double len = comboBoxW2.ValueDouble * 0.5;
                SetComboBoxItem(comboBoxLengthY2, "Duct.Length2", len);
                SetComboBoxItem(comboBoxRadius2, "Duct.Length2");
                SetComboBoxItem(comboBoxSideZ2, "Duct.Offset", 0);
                SetComboBoxItem(comboBoxW3, "Duct.Width");
                SetComboBoxItem(comboBoxH3, "Duct.Height");
                len = comboBoxW3.ValueDouble * 0.5;
                SetComboBoxItem(comboBoxLengthY3, "Duct.Length2", len);
                SetComboBoxItem(comboBoxRadius3, "Duct.Length2");
                SetComboBoxItem(comboBoxSideZ3, "Duct.Offset", 0);

                ValueList valuelist = null;

                // The elbow box is filled only when the "ElbowType2" list exists, and its first
                // entry is selected. Without that list the box stays empty, and later code that
                // indexes the selection would have nothing to read.
                string listKey = "ElbowType2";
                valuelist = ValleLia.Application.ValueLists[listKey];
                if (null != valuelist)
                {
                    comboBoxElbowType.Items.AddRange(valuelist.ToArray());
                    comboBoxElbowType.SelectedIndex = 0;
                }

                SetComboBoxItem(comboBoxLength, "Duct.Length", 900);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Packs the current box texts into part parameters. Section 3's bend length and radius go
        /// under the "...1" keys ("LengthY1", "CurveRadiusOfInside1"), while section 2 uses the
        /// "...2" keys. SetSpotPartsParameters reads these same keys back.
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters()
        {
            var settingsProvider = new SettingsProvider();
            if (Arg.IsEdit)
            {
                // For an edited duct whose width and height are swapped, each W box is written to
                // the H key and each H box to the W key. SetSpotPartsParameters reverses the same
                // mapping, so the boxes round-trip.
                if (this.IsDuctSwapWH())
                {
                    settingsProvider.set_String("Duct_W1", this.comboBoxH1.Text);
                    settingsProvider.set_String("Duct_H1", this.comboBoxW1.Text);
                    settingsProvider.set_String("Duct_W2", this.comboBoxH2.Text);
                    settingsProvider.set_String("Duct_H2", this.comboBoxW2.Text);
                    settingsProvider.set_String("Duct_W3", this.comboBoxH3.Text);
                    settingsProvider.set_String("Duct_H3", this.comboBoxW3.Text);
                }
                else
                {
                    settingsProvider.set_String("Duct_W1", this.comboBoxW1.Text);
                    settingsProvider.set_String("Duct_H1", this.comboBoxH1.Text);
                    settingsProvider.set_String("Duct_W2", this.comboBoxW2.Text);
                    settingsProvider.set_String("Duct_H2", this.comboBoxH2.Text);
                    settingsProvider.set_String("Duct_W3", this.comboBoxW3.Text);
                    settingsProvider.set_String("Duct_H3", this.comboBoxH3.Text);
                }
            }
            else
            {
                settingsProvider.set_String("Duct_W1", this.comboBoxW1.Text);
                settingsProvider.set_String("Duct_H1", this.comboBoxH1.Text);
                settingsProvider.set_String("Duct_W2", this.comboBoxW2.Text);
                settingsProvider.set_String("Duct_H2", this.comboBoxH2.Text);
                settingsProvider.set_String("Duct_W3", this.comboBoxW3.Text);
                settingsProvider.set_String("Duct_H3", this.comboBoxH3.Text);
            }
            settingsProvider.set_String("LengthY2", this.comboBoxLengthY2.Text);
            settingsProvider.set_String("CurveRadiusOfInside2", this.comboBoxRadius2.Text);
            settingsProvider.set_String("LengthY1", this.comboBoxLengthY3.Text);
            settingsProvider.set_String("CurveRadiusOfInside1", this.comboBoxRadius3.Text);
            // Expects an elbow entry to be selected. The stored value is the list item's Value,
            // not its index, unlike UpdateParameters, which stores the index.
            ValueListItem valueList = ((ValueListItem)this.comboBoxElbowType.Items[this.comboBoxElbowType.SelectedIndex]);
            settingsProvider.set_String("ElbowType", valueList.Value);
            settingsProvider.set_String("Length", this.comboBoxLength.Text);
            // The section alignment values and both Z offsets are written only when a new part is
            // placed. An edited part keeps whatever values it already holds.
            if (!Arg.IsEdit)
            {
                settingsProvider.set_String("揃え(断面)2", "下端");
                settingsProvider.set_String("Z2(ずれ)", this.comboBoxSideZ2.Text);
                settingsProvider.set_String("揃え(断面)3", "下端");
                settingsProvider.set_String("Z3(ずれ)", this.comboBoxSideZ3.Text);

            }
            settingsProvider.set_Boolean("T16", this.checkBoxT16.Checked);
            return settingsProvider;
        }

        /// <summary>
        /// Each box keeps its current value when its key is missing, because the box value is the
        /// fallback for every GetDouble and GetBoolean call.
        /// </summary>
        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            if (Arg.IsEdit)
            {
                if (this.IsDuctSwapWH())
                {
                    this.comboBoxW1.ValueDouble = @params.GetDouble("Duct_H1", this.comboBoxW1.ValueDouble);
                    this.comboBoxH1.ValueDouble = @params.GetDouble("Duct_W1", this.comboBoxH1.ValueDouble);
                    this.comboBoxW2.ValueDouble = @params.GetDouble("Duct_H2", this.comboBoxW2.ValueDouble);
                    this.comboBoxH2.ValueDouble = @params.GetDouble("Duct_W2", this.comboBoxH2.ValueDouble);
                    this.comboBoxW3.ValueDouble = @params.GetDouble("Duct_H3", this.comboBoxW3.ValueDouble);
                    this.comboBoxH3.ValueDouble = @params.GetDouble("Duct_W3", this.comboBoxH3.ValueDouble);
                }
                else
                {
                    this.comboBoxW1.ValueDouble = @params.GetDouble("Duct_W1", this.comboBoxW1.ValueDouble);
                    this.comboBoxH1.ValueDouble = @params.GetDouble("Duct_H1", this.comboBoxH1.ValueDouble);
                    this.comboBoxW2.ValueDouble = @params.GetDouble("Duct_W2", this.comboBoxW2.ValueDouble);
                    this.comboBoxH2.ValueDouble = @params.GetDouble("Duct_H2", this.comboBoxH2.ValueDouble);
                    this.comboBoxW3.ValueDouble = @params.GetDouble("Duct_W3", this.comboBoxW3.ValueDouble);
                    this.comboBoxH3.ValueDouble = @params.GetDouble("Duct_H3", this.comboBoxH3.ValueDouble);
                }
            }
            else
            {
                this.comboBoxW1.ValueDouble = @params.GetDouble("Duct_W1", this.comboBoxW1.ValueDouble);
                this.comboBoxH1.ValueDouble = @params.GetDouble("Duct_H1", this.comboBoxH1.ValueDouble);
                this.comboBoxW2.ValueDouble = @params.GetDouble("Duct_W2", this.comboBoxW2.ValueDouble);
                this.comboBoxH2.ValueDouble = @params.GetDouble("Duct_H2", this.comboBoxH2.ValueDouble);
                this.comboBoxW3.ValueDouble = @params.GetDouble("Duct_W3", this.comboBoxW3.ValueDouble);
                this.comboBoxH3.ValueDouble = @params.GetDouble("Duct_H3", this.comboBoxH3.ValueDouble);
            }
            this.comboBoxLengthY2.ValueDouble = @params.GetDouble("LengthY2", this.comboBoxLengthY2.ValueDouble);
            this.comboBoxRadius2.ValueDouble = @params.GetDouble("CurveRadiusOfInside2", this.comboBoxRadius2.ValueDouble);
            this.comboBoxLengthY3.ValueDouble = @params.GetDouble("LengthY1", this.comboBoxLengthY3.ValueDouble);
            this.comboBoxRadius3.ValueDouble = @params.GetDouble("CurveRadiusOfInside1", this.comboBoxRadius3.ValueDouble);
            // Selects the first elbow entry whose Value equals the stored "ElbowType". If nothing
            // matches, or the key is absent so the compared value is empty, the current selection
            // stays.
            for (int i = 0; i < this.comboBoxElbowType.Items.Count; i++)
            {
                if (((ValueListItem)this.comboBoxElbowType.Items[i]).Value == @params.GetString("ElbowType", ""))
                {
                    this.comboBoxElbowType.SelectedIndex = i;
                    break;
                }
            }
            this.comboBoxLength.ValueDouble = @params.GetDouble("Length", this.comboBoxLength.ValueDouble);
            if (!Arg.IsEdit)
            {
                this.comboBoxSideZ2.ValueDouble = @params.GetDouble("Z2(ずれ)", this.comboBoxSideZ2.ValueDouble);
                this.comboBoxSideZ3.ValueDouble = @params.GetDouble("Z3(ずれ)", this.comboBoxSideZ3.ValueDouble);
            }
            else
            {
                this.comboBoxSideZ2.Text = "";
                this.comboBoxSideZ3.Text = "";
            }
            this.checkBoxT16.Checked = @params.GetBoolean("T16", this.checkBoxT16.Checked);
        }

        /// <summary>
        /// The default placement is turned 90 degrees about Z. SelectedConnectPoints uses the same
        /// rotation to get the sideways direction from the base vector.
        /// </summary>
        public override Matrix GetDefaultMatrix()
        {
            return Matrix.RotationZ(90.0);
        }

        /// <summary>
        /// Passes the six cross-section sizes in the fixed order W1, H1, W2, H2, W3, H3. Lengths,
        /// radii and offsets are not included.
        /// </summary>
        public override PartsItem GetPartsItem()
        {
            var sizeArray = new List<double>();
            sizeArray.Add(this.comboBoxW1.ValueDouble);
            sizeArray.Add(this.comboBoxH1.ValueDouble);
            sizeArray.Add(this.comboBoxW2.ValueDouble);
            sizeArray.Add(this.comboBoxH2.ValueDouble);
            sizeArray.Add(this.comboBoxW3.ValueDouble);
            sizeArray.Add(this.comboBoxH3.ValueDouble);
            return this.GetPartsItem(sizeArray.ToArray());
        }

        /// <summary>
        /// Loads stored values under the prefix prmKey with manual set, so the radius and elbow
        /// handlers stay quiet. UpdateEnabled then applies visibility and enabled states once at
        /// the end.
        /// </summary>
        public override void AcquireParameters(string prmKey)
        {
            manual = true;
            if (!Arg.IsEdit)
            {
                // The point/entity choice is shared by all spot parts through one global key
                // rather than prmKey. Setting the entity radio to the opposite keeps exactly one
                // radio checked.
                radioButtonPoint.Checked = ValleLia.Application.Parameters.GetBoolean("Cmd.Parts.SpotParts.SetPoint", true);
                radioButtonEntity.Checked = !radioButtonPoint.Checked;
                comboBoxSideZ2.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "SideZ2", comboBoxSideZ2.ValueDouble);
                comboBoxSideZ3.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "SideZ3", comboBoxSideZ3.ValueDouble);
            }
            this.comboBoxW1.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "W1", this.comboBoxW1.ValueDouble);
            this.comboBoxH1.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "H1", this.comboBoxH1.ValueDouble);
            this.comboBoxW2.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "W2", this.comboBoxW2.ValueDouble);
            this.comboBoxH2.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "H2", this.comboBoxH2.ValueDouble);
            // Derived defaults apply only when nothing is stored. For example, W2 = 800 gives
            // LengthY2 = Round(400) = 400, then R2 = Round(400 × 0.5) = 200. A stored LengthY2 of
            // 600 would instead make the default R2 300.
            double len = this.comboBoxW2.ValueDouble * 0.5;
            this.comboBoxLengthY2.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "LengthY2", Calc.Round(len, 0));
            len = this.comboBoxLengthY2.ValueDouble * 0.5;
            this.comboBoxRadius2.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "RadiusIn2", Calc.Round(len, 0));
            this.comboBoxW3.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "W3", this.comboBoxW3.ValueDouble);
            this.comboBoxH3.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "H3", this.comboBoxH3.ValueDouble);
            len = this.comboBoxW3.ValueDouble * 0.5;
            this.comboBoxLengthY3.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "LengthY3", Calc.Round(len, 0));
            len = this.comboBoxLengthY3.ValueDouble * 0.5;
            this.comboBoxRadius3.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "RadiusIn3", Calc.Round(len, 0));
            // Restores the elbow type by index, so a stored index beyond the current list length
            // would not match any entry.
            this.comboBoxElbowType.SelectedIndex = ValleLia.Application.Parameters.GetInt32(prmKey + "ElbowType", 0);
            this.comboBoxLength.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Length", this.comboBoxLength.ValueDouble);
            var valueBox = checkBoxT16;
            string key = "T16";
            checkBoxT16.Checked = ValleLia.Application.Parameters.GetBoolean((prmKey + key), valueBox.Checked);
            manual = false;
            this.UpdateEnabled();
        }

        /// <summary>
        /// Mirrors AcquireParameters key for key, so every value loaded there is saved here under
        /// the same prefix. The placement choice and Z offsets are skipped in edit mode, as they
        /// are on load.
        /// </summary>
        public override void UpdateParameters(string prmKey)
        {
            if (!Arg.IsEdit)
            {
                Application.Parameters.set_Boolean("Cmd.Parts.SpotParts.SetPoint", this.radioButtonPoint.Checked);
                Application.Parameters.set_Double(prmKey + "SideZ2", this.comboBoxSideZ2.ValueDouble);
                Application.Parameters.set_Double(prmKey + "SideZ3", this.comboBoxSideZ3.ValueDouble);
            }
            Application.Parameters.set_Double(prmKey + "W1", this.comboBoxW1.ValueDouble);
            Application.Parameters.set_Double(prmKey + "H1", this.comboBoxH1.ValueDouble);
            Application.Parameters.set_Double(prmKey + "W2", this.comboBoxW2.ValueDouble);
            Application.Parameters.set_Double(prmKey + "H2", this.comboBoxH2.ValueDouble);
            Application.Parameters.set_Double(prmKey + "LengthY2", this.comboBoxLengthY2.ValueDouble);
            Application.Parameters.set_Double(prmKey + "RadiusIn2", this.comboBoxRadius2.ValueDouble);
            Application.Parameters.set_Double(prmKey + "W3", this.comboBoxW3.ValueDouble);
            Application.Parameters.set_Double(prmKey + "H3", this.comboBoxH3.ValueDouble);
            Application.Parameters.set_Double(prmKey + "LengthY3", this.comboBoxLengthY3.ValueDouble);
            Application.Parameters.set_Double(prmKey + "RadiusIn3", this.comboBoxRadius3.ValueDouble);
            Application.Parameters.set_Int32(prmKey + "ElbowType", this.comboBoxElbowType.SelectedIndex);
            Application.Parameters.set_Double(prmKey + "Length", this.comboBoxLength.ValueDouble);
            var valueBox = checkBoxT16;
            string key = "T16";
            Application.Parameters.set_Boolean(prmKey + key, valueBox.Checked);
        }

        /// <summary>
        /// Returns the labels of the invalid fields, and an empty collection means the input is
        /// accepted. Sizes must be non-empty and above zero. A bend length is checked only while
        /// its box is enabled, that is, in point mode.
        /// </summary>
        public override StringCollection IsValid()
        {
            StringCollection result = new StringCollection();
            if (string.IsNullOrEmpty(comboBoxW1.Text) || comboBoxW1.ValueDouble <= 0)
            {
                result.Add("W1(幅)");
            }
            if (string.IsNullOrEmpty(comboBoxH1.Text) || comboBoxH1.ValueDouble <= 0)
            {
                result.Add("H1(厚み)");
            }
            if (string.IsNullOrEmpty(comboBoxW2.Text) || comboBoxW2.ValueDouble <= 0)
            {
                result.Add("W2(幅)");
            }
            if (string.IsNullOrEmpty(comboBoxH2.Text) || comboBoxH2.ValueDouble <= 0)
            {
                result.Add("H2(厚み)");
            }

            if (comboBoxLengthY2.Enabled)
            {
                if (string.IsNullOrEmpty(comboBoxLengthY2.Text) || comboBoxLengthY2.ValueDouble <= 0)
                {
                    result.Add("Y2(長さ)");
                }
            }
            double length_1 = 0;
            double length_2 = 0;
            double max = 0;
            // The radius must be positive and at most its bend length, whether or not the radius
            // box is visible. For example, R2 = 500 with LengthY2 = 400 adds "R2(半径)".
            if (string.IsNullOrEmpty(comboBoxRadius2.Text) || comboBoxRadius2.ValueDouble <= 0 || comboBoxRadius2.ValueDouble > comboBoxLengthY2.ValueDouble)
            {
                result.Add("R2(半径)");
            }
            if (!Arg.IsEdit && string.IsNullOrEmpty(comboBoxSideZ2.Text))
            {
                result.Add("Z2(高さ)");
            }
            if (string.IsNullOrEmpty(comboBoxW3.Text) || comboBoxW3.ValueDouble <= 0)
            {
                result.Add("W3(幅)");
            }
            if (string.IsNullOrEmpty(comboBoxH3.Text) || comboBoxH3.ValueDouble <= 0)
            {
                result.Add("H3(厚み)");
            }
            if (comboBoxLengthY3.Enabled)
            {
                if (string.IsNullOrEmpty(comboBoxLengthY3.Text) || comboBoxLengthY3.ValueDouble <= 0)
                {
                    result.Add("Y3(長さ)");
                }
            }
            if (string.IsNullOrEmpty(comboBoxRadius3.Text) || comboBoxRadius3.ValueDouble <= 0 || comboBoxRadius3.ValueDouble > comboBoxLengthY3.ValueDouble)
            {
                result.Add("R3(半径)");
            }
            if (!Arg.IsEdit && string.IsNullOrEmpty(comboBoxSideZ3.Text))
            {
                result.Add("Z3(高さ)");
            }
            // The minimum L is the larger of section 2's and section 3's width, each plus its
            // radius when the elbow index is not 2. For example, W2 800 + R2 400 = 1200 and W3 600
            // + R3 300 = 900, so L must be at least 1200, and L = 900 adds "L(長さ):最小1200".
            length_1 = comboBoxW2.ValueDouble;
            if (comboBoxElbowType.SelectedIndex != 2)
            {
                length_1 = comboBoxRadius2.ValueDouble + length_1;
            }
            length_2 = comboBoxW3.ValueDouble;
            if (comboBoxElbowType.SelectedIndex != 2)
            {
                length_2 = comboBoxRadius3.ValueDouble + length_2;
            }
            max = System.Math.Max(length_1, length_2);
            // L is checked only in point mode. In entity mode the length comes from the picked
            // points in SelectedConnectPoints.
            if (comboBoxLength.Enabled)
            {
                if (!string.IsNullOrEmpty(comboBoxLength.Text) && comboBoxLength.ValueDouble > 0)
                {
                    if (comboBoxLength.ValueDouble < max)
                    {
                        result.Add("L(長さ):最小" + max);
                    }
                }
                else
                {
                    result.Add("L(長さ)");
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the preview image name from the base path, a dot and the selected elbow Value,
        /// plus ".T16" when that box is checked. For example, with "LR" and T16 checked, the name
        /// is the base path followed by ".LR.T16". With no elbow selected, the result is empty.
        /// </summary>
        public override string GetImagePath()
        {
            if (comboBoxElbowType.SelectedIndex == -1)
            {
                return "";
            }
            string result = base.GetImagePath();
            ValueListItem valueList = ((ValueListItem)comboBoxElbowType.Items[comboBoxElbowType.SelectedIndex]);
            result = result + "." + valueList.Value;

            if (checkBoxT16.Checked)
            {
                result = result + ".T16";
            }
            return result;
        }

        /// <summary>
        /// Sets the Enter-key focus order to section 1, then section 2's five boxes, section 3's
        /// five boxes, the elbow type and L, all in group 0. The radios and T16 box are not part of
        /// the sequence.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.comboBoxW1, 0);
            list.Add(this.comboBoxH1, 0);
            list.Add(this.comboBoxW2, 0);
            list.Add(this.comboBoxH2, 0);
            list.Add(this.comboBoxLengthY2, 0);
            list.Add(this.comboBoxRadius2, 0);
            list.Add(this.comboBoxSideZ2, 0);
            list.Add(this.comboBoxW3, 0);
            list.Add(this.comboBoxH3, 0);
            list.Add(this.comboBoxLengthY3, 0);
            list.Add(this.comboBoxRadius3, 0);
            list.Add(this.comboBoxSideZ3, 0);
            list.Add(this.comboBoxElbowType, 0);
            list.Add(this.comboBoxLength, 0);
        }

        /// <summary>
        /// Entity mode means placement by picking existing ducts; UpdateEnabled then disables the Y
        /// and L boxes.
        /// </summary>
        public override bool IsConnectMode()
        {
            return this.radioButtonEntity.Checked;
        }

        /// <summary>
        /// Three picks are expected, numbered 0 to 2 in SelectedEntity for section 1, section 2 and
        /// section 3.
        /// </summary>
        public override int GetConnectItemCount()
        {
            return 3;
        }

        public override int GetConnectAlignmentIndex()
        {
            return 0;
        }

        /// <summary>
        /// Turns the picked points into part parameters, with points[0] as the section 1 position.
        /// It reads the staging keys "_Duct_W2/H2/W3/H3" and the "Connected" flags that
        /// SelectedEntity writes, falling back to the box values when they are absent. z_vector is
        /// the sideways direction from Z × base vector, and point is the base vector turned 90
        /// degrees.
        /// </summary>
        public override void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam)
        {
            double H1 = ductParam.GetDouble("Duct_H1", this.comboBoxH1.ValueDouble);
            double W1 = ductParam.GetDouble("Duct_W1", this.comboBoxW1.ValueDouble);
            double H2 = ductParam.GetDouble("_Duct_H2", this.comboBoxH2.ValueDouble);
            double H3 = ductParam.GetDouble("_Duct_H3", this.comboBoxH3.ValueDouble);
            double W2 = ductParam.GetDouble("_Duct_W2", this.comboBoxW2.ValueDouble);
            double W3 = ductParam.GetDouble("_Duct_W3", this.comboBoxW3.ValueDouble);
            bool connected2 = ductParam.GetBoolean("Connected2", false);
            bool connected3 = ductParam.GetBoolean("Connected3", false);
            bool swaped = false;
            Point z_vector = Point.Cross(Point.ZVector, baseVector);
            Matrix mx = Matrix.RotationZ(90.0);
            Point point = baseVector * mx;

            if (points.Count > 1)
            {
                Point p1 = points[0];
                Point p2 = points[1];
                Point distVec = p2 - p1;
                double len;
                // A positive component of the second pick along z_vector puts that pick on section
                // 3's side. The section 2 and 3 sizes, heights and connected flags are then
                // swapped, and swaped records this so the third pick is handled as section 2.
                if (distVec.ComponentsOfVector(z_vector) > 0.0)
                {
                    ductParam.set_Double("Duct_W2", W3);
                    ductParam.set_Double("Duct_W3", W2);
                    ductParam.set_Double("Duct_H2", H3);
                    ductParam.set_Double("Duct_H3", H2);
                    double tmp = H2;
                    H2 = H3;
                    H3 = tmp;
                    bool ctmp = connected2;
                    connected2 = connected3;
                    connected3 = ctmp;
                    swaped = true;

                    // L is the distance along the base vector plus half of W2. For example, a
                    // component of 1000 with W2 = 800 gives 1400. The sideways bend length
                    // subtracts half of W1.
                    len = distVec.ComponentsOfVector(baseVector) + W2 * 0.5;
                    ductParam.set_Double("Length", len);
                    len = distVec.ComponentsOfVector(point) - W1 * 0.5;
                    ductParam.set_Double("LengthY1", len);
                    Point sp_pos_1 = points[0];
                    Point sp_pos_2 = points[1];
                    // An unconnected pick at the same height as points[0] keeps the typed Z
                    // offset. Otherwise the offset is the height difference plus half of (H1 −
                    // H3). For example, 100 + (400 − 300) × 0.5 = 150.
                    if (!connected3 && Calc.IsNearValue(sp_pos_2.Z, sp_pos_1.Z))
                    {
                        ductParam.set_Double("Z3(ずれ)", this.comboBoxSideZ3.ValueDouble);
                    }
                    else
                    {
                        len = distVec.ComponentsOfVector(Point.ZVector) + (H1 - H3) * 0.5;
                        ductParam.set_Double("Z3(ずれ)", len);
                    }

                    // Only one side has a pick so far, so the other side's bend length comes from
                    // its box. A third pick overwrites it below.
                    ductParam.set_Double("LengthY2", this.comboBoxLengthY2.ValueDouble);
                }
                else
                {
                    ductParam.set_Double("Duct_W2", W2);
                    ductParam.set_Double("Duct_W3", W3);
                    ductParam.set_Double("Duct_H2", H2);
                    ductParam.set_Double("Duct_H3", H3);
                    len = distVec.ComponentsOfVector(baseVector) + W2 * 0.5;
                    ductParam.set_Double("Length", len);
                    len = distVec.ComponentsOfVector(-point) - W1 * 0.5;
                    ductParam.set_Double("LengthY2", len);
                    Point sp_pos_1 = points[0];
                    Point sp_pos_2 = points[1];
                    if (!connected2 && Calc.IsNearValue(sp_pos_2.Z, sp_pos_1.Z))
                    {
                        ductParam.set_Double("Z2(ずれ)", this.comboBoxSideZ2.ValueDouble);
                    }
                    else
                    {
                        len = distVec.ComponentsOfVector(Point.ZVector) + (H1 - H2) * 0.5;
                        ductParam.set_Double("Z2(ずれ)", len);
                    }

                    ductParam.set_Double("LengthY1", this.comboBoxLengthY3.ValueDouble);
                }
            }
            else
            {
                ductParam.set_Double("Length", this.comboBoxLength.ValueDouble);
            }
            // The third pick fills whichever side the second pick did not. It uses the same
            // projection and Z rules, with the side chosen by swaped.
            if (points.Count > 2)
            {
                Point p1 = points[0];
                Point sp_pos_2;
                Point sp_pos_1;
                Point distVec;
                double len;
                distVec = points[2] - p1;
                if (!swaped)
                {
                    len = distVec.ComponentsOfVector(point) - W1 * 0.5;
                    ductParam.set_Double("LengthY1", len);
                    sp_pos_1 = points[0];
                    sp_pos_2 = points[2];
                    if (!connected3 && Calc.IsNearValue(sp_pos_2.Z, sp_pos_1.Z))
                    {
                        ductParam.set_Double("Z3(ずれ)", this.comboBoxSideZ3.ValueDouble);
                    }
                    else
                    {
                        len = distVec.ComponentsOfVector(Point.ZVector) + (H1 - H3) * 0.5;
                        ductParam.set_Double("Z3(ずれ)", len);
                    }
                }
                else
                {
                    len = distVec.ComponentsOfVector(-point) - W1 * 0.5;
                    ductParam.set_Double("LengthY2", len);
                    sp_pos_1 = points[0];
                    sp_pos_2 = points[2];
                    if (!connected2 && Calc.IsNearValue(sp_pos_2.Z, sp_pos_1.Z))
                    {
                        ductParam.set_Double("Z2(ずれ)", this.comboBoxSideZ2.ValueDouble);
                    }
                    else
                    {
                        len = distVec.ComponentsOfVector(Point.ZVector) + (H1 - H2) * 0.5;
                        ductParam.set_Double("Z2(ずれ)", len);
                    }
                }
            }
        }

        /// <summary>
        /// Records the size of duct pick no. Pick 0 writes the final section 1 keys directly. Picks
        /// 1 and 2 write staging keys with a leading underscore, which SelectedConnectPoints later
        /// resolves to section 2 or 3 depending on the pick geometry. It always returns true.
        /// </summary>
        public override bool SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal, SettingsProvider ductParam)
        {
            if (item != null)
            {
                var size = item.Size;
                // Only a rectangular duct gives its real size, taken from the face nearest the
                // normal, and marks the section as connected. Any other item, or no item, falls
                // back to the box texts with the connected flag false.
                if (size.IsRectDuctType())
                {
                    Size ductSize = item.GetNearRectDuctSize(normal);
                    switch (no)
                    {
                        case 0:
                            ductParam.set_Double("Duct_W1", ductSize.W);
                            ductParam.set_Double("Duct_H1", ductSize.H);
                            break;
                        case 1:
                            ductParam.set_Double("_Duct_W2", ductSize.W);
                            ductParam.set_Double("_Duct_H2", ductSize.H);
                            ductParam.set_Boolean("Connected2", true);
                            break;
                        case 2:
                            ductParam.set_Double("_Duct_W3", ductSize.W);
                            ductParam.set_Double("_Duct_H3", ductSize.H);
                            ductParam.set_Boolean("Connected3", true);
                            break;
                    }
                }
                else
                {
                    switch (no)
                    {
                        case 0:
                            ductParam.set_String("Duct_W1", this.comboBoxW1.Text);
                            ductParam.set_String("Duct_H1", this.comboBoxH1.Text);
                            break;
                        case 1:
                            ductParam.set_String("_Duct_W2", this.comboBoxW2.Text);
                            ductParam.set_String("_Duct_H2", this.comboBoxH2.Text);
                            ductParam.set_Boolean("Connected2", false);
                            break;
                        case 2:
                            ductParam.set_String("_Duct_W3", this.comboBoxW3.Text);
                            ductParam.set_String("_Duct_H3", this.comboBoxH3.Text);
                            ductParam.set_Boolean("Connected3", false);
                            break;
                    }
                }

            }
            else
            {
                switch (no)
                {
                    case 0:
                        ductParam.set_String("Duct_W1", this.comboBoxW1.Text);
                        ductParam.set_String("Duct_H1", this.comboBoxH1.Text);
                        break;
                    case 1:
                        ductParam.set_String("_Duct_W2", this.comboBoxW2.Text);
                        ductParam.set_String("_Duct_H2", this.comboBoxH2.Text);
                        ductParam.set_Boolean("Connected2", false);
                        break;
                    case 2:
                        ductParam.set_String("_Duct_W3", this.comboBoxW3.Text);
                        ductParam.set_String("_Duct_H3", this.comboBoxH3.Text);
                        ductParam.set_Boolean("Connected3", false);
                        break;
                }

            }
            return true;
        }

        /// <summary>
        /// Raises an image refresh, hides both radius boxes for the "LR" elbow type, and enables
        /// Y2, Y3 and L only in point mode. It expects an elbow entry to be selected. In edit mode
        /// it re-applies the placement and Z locks that OnInitializeCtrl set.
        /// </summary>
        private void UpdateEnabled()
        {

            this.raise_ImageChanged(this, null);
            ValueListItem valueList = ((ValueListItem)comboBoxElbowType.Items[comboBoxElbowType.SelectedIndex]);
            string LR = "LR";
            if (valueList.Value == LR)
            {
                this.comboBoxRadius2.Visible = false;
                this.comboBoxRadius3.Visible = false;
            }
            else
            {
                this.comboBoxRadius2.Visible = true;
                this.comboBoxRadius3.Visible = true;
            }
            bool b = !IsConnectMode() ;
            this.comboBoxLengthY2.Enabled = b;
            this.comboBoxLengthY3.Enabled = b;
            this.comboBoxLength.Enabled = b;
            if (Arg.IsEdit)
            {
                this.radioButtonPoint.Enabled = false;
                this.radioButtonEntity.Enabled = false;
                this.comboBoxSideZ2.Enabled = false;
                this.comboBoxSideZ3.Enabled = false;
            }
        }

        /// <summary>
        /// Raises LengthY2 to match when the typed radius exceeds it. For example, LengthY2 300
        /// with R2 changed to 400 becomes 400. Lowering the radius never shrinks the bend length.
        /// </summary>
        private void comboBoxRadius2_TextChanged(object sender, EventArgs e)
        {
            if (!this.manual)
            {
                double lengthY2 = this.comboBoxLengthY2.ValueDouble;
                if (lengthY2 < this.comboBoxRadius2.ValueDouble)
                {
                    this.comboBoxLengthY2.ValueDouble = this.comboBoxRadius2.ValueDouble;
                }
            }
        }

        private void comboBoxRadius3_TextChanged(object sender, EventArgs e)
        {
            if (!this.manual)
            {
                double lengthY3 = this.comboBoxLengthY3.ValueDouble;
                if (lengthY3 < this.comboBoxRadius3.ValueDouble)
                {
                    this.comboBoxLengthY3.ValueDouble = this.comboBoxRadius3.ValueDouble;
                }
            }
        }

        /// <summary>
        /// Repeats the image refresh and radius visibility part of UpdateEnabled without touching
        /// the enabled states. During loading it does nothing, and UpdateEnabled covers the same
        /// work afterwards.
        /// </summary>
        private void comboBoxElbowType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.manual)
            {
                return;
            }
            this.raise_ImageChanged(this, null);
            ValueListItem valueList = ((ValueListItem)comboBoxElbowType.Items[comboBoxElbowType.SelectedIndex]);
            string LR = "LR";
            if (valueList.Value == LR)
            {
                this.comboBoxRadius2.Visible = false;
                this.comboBoxRadius3.Visible = false;
            }
            else
            {
                this.comboBoxRadius2.Visible = true;
                this.comboBoxRadius3.Visible = true;
            }
        }

        /// <summary>
        /// Resets the placement matrix on every change, even during loading. Only the enabled-state
        /// update waits for manual to clear.
        /// </summary>
        private void radioButtonPoint_CheckedChanged(object sender, EventArgs e)
        {
            this.ResetMatrix();
            if (!this.manual)
            {
                this.UpdateEnabled();
            }
        }

        private void radioButtonEntity_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.manual)
            {
                this.UpdateEnabled();
            }
        }

        /// <summary>
        /// T16 changes only the image name, so a refresh is all that is needed.
        /// </summary>
        private void CheckBoxT16_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_ImageChanged(null, null);
        }
    }
}
