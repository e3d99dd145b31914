/*
 * Moves a Database's contents between drawing files and memory. The Load overloads read a stream
 * through a DatabaseFile and report read, version and language failures as messages. On success
 * they copy the read parts into this instance's fields, point every entity back at it, and refresh
 * references and settings. CompositeLoad reads the same way with fewer checks, and SaveDownConvert
 * writes a copy with settings optimized for a target version. Reload clears the state and reads
 * the file again, while Close releases everything, including temporary folders. The field
 * externalID chooses the path: 0 for a drawing opened on its own, UInt32.MaxValue for a frame
 * reference, and any other value for an external reference, each with its own messages.
 */
using System;
using System.IO;
using ValleLia.Math;

namespace ValleLia.Databases {
    public partial class Database {
        /// <summary>
        /// Plain save: forwards with temporary set to false, so the dirty flag, the undo clean
        /// position and temporaryIDs are reset after writing.
        /// </summary>
        public void Save(FileStream fileStream, string filename, string service) {
            this.Save(fileStream, filename, service, false);
        }

        /// <summary>
        /// 図面、または外部参照ファイルを開いてデータベースを読込を行います。
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <param name="originalPath">元のファイルパス</param>
        /// <param name="service">クラウドストレージサービス名</param>
        /// <param name="progress">ステータスバーのステータスを更新するかどうか</param>
        /// <param name="type">開く種類（通常・連続印刷・一括保存）</param>
        /// <returns>成功した場合はtrue、失敗した場合はfalse</returns>
        protected bool Load(string filename, string originalPath, string service, bool progress, BatchOpenType type) {
            bool result = false;
            try {
                // Opened read-only and closed after the stream overload returns. The stream
                // overload receives originalPath as its filename, so the base path, messages and
                // AcquireSettings use originalPath rather than the path actually read.
                var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                result = this.Load(fileStream, originalPath, service, progress, type, null);
                fileStream.Close();
                if (result == true) {
                    // Only reference drawings (externalID not 0) face this layer-format check,
                    // made against the settings just copied in by the stream overload. When false
                    // is returned here, the read data has already replaced this instance's fields.
                    if (this.externalID != 0) {
                        if (DatabaseFile.IsOldLayerVersion(this.settings) == true) {
                            string tmpMsg = "\r\n";
                            Application.Message.Error("図面のバージョンが「Rebro 2008 SP3」より古いため、読み込むことができません。\r\n" +
                                "現在のRebroで保存しなおしてから読み込んでください。\r\n" +
                                filename + tmpMsg);
                            return false;
                        }
                    }
                } else {
                    // The stream overload may already have reported the cause itself; this logs
                    // the file name as well.
                    Application.Message.Error(filename + "\r\n");
                }
            }
            catch (Exception) {
            }
            // Keeps this instance reachable until the return, as the other load methods do before
            // returning.
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Shortcut for an ordinary open with BatchOpenType.None.
        /// </summary>
        protected bool Load(string filename, string originalPath, string service, bool progress) {
            return this.Load(filename, originalPath, service, progress, BatchOpenType.None);
        }

        /// <summary>
        /// Reads fileStream, using filename only for the base path, messages and AcquireSettings.
        /// It returns true only when the read and language check succeed and, for a drawing opened
        /// on its own, the external-reference update also succeeds. On any earlier failure the
        /// fields stay as they were, but a false from UpdateExternalReferenceDatabases comes after
        /// they have been replaced. type and callback go to UpdateExternalReferenceDatabases, and
        /// type also picks the language message and whether a reference's language failure is
        /// reported.
        /// </summary>
        public bool Load(FileStream fileStream, string filename, string service, bool progress, BatchOpenType type, UpdateExternalReferenceDatabasesCallback callback) {
            DatabaseFile df = ((ProtectedClassManager)Application.ProtectedClassManager).NewDatabaseFile();

            df.BasePath = StringConvert.MakeBasePath(filename);
            df.CloudStorageService = service;

            // Handed to the reader and read back from it once the load succeeds. Reload does not
            // clear these fields, so a reload passes the previous folders in again.
            df.EmbbeddedFileFolderPath = this.EmbeddedFilesFolderPath;
            df.PDFDocumentsTemporaryFolder = this.pdfDocumentsTemporaryFolder;
            df.EmbeddedImagesInfoTemporaryFolder = this.embeddedImagesInfoTemporaryFolder;

            string embeddedStr;
            string errmsg = null;
            string tmpMsg;
            string multiLangMissingMsg;
            string multiLangMissingMsgForDrawingDialogs;
            // Drawing opened on its own: failures appear in a modal error box titled with the open
            // action. The language-failure text depends on whether this is an ordinary open, a
            // batch print or a batch export.
            if (this.externalID == 0) {
                if (type == Databases.BatchOpenType.Print) {
                    multiLangMissingMsg = "マルチランゲージ対応のレブロで保存されていないため、連続印刷できません。\n図面を連続印刷するには作図した言語のマルチランゲージ対応のレブロで保存してから連続印刷してください。";
                } else if (type == Databases.BatchOpenType.Export) {
                    multiLangMissingMsg = "マルチランゲージ対応のレブロで保存されていないため、一括保存できません。\n図面を一括保存するには作図した言語のマルチランゲージ対応のレブロで保存してから一括保存してください。";
                } else {
                    multiLangMissingMsg = "マルチランゲージ対応のレブロで保存されていないため、図面が開けません。\n図面を開くには作図した言語のマルチランゲージ対応のレブロで保存してから開いてください。";
                }

                // With progress false the reader gets a null status text; otherwise it gets the
                // label of the action.
                if (progress) {
                    embeddedStr = "開く";
                } else {
                    embeddedStr = null;
                }
                DatabaseFile.ReadResult readResult = df.Read(fileStream, false, embeddedStr, true, 15, 100, false, false);
                if (readResult == DatabaseFile.ReadResult.Error) {
                    // LastErrorMessage is matched as an exact code string. Each known code gets a
                    // fixed text, and unknown codes fall to the last branch, which appends the raw
                    // code in parentheses.
                    if (df.LastErrorMessage == "NotRebroFile") {
                        errmsg = "ファイルが破損しているか、メモリ不足のため"
                            + "\nこの図面を開くことができません。";
                    } else if (df.LastErrorMessage == "NewRebroFile") {
                        errmsg = "上位バージョンで保存された図面のため、開くことができません。";
                    } else if (df.LastErrorMessage == "Rebro2008File") {
                        errmsg = "Rebro2008の図面は、開くことができません。";
                    } else if (df.LastErrorMessage == "CrashFile") {
                        // CrashFile through CrashFile10 each map to their own support code,
                        // stepping in order from CrashFile as CR0100, so CrashFile7 shows CR0106.
                        errmsg = "この図面は、破損しているため開くことができません。" +
                            "\n（CR0100）" +
                            "\n復元方法については、サポートまでご連絡ください。";
                    } else if (df.LastErrorMessage == "CrashFile2") {
                        errmsg = "この図面は、破損しているため開くことができません。" +
                            "\n（CR0101）" +
                            "\n復元方法については、サポートまでご連絡ください。";
                    } else if (df.LastErrorMessage == "CrashFile3") {
                        errmsg = "この図面は、破損しているため開くことができません。" +
                            "\n（CR0102）" +
                            "\n復元方法については、サポートまでご連絡ください。";
                    } else if (df.LastErrorMessage == "CrashFile4") {
                        errmsg = "この図面は、破損しているため開くことができません。" +
                            "\n（CR0103）" +
                            "\n復元方法については、サポートまでご連絡ください。";
                    } else if (df.LastErrorMessage == "CrashFile5") {
                        errmsg = "この図面は、破損しているため開くことができません。" +
                            "\n（CR0104）" +
                            "\n復元方法については、サポートまでご連絡ください。";
                        // Only CrashFile5 to CrashFile10 also pass the code, file name and read
                        // settings to SendInfo; the first four crash codes only show the message.
                        SendInfo(df.LastErrorMessage, filename, df.Settings);
                    } else if (df.LastErrorMessage == "CrashFile6") {
                        errmsg = "この図面は、破損しているため開くことができません。" +
                            "\n（CR0105）" +
                            "\n復元方法については、サポートまでご連絡ください。";
                        SendInfo(df.LastErrorMessage, filename, df.Settings);
                    } else if (df.LastErrorMessage == "CrashFile7") {
                        string code = "CR0106";
                        errmsg = string.Format("この図面は、破損しているため開くことができません。" +
                            "\n（{0}）" +
                            "\n復元方法については、サポートまでご連絡ください。", code);
                        SendInfo(df.LastErrorMessage, filename, df.Settings);
                    } else if (df.LastErrorMessage == "CrashFile8") {
                        string code = "CR0107";
                        errmsg = string.Format("この図面は、破損しているため開くことができません。" +
                            "\n（{0}）" +
                            "\n復元方法については、サポートまでご連絡ください。", code);
                        SendInfo(df.LastErrorMessage, filename, df.Settings);
                    } else if (df.LastErrorMessage == "CrashFile9") {
                        string code = "CR0108";
                        errmsg = string.Format("この図面は、破損しているため開くことができません。" +
                            "\n（{0}）" +
                            "\n復元方法については、サポートまでご連絡ください。", code);
                        SendInfo(df.LastErrorMessage, filename, df.Settings);
                    } else if (df.LastErrorMessage == "CrashFile10") {
                        string code = "CR0109";
                        errmsg = string.Format("この図面は、破損しているため開くことができません。" +
                            "\n（{0}）" +
                            "\n復元方法については、サポートまでご連絡ください。", code);
                        SendInfo(df.LastErrorMessage, filename, df.Settings);
                    } else {
                        errmsg = "ファイルが破損しているか、メモリ不足のため"
                            + "\nこの図面を開くことができません。"
                            + "\n（" + df.LastErrorMessage + "）";
                    }

                    // Shown for every error code; the read data is discarded and this instance's
                    // fields stay untouched.
                    Application.MessageBox.ShowError(errmsg, "開く");

                    System.GC.KeepAlive(this);
                    return false;
                } else if (readResult == DatabaseFile.ReadResult.Cancel) {
                    // A cancelled read logs a warning naming the file instead of showing a box.
                    Application.Message.Warning("開く(" + filename + ")が中止されました");
                    System.GC.KeepAlive(this);
                    return false;
                }

                // The check passes when the read settings mark a multi-language save.
                // IgnoreDrawingLanguageCheck then clears any failure text, so with that option set
                // this check never stops the load.
                if (DatabaseFile.IsReadFileLanguageVersion(df.Settings) == true) {
                    tmpMsg = "";
                } else {
                    tmpMsg = multiLangMissingMsg;
                }

                if (Application.PartsOptionSettings.IgnoreDrawingLanguageCheck) {
                    tmpMsg = "";
                }

                if (string.IsNullOrEmpty(tmpMsg) == false) {
                    Application.MessageBox.ShowError(tmpMsg, "開く");

                    System.GC.KeepAlive(this);
                    return false;
                }
            } else if (this.externalID == UInt32.MaxValue) {
                multiLangMissingMsgForDrawingDialogs = "図枠に設定されている図面に、古いレブロバージョンの形式が含まれています。\nマルチランゲージ対応のレブロで保存してから参照してください。";
                if (progress) {
                    embeddedStr = "図枠の更新";
                } else {
                    embeddedStr = null;
                }
                DatabaseFile.ReadResult readResult = df.Read(fileStream, false, embeddedStr, true, 0, 100, true, true);
                if (readResult == DatabaseFile.ReadResult.Error) {
                    // Fewer codes are recognised here: every CrashFile variant after the first
                    // falls to the last branch with its raw code, and SendInfo is never called.
                    if (df.LastErrorMessage == "NotRebroFile") {
                        errmsg = "ファイルが破損しているか、メモリ不足のため、外部参照できません。";
                    } else if (df.LastErrorMessage == "NewRebroFile") {
                        errmsg = "上位バージョンで保存された図面のため、外部参照できません。";
                    } else if (df.LastErrorMessage == "Rebro2008File") {
                        errmsg = "Rebro2008の図面は、外部参照できません。";
                    } else if (df.LastErrorMessage == "CrashFile") {
                        errmsg = "ファイルが破損しているため、この図面を開くことができません。\n復元が可能な場合があります。復元が必要な場合はサポートまでご連絡ください。";
                    } else {
                        errmsg = "ファイルが破損しているか、メモリ不足のため、外部参照できません。（" + df.LastErrorMessage + "）";
                    }

                    Application.Message.Error(errmsg);

                    System.GC.KeepAlive(this);
                    return false;
                } else if (readResult == DatabaseFile.ReadResult.Cancel) {
                    Application.Message.Warning("外部参照の読み込み(" + filename + ")が中止されました");
                    System.GC.KeepAlive(this);
                    return false;
                }

                if (DatabaseFile.IsReadFileLanguageVersion(df.Settings) == true) {
                    tmpMsg = "";
                } else {
                    tmpMsg = multiLangMissingMsgForDrawingDialogs;
                }

                if (Application.PartsOptionSettings.IgnoreDrawingLanguageCheck) {
                    tmpMsg = "";
                }

                if (string.IsNullOrEmpty(tmpMsg) == false) {
                    // During batch print or export a language failure makes this reference fail
                    // silently; other open types log tmpMsg first.
                    switch (type) {
                        case BatchOpenType.Print:
                        case BatchOpenType.Export: {
                            System.GC.KeepAlive(this);
                            return false;
                        }
                        default: {
                            Application.Message.Error(tmpMsg);

                            System.GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            } else {
                // External reference: handled exactly like the frame branch, differing only in the
                // status label and the wording of the language message.
                multiLangMissingMsgForDrawingDialogs = "外部参照に設定されている図面に、古いレブロバージョンの形式が含まれています。\nマルチランゲージ対応のレブロで保存してから参照してください。";
                if (progress) {
                    embeddedStr = "外部参照の更新";
                } else {
                    embeddedStr = null;
                }
                DatabaseFile.ReadResult readResult = df.Read(fileStream, false, embeddedStr, true, 0, 100, true, true);
                if (readResult == DatabaseFile.ReadResult.Error) {
                    if (df.LastErrorMessage == "NotRebroFile") {
                        errmsg = "ファイルが破損しているか、メモリ不足のため、外部参照できません。";
                    } else if (df.LastErrorMessage == "NewRebroFile") {
                        errmsg = "上位バージョンで保存された図面のため、外部参照できません。";
                    } else if (df.LastErrorMessage == "Rebro2008File") {
                        errmsg = "Rebro2008の図面は、外部参照できません。";
                    } else if (df.LastErrorMessage == "CrashFile") {
                        errmsg = "ファイルが破損しているため、この図面を開くことができません。\n復元が可能な場合があります。復元が必要な場合はサポートまでご連絡ください。";
                    } else {
                        errmsg = "ファイルが破損しているか、メモリ不足のため、外部参照できません。（" + df.LastErrorMessage + "）";
                    }

                    Application.Message.Error(errmsg);

                    System.GC.KeepAlive(this);
                    return false;
                } else if (readResult == DatabaseFile.ReadResult.Cancel) {
                    Application.Message.Warning("外部参照の読み込み(" + filename + ")が中止されました");
                    System.GC.KeepAlive(this);
                    return false;
                }

                if (DatabaseFile.IsReadFileLanguageVersion(df.Settings) == true) {
                    tmpMsg = "";
                } else {
                    tmpMsg = multiLangMissingMsgForDrawingDialogs;
                }

                if (Application.PartsOptionSettings.IgnoreDrawingLanguageCheck) {
                    tmpMsg = "";
                }

                if (string.IsNullOrEmpty(tmpMsg) == false) {
                    switch (type) {
                        case BatchOpenType.Print:
                        case BatchOpenType.Export: {
                            System.GC.KeepAlive(this);
                            return false;
                        }
                        default: {
                            Application.Message.Error(tmpMsg);

                            System.GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }

            // Copying starts only after the read and language checks have passed, so neither kind
            // of failure leaves this instance half replaced. Recent users and both document GUIDs
            // are taken only here, not in CompositeLoad.
            this.recentUserInfos = df.RecentUserInfos;
            this.documentGUID = df.DocumentGUID;
            this.documentRevisionGUID = df.DocumentRevisionGUID;
            // The read entities are wrapped in a new DbEntitiesEx. The loop below then points each
            // entity back at this database and marks it Normal, whatever status it was read with.
            this.entities = new DbEntitiesEx(df.Entities);
            this.settings = df.Settings;
            this.movieScenes = df.MovieScenes;
            this.scenes = df.Scenes;
            this.cachePartsAssembly = df.PartsAssembly;
            this.cachePartsSheets = df.PartsSheets;
            this.calculations = df.Caluculations;
            this.pdfDocuments = df.PDFDocuments;
            this.pdfDocumentsTemporaryFolder = df.PDFDocumentsTemporaryFolder;
            this.embeddedImagesInfo = df.EmbeddedImagesInfo;
            this.embeddedImagesInfoTemporaryFolder = df.EmbeddedImagesInfoTemporaryFolder;

            // Called once the newly read parts sheets are in place.
            this.ResetCachePartsSheets();

            foreach (var dbEntity in this.entities.Values) {
                dbEntity.database = this;
                dbEntity.status = EntityStatus.Normal;
            }

            // filename and service are the values passed in, so for the path-based Load they are
            // originalPath and the cloud service name.
            this.AcquireSettings(filename, service);

            if (this.externalID == 0) {
                // Cache-only loading of external references needs both settings true; a missing
                // setting counts as false.
                bool forceLoadFromCache = Application.Settings.GetBoolean("CloudStorage.UseGlobalCache", false) == true && Application.Settings.GetBoolean("CloudStorage.ForceLoadFromExternalReferenceCache", false) == true;

                // Only a drawing opened on its own refreshes its external and frame references. A
                // false here returns after the fields were replaced, with no message from this
                // method.
                if (this.UpdateExternalReferenceDatabases(type, callback, forceLoadFromCache) == false) {
                    return false;
                }

                // A non-embedded frame is reloaded from its own file, while an embedded one is
                // rebuilt from the frame entities and settings stored in this drawing.
                if (this.frameExternalReferenceSetting.Embed == false) {
                    this.ReloadFrameExternalReferenceDatabases();
                } else {
                    this.SetFrameExternalReferenceDatabases(df.FrameExternalReferenceEntities, df.FrameExternalReferenceSettings);
                }
            }

            // Registers the loaded entities for the OpenFile database event; Reload and Close call
            // RemoveToDatabaseEventEntities with CloseFile before clearing.
            DbEntity.AddToDatabaseEventEntities(this.entities, DbEntity.DatabaseEventArg.OpenFile);

            this.UpdateExternalFloorHeightSetting();
            this.UpdateFrameExternalReferenceSetting();
            this.UpdateDrillInfos();

            // The saved application version string is turned into a number for the two comparisons
            // below.
            uint version = StringConvert.GetVersion(this.settings.get_String("Application.Version"));
            if (this.externalID == 0) {
                if (this.InterferencePanel != null) {
                    this.InterferencePanel.SortListInterferenceNo();
                }

                // Masking with 0xFFFFFF00 drops the lowest byte, so versions differing only there
                // count as equal. For example, 0x05020103 against 0x05020100 gives no message,
                // while 0x05030000 against 0x05020100 does. The load still returns true; a message
                // is only logged.
                if ((version & 0xFFFFFF00) > (Application.Info.Version & 0xFFFFFF00)) {
                    Application.Message.Error(string.Format("上位バージョン（{0}）で保存された図面を開きました。上位で追加されている情報は、引き継がれません。", this.settings.get_String("Application.ProductVersion")));
                }
            } else {
                // Reference drawings stored at or below this version number have their single-line
                // settings read by Load_Old.
                if (version <= 17040385) {
                    this.singleLineSetting.Load_Old(this.settings);
                }
            }

            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Overloads that fill in BatchOpenType.None, a null callback, or both.
        /// </summary>
        public bool Load(FileStream fileStream, string filename, string service, bool progress, BatchOpenType type) {
            return this.Load(fileStream, filename, service, progress, type, null);
        }

        public bool Load(FileStream fileStream, string filename, string service, bool progress, UpdateExternalReferenceDatabasesCallback callback) {
            return this.Load(fileStream, filename, service, progress, BatchOpenType.None, callback);
        }

        public bool Load(FileStream fileStream, string filename, string service, bool progress) {
            return this.Load(fileStream, filename, service, progress, BatchOpenType.None, null);
        }

        /// <summary>
        /// 図面を開いてデータベースを復元する
        /// 外部参照ファイルは自動更新しない
        /// </summary>
        /// <param name="fileStream">ファイルストリーム</param>
        /// <param name="filename">ファイル名</param>
        /// <param name="service">クラウドストレージサービス名</param>
        /// <param name="temporaryFilename">仮登録ファイル名</param>
        /// <returns>成功した場合はtrue、失敗した場合はfalse</returns>
        public bool Restore(FileStream fileStream, string filename, string service, string temporaryFilename) {
            // Forwards to the five-parameter Restore with null as the last argument.
            return this.Restore(fileStream, filename, service, temporaryFilename, null);
        }

        /// <summary>
        /// 合成
        /// </summary>
        /// <param name="fileStream">ファイルストリーム</param>
        /// <param name="msg">ステータスメッセージ</param>
        /// <returns>成功ならtrue、失敗またはキャンセルならfalse</returns>
        public bool CompositeLoad(FileStream fileStream, string msg) {
            // Reads another drawing into this instance following Load's flow, with fewer steps.
            // There is no cloud service, no temporary-folder paths are passed in, and
            // IgnoreDrawingLanguageCheck is not honoured. References are not refreshed, and msg
            // serves as the reader's status text and as the title and prefix of messages.
            DatabaseFile df = ((ProtectedClassManager)Application.ProtectedClassManager).NewDatabaseFile();

            // The base path comes from the stream's own Name.
            df.BasePath = StringConvert.MakeBasePath(fileStream.Name);

            if (this.externalID == 0) {
                // Called with the second argument true, where Load passes false.
                DatabaseFile.ReadResult readResult = df.Read(fileStream, true, msg, true, 0, 100, true, false);
                if (readResult == DatabaseFile.ReadResult.Error) {
                    string errmsg;
                    if (df.LastErrorMessage == "NotRebroFile") {
                        errmsg = "ファイルが破損しているか、メモリ不足のため"
                            + "\nこの図面を読み込むことができません。";
                    } else if (df.LastErrorMessage == "NewRebroFile") {
                        errmsg = "上位バージョンで保存された図面のため、読み込むことができません。";
                    } else {
                        errmsg = "ファイルが破損しているか、メモリ不足のため"
                            + "\nこの図面を読み込むことができません。"
                            + "\n（" + df.LastErrorMessage + "）";
                    }

                    Application.MessageBox.ShowError(errmsg, msg);

                    System.GC.KeepAlive(this);
                    return false;
                } else if (readResult == DatabaseFile.ReadResult.Cancel) {
                    Application.Message.Warning(msg + "が中止されました");
                    System.GC.KeepAlive(this);
                    return false;
                }

                string multiLangMissingMsg = "マルチランゲージ対応のレブロで保存されていないため、図面が開けません。\n図面を開くには作図した言語のマルチランゲージ対応のレブロで保存しなおしてください。";
                string tmpMsg;
                if (DatabaseFile.IsReadFileLanguageVersion(df.Settings) == true) {
                    tmpMsg = "";
                } else {
                    tmpMsg = multiLangMissingMsg;
                }

                if (string.IsNullOrEmpty(tmpMsg) == false) {
                    Application.MessageBox.ShowError(tmpMsg, msg);

                    System.GC.KeepAlive(this);
                    return false;
                }
            } else {
                //外部参照ファイル
                DatabaseFile.ReadResult readResult = df.Read(fileStream, true, msg, true, 0, 100, true, true);
                // A reference drawing skips the language check; only read errors and cancels stop
                // it.
                if (readResult == DatabaseFile.ReadResult.Error) {
                    string errmsg;
                    if (df.LastErrorMessage == "NotRebroFile") {
                        errmsg = "ファイルが破損しているか、メモリ不足のため、この図面を読み込むことができません。";
                    } else if (df.LastErrorMessage == "NewRebroFile") {
                        errmsg = "上位バージョンで保存された図面のため、読み込むことができません。";
                    } else {
                        errmsg = "ファイルが破損しているか、メモリ不足のため、この図面を読み込むことができません。（" + df.LastErrorMessage + "）";
                    }
                    Application.Message.Error(errmsg);

                    System.GC.KeepAlive(this);
                    return false;
                } else if (readResult == DatabaseFile.ReadResult.Cancel) {
                    Application.Message.Warning(msg + "が中止されました");
                    System.GC.KeepAlive(this);
                    return false;
                }
            }

            this.entities = new DbEntitiesEx(df.Entities);
            this.settings = df.Settings;
            this.movieScenes = df.MovieScenes;
            this.scenes = df.Scenes;
            this.cachePartsAssembly = df.PartsAssembly;
            this.cachePartsSheets = df.PartsSheets;
            this.calculations = df.Caluculations;
            this.pdfDocuments = df.PDFDocuments;
            this.pdfDocumentsTemporaryFolder = df.PDFDocumentsTemporaryFolder;
            this.embeddedImagesInfo = df.EmbeddedImagesInfo;
            this.embeddedImagesInfoTemporaryFolder = df.EmbeddedImagesInfoTemporaryFolder;

            this.ResetCachePartsSheets();

            foreach (var dbEntity in this.entities.Values) {
                dbEntity.database = this;
                dbEntity.status = EntityStatus.Normal;
            }

            // Settings are acquired from the stream's path with no cloud service.
            this.AcquireSettings(fileStream.Name, null);

            DbEntity.AddToDatabaseEventEntities(this.entities, DbEntity.DatabaseEventArg.OpenFile);

            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// ダウンコンバージョン
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <param name="version">バージョン</param>
        /// <param name="title">ステータスメッセージ</param>
        /// <param name="embeddedDirPath">PDFなどの埋め込みファイルを出力するフォルダパス</param>
        /// <returns>成功ならtrue、失敗またはキャンセルならfalse</returns>
        public bool SaveDownConvert(string filename, string version, string title, string embeddedDirPath) {
            FileStream fileStream = null;
            try {
                // FileMode.Create replaces any existing file, and FileShare.None blocks other
                // access while writing. An open failure is shown in a box titled with title and
                // ends the method before anything changes.
                fileStream = new FileInfo(filename).Open(FileMode.Create, FileAccess.Write, FileShare.None);
            } catch (Exception e) {
                Application.MessageBox.ShowError(e.Message, title);
                return false;
            }

            uint uVersion = StringConvert.GetVersion(version);

            this.UpdateSettings(filename, null, this.entities);

            ValleLia.Tools.SettingsProvider settings = this.OptimizeSettings(this.settings, uVersion);

            // The stamp goes into the settings returned by OptimizeSettings under one fixed key,
            // so each down-conversion overwrites the previous stamp there.
            settings.set_String("Database.DownConvertHistory.1", System.DateTime.Now.ToString());

            DatabaseFile df = ((ProtectedClassManager)Application.ProtectedClassManager).NewDatabaseFile();
            df.Version = version;
            // Marked as down-converted by a suffix on the product name and given the target
            // version number.
            df.DocumentInformation = this.CreateDocumentInformation(Application.Info.ProductName + " (DownConvert)", uVersion);
            df.Entities = this.entities;
            df.Settings = settings;
            df.MovieScenes = this.movieScenes;
            df.Scenes = this.scenes;

            // Parts sheets, PDFs and embedded images are limited to those the current entities
            // use, while entities, scenes and calculations are passed whole.
            df.PartsSheets = this.GetUsePartsSheets(this.entities);

            df.Caluculations = this.calculations;
            df.PDFDocuments = this.GetUsePDFDocuments(this.entities);
            df.EmbeddedImagesInfo = this.GetUseEmbeddedImagesInfo(this.entities);

            df.ConvertVersion = uVersion;

            df.RecentUserInfos = this.recentUserInfos.Clone();

            Database frameExternalReferenceDatabase = this.frameExternalReferenceDatabase;
            // The frame's entities and settings are handed over only when a frame database is
            // loaded and set to embed.
            if (frameExternalReferenceDatabase != null) {
                if (this.frameExternalReferenceSetting.Embed == true) {
                    df.FrameExternalReferenceEntities = frameExternalReferenceDatabase.entities;
                    df.FrameExternalReferenceSettings = this.frameExternalReferenceDatabase.settings;
                }
            }

            df.BasePath = StringConvert.MakeBasePath(filename);

            // Only targets at or above this version number get an embedded-file folder, with a
            // null or empty embeddedDirPath becoming an empty string. For lower targets the
            // property is left as the new DatabaseFile has it.
            if (uVersion >= 0x04010000) {
                if (string.IsNullOrEmpty(embeddedDirPath) == false) {
                    df.EmbbeddedFileFolderPath = embeddedDirPath;
                } else {
                    df.EmbbeddedFileFolderPath = "";
                }
            }

            // Unlike Save, this leaves the dirty flag, the undo clean position and the document
            // revision GUID unchanged; after the write the method returns true.
            df.Write(fileStream, title, 70, 100, false);
            fileStream.Close();

            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 図面を開きなおしてデータベースを作り直す
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>成功した場合はtrue、失敗した場合はfalse</returns>
        public bool Reload(string filename) {
            // Entities leave the database event list under CloseFile while they still exist,
            // before the collections below are emptied.
            DbEntity.RemoveToDatabaseEventEntities(this.entities, DbEntity.DatabaseEventArg.CloseFile);

            //図面生成時のデフォルト値に戻す
            this.newEntityID = 0;

            // Clears what Close clears, with some differences. External and frame references,
            // shading documents, PDF documents and embedded images are kept, and layouts get no
            // ClearDrawEntity. Calculations are cleared in place before Load replaces them.
            this.entities.Clear();
            this.undo.Clear();
            this.redo.Clear();

            if (this.backupEntities != null) {
                this.backupEntities.Clear();
            }

            this.temporaryIDs.Clear();

            this.cachePartsAssembly = null;
            this.cachePartsSheets = null;
            this.layers.Clear();
            this.layouts.Clear();
            this.viewports.Clear();
            this.layerMask.Clear();
            this.layoutOrder = null;
            this.layoutGroupOrder = null;

            ValleLia.Tools.Calculations calculations = this.calculations;
            if (calculations != null) {
                calculations.Clear();
            }

            this.settings.Clear();
            this.patterns.CustomPatterns.Clear();

            // Marked clean with no clean undo position, since the undo history has just been
            // emptied.
            this.dirtyFlag = false;
            this.undoNotDirtyPosition = null;

            // Reads the file from disk again with filename as both read path and original path, no
            // cloud service and progress shown, and returns that result as is.
            return this.Load(filename, filename, null, true, BatchOpenType.None);
        }

        /// <summary>
        /// 図面を閉じてデータベースを破棄する
        /// </summary>
        public void Close() {
            // Entities leave the database event list while they still exist, before anything is
            // cleared.
            DbEntity.RemoveToDatabaseEventEntities(this.entities, DbEntity.DatabaseEventArg.CloseFile);

            // Reference databases are released first, then shading documents, then the drawing's
            // own data.
            this.externalReferenceDatabases.Clear();
            this.ClearFrameExternalReferenceDatabases();
            this.RemoveShadingDocument();
            this.RemoveShadingDocumentOfViewportBarAll();

            this.entities.Clear();
            this.undo.Clear();
            this.redo.Clear();

            if (this.backupEntities != null) {
                this.backupEntities.Clear();
            }

            this.temporaryIDs.Clear();

            this.cachePartsAssembly = null;
            this.cachePartsSheets = null;
            this.layers.Clear();
            // Layout draw entities are cleared before the layout collection itself.
            this.layouts.ClearDrawEntity();
            this.layouts.Clear();
            this.viewports.Clear();
            this.layerMask.Clear();
            this.layoutOrder = null;
            this.layoutGroupOrder = null;

            this.settings.Clear();
            this.patterns.CustomPatterns.Clear();

            // Open PDF documents are closed before their temporary folder may be deleted.
            if (this.pdfDocuments != null) {
                this.pdfDocuments.AllClose();
                this.pdfDocuments = null;
                if (string.IsNullOrEmpty(this.pdfDocumentsTemporaryFolder) == false) {
                    // A folder is deleted only when its last path segment starts with
                    // TemporaryFolder; a path ending in a separator gives an empty name and is
                    // never deleted. Either way the path is forgotten.
                    if (Path.GetFileName(this.pdfDocumentsTemporaryFolder).StartsWith("TemporaryFolder")) {
                        Application.Temporary.DeleteFolder(this.pdfDocumentsTemporaryFolder);
                    }
                    this.pdfDocumentsTemporaryFolder = null;
                }
            }

            // Embedded images follow the same rule for their temporary folder.
            if (this.embeddedImagesInfo != null) {
                this.embeddedImagesInfo.Clear();
                this.embeddedImagesInfo = null;
                if (string.IsNullOrEmpty(this.embeddedImagesInfoTemporaryFolder) == false) {
                    if (Path.GetFileName(this.embeddedImagesInfoTemporaryFolder).StartsWith("TemporaryFolder")) {
                        Application.Temporary.DeleteFolder(this.embeddedImagesInfoTemporaryFolder);
                    }
                    this.embeddedImagesInfoTemporaryFolder = null;
                }
            }

            // The document reference is dropped last.
            this.document = null;
        }
    }
}
