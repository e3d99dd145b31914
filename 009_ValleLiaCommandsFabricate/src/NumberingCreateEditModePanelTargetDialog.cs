/*
 * Presents a three-state checkbox tree of entity types for the pipe, rectangular-duct or
 * spiral-duct numbering target, lets the user pick which types to include, and persists that
 * choice in Parameters. The constructor builds the tree from Application.EntityInfos. It groups
 * entries under category nodes made from their dotted DisplayCategory, and merges same-named
 * entries into one leaf whose Name joins their IDs with '|'. It then restores saved checks keyed
 * by cmdKind and classification, or checks every leaf when nothing was saved. Closing with OK is
 * refused until some leaf is checked; the checked IDs and the dialog size are then written back.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
	public class NumberingCreateEditModePanelTargetDialog : Form
	{
		private FlatButton checkallButton;

		private FlatButton uncheckallButton;

		private FlatButton minusButton;

		private FlatButton plusButton;

		private Button cancelButton;

		private Button okButton;

		/// <summary>
		/// InitializeComponent assigns the four flat buttons to this tree as its CheckAllButton,
		/// UncheckAllButton, CollapseAllButton and ExpandAllButton.
		/// </summary>
		private ThreeStateCheckTreeView treeView;

		private IContainer components;

		/// <summary>
		/// Selects which tree InitTreeView builds and forms part of every saved check-state key.
		/// </summary>
		private string cmdKind;

		/// <summary>
		/// Used only through its string form, as part of the saved check-state keys.
		/// </summary>
		private NumberingClassification classification;

		private StringCollection entityTreeNodes;

		/// <summary>
		/// Filter read by GetCheckOnNodes; while it stays empty that method passes its input
		/// through unchanged.
		/// </summary>
		private StringCollection checkNodes = new StringCollection();



		/// <summary>
		/// Order matters: cmdKind and classification must be set before InitTreeView picks the tree
		/// and AcquireParameters builds its keys, and the tree must exist before SetCheckeON
		/// applies the saved IDs. If any step throws, the finally block disposes the partly built
		/// form before the exception leaves.
		/// </summary>
		public NumberingCreateEditModePanelTargetDialog(string cmdKind, NumberingClassification classification)
		{
			bool constructed = false;
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.cmdKind = cmdKind;
				this.classification = classification;
				this.InitTreeView();
				StringCollection onNames = this.AcquireParameters();
				this.SetCheckeON(this.treeView.Nodes, onNames);
				GC.KeepAlive(this);
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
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
		/// Cancel and OK close the dialog through their DialogResult values, which OnFormClosing
		/// and OnFormClosed read; the form's CancelButton is the cancel button.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager res = new ComponentResourceManager(typeof(NumberingCreateEditModePanelTargetDialog));
			this.checkallButton = new FlatButton();
			this.uncheckallButton = new FlatButton();
			this.minusButton = new FlatButton();
			this.plusButton = new FlatButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.treeView = new ThreeStateCheckTreeView();

			this.SuspendLayout();
			// 
			// checkallButton
			// 
			res.ApplyResources(this.checkallButton, "checkallButton");
			this.checkallButton.FlatStyle = false;
			this.checkallButton.Name = "checkallButton";
			this.checkallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.checkallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			// 
			// uncheckallButton
			// 
			res.ApplyResources(this.uncheckallButton, "uncheckallButton");
			this.uncheckallButton.FlatStyle = false;
			this.uncheckallButton.Name = "uncheckallButton";
			this.uncheckallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.uncheckallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			// 
			// minusButton
			// 
			res.ApplyResources(this.minusButton, "minusButton");
			this.minusButton.ButtonImageKey = "FolderMinus";
			this.minusButton.FlatStyle = false;
			this.minusButton.Name = "minusButton";
			this.minusButton.ShowImage = true;
			this.minusButton.ShowText = false;
			this.minusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.minusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			// 
			// plusButton
			// 
			res.ApplyResources(this.plusButton, "plusButton");
			this.plusButton.ButtonImageKey = "FolderPlus";
			this.plusButton.FlatStyle = false;
			this.plusButton.Name = "plusButton";
			this.plusButton.ShowImage = true;
			this.plusButton.ShowText = false;
			this.plusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.plusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			// 
			// cancelButton
			// 
			res.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			res.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// treeView
			// 
			res.ApplyResources(this.treeView, "treeView");
			this.treeView.CheckAllButton = this.checkallButton;
			this.treeView.CollapseAllButton = this.minusButton;
			this.treeView.ExpandAllButton = this.plusButton;
			this.treeView.Name = "treeView";
			this.treeView.UncheckAllButton = this.uncheckallButton;
			// 
			// $this
			//
			res.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.checkallButton);
			this.Controls.Add(this.uncheckallButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.treeView);
			
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NumberingCreateEditModePanelTargetDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Returns targetPathList itself when checkNodes is empty; otherwise a new collection
		/// holding only the entries also found in checkNodes, in targetPathList order, with
		/// duplicates kept.
		/// </summary>
		public StringCollection GetCheckOnNodes(StringCollection targetPathList)
		{
			if (checkNodes.Count == 0)
			{
				GC.KeepAlive(this);
				return targetPathList;
			}
			StringCollection strings = new StringCollection();
			foreach (string targetPath in targetPathList)
			{
				if (checkNodes.Contains(targetPath))
				{
					strings.Add(targetPath);
				}
			}
			GC.KeepAlive(this);
			return strings;
		}

		/// <summary>
		/// Recurses into nodes whose ImageKey is EntityCategory, and for every other node that is
		/// checked or indeterminate adds each '|'-separated ID from its Name, so a merged leaf
		/// named "A|B" contributes both A and B.
		/// </summary>
		private void GetChecked(TreeNodeCollection nodes, StringCollection names)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.ImageKey == "EntityCategory")
				{
					this.GetChecked(node.Nodes, names);
				}
				else
				{
					if (!this.treeView.IsCheckBoxCheckedOrIndeterminate(node))
					{
						continue;
					}
					string[] strArrays = node.Name.Split(new char[] { '|' });
					names.AddRange(strArrays);
				}
			}
			GC.KeepAlive(this);
		}

		public StringCollection GetChecked()
		{
			StringCollection strings = new StringCollection();
			this.GetChecked(this.treeView.Nodes, strings);
			GC.KeepAlive(this);
			return strings;
		}

		/// <summary>
		/// Skips NotUse entries; the result follows EntityInfos.Values enumeration order, which
		/// also sets the leaf order in the tree.
		/// </summary>
		public static StringCollection GetPipeTargetAll()
		{
			StringCollection strings = new StringCollection();
			foreach (EntityInfo value in Application.EntityInfos.Values)
			{
				if (value.NotUse)
				{
					continue;
				}
				if (NumberingUtility.IsPipeRoute(value.ID) || NumberingUtility.IsPipeOther(value.ID))
				{
					strings.Add(value.ID);
				}
			}
			return strings;
		}

		public static StringCollection GetRectDuctTargetAll()
		{
			StringCollection strings = new StringCollection();
			foreach (EntityInfo value in Application.EntityInfos.Values)
			{
				// Only Facility entries qualify, and the 円形ダクト継手 category key is left out before
				// the route and other tests run.
				if (value.NotUse || value.CategoryType != EntityInfo.CategoryTypes.Facility || value.CategoryKey == "円形ダクト継手")
				{
					continue;
				}
				if (NumberingUtility.IsRectDuctRoute(value.ID) || NumberingUtility.IsRectDuctOther(value.ID))
				{
					strings.Add(value.ID);
				}
			}
			return strings;
		}

		public static StringCollection GetSpiralDuctTargetAll()
		{
			StringCollection strings = new StringCollection();
			foreach (EntityInfo value in Application.EntityInfos.Values)
			{
				// Facility entries only, minus these four duct category keys, before the spiral
				// route and other tests.
				if (value.NotUse || value.CategoryType != EntityInfo.CategoryTypes.Facility || value.CategoryKey == "ダクト.ダクト" || value.CategoryKey == "ダクト.ダクト局部" || value.CategoryKey == "ダクト.ダンボールダクト局部" || value.CategoryKey == "ダクト.制気口")
				{
					continue;
				}
				if (NumberingUtility.IsSpiralDuctRoute(value.ID) || NumberingUtility.IsSpiralDuctOther(value.ID))
				{
					strings.Add(value.ID);
				}
			}
			return strings;
		}

		/// <summary>
		/// Any cmdKind other than "Pipe" or "RectDuct", null included, builds the spiral-duct tree.
		/// </summary>
		private void InitTreeView()
		{
			if (this.cmdKind == "Pipe")
			{
				this.SetPipeTreeView();
			}
			else if (this.cmdKind == "RectDuct")
			{
				this.SetRectDuctTreeView();
			}
			else
			{
				this.SetSpiralDuctTreeView();
			}
			this.treeView.ExpandAll();
			GC.KeepAlive(this);
		}

		private void SetPipeTreeView()
		{
			TreeNode treeNode;
			treeView.ImageList = SmallImages.CreateImageList(16, 16, new[] { "EntityCategory", "EntityType" });
			

			foreach (string pipeTargetAll in GetPipeTargetAll())
			{
				// System.Module.Pipe passes GetPipeTargetAll but is kept out of the tree.
				if (pipeTargetAll == "System.Module.Pipe")
				{
					continue;
				}
				EntityInfo item = Application.EntityInfos[pipeTargetAll];
				TreeNodeCollection categoryNodes = GetCategoryNodes(treeView.Nodes, item.DisplayCategory);
				if (categoryNodes == null)
				{
					continue;
				}
				// Leaves are matched by display Name within one category, so a second entity with
				// the same Name there gets no node of its own; its ID is appended to the existing
				// node's Name after a '|'.
				TreeNode treeNodeByText = GetTreeNodeByText(categoryNodes, item.Name);
				if (treeNodeByText == null)
				{
					treeNode = new TreeNode()
					{
						Name = item.ID,
						Text = item.Name,
						ImageKey = "EntityType"
					};
					treeNode.SelectedImageKey = treeNode.ImageKey;
					categoryNodes.Add(treeNode);
					// New leaves start unchecked; SetCheckeON applies the restored state once the
					// whole tree exists.
					treeView.SetCheckBox(treeNode, false);
				}
				else
				{
					treeNodeByText.Name = string.Concat(treeNodeByText.Name, "|", item.ID);
				}
			}
			GC.KeepAlive(this);
		}

		private void SetRectDuctTreeView()
		{
			treeView.ImageList = SmallImages.CreateImageList(16, 16, new[] { "EntityCategory", "EntityType" });

			foreach (string rectDuctTargetAll in GetRectDuctTargetAll())
			{
				EntityInfo item = Application.EntityInfos[rectDuctTargetAll];
				TreeNodeCollection categoryNodes = GetCategoryNodes(treeView.Nodes, item.DisplayCategory);
				if (categoryNodes == null)
				{
					continue;
				}
				TreeNode treeNodeByText = GetTreeNodeByText(categoryNodes, item.Name);
				if (treeNodeByText == null)
				{
					TreeNode treeNode = new TreeNode()
					{
						Name = item.ID,
						Text = item.Name,
						ImageKey = "EntityType"
					};
					treeNode.SelectedImageKey = treeNode.ImageKey;
					categoryNodes.Add(treeNode);
					treeView.SetCheckBox(treeNode, false);
					// When the canvas entity first creates its leaf, a sibling leaf is added whose
					// Name and Text are both the fixed string 角丸キャンバス, so that string, not an
					// entity ID, is what GetCheckNodes saves when it is checked.
					if (item.ID == "Facility.Canvas.Canvas")
					{
						TreeNode treeNodel = new TreeNode()
						{
							Name = "角丸キャンバス",
							Text = "角丸キャンバス",
							ImageKey = "EntityType"
						};
						treeNodel.SelectedImageKey = treeNodel.ImageKey;
						categoryNodes.Add(treeNodel);
						treeView.SetCheckBox(treeNodel, false);
					}
				}
				else
				{
					treeNodeByText.Name = string.Concat(treeNodeByText.Name, "|", item.ID);
				}
			}
			GC.KeepAlive(this);
		}

		private void SetSpiralDuctTreeView()
		{
			TreeNode treeNode;
			treeView.ImageList = SmallImages.CreateImageList(16, 16, new[] { "EntityCategory", "EntityType" });
			StringCollection spiralDuctTargetAll = GetSpiralDuctTargetAll();
			foreach (string str in spiralDuctTargetAll)
			{
				EntityInfo item = Application.EntityInfos[str];
				TreeNodeCollection categoryNodes = GetCategoryNodes(treeView.Nodes, item.DisplayCategory);
				if (categoryNodes == null)
				{
					continue;
				}
				TreeNode treeNodeByText = GetTreeNodeByText(categoryNodes, item.Name);
				if (treeNodeByText == null)
				{
					treeNode = new TreeNode()
					{
						Name = item.ID,
						Text = item.Name,
						ImageKey = "EntityType"
					};
					treeNode.SelectedImageKey = treeNode.ImageKey;
					categoryNodes.Add(treeNode);
					treeView.SetCheckBox(treeNode, false);
				}
				else
				{
					treeNodeByText.Name = string.Concat(treeNodeByText.Name, "|", item.ID);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Finds or builds the category path for a dotted category and returns the child collection
		/// of its last level. Each level is searched by Text among EntityCategory nodes only. After
		/// the first missing level, createNode stays true and all deeper levels are created without
		/// searching. New category Names hold the path so far: for "A.B.C" with only A present, B
		/// is created named "A.B" and C named "A.B.C".
		/// </summary>
		private TreeNodeCollection GetCategoryNodes(TreeNodeCollection nodes, string category)
		{
			bool createNode;
			string[] strArrays = category.Split(new char[] { '.' });
			createNode = false;
			string str = string.Empty;
			int levelIndex = 0;
			while (levelIndex < strArrays.Length)
			{
				str = string.Concat(str, strArrays[levelIndex]);
				if (!createNode)
				{
					createNode = true;
					foreach (TreeNode node in nodes)
					{
						if (node.ImageKey != "EntityCategory" || !(node.Text == strArrays[levelIndex]))
						{
							continue;
						}
						nodes = node.Nodes;
						createNode = false;
						break;
					}
				}
				if (createNode)
				{
					TreeNode treeNode = new TreeNode()
					{
						Text = strArrays[levelIndex],
						Name = str,
						ImageKey = "EntityCategory"
					};
					treeNode.SelectedImageKey = treeNode.ImageKey;
					nodes.Add(treeNode);
					this.treeView.SetCheckBox(treeNode, false);
					nodes = treeNode.Nodes;
				}
				str = string.Concat(str, ".");
				levelIndex++;
			}
			GC.KeepAlive(this);
			return nodes;
		}

		/// <summary>
		/// Recurses into category nodes first, then lets UpdateCheckBoxByChildNode derive the
		/// category's box from its children, so the children must be set beforehand. A null onNames
		/// (nothing saved) checks every leaf. Otherwise a leaf is checked when any of its
		/// '|'-separated IDs is in onNames; for example, Name "X|Y" with "Y" saved. Unmatched
		/// leaves keep their unchecked build state.
		/// </summary>
		private void SetCheckeON(TreeNodeCollection nodes, StringCollection onNames)
		{
			string[] strArrays;
			foreach (TreeNode node in nodes)
			{
				if (node.ImageKey == "EntityCategory")
				{
					this.SetCheckeON(node.Nodes, onNames);
					this.treeView.UpdateCheckBoxByChildNode(node);
				}
				else if (onNames == null)
				{
					this.treeView.SetCheckBox(node, true);
				}
				else
				{
					strArrays = node.Name.Split(new char[] { '|' });
					int idIndex = 0;
					while (idIndex < strArrays.Length)
					{
						string str = strArrays[idIndex];
						if (!onNames.Contains(str))
						{
							idIndex++;
						}
						else
						{
							this.treeView.SetCheckBox(node, true);
							break;
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the first node whose Text equals text, or null for a null or empty collection or
		/// when nothing matches.
		/// </summary>
		private TreeNode GetTreeNodeByText(TreeNodeCollection nodes, string text)
		{
			if (nodes != null && nodes.Count != 0)
			{
				foreach (TreeNode node in nodes)
				{
					if (node.Text != text)
					{
						continue;
					}
					GC.KeepAlive(this);
					return node;
				}
				GC.KeepAlive(this);
				return null;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// True when any leaf under node is fully checked; a node with children is judged only by
		/// its leaves, and indeterminate does not count.
		/// </summary>
		private bool IsNodeChecked(TreeNode node)
		{
			if (node.Nodes.Count != 0)
			{
				for (int i = 0; i < node.Nodes.Count; i++)
				{
					if (this.IsNodeChecked(node.Nodes[i]))
					{
						return true;
					}
				}
				return false;
			}
			if (!this.treeView.IsCheckBoxChecked(node))
			{
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Unlike GetChecked, this treats any node with children as a branch without testing
		/// ImageKey. It adds IDs only from fully checked leaves, one for each '|'-separated part of
		/// the Name.
		/// </summary>
		private void GetCheckNodes(TreeNodeCollection nodes, StringCollection returnStrCollection)
		{
			int idIndex;
			foreach (TreeNode node in nodes)
			{
				if (node.Nodes.Count == 0)
				{
					if (!treeView.IsCheckBoxChecked(node))
					{
						continue;
					}
					idIndex = 0;
					while (idIndex < node.Name.Split('|').Length)
					{
						returnStrCollection.Add(node.Name.Split('|')[idIndex]);
						idIndex++;
					}
				}
				else
				{
					this.GetCheckNodes(node.Nodes, returnStrCollection);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Restores Width and Height, keeping the current size when nothing is saved. Returns null
		/// when no count key exists for this cmdKind and classification, which makes SetCheckeON
		/// check every leaf. A saved count of zero yields an empty collection, so no leaf is
		/// checked. Item keys are the CheckNodes prefix, cmdKind, '.', classification and the index
		/// with nothing between the last two, and empty stored values are skipped.
		/// </summary>
		public StringCollection AcquireParameters()
		{
			StringCollection strings = null;
			this.Width = Parameters.GetInt32("Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.Width", this.Width);
			this.Height = Parameters.GetInt32("Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.Height", this.Height);
			string str1 = string.Concat("Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.CheckNodes.Count.", this.cmdKind, ".", this.classification);
			if (Parameters.ContainsKey(str1))
			{
				strings = new StringCollection();
				int int32 = Parameters.GetInt32(str1, 0);
				if (int32 != 0)
				{
					for (int i = 0; i < int32; i++)
					{
						string str2 = Parameters.GetString(string.Concat(new object[] { "Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.CheckNodes.", this.cmdKind, ".", this.classification, i }), string.Empty);
						if (!string.IsNullOrEmpty(str2))
						{
							strings.Add(str2);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return strings;
		}

		/// <summary>
		/// OnFormClosed passes the checked leaf IDs here as checkOffNodes. The count is written
		/// first. Every key starting with this cmdKind and classification's item prefix is then
		/// removed, so entries beyond the new count do not linger. The items are rewritten from
		/// index 0.
		/// </summary>
		public void UpdateParameters(StringCollection checkOffNodes)
		{
			Parameters.set_Int32("Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.Width", this.Width);
			Parameters.set_Int32("Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.Height", this.Height);
			Parameters.set_Int32(string.Concat("Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.CheckNodes.Count.", this.cmdKind, ".", this.classification), checkOffNodes.Count);
			Parameters.RemoveStartsWith(string.Concat("Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.CheckNodes.", this.cmdKind, ".", this.classification));
			for (int i = 0; i < checkOffNodes.Count; i++)
			{
				Parameters.set_String(string.Concat(new object[] { "Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.CheckNodes.", this.cmdKind, ".", this.classification, i }), checkOffNodes[i]);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Runs only once OnFormClosing has let the close proceed, so on OK at least one leaf is
		/// checked when the selection is saved; the size is saved however the dialog closes.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (base.DialogResult == DialogResult.OK)
			{
				StringCollection strings = new StringCollection();
				this.GetCheckNodes(this.treeView.Nodes, strings);
				this.UpdateParameters(strings);
			}
			Parameters.set_Int32("Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.Width", base.Width);
			Parameters.set_Int32("Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.Height", base.Height);
			base.OnFormClosed(e);
		}

		/// <summary>
		/// The base handler runs first. On OK, the top-level nodes are scanned and the method
		/// returns as soon as one holds a checked leaf. If none does, an error message is shown and
		/// e.Cancel keeps the dialog open so the user can check something.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (base.DialogResult == DialogResult.OK)
			{
				int nodeIndex = 0;
				while (nodeIndex < this.treeView.Nodes.Count)
				{
					if (!this.IsNodeChecked(this.treeView.Nodes[nodeIndex]))
					{
						nodeIndex++;
					}
					else
					{
						return;
					}
				}
				ValleLia.Application.MessageBox.ShowError("対象要素が設定されていません。");
				e.Cancel = true;
				GC.KeepAlive(this);
			}
		}
	}
}
