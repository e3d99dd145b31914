/*
 * Handles the mouse, drag-and-drop and value-change events of the parts tree view and the parts
 * list box. Selecting a tree folder runs treeView_AfterSelect, which rebuilds the list box from
 * that folder's tree items, restores a remembered list index and enables controls by entity type
 * and group. A drag starts from a tree node or from the list box with a DropItem.
 * treeView_DragOver decides whether a move is allowed, and treeView_DragDrop builds a parent
 * DropItem and passes both items to treeView_DragMoveItem, which moves the model objects.
 * Arg.DataChangeing is the shared flag that suppresses change handlers while the list is refilled,
 * and the value handlers store each edit through Arg.SetPreviousValue keyed by PreviousItemID.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities;

using ValleLia.Tools;
using ValleLia.Databases;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// ツリーコントロールのパーツコントロール
	/// </summary>
	public partial class SpotPartsCtrlTree : SpotPartsControl, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Moves a dragged item under a drop target, in two cases. A tree folder dropped on a tree
		/// folder or tree list moves the SpotPartsTree itself, and only when Arg.CheckTreeEdit
		/// returns an edit type other than None. A parts folder dropped on a tree folder moves both
		/// the TreeNode and its SpotPartsTreeItem. Any other pairing does nothing.
		/// </summary>
		void treeView_DragMoveItem(DropItem dropItemParent, DropItem dropItem)
		{
			if ((dropItemParent.ItemType == Types.TreeFolder && dropItem.ItemType == Types.TreeFolder)
					|| (dropItemParent.ItemType == Types.TreeList && dropItem.ItemType == Types.TreeFolder))
			{
				SpotPartsTree thisTreeTarget = dropItem.Tree;
				if (Arg.CheckTreeEdit(false, dropItemParent.Tree, thisTreeTarget, thisTreeTarget.Name) != SpotPartsCommandArg.TreeEditTypes.None)
				{
					SpotPartsTree thisTree = dropItem.Tree;
					SpotPartsTree thisTreeParent = dropItemParent.Tree;

					// 移動
					thisTree.Parent.Remove(thisTree);	// RemoveChild
					// The folder is appended only after it has been detached from its old parent,
					// so it ends up listed once, under the drop target.
					thisTreeParent.Append(thisTree);	// AddChild

					string dfParamFile = "";
					// サイズ式のデフォルトファイル変更
					Arg.SetDefault(thisTree.FullPath, Arg.DefaultFullID, dfParamFile);

					// Only when the control is hosted in a SpotPartsCreateDialog does it clear
					// bfSelListID and call SetTabPage and PartsEditModeChanged to refresh the
					// dialog after the move; other parent forms skip this step.
					SpotPartsCreateDialog thisDlg = this.ParentForm as SpotPartsCreateDialog;
					if (thisDlg != null)
					{
						thisDlg.bfSelListID = "";
						thisDlg.SetTabPage();
						PartsEditModeChanged();
					}
					// Reselects the moved folder so that it stays the current selection.
					treeView.SelectTreeNode(thisTree);  // ノード選択 
				}
			}
			else if (dropItemParent.ItemType == Types.TreeFolder && dropItem.ItemType == Types.PartsFolder)
			{
				treeView.SetChildNode(dropItemParent.Node);     // ダミーノードがあれば削除（TreeViewの展開ためのダミーノードを無くす必要あり）

				dropItemParent.Node.Expand();

				// The visible node is moved only when the DropItem carries one; the model move
				// below runs either way.
				if (dropItem.Node != null)
				{
					dropItem.Node.Parent.Nodes.Remove(dropItem.Node);
					dropItemParent.Node.Nodes.Add(dropItem.Node);
				}
				SpotPartsTreeItem treeItem = dropItem.TreeItem;
				SpotPartsTree tree = dropItemParent.Tree;
				// The tree item is detached from its current parent tree before it is added to the
				// target, and ResetSpotPartsTreeItems runs only after the model has changed.
				treeItem.Parent.RemoveTreeItem(treeItem);
				tree.AddTreeItem(treeItem);
				ValleLia.Application.ResetSpotPartsTreeItems();

				string dfParamFile = "";
				// サイズ式のデフォルトファイル変更
				Arg.SetDefault(tree.FullPath, Arg.DefaultFullID, dfParamFile);

			}
		}

		/// <summary>
		/// Any mouse button press selects the node under the pointer, so the commands and drags
		/// that follow act on that node. A press on empty space leaves the selection as it was.
		/// </summary>
		public void treeView_MouseDown(object sender, MouseEventArgs e)
		{
			// マウスポインタの下のノードを選択する 
			System.Drawing.Point p = e.Location;
			System.Windows.Forms.TreeNode node = treeView.GetNodeAt(p);
			if (node != null)
			{
				treeView.SelectedNode = node;
			}
		}

		/// <summary>
		/// Rebuilds the parts list for the selected folder. The body runs only while
		/// Arg.DataChangeing is false, and it sets the flag itself, so list changes made here do
		/// not re-enter this handler or the list's change handlers. listBoxPartsItem_RowsMoveInsert
		/// also calls it directly with null arguments; sender and e are never read.
		/// </summary>
		public void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			SpotPartsCommandArg arg = Arg;
			if (!arg.DataChangeing)
			{
				arg.DataChangeing = true;
				string thisPartsEntityTypeName = null;
				SpotPartsTree thisTree;

				thisTree = GetSelectTreeFolder();
				// With no selected folder, or with the root folder, which has no parent, control
				// goes to the else branch.
				if (thisTree != null && thisTree.Parent != null)
				{
					// bfSelTreeFolderID caches the folder last shown, so reselecting the same
					// folder leaves the list untouched. Clearing it forces a rebuild.
					if (bfSelTreeFolderID != thisTree.TreeID)
					{
						bfSelTreeFolderID = thisTree.TreeID;

						// The selected folder's path is remembered under ParametersKeyList +
						// ".Index" only outside edit mode.
						if (!Arg.IsEdit)
						{
							// 選択したフォルダを記憶
							string sKey;
							sKey = Arg.ParametersKeyList + ".Index";
							ValleLia.Application.Parameters.set_String(sKey, thisTree.FullPath);
						}

						listBoxPartsItem.Items.Clear();
						buttonItemAdd.Enabled = !Arg.IsEdit && Arg.IsUserPartsTab;

						// 寸法を変更するボタン
						splitContainerSize.Panel1Collapsed = !ShowChangeSize;
						// In edit mode, outside the machine dialog, the edit-mode checkbox takes
						// the place and position of the normal change-size checkbox.
						if (Arg.IsEdit && !Arg.IsMachineDlg)
						{
							this.checkBoxChangeSize.Visible = false;
							this.checkBoxChangeSizeForEdit.Visible = true;
							Point thisPoint = this.checkBoxChangeSize.Location;
							this.checkBoxChangeSizeForEdit.Location = thisPoint;
						}

						// 寸法を変更できるか
						splitContainerSingle.Panel1Collapsed = !ShowChangeSingle;
						int lastIndex;

						// Removes items that have no parts folder, walking from the last index
						// down so that a removal does not shift the indexes still to be visited.
						// For example, with 3 items and index 1 removed, the walk visits 2, 1 and
						// 0, and index 0 is unaffected.
						lastIndex = thisTree.TreeItemCount - 1;
						if (lastIndex >= 0)
						{
							for (int iIndex = lastIndex; iIndex >= 0; iIndex -= 1)
							{
								SpotPartsTreeItem treeItem;
								treeItem = thisTree.get_TreeItem(iIndex);
								if (Arg.LoadPartsSheets.GetPartsFolder(treeItem) == null)
								{
									thisTree.RemoveTreeItem(treeItem);
								}
							}
						}

						PartsFolder thisPartsFolder;
						int lastTreeIndex = -1;
						int listBoxIndex = -1;
						int n;

						// Fills the list through SetListView for each remaining item, passing
						// lastTreeIndex by ref across the calls. Any result other than -1 becomes
						// the index to select, so the last such result wins. The entity type name
						// of the first parts folder decides the code controls further down.
						for (n = 0; n < thisTree.TreeItemCount; n++)
						{
							SpotPartsTreeItem treeItem;
							treeItem = thisTree.get_TreeItem(n);
							thisPartsFolder = Arg.LoadPartsSheets.GetPartsFolder(treeItem);
							if (thisPartsFolder != null)
							{
								int x1 = SetListView(ref lastTreeIndex, thisPartsFolder);

								listBoxIndex = (x1 == -1) ? listBoxIndex : x1;

								if (string.IsNullOrEmpty(thisPartsEntityTypeName))
								{
									thisPartsEntityTypeName = thisPartsFolder.EntityTypeName;
								}
							}
						}
						// If SetListView gave no index, the index stored under ParametersKeyList +
						// ".ItemIndex" is used, with -1 when nothing is stored.
						if (listBoxIndex < 0)
						{
							string sKey;
							sKey = ".ItemIndex";
							listBoxIndex = ValleLia.Application.Parameters.GetInt32(arg.ParametersKeyList + sKey, -1);
						}

						// 最後に選択したパーツ・フォルダがリストボックスにある場合、選択する
						if (listBoxIndex >= 0 && listBoxIndex < listBoxPartsItem.Items.Count)
						{
							listBoxPartsItem.SelectedIndex = listBoxIndex;
						}
						else if (listBoxPartsItem.Items.Count > 0 && listBoxPartsItem.SelectedIndex < 0)
						{
							// リストボックス選択位置が無い場合
							listBoxIndex = listBoxPartsItem.Items.Count / 2;
							// Integer division picks the middle row: 7 items give index 3, and 1
							// item gives index 0.
							listBoxPartsItem.SelectedIndex = listBoxIndex;
						}
					}
				}
				else
				{

					// カレントフォルダがなければ
					ShowPartsCodeControl(true);
					// With no current folder, script mode shows the system dummy parts folder.
					// Edit mode with no selection or a mixed selection shows Arg.SelectPartsFolder
					// once and then clears both flags, so the next selection takes the normal
					// path. In every other case the list is emptied.
					if (Arg.IsScript)
					{
						PartsFolder thisDummyPartsFolder;
						thisDummyPartsFolder = Arg.LoadPartsSheetsSystem.GetPartsFolder(PartsID.GetDummyPartsID());
						if (thisDummyPartsFolder != null)
						{
							int index = -1;
							listBoxPartsItem.Items.Clear();
							SetListView(ref index, thisDummyPartsFolder);
							listBoxPartsItem.SelectedIndex = 0;
						}
					}
					else
					{
						if (Arg.IsEdit && (Arg.EditNotSelect || Arg.EditMixiedSelect))
						{
							// 編集モードでパーツが選択してなく、選択したフォルダ内に何かあるなら、一つ目を
							int index = -1;
							listBoxPartsItem.Items.Clear();
							SetListView(ref index, Arg.SelectPartsFolder);
							listBoxPartsItem.SelectedIndex = 0;
							Arg.EditNotSelect = false;
							Arg.EditMixiedSelect = false;
						}
						else
						{
							// Clearing the cache makes the next valid folder selection rebuild the
							// list, even when it is the folder shown before.
							bfSelTreeFolderID = "";
							buttonItemAdd.Enabled = false;
							listBoxPartsItem.Items.Clear();
						}
					}
				}
				// The flag is cleared before PartsItemSelectedChanged runs, so that call and the
				// handlers it triggers see normal state.
				arg.DataChangeing = false;

				// thisPartsEntityTypeName is set only when a changed folder was loaded and a parts
				// folder was found. The enabling below is therefore skipped for the else branch
				// and for a reselected folder.
				if (!string.IsNullOrEmpty(thisPartsEntityTypeName))
				{
					if (listBoxPartsItem.Items.Count > 0)
					{
						tabControlView.Enabled = true;
						textBoxPartsName.Enabled = !Arg.IsIlluminationCalculation && !Arg.IsDesignSymbolRefParts;
						textBoxPartsNo.Enabled = !Arg.IsIlluminationCalculation && !Arg.IsDesignSymbolRefParts;
					}
				}

				// 並び替え
				buttonSort.Enabled = (listBoxPartsItem.Items.Count > 0);

				PartsItemSelectedChanged();

				// Decides whether the code controls are shown. If the list is empty, enabled stays
				// true. Otherwise the code boxes are enabled when the entity type allows parts
				// codes and either this is the user parts tab or the group key is not an electric
				// group. "Etc" is the key used when no group is selected.
				if (!string.IsNullOrEmpty(thisPartsEntityTypeName))
				{
					bool enabled = true;

					if (listBoxPartsItem.Items.Count > 0) {

						if (PartsEntity.IsPartsCodeEnabled(thisPartsEntityTypeName))
						{
							string groupKey = "Etc";
							int groupIndex;
							groupIndex = comboBoxGroupType.SelectedIndex;
							if (groupIndex >= 0 && groupIndex < comboBoxGroupType.Items.Count)
							{
								AggregateInfosGroup thisAggregateInfosGroup = comboBoxGroupType.Items[groupIndex] as AggregateInfosGroup;
								if (thisAggregateInfosGroup != null)
								{
									groupKey = thisAggregateInfosGroup.Key;
								}
							}
							if (!Arg.IsUserPartsTab && AggregateInfos.IsElectricGroupKey(groupKey))                        // ユーザーが追加する場合は編集禁止タグも無視
                            {
								enabled = false;
							}
							else
							{
								textBoxPartsCode.Enabled = true;
								textBoxPartsSubCode.Enabled = true;
							}
						}
						else
						{
							enabled = false;
						}
					}

					ShowPartsCodeControl(enabled);
				}
			}
		}

		/// <summary>
		/// A tree drag starts only with the left button, in folder-custom mode, and off the maker
		/// parts tab. The root node, which has no parent, cannot be dragged.
		/// </summary>
		public void treeView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if (e.Button == MouseButtons.Left && Arg.IsFolderCustomMode && !Arg.IsMakerPartsTab)   // パーツマスタコード取得中はドラッグ禁止
			{
				TreeNode thisNode;
				thisNode = e.Item as TreeNode;
				if (thisNode != null && thisNode.Parent != null)
				{
					DropItem dropItem = new DropItem();
					dropItem.Node = thisNode;
					dropItem.ItemType = GetType(thisNode);
					dropItem.TreeItem = GetSelectTreeItem(thisNode);
					dropItem.Tree = GetSelectTreeFolder(thisNode);
					this.DoDragDrop(dropItem, DragDropEffects.Move);
				}
			}
		}
		/// <summary>
		/// The effect starts at None and is raised to Move only in two cases. A tree folder may go
		/// anywhere except onto itself or a node below it, and a parts folder only onto a tree
		/// folder.
		/// </summary>
		public void treeView_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
			if (!e.Data.GetDataPresent(typeof(DropItem)))
				return;

			TreeNode targetTreeNode = treeView.DropTreeNode;
			DropItem thisParentDropItem = e.Data.GetData(typeof(DropItem)) as DropItem;
			if (thisParentDropItem != null && targetTreeNode != null)
			{
				Types targetType = GetType(targetTreeNode);
				// The FullPath prefix test rejects the dragged node and its descendants; for
				// example, dragging A\B over A\B\C matches, so no move is allowed. A tree-folder
				// drag is otherwise allowed onto any node type, and treeView_DragMoveItem ignores
				// the pairings it does not handle.
				if (thisParentDropItem.ItemType == Types.TreeFolder)
				{
					// 自分自身とその配下には移動できない
					if (!targetTreeNode.FullPath.StartsWith(thisParentDropItem.Node.FullPath))
					{
						e.Effect = DragDropEffects.Move;
					}
				}
				else if (thisParentDropItem.ItemType == Types.PartsFolder && targetType == Types.TreeFolder)
				{
					e.Effect = DragDropEffects.Move;
				}
			}
		}

		/// <summary>
		/// Describes the target through GetSelectTreeListOrFolder, so that a tree list can act as
		/// the parent. The target is expanded afterwards whether or not a move took place.
		/// </summary>
		public void treeView_DragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(DropItem)))
			{
				TreeNode targetTreeNode = treeView.DropTreeNode;
				DropItem thisDropItem = e.Data.GetData(typeof(DropItem)) as DropItem;
				if (thisDropItem != null && targetTreeNode != null)
				{
					DropItem parentDropItem = new DropItem();
					parentDropItem.Node = targetTreeNode;
					parentDropItem.ItemType = GetType(targetTreeNode);
					parentDropItem.TreeItem = GetSelectTreeItem(targetTreeNode);
					parentDropItem.Tree = GetSelectTreeListOrFolder(targetTreeNode);
					treeView_DragMoveItem(parentDropItem, thisDropItem);
					parentDropItem.Node.Expand();
				}
			}
		}

		/// <summary>
		/// Leaves all node drawing to the default renderer.
		/// </summary>
		public void treeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			e.DrawDefault = true;
		}

		/// <summary>
		/// A double-click on the tree closes the parent form with OK only when IsChangeSize is true
		/// and a part is selected.
		/// </summary>
		public void treeView_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (this.IsChangeSize() && GetPartsItem() != null)
			{
				this.ParentForm.DialogResult = DialogResult.OK;
			}
		}
		/// <summary>
		/// Returns the original index, so the move does not take effect, when no tree node is
		/// selected; otherwise it returns the new index.
		/// </summary>
		int listBoxPartsItem_MoveItem(int indexBf, int indexAf)
		{
			if (treeView.SelectedNode == null)
			{
				return indexBf;
			}

			Arg.DataChangeing = true;

			Arg.DataChangeing = false;

			return indexAf;
		}
		/// <summary>
		/// Only a user selection change, not a list refill, unchecks both change-size checkboxes
		/// before the detail view is refreshed.
		/// </summary>
		void listBoxPartsItem_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!Arg.DataChangeing)
			{
				if (checkBoxChangeSize.Checked)
				{
					// userChangeSizeCheck keeps its value from before the programmatic uncheck,
					// whatever the checkbox's own handler does with it.
					bool bUserChange = userChangeSizeCheck;
					checkBoxChangeSize.Checked = false;
					this.userChangeSizeCheck = bUserChange;
				}
				if (this.checkBoxChangeSizeForEdit.Checked)
				{
					checkBoxChangeSizeForEdit.Checked = false;
				}
				PartsItemSelectedChanged();
			}
		}
		/// <summary>
		/// Records the row and point of a single left click as a possible drag start, under the
		/// same mode rules as a tree drag.
		/// </summary>
		void listBoxPartsItem_MouseDown(object sender, MouseEventArgs e)
		{
			if (Arg.IsFolderCustomMode && !Arg.IsMakerPartsTab && e.Button == MouseButtons.Left && e.Clicks == 1)
			{
				System.Windows.Forms.ListBox lb = listBoxPartsItem;
				this.dragIndexItem = lb.IndexFromPoint(e.X, e.Y); // ドラッグ開始ポイントを記録

				this.dragPoint = e.Location;

			}
		}
		/// <summary>
		/// Clearing the start row means that a later move with the button held cannot start a drag
		/// from a stale row.
		/// </summary>
		void listBoxPartsItem_MouseUp(object sender, MouseEventArgs e)
		{
			this.dragIndexItem = -1; // ドラッグスタートアイテム無し
		}
		/// <summary>
		/// The DropItem is built from the part returned by GetPartsItem; dragIndexItem is used only
		/// to check that the pressed row holds an item.
		/// </summary>
		void listBoxPartsItem_MouseMove(object sender, MouseEventArgs e)
		{
			if (Arg.IsFolderCustomMode && !Arg.IsMakerPartsTab && this.dragIndexItem >= 0 && listBoxPartsItem.SelectedIndex >= 0 && e.Button == MouseButtons.Left)
			{
				// A drag begins only once the pointer is more than 5 pixels from the press point
				// on either axis. A move from (10,10) to (16,12) starts one; a move to (14,14)
				// does not.
				if (System.Math.Abs(this.dragPoint.X - e.Location.X) > 5 || System.Math.Abs(this.dragPoint.Y - e.Location.Y) > 5)
				{

					ValleLia.Databases.PartsItem selectedPartsItem = GetPartsItem();
					int i;
					i = this.dragIndexItem;

					if (listBoxPartsItem.Items[i] != null && selectedPartsItem != null)
					{
						DropItem item = new DropItem();
						item.Node = GetSelectTreeNode(selectedPartsItem);
						item.TreeItem = GetSelectTreeItem(selectedPartsItem);
						item.Tree = GetSelectTreeFolder();
						item.ItemType = Types.PartsFolder;
						this.DoDragDrop(item, DragDropEffects.Move);
					}
				}
			}
		}
		void listBoxPartsItem_DragOver(object sender, DragEventArgs e) { }
		void listBoxPartsItem_DragDrop(object sender, DragEventArgs e)
		{
			this.dragIndexItem = -1; // ドラッグスタートアイテム無し
		}
		void listBoxPartsItem_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			// ドラッグ操作をキャンセルする

			e.Action = DragAction.Cancel;
		}

		void listBoxPartsItem_ItemDoubleClick(object sender, System.EventArgs e)
		{
			if (GetPartsItem() != null)
			{
				if (Arg.IsFolderCustomMode && !Arg.IsMakerPartsTab)
				{
					toolStripMenuItemEdit_Click(null, null);
				}
				else
				{
					this.ParentForm.DialogResult = DialogResult.OK;
				}
			}
		}

		/// <summary>
		/// Adjusts a row move in the list box before it happens. A drop outside every item is
		/// refused.
		/// </summary>
		void listBoxPartsItem_RowsMove(object sender, ListBoxRowsMoveEventArgs e)
		{
			Point targetPoint = e.TargetPoint;

			Rectangle firstRc = listBoxPartsItem.GetItemRectangle(0);
			int itemHeight = firstRc.Height;
			Size clientSize = listBoxPartsItem.ClientSize;
			// columnItems is the number of rows that fit in one column. With a client height of
			// 100 and an item height of 20 it is 5, so drops on indexes 4, 9 and so on count as
			// the last row of a column; the item then goes below that row.
			int columnItems = clientSize.Height / itemHeight;

			int dropIndex = listBoxPartsItem.IndexFromPoint(targetPoint.X, targetPoint.Y);

			if (dropIndex < 0)
			{
				e.RowsMove = false;     // 移動拒否
			}
			else if ((dropIndex + 1) % columnItems == 0 && e.TargetRowIndex != dropIndex)       // 最後の列
			{
				e.TargetRowIndex = dropIndex;
				e.DropToUpper = false;
			}
		}
		/// <summary>
		/// Only for a user part does this handler reorder the SpotPartsTreeItem inside its parent
		/// tree and set e.Manually; for other parts nothing is done here.
		/// </summary>
		void listBoxPartsItem_RowsMoveInsert(object sender, ListBoxRowsMoveInsertEventArgs e)
		{
			int index0 = e.RowIndexes[0];
			ValleLia.Databases.PartsItem thisPartsItem = (this.listBoxPartsItem.Items[index0] as ListPartsItem).PartsItem;
			if (thisPartsItem != null && thisPartsItem.IsUserParts())
			{
				SpotPartsTreeItem thisTreeItem = GetSelectTreeItem(thisPartsItem);
				if (thisTreeItem != null)
				{
					SpotPartsTree thisTreeItemParent = thisTreeItem.Parent;
					int targetRowIndex = e.TargetRowIndex;
					int bfTreeItemIndex = thisTreeItemParent.FindTreeItemIndex(thisTreeItem);

					if (bfTreeItemIndex >= 0)
					{
						// The item is removed before it is reinserted, so a target after the old
						// position shifts down by one. For example, old index 1 with target 4
						// gives an insert at 3.
						if (targetRowIndex > bfTreeItemIndex)
						{
							targetRowIndex--;
						}
						thisTreeItemParent.RemoveTreeItem(thisTreeItem);
						thisTreeItemParent.InsertTreeItem(targetRowIndex, thisTreeItem);

						this.treeView.ResetFolderImageIndex();

						// Clearing the cache and calling treeView_AfterSelect directly rebuilds
						// the list in the new order.
						this.bfSelTreeFolderID = "";
						treeView_AfterSelect(null, null);

						// A target equal to the item count is past the end of the list, so the
						// last row is selected instead: 5 items and target 5 give index 4.
						if (targetRowIndex == this.listBoxPartsItem.Items.Count)
						{
							targetRowIndex--;
						}
						this.listBoxPartsItem.SelectedIndex = targetRowIndex;
					}
				}
				e.Manually = true;
			}
		}

		/// <summary>
		/// 集約情報を集約しないボタンのチェック状態が変更された
		/// </summary>
		void radioButtonNonAggregate_CheckedChanged(object sender, EventArgs e)
		{
			// The grouping controls follow the radio button on every call, even while data is
			// being loaded; only the stored value is guarded.
			comboBoxGroup1.Enabled = !radioButtonNonAggregate.Checked;
			comboBoxGroup2.Enabled = !radioButtonNonAggregate.Checked;
			comboBoxGroup3.Enabled = !radioButtonNonAggregate.Checked;
			labelPartsNo.Enabled = !radioButtonNonAggregate.Checked;
			labelPartsNoTitle.Enabled = !radioButtonNonAggregate.Checked;
			labelPartsName.Enabled = !radioButtonNonAggregate.Checked;
			labelPartsNameTitle.Enabled = !radioButtonNonAggregate.Checked;

			// The same guard is used by every value handler below: nothing is stored without Arg,
			// during a list refill, or with no part selected.
			if (Arg == null || Arg.DataChangeing || GetPartsItem() == null)
				return;

			string NonAggregate;
			if (radioButtonNonAggregate.Checked)
			{
				NonAggregate = "TRUE";
			}
			else
			{
				NonAggregate = "FALSE";
			}
			// The choice is stored as the text TRUE or FALSE under NonAggregate for the item
			// PreviousItemID.
			Arg.SetPreviousValue(this.PreviousItemID, "NonAggregate", NonAggregate);
		}

		/// <summary>
		/// 集約条件１選択テキストが変更されたとき
		/// </summary>
		void comboBoxGroup1_TextChanged(object sender, System.EventArgs e)
		{
			if (Arg == null || Arg.DataChangeing || GetPartsItem() == null)
				return;
			Arg.SetPreviousValue(this.PreviousItemID, "AggregateGroup1", comboBoxGroup1.Text);
		}
		/// <summary>
		/// 集約条件２選択テキストが変更されたとき
		/// </summary>
		void comboBoxGroup2_TextChanged(object sender, System.EventArgs e)
		{
			if (Arg == null || Arg.DataChangeing || GetPartsItem() == null)
				return;
			Arg.SetPreviousValue(this.PreviousItemID, "AggregateGroup2", comboBoxGroup2.Text);
		}

		/// <summary>
		/// 集約条件３選択テキストが変更されたとき
		/// </summary>
		void comboBoxGroup3_TextChanged(object sender, System.EventArgs e)
		{
			if (Arg == null || Arg.DataChangeing || GetPartsItem() == null)
				return;
			Arg.SetPreviousValue(this.PreviousItemID, "AggregateGroup3", comboBoxGroup3.Text);
		}

		/// <summary>
		/// 集約表示名が変更されたとき
		/// </summary>
		void textBoxPartsName_TextChanged(object sender, System.EventArgs e)
		{
			if (Arg == null || Arg.DataChangeing || GetPartsItem() == null)
				return;
			// The label mirrors the box's text before the value is stored.
			labelPartsName.Text = textBoxPartsName.Text;
			Arg.SetPreviousValue(this.PreviousItemID, "AggregateMachineName", textBoxPartsName.Text);
		}

		/// <summary>
		/// 集約型式が変更されたとき
		/// </summary>
		void textBoxPartsNo_TextChanged(object sender, System.EventArgs e)
		{
			if (Arg == null || Arg.DataChangeing || GetPartsItem() == null)
				return;
			labelPartsNo.Text = textBoxPartsNo.Text;
			Arg.SetPreviousValue(this.PreviousItemID, "AggregateModelNumber", textBoxPartsNo.Text);
		}

		void dataGridViewParam_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (Arg == null || Arg.DataChangeing || GetPartsItem() == null)
				return;
			// Key and value come from columns 1 and 2 of the edited row and are stored under
			// "Prm." plus the key. A cell that does not hold a string gives null.
			string sKey = dataGridViewParam.Rows[e.RowIndex].Cells[1].Value as string;
			string s = dataGridViewParam.Rows[e.RowIndex].Cells[2].Value as string;
			Arg.SetPreviousValue(this.PreviousItemID, "Prm." + sKey, s);
		}

		void dataGridViewChain_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (Arg == null || Arg.DataChangeing || GetPartsItem() == null)
				return;
			// For the chain grid the key comes from column 0, and the value is stored under
			// "ChainedSize." plus the key.
			string sKey = dataGridViewChain.Rows[e.RowIndex].Cells[0].Value as string;
			string s = dataGridViewChain.Rows[e.RowIndex].Cells[2].Value as string;
			Arg.SetPreviousValue(this.PreviousItemID, "ChainedSize." + sKey, s);
		}

		/// <summary>
		/// Reloads the parameter image and filters the parameter rows to match the selected image
		/// kind.
		/// </summary>
		void radioButtonParamImg_CheckedChanged(object sender, EventArgs e)
		{
			int i, ii;
			bool bVisible;
			string sPre, s, s1;

			string sImageKey = textBoxPrmImg.Text;
			// The image key gets a "_Chain" suffix only when the chain panel is showing and the
			// shape image is not chosen.
			if (this.splitContainerParamChain.Panel2Collapsed == false && !radioButtonParamImgShape.Checked)
			{
				string hash = "";
				pictureBoxParam.Image = CreatePartsParameterImage(hash, sImageKey + "_Chain");
			}
			else {
				pictureBoxParam.Image = CreatePartsParameterImage("", sImageKey);
			}
			// The resize handler is called directly so that it also runs for the new image.
			pictureBoxParam_Resize(null, null);
			// With the chain panel showing, a row is a shape row when its column-0 name begins
			// with one of sPre's characters followed by " : ", four characters in all. Shape rows
			// are shown when the shape button is checked, and all other rows otherwise. The grid
			// is then sorted on column 0.
			if (this.splitContainerParamChain.Panel2Collapsed == false)
			{
				sPre = "ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ";

				for (i = 0; i < dataGridViewParam.Rows.Count; i++)
				{
					s1 = dataGridViewParam[0, i].Value as string;

					bVisible = false;
					for (ii = 0; ii < sPre.Length; ii++)
					{
						s = sPre[ii] + " : ";
						// Names that are empty or shorter than four characters never match.
						if (s1 != null && s1.Length >= 4 && s1.Substring(0, 4) == s)
						{
							bVisible = true;
							break;
						}
					}
					if (radioButtonParamImgShape.Checked)
					{
						dataGridViewParam.Rows[i].Visible = bVisible;
					}
					else
					{
						dataGridViewParam.Rows[i].Visible = !bVisible;
					}
				}
				dataGridViewParam.Sort(dataGridViewParam.Columns[0], ListSortDirection.Ascending);
			}
		}
		/// <summary>
		/// 分類でグループが選択された時、グループに設定されているタブを表示するかどうか選択する
		/// </summary>
		void comboBoxGroupType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Tab visibility is updated on every change, even while data is being loaded.
			UpdateLightDataTabVisible();

			SpotPartsCommandArg arg = Arg;
			// The group key is stored only on the user parts tab, outside a refill and with a part
			// selected. The range check also skips a SelectedIndex of -1.
			if (arg != null && !arg.DataChangeing && arg.IsUserPartsTab) {
				if (this.GetPartsItem() != null) {
					int groupIndex;
					groupIndex = comboBoxGroupType.SelectedIndex;
					if (groupIndex >= 0 && groupIndex < comboBoxGroupType.Items.Count)
					{
						AggregateInfosGroup thisAggregateInfosGroup = comboBoxGroupType.Items[groupIndex] as AggregateInfosGroup;
						if (thisAggregateInfosGroup != null)
						{
							string strGroupKey = thisAggregateInfosGroup.Key;
							Arg.SetPreviousValue(this.PreviousItemID, "AggregateGroupKey", strGroupKey);
						}
					}
				}
			}
		}
	}
}
