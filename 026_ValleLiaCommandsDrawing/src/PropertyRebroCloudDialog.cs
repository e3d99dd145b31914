/*
 * A modal form that lists files from a cloud service in a grid and lets the user pick or type a
 * CSV file name. It exposes the chosen name and its matching file ID. The constructor fetches the
 * file list once and keeps it in cloudFileList. Selecting a row copies its name into the name box.
 * On OK, closing validates the name, appends .csv when missing and looks up the ID in that same
 * list. A delete button shown only in debug mode removes the named file from the service.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// PropertyRebroCloudDialog の概要の説明です。
    /// </summary>
    public class PropertyRebroCloudDialog : System.Windows.Forms.Form
    {
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button saveButton;
		private ValueBox fileNameValueBox;
		private System.Windows.Forms.Button deleteButton;
		private ValleLia.Forms.Controls.DataGridView fileDataGridView;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private bool isFileSelectMode;
		private string fileID;
		/// <summary>
		/// The list fetched when the form is constructed; both the grid rows and every file ID
		/// lookup come from it, so files added on the service later are not seen.
		/// </summary>
		private List<RebroCloudFile> cloudFileList;
        /// <summary>
        /// レブロクラウド ファイルダイアログ
        /// </summary>
        /// <param name="isFileSelectMode">ファイル選択モード</param>
        public PropertyRebroCloudDialog(bool isFileSelectMode)
        {
            InitializeComponent();
            // The designer leaves the form borderless; here it becomes resizable, and its designed
            // size becomes the smallest allowed size.
            DpiHelper.SetupDefaultFont(this);

            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MinimumSize = this.Size;

            //一覧読み込み
            RebroCloudInfos info = new RebroCloudInfos(EasterEggs.RebroCloudModeJudgeFile);
            int ret;
            ret = 0;
            this.cloudFileList = new List<RebroCloudFile>();
            // ret and the list are passed by ref and filled by the call; the grid is filled only
            // when the call returns true and ret is positive.
            bool err_file = RebroCloudCommand.GetFileList(info, Application.InternetInfos.GetProxy(), ref ret, ref cloudFileList);
            if (err_file == true)
            {
                if (ret > 0)
                {
                    DateTime paseData;
                    foreach (RebroCloudFile data in cloudFileList)
                    {
                        paseData = StringConvert.ToDateTime(data.FileDate);
                        // The first cell holds the file name, which SelectionChanged reads back,
                        // and the second holds the date as year/month/day hour:minute:second in
                        // 24-hour time.
                        int rowId = this.fileDataGridView.Rows.Add(new object[]{data.FileName,paseData.ToString("yyyy/MM/dd HH:mm:ss")});
                        // Rows are deselected as they are added so none starts highlighted; the
                        // name box is also cleared below, which discards any name copied in during
                        // loading.
                        this.fileDataGridView.Rows[rowId].Selected = false;
                    }
                }
            }

            //ファイル選択モード
            this.isFileSelectMode = isFileSelectMode;
            if (isFileSelectMode == true)
            {
                //参照モード
                this.Text = "レブロクラウド ファイルの参照";
            }
            this.fileID = "";
            this.fileNameValueBox.Value = "";
            // The delete button appears only when the application runs in debug mode.
            this.deleteButton.Visible = Application.Debug;
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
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
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1505:AvoidUnmaintainableCode")]
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyRebroCloudDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.fileNameValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.deleteButton = new System.Windows.Forms.Button();
            this.fileDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.fileDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // saveButton
            // 
            resources.ApplyResources(this.saveButton, "saveButton");
            this.saveButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.saveButton.Name = "saveButton";
            this.saveButton.UseVisualStyleBackColor = true;
            // 
            // fileNameValueBox
            // 
            resources.ApplyResources(this.fileNameValueBox, "fileNameValueBox");
            this.fileNameValueBox.Name = "fileNameValueBox";
            // 
            // deleteButton
            // 
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // fileDataGridView
            // 
            resources.ApplyResources(this.fileDataGridView, "fileDataGridView");
            this.fileDataGridView.AllowUserToAddRows = false;
            this.fileDataGridView.AllowUserToDeleteRows = false;
            this.fileDataGridView.AllowUserToResizeRows = false;
            this.fileDataGridView.BackgroundColor = global::System.Drawing.SystemColors.Window;
            this.fileDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.fileDataGridView.MultiSelect = false;
            this.fileDataGridView.Name = "fileDataGridView";
            this.fileDataGridView.ReadOnly = true;
            this.fileDataGridView.RowHeadersVisible = false;
            this.fileDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.fileDataGridView.SelectionChanged += new System.EventHandler(this.FileDataGridView_SelectionChanged);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // PropertyRebroCloudDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.fileDataGridView);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.fileNameValueBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.saveButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertyRebroCloudDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PropertyRebroCloudDialog_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.fileDataGridView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName
        {
            get
            {
                return this.fileNameValueBox.Value;
            }
            set
            {
				this.fileNameValueBox.Value = value;
            }
        }
        /// <summary>
        /// ファイルID
        /// </summary>
        public string FileID
        {
            get
            {
				return this.fileID;
            }
        }

        /// <summary>
        /// フォームクローズイベント
        /// </summary>
        private void PropertyRebroCloudDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Validation runs only for OK; Cancel, including the delete button's Cancel result,
            // closes without these checks.
            if (this.DialogResult == DialogResult.OK)
            {
                if (String.IsNullOrEmpty(this.FileName) == true)
                {
                    //ファイル未入力
                    MessageBox.ShowError("ファイル名が入力されていません。", this.Text);
                    // Cancelling the close keeps the dialog open so the user can enter a name.
                    e.Cancel = true;
                    return;
                }
                // The check is case-sensitive and matches ".csv" anywhere in the name; for example
                // "data" becomes "data.csv" before ConvertFileName is applied.
                if (this.FileName.IndexOf(".csv") == -1)
                {
                    //拡張子がなかったら付ける
                    this.FileName = this.FileName + ".csv";
                    this.FileName = StringConvert.ConvertFileName(this.FileName);
                }
                // The ID is looked up after the name is finalised, so a typed name that matches no
                // listed file leaves FileID empty.
                SetFileID();
            }
        }

        /// <summary>
        /// ファイル一覧イベントハンドラ
        /// </summary>
        private void FileDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (this.fileDataGridView.SelectedRows != null)
            {
                // 一行選択の場合
                if (this.fileDataGridView.SelectedRows.Count >= 1)
                {
                    int index = this.fileDataGridView.SelectedRows[0].Index;
                    // A negative index means the row has no valid position, so the name box is
                    // left as it is.
                    if (index < 0)
                    {
                        // 見つかっていないか生成できないので	
                        return;
                    }
                    // Cell 0 is the file name column, so choosing a row sets the name that later
                    // validation and the ID lookup use.
                    this.FileName = this.fileDataGridView.Rows[index].Cells[0].Value.ToString();
                }
            }
        }
		/// <summary>
		///保存ボタン
		/// </summary>
		private void SaveButton_Click(object sender, System.EventArgs e)
		{

        }

        /// <summary>
        ///削除ボタン
        /// </summary>
        private void DeleteButton_Click(object sender, System.EventArgs e)
		{
			//ファイル名を準備
			if (this.FileName.IndexOf(".csv") == -1)
			{
				//拡張子がなかったら付ける
				this.FileName = this.FileName + ".csv";
			}
			// Unlike the OK path, ConvertFileName is not applied here, so the name and ID are used
			// exactly as typed plus any added ".csv".
			SetFileID();

            RebroCloudInfos info = new RebroCloudInfos(EasterEggs.RebroCloudModeJudgeFile);
            // The button's DialogResult is Cancel, so after this handler the dialog closes as
            // cancelled whether or not the delete succeeded.
            if (RebroCloudCommand.DeleteFile(info, Application.InternetInfos.GetProxy(), this.FileName, this.FileID) == false)
            {
                MessageBox.ShowError("ファイルの削除に失敗しました。", Text);
            }
        }

        /// <summary>
        /// FileIDを設定する
        /// </summary>
        private void SetFileID()
		{
			//ファイルIDを取得する
			this.fileID = "";
			// The match is an exact string comparison on file names; the first matching file's ID
			// is used, and fileID stays empty when nothing matches.
			foreach (RebroCloudFile file in this.cloudFileList)
			{
				if (file.FileName == this.fileNameValueBox.Value)
				{
					this.fileID = file.FileID;
					break;
				}
			}
		}

    }
}
