using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
	partial class FabricateNumberingPanel
	{
		private ValueBox comboBoxWithHeadlineName;
		private ValueBox numericUpDownNumber;
		private FlatButton buttonListUp;
		private FlatButton buttonPlus;
		private System.Windows.Forms.CheckBox checkBoxOverWrite;
		private System.Windows.Forms.CheckBox checkBoxSelectDividePoint;
		private System.Windows.Forms.CheckBox checkBoxValve;
		private System.Windows.Forms.CheckBox checkBoxOverlap;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード
		private System.ComponentModel.Container components;

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FabricateNumberingPanel));
            this.comboBoxWithHeadlineName = new ValueBox();
            this.numericUpDownNumber = new ValueBox();
            this.buttonListUp = new FlatButton();
            this.buttonPlus = new FlatButton();
            this.checkBoxOverWrite = new System.Windows.Forms.CheckBox();
            this.checkBoxSelectDividePoint = new System.Windows.Forms.CheckBox();
            this.checkBoxValve = new System.Windows.Forms.CheckBox();
            this.checkBoxOverlap = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // comboBoxWithHeadlineName
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineName, "comboBoxWithHeadlineName");
            this.comboBoxWithHeadlineName.Name = "comboBoxWithHeadlineName";
            this.comboBoxWithHeadlineName.Style = ValueBoxStyle.Combo;
            this.comboBoxWithHeadlineName.ValueChanged += new System.EventHandler(this.ComboBoxWithHeadlineName_ValueChanged);
            // 
            // numericUpDownNumber
            // 
            resources.ApplyResources(this.numericUpDownNumber, "numericUpDownNumber");
            this.numericUpDownNumber.Name = "numericUpDownNumber";
            this.numericUpDownNumber.Style = ValueBoxStyle.NumericUpDown;
            this.numericUpDownNumber.UpDownMinimum = 1;
            this.numericUpDownNumber.ValueType = ValueType.UnSigned;
            // 
            // buttonListUp
            // 
            resources.ApplyResources(this.buttonListUp, "buttonListUp");
            this.buttonListUp.FlatStyle = false;
            this.buttonListUp.Name = "buttonListUp";
            this.buttonListUp.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonListUp.ButtonClick += new System.EventHandler(this.buttonListUp_Click);
            // 
            // buttonPlus
            // 
            resources.ApplyResources(this.buttonPlus, "buttonPlus");
            this.buttonPlus.FlatStyle = false;
            this.buttonPlus.Name = "buttonPlus";
            this.buttonPlus.ButtonClick += new System.EventHandler(this.buttonPlus_Click);
            // 
            // checkBoxOverWrite
            // 
            resources.ApplyResources(this.checkBoxOverWrite, "checkBoxOverWrite");
            this.checkBoxOverWrite.Name = "checkBoxOverWrite";
            // 
            // checkBoxSelectDividePoint
            // 
            resources.ApplyResources(this.checkBoxSelectDividePoint, "checkBoxSelectDividePoint");
            this.checkBoxSelectDividePoint.Name = "checkBoxSelectDividePoint";
            // 
            // checkBoxValve
            // 
            resources.ApplyResources(this.checkBoxValve, "checkBoxValve");
            this.checkBoxValve.Name = "checkBoxValve";
            // 
            // checkBoxOverlap
            // 
            resources.ApplyResources(this.checkBoxOverlap, "checkBoxOverlap");
            this.checkBoxOverlap.Name = "checkBoxOverlap";
            this.checkBoxOverlap.CheckedChanged += new System.EventHandler(this.checkBoxOverlap_CheckedChanged);
            // 
            // FabricateNumberingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxValve);
            this.Controls.Add(this.checkBoxSelectDividePoint);
            this.Controls.Add(this.checkBoxOverWrite);
            this.Controls.Add(this.buttonPlus);
            this.Controls.Add(this.buttonListUp);
            this.Controls.Add(this.checkBoxOverlap);
            this.Controls.Add(this.numericUpDownNumber);
            this.Controls.Add(this.comboBoxWithHeadlineName);
            this.Name = "FabricateNumberingPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion
	}
}
