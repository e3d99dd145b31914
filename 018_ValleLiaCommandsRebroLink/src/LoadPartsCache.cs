/*
 * Keeps one lazily created PartsSheets container per sheet file type and resolves parts folders
 * and items by ID through the database's sheet cache. Each lookup builds a PartsID and passes it
 * to AddUserPartsToCachePartsSheets, which looks up the sheet's user info and the matching
 * per-type container. That step loads the sheet into database.CachePartsSheets if it is not there
 * yet, then appends the sheet revision to the ID's SheetID so the lookup that follows hits the
 * cached copy. When no user sheet info exists, the ID is left as it was and the lookup uses the
 * plain sheet ID.
 */
using System.Collections.Generic;

using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// One instance holds its own set of containers, so sheets loaded through it are reused by
    /// every later lookup on the same instance.
    /// </summary>
    public class LoadPartsCache
    {

        #region public フィールド

        /// <summary>
        /// Chooses the container that LoadPartsSheets returns; a value with no case there falls
        /// back to the System container.
        /// </summary>
        public PartsSheetFileTypes PartsSheetFileType = PartsSheetFileTypes.System;

        #endregion

        #region private フィールド

        /// <summary>
        /// Each of these container fields stays null until its property getter first runs; from
        /// then on the same instance is returned.
        /// </summary>
        PartsSheets loadPartsSheetsSystem;

        PartsSheets loadPartsSheetsUserLocal;

        PartsSheets loadPartsSheetsMakerLocal;

        PartsSheets loadPartsSheetsUserDesignSymbolLocal;


        PartsSheets loadPartsSheetsUserSharing;

        PartsSheets loadPartsSheetsMakerSharing;

        PartsSheets loadPartsSheetsUserDesignSymbolSharing;

        Dictionary<string, PartsDatas> designSymbolProperties;

        #endregion

        #region コンストラクタ

        public LoadPartsCache()
        {
            designSymbolProperties = new Dictionary<string, PartsDatas>();
        }

        #endregion

        /// <summary>
        /// The getter creates the container on first access and stamps it with its FileType; the
        /// six getters below repeat this pattern, each with its own type.
        /// </summary>
        public PartsSheets LoadPartsSheetsSystem
        {
            get
            {
                if(loadPartsSheetsSystem == null)
                {
                    loadPartsSheetsSystem = new PartsSheets();
                    loadPartsSheetsSystem.FileType = PartsSheetFileTypes.System;
                }
                return loadPartsSheetsSystem;
            }
        }

        public PartsSheets LoadPartsSheetsUserLocal
        {
            get
            {
                if(loadPartsSheetsUserLocal == null)
                {
                    loadPartsSheetsUserLocal = new PartsSheets();
                    loadPartsSheetsUserLocal.FileType = PartsSheetFileTypes.UserLocal;
                }
                return loadPartsSheetsUserLocal;
            }
        }

        public PartsSheets LoadPartsSheetsMakerLocal
        {
            get
            {
                if(loadPartsSheetsMakerLocal == null)
                {
                    loadPartsSheetsMakerLocal = new PartsSheets();
                    loadPartsSheetsMakerLocal.FileType = PartsSheetFileTypes.MakerLocal;
                }
                return loadPartsSheetsMakerLocal;
            }
        }


        public PartsSheets LoadPartsSheetsUserDesignSymbolLocal
        {
            get
            {
                if(loadPartsSheetsUserDesignSymbolLocal == null)
                {
                    loadPartsSheetsUserDesignSymbolLocal = new PartsSheets();
                    loadPartsSheetsUserDesignSymbolLocal.FileType = PartsSheetFileTypes.UserDesignSymbolLocal;
                }
                return loadPartsSheetsUserDesignSymbolLocal;
            }
        }


        public PartsSheets LoadPartsSheetsUserSharing
        {
            get
            {
                if(loadPartsSheetsUserSharing == null)
                {
                    loadPartsSheetsUserSharing = new PartsSheets();
                    loadPartsSheetsUserSharing.FileType = PartsSheetFileTypes.UserSharing;
                }
                return loadPartsSheetsUserSharing;
            }
        }

        public PartsSheets LoadPartsSheetsMakerSharing
        {
            get
            {
                if(loadPartsSheetsMakerSharing == null)
                {
                    loadPartsSheetsMakerSharing = new PartsSheets();
                    loadPartsSheetsMakerSharing.FileType = PartsSheetFileTypes.MakerSharing;
                }
                return loadPartsSheetsMakerSharing;
            }
        }

        public PartsSheets LoadPartsSheetsUserDesignSymbolSharing
        {
            get
            {
                if(loadPartsSheetsUserDesignSymbolSharing == null)
                {
                    loadPartsSheetsUserDesignSymbolSharing = new PartsSheets();
                    loadPartsSheetsUserDesignSymbolSharing.FileType = PartsSheetFileTypes.UserDesignSymbolSharing;
                }
                return loadPartsSheetsUserDesignSymbolSharing;
            }
        }


        /// <summary>
        /// Maps PartsSheetFileType to its lazily created container, so reading this property can
        /// create that container.
        /// </summary>
        public PartsSheets LoadPartsSheets
        {
            get
            {
                switch(PartsSheetFileType)
                {
                    case PartsSheetFileTypes.UserLocal:
                        return LoadPartsSheetsUserLocal;
                    case PartsSheetFileTypes.UserSharing:
                        return LoadPartsSheetsUserSharing;
                    case PartsSheetFileTypes.MakerLocal:
                        return LoadPartsSheetsMakerLocal;
                    case PartsSheetFileTypes.MakerSharing:
                        return LoadPartsSheetsMakerSharing;
                    case PartsSheetFileTypes.UserDesignSymbolLocal:
                        return LoadPartsSheetsUserDesignSymbolLocal;
                    case PartsSheetFileTypes.UserDesignSymbolSharing:
                        return LoadPartsSheetsUserDesignSymbolSharing;
                    default:
                        return LoadPartsSheetsSystem;
                }
            }
        }


        /// <summary>
        /// Returns null for a null database or ID, or an ID without a folder part, before any sheet
        /// is loaded into the cache.
        /// </summary>
        public PartsFolder GetPartsFolder(Database database, PartsID partsID)
        {
            if(database == null || partsID ==null)
            {
                return null;
            }

            if(string.IsNullOrEmpty(partsID.FolderID))
            {
                return null;
            }

            // The loader rewrites SheetID in place, so a clone keeps the caller's PartsID
            // unchanged.
            PartsID partsID2 = partsID.Clone();
            AddUserPartsToCachePartsSheets(database, partsID2);
            // The lookup uses the clone, whose SheetID carries the revision suffix when a user
            // sheet was found or loaded.
            return database.CachePartsSheets.GetPartsFolder(partsID2);
        }

        public PartsFolder GetPartsFolder(Database database, string folderFullID)
        {
            if(database == null)
            {
                return null;
            }
            if(string.IsNullOrEmpty(folderFullID))
            {
                return null;
            }
            // The string is parsed into sheet, folder and item parts; an empty folder part makes
            // the overload above return null.
            PartsID partsID = new PartsID(folderFullID );
            return GetPartsFolder(database, partsID);

        }


        public PartsFolder GetPartsFolder(Database database, SpotPartsTreeItem treeItem)
        {
            if(database == null || treeItem== null)
            {
                return null;
            }

            // Only the sheet and folder IDs of the tree item are used to build the lookup ID.
            PartsID partsID = new PartsID(treeItem.SheetID, treeItem.FolderID);
            return GetPartsFolder(database, partsID);
        }


        public PartsItem GetPartsItem(Database database, string fullID)
        {
            if(database == null)
            {
                return null;
            }
            if(string.IsNullOrEmpty(fullID))
            {
                return null;
            }

            PartsID partsID = new PartsID(fullID );
            // An ID with no item part returns null without loading anything into the cache.
            if(string.IsNullOrEmpty(partsID.ItemID))
            {
                return null;
            }

            // This PartsID is local to the method, so the in-place SheetID rewrite needs no clone
            // here.
            AddUserPartsToCachePartsSheets(database, partsID);

            // FullID is read after the rewrite so it matches the revision-suffixed key of the
            // cached sheet.
            return database.CachePartsSheets.GetPartsItem(partsID.FullID );
        }


        public PartsSheetFileTypes GetSheetFileType(string fullID)
        {
            if(string.IsNullOrEmpty(fullID))
            {
                // Without an ID the enum's default value is returned, not a looked-up type.
                return default(PartsSheetFileTypes);
            }

            PartsID partsID = new PartsID(fullID);
            string sheetID = partsID.SheetID;

            if(string.IsNullOrEmpty(sheetID))
            {
                return default(PartsSheetFileTypes);
            }

            PartsSheetInfo info = PartsSheets.GetPartsSheetInfoUser(sheetID);
            if(info == null)
            {
                // A sheet with no user sheet info is reported as System.
                return PartsSheetFileTypes.System;
            }
            return info.FileType;
        }

        /// <summary>
        /// Ensures the user sheet named by partsID is in the database cache and rewrites
        /// partsID.SheetID to the cached form; it returns early, leaving the ID untouched, on null
        /// input, an empty sheet ID or missing info.
        /// </summary>
        void AddUserPartsToCachePartsSheets(Database database, PartsID partsID)
        {
            if(database == null || partsID ==null)
            {
                return;
            }

            string sheetID = partsID.SheetID;
            if(string.IsNullOrEmpty(sheetID) )
            {
                return;
            }

            PartsSheetInfo info = PartsSheets.GetPartsSheetInfoUser(sheetID);
            if(info == null)
            {
                return ;
            }

            string decryptionKeyA = info.SheetRevisionID;
            // If the sheet is already cached under this revision, only the ID rewrite is needed.
            if(database.CachePartsSheets.ContainsSheet(sheetID, decryptionKeyA))
            {
                // For example, SheetID "S1" with revision "R2" becomes "S1R2", the form the cache
                // lookups expect.
                partsID.SheetID = partsID.SheetID + info.SheetRevisionID;
                return;
            }

            PartsSheets partsSheets;
            // Unlike LoadPartsSheets, the fallback for an unmatched type here is the UserLocal
            // container.
            switch(info.FileType)
            {
                case PartsSheetFileTypes.UserLocal:
                    partsSheets = LoadPartsSheetsUserLocal;
                    break;
                case PartsSheetFileTypes.UserSharing:
                    partsSheets = LoadPartsSheetsUserSharing;
                    break;
                case PartsSheetFileTypes.MakerLocal:
                    partsSheets = LoadPartsSheetsMakerLocal;
                    break;
                case PartsSheetFileTypes.MakerSharing:
                    partsSheets = LoadPartsSheetsMakerSharing;
                    break;
                case PartsSheetFileTypes.UserDesignSymbolLocal:
                    partsSheets = LoadPartsSheetsUserDesignSymbolLocal;
                    break;
                case PartsSheetFileTypes.UserDesignSymbolSharing:
                    partsSheets = LoadPartsSheetsUserDesignSymbolSharing;
                    break;
                default:
                    partsSheets = LoadPartsSheetsUserLocal;
                    break;
            }


            PartsSheet partsSheet = partsSheets.GetPartsSheet(sheetID, info.SheetRevisionID);
            // If the container cannot supply the sheet, partsID keeps its plain SheetID and the
            // caller's lookup runs against the cache as it is.
            if(partsSheet == null)
            {
                return;
            }
            // The sheet is flagged through SetCacheData before it is added to the cache.
            partsSheet.SetCacheData(true);

            // The temporary entry uses FullID before the rewrite, followed by a backslash and the
            // revision.
            database.AddPartsItemToTemporary(partsID.FullID + @"\" + info.SheetRevisionID);
            database.CachePartsSheets.Add(partsSheet, true);

            // This is the same rewrite as the already-cached branch, so both paths leave partsID
            // in the same form.
            partsID.SheetID = partsID.SheetID + info.SheetRevisionID;
        }
    }
}
