using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
namespace ValleLia.Forms
{

    /// <summary>
    /// コマンド検索ダイアログ
    /// </summary>
    public partial class CommandSearchDialog
	{
        /// <summary>
        /// OKボタン
        /// </summary>
        private System.Windows.Forms.Button buttonOK;

        /// <summary>
        /// キャンセルボタン
        /// </summary>
		private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// キーワード入力
        /// </summary>
		private ValleLia.Forms.Controls.ValueBox valueBoxKeyword;

        /// <summary>
        /// ラベル
        /// </summary>
		private System.Windows.Forms.Label label1;

        /// <summary>
        /// スタートボタン
        /// </summary>
		private ValleLia.Forms.Controls.FlatButton buttonStart;

        /// <summary>
        /// データグリッドビュー
        /// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridView;

        /// <summary>
        /// バインドソース
        /// </summary>
		private System.Windows.Forms.BindingSource bindingSource;

        /// <summary>
        /// コマンド列
        /// </summary>
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCommand;

        /// <summary>
        /// カテゴリ列
        /// </summary>
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCategory;

        /// <summary>
        /// 情報列
        /// </summary>
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnInfo;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// データテーブル
        /// </summary>
		private System.Data.DataTable dataTable;

        /// <summary>
        /// 選択されたコマンド情報
        /// </summary>
		private ValleLia.Tools.CommandInfo selectInfo;

		/// <summary>
		///  コンストラクター
		/// </summary>
		protected CommandSearchDialog()
		{
			var finalizationInLineSucceeded = false;

			try
			{
				InitializeComponent();

				FormBorderStyle = FormBorderStyle.Sizable;

				MinimumSize = new System.Drawing.Size(DpiHelper.ToDevice(200), DpiHelper.ToDevice(240));

				DpiHelper.SetupDefaultFont(this);

				var dt = new System.Data.DataTable();

				dataTable = dt;
				bindingSource.DataSource = dt;

				GC.KeepAlive(this);

				finalizationInLineSucceeded = true;
			}
			finally
			{
				if (!finalizationInLineSucceeded)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		///  ディスポーズ
		/// </summary>
		private void dv()
		{
			var discard = components;
			if (discard != null)
			{
				discard.Dispose();
			}
			GC.KeepAlive(this);
		}

		#region Windows フォーム デザイナーで生成されたコード

		/// <summary>
		/// デザイナー サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディターで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandSearchDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.valueBoxKeyword = new ValleLia.Forms.Controls.ValueBox();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonStart = new ValleLia.Forms.Controls.FlatButton();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.ColumnCommand = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnCategory = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnInfo = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// valueBoxKeyword
			// 
			resources.ApplyResources(this.valueBoxKeyword, "valueBoxKeyword");
			this.valueBoxKeyword.BoxOnly = true;
			this.valueBoxKeyword.Name = "valueBoxKeyword";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// buttonStart
			// 
			resources.ApplyResources(this.buttonStart, "buttonStart");
			this.buttonStart.FlatStyle = false;
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonStart.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonStart.ButtonClick += new System.EventHandler(this.ButtonStart_ButtonClick);
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnCommand,
            this.ColumnCategory,
            this.ColumnInfo});
			this.dataGridView.DataSource = this.bindingSource;
			this.dataGridView.DisplayDisabled = false;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
			// 
			// ColumnCommand
			// 
			this.ColumnCommand.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnCommand.DataPropertyName = "Name";
			resources.ApplyResources(this.ColumnCommand, "ColumnCommand");
			this.ColumnCommand.Name = "ColumnCommand";
			this.ColumnCommand.ReadOnly = true;
			// 
			// ColumnCategory
			// 
			this.ColumnCategory.DataPropertyName = "Category";
			resources.ApplyResources(this.ColumnCategory, "ColumnCategory");
			this.ColumnCategory.Name = "ColumnCategory";
			this.ColumnCategory.ReadOnly = true;
			// 
			// ColumnInfo
			// 
			this.ColumnInfo.DataPropertyName = "CommandInfo";
			resources.ApplyResources(this.ColumnInfo, "ColumnInfo");
			this.ColumnInfo.Name = "ColumnInfo";
			this.ColumnInfo.ReadOnly = true;
			// 
			// CommandSearchDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.buttonStart);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.valueBoxKeyword);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CommandSearchDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
