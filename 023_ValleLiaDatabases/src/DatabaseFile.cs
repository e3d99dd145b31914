/*
 * Holds every part of a drawing in public fields and saves or loads them as a chain of named
 * sections; subclasses supply the container framing, such as the header, the optional AesManaged
 * encryption and the section boundaries, through the abstract Begin/End methods. Saving goes Write
 * → BeginWriteDatabase, which picks databaseVersion and the AesManaged → WriteCore, which writes
 * the sections in a fixed order → EndWriteDatabase. Loading goes Read → BeginReadDatabase, which
 * returns the stream to read sections from → ReadCore, which loops BeginReadSection/EndReadSection
 * and dispatches on the section name → default objects, parts path conversion, user history
 * handling and the optional CheckCracking. ReadSkipSectionForExternal, SettingsRead and
 * ReadDocumentInformation run the same section loop but load only a few section names. Several
 * section bodies change layout with databaseVersion, and the binary formatted ones are filtered
 * through DrawingFileBinder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;

using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Primitives;
using ValleLia.Databases;

namespace ValleLia.Databases
{
    using Version = System.String;

    /// <summary>
    /// データベースファイルの処理を提供します。
    /// </summary>
    public abstract class DatabaseFile
    {
        #region プロパティ

        /// <summary>
        /// アプリケーションのバージョンを表すテキストを取得または設定します。
        /// </summary>
        public Version Version;

        /// <summary>
        /// プロダクトのバージョンを表すテキストを取得または設定します。
        /// </summary>
        public Version ProductVersion;

        /// <summary>
        /// アプリケーションのビルド番号を表すテキストを取得または設定します。
        /// </summary>
        public string Build;

        /// <summary>
        /// 言語表すテキストを取得または設定します。
        /// </summary>
        public string Language;

        /// <summary>
        /// 図面変換経歴を表すユーザ情報のバージョンを取得または設定します。
        /// </summary>
        public uint ConvertVersion;

        /// <summary>
        /// 製品情報を取得します。
        /// </summary>
        public DocumentInformation DocumentInformation;

        /// <summary>
        /// 図形情報を取得または設定します。
        /// </summary>
        public DbEntities Entities;

        /// <summary>
        /// 設定を取得または設定します。
        /// </summary>
        public SettingsProvider Settings;

        /// <summary>
        /// アニメーションを取得または設定します。
        /// </summary>
        public MovieScenes MovieScenes;

        /// <summary>
        /// シーンを取得または設定します。
        /// </summary>
        public Scenes Scenes;

        /// <summary>
        /// 部品アセンブリを取得または設定します。バージョン６のものです。
        /// </summary>
        public PartsAssembly PartsAssembly;

        /// <summary>
        /// 部品アセンブリを取得または設定します。
        /// </summary>
        public PartsSheets PartsSheets;

        /// <summary>
        /// 計算を取得または設定します。
        /// </summary>
        public Calculations Caluculations;

        /// <summary>
        /// ＰＤＦファイルの取り込みデータを取得または設定します。
        /// </summary>
        public PDFDocuments PDFDocuments;

        /// <summary>
        /// ＰＤＦファイルの取り込みデータが入っているフォルダパスを取得または設定します。
        /// </summary>
        /// <remarks>ＰＤＦファイルの取り込みデータは、実行時にこのフォルダパスに展開されます。開放のタイミングは保証しません。</remarks>
        public string PDFDocumentsTemporaryFolder;

        /// <summary>
        /// 関連図面の図形情報を取得または設定します。
        /// </summary>
        public DbEntities FrameExternalReferenceEntities;

        /// <summary>
        /// 関連図面の設定を取得または設定します。
        /// </summary>
        public SettingsProvider FrameExternalReferenceSettings;

        /// <summary>
        /// 添付ファイル群があるパスを取得または設定します。
        /// </summary>
        /// <remarks>添付ファイルは、実行時にこのフォルダパスに展開されます。開放のタイミングは保証されません。</remarks>
        public string EmbbeddedFileFolderPath;

        /// <summary>
        /// 取り込み図面情報を取得または設定します。
        /// </summary>
        public EmbeddedImagesInfo EmbeddedImagesInfo;

        /// <summary>
        /// 取り込み図面があるパスを取得または設定します。
        /// </summary>
        /// <remarks>取り込み図面は、実行時にこのフォルダパスに展開されます。開放のタイミングは保証していません。</remarks>
        public string EmbeddedImagesInfoTemporaryFolder;

        /// <summary>
        /// 図形処理時の１パケット図形数を表す定数を取得します。
        /// </summary>
        public const int EntityPartitionSize = 1000;

        /// <summary>
        /// 直前に発生した処理エラーの理由文を取得します。
        /// </summary>
        public string LastErrorMessage;

        /// <summary>
        /// 図形の読み書きで基準とするパスを取得または設定します。
        /// </summary>
        public string BasePath;

        /// <summary>
        /// 図形の読み書きで使用するクラウドストレージサービスを取得または設定します。
        /// </summary>
        public string CloudStorageService;

        /// <summary>
        /// 図面の利用者履歴を取得または設定します。
        /// </summary>
        public RecentUserInfos RecentUserInfos;

        /// <summary>
        /// 図面を識別するGUIDを取得または設定します。
        /// </summary>
        public string DocumentGUID;

        /// <summary>
        /// 図面の版を識別するGUIDを取得または設定します。
        /// </summary>
        public string DocumentRevisionGUID;
        #endregion

        #region 派生クラスで実装するメソッド

        /// <summary>
        /// データベースの書き込みを開始します。
        /// </summary>
        protected abstract void BeginWriteDatabase(Stream stream, bool isAsAcademicStyle, ref uint databaseVersion, ref AesManaged aesManaged);

        /// <summary>
        /// データベースの書き込みを終了します。
        /// </summary>
        protected abstract void EndWriteDatabase(Stream stream, AesManaged aesManaged);

        /// <summary>
        /// データベースの読み込みを開始し、セクションを読み込むストリームを返します。
        /// </summary>
        protected abstract Stream BeginReadDatabase(Stream stream, SourceType sourceType, ref bool isAsAcademicStyle, ref uint databaseVersion, ref AesManaged aesManaged);

        /// <summary>
        /// セクションの書き込みを開始します。
        /// </summary>
        protected abstract long BeginWriteSection(Stream stream, string sectionName, bool isAsAcademicStyle, AesManaged aesManaged);

        /// <summary>
        /// セクションの書き込みを終了します。
        /// </summary>
        protected abstract void EndWriteSection(Stream stream, long position, AesManaged aesManaged);

        /// <summary>
        /// セクションの読み込みを開始します。セクションがなければ 0 を返します。
        /// </summary>
        protected abstract long BeginReadSection(Stream stream, bool isAsAcademicStyle, ref string sectionName, AesManaged aesManaged);

        /// <summary>
        /// セクションの読み込みを終了します。
        /// </summary>
        protected abstract void EndReadSection(Stream stream, long position, AesManaged aesManaged);

        /// <summary>
        /// 旧形式で保存するために利用者履歴を設定へ書き込みます。
        /// </summary>
        protected abstract void WriteRecentUserInfosToSettingsForDownConvert();

        /// <summary>
        /// アカデミック版独自の形式に変換して書き込みます。
        /// </summary>
        protected abstract void WriteConvertForAcademicStyle(Stream stream, Stream contentStream);

        /// <summary>
        /// 読み込んだ利用者履歴を検査します。
        /// </summary>
        protected abstract void ReadCheckRecentUserInfos();

        /// <summary>
        /// 設定に残された利用者履歴を引き継ぎます。
        /// </summary>
        protected abstract void ReadTakeOverRecentUserInfosAtSettings();

        /// <summary>
        /// 設定に残された利用者履歴を削除します。
        /// </summary>
        protected abstract void RemoveTakeOverRecentUserInfosAtSettings();

        /// <summary>
        /// アカデミック版独自の形式から変換して読み込みます。
        /// </summary>
        protected abstract ReadResult ReadConvertForAcademicStyle(Stream stream, Stream contentStream);

        /// <summary>
        /// 利用者履歴の暗号化に使用する AesManaged を生成します。
        /// </summary>
        protected abstract AesManaged GenerateUserRecentAesManaged();

        /// <summary>
        /// 利用者履歴のセクションを書き込みます。
        /// </summary>
        protected abstract void WriteUserRecentInfosSection(Stream stream);

        /// <summary>
        /// 利用者履歴のセクションを読み込みます。
        /// </summary>
        protected abstract void ReadUserRecentInfosSection(Stream stream, int sectionSize);
        #endregion

        #region パブリックメソッド

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public DatabaseFile()
        {
            // A new instance takes the running application's version, product version, build and
            // language; Write later stamps these four fields into Settings under the
            // "Application.*" keys, so a fresh object saves as the running application's version.
            // Read does not change these fields.
            Version = ValleLia.Application.Info.VersionText;
            ProductVersion = ValleLia.Application.Info.ProductVersion;
            Build = ValleLia.Application.Info.Build;
            Language = ValleLia.Application.Info.Language;
            // Keeps this instance reachable until this point; it has no effect on any value. The
            // same call closes most methods below.
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 現在の図面情報を指定したストリーム部へ書き込みます。
        /// </summary>
        /// <param name="stream">書き込み先のストリーム部</param>
        /// <param name="progressMessage">進捗ダイアログに表示するメッセージ</param>
        /// <param name="progressStartPos">進捗率の始点(0%の位置を0～100で指定し、100%の位置を決定する。)</param>
        /// <param name="progressEndPos">進捗率の終点(0%の位置を0～100で指定し、100%の位置を決定する。)</param>
        /// <param name="isAsAcademicStyle">アカデミック版独自の形式にする場合は true。</param>
        public void Write(Stream stream, string progressMessage, int progressStartPos, int progressEndPos, bool isAsAcademicStyle)
        {
            // Sub-range of the progress bar that is kept for the embedded file section at the end
            // of WriteCore.
            int progressEmbedStart, progressEmbedEnd;
            uint databaseVersion;
            AesManaged aesManaged = null;

            // Progress is shown only when a message is given; the bool overload turns false into a
            // null message.
            bool progress = progressMessage != null;

            // WriteCore writes the Entities and Settings sections unconditionally and calls
            // Settings.Write, so both must be non-null before any section is written.
            if (Entities == null)
            {
                Entities = new DbEntities();
            }

            if (Settings == null)
            {
                Settings = new SettingsProvider();
            }
            // These stamps overwrite whatever "Application.*" values the last Read left in
            // Settings, so the saved Settings section always carries this object's own version
            // fields.
            Settings.set_String("Application.Version", Version);
            Settings.set_String("Application.ProductVersion", ProductVersion);
            Settings.set_String("Application.Build", Build);
            Settings.set_String("Application.Language", Language);

            try
            {
                // With no embedded file folder, the embedded range collapses onto the end point
                // and the main bar keeps the whole range.
                progressEmbedStart = progressEndPos;
                progressEmbedEnd = progressEndPos;
                if (progress)
                {
                    // When the folder exists, the main bar gets the first three quarters and the
                    // embedded files the rest. Example: start 0, end 100 gives prog 75, so the
                    // main bar runs 0–75 and the embedded files 75–100; start 20, end 60 gives
                    // 40*3/4 = 30, so the main bar runs 20–50 and the embedded files 50–60.
                    if (!string.IsNullOrEmpty(EmbbeddedFileFolderPath) && System.IO.Directory.Exists(EmbbeddedFileFolderPath))
                    {
                        int prog = progressEndPos - progressStartPos;
                        prog = prog * 3 / 4;

                        progressEmbedStart = prog + progressStartPos;
                        progressEmbedEnd = progressEndPos;

                        progressEndPos = progressEmbedStart;
                    }

                    Application.ProgressBar.Start(false, progressMessage, progressStartPos, progressEndPos, 0, 100, 1, 5);
                }
                // Both are passed by ref: the subclass chooses the database version for this save
                // and may supply the AesManaged that every section call then receives.
                databaseVersion = 0;
                aesManaged = null;
                BeginWriteDatabase(stream, isAsAcademicStyle, ref databaseVersion, ref aesManaged);

                Stream stm = stream;
                // Because of the inner test this runs only for a non-academic save with a database
                // version below 0x0202 and a non-null history. It has to happen before WriteCore,
                // because it puts the history into Settings and the Settings section is written
                // there.
                if(isAsAcademicStyle || (databaseVersion < 0x0202))
                {
                    if (!isAsAcademicStyle && RecentUserInfos != null)
                    {
                        this.WriteRecentUserInfosToSettingsForDownConvert();
                    }
                }
                this.WriteCore(stream: stm, progressMessage: progressMessage, isAsAcademicStyle: isAsAcademicStyle, databaseVersion: databaseVersion, progress: progress, progressEmbedStart: progressEmbedStart, progressEmbedEnd: progressEmbedEnd, aesManaged: aesManaged);

                // Closes the container only when every section was written; an exception skips
                // this and propagates to the caller after the finally block.
                this.EndWriteDatabase(stream, aesManaged);
            }
            finally
            {
                // The finally block only ends the progress bar; Write catches nothing, so failures
                // reach the caller.
                if (progress)
                {
                    Application.ProgressBar.End();
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 現在の図面情報を指定したストリーム部へ書き込みます。
        /// </summary>
        /// <param name="stream">書き込み先のストリーム部</param>
        /// <param name="progress">進捗ダイアログ表示するかどうかを表します。</param>
        /// <param name="progressMessage">進捗ダイアログに表示するメッセージ</param>
        /// <param name="isAsAcademicStyle">アカデミック版独自の形式にする場合は true。</param>
        public void Write(Stream stream, bool progress, string progressMessage, bool isAsAcademicStyle)
        {
            // Uses the full 0–100 progress range and maps the bool flag onto the null or non-null
            // message rule of the main overload.
            this.Write(stream, progress ? progressMessage : null, 0, 100, isAsAcademicStyle);
        }
        /// <summary>
        /// 現在の図面情報を指定したファイルへ書き込みます。
        /// </summary>
        /// <param name="filename">書き込み先のファイル</param>
        /// <param name="progressMessage">進捗ダイアログに表示するメッセージ</param>
        /// <param name="progressStartPos">進捗率の始点(0%の位置を0～100で指定し、100%の位置を決定する。)</param>
        /// <param name="progressEndPos">進捗率の終点(0%の位置を0～100で指定し、100%の位置を決定する。)</param>
        /// <param name="isAsAcademicStyle">アカデミック版独自の形式にする場合は true。</param>
        public void Write(string filename, string progressMessage, int progressStartPos, int progressEndPos, bool isAsAcademicStyle)
        {
            FileStream stm = null;
            try
            {
                // FileMode.Create makes a new file or truncates an existing one before any section
                // is written.
                stm = new FileStream(filename, FileMode.Create, FileAccess.Write);
                this.Write(stream: stm, progressMessage: progressMessage, progressStartPos: progressStartPos, progressEndPos: progressEndPos, isAsAcademicStyle: isAsAcademicStyle);
            }
            finally
            {
                // The stream is closed even when Write throws; the caller still sees the
                // exception.
                if (stm != null)
                {
                    stm.Close();

                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes each section between BeginWriteSection, which returns a position, and
        /// EndWriteSection, which is given that same position back. Entities, Settings and
        /// IdentificationInfo are always written; DocumentRecentUserInfos only for a non-academic
        /// save; the other sections only when their data is present. No "Parts" section is written
        /// here: PartsAssembly is only read from files.
        /// </summary>
        private void WriteCore(Stream stream, string progressMessage, bool isAsAcademicStyle, uint databaseVersion, bool progress, int progressEmbedStart, int progressEmbedEnd, AesManaged aesManaged)
        {

            if (DocumentInformation != null)
            {
                // DocumentInformation comes first when present; ReadCore ignores this name, and
                // only ReadDocumentInformation loads it.
                long position = BeginWriteSection(stream, "DocumentInformation", isAsAcademicStyle, aesManaged);
                DocumentInformation.Write(stream);
                GC.KeepAlive(this);
                EndWriteSection(stream, position, aesManaged);
            }

            long pos1 = BeginWriteSection(stream, "Entities", isAsAcademicStyle, aesManaged);
            // WriteEntitiesSection turns the version into entity format 1 for 0x0200 and above,
            // and 0 below.
            WriteEntitiesSection(stream, (int)databaseVersion, progress);
            EndWriteSection(stream, pos1, aesManaged);

            if (!isAsAcademicStyle)
            {
                // Written only on the non-academic path, so the academic flag is passed as a plain
                // false.
                long posx0 = BeginWriteSection(stream, "DocumentRecentUserInfos", false, aesManaged);
                WriteUserRecentInfosSection(stream);
                EndWriteSection(stream, posx0, aesManaged);
            }

            // Settings now holds the "Application.*" stamps from Write and, for older database
            // versions, the history copied in by WriteRecentUserInfosToSettingsForDownConvert.
            long pos2 = BeginWriteSection(stream, "Settings", isAsAcademicStyle, aesManaged);
            Settings.Write(stream);
            GC.KeepAlive(this);
            EndWriteSection(stream, pos2, aesManaged);

            // Always written; missing GUIDs are stored as empty strings by
            // WriteIdentityInformationSection.
            long posx2 = BeginWriteSection(stream, "IdentificationInfo", isAsAcademicStyle, aesManaged);
            WriteIdentityInformationSection(stream);
            EndWriteSection(stream, posx2, aesManaged);

            if (MovieScenes != null)
            {
                long pos3 = BeginWriteSection(stream, "MovieScenes", isAsAcademicStyle, aesManaged);
                // Movie scenes are written uncompressed with BinaryFormatter;
                // ReadMovieScenesSection reads the leading flag and handles either case.
                WriteMovieScenesSection(stream, false);
                EndWriteSection(stream, pos3, aesManaged);
            }
            if (Scenes != null)
            {
                long pos4;
                if (StringConvert.GetVersion(Version) <= StringConvert.GetVersion("5.2.0.0"))
                {
                    pos4 = BeginWriteSection(stream, "Scenes", isAsAcademicStyle, aesManaged);
                    WriteScenesSection(stream, false);
                }
                else
                {
                    pos4 = BeginWriteSection(stream, "Scenes2", isAsAcademicStyle, aesManaged);
                    new ScenesWriter(stream).Write(Scenes);
                    GC.KeepAlive(this);
                }

                EndWriteSection(stream, pos4, aesManaged);
            }

            if (PartsSheets != null)
            {
                long pos17 = BeginWriteSection(stream, "PartsSheets01", isAsAcademicStyle, aesManaged);
                // The parts sheet cache uses format 1 for database versions from 0x0200 and 0
                // below; ReadPartsSheetsSection_Ver01 applies the same rule when loading
                // "PartsSheets01".
                PartsSheets.SaveCacheSheets(databaseVersion >= 0x0200 ? 1 : 0, stream);
                GC.KeepAlive(this);
                EndWriteSection(stream, pos17, aesManaged);
            }

            if (this.Caluculations != null)
            {
                long pos21 = BeginWriteSection(stream, "Caluculations", isAsAcademicStyle, aesManaged);
                // The calculations are saved into a fresh SettingsProvider with the database
                // version, and that provider is written as the section body.
                WriteCaluculationsSection(stream, databaseVersion);
                EndWriteSection(stream, pos21, aesManaged);
            }

            PDFDocuments pdf = PDFDocuments;
            if (pdf != null)
            {
                // An empty PDF collection writes no section, so reading such a file leaves
                // PDFDocuments null.
                if (pdf.Count > 0)
                {
                    long pos26 = BeginWriteSection(stream, "PDFDocuments", isAsAcademicStyle, aesManaged);
                    PDFDocuments.Write(stream);
                    GC.KeepAlive(this);
                    EndWriteSection(stream, pos26, aesManaged);
                }
            }

            if (this.FrameExternalReferenceEntities != null)
            {
                long pos4646 = BeginWriteSection(stream, "FrameExternalReferenceEntities", isAsAcademicStyle, aesManaged);
                // Uses the same version-to-format rule as the main Entities section, with no
                // progress updates.
                WriteFrameExternalReferenceEntitiesSection(stream, (int)databaseVersion);
                EndWriteSection(stream, pos4646, aesManaged);
            }
            if (this.FrameExternalReferenceSettings != null)
            {
                long pos3434343 = BeginWriteSection(stream, "FrameExternalReferenceSettings", isAsAcademicStyle, aesManaged);
                this.FrameExternalReferenceSettings.Write(stream);
                GC.KeepAlive(this);
                EndWriteSection(stream, pos3434343, aesManaged);
            }

            EmbeddedImagesInfo info = EmbeddedImagesInfo;
            if (info != null)
            {
                // Images are written from the temporary folder they were unpacked to, so the
                // section is skipped without that folder or when the collection is empty.
                if (info.Count > 0)
                {
                    if (!string.IsNullOrEmpty(EmbeddedImagesInfoTemporaryFolder))
                    {
                        long pos343434 = BeginWriteSection(stream, "EmbeddedImagesInfo", isAsAcademicStyle, aesManaged);
                        WriteEmbeddedImagesInfoSection(stream);
                        EndWriteSection(stream, pos343434, aesManaged);
                    }
                }
            }

            // The section is written whenever a path is set, even if the folder is missing;
            // WriteEmbeddedFileNamesSection then writes only a zero length. The step 1 and pitch 5
            // match the values Write passes to ProgressBar.Start.
            if (!string.IsNullOrEmpty(this.EmbbeddedFileFolderPath))
            {
                long pos3425 = BeginWriteSection(stream, "EmbeddedFileNames", isAsAcademicStyle, aesManaged);
                WriteEmbeddedFileNamesSection(stream, progressMessage, progressEmbedStart, progressEmbedEnd, 1, 5);
                EndWriteSection(stream, pos3425, aesManaged);
            }
        }

        /// <summary>
        /// ストリーム格納部から図面情報を読み込みます。
        /// </summary>
        /// <param name="stream">読み込み元の格納部</param>
        /// <param name="partsPathConvert">パーツパスを変値する場合は true。</param>
        /// <param name="progressMessage">進捗ダイアログに表示するメッセージ</param>
        /// <param name="progressCancel">プログレスのキャンセルを有効にする場合は true。</param>
        /// <param name="progressStartPos">進捗率の始点(0%の位置を0～100で指定し、100%の位置を決定する。)</param>
        /// <param name="progressEndPos">進捗率の終点(0%の位置を0～100で指定し、100%の位置を決定する。)</param>
        /// <param name="skipEmbedFiles">埋め込みファイルの読み込みを省略する場合は true。</param>
        /// <param name="isExternal">外部参照用データベースにするなら true。</param>
        /// <param name="check">不当性を検査する場合は true。</param>
        /// <param name="sourceType">バッファの種類を指定します。</param>
        /// <returns>処理結果を返します。</returns>
        public ReadResult Read(Stream stream, bool partsPathConvert, string progressMessage, bool progressCancel, int progressStartPos, int progressEndPos, bool skipEmbedFiles, bool isExternal, bool check, SourceType sourceType)
        {
            bool isAsAcademicStyle;
            bool progress = progressMessage != null;
            // Clears every field that Read can load, so sections missing from the file leave these
            // null. DocumentInformation, the FrameExternalReference fields and the two GUIDs are
            // not cleared and keep their earlier values when their sections are absent.
            Entities = null;
            Settings = null;
            MovieScenes = null;
            Scenes = null;
            this.PartsAssembly = null;
            this.PartsSheets = null;
            Caluculations = null;
            PDFDocuments = null;
            EmbeddedImagesInfo = null;
            RecentUserInfos = null;

            isAsAcademicStyle = false;
            uint databaseVersion = 0;

            try
            {
                if (progress)
                {
                    Application.ProgressBar.Start(progressCancel, progressMessage, progressStartPos, progressEndPos, 0, 100, 1, 5);
                }
                AesManaged aesManaged = null;
                // The returned stream is the one the sections are read from, which may not be the
                // stream passed in. This call also reports the academic flag, the database version
                // and any AesManaged for the section calls; null means the container was not
                // accepted.
                Stream stm = BeginReadDatabase(stream, sourceType, ref isAsAcademicStyle, ref databaseVersion, ref aesManaged);
                if (stm == null)
                {
                    Application.ProgressBar.End();
                    return ReadResult.Error;
                }
                // A Cancel result returns at once, skipping the defaults and post-processing
                // below, so Entities and Settings may still be null.
                ReadResult result = this.ReadCore(stm, skipEmbedFiles, isExternal, isAsAcademicStyle, databaseVersion, progress, aesManaged);
                if (result != ReadResult.Success)
                {
                    Application.ProgressBar.End();
                    return result;
                }

                if (progress)
                {
                    Application.ProgressBar.End();
                }
            }
            catch (Exception e)
            {
                if (progress)
                {
                    Application.ProgressBar.End();
                }
                LastErrorMessage = e.Message;
                return ReadResult.Error;
            }

            // A file without these sections still yields empty, usable collections.
            if (Entities == null)
            {
                Entities = new DbEntities();
            }

            if (Settings == null)
            {
                Settings = new SettingsProvider();
            }

            // Runs after Settings exists, because PartsPathConvert reads the file's version from
            // Settings.
            if (partsPathConvert)
            {
                this.PartsPathConvert();
            }

            // History order: files from 0x0202 carry their own history section, which is checked
            // here; history kept inside Settings is then taken over for every file; for older
            // non-academic files that copy is then removed from Settings.
            if (!isAsAcademicStyle)
            {
                if (databaseVersion >= 0x0202)
                {
                    this.ReadCheckRecentUserInfos();
                }
            }
            this.ReadTakeOverRecentUserInfosAtSettings();
            if (Settings != null)
            {
                if (!isAsAcademicStyle)
                {
                    if (databaseVersion < 0x0202)
                    {
                        this.RemoveTakeOverRecentUserInfosAtSettings();
                    }
                }
            }
            // CheckCracking reports a rejected file by throwing ApplicationException, which Read
            // does not catch.
            if (check)
            {
                CheckCracking(Settings, RecentUserInfos);
            }

            GC.KeepAlive(this);
            return ReadResult.Success;
        }

        /// <summary>
        /// ストリーム格納部から図面情報を読み込みます。
        /// </summary>
        /// <param name="stream">読み込み元のストリーム格納部</param>
        /// <param name="partsPathConvert">パーツパスを変値する場合は true</param>
        /// <param name="progressMessage">進捗ダイアログに表示するメッセージ</param>
        /// <param name="progressCancel">プログレスのキャンセルを有効にする場合は true。</param>
        /// <param name="progressStartPos">進捗率の始点(0%の位置を0～100で指定し、100%の位置を決定する。)</param>
        /// <param name="progressEndPos">進捗率の終点(0%の位置を0～100で指定し、100%の位置を決定する。)</param>
        /// <param name="skipEmbedFiles">埋め込みファイルの読み込みを省略する場合は true。</param>
        /// <param name="isExternal">外部参照用データベースにするなら true</param>
        /// <returns>処理結果を返します。</returns>
        public ReadResult Read(Stream stream, bool partsPathConvert, string progressMessage, bool progressCancel, int progressStartPos, int progressEndPos, bool skipEmbedFiles, bool isExternal)
        {
            // Checks the file and treats the stream as a file source.
            return this.Read(stream, partsPathConvert, progressMessage, progressCancel, progressStartPos, progressEndPos, skipEmbedFiles, isExternal, true, SourceType.File);
        }

        public ReadResult Read(Stream stream, bool partsPathConvert, string progressMessage, bool progressCancel, int progressStartPos, int progressEndPos, bool skipEmbedFiles, bool isExternal, bool check)
        {
            // Lets the caller turn the check off; the source is still a file.
            return this.Read(stream, partsPathConvert, progressMessage, progressCancel, progressStartPos, progressEndPos, skipEmbedFiles, isExternal, check, SourceType.File);
        }

        public ReadResult Read(Stream stream, bool progress, bool progressCancel, string progressMessage, bool partsPathConvert, bool skipEmbedFiles, bool isExternal, SourceType sourceType)
        {
            // These bool-flag overloads never run the check and always use the full 0–100 progress
            // range.
            return this.Read(stream, partsPathConvert, progress ? progressMessage : null, progressCancel, 0, 100, skipEmbedFiles, isExternal, false, sourceType);
        }

        public ReadResult Read(Stream stream, bool progress, bool progressCancel, string progressMessage, bool partsPathConvert, bool skipEmbedFiles, bool isExternal)
        {
            return this.Read(stream, partsPathConvert, progress ? progressMessage : null, progressCancel, 0, 100, skipEmbedFiles, isExternal, false, SourceType.File);
        }
        /// <summary>
        /// ファイルから図面情報を読み込みます。
        /// </summary>
        /// <param name="filename">読み込み元のファイル</param>
        /// <param name="partsPathConvert">パーツパスを変値する場合は true</param>
        /// <param name="progressMessage">進捗ダイアログに表示するメッセージ</param>
        /// <param name="progressCancel">プログレスのキャンセルを有効にする場合は true。</param>
        /// <param name="progressStartPos">進捗率の始点(0%の位置を0～100で指定し、100%の位置を決定する。)</param>
        /// <param name="progressEndPos">進捗率の終点(0%の位置を0～100で指定し、100%の位置を決定する。)</param>
        /// <param name="skipEmbedFiles">埋め込みファイルの読み込みを省略する場合は true。</param>
        /// <param name="isExternal">外部参照用データベースにするなら true</param>
        /// <returns>処理結果を返します。</returns>
        public ReadResult Read(string filename, bool partsPathConvert, string progressMessage, bool progressCancel, int progressStartPos, int progressEndPos, bool skipEmbedFiles, bool isExternal)
        {
            // Opens the file read-only; an open or read failure gives Error with the message in
            // LastErrorMessage. The stream is closed after the inner Read returns.
            ReadResult result = ReadResult.Success;
            try
            {
                FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                result = this.Read(stream: stream, partsPathConvert: partsPathConvert, progressMessage: progressMessage, progressCancel: progressCancel, progressStartPos: progressStartPos, progressEndPos: progressEndPos, skipEmbedFiles: skipEmbedFiles, isExternal: isExternal);
                stream.Close();
            }
            catch (Exception err)
            {
                result = ReadResult.Error;
                LastErrorMessage = err.Message;
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Loops until BeginReadSection returns 0, dispatching on the section name. The returned
        /// position is treated as the offset where the section ends (see the history branch), and
        /// EndReadSection receives it after every section, including names with no branch here and
        /// sections skipped by isExternal.
        /// </summary>
        private ReadResult ReadCore(Stream stream, bool skipEmbedFiles, bool isExternal, bool isAsAcademicStyle, uint databaseVersion, bool progress, AesManaged aesManaged)
        {
            string sectionName = null;
            long position;
            while((position = BeginReadSection(stream, isAsAcademicStyle, ref sectionName, aesManaged)) != 0)
            {
                if (sectionName == "Settings")
                {
                    // Database versions 0 to 2 keep Settings as a BinaryFormatter graph; later
                    // versions use SettingsProvider's own format.
                    switch (databaseVersion)
                    {
                        case 0:
                        case 1:
                        case 2:
                            ReadSettingsSection_Ver02(stream);
                            break;

                        default:
                            ReadSettingsSection(stream);
                            break;
                    }
                }
                else if (sectionName == "IdentificationInfo")
                {
                    ReadIdentityInformationSection(stream);
                }
                else if (sectionName == "MovieScenes")
                {
                    // An external reference database skips movie scenes, scenes and embedded
                    // files; EndReadSection still moves past them.
                    if (!isExternal)
                    {
                        ReadMovieScenesSection(stream);
                    }
                }
                else if (sectionName == "Scenes")
                {
                    if (!isExternal)
                    {
                        ReadScenesSection(stream);
                    }
                }
                else if (sectionName == "Scenes2")
                {
                    if (!isExternal)
                    {
                        ScenesReader reader = new ScenesReader(stream);
                        Scenes = reader.Read();
                        GC.KeepAlive(this);
                    }
                }
                else if (sectionName == "Parts")
                {
                    // Versions 0 to 2 store the parts assembly as a BinaryFormatter graph; later
                    // versions use PartsAssemblyReader.
                    switch (databaseVersion)
                    {
                        case 0:
                        case 1:
                        case 2:
                            ReadPartsSection_Ver02(stream);
                            break;

                        default:
                            {
                                PartsAssemblyReader reader = new PartsAssemblyReader(stream);
                                this.PartsAssembly = reader.Read();
                                GC.KeepAlive(this);
                                break;
                            }

                    }
                }
                else if (sectionName == "PartsSheets")
                {
                    // "PartsSheets" is the old cache layout; "PartsSheets01" is the layout
                    // WriteCore writes.
                    ReadPartsSheetsSection_Ver00(stream);
                }
                else if (sectionName == "PartsSheets01")
                {
                    ReadPartsSheetsSection_Ver01(stream, (int)databaseVersion);
                }
                else if (sectionName == "Caluculations")
                {
                    ReadCaluculationsSection(stream);
                }
                else if (sectionName == "PDFDocuments")
                {
                    ReadPDFDocumentsSection(stream);
                }
                else if (sectionName == "FrameExternalReferenceEntities")
                {
                    ReadFrameExternalReferenceEntitiesSection(stream, (int)databaseVersion);
                }
                else if (sectionName == "FrameExternalReferenceSettings")
                {
                    ReadFrameExternalReferenceSettingsSection(stream);
                }
                else if (sectionName == "EmbeddedImagesInfo")
                {
                    ReadEmbeddedImagesInfoSection(stream);
                }
                else if (sectionName == "EmbeddedFileNames")
                {
                    if (!isExternal)
                    {
                        if (!skipEmbedFiles)
                        {
                            ReadEmbeddedFileNamesSection(stream, progress);
                        }
                    }
                }
                else if (sectionName == "DocumentRecentUserInfos")
                {
                    // The body size is the section end minus the current position. Example:
                    // position 5000 with the stream at 4200 gives 800 bytes.
                    ReadUserRecentInfosSection(stream, (int)(position - stream.Position));
                }
                else if (sectionName == "Entities")
                {
                    // Version 0 stores a count followed by single entities; versions 1 and 2 store
                    // entity lists in partitions whose count comes from Settings; later versions
                    // use EntityReader.
                    if(databaseVersion == 0)
                    {
                        ReadEntitiesSection_Ver00(stream, progress);
                    }
                    else
                    {
                        switch (databaseVersion)
                        {
                            case 1:
                            case 2:
                                {
                                    // If no Settings section has been read yet, an empty provider
                                    // is created so the partition count can still be looked up.
                                    if(Settings== null)
                                    {
                                        Settings = new SettingsProvider();
                                    }
                                    int partitionCount = Settings.get_Int32("Database.EntityPartitionCount");
                                    ReadEntitiesSection_Ver02(stream, partitionCount, progress);
                                }
                                break;

                            default:
                                // Version 3 and above: the int cast then picks entity format 1
                                // from 0x0200 and format 0 below.
                                ReadEntitiesSection(stream, (int)databaseVersion, progress);
                                break;
                        }
                    }
                }

                EndReadSection(stream, position, aesManaged);
                // Cancellation is checked only between sections, and only while progress is shown;
                // Cancel leaves the fields read so far in place.
                if (progress && Application.ProgressBar.IsCancel())
                {
                    return ReadResult.Cancel;
                }
            }

            GC.KeepAlive(this);
            return ReadResult.Success;
        }

        /// <summary>
        /// ファイルから外部参照用にシーンと添付ファイルの情報のみを読み込みます。
        /// </summary>
        /// <param name="filename">読み込み元のファイル</param>
        /// <returns>処理結果を返します。</returns>
        public bool ReadSkipSectionForExternal(string filename)
        {
            // Loads only MovieScenes, Scenes, Scenes2 and EmbeddedFileNames, which an external
            // reference needs, and clears all other loaded fields. Entities and Settings stay
            // null, and no defaults are filled in.
            bool isAsAcademicStyle = false;
            uint databaseVersion = 0;
            string sectionName = null;
            Entities = null;
            Settings = null;
            MovieScenes = null;
            Scenes = null;
            this.PartsAssembly = null;
            this.PartsSheets = null;
            Caluculations = null;
            PDFDocuments = null;
            EmbeddedImagesInfo = null;
            RecentUserInfos = null;

            try
            {
                FileStream file = new FileStream(filename, FileMode.Open, FileAccess.Read);
                AesManaged aesManaged = null;
                Stream stream = BeginReadDatabase(file, SourceType.File, ref isAsAcademicStyle, ref databaseVersion, ref aesManaged);
                sectionName = null;
                long position;
                while ((position = BeginReadSection(stream, isAsAcademicStyle, ref sectionName, aesManaged)) != 0)
                {
                    if (sectionName == "MovieScenes")
                    {
                        ReadMovieScenesSection(stream);
                    }
                    else
                    {
                        if (sectionName == "Scenes")
                        {
                            ReadScenesSection(stream);
                        }
                        else
                        {
                            if (sectionName == "Scenes2")
                            {
                                ReadScenes2Section(stream);
                            }
                            else
                            {
                                if (sectionName == "EmbeddedFileNames")
                                {
                                    // Embedded files are unpacked here without progress updates,
                                    // into EmbbeddedFileFolderPath.
                                    ReadEmbeddedFileNamesSection(stream, false);
                                }
                            }
                        }
                    }

                    EndReadSection(stream, position, aesManaged);
                }
                file.Close();
            }
            catch(Exception err)
            {
                // Any failure returns false with the exception message kept.
                LastErrorMessage = err.Message;
                return false;
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// ファイルから設定情報の一部を読み込みます。
        /// </summary>
        /// <param name="filename">読み込み元のファイル</param>
        /// <returns>処理結果を返します。</returns>
        public bool SettingsRead(string filename)
        {
            // Reads only the Settings section, used by IsLowerVersionFile, and clears the other
            // loaded fields.
            bool isAsAcademicStyle = false;
            uint databaseVersion = 0;

            Entities = null;
            Settings = null;
            MovieScenes = null;
            Scenes = null;
            this.PartsAssembly = null;
            this.PartsSheets = null;
            Caluculations = null;
            PDFDocuments = null;
            EmbeddedImagesInfo = null;
            RecentUserInfos = null;

            string sectionName = null;
            try
            {
                FileStream file = new FileStream(filename, FileMode.Open, FileAccess.Read);
                AesManaged aesManaged = null;
                Stream stream = BeginReadDatabase(file, SourceType.File, ref isAsAcademicStyle, ref databaseVersion, ref aesManaged);
                sectionName = null;
                long position;
                while ((position = BeginReadSection(stream, isAsAcademicStyle, ref sectionName, aesManaged)) != 0)
                {
                    if (sectionName == "Settings")
                    {
                        switch (databaseVersion)
                        {
                            case 0:
                            case 1:
                            case 2:
                                ReadSettingsSection_Ver02(stream);
                                break;

                            default:
                                ReadSettingsSection(stream);
                                break;
                        }
                        // Stops at the first Settings section; the rest of the file is not read.
                        break;
                    }

                    EndReadSection(stream, position, aesManaged);
                }
                file.Close();
            }
            catch (Exception err)
            {
                LastErrorMessage = err.Message;
                return false;
            }

            // A file without a Settings section still returns true, with an empty provider, so
            // "Application.Version" lookups then see the empty provider.
            if (Settings == null)
            {
                Settings = new SettingsProvider();
            }

            return true;
        }
        /// <summary>
        /// ファイルから製品情報のみを読み込みます。
        /// </summary>
        /// <param name="filename">読み込み元のファイル</param>
        /// <returns>処理結果を返します。</returns>
        public bool ReadDocumentInformation(string filename)
        {
            bool isAsAcademicStyle = false;
            uint databaseVersion = 0;
            string sectionName = null;
            // Only DocumentInformation is reset; the result below is true only when its section
            // was found and read.
            DocumentInformation = null;
            try
            {
                FileStream file = new FileStream(filename, FileMode.Open, FileAccess.Read);
                AesManaged aesManaged = null;
                Stream stream = BeginReadDatabase(file, SourceType.File, ref isAsAcademicStyle, ref databaseVersion, ref aesManaged);
                sectionName = null;
                long position;
                while ((position = BeginReadSection(stream, isAsAcademicStyle, ref sectionName, aesManaged)) != 0)
                {
                    if (sectionName == "DocumentInformation")
                    {
                        ReadDocumentInformationSection(stream);
                        // Stops once the section is read; the other sections are never visited.
                        break;
                    }

                    EndReadSection(stream, position, aesManaged);
                }
                file.Close();
            }
            catch (Exception err)
            {
                LastErrorMessage = err.Message;
                return false;
            }

            GC.KeepAlive(this);
            return DocumentInformation != null;
        }
        #endregion

        #region 内部プロセス
        /// <summary>
        /// パーツパスの変換を施します。
        /// </summary>
        /// <param name="version">処理するバージョン値</param>
        public void PartsPathConvert(uint version)
        {
            // Builds the table name from the version as eight hex digits. Example: 0x020100 gives
            // "PartsPathConvert00020100.txt". The directory string is joined to the name directly,
            // so it must end with a separator.
            string filename = string.Format("PartsPathConvert{0:X8}.txt", version);

            PathConvertInfos infos = new PathConvertInfos();
            String directoryPath = Application.Directories.Parts.ProgramFiles;
            // If the table cannot be loaded, nothing is changed; otherwise every entity and the
            // material settings are converted with it.
            if (infos.Load(directoryPath + filename))
            {
                DbEntities entities = Entities;
                if (entities != null)
                {
                    foreach (DbEntity entity in entities.Values)
                    {
                        entity.ConvertParts(infos);
                    }
                }

                // The material settings are numbered "StaticSettings.Facility.DifferentMaterial1",
                // 2 and so on; the loop stops at the first missing or empty value. Settings must
                // be non-null here.
                int x = 1;
                string InvalidText = "";
                for (string materialLine = Settings.GetString("StaticSettings.Facility.DifferentMaterial" + 1, InvalidText); !string.IsNullOrEmpty(materialLine); materialLine = Settings.GetString("StaticSettings.Facility.DifferentMaterial" + x, InvalidText))
                {
                    // The first '|' field is kept; each later field is a '$' list of converted
                    // entries. Example: "A|p1$p2|" becomes "A|" + Convert(p1) + "$" + Convert(p2)
                    // + "|", and empty pieces stay empty.
                    string[] words1 = materialLine.Split(new char[] { '|' });
                    for (int i1 = 1; i1 < words1.Length; ++i1)
                    {
                        if (!string.IsNullOrEmpty(words1[i1]))
                        {
                            string[] words2 = words1[i1].Split(new char[] { '$' });
                            for (int i2 = 0; i2 < words2.Length; ++i2)
                            {
                                if (!string.IsNullOrEmpty(words2[i2]))
                                {
                                    words2[i2] = infos.Convert(words2[i2]);
                                }
                            }

                            words1[i1] = string.Join("$", words2);
                        }
                    }

                    string ValidText = string.Join("|", words1);
                    // The rebuilt line is written back under the same key before the next number
                    // is read.
                    Settings["StaticSettings.Facility.DifferentMaterial" + x] = ValidText;
                    ++x;
                }

                // After a conversion the cached part data no longer matches the converted paths,
                // so both are dropped. PartsPathConvert() keeps copies from before this for
                // PartsGUIDConvert.
                this.PartsAssembly = null;
                this.PartsSheets = null;
            }
        }


        /// <summary>
        /// 図面のバージョンに応じてパーツパスの変換を施します。
        /// </summary>
        public void PartsPathConvert()
        {
            SettingsProvider settings = Settings;
            if (settings != null)
            {
                // The file's version is taken from the Settings just read, not from this object's
                // Version field.
                uint databaseVersion = StringConvert.GetVersion(settings.get_String("Application.Version"));
                // Saved first, because each table conversion below clears PartsAssembly and
                // PartsSheets; PartsGUIDConvert gets these saved values.
                PartsAssembly oldPartsAssembly = PartsAssembly;
                PartsSheets partsSheetsBuffer = this.PartsSheets;
                // The tables are applied cumulatively in ascending order: a value at or below
                // 0x020100 passes through all three, and a value of 0x020150 only through the
                // 0x020200 and 0x020300 tables.
                if (databaseVersion <= 0x020100)
                {
                    PartsPathConvert(0x020100);
                }
                if (databaseVersion <= 0x020200)
                {
                    PartsPathConvert(0x020200);
                }
                if (databaseVersion <= 0x020300)
                {
                    PartsPathConvert(0x020300);
                }

                if (databaseVersion < 0x01040000)
                {
                    // Only files below 0x01040000 get the GUID conversion, which also rebuilds
                    // PartsSheets from the old assembly.
                    PartsGUIDConvert(oldPartsAssembly, partsSheetsBuffer);
                }
            }
        }

        public void PartsGUIDConvert(PartsAssembly partsAssemblyBuf, PartsSheets partsSheetsBuf)
        {
            string filename = "PartsPathConvertGUID.txt";
            PathConvertInfos convertInfos = new PathConvertInfos();
            String directoryPath = Application.Directories.Parts.ProgramFiles;
            directoryPath += filename;
            // If the GUID table loads, old assembly items are moved into user parts, and then
            // entities and material settings are converted. Without the table only the parametric
            // step below runs.
            if (convertInfos.Load(directoryPath))
            {
                if (partsAssemblyBuf != null)
                {
                    // When there is an old assembly but no sheets, new sheets are created to
                    // receive the moved user parts.
                    if (partsSheetsBuf == null)
                    {
                        partsSheetsBuf = new PartsSheets();
                    }

                    foreach (string itemIdBefore in partsAssemblyBuf.Keys)
                    {
                        string s;
                        s = convertInfos.Convert(itemIdBefore);
                        if (!string.IsNullOrEmpty(s))
                        {
                            // Only converted IDs of the form "UserParts\<name>..." that do not
                            // start with "GUID\" are moved; a new user part named words[1] is
                            // filled from the old part.
                            if (!s.StartsWith(@"GUID\"))
                            {
                                string[] words = s.Split(new char[] { '\\' });
                                if (words != null && words.Length > 1)
                                {
                                    if (words[0] == @"UserParts")
                                    {
                                        Parts parts;
                                        parts = partsAssemblyBuf[itemIdBefore];
                                        if (parts != null)
                                        {
                                            PartsItem partsItem = partsSheetsBuf.CreateUserParts(words[1], false);
                                            partsItem.SetFromOldParts(parts, null);

                                            // Adds an entry mapping the old item ID to the new
                                            // part's FullID, so the entity conversion below points
                                            // entities at the moved part.
                                            convertInfos.Add(itemIdBefore, partsItem.FullID);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
                DbEntities entities = Entities;
                if (entities != null)
                {
                    foreach (DbEntity entity in entities.Values)
                    {
                        entity.ConvertParts(convertInfos);
                    }
                }
                int x1 = 1;
                string empty = "";
                // Same material line rewrite as in PartsPathConvert(uint), now with the GUID table
                // plus the entries added above.
                for (string materialLine = Settings.GetString("StaticSettings.Facility.DifferentMaterial" + 1, empty); !string.IsNullOrEmpty(materialLine); materialLine = Settings.GetString("StaticSettings.Facility.DifferentMaterial" + x1, empty))
                {
                    string[] words1 = materialLine.Split(new char[] { '|' });
                    for (int i1 = 1; i1 < words1.Length; ++i1)
                    {
                        if (!string.IsNullOrEmpty(words1[i1]))
                        {
                            string[] words2 = words1[i1].Split(new char[] { '$' });
                            for (int i2 = 0; i2 < words2.Length; ++i2)
                            {
                                if (!string.IsNullOrEmpty(words2[i2]))
                                {
                                    words2[i2] = convertInfos.Convert(words2[i2]);
                                }
                            }

                            words1[i1] = string.Join("$", words2);
                        }
                    }

                    Settings["StaticSettings.Facility.DifferentMaterial" + x1] = string.Join("|", words1);
                    ++x1;
                }
            }
            if (Entities != null)
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                string fileName = @"Parametric.txt";
                string path = Application.Directories.Parts.ProgramFiles + fileName;
                // A missing Parametric.txt only shows a message; the entities still get
                // ConvertGUID, with an empty dictionary.
                if (!File.Exists(path))
                {
                    Application.MessageBox.Show("Parametric.txt がみつかりません。");
                }
                else
                {
                    // The file is read as Shift_JIS text, one mapping per line.
                    StreamReader streamReader = new StreamReader(path, System.Text.Encoding.GetEncoding("Shift_JIS"));
                    while (streamReader.Peek() >= 0)
                    {
                        string str = streamReader.ReadLine();
                        char[] chArr = { '>' };
                        // A line "a>b>c>d" maps the key "a\c>d" to the GUID "b": fields from the
                        // third on are joined back with '>'. Lines with fewer than three fields
                        // are skipped, and a later line with the same key replaces an earlier one.
                        string[] strArr = str.Split(chArr);
                        if (strArr.Length >= 3)
                        {
                            string value = strArr[2];
                            for (int i = 3; i < strArr.Length; i++)
                            {
                                value = value + @">" + strArr[i];
                            }

                            string guid = strArr[1];
                            dictionary[strArr[0] + @"\" + value] = guid;
                        }
                    }
                }

                foreach (DbEntity entity in Entities.Values)
                {
                    entity.ConvertGUID(dictionary);
                }
            }

            // The old assembly is discarded, and PartsSheets gets the sheets passed in or created
            // above; this restores sheets cleared by the table conversions.
            PartsAssembly = null;
            this.PartsSheets = partsSheetsBuf;
        }

        static public bool IsOldLayerVersion(SettingsProvider settings)
        {
            // Compares the numeric version of the file's "Application.Version" setting with a
            // fixed threshold.
            return StringConvert.GetVersion(settings.get_String("Application.Version")) < 0x01020300;
        }
        /// <summary>
        /// ファイルのバージョンが、読み込み可能な言語のバージョンであるかどうかを検査します。
        /// </summary>
        /// <param name="settings">判定する図面情報</param>
        static public bool IsReadFileLanguageVersion(SettingsProvider settings)
        {
            // Files at 0x04000000 and above are always readable; older files only when GetLanguage
            // gives "JP".
            uint version = StringConvert.GetVersion(settings.get_String("Application.Version"));
            bool IsVersionCompatible = true;
            if (version < 0x04000000)
            {
                IsVersionCompatible = GetLanguage(settings) == "JP";

            }

            return IsVersionCompatible;
        }
        /// <summary>
        /// Skipped entirely when the debug flag "NotCheckCracking" is set. Each rule that matches
        /// throws ApplicationException with its own message, and the first match ends the check.
        /// </summary>
        static private void CheckCracking(SettingsProvider settings, RecentUserInfos recentUserInfos)
        {
            if (!Application.get_Debug("NotCheckCracking"))
            {
                string filename;
                uint serialNumber;
                string version;
                string build;
                int x, uiCount;

                // Settings lists UI.Count entries stored under keys "UI.<n>.SN", "PV", "VS" and
                // "BN".
                uiCount = settings.get_Int32("UI.Count");
                for (x = 0; x < uiCount; ++x)
                {
                    filename = string.Format("UI.{0}.", x);
                    serialNumber = settings.get_UInt32(filename + "SN");
                    string product = settings.get_String(filename + "PV");
                    version = settings.get_String(filename + "VS");
                    build = settings.get_String(filename + "BN");
                    // An entry with serial 0 must have its "PV" text start with its "VS" text.
                    if (serialNumber == 0)
                    {
                        if (!product.StartsWith(version))
                        {
                            throw new System.ApplicationException("CrashFile");
                        }
                    }
                    else if (serialNumber == 0x0000793A)
                    {
                        if (Application.Info.SerialNumber != 0x0000793A)
                        {
                            throw new System.ApplicationException("CrashFile2");
                        }
                        else
                        {
                            continue;
                        }
                    }
                    // A fixed version and build pair is rejected for every other entry.
                    if ((version == "3.0.1.1") && (build == "0316.1014"))
                    {
                        throw new System.ApplicationException("CrashFile3");
                    }
                }

                // recentUserInfos is used without a null test, so it must be set when check is
                // true; each history entry is tested against fixed serial strings, a version with
                // a build prefix, and a product prefix.
                for (x = 0; x < recentUserInfos.Count; ++x)
                {
                    RecentUserInfo u;
                    u = recentUserInfos[x];
                    if (u != null)
                    {
                        if (u.SerialNumber == "13330CS")
                        {
                            throw new System.ApplicationException("CrashFile4");
                        }
                        else if (u.SerialNumber == "33333CS")
                        {
                            throw new System.ApplicationException("CrashFile7");
                        }
                        else if (u.SerialNumber == "99999CS")
                        {
                            throw new System.ApplicationException("CrashFile8");
                        }
                        else if (u.SerialNumber == "30001JX")
                        {
                            throw new System.ApplicationException("CrashFile9");
                        }
                        else if ((u.Version == "06.00.00.00") && u.Build.StartsWith("1101."))
                        {
                            throw new System.ApplicationException("CrashFile5");

                        }
                        else if (u.Product.StartsWith("ARebro"))
                        {
                            // The product prefix rule rejects the file only when the running
                            // application lacks the academic option.
                            if (!Application.Info.AcademicOption)
                                throw new System.ApplicationException("CrashFile6");
                        }
                    }
                }

                // A file with no history at all is rejected when its stored version is one fixed
                // value.
                if (recentUserInfos.Count == 0)
                {
                    if (settings.get_String("Application.Version") == "7.0.0.8")
                    {
                        throw new System.ApplicationException("CrashFile10");
                    }
                }
            }
        }
        /// <summary>
        /// 図面情報がＲｅｂｒｏ２００８のものであるかどうかを判定します。
        /// </summary>
        /// <returns>Ｒｅｂｒｏ２００８である場合は true。</returns>
        static public bool IsRebro2008File(string filename)
        {
            // Reads the first length-prefixed string with BinaryReader.ReadString and accepts four
            // fixed header texts. Any exception, such as a missing or short file, leaves the
            // result false.
            bool result = false;
            FileStream file = null;
            try
            {
                file = new FileStream(filename, FileMode.Open, FileAccess.Read);
                BinaryReader r = new BinaryReader(file);
                string text = r.ReadString();
                if (text == "ValleLia Database Ver0.0")
                {
                    result = true;
                }
                else if (text == "ValleLia Database Ver0.1")
                {
                    result = true;
                }
                else if (text == "Rebro Database Ver0.2")
                {
                    result = true;
                }
                else if (text == "Rebro Database Ver1.0")
                {
                    result = true;
                }

            }
            catch (Exception)
            {
            }

            finally
            {
                if (file != null)
                {
                    file.Close();

                }
            }

            return result;
        }

        /// <summary>
        /// ファイルが、現在使用中のバージョンより古いバージョンかどうかを判定します。
        /// </summary>
        /// <param name="filename">判定する図面情報のファイル</param>
        static public bool IsLowerVersionFile(string filename)
        {
            // DatabaseFile is abstract, so the concrete instance comes from the application's
            // ProtectedClassManager.
            DatabaseFile db = ((ProtectedClassManager)Application.ProtectedClassManager).NewDatabaseFile();
            // An unreadable file counts as not lower.
            if (!db.SettingsRead(filename))
            {
                return false;
            }
            // Clears the low 8 bits of the running version before comparing. Example: 0x07000108
            // becomes 0x07000100, so a file whose value equals 0x07000100 is not treated as lower.
            uint myVersion = Application.Info.Version & 0xFFFFFF00;
            return StringConvert.GetVersion(db.Settings.get_String("Application.Version")) < myVersion;
        }
        static public string GetLanguage(SettingsProvider settings)
        {
            uint version = StringConvert.GetVersion(settings.get_String("Application.Version"));
            string language = settings.GetString("Application.Language", "");
            // A stored language is used only for files at 0x04000000 and above. Such a file with
            // an empty language falls through to the next test and gives "JP".
            if (!string.IsNullOrEmpty(language))
            {
                if (version >= 0x04000000)
                {
                    return language;
                }
            }
            // Older files are judged by version range: from 0x03010000 "JP", and from 0x03000100
            // "CN". Example: 0x03000200 gives "CN" whatever the product version says.
            if (version >= 0x03010000)
            {
                return "JP";
            }
            if (version >= 0x03000100)
            {
                return "CN";
            }

            // Below both ranges, a product version containing "_CN" gives "CN"; everything else
            // gives "JP".
            string productVersion = settings.get_String("Application.ProductVersion");
            if (!string.IsNullOrEmpty(productVersion))
            {
                if (productVersion.Contains("_CN"))
                {
                    return "CN";
                }
            }

            return "JP";
        }

        public string GetLanguage()
        {
            // Settings must be non-null, because the static overload reads from it without a test;
            // the same holds for the IsChinese and IsEnglish instance methods.
            string result = GetLanguage(Settings);
            GC.KeepAlive(this);
            return result;
        }
        static public bool IsChinese(SettingsProvider settings)
        {
            return GetLanguage(settings) == "CN";
        }

        public bool IsChinese()
        {
            bool result = GetLanguage(Settings) == "CN";
            GC.KeepAlive(this);
            return result;
        }

        static public bool IsEnglish(SettingsProvider settings)
        {
            // "EN" can come only from a stored language on a file at 0x04000000 or above; the
            // fallbacks give only "JP" or "CN".
            return GetLanguage(settings) == "EN";
        }

        public bool IsEnglish()
        {
            bool result = GetLanguage(Settings) == "EN";
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 現在の動作アプリケーションの版情報を示す RecentUserInfo オブジェクトを生成します。
        /// </summary>
        /// <returns>生成された RecentUserInfo のオブジェクトを返します。</returns>
        static public RecentUserInfo CreateNewRecentUserInfo()
        {
            // Describes the running application, machine and user for one history entry.
            RecentUserInfo info = new RecentUserInfo();
            info.Product = Application.Info.ProductName;
            info.Version = Application.Info.VersionText00;
            info.Build = Application.Info.Build;
            info.ShellType = Application.Info.ShellType;
            info.Bit = Application.Info.Bit;
            info.Size = Application.Info.FileSize.ToString();
            info.SerialNumber = Application.Info.FullSerialNumber;
            info.MachineName = Application.MachineInfo.MachineName;
            info.UserName = Application.MachineInfo.UserName;
            info.AccountName = Application.MachineInfo.AccountName;
            info.GUID = Application.InternetInfos.GUID;
            info.Culture = Application.MachineInfo.Culture;
            // Start and save date get the same local timestamp; in a custom format '/' and ':'
            // become the current culture's separators.
            string text = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            info.StartDate = text;
            info.SaveDate = text;
            return info;
        }

        #endregion

        #region セーブプロセス   
        private void WriteIdentityInformationSection(Stream stream)
        {
            // The identifiers are stored as a small SettingsProvider, so the section uses the same
            // format as Settings.
            SettingsProvider sv = new SettingsProvider();
            if (!string.IsNullOrEmpty(this.DocumentGUID))
            {
                sv.set_String("DocumentGUID", this.DocumentGUID);
            }
            else
            {
                // Null and empty both become "", so a GUID read back is never null.
                sv.set_String("DocumentGUID", "");
            }
            if (!string.IsNullOrEmpty(this.DocumentRevisionGUID))
            {
                sv.set_String("DocumentRevisionGUID", this.DocumentRevisionGUID);
            }
            else
            {
                sv.set_String("DocumentRevisionGUID", "");
            }
            sv.Write(stream);
            GC.KeepAlive(this);

        }

        private void ReadIdentityInformationSection(Stream stream)
        {
            SettingsProvider sv = new SettingsProvider();
            sv.Read(stream);
            // Missing keys read back as "", matching what the writer stores for unset GUIDs.
            this.DocumentGUID = sv.GetString("DocumentGUID", "");
            this.DocumentRevisionGUID = sv.GetString("DocumentRevisionGUID", "");
            GC.KeepAlive(this);

        }

        private void WriteDocumentInformationSection(Stream stream)
        {
            DocumentInformation.Write(stream);
            GC.KeepAlive(this);
        }
        private void ReadDocumentInformationSection(Stream stream)
        {
            DocumentInformation information = new DocumentInformation();
            // The field is set before Read, so if Read throws the object stays in the field;
            // ReadDocumentInformation's catch then returns false.
            DocumentInformation = information;
            information.Read(stream);
            GC.KeepAlive(this);
        }

        private void WriteEntitiesSection(Stream stream, int databaseVersion, bool progress)
        {
            // Entity format 1 for database versions from 0x0200, else 0. Example: 0x0202 gives 1,
            // and 0x0103 gives 0. BasePath and CloudStorageService go to the writer for resolving
            // entity references.
            int v = databaseVersion >= 0x0200 ? 1 : 0;
            EntityWriter writer = new EntityWriter(v, stream, BasePath, CloudStorageService);
            writer.Write(ConvertVersion, Entities, progress);
            GC.KeepAlive(this);
        }
        private void ReadEntitiesSection(Stream stream, int databaseVersion, bool progress)
        {
            int v = databaseVersion >= 0x0200 ? 1 : 0;
            EntityReader reader = new EntityReader(v, stream, BasePath, CloudStorageService);
            // Entities that the reader cannot decode are left out, and their count is reported to
            // the user in one error message.
            Entities = reader.Read(progress);
            if (reader.ErrorEntityCount > 0)
            {
                Application.Message.Error(string.Format("不明な要素が {0}個ありました。これらは、読み込まれません。", reader.ErrorEntityCount));
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Binds only the types that the binary formatted sections of a drawing file hold: the
        /// given types of this program, or, when none are given, any type of this program's
        /// ValleLia and Rebro assemblies (the entities come from many of them), and the framework
        /// types that their fields use. Any other type is refused.
        /// </summary>
        private sealed class DrawingFileBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Simple assembly names, without version or key, from which framework types may come.
            /// </summary>
            private static readonly HashSet<string> frameworkAssemblyNames = new HashSet<string>
            {
                "mscorlib", "System", "System.Core", "System.Drawing"
            };
            /// <summary>
            /// Generic definitions are listed without their arguments; IsAllowed checks each
            /// argument on its own.
            /// </summary>
            private static readonly HashSet<string> frameworkTypeNames = new HashSet<string>
            {
                "System.Object", "System.String", "System.Boolean", "System.Byte", "System.SByte", "System.Char",
                "System.Int16", "System.UInt16", "System.Int32", "System.UInt32", "System.Int64", "System.UInt64",
                "System.Single", "System.Double", "System.Decimal", "System.DateTime", "System.Nullable`1", "System.Tuple`2",
                "System.Collections.Generic.List`1", "System.Collections.Generic.Dictionary`2",
                "System.Collections.Generic.KeyValuePair`2", "System.Collections.Generic.HashSet`1",
                "System.Collections.Generic.Queue`1", "System.Collections.Generic.SortedList`2",
                "System.Collections.Generic.SortedList`2+KeyList", "System.Collections.Generic.SortedList`2+ValueList",
                "System.Collections.Generic.GenericEqualityComparer`1", "System.Collections.Generic.ObjectEqualityComparer`1",
                "System.Collections.Generic.EnumEqualityComparer`1", "System.Collections.Generic.GenericComparer`1",
                "System.Collections.Generic.ObjectComparer`1",
                "System.Collections.ObjectModel.Collection`1", "System.Collections.ObjectModel.KeyedCollection`2",
                "System.Drawing.Bitmap", "System.Drawing.Color", "System.Drawing.Point", "System.Drawing.PointF",
                "System.Drawing.RectangleF", "System.Drawing.SizeF"
            };
            /// <summary>
            /// Empty means every type of the program's own assemblies is accepted; otherwise only
            /// these full names are.
            /// </summary>
            private readonly HashSet<string> programTypeNames = new HashSet<string>();

            public DrawingFileBinder(params Type[] programTypes)
            {
                foreach (Type type in programTypes)
                {
                    programTypeNames.Add(type.FullName);
                }
            }

            /// <summary>
            /// Returning null after the check leaves the formatter to resolve the type in its usual
            /// way; the binder only filters, and refuses by throwing.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (!IsAllowed(assemblyName, typeName))
                {
                    throw new System.Runtime.Serialization.SerializationException("Unexpected type: " + typeName);
                }
                return null;
            }

            private bool IsAllowed(string assemblyName, string typeName)
            {
                // Array suffixes are removed first. Example: "System.Int32[][]" is checked as
                // "System.Int32".
                while (typeName.EndsWith("[]"))
                {
                    typeName = typeName.Substring(0, typeName.Length - 2);
                }
                int open = typeName.IndexOf('[');
                // The name up to the first '[' is the generic definition. Example:
                // "System.Collections.Generic.List`1[[X, A]]" is checked as
                // "System.Collections.Generic.List`1".
                string name = open < 0 ? typeName : typeName.Substring(0, open);
                // AssemblyName parses the full assembly string, so only the simple name is
                // compared.
                string simpleName = new System.Reflection.AssemblyName(assemblyName).Name;
                bool allowed;
                // The program's own assemblies follow the programTypeNames rule; any other
                // assembly must be both a listed framework assembly and carry a listed type name.
                if (simpleName == "Rebro" || simpleName.StartsWith("ValleLia"))
                {
                    allowed = programTypeNames.Count == 0 || programTypeNames.Contains(name);
                }
                else
                {
                    allowed = frameworkAssemblyNames.Contains(simpleName) && frameworkTypeNames.Contains(name);
                }

                // The generic arguments follow as [[type, assembly],[type, assembly]].
                int depth = 0;
                int argumentStart = 0;
                // Depth 1 is the outer bracket and depth 2 opens one argument; deeper brackets
                // stay inside the argument and are handled by the recursive call. Example:
                // "Dictionary`2[[System.String, mscorlib],[X, ValleLia.Y]]" yields "System.String,
                // mscorlib" and "X, ValleLia.Y". Without '[' (open is -1) the loop does not run,
                // and it stops at the first refused argument.
                for (int i = open; allowed && i >= 0 && i < typeName.Length; i++)
                {
                    if (typeName[i] == '[' && ++depth == 2)
                    {
                        argumentStart = i + 1;
                    }
                    else if (typeName[i] == ']' && depth-- == 2)
                    {
                        string argument = typeName.Substring(argumentStart, i - argumentStart);
                        int comma = FindAssemblyComma(argument);
                        // The argument is split at its first top-level comma into type name and
                        // assembly name; an argument without such a comma is refused.
                        allowed = comma > 0 && IsAllowed(argument.Substring(comma + 1).Trim(), argument.Substring(0, comma));
                    }
                }
                return allowed;
            }

            /// <summary>
            /// Returns the first comma outside brackets, or -1. Example: in "List`1[[A, B]],
            /// mscorlib" the comma inside the brackets is skipped and the one after "]]" is
            /// returned.
            /// </summary>
            private static int FindAssemblyComma(string argument)
            {
                int depth = 0;
                for (int i = 0; i < argument.Length; i++)
                {
                    if (argument[i] == '[')
                    {
                        depth++;
                    }
                    else if (argument[i] == ']')
                    {
                        depth--;
                    }
                    else if (argument[i] == ',' && depth == 0)
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        private void WriteEntitiesSection_Ver02(Stream stream, int partitionSize, bool compress, bool progress)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            // The compress flag is flushed before any wrapping, so the flag byte stays
            // uncompressed and the reader can read it before choosing a DeflateStream.
            writer.Write(compress);
            writer.Flush();

            if (compress)
            {
                // leaveOpen true keeps the section stream open for the rest of the file.
                stream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Compress, true);
            }
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            List<DbEntity> entities = new List<DbEntity>();
            foreach (DbEntity entity in Entities.Values)
            {
                entities.Add(entity);
                // Entities are serialized in lists of partitionSize. Example: 2500 entities with
                // size 1000 give lists of 1000, 1000 and 500, and three progress steps. A reader
                // must know this list count, which ReadEntitiesSection_Ver02 takes from
                // "Database.EntityPartitionCount".
                if (entities.Count >= partitionSize)
                {
                    binaryFormatter.Serialize(stream, entities);
                    entities.Clear();

                    if (progress)
                    {
                        Application.ProgressBar.PerformStep();
                    }
                }
            }
            if (entities.Count > 0)
            {
                binaryFormatter.Serialize(stream, entities);
                if (progress)
                {
                    Application.ProgressBar.PerformStep();
                }
            }

            GC.KeepAlive(this);
        }
        private void ReadEntitiesSection_Ver02(Stream stream, int partitionCount, bool progress)
        {
            BinaryReader reader = new BinaryReader(stream);
            if (reader.ReadBoolean())
            {
                stream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Decompress, true);
            }
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // A binder with no program types accepts any type from the program's own assemblies
            // plus the listed framework types.
            binaryFormatter.Binder = new DrawingFileBinder();
            // A positive partition count means that many entity lists follow; zero means one
            // DbEntities graph.
            if (partitionCount > 0)
            {
                this.Entities = new DbEntities();
                for (int i = 0; i < partitionCount; ++i)
                {
                    List<DbEntity> list = (List<DbEntity>)binaryFormatter.Deserialize(stream);
                    foreach (DbEntity entity in list)
                    {
                        this.Entities.Add(entity);
                    }
                    if (progress)
                    {
                        // Progress is the share of lists read. Example: i = 1 of 4 sets 25. When
                        // Set returns true, loading stops and keeps the entities read so far.
                        if (Application.ProgressBar.Set((i * 100) / partitionCount))
                        {
                            return;
                        }
                    }
                }

            }
            else
            {
                this.Entities = (DbEntities)binaryFormatter.Deserialize(stream);
            }
            GC.KeepAlive(this);

        }
        /// <summary>
        /// データベースバージョン０で保存された図面を読み込みます。
        /// </summary>
        private void ReadEntitiesSection_Ver00(Stream stream, bool progress)
        {
            BinaryReader reader = new BinaryReader(stream);
            // The flag and the entity count are read before any DeflateStream is built, so both
            // sit uncompressed ahead of the entity data.
            bool isCompress = reader.ReadBoolean();
            int count = reader.ReadInt32();
            if (isCompress)
            {
                stream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Decompress, true);
            }
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            binaryFormatter.Binder = new DrawingFileBinder();
            Entities = new DbEntities();
            for (int i = 0; i < count; ++i)
            {
                // Each entity is its own graph; a graph that is not a DbEntity is dropped but
                // still counts toward the loop.
                DbEntity entity = binaryFormatter.Deserialize(stream) as DbEntity;
                if (entity != null)
                {
                    Entities.Add(entity);
                }
                if (progress)
                {
                    // The division runs only inside the loop, where count is at least 1. Example:
                    // i = 50 of 200 sets 25, and Set returning true stops reading.
                    if (Application.ProgressBar.Set((i * 100) / count))
                    {
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        private void WriteSettingsSection(Stream stream)
        {
            Settings.Write(stream);
            GC.KeepAlive(this);
        }
        private void ReadSettingsSection(Stream stream)
        {
            // The provider is built with the current device DPI before the stored values are read
            // into it.
            SettingsProvider provider = new SettingsProvider((int)Application.DpiHelper.DeviceDpi);
            Settings = provider;
            provider.Read(stream);
            GC.KeepAlive(this);
        }
        private void WriteSettingsSection_Ver02(Stream stream, bool compress)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(compress);
            writer.Flush();
            if (compress)
            {
                stream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Compress, true);
            }
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            binaryFormatter.Serialize(stream, Settings);
            GC.KeepAlive(this);
        }
        private void ReadSettingsSection_Ver02(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            if (reader.ReadBoolean())
            {
                stream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Decompress, true);
            }
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // Among the program's types only SettingsProvider is accepted, along with the listed
            // framework types it uses.
            binaryFormatter.Binder = new DrawingFileBinder(typeof(SettingsProvider));
            object obj = binaryFormatter.Deserialize(stream);
            // The cast throws if the stored graph is not a SettingsProvider; Read turns that into
            // Error.
            Settings = (SettingsProvider)obj;
        }

        private void WritePartsSection(Stream stream)
        {
            PartsAssemblyWriter writer = new PartsAssemblyWriter(stream);
            writer.Write(PartsAssembly);
            GC.KeepAlive(this);
        }
        private void ReadPartsSection(Stream stream)
        {
            PartsAssemblyReader reader = new PartsAssemblyReader(stream);
            this.PartsAssembly = reader.Read();
            GC.KeepAlive(this);

        }
        private void WritePartsSection_Ver02(Stream stream, bool compress)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(compress);
            writer.Flush();
            if (compress)
            {
                stream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Compress, true);
            }
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            binaryFormatter.Serialize(stream, PartsAssembly);
            GC.KeepAlive(this);
        }
        private void ReadPartsSection_Ver02(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            if (reader.ReadBoolean())
            {
                stream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Decompress, true);
            }

            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            binaryFormatter.Binder = new DrawingFileBinder();
            object obj = binaryFormatter.Deserialize(stream);
            // Because of "as", a graph of another type leaves PartsAssembly null instead of
            // throwing.
            PartsAssembly = obj as PartsAssembly;
        }

        private void WritePartsSheetsSection_Ver01(Stream stream, int databaseVersion)
        {
            // Same format rule as the entity sections: 1 from database version 0x0200, else 0.
            int version = databaseVersion >= 0x0200 ? 1 : 0;
            PartsSheets.SaveCacheSheets(version, stream);
            GC.KeepAlive(this);
        }
        private void ReadPartsSheetsSection_Ver00(Stream stream)
        {
            PartsSheets s = new PartsSheets();
            PartsSheets = s;
            // The old "PartsSheets" section has a single layout, so no version is passed.
            s.LoadCacheSheetsOld(stream);
            GC.KeepAlive(this);

        }
        private void ReadPartsSheetsSection_Ver01(Stream stream, int databaseVersion)
        {
            int version = databaseVersion >= 0x0200 ? 1 : 0;
            PartsSheets s = new PartsSheets();
            PartsSheets = s;
            s.LoadCacheSheets(version, stream);
            GC.KeepAlive(this);
        }

        private void WriteMovieScenesSection(Stream stream, bool compress)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(compress);
            writer.Flush();
            if (compress)
            {
                stream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Compress, true);
            }
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            binaryFormatter.Serialize(stream, MovieScenes);
            GC.KeepAlive(this);
        }
        private void ReadMovieScenesSection(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            if (reader.ReadBoolean())
            {
                stream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Decompress, true);
            }
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // Only these types, plus the listed framework types, may appear in a movie scene
            // graph; anything else makes Deserialize throw.
            binaryFormatter.Binder = new DrawingFileBinder(typeof(MovieScenes), typeof(MovieScene), typeof(MovieFrame), typeof(MovieFrame.Scene), typeof(ShadingView), typeof(PointF));
            object obj = binaryFormatter.Deserialize(stream);
            MovieScenes = (MovieScenes)obj;

        }
        private void WriteScenesSection(Stream stream, bool compress)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(compress);
            writer.Flush();
            if (compress)
            {
                stream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Compress, true);
            }
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            binaryFormatter.Serialize(stream, Scenes);
            GC.KeepAlive(this);
        }
        private void WriteScenes2Section(Stream stream)
        {
            new ScenesWriter(stream).Write(Scenes);
            GC.KeepAlive(this);
        }
        private void ReadScenesSection(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            if (reader.ReadBoolean())
            {
                stream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Decompress, true);
            }
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            binaryFormatter.Binder = new DrawingFileBinder();
            Scenes scenes = (Scenes)binaryFormatter.Deserialize(stream);
            Scenes = scenes;
            // The field is set before ConvertAfterDeserialize runs on the loaded scenes.
            scenes.ConvertAfterDeserialize();
            GC.KeepAlive(this);
        }
        private void ReadScenes2Section(Stream stream)
        {
            ScenesReader reader = new ScenesReader(stream);
            Scenes = reader.Read();
            GC.KeepAlive(this);
        }
        private void WriteCaluculationsSection(Stream stream, uint databaseVersion)
        {
            SettingsProvider settings = new SettingsProvider();
            // The database version is passed on so the calculations can choose their stored form;
            // ReadCaluculationsSection loads them back without a version.
            Caluculations.Save(settings, databaseVersion);
            settings.Write(stream);
            GC.KeepAlive(this);
        }
        private void ReadCaluculationsSection(Stream stream)
        {
            // An existing Calculations object is reused and loaded into, not replaced.
            if (Caluculations == null)
            {
                Caluculations = new Calculations();
            }
            SettingsProvider settings = new SettingsProvider();
            settings.Read(stream);
            Caluculations.Load(settings);
            GC.KeepAlive(this);
        }

        private void WritePDFDocumentsSection(Stream stream)
        {
            PDFDocuments.Write(stream);
            GC.KeepAlive(this);
        }
        private void ReadPDFDocumentsSection(Stream stream)
        {
            if (PDFDocuments == null)
            {
                PDFDocuments = new PDFDocuments();
            }
            // The documents are unpacked into a temporary folder: an existing path is reused, and
            // its directory is recreated if it was removed.
            if (string.IsNullOrEmpty(this.PDFDocumentsTemporaryFolder))
            {
                PDFDocumentsTemporaryFolder = Application.Temporary.CreateFolder();
            }
            else
            {
                if (!Directory.Exists(PDFDocumentsTemporaryFolder))
                {
                    Directory.CreateDirectory(PDFDocumentsTemporaryFolder);
                }
            }
            PDFDocuments.Read(stream, PDFDocumentsTemporaryFolder);
            GC.KeepAlive(this);
        }
        private void WriteFrameExternalReferenceEntitiesSection(Stream stream, int databaseVersion)
        {
            int v = databaseVersion >= 0x0200 ? 1 : 0;
            EntityWriter writer = new EntityWriter(v, stream, BasePath, CloudStorageService);
            // Uses the EntityWriter overload without ConvertVersion, and shows no progress.
            writer.Write(FrameExternalReferenceEntities, false);
            GC.KeepAlive(this);
        }
        private void ReadFrameExternalReferenceEntitiesSection(Stream stream, int databaseVersion)
        {
            int v = databaseVersion >= 0x0200 ? 1 : 0;
            EntityReader reader = new EntityReader(v, stream, BasePath, CloudStorageService);
            FrameExternalReferenceEntities = reader.Read(false);
            GC.KeepAlive(this);
        }
        private void WriteFrameExternalReferenceSettingsSection(Stream stream)
        {
            FrameExternalReferenceSettings.Write(stream);
            GC.KeepAlive(this);
        }
        private void ReadFrameExternalReferenceSettingsSection(Stream stream)
        {
            SettingsProvider provider = new SettingsProvider();
            FrameExternalReferenceSettings = provider;
            provider.Read(stream);
            GC.KeepAlive(this);
        }
        private void WriteEmbeddedFileNamesSection(Stream stream, string progressMsg, int startPos, int endPos, int step, int evetPitch)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            if (!string.IsNullOrEmpty(progressMsg))
            {
                // This starts its own progress run over the embedded range that Write set aside.
                Application.ProgressBar.Start(false, progressMsg, startPos, endPos, 0, 100, step, evetPitch);
            }
            if (Directory.Exists(EmbbeddedFileFolderPath))
            {
                // Only the first entry is asked for, to tell an empty folder from one with
                // content; the enumerator is disposed either way.
                IEnumerator<string> enumerator = System.IO.Directory.EnumerateFileSystemEntries(EmbbeddedFileFolderPath).GetEnumerator();
                bool isEmptyFolder = true;
                try
                {
                    if (enumerator.MoveNext())
                    {
                        isEmptyFolder = false;
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
                if (!isEmptyFolder)
                {
                    // Zipping fills the first half of the range and copying the second. Example:
                    // 75–100 splits at 87.
                    int midposition = (endPos - startPos) / 2 + startPos;
                    string tempFileName = Path.Combine(Application.Directories.Temporary, GUID.NewID);
                    // The folder is compressed to a temporary file named by a new GUID, which is
                    // deleted after copying.
                    Application.Zip.Compress(EmbbeddedFileFolderPath, tempFileName, null, progressMsg, startPos, midposition, true, true);
                    if (!string.IsNullOrEmpty(progressMsg))
                    {
                        Application.ProgressBar.Start(false, progressMsg, midposition, endPos, 0, 100, step, evetPitch);
                    }
                    int bufLen = 32 * 1024;
                    ulong len = 0;
                    // The length is not known until copying ends, so a zero placeholder is written
                    // here and patched afterwards; the target stream must support Seek.
                    ulong lenPosition = (ulong)writer.BaseStream.Seek(0, System.IO.SeekOrigin.Current);
                    try
                    {
                        FileStream file = new FileStream(tempFileName, FileMode.Open, FileAccess.Read);
                        len = (ulong)file.Length;
                        writer.Write(0UL);
                        byte[] buffer = new byte[32 * 1024];
                        // Copies in 32 KiB chunks. Example: a 70000-byte zip copies 32768
                        // (progress (32768*100)/70000 = 46), then 32768 (93), then the last 4464
                        // bytes in the else branch. A remainder of exactly 32768 also goes through
                        // the else branch.
                        for (ulong x = len; x > 0;)
                        {
                            ulong lx = (ulong)bufLen;
                            if (x > lx)
                            {
                                file.Read(buffer, 0, bufLen);
                                writer.Write(buffer, 0, bufLen);
                                x -= lx;

                                if (!string.IsNullOrEmpty(progressMsg))
                                {
                                    Application.ProgressBar.Set((int)(((len - x) * 100U) / len));
                                }
                            }
                            else
                            {
                                int rl = (int)x;
                                file.Read(buffer, 0, rl);
                                writer.Write(buffer, 0, rl);
                                x = 0;
                            }

                        }
                        if (!string.IsNullOrEmpty(progressMsg))
                        {
                            Application.ProgressBar.Set(100);
                        }
                        file.Close();
                    }
                    catch (Exception)
                    {
                        // If opening or copying throws, the length patched into the header is 0.
                        len = 0;
                    }
                    System.IO.File.Delete(tempFileName);

                    ulong endlenPosition = (ulong)writer.BaseStream.Seek(0, System.IO.SeekOrigin.Current);
                    // Goes back to the placeholder, writes the real length, and returns to the end
                    // so the following sections come after the data.
                    writer.BaseStream.Seek((long)lenPosition, System.IO.SeekOrigin.Begin);
                    writer.Write(len);
                    writer.BaseStream.Seek((long)endlenPosition, System.IO.SeekOrigin.Begin);
                    writer.Flush();
                    GC.KeepAlive(this);
                    return;
                }
            }
            // An empty or missing folder gives a section holding only a zero length, which the
            // reader skips.
            writer.Write(0UL);
            writer.Flush();
            if (!string.IsNullOrEmpty(progressMsg))
            {
                Application.ProgressBar.Set(100);
            }
            GC.KeepAlive(this);

        }
        private void ReadEmbeddedFileNamesSection(Stream stream, bool isShowProgress)
        {
            BinaryReader reader = new BinaryReader(stream);
            // The 64-bit length written by WriteEmbeddedFileNamesSection; zero means there is
            // nothing to unpack.
            ulong len = reader.ReadUInt64();
            if (len > 0)
            {
                string file = System.IO.Path.Combine(Application.Directories.Temporary, GUID.NewID);
                try
                {
                    ulong x = len;
                    {
                        FileStream writer = new FileStream(file, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                        int bufLen = 32 * 1024;
                        byte[] fb = new byte[32 * 1024];
                        for (; x > 0;)
                        {
                            ulong lx = (ulong)bufLen;
                            if (x > lx)
                            {
                                // A read returning fewer bytes than asked stops copying with x
                                // above zero, so nothing is unpacked.
                                if (reader.Read(fb, 0, bufLen) != bufLen)
                                    break;

                                writer.Write(fb, 0, bufLen);
                                x -= lx;

                                if (isShowProgress)
                                {
                                    // Progress is the share of the whole stream read so far.
                                    // Example: position 3000000 of 12000000 sets 25.
                                    Application.ProgressBar.Set((int)((stream.Position * 100) / stream.Length));
                                }
                            }
                            else
                            {
                                int rl = (int)x;
                                if (reader.Read(fb, 0, rl) != rl)
                                    break;

                                writer.Write(fb, 0, rl);
                                x = 0;
                            }

                        }
                        if (isShowProgress)
                        {
                            Application.ProgressBar.Set((int)((stream.Position * 100) / stream.Length));
                        }

                        writer.Close();
                    }
                    // Unpacks into EmbbeddedFileFolderPath only when the whole payload was copied.
                    if (x == 0)
                    {
                        string progressMessage = null;
                        if (isShowProgress)
                        {
                            progressMessage = "取り込み図面の展開中";
                        }
                        Application.Zip.Decompress(file, EmbbeddedFileFolderPath, null, progressMessage, 0, 100);
                    }
                }
                catch (Exception)
                {
                }
                // Any failure above is swallowed; the temporary zip is removed in every case.
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }

            GC.KeepAlive(this);
        }
        
        private void WriteEmbeddedImagesInfoSection(Stream stream)
        {
            EmbeddedImagesInfo.Write(stream, EmbeddedImagesInfoTemporaryFolder);
            GC.KeepAlive(this);

        }
        private void ReadEmbeddedImagesInfoSection(Stream stream)
        {
            // The object and its temporary folder are reused when already present, and the folder
            // is created if it is missing.
            if (EmbeddedImagesInfo == null)
            {
                EmbeddedImagesInfo = new EmbeddedImagesInfo();
            }
            if (string.IsNullOrEmpty(this.EmbeddedImagesInfoTemporaryFolder))
            {
                EmbeddedImagesInfoTemporaryFolder = Application.Temporary.CreateFolder();
            }
            else
            {
                if (!Directory.Exists(EmbeddedImagesInfoTemporaryFolder))
                {
                    Directory.CreateDirectory(EmbeddedImagesInfoTemporaryFolder);
                }
            }
            EmbeddedImagesInfo.Read(stream, EmbeddedImagesInfoTemporaryFolder);
            GC.KeepAlive(this);
        }


        /// <summary>
        /// 図面情報の読み込み結果を表す定数を指定します。
        /// </summary>
        public enum ReadResult
        {
            /// <summary>
            /// 正しく読み込みが完了した場合の結果を示します。
            /// </summary>
            Success,
            /// <summary>
            /// 図面情報が壊れている等の原因で読み込みが失敗した場合の結果を示します。
            /// </summary>
            Error,
            /// <summary>
            /// ユーザが読み込みをキャンセルした場合の結果を示します。
            /// </summary>
            Cancel,
            /// <summary>
            /// The read methods in this class return only Success, Error and Cancel.
            /// </summary>
            NoError = 3,
            OK = 4,
        }

        #endregion

    }
}
