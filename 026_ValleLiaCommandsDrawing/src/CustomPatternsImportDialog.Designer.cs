namespace ValleLia.Commands.Drawing
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using static ValleLia.Application;
	using ValleLia.Forms.Controls;
	using ValleLia.Math;
	using ValleLia.Tools;
	using CheckBox = System.Windows.Forms.CheckBox;
	using Label = System.Windows.Forms.Label;
	using SystemColors = System.Drawing.SystemColors;

	/// <summary>
	/// 拡張線種インポートダイアログ
	/// </summary>
    public class CustomPatternsImportDialog : Form
    {
		#region "Private Variables"

		private CheckBox   checkBoxOverWrite;
		private Button     cancelButton;
		private Button     okButton;
		private ValleLia.Forms.Controls.DataGridView patternGridView;
		private ComboBoxWithHeadline imageScale;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
		private Label label1;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn patternColumn;
		private DataGridViewTextBoxColumn imageColumn;
        private Container components;

		#endregion

		#region "Initialize & Terminate"

        // コンストラクタ
        public CustomPatternsImportDialog()
        {
            // この呼び出しは、Windows フォーム デザイナーで必要です。
            InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			// 編集値コンボボックス
			ValueList list = ValleLia.Application.ValueLists["PatternImageScale"];
			if (list != null)
			{
				imageScale.Items.AddRange(list.GetValueArray());
				imageScale.ValueDouble = 100;
			}

			// 選択状態
			patternGridView.DefaultCellStyle.SelectionBackColor = SystemColors.Window;
			patternGridView.DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;
        } 

		// 終了時すべてのリソースを使用しています。
		protected override void Dispose(bool disposing)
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

		#endregion

		#region " Windows フォーム デザイナで生成されたコード "

        // デザイナサポートに必要なメソッド - コード エディタで
        // この上に置かれたすべてのコードを変更しないでください。
        private void InitializeComponent()
        {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomPatternsImportDialog));
			this.checkBoxOverWrite = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.imageScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.patternGridView = new ValleLia.Forms.Controls.DataGridView();
			this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.patternColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.imageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.patternGridView)).BeginInit();
			this.SuspendLayout();
			//
			// checkBoxOverWrite
			// 
			resources.ApplyResources(this.checkBoxOverWrite, "checkBoxOverWrite");
			this.checkBoxOverWrite.Name = "checkBoxOverWrite";
			this.checkBoxOverWrite.UseVisualStyleBackColor = true;
			//
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			//
			// imageScale
			// 
			resources.ApplyResources(this.imageScale, "imageScale");
			this.imageScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.imageScale.Name = "imageScale";
			this.imageScale.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.imageScale.SelectedIndexChanged += new System.EventHandler(this.ImageScale_SelectedIndexChanged);
			//
			// patternGridView
			// 
			resources.ApplyResources(this.patternGridView, "patternGridView");
			this.patternGridView.AllowUserToAddRows = false;
			this.patternGridView.AllowUserToResizeRows = false;
			this.patternGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.patternGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.patternGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.patternGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.nameColumn,
			this.patternColumn,
			this.imageColumn});
			this.patternGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
			this.patternGridView.MultiSelect = false;
			this.patternGridView.Name = "patternGridView";
			this.patternGridView.NotSelectColumns = null;
			this.patternGridView.RowHeadersVisible = false;
			this.patternGridView.RowsDownButton = null;
			this.patternGridView.RowsUpButton = null;
			this.patternGridView.RowTemplate.Height = 21;
			this.patternGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.patternGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.PatternGridView_CellPainting);
			//
			// nameColumn
			// 
			this.nameColumn.FillWeight = 50.76142F;
			resources.ApplyResources(this.nameColumn, "nameColumn");
			this.nameColumn.Name = "nameColumn";
			this.nameColumn.ReadOnly = true;
			this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			//
			// patternColumn
			// 
			this.patternColumn.FillWeight = 149.2386F;
			resources.ApplyResources(this.patternColumn, "patternColumn");
			this.patternColumn.Name = "patternColumn";
			this.patternColumn.ReadOnly = true;
			this.patternColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			//
			// imageColumn
			// 
			this.imageColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.imageColumn, "imageColumn");
			this.imageColumn.Name = "imageColumn";
			this.imageColumn.ReadOnly = true;
			this.imageColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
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
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.FillWeight = 50.76142F;
			resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.ReadOnly = true;
			this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			//
			// dataGridViewTextBoxColumn2
			// 
			this.dataGridViewTextBoxColumn2.FillWeight = 149.2386F;
			resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			this.dataGridViewTextBoxColumn2.ReadOnly = true;
			this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			//
			// dataGridViewTextBoxColumn3
			// 
			this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
			this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
			this.dataGridViewTextBoxColumn3.ReadOnly = true;
			this.dataGridViewTextBoxColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			//
			// CustomPatternsImportDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.imageScale);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.checkBoxOverWrite);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.patternGridView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomPatternsImportDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CustomPatternsImportDialog_FormClosed);
			this.Shown += new System.EventHandler(this.CustomPatternsImportDialog_Shown);
			((System.ComponentModel.ISupportInitialize)(this.patternGridView)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }
		#endregion

		/// <summary>
		/// 置き換えモード
		/// </summary>
		public bool OverWrite
		{
			get
			{
				bool returnValue = this.checkBoxOverWrite.Checked;
				GC.KeepAlive(this);
				return returnValue;
			}

			set
			{
				this.checkBoxOverWrite.Checked = value;
				GC.KeepAlive(this);
			}
		}


		/// <summary>
		/// ダイアログの状態を復元する
		/// </summary>
		public void RestoreDialogState()
		{
			string key = "Cmd.Drawing.CustomPatternsImportDialog.DialogSize";
			Parameters.GetWindowSize(key, this);
		}

		/// <summary>
		/// ダイアログの状態を保存する
		/// </summary>
		public void SaveDialogState()
		{
			string key = "Cmd.Drawing.CustomPatternsImportDialog.DialogSize";
			Parameters.SetWindowSize(key, this);
		}

		/// <summary>
		/// 拡張線種クラス
		/// </summary>
		/// <param name="customPatterns"></param>
		public void SetCustomPatterns(ValleLia.Tools.CustomPatterns customPatterns)
		{
			this.customPatterns = customPatterns;
			this.UpdateList();
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);

			if (DialogResult == DialogResult.OK && customPatterns.Count <= 0)
            {
				ValleLia.Application.MessageBox.ShowError("読み込む拡張線種がありません。", Text);
				e.Cancel = true;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 一覧更新
		/// </summary>
		private void UpdateList()
		{
			patternGridView.Rows.Clear();

			foreach (ValleLia.Tools.CustomPatterns.Item item in customPatterns.Values)
			{
				int index = patternGridView.Rows.Add();
				short id = item.ID;
				patternGridView.Rows[index].Tag = id;

				string name = item.Name;
				patternGridView.Rows[index].Cells[0].Value = name;

				float[] pattern = item.Pattern;
				patternGridView.Rows[index].Cells[1].Value = StringConvert.ToString(pattern);

				float[] image = (float[])item.Pattern;
				patternGridView.Rows[index].Cells[2].Value = image;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 設定読み込み
		/// </summary>
		private void Load()
		{
			string key = "CustomPatternsImportDialog.OverWrite";
			this.OverWrite = Settings.GetBoolean(key, true);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 設定保存
		/// </summary>
		private void Save()
		{
			string key = "CustomPatternsImportDialog.OverWrite";
			Settings.set_Boolean(key, this.OverWrite);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ダイアログ表示
		/// </summary>
		private void CustomPatternsImportDialog_Shown(object sender, EventArgs e)
		{
			this.Load();
		}

		/// <summary>
		/// ダイアログ終了
		/// </summary>
		private void CustomPatternsImportDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			this.Save();
		}

		/// <summary>
		/// パターン線分表示
		/// </summary>
		private void PatternGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.ColumnIndex == 2 && e.RowIndex >= 0)
			{
				e.PaintBackground(e.CellBounds, (e.State & DataGridViewElementStates.Selected) != 0);

				const double micrometer = 25.4f;
				double dpi = e.Graphics.DpiX / micrometer;

				float scale = (float)((float)(imageScale.ValueDouble / 100) * dpi);

				Color color = new Color();
				if ((e.State & DataGridViewElementStates.Selected) != 0)
				{
					color = e.CellStyle.SelectionForeColor;
				}
				else
				{
					color = e.CellStyle.ForeColor;
				}
				Pen pen = new Pen(color);

				float[] source = (float[])e.Value;
				if (source != null && source.Length > 0)
				{
					float[] pattenece = (float[])source.Clone();
					int length = pattenece.Length;
					for (int ii = 0; ii < length; ii++)
					{
						int value = (int)((double)source[ii] * scale + 0.5);
						pattenece[ii] = value > 0 ? value : 1;
					}
					pen.DashPattern = pattenece;
				}
				int y = e.CellBounds.Y + e.CellBounds.Height / 2;
				int x = e.CellBounds.Y + e.CellBounds.Height / 2;
				e.Graphics.DrawLine(pen, e.CellBounds.X, y, e.CellBounds.Right, x);
				pen.Dispose();

				e.Handled = true;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 拡大縮小率イベント
		/// </summary>
		private void ImageScale_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.patternGridView.Invalidate();
			GC.KeepAlive(this);
		}

		#region " Private Variables "

		/// <summary>
		/// 拡張線種
		/// </summary>
		private ValleLia.Tools.CustomPatterns customPatterns;

		#endregion
	}
}
