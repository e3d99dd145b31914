using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

using ComboBox = System.Windows.Forms.ComboBox;
using Label = System.Windows.Forms.Label;
using SplitContainer = System.Windows.Forms.SplitContainer;
using TreeView = System.Windows.Forms.TreeView;
using IDs = System.Collections.Generic.Dictionary<uint, System.Collections.Generic.List<uint>>;

namespace ValleLia.Drawing
{
	/// <summary>
	/// ツリー＆一覧パネル: the controls of the panel, its state, the ID helpers and the list of the
	/// selected folder. The kind combo picks a setting, the tree shows its folders with their
	/// element counts, the grid lists the elements of the selected folder with the setting's list
	/// properties. The commands of the buttons are those of the EntityTree command
	/// (Cmd.Drawing.EntityTree.SetEntityID, RemoveEntityID, Blink) and the setting command.
	/// </summary>
	public partial class EntityTreePanel
	{
		private const string CommandName = "Cmd.Drawing.EntityTree.";

		private Document document;
		private EntityTreeSettings settings;
		private int indexOfZoneColor;
		private EntityTreePropertyValues entityTreePropertyValues;
		private Dictionary<EntityKey, SettingsProvider> listPropertyCache;
		private readonly EntityKeys dataGridViewSelectedKeys = new EntityKeys();
		private int dataGridViewFirstDisplayedScrollingRowIndex = -1;
		private int selectLevel = -1;
		private bool noSetCollapseTreeNodes;
		private bool noSelectionChanged;
		private bool noSelectedIndexChanged;
		private bool noColumnWidthChanged;
		private bool noAfterSelect;
		private bool isRemoveEntityIDMode;
		private bool isInitialized;
		private DataTable dataTable;
		private DataView dataView;
		/// <summary>
		/// The folder colour of each element, from the coloured folders (a sub folder's colour wins).
		/// </summary>
		private readonly Dictionary<EntityKey, uint> folderColorIDs = new Dictionary<EntityKey, uint>();

		private ComboBoxWithHeadline comboBoxWithHeadline;
		private SplitContainer splitContainer;
		private TreeView treeView;
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private SplitFlatButton addObjectSplitFlatButton;
		private FlatButton editPropertyFlatButton;
		private FlatButton colorSettingButton;
		private FlatButton folderLinkButton;
		private FlatButton blinkButton;
		private FlatButton allSelectFlatButton;
		private FlatButton allDeleteFlatButton;
		private ComboBox sumDisplayComboBox;
		private Label sumLabel;

		public EntityTreePanel()
		{
			InitializeComponent();
			// The settings exist from the start: creating a new drawing adds its default kinds to
			// them before the document calls Initialize.
			settings = new EntityTreeSettings(Application.ValueLists["EntityTreeProperty"]);
		}

		private void InitializeComponent()
		{
			comboBoxWithHeadline = new ComboBoxWithHeadline { Dock = DockStyle.Top, Title = "種類" };
			comboBoxWithHeadline.SelectedIndexChanged += ComboBoxWithHeadline_SelectedIndexChanged;

			var treeButtons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = true };
			addObjectSplitFlatButton = new SplitFlatButton { ButtonText = "要素の追加", AutoSize = true };
			addObjectSplitFlatButton.ButtonClick += AddObjectSplitFlatButton_ButtonClick;
			addObjectSplitFlatButton.DropDownButtonClick += AddObjectSplitFlatButton_DropDownButtonClick;
			editPropertyFlatButton = NewButton("設定", EditPropertyFlatButton_ButtonClick);
			colorSettingButton = NewButton("色分け", ColorSettingButton_ButtonClick);
			blinkButton = NewButton("点滅", BlinkButton_ButtonClick);
			folderLinkButton = NewButton("連動", FolderLinkButton_ButtonClick);
			treeButtons.Controls.AddRange(new Control[] { addObjectSplitFlatButton, editPropertyFlatButton, colorSettingButton, blinkButton, folderLinkButton });

			treeView = new TreeView { Dock = DockStyle.Fill, HideSelection = false, ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit } };
			Image folder = Application.SmallImages["Folder"];
			if (folder != null)
			{
				treeView.ImageList.Images.Add("Folder", folder);
			}
			treeView.AfterSelect += TreeView_AfterSelect;
			treeView.AfterCollapse += TreeView_AfterExpandOrCollapse;
			treeView.AfterExpand += TreeView_AfterExpandOrCollapse;

