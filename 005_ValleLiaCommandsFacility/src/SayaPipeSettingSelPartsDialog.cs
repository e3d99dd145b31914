/*
 * A modal dialog for picking a part: the left tree shows a parts subtree chosen by mode and
 * language, and selecting a tree node fills a read-only grid with the exchanged names of the part
 * items found through partsSheets. The caller builds the dialog with a mode, the parts sheets and
 * the name settings, then calls DisplayLanguageComboBox (which runs SetTree), and can then call
 * Expand to open the tree at a given part. partsID is shared state: Expand stores it, and both the
 * grid refill in treeView1_AfterSelect and the Shown handler use it to reselect the matching row.
 * After the dialog closes, the result is read through JointName, Path, LanguageType and
 * GetPartsItem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// さや管部材選択ダイアログ
	/// </summary>
	public class SayaPipeSettingSelPartsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private ValleLia.Forms.Controls.SpotPartsTreeView treeView1;
		private ValleLia.Forms.Controls.SplitContainer splitContainer1;
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline languageComboBox;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Picks the subtree SetTree loads: 0 piping, 3 protection pipe, 4 protection joint; any
		/// other value matches no case, so the tree is cleared and the title is left unchanged.
		/// </summary>
		int ductMode;

		ValleLia.Databases.PartsSheets partsSheets = null;
		ValleLia.Tools.ExchangeNameSettings exchangeNameSettings = null;

		/// <summary>
		/// Part to highlight in the grid; set by Expand(PartsID) and read whenever the grid is
		/// refilled and when the form is shown.
		/// </summary>
		ValleLia.Tools.PartsID partsID = null;

		/// <summary>
		/// Language the tree was last built for; the combo handler compares against it so the tree
		/// is rebuilt only on a real change.
		/// </summary>
		SpotPartsTreeLanguage prevLanguage;

		#region コンストラクタ
		/// <summary>
		/// コンストラクタです。
		/// </summary> 
        public SayaPipeSettingSelPartsDialog(int mode, ValleLia.Databases.PartsSheets sheets, ExchangeNameSettings exchangeNameSettings)
		{
			// If any step throws, the partly built form is disposed before the exception is
			// rethrown to the caller.
			try {
				this.exchangeNameSettings = exchangeNameSettings;
				ductMode = mode;
				partsSheets = sheets;
				InitializeComponent();

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				// In mode 3 the first grid column, which receives the s2 name in
				// treeView1_AfterSelect, is hidden.
				if (ductMode == 3) {
					this.Column3.Visible = false;
				}

				partsID = null;
			}
			catch {
				base.Dispose(true);
				throw;
			}
		}	//end of Constructor
		#endregion

		/// <summary>
		/// コンポーネントを破棄します。
		/// </summary>
		private void DisposeComponents()
		{
			// Dispose calls this on the disposing path only, so components are released there, and
			// base.Dispose always runs afterwards.
			IContainer container = components;
			if (container != null) {
				container.Dispose();
			}
			System.GC.KeepAlive(this);
		}

		/// Clean up any resources being used.
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The finally block makes base.Dispose(true) run even if disposing the components
			// throws, and the return keeps base.Dispose(false) from also running.
			if (disposing) {
				try {
					DisposeComponents();
				}
				finally {
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}	//end of protected override void Dispose(bool disposing)

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SayaPipeSettingSelPartsDialog));
			this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
			this.treeView1 = new ValleLia.Forms.Controls.SpotPartsTreeView();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.languageComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
			this.splitContainer1.Panel1.Controls.Add(this.treeView1);
			// 
			// splitContainer1.Panel2
			// 
			resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
			this.splitContainer1.Panel2.Controls.Add(this.dataGridView);
			// 
			// treeView1
			// 
			resources.ApplyResources(this.treeView1, "treeView1");
			this.treeView1.HideSelection = false;
			this.treeView1.Name = "treeView1";
			this.treeView1.RowsDownButton = null;
			this.treeView1.RowsUpButton = null;
			this.treeView1.ShowNodeToolTips = true;
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			this.treeView1.DoubleClick += new System.EventHandler(this.treeView1_DoubleClick);
			// 
			// dataGridView
			// 
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column3,
            this.Column2,
            this.Column1});
			this.dataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
			this.dataGridView.GridColor = System.Drawing.SystemColors.Window;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = null;
			this.dataGridView.ReadOnly = true;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowsDownButton = null;
			this.dataGridView.RowsUpButton = null;
			this.dataGridView.RowTemplate.Height = 16;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellDoubleClick);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
			// 
			// Column3
			// 
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			// 
			// Column2
			// 
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			// 
			// Column1
			// 
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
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
			// languageComboBox
			// 
			resources.ApplyResources(this.languageComboBox, "languageComboBox");
			this.languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.languageComboBox.Name = "languageComboBox";
			this.languageComboBox.SelectedIndexChanged += new System.EventHandler(this.LanguageComboBox_SelectedIndexChanged);
			// 
			// SayaPipeSettingSelPartsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.languageComboBox);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SayaPipeSettingSelPartsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Shown += new System.EventHandler(this.SayaPipeSettingSelPartsDialog_Shown);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 選択したダクト部材のジョイント名を返します。
		/// </summary>
		public string JointName
		{
			get { 
				// Requires a selected tree node; with none, SelectedNode is null and this line
				// throws.
				string jointName = this.treeView1.SelectedNode.Text;
				System.GC.KeepAlive(this);
				return jointName;
			}
		}

		/// <summary>
		/// 選択したダクト部材の図面格納パスを返します。
		/// </summary>
		public string Path
		{
			get {
				// Gives the JointGroupName of the parts folder behind the selected node, or an
				// empty string when there is no selection, no sheets or no matching folder.
				ValleLia.Databases.PartsFolder folder = GetPartsFolder();
				if (folder != null) {
					string path = folder.JointGroupName;
					System.GC.KeepAlive(this);
					return path;
				}
				System.GC.KeepAlive(this);
				return "";
			}
		}

		/// <summary>
		/// 圧送管の場合true
		/// </summary>
		public bool DuctMode
		{
			set { 
				// true maps to mode 1 and false to mode 0; SetTree has a case for 0 but none for
				// 1.
				ductMode = value ? 1 : 0;
			}
		}

		/// <summary>
		/// 言語種別
		/// </summary>
		public SpotPartsTreeLanguage LanguageType
		{
			get {
				// With a combo selection, "CN" gives CN, "EN" gives EN and any other value gives
				// JP; with no selection (index -1, as when the combo was never filled) the
				// application default language is used.
				if (this.languageComboBox.SelectedIndex >= 0) {
					string sLaunguageType_CN = "CN";
					if (this.languageComboBox.Value == sLaunguageType_CN) {
						System.GC.KeepAlive(this);
						return SpotPartsTreeLanguage.CN;
					}
					string sLaunguageType_EN = "EN";
					if (this.languageComboBox.Value == sLaunguageType_EN) {
						System.GC.KeepAlive(this);
						return SpotPartsTreeLanguage.EN;
					}
					return SpotPartsTreeLanguage.JP;
				}
				SpotPartsTreeLanguage temp_language = ValleLia.Application.SpotPartsTreeDefaultLanguage;
				System.GC.KeepAlive(this);
				return temp_language;
			}
			set {
				// Looks for the first ValueListItem whose Value equals the enum name and selects
				// it, falling back to index 0. Changing SelectedIndex raises the
				// SelectedIndexChanged handler, which may rebuild the tree before prevLanguage is
				// updated below.
				if(this.languageComboBox.Value == value.ToString()) {
					System.GC.KeepAlive(this);
					return;
				}
	
				int index = -1;
				for(int i=0; i<this.languageComboBox.Items.Count; i++) {
					ValueListItem item = this.languageComboBox.Items[i] as ValueListItem;
					if(item != null) {
						if(item.Value == value.ToString()) {
							index = i;
							break;
						}
					}
				}
				if(index > -1) {
					this.languageComboBox.SelectedIndex = index;
				}
				else {
					this.languageComboBox.SelectedIndex = 0;
				}
				// Reads back what the combo actually shows, so if EN is requested but only JP and
				// CN are listed, prevLanguage becomes the language at index 0.
				prevLanguage = LanguageType;
			}
		}

		/// <summary>
		/// ツリーをセットします
		/// </summary>
		public void SetTree()
        {
            // Each of the three value-list entries is a backslash path that needs at least two
            // segments, or SetTree returns with the old tree untouched; for example "A\B" splits
            // into ["A","B"] and group1 becomes "A".
            string valueListID = "SayaPipeSettingSelFolderDialog.TreePath";
            ValleLia.Tools.ValueList vl = ValleLia.Application.get_ValueLists(LanguageType)[valueListID];
			if (vl == null) {
				System.GC.KeepAlive(this);
				return;
			}
			char[] spCode = new char[] {'\\'};
			string[] bufs = vl.get_NameOfValue("Cross-linkedPolyethylenePipe").Split(spCode);	//"架橋ポリエチレン管"の路線
			if (bufs.Length < 2) {
				System.GC.KeepAlive(this);
				return;
			}
			string[] bufs1 = vl.get_NameOfValue("ProtectionPipe").Split(spCode);				//サヤ管の路線
			if (bufs1.Length < 2) {
				System.GC.KeepAlive(this);
				return;
			}
			string[] bufs2 = vl.get_NameOfValue("PipeProtectionJoint").Split(spCode);			//さや管部材継手の路線
			if (bufs2.Length < 2) {
				System.GC.KeepAlive(this);
                 return;
			}

			string group1 = bufs[0];
			string group2 = bufs1[0];
			string group3= bufs1[1];
			string pipeprotectionjointname = bufs2[0];

            // The tree is cleared only after all three paths have passed their checks.
            this.treeView1.Nodes.Clear();

            //メインフレーム管と支管の初期化。
            switch (ductMode) {

                // 配管の場合
                case 0:
                    {
						// Any exception in the lookup chain is swallowed, so the tree stays empty
						// after the Clear above while the title is still set.
						try {
							string root = "材料";
							SpotPartsTree bujanTree = ValleLia.Application.get_SpotPartsTreeSystem(LanguageType).FindTreeByName(root);
							this.treeView1.InitTreeFolder(bujanTree.FindTreeByName(group1));
						}
						catch(Exception) {
						}
                        this.Text = "配管の選択";
                    }
                    break;
                // さや管の場合
                case 3:
                    {
						try {
							string root = "材料";
							SpotPartsTree bujanTree = ValleLia.Application.get_SpotPartsTreeSystem(LanguageType).FindTreeByName(root);
							// Mode 3 descends two levels: first to group2, then to its child
							// group3.
							this.treeView1.InitTreeFolder(bujanTree.FindTreeByName(group2).FindTreeByName(group3));
						}
						catch(Exception) {
						}
                        this.Text = "さや管の選択";
                    }
					break;

				case 4:		// さや管部材継手
                    {
						try {
							string root = "配管[データ]";
							SpotPartsTree bujanTree = ValleLia.Application.get_SpotPartsTreeSystem(LanguageType).FindTreeByName(root);
							// Mode 4 looks up the same name twice: a folder named after the joint,
							// then its child with that same name.
							this.treeView1.InitTreeFolder(bujanTree.FindTreeByName(pipeprotectionjointname).FindTreeByName(pipeprotectionjointname));
						}
						catch(Exception) {
						}
                        this.Text = "さや管部材の選択";
                    }
					break;
           }

          }	// end of public void SetTree()

		/// <summary>
		/// 指定された部材項目までツリーを展開して、該当する項目を選択します。
		/// </summary>
		public void Expand(PartsID partsID)
		{
			// Storing the ID lets each later grid refill select the matching row.
			this.partsID = partsID;
			Expand(partsID.FolderFullID);
			System.GC.KeepAlive(this);
		}	// end of public void Expand(PartsID partsID)

		/// <summary>
		/// 指定された部材項目までツリーを展開して、該当する項目を選択します。
		/// </summary>
		public void Expand(string path)
		{
			// Tries route, then subset, then parts-and-data lookups; the first non-null result
			// wins, and if all three fail nothing is expanded.
			SpotPartsTreeItem item = ValleLia.Application.get_SpotPartsTreeItemsSystem(LanguageType).FindRoute(path);
			if (item == null) {
				item = ValleLia.Application.get_SpotPartsTreeItemsSystem(LanguageType).FindSubset(path);
				if (item == null) {
					item = ValleLia.Application.get_SpotPartsTreeItemsSystem(LanguageType).FindPartsAndDatas(path);
					if (item == null) {
						System.GC.KeepAlive(this);
						return;
					}
				}
			}
			// Builds the path from the item's parent up to the root, with the item's own name left
			// out; for parents B under A under R this gives "R\A\B".
			SpotPartsTree tree = item.Parent;
			string itemPath = "";
			if (tree != null) {
				do {
					if (string.IsNullOrEmpty(itemPath)) {
						itemPath = tree.Name;
					}
					else {
						itemPath = tree.Name + "\\" + itemPath;
					}
					tree = tree.Parent;
				}
				while(tree != null);
			}
			char[] spCode = new char[] {'\\'};
			string[] nodes = itemPath.Split(spCode);
			TreeNodeCollection root = this.treeView1.Nodes;
			// Starts at segment 1, so the top name is skipped. Each level that is found by node
			// key is expanded and selected, which leaves the deepest match selected. A segment
			// that is not found is skipped, and the next segment is searched at the same level.
			for (int i=1; i<nodes.Length; i++) {
				if (root.ContainsKey(nodes[i])) {
					this.treeView1.Expand(root[nodes[i]]);
					this.treeView1.SelectedNode = root[nodes[i]];
					if (root[nodes[i]].Nodes == null) {
						break;
					}
					root = root[nodes[i]].Nodes;
				}
			}
			System.GC.KeepAlive(this);
		}	// end of public void Expand(string path)
	
		/// <summary>
		/// DataGridViewで選択されている部材を選択します
		/// </summary>
		public PartsItem GetPartsItem()
		{
			// Returns the PartsItem in the Tag of the first selected cell's row; because
			// MultiSelect is off and whole rows are selected, all selected cells are in one row.
			// Returns null when nothing is selected.
			if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count != 0) {
				foreach (DataGridViewCell cell in this.dataGridView.SelectedCells) {
					PartsItem partsItem = this.dataGridView.Rows[cell.RowIndex].Tag as PartsItem;
					System.GC.KeepAlive(this);
					return partsItem;
				}
			}
			System.GC.KeepAlive(this);
			return null;
		}	// end of public void GetPartsItem()
	
	
		/// <summary>
		/// 言語種別選択を表示します
		/// </summary>
		public void DisplayLanguageComboBox()
		{
			int selectedIndex;

			string valueListID = "LaunguageType";

			ValleLia.Tools.ValueList vl = ValleLia.Application.ValueLists[valueListID];

			// The combo is shown only when the language pack is enabled, the value list exists and
			// there is more than one enabled language; otherwise it is hidden and SetTree falls
			// back to the default language through LanguageType.
			if(ValleLia.Application.SpotPartsTreeLanguagePack.Enabled == true && vl != null) {
				//有効な言語パック取得
				List<string> str = new List<string>();

				foreach(SpotPartsTreeLanguage language in ValleLia.Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack()) {
					str.Add(language.ToString());
				}

				//有効な言語パック一つならコンボボックスは表示しない
				if(str.Count == 1) {
					this.languageComboBox.Visible = false;
					SetTree();
				}
				//有効な言語パックが二つ以上ならコンボボックスを表示する
				else {
					this.languageComboBox.Visible = true;
			
					selectedIndex = -1;
					int comboBoxIndex = 0;
					this.languageComboBox.Items.Clear();
					// Enabled languages are added in value-list order, and the entry matching the
					// application language is preselected; for a list JP, EN, CN with JP and CN
					// enabled and CN current, the items are JP, CN and the index is 1.
					for(int i=0; i<vl.Count; i++) {
						//有効な言語パックか確認して表示する
						if(str.Contains(vl[i].Value)) {
							this.languageComboBox.Items.Add(vl[i]);
							if(vl[i].Value == ValleLia.Application.SpotPartsTreeLanguage.ToString()) {
								selectedIndex = comboBoxIndex;
							}
							comboBoxIndex++;
						}
					}
					//選択された言語が無い場合は先頭を選択する
					if(selectedIndex == -1) {
						selectedIndex = 0;
					}
			
					// Setting the index can already rebuild the tree through the
					// SelectedIndexChanged handler; the SetTree call after it covers the case
					// where the language equals prevLanguage.
					this.languageComboBox.SelectedIndex = selectedIndex;
					SetTree();
					// Moves the split container down by the combo's height and shrinks it by the
					// same amount, so the combo sits above it without overlap.
					Point point = this.splitContainer1.Location;
		            this.splitContainer1.Location = new Point(point.X, point.Y + this.languageComboBox.Height);
					this.splitContainer1.Size = new Size(this.splitContainer1.Size.Width, this.splitContainer1.Size.Height - this.languageComboBox.Height);
		
					System.GC.KeepAlive(this);
				}
			}
			else {
				this.languageComboBox.Visible = false;
				SetTree();
			}
		}	// end of public void DisplayLanguageComboBox()

		/// <summary>
		/// 選択された項目が、部材選択リスト項目か?
		/// </summary>
		private ValleLia.Databases.PartsFolder GetPartsFolder()
		{
			// Maps the selected node's parts ID to its folder; returns null when there is no
			// selected parts ID or no sheets.
			PartsID sel = this.treeView1.GetSetectionPartsID();
			if (sel != null && partsSheets != null) {
				ValleLia.Databases.PartsFolder folder = partsSheets.GetPartsFolder(sel.FolderFullID);
				System.GC.KeepAlive(this);
				return folder;
			}
			else {
				System.GC.KeepAlive(this);
				return null;
			}
		}

		/// <summary>
		/// OKボタンの有効／無効をチェック
		/// </summary>
		private void CheckOKEnabled()
		{
		}	// end of private void CheckOKEnabled()

		/// <summary>
		/// 部材をリストに追加
		/// </summary>
		private void GetPartsItems(ValleLia.Databases.PartsFolder folder, List<PartsItem> list)
		{
			// Appends one item per ID in folder order; a null folder adds nothing.
			if (folder != null) {
				for(int i=0; i<folder.Count; i++) {
					list.Add(folder.GetPartsItem(folder.ItemIDs[i]));
				}
				System.GC.KeepAlive(this);
			}
		}	// end of private void GetPartsItems(ValleLia.Databases.PartsFolder folder, List<PartsItem> list)

		/// <summary>
		/// 部材をリストに追加
		/// </summary>
		private void GetPartsItems(SpotPartsTree tree, List<PartsItem> list)
		{
			// Walks depth-first, adding the items of this tree's own parts folders before
			// recursing into each child tree.
			if (tree != null) {
				for(int i=0; i<tree.TreeItemCount; i++) {
					if (tree.get_TreeItem(i).PartsID != null) {
						ValleLia.Databases.PartsFolder folder = partsSheets.GetPartsFolder(tree.get_TreeItem(i).PartsID.FolderFullID);

						GetPartsItems(folder, list);
					}
				}
				for(int i=0; i<tree.Count; i++) {
					GetPartsItems(tree[i], list);
				}
				System.GC.KeepAlive(this);
			}
		}	// end of private void GetPartsItems(SpotPartsTree tree, List<PartsItem> list)

		/// <summary>
		/// PartsIDのアイテムに該当するDataGridViewの行を選択する
		/// </summary>
		private void SelectionDataGridView(PartsID partsID)
		{
			// Selects the first row whose tagged item has the same FullID; a null or empty ID, or
			// an empty grid, leaves the selection as it is.
			if(this.dataGridView.Rows != null && this.dataGridView.Rows.Count > 0 && partsID != null && !partsID.IsEmpty()) {
				for(int i=0; i<this.dataGridView.Rows.Count; i++) {
					if(this.dataGridView.Rows[i].Tag != null) {
						PartsItem item = this.dataGridView.Rows[i].Tag as PartsItem;
						if(item != null && item.FullID == partsID.FullID) {
							this.dataGridView.Rows[i].Selected = true;
							break;
						}
					}
				}
			}
			System.GC.KeepAlive(this);
		}	// end of private void SelectionDataGridView(PartsID partsID)

		# region イベント

		/// <summary>
		/// ツリービューのダブルクリックコールバック
		/// </summary>
		private void treeView1_DoubleClick(object sender, System.EventArgs e)
		{
			// Double-clicking a leaf node accepts the dialog with OK; on a node that has children,
			// the dialog stays open.
			if (this.treeView1.SelectedNode == null) {
				System.GC.KeepAlive(this);
				return;
			}
			else if (this.treeView1.SelectedNode.Nodes == null || this.treeView1.SelectedNode.Nodes.Count == 0) {
				this.DialogResult = DialogResult.OK;
				Close();
			}
		}   // end of private void treeView1_DoubleClick(object sender, System.EventArgs e)

		/// <summary>
		/// ツリービューのノード移動コールバック
		/// </summary>
		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			string s1 = null;
			string s2 = null;
			string s3 = null;

			// Cleared first, so a node without a parts tree leaves the grid empty.
			this.dataGridView.Rows.Clear();

			SpotPartsTree folder = this.treeView1.GetSetectionPartsTree();
			if (folder == null) {
				CheckOKEnabled();
				return;
			}

			// For each tree item that has a PartsID, rows are added for its folder's items, but
			// only for items where GetExchangedName succeeds. Cells are added in the order s2, s1,
			// s3 to fill Column3, Column2 and Column1, and the row Tag keeps the item for
			// GetPartsItem and SelectionDataGridView.
			for (int i=0; i<folder.TreeItemCount; i++) {
				if (folder.get_TreeItem(i).PartsID == null) {
					continue;
				}
				PartsFolder pf = partsSheets.GetPartsFolder(folder.get_TreeItem(i).PartsID.FolderFullID);
				if (pf != null) {
					List<string> str = pf.ItemIDs;
					if (str != null && str.Count > 0) {
						foreach (string id in str) {
							PartsItem item = pf[id];
							if (item != null) {
								// Reset for each item so names from the previous item cannot carry
								// over through the ref parameters.
								s1 = null;
								s2 = null;
								s3 = null;
								if (FacilityEntity.GetExchangedName(item, this.exchangeNameSettings, ref s1, ref s2, ref s3)) {
									object[] obj = { s2, s1, s3 };
									int index = this.dataGridView.Rows.Add(obj);
									this.dataGridView.Rows[index].Tag = item;
								}
							}
						}
					}
				}
			}
			// Reapplies the preselected part after every refill.
			SelectionDataGridView(partsID);
			CheckOKEnabled();
		}

		/// <summary>
		/// DataGridViewの選択が変更されたときの呼び出しメソッドです。
		/// </summary>
		private void dataGridView_SelectionChanged(object sender, System.EventArgs e)
		{
			CheckOKEnabled();
		}	// end of private void dataGridView_SelectionChanged(object sender, System.EventArgs e)

		/// <summary>
		/// ダイアログ表示された時のイベント
		/// </summary>
		private void SayaPipeSettingSelPartsDialog_Shown(object sender, System.EventArgs e)
		{
			// Applies the preselection again once the form is on screen.
			SelectionDataGridView(partsID);
		}	// end of private void SayaPipeSettingSelPartsDialog_Shown(object sender, System.EventArgs e)

		/// <summary>
		/// DataGridViewのダブルクリックコールバック
		/// </summary>
		private void dataGridView_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// Setting DialogResult to OK closes the modal dialog; a double-click with no selection
			// is ignored.
			if (this.dataGridView.SelectedCells == null || this.dataGridView.SelectedCells.Count == 0) {
				System.GC.KeepAlive(this);
				return;
			}
			this.DialogResult = DialogResult.OK;
		}	// end of private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)

		/// <summary>
		/// 言語コンボボックスSelectedIndexChangedイベント
		/// </summary>
		private void LanguageComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Rebuilds the tree and clears the grid only when the shown language differs from the
			// last built one, so an index change that keeps the same language does nothing.
			SpotPartsTreeLanguage language = prevLanguage;
			if(language != LanguageType) {
				prevLanguage = LanguageType;
				SetTree();
				this.dataGridView.Rows.Clear();
				System.GC.KeepAlive(this);
			}
		}	// end of private void LanguageComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		#endregion
	}
}
