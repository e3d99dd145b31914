/*
 * A dialog that builds a three-state check tree of entity types, grouped under category nodes, for
 * one fabricated-duct export mode, and lets callers set and read which entity IDs are ticked. The
 * constructor fills the tree through InitTreeView, which uses GetCategoryNodes to find or create
 * each category path and GetTreeNodeByText to merge entities that share a display name. SetChecked
 * and GetChecked walk the same tree recursively and treat a leaf's Name as a '|'-joined list of
 * IDs. On close, the names of expanded category nodes are copied into a static collection shared
 * by all instances.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	public class YFabricateDuctExportTargetEntityDialog : Form
	{
		public YFabricateDuctExportTargetEntityDialog(FabricateDuctExportSettings.ExportModes mode)
		{
			// If any setup step throws, the finally block disposes the half-built form before the
			// exception leaves the constructor.
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				this.FormBorderStyle = FormBorderStyle.Sizable;
				Application.DpiHelper.SetupDefaultFont(this);
				this.InitTreeView(mode);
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

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The return inside try still runs the finally, so base.Dispose(true) runs once
				// and base.Dispose(false) is reached only when disposing is false.
				try
				{
					if (this.components != null)
					{
						this.components.Dispose();
					}
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}

		private void InitializeComponent()
		{
			this.components = new global::System.ComponentModel.Container();
			global::System.ComponentModel.ComponentResourceManager componentResourceManager = new global::System.ComponentModel.ComponentResourceManager(typeof(YFabricateDuctExportTargetEntityDialog));
			this.treeView = new global::ValleLia.Forms.Controls.ThreeStateCheckTreeView();
			this.checkallButton = new global::ValleLia.Forms.Controls.FlatButton();
			this.minusButton = new global::ValleLia.Forms.Controls.FlatButton();
			this.plusButton = new global::ValleLia.Forms.Controls.FlatButton();
			this.uncheckallButton = new global::ValleLia.Forms.Controls.FlatButton();
			this.cancelButton = new global::System.Windows.Forms.Button();
			this.okButton = new global::System.Windows.Forms.Button();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.treeView, "treeView");
			this.treeView.CheckAllButton = this.checkallButton;
			this.treeView.CollapseAllButton = this.minusButton;
			this.treeView.ExpandAllButton = this.plusButton;
			this.treeView.Name = "treeView";
			this.treeView.UncheckAllButton = this.uncheckallButton;
			componentResourceManager.ApplyResources(this.checkallButton, "checkallButton");
			this.checkallButton.FlatStyle = false;
			this.checkallButton.Name = "checkallButton";
			this.checkallButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.checkallButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			componentResourceManager.ApplyResources(this.minusButton, "minusButton");
			this.minusButton.ButtonImageKey = "FolderMinus";
			this.minusButton.FlatStyle = false;
			this.minusButton.Name = "minusButton";
			this.minusButton.ShowImage = true;
			this.minusButton.ShowText = false;
			this.minusButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.minusButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			componentResourceManager.ApplyResources(this.plusButton, "plusButton");
			this.plusButton.ButtonImageKey = "FolderPlus";
			this.plusButton.FlatStyle = false;
			this.plusButton.Name = "plusButton";
			this.plusButton.ShowImage = true;
			this.plusButton.ShowText = false;
			this.plusButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.plusButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			componentResourceManager.ApplyResources(this.uncheckallButton, "uncheckallButton");
			this.uncheckallButton.FlatStyle = false;
			this.uncheckallButton.Name = "uncheckallButton";
			this.uncheckallButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.uncheckallButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			componentResourceManager.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = global::System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.checkallButton);
			this.Controls.Add(this.uncheckallButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.treeView);
			this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "YFabricateDuctExportTargetEntityDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			base.ResumeLayout(false);
		}

		public void SetAllCheckOn()
		{
			this.SetChecked(this.treeView.Nodes, null);
		}

		/// <summary>
		/// Category nodes are recursed into first, and their box is then derived from their
		/// children. A leaf is ticked when names is null, or only when every '|'-separated ID in
		/// its Name is in names. For example, Name "A|B" with names {A} ends unchecked. Returns
		/// true if any node at this level ends checked or indeterminate.
		/// </summary>
		private bool SetChecked(TreeNodeCollection nodes, StringCollection names)
		{
			bool result = false;
			foreach (object obj in nodes)
			{
				TreeNode node = (TreeNode)obj;
				if (node.ImageKey == "EntityCategory")
				{
					this.SetChecked(node.Nodes, names);
					this.treeView.UpdateCheckBoxByChildNode(node);
				}
				else if (names == null)
				{
					this.treeView.SetCheckBox(node, true);
				}
				else
				{
					this.treeView.SetCheckBox(node, true);
					string[] array = node.Name.Split(new char[] { '|' });
					foreach (string item in array)
					{
						if (!names.Contains(item))
						{
							this.treeView.SetCheckBox(node, false);
							break;
						}
					}
				}
				if (this.treeView.IsCheckBoxCheckedOrIndeterminate(node))
				{
					result = true;
				}
			}
			return result;
		}

		public void SetChecked(StringCollection names)
		{
			this.SetChecked(this.treeView.Nodes, names);
		}

		/// <summary>
		/// A checked or indeterminate leaf adds all of its IDs, so a merged node "A|B" yields both
		/// A and B. Category nodes add nothing themselves.
		/// </summary>
		private void GetChecked(TreeNodeCollection nodes, StringCollection names)
		{
			foreach (object obj in nodes)
			{
				TreeNode node = (TreeNode)obj;
				if (node.ImageKey == "EntityCategory")
				{
					this.GetChecked(node.Nodes, names);
				}
				else if (this.treeView.IsCheckBoxCheckedOrIndeterminate(node))
				{
					string[] array = node.Name.Split(new char[] { '|' });
					names.AddRange(array);
				}
			}
		}

		public StringCollection GetChecked()
		{
			StringCollection stringCollection = new StringCollection();
			this.GetChecked(this.treeView.Nodes, stringCollection);
			return stringCollection;
		}

		/// <summary>
		/// Only entity IDs in the mode's list and not marked NotUse become nodes. Any mode other
		/// than the three handled leaves the list empty, so the tree gets no nodes.
		/// </summary>
		private void InitTreeView(FabricateDuctExportSettings.ExportModes mode)
		{
			this.treeView.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[]
			{
				"EntityCategory",
				"EntityType"
			});

			List<string> list = new List<string>();
			if (mode == FabricateDuctExportSettings.ExportModes.FPC)
			{
				list = Application.EntityInfos.GetFabricateDuctFPCExportTypes();
			}
			else if (mode == FabricateDuctExportSettings.ExportModes.Chart)
			{
				list = Application.EntityInfos.GetFabricateDuctChartTypes();
			}
			else if (mode == FabricateDuctExportSettings.ExportModes.FlangeList)
			{
				list = Application.EntityInfos.GetFabricateDuctFlangeListTypes();
			}

			using (System.Collections.Generic.Dictionary<string, EntityInfo>.ValueCollection.Enumerator enumerator = Application.EntityInfos.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					EntityInfo entityInfo = enumerator.Current;
					if (list.Contains(entityInfo.ID) && !entityInfo.NotUse)
					{
						TreeNodeCollection categoryNodes = this.GetCategoryNodes(entityInfo.DisplayCategory);
						if (categoryNodes != null)
						{
							// Entities with the same Name in the same category share one node, and
							// each extra ID is appended to its Name after '|'.
							TreeNode treeNodeByText = this.GetTreeNodeByText(categoryNodes, entityInfo.Name);
							if (treeNodeByText == null)
							{
								TreeNode treeNode = new TreeNode();
								treeNode.Name = entityInfo.ID;
								treeNode.Text = entityInfo.Name;
								treeNode.ImageKey = "EntityType";
								treeNode.SelectedImageKey = treeNode.ImageKey;
								categoryNodes.Add(treeNode);
								this.treeView.SetCheckBox(treeNode, false);
							}
							else
							{
								treeNodeByText.Name = treeNodeByText.Name + "|" + entityInfo.ID;
							}
							// The canvas entity also brings a fixed extra node with its own ID.
							// The text lookup stops it from being added twice in one category.
							if (entityInfo.ID == "Facility.Canvas.Canvas" && this.GetTreeNodeByText(categoryNodes, "角丸キャンバス") == null)
							{
								TreeNode treeNode2 = new TreeNode();
								treeNode2.Name = "Facility.Canvas.CubeCylinderCanvas";
								treeNode2.Text = "角丸キャンバス";
								treeNode2.ImageKey = "EntityType";
								treeNode2.SelectedImageKey = treeNode2.ImageKey;
								categoryNodes.Add(treeNode2);
								this.treeView.SetCheckBox(treeNode2, false);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks or builds the category path split on '.', e.g. "A.B" gives node A and child B with
		/// Name "A.B". Once one level is missing, isMissing stays true, so every deeper level is created
		/// without searching. Returns the child collection of the last level.
		/// </summary>
		private TreeNodeCollection GetCategoryNodes(string category)
		{
			TreeNodeCollection treeNodeCollection = this.treeView.Nodes;
			string[] array = category.Split(new char[] { '.' });
			bool isMissing = false;
			string text = string.Empty;
			for (int i = 0; i < array.Length; i++)
			{
				text += array[i];
				if (!isMissing)
				{
					// isMissing is set before the search, so it stays true unless a category node
					// with matching text is found at this level.
					isMissing = true;
					foreach (object obj in treeNodeCollection)
					{
						TreeNode treeNode = (TreeNode)obj;
						if (treeNode.ImageKey == "EntityCategory" && treeNode.Text == array[i])
						{
							treeNodeCollection = treeNode.Nodes;
							isMissing = false;
							break;
						}
					}
				}
				if (isMissing)
				{
					TreeNode treeNode2 = new TreeNode();
					treeNode2.Text = array[i];
					treeNode2.Name = text;
					treeNode2.ImageKey = "EntityCategory";
					treeNode2.SelectedImageKey = treeNode2.ImageKey;
					treeNodeCollection.Add(treeNode2);
					this.treeView.SetCheckBox(treeNode2, false);
					treeNodeCollection = treeNode2.Nodes;
					treeNode2.Expand();
				}
				text += ".";
			}
			return treeNodeCollection;
		}

		/// <summary>
		/// Collects the Name of every expanded category node, and it descends even below collapsed
		/// ones, so an expanded child under a collapsed parent is still listed.
		/// </summary>
		private void GetExpand(TreeNodeCollection nodes, StringCollection names)
		{
			foreach (object obj in nodes)
			{
				TreeNode node = (TreeNode)obj;
				if (node.ImageKey == "EntityCategory")
				{
					if (node.IsExpanded)
					{
						names.Add(node.Name);
					}
					this.GetExpand(node.Nodes, names);
				}
			}
		}

		/// <summary>
		/// Returns the first node in this collection whose Text matches exactly, without searching
		/// children. Returns null for a null or empty collection or when nothing matches.
		/// </summary>
		private TreeNode GetTreeNodeByText(TreeNodeCollection nodes, string text)
		{
			if (nodes == null || nodes.Count == 0)
			{
				return null;
			}
			foreach (object obj in nodes)
			{
				TreeNode treeNode = (TreeNode)obj;
				if (treeNode.Text == text)
				{
					return treeNode;
				}
			}
			return null;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// The static collection is created on first close and cleared on later ones, so it
			// holds only the state of the most recently closed dialog.
			if (YFabricateDuctExportTargetEntityDialog.expanded == null)
			{
				YFabricateDuctExportTargetEntityDialog.expanded = new StringCollection();
			}
			else
			{
				YFabricateDuctExportTargetEntityDialog.expanded.Clear();
			}
			this.GetExpand(this.treeView.Nodes, YFabricateDuctExportTargetEntityDialog.expanded);
			base.OnFormClosed(e);
		}

		private ThreeStateCheckTreeView treeView;

		private Button cancelButton;

		private Button okButton;

		private FlatButton checkallButton;

		private FlatButton uncheckallButton;

		private FlatButton minusButton;

		private FlatButton plusButton;

		private global::System.ComponentModel.IContainer components;

		private static StringCollection expanded;
	}
}
