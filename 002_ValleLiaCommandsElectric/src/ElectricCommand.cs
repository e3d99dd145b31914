/*
 * Provides the shared behavior of the electric drawing commands, in three groups. The first group
 * edits settings through dialogs: article marks, construct divisions, wiring marks and hidden
 * lines. The second is geometry helpers: they build the vertices of U-shaped, half and crank
 * wiring marks, and snap input points to an angle pitch. The third walks wire linkages to spread
 * circuit numbers and to turn automatic wire offsets into manual gaps. Most settings methods
 * follow one pattern: collect the IDs in use, show a modal dialog, find or create the setting
 * entity and Set it, then redraw and FlushUpdateEntities, or CancelUpdateEntities when nothing
 * changed. The linkage walkers recurse, and each accumulates into collections that its caller
 * passes in.
 */
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ArticleMarkSetting = ValleLia.Entities.Facility.ArticleMarkSetting;
using CustomPatterns = ValleLia.Entities.Drawing.CustomPatterns;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;
using WiringHiddenLineSetting = ValleLia.Entities.Facility.WiringHiddenLineSetting;
using WiringMarkSetting = ValleLia.Entities.Facility.WiringMarkSetting;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 電気コマンドの基底クラスです。
    /// </summary>
    public abstract class ElectricCommand : CommandCommon
    {
        /// <summary>
        /// パネルの追加（左側に配置）: the command bar lays each panel out at its own size, as
        /// AddPanel(Control, int) does, so the expand style is not used.
        /// </summary>
        public void AddPanel(Control control, ExpandStyles expand) {
            AddPanel(control);
        }
        /// <summary>
        /// 電気記号コマンド名です。
        /// </summary>
        private string electricCommandName;

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public ElectricCommand()
        {
        }

        #region メソッド

        /// <summary>
        /// 物品記号表示設定を行います。
        /// </summary>
        /// <param name="parent">親ウィンドウです。</param>
        /// <param name="groupID">
        /// 選択された物品記号グループIDです。
        /// </param>
        /// <param name="infoID">
        /// 選択された物品記号IDです。
        /// </param>
        /// <param name="isCheck">
        /// チェックボタンを追加する場合は true。
        /// </param>
        protected DialogResult ArticleMarkSettingConfigure(Control parent, ref uint groupID, ref uint infoID, [MarshalAs(UnmanagedType.U1)] bool isCheck)
        {
            // With no construct division infos there is nothing to pick in the dialog. The method
            // therefore returns Cancel before collecting anything or starting any entity update.
            if (this.ConstructDivisionSetting.Infos.Count == 0)
            {
                Application.MessageBox.ShowError("Cannot set number of articles symbol because installation method is not set. ", "Setting of the number of the articles symbol");
                // Keeps this command object reachable until this point. The same call comes before
                // most of the returns below.
                GC.KeepAlive(this);
                return DialogResult.Cancel;
            }
            //フォームの部品の表示データを決定します。
            UInt32Collection articleMarkInfoIDs = new UInt32Collection();
            // This combined collection is also reused at the end to refresh draw entities. It
            // holds every kind of element that can carry an article mark info ID: electric wires,
            // both ElWire variants and machines.
            DbEntities entities = this.FindEntities(typeof(ElectricWire));
            entities.Add(this.FindEntities(typeof(ElWireOfFreeType)));
            entities.Add(this.FindEntities(typeof(ElWireOfRegularType)));
            entities.Add(this.FindEntities(typeof(Machine)));
            // Each entity is tested as ElectricWire, then ElWire, then Machine, and each ID is
            // added only once. For example, wires with IDs 5, 5 and 7 give {5, 7}. A machine
            // counts only when IsElectricWireSymbol is true. ID 0 is not filtered out, so it can
            // appear in the set.
            foreach (DbEntity entity in entities.Values)
            {
                ElectricWire electricWire = entity as ElectricWire;
                if (electricWire != null)
                {
                    if (!articleMarkInfoIDs.Contains(electricWire.ArticleMarkInfoID))
                    {
                        articleMarkInfoIDs.Add(electricWire.ArticleMarkInfoID);
                    }
                }
                else
                {
                    ElWire elWire = entity as ElWire;
                    if (elWire != null)
                    {
                        if (!articleMarkInfoIDs.Contains(elWire.ArticleMarkInfoID))
                        {
                            articleMarkInfoIDs.Add(elWire.ArticleMarkInfoID);
                        }
                    }
                    else
                    {
                        Machine machine = entity as Machine;
                        if (machine != null && machine.IsElectricWireSymbol())
                        {
                            if (!articleMarkInfoIDs.Contains(machine.ElectricWireSymbolArticleMarkInfoID))
                            {
                                articleMarkInfoIDs.Add(machine.ElectricWireSymbolArticleMarkInfoID);
                            }
                        }
                    }
                }
            }

            DbEntities usingSubsetEntities = null;
            // GetUsingSubsetEnts fills usingSubsetEntities through ref, and those entities are
            // deleted once the dialog is applied. The returned dictionary is keyed by the IDs that
            // go to the dialog as material-update infos.
            Dictionary<uint, DbEntities> isMaterialUpdateEntities = this.GetUsingSubsetEnts(ref usingSubsetEntities);
            UInt32Collection isMaterialUpdateInfoIDs = new UInt32Collection();
            // A key goes on to the dialog and to GetDifferentInfos only when its entity collection
            // is non-empty. A key mapped to an empty collection is ignored.
            foreach (uint key in isMaterialUpdateEntities.Keys)
            {
                if (isMaterialUpdateEntities[key].Count > 0)
                {
                    isMaterialUpdateInfoIDs.Add(key);
                }
            }

            // Collects the mark details that wires or wire symbols hold apart from their info's
            // own detail, so the dialog can show those overrides.
            var overriddenDetailAndIds = this.GetOverriddenDetailAndIds();

            //ダイアログを初期化します。
            ArticleMarkSettingDialog dialog = new ArticleMarkSettingDialog(articleMarkInfoIDs, isMaterialUpdateInfoIDs, overriddenDetailAndIds);
            // The dialog edits a clone. this.ArticleMarkSetting therefore keeps the pre-dialog
            // state that the Equals comparisons and the old-info lookups below depend on.
            dialog.ArticleMarkSetting = this.ArticleMarkSetting.Clone();
            dialog.SelectedGroupID = groupID;
            dialog.SelectedInfoID = infoID;
            //図形パターンを設定します。
            dialog.CustomPatterns = base.Patterns.CustomPatterns;
            //施工区ごとの表示色を設定します。
            dialog.ConstructDivisionSetting = this.ConstructDivisionSetting;
            // The same key is used with SetWindowSize at the end, so the dialog reopens at the
            // size it last had.
            string key1 = "Cmd.Electric.ArticleMarkSettingDialog.Size";
            Application.Parameters.GetWindowSize(key1, dialog);
            DialogResult result = Application.ModalDialog.Show(dialog, parent);

            if (result == DialogResult.OK || result == DialogResult.Abort)
            {
                //OK ボタンが押下された時の処理です。（Abortは対象線が選択された場合に発生する。）
                infoID = dialog.SelectedInfoID;
                // The ref IDs are written back only in this OK/Abort branch. On Cancel the caller
                // keeps the group and info IDs it passed in.
                groupID = dialog.SelectedGroupID;
                //現状設定を取り出します。
                ArticleMarkSetting setting = (ArticleMarkSetting)this.FindEntity(typeof(ArticleMarkSetting));
                // Nothing is written when the setting entity exists, the edited setting equals the
                // current one and no fetch ran in the dialog. Outside check mode the pending
                // updates are then discarded.
                if (setting != null && this.ArticleMarkSetting.Equals(dialog.ArticleMarkSetting) && !dialog.IsExcutedFetchSettings)
                {
                    if (!isCheck)
                        this.CancelUpdateEntities();
                }
                else if (isCheck && dialog.ArticleMarkSetting.Infos.Count == 0)
                {
                    // In check mode an edited setting with no infos cannot be used, so only an
                    // error is shown and no entity is touched.
                    Application.MessageBox.ShowError("It isn't possible because a mark for the number of wire isn't established [change to an electric drawing.]\nPlease establish a mark for the number of wire.", "Setting of the number of the articles symbol");
                }
                else
                {
                    // Stays null when the setting entity is newly created or the material
                    // candidates are unchanged. ReflectWiringMaterialByPartsSubSet receives it
                    // either way.
                    WiringMaterialInfos isDifferentMaterial = null;
                    if (setting == null)
                    {
                        setting = (ArticleMarkSetting)this.CreateEntity(typeof(ArticleMarkSetting));
                    }
                    else if (!this.ArticleMarkSetting.MaterialCandidate.Equals(dialog.ArticleMarkSetting.MaterialCandidate))
                    {
                        // Only infos whose IDs are in isMaterialUpdateInfoIDs are compared to find
                        // material differences.
                        isDifferentMaterial = this.ArticleMarkSetting.MaterialCandidate.GetDifferentInfos(dialog.ArticleMarkSetting.MaterialCandidate, isMaterialUpdateInfoIDs);
                    }
                    // A wire follows the new info only where it still matched the old one. For
                    // example, with old detail D1 and new detail D2, a wire holding D1 gets a
                    // clone of D2, while a wire with its own D3 keeps D3. Wires with info ID 0, or
                    // whose ID is missing from either setting, are skipped.
                    foreach (ElectricWire wire in this.FindEntities(typeof(ElectricWire)))
                    {
                        if (wire.ArticleMarkInfoID == 0)
                            continue;
                        // These loops run before setting.Set below, and they read
                        // this.ArticleMarkSetting as the pre-dialog values.
                        ArticleMarkInfo isOldInfo = this.ArticleMarkSetting.Infos[wire.ArticleMarkInfoID];
                        if (!(isOldInfo != null))
                            continue;
                        ArticleMarkInfo newInfo = dialog.ArticleMarkSetting.Infos[wire.ArticleMarkInfoID];
                        if (!(newInfo != null))
                            continue;
                        if (isOldInfo.Detail.Equals(wire.ArticleMarkDetail))
                            wire.ArticleMarkDetail = newInfo.Detail.Clone();
                        if (isOldInfo.ConstructionID == wire.ConstructDivisionID)
                            wire.ConstructDivisionID = newInfo.ConstructionID;
                    }
                    // Wire symbol machines get the same treatment through their symbol-specific
                    // info ID, detail and division fields.
                    foreach (Machine machine in this.FindEntities(typeof(Machine)))
                    {
                        if (!machine.IsElectricWireSymbol())
                            continue;
                        if (machine.ElectricWireSymbolArticleMarkInfoID == 0)
                            continue;
                        ArticleMarkInfo isOldInfo = this.ArticleMarkSetting.Infos[machine.ElectricWireSymbolArticleMarkInfoID];
                        if (!(isOldInfo != null))
                            continue;
                        ArticleMarkInfo newInfo = dialog.ArticleMarkSetting.Infos[machine.ElectricWireSymbolArticleMarkInfoID];
                        if (!(newInfo != null))
                            continue;
                        if (isOldInfo.Detail.Equals(machine.ElectricWireSymbolArticleMarkDetail))
                            machine.ElectricWireSymbolArticleMarkDetail = newInfo.Detail.Clone();
                        if (isOldInfo.ConstructionID == machine.ElectricWireSymbolConstructDivisionID)
                            machine.ElectricWireSymbolConstructDivisionID = newInfo.ConstructionID;
                    }
                    //物品記号表示をadodbに設定します。
                    setting.Set(dialog.ArticleMarkSetting);
                    // Only after a fetch in the dialog are elements re-pointed to matching infos
                    // and a summary message shown.
                    if (dialog.IsExcutedFetchSettings)
                    {
                        ChangeArticleMarkIdIfFindMatchSetting(dialog.AutoGeneratedInfoIds);
                    }
                    //図形パターン設定をadodbに設定します。
                    CustomPatterns customPatterns = (CustomPatterns)this.FindEntity(typeof(CustomPatterns));
                    // Patterns are found or created, then written only when they differ from the
                    // dialog's, which avoids a needless entity update.
                    if (customPatterns == null)
                    {
                        customPatterns = (CustomPatterns)this.CreateEntity(typeof(CustomPatterns));
                    }
                    if (!customPatterns.Get().Equals(dialog.CustomPatterns))
                    {
                        customPatterns.Set(dialog.CustomPatterns);
                    }
                    //施工区ごとの表示色をadodbに設定します。
                    ValleLia.Entities.Facility.ConstructDivisionSetting setting1 = (ValleLia.Entities.Facility.ConstructDivisionSetting)this.FindEntity(typeof(ValleLia.Entities.Facility.ConstructDivisionSetting));
                    if (setting1 == null)
                    {
                        setting1 = (ValleLia.Entities.Facility.ConstructDivisionSetting)this.CreateEntity(typeof(ValleLia.Entities.Facility.ConstructDivisionSetting));
                    }
                    // The construct division colors follow the same compare-then-write rule as the
                    // patterns.
                    if (!setting1.Equals(dialog.ConstructDivisionSetting))
                    {
                        setting1.Set(dialog.ConstructDivisionSetting);
                    }

                    // In check mode the method stops after writing the setting entities. Material
                    // reflection, subset deletion, redraw and flush are all skipped.
                    if (!isCheck)
                    {

                        // Applies the changed material infos (null when unchanged) to the entities
                        // gathered for each info. The subset entities themselves are deleted only
                        // after this call.
                        this.ReflectWiringMaterialByPartsSubSet(isDifferentMaterial, isMaterialUpdateEntities);

                        // These are the entities GetUsingSubsetEnts returned through ref at the
                        // start.
                        foreach (var entity in usingSubsetEntities.Values)
                            entity.Delete();

                        //作図要素を更新します。
                        foreach (DbEntity entity in entities.Values)
                        {
                            // Every collected element is redrawn, because mark details and
                            // division IDs may have changed above.
                            entity.UpdateDrawEntity();
                        }

                        // Commits every pending entity update from this branch.
                        this.FlushUpdateEntities();
                    }
                }
            }
            else
            {
                //Cancelボタンが押下された時の処理です。
                if (isCheck && dialog.ArticleMarkSetting.Infos.Count == 0)
                {
                    // Check mode reports an empty info list even when the dialog was cancelled.
                    Application.MessageBox.ShowError("It isn't possible because a mark for the number of wire isn't established [change to an electric drawing.]\nPlease establish a mark for the number of wire.", "Setting of the number of the articles symbol");
                }
                else if (dialog.IsChangeMaterialCandiate)
                {
                    //材料候補のみをadodbに設定します。
                    WiringMaterialInfos isDifferentMaterial = null;
                    // A cancelled dialog still keeps material candidate edits when it reports
                    // them. Only the candidate is written; infos, patterns and colors are dropped.
                    ArticleMarkSetting setting = (ArticleMarkSetting)this.FindEntity(typeof(ArticleMarkSetting));
                    if (!this.ArticleMarkSetting.MaterialCandidate.Equals(dialog.ArticleMarkSetting.MaterialCandidate))
                    {
                        isDifferentMaterial = this.ArticleMarkSetting.MaterialCandidate.GetDifferentInfos(dialog.ArticleMarkSetting.MaterialCandidate, isMaterialUpdateInfoIDs);
                        // The setting entity is created only when there is a candidate difference
                        // to store.
                        if (setting == null)
                        {
                            setting = (ArticleMarkSetting)this.CreateEntity(typeof(ArticleMarkSetting));
                        }
                        setting.Set(dialog.ArticleMarkSetting.MaterialCandidate);
                    }

                    // Same tail as the OK branch: reflect materials, delete subset entities,
                    // redraw and flush, except in check mode.
                    if (!isCheck)
                    {
                        this.ReflectWiringMaterialByPartsSubSet(isDifferentMaterial, isMaterialUpdateEntities);

                        foreach (var entity in usingSubsetEntities.Values)
                            entity.Delete();

                        //作図要素を更新します。
                        foreach (DbEntity entity in entities.Values)
                        {
                            entity.UpdateDrawEntity();
                        }

                        this.FlushUpdateEntities();
                    }
                }
            }
            string key2 = "Cmd.Electric.ArticleMarkSettingDialog.Size";
            // The window size is saved on every path that showed the dialog, including Cancel.
            Application.Parameters.SetWindowSize(key2, dialog);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 物品記号表示設定を行います。
        /// </summary>
        /// <param name="parent">親ウィンドウです。</param>
        /// <param name="groupID">
        /// 選択された物品記号グループIDです。
        /// </param>
        /// <param name="infoID">
        /// 選択された物品記号IDです。
        /// </param>
        protected DialogResult ArticleMarkSettingConfigure(Control parent, ref UInt32 groupID, ref UInt32 infoID)
        {
            // Uses isCheck false, so an accepted dialog runs the full apply path: material
            // reflection, deletion, redraw and flush.
            return this.ArticleMarkSettingConfigure(parent, ref groupID, ref infoID, false);
        }
        /// <summary>
        /// 施工区表示設定を行います。
        /// </summary>
        /// <param name="parent">親ウィンドウです。</param>
        /// <param name="constructDivisionID">
        /// 表示するタブ番号です。（施工区ID）
        /// </param>
        protected DialogResult ConstructDivisionSettingConfigure(Control parent, ref UInt32 constructDivisionID)
        {
            // フォームの部品の表示データを決定します。
            UInt32Collection divisionIDs = new UInt32Collection();
            // Collects the construct division IDs in use. The same combined collection is redrawn
            // after a change.
            DbEntities entities = this.FindEntities(typeof(ElectricWire));
            entities.Add(this.FindEntities(typeof(ElWireOfFreeType)));
            entities.Add(this.FindEntities(typeof(ElWireOfRegularType)));
            entities.Add(this.FindEntities(typeof(Machine)));
            // Classifies entities the same way as the article mark collection, but reads the
            // division ID. For example, two wires in division 2 and a symbol in division 4 give
            // {2, 4}.
            foreach (DbEntity entity in entities.Values)
            {
                ElectricWire wire = entity as ElectricWire;
                if (wire != null)
                {
                    if (!divisionIDs.Contains(wire.ConstructDivisionID))
                    {
                        divisionIDs.Add(wire.ConstructDivisionID);
                    }
                }
                else
                {
                    ElWire elWire = entity as ElWire;
                    if (elWire != null)
                    {
                        if (!divisionIDs.Contains(elWire.ConstructDivisionID))
                        {
                            divisionIDs.Add(elWire.ConstructDivisionID);
                        }
                    }
                    else
                    {
                        Machine machine = entity as Machine;
                        if (machine != null && machine.IsElectricWireSymbol())
                        {
                            if (!divisionIDs.Contains(machine.ElectricWireSymbolConstructDivisionID))
                            {
                                divisionIDs.Add(machine.ElectricWireSymbolConstructDivisionID);
                            }
                        }
                    }
                }
            }
            // ダイアログを初期化します。
            ConstructDivisionSettingDialog dialog = new ConstructDivisionSettingDialog(divisionIDs);
            //図形パターンを設定します。
            dialog.CustomPatterns = base.Patterns.CustomPatterns;
            //施工区ごとの表示色を設定します。
            dialog.ConstructDivisionSetting = this.ConstructDivisionSetting;
            //物品記号情報を設定します。
            dialog.ArticleMarkSetting = this.ArticleMarkSetting;
            // Window size key, shared with the SetWindowSize call below.
            string key1 = "Cmd.Electric.ConstructDivisionSettingDialog.Size";
            Application.Parameters.GetWindowSize(key1, dialog);
            DialogResult result = Application.ModalDialog.Show(dialog, Application.MainForm);
            // Only OK writes anything; any other result just saves the window size.
            if (result == DialogResult.OK)
            {
                //OKボタンが押下された時の処理です。
                //施工区ごとの表示色を取り出します。
                ValleLia.Entities.Facility.ConstructDivisionSetting setting = (ValleLia.Entities.Facility.ConstructDivisionSetting)this.FindEntity(typeof(ValleLia.Entities.Facility.ConstructDivisionSetting));
                // An existing, unchanged division setting discards pending updates. Pattern
                // changes are written only in the else branch.
                if (setting != null && this.ConstructDivisionSetting.Equals(dialog.ConstructDivisionSetting))
                {
                    this.CancelUpdateEntities();
                }
                else
                {
                    //図形パターン設定をADODBに設定します。
                    CustomPatterns customPatterns = (CustomPatterns)this.FindEntity(typeof(CustomPatterns));
                    if (customPatterns == null)
                    {
                        customPatterns = (CustomPatterns)this.CreateEntity(typeof(CustomPatterns));
                    }
                    if (!customPatterns.Get().Equals(dialog.CustomPatterns))
                    {
                        customPatterns.Set(dialog.CustomPatterns);
                    }
                    //施工区ごとの表示色をADODBに設定します。
                    if (setting == null)
                    {
                        setting = (ValleLia.Entities.Facility.ConstructDivisionSetting)this.CreateEntity(typeof(ValleLia.Entities.Facility.ConstructDivisionSetting));
                    }
                    // The division setting is written without comparing first, since the branch is
                    // reached only when it changed or did not exist.
                    setting.Set(dialog.ConstructDivisionSetting);
                    //作図要素を更新します。
                    foreach (DbEntity entity in entities.Values)
                    {
                        // Redraws every element collected at the start so new division colors
                        // appear.
                        entity.UpdateDrawEntity();
                    }
                    // ADO を更新します。
                    this.FlushUpdateEntities();
                }
            }
            string key2 = "Cmd.Electric.ConstructDivisionSettingDialog.Size";
            Application.Parameters.SetWindowSize(key2, dialog);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 配線マーク表示設定を行います。
        /// </summary>
        /// <param name="parent">親ウィンドウです。</param>
        /// <param name="tabIndex">表示するタブ番号です。</param>
        protected DialogResult WiringMarkSettingConfigure(Control parent, int tabIndex)
        {
            // ダイアログを初期化します。
            WiringMarkSettingDialog dialog = new WiringMarkSettingDialog();
            // The dialog edits the setting and opens on the requested tab. No window size is
            // loaded or saved here.
            dialog.WiringMarkSetting = this.WiringMarkSetting;
            dialog.DisplayTabIndex = tabIndex;
            DialogResult result = Application.ModalDialog.Show(dialog, parent);
            // On OK only the setting entity is written and flushed; no draw entities are refreshed
            // in this method.
            if (result == DialogResult.OK)
            {
                //OKボタンが押下された時の処理です。
                //配線マーク表示設定をADODBに設定します。
                WiringMarkSetting setting = (WiringMarkSetting)this.FindEntity(typeof(WiringMarkSetting));
                if (setting == null)
                {
                    setting = (WiringMarkSetting)this.CreateEntity(typeof(WiringMarkSetting));
                }
                // Find-or-create, then Set, so the first use creates the entity.
                setting.Set(dialog.WiringMarkSetting);
                this.FlushUpdateEntities();
            }
            return result;
        }
        /// <summary>
        /// 配線隠れ線表示設定を行います。
        /// </summary>
        /// <param name="parent">親ウィンドウです。</param>
        protected DialogResult WiringHiddenLineSettingConfigure(Control parent)
        {
            // Both flags are captured before the dialog opens, so the comparison after OK sees the
            // pre-dialog values.
            bool isOldAuto = this.WiringHiddenLineSetting.AutoHiddenLine;
            bool isOldUseLuminaire = this.WiringHiddenLineSetting.UseLuminaire;
            // ダイアログを初期化します。
            HiddenLineSettingDialog dialog = new HiddenLineSettingDialog();
            dialog.ConstructDivisionSetting = this.ConstructDivisionSetting;
            dialog.WiringHiddenLineSetting = this.WiringHiddenLineSetting;
            string key1 = "Cmd.Electric.HiddenLineSettingDialog.Size";
            Application.Parameters.GetWindowSize(key1, dialog);
            DialogResult result = Application.ModalDialog.Show(dialog, parent);
            if (result == DialogResult.OK)
            {
                //OKボタンが押下された時の処理です。
                //配線隠れ線設定をADODBに設定します。
                WiringHiddenLineSetting setting = (WiringHiddenLineSetting)this.FindEntity(typeof(WiringHiddenLineSetting));
                if (setting == null)
                {
                    setting = (WiringHiddenLineSetting)this.CreateEntity(typeof(WiringHiddenLineSetting));
                }
                setting.Set(dialog.WiringHiddenLineSetting);
                // Toggling auto hidden lines clears both the auto and the symbol hidden lines on
                // every wire. Both are rebuilt only when the setting was turned on. For example,
                // turning it off only clears them.
                if (isOldAuto != dialog.WiringHiddenLineSetting.AutoHiddenLine)
                {
                    foreach (DbEntity entity in this.Database.FindEntities(typeof(ElectricWire)))
                    {
                        ElectricWire wire = entity as ElectricWire;
                        if (wire != null)
                        {
                            wire.ClearAutoWiringHiddenLine();
                            wire.ClearSymbolHiddenLine();
                        }
                    }
                    if (dialog.WiringHiddenLineSetting.AutoHiddenLine)
                    {
                        this.SetupAutoWiringHiddenLine(true, true);
                    }
                }
                else if (isOldUseLuminaire != dialog.WiringHiddenLineSetting.UseLuminaire && dialog.WiringHiddenLineSetting.AutoHiddenLine == true)
                {
                    // When only UseLuminaire changed while auto is on, just the symbol hidden
                    // lines are cleared, and they are rebuilt if UseLuminaire is now on.
                    foreach (DbEntity entity in this.Database.FindEntities(typeof(ElectricWire)))
                    {
                        ElectricWire wire = entity as ElectricWire;
                        if (wire != null)
                        {
                            wire.ClearSymbolHiddenLine();
                        }
                    }
                    if (dialog.WiringHiddenLineSetting.UseLuminaire)
                    {
                        this.SetupSymbolHiddenLine(true, true);
                    }
                }
                // Marks draw entities for update on every OK, even when neither flag changed.
                this.SetUpdateDrawEntity();
            }
            string key2 = "Cmd.Electric.HiddenLineSettingDialog.Size";
            Application.Parameters.SetWindowSize(key2, dialog);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 電線終端要素を生成します。
        /// </summary>
        protected Machine CreateEndOfUseEntity()
        {
            // Looks up the end-of-use part in the cached parts sheets. The result is null when the
            // part is absent or the created entity is not a Machine.
            PartsItem partsItem = base.CachePartsSheets.GetPartsItem(PartsID.GetEndOfUsePartsID());
            if (partsItem == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            PartsFolder folder = partsItem.ParentFolder;
            // The entity class comes from the part folder's DLL and class names. It is then given
            // the folder's entity type name and bound to the part ID and sheet revision.
            Machine entity = base.CreateEntity(folder.DllName, folder.ClassName) as Machine;
            if (entity != null)
            {
                entity.EntityTypeName = partsItem.ParentFolder.EntityTypeName;
                entity.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
                // Unlike CreateElectricWireSymbolEntity, this also sets NonAggregate to false.
                entity.Single = true;
                entity.NonAggregate = false;
            }
            GC.KeepAlive(this);
            return entity;
        }
        /// <summary>
        /// 電線記号要素を生成します。
        /// </summary>
        protected Machine CreateElectricWireSymbolEntity()
        {
            // Same construction as CreateEndOfUseEntity, but NonAggregate is left as CreateEntity
            // set it.
            PartsItem partsItem = base.CachePartsSheets.GetPartsItem(PartsID.GetElectricWireSymbolPartsID());
            if (partsItem == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            PartsFolder folder = partsItem.ParentFolder;
            Machine entity = base.CreateEntity(folder.DllName, folder.ClassName) as Machine;
            if (entity != null)
            {
                entity.EntityTypeName = partsItem.ParentFolder.EntityTypeName;
                entity.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
                entity.Single = true;
            }
            GC.KeepAlive(this);
            return entity;
        }
        /// <summary>
        /// 始線・終線要素のＵ型の頂点を算出します。
        /// </summary>
        /// <param name="startPoint">電線の始点です。</param>
        /// <param name="endPoint">電線の終点です。</param>
        /// <param name="basePoint">基点の座標です。</param>
        /// <param name="baseVector">基準線のベクトルです。</param>
        /// <param name="baseNormal">
        /// 基準線の法線ベクトルです。
        /// </param>
        /// <param name="distance">
        /// 基準線からＵ型頂点までの距離です。
        /// </param>
        /// <param name="angle">
        /// 基準線に対するＵ型頂点の角度です。
        /// </param>
        protected PointArray GetHillShapePoints(Point startPoint, Point endPoint, ValueType basePoint, Point baseVector, Point baseNormal, double distance, double angle, ElectricCommand.Direction dir)
        {
            // 戻り値：要素の新たな頂点
            PointArray newPoints = new PointArray();
            // The result starts as [start, end]. Bend points are always inserted at index 1, so a
            // later insert lands before an earlier one.
            newPoints.Add(startPoint);
            newPoints.Add(endPoint);
            // baseRight is the unit perpendicular to the base vector within the plane of
            // baseNormal.
            Point left = Point.Cross(baseNormal, baseVector);
            Point baseRight = left.UnitVector();
            // 基点ベクトルを方向に沿わせます。
            switch (dir)
            {
                // The direction rotates the frame. Left takes the old perpendicular as the base
                // vector, Right takes its negative, Bottom reverses the base vector, and Top keeps
                // it. baseRight is recomputed from the new base vector each time.
                case ElectricCommand.Direction.Left:
                    baseVector = baseRight;
                    left = Point.Cross(baseNormal, baseRight);
                    baseRight = left.UnitVector();
                    break;
                case ElectricCommand.Direction.Right:
                    baseVector = -baseRight;
                    left = Point.Cross(baseNormal, baseVector);
                    baseRight = left.UnitVector();
                    break;
                case ElectricCommand.Direction.Bottom:
                    baseVector = baseVector * -1;
                    left = Point.Cross(baseNormal, baseVector);
                    baseRight = left.UnitVector();
                    break;
                default:
                    break;
            }
            // 基準線のベクトル（方向に沿わせる）
            left = newPoints[0];
            Point vectors = newPoints[1] - left;
            // The start-to-end offset is split into a part along the base vector and a part along
            // baseRight. The shape is built from these two parts.
            double baseVectorLength = vectors.ComponentsOfVector(baseVector);
            // 基準線に垂直なベクトル（方向に沿わせる）
            left = newPoints[0];
            Point right = newPoints[1] - left;
            double calPointVectorLength = right.ComponentsOfVector(baseRight);
            // Ｕ型の配線マークの新たな頂点（方向に沿わせる）
            double extrapolate;
            // Without a base point, the U side lies beyond the end by distance (for example, 30 +
            // 10 = 40) when the end is on the positive side, and at distance otherwise. With a
            // base point, both branches reduce to (base − start)·baseRight + distance. For
            // example, a base point 25 ahead of the start and a distance of 10 give 35.
            if (calPointVectorLength > 0)
            {
                extrapolate = calPointVectorLength + distance;
                if (basePoint != null)
                {
                    extrapolate = extrapolate - (newPoints[1] - (Point)basePoint).ComponentsOfVector(baseRight);
                }
            }
            else
            {
                extrapolate = distance;
                if (basePoint != null)
                {
                    extrapolate = distance - (newPoints[0] - (Point)basePoint).ComponentsOfVector(baseRight);
                }
            }
            // 基点と線の垂直方向に対して配置する要素は、作図できないので。
            if (Calc.IsNearZero(baseVectorLength))
            {
                GC.KeepAlive(this);
                return newPoints;
            }
            // start is the first point shifted sideways by extrapolate. end adds the base vector
            // scaled by the along-base part, so with a unit base vector the U side spans the
            // wire's length along the base line.
            right = baseRight * extrapolate;
            Point start = newPoints[0] + right;
            right = baseVector * baseVectorLength;
            Point end = start + right;
            // 始点側の最後の折れ線と基準線の角度が９０度でない場合
            if (angle != 90)
            {
                Matrix openCangleMatrix;
                Matrix closeCangleMatix;
                double baseAngle = angle - 90;
                openCangleMatrix = Matrix.RotationV(baseNormal, baseAngle);
                closeCangleMatix = Matrix.RotationV(baseNormal, -baseAngle); // 回転角度を下げる
                // 新たな点（終点側の点）を加えます。
                if (baseVectorLength >= 0)
                {
                    // 始点側の頂点を開き角度にします。
                    Point startRadius = (start - newPoints[0]) * openCangleMatrix + newPoints[0];
                    // Each rotated leg point is moved by GetCrossPointXY, which writes through its
                    // ref argument, to where that leg meets the line from start to end.
                    Point endRadius = (end - newPoints[1]) * closeCangleMatix + newPoints[1];
                    Line.GetCrossPointXY(start, end, startRadius, newPoints[0], ref startRadius);
                    Line.GetCrossPointXY(start, end, endRadius, newPoints[1], ref endRadius);
                    Point vector = endRadius - startRadius;
                    // The tilted corners are kept only if they still run along the base direction
                    // and do not coincide. Otherwise two points are used, half a base vector
                    // either side of the midpoint of start and end.
                    if (vector.ComponentsOfVector(baseVector) >= 0 && !endRadius.IsNear(startRadius))
                    {
                        // 配線マーク・曲げ開き半径を他の折れ線とつなげる。
                        newPoints.Insert(1, endRadius);
                        newPoints.Insert(1, startRadius);
                    }
                    else
                    {
                        // 折れ線同士が近い場合は、点を間引く。
                        Point center = (start + end) * 0.5;
                        // The two inserts at index 1 leave center − h before center + h, which
                        // keeps the path in base-vector order.
                        Point h = baseVector * 0.5;
                        Point inset = center + h;
                        newPoints.Insert(1, inset);
                        h = baseVector * 0.5;
                        inset = center - h;
                        newPoints.Insert(1, inset);
                    }
                }
                else
                {
                    // 始点側の頂点を開き角度にします。
                    Point startRadius = (start - newPoints[0]) * closeCangleMatix + newPoints[0];
                    // 終点側の頂点を開き角度にします。
                    Point endRadius = (end - newPoints[1]) * openCangleMatrix + newPoints[1];
                    // Mirror of the branch above for a negative along-base part: the two matrices
                    // swap, and the acceptance test requires a non-positive component.
                    Line.GetCrossPointXY(start, end, startRadius, newPoints[0], ref startRadius);
                    Line.GetCrossPointXY(start, end, endRadius, newPoints[1], ref endRadius);
                    Point vector = endRadius - startRadius;
                    if (vector.ComponentsOfVector(baseVector) <= 0 && !endRadius.IsNear(startRadius))
                    {
                        //配線マーク・曲げ開き半径を他の折れ線とつなげる。
                        newPoints.Insert(1, endRadius);
                        newPoints.Insert(1, startRadius);
                    }
                    else
                    {
                        //折れ線同士が近い場合は、点を間引く。
                        Point center = (start + end) * 0.5;
                        Point h = baseVector * 0.5;
                        Point inset = center + h;
                        newPoints.Insert(1, inset);
                        h = baseVector * 0.5;
                        inset = center - h;
                        newPoints.Insert(1, inset);
                    }
                }
            }
            else
            {
                // A square U inserts the two corners directly, which gives [first, start, end,
                // last].
                newPoints.Insert(1, end);
                newPoints.Insert(1, start);
            }
            // 同一線上にあるポイントを削除する。
            newPoints.RemoveOnLinePoint();
            GC.KeepAlive(this);
            //戻り値：
            return newPoints;
        }
        /// <summary>
        /// 半Ｗ配線の配線マークの新たな頂点を算出します。
        /// </summary>
        protected PointArray GetHalfShapePoints(Point startPoint, Point endPoint, Point baseVector, Point baseNormal, double angle, Direction dir)
        {
            //戻り値：要素の新たな頂点
            PointArray newPoints = new PointArray();
            // Same starting array and insertion-at-index-1 scheme as GetHillShapePoints.
            newPoints.Add(startPoint);
            newPoints.Add(endPoint);
            // 基準線の法線ベクトル
            Point left = Point.Cross(baseNormal, baseVector);
            Point baseRight = left.UnitVector();

            // 基点ベクトルを方向に沿わせます。
            switch (dir)
            {
                // Left and Right are swapped relative to GetHillShapePoints: here Left uses
                // −baseRight and Right uses baseRight.
                case ElectricCommand.Direction.Left:
                    baseVector = -baseRight;
                    left = Point.Cross(baseNormal, baseVector);
                    baseRight = left.UnitVector();
                    break;
                case ElectricCommand.Direction.Right:
                    baseVector = baseRight;
                    left = Point.Cross(baseNormal, baseRight);
                    baseRight = left.UnitVector();
                    break;
                case ElectricCommand.Direction.Bottom:
                    baseVector = baseVector * -1;
                    left = Point.Cross(baseNormal, baseVector);
                    baseRight = left.UnitVector();
                    break;
                default:
                    break;
            }

            // 基準線のベクトル（方向に沿わせる）
            left = newPoints[0];
            Point right = newPoints[1] - left;
            double baseVectorLength = right.ComponentsOfVector(baseVector);

            // 基準線に垂直なベクトル（方向に沿わせる）
            left = newPoints[0];
            right = newPoints[1] - left;
            double calPointVectorLength = right.ComponentsOfVector(baseRight);

            // 基点と線の垂直方向に対して配置する要素は、作図できないので。
            if (Calc.IsNearZero(calPointVectorLength))
            {
                GC.KeepAlive(this);
                return newPoints;
            }

            // Top and Right add the corner on the start side; Left and Bottom add it on the end
            // side.
            if (dir != ElectricCommand.Direction.Bottom && dir != ElectricCommand.Direction.Left)
            {
                // 始点側から垂直に伸ばした新しい点。
                right = baseRight * calPointVectorLength;
                // point is the start moved sideways by the whole perpendicular part, so it lies
                // level with the end. For example, an offset of 40 along and 30 across gives an L
                // from start to point to end.
                Point point = newPoints[0] + right;

                //始点側の最後の折れ線と基準線の角度が９０度でない場合
                if (angle != 90)
                {
                    Matrix matrix;
                    double baseAngle = angle - 90;
                    matrix = Matrix.RotationV(baseNormal, baseAngle);

                    //始点側は常に開く。
                    if (baseVectorLength < 0 && calPointVectorLength >= 0 ||
                        baseVectorLength >= 0 && calPointVectorLength < 0)
                    {
                        matrix = Matrix.RotationV(baseNormal, -baseAngle); //回転角度を下げる
                    }

                    Point start = newPoints[0];
                    Point startRadius = (point - start) * matrix + start;
                    // The tilted leg is cut where it meets the line from point to the end.
                    Line.GetCrossPointXY(point, newPoints[1], startRadius, start, ref startRadius);

                    // 折れ線同士が近い場合は、点を間引く。
                    double length = (newPoints[1] - startRadius).ComponentsOfVector(baseVector);
                    if (!(length >= 0 && baseVectorLength < 0) && !(length < 0 && baseVectorLength >= 0))
                    {
                        newPoints.Insert(1, startRadius);
                    }
                }
                else
                {
                    // A square angle inserts the L corner as is.
                    newPoints.Insert(1, point);
                }
            }
            else
            {
                // 終点側から垂直に伸ばした新しい点。
                double extrapolate = -calPointVectorLength;
                right = baseRight * extrapolate;
                Point point = newPoints[1] + right;

                // 始点側の最後の折れ線と基準線の角度が９０度でない場合
                if (angle != 90)
                {
                    Matrix matrix;
                    double baseAngle = angle - 90;
                    matrix = Matrix.RotationV(baseNormal, baseAngle);

                    //終点側は始点側と反対に開く。
                    double reverseLength = -baseVectorLength;
                    if (reverseLength < 0 && extrapolate >= 0 ||
                        reverseLength >= 0 && extrapolate < 0)
                    {
                        matrix = Matrix.RotationV(baseNormal, -baseAngle); //回転角度を下げる
                    }
                    Point end = newPoints[1];
                    Point endRadius = (point - end) * matrix + end;
                    Line.GetCrossPointXY(point, newPoints[0], endRadius, end, ref endRadius);

                    // 折れ線同士が近い場合、点を間引く。
                    double length = (newPoints[0] - endRadius).ComponentsOfVector(baseVector);
                    // Same overshoot test as the start side, measured toward the first point with
                    // the negated length.
                    if (!(length >= 0 && reverseLength < 0) && !(length < 0 && reverseLength >= 0))
                    {
                        newPoints.Insert(1, endRadius);
                    }
                }
                else
                {
                    newPoints.Insert(1, point);
                }
            }
            GC.KeepAlive(this);
            //戻り値：
            return newPoints;
        }
        /// <summary>
        /// 階段配線の配線マーク・折れ線部を表示します。
        /// </summary>
        /// <param name="startPoint">電線の始点です。</param>
        /// <param name="endPoint">電線の終点です。</param>
        /// <param name="baseVector">基点のベクトルです。</param>
        /// <param name="baseNormal">基点の法線ベクトルです。</param>
        /// <param name="angle">階段の傾きの角度です。</param>
        /// <param name="isX">X方向に拡張する設定の場合は
        /// true。Y方向の場合は false。</param>
        protected PointArray GetCrankShapePoints(Point startPoint, Point endPoint, Point baseVector, Point baseNormal, double angle, [MarshalAs(UnmanagedType.U1)] bool isX)
        {
            // 戻り値：要素の新たな頂点
            PointArray newPoints = new PointArray();
            newPoints.Add(startPoint);
            newPoints.Add(endPoint);
            // 基準線の法線ベクトル
            Point left = Point.Cross(baseNormal, baseVector);
            Point baseRight = left.UnitVector();


            // 基点ベクトルを方向に沿わせます。
            if (!isX)
            {
                // When not extending along X, the perpendicular becomes the base vector, and
                // baseRight is recomputed from it.
                baseVector = baseRight;
                left = Point.Cross(baseNormal, baseRight);
                baseRight = left.UnitVector();
            }
            // 基準線のベクトル（方向に沿わせる）
            left = newPoints[0];
            Point right = newPoints[1] - left;
            double baseVectorLength = right.ComponentsOfVector(baseVector);


            // 基準線に垂直なベクトル（方向に沿わせる）
            left = newPoints[0];
            right = newPoints[1] - left;
            double calPointVectorLength = right.ComponentsOfVector(baseRight);


            // 基点と線の垂直方向に対して配置する要素は、作図できないので。
            if (Calc.IsNearZero(calPointVectorLength))
            {
                GC.KeepAlive(this);
                return newPoints;
            }
            //  マーク＋折れ線でＵ型の配線マークの新たな頂点（方向に沿わせる）
            double extrapolate = calPointVectorLength * 0.5;
            left = baseRight * extrapolate;
            Point start = newPoints[0] + left;

            right = baseRight * extrapolate;
            Point end = newPoints[1] - right;
            // 始点側の最後の折れ線と基準線の角度が９０度でない場合
            if (angle != 90)
            {
                Matrix matrix;
                double baseAngle = angle - 90;
                // One matrix is applied to both legs. Since the legs point in opposite directions,
                // the same rotation opens them opposite ways.
                matrix = Matrix.RotationV(baseNormal, baseAngle);

                //始点側は常に開く。
                //終点側は始点側と反対に開く。
                if (baseVectorLength < 0 && calPointVectorLength >= 0 ||
                    baseVectorLength >= 0 && calPointVectorLength < 0)
                {
                    matrix = Matrix.RotationV(baseNormal, -baseAngle); // 回転角度を下げる
                }


                // 新たな点 
                Point startRadius = (start - newPoints[0]) * matrix + newPoints[0];


                // The end leg is rotated about the last point with the same matrix as the start
                // leg.
                Point endRadius = (end - newPoints[1]) * matrix + newPoints[1];


                Line.GetCrossPointXY(start, end, startRadius, newPoints[0], ref startRadius);

                Line.GetCrossPointXY(start, end, endRadius, newPoints[1], ref endRadius);



                // 折れ線同士が近い場合は、点を間引く。
                double length = (endRadius - startRadius).ComponentsOfVector(baseVector);
                // Corners that reverse order along the base vector are dropped entirely. Unlike
                // GetHillShapePoints, there is no midpoint fallback, so the wire stays straight.
                if (!(length >= 0 && baseVectorLength < 0) && !(length < 0 && baseVectorLength >= 0))
                {
                    newPoints.Insert(1, endRadius);
                    newPoints.Insert(1, startRadius);
                }

            }
            else
            {
                // A square crank inserts both step points, which gives [first, start, end, last].
                newPoints.Insert(1, end);
                newPoints.Insert(1, start);
            }
            GC.KeepAlive(this);
            //戻り値
            return newPoints;
        }
        /// <summary>
        /// 施工区によって、配線の高さを変更します。
        /// </summary>
        /// <param name="baseFloorName">基準床名です。</param>
        /// <param name="constructDivisionID">
        /// 施工区IDです。
        /// </param>
        /// <param name="points">電線の頂点群です。</param>
        protected void SetFloorHeightToPoints(string baseFloorName, UInt32 constructDivisionID, PointArray points)
        {
            double height = 0;
            // A return of −1 means the base floor was not found. The points are then left as they
            // were.
            if (this.FloorHeightSetting.GetFloorLevel(baseFloorName, ref height) == -1)
            {
                // 基準床名が建物情報から取得出来なかった場合
                // 何もしないで正常終了させます。
                GC.KeepAlive(this);
                return;
            }
            // Every point gets the same Z: floor level plus division height. For example, a level
            // of 3000 and a height of 2500 give 5500.
            height = this.GetConstructDivisionHeight(baseFloorName, constructDivisionID) + height;
            for (int i = 0; i < points.Count; i++)
            {
                // Point is a value type (default(Point) is used), so the changed copy must be
                // written back into the array.
                Point point = points[i];
                point.Z = height;
                points[i] = point;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 施工区の高さを取得します。
        /// </summary>
        /// <param name="floorName">基準床名です。。</param>
        /// <param name="constructDivisionID">施工区IDです。。</param>
        protected double GetConstructDivisionHeight(string floorName, UInt32 constructDivisionID)
        {
            double height = 0;
            // Division ID 0 means no division, and the height stays 0.
            if (constructDivisionID > 0)
            {
                // A BasicFloor division takes a floor height and subtracts its own FloorHeight.
                // Other types use the division's fixed Height value.
                if (this.ConstructDivisionSetting.Infos[constructDivisionID].Type == ConstructDivisionInfo.HeightType.BasicFloor)
                {
                    int index = this.FloorHeightSetting.GetOrderIndex(floorName);
                    // For the last floor in order there is no next entry, so the floor before it
                    // in the order is used.
                    if (index + 1 < this.FloorHeightSetting.FloorCount)
                    {
                        this.FloorHeightSetting.GetFloorHeight(this.FloorHeightSetting.get_FloorName(index), ref height);
                    }
                    else
                    {
                        this.FloorHeightSetting.GetFloorHeight(this.FloorHeightSetting.get_FloorName(index - 1), ref height);
                    }
                    // For example, a floor height of 4000 and a division FloorHeight of 500 give
                    // 3500.
                    height = height - this.ConstructDivisionSetting.Infos[constructDivisionID].FloorHeight;
                }
                else
                {
                    height = this.ConstructDivisionSetting.Infos[constructDivisionID].Height;
                }
            }
            GC.KeepAlive(this);
            return height;
        }
        /// <summary>
        /// 電気記号コマンド名を設定します。
        /// </summary>
        /// <param name="value">設定する値。</param>
        protected void SetElectrricCommandName(string value)
        {
            // This name prefixes the application parameter keys that CreateReferenceParameter
            // removes. It is used there as the stored value.
            electricCommandName = value;
        }
        /// <summary>
        /// 参照用パラメータの配列を作成します。
        /// </summary>
        /// <param name="entity">１本の付式線（複数行対応）</param>
        /// <param name="checkOnKeys">
        /// チェックボックスをオン状態で Dialog が開かれるパラメータキー
        /// </param>
        protected List<ReferenceParameter> CreateReferenceParameter(
            DbEntity entity,
            List<string> checkOnKeys)
        {
            // A null entity gives null, not an empty list.
            if (entity == null)
                return null;
            ReferenceParameter parameter;
            List<ReferenceParameter> parameters = new List<ReferenceParameter>();
            //配線の共通パラメータ
            parameter = base.CreateReferenceParameter(entity, "Common", "LayerID");
            if (parameter != null)
            {
                parameter.Check = checkOnKeys.Contains("LayerID");
                parameters.Add(parameter);
            }
            //基準床
            parameter = base.CreateReferenceParameter(entity, "FloorAndHeight", "BaseFloorName");
            if (parameter != null)
            {
                parameter.Check = checkOnKeys.Contains("BaseFloorName");
                parameters.Add(parameter);
            }
            //マーク情報
            parameter = base.CreateReferenceParameter(entity, "ElWire", "ArticleMarkInfoID");
            if (parameter != null)
            {
                parameter.Check = checkOnKeys.Contains("ArticleMarkInfoID");
                parameters.Add(parameter);
                // Mark-related rows are added only when the mark info ID is greater than 0.
                if (StringConvert.ToInt16(parameter.ParamValue) > 0)
                {
                    parameter = base.CreateReferenceParameter(entity, "ElWire", "ArticleMarkEmptyPlumbing");
                    if (parameter != null)
                    {
                        parameter.Check = checkOnKeys.Contains("ArticleMarkEmptyPlumbing");
                        parameters.Add(parameter);
                        // Power and earth line rows exist only when the wire is not empty
                        // plumbing. They are checked only when both their own key and the
                        // empty-plumbing row are checked. For example, PowerLines listed without
                        // EmptyPlumbing gives false.
                        if (!StringConvert.ToBoolean(parameter.ParamValue))
                        {
                            bool check = parameter.Check;
                            parameter = base.CreateReferenceParameter(entity, "ElWire", "ArticleMarkPowerLines");
                            if (parameter != null)
                            {
                                // ParentKey nests these rows under the empty-plumbing row.
                                parameter.ParentKey = "ElWire.ArticleMarkEmptyPlumbing";
                                parameter.Check = (checkOnKeys.Contains("ArticleMarkPowerLines") && check) ? true : false;
                                parameters.Add(parameter);
                            }
                            parameter = base.CreateReferenceParameter(entity, "ElWire", "ArticleMarkEarthLines");
                            if (parameter != null)
                            {
                                parameter.ParentKey = "ElWire.ArticleMarkEmptyPlumbing";
                                parameter.Check = (checkOnKeys.Contains("ArticleMarkEarthLines") && check) ? true : false;
                                parameters.Add(parameter);
                            }
                        }
                        else
                        {
                            // For empty plumbing, stored application parameters whose keys start
                            // with the command name followed by these keys are removed.
                            Application.Parameters.RemoveStartsWith(electricCommandName + "ElWire.ArticleMarkPowerLines");
                            Application.Parameters.RemoveStartsWith(electricCommandName + "ElWire.ArticleMarkEarthLines");
                        }
                    }

                    // The subscript row is always attempted under a positive mark ID, whether or
                    // not empty plumbing is set.
                    parameter = base.CreateReferenceParameter(entity, "ElWire", "ArticleMarkSubscript");
                    if (parameter != null)
                    {
                        parameter.Check = checkOnKeys.Contains("ArticleMarkSubscript");
                        parameters.Add(parameter);
                    }
                    else if (!(entity is ElectricWireHeightSymbol))
                    {
                        //ElWireにはPARAMETERS列がないので、プロパティ情報に載っている、かつ、DWGファイルに値が登録されていない場合。
                        parameter = new ReferenceParameter("ElWire", "ArticleMarkSubscript");
                        PropertyInfo property = Application.PropertyInfos[parameter.Key];
                        if (property != null)
                        {
                            parameter.Name = property.Name;
                        }
                        // GetParameter fills ParamValue through ref. The display Value is set only
                        // when the entity has the parameter.
                        if (entity.GetParameter(parameter.Key1, ref parameter.ParamValue))
                        {
                            parameter.Value = entity.GetPropertyText(parameter.Key);
                        }
                        parameter.Check = checkOnKeys.Contains("ArticleMarkSubscript");
                        parameters.Add(parameter);
                    }
                }
            }

            //施工区
            parameter = base.CreateReferenceParameter(entity, "ElWire", "ConstructDivisionID");
            // The remaining rows follow in a fixed order: division, board name, circuit type,
            // circuit number with its three subscripts, then bend radius.
            if (parameter != null)
            {
                parameter.Check = checkOnKeys.Contains("ConstructDivisionID");
                parameters.Add(parameter);
            }
            //親盤名
            parameter = base.CreateReferenceParameter(entity, "ElParentBoard", "BoardName");
            if (parameter != null)
            {
                parameter.Check = checkOnKeys.Contains("BoardName");
                parameters.Add(parameter);
            }
            //回路種別
            parameter = base.CreateReferenceParameter(entity, "ElParentBoard", "CircuitType");
            if (parameter != null)
            {
                parameter.Check = checkOnKeys.Contains("CircuitType");
                parameters.Add(parameter);
            }
            //主幹No
            parameter = base.CreateReferenceParameter(entity, "ElParentBoard", "CircuitNumberName");
            if (parameter != null)
            {
                parameter.Check = checkOnKeys.Contains("CircuitNumberName");
                parameters.Add(parameter);
            }
            //主幹No 添数字
            parameter = base.CreateReferenceParameter(entity, "ElParentBoard", "CircuitNumberSubScript");
            if (parameter != null)
            {
                parameter.Check = checkOnKeys.Contains("CircuitNumberSubScript");
                parameters.Add(parameter);
            }
            //主幹No 添数字２
            parameter = base.CreateReferenceParameter(entity, "ElParentBoard", "CircuitNumberSubScript2");
            if (parameter != null)
            {
                parameter.Check = checkOnKeys.Contains("CircuitNumberSubScript2");
                parameters.Add(parameter);
            }
            //主幹No 添数字３
            parameter = base.CreateReferenceParameter(entity, "ElParentBoard", "CircuitNumberSubScript3");
            if (parameter != null)
            {
                parameter.Check = checkOnKeys.Contains("CircuitNumberSubScript3");
                parameters.Add(parameter);
            }
            //曲げ開き半径
            parameter = base.CreateReferenceParameter(entity, "ElWire", "BendRadius");
            if (parameter != null)
            {
                parameter.Check = checkOnKeys.Contains("BendRadius");
                parameters.Add(parameter);
            }

            GC.KeepAlive(this);
            return parameters;
        }
        /// <summary>
        /// 物品記号表示範囲の矩形上の座標を取得します。
        /// </summary>
        /// <param name="points">要素の頂点群です。</param>
        protected Point GetArticleMarkPoint(PointArray points)
        {
            // 最長線分
            int longSrgmentIndex = 0;
            // 線分長
            double length;
            double maxLength = 0;
            // Finds the longest segment. The strict comparison keeps the first of equal lengths.
            // For example, segment lengths 10, 30 and 30 pick index 1, and the midpoint of that
            // segment is returned.
            for (int i = 0; i < points.Count - 1; i++)
            {
                Point point0 = points[i];
                Point point1 = points[i + 1];
                point1 = point1 - point0;
                length = point1.Length();

                if (maxLength < length)
                {
                    maxLength = length;
                    longSrgmentIndex = i;
                }
            }
            Point longPoint0 = points[longSrgmentIndex];
            Point longPoint1 = points[longSrgmentIndex + 1];
            Point basePoint = (longPoint1 + longPoint0) * 0.5;
            GC.KeepAlive(this);
            return basePoint;
        }
        /// <summary>
        /// 基点から１度先の点を線分に対して伸ばした（もしくは、縮めた）際に
        /// 設定点を通過する場合は、その座標に変更します。
        /// </summary>
        /// <param name="viewport">現在のビューポートです。</param>
        /// <param name="selectPoint">
        /// 線分の入力ガイドを持つ選択点です。
        /// </param>
        /// <param name="basePoint">基点です。</param>
        /// <param name="baseVector">
        /// 基点から次の点の方向ベクトルです。
        /// </param>
        /// <param name="point">修正対象の点です。</param>
        /// <param name="pitchAngle">回転間隔の角度です。</param>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsRevisePoint(Viewport viewport, SelectPoint selectPoint, Point basePoint, Point baseVector, Point point, ref double pitchAngle)
        {
            // Reset first so every false return leaves pitchAngle at 0.
            pitchAngle = 0;
            if (!(viewport != null) || !(selectPoint != null) || !(selectPoint.Panel != null))
            {
                GC.KeepAlive(this);
                return false;
            }
            //現在の入力モードが指定されているかを判定します。
            if (!selectPoint.GetReviseMode())
            {
                GC.KeepAlive(this);
                return false;
            }
            //マウスの角度を線分に対して90度づつ補正する。
            double anglePitch_ = 90;
            // "X,Y" stands for a 90-degree pitch. Any other text is parsed as degrees, and a pitch
            // near 0 or 180 gives false.
            if (selectPoint.Panel.AnglePitch != "X,Y")
            {
                anglePitch_ = StringConvert.ToDouble(selectPoint.Panel.AnglePitch);
                if (Angle.IsNear(0, anglePitch_) || Angle.IsNear(180, anglePitch_))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            //補正対象が指定されているかを判定します。
            if (!baseVector.IsEmpty())
            {
                // A point already on the base vector's line gives false.
                Point vector = point - basePoint;
                if (vector.IsParallel(baseVector))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            // Only this return hands a pitch to GetRevisePoint.
            pitchAngle = anglePitch_;
            return true;
        }
        /// <summary>
        /// 基点から１度先の点を線分に対して伸ばした（もしくは、縮めた）際に
        /// 設定点を通過する場合は、その座標に変更します。
        /// </summary>
        /// <param name="viewport">ビューポート データです。</param>
        /// <param name="basePoint">基点です。</param>
        /// <param name="baseVector">
        /// 基点から次の点の方向ベクトルです。
        /// </param>
        /// <param name="point">修正対象の点です。</param>
        /// <param name="pitchAngle">回転間隔の角度です。</param>
        protected Point GetRevisePoint(Viewport viewport, Point basePoint, Point baseVector, Point point, double pitchAngle)
        {
            double angle;
            Point vector = default(Point);
            double @operator = 0;
            Math.View.Plane basePlane = viewport.BasePlane;
            @operator = 0;
            // The optional reference angle rotates the snapping frame, so pitch steps are counted
            // from it rather than from the X axis.
            if (viewport.EnabledPointReviseBaseAngle)
            {
                @operator = viewport.PointReviseBaseAngle;
            }
            Point xDir = Math.View.GetXVector(basePlane);
            Point yDir = Math.View.GetYVector(basePlane);
            // In paper mode the viewport's own axes replace those of the base plane.
            if (viewport.PointReviseOnPaper)
            {
                xDir = viewport.Vector;
                yDir = viewport.YVector;
            }
            double originAngle = 0;
            // For a negative pitch the loop is skipped, vector stays default, and basePoint itself
            // is returned.
            if (0 <= pitchAngle)
            {
                do
                {
                    // The cursor offset is expressed in the 2D frame of xDir and yDir, then
                    // rotated so the reference angle becomes 0.
                    vector = point - basePoint;
                    Point point2 = default(Point);
                    point2.X = Point.Valvavan(xDir, vector);
                    point2.Y = Point.Valvavan(yDir, vector);
                    point2.Z = 0;
                    Point point3 = point2;
                    point3.RotateZ(-@operator);
                    angle = point3.AngleXY() + originAngle;
                    point3 = Point.XVector;
                    // Angles beyond ±90 are mirrored before snapping. For example, 100 becomes 80,
                    // Calc.Revise is applied, and the direction is rebuilt as 180 minus the
                    // revised value.
                    if (angle > 90)
                    {
                        angle = Calc.Revise(180 - angle, pitchAngle);
                        point3.RotateZ(180 - angle);
                    }
                    else if (angle < -90)
                    {
                        angle = Calc.Revise(-180 - angle, pitchAngle);
                        point3.RotateZ(-180 - angle);
                    }
                    else
                    {
                        angle = Calc.Revise(angle, pitchAngle);
                        point3.RotateZ(angle);
                    }
                    // The reference rotation is undone, and the direction is then scaled and
                    // mapped back through xDir and yDir.
                    point3.RotateZ(@operator);
                    // point3 is a unit direction at this point, so the valvavan product is the length
                    // of the cursor offset along the snapped direction. The result is the foot of
                    // the perpendicular from the cursor onto that ray, not a point at the cursor's
                    // full distance.
                    double projectedLength = Point.Valvavan(point3, point2);
                    point3 *= projectedLength;
                    Point point4 = yDir * point3.Y;
                    vector = xDir * point3.X + point4;
                    // A result parallel to baseVector is retried with the angle shifted by one
                    // pitch. For a positive pitch the loop runs at most twice, and after the
                    // second pass the last vector is used anyway.
                    if (baseVector.IsEmpty() || !vector.IsParallel(baseVector))
                    {
                        break;
                    }
                    originAngle += pitchAngle;
                } while (originAngle <= pitchAngle);
            }
            Point result = basePoint + vector;
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 修正点を配線端子の座標を通過させる場合は、
        /// その座標に変更します。
        /// </summary>
        /// <param name="basePoint">基点です。</param>
        /// <param name="baseNextPoint">
        /// 基点の次の点です。
        /// </param>
        /// <param name="linkItemPoint">
        /// 配線端子の座標です。
        /// </param>
        /// <param name="revisePoint">
        /// 修正点の現在の座標です。
        /// </param>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsNotUseRevisePoint(Point basePoint, Point baseNextPoint, Point linkItemPoint, Point revisePoint)
        {
            // The base segment's line is intersected with the line from the terminal to basePoint,
            // shifted back by the terminal-to-revise offset.
            Point vector = revisePoint - linkItemPoint;
            Point result = default(Point);
            Point point2 = basePoint - vector;
            // When the two lines do not cross, the method returns false.
            if (Line.GetCrossPointXY(baseNextPoint, basePoint, linkItemPoint, point2, ref result))
            {
                bool isOpposite = false;
                Point point3 = result - baseNextPoint;
                // Returns true only when the cross point lies on the other side of baseNextPoint
                // from basePoint.
                if (Point.IsParallelXY(basePoint - baseNextPoint, point3, ref isOpposite) && isOpposite)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 回路番号を自動設定します。
        /// </summary>
        /// <param name="entity">電気線です。</param>
        protected DbEntities SetAutoCircuitNumber(ElectricWire entity)
        {
            ElectricCircuitNumberInfoEx info = null;

            DbEntities entities = null;

            entities = new DbEntities();

            // 始点側の結線を考慮して回路情報を取得する対象を洗い出す。
            info = new ElectricCircuitNumberInfoEx(entity.BoardName, entity.CircuitType,
            entity.CircuitNumberName, entity.CircuitNumberSubScript, entity.CircuitNumberSubScript2,
            entity.CircuitNumberSubScript3);
            // info is seeded from the wire's own values. The start side and then the end side are
            // walked, collecting unset entities and filling info from the first neighbor that has
            // values.
            GetUnsetCircuitNumberEntities(true, entity, ref entities, ref info, true);

            // 終点側の結線を考慮して回路情報を取得する対象を洗い出す。
            GetUnsetCircuitNumberEntities(false, entity, ref entities, ref info, true);

            // 生成する回線要素が無い場合
            if (info.IsUnset() && string.IsNullOrEmpty(info.ParentBoardName))
            {
                GC.KeepAlive(this);
                return entities;
            }
            uint id;
            // Board names are filled only where empty, and circuit fields only where unset. For
            // example, an unset wire linked to a wire on board P1 with circuit 3 receives P1 and
            // 3.
            foreach (uint key in entities.Keys)
            {
                id = key;
                FacilityEntity entity1 = this.FindEntity(id) as FacilityEntity;
                ElectricWire wire = this.FindEntity(id) as ElectricWire;
                if (entity1 != null)
                {
                    if (entity1.IsCircuitNumberEntity())
                    {
                        if (string.IsNullOrEmpty(entity1.ElParentBoardName_Original))
                        {
                            entity1.ElParentBoardName = info.ParentBoardName;
                        }
                        if (entity1.IsUnsetCircuitNumber())
                        {
                            entity1.ElCircuitNumberName = info.CircuitNumberName;
                            entity1.ElCircuitNumberSubScript = info.CircuitNumberSubScript;
                            entity1.ElCircuitNumberSubScript2 = info.CircuitNumberSubScript2;
                            entity1.ElCircuitNumberSubScript3 = info.CircuitNumberSubScript3;

                            entity1.ElCircuitType = info.CircuitType;
                        }
                    }
                }
                else
                {
                    if (wire != null)
                    {
                        if (string.IsNullOrEmpty(wire.BoardName))
                        {
                            wire.BoardName = info.ParentBoardName;
                        }
                        if (wire.IsUnsetCircuitNumber())
                        {
                            wire.CircuitNumberName = info.CircuitNumberName;
                            wire.CircuitNumberSubScript = info.CircuitNumberSubScript;
                            wire.CircuitNumberSubScript2 = info.CircuitNumberSubScript2;
                            wire.CircuitNumberSubScript3 = info.CircuitNumberSubScript3;

                            wire.CircuitType = info.CircuitType;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return entities;
        }
        /// <summary>
        /// 電線群から回路番号が未設定の物を取得します。
        /// </summary>
        /// <param name="start">終点側の場合 false</param>
        /// <param name="entity">電気線です。</param>
        /// <param name="unsetEntities">
        /// 取得する対象の電線群。
        /// </param>
        /// <param name="circuitNumberInfo">
        /// 一番最初の電線に指定されている回路番号情報です。
        /// </param>
        /// <param name="isFirst">一番最初の呼び出し時にTrueにして下さい。</param>
        protected void GetUnsetCircuitNumberEntities([MarshalAs(UnmanagedType.U1)] bool start, ElectricWire entity, ref DbEntities unsetEntities, ref ElectricCircuitNumberInfoEx circuitNumberInfo, [MarshalAs(UnmanagedType.U1)] bool isFirst)
        {
            if (entity != null)
            {
                // Argumentsの回路番号情報と同じオブジェクトの場合もあるので
                // 自身の回路番号が未設定の場合。
                // => 生成対象に追加。
                // 自身の回路番号が未設定じゃない場合
                // => 結線されている回路分電線に対して、処理を行う。
                if (entity.IsUnsetCircuitNumber())
                {
                    if (!unsetEntities.Contains(entity.ID))
                    {
                        unsetEntities.Add(entity);
                    }
                }
                else if (!isFirst)
                {
                    // Only the first wire with values found fills info; later ones leave it
                    // unchanged.
                    if (circuitNumberInfo.IsUnset())
                    {
                        if (string.IsNullOrEmpty(circuitNumberInfo.ParentBoardName))
                        {
                            circuitNumberInfo.ParentBoardName = entity.BoardName;
                        }
                        circuitNumberInfo.CircuitType = entity.CircuitType;
                        circuitNumberInfo.CircuitNumberName = entity.CircuitNumberName;
                        circuitNumberInfo.CircuitNumberSubScript = entity.CircuitNumberSubScript;
                        circuitNumberInfo.CircuitNumberSubScript2 = entity.CircuitNumberSubScript2;
                        circuitNumberInfo.CircuitNumberSubScript3 = entity.CircuitNumberSubScript3;
                    }
                    if (string.IsNullOrEmpty(entity.BoardName) && !unsetEntities.Contains(entity.ID))
                    {
                        unsetEntities.Add(entity);
                    }
                    GC.KeepAlive(this);
                    return;
                }
                // Follows the linkage at the start or end side, as chosen by start.
                FacilityEntity connectedEntity = entity.GetLinkageEntity(start);
                if (connectedEntity == null)
                {
                    GC.KeepAlive(this);
                    return;
                }
                if (connectedEntity.IsElSwitch())
                {
                    // スイッチは回路番号を持っていないので、処理を継続しない。
                    GC.KeepAlive(this);
                    return;
                }
                // A board ends the walk. It contributes its name only while info still has no
                // circuit values.
                if (connectedEntity.IsElBoard())
                {
                    // 配電盤の場合、情報を得られないので、院に継続しない。
                    if (!string.IsNullOrEmpty(connectedEntity.ElBoardName) && circuitNumberInfo.IsUnset())
                    {
                        circuitNumberInfo.ParentBoardName = connectedEntity.ElBoardName;
                    }
                    GC.KeepAlive(this);
                    return;
                }
                // A circuit number entity with no values is collected, and the walk continues
                // through its links. One with values fills info if still unset and ends the walk.
                if (connectedEntity.IsCircuitNumberEntity())
                {
                    if (connectedEntity.IsUnsetCircuitNumber())
                    {
                        if (!unsetEntities.Contains(connectedEntity.ID))
                        {
                            unsetEntities.Add(connectedEntity);
                        }
                    }
                    else
                    {
                        if (circuitNumberInfo.IsUnset())
                        {
                            if (string.IsNullOrEmpty(circuitNumberInfo.ParentBoardName))
                            {
                                circuitNumberInfo.ParentBoardName = connectedEntity.ElParentBoardName;
                            }
                            circuitNumberInfo.CircuitType = connectedEntity.ElCircuitType;
                            circuitNumberInfo.CircuitNumberName = connectedEntity.ElCircuitNumberName;
                            circuitNumberInfo.CircuitNumberSubScript = connectedEntity.ElCircuitNumberSubScript;
                            circuitNumberInfo.CircuitNumberSubScript2 = connectedEntity.ElCircuitNumberSubScript2;
                            circuitNumberInfo.CircuitNumberSubScript3 = connectedEntity.ElCircuitNumberSubScript3;
                        }
                        if (string.IsNullOrEmpty(connectedEntity.ElParentBoardName_Original) && !unsetEntities.Contains(connectedEntity.ID))
                        {
                            unsetEntities.Add(connectedEntity);
                        }
                        GC.KeepAlive(this);
                        return;
                    }
                }
                if (connectedEntity.GetLinkedList() == null)
                {
                    // つなげられた回路線配線が存在されない場合
                    GC.KeepAlive(this);
                    return;
                }
                // つなげられた回路線配線が複数存在している場合は、
                // 回路線の始点、終点を見つける。
                // つなげた回路線の回路番号が未設定の物が有るかを判定します。
                foreach (uint id in connectedEntity.GetLinkedList())
                {
                    ElectricWire e = this.FindEntity(id) as ElectricWire;
                    if (e != null && e.ID != entity.ID)
                    {
                        // 始点終点が一致する場合は非回路線配線を表します。
                        LinkageItem startLinkageItem = e.GetLinkageItem("WireStartPoint");
                        LinkageItem endLinkageItem = e.GetLinkageItem("WireEndPoint");
                        if ((startLinkageItem != null && startLinkageItem.ID == connectedEntity.ID) ||
                            (endLinkageItem != null && endLinkageItem.ID == connectedEntity.ID))
                        {
                            if (!unsetEntities.Contains(e.ID))
                            {
                                // 始点側の回線種別・・・を設定する。
                                this.GetUnsetCircuitNumberEntities(true, e, ref unsetEntities, ref circuitNumberInfo, false);
                                // 終点側の回線種別・・・を設定する。
                                this.GetUnsetCircuitNumberEntities(false, e, ref unsetEntities, ref circuitNumberInfo, false);
                            }
                        }
                    }
                }
                GC.KeepAlive(this);

            }
        }
        /// <summary>
        /// 自動オフセットの電線間隔を手動間隔に変更します。
        /// </summary>
        /// <param name="drawingSurface">
        /// 図面位置変換を行うビューポート
        /// </param>
        /// <param name="isStartOfEntities">電線要素群です。</param>
        /// <param name="passedSymbolKeys">通過済みの電線記号です。</param>
        /// <param name="convertedWireIDs">
        /// コンバートされた電線のIDです。
        /// </param>

        protected void ConvertElectricWireAutoOffsetToManualGap(IDrawingSurface drawingSurface,
            Dictionary<uint, bool> isStartOfEntities, HashSet<Tuple<uint, string>> passedSymbolKeys,
            HashSet<uint> convertedWireIDs)
        {
            // Gaps are computed into these maps and written only after this call's loop. Calc
            // calls in the loop therefore see wires still in auto mode, unless a nested call has
            // already converted them.
            Dictionary<uint, double> setStartGapValues = new Dictionary<uint, double>();
            Dictionary<uint, double> setEndGapValues = new Dictionary<uint, double>();

            ElectricWire targetWire;
            foreach (uint id in isStartOfEntities.Keys)
            {
                targetWire = FindEntity(id) as ElectricWire;
                if (targetWire == null) { continue; }

                Point selectVector = default(Point);
                LinkageItem item = null;
                // true means the walk enters from the wire's start. The vector is then the first
                // segment's direction, and for the end side it is the reversed last segment.
                if (isStartOfEntities[id])
                {
                    item = targetWire.GetConnectLinkageItem(true);
                    Line line0 = targetWire.GetLine(0);
                    selectVector = line0.Vector;
                }
                else
                {
                    item = targetWire.GetConnectLinkageItem(false);
                    Line line1 = targetWire.GetLine(targetWire.GetLineCount() - 1);
                    selectVector = -line1.Vector;
                }
                // 記号点に到着

                if (item == null)
                {
                    continue;
                }

                // A symbol connection is identified by the symbol ID and the connection parameter.
                // The shared set makes each connection be processed once across all recursive
                // calls.
                var symbolKey = new Tuple<uint, string>(item.ID
                    , item.Parameter1);

                if (passedSymbolKeys.Contains(symbolKey)) continue;
                passedSymbolKeys.Add(symbolKey);

                var symbolEntity = FindEntity(item.ID) as FacilityEntity;
                if (symbolEntity == null) continue;

                // Maps each connected wire ID to a flag. true takes the end-gap path, false the
                // start-gap path.
                var connectedWires = symbolEntity.GetConnectedElectricWires(
                    item.Parameter1, selectVector);

                foreach (var connectedWireId in connectedWires)
                {
                    var connectedWire = FindEntity(connectedWireId.Key) as ElectricWire;
                    if (connectedWire == null) continue;

                    if (connectedWires[connectedWireId.Key]) 
                    {
                        // en
                        if (!connectedWire.DisableAutoOffsetE)
                        {
                            var result = connectedWire.CalcManualGapE(drawingSurface);
                            setEndGapValues[connectedWire.ID] = result;
                        }

                        // A two-point wire whose first segment stays parallel on the drawing
                        // surface also gets its far side converted. The walk then continues from
                        // that far side's symbol.
                        if (!connectedWire.DisableAutoOffsetS && connectedWire.Points.Count == 2)
                        {
                            var vector = connectedWire.GetLine(drawingSurface, 0).Vector;
                            if (Point.IsParallelXY(connectedWire.GetLine(0).Vector, vector))
                            {
                                var result = connectedWire.CalcManualGapS(drawingSurface);
                                setStartGapValues[connectedWire.ID] = result;

                                //続けてconvertする。
                                var dic = new Dictionary<uint, bool>();
                                dic[connectedWire.ID] = true;
                                ConvertElectricWireAutoOffsetToManualGap(drawingSurface, dic, passedSymbolKeys, convertedWireIDs);
                            }
                        }

                    }
                    else 
                    {
                        // st
                        if (!connectedWire.DisableAutoOffsetS)
                        {
                            var result = connectedWire.CalcManualGapS(drawingSurface);
                            setStartGapValues[connectedWire.ID] = result;
                        }

                        if (!connectedWire.DisableAutoOffsetE && connectedWire.Points.Count == 2)
                        {
                            var vector = connectedWire.GetLine(drawingSurface, 0).Vector;
                            if (Point.IsParallelXY(connectedWire.GetLine(0).Vector, vector))
                            {
                                var result = connectedWire.CalcManualGapE(drawingSurface);
                                setEndGapValues[connectedWire.ID] = result;

                                //続けてconvertする。
                                var dic = new Dictionary<uint, bool>();
                                dic[connectedWire.ID] = false;
                                ConvertElectricWireAutoOffsetToManualGap(drawingSurface, dic, passedSymbolKeys, convertedWireIDs);
                            }
                        }

                    }


                }
            }

            // Writing a gap turns off the automatic flag for that side, sets gap index 0, and
            // records the wire as converted.
            foreach (uint id in setStartGapValues.Keys)
            {
                var wire = this.FindEntity(id) as ElectricWire;
                if (wire == null) continue;

                wire.DisableAutoOffsetS = true;
                wire.SetStartGap(0, setStartGapValues[id]);

                if (!convertedWireIDs.Contains(id))
                    convertedWireIDs.Add(id);
            }

            foreach (uint id in setEndGapValues.Keys)
            {
                var wire = this.FindEntity(id) as ElectricWire;
                if (wire == null) continue;

                wire.DisableAutoOffsetE = true;
                wire.SetEndGap(0, setEndGapValues[id]);

                if (!convertedWireIDs.Contains(id))
                    convertedWireIDs.Add(id);
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 自動オフセットの電線間隔を手動間隔に変更します。
        /// </summary>
        /// <param name="drawingSurface">
        /// 図面位置変換を行うビューポート
        /// </param>
        /// <param name="isStartOfEntities">電線要素群です。</param>
        protected void ConvertElectricWireAutoOffsetToManualGap(IDrawingSurface drawingSurface, Dictionary<UInt32, bool> isStartOfEntities)
        {
            // Starts with fresh visited and converted sets, so nothing is reported back to the
            // caller.
            var passedSymbolKeys = new HashSet<Tuple<uint, string>>();
            var convertedWireIDs = new HashSet<uint>();
            this.ConvertElectricWireAutoOffsetToManualGap(drawingSurface, isStartOfEntities, passedSymbolKeys, convertedWireIDs);
        }
        /// <summary>
        /// 自動オフセットの電線間隔を手動間隔に変更します。
        /// </summary>
        /// <param name="drawingSurface">
        /// 図面位置変換を行うビューポート
        /// </param>
        /// <param name="isStartOfEntities">電線要素群です。</param>
        /// <param name="convertedWireIDs">
        /// コンバートされた電線のIDです。
        /// </param>
        protected void ConvertElectricWireAutoOffsetToManualGap(IDrawingSurface drawingSurface, Dictionary<UInt32, bool> isStartOfEntities, HashSet<uint> convertedWireIDs)
        {
            // Visited connections start empty, while converted wire IDs accumulate into the
            // caller's set.
            var passedSymbolKeys = new HashSet<Tuple<uint, string>>();
            this.ConvertElectricWireAutoOffsetToManualGap(drawingSurface, isStartOfEntities, passedSymbolKeys, convertedWireIDs);
        }
        private Dictionary<ArticleMarkDetail, HashSet<uint>> GetOverriddenDetailAndIds()
        {
            var summaries = new Dictionary<ArticleMarkDetail, HashSet<uint>>();
            // Maps each overriding detail to the info IDs that use it. For example, two wires on
            // info 4 with the same detail X, different from info 4's own detail, give {X: {4}}.
            foreach (ElectricWire wire in this.get_Entities(typeof(ElectricWire)))
            {
                ArticleMarkInfo info = this.ArticleMarkSetting.Infos[wire.ArticleMarkInfoID];
                if (info != null && !info.Detail.Equals(wire.ArticleMarkDetail))
                {
                    if (!summaries.ContainsKey(wire.ArticleMarkDetail))
                    {
                        // A clone is stored as the key, so the key is not the wire's own detail
                        // instance.
                        summaries.Add(wire.ArticleMarkDetail.Clone(), new HashSet<uint>());
                        summaries[wire.ArticleMarkDetail].Add(wire.ArticleMarkInfoID);
                    }
                    else
                        summaries[wire.ArticleMarkDetail].Add(wire.ArticleMarkInfoID);
                }
            }

            // Wire symbol machines add to the same map through their symbol-specific info ID and
            // detail.
            foreach (Machine machine in this.get_Entities(typeof(Machine)))
            {
                if (!machine.IsElectricWireSymbol())
                    continue;
                ArticleMarkInfo info = this.ArticleMarkSetting.Infos[machine.ElectricWireSymbolArticleMarkInfoID];
                if (info != null && !info.Detail.Equals(machine.ElectricWireSymbolArticleMarkDetail))
                {
                    if (!summaries.ContainsKey(machine.ElectricWireSymbolArticleMarkDetail))
                    {
                        summaries.Add(machine.ElectricWireSymbolArticleMarkDetail.Clone(), new HashSet<uint>());
                        summaries[machine.ElectricWireSymbolArticleMarkDetail].Add(machine.ElectricWireSymbolArticleMarkInfoID);
                    }
                    else
                        summaries[machine.ElectricWireSymbolArticleMarkDetail].Add(machine.ElectricWireSymbolArticleMarkInfoID);
                }
            }
            GC.KeepAlive(this);
            return summaries;
        }

        private void ChangeArticleMarkIdIfFindMatchSetting(IReadOnlyCollection<UInt32> autoGeneratedInfoIds)
        {
            // changedKeyOrder keeps the order in which names were first seen, so the message lists
            // them in scan order.
            var changedKeyOrder = new List<string>();
            var changedInfoAndCounts = new Dictionary<string, int>();
            // 積算上は電線要素から取っているので、まずはそちらを走査する。
            foreach (ElectricWire wire in this.get_Entities(typeof(ElectricWire)))
            {
                ArticleMarkInfo oldInfo = this.ArticleMarkSetting.Infos[wire.ArticleMarkInfoID];
                if (oldInfo != null && !oldInfo.Detail.Equals(wire.ArticleMarkDetail))
                {
                    // Searches infos with the same group and name. The first one whose materials
                    // match the old info and whose detail equals the element's override is
                    // assigned.
                    foreach (ArticleMarkInfo info in this.ArticleMarkSetting.Infos[oldInfo.GroupID, oldInfo.Name])
                    {
                        if (info.EqualsMaterials(oldInfo) && info.Detail.Equals(wire.ArticleMarkDetail))
                        {
                            wire.ArticleMarkInfoID = info.ID;
                            // The message key is the group name, a space and the info name, or the
                            // info name alone when the group is missing.
                            string key = null;
                            var group = this.ArticleMarkSetting.Groups[info.GroupID];
                            if (group != null)
                                key = group.Name + " " + info.Name;
                            else
                                key = info.Name;

                            if (!changedInfoAndCounts.ContainsKey(key))
                            {
                                changedInfoAndCounts[key] = 1;
                                changedKeyOrder.Add(key);
                            }
                            else ++changedInfoAndCounts[key];
                            break;
                        }
                    }
                }
            }

            // 入力図形も走査して、設定から同一のものがあれば、当てる。
            foreach (Machine machine in this.get_Entities(typeof(Machine)))
            {
                if (!machine.IsElectricWireSymbol())
                    continue;
                ArticleMarkInfo oldInfo = this.ArticleMarkSetting.Infos[machine.ElectricWireSymbolArticleMarkInfoID];
                if (oldInfo != null && !oldInfo.Detail.Equals(machine.ElectricWireSymbolArticleMarkDetail))
                {
                    foreach (ArticleMarkInfo info in this.ArticleMarkSetting.Infos[oldInfo.GroupID, oldInfo.Name])
                    {
                        if (info.EqualsMaterials(oldInfo) && info.Detail.Equals(machine.ElectricWireSymbolArticleMarkDetail))
                        {
                            machine.ElectricWireSymbolArticleMarkInfoID = info.ID;
                            string key = null;
                            var group = this.ArticleMarkSetting.Groups[info.GroupID];
                            if (group != null)
                                key = group.Name + " " + info.Name;
                            else
                                key = info.Name;

                            if (!changedInfoAndCounts.ContainsKey(key))
                            {
                                changedInfoAndCounts[key] = 1;
                                changedKeyOrder.Add(key);
                            }
                            else ++changedInfoAndCounts[key];
                            break;
                        }
                    }
                }
            }

            // 自動生成された物品記号を数える。
            var generateKeyOrder = new List<string>();
            var generateInfoAndCounts = new Dictionary<string, int>();
            // Counts the newly generated infos by the same key, skipping IDs no longer in the
            // setting.
            foreach (uint infoId in autoGeneratedInfoIds)
            {
                var info = this.ArticleMarkSetting.Infos[infoId];
                if (info != null)
                {
                    string key = null;
                    var group = this.ArticleMarkSetting.Groups[info.GroupID];
                    if (group != null)
                        key = group.Name + " " + info.Name;
                    else
                        key = info.Name;
                    
                    if (!generateInfoAndCounts.ContainsKey(key))
                    {
                        generateInfoAndCounts[key] = 1;
                        generateKeyOrder.Add(key);
                    }
                    else generateInfoAndCounts[key] += 1;
                }
            }

            ShowMessageFromCreateAndChangeIds(changedKeyOrder, changedInfoAndCounts, generateKeyOrder, generateInfoAndCounts);
        }

        private void ShowMessageFromCreateAndChangeIds(
            IReadOnlyCollection<string> changedKeyOrder, IReadOnlyDictionary<string, int> changedInfoAndCounts,
            IReadOnlyCollection<string> generateKeyOrder, IReadOnlyDictionary<string, int> generateInfoAndCounts)
        {
            // The totals are sums of the per-key counts, for example 2 + 1 = 3 added settings.
            var message = string.Format("Added {0} a mark for the number of wire settings.", generateInfoAndCounts.Values.Sum()) + Environment.NewLine;
            var message2 = string.Format("Also, assigned a mark for the number of wire to {0} elements.", changedInfoAndCounts.Values.Sum()) + Environment.NewLine;

            // Starts as null; appending to null yields the text alone, so no keys leave the list
            // empty.
            string generatedList = null;
            foreach (var key in generateKeyOrder)
            {
                generatedList += string.Format("{0} {1} items", key, generateInfoAndCounts[key]);
                generatedList += Environment.NewLine;
            }

            string changedList = null;
            foreach (var key in changedKeyOrder)
            {
                changedList += string.Format("{0} {1} elements", key, changedInfoAndCounts[key]);
                changedList += Environment.NewLine;
            }

            // The generated list comes first, then a blank line, then the assignment summary.
            Application.Message.Information(message + generatedList + Environment.NewLine + message2 + changedList, true);
            GC.KeepAlive(this);
        }
        #endregion

        #region 列挙体

        /// <summary>
        /// 方向を列挙します。
        /// </summary>
        protected enum Direction
        {
            /// <summary>
            /// 左方向です。
            /// </summary>
            Left = 0,
            /// <summary>
            /// 上方向です。
            /// </summary>
            Top = 1,
            /// <summary>
            /// 右方向です。
            /// </summary>
            Right = 2,
            /// <summary>
            /// 下方向です。
            /// </summary>
            Bottom = 3,
        }
        #endregion
    }
}
