namespace ValleLia.Commands
{
	partial class SpotPartsPartsCodeControl
	{
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsPartsCodeControl));
			this.textBoxPartsCode = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxPartsSubCode = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.checkBoxIsCreatePartsCode = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// textBoxPartsCode
			// 
			resources.ApplyResources(this.textBoxPartsCode, "textBoxPartsCode");
			this.textBoxPartsCode.Name = "textBoxPartsCode";
			this.textBoxPartsCode.TextChanged += new System.EventHandler(this.TextBoxPartsCode_TextChanged);
			// 
			// textBoxPartsSubCode
			// 
			resources.ApplyResources(this.textBoxPartsSubCode, "textBoxPartsSubCode");
			this.textBoxPartsSubCode.Name = "textBoxPartsSubCode";
			this.textBoxPartsSubCode.TextChanged += new System.EventHandler(this.TextBoxPartsSubCode_TextChanged);
			// 
			// checkBoxIsCreatePartsCode
			// 
			resources.ApplyResources(this.checkBoxIsCreatePartsCode, "checkBoxIsCreatePartsCode");
			this.checkBoxIsCreatePartsCode.Name = "checkBoxIsCreatePartsCode";
			this.checkBoxIsCreatePartsCode.UseVisualStyleBackColor = true;
			this.checkBoxIsCreatePartsCode.CheckedChanged += new System.EventHandler(this.CheckBoxIsCreatePartsCode_CheckedChanged);
			// 
			// SpotPartsPartsCodeControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxIsCreatePartsCode);
			this.Controls.Add(this.textBoxPartsSubCode);
			this.Controls.Add(this.textBoxPartsCode);
			this.Name = "SpotPartsPartsCodeControl";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private Forms.Controls.TextBoxWithHeadline textBoxPartsCode;
		private Forms.Controls.TextBoxWithHeadline textBoxPartsSubCode;
		private System.Windows.Forms.CheckBox checkBoxIsCreatePartsCode;


	}
}
