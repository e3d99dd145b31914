/*
 * Implements a modal dialog in which the user picks a parts folder from a tree and parts items
 * from a grid beside it. The constructor stores the mode and the parts sheets.
 * DisplayLanguageComboBox then fills the language box and calls SetTree, which roots the tree at a
 * folder chosen by the mode. Expand can then open and select the node that holds a given parts ID.
 * Selecting a node fills the grid from that node's folders. After the dialog closes, the caller
 * reads JointName, Path or GetPartsItems, all of which depend on the tree or grid selection left
 * behind.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
	public class OptionExchangeNameSelDialog : Form
	{
		#region Constructor
		public OptionExchangeNameSelDialog(int ductMode, PartsSheets sheets)
		{
			partsSheets = sheets;
			this.ductMode = ductMode;
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Text of the selected tree node, so a node must be selected before this is read.
		/// </summary>
		public string JointName
		{
			get
			{
				return treeView1.SelectedNode.Text;
			}
		}

		/// <summary>
		/// Group name of the folder behind the selected node, or an empty string when nothing is
		/// selected, no sheets were given or the folder is not found.
		/// </summary>
		public string Path
		{
			get
			{
				PartsFolder partsFolder = GetPartsFolder();
				if (null != partsFolder)
				{
					return partsFolder.JointGroupName;
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Maps true to 1 and false to 0, so this setter can only choose between those two modes.
		/// </summary>
		public bool DuctMode  { set { ductMode = ( value == true ) ? 1 : 0; } }

		/// <summary>
		/// The getter turns the selected code into the enum: "CN", "EN", and anything else becomes
		/// JP, while no selection gives the application default. The setter selects the item whose
		/// value matches the enum name and stores that language globally. If no item matches, it
		/// falls back to the first item and the default language.
		/// </summary>
		public SpotPartsTreeLanguage LanguageType
		{
			get
			{
				if (languageComboBox.SelectedIndex >= 0)
				{
					if (languageComboBox.Value == "CN")
					{
						return SpotPartsTreeLanguage.CN;
					}
					else if (languageComboBox.Value == "EN")
					{
						return SpotPartsTreeLanguage.EN;
					}
					else
					{
						return SpotPartsTreeLanguage.JP;
					}
				}
				else
				{
					return ValleLia.Application.SpotPartsTreeDefaultLanguage;
				}
			}
			set
			{
				string type;
				if (value == SpotPartsTreeLanguage.CN)
				{
					type = "CN";
				}
				else if (value == SpotPartsTreeLanguage.EN)
				{
					type = "EN";
				}
				else
				{
					type = "JP";
				}

				// Already showing this language, so nothing is reselected or saved again.
				if (languageComboBox.Value == type)
				{
					return;
				}

				for (int i = 0; i < languageComboBox.Items.Count; i++)
				{
					if (languageComboBox.Items[i] is ValueListItem item)
					{
						if (item.Value == value.ToString())
						{
							if (i > -1)
							{
								languageComboBox.SelectedIndex = i;
								ValleLia.Application.SpotPartsTreeLanguage = value;
								return;
							}
						}
					}
				}

				languageComboBox.SelectedIndex = 0;
				ValleLia.Application.SpotPartsTreeLanguage = ValleLia.Application.SpotPartsTreeDefaultLanguage;
			}
		}
		#endregion

		#region Methods

		#region "TreeSetting"
		/// <summary>
		/// Rebuilds the tree from the system parts tree for the current language, rooted at a
		/// subfolder chosen by ductMode. The subfolder names come from the
		/// "OptionExchangeNameSelDialog.TreePath" value list. If the value list or tree is missing,
		/// the tree is left empty.
		/// </summary>
		public void SetTree()
		{
			treeView1.Nodes.Clear();

			ValueLists valueLists = ValleLia.Application.get_ValueLists(LanguageType);
			if (valueLists == null)
				return;
			ValueList valueList = valueLists["OptionExchangeNameSelDialog.TreePath"];
			if (valueList == null)
				return;

			SpotPartsTree spotPartsTree = ValleLia.Application.get_SpotPartsTreeSystem(LanguageType);

			if (spotPartsTree == null)
				return;

			switch (ductMode)
			{
				// Mode 100 shows the same joint folder as mode 1; it differs only in how the grid
				// preselects (see treeView1_AfterSelect and the Load handler).
				case 1:
				case 100:
					{
						// A missing folder throws inside this block and is swallowed, leaving the
						// tree empty while the title is still set.
						try
						{
							SpotPartsTree pipingMember = spotPartsTree.FindTreeByName("配管[部材]");
							treeView1.InitTreeFolder(pipingMember.FindTreeByName(valueList.get_NameOfValue("Joint")));
						}
						catch (Exception)
						{
						}
						Text = "継手の選択";
					}
					break;
				case 2:
					{
						try
						{
							SpotPartsTree pipingMember = spotPartsTree.FindTreeByName("配管[部材]");
							treeView1.InitTreeFolder(pipingMember.FindTreeByName(valueList.get_NameOfValue("Valve")));
						}
						catch (Exception)
						{
						}
						Text = "弁類の選択";
					}
					break;
				case 0:
					{
						try
						{
							SpotPartsTree material = spotPartsTree.FindTreeByName("材料");
							treeView1.InitTreeFolder(material.FindTreeByName(valueList.get_NameOfValue("PipingMaterials")));
						}
						catch (Exception)
						{
						}
						Text = "配管の選択";
					}
					break;
				case 3:
					{
						// The value is a two-level path split on backslashes, e.g. "A\B" gives
						// folder A then subfolder B. With fewer than two parts the method returns
						// before setting the title.
						string[] subPath = valueList.get_NameOfValue("ProtectionPipe").Split('\\');
						if (subPath.Length < 2)
							return;

						try
						{
							SpotPartsTree material = spotPartsTree.FindTreeByName("材料");
							string subPath2 = subPath[1];
							treeView1.InitTreeFolder(material.FindTreeByName(subPath[0]).FindTreeByName(subPath2));
						}
						catch (Exception)
						{
						}
						Text = "さや管の選択";
					}
					break;
				case 4:
					{
						string[] subPath = valueList.get_NameOfValue("CeilingCap").Split('\\');
						if (subPath.Length < 2)
							return;

						try
						{
							SpotPartsTree partsCompleter = spotPartsTree.FindTreeByName("配管[データ]");
							string subPath2 = subPath[1];
							treeView1.InitTreeFolder(partsCompleter.FindTreeByName(subPath[0]).FindTreeByName(subPath2));
						}
						catch (Exception)
						{
						}
						Text = "さや管部材の選択";
					}
					break;
				case 5:
					{
						string[] subPath = valueList.get_NameOfValue("Fireproof").Split('\\');
						if (subPath.Length < 2)
							return;

						try
						{
							SpotPartsTree partsCompleter = spotPartsTree.FindTreeByName("配管[データ]");
							string subPath2 = subPath[1];
							treeView1.InitTreeFolder(partsCompleter.FindTreeByName(subPath[0]).FindTreeByName(subPath2));
						}
						catch (Exception)
						{
						}
						Text = "防火区画処理キットの選択";
					}
					break;
				case 6:
					{
						string[] subPath = valueList.get_NameOfValue("UBpenet").Split('\\');
						if (subPath.Length < 2)
							return;

						try
						{
							SpotPartsTree partsCompleter = spotPartsTree.FindTreeByName("配管[データ]");
							string subPath2 = subPath[1];
							treeView1.InitTreeFolder(partsCompleter.FindTreeByName(subPath[0]).FindTreeByName(subPath2));
						}
						catch (Exception)
						{
						}
						Text = "UB貫通キットの選択";
					}
					break;
				// Unknown modes leave the tree empty and the title unchanged.
				default:
					break;
			}
		}

		/// <summary>
		/// Remembers the ID so that mode 100 can preselect its grid row after the tree selection
		/// fills the grid.
		/// </summary>
		public void Expand(PartsID partsID)
		{
			this.partsID = partsID;
			Expand(partsID.FolderFullID);
		}

		/// <summary>
		/// Finds the item for the path, then walks its Parent chain upward, prepending each name to
		/// build a root-first path. Index 0 (the root name) is skipped, because the tree's top
		/// nodes start one level below it. For example, "R\A\B" expands and selects A among the top
		/// nodes, then B among A's children. A name not found is skipped while the search stays at
		/// the same level.
		/// </summary>
		public void Expand(string path)
		{
			SpotPartsTreeItem item = ValleLia.Application.get_SpotPartsTreeItemsSystem(LanguageType).FindSubset(path);
			if (null == item)
				return;

			SpotPartsTree tree = item.Parent;
			string fullpath = "";
			if (null != tree)
			{
				do
				{
					if (string.IsNullOrEmpty(fullpath))
					{
						fullpath = tree.Name;
					}
					else
					{
						fullpath = tree.Name + "\\" + fullpath;
					}
					tree = tree.Parent;
				} while (null != tree);
			}

			string[] treePaths = fullpath.Split('\\');
			TreeNodeCollection nodes = treeView1.Nodes;
			for (int i = 1; i < treePaths.Length; i++)
			{
				if (nodes.ContainsKey(treePaths[i]))
				{
					treeView1.Expand(nodes[treePaths[i]]);
					treeView1.SelectedNode = nodes[treePaths[i]];
					if (null == nodes[treePaths[i]].Nodes)
						break;
					nodes = nodes[treePaths[i]].Nodes;
				}
			}
		}
		#endregion

		#region "List取得"

		/// <summary>
		/// Adds each item of the folder except those whose hide property is "TRUE"; a missing
		/// property counts as "FALSE".
		/// </summary>
		private void GetPartsItems(PartsFolder folder, List<PartsItem> list)
		{
			if (folder == null)
				return;
			for (int i = 0; i < folder.Count; i++)
			{
				PartsItem pi = folder.GetPartsItem(folder.ItemIDs[i]);
				if (pi != null && pi.GetPropertyValue("部材配置の非表示", "FALSE") != "TRUE")
				{
					list.Add(pi);
				}
			}
		}

		/// <summary>
		/// Depth-first: first the folders referenced by this tree's own items, then each subtree
		/// recursively, so the list covers everything under the node.
		/// </summary>
		private void GetPartsItems(SpotPartsTree tree, List<PartsItem> list)
		{
			if (null == tree)
				return;
			for (int i = 0; i < tree.TreeItemCount; i++)
			{
				if (tree.get_TreeItem(i).PartsID != null)
				{
					PartsFolder folder = partsSheets.GetPartsFolder(tree.get_TreeItem(i).PartsID.FolderFullID);
					GetPartsItems(folder, list);
				}
			}
			for (int i = 0; i < tree.Count; i++)
			{
				GetPartsItems(tree.get_Item(i), list);
			}
		}

		/// <summary>
		/// Selected grid cells take precedence. Only when none are selected does it fall back to
		/// every visible item under the selected tree node, subfolders included.
		/// </summary>
		public List<PartsItem> GetPartsItems()
		{
			List<PartsItem> partsItems = new List<PartsItem>();
			if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
			{
				foreach (DataGridViewCell cell in dataGridView.SelectedCells)
				{
					if (cell.Value is PartsItem partsItem)
					{
						partsItems.Add(partsItem);
					}
				}
				return partsItems;
			}

			SpotPartsTree tree = treeView1.GetSetectionPartsTree();
			GetPartsItems(tree, partsItems);
			return partsItems;
		}
		#endregion


		#region"　初期化"
		/// <summary>
		/// 言語のコンボボックスを表示する。
		/// </summary>
		/// <param name="selectLanguage">初期化言語指定</param>
		/// <param name="isDispLanguage">言語ボックス挿入有無</param>
		public void DisplayLanguageComboBox(SpotPartsTreeLanguage selectLanguage, bool isDispLanguage)
		{
			// The combo is shown only when the caller asks for it, the language pack is enabled
			// and the "LaunguageType" value list exists; otherwise it is hidden and the tree is
			// built in the current language.
			ValueList valueList = ValleLia.Application.ValueLists["LaunguageType"];
			if (isDispLanguage && ValleLia.Application.SpotPartsTreeLanguagePack.Enabled && valueList != null)
			{
				List<string> stringTypeList = new List<string>();
				foreach (SpotPartsTreeLanguage type in ValleLia.Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack())
				{
					stringTypeList.Add(type.ToString());
				}

				if (stringTypeList.Count == 1)//使用できる言語が１つであれば、
				{
					languageComboBox.Visible = false;
					SetTree();//ツリービューを更新
				}
				else
				{
					// Adds value-list entries only for enabled languages, in value-list order, and
					// remembers the position of selectLanguage among the added items; if it is
					// absent, the first item is used.
					int selectIndex = -1;
					int index = 0;
					languageComboBox.Items.Clear();
					for (int i = 0; i < valueList.Count; i++)
					{
						if (stringTypeList.Contains(valueList[i].Value))
						{
							languageComboBox.Items.Add(valueList[i]);
							if (valueList[i].Value == selectLanguage.ToString())
							{
								selectIndex = index;
							}
							index++;
						}
					}
					if (selectIndex == -1)
					{
						selectIndex = 0;
					}
					languageComboBox.SelectedIndex = selectIndex;//ここで言語コンボボックスを更新
					// The split container is moved down and shortened by the combo's height so the
					// visible combo does not overlap the tree.
					splitContainer1.Location = new System.Drawing.Point(splitContainer1.Location.X, splitContainer1.Location.Y + languageComboBox.Height);//ツリーをコンボボックスの分だけ下に配置
					splitContainer1.Size = new System.Drawing.Size(splitContainer1.Size.Width, splitContainer1.Size.Height - languageComboBox.Height);//その分サイズを組み直し
					SetTree();//ツリービューを更新
				}
			}
			else//言語ビューコンボボックスを挿入しない場合は
			{
				languageComboBox.Visible = false;//言語ビューコンボは非表示
				SetTree();//ツリービューを更新
			}
		}

		public void DisplayLanguageComboBox(SpotPartsTreeLanguage selectLanguage)
		{
			DisplayLanguageComboBox(selectLanguage, true);
		}

		#endregion

		/// <summary>
		/// 選択したノードの パーツIDを取得する
		/// </summary>
		/// <returns></returns>
		private PartsFolder GetPartsFolder()
		{
			PartsID id = treeView1.GetSetectionPartsID();
			if (id != null && partsSheets != null)
			{
				return partsSheets.GetPartsFolder(id.FolderFullID);
			}

			return null;
		}

		/// <summary>
		/// OK ボタンの非選択、選択を決める
		/// </summary>
		private void CheckOKEnabled()
		{
		}

		/// <summary>
		/// Compares only the first cell of each row against the ID's FullID and selects the first
		/// match; an empty ID or an empty grid selects nothing.
		/// </summary>
		private void SelectionDataGridView(PartsID partsID)
		{
			if (dataGridView.Rows != null && dataGridView.Rows.Count > 0 && partsID != null && !partsID.IsEmpty())
			{
				for (int i = 0; i < dataGridView.Rows.Count; i++)
				{
					if (dataGridView.Rows[i].Cells != null && dataGridView.Rows[i].Cells.Count > 0)
					{
						if (dataGridView.Rows[i].Cells[0].Value is PartsItem pi)
						{
							if (pi.FullID == partsID.FullID)
							{
								dataGridView.Rows[i].Cells[0].Selected = true;
								break;
							}
						}
					}
				}
			}
		}
		#endregion

		#region EventHandler
		/// <summary>
		/// ダブルクリックしたら終了
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void treeView1_DoubleClick(object sender, EventArgs e)
		{
			if (treeView1.SelectedNode == null)
			{
				return;
			}

			// Only a leaf node accepts the dialog on double-click; double-clicking a node with
			// children does not close it.
			if (treeView1.SelectedNode.Nodes == null || treeView1.SelectedNode.Nodes.Count == 0)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Unlike GetPartsItems, this fills the grid only from the folders of the selected node
		/// itself, not from its subtrees, again hiding items whose hide property is "TRUE".
		/// </summary>
		private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
		{
			dataGridView.Rows.Clear();

			SpotPartsTree tree = treeView1.GetSetectionPartsTree();

			if (null != tree && partsSheets != null)
			{



				for (int i = 0; i < tree.TreeItemCount; i++)
				{
					if (tree.get_TreeItem(i).PartsID == null)
						continue;
					PartsFolder folder = partsSheets.GetPartsFolder(tree.get_TreeItem(i).PartsID.FolderFullID);
					if (folder != null)
					{
						List<string> paths = folder.ItemIDs;
						if (paths != null && paths.Count > 0)
						{
							foreach (string id in paths)
							{
								PartsItem pi = folder[id];
								if (pi != null && pi.GetPropertyValue("部材配置の非表示", "FALSE") != "TRUE")
								{
									dataGridView.Rows.Add(pi);
								}
							}
						}
					}
				}
				// Mode 100 preselects the row of the ID passed to Expand. Other modes select every
				// row, so GetPartsItems returns all listed items unless the user narrows the
				// selection.
				if (ductMode == 100)
				{
					SelectionDataGridView(partsID);
				}
				else
				{
					dataGridView.SelectAll();
				}
				CheckOKEnabled();
			}
			else
			{
				CheckOKEnabled();
			}
		}

		/// <summary>
		/// グリッドの選択値に変更があったら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataGridView_SelectionChanged(object sender, EventArgs e)
		{
			CheckOKEnabled();
		}

		/// <summary>
		/// 言語の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			//画面初期化中は何もしない
			if (!initializing)
			{
				// The language is saved before SetTree because SetTree reads LanguageType to
				// choose the trees.
				ValleLia.Application.SpotPartsTreeLanguage = LanguageType;  //言語の設定を保存する
				SetTree(); //ツリービューを更新
			}
		}

		private bool initializing = false;//初期化中か

		/// <summary>
		/// ダイアログ ロード
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OptionExchangeNameSelDialog_Load(object sender, EventArgs e)
		{
			initializing = true;
			if (ductMode == 100)
			{
				// Mode 100 allows a single grid selection, matching its single-row preselection.
				dataGridView.MultiSelect = false; 
			}
			else
			{
				// Outside mode 100 the ID given by Expand is not used, so it is dropped once the
				// form loads.
				partsID = null;
			}
			initializing = false;
		}
		#endregion

		#region 変数

		/// <summary>
		/// 0 to 6 choose the root folder and title in SetTree; 100 behaves like 1 but preselects a
		/// single row.
		/// </summary>
		private int ductMode;//Joint or Valve or Material
		private PartsSheets partsSheets;
		/// <summary>
		/// Set by Expand(PartsID) and read only by the grid preselection in mode 100.
		/// </summary>
		private PartsID partsID;
		#endregion

		#region コントロール

		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private ValleLia.Forms.Controls.SpotPartsTreeView treeView1;
		private ValleLia.Forms.Controls.SplitContainer splitContainer1;
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline languageComboBox;
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls: the tree in the split container's first panel and the read-only,
		/// single-column grid in the second. The OK and Cancel buttons close the dialog through
		/// their DialogResult values, and the tree, grid, combo and form events are wired to the
		/// handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionExchangeNameSelDialog));
			this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
			this.treeView1 = new ValleLia.Forms.Controls.SpotPartsTreeView();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.languageComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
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
			this.dataGridView.ColumnHeadersVisible = false;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column1});
			this.dataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
			this.dataGridView.GridColor = System.Drawing.SystemColors.Window;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = null;
			this.dataGridView.ReadOnly = true;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowsDownButton = null;
			this.dataGridView.RowsUpButton = null;
			this.dataGridView.RowTemplate.Height = 16;
			this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			// 
			// languageComboBox
			// 
			resources.ApplyResources(this.languageComboBox, "languageComboBox");
			this.languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.languageComboBox.Name = "languageComboBox";
			this.languageComboBox.SelectedIndexChanged += new System.EventHandler(this.LanguageComboBox_SelectedIndexChanged);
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
			// OptionExchangeNameSelDialog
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
			this.Name = "OptionExchangeNameSelDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.OptionExchangeNameSelDialog_Load);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
