/*
 * Prompts for a file name and a comment. The caller sets the public FileName and Comment fields,
 * Load copies them into the text boxes, and only an OK click copies the edited text back. OK is
 * disabled while the file-name text is empty or whitespace, and Cancel leaves both fields as the
 * caller set them.
 */
using System;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
	/// AggregateFileNameDlg の概要の説明です。
	/// </summary>
	public class AggregateFileNameDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.TextBox textBoxFilename;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxComment;
		private System.Windows.Forms.Label label2;
	    // ファイル名
        public string FileName;
        // コメント
        public string Comment;

        /// <summary>
        /// ダイアログボックスの作成。
        /// </summary>
		public AggregateFileNameDlg()
		{
			InitializeComponent();

            ValleLia.Application.DpiHelper.SetupDefaultFont(this);          
           }



        private System.ComponentModel.Container components = null;

		/// <summary>
		/// 使用されているタ リソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AggregateFileNameDlg));
            buttonOK = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            textBoxFilename = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            textBoxComment = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Name = "buttonOK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // textBoxFilename
            // 
            resources.ApplyResources(textBoxFilename, "textBoxFilename");
            textBoxFilename.Name = "textBoxFilename";
            textBoxFilename.TextChanged += new System.EventHandler(this.textBoxFilename_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // textBoxComment
            // 
            resources.ApplyResources(textBoxComment, "textBoxComment");
            textBoxComment.Name = "textBoxComment";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // AggregateFileNameDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = buttonCancel;
            this.Controls.Add(textBoxComment);
            this.Controls.Add(label2);
            this.Controls.Add(label1);
            this.Controls.Add(textBoxFilename);
            this.Controls.Add(buttonCancel);
            this.Controls.Add(buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AggregateFileNameDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.AggregateFileNameDlg_Load);
            ResumeLayout(false);
            PerformLayout();

		}
		#endregion
        public void AggregateFileNameDlg_Load(object sender, EventArgs e)
        {
            textBoxFilename.Text = FileName;
            // Selecting the whole name lets typing replace it in one step.
            textBoxFilename.SelectAll();

            textBoxComment.Text = Comment;

        }

        public void buttonOK_Click(object sender, EventArgs e)
        {
            // The name is stored untrimmed, so leading or trailing spaces reach the caller.
            FileName = textBoxFilename.Text;
            Comment = textBoxComment.Text;

        }

        public void textBoxFilename_TextChanged(object sender, EventArgs e)
        {

            // A whitespace-only name such as "  " also disables OK.
            buttonOK.Enabled = textBoxFilename.Text.Trim() != "";

        }
    }
}
