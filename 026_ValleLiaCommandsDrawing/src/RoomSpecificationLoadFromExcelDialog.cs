/*
 * A dialog that pairs the items of a room specification setting with titles read from an Excel
 * workbook or another reference file, in one of two modes. The constructor fixes the mode and
 * layout, and Initialize builds the grid columns and one row per setting item. OnFormClosing
 * checks the classification name before an OK close in Reference mode. The caller then reads the
 * result through GetLoadTitlePairDict, GetSelectedTitleList or GetRoomSpecificationSetting. The
 * path button reloads a chosen file and rebuilds the grid through Initialize. The propertyData and
 * setting fields carry the loaded data between these calls, and noEvent stops cell-change handling
 * from re-entering itself.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Tools.RoomSpecificationData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PropertyData = ValleLia.Tools.RoomSpecificationData.PropertyData;
using RoomSpecificationProperties = ValleLia.Tools.RoomSpecificationData.RoomSpecificationProperties;
using RoomSpecification = ValleLia.Entities.Drawing.RoomSpecification;

namespace ValleLia.Commands.Drawing
{
	public partial class RoomSpecificationLoadFromExcelDialog : Form
	{
		/// <summary>
		/// Load shows the title, kind and a drop-down of file titles per item; Reference shows a
		/// check column, the classification/path panel and row moving instead.
		/// </summary>
		public enum Mode
		{
			Load = 0,
			Reference = 1
		};

		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		/// <summary>
		/// Its columns are added in code with fixed indexes (0 check, 1 title, 2 kind, 3 file
		/// title, 4 file value), and every handler and getter reads cells by these numbers.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView itemDataGridView;
		private System.Windows.Forms.CheckBox ignoreFilterCheckBox;
		private ValleLia.Forms.Controls.FlatButton downButton;
		private ValleLia.Forms.Controls.FlatButton upButton;
		private System.Windows.Forms.Panel panel1;
		private ValleLia.Forms.Controls.FlatButton flatButtonChangePath;
		private ValleLia.Forms.Controls.ValueBox textBoxReferenceFilePath;
		private System.Windows.Forms.RadioButton radioButtonAbsolute;
		private System.Windows.Forms.RadioButton radioButtonRelative;
		private ValleLia.Forms.Controls.ValueBox classificationValueBox;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// イベント抑止フラグ
		/// </summary>
		private bool noEvent;

		/// <summary>
		/// ダイアログのモード
		/// </summary>
		private Mode mode;

		/// <summary>
		/// ドキュメント
		/// </summary>
		private ValleLia.Databases.Document document;

		/// <summary>
		/// 読み込まれたExcelからとれたプロパティ。
		/// </summary>
		private PropertyData propertyData;

		/// <summary>
		/// 設定
		/// </summary>
		private ValleLia.Tools.RoomSpecificationSetting setting;

		/// <summary>
		/// 使用済み参照設定のタイトルリストです。
		/// </summary>
		private StringCollection usedClassificationNames;

		/// <summary>
		/// B-Loop参照設定の場合、変更前の参照設定分類名を取得・設定します。
		/// </summary>
		public string BfClassificationName;

		/// <summary>
		/// Chains to the two-argument constructor first, then keeps the names already taken;
		/// without this overload the list stays null and OnFormClosing skips the duplicate check.
		/// </summary>
		public RoomSpecificationLoadFromExcelDialog(
			Mode mode, ValleLia.Databases.Document document, string[] usedClassificationNames) :
			this(mode, document)
		{
			this.usedClassificationNames = new StringCollection();
			this.usedClassificationNames.AddRange(usedClassificationNames);
		}

		public RoomSpecificationLoadFromExcelDialog(Mode mode, ValleLia.Databases.Document document)
		{
			InitializeComponent();

			// The designer leaves the border at None, so it is made sizable here, and the designed
			// size becomes the minimum size the user can shrink to.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			System.Drawing.Size tmpMinSize = this.Size;
			this.MinimumSize = tmpMinSize;

			DpiHelper.SetupDefaultFont(this);

			this.mode = mode;
			this.document = document;

			if (mode == Mode.Reference)
			{
				//入力場所とタイトル表示名のペアを指定しない場合の設定
				ignoreFilterCheckBox.Visible = false;
			}
			else
			{
				//参照モードでない場合の設定
				this.panel1.Visible = false;
				this.upButton.Visible = false;
				this.downButton.Visible = false;

				// In Load mode the hidden panel's space is handed to the grid: it moves up by the
				// panel height and grows by the same amount, e.g. panel height 80 with the grid at
				// y 120 and height 200 gives y 40 and height 280.
				System.Drawing.Point tmpPoint = this.itemDataGridView.Location;
				tmpPoint = this.itemDataGridView.Location;
				int yposition = tmpPoint.Y - this.panel1.Height;
				System.Drawing.Point tmpPoint1 = new System.Drawing.Point(tmpPoint.X, yposition);
				this.itemDataGridView.Location = tmpPoint1;
				int itemDataGridViewHeight = this.itemDataGridView.Height;
				int height = this.panel1.Height + itemDataGridViewHeight;
				System.Drawing.Size tmpSize = new System.Drawing.Size(this.itemDataGridView.Width, height);
				this.itemDataGridView.Size = tmpSize;
			}
		}

		/// <summary>
		/// Disposes the designer's component container when disposing from code, then lets the base
		/// form release the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-style setup: it applies localized resources, wires the grid, path button and
		/// radio button events, and links the up/down buttons to the grid's row moving.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationLoadFromExcelDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.itemDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.ignoreFilterCheckBox = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.classificationValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.flatButtonChangePath = new ValleLia.Forms.Controls.FlatButton();
			this.textBoxReferenceFilePath = new ValleLia.Forms.Controls.ValueBox();
			this.radioButtonAbsolute = new System.Windows.Forms.RadioButton();
			this.radioButtonRelative = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.itemDataGridView)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.CausesValidation = false;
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
			// itemDataGridView
			// 
			resources.ApplyResources(this.itemDataGridView, "itemDataGridView");
			this.itemDataGridView.AllowDrop = true;
			this.itemDataGridView.AllowUserToAddRows = false;
			this.itemDataGridView.AllowUserToDeleteRows = false;
			this.itemDataGridView.AllowUserToResizeRows = false;
			this.itemDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.itemDataGridView.DisplayDisabled = false;
			this.itemDataGridView.Name = "itemDataGridView";
			this.itemDataGridView.RowHeadersVisible = false;
			this.itemDataGridView.RowsDownButton = this.downButton;
			this.itemDataGridView.RowsUpButton = this.upButton;
			this.itemDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.itemDataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.ItemDataGridView_NotSelectColumnCellClick);
			this.itemDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.ItemDataGridView_CellValueChanged);
			// 
			// downButton
			// 
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.BackColor = System.Drawing.SystemColors.Control;
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			this.downButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// upButton
			// 
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.BackColor = System.Drawing.SystemColors.Control;
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			this.upButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// ignoreFilterCheckBox
			// 
			resources.ApplyResources(this.ignoreFilterCheckBox, "ignoreFilterCheckBox");
			this.ignoreFilterCheckBox.Name = "ignoreFilterCheckBox";
			this.ignoreFilterCheckBox.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.classificationValueBox);
			this.panel1.Controls.Add(this.flatButtonChangePath);
			this.panel1.Controls.Add(this.textBoxReferenceFilePath);
			this.panel1.Controls.Add(this.radioButtonAbsolute);
			this.panel1.Controls.Add(this.radioButtonRelative);
			this.panel1.Name = "panel1";
			// 
			// classificationValueBox
			// 
			resources.ApplyResources(this.classificationValueBox, "classificationValueBox");
			this.classificationValueBox.Name = "classificationValueBox";
			// 
			// flatButtonChangePath
			// 
			resources.ApplyResources(this.flatButtonChangePath, "flatButtonChangePath");
			this.flatButtonChangePath.FlatStyle = false;
			this.flatButtonChangePath.Name = "flatButtonChangePath";
			this.flatButtonChangePath.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonChangePath.ButtonClick += new System.EventHandler(this.FlatButtonChangePath_ButtonClick);
			// 
			// textBoxReferenceFilePath
			// 
			resources.ApplyResources(this.textBoxReferenceFilePath, "textBoxReferenceFilePath");
			this.textBoxReferenceFilePath.Name = "textBoxReferenceFilePath";
			this.textBoxReferenceFilePath.ReadOnly = true;
			this.textBoxReferenceFilePath.ShowToolTipWhenOverflow = true;
			// 
			// radioButtonAbsolute
			// 
			resources.ApplyResources(this.radioButtonAbsolute, "radioButtonAbsolute");
			this.radioButtonAbsolute.Checked = true;
			this.radioButtonAbsolute.Name = "radioButtonAbsolute";
			this.radioButtonAbsolute.TabStop = true;
			this.radioButtonAbsolute.UseVisualStyleBackColor = true;
			this.radioButtonAbsolute.CheckedChanged += new System.EventHandler(this.RadioButtonAbsolute_CheckedChanged);
			// 
			// radioButtonRelative
			// 
			resources.ApplyResources(this.radioButtonRelative, "radioButtonRelative");
			this.radioButtonRelative.Name = "radioButtonRelative";
			this.radioButtonRelative.UseVisualStyleBackColor = true;
			this.radioButtonRelative.CheckedChanged += new System.EventHandler(this.RadioButtonRelative_CheckedChanged);
			// 
			// RoomSpecificationLoadFromExcelDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.ignoreFilterCheckBox);
			this.Controls.Add(this.itemDataGridView);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RoomSpecificationLoadFromExcelDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.itemDataGridView)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// フォームを閉じる前に、入力項目の正当性をチェックします。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Runs the base handling first; the checks below then apply only to an OK close in
			// Reference mode, and any failure cancels the close and selects the name text.
			base.OnFormClosing(e);

			if (this.DialogResult == DialogResult.OK &&
				this.mode == Mode.Reference)
			{
				if (string.IsNullOrEmpty(this.classificationValueBox.Value))
				{
					ValleLia.Application.MessageBox.ShowError("分類名を入力してください。", this.Text);

					e.Cancel = true;
					this.classificationValueBox.SelectAll();

					return;
				}
				else
				{
					// The duplicate check is skipped when the name equals BfClassificationName, so
					// keeping e.g. "A" as "A" passes even if "A" is in the used list; the dot
					// check below still applies.
					if (string.IsNullOrEmpty(BfClassificationName) ||
					   (BfClassificationName != this.classificationValueBox.Value))
					{

						if (usedClassificationNames != null &&
							usedClassificationNames.Contains(this.classificationValueBox.Value))
						{
							ValleLia.Application.MessageBox.ShowError("指定された分類名は既に使用されています。", this.Text);

							e.Cancel = true;
							this.classificationValueBox.SelectAll();

							return;
						}
					}

					// 分類名に使用できない文字をチェック
					string invalidCharacter = ".";
					if (this.classificationValueBox.Value.IndexOf(invalidCharacter) >= 0)
					{
						ValleLia.Application.MessageBox.ShowError($"分類名に'{invalidCharacter}'は使用できません。", this.Text);

						e.Cancel = true;
						this.classificationValueBox.SelectAll();

						return;
					}
				}
			}
		}

		/// <summary>
		/// Only meaningful in Load mode, since the constructor hides this check box in Reference
		/// mode.
		/// </summary>
		public bool IgnoreFilter
		{
			get { return this.ignoreFilterCheckBox.Checked; }
		}

		/// <summary>
		/// Returns without touching the grid when either argument is null. Otherwise it stores the
		/// property data used later by the cell-change handler, and in Reference mode also stores
		/// the setting that GetRoomSpecificationSetting needs.
		/// </summary>
		public void Initialize(
			ValleLia.Tools.RoomSpecificationSetting roomSpecificationSetting,
			PropertyData propertyData,
			CustomPropertySettings customPropertySettings)
		{
			if (roomSpecificationSetting == null ||
				propertyData == null)
			{
				return;
			}

			this.propertyData = propertyData;

			if (this.mode == Mode.Reference)
			{
				this.setting = roomSpecificationSetting;

				if (roomSpecificationSetting.GetReferenceFileType() == ValleLia.Tools.RoomSpecificationSetting.ReferenceFileType.Excel)
				{
					this.Text = "Excelファイルの参照";
				}
				else
				{
					this.Text = "ファイルの参照";
				}
				this.classificationValueBox.Value = roomSpecificationSetting.Classification;
				this.textBoxReferenceFilePath.Value = roomSpecificationSetting.ReferenceFileName;
				// Both radio buttons are set, and each one's CheckedChanged handler may rewrite
				// the path text through UpdateExcelPath.
				this.radioButtonRelative.Checked = roomSpecificationSetting.IsRelativePath;
				this.radioButtonAbsolute.Checked = !roomSpecificationSetting.IsRelativePath;

				this.itemDataGridView.EnabledRowsMoveInsertByDragDrop = true;
				this.itemDataGridView.RowsMove += this.ItemDataGridView_RowsMove;
			}

			// Columns have to exist before rows are added, because each row is added as five
			// positional values.
			this.InitializeItemDataGridViewColumns(roomSpecificationSetting, propertyData);

			this.AddItemDataGridViewRows(roomSpecificationSetting, customPropertySettings);

			// Clears the current cell so the dialog opens with no cell focused.
			this.itemDataGridView.CurrentCell = null;
		}

		/// <summary>
		/// Unchecks every checked row whose column 1 title is in checkOffTitles, e.g. titles
		/// {"Area"} clear only the row titled "Area"; rows already unchecked are skipped.
		/// </summary>
		public void SetCheckOff(string[] checkOffTitles)
		{
			foreach (DataGridViewRow row in this.itemDataGridView.Rows)
			{
				bool isChecked = (bool)row.Cells[0].Value;
				if (!isChecked)
				{
					continue;
				}

				string title = (string)row.Cells[1].Value;
				if (Array.IndexOf(checkOffTitles, title) < 0)
				{
					continue;
				}

				row.Cells[0].Value = false;
			}
		}

		/// <summary>
		/// タイトル表示名とExcelのタイトルのDictinaryを取得します。
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, string> GetLoadTitlePairDict()
		{
			// Maps each row's display title (column 1) to its chosen file title (column 3),
			// whether or not the row is checked; an empty or "指定なし" choice leaves the row out, and
			// a repeated display title keeps the last row's value.
			Dictionary<string, string> retDict = new();

			foreach (DataGridViewRow row in this.itemDataGridView.Rows)
			{
				string title = (string)row.Cells[1].Value;
				string excelTitle = (string)row.Cells[3].Value;

				if (!string.IsNullOrEmpty(excelTitle) &&
					excelTitle != "指定なし")
				{
					// タイトルを設定
					retDict[title] = excelTitle;
				}
				else
				{
					// セットしない場合、何もしない
				}
			}

			return retDict;
		}

		/// <summary>
		/// Unlike GetLoadTitlePairDict, this reads only checked rows and returns the file titles in
		/// column 3, in grid order, not the display titles.
		/// </summary>
		public List<string> GetSelectedTitleList()
		{
			List<string> titleList = new();

			foreach (DataGridViewRow row in this.itemDataGridView.Rows)
			{
				bool isChecked = (bool)row.Cells[0].Value;
				if (!isChecked)
				{
					continue;
				}

				string excelTitle = (string)row.Cells[3].Value;

				if (!string.IsNullOrEmpty(excelTitle) &&
					excelTitle != "指定なし")
				{
					// リストに追加
					titleList.Add(excelTitle);
				}
				else
				{
					// セットしない場合、何もしない
				}
			}

			return titleList;
		}

		/// <summary>
		/// Reads the file named in the path box again and builds a new setting from the checked
		/// rows. It returns null when the file yields no rooms. This method needs this.setting,
		/// which Initialize stores in Reference mode and the path button also sets.
		/// </summary>
		public ValleLia.Tools.RoomSpecificationSetting GetRoomSpecificationSetting(
			ref RoomSpecificationProperties loadProperties,
			ref List<FloorAndRoomKeyPair> keyPairList,
			ref ValleLia.Tools.Lookup<FloorAndRoomKeyPair, string> partsCodes)
		{
			string savePath = ValleLia.Tools.RoomSpecificationSetting.GetFullExcelPath(this.document, this.textBoxReferenceFilePath.Value);

			// Handed to the Excel reader; every title it holds gets the ThrowError aggregation
			// below. On the non-Excel path it stays empty.
			List<string> excludeTitle = new List<string>();
			if (ValleLia.Tools.RoomSpecificationSetting.GetReferenceFileType(savePath) == ValleLia.Tools.RoomSpecificationSetting.ReferenceFileType.Excel)
			{
				loadProperties =
					RoomSpecification.GetRoomSpecificationPropertiesFromExcel(
					 savePath,
					 excludeTitle);
			}
			else
			{
				loadProperties =
					RoomSpecificationFromBLoop.GetRoomSpecificationPropertiesFromBLoop(savePath);
			}

			if (loadProperties.Count == 0)
			{
				return null;
			}

			keyPairList = new();
			partsCodes = new();
			// Collects every floor/room key that has property data, and records each room's "機器番号"
			// value under its key as a parts code.
			foreach (FloorAndRoomKeyPair key in loadProperties.Keys)
			{
				if (!loadProperties.TryGetPropertyData(key.Floor, key.Room, out PropertyData data))
				{
					continue;
				}

				foreach (string dataTitle in data.Keys)
				{
					if (dataTitle == "機器番号")
					{
						partsCodes.Add(key, data[dataTitle]);
					}
				}
				keyPairList.Add(key);
			}

			ValleLia.Tools.RoomSpecificationSetting retSetting =
				new ValleLia.Tools.RoomSpecificationSetting()
				{
					Classification = classificationValueBox.Value,
					ReferenceFileName = textBoxReferenceFilePath.Value,
					IsRelativePath = radioButtonRelative.Checked
				};

			retSetting.AddKeyItems();

			foreach (string title in this.GetSelectedTitleList())
			{
				RoomSpecificationRoomTextItem roomItem = new(title);
				if (excludeTitle.Contains(title))
				{
					roomItem.AggregateType = RoomSpecificationAggregateType.ThrowError;
				}
				retSetting.AddRoomItem(roomItem);
			}

			// Titles of the earlier setting that the new setting no longer contains are stripped
			// from the loaded properties.
			string[] titles = this.setting.GetRoomItemTitles();
			for(int i = 0; i < titles.Length; i++)
			{
				string title = titles[i];
				if (retSetting.ExistItem(title))
				{
					continue;
				}

				// 後付けの処理
				loadProperties.RemovePropertyDataKey(title);
			}

			// When any parts code was found, the code column is removed from the properties and
			// equipment is switched on with automatic collection off.
			if (partsCodes.Count > 0)
			{
				loadProperties.RemovePropertyDataKey("機器番号");
				retSetting.EnableEquipment = true;
				retSetting.AutoCollectEquipment = false;
			}

			return retSetting;
		}
		/// <summary>
		/// One row an item of the setting, checked: its title, its kind (部屋 or 機器), the file's
		/// title of the same name ("指定なし" when the file has none) and that title's value in the
		/// file.
		/// </summary>
		private void AddItemDataGridViewRows(
			ValleLia.Tools.RoomSpecificationSetting roomSpecificationSetting,
			CustomPropertySettings customPropertySettings)
		{
			for (int i = 0; i < roomSpecificationSetting.Count; i++)
			{
				RoomSpecificationItem item = roomSpecificationSetting[i];
				string type = item is RoomSpecificationEquipmentItem ? "機器" : "部屋";
				string excelTitle = "指定なし";
				string excelValue = "";
				// On a hit, the file title is preset to the item's own title; the ?? below keeps
				// the value cell a string if the lookup leaves null.
				if (this.propertyData != null && this.propertyData.TryGetValue(item.Title, out excelValue))
				{
					excelTitle = item.Title;
				}
				this.itemDataGridView.Rows.Add(true, item.Title, type, excelTitle, excelValue ?? "");
			}
		}


		/// <summary>
		/// Adds the five columns in the index order the rest of the class relies on. Visibility
		/// depends on the mode: the check column shows only in Reference mode, and the title and
		/// kind columns only in Load mode.
		/// </summary>
		private void InitializeItemDataGridViewColumns(
			ValleLia.Tools.RoomSpecificationSetting roomSpecificationSetting,
			PropertyData propertyData)
		{
			DataGridViewCheckBoxColumn checkBoxColum = new DataGridViewCheckBoxColumn();
			checkBoxColum.Name = "checkColumn";
			checkBoxColum.HeaderText = "";
			checkBoxColum.Width = DpiHelper.ToDevice(20);
			checkBoxColum.MinimumWidth = DpiHelper.ToDevice(60);
			checkBoxColum.SortMode = DataGridViewColumnSortMode.NotSortable;
			checkBoxColum.Visible = (this.mode == Mode.Reference);
			this.itemDataGridView.Columns.Add(checkBoxColum);

			this.itemDataGridView.NotSelectColumns = new int[] { 0 };

			DataGridViewCustomTextColumn titleColumn = new DataGridViewCustomTextColumn();
			titleColumn.Name = "titleColumn";
			titleColumn.HeaderText = "タイトル表示名";
			titleColumn.Width = DpiHelper.ToDevice(140);
			titleColumn.MinimumWidth = DpiHelper.ToDevice(60);
			titleColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			titleColumn.Visible = (this.mode == Mode.Load);
			this.itemDataGridView.Columns.Add(titleColumn);

			DataGridViewCustomTextColumn typeColumn = new DataGridViewCustomTextColumn();
			typeColumn.Name = "typeColumn";
			typeColumn.HeaderText = "種類";
			typeColumn.Width = DpiHelper.ToDevice(120);
			typeColumn.MinimumWidth = DpiHelper.ToDevice(60);
			typeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			typeColumn.Visible = (this.mode == Mode.Load);
			this.itemDataGridView.Columns.Add(typeColumn);

			DataGridViewCustomTextColumn excelTitleColumn = new DataGridViewCustomTextColumn();
			excelTitleColumn.Name = "excelTitleColumn";
			// Headers lose the "Excel" wording only in Reference mode with a non-Excel reference
			// file.
			if (this.mode == Mode.Reference && roomSpecificationSetting.GetReferenceFileType() != ValleLia.Tools.RoomSpecificationSetting.ReferenceFileType.Excel)
			{
				excelTitleColumn.HeaderText = "タイトル";
			}
			else
			{
				excelTitleColumn.HeaderText = "Excelのタイトル";
			}
			excelTitleColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			excelTitleColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			excelTitleColumn.ReadOnly = true;

			// サンプルファイルのタイトルをドロップリストに表示する。
			if (this.mode == Mode.Load)
			{
				excelTitleColumn.ShowDropDownButton = true;

				// In Load mode the drop-down offers "指定なし" first, then every title of the sample
				// property data.
				ValueList valueList = new ValueList();
				excelTitleColumn.ValueList = valueList;

				string emptyOrNot = "指定なし";
				valueList.Add(emptyOrNot, emptyOrNot);

				foreach (string key in propertyData.Keys)
				{
					excelTitleColumn.ValueList.Add(key, key);
				}
			}

			this.itemDataGridView.Columns.Add(excelTitleColumn);

			DataGridViewCustomTextColumn excelValueColumn = new DataGridViewCustomTextColumn();
			excelValueColumn.Name = "excelValueColumn";

			if (this.mode == Mode.Reference && roomSpecificationSetting.GetReferenceFileType() != ValleLia.Tools.RoomSpecificationSetting.ReferenceFileType.Excel)
			{
				excelValueColumn.HeaderText = "値";
			}
			else
			{
				excelValueColumn.HeaderText = "Excelの値";
			}
			excelValueColumn.Width = DpiHelper.ToDevice(120);
			excelValueColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.itemDataGridView.Columns.Add(excelValueColumn);
		}

		/// <summary>
		/// Returns early on an empty path. A relative path is only made when the file shares the
		/// document folder's root, and an empty conversion result leaves the text unchanged.
		/// </summary>
		private void UpdateExcelPath(bool toRelative)
		{
			if (string.IsNullOrEmpty(this.textBoxReferenceFilePath.Value))
			{
				return;
			}

			string documentPath = Path.GetDirectoryName(this.document.FileName);

			if (toRelative)
			{
				// 相対パスに変更

				if (StringConvert.IsSameRoot(documentPath, this.textBoxReferenceFilePath.Value))
				{
					string relativePath = StringConvert.MakeRelativePath(documentPath, this.textBoxReferenceFilePath.Value);
					if (!string.IsNullOrEmpty(relativePath))
					{
						this.textBoxReferenceFilePath.Value = relativePath;
					}
				}
			}
			else
			{
				// 絶対パスに変更

				string absolutePath = StringConvert.MakeAbsolutePath(documentPath, this.textBoxReferenceFilePath.Value);
				if (!string.IsNullOrEmpty(absolutePath))
				{
					this.textBoxReferenceFilePath.Value = absolutePath;
				}
			}
		}

		/// <summary>
		/// The chosen folder is saved in Parameters for the next time the dialog opens. A fresh
		/// absolute-path setting then keeps the current classification name, and the file is read
		/// into it. Finally the grid is cleared and Initialize is called again with the first
		/// room's data.
		/// </summary>
		private void FlatButtonChangePath_ButtonClick(object sender, EventArgs e)
		{
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.InitialDirectory = Parameters.GetDirectory("RoomSpecificationLoadFromExcelDialog.ReferenceExcelFolder");
			fileDialog.DefaultExt = "xlsx";
			fileDialog.Filter = "Microsoft Office Excel ブック" + string.Format(" (*.{0})|*.{0}", fileDialog.DefaultExt);
			fileDialog.RestoreDirectory = true;
			fileDialog.Multiselect = false;

			// 参照ダイアログを表示する。
			if (ModalDialog.Show(fileDialog) != DialogResult.OK)
			{
				return;
			}

			string folderPath = System.IO.Path.GetDirectoryName(fileDialog.FileName);
			Parameters.set_String("RoomSpecificationLoadFromExcelDialog.ReferenceExcelFolder", folderPath);

			this.setting = new ValleLia.Tools.RoomSpecificationSetting();
			this.setting.Classification = classificationValueBox.Value;
			this.setting.ReferenceFileName = fileDialog.FileName;
			this.setting.IsRelativePath = false;

			RoomSpecificationData.RoomSpecificationProperties properties = this.SetRoomSpecificationSettingFromExcel(this.setting);

			this.itemDataGridView.Rows.Clear();
			this.itemDataGridView.Columns.Clear();

			ValleLia.Tools.RoomSpecificationSetting tmpSetting = this.setting; 
			// If the file gave no rooms, FirstOrDefault is null, Initialize returns early, and the
			// grid stays empty after the clear above.
			this.Initialize(
				roomSpecificationSetting: tmpSetting,
				propertyData: properties.Values.FirstOrDefault(),
				customPropertySettings: null);
		}

		/// <summary>
		/// Reads an Excel file or another reference file, chosen by the setting's file type. It
		/// adds a room text item to the given setting for every title of every room, except "グループ"
		/// and "機器番号". When there are no rooms, it returns the empty result without adding
		/// anything.
		/// </summary>
		public RoomSpecificationData.RoomSpecificationProperties SetRoomSpecificationSettingFromExcel(
			ValleLia.Tools.RoomSpecificationSetting setting)
		{
			RoomSpecificationData.RoomSpecificationProperties properties = null;

			if (setting.GetReferenceFileType() == ValleLia.Tools.RoomSpecificationSetting.ReferenceFileType.Excel)
			{
				properties =
					RoomSpecification.GetRoomSpecificationPropertiesFromExcel(
						setting.GetFullExcelPath(this.document),
						null);
			}
			else
			{
				properties =
					RoomSpecificationFromBLoop.GetRoomSpecificationPropertiesFromBLoop(
						setting.GetFullExcelPath(this.document));

			}

			if (properties.Count == 0)
			{
				return properties;
			}

			foreach (FloorAndRoomKeyPair floorAndRoomKey in properties.Keys)
			{
				if (!properties.TryGetPropertyData(floorAndRoomKey.Floor, floorAndRoomKey.Room, out RoomSpecificationData.PropertyData propertyData))
				{
					continue;
				}

				foreach (string title in propertyData.Keys)
				{
					if (title == "グループ" ||
						title == "機器番号")
					{
						continue;
					}

					setting.AddRoomItem(new RoomSpecificationRoomTextItem(title));
				}
			}

			return properties;
		}

		/// <summary>
		/// Runs whenever this button's Checked state changes in either direction, not only when it
		/// becomes checked.
		/// </summary>
		private void RadioButtonRelative_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateExcelPath(toRelative: true);
		}

		private void RadioButtonAbsolute_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateExcelPath(toRelative: false);
		}

		/// <summary>
		/// For a change in any column, the value cell (4) is refreshed from the row's file title
		/// (3), or blanked if that title is not in the loaded data.
		/// </summary>
		private void ItemDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (this.noEvent)
			{
				return;
			}

			// Excelのタイトルの値を変更したら右側に最初に見つけた値を表示する。
			string text = (string)this.itemDataGridView[3, e.RowIndex].Value;
			if (!string.IsNullOrEmpty(text) && propertyData.ContainsKey(text))
			{
				this.itemDataGridView[4, e.RowIndex].Value = propertyData[text];
			}
			else
			{
				// タイトル無ければブランクを表示
				string textValue = "";
				this.itemDataGridView[4, e.RowIndex].Value = textValue;
			}

			// In Reference mode a check change is copied to the other selected rows. noEvent is
			// set around the copy so that those writes do not run this handler again.
			if (this.mode == Mode.Reference &&
				e.ColumnIndex == 0)
			{
				this.noEvent = true;

				bool isChecked = (bool)this.itemDataGridView[e.ColumnIndex, e.RowIndex].Value;
				for (int i = 0; i < this.itemDataGridView.SelectedRows.Count; i++)
				{
					if (this.itemDataGridView.SelectedRows[i].Index != e.RowIndex)
					{
						this.itemDataGridView.SelectedRows[i].Cells[0].Value = isChecked;
					}
				}

				this.noEvent = false;
			}
		}

		/// <summary>
		/// Excelのデータ行と同じ場所への挿入のみ可能とする。
		/// </summary>
		private void ItemDataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
		{
			// Only the first moved row is looked at, and its neighbour in the drag direction
			// becomes the target, e.g. source 3 dragged to 6 checks row 4.
			int sourceRowIndex = e.RowIndexes[0];
			int targetRowIndex;
			if (sourceRowIndex < e.TargetRowIndex)
			{
				targetRowIndex = sourceRowIndex + 1;
			}
			else
			{
				targetRowIndex = sourceRowIndex - 1;
			}

			// 範囲無しの場合は不許可
			if (sourceRowIndex < 0 ||
				targetRowIndex < 0)
			{
				e.RowsMove = false;

				return;
			}

			// The move is refused when that neighbour has a non-empty value in column 2.
			if (!string.IsNullOrEmpty((string)this.itemDataGridView[2, targetRowIndex].Value))
			{
				e.RowsMove = false;

				return;
			}
		}

		/// <summary>
		/// チェックのついていない列がクリックされたときに呼び出されます。
		/// 選択されている複数の行がある場合、データの状態を他の行にも反映させます。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ItemDataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Ignores header clicks, out-of-range rows and any button other than the left one.
			if (e.RowIndex < 0 ||
				e.RowIndex >= this.itemDataGridView.Rows.Count ||
				e.Button != MouseButtons.Left)
			{
				return;
			}

			// クリックされた行と列から、セルを取得する。
			DataGridViewCell nc = this.itemDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];

			// チェックされていない場合はチェックを付ける。
			// チェックされている場合はチェックを外す。
			bool isChecked = !(bool)nc.Value;

			// 選択行が２つ以上、かつ今クリックした行が選択行の中に含まれている場合は、
			// 全ての選択行の入力データを同じ状態にする。
			if (this.itemDataGridView.SelectedRows.Count >= 2 &&
				this.itemDataGridView.SelectedRows.Contains(nc.OwningRow))
			{
				foreach (DataGridViewRow row in this.itemDataGridView.SelectedRows)
				{
					row.Cells[0].Value = isChecked;
				}
			}
			else
			{
				// 以下はクリックされた行が一つの場合

				this.itemDataGridView.ClearSelection();
				nc.Value = isChecked;
				nc.OwningRow.Selected = true;
			}
		}
	}
}
