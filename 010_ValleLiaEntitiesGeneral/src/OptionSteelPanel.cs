/*
 * Settings panels that list steel section sizes in a one-column, read-only grid and let the user
 * add, edit and delete user-defined sizes, while sizes flagged as defaults stay fixed. The base
 * panel owns a private SteelSizeTable and a typeFlag, and the Items property uses the flag to pick
 * one list from that table. After an add, edit or delete, SetDataGrid rebuilds the grid so that
 * row N shows list entry N, and SelectedItem relies on that match. Each derived panel sets the
 * flag in its constructor. On import it rebuilds its list from the application table's default
 * sizes plus the sizes saved in the settings data, and on export it writes the list back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Primitives;
using ValleLia.Tools;
using DataGridView = ValleLia.Forms.Controls.DataGridView;
using MessageBox = ValleLia.Application.MessageBox;
using SteelSizeTable = ValleLia.Tools.SteelSizeTable;

namespace ValleLia.Entities.General {
	/// <summary>
	/// OptionSteelPanel の概要の説明です。
	/// </summary>
	public class OptionSteelPanel : UserControl {
		#region コンポーネント デザイナ変数
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private Container components;

		/// <summary>
		/// Grid row indexes are used directly as indexes into Items, so the rows must stay in the
		/// same order as the list.
		/// </summary>
		private DataGridView dataGridView1;
		private DataGridViewTextBoxColumn Column1;		// データグリッド
		/// <summary>
		/// Delete and Edit are enabled only while a non-default size is selected (see
		/// dataGridView1_SelectionChanged); Add is always available.
		/// </summary>
		private Button buttonAdd;
		private Button buttonDel;
		private Button buttonEdit;
		#endregion
		/// <summary>
		/// Chooses which list of steelSizeTable Items returns: 1 to 11 map to a list, any other
		/// value gives null. Derived constructors set it after the base constructor has run, so it
		/// is 0 inside the base constructor.
		/// </summary>
		protected int		typeFlag;				// 鋼材の種類
		/// <summary>
		/// This panel's own table, created in the constructor; add, edit and delete change only
		/// this table, and derived panels write it to the settings data on export.
		/// </summary>
		protected SteelSizeTable steelSizeTable;	// 鋼材テーブル
		#region 鋼材データ
		/// <summary>
		/// サイズデータ
		/// </summary>
		protected List<SteelSizeTable.Item> Items {
			get {
				switch(typeFlag) {
				case 1:						// Ｈ形鋼
					return steelSizeTable.HTypeItems;
				case 2:						// 山形鋼
					return steelSizeTable.LTypeItems;
				case 3:						// 溝形鋼
					return steelSizeTable.CTypeItems;
				case 4:						// リップ溝形
					return steelSizeTable.LipTypeItems;
				case 5:						// Ｔ形鋼
					return steelSizeTable.TTypeItems;
				case 6:						// Ｉ形鋼
					return steelSizeTable.ITypeItems;
				case 7:						// 角パイプ
					return steelSizeTable.OTypeItems;
				case 8:						// かく
					return steelSizeTable.CubeTypeItems;
				case 9:						// 丸鋼
					return steelSizeTable.CylinderTypeItems;
				case 10:					// 平鋼
					return steelSizeTable.FlatTypeItems;
				case 11:					// つなぎ径
					return steelSizeTable.DactorTypeItems;
				}
				// Reached for 0 and for any flag outside 1 to 11. Only SelectedItem checks for
				// null, so a panel must set typeFlag before SetDataGrid or the button handlers
				// run.
				return null;
			}
		}
		/// <summary>
		/// 選択されたサイズ
		/// </summary>
		public SteelSizeTable.Item SelectedItem {
			// Maps the first selected cell's row index straight into Items; with FullRowSelect and
			// MultiSelect off, that cell belongs to the single selected row, e.g. selecting the
			// third row returns Items[2].
			get {
				if(Items == null)								// 配列が設定されていない場合
					return null;
				if(dataGridView1.SelectedCells == null || dataGridView1.SelectedCells.Count == 0)
					return null;
				return Items[dataGridView1.SelectedCells[0].RowIndex];
			}
		}
		/// <summary>
		/// データグリッドにアイテムを表示
		/// </summary>
		protected void SetDataGrid() {
			// Rebuilds every row from scratch, which drops the current selection; callers that
			// want a row selected afterwards reselect it by index.
			dataGridView1.Rows.Clear();
			foreach(SteelSizeTable.Item item in Items) {
				// Rows.Add returns the new row's index, which is used to colour that row's cells.
				int ni = dataGridView1.Rows.Add(new object[] {item.ToString()});
				// Default sizes are tinted AliceBlue to mark the rows that cannot be edited or
				// deleted.
				if(item.IsDefault) {	// 定義されたサイズ
					foreach(DataGridViewCell cell in dataGridView1.Rows[ni].Cells)
						cell.Style.BackColor = System.Drawing.Color.AliceBlue;
				}
			}
		}
		#endregion
		#region メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OptionSteelPanel() {								// コンストラクタ
			// この呼び出しは Windows Form デザイナで必要です。
			InitializeComponent();
			// 指定されたコントロールを含むすべての子孫コントロールの既定のフォントと DPI を設定
			DpiHelper.SetupDefaultFont(this);

			// Derived constructors run after this one and overwrite this text with their own
			// section name.
			this.Text = "鋼材";
			// Created here, before any derived constructor sets typeFlag, so that Items has a
			// table to read once the flag is set.
			steelSizeTable = new SteelSizeTable();
		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		[HandleProcessCorruptedStateExceptions]						//【AOP】
		protected override void Dispose(bool disposing) {				//【AOP】
			// On explicit disposal, components are released first and base.Dispose runs in
			// finally, so base disposal still happens if components.Dispose throws; the finalizer
			// path only calls base.Dispose(false).
			if(disposing) {											// 解放指定の場合
				try {												//【AOP】
					if(components != null) {
						components.Dispose();
					}
				}														//【AOP】
				finally {												//【AOP】
					base.Dispose(true);									//【AOP】
				}														//【AOP】
			}														//【AOP】
			else {													//【AOP】
				base.Dispose(false);								//【AOP】
			}														//【AOP】
		}
		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionSteelPanel));
			this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonDel = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.ColumnHeadersVisible = false;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column1});
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.NotSelectColumns = null;
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.RowsDownButton = null;
			this.dataGridView1.RowsUpButton = null;
			this.dataGridView1.RowTemplate.Height = 21;
			this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
			this.dataGridView1.DoubleClick += new System.EventHandler(this.dataGridView1_DoubleClick);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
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
			// OptionSteelPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonDel);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.dataGridView1);
			this.Name = "OptionSteelPanel";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// サイズ編集
		/// </summary>
		private void Edit() {
			// The dialog is created before the selection checks; when no row is selected or the
			// size is a default one, the method returns without showing it.
			OptionSteelAddDialog dialog = new OptionSteelAddDialog(typeFlag);
			dialog.Text = "サイズの編集";
			SteelSizeTable.Item item = SelectedItem;
			if(item == null)								// 選択されていない場合
				return;							// 戻る
			if(item.IsDefault == true)						// 定義されたアイテムの場合
				return;							// 戻る
			dialog.Item = item;
			// The weight shown is the item's Kg rounded to 3 decimals, e.g. 12.34567 becomes
			// 12.346.
			dialog.Weight = System.Math.Round(SelectedItem.Kg, 3);
			dialog.SetItems(true, Items);
			dialog.SetPanelType();
			if(ModalDialog.Show(dialog) == DialogResult.OK) {
				// The old entry is removed before the lookup; otherwise an unchanged size would be
				// found as a duplicate of itself.
				Items.Remove(SelectedItem);						// 現在のアイテムを削除
				SteelSizeTable.Item newItem = dialog.Item;
				// Results as handled here: -2 means the size already exists, -1 means append at
				// the end, and any other value is the position to insert at, which keeps the list
				// in the order the lookup works from.
				int index = SteelSizeTable.GetIndexOfItem(newItem, Items);
				// On a duplicate, the error is shown and the original item is put back at the
				// position the lookup gives for it.
				if(index == -2) {
					MessageBox.ShowError("すでに同じサイズが定義されています。", "鋼材の設定");
					newItem = item;
					index = SteelSizeTable.GetIndexOfItem(item, Items);
					if(index == -2)		// 同じサイズが見つかった場合
						return;					// キャンセル
				}
				if(index == -1) {					// 挿入位置が見つからない場合
					Items.Add(newItem);				// 末尾に追加
					// After Add, the new item's position is Count - 1, e.g. 7 when it is appended
					// to a list of 7.
					index = Items.Count - 1;		// 選択位置
				}
				else {								// 挿入位置が見つかった場合
					Items.Insert(index, newItem);		// 選択位置に追加
				}
				// Because rows mirror the list, index also identifies the grid row to select after
				// the rebuild.
				SetDataGrid();						// データグリッドに設定
				if(dataGridView1.Rows.Count == 0)					// 行数がない場合
					return;								// 抜ける
				dataGridView1.ClearSelection();
				// Keeps the index within the rebuilt grid before a row is selected by index.
				if(index < dataGridView1.Rows.Count) {
					dataGridView1.Rows[index].Selected = true;
					// Scrolls so the selected row becomes the first visible row.
					dataGridView1.FirstDisplayedScrollingRowIndex = index;
				}
			}
		}
		#region イベントハンドラ
		/// <summary>
		/// 追加ボタンのハンドラ
		/// </summary>
		private void buttonAdd_Click(object sender, System.EventArgs e) {
			// Shows the size dialog preset from the current selection. A new size is inserted at
			// the position GetIndexOfItem returns, and a duplicate is rejected without any change.
			int index;
			OptionSteelAddDialog dialog = new OptionSteelAddDialog(typeFlag);
			// Null when no row is selected.
			dialog.Item = SelectedItem;							// 選択されたサイズ取得
			dialog.SetItems(false, Items);						// 編集中のサイズ名のリストの取得
			dialog.SetPanelType();								// パネルの設定
			if(ModalDialog.Show(dialog) == DialogResult.OK) {
				SteelSizeTable.Item item = dialog.Item;			// 新規アイテム取得
				// 既存のアイテムと重複チェック(外見寸法をキーにしてソートされたアイテムを持っています。これはアイテムの作成時に行います。)
				index = SteelSizeTable.GetIndexOfItem(item, Items);
				// Nothing has been inserted yet, so returning leaves both the list and the grid as
				// they were.
				if(index == -2) {									// 既に存在する場合
					MessageBox.ShowError("すでに同じサイズが定義されています。", "鋼材の設定");
					return;							// 戻る
				}
				if(index == -1) {					// 挿入位置が見つからない場合
					Items.Add(item);				// 末尾に追加
					index = Items.Count - 1;		// 選択位置
				}
				else {								// 挿入位置が見つかった場合
					Items.Insert(index, item);		// 選択位置に追加
				}
				SetDataGrid();						// データグリッドに設定
				if(dataGridView1.Rows.Count == 0)					// 行数がない場合
					return;								// 抜ける
				dataGridView1.ClearSelection();
				if(index < dataGridView1.Rows.Count) {
					dataGridView1.Rows[index].Selected = true;
					dataGridView1.FirstDisplayedScrollingRowIndex = index;
				}
			}
		}
		/// <summary>
		/// 削除ボタンのハンドラ
		/// </summary>
		private void buttonDel_Click(object sender, System.EventArgs e) {
			int index;
			// Removes the selected user-defined size and then selects the row that now sits at the
			// same position.
			SteelSizeTable.Item item = SelectedItem;							// 選択されたサイズ取得
			if(item == null)								// 選択されていない場合
				return;								// 戻る
			if(item.IsDefault == true) {							// システムで定義した部品の場合
				MessageBox.ShowError("システムで定義されたサイズは削除できません。", "鋼材の設定");
				return;							// 削除しない
			}
			// The position is taken before removal so that a neighbouring row can be selected
			// afterwards.
			index = Items.IndexOf(item);						// 削除するサイズ番号取得
			Items.Remove(item);									// サイズ削除
			SetDataGrid();										// データグリッド更新
			if(dataGridView1.Rows.Count == 0)					// 行数がない場合
				return;								// 抜ける
			// Clamps to the rebuilt grid. For example, with 5 rows, deleting index 4 leaves 4
			// rows, so 4 >= 4 and index 3 is selected. Deleting index 1 selects the row that moved
			// up into position 1.
			index = (index >= 0 ? index : 0);		// 選択位置取得
			if(index >= dataGridView1.Rows.Count)				// 行数より大きい場合
				index = dataGridView1.Rows.Count - 1;			// 最後の行を選択
			dataGridView1.ClearSelection();
			dataGridView1.Rows[index].Selected = true;
			dataGridView1.FirstDisplayedScrollingRowIndex = index;
		}
		/// <summary>
		/// 選択業の変更ハンドラ
		/// </summary>
		private void dataGridView1_SelectionChanged(object sender, System.EventArgs e) {
			// Both buttons are disabled when nothing is selected or the selection is a default
			// size. Edit still repeats these checks because a double click also reaches it.
			SteelSizeTable.Item item = SelectedItem;							// 選択されたサイズ
			if(item != null && item.IsDefault == false) {						// 定義されたアイテムでない場合
				buttonDel.Enabled = true;
				buttonEdit.Enabled = true;
			}
			else {														// 定義されたアイテムの場合
				buttonDel.Enabled = false;
				buttonEdit.Enabled = false;
			}
		}
		/// <summary>
		/// 編集ボタンのハンドラ
		/// </summary>
		private void buttonEdit_Click(object sender, System.EventArgs e) {
			// Edit performs its own selection and default-size checks, so it does nothing when the
			// button is clicked on such a row.
			Edit();												// 鋼材データの編集
		}
		private void dataGridView1_DoubleClick(object sender, System.EventArgs e) {
			// MousePosition is in screen coordinates and is converted to grid client coordinates
			// before hit testing.
			System.Drawing.Point pc = Control.MousePosition;
			System.Drawing.Point pd = dataGridView1.PointToClient(pc);
			DataGridView.HitTestInfo info = dataGridView1.HitTest(pd.X, pd.Y);
			// A negative RowIndex means the double click landed outside any data row, e.g. on
			// empty grid space, so no edit starts.
			if(info == null || info.RowIndex < 0)				// [ERROR-NONE]
				return;							// 抜ける
			Edit();												// 編集領域表示
		}
		#endregion
		#endregion
	}
	#region OptionSteelHPanel
	/// <summary>
	/// OptionSteelHPanel の概要の説明です。
	/// </summary>
	public class OptionSteelHPanel : OptionSteelPanel, ILocalSettingsPanel {
		#region メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OptionSteelHPanel() {								// コンストラクタ
			// H-section panel: flag 1 makes Items resolve to HTypeItems of this panel's table.
			this.Text = "H 形鋼";
			typeFlag = 1;
		}
		#region ILocalSettingsPanel メンバー
		/// <summary>
		/// 設定をインポートします。
		/// </summary>
		/// <param name="data">環境設定のデータです。</param>
		public virtual void ImportSettings(LocalSettingsData data) {
			// Clearing first means repeated imports rebuild the list instead of adding to it.
			// Default sizes come from the application-wide table and user sizes come from the
			// settings data, in that order.
			steelSizeTable.HTypeItems.Clear();						// サイズ削除
			// 標準寸法のアイテムを格納します
			foreach(SteelSizeTable.Item item in ValleLia.Application.SteelSizeTable.HTypeItems) {
				// Only default items are taken from the application table; user-defined sizes are
				// read from the settings data in the next step.
				if(item.IsDefault)
					steelSizeTable.HTypeItems.Add(item.Clone());
			}
			steelSizeTable.LoadHTypeItems(data.LocalSettings, null, false);
			// Rebuilds the rows so they match the newly loaded list.
			SetDataGrid();							// データグリッドに設定
		}
		/// <summary>
		/// 設定をエクスポートします。
		/// </summary>
		/// <param name="data">環境設定のデータをです。</param>
		/// <param name="status">
		/// <para>環境設定のスタータスを参照します。</para>
		/// </param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
			// Writes this panel's H list into the settings data; UpdatePanel and OnActionMessage
			// below do nothing.
			steelSizeTable.SaveHTypeItems(data.LocalSettings);
		}
		/// <summary>
		/// パネルを更新します。
		/// </summary>
		/// <param name="dialog">ダイアログを参照します。</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog) { }
		/// <summary>
		/// メッセージ イベントを実行します。
		/// </summary>
		/// <param name="args">パネルに発行されたアクション メッセージをです。</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) { }
		#endregion
		#endregion
	}
	#endregion
	#region OptionSteelLPanel
	/// <summary>
	/// OptionSteelLPanel の概要の説明です。
	/// </summary>
	public class OptionSteelLPanel : OptionSteelPanel, ILocalSettingsPanel {
		#region メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OptionSteelLPanel() {								// コンストラクタ
			// Angle panel: flag 2 makes Items resolve to LTypeItems.
			this.Text = "山形鋼";
			typeFlag = 2;
		}
		#region ILocalSettingsPanel メンバー
		/// <summary>
		/// 設定をインポートします。
		/// </summary>
		/// <param name="data">環境設定のデータです。</param>
		public virtual void ImportSettings(LocalSettingsData data) {
			// Same rebuild as the H panel: clear, copy defaults from the application table, load
			// user sizes from the settings data, refresh the grid.
			steelSizeTable.LTypeItems.Clear();						// サイズ削除
			// 標準寸法のアイテムを格納します
			foreach(SteelSizeTable.Item item in ValleLia.Application.SteelSizeTable.LTypeItems) {
				if(item.IsDefault)
					steelSizeTable.LTypeItems.Add(item.Clone());
			}
			steelSizeTable.LoadLTypeItems(data.LocalSettings, null, false);
			SetDataGrid();							// データグリッドに設定
		}
		/// <summary>
		/// 設定をエクスポートします。
		/// </summary>
		/// <param name="data">環境設定のデータをです。</param>
		/// <param name="status">
		/// <para>環境設定のスタータスを参照します。</para>
		/// </param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
			// Saves only the angle list of this panel's table.
			steelSizeTable.SaveLTypeItems(data.LocalSettings);
		}
		/// <summary>
		/// パネルを更新します。
		/// </summary>
		/// <param name="dialog">ダイアログを参照します。</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog) { }
		/// <summary>
		/// メッセージ イベントを実行します。
		/// </summary>
		/// <param name="args">パネルに発行されたアクション メッセージをです。</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) { }
		#endregion
		#endregion
	}
	#endregion
	#region OptionSteelCPanel
	/// <summary>
	/// OptionSteelCPanel の概要の説明です。
	/// </summary>
	public class OptionSteelCPanel : OptionSteelPanel, ILocalSettingsPanel {
		#region メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OptionSteelCPanel() {								// コンストラクタ
			// Channel panel: flag 3 makes Items resolve to CTypeItems.
			this.Text = "溝形鋼";
			typeFlag = 3;
		}
		#region ILocalSettingsPanel メンバー
		/// <summary>
		/// 設定をインポートします。
		/// </summary>
		/// <param name="data">環境設定のデータです。</param>
		public virtual void ImportSettings(LocalSettingsData data) {
			// Clears, then refills with application defaults followed by saved user sizes, so
			// defaults come first in the list before loading.
			steelSizeTable.CTypeItems.Clear();						// サイズ削除
			// 標準寸法のアイテムを格納します
			foreach(SteelSizeTable.Item item in ValleLia.Application.SteelSizeTable.CTypeItems) {
				if(item.IsDefault)
					steelSizeTable.CTypeItems.Add(item.Clone());
			}
			steelSizeTable.LoadCTypeItems(data.LocalSettings, null, false);
			SetDataGrid();							// データグリッドに設定
		}
		/// <summary>
		/// 設定をエクスポートします。
		/// </summary>
		/// <param name="data">環境設定のデータをです。</param>
		/// <param name="status">
		/// <para>環境設定のスタータスを参照します。</para>
		/// </param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
			// Saves only the channel list of this panel's table.
			steelSizeTable.SaveCTypeItems(data.LocalSettings);
		}
		/// <summary>
		/// パネルを更新します。
		/// </summary>
		/// <param name="dialog">ダイアログを参照します。</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog) { }
		/// <summary>
		/// メッセージ イベントを実行します。
		/// </summary>
		/// <param name="args">パネルに発行されたアクション メッセージをです。</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) { }
		#endregion
		#endregion
	}
	#endregion
	#region OptionSteelLipPanel
	/// <summary>
	/// OptionSteelLipPanel の概要の説明です。
	/// </summary>
	public class OptionSteelLipPanel : OptionSteelPanel, ILocalSettingsPanel {
		#region メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OptionSteelLipPanel() {								// コンストラクタ
			// Lipped channel panel: flag 4 makes Items resolve to LipTypeItems.
			this.Text = "リップ溝形鋼";
			typeFlag = 4;
		}
		#region ILocalSettingsPanel メンバー
		/// <summary>
		/// 設定をインポートします。
		/// </summary>
		/// <param name="data">環境設定のデータです。</param>
		public virtual void ImportSettings(LocalSettingsData data) {
			// Rebuilds the lipped channel list from application defaults plus the settings data,
			// then refreshes the grid.
			steelSizeTable.LipTypeItems.Clear();						// サイズ削除
			// 標準寸法のアイテムを格納します
			foreach(SteelSizeTable.Item item in ValleLia.Application.SteelSizeTable.LipTypeItems) {
				if(item.IsDefault)
					steelSizeTable.LipTypeItems.Add(item.Clone());
			}
			steelSizeTable.LoadLipTypeItems(data.LocalSettings, null, false);
			SetDataGrid();							// データグリッドに設定
		}
		/// <summary>
		/// 設定をエクスポートします。
		/// </summary>
		/// <param name="data">環境設定のデータをです。</param>
		/// <param name="status">
		/// <para>環境設定のスタータスを参照します。</para>
		/// </param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
			// Saves only the lipped channel list.
			steelSizeTable.SaveLipTypeItems(data.LocalSettings);
		}
		/// <summary>
		/// パネルを更新します。
		/// </summary>
		/// <param name="dialog">ダイアログを参照します。</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog) { }
		/// <summary>
		/// メッセージ イベントを実行します。
		/// </summary>
		/// <param name="args">パネルに発行されたアクション メッセージをです。</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) { }
		#endregion
		#endregion
	}
	#endregion
	#region OptionSteelTPanel
	/// <summary>
	/// OptionSteelTPanel の概要の説明です。
	/// </summary>
	public class OptionSteelTPanel : OptionSteelPanel, ILocalSettingsPanel {
		#region メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OptionSteelTPanel() {								// コンストラクタ
			// T-section panel: flag 5 makes Items resolve to TTypeItems.
			this.Text = "T 形鋼";
			typeFlag = 5;
		}
		#region ILocalSettingsPanel メンバー
		/// <summary>
		/// 設定をインポートします。
		/// </summary>
		/// <param name="data">環境設定のデータです。</param>
		public virtual void ImportSettings(LocalSettingsData data) {
			// Rebuilds the T list from application defaults plus the settings data, then refreshes
			// the grid.
			steelSizeTable.TTypeItems.Clear();						// サイズ削除
			// 標準寸法のアイテムを格納します
			foreach(SteelSizeTable.Item item in ValleLia.Application.SteelSizeTable.TTypeItems) {
				if(item.IsDefault)
					steelSizeTable.TTypeItems.Add(item.Clone());
			}
			steelSizeTable.LoadTTypeItems(data.LocalSettings, null, false);
			SetDataGrid();							// データグリッドに設定
		}
		/// <summary>
		/// 設定をエクスポートします。
		/// </summary>
		/// <param name="data">環境設定のデータをです。</param>
		/// <param name="status">
		/// <para>環境設定のスタータスを参照します。</para>
		/// </param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
			// Saves only the T list.
			steelSizeTable.SaveTTypeItems(data.LocalSettings);
		}
		/// <summary>
		/// パネルを更新します。
		/// </summary>
		/// <param name="dialog">ダイアログを参照します。</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog) { }
		/// <summary>
		/// メッセージ イベントを実行します。
		/// </summary>
		/// <param name="args">パネルに発行されたアクション メッセージをです。</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) { }
		#endregion
		#endregion
	}
	#endregion
	#region OptionSteelIPanel
	/// <summary>
	/// OptionSteelIPanel の概要の説明です。
	/// </summary>
	public class OptionSteelIPanel : OptionSteelPanel, ILocalSettingsPanel {
		#region メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OptionSteelIPanel() {								// コンストラクタ
			// I-section panel: flag 6 makes Items resolve to ITypeItems.
			this.Text = "I 形鋼";
			typeFlag = 6;
		}
		#region ILocalSettingsPanel メンバー
		/// <summary>
		/// 設定をインポートします。
		/// </summary>
		/// <param name="data">環境設定のデータです。</param>
		public virtual void ImportSettings(LocalSettingsData data) {
			steelSizeTable.ITypeItems.Clear();						// サイズ削除
			// 標準寸法のアイテムを格納します
			foreach(SteelSizeTable.Item item in ValleLia.Application.SteelSizeTable.ITypeItems) {
				if(item.IsDefault)
					steelSizeTable.ITypeItems.Add(item.Clone());
			}
			steelSizeTable.LoadITypeItems(data.LocalSettings, null, false);
			SetDataGrid();							// データグリッドに設定
		}
		/// <summary>
		/// 設定をエクスポートします。
		/// </summary>
		/// <param name="data">環境設定のデータをです。</param>
		/// <param name="status">
		/// <para>環境設定のスタータスを参照します。</para>
		/// </param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
			steelSizeTable.SaveITypeItems(data.LocalSettings);
		}
		/// <summary>
		/// パネルを更新します。
		/// </summary>
		/// <param name="dialog">ダイアログを参照します。</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog) { }
		/// <summary>
		/// メッセージ イベントを実行します。
		/// </summary>
		/// <param name="args">パネルに発行されたアクション メッセージをです。</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) { }
		#endregion
		#endregion
	}
	#endregion
	#region OptionSteelOPanel
	/// <summary>
	/// OptionSteelOPanel の概要の説明です。
	/// </summary>
	public class OptionSteelOPanel : OptionSteelPanel, ILocalSettingsPanel {
		#region メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OptionSteelOPanel() {								// コンストラクタ
			// Square pipe panel: flag 7 makes Items resolve to OTypeItems.
			this.Text = "角パイプ";
			typeFlag = 7;
		}
		#region ILocalSettingsPanel メンバー
		/// <summary>
		/// 設定をインポートします。
		/// </summary>
		/// <param name="data">環境設定のデータです。</param>
		public virtual void ImportSettings(LocalSettingsData data) {
			// Rebuilds the pipe list from application defaults plus the settings data, then
			// refreshes the grid.
			steelSizeTable.OTypeItems.Clear();						// サイズ削除
			// 標準寸法のアイテムを格納します
			foreach(SteelSizeTable.Item item in ValleLia.Application.SteelSizeTable.OTypeItems) {
				if(item.IsDefault)
					steelSizeTable.OTypeItems.Add(item.Clone());
			}
			steelSizeTable.LoadOTypeItems(data.LocalSettings, null, false);
			SetDataGrid();							// データグリッドに設定
		}
		/// <summary>
		/// 設定をエクスポートします。
		/// </summary>
		/// <param name="data">環境設定のデータをです。</param>
		/// <param name="status">
		/// <para>環境設定のスタータスを参照します。</para>
		/// </param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
			// Saves only the pipe list.
			steelSizeTable.SaveOTypeItems(data.LocalSettings);
		}
		/// <summary>
		/// パネルを更新します。
		/// </summary>
		/// <param name="dialog">ダイアログを参照します。</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog) { }
		/// <summary>
		/// メッセージ イベントを実行します。
		/// </summary>
		/// <param name="args">パネルに発行されたアクション メッセージをです。</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) { }
		#endregion
		#endregion
	}
	#endregion
	#region OptionSteelCubePanel
	/// <summary>
	/// OptionSteelCubePanel の概要の説明です。
	/// </summary>
	public class OptionSteelCubePanel : OptionSteelPanel, ILocalSettingsPanel {
		#region メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OptionSteelCubePanel() {								// コンストラクタ
			// Square bar panel: flag 8 makes Items resolve to CubeTypeItems.
			this.Text = "角鋼";
			typeFlag = 8;
		}
		#region ILocalSettingsPanel メンバー
		/// <summary>
		/// 設定をインポートします。
		/// </summary>
		/// <param name="data">環境設定のデータです。</param>
		public virtual void ImportSettings(LocalSettingsData data) {
			// Rebuilds the square bar list from application defaults plus the settings data, then
			// refreshes the grid.
			steelSizeTable.CubeTypeItems.Clear();						// サイズ削除
			// 標準寸法のアイテムを格納します
			foreach(SteelSizeTable.Item item in ValleLia.Application.SteelSizeTable.CubeTypeItems) {
				if(item.IsDefault)
					steelSizeTable.CubeTypeItems.Add(item.Clone());
			}
			steelSizeTable.LoadCubeTypeItems(data.LocalSettings, null, false);
			SetDataGrid();							// データグリッドに設定
		}
		/// <summary>
		/// 設定をエクスポートします。
		/// </summary>
		/// <param name="data">環境設定のデータをです。</param>
		/// <param name="status">
		/// <para>環境設定のスタータスを参照します。</para>
		/// </param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
			// Saves only the square bar list.
			steelSizeTable.SaveCubeTypeItems(data.LocalSettings);
		}
		/// <summary>
		/// パネルを更新します。
		/// </summary>
		/// <param name="dialog">ダイアログを参照します。</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog) { }
		/// <summary>
		/// メッセージ イベントを実行します。
		/// </summary>
		/// <param name="args">パネルに発行されたアクション メッセージをです。</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) { }
		#endregion
		#endregion
	}
	#endregion
	#region OptionSteelCylinderPanel
	/// <summary>
	/// OptionSteelCylinderPanel の概要の説明です。
	/// </summary>
	public class OptionSteelCylinderPanel : OptionSteelPanel, ILocalSettingsPanel {
		#region メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OptionSteelCylinderPanel() {								// コンストラクタ
			// Round bar panel: flag 9 makes Items resolve to CylinderTypeItems.
			this.Text = "丸鋼";
			typeFlag = 9;
		}
		#region ILocalSettingsPanel メンバー
		/// <summary>
		/// 設定をインポートします。
		/// </summary>
		/// <param name="data">環境設定のデータです。</param>
		public virtual void ImportSettings(LocalSettingsData data) {
			// Rebuilds the round bar list from application defaults plus the settings data, then
			// refreshes the grid.
			steelSizeTable.CylinderTypeItems.Clear();						// サイズ削除
			// 標準寸法のアイテムを格納します
			foreach(SteelSizeTable.Item item in ValleLia.Application.SteelSizeTable.CylinderTypeItems) {
				if(item.IsDefault)
					steelSizeTable.CylinderTypeItems.Add(item.Clone());
			}
			steelSizeTable.LoadCylinderTypeItems(data.LocalSettings, null, false);
			SetDataGrid();							// データグリッドに設定
		}
		/// <summary>
		/// 設定をエクスポートします。
		/// </summary>
		/// <param name="data">環境設定のデータをです。</param>
		/// <param name="status">
		/// <para>環境設定のスタータスを参照します。</para>
		/// </param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
			// Saves only the round bar list.
			steelSizeTable.SaveCylinderTypeItems(data.LocalSettings);
		}
		/// <summary>
		/// パネルを更新します。
		/// </summary>
		/// <param name="dialog">ダイアログを参照します。</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog) { }
		/// <summary>
		/// メッセージ イベントを実行します。
		/// </summary>
		/// <param name="args">パネルに発行されたアクション メッセージをです。</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) { }
		#endregion
		#endregion
	}
	#endregion
}
