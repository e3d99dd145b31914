/*
 * Provides the settings panel for a duct hopper fitting that joins a W1×H1 end to a W2×H2 end,
 * placed either by picking points or by connecting to existing ducts. The host moves values
 * through it in pairs: AcquireParameters and UpdateParameters load and save stored defaults under
 * a caller-given key prefix, while GetSpotPartsParameters and SetSpotPartsParameters exchange a
 * SettingsProvider for the fitting itself. In connect mode, SelectedEntity and
 * SelectedConnectPoints write sizes, offsets and length straight into the shared duct parameters.
 * UpdateEnabled keeps the length, offset and alignment controls in step with the mode and the edit
 * flag, then requests a new preview image, whose name GetImagePath builds from the same buttons.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Forms;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Panel for a hopper whose first end takes W1/H1/L1 and whose second end takes W2/H2/L2, with
    /// an overall Length between them. Placement is by picked points when radioButtonPoint is
    /// checked and by connection when radioButtonEntity is checked.
    /// </summary>
    public class DuctCtrlHopper : SpotPartsControl, IMoveFocusByEnterKey
    {
        private System.Windows.Forms.RadioButton radioButtonPoint;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.RadioButton radioButtonEntity;
        private System.Windows.Forms.GroupBox groupBox2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxL2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH2;
        private System.Windows.Forms.GroupBox groupBox1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxL1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH1;
        private System.Windows.Forms.Panel panelArrangeSection;
        private System.Windows.Forms.RadioButton radioButtonArrangeSectionLower;
        private System.Windows.Forms.RadioButton radioButtonArrangeSectionUpper;
        private System.Windows.Forms.Label labelArrangeSection;
        private System.Windows.Forms.RadioButton radioButtonArrangeSectionCenter;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxOffsetZ;
        private System.Windows.Forms.Label labelArrangePlane;
        private System.Windows.Forms.RadioButton radioButtonArrangePlaneRight;
        private System.Windows.Forms.RadioButton radioButtonArrangePlaneLeft;
        private System.Windows.Forms.RadioButton radioButtonArrangePlaneCenter;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxOffsetY;
        private System.Windows.Forms.Panel panelArrangePlane;
        private System.Windows.Forms.GroupBox groupBox3;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLength;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW2;
        /// <summary>
        /// Adds ".T16" to the preview image name and is exchanged under "T16" in both the fitting
        /// parameters and the stored defaults.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxT16;
        private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
        /// <summary>
        /// Released in Dispose only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// アンカー図形反映時に外観形状が変更されていたらｔｒｕｅが入る。
        /// </summary>
        bool HopperTypeChanged;

        /// <summary>
        /// 長方形-円形フラグ　　trueは円形
        /// </summary>
        bool RectCircleHopper;

        public DuctCtrlHopper()
        {
            try
            {
                // If building the child controls or setting the DPI font throws, the partly built
                // control is disposed before the exception is rethrown, so the caller never
                // receives a half-initialised instance.
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlHopper));
            this.radioButtonPoint = new System.Windows.Forms.RadioButton();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.radioButtonEntity = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxL2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxH2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxL1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxH1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.panelArrangeSection = new System.Windows.Forms.Panel();
            this.radioButtonArrangeSectionLower = new System.Windows.Forms.RadioButton();
            this.radioButtonArrangeSectionUpper = new System.Windows.Forms.RadioButton();
            this.labelArrangeSection = new System.Windows.Forms.Label();
            this.radioButtonArrangeSectionCenter = new System.Windows.Forms.RadioButton();
            this.comboBoxOffsetZ = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.labelArrangePlane = new System.Windows.Forms.Label();
            this.radioButtonArrangePlaneRight = new System.Windows.Forms.RadioButton();
            this.radioButtonArrangePlaneLeft = new System.Windows.Forms.RadioButton();
            this.radioButtonArrangePlaneCenter = new System.Windows.Forms.RadioButton();
            this.comboBoxOffsetY = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.panelArrangePlane = new System.Windows.Forms.Panel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBox.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panelArrangeSection.SuspendLayout();
            this.panelArrangePlane.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioButtonPoint
            // 
            resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
            this.radioButtonPoint.Checked = true;
            this.radioButtonPoint.Name = "radioButtonPoint";
            this.radioButtonPoint.TabStop = true;
            this.radioButtonPoint.UseVisualStyleBackColor = true;
            this.radioButtonPoint.CheckedChanged += new System.EventHandler(this.radioButtonPoint_CheckedChanged);
            // 
            // groupBox
            // 
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Controls.Add(this.radioButtonEntity);
            this.groupBox.Controls.Add(this.radioButtonPoint);
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // radioButtonEntity
            // 
            resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
            this.radioButtonEntity.Name = "radioButtonEntity";
            this.radioButtonEntity.UseVisualStyleBackColor = true;
            this.radioButtonEntity.CheckedChanged += new System.EventHandler(this.radioButtonEntity_CheckedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxW2);
            this.groupBox2.Controls.Add(this.comboBoxL2);
            this.groupBox2.Controls.Add(this.comboBoxH2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // comboBoxW2
            // 
            resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
            this.comboBoxW2.MaxLength = 23;
            this.comboBoxW2.Name = "comboBoxW2";
            this.comboBoxW2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxL2
            // 
            resources.ApplyResources(this.comboBoxL2, "comboBoxL2");
            this.comboBoxL2.MaxLength = 23;
            this.comboBoxL2.Name = "comboBoxL2";
            this.comboBoxL2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxL2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxH2
            // 
            resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
            this.comboBoxH2.MaxLength = 23;
            this.comboBoxH2.Name = "comboBoxH2";
            this.comboBoxH2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.comboBoxL1);
            this.groupBox1.Controls.Add(this.comboBoxW1);
            this.groupBox1.Controls.Add(this.comboBoxH1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboBoxL1
            // 
            resources.ApplyResources(this.comboBoxL1, "comboBoxL1");
            this.comboBoxL1.MaxLength = 23;
            this.comboBoxL1.Name = "comboBoxL1";
            this.comboBoxL1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxL1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxW1
            // 
            resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
            this.comboBoxW1.MaxLength = 23;
            this.comboBoxW1.Name = "comboBoxW1";
            this.comboBoxW1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxH1
            // 
            resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
            this.comboBoxH1.MaxLength = 23;
            this.comboBoxH1.Name = "comboBoxH1";
            this.comboBoxH1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // panelArrangeSection
            // 
            resources.ApplyResources(this.panelArrangeSection, "panelArrangeSection");
            this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionLower);
            this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionUpper);
            this.panelArrangeSection.Controls.Add(this.labelArrangeSection);
            this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionCenter);
            this.panelArrangeSection.Controls.Add(this.comboBoxOffsetZ);
            this.panelArrangeSection.Name = "panelArrangeSection";
            // 
            // radioButtonArrangeSectionLower
            // 
            resources.ApplyResources(this.radioButtonArrangeSectionLower, "radioButtonArrangeSectionLower");
            this.radioButtonArrangeSectionLower.Name = "radioButtonArrangeSectionLower";
            this.radioButtonArrangeSectionLower.UseVisualStyleBackColor = true;
            this.radioButtonArrangeSectionLower.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // 
            // radioButtonArrangeSectionUpper
            // 
            resources.ApplyResources(this.radioButtonArrangeSectionUpper, "radioButtonArrangeSectionUpper");
            this.radioButtonArrangeSectionUpper.Name = "radioButtonArrangeSectionUpper";
            this.radioButtonArrangeSectionUpper.UseVisualStyleBackColor = true;
            this.radioButtonArrangeSectionUpper.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // 
            // labelArrangeSection
            // 
            resources.ApplyResources(this.labelArrangeSection, "labelArrangeSection");
            this.labelArrangeSection.Name = "labelArrangeSection";
            // 
            // radioButtonArrangeSectionCenter
            // 
            resources.ApplyResources(this.radioButtonArrangeSectionCenter, "radioButtonArrangeSectionCenter");
            this.radioButtonArrangeSectionCenter.Checked = true;
            this.radioButtonArrangeSectionCenter.Name = "radioButtonArrangeSectionCenter";
            this.radioButtonArrangeSectionCenter.TabStop = true;
            this.radioButtonArrangeSectionCenter.UseVisualStyleBackColor = true;
            this.radioButtonArrangeSectionCenter.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // 
            // comboBoxOffsetZ
            // 
            resources.ApplyResources(this.comboBoxOffsetZ, "comboBoxOffsetZ");
            this.comboBoxOffsetZ.MaxLength = 23;
            this.comboBoxOffsetZ.Name = "comboBoxOffsetZ";
            this.comboBoxOffsetZ.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxOffsetZ.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // labelArrangePlane
            // 
            resources.ApplyResources(this.labelArrangePlane, "labelArrangePlane");
            this.labelArrangePlane.Name = "labelArrangePlane";
            // 
            // radioButtonArrangePlaneRight
            // 
            resources.ApplyResources(this.radioButtonArrangePlaneRight, "radioButtonArrangePlaneRight");
            this.radioButtonArrangePlaneRight.Name = "radioButtonArrangePlaneRight";
            this.radioButtonArrangePlaneRight.UseVisualStyleBackColor = true;
            this.radioButtonArrangePlaneRight.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // 
            // radioButtonArrangePlaneLeft
            // 
            resources.ApplyResources(this.radioButtonArrangePlaneLeft, "radioButtonArrangePlaneLeft");
            this.radioButtonArrangePlaneLeft.Name = "radioButtonArrangePlaneLeft";
            this.radioButtonArrangePlaneLeft.UseVisualStyleBackColor = true;
            this.radioButtonArrangePlaneLeft.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // 
            // radioButtonArrangePlaneCenter
            // 
            resources.ApplyResources(this.radioButtonArrangePlaneCenter, "radioButtonArrangePlaneCenter");
            this.radioButtonArrangePlaneCenter.Checked = true;
            this.radioButtonArrangePlaneCenter.Name = "radioButtonArrangePlaneCenter";
            this.radioButtonArrangePlaneCenter.TabStop = true;
            this.radioButtonArrangePlaneCenter.UseVisualStyleBackColor = true;
            this.radioButtonArrangePlaneCenter.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // 
            // comboBoxOffsetY
            // 
            resources.ApplyResources(this.comboBoxOffsetY, "comboBoxOffsetY");
            this.comboBoxOffsetY.MaxLength = 23;
            this.comboBoxOffsetY.Name = "comboBoxOffsetY";
            this.comboBoxOffsetY.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxOffsetY.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // panelArrangePlane
            // 
            resources.ApplyResources(this.panelArrangePlane, "panelArrangePlane");
            this.panelArrangePlane.Controls.Add(this.labelArrangePlane);
            this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneRight);
            this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneLeft);
            this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneCenter);
            this.panelArrangePlane.Controls.Add(this.comboBoxOffsetY);
            this.panelArrangePlane.Name = "panelArrangePlane";
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.panelArrangeSection);
            this.groupBox3.Controls.Add(this.panelArrangePlane);
            this.groupBox3.Controls.Add(this.comboBoxLength);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // comboBoxLength
            // 
            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.MaxLength = 23;
            this.comboBoxLength.Name = "comboBoxLength";
            this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // checkBoxT16
            // 
            resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
            this.checkBoxT16.Name = "checkBoxT16";
            this.checkBoxT16.UseVisualStyleBackColor = true;
            this.checkBoxT16.CheckedChanged += new System.EventHandler(this.checkBoxT16_CheckedChanged);
            // 
            // helpIconUseThicknessMoreThan15
            // 
            resources.ApplyResources(this.helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
            this.helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
            this.helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";
            // 
            // DuctCtrlHopper
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconUseThicknessMoreThan15);
            this.Controls.Add(this.checkBoxT16);
            this.Controls.Add(this.groupBox);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox3);
            this.Name = "DuctCtrlHopper";
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.panelArrangeSection.ResumeLayout(false);
            this.panelArrangeSection.PerformLayout();
            this.panelArrangePlane.ResumeLayout(false);
            this.panelArrangePlane.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <remarks>リボンタブが切り替えられたときも呼ばれます</remarks>
        public override void OnInitializeCtrl()
        {
            try
            {
                // While editing an existing fitting, the user cannot switch the placement mode or
                // the alignment. UpdateEnabled repeats the panel lock and also forces both
                // alignments back to center.
                if (Arg.IsEdit)
                {
                    radioButtonPoint.Enabled = false;
                    radioButtonEntity.Enabled = false;
                    panelArrangePlane.Enabled = false;
                    panelArrangeSection.Enabled = false;
                }

                // Each size box gets its dropdown list from the named list key. The widths default
                // to 500 for the first end and 400 for the second, and both offsets default to 0.
                SetComboBoxItem(comboBoxW1, "Duct.Width", 500);
                SetComboBoxItem(comboBoxH1, "Duct.Height");
                SetComboBoxItem(comboBoxW2, "Duct.Width", 400);
                SetComboBoxItem(comboBoxH2, "Duct.Height");

                SetComboBoxItem(comboBoxLength, "Duct.Length");

                SetComboBoxItem(comboBoxL1, "Duct.StraightLength");
                SetComboBoxItem(comboBoxL2, "Duct.StraightLength");

                SetComboBoxItem(comboBoxOffsetY, "Duct.Offset", 0);
                SetComboBoxItem(comboBoxOffsetZ, "Duct.Offset", 0);

                // Image keys are built from the control's Name. For example, a Name of
                // "DuctCtrlHopper" looks up "Cmd.Parts.DuctCtrlHopper.ArrangePlaneCenter".
                string prmKey = "Cmd.Parts." + Name + ".";
                radioButtonArrangePlaneCenter.Image = ValleLia.Application.SmallImages[prmKey + "ArrangePlaneCenter"];
                radioButtonArrangePlaneLeft.Image = ValleLia.Application.SmallImages[prmKey + "ArrangePlaneLeft"];
                radioButtonArrangePlaneRight.Image = ValleLia.Application.SmallImages[prmKey + "ArrangePlaneRight"];

                radioButtonArrangeSectionCenter.Image = ValleLia.Application.SmallImages[prmKey + "ArrangeSectionCenter"];
                radioButtonArrangeSectionUpper.Image = ValleLia.Application.SmallImages[prmKey + "ArrangeSectionUpper"];
                radioButtonArrangeSectionLower.Image = ValleLia.Application.SmallImages[prmKey + "ArrangeSectionLower"];
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 値を取得する
        /// </summary>
        /// <remarks>GetSpotPartsParametersは、抽象クラス（＝SpotPartsControl ）から実装されたメソッドです。</remarks>
        public override SettingsProvider GetSpotPartsParameters()
        {
            // Both shape flags are cleared at the start of every collection. IsTypeRect therefore
            // reports a rectangular hopper until HopperTypeChanged is set again.
            HopperTypeChanged = false;
            RectCircleHopper = false;

            SettingsProvider ret = new SettingsProvider();

            // The sizes are passed as the raw box text, not as parsed doubles.
            // SetSpotPartsParameters reads them back with GetDouble under the same keys.
            ret.Add("Duct_W1", comboBoxW1.Text);
            ret.Add("Duct_H1", comboBoxH1.Text);
            ret.Add("StraightLength1", comboBoxL1.Text);

            ret.Add("Duct_W2", comboBoxW2.Text);
            ret.Add("Duct_H2", comboBoxH2.Text);
            ret.Add("StraightLength2", comboBoxL2.Text);

            if (!IsConnectMode())
            {
                // In point mode the typed overall length is used as it is.
                ret.Add("Length", comboBoxLength.Text);
            }
            else
            {
                // In connect mode the Length box is disabled, so the length is derived instead as
                // L2 + DefaultHopperLength + L1. For example, L1 = 100 and L2 = 150 give 250 plus
                // DefaultHopperLength.
                double len1 = comboBoxL1.ValueDouble;
                double alpha = ValleLia.Entities.Facility.DuctJoint.DefaultHopperLength;

                double len = comboBoxL2.ValueDouble;
                double len2 = len + (alpha + len1);
                ret.Add("Length", len2.ToString());
            }

            // "fromControl" is true only in point mode, which tells the consumer that the
            // alignment and length came from this panel rather than from picked connections.
            ret.Add("fromControl", !IsConnectMode());
            if (!IsConnectMode())
            {
                // Plane alignment is written only in point mode. The value strings "左端", "右端" and
                // "中心" must match the ones that SetSpotPartsParameters compares against.
                if (radioButtonArrangePlaneLeft.Checked) ret.Add("揃え(平面)(Ctrl)", "左端");
                else if (radioButtonArrangePlaneRight.Checked) ret.Add("揃え(平面)(Ctrl)", "右端");
                else ret.Add("揃え(平面)(Ctrl)", "中心");
                // The offset is taken from the box only for a left or right alignment. A center
                // alignment always records 0, even if the box still holds an old value.
                if (radioButtonArrangePlaneLeft.Checked || radioButtonArrangePlaneRight.Checked) ret.Add("ズレ幅(平面)(Ctrl)", comboBoxOffsetY.ValueDouble);
                else ret.Add("ズレ幅(平面)(Ctrl)", 0d);
            }

            // Height alignment and its offset are written in both modes, following the same
            // pattern as the plane pair but with "下端" and "天端".
            if (radioButtonArrangeSectionLower.Checked) ret.Add("揃え(高さ)(Ctrl)", "下端");
            else if (radioButtonArrangeSectionUpper.Checked) ret.Add("揃え(高さ)(Ctrl)", "天端");
            else ret.Add("揃え(高さ)(Ctrl)", "中心");
            if (radioButtonArrangeSectionLower.Checked || radioButtonArrangeSectionUpper.Checked) ret.Add("ズレ幅(高さ)(Ctrl)", comboBoxOffsetZ.ValueDouble);
            else ret.Add("ズレ幅(高さ)(Ctrl)", 0d);

            ret.Add("T16", checkBoxT16.Checked);

            return ret;
        }

        /// <summary>
        /// 値を設定する
        /// </summary>
        /// <remarks>SetSpotPartsParametersは、抽象クラス（＝SpotPartsControl ）から実装されたメソッドです。</remarks>
        public override void SetSpotPartsParameters(ValleLia.Tools.SettingsProvider @params)
        {
            // Each lookup falls back on the box's current value, so a key that is missing leaves
            // that field unchanged.
            comboBoxW1.ValueDouble = @params.GetDouble("Duct_W1", comboBoxW1.ValueDouble);
            comboBoxH1.ValueDouble = @params.GetDouble("Duct_H1", comboBoxH1.ValueDouble);
            comboBoxL1.ValueDouble = @params.GetDouble("StraightLength1", comboBoxL1.ValueDouble);

            comboBoxW2.ValueDouble = @params.GetDouble("Duct_W2", comboBoxW2.ValueDouble);
            comboBoxH2.ValueDouble = @params.GetDouble("Duct_H2", comboBoxH2.ValueDouble);
            comboBoxL2.ValueDouble = @params.GetDouble("StraightLength2", comboBoxL2.ValueDouble);

            comboBoxLength.ValueDouble = @params.GetDouble("Length", comboBoxLength.ValueDouble);

            // Alignment and offsets are restored only when not editing, because in edit mode
            // UpdateEnabled forces both alignments to center anyway.
            if (!Arg.IsEdit)
            {
                string selectA = null;
                selectA = @params.GetString("揃え(平面)(Ctrl)", selectA);
                // Any string other than "左端" or "右端", including a missing key (null), selects
                // Center. The same rule applies to the height pair below.
                ButtonArrangePlane at = (selectA == "左端") ? ButtonArrangePlane.Left : (selectA == "右端") ? ButtonArrangePlane.Right : ButtonArrangePlane.Center;
                SetRadioButtonArrangePlane(at);

                string selectB = null;
                selectB = @params.GetString("揃え(高さ)(Ctrl)", selectB);
                ButtonArrangeSection ac = (selectB == "下端") ? ButtonArrangeSection.Lower : (selectB == "天端") ? ButtonArrangeSection.Upper : ButtonArrangeSection.Center;
                SetRadioButtonArrangeSection(ac);

                comboBoxOffsetY.ValueDouble = @params.GetDouble("ズレ幅(平面)(Ctrl)", comboBoxOffsetY.ValueDouble);
                comboBoxOffsetZ.ValueDouble = @params.GetDouble("ズレ幅(高さ)(Ctrl)", comboBoxOffsetZ.ValueDouble);
            }

            checkBoxT16.Checked = @params.GetBoolean("T16", checkBoxT16.Checked);

            // Refreshes the enabled states and the preview after all the values have been loaded.
            UpdateEnabled();
        }

        /// <summary>
        /// ダクト継手アイテムを取得する。
        /// </summary>
        public override PartsItem GetPartsItem()
        {
            // The order W1, H1, W2, H2 is the order in which the base GetPartsItem(double[])
            // receives the sizes.
            List<double> @params = new List<double>();
            @params.Add(comboBoxW1.ValueDouble);
            @params.Add(comboBoxH1.ValueDouble);
            @params.Add(comboBoxW2.ValueDouble);
            @params.Add(comboBoxH2.ValueDouble);
            return GetPartsItem(@params.ToArray());
        }

        /// <remarks>AcquireParametersは、抽象クラス（＝SpotPartsControl ）から実装されたメソッドです。</remarks>
        public override void AcquireParameters( string prmKey)
        {
            if (!Arg.IsEdit)
            {
                // The point/entity choice is stored under a key shared by spot parts, not under
                // prmKey, and it defaults to point mode. The entity button is set to the inverse
                // so that exactly one of the two is checked.
                radioButtonPoint.Checked = Parameters.GetBoolean("Cmd.Parts.SpotParts.SetPoint", true);
                radioButtonEntity.Checked = !radioButtonPoint.Checked;

                // The alignments, offsets and T16 are loaded only when not editing. This matches
                // the keys that UpdateParameters saves under the same condition.
                SetRadioButtonArrangePlane(Parameters.GetEnum(prmKey + "ArrangePlane", ButtonArrangePlane.Center));
                SetRadioButtonArrangeSection(Parameters.GetEnum(prmKey + "ArrangeSection", ButtonArrangeSection.Center));
                comboBoxOffsetY.ValueDouble = Parameters.GetDouble(prmKey + "OffY", comboBoxOffsetY.ValueDouble);
                comboBoxOffsetZ.ValueDouble = Parameters.GetDouble(prmKey + "OffZ", comboBoxOffsetZ.ValueDouble);
                checkBoxT16.Checked = Parameters.GetBoolean(prmKey + "T16", checkBoxT16.Checked);
            }

            // The sizes and length are loaded in both modes. Each one keeps its current value when
            // the key is absent.
            comboBoxW1.ValueDouble = Parameters.GetDouble(prmKey + "W1", comboBoxW1.ValueDouble);
            comboBoxH1.ValueDouble = Parameters.GetDouble(prmKey + "H1", comboBoxH1.ValueDouble);
            comboBoxL1.ValueDouble = Parameters.GetDouble(prmKey + "L1", comboBoxL1.ValueDouble);

            comboBoxW2.ValueDouble = Parameters.GetDouble(prmKey + "W2", comboBoxW2.ValueDouble);
            comboBoxH2.ValueDouble = Parameters.GetDouble(prmKey + "H2", comboBoxH2.ValueDouble);
            comboBoxL2.ValueDouble = Parameters.GetDouble(prmKey + "L2", comboBoxL2.ValueDouble);

            comboBoxLength.ValueDouble = Parameters.GetDouble(prmKey + "Length", comboBoxLength.ValueDouble);

            UpdateEnabled();
        }

        /// <remarks>
        /// UpdateParametersは、抽象クラス（＝SpotPartsControl ）から実装されたメソッドです。
        /// </remarks>
        public override void UpdateParameters( string prmKey)
        {
            // Mirrors AcquireParameters key for key. The alignment is saved as Left, Right or
            // Center, with Center as the fallback when neither side button is checked.
            if (!Arg.IsEdit)
            {
                Parameters.Set("Cmd.Parts.SpotParts.SetPoint", radioButtonPoint.Checked);
                ButtonArrangePlane at = (radioButtonArrangePlaneLeft.Checked) ? ButtonArrangePlane.Left : (radioButtonArrangePlaneRight.Checked) ? ButtonArrangePlane.Right : ButtonArrangePlane.Center;
                Parameters.SetValue<ButtonArrangePlane>(prmKey + "ArrangePlane", at);
                ButtonArrangeSection ac = (radioButtonArrangeSectionLower.Checked) ? ButtonArrangeSection.Lower : (radioButtonArrangeSectionUpper.Checked) ? ButtonArrangeSection.Upper : ButtonArrangeSection.Center;
                Parameters.SetValue<ButtonArrangeSection>(prmKey + "ArrangeSection", ac);
                Parameters.Set(prmKey + "OffY", comboBoxOffsetY.ValueDouble);
                Parameters.Set(prmKey + "OffZ", comboBoxOffsetZ.ValueDouble);
                Parameters.Set(prmKey + "T16", checkBoxT16.Checked);
            }

            Parameters.Set(prmKey + "W1", comboBoxW1.ValueDouble);
            Parameters.Set(prmKey + "H1", comboBoxH1.ValueDouble);
            Parameters.Set(prmKey + "L1", comboBoxL1.ValueDouble);

            Parameters.Set(prmKey + "W2", comboBoxW2.ValueDouble);
            Parameters.Set(prmKey + "H2", comboBoxH2.ValueDouble);
            Parameters.Set(prmKey + "L2", comboBoxL2.ValueDouble);

            Parameters.Set(prmKey + "Length", comboBoxLength.ValueDouble);
        }

        /// <summary>
        /// コントロールの値が有効であるかを返す
        /// </summary>
        public override StringCollection IsValid()
        {
            // Returns the labels of the fields that fail their checks, and an empty collection
            // when everything is valid. Widths, heights and Length must be positive, while the end
            // lengths L1 and L2 may be 0.
            StringCollection ret = new StringCollection();
            if (comboBoxW1.Text.IsNullOrEmpty() || comboBoxW1.ValueDouble <= 0)
            {
                ret.Add("W1(幅)");
            }
            if (comboBoxH1.Text.IsNullOrEmpty() || comboBoxH1.ValueDouble <= 0)
            {
                ret.Add("H1(厚み)");
            }
            if (comboBoxL1.Text.IsNullOrEmpty() || comboBoxL1.ValueDouble < 0)
            {
                ret.Add("L1(端部長さ)");
            }

            if (comboBoxW2.Text.IsNullOrEmpty() || comboBoxW2.ValueDouble <= 0)
            {
                ret.Add("W2(幅)");
            }
            if (comboBoxH2.Text.IsNullOrEmpty() || comboBoxH2.ValueDouble <= 0)
            {
                ret.Add("H2(厚み)");
            }
            if (comboBoxL2.Text.IsNullOrEmpty() || comboBoxL2.ValueDouble < 0)
            {
                ret.Add("L2(端部長さ)");
            }
            // Length is checked only while its box is enabled, which UpdateEnabled allows only in
            // point mode.
            if (comboBoxLength.Enabled)
            {
                // In point mode the overall length must exceed L1 + L2. For example, L1 = 100 and
                // L2 = 150 reject a Length of 250 and accept 251.
                if (comboBoxLength.Text.IsNullOrEmpty() || comboBoxLength.ValueDouble <= 0
                    || ((!IsConnectMode()) && (comboBoxLength.ValueDouble <= (comboBoxL1.ValueDouble + comboBoxL2.ValueDouble))))
                {
                    ret.Add("L(長さ)");
                }
            }

            // An offset box may be left empty under a center alignment, because only a left/right
            // or lower/upper choice makes its value count.
            if (comboBoxOffsetY.Enabled && (radioButtonArrangePlaneLeft.Checked || radioButtonArrangePlaneRight.Checked))
            {
                if (comboBoxOffsetY.Text.IsNullOrEmpty())
                {
                    ret.Add("Y(振り幅)");
                }
            }

            if (comboBoxOffsetZ.Enabled && (radioButtonArrangeSectionLower.Checked || radioButtonArrangeSectionUpper.Checked))
            {
                if (comboBoxOffsetZ.Text.IsNullOrEmpty())
                {
                    ret.Add("Z(高さ)");
                }
            }
            return ret;
        }

        /// <summary>
        /// コントロールイメージファイルのパスを取得する。
        /// </summary>
        public override string GetImagePath()
        {
            // The suffix encodes the plane choice (R, L or C) and the section choice (U, L or C).
            // For example, plane Right with section Upper and T16 checked yields base +
            // ".Arrange.PRSU.T16".
            bool TRUE = true;
            string ret = base.GetImagePath();

            if (radioButtonArrangePlaneRight.Checked == TRUE)
            {
                if (radioButtonArrangeSectionUpper.Checked == TRUE)
                {
                    ret += ".Arrange.PRSU";
                }
                else if (radioButtonArrangeSectionLower.Checked == TRUE)
                {
                    ret += ".Arrange.PRSL";
                }
                else
                {
                    ret += ".Arrange.PRSC";
                }
            }
            else if (radioButtonArrangePlaneLeft.Checked == TRUE)
            {
                if (radioButtonArrangeSectionUpper.Checked == TRUE)
                {
                    ret += ".Arrange.PLSU";
                }
                else if (radioButtonArrangeSectionLower.Checked == TRUE)
                {
                    ret += ".Arrange.PLSL";
                }
                else
                {
                    ret += ".Arrange.PLSC";
                }
            }
            else
            {
                if (radioButtonArrangeSectionUpper.Checked == TRUE)
                {
                    ret += ".Arrange.PCSU";
                }
                else if (radioButtonArrangeSectionLower.Checked == TRUE)
                {
                    ret += ".Arrange.PCSL";
                }
                else
                {
                    ret += ".Arrange.PCSC";
                }
            }

            if (checkBoxT16.Checked == true)
            {
                ret += ".T16";
            }

            return ret;
        }

        /// <summary>
        /// 描画モードを取得
        /// </summary>
        public override bool IsConnectMode()
        {
            // Connect mode is exactly the state of the entity radio button. The point button is
            // its inverse within the same group box.
            return radioButtonEntity.Checked;
        }

        /// <param name="points">選択した接続点</param>
        public override void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam)
        {
            bool TRUE = true;

            // The base direction turned 90° about Z gives the sideways axis in plan view, which is
            // used to split the pick vector into a lateral offset and a length.
            Point collectVector = baseVector;
            collectVector.RotateZ(90);

            {
                // "Connected2" is set by SelectedEntity when the second end is tied to a duct, so
                // SelectedEntity has to run first for the height branch below to see it. The
                // method reads points[0] and points[1], so at least two points are required.
                bool isConnected = ductParam.GetBoolean("Connected2", false);

                //XYズレ幅振り分け
                const string prmNameY = "ズレ幅(平面)";
                // The lateral offset is the part of (points[1] − points[0]) measured along the
                // rotated axis. It is written under "ズレ幅(平面)", without the "(Ctrl)" suffix that
                // GetSpotPartsParameters uses.
                Point vectorInterval = points[1] - points[0];
                ductParam.Set(prmNameY, vectorInterval.ComponentsOfVector(collectVector));

                // The length is the part of the same vector along the base direction. A value of
                // 0.001 or less, including a point picked behind the start, is replaced with
                // DefaultHopperLength.
                double length = (points[1] - points[0]).ComponentsOfVector(baseVector); ;
                if (length <= 0.001)
                {
                    length = ValleLia.Entities.Facility.DuctJoint.DefaultHopperLength;
                }
                ductParam.Set("Length", length);

                // Any earlier height settings are cleared first. Each branch below then sets only
                // the keys it needs.
                ductParam.Remove("揃え(高さ)");
                ductParam.Remove("ズレ幅(高さ)");
                // A free second end at nearly the same Z takes its height alignment from the
                // panel, unless "ZFlatDisable" forces center with offset 0.
                if (!isConnected && Calc.IsNearValue(points[1].Z, points[0].Z))
                {
                    if (ductParam.GetBoolean("ZFlatDisable") == true)
                    {
                        ductParam.Set("揃え(高さ)", "中心");
                        ductParam.Set("ズレ幅(高さ)", 0d);
                    }
                    else
                    {
                        //高さ方向は、選択されたボタンに従う
                        if (radioButtonArrangeSectionLower.Checked == TRUE)
                        {
                            ductParam.Set("揃え(高さ)", "下端");
                        }
                        else if (radioButtonArrangeSectionUpper.Checked == TRUE)
                        {
                            ductParam.Set("揃え(高さ)", "天端");
                        }
                        else
                        {
                            ductParam.Set("揃え(高さ)", "中心");
                        }
                        if (radioButtonArrangeSectionLower.Checked || radioButtonArrangeSectionUpper.Checked)
                        {
                            ductParam.Set("ズレ幅(高さ)", comboBoxOffsetZ.ValueDouble);
                        }
                        else
                        {
                            ductParam.Set("ズレ幅(高さ)", 0d);
                        }
                    }
                }
                else
                {
                    // When the second end is connected, or the two Z values differ, only the
                    // height offset is set, equal to the Z difference, and "揃え(高さ)" stays removed.
                    ductParam.Set("ズレ幅(高さ)", points[1].Z - points[0].Z);
                }
            }
        }

        /// <param name="item">選択したアイテム</param>
        /// <param name="no">選択した接続口のID</param>
        /// <returns>false:入力エラー</returns>
        public override bool SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal, SettingsProvider ductParam)
        {
            // A null item means that no duct was hit. The shared single-size keys are dropped and
            // the sizes revert to the box texts: both ends for connector 0, only the second end
            // otherwise. Connector 1 is also marked as not connected.
            if (item == null)
            {
                ductParam.Remove("Duct_Phi");
                ductParam.Remove("Duct_W");
                ductParam.Remove("Duct_H");
                ductParam.Remove("Reverse");
                if (no == 0)
                {
                    ductParam.Set("Duct_W1", comboBoxW1.Text);
                    ductParam.Set("Duct_H1", comboBoxH1.Text);
                    ductParam.Set("Duct_H2", comboBoxH2.Text);
                    ductParam.Set("Duct_W2", comboBoxW2.Text);
                }
                else
                {
                    ductParam.Set("Duct_W2", comboBoxW2.Text);
                    ductParam.Set("Duct_H2", comboBoxH2.Text);
                    if (no == 1)
                    {
                        ductParam.Set("Connected2", false);
                    }
                }

                return true;
            }

            // A real item on connector 1 marks the second end as connected, which
            // SelectedConnectPoints later reads.
            if (no == 1)
            {
                ductParam.Set("Connected2", true);
            }

            //ダクトグループを調査
            if (item.Size.IsRectDuctCategory())
            {//長方形ダクト
                ductParam.Set("Reverse", false);
                ductParam.Remove("Duct_Phi");
                ductParam.Remove("Duct_W");
                ductParam.Remove("Duct_H");

                // Uses the rectangular size nearest to the given normal, with Value1 as the width
                // and Value2 as the height. These go to the second end for any connector other
                // than 0.
                Size size = item.GetNearRectDuctSize(normal);
                if (no != 0)
                {
                    ductParam.Set("Duct_W2", size.Value1);
                    ductParam.Set("Duct_H2", size.Value2);
                }
                else
                {
                    ductParam.Set("Duct_W1", size.Value1);
                    ductParam.Set("Duct_H1", size.Value2);
                }

                return true;

            }
            return false;
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus through the sizes of the first end, the sizes of the second end,
            // then Length and the two offsets in this order.
            list.Add(comboBoxW1);
            list.Add(comboBoxH1);
            list.Add(comboBoxL1);
            list.Add(comboBoxW2);
            list.Add(comboBoxH2);
            list.Add(comboBoxL2);
            list.Add(comboBoxLength);

            list.Add(comboBoxOffsetY);
            list.Add(comboBoxOffsetZ);
        }

        private void UpdateEnabled()
        {
            // Length is typed only in point mode. In connect mode GetSpotPartsParameters computes
            // it instead.
            comboBoxLength.Enabled = !radioButtonEntity.Checked;

            // An offset box is usable only when its alignment is not center. Connect mode then
            // also switches off the whole plane group, including its offset.
            comboBoxOffsetY.Enabled = !radioButtonArrangePlaneCenter.Checked;
            comboBoxOffsetZ.Enabled = !radioButtonArrangeSectionCenter.Checked;

            if (IsConnectMode())
            {
                comboBoxOffsetY.Enabled = false;
                labelArrangePlane.Enabled = false;
                radioButtonArrangePlaneRight.Enabled = false;
                radioButtonArrangePlaneCenter.Enabled = false;
                radioButtonArrangePlaneLeft.Enabled = false;
            }
            else
            {
                labelArrangePlane.Enabled = true;
                radioButtonArrangePlaneRight.Enabled = true;
                radioButtonArrangePlaneCenter.Enabled = true;
                radioButtonArrangePlaneLeft.Enabled = true;
            }

            // Editing forces both alignments to center and clears the offsets. Setting the center
            // buttons checked fires radioButtonArrange_CheckedChanged, which re-enters this
            // method.
            if (Arg.IsEdit)
            {
                radioButtonArrangePlaneCenter.Checked = true;
                radioButtonArrangeSectionCenter.Checked = true;
                comboBoxOffsetY.Text = "";
                comboBoxOffsetZ.Text = "";
                panelArrangePlane.Enabled = false;
                panelArrangeSection.Enabled = false;
            }

            // Tells the host that the preview should be rebuilt from GetImagePath, because the
            // mode or alignment may have changed.
            raise_ImageChanged(this, null);
        }

        /// <summary>
        /// 平面位置調整ラジオボタン選択
        /// </summary>
        private void SetRadioButtonArrangePlane(ButtonArrangePlane selectButton)
        {
            // Anything other than Left or Right checks Center. Checking one button unchecks its
            // siblings in the same panel.
            if (selectButton == ButtonArrangePlane.Left) radioButtonArrangePlaneLeft.Checked = true;
            else if (selectButton == ButtonArrangePlane.Right) radioButtonArrangePlaneRight.Checked = true;
            else radioButtonArrangePlaneCenter.Checked = true;
        }

        /// <summary>
        /// 高さ位置調整ラジオボタン選択
        /// </summary>
        private void SetRadioButtonArrangeSection(ButtonArrangeSection selectButton)
        {
            if (selectButton == ButtonArrangeSection.Lower) radioButtonArrangeSectionLower.Checked = true;
            else if (selectButton == ButtonArrangeSection.Upper) radioButtonArrangeSectionUpper.Checked = true;
            else radioButtonArrangeSectionCenter.Checked = true;
        }

        private bool IsTypeRect()
        {
            // The result is "rectangular" unless a shape change was recorded, in which case it is
            // the opposite of the circular flag.
            if (HopperTypeChanged) return !RectCircleHopper;
            return true;
        }

        /// <summary>
        /// 描画モードを切り替えた場合は値の初期化
        /// </summary>
        private void radioButtonEntity_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on both checking and unchecking the entity button, so the matrix is reset each
            // time the placement mode switches.
            ResetMatrix();
            UpdateEnabled();
        }

        /// <summary>
        /// 描画モード（点指定）ラジオボタン選択
        /// </summary>
        private void radioButtonPoint_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabled();
        }

        /// <summary>
        /// 平面・高さ位置調整ラジオボタン選択
        /// </summary>
        private void radioButtonArrange_CheckedChanged(object sender, EventArgs e)
        {
            // Shared by all six alignment buttons. A single click raises it for both the button
            // that is cleared and the one that is set.
            UpdateEnabled();
        }

        /// <summary>
        /// T16のチェックボックス
        /// </summary>
        private void checkBoxT16_CheckedChanged(object sender, EventArgs e)
        {
            // T16 affects only the preview image name, so no enabled states need updating.
            raise_ImageChanged(null, null);
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose. Finalizer calls go
            // straight to the base.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
