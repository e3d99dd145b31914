namespace ValleLia.Commands.General
{
	partial class PartsSearchCreatePanel
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSearchCreatePanel));
			this.checkBoxAuto = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxAuto
			// 
            resources.ApplyResources(this.checkBoxAuto, "checkBoxAuto");
			this.checkBoxAuto.Checked = true;
			this.checkBoxAuto.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxAuto.Name = "checkBoxAuto";
			this.checkBoxAuto.UseVisualStyleBackColor = true;
			this.checkBoxAuto.CheckedChanged += new System.EventHandler(this.checkBoxAuto_CheckedChanged);
			// 
			// PartsSearchCreatePanel
			// 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxAuto);
			this.Name = "PartsSearchCreatePanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.CheckBox checkBoxAuto;

	}
}
