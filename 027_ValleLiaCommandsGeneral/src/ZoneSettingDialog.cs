/*
 * Edits a private copy of a zone setting: a drop-down lists its editable categories, and a
 * two-column grid shows the selected category's entries (name and color swatch). Each grid row
 * carries its entry object in Tag. UpdateCategory folds the grid back into the shown category
 * whenever the selection leaves it, on OK and before saving. beforeComboIndex records which combo
 * item the grid belongs to, and noEvent mutes the selection handler while that item is replaced.
 * Deleting only sets Deleted flags, so Setting still holds removed entries and categories, and two
 * menus load or save categories against a defaults file or an external file.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;
using System.IO;
using DataGridView = ValleLia.Forms.Controls.DataGridView;
using MessageBox = ValleLia.Application.MessageBox;
using ControlPaint = ValleLia.Forms.ControlPaint;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Rectangle = System.Drawing.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;

namespace ValleLia.Commands.General{
	/// <summary>
	///  ZoneSettingDialog 
	///  </summary>
	public class ZoneSettingDialog : System.Windows.Forms.Form{
		private FlatButton flatButtonImport;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private ToolStripMenuItem ToolStripMenuItemSaveMaster;
		private ContextMenuStrip contextMenuStripSetting;
		private ToolStripMenuItem ToolStripMenuItemLoadMaster;
		private ValueBox comboBoxWithHeadlineCategory;
		private DataGridView dataGridView;
		private FlatButton downButton;
		private FlatButton upButton;
		private FlatButton flatButtonAdd;
		private FlatButton flatButtonDel;
		private SplitFlatButton addSetButton;
		private ContextMenuStrip contextMenuStripCategory;
		private ToolStripMenuItem CopyToolStripMenuItem;
		private ToolStripMenuItem NameEditToolStripMenuItem;
		private ToolStripMenuItem DeleteToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem LoadToolStripMenuItem;
		private ToolStripMenuItem SaveToolStripMenuItem;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Working clone of the constructor's setting; every edit lands here and Setting returns
		/// it.
		/// </summary>
		private ZoneSetting zoneSetting;
		/// <summary>
		/// Combo index whose category the grid currently shows, or -1 when UpdateCategory must not
		/// write the grid anywhere; it is read before the selection moves.
		/// </summary>
		private int beforeComboIndex;
		private DataGridViewTextBoxColumn Column1;
		private DataGridViewTextBoxColumn Column2;
		/// <summary>
		/// Row whose color cell opened the palette; reset to -1 on each click so a palette callback
		/// without a valid row changes nothing.
		/// </summary>
		private int editingColorRowIndex;
		/// <summary>
		/// Value list whose item names are parsed as hexadecimal colors by GetDefaultColor; it may
		/// be null, which gives empty default colors.
		/// </summary>
		private ValueList colorList;

		/// <summary>
		/// While true the combo's SelectedIndexChanged handler does nothing; it is raised only
		/// around the item replacement in UpdateCategory.
		/// </summary>
		private bool noEvent;
		/// <summary>
		/// Keys are category names and values are entry names, stored as passed; used only to
		/// choose the stronger delete confirmation.
		/// </summary>
		public 	Dictionary<string, HashSet<string>> usedDic;
		
		/// <summary> 
		/// ゾーン設定ダイアログコントロールの初期化
		/// </summary>
		public ZoneSettingDialog(ZoneSetting zoneSetting, Dictionary<string, HashSet<string>> usedDic)
		{
			// On any failure the partly built form is disposed and the exception is rethrown to
			// the caller.
			try{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				// Replaces the None border style set in InitializeComponent, so the dialog is
				// resizable.
				FormBorderStyle	= FormBorderStyle.Sizable;
				DpiHelper.SetupDefaultFont(this);

				// Editing a clone leaves the caller's setting untouched; the caller sees changes
				// only by reading Setting.
				this.zoneSetting = zoneSetting.Clone();
				// Must run before SetComboBox, because that method and the grid code cast every
				// category and entry to their Edit types.
				this.zoneSetting.ToDataEdit();
				this.usedDic	= usedDic;

				string	listName = "ZoneColors";
				colorList = Application.ValueLists[listName];

				//リストと詳細にデータをセット
				SetComboBox();
			}catch{
				Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Windows フォーム デザイナで生成されたコード 
		#pragma warning disable 1591
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			//コンポーネント作成
			components = new System.ComponentModel.Container();
			//リソースの読込
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoneSettingDialog));
			this.flatButtonImport = new FlatButton();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.contextMenuStripSetting = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ToolStripMenuItemLoadMaster = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItemSaveMaster = new System.Windows.Forms.ToolStripMenuItem();
			this.downButton = new FlatButton();
			this.upButton = new FlatButton();
			this.flatButtonAdd = new FlatButton();
			this.flatButtonDel = new FlatButton();
			this.dataGridView = new DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.comboBoxWithHeadlineCategory = new ValueBox();
			this.addSetButton = new SplitFlatButton();
			this.contextMenuStripCategory = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.CopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.NameEditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.LoadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SaveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStripSetting.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.contextMenuStripCategory.SuspendLayout();
			this.SuspendLayout();
			// 
			// flatButtonImport
			// 
			resources.ApplyResources(this.flatButtonImport, "flatButtonImport");
			this.flatButtonImport.DropDownButton = true;
			this.flatButtonImport.FlatStyle = false;
			this.flatButtonImport.Name = "flatButtonImport";
			this.flatButtonImport.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonImport.ButtonClick += new System.EventHandler(this.flatButtonImport_ButtonClick);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// contextMenuStripSetting
			// 
			resources.ApplyResources(this.contextMenuStripSetting, "contextMenuStripSetting");
			this.contextMenuStripSetting.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemLoadMaster,
            this.ToolStripMenuItemSaveMaster});
			this.contextMenuStripSetting.Name = "contextMenuStripSetting";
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
			// downButton
			// 
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			// 
			// upButton
			// 
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			// 
			// flatButtonAdd
			// 
			resources.ApplyResources(this.flatButtonAdd, "flatButtonAdd");
			this.flatButtonAdd.FlatStyle = false;
			this.flatButtonAdd.Name = "flatButtonAdd";
			this.flatButtonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonAdd.ButtonClick += new System.EventHandler(this.flatButtonAdd_ButtonClick);
			// 
			// flatButtonDel
			// 
			resources.ApplyResources(this.flatButtonDel, "flatButtonDel");
			this.flatButtonDel.FlatStyle = false;
			this.flatButtonDel.Name = "flatButtonDel";
			this.flatButtonDel.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonDel.ButtonClick += new System.EventHandler(this.flatButtonDel_ButtonClick);
			// 
			// dataGridView
			// 
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
			this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = new int[] {
        1};
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowsDownButton = this.downButton;
			this.dataGridView.RowsUpButton = this.upButton;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
			this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEndEdit);
			this.dataGridView.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEnter);
			this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView_CellPainting);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column2
			// 
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// comboBoxWithHeadlineCategory
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineCategory, "comboBoxWithHeadlineCategory");
			this.comboBoxWithHeadlineCategory.Name = "comboBoxWithHeadlineCategory";
			this.comboBoxWithHeadlineCategory.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlineCategory.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineCategory_SelectedIndexChanged);
			// 
			// addSetButton
			// 
			resources.ApplyResources(this.addSetButton, "addSetButton");
			this.addSetButton.FlatStyle = false;
			this.addSetButton.HelpTopic = null;
			this.addSetButton.Name = "addSetButton";
			this.addSetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.addSetButton.DropDownButtonClick += new System.EventHandler(this.addSetButton_DropDownButtonClick);
			this.addSetButton.ButtonClick += new System.EventHandler(this.flatButtonNew_ButtonClick);
			// 
			// contextMenuStripCategory
			// 
			resources.ApplyResources(this.contextMenuStripCategory, "contextMenuStripCategory");
			this.contextMenuStripCategory.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CopyToolStripMenuItem,
            this.NameEditToolStripMenuItem,
            this.DeleteToolStripMenuItem,
            this.toolStripSeparator1,
            this.LoadToolStripMenuItem,
            this.SaveToolStripMenuItem});
			this.contextMenuStripCategory.Name = "contextMenuStripCategory";
			// 
			// CopyToolStripMenuItem
			// 
			resources.ApplyResources(this.CopyToolStripMenuItem, "CopyToolStripMenuItem");
			this.CopyToolStripMenuItem.Name = "CopyToolStripMenuItem";
			this.CopyToolStripMenuItem.Click += new System.EventHandler(this.flatButtonCopy_ButtonClick);
			// 
			// NameEditToolStripMenuItem
			// 
			resources.ApplyResources(this.NameEditToolStripMenuItem, "NameEditToolStripMenuItem");
			this.NameEditToolStripMenuItem.Name = "NameEditToolStripMenuItem";
			this.NameEditToolStripMenuItem.Click += new System.EventHandler(this.flatButtonEditName_ButtonClick);
			// 
			// DeleteToolStripMenuItem
			// 
			resources.ApplyResources(this.DeleteToolStripMenuItem, "DeleteToolStripMenuItem");
			this.DeleteToolStripMenuItem.Name = "DeleteToolStripMenuItem";
			this.DeleteToolStripMenuItem.Click += new System.EventHandler(this.flatButtonCategoryDel_ButtonClick);
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// LoadToolStripMenuItem
			// 
			resources.ApplyResources(this.LoadToolStripMenuItem, "LoadToolStripMenuItem");
			this.LoadToolStripMenuItem.Name = "LoadToolStripMenuItem";
			this.LoadToolStripMenuItem.Click += new System.EventHandler(this.LoadToolStripMenuItem_Click);
			// 
			// SaveToolStripMenuItem
			// 
			resources.ApplyResources(this.SaveToolStripMenuItem, "SaveToolStripMenuItem");
			this.SaveToolStripMenuItem.Name = "SaveToolStripMenuItem";
			this.SaveToolStripMenuItem.Click += new System.EventHandler(this.SaveToolStripMenuItem_Click);
			// 
			// ZoneSettingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.addSetButton);
			this.Controls.Add(this.flatButtonDel);
			this.Controls.Add(this.flatButtonAdd);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.comboBoxWithHeadlineCategory);
			this.Controls.Add(this.flatButtonImport);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ZoneSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.contextMenuStripSetting.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.contextMenuStripCategory.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#pragma warning restore 1591
		#endregion

		/// <summary>
		///  設定
		///  </summary>
		public ZoneSetting Setting{
			// Returns the working clone, deleted items included; grid edits appear in it only
			// after UpdateCategory, which the OK button triggers.
			get{
				return zoneSetting;
			}
		}
		/// <summary>
		/// 種類名
		/// </summary>
		public string CategoryName{
			get{
				// Yields null when nothing is selected or the selected item is not a ZoneCategory.
				if(comboBoxWithHeadlineCategory.SelectedIndex >= 0){
					ZoneCategory category	= comboBoxWithHeadlineCategory.Items[comboBoxWithHeadlineCategory.SelectedIndex] as ZoneCategory;
					if(category != null){
						return category.Name;
					}
				}
				return null;
			}
			// Selects the first item whose text equals the value, and setting SelectedIndex runs
			// the change handler that saves the old category and loads the new one.
			set{
				int index = 0;
				for(; index < comboBoxWithHeadlineCategory.Items.Count; index++){
					if(comboBoxWithHeadlineCategory.Items[index].ToString() == value){
						comboBoxWithHeadlineCategory.SelectedIndex = index;
						break;
					}
				}
				// No match leaves index equal to Count, e.g. items A and B with value C give index
				// 2, so the first item is selected; an empty combo stays unselected.
				if(index >= comboBoxWithHeadlineCategory.Items.Count){
					if(comboBoxWithHeadlineCategory.Items.Count > 0){
						comboBoxWithHeadlineCategory.SelectedIndex = 0;
					}
				}
			}
		}
		/// <summary>
		/// 種類
		/// </summary>
		public ZoneCategoryEdit Category{
			// Typed form of the current selection; null when nothing is selected or the item is
			// not a ZoneCategoryEdit.
			get{
				if(comboBoxWithHeadlineCategory.SelectedIndex >= 0){
					return comboBoxWithHeadlineCategory.Items[comboBoxWithHeadlineCategory.SelectedIndex] as ZoneCategoryEdit;
				}
				return null;
			}
		}
		/// <summary>
		/// コンボボックスにデータをセット
		/// </summary>
		private void SetComboBox(){
			// Resetting first means the rebuild and the next selection never write the grid back.
			// Names and colors survive anyway because rows edit the same entry objects the
			// categories hold, but grid row order and blank rows are not applied.
			beforeComboIndex = -1;

			comboBoxWithHeadlineCategory.Items.Clear();
			comboBoxWithHeadlineCategory.Text = "";

			//詳細をクリア
			dataGridView.Rows.Clear();

			//リスト作成
			foreach(ZoneCategory category in zoneSetting){
				// Deleted, unnamed, room and board territory categories stay in the setting but
				// are never offered for editing.
				if(((ZoneCategoryEdit)category).Deleted)continue;
				if(string.IsNullOrEmpty(category.ToString()))continue;
				if(category.IsRoomCategory)continue;
				if(category.IsBoardTerritoryCategory)continue;
				comboBoxWithHeadlineCategory.Items.Add(category);
			}
			// The empty grid and the new item count decide which buttons are enabled.
			SetButtonEnabled();
		}

		/// <summary>
		/// 詳細情報を設定
		/// </summary>
		private void SetDataGridView(){
			//詳細をクリア
			dataGridView.Rows.Clear();

			//リストに表示されているものを選択
			if(comboBoxWithHeadlineCategory.SelectedIndex >= 0){
				// Only entries not flagged Deleted get a row, and the row's Tag is the entry
				// itself, so later edits change the category's objects directly.
				ZoneCategory category = comboBoxWithHeadlineCategory.Items[comboBoxWithHeadlineCategory.SelectedIndex] as ZoneCategory;
				if(category != null){
					foreach(ZoneDataEdit data in category){
						if(data.Deleted)continue;
						// The second column gets the color's text, but CellPainting draws a swatch
						// over it.
						object[] values = new object[2]{data.Name, data.Color.ToString()};
						// The first added row's name cell is selected so the delete button has a
						// target.
						int index = dataGridView.Rows.Add(values);
						dataGridView.Rows[index].Tag = data;
						//選択がない場合最初のセルを選択状態
						if(dataGridView.SelectedCells.Count == 0)dataGridView.Rows[index].Cells[0].Selected = true;
					}
				}
			}
		}

		/// <summary>
		/// 現在インデックスの内容を更新する
		/// </summary>
		private void UpdateCategory(){
			//表示変更通知
			if(beforeComboIndex >= 0){
				// Commits any open cell edit first, so CellEndEdit has copied the typed name into
				// its entry before rows are read.
				dataGridView.EndEdit();
				ZoneCategoryEdit before = comboBoxWithHeadlineCategory.Items[beforeComboIndex] as ZoneCategoryEdit;
				if(before != null){
					// Refills a clone in grid order, so drag-and-drop and up/down moves become the
					// entry order.
					ZoneCategoryEdit newCategory	= before.Clone() as ZoneCategoryEdit;
					if(newCategory != null){
						//データを更新
						newCategory.Clear();
						for(int row = 0; row < dataGridView.RowCount; row++){
							ZoneDataEdit data = dataGridView.Rows[row].Tag as ZoneDataEdit;
							// Rows with an empty name are dropped here, including new rows never
							// named and rows blanked by the duplicate check.
							if(!string.IsNullOrEmpty(data.Name)){
								newCategory.Add(data);
							}
						}
						//編集途中で消したのを古いリストから加える
						foreach(ZoneData data in before){
							if(((ZoneDataEdit)data).Deleted){
								newCategory.Add(data);
							}
						}
						//新しいデータを設定
						zoneSetting[newCategory.Name]	= newCategory;
						//コンボが不一致のためイベントをＯＦＦ
						noEvent = true;
						comboBoxWithHeadlineCategory.Items[beforeComboIndex] = newCategory;
						noEvent = false;
					}
				}
			}
		}
		
		/// <summary>
		/// RGBパレット決定プロシージャ
		/// </summary>
		/// <param name="color"></param>
		private void DropDownRGBColorPalette_Selected(uint color){
			// Palette callback: writes the chosen color into the entry of editingColorRowIndex,
			// updates the hidden text and repaints the cell; an invalid row does nothing.
			if(Category != null){
				ZoneDataEdit zoneData = GetDataGridViewZoneData(editingColorRowIndex);
				if(zoneData != null){
					// The uint is reinterpreted as int, e.g. 0xFFFF0000 becomes -65536, which
					// FromArgb reads as opaque red.
					zoneData.Color = Color.FromArgb((int)color);
					Color	col = zoneData.Color;
					this.dataGridView[1, editingColorRowIndex].Value = col.ToString();
					this.dataGridView.InvalidateCell(1, editingColorRowIndex);
				}
			}
		}

		/// <summary>
		/// 詳細情報の行からゾーンデータを取得
		/// </summary>
		private ZoneDataEdit GetDataGridViewZoneData(int index){
			// Returns null for out-of-range indexes, including the -1 that header cells pass to
			// paint handlers.
			if(index >= 0 && index < this.dataGridView.RowCount){
				ZoneDataEdit data = this.dataGridView.Rows[index].Tag as ZoneDataEdit;
				return data;
			}else{
				return null;
			}
		}

		/// <summary>
		/// ボタンの使用可能を設定
		/// </summary>
		private void SetButtonEnabled(){
			// Category menu items other than Load, and entry adding, need at least one category;
			// Load stays enabled so an empty list can be filled from a file.
			if(comboBoxWithHeadlineCategory.Items.Count > 0){
				NameEditToolStripMenuItem.Enabled	= true;
				CopyToolStripMenuItem.Enabled		= true;
				DeleteToolStripMenuItem.Enabled		= true;
				SaveToolStripMenuItem.Enabled		= true;
				flatButtonAdd.Enabled				= true;
			}else{
				NameEditToolStripMenuItem.Enabled	= false;
				CopyToolStripMenuItem.Enabled		= false;
				DeleteToolStripMenuItem.Enabled		= false;
				SaveToolStripMenuItem.Enabled		= false;
				flatButtonAdd.Enabled				= false;
			}
			// Entry deletion needs at least one selected cell.
			if(dataGridView.SelectedCells.Count == 0){
				flatButtonDel.Enabled				= false;
			}else{
				flatButtonDel.Enabled				= true;
			}
		}

		/// <summary>
		/// 初期の色
		/// </summary>
		/// <returns></returns>
		private Color GetDefaultColor(){
			if(colorList != null && colorList.Count != 0){
				// Cycles the list by the current row count, e.g. 5 colors and 7 rows give 7 % 5 =
				// 2, the third name, parsed as a hexadecimal ARGB value.
				int	 index = dataGridView.RowCount % colorList.Count;
				return Color.FromArgb(int.Parse(colorList.get_NameOfIndex(index), System.Globalization.NumberStyles.AllowHexSpecifier));
			}
			// No usable list gives Color.Empty.
			return Color.Empty;
		}

		/// <summary>
		/// 取り込みボタンを押した
		/// </summary>
		private void flatButtonImport_ButtonClick(object sender, EventArgs e){
			//インポートメニュー
			FlatButton button = flatButtonImport;
			// Opens the defaults load/save menu just below the button.
			this.contextMenuStripSetting.Show(button, 0, flatButtonImport.Height);
		}

		/// <summary>
		/// 種類：新規追加ボタンが押された
		/// </summary>
		private void flatButtonNew_ButtonClick(object sender, EventArgs e){
			//種類を追加
			ZoneCategoryEdit newCategory = new ZoneCategoryEdit();
			// The in-use category names go to the name dialog. On OK the category is added to the
			// working setting, the combo is rebuilt and the new name is selected.
			string	result = "";
			StringCollection names	= zoneSetting.GetCategoryUsingNames();
			if(NameInputDialog.Show("ゾーン種類の追加", "種類", "", names, ref result) == DialogResult.OK){
				newCategory.Name = result;
				zoneSetting.Add(newCategory);
				//種類の追加
				SetComboBox();
				CategoryName = result;
			}
		}
		/// <summary>
		/// 値：新規追加ボタンが押された
		/// </summary>
		private void flatButtonAdd_ButtonClick(object sender, EventArgs e){
			//リストに表示されているものを選択
			ZoneCategoryEdit selectCategory = this.Category;
			// Does nothing without a selected category. The new entry gets the next cyclic default
			// color and is added to both the grid and the category.
			if(selectCategory != null){
				ZoneDataEdit newData	= new ZoneDataEdit();
				newData.Color	= GetDefaultColor();

				// The name starts empty; if it stays empty, UpdateCategory drops the entry.
				object[] values = new object[2]{"", null};
				int index = this.dataGridView.Rows.Add(values);
				this.dataGridView.Rows[index].Tag = newData;
				selectCategory.Add(newData);
				// Failures while moving the current cell or starting the edit are ignored; the row
				// is kept.
				try{
					this.dataGridView.CurrentCell = this.dataGridView.Rows[index].Cells[0];
					this.dataGridView.BeginEdit(true);
				}catch(Exception){
				}
				
			}
		}
		/// <summary>
		/// コンボ:コンボ内容の変更通知
		/// </summary>
		private void comboBoxWithHeadlineCategory_SelectedIndexChanged(object sender, System.EventArgs e){
			//表示時にイベントは行わない
			if(noEvent == false){
				//表示変更通知
				UpdateCategory();
				//新規情報をセット
				SetDataGridView();
				//インデックスを記憶
				beforeComboIndex = comboBoxWithHeadlineCategory.SelectedIndex;
				//ボタン設定
				SetButtonEnabled();
			}
		}

		/// <summary>
		/// ＯＫ:決定ボタンが押された
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e){
			//追加中データを保存
			this.beforeComboIndex = this.comboBoxWithHeadlineCategory.SelectedIndex;
			// Points the saved index at the visible category so UpdateCategory writes the grid
			// into it before the dialog closes.
			UpdateCategory();
		}

		/// <summary>
		/// 値：名称編集
		/// </summary>
		private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e){
			// Header rows have no entry.
			if(e.RowIndex < 0)return;
			DataGridViewRow row			= this.dataGridView.Rows[e.RowIndex];
			// Example: rows A and B with row 1 renamed to A find a match at row 0, show an error
			// and blank the name, so the entry is later dropped unless renamed.
			ZoneDataEdit zoneData		= GetDataGridViewZoneData(e.RowIndex);
			if(row.Cells[0].Value != null){
				string	result		= row.Cells[0].Value.ToString();
				// An unchanged name skips the check, so a row never collides with itself.
				if(result == zoneData.Name)return;
				bool	HasExists	= false;
				// Compares the new text against every other row's cell text with exact,
				// case-sensitive equality.
				for(int rowIndex = 0; rowIndex < dataGridView.Rows.Count; rowIndex++){
					if(rowIndex != e.RowIndex && dataGridView.Rows[rowIndex].Cells[0].Value != null){
						HasExists |= result == dataGridView.Rows[rowIndex].Cells[0].Value.ToString();
					}
				}
				if(!string.IsNullOrEmpty(result) && result != zoneData.Name && HasExists){
					MessageBox.ShowError("すでに同じ名称の項目があります。", this.Text);
					
					zoneData.Name	= "";
					row.Cells[0].Value	= "";
					return;
				}
				zoneData.Name	= result;
			}else{
				// An emptied cell clears the entry's name.
				zoneData.Name	= "";
			}
		}
		/// <summary>
		/// 値：色の編集
		/// </summary>
		private void dataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e){
			// Cleared on every click so a later palette selection cannot hit a stale row.
			editingColorRowIndex	= -1;
			if(e.ColumnIndex == 1 && e.RowIndex >= 0){
				ZoneDataEdit zoneData = GetDataGridViewZoneData(e.RowIndex);
				if(zoneData == null)return;
				//RGBパレットを選択中
				editingColorRowIndex	= e.RowIndex;
				DropDownFormRGBColorPalette	dropDownForm	 = new DropDownFormRGBColorPalette();
				dropDownForm.RecentKey	= "ZoneSettingColor";
				// The palette opens with the entry's current color, and zero color is not offered.
				dropDownForm.SelectedColor	= (uint)zoneData.Color.ToArgb();
				dropDownForm.EnabledZeroColor	= false;		//黒無し
				// The palette is positioned from the clicked cell's screen rectangle.
				Rectangle	rect	= this.dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
				Rectangle	bounds	= this.dataGridView.RectangleToScreen(rect);
				dropDownForm.CalcBounds(bounds);
				// Each click creates a new palette form; its callback finds the row through
				// editingColorRowIndex, not through the form.
				dropDownForm.Selected += new DropDownFormRGBColorPaletteSelectedEventHandler(this.DropDownRGBColorPalette_Selected);
				dropDownForm.Show(this);
			}
		}

		/// <summary>
		/// 値：色をセルに描画する
		/// </summary>
		private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e){
			// Only color-column cells of entry rows are drawn here; all other cells use default
			// painting.
			if(e.ColumnIndex != 1)return;
			ZoneDataEdit zoneData = GetDataGridViewZoneData(e.RowIndex);
			if(zoneData == null)return;
			Rectangle	rect	= e.CellBounds;
			// Shrinking by one pixel lets the two grid lines drawn below fall on the cell's right
			// and bottom edges.
			rect.Width	-= 1;
			rect.Height	-= 1;
			e.PaintBackground(rect, e.State == DataGridViewElementStates.Selected ? true : false);
			Rectangle	colorRect	= new Rectangle();
			// Swatch is 16 logical pixels wide scaled for DPI and 80% as tall; if 16 scales to 24,
			// the height is 19 (24 × 0.8 = 19.2 truncated).
			colorRect.Width	= DpiHelper.ToDevice(16);
			colorRect.Height	= (int)(colorRect.Width * 0.8);
			// Centers the swatch, e.g. a 99-pixel-wide rect and a 24-pixel swatch give an offset
			// of 37.
			int	x	= (rect.Width - colorRect.Width) / 2;
			colorRect.X	= rect.X + x;
			int	y	= (rect.Height - colorRect.Height) / 2;
			colorRect.Y	= rect.Y + y;
			Color	color	= zoneData.Color;
			ControlPaint.FillRectangle(e.Graphics, colorRect, color);
			Color	foreColor	= this.dataGridView.ForeColor;
			ControlPaint.DrawRectangle(e.Graphics, colorRect, foreColor);
			Pen	pen	= new Pen(this.dataGridView.GridColor);
			e.Graphics.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
			e.Graphics.DrawLine(pen, rect.Right, rect.Top, rect.Right, rect.Bottom);
			pen.Dispose();
			// Suppresses the default painting, so the color text is never shown.
			e.Handled	= true;
		}
		
		/// <summary>
		/// 値:削除ボタンが押された
		/// </summary>
		private void flatButtonDel_ButtonClick(object sender, EventArgs e){
			// Nothing happens without a selected cell.
			if(this.dataGridView.SelectedCells.Count == 0)return;
			ZoneCategoryEdit category = this.Category;
			if(category != null){
				HashSet<string> names	= null;
				// Usage is looked up by the category's previous name first, then its current name,
				// so a renamed category still matches its placed zones.
				if(!string.IsNullOrEmpty(category.OldName) && usedDic.ContainsKey(category.OldName)){
					names	= usedDic[category.OldName];
				}else if(!string.IsNullOrEmpty(category.Name) && usedDic.ContainsKey(category.Name)){
					names	= usedDic[category.Name];
				}
				if(names != null){
					bool	hasExist	= false;
					foreach(DataGridViewCell cell in this.dataGridView.SelectedCells){
						ZoneDataEdit data	= GetDataGridViewZoneData(cell.RowIndex);
						// One warning covers the whole selection if any entry's old or current
						// name is in use; cancelling aborts the delete.
						if(!string.IsNullOrEmpty(data.OldName) && names.Contains(data.OldName) || !string.IsNullOrEmpty(data.Name) && names.Contains(data.Name)){
							hasExist	= true;
							break;
						}
					}
					if(hasExist){
						if(MessageBox.Show("図面に配置された、この名称のゾーンはすべて削除されます。\nゾーンを削除しますか？", "ゾーンの削除", MessageBoxButtons.OKCancel) != DialogResult.OK)return;
					}
				}
				int	lastIndex = 0;
				// Flags every selected entry; lastIndex ends as the row of the last cell
				// enumerated.
				foreach(DataGridViewCell cell in this.dataGridView.SelectedCells){
					lastIndex	= cell.RowIndex;
					ZoneDataEdit zoneData = GetDataGridViewZoneData(cell.RowIndex);
					zoneData.Deleted	= true;
				}
				int index	= this.dataGridView.RowCount-1;
				// Removes rows from the bottom up so indexes still to be visited stay valid.
				for(; index >= 0; index--){
					ZoneDataEdit zoneData = GetDataGridViewZoneData(index);
					if(zoneData.Deleted){
						this.dataGridView.Rows.RemoveAt(index);
					}
				}
				// Clamps the reselect position, e.g. deleting row 2 of 3 leaves 2 rows, so row 1
				// is selected.
				if(lastIndex >= this.dataGridView.RowCount){
					lastIndex	= this.dataGridView.RowCount - 1;
				}
				if(lastIndex >= 0){
					this.dataGridView[0, lastIndex].Selected = true;
					this.dataGridView.Focus();
				}
				SetButtonEnabled();
			}
		}

		/// <summary>
		/// 値:他の行をクリックした
		/// </summary>
		private void dataGridView_CellEnter(object sender, DataGridViewCellEventArgs e){
			// Moving between cells refreshes the delete button's state.
			SetButtonEnabled();
		}

		/// <summary>
		/// 種類：名前変更ボタンが押された
		/// </summary>
		private void flatButtonEditName_ButtonClick(object sender, EventArgs e){
			// The current name is removed from the forbidden list, so confirming it unchanged is
			// accepted.
			ZoneCategoryEdit category = this.Category;
			StringCollection exists	= this.zoneSetting.GetCategoryUsingNames();
			exists.Remove(category.Name);
			string	result = null;
			string	item = "種類";
			if(NameInputDialog.Show("名前の変更", item, category.Name, exists, ref result) == DialogResult.OK){
				// Only Name changes; OldName, used for the usage checks, is left as is. The combo
				// is then rebuilt and the category reselected.
				category.Name	= result;
				SetComboBox();
				CategoryName	= result;
			}
		}

		/// <summary>
		/// 種類：コピーボタンが押された
		/// </summary>
		private void flatButtonCopy_ButtonClick(object sender, EventArgs e){
			//種類を追加
			ZoneCategoryEdit option;
			string	result = "";
			StringCollection exists	= this.zoneSetting.GetCategoryUsingNames();
			ZoneCategoryEdit selectOption	= this.Category;
			// Suggests the current name plus a copy suffix. On OK, a clone with its edit data
			// cleared is added as a new category.
			string iRo		= " - コピー";
			string item = "種類";
			if(NameInputDialog.Show("ゾーン種類の追加", item, selectOption.Name + iRo, exists, ref result) == DialogResult.OK){
				option	= selectOption.Clone() as ZoneCategoryEdit;
				option.ClearEditData();
				option.Name = result;
				this.zoneSetting.Add(option);
				//種類の追加
				SetComboBox();
				CategoryName = result;
			}
		}
		/// <summary>
		/// 種類:削除ボタンが押された
		/// </summary>
		private void flatButtonCategoryDel_ButtonClick(object sender, EventArgs e){
			// Remembered so the selection can stay near the same position after the rebuild.
			int	index = comboBoxWithHeadlineCategory.SelectedIndex;
			ZoneCategoryEdit category = this.Category;
			if(category != null){
				// The message warns about removing placed zones when the old or current name
				// appears in usedDic; either way cancelling aborts.
				if(!string.IsNullOrEmpty(category.OldName) && usedDic.ContainsKey(category.OldName) || !string.IsNullOrEmpty(category.Name) && usedDic.ContainsKey(category.Name)){
					if(MessageBox.Show("図面に配置された、この種類のゾーンはすべて削除されます。\nゾーンを削除しますか？", "ゾーン種類の削除", MessageBoxButtons.OKCancel) != DialogResult.OK)return;
				}else{
					if(MessageBox.Show("ゾーン種類を削除しますか？", "ゾーン種類の削除", MessageBoxButtons.OKCancel) != DialogResult.OK)return;
				}
				//表示変更通知を発生させないように仮に処理を変更
				beforeComboIndex			= -1;
				//編集ではなく削除フラグを立てる
				category.Deleted = true;
				//表示変更通知を再開
				SetComboBox();
				//選択位置を修正
				if(index >= comboBoxWithHeadlineCategory.Items.Count)index = comboBoxWithHeadlineCategory.Items.Count - 1;
				// Reselects the same position or the new last item, e.g. deleting item 2 of 3
				// selects item 1; an empty combo leaves none.
				if(index >= 0)comboBoxWithHeadlineCategory.SelectedIndex = index;
				SetButtonEnabled();
			}
		}

		/// <summary>
		/// すべてをマスタから読み込む
		/// </summary>
		private void ToolStripMenuItemLoadMaster_Click(object sender, EventArgs e){
			// Nothing changes unless the user answers Yes and the defaults file loads.
			DialogResult result	= MessageBox.ShowInformationYesNo("現在の内容を破棄し、すべての種類を図面の初期値から読み込みます。", "「図面の初期値」から読み込む");
			if(result != DialogResult.Yes)return;
			ZoneSetting	master	= new ZoneSetting();
			string fileName	= "ZoneSetting.dat";
			if(master.Load(Application.Directories.LocalDataFiles + fileName)){
				// The selected name is kept so it can be reselected, or the first item is selected
				// if it no longer exists.
				string	categoryName	= this.CategoryName;
				// The room category is kept across the reload, or recreated if it was missing,
				// because the defaults file does not store it. The board territory category is
				// kept for the same reason.
				ZoneCategory	roomCategory	= this.zoneSetting.GetRoomCategory();
				ZoneCategory	boardTerritoryCategory	= this.zoneSetting.GetBoardTerritoryCategory();
				this.zoneSetting.Clear();
				if(roomCategory == null){
					this.zoneSetting.AddRoomCategory();
				}else{
					this.zoneSetting.Add(roomCategory);
				}
				if(boardTerritoryCategory != null){
					this.zoneSetting.Add(boardTerritoryCategory);
				}
				// After the defaults are merged in, ToDataEdit prepares the merged categories for
				// editing before the rebuild.
				this.zoneSetting.Marge(master, false);
				this.zoneSetting.ToDataEdit();
				SetComboBox();
				this.CategoryName	= categoryName;
			}
		}
		/// <summary>
		/// すべてをマスタに書き込む
		/// </summary>
		private void ToolStripMenuItemSaveMaster_Click(object sender, EventArgs e){
			DialogResult	result	= MessageBox.ShowInformationYesNo("図面の初期値の内容をすべて破棄し、すべての種類を図面の初期値に保存します。", "「図面の初期値」に保存する");
			if(result != DialogResult.Yes)return;
			new ZoneSetting();
			// Saves the grid into the shown category first, so the written defaults include
			// pending edits.
			UpdateCategory();
			// A clone with the two special categories removed by key is written, so the working
			// setting keeps them.
			ZoneSetting zoneSetting = this.zoneSetting.Clone();
			zoneSetting.Remove("___ROOM___");
			zoneSetting.Remove("___BOARDTERRITORY___");
			string	fileName	= "ZoneSetting.dat";
			zoneSetting.Save(Application.Directories.LocalDataFiles + fileName);
		}
		/// <summary>
		/// 選択している種類を外部から読み込む
		/// </summary>
		private void LoadToolStripMenuItem_Click(object sender, EventArgs e){
			OpenFileDialog	dialog = new OpenFileDialog();
			// Starts in the last folder remembered under this parameter.
			dialog.InitialDirectory	= Application.Parameters.GetDirectory("ZoneSetting.SaveFolder");
			dialog.Filter			= "ゾーン定義ファイル (*.RebroZoneDefine)|*.RebroZoneDefine";
			dialog.RestoreDirectory	= true;
			dialog.Multiselect		= false;
			dialog.Title			= "ゾーン定義の読み込み";
			if(Application.ModalDialog.Show(dialog) != DialogResult.OK)return;
			ZoneCategoryEdit category	= new ZoneCategoryEdit();
			// The folder is remembered only after a successful load; a failed load shows an error.
			if(category.Load(dialog.FileName)){
				//保存場所のディレクトリを記憶する
				Application.Parameters.set_String("ZoneSetting.SaveFolder", Path.GetDirectoryName(dialog.FileName));
				
				// Asks only when a non-deleted category has the same name; a deleted one is
				// replaced without asking, and cancelling aborts.
				if(zoneSetting.Contains(category.Name)){
					ZoneCategoryEdit	option	= zoneSetting[category.Name] as ZoneCategoryEdit;
					if(option != null && !option.Deleted){
						if(MessageBox.Show("同じ名前のゾーン種類があります。上書きしますか？", "ゾーン定義の読み込み", MessageBoxButtons.OKCancel) == DialogResult.Cancel)return;
					}
				}
				category.ToDataEdit();
				// An existing category of that name absorbs the loaded one; otherwise the loaded
				// category is added. The list is then rebuilt and the category selected.
				if(zoneSetting[category.Name] is ZoneCategoryEdit exists){
					exists.Marge(category, true);
				}else{
					this.zoneSetting.Add(category);
				}
				//リストの再構築
				SetComboBox();
				CategoryName	= category.Name;
			}else{
				MessageBox.ShowError("指定されたゾーン定義ファイルが読み込めませんでした。");
			}
		}
		/// <summary>
		/// 選択している種類を外部に書き込む
		/// </summary>
		private void SaveToolStripMenuItem_Click(object sender, EventArgs e){
			// Flushes the grid into the shown category before writing it.
			UpdateCategory();
			SaveFileDialog dialog	= new SaveFileDialog();
			dialog.InitialDirectory	= Application.Parameters.GetDirectory("ZoneSetting.SaveFolder");
			dialog.Filter			= "ゾーン定義ファイル (*.RebroZoneDefine)|*.RebroZoneDefine";
			dialog.RestoreDirectory	= true;
			dialog.DefaultExt		= "RebroZoneDefine";
			// The default name is today's date in yyMMdd form followed by the category name, made
			// unique within the start folder.
			dialog.FileName			= DateTime.Today.ToString("yyMMdd") + CategoryName;
			dialog.FileName			= StringConvert.GetUniqueFileName(dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt);
			dialog.Title			= "ゾーン定義の保存";
			if(Application.ModalDialog.Show(dialog) != DialogResult.OK)return;
			// Only the selected category is written; the folder is remembered on success.
			if(Category.Save(dialog.FileName)){
				//保存場所のディレクトリを記憶する
				Application.Parameters.set_String("ZoneSetting.SaveFolder", Path.GetDirectoryName(dialog.FileName));
			}else{
				MessageBox.ShowError("ゾーン定義ファイルに保存できませんでした。");
			}
		}

		/// <summary>
		/// 種類ドロップダウンメニュー表示
		/// </summary>
		private void addSetButton_DropDownButtonClick(object sender, EventArgs e){
			// Opens the category menu just below the split button.
			SplitFlatButton button = this.addSetButton;
			this.contextMenuStripCategory.Show(button, 0, this.addSetButton.Height);
		}

		/// <summary>
		/// Selection changes refresh the delete button, which needs a selected cell.
		/// </summary>
		private void dataGridView_SelectionChanged(object sender, EventArgs e){
			SetButtonEnabled();
		}
	}
}
