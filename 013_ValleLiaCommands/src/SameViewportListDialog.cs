/*
 * Shows, as a tree, the layouts whose viewports carry a chosen view name, grouped under tab-group
 * nodes with the matching viewports beneath each layout. Load fills the view-name drop-down and
 * selects its first entry. The drop-down's SelectedIndexChanged handler is the only caller of
 * SetTreeNode, which clears the tree and rebuilds it from the command's layout order. In Debug
 * mode the drop-down also offers an all-views entry and every viewport name. Outside Debug, when
 * the dialog is not opened for a layout group, the drop-down is hidden and the tree takes its
 * place.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Primitives;
using System.Collections.Generic;
using Point = System.Drawing.Point;
using ShareImage = ValleLia.Application;
using ProductControl = ValleLia.Application;

namespace ValleLia.Commands
{
	/// <summary>
	/// 同じビューを持つレイアウトの一覧ダイアログ
	/// </summary>
	public class SameViewportListDialog : Form
	{
		private System.Windows.Forms.Button closeButton;

		private ValleLia.Forms.Controls.TreeView layoutTreeView;

		private ValleLia.Forms.Controls.ValueBox viewNameValueBox;
		private System.ComponentModel.Container components = null;
        private Command cmd;
        private Dictionary<string, string> changeNames;
        private bool fromLayoutGroup;

        #region コンストラクタ
        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public SameViewportListDialog(Command cmd, 
            Dictionary<string, string> changeNames, bool fromLayoutGroup)
        {
            try
            {
                //
                // Windows フォーム デザイナ サポートに必要です。
                //
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                // The designer sets no border; switching to Sizable here and fixing MinimumSize at
                // the designed size lets the user enlarge the dialog but not shrink it.
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                Size minimumSize = this.Size;
                this.MinimumSize = minimumSize;
                this.cmd = cmd;
                this.changeNames = changeNames;
                this.fromLayoutGroup = fromLayoutGroup;
                // These three keys have to match the ImageKey strings that SetTreeNode gives to
                // tab-group, layout and viewport nodes.
                this.layoutTreeView.ImageList = ShareImage.SmallImages.CreateImageList(16, 16,
                    new string[] { "LayoutTabGroup", "Layout", "Viewport" });
                // With the drop-down hidden, the tree moves up to the drop-down's position and
                // grows by its height. For example, a 200-pixel tree under a 21-pixel box becomes
                // a 221-pixel tree starting where the box was.
                if ((fromLayoutGroup == false) && (ProductControl.Debug == false))
                {
                    Point location = this.viewNameValueBox.Location;
                    this.layoutTreeView.Location = location;
                    int controlHeight = this.viewNameValueBox.Height;
                    int height = this.layoutTreeView.Height + controlHeight;
                    this.layoutTreeView.Height = height;
                    this.viewNameValueBox.Visible = false;
                }
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }
        #endregion

        #region メソッド
        private void SetTreeNode(string viewName)
        {
            // The literal has to match the all-views entry that Load adds in Debug mode; choosing
            // that entry lists every layout and viewport without filtering.
            bool isAll = viewName == "すべて";
            this.layoutTreeView.Nodes.Clear();
            TreeNode tabGroupNode = null;
            uint[] layoutOrder = this.cmd.LayoutOrder;
            // Layouts are visited in LayoutOrder, and IDs with no layout in Layouts are skipped.
            for (int tab = 0; tab < layoutOrder.Length; tab++)
            {
                uint layoutID = layoutOrder[tab];
                Layout layout = this.cmd.Layouts[layoutID];
                if (layout == null)
                    continue;
                // A layout is kept only if one of its viewports has the name as its Name or among
                // its ViewportNames. A viewport with null ViewportNames is judged by its Name
                // alone.
                if (isAll == false)
                {
                    bool isShow = false;
                    foreach (Viewport viewport in layout.ViewportList.List)
                    {
                        if (viewport.Name == viewName)
                        {
                            isShow = true;
                            break;
                        }
                        string[] viewportNames = viewport.ViewportNames;
                        if (viewportNames == null)
                            continue;
                        foreach (string name in viewportNames)
                        {
                            if (name == viewName)
                            {
                                isShow = true;
                                break;
                            }
                        }
                    }
                    if (isShow == false)
                        continue;
                }
                // A new group node starts whenever the tab-group text differs from the previous
                // kept layout's. With layouts A and B in g1, C in g2, then D in g1, the tree gets
                // g1 holding A and B, then g2 holding C, then a second g1 holding D.
                if ((tabGroupNode == null) || (tabGroupNode.Text != layout.TabGroupText))
                {
                    tabGroupNode = new TreeNode();
                    tabGroupNode.Text = layout.TabGroupText;
                    tabGroupNode.ImageKey = "LayoutTabGroup";
                    tabGroupNode.SelectedImageKey = "LayoutTabGroup";
                    this.layoutTreeView.Nodes.Add(tabGroupNode);
                }
                TreeNode layoutNode = new TreeNode();
                layoutNode.Text = layout.Name;
                layoutNode.ImageKey = "Layout";
                layoutNode.SelectedImageKey = "Layout";
                tabGroupNode.Nodes.Add(layoutNode);
                foreach (Viewport viewport in layout.ViewportList.List)
                {
                    // Inside a kept layout the same name test chooses which viewports to list;
                    // each listed node shows the viewport's Title rather than the matched name.
                    if ((isAll == false) && (viewport.Name != viewName))
                    {
                        string[] viewportNames = viewport.ViewportNames;
                        if (viewportNames == null)
                            continue;
                        bool isShow = false;
                        foreach (string name in viewportNames)
                        {
                            if (name == viewName)
                            {
                                isShow = true;
                                break;
                            }
                        }
                        if (isShow == false)
                            continue;
                    }
                    TreeNode viewportNode = new TreeNode();
                    viewportNode.Text = viewport.Title;
                    viewportNode.ImageKey = "Viewport";
                    viewportNode.SelectedImageKey = "Viewport";
                    layoutNode.Nodes.Add(viewportNode);
                }
            }
            // Expanding every node shows each matching viewport without the user having to open
            // nodes.
            this.layoutTreeView.ExpandAll();
        }
        #endregion

        private void SameViewportListDialog_Load(object sender, System.EventArgs e)
        {
            // Debug mode puts the all-views entry first, so it becomes the default selection,
            // followed by each viewport name in layout order.
            if (ProductControl.Debug == true)
            {
                string allName = "すべて";
                this.viewNameValueBox.Items.Add(allName);
                uint[] layoutOrder = this.cmd.LayoutOrder;
                for (int tab = 0; tab < layoutOrder.Length; tab++)
                {
                    uint layoutID = layoutOrder[tab];
                    Layout layout = this.cmd.Layouts[layoutID];
                    if (layout == null)
                        continue;
                    foreach (Viewport viewport in layout.ViewportList.List)
                    {
                        // ContainsValue keeps each name listed once, even when several layouts
                        // hold viewports with the same name.
                        if (this.viewNameValueBox.ContainsValue(viewport.Name) == false)
                        {
                            string viewportName = viewport.Name;
                            this.viewNameValueBox.Items.Add(viewportName);
                        }
                    }
                }
            }
            // Each key of changeNames is appended unless it is already listed. Outside Debug these
            // keys are the only entries, so the first key becomes the default selection.
            foreach (string newName in this.changeNames.Keys)
            {
                if (this.viewNameValueBox.ContainsValue(newName) == false)
                    this.viewNameValueBox.Items.Add(newName);
            }
            // Nothing else in Load fills the tree; the first tree comes from the
            // SelectedIndexChanged handler, which is the only caller of SetTreeNode.
            this.viewNameValueBox.SelectedIndex = 0;
        }

        private void ViewNameValueBox_SelectIndexChanged(object sender, System.EventArgs e)
        {
            // Rebuilds the whole tree for the newly chosen name, using the drop-down's Value as
            // the filter text.
            this.SetTreeNode(this.viewNameValueBox.Value);
        }

        #region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		[HandleProcessCorruptedStateExceptions()]
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				// The base Dispose sits in finally, so it still runs if disposing the designer
				// components throws.
				base.Dispose(disposing);
			}
		}
			
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SameViewportListDialog));
            this.closeButton = new System.Windows.Forms.Button();
            this.layoutTreeView = new ValleLia.Forms.Controls.TreeView();
            this.viewNameValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // layoutTreeView
            // 
            resources.ApplyResources(this.layoutTreeView, "layoutTreeView");
            this.layoutTreeView.FullRowSelect = true;
            this.layoutTreeView.HideSelection = false;
            this.layoutTreeView.Name = "layoutTreeView";
            this.layoutTreeView.RowsDownButton = null;
            this.layoutTreeView.RowsUpButton = null;
            this.layoutTreeView.ShowRootLines = false;
            // 
            // viewNameValueBox
            // 
            resources.ApplyResources(this.viewNameValueBox, "viewNameValueBox");
            this.viewNameValueBox.Name = "viewNameValueBox";
            this.viewNameValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.viewNameValueBox.SelectedIndexChanged += new System.EventHandler(this.ViewNameValueBox_SelectIndexChanged);
            // 
            // SameViewportListDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.closeButton;
            this.Controls.Add(this.viewNameValueBox);
            this.Controls.Add(this.layoutTreeView);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SameViewportListDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SameViewportListDialog_Load);
            this.ResumeLayout(false);

		}
		#endregion
		#endregion
    }
}
