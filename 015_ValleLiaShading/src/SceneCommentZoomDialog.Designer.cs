namespace ValleLia.Shading
{
	partial class SceneCommentZoomDialog
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SceneCommentZoomDialog ) );
			this.buttonClose = new System.Windows.Forms.Button();
			this.pictureBoxThumbnail = new System.Windows.Forms.PictureBox();
			( (System.ComponentModel.ISupportInitialize)( this.pictureBoxThumbnail ) ).BeginInit();
			this.SuspendLayout();
			// 
			// buttonClose
			// 
			resources.ApplyResources( this.buttonClose, "buttonClose" );
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.UseVisualStyleBackColor = true;
			// 
			// pictureBoxThumbnail
			// 
			resources.ApplyResources( this.pictureBoxThumbnail, "pictureBoxThumbnail" );
			this.pictureBoxThumbnail.Name = "pictureBoxThumbnail";
			this.pictureBoxThumbnail.TabStop = false;
			// 
			// SceneCommentZoomDialog
			// 
			this.AcceptButton = this.buttonClose;
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonClose;
			this.Controls.Add( this.pictureBoxThumbnail );
			this.Controls.Add( this.buttonClose );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SceneCommentZoomDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			( (System.ComponentModel.ISupportInitialize)( this.pictureBoxThumbnail ) ).EndInit();
			this.ResumeLayout( false );

		}

		#endregion

		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.PictureBox pictureBoxThumbnail;

	}
}
