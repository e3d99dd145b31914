/*
 * Writes this database to a stream through a DatabaseFile built from the current entities. It
 * either does a real save that marks the drawing clean, or a provisional save that leaves the
 * dirty state alone.
 */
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
        // The fields and properties that stood here repeat those of Database.cs and Database.FindAndCreateEntities.cs; they are built there once.

        /// <summary>
        /// 保存を始める
        /// </summary>
        /// <param name="fileStream">ファイルストリーム</param>
        /// <param name="filename">ファイル名</param>
        /// <param name="service">クラウドストレージサービス名</param>
        /// <param name="temporary">trueなら仮登録の保存、falseなら保存の指示</param>
        public void Save(FileStream fileStream, string filename, string service, bool temporary) {
            // Settings are refreshed from filename and service before the DatabaseFile is built
            // from them.
            this.UpdateSettings(filename, service, this.entities);

            DatabaseFile df = this.CreateDatabaseFile(this.entities, false);

            df.BasePath = StringConvert.MakeBasePath(filename);
            df.CloudStorageService = service;

            if (temporary == false) {
                string title = "保存";
                df.Write(fileStream, title, 10, 90, this.IsSaveAsAcademicStyle(filename));

                // Only a real save resets the dirty flag, records the undo head as the clean
                // position and empties temporaryIDs.
                this.dirtyFlag = false;
                this.undoNotDirtyPosition = this.undo.Head;

                this.temporaryIDs.Clear();
            } else {
                string title = "仮登録";
                df.Write(fileStream, title, 0, 100, this.IsSaveAsAcademicStyle(filename));
            }

            // Both kinds of save adopt the DatabaseFile's revision GUID after writing.
            this.documentRevisionGUID = df.DocumentRevisionGUID;
        }
    }
}
