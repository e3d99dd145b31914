namespace ValleLia.Commands.General
{
	partial class PartsParametricPointCreatePanel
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsParametricPointCreatePanel));
			this.comboBoxTypeX = new System.Windows.Forms.ComboBox();
			this.comboBoxTypeY = new System.Windows.Forms.ComboBox();
			this.comboBoxTypeZ = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// comboBoxTypeX
			// 
            resources.ApplyResources(this.comboBoxTypeX, "comboBoxTypeX");
			this.comboBoxTypeX.FormattingEnabled = true;
			this.comboBoxTypeX.Name = "comboBoxTypeX";
			// 
			// comboBoxTypeY
			// 
            resources.ApplyResources(this.comboBoxTypeY, "comboBoxTypeY");
			this.comboBoxTypeY.FormattingEnabled = true;
			this.comboBoxTypeY.Name = "comboBoxTypeY";
			// 
			// comboBoxTypeZ
			// 
            resources.ApplyResources(this.comboBoxTypeZ, "comboBoxTypeZ");
			this.comboBoxTypeZ.FormattingEnabled = true;
			this.comboBoxTypeZ.Name = "comboBoxTypeZ";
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
			// PartsParametricPointCreatePanel
			// 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxTypeZ);
			this.Controls.Add(this.comboBoxTypeY);
			this.Controls.Add(this.comboBoxTypeX);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "PartsParametricPointCreatePanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.ComboBox comboBoxTypeX;
		private System.Windows.Forms.ComboBox comboBoxTypeY;
		private System.Windows.Forms.ComboBox comboBoxTypeZ;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
	}
}
