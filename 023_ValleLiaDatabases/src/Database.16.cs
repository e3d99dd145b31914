using System.Collections.Generic;
using System.IO;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Web;

namespace ValleLia.Databases {
    public partial class Database {
        private Document document;
        private uint externalID = 0;
        private MovieScenes movieScenes;
        private Scenes scenes;
        private SettingsProvider settings;
        private SingleLineSetting singleLineSetting;
        private ExternalReferenceDatabases externalReferenceDatabases;
        private FrameExternalReferenceSetting frameExternalReferenceSetting;
        private Database frameExternalReferenceDatabase;
        private PDFDocuments pdfDocuments;
        private string pdfDocumentsTemporaryFolder = null;
        private EmbeddedImagesInfo embeddedImagesInfo;
        private string embeddedImagesInfoTemporaryFolder = null;
        private PatternsEx patterns;
        private Layers layers;
        private Layouts layouts;
        private Viewports viewports;
        private Mask layerMask;
        private uint[] layoutOrder;
        private string[] layoutGroupOrder;
        private PartsAssembly cachePartsAssembly;
        private uint newEntityID = 0;
        private DbEntitiesEx entities;
        private BackupDbEntities backupEntities;
        private BackupDbEntitiesStack undo;
        private BackupDbEntitiesStack redo;
        private bool dirtyFlag = false;
        private BackupDbEntities undoNotDirtyPosition;
        private TemporaryIDs temporaryIDs;
        private PartsSheets cachePartsSheets;
        private Calculations calculations;
        private RecentUserInfos recentUserInfos;
        private string documentGUID;
        private string documentRevisionGUID;

        public BatchOpenType BatchOpenType { get; }
        public SettingsProvider Settings => this.settings;
        public string EmbeddedFilesFolderPath {
            get {
                // Returns null unless both the drawing file name and the relative embedded folder
                // are set. Otherwise the folder is resolved next to the drawing file.
                if (!string.IsNullOrEmpty(this.Settings.get_String("Drawing.Filename")) && !string.IsNullOrEmpty(this.Settings.get_String("Drawing.EmbbeddedFileFolderPath"))) {
                    return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.Settings.get_String("Drawing.Filename")), this.Settings.get_String("Drawing.EmbbeddedFileFolderPath"));
                } else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Null when no document is attached, as with external reference databases or after Close.
        /// </summary>
        public InterferencePanel InterferencePanel => this.document == null ? null : this.document.InterferencePanel;

        public MovieScenes MovieScenes => this.movieScenes;
        public Scenes Scenes => this.scenes;

        /// <summary>
        /// ユーザ情報を返す
        /// </summary>
        /// <alias>db_recentUserInfos</alias>
        public RecentUserInfos RecentUserInfos {
            get {
                return this.recentUserInfos;
            }
        }

        /// <summary>
        /// 開いた図面のドキュメントGUIDを返す
        /// </summary>
        /// <alias>db_documentGUID</alias>
        public string DocumentGUID => this.documentGUID;

        /// <summary>
        /// 開いた図面のリビジョンGUIDを返す
        /// </summary>
        /// <alias>db_documentRevisionGUID</alias>
        public string DocumentRevisionGUID => this.documentRevisionGUID;

        /// <summary>
        /// A live view of the entity dictionary's values; it reflects later additions and removals.
        /// </summary>
        public Dictionary<uint, DbEntity>.ValueCollection Entities => this.entities.Values;

        /// <summary>
        /// 保存を始める
        /// </summary>
        /// <param name="fileStream">ファイルストリーム</param>
        /// <param name="filename">ファイル名</param>
        /// <param name="service">クラウドストレージサービス名</param>
        /// <param name="temporary">trueなら仮登録の保存、falseなら保存の指示</param>
        public void Save(FileStream fileStream, string filename, string service, bool temporary) {
            // Settings must be refreshed before the file object is built, so the saved file holds
            // the current file name and service.
            this.UpdateSettings(filename, service, this.entities);

            DatabaseFile df = this.CreateDatabaseFile(this.entities, false);

            df.BasePath = StringConvert.MakeBasePath(filename);
            df.CloudStorageService = service;

            // A temporary registration leaves the dirty flag, undo marker and temporary IDs
            // untouched, so the drawing still counts as unsaved.
            if (temporary == false) {
                string title = "保存";
                df.Write(fileStream, title, 10, 90, Database.IsSaveAsAcademicStyle(filename));

                this.dirtyFlag = false;
                // The current undo head is recorded as the clean point, so undoing back to it
                // marks the drawing as not dirty.
                this.undoNotDirtyPosition = this.undo.Head;

                this.temporaryIDs.Clear();
            } else {
                string title = "仮登録";
                df.Write(fileStream, title, 0, 100, Database.IsSaveAsAcademicStyle(filename));
            }

            // The revision GUID is updated for both save kinds, so it always matches the most
            // recent write.
            this.documentRevisionGUID = df.DocumentRevisionGUID;
        }
    }
}
