using System;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
	partial class RotatePanel
	{
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.CheckBox textLockCheckBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline angleComboBox;
		private System.Windows.Forms.CheckBox soloCheckBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline countComboBox;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBox;
		private System.Windows.Forms.CheckBox designSymbolCheckBox;
		private ValleLia.Forms.Controls.FlatButton RotateByLineButton;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RotatePanel));
			this.textLockCheckBox = new System.Windows.Forms.CheckBox();
			this.angleComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.soloCheckBox = new System.Windows.Forms.CheckBox();
			this.countComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.flatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.designSymbolCheckBox = new System.Windows.Forms.CheckBox();
			this.RotateByLineButton = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// textLockCheckBox
			// 
			resources.ApplyResources(this.textLockCheckBox, "textLockCheckBox");
			this.textLockCheckBox.Name = "textLockCheckBox";
			this.textLockCheckBox.UseVisualStyleBackColor = true;
			this.textLockCheckBox.CheckedChanged += new System.EventHandler(this.Value_Changed);
			// 
			// angleComboBox
			// 
			this.angleComboBox.DropDownMaximumHeight = 350;
			resources.ApplyResources(this.angleComboBox, "angleComboBox");
			this.angleComboBox.MaxLength = 23;
			this.angleComboBox.Name = "angleComboBox";
			this.angleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.List;
			this.angleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Angle;
			this.angleComboBox.TextChanged += new System.EventHandler(this.Angle_TextChanged);
			// 
			// soloCheckBox
			// 
			resources.ApplyResources(this.soloCheckBox, "soloCheckBox");
			this.soloCheckBox.Name = "soloCheckBox";
			this.soloCheckBox.UseVisualStyleBackColor = true;
			this.soloCheckBox.CheckedChanged += new System.EventHandler(this.Value_Changed);
			// 
			// countComboBox
			// 
			this.countComboBox.DropDownMaximumHeight = 350;
			resources.ApplyResources(this.countComboBox, "countComboBox");
			this.countComboBox.MaxLength = 11;
			this.countComboBox.Name = "countComboBox";
			this.countComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.List;
			this.countComboBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.countComboBox.TextChanged += new System.EventHandler(this.countComboBox_TextChanged);
			// 
			// flatComboBox
			// 
			this.flatComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.List;
			this.flatComboBox.FlatStyle = false;
			resources.ApplyResources(this.flatComboBox, "flatComboBox");
			this.flatComboBox.ItemImageKeyArray = new string[] {
        "OnDivide",
        "OnExtend"};
			this.flatComboBox.ItemWidth = 60;
			this.flatComboBox.Name = "flatComboBox";
			this.flatComboBox.ShowImage = true;
			this.flatComboBox.SelectedChanged += new System.EventHandler(this.flatComboBox_SelectedChanged);
			// 
			// designSymbolCheckBox
			// 
			resources.ApplyResources(this.designSymbolCheckBox, "designSymbolCheckBox");
			this.designSymbolCheckBox.Name = "designSymbolCheckBox";
			this.designSymbolCheckBox.UseVisualStyleBackColor = false;
			this.designSymbolCheckBox.CheckedChanged += new System.EventHandler(this.Value_Changed);
			// 
			// RotateByLineButton
			// 
			this.RotateByLineButton.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.RotateByLineButton, "RotateByLineButton");
			this.RotateByLineButton.FlatStyle = false;
			this.RotateByLineButton.Name = "RotateByLineButton";
			this.RotateByLineButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.RotateByLineButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.RotateByLineButton.ButtonClick += new System.EventHandler(this.RotateByLineButton_ButtonClick);
			// 
			// RotatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.RotateByLineButton);
			this.Controls.Add(this.flatComboBox);
			this.Controls.Add(this.countComboBox);
			this.Controls.Add(this.soloCheckBox);
			this.Controls.Add(this.angleComboBox);
			this.Controls.Add(this.textLockCheckBox);
			this.Controls.Add(this.designSymbolCheckBox);
			this.Name = "RotatePanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
