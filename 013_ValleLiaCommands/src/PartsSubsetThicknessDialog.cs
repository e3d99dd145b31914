/*
 * Shows a modal table of size-to-value pairs in one of three modes chosen in the constructor: duct
 * thickness, rectangular duct cut length, or refrigerant pipe insulation outer size. Load fills
 * the grid from DuctThicknessList. In each row, column 0 keeps the numeric size in its Tag and a
 * text label in its Value, and column 1 keeps the value as a string. Add and Edit open
 * PartsSubsetThicknessItemDialog and insert the result so rows stay in ascending size order, then
 * SetMaxSize relabels the last row. The init flag mutes SelectionChanged while rows are rebuilt,
 * and each path then calls that handler directly. On OK close, rows are validated and
 * DuctThicknessList is rebuilt from the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands {
    /// <summary>
    /// PartsSubsetThicknessDialog の概要の説明です。
    /// </summary>
    public class PartsSubsetThicknessDialog : Form {
        /// <summary>
        /// Column 0 is read-only, so sizes change only through the item dialog, while column 1 can
        /// be typed into directly.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridViewThickness;
		private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonDel;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;

		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// True while Load or a button handler rewrites rows, so SelectionChanged ignores the
        /// selection events those row operations raise.
        /// </summary>
        private bool init;
        private DataTypes DataType;
        /// <summary>
        /// Column 1's number when a cell edit starts, restored by CellEndEdit if the new entry is
        /// empty or not positive; 0 means there is nothing to restore.
        /// </summary>
        double beginEditValue = 0;
        /// <summary>
        /// Read by Load to fill the grid and replaced with a new list only when the dialog closes
        /// with OK; on cancel the caller's list is left as it was.
        /// </summary>
        public DuctThicknessList DuctThicknessList;

        /// <summary>
        /// ダイアログ
        /// </summary>
        /// <param name="type">定尺値か厚みか</param>
        public enum DataTypes
        {
            /// <summary>
            /// ダクト厚み
            /// </summary>
            DuctThickness,
            /// <summary>
            /// 定尺値
            /// </summary>
            RectDuctCutLength,
            /// <summary>
            /// 冷媒管保温外径
            /// </summary>
            RefrigerantPipeOutSize
        };
        /// <summary>
        /// DuctThickness keeps the designer title and headers; the other two modes set their own,
        /// and RefrigerantPipeOutSize also hides add, delete and edit so only existing values in
        /// column 1 can be changed.
        /// </summary>
        public PartsSubsetThicknessDialog(DataTypes type)
		{
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            DataType = type;
            beginEditValue = 0;

            Application.DpiHelper.SetupDefaultFont(this);
            switch (DataType)
            {
                case DataTypes.RectDuctCutLength:
                    Text = "定尺長さの設定";
                    Column1.HeaderText = "ダクト長辺寸法";
                    Column2.HeaderText = "定尺長さ";
                    break;
                case DataTypes.RefrigerantPipeOutSize:
                    Text = "保温外径の設定";
                    Column1.HeaderText = "管サイズ";
                    Column2.HeaderText = "保温外径";

                    buttonAdd.Visible = false;
                    buttonDel.Visible = false;
                    buttonEdit.Visible = false;
                    break;
            }
        }

		/// <summary>
		/// 使用されているリソースに後始末をします。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null) components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSubsetThicknessDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridViewThickness = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonDel = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewThickness)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewThickness
            // 
            this.dataGridViewThickness.AllowUserToAddRows = false;
            this.dataGridViewThickness.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridViewThickness, "dataGridViewThickness");
            this.dataGridViewThickness.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewThickness.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewThickness.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.dataGridViewThickness.MultiSelect = false;
            this.dataGridViewThickness.Name = "dataGridViewThickness";
            this.dataGridViewThickness.RowHeadersVisible = false;
            this.dataGridViewThickness.DisplayDisabled = false;
            this.dataGridViewThickness.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridViewThickness_CellBeginEdit);
            this.dataGridViewThickness.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewThickness_CellEndEdit);
            this.dataGridViewThickness.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewThickness_CellMouseDoubleClick);
            this.dataGridViewThickness.SelectionChanged += new System.EventHandler(this.dataGridViewThickness_SelectionChanged);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.Format = "0.### mm";
            this.Column2.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonDel
            // 
            resources.ApplyResources(this.buttonDel, "buttonDel");
            this.buttonDel.Name = "buttonDel";
            this.buttonDel.UseVisualStyleBackColor = true;
            this.buttonDel.Click += new System.EventHandler(this.buttonDel_Click);
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // PartsSubsetThicknessDialog
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonDel);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.dataGridViewThickness);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsSubsetThicknessDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PartsSubsetThicknessDialog_FormClosing);
            this.Load += new System.EventHandler(this.PartsSubsetThicknessDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewThickness)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// ダクト厚み配列を取得
        /// </summary>
        /// <returns>ダクト厚み</returns>
		public double[] GetDuctSizes()
		{
            // Returns the column 0 Tags in grid order, which Add and Edit keep ascending; the
            // result is handed to the item dialog as the existing sizes.
            List<double> sizes = new List<double>();

			for(int i=0; i<dataGridViewThickness.RowCount; i++) {
                sizes.Add((double)dataGridViewThickness[0,i].Tag);
			}

            return sizes.ToArray();
		}

        /// <summary>
        /// 値をセット
        /// </summary>
        public void SetMaxSize()
        {
            // Only the last row's label changes, never its Tag, and it always names the size of
            // the row above it, or 0 when there is a single row. For example, with Tags 300, 600
            // and a last row, the last label is formatted with 600.
            if (1 == dataGridViewThickness.Rows.Count)
            {
                string str = "{0}mmを超えるサイズ";
                dataGridViewThickness[0, 0].Value = string.Format(str, 0.0);
            }
            else {
                int index = dataGridViewThickness.Rows.Count - 2;
                string str = "{0}mmを超えるサイズ";
                double size = (double)dataGridViewThickness[0, index].Tag;
                int last_index = dataGridViewThickness.Rows.Count - 1;
                dataGridViewThickness[0, last_index].Value = string.Format(str, size);
            }
        }

        /// <summary>
        /// ダイアログの初期化
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント発生状況</param>
        private void PartsSubsetThicknessDialog_Load(object sender, EventArgs e)
        {
            init = true;

            // Range modes prefix each size with "～" because a row covers sizes up to that value;
            // pipe sizes are shown bare.
            string hstr = "";
            if (DataType != DataTypes.RefrigerantPipeOutSize) {
                hstr = "～";
            }
			foreach (DuctThicknessItem item in DuctThicknessList)
			{
				int i = dataGridViewThickness.Rows.Add();

                // The numeric Tag is what sorting, GetDuctSizes and the rebuilt list use; the
                // Value text is display only.
                dataGridViewThickness[0, i].Tag = item.DuctSize;
				dataGridViewThickness[0, i].Value = 
					hstr + item.DuctSize + "mm";
                
                dataGridViewThickness[1, i].Value = item.Thickness.ToString();
			}
            // Pipe mode is left out because it has no open-ended last row to relabel.
            if (DataType != DataTypes.RefrigerantPipeOutSize) {
                SetMaxSize();
            }

            init = false;

            // Called directly because init muted the selection events fired while rows were added;
            // this sets buttonDel for the initial selection.
            dataGridViewThickness_SelectionChanged(null, null);
        }
		
		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			PartsSubsetThicknessItemDialog dlg =
				new PartsSubsetThicknessItemDialog(
                    DataType == DataTypes.RectDuctCutLength);
			dlg.DuctSizes = GetDuctSizes();
			if(ModalDialog.Show(dlg,this)==DialogResult.OK)
			{
                init = true;
				// ダクトサイズでソートして挿入
				for(int i=0; i<dataGridViewThickness.RowCount; i++) {
                    // The new row is placed before the first row with a strictly larger size. For
                    // example, with sizes 100, 200 and 999999, a new 150 goes to index 1. If no
                    // row is larger, the loop finishes without inserting anything.
                    double size = (double)dataGridViewThickness[0,i].Tag;

					if(size > dlg.DuctSize) {
                        dataGridViewThickness.Rows.Insert(i, new object[]{});
                        dataGridViewThickness[0, i].Tag = dlg.DuctSize;
                        string mstr = "mm";
                        string hstr = "～";
                        dataGridViewThickness[0, i].Value = 
							hstr + dlg.DuctSize + mstr;
                        double thickness = dlg.Thickness;
                        dataGridViewThickness[1, i].Value = thickness.ToString();
						break;
					}
				}

                // Relabels the last row because the row above it may now be the new one.
                SetMaxSize();

                init = false;
                dataGridViewThickness_SelectionChanged(null, null);
			}
		}

		private void buttonEdit_Click(object sender, System.EventArgs e)
		{
			// With no selected cell there is no row to edit.
			if(dataGridViewThickness.SelectedCells.Count==0) {
                return;
			}
			// セル編集確定
			if(dataGridViewThickness.SelectedCells[0].IsInEditMode) {
				// Commits a pending cell edit so the value read for the dialog is the one just
				// typed.
				dataGridViewThickness.EndEdit();
			}

			PartsSubsetThicknessItemDialog dlg =
				new PartsSubsetThicknessItemDialog(
					DataType == DataTypes.RectDuctCutLength);
			dlg.DuctSizes = GetDuctSizes();
			int index = dataGridViewThickness.SelectedCells[0].RowIndex;
			// The first row has no row above it, so DuctSizeStart keeps the dialog's own default.
			if(index>0) {
                dlg.DuctSizeStart = (double)dataGridViewThickness[0, index-1].Tag;
			}
            dlg.DuctSize = (double)dataGridViewThickness[0, index].Tag;
			if(dataGridViewThickness[1, index].Value != null) {
                dlg.Thickness = StringConvert.ToDouble(dataGridViewThickness[1, index].Value.ToString());
			}
			if(ModalDialog.Show(dlg,this)==DialogResult.OK)
			{
                init = true;

				// 変更されたので画面を更新
                if ((double)dataGridViewThickness[0, index].Tag == dlg.DuctSize)
                { // サイズ不変
                    dataGridViewThickness[1, index].Value = dlg.Thickness.ToString();
                }
                else
                { // サイズが違っているのでソートする
                    dataGridViewThickness.Rows.RemoveAt(index);

                    // ダクトサイズでソートして挿入
                    for (int i = 0; i < dataGridViewThickness.RowCount; i++)
                    {
                        double size = (double)dataGridViewThickness[0, i].Tag;

                        if (size > dlg.DuctSize)
                        {
                            dataGridViewThickness.Rows.Insert(i, new object[] { });
                            dataGridViewThickness[0, i].Tag = dlg.DuctSize;
                            string mstr = "mm";
                            string hstr = "～";
                            dataGridViewThickness[0, i].Value =
                                hstr + dlg.DuctSize + mstr;
                            double thickness = dlg.Thickness;
                            dataGridViewThickness[1, i].Value = thickness.ToString();
                            break;
                        }
                    }
                }
                SetMaxSize();

                init = false;
                dataGridViewThickness_SelectionChanged(null, null);
			}
		}

		private void buttonDel_Click(object sender, System.EventArgs e)
		{
			if(dataGridViewThickness.SelectedCells==null || dataGridViewThickness.SelectedCells.Count==0) {
                return;
			}
            init = true;

            int index = dataGridViewThickness.SelectedCells[0].RowIndex;
			// A row whose Tag equals 999999.0 is never removed; SetMaxSize and the button refresh
			// still run.
			if((double)dataGridViewThickness[0,index].Tag != 999999.0)
			{
                dataGridViewThickness.Rows.RemoveAt(index);
            }

            SetMaxSize();

            init = false;
            dataGridViewThickness_SelectionChanged(null, null);
		}

		private void dataGridViewThickness_SelectionChanged(object sender, System.EventArgs e)
		{
            // Skips updates during rebuilds; callers invoke this again once init is false.
            if (init) {
                return;
            }

            bool bEnable = false;
			if(dataGridViewThickness.SelectedCells!=null && dataGridViewThickness.SelectedCells.Count>0) {
				int index = dataGridViewThickness.SelectedCells[0].RowIndex;
				// Delete is enabled only when a row is selected and its Tag is not 999999.0,
				// matching the rule in buttonDel_Click.
				bEnable = ((double)dataGridViewThickness[0,index].Tag
					!= 999999.0);
			}
			buttonDel.Enabled = bEnable;
		}

        private void dataGridViewThickness_CellMouseDoubleClick(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
        {
            // Pipe mode has no edit action, matching the hidden edit button, so a double-click
            // does nothing there.
            if (DataType != DataTypes.RefrigerantPipeOutSize) {
                buttonEdit_Click(null, null);
            }
        }

        private void PartsSubsetThicknessDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Validation and rebuilding run only for OK; cancel closes without checks.
            if (DialogResult == DialogResult.OK)
            {
                // セル編集確定
                if (dataGridViewThickness.SelectedCells != null && dataGridViewThickness.SelectedCells.Count > 0)
                {
                    if (dataGridViewThickness.SelectedCells[0].IsInEditMode)
                    {
                        dataGridViewThickness.EndEdit();
                    }
                }

                // 入力チェック
				for(int i=0; i<dataGridViewThickness.RowCount; i++) 
				{
					// An empty value cell counts as 0, so it fails the cut length check and the
					// thickness check.
					double val = 0;
                    if (dataGridViewThickness[1, i].Value != null) {
                        val = StringConvert.ToDouble(dataGridViewThickness[1, i].Value.ToString());
                    }
                    switch (DataType)
                    {
                        // Cut lengths must be above 0, and thickness must lie in 0.1 to 15.0
                        // inclusive, so 0.05 is rejected and 15.0 is accepted; pipe sizes are not
                        // checked.
                        case DataTypes.RectDuctCutLength:
                            if (val <= 0.0)
                            {
                                Application.MessageBox.ShowWarning("0mmより大きい値を設定してください。", Text);

                                // Cancelling the close keeps the dialog open, and the first
                                // failing row ends the check.
                                e.Cancel = true;
                                return;
                            }
                            break;
                        case DataTypes.DuctThickness:
                            if ((val < 0.1) || (15.0 < val))
                            {
                                Application.MessageBox.ShowWarning("0.1mm～15.0mmの厚みで設定してください。", Text);
                                
                                e.Cancel = true;
                                return;
                            }
                            break;
                    }
				}

                // DuctThicknessListの作成
                DuctThicknessList = new DuctThicknessList();
                // Reached only when every row passed, so the caller's list is never replaced with
                // invalid rows. Rows are copied in grid order, and an empty value leaves Thickness
                // at the item's default.
                for (int i = 0; i < dataGridViewThickness.RowCount; i++) 
                {
                    DuctThicknessItem item = new DuctThicknessItem();
                    item.DuctSize = (double)dataGridViewThickness[0, i].Tag;
                    if (dataGridViewThickness[1, i].Value != null) {
                        item.Thickness = StringConvert.ToDouble(dataGridViewThickness[1, i].Value.ToString());
                    }
                    DuctThicknessList.Add(item);
                }
            }
        }

        private void dataGridViewThickness_CellBeginEdit(object sender, System.Windows.Forms.DataGridViewCellCancelEventArgs e)
        {
			// If the cell is empty, beginEditValue keeps the 0 that CellEndEdit left, so nothing
			// is restored later.
			if(dataGridViewThickness[1,e.RowIndex].Value != null) {
                beginEditValue = StringConvert.ToDouble(dataGridViewThickness[1, e.RowIndex].Value.ToString());
            }
        }

        private void dataGridViewThickness_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Flags an empty or non-positive entry. For example, if 1.2 is changed to -3, the cell
            // returns to 1.2; if the edit began at 0, the bad entry stays.
            bool isValueChanged = false;
			if(dataGridViewThickness[1,e.RowIndex].Value != null) {
                double val = StringConvert.ToDouble(dataGridViewThickness[1, e.RowIndex].Value.ToString());
                if (val <= 0.0) {
                    isValueChanged = true;
                }
            } else {
                isValueChanged = true;
            }
            if (isValueChanged && 0 < beginEditValue) {
                dataGridViewThickness[1, e.RowIndex].Value = beginEditValue.ToString();
            }
            // Cleared so the next edit cannot restore a stale value.
            beginEditValue = 0;
        }
	}
}
