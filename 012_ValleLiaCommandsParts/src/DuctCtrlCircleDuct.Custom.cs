/*
 * Edits a round duct's diameter, length and T16 flag, and moves those values between the controls
 * and three stores. GetSpotPartsParameters and SetSpotPartsParameters use a SettingsProvider with
 * the keys Duct_D, LengthRealLines and T16. AcquireParameters and UpdateParameters use
 * Application.Parameters, with a caller-given prefix followed by D, L and T16. GetPartsItem passes
 * the diameter and then the length as a number array. IsValid names the fields to fix, and
 * toggling the checkbox changes the image path and raises an image-change notice.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Forms;

namespace ValleLia.Commands.Parts
{
    public class DuctCtrlCircleDuct : SpotPartsControl, IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLength;
        private System.Windows.Forms.GroupBox groupBox3;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxDiameter;
        private System.Windows.Forms.CheckBox checkBoxT16;
        private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
        private System.ComponentModel.IContainer components;

        public DuctCtrlCircleDuct()
        {
            // InitializeComponent must run first so the child controls exist when the default font
            // is applied to them.
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCircleDuct));
            this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxDiameter = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            //
            // comboBoxLength
            //
            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.MaxLength = 23;
            this.comboBoxLength.Name = "comboBoxLength";
            this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            //
            // groupBox3
            //
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxDiameter);
            this.groupBox3.Controls.Add(this.comboBoxLength);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            //
            // comboBoxDiameter
            //
            resources.ApplyResources(this.comboBoxDiameter, "comboBoxDiameter");
            this.comboBoxDiameter.MaxLength = 23;
            this.comboBoxDiameter.Name = "comboBoxDiameter";
            this.comboBoxDiameter.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxDiameter.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            //
            // checkBoxT16
            //
            resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
            this.checkBoxT16.Name = "checkBoxT16";
            this.checkBoxT16.UseVisualStyleBackColor = true;
            this.checkBoxT16.CheckedChanged += new System.EventHandler(this.CheckBoxT16_CheckedChanged);
            //
            // helpIconUseThicknessMoreThan15
            //
            resources.ApplyResources(this.helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
            this.helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
            this.helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";
            //
            // DuctCtrlCircleDuct
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconUseThicknessMoreThan15);
            this.Controls.Add(this.checkBoxT16);
            this.Controls.Add(this.groupBox3);
            this.Name = "DuctCtrlCircleDuct";
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public override void OnInitializeCtrl()
        {
            // Any exception is swallowed, so one failing call leaves the later boxes unfilled; for
            // example, if the first diameter call throws, the length box gets no items.
            try
            {
                SetComboBoxItem(comboBoxDiameter, "Duct.Diameter");
                SetComboBoxItem(comboBoxDiameter, "Duct.Diameter2");
                SetComboBoxItem(comboBoxLength, "Duct.Length", 800);
            }
            catch (Exception)
            {
            }
        }

        public override Tools.SettingsProvider GetSpotPartsParameters()
        {
            Tools.SettingsProvider ret = new Tools.SettingsProvider();

            // Values are stored as text here but read back with GetDouble in
            // SetSpotPartsParameters.
            ret.set_String("Duct_D", comboBoxDiameter.ValueDouble.ToString());
            ret.set_String("LengthRealLines", comboBoxLength.ValueDouble.ToString());
            ret.set_Boolean("T16", checkBoxT16.Checked);

            return ret;
        }

        public override void SetSpotPartsParameters(Tools.SettingsProvider @params)
        {
            // Each read passes the control's current value as the fallback, so a key missing from
            // the provider leaves that control unchanged.
            comboBoxDiameter.ValueDouble = @params.GetDouble("Duct_D", comboBoxDiameter.ValueDouble);
            comboBoxLength.ValueDouble = @params.GetDouble("LengthRealLines", comboBoxLength.ValueDouble);

            checkBoxT16.Checked = @params.GetBoolean("T16", checkBoxT16.Checked);
        }

        public override Databases.PartsItem GetPartsItem()
        {
            List<double> pricingParams = new List<double>();
            // Order matters: the array is diameter then length, so 200 and 800 give {200, 800}.
            pricingParams.Add(comboBoxDiameter.ValueDouble);
            pricingParams.Add(comboBoxLength.ValueDouble);
            return GetPartsItem(pricingParams.ToArray());
        }

        public override void AcquireParameters(string prmKey)
        {
            comboBoxDiameter.ValueDouble = Application.Parameters.GetDouble(prmKey + "D", comboBoxDiameter.ValueDouble);
            comboBoxLength.ValueDouble = Application.Parameters.GetDouble(prmKey + "L", comboBoxLength.ValueDouble);
            checkBoxT16.Checked = Application.Parameters.GetBoolean(prmKey + "T16", checkBoxT16.Checked);
        }

        public override void UpdateParameters(string prmKey)
        {
            Application.Parameters.set_Double(prmKey + "D", comboBoxDiameter.ValueDouble);
            Application.Parameters.set_Double(prmKey + "L", comboBoxLength.ValueDouble);
            Application.Parameters.set_Boolean(prmKey + "T16", checkBoxT16.Checked);
        }

        public override Tools.StringCollection IsValid()
        {
            Tools.StringCollection ret = new Tools.StringCollection();
            // A box is reported when its text is empty or its number is zero or negative; for
            // example, "0" adds the D label. An empty collection means everything is valid.
            if (string.IsNullOrEmpty(comboBoxDiameter.Text) || comboBoxDiameter.ValueDouble <= 0)
            {
                ret.Add("D(直径)");
            }
            if (string.IsNullOrEmpty(comboBoxLength.Text) || comboBoxLength.ValueDouble <= 0)
            {
                ret.Add("L(長さ)");
            }

            return ret;
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Diameter is added before length, both with 0.
            list.Add(comboBoxDiameter, 0);
            list.Add(comboBoxLength, 0);
        }

        public override string GetImagePath()
        {
            string imagePath = base.GetImagePath();
            // With the box checked, a base path "X" becomes "X.T16".
            if (checkBoxT16.Checked)
            {
                imagePath += ".T16";
            }

            return imagePath;
        }

        // T16
        private void CheckBoxT16_CheckedChanged(object sender, EventArgs e)
        {
            // Tells listeners the image changed so they can fetch the new GetImagePath result.
            raise_ImageChanged(null, null);
        }
    }
}
