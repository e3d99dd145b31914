/*
 * Builds a checkable tree of entity types grouped under dotted display-category paths, from which
 * the user picks the types to export in one of three modes. The constructor fills the tree through
 * InitTreeView, which calls GetCategoryNodes to find or create each category level. Entities with
 * the same display name in one category share a single leaf whose Name holds their IDs joined by
 * '|'. SetChecked, SetAllCheckOn and GetChecked translate between the tree's check state and a
 * flat StringCollection of IDs by splitting those names. When the dialog closes, the names of the
 * expanded categories are copied into a static collection shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
	public class RectDuctExportTargetEntityDialog : System.Windows.Forms.Form
	{
		private ThreeStateCheckTreeView treeView;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private FlatButton checkallButton;
		private FlatButton uncheckallButton;
		private FlatButton minusButton;
		private FlatButton plusButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Static, so it outlives each dialog; OnFormClosed refills it with the Name of every
		/// expanded category node.
		/// </summary>
		private static StringCollection expanded;

		/// <summary>
		/// The mode selects which list of entity IDs fills the tree; a mode that matches none of
		/// the three branches leaves the list empty, so no nodes are added.
		/// </summary>
		public RectDuctExportTargetEntityDialog(FabricateDuctExportSettings.ExportModes mode)
		{
			// If any setup step throws, the form is disposed before the exception is rethrown, so
			// the half-built window does not hold its handle and components.
			try
			{
				InitializeComponent();

				// Replaces the None border set in InitializeComponent so the dialog can be
				// resized.
				FormBorderStyle = FormBorderStyle.Sizable;
				DpiHelper.SetupDefaultFont(this);

				InitTreeView(mode);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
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
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RectDuctExportTargetEntityDialog));
			this.treeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
			this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
			this.minusButton = new ValleLia.Forms.Controls.FlatButton();
			this.plusButton = new ValleLia.Forms.Controls.FlatButton();
			this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.CheckAllButton = this.checkallButton;
			this.treeView.CollapseAllButton = this.minusButton;
			this.treeView.ExpandAllButton = this.plusButton;
			this.treeView.Name = "treeView";
			this.treeView.UncheckAllButton = this.uncheckallButton;
			// 
			// checkallButton
			// 
			resources.ApplyResources(this.checkallButton, "checkallButton");
			this.checkallButton.FlatStyle = false;
			this.checkallButton.Name = "checkallButton";
			this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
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
			// 
			// uncheckallButton
			// 
			resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
			this.uncheckallButton.FlatStyle = false;
			this.uncheckallButton.Name = "uncheckallButton";
			this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.checkallButton);
			this.Controls.Add(this.uncheckallButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.treeView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RectDuctExportTargetEntityDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		#region public

		/// <summary>
		/// 値を設定する。
		/// </summary>
		public  void SetAllCheckOn()
		{
			// A null names collection makes every leaf checked; category states then follow from
			// their children.
			SetChecked(treeView.Nodes, null);
		}

		/// <summary>
		/// Recurses through categories, setting each category's state from its children after they
		/// are done. A leaf is checked only when every ID in its '|'-joined Name is in names; for
		/// example, "A|B" with names {A} stays unchecked. Returns true when any node at this level
		/// ends up checked or indeterminate; the public callers ignore it.
		/// </summary>
		private bool SetChecked(TreeNodeCollection nodes, StringCollection names)
		{
			bool isChecked = false;
			foreach (TreeNode node in nodes)
			{
				if (node.ImageKey == "EntityCategory")
				{
					SetChecked(node.Nodes, names);
					treeView.UpdateCheckBoxByChildNode(node);
				}
				else
				{
					if(names == null)
					{
						treeView.SetCheckBox(node, true);
					}
					else
					{
						// Starts checked and is cleared at the first ID that is missing from
						// names.
						treeView.SetCheckBox(node, true);
						string[] ids = node.Name.Split('|');
						for(int i=0;i<ids.Length;++i)
						{
							if(!names.Contains(ids[i]))
							{
								treeView.SetCheckBox(node, false);
								break;
							}
						}
					}
				}
				if (treeView.IsCheckBoxCheckedOrIndeterminate(node))
				{
					isChecked = true;
				}
			}
			return isChecked;
		}

        public void SetChecked(StringCollection names)
        {
            SetChecked(treeView.Nodes, names);
        }

        /// <summary>
        /// Leaves that are checked or indeterminate add all of their split IDs; category nodes are
        /// only recursed into and never add their own Name.
        /// </summary>
        private void GetChecked(TreeNodeCollection nodes, StringCollection names)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.ImageKey == "EntityCategory")
				{
					GetChecked(node.Nodes, names);
				}
				else
				{
					if (treeView.IsCheckBoxCheckedOrIndeterminate(node))
					{
						string[] ids = node.Name.Split('|');
						names.AddRange(ids);
					}
				}
			}
		}

		/// <summary>
		/// Returns a new collection on each call, which is empty when nothing is checked.
		/// </summary>
		public StringCollection GetChecked()
		{
			StringCollection names = new StringCollection();
			GetChecked(treeView.Nodes, names);
			return names;
		}

        /// <summary>
        /// 機器タイプを設定する
        /// </summary>
        private void InitTreeView(FabricateDuctExportSettings.ExportModes mode)
		{
			TreeNode node;

            // The same two image keys later tell category nodes apart from leaves in every tree
            // walk.
            treeView.ImageList = SmallImages.CreateImageList(16, 16, "EntityCategory", "EntityType");

            List<string> types = new List<string>();
            if (mode == FabricateDuctExportSettings.ExportModes.FPC)
            {
                types = Application.EntityInfos.GetFabricateDuctFPCExportTypes();
            }
            else if (mode == FabricateDuctExportSettings.ExportModes.Chart)
            {
                types = Application.EntityInfos.GetFabricateDuctChartTypes();
            }
            else if (mode == FabricateDuctExportSettings.ExportModes.FlangeList)
            {
                types = Application.EntityInfos.GetFabricateDuctFlangeListTypes();
            }

            foreach (EntityInfo entityInfo in Application.EntityInfos.Values)
            {
                // 対象以外の機器はスキップ
                if (!types.Contains(entityInfo.ID))
                {
                    continue;
                }
                // 使用しない機器はスキップ
                if (entityInfo.NotUse)
                {
                    continue;
                }

                TreeNodeCollection nodes = GetCategoryNodes(entityInfo.DisplayCategory);
				if (nodes == null)
				{
					continue;
				}

                // The first entity with a given name creates the leaf and later ones append "|ID".
                // For example, IDs "X.A" then "X.B" give the Name "X.A|X.B", which the check
                // methods split again.
                TreeNode n = GetTreeNodeByText(nodes, entityInfo.Name);
                if (n == null)
                {
                    node = new TreeNode();
                    node.Name = entityInfo.ID;
                    node.Text = entityInfo.Name;
                    node.ImageKey = "EntityType";
                    node.SelectedImageKey = node.ImageKey;
                    nodes.Add(node);

                    treeView.SetCheckBox(node, false);
                }
                else
                {
                    n.Name += "|" + entityInfo.ID;
                }

                // キャンバスは角丸キャンバスを追加
                if (entityInfo.ID == "Facility.Canvas.Canvas" && GetTreeNodeByText(nodes, "角丸キャンバス") == null)
                {
                    node = new TreeNode();
                    node.Name = "Facility.Canvas.CubeCylinderCanvas";
                    node.Text = "角丸キャンバス";
                    node.ImageKey = "EntityType";
                    node.SelectedImageKey = node.ImageKey;
                    nodes.Add(node);

                    treeView.SetCheckBox(node, false);
                }
            }
		}

		/// <summary>
		/// Walks a dotted path such as "A.B.C", matching each segment against existing category
		/// nodes by Text. Once a segment is not found, isBuild stays true, so that segment and
		/// every later one are created without searching. New nodes get the cumulative Name "A",
		/// "A.B" or "A.B.C" and are expanded. The method returns the child collection of the
		/// deepest level.
		/// </summary>
		private TreeNodeCollection GetCategoryNodes(string category)
		{
			TreeNodeCollection nodes = treeView.Nodes;
			string[] ss = category.Split('.');
			bool isBuild = false;
			string name = string.Empty;
			for(int i=0;i<ss.Length;++i)
			{
				name += ss[i];
				if(!isBuild)
				{
					isBuild = true;
					foreach (TreeNode n in nodes)
					{
						if (n.ImageKey == "EntityCategory")
						{
							if (n.Text == ss[i])
							{
								nodes = n.Nodes;
								isBuild = false;
								break;
							}
						}
					}
					if (!isBuild)
					{
						// The dot is appended after each segment so that the next segment extends
						// the cumulative name.
						name += ".";
						continue;
					}
				}

				TreeNode node = new TreeNode();
				node.Text = ss[i];
				node.Name = name;
				node.ImageKey = "EntityCategory";
				node.SelectedImageKey = node.ImageKey;
				nodes.Add(node);

				treeView.SetCheckBox(node, false);

				nodes = node.Nodes;
				node.Expand();

				name += ".";
			}
			return nodes;
		}

		/// <summary>
		/// Collects the Name of every expanded category at any depth; the children of a collapsed
		/// category are still visited.
		/// </summary>
		private void GetExpand(TreeNodeCollection nodes, StringCollection names)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.ImageKey == "EntityCategory")
				{
					if (node.IsExpanded)
					{
						names.Add(node.Name);
					}
					GetExpand(node.Nodes, names);
				}
			}
		}

		/// <summary>
		/// Returns the first node whose Text matches exactly, or null for a null or empty
		/// collection.
		/// </summary>
		private TreeNode GetTreeNodeByText(TreeNodeCollection nodes, string text)
		{
			if(nodes == null || nodes.Count == 0)
			{
				return null;
			}
			foreach(TreeNode node in nodes)
			{
				if(node.Text == text)
				{
					return node;
				}
			}
			return null;
		}

		#endregion

		#region FormEvent 

		/// <summary>
		/// フォームが閉じられたときに呼び出される
		/// </summary>
		/// <param name="e"></param>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// The one static collection is reused and cleared, so only the expansion state of the
			// dialog that closed last is kept.
			if (expanded == null)
			{
				expanded = new StringCollection();
			}
			else
			{
				expanded.Clear();
			}
			GetExpand(treeView.Nodes, expanded);

			base.OnFormClosed(e);
		}
		#endregion

	}
}
