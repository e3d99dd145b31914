/*
 * Compares two drawing sources, a before side and an after side, and lists the differing parts in
 * the parts search panel. OnInitialize builds the dialog and pre-fills it from the last selections
 * saved in Parameters. OnStart either shows the dialog or skips it when the second argument asks,
 * saves the selections back, and calls Comparison. Comparison takes entities from the host
 * document's layers when a side's external ID is 0, or from an external reference database when it
 * is nonzero. It groups them by GUID, drops changed groups whose entities still match one to one
 * by shape and module data, and hands the rest to PartsSearchPanel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Drawing;
using static ValleLia.Drawing.PartsSearchPanel;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    public class DrawingsComparison : Command
    {
        /// <summary>
        /// Created in OnInitialize and read again in OnStart, so OnInitialize must run first.
        /// </summary>
        private DrawingsComparisonDialog dialog;
        /// <summary>
        /// Set when the progress bar reports a stop or cancel during Comparison.
        /// </summary>
        private bool searchStop;
        /// <summary>
        /// When true, OnStart does not show the dialog and compares whatever the dialog was
        /// pre-filled with from Parameters.
        /// </summary>
        private bool selectedFileNames;

        public DrawingsComparison()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            dialog = new DrawingsComparisonDialog(this);

            // args[1] is parsed as a boolean; with fewer than two arguments the dialog is shown.
            selectedFileNames = (args.Length >= 2) ? args[1].ToBoolean() : false;

            const string externalIDKey = "Cmd.Drawing.DrawingsComparison.BeforeExternalID";
            // uint.MaxValue marks that nothing was saved; the before file is restored only when
            // both an ID and a non-empty layer file name were stored.
            var externalID = Parameters.GetUInt32(externalIDKey, uint.MaxValue);
            const string layerFileNameKey = "Cmd.Drawing.DrawingsComparison.BeforeLayerFileName";
            var layerFileName = Parameters.GetString(layerFileNameKey, "");
            if (externalID != uint.MaxValue && !string.IsNullOrEmpty(layerFileName))
            {
                dialog.SetBeforeFile(externalID, layerFileName);
            }

            // Same restore for the after side, using its own keys.
            const string externalIDKey1 = "Cmd.Drawing.DrawingsComparison.AfterExternalID";
            var externalID1 = Parameters.GetUInt32(externalIDKey1, uint.MaxValue);
            const string layerFileNameKey1 = "Cmd.Drawing.DrawingsComparison.AfterLayerFileName";
            var layerFileName1 = Parameters.GetString(layerFileNameKey1, "");
            if (externalID1 != uint.MaxValue && !string.IsNullOrEmpty(layerFileName1))
            {
                dialog.SetAfterFile(externalID1, layerFileName1);
            }

            return true;
        }

        public override void OnStart()
        {
            // Short-circuit: when selectedFileNames is true the dialog is never shown, so there is
            // no cancel path.
            if (selectedFileNames || Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                // The raw dialog values are stored before the current-drawing mapping below, so
                // the next run restores exactly what the dialog held.
                const string beforeExternalIDKey = "Cmd.Drawing.DrawingsComparison.BeforeExternalID";
                var value = dialog.BeforeExternalID;
                Parameters.set_UInt32(beforeExternalIDKey, value);
                const string beforeLayerFileNameKey = "Cmd.Drawing.DrawingsComparison.BeforeLayerFileName";
                var value1 = dialog.BeforeLayerFileName;
                Parameters.set_String(beforeLayerFileNameKey, value1);

                const string afterExternalIDKey = "Cmd.Drawing.DrawingsComparison.AfterExternalID";
                var value2 = dialog.AfterExternalID;
                Parameters.set_UInt32(afterExternalIDKey, value2);
                const string afterLayerFileNameKey = "Cmd.Drawing.DrawingsComparison.AfterLayerFileName";
                var value3 = dialog.AfterLayerFileName;
                Parameters.set_String(afterLayerFileNameKey, value3);

                var beforeLayerFileName = dialog.BeforeLayerFileName;
                // A dialog name made of DocumentName plus the fixed suffix stands for the open
                // drawing; it becomes an empty name, which Comparison matches against layers whose
                // Filename is empty.
                if (dialog.BeforeLayerFileName == DocumentName + "(現在の図面)")
                {
                    beforeLayerFileName = "";
                }
                var afterLayerFileName = dialog.AfterLayerFileName;
                if (dialog.AfterLayerFileName == DocumentName + "(現在の図面)")
                {
                    afterLayerFileName = "";
                }

                Comparison(dialog.BeforeExternalID, beforeLayerFileName, dialog.AfterExternalID, afterLayerFileName);
            }
            // Reached whether the dialog was confirmed or cancelled.
            CommandEnd();
        }

        public override void OnEnd() { }

        private void Comparison(uint beforeExternalID, string beforeLayerFileName, uint afterExternalID, string afterLayerFileName)
        {
            // uint.MaxValue on either side means that side was not set; the else branch reports
            // which side.
            if (beforeExternalID != uint.MaxValue && afterExternalID != uint.MaxValue)
            {
                // For each layer, bit 0 marks a before layer and bit 1 an after layer. Both bits
                // are set when before and after pick the same source. Layers can match only a side
                // whose external ID is 0, that is, the host document.
                var layerIDs = new Dictionary<uint /** layerID **/, byte /** bit0:before bit1:after **/>();
                foreach (var it in Layers.LayerCollection)
                {
                    byte bits = 0x00;
                    if (string.IsNullOrEmpty(it.Filename))
                    {
                        // Layers with no Filename match a side whose layer file name is empty,
                        // which is the current-drawing case.
                        if (beforeExternalID == 0U && string.IsNullOrEmpty(beforeLayerFileName)) bits |= 0x01;
                        if (afterExternalID == 0U && string.IsNullOrEmpty(afterLayerFileName)) bits |= 0x02;
                    }
                    else
                    {
                        if (beforeExternalID == 0U && it.Filename == beforeLayerFileName) bits |= 0x01;
                        if (afterExternalID == 0U && it.Filename == afterLayerFileName) bits |= 0x02;
                    }
                    if (bits != 0x00) layerIDs[it.ID] = bits;
                }
                // Same bit scheme for external reference databases, matched by settings ID. Only
                // nonzero IDs can match, so one side never draws from both layers and an external
                // database.
                var externalIDs = new Dictionary<uint /** externalID **/, byte /** bit0:before bit1:after **/>();
                // With external search off, externalIDs stays empty, and a side pointing at an
                // external database collects no entities.
                if (Application.PartsSearchSettings.OnExternal)
                {
                    foreach (ValleLia.Databases.ExternalReferenceDatabases.Item it in ExternalReferenceDatabases)
                    {
                        byte bits = 0x00;
                        if (beforeExternalID != 0U && it.SettingItem.ID == beforeExternalID) bits |= 0x01;
                        if (afterExternalID != 0U && it.SettingItem.ID == afterExternalID) bits |= 0x02;
                        if (bits != 0x00) externalIDs[it.SettingItem.ID] = bits;
                    }
                }

                var beforeEntities = new DbEntities();
                var afterEntities = new DbEntities();
                foreach (var it in GetSearchTargetEntities(true))
                {
                    var entity = it as Entity;
                    if (entity == null) continue;
                    byte bits;
                    // Entities on layers with no bits belong to neither side.
                    if (!layerIDs.TryGetValue(entity.LayerID, out bits)) continue;
                    if (!entity.EnableGUID) continue;
                    // The GUID is the key that pairs before and after entities. An entity that
                    // supports GUIDs but has none stops the whole comparison with a warning,
                    // before any progress bar starts.
                    if (string.IsNullOrEmpty(entity.GUID))
                    {
                        Application.MessageBox.ShowWarning("Rebro2015以前で保存した図面を比較対象にすることはできません。\n" + "外部参照する図面をRebro2016以降で保存してください。", Name);
                        return;
                    }
                    if ((bits & 0x01) != 0x00)
                    {
                        beforeEntities.Add(entity);
                    }
                    if ((bits & 0x02) != 0x00)
                    {
                        afterEntities.Add(entity);
                    }
                }
                if (Application.PartsSearchSettings.OnExternal)
                {
                    foreach (ValleLia.Databases.ExternalReferenceDatabases.Item xit in ExternalReferenceDatabases)
                    {
                        byte xbits;
                        if (!externalIDs.TryGetValue(xit.SettingItem.ID, out xbits)) continue;
                        // Every search target in a selected external database is taken; no layer
                        // filter applies here.
                        foreach (var it in GetSearchTargetEntities(xit.Database.FindEntities(), true))
                        {
                            var entity = it as Entity;
                            if (entity == null) continue;
                            if (!entity.EnableGUID) continue;
                            if (string.IsNullOrEmpty(entity.GUID))
                            {
                                Application.MessageBox.ShowWarning("Rebro2015以前で保存した図面を比較対象にすることはできません。\n" + "外部参照する図面をRebro2016以降で保存してください。", Name);
                                return;
                            }
                            if ((xbits & 0x01) != 0x00)
                            {
                                beforeEntities.Add(entity);
                            }
                            if ((xbits & 0x02) != 0x00)
                            {
                                afterEntities.Add(entity);
                            }
                        }
                    }
                }

                // Groups entities by GUID, so an entry collects the before and after IDs of the
                // same part. A GUID found on only one side yields an entry with one list empty.
                var buffer = new Dictionary<string, SearchItemOfDrawingsComparison>();
                foreach (DbEntity it in beforeEntities)
                {
                    // Module members other than the base are skipped here and added through the
                    // base's GetModuleEntities, so each module enters its group once.
                    if (it.IsModule && !it.IsModuleBase) continue;
                    var entity = it as Entity;
                    if (entity == null) continue;
                    SearchItemOfDrawingsComparison item3 = null;
                    if (!buffer.TryGetValue(entity.GUID, out item3))
                    {
                        item3 = new SearchItemOfDrawingsComparison(entity.GUID);
                        buffer[entity.GUID] = item3;
                    }
                    // IDs are stored as (external ID, entity ID) pairs so FindEntity can locate
                    // them later in either source.
                    item3.BeforeEntityIDs.Add(entity.ExternalID, entity.ID);
                    if (entity.IsModule)
                    {
                        foreach (DbEntity module in entity.GetModuleEntities())
                        {
                            item3.BeforeEntityIDs.Add(module.ExternalID, module.ID);
                        }
                    }
                }
                foreach (DbEntity it in afterEntities)
                {
                    if (it.IsModule && !it.IsModuleBase) continue;
                    var entity = it as Entity;
                    if (entity == null) continue;
                    SearchItemOfDrawingsComparison item3 = null;
                    if (!buffer.TryGetValue(entity.GUID, out item3))
                    {
                        item3 = new SearchItemOfDrawingsComparison(entity.GUID);
                        buffer[entity.GUID] = item3;
                    }
                    item3.AfterEntityIDs.Add(entity.ExternalID, entity.ID);
                    if (entity.IsModule)
                    {
                        foreach (DbEntity module in entity.GetModuleEntities())
                        {
                            item3.AfterEntityIDs.Add(module.ExternalID, module.ID);
                        }
                    }
                }

                var msg = "図面の比較";
                // One progress step per GUID group.
                Application.ProgressBar.Start(true, msg, 0, buffer.Count, 1, 10);

                var items = new List<SearchItem>();
                foreach (var it in buffer.Values)
                {
                    // On stop or cancel the loop ends, and the groups kept so far are still
                    // published below.
                    if (Application.ProgressBar.PerformStep() || Application.ProgressBar.IsCancel())
                    {
                        searchStop = true;
                        break;
                    }
                    // Only Changed groups are re-checked; groups of any other type are listed as
                    // they are.
                    if (it.ComparisonType == SearchItemOfDrawingsComparison.ComparisonTypes.Changed)
                    {
                        // 変更行のときは、削除行、追加行に行対応を取る。間違いなくやるなら、属性値の変更と、ジオメトリの変更を判断しなければならないが、実施しない。
                        var afters = new ValleLia.Tools.UInt32PairList();
                        // A copy of the after list is consumed, so each after entity can pair with
                        // at most one before entity.
                        foreach (var item in it.AfterEntityIDs.List) afters.Add(item.Key, item.Value);
                        var unmatched = false;
                        foreach (var before in it.BeforeEntityIDs.List)
                        {
                            var beforeEntity = (Entity)FindEntity(before.Key, before.Value);
                            ValleLia.Tools.UInt32PairList.Item delete = null;
                            foreach (var after in afters.List)
                            {
                                var afterEntity = (Entity)FindEntity(after.Key, after.Value);
                                // Example: before {A,B}, after {C,D}. A matches D, so D is
                                // removed; B matches C, so C is removed. The afters list is then
                                // empty and the group is dropped. If B found no match, or a third
                                // after entity E remained, the group would be listed.
                                if (beforeEntity.IsNearShape(afterEntity) && beforeEntity.IsNearModuleData(afterEntity))
                                {
                                    delete = after;
                                    break;
                                }
                            }
                            if (delete != null)
                            {
                                afters.List.Remove(delete);
                            }
                            else
                            {
                                unmatched = true;
                                // One unmatched before entity is enough to keep the group, so the
                                // remaining before entities are not checked.
                                break;
                            }
                        }
                        // When every before entity was matched and no after entity is left over,
                        // the item is treated as unchanged and not listed.
                        if (!unmatched && afters.List.Count == 0) continue;
                    }
                    CreateSearchItemOfDrawingsComparison(it);
                    items.Add(it);
                }
                Application.ProgressBar.End();

                // The panel receives the surviving groups and then the comparison search key.
                PartsSearchPanel.SetDrawingsComparison(items);
                PartsSearchPanel.SetComparisonSearchKey();

                // パーツ検索ウィンドウを表示
                var status = new CommandStatus();
                const string cmdName = "Main.PartsSearchBar";
                Application.MainForm.OnCommandStatus(cmdName, status);
                // The parts search bar command runs only when it is enabled and not already
                // checked, so an open bar is not toggled closed.
                if (status.Enabled && !status.Checked)
                {
                    const string cmdName1 = "Main.PartsSearchBar";
                    Application.MainForm.OnCommand(cmdName1);
                }
            }
            else
            {
                var str = "";
                // Builds error text naming the unset side: the before label, the after label, or
                // both joined by a middle dot.
                if (beforeExternalID == uint.MaxValue)
                {
                    str += "比較元";
                }
                if (afterExternalID == uint.MaxValue)
                {
                    if (beforeExternalID == uint.MaxValue)
                    {
                        str += "・";
                    }
                    str += "比較先";
                }
                str = $"{str}の設定が正しくありません。";
                Application.MessageBox.ShowError(str, Name);
            }
        }

        private void CreateSearchItemOfDrawingsComparison(SearchItemOfDrawingsComparison item)
        {
            // MainEntityID is an (external ID, entity ID) pair. The search item built from it is
            // attached only when CreateSearchItem returns one; otherwise the group stays without
            // it, but Comparison still adds it to items.
            var mainItem = item.MainEntityID;
            var item1 = CreateSearchItem(mainItem.Key, mainItem.Value, item.ComparisonType);
            if (item1 != null)
            {
                item.Set(item1);
            }
        }
    }
}
