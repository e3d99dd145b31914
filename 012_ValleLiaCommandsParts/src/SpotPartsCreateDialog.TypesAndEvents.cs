/*
 * Declares the values this dialog uses to report how it closed and which edit scope is selected,
 * plus the argument holder for copying a single-line symbol into a list. Also handles the list and
 * tab context menus, the radio buttons, the manufacturer logo, the language combo box, the debug
 * toggle and disposal. The list-delete and delete-all handlers change the trees reached through
 * Arg. For the shared file types they wrap that change in
 * SharingSettings.WriteStartParts/WriteEndParts and save the matching tree XML. Arg.DataChangeing
 * is raised during deletions and cleared before the view is refreshed through the
 * selection-changed handlers.
 */
#region Using

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ApplicationCommon = ValleLia.Application;

#endregion

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// ユーザー部材作成ダイアログ
    /// </summary>
    public partial class SpotPartsCreateDialog : Form
    {
        #region パブリック列挙型定義

        /// <summary>
        /// ダイアログ終了処理の列挙型
        /// </summary>
        public enum DialogCloseActions
        {
            /// <summary>
            /// ユーザー部材を作成
            /// </summary>
            UserPartsAdd = 0,

            /// <summary>
            /// ユーザー部材を編集
            /// </summary>
            UserPartsEdit,

            /// <summary>
            /// 単線記号を新規作成で追加
            /// </summary>
            DesignSymbolAddNew,

            /// <summary>
            /// 単線記号をリスト複写して追加
            /// </summary>
            DesignSymbolAddCopy,

            /// <summary>
            /// 単線記号をリストの情報を変更するのみ
            /// </summary>
            DesignSymbolEdit,

            /// <summary>
            /// 計測処理の中断
            /// </summary>
            MeasureInterrupt,

            /// <summary>
            /// ステムを単線記号部材にコンバートした単線記号の追加
            /// </summary>
            ConvertStemToUserParts,

            /// <summary>
            /// RebroLink製品ファミリーからユーザー部材に変換した単線記号の追加
            /// </summary>
            RebroFamilyToUserParts,
        }

        /// <summary>
        /// ユーザー定義部材作成ダイアログの対象の選択 ：属性 - 種類
        /// </summary>
        public enum EditTargetPurposeLayer
        {
            /// <summary>
            /// 選択なし
            /// </summary>
            None = 0,

            /// <summary>
            /// 同じ属性内の全指定
            /// </summary>
            AllPurpose,

            /// <summary>
            /// 同じ種類内の全指定
            /// </summary>
            AllLayer,

            /// <summary>
            /// 同じ属性内の同一グループ
            /// </summary>
            SamePurpose,

            /// <summary>
            /// 同じ種類内の同一グループ
            /// </summary>
            SameLayer,
        }

        /// <summary>
        /// ユーザー定義部材作成ダイアログの対象の選択：サイズ
        /// </summary>
        public enum EditTargetSize
        {
            /// <summary>
            /// 選択なし
            /// </summary>
            None = 0,

            /// <summary>
            /// 全指定
            /// </summary>
            AllSize,

            /// <summary>
            /// 同一グループ
            /// </summary>
            SameSize,

            /// <summary>
            /// 指定サイズ以上
            /// </summary>
            UpperSize,

            /// <summary>
            /// 指定サイズ以下
            /// </summary>
            LowerSize,
        }

        #endregion

        #region パブリック特別クラス

        /// <summary>
        /// 単線記号リスト登録引数クラス
        /// </summary>
        public class DesignSymbolCopyAddArgClass
        {
            #region パブリック変数定義
            /// <summary>
            /// 登録先のパス
            /// </summary>
            public string DstTreePath;

            /// <summary>
            /// コピー元の単線記号の識別子
            /// </summary>
            public PartsID SrcPartsID;

            /// <summary>
            /// コピー元がデザインプロジェクト外からのもの
            /// </summary>
            public PartsSheetFileTypes SrcDlgType;
            #endregion パブリック変数

        }

        #endregion

        #region イベントハンドラ

        /// <summary>
        /// [移動] メニュー
        /// </summary>
        private void toolStripMenuListMove_Click(object sender, EventArgs e)
        {
            // The move dialog receives the shared Arg plus the currently selected tab tree and
            // list tree, so it can offer new parents and report the chosen one back through
            // TreeParentNew.
            UserPartsCreateListMoveDialog dlg = new UserPartsCreateListMoveDialog();

            // 引数をセット
            dlg.Arg = Arg;
            dlg.TreeParent = GetSelectTreeTab();
            dlg.TreeList = GetSelectTreeList();
            // Without both a selected tab and a selected list there is nothing to move, so the
            // dialog is never shown.
            if (dlg.TreeParent is null || dlg.TreeList is null)
            {
                return;
            }
            if (ModalDialog.Show(dlg, this) == DialogResult.OK)
            {
                SpotPartsTree treeParent = dlg.TreeParentNew;
                // Choosing the same parent it already has is treated as no change. Only a
                // different parent triggers the append, the registration reset and the tab
                // rebuild.
                if (dlg.TreeParent != treeParent)
                {
                    // 移動先にリストを追加
                    treeParent.Append(dlg.TreeList);

                    // 登録リストの初期化
                    SetArgDefault(dlg.TreeList);

                    // リストのゴミ除去
                    SetTabPage();
                }
            }
        }

        /// <summary>
        /// [削除] メニュー
        /// </summary>
        private void toolStripMenuListDelete_Click(object sender, EventArgs e)
        {
            // Both the owning tab tree and the selected list tree are needed. A missing selection
            // ends the handler without any message.
            SpotPartsTree treeTab = GetSelectTreeTab();
            SpotPartsTree treeList = GetSelectTreeList();
            if (treeTab is null || treeList is null)
            {
                return;
            }

            // 単線記号タブの編集中でない時は
            // プロジェクト作成元から提供された単線記号は削除ができない
            if (treeList.IsCmdTree)
            {
                // IsCmdTree lists are rejected before any confirmation or file work, so nothing is
                // changed for them.
                ValleLia.Application.MessageBox.ShowError("提供されたリストは削除できません。", "リストの削除");
                return;
            }
            else if (treeList.ExistTreeItem())
            {
                // ユーザーカテゴリー内の部材存在チェック
                DialogResult confmRet = Arg.IsDesignSymbolTab
                    ? ValleLia.Application.MessageBox.ShowInformationYesNo("単線記号が存在していますが削除しますか？", "リストの削除")
                    : ValleLia.Application.MessageBox.ShowInformationYesNo("ユーザー部材が保存されていますが削除しますか？", "リストの削除");
                // The wording of the confirmation depends on whether the design-symbol tab is
                // active. Any answer other than Yes leaves the tree and files untouched.
                if (confmRet != DialogResult.Yes)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            else
            {
                // 選択中のリストを削除してよいかをメッセージ
                DialogResult confmRet = ValleLia.Application.MessageBox.ShowInformationYesNo("リストを削除しますか？", "リストの削除");
                if (confmRet != DialogResult.Yes)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            // DataChangeing stays true for the whole deletion and is reset on every exit after
            // this point, including the failed sharing start below.
            Arg.DataChangeing = true;
            // The three shared file types must take the shared parts write lock and persist their
            // tree file. Every other type only deletes icons and files locally.
            switch (Arg.DlgFileType)
            {
                case PartsSheetFileTypes.SpotPartsUser:
                case PartsSheetFileTypes.SpotPartsMaintenance:
                case PartsSheetFileTypes.SpotPartsUserDesignSymbol:
                    // 共有設定がOKなら削除
                    if (!Application.SharingSettings.WriteStartParts())
                    {
                        // If the shared write cannot start, the handler backs out before deleting
                        // anything, so local and shared data stay consistent.
                        Arg.DataChangeing = false;
                        GC.KeepAlive(this);
                        return;
                    }

                    // この引数のタイプで、
                    Arg.DeleteIconSpotTree(treeList);

                    // ファイル削除
                    Arg.DeleteFileSpotTree(treeList);

                    // Each shared type saves its own tree object to its own XML name under
                    // SharingSettings.FullPathParts. The icon and file deletions above happen
                    // before this save.
                    switch (Arg.DlgFileType)
                    {
                        case PartsSheetFileTypes.SpotPartsUser:
                            {
                                string file = "SpotPartsTreeUser.xml";
                                SpotPartsTreeUserSharing.Save(Application.SharingSettings.FullPathParts + file);
                            }
                            break;
                        case PartsSheetFileTypes.SpotPartsMaintenance:
                            {
                                string file = "SpotPartsTreeMaker.xml";
                                SpotPartsTreeMakerSharing.Save(Application.SharingSettings.FullPathParts + file);
                            }
                            break;
                        case PartsSheetFileTypes.SpotPartsUserDesignSymbol:
                            {
                                string file = "SpotPartsTreeUserDesignSymbol.xml";
                                SpotPartsTreeUserDesignSymbolSharing.Save(Application.SharingSettings.FullPathParts + file);
                            }
                            break;
                    }
                    // WriteEndParts is reached only after WriteStartParts succeeded and the save
                    // has run, closing the shared write for this deletion.
                    Application.SharingSettings.WriteEndParts();
                    break;

                // Non-shared types skip the lock and the XML save. They still remove icons before
                // files, in the same order as the shared branch.
                default:
                    // この引数のタイプで、
                    Arg.DeleteIconSpotTree(treeList);

                    // ファイル削除
                    Arg.DeleteFileSpotTree(treeList);
                    break;
            }
            // Keeps a valid selection after removal. With 3 items and index 2 removed, ItemCount
            // becomes 2, so the loop moves index to 1. Removing the only item gives ItemCount 0,
            // and the loop runs index down to -1, which clears the selection.
            if (listBoxParts.SelectedIndex >= 0)
            {
                int index = listBoxParts.SelectedIndex;
                listBoxParts.Items.RemoveAt(index);
                if (index >= listBoxParts.ItemCount)
                {
                    do
                    {
                        index--;
                    } while (index >= listBoxParts.ItemCount);
                }
                listBoxParts.SelectedIndex = index;
            }
            // The flag is cleared before the handler is called by hand with null arguments, so
            // that call runs as a normal selection change and refreshes the dependent display.
            Arg.DataChangeing = false;
            listBoxParts_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// [全削除] メニュー
        /// </summary>
        private void toolStripMenuTabAllDelete_Click(object sender, EventArgs e)
        {
            // Every tab page is resolved against this top tree, which is taken from
            // Arg.SelectTreeDialog rather than from the current tab selection.
            SpotPartsTree treeTabTop = Arg.SelectTreeDialog;

            // No confirmation is asked here. The flag marks the bulk deletion in progress until it
            // is cleared at the end or on a failed sharing start.
            Arg.DataChangeing = true;

            switch (Arg.DlgFileType)
            {
                case PartsSheetFileTypes.SpotPartsUser:
                case PartsSheetFileTypes.SpotPartsMaintenance:
                case PartsSheetFileTypes.SpotPartsUserDesignSymbol:
                    // 共有設定がOKなら削除
                    if (!Application.SharingSettings.WriteStartParts())
                    {
                        Arg.DataChangeing = false;
                        GC.KeepAlive(this);
                        return;
                    }

                    // この引数のタイプで、
                    foreach (TabPage tabPage in tabControlParts.TabPages)
                    {
                        // A tab page's Name is used as the tree ID. Pages with no matching tree
                        // are skipped rather than treated as an error.
                        SpotPartsTree treeList = treeTabTop.FindTreeByTreeID(tabPage.Name);
                        if (treeList is null)
                            continue;

                        // The whole-tab icon deletion variant is used here, unlike the single-list
                        // delete, which calls DeleteIconSpotTree.
                        Arg.DeleteIconTabSpotTree(treeList);

                        // ファイル削除
                        Arg.DeleteFileSpotTree(treeList);
                    }

                    switch (Arg.DlgFileType)
                    {
                        case PartsSheetFileTypes.SpotPartsUser:
                            {
                                string file = "SpotPartsTreeUser.xml";
                                SpotPartsTreeUserSharing.Save(Application.SharingSettings.FullPathParts + file);
                            }
                            break;
                        case PartsSheetFileTypes.SpotPartsMaintenance:
                            {
                                string file = "SpotPartsTreeMaker.xml";
                                SpotPartsTreeMakerSharing.Save(Application.SharingSettings.FullPathParts + file);
                            }
                            break;
                        case PartsSheetFileTypes.SpotPartsUserDesignSymbol:
                            {
                                string file = "SpotPartsTreeUserDesignSymbol.xml";
                                SpotPartsTreeUserDesignSymbolSharing.Save(Application.SharingSettings.FullPathParts + file);
                            }
                            break;
                    }
                    // The tab pages are cleared only after every tree has been processed and
                    // saved, because the loop above enumerates TabPages.
                    tabControlParts.TabPages.Clear();

                    Application.SharingSettings.WriteEndParts();
                    break;

                default:
                    // この引数のタイプで、
                    foreach (TabPage tabPage in tabControlParts.TabPages)
                    {
                        SpotPartsTree treeList = treeTabTop.FindTreeByTreeID(tabPage.Name);
                        if (treeList is null)
                            continue;

                        Arg.DeleteIconTabSpotTree(treeList);

                        // ファイル削除
                        Arg.DeleteFileSpotTree(treeList);
                    }
                    // Same clearing as the shared branch, done after the loop so the enumeration
                    // is not disturbed.
                    tabControlParts.TabPages.Clear();
                    break;
            }

            Arg.DataChangeing = false;
            // With all pages gone, the tab selection handler is called manually with null
            // arguments so the remaining controls reflect the empty state.
            tabControlParts_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// [アイコン編集] メニュー
        /// </summary>
        private void toolStripMenuListIcon_Click(object sender, EventArgs e)
        {
            // Icon editing works on the currently selected list tree. With none selected, nothing
            // happens.
            SpotPartsTree treeList = GetSelectTreeList();
            if (treeList is null)
            {
                return;
            }

            // アイコン画像を編集
            EditIcon(treeList);

            // アイコン画像をセット
            FlatButtonListBox btnList = listBoxParts;
            // The list box item at the selected index is assumed to be the entry for treeList, so
            // its large icon is replaced and the control is repainted to show the edited image.
            var item = listBoxParts.Items[btnList.SelectedIndex] as FlatButtonListBox.ItemData;
            item.Image = GetLargeIcon(treeList);
            listBoxParts.Refresh();

            GC.KeepAlive(this);
        }
        #endregion

        #region プライベート メソッド

        /// <summary>
        /// 単線リストを複写拡張（青タブを複写して末尾に作成）
        /// </summary>
        private void toolStripMenuTabCopy_Click(object sender, EventArgs e)
        {
            // A plain copy always passes false.
            TabCopyDesignSymbolMenuClick(false);
        }

        /// <summary>
        /// 単線リストを複写新規拡張（青タブを複写して末尾に作成：項目値諸元等は何も入力しない、）
        /// </summary>
        private void toolStripMenuTabCopyNotCustomize_Click(object sender, EventArgs e)
        {
            // On the user design-symbol tab this behaves exactly like the plain copy (false).
            // Elsewhere it passes true to request the copy without customised values.
            TabCopyDesignSymbolMenuClick(Arg.IsUserDesignSymbolTab ? false : true);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// [Strip] コンテキスト 項目一覧
        /// </summary>
        /// <param name="sender">イベント ソース</param>
        /// <param name="e">イベント データ</param>
        private void contextMenuStripPartsList_Opening(object sender, CancelEventArgs e)
        {
            // The menu is suppressed while editing and when no list item is selected. Both checks
            // run independently, so either one alone cancels it.
            if (Arg.IsEdit)
            {
                e.Cancel = true;
            }

            if (listBoxParts.SelectedIndex == -1)
            {
                e.Cancel = true;
            }

            // The library message is refreshed even when opening was cancelled above.
            SetLibraryMsg();
        }

        /// <summary>
        /// [Radio] 種類 & [CheckBox] クロスレイヤー
        /// </summary>
        private void radioButtonData_CheckedChanged(object sender, EventArgs e)
        {
            // This handler is shared by radio buttons and a check box. Any other sender type is
            // ignored.
            RadioButton radioButton = sender as RadioButton;
            if (radioButton is null)
            {
                if (!(sender is CheckBox))
                {
                    return;
                }
            }
            else if (!radioButton.Checked)
            {
                // A radio change fires both for the button being unchecked and for the one being
                // checked. Only the checked one goes on, so CallRadioChanged runs once per switch.
                GC.KeepAlive(this);
                return;
            }

            // A check box change always reaches here, whether it became checked or unchecked.
            CallRadioChanged(false);
        }

        /// <summary>
        /// 簡易計測作成の為、作成画面を閉じます
        /// </summary>
        private void buttonMeasur_Click(object sender, EventArgs e)
        {
            // The close action is recorded before DialogResult is set, because setting
            // DialogResult on a modal form closes it and the caller reads both.
            DialogCloseAction = DialogCloseActions.MeasureInterrupt;
            DialogResult = DialogResult.Abort;
        }

        /// <summary>
        /// [製造ロゴ観] <see cref="Control.MouseEnter"/> イベント
        /// </summary>
        private void ManufcturLogo_MouseEnter(object sender, EventArgs e)
        {
            // The hand cursor is shown only when a link is set, signalling that a left click will
            // open it.
            if (!String.IsNullOrEmpty(linkURL))
            {
                manufcturLogo.Cursor = Cursors.Hand;
            }
            else
            {
                manufcturLogo.Cursor = Cursors.Default;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// [製造ロゴ観] <see cref="Control.MouseLeave"/> イベント
        /// </summary>
        private void ManufcturLogo_MouseLeave(object sender, EventArgs e)
        {
            manufcturLogo.Cursor = Cursors.Default;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// [製造ロゴ観] <see cref="Control.MouseClick"/> イベント
        /// </summary>
        private void ManufcturLogo_MouseClick(object sender, MouseEventArgs e)
        {
            // Only the left button is handled. A missing link or an unsupported scheme does
            // nothing, and any exception while opening the link is swallowed.
            if (e.Button == MouseButtons.Left)   // 左クリック
            {
                try
                {
                    if (!String.IsNullOrEmpty(linkURL))
                    {
                        // Web接続
                        if (linkURL.StartsWith("http://") || linkURL.StartsWith("https://") || linkURL.StartsWith("mailto:"))
                        {
                            // Only http, https and mailto links are opened. Any other non-empty
                            // value is ignored.
                            Application.OpenHyperLink(linkURL);
                        }
                    }
                }
                catch (Exception)
                {
                    GC.KeepAlive(this);
                }
            }
        }

        private void LanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changes raised while the form is still initialising are ignored until isInitEnd is
            // set.
            if (!(isInitEnd))
            {
                return;
            }

            // 編集中以外で選択表示言語が同じなら何もしない
            if (!Arg.IsEdit)
            {
                // Outside edit mode, reselecting the language already stored application-wide is a
                // no-op, skipping the icon rebuild below.
                if (LanguageType == ApplicationCommon.SpotPartsTreeLanguage)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            // 切り替え処理開始
            isChangingLanguage = true;

            // アイコンの調節
            if (!(images is null))
            {
                // The old image set is cleared and dropped before a new one is built for the
                // current device DPI and the user parts icon path.
                images.Clear();
                images = null;
            }
            // アイコン画像を再生成
            images = new Tools.Images((int)ApplicationCommon.DpiHelper.DeviceDpi, Arg.PathUserPartsIcon);
            // The chosen language is stored in Arg in both modes, but it becomes the
            // application-wide default only outside edit mode.
            Arg.SelectedLanguage = LanguageType;

            // 編集中以外は言語切り替えによって次回ダイアログオープン時の入力言語のデフォルトに使用

            if (!Arg.IsEdit)
            {
                ApplicationCommon.SpotPartsTreeLanguage = LanguageType;
            }

            // 関連メッセージを更新
            // アイコンの項目、カテゴリ名称を更新
            CheckBoxChanged();

            // The cached search dialog reference is dropped after the language switch.
            spotPartsSearchDialog = null;

            // isChangingLanguage is true only for the span of the switch, from before the icon
            // rebuild until after CheckBoxChanged.
            isChangingLanguage = false;
        }

        /// <summary>
        /// 適用範囲の物理量を変更
        /// </summary>
        private void RadioButtonSameParts_CheckedChanged(object sender, EventArgs e)
        {
            // The visibility of groupBoxTarget1 selects which set of scope controls this radio
            // pair drives: size and purpose/layer boxes, or the third purpose/layer box with the
            // air-volume code handling.
            if (groupBoxTarget1.Visible)
            {
                if (radioButtonSameParts1.Checked)
                {
                    valueBoxSize.Enabled = true;
                    // Machine-like entities and the Facility.Machine.WaterParts type use
                    // valueBoxPurposeLayer2, all others use valueBoxPurposeLayer1. The PartsEntity
                    // cast is evaluated only when IsLikeMachine is false.
                    if (!(Arg.EditSelectEntityBase.IsLikeMachine() || ((PartsEntity)Arg.EditSelectEntityBase).EntityType == "Facility.Machine.WaterParts"))
                    {
                        valueBoxPurposeLayer1.Enabled = true;
                    }
                    else
                    {
                        valueBoxPurposeLayer2.Enabled = true;
                    }
                }
                else
                {
                    // Unchecking mirrors the checked branch, disabling the size box and the same
                    // purpose/layer box it enabled.
                    valueBoxSize.Enabled = false;
                    if (!(Arg.EditSelectEntityBase.IsLikeMachine() || ((PartsEntity)Arg.EditSelectEntityBase).EntityType == "Facility.Machine.WaterParts"))
                    {
                        valueBoxPurposeLayer1.Enabled = false;
                    }
                    else
                    {
                        valueBoxPurposeLayer2.Enabled = false;
                    }
                }
            }
            else
            {
                if (radioButtonSameParts2.Checked)
                {
                    // The air-volume helper receives the same true/false as the enabled state of
                    // valueBoxPurposeLayer3.
                    SetPartsCodeAndPartsSubCodeDisabledForAirVolume(true);
                    valueBoxPurposeLayer3.Enabled = true;
                }
                else
                {
                    SetPartsCodeAndPartsSubCodeDisabledForAirVolume(false);
                    valueBoxPurposeLayer3.Enabled = false;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// [ボタン] システム部材情報の保存
        /// </summary>
        /// <param name="sender">イベント ソース</param>
        /// <param name="e">イベント データ</param>
        private void ButtonClick_flatButtonSystemPartsInfoSave(object sender, EventArgs e)
        {
            ModalDialog.Show(new SystemPartsFileExportDialog(Arg), this);
        }

        /// <summary>
        /// [チェックボタン] デバッグ情報
        /// </summary>
        private void FlatButtonDebugInformation_CheckedChange(object sender, EventArgs e)
        {
            // The debug panel is collapsed whenever the toggle is unchecked and shown when it is
            // checked.
            splitContainerContents.Panel2Collapsed = !flatButtonDebugInformation.Checked;

            GC.KeepAlive(this);
        }
        #endregion

        #region クリーンアップ処理
        /// <summary>
        /// 使用されているリソースをクリーンアップ
        /// </summary>
        /// <param name="disposing">マネージリソースを解放する場合は true</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Managed cleanup runs first. The finally block makes sure base.Dispose still
                    // runs if ReleaseResources throws.
                    this.ReleaseResources();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                // Finalizer-path disposal skips ReleaseResources and only calls the base
                // implementation.
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
