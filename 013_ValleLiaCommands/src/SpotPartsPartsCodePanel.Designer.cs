namespace ValleLia.Commands
{
	partial class SpotPartsPartsCodePanel
	{
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true、破棄しない場合は false です。</param>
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

		#region コンポーネント デザイナで生成されたコード

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsPartsCodePanel));
			this.label1 = new ValleLia.Forms.Controls.Label();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.checkBoxIsCreatePartsCode = new System.Windows.Forms.CheckBox();
			this.valueBoxPartsCode = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxPartsSubCode = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "SpotPartsCode";
			// 
			// checkBoxIsCreatePartsCode
			// 
			resources.ApplyResources(this.checkBoxIsCreatePartsCode, "checkBoxIsCreatePartsCode");
			this.checkBoxIsCreatePartsCode.Name = "checkBoxIsCreatePartsCode";
			this.checkBoxIsCreatePartsCode.UseVisualStyleBackColor = true;
			this.checkBoxIsCreatePartsCode.CheckedChanged += new System.EventHandler(this.CheckBoxIsCreatePartsCode_CheckedChanged);
			// 
			// valueBoxPartsCode
			// 
			resources.ApplyResources(this.valueBoxPartsCode, "valueBoxPartsCode");
			this.valueBoxPartsCode.Name = "valueBoxPartsCode";
			this.valueBoxPartsCode.OwnerDropDown = true;
			this.valueBoxPartsCode.ValueChanged += new System.EventHandler(this.ValueBoxPartsCode_ValueChanged);
			// 
			// valueBoxPartsSubCode
			// 
			resources.ApplyResources(this.valueBoxPartsSubCode, "valueBoxPartsSubCode");
			this.valueBoxPartsSubCode.Name = "valueBoxPartsSubCode";
			this.valueBoxPartsSubCode.OwnerDropDown = true;
			// 
			// SpotPartsPartsCodePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.valueBoxPartsSubCode);
			this.Controls.Add(this.valueBoxPartsCode);
			this.Controls.Add(this.checkBoxIsCreatePartsCode);
			this.Controls.Add(this.helpIcon1);
			this.Controls.Add(this.label1);
			this.Name = "SpotPartsPartsCodePanel";
			this.ResumeLayout(false);

		}

		#endregion

		private ValleLia.Forms.Controls.Label label1;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		private System.Windows.Forms.CheckBox checkBoxIsCreatePartsCode;
		private ValleLia.Forms.Controls.ValueBox valueBoxPartsCode;
		private ValleLia.Forms.Controls.ValueBox valueBoxPartsSubCode;
	}
}
