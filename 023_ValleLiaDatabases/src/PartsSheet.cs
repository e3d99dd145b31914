/*
 * Manages one parts sheet: its header strings and a dictionary of folders keyed by folder ID,
 * where a null value marks a folder whose ID is known but whose data has not been loaded yet.
 * GetPartsFolder loads those folders lazily, under a lock on the sheet, and the queries, copies,
 * cache writers and search builder all reach folders through it or through the raw dictionary.
 * SheetFilePath and GetPartsProgramPath pick the directory of the ".PartsSheet" file from the
 * owning collection's path and file type, the stored sheet type, and which candidate files exist
 * on disk. SaveFile writes a leading offset, the sheet block, the folder blocks and then an index
 * of block offsets; GetFileReader follows that offset and index to position a reader, and LoadFile
 * reads only the header and the folder ID list. A separate cache stream format and an older index
 * format, which fills seekPosition, have their own read and write paths.
 */
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpotPartsTreeLanguage = ValleLia.Tools.SpotPartsTreeLanguage;

namespace ValleLia.Databases
{
    /// <summary>
    /// シートデータの管理クラスです。
    /// </summary>
    [Serializable]
    public partial class PartsSheet
    {
        /// <summary>
        /// Folder ID to folder. LoadFileSheet and ReadSheetIndexOld add null values as unloaded
        /// placeholders, and GetPartsFolder replaces them once loaded. Copy leaves this null when
        /// the source's dictionary is null, and ContainsFolder, ContainsItem, IsSetItem and Clear
        /// check for that.
        /// </summary>
        private Dictionary<string, PartsFolder> folders;

        /// <summary>
        /// Key to stream offset from an old-format index, created by ReadSheetOld, filled by
        /// ReadSheetIndexOld and read by GetReaderOld. It stays null until ReadSheetOld runs and is
        /// reset to null by Copy.
        /// </summary>
        private Dictionary<string, long> seekPosition;

        /// <summary>
        /// Owning collection. Its SheetFilePath and FileType decide where SheetFilePath looks, and
        /// GetFileReader returns null while this is null. Copy and Clone leave it null.
        /// </summary>
        public PartsSheets ParentSheets;

        /// <summary>
        /// Stored and reported only; WriteSheetInfo persists it and GetPartsSheetInfo copies it
        /// into the header info.
        /// </summary>
        private bool readOnly;

        /// <summary>
        /// None means the type is not known yet; the SheetType getter then infers it from the
        /// folders and caches the result here. SheetFilePath and WriteSheetInfo read this field
        /// directly, so they see None without any inference.
        /// </summary>
        private PartsSheetTypes sheetType;

        /// <summary>
        /// Forms the file name SheetID + ".PartsSheet", is the index key of the sheet block in a
        /// saved file, and its "CN-" or "EN-" prefix selects the language in GetLanguage.
        /// </summary>
        public string SheetID;

        /// <summary>
        /// FileName through RebroOption are header strings that Copy copies and that WriteSheetInfo
        /// and ReadSheetInfo store and load under keys of the same names.
        /// </summary>
        public string FileName;

        public string SheetName;

        public string SheetRevisionID;

        /// <summary>
        /// The constructor sets both dates in a Japanese year/month/day/time format, and
        /// ReadSheetInfo clears them before reading.
        /// </summary>
        public string SheetCreateDate;

        public string SheetUpdateDate;

        public string RebroVersion;

        public string RebroVersionSP;

        public string RebroOption;

        /// <summary>
        /// フォルダ数を参照
        /// </summary>
        public int Count => folders.Count;

        /// <summary>
        /// フォルダID一覧を参照
        /// </summary>
        public List<string> FolderIDs
        {
            get
            {
                // Builds a new list on each call, so callers can loop over the IDs while
                // GetPartsFolder writes loaded folders back into the dictionary.
                List<string> ids = new List<string>();
                foreach (string key in folders.Keys)
                {
                    ids.Add(key);
                }
                return ids;
            }
        }

