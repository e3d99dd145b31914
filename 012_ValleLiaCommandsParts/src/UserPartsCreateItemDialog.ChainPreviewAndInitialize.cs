/*
 * Manages the connection-port list and the multi-view preview of a user part that is being created
 * or edited in a dialog. DeleteChain and ReorderChain change editPartsItem.ChainedItems and then
 * renumber each item's No from 1 so that it matches its list position. They then reload
 * dataGridViewChain through LoadPartsChainedItem and restore the scroll position and a selection,
 * while UpdateChainButtons sets the edit, up and down buttons from the selected row.
 * DrawPreviewImage reads the view-type flags, writes them into the part's "ViewType" property,
 * sets each view's colors and add/delete buttons, and renders preview bitmaps through
 * Command.CreatePreviewBitmap. OnInitialize runs first: it stores the part and the tree folder,
 * fills the combo boxes, builds the entity and the light panel, and only then clears the init flag
 * so that previews can be drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Web.Services;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Parts {
  //############################################################################
  /// <summary>
  /// ユーザー部材作成ダイアログ
  /// </summary>
  public partial class UserPartsCreateItemDialog : Form, IMoveFocusByEnterKey {

    ///==========================================================================
    /// <summary>機能:接続口データを削除します</summary>
    /// <remarks>機能説明
    /// </remarks>
    private void DeleteChain() {
      //----------------------------------------------------------------
      // 選択行確認
      //----------------------------------------------------------------
      var rows = dataGridViewChain.SelectedRows;
      // Deletes the selected connection port after a Yes/No confirmation and keeps the remaining
      // ports numbered 1..Count, with the grid selection left near where it was. Each early exit
      // leaves the data unchanged: no selection, a row without a PartsChainedItem tag, a name cell
      // that holds no string, or any answer other than Yes.
      if (rows.Count == 0) {
        // GC.KeepAlive keeps the dialog object reachable up to this point on each early exit path.
        GC.KeepAlive(this); return;
      }

      //----------------------------------------------------------------
      // 削除データ確認
      //----------------------------------------------------------------
      var item = rows[0].Tag as PartsChainedItem;
      if (item == null) {
        GC.KeepAlive(this); return;
      }
      // The name cell is only checked for presence here; the deletion itself goes by the tagged
      // item's No.
      var name = rows[0].Cells[0].Value as string;
      if (name == null) {
        GC.KeepAlive(this); return;
      }

      //----------------------------------------------------------------
      // 削除確認ダイアログ表示
      //----------------------------------------------------------------
      var result = ValleLia.Application.MessageBox.ShowWarningYesNo("接続口を削除しますか？", "接続口の削除");
      if (result != DialogResult.Yes) {
        GC.KeepAlive(this); return;
      }

      //----------------------------------------------------------------
      // データ削除
      //----------------------------------------------------------------
      int index = item.No - 1;
      // No is 1-based and is kept equal to list index + 1 by the renumbering loops, so the item
      // with No 3 is removed from index 2.
      editPartsItem.ChainedItems.RemoveAt(index);

      //----------------------------------------------------------------
      // 連番付け直し
      //----------------------------------------------------------------
      for (int i = 0; i < editPartsItem.ChainedItems.Count; ++i) {
        // After No 2 is removed from items numbered 1,2,3,4, the rest read 1,3,4 and are
        // renumbered to 1,2,3, so later RemoveAt and Insert calls that go by No hit the right
        // position.
        editPartsItem.ChainedItems[i].No = i + 1;
      }

      //----------------------------------------------------------------
      // リスト再表示
      //----------------------------------------------------------------
      //---------------------------------------------
      // 削除された選択行番号を取得
      //---------------------------------------------
      int selectedIndex = rows[0].Index;

      //---------------------------------------------
      // 表示開始位置取得
      //---------------------------------------------
      int firstDisplayIndex = dataGridViewChain.FirstDisplayedScrollingRowIndex;
      // The scroll position is read before the reload because rebuilding the rows resets it;
      // reapplying it keeps the visible window from jumping.
      LoadPartsChainedItem();
      dataGridViewChain.SetFirstDisplayedScrollingRowIndex(firstDisplayIndex);

      //---------------------------------------------
      // 選択行セット
      //---------------------------------------------
      if (selectedIndex < dataGridViewChain.RowCount) {              //まだレコードが存在していれば、
        // Selecting the same row index picks the item that moved up into the deleted slot;
        // deleting index 0 of four rows selects the former index 1.
        dataGridViewChain.Rows[selectedIndex].Selected = true;       //直前に選択されていた行を選択する。
      } else if (dataGridViewChain.RowCount >= 1) {                  //最後のレコードを削除していたら、
        // When the last row was deleted, for example index 2 of three rows, RowCount becomes 2 and
        // index 1, the new last row, is selected; an emptied grid gets no selection.
        int i = dataGridViewChain.RowCount - 1;
        dataGridViewChain.Rows[i].Selected = true;                   //最終行を選択する。
      }

      //---------------------------------------------
      // プレビュー再描画
      //---------------------------------------------
      DrawPreviewImage();
    }

    /// <summary>機能:接続口の順番を入替えます</summary>
    /// <param name="up">上がり方向の場合はtrue、下がり方向の場合はfalse</param>
    /// <remarks>機能説明
    /// </remarks>
    private void ReorderChain(bool up) {
      //----------------------------------------------------------------
      // 選択行確認
      //----------------------------------------------------------------
      var rows = dataGridViewChain.SelectedRows;
      // Moves the selected connection port one place up or down in editPartsItem.ChainedItems,
      // renumbers the list, reloads the grid and reselects the moved item by its rebuilt row name.
      // A move off either end is rejected before any data changes.
      if (rows.Count == 0) {
        GC.KeepAlive(this); return;
      }

      //----------------------------------------------------------------
      // 編集データ確認
      //----------------------------------------------------------------
      var item = rows[0].Tag as PartsChainedItem;
      if (item == null) {
        GC.KeepAlive(this); return;
      }
      if (up) {                                       //上がり方向の場合、
        // The first item cannot move up, and the last item, whose No equals Count, cannot move
        // down.
        if (item.No == 1) return;
      } else {                                        //下がり方向の場合、
        if (item.No == editPartsItem.ChainedItems.Count) {
          GC.KeepAlive(this); return;
        }
      }

      // 名前確認
      var name = rows[0].Cells[0].Value as string;
      if (name == null) {
        GC.KeepAlive(this); return;
      }
      // The text after the last '_' in the row name is kept as chainedNo; it stays the same
      // through the move and is used below to rebuild the row name, and a value of 0 or less stops
      // the move before any change.
      int chainedNo = name.Substring(name.LastIndexOf('_') + 1).ToInt32();
      if (chainedNo <= 0) {
        GC.KeepAlive(this); return;
      }

      //----------------------------------------------------------------
      // 移動データ準備
      //----------------------------------------------------------------
      int oldIndex, newIndex;
      if (up) {                                          //上がり方向の場合、
        // Moving up: the item with No 3 is removed from index 2 and inserted at index 1, so it
        // becomes No 2 after renumbering.
        oldIndex = item.No;                              //１つ前に移動する。
        newIndex = oldIndex - 2;
      } else {                                           //下がり方向の場合、
        // Moving down: the item with No 2 is removed from index 1; the list shrinks by one, so
        // inserting at index 2 puts it after the item that followed it, making it No 3.
        oldIndex = item.No;                              //１つ後に移動する。
        newIndex = oldIndex;
      }

      //----------------------------------------------------------------
      // データ移動
      //----------------------------------------------------------------
      editPartsItem.ChainedItems.RemoveAt(oldIndex - 1);
      // The same item reference goes back into the list, so the renumbering loop below updates
      // item.No, which the row-name search then uses.
      editPartsItem.ChainedItems.Insert(newIndex, item);

      //----------------------------------------------------------------
      // 連番付け直し
      //----------------------------------------------------------------
      for (int i = 0; i < editPartsItem.ChainedItems.Count; ++i) {
        editPartsItem.ChainedItems[i].No = i + 1;
      }

      //----------------------------------------------------------------
      // リスト再表示
      //----------------------------------------------------------------
      //---------------------------------------------
      // 表示開始位置取得
      //---------------------------------------------
      int firstDisplayIndex =
        dataGridViewChain.FirstDisplayedScrollingRowIndex;

      LoadPartsChainedItem();

      // This is the same scroll restore as in DeleteChain, because the reload resets the first
      // displayed row.
      dataGridViewChain.SetFirstDisplayedScrollingRowIndex(firstDisplayIndex);

      //---------------------------------------------
      // 選択行セット
      //---------------------------------------------
      dataGridViewChain.ClearSelection();                 //一旦、全行の選択を解除する

      // With the item now at No 3 and chainedNo 5, the search looks for "ChainedSize_3_5". A row
      // is selected only if the reloaded grid names its rows in this form; otherwise the selection
      // stays cleared.
      string newName = "ChainedSize_" + item.No + "_" + chainedNo;
      for (int i = 0; i < dataGridViewChain.RowCount; ++i) {
        string name2 = dataGridViewChain.Rows[i].Cells[0].Value as string;
        // Rows whose name cell holds no string are skipped; at the first match, the cell in column
        // 1 of that row is selected and the search stops.
        if (name2 == null) continue;
        if (name2 == newName) {
          dataGridViewChain[1, i].Selected = true;
          break;
        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>機能:接続口ボタンの有効／無効を変更します</summary>
    /// <remarks>機能説明
    /// </remarks>
    private void UpdateChainButtons() {
      //----------------------------------------------------------------
      // ボタン情報取得
      //----------------------------------------------------------------
      bool enable = false;
      // Sets the enabled state of the chain edit, up and down buttons from the first selected row.
      // Edit needs only a selection; up needs a tagged item with No 2 or more, and down needs one
      // with No below Count, so with a single item both move buttons stay off.
      bool upEnable = false;
      bool downEnable = false;
      var rows = dataGridViewChain.SelectedRows;
      if (rows.Count >= 1) {                         //ひとつ選択行があれば
        enable = true;
        var item = rows[0].Tag as PartsChainedItem;
        if (item != null) {
          upEnable = (item.No >= 2) ? true : false;
          downEnable = (item.No < editPartsItem.ChainedItems.Count);
        }
      }
      //----------------------------------------------------------------
      // ボタン表示切替
      //----------------------------------------------------------------
      buttonChainEdit.Enabled = enable;
      buttonChainUp.Enabled = upEnable;
      buttonChainDown.Enabled = downEnable;
      GC.KeepAlive(this);
    }

    //==========================================================================
    /// <summary>機能:プレビュー図を更新します</summary>
    /// <remarks>機能説明
    /// </remarks>
    public void DrawPreviewImage() {
      // Does nothing while init is set; OnInitialize keeps it set until the controls and data are
      // loaded. Otherwise each of the eight views is handled in turn: its colors and add/delete
      // button pair follow its own flag, its direction and elevation are looked up by name in the
      // "View" value list, and its bitmap is rendered when any flag is set.
      if (init) return;

      //----------------------------------------------------------------
      // 表示状態取得
      //----------------------------------------------------------------
      Part.ViewMaskFlags viewType = this.GetViewType();

      //----------------------------------------------------------------
      // 表示状態項目セット
      //----------------------------------------------------------------
      if (editPartsItem != null) {
        // The current flag combination is written to the part's "ViewType" property, as the enum's
        // text form, before any bitmap is drawn.
        editPartsItem.PropertyDatasReferrer.SetData("ViewType",viewType.ToString(),"",PartsDataTypes.ManualEntry);
      }

      //----------------------------------------------------------------
      // 投影ビュー取得準備
      //----------------------------------------------------------------
      Color backColor = Color.Transparent;
      // A single View instance is reused: each section overwrites its Direction and Elevation just
      // before placing it in that section's bitmap arguments.
      ValleLia.Math.View view = new ValleLia.Math.View(0,0,0);
      ValueList viewList = ValleLia.Application.ValueLists["View"];

      //----------------------------------------------------------------
      // プレビュー図非表示チェック
      //----------------------------------------------------------------
      bool isType = ((viewType != Part.ViewMaskFlags.None) ? true : false);
      // With no flag set, every second preview image is cleared and no bitmap is rendered below,
      // though colors and buttons are still updated. With any flag set, all eight previews are
      // rendered, including views whose own flag is off.
      if (!isType) {
        pictureTypeSingleTop2.BackgroundImage = null;

        pictureTypeTop2.BackgroundImage = null;
        pictureTypeBottom2.BackgroundImage = null;

        pictureTypeRight2.BackgroundImage = null;
        pictureTypeLeft2.BackgroundImage = null;

        pictureTypeBack2.BackgroundImage = null;
        pictureTypeFront2.BackgroundImage = null;

        pictureTypeOther2.BackgroundImage = null;
      }

      //----------------------------------------------------------------
      // 平面図編集
      //----------------------------------------------------------------
      //---------------------------------------------
      // 編集チェック
      //---------------------------------------------
      bool f = ((int)viewType & (int)Part.ViewMaskFlags.Top) > 0;

      //---------------------------------------------
      // 表示状態セット
      //---------------------------------------------
      labelTypeTop.BackColor = f ? Color.White : SystemColors.Control;
      pictureTypeTop.BackColor = f ? Color.White : SystemColors.Control;
      pictureTypeTop2.BackColor = f ? Color.White : SystemColors.Control;

      // The add button shows only while the view is unset and the delete button only while it is
      // set, so one button of each pair is visible; every section below follows this rule.
      buttonTypeTop.Visible = !f;
      buttonTypeTopDel.Visible = f;

      //---------------------------------------------
      // 描画準備
      //---------------------------------------------
      string[] values = viewList.get_ValueOfName("平面").Split(',');
      // The value-list entry is split at commas, with the first part as the direction and the
      // second as the elevation, so the entry must hold at least two parts or the indexing fails.
      view.Direction = values[0].ToDouble();
      view.Elevation = values[1].ToDouble();

      //---------------------------------------------
      // 描画
      //---------------------------------------------
      if (isType) {
        // All the multi-view previews use Hidden true, Paint true, Single false, an identity
        // matrix and no parameters; only the bitmap size and the view angle differ from section to
        // section.
        var args2 = new PreviewBitmapArg();
        args2.View = view;
        args2.ViewScale = 0;
        args2.BitmapSize = pictureTypeTop2.Size;
        args2.BackColor = backColor;
        args2.Hidden = true;
        args2.ShowBasepoint = true;
        var itemArg = new PreviewBitmapPartsItemArg();
        itemArg.Matrix = Matrix.Identity;
        itemArg.Params = null;
        itemArg.Paint = true;
        itemArg.Single = false;
        itemArg.ShowNo = false;
        pictureTypeTop2.BackgroundImage =
          Command.CreatePreviewBitmap(editPartsItem,args2,itemArg);
      }

      //----------------------------------------------------------------
      // 底部編集
      //----------------------------------------------------------------
      //---------------------------------------------
      // 編集チェック
      //---------------------------------------------
      f = ((int)viewType & (int)Part.ViewMaskFlags.Bottom) > 0;

      //---------------------------------------------
      // 表示状態セット
      //---------------------------------------------
      labelTypeBottom.BackColor = f ? Color.White : SystemColors.Control;
      pictureTypeBottom.BackColor = f ? Color.White : SystemColors.Control;
      pictureTypeBottom2.BackColor = f ? Color.White : SystemColors.Control;

      buttonTypeBottom.Visible = !f;
      buttonTypeBottomDel.Visible = f;

      //---------------------------------------------
      // 描画準備
      //---------------------------------------------
      values = viewList.get_ValueOfName("裏面").Split(',');
      view.Direction = values[0].ToDouble();
      view.Elevation = values[1].ToDouble();

      //---------------------------------------------
      // 描画
      //---------------------------------------------
      if (isType) {
        var args2 = new PreviewBitmapArg();
        args2.View = view;
        args2.ViewScale = 0;
        args2.BitmapSize = pictureTypeBottom2.Size;
        args2.BackColor = backColor;
        args2.Hidden = true;
        args2.ShowBasepoint = true;
        var itemArg = new PreviewBitmapPartsItemArg();
        itemArg.Matrix = Matrix.Identity;
        itemArg.Params = null;
        itemArg.Paint = true;
        itemArg.Single = false;
        itemArg.ShowNo = false;
        pictureTypeBottom2.BackgroundImage =
          Command.CreatePreviewBitmap(editPartsItem,args2,itemArg);
      }

      //----------------------------------------------------------------
      // 右編集
      //----------------------------------------------------------------
      //---------------------------------------------
      // 編集チェック
      //---------------------------------------------
      f = ((int)viewType & (int)Part.ViewMaskFlags.RightSide) > 0;

      //---------------------------------------------
      // 表示状態セット
      //---------------------------------------------
      labelTypeRight.BackColor = f ? Color.White : SystemColors.Control;
      pictureTypeRight.BackColor = f ? Color.White : SystemColors.Control;
      pictureTypeRight2.BackColor = f ? Color.White : SystemColors.Control;

      buttonTypeRight.Visible = !f;
      buttonTypeRightDel.Visible = f;

      //---------------------------------------------
      // 描画準備
      //---------------------------------------------
      values = viewList.get_ValueOfName("右面").Split(',');
      view.Direction = values[0].ToDouble();
      view.Elevation = values[1].ToDouble();

      //---------------------------------------------
      // 描画
      //---------------------------------------------
      if (isType) {
        var args2 = new PreviewBitmapArg();
        args2.View = view;
        args2.ViewScale = 0;
        args2.BitmapSize = pictureTypeRight2.Size;
        args2.BackColor = backColor;
        args2.Hidden = true;
        args2.ShowBasepoint = true;
        var itemArg = new PreviewBitmapPartsItemArg();
        itemArg.Matrix = Matrix.Identity;
        itemArg.Params = null;
        itemArg.Paint = true;
        itemArg.Single = false;
        itemArg.ShowNo = false;
        pictureTypeRight2.BackgroundImage =
          Command.CreatePreviewBitmap(editPartsItem,args2,itemArg);
      }

      //----------------------------------------------------------------
      // 左編集
      //----------------------------------------------------------------
      //---------------------------------------------
      // 編集チェック
      //---------------------------------------------
      f = ((int)viewType & (int)Part.ViewMaskFlags.LeftSide) > 0;

      //---------------------------------------------
      // 表示状態セット
      //---------------------------------------------
      labelTypeLeft.BackColor = f ? Color.White : SystemColors.Control;
      pictureTypeLeft.BackColor = f ? Color.White : SystemColors.Control;
      pictureTypeLeft2.BackColor = f ? Color.White : SystemColors.Control;

      buttonTypeLeft.Visible = !f;
      buttonTypeLeftDel.Visible = f;

      //---------------------------------------------
      // 描画準備
      //---------------------------------------------
      values = viewList.get_ValueOfName("左面").Split(',');
      view.Direction = values[0].ToDouble();
      view.Elevation = values[1].ToDouble();

      //---------------------------------------------
      // 描画
      //---------------------------------------------
      if (isType) {
        var args2 = new PreviewBitmapArg();
        args2.View = view;
        args2.ViewScale = 0;
        args2.BitmapSize = pictureTypeLeft2.Size;
        args2.BackColor = backColor;
        args2.Hidden = true;
        args2.ShowBasepoint = true;
        var itemArg = new PreviewBitmapPartsItemArg();
        itemArg.Matrix = Matrix.Identity;
        itemArg.Params = null;
        itemArg.Paint = true;
        itemArg.Single = false;
        itemArg.ShowNo = false;
        pictureTypeLeft2.BackgroundImage =
          this.Command.CreatePreviewBitmap(editPartsItem,args2,itemArg);
      }

      //----------------------------------------------------------------
      // 正面図編集
      //----------------------------------------------------------------
      //---------------------------------------------
      // 編集チェック
      //---------------------------------------------
      f = ((int)viewType & (int)Part.ViewMaskFlags.Front) > 0;

      //---------------------------------------------
      // 表示状態セット
      //---------------------------------------------
      labelTypeFront.BackColor = f ? Color.White : SystemColors.Control;
      pictureTypeFront.BackColor = f ? Color.White : SystemColors.Control;
      pictureTypeFront2.BackColor = f ? Color.White : SystemColors.Control;

      buttonTypeFront.Visible = !f;
      buttonTypeFrontDel.Visible = f;

      //---------------------------------------------
      // 描画準備
      //---------------------------------------------
      values = viewList.get_ValueOfName("正面").Split(',');
      view.Direction = values[0].ToDouble();
      view.Elevation = values[1].ToDouble();

      //---------------------------------------------
      // 描画
      //---------------------------------------------
      if (isType) {
        var args2 = new PreviewBitmapArg();
        args2.View = view;
        args2.ViewScale = 0;
        args2.BitmapSize = pictureTypeFront2.Size;
        args2.BackColor = backColor;
        args2.Hidden = true;
        args2.ShowBasepoint = true;
        var itemArg = new PreviewBitmapPartsItemArg();
        itemArg.Matrix = Matrix.Identity;
        itemArg.Params = null;
        itemArg.Paint = true;
        itemArg.Single = false;
        itemArg.ShowNo = false;
        pictureTypeFront2.BackgroundImage =
          this.Command.CreatePreviewBitmap(editPartsItem,args2,itemArg);
      }

      //----------------------------------------------------------------
      // 背面図編集
      //----------------------------------------------------------------
      //---------------------------------------------
      // 編集チェック
      //---------------------------------------------
      f = ((int)viewType & (int)Part.ViewMaskFlags.Back) > 0;

      //---------------------------------------------
      // 表示状態セット
      //---------------------------------------------
      labelTypeBack.BackColor = f ? Color.White : SystemColors.Control;
      pictureTypeBack.BackColor = f ? Color.White : SystemColors.Control;
      pictureTypeBack2.BackColor = f ? Color.White : SystemColors.Control;

      buttonTypeBack.Visible = !f;
      buttonTypeBackDel.Visible = f;

      //---------------------------------------------
      // 描画準備
      //---------------------------------------------
      values = viewList.get_ValueOfName("背面").Split(',');
      view.Direction = values[0].ToDouble();
      view.Elevation = values[1].ToDouble();

      //---------------------------------------------
      // 描画
      //---------------------------------------------
      if (isType) {
        var args2 = new PreviewBitmapArg();
        args2.View = view;
        args2.ViewScale = 0;
        args2.BitmapSize = pictureTypeBack2.Size;
        args2.BackColor = backColor;
        args2.Hidden = true;
        args2.ShowBasepoint = true;
        var itemArg = new PreviewBitmapPartsItemArg();
        itemArg.Matrix = Matrix.Identity;
        itemArg.Params = null;
        itemArg.Paint = true;
        itemArg.Single = false;
        itemArg.ShowNo = false;
        pictureTypeBack2.BackgroundImage =
          this.Command.CreatePreviewBitmap(editPartsItem,args2,itemArg);
      }

      //----------------------------------------------------------------
      // その他形編集
      //----------------------------------------------------------------
      //---------------------------------------------
      // 編集チェック
      //---------------------------------------------
      f = (((int)viewType & (int)Part.ViewMaskFlags.Other) > 0) ||
          (editPartsItem.ChainedItems!=null &&
           editPartsItem.ChainedItems.Count!=0)?true:false;

      //---------------------------------------------
      // 表示状態セット
      //---------------------------------------------
      labelTypeOther.BackColor = f ? Color.White : SystemColors.Control;
      // The Other view also counts as set whenever the part has at least one connection port. Its
      // delete button then shows and its plane-view checkbox is disabled even without the Other
      // flag.
      pictureTypeOther.BackColor = f ? Color.White : SystemColors.Control;
      pictureTypeOther2.BackColor = f ? Color.White : SystemColors.Control;

      buttonTypeOther.Visible = !f;
      buttonTypeOtherDel.Visible = f;

      // checkBoxPlaneViewInOther can be changed only while the Other view is not set.
      checkBoxPlaneViewInOther.Enabled = !f;

      //---------------------------------------------
      // 描画準備
      //---------------------------------------------
      values = viewList.get_ValueOfName("右前面").Split(',');
      // The Other preview takes its angle from the "右前面" entry.
      view.Direction = values[0].ToDouble();
      view.Elevation = values[1].ToDouble();

      //---------------------------------------------
      // 描画
      //---------------------------------------------
      if (isType) {
        var args2 = new PreviewBitmapArg();
        args2.View = view;
        args2.ViewScale = 0;
        args2.BitmapSize = pictureTypeOther2.Size;
        args2.BackColor = backColor;
        args2.Hidden = true;
        args2.ShowBasepoint = true;
        var itemArg = new PreviewBitmapPartsItemArg();
        itemArg.Matrix = Matrix.Identity;
        itemArg.Params = null;
        itemArg.Paint = true;
        itemArg.Single = false;
        itemArg.ShowNo = false;
        pictureTypeOther2.BackgroundImage =
          this.Command.CreatePreviewBitmap(editPartsItem,args2,itemArg);
      }

      //----------------------------------------------------------------
      // 単一形編集
      //----------------------------------------------------------------
      //---------------------------------------------
      // 編集チェック
      //---------------------------------------------
      f = (((int)viewType & (int)Part.ViewMaskFlags.SingleTop) > 0);

      //---------------------------------------------
      // 表示状態セット
      //---------------------------------------------
      pictureTypeSingleTop.BackColor = f?Color.White:SystemColors.Control;
      pictureTypeSingleTop2.BackColor = f?Color.White:SystemColors.Control;

      buttonTypeSingleTop.Visible = !f;
      buttonTypeSingleTopDel.Visible = f;

      // The real-size and paper-size options are enabled only while the SingleTop view is set.
      radioButtonRealSize.Enabled = f;
      radioButtonPaperSize.Enabled = f;

      // The detail-setting button appears only when SingleTop is set and at least one of its menu
      // items would be enabled: port adjustment when adjustConnectingPortDisable is false, or hide
      // area when registerHideAreaEnable is true.
      if (f && (!adjustConnectingPortDisable || registerHideAreaEnable)) {
        flatButtonDetailSetting.Visible = true;
        ToolStripMenuItemAdjustConnectingPort.Enabled = !adjustConnectingPortDisable;
        ToolStripMenuItemHideArea.Enabled = registerHideAreaEnable;
      } else {
        flatButtonDetailSetting.Visible = false;
      }

      // While SingleTop is set, the single plane-view checkbox is hidden and disabled, the reverse
      // of valueBoxRatioStandard, which shows only then.
      checkBoxPlaneViewInSingle.Enabled = !f;
      checkBoxPlaneViewInSingle.Visible = !f;

      valueBoxRatioStandard.Visible = f;
      //---------------------------------------------
      // 描画準備
      //---------------------------------------------
      values = viewList.get_ValueOfName("平面").Split(',');
      // SingleTop reuses the "平面" entry, so it has the same angle as the Top view.
      view.Direction = values[0].ToDouble();
      view.Elevation = values[1].ToDouble();

      //---------------------------------------------
      // 描画
      //---------------------------------------------
      if (isType) {

        string trueStr = "TRUE";
        // f0 records whether the "記号登録済み" property held "TRUE" before the temporary change below.
        bool f0 = editPartsItem.GetPropertyValue("記号登録済み") == trueStr;
        // The property is set to "TRUE" when SingleTop is set and to an empty value otherwise, and
        // holds that value only for the duration of the bitmap call.
        if (f) {
          editPartsItem.PropertyDatasReferrer.SetData("記号登録済み", trueStr, "", PartsDataTypes.ManualEntry);
        } else {
          string empty = "";
          string str = "記号登録済み";
          editPartsItem.PropertyDatasReferrer.SetData(str, empty, empty, PartsDataTypes.ManualEntry);
        }

        var args2 = new PreviewBitmapArg();
        args2.View = view;
        args2.ViewScale = 0;
        args2.BitmapSize = pictureTypeSingleTop2.Size;
        args2.BackColor = backColor;
        // The single preview differs from the others: Hidden false, Paint false and Single true,
        // with item numbers shown only while port adjustment is allowed.
        args2.Hidden = false;
        args2.ShowBasepoint = true;
        var itemArg = new PreviewBitmapPartsItemArg();
        itemArg.Matrix = Matrix.Identity;
        itemArg.Params = null;
        itemArg.Paint = false;
        itemArg.Single = true;
        itemArg.ShowNo = !adjustConnectingPortDisable;
        pictureTypeSingleTop2.BackgroundImage =
          this.Command.CreatePreviewBitmap(editPartsItem,args2,itemArg);

        // The property is put back after drawing, to "TRUE" if it held "TRUE" and to an empty
        // value otherwise, so a prior value other than "TRUE" comes back empty. For example, a
        // stored "TRUE" with SingleTop off becomes empty for the drawing and then "TRUE" again.
        if (f0) {
          string empty = "";
          string trueStr2 = "TRUE";
          string str = "記号登録済み";
          editPartsItem.PropertyDatasReferrer.SetData(str, trueStr2, empty, PartsDataTypes.ManualEntry);
        } else {
          string value = "";
          string str = "記号登録済み";
          editPartsItem.PropertyDatasReferrer.SetData(str, value, value, PartsDataTypes.ManualEntry);
        }

      }

      GC.KeepAlive(this);
    }

    //==========================================================================
    /// <summary>機能:ダイアログを初期化します</summary>
    /// <param name="type">ダイアログタイプ</param>
    /// <param name="partsItem">ユーザー部材データ</param>
    /// <param name="treeFolder">部材リストフォルダ</param>
    /// <remarks>機能説明
    /// </remarks>
    public void OnInitialize(EditTypes type,PartsItem partsItem,
                             SpotPartsTree treeFolder) {
      // Fills the dialog for adding or editing the given part. init stays true throughout, so that
      // any DrawPreviewImage call triggered during setup returns at once; previews are enabled
      // only at the end, and only if the dummy entity was created.
      init = true;
      editType = type;
      //----------------------------------------------------------------
      // ダイアログタイトルセット
      //----------------------------------------------------------------
      switch (type) {
      // For any other EditTypes value, the title and the date label keep their existing text.
      case EditTypes.UserPartsAdd:
        Text = "ユーザー部材の追加";
        labelDateTitle.Text = "新規作成日";
        break;
      case EditTypes.UserPartsEdit:
        Text = "ユーザー部材の編集";
        labelDateTitle.Text = "最終更新日";
        break;
      }

      //----------------------------------------------------------------
      // ユーザー部材登録情報クラスオブジェクト生成
      //----------------------------------------------------------------
      editPartsItem = partsItem;
      editTreeFolder = treeFolder;

      SetStemValueBox();

      //==========================================================
      // コンボボックスにアイテム追加
      //==========================================================
      arg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.Unknown);
      // treeFolder must be non-null and have a parent tree dialog, whose name is stored in the
      // command argument used for the combo lists and the light data.
      arg.SelectTreeDialogName = treeFolder.ParentTreeDialog.Name;

      //---------------------------------------------------
      // 集計グループ１コンボボックス
      //---------------------------------------------------
      comboBoxGroup1.Items.AddRange(arg.GetAggregateGroupValueList("Group1").ToArray());

      //---------------------------------------------------
      // 集計グループ２コンボボックス
      //---------------------------------------------------
      comboBoxGroup2.Items.AddRange(arg.GetAggregateGroupValueList("Group2").ToArray());

      //---------------------------------------------------
      // 集計グループ３コンボボックス
      //---------------------------------------------------
      comboBoxGroup3.Items.AddRange(arg.GetAggregateGroupValueList("Group3").ToArray());

      //-------------------------------------------------
      // IFCエンティティコンボボックス
      //-------------------------------------------------
      valueBoxEntityClass4.Items.Add(new IfcEntityData(IfcSchemaVersionInfo.Versions.Version4));
      // A single IFC entity entry is added and selected at once; the entity type label starts
      // empty.
      valueBoxEntityClass4.SelectedIndex = 0;


      labelEntityType4.Text = "";

      //----------------------------------------------------------------
      // エンティティ実体化
      //----------------------------------------------------------------
      FacilityEntity entity =
        this.Command.CreateDummyPartsEntity(editPartsItem) as FacilityEntity;
      // The entity is cast with as. If it is not a FacilityEntity, editEntity is null, the block
      // below is skipped and init stays true, so DrawPreviewImage keeps returning without drawing
      // anything.
      editEntity = entity;

      //----------------------------------------------------------------
      // 部材情報項目表示
      //----------------------------------------------------------------
      if (editEntity != null) {
        //--------------------------------------------------------------
        // 管理情報項目表示
        //--------------------------------------------------------------
        labelID.Text = partsItem.FullIDWithoutGUID;
        string nullStr = "nullptr";
        // A revision ID stored as the text "nullptr" is shown as blank.
        labelRevID.Text = (partsItem.SheetRevisionID == nullStr) ? "" : partsItem.SheetRevisionID;
        labelLastUpdate.Text = partsItem.SheetUpdateDate;

        //--------------------------------------------------------------
        // 配光データパネルを生成して画面に埋め込む
        //--------------------------------------------------------------
        SpotPartsCommandArg command = this.arg;
        var args = command.LoadLightDatas;
        // The light-distribution panel is built from the command argument's loaded light data and
        // language, marked for emergency lighting and docked to fill tabPage4.
        lightPanel = new LightDistributionDataPanel(args,
          command.SelectedLanguage, ValleLia.Application.SharingSettings.SharingModeParts);
        lightPanel.EmergencyLightingPanelType = true;
        lightPanel.Dock = DockStyle.Fill;
        tabPage4.Controls.Add(lightPanel);

        //---------------------------------------------
        // 平面ビューを描画済みにチェックを入れる
        //---------------------------------------------
        if (partsItem != null) {
          // Each plane-view checkbox is read from the part's properties through
          // IsCheckedPlaneView, using its own key.
          checkBoxPlaneViewInOther.Checked =
            IsCheckedPlaneView(partsItem, "IsPlaneViewInOther");
          checkBoxPlaneViewInSingle.Checked =
            IsCheckedPlaneView(editPartsItem, "IsPlaneViewInSingle");
        }

        // LoadPartsItemData runs while init is still true; init is cleared only after it, and
        // DrawPreviewImage then renders once from the loaded state.
        LoadPartsItemData(false);

        init = false;

        DrawPreviewImage();
      }
    }
  }

}
