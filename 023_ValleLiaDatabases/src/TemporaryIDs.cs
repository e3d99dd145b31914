using System;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    /// <summary>
    /// What changed in a database since the last temporary registration (AppendTemporary) or
    /// save: the IDs of updated, deleted and re-contained entities, the parts, PDFs and images
    /// taken in, and flags for the settings objects that changed.
    /// </summary>
    public class TemporaryIDs
    {
        private List<uint> updateIDs = new List<uint>();
        private List<uint> deleteIDs = new List<uint>();
        private List<uint> containerUpdateIDs = new List<uint>();
        private List<uint> saveTemporaryIDs = new List<uint>();
        private List<string> partsFullIDs = new List<string>();

        public bool Settings;
        public bool ExternalReferenceSetting;
        public bool InfiPointsSetting;
        public bool MovieScenes;
        public bool Scenes;
        public bool Calculations;
        public bool UpdateFrameExternalReferenceSetting;
        public bool ReloadFrameExternalReferenceDatabases;

        /// <summary>
        /// The PDF documents and images taken in; null while there are none.
        /// </summary>
        public PDFDocuments PDFDocuments;
        public EmbeddedImagesInfo EmbeddedImagesInfo;

        public List<uint> UpdateIDs { get { return this.updateIDs; } }
        public List<uint> DeleteIDs { get { return this.deleteIDs; } }
        public List<uint> ContainerUpdateIDs { get { return this.containerUpdateIDs; } }
        public List<uint> SaveTemporaryIDs { get { return this.saveTemporaryIDs; } }
        public List<string> PartsFullIDs { get { return this.partsFullIDs; } }

        public bool IsEmpty
        {
            get
            {
                return !this.Settings && !this.ExternalReferenceSetting && !this.InfiPointsSetting && !this.MovieScenes
                    && !this.Scenes && !this.Calculations && !this.UpdateFrameExternalReferenceSetting && !this.ReloadFrameExternalReferenceDatabases
                    && this.PDFDocuments == null && this.EmbeddedImagesInfo == null
                    && this.updateIDs.Count == 0 && this.deleteIDs.Count == 0 && this.containerUpdateIDs.Count == 0
                    && this.saveTemporaryIDs.Count == 0 && this.partsFullIDs.Count == 0;
            }
        }

        /// <summary>
        /// Records the entities a committed (or undone, or redone) step changed: the added and
        /// edited ones as updated, the removed ones as deleted, those with a recorded container as
        /// re-contained. An ID is only ever in one of the updated and deleted lists.
        /// </summary>
        public void Add(BackupDbEntities backup)
        {
            foreach (uint id in backup.AddEntities.Keys) this.AddUpdateID(id);
            foreach (uint id in backup.BackupEntities.Keys) this.AddUpdateID(id);
            foreach (uint id in backup.RemoveEntities.Keys)
            {
                this.updateIDs.Remove(id);
                this.containerUpdateIDs.Remove(id);
                if (!this.deleteIDs.Contains(id)) this.deleteIDs.Add(id);
            }
            foreach (uint id in backup.ContainerIDs.Keys)
            {
                if (!backup.RemoveEntities.Contains(id) && !this.containerUpdateIDs.Contains(id)) this.containerUpdateIDs.Add(id);
            }
        }

        private void AddUpdateID(uint id)
        {
            this.deleteIDs.Remove(id);
            if (!this.updateIDs.Contains(id)) this.updateIDs.Add(id);
        }

        public void AddSaveTemporaryID(uint id)
        {
            if (!this.saveTemporaryIDs.Contains(id)) this.saveTemporaryIDs.Add(id);
        }

        public void AddPartsFullID(string partsFullID)
        {
            if (!this.partsFullIDs.Contains(partsFullID)) this.partsFullIDs.Add(partsFullID);
        }

        public void AddPDFDocument(string id, PDFDocument pdfDocument)
        {
            if (this.PDFDocuments == null) this.PDFDocuments = new PDFDocuments();
            this.PDFDocuments.Add(id, pdfDocument);
        }

        public void AddEmbeddedImageInfo(string id, EmbeddedImageInfo embeddedImageInfo)
        {
            if (this.EmbeddedImagesInfo == null) this.EmbeddedImagesInfo = new EmbeddedImagesInfo();
            this.EmbeddedImagesInfo.Add(id, embeddedImageInfo);
        }

        public void Clear()
        {
            this.updateIDs.Clear();
            this.deleteIDs.Clear();
            this.containerUpdateIDs.Clear();
            this.saveTemporaryIDs.Clear();
            this.partsFullIDs.Clear();
            this.Settings = false;
            this.ExternalReferenceSetting = false;
            this.InfiPointsSetting = false;
            this.MovieScenes = false;
            this.Scenes = false;
            this.Calculations = false;
            this.UpdateFrameExternalReferenceSetting = false;
            this.ReloadFrameExternalReferenceDatabases = false;
            this.PDFDocuments = null;
            this.EmbeddedImagesInfo = null;
        }
    }
}
