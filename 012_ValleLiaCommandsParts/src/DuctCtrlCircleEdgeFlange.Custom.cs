/*
 * Edits a round edge flange's diameter and T16 flag, and moves them between the controls and the
 * parameter stores. The SettingsProvider gets a fixed 形状 (shape) value of Circle, plus Duct_Phi
 * and T16. Application.Parameters uses the caller's prefix followed by D and T16. Pricing gets a
 * one-element array holding the diameter. Checking T16 appends .T16 to the image path and raises
 * an image-change notice.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Forms;

namespace ValleLia.Commands.Parts
{
    public class DuctCtrlCircleEdgeFlange : SpotPartsControl, IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxD;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox checkBoxT16;
        private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
        private System.ComponentModel.IContainer components;

        public DuctCtrlCircleEdgeFlange()
        {
            // InitializeComponent must run before the font setup so the child controls exist.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCircleEdgeFlange));
            this.comboBoxD = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            //
            // comboBoxD
            //
            resources.ApplyResources(this.comboBoxD, "comboBoxD");
            this.comboBoxD.MaxLength = 23;
            this.comboBoxD.Name = "comboBoxD";
            this.comboBoxD.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxD.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            //
            // groupBox3
            //
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxD);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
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
            // DuctCtrlCircleEdgeFlange
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconUseThicknessMoreThan15);
            this.Controls.Add(this.checkBoxT16);
            this.Controls.Add(this.groupBox3);
            this.Name = "DuctCtrlCircleEdgeFlange";
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public override void OnInitializeCtrl()
        {
            // Both diameter lists target comboBoxD, and an exception from either call is
            // swallowed.
            try
            {
                SetComboBoxItem(comboBoxD, "Duct.Diameter");
                SetComboBoxItem(comboBoxD, "Duct.Diameter2");
            }
            catch (Exception)
            {
            }
        }

        public override Tools.SettingsProvider GetSpotPartsParameters()
        {
            Tools.SettingsProvider ret = new Tools.SettingsProvider();

            // The shape key is written here, but SetSpotPartsParameters reads back only Duct_Phi
            // and T16.
            ret.set_String("形状", "Circle");
            ret.set_String("Duct_Phi", comboBoxD.ValueDouble.ToString());
            ret.set_Boolean("T16", checkBoxT16.Checked);

            return ret;
        }

        public override void SetSpotPartsParameters(Tools.SettingsProvider @params)
        {
            // Current values serve as fallbacks, so missing keys leave the controls as they are.
            comboBoxD.ValueDouble = @params.GetDouble("Duct_Phi", comboBoxD.ValueDouble);
            checkBoxT16.Checked = @params.GetBoolean("T16", checkBoxT16.Checked);
        }

        public override Databases.PartsItem GetPartsItem()
        {
            List<double> pricingParams = new List<double>();
            pricingParams.Add(comboBoxD.ValueDouble);
            // Pricing uses only the diameter, so 150 gives {150}.
            return GetPartsItem(pricingParams.ToArray());
        }

        public override void AcquireParameters(string prmKey)
        {
            comboBoxD.ValueDouble = Application.Parameters.GetDouble(prmKey + "D", comboBoxD.ValueDouble);
            checkBoxT16.Checked = Application.Parameters.GetBoolean(prmKey + "T16", checkBoxT16.Checked);
        }

        public override void UpdateParameters(string prmKey)
        {
            Application.Parameters.set_Double(prmKey + "D", comboBoxD.ValueDouble);
            Application.Parameters.set_Boolean(prmKey + "T16", checkBoxT16.Checked);
        }

        public override Tools.StringCollection IsValid()
        {
            Tools.StringCollection ret = new Tools.StringCollection();
            // Empty text or a value of zero or less adds the D label; otherwise the collection
            // stays empty.
            if (string.IsNullOrEmpty(comboBoxD.Text) || comboBoxD.ValueDouble <= 0)
            {
                ret.Add("D(直径)");
            }

            return ret;
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(comboBoxD, 0);
        }

        public override string GetImagePath()
        {
            string imagePath = base.GetImagePath();
            // When checked, a base path "X" becomes "X.T16".
            if (checkBoxT16.Checked)
            {
                imagePath += ".T16";
            }

            return imagePath;
        }

        // T16
        private void CheckBoxT16_CheckedChanged(object sender, EventArgs e)
        {
            // Signals that GetImagePath now returns a different path.
            raise_ImageChanged(null, null);
        }
    }
}
