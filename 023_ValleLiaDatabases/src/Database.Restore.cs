/*
 * Reopens a saved drawing and replays the changes recorded after that save, and keeps the frame
 * reference's layout links in step with the layouts. Restore loads the drawing first, then hands
 * each record of the temporary file, in file order, to ApplyTemporary. A later record therefore
 * overrides values set by an earlier one, while entity deletions and additions pile up.
 * ApplyTemporary may end by reloading frame databases and calling
 * UpdateFrameExternalReferenceSetting, which drops links to layouts that are gone and looks up
 * link IDs again by full name. DrawingMode of an external database is read from its parent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    public partial class Database
    {
        /// <summary>
        /// The drawing mode of the document (an external database follows its parent's).
        /// </summary>
        public DrawingMode DrawingMode
        {
            get
            {
                // A nonzero externalID marks an external database, but the parent is used only
                // when one is set; without a parent it falls through to its own document.
                if (this.externalID != 0 && this.parentDatabase != null)
                {
                    return this.parentDatabase.DrawingMode;
                }
                // With no document the mode is default(DrawingMode), the enum's zero value.
                DrawingMode mode = (this.document != null) ? this.document.DrawingMode : default(DrawingMode);
                // Keeps this database reachable until the mode has been read from its document.
                GC.KeepAlive(this);
                return mode;
            }
        }

        /// <summary>
        /// Opens the drawing and then replays the records of the temporary registration file
        /// (written by AppendTemporary since the drawing was last saved), so the changes made
        /// after the save come back. The result counts as unsaved.
        /// </summary>
        public bool Restore(FileStream fileStream, string filename, string service, string temporaryFilename, UpdateExternalReferenceDatabasesCallback callback)
        {
            // If loading fails, no record is replayed and the database is not marked dirty.
            if (!this.Load(fileStream, filename, service, true, BatchOpenType.None, callback))
            {
                return false;
            }
            // With no temporary file, dirtyFlag and autoBackup stay as Load left them, so the
            // drawing counts as saved.
            if (string.IsNullOrEmpty(temporaryFilename) || !File.Exists(temporaryFilename))
            {
                return true;
            }
            using (FileStream stream = new FileStream(temporaryFilename, FileMode.Open, FileAccess.Read))
            {
                // Records are stored back to back with no count, so each TemporaryEntities.Load
                // must advance the position by exactly one record; the loop ends only when
                // Position reaches Length.
                while (stream.Position < stream.Length)
                {
                    TemporaryEntities temporary = new TemporaryEntities();
                    temporary.Load(stream);
                    this.ApplyTemporary(temporary);
                }
            }
            // Set only after every record has been applied, so the restored state is treated as
            // unsaved and becomes eligible for auto backup.
            this.dirtyFlag = true;
            this.autoBackup = true;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Takes one record of the temporary registration file into the database.
        /// </summary>
        private void ApplyTemporary(TemporaryEntities temporary)
        {
            // Taken from every record without a check, so the last record's counter wins.
            this.newEntityID = temporary.NewEntityID;
            // An empty GUID or a null setting in a record means unchanged, so these fields only
            // ever get replaced, never cleared.
            if (!string.IsNullOrEmpty(temporary.DocumentGUID))
            {
                this.documentGUID = temporary.DocumentGUID;
            }
            if (!string.IsNullOrEmpty(temporary.DocumentRevisionGUID))
            {
                this.documentRevisionGUID = temporary.DocumentRevisionGUID;
            }
            if (temporary.Settings != null)
            {
                this.settings = temporary.Settings;
            }
            if (temporary.ExternalReferenceSetting != null)
            {
                this.externalReferenceSetting = temporary.ExternalReferenceSetting;
            }
            if (temporary.InfiPointsSetting != null)
            {
                this.infiPointsSetting = temporary.InfiPointsSetting;
            }
            if (temporary.MovieScenes != null)
            {
                this.movieScenes = temporary.MovieScenes;
            }
            if (temporary.Scenes != null)
            {
                this.scenes = temporary.Scenes;
            }
            if (temporary.Calculations != null)
            {
                this.calculations = temporary.Calculations;
            }
            // PDF documents and embedded images are merged into what is already held, not
            // replaced; the container is created on first use.
            if (temporary.PDFDocuments != null)
            {
                if (this.pdfDocuments == null) this.pdfDocuments = new PDFDocuments();
                this.pdfDocuments.Add(temporary.PDFDocuments);
            }
            if (temporary.EmbeddedImagesInfo != null)
            {
                if (this.embeddedImagesInfo == null) this.embeddedImagesInfo = new EmbeddedImagesInfo();
                this.embeddedImagesInfo.Add(temporary.EmbeddedImagesInfo);
            }
            if (temporary.PartsSheets != null)
            {
                // A sheet whose ID is already cached is kept as is, so the first copy of a sheet
                // wins here, unlike the settings above.
                foreach (string sheetID in temporary.PartsSheets.SheetIDs)
                {
                    PartsSheet sheet = temporary.PartsSheets.GetPartsSheet(sheetID);
                    if (sheet != null && !this.CachePartsSheets.ContainsSheet(sheetID))
                    {
                        this.CachePartsSheets.Add(sheet);
                    }
                }
            }
            // Deletions run before additions, so a record that deletes and re-adds an ID ends up
            // with its new entity.
            foreach (uint id in temporary.DeleteIDs)
            {
                this.entities.Remove(id);
            }
            foreach (DbEntity entity in temporary.Entities.Values)
            {
                // Entities read from the file are attached to this database and reset to Normal
                // before they are added.
                entity.database = this;
                entity.status = EntityStatus.Normal;
                this.entities.Add(entity);
            }
            // Container IDs are applied after the additions so they can point at entities added by
            // the same record; IDs that are not found are skipped.
            foreach (KeyValuePair<uint, uint> pair in temporary.ContainerIDs)
            {
                DbEntity entity = this.entities.Find(pair.Key);
                if (entity != null)
                {
                    entity.RestoreContainerID(pair.Value);
                }
            }
            // Settings are acquired again before either frame step so that both see the replayed
            // settings; the reload runs only for its own flag, the update for either flag.
            if (temporary.UpdateFrameExternalReferenceSetting || temporary.ReloadFrameExternalReferenceDatabases)
            {
                this.AcquireSettings(null, null);
                if (temporary.ReloadFrameExternalReferenceDatabases)
                {
                    this.ReloadFrameExternalReferenceDatabases();
                }
                this.UpdateFrameExternalReferenceSetting();
            }
        }

        /// <summary>
        /// Brings the frame reference's layout links up to date: links of layouts this drawing no
        /// longer has are dropped, and each link takes the ID the frame drawing now gives the
        /// layout of its full name.
        /// </summary>
        public void UpdateFrameExternalReferenceSetting()
        {
            // This is the live dictionary of the setting, so the removals below change the setting
            // itself.
            Dictionary<uint, FrameExternalReferenceSetting.ReferenceLayout> links = this.frameExternalReferenceSetting.ReferenceLayouts;
            Database frame = this.frameExternalReferenceDatabase;
            // The keys are copied first because removing from a Dictionary while enumerating it
            // throws.
            foreach (uint layoutID in new List<uint>(links.Keys))
            {
                // A null lookup means this drawing no longer has the layout, so its link is
                // dropped.
                if (this.layouts[layoutID] == null)
                {
                    links.Remove(layoutID);
                    continue;
                }
                FrameExternalReferenceSetting.ReferenceLayout link = links[layoutID];
                // The ID is looked up again only when a frame database is open and the link has a
                // full name; the first frame layout with an equal FullName supplies the ID, and
                // with no match the old ID stays.
                if (frame != null && link != null && !string.IsNullOrEmpty(link.FullName))
                {
                    foreach (Layout layout in frame.layouts.Values)
                    {
                        if (layout.FullName == link.FullName)
                        {
                            link.ID = layout.ID;
                            break;
                        }
                    }
                }
            }
            // Keeps this database reachable until the loop over its layouts has finished.
            GC.KeepAlive(this);
        }
    }
}