        /// <summary>
        /// ファイルパス(ファイル名を含む)を参照
        /// </summary>
        public string SheetFilePath
        {
            get
            {
                // A path stays null until a branch below picks a directory; every null case ends
                // in the program-folder fallback at the end.
                string path = null;
                string fileName = SheetID + ".PartsSheet";
                PartsSheets partsSheets = ParentSheets;
                // Without a parent collection, every branch is skipped and only the program-folder
                // fallback applies.
                if (partsSheets != null)
                {
                    // An explicit directory on the parent collection wins outright, before the
                    // debug prefix and the type-based lookup, and is joined to the file name
                    // without adding a separator.
                    if (!string.IsNullOrEmpty(partsSheets.SheetFilePath))
                    {
                        return ParentSheets.SheetFilePath + fileName;
                    }
                    // デバッグ機能
                    if (Application.Debug && ParentSheets.debug_isPartsUserDelete)
                    {
                        fileName = @"Delete\" + fileName;
                    }
                    // Switches on the field, not the SheetType property, so no folders are loaded
                    // here; SystemParts and StemParts have no case and fall through to the
                    // fallback with a null path.
                    switch (sheetType)
                    {
                        case PartsSheetTypes.None:
                            // An unknown type first tries the system, program and language-pack
                            // locations. GetPartsProgramPath returns a root, not a sheets folder,
                            // so "Sheets\\" is appended, and it returns null when the file already
                            // lies in a location that matches the collection's file type.
                            path = GetPartsProgramPath();
                            if (path != null)
                            {
                                path += "Sheets\\";
                            }
                            if (path == null)
                            {
                                switch (ParentSheets.FileType)
                                {
                                    // 共有ユーザー部品
                                    case PartsSheetFileTypes.UserSharing:
                                        // Shared user parts look in the shared parts folder, then
                                        // the shared library-package folder, and default to the
                                        // shared parts folder when neither holds the file, so a
                                        // new file is placed there.
                                        if (LongPathUtils.File.Exists(Application.SharingSettings.FullPathPartsSheet + fileName))
                                        {
                                            path = Application.SharingSettings.FullPathPartsSheet;
                                        }
                                        else if (LongPathUtils.File.Exists(Application.SharingSettings.FullPathLpLuminousUserParts + fileName))
                                        {
                                            path = Application.SharingSettings.FullPathLpLuminousUserParts;
                                        }
                                        else
                                        {
                                            path = Application.SharingSettings.FullPathPartsSheet;
                                        }
                                        break;
                                    // 共通メーカーパーツ
                                    case PartsSheetFileTypes.MakerLocal:
                                        path = Application.Directories.Parts.CommonMakerParts;
                                        break;
                                    case PartsSheetFileTypes.MakerSharing:
                                        path = Application.SharingSettings.FullPathMakerPartsSheet;
                                        break;
                                    // ライブラリパッケージの共通ユーザー部品
                                    case PartsSheetFileTypes.LpLuminousLocal:
                                        path = Application.Directories.Parts.CommonLpLuminousUserParts;
                                        break;
                                    case PartsSheetFileTypes.LpMachineLocal:
                                        path = Application.Directories.Parts.CommonLpMachineUserParts;
                                        break;
                                    case PartsSheetFileTypes.LpLuminousSharing:
                                        path = Application.SharingSettings.FullPathLpLuminousUserParts;
                                        break;
                                    // デザインシンボル
                                    case PartsSheetFileTypes.UserDesignSymbolLocal:
                                        path = Application.Directories.Parts.CommonUserDesignSymbol;
                                        break;
                                    case PartsSheetFileTypes.UserDesignSymbolSharing:
                                        path = Application.SharingSettings.FullPathDesignSymbolSheet;
                                        break;
                                    default:
                                        // 共通フォルダにシートが有れば
                                        if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonUserParts + fileName))
                                        {
                                            path = Application.Directories.Parts.CommonUserParts;
                                        }
                                        else if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonMakerParts + fileName))
                                        {
                                            path = Application.Directories.Parts.CommonMakerParts;
                                        }
                                        else if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonLpLuminousUserParts + fileName))
                                        {
                                            path = Application.Directories.Parts.CommonLpLuminousUserParts;
                                        }
                                        else if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonLpMachineUserParts + fileName))
                                        {
                                            path = Application.Directories.Parts.CommonLpMachineUserParts;
                                        }
                                        else if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonUserDesignSymbol + fileName))
                                        {
                                            path = Application.Directories.Parts.CommonUserDesignSymbol;
                                        }
                                        else
                                        {
                                            path = Application.Directories.Parts.CommonUserParts;
                                        }
                                        break;
                                }
                            }
                            break;
                        case PartsSheetTypes.UserParts:
                            // For user parts, shared user parts map straight to the shared folder
                            // without checking for the file. The design-symbol file types have no
                            // case here, so they reach the default probe, which does not include
                            // the design-symbol folder.
                            switch (ParentSheets.FileType)
                            {
                                // 共有ユーザー部品
                                case PartsSheetFileTypes.UserSharing:
                                    path = Application.SharingSettings.FullPathPartsSheet;
                                    break;
                                // 共通メーカーパーツ
                                case PartsSheetFileTypes.MakerLocal:
                                    path = Application.Directories.Parts.CommonMakerParts;
                                    break;
                                // 共有メーカーパーツ
                                case PartsSheetFileTypes.MakerSharing:
                                    path = Application.SharingSettings.FullPathMakerPartsSheet;
                                    break;
                                case PartsSheetFileTypes.LpLuminousLocal:
                                    path = Application.Directories.Parts.CommonLpLuminousUserParts;
                                    break;
                                case PartsSheetFileTypes.LpMachineLocal:
                                    path = Application.Directories.Parts.CommonLpMachineUserParts;
                                    break;
                                // ライブラリパッケージの共有ユーザー部品
                                case PartsSheetFileTypes.LpLuminousSharing:
                                    path = Application.SharingSettings.FullPathLpLuminousUserParts;
                                    break;
                                default:
                                    // 共通フォルダにシートが有れば
                                    if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonUserParts + fileName))
                                    {
                                        path = Application.Directories.Parts.CommonUserParts;
                                    } else if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonMakerParts + fileName))
                                    {
                                        path = Application.Directories.Parts.CommonMakerParts;
                                    } else if(LongPathUtils.File.Exists(Application.Directories.Parts.CommonLpLuminousUserParts + fileName))
                                    {
                                        path = Application.Directories.Parts.CommonLpLuminousUserParts;
                                    } else if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonLpMachineUserParts + fileName))
                                    {
                                        path = Application.Directories.Parts.CommonLpMachineUserParts;
                                    }
                                    else
                                    {
                                        path = Application.Directories.Parts.CommonUserParts;
                                    }
                                    break;
                            }
                            break;
                        case PartsSheetTypes.UserDesignSymbol:
                            // Design symbols only distinguish the shared file type; every other
                            // file type uses the common design-symbol folder.
                            switch (ParentSheets.FileType)
                            {
                                // 共有デザインシンボル
                                case PartsSheetFileTypes.UserDesignSymbolSharing:
                                    path = Application.SharingSettings.FullPathDesignSymbolSheet;
                                    break;
                                // 共通デザインシンボル
                                default:
                                    path = Application.Directories.Parts.CommonUserDesignSymbol;
                                    break;
                            }
                            break;
                    }
                }
                // Reached with a null path when there is no parent, when the type has no case
                // above, or when the unknown-type lookup found a program location but the parent
                // was null.
                if (path == null)
                {
                    path = GetPartsProgramPath();
                    if (path != null)
                    {
                        path += "Sheets\\";
                    }
                    else
                    {
                        // When no program or language-pack copy exists either, the program sheets
                        // folder is used as the default location for the file.
                        path = Application.Directories.Parts.ProgramSheets;
                    }
                }
                return path + fileName;
            }
        }

        /// <summary>
        /// 書き込み不可情報を設定・参照
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                // Plain field access; nothing here checks the flag before SaveFile writes the
                // sheet.
                return readOnly;
            }
            set
            {
                readOnly = value;
            }
        }

        /// <summary>
        /// シートのタイプを設定・参照
        /// </summary>
        /// <remarks>
        /// 正常に設定されずに不明な場合は、フォルダから参照して設定しなおします
        /// </remarks>
        public PartsSheetTypes SheetType
        {
            get
            {
                // Inference runs only while the type is None, and it stops at the first folder
                // that loads: class name "UserPart" gives UserParts, "Stem" gives StemParts, and
                // anything else gives SystemParts. It never infers UserDesignSymbol. If no folder
                // loads, for example with an empty sheet, the type stays None and the search
                // repeats on the next read.
                if (sheetType == PartsSheetTypes.None)
                {
                    foreach (string folderID in FolderIDs)
                    {
                        // フォルダを参照
                        PartsFolder folder = GetPartsFolder(folderID);
                        if (folder != null)
                        {
                            // ユーザー部品
                            if (folder.ClassName == "UserPart")
                            {
                                sheetType = PartsSheetTypes.UserParts;
                            }
                            // ステムパーツ
                            else if (folder.ClassName == "Stem")
                            {
                                sheetType = PartsSheetTypes.StemParts;
                            }
                            // システムパーツ
                            else
                            {
                                sheetType = PartsSheetTypes.SystemParts;
                            }
                            break;
                        }
                    }
                }
                return sheetType;
            }
            set
            {
                sheetType = value;
            }
        }

        /// <summary>
        /// 言語を参照
        /// </summary>
        public SpotPartsTreeLanguage Language => GetLanguage(SheetType == PartsSheetTypes.UserParts || SheetType == PartsSheetTypes.UserDesignSymbol, SheetID);

        public PartsSheet()
        {
            // A new sheet starts with an empty folder dictionary, so Count and FolderIDs work
            // before any load.
            folders = new Dictionary<string, PartsFolder>();
            DateTime now = DateTime.Now;
            SheetCreateDate = now.ToString("yyyy年MM月dd日 HH時mm分ss秒");
            // DateTime.Now is read a second time, so the two stamps can differ when a second
            // boundary falls between the reads.
            now = DateTime.Now;
            SheetUpdateDate = now.ToString("yyyy年MM月dd日 HH時mm分ss秒");
        }

        /// <summary>
        /// フォルダを取得
        /// </summary>
        public PartsFolder GetPartsFolder(string folderID)
        {
            PartsFolder folder = null;
            // Monitor on the sheet object serializes lazy loads; it is reentrant, so the nested
            // Add call runs on the same lock.
            System.Threading.Monitor.Enter(this);
            try
            {
                folder = null;
                // A missing ID makes TryGetValue return false with folder null, so unknown IDs
                // return null without any loading.
                bool result = folders.TryGetValue(folderID, out folder);
                // A present key with a null value is an unloaded placeholder, so the folder is
                // built and read from this sheet's file.
                if (result && folder == null)
                {
                    folder = new PartsFolder();
                    folder.FolderID = folderID;
                    folder.ParentSheet = this;
                    if (!folder.LoadFileFolder())
                    {
                        // A failed load returns null and leaves the placeholder in place, so a
                        // later call tries again; the finally block still releases the lock.
                        return null;
                    }
                    // Replaces the null placeholder, so later calls return the loaded folder
                    // straight from the dictionary.
                    Add(folder);
                }
                return folder;
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// 部品構成を取得
        /// </summary>
        public PartsItem GetPartsItem(string folderID, string itemID)
        {
            // Loads the folder on demand; returns null when the ID is unknown or the folder fails
            // to load, otherwise the folder's own lookup decides.
            PartsFolder folder = GetPartsFolder(folderID);
            if (folder != null)
            {
                return folder.GetPartsItem(itemID);
            }
            return null;
        }

        /// <summary>
        /// フォルダを追加
        /// </summary>
        public void Add(string folderID, PartsFolder folder)
        {
            // Claims the folder for this sheet even when the ID is empty and nothing is stored. A
            // null folder is stored as an unloaded placeholder.
            if (folder != null)
            {
                folder.ParentSheet = this;
            }
            if (!string.IsNullOrEmpty(folderID))
            {
                // The indexer overwrites, so a duplicate ID replaces the earlier folder instead of
                // throwing.
                folders[folderID] = folder;
            }
        }

        /// <summary>
        /// フォルダを追加
        /// </summary>
        public void Add(PartsFolder folder)
        {
            // Keys the folder by its own FolderID; a null folder or an empty ID is ignored without
            // error.
            if (folder != null && !string.IsNullOrEmpty(folder.FolderID))
            {
                Add(folder.FolderID, folder);
            }
        }

        /// <summary>
        /// フォルダが有るか確認
        /// </summary>
        public bool ContainsFolder(string folderID)
        {
            if (folders == null || string.IsNullOrEmpty(folderID))
            {
                return false;
            }
            // True for unloaded placeholders too, because only the key is checked and nothing is
            // loaded.
            return folders.ContainsKey(folderID);
        }

        /// <summary>
        /// 子品番が有るか確認
        /// </summary>
        public bool ContainsItem(string folderID, string itemID)
        {
            if (folders == null || string.IsNullOrEmpty(folderID))
            {
                return false;
            }
            // The key check avoids a load attempt for unknown IDs; a placeholder is loaded here,
            // and a failed load counts as not containing the item.
            if (folders.ContainsKey(folderID))
            {
                PartsFolder folder = GetPartsFolder(folderID);
                return folder != null && folder.ContainsItem(itemID);
            }
            return false;
        }

        /// <summary>
        /// 品番をセットが有るか確認
        /// </summary>
        public bool IsSetItem(string folderID, string itemID)
        {
            if (folders == null || string.IsNullOrEmpty(folderID))
            {
                return false;
            }
            // Same pattern as ContainsItem: known IDs are loaded on demand, and a failed load
            // yields false.
            if (folders.ContainsKey(folderID))
            {
                PartsFolder folder = GetPartsFolder(folderID);
                return folder != null && folder.IsSetItem(itemID);
            }
            return false;
        }

        /// <summary>
        /// シートデータを破棄
        /// </summary>
        public void Clear()
        {
            // Removes only the folder entries; header fields and seekPosition are kept.
            Dictionary<string, PartsFolder> dictionary = folders;
            if (dictionary != null)
            {
                dictionary.Clear();
            }
        }

        /// <summary>
        /// シートデータを複製を作成
        /// </summary>
        public PartsSheet Clone()
        {
            // A deep copy that includes child folders, with no parent collection. Until
            // ParentSheets is set, SheetFilePath uses only the program-folder fallback and
            // GetFileReader returns null.
            PartsSheet sheet = new PartsSheet();
            sheet.Copy(this);
            return sheet;
        }

        /// <summary>
        /// シートデータを複製
        /// </summary>
        /// <remarks>
        /// 子品番も複製するか否かを指定します
        /// </remarks>
        public void Copy(PartsSheet @base, bool copyChild)
        {
            // The copy is detached from any collection, and the old-format offsets are dropped
            // rather than shared.
            ParentSheets = null;
            SheetID = @base.SheetID;
            FileName = @base.FileName;
            SheetName = @base.SheetName;
            SheetRevisionID = @base.SheetRevisionID;
            SheetCreateDate = @base.SheetCreateDate;
            SheetUpdateDate = @base.SheetUpdateDate;
            RebroVersion = @base.RebroVersion;
            RebroVersionSP = @base.RebroVersionSP;
            RebroOption = @base.RebroOption;
            readOnly = @base.readOnly;
            sheetType = @base.sheetType;
            seekPosition = null;
            folders = null;
            // A null source dictionary gives a null dictionary here; otherwise it is a new one,
            // left empty when copyChild is false, with not even placeholders.
            if (@base.folders != null)
            {
                folders = new Dictionary<string, PartsFolder>();
                if (copyChild)
                {
                    foreach (string folderID in @base.FolderIDs)
                    {
                        // Reads the raw dictionary, so unloaded placeholders are copied as null
                        // entries without being loaded.
                        PartsFolder folder = @base.folders[folderID];
                        if (folder != null)
                        {
                            folder = folder.Clone();
                        }
                        // Add resets each cloned folder's ParentSheet to this sheet.
                        Add(folderID, folder);
                    }
                }
            }
        }

        /// <summary>
        /// シートデータを複製
        /// </summary>
        /// <remarks>
        /// 子品番も複製します
        /// </remarks>
        public void Copy(PartsSheet @base)
        {
            Copy(@base, true);
        }

        /// <summary>
        /// キャッシュデータを設定
        /// </summary>
        public void SetCacheData(bool setChild)
        {
            // With setChild false nothing happens; with true every folder is loaded on demand and
            // told to set its own cache data recursively.
            if (setChild)
            {
                foreach (string folderID in FolderIDs)
                {
                    PartsFolder folder = GetPartsFolder(folderID);
                    if (folder != null)
                    {
                        folder.SetCacheData(setChild);
                    }
                }
            }
        }

        /// <summary>
        /// パーツシートを取得
        /// </summary>
        /// <remarks>
        /// 使用しているパーツのみのパーツシートを返します
        /// </remarks>
        public PartsSheet GetUsePartsSheet(StringCollection ids)
        {
            // The result starts as a header-only copy with no folders, then gets a reduced copy of
            // each folder used.
            PartsSheet usePartsSheet = new PartsSheet();
            usePartsSheet.Copy(this, false);
            foreach (string folderID in FolderIDs)
            {
                PartsFolder folder = GetPartsFolder(folderID);
                // ids lists folders as sheet ID, a backslash and folder ID; for SheetID "S1" and
                // folder "F2" the entry to match is "S1\\F2".
                if (folder != null && ids.Contains(SheetID + "\\" + folderID))
                {
                    // Cache data is set on the source folder, without children, before the reduced
                    // folder is built from it.
                    folder.SetCacheData(false);
                    PartsFolder usePartsFolder = folder.GetUsePartsFolder(ids);
                    // Folders that keep no used parts are left out of the result.
                    if (usePartsFolder.Count > 0)
                    {
                        // Both branches store the folder under its ID. Add also sets the folder's
                        // ParentSheet to the new sheet and skips empty IDs; the direct write does
                        // neither.
                        if (Application.Debug && Application.get_Debug("UsePartsSheets"))
                        {
                            usePartsSheet.Add(usePartsFolder);
                        }
                        else
                        {
                            usePartsSheet.folders[usePartsFolder.FolderID] = usePartsFolder;
                        }
                    }
                }
            }
            return usePartsSheet;
        }

        /// <summary>
        /// システムパーツか確認
        /// </summary>
        public bool IsSystemParts()
        {
            // Each type check goes through SheetType, so on a sheet of unknown type it may load
            // folders to infer the type.
            return SheetType == PartsSheetTypes.SystemParts;
        }

        /// <summary>
        /// ユーザーパーツか確認
        /// </summary>
        public bool IsUserParts()
        {
            return SheetType == PartsSheetTypes.UserParts;
        }

        /// <summary>
        /// ステムパーツか確認
        /// </summary>
        public bool IsStemParts()
        {
            return SheetType == PartsSheetTypes.StemParts;
        }

        /// <summary>
        /// デザインシンボルか確認
        /// </summary>
        public bool IsUserDesignSymbol()
        {
            return SheetType == PartsSheetTypes.UserDesignSymbol;
        }

        /// <summary>
        /// キャッシュが必要か確認
        /// </summary>
        public bool IsNeedCacheParts()
        {
            // Stem and user parts always need caching. Any other type, including an uninferred
            // None, needs it only when PartsSheets.ExistFile finds no system file for this sheet
            // ID.
            switch (SheetType)
            {
                case PartsSheetTypes.StemParts:
                case PartsSheetTypes.UserParts:
                    return true;
                default:
                    return !PartsSheets.ExistFile(SheetID, PartsSheetFileTypes.System);
            }
        }

        /// <summary>
        /// ライブラリパッケージのユーザー部品か確認
        /// </summary>
        public bool IsLpUserParts()
        {
            // Only user parts sheets whose ID starts with "LORVOLIN_EL_" count as library-package
            // parts.
            if (SheetType == PartsSheetTypes.UserParts && SheetID.StartsWith("LORVOLIN_EL_"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// リビジョンIDを更新するかマーク有無を確認
        /// </summary>
        public bool IsNeedRevision()
        {
            // User parts and design symbols are the types whose revision ID is renewed.
            if (SheetType == PartsSheetTypes.UserParts || SheetType == PartsSheetTypes.UserDesignSymbol)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a root directory, to which callers append "Sheets\\", or null. The order is: a
        /// copy in the program system sheets folder wins; otherwise a copy in the location matching
        /// the collection's file type returns null, so the caller uses that location; then the
        /// program sheets folder; then the language-pack roots.
        /// </summary>
        public string GetPartsProgramPath()
        {
            string fileName = SheetID + ".PartsSheet";
            // システムフォルダにシートが有れば
            if (LongPathUtils.File.Exists(Application.Directories.Parts.ProgramSystemSheets + fileName))
            {
                // Returns the system root, not the system sheets folder that was probed;
                // SheetFilePath then appends "Sheets\\".
                return Application.Directories.Parts.ProgramSystem;
            }
            // A null parent gives a null file type, which reaches the default case, as does any
            // file type without its own case. Case order does not matter in a C# switch.
            switch (ParentSheets?.FileType)
            {
                default:
                    // The default probes the four common parts folders but not the design-symbol
                    // folder; a hit in any of them returns null.
                    if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonUserParts + fileName))
                    {
                        return null;
                    }
                    if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonMakerParts + fileName))
                    {
                        return null;
                    }
                    if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonLpLuminousUserParts + fileName))
                    {
                        return null;
                    }
                    if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonLpMachineUserParts + fileName))
                    {
                        return null;
                    }
                    break;
                // 共通ユーザー部品
                case PartsSheetFileTypes.UserLocal:
                    if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonUserParts + fileName))
                    {
                        return null;
                    }
                    break;
                case PartsSheetFileTypes.UserSharing:
                    if (LongPathUtils.File.Exists(Application.SharingSettings.FullPathPartsSheet + fileName))
                    {
                        return null;
                    }
                    break;
                // 共通メーカーパーツ
                case PartsSheetFileTypes.MakerLocal:
                    if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonMakerParts + fileName))
                    {
                        return null;
                    }
                    break;
                case PartsSheetFileTypes.MakerSharing:
                    if (LongPathUtils.File.Exists(Application.SharingSettings.FullPathMakerPartsSheet + fileName))
                    {
                        return null;
                    }
                    break;
                // ライブラリパッケージの共通ユーザー部品
                case PartsSheetFileTypes.LpLuminousLocal:
                    if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonLpLuminousUserParts + fileName))
                    {
                        return null;
                    }
                    break;
                case PartsSheetFileTypes.LpMachineLocal:
                    if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonLpMachineUserParts + fileName))
                    {
                        return null;
                    }
                    break;
                case PartsSheetFileTypes.LpLuminousSharing:
                    if (LongPathUtils.File.Exists(Application.SharingSettings.FullPathLpLuminousUserParts + fileName))
                    {
                        return null;
                    }
                    break;
                // デザインシンボル
                case PartsSheetFileTypes.UserDesignSymbolLocal:
                    if (LongPathUtils.File.Exists(Application.Directories.Parts.CommonUserDesignSymbol + fileName))
                    {
                        return null;
                    }
                    break;
                case PartsSheetFileTypes.UserDesignSymbolSharing:
                    if (LongPathUtils.File.Exists(Application.SharingSettings.FullPathDesignSymbolSheet + fileName))
                    {
                        return null;
                    }
                    break;
            }
            // Past this point, no matching common or shared location holds the file.
            string path = null;
            // プログラムフォルダのシート
            if (LongPathUtils.File.Exists(Application.Directories.Parts.ProgramSheets + fileName))
            {
                path = Application.Directories.Parts.Program;
            }
            // The language pack is consulted only when the program folder has no copy. The
            // language comes from SheetType and SheetID through GetLanguage.
            if (path == null && Application.SpotPartsTreeLanguagePack != null)
            {
                // 言語パックのシートを検索
                foreach (string path2 in Application.SpotPartsTreeLanguagePack.GetPathList(Language))
                {
                    // Pack roots are tried in the order GetPathList returns them, and the first
                    // whose Sheets subfolder holds the file wins.
                    if (LongPathUtils.File.Exists(path2 + "Sheets\\" + fileName))
                    {
                        path = path2;
                        break;
                    }
                }
            }
            return path;
        }
        /// <summary>
        /// 検索用シートを作成
        /// </summary>
        public PartsSearchSheet CreatePartsSearchSheet(PropertyPartsOrder propertyPartsOrder)
        {
            // Flattens the sheet into search objects: one search folder per folder that loads and
            // one search item per item that loads, holding the name, model, ordered editable
            // properties, keywords and aggregate group keys. Folders and items that fail to load
            // are skipped.
            PartsSearchSheet sheet = new PartsSearchSheet(SheetID);
            foreach (string folderID in FolderIDs)
            {
                PartsFolder folder = GetPartsFolder(folderID);
                if (folder != null)
                {
                    PartsSearchFolder searchFolder = new PartsSearchFolder(folder.FolderID);
                    searchFolder.IsUserParts = folder.IsUserParts();
                    searchFolder.IsParametric = folder.IsParametric;
                    // The hidden flag is the boolean form of a per-folder property value; items
                    // read the same property key below.
                    searchFolder.Hidden = StringConvert.ToBoolean(folder.GetPropertyValue("部材配置の非表示"));
                    foreach (string itemID in folder.ItemIDs)
                    {
                        PartsItem item = folder.GetPartsItem(itemID);
                        if (item != null)
                        {
                            PartsSearchItem serchItem = new PartsSearchItem(itemID);
                            serchItem.IsUserParts = item.IsUserParts();
                            serchItem.IsParametric = item.IsParametric;
                            serchItem.Hidden = StringConvert.ToBoolean(item.GetPropertyValue("部材配置の非表示"));
                            // User parts take their name from "AggregateMachineName". Other parts
                            // use ItemName when the item's name key is the name key, otherwise the
                            // name property.
                            if (item.IsUserParts())
                            {
                                serchItem.Name = item.GetPropertyValue("AggregateMachineName");
                            }
                            else
                            {
                                string key = "名称";
                                // システムパーツは名称キーと名称値を使用する
                                if (item.ItemNameKey == key)
                                {
                                    serchItem.Name = item.ItemName;
                                }
                                else
                                {
                                    serchItem.Name = item.GetPropertyValue("名称");
                                }
                            }
                            // The model is ItemName when the item's name key is the model key;
                            // otherwise it is the model property when present, and ItemName again
                            // as the last fallback.
                            var key2 = "型番";
                            if (item.ItemNameKey == key2)
                            {
                                serchItem.Model = item.ItemName;
                            }
                            else if (item.ContainsProperty("型番"))
                            {
                                serchItem.Model = item.GetPropertyValue("型番");
                            }
                            else
                            {
                                serchItem.Model = item.ItemName;
                            }
                            // プロパティーを表示順に並べる
                            List<string> propertys = new List<string>();
                            List<int> propertyOrders = new List<int>();
                            foreach (string key3 in item.GetPropertyKeys())
                            {
                                // キーが不正
                                if (string.IsNullOrEmpty(key3))
                                {
                                    continue;
                                }
                                // 名称
                                if (key3 == "名称")
                                {
                                    continue;
                                }
                                // 型番
                                if (key3 == "型番")
                                {
                                    continue;
                                }
                                // 入力可能でないタイプ
                                if (item.GetPropertyType(key3) != PartsDataTypes.ReadWrite)
                                {
                                    continue;
                                }
                                // ユーザーパーツは順番決めない
                                if (item.IsUserParts())
                                {
                                    propertys.Add(key3);
                                    continue;
                                }
                                // システムパーツは順番を決めて追加
                                int order = propertyPartsOrder[key3];
                                int keyOrder = order;
                                if (order < 0)
                                {
                                    propertys.Add(key3);
                                    continue;
                                }
                                // Ordered keys always fill the front of the list, sorted
                                // ascending, because the insert index never exceeds the number of
                                // ordered keys. For example: unordered A, then B at 5, then C at
                                // 3, then E at 9 give C, B, E, A. The strict less-than keeps keys
                                // with equal orders in the order they are met.
                                int index = propertyOrders.Count;
                                for (int propertyIndex = 0; propertyIndex < propertyOrders.Count; propertyIndex++)
                                {
                                    if (keyOrder < propertyOrders[propertyIndex])
                                    {
                                        index = propertyIndex;
                                        break;
                                    }
                                }
                                propertys.Insert(index, key3);
                                propertyOrders.Insert(index, keyOrder);
                            }
                            // プロパティーを順番に取得
                            foreach (string key4 in propertys)
                            {
                                string name = key4;
                                // A non-empty unit is shown in brackets after the key, so key "L"
                                // with unit "mm" becomes the display name "L[mm]".
                                string prefix = item.GetPropertyUnit(key4);
                                if (!string.IsNullOrEmpty(prefix))
                                {
                                    name = key4 + "[" + prefix + "]";
                                }
                                // Each property is added with its key, its display name and its
                                // current value.
                                serchItem.Properties.Add(key4, name, item.GetPropertyValue(key4));
                            }
                            // キーワードを追加
                            foreach (string key5 in item.GetPropertyKeys())
                            {
                                if (!key5.StartsWith("キーワード"))
                                {
                                    continue;
                                }
                                serchItem.Keywords.Add(item.GetPropertyValue(key5));
                            }
                            // 部品群グループキー
                            if (item.ContainsProperty("AggregateGroupKey"))
                            {
                                serchItem.AggregateGroupKey = item.GetPropertyValue("AggregateGroupKey");
                            }
                            else
                            {
                                serchItem.AggregateGroupKey = folder.EntityName;
                            }
                            if (item.ContainsProperty("AggregateGroup1"))
                            {
                                serchItem.AggregateGroup1 = item.GetPropertyValue("AggregateGroup1");
                            }
                            if (item.ContainsProperty("AggregateGroup2"))
                            {
                                serchItem.AggregateGroup2 = item.GetPropertyValue("AggregateGroup2");
                            }
                            if (item.ContainsProperty("AggregateGroup3"))
                            {
                                serchItem.AggregateGroup3 = item.GetPropertyValue("AggregateGroup3");
                            }
                            searchFolder.Add(serchItem);
                        }
                    }
                    sheet.Add(searchFolder);
                }
            }
            return sheet;
        }

        /// <summary>
        /// シートのヘッダ情報を参照
        /// </summary>
        public static PartsSheetInfo GetPartsSheetInfo(string sheetID, PartsSheetFileTypes fileType)
        {
            // Reads only a sheet's header, without loading folders, and returns null when the ID
            // is empty, when the checks below fail, or when no readable sheet block exists.
            PartsSheetInfo info = null;
            if (!string.IsNullOrEmpty(sheetID))
            {
                // The user, maker and design-symbol file types must first have a
                // "GUID\\<id>\\Folder" entry in their matching parts tree. The shared ones also
                // require shared parts to be enabled. Other file types skip these checks.
                switch (fileType)
                {
                    case PartsSheetFileTypes.UserLocal:
                        {
                            string value2 = "\\Folder";
                            if (Application.SpotPartsTreeItemsUserLocal.FindParts("GUID\\" + sheetID + value2) == null)
                            {
                                return info;
                            }
                            break;
                        }
                    case PartsSheetFileTypes.UserSharing:
                        if (!Application.SharingSettings.EnabledSharingParts)
                        {
                            return info;
                        }
                        {
                            string value3 = "\\Folder";
                            if (Application.SpotPartsTreeItemsUserSharing.FindParts("GUID\\" + sheetID + value3) == null)
                            {
                                return info;
                            }
                            break;
                        }
                    case PartsSheetFileTypes.UserDesignSymbolLocal:
                        {
                            string value4 = "\\Folder";
                            if (Application.SpotPartsTreeItemsUserDesignSymbolLocal.FindParts("GUID\\" + sheetID + value4) == null)
                            {
                                return info;
                            }
                            break;
                        }
                    case PartsSheetFileTypes.UserDesignSymbolSharing:
                        if (!Application.SharingSettings.EnabledSharingParts)
                        {
                            return info;
                        }
                        {
                            string value5 = "\\Folder";
                            if (Application.SpotPartsTreeItemsUserDesignSymbolSharing.FindParts("GUID\\" + sheetID + value5) == null)
                            {
                                return info;
                            }
                            break;
                        }
                    case PartsSheetFileTypes.MakerLocal:
                        {
                            string value6 = "\\Folder";
                            if (Application.SpotPartsTreeItemsMakerLocal.FindParts("GUID\\" + sheetID + value6) == null)
                            {
                                return info;
                            }
                            break;
                        }
                    case PartsSheetFileTypes.MakerSharing:
                        if (!Application.SharingSettings.EnabledSharingParts)
                        {
                            return info;
                        }
                        {
                            string value7 = "\\Folder";
                            if (Application.SpotPartsTreeItemsMakerSharing.FindParts("GUID\\" + sheetID + value7) == null)
                            {
                                return info;
                            }
                            break;
                        }
                }
                // A throwaway collection carries only the file type, so the temporary sheet's
                // SheetFilePath resolves through the file-type branches.
                PartsSheets parentSheets = new PartsSheets();
                parentSheets.FileType = fileType;
                PartsSheet sheet = new PartsSheet();
                sheet.ParentSheets = parentSheets;
                sheet.SheetID = sheetID;
                // The sheet block is indexed under the sheet ID, which is the key SaveFileSheet
                // records it under.
                PartsSheetReader reader = sheet.GetFileReader(sheetID);
                if (reader != null)
                {
                    reader.ReadFlush();
                    // The same flush-then-read order as LoadFileSheet. Only the header is read, so
                    // the sheet has no folders, and a stored None type stays None when SheetType
                    // is read below.
                    sheet.ReadSheetInfo(reader);
                    reader.StreamClose();
                    info = new PartsSheetInfo();
                    info.ReadOnly = sheet.readOnly;
                    info.SheetType = sheet.SheetType;
                    info.FileType = fileType;
                    info.SheetID = sheet.SheetID;
                    info.FileName = sheet.FileName;
                    info.SheetName = sheet.SheetName;
                    info.SheetRevisionID = sheet.SheetRevisionID;
                    info.SheetCreateDate = sheet.SheetCreateDate;
                    info.SheetUpdateDate = sheet.SheetUpdateDate;
                    info.RebroVersion = sheet.RebroVersion;
                    info.RebroVersionSP = sheet.RebroVersionSP;
                    info.RebroOption = sheet.RebroOption;
                }
            }
            return info;
        }

        /// <summary>
        /// シートIDから言語判定
        /// </summary>
        private static SpotPartsTreeLanguage GetLanguage(bool isDefaultLanguage, string sheetID)
        {
            // Resolution order: empty ID gives JP, the default-language flag gives the application
            // default, then case-sensitive prefixes "CN-" and "EN-" give CN and EN, and anything
            // else gives JP. For example "CN-A1" gives CN, "EN-B2" gives EN and "A1" gives JP.
            if (string.IsNullOrEmpty(sheetID))
            {
                return SpotPartsTreeLanguage.JP;
            }
            if (isDefaultLanguage)
            {
                return Application.SpotPartsTreeDefaultLanguage;
            }
            if (sheetID.StartsWith("CN-"))
            {
                return SpotPartsTreeLanguage.CN;
            }
            if (!sheetID.StartsWith("EN-"))
            {
                return SpotPartsTreeLanguage.JP;
            }
            return SpotPartsTreeLanguage.EN;
        }

        /// <summary>
        /// シートIDから言語判定
        /// </summary>
        public static SpotPartsTreeLanguage GetLanguage(string sheetID)
        {
            // The public form never applies the default-language rule, so user-parts IDs are
            // judged by prefix alone.
            return GetLanguage(false, sheetID);
        }

        /// <summary>
        /// シートデータ(ファイル)を読み込み
        /// </summary>
        public bool LoadFile()
        {
            // Needs a parent collection, an existing file and an index entry under SheetID; any
            // missing one returns false.
            PartsSheetReader reader = GetFileReader(SheetID);
            if (reader == null)
            {
                return false;
            }
            // Reads the header and the folder ID list only, so every folder starts as an unloaded
            // placeholder for GetPartsFolder.
            LoadFileSheet(reader);
            // The reader's stream is closed here, so later folder loads cannot reuse it.
            reader.StreamClose();
            return true;
        }

        /// <summary>
        /// シートデータ(ファイル)を保存
        /// </summary>
        public bool SaveFile(bool changeRevID)
        {
            // The target path comes from SheetFilePath, so it depends on the parent collection and
            // the stored sheet type.
            return SaveFile(SheetFilePath, changeRevID);
        }

        /// <summary>
        /// シートリーダーを作成
        /// </summary>
        internal PartsSheetReader GetFileReader(string key)
        {
            // Debug builds log every read with the sheet ID, the requested key and the sheet name;
            // the "Load " prefix marks reads made while the collection's load flag is set.
            if (Application.Debug)
            {
                PartsSheets partsSheets = ParentSheets;
                if (partsSheets != null && partsSheets.debug_isSpotPartsLoad)
                {
                    Application.Message.Debug("GUIDRead", "Load " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss ") + " [" + SheetID + "|" + key + "]" + SheetName);
                }
                else
                {
                    Application.Message.Debug("GUIDRead", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss ") + " [" + SheetID + "|" + key + "]" + SheetName);
                }
            }
            if (ParentSheets == null)
            {
                return null;
            }
            // The path comes from the same lookup SaveFile(bool) uses, so reading and writing
            // resolve to the same file for an unchanged sheet.
            string path = SheetFilePath;
            if (!LongPathUtils.File.Exists(path))
            {
                return null;
            }
            PartsSheetReader reader = null;
            SafeFileHandle fileHandle = LongPathUtils.File.Create(path, FileMode.Open, FileAccess.Read);
            if (fileHandle == null)
            {
                return reader;
            }
            FileStream fileStream = new FileStream(fileHandle, FileAccess.Read);
            if (fileStream != null)
            {
                reader = new PartsSheetReader(fileStream);
                long seekOffset = 0L;
                // The leading value is the index offset that SaveFile patches in after writing the
                // blocks. A zero offset means no index, which makes the result null.
                reader.ReadSeek(ref seekOffset);
                if (seekOffset > 0 && reader.Seek(seekOffset))
                {
                    long seek = 0L;
                    reader.Begin();
                    reader.ReadFlush();
                    // Looks up the key's block offset in the index; an absent key leaves seek at
                    // zero and yields null.
                    reader.ReadInt64(key, ref seek);
                    if (seek <= 0)
                    {
                        reader = null;
                    }
                    else
                    {
                        // A new reader over the same stream is positioned on the key's block, and
                        // Begin is called for it before it is handed out.
                        reader = new PartsSheetReader(fileStream);
                        if (reader.Seek(seek))
                        {
                            reader.Begin();
                        }
                        else
                        {
                            reader = null;
                        }
                    }
                }
                else
                {
                    reader = null;
                }
            }
            return reader;
        }

        /// <summary>
        /// キャッシュシートデータを保存
        /// </summary>
        internal void SaveCacheSheet(PartsSheetWriter sheetWriter)
        {
            // Unlike SaveFile, placeholders are not loaded here: a null entry is written as Exist
            // false with no folder data. The order of header, Count, and an Exist flag plus
            // optional folder per entry must match LoadCacheSheet.
            PartsFolder folder = null;
            WriteSheetInfo(sheetWriter);
            sheetWriter.WriteFlush();
            // The count includes null entries, so the reader consumes one Exist flag for every
            // key.
            sheetWriter.WriteInt32("Count", folders.Count);
            sheetWriter.WriteFlush();
            foreach (string key in folders.Keys)
            {
                folder = null;
                folders.TryGetValue(key, out folder);
                bool item = folder != null;
                sheetWriter.WriteBoolean("Exist", item);
                sheetWriter.WriteFlush();
                if (folder != null)
                {
                    folder.SaveCacheFolder(sheetWriter);
                }
            }
        }

        /// <summary>
        /// キャッシュシートデータを読み込み
        /// </summary>
        internal void LoadCacheSheet(PartsSheetReader sheetReader)
        {
            // Mirrors SaveCacheSheet. Entries saved with Exist false are skipped, so placeholders
            // are not restored. Loaded folders are added to the existing dictionary without
            // clearing it, and folders with an empty ID are dropped by Add.
            int i = 0;
            sheetReader.ReadFlush();
            ReadSheetInfo(sheetReader);
            sheetReader.ReadFlush();
            int folderCount = 0;
            sheetReader.ReadInt32("Count", ref folderCount);
            if (0 < folderCount)
            {
                do
                {
                    sheetReader.ReadFlush();
                    bool exist = false;
                    sheetReader.ReadBoolean("Exist", ref exist);
                    if (exist)
                    {
                        PartsFolder folder = new PartsFolder();
                        folder.LoadCacheFolder(sheetReader);
                        Add(folder);
                    }
                    i++;
                }
                while (i < folderCount);
            }
        }

        /// <summary>
        /// シート情報を読み込み
        /// </summary>
        private void ReadSheetInfo(DictionaryReader reader)
        {
            // Keys are the ones WriteSheetInfo writes; the type is read straight into the field,
            // so a stored None is inferred later by SheetType.
            reader.ReadBoolean("ReadOnly", ref readOnly);
            reader.ReadEnum("SheetType", ref sheetType);
            reader.ReadString("SheetID", ref SheetID);
            reader.ReadString("FileName", ref FileName);
            reader.ReadString("SheetName", ref SheetName);
            reader.ReadString("SheetRevisionID", ref SheetRevisionID);
            // An empty or missing revision ID is replaced with the literal text "nullptr".
            if (string.IsNullOrEmpty(SheetRevisionID))
            {
                SheetRevisionID = "nullptr";
            }
            // Both dates are cleared first, so any value they hold afterwards comes from the
            // reader rather than from the constructor's timestamps.
            SheetCreateDate = null;
            SheetUpdateDate = null;
            reader.ReadString("SheetCreateDate", ref SheetCreateDate);
            reader.ReadString("SheetUpdateDate", ref SheetUpdateDate);
            reader.ReadString("RebroVersion", ref RebroVersion);
            reader.ReadString("RebroVersionSP", ref RebroVersionSP);
            reader.ReadString("RebroOption", ref RebroOption);
        }
        /// <summary>
        /// Writes the field sheetType rather than the inferred property, so a sheet whose type was
        /// never read or inferred is saved as None.
        /// </summary>
        private void WriteSheetInfo(DictionaryWriter writer)
        {
            writer.WriteBoolean("ReadOnly", readOnly);
            writer.WriteEnum("SheetType", sheetType);
            writer.WriteString("SheetID", SheetID);
            writer.WriteString("FileName", FileName);
            writer.WriteString("SheetName", SheetName);
            writer.WriteString("SheetRevisionID", SheetRevisionID);
            writer.WriteString("SheetCreateDate", SheetCreateDate);
            writer.WriteString("SheetUpdateDate", SheetUpdateDate);
            writer.WriteString("RebroVersion", RebroVersion);
            writer.WriteString("RebroVersionSP", RebroVersionSP);
            writer.WriteString("RebroOption", RebroOption);
        }

        /// <summary>
        /// シート情報を読み込み
        /// </summary>
        private void LoadFileSheet(PartsSheetReader sheetReader)
        {
            int i = 0;
            string key = null;
            sheetReader.ReadFlush();
            ReadSheetInfo(sheetReader);
            sheetReader.ReadFlush();
            // Replaces any existing folders, so loading discards unsaved folders in memory.
            folders = new Dictionary<string, PartsFolder>();
            int folderCount = 0;
            // Entries are named "Folder.0" to "Folder.{Count-1}", as SaveFileSheet numbers them. A
            // repeated ID makes Dictionary.Add throw an ArgumentException.
            sheetReader.ReadInt32("Count", ref folderCount);
            if (0 < folderCount)
            {
                do
                {
                    key = "";
                    sheetReader.ReadString("Folder." + i, ref key);
                    folders.Add(key, null);
                    i++;
                }
                while (i < folderCount);
            }
        }

        /// <summary>
        /// シートデータ(ファイル)を指定のパスへ保存: a leading offset to the index block, the sheet
        /// block and each folder's blocks, then the index block (key to block offset) that
        /// GetFileReader reads. With changeRevID the sheet gets a new revision ID first.
        /// </summary>
        public bool SaveFile(string path, bool changeRevID)
        {
            // Every folder is loaded before the file is opened for writing, since unloaded folders
            // are read from the file that is about to be replaced.
            foreach (string key in new List<string>(this.folders.Keys))
            {
                this.GetPartsFolder(key);
            }
            // The new revision ID is set before the header is written, so the file holds it.
            if (changeRevID)
            {
                this.SheetRevisionID = GUID.NewID;
            }
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                // Creates any missing directories on the way to the file; a bare file name has no
                // directory part and skips this.
                Directory.CreateDirectory(folder);
            }
            // FileMode.Create truncates an existing file, so the old content is gone from here on.
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
            {
                PartsSheetWriter head = new PartsSheetWriter(stream);
                // A zero placeholder holds the header slot until the index position is known.
                head.WriteSeek(0L);
                // Collects key to block offset: SaveFileSheet records the sheet block under
                // SheetID, and each folder records its own blocks.
                Dictionary<string, long> seeks = new Dictionary<string, long>();
                this.SaveFileSheet(stream, seeks);
                // The index starts right after the last block; if the blocks end at offset 5000,
                // 5000 is what the header later receives.
                long indexPosition = stream.Position;
                PartsSheetWriter index = new PartsSheetWriter(stream);
                index.Begin();
                foreach (KeyValuePair<string, long> seek in seeks)
                {
                    // One Int64 entry per key, which GetFileReader reads back with ReadInt64 under
                    // the same key.
                    index.WriteInt64(seek.Key, seek.Value);
                }
                index.WriteFlush();
                index.End();
                // Rewinds and overwrites the placeholder through the writer created at the start,
                // so the header now points at the index.
                stream.Seek(0L, SeekOrigin.Begin);
                head.WriteSeek(indexPosition);
            }
            // No failure is reported through the return value; I/O errors surface as exceptions.
            return true;
        }

        /// <summary>
        /// シート情報を書き込み
        /// </summary>
        private void SaveFileSheet(FileStream stream, Dictionary<string, long> seeks)
        {
            PartsFolder folder = null;
            PartsSheetWriter sheetWriter;
            int folderNumber;
            folder = null;
            // Recorded before anything is written, so the offset points at the start of the sheet
            // block.
            seeks[SheetID] = stream.Position;
            sheetWriter = new PartsSheetWriter(stream);
            sheetWriter.Begin();
            WriteSheetInfo(sheetWriter);
            sheetWriter.WriteFlush();
            folderNumber = 0;
            // Only non-null folders are counted and numbered, consecutively. For keys A (loaded),
            // B (null) and C (loaded) the block holds Count 2, Folder.0 = A and Folder.1 = C, and
            // B is dropped. After SaveFile's loading pass, only folders that failed to load are
            // still null.
            sheetWriter.WriteInt32("Count", folders.Values.Count(f => f != null));
            foreach (string key in folders.Keys)
            {
                folder = null;
                folders.TryGetValue(key, out folder);
                if (folder != null)
                {
                    sheetWriter.WriteString("Folder." + folderNumber, key);
                    folderNumber++;
                }
            }
            sheetWriter.WriteFlush();
            sheetWriter.End();
            // Folder blocks follow the closed sheet block in the same stream, and each folder
            // receives the seeks dictionary to record its own offsets.
            foreach (string key in folders.Keys)
            {
                folder = null;
                folders.TryGetValue(key, out folder);
                if (folder != null)
                {
                    folder.SaveFileFolder(stream, seeks);
                }
            }
        }

        /// <summary>
        /// 古い形式のシートリーダーを作成
        /// </summary>
        public PartsSheetReader GetReaderOld(Stream stream, string key, string dataName)
        {
            // Works only after ReadSheetOld has built the offset table; an unknown key, or a null
            // stream with no file at SheetFilePath, returns null.
            Dictionary<string, long> dictionary = seekPosition;
            if (dictionary == null)
            {
                return null;
            }
            PartsSheetReader reader = null;
            long value = 0L;
            if (dictionary.TryGetValue(key, out value))
            {
                FileStream fileStream = null;
                if (stream == null)
                {
                    string path = SheetFilePath;
                    if (File.Exists(path))
                    {
                        fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                        stream = fileStream;
                    }
                    if (stream == null)
                    {
                        return reader;
                    }
                }
                // When the seek fails, the reader is returned without ReadOld having run.
                reader = new PartsSheetReader(stream);
                if (reader.Seek(value))
                {
                    reader.ReadOld();
                }
                // Only a stream opened here is closed; a stream supplied by the caller is left
                // open.
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
            return reader;
        }

        /// <summary>
        /// シートを古い形式で読み込み
        /// </summary>
        public bool ReadSheetOld(Stream stream)
        {
            bool loaded = false;
            PartsSheetReader reader = new PartsSheetReader(stream);
            // Always starts a fresh offset table, so the offsets of earlier reads are discarded.
            seekPosition = new Dictionary<string, long>();
            long seek = 0L;
            // Reads the leading index offset; when the seek fails, the table stays empty and false
            // is returned.
            reader.ReadSeek(ref seek);
            if (reader.Seek(seek))
            {
                loaded = reader.ReadOld();
                // The index is read right after ReadOld from the same position, filling the
                // header, the offset table and the folder placeholders.
                ReadSheetIndexOld(reader);
            }
            return loaded;
        }
        /// <summary>
        /// シート情報を古い形式で読み込み
        /// </summary>
        public void ReadSheetIndexOld(DictionaryReader reader)
        {
            // Must follow ReadSheetOld, which creates seekPosition. Unlike ReadSheetInfo, this
            // reads no ReadOnly or SheetType values and applies no revision ID default.
            int count = 0;
            string key = null;
            int entryCount = 0;
            string folderID = null;
            reader.ReadString("SheetID", ref SheetID);
            reader.ReadString("FileName", ref FileName);
            reader.ReadString("SheetName", ref SheetName);
            reader.ReadString("SheetRevisionID", ref SheetRevisionID);
            reader.ReadString("SheetCreateDate", ref SheetCreateDate);
            reader.ReadString("SheetUpdateDate", ref SheetUpdateDate);
            reader.ReadString("RebroVersion", ref RebroVersion);
            reader.ReadString("RebroVersionSP", ref RebroVersionSP);
            reader.ReadString("RebroOption", ref RebroOption);
            entryCount = 0;
            // Offsets are stored as numbered key and value pairs; empty keys are skipped and
            // repeated keys keep the last value.
            reader.ReadInt32("Seek.Count", ref entryCount);
            if (0 < entryCount)
            {
                do
                {
                    key = null;
                    long value = 0L;
                    reader.ReadString("Seek.Key." + count, ref key);
                    reader.ReadInt64("Seek.Value." + count, ref value);
                    if (!string.IsNullOrEmpty(key))
                    {
                        seekPosition[key] = value;
                    }
                    count++;
                }
                while (count < entryCount);
            }
            entryCount = 0;
            // Folder IDs become null placeholders through Add, which ignores empty IDs.
            reader.ReadInt32("Folders.Count", ref entryCount);
            count = 0;
            if (0 < entryCount)
            {
                do
                {
                    folderID = "";
                    reader.ReadString("FolderID." + count, ref folderID);
                    Add(folderID, null);
                    count++;
                }
                while (count < entryCount);
            }
            // In debug runs, an index read is logged with a "SheetIndex" marker.
            if (!string.IsNullOrEmpty(SheetID) && Application.Debug)
            {
                Application.Message.Debug("GUIDRead", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss ") + " [" + SheetID + "]" + SheetName + " <<SheetIndex>>");
            }
        }

        /// <summary>
        /// ユーザー部品を古い形式で読み込み
        /// </summary>
        public bool LoadUserPartsOld(string path)
        {
            FileStream stream = null;
            bool result = false;
            // Without a file, the stream stays null and the result stays false, but the loop below
            // still runs over any folder IDs already present.
            if (System.IO.File.Exists(path))
            {
                stream = new FileStream(path, FileMode.Open, FileAccess.Read);
                result = ReadSheetOld(stream);
            }
            // FolderIDs is a snapshot taken after the index read, so replacing placeholders during
            // the loop does not affect it.
            foreach (string folderID in FolderIDs)
            {
                PartsFolder folder = new PartsFolder();
                folder.FolderID = folderID;
                // Add replaces the placeholder and sets the folder's ParentSheet before any of its
                // data is read.
                Add(folder);
                folder.ReadFolderIndexOld(stream);
                foreach (string itemID in folder.ItemIDs)
                {
                    // Item IDs and base entries come from the folder index just read; each one is
                    // rebuilt as a full PartsItem.
                    PartsItemBase item = folder.GetPartsItemBase(itemID);
                    if (item != null)
                    {
                        PartsItem partsItem = new PartsItem();
                        partsItem.ItemID = item.ItemID;
                        // The item is added to the folder before its parts, data and properties
                        // are read, in that order.
                        folder.Add(partsItem);
                        partsItem.ItemName = item.ItemName;
                        partsItem.ReadItemPartsOld(stream);
                        partsItem.ReadItemDataOld(stream);
                        partsItem.ReadItemPropertyOld(stream);
                    }
                }
                // Folder data is read after all of its items.
                folder.ReadFolderDataOld(stream);
            }
            // The stream opened here is closed once all folders and items have been read; the
            // result reports only whether the sheet index read succeeded.
            if (stream != null)
            {
                stream.Close();
                stream.Dispose();
            }
            return result;
        }
    }
}
