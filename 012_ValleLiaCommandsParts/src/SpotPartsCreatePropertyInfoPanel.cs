using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 登録位置情報パネル
	/// </summary>
	public class SpotPartsCreatePropertyInfoPanel
		: UserControl
		, IMoveFocusByEnterKey
	{
		#region コンポーネント

		/// <summary>
		/// 外形情報グループボックス
		/// </summary>
		private GroupBox groupBox1;

		/// <summary>
		/// プロパティ下移動ボタン
		/// </summary>
		private FlatButton buttonPropertyDown;

		/// <summary>
		/// 中分類テキストボックス
		/// </summary>
		private TextBoxWithHeadline textBoxPartsSubCode;

		/// <summary>
		/// 大分類テキストボックス
		/// </summary>
		private TextBoxWithHeadline textBoxPartsCode;

		/// <summary>
		/// プロパティ上移動ボタン
		/// </summary>
		private FlatButton buttonPropertyUp;

		/// <summary>
		/// プロパティ削除ボタン
		/// </summary>
		private Button buttonPropertyDelete;

		/// <summary>
		/// プロパティ編集ボタン
		/// </summary>
		private Button buttonPropertyEdit;

		/// <summary>
		/// プロパティ追加ボタン
		/// </summary>
		private Button buttonPropertyAdd;

		/// <summary>
		/// プロパティ一覧ビュー
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridViewProperty;

		/// <summary>
		/// The grid holds these columns in the order Column3, Column5, Column2, Column4, Column1,
		/// Column6, and all code reaches them by index 0–5: key, unit, title shown and edited
		/// through the dialogs, value, stem info code, and the info name looked up from that code.
		/// </summary>
		private DataGridViewTextBoxColumn Column3;
		private DataGridViewTextBoxColumn Column5;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column4;

		private DataGridViewTextBoxColumn Column1;
		private DataGridViewTextBoxColumn Column6;
		private Button buttonItemDataReset;
		private TextBoxWithHeadline textBoxPartsName;
		private TextBoxWithHeadline textBoxPartsNo;

		/// <summary>
		/// 必要なデザイナー変数です
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region 変数

		/// <summary>
		/// 登録部材品目
		/// </summary>
		private PartsItem partsItem = null;

		/// <summary>
		/// Set by the mouse-move handler when the pointer is over the button strip at the right of
		/// a link cell, and read by the next click to choose between editing the cell and opening
		/// the link.
		/// </summary>
		private bool onButton = false;

		#endregion

		#region 初期化

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SpotPartsCreatePropertyInfoPanel()
		{
			try
			{
				InitializeComponent();

				// Runs the selection handler once with no selection so the edit, delete and arrow
				// buttons start in their proper enabled state.
				dataGridViewProperty_SelectionChanged(null, null);
			}
			catch
			{
				// A failed construction releases what was already created before the exception is
				// rethrown to the caller.
				base.Dispose(true);
				throw;
			}

		}

		/// <summary>
		/// リソースをクリーンアップします。
		/// </summary>
		void DisposeComponents()
		{
			if(components != null)
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCreatePropertyInfoPanel));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.buttonPropertyDown = new ValleLia.Forms.Controls.FlatButton();
			this.textBoxPartsSubCode = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxPartsCode = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.buttonPropertyUp = new ValleLia.Forms.Controls.FlatButton();
			this.buttonPropertyDelete = new System.Windows.Forms.Button();
			this.buttonPropertyEdit = new System.Windows.Forms.Button();
			this.buttonPropertyAdd = new System.Windows.Forms.Button();
			this.dataGridViewProperty = new ValleLia.Forms.Controls.DataGridView();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buttonItemDataReset = new System.Windows.Forms.Button();
			this.textBoxPartsName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxPartsNo = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewProperty)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.buttonPropertyDown);
			this.groupBox1.Controls.Add(this.textBoxPartsSubCode);
			this.groupBox1.Controls.Add(this.textBoxPartsCode);
			this.groupBox1.Controls.Add(this.buttonPropertyUp);
			this.groupBox1.Controls.Add(this.buttonPropertyDelete);
			this.groupBox1.Controls.Add(this.buttonPropertyEdit);
			this.groupBox1.Controls.Add(this.buttonPropertyAdd);
			this.groupBox1.Controls.Add(this.dataGridViewProperty);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// buttonPropertyDown
			// 
			resources.ApplyResources(this.buttonPropertyDown, "buttonPropertyDown");
			this.buttonPropertyDown.ButtonImageKey = "ArrowDown";
			this.buttonPropertyDown.FlatStyle = false;
			this.buttonPropertyDown.Name = "buttonPropertyDown";
			this.buttonPropertyDown.ShowImage = true;
			this.buttonPropertyDown.ShowText = false;
			// 
			// textBoxPartsSubCode
			// 
			resources.ApplyResources(this.textBoxPartsSubCode, "textBoxPartsSubCode");
			this.textBoxPartsSubCode.MaxLength = 32766;
			this.textBoxPartsSubCode.Name = "textBoxPartsSubCode";
			// 
			// textBoxPartsCode
			// 
			resources.ApplyResources(this.textBoxPartsCode, "textBoxPartsCode");
			this.textBoxPartsCode.MaxLength = 32766;
			this.textBoxPartsCode.Name = "textBoxPartsCode";
			// 
			// buttonPropertyUp
			// 
			resources.ApplyResources(this.buttonPropertyUp, "buttonPropertyUp");
			this.buttonPropertyUp.ButtonImageKey = "ArrowUp";
			this.buttonPropertyUp.FlatStyle = false;
			this.buttonPropertyUp.Name = "buttonPropertyUp";
			this.buttonPropertyUp.ShowImage = true;
			this.buttonPropertyUp.ShowText = false;
			// 
			// buttonPropertyDelete
			// 
			resources.ApplyResources(this.buttonPropertyDelete, "buttonPropertyDelete");
			this.buttonPropertyDelete.Name = "buttonPropertyDelete";
			this.buttonPropertyDelete.UseVisualStyleBackColor = true;
			this.buttonPropertyDelete.Click += new System.EventHandler(this.buttonPropertyDelete_Click);
			// 
			// buttonPropertyEdit
			// 
			resources.ApplyResources(this.buttonPropertyEdit, "buttonPropertyEdit");
			this.buttonPropertyEdit.Name = "buttonPropertyEdit";
			this.buttonPropertyEdit.UseVisualStyleBackColor = true;
			this.buttonPropertyEdit.Click += new System.EventHandler(this.buttonPropertyEdit_Click);
			// 
			// buttonPropertyAdd
			// 
			resources.ApplyResources(this.buttonPropertyAdd, "buttonPropertyAdd");
			this.buttonPropertyAdd.Name = "buttonPropertyAdd";
			this.buttonPropertyAdd.UseVisualStyleBackColor = true;
			this.buttonPropertyAdd.Click += new System.EventHandler(this.buttonPropertyAdd_Click);
			// 
			// dataGridViewProperty
			// 
			resources.ApplyResources(this.dataGridViewProperty, "dataGridViewProperty");
			this.dataGridViewProperty.AllowDrop = true;
			this.dataGridViewProperty.AllowUserToAddRows = false;
			this.dataGridViewProperty.AllowUserToDeleteRows = false;
			this.dataGridViewProperty.AllowUserToResizeRows = false;
			this.dataGridViewProperty.BackgroundColor = System.Drawing.Color.White;
			this.dataGridViewProperty.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewProperty.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column3,
            this.Column5,
            this.Column2,
            this.Column4,
            this.Column1,
            this.Column6});
			this.dataGridViewProperty.DisplayDisabled = false;
			this.dataGridViewProperty.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridViewProperty.MultiSelect = false;
			this.dataGridViewProperty.Name = "dataGridViewProperty";
			this.dataGridViewProperty.RowHeadersVisible = false;
			this.dataGridViewProperty.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			this.dataGridViewProperty.RowsDownButton = this.buttonPropertyDown;
			this.dataGridViewProperty.RowsUpButton = this.buttonPropertyUp;
			this.dataGridViewProperty.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dataGridViewProperty.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewProperty_CellMouseClick);
			this.dataGridViewProperty.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewProperty_CellMouseDoubleClick);
			this.dataGridViewProperty.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewProperty_CellMouseLeave);
			this.dataGridViewProperty.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewProperty_CellMouseMove);
			this.dataGridViewProperty.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridViewProperty_CellPainting);
			this.dataGridViewProperty.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewProperty_CellValueChanged);
			this.dataGridViewProperty.SelectionChanged += new System.EventHandler(this.dataGridViewProperty_SelectionChanged);
			// 
			// Column3
			// 
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			// 
			// Column5
			// 
			resources.ApplyResources(this.Column5, "Column5");
			this.Column5.Name = "Column5";
			this.Column5.ReadOnly = true;
			// 
			// Column2
			// 
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column4
			// 
			this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column1
			// 
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column6
			// 
			this.Column6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column6, "Column6");
			this.Column6.Name = "Column6";
			this.Column6.ReadOnly = true;
			this.Column6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// buttonItemDataReset
			// 
			resources.ApplyResources(this.buttonItemDataReset, "buttonItemDataReset");
			this.buttonItemDataReset.Name = "buttonItemDataReset";
			this.buttonItemDataReset.UseVisualStyleBackColor = true;
			this.buttonItemDataReset.Click += new System.EventHandler(this.buttonItemDataReset_Click);
			// 
			// textBoxPartsName
			// 
			resources.ApplyResources(this.textBoxPartsName, "textBoxPartsName");
			this.textBoxPartsName.MaxLength = 32766;
			this.textBoxPartsName.Name = "textBoxPartsName";
			// 
			// textBoxPartsNo
			// 
			resources.ApplyResources(this.textBoxPartsNo, "textBoxPartsNo");
			this.textBoxPartsNo.MaxLength = 32766;
			this.textBoxPartsNo.Name = "textBoxPartsNo";
			// 
			// SpotPartsCreatePropertyInfoPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonItemDataReset);
			this.Controls.Add(this.textBoxPartsName);
			this.Controls.Add(this.textBoxPartsNo);
			this.Controls.Add(this.groupBox1);
			this.Name = "SpotPartsCreatePropertyInfoPanel";
			this.SizeChanged += new System.EventHandler(this.SpotPartsCreatePropertyInfoPanel_SizeChanged);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewProperty)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		#region プロパティ

		/// <summary>
		/// 名称
		/// </summary>
		public string PartsName
		{
			get
			{
				// GC.KeepAlive(this) at the end of this and the other members keeps the control
				// reachable until that point.
				var result = textBoxPartsName.Text;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				textBoxPartsName.Text = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 型番
		/// </summary>
		public string PartsNo
		{
			get
			{
				var result = textBoxPartsNo.Text;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				textBoxPartsNo.Text = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 大分類
		/// </summary>
		public string PartsCode
		{
			get
			{
				var result = textBoxPartsCode.Text;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				textBoxPartsCode.Text = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 中分類
		/// </summary>
		public string PartsSubCode
		{
			get
			{
				var result = textBoxPartsSubCode.Text;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				textBoxPartsSubCode.Text = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 登録部材品目
		/// </summary>
		public PartsItem PartsItem
		{
			// Write-only; the stored item supplies the extra system keys and the values used by
			// the reset dialog, and may stay null, in which case both fall back to the fixed data.
			set
			{
				partsItem = value;
			}
		}

		#endregion

		#region メソッド

		/// <summary>
		/// [Enter]キー入力時のフィカーズ移動グループリストへの追加
		/// </summary>
		/// <param name="list">移動グループリスト</param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Each control is registered in this order with the same second argument 0, so the
			// Enter key walks from the two code boxes through the grid to the name and number
			// boxes.
			list.Add(this.textBoxPartsCode, 0);
			list.Add(this.textBoxPartsSubCode, 0);
			list.Add(this.dataGridViewProperty, 0);
			list.Add(this.textBoxPartsName, 0);
			list.Add(this.textBoxPartsNo, 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// プロパティリストのクリア
		/// </summary>
		public void ClearProperties()
		{
			dataGridViewProperty.Rows.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		///プロパティリストへの設定
		/// </summary>
		/// <param name="properties">プロパティ</param>
		public void SetProperties(List<string[]> properties)
		{
			// Rows whose key is a system key are dropped, so fixed fields and non-text item
			// properties never appear as editable rows.
			StringCollection keySystem = GetPropertyKeysSystem();
			dataGridViewProperty.Rows.Clear();
			foreach(string[] items in properties)
			{
				// Each entry must hold exactly three strings: key, value and stem info code; null
				// or other-length entries are skipped without error.
				if(items != null && items.Length == 3 && !keySystem.Contains(items[0]))
				{
					object[] values = {
							items[0],
							"",
							items[0],
							items[1],
							items[2],
							null,
						};
					// The key fills both column 0 and column 2 with an empty unit, which is the
					// shape GetProperties treats as an unrenamed row.
					values[5] = Application.StemTable.GetInfoName(items[2]);
					dataGridViewProperty.Rows.Add(values);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		///プロパティリストへの追加
		/// </summary>
		/// <param name="key">情報名</param>
		/// <param name="unit">単位</param>
		/// <param name="keyUnit">キー単位</param>
		/// <param name="value">プロパティ値</param>
		/// <param name="stemInfoCode">基本形情報コード</param>
		public void AddProperty(string key, string unit, string keyUnit, string value, string stemInfoCode)
		{
			object[] values = {
				key,
				unit,
				keyUnit,
				value,
				stemInfoCode,
				null,
			};
			// The info name shown in the last column is always derived from the stem info code
			// rather than passed in.
			values[5] = Application.StemTable.GetInfoName(stemInfoCode);
			dataGridViewProperty.Rows.Add(values);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// プロパティ情報の取得
		/// </summary>
		/// <returns>属性</returns>
		public PartsDatas GetProperties()
		{
			var partsDatas = new PartsDatas();
			{
				// The name and number text boxes are written first, ahead of the grid rows, all as
				// text data.
				partsDatas.SetData("名称", PartsName, "", PartsDataTypes.Text);
				partsDatas.SetData("型番", PartsNo, "", PartsDataTypes.Text);

				for(int i = 0; i < dataGridViewProperty.RowCount; i++)
				{
					string keyWithUnit = dataGridViewProperty[0, i].Value as string;
					string unit = dataGridViewProperty[1, i].Value as string;
					string keyUnit = dataGridViewProperty[2, i].Value as string;
					string value = dataGridViewProperty[3, i].Value as string;
					string stemInfoCode = dataGridViewProperty[4, i].Value as string;

					// The expected title is the key with the unit in brackets; for key "Length"
					// and unit "mm" that is "Length[mm]".
					string keyWithUnit2 = keyWithUnit;
					if(!string.IsNullOrEmpty(unit))
					{
						keyWithUnit2 = keyWithUnit + "[" + unit + "]";
					}

					// If column 2 no longer matches, the user renamed the row, so the edited title
					// becomes the key and the unit is dropped; a row with column 2 "Width" is
					// written as key "Width" with unit "".
					if(keyUnit != keyWithUnit2)
					{
						keyWithUnit = keyUnit;
						unit = "";
					}

					partsDatas.SetData(keyWithUnit, value, unit, PartsDataTypes.Text, stemInfoCode);
				}
			}
			GC.KeepAlive(this);
			return partsDatas;
		}

		/// <summary>
		///プロパティリストの取得
		/// </summary>
		/// <param name="key">プロパティのキー</param>
		/// <return>プロパティ値</return>
		public string GetDataGridPropertyValue(string key)
		{
			// Returns column 3 of the first row whose column 0 equals the key, or null when no row
			// matches or the value is not a string.
			for(int i = 0; i < dataGridViewProperty.RowCount; i++)
			{
				if(dataGridViewProperty[0, i].Value as string == key)
				{
					string result = dataGridViewProperty[3, i].Value as string;
					GC.KeepAlive(this);
					return result;
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		///プロパティリストの設定
		/// </summary>
		/// <param name="key">プロパティのキー</param>
		/// <param name="value">プロパティ値</param>
		public void SetDataGridPropertyValue(string key, string value)
		{
			// Every matching row is updated, not only the first, and each assignment raises
			// CellValueChanged, which resets read-only and colour for link values.
			for(int i = 0; i < dataGridViewProperty.RowCount; i++)
			{
				if(dataGridViewProperty[0, i].Value as string == key)
				{
					dataGridViewProperty[3, i].Value = value;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Greys the title text of every row keyed by the given key; CellValueChanged sets the
		/// colour back once that row's value is changed.
		/// </summary>
		public void ToGray(string key)
		{
			for(int i = 0; i < dataGridViewProperty.RowCount; i++)
			{
				if(dataGridViewProperty[0, i].Value as string == key)
				{
					Color color = Color.Gray;
					dataGridViewProperty[2, i].Style.ForeColor = color;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		///プロパティリストのキー取得
		/// </summary>
		/// <return>プロパティリストのキー</return>
		public StringCollection GetPropertyKeys()
		{
			var keys = new StringCollection();
			// Collects the distinct column-2 titles in row order; the dialogs receive this list as
			// the keys already in use.
			for(int i = 0; i < dataGridViewProperty.RowCount; i++)
			{
				string key = dataGridViewProperty[2, i].Value as string;
				if(!keys.Contains(key))
				{
					keys.Add(key);
				}
			}
			GC.KeepAlive(this);
			return keys;
		}

		/// <summary>
		///属性リストのキー取得
		/// </summary>
		/// <returns>属性キーリスト</returns>
		public StringCollection GetPropertyKeysSystem()
		{
			// The fixed keys come first, then one key per character of the mark string appended to
			// the same base, then the base on its own.
			var keys = new StringCollection();
			{
				keys.Add("型番");
				keys.Add("名称");
				keys.Add("機器番号");
				keys.Add("枝番号");
				keys.Add("部材コード");
				keys.Add("PartsCode");
				keys.Add("PartsSubCode");
				keys.Add("大分類");
				keys.Add("中分類");
				keys.Add("小分類");
				{
					string text = "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";
					int markIndex;
					for(markIndex = 0; markIndex < text.Length; markIndex++)
					{
						string str = "差込み代";
						keys.Add(str + text[markIndex]);
					}
				}
				keys.Add("差込み代");

				// Item keys whose type is anything but text are added too, so only text properties
				// are left for the grid.
				var pis = this.partsItem;
				if(pis != null)
				{
					foreach(string key in pis.GetPropertyKeys())
					{
						if(!keys.Contains(key))
						{
							var dataType = partsItem.GetPropertyType(key);
							if(dataType != PartsDataTypes.Text)
							{
								keys.Add(key);
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return keys;
		}

		/// <summary>
		///部材コード/部材の有効化
		/// </summary>
		/// <param name="isDisnabled">true:有効/false:無効</param>
		public void SetPartsCodeAndPartsSubCodeDisabled(bool isDisnabled)
		{
			// The flag is assigned directly to Enabled, so true enables both code boxes and false
			// disables them.
			this.textBoxPartsCode.Enabled = isDisnabled;
			this.textBoxPartsSubCode.Enabled = isDisnabled;
			GC.KeepAlive(this);
		}

		#endregion

		#region イベントハンドラ

		/// <summary>
		/// [プロパティ追加]ボタンのクリイベントハンドラ
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベントパラメータ</param>
		private void buttonPropertyAdd_Click(object sender, EventArgs e)
		{
			var dialog = new UserPartsCreateItemPropertyDialog();
			// The dialog gets the titles already present and the system keys to check a new title
			// against.
			dialog.PropertyKeys = GetPropertyKeys();			// 属性基本情報
			dialog.PropertyKeysSystem = GetPropertyKeysSystem();// 属性情報
			dialog.ShowCheckBoxStemLink(false);
			if(ModalDialog.Show(dialog) == DialogResult.OK)
			{
				// A new row takes the dialog title in both column 0 and column 2 with an empty
				// unit, and selecting its value cell refreshes the button states.
				var rowIndex = dataGridViewProperty.Rows.Add();
				dataGridViewProperty[0, rowIndex].Value = dialog.PropertyTitle;
				string unit = "";
				dataGridViewProperty[1, rowIndex].Value = unit;
				dataGridViewProperty[2, rowIndex].Value = dialog.PropertyTitle;
				dataGridViewProperty[3, rowIndex].Value = dialog.PropertyValue;
				dataGridViewProperty[3, rowIndex].Selected = true;
				string stemInfoCode = dialog.PropertyStemInfoCode;
				dataGridViewProperty[4, rowIndex].Value = stemInfoCode;
				dataGridViewProperty[5, rowIndex].Value = Application.StemTable.GetInfoName(stemInfoCode);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [プロパティ編集]ボタンのクリックイベントハンドラ
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベントパラメータ</param>
		private void buttonPropertyEdit_Click(object sender, EventArgs e)
		{
			// With no cell selected there is no row to edit, so nothing happens.
			if(dataGridViewProperty.SelectedCells.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// Only the first selected cell counts; MultiSelect is off, so there is at most one.
			int rowIndex = dataGridViewProperty.SelectedCells[0].RowIndex;

			var dialog = new UserPartsCreateItemPropertyDialog();
			dialog.PropertyKeys = GetPropertyKeys();			// 属性基本情報
			dialog.PropertyKeysSystem = GetPropertyKeysSystem();// 属性情報
			dialog.ShowCheckBoxStemLink(false);

			string beforeKeyTitle = dataGridViewProperty[0, rowIndex].Value as string;
			string propertyTitle = dataGridViewProperty[2, rowIndex].Value as string;
			dialog.PropertyTitle = propertyTitle;
			dialog.PropertyValue = dataGridViewProperty[3, rowIndex].Value as string;
			dialog.PropertyStemInfoCode = dataGridViewProperty[4, rowIndex].Value as string;

			if(ModalDialog.Show(dialog) == DialogResult.OK)
			{
				dataGridViewProperty[2, rowIndex].Value = dialog.PropertyTitle;
				dataGridViewProperty[3, rowIndex].Value = dialog.PropertyValue;
				string stemInfoCode = dialog.PropertyStemInfoCode;
				dataGridViewProperty[4, rowIndex].Value = stemInfoCode;
				dataGridViewProperty[5, rowIndex].Value = Application.StemTable.GetInfoName(stemInfoCode);
				// A changed title is also copied into column 0 and the unit cleared, so
				// GetProperties will store the row under the new title without a unit.
				if(propertyTitle != dialog.PropertyTitle)
				{
					// 単位を外して、属性キー名に変更
					dataGridViewProperty[0, rowIndex].Value = dialog.PropertyTitle;
					string unit = "";
					dataGridViewProperty[1, rowIndex].Value = unit;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [プロパティ削除]ボタンのクリックイベントハンドラ
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベントパラメータ</param>
		private void buttonPropertyDelete_Click(object sender, EventArgs e)
		{
			if(ValleLia.Application.MessageBox.ShowWarningYesNo("プロパティを削除しますか？", "プロパティの削除") != DialogResult.Yes)
			{
				GC.KeepAlive(this);
				return;
			}

			// The selected cell's row is removed, and its column is reused to pick the cell to
			// select afterwards.
			int rowIndex = dataGridViewProperty.SelectedCells[0].RowIndex;
			int columnIndex = dataGridViewProperty.SelectedCells[0].ColumnIndex;

			string propertyTitle = dataGridViewProperty[0, rowIndex].Value as string;
			dataGridViewProperty.Rows.RemoveAt(rowIndex);

			// When the last row was removed, selection moves up one; deleting row 2 of 3 leaves 2
			// rows and selects row 1, while emptying the grid selects nothing.
			if(rowIndex >= dataGridViewProperty.Rows.Count)
			{
				rowIndex--;
			}

			if(0 <= rowIndex && rowIndex < dataGridViewProperty.Rows.Count)
			{
				dataGridViewProperty[columnIndex, rowIndex].Selected = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [プロパティ]ビュー選択変更のイベントハンドラ
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベントパラメータ</param>
		private void dataGridViewProperty_SelectionChanged(object sender, EventArgs e)
		{
			// rowIndex stays -1 when nothing is selected, which disables the edit and delete
			// buttons.
			int rowIndex = -1;
			if(dataGridViewProperty.SelectedCells.Count > 0)
			{
				rowIndex = dataGridViewProperty.SelectedCells[0].RowIndex;
				if(rowIndex >= 0)
				{
					this.buttonPropertyEdit.Enabled = true;
				}
				else
				{
					this.buttonPropertyEdit.Enabled = false;
				}
			}
			else
			{
				this.buttonPropertyEdit.Enabled = false;
			}
			this.buttonPropertyDelete.Enabled = (rowIndex >= 0);
			// Up needs a row above and Down a row below; with three rows, row 0 disables Up and
			// row 2 disables Down.
			this.buttonPropertyUp.Enabled = (rowIndex > 0);
			this.buttonPropertyDown.Enabled = (rowIndex < dataGridViewProperty.Rows.Count - 1);
			// A repaint is forced because the link cell painting depends on which cell is
			// selected.
			dataGridViewProperty.Invalidate();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [プロパティ]セルの値が編集されたときのイベントハンドラ
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベントパラメータ</param>
		private void dataGridViewProperty_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if(e.RowIndex < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// Only a non-empty value in column 3 is acted on, so edits to other columns leave the
			// cell state alone.
			string value = dataGridViewProperty.Rows[e.RowIndex].Cells[3].Value as string;
			if(!string.IsNullOrEmpty(value))
			{
				// URL or  email?
				if(e.ColumnIndex == 3)
				{
					var adr = value.ToLowerInvariant();
					// A link value makes the cell read-only so a plain click opens it, and any
					// other value stays editable.
					if(adr.StartsWith("http://") || adr.StartsWith("https://") || adr.StartsWith("mailto:"))
					{
						dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly = true;
					}
					else
					{
						dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly = false;
					}
					// Editing the value undoes the grey set by ToGray on the row's title.
					var color = SystemColors.ControlText;
					dataGridViewProperty[2, e.RowIndex].Style.ForeColor = color;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [プロパティ]セルでマウスのダブルクリックしたときのイベントハンドラ
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベントパラメータ</param>
		private void dataGridViewProperty_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if(e.RowIndex >= 0 && e.ColumnIndex >= 0)
			{
				// A double click inside a cell that is already being edited stays with that edit
				// instead of opening the dialog.
				if(dataGridViewProperty[e.ColumnIndex, e.RowIndex].IsInEditMode)
				{
					GC.KeepAlive(this);
					return;
				}
			}
			// Every other double click, including one on a header, opens the edit dialog for the
			// selected row.
			this.buttonPropertyEdit_Click(null, null);
		}

		/// <summary>
		/// [プロパティ]セルのペインティング時のイベントハンドラ
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベントパラメータ</param>
		private void dataGridViewProperty_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if(e.RowIndex < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			var rowCount = dataGridViewProperty.RowCount;
			if(e.RowIndex >= rowCount)
			{
				GC.KeepAlive(this);
				return;
			}

			// Only value cells that hold a link are drawn here; for all other cells Handled stays
			// false and the grid paints them itself.
			if(e.ColumnIndex == 3)
			{
				int selectRowIndex = -1;
				int selectColumnIndex = -1;
				if(dataGridViewProperty.SelectedCells.Count > 0)
				{
					selectRowIndex = dataGridViewProperty.SelectedCells[0].RowIndex;
					selectColumnIndex = dataGridViewProperty.SelectedCells[0].ColumnIndex;
				}
				// The cell's own selected state decides both the background and whether the button
				// is drawn.
				bool isSelected = (e.State & DataGridViewElementStates.Selected) != 0;
				string value = dataGridViewProperty[e.ColumnIndex, e.RowIndex].Value as string;
				if(!string.IsNullOrEmpty(value))
				{
					var adr = value.ToLowerInvariant();
					if(!adr.StartsWith("http://") && !adr.StartsWith("https://") && !adr.StartsWith("mailto:"))
					{
						GC.KeepAlive(this);
						return;
					}
				}
				else
				{
					GC.KeepAlive(this);
					return;
				}

				// The text area is one pixel narrower and shorter than the cell so it stays inside
				// the grid lines.
				Rectangle rectangle = e.CellBounds;
				rectangle.Width -= 1;
				rectangle.Height -= 1;
				Rectangle rectangle2 = e.CellBounds;
				e.PaintBackground(rectangle2, isSelected);

				var font = new Font(dataGridViewProperty.Font, FontStyle.Underline);
				if(!isSelected)
				{
					// An unselected link cell whose left neighbour (column 2, same row) is not the
					// selected cell is drawn as underlined text only, with no button.
					if(selectColumnIndex != e.ColumnIndex - 1 || selectRowIndex != e.RowIndex)
					{
						var color = SystemColors.HotTrack;
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, value, font, rectangle, color);
						e.Handled = true;
						GC.KeepAlive(this);
						return;
					}
				}

				// The button is a square as wide as the cell is high, pinned to the right edge; a
				// 120 by 22 cell gives a 22-pixel button and 97 pixels of text.
				Rectangle cellDropLeftArrowRectangle = rectangle;
				cellDropLeftArrowRectangle.Width = e.CellBounds.Height;
				cellDropLeftArrowRectangle.X = rectangle.Right - cellDropLeftArrowRectangle.Width;
				// In a cell narrower than its height, the square is moved back to the left edge of
				// the text area.
				if(cellDropLeftArrowRectangle.X < rectangle.X)
				{
					cellDropLeftArrowRectangle.X = rectangle.X;
				}
				if(cellDropLeftArrowRectangle.Right > rectangle.Right)
				{
					// Width becomes rectangle.Right minus the button's X, trimming it to end
					// exactly at the text area's right edge.
					int num = cellDropLeftArrowRectangle.Width - cellDropLeftArrowRectangle.Right;
					cellDropLeftArrowRectangle.Width = rectangle.Right + num;
				}
				if(cellDropLeftArrowRectangle.Width < 0)
				{
					cellDropLeftArrowRectangle.Width = 0;
				}

				Rectangle colum3TextRectangle = e.CellBounds;
				colum3TextRectangle.Width -= 1;
				colum3TextRectangle.Height -= 1;
				colum3TextRectangle.Width -= cellDropLeftArrowRectangle.Width;
				var color2 = SystemColors.HotTrack;
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, value, font, colum3TextRectangle, color2);

				// The button drawn here is the same strip the mouse-move handler treats as the
				// button area.
				ValleLia.Forms.ControlPaint.DrawDropLeftCellButton(e.Graphics, cellDropLeftArrowRectangle, ValleLia.Forms.ButtonState.Normal);
				e.Handled = true;
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [プロパティ]セルのマウスクリックイベントハンドラ
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベントパラメータ</param>
		private void dataGridViewProperty_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if(e.RowIndex < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			int rowCount = dataGridViewProperty.RowCount;
			if(e.RowIndex >= rowCount)
			{
				GC.KeepAlive(this);
				return;
			}
			if(e.ColumnIndex == 3 && e.Button == MouseButtons.Left)
			{
				string value = dataGridViewProperty[e.ColumnIndex, e.RowIndex].Value as string;
				if(!string.IsNullOrEmpty(value))
				{
					var adr = value.ToLowerInvariant();
					if(adr.StartsWith("http://") || adr.StartsWith("https://") || adr.StartsWith("mailto:"))
					{
						// A click on the button strip makes the link cell editable and starts
						// editing with its text selected.
						if(onButton)
						{
							dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly = false;
							dataGridViewProperty.BeginEdit(true);
						}
						else
						{
							// A click on the text opens the link only while the cell is read-only,
							// so a cell already switched to editing is not opened again.
							if(dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly)
							{
								ValleLia.Application.OpenHyperLink(value);
								dataGridViewProperty.EndEdit();
							}
						}
					}
				}
				else
				{
					// An empty value cell is always made editable so a value can be typed in.
					dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly = false;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [プロパティ]セルからマウスリーブしたときのイベントハンドラ
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベントパラメータ</param>
		private void dataGridViewProperty_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
		{
			// Leaving a cell drops any hand cursor left by the move handler.
			dataGridViewProperty.Cursor = Cursors.Default;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [プロパティ]セルでマウスが移動したときのイベントハンドラ
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベントパラメータ</param>
		private void dataGridViewProperty_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
		{
			if(e.RowIndex < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			int rowCount = dataGridViewProperty.RowCount;
			if(e.RowIndex >= rowCount)
			{
				GC.KeepAlive(this);
				return;
			}
			if(e.ColumnIndex == 3)
			{
				string value = dataGridViewProperty[e.ColumnIndex, e.RowIndex].Value as string;
				if(!string.IsNullOrEmpty(value))
				{
					var adr = value.ToLowerInvariant();
					if(adr.StartsWith("http://") || adr.StartsWith("https://") || adr.StartsWith("mailto:"))
					{
						var dataGridViewCell = dataGridViewProperty[e.ColumnIndex, e.RowIndex];
						Point p = e.Location;
						// The text area is the cell width minus a square of the cell height,
						// matching the painted button; in a 120 by 22 cell, points with X below 98
						// are over the text.
						int textWidth = dataGridViewCell.Size.Width - dataGridViewCell.Size.Height;
						// e.Location is relative to the cell, so it can be compared straight with
						// the cell's own width.
						if(p.X < textWidth)
						{
							onButton = false;
							if(dataGridViewProperty[e.ColumnIndex, e.RowIndex].ReadOnly)
							{
								dataGridViewProperty.Cursor = Cursors.Hand;
							}
							GC.KeepAlive(this);
							return;
						}
						else
						{
							// Over the button the flag is set and the code falls through to the
							// default cursor.
							onButton = true;
						}
					}
				}
			}
			dataGridViewProperty.Cursor = Cursors.Default;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [プロパティクリア]ボタンのクリックイベントハンドラ
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベントパラメータ</param>
		private void buttonItemDataReset_Click(object sender, EventArgs e)
		{
			var dialog = new SpotPartsCreatePropertyInfoResetDialog();
			// Each option's last choice is read from the stored parameters, defaulting to false.
			dialog.Code = Parameters.GetBoolean("SpotPartsCreatePropertyInfoResetDialog.Code", false);
			dialog.PartsName = Parameters.GetBoolean("SpotPartsCreatePropertyInfoResetDialog.PartsName", false);
			dialog.No = Parameters.GetBoolean("SpotPartsCreatePropertyInfoResetDialog.No", false);
			dialog.Properties = Parameters.GetBoolean("SpotPartsCreatePropertyInfoResetDialog.Properties", false);
			if(ModalDialog.Show(dialog, this) == DialogResult.OK)
			{
				if(dialog.Code)
				{
					this.PartsCode = "";
					this.PartsSubCode = "";
				}

				if(dialog.PartsName)
				{
					var pis = this.partsItem;
					if(pis != null)
					{
						// The name is restored from the item's own value rather than cleared; with
						// no item it stays as it is.
						this.PartsName = pis.GetPropertyValue("名称");
					}
				}

				if(dialog.No)
				{
					this.PartsNo = "";
				}

				if(dialog.Properties)
				{
					ClearProperties();
					StringCollection keySystem = GetPropertyKeysSystem();

					{
						var pis = partsItem;
						if(pis != null)
						{
							// Only text-type item keys outside the system set become rows, and
							// each one is added to the set so a repeated key yields a single row.
							foreach(string key in pis.GetPropertyKeys())
							{
								if(!keySystem.Contains(key))
								{
									var dataType = partsItem.GetPropertyType(key);
									if(dataType == PartsDataTypes.Text)
									{
										keySystem.Add(key);
										// Rows built here carry four values, so the stem info code
										// and info name columns stay empty.
										object[] values = {
											key,
											"",
											key,
											partsItem.GetPropertyValue(key),
										};
										dataGridViewProperty.Rows.Add(values);
									}
								}
							}
						}

						// The two standard rows are added only when the item did not already
						// supply them.
						if(!keySystem.Contains("メーカー名"))
						{
							object[] values = {
								"メーカー名",
								"",
								"メーカー名",
								"",
							};
							dataGridViewProperty.Rows.Add(values);
						}
						if(!keySystem.Contains("備考"))
						{
							object[] values = {
								"備考",
								"",
								"備考",
								"",
							};
							dataGridViewProperty.Rows.Add(values);
						}
					}
				}
			}

			// The choices are stored back whatever the dialog result, so they are remembered even
			// after a cancel.
			Parameters.set_Boolean("SpotPartsCreatePropertyInfoResetDialog.Code", dialog.Code);
			Parameters.set_Boolean("SpotPartsCreatePropertyInfoResetDialog.PartsName", dialog.PartsName);
			Parameters.set_Boolean("SpotPartsCreatePropertyInfoResetDialog.No", dialog.No);
			Parameters.set_Boolean("SpotPartsCreatePropertyInfoResetDialog.Properties", dialog.Properties);
			GC.KeepAlive(this);
		}

		private void SpotPartsCreatePropertyInfoPanel_SizeChanged(object sender, EventArgs e)
		{
			// The whole panel is repainted after a resize.
			this.Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The return inside try still runs the finally block, so the designer components
				// are released before the base disposal, even if that release throws.
				try
				{
					DisposeComponents();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			// Reached only on the finalizer path, where only the base class cleans up.
			base.Dispose(false);
		}
		#endregion
	}
}
