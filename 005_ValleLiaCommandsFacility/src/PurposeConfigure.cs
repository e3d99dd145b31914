/*
 * Runs the purpose configuration command: it fills a modal dialog with the document's purposes,
 * parts subsets, colours, widths and line patterns, and lets the dialog create and delete purposes
 * through event handlers. Before the dialog opens, OnStart takes a snapshot of each purpose's
 * attributes (SetJointMake) and of the settings (CloneSettings). After OK it compares the
 * snapshots with the edited state to back up dependent joints, lines, ducts and insulated
 * entities, flushes the updates and requests a redraw. After Cancel it discards the updates and
 * restores the settings. Import merges purposes, subsets and custom line patterns from outside
 * sources into the document and the open dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Entities.Drawing;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Command that owns the dialog and the attribute snapshot for the length of one OnStart run.
    /// </summary>
    public class PurposeConfigure : Command
    {

        /// <summary>
        /// Created in OnStart and used by the event handlers, SetPurposeConfigure and Import, so
        /// those members need OnStart to have created it first.
        /// </summary>
        PurposeConfigureDialog dialog;
        /// <summary>
        /// Snapshot keyed by purpose entity ID, filled by SetJointMake before the dialog opens and
        /// compared against the edited purposes by ReplaceJointMake.
        /// </summary>
        Dictionary<uint, PurposeAttribute> purposeAttribute;

        public PurposeConfigure()
        {
        }

        /// <summary>
        /// レイヤを作成してください。
        /// </summary>
        /// <returns>作成されたレイヤのID（エラーの場合は0）</returns>
        public uint CreateLayer( LayerSettingDialog dlg)
        {
            // Every layer property is copied from the dialog onto a fresh Layer, and the ID comes
            // from GetLayerID.
            ValleLia.Drawing.Layer layer = new ValleLia.Drawing.Layer();
            layer.Name = dlg.LayerName;
            layer.GroupName = dlg.GroupName;
            layer.PurposeID = dlg.PurposeID;
            layer.PartsSubSetID = dlg.PartsSubSetID;
            layer.PenColor = dlg.PenColor;
            layer.PenPattern = dlg.PenPattern;
            layer.PenWidth = dlg.PenWidth;
            layer.SinglePenPattern = dlg.SinglePenPattern;
            layer.SinglePenWidth = dlg.SinglePenWidth;
            layer.CGColor = dlg.CGColor;
            layer.Category = dlg.Category;
            layer.UseNotSearchColor = dlg.IsUseNonSearchColor;
            layer.NotSearchColor = dlg.NonSearchColor;
            layer.SearchPoint = dlg.SearchPoint;
            layer.HideOfCreateLayout = dlg.HideOfCreateLayout;
            // GC.KeepAlive keeps this command reachable until this point; the same call ends most
            // methods here.
            GC.KeepAlive(this);
            return GetLayerID(layer);
        }

        /// <summary>
        /// A null argument leaves the previous snapshot untouched. Each entity ID must be unique
        /// within purposeEnts, because Dictionary.Add throws on a repeated key.
        /// </summary>
        private void SetJointMake(DbEntities purposeEnts)
        {
            if (purposeEnts != null)
            {
                //用途編集ダイアログを表示する前に呼び出します。
                if (purposeAttribute == null)
                {
                    purposeAttribute = new Dictionary<uint, PurposeAttribute>();
                }

                // Cleared so that IDs from an earlier run of the command do not stay in the
                // snapshot.
                purposeAttribute.Clear();

                PurposeAttribute attribute;
                foreach (DbEntity dbEntity in purposeEnts.Values)
                {
                    attribute = new PurposeAttribute();
                    if (attribute != null)
                    {
                        // Records the purpose's state as it is now, before the dialog can edit it,
                        // so that the IsSame... checks later have a baseline.
                        attribute.Set(dbEntity);
                        purposeAttribute.Add(dbEntity.ID, attribute);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Makes four independent passes over the purposes, and each pass looks at one aspect:
        /// joint mark subset, section mark type, code, then the insulation settings. Each pass
        /// collects the IDs of snapshotted purposes whose aspect changed and then acts on the
        /// entities that use those purposes. A purpose that is missing from the snapshot (for
        /// example one created in the dialog) is never collected. Nothing happens when the snapshot
        /// is null or empty.
        /// </summary>
        void ReplaceJointMake(DbEntities purposeEnts)
        {
            if (purposeEnts != null)
            {
                List<uint> purpIDs;

                // Pass 1, joint mark subset. Example: the snapshot holds purposes 5 and 7 and only
                // 7's subset changed, so purpIDs becomes [7], and only joints whose PurposeID is 7
                // are backed up and collected.
                if (purposeAttribute != null && purposeAttribute.Count > 0)
                {
                    purpIDs = new List<uint>();
                    foreach (DbEntity dbEntity in purposeEnts.Values)
                    {
                        if (purposeAttribute.ContainsKey(dbEntity.ID))
                        {
                            if (!purposeAttribute[dbEntity.ID].IsSameJointMarkSubSet(dbEntity))
                            {
                                purpIDs.Add(dbEntity.ID);
                            }
                        }
                    }

                    if (purpIDs.Count > 0)
                    {
                        // joints2 is the union of Joint, DuctJoint and FreeJoint entities, and
                        // joints keeps only the ones whose purpose changed so that single lines
                        // can be matched against them.
                        DbEntities joints = new DbEntities();
                        DbEntities joints2 = FindEntities(typeof(Joint));
                        joints2.Add(FindEntities(typeof(DuctJoint)));
                        joints2.Add(FindEntities(typeof(FreeJoint)));

                        foreach (DbEntity item in joints2.Values)
                        {
                            FacilityEntity ent = item as FacilityEntity;
                            if (ent != null)
                            {
                                if (purpIDs.Contains(ent.PurposeID))
                                {
                                    ent.Backup();
                                    // SetSingleLength is called after Backup, on each changed
                                    // joint only.
                                    ent.SetSingleLength();
                                    joints.Add(item);
                                }
                            }
                        }

                        if (joints != null && joints.Count > 0)
                        {
                            // Single lines in CenterLineMode are skipped. Any other line is backed
                            // up if one of its OnLineIDs is a collected joint, and it is also
                            // backed up if it is in normal status and its own purpose is in
                            // purpIDs.
                            DbEntities lines = FindEntities(typeof(SingleLine));
                            foreach (DbEntity item in lines.Values)
                            {
                                SingleLine line = item as SingleLine;
                                if (line != null)
                                {
                                    if (!line.CenterLineMode)
                                    {
                                        for (int i = 0; i < line.OnLineIDs.Count; i++)
                                        {
                                            if (joints.Contains(line.OnLineIDs[i]))
                                            {
                                                line.Backup();
                                                break;
                                            }
                                        }

                                        if (line.IsStatusNormal)
                                        {
                                            if(purpIDs.Contains(line.PurposeID))
                                            {
                                                line.Backup();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Pass 2, section mark type. Of the Duct and Pipe entities with a changed purpose,
                // only those for which IsDuct() returns true are backed up.
                if (purposeAttribute != null && purposeAttribute.Count > 0)
                {                   
                    purpIDs = new List<uint>();
                    foreach (DbEntity dbEntity in purposeEnts.Values)
                    {
                        if (purposeAttribute.ContainsKey(dbEntity.ID))
                        {
                            if (!purposeAttribute[dbEntity.ID].IsSameSectionMarkType(dbEntity))
                            {
                                purpIDs.Add(dbEntity.ID);
                            }
                        }
                    }

                    if (purpIDs.Count > 0)
                    {
                        DbEntities ducts = FindEntities(typeof(Duct));
                        ducts.Add(FindEntities(typeof(Pipe)));
                        FacilityEntity fe;
                        foreach (DbEntity item in ducts.Values)
                        {
                            fe = item as FacilityEntity;
                            if (fe != null && fe.IsDuct())
                            {
                                if (purpIDs.Contains(fe.PurposeID))
                                {
                                    fe.Backup();
                                }
                            }
                        }
                    }
                }

                // Pass 3, purpose code. The replacement itself is handed to
                // Container.ReplacePurposeMake, together with all SingleLine and StandPipeLance
                // entities and the changed IDs.
                if (purposeAttribute != null && purposeAttribute.Count > 0)
                {
                    purpIDs = new List<uint>();
                    foreach (DbEntity dbEntity in purposeEnts.Values)
                    {
                        if (purposeAttribute.ContainsKey(dbEntity.ID))
                        {
                            if (!purposeAttribute[dbEntity.ID].IsSameCode(dbEntity))
                            {
                                purpIDs.Add(dbEntity.ID);
                            }
                        }
                    }

                    if (purpIDs.Count > 0)
                    {
                        DbEntities replacedEnts = new DbEntities();
                        replacedEnts.Add(FindEntities(typeof(SingleLine)));
                        replacedEnts.Add(FindEntities(typeof(StandPipeLance)));
                        Container.ReplacePurposeMake(purposeEnts, replacedEnts, purpIDs);
                    }
                }

                //断熱材作成判定
                if (purposeAttribute != null && purposeAttribute.Count > 0)
                {
                    purpIDs = new List<uint>();
                    foreach (DbEntity dbEntity in purposeEnts.Values)
                    {
                        if (purposeAttribute.ContainsKey(dbEntity.ID))
                        {
                            if (!purposeAttribute[dbEntity.ID].IsSameIsAddThermalInsulationThickness(dbEntity))
                            {
                                purpIDs.Add(dbEntity.ID);
                            }
                            else if (!purposeAttribute[dbEntity.ID].IsSamePipeThermalInsulationThicknessDic(dbEntity))
                            {
                                purpIDs.Add(dbEntity.ID);
                            }
                            else if (!purposeAttribute[dbEntity.ID].IsSameOverSizePipeThermalInsulationThickness(dbEntity))
                            {
                                purpIDs.Add(dbEntity.ID);
                            }
                            else if (!purposeAttribute[dbEntity.ID].IsSameDuctThermalInsulationThicknessDic(dbEntity))
                            {
                                purpIDs.Add(dbEntity.ID);
                            }
                            else if (!purposeAttribute[dbEntity.ID].IsSameOverSizeDuctThermalInsulationThickness(dbEntity))
                            {
                                purpIDs.Add(dbEntity.ID);
                            }
                        }
                    }
                    if (purpIDs.Count > 0)
                    {
                        DbEntities dbEntemps = new DbEntities();
                        // All entities are scanned, but SingleLine is excluded by an exact type
                        // comparison, so subclasses of SingleLine still pass. Only facility
                        // entities with IsAutoInsulation set are backed up.
                        dbEntemps.Add(FindEntities());
                        FacilityEntity facilityEntity;
                        foreach (DbEntity item in dbEntemps.Values)
                        {
                            if (typeof(SingleLine) != item.GetType())
                            {
                                facilityEntity = item as FacilityEntity;
                                if (facilityEntity != null)
                                {
                                    if (purpIDs.Contains(facilityEntity.PurposeID))
                                    {
                                        if (facilityEntity.IsAutoInsulation)
                                        {
                                            facilityEntity.Backup();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Walks only the keys of the current Settings and stops at the first one whose value
        /// differs from the snapshot. A single difference is enough to mark every document's drawn
        /// entities for update.
        /// </summary>
        private void ReplaceSettings( SettingsProvider CloneSettings)
        {
            bool bolUpdate = false;
            foreach (string key in Settings.Keys)
            {
                if (CloneSettings[key] != Settings[key])
                {
                    bolUpdate = true;
                    break;
                }
            }
            if (bolUpdate)
            {
                Application.MainForm.SetUpdateDrawEntityAllDocument();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reverts Settings to the snapshot. Keys that are absent from the snapshot are removed,
        /// and keys whose values differ are set back. Only keys present in the current Settings are
        /// visited.
        /// </summary>
        private void CancelSettings(SettingsProvider CloneSettings)
        {
            // The keys are collected first and applied after the loop, so Settings is not changed
            // while its Keys are being enumerated.
            List<string> keyDel = new List<string>();
            List<string> keySet = new List<string>();
            foreach (string key in Settings.Keys)
            {
                if (!CloneSettings.ContainsKey(key))
                {
                    keyDel.Add(key);
                }
                else
                {
                    if (CloneSettings[key] != Settings[key])
                    {
                        keySet.Add(key);
                    }
                }
            }

            if ((keyDel != null) && (keyDel.Count > 0))
            {
                foreach (string key in keyDel)
                {
                    Settings.Remove(key);
                }
            }
            if ((keySet != null) && (keySet.Count > 0))
            {
                foreach (string key in keySet)
                {
                    Settings[key] = CloneSettings[key];
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Taken in OnStart before the dialog is shown, and passed later to ReplaceSettings (OK) or
        /// CancelSettings (Cancel).
        /// </summary>
        private SettingsProvider CloneSettings()
        {
            SettingsProvider sp = Settings.Clone();
            GC.KeepAlive(this);
            return sp;
        }

        /// <summary>
        /// Collects the distinct IDs of purposes in edit status, then backs up every linked
        /// facility entity that uses one of them.
        /// </summary>
        private void SetNotifyUpdatePurpose(DbEntities purposes)
        {
            UInt32Collection purpIDs = new UInt32Collection();
            foreach (DbEntity dbEntity in purposes)
            {
                if (dbEntity.IsStatusEdit && !purpIDs.Contains(dbEntity.ID))
                {
                    purpIDs.Add(dbEntity.ID);
                }
            }

            if (purpIDs.Count > 0)
            {
                foreach (FacilityEntity entity in get_Entities(typeof(FacilityEntity)))
                {
                    if (purpIDs.Contains(entity.PurposeID))
                    {
                        //バックアップしなくはならない（用途が変わったことを通知するため）
                        if (entity.IsLinked())
                        {
                            entity.Backup();
                        }

                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// The return value is marshalled as a one-byte bool. The selection is cleared and the
        /// command always accepts initialisation.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();
            GC.KeepAlive(this);
            return true;
        }
        public override void OnStart()
        {
            // The debug switch named here turns on rubber colour display for this command.
            if (Application.get_Debug("ラバー色表示"))
            {
                RubberColorInRubberEntities = true;
            }

            dialog = new PurposeConfigureDialog(CachePartsSheets, this);
            DbEntities purposeEnts;
            DocumentSettings ds;
            SettingsProvider new_sp;
            PartsSubSetOrder subOrder;

            // The purpose display order is built from the application's purpose list and loaded
            // from the document settings before the dialog gets it.
            PurposeOrder purpOrder = new PurposeOrder(Application.PurposeList);
            purpOrder.Load(DocumentSettings);
            dialog.PurposeOrder = purpOrder;

            CreateElectricMaterials();

            // The attribute and settings snapshots are taken before the event handlers are
            // attached and the dialog is shown, so they hold the state from before any edit.
            purposeEnts = FindEntities(typeof(Purpose));
            SetJointMake(purposeEnts);
            SettingsProvider olds = CloneSettings();

            subOrder = new PartsSubSetOrder();
            subOrder.Load(DocumentSettings);
            dialog.PartsSubSetOrder = subOrder;

            // From here on, dialog actions create and delete Purpose entities directly through
            // CreatePurpose and DeletePurpose.
            dialog.CreatePurpose += new PurposeConfigureDialog.CreatePurposeEventHandler(CreatePurpose);
            dialog.DeletePurposeEvent += new PurposeConfigureDialog.DeletePurposeEventHandler(DeletePurpose);

            SetPurposeConfigure(purposeEnts);
            // On OK the order is: save the purpose order, back up the affected entities
            // (ReplaceJointMake, SetNotifyUpdatePurpose), flush the updates, then check the
            // settings. On Cancel the pending updates are cancelled before the settings are
            // restored.
            if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                // If there is no DocumentSettings entity, the purpose order is not saved. The
                // settings are read, changed by Save and then assigned back to the entity.
                ds = GetDocumentSettingsEntity();
                if (ds != null)
                {
                    new_sp = ds.Settings;
                    dialog.PurposeOrder.Save(new_sp);
                    ds.Settings = new_sp;
                }
                //目地や断熱材が編集された場合、用途に連動する図形も更新する
                ReplaceJointMake(purposeEnts);
                SetNotifyUpdatePurpose(purposeEnts);
                FlushUpdateEntities();
                ReplaceSettings(olds);
            }
            else
            {
                CancelUpdateEntities();
                CancelSettings(olds);
            }
            // Reached on both branches, so the command ends whatever the dialog result.
            CommandEnd();

        }
        public override void OnEnd()
        {
        }

        /// <summary>
        /// PurposeConfigureDialog.CreatePurposeイベントハンドラ
        /// </summary>
        /// <param name="e">PurposeConfigureDialog.PurposeArg </param>
        public void CreatePurpose(PurposeConfigureDialog.PurposeArg e)
        {
            // Creates the Purpose entity, hands it to the event argument and adds it to the dialog
            // with the flag set to true.
            DbEntity entity = CreateEntity(typeof(Purpose));
            e.SetPurpose((Purpose)entity);
            dialog.AddPurpose((Purpose)entity,true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// PurposeConfigureDialog.DeletePurposeEventイベントハンドラ
        /// </summary>
        /// <param name="id">削除する用途のID</param>
        public void DeletePurpose(uint id)
        {
            // An ID with no matching entity is ignored.
            DbEntity entity = FindEntity(id);
            if (entity != null) entity.Delete();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 用途設定ダイアログに用途を設定する
        /// </summary>
        public void SetPurposeConfigure(DbEntities purposeEnts)
        {
            // Rebuilds the dialog contents from scratch. When purposeEnts is null, all Purpose
            // entities are looked up instead.
            dialog.Clear();

            DbEntities subsets = FindEntities(typeof(PartsSubSet));
            if (subsets != null)
            {
                foreach (DbEntity entity in subsets.Values)
                {
                    dialog.AddPartsSubSet((PartsSubSet)entity);
                }
            }

            dialog.Colors = Colors;

            dialog.Widths = Widths;
            dialog.Patterns = Patterns;
            // purpIDs starts as every listed purpose ID and is then consumed by the container
            // check below.
            List<uint> purpIDs = new List<uint>();
            DbEntities purps = purposeEnts;
            if (purposeEnts == null)
            {
                purps = FindEntities(typeof(Purpose));
            }
            if (purps != null)
            {
                dialog.AddPurpose(purps, null, false);
                foreach (DbEntity purp in purps.Values)
                {
                    purpIDs.Add(purp.ID);
                }
            }

            UInt32Collection purposesByContainer = new UInt32Collection();
            DbEntities containers = FindEntities(typeof(Container));
            if (containers != null)
            {
                Container container;
                foreach (DbEntity entity in containers.Values)
                {
                    container = (Container)entity;
                    // A used ID is removed, and i steps back so that the element shifted into
                    // index i is checked next. Example: with [3,5,8] and a container that uses 5,
                    // index 1 is removed, i returns to 0 and the next step checks 8. Each ID
                    // therefore enters purposesByContainer at most once, even if several
                    // containers use it.
                    for (int i = 0; i < purpIDs.Count; i++)
                    {
                        if (container.IsPurposeUsed(purpIDs[i]))
                        {
                            purposesByContainer.Add(purpIDs[i]);
                            purpIDs.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }


            UInt32Collection usedPurposeByLayer = new UInt32Collection();
            DbEntities layers = FindEntities(typeof(Layer));
            if (layers != null)
            {
                Layer layer;
                foreach (DbEntity entity in layers.Values)
                {
                    layer = (Layer)entity;
                    // Layers with PurposeID 0 are skipped, and each remaining purpose ID is
                    // recorded once.
                    if (layer.PurposeID != 0)
                    {
                        if (!usedPurposeByLayer.Contains(layer.PurposeID))
                        {
                            usedPurposeByLayer.Add(layer.PurposeID);
                        }
                    }
                }
            }

            dialog.UsedPurposeByContainer = purposesByContainer;
            dialog.UsedPurposeByLayer = usedPurposeByLayer;
            // The usage lists are assigned before SetButtonEnabled is called.
            dialog.SetButtonEnabled();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 用途と、用途が参照している材料・線種を取り込みます。
        /// </summary>
        public void Import(PurposeInfos infos, PurposeOrder purposeOrder, PartsSubSetInfos subsetInfos, ValleLia.Tools.CustomPatterns customPatterns, [MarshalAs(UnmanagedType.U1)] bool overWrite)
        {
            // Existing subsets and purposes are indexed by name. If two share a name, the later
            // one in enumeration wins.
            DbEntities ents = FindEntities(typeof(PartsSubSet));
            Dictionary<string, PartsSubSet> dicSubsets = new Dictionary<string, PartsSubSet>();
            foreach (DbEntity entity in ents.Values)
            {
                PartsSubSet subset = entity as PartsSubSet;
                if (subset != null)
                {
                    dicSubsets[subset.Name] = subset;
                }
            }

            DbEntities entpurps = FindEntities(typeof(Purpose));
            Dictionary<string, Purpose> dicPurposes = new Dictionary<string, Purpose>();
            foreach (DbEntity entity in entpurps.Values)
            {
                Purpose purpose = entity as Purpose;
                if (purpose != null)
                {
                    dicPurposes[purpose.Name] = purpose;
                }
            }

            // Works on a copy of the document's custom patterns. The copy is written back to the
            // CustomPatterns entity only if a pattern was added.
            ValleLia.Tools.CustomPatterns customPatterns1 = new ValleLia.Tools.CustomPatterns();
            customPatterns1.Copy(Patterns.CustomPatterns);

            DbEntities newents = new DbEntities();

            StringCollection names = new StringCollection();
            StringCollection addedSubsetNames = new StringCollection();
            StringCollection addedPatternNames = new StringCollection();

            // For each incoming purpose name there are three cases. An existing purpose is updated
            // only when overWrite is true and is otherwise left alone. A new name creates a
            // Purpose entity and is recorded in names and newents.
            foreach (string key in infos.Infos.Keys)
            {
                Purpose newpurpose;
                if (dicPurposes.ContainsKey(key))
                {
                    if (overWrite)
                    {
                        PurposeInfo info;

                        info = infos.Infos[key];
                        dicPurposes[key].SetPurposeInfo(info);

                        // A subset name that is not in the document yet is created from
                        // subsetInfos, registered under that name, added to the dialog and listed
                        // for the message.
                        if (!dicSubsets.ContainsKey(infos.Infos[key].SubSetName))
                        {
                            PartsSubSet subset = (PartsSubSet)CreateEntity(typeof(PartsSubSet));
                            var subsetName = infos.Infos[key].SubSetName;
                            subset.SetPartsSubSetInfo(subsetInfos.Infos[subsetName]);
                            dicSubsets[infos.Infos[key].SubSetName] = subset;
                            dialog.AddPartsSubSet(subset);
                            addedSubsetNames.Add(subset.Name);
                        }
                        var subsetName1 = infos.Infos[key].SubSetName;
                        dicPurposes[key].SubSetID = dicSubsets[subsetName1].ID;

                        // Custom pen patterns are remapped by name into the working copy. Find
                        // returning 0 means the name was not found, so the pattern is added and
                        // listed. If the incoming pattern set lacks the number, the purpose's
                        // pattern becomes 0. Non-custom patterns keep the value set by
                        // SetPurposeInfo.
                        if (ValleLia.Tools.CustomPatterns.IsCustomPattern(infos.Infos[key].SinglePenPattern))
                        {
                            short custompattern = infos.Infos[key].SinglePenPattern;
                            if ((customPatterns != null) && customPatterns.Contains(custompattern))
                            {
                                short nPattern = customPatterns1.Find(customPatterns[custompattern].Name);
                                if (nPattern == 0)
                                {
                                    float[] pattern = customPatterns[custompattern].Pattern;
                                    nPattern = customPatterns1.Add(customPatterns[custompattern].Name, pattern);
                                    addedPatternNames.Add(customPatterns1[nPattern].Name);
                                }
                                dicPurposes[key].SinglePenPattern = nPattern;
                            }
                            else
                            {
                                dicPurposes[key].SinglePenPattern = 0;
                            }
                        }
                    }
                }
                else
                {
                    // Created entities go into dicPurposes straight away, so a repeated key cannot
                    // create a second purpose.
                    newpurpose = (Purpose)CreateEntity(typeof(Purpose));
                    newpurpose.SetPurposeInfo(infos.Infos[key]);
                    newents.Add(newpurpose);
                    names.Add(key);
                    dicPurposes[key] = newpurpose;

                    if (!dicSubsets.ContainsKey(infos.Infos[key].SubSetName))
                    {
                        PartsSubSet subset = (PartsSubSet)CreateEntity(typeof(PartsSubSet));
                        var subsetName1 = infos.Infos[key].SubSetName;
                        subset.SetPartsSubSetInfo(subsetInfos.Infos[subsetName1]);
                        dicSubsets[infos.Infos[key].SubSetName] = subset;
                        dialog.AddPartsSubSet(subset);
                        addedSubsetNames.Add(subset.Name);
                    }
                    newpurpose.SubSetID = dicSubsets[infos.Infos[key].SubSetName].ID;

                    if (ValleLia.Tools.CustomPatterns.IsCustomPattern(infos.Infos[key].SinglePenPattern))
                    {
                        short custompattern = infos.Infos[key].SinglePenPattern;
                        if ((customPatterns != null) && customPatterns.Contains(custompattern))
                        {
                            short nPattern = customPatterns1.Find(customPatterns[custompattern].Name);
                            if (nPattern == 0)
                            {
                                float[] pattern = customPatterns[custompattern].Pattern;
                                nPattern = customPatterns1.Add(customPatterns[custompattern].Name, pattern);
                                addedPatternNames.Add(customPatterns1[nPattern].Name);
                            }
                            dicPurposes[key].SinglePenPattern = nPattern;
                        }
                        else
                        {
                            dicPurposes[key].SinglePenPattern = 0;
                        }
                    }
                }
            }

            // The merged order has three parts. First the current dialog order without the newly
            // created names, then the imported order's entries that are not yet present, then any
            // new names still missing. Example: current [A,B], new [C], imported [C,B,D] gives
            // [A,B] and then [A,B,C,D]. When purposeOrder is null, AddPurpose receives a null
            // order.
            PurposeOrder newPurposeOrder = null;
            if (purposeOrder != null)
            {
                newPurposeOrder = new PurposeOrder(Application.PurposeList);
                PurposeOrder pOrder = dialog.PurposeOrder.Clone();
                for (int i = 0; i < pOrder.Count; i++)
                {
                    if (!names.Contains(pOrder[i]))
                    {
                        newPurposeOrder.Add(pOrder[i]);
                    }
                }
                for (int i = 0; i < purposeOrder.Count; i++)
                {
                    if (!newPurposeOrder.Contains(purposeOrder[i]))
                    {
                        newPurposeOrder.Add(purposeOrder[i]);
                    }
                }
                for (int i = 0; i < names.Count; i++)
                {
                    if (!newPurposeOrder.Contains(names[i]))
                    {
                        newPurposeOrder.Add(names[i]);
                    }
                }
            }

            if (addedPatternNames.Count > 0)
            {
                // The CustomPatterns entity is created if the document has none, and then receives
                // the whole working copy.
                ValleLia.Entities.Drawing.CustomPatterns cPatterns = (ValleLia.Entities.Drawing.CustomPatterns)FindEntity(typeof(ValleLia.Entities.Drawing.CustomPatterns));
                if (cPatterns == null)
                {
                    cPatterns = (ValleLia.Entities.Drawing.CustomPatterns)CreateEntity(typeof(ValleLia.Entities.Drawing.CustomPatterns));
                }
                cPatterns.Set(customPatterns1);
            }

            if (addedSubsetNames.Count > 0 || addedPatternNames.Count > 0)
            {
                string message;


                // The heading names materials, line types or both, joined by ・. Each following
                // section lists its names separated by 、, with a line break after each section.
                // Example: subset X and patterns P and Q give the sections [材料] X and [線種] P、Q.
                string addItml = null;
                if (addedSubsetNames.Count > 0)
                {
                    addItml = $"{addItml}材料";
                }
                if (addedSubsetNames.Count > 0 && addedPatternNames.Count > 0)
                {
                    addItml = $"{addItml}・";
                }
                if (addedPatternNames.Count > 0)
                {
                     addItml=$"{addItml}線種";
                }
                message = $"用途が参照している{addItml}を追加しました。\n";

                if (addedSubsetNames.Count > 0)
                {
                    message += "[材料]\n";
                    for (int i = 0; i < addedSubsetNames.Count; i++)
                    {
                        message += addedSubsetNames[i];
                        if (i != addedSubsetNames.Count - 1)
                        {
                            message += "、";
                        }
                    }
                    message += "\n";
                }
                
                if (addedPatternNames.Count > 0)
                {
                    message += "[線種]\n";
                    for (int i = 0; i < addedPatternNames.Count; i++)
                    {
                        message += addedPatternNames[i];
                        if (i != addedPatternNames.Count - 1)
                        {
                            message += "、";
                        }
                    }
                    message += "\n";
                }
                ValleLia.Application.MessageBox.ShowInformation(message);
            }

            // Only newly created purposes are added to the dialog. Overwritten purposes were
            // changed in place and are already listed.
            if (newents.Count > 0)
            {
                dialog.AddPurpose(newents, newPurposeOrder, false);
            }

            GC.KeepAlive(this);
        }
    }
}
