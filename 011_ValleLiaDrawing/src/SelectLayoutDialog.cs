/*
 * Dialog that lists layouts as a two-level check tree, tab groups on top and layouts beneath, and
 * reports which layouts were left unchecked. Callers pass the Layouts and the display order to the
 * constructor, then fill the tree through SetLayouts or the UncheckedLayoutIDs setter. Reading
 * UncheckedLayoutIDs rebuilds the array from the tree's current check boxes. The check-all,
 * uncheck-all, expand and collapse buttons are wired to the tree in InitializeComponent.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Security.Permissions;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Drawing
{
	public class SelectLayoutDialog :
		System.Windows.Forms.Form
	{
		#region ユーザ定義変数
		private Layouts layouts;
		/// <summary>
		/// Layout IDs in the order the tree lists them; IDs that layouts does not resolve are
		/// skipped.
		/// </summary>
		private uint[] layoutOrder;
		private uint[] uncheckedLayoutIDs;
		#endregion

		public SelectLayoutDialog(Layouts layouts, uint[] layoutOrder)
		{
			// この呼び出しは Windows フォーム デザイナで必要です。
			InitializeComponent();

			// InitializeComponent leaves the form borderless; this switches to a sizable border
			// and keeps the designed size as the minimum.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.MinimumSize = this.Size;

			this.layouts = layouts;
			this.layoutOrder = layoutOrder;
		}
		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectLayoutDialog));
			this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
			this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
			this.minusButton = new ValleLia.Forms.Controls.FlatButton();
			this.plusButton = new ValleLia.Forms.Controls.FlatButton();
			this.layoutTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// checkallButton
			// 
			resources.ApplyResources(this.checkallButton, "checkallButton");
			this.checkallButton.FlatStyle = false;
			this.checkallButton.Name = "checkallButton";
			this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// uncheckallButton
			// 
			resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
			this.uncheckallButton.FlatStyle = false;
			this.uncheckallButton.Name = "uncheckallButton";
			this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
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
			// layoutTreeView
			// 
			resources.ApplyResources(this.layoutTreeView, "layoutTreeView");
			this.layoutTreeView.CheckAllButton = this.checkallButton;
			this.layoutTreeView.CollapseAllButton = this.minusButton;
			this.layoutTreeView.ExpandAllButton = this.plusButton;
			this.layoutTreeView.Name = "layoutTreeView";
			this.layoutTreeView.UncheckAllButton = this.uncheckallButton;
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
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// SelectLayoutDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.checkallButton);
			this.Controls.Add(this.uncheckallButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.layoutTreeView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectLayoutDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private FlatButton checkallButton;
		private FlatButton uncheckallButton;
		private FlatButton minusButton;
		private FlatButton plusButton;
		private ThreeStateCheckTreeView layoutTreeView;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region IDisposable の実装
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					#region ユーザのクリーンアップ処理を記述します。
					if (this.components != null)
					{
						this.components.Dispose();
					}
					#endregion
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion
		#endregion

		/// <summary>
		/// 描画しないレイアウトのID
		/// nullは全てのレイアウトをチェックします。
		/// </summary>
		public uint[] UncheckedLayoutIDs
		{
			// Returns a freshly built array, empty rather than null when every layout is checked,
			// even if null was assigned.
			get
			{
				this.UpdateUncheckedLayoutIDs();
				
				return this.uncheckedLayoutIDs;
			}
			set
			{
				this.SetLayouts(value);
			}
		}
		/// <summary>
		/// ダイアログの上部に表示する文字列を設定または取得します。
		/// </summary>
		public string LabelText
		{
			get
			{
				string __result__ = this.label1.Text;
				GC.KeepAlive(this);
				return __result__;
			}
			set
			{
				this.label1.Text = value;
				GC.KeepAlive(this);
			}
		}

		public void SetLayouts(uint[] uncheckedLayoutIDs)
		{
			this.uncheckedLayoutIDs = uncheckedLayoutIDs;

			Layout layout = null;
			TreeNode tabgroupNode = null;
			TreeNode layoutNode;

			// The image list is replaced on each call, so colour icons added below start again
			// from only the group icon.
			this.layoutTreeView.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[] { "LayoutTabGroup" });

			// レイアウトを選択させます。
			foreach (uint layoutID in this.layoutOrder)
			{
				layout = this.layouts[layoutID];

				if (layout != null)
				{
					if (!layout.TabHide)
					{
						// タブグループの描画
						if ((tabgroupNode == null) || (tabgroupNode.Text != layout.TabGroupText))
						{
							// A new group node is made only when the group text differs from the
							// previous visible layout's, so groups A, A, B, A give three group
							// nodes: A, B, A.
							tabgroupNode = new TreeNode();
							tabgroupNode.Text = layout.TabGroupText;
							tabgroupNode.ImageKey = "LayoutTabGroup";
							tabgroupNode.SelectedImageKey = "LayoutTabGroup";
							this.layoutTreeView.Nodes.Add(tabgroupNode);

							this.layoutTreeView.SetCheckBox(tabgroupNode, true);
						}

						string key;

						key = string.Format("LayoutTab({0})", layout.TabColor);

						// One icon per distinct tab colour, cached under its key and shared by
						// every layout of that colour.
						if (!this.layoutTreeView.ImageList.Images.ContainsKey(key))
						{
							uint color = layout.TabColor;

							this.layoutTreeView.ImageList.Images.Add(key, Application.SmallImages.get_LayoutIcon(color));
						}

						// ノードの表示
						layoutNode = new TreeNode();
						layoutNode.Tag = layout;
						layoutNode.Text = layout.Name;
						layoutNode.ImageKey = key;
						layoutNode.SelectedImageKey = key;
						tabgroupNode.Nodes.Add(layoutNode);

						// Checked when there is no unchecked list or this layout's ID is absent
						// from it.
						this.layoutTreeView.SetCheckBox(
														layoutNode,
														this.uncheckedLayoutIDs == null
														||
														Array.IndexOf(this.uncheckedLayoutIDs, layout.ID) < 0);

						// Recomputes the group's check state after each child is added.
						this.layoutTreeView.UpdateCheckBoxOfParentNode(layoutNode);
					}
				}
			}

			this.layoutTreeView.ExpandAll();

			if (this.layoutTreeView.Nodes.Count > 0)
			{
				this.layoutTreeView.SelectedNode = this.layoutTreeView.Nodes[0];
			}

			GC.KeepAlive(this);
		}

		private void UpdateUncheckedLayoutIDs()
		{
			// Only second-level nodes are read; a node counts when its box is unchecked and its
			// Tag is a Layout.
			List<uint> list = new List<uint>();

			foreach (TreeNode tabgroupNode in this.layoutTreeView.Nodes)
			{
				foreach (TreeNode node in tabgroupNode.Nodes)
				{
					if (!this.layoutTreeView.IsCheckBoxChecked(node))
					{
						Layout layout = node.Tag as Layout;

						if (layout != null)
						{
							list.Add(layout.ID);
						}
					}
				}
			}

			this.uncheckedLayoutIDs = list.ToArray();

			GC.KeepAlive(this);
		}
	}
}
