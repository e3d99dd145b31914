/*
 * Links one Revit MEP family, identified by category, family name, type name, mirrored flag and a
 * set of Revit parameter name to Rebro attribute name pairs, to the Rebro part chosen for it. The
 * nested PartsInformation holds the part ID, the RGF flag and its parameter settings, and resolves
 * names, folders and parts-tree positions through the LoadPartsCache and database given at
 * construction. The outer class creates one PartsInformation in its constructor and never replaces
 * it: the PartsInfo and PropertyKeys setters copy into the existing objects. As a result,
 * references obtained earlier from the getters see later assignments.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.RebroLink
{
    public class RevitMEPFamilyMapping
    {
        /// <summary>
        /// Revitファミリ名
        /// </summary>
        public string FamilyName;
        /// <summary>
        /// Revitタイプ名
        /// </summary>
        public string TypeName;
        /// <summary>
        /// Revitカテゴリ名
        /// </summary>
        public string BuiltInCategory;
        /// <summary>
        /// Revitパラメータ名ーRebro定義部材属性名
        /// </summary>
        private Dictionary<string, string> propertyKeys;
        /// <summary>
        /// The setter copies the entries into the dictionary created in the constructor instead of
        /// storing the given reference, so later changes to the caller's dictionary do not affect
        /// this mapping; a null value throws when its Keys are read.
        /// </summary>
        public Dictionary<string, string> PropertyKeys
        {
            set
            {
                this.propertyKeys.Clear();
                foreach (string key in value.Keys)
                {
                    this.propertyKeys[key] = value[key];
                }
            }
            get
            {
                return this.propertyKeys;
            }
        }

        /// <summary>
        /// Becomes part of MappingBaseKey but is not checked by IsEqualsMappingKey.
        /// </summary>
        public bool Mirrored;
        /// <summary>
        /// Rebro 部品コード
        /// </summary>
        public string PartsCode;

        private PartsInformation partsInfo;
        /// <summary>
        /// Settings of the shared PartsInformation; the same instance is returned each time, so
        /// edits through it change this mapping.
        /// </summary>
        public SettingsProvider Parameters
        {
            get
            {
                return this.partsInfo.Parameters;
            }
        }
        public string PartsID
        {
            get { return this.partsInfo.PartsID; }
            set { this.partsInfo.PartsID = value; }
        }
        /// <summary>
        /// Assigning copies the ID, RGF flag and parameters into the existing PartsInformation via
        /// Copy; assigning null resets it to an empty ID, RGF off and no parameters.
        /// </summary>
        public PartsInformation PartsInfo
        {
            get { return this.partsInfo; }
            set { this.partsInfo.Copy(value); }
        }

        private bool reviseAngle;
        private bool revisePoint;
        public bool UseRGF
        {
            get
            {
                return this.partsInfo.UseRGF;
            }
            set
            {
                this.partsInfo.UseRGF = value;
            }
        }
        /// <summary>
        /// While the part is an RGF mapping this reports false whatever was stored; the stored flag
        /// is kept, so switching UseRGF off makes it visible again.
        /// </summary>
        public bool ReviseAngle
        {
            get
            {
                if (this.partsInfo.UseRGF) return false;
                return this.reviseAngle;
            }
            set
            {
                this.reviseAngle = value;
            }
        }
        /// <summary>
        /// Same rule as ReviseAngle: RGF mappings always report false, and the stored value
        /// survives for when UseRGF is turned off.
        /// </summary>
        public bool RevisePoint
        {
            get
            {
                if (this.partsInfo.UseRGF) return false;
                return this.revisePoint;
            }
            set
            {
                this.revisePoint = value;
            }
        }
        /// <summary>
        /// Revit部材の機械的なマッピングキー
        /// </summary>
        public string MappingBaseKey
        {
            // Segments are joined with "|" and the mirrored segment is kept even when empty. For
            // category "C", family "F", mirrored, type "T" the key is "C|F|Mirrored|T"; not
            // mirrored and no type name gives "C|F|".
            get
            {
                return $"{BuiltInCategory}|{FamilyName}|{(this.Mirrored ? "Mirrored" : "")}" +
                    (String.IsNullOrEmpty(TypeName)?
                        "":$"|{TypeName}");
            }
        }
        /// <summary>
        /// Paramsのキーと同一かどうか
        /// </summary>
        public bool IsEqualsMappingKey(RevitMEPFamilyMapping info)
        {
            // Strings are compared with ordinal ==, so case differences make keys unequal;
            // Mirrored and PartsCode take no part in the comparison.
            if (this.BuiltInCategory != info.BuiltInCategory) return false;
            if (this.FamilyName != info.FamilyName) return false;
            if (this.TypeName != info.TypeName) return false;
            // With equal counts, every key of this dictionary having an equal value in the other
            // means both hold exactly the same pairs, so two empty dictionaries also match.
            if (this.propertyKeys.Count != info.propertyKeys.Count) return false;
            int ct = 0;
            foreach (string key in this.propertyKeys.Keys)
            {
                string val = this.propertyKeys[key];
                string rate = null;
                if (info.propertyKeys.TryGetValue(key, out rate))
                {
                    if (val == rate)
                    {
                        ct++;
                    }
                }
            }
            return ct == this.propertyKeys.Count;
        }

        /// <summary>
        /// The database and cache are passed straight to the PartsInformation and used for all
        /// later name and tree lookups.
        /// </summary>
        public RevitMEPFamilyMapping(Database database, LoadPartsCache partsCache)
        {
            this.propertyKeys = new Dictionary<string, string>();
            this.partsInfo = new PartsInformation(database, partsCache);
        }

        /// <summary>
        /// Holds the chosen Rebro part for a mapping. Name and tree queries are computed on each
        /// call from the cache and database rather than stored.
        /// </summary>
        public class PartsInformation
        {
            public enum PartsIDTypes
            {
                /// <summary>
                /// パーツシート
                /// </summary>
                Parts = 0,
                /// <summary>
                /// 記号
                /// </summary>
                DesignSymbol = 1,
                /// <summary>
                /// ユーザーデザイン記号/ローカル
                /// </summary>
                DesignSymbolUserLocal = 2,
                /// <summary>
                /// ユーザーデザイン記号/共有サーバー
                /// </summary>
                DesignSymbolUserSharing = 3,
                /// <summary>
                /// 電気記号
                /// </summary>
                ElectricDesignSymbol = 4,
                /// <summary>
                /// ユーザー電気記号/ローカル
                /// </summary>
                ElectricDesignSymbolUserLocal = 5,
                /// <summary>
                /// ユーザー電気記号/共有サーバー
                /// </summary>
                ElectricDesignSymbolUserSharing = 6
            }
            /// <summary>
            /// パーツシートのIDの頭の文字列
            /// </summary>
            public string PartsID;

            /// <summary>
            /// RGF部材として扱われるかどうか
            /// </summary>
            public bool UseRGF;

            /// <summary>
            /// Revitパラメータ名-Rebro定義値
            /// </summary>
            private SettingsProvider parameters;
            public SettingsProvider Parameters
            {
                get { return this.parameters; }
            }

            private LoadPartsCache partsCache;

            private Database database;
            public PartsInformation(Database database, LoadPartsCache partsCache)
            {
                this.parameters = new SettingsProvider();

                this.database = database;
                this.partsCache = partsCache;
            }
            /// <summary>
            /// パーツシートの部材名を取得
            /// </summary>
            public string PartsName
            {
                get
                {
                    return this.GetPartsName(true);
                }
            }
            /// <summary>
            /// フォルダの場合の名称を取得
            /// </summary>
            public string FolderName
            {
                get
                {
                    return this.GetPartsName(false);
                }
            }
            /// <summary>
            /// The sheet file type is written to the ref argument before any tree lookup, so the
            /// caller receives it even when no tree item is found. User, maker and user design
            /// symbol sheets are searched in their own local or sharing trees; any other type uses
            /// the system tree for the language read from the part ID, and null is returned when no
            /// system tree exists for that language.
            /// </summary>
            public SpotPartsTreeItem GetTreeItem(ref PartsSheetFileTypes sheetFileType)
            {
                SpotPartsTreeItem ret = null;
                SpotPartsTreeLanguage lang = new PartsID(this.PartsID).GetPartsLanguage();
                PartsSheetFileTypes type = partsCache.GetSheetFileType(this.PartsID);
                sheetFileType = type;
                switch (type)
                {
                    case PartsSheetFileTypes.UserLocalPartsSheet:
                        // ユーザーフォルダ下に登録
                        ret = ValleLia.Application.SpotPartsTreeUserLocal.FindTreeItemAll(this.PartsID);
                        break;
                    case PartsSheetFileTypes.UserSharingPartsSheet:
                        // ユーザーフォルダ下に登録
                        ret = ValleLia.Application.SpotPartsTreeUserSharing.FindTreeItemAll(this.PartsID);
                        break;
                    case PartsSheetFileTypes.MakerLocalPartsSheet:
                        // メーカーフォルダ下に登録
                        ret = ValleLia.Application.SpotPartsTreeMakerLocal.FindTreeItemAll(this.PartsID);
                        break;
                    case PartsSheetFileTypes.MakerSharingPartsSheet:
                        // メーカーフォルダ下に登録
                        ret = ValleLia.Application.SpotPartsTreeMakerSharing.FindTreeItemAll(this.PartsID);
                        break;
                    case PartsSheetFileTypes.UserDesignSymbolLocal:
                        // ユーザー記号
                        ret = ValleLia.Application.SpotPartsTreeUserDesignSymbolLocal.FindTreeItemAll(this.PartsID);
                        break;
                    case PartsSheetFileTypes.UserDesignSymbolSharing:
                        // ユーザー記号
                        ret = ValleLia.Application.SpotPartsTreeUserDesignSymbolSharing.FindTreeItemAll(this.PartsID);
                        break;
                    default:
                        // システム部材フォルダ下に登録
                        if (ValleLia.Application.get_SpotPartsTreeSystem(lang) != null)
                        {
                            ret = ValleLia.Application.get_SpotPartsTreeSystem(lang).FindTreeItemAll(this.PartsID);
                        }
                        break;
                }
                return ret;
            }
            /// <summary>
            /// 部材システムフォルダから対象の項目を検索する
            /// </summary>
            /// <returns></returns>
            public SpotPartsTreeItem GetTreeItem()
            {
                // Overload for callers that do not need the sheet file type; the value is
                // discarded.
                PartsSheetFileTypes sheetFileType = default(PartsSheetFileTypes);
                return this.GetTreeItem(ref sheetFileType);
            }
            /// <summary>
            /// フォルダの場合の名称を取得
            /// </summary>
            private string GetPartsName(bool getItemName)
            {
                // An empty ID or missing cache yields "" rather than the unknown-part text.
                if (String.IsNullOrEmpty(this.PartsID)) return "";

                string name;

                LoadPartsCache loadPartsCache = this.partsCache;
                if (loadPartsCache == null)
                {
                    return "";
                }
                PartsItem item = loadPartsCache.GetPartsItem(this.database, this.PartsID);
                PartsFolder folder = this.partsCache.GetPartsFolder(this.database, this.PartsID);
                // An item name is used only when requested and the item exists; otherwise the
                // folder name, and with neither the fixed unknown-part text.
                if (getItemName && item != null)
                {
                    name = item.GetPropertyValue("名称");
                }
                else if (folder != null)
                {
                    name = folder.GetPropertyValue("名称");
                }
                else
                {
                    name = "不明な部材";
                }
                // When the chosen name is empty and a folder exists, the folder name is tried,
                // then the parts tree is walked upward until a non-empty node name is found or the
                // root is passed. Example: the item's name is empty and its folder's name is "X",
                // so "X" is returned. If the item's name is empty and there is no folder, "" is
                // returned, not the unknown-part text.
                if (String.IsNullOrEmpty(name) && folder != null)
                {
                    name = folder.GetPropertyValue("名称");

                    if (String.IsNullOrEmpty(name))
                    {
                        PartsSheetFileTypes fileType = default(PartsSheetFileTypes);
                        SpotPartsTreeItem treeItem = this.GetTreeItem(ref fileType);
                        if (treeItem != null)
                        {
                            SpotPartsTree parTree = treeItem.Parent;
                            if (parTree != null)
                            {
                                while (String.IsNullOrEmpty(name))
                                {
                                    name = parTree.Name;
                                    parTree = parTree.Parent;
                                    if (parTree == null) break;
                                }
                            }
                        }
                    }
                }
                return name;
            }


            /// <summary>
            /// The database and cache are not copied; this object keeps its own. Parameters are
            /// copied into the existing settings object rather than shared.
            /// </summary>
            public void Copy(RevitMEPFamilyMapping.PartsInformation info)
            {
                if (info != null)
                {
                    this.PartsID = info.PartsID;
                    this.UseRGF = info.UseRGF;
                    this.parameters.Copy(info.parameters);
                }
                else
                {
                    this.PartsID = "";
                    this.UseRGF = false;
                    this.parameters.Clear();
                }
            }
            /// <summary>
            /// The clone shares the database and cache references and gets its own copy of the ID,
            /// RGF flag and parameters.
            /// </summary>
            public RevitMEPFamilyMapping.PartsInformation Clone()
            {
                RevitMEPFamilyMapping.PartsInformation ret = new RevitMEPFamilyMapping.PartsInformation(this.database, this.partsCache);
                ret.Copy(this);
                return ret;
            }
            public override string ToString()
            {
                // The text is an RGF prefix when UseRGF is set, the part or folder name, then " -
                // " and the item name when a parts item exists. A folder-only ID therefore shows
                // just its name.
                string partsText = "";
                if (this.UseRGF)
                {
                    partsText = "<RGFマッピング> ";
                }
                string name = this.GetPartsName(true);
                partsText += name;

                PartsItem item = this.partsCache.GetPartsItem(this.database, this.PartsID);
                if (item != null)
                {
                    partsText += " - " + item.ItemName;
                }

                return partsText;
            }
            /// <summary>
            /// A part counts as valid when the cache resolves the ID to either a parts item or a
            /// parts folder.
            /// </summary>
            public bool PartsEnabled()
            {
                if (String.IsNullOrEmpty(this.PartsID)) return false;
                LoadPartsCache load = this.partsCache;
                if (load == null)
                {
                    return false;
                }
                else
                {
                    if (load.GetPartsItem(this.database, this.PartsID) != null)
                    {
                        return true;
                    }
                    else if (this.partsCache.GetPartsFolder(this.database, this.PartsID) != null)
                    {
                        return true;
                    }
                    else return false;
                }
            }
            /// <summary>
            /// 部材リストのツリーリストを取得
            /// </summary>
            public List<string> GetPartsTreeList()
            {
                List<string> ret = new List<string>();
                if (String.IsNullOrEmpty(this.PartsID)) return ret;
                if (this.partsCache == null) return ret;
                PartsItem item = this.GetPartsItem();
                if (item == null) return ret;

                PartsSheetFileTypes type = default(PartsSheetFileTypes);
                SpotPartsTreeItem treeItem = this.GetTreeItem(ref type);

                if (treeItem != null)
                {
                    ret.Add(item.ItemName);
                    SpotPartsTree parTree = treeItem.Parent;
                    if (parTree != null)
                    {
                        while (parTree.Name != "機器･器具[部材]")
                        {
                            // Inserting at the front while climbing puts the highest ancestor
                            // first.
                            ret.Insert(0, parTree.Name);
                            parTree = parTree.Parent;
                            if (parTree == null) break;
                        }
                    }
                    ret.Add("部材ID：" + item.FullIDWithoutGUID);
                    ret.Insert(0, "[Revit Generic Family]");
                }
                return ret;
            }
            /// <summary>
            /// Null when the ID is empty, no cache is set or the cache has no folder for the ID.
            /// </summary>
            public PartsFolder GetPartsFolder()
            {
                if (String.IsNullOrEmpty(this.PartsID)) return null;

                LoadPartsCache loadPartsCache = this.partsCache;
                if (loadPartsCache == null)
                {
                    return null;
                }
                PartsFolder folder = loadPartsCache.GetPartsFolder(this.database, this.PartsID);
                if (folder == null) return null;
                return folder;
            }
            /// <summary>
            /// Null when the ID is empty, no cache is set or the cache has no item for the ID.
            /// </summary>
            public PartsItem GetPartsItem()
            {
                if (String.IsNullOrEmpty(this.PartsID)) return null;

                LoadPartsCache loadPartsCache = this.partsCache;
                if (loadPartsCache == null)
                {
                    return null;
                }
                PartsItem parts = loadPartsCache.GetPartsItem(this.database, this.PartsID);
                if (parts == null) return null;
                return parts;
            }
        }
    }
}
