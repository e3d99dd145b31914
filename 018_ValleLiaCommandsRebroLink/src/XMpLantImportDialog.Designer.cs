using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.RebroLink
{
	partial class XMpLantImportDialog
	{
		#region Windows フォーム デザイナによって生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XMpLantImportDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.checkBoxSize = new System.Windows.Forms.CheckBox();
			this.checkBoxUseInsulationThickness = new System.Windows.Forms.CheckBox();
			this.checkBoxFit = new System.Windows.Forms.CheckBox();
			this.checkBoxPaint = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.comboBoxWithHeadlineAngle = new ValleLia.Forms.Controls.ValueBox();
			this.colorComboBox3 = new ValleLia.Forms.Controls.ColorComboBox();
			this.colorComboBox2 = new ValleLia.Forms.Controls.ColorComboBox();
			this.colorComboBox1 = new ValleLia.Forms.Controls.ColorComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.languageComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.label6 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.textBoxOriginZ = new ValleLia.Forms.Controls.ValueBox();
			this.buttonOrigin = new System.Windows.Forms.Button();
			this.textBoxOriginY = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxOriginX = new ValleLia.Forms.Controls.ValueBox();
			this.label = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// checkBoxSize
			// 
			resources.ApplyResources(this.checkBoxSize, "checkBoxSize");
			this.checkBoxSize.Name = "checkBoxSize";
			this.checkBoxSize.UseVisualStyleBackColor = true;
			// 
			// checkBoxUseInsulationThickness
			// 
			resources.ApplyResources(this.checkBoxUseInsulationThickness, "checkBoxUseInsulationThickness");
			this.checkBoxUseInsulationThickness.Name = "checkBoxUseInsulationThickness";
			this.checkBoxUseInsulationThickness.UseVisualStyleBackColor = true;
			// 
			// checkBoxFit
			// 
			resources.ApplyResources(this.checkBoxFit, "checkBoxFit");
			this.checkBoxFit.Name = "checkBoxFit";
			this.checkBoxFit.UseVisualStyleBackColor = true;
			// 
			// checkBoxPaint
			// 
			resources.ApplyResources(this.checkBoxPaint, "checkBoxPaint");
			this.checkBoxPaint.Name = "checkBoxPaint";
			this.checkBoxPaint.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// comboBoxWithHeadlineAngle
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineAngle, "comboBoxWithHeadlineAngle");
			this.comboBoxWithHeadlineAngle.Name = "comboBoxWithHeadlineAngle";
			this.comboBoxWithHeadlineAngle.Style = ((ValleLia.Forms.Controls.ValueBoxStyle)(ValleLia.Forms.Controls.ValueBoxStyle.ComboList));
			this.comboBoxWithHeadlineAngle.ValueType = ((ValleLia.Forms.Controls.ValueType)(ValleLia.Forms.Controls.ValueType.Double));
			// 
			// colorComboBox3
			// 
			resources.ApplyResources(this.colorComboBox3, "colorComboBox3");
			this.colorComboBox3.Name = "colorComboBox3";
			// 
			// colorComboBox2
			// 
			resources.ApplyResources(this.colorComboBox2, "colorComboBox2");
			this.colorComboBox2.Name = "colorComboBox2";
			// 
			// colorComboBox1
			// 
			resources.ApplyResources(this.colorComboBox1, "colorComboBox1");
			this.colorComboBox1.Name = "colorComboBox1";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// languageComboBox
			// 
			resources.ApplyResources(this.languageComboBox, "languageComboBox");
			this.languageComboBox.Name = "languageComboBox";
			this.languageComboBox.Style = ((ValleLia.Forms.Controls.ValueBoxStyle)(ValleLia.Forms.Controls.ValueBoxStyle.List));
			this.languageComboBox.SelectedIndexChanged += new System.EventHandler(this.LanguageComboBox_SelectedIndexChanged);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.label8);
			this.panel1.Controls.Add(this.label5);
			this.panel1.Controls.Add(this.languageComboBox);
			this.panel1.Name = "panel1";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.BackColor = System.Drawing.SystemColors.ControlText;
			this.label8.Name = "label8";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.BackColor = System.Drawing.SystemColors.ControlText;
			this.label7.Name = "label7";
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "AngleConsideredAsErrorInAngleCorrection";
			// 
			// textBoxOriginZ
			// 
			resources.ApplyResources(this.textBoxOriginZ, "textBoxOriginZ");
			this.textBoxOriginZ.Name = "textBoxOriginZ";
			this.textBoxOriginZ.TitleAlwaysEnabled = true;
			this.textBoxOriginZ.ValueType = ((ValleLia.Forms.Controls.ValueType)(ValleLia.Forms.Controls.ValueType.Double));
			// 
			// buttonOrigin
			// 
			resources.ApplyResources(this.buttonOrigin, "buttonOrigin");
			this.buttonOrigin.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.buttonOrigin.Name = "buttonOrigin";
			this.buttonOrigin.UseVisualStyleBackColor = true;
			// 
			// textBoxOriginY
			// 
			resources.ApplyResources(this.textBoxOriginY, "textBoxOriginY");
			this.textBoxOriginY.Name = "textBoxOriginY";
			this.textBoxOriginY.TitleAlwaysEnabled = true;
			this.textBoxOriginY.ValueType = ((ValleLia.Forms.Controls.ValueType)(ValleLia.Forms.Controls.ValueType.Double));
			// 
			// textBoxOriginX
			// 
			resources.ApplyResources(this.textBoxOriginX, "textBoxOriginX");
			this.textBoxOriginX.Name = "textBoxOriginX";
			this.textBoxOriginX.TitleAlwaysEnabled = true;
			this.textBoxOriginX.ValueType = ((ValleLia.Forms.Controls.ValueType)(ValleLia.Forms.Controls.ValueType.Double));
			// 
			// label
			// 
			resources.ApplyResources(this.label, "label");
			this.label.AutoEllipsis = true;
			this.label.Name = "label";
			this.label.UseMnemonic = false;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.label);
			this.Controls.Add(this.textBoxOriginZ);
			this.Controls.Add(this.buttonOrigin);
			this.Controls.Add(this.textBoxOriginY);
			this.Controls.Add(this.textBoxOriginX);
			this.Controls.Add(this.helpIcon1);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.comboBoxWithHeadlineAngle);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.colorComboBox3);
			this.Controls.Add(this.colorComboBox2);
			this.Controls.Add(this.colorComboBox1);
			this.Controls.Add(this.checkBoxPaint);
			this.Controls.Add(this.checkBoxFit);
			this.Controls.Add(this.checkBoxUseInsulationThickness);
			this.Controls.Add(this.checkBoxSize);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "XMpLantImportDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.XMpLantImportDialog_FormClosed);
			this.Shown += new System.EventHandler(this.XMpLantImportDialog_Shown);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#region Variables

		/// <summary>
		/// System.ComponentModel.Container を使用する場合は、デザイナにより生成されたコードを使用します
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.CheckBox checkBoxSize;
		private System.Windows.Forms.CheckBox checkBoxUseInsulationThickness;
		private System.Windows.Forms.CheckBox checkBoxFit;
		private System.Windows.Forms.CheckBox checkBoxPaint;
		private ColorComboBox colorComboBox1;
		private ColorComboBox colorComboBox2;
		private ColorComboBox colorComboBox3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private ValueBox comboBoxWithHeadlineAngle;
		private System.Windows.Forms.Label label5;
		private ValueBox languageComboBox;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private HelpIcon helpIcon1;
		private ValueBox textBoxOriginZ;
		private System.Windows.Forms.Button buttonOrigin;
		private ValueBox textBoxOriginY;
		private ValueBox textBoxOriginX;
		private System.Windows.Forms.Label label;
		
		#endregion
	}
}
