/*
 * Edits a list of type names taken from the keys of a DataLinkSettings' Setting, with add, rename,
 * delete, copy and reorder through the up/down buttons and list box drag-drop. Each row is a
 * TypeNameItem pairing a name with a numeric ID. Existing entries get IDs 0..n-1 in key order, and
 * each added or copied row takes the next value of newID, above every existing ID. copyFormerID
 * maps each new row's ID to the ID it was made from: itself for a fresh add, the source row for a
 * copy. Deleting a row drops its entry. After the dialog closes, the caller reads
 * GetEditTypeNameList and GetCopyFormerID; nothing here changes the settings object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// データリンク設定のタイプ名を編集するダイアログです。
	/// </summary>
	public class DataLinkTypeNameEditDialog : System.Windows.Forms.Form
	{
		#region 名称変更用　内部派生クラス定義(ListBoxの部品となるクラス定義)

		/// <summary>
		/// ToString returns the name, so the list box's own item text, such as groupListBox.Text,
		/// matches the owner-drawn name.
		/// </summary>
		private class TypeNameItem
		{
			/// <summary>
			/// Stays with the row through renames and moves, which is how an edited name is related
			/// back to its original entry or its copy source.
			/// </summary>
			public uint ID;
			public string TypeName;

			public TypeNameItem()
			{
			}

			public override string ToString()
			{
				return TypeName;
			}
		}

        #endregion

        #region インスタンス変数

        private ValleLia.Forms.Controls.ListBox groupListBox;
		private FlatButton downButton;
		private FlatButton upButton;
        private Button editButton;
        private Button cancelButton;
        private Button okButton;
        private Button deleteButton;
        private Button addButton;
        private Button copybutton;
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components;

        Tools.DataLinkSettings dataLinkSettings;
		/// <summary>
		/// Key is a new row's ID, value the ID it was created from.
		/// </summary>
		private Dictionary<uint, uint> copyFormerID;
		/// <summary>
		/// Highest ID handed out so far; incremented before each add or copy.
		/// </summary>
		private uint newID;

        #endregion
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataLinkTypeNameEditDialog(int selectIndex, Tools.DataLinkSettings settings)
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            //既定のフォントを設定
            DpiHelper.SetupDefaultFont(this);

            copyFormerID = new Dictionary<uint, uint>();

            dataLinkSettings = settings;
            InitDataGridList();

            // Must come after the list is filled, because the setter compares against the item
            // count; an out-of-range index clears the selection.
            SelectedIndex = selectIndex;
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows フォーム デザイナで生成されたコード

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataLinkTypeNameEditDialog));
            this.groupListBox = new ValleLia.Forms.Controls.ListBox();
            this.downButton = new FlatButton();
            this.upButton = new FlatButton();
            this.editButton = new Button();
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.deleteButton = new Button();
            this.addButton = new Button();
            this.copybutton = new Button();
            this.SuspendLayout();
            // 
            // groupListBox
            // 
            resources.ApplyResources(this.groupListBox, "groupListBox");
            this.groupListBox.AllowDrop = true;
            this.groupListBox.EnabledRowsMoveInsertByDragDrop = true;
            this.groupListBox.FormattingEnabled = true;
            this.groupListBox.Name = "groupListBox";
            this.groupListBox.RowsDownButton = this.downButton;
            this.groupListBox.RowsUpButton = this.upButton;
            this.groupListBox.DrawItem += new DrawItemEventHandler(this.GroupListBox_DrawItem);
            this.groupListBox.SelectedIndexChanged += new EventHandler(this.GroupListBox_SelectedIndexChanged);
            this.groupListBox.DoubleClick += new EventHandler(this.GroupListBox_DoubleClick);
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
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new EventHandler(this.EditButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // deleteButton
            // 
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new EventHandler(this.DeleteButton_Click);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new EventHandler(this.AddButton_Click);
            // 
            // copybutton
            // 
            resources.ApplyResources(this.copybutton, "copybutton");
            this.copybutton.Name = "copybutton";
            this.copybutton.UseVisualStyleBackColor = true;
            this.copybutton.Click += new EventHandler(this.CopyButton_Click);
            // 
            // DataLinkTypeNameEditDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.copybutton);
            this.Controls.Add(this.groupListBox);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.addButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataLinkTypeNameEditDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 選択項目インデックスを取得／セットする
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // Falls back to 0 when nothing is selected, including when the list is empty.
                int index = groupListBox.SelectedIndex;
                if (index >= 0 && index < groupListBox.Items.Count)
                    return index;
                else
                    return 0;
            }
            set
            {
                // Every pass assigns the same value; with no rows the loop does not run and the
                // selection is left as it is.
                for (int i = 0; i < groupListBox.Items.Count; i++)
                {
                    if (value >= 0 && value < groupListBox.Items.Count)
                        groupListBox.SelectedIndex = value;
                    else
                        groupListBox.SelectedIndex = -1;
                }
            }
        }
        /// <summary>
        /// データリンク設定記憶スロットのタイプ名リスト取得／セットする
        /// </summary>
        public Tools.DataLinkSettings DataLinkSettings
        {
            get
            {
                return dataLinkSettings;
            }
            set
            {
                dataLinkSettings = value;
            }
        }

        #endregion

        #region 内部関数

        /// <summary>
        /// リストを初期化する
        /// </summary>
        void  InitDataGridList()
		{
			newID = 0;

			int idCnt = 0;
			// IDs follow the key enumeration order: with three keys the IDs are 0, 1, 2 and newID
			// ends at 2.
			foreach (string name in dataLinkSettings.Setting.Keys)
			{
				TypeNameItem item = new TypeNameItem();
				item.TypeName = name;
				item.ID = (uint)idCnt;
                int index = groupListBox.Items.Add(item);
				// Each add selects the new row, so the last row ends up selected.
				groupListBox.SelectedIndex = index;
				newID = (uint)idCnt;
				idCnt++;
			}

            copybutton.Enabled = groupListBox.Items.Count > 0;

			editButton.Enabled = groupListBox.Items.Count > 0;
			deleteButton.Enabled = groupListBox.Items.Count > 0;

			
			// Only an empty list leaves nothing selected here, so the move buttons are disabled
			// directly.
			if (groupListBox.SelectedIndex == -1)
			{
				upButton.Enabled = downButton.Enabled = false;
			}
		}

		/// <summary>
		/// 登録済みのタイプ名リストを作成
		/// </summary>
		/// <returns></returns>
		private System.Collections.Specialized.StringCollection GetExistTypeNames()
		{
			// Includes rows added this session; passed to NameInputDialog as the names already in
			// use.
			System.Collections.Specialized.StringCollection existTypeNames = new System.Collections.Specialized.StringCollection();
			for (int i = 0; i < groupListBox.Items.Count; ++i)
			{
				TypeNameItem item = groupListBox.Items[i] as TypeNameItem;
				existTypeNames.Add(item.TypeName);
			}
			return existTypeNames;
		}

		/// <summary>
		/// 編集後のタイプ名リストを取得
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, uint> GetEditTypeNameList()
		{
			Dictionary<string, uint> list = new Dictionary<string, uint>();
			for (int i = 0; i < groupListBox.Items.Count; ++i)
			{
				TypeNameItem item = groupListBox.Items[i] as TypeNameItem;
                // The indexer is used instead of Add, so a repeated name keeps the later row's ID
                // rather than throwing.
                list[item.TypeName] = item.ID;
			}

			return list;
		}

		public Dictionary<uint, uint> GetCopyFormerID()
		{
			return copyFormerID;
		}

		#endregion

		#region ボタン関連処理

		/// <summary>
		/// 「追加」ボタンをクリック
		/// </summary>
		private void AddButton_Click(object sender, System.EventArgs e)
		{
			TypeNameItem item;

			string name = null;
			string initialName;
			int i = 1;
            var existNames = GetExistTypeNames();
            // Finds the first free default name: if "新規タイプ" and "新規タイプ2" exist, it tries those,
            // then settles on "新規タイプ3"; the first try has no number.
            do
            {
                initialName = "新規タイプ";
                if (i > 1)
                {
                    initialName += i;
                }
                ++i;
            } while (existNames.Contains(initialName));
            
            name = null;
            // On OK, name receives the entered text through the ref parameter.
            DialogResult result = NameInputDialog.Show("タイプの追加", "タイプ", initialName, existNames, ref name);
            
            if (result == DialogResult.OK)
            {
				newID++;
				item = new TypeNameItem();
                item.TypeName = name;
                item.ID = newID;
                int index = groupListBox.Items.Add(item);
                groupListBox.SelectedIndex = index;

				// A self-mapping marks a new type that has no source entry.
				copyFormerID[item.ID] = item.ID;
            }

            // Also runs after a cancel, where it leaves the states unchanged.
            copybutton.Enabled = groupListBox.Items.Count > 0;

            editButton.Enabled = groupListBox.Items.Count > 0;
            deleteButton.Enabled = groupListBox.Items.Count > 0;

        }

		/// <summary>
		/// 「名称編集」ボタンをクリック
		/// </summary>
		private void EditButton_Click(object sender, System.EventArgs e)
		{
            string name = null;
            int index = groupListBox.SelectedIndex;
            if (index < 0 || index >= groupListBox.Items.Count)
                return;
            TypeNameItem item = groupListBox.Items[index] as TypeNameItem;
            System.Collections.Specialized.StringCollection existNames =  GetExistTypeNames();
			string oldName = item.TypeName;
			// Drops the row's own current name from the names in use, so keeping or re-entering it
			// is not treated as a clash.
			existNames.Remove(oldName);
            name = null;
            if (NameInputDialog.Show("タイプの編集", "タイプ", oldName, existNames, ref name) == DialogResult.OK)
            {
                if (name != oldName)
                {
                    (groupListBox.Items[index] as TypeNameItem).TypeName = name;
                    // The rows are owner-drawn from TypeName, and changing the field alone does
                    // not repaint the list.
                    groupListBox.Invalidate();
                }
            }
		}

		/// <summary>
		/// 「削除」ボタンをクリック
		/// </summary>
		private void DeleteButton_Click(object sender, System.EventArgs e)
		{
			int index = groupListBox.SelectedIndex;
			if (index >= 0 && index < groupListBox.Items.Count)
			{
				string name = groupListBox.Text;
				if(Application.MessageBox.ShowInformationYesNo(String.Format("「{0}」のタイプを削除しますか？", name), "タイプの削除") != DialogResult.Yes)
					return;

				TypeNameItem item = groupListBox.Items[index] as TypeNameItem;
				// Only rows added or copied this session have an entry; original rows have none.
				if (copyFormerID.ContainsKey(item.ID))
				{
					copyFormerID.Remove(item.ID);
				}

				groupListBox.Items.RemoveAt(index);
				if (groupListBox.Items.Count > 0)
				{
					// Keeps a nearby selection: deleting row 3 selects row 2, and deleting row 0
					// selects the new first row.
					int i = (index == 0) ? 0 : index - 1;
					groupListBox.SelectedIndex = i;
				}

                copybutton.Enabled = groupListBox.Items.Count > 0;

                editButton.Enabled = groupListBox.Items.Count > 0;
				deleteButton.Enabled = groupListBox.Items.Count > 0;

				// 選択状態が無ければ上下ボタンは不要
				if (groupListBox.SelectedIndex == -1)
				{
					upButton.Enabled = downButton.Enabled = false;
				}
			}
		}

		/// <summary>
		/// 「複製」ボタンをクリック
		/// </summary>
		private void CopyButton_Click(object sender, System.EventArgs e)
		{
			TypeNameItem item;

			string name = null;

			int index = groupListBox.SelectedIndex;

			if (index < 0 || index >= groupListBox.Items.Count)
				return;
			TypeNameItem copyFormerItem = groupListBox.Items[index] as TypeNameItem;

            var existNames = GetExistTypeNames();
			string dstName = copyFormerItem.TypeName;
			int cnt = 2;

			string initialName;
			do
			{
				// Suffixes start at 2: copying "A" when "A(2)" exists gives "A(3)".
				initialName = dstName + "(" + cnt + ")";
				++cnt;
			} while (existNames.Contains(initialName));
			
			name = null;
			if (NameInputDialog.Show("タイプの複写", "タイプ", initialName, existNames, ref name, true) == DialogResult.OK)
			{
				newID++;
				item = new TypeNameItem();
				item.TypeName = name;
				item.ID = newID;
				int indexItem = groupListBox.Items.Add(item);
				groupListBox.SelectedIndex = indexItem;

				// Copying a row that is itself a copy maps to that copy's ID, not to the entry it
				// came from.
				copyFormerID[item.ID] = copyFormerItem.ID;
			}
		}

        #endregion

        #region どらっぐ＆どろっぷ

        /// <summary>
        /// リスト項目を描画する
        /// </summary>
        private void GroupListBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Index is -1 when there are no rows to draw.
			if (e.Index < 0)
			{    // デザイナ対策
				return;
			}

			e.DrawBackground();

			TypeNameItem item = groupListBox.Items[e.Index] as TypeNameItem;
			if (item == null)
			{
				return;
			}

			// Despite the name, this is the text colour; DrawItemEventArgs.ForeColor already
			// switches to the highlight text colour for a selected row.
			Color back = e.ForeColor;
			string text = item.TypeName;

			Rectangle rect = e.Bounds;

			// NoPrefix shows '&' literally, and EndEllipsis trims names wider than the row.
			TextRenderer.DrawText(e.Graphics, text, e.Font, rect, back,
						TextFormatFlags.EndEllipsis |
						TextFormatFlags.NoPrefix |
						TextFormatFlags.VerticalCenter |
						TextFormatFlags.PreserveGraphicsClipping |
						TextFormatFlags.PreserveGraphicsTranslateTransform);
		}

		/// <summary>
		/// リスト項目上でダブルクリックした場合は、名前変更モードに入る
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void GroupListBox_DoubleClick(object sender, System.EventArgs e)
		{
			// Reuses rename, which does nothing when no row is selected.
			EditButton_Click(sender, e);
		}

		/// <summary>
		/// リスト項目が切り替わったとき、ボタンを入れ替える
		/// </summary>
		private void GroupListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Up needs a row above the selection and down a row below it; no selection (-1)
			// disables both.
			upButton.Enabled = groupListBox.SelectedIndex > 0;
			downButton.Enabled = groupListBox.SelectedIndex >= 0
				&& groupListBox.SelectedIndex < groupListBox.Items.Count - 1;
		}
		#endregion
    }
}
