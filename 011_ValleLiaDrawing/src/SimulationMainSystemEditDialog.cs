/*
 * Edits the system groups and systems of a cloned SimulationDocument, shown as a two-level tree.
 * Top-level nodes hold SimulationSystemGroup tags and their children hold SimulationSystem tags,
 * each keyed by its ID as a string so TryGetTreeNode can find it. The add, edit, delete and drag
 * handlers change the clone and the tree together, so the two stay in step. The TreeView selects
 * only one node at a time, so the handlers keep extra picks in manualSelectedNodes and owner-draw
 * paints them as selected. FormClosed writes the final node order and selection back into the
 * clone, which callers read through EdittedSimulationDocument.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Drawing {
	public class SimulationMainSystemEditDialog : System.Windows.Forms.Form {
		private ValleLia.Forms.Controls.TreeView systemTreeView;
		/// <summary>
		/// Nodes highlighted besides the tree's own SelectedNode. Ctrl/Shift clicks in AfterSelect
		/// and right-clicks add to it. SelectedSystems merges it with SelectedNode.
		/// </summary>
		private System.Collections.Generic.HashSet<System.Windows.Forms.TreeNode> manualSelectedNodes;
		private string systemGroupImageKey;
		private string systemImageKey;
		/// <summary>
		/// The clone made in the constructor. Every edit lands here, never in the document passed
		/// in.
		/// </summary>
		private ValleLia.Tools.SimulationDocument edittedSimulationDocument;
		private ValleLia.Forms.Controls.FlatButton itemDownButton;
		private ValleLia.Forms.Controls.FlatButton editButton;
		/// <summary>
		/// The node from the previous AfterSelect. It is the anchor for Ctrl and Shift
		/// multi-selection and for the right-click check.
		/// </summary>
		private System.Windows.Forms.TreeNode prevSelectedNode;
		private ValleLia.Forms.Controls.FlatButton addButton;
		private ValleLia.Forms.Controls.FlatButton deleteButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
		private ValleLia.Forms.Controls.FlatButton itemUpButton;
		private ValleLia.Forms.Controls.FlatButton minusButton;
		private ValleLia.Forms.Controls.FlatButton plusButton;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set by a right-click so that the next AfterSelect returns at once and leaves the
		/// multi-selection alone. That AfterSelect clears the flag, so it covers one event only.
		/// </summary>
		private bool skipUpdateSelectTreeNode;

		/// <summary>
		/// Disposes the designer container, which owns the context menu. Only Dispose(true) calls
		/// it.
		/// </summary>
		private void DisposeComponents() {
			System.ComponentModel.IContainer icontainer = this.components;
			if (icontainer != null) {
				icontainer.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulationMainSystemEditDialog));
			this.systemTreeView = new ValleLia.Forms.Controls.TreeView();
			this.itemDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.itemUpButton = new ValleLia.Forms.Controls.FlatButton();
			this.editButton = new ValleLia.Forms.Controls.FlatButton();
			this.addButton = new ValleLia.Forms.Controls.FlatButton();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.deleteButton = new ValleLia.Forms.Controls.FlatButton();
			this.minusButton = new ValleLia.Forms.Controls.FlatButton();
			this.plusButton = new ValleLia.Forms.Controls.FlatButton();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// systemTreeView
			// 
			resources.ApplyResources(this.systemTreeView, "systemTreeView");
			this.systemTreeView.AllowDrop = true;
			this.systemTreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
			this.systemTreeView.EnabledDisplayLineByDragDrop = true;
			this.systemTreeView.EnabledRowsMoveInsertByDragDrop = true;
			this.systemTreeView.Name = "systemTreeView";
			this.systemTreeView.RowsDownButton = this.itemDownButton;
			this.systemTreeView.RowsUpButton = this.itemUpButton;
			this.systemTreeView.RowsMoveInsert += new ValleLia.Forms.Controls.TreeViewRowsMoveInsertEventHandler(this.SystemTreeView_RowsMoveInsert);
			this.systemTreeView.RowsMoveStart += new ValleLia.Forms.Controls.TreeViewRowsMoveStartEventHandler(this.SystemTreeView_RowsMoveStart);
			this.systemTreeView.RowsMoving += new ValleLia.Forms.Controls.TreeViewRowsMovingEventHandler(this.SystemTreeView_RowsMoving);
			this.systemTreeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.SystemTreeView_DrawNode);
			this.systemTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.SystemTreeView_AfterSelect);
			this.systemTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.SystemTreeView_NodeMouseDoubleClick);
			this.systemTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SystemTreeView_MouseDown);
			// 
			// itemDownButton
			// 
			resources.ApplyResources(this.itemDownButton, "itemDownButton");
			this.itemDownButton.ButtonImageKey = "ArrowDown";
			this.itemDownButton.FlatStyle = false;
			this.itemDownButton.Name = "itemDownButton";
			this.itemDownButton.ShowImage = true;
			this.itemDownButton.ShowText = false;
			// 
			// itemUpButton
			// 
			resources.ApplyResources(this.itemUpButton, "itemUpButton");
			this.itemUpButton.ButtonImageKey = "ArrowUp";
			this.itemUpButton.FlatStyle = false;
			this.itemUpButton.Name = "itemUpButton";
			this.itemUpButton.ShowImage = true;
			this.itemUpButton.ShowText = false;
			// 
			// editButton
			// 
			resources.ApplyResources(this.editButton, "editButton");
			this.editButton.FlatStyle = false;
			this.editButton.Name = "editButton";
			this.editButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.editButton.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.FlatStyle = false;
			this.addButton.Name = "addButton";
			this.addButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.addButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.FlatStyle = false;
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.deleteButton.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
			// 
			// minusButton
			// 
			resources.ApplyResources(this.minusButton, "minusButton");
			this.minusButton.ButtonImageKey = "FolderMinus";
			this.minusButton.FlatStyle = false;
			this.minusButton.Name = "minusButton";
			this.minusButton.ShowImage = true;
			this.minusButton.ShowText = false;
			this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.minusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.minusButton.ButtonClick += new System.EventHandler(this.MinusButton_ButtonClick);
			// 
			// plusButton
			// 
			resources.ApplyResources(this.plusButton, "plusButton");
			this.plusButton.ButtonImageKey = "FolderPlus";
			this.plusButton.FlatStyle = false;
			this.plusButton.Name = "plusButton";
			this.plusButton.ShowImage = true;
			this.plusButton.ShowText = false;
			this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.plusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.plusButton.ButtonClick += new System.EventHandler(this.PlusButton_ButtonClick);
			// 
			// contextMenuStrip
			// 
			resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem,
            this.editToolStripMenuItem,
            this.deleteToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip";
			// 
			// addToolStripMenuItem
			// 
			resources.ApplyResources(this.addToolStripMenuItem, "addToolStripMenuItem");
			this.addToolStripMenuItem.Name = "addToolStripMenuItem";
			this.addToolStripMenuItem.Click += new System.EventHandler(this.AddToolStripMenuItem_Click);
			// 
			// editToolStripMenuItem
			// 
			resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Click += new System.EventHandler(this.EditToolStripMenuItem_Click);
			// 
			// deleteToolStripMenuItem
			// 
			resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItem_Click);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.itemUpButton);
			this.Controls.Add(this.itemDownButton);
			this.Controls.Add(this.deleteButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.editButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.systemTreeView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SimulationMainSystemEditDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SimulationMainSystemEditDialog_FormClosed);
			this.contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The edited clone. Node order and the selected ID are written into it only when
		/// FormClosed runs, which happens after both OK and Cancel.
		/// </summary>
		public ValleLia.Tools.SimulationDocument EdittedSimulationDocument {
			get {
				return this.edittedSimulationDocument;
			}
		}

		/// <summary>
		/// Returns the tag of SelectedNode when that tag is a system. Returns null when nothing is
		/// selected or a group node is selected.
		/// </summary>
		public ValleLia.Tools.SimulationSystem SelectedSystem {
			get {
				System.Windows.Forms.TreeNode selectedNode = this.systemTreeView.SelectedNode;
				if (selectedNode == null) {
					GC.KeepAlive(this);
					return null;
				}
				ValleLia.Tools.SimulationSystem simulationSystem = selectedNode.Tag as ValleLia.Tools.SimulationSystem;
				if (simulationSystem == null) {
					GC.KeepAlive(this);
					return null;
				}
				return simulationSystem;
			}
			// Selects the first node in the whole tree whose key equals value.ID. If no node
			// matches, the selection stays as it was.
			set {
				string key = value.ID.ToString();
				System.Windows.Forms.TreeNode[] array = this.systemTreeView.Nodes.Find(key, true);
				if (array.Length == 0) {
					GC.KeepAlive(this);
				} else {
					this.systemTreeView.SelectedNode = array[0];
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Builds a new set on every call: the systems tagged on manualSelectedNodes, plus
		/// SelectedSystem. Group nodes are skipped. For example, a manual set of {A, B} with B
		/// selected gives {A, B}, and nothing selected gives an empty set.
		/// </summary>
		public System.Collections.Generic.HashSet<ValleLia.Tools.SimulationSystem> SelectedSystems {
			get {
				System.Collections.Generic.HashSet<ValleLia.Tools.SimulationSystem> hashSet = new System.Collections.Generic.HashSet<ValleLia.Tools.SimulationSystem>();
				using (System.Collections.Generic.HashSet<System.Windows.Forms.TreeNode>.Enumerator enumerator = this.manualSelectedNodes.GetEnumerator()) {
					while (enumerator.MoveNext()) {
						ValleLia.Tools.SimulationSystem simulationSystem = enumerator.Current.Tag as ValleLia.Tools.SimulationSystem;
						if (simulationSystem != null && !hashSet.Contains(simulationSystem)) {
							hashSet.Add(simulationSystem);
						}
					}
				}
				// Adds the focused node's system, which is not stored in manualSelectedNodes after
				// a plain Ctrl-click.
				if (this.SelectedSystem != null && !hashSet.Contains(this.SelectedSystem)) {
					hashSet.Add(this.SelectedSystem);
				}
				GC.KeepAlive(this);
				return hashSet;
			}
		}

		/// <summary>
		/// Mirrors SelectedSystem for group nodes: it returns null unless SelectedNode's tag is a
		/// SimulationSystemGroup. The setter finds the node by ID the same way.
		/// </summary>
		public ValleLia.Tools.SimulationSystemGroup SelectedSystemGroup {
			get {
				System.Windows.Forms.TreeNode selectedNode = this.systemTreeView.SelectedNode;
				if (selectedNode == null) {
					GC.KeepAlive(this);
					return null;
				}
				ValleLia.Tools.SimulationSystemGroup simulationSystemGroup = selectedNode.Tag as ValleLia.Tools.SimulationSystemGroup;
				if (simulationSystemGroup == null) {
					GC.KeepAlive(this);
					return null;
				}
				return simulationSystemGroup;
			}
			set {
				string key = value.ID.ToString();
				System.Windows.Forms.TreeNode[] array = this.systemTreeView.Nodes.Find(key, true);
				if (array.Length == 0) {
					GC.KeepAlive(this);
				} else {
					this.systemTreeView.SelectedNode = array[0];
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Clones the document, fills the tree from the clone, and restores the clone's saved
		/// selection. If anything throws, the finally block disposes the partly built form before
		/// the exception propagates.
		/// </summary>
		public SimulationMainSystemEditDialog(ValleLia.Tools.SimulationDocument simulationDocument) {
			bool succeeded = false;
			try {
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				// The designer sets no border; at run time the form gets a sizable border.
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
				this.systemGroupImageKey = ValleLia.Tools.SimulationDocument.GetSystemGroupImageKey(simulationDocument.Classification);
				this.systemImageKey = ValleLia.Tools.SimulationDocument.GetSystemImageKey(simulationDocument.Classification);
				this.systemTreeView.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[]
				{
					this.systemGroupImageKey,
					this.systemImageKey
				});
				this.manualSelectedNodes = new System.Collections.Generic.HashSet<System.Windows.Forms.TreeNode>();
				// Working on a copy means a cancelled dialog leaves the caller's document as it
				// was.
				ValleLia.Tools.SimulationDocument simulationDocument2 = simulationDocument.Clone();
				this.edittedSimulationDocument = simulationDocument2;
				// Groups come in GetSortedSystemGroups order and systems in GetSystemsInGroup
				// order. Each node's Name is the ID string, which is what Nodes.Find searches.
				foreach (SimulationSystemGroup simulationSystemGroup in simulationDocument2.GetSortedSystemGroups(true)) {
					uint id = simulationSystemGroup.ID;
					string text = this.systemGroupImageKey;
					System.Windows.Forms.TreeNode treeNode = this.systemTreeView.Nodes.Add(id.ToString(), simulationSystemGroup.Name, text, text);
					treeNode.Tag = simulationSystemGroup;
					foreach (SimulationSystem simulationSystem in this.edittedSimulationDocument.GetSystemsInGroup(simulationSystemGroup.ID)) {
						uint id2 = simulationSystem.ID;
						string systemKey = this.systemImageKey;
						treeNode.Nodes.Add(id2.ToString(), simulationSystem.Name, systemKey, systemKey).Tag = simulationSystem;
					}
				}
				// Restores the selection stored in the document. A selected group is also fully
				// expanded. If no node matches SelectedID, nothing is selected.
				System.Windows.Forms.TreeNode treeNode2 = null;
				if (this.TryGetTreeNode(this.edittedSimulationDocument.SelectedID, ref treeNode2)) {
					if (this.edittedSimulationDocument.IsSelectedSystemGroup) {
						treeNode2.ExpandAll();
					}
					this.systemTreeView.SelectedNode = treeNode2;
				}
				GC.KeepAlive(this);
				succeeded = true;
			}
			finally {
				// The flag is set only on the last line of the try block, so any earlier exception
				// leads to disposal.
				if (!succeeded) {
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Searches every level of the tree for the key id.ToString() and returns the first match.
		/// When it returns false, node is left as it was passed in.
		/// </summary>
		public bool TryGetTreeNode(uint id, ref System.Windows.Forms.TreeNode node) {
			string key = id.ToString();
			System.Windows.Forms.TreeNode[] array = this.systemTreeView.Nodes.Find(key, true);
			if (array.Length == 0) {
				GC.KeepAlive(this);
				return false;
			}
			node = array[0];
			return true;
		}

		/// <summary>
		/// Walks the tree depth-first and expands or collapses every node, not only the top level.
		/// </summary>
		private void SetExpandTreeNode(System.Windows.Forms.TreeNodeCollection treeNodes, bool isExpanded) {
			foreach (object obj in treeNodes) {
				System.Windows.Forms.TreeNode treeNode = (System.Windows.Forms.TreeNode)obj;
				if (isExpanded) {
					treeNode.Expand();
				} else {
					treeNode.Collapse();
				}
				this.SetExpandTreeNode(treeNode.Nodes, isExpanded);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Moves targetSystem into the group on toGroupTreeNode, in both the document and the tree,
		/// and selects the new node. Nothing happens if that node's tag is not a group.
		/// </summary>
		private void ExchangeOverlapSystemToGroup(ValleLia.Tools.SimulationSystem targetSystem, System.Windows.Forms.TreeNode toGroupTreeNode, bool isOverwrite) {
			System.Windows.Forms.TreeNode treeNode = null;
			ValleLia.Tools.SimulationSystem simulationSystem = null;
			System.Windows.Forms.TreeNode treeNode2 = null;
			ValleLia.Tools.SimulationSystemGroup simulationSystemGroup = toGroupTreeNode.Tag as ValleLia.Tools.SimulationSystemGroup;
			if (simulationSystemGroup == null) {
				GC.KeepAlive(this);
			} else {
				// Overwrite mode deletes the system of the same name already in the target group,
				// from the document and from that group's node. Otherwise the moved system is
				// renamed to a name that GetEnabledNewSystemName gives for the target group.
				if (isOverwrite) {
					simulationSystem = null;
					if (this.edittedSimulationDocument.TryGetSystem(simulationSystemGroup.ID, targetSystem.Name, ref simulationSystem)) {
						this.edittedSimulationDocument.RemoveSystem(simulationSystem.ID);
						toGroupTreeNode.Nodes.RemoveByKey(simulationSystem.ID.ToString());
					}
				} else {
					string enabledNewSystemName = this.edittedSimulationDocument.GetEnabledNewSystemName(targetSystem.Name, simulationSystemGroup.ID);
					targetSystem.SetName(enabledNewSystemName);
				}
				// The old node is looked up by targetSystem.GroupID, so this must run before
				// SetGroupID below changes that ID.
				treeNode2 = null;
				if (this.TryGetTreeNode(targetSystem.GroupID, ref treeNode2)) {
					string key = targetSystem.ID.ToString();
					treeNode2.Nodes.RemoveByKey(key);
				}
				if (toGroupTreeNode != null) {
					uint id = targetSystem.ID;
					string text = this.systemImageKey;
					// A fresh node replaces the old one. Any TreeNode reference held to the old
					// node, such as an entry in manualSelectedNodes, no longer points into the
					// tree.
					treeNode = toGroupTreeNode.Nodes.Add(id.ToString(), targetSystem.Name, text, text);
					treeNode.Tag = targetSystem;
					this.systemTreeView.SelectedNode = treeNode;
				}
				targetSystem.SetGroupID(simulationSystemGroup.ID);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Places the form as a drop-down next to cellBounds, using the given size. StartPosition
		/// must be Manual so that the Bounds set here are used when the form is shown.
		/// </summary>
		public void CalcBounds(System.Drawing.Rectangle cellBounds, System.Drawing.Size size) {
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			System.Drawing.Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
			base.Bounds = dropDownBounds;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Uses the form's current size, but never narrower than the cell. For example, a form 200
		/// wide on a cell 300 wide gets width 300 and keeps its height.
		/// </summary>
		public void CalcBounds(System.Drawing.Rectangle cellBounds) {
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			System.Drawing.Size size = this.Size;
			if (size.Width < cellBounds.Width) {
				size.Width = cellBounds.Width;
			}
			System.Drawing.Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
			base.Bounds = dropDownBounds;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Opens the name dialog for one system or for several. After OK it renames a single
		/// system, and if the group name changed it moves the selected systems into that group,
		/// creating the group when needed.
		/// </summary>
		private void EditSystem() {
			System.Windows.Forms.TreeNode treeNode = null;
			ValleLia.Tools.SimulationSystemGroup simulationSystemGroup = null;
			System.Windows.Forms.TreeNode treeNode2 = null;
			ValleLia.Tools.SimulationSystem selectedSystem = this.SelectedSystem;
			System.Collections.Generic.HashSet<ValleLia.Tools.SimulationSystem> selectedSystems = this.SelectedSystems;
			SimulationMainSystemNameDialog simulationMainSystemNameDialog = new SimulationMainSystemNameDialog(this.edittedSimulationDocument);
			// Two or more selected systems open the dialog in multi-edit mode. Otherwise it edits
			// only the focused system.
			if (selectedSystems.Count >= 2) {
				simulationMainSystemNameDialog.SetEditMode(selectedSystems);
			} else {
				simulationMainSystemNameDialog.SetEditMode(selectedSystem);
			}
			if (Application.ModalDialog.Show(simulationMainSystemNameDialog) != System.Windows.Forms.DialogResult.OK) {
				GC.KeepAlive(this);
			} else {
				// A rename applies only when exactly one system is selected. With several, only
				// the group can change.
				if (selectedSystems.Count == 1) {
					selectedSystem.SetName(simulationMainSystemNameDialog.SystemName);
					treeNode = null;
					if (this.TryGetTreeNode(selectedSystem.ID, ref treeNode)) {
						treeNode.Text = selectedSystem.Name;
					}
				}
				// The target group is found by name, or created in the document. A tree node is
				// added for it only when none exists yet.
				if (simulationMainSystemNameDialog.IsChangeSystemGroupName) {
					simulationSystemGroup = null;
					if (!this.edittedSimulationDocument.TryGetSystemGroup(simulationMainSystemNameDialog.SystemGroupName, ref simulationSystemGroup)) {
						simulationSystemGroup = this.edittedSimulationDocument.AddSystemGroup(simulationMainSystemNameDialog.SystemGroupName);
					}
					treeNode2 = null;
					if (!this.TryGetTreeNode(simulationSystemGroup.ID, ref treeNode2)) {
						// The new group is inserted before the last top-level node. For example,
						// with 3 top-level nodes it goes to index 2 and the old last node moves to
						// index 3.
						int lastIndex = this.systemTreeView.Nodes.Count - 1;
						uint id = simulationSystemGroup.ID;
						string text = this.systemGroupImageKey;
						treeNode2 = this.systemTreeView.Nodes.Insert(lastIndex, id.ToString(), simulationSystemGroup.Name, text, text);
						treeNode2.Tag = simulationSystemGroup;
					}
					// list holds systems that would collide: they come from another group, and the
					// target already has a system with the same name. Systems already in the
					// target group, and systems with no collision, go to movable.
					List<ValleLia.Tools.SimulationSystem> list = new List<ValleLia.Tools.SimulationSystem>();
					List<ValleLia.Tools.SimulationSystem> movable = new List<ValleLia.Tools.SimulationSystem>();
					foreach (SimulationSystem simulationSystem in selectedSystems) {
						if (simulationSystem.GroupID != simulationSystemGroup.ID && this.edittedSimulationDocument.ContainsSystem(simulationSystemGroup.ID, simulationSystem.Name)) {
							list.Add(simulationSystem);
						} else {
							movable.Add(simulationSystem);
						}
					}
					// With conflicts, the overlap dialog decides. Retry moves every system and
					// renames the conflicting ones. Ignore moves only the non-conflicting ones.
					// Abort (the else branch) replaces the same-name systems in the target. Any
					// other result moves nothing.
					if (list.Count != 0) {
						System.Windows.Forms.DialogResult dialogResult = Application.ModalDialog.Show(new SimulationMainSystemEditOverlapDialog(simulationSystemGroup.Name, list));
						if (dialogResult != System.Windows.Forms.DialogResult.Abort) {
							if (dialogResult == System.Windows.Forms.DialogResult.Retry) {
								foreach (SimulationSystem targetSystem in movable) {
									this.ExchangeOverlapSystemToGroup(targetSystem, treeNode2, false);
								}
								foreach (SimulationSystem targetSystem2 in list) {
									this.ExchangeOverlapSystemToGroup(targetSystem2, treeNode2, false);
								}
							} else if (dialogResult == System.Windows.Forms.DialogResult.Ignore) {
								foreach (SimulationSystem targetSystem3 in movable) {
									this.ExchangeOverlapSystemToGroup(targetSystem3, treeNode2, false);
								}
							}
						} else {
							// Conflicting systems go first so that the same-name systems they
							// replace are removed before the rest arrive.
							foreach (SimulationSystem targetSystem4 in list) {
								this.ExchangeOverlapSystemToGroup(targetSystem4, treeNode2, true);
							}
							foreach (SimulationSystem targetSystem5 in movable) {
								this.ExchangeOverlapSystemToGroup(targetSystem5, treeNode2, false);
							}
						}
					} else {
						foreach (SimulationSystem targetSystem6 in movable) {
							this.ExchangeOverlapSystemToGroup(targetSystem6, treeNode2, false);
						}
					}
					// The moved systems now sit on new nodes, so the set is rebuilt from current
					// nodes and the first system found receives focus.
					bool focusSet = false;
					this.manualSelectedNodes.Clear();
					foreach (SimulationSystem simulationSystem2 in selectedSystems) {
						treeNode = null;
						if (this.TryGetTreeNode(simulationSystem2.ID, ref treeNode)) {
							this.manualSelectedNodes.Add(treeNode);
							if (!focusSet) {
								this.systemTreeView.SelectedNode = treeNode;
								focusSet = true;
							}
						}
					}
				}
				this.systemTreeView.Invalidate();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Asks for a new name for the selected group. The other groups' names go to the dialog,
		/// presumably so it can reject duplicates. After OK the group and its node text are
		/// renamed. The caller must make sure a group is selected.
		/// </summary>
		private void EditSystemGroup() {
			ValleLia.Tools.SimulationSystemGroup selectedSystemGroup = this.SelectedSystemGroup;
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			// Only top-level nodes are scanned, since groups appear only there.
			foreach (object obj in this.systemTreeView.Nodes) {
				System.Windows.Forms.TreeNode treeNode = (System.Windows.Forms.TreeNode)obj;
				ValleLia.Tools.SimulationSystemGroup simulationSystemGroup = treeNode.Tag as ValleLia.Tools.SimulationSystemGroup;
				if (simulationSystemGroup != null) {
					if (selectedSystemGroup.ID != simulationSystemGroup.ID) {
						list.Add(simulationSystemGroup.Name);
					}
				}
			}
			string text = null;
			string itemName = "グループ名";
			if (ValleLia.Forms.NameInputDialog.Show("グループの編集", itemName, selectedSystemGroup.Name, list.ToArray(), ref text) == System.Windows.Forms.DialogResult.OK) {
				selectedSystemGroup.SetName(text);
				System.Windows.Forms.TreeNode treeNode2 = null;
				if (this.TryGetTreeNode(selectedSystemGroup.ID, ref treeNode2)) {
					treeNode2.Text = selectedSystemGroup.Name;
				}
			}
			this.systemTreeView.Invalidate();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Delete anywhere in the form runs the delete action. Returning true stops the key from
		/// being processed further.
		/// </summary>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys key) {
			if (key == System.Windows.Forms.Keys.Delete) {
				this.DeleteButton_ButtonClick(this, null);
				return true;
			}
			return base.ProcessCmdKey(ref msg, key);
		}

		/// <summary>
		/// Adds one system through the name dialog and creates its group by name if that group is
		/// missing. The new node is then selected.
		/// </summary>
		private void AddButton_ButtonClick(object sender, System.EventArgs e) {
			ValleLia.Tools.SimulationSystemGroup simulationSystemGroup = null;
			System.Windows.Forms.TreeNode treeNode = null;
			SimulationMainSystemNameDialog simulationMainSystemNameDialog = new SimulationMainSystemNameDialog(this.edittedSimulationDocument);
			// Pre-fills the dialog. A selected system gives its group and a free variant of its
			// own name. A selected group gives its name and a free variant of the default name.
			// With no selection the dialog keeps its defaults.
			if (this.SelectedSystem != null) {
				simulationMainSystemNameDialog.SystemGroupName = this.edittedSimulationDocument.get_SystemGroup(this.SelectedSystem.GroupID).Name;
				simulationMainSystemNameDialog.SystemName = this.edittedSimulationDocument.GetEnabledNewSystemName(this.SelectedSystem.Name, this.SelectedSystem.GroupID);
			} else if (this.SelectedSystemGroup != null) {
				simulationMainSystemNameDialog.SystemGroupName = this.SelectedSystemGroup.Name;
				string systemName = "新規系統";
				simulationMainSystemNameDialog.SystemName = this.edittedSimulationDocument.GetEnabledNewSystemName(systemName, this.SelectedSystemGroup.ID);
			}
			if (Application.ModalDialog.Show(simulationMainSystemNameDialog) != System.Windows.Forms.DialogResult.OK) {
				GC.KeepAlive(this);
			} else {
				treeNode = null;
				simulationSystemGroup = null;
				// A group created here is inserted before the last top-level node, as EditSystem
				// does.
				if (!this.edittedSimulationDocument.TryGetSystemGroup(simulationMainSystemNameDialog.SystemGroupName, ref simulationSystemGroup)) {
					simulationSystemGroup = this.edittedSimulationDocument.AddSystemGroup(simulationMainSystemNameDialog.SystemGroupName);
					int lastIndex = this.systemTreeView.Nodes.Count - 1;
					uint id = simulationSystemGroup.ID;
					string text = this.systemGroupImageKey;
					treeNode = this.systemTreeView.Nodes.Insert(lastIndex, id.ToString(), simulationSystemGroup.Name, text, text);
					treeNode.Tag = simulationSystemGroup;
				} else if (!this.TryGetTreeNode(simulationSystemGroup.ID, ref treeNode)) {
					// If the group exists but has no node, one is appended at the end without
					// image keys.
					uint id2 = simulationSystemGroup.ID;
					treeNode = this.systemTreeView.Nodes.Add(id2.ToString(), simulationSystemGroup.Name);
					treeNode.Tag = simulationSystemGroup;
				}
				ValleLia.Tools.SimulationSystem simulationSystem = this.edittedSimulationDocument.AddSystem(simulationMainSystemNameDialog.SystemName, simulationSystemGroup.ID);
				uint id3 = simulationSystem.ID;
				string systemKey = this.systemImageKey;
				System.Windows.Forms.TreeNode treeNode2 = treeNode.Nodes.Add(id3.ToString(), simulationSystem.Name, systemKey, systemKey);
				treeNode2.Tag = simulationSystem;
				this.systemTreeView.SelectedNode = treeNode2;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Edits a non-default group, or otherwise the focused system. With the default group
		/// selected, nothing happens, because SelectedSystem is then null.
		/// </summary>
		private void EditButton_ButtonClick(object sender, System.EventArgs e) {
			if (this.SelectedSystemGroup != null && !this.SelectedSystemGroup.IsDefaultGroup) {
				this.EditSystemGroup();
				return;
			}
			if (this.SelectedSystem != null) {
				this.EditSystem();
			}
		}

		/// <summary>
		/// A non-default group takes priority and is deleted with all its systems. Otherwise every
		/// system in SelectedSystems is deleted after one confirmation.
		/// </summary>
		private void DeleteButton_ButtonClick(object sender, System.EventArgs e) {
			System.Windows.Forms.TreeNode treeNode = null;
			if (this.SelectedSystemGroup != null && !this.SelectedSystemGroup.IsDefaultGroup) {
				// An empty group is deleted without asking.
				if (this.edittedSimulationDocument.GetSystemsInGroup(this.SelectedSystemGroup.ID).Count != 0) {
					string caption = "グループの削除";
					if (Application.MessageBox.ShowInformationYesNo(string.Format("選択されたグループ [{0}] を削除します。\r\n所属している系統すべてが削除されますがよろしいですか？", this.SelectedSystemGroup.Name), caption) != System.Windows.Forms.DialogResult.Yes) {
						GC.KeepAlive(this);
						return;
					}
				}
				this.edittedSimulationDocument.RemoveSystemGroup(this.SelectedSystemGroup.ID, true);
				// The ID is read from the node that is still selected, after the document removal
				// and before the node itself is removed.
				uint id = this.SelectedSystemGroup.ID;
				this.systemTreeView.Nodes.RemoveByKey(id.ToString());
				GC.KeepAlive(this);
				return;
			}
			// Nothing to delete, for example when only the default group is selected.
			if (this.SelectedSystems.Count == 0) {
				GC.KeepAlive(this);
				return;
			}
			if (Application.MessageBox.ShowInformationYesNo("選択された系統を削除しますがよろしいですか？", "系統の削除") != System.Windows.Forms.DialogResult.Yes) {
				GC.KeepAlive(this);
				return;
			}
			// System nodes are children of group nodes, so each one is removed through its
			// parent's collection. Systems whose node cannot be found stay in the document.
			foreach (SimulationSystem simulationSystem in this.SelectedSystems) {
				treeNode = null;
				if (this.TryGetTreeNode(simulationSystem.ID, ref treeNode)) {
					this.edittedSimulationDocument.RemoveSystem(simulationSystem.ID);
					uint id2 = simulationSystem.ID;
					treeNode.Parent.Nodes.RemoveByKey(id2.ToString());
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Owner-draws node text. A node is highlighted when it is the tree's SelectedNode or is in
		/// manualSelectedNodes, and that is how the multi-selection becomes visible.
		/// </summary>
		private void SystemTreeView_DrawNode(object sender, System.Windows.Forms.DrawTreeNodeEventArgs e) {
			bool highlighted = e.Node.IsSelected || this.manualSelectedNodes.Contains(e.Node);
			System.Drawing.Color color;
			System.Drawing.Color color2;
			if (highlighted) {
				color = System.Drawing.SystemColors.HighlightText;
				color2 = System.Drawing.SystemColors.Highlight;
			} else {
				color = System.Drawing.SystemColors.WindowText;
				color2 = System.Drawing.SystemColors.Window;
			}
			System.Drawing.Rectangle bounds = e.Bounds;
			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, e.Node.Text, e.Node.NodeFont, bounds, color, color2);
			GC.KeepAlive(this);
		}

		private void PlusButton_ButtonClick(object sender, System.EventArgs e) {
			this.SetExpandTreeNode(this.systemTreeView.Nodes, true);
			GC.KeepAlive(this);
		}

		private void MinusButton_ButtonClick(object sender, System.EventArgs e) {
			this.SetExpandTreeNode(this.systemTreeView.Nodes, false);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Updates the multi-selection from the modifier keys, remembers the anchor, and enables or
		/// disables the buttons for the new node.
		/// </summary>
		private void SystemTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
			// Consumes the one AfterSelect that a right-click asked to skip.
			if (this.skipUpdateSelectTreeNode) {
				this.skipUpdateSelectTreeNode = false;
			} else {
				bool needsRedraw = false;
				// Ctrl with both the anchor and the new node being systems adds the anchor to the
				// set. The new node is already highlighted as SelectedNode.
				if (System.Windows.Forms.Control.ModifierKeys.HasFlag(System.Windows.Forms.Keys.Control) && this.prevSelectedNode != null && typeof(ValleLia.Tools.SimulationSystem).IsInstanceOfType(this.prevSelectedNode.Tag) && typeof(ValleLia.Tools.SimulationSystem).IsInstanceOfType(e.Node.Tag)) {
					if (!this.manualSelectedNodes.Contains(this.prevSelectedNode)) {
						this.manualSelectedNodes.Add(this.prevSelectedNode);
					}
				} else if (System.Windows.Forms.Control.ModifierKeys.HasFlag(System.Windows.Forms.Keys.Shift) && this.prevSelectedNode != null && typeof(ValleLia.Tools.SimulationSystem).IsInstanceOfType(this.prevSelectedNode.Tag) && typeof(ValleLia.Tools.SimulationSystem).IsInstanceOfType(e.Node.Tag) && this.prevSelectedNode.Parent == e.Node.Parent && this.prevSelectedNode != e.Node) {
					// Shift between two different systems under the same parent adds the range
					// from the anchor up to, but not including, the new node. For example, anchor
					// index 1 and new index 4 adds 1, 2 and 3, and 4 is SelectedNode.
					if (this.prevSelectedNode.Index < e.Node.Index) {
						for (System.Windows.Forms.TreeNode treeNode = this.prevSelectedNode; treeNode != null && treeNode != e.Node; treeNode = treeNode.NextNode) {
							if (!typeof(ValleLia.Tools.SimulationSystemGroup).IsInstanceOfType(treeNode.Tag) && !this.manualSelectedNodes.Contains(treeNode)) {
								this.manualSelectedNodes.Add(treeNode);
							}
						}
					} else {
						for (System.Windows.Forms.TreeNode treeNode2 = this.prevSelectedNode; treeNode2 != null && treeNode2 != e.Node; treeNode2 = treeNode2.PrevNode) {
							if (!typeof(ValleLia.Tools.SimulationSystemGroup).IsInstanceOfType(treeNode2.Tag) && !this.manualSelectedNodes.Contains(treeNode2)) {
								this.manualSelectedNodes.Add(treeNode2);
							}
						}
					}
					needsRedraw = true;
				} else if (this.manualSelectedNodes.Count != 0) {
					// Any other selection change drops the multi-selection.
					this.manualSelectedNodes.Clear();
					needsRedraw = true;
				}
				this.prevSelectedNode = e.Node;
				if (needsRedraw) {
					this.systemTreeView.Invalidate();
				}
				// The default group can be neither edited nor deleted.
				if (this.SelectedSystemGroup != null && this.SelectedSystemGroup.IsDefaultGroup) {
					this.editButton.Enabled = false;
					this.deleteButton.Enabled = false;
				} else {
					this.editButton.Enabled = true;
					this.deleteButton.Enabled = true;
				}
				// For a group node, second-to-last position disables the down button and last
				// position disables the up button. For example, with 5 top-level nodes, index 3
				// disables down and index 4 disables up.
				if (typeof(ValleLia.Tools.SimulationSystemGroup).IsInstanceOfType(e.Node.Tag)) {
					if (e.Node.Index == this.systemTreeView.Nodes.Count - 2) {
						this.itemDownButton.Enabled = false;
					} else if (e.Node.Index == this.systemTreeView.Nodes.Count - 1) {
						this.itemUpButton.Enabled = false;
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Runs on every close. It walks the top-level nodes in display order, collecting group IDs
		/// and the child system IDs, and stores that order in the clone.
		/// </summary>
		private void SimulationMainSystemEditDialog_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e) {
			List<uint> list = new List<uint>();
			List<uint> systemIds = new List<uint>();
			foreach (object obj in this.systemTreeView.Nodes) {
				System.Windows.Forms.TreeNode treeNode = (System.Windows.Forms.TreeNode)obj;
				ValleLia.Tools.SimulationSystemGroup simulationSystemGroup = treeNode.Tag as ValleLia.Tools.SimulationSystemGroup;
				if (simulationSystemGroup != null) {
					list.Add(simulationSystemGroup.ID);
				}
				foreach (object childNode in treeNode.Nodes) {
					System.Windows.Forms.TreeNode treeNode2 = (System.Windows.Forms.TreeNode)childNode;
					ValleLia.Tools.SimulationSystem simulationSystem = treeNode2.Tag as ValleLia.Tools.SimulationSystem;
					if (simulationSystem != null) {
						systemIds.Add(simulationSystem.ID);
					}
				}
			}
			// Each array follows the order shown in the tree, which includes drag moves.
			this.edittedSimulationDocument.SetSystemGroupOrder(list.ToArray());
			this.edittedSimulationDocument.SetSystemOrder(systemIds.ToArray());
			// A selected system is stored first. Failing that, a selected group is stored. With no
			// selection, SelectedID becomes 0.
			if (this.SelectedSystem != null) {
				this.edittedSimulationDocument.SelectedSystem = this.SelectedSystem;
				GC.KeepAlive(this);
				return;
			}
			if (this.SelectedSystemGroup != null) {
				this.edittedSimulationDocument.SelectedSystemGroup = this.SelectedSystemGroup;
				GC.KeepAlive(this);
				return;
			}
			this.edittedSimulationDocument.SelectedID = 0U;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Stops the default group from being dragged. Systems and other groups may start a move.
		/// </summary>
		private void SystemTreeView_RowsMoveStart(object sender, ValleLia.Forms.Controls.TreeViewRowsMoveStartEventArgs e) {
			ValleLia.Tools.SimulationSystemGroup simulationSystemGroup = e.SelectNode.Tag as ValleLia.Tools.SimulationSystemGroup;
			if (simulationSystemGroup == null) {
				GC.KeepAlive(this);
				return;
			}
			if (!simulationSystemGroup.IsDefaultGroup) {
				GC.KeepAlive(this);
				return;
			}
			e.Cancel = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// For group nodes only: if a node keyed by ID 0 exists, a target row after that node's
		/// index is cancelled.
		/// </summary>
		private void SystemTreeView_RowsMoving(object sender, ValleLia.Forms.Controls.TreeViewRowsMovingEventArgs e) {
			if (!(e.SelectNode.Tag is ValleLia.Tools.SimulationSystemGroup)) {
				GC.KeepAlive(this);
				return;
			}
			System.Windows.Forms.TreeNode treeNode = null;
			if (!this.TryGetTreeNode(0U, ref treeNode)) {
				return;
			}
			// For example, with the ID-0 node at index 4, a target of 3 or 4 is allowed and 5 is
			// cancelled.
			if (e.TargetRowIndex <= treeNode.Index) {
				GC.KeepAlive(this);
				return;
			}
			e.Cancel = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same test as RowsMoving, but a group dropped past the ID-0 node sets Manually instead of
		/// cancelling.
		/// </summary>
		private void SystemTreeView_RowsMoveInsert(object sender, ValleLia.Forms.Controls.TreeViewRowsMoveInsertEventArgs e) {
			if (!(e.Node.Tag is ValleLia.Tools.SimulationSystemGroup)) {
				GC.KeepAlive(this);
				return;
			}
			System.Windows.Forms.TreeNode treeNode = null;
			if (!this.TryGetTreeNode(0U, ref treeNode)) {
				return;
			}
			if (e.TargetRowIndex <= treeNode.Index) {
				GC.KeepAlive(this);
				return;
			}
			e.Manually = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A right-click on a node opens the context menu at the cursor. If the node is part of the
		/// current selection, the multi-selection is kept. A click on empty space does nothing.
		/// </summary>
		private void SystemTreeView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			System.Drawing.Point location = e.Location;
			System.Windows.Forms.TreeViewHitTestInfo treeViewHitTestInfo = this.systemTreeView.HitTest(location);
			if (treeViewHitTestInfo == null) {
				GC.KeepAlive(this);
				return;
			}
			if (treeViewHitTestInfo.Node == null) {
				GC.KeepAlive(this);
				return;
			}
			if ((e.Button & System.Windows.Forms.MouseButtons.Right) != System.Windows.Forms.MouseButtons.None) {
				// The anchor node joins the set so it stays highlighted while the menu acts on the
				// whole selection.
				if (this.manualSelectedNodes.Contains(treeViewHitTestInfo.Node) || this.prevSelectedNode == treeViewHitTestInfo.Node) {
					if (!this.manualSelectedNodes.Contains(this.prevSelectedNode)) {
						this.manualSelectedNodes.Add(this.prevSelectedNode);
						this.systemTreeView.Invalidate();
					}
					// If the tree is about to move SelectedNode to the clicked node, the flag
					// keeps the resulting AfterSelect from clearing the set.
					if (this.systemTreeView.SelectedNode != treeViewHitTestInfo.Node) {
						this.skipUpdateSelectTreeNode = true;
					}
				}
				// HitTest uses client coordinates, but the menu needs screen coordinates.
				location = e.Location;
				System.Drawing.Point point = this.systemTreeView.PointToScreen(location);
				this.contextMenuStrip.Show(point);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A double-click behaves like the Edit button.
		/// </summary>
		private void SystemTreeView_NodeMouseDoubleClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e) {
			this.EditButton_ButtonClick(this, null);
		}

		/// <summary>
		/// The context menu items call the same handlers as the buttons, with null event data.
		/// </summary>
		private void AddToolStripMenuItem_Click(object sender, System.EventArgs e) {
			this.AddButton_ButtonClick(this, null);
		}

		private void EditToolStripMenuItem_Click(object sender, System.EventArgs e) {
			this.EditButton_ButtonClick(this, null);
		}

		private void DeleteToolStripMenuItem_Click(object sender, System.EventArgs e) {
			this.DeleteButton_ButtonClick(this, null);
		}

		/// <summary>
		/// When disposing, the designer components go first. The finally block makes sure the base
		/// form is disposed even if that step throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposing) {
				base.Dispose(false);
				return;
			}
			try {
				this.DisposeComponents();
			}
			finally {
				base.Dispose(true);
			}
		}
	}
}
