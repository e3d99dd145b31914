using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Commands.Parts;
using static ValleLia.Application;


namespace ValleLia.Commands.Parts
{
    partial class ElectricCtrlDuctBranch
    {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		public ElectricCtrlDuctBranch()
			:base()
		{
			InitializeComponent();
			
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}		

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
			    try
			    {
			        if (components != null)
			        {
			            components.Dispose();
			        }
			    }
			    finally
			    {
			        base.Dispose(true);
			    }
			}
            else
                base.Dispose(false);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricCtrlDuctBranch));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonHaiti = new System.Windows.Forms.RadioButton();
            this.radioButtonHaitiDown = new System.Windows.Forms.RadioButton();
            this.radioButtonHaitiUp = new System.Windows.Forms.RadioButton();
            this.comboBoxH1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxSizeH = new System.Windows.Forms.CheckBox();
            this.checkBoxSizeW = new System.Windows.Forms.CheckBox();
            this.comboBoxH2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxSt = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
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
            // comboBoxH1
            // 
            resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
            this.comboBoxH1.Name = "comboBoxH1";
            this.comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // comboBoxW1
            // 
            resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
            this.comboBoxW1.Name = "comboBoxW1";
            this.comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.checkBoxSizeH);
            this.groupBox2.Controls.Add(this.checkBoxSizeW);
            this.groupBox2.Controls.Add(this.comboBoxW1);
            this.groupBox2.Controls.Add(this.comboBoxH2);
            this.groupBox2.Controls.Add(this.comboBoxW2);
            this.groupBox2.Controls.Add(this.comboBoxSt);
            this.groupBox2.Controls.Add(this.comboBoxH1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // checkBoxSizeH
            // 
            resources.ApplyResources(this.checkBoxSizeH, "checkBoxSizeH");
            this.checkBoxSizeH.Name = "checkBoxSizeH";
            this.checkBoxSizeH.UseVisualStyleBackColor = true;
            this.checkBoxSizeH.CheckedChanged += new System.EventHandler(this.checkBoxSizeH_CheckedChanged);
            // 
            // checkBoxSizeW
            // 
            resources.ApplyResources(this.checkBoxSizeW, "checkBoxSizeW");
            this.checkBoxSizeW.Name = "checkBoxSizeW";
            this.checkBoxSizeW.UseVisualStyleBackColor = true;
            this.checkBoxSizeW.CheckedChanged += new System.EventHandler(this.checkBoxSizeW_CheckedChanged);
            // 
            // comboBoxH2
            // 
            resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
            this.comboBoxH2.Name = "comboBoxH2";
            this.comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // comboBoxW2
            // 
            resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
            this.comboBoxW2.Name = "comboBoxW2";
            this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // comboBoxSt
            // 
            resources.ApplyResources(this.comboBoxSt, "comboBoxSt");
            this.comboBoxSt.Name = "comboBoxSt";
            this.comboBoxSt.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // ElectricCtrlDuctBranch
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "ElectricCtrlDuctBranch";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton radioButtonHaiti;
        private System.Windows.Forms.RadioButton radioButtonHaitiDown;
        private System.Windows.Forms.RadioButton radioButtonHaitiUp;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxRadius;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxSt;
        private System.Windows.Forms.CheckBox checkBoxSizeH;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH2;
        private System.Windows.Forms.CheckBox checkBoxSizeW;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW2;
    }
}
