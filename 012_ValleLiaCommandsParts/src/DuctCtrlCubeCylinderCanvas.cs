/*
 * Provides the input panel for a fitting that joins a rectangular duct section (width W1, height
 * H1) to a round one (diameter D2), with a length and plane and height alignment offsets. Values
 * move between the panel's combo boxes, radio buttons and two toggle buttons and three stores: a
 * SettingsProvider exchanged through GetSpotPartsParameters and SetSpotPartsParameters,
 * application parameters read and written by AcquireParameters and UpdateParameters, and the duct
 * connection parameters filled by SelectedConnectPoints and SelectedEntity. Most input changes go
 * through UpdateEnabled, which reorders the two size groups, enables or locks controls for connect
 * mode and edit mode, and raises ImageChanged; GetImagePath builds the preview key from the same
 * controls. When Arg.IsEdit is set, input method, direction and alignment are locked at their
 * defaults and are not saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Tools = ValleLia.Tools;
using Controls = ValleLia.Forms.Controls;
using Math = ValleLia.Math;
using PartsItem = ValleLia.Databases.PartsItem;
using ValleLia.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// EZダクト・直径・角(矩形)設定のコントロール
    /// </summary>
    public class DuctCtrlCubeCylinderCanvas : SpotPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// radioButtonPoint and radioButtonEntity pick the input method; IsConnectMode reads only
        /// radioButtonEntity, and both share one CheckedChanged handler.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonEntity;
        private System.Windows.Forms.RadioButton radioButtonPoint;
        private System.Windows.Forms.GroupBox groupBoxCylinder;
        /// <summary>
        /// comboBoxD2 lives in groupBoxCylinder, while comboBoxW1 and comboBoxH1 live in
        /// groupBoxCube; SetChangeArrange swaps the vertical positions of these two groups.
        /// </summary>
        private Controls.ComboBoxWithHeadline comboBoxD2;
        private Controls.ComboBoxWithHeadline comboBoxW1;
        private System.Windows.Forms.GroupBox groupBoxCube;
        private Controls.ComboBoxWithHeadline comboBoxH1;
        private System.Windows.Forms.RadioButton radioButtonArrangeSectionLower;
        private System.Windows.Forms.RadioButton radioButtonArrangeSectionUpper;
        private System.Windows.Forms.Label labelArrangeSection;
        private System.Windows.Forms.RadioButton radioButtonArrangeSectionCenter;
        private Controls.ComboBoxWithHeadline comboBoxOffsetZ;
        private System.Windows.Forms.Panel panelArrangeSection;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Panel panelArrangePlane;
        private System.Windows.Forms.Label labelArrangePlane;
        private System.Windows.Forms.RadioButton radioButtonArrangePlaneRight;
        private System.Windows.Forms.RadioButton radioButtonArrangePlaneLeft;
        private System.Windows.Forms.RadioButton radioButtonArrangePlaneCenter;
        private Controls.ComboBoxWithHeadline comboBoxOffsetY;
        private Controls.ComboBoxWithHeadline comboBoxLength;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.Panel panelReverse;
        /// <summary>
        /// These two flat buttons act as an exclusive pair set by their Click handlers:
        /// flatButtonCubeCylinder checked means Reverse is false, flatButtonCylinderCube checked
        /// means Reverse is true.
        /// </summary>
        private Controls.FlatButton flatButtonCubeCylinder;
        private Controls.FlatButton flatButtonCylinderCube;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Read only by IsTypeRect: while HopperTypeChanged is false the first connected end is
        /// treated as rectangular, otherwise RectCircleHopper decides.
        /// </summary>
        bool HopperTypeChanged;
        bool RectCircleHopper;
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DuctCtrlCubeCylinderCanvas()
        {
            // The default font is applied after InitializeComponent so it reaches every child
            // control already created there.
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the child controls, applies localized resources to each, nests the boxes and
        /// panels into their groups and wires the CheckedChanged and Click handlers; point input,
        /// centre alignment on both axes and the cube-to-cylinder button start checked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCubeCylinderCanvas));
            this.radioButtonEntity = new System.Windows.Forms.RadioButton();
            this.radioButtonPoint = new System.Windows.Forms.RadioButton();
            this.groupBoxCylinder = new System.Windows.Forms.GroupBox();
            this.comboBoxD2 = new Controls.ComboBoxWithHeadline();
            this.comboBoxW1 = new Controls.ComboBoxWithHeadline();
            this.groupBoxCube = new System.Windows.Forms.GroupBox();
            this.comboBoxH1 = new Controls.ComboBoxWithHeadline();
            this.radioButtonArrangeSectionLower = new System.Windows.Forms.RadioButton();
            this.radioButtonArrangeSectionUpper = new System.Windows.Forms.RadioButton();
            this.labelArrangeSection = new System.Windows.Forms.Label();
            this.radioButtonArrangeSectionCenter = new System.Windows.Forms.RadioButton();
            this.comboBoxOffsetZ = new Controls.ComboBoxWithHeadline();
            this.panelArrangeSection = new System.Windows.Forms.Panel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.panelArrangePlane = new System.Windows.Forms.Panel();
            this.labelArrangePlane = new System.Windows.Forms.Label();
            this.radioButtonArrangePlaneRight = new System.Windows.Forms.RadioButton();
            this.radioButtonArrangePlaneLeft = new System.Windows.Forms.RadioButton();
            this.radioButtonArrangePlaneCenter = new System.Windows.Forms.RadioButton();
            this.comboBoxOffsetY = new Controls.ComboBoxWithHeadline();
            this.comboBoxLength = new Controls.ComboBoxWithHeadline();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.panelReverse = new System.Windows.Forms.Panel();
            this.flatButtonCubeCylinder = new Controls.FlatButton();
            this.flatButtonCylinderCube = new Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBoxCylinder.SuspendLayout();
            this.groupBoxCube.SuspendLayout();
            this.panelArrangeSection.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panelArrangePlane.SuspendLayout();
            this.groupBox.SuspendLayout();
            this.panelReverse.SuspendLayout();
            this.SuspendLayout();
            // radioButtonEntity
            resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
            this.radioButtonEntity.Name = "radioButtonEntity";
            this.radioButtonEntity.UseVisualStyleBackColor = true;
            this.radioButtonEntity.CheckedChanged += new System.EventHandler(this.radioButtonEntity_CheckedChanged);
            // radioButtonPoint
            resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
            this.radioButtonPoint.Checked = true;
            this.radioButtonPoint.Name = "radioButtonPoint";
            this.radioButtonPoint.TabStop = true;
            this.radioButtonPoint.UseVisualStyleBackColor = true;
            this.radioButtonPoint.CheckedChanged += new System.EventHandler(this.radioButtonEntity_CheckedChanged);
            // groupBoxCylinder
            resources.ApplyResources(this.groupBoxCylinder, "groupBoxCylinder");
            this.groupBoxCylinder.Controls.Add(this.comboBoxD2);
            this.groupBoxCylinder.Name = "groupBoxCylinder";
            this.groupBoxCylinder.TabStop = false;
            // comboBoxD2
            resources.ApplyResources(this.comboBoxD2, "comboBoxD2");
            this.comboBoxD2.Name = "comboBoxD2";
            this.comboBoxD2.ValueType = Controls::ValueType.Double;
            // comboBoxW1
            resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
            this.comboBoxW1.Name = "comboBoxW1";
            this.comboBoxW1.ValueType = Controls::ValueType.Double;
            // groupBoxCube
            resources.ApplyResources(this.groupBoxCube, "groupBoxCube");
            this.groupBoxCube.Controls.Add(this.comboBoxW1);
            this.groupBoxCube.Controls.Add(this.comboBoxH1);
            this.groupBoxCube.Name = "groupBoxCube";
            this.groupBoxCube.TabStop = false;
            // comboBoxH1
            resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
            this.comboBoxH1.Name = "comboBoxH1";
            this.comboBoxH1.ValueType = Controls::ValueType.Double;
            // radioButtonArrangeSectionLower
            resources.ApplyResources(this.radioButtonArrangeSectionLower, "radioButtonArrangeSectionLower");
            this.radioButtonArrangeSectionLower.Name = "radioButtonArrangeSectionLower";
            this.radioButtonArrangeSectionLower.UseVisualStyleBackColor = true;
            this.radioButtonArrangeSectionLower.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // radioButtonArrangeSectionUpper
            resources.ApplyResources(this.radioButtonArrangeSectionUpper, "radioButtonArrangeSectionUpper");
            this.radioButtonArrangeSectionUpper.Name = "radioButtonArrangeSectionUpper";
            this.radioButtonArrangeSectionUpper.UseVisualStyleBackColor = true;
            this.radioButtonArrangeSectionUpper.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // labelArrangeSection
            resources.ApplyResources(this.labelArrangeSection, "labelArrangeSection");
            this.labelArrangeSection.Name = "labelArrangeSection";
            // radioButtonArrangeSectionCenter
            resources.ApplyResources(this.radioButtonArrangeSectionCenter, "radioButtonArrangeSectionCenter");
            this.radioButtonArrangeSectionCenter.Checked = true;
            this.radioButtonArrangeSectionCenter.Name = "radioButtonArrangeSectionCenter";
            this.radioButtonArrangeSectionCenter.TabStop = true;
            this.radioButtonArrangeSectionCenter.UseVisualStyleBackColor = true;
            this.radioButtonArrangeSectionCenter.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // comboBoxOffsetZ
            resources.ApplyResources(this.comboBoxOffsetZ, "comboBoxOffsetZ");
            this.comboBoxOffsetZ.Name = "comboBoxOffsetZ";
            this.comboBoxOffsetZ.ValueType = Controls::ValueType.Double;
            // panelArrangeSection
            resources.ApplyResources(this.panelArrangeSection, "panelArrangeSection");
            this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionLower);
            this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionUpper);
            this.panelArrangeSection.Controls.Add(this.labelArrangeSection);
            this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionCenter);
            this.panelArrangeSection.Controls.Add(this.comboBoxOffsetZ);
            this.panelArrangeSection.Name = "panelArrangeSection";
            // groupBox3
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.panelArrangeSection);
            this.groupBox3.Controls.Add(this.panelArrangePlane);
            this.groupBox3.Controls.Add(this.comboBoxLength);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // panelArrangePlane
            resources.ApplyResources(this.panelArrangePlane, "panelArrangePlane");
            this.panelArrangePlane.Controls.Add(this.labelArrangePlane);
            this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneRight);
            this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneLeft);
            this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneCenter);
            this.panelArrangePlane.Controls.Add(this.comboBoxOffsetY);
            this.panelArrangePlane.Name = "panelArrangePlane";
            // labelArrangePlane
            resources.ApplyResources(this.labelArrangePlane, "labelArrangePlane");
            this.labelArrangePlane.Name = "labelArrangePlane";
            // radioButtonArrangePlaneRight
            resources.ApplyResources(this.radioButtonArrangePlaneRight, "radioButtonArrangePlaneRight");
            this.radioButtonArrangePlaneRight.Name = "radioButtonArrangePlaneRight";
            this.radioButtonArrangePlaneRight.UseVisualStyleBackColor = true;
            this.radioButtonArrangePlaneRight.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // radioButtonArrangePlaneLeft
            resources.ApplyResources(this.radioButtonArrangePlaneLeft, "radioButtonArrangePlaneLeft");
            this.radioButtonArrangePlaneLeft.Name = "radioButtonArrangePlaneLeft";
            this.radioButtonArrangePlaneLeft.UseVisualStyleBackColor = true;
            this.radioButtonArrangePlaneLeft.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // radioButtonArrangePlaneCenter
            resources.ApplyResources(this.radioButtonArrangePlaneCenter, "radioButtonArrangePlaneCenter");
            this.radioButtonArrangePlaneCenter.Checked = true;
            this.radioButtonArrangePlaneCenter.Name = "radioButtonArrangePlaneCenter";
            this.radioButtonArrangePlaneCenter.TabStop = true;
            this.radioButtonArrangePlaneCenter.UseVisualStyleBackColor = true;
            this.radioButtonArrangePlaneCenter.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
            // comboBoxOffsetY
            resources.ApplyResources(this.comboBoxOffsetY, "comboBoxOffsetY");
            this.comboBoxOffsetY.Name = "comboBoxOffsetY";
            this.comboBoxOffsetY.ValueType = Controls::ValueType.Double;
            // comboBoxLength
            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.Name = "comboBoxLength";
            this.comboBoxLength.ValueType = Controls::ValueType.Double;
            // groupBox
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Controls.Add(this.panelReverse);
            this.groupBox.Controls.Add(this.radioButtonEntity);
            this.groupBox.Controls.Add(this.radioButtonPoint);
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // panelReverse
            resources.ApplyResources(this.panelReverse, "panelReverse");
            this.panelReverse.Controls.Add(this.flatButtonCubeCylinder);
            this.panelReverse.Controls.Add(this.flatButtonCylinderCube);
            this.panelReverse.Controls.Add(this.label1);
            this.panelReverse.Name = "panelReverse";
            // flatButtonCubeCylinder
            resources.ApplyResources(this.flatButtonCubeCylinder, "flatButtonCubeCylinder");
            this.flatButtonCubeCylinder.ButtonImageKey = "Cmd.Parts.DuctCtrlCubeCylinderCanvas.CubeCylinder";
            this.flatButtonCubeCylinder.Checked = true;
            this.flatButtonCubeCylinder.LargeImage = true;
            this.flatButtonCubeCylinder.Name = "flatButtonCubeCylinder";
            this.flatButtonCubeCylinder.ShowDisableChecked = true;
            this.flatButtonCubeCylinder.ShowImage = true;
            this.flatButtonCubeCylinder.Click += new System.EventHandler(this.flatButtonCubeCylinder_Click);
            // flatButtonCylinderCube
            resources.ApplyResources(this.flatButtonCylinderCube, "flatButtonCylinderCube");
            this.flatButtonCylinderCube.ButtonImageKey = "Cmd.Parts.DuctCtrlCubeCylinderCanvas.CylinderCube";
            this.flatButtonCylinderCube.LargeImage = true;
            this.flatButtonCylinderCube.Name = "flatButtonCylinderCube";
            this.flatButtonCylinderCube.ShowDisableChecked = true;
            this.flatButtonCylinderCube.ShowImage = true;
            this.flatButtonCylinderCube.Click += new System.EventHandler(this.flatButtonCylinderCube_Click);
            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // DuctCtrlCubeCylinderCanvas
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBoxCylinder);
            this.Controls.Add(this.groupBoxCube);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox);
            this.Name = "DuctCtrlCubeCylinderCanvas";
            this.groupBoxCylinder.ResumeLayout(false);
            this.groupBoxCube.ResumeLayout(false);
            this.panelArrangeSection.ResumeLayout(false);
            this.panelArrangeSection.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.panelArrangePlane.ResumeLayout(false);
            this.panelArrangePlane.PerformLayout();
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            this.panelReverse.ResumeLayout(false);
            this.panelReverse.PerformLayout();
            this.ResumeLayout(false);
        }

        #region SpotPartsControl抽象メソッドの実装

        /// <summary>
        /// 初期設定
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // Arg must already be set when this runs, because the edit check below reads it.
            try
            {
                // In edit mode the input method, direction and alignment controls are disabled up
                // front so only the sizes and length can change.
                if ((Arg.IsEdit))
                {
                    radioButtonPoint.Enabled = false;
                    radioButtonEntity.Enabled = false;
                    this.panelReverse.Enabled = false;
                    this.panelArrangePlane.Enabled = false;
                    this.panelArrangeSection.Enabled = false;
                    this.comboBoxOffsetY.Enabled = false;
                    this.comboBoxOffsetZ.Enabled = false;
                }

                // SetComboBoxItem is a base-class helper; each call loads comboBox candidates
                // under the given key, and the offset boxes get an extra argument of 0.
                SetComboBoxItem(comboBoxW1, "Duct.Width");
                SetComboBoxItem(comboBoxH1, "Duct.Height");
                SetComboBoxItem(comboBoxD2, "Duct.Diameter");
                // comboBoxD2 receives two calls, first with Duct.Diameter and then with
                // Duct.Diameter2.
                SetComboBoxItem(comboBoxD2, "Duct.Diameter2");
                SetComboBoxItem(comboBoxLength, "Canvas.Length");
                SetComboBoxItem(comboBoxOffsetY, "Duct.Offset", 0);
                SetComboBoxItem(comboBoxOffsetZ, "Duct.Offset", 0);

                // Image keys are built from the control Name, giving keys such as
                // Cmd.Parts.DuctCtrlCubeCylinderCanvas.ArrangePlaneCenter; SetChangeArrange later
                // swaps these for CylinderCube variants.
                string prmKey = $"Cmd.Parts.{Name}.";
                radioButtonArrangePlaneCenter.Image = Application.SmallImages[prmKey + "ArrangePlaneCenter"];
                radioButtonArrangePlaneLeft.Image = Application.SmallImages[prmKey + "ArrangePlaneLeft"];
                radioButtonArrangePlaneRight.Image = Application.SmallImages[prmKey + "ArrangePlaneRight"];
                radioButtonArrangeSectionCenter.Image = Application.SmallImages[prmKey + "ArrangeSectionCenter"];
                radioButtonArrangeSectionUpper.Image = Application.SmallImages[prmKey + "ArrangeSectionUpper"];
                radioButtonArrangeSectionLower.Image = Application.SmallImages[prmKey + "ArrangeSectionLower"];
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ユーザー入力から設定値を返す
        /// </summary>
        /// <returns>設定値</returns>
        public override Tools.SettingsProvider GetSpotPartsParameters()
        {
            var prm = new Tools.SettingsProvider();
            // Reverse is false when the cube-to-cylinder button is checked and true otherwise, so
            // exactly one direction is always written.
            if ((flatButtonCubeCylinder.Checked))
            {
                prm.set_Boolean("Reverse", false);
            }
            else
            {
                prm.set_Boolean("Reverse", true);
            }

            prm.set_String("Duct_W1", comboBoxW1.ValueDouble.ToString());
            prm.set_String("Duct_H1", comboBoxH1.ValueDouble.ToString());
            // The round end is passed as a square of the same value: Duct_W2 and Duct_H2 both come
            // from D2, so a D2 of 200 gives W2 = 200 and H2 = 200.
            prm.set_String("Duct_W2", comboBoxD2.ValueDouble.ToString());
            prm.set_String("Duct_H2", comboBoxD2.ValueDouble.ToString());
            // The shape key is always RectCircle for this panel, whatever the direction.
            prm.set_String("形状", "RectCircle");

            // In connect mode the length is left out here, because SelectedConnectPoints derives
            // it from the picked points.
            if ((!(IsConnectMode())))
            {
                prm.set_String("Length", comboBoxLength.ValueDouble.ToString());
            }

            // Plane alignment and its offset are only written outside connect mode; in connect
            // mode SelectedConnectPoints computes the plane offset instead.
            if ((!(IsConnectMode())))
            {
                if ((radioButtonArrangePlaneLeft.Checked))
                {
                    prm.set_String("揃え(平面)", "左端");
                }
                else if ((radioButtonArrangePlaneRight.Checked))
                {
                    prm.set_String("揃え(平面)", "右端");
                }
                else
                {
                    prm.set_String("揃え(平面)", "中心");
                }

                // Centre alignment forces a zero plane offset regardless of what comboBoxOffsetY
                // holds.
                if ((!radioButtonArrangePlaneLeft.Checked && !radioButtonArrangePlaneRight.Checked))
                {
                    prm.set_Double("ズレ幅(平面)", 0);
                }
                else
                {
                    // The entered offset is stored with its sign flipped, so an entry of 50 is
                    // written as -50.
                    System.Double offset = -(this.comboBoxOffsetY.ValueDouble);
                    prm.set_Double("ズレ幅(平面)", offset);
                }
            }

            // Height alignment is written in both modes, unlike plane alignment above.
            if ((radioButtonArrangeSectionLower.Checked))
            {
                prm.set_String("揃え(高さ)", "下端");
            }
            else if ((radioButtonArrangeSectionUpper.Checked))
            {
                prm.set_String("揃え(高さ)", "天端");
            }
            else
            {
                prm.set_String("揃え(高さ)", "中心");
            }

            // As with the plane offset, centre gives 0 and upper or lower gives the negated entry,
            // so 30 becomes -30.
            if ((!radioButtonArrangeSectionLower.Checked && !radioButtonArrangeSectionUpper.Checked))
            {
                prm.set_Double("ズレ幅(高さ)", 0);
            }
            else
            {
                // The sign is flipped here just as for the plane offset.
                System.Double offset = -(this.comboBoxOffsetZ.ValueDouble);
                prm.set_Double("ズレ幅(高さ)", offset);
            }

            return prm;
        }

        /// <summary>
        /// 設定値を適用する
        /// </summary>
        /// <param name="params">設定値</param>
        public override void SetSpotPartsParameters(Tools.SettingsProvider @params)
        {
            string arrangePlaneStr = null;
            string arrangeSectionStr = null;

            // Each GetDouble call falls back to the box's current value, so a missing key leaves
            // that box unchanged; D2 is read from Duct_W2 only.
            comboBoxW1.ValueDouble = @params.GetDouble("Duct_W1", comboBoxW1.ValueDouble);
            comboBoxH1.ValueDouble = @params.GetDouble("Duct_H1", comboBoxH1.ValueDouble);
            // Duct_H2 is not read back; D2 depends on Duct_W2 alone.
            comboBoxD2.ValueDouble = @params.GetDouble("Duct_W2", comboBoxD2.ValueDouble);
            comboBoxLength.ValueDouble = @params.GetDouble("Length", comboBoxLength.ValueDouble);
            // In edit mode the stored alignment and offsets are ignored, leaving the centre
            // alignment that UpdateEnabled enforces.
            if (!Arg.IsEdit)
            {
                arrangePlaneStr = @params.GetString("揃え(平面)", arrangePlaneStr);
                // Any value other than the two recognised strings, including a missing key (null),
                // maps to Center.
                ButtonArrangePlane arrangeP = (arrangePlaneStr == "左端" ? ButtonArrangePlane.Left : (arrangePlaneStr == "右端") ? ButtonArrangePlane.Right : ButtonArrangePlane.Center);
                SetRadioButtonArrangePlane(arrangeP);

                arrangeSectionStr = @params.GetString("揃え(高さ)", arrangeSectionStr);
                ButtonArrangeSection arrangeS = (arrangeSectionStr == "下端" ? ButtonArrangeSection.Lower : (arrangeSectionStr == "天端") ? ButtonArrangeSection.Upper : ButtonArrangeSection.Center);
                SetRadioButtonArrangeSection(arrangeS);

                // Both offsets are read with the current box values as defaults, after the radio
                // buttons have been set.
                comboBoxOffsetY.ValueDouble = @params.GetDouble("ズレ幅(平面)", comboBoxOffsetY.ValueDouble);
                comboBoxOffsetZ.ValueDouble = @params.GetDouble("ズレ幅(高さ)", comboBoxOffsetZ.ValueDouble);

            }
            // Called last so that enabling, group order and preview image match the values just
            // loaded.
            UpdateEnabled();
        }

        /// <summary>
        /// 選択された機材情報の取得
        /// </summary>
        /// <returns>機材情報</returns>
        public override PartsItem GetPartsItem()
        {
            // The order of dims is W1, H1, D2; the base GetPartsItem overload receives them as an
            // array in that order.
            var dims = new List<System.Double>();
            dims.Add(comboBoxW1.ValueDouble);
            dims.Add(comboBoxH1.ValueDouble);
            dims.Add(comboBoxD2.ValueDouble);

            // Only a found part updates Arg.SelectPartsFolder; on null the previous folder stays.
            PartsItem part = GetPartsItem(dims.ToArray());
            if ((part != null))
            {
                // Stores where the matched part was found so later selections can start from that
                // folder.
                Arg.SelectPartsFolder = part.ParentFolder;
            }

            return part;
        }

        /// <summary>
        /// レジストリから設定値を取得する
        /// </summary>
        /// <param name="prmKey">レジストリーの親キー</param>
        public override void AcquireParameters(string prmKey)
        {
            // Sizes and length are restored in every mode, each defaulting to the box's current
            // value when its key is missing.
            this.comboBoxLength.ValueDouble = Application.Parameters.GetDouble(prmKey + "Length", this.comboBoxLength.ValueDouble);
            this.comboBoxW1.ValueDouble = Application.Parameters.GetDouble(prmKey + "W1", this.comboBoxW1.ValueDouble);
            this.comboBoxH1.ValueDouble = Application.Parameters.GetDouble(prmKey + "H1", this.comboBoxH1.ValueDouble);
            this.comboBoxD2.ValueDouble = Application.Parameters.GetDouble(prmKey + "D2", this.comboBoxD2.ValueDouble);

            // Input method, direction, alignment and offsets are restored only when not editing,
            // mirroring UpdateParameters.
            if ((!Arg.IsEdit))
            {
                // The point/entity choice uses one fixed key outside prmKey, so it is shared with
                // other controls that use that key, defaulting to point input.
                radioButtonPoint.Checked = Application.Parameters.GetBoolean("Cmd.Parts.SpotParts.SetPoint", true);
                radioButtonEntity.Checked = !radioButtonPoint.Checked;

                // Only CylinderCube is stored (as Reverse); the other button is set to its
                // opposite so exactly one stays checked.
                flatButtonCylinderCube.Checked = Application.Parameters.GetBoolean(prmKey + "Reverse", false);
                flatButtonCubeCylinder.Checked = !flatButtonCylinderCube.Checked;

                // GetEnum falls back to Center for both axes when nothing has been saved.
                SetRadioButtonArrangePlane(Application.Parameters.GetEnum(prmKey + "ArrangePlane", ButtonArrangePlane.Center));
                SetRadioButtonArrangeSection(Application.Parameters.GetEnum(prmKey + "ArrangeSection", ButtonArrangeSection.Center));

                this.comboBoxOffsetY.ValueDouble = Application.Parameters.GetDouble(prmKey + "OffY", this.comboBoxOffsetY.ValueDouble);
                this.comboBoxOffsetZ.ValueDouble = Application.Parameters.GetDouble(prmKey + "OffZ", this.comboBoxOffsetZ.ValueDouble);
            }

            UpdateEnabled();
        }

        /// <summary>
        /// レジストリに設定値を保存する
        /// </summary>
        /// <param name="prmKey">レジストリーの親キー</param>
        public override void UpdateParameters(string prmKey)
        {
            // Mirrors AcquireParameters: sizes and length are saved always, everything else only
            // outside edit mode.
            Application.Parameters.set_Double(prmKey + "Length", comboBoxLength.ValueDouble);
            Application.Parameters.set_Double(prmKey + "W1", comboBoxW1.ValueDouble);
            Application.Parameters.set_Double(prmKey + "H1", comboBoxH1.ValueDouble);
            Application.Parameters.set_Double(prmKey + "D2", comboBoxD2.ValueDouble);

            // Skipping these in edit mode keeps the forced edit-mode defaults from overwriting the
            // user's saved choices.
            if ((!(Arg.IsEdit)))
            {
                // Stored under the shared key that AcquireParameters reads back.
                Application.Parameters.set_Boolean("Cmd.Parts.SpotParts.SetPoint", this.radioButtonPoint.Checked);
                Application.Parameters.set_Boolean(prmKey + "Reverse", this.flatButtonCylinderCube.Checked);

                // The radio buttons are turned back into the enum that AcquireParameters restores,
                // with Center when neither Left nor Right is checked.
                ButtonArrangePlane arrangePlane = (radioButtonArrangePlaneLeft.Checked ? ButtonArrangePlane.Left : (radioButtonArrangePlaneRight.Checked) ? ButtonArrangePlane.Right : ButtonArrangePlane.Center);
                Application.Parameters.SetValue(prmKey + "ArrangePlane", arrangePlane);

                ButtonArrangeSection arrangeSection = (radioButtonArrangeSectionLower.Checked ? ButtonArrangeSection.Lower : (radioButtonArrangeSectionUpper.Checked) ? ButtonArrangeSection.Upper : ButtonArrangeSection.Center);
                Application.Parameters.SetValue(prmKey + "ArrangeSection", arrangeSection);

                Application.Parameters.set_Double(prmKey + "OffY", this.comboBoxOffsetY.ValueDouble);
                Application.Parameters.set_Double(prmKey + "OffZ", this.comboBoxOffsetZ.ValueDouble);
            }
        }

        /// <summary>
        /// OKボタンを押した時にユーザー入力値の正当性をチェックする
        /// </summary>
        /// <returns>正当性のチェックの戻り値</returns>
        public override Tools.StringCollection IsValid()
        {
            var result = new Tools.StringCollection();
            // The non-short-circuit | evaluates both sides; an empty box or a value of zero or
            // less adds that field's label to the result.
            if (string.IsNullOrEmpty(comboBoxW1.Text) | comboBoxW1.ValueDouble <= 0)
            {
                result.Add("W1(幅)");
            }

            if (string.IsNullOrEmpty(comboBoxH1.Text) | comboBoxH1.ValueDouble <= 0)
            {
                result.Add("H1(厚み)");
            }

            if (string.IsNullOrEmpty(comboBoxD2.Text) | comboBoxD2.ValueDouble <= 0)
            {
                result.Add("D2(直径)");
            }

            // Length is only required outside connect mode, matching GetSpotPartsParameters, which
            // omits it in connect mode.
            if ((!IsConnectMode()))
            {
                if (string.IsNullOrEmpty(comboBoxLength.Text) | comboBoxLength.ValueDouble <= 0)
                {
                    result.Add("L(長さ)");
                }
            }

            // In edit mode the offsets are cleared by UpdateEnabled, so they are not checked.
            if ((!(Arg.IsEdit)))
            {
                if ((!IsConnectMode()))
                {
                    if ((this.radioButtonArrangePlaneLeft.Checked || this.radioButtonArrangePlaneRight.Checked))
                    {
                        // Offsets only need to be non-empty; zero and negative values are
                        // accepted.
                        if (string.IsNullOrEmpty(comboBoxOffsetY.Text))
                        {
                            result.Add("Y(振り幅)");
                        }
                    }
                }

                if ((this.radioButtonArrangeSectionLower.Checked || this.radioButtonArrangeSectionUpper.Checked))
                {
                    if (string.IsNullOrEmpty(comboBoxOffsetZ.Text))
                    {
                        result.Add("Z(高さ)");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 画像ファイルのパスの取得
        /// </summary>
        /// <returns>画像ファイルのパス</returns>
        public override string GetImagePath()
        {
            // Suffixes are appended to the base path, for example base +
            // ".CylinderCube.Arrange.PLSU" for cylinder-to-cube with plane Left and height Upper.
            var imagePath = base.GetImagePath();
            // The cube-to-cylinder direction adds no suffix; only the reversed direction does.
            if ((flatButtonCylinderCube.Checked))
            {
                imagePath += ".CylinderCube";
            }

            // The code is P plus R, L or C for the plane alignment, then S plus U, L or C for the
            // height alignment, so all nine combinations have a distinct key.
            if ((radioButtonArrangePlaneRight.Checked))
            {
                if ((radioButtonArrangeSectionUpper.Checked))
                {
                    imagePath += ".Arrange.PRSU";
                }
                else if ((radioButtonArrangeSectionLower.Checked))
                {
                    imagePath += ".Arrange.PRSL";
                }
                else
                {
                    imagePath += ".Arrange.PRSC";
                }
            }
            else if ((radioButtonArrangePlaneLeft.Checked))
            {
                if ((radioButtonArrangeSectionUpper.Checked))
                {
                    imagePath += ".Arrange.PLSU";
                }
                else if ((radioButtonArrangeSectionLower.Checked))
                {
                    imagePath += ".Arrange.PLSL";
                }
                else
                {
                    imagePath += ".Arrange.PLSC";
                }
            }
            else if ((radioButtonArrangeSectionUpper.Checked))
            {
                imagePath += ".Arrange.PCSU";
            }
            else if ((radioButtonArrangeSectionLower.Checked))
            {
                imagePath += ".Arrange.PCSL";
            }
            else
            {
                imagePath += ".Arrange.PCSC";
            }

            return imagePath;
        }

        /// <summary>
        /// ユーザー入力が要素を指定する方法(接続モード)かどうか
        /// </summary>
        /// <returns>ユーザー入力が要素を指定する方法かどうかのBoolean値</returns>
        public override bool IsConnectMode()
        {
            // Connect mode means the entity radio button is checked; UpdateEnabled, IsValid and
            // GetSpotPartsParameters all branch on this.
            return radioButtonEntity.Checked;
        }

        /// <summary>
        /// ユーザー入力が点を指定される方法の場合の、設定値の適用先のインデックス値の取得
        /// </summary>
        /// <returns>設定値の適用先のインデックス値の取得</returns>
        public override int GetConnectAlignmentIndex()
        {
            // Settings from this panel are always applied at index 0.
            return 0;
        }

        /// <summary>
        /// ユーザー入力値を反映させる
        /// </summary>
        /// <param name="points">選択された配列。UCS座標系基準。最大長はmaxSelectPoints</param>
        /// <param name="baseVector">水平面上の連続点への方向ベクトル(Z=0)。任意断面モードのみ。</param>
        /// <param name="ductParam">ダクト接続時の補足情報</param>
        public override void SelectedConnectPoints(List<Math.Point> points, Math.Point baseVector, Tools.SettingsProvider ductParam)
        {
            bool buttonArrangeSectionLower = true;

            // The sideways direction is baseVector turned 90 degrees about Z; the change between
            // the two points measured along it becomes the plane offset.
            var normal = baseVector;
            normal.RotateZ(90);
            // points[0] and points[1] are both read, so the list must hold at least two points.
            var yOff = (points[1] - points[0]).ComponentsOfVector(normal);
            ductParam.set_Double("ズレ幅(平面)", yOff);

            // The same difference measured along baseVector becomes the length.
            var length = (points[1] - points[0]).ComponentsOfVector(baseVector);
            // A length of 0.001 or less, such as 0.0005 or a negative value, is replaced by
            // DuctJoint.DefaultHopperLength.
            if (length <= 0.001)
            {
                length = DuctJoint.DefaultHopperLength;
            }

            ductParam.set_Double("Length", length);

            // Connected2 is set to true by SelectedEntity when the second pick is an existing
            // duct; here it selects the Z-difference branch below.
            var connectedFixPath = ductParam.GetBoolean("Connected2", false);

            // Old height keys are cleared first so every path below writes a fresh set.
            ductParam.Remove("揃え(高さ)");
            ductParam.Remove("ズレ幅(高さ)");

            // Only when the second end is free and both points are at the same height do the
            // height radio buttons apply.
            if (!connectedFixPath && Math.Calc.IsNearZero(points[1].Z - points[0].Z))
            {
                // When ZFlatDisable is set, height alignment is forced to centre with a zero
                // offset.
                if (ductParam.get_Boolean("ZFlatDisable"))
                {
                    ductParam.set_String("揃え(高さ)", "中心");
                    ductParam.set_Double("ズレ幅(高さ)", 0.0);
                }
                else
                {
                    // buttonArrangeSectionLower is always true, so each test simply checks whether
                    // that radio button is checked.
                    if (radioButtonArrangeSectionLower.Checked == buttonArrangeSectionLower)
                    {
                        ductParam.set_String("揃え(高さ)", "下端");
                    }
                    else if (radioButtonArrangeSectionUpper.Checked == buttonArrangeSectionLower)
                    {
                        ductParam.set_String("揃え(高さ)", "天端");
                    }
                    else
                    {
                        ductParam.set_String("揃え(高さ)", "中心");
                    }

                    // Here the Z offset is written as entered, without the negation
                    // GetSpotPartsParameters applies.
                    if ((!radioButtonArrangeSectionLower.Checked && !radioButtonArrangeSectionUpper.Checked))
                    {
                        ductParam.set_Double("ズレ幅(高さ)", 0.0);
                    }
                    else
                    {
                        var key = "ズレ幅(高さ)";
                        ductParam.set_Double(key, comboBoxOffsetZ.ValueDouble);
                    }
                }
            }
            else
            {
                // Otherwise the height offset is the Z difference: points at Z = 100 and Z = 250
                // give 150.
                ductParam.set_Double("ズレ幅(高さ)", points[1].Z - points[0].Z);
            }
        }

        /// <summary>
        /// 選択されたキーの情報を反映させる
        /// </summary>
        /// <param name="item">選択されたキー</param>
        /// <param name="no">順番</param>
        /// <param name="baseVector">方向ベクトル</param>
        /// <param name="normal">法線ベクトル</param>
        /// <param name="ductParam">情報</param>
        /// <returns>情報の取得の成功可否のBoolean値</returns>
        public override bool SelectedEntity(ChainedItem item, int no, Math.Point baseVector, Math.Point normal, Tools.SettingsProvider ductParam)
        {
            // This stored value is used only when no == 0 does not reset it below; it only affects
            // the item == null branch.
            var reverse = ductParam.GetBoolean("Reverse", false);

            // The first call (no == 0) clears the size and Reverse keys left from a previous pick,
            // so each pick sequence starts clean.
            if (no == 0)
            {
                ductParam.Remove("Duct_W1");
                ductParam.Remove("Duct_H1");
                ductParam.Remove("Duct_W2");
                ductParam.Remove("Duct_H2");
                ductParam.Remove("Reverse");

                // For the first end the direction comes from IsTypeRect: a rectangular first end
                // means not reversed.
                reverse = !IsTypeRect();
            }

            // A null item is a free end: sizes are taken from the combo box text instead of an
            // existing duct, and Connected2 is cleared.
            if ((item == null))
            {
                ductParam.set_Boolean("Connected2", false);

                // When reversed and no == 1, only the rectangular W1/H1 are written; any other no
                // writes both ends.
                if ((reverse))
                {
                    if ((no == 1))
                    {
                        const string key = "Duct_H1";
                        ductParam.set_String(key, comboBoxH1.Text);
                        const string key1 = "Duct_W1";
                        ductParam.set_String(key1, comboBoxW1.Text);
                    }
                    else
                    {
                        const string key2 = "Duct_H2";
                        ductParam.set_String(key2, comboBoxD2.Text);
                        const string key3 = "Duct_W2";
                        ductParam.set_String(key3, comboBoxD2.Text);

                        const string key4 = "Duct_H1";
                        ductParam.set_String(key4, comboBoxH1.Text);
                        const string key5 = "Duct_W1";
                        ductParam.set_String(key5, comboBoxW1.Text);
                    }
                }
                else
                {
                    // When not reversed and no == 1, only the round end is written, as W2 = H2 =
                    // D2; any other no writes both ends.
                    if ((no == 1))
                    {
                        const string key6 = "Duct_H2";
                        ductParam.set_String(key6, comboBoxD2.Text);
                        const string key7 = "Duct_W2";
                        ductParam.set_String(key7, comboBoxD2.Text);
                    }
                    else
                    {
                        const string key8 = "Duct_H2";
                        ductParam.set_String(key8, comboBoxD2.Text);
                        const string key9 = "Duct_W2";
                        ductParam.set_String(key9, comboBoxD2.Text);

                        const string key10 = "Duct_H1";
                        ductParam.set_String(key10, comboBoxH1.Text);
                        const string key11 = "Duct_W1";
                        ductParam.set_String(key11, comboBoxW1.Text);
                    }
                }

                // A free end always succeeds.
                return true;
            }

            // An existing round or spiral duct as the first pick marks the fitting as Reverse; an
            // existing duct as the second pick sets Connected2.
            if ((no == 0))
            {
                if (((item.Size.IsCircleDuctCategory())
                            || (item.Size.IsSpiralDuctCategory())))
                {
                    ductParam.set_Boolean("Reverse", true);
                }
            }
            else if ((no == 1))
            {
                ductParam.set_Boolean("Connected2", true);
            }

            // A round or spiral duct supplies the round end, with Value1 used for both W2 and H2
            // just as D2 is used for both elsewhere.
            if (((item.Size.IsCircleDuctCategory())
                        || (item.Size.IsSpiralDuctCategory())))
            {
                var size = item.GetNearRectDuctSize(normal);
                const string key = "Duct_W2";
                ductParam.set_Double(key, size.Value1);
                const string key1 = "Duct_H2";
                ductParam.set_Double(key1, size.Value1);
            }
            else if ((item.Size.IsRectDuctCategory()))
            {
                // A rectangular duct supplies the rectangular end: Value1 becomes W1 and Value2
                // becomes H1.
                var size = item.GetNearRectDuctSize(normal);
                const string key = "Duct_W1";
                ductParam.set_Double(key, size.Value1);
                const string key1 = "Duct_H1";
                ductParam.set_Double(key1, size.Value2);
            }
            else
            {
                // Any other duct category cannot be joined here, so the pick is reported as
                // failed.
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Enterキー移動するコントロールの順番リスト
        /// </summary>
        /// <param name="list">Enterキー移動するコントロールの順番リスト</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // The size box shown first in the layout is visited first: W1, H1 then D2 for
            // cube-to-cylinder, D2 then W1, H1 when reversed.
            if ((flatButtonCubeCylinder.Checked))
            {
                MoveFocusByEnterKeyGroupList localList = list;
                const System.Int32 groupIndex = 0;
                localList.Add(comboBoxW1, groupIndex);
                MoveFocusByEnterKeyGroupList localList1 = list;
                const System.Int32 groupIndex1 = 0;
                localList1.Add(comboBoxH1, groupIndex1);
                MoveFocusByEnterKeyGroupList localList2 = list;
                const System.Int32 groupIndex2 = 0;
                localList2.Add(comboBoxD2, groupIndex2);
            }
            else
            {
                MoveFocusByEnterKeyGroupList localList = list;
                const System.Int32 groupIndex = 0;
                localList.Add(comboBoxD2, groupIndex);
                MoveFocusByEnterKeyGroupList localList1 = list;
                const System.Int32 groupIndex1 = 0;
                localList1.Add(comboBoxW1, groupIndex1);
                MoveFocusByEnterKeyGroupList localList2 = list;
                const System.Int32 groupIndex2 = 0;
                localList2.Add(comboBoxH1, groupIndex2);
            }

            // Length and both offsets follow in every case, all in group 0.
            MoveFocusByEnterKeyGroupList localList3 = list;
            const System.Int32 groupIndex3 = 0;
            localList3.Add(comboBoxLength, groupIndex3);
            MoveFocusByEnterKeyGroupList localList4 = list;
            const System.Int32 groupIndex4 = 0;
            localList4.Add(comboBoxOffsetY, groupIndex4);
            MoveFocusByEnterKeyGroupList localList5 = list;
            const System.Int32 groupIndex5 = 0;
            localList5.Add(comboBoxOffsetZ, groupIndex5);
        }

        /// <summary>
        /// Decides which end type the first connected end is assumed to be in SelectedEntity;
        /// without a hopper type change it returns true (rectangular).
        /// </summary>
        private bool IsTypeRect()
        {
            if ((HopperTypeChanged))
            {
                return !RectCircleHopper;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The shared refresh after any input change; SetChangeArrange runs first so the group
        /// order and images match the direction before enabling is decided.
        /// </summary>
        private void UpdateEnabled()
        {
            // Each offset box is usable only when its axis is not centred.
            SetChangeArrange();
            comboBoxOffsetY.Enabled = !radioButtonArrangePlaneCenter.Checked;
            comboBoxOffsetZ.Enabled = !radioButtonArrangeSectionCenter.Checked;

            // Connect mode forces cube-to-cylinder and locks both direction buttons, since
            // SelectedEntity derives the direction from the picked ducts.
            if ((IsConnectMode()))
            {
                comboBoxLength.Enabled = false;
                panelArrangePlane.Enabled = false;
                flatButtonCubeCylinder.Checked = true;
                flatButtonCylinderCube.Checked = false;
                flatButtonCubeCylinder.Enabled = false;
                flatButtonCylinderCube.Enabled = false;
            }
            else
            {
                comboBoxLength.Enabled = true;
                panelArrangePlane.Enabled = true;
                flatButtonCubeCylinder.Enabled = true;
                flatButtonCylinderCube.Enabled = true;
            }

            // Edit mode is applied after the connect-mode block so its forced defaults override
            // it.
            if ((Arg.IsEdit))
            {
                flatButtonCubeCylinder.Checked = true;
                flatButtonCylinderCube.Checked = false;
                flatButtonCubeCylinder.Enabled = false;
                flatButtonCylinderCube.Enabled = false;
                this.panelReverse.Enabled = false;

                // Checking the centre buttons fires radioButtonArrange_CheckedChanged, which calls
                // this method again; CheckedChanged fires only on a change, so the nested call
                // finds them already centred and goes no deeper.
                this.radioButtonArrangePlaneCenter.Checked = true;
                this.radioButtonArrangeSectionCenter.Checked = true;
                this.comboBoxOffsetY.Text = "";
                this.comboBoxOffsetZ.Text = "";
                this.panelArrangePlane.Enabled = false;
                this.panelArrangeSection.Enabled = false;
            }

            // Raised last so listeners see the final state; GetImagePath then reflects the current
            // direction and alignment.
            raise_ImageChanged(this, null);
        }

        /// <summary>
        /// Puts the group for the starting end of the fitting on top and picks the matching icon
        /// set for the alignment buttons.
        /// </summary>
        private void SetChangeArrange()
        {
            var prmKey = "Cmd.Parts." + Name + ".";
            // CylinderCube means the round end comes first, so groupBoxCylinder must sit above
            // groupBoxCube.
            if ((flatButtonCylinderCube.Checked))
            {
                // The position check makes the swap happen only once, so repeated UpdateEnabled
                // calls leave the layout as it is.
                if (groupBoxCylinder.Location.Y > groupBoxCube.Location.Y)
                {
                    // The gap between the groups is kept: with the cube at Y = 10, height 60, and
                    // the cylinder at Y = 80, the gap is 10; the cylinder moves to 10 and, if it
                    // is 40 high, the cube moves to 40 + 10 + 10 = 60.
                    var locY = groupBoxCylinder.Location.Y - (groupBoxCube.Location.Y + groupBoxCube.Size.Height);
                    groupBoxCylinder.Location = groupBoxCube.Location;
                    groupBoxCube.Location = new System.Drawing.Point(groupBoxCube.Location.X, groupBoxCylinder.Size.Height + groupBoxCube.Location.Y + locY);

                    // TabIndex values are swapped too, so Tab order follows the new top-to-bottom
                    // order.
                    var tabIndex = this.groupBoxCylinder.TabIndex;
                    this.groupBoxCylinder.TabIndex = this.groupBoxCube.TabIndex;
                    this.groupBoxCube.TabIndex = tabIndex;
                }

                // The reversed direction reads its radio button icons from a CylinderCube sub-key.
                prmKey = prmKey + "CylinderCube" + ".";
            }
            else
            {
                if (groupBoxCube.Location.Y > groupBoxCylinder.Location.Y)
                {
                    var locY = groupBoxCube.Location.Y - (groupBoxCylinder.Location.Y + groupBoxCylinder.Size.Height);
                    groupBoxCube.Location = groupBoxCylinder.Location;
                    groupBoxCylinder.Location = new System.Drawing.Point(groupBoxCylinder.Location.X, groupBoxCube.Size.Height + groupBoxCylinder.Location.Y + locY);

                    var tabIndex = this.groupBoxCylinder.TabIndex;
                    this.groupBoxCylinder.TabIndex = this.groupBoxCube.TabIndex;
                    this.groupBoxCube.TabIndex = tabIndex;
                }
            }

            // These images are reassigned on every call, replacing those set in OnInitializeCtrl.
            radioButtonArrangePlaneCenter.Image = Application.SmallImages[prmKey + "ArrangePlaneCenter"];
            radioButtonArrangePlaneLeft.Image = Application.SmallImages[prmKey + "ArrangePlaneLeft"];
            radioButtonArrangePlaneRight.Image = Application.SmallImages[prmKey + "ArrangePlaneRight"];
            radioButtonArrangeSectionCenter.Image = Application.SmallImages[prmKey + "ArrangeSectionCenter"];
            radioButtonArrangeSectionUpper.Image = Application.SmallImages[prmKey + "ArrangeSectionUpper"];
            radioButtonArrangeSectionLower.Image = Application.SmallImages[prmKey + "ArrangeSectionLower"];
        }

        /// <summary>
        /// Any value other than Left or Right, including undefined enum values, checks Center.
        /// </summary>
        private void SetRadioButtonArrangePlane(ButtonArrangePlane selectButton)
        {
            if (ButtonArrangePlane.Left == selectButton)
            {
                radioButtonArrangePlaneLeft.Checked = true;
            }
            else if (ButtonArrangePlane.Right == selectButton)
            {
                radioButtonArrangePlaneRight.Checked = true;
            }
            else
            {
                radioButtonArrangePlaneCenter.Checked = true;
            }
        }

        /// <summary>
        /// Any value other than Lower or Upper checks Center.
        /// </summary>
        private void SetRadioButtonArrangeSection(ButtonArrangeSection selectButton)
        {
            if (ButtonArrangeSection.Lower == selectButton)
            {
                radioButtonArrangeSectionLower.Checked = true;
            }
            else if (ButtonArrangeSection.Upper == selectButton)
            {
                radioButtonArrangeSectionUpper.Checked = true;
            }
            else
            {
                radioButtonArrangeSectionCenter.Checked = true;
            }
        }

        /// <summary>
        /// Handles both input-method radio buttons; ResetMatrix comes before UpdateEnabled so the
        /// mode change starts from a reset state.
        /// </summary>
        private void radioButtonEntity_CheckedChanged(object sender, EventArgs e)
        {
            // ResetMatrix is inherited; it runs on every checked-state change of either button.
            ResetMatrix();
            UpdateEnabled();
        }

        /// <summary>
        /// Shared by all six alignment radio buttons.
        /// </summary>
        private void radioButtonArrange_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabled();
        }

        /// <summary>
        /// Keeps the two direction buttons exclusive, then refreshes layout, enabling and preview.
        /// </summary>
        private void flatButtonCubeCylinder_Click(object sender, EventArgs e)
        {
            this.flatButtonCubeCylinder.Checked = true;
            this.flatButtonCylinderCube.Checked = false;

            UpdateEnabled();
        }

        /// <summary>
        /// The mirror of the handler above, selecting cylinder-to-cube.
        /// </summary>
        private void flatButtonCylinderCube_Click(object sender, EventArgs e)
        {
            this.flatButtonCubeCylinder.Checked = false;
            this.flatButtonCylinderCube.Checked = true;

            UpdateEnabled();
        }
    }
}
