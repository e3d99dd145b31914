/*
 * Writes and reads a database's temporary recovery records and its settings. AppendTemporary turns
 * the pending change set in temporaryIDs into one TemporaryEntities record, appends it to a file
 * and empties the set. LoadTemporary reads another document's records, applies those for shared
 * entity IDs, and passes what it changed back through temporaryIDs and AppendTemporary.
 * UpdateSettings and AcquireSettings move database state into and out of the settings provider.
 * OptimizeSettings and CreateDocumentInformation shape that data for a target file version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Web;
using CachedPartsSheet = ValleLia.Databases.PartsSheet;

namespace ValleLia.Databases
{
    public partial class Database
    {
        /// <summary>
        /// Snapshots the pending changes in temporaryIDs into one TemporaryEntities record and
        /// appends it to filename, so repeated calls build a sequence of records that LoadTemporary
        /// reads back in order. Both of its paths return true; a failure to open or save the file
        /// surfaces as an exception.
        /// </summary>
        public bool AppendTemporary(string filename)
        {
            // With nothing pending, nothing is written and the file is left untouched.
            if (temporaryIDs.IsEmpty) return true;

            var temporary = new TemporaryEntities();
            // The entity counter, current layout and document identity go into every record,
            // whether or not the settings below are included.
            temporary.NewEntityID = newEntityID;
            temporary.CurrentLayoutID = this.CurrentLayoutID;
            temporary.DocumentGUID = documentGUID;
            temporary.DocumentRevisionGUID = documentRevisionGUID;

            // Each setting object goes into the record only when its pending flag is set;
            // otherwise this method leaves the record's field unassigned.
            if (temporaryIDs.Settings)
            {
                temporary.Settings = settings;
            }

            if (temporaryIDs.ExternalReferenceSetting)
            {
                temporary.ExternalReferenceSetting = externalReferenceSetting;
            }

            if (temporaryIDs.InfiPointsSetting)
            {
                temporary.InfiPointsSetting = infiPointsSetting;
            }

            if (temporaryIDs.MovieScenes)
            {
                temporary.MovieScenes = movieScenes;
            }

            if (temporaryIDs.Scenes)
            {
                temporary.Scenes = scenes;
            }

            if (temporaryIDs.Calculations)
            {
                temporary.Calculations = calculations;
            }

            // These four values come from the pending set itself, not from the database's fields.
            temporary.UpdateFrameExternalReferenceSetting = temporaryIDs.UpdateFrameExternalReferenceSetting;
            temporary.ReloadFrameExternalReferenceDatabases = temporaryIDs.ReloadFrameExternalReferenceDatabases;
            temporary.PDFDocuments = temporaryIDs.PDFDocuments;
            temporary.EmbeddedImagesInfo = temporaryIDs.EmbeddedImagesInfo;

            // Deleted IDs are stored as bare IDs, with no entity lookup.
            foreach (uint id in temporaryIDs.DeleteIDs) temporary.AddDeleteID(id);
            // An updated ID whose entity can no longer be found is skipped without notice; the
            // container and save lists below do the same.
            foreach (uint id in temporaryIDs.UpdateIDs)
            {
                var entity = entities.Find(id);
                if (entity != null) temporary.AddEntity(entity);
            }
            // For these IDs only the entity-to-container pairing is recorded, not the entity
            // itself.
            foreach (uint id in temporaryIDs.ContainerUpdateIDs)
            {
                var entity = entities.Find(id);
                if (entity != null)
                {
                    uint entityID = entity.id;
                    uint containerID = entity.GetContainerID();
                    temporary.AddContainerID(entityID, containerID);
                }
            }
            foreach (uint id in temporaryIDs.SaveTemporaryIDs)
            {
                var entity = entities.Find(id);
                if (entity != null) temporary.AddEntity(entity);
            }

            // Each full parts ID names a sheet, item, folder and optional revision. The record
            // gets a pruned copy of the sheet that holds only the referenced items; sheets and
            // folders are created once and reused by later IDs.
            if (temporaryIDs.PartsFullIDs.Count > 0)
            {
                temporary.PartsSheets = new PartsSheets();

                foreach (string uName in temporaryIDs.PartsFullIDs)
                {
                    string sheetID = null, itemID = null, folderID = null, revisionID = null;

                    // The ID is split on backslashes, with part 0 as the prefix. "GUID\S\I\F\R"
                    // gives sheet S, item I, folder F and revision R, and a shorter ID leaves the
                    // trailing parts null. An ID that does not start with "GUID" leaves all four
                    // null.
                    if (!string.IsNullOrEmpty(uName) && uName.StartsWith("GUID"))
                    {
                        string[] u = uName.Split('\\');
                        if (u != null)
                        {
                            int n = u.Length;
                            if (n > 1) sheetID = u[1];
                            if (n > 2) itemID = u[2];
                            if (n > 3) folderID = u[3];
                            if (n > 4) revisionID = u[4];
                        }
                    }

                    // When a revision is given, the sheet cached under the bare ID is used only if
                    // its SheetRevisionID matches. Otherwise the cache entry keyed by sheet ID
                    // plus revision is tried. A sheet or item missing from the cache drops that
                    // ID.
                    CachedPartsSheet cachedSheet = CachePartsSheets.GetPartsSheet(sheetID);
                    if (revisionID != null)
                    {
                        if (cachedSheet != null && revisionID != cachedSheet.SheetRevisionID) cachedSheet = null;
                        if (cachedSheet == null) cachedSheet = CachePartsSheets.GetPartsSheet(sheetID + revisionID);
                    }
                    if (cachedSheet == null) continue;

                    PartsItem cachedItem = cachedSheet.GetPartsItem(itemID, folderID);
                    if (cachedItem == null) continue;

                    //sheetが存在するかチェック
                    PartsSheet sheet = null;
                    // Sheets are keyed by the item's SheetID alone when no revision was given, and
                    // by SheetID plus revision otherwise. The same sheet at two revisions
                    // therefore becomes two entries, and the second Add argument follows that
                    // choice.
                    if (revisionID == null)
                    {
                        if (!temporary.PartsSheets.ContainsSheet(cachedItem.SheetID))
                        {
                            CachedPartsSheet cachedParentSheet = new CachedPartsSheet();
                            cachedParentSheet.Copy(cachedItem.ParentSheet, false);
                            temporary.PartsSheets.Add(cachedParentSheet, false);
                        }
                        sheet = temporary.PartsSheets.GetPartsSheet(cachedItem.SheetID);
                    }
                    else
                    {
                        if (!temporary.PartsSheets.ContainsSheet(cachedItem.SheetID + revisionID))
                        {
                            CachedPartsSheet cachedParentSheet = new CachedPartsSheet();
                            cachedParentSheet.Copy(cachedItem.ParentSheet, false);
                            temporary.PartsSheets.Add(cachedParentSheet, true);
                        }
                        sheet = temporary.PartsSheets.GetPartsSheet(cachedItem.SheetID + revisionID);
                    }

                    // The folder and then the item are added only if absent, so a repeated full ID
                    // puts the item in once.
                    PartsFolder folder = null;
                    if (!sheet.ContainsFolder(cachedItem.FolderID))
                    {
                        PartsFolder cachedFolder = new PartsFolder();
                        cachedFolder.Copy(cachedItem.ParentFolder, false);
                        sheet.Add(cachedFolder);
                    }
                    folder = sheet.GetPartsFolder(cachedItem.FolderID);

                    if (!folder.IsSetItem(cachedItem.ItemID))
                    {
                        PartsItem item = new PartsItem();
                        item.Copy(cachedItem);
                        folder.Add(item);
                    }
                }
            }

            // The pending set is emptied before the file is opened, so the next call starts from
            // changes made after this snapshot.
            temporaryIDs.Clear();

            // The stream is closed in finally even when Save throws. FileMode.Append creates the
            // file if it does not exist.
            Stream strm = null;
            try
            {
                strm = File.Open(filename, FileMode.Append);
                temporary.Save(strm);
            }
            finally
            {
                if (strm != null) strm.Close();
            }

            return true;
        }

        /// <summary>
        /// Merges the shared (worksharing) document's temporary records into this drawing, limited
        /// to the shared entity IDs: in record order the entities a record holds replace (or join)
        /// this drawing's, those it deletes leave, and recorded containers are set again. What came
        /// in is then appended to this drawing's own temporary file, so its recovery holds it too.
        /// A missing shared file or an empty ID list changes nothing.
        /// </summary>
        public void LoadTemporary(string temporaryFileName, string worksharingTemporaryFileName, UInt32Collection sharingEntityIDs)
        {
            if (string.IsNullOrEmpty(worksharingTemporaryFileName) || !File.Exists(worksharingTemporaryFileName) || sharingEntityIDs == null || sharingEntityIDs.Count == 0)
            {
                return;
            }

            // merged collects what this call changes: removed, updated (backup) and added
            // entities, plus container IDs. It drives the events fired afterwards and then becomes
            // the new pending set.
            var merged = new BackupDbEntities();
            // The other document keeps appending to its file, so it is read shared.
            using (Stream stream = File.Open(worksharingTemporaryFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The loop ends only when the position reaches the length, so it depends on each
                // Load advancing through the stream.
                while (stream.Position < stream.Length)
                {
                    var record = new TemporaryEntities();
                    record.Load(stream);

                    // Within one record, deletions are applied before entity updates and container
                    // IDs. IDs outside sharingEntityIDs, and IDs with no entity here, are ignored.
                    foreach (uint id in record.DeleteIDs)
                    {
                        if (!sharingEntityIDs.Contains(id))
                        {
                            continue;
                        }
                        DbEntity entity = this.entities.Find(id);
                        if (entity == null)
                        {
                            continue;
                        }
                        this.entities.Remove(id);
                        this.rubberEntities.Remove(id);
                        entity.status = EntityStatus.Delete;
                        // An entity deleted after an earlier record added or updated it ends up
                        // only in the removed list.
                        merged.AddEntities.Remove(id);
                        merged.BackupEntities.Remove(id);
                        merged.RemoveEntities.Add(entity);
                    }

                    foreach (DbEntity read in record.Entities.Values)
                    {
                        if (!sharingEntityIDs.Contains(read.id))
                        {
                            continue;
                        }
                        DbEntity entity = this.entities.Find(read.id);
                        if (entity != null)
                        {
                            this.rubberEntities.Remove(entity.id);
                            // While it copies, the entity counts as being edited, so no backup opens.
                            entity.status = EntityStatus.Edit;
                            entity.Copy(read, DbEntity.CopyHiddenLinesMode.Move);
                            entity.backup = null;
                            entity.status = EntityStatus.Normal;
                            // An entity that arrived as new earlier in this merge stays in the
                            // added list and is not also listed as updated.
                            if (!merged.AddEntities.Contains(entity.id))
                            {
                                merged.BackupEntities.Add(entity);
                            }
                        }
                        else
                        {
                            // With no local entity, the record's own object is adopted into this
                            // database. Dropping its ID from the removed list turns a delete
                            // followed by an add within the merge into a plain add.
                            read.database = this;
                            read.status = EntityStatus.Normal;
                            read.backup = null;
                            this.entities.Add(read);
                            merged.RemoveEntities.Remove(read.id);
                            merged.AddEntities.Add(read);
                        }
                    }

                    foreach (KeyValuePair<uint, uint> pair in record.ContainerIDs)
                    {
                        if (!sharingEntityIDs.Contains(pair.Key))
                        {
                            continue;
                        }
                        DbEntity entity = this.entities.Find(pair.Key);
                        if (entity != null)
                        {
                            entity.RestoreContainerID(pair.Value);
                            // The indexer keeps the last container ID seen for an entity across
                            // all records.
                            merged.ContainerIDs[pair.Key] = pair.Value;
                        }
                    }
                }
            }

            // Nothing from the shared file touched this drawing, so no events fire and nothing is
            // appended.
            if (merged.Empty)
            {
                return;
            }

            // Events fire in the order remove, restore, add.
            DbEntity.RemoveToDatabaseEventEntities(merged.RemoveEntities, DbEntity.DatabaseEventArg.Restore);
            DbEntity.RestoreToDatabaseEventEntities(merged.BackupEntities, DbEntity.DatabaseEventArg.Restore, false);
            DbEntity.AddToDatabaseEventEntities(merged.AddEntities, DbEntity.DatabaseEventArg.Restore);

            // The merge becomes the pending set, which AppendTemporary writes and clears. Without
            // a temporary file name it stays pending for a later append.
            this.temporaryIDs.Add(merged);
            if (!string.IsNullOrEmpty(temporaryFileName))
            {
                AppendTemporary(temporaryFileName);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Drops the pending changes without writing them, so the next AppendTemporary records only
        /// later changes.
        /// </summary>
        public void ClearAppendTemporary()
        {
            temporaryIDs.Clear();
        }

        /// <summary>
        /// Builds a plain-text report and hands it to the main form. The report holds the type,
        /// then for a given file its path, size and last write time, then one line per recent user
        /// entry.
        /// </summary>
        public void SendInfo(string type, string filename, SettingsProvider settings)
        {
            string s = type + "\n";
            if (filename != null)
            {
                s += filename + "\n";
                // File errors are swallowed so the report is still sent, only without size and
                // time.
                try
                {
                    if (File.Exists(filename))
                    {
                        FileInfo file = new FileInfo(filename);
                        // The size uses thousands grouping in the current culture; with comma
                        // grouping, 1234567 becomes "1,234,567".
                        s += file.Length.ToString("#,##0") + "\n";
                        s += file.LastWriteTime.ToString() + "\n";
                    }
                }
                catch (Exception) { }
            }

            s += "\n--- History ---\n";
            for (int i = 0; i < recentUserInfos.Count; i++)
            {
                RecentUserInfo info = recentUserInfos[i];
                // A null entry still yields an empty line, so each list entry keeps its own line.
                if (info != null)
                {
                    s += info.ToString();
                }
                s += "\n";
            }

            Application.MainForm.SendInfo(s);
        }

        /// <summary>
        /// Writes this database's state into the settings provider: IDs, panel state, reference
        /// settings, light distribution data for ents, the visible print layouts and several panel
        /// settings. AcquireSettings reads most of these back, but not the current layout ID or the
        /// print layouts.
        /// </summary>
        protected void UpdateSettings(string filename, string service, DbEntities ents)
        {
            string filepath = null;
            // Without a file name, the reference settings receive a null base path.
            if (!string.IsNullOrEmpty(filename))
            {
                filepath = StringConvert.MakeBasePath(filename);
            }

            string k = "Database.CurrentLayoutID";
            settings.set_UInt32(k, this.CurrentLayoutID);

            settings.set_UInt32("Database.NewEntityID", newEntityID);

            if (document?.RoomSpecificationPanel != null)
            {
                k = "RoomSpecification.ClassificationIndex";
                settings.set_Int32(k, document.RoomSpecificationPanel.ClassificationSelectedIndex);
                document.RoomSpecificationPanel.SaveDataGridViewColumnWidth();
            }

            // Reference, point, frame and IFC settings are written only when externalID is 0;
            // AcquireSettings applies the same condition when reading.
            if (externalID == 0)
            {
                externalReferenceSetting.Save(settings, filepath, service);

                infiPointsSetting.Save(settings, filepath, service);

                frameExternalReferenceSetting.Save(settings, filepath, service);

                externalIfcEntitySetting.Save(settings);
            }

            guidExchangeSetting.Save(settings);

            SettingsProvider s = settings;
            // Only the distribution data used by ents is written, or the whole set when ents is
            // null.
            GetUsedLightDistributionDatas(ents).Save(s);

            // id counts only the layouts written, so keys stay contiguous. With three layouts in
            // order whose middle one has TabHide set, the other two become PrintLayout.0.* and
            // PrintLayout.1.*, and PrintLayout.Num is 2. Keys look like "PrintLayout.0.Name".
            int id = 0;
            uint[] order = layoutOrder;
            for (int i = 0; i < order.Length; i++)
            {
                uint v = order[i];
                Layout layout = layouts[v];
                // Null layouts, viewport bars and hidden tabs are left out.
                if (layout != null && !(layout.IsViewportBar || layout.TabHide))
                {
                    string format = ".{0}";

                    k = "PrintLayout." + id + String.Format(format, "ID");
                    settings.set_UInt32(k, layout.ID);

                    k = "PrintLayout." + id + String.Format(format, "PrintMark");
                    settings.set_Int32(k, layout.PrintMark);

                    k = "PrintLayout." + id + String.Format(format, "Name");
                    settings.set_String(k, layout.Name);

                    k = "PrintLayout." + id + String.Format(format, "PaperName");
                    settings.set_String(k, layout.PaperName);

                    k = "PrintLayout." + id + String.Format(format, "Size.Width");
                    settings.set_Double(k, layout.Size.Width);

                    k = "PrintLayout." + id + String.Format(format, "Size.Height");
                    settings.set_Double(k, layout.Size.Height);

                    k = "PrintLayout." + id + String.Format(format, "TabColor");
                    settings.set_UInt32(k, layout.TabColor);

                    k = "PrintLayout." + id + String.Format(format, "TabGroup");
                    settings.set_String(k, layout.TabGroup);

                    id++;
                }
            }
            settings.set_Int32("PrintLayout.Num", id);

            // The update counter restarts at 0 once the state is written.
            updateCount = 0;

            checkModeSetting.Save(settings);

            roomSpecificationDataGridViewSettings.Save(settings);

            if (ShadingPanel != null)
            {
                if (ShadingPanel.ShadingForm.ShowPartsPanel)
                {
                    ShadingPanel.ShadingForm.PartsPanel.UpdateExpand();
                }
            }

            partsOutlineSettings.Save(settings, "PartsOutlineSettings.");
        }

        /// <summary>
        /// Reads back the state UpdateSettings wrote and applies the same externalID rule. filename
        /// is turned into a base path only inside that branch, and the light distribution data is
        /// loaded as a whole.
        /// </summary>
        protected void AcquireSettings(string filename, string service)
        {
            newEntityID = settings.get_UInt32("Database.NewEntityID");

            partsOutlineSettings.Load(settings, "PartsOutlineSettings.");

            checkModeSetting.Load(settings);

            roomSpecificationDataGridViewSettings.Load(settings);

            if (externalID == 0)
            {
                string filepath = StringConvert.MakeBasePath(filename);

                var provider = settings;
                externalReferenceSetting.Load(provider, filepath, service, EmbeddedFilesFolderPath);

                infiPointsSetting.Load(settings, filepath, service);

                frameExternalReferenceSetting.Load(settings, filepath, service);

                externalIfcEntitySetting.Load(settings);
            }

            guidExchangeSetting.Load(settings);

            lpLightDistributionDatas.Load(settings);
        }

        /// <summary>
        /// Returns a clone of settings adjusted for writing a file of the given version; the passed
        /// provider and the document's own objects are left unchanged. Each older-version branch
        /// removes or down-converts data in the clone.
        /// </summary>
        protected SettingsProvider OptimizeSettings(SettingsProvider settings, uint version)
        {
            SettingsProvider optimized = settings.Clone();

            // Below 0x04010000 the entity tree settings are removed entirely. Otherwise the
            // document's optimized tree settings are converted by version band and saved over the
            // clone.
            if (version < 0x04010000)
            {
                EntityTreeSettings.RemoveSettings(optimized);
            }
            else
            {
                if (document != null)
                {
                    var treeSettings = document.GetOptimizedEntityTreeSettings();
                    if (treeSettings != null)
                    {
                        // The bands are tested from the oldest. For version 0x0A000000 the first
                        // test fails and the second passes, so DownConvertTo2024 runs. Versions at
                        // or above 0x0B010000 save the tree settings unconverted.
                        if (version < 0x06000107)
                        {
                            for (int i = 0; i < treeSettings.Count; i++)
                            {
                                var tree = treeSettings.get_ValueList(i);
                                // Parameter keys that contain a comma are dropped: ["A", "B,C"]
                                // becomes ["A"].
                                if (tree.ParamKeys.Count != 0)
                                {
                                    var list = new List<string>();
                                    for (int j = 0; j < tree.ParamKeys.Count; j++)
                                    {
                                        string separator = ",";
                                        if (!tree.ParamKeys[j].Contains(separator))
                                        {
                                            list.Add(tree.ParamKeys[j]);
                                        }
                                    }
                                    tree.ParamKeys.Clear();
                                    tree.ParamKeys.AddRange(list);
                                }
                            }
                        }
                        else if (version < 0x0A010000)
                        {
                            treeSettings.DownConvertTo2024(Application.PropertyInfos);
                        }
                        else if (version < 0x0B010000)
                        {
                            treeSettings.DownConvertTo2025();
                        }

                        treeSettings.Save(optimized, true);
                    }
                }
            }

            if (version < 0x04010000)
            {
                int n = optimized.GetInt32("IlluminanceCalculationListCreate.Count", 0);
                for (int i = 0; i < n; i++)
                {
                    // Keys take the form "IlluminanceCalculationListCreate.0PartsID", with the
                    // index joined straight onto the name.
                    optimized.Remove("IlluminanceCalculationListCreate." + i + "PartsID");
                }
            }

            if (version < 0x0B010000)
            {
                if (document != null && document.CheckModeSetting.CheckProgressManagementColorSettings.Count > 0)
                {
                    // The settings are cloned before DownConvertTo2025 so the document's own
                    // check-mode colors stay in their current form.
                    CheckProgressManagementColorSettings checkProgressManagementColorSettings = document.CheckModeSetting.CheckProgressManagementColorSettings.Clone();
                    checkProgressManagementColorSettings.DownConvertTo2025();
                    checkProgressManagementColorSettings.Save(optimized);
                }
                if (document != null && document.CheckModeSetting.CheckCustomPropertyColorSettings.Count > 0)
                {
                    CheckCustomPropertyColorSettings checkCustomPropertyColorSettings = document.CheckModeSetting.CheckCustomPropertyColorSettings.Clone();
                    checkCustomPropertyColorSettings.DownConvertTo2025();
                    checkCustomPropertyColorSettings.Save(optimized);
                }
            }

            return optimized;
        }

        /// <summary>
        /// Targets the running application's version.
        /// </summary>
        protected SettingsProvider OptimizeSettings(SettingsProvider settings)
        {
            return OptimizeSettings(settings, Application.Info.Version);
        }

        /// <summary>
        /// With null, the shared collection itself is returned, not a copy. Otherwise a new
        /// collection holds only the entries whose keys the given entities report. Empty keys and
        /// keys missing from the shared collection are skipped, and a repeated key is stored once.
        /// </summary>
        LightDistributionDatas GetUsedLightDistributionDatas(DbEntities entities)
        {
            if (entities == null) return lpLightDistributionDatas;

            LightDistributionDatas datas = new LightDistributionDatas();
            foreach (DbEntity entity in entities)
            {
                string key = entity.GetLpKey();
                if (string.IsNullOrEmpty(key)) continue;

                if (lpLightDistributionDatas.ContainsKey(key))
                {
                    datas[key] = lpLightDistributionDatas[key];
                }
            }

            return datas;
        }


        /// <summary>
        /// True only when the academic option is on and the extension is ".areb" in any letter
        /// case, e.g. "Plan.AREB". A null or empty name gives false.
        /// </summary>
        bool IsSaveAsAcademicStyle(string filename)
        {
            if (Application.Info.AcademicOption && !string.IsNullOrEmpty(filename) && Path.GetExtension(filename).ToLowerInvariant() == ".areb")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a DocumentInformation holding product, version, floor height setting, and the
        /// layouts with their viewports. Returns null for versions below 0x05020002.
        /// </summary>
        DocumentInformation CreateDocumentInformation(string product, uint version)
        {
            if (version < 0x05020002) return null;

            var layoutList = new List<DocumentInformation.Layout>();
            uint[] order = layoutOrder;
            for (int i = 0; i < order.Length; i++)
            {
                uint v = order[i];
                Layout layout = layouts[v];
                // Viewport bars are skipped but hidden tabs are kept with their TabHide flag,
                // unlike the print layout settings written by UpdateSettings.
                if (layout != null && !layout.IsViewportBar)
                {
                    DocumentInformation.Layout documentLayout = new DocumentInformation.Layout();
                    documentLayout.ID = layout.ID;
                    documentLayout.Name = layout.Name;
                    documentLayout.Size = layout.Size;
                    documentLayout.PaperName = layout.PaperName;
                    documentLayout.PrintMark = layout.PrintMark;
                    documentLayout.TabColor = layout.TabColor;
                    documentLayout.TabGroup = layout.TabGroup;
                    documentLayout.TabHide = layout.TabHide;

                    // The array has one slot per viewport and is empty for a layout with none.
                    documentLayout.Viewports = new DocumentInformation.Viewport[layout.ViewportList.Count];
                    for (int j = 0; j < layout.ViewportList.Count; j++)
                    {
                        documentLayout.Viewports[j] = new DocumentInformation.Viewport();
                        documentLayout.Viewports[j].ID = layout.ViewportList[j].ID;
                        documentLayout.Viewports[j].Name = layout.ViewportList[j].Name;
                        documentLayout.Viewports[j].Title = layout.ViewportList[j].Title;
                        documentLayout.Viewports[j].View = layout.ViewportList[j].View;
                        documentLayout.Viewports[j].Scale = layout.ViewportList[j].Scale;
                        documentLayout.Viewports[j].Range = layout.ViewportList[j].Range;
                    }

                    layoutList.Add(documentLayout);
                }
            }

            DocumentInformation documentInformation = new DocumentInformation();
            documentInformation.Product = product;
            documentInformation.Version = version;
            documentInformation.FloorHeightSetting = floorHeightSetting;
            documentInformation.Layouts = layoutList.ToArray();

            return documentInformation;
        }

    }
}
