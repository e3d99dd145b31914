namespace ValleLia.Commands.General
{

	partial class ImageCreatePageDialog
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageCreatePageDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.totalPageLabel = new System.Windows.Forms.Label();
			this.previewLabel = new System.Windows.Forms.Label();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.pageTextBox = new ValleLia.Forms.Controls.TextBoxWithUnit();
			this.pageSizeTitleLabel = new System.Windows.Forms.Label();
			this.pageSizeLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// totalPageLabel
			// 
			resources.ApplyResources(this.totalPageLabel, "totalPageLabel");
			this.totalPageLabel.Name = "totalPageLabel";
			// 
			// previewLabel
			// 
			resources.ApplyResources(this.previewLabel, "previewLabel");
			this.previewLabel.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.previewLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.previewLabel.Name = "previewLabel";
			this.previewLabel.Paint += new System.Windows.Forms.PaintEventHandler(this.PreviewLabel_Paint);
			// 
			// downButton
			// 
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			this.downButton.ButtonClick += new System.EventHandler(this.DownButton_ButtonClick);
			// 
			// upButton
			// 
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			this.upButton.ButtonClick += new System.EventHandler(this.UpButton_ButtonClick);
			// 
			// pageTextBox
			// 
			resources.ApplyResources(this.pageTextBox, "pageTextBox");
			this.pageTextBox.Name = "pageTextBox";
			this.pageTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			this.pageTextBox.TextChanged += new System.EventHandler(this.PageTextBox_TextChanged);
			// 
			// pageSizeTitleLabel
			// 
			resources.ApplyResources(this.pageSizeTitleLabel, "pageSizeTitleLabel");
			this.pageSizeTitleLabel.Name = "pageSizeTitleLabel";
			// 
			// pageSizeLabel
			// 
			resources.ApplyResources(this.pageSizeLabel, "pageSizeLabel");
			this.pageSizeLabel.Name = "pageSizeLabel";
			// 
			// ImageCreatePageDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.pageSizeLabel);
			this.Controls.Add(this.pageSizeTitleLabel);
			this.Controls.Add(this.pageTextBox);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.previewLabel);
			this.Controls.Add(this.totalPageLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImageCreatePageDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label totalPageLabel;
		private System.Windows.Forms.Label previewLabel;
		private ValleLia.Forms.Controls.FlatButton downButton;
		private ValleLia.Forms.Controls.FlatButton upButton;
		private ValleLia.Forms.Controls.TextBoxWithUnit pageTextBox;
		private System.Windows.Forms.Label pageSizeTitleLabel;
		private System.Windows.Forms.Label pageSizeLabel;
	}
}
