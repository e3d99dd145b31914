/*
 * Shows a WinForms panel that collects a box part's width, length and thickness and its mounting
 * orientation, and exchanges them with the parts framework it derives from. The three orientation
 * radio buttons drive both the default transform matrix and the preview image suffix. Values come
 * in from stored settings (AcquireParameters) or from an edited entity (SetSpotPartsParameters).
 * They go out through GetSpotPartsParameters, UpdateParameters and IsValid. When the width check
 * box is set, the width combo box is disabled and the width is sent as "0".
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using Point = ValleLia.Math.Point;
#endregion

namespace ValleLia.Commands.Parts
{
    public class ElectricCtrlBusductBox : SpotPartsControl, IMoveFocusByEnterKey
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonHaiti;
        private System.Windows.Forms.RadioButton radioButtonHaitiDown;
        private System.Windows.Forms.RadioButton radioButtonHaitiUp;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxRadius;
        private System.Windows.Forms.GroupBox groupBox3;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxL;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxD;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBoxW;
        private System.ComponentModel.IContainer components;

        #region initialize
        public ElectricCtrlBusductBox()
        {
            // InitializeComponent must run first so the controls exist before the font setup walks
            // them.
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
        }

        public override void OnInitializeCtrl()
        {
            try
            {
                // In edit mode the orientation is fixed to what SetSpotPartsParameters derives
                // from the existing entity, so the radios are locked.
                if (Arg.IsEdit == true)
                {
                    this.radioButtonHaitiUp.Enabled = false;
                    this.radioButtonHaiti.Enabled = false;
                    this.radioButtonHaitiDown.Enabled = false;
                }

                // Adds 50, 100, … 600 (12 entries) to each list as suggestions; the combo text can
                // still hold other typed values.
                for (int I = 50; I <= 600; I += 50)
                {
                    this.comboBoxW.Items.Add(I);
                    this.comboBoxL.Items.Add(I);
                    this.comboBoxD.Items.Add(I);
                }

            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region parameters
        public override SettingsProvider GetSpotPartsParameters()
        {
            var ret = new SettingsProvider();

            // A checked width box sends the literal "0" instead of the typed width; the other two
            // dimensions are always sent as raw text.
            string strW;
            if (checkBoxW.Checked == true)
                strW = "0";
            else
                strW = comboBoxW.Text;

            ret.set_String("ボックス幅", strW);
            ret.set_String("ボックス長さ", comboBoxL.Text);
            ret.set_String("ボックス厚み", comboBoxD.Text);

            return ret;
        }
        public override void SetSpotPartsParameters(SettingsProvider @params)
        {

            {
                // Derives the orientation from the edited entity. A normal parallel to Z selects
                // the plain radio; otherwise a positive Valvavan of Z with the entity's YVector
                // selects Up, and anything else (including 0) selects Down. The cast throws if the
                // selected entity is not a PartsEntity.
                Point z = ((PartsEntity)(this.Arg.EditSelectEntityBase)).Normal;

                if ((Point.IsParallel(Point.ZVector, z) == true))
                {
                    this.radioButtonHaiti.Checked = true;
                }
                else
                {
                    var v = ((PartsEntity)(this.Arg.EditSelectEntityBase)).YVector;
                    var d = Point.ZVector;
                    if (0 < (Point.Valvavan(d, v)))
                    {
                        this.radioButtonHaitiUp.Checked = true;

                    }
                    else
                    {
                        this.radioButtonHaitiDown.Checked = true;
                    }
                }
            }

            string prmNameL = "ボックス長さ";
            // GetDouble falls back to the combo's current value, so a missing key leaves that
            // dimension unchanged.
            comboBoxL.ValueDouble = @params.GetDouble(prmNameL, comboBoxL.ValueDouble);

            string prmNameW = "ボックス幅";
            comboBoxW.ValueDouble = @params.GetDouble(prmNameW, comboBoxW.ValueDouble);

            string prmNameD = "ボックス厚み";
            comboBoxD.ValueDouble = @params.GetDouble(prmNameD, comboBoxD.ValueDouble);

            // Setting Checked to false when it is already false raises no CheckedChanged event, so
            // the handler is called directly to re-enable the width box.
            checkBoxW.Checked = false;
            checkBoxW.Enabled = false;
            checkBoxW_CheckedChanged(null, null);
        }

        public override ValleLia.Math.Matrix GetDefaultMatrix()
        {
            // Plain radio gives RotationX(90), Up keeps identity, and Down gives RotationX(180);
            // with no radio checked the result is also identity.
            Matrix ret = Matrix.Identity;

            if (this.radioButtonHaiti.Checked == true)
            {
                ret = Matrix.RotationX(90);
            }
            else if (this.radioButtonHaitiUp.Checked == true)
            {
            }
            else if (this.radioButtonHaitiDown.Checked == true)
            {
                ret = Matrix.RotationX(180);
            }

            return ret;
        }
        public override PartsItem GetPartsItem()
        {
            // The extra parameter array carries only the width, even when the width check box is
            // set.
            List<double> subParams = new List<double>();
            subParams.Add(this.comboBoxW.ValueDouble);
            var ret = this.GetPartsItem(subParams.ToArray());
            return ret;
        }
        #endregion

        #region INI
        public override void AcquireParameters(String prmKey)
        {
            string keyName;

            // Keys are prmKey plus a suffix, for example prmKey "A." reads "A.BW". The defaults
            // are 50 width, 500 length and 135 thickness.
            keyName = "checkBoxW";
            checkBoxW.Checked = Parameters.GetBoolean(prmKey + keyName, false);

            keyName = "BW";
            comboBoxW.ValueDouble = Parameters.GetDouble(prmKey + keyName, 50);

            keyName = "BL";
            comboBoxL.ValueDouble = Parameters.GetDouble(prmKey + keyName, 500);

            keyName = "BD";
            comboBoxD.ValueDouble = Parameters.GetDouble(prmKey + keyName, 135);

            // Radios in the same group box uncheck their siblings when one becomes checked. Each
            // newly checked radio fires radioButtonHaiti_CheckedChanged, which refreshes the image
            // and matrix.
            keyName = "Haiti";
            this.radioButtonHaiti.Checked = Parameters.GetBoolean(prmKey + keyName, true);
            keyName = "HaitiUp";
            this.radioButtonHaitiUp.Checked = Parameters.GetBoolean(prmKey + keyName, false);
            keyName = "HaitiDown";
            this.radioButtonHaitiDown.Checked = Parameters.GetBoolean(prmKey + keyName, false);

            // Syncs the width box's enabled state even when the loaded check value did not change.
            checkBoxW_CheckedChanged(null, null);
        }

        public override void UpdateParameters(String prmKey)
        {
            string keyName;

            // In edit mode the check box is forced off, so its state is not saved; otherwise that
            // forced value would overwrite the stored preference.
            if (Arg.IsEdit == false)
            {
                keyName = "checkBoxW";
                Parameters.set_Boolean(prmKey + keyName, checkBoxW.Checked);
            }

            keyName = "BW";
            Parameters.set_Double(prmKey + keyName, comboBoxW.ValueDouble);

            keyName = "BL";
            Parameters.set_Double(prmKey + keyName, comboBoxL.ValueDouble);

            keyName = "BD";
            Parameters.set_Double(prmKey + keyName, comboBoxD.ValueDouble);

            keyName = "Haiti";
            Parameters.set_Boolean(prmKey + keyName, this.radioButtonHaiti.Checked);
            keyName = "HaitiUp";
            Parameters.set_Boolean(prmKey + keyName, this.radioButtonHaitiUp.Checked);
            keyName = "HaitiDown";
            Parameters.set_Boolean(prmKey + keyName, this.radioButtonHaitiDown.Checked);
        }
        #endregion

        #region is valid
        public override StringCollection IsValid()
        {
            // Each dimension that is blank or not positive adds its label; an empty collection
            // means the input is valid. Width is checked even while the check box disables it.
            StringCollection missings = new StringCollection();

            // データ入力チェック
            if (String.IsNullOrEmpty(this.comboBoxW.Text) == true || this.comboBoxW.ValueDouble <= 0)
            {
                missings.Add("W(ボックス幅)");
            }
            if (String.IsNullOrEmpty(this.comboBoxL.Text) == true || this.comboBoxL.ValueDouble <= 0)
            {
                missings.Add("L(ボックス長さ)");
            }
            if (String.IsNullOrEmpty(this.comboBoxD.Text) == true || this.comboBoxD.ValueDouble <= 0)
            {
                missings.Add("D(ボックス厚み)");
            }

            return missings;
        }
        #endregion

        #region image
        public override string GetImagePath()
        {
            // Up appends ".Upper" and Down appends ".Lower"; the plain orientation keeps the base
            // path.
            var imagePath = base.GetImagePath();
            if (this.radioButtonHaitiUp.Checked == true)
            {
                imagePath += ".Upper";
            }
            else if (this.radioButtonHaitiDown.Checked == true)
            {
                imagePath += ".Lower";
            }
            return imagePath;
        }
        #endregion

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus W, then D, then L, all in group 0.
            list.Add(this.comboBoxW, 0);
            list.Add(this.comboBoxD, 0);
            list.Add(this.comboBoxL, 0);
        }

        #region evnet
        private void radioButtonHaiti_CheckedChanged(object sender, EventArgs e)
        {
            // Shared by all three radios. A switch raises the event on both the unchecked and the
            // checked radio, and the Checked test lets only the newly selected one trigger the
            // refresh.
            var radioHaiti = sender as RadioButton;
            if (null != radioHaiti && radioHaiti.Checked == true)
            {
                raise_ImageChanged(this, null);
                this.ResetMatrix();
            }
        }

        private void checkBoxW_CheckedChanged(object sender, EventArgs e)
        {
            // Width is entered only while the check box is clear.
            this.comboBoxW.Enabled = !this.checkBoxW.Checked;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// The finally block makes sure the base disposal runs even if disposing the components
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void DisposeComponents()
        {
            if ((this.components != null))
            {
                (this.components).Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Builds the layout from resources and limits the three dimension combos to positive
        /// values via ValueType.PlusOnly.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricCtrlBusductBox));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.radioButtonHaiti = new System.Windows.Forms.RadioButton();
            this.radioButtonHaitiDown = new System.Windows.Forms.RadioButton();
            this.radioButtonHaitiUp = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxW = new System.Windows.Forms.CheckBox();
            this.comboBoxW = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxD = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxL = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.radioButtonHaiti);
            this.groupBox1.Controls.Add(this.radioButtonHaitiDown);
            this.groupBox1.Controls.Add(this.radioButtonHaitiUp);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // radioButtonHaiti
            // 
            resources.ApplyResources(this.radioButtonHaiti, "radioButtonHaiti");
            this.radioButtonHaiti.Name = "radioButtonHaiti";
            this.radioButtonHaiti.UseVisualStyleBackColor = true;
            this.radioButtonHaiti.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
            // 
            // radioButtonHaitiDown
            // 
            resources.ApplyResources(this.radioButtonHaitiDown, "radioButtonHaitiDown");
            this.radioButtonHaitiDown.Name = "radioButtonHaitiDown";
            this.radioButtonHaitiDown.UseVisualStyleBackColor = true;
            this.radioButtonHaitiDown.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
            // 
            // radioButtonHaitiUp
            // 
            resources.ApplyResources(this.radioButtonHaitiUp, "radioButtonHaitiUp");
            this.radioButtonHaitiUp.Name = "radioButtonHaitiUp";
            this.radioButtonHaitiUp.UseVisualStyleBackColor = true;
            this.radioButtonHaitiUp.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.checkBoxW);
            this.groupBox3.Controls.Add(this.comboBoxW);
            this.groupBox3.Controls.Add(this.comboBoxD);
            this.groupBox3.Controls.Add(this.comboBoxL);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkBoxW
            // 
            resources.ApplyResources(this.checkBoxW, "checkBoxW");
            this.checkBoxW.Name = "checkBoxW";
            this.checkBoxW.UseVisualStyleBackColor = true;
            this.checkBoxW.CheckedChanged += new System.EventHandler(this.checkBoxW_CheckedChanged);
            // 
            // comboBoxW
            // 
            resources.ApplyResources(this.comboBoxW, "comboBoxW");
            this.comboBoxW.Name = "comboBoxW";
            this.comboBoxW.ValueType = ValleLia.Forms.Controls.ValueType.PlusOnly;
            // 
            // comboBoxD
            // 
            resources.ApplyResources(this.comboBoxD, "comboBoxD");
            this.comboBoxD.Name = "comboBoxD";
            this.comboBoxD.ValueType = ValleLia.Forms.Controls.ValueType.PlusOnly;
            // 
            // comboBoxL
            // 
            resources.ApplyResources(this.comboBoxL, "comboBoxL");
            this.comboBoxL.Name = "comboBoxL";
            this.comboBoxL.ValueType = ValleLia.Forms.Controls.ValueType.PlusOnly;
            // 
            // ElectricCtrlBusductBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Name = "ElectricCtrlBusductBox";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
