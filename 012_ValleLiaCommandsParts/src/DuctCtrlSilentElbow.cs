/*
 * Builds the WinForms input panel for a duct elbow part and turns its entries to and from a
 * SettingsProvider. The panel takes width, height, length, insulation thickness, a curvature given
 * either by angle or by inner radius, a type chosen from a value list, an orientation from three
 * radio buttons, and a T16 flag. OnInitializeCtrl must fill the combo lists before
 * AcquireParameters or SetSpotPartsParameters pick a type, because both select an entry by index
 * or by matching an item. AcquireParameters and UpdateParameters store the entries under a
 * caller-supplied key prefix. IsValid, GetImagePath and GetDefaultMatrix all read the current
 * control state, and isInsulation is set from part data and later read by IsValid.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Entities.Architecture;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Databases;

namespace ValleLia.Commands.Parts
{
    public class DuctCtrlSilentElbow : SpotPartsControl, IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLength;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxInsulationThickness;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxRadius;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxTheta;
        private System.Windows.Forms.RadioButton radioButtonRadiusIn;
        private System.Windows.Forms.RadioButton radioButtonTheta;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonHaiti;
        private System.Windows.Forms.RadioButton radioButtonHaitiDown;
        private System.Windows.Forms.RadioButton radioButtonHaitiUp;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxType;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox checkBoxT16;
        private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
        /// <summary>
        /// Designer container. It is disposed only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private string commandKey;
        /// <summary>
        /// Set only by SetSpotPartsParameters. IsValid uses it to require a positive insulation
        /// thickness; when it is false (the default), a zero thickness is accepted.
        /// </summary>
        private bool isInsulation = false;

        public DuctCtrlSilentElbow() : base()
        {
            // この呼び出しはデザイナで必要です。
            InitializeComponent();

            // Runs after InitializeComponent so that the font setup reaches the child controls it
            // just created.
            DpiHelper.SetupDefaultFont(this);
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
        /// The numeric boxes take doubles of at most 23 characters. The type box is a DropDownList,
        /// so only list entries can be chosen. The handlers wired here refresh the preview image or
        /// the enabled state of the curvature boxes.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlSilentElbow));
            this.comboBoxH = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxInsulationThickness = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxRadius = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxTheta = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.radioButtonRadiusIn = new System.Windows.Forms.RadioButton();
            this.radioButtonTheta = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonHaiti = new System.Windows.Forms.RadioButton();
            this.radioButtonHaitiDown = new System.Windows.Forms.RadioButton();
            this.radioButtonHaitiUp = new System.Windows.Forms.RadioButton();
            this.comboBoxType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxH
            // 
            resources.ApplyResources(this.comboBoxH, "comboBoxH");
            this.comboBoxH.MaxLength = 23;
            this.comboBoxH.Name = "comboBoxH";
            this.comboBoxH.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxH.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxW
            // 
            resources.ApplyResources(this.comboBoxW, "comboBoxW");
            this.comboBoxW.MaxLength = 23;
            this.comboBoxW.Name = "comboBoxW";
            this.comboBoxW.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxW.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxLength
            // 
            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.MaxLength = 23;
            this.comboBoxLength.Name = "comboBoxLength";
            this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxInsulationThickness
            // 
            resources.ApplyResources(this.comboBoxInsulationThickness, "comboBoxInsulationThickness");
            this.comboBoxInsulationThickness.MaxLength = 23;
            this.comboBoxInsulationThickness.Name = "comboBoxInsulationThickness";
            this.comboBoxInsulationThickness.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxInsulationThickness.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxRadius
            // 
            resources.ApplyResources(this.comboBoxRadius, "comboBoxRadius");
            this.comboBoxRadius.MaxLength = 23;
            this.comboBoxRadius.Name = "comboBoxRadius";
            this.comboBoxRadius.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxRadius.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxTheta
            // 
            resources.ApplyResources(this.comboBoxTheta, "comboBoxTheta");
            this.comboBoxTheta.MaxLength = 23;
            this.comboBoxTheta.Name = "comboBoxTheta";
            this.comboBoxTheta.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxTheta.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // radioButtonRadiusIn
            // 
            resources.ApplyResources(this.radioButtonRadiusIn, "radioButtonRadiusIn");
            this.radioButtonRadiusIn.Name = "radioButtonRadiusIn";
            this.radioButtonRadiusIn.UseVisualStyleBackColor = true;
            this.radioButtonRadiusIn.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonTheta
            // 
            resources.ApplyResources(this.radioButtonTheta, "radioButtonTheta");
            this.radioButtonTheta.Name = "radioButtonTheta";
            this.radioButtonTheta.UseVisualStyleBackColor = true;
            this.radioButtonTheta.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.radioButtonHaiti);
            this.groupBox1.Controls.Add(this.radioButtonHaitiDown);
            this.groupBox1.Controls.Add(this.radioButtonHaitiUp);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // radioButtonHaiti
            // 
            resources.ApplyResources(this.radioButtonHaiti, "radioButtonHaiti");
            this.radioButtonHaiti.Name = "radioButtonHaiti";
            this.radioButtonHaiti.TabStop = true;
            this.radioButtonHaiti.UseVisualStyleBackColor = true;
            this.radioButtonHaiti.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
            // 
            // radioButtonHaitiDown
            // 
            resources.ApplyResources(this.radioButtonHaitiDown, "radioButtonHaitiDown");
            this.radioButtonHaitiDown.Name = "radioButtonHaitiDown";
            this.radioButtonHaitiDown.UseVisualStyleBackColor = true;
            this.radioButtonHaitiDown.CheckedChanged += new System.EventHandler(this.radioButtonHaitiDown_CheckedChanged);
            // 
            // radioButtonHaitiUp
            // 
            resources.ApplyResources(this.radioButtonHaitiUp, "radioButtonHaitiUp");
            this.radioButtonHaitiUp.Name = "radioButtonHaitiUp";
            this.radioButtonHaitiUp.UseVisualStyleBackColor = true;
            this.radioButtonHaitiUp.CheckedChanged += new System.EventHandler(this.radioButtonHaitiUp_CheckedChanged);
            // 
            // comboBoxType
            // 
            resources.ApplyResources(this.comboBoxType, "comboBoxType");
            this.comboBoxType.MaxLength = 32766;
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxType);
            this.groupBox3.Controls.Add(this.comboBoxLength);
            this.groupBox3.Controls.Add(this.comboBoxInsulationThickness);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxW);
            this.groupBox2.Controls.Add(this.comboBoxH);
            this.groupBox2.Controls.Add(this.radioButtonTheta);
            this.groupBox2.Controls.Add(this.radioButtonRadiusIn);
            this.groupBox2.Controls.Add(this.comboBoxRadius);
            this.groupBox2.Controls.Add(this.comboBoxTheta);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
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
            // DuctCtrlSilentElbow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconUseThicknessMoreThan15);
            this.Controls.Add(this.checkBoxT16);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Name = "DuctCtrlSilentElbow";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// In edit mode the orientation radios are disabled, which matches AcquireParameters
        /// forcing the default orientation. Any exception is swallowed, so a failure partway
        /// through leaves the later combos without items.
        /// </summary>
        public override void OnInitializeCtrl()
        {
            try
            {
                if (Arg.IsEdit == true)
                {
                    this.radioButtonHaitiUp.Enabled = false;
                    this.radioButtonHaiti.Enabled = false;
                    this.radioButtonHaitiDown.Enabled = false;
                }

                SpotPartsControl.SetComboBoxItem(this.comboBoxW, "Duct.Width");
                SpotPartsControl.SetComboBoxItem(this.comboBoxH, "Duct.Height");

                SpotPartsControl.SetComboBoxItem(this.comboBoxLength, "SilentElbow.Length");
                SpotPartsControl.SetComboBoxItem(this.comboBoxInsulationThickness, "Insulation");

                ValueList valueList = null;

                // A list missing from Application.ValueLists (null) is skipped, and its combo
                // stays empty.
                valueList = Application.ValueLists["ElbowTheta"];
                if (valueList != null)
                {
                    this.comboBoxTheta.Items.AddRange(valueList.GetValueArray());
                }
                valueList = Application.ValueLists["ElbowRadius"];
                if (valueList != null)
                {
                    this.comboBoxRadius.Items.AddRange(valueList.GetValueArray());
                }
                valueList = Application.ValueLists["SilentElbowType"];
                if (valueList != null)
                {
                    // The type box receives the items themselves rather than a value array,
                    // because the methods below cast each entry back to ValueListItem.
                    this.comboBoxType.Items.AddRange(valueList.ToArray());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the part parameters from the controls. A type must be selected, since an index of
        /// -1 would fail in the item lookup.
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters() 
        {
            double H=this.comboBoxH.ValueDouble;
            double W=this.comboBoxW.ValueDouble;
            SettingsProvider prm = new SettingsProvider();
            // Only the default orientation keeps H and W as entered; the up and down orientations
            // swap them. For example, H=200 and W=500 with the up radio checked give Duct_W=200
            // and Duct_H=500.
            if (this.radioButtonHaiti.Checked == true)
            {
                prm.set_Double("Duct_H", H); // H;
                prm.set_Double("Duct_W", W); // W;
            }
            else
            {
                prm.set_Double("Duct_W", H); // H;
                prm.set_Double("Duct_H", W); // W;
            }
            prm.set_String("角度", "90");
            ValueListItem vli;
            vli = ((ValueListItem)this.comboBoxType.Items[this.comboBoxType.SelectedIndex]);
            prm.set_String("SilentElbowType", vli.Value);
            prm.set_String("SilentElbowOffset", this.comboBoxLength.Text);

            // Only the active curvature mode is written, either Curvature from the angle box or
            // CurvatureInside from the radius box, never both.
            if( this.radioButtonTheta.Checked==true )
            {
                prm.set_String("Curvature", this.comboBoxTheta.Text);
            }
            else
            {
                prm.set_String("CurvatureInside", this.comboBoxRadius.Text);
            }

            // New parts always get an inner curve radius of "0.0"; when editing, the key is not
            // set here.
            if (Arg.IsEdit == false)
            {
                prm.set_String("CurveRadiusOfInside", "0.0");
            }
            // Insulation thickness, length and curvature are passed as the raw box text, not as
            // parsed doubles.
            prm.set_String("InsulationThickness", this.comboBoxInsulationThickness.Text);
            prm.set_Boolean("T16", this.checkBoxT16.Checked);
            return prm;
        }
        /// <summary>
        /// Each GetDouble falls back to the box's current value when a key is absent. The inner
        /// radius is never read back.
        /// </summary>
        public override void SetSpotPartsParameters(SettingsProvider @params) 
        {
            this.comboBoxH.ValueDouble = @params.GetDouble("Duct_H", this.comboBoxH.ValueDouble);
            this.comboBoxW.ValueDouble = @params.GetDouble("Duct_W", this.comboBoxW.ValueDouble);
            this.comboBoxLength.ValueDouble = @params.GetDouble("SilentElbowOffset", this.comboBoxLength.ValueDouble);
            this.comboBoxTheta.ValueDouble = @params.GetDouble("Curvature", this.comboBoxTheta.ValueDouble);

            // Forces angle mode on reload. Setting the other radio to the opposite value fires
            // CheckedChanged, which updates which curvature box is enabled.
            this.radioButtonTheta.Checked = true;
            this.radioButtonRadiusIn.Checked = !this.radioButtonTheta.Checked;

            this.comboBoxInsulationThickness.ValueDouble = @params.GetDouble("InsulationThickness", this.comboBoxInsulationThickness.ValueDouble);

            int n = 0;
            // Matches the stored SilentElbowType against each item's Value. If nothing matches,
            // the current selection stays.
            if (0 < this.comboBoxType.Items.Count)
            {
                while (n < this.comboBoxType.Items.Count)
                {
                    ValueListItem vli; 
                    vli = ((ValueListItem)this.comboBoxType.Items[n]);
                    if (vli.Value == @params.GetString("SilentElbowType", ""))
                    {
                        this.comboBoxType.SelectedIndex = n;
                        break;
                    }
                    n++;
                }
            }
            // When IsInsulation is absent, it is inferred from the thickness just loaded: a
            // thickness of 25 gives true, so IsValid then rejects 0.
            this.isInsulation = @params.GetBoolean("IsInsulation", this.comboBoxInsulationThickness.ValueDouble > 0 ? true : false);
            this.checkBoxT16.Checked = @params.GetBoolean("T16", this.checkBoxT16.Checked);
        }
        /// <summary>
        /// Default orientation gives a 180° turn about Z. Up combines RotationZ(90) with
        /// RotationX(90), and down does the same with RotationX(-90). With no radio checked the
        /// identity matrix is returned.
        /// </summary>
        public override Matrix GetDefaultMatrix() 
        {
            Matrix d = Matrix.Identity;
            if ((this.radioButtonHaiti.Checked))
            {
                d = Matrix.RotationZ(180.00);
            }
            else
            {
                if ((this.radioButtonHaitiUp.Checked))
                {
                    Matrix d2 = Matrix.RotationX(90.00);
                    d = (Matrix.RotationZ(90.00) * d2);
                }
                else
                {
                    if ((this.radioButtonHaitiDown.Checked))
                    {
                        Matrix d3 = Matrix.RotationX(-90.00);
                        d = (Matrix.RotationZ(90.00) * d3);
                    }
                }
            }
            return d;
        }
    
        /// <summary>
        /// Passes width first, then height, to the base item lookup.
        /// </summary>
        public override PartsItem GetPartsItem() 
        {
            List<double> listDoubles = new List<double>();
            listDoubles.Add(this.comboBoxW.ValueDouble);
            listDoubles.Add(this.comboBoxH.ValueDouble);
            return base.GetPartsItem(listDoubles.ToArray());
        }

        /// <summary>
        /// Keys are the prefix plus a suffix, so prefix "P" reads "PW", "PH", "PL" and so on. Angle
        /// and radius default to 1 and 50 when no value is stored.
        /// </summary>
        public override void AcquireParameters(string prmKey)
        {
            if (Arg.IsEdit == false)
            {
                this.radioButtonHaiti.Checked = Application.Parameters.GetBoolean(prmKey + "Haiti", true);
                this.radioButtonHaitiUp.Checked = Application.Parameters.GetBoolean(prmKey + "HaitiUp", false);
                this.radioButtonHaitiDown.Checked = Application.Parameters.GetBoolean(prmKey + "HaitiDown", false);
            }
            else
            {
                // In edit mode the remembered orientation is ignored and the default radio is
                // checked, since those radios are disabled.
                this.radioButtonHaiti.Checked = true;
            }
            this.comboBoxW.ValueDouble = Application.Parameters.GetDouble(prmKey + "W", this.comboBoxW.ValueDouble);
            this.comboBoxH.ValueDouble = Application.Parameters.GetDouble(prmKey + "H", this.comboBoxH.ValueDouble);
            this.comboBoxLength.ValueDouble = Application.Parameters.GetDouble(prmKey + "L", this.comboBoxLength.ValueDouble);
            this.comboBoxInsulationThickness.ValueDouble = Application.Parameters.GetDouble(prmKey + "InsulationThickness", this.comboBoxInsulationThickness.ValueDouble);
            this.comboBoxTheta.ValueDouble = Application.Parameters.GetDouble(prmKey + "Theta", 1);
            this.comboBoxRadius.ValueDouble = Application.Parameters.GetDouble(prmKey + "RadiusIn", 50);

            // The stored index is applied as is, so it depends on the type list having at least
            // that many entries.
            this.comboBoxType.SelectedIndex = Application.Parameters.GetInt32(prmKey + "Type", 0);
            this.radioButtonTheta.Checked = Application.Parameters.GetBoolean(prmKey + "RadioTheta", true);
            this.radioButtonRadiusIn.Checked = !this.radioButtonTheta.Checked;
            this.checkBoxT16.Checked = Application.Parameters.GetBoolean(prmKey + "T16", this.checkBoxT16.Checked);
            // Called directly because CheckedChanged fires only on a change. Without this call, a
            // restored state equal to the current one would leave the curvature boxes' enabled
            // state unsynced.
            this.radioButton_CheckedChanged(this, null);
        }

        /// <summary>
        /// Mirrors AcquireParameters key for key. Orientation is saved only for new parts, so
        /// editing does not overwrite the orientation remembered for the next new part.
        /// </summary>
        public override void UpdateParameters(string prmKey)
        {
            if (Arg.IsEdit == false)
            {
                Application.Parameters.set_Boolean(prmKey + "Haiti", this.radioButtonHaiti.Checked);
                Application.Parameters.set_Boolean(prmKey + "HaitiUp", this.radioButtonHaitiUp.Checked);
                Application.Parameters.set_Boolean(prmKey + "HaitiDown", this.radioButtonHaitiDown.Checked);
            }
            Application.Parameters.set_Double(prmKey + "W", this.comboBoxW.ValueDouble);
            Application.Parameters.set_Double(prmKey + "H", this.comboBoxH.ValueDouble);
            Application.Parameters.set_Double(prmKey + "L", this.comboBoxLength.ValueDouble);
            Application.Parameters.set_Double(prmKey + "Theta", this.comboBoxTheta.ValueDouble);
            Application.Parameters.set_Double(prmKey + "RadiusIn", this.comboBoxRadius.ValueDouble);
            Application.Parameters.set_Boolean(prmKey + "RadioTheta", this.radioButtonTheta.Checked);

            Application.Parameters.set_Int32(prmKey + "Type", this.comboBoxType.SelectedIndex);

            Application.Parameters.set_Double(prmKey + "InsulationThickness", this.comboBoxInsulationThickness.ValueDouble);
            Application.Parameters.set_Boolean(prmKey + "T16", this.checkBoxT16.Checked);
        }

        /// <summary>
        /// Returns the labels of the failing fields; an empty collection means every check passed.
        /// </summary>
        public override StringCollection IsValid()
        {
            StringCollection msg = new StringCollection();

            if (string.IsNullOrEmpty(this.comboBoxW.Text) == true
                || this.comboBoxW.ValueDouble <= 0)
            {
                msg.Add("W(幅)");
            }
            if (string.IsNullOrEmpty(this.comboBoxH.Text) == true
                || this.comboBoxH.ValueDouble <= 0)
            {
                msg.Add("H(厚み)");
            }
            if (string.IsNullOrEmpty(this.comboBoxLength.Text) == true
                || this.comboBoxLength.ValueDouble <= 0)
            {
                msg.Add("L(長さ)");
            }
            // Only the curvature box for the active mode is checked; the disabled one may hold
            // anything.
            if (this.radioButtonTheta.Checked == true)
            {
                if (string.IsNullOrEmpty(this.comboBoxTheta.Text) == true
                    || this.comboBoxTheta.ValueDouble <= 0)
                {
                    msg.Add("R(曲率)");
                }
            }
            else
            {
                if (string.IsNullOrEmpty(this.comboBoxRadius.Text) == true
                    || this.comboBoxRadius.ValueDouble <= 0)
                {
                    msg.Add("RI(内半径)");
                }
            }
            // With insulation, thickness must be above zero; without it, only negative values are
            // rejected.
            if (this.isInsulation == true)
            {
                if (string.IsNullOrEmpty(this.comboBoxInsulationThickness.Text) == true
                    || this.comboBoxInsulationThickness.ValueDouble <= 0)
                {
                    msg.Add("保温厚");
                }
            }
            else
            {
                if (this.comboBoxInsulationThickness.ValueDouble < 0)
                {
                    msg.Add("保温厚");
                }
            }
            return msg;
        }
        /// <summary>
        /// Returns null until a type is selected. Otherwise it appends the type value, then
        /// ".Upper" or ".Lower" for the up or down orientation, then ".T16". For example, base "B",
        /// type "A", up and T16 give "B.A.Upper.T16".
        /// </summary>
        public override string GetImagePath()
        {
            if (this.comboBoxType.SelectedIndex == -1)
            {
                return null;
            }

            string path = base.GetImagePath() + ".";
            ValueListItem vli = ((ValueListItem)this.comboBoxType.Items[this.comboBoxType.SelectedIndex]);
            path += vli.Value;
            if (this.radioButtonHaitiUp.Checked == true)
            {
                path += ".Upper";
            }
            else if (this.radioButtonHaitiDown.Checked == true)
            {
                path += ".Lower";
            }
            if (this.checkBoxT16.Checked == true)
            {
                path += ".T16";
            }
            return path;
        }

        #region IMoveFocusByEnterKey メンバ

        /// <summary>
        /// Enter-key focus order. Every box is in group 0, in the order listed.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.comboBoxW, 0);
            list.Add(this.comboBoxH, 0);
            list.Add(this.comboBoxTheta, 0);
            list.Add(this.comboBoxRadius, 0);
            list.Add(this.comboBoxType, 0);
            list.Add(this.comboBoxLength, 0);
            list.Add(this.comboBoxInsulationThickness, 0);
        }
        #endregion

        #region 【固有メソッド】

        void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.comboBoxTheta.Enabled = this.radioButtonTheta.Checked;
            this.comboBoxRadius.Enabled = !this.radioButtonTheta.Checked;
        }

        #endregion

        /// <summary>
        /// Raises the image event only for the radio that became checked. CheckedChanged also fires
        /// on the radio that was unchecked, so this gives one refresh per switch.
        /// </summary>
        private void radioButtonHaiti_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonHaiti.Checked == true)
            {
                base.raise_ImageChanged(this, null);
            }
        }

        private void radioButtonHaitiUp_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonHaitiUp.Checked == true)
            {
                base.raise_ImageChanged(this, null);
            }
        }

        private void radioButtonHaitiDown_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonHaitiDown.Checked == true)
            {
                base.raise_ImageChanged(this, null);
            }
        }

        /// <summary>
        /// Any change of type or T16 changes the image path, so the preview is refreshed each time.
        /// </summary>
        private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            base.raise_ImageChanged(this, null);
        }

        private void checkBoxT16_CheckedChanged(object sender, EventArgs e)
        {
            base.raise_ImageChanged(this, null);
        }
    }
}
