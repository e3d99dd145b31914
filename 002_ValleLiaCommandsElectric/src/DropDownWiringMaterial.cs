/*
 * Implements a drop-down picker form where the user chooses either an article mark or a wiring
 * material, with a pair of radio buttons switching between the two panels. SetArticleMarkSetting
 * fills the group combo box and two material trees (cable kinds on the first tab, all other kinds
 * on the second). Each group chosen in the combo box refills the article-mark list. Hovering moves
 * the selection, and a left click or Enter confirms it and closes the form; Escape closes without
 * confirming. OnClosed saves the window size and raises ArticleMarkSelected or MaterialSelected
 * for the active mode, and the Selected… properties expose the chosen IDs.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// Only one of panelArticleMark and panelMaterial is visible at a time, because each radio
	/// button's CheckedChanged handler shows or hides its own panel.
	/// </summary>
	public class DropDownWiringMaterial : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton radioArticleMark;
		private System.Windows.Forms.RadioButton radioMaterial;
		private System.Windows.Forms.Panel panelArticleMark;
		private System.Windows.Forms.Panel panelMaterial;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxGroup;
		private ValleLia.Forms.Controls.TreeView treeViewCableMaterial;
		private System.Windows.Forms.ListBox listBoxArticleMark;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private ValleLia.Forms.Controls.TreeView treeViewMaterial;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Source for every list in the form. It stays null until SetArticleMarkSetting is called,
		/// and the Selected… setters fall back to clearing or to the first item while it is null.
		/// </summary>
		private ValleLia.Tools.ArticleMarkSetting articleMarkSetting;
		/// <summary>
		/// Set to true only by Enter or by a left click on a valid item. OnClosed raises a
		/// selection event only when it is true, so Escape or any other close raises none.
		/// </summary>
		private bool selected;

		/// <summary>
		/// Builds the controls and adjusts the layout. If any step throws, the finally block
		/// disposes the base form before the exception leaves the constructor.
		/// </summary>
		public DropDownWiringMaterial ()
		{
			bool success = false;
			try {
				this.InitializeComponent ();
				DpiHelper.SetupDefaultFont (this);

				int targetW;
				Point panelMaterialNewLocation;

				// Rows are the font height plus 6 px, so a 13 px font gives 19 px rows. This runs
				// after SetupDefaultFont so the height follows the adjusted font.
				int listBoxArticleMarkNewItemHeight = this.listBoxArticleMark.Font.Height + 6;
				this.listBoxArticleMark.ItemHeight = listBoxArticleMarkNewItemHeight;

				// Each tree gets its own image list. The "Folder" and "File" keys match the image
				// keys passed when SetArticleMarkSetting adds group and material nodes.
				this.treeViewCableMaterial.ImageList = SmallImages.CreateImageList (16, 16, "Folder", "File");
				this.treeViewMaterial.ImageList = SmallImages.CreateImageList (16, 16, "Folder", "File");

				// panelMaterialのxをpanelArticleMarkにあわせる
				{
					Point panelMaterialTmp = this.panelMaterial.Location;
					Point panelArticleMarkTmp = this.panelArticleMark.Location;
					// Moves panelMaterial to panelArticleMark's X while keeping its own Y, so both
					// panels share one left edge and occupy the same spot once the form is
					// narrowed below.
					panelMaterialNewLocation = new Point (panelArticleMarkTmp.X, panelMaterialTmp.Y);
					this.panelMaterial.Location = panelMaterialNewLocation;
				}

				// Halves the designer width, so 600 px becomes 300 px. The right anchors added
				// next make both panels stretch with the form when it is resized.
				targetW = this.Width / 2;
				this.Width = targetW;

				AnchorStyles panelArticleMarkNewAnchor = this.panelArticleMark.Anchor | AnchorStyles.Right;
				this.panelArticleMark.Anchor = panelArticleMarkNewAnchor;
				// panelMaterial takes panelArticleMark's anchor set, which already includes Right
				// from the previous step.
				AnchorStyles panelMaterialNewAnchor = this.panelArticleMark.Anchor | AnchorStyles.Right;
				this.panelMaterial.Anchor = panelMaterialNewAnchor;

				// Runs after the width is halved, so the halved size is the default whenever no
				// saved size exists.
				this.LoadSize ();

				success = true;
			}
			finally {
				// success is still false only when a step above threw.
				if (!success) {
					base.Dispose (true);
				}
			}
		}

		/// <summary>
		/// 図番指定モードかどうかを指定します。
		/// true の場合、図番指定モードになります。
		/// false の場合、材料品番指定モードになります。
		/// </summary>
		public bool IsArticleMarkSelectMode
		{
			get {
				return this.radioArticleMark.Checked;
			}
			set {
				// Both buttons are set explicitly so the two modes never appear checked together;
				// their CheckedChanged handlers then switch the visible panel.
				this.radioArticleMark.Checked = value;
				this.radioMaterial.Checked = !value;
			}
		}

		/// <summary>
		/// 選択された図番群のＩＤを得、またセットします。
		/// </summary>
		public uint SelectedArticleMarkGroupID
		{
			get {
				if (!this.IsArticleMarkSelectMode) {
					// UInt32.MaxValue means "no group" here. It is returned in material mode, when
					// nothing is selected, and when the selected item is not an ArticleMarkGroup.
					return UInt32.MaxValue;
				}

				if (this.comboBoxGroup.SelectedIndex < 0) {
					return UInt32.MaxValue;
				}

				ValleLia.Tools.ArticleMarkGroup gr;
				gr = this.comboBoxGroup.Items[this.comboBoxGroup.SelectedIndex] as ValleLia.Tools.ArticleMarkGroup;
				if (gr == null) {
					return UInt32.MaxValue;
				}
				return gr.ID;
			}
			set {
				ValleLia.Tools.ArticleMarkGroup gr = null;
				if (this.articleMarkSetting != null) {
					// Looks the group up by ID in the setting, then locates that same object among
					// the combo box items.
					gr = this.articleMarkSetting.Groups [value];
				}
				if (gr != null) {
					int index = this.comboBoxGroup.Items.IndexOf (gr);
					if (0 <= index) {
						// When the index changes, ComboBoxGroup_SelectedIndexChanged refills
						// listBoxArticleMark with this group's entries and selects the first one.
						this.comboBoxGroup.SelectedIndex = index;
						GC.KeepAlive (this);
						return;
					}
				}
				// An unknown ID, or a null setting, falls back to the first group when the combo
				// box has any.
				if (1 <= this.comboBoxGroup.Items.Count) {
					this.comboBoxGroup.SelectedIndex = 0;
				}
				GC.KeepAlive (this);
			}
		}

		/// <summary>
		/// 選択された図番のＩＤを得、またセットします。
		/// </summary>
		public uint SelectedArticleMarkID
		{
			get {
				if (!this.IsArticleMarkSelectMode) {
					// 0 means "no article mark", both in material mode and when nothing usable is
					// selected.
					return 0;
				}
				if (this.listBoxArticleMark.SelectedIndex < 0) {
					return 0;
				}
				ValleLia.Tools.ArticleMarkInfo info = this.listBoxArticleMark.SelectedItem as ValleLia.Tools.ArticleMarkInfo;
				if (info == null) {
					return 0;
				}
				return info.ID;
			}
			set {
				ValleLia.Tools.ArticleMarkInfo info = null;
				if (this.articleMarkSetting != null) {
					// Set the group before the ID. IndexOf returns -1 when the info is not in the
					// current group's list, which clears the selection. Setting the group
					// afterwards would refill the list and select its first entry instead.
					info = this.articleMarkSetting.Infos [value];
				}
				if (info == null) {
					this.listBoxArticleMark.SelectedIndex = (-1);
				}
				else {
					this.listBoxArticleMark.SelectedIndex = this.listBoxArticleMark.Items.IndexOf (info);
				}
			}
		}

		/// <summary>
		/// 選択された材料品番のＩＤを得、またセットします。
		/// </summary>
		public uint SelectedMaterialID
		{
			get {
				// 0 means "no material". It is returned in article-mark mode, and when the
				// selected node carries no WiringMaterialInfo, which is the case for group folder
				// nodes.
				if (this.IsArticleMarkSelectMode) {
					return 0;
				}

				// Tab 0 holds the cable tree and any other tab holds the non-cable tree, matching
				// the split made in SetArticleMarkSetting.
				if (this.tabControl1.SelectedIndex  == 0) {
					// ケーブル
					if (this.treeViewCableMaterial.SelectedNode == null) {
						return 0;
					}
					ValleLia.Tools.WiringMaterialInfo info0;
					info0 = this.treeViewCableMaterial.SelectedNode.Tag as ValleLia.Tools.WiringMaterialInfo;
					if (info0 == null) {
						return 0;
					}
					return info0.ID;
				}
				else {
					// ケーブル以外
					if (this.treeViewMaterial.SelectedNode == null) {
						return 0;
					}
					ValleLia.Tools.WiringMaterialInfo info1;
					info1 = this.treeViewMaterial.SelectedNode.Tag as ValleLia.Tools.WiringMaterialInfo;
					if (info1 == null) {
						return 0;
					}
					return info1.ID;
				}
			}
			set {
				ValleLia.Tools.WiringMaterialInfo wiringInfo;
				if (this.articleMarkSetting != null) {
					// Finds the node by the same two keys SetArticleMarkSetting uses: the group
					// name for the folder, then the ID as a decimal string for the leaf.
					wiringInfo = this.articleMarkSetting.MaterialCandidate.GetWiringMaterialInfo (value);
					if (wiringInfo != null) {
						if (wiringInfo.IsKindCable ()) {
							TreeNode node0 = this.treeViewCableMaterial.Nodes [wiringInfo.GroupName];
							if (node0 != null) {
								TreeNode node1 = node0.Nodes [wiringInfo.ID.ToString ()];
								if (node1 != null) {
									this.treeViewCableMaterial.SelectedNode = node1;
									// Switches to the tab that holds the found node so the getter
									// reads the same tree back.
									this.tabControl1.SelectedIndex = 0;
									GC.KeepAlive (this);
									return;
								}
							}
						}
						else {
							TreeNode node0 = this.treeViewMaterial.Nodes [wiringInfo.GroupName];
							if (node0 != null) {
								TreeNode node1 = node0.Nodes [wiringInfo.ID.ToString ()];
								if (node1 != null) {
									this.treeViewMaterial.SelectedNode = node1;
									this.tabControl1.SelectedIndex = 1;
									GC.KeepAlive (this);
									return;
								}
							}
						}
					}
				}
				// An unknown ID or a null setting clears the selection in both trees, but the tab
				// is left unchanged.
				this.treeViewMaterial.SelectedNode = null;
				this.treeViewCableMaterial.SelectedNode = null;
				GC.KeepAlive (this);
			}
		}

		/// <summary>
		/// 図番が選択されると発生するイベントを追加／削除します
		/// </summary>
		public event EventHandler ArticleMarkSelected = null;

		/// <summary>
		/// 材料品番が選択されると発生するイベントを追加／削除します
		/// </summary>
		public event EventHandler MaterialSelected = null;

		/// <summary>
		/// リストの設定をします。
		/// </summary>
		/// <param name="setting"></param>
		public void SetArticleMarkSetting (ValleLia.Tools.ArticleMarkSetting setting)
		{
			// Clears every list first, so a null setting leaves the form empty.
			this.articleMarkSetting = setting;
			this.comboBoxGroup.Items.Clear ();
			this.listBoxArticleMark.Items.Clear ();
			this.treeViewCableMaterial.Nodes.Clear ();
			this.treeViewMaterial.Nodes.Clear ();
			if (setting == null) {
				GC.KeepAlive (this);
				return;
			}

			foreach (ValleLia.Tools.ArticleMarkGroup group in setting.GetGroupList ()) {
				this.comboBoxGroup.Items.Add (group);
			}
			if (1 <= this.comboBoxGroup.Items.Count) {
				// Selecting the first group fills the article-mark list through
				// ComboBoxGroup_SelectedIndexChanged.
				this.comboBoxGroup.SelectedIndex = 0;
			}

			// First pass, cable kinds only. A group folder is created on that group's first
			// material, and the materials become leaves keyed by ID.
			foreach (ValleLia.Tools.WiringMaterialInfo info in setting.MaterialCandidate.MaterialInfos) {
				if (info.IsKindCable ()) {
					TreeNode nodeGroup = this.treeViewCableMaterial.Nodes [info.GroupName];
					if (nodeGroup == null) {
						nodeGroup = this.treeViewCableMaterial.Nodes.Add (info.GroupName, info.GroupName, "Folder", "Folder");
					}
					string idstr = info.ID.ToString ();
					// A repeated ID within the same group is skipped, so the first material with
					// that ID wins.
					if (!nodeGroup.Nodes.ContainsKey (idstr)) {
						// The Tag holds the info that SelectedMaterialID and the click handlers
						// read. Folder nodes get no Tag.
						nodeGroup.Nodes.Add (idstr, info.MaterialName, "File", "File").Tag = info;
					}
				}
			}

			// Second pass, the same as the first but for non-cable kinds, filling
			// treeViewMaterial.
			foreach (ValleLia.Tools.WiringMaterialInfo info in setting.MaterialCandidate.MaterialInfos) {
				if (!info.IsKindCable ()) {
					TreeNode nodeGroup = this.treeViewMaterial.Nodes [info.GroupName];
					if (nodeGroup == null) {
						nodeGroup = this.treeViewMaterial.Nodes.Add (info.GroupName, info.GroupName, "Folder", "Folder");
					}
					string idstr = info.ID.ToString ();
					if (!nodeGroup.Nodes.ContainsKey (idstr)) {
						nodeGroup.Nodes.Add (idstr, info.MaterialName, "File", "File").Tag = info;
					}
				}
			}
			GC.KeepAlive (this);
		}

		/// <summary>
		/// コントロールのバウンドをセットします
		/// </summary>
		/// <param name="cellBounds">親コントロール内でのコントロールの描画領域を示す矩形</param>
		public void SetOwnerBounds (Rectangle cellBounds)
		{
			// Uses the form's current Size, which LoadSize may have restored, to place the
			// drop-down relative to the cell.
			Rectangle dropDownRect = ValleLia.Forms.ControlPaint.GetDropDownBounds (cellBounds, this.Size);
			this.Bounds = dropDownRect;
			GC.KeepAlive (this);
		}

		/// <summary>
		/// 文字列で品番を検索します。
		/// </summary>
		public void SelectFromText (string text)
		{
			// Only the panel for the active mode is searched. Matching uses string.Contains, which
			// is case-sensitive and ordinal, and the first match in list order is selected.
			if (this.radioArticleMark.Checked) {
				int newindex = -1;
				if (!String.IsNullOrEmpty (text)) {
					for (int i = 0; i < this.listBoxArticleMark.Items.Count; ++i) {
						ValleLia.Tools.ArticleMarkInfo info = this.listBoxArticleMark.Items [i] as ValleLia.Tools.ArticleMarkInfo;
						if (info != null && info.Name.Contains (text)) {
							newindex = i;
							break;
						}
					}
				}
				// When nothing matches, or the text is null or empty, newindex stays -1 and the
				// selection is cleared.
				this.listBoxArticleMark.SelectedIndex = newindex;
			}
			else if (this.radioMaterial.Checked) {
				// Only the tree on the current tab is searched.
				if (this.tabControl1.SelectedIndex == 0) {
					// Collapses the tree before searching; only leaf nodes directly under each
					// group folder are compared, and folder names are never compared.
					this.treeViewCableMaterial.CollapseAll ();
					if (!String.IsNullOrEmpty (text)) {
						foreach (TreeNode nodeGroup in this.treeViewCableMaterial.Nodes) {
							foreach (TreeNode node in nodeGroup.Nodes) {
								if (node.Text.Contains (text)) {
									this.treeViewCableMaterial.SelectedNode = node;
									GC.KeepAlive (this);
									return;
								}
							}
						}
					}
					// Nothing matched, or the text was empty, so the selection is cleared.
					this.treeViewCableMaterial.SelectedNode = null;
				}
				else {
					this.treeViewMaterial.CollapseAll ();
					if (!String.IsNullOrEmpty (text)) {
						foreach (TreeNode nodeGroup in this.treeViewMaterial.Nodes) {
							foreach (TreeNode node in nodeGroup.Nodes) {
								if (node.Text.Contains (text)) {
									this.treeViewMaterial.SelectedNode = node;
									GC.KeepAlive (this);
									return;
								}
							}
						}
					}
					this.treeViewMaterial.SelectedNode = null;
				}
			}
			GC.KeepAlive (this);
		}

		#region Private members

		private void LoadSize ()
		{
			const string keyw = "Cmd.Electric.DropDownWiringMaterial.Size.W";
			const string keyh = "Cmd.Electric.DropDownWiringMaterial.Size.H";
			// The current size serves as the default for each key, so an absent entry leaves that
			// dimension unchanged.
			this.Size = new Size (
				Parameters.GetInt32 (keyw, this.Width),
				Parameters.GetInt32 (keyh, this.Height)
			);
			GC.KeepAlive (this);
		}

		private void SaveSize ()
		{
			const string keyw = "Cmd.Electric.DropDownWiringMaterial.Size.W";
			const string keyh = "Cmd.Electric.DropDownWiringMaterial.Size.H";
			// Uses the same keys as LoadSize, so the next instance reopens at this size.
			Parameters.set_Int32 (keyw, this.Width);
			Parameters.set_Int32 (keyh, this.Height);
			GC.KeepAlive (this);
		}

		/// <summary>
		/// ウィンドウメッセージを処理します。
		/// Enter/Escapeなどが押されたらここで処理する
		/// </summary>
		/// <param name="keyData">押されたキーを含むKeysの列挙型でないEnumの１つ</param>
		/// <returns>メッセージが処理された場合はtrue。それ以外はfalse。</returns>
		protected override bool ProcessDialogKey (Keys keyData)
		{
			// Enter confirms the current choice and Escape cancels it. Both close the form and
			// report the key as handled; any other key goes through normal dialog processing.
			switch (keyData) {
			case Keys.Enter:
				this.selected = true;
				this.Close ();
				return true;
			case Keys.Escape:
				this.Close ();
				return true;
			}
			return base.ProcessDialogKey (keyData);
		}

		protected override void OnShown (EventArgs e)
		{
			base.OnShown (e);
			// Registers the form as an open drop-down. OnClosed removes it again.
			FormManager.AddDropDown (this);
		}

		protected override void OnClosed (EventArgs e)
		{
			base.OnClosed (e);
			FormManager.Remove (this);
			// The size is saved on every close, whether or not a choice was confirmed.
			this.SaveSize ();
			if (this.selected) {
				// The event raised depends on which mode is active at close time, not on which
				// control was clicked.
				if (this.radioArticleMark.Checked) {
					if (this.ArticleMarkSelected != null) {
						this.ArticleMarkSelected (this, EventArgs.Empty);
					}
				}
				else if (this.radioMaterial.Checked) {
					if (this.MaterialSelected != null) {
						this.MaterialSelected (this, EventArgs.Empty);
					}
				}
			}
		}

		private void RadioArticleMark_CheckedChanged (object sender, EventArgs e)
		{
			this.panelArticleMark.Visible = this.radioArticleMark.Checked;
			GC.KeepAlive (this);
		}

		private void RadioMaterial_CheckedChanged (object sender, EventArgs e)
		{
			this.panelMaterial.Visible = this.radioMaterial.Checked;
			GC.KeepAlive (this);
		}

		private void ComboBoxGroup_SelectedIndexChanged (object sender, EventArgs e)
		{
			// Clears the list before refilling it. SelectedArticleMarkGroupID returns
			// UInt32.MaxValue in material mode or with no selection, and a null list from
			// GetInfoList leaves the list empty.
			this.listBoxArticleMark.Items.Clear ();
			if (this.articleMarkSetting != null) {
				List<ValleLia.Tools.ArticleMarkInfo> list = this.articleMarkSetting.GetInfoList (this.SelectedArticleMarkGroupID);
				if (list == null) {
					GC.KeepAlive (this);
					return;
				}
				foreach (ValleLia.Tools.ArticleMarkInfo info in list) {
					this.listBoxArticleMark.Items.Add (info);
				}
				if (1 <= this.listBoxArticleMark.Items.Count) {
					this.listBoxArticleMark.SelectedIndex = 0;
				}
			}
		}

		private void ListBoxArticleMark_MouseMove (object sender, MouseEventArgs e)
		{
			// Moving the pointer with no button held tracks the hovered row. IndexFromPoint
			// returns -1 below the last item, and in that case the selection is kept.
			if (e.Button == MouseButtons.None) {
				Point location = e.Location;
				int newindex = this.listBoxArticleMark.IndexFromPoint (location);
				if (newindex != -1) {
					this.listBoxArticleMark.SelectedIndex = newindex;
				}
			}
			GC.KeepAlive (this);
		}

		private void ListBoxArticleMark_MouseClick (object sender, MouseEventArgs e)
		{
			// Only a left click confirms. With no selection the click is ignored and the form
			// stays open.
			if (e.Button != MouseButtons.Left) {
				GC.KeepAlive (this);
				return;
			}
			if (this.listBoxArticleMark.SelectedIndex == -1) {
				return;
			}
			this.selected = true;
			this.Close ();
		}

		private void TreeViewCableMaterial_MouseClick (object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) {
				GC.KeepAlive (this);
				return;
			}
			if (this.treeViewCableMaterial.SelectedNode == null) {
				return;
			}
			// A null Tag marks a group folder, so clicking a folder does not confirm or close the
			// form.
			if (this.treeViewCableMaterial.SelectedNode.Tag == null) {
				return;
			}
			this.selected = true;
			this.Close ();
		}

		private void TreeViewCableMaterial_MouseMove (object sender, MouseEventArgs e)
		{
			// Hover selects a node only when the pointer is over its image, its label, or the area
			// right of its label. Over the indent, the expand button, or empty space, the
			// selection is cleared.
			if (e.Button == MouseButtons.None) {
				Point location = e.Location;
				TreeViewHitTestInfo info = this.treeViewCableMaterial.HitTest (location);
				if ((info.Location & TreeViewHitTestLocations.Image) == TreeViewHitTestLocations.Image ||
					(info.Location & TreeViewHitTestLocations.Label) == TreeViewHitTestLocations.Label ||
					(info.Location & TreeViewHitTestLocations.RightOfLabel) == TreeViewHitTestLocations.RightOfLabel) {
					this.treeViewCableMaterial.SelectedNode = info.Node;
				}
				else {
					this.treeViewCableMaterial.SelectedNode = null;
				}
			}
			GC.KeepAlive (this);
		}

		private void TreeViewCableMaterial_DrawNode (object sender, DrawTreeNodeEventArgs e)
		{
			// Node が選択されていて、TreeView が Focus を持たない場合
			if (!e.Node.TreeView.Focused && (e.State & (TreeNodeStates.Selected)) != 0) {
				// 選択された背景領域を取得
				Rectangle bg = e.Bounds;
				// Starts 1 px right of the given bounds and is 1 px narrower, keeping the same
				// right edge.
				bg = new Rectangle (bg.X + 1, bg.Y, e.Bounds.Width - 1, bg.Height);
				// Font を決定
				Font font;
				if (e.Node.NodeFont != null) {
					font = e.Node.NodeFont;
				}
				else {
					font = e.Node.TreeView.Font;
				}
				// 選択時の Node の背景色で塗りつぶし
				e.Graphics.FillRectangle (SystemBrushes.Highlight, bg);
				// 選択時の Node のテキスト色で境界線表示
				System.Windows.Forms.ControlPaint.DrawFocusRectangle (e.Graphics, bg,
					SystemColors.HighlightText, SystemColors.Highlight);
				// Node のテキストを表示
				TextRenderer.DrawText (e.Graphics
						, e.Node.Text
						, font
						, bg
						, SystemColors.HighlightText
						, SystemColors.Highlight
						, TextFormatFlags.VerticalCenter);
				GC.KeepAlive (this);
			}
			else {
				e.DrawDefault = true;
				GC.KeepAlive (this);
			}
		}

		private void TreeViewMaterial_MouseMove (object sender, MouseEventArgs e)
		{
			// Same hover rule as TreeViewCableMaterial_MouseMove, applied to the non-cable tree.
			if (e.Button == MouseButtons.None) {
				Point location = e.Location;
				TreeViewHitTestInfo info = this.treeViewMaterial.HitTest (location);
				if ((info.Location & TreeViewHitTestLocations.Image) == TreeViewHitTestLocations.Image ||
					(info.Location & TreeViewHitTestLocations.Label) == TreeViewHitTestLocations.Label ||
					(info.Location & TreeViewHitTestLocations.RightOfLabel) == TreeViewHitTestLocations.RightOfLabel) {
					this.treeViewMaterial.SelectedNode = info.Node;
				}
				else {
					this.treeViewMaterial.SelectedNode = null;
				}
			}
			GC.KeepAlive (this);
		}

		private void TreeViewMaterial_MouseClick (object sender, MouseEventArgs e)
		{
			// Same confirmation rule as the cable tree: left click only, on a leaf that carries a
			// Tag.
			if (e.Button != MouseButtons.Left) {
				GC.KeepAlive (this);
				return;
			}
			if (this.treeViewMaterial.SelectedNode == null) {
				return;
			}
			if (this.treeViewMaterial.SelectedNode.Tag == null) {
				return;
			}
			this.selected = true;
			this.Close ();
		}

		private void TreeViewMaterial_DrawNode (object sender, DrawTreeNodeEventArgs e)
		{
			// Node が選択されていて、TreeView が Focus を持たない場合
			if (!e.Node.TreeView.Focused && (e.State & (TreeNodeStates.Selected)) != 0) {
				// 選択された背景領域を取得
				Rectangle bg = e.Bounds;
				bg = new Rectangle (bg.X + 1, bg.Y, e.Bounds.Width - 1, bg.Height);
				// Font を決定
				Font font;
				if (e.Node.NodeFont != null) {
					font = e.Node.NodeFont;
				}
				else {
					font = e.Node.TreeView.Font;
				}
				// 選択時の Node の背景色で塗りつぶし
				e.Graphics.FillRectangle (SystemBrushes.Highlight, bg);
				// 選択時の Node のテキスト色で境界線表示
				System.Windows.Forms.ControlPaint.DrawFocusRectangle (e.Graphics, bg,
					SystemColors.HighlightText, SystemColors.Highlight);
				// Node のテキストを表示
				TextRenderer.DrawText (e.Graphics
						, e.Node.Text
						, font
						, bg
						, SystemColors.HighlightText
						, SystemColors.Highlight
						, TextFormatFlags.VerticalCenter);
				GC.KeepAlive (this);
			}
			else {
				e.DrawDefault = true;
				GC.KeepAlive (this);
			}
		}
		#endregion


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (DropDownWiringMaterial));
			this.radioArticleMark = new System.Windows.Forms.RadioButton ();
			this.radioMaterial = new System.Windows.Forms.RadioButton ();
			this.panelArticleMark = new System.Windows.Forms.Panel ();
			this.listBoxArticleMark = new System.Windows.Forms.ListBox ();
			this.label1 = new System.Windows.Forms.Label ();
			this.comboBoxGroup = new ValleLia.Forms.Controls.ComboBoxWithHeadline ();
			this.panelMaterial = new System.Windows.Forms.Panel ();
			this.tabControl1 = new System.Windows.Forms.TabControl ();
			this.tabPage1 = new System.Windows.Forms.TabPage ();
			this.treeViewCableMaterial = new ValleLia.Forms.Controls.TreeView ();
			this.tabPage2 = new System.Windows.Forms.TabPage ();
			this.treeViewMaterial = new ValleLia.Forms.Controls.TreeView ();
			this.panelArticleMark.SuspendLayout ();
			this.panelMaterial.SuspendLayout ();
			this.tabControl1.SuspendLayout ();
			this.tabPage1.SuspendLayout ();
			this.tabPage2.SuspendLayout ();
			this.SuspendLayout ();
			// 
			// radioArticleMark
			// 
			resources.ApplyResources (this.radioArticleMark, "radioArticleMark");
			// The form opens in article-mark mode, so panelArticleMark starts as the visible
			// panel.
			this.radioArticleMark.Checked = true;
			this.radioArticleMark.Name = "radioArticleMark";
			this.radioArticleMark.TabStop = true;
			this.radioArticleMark.UseVisualStyleBackColor = true;
			this.radioArticleMark.CheckedChanged += new System.EventHandler (this.RadioArticleMark_CheckedChanged);
			// 
			// radioMaterial
			// 
			resources.ApplyResources (this.radioMaterial, "radioMaterial");
			this.radioMaterial.Name = "radioMaterial";
			this.radioMaterial.UseVisualStyleBackColor = true;
			this.radioMaterial.CheckedChanged += new System.EventHandler (this.RadioMaterial_CheckedChanged);
			// 
			// panelArticleMark
			// 
			resources.ApplyResources (this.panelArticleMark, "panelArticleMark");
			this.panelArticleMark.Controls.Add (this.listBoxArticleMark);
			this.panelArticleMark.Controls.Add (this.label1);
			this.panelArticleMark.Controls.Add (this.comboBoxGroup);
			this.panelArticleMark.Name = "panelArticleMark";
			// 
			// listBoxArticleMark
			// 
			resources.ApplyResources (this.listBoxArticleMark, "listBoxArticleMark");
			// Items are ArticleMarkInfo objects, so each row shows its Name property.
			this.listBoxArticleMark.DisplayMember = "Name";
			this.listBoxArticleMark.Name = "listBoxArticleMark";
			this.listBoxArticleMark.ValueMember = "ID";
			this.listBoxArticleMark.MouseClick += new System.Windows.Forms.MouseEventHandler (this.ListBoxArticleMark_MouseClick);
			this.listBoxArticleMark.MouseMove += new System.Windows.Forms.MouseEventHandler (this.ListBoxArticleMark_MouseMove);
			// 
			// label1
			// 
			resources.ApplyResources (this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBoxGroup
			// 
			resources.ApplyResources (this.comboBoxGroup, "comboBoxGroup");
			this.comboBoxGroup.Name = "comboBoxGroup";
			this.comboBoxGroup.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxGroup.SelectedIndexChanged += new System.EventHandler (this.ComboBoxGroup_SelectedIndexChanged);
			// 
			// panelMaterial
			// 
			resources.ApplyResources (this.panelMaterial, "panelMaterial");
			this.panelMaterial.Controls.Add (this.tabControl1);
			this.panelMaterial.Name = "panelMaterial";
			// 
			// tabControl1
			// 
			resources.ApplyResources (this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add (this.tabPage1);
			this.tabControl1.Controls.Add (this.tabPage2);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			resources.ApplyResources (this.tabPage1, "tabPage1");
			this.tabPage1.Controls.Add (this.treeViewCableMaterial);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// treeViewCableMaterial
			// 
			resources.ApplyResources (this.treeViewCableMaterial, "treeViewCableMaterial");
			// Only the text is owner-drawn, which is what routes painting through
			// TreeViewCableMaterial_DrawNode.
			this.treeViewCableMaterial.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
			// Keeps the selection drawn while the tree is unfocused, which the DrawNode handler
			// relies on to paint hover selection.
			this.treeViewCableMaterial.HideSelection = false;
			this.treeViewCableMaterial.Name = "treeViewCableMaterial";
			this.treeViewCableMaterial.RowsDownButton = null;
			this.treeViewCableMaterial.RowsUpButton = null;
			this.treeViewCableMaterial.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler (this.TreeViewCableMaterial_DrawNode);
			this.treeViewCableMaterial.MouseClick += new System.Windows.Forms.MouseEventHandler (this.TreeViewCableMaterial_MouseClick);
			this.treeViewCableMaterial.MouseMove += new System.Windows.Forms.MouseEventHandler (this.TreeViewCableMaterial_MouseMove);
			// 
			// tabPage2
			// 
			resources.ApplyResources (this.tabPage2, "tabPage2");
			this.tabPage2.Controls.Add (this.treeViewMaterial);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// treeViewMaterial
			// 
			resources.ApplyResources (this.treeViewMaterial, "treeViewMaterial");
			// Owner-drawn text with HideSelection off, as for the cable tree, so
			// TreeViewMaterial_DrawNode paints the unfocused selection.
			this.treeViewMaterial.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
			this.treeViewMaterial.HideSelection = false;
			this.treeViewMaterial.Name = "treeViewMaterial";
			this.treeViewMaterial.RowsDownButton = null;
			this.treeViewMaterial.RowsUpButton = null;
			this.treeViewMaterial.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler (this.TreeViewMaterial_DrawNode);
			this.treeViewMaterial.MouseClick += new System.Windows.Forms.MouseEventHandler (this.TreeViewMaterial_MouseClick);
			this.treeViewMaterial.MouseMove += new System.Windows.Forms.MouseEventHandler (this.TreeViewMaterial_MouseMove);
			// 
			// DropDownWiringMaterial
			// 
			resources.ApplyResources (this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			// The form has no control box, so it closes through Enter, Escape, a confirming click,
			// or the caller.
			this.ControlBox = false;
			this.Controls.Add (this.radioMaterial);
			this.Controls.Add (this.radioArticleMark);
			this.Controls.Add (this.panelMaterial);
			this.Controls.Add (this.panelArticleMark);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "DropDownWiringMaterial";
			this.ShowInTaskbar = false;
			this.panelArticleMark.ResumeLayout (false);
			this.panelArticleMark.PerformLayout ();
			this.panelMaterial.ResumeLayout (false);
			this.tabControl1.ResumeLayout (false);
			this.tabPage1.ResumeLayout (false);
			this.tabPage2.ResumeLayout (false);
			this.ResumeLayout (false);
			this.PerformLayout ();
		}
		#endregion

		#region Dispose

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose (bool disposing)
		{
			// When disposing, the designer components are released first, and the finally block
			// runs base disposal even if that throws.
			if (disposing) {
				try {
					if (this.components != null) {
						this.components.Dispose ();
					}
					GC.KeepAlive (this);
				}
				finally {
					base.Dispose (true);
				}
			}
			else {
				base.Dispose (false);
			}
		}
		#endregion
	}
}
