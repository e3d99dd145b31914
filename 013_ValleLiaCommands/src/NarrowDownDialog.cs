/*
 * Lets the user narrow a set of drawing entities by picking checked items on nine tabs: layers,
 * entity types, viewport names, shared viewport names, custom property values, floors, rooms,
 * zones and entity-tree paths. A caller fills each tab with its Set…Items method before showing
 * the form, then reads the selection back with the matching Get… method once the form closes.
 * SetDrawingMode must come before SetViewportNameItems, because the viewport nodes are built from
 * the stored mode. The custom and zone tabs show one slice of their data at a time, so their
 * handlers save the checked state into shared fields (customInfos with currentCustomIndex, and
 * zoneCheckListDic with beforeZoneComboBoxText) whenever the slice changes. Layer, type and
 * viewport tabs split their data by external id, where 0 is the current drawing and other ids each
 * get a file node under one shared group node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;

using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands
{
    /// <summary>
    /// Modal narrowing form: okButton and cancelButton carry DialogResult OK and Cancel, and
    /// CancelButton maps the Escape key to cancelButton.
    /// </summary>
    public class NarrowDownDialog : System.Windows.Forms.Form
	{
        /// <summary>
        /// The designer code sets FormBorderStyle to None, so the constructor must run after
        /// InitializeComponent to make the form resizable again and fix its minimum size.
        /// </summary>
        public NarrowDownDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			//フォーム
			FormBorderStyle = FormBorderStyle.Sizable;
			// Size here is the designer size that InitializeComponent applied from resources, so
			// the user can enlarge the dialog but not shrink it below its laid-out size.
			MinimumSize = Size;

			Application.DpiHelper.SetupDefaultFont(this);

			//zone
            zoneCheckListDic = new Dictionary<string, List<string>>();
		}

        #region コンポーネントの後始末

        #region Designer Closing
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// When disposing is true, the component container is released first; base.Dispose runs
			// in the finally block so the form itself is still disposed if the container throws.
			if (disposing)
			{
            	try{
            		#region components
				if(components != null)
				{
					components.Dispose();
				}
            		#endregion

            	}finally{
					base.Dispose(disposing);
            	}
			}
			else
			{
				base.Dispose(disposing);
			}

		}
		#endregion
		#endregion
        private Button okButton;
        private Button cancelButton;

        private TabControl tabControl;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TabPage tabPage4;
        private TabPage tabPage5;
        private TabPage tabPage6;
        private TabPage tabPage7;
        private TabPage tabPage8;
        private TabPage tabPage9;

        /// <summary>
        /// Each tree is bound in InitializeComponent to its own check-all and uncheck-all buttons.
        /// The layer, type, viewport, shared viewport and entity-tree trees also get expand and
        /// collapse buttons; the custom, floor, room and zone trees are flat lists with root lines
        /// hidden.
        /// </summary>
        private ThreeStateCheckTreeView layerTreeView;
        private ThreeStateCheckTreeView typeTreeView;
        private ThreeStateCheckTreeView viewportNameTreeView;
        private ThreeStateCheckTreeView sharedViewportNameTreeView;
        private ThreeStateCheckTreeView customTreeView;
        private ThreeStateCheckTreeView floorTreeView;
        private ThreeStateCheckTreeView roomTreeView;
        private ThreeStateCheckTreeView zoneTreeView;
        private ThreeStateCheckTreeView entityTreeTreeView;

        private FlatButton checkallButtonLayer;
        private FlatButton uncheckallButtonLayer;
        private FlatButton minusButtonLayer;
        private FlatButton plusButtonLayer;
        private FlatButton checkallButtonEntityType;
        private FlatButton uncheckallButtonEntityType;
        private FlatButton minusButtonEntityType;
        private FlatButton plusButtonEntityType;
        private FlatButton checkallButtonViewportName;
        private FlatButton uncheckallButtonViewportName;
        private FlatButton minusButtonViewportName;
        private FlatButton plusButtonViewportName;
        private FlatButton checkallButtonSharedViewportName;
        private FlatButton uncheckallButtonSharedViewportName;
        private FlatButton minusButtonSharedViewportName;
        private FlatButton plusButtonSharedViewportName;
        private FlatButton checkallButtonCustom;
        private FlatButton uncheckallButtonCustom;
        private FlatButton checkallButtonFloor;
        private FlatButton uncheckallButtonFloor;
        private FlatButton checkallButtonRoom;
        private FlatButton uncheckallButtonRoom;
        private FlatButton checkallButtonZone;
        private FlatButton uncheckallButtonZone;
        private FlatButton checkallButtonEntityTree;
        private FlatButton uncheckallButtonEntityTree;
        private FlatButton minusButtonEntityTree;
        private FlatButton plusButtonEntityTree;

        private ValueBox customPropertyValueBox;

        private ValleLia.Forms.Controls.ComboBox comboBoxZone;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Orders sibling nodes in the layer tree: nodes with the "Layer" image come first, the
        /// "External" group node comes last, and all other nodes (the file nodes) sit between them.
        /// Nodes in the same group are ordered by Name with string.Compare. Example: siblings
        /// External group, file "a.dxf" and layer "B" sort as "B", "a.dxf", then the External
        /// group.
        /// </summary>
        private class LayerNodeCompare : System.Collections.IComparer
        {
            public virtual int Compare(object x, object y)
            {
                TreeNode node1 = (TreeNode)x;
                TreeNode node2 = (TreeNode)y;
                if (node1.ImageKey == "Layer" && node2.ImageKey != "Layer")
                {
                    return -1;
                }
                if (node1.ImageKey != "Layer" && node2.ImageKey == "Layer")
                {
                    return 1;
                }
                if (node1.ImageKey == "External" && node2.ImageKey != "External")
                {
                    return 1;
                }
                if (node1.ImageKey != "External" && node2.ImageKey == "External")
                {
                    return -1;
                }
                return string.Compare(node1.Name, node2.Name);
            }
        }


        /// <summary>
        /// The same three-group ordering as LayerNodeCompare, keyed on the "Viewport" image. Nodes
        /// with the "Layout" image that paper mode creates are not "Viewport" nodes, so they sort
        /// among the middle group with the file nodes.
        /// </summary>
        private class ViewportNameNodeCompare : System.Collections.IComparer
        {
            public virtual int Compare(object x, object y)
            {
                TreeNode node1 = (TreeNode)x;
                TreeNode node2 = (TreeNode)y;
                if (node1.ImageKey == "Viewport" && node2.ImageKey != "Viewport")
                {
                    return -1;
                }
                if (node1.ImageKey != "Viewport" && node2.ImageKey == "Viewport")
                {
                    return 1;
                }
                if (node1.ImageKey == "External" && node2.ImageKey != "External")
                {
                    return 1;
                }
                if (node1.ImageKey != "External" && node2.ImageKey == "External")
                {
                    return -1;
                }
                return string.Compare(node1.Name, node2.Name);
            }
        }

        /// <summary>
        /// Tag for nodes of the shared viewport tree. IsParent is true on file nodes that only
        /// group names and false on selectable name nodes. ExternalID is the external reference id
        /// that a checked name is reported under, with 0 for the current drawing.
        /// </summary>
        private class SharedViewportNamesTag
        {
            public bool IsParent;
            public uint ExternalID;
            public SharedViewportNamesTag(bool isParent, uint externalID)
            {
                this.IsParent = isParent;
                this.ExternalID = externalID;
            }
        }
        /// <summary>
        /// Swaps the arguments of string.Compare, so a SortedDictionary built with it enumerates
        /// its keys in descending order.
        /// </summary>
        private class ReverseStringComparer : IComparer<string>
        {
            public virtual int Compare(string x, string y)
            {
                return string.Compare(y, x);
            }
        }
        #region Designer Code
            /// <summary>
            /// Designer layout. The tab pages are added in the order 1, 2, 3, 9, 4, 5, 6, 7, 8, so
            /// the TabPage property index 3 is the shared viewport tab on tabPage9 and the later
            /// pages shift up by one. The custom, floor, room and zone trees get no expand or
            /// collapse buttons.
            /// </summary>
            private void InitializeComponent()
            {
            	this.components = new System.ComponentModel.Container();
            	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.NarrowDownDialog));
            	this.layerTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            	this.checkallButtonLayer = new ValleLia.Forms.Controls.FlatButton();
            	this.minusButtonLayer = new ValleLia.Forms.Controls.FlatButton();
            	this.plusButtonLayer = new ValleLia.Forms.Controls.FlatButton();
            	this.uncheckallButtonLayer = new ValleLia.Forms.Controls.FlatButton();
            	this.okButton = new System.Windows.Forms.Button();
            	this.cancelButton = new System.Windows.Forms.Button();
            	this.tabControl = new System.Windows.Forms.TabControl();
            	this.tabPage1 = new System.Windows.Forms.TabPage();
            	this.tabPage2 = new System.Windows.Forms.TabPage();
            	this.checkallButtonEntityType = new ValleLia.Forms.Controls.FlatButton();
            	this.uncheckallButtonEntityType = new ValleLia.Forms.Controls.FlatButton();
            	this.minusButtonEntityType = new ValleLia.Forms.Controls.FlatButton();
            	this.plusButtonEntityType = new ValleLia.Forms.Controls.FlatButton();
            	this.typeTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            	this.tabPage3 = new System.Windows.Forms.TabPage();
            	this.checkallButtonViewportName = new ValleLia.Forms.Controls.FlatButton();
            	this.uncheckallButtonViewportName = new ValleLia.Forms.Controls.FlatButton();
            	this.minusButtonViewportName = new ValleLia.Forms.Controls.FlatButton();
            	this.plusButtonViewportName = new ValleLia.Forms.Controls.FlatButton();
            	this.viewportNameTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            	this.tabPage9 = new System.Windows.Forms.TabPage();
            	this.checkallButtonSharedViewportName = new ValleLia.Forms.Controls.FlatButton();
            	this.uncheckallButtonSharedViewportName = new ValleLia.Forms.Controls.FlatButton();
            	this.minusButtonSharedViewportName = new ValleLia.Forms.Controls.FlatButton();
            	this.plusButtonSharedViewportName = new ValleLia.Forms.Controls.FlatButton();
            	this.sharedViewportNameTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            	this.tabPage4 = new System.Windows.Forms.TabPage();
            	this.customPropertyValueBox = new ValleLia.Forms.Controls.ValueBox();
            	this.checkallButtonCustom = new ValleLia.Forms.Controls.FlatButton();
            	this.uncheckallButtonCustom = new ValleLia.Forms.Controls.FlatButton();
            	this.customTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            	this.tabPage5 = new System.Windows.Forms.TabPage();
            	this.checkallButtonFloor = new ValleLia.Forms.Controls.FlatButton();
            	this.uncheckallButtonFloor = new ValleLia.Forms.Controls.FlatButton();
            	this.floorTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            	this.tabPage6 = new System.Windows.Forms.TabPage();
            	this.checkallButtonRoom = new ValleLia.Forms.Controls.FlatButton();
            	this.uncheckallButtonRoom = new ValleLia.Forms.Controls.FlatButton();
            	this.roomTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            	this.tabPage7 = new System.Windows.Forms.TabPage();
            	this.comboBoxZone = new ValleLia.Forms.Controls.ComboBox();
            	this.checkallButtonZone = new ValleLia.Forms.Controls.FlatButton();
            	this.uncheckallButtonZone = new ValleLia.Forms.Controls.FlatButton();
            	this.zoneTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            	this.tabPage8 = new System.Windows.Forms.TabPage();
            	this.checkallButtonEntityTree = new ValleLia.Forms.Controls.FlatButton();
            	this.uncheckallButtonEntityTree = new ValleLia.Forms.Controls.FlatButton();
            	this.minusButtonEntityTree = new ValleLia.Forms.Controls.FlatButton();
            	this.plusButtonEntityTree = new ValleLia.Forms.Controls.FlatButton();
            	this.entityTreeTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            	this.tabControl.SuspendLayout();
            	this.tabPage1.SuspendLayout();
            	this.tabPage2.SuspendLayout();
            	this.tabPage3.SuspendLayout();
            	this.tabPage9.SuspendLayout();
            	this.tabPage4.SuspendLayout();
            	this.tabPage5.SuspendLayout();
            	this.tabPage6.SuspendLayout();
            	this.tabPage7.SuspendLayout();
            	this.tabPage8.SuspendLayout();
            	this.SuspendLayout();
            	// 
            	// layerTreeView
            	// 
            	resources.ApplyResources(this.layerTreeView, "layerTreeView");
            	this.layerTreeView.CheckAllButton = this.checkallButtonLayer;
            	this.layerTreeView.CollapseAllButton = this.minusButtonLayer;
            	this.layerTreeView.ExpandAllButton = this.plusButtonLayer;
            	this.layerTreeView.KeepSelectAfterCollapseAll = false;
            	this.layerTreeView.Name = "layerTreeView";
            	this.layerTreeView.UncheckAllButton = this.uncheckallButtonLayer;
            	// 
            	// checkallButtonLayer
            	// 
            	resources.ApplyResources(this.checkallButtonLayer, "checkallButtonLayer");
            	this.checkallButtonLayer.FlatStyle = false;
            	this.checkallButtonLayer.Name = "checkallButtonLayer";
            	this.checkallButtonLayer.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.checkallButtonLayer.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// minusButtonLayer
            	// 
            	resources.ApplyResources(this.minusButtonLayer, "minusButtonLayer");
            	this.minusButtonLayer.ButtonImageKey = "FolderMinus";
            	this.minusButtonLayer.FlatStyle = false;
            	this.minusButtonLayer.Name = "minusButtonLayer";
            	this.minusButtonLayer.ShowImage = true;
            	this.minusButtonLayer.ShowText = false;
            	this.minusButtonLayer.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.minusButtonLayer.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// plusButtonLayer
            	// 
            	resources.ApplyResources(this.plusButtonLayer, "plusButtonLayer");
            	this.plusButtonLayer.ButtonImageKey = "FolderPlus";
            	this.plusButtonLayer.FlatStyle = false;
            	this.plusButtonLayer.Name = "plusButtonLayer";
            	this.plusButtonLayer.ShowImage = true;
            	this.plusButtonLayer.ShowText = false;
            	this.plusButtonLayer.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// uncheckallButtonLayer
            	// 
            	resources.ApplyResources(this.uncheckallButtonLayer, "uncheckallButtonLayer");
            	this.uncheckallButtonLayer.FlatStyle = false;
            	this.uncheckallButtonLayer.Name = "uncheckallButtonLayer";
            	this.uncheckallButtonLayer.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.uncheckallButtonLayer.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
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
            	// tabControl
            	// 
            	resources.ApplyResources(this.tabControl, "tabControl");
            	this.tabControl.Controls.Add(this.tabPage1);
            	this.tabControl.Controls.Add(this.tabPage2);
            	this.tabControl.Controls.Add(this.tabPage3);
            	this.tabControl.Controls.Add(this.tabPage9);
            	this.tabControl.Controls.Add(this.tabPage4);
            	this.tabControl.Controls.Add(this.tabPage5);
            	this.tabControl.Controls.Add(this.tabPage6);
            	this.tabControl.Controls.Add(this.tabPage7);
            	this.tabControl.Controls.Add(this.tabPage8);
            	this.tabControl.Name = "tabControl";
            	this.tabControl.SelectedIndex = 0;
            	this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            	// 
            	// tabPage1
            	// 
            	resources.ApplyResources(this.tabPage1, "tabPage1");
            	this.tabPage1.Controls.Add(this.checkallButtonLayer);
            	this.tabPage1.Controls.Add(this.uncheckallButtonLayer);
            	this.tabPage1.Controls.Add(this.minusButtonLayer);
            	this.tabPage1.Controls.Add(this.plusButtonLayer);
            	this.tabPage1.Controls.Add(this.layerTreeView);
            	this.tabPage1.Name = "tabPage1";
            	this.tabPage1.UseVisualStyleBackColor = true;
            	// 
            	// tabPage2
            	// 
            	resources.ApplyResources(this.tabPage2, "tabPage2");
            	this.tabPage2.Controls.Add(this.checkallButtonEntityType);
            	this.tabPage2.Controls.Add(this.uncheckallButtonEntityType);
            	this.tabPage2.Controls.Add(this.minusButtonEntityType);
            	this.tabPage2.Controls.Add(this.plusButtonEntityType);
            	this.tabPage2.Controls.Add(this.typeTreeView);
            	this.tabPage2.Name = "tabPage2";
            	this.tabPage2.UseVisualStyleBackColor = true;
            	// 
            	// checkallButtonEntityType
            	// 
            	resources.ApplyResources(this.checkallButtonEntityType, "checkallButtonEntityType");
            	this.checkallButtonEntityType.FlatStyle = false;
            	this.checkallButtonEntityType.Name = "checkallButtonEntityType";
            	this.checkallButtonEntityType.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.checkallButtonEntityType.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// uncheckallButtonEntityType
            	// 
            	resources.ApplyResources(this.uncheckallButtonEntityType, "uncheckallButtonEntityType");
            	this.uncheckallButtonEntityType.FlatStyle = false;
            	this.uncheckallButtonEntityType.Name = "uncheckallButtonEntityType";
            	this.uncheckallButtonEntityType.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.uncheckallButtonEntityType.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// minusButtonEntityType
            	// 
            	resources.ApplyResources(this.minusButtonEntityType, "minusButtonEntityType");
            	this.minusButtonEntityType.ButtonImageKey = "FolderMinus";
            	this.minusButtonEntityType.FlatStyle = false;
            	this.minusButtonEntityType.Name = "minusButtonEntityType";
            	this.minusButtonEntityType.ShowImage = true;
            	this.minusButtonEntityType.ShowText = false;
            	this.minusButtonEntityType.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.minusButtonEntityType.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// plusButtonEntityType
            	// 
            	resources.ApplyResources(this.plusButtonEntityType, "plusButtonEntityType");
            	this.plusButtonEntityType.ButtonImageKey = "FolderPlus";
            	this.plusButtonEntityType.FlatStyle = false;
            	this.plusButtonEntityType.Name = "plusButtonEntityType";
            	this.plusButtonEntityType.ShowImage = true;
            	this.plusButtonEntityType.ShowText = false;
            	this.plusButtonEntityType.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.plusButtonEntityType.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// typeTreeView
            	// 
            	resources.ApplyResources(this.typeTreeView, "typeTreeView");
            	this.typeTreeView.CheckAllButton = this.checkallButtonEntityType;
            	this.typeTreeView.CollapseAllButton = this.minusButtonEntityType;
            	this.typeTreeView.ExpandAllButton = this.plusButtonEntityType;
            	this.typeTreeView.KeepSelectAfterCollapseAll = false;
            	this.typeTreeView.Name = "typeTreeView";
            	this.typeTreeView.UncheckAllButton = this.uncheckallButtonEntityType;
            	// 
            	// tabPage3
            	// 
            	resources.ApplyResources(this.tabPage3, "tabPage3");
            	this.tabPage3.Controls.Add(this.checkallButtonViewportName);
            	this.tabPage3.Controls.Add(this.uncheckallButtonViewportName);
            	this.tabPage3.Controls.Add(this.minusButtonViewportName);
            	this.tabPage3.Controls.Add(this.plusButtonViewportName);
            	this.tabPage3.Controls.Add(this.viewportNameTreeView);
            	this.tabPage3.Name = "tabPage3";
            	this.tabPage3.UseVisualStyleBackColor = true;
            	// 
            	// checkallButtonViewportName
            	// 
            	resources.ApplyResources(this.checkallButtonViewportName, "checkallButtonViewportName");
            	this.checkallButtonViewportName.FlatStyle = false;
            	this.checkallButtonViewportName.Name = "checkallButtonViewportName";
            	this.checkallButtonViewportName.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.checkallButtonViewportName.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// uncheckallButtonViewportName
            	// 
            	resources.ApplyResources(this.uncheckallButtonViewportName, "uncheckallButtonViewportName");
            	this.uncheckallButtonViewportName.FlatStyle = false;
            	this.uncheckallButtonViewportName.Name = "uncheckallButtonViewportName";
            	this.uncheckallButtonViewportName.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.uncheckallButtonViewportName.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// minusButtonViewportName
            	// 
            	resources.ApplyResources(this.minusButtonViewportName, "minusButtonViewportName");
            	this.minusButtonViewportName.ButtonImageKey = "FolderMinus";
            	this.minusButtonViewportName.FlatStyle = false;
            	this.minusButtonViewportName.Name = "minusButtonViewportName";
            	this.minusButtonViewportName.ShowImage = true;
            	this.minusButtonViewportName.ShowText = false;
            	this.minusButtonViewportName.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.minusButtonViewportName.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// plusButtonViewportName
            	// 
            	resources.ApplyResources(this.plusButtonViewportName, "plusButtonViewportName");
            	this.plusButtonViewportName.ButtonImageKey = "FolderPlus";
            	this.plusButtonViewportName.FlatStyle = false;
            	this.plusButtonViewportName.Name = "plusButtonViewportName";
            	this.plusButtonViewportName.ShowImage = true;
            	this.plusButtonViewportName.ShowText = false;
            	this.plusButtonViewportName.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// viewportNameTreeView
            	// 
            	resources.ApplyResources(this.viewportNameTreeView, "viewportNameTreeView");
            	this.viewportNameTreeView.CheckAllButton = this.checkallButtonViewportName;
            	this.viewportNameTreeView.CollapseAllButton = this.minusButtonViewportName;
            	this.viewportNameTreeView.ExpandAllButton = this.plusButtonViewportName;
            	this.viewportNameTreeView.KeepSelectAfterCollapseAll = false;
            	this.viewportNameTreeView.Name = "viewportNameTreeView";
            	this.viewportNameTreeView.UncheckAllButton = this.uncheckallButtonViewportName;
            	// 
            	// tabPage9
            	// 
            	resources.ApplyResources(this.tabPage9, "tabPage9");
            	this.tabPage9.Controls.Add(this.checkallButtonSharedViewportName);
            	this.tabPage9.Controls.Add(this.uncheckallButtonSharedViewportName);
            	this.tabPage9.Controls.Add(this.minusButtonSharedViewportName);
            	this.tabPage9.Controls.Add(this.plusButtonSharedViewportName);
            	this.tabPage9.Controls.Add(this.sharedViewportNameTreeView);
            	this.tabPage9.Name = "tabPage9";
            	this.tabPage9.UseVisualStyleBackColor = true;
            	// 
            	// checkallButtonSharedViewportName
            	// 
            	resources.ApplyResources(this.checkallButtonSharedViewportName, "checkallButtonSharedViewportName");
            	this.checkallButtonSharedViewportName.FlatStyle = false;
            	this.checkallButtonSharedViewportName.Name = "checkallButtonSharedViewportName";
            	this.checkallButtonSharedViewportName.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.checkallButtonSharedViewportName.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// uncheckallButtonSharedViewportName
            	// 
            	resources.ApplyResources(this.uncheckallButtonSharedViewportName, "uncheckallButtonSharedViewportName");
            	this.uncheckallButtonSharedViewportName.FlatStyle = false;
            	this.uncheckallButtonSharedViewportName.Name = "uncheckallButtonSharedViewportName";
            	this.uncheckallButtonSharedViewportName.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.uncheckallButtonSharedViewportName.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// minusButtonSharedViewportName
            	// 
            	resources.ApplyResources(this.minusButtonSharedViewportName, "minusButtonSharedViewportName");
            	this.minusButtonSharedViewportName.ButtonImageKey = "FolderMinus";
            	this.minusButtonSharedViewportName.FlatStyle = false;
            	this.minusButtonSharedViewportName.Name = "minusButtonSharedViewportName";
            	this.minusButtonSharedViewportName.ShowImage = true;
            	this.minusButtonSharedViewportName.ShowText = false;
            	this.minusButtonSharedViewportName.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.minusButtonSharedViewportName.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// plusButtonSharedViewportName
            	// 
            	resources.ApplyResources(this.plusButtonSharedViewportName, "plusButtonSharedViewportName");
            	this.plusButtonSharedViewportName.ButtonImageKey = "FolderPlus";
            	this.plusButtonSharedViewportName.FlatStyle = false;
            	this.plusButtonSharedViewportName.Name = "plusButtonSharedViewportName";
            	this.plusButtonSharedViewportName.ShowImage = true;
            	this.plusButtonSharedViewportName.ShowText = false;
            	this.plusButtonSharedViewportName.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// sharedViewportNameTreeView
            	// 
            	resources.ApplyResources(this.sharedViewportNameTreeView, "sharedViewportNameTreeView");
            	this.sharedViewportNameTreeView.CheckAllButton = this.checkallButtonSharedViewportName;
            	this.sharedViewportNameTreeView.CollapseAllButton = this.minusButtonSharedViewportName;
            	this.sharedViewportNameTreeView.ExpandAllButton = this.plusButtonSharedViewportName;
            	this.sharedViewportNameTreeView.KeepSelectAfterCollapseAll = false;
            	this.sharedViewportNameTreeView.Name = "sharedViewportNameTreeView";
            	this.sharedViewportNameTreeView.UncheckAllButton = this.uncheckallButtonSharedViewportName;
            	// 
            	// tabPage4
            	// 
            	resources.ApplyResources(this.tabPage4, "tabPage4");
            	this.tabPage4.Controls.Add(this.customPropertyValueBox);
            	this.tabPage4.Controls.Add(this.checkallButtonCustom);
            	this.tabPage4.Controls.Add(this.uncheckallButtonCustom);
            	this.tabPage4.Controls.Add(this.customTreeView);
            	this.tabPage4.Name = "tabPage4";
            	this.tabPage4.UseVisualStyleBackColor = true;
            	// 
            	// customPropertyValueBox
            	// 
            	resources.ApplyResources(this.customPropertyValueBox, "customPropertyValueBox");
            	this.customPropertyValueBox.BoxOnly = true;
            	this.customPropertyValueBox.Name = "customPropertyValueBox";
            	this.customPropertyValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            	this.customPropertyValueBox.SelectedIndexChanged += new System.EventHandler(this.CustomPropertyValueBox_SelectedIndexChanged);
            	// 
            	// checkallButtonCustom
            	// 
            	resources.ApplyResources(this.checkallButtonCustom, "checkallButtonCustom");
            	this.checkallButtonCustom.FlatStyle = false;
            	this.checkallButtonCustom.Name = "checkallButtonCustom";
            	this.checkallButtonCustom.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.checkallButtonCustom.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// uncheckallButtonCustom
            	// 
            	resources.ApplyResources(this.uncheckallButtonCustom, "uncheckallButtonCustom");
            	this.uncheckallButtonCustom.FlatStyle = false;
            	this.uncheckallButtonCustom.Name = "uncheckallButtonCustom";
            	this.uncheckallButtonCustom.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.uncheckallButtonCustom.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// customTreeView
            	// 
            	resources.ApplyResources(this.customTreeView, "customTreeView");
            	this.customTreeView.CheckAllButton = this.checkallButtonCustom;
            	this.customTreeView.KeepSelectAfterCollapseAll = false;
            	this.customTreeView.Name = "customTreeView";
            	this.customTreeView.ShowRootLines = false;
            	this.customTreeView.UncheckAllButton = this.uncheckallButtonCustom;
            	// 
            	// tabPage5
            	// 
            	resources.ApplyResources(this.tabPage5, "tabPage5");
            	this.tabPage5.Controls.Add(this.checkallButtonFloor);
            	this.tabPage5.Controls.Add(this.uncheckallButtonFloor);
            	this.tabPage5.Controls.Add(this.floorTreeView);
            	this.tabPage5.Name = "tabPage5";
            	this.tabPage5.UseVisualStyleBackColor = true;
            	// 
            	// checkallButtonFloor
            	// 
            	resources.ApplyResources(this.checkallButtonFloor, "checkallButtonFloor");
            	this.checkallButtonFloor.FlatStyle = false;
            	this.checkallButtonFloor.Name = "checkallButtonFloor";
            	this.checkallButtonFloor.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.checkallButtonFloor.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// uncheckallButtonFloor
            	// 
            	resources.ApplyResources(this.uncheckallButtonFloor, "uncheckallButtonFloor");
            	this.uncheckallButtonFloor.FlatStyle = false;
            	this.uncheckallButtonFloor.Name = "uncheckallButtonFloor";
            	this.uncheckallButtonFloor.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.uncheckallButtonFloor.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// floorTreeView
            	// 
            	resources.ApplyResources(this.floorTreeView, "floorTreeView");
            	this.floorTreeView.CheckAllButton = this.checkallButtonFloor;
            	this.floorTreeView.KeepSelectAfterCollapseAll = false;
            	this.floorTreeView.Name = "floorTreeView";
            	this.floorTreeView.ShowRootLines = false;
            	this.floorTreeView.UncheckAllButton = this.uncheckallButtonFloor;
            	// 
            	// tabPage6
            	// 
            	resources.ApplyResources(this.tabPage6, "tabPage6");
            	this.tabPage6.Controls.Add(this.checkallButtonRoom);
            	this.tabPage6.Controls.Add(this.uncheckallButtonRoom);
            	this.tabPage6.Controls.Add(this.roomTreeView);
            	this.tabPage6.Name = "tabPage6";
            	this.tabPage6.UseVisualStyleBackColor = true;
            	// 
            	// checkallButtonRoom
            	// 
            	resources.ApplyResources(this.checkallButtonRoom, "checkallButtonRoom");
            	this.checkallButtonRoom.FlatStyle = false;
            	this.checkallButtonRoom.Name = "checkallButtonRoom";
            	this.checkallButtonRoom.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.checkallButtonRoom.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// uncheckallButtonRoom
            	// 
            	resources.ApplyResources(this.uncheckallButtonRoom, "uncheckallButtonRoom");
            	this.uncheckallButtonRoom.FlatStyle = false;
            	this.uncheckallButtonRoom.Name = "uncheckallButtonRoom";
            	this.uncheckallButtonRoom.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.uncheckallButtonRoom.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// roomTreeView
            	// 
            	resources.ApplyResources(this.roomTreeView, "roomTreeView");
            	this.roomTreeView.CheckAllButton = this.checkallButtonRoom;
            	this.roomTreeView.KeepSelectAfterCollapseAll = false;
            	this.roomTreeView.Name = "roomTreeView";
            	this.roomTreeView.ShowRootLines = false;
            	this.roomTreeView.UncheckAllButton = this.uncheckallButtonRoom;
            	// 
            	// tabPage7
            	// 
            	resources.ApplyResources(this.tabPage7, "tabPage7");
            	this.tabPage7.Controls.Add(this.comboBoxZone);
            	this.tabPage7.Controls.Add(this.checkallButtonZone);
            	this.tabPage7.Controls.Add(this.uncheckallButtonZone);
            	this.tabPage7.Controls.Add(this.zoneTreeView);
            	this.tabPage7.Name = "tabPage7";
            	this.tabPage7.UseVisualStyleBackColor = true;
            	// 
            	// comboBoxZone
            	// 
            	resources.ApplyResources(this.comboBoxZone, "comboBoxZone");
            	this.comboBoxZone.BoxOnly = true;
            	this.comboBoxZone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            	this.comboBoxZone.MaxLength = 32766;
            	this.comboBoxZone.Name = "comboBoxZone";
            	this.comboBoxZone.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            	this.comboBoxZone.SelectedIndexChanged += new System.EventHandler(this.ComboBoxZone_SelectedIndexChanged);
            	// 
            	// checkallButtonZone
            	// 
            	resources.ApplyResources(this.checkallButtonZone, "checkallButtonZone");
            	this.checkallButtonZone.FlatStyle = false;
            	this.checkallButtonZone.Name = "checkallButtonZone";
            	this.checkallButtonZone.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.checkallButtonZone.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// uncheckallButtonZone
            	// 
            	resources.ApplyResources(this.uncheckallButtonZone, "uncheckallButtonZone");
            	this.uncheckallButtonZone.FlatStyle = false;
            	this.uncheckallButtonZone.Name = "uncheckallButtonZone";
            	this.uncheckallButtonZone.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.uncheckallButtonZone.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// zoneTreeView
            	// 
            	resources.ApplyResources(this.zoneTreeView, "zoneTreeView");
            	this.zoneTreeView.CheckAllButton = this.checkallButtonZone;
            	this.zoneTreeView.KeepSelectAfterCollapseAll = false;
            	this.zoneTreeView.Name = "zoneTreeView";
            	this.zoneTreeView.ShowRootLines = false;
            	this.zoneTreeView.UncheckAllButton = this.uncheckallButtonZone;
            	// 
            	// tabPage8
            	// 
            	resources.ApplyResources(this.tabPage8, "tabPage8");
            	this.tabPage8.Controls.Add(this.checkallButtonEntityTree);
            	this.tabPage8.Controls.Add(this.uncheckallButtonEntityTree);
            	this.tabPage8.Controls.Add(this.minusButtonEntityTree);
            	this.tabPage8.Controls.Add(this.plusButtonEntityTree);
            	this.tabPage8.Controls.Add(this.entityTreeTreeView);
            	this.tabPage8.Name = "tabPage8";
            	this.tabPage8.UseVisualStyleBackColor = true;
            	// 
            	// checkallButtonEntityTree
            	// 
            	resources.ApplyResources(this.checkallButtonEntityTree, "checkallButtonEntityTree");
            	this.checkallButtonEntityTree.FlatStyle = false;
            	this.checkallButtonEntityTree.Name = "checkallButtonEntityTree";
            	this.checkallButtonEntityTree.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.checkallButtonEntityTree.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// uncheckallButtonEntityTree
            	// 
            	resources.ApplyResources(this.uncheckallButtonEntityTree, "uncheckallButtonEntityTree");
            	this.uncheckallButtonEntityTree.FlatStyle = false;
            	this.uncheckallButtonEntityTree.Name = "uncheckallButtonEntityTree";
            	this.uncheckallButtonEntityTree.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.uncheckallButtonEntityTree.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// minusButtonEntityTree
            	// 
            	resources.ApplyResources(this.minusButtonEntityTree, "minusButtonEntityTree");
            	this.minusButtonEntityTree.ButtonImageKey = "FolderMinus";
            	this.minusButtonEntityTree.FlatStyle = false;
            	this.minusButtonEntityTree.Name = "minusButtonEntityTree";
            	this.minusButtonEntityTree.ShowImage = true;
            	this.minusButtonEntityTree.ShowText = false;
            	this.minusButtonEntityTree.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.minusButtonEntityTree.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// plusButtonEntityTree
            	// 
            	resources.ApplyResources(this.plusButtonEntityTree, "plusButtonEntityTree");
            	this.plusButtonEntityTree.ButtonImageKey = "FolderPlus";
            	this.plusButtonEntityTree.FlatStyle = false;
            	this.plusButtonEntityTree.Name = "plusButtonEntityTree";
            	this.plusButtonEntityTree.ShowImage = true;
            	this.plusButtonEntityTree.ShowText = false;
            	this.plusButtonEntityTree.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	this.plusButtonEntityTree.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            	// 
            	// entityTreeTreeView
            	// 
            	resources.ApplyResources(this.entityTreeTreeView, "entityTreeTreeView");
            	this.entityTreeTreeView.CheckAllButton = this.checkallButtonEntityTree;
            	this.entityTreeTreeView.CollapseAllButton = this.minusButtonEntityTree;
            	this.entityTreeTreeView.ExpandAllButton = this.plusButtonEntityTree;
            	this.entityTreeTreeView.KeepSelectAfterCollapseAll = false;
            	this.entityTreeTreeView.Name = "entityTreeTreeView";
            	this.entityTreeTreeView.UncheckAllButton = this.uncheckallButtonEntityTree;
            	// 
            	// $this
            	// 
            	resources.ApplyResources(this, "$this");
            	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            	this.CancelButton = this.cancelButton;
            	this.Controls.Add(this.tabControl);
            	this.Controls.Add(this.cancelButton);
            	this.Controls.Add(this.okButton);
            	this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            	this.MaximizeBox = false;
            	this.MinimizeBox = false;
            	this.Name = "NarrowDownDialog";
            	this.ShowIcon = false;
            	this.ShowInTaskbar = false;
            	this.tabControl.ResumeLayout(false);
            	this.tabPage1.ResumeLayout(false);
            	this.tabPage2.ResumeLayout(false);
            	this.tabPage3.ResumeLayout(false);
            	this.tabPage9.ResumeLayout(false);
            	this.tabPage4.ResumeLayout(false);
            	this.tabPage5.ResumeLayout(false);
            	this.tabPage6.ResumeLayout(false);
            	this.tabPage7.ResumeLayout(false);
            	this.tabPage8.ResumeLayout(false);
            	this.ResumeLayout(false);
            }
            #endregion


		/// <summary>
		/// Read by AddViewportNameNode; in Paper mode every viewport entry becomes a flat layout
		/// node instead of being grouped.
		/// </summary>
		private Drawing.DrawingMode drawingMode;
		/// <summary>
		/// Index into customInfos of the property whose values customTreeView currently shows. A
		/// value of -1 means nothing is shown, so there is no checked state to save back.
		/// </summary>
		private int currentCustomIndex;
		/// <summary>
		/// The instance passed to SetCustomItems. Its values' Checked flags are updated in place
		/// and the same object is returned by GetCustomItems.
		/// </summary>
		private CustomInfos customInfos;

		/// <summary>
		/// Zone type whose names are currently in zoneTreeView. While it is null or empty, the
		/// combo handler has nothing to save.
		/// </summary>
		private string beforeZoneComboBoxText;
		/// <summary>
		/// Maps each zone type to the names that were checked when the user last left that type. A
		/// type that has no entry makes AddZoneNode check every name.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> zoneCheckListDic;

		/// <summary>
		/// Index of the selected tab, counted in the tabControl's add order. The setter ignores
		/// values outside 0 to TabCount-1 and leaves the selection unchanged.
		/// </summary>
		public int TabPage
		{
		  get
		  {
				int tabPage = this.tabControl.SelectedIndex;
        #region    GC.KeepAlive
        // GC.KeepAlive keeps the form object reachable up to this point; the same call ends most
        // methods here.
        GC.KeepAlive(this);
        #endregion

        return tabPage;
			}
			set
			{
				if(0 <= value && value < this.tabControl.TabCount)
				{
					this.tabControl.SelectedIndex = value;
				}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

    }
		}
		public void SetDrawingMode(Drawing.DrawingMode mode)
		{
			this.drawingMode = mode;
		}
		/// <summary>
		/// Fills types from every checked or partly checked branch outside the External group.
		/// Then, for each checked file node under that group, it collects that file's type names
		/// into a new collection in externalTypes, keyed by the uint external id that AddTypeNode
		/// stored in the file node's Tag.
		/// </summary>
		public void GetCheckedTypeItems(StringCollection types, Dictionary<uint, StringCollection> externalTypes)
		{
			this.GetCheckedTypeNodeName(this.typeTreeView.Nodes, types);
			foreach(TreeNode node in this.typeTreeView.Nodes)
			{
        string externalText = "External";
        if (node.ImageKey == externalText && this.typeTreeView.IsCheckBoxCheckedOrIndeterminate(node))
				{
					foreach(TreeNode childNode in node.Nodes)
					{
						if(this.typeTreeView.IsCheckBoxCheckedOrIndeterminate(childNode))
						{
							StringCollection externalTypeItems = new StringCollection();

							// The unboxing cast needs the file node's Tag to hold a uint.
							// AddTypeNode sets that Tag only on category nodes that carry a file
							// type.
							uint id = (uint)childNode.Tag;
							// An existing entry for the same id is replaced rather than merged.
							externalTypes[id] = externalTypeItems;
							GetCheckedTypeNodeName(childNode.Nodes, externalTypeItems);
						}
					}
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		/// <summary>
		/// Depth-first pass that checks every descendant of node in typeTreeView; node's own box is
		/// left unchanged. SetTypeItems uses it because AddTypeNode leaves the children of the
		/// chosen node unchecked.
		/// </summary>
		public void CheckAllChildrenNodes(TreeNode node)
		{
			foreach(TreeNode childNode in node.Nodes)
			{
				this.typeTreeView.SetCheckBox(childNode, true);

				this.CheckAllChildrenNodes(childNode);
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		/// <summary>
		/// Visits every node of typeTreeView in pre-order and calls UpdateCheckBoxByChildNode on
		/// each node before descending into its children.
		/// </summary>
		public void UpdateAllNodes(TreeNodeCollection nodes)
		{
			foreach(TreeNode node in nodes)
			{
				this.typeTreeView.UpdateCheckBoxByChildNode(node);
				
				this.UpdateAllNodes(node.Nodes);
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		/// <summary>
		/// externalCounts maps an external id (0 for the current drawing) to per-layer counts. If
		/// id 0 is the only key, its layers go straight to the root. Otherwise they go under a
		/// current-drawing node, and each external file gets a node under one External group node
		/// that is created on first use. The finished tree is sorted with LayerNodeCompare.
		/// </summary>
		public void SetLayerItems(Drawing.Layers layers, Dictionary<uint, UInt32Counter> externalCounts, ExternalReferenceDatabases externalReferenceDatabases)
		{
			string[] keys = new string[]{"Layer", "File", "External", "file_dwg", "file_dxf", "file_jww", "file_ceq", "file_reb", "file_ifc"};
			this.layerTreeView.ImageList = Application.SmallImages.CreateImageList(16, 16,
                keys);

			TreeNodeCollection nodes = this.layerTreeView.Nodes;

			TreeNode externalTreeNode = null;

			foreach(uint externalID in externalCounts.Keys)
			{
				if(externalID == 0)
				{
					// Example: keys {0} puts the layers at the root, while keys {0, 5} wraps the
					// current drawing's layers in their own node next to the External group.
					if(externalCounts.Count != 1)
					{
						TreeNode node = new TreeNode();
						node.Text = "現在の図面";
						node.ImageKey = "file_reb";
						node.SelectedImageKey = node.ImageKey;
						node.Name = "現在の図面";
						node.Expand();
						this.layerTreeView.Nodes.Add(node);
						this.layerTreeView.SetCheckBox(node, true);

						nodes = node.Nodes;
					}

					Dictionary<uint, int> counts = externalCounts[0];

					foreach(uint id in counts.Keys)
					{
						// Layer ids that are not found in layers are skipped with no node.
						Layer layer = layers.FindLayer(id);
						if(layer != null)
						{
							this.AddLayerNode(layer, externalCounts[0].GetCount(id), nodes);
						}
					}
				}
				else
				{
					if(externalTreeNode == null)
					{
						externalTreeNode = new TreeNode();
						externalTreeNode.Text = "外部参照図面";
						externalTreeNode.ImageKey = "External";
						externalTreeNode.SelectedImageKey = externalTreeNode.ImageKey;
						externalTreeNode.Name = "外部参照図面";
						externalTreeNode.Expand();
						this.layerTreeView.Nodes.Add(externalTreeNode);
						this.layerTreeView.SetCheckBox(externalTreeNode, true);
					}

					// If the id is not found, the External group node is still created but gets no
					// file node for this id.
					ExternalReferenceDatabases.Item item = externalReferenceDatabases.Find(externalID);
					if(item != null)
					{
						AddExternalLayerNodes(item, externalCounts[externalID], externalTreeNode);
					}
				}
			}
			
			// Sorting runs once after all nodes exist; TreeView.Sort reorders every level with
			// this comparer.
			this.layerTreeView.TreeViewNodeSorter = new LayerNodeCompare();
			this.layerTreeView.Sort();
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		/// <summary>
		/// Uses the same pattern as GetCheckedTypeItems. Layer ids from the current drawing's
		/// checked branches go into ids. Each checked external file node adds a collection to
		/// externalIDs, keyed by the file node's Tag, which AddExternalLayerNodes sets from
		/// item.SettingItem.ID.
		/// </summary>
		public void GetCheckedLayerItems(UInt32Collection ids, UInt32CollectionDictionary externalIDs)
		{
			this.GetCheckedLayerNodeName(this.layerTreeView.Nodes, ids);
			foreach(TreeNode node in this.layerTreeView.Nodes)
			{
				string externalText = "External";
				if (node.ImageKey == externalText && this.layerTreeView.IsCheckBoxCheckedOrIndeterminate(node))
				{
					foreach(TreeNode childNode in node.Nodes)
					{
						if(this.layerTreeView.IsCheckBoxCheckedOrIndeterminate(childNode))
						{
							UInt32Collection items = new UInt32Collection();

							uint id = (uint)childNode.Tag;
							externalIDs[id] = items;
							GetCheckedLayerNodeName(childNode.Nodes, items);
						}
					}
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		public void SetViewportNameItems(ViewportNameInfos infos, ExternalReferenceDatabases externalReferenceDatabases)
		{
			// An empty set leaves the tree empty and without an image list.
			if(infos.Count <= 0)
			{
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return;
			}
			
			infos.Sort();

			string[] keys = new string[]{"Viewport", "File", "External", "file_dwg", "file_dxf", "file_jww", "file_ceq", "file_reb", "file_ifc", "Layout"};
			this.viewportNameTreeView.ImageList = Application.SmallImages.CreateImageList(16, 16,
                keys);

			// Distinct external ids in first-seen order of the sorted infos, so each file node is
			// created only once.
			List<uint> externalIDs = new List<uint>();
			foreach(ViewportNameInfo info in infos)
			{
				if(!externalIDs.Contains(info.ExternalID))
				{
					externalIDs.Add(info.ExternalID);
				}
			}

			TreeNode externalTreeNode = null;
			
			foreach(uint externalID in externalIDs)
			{
				if(externalID == 0)
				{
					// Only the current drawing is present, so its viewport nodes go straight to
					// the root with no wrapper node.
					if(externalIDs.Count == 1)
					{
						this.AddViewportNameNode(this.viewportNameTreeView.Nodes, infos, externalID);
					}
					else
					{
						TreeNode node = new TreeNode();
						node.Text = "現在の図面";
						node.ImageKey = "file_reb";
						node.SelectedImageKey = node.ImageKey;
						node.Name = "現在の図面";
						node.Expand();
						this.viewportNameTreeView.Nodes.Add(node);
						this.viewportNameTreeView.SetCheckBox(node, true);

						this.AddViewportNameNode(node.Nodes, infos, externalID);
					}
				}
				else
				{
					if(externalTreeNode == null)
					{
						externalTreeNode = new TreeNode();
						externalTreeNode.Text = "外部参照図面";
						externalTreeNode.ImageKey = "External";
						externalTreeNode.SelectedImageKey = externalTreeNode.ImageKey;
						externalTreeNode.Name = "外部参照図面";
						externalTreeNode.Expand();
						this.viewportNameTreeView.Nodes.Add(externalTreeNode);
						this.viewportNameTreeView.SetCheckBox(externalTreeNode, true);
					}

					ExternalReferenceDatabases.Item item = externalReferenceDatabases.Find(externalID);
					if(item != null)
					{
						// Sums the counts of every entry of this file. Example: two entries of
						// external id 3 with counts 4 and 6 give the file node the text
						// "name(10)".
						int count = 0;
						foreach(ViewportNameInfo info in infos)
						{
							if(info.ExternalID == externalID)
							{
								count = count + info.Count;
							}
						}

						TreeNode node = new TreeNode();
                        string tmpText = ")";
                        node.Text = item.SettingItem.Name + "(" + count + tmpText; ;
						node.ImageKey = Application.Images.GetFileIconKey(item.SettingItem.Name);
						node.SelectedImageKey = node.ImageKey;
						node.Name = item.SettingItem.Name;
						node.Expand();
						externalTreeNode.Nodes.Add(node);
						this.viewportNameTreeView.SetCheckBox(node, true);

						this.AddViewportNameNode(node.Nodes, infos, externalID);

					}
				}

			}
			
			this.viewportNameTreeView.TreeViewNodeSorter = new ViewportNameNodeCompare();
			this.viewportNameTreeView.Sort();
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

        /// <summary>
        /// Keys are external ids that have at least one checked viewport leaf; an id with no
        /// checked leaf gets no key.
        /// </summary>
        public Dictionary<uint, StringCollection> GetCheckedViewportNameItems()
		{
			Dictionary<uint, StringCollection> checkedViewportNames = new Dictionary<uint, StringCollection>();
			this.GetCheckedViewportNames(this.viewportNameTreeView.Nodes, checkedViewportNames);
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return checkedViewportNames;
		}

		/// <summary>
		/// Nodes tagged with a ViewportNameInfo are the leaves from AddViewportNameNode; any other
		/// node (a file node, the External group or the private group) is only searched through.
		/// IsCheckBoxChecked is used, so only fully checked leaves count, and each is reported
		/// under its own info's ExternalID.
		/// </summary>
		public void GetCheckedViewportNames(TreeNodeCollection nodes, Dictionary<uint, StringCollection> checkedViewportNames)
		{
			foreach(TreeNode node in nodes)
			{
				ViewportNameInfo info = node.Tag as ViewportNameInfo;
				if(info != null)
				{
					if(this.viewportNameTreeView.IsCheckBoxChecked(node))
					{
						if(checkedViewportNames.ContainsKey(info.ExternalID))
						{
							checkedViewportNames[info.ExternalID].Add(info.Name);
						}
						else
						{
							StringCollection names = new StringCollection();
							names.Add(info.Name);
							checkedViewportNames.Add(info.ExternalID, names);
						}
					}
				}
				else
				{
					this.GetCheckedViewportNames(node.Nodes, checkedViewportNames);
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		/// <summary>
		/// Builds the same current-drawing, External group and file node layout as
		/// SetViewportNameItems, but without sorting. The wrapper and file nodes are tagged as
		/// parents so that the collector recurses into them. The External group node has no tag,
		/// which also makes the collector recurse into it.
		/// </summary>
		public void SetSharedViewportNameItems(SharedViewportNameInfos infos, ExternalReferenceDatabases externalReferenceDatabases)
		{
			if(infos.Count <= 0)
			{
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return;
			}

			string[] keys = new string[]{"Viewport", "File", "External", "EntityType", "file_dwg", "file_dxf", "file_jww", "file_ceq", "file_reb", "file_ifc", "Layout"};
			this.sharedViewportNameTreeView.ImageList = Application.SmallImages.CreateImageList(16, 16,
                keys);

			List<uint> externalIDs = new List<uint>();
			foreach(SharedViewportNameInfo info in infos)
			{
				if(!externalIDs.Contains(info.ExternalID))
				{
					externalIDs.Add(info.ExternalID);
				}
			}

			TreeNode externalTreeNode = null;

			foreach(uint externalID in externalIDs)
			{
				if(externalID == 0)
				{
					if(externalIDs.Count == 1)
					{
						this.AddSharedViewportNameNode(this.sharedViewportNameTreeView.Nodes, infos, externalID);
					}
					else
					{
						TreeNode node = new TreeNode();
						node.Text = "現在の図面";
						node.ImageKey = "file_reb";
						node.SelectedImageKey = node.ImageKey;
						node.Name = "現在の図面";
						// IsParent true marks this node as a container, so
						// GetCheckedSharedViewportNames never reports it as a name.
						node.Tag = new SharedViewportNamesTag(true, 0);
						node.Expand();
						this.sharedViewportNameTreeView.Nodes.Add(node);
						this.sharedViewportNameTreeView.SetCheckBox(node, true);

						this.AddSharedViewportNameNode(node.Nodes, infos, externalID);
					}
				}
				else
				{
					if(externalTreeNode == null)
					{
						externalTreeNode = new TreeNode();
						externalTreeNode.Text = "外部参照図面";
						externalTreeNode.ImageKey = "External";
						externalTreeNode.SelectedImageKey = externalTreeNode.ImageKey;
						externalTreeNode.Name = "外部参照図面";
						externalTreeNode.Expand();
						this.sharedViewportNameTreeView.Nodes.Add(externalTreeNode);
						this.sharedViewportNameTreeView.SetCheckBox(externalTreeNode, true);
					}

					ExternalReferenceDatabases.Item item = externalReferenceDatabases.Find(externalID);
					if(item != null)
					{
						TreeNode node = new TreeNode();
						node.Text = item.SettingItem.Name;
						node.ImageKey = Application.Images.GetFileIconKey(item.SettingItem.Name);
						node.SelectedImageKey = node.ImageKey;
						node.Name = item.SettingItem.Name;
						node.Tag = new SharedViewportNamesTag(true, externalID);
						node.Expand();
						externalTreeNode.Nodes.Add(node);
						this.sharedViewportNameTreeView.SetCheckBox(node, true);

						this.AddSharedViewportNameNode(node.Nodes, infos, externalID);
					}
				}

			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

    }

        /// <summary>
        /// Keys are external ids; values are the names of the checked name nodes, in tree order.
        /// </summary>
        public Dictionary<uint, List<string>> GetCheckedSharedViewportNameItems()
		{
			Dictionary<uint, List<string>> checkedViewportNames = new Dictionary<uint, List<string>>();
			this.GetCheckedSharedViewportNames(this.sharedViewportNameTreeView.Nodes, checkedViewportNames);
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return checkedViewportNames;
		}

		public void GetCheckedSharedViewportNames(TreeNodeCollection nodes, Dictionary<uint, List<string>> checkedViewportNames)
		{
			foreach(TreeNode node in nodes)
			{
				NarrowDownDialog.SharedViewportNamesTag tag = node.Tag as NarrowDownDialog.SharedViewportNamesTag;
				// Only leaf tags count. Untagged nodes and parent-tagged nodes are searched
				// through, and node.Name is reported, which can also be one of the two fixed
				// marker labels that AddSharedViewportNameNode adds.
				if(tag != null && !tag.IsParent)
				{
					if(this.sharedViewportNameTreeView.IsCheckBoxChecked(node))
					{
						if(checkedViewportNames.ContainsKey(tag.ExternalID))
						{
							checkedViewportNames[tag.ExternalID].Add(node.Name);
						}
						else
						{
							List<string> items = new List<string>();
							items.Add(node.Name);
							checkedViewportNames.Add(tag.ExternalID, items);
						}
					}
				}
				else
				{
					this.GetCheckedSharedViewportNames(node.Nodes, checkedViewportNames);
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		/// <summary>
		/// Fills the property dropdown in three groups. First comes a single "unregistered" item if
		/// any info has a null Parameter. Next come the CustomProperty_ parameters, grouped by
		/// their category title. Last come all other parameters, labeled through
		/// ExternalProperties. The selection is then restored from the saved application parameter,
		/// and the selection change builds customTreeView.
		/// </summary>
		public void SetCustomItems(CustomInfos customInfos)
		{
			string[] keys = new string[]{"Folder", "PartsOutlineNodeDefault"};
			this.customTreeView.ImageList = Application.SmallImages.CreateImageList(16, 16,
                keys);

            //custom
            this.customInfos = customInfos;

            Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
			// Only one item is added for this group, however many infos have a null Parameter.
			bool isNoneCustomPropertyItem = false;
			List<string> imcompletedPropertyCategories = new List<string>();
            foreach (CustomInfo customInfo in customInfos)
            {
				if (customInfo.Parameter == null)
				{
					isNoneCustomPropertyItem = true;
				}
				else if (customInfo.Parameter.StartsWith("CustomProperty_"))
				{
					string categoryTitle = ValleLia.Tools.CustomPropertySetting.ToCategoryTitle(customInfo.Parameter);
					if (!dict.ContainsKey(categoryTitle))
					{
						dict[categoryTitle] = new List<string>();
					}
					string parameter = customInfo.Parameter;
					dict[categoryTitle].Add(parameter);
				}
				else
				{
					imcompletedPropertyCategories.Add(customInfo.Parameter);
				}
            }

			if (isNoneCustomPropertyItem)
			{
				string propertyName = "未登録";
				string propertyTitle = "未登録";
				string parameter = "未設定";

				ValleLia.Forms.Controls.ValueBoxItemWithCategory valueBoxItem = new ValleLia.Forms.Controls.ValueBoxItemWithCategory(parameter, propertyName, string.Empty, propertyTitle);
				this.customPropertyValueBox.Items.Add(valueBoxItem);
			}
			foreach (string categoryTitle in dict.Keys)
			{
				foreach (string parameter in dict[categoryTitle])
				{
					string name = ValleLia.Tools.CustomPropertySetting.ToCategoryTitle(parameter);
					string propertyName = ValleLia.Tools.CustomPropertySetting.ToPropertyName(parameter);
					string propertyTitle = ValleLia.Tools.CustomPropertySetting.ToPropertyTitle(parameter);

					ValleLia.Forms.Controls.ValueBoxItemWithCategory valueBoxItem = new ValleLia.Forms.Controls.ValueBoxItemWithCategory(name, propertyName, parameter, propertyTitle);
					this.customPropertyValueBox.Items.Add(valueBoxItem);
				}
			}
			foreach (string parameter in imcompletedPropertyCategories)
			{
				string name = ValleLia.Tools.ExternalProperties.ToCategoryShortTitle(parameter);
				string propertyName = ValleLia.Tools.ExternalProperties.ToName(parameter);
				string propertyTitle = ValleLia.Tools.ExternalProperties.ToTitle(parameter);

				ValleLia.Forms.Controls.ValueBoxItemWithCategory valueBoxItem = new ValleLia.Forms.Controls.ValueBoxItemWithCategory(name, propertyName, parameter, propertyTitle);
				this.customPropertyValueBox.Items.Add(valueBoxItem);
			}

			// Reset before the selection is restored, so the change handler it raises has nothing
			// to save and only loads the selected info's values. That handler uses the selected
			// index directly as an index into customInfos.
			this.currentCustomIndex = -1;
			string key = "Cmd.NarrowDownDialog.CustomParameterName";
			this.customPropertyValueBox.Value = Application.Parameters.get_String(key);
			// A saved value that matches no item leaves SelectedIndex at -1, so the first item is
			// selected instead.
			if (this.customPropertyValueBox.SelectedIndex < 0)
			{
				this.customPropertyValueBox.SelectedIndex = 0;
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		/// <summary>
		/// The change handler saves checks only when the selection moves away, so the values on
		/// screen are written back into their CustomInfo here. The current selection is also stored
		/// under the same key that SetCustomItems reads, so the next dialog reopens on it.
		/// </summary>
		public CustomInfos GetCustomItems()
		{
			if (0 <= this.currentCustomIndex)
			{
				if (this.currentCustomIndex < this.customInfos.Count)
				{
					this.GetCustomNodeChecked(this.customTreeView.Nodes, this.customInfos[this.currentCustomIndex]);
				}
			}

			string key = "Cmd.NarrowDownDialog.CustomParameterName";
			Application.Parameters.set_String(key, this.customPropertyValueBox.Value);
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return this.customInfos;
		}
		public void SetFloorItems(FloorInfos floorInfos)
		{
			// With no floors the tree stays empty; otherwise the floors are sorted and added as
			// one flat, fully checked list.
			if(floorInfos.Count <= 0)
			{
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return;
			}

			floorInfos.Sort();

			string[] keys = new string[]{"PartsOutlineNodeDefault"};
			this.floorTreeView.ImageList = Application.SmallImages.CreateImageList(16, 16,
                                keys);

			this.AddFloorNode(this.floorTreeView.Nodes, floorInfos);
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }
		/// <summary>
		/// Only root nodes exist in this tree; the names of fully checked nodes are returned in
		/// tree order.
		/// </summary>
		public List<string> GetCheckedFloorItems()
		{
			List<string> floors = new List<string>();
			foreach(TreeNode node in this.floorTreeView.Nodes)
			{
				if(this.floorTreeView.IsCheckBoxChecked(node))
				{
					floors.Add(node.Name);
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return floors;
		}

		/// <summary>
		/// Works the same way as SetFloorItems: an empty input leaves the tree empty, and otherwise
		/// the rooms are sorted and added as a flat, fully checked list.
		/// </summary>
		public void SetRoomItems(RoomInfos roomInfos)
		{
			if(roomInfos.Count <= 0)
			{
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return;
			}

			roomInfos.Sort();

			string[] keys = new string[]{"PartsOutlineNodeDefault"};
			this.roomTreeView.ImageList = Application.SmallImages.CreateImageList(16, 16,
                                keys);

			this.AddRoomNode(this.roomTreeView.Nodes, roomInfos);
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }
		/// <summary>
		/// Returns the names of the fully checked root nodes, in tree order.
		/// </summary>
		public List<string> GetCheckedRoomItems()
		{
			List<string> rooms = new List<string>();
			foreach(TreeNode node in this.roomTreeView.Nodes)
			{
				if(this.roomTreeView.IsCheckBoxChecked(node))
				{
					rooms.Add(node.Name);
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return rooms;
		}

		public void SetZoneItems(ZoneInfos zoneInfos)
		{
			if(zoneInfos.Count <= 0)
			{
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return;
			}

			string[] keys = new string[]{"Folder", "PartsOutlineNodeDefault"};
			this.zoneTreeView.ImageList = Application.SmallImages.CreateImageList(16, 16,
                                keys);

			// The infos are sorted first, so the combo lists each distinct zone type once, in the
			// order its first entry appears.
			zoneInfos.Sort();
			//collect zone type
			foreach(ZoneInfo zoneInfo in zoneInfos)
			{
				string type = zoneInfo.Type;
				if (!this.comboBoxZone.Items.Contains(type))
				{
					string text = zoneInfo.Type;
					this.comboBoxZone.Items.Add(text);
				}
			}

			// If the change handler runs here, beforeZoneComboBoxText is still empty, so the
			// handler only records this type and does not read zoneTreeView.Tag. That is why the
			// Tag can be assigned afterwards.
			this.comboBoxZone.SelectedIndex = 0;

			// The full list is kept on the tree so that the combo handler can rebuild the nodes
			// for another type later.
			this.zoneTreeView.Tag = zoneInfos;
			this.AddZoneNode(this.zoneTreeView.Nodes, zoneInfos);

        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }
		/// <summary>
		/// Selecting each type in turn makes the handler save the checks of the type it leaves. The
		/// explicit call afterwards saves the last type, because nothing moves away from it.
		/// Example: with types A, B, C and A shown, index 1 saves A, index 2 saves B, and the call
		/// saves C. The combo is left on the last type. With no types, the dictionary comes back
		/// empty.
		/// </summary>
		public Dictionary<string, List<string>> GetCheckedZoneItems()
		{
			//すべてのタイプの結果をチェックリストに格納
			for (int i = 0; i < this.comboBoxZone.Items.Count; i++)
			{
				this.comboBoxZone.SelectedIndex = i;
			}
			this.ComboBoxZone_SelectedIndexChanged(null, null);

			return this.zoneCheckListDic;
		}

		/// <summary>
		/// An empty input leaves the tree empty. Otherwise the entries are sorted, and
		/// AddEntityTreeNode nests them by Indent, starting at index 0.
		/// </summary>
		public void SetEntityTreeItems(EntityTreeInfos entityTreeInfos)
		{
			if(entityTreeInfos.Count <= 0)
			{
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return;
			}

			entityTreeInfos.Sort();

			string[] keys = new string[]{"Folder"};
			this.entityTreeTreeView.ImageList = Application.SmallImages.CreateImageList(16, 16,
                keys);

			this.AddEntityTreeNode(this.entityTreeTreeView.Nodes, entityTreeInfos, 0);
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		/// <summary>
		/// Fills the type tab. selectedIndex 0 checks every type; another index checks only that
		/// entry (with the types under it) and selects its node.
		/// </summary>
		public void SetTypeItems(EntityTypeInfos infos, int selectedIndex)
		{
			// A null or empty input returns before the image list is set, which leaves the tab
			// blank.
			if(infos == null || infos.Count <= 0)
			{
				return;
			}

			string[] keys = new string[]{"EntityCategory", "EntityType", "External", "file_reb", "file_dwg", "file_dxf", "file_jww", "file_ceq", "file_ifc"};
			this.typeTreeView.ImageList = Application.SmallImages.CreateImageList(16, 16, keys);

			TreeNode node = null;
			// node receives the tree node built for infos[selectedIndex], an index into the flat
			// list and not a tree position. It stays null when selectedIndex is 0 or matches no
			// entry.
			this.AddTypeNode(this.typeTreeView.Nodes, infos, 0, selectedIndex, ref node);
			if(node != null)
			{
				// AddTypeNode leaves everything except the chosen entry unchecked, so its
				// descendants are checked here, the other boxes are refreshed, and the node is
				// scrolled into view.
				this.CheckAllChildrenNodes(node);
				this.UpdateAllNodes(this.typeTreeView.Nodes);
				this.typeTreeView.SelectedNode = node;
				node.EnsureVisible();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Appends to entityTrees without clearing it, skipping paths that are already in the list.
		/// </summary>
		public void GetCheckedEntityTreeItems(List<string> entityTrees)
		{
			this.GetCheckedEntityTreeNodeName(this.entityTreeTreeView.Nodes, entityTrees);
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		/// <summary>
		/// Builds nodes from a flat, Indent-ordered list. Entries at the level of infos[index]
		/// become siblings, a deeper entry recurses into the last sibling's children, and a
		/// shallower entry ends this level. Example: indents 0,1,1,0 from index 0 give A, then a
		/// recursion that adds B and C and returns 2, then D, and the method returns 4.
		/// </summary>
		private int AddTypeNode(TreeNodeCollection treeNodeCollection, EntityTypeInfos infos, int index, int selectedIndex, ref TreeNode node)
		{
			TreeNode current = null;

			int parentIndent = infos[index].Indent;

			int i;
			for(i = index; i < infos.Count; i++)
			{
				if(infos[i].Indent == parentIndent)
				{
					current = new TreeNode();
                    string tmpText = ")";
                    string tmpText2 = " (";
                    current.Text = infos[i].DisplayName + tmpText2 + infos[i].Count.ToString() + tmpText;
					// Category images: the current-drawing label gets file_reb, and the external
					// group label gets External. Any other non-empty Type is a referenced file: it
					// gets its file icon and its external id as Tag, which GetCheckedTypeItems
					// reads. An empty Type gets a generic category icon.
					if(infos[i].IsCategory)
					{
						string tmpType = "現在の図面";
                        if (infos[i].Type == tmpType)
						{
							current.ImageKey = "file_reb";
						}
						else
						{
							string tmpType2 = "外部参照図面";
                            if (infos[i].Type == tmpType2)
							{
								current.ImageKey = "External";
							}
							else if(!string.IsNullOrEmpty(infos[i].Type))
							{
								current.ImageKey = Application.Images.GetFileIconKey(infos[i].Type);
								uint externalID = infos[i].ExternalID;
								current.Tag = externalID;
							}
							else
							{
								current.ImageKey = "EntityCategory";
							}
						}
					}
					else
					{
						current.ImageKey = "EntityType";
						// A leaf's Name holds the type string that GetCheckedTypeNodeName splits
						// on commas.
						current.Name = infos[i].Type;
					}
					current.SelectedImageKey = current.ImageKey;
					current.Expand();
					treeNodeCollection.Add(current);

					// Index 0 stands for all types, so with selectedIndex 0 the entry at index 0
					// is never handled as a single choice.
					if(selectedIndex == 0)
					{//0はAll
						this.typeTreeView.SetCheckBox(current, true);
					}
					else if(selectedIndex == i)
					{//指定されたインデックスは選択状態にする
						this.typeTreeView.SetCheckBox(current, true);
						node = current;
					}
					else
					{
						this.typeTreeView.SetCheckBox(current, false);
					}
				}
				else if(infos[i].Indent > parentIndent)
				{
					// Because current is the node created for the previous sibling, a deeper entry
					// must follow an entry at this level.
					i = this.AddTypeNode(current.Nodes, infos, i, selectedIndex, ref node);
				}
				else
				{
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        // Returns the last consumed index, so that the caller's i++ lands on this shallower entry
        // and the caller handles it. At the top level, an entry less indented than the first one
        // ends the build.
        return i - 1;
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return infos.Count;
		}


		/// <summary>
		/// Collects from EntityType leaves in checked or partly checked branches. The External
		/// group's subtree is skipped because GetCheckedTypeItems reads it per file. A leaf named
		/// "Line,Arc" adds two entries, "Line" and "Arc".
		/// </summary>
		private void GetCheckedTypeNodeName(TreeNodeCollection treeNodeCollection, StringCollection types)
		{
			foreach(TreeNode node in treeNodeCollection)
			{
				if(this.typeTreeView.IsCheckBoxCheckedOrIndeterminate(node))
				{
					string typeText = "EntityType";
                    if (node.ImageKey == typeText)
					{
						if(!string.IsNullOrEmpty(node.Name) && !types.Contains(node.Name))
						{
							types.AddRange(node.Name.Split(new char[]{','}));
						}
					}
					else
					{
						string externalText = "External";
                        if (node.ImageKey != externalText)
						{
							this.GetCheckedTypeNodeName(node.Nodes, types);
						}
					}
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }
		/// <summary>
		/// A layer with a Filename goes under a file node in nodes. The file node is created on
		/// first use with this count, or it is found by Name and its int Tag total is increased and
		/// its text updated. Example: layers of "a.dxf" with counts 3 and 4 give "a.dxf (7)". A
		/// layer without a Filename goes directly into nodes.
		/// </summary>
		private void AddLayerNode(Layer layer, int count, TreeNodeCollection nodes)
		{
			TreeNode node = null;
			if(!string.IsNullOrEmpty(layer.Filename))
			{
				node = null;
				foreach(TreeNode n in nodes)
				{
					string filename = layer.Filename;
                    string layerText = "Layer";
                    // Excluding "Layer" nodes keeps a layer whose name equals the filename from
                    // being taken for the file node.
                    if (n.Name == filename && n.ImageKey != layerText)
					{
						node = n;
						break;
					}
				}

				if(node == null)
				{
					node = new TreeNode();
                    string tmpText = ")";
                    string tmpText2 = " (";
                    node.Text = layer.Filename + tmpText2 + count.ToString() + tmpText;
					node.ImageKey = Application.Images.GetFileIconKey(layer.Filename);
					node.SelectedImageKey = node.ImageKey;

					node.Name = layer.Filename;

					node.Tag = count;
					node.Expand();
					nodes.Add(node);
					this.layerTreeView.SetCheckBox(node, true);
				}
				else
				{
					int fileCount = (int)node.Tag;
					fileCount = fileCount + count;
					node.Tag = fileCount;

                    string tmpText = ")";
                    string tmpText2 = " (";
                    node.Text = node.Name + tmpText2 + fileCount.ToString() + tmpText;
				}
				nodes = node.Nodes;
			}

			TreeNode layerNode = new TreeNode();
            string tmpText3 = ")";
            string tmpText4 = " (";
            layerNode.Text = layer.Name + tmpText4 + count.ToString() + tmpText3;
			layerNode.ImageKey = "Layer";
			layerNode.SelectedImageKey = layerNode.ImageKey;

			layerNode.Name = layer.Name;

			// GetCheckedLayerNodeName unboxes this Tag as a uint.
			layerNode.Tag = layer.ID;
			layerNode.Expand();
			nodes.Add(layerNode);
			this.layerTreeView.SetCheckBox(layerNode, true);
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }
		/// <summary>
		/// Adds one file node, with the file's layer total, under the External group and one
		/// checked child per known layer. Example: counts {1: 2, 2: 5} give the text "(7)". Ids
		/// without a layer in the referenced database get no node but still count in the total.
		/// </summary>
		private void AddExternalLayerNodes(ExternalReferenceDatabases.Item item, UInt32Counter counts, TreeNode externalTreeNode)
		{
			int totalCount = 0;
			foreach(int count in counts.Values)
			{
				totalCount = totalCount + count;
			}

			TreeNode fileNode = new TreeNode();
            string tmpText = ")";
            string tmpText2 = " (";
            fileNode.Text = item.SettingItem.Name + tmpText2 + totalCount.ToString() + tmpText;
			fileNode.ImageKey = Application.Images.GetFileIconKey(item.SettingItem.Name);
			fileNode.SelectedImageKey = fileNode.ImageKey;

			fileNode.Name = item.SettingItem.Name;

			fileNode.Tag = item.SettingItem.ID;
			fileNode.Expand();
			externalTreeNode.Nodes.Add(fileNode);
			this.layerTreeView.SetCheckBox(fileNode, true);

			// The name is lowercased so that the .reb and .areb check ignores case. For those
			// files the layer's Filename is appended in brackets, so layers that share a name but
			// come from different Filenames get different node Names.
			string ext = item.SettingItem.Name.ToLower();
			bool isReb = ext.EndsWith(".reb") || ext.EndsWith(".areb");

			foreach(uint id in counts.Keys)
			{
				Layer layer = item.Database.Layers.FindLayer(id);
				if (layer == null) continue;

				TreeNode layerNode = new TreeNode();
				if (isReb && !string.IsNullOrEmpty(layer.Filename))
				{
					layerNode.Name = layer.Name + " [" + layer.Filename + "]";
				}
				else
				{
					layerNode.Name = layer.Name;
				}

                string tmpText3 = ")";
                string tmpText4 = " (";
                layerNode.Text = layerNode.Name + tmpText4 + counts[id].ToString() + tmpText3;
				layerNode.ImageKey = "Layer";
				layerNode.SelectedImageKey = layerNode.ImageKey;
				
				layerNode.Tag = layer.ID;
				layerNode.Expand();
				fileNode.Nodes.Add(layerNode);
				this.layerTreeView.SetCheckBox(layerNode, true);
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		/// <summary>
		/// Layer nodes add their Tag id and are not searched further. File and wrapper nodes are
		/// searched through, and the External group's subtree is skipped because
		/// GetCheckedLayerItems reads it per file.
		/// </summary>
		private void GetCheckedLayerNodeName(TreeNodeCollection treeNodeCollection, UInt32Collection ids)
		{
			foreach(TreeNode node in treeNodeCollection)
			{
				if(this.layerTreeView.IsCheckBoxCheckedOrIndeterminate(node))
				{
					string layerText = "Layer";
                    if (node.ImageKey == layerText)
					{
						ids.Add((uint)node.Tag);
					}
					else
					{
						string externalText = "External";
                        if (node.ImageKey != externalText)
						{
							this.GetCheckedLayerNodeName(node.Nodes, ids);
						}
					}
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }
		private void AddViewportNameNode(TreeNodeCollection treeNodeCollection, ViewportNameInfos viewportNameInfos, uint externalID)
		{

			// The first pass sums the private entries' counts for the group label, because that
			// node is created on the first private entry before the others are seen. Example:
			// private counts 2 and 5 give "(7)".
			TreeNode privateTreeNode = null;
			int privateViewsportCount = 0;
			foreach(ViewportNameInfo info in viewportNameInfos)
			{
				if(info.ExternalID == externalID && info.IsPrivate())
				{
					privateViewsportCount = privateViewsportCount + info.Count;
				}
			}


			foreach(ViewportNameInfo info in viewportNameInfos)
			{
				if(info.ExternalID == externalID)
				{
					TreeNode node = new TreeNode();
					node.Name = info.Name;
					node.ImageKey = "Viewport";
					node.SelectedImageKey = node.ImageKey;
					node.Expand();
					node.Tag = info;
                    // Paper mode is tested first, so every entry of this id, private ones
                    // included, becomes a flat "Layout" node with no private group.
                    if (drawingMode == DrawingMode.Paper)
					{
						node.ImageKey = "Layout";
						node.SelectedImageKey = node.ImageKey;
                        string tmpText2 = ")";
                        node.Text = "ペーパー" + "("
							+ (info.Count) + tmpText2;
						treeNodeCollection.Add(node);
                    }
                    else if (info.IsCommon())
					{
                        string tmpText3 = ")";
                        node.Text = "ビュー共通" + "("
							+ (info.Count) + tmpText3;
						treeNodeCollection.Add(node);
					}
					else if(info.IsCommonTopPlane())
					{
                        string tmpText4 = ")";
                        node.Text = "平面ビュー共通" + "("
							+ (info.Count) + tmpText4;
						treeNodeCollection.Add(node);
					}
					else
					{
						if(privateTreeNode == null)
						{
							// The private group has no Tag, so GetCheckedViewportNames searches
							// through it to reach the leaves.
							privateTreeNode = new TreeNode();
                            string tmpText5 = ")";
                            privateTreeNode.Text = "ビュー専用" + "("
								+ (privateViewsportCount) + tmpText5;
							privateTreeNode.Name = "privateTreeNode";
							privateTreeNode.ImageKey = "Viewport";
							privateTreeNode.SelectedImageKey = privateTreeNode.ImageKey;
							privateTreeNode.Expand();
							treeNodeCollection.Add(privateTreeNode);
							this.viewportNameTreeView.SetCheckBox(privateTreeNode, true);
						}

                        string tmpText6 = ")";
                        node.Text = info.Name + "(" + info.Count + tmpText6;
						privateTreeNode.Nodes.Add(node);
					}
					this.viewportNameTreeView.SetCheckBox(node, true);
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

    }

		private void AddSharedViewportNameNode(TreeNodeCollection treeNodeCollection, SharedViewportNameInfos infos, uint externalID)
		{
			// Counts entries per shared view name, and an entry that lists several names adds one
			// to each of them. The two marker labels are only recognized as the first element and
			// are tallied separately. Example: [X,Y], [X] and the "none" marker give Y(1), then
			// X(2) in descending order, then the none node with 1. Entries with null names are
			// ignored.
			int otherCount = 0;
			int noneCount = 0;
			SortedDictionary<string, uint> sharedNames = new SortedDictionary<string, uint>(new ReverseStringComparer());

			foreach(SharedViewportNameInfo info in infos)
			{
				if(info.ExternalID == externalID)
				{
					string[] names = info.sharedViewportNames;
					if(names != null)
					{
						if(names[0] == "共有ビューに未対応の要素")
						{
							otherCount = otherCount + 1;
						}
						else if(info.sharedViewportNames[0] == "なし")
						{
							noneCount = noneCount + 1;
						}
						else
						{
							foreach(string name in names)
							{
								if(sharedNames.ContainsKey(name))
								{
									uint count = sharedNames[name];
									++count;
									sharedNames[name] = count;
								}
								else
								{
									sharedNames[name] = 1;
								}
							}
						}
					}
				}
			}

			foreach(string name in sharedNames.Keys)
			{
				TreeNode node = new TreeNode();
				node.Name = name;
                string tmpText6 = ")";
                string tmpText5 = "(";
                node.Text = name + tmpText5 + sharedNames[name] + tmpText6;
				node.ImageKey = "Viewport";
				node.SelectedImageKey = node.ImageKey;
				node.Expand();
                node.Tag = new SharedViewportNamesTag(false, externalID);
                treeNodeCollection.Add(node);
				this.viewportNameTreeView.SetCheckBox(node, true);
			}

			if(noneCount > 0)
			{
				TreeNode node = new TreeNode();
				node.Name = "なし";
				string tmpText2 = ")";
                node.Text = "なし" + "(" + noneCount + tmpText2;
				node.ImageKey = "Viewport";
				node.SelectedImageKey = node.ImageKey;
				node.Expand();
                node.Tag = new SharedViewportNamesTag(false, externalID);
                treeNodeCollection.Add(node);
				this.viewportNameTreeView.SetCheckBox(node, true);
			}
			if(otherCount > 0)
			{
				TreeNode node = new TreeNode();
				node.Name = "共有ビューに未対応の要素";
                string tmpText = ")";
                node.Text = "共有ビューに未対応の要素" + "(" + otherCount + tmpText;
				node.ImageKey = "EntityType";
				node.SelectedImageKey = node.ImageKey;
				node.Expand();
                node.Tag = new SharedViewportNamesTag(false, externalID);
                treeNodeCollection.Add(node);
				this.viewportNameTreeView.SetCheckBox(node, true);
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		private void AddCustomNode(TreeNodeCollection treeNodeCollection, CustomInfo customInfo)
		{

			// A null Value gets a label that depends on the parameter kind: ExternalProperty_,
			// another non-CustomProperty_ parameter, or a null or CustomProperty_ parameter. An
			// empty Value gets the "unset" label. node.Name keeps the raw Value, and the box
			// starts from val.Checked, so switching back to a property restores its earlier
			// checks.
			foreach(CustomValue val in customInfo)
			{
				string text = val.Value;
				if (text == null)
				{
                    if (customInfo.Parameter != null &&
						!customInfo.Parameter.StartsWith("CustomProperty_"))
					{
						if (customInfo.Parameter.StartsWith("ExternalProperty_"))
						{
							text = "カスタムプロパティ(参照)の項目がない要素";
						}
						else
						{
							text = "未登録";
						}
					}
					else
					{
						text = "カスタムプロパティの項目が未登録の要素";
					}
				}
				else if (text == "")
				{
					text = "未設定";
				}

				TreeNode node = new TreeNode();
                string tmpText5 = ")";
                string tmpText4 = "(";
                node.Text = text + tmpText4 + val.Count + tmpText5;
				node.Name = val.Value;
				node.ImageKey = "PartsOutlineNodeDefault";
				node.SelectedImageKey = node.ImageKey;
				node.Expand();
				treeNodeCollection.Add(node);
				this.customTreeView.SetCheckBox(node, val.Checked);
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		/// <summary>
		/// Copies the check state back by position, which relies on AddCustomNode having added
		/// exactly one node per value in the same order. The loop stops at whichever of the two is
		/// shorter, and an empty tree changes nothing.
		/// </summary>
		private void GetCustomNodeChecked(TreeNodeCollection treeNodeCollection, CustomInfo customInfo)
		{
			int i = 0;
			if (0 < treeNodeCollection.Count)
			{
				while (i < customInfo.Count)
				{
					byte b = (byte)(this.customTreeView.IsCheckBoxChecked(treeNodeCollection[i]) ? 1 : 0);

					customInfo[i].Checked = (b != 0);
					
					++i;
					if (i >= treeNodeCollection.Count)
					{
						break;
					}
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }
		private void AddFloorNode(TreeNodeCollection treeNodeCollection, FloorInfos floorInfos)
		{
			// Adds one checked node per floor; its Name is the floor name and its text adds the
			// count.
			foreach(FloorInfo info in floorInfos)
			{
				TreeNode node = new TreeNode();
                string tmpText = ")";
                node.Text = info.Name + "(" + info.Count + tmpText;
				node.Name = info.Name;
				node.ImageKey = "PartsOutlineNodeDefault";
				node.SelectedImageKey = node.ImageKey;
				node.Expand();
				treeNodeCollection.Add(node);
				this.floorTreeView.SetCheckBox(node, true);
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }
		private void AddRoomNode(TreeNodeCollection treeNodeCollection, RoomInfos roomInfos)
		{
			// Adds one checked node per room; its Name is the room name and its text adds the
			// count.
			foreach(RoomInfo info in roomInfos)
			{
				TreeNode node = new TreeNode();
                string tmpText = ")";
                node.Text = info.Name + "(" + info.Count + tmpText;
				node.Name = info.Name;
				node.ImageKey = "PartsOutlineNodeDefault";
				node.SelectedImageKey = node.ImageKey;
				node.Expand();
				treeNodeCollection.Add(node);
				this.roomTreeView.SetCheckBox(node, true);
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }
		//zone
        private void AddZoneNode(TreeNodeCollection treeNodeCollection, ZoneInfos zoneInfos)
		{
			// Only zones of the type shown in the combo are added. A type without a saved entry
			// starts fully checked; otherwise only its saved names are checked.
			foreach(ZoneInfo zoneInfo in zoneInfos)
			{
				if (zoneInfo.Type != this.comboBoxZone.Text)
				{
					continue;
				}
				TreeNode node = new TreeNode();
                string tmpText = ")";
                string tmpText2 = "(";
                node.Text = zoneInfo.Name + tmpText2 + zoneInfo.Count + tmpText;
				node.Name = zoneInfo.Name;
				node.ImageKey = "PartsOutlineNodeDefault";
				node.SelectedImageKey = node.ImageKey;
				node.Expand();
				treeNodeCollection.Add(node);

				if(this.zoneCheckListDic.ContainsKey(this.comboBoxZone.Text))
				{
					if(this.zoneCheckListDic[this.comboBoxZone.Text].Contains(node.Name))
					{
						this.zoneTreeView.SetCheckBox(node, true);
					}
					else
					{
						this.zoneTreeView.SetCheckBox(node, false);
					}
				}
				else
				{
					this.zoneTreeView.SetCheckBox(node, true);
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }
		/// <summary>
		/// Returns the names of the fully checked nodes for the type currently shown.
		/// </summary>
		private List<string> GetCheckedZoneNodeName()
		{
			List<string> zoneList = new List<string>();
			foreach(TreeNode node in this.zoneTreeView.Nodes)
			{
				if(this.zoneTreeView.IsCheckBoxChecked(node))
				{
					zoneList.Add(node.Name);
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return zoneList;
		}
		/// <summary>
		/// Uses the same Indent nesting and return-index rules as AddTypeNode. Each node's Name is
		/// the entry's FullPath, and every node starts checked.
		/// </summary>
		private int AddEntityTreeNode(TreeNodeCollection treeNodeCollection, EntityTreeInfos entityTreeInfos, int index)
		{
			TreeNode current = null;

			int parentIndent = entityTreeInfos[index].Indent;

			int i;
			for(i = index; i < entityTreeInfos.Count; i++)
			{
				if(entityTreeInfos[i].Indent == parentIndent)
				{
					current = new TreeNode();
                    string tmpText = ")";
                    string tmpText2 = " (";
                    current.Text = entityTreeInfos[i].Name + tmpText2 + entityTreeInfos[i].Count + tmpText;
					current.Name = entityTreeInfos[i].FullPath;
					current.ImageKey = "Folder";
					current.SelectedImageKey = current.ImageKey;
					current.Expand();
					treeNodeCollection.Add(current);

					this.entityTreeTreeView.SetCheckBox(current, true);
				}
				else if(entityTreeInfos[i].Indent > parentIndent)
				{
					i = this.AddEntityTreeNode(current.Nodes, entityTreeInfos, i);
				}
				else
				{
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return i - 1;
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion

        return entityTreeInfos.Count;
		}

		/// <summary>
		/// Only leaf paths are reported, so a checked folder contributes its descendants' paths
		/// rather than its own.
		/// </summary>
		private void GetCheckedEntityTreeNodeName(TreeNodeCollection treeNodeCollection, List<string> entityTrees)
		{
			foreach(TreeNode node in treeNodeCollection)
			{
				if(this.entityTreeTreeView.IsCheckBoxCheckedOrIndeterminate(node))
				{
					if(node.Nodes.Count == 0)
					{
						if(!string.IsNullOrEmpty(node.Name))
						{
							if(!entityTrees.Contains(node.Name))
							{
								entityTrees.Add(node.Name);
							}
						}
					}
					else if(node.Nodes.Count > 0)
					{
						this.GetCheckedEntityTreeNodeName(node.Nodes, entityTrees);
					}
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		/// <summary>
		/// Saves the checks of the property being left into its CustomInfo, then clears and
		/// rebuilds the tree from the new selection. The save must run before Clear, or the checks
		/// would be lost. A selection of -1 leaves the tree empty.
		/// </summary>
		private void CustomPropertyValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (0 <= this.currentCustomIndex)
			{
				if (this.currentCustomIndex < this.customInfos.Count)
				{
					this.GetCustomNodeChecked(this.customTreeView.Nodes, this.customInfos[this.currentCustomIndex]);
				}
			}
			this.currentCustomIndex = this.customPropertyValueBox.SelectedIndex;

			this.customTreeView.Nodes.Clear();

			if (0 <= this.currentCustomIndex)
			{
				if (this.currentCustomIndex < this.customInfos.Count)
				{
					this.AddCustomNode(this.customTreeView.Nodes, this.customInfos[this.currentCustomIndex]);
				}
			}
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		//zone
		private void ComboBoxZone_SelectedIndexChanged(object sender, EventArgs e)
		{
			// If a type was shown, its fully checked names replace any saved entry, and the tree
			// is rebuilt for the type now in the combo. When GetCheckedZoneItems calls this
			// directly, the type has not changed, so the same type is saved and redrawn. Either
			// way, the current type is then recorded as the one shown.
			if(!string.IsNullOrEmpty(this.beforeZoneComboBoxText))
			{
				List<string> selectedComboItemCheckList = new List<string>();
				selectedComboItemCheckList = this.GetCheckedZoneNodeName();

				if(this.zoneCheckListDic.ContainsKey(this.beforeZoneComboBoxText))
				{
					this.zoneCheckListDic.Remove(this.beforeZoneComboBoxText);
				}
				this.zoneCheckListDic.Add(this.beforeZoneComboBoxText, selectedComboItemCheckList);

				//情報が変化するたびに、対象情報のチェック状態を変更したツリーの状態に反映する
				this.zoneTreeView.Nodes.Clear();
				ZoneInfos zoneInfos = (ZoneInfos)this.zoneTreeView.Tag;
				this.AddZoneNode(this.zoneTreeView.Nodes, zoneInfos);
			}
			this.beforeZoneComboBoxText = this.comboBoxZone.Text;
        #region GC.KeepAlive
        GC.KeepAlive(this);
        #endregion
    }

		private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}
    }
}
