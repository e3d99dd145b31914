using System;
using System.Windows;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
    partial class DuctCtrlCubeCylinderBumpHopper
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCubeCylinderBumpHopper));
            comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            comboBoxH2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            comboBoxD = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            groupBox3 = new GroupBox();
            groupBox1 = new GroupBox();
            groupBox2 = new GroupBox();
            comboBoxLength2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            groupBoxHaiti = new GroupBox();
            panelArrange = new Panel();
            flatButtonR = new ValleLia.Forms.Controls.FlatButton();
            flatButtonL = new ValleLia.Forms.Controls.FlatButton();
            label1 = new Label();
            checkBoxT16 = new CheckBox();
            helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
            groupBox3.SuspendLayout();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBoxHaiti.SuspendLayout();
            panelArrange.SuspendLayout();
            SuspendLayout();
            // 
            // comboBoxW2
            // 
            resources.ApplyResources(comboBoxW2, "comboBoxW2");
            comboBoxW2.MaxLength = 23;
            comboBoxW2.Name = "comboBoxW2";
            comboBoxW2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Float;
            comboBoxW2.TextChanged += comboBoxW2_TextChanged;
            comboBoxW2.SelectedIndexChanged += comboBoxW2_SelectedIndexChanged;
            // 
            // comboBoxH2
            // 
            resources.ApplyResources(comboBoxH2, "comboBoxH2");
            comboBoxH2.MaxLength = 23;
            comboBoxH2.Name = "comboBoxH2";
            comboBoxH2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Float;
            // 
            // comboBoxLength
            // 
            resources.ApplyResources(comboBoxLength, "comboBoxLength");
            comboBoxLength.MaxLength = 23;
            comboBoxLength.Name = "comboBoxLength";
            comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Float;
            // 
            // comboBoxD
            // 
            resources.ApplyResources(comboBoxD, "comboBoxD");
            comboBoxD.MaxLength = 23;
            comboBoxD.Name = "comboBoxD";
            comboBoxD.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            comboBoxD.ValueType = ValleLia.Forms.Controls.ValueType.Float;
            comboBoxD.TextChanged += comboBoxD_TextChanged;
            comboBoxD.SelectedIndexChanged += comboBoxD_SelectedIndexChanged;
            // 
            // groupBox3
            // 
            resources.ApplyResources(groupBox3, "groupBox3");
            groupBox3.Controls.Add(comboBoxW2);
            groupBox3.Controls.Add(comboBoxH2);
            groupBox3.Name = "groupBox3";
            groupBox3.TabStop = false;
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(comboBoxD);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Controls.Add(comboBoxLength2);
            groupBox2.Controls.Add(comboBoxLength);
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // 
            // comboBoxLength2
            // 
            resources.ApplyResources(comboBoxLength2, "comboBoxLength2");
            comboBoxLength2.MaxLength = 23;
            comboBoxLength2.Name = "comboBoxLength2";
            comboBoxLength2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            comboBoxLength2.ValueType = ValleLia.Forms.Controls.ValueType.Float;
            comboBoxLength2.TextChanged += comboBoxLength2_TextChanged;
            comboBoxLength2.SelectedIndexChanged += comboBoxLength2_SelectedIndexChanged;
            // 
            // groupBoxHaiti
            // 
            resources.ApplyResources(groupBoxHaiti, "groupBoxHaiti");
            groupBoxHaiti.Controls.Add(panelArrange);
            groupBoxHaiti.Name = "groupBoxHaiti";
            groupBoxHaiti.TabStop = false;
            // 
            // panelArrange
            // 
            resources.ApplyResources(panelArrange, "panelArrange");
            panelArrange.Controls.Add(flatButtonR);
            panelArrange.Controls.Add(flatButtonL);
            panelArrange.Controls.Add(label1);
            panelArrange.Name = "panelArrange";
            // 
            // flatButtonR
            // 
            resources.ApplyResources(flatButtonR, "flatButtonR");
            flatButtonR.ButtonImageKey = "Cmd.Parts.DuctCtrlCubeCylinderBumpHopper.R";
            flatButtonR.Checked = true;
            flatButtonR.LargeImage = true;
            flatButtonR.Name = "flatButtonR";
            flatButtonR.ShowDisableChecked = true;
            flatButtonR.ShowImage = true;
            flatButtonR.ButtonClick += flatButtonR_Click;
            // 
            // flatButtonL
            // 
            resources.ApplyResources(flatButtonL, "flatButtonL");
            flatButtonL.ButtonImageKey = "Cmd.Parts.DuctCtrlCubeCylinderBumpHopper.L";
            flatButtonL.LargeImage = true;
            flatButtonL.Name = "flatButtonL";
            flatButtonL.ShowDisableChecked = true;
            flatButtonL.ShowImage = true;
            flatButtonL.ButtonClick += flatButtonL_Click;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // checkBoxT16
            // 
            resources.ApplyResources(checkBoxT16, "checkBoxT16");
            checkBoxT16.Name = "checkBoxT16";
            checkBoxT16.UseVisualStyleBackColor = true;
            checkBoxT16.CheckedChanged += CheckBoxT16_CheckedChanged;
            // 
            // helpIconUseThicknessMoreThan15
            // 
            resources.ApplyResources(helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
            helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
            helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";
            // 
            // DuctCtrlCubeCylinderBumpHopper
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(helpIconUseThicknessMoreThan15);
            Controls.Add(checkBoxT16);
            Controls.Add(groupBoxHaiti);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Controls.Add(groupBox3);
            Name = "DuctCtrlCubeCylinderBumpHopper";
            groupBox3.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            groupBoxHaiti.ResumeLayout(false);
            panelArrange.ResumeLayout(false);
            panelArrange.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLength;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxD;
        private GroupBox groupBox3;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLength2;
        private GroupBox groupBoxHaiti;
        private Panel panelArrange;
        private ValleLia.Forms.Controls.FlatButton flatButtonR;
        private ValleLia.Forms.Controls.FlatButton flatButtonL;
        private Label label1;
        private CheckBox checkBoxT16;
        private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
        #endregion
    }
}
