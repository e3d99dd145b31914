/*
 * A modal dialog for picking, adding, editing and deleting wiring materials, kept as two-level
 * trees: group nodes with the "Folder" image hold material nodes with the "File" image. Each
 * material node's Name is its ID as text, and its Tag is a WiringMaterialInfo. The constructor
 * stores its inputs and works on a clone of the given setting. OnShown fills both trees from that
 * clone and picks the starting node. The add, edit and delete handlers change only the tree nodes,
 * and UpDateMaterialCandidate writes the trees back into the clone's candidate list before a
 * sub-dialog opens and when the form closes. Callers then read SelectedID, SelectedGroup,
 * SelectedName or MaterialCandiate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Tools;

namespace ValleLia.Commands
{
	public class WiringMaterialSelectingDialog : Form
	{
		private ValleLia.Forms.Controls.FlatButton buttonAdd1;
		private ValleLia.Forms.Controls.FlatButton buttonEdit1;
		private ValleLia.Forms.Controls.FlatButton buttonDelete1;
		private ValleLia.Forms.Controls.FlatButton downButton1;
		private ValleLia.Forms.Controls.FlatButton upButton1;
		private Button buttonOK;
		private Button buttonCalncel;
		private ValleLia.Forms.Controls.TreeView treeView1;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private ValleLia.Forms.Controls.TreeView treeView2;
		private Label outSizeTitleLabel;
		private Label conductorAreaTitleLabel;
		private Label conductorOutSizeTitleLabel;
		private Label outSizeLabel;
		private Label conductorAreaLabel;
		private Label conductorOutSizeLabel;
		private ValleLia.Forms.Controls.FlatButton minusButton1;
		private ValleLia.Forms.Controls.FlatButton plusButton1;
		private ValleLia.Forms.Controls.FlatButton buttonAdd2;
		private ValleLia.Forms.Controls.FlatButton buttonEdit2;
		private ValleLia.Forms.Controls.FlatButton buttonDelete2;
		private ValleLia.Forms.Controls.FlatButton upButton2;
		private ValleLia.Forms.Controls.FlatButton downButton2;
		private ValleLia.Forms.Controls.FlatButton minusButton2;
		private ValleLia.Forms.Controls.FlatButton plusButton2;
		private Label unitWeightLabel;
		private Label unitWeightTitleLabel;
		private System.ComponentModel.IContainer components = null;

		#region Data members

		/// <summary>
		/// The clone of the caller's setting that this dialog reads and rebuilds; MaterialCandiate
		/// returns its candidate list.
		/// </summary>
		private ArticleMarkSetting articleMarkSetting = null;

		/// <summary>
		/// When true, SetControlEnabled enables OK whatever is selected.
		/// </summary>
		private bool isSettingMode = false;
		/// <summary>
		/// Held for callers through the UsedIDs property.
		/// </summary>
		private UInt32Collection usedIDs = null;
		/// <summary>
		/// IDs listed here make DeleteArticleInfo refuse a delete (first of three checks).
		/// </summary>
		private UInt32Collection materialUsingIDs = null;
		/// <summary>
		/// Third delete check: IDs in this list cannot be deleted either.
		/// </summary>
		private List<UInt32> currentMaterialIDs = null;
		/// <summary>
		/// Current material ID. It starts from the constructor argument, changes on selection, add
		/// and delete, and is remapped after each candidate rebuild.
		/// </summary>
		public UInt32 SelectedID = 0;
		
		#endregion
		
		#region Constructors
		/// <summary>
		/// delTabPage removes the second tab, which leaves only the tab 0 tree; InitTreeView checks
		/// whether that page is still present.
		/// </summary>
		public WiringMaterialSelectingDialog(ArticleMarkSetting setting, List<UInt32> materialIDs, UInt32 id, UInt32Collection usedIDs, UInt32Collection materialUsingIDs, bool delTabPage)
		{
			// Stays false if any step below throws, so the finally block releases the half-built
			// form.
			bool initialized = false;
			try
			{
				InitializeComponent();

				// InitializeComponent sets the border to None; it is switched to Sizable here, and
				// MinimumSize takes the designed size so the form cannot shrink below it.
				FormBorderStyle = FormBorderStyle.Sizable;
				MinimumSize = Size;

				Application.DpiHelper.SetupDefaultFont(this);

				// Every later edit goes to this clone, not to the setting object that was passed
				// in.
				articleMarkSetting = setting.Clone() as ArticleMarkSetting;
				this.currentMaterialIDs = materialIDs;
				this.SelectedID = id;
				this.usedIDs = usedIDs;
				this.materialUsingIDs = materialUsingIDs;

				if (delTabPage)
				{
					TabPage page2 = tabPage2;
					this.tabControl1.Controls.Remove(page2);
				}
				
				GC.KeepAlive(this);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}
		
		#endregion

		
		#region IDisposable Members

		/// <summary>
		/// Releases designer components; Dispose calls it before the base form is disposed.
		/// </summary>
		private void DisposeComponents()
		{
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The base Dispose sits in a finally block so that it runs even if releasing components
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion


		#region Windows フォーム デザイナで生成されたコード 

		/// <summary> 
		/// デザイナ サポークトに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WiringMaterialSelectingDialog));
			this.buttonAdd1 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonEdit1 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonDelete1 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCalncel = new System.Windows.Forms.Button();
			this.downButton1 = new ValleLia.Forms.Controls.FlatButton();
			this.upButton1 = new ValleLia.Forms.Controls.FlatButton();
			this.treeView1 = new ValleLia.Forms.Controls.TreeView();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.unitWeightLabel = new System.Windows.Forms.Label();
			this.unitWeightTitleLabel = new System.Windows.Forms.Label();
			this.minusButton1 = new ValleLia.Forms.Controls.FlatButton();
			this.plusButton1 = new ValleLia.Forms.Controls.FlatButton();
			this.conductorOutSizeLabel = new System.Windows.Forms.Label();
			this.conductorAreaLabel = new System.Windows.Forms.Label();
			this.outSizeLabel = new System.Windows.Forms.Label();
			this.conductorOutSizeTitleLabel = new System.Windows.Forms.Label();
			this.conductorAreaTitleLabel = new System.Windows.Forms.Label();
			this.outSizeTitleLabel = new System.Windows.Forms.Label();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.minusButton2 = new ValleLia.Forms.Controls.FlatButton();
			this.plusButton2 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAdd2 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonEdit2 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonDelete2 = new ValleLia.Forms.Controls.FlatButton();
			this.upButton2 = new ValleLia.Forms.Controls.FlatButton();
			this.downButton2 = new ValleLia.Forms.Controls.FlatButton();
			this.treeView2 = new ValleLia.Forms.Controls.TreeView();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonAdd1
			// 
			resources.ApplyResources(this.buttonAdd1, "buttonAdd1");
			this.buttonAdd1.FlatStyle = false;
			this.buttonAdd1.Name = "buttonAdd1";
			this.buttonAdd1.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonAdd1.ButtonClick += new System.EventHandler(this.ButtonAdd_ButtonClick);
			// 
			// buttonEdit1
			// 
			resources.ApplyResources(this.buttonEdit1, "buttonEdit1");
			this.buttonEdit1.FlatStyle = false;
			this.buttonEdit1.Name = "buttonEdit1";
			this.buttonEdit1.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonEdit1.ButtonClick += new System.EventHandler(this.ButtonEdit_ButtonClick);
			// 
			// buttonDelete1
			// 
			resources.ApplyResources(this.buttonDelete1, "buttonDelete1");
			this.buttonDelete1.FlatStyle = false;
			this.buttonDelete1.Name = "buttonDelete1";
			this.buttonDelete1.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonDelete1.ButtonClick += new System.EventHandler(this.ButtonDelete_ButtonClick);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCalncel
			// 
			resources.ApplyResources(this.buttonCalncel, "buttonCalncel");
			this.buttonCalncel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCalncel.Name = "buttonCalncel";
			this.buttonCalncel.UseVisualStyleBackColor = true;
			// 
			// downButton1
			// 
			resources.ApplyResources(this.downButton1, "downButton1");
			this.downButton1.ButtonImageKey = "ArrowDown";
			this.downButton1.FlatStyle = false;
			this.downButton1.Name = "downButton1";
			this.downButton1.ShowImage = true;
			this.downButton1.ShowText = false;
			this.downButton1.ButtonClick += new System.EventHandler(this.DownButton_Click);
			// 
			// upButton1
			// 
			resources.ApplyResources(this.upButton1, "upButton1");
			this.upButton1.ButtonImageKey = "ArrowUp";
			this.upButton1.FlatStyle = false;
			this.upButton1.Name = "upButton1";
			this.upButton1.ShowImage = true;
			this.upButton1.ShowText = false;
			this.upButton1.ButtonClick += new System.EventHandler(this.UpButton_Click);
			// 
			// treeView1
			// 
			resources.ApplyResources(this.treeView1, "treeView1");
			this.treeView1.HideSelection = false;
			this.treeView1.Name = "treeView1";
			this.treeView1.RowsDownButton = this.downButton1;
			this.treeView1.RowsUpButton = this.upButton1;
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
			this.treeView1.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_NodeMouseDoubleClick);
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabPage1
			// 
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Controls.Add(this.unitWeightLabel);
			this.tabPage1.Controls.Add(this.unitWeightTitleLabel);
			this.tabPage1.Controls.Add(this.minusButton1);
			this.tabPage1.Controls.Add(this.plusButton1);
			this.tabPage1.Controls.Add(this.conductorOutSizeLabel);
			this.tabPage1.Controls.Add(this.treeView1);
			this.tabPage1.Controls.Add(this.conductorAreaLabel);
			this.tabPage1.Controls.Add(this.buttonAdd1);
			this.tabPage1.Controls.Add(this.outSizeLabel);
			this.tabPage1.Controls.Add(this.buttonEdit1);
			this.tabPage1.Controls.Add(this.conductorOutSizeTitleLabel);
			this.tabPage1.Controls.Add(this.conductorAreaTitleLabel);
			this.tabPage1.Controls.Add(this.buttonDelete1);
			this.tabPage1.Controls.Add(this.outSizeTitleLabel);
			this.tabPage1.Controls.Add(this.upButton1);
			this.tabPage1.Controls.Add(this.downButton1);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// unitWeightLabel
			// 
			resources.ApplyResources(this.unitWeightLabel, "unitWeightLabel");
			this.unitWeightLabel.Name = "unitWeightLabel";
			// 
			// unitWeightTitleLabel
			// 
			resources.ApplyResources(this.unitWeightTitleLabel, "unitWeightTitleLabel");
			this.unitWeightTitleLabel.Name = "unitWeightTitleLabel";
			// 
			// minusButton1
			// 
			resources.ApplyResources(this.minusButton1, "minusButton1");
			this.minusButton1.ButtonImageKey = "FolderMinus";
			this.minusButton1.FlatStyle = false;
			this.minusButton1.Name = "minusButton1";
			this.minusButton1.ShowImage = true;
			this.minusButton1.ShowText = false;
			this.minusButton1.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.minusButton1.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.minusButton1.ButtonClick += new System.EventHandler(this.MinusButton_ButtonClick);
			// 
			// plusButton1
			// 
			resources.ApplyResources(this.plusButton1, "plusButton1");
			this.plusButton1.ButtonImageKey = "FolderPlus";
			this.plusButton1.FlatStyle = false;
			this.plusButton1.Name = "plusButton1";
			this.plusButton1.ShowImage = true;
			this.plusButton1.ShowText = false;
			this.plusButton1.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.plusButton1.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.plusButton1.ButtonClick += new System.EventHandler(this.PlusButton_ButtonClick);
			// 
			// conductorOutSizeLabel
			// 
			resources.ApplyResources(this.conductorOutSizeLabel, "conductorOutSizeLabel");
			this.conductorOutSizeLabel.Name = "conductorOutSizeLabel";
			// 
			// conductorAreaLabel
			// 
			resources.ApplyResources(this.conductorAreaLabel, "conductorAreaLabel");
			this.conductorAreaLabel.Name = "conductorAreaLabel";
			// 
			// outSizeLabel
			// 
			resources.ApplyResources(this.outSizeLabel, "outSizeLabel");
			this.outSizeLabel.Name = "outSizeLabel";
			// 
			// conductorOutSizeTitleLabel
			// 
			resources.ApplyResources(this.conductorOutSizeTitleLabel, "conductorOutSizeTitleLabel");
			this.conductorOutSizeTitleLabel.Name = "conductorOutSizeTitleLabel";
			// 
			// conductorAreaTitleLabel
			// 
			resources.ApplyResources(this.conductorAreaTitleLabel, "conductorAreaTitleLabel");
			this.conductorAreaTitleLabel.Name = "conductorAreaTitleLabel";
			// 
			// outSizeTitleLabel
			// 
			resources.ApplyResources(this.outSizeTitleLabel, "outSizeTitleLabel");
			this.outSizeTitleLabel.Name = "outSizeTitleLabel";
			// 
			// tabPage2
			// 
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Controls.Add(this.minusButton2);
			this.tabPage2.Controls.Add(this.plusButton2);
			this.tabPage2.Controls.Add(this.buttonAdd2);
			this.tabPage2.Controls.Add(this.buttonEdit2);
			this.tabPage2.Controls.Add(this.buttonDelete2);
			this.tabPage2.Controls.Add(this.upButton2);
			this.tabPage2.Controls.Add(this.downButton2);
			this.tabPage2.Controls.Add(this.treeView2);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// minusButton2
			// 
			resources.ApplyResources(this.minusButton2, "minusButton2");
			this.minusButton2.ButtonImageKey = "FolderMinus";
			this.minusButton2.FlatStyle = false;
			this.minusButton2.Name = "minusButton2";
			this.minusButton2.ShowImage = true;
			this.minusButton2.ShowText = false;
			this.minusButton2.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.minusButton2.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.minusButton2.ButtonClick += new System.EventHandler(this.MinusButton_ButtonClick);
			// 
			// plusButton2
			// 
			resources.ApplyResources(this.plusButton2, "plusButton2");
			this.plusButton2.ButtonImageKey = "FolderPlus";
			this.plusButton2.FlatStyle = false;
			this.plusButton2.Name = "plusButton2";
			this.plusButton2.ShowImage = true;
			this.plusButton2.ShowText = false;
			this.plusButton2.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.plusButton2.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.plusButton2.ButtonClick += new System.EventHandler(this.PlusButton_ButtonClick);
			// 
			// buttonAdd2
			// 
			resources.ApplyResources(this.buttonAdd2, "buttonAdd2");
			this.buttonAdd2.FlatStyle = false;
			this.buttonAdd2.Name = "buttonAdd2";
			this.buttonAdd2.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonAdd2.ButtonClick += new System.EventHandler(this.ButtonAdd_ButtonClick);
			// 
			// buttonEdit2
			// 
			resources.ApplyResources(this.buttonEdit2, "buttonEdit2");
			this.buttonEdit2.FlatStyle = false;
			this.buttonEdit2.Name = "buttonEdit2";
			this.buttonEdit2.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonEdit2.ButtonClick += new System.EventHandler(this.ButtonEdit_ButtonClick);
			// 
			// buttonDelete2
			// 
			resources.ApplyResources(this.buttonDelete2, "buttonDelete2");
			this.buttonDelete2.FlatStyle = false;
			this.buttonDelete2.Name = "buttonDelete2";
			this.buttonDelete2.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonDelete2.ButtonClick += new System.EventHandler(this.ButtonDelete_ButtonClick);
			// 
			// upButton2
			// 
			resources.ApplyResources(this.upButton2, "upButton2");
			this.upButton2.ButtonImageKey = "ArrowUp";
			this.upButton2.FlatStyle = false;
			this.upButton2.Name = "upButton2";
			this.upButton2.ShowImage = true;
			this.upButton2.ShowText = false;
			this.upButton2.ButtonClick += new System.EventHandler(this.UpButton_Click);
			// 
			// downButton2
			// 
			resources.ApplyResources(this.downButton2, "downButton2");
			this.downButton2.ButtonImageKey = "ArrowDown";
			this.downButton2.FlatStyle = false;
			this.downButton2.Name = "downButton2";
			this.downButton2.ShowImage = true;
			this.downButton2.ShowText = false;
			this.downButton2.ButtonClick += new System.EventHandler(this.DownButton_Click);
			// 
			// treeView2
			// 
			resources.ApplyResources(this.treeView2, "treeView2");
			this.treeView2.HideSelection = false;
			this.treeView2.Name = "treeView2";
			this.treeView2.RowsDownButton = this.downButton2;
			this.treeView2.RowsUpButton = this.upButton2;
			this.treeView2.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
			this.treeView2.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_NodeMouseDoubleClick);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCalncel;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.buttonCalncel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WiringMaterialSelectingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		#region Properties

		/// <summary>
		/// 選択された材料グループ
		/// </summary>
		public string SelectedGroup
		{
			// Takes the first segment of the selected node's path, so it returns the group text
			// for a group node and for a material node alike; for example "Cables\VVF" gives
			// "Cables". It is null when nothing is selected.
			get
			{
				string groupName = null;
				TreeNode selectedNode = GetSelectTreeView().SelectedNode;
				if (selectedNode != null)
				{
					string[] names = selectedNode.FullPath.Split('\\');
					if (names.Length > 0)
					{
						groupName = names[0];
					}
				}
				GC.KeepAlive(this);
				return groupName;
			}
		}

		/// <summary>
		/// 選択された材料名
		/// </summary>
		public string SelectedName
		{
			// Needs at least two path segments, so selecting a group node gives null and only a
			// material node gives its text.
			get
			{
				string materialName = null;
				TreeNode selectedNode = GetSelectTreeView().SelectedNode;
				if (selectedNode != null)
				{
					string[] names = selectedNode.FullPath.Split('\\');
					if (names.Length > 1)
					{
						materialName = selectedNode.Text;
					}
				}
				GC.KeepAlive(this);
				return materialName;
			}
		}

		public UInt32Collection UsedIDs
		{
			get { return this.usedIDs; }
			set { this.usedIDs = value; }
		}

		/// <summary>
		/// Reflects tree edits only after UpDateMaterialCandidate has run, as it does in
		/// OnFormClosing on OK or after changes.
		/// </summary>
		public WiringMaterialInfos MaterialCandiate
		{
			get
			{
				WiringMaterialInfos materialCandiate = articleMarkSetting.MaterialCandidate;
				GC.KeepAlive(this);
				return materialCandiate;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Rebuilds both trees from the candidate list and asks each to find SelectedID (the first
		/// argument is true for the tab 0 tree and false for the tab 1 tree). It then chooses the
		/// tab and node to select.
		/// </summary>
		private void InitTreeView()
		{
			treeView1.Nodes.Clear();
			treeView1.ImageList = Application.SmallImages.CreateImageList
				(16, 16, "Folder", "File");
			TreeNode selectNode1 =
				articleMarkSetting.MaterialCandidate.SetTreeViewNodes
				(true, treeView1.Nodes, SelectedID);

			treeView2.Nodes.Clear();
			treeView2.ImageList = Application.SmallImages.CreateImageList
				(16, 16, "Folder", "File");
			TreeNode selectNode2 =
				articleMarkSetting.MaterialCandidate.SetTreeViewNodes
				(false, treeView2.Nodes, SelectedID);

			// Order of choice: a match in the tab 0 tree; else, when neither tree matched, the
			// first material of the first tab 0 group; else a match in the tab 1 tree if that tab
			// still exists. Otherwise tab 0 is selected with whatever selectNode1 holds, which may
			// be null.
			if (selectNode1 == null)
			{
				if (selectNode2 == null && treeView1.Nodes != null && treeView1.Nodes.Count > 0)
				{
					TreeNode treeNode = treeView1.Nodes[0] as TreeNode;
					if (treeNode.Nodes != null && treeNode.Nodes.Count > 0)
					{
						selectNode1 = treeNode.Nodes[0] as TreeNode;
					}
				}

				// With tabPage2 removed, a tab 1 match is ignored and the else branch selects tab
				// 0, possibly with no node.
				if (selectNode1 == null && tabControl1.Controls.Contains(tabPage2))
				{
					if (selectNode2 != null)
					{
						tabControl1.SelectedIndex = 1;
						GetSelectTreeView().SelectedNode = selectNode2;
					}
				}
				else
				{
					tabControl1.SelectedIndex = 0;
					GetSelectTreeView().SelectedNode = selectNode1;
				}
			}
			else
			{
				tabControl1.SelectedIndex = 0;
				GetSelectTreeView().SelectedNode = selectNode1;
			}
			// Buttons are set to match the chosen selection only after the tab and node are fixed.
			GetSelectTreeView().Focus();
			SetControlEnabled();
		}

		/// <summary>
		/// Finds the group node by exact text among top-level nodes, or creates one (named with
		/// this material's ID) when none matches. The new material node is then inserted into that
		/// group and selected.
		/// </summary>
		private void AddArticleInfo(UInt32 id, string group, string material, double size, double area, double conductorSize, double unitWeight)
		{
			TreeNode treeNode;
			TreeNodeCollection nodes = GetSelectTreeView().Nodes;
			bool found = false;
			foreach (TreeNode node in nodes)
			{
				if (node.Text == group)
				{
					nodes = node.Nodes;
					found = true;
					break;
				}
			}
			if (!found)
			{
				TreeNode groupNode = new TreeNode();
				groupNode.Text = group;
				groupNode.Name = id.ToString();
				groupNode.ImageKey = "Folder";
				groupNode.SelectedImageKey = groupNode.ImageKey;

				nodes.Add(groupNode);
				nodes = groupNode.Nodes;
			}
			treeNode = new TreeNode();
			treeNode.Text = material;
			treeNode.Name = id.ToString();
			treeNode.ImageKey = "File";
			treeNode.SelectedImageKey = treeNode.ImageKey;
			treeNode.Tag = new WiringMaterialInfo(id, GetKindFlags(),
												  group, material, size, area, conductorSize, unitWeight);

			// If the selected node is a material, the new node goes right after it (selected at
			// index 2 means insert at 3). If a group or nothing is selected, it goes first.
			if (GetSelectTreeView().SelectedNode != null)
			{
				string tmp = "File";
				if (GetSelectTreeView().SelectedNode.SelectedImageKey == tmp)
				{
					nodes.Insert(GetSelectTreeView().SelectedNode.Index + 1, treeNode);
				}
				else
				{
					nodes.Insert(0, treeNode);
				}
			}
			else
			{
				nodes.Insert(0, treeNode);
			}
			GetSelectTreeView().SelectedNode = treeNode;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Gets a fresh ID from the candidate list and stores it as SelectedID before the node is
		/// built.
		/// </summary>
		private void AddArticleInfo(string group, string material, double size, double area, double conductorSize, double unitWeight)
		{
			UInt32 id = this.articleMarkSetting.MaterialCandidate.GetMaterialNewID();
			SelectedID = id;
			AddArticleInfo(id, group, material, size, area, conductorSize, unitWeight);
		}

		/// <summary>
		/// If the group is unchanged, the node is edited in place, its ID and position are kept,
		/// and the id argument goes unused. If the group changed, the node is moved to the new
		/// group and keeps the same ID.
		/// </summary>
		private void SetArticleInfo(UInt32 id, string group, string material, double size, double area, double conductorSize, double unitWeight)
		{
			WiringMaterialInfo info;
			TreeNodeCollection nodes = GetSelectTreeView().Nodes;
			TreeNode parentNode;
			if (SelectedGroup == group)
			{
				// Matches the first material node in the selected group whose text equals the
				// selected name, then renames it and overwrites its Tag's attributes.
				foreach (TreeNode node1 in nodes)
				{
					if (SelectedGroup == node1.Text)
					{
						foreach (TreeNode node2 in node1.Nodes)
						{
							if (node2.Text == SelectedName)
							{
								node2.Text = material;
								info = node2.Tag as WiringMaterialInfo;
								info.MaterialName = material;
								info.OutSize = size;
								info.ConductorArea = area;
								info.ConductorOutSize = conductorSize;
								info.UnitWeight = unitWeight;
								GetSelectTreeView().SelectedNode = node2;
								break;
							}
						}
					}
				}
				return;
			}

			// The selected node is removed from its old group, and the group itself is removed if
			// it becomes empty. AddArticleInfo then recreates the node under the target group.
			parentNode = GetSelectTreeView().SelectedNode;
			foreach (TreeNode node in nodes)
			{
				if (SelectedGroup == node.Text)
				{
					node.Nodes.Remove(parentNode);
					if (node.Nodes.Count == 0)
					{
						node.Remove();
					}
					break;
				}
			}

			AddArticleInfo(id, group, material, size, area, conductorSize, unitWeight);
		}

		/// <summary>
		/// Refuses the delete with a warning if the ID is in materialUsingIDs, in any mark's
		/// MaterialIDs, or in currentMaterialIDs. Otherwise it removes the selected node. A node
		/// must be selected, because SelectedNode is dereferenced without a check.
		/// </summary>
		private void DeleteArticleInfo()
		{
			if (materialUsingIDs.Contains(SelectedID))
			{
				string message = string.Format("{0}は使用されているため削除できません。",
										SelectedName);
																
				Application.MessageBox.ShowWarning(message, "材料の削除");
				GC.KeepAlive(this);
				return;
			}
			
			foreach (ArticleMarkInfo markInfo in this.articleMarkSetting.Infos.Values)
			{
				if (markInfo.MaterialIDs.Contains(SelectedID))
				{
					string message = string.Format("{0}は使用されているため削除できません。",
											SelectedName);
					Application.MessageBox.ShowWarning(message, "材料の削除");
					GC.KeepAlive(this);
					return;
				}
			}
			
			if (this.currentMaterialIDs.Contains(SelectedID))
			{
				string message = string.Format("{0}は使用されているため削除できません。",
										SelectedName);
				Application.MessageBox.ShowWarning(message, "材料の削除");
				GC.KeepAlive(this);
				return;
			}

			TreeNodeCollection nodes = GetSelectTreeView().Nodes;
			TreeNode backNode = null;

			// Picks the node to select afterwards: the next sibling if there is one, else the
			// previous one, but only if it is a material node (two or more path segments).
			if (GetSelectTreeView().SelectedNode.NextNode != null)
			{
				string[] names = GetSelectTreeView().SelectedNode.NextNode.FullPath.Split('\\');
				if (names.Length > 1)
				{
					backNode = GetSelectTreeView().SelectedNode.NextNode;
				}
			}
			else if (GetSelectTreeView().SelectedNode.PrevNode != null)
			{
				string[] names = GetSelectTreeView().SelectedNode.PrevNode.FullPath.Split('\\');
				if (names.Length > 1)
				{
					backNode = GetSelectTreeView().SelectedNode.PrevNode;
				}
			}
			TreeNode selectNode = GetSelectTreeView().SelectedNode;

			foreach (TreeNode groupNode in nodes)
			{
				if (SelectedGroup == groupNode.Text)
				{
					// When the group becomes empty, it is removed and SelectedID is left
					// unchanged; otherwise the chosen sibling is selected and its Name gives the
					// new SelectedID.
					groupNode.Nodes.Remove(selectNode);
					if (groupNode.Nodes.Count == 0)
					{
						groupNode.Remove();
					}
					else if (backNode != null)
					{
						GetSelectTreeView().SelectedNode = backNode;
						SelectedID = Math.StringConvert.ToUInt32(GetSelectTreeView().SelectedNode.Name);
					}
					break;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 現在の情報で材料情報を再作成する
		/// </summary>
		private void UpDateMaterialCandidate()
		{
			//選択の配線材料
			WiringMaterialInfo.KindFlags kindFlags = GetKindFlags();

			//材料候補を一旦クリアする
			this.articleMarkSetting.ClearMaterialCandidate();

			//ツリーの項目を配線材料に加える
			for (Int32 i = 0; i < 2; i++)
			{
				// i takes 0 and 1. GetSelectTreeView(i) and GetKindFlags(i) pick the conduit tree
				// and kind when i equals the Conduit flag's integer value, and the cable ones
				// otherwise.
				TreeNodeCollection groupNodes = GetSelectTreeView(i).Nodes;

				string groupName = null;

				foreach (TreeNode groupNode in groupNodes)
				{
					// For a top-level node the first path segment equals its text; it is
					// recomputed only when the group text changes.
					if (string.IsNullOrEmpty(groupName)
					|| groupName != groupNode.Text)
					{
						string[] names = groupNode.FullPath.Split('\\');
						if (names.Length > 0)
						{
							groupName = names[0];
						}
					}
					foreach (TreeNode materialNode in groupNode.Nodes)
					{
						// Each material node needs a parseable Name and a WiringMaterialInfo Tag,
						// because lastInfo is dereferenced without a check. Entries are added in
						// the current node order, which fixes the stored order.
						UInt32 id = Math.StringConvert.ToUInt32(materialNode.Name);
						WiringMaterialInfo lastInfo = materialNode.Tag as WiringMaterialInfo;
						WiringMaterialInfo info = new WiringMaterialInfo(id, GetKindFlags(i),
							groupName, materialNode.Text, lastInfo.OutSize, lastInfo.ConductorArea
												    , lastInfo.ConductorOutSize, lastInfo.UnitWeight);

						// The candidate list gives a new ID on add, so SelectedID is remapped to
						// the new ID of the entry that matches the current tab's kind, the
						// selected group and the selected name.
						UInt32 materialNewID = articleMarkSetting.AddMaterialList(info, true);
						if (info.KindID == kindFlags
						 && info.GroupName == SelectedGroup
						 && info.MaterialName == SelectedName)
						{
							this.SelectedID = materialNewID;
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Edit and delete need a node with a Tag (a material), up and down need a sibling on that
		/// side, and OK is off for a "Folder" node or no selection. Setting mode then forces OK on.
		/// </summary>
		private void SetControlEnabled()
		{
			TreeNode selectNode = GetSelectTreeView().SelectedNode;
			if (selectNode != null)
			{
				if (tabControl1.SelectedIndex == 0)
				{
					//リストの操作ボタンの制御
					buttonEdit1.Enabled
						= (selectNode.Tag != null);
					buttonDelete1.Enabled
						= (selectNode.Tag != null);
					upButton1.Enabled
						= (selectNode.PrevNode != null);
					downButton1.Enabled
						= (selectNode.NextNode != null);
				}
				else
				{
					//リストの操作ボタンの制御
					buttonEdit2.Enabled
						= (selectNode.Tag != null);
					buttonDelete2.Enabled
						= (selectNode.Tag != null);
					upButton2.Enabled
						= (selectNode.PrevNode != null);
					downButton2.Enabled
						= (selectNode.NextNode != null);
				}

				string tmp = "Folder";
				if (selectNode.ImageKey == tmp)
				{
					buttonOK.Enabled = false;
				}
				else
				{
					buttonOK.Enabled = true;
				}
			}
			else
			{
				//リストの操作ボタンの制御
				if (tabControl1.SelectedIndex == 0)
				{
					buttonEdit1.Enabled = false;
					buttonDelete1.Enabled = false;
					upButton1.Enabled = false;
					downButton1.Enabled = false;
				}
				else
				{
					buttonEdit2.Enabled = false;
					buttonDelete2.Enabled = false;
					upButton2.Enabled = false;
					downButton2.Enabled = false;
				}
				buttonOK.Enabled = false;
			}
			if (this.isSettingMode)
			{
				this.buttonOK.Enabled = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Attribute labels show values only for a cable-kind material; a group, a conduit or no
		/// selection blanks them.
		/// </summary>
		private void SetWiringMaterialAttributeLabel()
		{
			WiringMaterialInfo info = null;
			TreeNode selectNode = GetSelectTreeView().SelectedNode;
			if (selectNode != null)
			{
				info = selectNode.Tag as WiringMaterialInfo;
			}
			if (info != null && info.IsKindCable())
			{
				outSizeLabel.Text = info.OutSize.ToString();
				conductorAreaLabel.Text = info.ConductorArea.ToString();
				conductorOutSizeLabel.Text = info.ConductorOutSize.ToString();
				unitWeightLabel.Text = info.UnitWeight.ToString();
			}
			else
			{
				outSizeLabel.Text = "";
				conductorAreaLabel.Text = "";
				conductorOutSizeLabel.Text = "";
				unitWeightLabel.Text = "";
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 選択されたタブページのリストコントロールを返す
		/// </summary>
		private ValleLia.Forms.Controls.TreeView GetSelectTreeView(int i)
		{
			if (i == (Int32) WiringMaterialInfo.KindFlags.Conduit)
			{
				return treeView2;
			}
			return treeView1;
		}
		/// <summary>
		/// Tab index 1 maps to the conduit tree; every other index, including -1 when no tab is
		/// selected, maps to the cable tree.
		/// </summary>
		private ValleLia.Forms.Controls.TreeView GetSelectTreeView()
		{
			if (tabControl1.SelectedIndex == 1)
			{
				GC.KeepAlive(this);
				return GetSelectTreeView((Int32) WiringMaterialInfo.KindFlags.Conduit);
			}
			return GetSelectTreeView((Int32) WiringMaterialInfo.KindFlags.Cable);
		}

		private WiringMaterialInfo.KindFlags GetKindFlags(Int32 i)
		{
			if (i == (Int32) WiringMaterialInfo.KindFlags.Conduit)
			{
				 return WiringMaterialInfo.KindFlags.Conduit;
			}
			return WiringMaterialInfo.KindFlags.Cable;
		}
		/// <summary>
		/// Uses the same tab-to-kind rule as GetSelectTreeView, so the kind given to new nodes
		/// matches the visible tree.
		/// </summary>
		private WiringMaterialInfo.KindFlags GetKindFlags()
		{
			if (tabControl1.SelectedIndex == 1)
			{
				GC.KeepAlive(this);
				return GetKindFlags((Int32)WiringMaterialInfo.KindFlags.Conduit);
			}
			return GetKindFlags((Int32)WiringMaterialInfo.KindFlags.Cable);
		}

		/// <summary>
		/// Overwrites id only when SelectedID resolves to a cable entry in the candidate list;
		/// otherwise the caller's value is kept.
		/// </summary>
		public void SetCableMaterialID(ref UInt32 id)
		{
			WiringMaterialInfo info
				= articleMarkSetting.MaterialCandidate.FindInfo(this.SelectedID) as WiringMaterialInfo;
			if (info != null && info.IsKindCable())
			{
				id = this.SelectedID;
			}
		}

		/// <summary>
		/// 設定モードを指定する。
		/// 材料を追加中であるかのフラグ。
		/// </summary>
		/// <param name="isSettingMode"></param>
		public void SetSettingMode(bool isSettingMode)
		{
			this.isSettingMode = isSettingMode;
			// Passing false only clears the flag; position and title stay as they were.
			if (isSettingMode)
			{
				StartPosition = FormStartPosition.CenterScreen;
				Text = "配線材料の設定";
			}
		}

		#endregion

		#region Handlers
		/// <summary>
		/// The trees are filled only here, so the selection properties return null before the form
		/// is shown.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			InitTreeView();
		}
		
		/// <summary>
		/// Rebuilds the candidate on OK, or on any other close after an add, edit, delete or move
		/// set the change flag.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			
			if (this.DialogResult == DialogResult.OK)
			{
				this.UpDateMaterialCandidate();
			}
			else if (this.IsChangedMaterialCandiate == true)
			{
				this.UpDateMaterialCandidate();
			}
		}

		/// <summary>
		/// Set by the add, edit, delete, up and down handlers; delete sets it even when the delete
		/// was refused.
		/// </summary>
		public bool IsChangedMaterialCandiate = false;

		/// <summary>
		/// Syncs the candidate list first so that FindInfo and MaterialInfos see the current trees.
		/// Then it pre-fills the add dialog from the selected material when one is found.
		/// </summary>
		private void ButtonAdd_ButtonClick(object sender, EventArgs e)
		{
			this.UpDateMaterialCandidate();
			WiringMaterialAddDialog dlg = null;

			ArticleMarkSetting setting = articleMarkSetting;
			dlg = new WiringMaterialAddDialog(true, this.GetKindFlags(), setting.MaterialCandidate.MaterialInfos);
			dlg.GroupName = this.SelectedGroup;
			dlg.MaterialName = this.SelectedName;

			WiringMaterialInfo info = articleMarkSetting.MaterialCandidate.FindInfo(
				 this.GetKindFlags(), this.SelectedGroup, this.SelectedName) as WiringMaterialInfo;
			if (info != null)
			{
				dlg.OutSize = info.OutSize;
				dlg.ConductorArea = info.ConductorArea;
				dlg.ConductorOutSize = info.ConductorOutSize;
				dlg.UnitWeight = info.UnitWeight;
			}
			if (Application.ModalDialog.Show(dlg, this) == DialogResult.OK)
			{
				AddArticleInfo(dlg.GroupName, dlg.MaterialName, dlg.OutSize, dlg.ConductorArea, dlg.ConductorOutSize, dlg.UnitWeight);
				IsChangedMaterialCandiate		= true;
			}
			GetSelectTreeView().Focus();
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Syncs first, then passes the add dialog a list of all candidates except the one being
		/// edited.
		/// </summary>
		private void ButtonEdit_ButtonClick(object sender, EventArgs e)
		{
			this.UpDateMaterialCandidate();
			if (GetSelectTreeView().SelectedNode != null)
			{
				WiringMaterialAddDialog dlg = null;
				WiringMaterialInfo info = articleMarkSetting.MaterialCandidate.FindInfo(
					 this.GetKindFlags(), this.SelectedGroup, this.SelectedName) as WiringMaterialInfo;
				if (info != null)
				{
					List<WiringMaterialInfo> usedInfos = new List<WiringMaterialInfo>();
					foreach (WiringMaterialInfo info1 in articleMarkSetting.MaterialCandidate.MaterialInfos)
					{
						if (info1.ID != info.ID)
						{
							usedInfos.Add(info1);
						}
					}
					
					dlg = new WiringMaterialAddDialog(false, this.GetKindFlags(), usedInfos);
					dlg.GroupName = this.SelectedGroup;
					dlg.MaterialName = this.SelectedName;
					dlg.OutSize = info.OutSize;
					dlg.ConductorArea = info.ConductorArea;
					dlg.ConductorOutSize = info.ConductorOutSize;
					dlg.UnitWeight = info.UnitWeight;
					
					if( Application.ModalDialog.Show(dlg, this) == DialogResult.OK)
					{
						// Uses SelectedID because the candidate rebuild above may have remapped
						// it.
						UInt32 id = this.SelectedID;
						SetArticleInfo(id, dlg.GroupName, dlg.MaterialName, dlg.OutSize, dlg.ConductorArea, dlg.ConductorOutSize, dlg.UnitWeight);
						this.IsChangedMaterialCandiate = true;
						SetWiringMaterialAttributeLabel();
					}
					GetSelectTreeView().Focus();
				}
			}
			GC.KeepAlive(this);
		}

		private void ButtonDelete_ButtonClick(object sender, EventArgs e)
		{
			DeleteArticleInfo();
			this.IsChangedMaterialCandiate	= true;
			GetSelectTreeView().Focus();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// For a material node, it parses the node's Name into SelectedID and enables OK, edit and
		/// delete; for a group, it disables them. SetControlEnabled then recomputes the same
		/// buttons.
		/// </summary>
		private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			TreeNode selectNode = GetSelectTreeView().SelectedNode;
			if (selectNode != null)
			{
				string[] names = selectNode.FullPath.Split('\\');
				if (names.Length > 1)
				{
					SelectedID = Math.StringConvert.ToUInt32(selectNode.Name);
					buttonOK.Enabled = true;
					if (tabControl1.SelectedIndex == 0)
					{
						buttonDelete1.Enabled = true;
						buttonEdit1.Enabled = true;
					}
					else
					{
						buttonDelete2.Enabled = true;
						buttonEdit2.Enabled = true;
					}
				}
				else
				{
					buttonOK.Enabled = false;
					if (tabControl1.SelectedIndex == 0)
					{
						buttonDelete1.Enabled = false;
						buttonEdit1.Enabled = false;
					}
					else
					{
						buttonDelete2.Enabled = false;
						buttonEdit2.Enabled = false;
					}
				}
			}
			SetWiringMaterialAttributeLabel();
			SetControlEnabled();
		}
		
		/// <summary>
		/// Double-clicking a material node closes the dialog with OK by setting DialogResult; group
		/// nodes are ignored.
		/// </summary>
		private void TreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (GetSelectTreeView().SelectedNode != null)
			{
				string tmp = "File";
				if (GetSelectTreeView().SelectedNode.ImageKey == tmp)
				{
					this.DialogResult = DialogResult.OK;
				}
			}
		}


		/// <summary>
		/// The up and down buttons are tied to the tree through RowsUpButton and RowsDownButton;
		/// these handlers only mark the list as changed.
		/// </summary>
		private void UpButton_Click(object sender, EventArgs e)
		{
			this.IsChangedMaterialCandiate = true;
		}

		private void DownButton_Click(object sender, EventArgs e)
		{
			this.IsChangedMaterialCandiate = true;
		}
		#endregion

		/// <summary>
		/// Attribute labels are visible only on tab 0; they are then refilled and the buttons reset
		/// for the new tab's selection.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool visible = (tabControl1.SelectedIndex == 0);
			outSizeLabel.Visible = visible;
			conductorAreaLabel.Visible = visible;
			conductorOutSizeLabel.Visible = visible;
			unitWeightLabel.Visible = visible;
			outSizeTitleLabel.Visible = visible;
			conductorAreaTitleLabel.Visible = visible;
			conductorOutSizeTitleLabel.Visible = visible;
			unitWeightTitleLabel.Visible = visible;
			SetWiringMaterialAttributeLabel();
			SetControlEnabled();
		}

		/// <summary>
		/// Expands every node of the visible tree, then refreshes the buttons.
		/// </summary>
		private void PlusButton_ButtonClick(object sender, EventArgs e)
		{
			ValleLia.Forms.Controls.TreeView treeView = GetSelectTreeView();
			if (treeView != null)
			{
				treeView.ExpandAll();
			}
			SetControlEnabled();
		}

		/// <summary>
		/// Collapses the visible tree, then re-evaluates the buttons against its selection.
		/// </summary>
		private void MinusButton_ButtonClick(object sender, EventArgs e)
		{
			ValleLia.Forms.Controls.TreeView treeView = GetSelectTreeView();
			if (treeView != null)
			{
				treeView.CollapseAll();
			}
			SetControlEnabled();
		}
	}
}
