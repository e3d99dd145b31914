/*
 * Shows a modal WinForms list of line patterns: first the enabled entries of Patterns in sorted
 * order, then every entry of CustomPatterns, with each row's Tag holding its short ID. The caller
 * must assign Patterns and CustomPatterns before showing the form, because OnShown builds the grid
 * from them. Adding, editing and deleting work directly on the CustomPatterns instance and patch
 * single rows, while file import and master import merge entries by name and rebuild the whole
 * grid. The third column holds the raw float array and is drawn by the CellPainting handler as a
 * dashed line scaled by the imageScale percentage. The selection handler keeps selectingId up to
 * date, and the master export uses it as the preselected ID.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;

using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Rectangle = System.Drawing.Rectangle;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 一覧表ウィンドウ
	/// </summary>
	public class CustomPatternsDialog : System.Windows.Forms.Form
	{
        /// <summary>
        /// Built-in pattern set. It is read by SetGridView and AddButton_Click and handed to
        /// CustomPatternDialog, but this form never modifies it.
        /// </summary>
        public ValleLia.Tools.Patterns Patterns;
        /// <summary>
        /// The editable set. Every add, edit, delete and import in this form changes this very
        /// instance, so the caller sees the changes through its own reference.
        /// </summary>
        public ValleLia.Tools.CustomPatterns CustomPatterns;
        private ValleLia.Forms.Controls.DataGridView patternGridView;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.Button delButton;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline imageScale;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private FlatButton flatButtonImport;
        private ContextMenuStrip contextMenuStripSetting;
        private ToolStripMenuItem ToolStripMenuItemLoad;
        private ToolStripMenuItem ToolStripMenuItemSave;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem ToolStripMenuItemLoadMaster;
        private ToolStripMenuItem ToolStripMenuItemSaveMaster;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn patternColumn;
        private DataGridViewTextBoxColumn imageColumn;
        private System.ComponentModel.IContainer components;

	    /// <summary>
        /// コンストラクタ
        /// </summary>
        public CustomPatternsDialog()
		{
            // Stays false if InitializeComponent or the value-list setup throws, so the finally
            // block disposes the half-built form while the exception still propagates.
            bool initialized = false;
            try {
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                //上部にImageScaleコンボボックスの値を設定する
                ValleLia.Tools.ValueList valueList =
                    ValleLia.Application.ValueLists["PatternImageScale"];
                // Without a "PatternImageScale" value list, the combo stays empty and its initial
                // value of 100 is never set.
                if (valueList != null) {
                    imageScale.Items.AddRange(
                        valueList.GetValueArray());
                     // 100 means 100 percent, so in CellPainting one pattern unit becomes exactly
                     // one millimetre's worth of pixels.
                     imageScale.ValueDouble = 100;

                }
                // -1 means that no row is selected. PatternGridView_SelectionChanged uses the same
                // convention.
                selectingId = -1;
                initialized = true;
            }
            finally {
                if (!initialized)
                    this.Dispose();
            }
		}
		/// <summary>
		/// クリーンアップ処理
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components owns contextMenuStripSetting, which was created with this container, so
			// disposing it also disposes the menu.
			if (disposing) {
                if (components != null)
                    components.Dispose();
            }
			base.Dispose( disposing );
		}
		#region Windows フォーム デザイナ生成およびアクセサ
        /// <summary>
        /// デザイナ サポートに必要なコンストラクタ初期化メソッドです。
        /// このメソッドの内容を編集用エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomPatternsDialog));
            this.patternGridView = new ValleLia.Forms.Controls.DataGridView();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.patternColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.imageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.addButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.delButton = new System.Windows.Forms.Button();
            this.imageScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.flatButtonImport = new ValleLia.Forms.Controls.FlatButton();
            this.contextMenuStripSetting = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItemLoad = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemSave = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripMenuItemLoadMaster = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemSaveMaster = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.patternGridView)).BeginInit();
            this.contextMenuStripSetting.SuspendLayout();
            this.SuspendLayout();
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
            this.patternGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.NONE;
            this.patternGridView.MultiSelect = false;
            this.patternGridView.Name = "patternGridView";
            this.patternGridView.NotSelectColumns = null;
            this.patternGridView.RowHeadersVisible = false;
            this.patternGridView.RowsDownButton = null;
            this.patternGridView.RowsUpButton = null;
            this.patternGridView.RowTemplate.Height = 21;
            this.patternGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.patternGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.PatternGridView_CellDoubleClick);
            this.patternGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.PatternGridView_CellPainting);
            this.patternGridView.SelectionChanged += new System.EventHandler(this.PatternGridView_SelectionChanged);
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
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // delButton
            // 
            resources.ApplyResources(this.delButton, "delButton");
            this.delButton.Name = "delButton";
            this.delButton.UseVisualStyleBackColor = true;
            this.delButton.Click += new System.EventHandler(this.DelButton_Click);
            // 
            // imageScale
            // 
            resources.ApplyResources(this.imageScale, "imageScale");
            this.imageScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.imageScale.Name = "imageScale";
            this.imageScale.ValueType = ValleLia.Forms.Controls.ValueType.NumberD;
            this.imageScale.SelectedIndexChanged += new System.EventHandler(this.ImageScale_SelectedIndexChanged);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // flatButtonImport
            // 
            resources.ApplyResources(this.flatButtonImport, "flatButtonImport");
            this.flatButtonImport.DropDownButton = true;
            this.flatButtonImport.FlatStyle = false;
            this.flatButtonImport.Name = "flatButtonImport";
            this.flatButtonImport.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.flatButtonImport.Click += new System.EventHandler(this.flatButtonImport_Click);
            // 
            // contextMenuStripSetting
            // 
            resources.ApplyResources(this.contextMenuStripSetting, "contextMenuStripSetting");
            this.contextMenuStripSetting.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemLoad,
            this.ToolStripMenuItemSave,
            this.toolStripSeparator2,
            this.ToolStripMenuItemLoadMaster,
            this.ToolStripMenuItemSaveMaster});
            this.contextMenuStripSetting.Name = "contextMenuStripSetting";
            // 
            // ToolStripMenuItemLoad
            // 
            resources.ApplyResources(this.ToolStripMenuItemLoad, "ToolStripMenuItemLoad");
            this.ToolStripMenuItemLoad.Name = "ToolStripMenuItemLoad";
            this.ToolStripMenuItemLoad.Click += new System.EventHandler(this.ToolStripMenuItemLoad_Click);
            // 
            // ToolStripMenuItemSave
            // 
            resources.ApplyResources(this.ToolStripMenuItemSave, "ToolStripMenuItemSave");
            this.ToolStripMenuItemSave.Name = "ToolStripMenuItemSave";
            this.ToolStripMenuItemSave.Click += new System.EventHandler(this.ToolStripMenuItemSave_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // ToolStripMenuItemLoadMaster
            // 
            resources.ApplyResources(this.ToolStripMenuItemLoadMaster, "ToolStripMenuItemLoadMaster");
            this.ToolStripMenuItemLoadMaster.Name = "ToolStripMenuItemLoadMaster";
            this.ToolStripMenuItemLoadMaster.Click += new System.EventHandler(this.ToolStripMenuItemLoadMaster_Click);
            // 
            // ToolStripMenuItemSaveMaster
            // 
            resources.ApplyResources(this.ToolStripMenuItemSaveMaster, "ToolStripMenuItemSaveMaster");
            this.ToolStripMenuItemSaveMaster.Name = "ToolStripMenuItemSaveMaster";
            this.ToolStripMenuItemSaveMaster.Click += new System.EventHandler(this.ToolStripMenuItemSaveMaster_Click);
            // 
            // CustomPatternsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.flatButtonImport);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.imageScale);
            this.Controls.Add(this.delButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.patternGridView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomPatternsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.patternGridView)).EndInit();
            this.contextMenuStripSetting.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
        /// <summary>
        /// ダイアログの情報の取得
        /// </summary>
		public void RestoreDialogState()
		{
            // Uses the same key as SaveDialogState, so the window size saved there is restored
            // here.
            string id = "Cmd.Drawing.CustomPatternsDialog.DialogSize";
            ValleLia.Application.Parameters.GetWindowSize(id, this);
		}

		/// <summary>
		/// ダイアログの情報の保存
		/// </summary>
		public void SaveDialogState()
		{
            string id = "Cmd.Drawing.CustomPatternsDialog.DialogSize";
            ValleLia.Application.Parameters.SetWindowSize(id, this);
		}
        /// <summary>
        /// データのグリッド表示
        /// </summary>
        public void SetGridView()
        {
            // Rebuilds the grid from scratch. Every row Tag must be a short, because the click,
            // edit and delete handlers cast Tag straight back to short.
            patternGridView.Rows.Clear();
            int r;

            //不定実線の表示
            foreach (short patternIndex
                in this.Patterns.GetSortedNumbers())
            {
                // Numbers that the built-in set reports as disabled get no row.
                if (!this.Patterns.IsEnableIndex(patternIndex))
                    continue;
                r = patternGridView.Rows.Add();
                patternGridView.Rows[r].Tag = patternIndex;
                string name = this.Patterns[patternIndex].Name;
                patternGridView.Rows[r].Cells[0].Value = name;
                float[] value1 = this.Patterns[patternIndex].Pattern;
                // Column 1 shows the pattern as text. Column 2 stores the float array itself,
                // which PatternGridView_CellPainting draws as a line.
                patternGridView.Rows[r].Cells[1].Value = StringConvert.ToString(value1);
                float[] value2 = this.Patterns[patternIndex].Pattern;
                patternGridView.Rows[r].Cells[2].Value = value2;

                // Only built-in rows get the AliceBlue background, which sets them apart from
                // custom rows that keep the default style.
                Color color = Color.AliceBlue;
                patternGridView.Rows[r].Cells[0].Style.BackColor = color;
                color = Color.AliceBlue;
                patternGridView.Rows[r].Cells[1].Style.BackColor = color;
                color = Color.AliceBlue;
                patternGridView.Rows[r].Cells[2].Style.BackColor = color;
            }
            
            //任意実線の表示
            foreach (ValleLia.Tools.CustomPatterns.Item item
                in this.CustomPatterns.Values) {
                // Custom rows are appended after all built-in rows and use their CustomPatterns ID
                // as the Tag.
                r = patternGridView.Rows.Add();
                short index = item.ID;
                patternGridView.Rows[r].Tag = index;
                string name = item.Name;
                patternGridView.Rows[r].Cells[0].Value = name;
                float[] value1 = item.Pattern;
                patternGridView.Rows[r].Cells[1].Value = StringConvert.ToString(value1);
                float[] value2 = item.Pattern;
                patternGridView.Rows[r].Cells[2].Value = value2;
            }
            
            //編集削除ボタンを非活性にする
            editButton.Enabled = false;
            delButton.Enabled = false;

        }

		/// <summary>
		/// ウィンドウが表示された時の処理
		/// </summary>
		/// <param name="e">イベントハンドラ</param>
		protected override void OnShown(EventArgs e)
		{
            // The grid is filled only when the form is first shown, not in the constructor.
            SetGridView();
		}
        /// <summary>
        /// 新規ボタンが押下された時の処理
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void AddButton_Click(object sender, EventArgs e)
        {
            float[] value = null;
            //新規追加する線種名を決める
            string patternName = "NewPattern";
            // Finds a name unused in both sets, treating a Find result above 0 as taken. If
            // "NewPattern" and "NewPattern(2)" both exist, the loop produces "NewPattern(3)";
            // "(1)" is never used because the counter is incremented before the first format.
            int suffixNo = 1;
            while (Patterns.Find(patternName) > 0
                || CustomPatterns.Find(patternName) > 0) {
                suffixNo++;
                patternName = string.Format(
                    "NewPattern({0})", suffixNo);
            }
            
            //選択行が存在する場合は値を取り出し、ダイアログの初期値に設定する
            if (patternGridView.SelectedRows.Count > 0) {
                // Starts the new pattern from the selected row's values. Built-in IDs are checked
                // first, then custom IDs; with no selection the dialog keeps its own default
                // pattern.
                int selectedrowno = patternGridView.SelectedRows[0].Index;
                if (selectedrowno >= 0) {
                    short patternNumber =
                        (short)patternGridView.Rows[selectedrowno].Tag;
                    if (Patterns.IsEnableIndex(patternNumber)) {
                        value = Patterns[patternNumber].Pattern;
                    }
                    else if (CustomPatterns.Contains(patternNumber)) {
                        value = CustomPatterns[patternNumber].Pattern;
                    }
                }
            }

            //入力ダイアログを開いて、入力する
            CustomPatternDialog dialog = new CustomPatternDialog();
            dialog.Patterns = this.Patterns;
            dialog.CustomPatterns = this.CustomPatterns;
            dialog.CurrentID = 0;   //新規登録時は、自分のIDを持っていない
            dialog.PatternName = patternName;
            if (value != null)
                dialog.Pattern = value;
            // On OK the new ID comes from CustomPatterns.Add and one row is appended at the
            // bottom, without a rebuild.
            if (ModalDialog.Show(dialog, this) == DialogResult.OK) {
                //作成したID、パターン名、パターンの値を取り出す。
                short id = CustomPatterns.Add(dialog.PatternName,
                    dialog.Pattern);
                ValleLia.Tools.CustomPatterns.Item item = CustomPatterns[id];

                //一覧表示を作成する
                int r = patternGridView.Rows.Add();
                short index = item.ID;
                patternGridView.Rows[r].Tag = index;
                string name = item.Name;
                patternGridView.Rows[r].Cells[0].Value = name;
                float[] value1 = item.Pattern;
                patternGridView.Rows[r].Cells[1].Value
                    = StringConvert.ToString(value1);
                float[] value2 = item.Pattern;
                patternGridView.Rows[r].Cells[2].Value = value2;
                // Selecting the new row lets SelectionChanged update selectingId and the edit and
                // delete buttons for it.
                patternGridView.Rows[r].Cells[0].Selected = true;
            }
        }
        
        /// <summary>
        /// Edits the selected custom pattern. It also runs on a double-click; with no selected row
        /// it returns silently.
        /// </summary>
        void EditButton_Click(object sender, EventArgs e) {
            int i;
            //選択行の取得
            if (patternGridView.SelectedRows.Count > 0) {
                i = patternGridView.SelectedRows[0].Index;
                if (i < 0)
                    return;
            }

            else
                return;
            short index = (short)patternGridView.Rows[i].Tag;
            ValleLia.Tools.CustomPatterns.Item item = null;
            //選択行が編集可能でないと、処理しない
            item = CustomPatterns[index];
            if (item == null)
                return;
            
            CustomPatternDialog dialog = new CustomPatternDialog();
            dialog.Patterns = this.Patterns;
            dialog.CustomPatterns = this.CustomPatterns;
            dialog.CurrentID = index;
            dialog.PatternName = item.Name;
            dialog.Pattern = item.Pattern;

            // On OK the existing item is changed in place and only row i is refreshed. Its ID and
            // row position stay the same.
            if (ModalDialog.Show(dialog, this) == DialogResult.OK) {
                //編集された値を取り込む
                item.Name = dialog.PatternName;
                item.Pattern = dialog.Pattern;

                //編集された値を表示に反映させる
                string name = item.Name;
                patternGridView.Rows[i].Cells[0].Value = name;
                float[] value1 = item.Pattern;
                patternGridView.Rows[i].Cells[1].Value
                    = StringConvert.ToString(value1);
                float[] value2 = item.Pattern;
                patternGridView.Rows[i].Cells[2].Value = value2;
            }
        }

        //削除ボタンが押下された時の処理
        void DelButton_Click(object sender, EventArgs e)
        {
            int i;
            //選択行の取得
            if (patternGridView.SelectedRows.Count > 0)
            {
                i = patternGridView.SelectedRows[0].Index;
                if (i < 0)
                    return;
            }
            else
                return;
            // Removes the entry from CustomPatterns by the row's Tag and then deletes the row
            // itself. The button is enabled only when SelectionChanged found that ID in
            // CustomPatterns.
            short index = (short)patternGridView.Rows[i].Tag;
            this.CustomPatterns.Remove(index);
            patternGridView.Rows.RemoveAt(i);
        }
        //コンボボックスの表示を更新させる
        void ImageScale_SelectedIndexChanged(object sender, EventArgs e) {
            // The scale only affects painting, so redrawing the grid is enough for column 2 to use
            // the new magnification.
            patternGridView.Invalidate();
        }


        /// <summary>
        /// ID of the selected row, or -1 when there is none. It is set for built-in rows as well as
        /// custom rows and is read by ToolStripMenuItemSaveMaster_Click.
        /// </summary>
        short selectingId = -1;
        //行がクリックされたときの処理
        void PatternGridView_SelectionChanged(object sender, EventArgs e) {
            // These early exits reset selectingId to -1 but leave the edit and delete buttons as
            // they were.
            if (patternGridView.SelectedRows.Count <= 0) {
                selectingId = -1;
                return;
            }

            int selectedrowno = patternGridView.SelectedRows[0].Index;
            if (selectedrowno < 0) {
                selectingId = -1;
                return;
            }

            object tag = patternGridView.Rows[selectedrowno].Tag;
            if (tag == null) {
                selectingId = -1;
                return;
            }

            short index = (short)tag;
            // Edit and delete are enabled only for IDs present in CustomPatterns, which keeps
            // built-in patterns read-only.
            if (CustomPatterns.Contains(index)) {
                editButton.Enabled = true;
                delButton.Enabled = true;
            }
            else {
                editButton.Enabled = false;
                delButton.Enabled = false;
            }

            selectingId = index;
        }
        void PatternGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e) {
            // Only data cells of the pattern column are custom-drawn; header cells have RowIndex
            // -1.
            if (e.ColumnIndex != 2 || e.RowIndex < 0) {
                return;
            }

            int lineWidth, num;
            float[] clonedPattern, oldPattern;

            //行の背景
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            Rectangle cellBounds = e.CellBounds;
            e.PaintBackground(cellBounds, selected);

            //変則実線の描画
            float dpiX = e.Graphics.DpiX; // 1インチ当たりのピクセル数
            // Pixels per millimetre: at 96 dpi this is 96 / 25.4 ≈ 3.78. Multiplied by scale/100,
            // a scale of 200 gives ptnMag ≈ 7.56 pixels per pattern unit.
            double width = dpiX / (double)25.4f; // 1mm当たりのピクセル数
            float ptnMag = (float)((float)(imageScale.ValueDouble / 100.0)
                * width);

            //選択中は SelectionForeColor、それ以外は ForeColor を使う
            Color ptnColor;
            if ((e.State & DataGridViewElementStates.Selected) !=
                DataGridViewElementStates.None) {
                ptnColor = e.CellStyle.SelectionForeColor;
            }
            else {
                ptnColor = e.CellStyle.ForeColor;
            }

            System.Drawing.Pen wPen = new System.Drawing.Pen(ptnColor);
            // Works on a clone, so the array stored in the cell and the model stays unchanged.
            // Each segment is rounded to whole pixels with a minimum of 1. At ptnMag 3.78, 2
            // becomes (int)(7.56 + 0.5) = 8 and 0.1 becomes (int)0.878 = 0, which is raised to 1.
            oldPattern = (float[])e.Value;
            // A null or empty pattern keeps the pen's default solid style.
            if (oldPattern != null && oldPattern.Length > 0) {
                clonedPattern = (float[])oldPattern.Clone();
                for (num = 0; num < clonedPattern.Length; num++) {
                    lineWidth = (int)((oldPattern[num] * (double)ptnMag) + 0.5);
                    if (lineWidth <= 0)
                        lineWidth = 1;
                    clonedPattern[num] = lineWidth;
                }
                // GDI+ scales dash lengths by the pen width. The pen here has width 1, so the
                // rounded values are pixel lengths.
                wPen.DashPattern = clonedPattern;
            }

            // startY and middleY both come out as the cell's top plus half its height, so the line
            // is horizontal. It runs from the left edge to the right edge at the vertical centre.
            Rectangle bounds = e.CellBounds;
            int offsetY = bounds.Height / 2;
            int middleY = cellBounds.Y + offsetY;
            int startOffsetY = cellBounds.Height / 2;
            int startY = cellBounds.Y + startOffsetY;
            e.Graphics.DrawLine(wPen, bounds.X, startY, cellBounds.Right,
                middleY);

            // Marks the cell as painted, so the grid does not draw its default content for the
            // float array over the line.
            e.Handled = true;
        }

        void PatternGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Double-click reuses the edit logic. It acts on the selected row, not on e, so clicks
            // on built-in rows do nothing.
            EditButton_Click(sender, e);
        }

        void flatButtonImport_Click(object sender, EventArgs e)
        {
            // Opens the import and export menu directly below the button, aligned with its left
            // edge.
            FlatButton primaryButton = this.flatButtonImport;
            this.contextMenuStripSetting.Show(primaryButton, 0,
                this.flatButtonImport.Height);
        }
        /// <summary>
        /// 入力ボタンが押下された時の処理
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void ToolStripMenuItemLoad_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // Load and Save share this key, so both file dialogs open in the folder that was used
            // last.
            string saveFolderKey = "CustomPatternsDialog.SaveFolder";
            dlg.InitialDirectory =
                ValleLia.Application.Parameters.GetDirectory(saveFolderKey);
            dlg.Filter = "拡張線種ファイル (*.RebroCustomPatterns)|*.RebroCustomPatterns";
            dlg.RestoreDirectory = true;
            dlg.Multiselect = false;
            dlg.Title = "拡張線種の読み込み";

            if (ModalDialog.Show(dlg) != DialogResult.OK)
            {
                return;
            }

            // The folder is remembered before loading, so it is kept even if Load then returns
            // false.
            ValleLia.Application.Parameters.set_String(
                saveFolderKey,
                System.IO.Path.GetDirectoryName(dlg.FileName));
            ValleLia.Tools.CustomPatterns impCustomPatterns = new ValleLia.Tools.CustomPatterns();
            // If Load returns false, nothing else happens: no import dialog opens and the grid
            // stays as it is.
            if (impCustomPatterns.Load(dlg.FileName)) {
                CustomPatternsImportDialog dialog
                    = new CustomPatternsImportDialog();
                dialog.SetCustomPatterns(impCustomPatterns);
                dialog.RestoreDialogState();
                if (ModalDialog.Show(dialog) == DialogResult.OK) {
                    // Merges by name: a Find result of 0 means the name is new, and it is added
                    // with an ID from this collection. An existing name keeps its ID and name and
                    // gets the imported pattern only when OverWrite is set.
                    foreach (short key in impCustomPatterns.Keys) {
                        short id;
                        string name = impCustomPatterns[key].Name;
                        id = this.CustomPatterns.Find(name);
                        if (id == 0) {
                            string patternName = impCustomPatterns[key].Name;
                            float[] value = impCustomPatterns[key].Pattern;
                            this.CustomPatterns.Add(patternName, value);
                        }
                        else {
                            if (dialog.OverWrite) {
                                this.CustomPatterns[id].Pattern = impCustomPatterns[key].Pattern;
                            }
                        }
                    }
                    // Many rows may have changed, so the grid is rebuilt, which also clears the
                    // selection buttons.
                    SetGridView();
                }
                // The import dialog's state is saved after both OK and cancel, but only if the
                // file loaded.
                dialog.SaveDialogState();
            }
        }

        /// <summary>
        /// 出力ボタンが押下された時の処理
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void ToolStripMenuItemSave_Click(object sender, EventArgs e)
        {
            // With no custom patterns, an error is shown and no file dialog opens.
            if (this.CustomPatterns.Count == 0)
            {
                ValleLia.Application.MessageBox.ShowError("保存する拡張線種がありません。", Text);
            }
            else {
                SaveFileDialog sfd = new SaveFileDialog();

                //はじめに表示されるフォルダを指定する
                string saveFolderKey = "CustomPatternsDialog.SaveFolder";
                sfd.InitialDirectory =
                    ValleLia.Application.Parameters.GetDirectory(saveFolderKey);

                //[ファイルの種類]に表示される選択肢を指定する
                sfd.Filter = "拡張線種ファイル (*.RebroCustomPatterns)|*.RebroCustomPatterns";
                sfd.RestoreDirectory = true;

                //ファイル名に拡張子が無い時、拡張子を自動で付加する
                sfd.DefaultExt = "RebroCustomPatterns";

                //[ファイル名]の初期値を設定する
                sfd.FileName = "拡張線種" + DateTime.Today.ToString("yyMMdd");

                //フォルダ内で重複しないファイル名にする
                sfd.FileName = StringConvert.GetUniqueFileName(sfd.InitialDirectory,
                    sfd.FileName, sfd.DefaultExt);
                sfd.Title = "拡張線種の保存";

                if (ModalDialog.Show(sfd) != DialogResult.OK)
                    return;

                //選択されたフォルダを記憶する
                ValleLia.Application.Parameters.set_String(
                    saveFolderKey,
                    System.IO.Path.GetDirectoryName(sfd.FileName));

                //出力ファイルを作成する
                ValleLia.Tools.CustomPatterns outputFile = new ValleLia.Tools.CustomPatterns();

                // Copies the patterns into a new collection and skips any name already copied, so
                // the first entry with a given name wins. IDs in the file are the ones
                // outputFile.Add assigns.
                foreach (short key in this.CustomPatterns.Keys) {
                    if (outputFile.Find(this.CustomPatterns[key].Name) == 0) {
                        float[] pattern = this.CustomPatterns[key].Pattern;
                        outputFile.Add(
                            this.CustomPatterns[key].Name,
                            pattern);
                    }
                }
                //出力ファイルの作成が完了すれば、出力ファイルの保存を行う
                outputFile.Save(sfd.FileName);
            }
        }

        /// <summary>
        /// 既定の線種ファイルを入力するメニューが押下された時の処理
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        private void ToolStripMenuItemLoadMaster_Click(object sender, EventArgs e) {
            CustomPatternsMasterImportDialog dialog
                    = new CustomPatternsMasterImportDialog();
            // If Initialize returns false, the method returns without showing the dialog or saving
            // its state.
            if (!dialog.Initialize()) {
                return;
            }
            dialog.RestoreDialogState();
            if (ModalDialog.Show(dialog, this) == DialogResult.OK) {
                //線種の入力を行う
                foreach (short key in dialog.CustomPatterns.Keys) {
                    short id;
                    string name = dialog.CustomPatterns[key].Name;
                    id = this.CustomPatterns.Find(name);
                    if (id == 0) {
                        string patternName = dialog.CustomPatterns[key].Name;
                        float[] value = dialog.CustomPatterns[key].Pattern;
                        this.CustomPatterns.Add(patternName, value);
                    }
                    else {
                        if (dialog.OverWrite) {
                            this.CustomPatterns[id].Pattern = dialog.CustomPatterns[key].Pattern;
                        }
                    }
                }
                SetGridView();
            }
            dialog.SaveDialogState();
        }
        /// <summary>
        /// 線種リストを出力するメニューが押下された時の処理
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベントハンドラ</param>
        void ToolStripMenuItemSaveMaster_Click(object sender, EventArgs e)
        {
            //エクスポートするやつのID
            ValleLia.Tools.Int16Collection exportCustomPatternID
                = new ValleLia.Tools.Int16Collection();

            // Preselects the currently selected row's ID, which can also be a built-in ID. With no
            // selection the collection stays empty.
            short customPatternid = selectingId;
            if (customPatternid != -1) {
                exportCustomPatternID.Add(customPatternid);
            }
            //ダイアログを開く
            CustomPatternsMasterExportDialog dialog
                    = new CustomPatternsMasterExportDialog();
            dialog.CustomPatterns = this.CustomPatterns;
            dialog.SelectedCustomPatternIDs = exportCustomPatternID;

            // The result is ignored. The export dialog receives the live CustomPatterns instance,
            // not a copy.
            ModalDialog.Show(dialog, this);
        }
    }
}
