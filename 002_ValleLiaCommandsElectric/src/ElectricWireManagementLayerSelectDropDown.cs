/*
 * A borderless drop-down window, kept out of the taskbar, that shows a three-state checkbox tree
 * for picking layers. Each top-level node stands for an external source and is keyed by its ID.
 * Each child node stands for a layer, is keyed by the layer ID, and is tagged with a holder that
 * rebuilds that layer's EntityKey. Callers fill the tree with AddLayers once per source, push an
 * earlier selection in with SetSelectedLayerKeys, and read the checked layers back with
 * GetSelectedLayerKeys. The window size is loaded from Parameters under sizeKey when the form is
 * built and saved there when it closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Entities.General;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// Layer seclect treeview window
	/// </summary>
	public class ElectricWireManagementLayerSelectDropDown : Form
	{
		private ThreeStateCheckTreeViewEx treeView;
		private FlatButton checkAllButton;
		private FlatButton minusButton;
		private FlatButton uncheckAllButton;
		private FlatButton plusButton;
		private System.ComponentModel.IContainer components;
		public string sizeKey;


		public ElectricWireManagementLayerSelectDropDown(string sizeKey)
		{
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			// This replaces the None border set in InitializeComponent, so the drop-down can be
			// resized.
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			// A fresh list that starts empty; AddLayers adds one colour icon for each distinct pen
			// colour it meets.
			treeView.ImageList = new ImageList();
			this.sizeKey = sizeKey;
			if (sizeKey != null)
			{
				Parameters.GetWindowSize(sizeKey, this);
			}
		}

		/// <summary>
		/// All instances made through this constructor share one fixed size key, so they restore
		/// and save the same window size.
		/// </summary>
		public ElectricWireManagementLayerSelectDropDown() : this("ElectricWireManagementLayerSelectDropDown.")
		{
		}

		#region Vari
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricWireManagementLayerSelectDropDown));
			this.treeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeViewEx();
			this.checkAllButton = new ValleLia.Forms.Controls.FlatButton();
			this.minusButton = new ValleLia.Forms.Controls.FlatButton();
			this.plusButton = new ValleLia.Forms.Controls.FlatButton();
			this.uncheckAllButton = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.CheckAllButton = this.checkAllButton;
			this.treeView.CheckLink = true;
			this.treeView.CollapseAllButton = this.minusButton;
			this.treeView.EnabledMultiSelect = false;
			this.treeView.ExpandAllButton = this.plusButton;
			this.treeView.FullRowSelect = true;
			this.treeView.KeepSelectAfterCollapseAll = false;
			this.treeView.Name = "treeView";
			this.treeView.RowsDownButton = null;
			this.treeView.RowsUpButton = null;
			this.treeView.UncheckAllButton = this.uncheckAllButton;
			this.treeView.KeyDown += new KeyEventHandler(TreeView_KeyDown);

			// 
			// checkAllButton
			// 
			resources.ApplyResources(this.checkAllButton, "checkAllButton");
			this.checkAllButton.FlatStyle = false;
			this.checkAllButton.Name = "checkAllButton";
			this.checkAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.checkAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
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
			// uncheckAllButton
			// 
			resources.ApplyResources(this.uncheckAllButton, "uncheckAllButton");
			this.uncheckAllButton.FlatStyle = false;
			this.uncheckAllButton.Name = "uncheckAllButton";
			this.uncheckAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.uncheckAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// ElectricWireManagementLayerSelectDropDown
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.checkAllButton);
			this.Controls.Add(this.uncheckAllButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.treeView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ElectricWireManagementLayerSelectDropDown";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		#region Node VAlueHolder
		private class NodeValueHolder
		{
			public uint ExternalID;
			public Layer Layer;

			public EntityKey LayerKey {
				get {
					// The key is built again on every read from ExternalID and Layer.ID, so Layer
					// must be set before this is used.
					EntityKey ret = new EntityKey(ExternalID, Layer.ID);
					return ret;
				}
			}
		}
		#endregion

		#region Public

		/// <summary>
		/// Node keys are the IDs as strings, and FindNode searches by those keys. Calling this
		/// twice with the same externalID adds a second parent node with the same key, and FindNode
		/// then only finds the first one.
		/// </summary>
		public void AddLayers(uint externalID, string externalName, List<Layer> layers)
		{
			// 親ノードの追加
			TreeNode externalNode = this.treeView.Nodes.Add(externalID.ToString(), externalName);

			// 子ノードの追加
			for (int i = 0; i < layers.Count; i++)
			{
				Layer layer = layers[i];

				// Layers with the same pen colour share one image key, so for example three layers
				// in colour 5 add the "Color.5" icon only once.
				string imageKey = "Color." + layer.PenColor;
				NodeValueHolder nodeValueHolder = new NodeValueHolder()
				{
					ExternalID = externalID,
					Layer = layer
				};

				TreeNode layerNode = externalNode.Nodes.Add(layer.ID.ToString(), layer.Name);
				layerNode.ImageKey = imageKey;
				layerNode.Tag = nodeValueHolder;
				if (!this.treeView.ImageList.Images.ContainsKey(imageKey))
				{
					this.treeView.ImageList.Images.Add(imageKey, SmallImages.get_ColorIcon(ValleLia.Application.Colors[(int)layer.PenColor].Color));
				}
			}
			// 親ノードのExpand
			if (externalID == 0)
			{
				externalNode.Expand();
			}
			else
			{
				externalNode.Collapse();
			}
		}

		public EntityKeys GetSelectedLayerKeys()
		{
			EntityKeys ret = new EntityKeys();

			for (int i = 0; i < this.treeView.Nodes.Count; i++)
			{
				TreeNode externalNode = (TreeNode)this.treeView.Nodes[i];
				for (int j = 0; j < externalNode.Nodes.Count; j++)
				{
					TreeNode layerNode = (TreeNode)externalNode.Nodes[j];
					// Any box state other than unchecked counts, so a node that is checked or
					// partly checked is included.
					if (!this.treeView.IsCheckBoxUnchecked(layerNode))
					{
						NodeValueHolder valueHolder = layerNode.Tag as NodeValueHolder;
						if (valueHolder != null)
						{
							EntityKey layerKey = valueHolder.LayerKey;
							ret.Add(layerKey);
						}
					}
				}
			}

			return ret;
		}

		public void SetSelectedLayerKeys(EntityKeys layerKeys)
		{
			// Everything is cleared first, so layers missing from layerKeys end up unchecked.
			// Invalid keys and keys with no matching node are skipped without notice.
			this.treeView.SetCheckBoxOfAll(false);
			for (int i = 0; i < layerKeys.Count; i++)
			{
				EntityKey preseypath = layerKeys[i];
				if (!preseypath.IsInvalid)
				{
					TreeNode node = this.FindNode(preseypath.ExternalID, preseypath.EntityID);
					if (node != null)
					{
						this.treeView.SetCheckBox(node, true);
						// Updates the parent's three-state box so it shows whether all, some or
						// none of its layers are checked.
						this.treeView.UpdateCheckBoxOfParentNode(node);
					}
				}
			}
		}
		#endregion

		#region Private

		private TreeNode FindNode(uint externalID, uint entityID)
		{
			// externalID を検索
			TreeNode externalNode = this.FindNode(externalID);
			if (externalNode == null) return null;

			// layerID のノード
			TreeNode[] nodes = externalNode.Nodes.Find(entityID.ToString(), false);
			// The search passes false, so only direct children are searched; if keys repeat, the
			// first match wins.
			if (nodes.Length >= 1) return nodes[0];
			return null;
		}

		private TreeNode FindNode(uint externalID)
		{
			TreeNode[] nodes = this.treeView.Nodes.Find(externalID.ToString(), false);
			if (nodes.Length >= 1) return nodes[0];
			return null;
		}
		#endregion

		#region event
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			FormManager.AddDropDown(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			FormManager.Remove(this);
			if (this.sizeKey != null)
			{
				string key = this.sizeKey;
				Parameters.SetWindowSize(key, this);
			}
		}

		private void TreeView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Space) return;
			TreeNode selectedNode = this.treeView.SelectedNode;
			if (selectedNode == null) return;

			// Toggles the box: a checked box becomes 0 and is cleared, while an unchecked or
			// partly checked box becomes 1 and is set.
			byte checkBoxChecked = (byte)(this.treeView.IsCheckBoxChecked(selectedNode) ? 0 : 1);
			this.treeView.SetCheckBox(selectedNode, checkBoxChecked != 0);
		}
		#endregion
	}


}
