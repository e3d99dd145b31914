using System;
using ValleLia.Forms.Controls;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;
namespace ValleLia.Commands.General {
	partial class MultiPointsDebugPanel {
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private TrackBar divideTrackBar;
		private Label label3;
		private ValueBox divideNumericUpDown;
		private ValueBox extensionLengthTextBox;
		private Label label1;
		private Label label2;

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// 必要なデザイナ サポート メソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiPointsDebugPanel));
			this.divideTrackBar = new System.Windows.Forms.TrackBar();
			this.label3 = new System.Windows.Forms.Label();
			this.divideNumericUpDown = new ValleLia.Forms.Controls.ValueBox();
			this.extensionLengthTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.divideTrackBar)).BeginInit();
			this.SuspendLayout();
			// 
			// divideTrackBar
			// 
			resources.ApplyResources(this.divideTrackBar, "divideTrackBar");
			this.divideTrackBar.Maximum = 8;
			this.divideTrackBar.Minimum = 2;
			this.divideTrackBar.Name = "divideTrackBar";
			this.divideTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
			this.divideTrackBar.Value = 3;
			this.divideTrackBar.ValueChanged += new System.EventHandler(this.DivideTrackBar_ValueChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// divideNumericUpDown
			// 
			resources.ApplyResources(this.divideNumericUpDown, "divideNumericUpDown");
			this.divideNumericUpDown.Name = "divideNumericUpDown";
			this.divideNumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.Integer;
			this.divideNumericUpDown.UpDownMaximum = 8;
			this.divideNumericUpDown.UpDownMinimum = 2;
			this.divideNumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			this.divideNumericUpDown.ValueChanged += new System.EventHandler(this.DivideNumericUpDown_ValueChanged);
			// 
			// extensionLengthTextBox
			// 
			resources.ApplyResources(this.extensionLengthTextBox, "extensionLengthTextBox");
			this.extensionLengthTextBox.Name = "extensionLengthTextBox";
			this.extensionLengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.extensionLengthTextBox.TextChanged += new System.EventHandler(this.ExtensionLengthTextBox_TextChanged);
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
			// MultiPointsDebugPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.extensionLengthTextBox);
			this.Controls.Add(this.divideNumericUpDown);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.divideTrackBar);
			this.Name = "MultiPointsDebugPanel";
			((System.ComponentModel.ISupportInitialize)(this.divideTrackBar)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
