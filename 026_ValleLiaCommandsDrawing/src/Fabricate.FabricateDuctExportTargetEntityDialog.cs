/*
 * Shows a dialog where the user ticks which entity types take part in a fabricated-duct export.
 * The constructor builds a tree from the entity infos whose IDs the chosen export mode lists.
 * Category nodes come from each info's dot-separated display category, and leaf nodes carry one or
 * more entity IDs joined by '|' in their Name. Callers seed the ticks with SetChecked or
 * SetAllCheckOn and read them back as a flat ID collection with GetChecked. On close, the names of
 * expanded category nodes are stored in a static collection shared by all instances.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
namespace ValleLia.Commands.Drawing
{
	public class FabricateDuctExportTargetEntityDialog : Form
	{
		private ValleLia.Forms.Controls.ThreeStateCheckTreeView treeView;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.FlatButton checkallButton;
		private ValleLia.Forms.Controls.FlatButton uncheckallButton;
		private ValleLia.Forms.Controls.FlatButton minusButton;
		private ValleLia.Forms.Controls.FlatButton plusButton;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Shared by every instance, and refilled on each close with the Name paths of the category
		/// nodes that were expanded.
		/// </summary>
		static ValleLia.Tools.StringCollection expanded;
		
		public FabricateDuctExportTargetEntityDialog(ValleLia.Tools.FabricateDuctExportSettings.ExportModes mode)
		{
			// If any setup step throws, the finally block disposes the partly built form before
			// the exception leaves the constructor.
			bool IsOK = false;
			try{
				//
				// The InitializeComponent() call is required for Windows Forms designer support.
				//
				InitializeComponent();
				// Overrides the borderless style that InitializeComponent sets, so the dialog can
				// be resized.
				this.FormBorderStyle = FormBorderStyle.Sizable;
				//
				// フォントをシステムフォントの設定に準拠させます
				//
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				InitTreeView(mode);
				IsOK = true;
			}finally{
				if (!IsOK) {
					base.Dispose(true);
				}
			}
		}

		private void ko()
		{
			if (components!=null)
			{
				components.Dispose();
			}
		}
private void InitializeComponent()
{
this.components = new System.ComponentModel.Container();
System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FabricateDuctExportTargetEntityDialog));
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
// FabricateDuctExportTargetEntityDialog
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
this.Name = "FabricateDuctExportTargetEntityDialog";
this.ShowIcon = false;
this.ShowInTaskbar = false;
this.ResumeLayout(false);
}
		public void SetAllCheckOn()
		{
			// A null names collection makes every leaf checked, and category nodes then take their
			// state from their children.
			SetChecked(this.treeView.Nodes, null);
		}
		//
		// 選択状況の設定
		//
		private bool SetChecked(System.Windows.Forms.TreeNodeCollection nodes, ValleLia.Tools.StringCollection names)
		{
			// Returns true when at least one node at this level ends up checked or indeterminate.
			// Category nodes recurse first and then update from their children.
			bool ret = false;
			foreach (System.Windows.Forms.TreeNode child in nodes)
			{
				if (child.ImageKey == "EntityCategory")
				{
					this.SetChecked(child.Nodes, names);
					treeView.UpdateCheckBoxByChildNode(child);//子供ツリー選択状況によって親ツリーの選択状況を更新する。
				}
				else
				{
					if (names == null)
					{
						treeView.SetCheckBox(child, true);
					}
					else
					{
						// A merged leaf stays checked only if every ID in its Name is in names.
						// For example, Name "A|B" with names {A} ends unchecked.
						treeView.SetCheckBox(child, true);
						foreach (string s in child.Name.Split('|'))
						{
							if(!names.Contains(s))
							{
								treeView.SetCheckBox(child, false);
								break;
							}
						}
					}
				}
				ret = (ret|treeView.IsCheckBoxCheckedOrIndeterminate(child));
			}
			return ret;
		}

		public void SetChecked(ValleLia.Tools.StringCollection names)
		{
			this.SetChecked(this.treeView.Nodes, names);
		}

		private void GetChecked(System.Windows.Forms.TreeNodeCollection nodes, ValleLia.Tools.StringCollection names)
		{
			// Adds every ID of each checked or indeterminate leaf, splitting merged names, so one
			// leaf can add several IDs. The caller owns names, and this method never clears it.
			foreach (System.Windows.Forms.TreeNode child in nodes)
			{
				if(child.ImageKey=="EntityCategory")
				{
					this.GetChecked(child.Nodes, names);
				}
				else
				{
					if(treeView.IsCheckBoxCheckedOrIndeterminate(child))
					{
						names.AddRange((child.Name.Split('|')));
					}
				}
			}
		}

		public ValleLia.Tools.StringCollection GetChecked()
		{
			ValleLia.Tools.StringCollection names = new ValleLia.Tools.StringCollection();
			this.GetChecked(this.treeView.Nodes, names);
			return names;
		}
		//
		// ツリー構造の構築
		//
		private void InitTreeView(ValleLia.Tools.FabricateDuctExportSettings.ExportModes mode)
		{
			this.treeView.ImageList = SmallImages.CreateImageList(16, 16, new string[]{"EntityCategory", "EntityType"});
			var IDList = new System.Collections.Generic.List<string>();
			// Any mode other than these three keeps the empty list, so no entity is added and the
			// tree stays empty.
			if(mode==FabricateDuctExportSettings.ExportModes.FPC){
				IDList = Application.EntityInfos.GetFabricateDuctFPCExportTypes();
			}else if(mode==FabricateDuctExportSettings.ExportModes.Chart){
				IDList = Application.EntityInfos.GetFabricateDuctChartTypes();
			}else if(mode==FabricateDuctExportSettings.ExportModes.FlangeList){
				IDList = Application.EntityInfos.GetFabricateDuctFlangeListTypes();
			}
			foreach (ValleLia.Tools.EntityInfo info in Application.EntityInfos.Values)
			{
				if(IDList.Contains(info.ID) && !info.NotUse){
					System.Windows.Forms.TreeNodeCollection nodes = this.GetCategoryNodes(info.DisplayCategory);
					if (nodes != null)
					{
						// Entities that share a display name within one category are merged into
						// one leaf, with their IDs appended to its Name.
						System.Windows.Forms.TreeNode nd = this.GetTreeNodeByText(nodes, info.Name);
						if (nd == null)
						{
							nd = new System.Windows.Forms.TreeNode();
							nd.Name = info.ID;
							nd.Text = info.Name;
							nd.ImageKey = "EntityType";
							nd.SelectedImageKey = nd.ImageKey;
							nodes.Add(nd);
							treeView.SetCheckBox(nd, false);
						}
						else
						{
							nd.Name = nd.Name + "|" + info.ID;
						}
						// When the canvas entity is added, one extra leaf with its own fixed ID
						// and text is added to the same category, but only if no node there
						// already has that text.
						if(info.ID=="Facility.Canvas.Canvas" && this.GetTreeNodeByText(nodes, "方圆帆布变径头")==null)
                        {
							var nd2 = new System.Windows.Forms.TreeNode();
							nd2.Name = "Facility.Canvas.CubeCylinderCanvas";
							nd2.Text = "方圆帆布变径头";
							nd2.ImageKey = "EntityType";
							nd2.SelectedImageKey = nd2.ImageKey;
							nodes.Add(nd2);
							treeView.SetCheckBox(nd2, false);
						}
					}
				}
			}
		}
		//
		// カテゴリに属するツリーノードコレクションを取得します。
		//
		private System.Windows.Forms.TreeNodeCollection GetCategoryNodes(string category)
		{
			// Walks the dot-separated category from the root, matching category nodes by text.
			// Once a segment is not found, that segment and every later one are created new. For
			// example, "Duct.Elbow" with only "Duct" present reuses Duct and creates a node named
			// "Duct.Elbow" under it.
			System.Windows.Forms.TreeNodeCollection nodes = this.treeView.Nodes;
			bool notFound = false;
			string path = string.Empty;
			foreach (string s in category.Split('.'))
			{
				path = path + s;
				if (!notFound)
				{
					notFound = true;
					foreach (System.Windows.Forms.TreeNode child in nodes)
					{
						if ((child.ImageKey == "EntityCategory") && (child.Text == s))
						{
							nodes = child.Nodes;
							notFound = false;
							break;
						}
					}
				}
				if (notFound)
				{
					System.Windows.Forms.TreeNode nd = new System.Windows.Forms.TreeNode();
					nd.Text = s;
					nd.Name = path;
					nd.ImageKey = "EntityCategory";
					nd.SelectedImageKey = nd.ImageKey;
					nodes.Add(nd);
					treeView.SetCheckBox(nd, false);
					nodes = nd.Nodes;
					nd.Expand();
				}
				path = path + ".";
			}
			return nodes;
		}
		//
		// 展開状態を取得する
		//
		private void GetExpand(System.Windows.Forms.TreeNodeCollection nodes, ValleLia.Tools.StringCollection names)
		{
			// Collects the Name paths of expanded category nodes at any depth, and skips leaves.
			foreach (System.Windows.Forms.TreeNode child in nodes)
			{
				if (child.ImageKey=="EntityCategory")
				{
					if (child.IsExpanded)
					{
						names.Add(child.Name);
					}
					this.GetExpand(child.Nodes, names);
				}
			}
		}
		//
		// 指定したテキストのツリーノードを取得します。
		//
		private System.Windows.Forms.TreeNode GetTreeNodeByText(System.Windows.Forms.TreeNodeCollection nodes, string text)
		{
			// Searches only this one level and returns the first node whose Text matches, or null
			// for a null or empty collection.
			if ((nodes != null) && (nodes.Count != 0))
			{
				foreach (System.Windows.Forms.TreeNode child in nodes)
				{
					if (child.Text == text)
					{
						return child;
					}
				}
				return null;
			}
			return null;
		}
		//
		// OnFormClosed のオーバーライド
		//
		
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Reuses the static collection when it exists, clearing it first so that it holds only
			// this dialog's expansion state.
			if (StringCollection.ReferenceEquals(expanded, null))
			{
				expanded = new ValleLia.Tools.StringCollection();
			}
			else
			{
				expanded.Clear();
			}
			this.GetExpand(this.treeView.Nodes, expanded);

			base.OnFormClosed(e);
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// When disposing, releases the designer's component container before the base form.
			// The finally block makes sure base disposal still runs if that step throws.
			if (disposing)
			{
				try{
					ko();
				}finally{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
