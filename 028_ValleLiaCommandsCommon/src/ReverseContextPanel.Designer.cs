using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
	partial class ReverseContextPanel
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.RadioButton radioButtonCopy;
		private System.Windows.Forms.RadioButton radioButtonReverse;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.RadioButton radioButtonH;
		private System.Windows.Forms.RadioButton radioButtonV;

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

		/// <summary>
		/// コード エディタを使用してここに生成されたコード
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReverseContextPanel));
			this.radioButtonCopy = new System.Windows.Forms.RadioButton();
			this.radioButtonReverse = new System.Windows.Forms.RadioButton();
			this.panel3 = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.radioButtonH = new System.Windows.Forms.RadioButton();
			this.radioButtonV = new System.Windows.Forms.RadioButton();
			this.panel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// radioButtonCopy
			// 
			resources.ApplyResources(this.radioButtonCopy, "radioButtonCopy");
			this.radioButtonCopy.Name = "radioButtonCopy";
			this.radioButtonCopy.TabStop = true;
			this.radioButtonCopy.UseVisualStyleBackColor = true;
			this.radioButtonCopy.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonReverse
			// 
			resources.ApplyResources(this.radioButtonReverse, "radioButtonReverse");
			this.radioButtonReverse.Checked = true;
			this.radioButtonReverse.Name = "radioButtonReverse";
			this.radioButtonReverse.TabStop = true;
			this.radioButtonReverse.UseVisualStyleBackColor = true;
			this.radioButtonReverse.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Controls.Add(this.radioButtonReverse);
			this.panel3.Controls.Add(this.radioButtonCopy);
			this.panel3.Name = "panel3";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// radioButtonH
			// 
			resources.ApplyResources(this.radioButtonH, "radioButtonH");
			this.radioButtonH.Name = "radioButtonH";
			this.radioButtonH.UseVisualStyleBackColor = true;
			this.radioButtonH.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged2);
			// 
			// radioButtonV
			// 
			resources.ApplyResources(this.radioButtonV, "radioButtonV");
			this.radioButtonV.Name = "radioButtonV";
			this.radioButtonV.UseVisualStyleBackColor = true;
			this.radioButtonV.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged2);
			// 
			// ReverseContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.radioButtonV);
			this.Controls.Add(this.radioButtonH);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.panel3);
			this.Name = "ReverseContextPanel";
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