			var listButtons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
			allSelectFlatButton = NewButton("全選択", AllSelectFlatButton_ButtonClick);
			allDeleteFlatButton = NewButton("選択解除", AllDeleteFlatButton_ButtonClick);
			sumDisplayComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 };
			sumDisplayComboBox.SelectedIndexChanged += (s, e) => UpdateSum();
			sumLabel = new Label { AutoSize = true, Margin = new Padding(3, 6, 3, 3) };
			listButtons.Controls.AddRange(new Control[] { allSelectFlatButton, allDeleteFlatButton, sumDisplayComboBox, sumLabel });

			dataGridView = new ValleLia.Forms.Controls.DataGridView
			{
				Dock = DockStyle.Fill,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				ReadOnly = true,
				RowHeadersVisible = false,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect,
			};
			dataGridView.SelectionChanged += DataGridView_SelectionChanged;
			dataGridView.ColumnWidthChanged += DataGridView_ColumnWidthChanged;
			dataGridView.CellDoubleClick += DataGridView_CellDoubleClick;

			splitContainer = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
			splitContainer.Panel1.Controls.Add(treeView);
			splitContainer.Panel1.Controls.Add(treeButtons);
			splitContainer.Panel2.Controls.Add(dataGridView);
			splitContainer.Panel2.Controls.Add(listButtons);
			splitContainer.SplitterMoved += (s, e) => Application.Parameters.set_Double("Cmd.EntityTreePanel.SplitterDistanceRatio", (double)splitContainer.SplitterDistance / System.Math.Max(1, splitContainer.Height));

			Controls.Add(splitContainer);
			Controls.Add(comboBoxWithHeadline);
		}

		private static FlatButton NewButton(string text, EventHandler click)
		{
			var button = new FlatButton { ButtonText = text, AutoSize = true };
			button.ButtonClick += click;
			return button;
		}

		#region プロパティ
		/// <summary>
		/// The document whose elements the tree holds; set before InitializeEntityTreePanelSettings.
		/// </summary>
		public Document Document
		{
			get { return document; }
			set { document = value; }
		}

		public EntityTreeSettings Settings
		{
			get => settings;
			set => settings = value;
		}

		public bool IsInitialized => isInitialized;

		/// <summary>
		/// Whether the panel is on screen (its kind selection counts only then).
		/// </summary>
		public bool IsShow => Visible && Parent != null;

		/// <summary>
		/// Set when elements changed while the panel was not updated; UpdatePanel clears it.
		/// </summary>
		public bool RequireUpdate { get; set; }

		/// <summary>
		/// Builds the tree and the list of the selected setting again.
		/// </summary>
		public void UpdatePanel()
		{
			RequireUpdate = false;
			if (isInitialized)
			{
				SetPanel(false, true);
			}
		}

		/// <summary>
		/// Builds the tree and the list again after the selected setting's properties changed.
		/// </summary>
		public void UpdateEntityList()
		{
			UpdatePanel();
		}

		/// <summary>
		/// 選択中の設定の種類名
		/// </summary>
		public string GetSelectKindName()
		{
			return settings != null ? settings.GetKindName() : null;
		}

		/// <summary>
		/// The folder colour of an element (GetFolderColor is false for an element in no coloured folder).
		/// </summary>
		public bool GetFolderColor(uint externalID, uint entityID, ref uint color)
		{
			return folderColorIDs.TryGetValue(new EntityKey(externalID, entityID), out color);
		}
		#endregion

		#region 初期化
		/// <summary>
		/// Reads the settings (from the import file, or the document's own when it is not new),
		/// adds the default setting to empty settings and shows the selected kind. The document calls it
		/// when a document is opened or made; without settings yet, they are made as
		/// InitializeEntityTreePanelSettings makes them.
		/// </summary>
		public void Initialize(bool newDocument, string importFileName)
		{
			if (settings == null)
			{
				settings = new EntityTreeSettings(Application.ValueLists["EntityTreeProperty"]);
			}
			if (!string.IsNullOrEmpty(importFileName))
			{
				settings.Load(importFileName, null);
			}
			else if (!newDocument)
			{
				document.EntityTreeSettingsLoad();
			}
			if (settings.IsEmpty())
			{
				settings.AddDefSetting();
			}
			folderLinkButton.Checked = Application.StaticSettings.EntityTreeFolderLink;
			isInitialized = true;
			UpdateKindNameControl(settings.GetKindName());
		}

		private void SetKindControlVisible()
		{
			comboBoxWithHeadline.Enabled = !settings.IsEmpty();
		}

		/// <summary>
		/// Elements are added to and removed from a manual tree only.
		/// </summary>
		private void SetVisibleControlsForEntityList(bool isManual)
		{
			addObjectSplitFlatButton.Visible = isManual;
		}

		/// <summary>
		/// The list properties whose total can be shown under the list.
		/// </summary>
		private void SetSumDisplayComboBox()
		{
			sumDisplayComboBox.Items.Clear();
			sumDisplayComboBox.Items.Add("件数");
			foreach (string param in settings.GetListParams())
			{
				PropertyInfo info = Application.PropertyInfos.FindInfo(param);
				sumDisplayComboBox.Items.Add(info != null ? info.Name : param);
			}
			sumDisplayComboBox.SelectedIndex = 0;
		}

		/// <summary>
		/// 件数 counts the listed elements; a property sums its numbers (values that are no number
		/// count as nothing).
		/// </summary>
		private void UpdateSum()
		{
			int column = sumDisplayComboBox.SelectedIndex - 1;
			if (dataTable == null || column < 0 || column >= dataTable.Columns.Count - 2)
			{
				sumLabel.Text = dataTable == null ? string.Empty : dataTable.Rows.Count + " 件";
				return;
			}
			double sum = 0;
			foreach (DataRow row in dataTable.Rows)
			{
				double value;
				if (double.TryParse(row[column] as string, out value))
				{
					sum += value;
				}
			}
			sumLabel.Text = "合計 " + sum;
		}

		private void CheckModeDrawEntity()
		{
			if (document.CheckModeSetting.CheckMode && document.CheckModeSetting.IsEntityTreeCheckMode())
			{
				document.UpdateDrawEntityForCheckModeSettings();
			}
		}
		#endregion

		#region IDs
		private static bool IDsContains(IDs ids, uint externalID, uint entityID)
		{
			List<uint> list;
			return ids != null && ids.TryGetValue(externalID, out list) && list.Contains(entityID);
		}

		private static int IDsCount(IDs ids)
		{
			int count = 0;
			if (ids != null)
			{
				foreach (List<uint> list in ids.Values)
				{
					count += list.Count;
				}
			}
			return count;
		}

		private static void IDsAdd(IDs ids, uint externalID, uint entityID)
		{
			List<uint> list;
			if (!ids.TryGetValue(externalID, out list))
			{
				ids.Add(externalID, list = new List<uint>());
			}
			if (!list.Contains(entityID))
			{
				list.Add(entityID);
			}
		}

		private static void IDsAddRange(IDs ids, IDs addIDs)
		{
			foreach (KeyValuePair<uint, List<uint>> item in addIDs)
			{
				foreach (uint entityID in item.Value)
				{
					IDsAdd(ids, item.Key, entityID);
				}
			}
		}

		private static void IDsRemove(IDs ids, uint externalID, uint entityID)
		{
			List<uint> list;
			if (ids.TryGetValue(externalID, out list))
			{
				list.Remove(entityID);
				if (list.Count == 0)
				{
					ids.Remove(externalID);
				}
			}
		}

		private static void IDsRemoveRange(IDs ids, IDs removeIDs)
		{
			foreach (KeyValuePair<uint, List<uint>> item in removeIDs)
			{
				foreach (uint entityID in item.Value)
				{
					IDsRemove(ids, item.Key, entityID);
				}
			}
		}

		private static UInt32CollectionDictionary BlinkIDsToUInt32CollectionDictionary(IDs ids)
		{
			var dictionary = new UInt32CollectionDictionary();
			if (ids != null)
			{
				foreach (KeyValuePair<uint, List<uint>> item in ids)
				{
					foreach (uint entityID in item.Value)
					{
						dictionary.Add(item.Key, entityID);
					}
				}
			}
			return dictionary;
		}

		private UInt32CollectionDictionary GetSelectedNodeBlinkIDs()
		{
			return BlinkIDsToUInt32CollectionDictionary(treeView.SelectedNode != null ? treeView.SelectedNode.Tag as IDs : null);
		}

		/// <summary>
		/// A folder holds the elements of its sub folders too.
		/// </summary>
		private static void SetFolderIDs(EntityTreeNode node)
		{
			foreach (EntityTreeNode child in node.Nodes)
			{
				SetFolderIDs(child);
				IDsAddRange(node.Ids, child.Ids);
			}
		}
		#endregion

		#region ツリー
		private static string GetTreeNodeImageKey(uint color)
		{
			return color == 0 ? "Folder" : "Folder." + color;
		}

		/// <summary>
		/// Adds the coloured folder icons the tree uses (keys Folder.colour) to its image list.
		/// </summary>
		private void AddFolderImages(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				uint color = 0;
				if (GetNodeColor(node, ref color) && !treeView.ImageList.Images.ContainsKey(node.ImageKey))
				{
					treeView.ImageList.Images.Add(node.ImageKey, Application.SmallImages.get_FolderIcon(System.Drawing.Color.FromArgb((int)(color | 0xFF000000))));
				}
				AddFolderImages(node.Nodes);
			}
		}

		/// <summary>
		/// The colour of each element is that of the deepest coloured folder holding it.
		/// </summary>
		private void SetFolderColorIDs()
		{
			folderColorIDs.Clear();
			if (treeView.Nodes.Count != 0)
			{
				AddFolderImages(treeView.Nodes);
				SetFolderColorIDs(treeView.Nodes[0].Nodes);
			}
		}

		private void SetFolderColorIDs(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				uint color = 0;
				IDs ids = node.Tag as IDs;
				if (GetNodeColor(node, ref color) && ids != null)
				{
					foreach (KeyValuePair<uint, List<uint>> item in ids)
					{
						foreach (uint entityID in item.Value)
						{
							folderColorIDs[new EntityKey(item.Key, entityID)] = color;
						}
					}
				}
				SetFolderColorIDs(node.Nodes);
			}
		}

		/// <summary>
		/// 色分けの凡例: each folder below the root with its colour.
		/// </summary>
		public List<EntityTreeColorData> GetFolderColors()
		{
			var colors = new List<EntityTreeColorData>();
			if (treeView.Nodes.Count != 0)
			{
				foreach (TreeNode node in treeView.Nodes[0].Nodes)
				{
					uint color = 0;
					if (GetNodeColor(node, ref color))
					{
						colors.Add(new EntityTreeColorData(node.Name, color));
					}
				}
			}
			return colors;
		}

		private static bool IsContainEntityOnEntityTree(TreeNode node, EntityKey key)
		{
			return IDsContains(node.Tag as IDs, key.ExternalID, key.EntityID);
		}

		/// <summary>
		/// The folder names from below the root down to the deepest folder holding the element.
		/// </summary>
		private bool GetSelectEntityHierarchy(List<string> folder, TreeNode node, int entityID, int externalID)
		{
			foreach (TreeNode child in node.Nodes)
			{
				if (IDsContains(child.Tag as IDs, (uint)externalID, (uint)entityID))
				{
					string[] path = child.Name.Split('|');
					folder.Add(path[path.Length - 1]);
					GetSelectEntityHierarchy(folder, child, entityID, externalID);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Numbers the folders in tree order (the root first).
		/// </summary>
		private static void CreateEntityTreeIndex(Dictionary<string, int> entityIndex, TreeNode node, ref int index)
		{
			entityIndex[node.Name] = index++;
			foreach (TreeNode child in node.Nodes)
			{
				CreateEntityTreeIndex(entityIndex, child, ref index);
			}
		}

		/// <summary>
		/// The target folder and every folder below it that holds one of the elements.
		/// </summary>
		private static void CreateNodeListWithUnderOfTargetNode(TreeNode targetNode, List<EntityKey> ids, ref List<TreeNode> nodes)
		{
			nodes.Add(targetNode);
			foreach (TreeNode child in targetNode.Nodes)
			{
				foreach (EntityKey key in ids)
				{
					if (IDsContains(child.Tag as IDs, key.ExternalID, key.EntityID))
					{
						CreateNodeListWithUnderOfTargetNode(child, ids, ref nodes);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Selects the deepest folder holding the last element, then the rows of the elements.
		/// </summary>
		private void SetSelectedNode_IsContainOnEntityTree(EntityKeys keys)
		{
			if (!SetSelectedNodeWithSerchNodeContainKey(keys[keys.Count - 1], treeView.Nodes[0]))
			{
				treeView.SelectedNode = treeView.Nodes[0];
			}
			SetList();
			SetFolderColorIDs();
			SelectRows(keys);
		}

		private void SetSelectedNode_IsNotContainOnEntityTree()
		{
			RemoveSelectedKeyFordataGridViewSelectedRows();
		}

		private void RemoveSelectedKeyFordataGridViewSelectedRows()
		{
			dataGridViewSelectedKeys.Clear();
			noSelectionChanged = true;
			dataGridView.ClearSelection();
			noSelectionChanged = false;
		}
		#endregion

		#region 一覧
		/// <summary>
		/// Lists the elements of the selected folder: a row an element, a column a list property
		/// (the DataTable columns "0", "1"... the grid binds to), the element key in two more
		/// columns the grid does not show.
		/// </summary>
		private void SetList()
		{
			SetListClear();
			IDs ids = treeView.SelectedNode != null ? treeView.SelectedNode.Tag as IDs : null;
			if (ids == null)
			{
				UpdateSum();
				return;
			}
			var keys = new EntityKeys();
			foreach (KeyValuePair<uint, List<uint>> item in ids)
			{
				foreach (uint entityID in item.Value)
				{
					if (document.ContainsEntity(item.Key, entityID))
					{
						keys.Add(new EntityKey(item.Key, entityID));
					}
				}
			}
			string[] listParams = settings.GetListParams();
			listPropertyCache = document.GetEntityTreeParametersDictionary(keys, listParams, null, false);
			dataTable = new DataTable();
			for (int i = 0; i < listParams.Length; i++)
			{
				dataTable.Columns.Add(i.ToString(), typeof(string));
			}
			dataTable.Columns.Add("ExternalID", typeof(uint));
			dataTable.Columns.Add("EntityID", typeof(uint));
			foreach (EntityKey key in keys)
			{
				DataRow row = dataTable.NewRow();
				SettingsProvider values;
				if (listPropertyCache != null && listPropertyCache.TryGetValue(key, out values) && values != null)
				{
					for (int i = 0; i < listParams.Length; i++)
					{
						row[i] = values.GetString(listParams[i], string.Empty);
					}
				}
				row["ExternalID"] = key.ExternalID;
				row["EntityID"] = key.EntityID;
				dataTable.Rows.Add(row);
			}
			dataView = new DataView(dataTable);
			noSelectionChanged = true;
			dataGridView.DataSource = dataView;
			dataGridView.ClearSelection();
			noSelectionChanged = false;
			allSelectFlatButton.Enabled = dataTable.Rows.Count != 0;
			allDeleteFlatButton.Enabled = dataTable.Rows.Count != 0;
			UpdateSum();
		}

		private EntityKey GetEntityKeyFromDataGridView(int rowIndex)
		{
			var row = (DataRowView)dataGridView.Rows[rowIndex].DataBoundItem;
			return new EntityKey((uint)row["ExternalID"], (uint)row["EntityID"]);
		}

		private string GetValueFromDataGridView(int columnIndex, int rowIndex)
		{
			object value = dataGridView[columnIndex, rowIndex].Value;
			return value != null ? value.ToString() : string.Empty;
		}

		/// <summary>
		/// Takes the fix colour off the elements the list blinked or selected.
		/// </summary>
		private void DataGridViewClearFixColor()
		{
			if (dataGridViewSelectedKeys.Count != 0)
			{
				document.ClearBlinkEntities();
			}
		}

		private void SelectRows(EntityKeys keys)
		{
			noSelectionChanged = true;
			dataGridView.ClearSelection();
			for (int i = 0; i < dataGridView.Rows.Count; i++)
			{
				if (keys.Contains(GetEntityKeyFromDataGridView(i)))
				{
					dataGridView.Rows[i].Selected = true;
					if (dataGridViewFirstDisplayedScrollingRowIndex < 0)
					{
						dataGridViewFirstDisplayedScrollingRowIndex = i;
					}
				}
			}
			noSelectionChanged = false;
			PerformLayout();
		}

		private void textBoxForm_Closed(object sender, EventArgs e)
		{
			((Form)sender).Dispose();
		}
		#endregion

		#region イベント
		private void ComboBoxWithHeadline_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (noSelectedIndexChanged || comboBoxWithHeadline.SelectedIndex < 0)
			{
				return;
			}
			if (!noSetCollapseTreeNodes)
			{
				SetCollapseTreeNodes();
			}
			settings.SelectedIndex = comboBoxWithHeadline.SelectedIndex;
			SetPanel(true, false);
		}

		private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (noAfterSelect)
			{
				return;
			}
			selectLevel = e.Node != null ? e.Node.Level : -1;
			dataGridViewSelectedKeys.Clear();
			SetList();
			SetFolderColorIDs();
			if (blinkButton.Checked)
			{
				document.SetBlinkEntities(GetSelectedNodeBlinkIDs(), true);
			}
		}

		private void TreeView_AfterExpandOrCollapse(object sender, TreeViewEventArgs e)
		{
			if (!noSetCollapseTreeNodes)
			{
				SetCollapseTreeNodes();
			}
		}

		/// <summary>
		/// The selected rows blink their elements.
		/// </summary>
		private void DataGridView_SelectionChanged(object sender, EventArgs e)
		{
			if (noSelectionChanged || dataTable == null)
			{
				return;
			}
			dataGridViewSelectedKeys.Clear();
			foreach (DataGridViewRow row in dataGridView.SelectedRows)
			{
				dataGridViewSelectedKeys.Add(GetEntityKeyFromDataGridView(row.Index));
			}
			var ids = new UInt32CollectionDictionary();
			foreach (EntityKey key in dataGridViewSelectedKeys)
			{
				ids.Add(key.ExternalID, key.EntityID);
			}
			document.SetBlinkEntities(ids, true);
		}

		private void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			if (noColumnWidthChanged)
			{
				return;
			}
			var widths = new Dictionary<string, uint>();
			for (int i = 0; i < dataGridView.Columns.Count - 1; i++)
			{
				widths[dataGridView.Columns[i].Name] = (uint)dataGridView.Columns[i].Width;
			}
			settings.SetListColumnWidths(widths);
		}

		private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && e.ColumnIndex < dataGridView.Columns.Count - 1)
			{
				ShowTextBoxOnDataGridView(e.ColumnIndex, e.RowIndex);
			}
		}

		private void AddObjectSplitFlatButton_ButtonClick(object sender, EventArgs e)
		{
			document.OnCommand(CommandName + (addObjectSplitFlatButton.Checked ? "RemoveEntityID" : "SetEntityID"));
		}

		private void AddObjectSplitFlatButton_DropDownButtonClick(object sender, EventArgs e)
		{
			isRemoveEntityIDMode = true;
			document.OnCommand(CommandName + "RemoveEntityID");
		}

		private void EditPropertyFlatButton_ButtonClick(object sender, EventArgs e)
		{
			document.OnCommand("Cmd.Drawing.EntityTreeSetting");
		}

		private void ColorSettingButton_ButtonClick(object sender, EventArgs e)
		{
			var dialog = new EntityTreeColorCodingDialog(treeView.Nodes, settings.GetSelectSettingList(), treeView.SelectedNode);
			if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
			{
				settings.SetValueList(settings.GetKindName(), dialog.GetValueList());
				document.EntityTreeSettingsSave();
				SetPanel(true, false);
			}
		}

		private void BlinkButton_ButtonClick(object sender, EventArgs e)
		{
			blinkButton.Checked = !blinkButton.Checked;
			if (blinkButton.Checked)
			{
				document.OnCommand(CommandName + "Blink");
				document.SetBlinkEntities(GetSelectedNodeBlinkIDs(), true);
			}
			else
			{
				document.ClearBlinkEntities();
			}
		}

		private void FolderLinkButton_ButtonClick(object sender, EventArgs e)
		{
			folderLinkButton.Checked = !folderLinkButton.Checked;
			Application.StaticSettings.EntityTreeFolderLink = folderLinkButton.Checked;
		}

		private void AllSelectFlatButton_ButtonClick(object sender, EventArgs e)
		{
			dataGridView.SelectAll();
		}

		private void AllDeleteFlatButton_ButtonClick(object sender, EventArgs e)
		{
			RemoveSelectedKeyFordataGridViewSelectedRows();
			document.ClearBlinkEntities();
		}
		#endregion

		#region 選択ノードの要素
		/// <summary>
		/// The elements picked: with rowsFirst the rows chosen in the list when there are any,
		/// otherwise every element of the selected folder (each once).
		/// </summary>
		public List<EntityKey> GetSelectedIDs(bool rowsFirst)
		{
			// GetSingleKey reads the route-to-line table anew for each pick.
			doubleToSingle = null;
			var list = new List<EntityKey>();
			if (rowsFirst && dataGridView.DataSource != null)
			{
				foreach (DataGridViewRow row in dataGridView.SelectedRows)
				{
					list.Add(GetEntityKeyFromDataGridView(row.Index));
				}
				if (list.Count != 0)
				{
					return list;
				}
			}
			IDs ids = treeView.SelectedNode != null ? treeView.SelectedNode.Tag as IDs : null;
			if (ids != null)
			{
				foreach (KeyValuePair<uint, List<uint>> item in ids)
				{
					foreach (uint entityID in item.Value)
					{
						var key = new EntityKey(item.Key, entityID);
						if (!list.Contains(key))
						{
							list.Add(key);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// The elements of the selected folder, by external ID.
		/// </summary>
		public UInt32CollectionDictionary GetSelectedNodeIDs() => GetSelectedNodeBlinkIDs();

		/// <summary>
		/// Whether the selected folder holds the element.
		/// </summary>
		public bool ContainsSelectedNodeIds(uint externalID, uint entityID)
		{
			return treeView.SelectedNode != null && IDsContains(treeView.SelectedNode.Tag as IDs, externalID, entityID);
		}

		/// <summary>
		/// Puts the elements picked in the drawing into the selected folder of a manual tree (its
		/// parents hold them too), or in the removing mode takes them out of it, its sub folders
		/// and its parents; then counts and lists again.
		/// </summary>
		public void SetIDs(List<EntityKey> entities)
		{
			TreeNode selected = treeView.SelectedNode;
			if (selected == null || entities == null)
			{
				return;
			}
			if (isRemoveEntityIDMode)
			{
				var nodes = new List<TreeNode>();
				CreateNodeListWithUnderOfTargetNode(selected, entities, ref nodes);
				for (TreeNode parent = selected.Parent; parent != null; parent = parent.Parent)
				{
					nodes.Add(parent);
				}
				foreach (TreeNode node in nodes)
				{
					foreach (EntityKey key in entities)
					{
						IDsRemove(node.Tag as IDs, key.ExternalID, key.EntityID);
					}
				}
			}
			else
			{
				for (TreeNode node = selected; node != null; node = node.Parent)
				{
					foreach (EntityKey key in entities)
					{
						if (node.Tag is IDs ids && !IDsContains(ids, key.ExternalID, key.EntityID))
						{
							IDsAdd(ids, key.ExternalID, key.EntityID);
						}
					}
				}
			}
			ManualTreeReCount();
			SetList();
		}

		/// <summary>
		/// The key the tree knows a route element by: the single line drawn on it
		/// (Document.GetDoubleToSingleDictionary, read once a pick), or an empty key when there is
		/// none.
		/// </summary>
		public EntityKey GetSingleKey(EntityKey key)
		{
			if (doubleToSingle == null)
			{
				doubleToSingle = document.GetDoubleToSingleDictionary();
			}
			return doubleToSingle.TryGetValue(key, out EntityKey single) ? single : new EntityKey(0, 0);
		}

		private Dictionary<EntityKey, EntityKey> doubleToSingle;

		/// <summary>
		/// A route element drawn by a single line was added or changed: the route-to-line table,
		/// when it is read, learns the pair (elements of the document itself, external ID 0).
		/// </summary>
		public void AddDoubleToSingleLineDic(uint routeID, uint singleLineID)
		{
			if (doubleToSingle != null)
			{
				doubleToSingle[new EntityKey(0, routeID)] = new EntityKey(0, singleLineID);
			}
		}

		/// <summary>
		/// Elements were deleted: the route-to-line table forgets the routes among them and the
		/// routes drawn by a deleted single line.
		/// </summary>
		public void RemoveDoubleToSingleLineDic(UInt32Collection deleteIDs)
		{
			if (doubleToSingle == null || deleteIDs == null || deleteIDs.Count == 0)
			{
				return;
			}
			var removes = new List<EntityKey>();
			foreach (KeyValuePair<EntityKey, EntityKey> pair in doubleToSingle)
			{
				if ((pair.Key.ExternalID == 0 && deleteIDs.Contains(pair.Key.EntityID)) || (pair.Value.ExternalID == 0 && deleteIDs.Contains(pair.Value.EntityID)))
				{
					removes.Add(pair.Key);
				}
			}
			foreach (EntityKey key in removes)
			{
				doubleToSingle.Remove(key);
			}
		}

		/// <summary>
		/// Elements were added, deleted or changed: the tree is made again now when it is shown,
		/// else when it is shown next (RequireUpdate).
		/// </summary>
		public void UpdatePanel(UInt32Collection addIDs, UInt32Collection deleteIDs, UInt32Collection updateIDs, EntityKeys relatedEntityKeys)
		{
			bool changed = (addIDs != null && addIDs.Count != 0) || (deleteIDs != null && deleteIDs.Count != 0)
				|| (updateIDs != null && updateIDs.Count != 0) || (relatedEntityKeys != null && relatedEntityKeys.Count != 0);
			if (!changed)
			{
				return;
			}
			if (Visible)
			{
				UpdatePanel();
			}
			else
			{
				RequireUpdate = true;
			}
		}

		/// <summary>
		/// The paths of every folder of the tree (the names the folder colours are kept under).
		/// </summary>
		public StringCollection GetAllPaths()
		{
			var paths = new StringCollection();
			AddPaths(treeView.Nodes, paths);
			return paths;
		}

		private static void AddPaths(TreeNodeCollection nodes, StringCollection paths)
		{
			foreach (TreeNode node in nodes)
			{
				if (!string.IsNullOrEmpty(node.Name) && !paths.Contains(node.Name))
				{
					paths.Add(node.Name);
				}
				AddPaths(node.Nodes, paths);
			}
		}

		/// <summary>
		/// The entity tree check mode chose a setting: the setting of that kind name is selected
		/// (the one selected now for an empty name) and the tree shows it.
		/// </summary>
		public void CheckModeToSelectedIndexChanged(string kindName)
		{
			if (settings == null)
			{
				return;
			}
			int index = string.IsNullOrEmpty(kindName) ? settings.SelectedIndex : settings.FindKindNameIndex(kindName);
			if (index < 0 || index >= comboBoxWithHeadline.Items.Count)
			{
				return;
			}
			if (comboBoxWithHeadline.SelectedIndex != index)
			{
				// The combo box's handler selects the setting and shows it.
				comboBoxWithHeadline.SelectedIndex = index;
			}
			else
			{
				settings.SelectedIndex = index;
				SetPanel(true, false);
			}
		}

		/// <summary>
		/// A command starts: the list's selected rows are let go, and unless the command keeps them,
		/// the fix colour and the blinking of the tree's elements end.
		/// </summary>
		public void ClearFixColorAndBlinkAndSelectedRows(bool nonFixColorClear, bool nonBlinkOff)
		{
			if (!nonFixColorClear)
			{
				DataGridViewClearFixColor();
			}
			if (!nonBlinkOff && blinkButton.Checked)
			{
				blinkButton.Checked = false;
				document.ClearBlinkEntities();
			}
			noSelectionChanged = true;
			dataGridView.ClearSelection();
			dataGridViewSelectedKeys.Clear();
			noSelectionChanged = false;
		}

		/// <summary>
		/// The tree panel is left: the selected folder's elements (shown active in check mode) are
		/// handed back in activeIDs, the folder and the rows are let go and the blinking ends.
		/// True when the panel was picking elements to remove, which the caller then cancels.
		/// </summary>
		public bool TreeAndListSelectedClear(ref UInt32CollectionDictionary activeIDs)
		{
			activeIDs = GetSelectedNodeBlinkIDs();
			bool pickup = isRemoveEntityIDMode;
			if (pickup)
			{
				ReSetModeControlAndBlink();
			}
			ClearFixColorAndBlinkAndSelectedRows(false, false);
			noAfterSelect = true;
			treeView.SelectedNode = null;
			noAfterSelect = false;
			selectLevel = -1;
			return pickup;
		}

		/// <summary>
		/// The external references changed: the tree is made again.
		/// </summary>
		public void UpdateExternalReference()
		{
			doubleToSingle = null;
			UpdatePanel();
		}
		#endregion

		#region 並べ替え
		/// <summary>
		/// Whether the property holds a number (its values are sorted as numbers).
		/// </summary>
		public static bool IsNumericProperty(string key)
		{
			PropertyInfo info = ValleLia.Application.PropertyInfos[key];
			return info != null && (info.CellType == PropertyCellType.Integer || info.CellType == PropertyCellType.Real);
		}

		/// <summary>
		/// A value sorted as text.
		/// </summary>
		public class StringSortItem : IComparable
		{
			public StringSortItem(string text)
			{
				Text = text ?? string.Empty;
			}

			public string Text { get; }

			public int CompareTo(object obj) => string.Compare(Text, (obj as StringSortItem)?.Text, StringComparison.CurrentCulture);

			public override string ToString() => Text;
		}

		/// <summary>
		/// A value sorted as a number; values that are no number come after the numbers, as text.
		/// </summary>
		public class NumericSortItem : IComparable
		{
			private readonly double value;
			private readonly bool isNumber;

			public NumericSortItem(string text)
			{
				Text = text ?? string.Empty;
				isNumber = double.TryParse(Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
			}

			public string Text { get; }

			public int CompareTo(object obj)
			{
				var other = obj as NumericSortItem;
				if (other == null)
				{
					return 1;
				}
				if (isNumber && other.isNumber)
				{
					return value.CompareTo(other.value);
				}
				if (isNumber != other.isNumber)
				{
					return isNumber ? -1 : 1;
				}
				return string.Compare(Text, other.Text, StringComparison.CurrentCulture);
			}

			public override string ToString() => Text;
		}
		#endregion
	}
}
