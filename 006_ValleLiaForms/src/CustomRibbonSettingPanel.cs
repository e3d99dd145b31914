/*
 * Lets the user customize per-mode ribbon layouts as checkable trees, one tree per mode page.
 * System tabs and groups are fixed, while nodes whose Name begins with "Custom." can be added,
 * edited, copied, moved and deleted. ImportSettings fills each tree from the main form's system
 * ribbon, then merges the stored custom layout and the hide flags. ExportSettings walks the trees
 * back into RibbonInfo modes and settings keys. The "Custom." prefix, the shared image indexes and
 * each custom group node's Tag (its button list) are the state every handler relies on. When
 * Info.ElectricOption is set, only the third page remains, and CurrentTreeView and GetTreeView
 * resolve to page3TreeView.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Images = ValleLia.Application.Images;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms
{
	public class CustomRibbonSettingPanel : UserControl, ILocalSettingsPanel
	{
		public CustomRibbonSettingPanel()
		{
			this.InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.Text = "リボンのカスタマイズ";

			// One image list is shared by all trees, so node ImageIndex values mean the same on
			// every page: 0 and 1 for system tabs and groups, 2 and 3 for custom tabs and groups.
			// GetCustomRibbon relies on index 2 to recognise custom tabs.
			page1TreeView.ImageList = Images.CreateSmallIconList(new string[] { "RibbonSystemTab", "RibbonSystemGroup", "RibbonCustomTab", "RibbonCustomGroup" });
			page2TreeView.ImageList = page1TreeView.ImageList;
			page3TreeView.ImageList = page1TreeView.ImageList;

			// Opens on the page matching the application's current mode.
			modeTabControl.SelectedIndex = ValleLia.Application.ModeIndex;

			// The drop-down item of each split add button inserts a tab, while the main part of
			// the button adds a group.
			page1AddButton.AddDropDownItem("タブの追加", null, AddTabButton_ButtonClick);
			page2AddButton.AddDropDownItem("タブの追加", null, AddTabButton_ButtonClick);
			page3AddButton.AddDropDownItem("タブの追加", null, AddTabButton_ButtonClick);

			// Removing the first two pages leaves tabPage3 at index 0, which is why
			// CurrentTreeView and GetTreeView test the option before they look at page indexes.
			if (Info.ElectricOption)
			{
				modeTabControl.Controls.Remove(tabPage1);
				modeTabControl.Controls.Remove(tabPage2);

				tabPage1.Dispose();
				tabPage2.Dispose();
			}
		}

		#region コンポーネント デザイナによって生成されたコード
		private TabControl modeTabControl;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private FlatButton page1DownButton;
		private FlatButton page1UpButton;
		private FlatButton page1DeleteButton;
		private FlatButton page1EditButton;
		private TabPage tabPage3;
		private FlatButton page2DownButton;
		private FlatButton page2UpButton;
		private FlatButton page2EditButton;
		private FlatButton page2DeleteButton;
		private FlatButton page3DownButton;
		private FlatButton page3UpButton;
		private FlatButton page3EditButton;
		private FlatButton page3DeleteButton;
		private ThreeStateCheckTreeViewEx page1TreeView;
		private FlatButton page1MinusButton;
		private FlatButton page1PlusButton;
		private ThreeStateCheckTreeViewEx page2TreeView;
		private ThreeStateCheckTreeViewEx page3TreeView;
		private FlatButton page1ClearAllButton;
		private FlatButton page1SelectAllButton;
		private SplitFlatButton page1AddButton;
		private SplitFlatButton page2AddButton;
		private FlatButton page2ClearAllButton;
		private FlatButton page2SelectAllButton;
		private FlatButton page2MinusButton;
		private FlatButton page2PlusButton;
		private SplitFlatButton page3AddButton;
		private FlatButton page3ClearAllButton;
		private FlatButton page3SelectAllButton;
		private FlatButton page3MinusButton;
		private FlatButton page3PlusButton;
		private FlatButton page1CopyButton;
		private FlatButton page2CopyButton;
		private FlatButton page3CopyButton;

		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Designer-owned components are disposed first, and the finally block makes sure the
			// base class still runs its own cleanup if that throws.
			if (disposing)
			{
				try
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}

  /// <summary>
  /// A single context menu is attached to all three trees, so its handlers work on whichever tree
  /// CurrentTreeView returns.
  /// </summary>
  private ValleLia.Forms.Controls.ContextMenuStrip contextMenuStrip;
  private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
  private System.Windows.Forms.ToolStripMenuItem addTabToolStripMenuItem;
  private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
  private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
  private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;

  #region コンポーネント デザイナで生成されたコード

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomRibbonSettingPanel));
      this.modeTabControl = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.page1CopyButton = new ValleLia.Forms.Controls.FlatButton();
      this.page1AddButton = new ValleLia.Forms.Controls.SplitFlatButton();
      this.page1MinusButton = new ValleLia.Forms.Controls.FlatButton();
      this.page1PlusButton = new ValleLia.Forms.Controls.FlatButton();
      this.page1TreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeViewEx();
      this.page1SelectAllButton = new ValleLia.Forms.Controls.FlatButton();
      this.contextMenuStrip = new ValleLia.Forms.Controls.ContextMenuStrip();
      this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.addTabToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.page1DownButton = new ValleLia.Forms.Controls.FlatButton();
      this.page1UpButton = new ValleLia.Forms.Controls.FlatButton();
      this.page1ClearAllButton = new ValleLia.Forms.Controls.FlatButton();
      this.page1EditButton = new ValleLia.Forms.Controls.FlatButton();
      this.page1DeleteButton = new ValleLia.Forms.Controls.FlatButton();
      this.tabPage2 = new System.Windows.Forms.TabPage();
      this.page2CopyButton = new ValleLia.Forms.Controls.FlatButton();
      this.page2AddButton = new ValleLia.Forms.Controls.SplitFlatButton();
      this.page2MinusButton = new ValleLia.Forms.Controls.FlatButton();
      this.page2PlusButton = new ValleLia.Forms.Controls.FlatButton();
      this.page2TreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeViewEx();
      this.page2SelectAllButton = new ValleLia.Forms.Controls.FlatButton();
      this.page2DownButton = new ValleLia.Forms.Controls.FlatButton();
      this.page2UpButton = new ValleLia.Forms.Controls.FlatButton();
      this.page2ClearAllButton = new ValleLia.Forms.Controls.FlatButton();
      this.page2EditButton = new ValleLia.Forms.Controls.FlatButton();
      this.page2DeleteButton = new ValleLia.Forms.Controls.FlatButton();
      this.tabPage3 = new System.Windows.Forms.TabPage();
      this.page3CopyButton = new ValleLia.Forms.Controls.FlatButton();
      this.page3AddButton = new ValleLia.Forms.Controls.SplitFlatButton();
      this.page3MinusButton = new ValleLia.Forms.Controls.FlatButton();
      this.page3PlusButton = new ValleLia.Forms.Controls.FlatButton();
      this.page3TreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeViewEx();
      this.page3SelectAllButton = new ValleLia.Forms.Controls.FlatButton();
      this.page3DownButton = new ValleLia.Forms.Controls.FlatButton();
      this.page3UpButton = new ValleLia.Forms.Controls.FlatButton();
      this.page3ClearAllButton = new ValleLia.Forms.Controls.FlatButton();
      this.page3EditButton = new ValleLia.Forms.Controls.FlatButton();
      this.page3DeleteButton = new ValleLia.Forms.Controls.FlatButton();
      this.enabledCheckBox = new System.Windows.Forms.CheckBox();
      this.modeTabControl.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.contextMenuStrip.SuspendLayout();
      this.tabPage2.SuspendLayout();
      this.tabPage3.SuspendLayout();
      this.SuspendLayout();
      // 
      // modeTabControl
      // 
      resources.ApplyResources(this.modeTabControl, "modeTabControl");
      this.modeTabControl.Controls.Add(this.tabPage1);
      this.modeTabControl.Controls.Add(this.tabPage2);
      this.modeTabControl.Controls.Add(this.tabPage3);
      this.modeTabControl.Name = "modeTabControl";
      this.modeTabControl.SelectedIndex = 0;
      // 
      // tabPage1
      // 
      this.tabPage1.Controls.Add(this.page1CopyButton);
      this.tabPage1.Controls.Add(this.page1AddButton);
      this.tabPage1.Controls.Add(this.page1MinusButton);
      this.tabPage1.Controls.Add(this.page1PlusButton);
      this.tabPage1.Controls.Add(this.page1TreeView);
      this.tabPage1.Controls.Add(this.page1DownButton);
      this.tabPage1.Controls.Add(this.page1UpButton);
      this.tabPage1.Controls.Add(this.page1EditButton);
      this.tabPage1.Controls.Add(this.page1DeleteButton);
      this.tabPage1.Controls.Add(this.page1ClearAllButton);
      this.tabPage1.Controls.Add(this.page1SelectAllButton);
      resources.ApplyResources(this.tabPage1, "tabPage1");
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.UseVisualStyleBackColor = true;
      // 
      // page1CopyButton
      // 
      resources.ApplyResources(this.page1CopyButton, "page1CopyButton");
      this.page1CopyButton.FlatStyle = false;
      this.page1CopyButton.Name = "page1CopyButton";
      this.page1CopyButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page1CopyButton.ButtonClick += new System.EventHandler(this.CopyButton_ButtonClick);
      // 
      // page1AddButton
      // 
      resources.ApplyResources(this.page1AddButton, "page1AddButton");
      this.page1AddButton.FlatStyle = false;
      this.page1AddButton.HelpTopic = null;
      this.page1AddButton.Name = "page1AddButton";
      this.page1AddButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Right;
      this.page1AddButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
      // 
      // page1MinusButton
      // 
      this.page1MinusButton.ButtonImageKey = "FolderMinus";
      this.page1MinusButton.FlatStyle = false;
      resources.ApplyResources(this.page1MinusButton, "page1MinusButton");
      this.page1MinusButton.Name = "page1MinusButton";
      this.page1MinusButton.ShowImage = true;
      this.page1MinusButton.ShowText = false;
      this.page1MinusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page1MinusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      // 
      // page1PlusButton
      // 
      this.page1PlusButton.ButtonImageKey = "FolderPlus";
      this.page1PlusButton.FlatStyle = false;
      resources.ApplyResources(this.page1PlusButton, "page1PlusButton");
      this.page1PlusButton.Name = "page1PlusButton";
      this.page1PlusButton.ShowImage = true;
      this.page1PlusButton.ShowText = false;
      this.page1PlusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page1PlusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      // 
      // page1TreeView
      // 
      this.page1TreeView.AllowDrop = true;
      resources.ApplyResources(this.page1TreeView, "page1TreeView");
      this.page1TreeView.CanDragRightOfLabelByDragDrop = true;
      this.page1TreeView.CheckAllButton = this.page1SelectAllButton;
      this.page1TreeView.CollapseAllButton = this.page1MinusButton;
      this.page1TreeView.ContextMenuStrip = this.contextMenuStrip;
      this.page1TreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
      this.page1TreeView.EnabledDisplayLineByDragDrop = true;
      this.page1TreeView.EnabledRowsMoveInsertByDragDrop = true;
      this.page1TreeView.ExpandAllButton = this.page1PlusButton;
      this.page1TreeView.HideSelection = false;
      this.page1TreeView.KeepSelectAfterCollapseAll = true;
      this.page1TreeView.Name = "page1TreeView";
      this.page1TreeView.RowsDownButton = this.page1DownButton;
      this.page1TreeView.RowsUpButton = this.page1UpButton;
      this.page1TreeView.UncheckAllButton = this.page1ClearAllButton;
      this.page1TreeView.RowsMoveStart += new ValleLia.Forms.Controls.TreeViewRowsMoveStartEventHandler(this.TreeView_RowsMoveStart);
      this.page1TreeView.AfterCollapseAll += new System.EventHandler(this.TreeView_AfterCollapseAll);
      this.page1TreeView.AfterExpandAll += new System.EventHandler(this.TreeView_AfterExpandAll);
      this.page1TreeView.CheckBoxClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_CheckBoxClick);
      this.page1TreeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.TreeView_DrawNode);
      this.page1TreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
      this.page1TreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_NodeMouseDoubleClick);
      // 
      // page1SelectAllButton
      // 
      resources.ApplyResources(this.page1SelectAllButton, "page1SelectAllButton");
      this.page1SelectAllButton.FlatStyle = false;
      this.page1SelectAllButton.Name = "page1SelectAllButton";
      this.page1SelectAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page1SelectAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      // 
      // contextMenuStrip
      // 
      this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem,
            this.editToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.deleteToolStripMenuItem});
      this.contextMenuStrip.Name = "contextMenuStrip";
      resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
      this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip_Opening);
      // 
      // addToolStripMenuItem
      // 
      this.addToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addTabToolStripMenuItem});
      this.addToolStripMenuItem.Name = "addToolStripMenuItem";
      resources.ApplyResources(this.addToolStripMenuItem, "addToolStripMenuItem");
      this.addToolStripMenuItem.Click += new System.EventHandler(this.AddToolStripMenuItem_Click);
      // 
      // addTabToolStripMenuItem
      // 
      this.addTabToolStripMenuItem.Name = "addTabToolStripMenuItem";
      resources.ApplyResources(this.addTabToolStripMenuItem, "addTabToolStripMenuItem");
      this.addTabToolStripMenuItem.Click += new System.EventHandler(this.AddTabToolStripMenuItem_Click);
      // 
      // editToolStripMenuItem
      // 
      this.editToolStripMenuItem.Name = "editToolStripMenuItem";
      resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
      this.editToolStripMenuItem.Click += new System.EventHandler(this.EditToolStripMenuItem_Click);
      // 
      // copyToolStripMenuItem
      // 
      this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
      resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
      this.copyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItem_Click);
      // 
      // deleteToolStripMenuItem
      // 
      this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
      resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
      this.deleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItem_Click);
      // 
      // page1DownButton
      // 
      this.page1DownButton.ButtonImageKey = "ArrowDown";
      this.page1DownButton.FlatStyle = false;
      resources.ApplyResources(this.page1DownButton, "page1DownButton");
      this.page1DownButton.Name = "page1DownButton";
      this.page1DownButton.ShowImage = true;
      this.page1DownButton.ShowText = false;
      // 
      // page1UpButton
      // 
      this.page1UpButton.ButtonImageKey = "ArrowUp";
      this.page1UpButton.FlatStyle = false;
      resources.ApplyResources(this.page1UpButton, "page1UpButton");
      this.page1UpButton.Name = "page1UpButton";
      this.page1UpButton.ShowImage = true;
      this.page1UpButton.ShowText = false;
      // 
      // page1ClearAllButton
      // 
      resources.ApplyResources(this.page1ClearAllButton, "page1ClearAllButton");
      this.page1ClearAllButton.FlatStyle = false;
      this.page1ClearAllButton.Name = "page1ClearAllButton";
      this.page1ClearAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page1ClearAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      // 
      // page1EditButton
      // 
      resources.ApplyResources(this.page1EditButton, "page1EditButton");
      this.page1EditButton.FlatStyle = false;
      this.page1EditButton.Name = "page1EditButton";
      this.page1EditButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page1EditButton.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
      // 
      // page1DeleteButton
      // 
      resources.ApplyResources(this.page1DeleteButton, "page1DeleteButton");
      this.page1DeleteButton.FlatStyle = false;
      this.page1DeleteButton.Name = "page1DeleteButton";
      this.page1DeleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page1DeleteButton.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
      // 
      // tabPage2
      // 
      this.tabPage2.Controls.Add(this.page2CopyButton);
      this.tabPage2.Controls.Add(this.page2AddButton);
      this.tabPage2.Controls.Add(this.page2MinusButton);
      this.tabPage2.Controls.Add(this.page2PlusButton);
      this.tabPage2.Controls.Add(this.page2TreeView);
      this.tabPage2.Controls.Add(this.page2DownButton);
      this.tabPage2.Controls.Add(this.page2UpButton);
      this.tabPage2.Controls.Add(this.page2EditButton);
      this.tabPage2.Controls.Add(this.page2DeleteButton);
      this.tabPage2.Controls.Add(this.page2ClearAllButton);
      this.tabPage2.Controls.Add(this.page2SelectAllButton);
      resources.ApplyResources(this.tabPage2, "tabPage2");
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.UseVisualStyleBackColor = true;
      // 
      // page2CopyButton
      // 
      resources.ApplyResources(this.page2CopyButton, "page2CopyButton");
      this.page2CopyButton.FlatStyle = false;
      this.page2CopyButton.Name = "page2CopyButton";
      this.page2CopyButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page2CopyButton.ButtonClick += new System.EventHandler(this.CopyButton_ButtonClick);
      // 
      // page2AddButton
      // 
      resources.ApplyResources(this.page2AddButton, "page2AddButton");
      this.page2AddButton.FlatStyle = false;
      this.page2AddButton.HelpTopic = null;
      this.page2AddButton.Name = "page2AddButton";
      this.page2AddButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Right;
      this.page2AddButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
      // 
      // page2MinusButton
      // 
      this.page2MinusButton.ButtonImageKey = "FolderMinus";
      this.page2MinusButton.FlatStyle = false;
      resources.ApplyResources(this.page2MinusButton, "page2MinusButton");
      this.page2MinusButton.Name = "page2MinusButton";
      this.page2MinusButton.ShowImage = true;
      this.page2MinusButton.ShowText = false;
      this.page2MinusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page2MinusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      // 
      // page2PlusButton
      // 
      this.page2PlusButton.ButtonImageKey = "FolderPlus";
      this.page2PlusButton.FlatStyle = false;
      resources.ApplyResources(this.page2PlusButton, "page2PlusButton");
      this.page2PlusButton.Name = "page2PlusButton";
      this.page2PlusButton.ShowImage = true;
      this.page2PlusButton.ShowText = false;
      this.page2PlusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page2PlusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      // 
      // page2TreeView
      // 
      this.page2TreeView.AllowDrop = true;
      resources.ApplyResources(this.page2TreeView, "page2TreeView");
      this.page2TreeView.CanDragRightOfLabelByDragDrop = true;
      this.page2TreeView.CheckAllButton = this.page2SelectAllButton;
      this.page2TreeView.CollapseAllButton = this.page2MinusButton;
      this.page2TreeView.ContextMenuStrip = this.contextMenuStrip;
      this.page2TreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
      this.page2TreeView.EnabledDisplayLineByDragDrop = true;
      this.page2TreeView.EnabledRowsMoveInsertByDragDrop = true;
      this.page2TreeView.ExpandAllButton = this.page2PlusButton;
      this.page2TreeView.HideSelection = false;
      this.page2TreeView.KeepSelectAfterCollapseAll = true;
      this.page2TreeView.Name = "page2TreeView";
      this.page2TreeView.RowsDownButton = this.page2DownButton;
      this.page2TreeView.RowsUpButton = this.page2UpButton;
      this.page2TreeView.UncheckAllButton = this.page2ClearAllButton;
      this.page2TreeView.RowsMoveStart += new ValleLia.Forms.Controls.TreeViewRowsMoveStartEventHandler(this.TreeView_RowsMoveStart);
      this.page2TreeView.AfterCollapseAll += new System.EventHandler(this.TreeView_AfterCollapseAll);
      this.page2TreeView.AfterExpandAll += new System.EventHandler(this.TreeView_AfterExpandAll);
      this.page2TreeView.CheckBoxClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_CheckBoxClick);
      this.page2TreeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.TreeView_DrawNode);
      this.page2TreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
      this.page2TreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_NodeMouseDoubleClick);
      // 
      // page2SelectAllButton
      // 
      resources.ApplyResources(this.page2SelectAllButton, "page2SelectAllButton");
      this.page2SelectAllButton.FlatStyle = false;
      this.page2SelectAllButton.Name = "page2SelectAllButton";
      this.page2SelectAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page2SelectAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      // 
      // page2DownButton
      // 
      this.page2DownButton.ButtonImageKey = "ArrowDown";
      this.page2DownButton.FlatStyle = false;
      resources.ApplyResources(this.page2DownButton, "page2DownButton");
      this.page2DownButton.Name = "page2DownButton";
      this.page2DownButton.ShowImage = true;
      this.page2DownButton.ShowText = false;
      // 
      // page2UpButton
      // 
      this.page2UpButton.ButtonImageKey = "ArrowUp";
      this.page2UpButton.FlatStyle = false;
      resources.ApplyResources(this.page2UpButton, "page2UpButton");
      this.page2UpButton.Name = "page2UpButton";
      this.page2UpButton.ShowImage = true;
      this.page2UpButton.ShowText = false;
      // 
      // page2ClearAllButton
      // 
      resources.ApplyResources(this.page2ClearAllButton, "page2ClearAllButton");
      this.page2ClearAllButton.FlatStyle = false;
      this.page2ClearAllButton.Name = "page2ClearAllButton";
      this.page2ClearAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page2ClearAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      // 
      // page2EditButton
      // 
      resources.ApplyResources(this.page2EditButton, "page2EditButton");
      this.page2EditButton.FlatStyle = false;
      this.page2EditButton.Name = "page2EditButton";
      this.page2EditButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page2EditButton.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
      // 
      // page2DeleteButton
      // 
      resources.ApplyResources(this.page2DeleteButton, "page2DeleteButton");
      this.page2DeleteButton.FlatStyle = false;
      this.page2DeleteButton.Name = "page2DeleteButton";
      this.page2DeleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page2DeleteButton.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
      // 
      // tabPage3
      // 
      this.tabPage3.Controls.Add(this.page3CopyButton);
      this.tabPage3.Controls.Add(this.page3AddButton);
      this.tabPage3.Controls.Add(this.page3MinusButton);
      this.tabPage3.Controls.Add(this.page3PlusButton);
      this.tabPage3.Controls.Add(this.page3TreeView);
      this.tabPage3.Controls.Add(this.page3DownButton);
      this.tabPage3.Controls.Add(this.page3UpButton);
      this.tabPage3.Controls.Add(this.page3EditButton);
      this.tabPage3.Controls.Add(this.page3DeleteButton);
      this.tabPage3.Controls.Add(this.page3ClearAllButton);
      this.tabPage3.Controls.Add(this.page3SelectAllButton);
      resources.ApplyResources(this.tabPage3, "tabPage3");
      this.tabPage3.Name = "tabPage3";
      this.tabPage3.UseVisualStyleBackColor = true;
      // 
      // page3CopyButton
      // 
      resources.ApplyResources(this.page3CopyButton, "page3CopyButton");
      this.page3CopyButton.FlatStyle = false;
      this.page3CopyButton.Name = "page3CopyButton";
      this.page3CopyButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page3CopyButton.ButtonClick += new System.EventHandler(this.CopyButton_ButtonClick);
      // 
      // page3AddButton
      // 
      resources.ApplyResources(this.page3AddButton, "page3AddButton");
      this.page3AddButton.FlatStyle = false;
      this.page3AddButton.HelpTopic = null;
      this.page3AddButton.Name = "page3AddButton";
      this.page3AddButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Right;
      this.page3AddButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
      // 
      // page3MinusButton
      // 
      this.page3MinusButton.ButtonImageKey = "FolderMinus";
      this.page3MinusButton.FlatStyle = false;
      resources.ApplyResources(this.page3MinusButton, "page3MinusButton");
      this.page3MinusButton.Name = "page3MinusButton";
      this.page3MinusButton.ShowImage = true;
      this.page3MinusButton.ShowText = false;
      this.page3MinusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page3MinusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      // 
      // page3PlusButton
      // 
      this.page3PlusButton.ButtonImageKey = "FolderPlus";
      this.page3PlusButton.FlatStyle = false;
      resources.ApplyResources(this.page3PlusButton, "page3PlusButton");
      this.page3PlusButton.Name = "page3PlusButton";
      this.page3PlusButton.ShowImage = true;
      this.page3PlusButton.ShowText = false;
      this.page3PlusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page3PlusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      // 
      // page3TreeView
      // 
      this.page3TreeView.AllowDrop = true;
      resources.ApplyResources(this.page3TreeView, "page3TreeView");
      this.page3TreeView.CanDragRightOfLabelByDragDrop = true;
      this.page3TreeView.CheckAllButton = this.page3SelectAllButton;
      this.page3TreeView.CollapseAllButton = this.page3MinusButton;
      this.page3TreeView.ContextMenuStrip = this.contextMenuStrip;
      this.page3TreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
      this.page3TreeView.EnabledDisplayLineByDragDrop = true;
      this.page3TreeView.EnabledRowsMoveInsertByDragDrop = true;
      this.page3TreeView.ExpandAllButton = this.page3PlusButton;
      this.page3TreeView.HideSelection = false;
      this.page3TreeView.KeepSelectAfterCollapseAll = true;
      this.page3TreeView.Name = "page3TreeView";
      this.page3TreeView.RowsDownButton = this.page3DownButton;
      this.page3TreeView.RowsUpButton = this.page3UpButton;
      this.page3TreeView.UncheckAllButton = this.page3ClearAllButton;
      this.page3TreeView.RowsMoveStart += new ValleLia.Forms.Controls.TreeViewRowsMoveStartEventHandler(this.TreeView_RowsMoveStart);
      this.page3TreeView.AfterCollapseAll += new System.EventHandler(this.TreeView_AfterCollapseAll);
      this.page3TreeView.AfterExpandAll += new System.EventHandler(this.TreeView_AfterExpandAll);
      this.page3TreeView.CheckBoxClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_CheckBoxClick);
      this.page3TreeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.TreeView_DrawNode);
      this.page3TreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
      this.page3TreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_NodeMouseDoubleClick);
      // 
      // page3SelectAllButton
      // 
      resources.ApplyResources(this.page3SelectAllButton, "page3SelectAllButton");
      this.page3SelectAllButton.FlatStyle = false;
      this.page3SelectAllButton.Name = "page3SelectAllButton";
      this.page3SelectAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page3SelectAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      // 
      // page3DownButton
      // 
      this.page3DownButton.ButtonImageKey = "ArrowDown";
      this.page3DownButton.FlatStyle = false;
      resources.ApplyResources(this.page3DownButton, "page3DownButton");
      this.page3DownButton.Name = "page3DownButton";
      this.page3DownButton.ShowImage = true;
      this.page3DownButton.ShowText = false;
      // 
      // page3UpButton
      // 
      this.page3UpButton.ButtonImageKey = "ArrowUp";
      this.page3UpButton.FlatStyle = false;
      resources.ApplyResources(this.page3UpButton, "page3UpButton");
      this.page3UpButton.Name = "page3UpButton";
      this.page3UpButton.ShowImage = true;
      this.page3UpButton.ShowText = false;
      // 
      // page3ClearAllButton
      // 
      resources.ApplyResources(this.page3ClearAllButton, "page3ClearAllButton");
      this.page3ClearAllButton.FlatStyle = false;
      this.page3ClearAllButton.Name = "page3ClearAllButton";
      this.page3ClearAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page3ClearAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      // 
      // page3EditButton
      // 
      resources.ApplyResources(this.page3EditButton, "page3EditButton");
      this.page3EditButton.FlatStyle = false;
      this.page3EditButton.Name = "page3EditButton";
      this.page3EditButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page3EditButton.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
      // 
      // page3DeleteButton
      // 
      resources.ApplyResources(this.page3DeleteButton, "page3DeleteButton");
      this.page3DeleteButton.FlatStyle = false;
      this.page3DeleteButton.Name = "page3DeleteButton";
      this.page3DeleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
      this.page3DeleteButton.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
      // 
      // enabledCheckBox
      // 
      resources.ApplyResources(this.enabledCheckBox, "enabledCheckBox");
      this.enabledCheckBox.Name = "enabledCheckBox";
      this.enabledCheckBox.UseVisualStyleBackColor = true;
      this.enabledCheckBox.CheckedChanged += new System.EventHandler(this.EnabledCheckBox_CheckedChanged);
      // 
      // CustomRibbonSettingPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.enabledCheckBox);
      this.Controls.Add(this.modeTabControl);
      this.Name = "CustomRibbonSettingPanel";
      this.modeTabControl.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.contextMenuStrip.ResumeLayout(false);
      this.tabPage2.ResumeLayout(false);
      this.tabPage3.ResumeLayout(false);
      this.ResumeLayout(false);

		}
    #endregion

    /// <summary>
    /// Its Checked state enables or disables the whole tab control and is stored under the
    /// "RibbonItem.Hide.Enabled" key.
    /// </summary>
    private CheckBox enabledCheckBox;

    #endregion

    /// <summary>
    /// Maps the visible page to its tree by index. This works only because the pages keep their
    /// designer order, and with the electric option page3TreeView is the only tree left.
    /// </summary>
    private ThreeStateCheckTreeViewEx CurrentTreeView
		{
			get
			{
				if (Info.ElectricOption)
				{
					return page3TreeView;
				}
				else if (modeTabControl.SelectedIndex == 2)
				{
					return page3TreeView;
				}
				else if (modeTabControl.SelectedIndex == 1)
				{
					return page2TreeView;
				}

				return page1TreeView;
			}
		}

		/// <summary>
		/// This is null when the current tree has no selection, so callers check it before they use
		/// it.
		/// </summary>
		private TreeNode SelectedNode
		{
			get
			{
				return this.CurrentTreeView.SelectedNode;
			}
		}

		#region ILocalSettingsPanel メンバ

		public virtual void ImportSettings(LocalSettingsData data)
		{
			// Drawing stays suspended and the wait cursor stays up while all three trees are
			// rebuilt. Both are restored at the end.
			Windows.SuspendDrawing(this);

			Cursor cursor = Cursor.Current;
			Cursor.Current = ValleLia.Application.Cursors["WaitCursor"];

			// The order matters here. System nodes must exist first so AddCustomRibbon can find
			// tabs by name, and every node must exist before SetCheckBox builds its per-group
			// keys.
			this.AddSystemRibbon(ValleLia.Application.MainForm.GetSystemRibbonInfo());
			this.AddCustomRibbon(data.CustomRibbonInfo);
			this.SetCheckBox(data.LocalSettings);

			this.page1TreeView.ExpandAll();
			this.page2TreeView.ExpandAll();
			this.page3TreeView.ExpandAll();

			// Selecting the first root node raises AfterSelect, which sets up the button states
			// for each page.
			if (this.page1TreeView.Nodes.Count > 0)
			{
				this.page1TreeView.SelectedNode = this.page1TreeView.Nodes[0];
			}

			if (this.page2TreeView.Nodes.Count > 0)
			{
				this.page2TreeView.SelectedNode = this.page2TreeView.Nodes[0];
			}

			if (this.page3TreeView.Nodes.Count > 0)
			{
				this.page3TreeView.SelectedNode = this.page3TreeView.Nodes[0];
			}

			Cursor.Current = cursor;

			Windows.ResumeDrawing(this, false);
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			// Custom ribbon data must be gathered before the check boxes. GetCustomRibbon renames
			// custom nodes to their final unique names, and GetCheckBox then builds its keys from
			// those same names, so the saved hide flags match the saved layout.
			this.GetCustomRibbon(data.CustomRibbonInfo);
			this.GetCheckBox(data.LocalSettings);

			status.ExportCustomRibbonInfo = true;
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		#endregion

		/// <summary>
		/// A node is treated as custom only by its Name prefix. Image index and Tag are not
		/// checked.
		/// </summary>
		private bool IsCustom(TreeNode node)
		{
			return node.Name.StartsWith("Custom.");
		}

		/// <summary>
		/// Rebuilds one tree from scratch. The tab named "BETA" is skipped, and each node is
		/// inserted at the position stored in the ribbon info rather than appended.
		/// </summary>
		private void AddSystemRibbon(ThreeStateCheckTreeViewEx treeView, RibbonInfo.Mode mode)
		{
			treeView.Nodes.Clear();

			foreach (RibbonInfo.Tab tab in mode.Tabs)
			{
				if (tab.Name == "BETA")
				{
					continue;
				}

				TreeNode tabNode = new TreeNode();
				tabNode.Text = tab.Text;
				tabNode.Name = tab.Name;
				tabNode.ImageIndex = 0;
				tabNode.SelectedImageIndex = 0;
				tabNode.BackColor = Color.AliceBlue;
				int tabIdx = tab.Index;
				treeView.Nodes.Insert(tabIdx, tabNode);

				foreach (RibbonInfo.Group group in tab.Groups)
				{
					TreeNode groupNode = new TreeNode();
					groupNode.Text = group.Text;
					groupNode.Name = group.Name;
					groupNode.ImageIndex = 1;
					groupNode.SelectedImageIndex = 1;
					groupNode.BackColor = Color.AliceBlue;
					int groupIdx = group.Index;
					tabNode.Nodes.Insert(groupIdx, groupNode);
				}
			}
		}

		private void AddSystemRibbon(RibbonInfo info)
		{
			if (!Info.ElectricOption)
			{
				RibbonInfo.Mode mode;

				mode = info.Modes[0];
				this.AddSystemRibbon(page1TreeView, mode);

				mode = info.Modes[1];
				this.AddSystemRibbon(page2TreeView, mode);
			}

			RibbonInfo.Mode mode2 = info.Modes[2];
			this.AddSystemRibbon(page3TreeView, mode2);
		}

		/// <summary>
		/// Merges stored custom items into a tree that already holds the system nodes. Find matches
		/// node names on the top level only. A stored system tab name finds the existing tab, so
		/// its custom groups are inserted among the system groups. A custom tab is stored without
		/// the "Custom." prefix, so it normally finds nothing and a new custom tab is created at
		/// its saved index.
		/// </summary>
		private void AddCustomRibbon(ThreeStateCheckTreeViewEx treeView, RibbonInfo.Mode mode)
		{
			foreach (RibbonInfo.Tab tab in mode.Tabs)
			{
				string name = tab.Name;

				TreeNode[] tabTreeNodes = treeView.Nodes.Find(name, false);
				TreeNode tabNode = tabTreeNodes.Length > 0 ? tabTreeNodes[0] : null;

				if (tabNode == null)
				{
					tabNode = this.CreateCustomTab(tab.Text, tab.Name);
					int tabIdx = tab.Index;
					treeView.Nodes.Insert(tabIdx, tabNode);
				}

				foreach (RibbonInfo.Group group in tab.Groups)
				{
					string groupName = group.Name;
					string groupText = group.Text;

					TreeNode groupNode = this.CreateCustomGroup(groupText, groupName, group.GetButtons());
					int groupIdx = group.Index;
					tabNode.Nodes.Insert(groupIdx, groupNode);
				}
			}
		}

		private void AddCustomRibbon(RibbonInfo info)
		{
			if (!Info.ElectricOption)
			{
				RibbonInfo.Mode mode;

				mode = info.Modes[0];
				this.AddCustomRibbon(page1TreeView, mode);

				mode = info.Modes[1];
				this.AddCustomRibbon(page2TreeView, mode);
			}

			RibbonInfo.Mode mode2 = info.Modes[2];
			this.AddCustomRibbon(page3TreeView, mode2);
		}

		/// <summary>
		/// Rebuilds mode.Tabs from the tree. Indexes count every tab and group, system ones
		/// included, so each saved position can be replayed by AddCustomRibbon. Only custom groups
		/// are saved. A tab is kept if it is itself custom or holds at least one custom group.
		/// </summary>
		private void GetCustomRibbon(ThreeStateCheckTreeViewEx treeView, RibbonInfo.Mode mode)
		{
			mode.Tabs.Clear();

			int tabIndex = 0;
			StringCollection tabNames = new StringCollection();
			foreach (TreeNode tabNode in treeView.Nodes)
			{
				RibbonInfo.Tab tab = new RibbonInfo.Tab();
				tab.Index = tabIndex;
				tab.Text = tabNode.Text;

				if (this.IsCustom(tabNode))
				{
					// Custom tab names are made distinct among the custom tabs already seen in
					// this mode. The node is renamed to match, so later exports and GetCheckBox
					// see the same name.
					string uniqueName = StringConvert.GetUniqueName(tabNode.Text, tabNames);

					tab.Name = uniqueName;
					tabNames.Add(uniqueName);
					tabNode.Name = "Custom." + tab.Name;
				}
				else
				{
					tab.Name = tabNode.Name;
				}

				int groupIndex = 0;
				StringCollection groupNames = new StringCollection();
				foreach (TreeNode groupNode in tabNode.Nodes)
				{
					if (this.IsCustom(groupNode))
					{
						RibbonInfo.Group group = new RibbonInfo.Group();
						group.Index = groupIndex;
						group.Text = groupNode.Text;

						// Group names need to be unique only within their own tab, because
						// groupNames is reset for each tab.
						string uniqueName = StringConvert.GetUniqueName(groupNode.Text, groupNames);

						group.Name = uniqueName;
						groupNames.Add(uniqueName);
						groupNode.Name = "Custom." + group.Name;

						// A custom group without a button list is still saved, just with no
						// buttons set.
						List<RibbonInfo.Button> buttons = groupNode.Tag as List<RibbonInfo.Button>;
						if (buttons != null)
						{
							group.SetButtons(buttons);
						}

						tab.Groups.Add(group);
					}

					groupIndex++;
				}

				if (tabNode.ImageIndex == 2 || tab.Groups.Count > 0)
				{
					mode.Tabs.Add(tab);
				}

				tabIndex++;
			}
		}

		private void GetCustomRibbon(RibbonInfo info)
		{
			if (!Info.ElectricOption)
			{
				RibbonInfo.Mode mode;

				mode = info.Modes[0];
				this.GetCustomRibbon(page1TreeView, mode);

				mode = info.Modes[1];
				this.GetCustomRibbon(page2TreeView, mode);
			}

			RibbonInfo.Mode mode2 = info.Modes[2];
			this.GetCustomRibbon(page3TreeView, mode2);
		}

		/// <summary>
		/// A stored true means the group is hidden, so its box is unchecked. For example, mode 2,
		/// tab "Home" and group "Custom.Foo" read the key "RibbonItem.Hide.2.Home.Custom.Foo". The
		/// enabled box is set again on every call from the same key.
		/// </summary>
		private void SetCheckBox(ThreeStateCheckTreeViewEx treeView, int mode, SettingsProvider settings)
		{
			this.enabledCheckBox.Checked = settings.get_Boolean("RibbonItem.Hide.Enabled");

			foreach (TreeNode tabNode in treeView.Nodes)
			{
				foreach (TreeNode groupNode in tabNode.Nodes)
				{
					string key = string.Format("RibbonItem.Hide.{0}.{1}.{2}", mode, tabNode.Name, groupNode.Name);
					bool b = settings.get_Boolean(key) ? false : true;
					treeView.SetCheckBox(groupNode, b);
				}
			}
		}

		private void SetCheckBox(SettingsProvider settings)
		{
			if (!Info.ElectricOption)
			{
				this.SetCheckBox(page1TreeView, 0, settings);
				this.SetCheckBox(page2TreeView, 1, settings);
			}

			this.SetCheckBox(page3TreeView, 2, settings);
		}

		/// <summary>
		/// This is the inverse of SetCheckBox. It writes true for every group whose box is not
		/// checked in the tree's three-state view, whether the group is system or custom.
		/// </summary>
		private void GetCheckBox(ThreeStateCheckTreeViewEx treeView, int mode, SettingsProvider settings)
		{
			foreach (TreeNode tabNode in treeView.Nodes)
			{
				foreach (TreeNode groupGroup in tabNode.Nodes)
				{
					string key = string.Format("RibbonItem.Hide.{0}.{1}.{2}", mode, tabNode.Name, groupGroup.Name);
					settings.set_Boolean(key, !treeView.IsCheckBoxChecked(groupGroup));
				}
			}
		}

		private void GetCheckBox(SettingsProvider settings)
		{
			const string Key = "RibbonItem.Hide.Enabled";
			settings.set_Boolean(Key, this.enabledCheckBox.Checked);

			this.GetCheckBox(page1TreeView, 0, settings);
			this.GetCheckBox(page2TreeView, 1, settings);
			this.GetCheckBox(page3TreeView, 2, settings);
		}

		/// <summary>
		/// The name may be empty. GetCustomRibbon gives the tab its real unique name at export.
		/// </summary>
		private TreeNode CreateCustomTab(string text, string name)
		{
			TreeNode tabNode = new TreeNode();
			tabNode.Text = text;
			tabNode.Name = "Custom." + name;
			tabNode.ImageIndex = 2;
			tabNode.SelectedImageIndex = 2;

			return tabNode;
		}

		/// <summary>
		/// New groups start checked, which means visible. Tag holds the group's button list, which
		/// export and copy read back.
		/// </summary>
		private TreeNode CreateCustomGroup(string text, string name, List<RibbonInfo.Button> buttons)
		{
			TreeNode groupNode = new TreeNode();
			groupNode.Text = text;
			groupNode.Name = "Custom." + name;
			groupNode.ImageIndex = 3;
			groupNode.SelectedImageIndex = 3;
			groupNode.Tag = buttons;
			groupNode.Checked = true;

			return groupNode;
		}

		/// <summary>
		/// Finds the buttons on the current page by their name suffixes. Add needs only a
		/// selection, while Edit, Delete and Copy need a selected custom node.
		/// </summary>
		private void EnableButtons()
		{
			TreeNode selectedNode = this.SelectedNode;
			bool isCustom = (selectedNode != null) ? this.IsCustom(selectedNode) : false;

			foreach (Control control in this.CurrentTreeView.Parent.Controls)
			{
				if (control.Name.EndsWith("AddButton"))
				{
					SplitFlatButton button = control as SplitFlatButton;
					if (button != null)
					{
						button.ButtonEnabled = (selectedNode != null);
					}
				}
				else if (control.Name.EndsWith("EditButton"))
				{
					control.Enabled = isCustom;
				}
				else if (control.Name.EndsWith("DeleteButton"))
				{
					control.Enabled = isCustom;
				}
				else if (control.Name.EndsWith("CopyButton"))
				{
					if (selectedNode != null)
					{
						control.Enabled = isCustom;
					}
					else
					{
						control.Enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Appends a new custom tab to the end of the tree for the named mode. Only groups with a
		/// button list are rebuilt and kept, each filtered against the target mode's commands. It
		/// returns null if no page has that text.
		/// </summary>
		private TreeNode CopyTab(TreeNode sourceNode, string destModeName)
		{
			ThreeStateCheckTreeViewEx treeView = this.GetTreeView(destModeName);

			if (treeView != null)
			{
				bool toElectricMode = (treeView == page3TreeView);

				string name = "";
				string text = sourceNode.Text;

				TreeNode tabNode = this.CreateCustomTab(text, name);

				foreach (TreeNode groupNode in sourceNode.Nodes)
				{
					TreeNode newGroup = this.RebuildCustomGroup(groupNode, toElectricMode);
					if (newGroup != null)
					{
						tabNode.Nodes.Add(newGroup);

						// After the new group is in place, its own Checked value is fed back into
						// the tree's check state so the copy keeps the source's visibility.
						treeView.SetCheckBox(newGroup, newGroup.Checked);
					}
				}

				treeView.Nodes.Add(tabNode);
				tabNode.Expand();

				return tabNode;
			}

			return null;
		}

		/// <summary>
		/// Copies a group into the chosen tab, whatever tree that tab is in. It returns null if the
		/// tab is missing or detached, or if the source group has no button list.
		/// </summary>
		private TreeNode CopyGroup(TreeNode sourceNode, TreeNode destRibbonTabNode)
		{
			if (destRibbonTabNode != null)
			{
				if (destRibbonTabNode.TreeView != null && destRibbonTabNode.TreeView is ThreeStateCheckTreeViewEx)
				{
					bool toElectricMode = (destRibbonTabNode.TreeView == page3TreeView);

					TreeNode newNode = this.RebuildCustomGroup(sourceNode, toElectricMode);
					if (newNode != null)
					{
						destRibbonTabNode.Nodes.Add(newNode);

						((ThreeStateCheckTreeViewEx)destRibbonTabNode.TreeView).SetCheckBox(newNode, newNode.Checked);

						return newNode;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Finds a tree by the page caption shown to the user, which is also what the copy dialog
		/// returns as the mode name.
		/// </summary>
		private ThreeStateCheckTreeViewEx GetTreeView(string modeName)
		{
			foreach (TabPage page in this.modeTabControl.TabPages)
			{
				if (page.Text == modeName)
				{
					if (Info.ElectricOption)
					{
						return page3TreeView;
					}
					else
					{
						int tabIndex = this.modeTabControl.TabPages.IndexOf(page);

						if (tabIndex == 2)
						{
							return page3TreeView;
						}
						else if (tabIndex == 1)
						{
							return page2TreeView;
						}

						return page1TreeView;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The group's Text is also used as its name. GetCustomRibbon replaces that name with a
		/// unique one at export. The Checked state is carried over from the source.
		/// </summary>
		private TreeNode RebuildCustomGroup(TreeNode groupNode, bool toElectricMode)
		{
			List<RibbonInfo.Button> oldButtons = groupNode.Tag as List<RibbonInfo.Button>;

			if (oldButtons != null)
			{
				List<RibbonInfo.Button> newButtons = new List<RibbonInfo.Button>();

				foreach (RibbonInfo.Button oldButtonInfo in oldButtons)
				{
					RibbonInfo.Button button = this.RebuildRibbonInfoButton(oldButtonInfo, toElectricMode);
					if (button != null)
					{
						newButtons.Add(button);
					}
				}

				TreeNode newNode = this.CreateCustomGroup(groupNode.Text, groupNode.Text, newButtons);
				newNode.Checked = groupNode.Checked;

				return newNode;
			}

			return null;
		}

		/// <summary>
		/// Works on a clone, so the source group's buttons are left unchanged. Example: a button
		/// whose ID is missing in the target table and whose menu holds a separator, a valid item
		/// and a missing item comes back with an empty ID, the separator and the valid item. A
		/// button with neither a valid ID nor any menu items returns null and is dropped.
		/// </summary>
		private RibbonInfo.Button RebuildRibbonInfoButton(RibbonInfo.Button sourceButton, bool toElectricMode)
		{
			CommandInfos toCommandInfos;

			if (toElectricMode)
			{
				toCommandInfos = ElectricCommandInfos;
			}
			else
			{
				toCommandInfos = NormalCommandInfos;
			}

			RibbonInfo.Button button = sourceButton.Clone();

			if (!string.IsNullOrEmpty(button.ID))
			{
				CommandInfo commandInfo = toCommandInfos[button.ID];

				// コマンド情報アーカイブスインポート側でIDが無い場合にはNullが入るのでこのif文の順番は変えないでください
				if (commandInfo == null || commandInfo.Disabled) // 廃止
				{
					if (button.MenuItems.Count > 0)
					{
						button.ID = "";
					}
					else
					{
						return null;
					}
				}
			}

			List<RibbonInfo.MenuItem> menuItems = new List<RibbonInfo.MenuItem>();

			// Separators are always kept. Other entries are kept only if the target mode still has
			// an enabled command for them.
			foreach (RibbonInfo.MenuItem menuItemInfo in button.MenuItems)
			{
				if (menuItemInfo.IsSeparator)
				{
					menuItems.Add(menuItemInfo);
					continue;
				}

				CommandInfo commandInfo = toCommandInfos[menuItemInfo.ID];

				// コマンド情報アーカイブスインポート側でコマンドが存在しないとNullが入るので、このif文は変えないでください
				if (commandInfo != null && !commandInfo.Disabled)
				{
					menuItems.Add(menuItemInfo);
				}
			}

			button.MenuItems.Clear();
			button.MenuItems.AddRange(menuItems);

			return button;
		}

		private void EnabledCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.modeTabControl.Enabled = this.enabledCheckBox.Checked;
		}

		private void TreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			// System nodes get a tinted background so they stand apart from custom nodes.
			if (!this.IsCustom(e.Node))
			{
				ControlPaint.FillRectangle(e.Graphics, e.Bounds, Color.AliceBlue);
			}

			if (e.State.HasFlag(TreeNodeStates.Selected))
			{
				Rectangle bounds = e.Node.Bounds;
				// The highlight runs from the node's left edge to the panel's width, so it covers
				// the whole row and not just the label.
				bounds.Width = this.Width - bounds.X;

				if (e.Node.TreeView.ContainsFocus)
				{
					ControlPaint.FillRectangle(e.Graphics, bounds, SystemColors.Highlight);
				}
				else
				{
					ControlPaint.FillRectangle(e.Graphics, bounds, SystemColors.Control);
				}
			}

			// The default drawing then paints the text and check box over the background filled
			// here.
			e.DrawDefault = true;
		}

		private void TreeView_NodeMouseDoubleClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
		{
			if (e.Button != System.Windows.Forms.MouseButtons.Left)
			{
				return;
			}

			TreeNode selectedNode = this.SelectedNode;

			if (selectedNode != null)
			{
				// A double-click on a group always opens the editor. On a tab, it does so only
				// when the click lands right of the label. EditButton_ButtonClick ignores system
				// nodes.
				if ((selectedNode.Parent != null)
					|| (selectedNode.TreeView != null && selectedNode.TreeView.HitTest(e.Location).Location == TreeViewHitTestLocations.RightOfLabel))
				{
					this.EditButton_ButtonClick(sender, e);
				}
			}
		}

		private void TreeView_CheckBoxClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Node.Parent != null)
			{
				// Keeps the node's own Checked value in step with the tree's three-state check,
				// because CopyTab and CopyGroup read Checked.
				e.Node.Checked = this.CurrentTreeView.IsCheckBoxChecked(e.Node);
			}
		}

		private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			this.EnableButtons();
		}

		private void TreeView_RowsMoveStart(object sender, TreeViewRowsMoveStartEventArgs e)
		{
			// Only custom nodes may be moved, whether by the up and down buttons or by drag and
			// drop.
			e.Cancel = (!this.IsCustom(e.SelectNode)) ? true : false;
		}

		private void TreeView_AfterExpandAll(object sender, EventArgs e)
		{
			TreeNode selectedNode = this.SelectedNode;

			if (selectedNode != null)
			{
				// The selection is cleared and then set again, because setting it to the node that
				// is already selected would not raise AfterSelect. This forces the button states
				// and the selection drawing to refresh.
				this.CurrentTreeView.SelectedNode = null;
				this.CurrentTreeView.SelectedNode = selectedNode;
			}
		}

		private void TreeView_AfterCollapseAll(object sender, EventArgs e)
		{
			this.EnableButtons();

			TreeNode selectedNode = this.SelectedNode;

			if (selectedNode != null)
			{
				this.CurrentTreeView.SelectedNode = null;
				this.CurrentTreeView.SelectedNode = selectedNode;
			}
		}

		private void AddTabButton_ButtonClick(object sender, EventArgs e)
		{
			string input = null;
			if (NameInputDialog.Show("タブの追加", "タブ名", null, (string[])null, ref input) != DialogResult.OK)
			{
				return;
			}

			// The new tab goes right after the selected tab, or after the parent of a selected
			// group, and at the top when nothing is selected. For example, a group selected under
			// the tab at index 3 gives an insertion index of 4.
			int tabIndex = 0;
			TreeNode selectedNode = this.SelectedNode;

			if (selectedNode != null)
			{
				if (selectedNode.Parent != null)
				{
					tabIndex = selectedNode.Parent.Index + 1;
				}
				else
				{
					tabIndex = selectedNode.Index + 1;
				}
			}

			string name = "";
			this.CurrentTreeView.Nodes.Insert(tabIndex, this.CreateCustomTab(input, name));
			this.CurrentTreeView.SelectedNode = this.CurrentTreeView.Nodes[tabIndex];
		}

		private void AddButton_ButtonClick(object sender, EventArgs e)
		{
			TreeNode selectedNode = this.SelectedNode;
			if (selectedNode != null)
			{
				bool toElectricMode = (this.CurrentTreeView == page3TreeView ? true : false);

				CustomRibbonGroupDialog dialog = new CustomRibbonGroupDialog(toElectricMode);
				dialog.Text = "グループの追加";

				if (ModalDialog.Show(dialog, "Form.CustomRibbonSettingPanel.CustomRibbonGroupDialog") != DialogResult.OK)
				{
					return;
				}

				int groupIndex;
				TreeNode parentNode;
				// With a group selected, the new group goes right after it. With a tab selected,
				// it is appended, and Add returns its index.
				if (selectedNode.Parent != null)
				{
					parentNode = selectedNode.Parent;
					groupIndex = selectedNode.Index + 1;
					parentNode.Nodes.Insert(groupIndex, this.CreateCustomGroup(dialog.GroupName, dialog.GroupName, dialog.GetButtons()));
				}
				else
				{
					parentNode = selectedNode;
					groupIndex = selectedNode.Nodes.Add(this.CreateCustomGroup(dialog.GroupName, dialog.GroupName, dialog.GetButtons()));
				}

				this.CurrentTreeView.SetCheckBox(parentNode.Nodes[groupIndex], true);

				this.CurrentTreeView.SelectedNode = parentNode.Nodes[groupIndex];
			}
		}

		private void EditButton_ButtonClick(object sender, EventArgs e)
		{
			TreeNode selectedNode = this.SelectedNode;
			if (selectedNode == null)
			{
				return;
			}

			if (!this.IsCustom(selectedNode))
			{
				return;
			}

			string name = null;

			// Only the text is changed here. The node name, and so the saved name, is settled
			// again at export.
			if (selectedNode.Parent == null)
			{
				if (NameInputDialog.Show("タブの編集", "タブ名", selectedNode.Text, (string[])null, ref name) != DialogResult.OK)
				{
					return;
				}

				selectedNode.Text = name;
			}
			else
			{
				bool toElectricMode = (this.CurrentTreeView == page3TreeView ? true : false);

				CustomRibbonGroupDialog dialog = new CustomRibbonGroupDialog(toElectricMode);
				dialog.Text = "グループの編集";
				dialog.GroupName = selectedNode.Text;
				dialog.SetButtons(selectedNode.Tag as List<RibbonInfo.Button>);

				if (ModalDialog.Show(dialog, "Form.CustomRibbonSettingPanel.CustomRibbonGroupDialog") != DialogResult.OK)
				{
					return;
				}

				selectedNode.Text = dialog.GroupName;
				selectedNode.Tag = dialog.GetButtons();
			}
		}

		private void DeleteButton_ButtonClick(object sender, EventArgs e)
		{
			TreeNode selectedNode = this.SelectedNode;
			if (selectedNode == null)
			{
				return;
			}

			if (!this.IsCustom(selectedNode))
			{
				return;
			}

			// Confirmation is asked only when the node has children, which in practice means a tab
			// that holds groups.
			if (selectedNode.Nodes.Count > 0)
			{
				if (ValleLia.Application.MessageBox.ShowWarningYesNo("選択中のタブに含まれるグループも削除されますがよろしいですか？", this.Text) != DialogResult.Yes)
				{
					return;
				}
			}

			selectedNode.Remove();
		}

		private void CopyButton_ButtonClick(object sender, EventArgs e)
		{
			// The copy dialog's title comes from the caller's text, a button caption or a menu
			// item text. Nothing happens if there is none.
			string name = null;

			if (sender is FlatButton)
			{
				name = ((FlatButton)sender).ButtonText;
			}

			if (sender is System.Windows.Forms.ToolStripMenuItem)
			{
				name = ((System.Windows.Forms.ToolStripMenuItem)sender).Text;
			}

			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			TreeNode selectedNode = this.SelectedNode;

			if (selectedNode != null)
			{
				if (this.IsCustom(selectedNode))
				{
					CustomRibbonCopyDialog dialog = new CustomRibbonCopyDialog();
					dialog.Text = name;
					dialog.Initialize(this.modeTabControl, selectedNode);

					if (ModalDialog.Show(dialog, "Form.CustomRibbonSettingPanel.CustomRibbonCopyDialog") == DialogResult.OK)
					{
						TreeNode newTab;

						if (dialog.IsTabCopy)
						{
							newTab = this.CopyTab(selectedNode, dialog.SelectedMode);
						}
						else
						{
							newTab = this.CopyGroup(selectedNode, dialog.SelectedTab);
						}

						// After a successful copy, the view switches to the page holding the new
						// node and selects it. For a group copy the node is the new group, not a
						// tab.
						if (newTab != null && newTab.TreeView != null)
						{
							TabPage page = newTab.TreeView.Parent as TabPage;
							if (page != null)
							{
								this.modeTabControl.SelectedTab = page;
							}

							newTab.TreeView.SelectedNode = newTab;
						}
					}
				}
			}
		}

		private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The Edit, Delete and Copy items mirror the enabled state of the matching buttons on
			// the current page, as set by EnableButtons. The Add item is left as it is.
			foreach (Control control in this.CurrentTreeView.Parent.Controls)
			{
				if (control.Name.EndsWith("EditButton"))
				{
					this.editToolStripMenuItem.Enabled = control.Enabled;
				}
				else if (control.Name.EndsWith("DeleteButton"))
				{
					this.deleteToolStripMenuItem.Enabled = control.Enabled;
				}
				else if (control.Name.EndsWith("CopyButton"))
				{
					this.copyToolStripMenuItem.Enabled = control.Enabled;
				}
			}
		}

		private void AddToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.AddButton_ButtonClick(sender, e);
		}

		private void AddTabToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.AddTabButton_ButtonClick(sender, e);
		}

		private void EditToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.EditButton_ButtonClick(sender, e);
		}

		private void CopyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The sender is the menu item, so the copy dialog takes its title from the item's
			// text.
			this.CopyButton_ButtonClick(sender, e);
		}

		private void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.DeleteButton_ButtonClick(sender, e);
		}
	}
}
