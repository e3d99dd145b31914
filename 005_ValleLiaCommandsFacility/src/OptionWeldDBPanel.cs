/*
 * Edits per-size weld values for pipe parts: a check tree on the left lists pipe-material
 * categories from the parts tree, and a grid on the right shows one row per pipe size with seven
 * weld values. Checking tree nodes collects folder IDs into checkedPipes, and every handled check
 * change rebuilds the grid through SetList. SetList merges the folders' items by size with
 * InsertDBItems and blanks any value that disagrees between items of one size. Editing a cell
 * writes the new value, for every selected row, into the working WeldDBSettings under each checked
 * folder. Settings enter through ImportSettings and leave through ExportSettings, and tree
 * children load lazily from a dummy_node child on expand or check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using LibPartsFolder = ValleLia.Databases.PartsFolder;
using LibPartsItemBase = ValleLia.Databases.PartsItemBase;
using LibPartsSheets = ValleLia.Databases.PartsSheets;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Facility
{
	public class OptionWeldDBPanel : UserControl
	{
		private ValleLia.Forms.Controls.DataGridView dataGridView1;

		private ValleLia.Forms.Controls.CheckTreeView treeView;

		private ValleLia.Forms.Controls.SplitContainer splitContainer1;

		private DataGridViewTextBoxColumn Column1;

		private DataGridViewTextBoxColumn Column2;

		private DataGridViewTextBoxColumn Column3;

		private DataGridViewTextBoxColumn Column4;

		private DataGridViewTextBoxColumn Column5;

		private DataGridViewTextBoxColumn Column6;

		private DataGridViewTextBoxColumn Column7;

		private DataGridViewTextBoxColumn Column8;

		private IContainer components = null;

		/// <summary>
		/// Parts database that folder and item IDs are resolved against; passed to every
		/// InsertDBItems built here.
		/// </summary>
		private LibPartsSheets sheets;

		/// <summary>
		/// Nodes at this depth or shallower cannot be checked; with 0, treeView_BeforeCheck blocks
		/// only root nodes.
		/// </summary>
		private const int TreeDisableCheckLevel = 0;

		/// <summary>
		/// Merged size table behind the current grid rows; rebuilt by SetList and patched by cell
		/// edits so it matches the grid.
		/// </summary>
		private OptionWeldDBPanel.InsertDBItems items;

		/// <summary>
		/// Folder full IDs whose items fill the grid, kept free of duplicates by AddCheckedPipes.
		/// </summary>
		private List<string> checkedPipes;

		private TreeNode ignoreNode;

		/// <summary>
		/// Distinct row indexes that had selected cells when editing began; CellEndEdit applies the
		/// edited value to all of them.
		/// </summary>
		private List<int> editRows;

		/// <summary>
		/// Working copy of the weld settings: filled by ImportSettings, changed through the grid,
		/// copied out by ExportSettings.
		/// </summary>
		private WeldDBSettings weldDBs;

		/// <summary>
		/// While true, treeView_AfterCheck returns at once, so code can set Checked without list
		/// rebuilds or cascades.
		/// </summary>
		private bool noCheckEvent;

		/// <summary>
		/// True between BeforeCollapse and AfterCollapse; the MultiSelect setter skips unchecking
		/// nodes while it is set.
		/// </summary>
		private bool collapse;

		private bool listUpdating;

		private bool multiSelect;

		private SpotPartsTreeLanguage language;

		public OptionWeldDBPanel(LibPartsSheets sheets, SpotPartsTreeLanguage lan)
		{
			// Controls must exist before the column order and the tree are set up below.
			this.InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			// Reorders display only: Column8, which holds the seventh weld value at cell index 7,
			// is shown fourth, between Column3 and Column4; cell indexes used by SetList and
			// CellEndEdit stay as they are.
			this.Column1.DisplayIndex = 0;
			this.Column2.DisplayIndex = 1;
			this.Column3.DisplayIndex = 2;
			this.Column4.DisplayIndex = 4;
			this.Column5.DisplayIndex = 5;
			this.Column6.DisplayIndex = 6;
			this.Column7.DisplayIndex = 7;
			this.Column8.DisplayIndex = 3;
			// Language and the lists are assigned before SetPartsTree, which reads Language and
			// may add to checkedPipes.
			this.sheets = sheets;
			this.weldDBs = new WeldDBSettings();
			this.checkedPipes = new List<string>();
			this.editRows = new List<int>();
			this.language = lan;
			this.SetPartsTree();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the split container with the tree in the left panel and the grid in the right,
		/// applies localized resources and wires the tree and grid events that drive the panel.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionWeldDBPanel));
			this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
			this.treeView = new ValleLia.Forms.Controls.CheckTreeView();
			this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new DataGridViewTextBoxColumn();
			this.Column2 = new DataGridViewTextBoxColumn();
			this.Column3 = new DataGridViewTextBoxColumn();
			this.Column4 = new DataGridViewTextBoxColumn();
			this.Column5 = new DataGridViewTextBoxColumn();
			this.Column6 = new DataGridViewTextBoxColumn();
			this.Column7 = new DataGridViewTextBoxColumn();
			this.Column8 = new DataGridViewTextBoxColumn();
			((ISupportInitialize)this.splitContainer1).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((ISupportInitialize)this.dataGridView1).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.treeView);
			this.splitContainer1.Panel2.Controls.Add(this.dataGridView1);
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.Name = "treeView";
			this.treeView.BeforeCheck += new TreeViewCancelEventHandler(this.treeView_BeforeCheck);
			this.treeView.AfterCheck += new TreeViewEventHandler(this.treeView_AfterCheck);
			this.treeView.BeforeCollapse += new TreeViewCancelEventHandler(this.treeView_BeforeCollapse);
			this.treeView.AfterCollapse += new TreeViewEventHandler(this.treeView_AfterCollapse);
			this.treeView.BeforeExpand += new TreeViewCancelEventHandler(this.treeView_BeforeExpand);
			this.treeView.AfterSelect += new TreeViewEventHandler(this.treeView_AfterSelect);
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.BackgroundColor = SystemColors.Window;
			this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new DataGridViewColumn[]
			{
				this.Column1,
				this.Column2,
				this.Column3,
				this.Column4,
				this.Column5,
				this.Column6,
				this.Column7,
				this.Column8
			});
			this.dataGridView1.DisplayDisabled = false;
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridView1.RowTemplate.Height = 21;
			this.dataGridView1.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
			this.dataGridView1.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
			// 
			// Column1
			// 
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// Column2
			// 
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// Column3
			// 
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// Column4
			// 
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// Column5
			// 
			resources.ApplyResources(this.Column5, "Column5");
			this.Column5.Name = "Column5";
			this.Column5.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// Column6
			// 
			resources.ApplyResources(this.Column6, "Column6");
			this.Column6.Name = "Column6";
			this.Column6.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// Column7
			// 
			resources.ApplyResources(this.Column7, "Column7");
			this.Column7.Name = "Column7";
			this.Column7.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// Column8
			// 
			resources.ApplyResources(this.Column8, "Column8");
			this.Column8.Name = "Column8";
			this.Column8.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// OptionWeldDBPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.splitContainer1);
			this.Name = "OptionWeldDBPanel";
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((ISupportInitialize)this.splitContainer1).EndInit();
			this.splitContainer1.ResumeLayout(false);
			((ISupportInitialize)this.dataGridView1).EndInit();
			this.ResumeLayout(false);
		}

		public bool MultiSelect
		{
			get
			{
				return this.multiSelect;
			}
			set
			{
				this.multiSelect = value;
				// Turning single selection on unchecks every node, except while the collapse flag
				// is set.
				if (!value && !this.collapse)
				{
					this.CheckOffTreeNodes();
				}
			}
		}

		public SpotPartsTreeLanguage Language
		{
			get
			{
				return this.language;
			}
			set
			{
				// An unchanged language does nothing; otherwise the tree is rebuilt with the new
				// names, all checks and collected pipes are cleared, and SetList empties the grid.
				if (this.language != value)
				{
					this.language = value;
					this.SetPartsTree();
					this.CheckClear();
					this.SetList();
				}
			}
		}

		protected void SetPartsTree()
		{
			// The root path is a fixed top folder joined with the localized name of the
			// pipe-material category, so the tree follows Language.
			string material = ValleLia.Application.get_ValueLists(this.Language)["PartsSubSetTreeCategory"].get_NameOfValue("PipeMaterial");
			int[] levels = new int[] { 0 };
			this.treeView.Nodes.Clear();
			string path = "材料" + "\\" + material;
			// With an empty selection path no node matches, so SetTreeNodes returns null and
			// nothing is selected.
			this.treeView.SelectedNode = this.SetTreeNodes(path, "", 1, levels, "", this.treeView.Nodes, false);
			this.treeView.DisplayCheckBox(0);
		}

		protected void SetList()
		{
			// With no checked pipes the grid stays empty and items keeps its previous contents.
			this.dataGridView1.Rows.Clear();
			if (this.checkedPipes.Count == 0)
			{
				return;
			}
			Cursor cursor = this.Cursor;
			this.Cursor = ValleLia.Application.Cursors["WaitCursor"];
			// Each folder is collected on its own and then joined, so Add compares items of one
			// size inside a folder and Join compares them across folders.
			this.items = new OptionWeldDBPanel.InsertDBItems(this.sheets, this.weldDBs);
			foreach (string pipe in this.checkedPipes)
			{
				OptionWeldDBPanel.InsertDBItems pipeItems = new OptionWeldDBPanel.InsertDBItems(this.sheets, this.weldDBs);
				LibPartsFolder folder = this.sheets.GetPartsFolder(pipe);
				if (folder != null && folder.Count > 0)
				{
					foreach (string itemID in folder.ItemIDs)
					{
						pipeItems.Add(folder.FolderFullID + "\\" + itemID);
					}
				}
				this.items.Join(pipeItems);
			}
			this.listUpdating = true;
			foreach (OptionWeldDBPanel.InsertDBItem item in this.items.GetOutputList())
			{
				int row = this.dataGridView1.Rows.Add();
				this.dataGridView1.Rows[row].Cells[0].Value = item.Size;
				for (int i = 0; i < 7; i++)
				{
					// A value is blanked when items of that size disagree for this weld type; e.g.
					// two items of size 9.52 holding 1.0 and 1.2 in slot 2 leave cell 3 empty.
					string text = item.Differences[i] ? "" : item.WeldDBs[i].ToString();
					this.dataGridView1.Rows[row].Cells[i + 1].Value = text;
				}
			}
			this.listUpdating = false;
			this.Cursor = cursor;
		}

		/// <summary>
		/// Builds nodes for the children of the parts tree at path, recursing into folders, and
		/// returns the node whose path pathSel starts with, or null. With levels {0}, as every
		/// caller passes, each level gets its own node; otherwise only levels hit by a running sum
		/// of levels show, and hidden levels fold their names into topname, the text prefix of the
		/// next visible node.
		/// </summary>
		protected TreeNode SetTreeNodes(string path, string pathSel, int level, int[] levels, string topname, TreeNodeCollection nodes, bool @checked)
		{
			SpotPartsTree tree = ValleLia.Application.get_SpotPartsTreeSystem(this.Language).FindTreeByFullName(path);
			if (tree == null)
			{
				return null;
			}
			TreeNode selected = null;
			ValueList category = ValleLia.Application.get_ValueLists(this.Language)["RefrigerantPipeCategory"];
			string pipe2Tube = category.get_NameOfValue("RefrigerantPipe2Tube");
			string pipe3Tube = category.get_NameOfValue("RefrigerantPipe3Tube");
			string pipe20mm2Tube = category.get_NameOfValue("RefrigerantPipe20mm2Tube");
			string pipe20mm3Tube = category.get_NameOfValue("RefrigerantPipe20mm3Tube");
			string aluminumPipe2Tube = category.get_NameOfValue("RefrigerantAluminumPipe2Tube");
			string aluminumPipe3Tube = category.get_NameOfValue("RefrigerantAluminumPipe3Tube");
			string aluminumPipe20mm2Tube = category.get_NameOfValue("RefrigerantAluminumPipe20mm2Tube");
			string aluminumPipe20mm3Tube = category.get_NameOfValue("RefrigerantAluminumPipe20mm3Tube");
			foreach (SpotPartsTree child in tree)
			{
				// Under the top-level categories (level 2) the eight refrigerant pipe categories
				// are skipped by localized name.
				if (level == 2)
				{
					if (child.Name == pipe2Tube || child.Name == pipe3Tube || child.Name == pipe20mm2Tube || child.Name == pipe20mm3Tube
						|| child.Name == aluminumPipe2Tube || child.Name == aluminumPipe3Tube || child.Name == aluminumPipe20mm2Tube || child.Name == aluminumPipe20mm3Tube)
					{
						continue;
					}
				}
				// Only children with bit 0 of FablicateDbFlag set are listed.
				if (((int)child.FablicateDbFlag & 1) == 0)
				{
					continue;
				}
				bool visible = false;
				if (child.Count != 0 && (levels.Length != 1 || levels[0] != 0))
				{
					int sum = 0;
					for (int i = 0; i < levels.Length && levels[i] != 0; i++)
					{
						sum += levels[i];
						if (sum == level)
						{
							visible = true;
							break;
						}
					}
				}
				else
				{
					visible = true;
				}
				TreeNodeCollection childNodes = nodes;
				string text = child.Name;
				if (!string.IsNullOrEmpty(topname))
				{
					text = topname + " " + text;
				}
				string childPath = path + "\\" + child.Name;
				TreeNode node = null;
				if (visible)
				{
					node = new TreeNode();
					node.Name = childPath;
					node.Text = text;
					// New nodes take the parent's check state, so lazily loaded children of a
					// checked folder arrive checked and register their pipes.
					node.Checked = @checked;
					if (child.Count != 0)
					{
						node.ImageKey = "Folder";
						node.SelectedImageKey = "Folder";
					}
					else
					{
						node.ImageKey = "File";
						node.SelectedImageKey = "File";
						List<SpotPartsTreeItem> treeItems = new List<SpotPartsTreeItem>();
						for (int i = 0; i < child.TreeItemCount; i++)
						{
							treeItems.Add(child.get_TreeItem(i));
						}
						// Leaf nodes carry their tree items in Tag; AddCheckedPipes,
						// RemoveCheckedPipes and IsPipeChecked read folder IDs from it.
						node.Tag = treeItems;
						if (@checked)
						{
							this.AddCheckedPipes(treeItems);
						}
					}
					nodes.Add(node);
					childNodes = node.Nodes;
					@checked = node.Checked;
					text = "";
					if (pathSel.StartsWith(childPath))
					{
						selected = node;
					}
				}
				if (child.Count != 0)
				{
					// Visible folders off the selection path get a single dummy_node child instead
					// of their subtree, so they show an expand button; SetChildNodesPipe replaces
					// it on expand or check.
					if (visible && !pathSel.StartsWith(childPath))
					{
						TreeNode dummy = new TreeNode();
						dummy.Name = "dummy_node";
						childNodes.Add(dummy);
						continue;
					}
					// Reached for hidden folders or those on the selection path; hidden ones add
					// their children straight into the parent's collection.
					TreeNode found = this.SetTreeNodes(childPath, pathSel, level + 1, levels, text, childNodes, @checked);
					if (found != null)
					{
						selected = found;
					}
					if (visible)
					{
						node.Expand();
					}
				}
			}
			return selected;
		}

		/// <summary>
		/// Loads real children only when the sole child is dummy_node, so repeat calls do nothing.
		/// For a root node (Level 0) SetTreeNodes gets level 2, the level the first build gives to
		/// the roots' children.
		/// </summary>
		protected void SetChildNodesPipe(TreeNode node)
		{
			if (node.Nodes.Count != 1 || node.Nodes[0].Name != "dummy_node")
			{
				return;
			}
			int[] levels = new int[] { 0 };
			int level = node.Level + 1;
			if (levels.Length != 1 || levels[0] != 0)
			{
				int sum = 0;
				for (int i = 0; i < levels.Length && i < level; i++)
				{
					sum += levels[i];
				}
				level = sum;
			}
			node.Nodes.Clear();
			if (!string.IsNullOrEmpty(node.Name))
			{
				this.SetTreeNodes(node.Name, "", level + 1, levels, "", node.Nodes, node.Checked);
			}
		}

		protected void CheckOffParents(TreeNode node)
		{
			// Events are muted so unchecking an ancestor folder does not cascade back down to its
			// other children.
			this.noCheckEvent = true;
			for (TreeNode parent = node.Parent; parent != null; parent = parent.Parent)
			{
				parent.Checked = false;
			}
			this.noCheckEvent = false;
		}

		protected void CheckClear()
		{
			// Muted so unchecking every node runs no per-node handling; checkedPipes is then
			// emptied directly.
			this.noCheckEvent = true;
			this.CheckOffTreeNodes(this.treeView.Nodes);
			this.checkedPipes.Clear();
			this.noCheckEvent = false;
		}

		public void ImportSettings(WeldDBSettings setting)
		{
			// Copies the given settings into the working copy and redraws the grid with the
			// imported values.
			this.weldDBs.Copy(setting, false);
			this.SetList();
		}

		public void ExportSettings(WeldDBSettings setting)
		{
			// Language flags come from the language packs enabled now, set before the whole
			// working copy is copied into setting.
			List<SpotPartsTreeLanguage> languages = ValleLia.Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack();
			this.weldDBs.set_LanguageFlag(SpotPartsTreeLanguage.JP, languages.Contains(SpotPartsTreeLanguage.JP));
			this.weldDBs.set_LanguageFlag(SpotPartsTreeLanguage.EN, languages.Contains(SpotPartsTreeLanguage.EN));
			this.weldDBs.set_LanguageFlag(SpotPartsTreeLanguage.CN, languages.Contains(SpotPartsTreeLanguage.CN));
			setting.Copy(this.weldDBs);
		}

		private void CheckOffTreeNodes(TreeNodeCollection nodes, bool @checked)
		{
			foreach (TreeNode node in nodes)
			{
				if (node != this.ignoreNode && node.Checked != @checked)
				{
					if (@checked)
					{
						node.Expand();
					}
					node.Checked = @checked;
				}
				if (node.Nodes != null && node.Nodes.Count > 0)
				{
					if (@checked)
					{
						this.SetChildNodesPipe(node);
					}
					this.CheckOffTreeNodes(node.Nodes, @checked);
				}
			}
		}

		private void CheckOffTreeNodes(TreeNodeCollection nodes)
		{
			this.CheckOffTreeNodes(nodes, false);
		}

		public void CheckOffTreeNodes()
		{
			this.CheckOffTreeNodes(this.treeView.Nodes, false);
		}

		/// <summary>
		/// Collects basePath + FullPath of every checked node in the subtree, depth first.
		/// </summary>
		private void GetTreeNodes(string basePath, TreeNodeCollection nodes, List<string> list)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Checked)
				{
					list.Add(basePath + node.FullPath);
				}
				if (node.Nodes != null && node.Nodes.Count > 0)
				{
					this.GetTreeNodes(basePath, node.Nodes, list);
				}
			}
		}

		/// <summary>
		/// Adds the folder ID of each tree item in a leaf's Tag; anything that is not a non-empty
		/// item list is ignored.
		/// </summary>
		private void AddCheckedPipes(object @object)
		{
			List<SpotPartsTreeItem> treeItems = @object as List<SpotPartsTreeItem>;
			if (treeItems != null && treeItems.Count > 0)
			{
				for (int i = 0; i < treeItems.Count; i++)
				{
					if (!this.checkedPipes.Contains(treeItems[i].FolderFullID))
					{
						this.checkedPipes.Add(treeItems[i].FolderFullID);
					}
				}
			}
		}

		private void RemoveCheckedPipes(object @object)
		{
			List<SpotPartsTreeItem> treeItems = @object as List<SpotPartsTreeItem>;
			if (treeItems != null && treeItems.Count > 0)
			{
				for (int i = 0; i < treeItems.Count; i++)
				{
					// A folder stays listed while any checked leaf still refers to it; the caller
					// has already unchecked this node, so it is not counted.
					if (!this.IsPipeChecked(this.treeView.Nodes, treeItems[i].FolderFullID))
					{
						this.checkedPipes.Remove(treeItems[i].FolderFullID);
					}
				}
			}
		}

		/// <summary>
		/// Depth-first search for a checked node whose Tag items include folderFullID.
		/// </summary>
		private bool IsPipeChecked(TreeNodeCollection nodes, string folderFullID)
		{
			foreach (TreeNode node in nodes)
			{
				List<SpotPartsTreeItem> treeItems = node.Tag as List<SpotPartsTreeItem>;
				if (node.Checked && treeItems != null && treeItems.Exists(item => item.FolderFullID == folderFullID))
				{
					return true;
				}
				if (this.IsPipeChecked(node.Nodes, folderFullID))
				{
					return true;
				}
			}
			return false;
		}

		private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			// Children replace dummy_node with events muted, and DisplayCheckBox is reapplied now
			// that the tree has new nodes.
			this.noCheckEvent = true;
			this.SetChildNodesPipe(e.Node);
			this.treeView.DisplayCheckBox(0);
			this.noCheckEvent = false;
		}

		private void treeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			this.collapse = true;
		}

		private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// Size comes from column 0 of the edited row, and all seven weld values are read from
			// that row, an empty cell counting as 0.
			double size = StringConvert.ToDouble(this.dataGridView1[0, e.RowIndex].Value.ToString());
			double[] values = new double[7];
			for (int i = 0; i < values.Length; i++)
			{
				object value = this.dataGridView1[i + 1, e.RowIndex].Value;
				values[i] = value == null ? 0d : StringConvert.ToDouble(value.ToString());
			}
			// Keyed by row index, so the edited row appears once even when editRows also holds it.
			Dictionary<int, double> rows = new Dictionary<int, double>();
			rows[e.RowIndex] = size;
			foreach (int row in this.editRows)
			{
				rows[row] = StringConvert.ToDouble(this.dataGridView1[0, row].Value.ToString());
			}
			// Grid column c holds weld type c - 1. E.g. editing column 3 on row 0 with rows 0 and
			// 2 selected copies the value into row 2's column 3 and into items, then, with two
			// checked pipes, makes four set_WeldDB calls keyed pipe\size.
			int weldType = e.ColumnIndex - 1;
			foreach (int row in rows.Keys)
			{
				if (row != e.RowIndex)
				{
					this.dataGridView1[e.ColumnIndex, row].Value = values[weldType];
					this.items.SetWeldDB(rows[row], weldType, values[weldType]);
				}
				foreach (string pipe in this.checkedPipes)
				{
					this.weldDBs.set_WeldDB((WeldDBSettings.WeldType)weldType, pipe + "\\" + rows[row].ToString(), values[weldType]);
				}
			}
		}

		private void treeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
			// Blocks checking of nodes at TreeDisableCheckLevel or above, which here are the
			// roots.
			if (e.Node.Level <= TreeDisableCheckLevel)
			{
				e.Cancel = true;
			}
		}

		private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			if (this.noCheckEvent)
			{
				return;
			}
			// A folder passes its check state down to its subtree; the leaves' own AfterCheck runs
			// add their pipes.
			if (e.Node.ImageKey == "Folder")
			{
				if (e.Node.Checked)
				{
					e.Node.Expand();
				}
				// In single selection all checks are cleared, which also unchecks this node, so
				// its state is put back with events muted.
				if (!this.multiSelect)
				{
					bool nodeChecked = e.Node.Checked;
					this.CheckClear();
					this.noCheckEvent = true;
					e.Node.Checked = nodeChecked;
					this.noCheckEvent = false;
				}
				Cursor cursor = this.Cursor;
				this.Cursor = ValleLia.Application.Cursors["WaitCursor"];
				bool oldMultiSelect = this.multiSelect;
				// Forced on during the cascade so each child's AfterCheck does not clear the
				// checks just made on its siblings.
				this.multiSelect = true;
				if (e.Node.Checked)
				{
					this.SetChildNodesPipe(e.Node);
				}
				this.CheckOffTreeNodes(e.Node.Nodes, e.Node.Checked);
				this.multiSelect = oldMultiSelect;
				this.Cursor = cursor;
			}
			else if (e.Node.Checked)
			{
				if (!this.multiSelect)
				{
					this.CheckClear();
				}
				// Re-checked because CheckClear in single selection has just unchecked it.
				this.noCheckEvent = true;
				e.Node.Checked = true;
				this.noCheckEvent = false;
				this.AddCheckedPipes(e.Node.Tag);
			}
			else
			{
				if (!this.multiSelect)
				{
					this.CheckClear();
				}
				this.RemoveCheckedPipes(e.Node.Tag);
				// Once a leaf is unchecked, its ancestor folders are unchecked too.
				this.CheckOffParents(e.Node);
			}
			// Each handled change ends by rebuilding the grid from checkedPipes.
			this.SetList();
		}

		private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			// Records the rows of all selected cells, each once; CellEndEdit applies the edited
			// value to them.
			this.editRows.Clear();
			foreach (DataGridViewCell cell in this.dataGridView1.SelectedCells)
			{
				if (!this.editRows.Contains(cell.RowIndex))
				{
					this.editRows.Add(cell.RowIndex);
				}
			}
		}

		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Selecting a node toggles its check, which runs through BeforeCheck and AfterCheck
			// like a click on the box.
			e.Node.Checked = !e.Node.Checked;
		}

		private void treeView_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			this.collapse = false;
		}

		/// <summary>
		/// One grid row: a size, seven weld values and, per value, a flag set when merged items of
		/// this size disagree.
		/// </summary>
		public class InsertDBItem : IComparable
		{
			public double Size;

			public double[] WeldDBs;

			public bool[] Differences;

			public InsertDBItem()
			{
				this.WeldDBs = new double[7];
				this.Differences = new bool[7];
			}

			/// <summary>
			/// Orders by Size so GetOutputList gives ascending sizes; only exact InsertDBItem
			/// objects are accepted, and any other type throws ArgumentException.
			/// </summary>
			public virtual int CompareTo(object obj)
			{
				bool sameType = obj.GetType() == typeof(OptionWeldDBPanel.InsertDBItem);
				int result;
				if (sameType)
				{
					OptionWeldDBPanel.InsertDBItem insertDBItem = obj as OptionWeldDBPanel.InsertDBItem;
					result = this.Size.CompareTo(insertDBItem.Size);
				}
				else
				{
					throw new ArgumentException("object is not a InsertDBItem");
				}
				return result;
			}
		}

		/// <summary>
		/// Merges pipe items into one InsertDBItem per parsed size, held in a dictionary keyed by
		/// that size.
		/// </summary>
		public class InsertDBItems
		{
			public InsertDBItems(LibPartsSheets sheets, WeldDBSettings weldDBs)
			{
				this.items = new Dictionary<double, OptionWeldDBPanel.InsertDBItem>();
				this.sheets = sheets;
				this.weldDBs = weldDBs;
			}

			/// <summary>
			/// Gives null rather than throwing for a size not present.
			/// </summary>
			public OptionWeldDBPanel.InsertDBItem this[double size]
			{
				get
				{
					bool hasSize = this.items.ContainsKey(size);
					OptionWeldDBPanel.InsertDBItem result;
					if (hasSize)
					{
						result = this.items[size];
					}
					else
					{
						result = null;
					}
					return result;
				}
			}

			/// <summary>
			/// Adds the item at full path pipeName; empty names are ignored. Its ItemID is cut at
			/// the first × sign, e.g. 9.52×0.8 keeps 9.52, and the seven weld values are read from
			/// the settings by that path. The first item of a size is stored as is; later ones
			/// leave the stored values alone and only flag each slot whose value differs.
			/// </summary>
			public void Add(string pipeName)
			{
				bool noPipeName = string.IsNullOrEmpty(pipeName);
				if (!noPipeName)
				{
					OptionWeldDBPanel.InsertDBItem insertDBItem = new OptionWeldDBPanel.InsertDBItem();
					string text = this.sheets.GetPartsItem(pipeName).ItemID;
					bool hasCross = text.Contains("×");
					if (hasCross)
					{
						int crossIndex = text.IndexOf("×");
						text = text.Substring(0, crossIndex);
					}
					insertDBItem.Size = StringConvert.ToDouble(text);
					int i = 0;
					do
					{
						insertDBItem.WeldDBs[i] = this.weldDBs.get_WeldDB((WeldDBSettings.WeldType)i, pipeName);
					}
					while (++i < 7);
					bool newSize = !this.items.ContainsKey(insertDBItem.Size);
					if (newSize)
					{
						this.items[insertDBItem.Size] = insertDBItem;
					}
					else
					{
						int j = 0;
						do
						{
							bool differs = !this.items[insertDBItem.Size].Differences[j] && this.items[insertDBItem.Size].WeldDBs[j] != insertDBItem.WeldDBs[j];
							if (differs)
							{
								this.items[insertDBItem.Size].Differences[j] = true;
							}
						}
						while (++j < 7);
					}
				}
			}

			public List<OptionWeldDBPanel.InsertDBItem> GetOutputList()
			{
				List<OptionWeldDBPanel.InsertDBItem> list = new List<OptionWeldDBPanel.InsertDBItem>();
				Dictionary<double, OptionWeldDBPanel.InsertDBItem>.ValueCollection.Enumerator enumerator = this.items.Values.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						OptionWeldDBPanel.InsertDBItem current = enumerator.Current;
						list.Add(current);
					}
					while (enumerator.MoveNext());
				}
				// Sorted through InsertDBItem.CompareTo, so sizes ascend.
				list.Sort();
				return list;
			}

			/// <summary>
			/// Shared sizes keep this set's values and flag slots where the two sets differ; new
			/// sizes take over the other set's item object, flags included.
			/// </summary>
			public void Join(OptionWeldDBPanel.InsertDBItems value)
			{
				Dictionary<double, OptionWeldDBPanel.InsertDBItem>.KeyCollection.Enumerator enumerator = value.items.Keys.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						double size = enumerator.Current;
						bool hasSize = this.items.ContainsKey(size);
						if (hasSize)
						{
							int k = 0;
							do
							{
								bool differs = this.items[size].WeldDBs[k] != value.items[size].WeldDBs[k];
								if (differs)
								{
									this.items[size].Differences[k] = true;
								}
							}
							while (++k < 7);
						}
						else
						{
							this.items[size] = value.items[size];
						}
					}
					while (enumerator.MoveNext());
				}
			}

			/// <summary>
			/// Sets one weld value for a size, creating an item with every other slot 0 when the
			/// size is new; Differences flags are left unchanged.
			/// </summary>
			public void SetWeldDB(double size, int weldType, double db)
			{
				bool hasSize = this.items.ContainsKey(size);
				if (hasSize)
				{
					this.items[size].WeldDBs[weldType] = db;
				}
				else
				{
					OptionWeldDBPanel.InsertDBItem insertDBItem = new OptionWeldDBPanel.InsertDBItem();
					insertDBItem.Size = size;
					insertDBItem.WeldDBs[weldType] = db;
					this.items[size] = insertDBItem;
				}
			}

			private Dictionary<double, OptionWeldDBPanel.InsertDBItem> items;

			private WeldDBSettings weldDBs;

			private LibPartsSheets sheets;
		}
	}

}
