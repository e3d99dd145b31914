using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// Editing the user's tabs and lists in the parts dialog (custom mode): the trailing tab that
	/// adds a tab, the tab and list menus, moving lists with the buttons and tabs and lists by
	/// dragging, and switching custom mode.
	/// </summary>
	public partial class SpotPartsCreateDialog
	{
		/// <summary>The last tab in custom mode is no tree's: choosing it adds a tab.</summary>
		private bool IsAddTabPage(TabPage tabPage)
		{
			SpotPartsTree treeParent = Arg.SelectTreeDialog;
			return tabPage != null && Arg.IsFolderCustomMode && treeParent != null && treeParent.FindTreeByTreeID(tabPage.Name) == null;
		}

		private void tabControlParts_Selecting(object sender, TabControlCancelEventArgs e)
		{
			if (IsAddTabPage(e.TabPage))
			{
				e.Cancel = true;
				AddTab();
			}
		}

		private void toolStripMenuTabAdd_Click(object sender, EventArgs e)
		{
			AddTab();
		}

		private void toolStripMenuTabName_Click(object sender, EventArgs e)
		{
			SpotPartsTree treeTab = GetSelectTreeTab();
			if (treeTab == null)
				return;
			var dialog = new UserPartsCreateTabDialog(false);
			dialog.Arg = Arg;
			dialog.TreeParent = Arg.SelectTreeDialog;
			dialog.TreeTab = treeTab;
			if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
			{
				TabPage tabPage = tabControlParts.SelectedTab;
				tabPage.Text = treeTab.Name;
				tabPage.ToolTipText = treeTab.Name;
			}
			GC.KeepAlive(this);
		}

		private void toolStripMenuTabDelete_Click(object sender, EventArgs e)
		{
			SpotPartsTree treeTab = GetSelectTreeTab();
			SpotPartsTree treeParent = Arg.SelectTreeDialog;
			if (treeTab == null || treeParent == null || !treeTab.IsUserPartsTab() || treeTab.IsEditLock())
				return;
			if (Application.MessageBox.Show("タブ「" + treeTab.Name + "」を削除します。よろしいですか？", this.Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
				return;
			// The files of the tab's parts go with it.
			Arg.DeleteFileSpotTree(treeTab);
			treeParent.Remove(treeTab);
			SetArgDefault(null);
			bfSelTabID = "";
			SetTabPage();
			GC.KeepAlive(this);
		}

		private void toolStripMenuTabIcon_Click(object sender, EventArgs e)
		{
			SpotPartsTree treeTab = GetSelectTreeTab();
			if (treeTab == null)
				return;
			EditIcon(treeTab);
			SetTabImages();
		}

		private void buttonListAdd_Click(object sender, EventArgs e)
		{
			AddList();
		}

		private void toolStripMenuListAdd_Click(object sender, EventArgs e)
		{
			AddList();
		}

		/// <summary>Adds a list to the selected tab, made as AddTab makes the tab's first list.</summary>
		private void AddList()
		{
			SpotPartsTree treeTab = GetSelectTreeTab();
			if (treeTab == null)
				return;
			var dialog = new UserPartsCreateListDialog(true);
			dialog.Arg = Arg;
			dialog.TreeParent = treeTab;
			SpotPartsTree treeList = new SpotPartsTree();
			treeList.Name = treeTab.GetUniqueName("リスト");
			dialog.TreeList = treeList;
			if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
			{
				treeTab.Add(treeList);
				if (Arg.IsUserDesignSymbolTab)
				{
					treeList.CtrlType = "Ctrl";
					treeList.CtrlClass = "DesignSymbolCtrl";
				}
				else
				{
					treeList.AddByName("フォルダ");
				}
				Arg.SelectTreeList = treeList;
				tabControlParts_SelectedIndexChanged(null, null);
			}
			GC.KeepAlive(this);
		}

		private void toolStripMenuListName_Click(object sender, EventArgs e)
		{
			SpotPartsTree treeList = GetSelectTreeList();
			if (treeList == null)
				return;
			var dialog = new UserPartsCreateListDialog(false);
			dialog.Arg = Arg;
			dialog.TreeParent = GetSelectTreeTab();
			dialog.TreeList = treeList;
			if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
			{
				var item = listBoxParts.Items[listBoxParts.SelectedIndex] as FlatButtonListBox.ItemData;
				if (item != null)
					item.Text = treeList.Name;
				listBoxParts.Refresh();
			}
			GC.KeepAlive(this);
		}

		private void buttonListUp_Click(object sender, EventArgs e)
		{
			int index = listBoxParts.SelectedIndex;
			if (0 < index)
				MoveTreeList(index, index - 1);
		}

		private void buttonListDown_Click(object sender, EventArgs e)
		{
			int index = listBoxParts.SelectedIndex;
			if (0 <= index && index < listBoxParts.Items.Count - 1)
				MoveTreeList(index, index + 1);
		}

		/// <summary>The tab menu edits only the user's own tabs that are not locked.</summary>
		private void contextMenuStripTab_Opening(object sender, CancelEventArgs e)
		{
			SpotPartsTree treeTab = GetSelectTreeTab();
			bool editable = treeTab != null && treeTab.IsUserPartsTab() && !treeTab.IsEditLock();
			toolStripMenuTabName.Enabled = editable;
			toolStripMenuTabDelete.Enabled = editable;
			toolStripMenuTabIcon.Enabled = editable;
		}

		/// <summary>The list menu edits the lists of the user's own tabs that are not locked.</summary>
		private void contextMenuStripList_Opening(object sender, CancelEventArgs e)
		{
			SpotPartsTree treeTab = GetSelectTreeTab();
			SpotPartsTree treeList = GetSelectTreeList();
			bool editableTab = treeTab != null && treeTab.IsUserPartsTab() && !treeTab.IsEditLock();
			toolStripMenuListAdd.Enabled = editableTab;
			toolStripMenuListName.Enabled = editableTab && treeList != null && !treeList.IsEditLock();
		}

		/// <summary>Switches custom mode; CheckBoxChanged reads the button's state.</summary>
		private void flatButtonCustomFolder_ButtonClick(object sender, EventArgs e)
		{
			CheckBoxChanged();
		}

		#region dragging tabs and lists
		private void tabControlParts_MouseDown(object sender, MouseEventArgs e)
		{
			isDragTab = false;
			dragIndexTab = -1;
			if (e.Button != MouseButtons.Left || !Arg.IsFolderCustomMode)
				return;
			dragPoint = e.Location;
			dragIndexTab = GetTabIndexAt(e.Location);
		}

		private void tabControlParts_MouseMove(object sender, MouseEventArgs e)
		{
			if (dragIndexTab < 0 || e.Button != MouseButtons.Left)
				return;
			System.Drawing.Size dragSize = SystemInformation.DragSize;
			if (System.Math.Abs(e.X - dragPoint.X) > dragSize.Width || System.Math.Abs(e.Y - dragPoint.Y) > dragSize.Height)
				isDragTab = true;
		}

		private void tabControlParts_MouseUp(object sender, MouseEventArgs e)
		{
			if (isDragTab)
			{
				int index = GetTabIndexAt(e.Location);
				if (0 <= index && index != dragIndexTab && !IsAddTabPage(tabControlParts.TabPages[index]))
					tabControlParts.SelectedIndex = MoveTreeTab(dragIndexTab, index);
			}
			isDragTab = false;
			dragIndexTab = -1;
		}

		private int GetTabIndexAt(System.Drawing.Point location)
		{
			for (int i = 0; i < tabControlParts.TabCount; i++)
			{
				if (tabControlParts.GetTabRect(i).Contains(location))
					return i;
			}
			return -1;
		}

		private void listBoxParts_MouseDown(object sender, MouseEventArgs e)
		{
			isDragList = false;
			dragIndexList = -1;
			if (e.Button != MouseButtons.Left || !Arg.IsFolderCustomMode)
				return;
			dragPoint = e.Location;
			dragIndexList = listBoxParts.IndexFromPoint(e.Location);
		}

		private void listBoxParts_MouseMove(object sender, MouseEventArgs e)
		{
			if (dragIndexList < 0 || e.Button != MouseButtons.Left)
				return;
			System.Drawing.Size dragSize = SystemInformation.DragSize;
			if (System.Math.Abs(e.X - dragPoint.X) > dragSize.Width || System.Math.Abs(e.Y - dragPoint.Y) > dragSize.Height)
				isDragList = true;
		}

		private void listBoxParts_MouseUp(object sender, MouseEventArgs e)
		{
			if (isDragList)
			{
				int index = listBoxParts.IndexFromPoint(e.Location);
				if (0 <= index && index != dragIndexList)
					MoveTreeList(dragIndexList, index);
			}
			isDragList = false;
			dragIndexList = -1;
		}
		#endregion

		/// <summary>The dialog's own resources when it is disposed: the designer's components and the icon cache.</summary>
		private void ReleaseResources()
		{
			DisposeComponents();
			if (images != null)
				images.Clear();
		}

		/// <summary>Tells the list's control that the dialog closes.</summary>
		private void SpotPartsCreateDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (control != null)
				control.OnClosingCtrl();
		}

		/// <summary>Lays the list's control out again with the dialog.</summary>
		private void SpotPartsCreateDialog_Layout(object sender, LayoutEventArgs e)
		{
			if (control != null)
				control.PerformLayoutOfControls();
		}
		// A shortcut to the selected list on the shortcut bar, as the parts tree's folder shortcut
		// makes one; with the debug switch that renames the item, the dialog closes for CSV placement.
		private void toolStripMenuListShortcut_Click(object sender, EventArgs e)
		{
			if (Application.Debug && Application.GetDebug("自動配置の制限解除"))
			{
				DialogResult = DialogResult.Ignore;
				return;
			}
			SpotPartsTree treeList = GetSelectTreeList();
			SpotPartsTree treeTab = GetSelectTreeTab();
			if (treeList == null)
				return;
			string cmdID = Arg.GetShortcutCmdID();
			string description = (treeTab != null ? treeTab.Name + " " : "") + treeList.Name;
			bool ext;
			switch (Arg.DlgFileType)
			{
				case ValleLia.Databases.PartsSheetFileTypes.User:
				case ValleLia.Databases.PartsSheetFileTypes.UserSharing:
				case ValleLia.Databases.PartsSheetFileTypes.Maker:
				case ValleLia.Databases.PartsSheetFileTypes.MakerSharing:
					ext = true;
					break;
				default:
					ext = false;
					break;
			}
			Application.ShortcutBar.AddItemWithDialog(cmdID, treeList.FullPath, description, null, cmdID, ext);
		}

		/// <summary>The custom panel's drop-down button opens the tab menu under it.</summary>
		private void flatButtonDropDown_ButtonClick(object sender, EventArgs e)
		{
			contextMenuStripTabEdit.Show(flatButtonDropDown, 0, flatButtonDropDown.Height);
		}

		/// <summary>Outside custom mode the drop-down button offers only the plain tab copy.</summary>
		private void flatButtonSystemDropDown_ButtonClick(object sender, EventArgs e)
		{
			contextMenuStripTabEditNotCustomize.Show(flatButtonSystemDropDown, 0, flatButtonSystemDropDown.Height);
		}

		/// <summary>
		/// Copies the selected tab to a new tab at the end (before the tab that adds tabs): its
		/// lists with their names and controls, and unless notCustomize also their items. Each copy
		/// gets its own tree ID, so the pages map back to the new nodes.
		/// </summary>
		private void TabCopyDesignSymbolMenuClick(bool notCustomize)
		{
			SpotPartsTree treeTab = GetSelectTreeTab();
			SpotPartsTree treeParent = Arg.SelectTreeDialog;
			if (treeTab == null || treeParent == null)
				return;
			SpotPartsTree copyTab = CopyTree(treeTab, notCustomize);
			copyTab.Name = treeParent.GetUniqueName(treeTab.Name);
			Arg.DataChangeing = true;
			int insertIndex = Arg.IsFolderCustomMode ? tabControlParts.TabCount - 1 : tabControlParts.TabCount;
			treeParent.Add(copyTab);
			tabControlParts.TabPages.Insert(insertIndex, CreateTabPages(copyTab));
			SetTabImages();
			tabControlParts.SelectedIndex = insertIndex;
			Arg.DataChangeing = false;
			tabControlParts_SelectedIndexChanged(null, null);
		}

		private static SpotPartsTree CopyTree(SpotPartsTree source, bool withoutItems)
		{
			SpotPartsTree copy = new SpotPartsTree();
			string treeID = copy.TreeID;
			copy.Copy(source);
			copy.TreeID = treeID;
			for (int i = 0; i < source.Count; i++)
				copy.Add(CopyTree(source.get_Item(i), withoutItems));
			for (int i = 0; !withoutItems && i < source.TreeItemCount; i++)
				copy.AddTreeItem(source.get_TreeItem(i));
			return copy;
		}

		/// <summary>
		/// Whether the edit spreads to the drawing's other parts of the same kind ("same parts"
		/// chosen in the target group shown), and how: the size box gives all sizes, the same
		/// size, sizes above or below; the purpose/layer box in use gives all, the same purpose or
		/// the same layer.
		/// </summary>
		public bool IsExpandEntityForFittingReplace(ref EditTargetSize sizeType, ref EditTargetPurposeLayer purposeType)
		{
			ValueBox purposeBox;
			if (groupBoxTarget1.Visible)
			{
				if (!radioButtonSameParts1.Checked)
					return false;
				sizeType = (EditTargetSize)(valueBoxSize.SelectedIndex + 1);
				purposeBox = valueBoxPurposeLayer1.Enabled ? valueBoxPurposeLayer1 : valueBoxPurposeLayer2;
			}
			else
			{
				if (!radioButtonSameParts2.Checked)
					return false;
				sizeType = EditTargetSize.AllSize;
				purposeBox = valueBoxPurposeLayer3;
			}
			switch (purposeBox.SelectedIndex)
			{
				case 1: purposeType = EditTargetPurposeLayer.SamePurpose; break;
				case 2: purposeType = EditTargetPurposeLayer.SameLayer; break;
				default: purposeType = EditTargetPurposeLayer.AllPurpose; break;
			}
			return true;
		}

		/// <summary>Fittings of mixed sizes keep each its size: each is fitted to the nearest item of the chosen folder.</summary>
		public bool GetEditBeforeSizeFitForFittingReplace()
		{
			return Arg.EditMixiedSelect;
		}
	}
}
