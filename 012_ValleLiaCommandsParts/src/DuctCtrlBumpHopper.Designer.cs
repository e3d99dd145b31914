using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
    partial class DuctCtrlBumpHopper : SpotPartsControl
    {
        #region IDisposable 実装
        
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
        
        void DisposeComponents()
        {
            if (components != null)
                components.Dispose();
        }

        #endregion

        #region コードはコードエディタで編集して下さい

        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlBumpHopper));
            this.comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxH2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxH1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.comboBoxLength3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxLength2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.panelArrange = new System.Windows.Forms.Panel();
            this.flatButtonR = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonL = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.flatButtonOneSide = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonBoth = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox.SuspendLayout();
            this.panelArrange.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxW2
            // 
            resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
            this.comboBoxW2.MaxLength = 23;
            this.comboBoxW2.Name = "comboBoxW2";
            this.comboBoxW2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxW2.TextChanged += new System.EventHandler(this.comboBoxW2_TextChanged);
            this.comboBoxW2.SelectedIndexChanged += new System.EventHandler(this.comboBoxW2_SelectedIndexChanged);
            // 
            // comboBoxH2
            // 
            resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
            this.comboBoxH2.MaxLength = 23;
            this.comboBoxH2.Name = "comboBoxH2";
            this.comboBoxH2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxW1
            // 
            resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
            this.comboBoxW1.MaxLength = 23;
            this.comboBoxW1.Name = "comboBoxW1";
            this.comboBoxW1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxW1.TextChanged += new System.EventHandler(this.comboBoxW1_TextChanged);
            this.comboBoxW1.SelectedIndexChanged += new System.EventHandler(this.comboBoxW1_SelectedIndexChanged);
            // 
            // comboBoxH1
            // 
            resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
            this.comboBoxH1.MaxLength = 23;
            this.comboBoxH1.Name = "comboBoxH1";
            this.comboBoxH1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxLength
            // 
            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.MaxLength = 23;
            this.comboBoxLength.Name = "comboBoxLength";
            this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxW2);
            this.groupBox3.Controls.Add(this.comboBoxH2);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.comboBoxW1);
            this.groupBox1.Controls.Add(this.comboBoxH1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxLength3);
            this.groupBox2.Controls.Add(this.comboBoxLength2);
            this.groupBox2.Controls.Add(this.comboBoxLength);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // comboBoxLength3
            // 
            resources.ApplyResources(this.comboBoxLength3, "comboBoxLength3");
            this.comboBoxLength3.MaxLength = 23;
            this.comboBoxLength3.Name = "comboBoxLength3";
            this.comboBoxLength3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxLength3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxLength2
            // 
            resources.ApplyResources(this.comboBoxLength2, "comboBoxLength2");
            this.comboBoxLength2.MaxLength = 23;
            this.comboBoxLength2.Name = "comboBoxLength2";
            this.comboBoxLength2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxLength2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxLength2.TextChanged += new System.EventHandler(this.comboBoxLength2_TextChanged);
            this.comboBoxLength2.SelectedIndexChanged += new System.EventHandler(this.comboBoxLength2_SelectedIndexChanged);
            // 
            // groupBox
            // 
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Controls.Add(this.panelArrange);
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // panelArrange
            // 
            resources.ApplyResources(this.panelArrange, "panelArrange");
            this.panelArrange.Controls.Add(this.flatButtonR);
            this.panelArrange.Controls.Add(this.flatButtonL);
            this.panelArrange.Controls.Add(this.label1);
            this.panelArrange.Name = "panelArrange";
            // 
            // flatButtonR
            // 
            resources.ApplyResources(this.flatButtonR, "flatButtonR");
            this.flatButtonR.ButtonImageKey = "cmd.Parts.DuctCtrlBumpHopper.R";
            this.flatButtonR.Checked = true;
            this.flatButtonR.LargeImage = true;
            this.flatButtonR.Name = "flatButtonR";
            this.flatButtonR.ShowDisableChecked = true;
            this.flatButtonR.ShowImage = true;
            this.flatButtonR.ButtonClick += new System.EventHandler(this.flatButtonR_Click);
            // 
            // flatButtonL
            // 
            resources.ApplyResources(this.flatButtonL, "flatButtonL");
            this.flatButtonL.ButtonImageKey = "cmd.Parts.DuctCtrlBumpHopper.L";
            this.flatButtonL.LargeImage = true;
            this.flatButtonL.Name = "flatButtonL";
            this.flatButtonL.ShowDisableChecked = true;
            this.flatButtonL.ShowImage = true;
            this.flatButtonL.ButtonClick += new System.EventHandler(this.flatButtonL_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.panel1);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.flatButtonOneSide);
            this.panel1.Controls.Add(this.flatButtonBoth);
            this.panel1.Name = "panel1";
            // 
            // flatButtonOneSide
            // 
            resources.ApplyResources(this.flatButtonOneSide, "flatButtonOneSide");
            this.flatButtonOneSide.ButtonImageKey = "cmd.Parts.DuctCtrlBumpHopper.OneSide";
            this.flatButtonOneSide.Checked = true;
            this.flatButtonOneSide.LargeImage = true;
            this.flatButtonOneSide.Name = "flatButtonOneSide";
            this.flatButtonOneSide.ShowDisableChecked = true;
            this.flatButtonOneSide.ShowImage = true;
            this.flatButtonOneSide.ButtonClick += new System.EventHandler(this.flatButtonOneSide_Click);
            // 
            // flatButtonBoth
            // 
            resources.ApplyResources(this.flatButtonBoth, "flatButtonBoth");
            this.flatButtonBoth.ButtonImageKey = "cmd.Parts.DuctCtrlBumpHopper.Both";
            this.flatButtonBoth.LargeImage = true;
            this.flatButtonBoth.Name = "flatButtonBoth";
            this.flatButtonBoth.ShowDisableChecked = true;
            this.flatButtonBoth.ShowImage = true;
            this.flatButtonBoth.ButtonClick += new System.EventHandler(this.flatButtonBoth_Click);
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
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIconUseThicknessMoreThan15);
            this.Controls.Add(this.checkBoxT16);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox3);
            this.Name = "DuctCtrlBumpHopper";
            this.groupBox3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox.ResumeLayout(false);
            this.panelArrange.ResumeLayout(false);
            this.panelArrange.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ComboBoxWithHeadline comboBoxW2;
        private ComboBoxWithHeadline comboBoxH2;
        private ComboBoxWithHeadline comboBoxW1;
        private ComboBoxWithHeadline comboBoxH1;
        private ComboBoxWithHeadline comboBoxLength;
        private GroupBox groupBox3;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private ComboBoxWithHeadline comboBoxLength2;
        private ComboBoxWithHeadline comboBoxLength3;
        private GroupBox groupBox;
        private Panel panelArrange;
        private FlatButton flatButtonR;
        private FlatButton flatButtonL;
        private Label label1;
        private GroupBox groupBox4;
        private Panel panel1;
        private FlatButton flatButtonOneSide;
        private FlatButton flatButtonBoth;
        private CheckBox checkBoxT16;
        private HelpIcon helpIconUseThicknessMoreThan15;
        private IContainer components;
    }
}
