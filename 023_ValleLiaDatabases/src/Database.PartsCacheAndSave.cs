/*
 * Reads and writes a database's entities, caches and files. String formats get their linked values
 * refreshed from entity properties. New entities receive a free ID and an optional GUID and are
 * registered in the live, backup and rubber collections. Parts sheets are merged into a cache that
 * the file writers later trim to what the saved entities use. The save paths all call
 * UpdateSettings and then CreateDatabaseFile before writing, and differ in file name, event
 * message, GUID handling and which sections are carried over.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Shading;
using System.Runtime.InteropServices;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Databases {
    public partial class Database {
        /// <summary>
        /// Splits the format into five parallel collections (link name, object ID, property key,
        /// argument, text). It refreshes the text of every part whose link name equals linkName,
        /// then joins the collections back into stringFormat. A part is left unchanged when its ID
        /// or key is empty, when no entity has that ID, or when the key has no PropertyInfo.
        /// </summary>
        public void UpdateValuesOfStringFormat(ref string stringFormat, string linkName) {
            int i;
            StringCollection tempNames = new StringCollection();
            StringCollection items;
            StringCollection ids = new StringCollection();
            items = new StringCollection();
            StringCollection arguments;
            StringCollection texts = new StringCollection();
            arguments = new StringCollection();

            // The five collections are filled in the same order, so index i in each one describes
            // the same part of the format.
            StringConvert.DivStringFormat(stringFormat, tempNames, ids, items, arguments, texts);

            for (i = 0; i < tempNames.Count; i++) {
                if (tempNames[i] == linkName) {
                    if (!string.IsNullOrEmpty(ids[i]) && !string.IsNullOrEmpty(items[i])) {
                        uint objectID = StringConvert.ToUInt32(ids[i]);
                        DbEntity entity = FindEntity(objectID);

                        if (entity != null) {
                            PropertyInfo info = Application.PropertyInfos[items[i]];

                            if (info != null) {
                                // Only the display text changes. Name, ID, key and argument are
                                // written back as they were, so a later call can refresh the same
                                // part again.
                                texts[i] = entity.GetPropertyText(info, arguments[i]);
                            }
                        }
                    }
                }
            }

            stringFormat = StringConvert.JoinStringFormat(tempNames, ids, items, arguments, texts);

            // Keeps this instance reachable until the method ends. The same call closes most
            // methods here.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Works like the overload above but ignores the link name. Every part with a non-empty
        /// object ID and property key is refreshed.
        /// </summary>
        public void UpdateValuesOfStringFormat(ref string stringFormat) {
            int i;
            StringCollection tempNames, items, ids;
            ids = new StringCollection();
            items = new StringCollection();
            tempNames = new StringCollection();
            StringCollection arguments;
            StringCollection texts = new StringCollection();
            arguments = new StringCollection();

            // The collections are passed by position, so the second one (here named items)
            // receives the object ID and the third (here named tempNames) receives the property
            // key. The loop reads them in that order.
            StringConvert.DivStringFormat(stringFormat, ids, items, tempNames, arguments, texts);

            for (i = 0; i < ids.Count; i++) {
                if (!string.IsNullOrEmpty(items[i]) && !string.IsNullOrEmpty(tempNames[i])) {
                    uint objectID = StringConvert.ToUInt32(items[i]);
                    DbEntity entity = FindEntity(objectID);

                    if (entity != null) {
                        PropertyInfo info = Application.PropertyInfos[tempNames[i]];

                        if (info != null) {
                            texts[i] = entity.GetPropertyText(info, arguments[i]);
                        }
                    }
                }
            }

            // The join uses the same positional order as the split, so the format round-trips with
            // only the texts replaced.
            stringFormat = StringConvert.JoinStringFormat(ids, items, tempNames, arguments, texts);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Refreshes external properties on the entities named in both arrays, using the type
        /// filter from externalPropertySettings. It returns at once when the document has no
        /// external property settings or when both arrays are empty.
        /// </summary>
        public void UpdateExternalProperty(uint[] addEntityIDs, uint[] backupEntityIDs) {
            if (externalPropertySettings.GetCount(document) == 0) {
                GC.KeepAlive(this);
                return;
            }

            // The two arrays are concatenated and not deduplicated. An ID present in both arrays
            // is updated twice, and IDs with no live entity are skipped by the null check.
            UInt32Collection ids = new UInt32Collection();
            ids.AddRange(addEntityIDs);
            ids.AddRange(backupEntityIDs);

            if (ids.Count == 0) {
                GC.KeepAlive(this);
                return;
            }

            System.Windows.Forms.Cursor oldCursor = System.Windows.Forms.Cursor.Current;
            // A wait cursor is shown for the loop and the previous cursor is put back afterwards.
            System.Windows.Forms.Cursor.Current = Application.Cursors["WaitCursor"];

            UpdateExternalPropertiesBuffer info = new UpdateExternalPropertiesBuffer();
            ExternalPropertySettings settings = externalPropertySettings;

            // Entity types listed as disabled in the settings are turned into type IDs once and
            // shared by every entity through the buffer.
            info.CommonDisableEntityTypes = Application.EntityInfos.GetIDsOfKey(settings.CommonDisableEntities);

            foreach (uint id in ids) {
                DbEntity entity = FindEntity(id);

                if (entity != null) {
                    entity.UpdateExternalProperties(info);
                }
            }

            System.Windows.Forms.Cursor.Current = oldCursor;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Recomputes editingModule as true if at least one entity reports EditingModule. It stops
        /// at the first match, and an empty collection leaves it false.
        /// </summary>
        public void UpdateEditingModule() {
            editingModule = false;

            foreach (DbEntity entity in (System.Collections.IEnumerable)entities) {
                if (entity.EditingModule) {
                    editingModule = true;
                    break;
                }
            }

            GC.KeepAlive(this);
        }

        //
        // Entity
        //

        private uint CreateNewEntityID() {
            // Hands out the next free ID in the range MinEntityID to MaxEntityID, starting after
            // the last one issued. Any value outside the range wraps to MinEntityID. For example,
            // with the last ID at MaxEntityID the increment exceeds the maximum and MinEntityID is
            // tried next.
            newEntityID++;

            if (newEntityID > MaxEntityID || newEntityID < MinEntityID) {
                newEntityID = MinEntityID;
            }

            // An ID is skipped while either the live entities or the backup entities hold it. This
            // way an entity awaiting undo or redo never shares an ID with a new one.
            while (entities.Contains(newEntityID) || backupEntities.Contains(newEntityID)) {
                newEntityID++;

                if (newEntityID > MaxEntityID || newEntityID < MinEntityID) {
                    newEntityID = MinEntityID;
                }
            }

            return newEntityID;
        }

        /// <summary>
        /// Binds the entity to this database, gives it a fresh ID and marks it as created. Then it
        /// registers the entity in the live collection, the backup add list and rubberEntities, and
        /// raises the Create event. The database, ID and status are set before the Add calls.
        /// </summary>
        private void AddNewEntity(DbEntity entity, string guid, [MarshalAs(UnmanagedType.U1)] bool guidCopy) {
            string uuid = null;

            entity.database = this;
            entity.id = CreateNewEntityID();
            entity.status = EntityStatus.Create;

            // GUIDs are set only for entities that enable them. With guidCopy the given guid is
            // taken as is, even null. Otherwise a new Guid is converted, and an empty string is
            // stored if the conversion fails.
            if (entity.EnableGUID) {
                if (guidCopy) {
                    entity.guid = guid;
                } else {
                    uuid = null;

                    if (StringConvert.UuidToGuid(Guid.NewGuid(), ref uuid)) {
                        entity.guid = uuid;
                    } else {
                        entity.guid = "";
                    }
                }

            }

            entities.Add(entity);
            // Recording the entity in AddEntities lets the backup step treat it as newly added.
            backupEntities.AddEntities.Add(entity);
            rubberEntities.Add(entity.id, entity);
            entity.AddToDatabaseEvent(DbEntity.DatabaseEventArg.Create);

            GC.KeepAlive(this);
        }

        private void AddNewEntity(DbEntity entity, string guid) {
            // Copies the caller's guid, for example when an entity keeps the GUID of its source.
            AddNewEntity(entity, guid, true);
        }

        private void AddNewEntity(DbEntity entity) {
            // Always generates a fresh GUID.
            AddNewEntity(entity, null, false);
        }

        /// <summary>
        /// Drops cached hidden lines that are out of date. An entry survives only if its key is a
        /// viewport that is still a live entity and its No equals that viewport's current
        /// HiddenLineNo. For example, if viewport 7 now has HiddenLineNo 4, an entity's lines for 7
        /// with No 3 are dropped.
        /// </summary>
        private void PurgeHiddenLines() {
            List<uint> ids = new List<uint>();
            List<uint> hiddenLineNos = new List<uint>();

            // Viewport IDs and their current numbers are stored in two parallel lists that share
            // an index.
            foreach (Viewport viewport in viewports.Values) {
                if (entities.Contains(viewport.ID)) {
                    ids.Add(viewport.ID);
                    hiddenLineNos.Add(viewport.HiddenLineNo);
                }
            }

            foreach (DbEntity entity in entities.Values) {
                if (entity.hiddenLinesDictionary != null) {
                    HiddenLinesDictionary dictionary = new HiddenLinesDictionary();

                    for (int i = 0; i < ids.Count; i++) {
                        HiddenLines lines = entity.hiddenLinesDictionary[ids[i]];

                        if (lines != null && lines.No == hiddenLineNos[i]) {
                            dictionary.Add(ids[i], lines);
                        }
                    }

                    // An entity whose lines were all discarded gets null instead of an empty
                    // dictionary.
                    if (dictionary.Count > 0) {
                        entity.hiddenLinesDictionary = dictionary;
                    } else {
                        entity.hiddenLinesDictionary = null;
                    }
                }
            }

            GC.KeepAlive(this);
        }

        //
        // Update dump-database panel
        //

        private void UpdateDumpDatabasePanel(BackupDbEntities backupEntities, [MarshalAs(UnmanagedType.U1)] bool setLastUpdate) {
            Document document = this.document;

            if (document != null) {
                ValleLia.Drawing.DumpDatabasePanel panel = document.get_DebugPanel("DumpDatabase") as ValleLia.Drawing.DumpDatabasePanel;
                if (panel == null) {
                    GC.KeepAlive(this);
                    return;
                }

                if (Application.get_Debug("__DumpDatabasePanelNotUpdate__")) {
                    GC.KeepAlive(this);
                    return;
                }

                Dictionary<uint, object> addEntities = new Dictionary<uint, object>();
                Dictionary<uint, object> removeEntities = new Dictionary<uint, object>();
                Dictionary<uint, object> backupEntitiesTemporary = new Dictionary<uint, object>();
                Dictionary<uint, object> updateEntities = new Dictionary<uint, object>();

                if (backupEntities != null) {
                    // Each set is copied into a new dictionary keyed by entity ID, so the panel
                    // gets its own maps rather than the backup collections.
                    foreach (uint id in backupEntities.AddEntities.Keys) {
                        DbEntity entity = backupEntities.AddEntities.Find(id);
                        addEntities[id] = entity;
                    }

                    foreach (uint id in backupEntities.RemoveEntities.Keys) {
                        DbEntity entity = backupEntities.RemoveEntities.Find(id);
                        removeEntities[id] = entity;
                    }

                    foreach (uint id in backupEntities.BackupEntities.Keys) {
                        DbEntity entity = backupEntities.BackupEntities.Find(id);
                        backupEntitiesTemporary[id] = entity;
                    }

                    foreach (uint id in backupEntities.UpdateDrawEntities.Keys) {
                        DbEntity entity = backupEntities.UpdateDrawEntities.Find(id);
                        updateEntities[id] = entity;
                    }
                }

                // setLastUpdate chooses which panel method gets the snapshot.
                if (setLastUpdate) {
                    panel.SetLastUpdateDatabase(addEntities, removeEntities, backupEntitiesTemporary, updateEntities);
                } else {
                    panel.UpdateDatabase(addEntities, removeEntities, backupEntitiesTemporary, updateEntities);
                }

                GC.KeepAlive(this);
            }
        }

        private void UpdateDumpDatabasePanel(BackupDbEntities backupEntities) {
            // Uses the UpdateDatabase path of the panel.
            UpdateDumpDatabasePanel(backupEntities, false);
        }

        //
        // PartsSheets
        //

        public PartsFolder GetPartsFolder(string folderFullID) {
            // The parts lookups below read through CachePartsSheets, which holds sheets merged in
            // by AddCachePartsSheets.
            PartsFolder folder = CachePartsSheets.GetPartsFolder(folderFullID);

            GC.KeepAlive(this);
            return folder;
        }

        public PartsFolder GetPartsFolder(string sheetID, string folderID) {
            PartsFolder folder = CachePartsSheets.GetPartsFolder(sheetID, folderID);

            GC.KeepAlive(this);
            return folder;
        }

        public PartsItem GetPartsItem(PartsID partsID) {
            PartsItem item = CachePartsSheets.GetPartsItem(partsID);

            GC.KeepAlive(this);
            return item;
        }

        public PartsItem GetPartsItem(string fullID) {
            PartsItem item = CachePartsSheets.GetPartsItem(fullID);

            GC.KeepAlive(this);
            return item;
        }

        public PartsItem GetPartsItem(string sheetID, string folderID, string partsID) {
            PartsItem item = CachePartsSheets.GetPartsItem(sheetID, folderID, partsID);

            GC.KeepAlive(this);
            return item;
        }

        /// <summary>
        /// Discards the cache. GetUsePartsSheets then returns an empty result until sheets are
        /// added again.
        /// </summary>
        public void ClearCachePartsSheets() {
            cachePartsSheets = null;
        }

        /// <summary>
        /// Rebuilds the cache from its own contents. The field is cleared, then the old sheets are
        /// merged back through AddCachePartsSheets without adding items to temporary. Nothing
        /// happens when there is no cache.
        /// </summary>
        public void ResetCachePartsSheets() {
            PartsSheets partsSheets = cachePartsSheets;

            if (partsSheets != null) {
                cachePartsSheets = null;
                AddCachePartsSheets(partsSheets, false);
            }
        }

        /// <summary>
        /// Merges sheets into the cache. A sheet that needs revision is cached whole unless the
        /// cache already holds that sheet ID with the same revision ID, and it replaces any cached
        /// sheet with that ID. Other sheets are merged by level: a missing sheet is added, then a
        /// missing folder, then a missing item. Existing folders and items are never overwritten.
        /// With addPartsItemToTemporary, each part that is actually added is also passed to
        /// AddPartsItemToTemporary.
        /// </summary>
        public void AddCachePartsSheets(PartsSheets partsSheets, [MarshalAs(UnmanagedType.U1)] bool addPartsItemToTemporary) {
            if (partsSheets != null) {
                foreach (string sheetID in partsSheets.SheetIDs) {
                    PartsSheet partsSheet = partsSheets.GetPartsSheet(sheetID);

                    if (partsSheet != null) {
                        if (partsSheet.IsNeedRevision()) {
                            string sheetRevisionID = partsSheet.SheetRevisionID;
                            string sheetID2 = partsSheet.SheetID;

                            if (!CachePartsSheets.ContainsSheet(sheetID2, sheetRevisionID)) {
                                string sheetID3 = partsSheet.SheetID;
                                // replace is true only when a sheet with this ID but another
                                // revision is already cached.
                                bool replace = CachePartsSheets.ContainsSheet(sheetID3);
                                CachePartsSheets.Add(partsSheet, replace);

                                if (addPartsItemToTemporary) {
                                    AddPartsItemToTemporary(partsSheet);
                                }
                            }
                        } else {
                            PartsSheet cacheSheet = CachePartsSheets.GetPartsSheet(sheetID);

                            if (cacheSheet == null) {
                                CachePartsSheets.Add(partsSheet);

                                if (addPartsItemToTemporary) {
                                    AddPartsItemToTemporary(partsSheet);
                                }
                            } else {
                                foreach (string folderID in partsSheet.FolderIDs) {
                                    PartsFolder partsFolder = partsSheet.GetPartsFolder(folderID);

                                    if (partsFolder != null) {
                                        PartsFolder cacheFolder = cacheSheet.GetPartsFolder(folderID);

                                        if (cacheFolder == null) {
                                            cacheSheet.Add(partsFolder);

                                            if (addPartsItemToTemporary) {
                                                AddPartsItemToTemporary(partsFolder);
                                            }
                                        } else {
                                            foreach (string partsID in partsFolder.ItemIDs) {
                                                PartsItem partsItem = partsFolder.GetPartsItem(partsID);

                                                if (partsItem != null) {
                                                    if (cacheFolder.GetPartsItem(partsID) == null) {
                                                        cacheFolder.Add(partsItem);

                                                        if (addPartsItemToTemporary) {
                                                            AddPartsItemToTemporary(partsItem);
                                                        }
                                                    }
                                                }
                                            }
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
        /// Builds the subset of cached parts sheets needed to save the given entities. It collects
        /// keys at three levels: sheet ID, sheet\folder, and sheet\folder\item. Keys come from each
        /// entity's used parts, from fixed entries, and from the hot and cold SayaPipe settings.
        /// The cache then filters itself by those keys. Without a cache the result is an empty
        /// PartsSheets.
        /// </summary>
        public PartsSheets GetUsePartsSheets(DbEntities dbEntities) {
            PartsSheets result = new PartsSheets();

            if (cachePartsSheets != null) {
                ValleLia.Tools.StringCollection fullIDs = new ValleLia.Tools.StringCollection();

                foreach (DbEntity entity in dbEntities.Values) {
                    StringCollection usePartsFullIDs = new StringCollection();
                    entity.UseParts(usePartsFullIDs);

                    foreach (string fullID in usePartsFullIDs) {
                        PartsID partsID = new PartsID(fullID);

                        if (!fullIDs.Contains(partsID.SheetID)) {
                            fullIDs.Add(partsID.SheetID);
                            cachePartsSheets.GetPartsSheet(partsID.SheetID);
                        }

                        if (!fullIDs.Contains(partsID.SheetID + @"\" + partsID.FolderID)) {
                            fullIDs.Add(partsID.SheetID + @"\" + partsID.FolderID);
                        }

                        if (!fullIDs.Contains($@"{partsID.SheetID}\{partsID.FolderID}\{partsID.ItemID}")) {
                            fullIDs.Add($@"{partsID.SheetID}\{partsID.FolderID}\{partsID.ItemID}");
                        }
                    }
                }

                // These fixed keys are always included, whatever the entities use.
                if (!fullIDs.Contains("2-99-01-01-001")) {
                    fullIDs.Add("2-99-01-01-001");
                }
                if (!fullIDs.Contains(@"2-99-01-01-001\100")) {
                    fullIDs.Add(@"2-99-01-01-001\100");
                }
                if (!fullIDs.Contains(@"2-99-01-01-001\100\CROSS")) {
                    fullIDs.Add(@"2-99-01-01-001\100\CROSS");
                }

                if (!fullIDs.Contains("2-99-01-01-001")) {
                    fullIDs.Add("2-99-01-01-001");
                }
                if (!fullIDs.Contains(@"2-99-01-01-001\100")) {
                    fullIDs.Add(@"2-99-01-01-001\100");
                }
                if (!fullIDs.Contains(@"2-99-01-01-001\100\NG")) {
                    fullIDs.Add(@"2-99-01-01-001\100\NG");
                }

                // Pipe and option parts chosen in the document settings are kept even if no entity
                // references them.
                SayaPipeSettings sayaPipeSettings = new SayaPipeSettings();
                sayaPipeSettings.Load(documentSettings);

                ValleLia.Tools.StringCollection sayaFullIDs = new ValleLia.Tools.StringCollection();

                foreach (SayaPipeSetting setting in sayaPipeSettings.Hots.Values) {
                    if (setting.SayaPipeID != null) {
                        if (!sayaFullIDs.Contains(setting.SayaPipeID.FullID)) {
                            sayaFullIDs.Add(setting.SayaPipeID.FullID);
                        }
                    }

                    if (setting.SayaOptionID != null) {
                        if (!sayaFullIDs.Contains(setting.SayaOptionID.FullID)) {
                            sayaFullIDs.Add(setting.SayaOptionID.FullID);
                        }
                    }
                }

                foreach (SayaPipeSetting setting in sayaPipeSettings.Colds.Values) {
                    if (setting.SayaPipeID != null) {
                        if (!sayaFullIDs.Contains(setting.SayaPipeID.FullID)) {
                            sayaFullIDs.Add(setting.SayaPipeID.FullID);
                        }
                    }

                    if (setting.SayaOptionID != null) {
                        if (!sayaFullIDs.Contains(setting.SayaOptionID.FullID)) {
                            sayaFullIDs.Add(setting.SayaOptionID.FullID);
                        }
                    }
                }

                foreach (string fullID in sayaFullIDs) {
                    PartsID partsID = new PartsID(fullID);

                    if (!fullIDs.Contains(partsID.SheetID)) {
                        fullIDs.Add(partsID.SheetID);
                        CachePartsSheets.GetPartsSheet(partsID.SheetID);
                    }

                    if (!fullIDs.Contains(partsID.SheetID + @"\" + partsID.FolderID)) {
                        fullIDs.Add(partsID.SheetID + @"\" + partsID.FolderID);
                    }

                    if (!fullIDs.Contains($@"{partsID.SheetID}\{partsID.FolderID}\{partsID.ItemID}")) {
                        fullIDs.Add($@"{partsID.SheetID}\{partsID.FolderID}\{partsID.ItemID}");
                    }
                }

                // The cache keeps only the sheets, folders and items whose keys were collected.
                result = cachePartsSheets.GetUsePartsSheets(fullIDs);

                // In the UsePartsSheets debug mode, the trimmed result also replaces the cache
                // itself.
                if (Application.Debug && Application.get_Debug("UsePartsSheets")) {
                    cachePartsSheets = result;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the stored PDF documents that the given entities reference, or null when the
        /// database has none. IDs an entity reports that are not stored are skipped.
        /// </summary>
        public PDFDocuments GetUsePDFDocuments(DbEntities dbEntities) {
            if (pdfDocuments == null) {
                return null;
            }

            ValleLia.Tools.StringCollection pdfs = new ValleLia.Tools.StringCollection();

            foreach (DbEntity entity in dbEntities.Values) {
                entity.UsePDFDocument(pdfs);
            }

            PDFDocuments result = new PDFDocuments();
            foreach (string pdfId in pdfs) {
                if (pdfDocuments.Contains(pdfId)) {
                    result.Add(pdfId, pdfDocuments[pdfId]);
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Works like GetUsePDFDocuments for embedded image info. It returns null when none is
        /// stored and copies only the referenced IDs that exist.
        /// </summary>
        public EmbeddedImagesInfo GetUseEmbeddedImagesInfo(DbEntities dbEntities)
        {
            if (embeddedImagesInfo == null)
            {
                return null;
            }

            ValleLia.Tools.StringCollection images = new ValleLia.Tools.StringCollection();

            foreach (DbEntity entity in dbEntities.Values)
            {
                entity.UseEmbeddedImageInfo(images);
            }

            EmbeddedImagesInfo result = new EmbeddedImagesInfo();
            foreach (string id in images)
            {
                if (embeddedImagesInfo.Contains(id))
                {
                    result.Add(id, embeddedImagesInfo[id]);
                }
            }

            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Builds a DatabaseFile ready to write. Settings are optimized for the running application
        /// version. Parts sheets, PDFs and image info are trimmed to what ents use, and recent user
        /// infos are cloned. Movie scenes, scenes and calculations are passed through unchanged.
        /// </summary>
        private DatabaseFile CreateDatabaseFile(DbEntities ents, [MarshalAs(UnmanagedType.U1)] bool isNewDocumentGUID) {
            SettingsProvider settings = this.settings;
            settings = OptimizeSettings(settings, Application.Info.Version);
            GC.KeepAlive(this);

            DatabaseFile file = ((ProtectedClassManager)Application.ProtectedClassManager).NewDatabaseFile();

            file.DocumentInformation = CreateDocumentInformation(Application.Info.ProductName, Application.Info.Version);
            file.Entities = ents;

            file.Settings = settings;
            file.MovieScenes = movieScenes;
            file.Scenes = scenes;
            file.PartsSheets = GetUsePartsSheets(ents);
            file.Caluculations = calculations;
            file.PDFDocuments = GetUsePDFDocuments(ents);
            file.EmbeddedImagesInfo = GetUseEmbeddedImagesInfo(ents);
            Database frameExternalReferenceDatabase = this.frameExternalReferenceDatabase;

            // The frame external reference's entities and settings go into the file only when that
            // reference exists and is set to Embed.
            if (frameExternalReferenceDatabase != null) {
                if (frameExternalReferenceSetting.Embed) {
                    file.FrameExternalReferenceEntities = frameExternalReferenceDatabase.entities;
                    file.FrameExternalReferenceSettings = frameExternalReferenceDatabase.settings;
                }
            }

            file.EmbbeddedFileFolderPath = EmbeddedFilesFolderPath;
            file.EmbeddedImagesInfoTemporaryFolder = embeddedImagesInfoTemporaryFolder;

            file.RecentUserInfos = recentUserInfos.Clone();

            string documentGUID;
            {
                // A new document GUID gives the file a new identity. Otherwise the database's own
                // GUID is kept. The revision GUID is new on every call either way.
                if (isNewDocumentGUID) {
                    documentGUID = GUID.NewID;
                } else {
                    documentGUID = this.documentGUID;
                }
            }
            file.DocumentGUID = documentGUID;
            file.DocumentRevisionGUID = GUID.NewID;

            GC.KeepAlive(this);
            return file;
        }

        public DatabaseFile CreateDatabaseFile(DbEntities ents) {
            // Saving a chosen entity set always gets a new document GUID.
            return CreateDatabaseFile(ents, true);
        }

        public DatabaseFile CreateDatabaseFile() {
            // Saving the whole database keeps the existing document GUID.
            return CreateDatabaseFile(entities, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool AutoBackup(string filename) {
            if (!autoBackup) {
                return false;
            }

            UpdateSettings(null, null, entities);
            DatabaseFile file = CreateDatabaseFile(entities, false);
            string eventMessage;
            {
                Document document = this.document;

                if (document != null) {
                    eventMessage = "自動保存（" + document.Name + "）";
                } else {
                    eventMessage = "自動保存";
                }
            }
            // The flag is cleared before writing, so it stays cleared even if Write throws.
            // Another backup needs autoBackup set again.
            autoBackup = false;
            file.Write(filename, eventMessage, 0, 100, IsSaveAsAcademicStyle(filename));
            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// Rewrites filename with the current entities and settings. Movie scenes, scenes and
        /// embedded files are taken from the file already at filename rather than from this
        /// database. The temporary folder used to read them is deleted after the write.
        /// </summary>
        public void SaveForExternal(string filename) {
            DatabaseFile readFile = ((ProtectedClassManager)Application.ProtectedClassManager).NewDatabaseFile();
            readFile.EmbbeddedFileFolderPath = Application.Temporary.CreateFolder();

            // The file must be read before it is overwritten, since its sections are reused in the
            // new write.
            readFile.ReadSkipSectionForExternal(filename);

            UpdateSettings(null, null, entities);

            DatabaseFile file = CreateDatabaseFile(entities, false);
            file.MovieScenes = readFile.MovieScenes;
            file.Scenes = readFile.Scenes;
            file.EmbbeddedFileFolderPath = readFile.EmbbeddedFileFolderPath;
            file.Write(filename, null, 0, 100, IsSaveAsAcademicStyle(filename));

            Application.Temporary.DeleteFolder(readFile.EmbbeddedFileFolderPath);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the whole database with its current GUID and no event message.
        /// </summary>
        public void BatchSave(string filename) {
            UpdateSettings(null, null, entities);
            CreateDatabaseFile(entities, false).Write(filename, null, 0, 100, IsSaveAsAcademicStyle(filename));
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool CacheSave(string filename) {
            UpdateSettings(null, null, entities);

            DatabaseFile file;

            try {
                file = CreateDatabaseFile(entities, false);
                file.Write(filename, "キャッシュファイルの作成", 0, 100, IsSaveAsAcademicStyle(filename));
            } catch (Exception) {
                return false;
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Saves ents to an open stream. Settings are updated with the file name and service, and
        /// the file gets a new document GUID. Calculations are not saved, the base path comes from
        /// filename, and the storage service is recorded.
        /// </summary>
        public void Save(System.IO.FileStream fileStream, string filename, string service, DbEntities ents) {
            UpdateSettings(filename, service, ents);
            DatabaseFile file = CreateDatabaseFile(ents);
            file.Caluculations = null;
            file.BasePath = StringConvert.MakeBasePath(filename);
            file.CloudStorageService = service;
            file.Write(fileStream, "保存", 0, 100, IsSaveAsAcademicStyle(filename));
            GC.KeepAlive(this);
        }
    }
}
