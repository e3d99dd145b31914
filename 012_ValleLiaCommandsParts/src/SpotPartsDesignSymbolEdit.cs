/*
 * Runs the command that swaps the single-line design symbol on the selected facility entities for
 * one the user picks in a parts dialog. OnInitialize takes the first facility entity as the base
 * and reads the tree language from its parts folder. It then looks for the base entity's
 * DesignSymbolItem in a series of symbol tables and fills Arg with dialog defaults. OnStart sizes
 * and opens the dialog, and ShowDialog passes an OK result to ChangeParts(dialog), which builds
 * createArg and handles each selected entity. An entity in the same parts folder is edited in
 * place through ChangeParts(FacilityEntity); any other entity is deleted and recreated through
 * CreateEntityBase and CreateEntity, with its electric, machine-number, text and zone links
 * carried over. The fields createArg, lastArg, fEntity, connectDatas, canceled and secondLoop
 * carry state between these calls, so CreateEntity depends on ChangeParts(dialog) having set them
 * first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using STG = SpreadsheetGear;
using ValleLia.Primitives;
using ValleLia.Entities.FacilityItems;
using Microsoft.Win32;
using Point = ValleLia.Math.Point;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Parts

{
    /// <summary>
    /// 単線記号のプロパティ編集コマンドクラス
    /// （単線記号用）
    /// </summary>
    public class SpotPartsDesignSymbolEdit : SpotPartsCreate
    {
        /// <summary>
        /// 使用中の単線記号パーツ一覧
        /// </summary>
        private DesignSymbolTable symbolTable;

        /// <summary>
        /// 図面情報
        /// </summary>
        private Viewport viewport;

        /// <summary>
        /// 単線記号用前回値
        /// </summary>
        private SpotPartsCreateArg lastArg;

        /// <summary>
        /// Set to true by CreateEntity when a spot placement fails during the first pass.
        /// ChangeParts(dialog) reads it after each pass to decide whether to roll back and run a
        /// second pass.
        /// </summary>
        private bool canceled;
        /// <summary>
        /// True during the second pass of ChangeParts(dialog). In that pass each recreated entity
        /// gets back the argument snapshot saved in the first pass, and a failed spot placement in
        /// CreateEntity only writes a debug message instead of retrying.
        /// </summary>
        private bool secondLoop;

        /// <summary>
        /// 接続情報
        /// </summary>
        private List<ConnectData> connectDatas;

        /// <summary>
        /// 編集対象の単線記号アイテム
        /// </summary>
        private DesignSymbolItem editedSymbolItem;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpotPartsDesignSymbolEdit()
            : base()
        {
        }

        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        /// <param name="cmd">コマンド文字列配列</param>
        /// <param name="args">コマンド引数配列</param>
        /// <param name="selectEntity">選択要素情報</param>
        /// <returns>初期化成功ならtrue</returns>
        public override bool OnInitialize(
            string[] cmd,
            string[] args,
            SelectEntity selectEntity)
        {
            // A null or empty selection skips all setup and falls through to the final return
            // false.
            if (selectEntity != null && selectEntity.Count > 0)
            {
                // Later steps reuse the first item's viewport: the hit point in
                // ChangeParts(dialog), connect points in GetConnectDatas and the crossing points
                // for extended ends in ChangeParts(FacilityEntity).
                this.viewport = selectEntity[0].Viewport;

                string s;
                s = "";
                // The language starts as the application default. GetEditBaseEntity replaces it
                // with the enum parsed from the base entity's parts folder sheet ID, but only when
                // that folder exists.
                SpotPartsTreeLanguage language = Application.SpotPartsTreeDefaultLanguage;
                FacilityEntity fEntity = GetEditBaseEntity(selectEntity, ref language);

                // Initialization fails when the selection holds no FacilityEntity.
                if (fEntity == null)
                {
                    return false;
                }

                // When shared parts are enabled and must be read, the three sharing trees are
                // reset before any of the tree lookups further down run.
                if (Application.SharingSettings.EnabledSharingParts && Application.SharingSettings.IsNeedReadParts())
                {
                    Application.ResetSpotPartsUserSharing();
                    Application.ResetSpotPartsMakerSharing();
                    Application.ResetSpotPartsUserDesignSymbolSharing();
                }

                // Only FacilityEntity items are kept; other selected entities are skipped.
                // ChangeParts(dialog) later loops over this list as Arg.EditSelectEntities.
                List<FacilityEntity> fEntities = new List<FacilityEntity>();
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    FacilityEntity edit = selectEntity[i].Entity as FacilityEntity;
                    if (edit != null)
                    {
                        fEntities.Add(edit);
                    }
                }

                //パーツ編集
                //ダイアログ表示
                SpotPartsCommandArg editArg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.EditSymbol);
                // Arg and editArg are the same object from here on, so the settings below go to
                // the argument the dialog receives.
                Arg = editArg;
                editArg.IsEdit = true;
                // EditCheckDataKeys starts empty here. ChangeParts and the GetEdit* helpers look
                // in it to decide whether an empty dialog value keeps the entity's current value
                // or overwrites it.
                Arg.EditCheckDataKeys = new StringCollection();
                Arg.EditDataSet = false;
                Arg.Command = this;
                // The dialog's single or double mode comes from the base entity only, even when
                // several entities are selected.
                Arg.SingleType = (fEntity.IsSingle() == true ?
                    SpotPartsCommandArg.SingleTypes.Single :
                    SpotPartsCommandArg.SingleTypes.Double);
                Arg.NonAggregate = fEntity.NonAggregate;
                Arg.EditSelectEntityBase = fEntity;
                Arg.EditSelectEntities = fEntities;
                Arg.SelectPartsFolder = fEntity.GetPartsFolder();
                // The file type starts as User. Later lookups switch it to UserSharing or
                // UserLocal when the symbol is found in one of those sources.
                Arg.DlgFileType = PartsSheetFileTypes.User;
                Arg.PartsParameters = fEntity.GetSpotPartsParameters();
                s = "";
                // Reads the parametric parts ID into s; s is not used again in this method.
                fEntity.GetParameter("PartsIDParametric", ref s);
                Arg.EditListLock = false;
                Arg.SelectTreeDialogName = "単線記号[部材]";

                // Electric design symbols get a different tree dialog name and switch on the
                // auto-wiring hidden-line update.
                if (fEntity.IsElectricDesignSymbol() == true)
                {
                    Arg.SelectTreeDialogName = "電気単線記号[部材]";
                    this.EnabledUpdateAutoWiringHiddenLine = true;
                }

                SpotPartsCommandArg singleArg = Arg;
                // The table loaded here, in the detected language, is the base table. If it is
                // missing, initialization fails; if no symbol item is found in any source, this
                // table is put back at the end of the search.
                DesignSymbolTable designSymbolTable = DesignSymbolCtrl.LoadDesignSymbolTableBase(singleArg.DesignSymbolTableName, singleArg.DlgFileType, language);
                if (designSymbolTable == null)
                {
                    return false;
                }
                this.symbolTable = designSymbolTable;

                // GetDesignSymbolPartsItem searches whatever this.symbolTable holds at the moment.
                // That is why each fallback below assigns the table before calling it again.
                var designSymbolPartsItem = this.GetDesignSymbolPartsItem(fEntity, selectEntity[0].Viewport);
                this.editedSymbolItem = designSymbolPartsItem;

                var editLanguage = language;
                // Language-pack fallback: each enabled language other than the detected one is
                // tried in order, and the loop stops at the first table with a matching item.
                // editLanguage records that language for the later lookups and for
                // SelectedLanguage.
                if (designSymbolPartsItem == null && Application.SpotPartsTreeLanguagePack.Enabled)
                {
                    foreach (var lang in Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack())
                    {
                        if (lang != language)
                        {
                            singleArg = this.Arg;
                            DesignSymbolTable designSymbolTable2 = DesignSymbolCtrl.LoadDesignSymbolTableBase(singleArg.DesignSymbolTableName, singleArg.DlgFileType, lang);
                            // symbolTable is assigned even when the load returned null, so after a
                            // failed search it holds the last table tried.
                            this.symbolTable = designSymbolTable2;
                            if (designSymbolTable2 != null)
                            {
                                designSymbolPartsItem = this.GetDesignSymbolPartsItem(fEntity, selectEntity[0].Viewport);
                                this.editedSymbolItem = designSymbolPartsItem;
                                if (designSymbolPartsItem != null)
                                {
                                    editLanguage = lang;
                                    break;
                                }
                            }
                        }
                    }
                }

                //共有パーツ
                if (Application.SharingSettings.EnabledSharingParts && designSymbolPartsItem == null)
                {
                    // Sharing fallback: the user-sharing table is loaded in editLanguage, and a
                    // hit switches the dialog file type to UserSharing.
                    DesignSymbolTable designSymbolTable3 = DesignSymbolCtrl.LoadDesignSymbolTableBase(this.Arg.DesignSymbolTableName, PartsSheetFileTypes.UserSharing, editLanguage);
                    this.symbolTable = designSymbolTable3;
                    if (designSymbolTable3 != null)
                    {
                        designSymbolPartsItem = this.GetDesignSymbolPartsItem(fEntity, selectEntity[0].Viewport);
                        this.editedSymbolItem = designSymbolPartsItem;
                        if (designSymbolPartsItem != null)
                        {
                            this.Arg.DlgFileType = PartsSheetFileTypes.UserSharing;
                        }
                    }
                }

                //ローカル編集
                if (designSymbolPartsItem == null)
                {
                    // Local fallback, tried last: a hit in the user-local table switches the
                    // dialog file type to UserLocal.
                    DesignSymbolTable designSymbolTable3 = DesignSymbolCtrl.LoadDesignSymbolTableBase(this.Arg.DesignSymbolTableName, PartsSheetFileTypes.UserLocal, editLanguage);
                    this.symbolTable = designSymbolTable3;
                    if (designSymbolTable3 != null)
                    {
                        designSymbolPartsItem = this.GetDesignSymbolPartsItem(fEntity, selectEntity[0].Viewport);
                        this.editedSymbolItem = designSymbolPartsItem;
                        if (designSymbolPartsItem != null)
                        {
                            this.Arg.DlgFileType = PartsSheetFileTypes.UserLocal;
                        }
                    }
                }

                //該当する記号パーツなし
                if (designSymbolPartsItem == null)
                {
                    // When no source matched, the base table is restored, so symbolTable is not
                    // left null or pointing at a fallback table.
                    this.symbolTable = designSymbolTable;
                }

                this.Arg.SelectedLanguage = editLanguage;
                var editedSymbolItem = this.editedSymbolItem;
                if (editedSymbolItem != null)
                {
                    // The tree key is FolderFullID + "\" + ItemID. The system tree for
                    // editLanguage is searched first, then the sharing tree when sharing is
                    // enabled, then the local tree. Each hit in a user tree resets DlgFileType to
                    // match where the item was found.
                    SpotPartsTreeItem treeItem2 = Application.get_SpotPartsTreeSystem(editLanguage).FindTreeItemAll(editedSymbolItem.FolderFullID + "\\" + editedSymbolItem.ItemID);
                    if (Application.SharingSettings.EnabledSharingParts)
                    {
                        if (treeItem2 == null)
                        {
                            treeItem2 = Application.SpotPartsTreeUserDesignSymbolSharing.FindTreeItemAll(editedSymbolItem.FolderFullID + "\\" + editedSymbolItem.ItemID);
                            if (treeItem2 != null)
                            {
                                this.Arg.DlgFileType = PartsSheetFileTypes.UserSharing;
                            }
                        }
                    }

                    if (treeItem2 == null)
                    {
                        treeItem2 = Application.SpotPartsTreeUserDesignSymbolLocal.FindTreeItemAll(editedSymbolItem.FolderFullID + "\\" + editedSymbolItem.ItemID);
                        if (treeItem2 != null)
                        {
                            this.Arg.DlgFileType = PartsSheetFileTypes.UserLocal;
                        }
                    }

                    // The parts folder is taken from the cached parts sheets by the symbol's
                    // folder ID, replacing the value set from the entity earlier.
                    this.Arg.SelectPartsFolder = base.CachePartsSheets.GetPartsFolder(editedSymbolItem.FolderFullID);
                    // With a tree item found, the default tree path is its parent's full path;
                    // otherwise the path is empty and only the item key is preset.
                    if (treeItem2 != null)
                    {
                        this.Arg.SetDefault(treeItem2.Parent.FullPath, editedSymbolItem.FolderFullID + "\\" + editedSymbolItem.ItemID, null);
                    }
                    else
                    {
                        this.Arg.SetDefault("", editedSymbolItem.FolderFullID + "\\" + editedSymbolItem.ItemID, null);
                    }
                }
                else
                {
                    // No symbol item was found, so only an initial tree tab is chosen from the
                    // entity kind. Electric is checked first, then machine, pipe and duct; any
                    // other kind leaves the path null.
                    string text = null;
                    if (fEntity.IsElectricDesignSymbol() == true)
                    {
                        text = this.Arg.FindInitTreePath("TabSymbolElectric", "");
                    }
                    else if (fEntity.IsMachine())
                    {
                        text = this.Arg.FindInitTreePath("TabDesignSymbolMachine", "");
                    }
                    else if (fEntity.IsPipe())
                    {
                        text = this.Arg.FindInitTreePath("TabDesignSymbolValve", "");
                    }
                    else if (fEntity.IsDuct())
                    {
                        text = this.Arg.FindInitTreePath("TabDesignSymbolDuct", "");
                    }

                    this.Arg.SetDefault(text, "", "");
                }

                //識別名称シート
                this.Arg.ExchangeNameSettings.Load(this.DocumentSettings);

                // Without a resolved selection tree dialog the command cannot open. It shows the
                // arguments, each prefixed with " . " (args {"a","b"} give " . a . b"), and fails.
                if (Arg.SelectTreeDialog == null)
                {
                    var argString = "";
                    for (int i = 0; i < args.Length; i++)
                    {
                        argString += " . " + args[i];
                    }
                    Application.MessageBox.Show("命令启动失败" + "\n" + argString, "单线图例修改");
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// コマンド開始処理を行います。
        /// </summary>
        public override void OnStart()
        {
            // A new dialog is created on each start. It gets Arg before it is sized and
            // initialized, and the rotation matrix is applied after OnInitialize.
            this.Dialog = new SpotPartsCreateDialog();
            this.Dialog.Arg = Arg;
            System.Drawing.Size size = new System.Drawing.Size();
            // The dialog size is kept per tree dialog name under the Width and Height keys; the
            // current dialog size is the default. ShowDialog writes back to the same keys.
            size.Width = Application.Parameters.GetDots(("Cmd.Parts.SpotPartsCreate.Width.") + Arg.SelectTreeDialog.Name, this.Dialog.Size.Width, false);
            size.Height = Application.Parameters.GetDots(("Cmd.Parts.SpotPartsCreate.Height.") + Arg.SelectTreeDialog.Name, this.Dialog.Size.Height, false);
            // Stored widths or heights below 5 are replaced by the dialog's own size.
            if (size.Width < 5)
            {
                size.Width = this.Dialog.Size.Width;
            }

            if (size.Height < 5)
            {
                size.Height = this.Dialog.Size.Height;
            }

            this.Dialog.Size = size;
            this.Dialog.OnInitialize();
            this.Dialog.SetRotateMatrix(Arg.RotateMatrix);
            // ShowDialog is called directly here with a null event argument; it blocks until the
            // modal dialog closes.
            this.ShowDialog(this, null);
        }

        /// <summary>
        /// コマンド終了処理を行います。
        /// </summary>
        public override void OnEnd()
        {
            // Arg is still null when OnInitialize returned before assigning it, so the previous
            // values are saved only when it exists.
            if (Arg != null)
            {
                Arg.SavePreviousValues();
            }

            // Shared-parts processing is finished on every end of the command, whether or not Arg
            // was set.
            Application.SharingSettings.FinallyParts();
        }

        /// <summary>
        /// 単線記号モードかを判定します。
        /// </summary>
        /// <returns>単線記号モードならtrue</returns>
        protected override bool IsDesignSymbolMode()
        {
            // This subclass reports design-symbol mode unconditionally.
            return true;
        }

        /// <summary>
        /// コマンド表示処理を行います。
        /// </summary>
        /// <param name="object">パーツエディタを呼び出し元</param>
        /// <param name="args">起動イベント引数</param>
        private void ShowDialog(object @object, EventArgs args)
        {
            // The size is written back after the dialog closes, whatever the result, so the next
            // OnStart reopens the dialog at the same size.
            var dialogResult = Application.ModalDialog.Show(this.Dialog);
            Application.Parameters.SetDots(("Cmd.Parts.SpotPartsCreate.Width.") + Arg.SelectTreeDialog.Name, this.Dialog.Size.Width);
            Application.Parameters.SetDots(("Cmd.Parts.SpotPartsCreate.Height.") + Arg.SelectTreeDialog.Name, this.Dialog.Size.Height);

            // An OK result with a successful ChangeParts flushes the updates, then recalculates
            // lifting height and static pressure. An OK result with a failed change, or any other
            // result, cancels the pending updates. Every branch redraws and ends the command.
            if (dialogResult == DialogResult.OK)
            {
                if (this.ChangeParts(this.Dialog))
                {
                    this.FlushUpdateEntities();
                    this.Calc_UpdateLiftingHeight();
                    this.Calc_UpdateStaticPressure();
                    this.Invalidate();
                    this.CommandEnd();
                }
                else
                {
                    this.CancelUpdateEntities();
                    this.Invalidate();
                    this.CommandEnd();
                }
            }
            else
            {
                this.CancelUpdateEntities();
                this.Invalidate();
                this.CommandEnd();
            }
        }

        /// <summary>
        /// パーツの変更
        /// </summary>
        /// <param name="fEntity">変更対象設備要素</param>
        /// <returns>変更成功ならtrue</returns>
        private bool ChangeParts(FacilityEntity fEntity)
        {
            // The new parts item comes from createArg, which ChangeParts(dialog) fills. The old
            // scale values are captured before any change so the end of the method can convert
            // between the per-axis and uniform scale modes.
            PartsItem newPartsItem = this.createArg.PartsItem;
            bool oldEnablePropertySingleSizeAxis = fEntity.EnablePropertySingleSizeAxis;
            double oldSingleScaleX = fEntity.SingleScaleX;
            double oldSingleScaleY = fEntity.SingleScaleY;
            double oldSingleScaleZ = fEntity.SingleScaleZ;
            double oldSingleScale = fEntity.SingleScale;
            // Without a parts item nothing is changed and false is returned.
            if (newPartsItem == null)
            {
                return false;
            }

            // A class change that involves UserPart or Machine on either side is allowed only as a
            // direct UserPart-Machine swap. For example, Machine to UserPart passes, while Machine
            // to any other class shows an error and returns false. A class change that involves
            // neither class is not checked here.
            if (newPartsItem.ParentFolder.ClassName != fEntity.ClassName)
            {
                //ユーザー部材と機械は、ダクト、配管装置でヒットする。しかし、バックアップ・復元が効かない。そのため、ユーザー部材以外は機種変更を禁止とする
                if (newPartsItem.ParentFolder.ClassName == "UserPart" ||
                    fEntity.ClassName == "Machine" ||
                    newPartsItem.ParentFolder.ClassName == "Machine" ||
                    fEntity.ClassName == "UserPart")
                {
                    //クラス名が異なる場合変更できない
                    if (!((newPartsItem.ParentFolder.ClassName == "UserPart" &&
                       fEntity.ClassName == "Machine") ||
                       (newPartsItem.ParentFolder.ClassName == "Machine" &&
                       fEntity.ClassName == "UserPart")))
                    {
                        // The error names the target by its EntityInfo display name, or by the raw
                        // entity type name when no info is registered.
                        EntityInfo info = Application.EntityInfos[newPartsItem.ParentFolder.EntityTypeName];
                        string typeName;
                        if (info == null)
                        {
                            typeName = newPartsItem.ParentFolder.EntityTypeName;
                        }
                        else
                        {
                            typeName = info.Name;
                        }

                        Application.MessageBox.ShowError(
                            "无法修改构件。" + "\n" +
                            fEntity.EntityName + " → " +
                            typeName);

                        return false;
                    }
                }
            }

            // s receives the new item's shape-type property only when the entity sits in a
            // container and is not marked for removal. Otherwise s stays empty and the Joint
            // reverse check below is skipped.
            string s = "";
            if (fEntity.ContainerID != 0 && fEntity.IsRemoveContainer() == false)
            {
                s = newPartsItem.GetPropertyValue("形状タイプ");
            }

            // The backup is taken before the first change to the entity in this method.
            fEntity.Backup();

            //プロパティ
            PartsDatas properties = this.GetEditProperties(fEntity, createArg.Properties);
            SettingsProvider chainedItems = this.GetEditChainedItems(fEntity, createArg.ChainedItems);
            SettingsProvider parameters = this.GetEditParameters(fEntity, createArg.Parameter);
            // When the parts ID changes and either side is UserPart or Machine, the measure link
            // and the parts alignment info are cleared.
            if (!(fEntity.PartsID.IsEqual(newPartsItem.PartsID)))
            {
                //ユーザー部材と機械は、ダクト、配管装置でヒットする。しかし、バックアップ・復元が効かない。そのため、ユーザー部材以外は機種変更を禁止とする
                if (newPartsItem.ParentFolder.ClassName == "UserPart" ||
                    fEntity.ClassName == "Machine" ||
                    newPartsItem.ParentFolder.ClassName == "Machine" ||
                    fEntity.ClassName == "UserPart")
                {
                    fEntity.RemoveMeasureLink();
                    fEntity.ClearPartsAlignmentInfo();
                }
            }
            // The old parts ID, a clone of the chained items and the extendable end items are
            // captured before the parts ID is replaced. The extendable items are put back near the
            // end of the method.
            PartsID oldPartsID = fEntity.PartsID;
            string oldRevision = fEntity.PartsRevisionID;
            ChainedItems oldChainedItems = fEntity.ChainedItems.Clone();
            ChainedItems extendChainedItems = this.GetExtendChainedItems(fEntity);

            //リビジョンを更新する場合リビジョンを更新する
            if (newPartsItem.IsUserParts() == true &&
                (this.Arg.EditResetRevisionID == true || fEntity.PartsID.IsEqual(newPartsItem.PartsID) == false))
            {
                fEntity.SetPartsID(newPartsItem.PartsID, newPartsItem.SheetRevisionID);
            }
            else
            {
                fEntity.PartsID = newPartsItem.PartsID;
            }

            //集約
            if (this.Arg.EditCheckDataKeys.Contains("NonAggregate") == false || string.IsNullOrEmpty(createArg.NonAggregate) == false)
            {
                fEntity.NonAggregate = createArg.NonAggregate == "TRUE";
            }

            //部材種別が存在時の処理とする。
            if (newPartsItem.ParentFolder != null)
            {
                // The entity type follows the new parts folder's type name.
                if (fEntity.EntityTypeName != newPartsItem.ParentFolder.EntityTypeName)
                {
                    fEntity.EntityTypeName = newPartsItem.ParentFolder.EntityTypeName;
                }
            }

            //入替の判定
            ContainerNode.WorkFlag workFlag = ContainerNode.WorkFlag.None;

            if (oldPartsID.FolderFullID != newPartsItem.FolderFullID)
            {
                workFlag |= ContainerNode.WorkFlag.ReplaceParts;
            }

            bool extendConnectStart = false;
            // For a Joint whose new shape type starts with "B", the flag is replaced, not
            // combined, with UpdateReverse. extendConnectStart is set when the joint has a main
            // size and its old End chained item exists without a connection.
            if (!string.IsNullOrEmpty(s) && s.StartsWith("B") && fEntity is Joint)
            {
                workFlag = ContainerNode.WorkFlag.UpdateReverse;
                if (!string.IsNullOrEmpty(fEntity.GetPropertyValue("メインサイズ", "")) &&
                    (oldChainedItems != null && oldChainedItems.ContainsKey((short)ChainedItemType.End)) &&
                    (oldChainedItems[(short)ChainedItemType.End].ConnectEnd == false))
                {
                    extendConnectStart = true;
                }
            }

            //パラメータ
            fEntity.SetSpotPartsParameters(parameters, true);

            //形状
            if ((fEntity.GetType() == typeof(UserPart)) || (fEntity.GetType() == typeof(Machine)))
            {
                if (chainedItems != null && chainedItems.Count > 0)
                {
                    foreach (string key in chainedItems.Keys)
                    {
                        fEntity.SetParameter(key, chainedItems.get_Item(key));
                    }
                }

                if (properties != null)
                {
                    fEntity.SetPropertiesCache(properties);
                }

                // Part codes follow the same rule as the aggregate flag: a checked key with an
                // empty dialog value keeps the current code.
                if ((this.Arg.EditCheckDataKeys.Contains("PartsCode") == false) || (string.IsNullOrEmpty(createArg.PartsCode) == false))
                {
                    fEntity.PartsCode = createArg.PartsCode;
                }

                if ((this.Arg.EditCheckDataKeys.Contains("PartsSubCode") == false) || (string.IsNullOrEmpty(createArg.PartsSubCode) == false))
                {
                    fEntity.PartsSubCode = createArg.PartsSubCode;
                }
            }

            // Single or double is set only for those two values; any other single type leaves the
            // flag unchanged.
            if (createArg.SingleType == SpotPartsCommandArg.SingleTypes.Single)
            {
                fEntity.Single = true;
            }
            else if (createArg.SingleType == SpotPartsCommandArg.SingleTypes.Double)
            {
                fEntity.Single = false;
            }

            Container container = (Container)FindEntity(fEntity.ContainerID);
            if (fEntity.IsRemoveContainer() == false)
            {
                if (container != null)
                {
                    ContainerNode node = container.Nodes.Find(fEntity.ID);
                    if (node != null)
                    {
                        // && binds tighter than ||. ReplaceConnectEnd therefore runs when the node
                        // cannot change parts and the entity is neither Chamber nor Cell, or when
                        // workFlag is None.
                        if (node.Movement.CanChangeParts() == false
                            && !(fEntity is Chamber)
                            && !(fEntity is Cell)
                            || workFlag == ContainerNode.WorkFlag.None)
                        {
                            fEntity.ReplaceConnectEnd(node);
                        }

                        if (fEntity is Chamber)
                        {
                            container.TrimContainer(node, fEntity.ID);
                        }

                        //リサイズ設定
                        DbEntities workEntities = new DbEntities();
                        workEntities.Add(fEntity);
                        node.Flag = ContainerNode.WorkFlag.None;
                        container.SetRemakeFlagContainer(workEntities, ContainerNode.WorkFlag.Resize);
                        node.Flag = workFlag;
                        // A node with work gets the new shape type and a path: the new folder ID
                        // when the size changed, otherwise the entity's full parts ID. It also
                        // gets the chained items at the entity's base point.
                        if (node.IsNone() == false)
                        {
                            node.SetWorkShapeType(fEntity.PartsShapeType);
                            if (this.createArg.IsChangeSize)
                            {
                                node.SetWorkPath(newPartsItem.PartsID.FolderFullID);
                            }
                            else if (fEntity.PartsID != null)
                            {
                                node.SetWorkFullPath(fEntity.PartsID.FullID);
                            }

                            ValleLia.Math.Point basePoint = fEntity.BasePoint;
                            node.SetWorkChainedItems(basePoint, fEntity.ChainedItems);
                        }

                        // A main node left with no work is set to UpdateReverse before
                        // ReplaceContainer runs.
                        if (node.Flag == ContainerNode.WorkFlag.None && node.IsMainNode())
                        {
                            node.Flag = ContainerNode.WorkFlag.UpdateReverse;
                        }

                        //形状更新
                        workEntities.Clear();
                        container.ReplaceContainer(workEntities, ContainerNode.WorkFlag.UpdateExtend,
                            (fEntity.IsPolyHeader() || fEntity.IsHood()));

                        // For the Joint case flagged above, a second ReplaceContainer pass runs
                        // with the node set to UpdateExtend.
                        if (extendConnectStart)
                        {
                            node.Flag = ContainerNode.WorkFlag.UpdateExtend;
                            container.ReplaceContainer(workEntities, ContainerNode.WorkFlag.UpdateExtend, false);
                        }
                    }
                }
            }

            // The caption properties are rewritten from the dialog: the panel text sets the design
            // symbol name and the name, the model number comes from the dialog properties (or ""
            // when there are none), and the symbol comes from the chosen symbol part. The single
            // lengths are then recomputed.
            fEntity.SetPropertyValue("DesignSymbolName", createArg.PanelMsgText, "", PartsDataTypes.Caption);
            fEntity.SetPropertyValue("名称", createArg.PanelMsgText);
            var symbolPartsProperties = createArg.Properties;
            var symbolItemId = symbolPartsProperties != null ? symbolPartsProperties.GetValue("型番", "") : "";
            fEntity.SetPropertyValue("型番", symbolItemId);
            fEntity.SetPropertyValue("記号", createArg.SymbolPartsName, "", PartsDataTypes.Caption);
            fEntity.UpdateChainedItem_SingleLength();

            //誘導灯属性
            this.ChangeParts_ChangeEmergencyLightingAttributes(null, fEntity, createArg.Properties, null);

            //接続端ドラッグによってスケール変更が発生するケース
            fEntity.ResetSymbolSubScript();

            // Each saved extendable end is cloned and put back. With a viewport, its point moves
            // to where its line crosses the entity's XY bounding box and is projected back onto
            // the original line; without one, the point stays as it was. Its single length is
            // recomputed for the paper.
            if (extendChainedItems.Count > 0)
            {
                foreach (ChainedItem extendChainedItem in extendChainedItems.Values)
                {
                    ChainedItem newChainedItem = extendChainedItem.Clone();
                    var viewport = this.viewport;
                    if (viewport != null)
                    {
                        var point = fEntity.GetCrossPointByXYBoundingBox(viewport, extendChainedItem.Point, extendChainedItem.Vector);
                        newChainedItem.Point = point;
                        newChainedItem.Point = extendChainedItem.Project(newChainedItem.Point);
                    }

                    newChainedItem.SingleLength = fEntity.GetPaperSingleLength(viewport, newChainedItem.Point, newChainedItem.Vector, newChainedItem.SingleLength);

                    //継承端の設定
                    fEntity.UpdateChainedItem(newChainedItem);
                }
            }

            if (container != null)
            {
                // The route container is rebuilt around the edited entity after its ends are
                // final.
                container.CreateRouteContainer(fEntity.ID);
            }

            //EnablePropertySingleSizeAxisが更新されたとき、値を設定しなおす
            if (oldEnablePropertySingleSizeAxis != fEntity.EnablePropertySingleSizeAxis)
            {
                if (oldEnablePropertySingleSizeAxis == true)
                {
                    fEntity.SingleScaleX = 1;
                    fEntity.SingleScaleY = 1;
                    fEntity.SingleScaleZ = 1;
                    fEntity.SingleScale = System.Math.Min(System.Math.Min(oldSingleScaleX, oldSingleScaleY), oldSingleScaleZ);
                }
                else
                {
                    fEntity.SingleScale = 1;
                    fEntity.SingleScaleX = oldSingleScale;
                    fEntity.SingleScaleY = oldSingleScale;
                    fEntity.SingleScaleZ = oldSingleScale;
                }
            }

            return true;
        }

        /// <summary>ボタンクリック情報から選択要素を変更する</summary>
        /// <param name="dialog">ellipsisButtonClickedで渡されたダイアログ</param>
        /// <returns>変更成功ならtrue</returns>
        private bool ChangeParts(SpotPartsCreateDialog dialog)
        {
            // A fresh createArg is built on each call and filled from the dialog's getters.
            // GetSpotPartsCreateArg then adds whatever else the dialog holds, such as the symbol
            // part name and panel text read later.
            createArg = new SpotPartsCreateArg();
            createArg.ID = this.ID;
            createArg.PartsItem = dialog.GetPartsItem();
            createArg.SpotInfo = dialog.GetPartsSpotInfo();
            createArg.Parameter = dialog.GetSpotPartsParameters();
            createArg.ChainedItems = dialog.GetChainedItems();
            createArg.Properties = dialog.GetProperties();
            createArg.PartsCode = dialog.GetPartsCode();
            createArg.PartsSubCode = dialog.GetPartsSubCode();
            createArg.IsChangeSize = dialog.IsChangeSize();
            createArg.SingleType = dialog.GetSingleType();
            createArg.NonAggregate = dialog.GetNonAggregate();
            createArg.DefaultMatrix = dialog.GetDefaultMatrix();
            // Rotation comes from Arg, the view matrix starts as identity and the connect-mode
            // fields are reset, because every entity here is recreated at its own base point
            // rather than connected.
            createArg.RotateMatrix = Arg.RotateMatrix;
            createArg.ViewMatrix = Matrix.Identity;
            createArg.IsParametric = dialog.IsParametric();
            createArg.IsPartsRotate = dialog.IsPartsRotate();
            createArg.IsConnectMode = false;
            createArg.ConnectItemCount = 0;
            createArg.ConnectAlignmentIndex = 0;
            createArg.IsReverseLeftSide = false;

            // IsSpot is true only when spot info exists and reports a spot.
            createArg.IsSpot = createArg.SpotInfo != null && createArg.SpotInfo.IsSpot;
            dialog.GetSpotPartsCreateArg(this.createArg);

            //ユーザーパーツは、単線Ｃが保持するキャッシュに登録する。
            if (createArg.PartsItem != null && createArg.PartsItem.IsUserParts() == true &&
                !base.CachePartsSheets.ContainsSheet(createArg.PartsItem.SheetID, createArg.PartsItem.SheetRevisionID))
            {
                createArg.PartsItem.ParentSheet.SetCacheData(true);
                base.AddPartsItemToTemporary(createArg.PartsItem.FullID + "\\" + createArg.PartsItem.SheetRevisionID);
                base.CachePartsSheets.Add(createArg.PartsItem.ParentSheet, true);
            }

            var symbolPartsItem = createArg.SymbolPartsItem;
            // The symbol part's sheet is checked by sheet ID only, with no revision, and is added
            // with false instead of true.
            if ((symbolPartsItem != null) && (!base.CachePartsSheets.ContainsSheet(symbolPartsItem.SheetID)))
            {
                createArg.SymbolPartsItem.ParentSheet.SetCacheData(true);
                base.AddPartsItemToTemporary(createArg.SymbolPartsItem.FullID);
                base.CachePartsSheets.Add(createArg.SymbolPartsItem.ParentSheet, false);
            }

            // The symbol item is looked up by name, and its primitives are loaded when its parts
            // are missing.
            PartsItem symbolItem = base.CachePartsSheets.GetPartsItem(createArg.SymbolPartsName);
            if (symbolItem != null && symbolItem.Parts == null)
            {
                symbolItem.GetPrimitives(Part.ViewMaskFlags.All);
            }

            // Missing spot info or a missing parts item aborts with a message before any selected
            // entity is modified.
            PartsSpotInfo info = createArg.SpotInfo;
            if (info == null)
            {
                Application.MessageBox.Show("布置信息调出失败。", "单线图例修改");
                return false;
            }

            PartsItem partsItem = createArg.PartsItem;
            if (partsItem == null)
            {
                Application.MessageBox.Show("构件调出失败", "单线图例修改");
                return false;
            }

            // The alignment index is read from the parameter named FolderFullID +
            // ".AlignmentIndex" (folder "A\B" gives "A\B.AlignmentIndex"). The spot info's index
            // is the default.
            int alignmentIndex = Application.Parameters.GetInt32(partsItem.FolderFullID + ".AlignmentIndex", (int)info.AlignmentIndex);
            createArg.AlignmentIndex = alignmentIndex;

            // One hit point is shared by all recreated entities. Its viewport, normal and vector
            // stay fixed, while its Entity and Point are reset for each entity.
            SelectedPoint hitPoint = new SelectedPoint();
            hitPoint.Viewport = this.viewport;
            hitPoint.Normal = this.viewport.Normal;
            hitPoint.Vector = this.viewport.Vector;
            // Maps each MachineNumberLinked ID to the IDs of the entities to re-link to it. It is
            // cleared at the start of each pass and used once after the loop.
            Dictionary<uint, List<uint>> mnlLinkList = new Dictionary<uint, List<uint>>();
            SpotPartsCreateArg pActiveArg = createArg;
            // The dialog's codes are captured once because createArg.PartsCode and PartsSubCode
            // are overwritten for each entity.
            string pPartsCode = pActiveArg.PartsCode;
            string pPartsSubCode = pActiveArg.PartsSubCode;
            // Holds one argument snapshot per recreated entity, in order, taken during the first
            // pass and replayed by index j in the second.
            List<SpotPartsCreateArg> argsSecondLoop = new List<SpotPartsCreateArg>();
            this.canceled = false;
            this.secondLoop = false;
            // At most two passes run. If the first pass ends with nothing canceled, the loop
            // breaks. Otherwise the pending updates are canceled and the pass repeats with
            // secondLoop set, and the loop ends after that second pass in any case.
            for (int i2 = 0; i2 < 2; i2++)
            {
                mnlLinkList.Clear();
                int j = 0;
                foreach (FacilityEntity edit in Arg.EditSelectEntities)
                {
                    string objPartsCode;
                    string objPartsSubCode;
                    // The electric connections and machine-number links are read before the entity
                    // changes. DeleteLinkFromMachineNumberLinked also removes this entity from
                    // those links.
                    System.Collections.Generic.List<ElConnectData> elConnects = this.ChangeParts_GetElConnects(edit);
                    System.Collections.Generic.List<uint> linkedMachineIDs = this.DeleteLinkFromMachineNumberLinked(edit);
                    // An empty dialog code keeps each entity's own code: a dialog code "" with
                    // entity code "A-1" gives "A-1", while a dialog code "B-2" is applied to every
                    // entity.
                    if (string.IsNullOrEmpty(pPartsCode))
                    {
                        objPartsCode = edit.PartsCode;
                    }
                    else
                    {
                        objPartsCode = pPartsCode;
                    }

                    createArg.PartsCode = objPartsCode;
                    if (string.IsNullOrEmpty(pPartsSubCode))
                    {
                        objPartsSubCode = edit.PartsSubCode;
                    }
                    else
                    {
                        objPartsSubCode = pPartsSubCode;
                    }

                    createArg.PartsSubCode = objPartsSubCode;
                    // Load, capacity and blink-partition values are saved from the old entity so
                    // they can be written back onto the edited or recreated one.
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    string currentvalue = null;
                    if (edit.TryGetPropertyValue("電気_配線余長", ref currentvalue))
                    {
                        properties["電気_配線余長"] = currentvalue;
                    }

                    if (edit.TryGetPropertyValue("電気_負荷容量[VA]", ref currentvalue))
                    {
                        properties["電気_負荷容量[VA]"] = currentvalue;
                    }

                    if (edit.TryGetPropertyValue("電気_負荷容量[kW]", ref currentvalue))
                    {
                        properties["電気_負荷容量[kW]"] = currentvalue;
                    }

                    if (edit.TryGetPropertyValue("ElAppliances.BlinkPartition", ref currentvalue))
                    {
                        properties["ElAppliances.BlinkPartition"] = currentvalue;
                    }

                    // An entity already in the target parts folder, and not a flange, is edited in
                    // place. Every other entity is deleted and recreated.
                    if (edit.PartsFolderFullID == createArg.PartsItem.FolderFullID && !edit.IsFlange())
                    {
                        this.ChangeParts(edit);
                        this.SetElConnects(elConnects, edit);
                        if (edit.IsElectricDesignSymbol() == true || edit.IsBlinkPartitionEntity() == true)
                        {
                            foreach (string propertyName in properties.Keys)
                            {
                                // The blink-partition value is copied only to blink-partition
                                // entities; the other saved keys go to any electric design symbol.
                                if (edit.IsBlinkPartitionEntity() == true || propertyName != "ElAppliances.BlinkPartition")
                                {
                                    edit.SetPropertyValue(propertyName, properties[propertyName], "", PartsDataTypes.Caption);
                                }
                            }
                        }

                        this.SetMachineNumberLinkedList(mnlLinkList, linkedMachineIDs, edit.ID);
                    }
                    else
                    {
                        // pEntities holds the entity to delete, and list collects candidate route
                        // IDs for reattaching the replacement.
                        DbEntities pEntities = new DbEntities();
                        pEntities.Add(edit);
                        hitPoint.Entity = null;
                        List<uint> list = new List<uint>();
                        if (edit.ContainerID > 0)
                        {
                            var container = edit.GetContainerNode();
                            if (container != null)
                            {
                                // For a pipe gauge in a "C"-shaped container, each route node
                                // contributes its wedge-parent route node's ID first when one of
                                // its child nodes belongs to a wedge node. That route node's own
                                // entity is then also deleted. The route node's ID is added after
                                // this check.
                                if (container.Movement.ShapeType == "C" && edit.IsPipe_Gauge())
                                {
                                    for (int i = 0; i < container.NodeCount; i++)
                                    {
                                        var cn = container.get_NodeRouteNode(i);
                                        if (cn != null)
                                        {
                                            for (int k = 0; k < cn.NodeCount; k++)
                                            {
                                                if (Object.ReferenceEquals(cn.get_Node(k).Parent, container) == false && cn.get_Node(k).Parent.IsWedgeNode())
                                                {
                                                    list.Add(cn.get_Node(k).Parent.GetWedgeParentRouteNode().ID);
                                                    var entity = FindEntity(cn.ID);
                                                    if (entity != null)
                                                    {
                                                        pEntities.Add(entity);
                                                    }

                                                    break;
                                                }
                                            }

                                            list.Add(container.get_NodeRouteNode(i).ID);
                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < container.NodeCount; i++)
                                    {
                                        if (container.get_NodeRouteNode(i) != null)
                                        {
                                            list.Add(container.get_NodeRouteNode(i).ID);
                                        }
                                    }
                                }
                            }
                        }

                        // connectDatas is stored in the field so CreateEntity can reconnect the
                        // routes. The text links, distribution-board ID and zone properties are
                        // saved before the deletion below removes the entity.
                        connectDatas = this.GetConnectDatas(edit);
                        System.Collections.Generic.List<RouteInfomationTextLinkData> textLinks = new System.Collections.Generic.List<RouteInfomationTextLinkData>();
                        this.ChangeParts_RemoveRouteInfomationTextLink(textLinks, edit);
                        uint distributionBoardId = edit.ElParentMainLineNumberID;
                        ValleLia.Tools.ZoneProperties zoneProperties = edit.GetZoneProperties();
                        this.DeleteEntities(pEntities);
                        // The first candidate route that still exists after the deletion becomes
                        // the hit entity; if none survives, Entity stays null.
                        for (int i3 = 0; i3 < list.Count; i3++)
                        {
                            DbEntity parentEntity = this.FindEntity(list[i3]);
                            if (parentEntity != null)
                            {
                                hitPoint.Entity = parentEntity;
                                break;
                            }
                        }

                        hitPoint.Point = edit.BasePoint;
                        // In the second pass, the j-th recreated entity gets back the argument
                        // snapshot saved for it in the first pass. j counts only recreated
                        // entities, so the indexes line up when the same entities take this branch
                        // in both passes.
                        if (secondLoop)
                        {
                            createArg.Copy(argsSecondLoop[j]);
                        }

                        // After CreateEntityBase, fEntity holds the new entity, and the saved
                        // links, subscript, text links and zone properties are applied to it.
                        this.CreateEntityBase(hitPoint, edit);
                        this.SetElConnects(elConnects, fEntity);
                        this.SetMachineNumberLinkedList(mnlLinkList, linkedMachineIDs, fEntity.ID);
                        fEntity.ResetSymbolSubScript();
                        this.ChangeParts_SetRouteInfomationTextLink(textLinks, fEntity);
                        fEntity.SetZoneProperties(zoneProperties);
                        // A board with a non-zero parent board ID gets that ID back only if
                        // AddBoardManagementInfo succeeds. Every other entity, including a board
                        // with ID 0, copies circuit-number info from the old entity.
                        if (fEntity.IsElBoard() && distributionBoardId != 0)
                        {
                            if (this.AddBoardManagementInfo(fEntity.ID))
                            {
                                fEntity.ElParentMainLineNumberID = distributionBoardId;
                            }
                        }
                        else
                        {
                            fEntity.CopyElCircuitNumberInfo(edit);
                        }

                        if (fEntity.IsElectricDesignSymbol() == true || fEntity.IsBlinkPartitionEntity() == true)
                        {
                            foreach (string propertyName in properties.Keys)
                            {
                                if (fEntity.IsBlinkPartitionEntity() || propertyName != "ElAppliances.BlinkPartition")
                                {
                                    fEntity.SetPropertyValue(propertyName, properties[propertyName], "", PartsDataTypes.Caption);
                                }
                            }
                        }

                        // In the first pass, a copy of lastArg is stored. lastArg holds createArg
                        // as it was on entry to the most recent CreateEntity call, including a
                        // retry call.
                        if (!secondLoop)
                        {
                            SpotPartsCreateArg src = new SpotPartsCreateArg();
                            src.Copy(this.lastArg);
                            argsSecondLoop.Add(src);
                        }

                        j += 1;
                    }
                }

                // The loop exits unless a spot placement was canceled. The rollback runs only
                // before the second pass starts.
                if (!this.canceled)
                {
                    break;
                }

                if (!this.secondLoop)
                {
                    this.CancelUpdateEntities();
                }

                this.secondLoop = true;
            }

            // The machine-number links are rebuilt once, from the mapping left by the last pass.
            this.CreateMachineNumberLinkeds(mnlLinkList);
            return true;
        }

        /// <summary>設備要素を作成する</summary>
        /// <param name="selPoint">作成パラメータ</param>
        /// <param name="fent">対象設備要素</param>
        private void CreateEntityBase(SelectedPoint selPoint, FacilityEntity fent)
        {
            // A null point does nothing. Otherwise a copy of the point becomes cmdSelectedPoint,
            // and the spot point is rounded with BasePointRound before creation.
            if (selPoint != null)
            {
                var workSelPoint = new SelectedPoint();
                this.cmdSelectedPoint = workSelPoint;
                workSelPoint.Copy(selPoint);

                var roundedPoint = ValleLia.Math.Point.BasePointRound(selPoint.Point);
                this.createArg.SpotPoint = roundedPoint;
                this.CreateEntity(fent);
            }
        }

        /// <summary>設備要素を作成する</summary>
        /// <param name="fent">対象設備要素</param>
        private void CreateEntity(FacilityEntity fent)
        {
            // lastArg records createArg as it was on entry. ChangeParts(dialog) copies it for
            // replay, and retries below change createArg after this copy is taken.
            if (this.lastArg == null)
            {
                this.lastArg = new SpotPartsCreateArg();
            }

            this.lastArg.Copy(this.createArg);

            this.createArg.IsSpotConnect = false;

            // fEntity is cleared first so that it stays null when creation fails.
            this.fEntity = null;
            // The alignment uses the spot point, scale 1 unless IsScale is set, the X reverse
            // flag, and the X and Z axes as vector and normal. The real orientation is applied
            // afterwards by Rotate.
            PartsAlignmentInfo alignmentInfo = new PartsAlignmentInfo();
            SpotPartsCreateArg args = this.createArg;
            alignmentInfo.Point = args.SpotPoint;
            alignmentInfo.Scale = 1.0;
            if (args.IsScale)
            {
                alignmentInfo.Scale = args.Scale;
            }

            alignmentInfo.ReverseX = args.IsXReverse;
            alignmentInfo.Vector = Point.XVector;
            alignmentInfo.Normal = Point.ZVector;
            PartsItem partsItem = this.createArg.PartsItem;
            PartsFolder parentFolder = partsItem.ParentFolder;
            // The new entity is created from the parts folder's DLL and class name, reusing the
            // old entity's GUID. A null result skips all remaining steps.
            this.fEntity = base.CreateEntity(parentFolder.DllName, parentFolder.ClassName, fent.GUID) as FacilityEntity;
            if (this.fEntity != null)
            {
                this.fEntity.EntityTypeName = partsItem.ParentFolder.EntityTypeName;
                this.fEntity.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
                this.fEntity.PartsAlignmentInfo = alignmentInfo;
                this.fEntity.CopyByDesignSymbolEdit(fent, false);

                //集約属性変更
                this.fEntity.NonAggregate = this.createArg.NonAggregate == "TRUE";

                //記号変更
                var arg2 = false;
                // With a symbol part name, the parameters are applied here and arg2 records that,
                // so they are not applied again further down.
                if (!string.IsNullOrEmpty(this.createArg.SymbolPartsName))
                {
                    var parameters = this.createArg.Parameter;
                    if (parameters != null)
                    {
                        this.fEntity.SetSpotPartsParameters(parameters, true);
                        arg2 = true;
                    }

                    this.fEntity.SetPropertyValue("記号", this.createArg.SymbolPartsName, "", PartsDataTypes.Caption);
                    this.fEntity.UpdateChainedItem_SingleLength();
                }

                this.fEntity.SetPropertyValue("DesignSymbolName", this.createArg.PanelMsgText, "", PartsDataTypes.Caption);
                this.fEntity.SetPropertyValue("名称", this.createArg.PanelMsgText);
                // The model number is cleared on the new entity, unlike the in-place edit, which
                // copies it from the dialog properties.
                this.fEntity.SetPropertyValue("型番", "");

                // Orientation is set only when the selected point has a viewport with a positive
                // ID; otherwise no rotation is applied.
                if (this.cmdSelectedPoint.Viewport != null && this.cmdSelectedPoint.Viewport.ID > 0)
                {
                    this.fEntity.UnfixedSize = true;

                    // Billboard symbols, and viewports whose normal is parallel to Z, take a view
                    // matrix built from the hit point's plane; all other viewports use identity.
                    if (this.createArg.IsBillboard)
                    {
                        var pActiveHitPoint = this.cmdSelectedPoint;
                        this.createArg.ViewMatrix = Matrix.FromPlane(
                            pActiveHitPoint.Normal, pActiveHitPoint.Vector);
                    }
                    else if (Point.ZVector.IsParallel(this.cmdSelectedPoint.Normal))
                    {
                        var pActiveHitPoint = this.cmdSelectedPoint;
                        this.createArg.ViewMatrix = Matrix.FromPlane(
                            pActiveHitPoint.Normal, pActiveHitPoint.Vector);
                    }
                    else
                    {
                        this.createArg.ViewMatrix = Matrix.Identity;
                    }

                    var oldMatrix = this.createArg.RotateMatrix;

                    // The rotation is rebuilt from the old entity's normal and vector. The
                    // symbol's own rotation is then removed by multiplying by the inverse of the
                    // symbol item's matrix, or of the parsed DefaultMatrix property when no symbol
                    // item was found. With neither, the plane matrix is used as it is.
                    Point newVector = fent.Vector;
                    Matrix newMatrix = Matrix.FromPlane(fent.Normal, newVector);
                    this.createArg.RotateMatrix = newMatrix;

                    Matrix symbolMatrix;
                    var editSymbol = this.editedSymbolItem;
                    if (editSymbol != null)
                    {
                        symbolMatrix = editSymbol.RotateMatrix;
                        Matrix symbolInverseMatrix = symbolMatrix.Inverse();
                        this.createArg.RotateMatrix *= symbolInverseMatrix;
                    }
                    else
                    {
                        var matrixStr = "";
                        if (fent.TryGetPropertyValue("DefaultMatrix", ref matrixStr))
                        {
                            symbolMatrix = Matrix.Parse(matrixStr);
                            var symbolInverseMatrix = symbolMatrix.Inverse();
                            this.createArg.RotateMatrix *= symbolInverseMatrix;
                        }
                    }

                    // If the rotated Z axis has almost no Z component, for example when it maps to
                    // (1,0,0), the rebuilt matrix is dropped and the previous RotateMatrix is
                    // restored.
                    var realNormal = Point.ZVector * this.createArg.RotateMatrix;
                    if (Calc.IsNearZero(realNormal.Z))
                    {
                        this.createArg.RotateMatrix = oldMatrix;
                    }

                    // Three rotations are applied about the spot point, in order: default matrix,
                    // rotate matrix, view matrix. The order matters because matrix products do not
                    // commute.
                    var rotateArgs = new RotateArg();
                    rotateArgs.BasePoint = this.createArg.SpotPoint;
                    rotateArgs.RotateMatrix = this.createArg.DefaultMatrix;

                    this.fEntity.Rotate(rotateArgs);

                    rotateArgs.RotateMatrix = this.createArg.RotateMatrix;

                    this.fEntity.Rotate(rotateArgs);

                    rotateArgs.RotateMatrix = this.createArg.ViewMatrix;

                    this.fEntity.Rotate(rotateArgs);
                }

                // When no symbol part name applied the parameters above, they are applied here
                // instead.
                if (!arg2)
                {
                    var symbolParameters = this.createArg.Parameter;
                    if (symbolParameters != null)
                    {
                        this.fEntity.SetSpotPartsParameters(symbolParameters, true);
                    }
                }

                var createArgParameters = this.createArg.ChainedItems;
                if (createArgParameters != null)
                {
                    foreach (var createArgParameter in createArgParameters.Keys)
                    {
                        fEntity.SetParameter(createArgParameter, this.createArg.ChainedItems.get_Item(createArgParameter));
                    }
                }

                var properties = this.createArg.Properties;
                if (properties != null)
                {
                    this.fEntity.SetPropertiesCache(properties);
                }

                // Codes are assigned unconditionally here; ChangeParts(dialog) has already filled
                // empty dialog codes from the old entity.
                this.fEntity.PartsCode = this.createArg.PartsCode;
                this.fEntity.PartsSubCode = this.createArg.PartsSubCode;

                //サイズ。SFまたはDFによってSingleScaleが初期化されているため、前回値をセットしなおす

                bool newEnablePropertySingleSizeAxis = fent.EnablePropertySingleSizeAxis;
                // The scales are restored because creation resets them. With the same scale mode
                // on both entities, the old values are copied. A different mode converts them:
                // from per-axis to uniform uses the smallest axis (2, 1.5, 3 gives 1.5), and from
                // uniform to per-axis puts the uniform value on all three axes.
                if (newEnablePropertySingleSizeAxis == this.fEntity.EnablePropertySingleSizeAxis)
                {
                    if (newEnablePropertySingleSizeAxis == true)
                    {
                        this.fEntity.SingleScaleX = fent.SingleScaleX;
                        this.fEntity.SingleScaleY = fent.SingleScaleY;
                        this.fEntity.SingleScaleZ = fent.SingleScaleZ;
                    }
                    else
                    {
                        this.fEntity.SingleScale = fent.SingleScale;
                    }
                }
                else
                {
                    if (newEnablePropertySingleSizeAxis == true)
                    {
                        this.fEntity.SingleScaleX = 1;
                        this.fEntity.SingleScaleY = 1;
                        this.fEntity.SingleScaleZ = 1;
                        this.fEntity.SingleScale = System.Math.Min(System.Math.Min(fent.SingleScaleX, fent.SingleScaleY), fent.SingleScaleZ);
                    }
                    else
                    {
                        this.fEntity.SingleScale = 1;
                        this.fEntity.SingleScaleX = fent.SingleScale;
                        this.fEntity.SingleScaleY = fent.SingleScale;
                        this.fEntity.SingleScaleZ = fent.SingleScale;
                    }
                }

                //誘導灯属性
                this.ChangeParts_ChangeEmergencyLightingAttributes(null, fEntity, createArg.Properties, fent);

                //スピーカーのタイプがある場合はコピーする
                if (typeof(FacilityEntity).IsInstanceOfType(fEntity) && typeof(FacilityEntity).IsInstanceOfType(fent) &&
                    fEntity.IsSpeaker() && fent.IsSpeaker())
                {
                    // Speaker settings are copied only when both the old and the new entity are
                    // speakers.
                    fEntity.CopySpeakerSetting(fent);
                }

                //スポットで形状が合わないケースへの対応
                if ((this.createArg.IsSpot) && (this.connectDatas == null))
                {
                    if (!this.SpotEntity())
                    {
                        if (this.secondLoop)
                        {
                            ValleLia.Application.Message.Debug("予期せぬエラー");
                        }
                        else
                        {
                            this.CancelUpdateEntities();
                            this.canceled = true;
                            var dbes = new DbEntities();
                            dbes.Add(fent);
                            this.DeleteEntities(dbes);

                            var defaultArg = this.createArg;
                            bool nextCangeSize;
                            nextCangeSize = defaultArg.IsChangeSize;
                            if (nextCangeSize)
                            {
                                defaultArg.IsChangeSize = false;
                            }
                            else
                            {
                                defaultArg.IsSpot = false;
                                this.createArg.RotateMatrix = Matrix.Identity;
                                this.createArg.IsXReverse = false;
                            }

                            this.CreateEntity(fent);
                            this.createArg.IsChangeSize = nextCangeSize;
                        }
                    }
                    else
                    {
                        // A successful spot placement copies the old entity's settings onto the
                        // new one again, and onto its container when it has one.
                        this.fEntity.CopyByDesignSymbolEdit(fent, false);
                        var container = this.fEntity.GetContainer();
                        if (container != null)
                        {
                            container.CopyByDesignSymbolEdit(fEntity);
                        }
                    }
                }
                else if (this.fEntity.CanExtendChainedItem(this.cmdSelectedPoint.Viewport))
                {
                    if (connectDatas != null && connectDatas.Count > 0)
                    {
                        foreach (var connectData in connectDatas)
                        {
                            var container = this.FindEntity(connectData.RouteID) as FacilityEntity;
                            if (container != null)
                            {
                                if (fEntity.IsMachine() || fEntity.EqualsMaterial(container))
                                {
                                    // The route end nearer the selected point is chosen: the Start
                                    // item replaces the End item when it is closer. The whole loop
                                    // stops if either item is missing.
                                    var end = container.GetChainedItem((short)ChainedItemType.Start);
                                    var start = container.GetChainedItem((short)ChainedItemType.End);
                                    if (end == null || start == null)
                                    {
                                        break;
                                    }

                                    if (end.Point.Distance(this.cmdSelectedPoint.Point) < start.Point.Distance(this.cmdSelectedPoint.Point))
                                    {
                                        start = end;
                                    }

                                    // The connect point moves to where the reversed end vector
                                    // crosses the entity's XY bounding box, and is then projected
                                    // onto the chosen end's line.
                                    var reverseVector = -start.Vector;
                                    var point = fEntity.GetCrossPointByXYBoundingBox(this.cmdSelectedPoint.Viewport, connectData.Point, reverseVector);
                                    connectData.Point = point;
                                    var projectedPoint = start.Project(connectData.Point);
                                    connectData.Point = projectedPoint;

                                    Container workContainerNode = container.GetContainer();
                                    if (workContainerNode != null)
                                    {
                                        this.SetContainerAttribute(workContainerNode, ref container, ref container, ref start.No, ref start.No);

                                        //部材セットIDの設定
                                        workContainerNode.CommonAttribute.PartsSubSetID = container.GetPartsSubSetID();

                                        //端点ベース
                                        ValleLia.Math.PointArray paths = new PointArray();
                                        // The path's first point is the connect point itself, or
                                        // for a Chamber or a flexible duct or pipe, the connect
                                        // point moved back by the end's vector. The second point
                                        // is the connect point.
                                        if (!(this.fEntity.GetType() == typeof(Chamber)) && !container.IsFlexibleDuct() && !container.IsFlexiblePipe())
                                        {
                                            paths.Add(connectData.Point);
                                        }
                                        else
                                        {
                                            var point2 = connectData.Point - start.Vector;
                                            paths.Add(point2);
                                        }

                                        paths.Add(connectData.Point);
                                        workContainerNode.CommandName = "Cmd.Facility.Connect";

                                        var addedRouteIds = new List<uint>();
                                        var createContainerArg = GetCreateContainerArg(start);
                                        var containerEntityId = container.ID;
                                        // Volume data is recalculated for the entity only when
                                        // CreateContainer succeeds.
                                        if (workContainerNode.CreateContainer(createContainerArg, paths, ref containerEntityId, ref start.No, this.fEntity.ID, -1, addedRouteIds))
                                        {
                                            DbEntities linearObjects = new DbEntities();
                                            linearObjects.Add(fEntity);
                                            this.Calc_UpdateVolumeData(2, linearObjects);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 選択対象情報を取得する
        /// </summary>
        /// <param name="selectEntity">選択要素</param>
        /// <param name="language">言語種別</param>
        /// <returns>選択対象設備要素</returns>
        private static FacilityEntity GetEditBaseEntity(SelectEntity selectEntity, ref SpotPartsTreeLanguage language)
        {
            // Returns the first FacilityEntity in the selection, or null when there is none.
            FacilityEntity ret = null;

            for (int i = 0; i < selectEntity.Count; i++)
            {
                ret = selectEntity[i].Entity as FacilityEntity;
                if (ret != null)
                {
                    PartsFolder partsFolder = ret.GetPartsFolder();
                    if (partsFolder != null)
                    {
                        // The language enum is parsed from the first two characters of the parts
                        // folder's sheet ID. Without a parts folder, the caller's language is left
                        // unchanged.
                        language = StringConvert.ToEnum<SpotPartsTreeLanguage>(partsFolder.SheetID.Substring(0, 2));
                    }
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// 編集対象のDesignSymbolTable.DesignSymbolItemを取得する
        /// 当初割り振られているのとは別のDesignSymbolTable.DesignSymbolItemのItemがseletEntitiyに与えられても、基本は変わらない。
        /// </summary>
        /// <param name="items">テーブル内のDesignSymbolTable.DesignSymbolItemリスト</param>
        /// <param name="fEntity">最初に選択した設備情報</param>
        /// <param name="drawingSurface">設備を配置している図面情報</param>
        /// <returns>配置された記号情報</returns>
        private DesignSymbolItem GetDesignSymbolPartsItem(List<DesignSymbolItem> items, FacilityEntity fEntity, IDrawingSurface drawingSurface)
        {
            // The candidates are narrowed in three stages, and the first stage that yields exactly
            // one item wins. Stage one keeps items whose rotated Z axis matches the entity's
            // transformed normal in being, or not being, parallel to Z.
            List<DesignSymbolItem> mixedrotateMatrixHits = new List<DesignSymbolItem>();
            foreach (var item in items)
            {
                Matrix itemRotateMatrix = item.RotateMatrix;
                Point itemNormal = Point.ZVector * itemRotateMatrix;
                var transformMatrix = drawingSurface.TransformMatrix;
                Point entityNormal = fEntity.Normal * transformMatrix;
                Point checkNormal = Point.ZVector;
                if (entityNormal.IsParallel(checkNormal) == itemNormal.IsParallel(Point.ZVector))
                {
                    mixedrotateMatrixHits.Add(item);
                }
            }

            if (mixedrotateMatrixHits.Count == 1)
            {
                return mixedrotateMatrixHits[0];
            }

            // Stage two restarts from all items, not the stage-one hits. An item matches when
            // every one of its parameter keys has the same string on the entity, with missing keys
            // read as "". One match is returned, several matches become the candidate list, and
            // none leaves the list unchanged.
            var exactHits = new List<DesignSymbolItem>();
            SettingsProvider provider = fEntity.GetSpotPartsParameters();
            foreach (var item in items)
            {
                SettingsProvider itemprovider = item.Parameters;
                bool matched = true;
                foreach (string key in itemprovider.Keys)
                {
                    if (provider.GetString(key, "") != itemprovider.GetString(key, ""))
                    {
                        matched = false;
                        break;
                    }
                }

                if (matched)
                {
                    exactHits.Add(item);
                }
            }

            if (exactHits.Count == 1)
            {
                return exactHits[0];
            }

            if (exactHits.Count > 0)
            {
                items = exactHits;
            }

            // Stage three keeps items whose name equals the entity's design symbol name, when any
            // do, and the first remaining item is returned. Callers pass only non-empty lists. For
            // example, two orientation hits, then three parameter matches, then one name match
            // returns that name match.
            var nameHits = new List<DesignSymbolItem>();
            foreach (var item in items)
            {
                if (item.ItemName == fEntity.DesignSymbolName)
                {
                    nameHits.Add(item);
                }
            }

            if (nameHits.Count > 0)
            {
                items = nameHits;
            }

            return items[0];
        }

        /// <summary>
        /// 編集対象要素に該当する設備を記号パーツから取得する
        /// </summary>
        /// <param name="fullID">対象設備のFullID</param>
        /// <param name="symbolID">対象設備の記号パーツのFullIDまたはFolderFullID</param>
        /// <param name="folderID">対象設備のFolderFullID</param>
        /// <param name="fullHits">FullID一致の配置されている記号のDesignSymbolItemのリストを返す</param>
        /// <param name="folderHits">FullID部分一致の配置されている記号のDesignSymbolItemのリストを返す</param>
        private void GetDesignSymbolPartsItem(string fullID, string symbolID, string folderID, List<DesignSymbolItem> fullHits, List<DesignSymbolItem> folderHits)
        {
            // Scans every item in the current symbol table. A full hit needs both the referenced
            // parts full ID and the referenced symbol full ID to match. Otherwise an item whose
            // parts ID starts with the folder ID is a folder hit. With a null symbolID, the symbol
            // full ID is compared as "" against null, so no full hits occur and items fall to the
            // folder test.
            foreach (DesignSymbolFolder folder in this.symbolTable)
            {
                foreach (DesignSymbolItem item in folder)
                {
                    string itemFullID = "";
                    if (item.RefPartsID != null)
                    {
                        itemFullID = item.RefPartsID.FullID;
                    }

                    string symbolFullID = "";
                    if (item.RefSymbolID != null)
                    {
                        symbolFullID = item.RefSymbolID.FullID;
                    }

                    if ((itemFullID == fullID) && (symbolID == symbolFullID))
                    {
                        fullHits.Add(item);
                    }
                    else if (itemFullID.StartsWith(folderID))
                    {
                        folderHits.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 編集対象の記号情報を取得する
        /// </summary>
        /// <param name="fEntity">編集対象設備要素</param>
        /// <param name="drawingSurface">設備要素を配置している図面</param>
        /// <returns>配置された記号情報</returns>
        private DesignSymbolItem GetDesignSymbolPartsItem(
            FacilityEntity fEntity,
            IDrawingSurface drawingSurface)
        {
            List<DesignSymbolItem> fullHits, folderHits;
            string symbolID = null;

            folderHits = new List<DesignSymbolItem>();
            fullHits = new List<DesignSymbolItem>();

            var fullID = fEntity.PartsID.FullID;
            symbolID = null;
            // The entity's symbol parameter chooses the mode: a "GUID\" prefix compares the symbol
            // ID as well, and any other value searches by parts ID and folder only.
            fEntity.GetParameter("記号", ref symbolID);

            var folderID = fEntity.PartsID.FolderFullID;
            if (symbolID.StartsWith("GUID\\"))
            {
                this.GetDesignSymbolPartsItem(fullID, symbolID, folderID, fullHits, folderHits);
            }
            else
            {
                this.GetDesignSymbolPartsItem(fullID, null, folderID, fullHits, folderHits);
            }

            // Full hits take priority. Folder hits are used only when the symbol is not
            // GUID-based, and null is returned when neither list has items.
            if (fullHits.Count > 0)
            {
                return this.GetDesignSymbolPartsItem(fullHits, fEntity, drawingSurface);
            }

            if (!symbolID.StartsWith("GUID\\") && folderHits.Count > 0)
            {
                return this.GetDesignSymbolPartsItem(folderHits, fEntity, drawingSurface);
            }

            return null;
        }

        /// <summary>プロパティの変更編集作業を取得する</summary>
        /// <param name="fEntity">対象設備</param>
        /// <param name="properties">プロパティ</param>
        /// <returns>プロパティ</returns>
        private PartsDatas GetEditProperties(FacilityEntity fEntity, PartsDatas properties)
        {
            string key;
            string value = null;
            if (properties == null)
            {
                return null;
            }

            // Each dialog property is copied with its unit, stem info code and data type. An empty
            // value for a checked key is replaced by the entity's current parameter of the same
            // name.
            PartsDatas newProperties = new PartsDatas();
            foreach (string key2 in properties.Keys)
            {
                key = key2;
                value = properties.GetValue(key);
                var unit = properties.GetUnit(key);
                var stemInfoCode = properties.GetStemInfoCode(key);
                var dataType = properties.GetType(key);

                //未記入項目をキャンセルして、前回値で補われた場合、編集結果に前回値を反映させる
                if (this.Arg.EditCheckDataKeys.Contains(key) && string.IsNullOrEmpty(value))
                {
                    value = "";
                    fEntity.GetParameter(key, ref value);
                }

                newProperties.SetData(key, value, unit, dataType, stemInfoCode);
            }

            if (!this.Arg.EditPropertiesSort)
            {
                PartsDatas sortedProperties = new PartsDatas();

                foreach (string key2 in fEntity.GetPropertyKeys())
                {
                    foreach (string key3 in newProperties.Keys)
                    {
                        if (key2 == key3)
                        {
                            sortedProperties.SetData(newProperties.GetData(key3));
                            break;
                        }
                    }
                }
            }

            return newProperties;
        }

        /// <summary>継承端の変更編集作業を取得する</summary>
        /// <param name="fEntity">対象設備</param>
        /// <param name="chainedItems">パーツ指定情報</param>
        /// <returns>パーツ指定情報</returns>
        private SettingsProvider GetEditChainedItems(FacilityEntity fEntity, SettingsProvider chainedItems)
        {
            string key;
            string value = null;
            if (chainedItems == null)
            {
                return null;
            }

            // Same rule as the property copy: an empty value for a checked key falls back to the
            // entity's current parameter.
            SettingsProvider newChainedItems = new SettingsProvider();
            foreach (string key2 in chainedItems.Keys)
            {
                key = key2;
                value = chainedItems.GetString(key, "");
                //未記入項目をキャンセルして、前回値で補われた場合、編集結果に前回値を反映させる
                if (this.Arg.EditCheckDataKeys.Contains(key) && string.IsNullOrEmpty(value))
                {
                    value = "";
                    fEntity.GetParameter(key, ref value);
                }

                newChainedItems.set_String(key, value);
            }

            return newChainedItems;
        }

        /// <summary>パラメータの変更編集作業を取得する</summary>
        /// <param name="fEntity">対象設備</param>
        /// <param name="parameters">パラメータ</param>
        /// <returns>パラメータ</returns>
        private SettingsProvider GetEditParameters(FacilityEntity fEntity, SettingsProvider parameters)
        {
            if (parameters == null)
            {
                return null;
            }


            string key;
            string value;
            // The result starts from the entity's current parameters, and dialog values are laid
            // over them. A dialog value is skipped only when its "Pram."-prefixed key is checked
            // and the value is empty.
            var newParameters = fEntity.GetSpotPartsParameters();

            string deleteKey1 = "CurveRadiusOfInside";
            string deleteKey2 = "CurveRadiusOfInside1";
            string deleteKey3 = "CurveRadiusOfInside2";
            foreach (string key2 in parameters.Keys)
            {
                key = key2;
                // Each inside-radius key the dialog supplies is nulled out here. The keys left
                // over are removed from the result, so a dialog with only CurveRadiusOfInside
                // removes CurveRadiusOfInside1 and CurveRadiusOfInside2.
                if (key == deleteKey1)
                {
                    deleteKey1 = null;
                }

                if (key == deleteKey2)
                {
                    deleteKey2 = null;
                }

                if (key == deleteKey3)
                {
                    deleteKey3 = null;
                }

                value = parameters.GetString(key, "");
                //未記入項目をキャンセルして、前回値で補われた場合、編集結果に前回値を反映させる
                if (this.Arg.EditCheckDataKeys.Contains("Pram." + key) == false || string.IsNullOrEmpty(value) == false)
                {
                    newParameters.set_String(key, value);
                }
            }

            if (deleteKey1 != null)
            {
                newParameters.Remove(deleteKey1);
            }

            if (deleteKey2 != null)
            {
                newParameters.Remove(deleteKey2);
            }

            if (deleteKey3 != null)
            {
                newParameters.Remove(deleteKey3);
            }

            return newParameters;
        }

        /// <summary>
        /// 延長継承端情報を取得する
        /// </summary>
        /// <param name="fEntity">対象設備要素</param>
        /// <returns>継承端情報</returns>
        private ChainedItems GetExtendChainedItems(FacilityEntity fEntity)
        {
            ChainedItems extendChainedItems = new ChainedItems();
            // A null entity, or one with no chained items, gives an empty collection, never null.
            // Otherwise clones of the items the entity reports as extendable are returned.
            if (fEntity == null || fEntity.ChainedItems == null || fEntity.ChainedItems.Count == 0)
            {
                return extendChainedItems;
            }

            foreach (var itemNo in fEntity.ChainedItems.Keys)
            {
                if (fEntity.IsExtendChainedItemNo(itemNo))
                {
                    extendChainedItems.Add(fEntity.ChainedItems[itemNo].Clone());
                }
            }

            return extendChainedItems;
        }

        /// <summary>
        /// 再配置用接続情報を取得する
        /// </summary>
        /// <param name="fEntity">対象設備要素</param>
        /// <returns>接続情報</returns>
        private List<ConnectData> GetConnectDatas(FacilityEntity fEntity)
        {
            var containerNode = fEntity.GetContainerNode();
            if (containerNode != null)
            {
                // Returns null when the entity has no container node or its container can
                // reconnect it by deletion. Otherwise it returns a list, possibly empty.
                // CreateEntity's spot check runs only on null, so null and empty mean different
                // things.
                if (!this.CanConnectByDelete(fEntity))
                {
                    var connectDatas = new List<ConnectData>();
                    var parentContainerNode = containerNode.ParentRouteNode;
                    short part = containerNode.PortNo.Parent;
                    if (parentContainerNode != null)
                    {
                        if (parentContainerNode.ID != 0)
                        {
                            if (fEntity.get_ChainedItem(part) != null)
                            {
                                // The parent connection is recorded only when its chained item is
                                // extendable or the port number is negative. The point is taken
                                // for this viewport, and the route ID is the parent route node.
                                if ((fEntity.get_ChainedItem(part).IsExtend()) || (part < 0))
                                {
                                    ConnectData data = new ConnectData();
                                    var point = fEntity.GetSingleChainedItemPoint(part, this.viewport);
                                    data.Point = point;
                                    data.Vector = fEntity.get_ChainedItem(part).Vector;
                                    data.RouteID = parentContainerNode.ID;
                                    connectDatas.Add(data);
                                }
                            }
                        }
                    }

                    // Each branch route is recorded under the same conditions, using the port
                    // number for that branch index.
                    for (int i = 0; i < containerNode.BranchCount; i++)
                    {
                        parentContainerNode = containerNode.get_BranchRouteNode(i);
                        part = containerNode.PortNo[i];
                        if (parentContainerNode != null)
                        {
                            if (parentContainerNode.ID != 0)
                            {
                                if (fEntity.get_ChainedItem(part) != null)
                                {
                                    if ((fEntity.get_ChainedItem(part).IsExtend()) || (part < 0))
                                    {
                                        ConnectData data = new ConnectData();
                                        var point = fEntity.GetSingleChainedItemPoint(part, this.viewport);
                                        data.Point = point;
                                        data.Vector = fEntity.get_ChainedItem(part).Vector;
                                        data.RouteID = parentContainerNode.ID;
                                        connectDatas.Add(data);
                                    }
                                }
                            }
                        }
                    }

                    return connectDatas;
                }
            }

            return null;
        }

        /// <summary>接続の再配置が可能かどうか判定する。</summary>
        /// <param name="fent">対象設備の要素情報</param>
        /// <returns>再配置可能ならTrue</returns>
        private bool CanConnectByDelete(FacilityEntity fent)
        {
            Container parent = null;
            var node = fent.GetContainerNode(ref parent);
            // Without a parent container or a node, reconnection by deletion is reported as not
            // possible.
            if (parent != null && node != null)
            {
                return parent.CanConnectByDelete(node);
            }

            return false;
        }

        /// <summary>
        /// 分電盤リンク情報を再配置する
        /// </summary>
        /// <param name="elConnectList">分電盤リンク情報</param>
        /// <param name="fent">対象設備要素</param>
        private void SetElConnects(List<ElConnectData> elConnectList, FacilityEntity fent)
        {
            // A null list leaves the links untouched. A non-null list, even an empty one, first
            // removes this entity from every linked ElectricWire.
            if (elConnectList == null)
            {
                return;
            }

            var linkedList = fent.GetLinkedList();
            if (linkedList != null)
            {
                foreach (var item in linkedList)
                {
                    var termInfo = FindEntity(item) as ElectricWire;
                    if (termInfo != null)
                    {
                        termInfo.DeleteLinkageItems(fent.ID);
                    }
                }
            }

            if (elConnectList.Count == 0)
            {
                return;
            }

            var parentPrimitives = fent.GetPrimitivesElectricDesignSymbol(this.CurrentViewport, false);
            foreach (var item in elConnectList)
            {
                // Connections on the base-point port are linked again directly by name, without a
                // port search.
                if (item.Parameter1 == "BasePoint(DesignSymbolConnectingPortElectric)")
                {
                    item.Wire.AddLinkageItem(item.Name, fent, item.Parameter1, item.Parameter2);
                    continue;
                }

                // Any other connection attaches to the nearest electric connecting-port point
                // primitive by XY distance, and the wire end is adjusted to it. When the symbol
                // has no such port, the connection is dropped.
                string symbolName = null;
                double nearDistance = double.PositiveInfinity;
                foreach (var key in parentPrimitives.Keys)
                {
                    if (key.IndexOf("DesignSymbolConnectingPortElectric") != -1)
                    {
                        var point = parentPrimitives[key] as ValleLia.Primitives.Point;
                        if (point != null)
                        {
                            var dist = item.Point.DistanceXY(point.Location);
                            if (dist < nearDistance)
                            {
                                symbolName = key;
                                nearDistance = dist;
                            }
                        }
                    }
                }

                if (symbolName != null)
                {
                    item.Wire.AddSymbolLinkageItemNoRevision(item.Start, fent, symbolName);
                    item.Wire.AdjustPointBySymbolReplaced(item.Start, item.Point);
                }
            }
        }

        /// <summary>
        /// 電力網情報から変更要素情報を取得する。
        /// </summary>
        /// <param name="fent">変更対象要素</param>
        /// <returns>分電盤データ一覧</returns>
        private List<uint> DeleteLinkFromMachineNumberLinked(FacilityEntity fent)
        {
            // Returns the IDs of the MachineNumberLinked entities that referenced the entity, and
            // removes the first matching linkage from each. An entity with no linked list gives an
            // empty list.
            var linkedMachineIDs = new List<uint>();
            var linkedList = fent.GetLinkedList();
            if (linkedList == null)
            {
                return linkedMachineIDs;
            }

            foreach (var item in linkedList)
            {
                var entity = this.FindEntity(item) as MachineNumberLinked;
                if (entity != null)
                {
                    foreach (var linkItem in entity.GetLinkageItems())
                    {
                        if (linkItem.ID == fent.ID)
                        {
                            linkedMachineIDs.Add(entity.ID);
                            entity.DeleteLinkageItem(linkItem.Name);
                            break;
                        }
                    }
                }
            }

            return linkedMachineIDs;
        }

        /// <summary>
        /// 電力網情報を再作成する
        /// </summary>
        /// <param name="mnlLinkList">電力網情報</param>
        /// <param name="mnlLinked">分電盤一覧</param>
        /// <param name="fentID">対象案件</param>
        private void SetMachineNumberLinkedList(Dictionary<uint, List<uint>> mnlLinkList, List<uint> mnlLinked, uint fentID)
        {
            // Adds the entity ID under each link ID, creating the entry when needed. Links {5, 7}
            // for entity 12 on an empty map give 5→[12] and 7→[12].
            foreach (var item in mnlLinked)
            {
                if (mnlLinkList.ContainsKey(item))
                {
                    mnlLinkList[item].Add(fentID);
                }
                else
                {
                    var entityIDs = new List<uint>();
                    entityIDs.Add(fentID);
                    mnlLinkList.Add(item, entityIDs);
                }
            }
        }

        /// <summary>
        /// 電力網情報を再作成する
        /// </summary>
        /// <param name="mnlLinkList">電力網情報</param>
        private void CreateMachineNumberLinkeds(Dictionary<uint, List<uint>> mnlLinkList)
        {
            foreach (var alinkedItem in mnlLinkList.Keys)
            {
                // Link IDs that no longer resolve to a MachineNumberLinked are skipped.
                var mnl = this.FindEntity(alinkedItem) as MachineNumberLinked;
                if (mnl != null)
                {
                    var first = true;
                    string value1 = null;
                    string value2 = null;
                    var linkedList = new System.Collections.Generic.List<uint>();
                    // Only entities that still exist and have parts codes enabled are linked. The
                    // first of them supplies the code and parts full ID for the new link.
                    foreach (var list in mnlLinkList[alinkedItem])
                    {
                        var fe = this.FindEntity(list) as FacilityEntity;
                        if (fe != null && fe.EnablePartsCode)
                        {
                            if (first)
                            {
                                value1 = fe.PartsCode;
                                value2 = fe.PartsID.FullID;
                                first = false;
                            }

                            linkedList.Add(list);
                        }
                    }

                    if (!first)
                    {
                        // A new link is created from the old one; if creation fails, this link is
                        // skipped. When the old link has no linkage items left, its items move to
                        // the new link and the old link is deleted. Otherwise the new link's base
                        // point is moved.
                        var newMachineNumberLinked = base.CreateEntity(mnl) as MachineNumberLinked;
                        if (newMachineNumberLinked == null)
                        {
                            continue;
                        }

                        if (mnl.CountLinkageItem() == 0)
                        {
                            newMachineNumberLinked.TransferLinkedItems(mnl);
                            mnl.Delete();
                        }
                        else
                        {
                            newMachineNumberLinked.MoveBasePoint(mnl.CurrentViewport, 1);
                        }

                        newMachineNumberLinked.PartsCode = value1;
                        newMachineNumberLinked.PartsFullID = value2;
                        newMachineNumberLinked.LinkParts(new EntityKeys(linkedList));
                    }
                    else
                    {
                        // With no qualifying entities, the old link is deleted only when it has no
                        // linkage items left.
                        if (mnl.CountLinkageItem() == 0)
                        {
                            mnl.Delete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// コマンド状態処理を行います。
        /// </summary>
        /// <param name="selectEntity">選択要素情報</param>
        /// <param name="cmd3">コマンド属性3</param>
        /// <param name="status">コマンド状態情報</param>
        public static void OnCommandStatus(
            SelectEntity selectEntity,
            string cmd3,
            CommandStatus status)
        {
            // The command is always reported as existing and starts enabled; each check below can
            // disable it.
            status.Exists = true;
            status.Enabled = true;

            var language = Application.SpotPartsTreeDefaultLanguage;
            FacilityEntity fEntity = GetEditBaseEntity(selectEntity, ref language);
            if (fEntity != null && selectEntity[0].Viewport != null)
            {
                // Only cmd3 "Electric" selects the electric variant. Any other value is disabled
                // outside plan mode.
                var isElectric = cmd3 == "Electric";
                if (isElectric == false && !ValleLia.Application.PlanMode)
                {
                    status.Enabled = false;
                    return;
                }

                for (int i = 0; i < selectEntity.Count; i++)
                {
                    FacilityEntity edit = selectEntity[i].Entity as FacilityEntity;
                    if (edit != null)
                    {
                        // Any selected facility entity without a design symbol name disables the
                        // command. The electric and single-view checks look at the base entity on
                        // every iteration, not at each selected entity.
                        if (string.IsNullOrEmpty(edit.DesignSymbolName) ||
                            fEntity.IsElectricDesignSymbol() != isElectric ||
                            fEntity.IsSingle(selectEntity[0].Viewport.ID) == false)
                        {
                            status.Enabled = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                // With no base facility entity, or no viewport on the first selected item, the
                // command is disabled.
                status.Enabled = false;
                return;
            }
        }
    }
}
