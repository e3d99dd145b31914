/*
 * Coordinates shared settings folders for three areas: document defaults, library and parts. Each
 * area uses two marker files in its folder. SharingLock.loc is held open by a single writer from
 * LockX to UnlockX and records the holder's GUID, machine, user and time. RWLock.loc is opened
 * with share modes that keep readers and writers apart, and its first line is a GUID renewed on
 * every completed write. A writer goes LockX, WriteStartX, writes, WriteEndX, UnlockX (or
 * FinallyX); a reader goes ReadStartX, reads, ReadEndX. Each instance keeps the last GUID it saw
 * per area, and IsNeedReadX compares it with the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;





namespace ValleLia.Tools
{
    /// <summary>
    /// 図面の初期値、ライブラリを共有のための設定クラスです。
    /// </summary>
    public class SharingSettings
    {
        #region フィールド定義
        // キー
        private readonly string keyDocument = "Document";
        /// <summary>
        /// These key strings choose which area's path, streams and GUID the private helpers touch;
        /// any other string maps to an empty path and an empty GUID.
        /// </summary>
        private readonly string keyLibrary = "Library";
        private readonly string keyParts = "Parts";

        /// <summary>
        /// 保存先のディレクトリパスです。
        /// </summary>
        private string pathDocument = null;
        /// <summary>
        /// Root folders as entered, with one trailing backslash removed by the property setters;
        /// null or empty means the area has no shared folder, and every full path property then
        /// returns "".
        /// </summary>
        private string pathLibrary = null;
        private string pathParts = null;

        /// <summary>
        /// 共有モードをオン/オフするフラグです。
        /// </summary>
        private bool sharingModeDocument = false;
        /// <summary>
        /// Whether sharing is switched on per area; set by Load or the properties and cleared by
        /// CheckSharingPath when the folder is missing. None of the locking or reading methods
        /// consult these flags.
        /// </summary>
        private bool sharingModeLibrary = false;
        private bool sharingModeParts = false;

        /// <summary>
        /// 書込みロックファイルのストリーム
        /// </summary>
        private FileStream streamLockDocument = null;
        /// <summary>
        /// Handles on each area's SharingLock.loc, kept open from a successful Lock until UnlockX;
        /// because the handle allows others only FileShare.Read, no second writer can open the file
        /// meanwhile. WriteStartX needs this handle to be non-null.
        /// </summary>
        private FileStream streamLockLibrary = null;
        private FileStream streamLockParts = null;

        /// <summary>
        /// 読込み書込みファイルのストリーム
        /// </summary>
        private FileStream streamRWDocument = null;
        /// <summary>
        /// Handles on each area's RWLock.loc, used both for a read (opened by ReadStart) and for a
        /// write (opened by WriteStart); ReadEndX or WriteEndX closes whichever is held and clears
        /// the field.
        /// </summary>
        private FileStream streamRWLibrary = null;
        private FileStream streamRWParts = null;

        /// <summary>
        /// 読込み書込みファイルのGUID(存在チェックに使用)
        /// </summary>
        private string fileGuidDocument = "";
        /// <summary>
        /// The GUID this instance last read from or wrote into each RWLock.loc; IsNeedRead compares
        /// the file's first line against it, so "" means nothing has been read or written yet.
        /// </summary>
        private string fileGuidLibrary = "";
        private string fileGuidParts = "";

        /// <summary>
        /// タイムアウトの秒数
        /// </summary>
        private int sleepNum = 40;
        #endregion

        #region コンストラクタ、デストラクタ
        /// <summary>
        /// 共有の設定 の初期化処理を行います。
        /// 基本情報の設定をする
        /// </summary>
        public SharingSettings(bool isAcademicMode)
        {
            // Academic mode prefixes every folder name with "A", so the two modes keep separate
            // folders under the same root.
            academicMode = isAcademicMode;
        }
        #endregion
        #region ファイルパス
        //Fileパス
        private string LockFilePath(string key)
        {
            // Builds the lock file path from the area's full folder path, e.g. root C:\Share gives
            // C:\Share\RebroSharingSettingsDocument\SharingLock.loc. With an unset root the full
            // path is "" and the result is the bare file name; an unknown key gives "".
            if (key == keyDocument)
            {
                string aString1;
                aString1 = FullPathDocument;
                string aString2;
                aString2 = "SharingLock.loc";
                string aResult;
                aResult = aString1 + aString2;
                return aResult;
            }
            else if (key == keyLibrary)
            {
                string aString1;
                aString1 = FullPathLibrary;
                string aString2;
                aString2 = "SharingLock.loc";
                string aResult;
                aResult = aString1 + aString2;
                return aResult;
            }
            else if (key == keyParts)
            {
                string aString1;
                aString1 = FullPathParts;
                string aString2;
                aString2 = "SharingLock.loc";
                string aResult;
                aResult = aString1 + aString2;
                return aResult;
            }
            else
            {
                string aResult;
                aResult = "";
                return aResult;
            }
        }

        /// <summary>
        /// Same mapping as LockFilePath but for RWLock.loc, whose first line carries the GUID of
        /// the last completed write.
        /// </summary>
        private string RWLockFilePath(string key)
        {
            if (key == keyDocument)
                return this.FullPathDocument + "RWLock.loc";
            else if (key == keyLibrary)
                return this.FullPathLibrary + "RWLock.loc";
            else if (key == keyParts)
                return this.FullPathParts + "RWLock.loc";
            else
                return "";
        }

        /// <summary>
        /// Key-based access to the stored GUID fields, used by IsNeedRead; getting an unknown key
        /// returns "" and setting one is ignored.
        /// </summary>
        private string this[string key]
        {
            get
            {
                if (key == keyDocument)
                    return this.fileGuidDocument;
                else if (key == keyLibrary)
                    return this.fileGuidLibrary;
                else if (key == keyParts)
                    return this.fileGuidParts;
                else
                    return "";
            }
            set
            {
                if (key == keyDocument)
                    this.fileGuidDocument = value;
                else if (key == keyLibrary)
                    this.fileGuidLibrary = value;
                else if (key == keyParts)
                    this.fileGuidParts = value;
            }
        }
        #endregion

        #region フォルダ
        // フォルダ
        // フォルダ名
        private const string DirDocumentText = "RebroSharingSettingsDocument";
        /// <summary>
        /// Folder name appended to the root in every full path of this area; in academic mode the
        /// result is ARebroSharingSettingsDocument.
        /// </summary>
        public string DirDocument
        {
            // フォルダ名
            get
            {
                if (academicMode)
                {
                    return "A" + DirDocumentText;
                }
                else
                {
                    return DirDocumentText;
                }
            }
        }
        private const string DirLibraryText = "RebroSharingSettingsLibrary";
        /// <summary>
        /// Same academic prefix rule as DirDocument, applied to the library folder name.
        /// </summary>
        public string DirLibrary
        {
            // フォルダ名
            get
            {
                if (academicMode)
                {
                    return "A" + DirLibraryText;
                }
                else
                {
                    return DirLibraryText;
                }
            }
        }
        private const string DirPartsText = "RebroSharingSettingsParts";
        /// <summary>
        /// Same academic prefix rule, applied to the parts folder name that all parts subfolder
        /// paths below build on.
        /// </summary>
        public string DirParts
        {
            // フォルダ名
            get
            {
                if(academicMode)
                {
                    return "A" + DirPartsText;
                }
                else
                {
                    return DirPartsText;
                }
            }
        }

        // タイムアウトの秒数
        /// <summary>
        /// タイムアウトの秒数
        /// </summary>
        public int SleepNum
        {
            // Number of attempts the retry loops in ReadStart, WriteStart and IsNeedRead make,
            // each failed attempt followed by a 250 ms sleep, so the default 40 waits about 10
            // seconds. Zero or less makes ReadStart and WriteStart report failure without trying
            // (ReadStart still returns true for a missing folder).
            get
            {
                return this.sleepNum;
            }
            set
            {
                this.sleepNum = value;
            }
        }

        // フォルダ
        // フォルダ名
        /// <summary>
        /// 共有フォルダのルートパスです。
        /// </summary>
        public string PathDocument
        {
            get
            {
                return this.pathDocument;
            }
            set
			{
                // Strips a single trailing backslash so the full path properties can add their own
                // separator: "C:\Share\" becomes "C:\Share". Only one is removed, and null or
                // empty is stored unchanged.
                if (!string.IsNullOrEmpty(value) && value.EndsWith("\\", StringComparison.Ordinal))
                {
                    value = value.Remove(value.Length - 1);
                }
                this.pathDocument = value;
            }
        }
        public string PathLibrary
        {
            get
            {
                return this.pathLibrary;
            }
            set
            {
                // Same single trailing backslash trimming as PathDocument.
                if (!string.IsNullOrEmpty(value) && value.EndsWith("\\", StringComparison.Ordinal))
                {
                    value = value.Remove(value.Length - 1);
                }
                this.pathLibrary = value;
            }
        }
        public string PathParts
        {
            get
            {
                return this.pathParts;
            }
            set
            {
                // Same single trailing backslash trimming as PathDocument.
                if (!string.IsNullOrEmpty(value) && value.EndsWith("\\", StringComparison.Ordinal))
                {
                    value = value.Remove(value.Length - 1);
                }
                this.pathParts = value;
            }
        }
        /// <summary>
        /// フォルダのフルパスです。
        /// </summary>
        public string FullPathDocument
        {
            get
            {
                // Joins root, folder name and a trailing backslash, e.g. C:\Share gives
                // C:\Share\RebroSharingSettingsDocument\; an unset root gives "" rather than a
                // relative path.
                if (string.IsNullOrEmpty(this.pathDocument))
                {
                    return "";
                }
                else
                {
                    return this.pathDocument + @"\" + this.DirDocument + @"\";
                }
            }
        }
        public string FullPathLibrary
        {
            get
            {
                // Same joining rule for the library area.
                if (string.IsNullOrEmpty(this.pathLibrary))
                {
                    return "";
                }
                else
                {
                    return this.pathLibrary + @"\" + this.DirLibrary + @"\";
                }
            }
        }
        public string FullPathParts
        {
            get
            {
                // Same joining rule for the parts area; the lock and RW files of parts sit
                // directly in this folder.
                if (string.IsNullOrEmpty(this.pathParts))
                {
                    return "";
                }
                else
                {
                    return this.pathParts + @"\" + this.DirParts + @"\";
                }
            }
        }

        public string FullPathPartsSheet
        {
            get
            {
                // This and the following subfolder paths all sit under the parts area's folder and
                // all return "" when the parts root is unset; WriteStartParts creates four of them
                // (maker parts sheet and icon, design symbol sheet and icon) when missing.
                if (string.IsNullOrEmpty(this.pathParts))
                {
                    return "";
                }
                else
                {
                    return this.pathParts + @"\" + this.DirParts + @"\SheetsUserParts\";
                }
            }
        }

        public string FullPathPartsIcon
        {
            get
            {
                if (string.IsNullOrEmpty(this.pathParts))
                {
                    return "";
                }
                else
                {
                    return this.pathParts + @"\" + this.DirParts + @"\SheetsUserParts\Icon\";
                }
            }
        }
        public string FullPathPartsSearchSheet
        {
            get
            {
                if (string.IsNullOrEmpty(this.pathParts))
                {
                    return "";
                }
                else
                {
                    return this.pathParts + @"\" + this.DirParts + @"\SheetsUserParts\SearchSheets\";
                }
            }
        }
        public string FullPathPartsSearchImage
        {
            get
            {
                if (string.IsNullOrEmpty(this.pathParts))
                {
                    return "";
                }
                else
                {
                    return this.pathParts + @"\" + this.DirParts + @"\SheetsUserParts\SearchImages\";
                }
            }
        }
        public string FullPathMakerPartsSheet
        {
            get
            {
                if (string.IsNullOrEmpty(this.pathParts))
                {
                    return "";
                }
                else
                {
                    return this.pathParts + @"\" + this.DirParts + @"\SheetsMakerParts\";
                }
            }
        }

        public string FullPathMakerPartsIcon
        {
            get
            {
                if (string.IsNullOrEmpty(this.pathParts))
                {
                    return "";
                }
                else
                {
                    return this.pathParts + @"\" + this.DirParts + @"\SheetsMakerParts\Icon\";
                }
            }
        }
        public string FullPathMakerPartsSearchSheet
        {
            get
            {
                if (string.IsNullOrEmpty(this.pathParts))
                {
                    return "";
                }
                else
                {
                    return this.pathParts + @"\" + this.DirParts + @"\SheetsMakerParts\SearchSheets\";
                }
            }
        }
        public string FullPathMakerPartsSearchImage
        {
            get
            {
                if (string.IsNullOrEmpty(this.pathParts))
                {
                    return "";
                }
                else
                {
                    return this.pathParts + @"\" + this.DirParts + @"\SheetsMakerParts\SearchImages\";
                }
            }
        }
        public string FullPathDesignSymbolSheet
        {
            get
            {
                if (string.IsNullOrEmpty(this.pathParts))
                {
                    return "";
                }
                else
                {
                    return this.pathParts + @"\" + this.DirParts + @"\SheetsUserDesignSymbol\";
                }
            }
        }

        public string FullPathDesignSymbolIcon
        {
            get
            {
                if (string.IsNullOrEmpty(this.pathParts))
                {
                    return "";
                }
                else
                {
                    return this.pathParts + @"\" + this.DirParts + @"\SheetsUserDesignSymbol\Icon\";
                }
            }
        }

        public string FullPathLuminousPlanner
        {
            get
            {
                if (string.IsNullOrEmpty(this.pathParts))
                {
                    return "";
                }
                else
                {
                    // Folder under the parts area; FullPathLpLuminousUserParts below points to a
                    // subfolder inside it.
                    return this.pathParts + @"\" + this.DirParts + @"\LuminousPlanner\";
                }
            }
        }
        public string FullPathLpLuminousUserParts
        {
            get
            {
                if (string.IsNullOrEmpty(this.pathParts))
                {
                    return "";
                }
                else
                {
                    return this.pathParts + @"\" + this.DirParts + @"\LuminousPlanner\SheetsElectricUserParts\";
                }
            }
        }

        public string MachineName
        {
            get
            {
                // Machine and user names are written by WriteLine into both marker files, and Lock
                // reads them back into SharingLockInfo, so a failed lock carries the last recorded
                // holder's names.
                return System.Environment.MachineName;
            }
        }

		public string UserName
        {
            get
            {
                return System.Environment.UserName;
            }
        }

        // Bool
        /// <summary>
        /// 読込み書込み
        /// </summary>
        public bool SharingModeDocument
        {
            get
            {
                // Plain flag; changing it opens or closes no file.
                return this.sharingModeDocument;
            }
            set
            {
                this.sharingModeDocument = value;
            }
        }
        public bool SharingModeLibrary
        {
            get
            {
                return this.sharingModeLibrary;
            }
            set
            {
                this.sharingModeLibrary = value;
            }
        }
        public bool SharingModeParts
        {
            get
            {
                return this.sharingModeParts;
            }
            set
            {
                   this.sharingModeParts = value;
            }
        }

        /// <summary>
        /// 共有ファイルの有効設定が可能かを返します。
        /// </summary>
        public bool EnabledSharingDocument
        {
            get
            {
                // True only when the root is set and the area's folder beneath it exists, e.g.
                // root C:\Share with no C:\Share\RebroSharingSettingsDocument\ gives false.
                // ReadStart and CheckSharingPath rely on it, and each call checks the disk again.
                return (!string.IsNullOrEmpty(this.FullPathDocument) && Directory.Exists(this.FullPathDocument));
            }
        }
        public bool EnabledSharingLibrary
        {
            get
            {
                return (!string.IsNullOrEmpty(this.FullPathLibrary) && Directory.Exists(this.FullPathLibrary));
            }
        }
        public bool EnabledSharingParts
        {
            get
            {
                return (!string.IsNullOrEmpty(this.FullPathParts) && Directory.Exists(this.FullPathParts));
            }
        }

        /// <summary>
        /// 共有ファイルのパスが設定されているかを返します。
        /// </summary>
        public bool SelectedSharingDocument
        {
            get
            {
                // Checks only that a root was entered, not that any folder exists;
                // EnabledSharingDocument adds the existence check.
                return (!string.IsNullOrEmpty(this.pathDocument));
            }
        }
        public bool SelectedSharingLibrary
        {
            get
            {
                return (!string.IsNullOrEmpty(this.pathLibrary));
            }
        }
        public bool SelectedSharingParts
        {
            get
            {
                return (!string.IsNullOrEmpty(this.pathParts));
            }
        }
        #endregion

        /// <summary>
        /// Fixed at construction and read only by the folder name properties.
        /// </summary>
        bool academicMode;

        #region ロックファイルを計る
        /// <summary>
        /// Tries to take the area's exclusive lock and reports success, whether the failure was a
        /// permission problem, and the lock file's recorded GUID, machine, user and time.
        /// </summary>
        private SharingLockInfo Lock(string key)
        {
            SharingLockInfo lockInfo = new SharingLockInfo();

            string path = this.LockFilePath(key);
            //ストリーム作成
            FileStream streamLock = null;
            // ロックを試みる
            try
            {
                // The file is created on first use. Because this handle allows others only
                // FileShare.Read, a second Lock from any process fails with a sharing violation,
                // which lands in the general catch below.
                streamLock = new FileInfo(path).Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
                //自分のロックを記録
                WriteLine(streamLock);

                // Success is set even if WriteLine returned an empty GUID, because WriteLine
                // catches write errors itself.
                lockInfo.Success = true;
                lockInfo.ReadOnly = false;
            }
            catch (UnauthorizedAccessException exp)
            {
                // Missing permission on the folder or file is reported as ReadOnly, which
                // separates it from a lock held by someone else.
                streamLock = null;
                lockInfo.Success = false;
                lockInfo.ReadOnly = true;
            }
            catch (Exception exp)
            {
                // Any other failure, including the sharing violation when another handle holds the
                // file for writing, gives Success false with ReadOnly false.
                streamLock = null;
                lockInfo.Success = false;
                lockInfo.ReadOnly = false;
            }

            // On failure Document and Library store null here, replacing any stream from an
            // earlier Lock, while Parts stores only on success and otherwise keeps its previous
            // stream.
            if (key == keyDocument)
                this.streamLockDocument = streamLock;
            else if (key == keyLibrary)
                this.streamLockLibrary = streamLock;
            else if (key == keyParts)
                if (lockInfo.Success)
                    this.streamLockParts = streamLock;

            // 内容を取得する
            StreamReader streamReader = null;
            try
            {
                // Reads back through a second handle opened with FileShare.ReadWrite, which
                // succeeds both when this instance now holds the file and when another does; on
                // failure the caller thus gets the holder's record. A missing or unreadable file
                // leaves these four fields unassigned.
                streamReader = new StreamReader(new FileInfo(path).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.GetEncoding("Shift_JIS"));
                lockInfo.GUID = streamReader.ReadLine();
                lockInfo.MachineName = streamReader.ReadLine();
                lockInfo.UserName = streamReader.ReadLine();
                lockInfo.Datetime = streamReader.ReadLine();

                streamReader.Close();
                streamReader?.Dispose();
                streamReader = null;
            }
            catch (Exception exp)
            {
                string str = exp.Message;
            }

            // Trace message shown only when Debug_ShowMsg is on.
            if (this.Debug_ShowMsg)
                System.Windows.Forms.MessageBox.Show("Lock" + key + " = " + (lockInfo == null ? true : lockInfo.Success));

            return lockInfo;
        }

        /// <summary>
        /// ストリームの先頭にGUID、パソコン名、ユーザー名、時刻を書き込み、
        /// フラッシュします。
        /// </summary>
        /// <param name="stream"></param>
        /// <returns>書き込んだGUID。失敗した場合は空文字列</returns>
        private string WriteLine(System.IO.FileStream stream)
        {
            // Overwrites the start of the stream with four Shift_JIS lines: a new GUID, machine
            // name, user name and local time; the file is not truncated. The StreamWriter is
            // flushed but not disposed, which leaves the FileStream open for the caller to close.
            StreamWriter streamWriter;
            // A fresh GUID on every call, so two writes, even by the same user on the same
            // machine, leave different first lines.
            string guid = ValleLia.Math.GUID.NewID;
            // 現在の先頭位置に書き込む
            stream.Position = 0;
            try
            {
                //  文字データをファイルに書き込むＳｔｒｅａｍＷｒｉｔｅｒ
                streamWriter = new StreamWriter(stream, Encoding.GetEncoding("Shift_JIS"));
                streamWriter.WriteLine(guid);
                streamWriter.WriteLine(this.MachineName);
                streamWriter.WriteLine(this.UserName);
                string s;
                // The time is only ever read back as text into SharingLockInfo.Datetime, never
                // parsed in this class.
                s = DateTime.Now.ToString("yyyy年MM月dd日 HH時mm分ss秒");   // 月日時分秒
                streamWriter.WriteLine(s);
                streamWriter.Flush();
            }
            catch (Exception exp)
            {
                guid = "";
                string str = exp.Message;
            }
            // WriteEndX stores this result as the instance's own GUID, and an empty string after a
            // failure is stored unchanged.
            return guid;
        }
        #endregion

        #region ロックファイルは共有の設定書込み中
        /// <summary>
        /// The lock stays held until UnlockDocument or FinallyDocument closes the handle.
        /// </summary>
        public SharingLockInfo LockDocument()
        {
            return this.Lock(keyDocument);
        }

        public SharingLockInfo LockLibrary()
        {
            return this.Lock(keyLibrary);
        }

        public SharingLockInfo LockParts()
        {
            return this.Lock(keyParts);
        }

        /// <summary>
        /// True when RWLock.loc now carries a GUID other than the one this instance last read or
        /// wrote, meaning another instance has written since.
        /// </summary>
        public bool IsNeedReadDocument()
        {
            bool b;
            b = this.IsNeedRead(keyDocument);
            return b;
        }


        public bool IsNeedReadLibrary()
        {
            return this.IsNeedRead(keyLibrary);
        }

        public bool IsNeedReadParts()
        {
            return this.IsNeedRead(keyParts);
        }

        /// <summary>
        /// 共有部材を読み直した後に、今の部材のGUID（読込み書込みロックファイルの1行目）を読込み済みとして記録します。
        /// 他のユーザーが次に書き込むまで IsNeedReadParts は false を返します。書込み中で読めなければ何も記録しません。
        /// </summary>
        public void SetLastFileTime()
        {
            // ReadStart records the current GUID and ReadEndParts closes the handle at once, so
            // nothing stays held. When the parts folder is missing, ReadStart returns true without
            // reading and the stored GUID is left as it was.
            if (this.ReadStart(keyParts))
            {
                this.ReadEndParts();
            }
        }

        /// <summary>
        /// Only peeks at the first line: opening read-only with FileShare.ReadWrite works even
        /// while another instance holds the file for a write, so the retries cover other I/O
        /// errors. Example: this instance last wrote g1 and another wrote g2, so "g2" != "g1" gives
        /// true; with no file and nothing recorded both sides are "" and the result is false.
        /// </summary>
        private bool IsNeedRead(string key)
        {
            string rwLockPath = this.RWLockFilePath(key);
            FileStream streamRW = null;
            string str = null;
            string nowFileGuid = this[key];

            // ロックを試みる
            try
            {
                for (int i = 0; i < sleepNum; i++)
                {
                    try
                    {
                        // ロックされていないか読込みだけロックされている場合は、ファイルの読込みを行います。
                        if (File.Exists(rwLockPath))
                        {
                            // 読込み書込みロックファイルの取得を試みる
                            streamRW = new FileInfo(rwLockPath).Open(FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
                            str = (new StreamReader(streamRW, Encoding.GetEncoding("Shift_JIS"))).ReadLine();
                        }
                        // The break also runs when the file does not exist, leaving str null; an
                        // exception skips it, and the loop sleeps 250 ms and tries again.
                        break;
                    }
                    catch (Exception exp)
                    {
                        string s = exp.Message;
                        streamRW = null;
                    }
                    System.Threading.Thread.Sleep(250);
                }
            }
            catch (Exception exp)
            {
                string s = exp.Message;
                streamRW = null;
            }

            // ストリームを閉じる
            if (streamRW != null)
            {
                streamRW.Close();
                streamRW?.Dispose();
            }

            // nullのままだと、同期ができないので、""を代入
            if (str == null)
            {
                // A missing file and exhausted retries both count as an empty GUID, which equals a
                // never-set stored GUID.
                str = "";
            }
            if (nowFileGuid == null)
            {
                nowFileGuid = "";
            }

            // ファイルが違えば読込む
            bool b = str != nowFileGuid;
            if (this.Debug_ShowMsg)
            {
                System.Windows.Forms.MessageBox.Show("IsNeedRead" + key + " = " + b + " : " + str);
            }
            return b;
        }
        #endregion

        // DEBUG
        /// <summary>
        /// デバック用メッセージを表示するか
        /// </summary>
        public bool Debug_ShowMsg = false;

        #region 読込み書込みファイルは読み込み中
        /// <summary>
        /// Maps a key to the area's EnabledSharing property; an unknown key counts as not enabled.
        /// </summary>
        private bool EnabledSharingPath(string key)
        {
            if (key == keyDocument)
            {
                return this.EnabledSharingDocument;
            }
            else if (key == keyLibrary)
            {
                return this.EnabledSharingLibrary;
            }
            else if (key == keyParts)
            {
                return this.EnabledSharingParts;
            }
            return false;
        }

        /// <summary>
        /// Opens RWLock.loc for shared reading, keeps the handle and records its GUID. Returns true
        /// on success or when the area's folder does not exist, and false after sleepNum failed
        /// tries.
        /// </summary>
        private bool ReadStart(string key)
        {
            // ここで、MessageBoxが出ると問題があるので、
            // 呼び出し元で、言語ファイルを参照する。
            bool temp = this.Debug_ShowMsg;
            // ReadEndX, called inside the loop, would show a box while the flag is on; clearing it
            // silences them, and both return paths restore the caller's value.
            this.Debug_ShowMsg = false;

            // 無効なら抜ける
            if (!EnabledSharingPath(key))
            {
                this.Debug_ShowMsg = temp;
                // A missing folder counts as success with nothing opened and no GUID recorded.
                return true;
            }

            string rwLockPath = this.RWLockFilePath(key);
            // 読込み書込みロックファイルの取得を試みる
            bool ret = false;
            for (int i = 0; i < sleepNum; i++)
            {
                try
                {
                    // Read access with FileShare.Read lets several readers hold the file together,
                    // fails while a writer holds it with write access, and keeps a writer out
                    // while any reader holds it. If the file is absent it is created empty, and
                    // its first line then reads as null.
                    FileStream streamRW = new FileInfo(rwLockPath).Open(FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read);
                    // ファイルを開く
                    string fileGuid = (new StreamReader(streamRW, Encoding.GetEncoding("Shift_JIS"))).ReadLine();
                    ret = true;

                    if (key == keyDocument)
                    {
                        // 読み書きを終了する
                        this.ReadEndDocument();
                        // The ReadEndDocument call just above closes any handle already in this
                        // field, read or write, without writing a GUID, so the field only ever
                        // holds the newest handle.
                        this.streamRWDocument = streamRW;
                        //読み書きしたGUIDを取得する
                        this.fileGuidDocument = fileGuid;
                    }
                    else if (key == keyLibrary)
                    {
                        // 読み書きを終了する
                        this.ReadEndLibrary();
                        this.streamRWLibrary = streamRW;
                        //読み書きしたGUIDを取得する
                        this.fileGuidLibrary = fileGuid;
                    }
                    else if (key == keyParts)
                    {
                        // 読み書きを終了する
                        this.ReadEndParts();
                        this.streamRWParts = streamRW;
                        //読み書きしたGUIDを取得する
                        this.fileGuidParts = fileGuid;
                    }
                    // Leaves the retry loop at the first success; the 250 ms sleep below runs only
                    // after a failed attempt.
                    break;
                }
                catch (Exception exp)
                {
                    string s = exp.Message;
                }

                System.Threading.Thread.Sleep(250);
            }

            this.Debug_ShowMsg = temp;
            if (this.Debug_ShowMsg)
            {
                System.Windows.Forms.MessageBox.Show("ReadStart" + key + " = " + ret);
            }

            return ret;
        }

        /// <summary>
        /// Opens RWLock.loc with write access and keeps the handle in the area's field. Unlike
        /// ReadStart it does not check that the folder exists, and it records no GUID; that happens
        /// in WriteEndX.
        /// </summary>
        private bool WriteStart(string key)
        {
            // ここで、MessageBoxが出ると問題があるので、
            // 呼び出し元で、言語ファイルを参照する。
            bool temp = this.Debug_ShowMsg;
            this.Debug_ShowMsg = false;

            string rwLockPath = this.RWLockFilePath(key);
            // 読込み書込みロックファイルの取得を試みる
            bool ret = false;
            for (int i = 0; i < sleepNum; i++)
            {
                try
                {
                    // ReadWrite access with FileShare.Read fails while any reader or another
                    // writer holds the file. Once held, it blocks ReadStart but still lets
                    // IsNeedRead peek.
                    FileStream streamRW = new FileInfo(rwLockPath).Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
                    ret = true;

                    if (key == keyDocument)
                    {
                        // 読み書きを終了する
                        this.WriteEndDocument();
                        // The WriteEndDocument call just above closes any handle already held for
                        // this area before the new one is stored.
                        this.streamRWDocument = streamRW;
                    }
                    else if (key == keyLibrary)
                    {
                        // 読み書きを終了する
                        this.WriteEndLibrary();
                        this.streamRWLibrary = streamRW;
                    }
                    else if (key == keyParts)
                    {
                        // 読み書きを終了する
                        this.WriteEndParts();
                        this.streamRWParts = streamRW;
                    }
                    break;
                }
                catch (Exception exp)
                {
                    string s = exp.Message;
                }
                System.Threading.Thread.Sleep(250);
            }

            this.Debug_ShowMsg = temp;
            if (this.Debug_ShowMsg)
            {
                System.Windows.Forms.MessageBox.Show("WriteStart" + key + " = " + ret);
            }

            return ret;
        }
        #endregion

        #region 設定する 改良
        // 設定の読込み
        public void Load(SettingsProvider settings)
        {
            // 共有パス - 部材
            string sPartsPath = "";
            // 共有パス - ライブラリ
            string sLibraryPath = "";
            // 共有パス - 図面の初期値
            string sDocumentPath = "";

            // 共有パス - 図面の初期値
            settings.GetValue("SharingSettings.PathDocument", ref sDocumentPath);
            // Assigned through the property, so a stored trailing backslash is stripped; the flags
            // below go straight into the fields.
            this.PathDocument = sDocumentPath;

            // 共有パス - ライブラリ
            settings.GetValue("SharingSettings.PathLibrary", ref sLibraryPath);
            this.PathLibrary = sLibraryPath;

            // 共有パス - 部材
            settings.GetValue("SharingSettings.PathParts", ref sPartsPath);
            this.PathParts = sPartsPath;

            // 共有図面
            bool SharingDocument = false;
            settings.GetValue("SharingSettings.SharingModeDocument", ref SharingDocument);
            this.sharingModeDocument = SharingDocument;

            // 共有ライブラリ
            bool SharingLibrary = false;
            settings.GetValue("SharingSettings.SharingModeLibrary", ref SharingLibrary);
            sharingModeLibrary = SharingLibrary;

            // 共有部材
            bool SharingParts = false;
            // The parts flag uses the key ending in Parts2, and Save writes the same key.
            settings.GetValue("SharingSettings.SharingModeParts2", ref SharingParts);
            this.sharingModeParts = SharingParts;
        }

        // 設定の記録
        public void Save(SettingsProvider settings)
        {
            // 共有パス - 図面の初期値
            settings.SetValue("SharingSettings.PathDocument", this.pathDocument);
            // 共有パス - ライブラリ
            settings.SetValue("SharingSettings.PathLibrary", this.pathLibrary);
            // 共有パス - 部材
            settings.SetValue("SharingSettings.PathParts", this.pathParts);

            // 共有図面
            settings.SetValue("SharingSettings.SharingModeDocument", this.sharingModeDocument);

            // 共有ライブラリ
            settings.SetValue("SharingSettings.SharingModeLibrary", this.sharingModeLibrary);

            // 共有部材
            settings.SetValue("SharingSettings.SharingModeParts2", this.sharingModeParts);
        }
        #endregion

        #region 読込み書込み準備の終了
        /// <summary>
        /// ロックファイルを閉じる
        /// </summary>
        public void UnlockDocument()
        {
            // Stamps a new GUID, machine, user and time into the lock file before closing it.
            // Errors are swallowed and the field is cleared either way, so with no lock held the
            // call only clears the field.
            try
            {
                FileStream streamLockDocumentWork = this.streamLockDocument;
                if (streamLockDocumentWork != null)
                {
                    WriteLine(streamLockDocumentWork);   // ファイルストリームの記入と保存
                    streamLockDocument.Close();     //ファイルストリームを閉じる
                    streamLockDocumentWork?.Dispose();
                }
            }
            catch (Exception exp)
            {
            }
            // Cleared even when closing threw, so a later LockDocument starts from a null field.
            streamLockDocument = null;

            if (this.Debug_ShowMsg)
                System.Windows.Forms.MessageBox.Show("UnlockDocument");
        }
        /// <summary>
        /// Same stamp, close and clear sequence as UnlockDocument, for the library lock file.
        /// </summary>
        public void UnlockLibrary()
        {
            try
            {
                FileStream streamLockLibraryWork = this.streamLockLibrary;
                    if (streamLockLibraryWork != null)
                    {
                        WriteLine(streamLockLibraryWork);   // ファイルストリームの記入と保存
                        streamLockLibrary.Close();     //ファイルストリームを閉じる
                        streamLockLibraryWork?.Dispose();
                    }               
            }
            catch (Exception exp)
            {
            }
            streamLockLibrary = null;

            if (this.Debug_ShowMsg)
                System.Windows.Forms.MessageBox.Show("UnlockLibrary");
        }
        /// <summary>
        /// Same stamp, close and clear sequence as UnlockDocument, for the parts lock file.
        /// </summary>
        public void UnlockParts()
        {
            try
            {
                FileStream streamLockPartsWork = this.streamLockParts;
                if (streamLockPartsWork != null)
                {
                    WriteLine(streamLockPartsWork);   // ファイルストリームの記入と保存
                    streamLockParts.Close();     //ファイルストリームを閉じる
                    streamLockPartsWork?.Dispose();
                }
            }
            catch (Exception exp)
            {
            }
            streamLockParts = null;

            if (this.Debug_ShowMsg)
                System.Windows.Forms.MessageBox.Show("UnlockParts");
        }
        #endregion

        #region Start

        /// <summary>
        /// Each ReadStart call already retries up to sleepNum times; the box appears only after
        /// those fail, and Retry starts another round while Cancel returns false. Until
        /// ReadEndDocument runs, writers cannot open RWLock.loc.
        /// </summary>
        public bool ReadStartDocument()
        {
            bool started;
            do
            {
                started = this.ReadStart(this.keyDocument);
            }
            while (!started && MessageBox.Show("他のユーザーが設定(図面の初期値)を書込み中のため、\n読込みに失敗しました。", "共有の設定", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation) == DialogResult.Retry);
            return started;
        }

        /// <summary>
        /// Same retry and box loop as ReadStartDocument, for the library area.
        /// </summary>
        public bool ReadStartLibrary()
        {
            bool started;
            do
            {
                started = this.ReadStart(this.keyLibrary);
            }
            while (!started && MessageBox.Show("他のユーザーが設定(ライブラリ)を書込み中のため、\n読込みに失敗しました。", "共有の設定", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation) == DialogResult.Retry);
            return started;
        }

        /// <summary>
        /// Same retry and box loop as ReadStartDocument, for the parts area.
        /// </summary>
        public bool ReadStartParts()
        {
            bool started;
            do
            {
                started = this.ReadStart(this.keyParts);
            }
            while (!started && MessageBox.Show("他のユーザーが設定(ユーザー部材)を書込み中のため、\n読込みに失敗しました。", "共有の設定", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation) == DialogResult.Retry);
            return started;
        }
        #endregion

        #region End
        // ファイルを閉じる
        public void ReadEndDocument()
        {
            // Closes the RW handle without writing, so the file's GUID stays as it is; with
            // nothing open it only clears the field.
            try
            {
                FileStream streamRWDocumentWork = this.streamRWDocument;
                if (streamRWDocumentWork != null)
                {
                    streamRWDocument.Close();
                    streamRWDocumentWork?.Dispose();
                }
            }
            catch (Exception exp)
            {
            }
            streamRWDocument = null;

            if (this.Debug_ShowMsg)
                System.Windows.Forms.MessageBox.Show("ReadEndDocument");
        }
        /// <summary>
        /// Same close-without-writing as ReadEndDocument, for the library area.
        /// </summary>
        public void ReadEndLibrary()
        {
            try
            {
                FileStream streamRWLibraryWork = this.streamRWLibrary;
                if (streamRWLibraryWork != null)
                {
                    streamRWLibrary.Close();
                    streamRWLibraryWork?.Dispose();
                }
            }
            catch (Exception exp)
            {
            }
            streamRWLibrary = null;

            if (this.Debug_ShowMsg)
                System.Windows.Forms.MessageBox.Show("ReadEndLibrary");
        }
        /// <summary>
        /// Same close-without-writing as ReadEndDocument, for the parts area.
        /// </summary>
        public void ReadEndParts()
        {
            try
            {
                FileStream streamRWPartsWork = this.streamRWParts;
                if (streamRWPartsWork != null)
                {
                    streamRWParts.Close();
                    streamRWPartsWork?.Dispose();
                }
            }
            catch (Exception exp)
            {
            }
            streamRWParts = null;

            if (this.Debug_ShowMsg)
                System.Windows.Forms.MessageBox.Show("ReadEndParts");
        }

 // 開始　

        //
        // 概要:
        //     図面の初期値を書き込む
        public bool WriteStartDocument()
        {
            // Flushing the lock stream also serves as a check: a null stream (no successful
            // LockDocument) or a lost connection throws, the error box is shown, the lock field is
            // cleared and false is returned before RWLock.loc is touched.
            try
            {
                streamLockDocument.Flush();
            }
            catch (Exception ex)
            {
                string text = "設定(図面の初期値)の書込みに失敗しました。\n共有フォルダに接続ができません。\n\n";
                string caption = "共有の設定";
                MessageBox.Show(text + ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                streamLockDocument = null;
                return false;
            }

            bool started;
            // WriteStart retries up to sleepNum times per round; the Retry/Cancel box appears only
            // after a round fails.
            do
            {
                started = WriteStart(keyDocument);
            }
            while (!started && MessageBox.Show("他のユーザーが設定(図面の初期値)を読込み中のため、\n書込みに失敗しました。", "共有の設定", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation) == DialogResult.Retry);
            return started;
        }

        //
        // 概要:
        //     ライブラリを書き込む
        public bool WriteStartLibrary()
        {
            // Same flush check and retry loop as WriteStartDocument, for the library area.
            try
            {
                streamLockLibrary.Flush();
            }
            catch (Exception ex)
            {
                string text = "設定(ライブラリ)の書込みに失敗しました。\n共有フォルダの接続ができません。\n\n";
                string caption = "共有の設定";
                MessageBox.Show(text + ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                streamLockLibrary = null;
                return false;
            }

            bool started;
            do
            {
                started = WriteStart(keyLibrary);
            }
            while (!started && MessageBox.Show("他のユーザーが設定(ライブラリ)を読込み中のため、\n書込みに失敗しました。", "共有の設定", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation) == DialogResult.Retry);
            return started;
        }

        //
        // 概要:
        //     部材を書き込む
        public bool WriteStartParts()
        {
            // Same flush check as WriteStartDocument; a missing parts lock stops here with false.
            try
            {
                streamLockParts.Flush();
            }
            catch (Exception ex)
            {
                string text = "設定(ユーザー部材)の書込みに失敗しました。\n共有フォルダの接続ができません。\n\n";
                string caption = "共有の設定";
                MessageBox.Show(text + ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                streamLockParts = null;
                return false;
            }

            bool started;
            do
            {
                started = WriteStart(keyParts);
                // Success leaves the loop without a box; otherwise the box is shown and Retry
                // tries again, the same behaviour as the other two areas written another way.
                if (started)
                {
                    break;
                }
            }
            while (MessageBox.Show("他のユーザーが設定(ユーザー部材)を読込み中のため、\n書込みに失敗しました。", "共有の設定", MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation) == DialogResult.Retry);
            if (started)
            {
                // After write access is gained, the maker parts and design symbol folders (sheet
                // and icon) are created if absent; Directory.CreateDirectory also creates any
                // missing parent folders.
                if (!Directory.Exists(FullPathMakerPartsSheet))
                {
                    Directory.CreateDirectory(FullPathMakerPartsSheet);
                }
                if (!Directory.Exists(FullPathMakerPartsIcon))
                {
                    Directory.CreateDirectory(FullPathMakerPartsIcon);
                }
                if (!Directory.Exists(FullPathDesignSymbolSheet))
                {
                    Directory.CreateDirectory(FullPathDesignSymbolSheet);
                }
                if (!Directory.Exists(FullPathDesignSymbolIcon))
                {
                    Directory.CreateDirectory(FullPathDesignSymbolIcon);
                }
            }
            return started;
        } 
        #endregion

        #region End Write
        //
        // 要約:
        //     図面の初期値を閉じる
        public void WriteEndDocument()
        {
            // Stamps a new GUID into RWLock.loc and adopts it as this instance's own before
            // closing. This instance's next IsNeedReadDocument then returns false, while instances
            // holding an older GUID see a change.
            try
            {
                FileStream streamRWDocumentWork = this.streamRWDocument;
                if (streamRWDocumentWork != null)
                {
                    this.fileGuidDocument = this.WriteLine(streamRWDocumentWork);
                    streamRWDocument.Close();
                    streamRWDocumentWork?.Dispose();
                }
            }
            catch (Exception exp)
            {
            }
            streamRWDocument = null;

            if (this.Debug_ShowMsg)
                System.Windows.Forms.MessageBox.Show("WriteEndDocument");
        }

        //
        // 要約:
        //     ライブラリを閉じる
        public void WriteEndLibrary()
        {
            // Same stamp, adopt and close sequence as WriteEndDocument, for the library area.
            try
            {
                FileStream streamRWLibraryWork = this.streamRWLibrary;
                if (streamRWLibraryWork != null)
                {
                    this.fileGuidLibrary = this.WriteLine(streamRWLibraryWork);
                    streamRWLibrary.Close();
                    streamRWLibraryWork?.Dispose();
                }
            }
            catch (Exception exp)
            {
            }
            streamRWLibrary = null;

            if (this.Debug_ShowMsg)
                System.Windows.Forms.MessageBox.Show("WriteEndLibrary");
        }

        //
        // 要約:
        //     部材を閉じる
        public void WriteEndParts()
        {
            // Same stamp, adopt and close sequence as WriteEndDocument, for the parts area.
            try
            {
                FileStream streamRWPartsWork = this.streamRWParts;
                if (streamRWPartsWork != null)
                {
                    this.fileGuidParts = this.WriteLine(streamRWPartsWork);
                    streamRWParts.Close();
                    streamRWPartsWork?.Dispose();
                }
            }
            catch (Exception exp)
            {
            }
            streamRWParts = null;

            if (this.Debug_ShowMsg)
                System.Windows.Forms.MessageBox.Show("WriteEndParts");
        } 
        #endregion

        #region Finaly

        /// <summary>
        /// Tears the area down after any outcome. ReadEndDocument closes whatever RW handle the
        /// shared field holds, so WriteEndDocument then finds it cleared. UnlockDocument stamps and
        /// releases the lock file. Each call accepts handles that are already closed.
        /// </summary>
        public void FinallyDocument()
        {
            ReadEndDocument();
            WriteEndDocument();
            UnlockDocument();
        }

        /// <summary>
        /// Same teardown order as FinallyDocument, for the library area.
        /// </summary>
        public void FinallyLibrary()
        {
            ReadEndLibrary();
            WriteEndLibrary();
            UnlockLibrary();
        }

        /// <summary>
        /// Same teardown order as FinallyDocument, for the parts area.
        /// </summary>
        public void FinallyParts()
        {
            ReadEndParts();
            WriteEndParts();
            UnlockParts();
        } 
        #endregion

        /// <summary>
        /// チェックを行い、チェックに通らない共有を無効にする
        /// </summary>
        /// <returns></returns>
        public string CheckSharingPath()
        {
            // Turns off each switched-on area whose folder is missing and returns one "\n・name"
            // line per area turned off; e.g. library and parts failing give "\n・ライブラリ\n・ユーザー部材",
            // and "" means nothing changed.
            string errorPaths = "";
            // 書込み
            if (this.sharingModeDocument && !EnabledSharingDocument)
            {
                errorPaths += "\n" + "・新規図面の初期値";
                this.sharingModeDocument = false;
            }
            if (this.sharingModeLibrary && !EnabledSharingLibrary)
            {
                errorPaths += "\n" + "・ライブラリ";
                this.sharingModeLibrary = false;
            }
            if (this.sharingModeParts && !EnabledSharingParts)
            {
                errorPaths += "\n" + "・ユーザー部材";
                this.sharingModeParts = false;
            }
            return errorPaths;
        }

        /// <summary>
        /// Tests a folder by opening or creating RWLock.loc directly inside the given path, with
        /// read-write access and no sharing. Unlike the other methods, the area folder name is not
        /// appended. Any failure, including the file being open elsewhere, gives false.
        /// </summary>
        public bool CheckReadWriteDirectory(string path)
        {
            bool bRet = false;
            FileStream streamRW = null;
            try
            {
                string rwLockPath = path + @"\" + "RWLock.loc";
                // 読込み書込みロックファイルの取得を試みる
                streamRW = new FileInfo(rwLockPath).Open(FileMode.OpenOrCreate, FileAccess.ReadWrite);
                // The line read is discarded; only whether opening and reading succeed decides the
                // result.
                string str = (new StreamReader(streamRW, Encoding.GetEncoding("Shift_JIS"))).ReadLine();
                streamRW.Close();
                streamRW?.Dispose();
                streamRW = null;

                bRet = true;
            }
            catch (Exception exp)
            {
            }
            return bRet;
        }
    }//End class
}//End namespace
