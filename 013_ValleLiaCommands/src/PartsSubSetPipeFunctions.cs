/*
 * Static helpers that work on a PartsSubSetPipeInfo together with a PartsSheets catalog. They find
 * the pipe's parts folder from its SheetID and FolderID, classify the pipe by its cached size
 * category, and build joining-method lists from numbered folder properties, then reorder them and
 * give them size limits. They also read and write per-size tables (duct cut lengths, duct
 * thicknesses, refrigerant outer diameters) in the pipe's CustomData, with folder values used as
 * defaults. SetAssemblyPath or SetDefaultFolderAndSizeCategory must fill PipeSizeCategory before
 * the Is* checks, which read only that cache through GetSizeType. SetDefaultJoiningMethod fills
 * JoiningMethods, and the GivePriority* methods then arrange that list before IsPriorityWeld and
 * IsPriorityBySize read it.
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    /// <summary>
    /// Holds no state. Every member except the empty constructor is static and works only on the
    /// pipe and catalog passed in, so callers use the class name rather than an instance.
    /// </summary>
    public class PartsSubSetPipeFunctions
    {
        // ==================================================================================================================

        public PartsSubSetPipeFunctions()
        {

        }

        // ==================================================================================================================

        /// <summary>
        /// フォルダパスを取得する
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static string GetAssemblyPath(
            PartsSubSetPipeInfo pipe)
        {
            // "GUID/P006/P006" のようなパスを取得する
            string folderID = pipe.FolderID;

            // Builds a three-segment backslash path from the pipe's SheetID and FolderID; SheetID
            // "P006" and FolderID "P010" give "GUID\P006\P010". GetPartsFolder splits this same
            // string back apart, so the "GUID" prefix and the three-part shape must stay in step
            // with that method.
            return @"GUID\" + pipe.SheetID + @"\" + folderID;
        }

        // ==================================================================================================================

        /// <summary>
        /// フォルダパスをセットする
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="value"></param>
        /// <param name="partsSheets"></param>
        public static void SetAssemblyPath(
            PartsSubSetPipeInfo pipe,
            string value,
            PartsSheets partsSheets)
        {
            // A null or empty value leaves the pipe untouched, including its cached default folder
            // and size category.
            if (string.IsNullOrEmpty(value) == false)
            {
                // "GUID/P006/P006" のようなパスをセットする
                pipe.PipeDefaultFolder = "";
                // Both cached values are cleared before the IDs change because
                // SetDefaultFolderAndSizeCategory recomputes only when one of them is empty.
                // Without this step the pipe would keep the folder and category of its previous
                // location.
                pipe.PipeSizeCategory = "";

                // Splitting "GUID\P006\P010" gives three parts. The first part is not compared
                // with anything here, so any prefix is accepted.
                string[] str = value.Split('\\');

                if (str != null)
                {
                    // With fewer than three parts the IDs keep their old values, but the cleared
                    // cache is still rebuilt below from those old IDs. Parts after the third are
                    // ignored.
                    if (str.Length >= 3)
                    {
                        pipe.SheetID = str[1];
                        pipe.FolderID = str[2];
                    }
                }
                // Refills PipeDefaultFolder and PipeSizeCategory from the folder of the new IDs.
                // The Is* checks later read this category through GetSizeType.
                PartsSubSetPipeFunctions.SetDefaultFolderAndSizeCategory(pipe, partsSheets);
            }
        }

        // ==================================================================================================================

        /// <summary>
        /// ダクトかどうかを調べる
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsDuct(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // The category is the value SetDefaultFolderAndSizeCategory cached on the pipe, so the
            // answer reflects the folder at the time that cache was filled.
            string sizeCategory = PartsSubSetPipeFunctions.GetSizeType(pipe, partsSheets);
            
            // Classification is done by Size, so the duct and pipe checks in this class all share
            // one set of category names.
            return Size.IsDuctCategory(sizeCategory);
        }

        // ==================================================================================================================

        /// <summary>
        /// 長方形ダクトかどうかを調べる
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsRectDuct(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Same cached-category lookup as IsDuct, narrowed by Size to rectangular duct
            // categories.
            string sizeCategory = PartsSubSetPipeFunctions.GetSizeType(pipe, partsSheets);
            
            return Size.IsRectDuctCategory(sizeCategory);
        }

        // ==================================================================================================================

        /// <summary>
        /// メタルダクト(カクG、カクS)かどうかを調べる
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsRectMetalDuct(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Same cached-category lookup, narrowed by Size to rectangular metal duct categories.
            // GetDuctCutLengthList uses this test to decide whether a cut-length table applies at
            // all.
            string sizeCategory = PartsSubSetPipeFunctions.GetSizeType(pipe, partsSheets);
            
            return Size.IsRectMetalDuctCategory(sizeCategory);
        }

        // ==================================================================================================================

        /// <summary>
        /// 配管かどうかを調べる
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsPipe(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // 配管:D機材
            if (PartsID.IsElectric(pipe.SheetID))
            {
                // A sheet that PartsID marks as electric never counts as a plumbing pipe, whatever
                // its cached category. The sheet is tested before the category so that this rule
                // takes precedence.
                return false;
            }

            string sizeCategory = PartsSubSetPipeFunctions.GetSizeType(pipe, partsSheets);

            return Size.IsPipeCategory(sizeCategory);
        }

        // ==================================================================================================================

        /// <summary>
        /// 電気管かどうかを調べる
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsElPipe(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Unlike IsPipe, this makes no sheet check; the result comes only from the cached size
            // category.
            return Size.IsElPipeCategory(PartsSubSetPipeFunctions.GetSizeType(pipe, partsSheets));
        }

        // ==================================================================================================================

        /// <summary>
        /// 電線管かどうかを調べる
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsElCablePipe(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Category-only test, like IsElPipe, for the cable conduit category.
            return Size.IsElCablePipeCategory(PartsSubSetPipeFunctions.GetSizeType(pipe, partsSheets));
        }

        // ==================================================================================================================

        /// <summary>
        /// バスダクトかどうかを調べる
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsElBusduct(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Category-only test for bus ducts. GetBusductShortKey uses it together with IsElRack.
            return Size.IsElBusductCategory(PartsSubSetPipeFunctions.GetSizeType(pipe, partsSheets));
        }

        // ==================================================================================================================

        /// <summary>
        /// ケーブルラックかどうかを調べる
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsElRack(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Category-only test for cable racks, the second case accepted by GetBusductShortKey.
            return Size.IsElRackCategory(PartsSubSetPipeFunctions.GetSizeType(pipe, partsSheets));
        }

        // ==================================================================================================================

        /// <summary>
        /// 電気設備かどうかを調べる
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsElectric(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            if (PartsID.IsElectric(pipe.SheetID))
            {
                // This is the reverse of the IsPipe guard. An electric sheet returns true at once,
                // and other sheets fall back to the category test, so a pipe can count as electric
                // by either route.
                return true;
            }

            return Size.IsElCategory(PartsSubSetPipeFunctions.GetSizeType(pipe, partsSheets));
        }

        // ==================================================================================================================

        /// <summary>
        /// 冷媒管かどうかを調べる
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsRefrigerantPipe(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // True for any refrigerant category. The refrigerant outer-diameter methods return an
            // empty list when this is false.
            return Size.IsRefrigerantPipeCategory(PartsSubSetPipeFunctions.GetSizeType(pipe, partsSheets));
        }

        // ==================================================================================================================

        /// <summary>
        /// 冷媒3管かどうかを調べる
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsRefrigerantPipe3(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Selects the three-pipe branch in GetRefrigerantPipeDefaultOutSizeList, which reads a
            // 'サイズリスト' property instead of walking item IDs.
            return Size.IsRefrigerantPipe3Category(PartsSubSetPipeFunctions.GetSizeType(pipe, partsSheets));
        }

        // ==================================================================================================================

        /// <summary>
        /// VFダクトかどうかを調べる
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsPipeDuct(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            string category = PartsSubSetPipeFunctions.GetSizeType(pipe, partsSheets);

            // Category-only test through Size.IsVinylDuctCategory.
            return Size.IsVinylDuctCategory(category);
        }

        // ==================================================================================================================

        /// <summary>
        /// フレキシブルダクトかどうかを調べる
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsShapeFlexible(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            PartsFolder folder = null;
            // A null pipe or a missing folder gives false instead of an exception.
            if (pipe != null)
            {
                folder = PartsSubSetPipeFunctions.GetPartsFolder(pipe, partsSheets);
            }
            if (folder != null)
            {
                string shapeType = folder.GetPropertyValue("形状タイプ");
                if (string.IsNullOrEmpty(shapeType) == false)
                {
                    // Only the exact value "S(F)" of the "形状タイプ" property counts. Any other value,
                    // an empty value or a missing property gives false.
                    if (shapeType == "S(F)")
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        // ==================================================================================================================

        /// <summary>
        /// サイズ種類を取得する
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static string GetSizeType(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Returns the category cached by SetDefaultFolderAndSizeCategory, or null when it is
            // null or empty, so an empty string is never passed to the Size category checks.
            if (string.IsNullOrEmpty(pipe.PipeSizeCategory) == false)
            {
                return pipe.PipeSizeCategory;
            }
                
            return null;
        }

        // ==================================================================================================================

        /// <summary>
        /// バスダクトとケーブルラックの省略形キーを取得する
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="defKey"></param>
        /// <returns></returns>
        public static string GetBusductShortKey(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets,
            string defKey)
        {
            // Only bus ducts and cable racks get a shortened key; every other pipe gets defKey
            // back unchanged.
            if (!PartsSubSetPipeFunctions.IsElBusduct(pipe, partsSheets) && 
                !PartsSubSetPipeFunctions.IsElRack(pipe, partsSheets))
            {
                return defKey;
            }

            // Passing true makes GetPartsFolder convert the sheet ID with
            // PartsID.GetSheetIDByLanguage before the lookup. The hierarchy properties are
            // therefore read from the folder under the converted sheet, not the pipe's own. A
            // missing folder gives defKey.
            PartsFolder folder = PartsSubSetPipeFunctions.GetPartsFolder(pipe, partsSheets, true);
            if (folder == null)
            {
                return defKey;
            }

            // The "_JP" hierarchy supplies the segments that are kept. A missing property falls
            // back to defKey, and so does each language variant below.
            string key  = folder.GetPropertyValue("材料サブセット階層_JP", defKey);
            string shortKey = "";

            // The language of the pipe's own sheet chooses which hierarchy supplies the final
            // segment. Any language other than CN or EN reads "_JP" again, so the result then
            // equals key whenever both values are present.
            SpotPartsTreeLanguage language = PartsID.GetPartsLanguage(pipe.SheetID);
            if (language == SpotPartsTreeLanguage.CN)
            {
                shortKey = folder.GetPropertyValue("材料サブセット階層_CN", defKey);
            }
            else if (language == SpotPartsTreeLanguage.EN)
            {
                shortKey = folder.GetPropertyValue("材料サブセット階層_EN", defKey);
            }
            else
            {
                shortKey = folder.GetPropertyValue("材料サブセット階層_JP", defKey);
            }

            // Worked case: key "A\B\C" and shortKey "X\Y\Z" both split into three segments, the
            // last segment of key is replaced, and "A\B\Z" is returned. If either string is empty,
            // or the counts differ as with "A\B\C" against "X\Z", defKey is returned instead.
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(shortKey))
            {
                string[] strKey = key.Split('\\');
                string[] strShortKey = shortKey.Split('\\');

                int keyCount = strKey.Length;
                if (keyCount > 0)
                {
                    int shortKeyCount = strShortKey.Length;
                    if (keyCount == shortKeyCount)
                    {
                        strKey[keyCount - 1] = strShortKey[shortKeyCount - 1];

                        key = strKey[0];
                        // Rejoins the segments with the backslash used for the split, so the
                        // unchanged leading segments come back exactly as read.
                        for (int i = 1; i < strKey.Length; i++)
                        {
                            key += @"\" + strKey[i];
                        }
                        return key;
                    }
                }
            }

            return defKey;
        }
        
        // ==================================================================================================================

        /// <summary>
        /// 平面サイズを取得する
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static Size GetDefaultPlanSize(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // A new Size is returned even when nothing is found, so callers always get an object.
            // Its Category is left as the constructor set it when no category is known.
            Size size = new Size();

            // フォルダにサイズ種類が出力されているフォルダなら、フォルダからサイズ種類を取得する
            // そうでなければ、配管情報から取得する
            PartsFolder partsFolder;
            string category;
            string str_OZ;

            // The folder is tried first because it also supplies the "設計サイズ" plan size. When the
            // folder is missing, the cached category is used instead and no plan size is
            // available, so SetPlanSize receives null.
            partsFolder = PartsSubSetPipeFunctions.GetPartsFolder(pipe, partsSheets);
            if (partsFolder != null)
            {
                category = partsFolder.GetPropertyValue("サイズ種類");   // "鋼管系"
                str_OZ = partsFolder.GetPropertyValue("設計サイズ");    // "250×400"
            }
            else
            {
                category = PartsSubSetPipeFunctions.GetSizeType(pipe, partsSheets);  // "鋳鉄管系"
                str_OZ = null;
            }

            // Category and plan size are applied together and only when a category exists. A
            // folder that lacks "サイズ種類" therefore leaves the Size untouched, even if "設計サイズ" is
            // present.
            if (!string.IsNullOrEmpty(category))
            {
                size.Category = category;
                size.SetPlanSize(str_OZ);
            }
            return size;
        }

        // ==================================================================================================================

        /// <summary>
        /// 部材フォルダを取得する
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static PartsFolder GetPartsFolder(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets,
            bool exeLangage)
        {
            
            // The pipe must not be null here, because GetAssemblyPath reads its IDs directly.
            string assemblyPath = PartsSubSetPipeFunctions.GetAssemblyPath(pipe);
            if (string.IsNullOrEmpty(assemblyPath))
            {
                return null;
            }

            string[] partsFolderKey = assemblyPath.Split('\\');
            // Only a path with exactly three segments and the "GUID" prefix is looked up. A
            // SheetID or FolderID that contains a backslash changes the segment count, and the
            // method returns null.
            if (partsFolderKey.Length == 3)
            {
                if (partsFolderKey[0] == "GUID")
                {
                    // A null partsSheets also yields null, so every folder-based helper treats it
                    // the same as an unknown ID.
                    if (partsSheets != null)
                    {
                        // 日本語パーツシートIDに変換する
                        if (exeLangage)
                        {
                            // Only the sheet segment is converted; the folder ID is used as stored
                            // on the pipe.
                            partsFolderKey[1] = PartsID.GetSheetIDByLanguage(partsFolderKey[1]);
                        }
                                
                        PartsFolder folder = partsSheets.GetPartsFolder(
                            partsFolderKey[1], partsFolderKey[2]);

                        return folder;
                    }
                }
            }

            return null;
        }
        
        // ==================================================================================================================

        /// <summary>
        /// 部材フォルダを取得する
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static PartsFolder GetPartsFolder(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Looks the folder up under the pipe's own sheet ID without language conversion. Most
            // helpers in this class call this overload.
            return PartsSubSetPipeFunctions.GetPartsFolder(pipe, partsSheets, false);
        }

        // ==================================================================================================================

        /// <summary>
        /// デフォルトフォルダ・サイズの値がセットされていなければセットする
        /// </summary>
        /// <param name="pipe"></param>
        public static void SetDefaultFolderAndSizeCategory(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Does nothing once both values are set, so it can be called repeatedly. If only one
            // value is empty, both are overwritten together.
            if (string.IsNullOrEmpty(pipe.PipeDefaultFolder) || string.IsNullOrEmpty(pipe.PipeSizeCategory))
            {
                // フォルダを取得する
                PartsFolder folder = GetPartsFolder(pipe, partsSheets);

                // A folder that is missing, or whose DefaultFolderKey has fewer than three
                // entries, is looked up again under the language-converted sheet ID. This second
                // lookup calls partsSheets directly, so partsSheets must not be null when the
                // first lookup fails.
                if (folder == null || folder.DefaultFolderKey == null || folder.DefaultFolderKey.Count < 3)
                {
                    string folderID = pipe.FolderID;

                    folder = partsSheets.GetPartsFolder(PartsID.GetSheetIDByLanguage(pipe.SheetID), folderID);
                }
                

                if (folder != null)
                {
                    // For a key list [k0, k1, k2] the default folder becomes "\k1\k2"; the first
                    // entry is not used. The category comes from "サイズ種類" and may be empty, in
                    // which case a later call runs this lookup again.
                    if (folder.DefaultFolderKey != null && folder.DefaultFolderKey.Count > 2)
                    {
                        pipe.PipeDefaultFolder = @"\" + folder.DefaultFolderKey[1] + @"\" + folder.DefaultFolderKey[2];
                        pipe.PipeSizeCategory = folder.GetPropertyValue("サイズ種類", "");
                    }
                    else
                    {
                        // A folder with no usable key list gets the same fixed default as a
                        // missing folder. Either way the pipe ends with a non-empty default
                        // folder.
                        pipe.PipeDefaultFolder = @"\配管材料\鋳鉄管";
                        pipe.PipeSizeCategory = "鋳鉄管系";
                    }
                }
                else
                {
                    pipe.PipeDefaultFolder = @"\配管材料\鋳鉄管";
                    pipe.PipeSizeCategory = "鋳鉄管系";
                }
            }
        }

        // ==================================================================================================================

        /// <summary>
        /// 全サイズリストを取得する
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static List<string> GetSizeAll(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Item IDs are returned in the folder's order. A missing folder gives an empty list,
            // never null.
            List<string> list = new List<string>();

            PartsFolder folder = GetPartsFolder(pipe, partsSheets);
            if (folder != null)
            {
                list.AddRange(folder.ItemIDs);
            }
            
            return list;
        }

        // ==================================================================================================================

        /// <summary>
        /// サイズ(配管)
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static List<double> GetSizeAllPipe(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            List<string> list = GetSizeAll(pipe, partsSheets);

            List<double> ret = new List<double>();
            foreach (string str in list)
            {
                ret.Add(StringConvert.ToDouble(str));
            }
            // GivePriorityBySize needs ascending order because it stops at the first size not
            // below the weld size. IDs "50", "20", "100" give 20, 50, 100.
            ret.Sort();
            return ret;
        }

        // ==================================================================================================================

        /// <summary>
        /// キー末尾の番号を取得し、その番号までリストの要素を追加する
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="key"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static int ReviceJointingMethod(
            PartsSubSetPipeInfo pipe,
            string key,
            List<PartsSubSetPipeJoiningMethodInfo> list)
        {
            // Takes the number between the last "{" and the trailing "}": "接合方法{3}" becomes "3}"
            // and then "3". Int32.Parse throws if the key's suffix is not an integer.
            key = key.Substring(key.LastIndexOf("{") + 1);
            key = key.TrimEnd('}');

            int methodNo = Int32.Parse(key);
            int methodCount = list.Count;
            // The list is extended until index methodNo - 1 exists. With one entry and number 3,
            // entries numbered 2 and 3 are appended. Numbers can arrive in any order because gaps
            // are filled here. A number of 0 or less adds nothing, and the caller's list[methodNo
            // - 1] then throws.
            if (methodCount < methodNo)
            {
                PartsSubSetPipeJoiningMethodInfo item;

                for (int i = methodCount; i < methodNo; i++)
                {
                    item = new PartsSubSetPipeJoiningMethodInfo();
                    item.MethodNo = i + 1;
                    list.Add(item);
                }
            }

            // The caller uses this number minus one as the list index.
            return methodNo;
        }

        // ==================================================================================================================

        /// <summary>
        /// 接合方法(配管)
        /// 部材フォルダから取得する
        /// </summary>
        /// <param name="pipe"></param>
        public static void SetDefaultJoiningMethod(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Clearing first means a missing folder leaves the pipe with no joining methods rather
            // than old ones. JoiningMethods must not be null.
            pipe.JoiningMethods.Clear();

            PartsFolder folder = GetPartsFolder(pipe, partsSheets);
            
            // Returns null only when no folder was found; a folder without any joining keys gives
            // an empty list.
            List<PartsSubSetPipeJoiningMethodInfo> list = GetAllJointingMethod(pipe, folder);
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // Entries created only to fill numbering gaps, and any entry lacking either
                    // the "接合工法タイプ(媒介含む)" value or the "接合方法" value, are dropped. The MethodNo
                    // values of the kept entries may therefore have gaps.
                    if (!string.IsNullOrEmpty(list[i].Construction) && !string.IsNullOrEmpty(list[i].Method))
                    {
                        pipe.JoiningMethods.Add(list[i]);
                    }
                }
            }
        }

        // ==================================================================================================================

        /// <summary>
        /// 接合方法(配管)
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="partsFolder"></param>
        public static List<PartsSubSetPipeJoiningMethodInfo> GetAllJointingMethod(
            PartsSubSetPipeInfo pipe,
            PartsFolder partsFolder)
        {
            List<PartsSubSetPipeJoiningMethodInfo> list = new List<PartsSubSetPipeJoiningMethodInfo>();
            if (partsFolder == null)
            {
                // A null folder gives null rather than the empty list just created, and
                // SetDefaultJoiningMethod checks for that null.
                return null;
            }
            // Each property key ending in "{n}" fills one field of entry n. Keys for the same n
            // may come in any order, because ReviceJointingMethod creates the entry the first time
            // n appears. Keys that match none of the prefixes are ignored.
            foreach (string key in partsFolder.GetPropertyKeys())
            {
                // 接合方法
                if (key.StartsWith(@"接合方法{"))
                {
                    int methodNo = ReviceJointingMethod(pipe, key, list);
                    list[methodNo - 1].Method = partsFolder.GetPropertyValue(key);
                }
                // 接合工法タイプ(媒介含む)
                else if (key.StartsWith(@"接合工法タイプ(媒介含む){"))
                {
                    // The "(媒介含む)" prefixes fill Construction, Gender, Material and Angle, and the
                    // same prefixes without it fill the Pipe* fields. The flange checks later read
                    // Construction, and the weld and screw checks read PipeConstruction.
                    int methodNo = ReviceJointingMethod(pipe, key, list);
                    list[methodNo - 1].Construction = partsFolder.GetPropertyValue(key);
                }
                // 接合凹凸タイプ(媒介含む)
                else if (key.StartsWith(@"接合凹凸タイプ(媒介含む){"))
                {
                    int methodNo = ReviceJointingMethod(pipe, key, list);
                    list[methodNo - 1].Gender = partsFolder.GetPropertyValue(key);
                }
                // 接合材料タイプ(媒介含む)
                else if (key.StartsWith(@"接合材料タイプ(媒介含む){"))
                {
                    int methodNo = ReviceJointingMethod(pipe, key, list);
                    list[methodNo - 1].Material = partsFolder.GetPropertyValue(key);
                }
                // 接合角度タイプ(媒介含む)
                else if (key.StartsWith(@"接合角度タイプ(媒介含む){"))
                {
                    int methodNo = ReviceJointingMethod(pipe, key, list);
                    list[methodNo - 1].Angle = partsFolder.GetPropertyValue(key);
                }
                // 接合工法タイプ
                else if (key.StartsWith(@"接合工法タイプ{"))
                {
                    int methodNo = ReviceJointingMethod(pipe, key, list);
                    list[methodNo - 1].PipeConstruction = partsFolder.GetPropertyValue(key);
                }
                // 接合凹凸タイプ
                else if (key.StartsWith(@"接合凹凸タイプ{"))
                {
                    int methodNo = ReviceJointingMethod(pipe, key, list);
                    list[methodNo - 1].PipeGender = partsFolder.GetPropertyValue(key);
                }
                // 接合材料タイプ
                else if (key.StartsWith(@"接合材料タイプ{"))
                {
                    int methodNo = ReviceJointingMethod(pipe, key, list);
                    list[methodNo - 1].PipeMaterial = partsFolder.GetPropertyValue(key);
                }          
                // 管端の加工方法
                else if (key.StartsWith(@"管端の加工方法{"))
                {
                    int methodNo = ReviceJointingMethod(pipe, key, list);
                    list[methodNo - 1].ProcessingMethod = partsFolder.GetPropertyValue(key);
                }
                // 媒介部材1
                else if (key.StartsWith(@"媒介部材1{"))
                {
                    int methodNo = ReviceJointingMethod(pipe, key, list);
                    // 媒介部材1 to 3 go to Joints slots 0 to 2. Joints is indexed directly, so it must
                    // already have at least three slots.
                    list[methodNo - 1].Joints[0] = partsFolder.GetPropertyValue(key);
                }
                // 媒介部材2
                else if (key.StartsWith(@"媒介部材2{"))
                {
                    int methodNo = ReviceJointingMethod(pipe, key, list);
                    list[methodNo - 1].Joints[1] = partsFolder.GetPropertyValue(key);
                }
                // 媒介部材3
                else if (key.StartsWith(@"媒介部材3{"))
                {
                    int methodNo = ReviceJointingMethod(pipe, key, list);
                    list[methodNo - 1].Joints[2] = partsFolder.GetPropertyValue(key);
                }
            }
            
            // Entries may be only partly filled; filtering on Construction and Method is left to
            // SetDefaultJoiningMethod.
            return list;
        }

        // ==================================================================================================================

        /// <summary>
        /// フランジ-溶接を優先する
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="partsSheets"></param>
        public static void GivePriorityWeld(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // A null list is left alone; otherwise the matching entries move to the front.
            if (pipe.JoiningMethods != null)
            {
                List<PartsSubSetPipeJoiningMethodInfo> moveList = new List<PartsSubSetPipeJoiningMethodInfo>();
                for (int i = 0; i < pipe.JoiningMethods.Count; i++)
                {
                    // Matches entries whose Construction is a flange type and whose
                    // PipeConstruction is a weld type, as ChainedItem decides.
                    if (ChainedItem.IsFlangeConnectType_JoiningMethod(pipe.JoiningMethods[i].Construction) &&
                     ChainedItem.IsWeldConnectType_JoiningMethod(pipe.JoiningMethods[i].PipeConstruction))
                    {
                        moveList.Add(pipe.JoiningMethods[i]);
                        pipe.JoiningMethods.RemoveAt(i);
                        // RemoveAt shifts the next entry into slot i, so i is stepped back to test
                        // that entry as well. Without this, a match directly after another match
                        // would be skipped.
                        i--;
                    }
                }
                // Either branch puts the moved entries first, in their original relative order, so
                // [A, W1, B, W2] becomes [W1, W2, A, B]. IsPriorityWeld decides from the first
                // flange entry it meets, so this order is what makes it return true.
                if (pipe.JoiningMethods.Count > 0)
                {
                    pipe.JoiningMethods.InsertRange(0, moveList);
                }
                else
                {
                    pipe.JoiningMethods.AddRange(moveList);
                }
            }
        }

        // ==================================================================================================================

        /// <summary>
        /// フランジ-ネジを優先する
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="partsSheets"></param>
        public static void GivePriorityNeji(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            if (pipe.JoiningMethods != null)
            {
                List<PartsSubSetPipeJoiningMethodInfo> moveList = new List<PartsSubSetPipeJoiningMethodInfo>();
                for (int i = 0; i < pipe.JoiningMethods.Count; i++)
                {
                    // Same reordering as GivePriorityWeld, but for flange entries with a
                    // screw-type PipeConstruction. Whichever of the two methods runs last decides
                    // which group comes first.
                    if (ChainedItem.IsFlangeConnectType_JoiningMethod(pipe.JoiningMethods[i].Construction) &&
                     ChainedItem.IsNejiConnectType_JoiningMethod(pipe.JoiningMethods[i].PipeConstruction))
                    {
                        moveList.Add(pipe.JoiningMethods[i]);
                        pipe.JoiningMethods.RemoveAt(i);
                        i--;
                    }
                }
                // As in GivePriorityWeld, both branches leave the moved entries first in their
                // original order.
                if (pipe.JoiningMethods.Count > 0)
                {
                    pipe.JoiningMethods.InsertRange(0, moveList);
                }
                else
                {
                    pipe.JoiningMethods.AddRange(moveList);
                }
            }
        }

        // ==================================================================================================================

        /// <summary>
        /// サイズによる優先への対応
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="partsSheets"></param>
        /// <param name="weldSize"></param>
        public static void GivePriorityBySize(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets,
            double weldSize)
        {
            // A null list is left alone.
            if (pipe.JoiningMethods != null)
            {
                // Sizes come from the folder's item IDs sorted ascending, so the loop below can
                // stop at the first size that is not below weldSize.
                List<double> sizeList = GetSizeAllPipe(pipe, partsSheets);
                double nejiMaxSize = 0;
                // nejiMaxSize ends as the largest size strictly below weldSize. With sizes 20, 25,
                // 32, 40, 50 and weldSize 40 it becomes 32. If no size is below weldSize it stays
                // 0.
                for (int i = 0; i < sizeList.Count; i++)
                {
                    if (sizeList[i] < weldSize)
                    {
                        nejiMaxSize = sizeList[i];
                    }
                    else
                    {
                        break;
                    }
                }
                for (int i = 0; i < pipe.JoiningMethods.Count; i++)
                {
                    // Only flange entries get limits. A weld entry covers weldSize and above, and
                    // a screw entry covers sizes up to nejiMaxSize, so in the example sizes up to
                    // 32 use screws and sizes from 40 use welding. All other entries keep their
                    // limits.
                    if (ChainedItem.IsFlangeConnectType_JoiningMethod(pipe.JoiningMethods[i].Construction))
                    {
                        if (ChainedItem.IsWeldConnectType_JoiningMethod(pipe.JoiningMethods[i].PipeConstruction))
                        {
                            pipe.JoiningMethods[i].LimitType = PartsSubSetPipeJoiningMethodInfo.LimitTypes.GreaterOrEqual;
                            pipe.JoiningMethods[i].LimitSize = weldSize;
                        }
                        else if (ChainedItem.IsNejiConnectType_JoiningMethod(pipe.JoiningMethods[i].PipeConstruction))
                        {
                            pipe.JoiningMethods[i].LimitType = PartsSubSetPipeJoiningMethodInfo.LimitTypes.LessOrEqual;
                            pipe.JoiningMethods[i].LimitSize = nejiMaxSize;
                        }
                    }
                }
            }
        }

        // ==================================================================================================================

        /// <summary>
        /// 接続方法を名前から取得する
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="constructionName"></param>
        /// <returns></returns>
        public static PartsSubSetPipeJoiningMethodInfo GetJoiningMethod(
            PartsSubSetPipeInfo pipe, 
            string constructionName)
        {
            // Returns the first entry whose Construction equals the name exactly, or null. If
            // there are duplicates, the earlier entry wins, so the GivePriority* reordering
            // changes which one is found.
            foreach (PartsSubSetPipeJoiningMethodInfo method in pipe.JoiningMethods)
            {
                if (method.Construction == constructionName)
                {
                    return method;
                }
            }
            return null;
        }

        // ==================================================================================================================

        /// <summary>
        /// サイズ種類に対応したサイズ単位を取得する
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="partsSheets"></param>
        /// <returns></returns>
        public static string GetSizeUnit(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Starts empty and stays empty when the folder, its size list or the setting is
            // missing.
            string unit = "";

            PartsFolder partsFolder = PartsSubSetPipeFunctions.GetPartsFolder(pipe, partsSheets);
            {
                if (partsFolder != null)
                {
                    // フォルダから取得する
                    string category = partsFolder.GetPropertyValue("サイズ種類", "鋼管系");
                    // A folder without "サイズ種類" is treated as "鋼管系", the default passed to
                    // GetPropertyValue.
                    if (!string.IsNullOrEmpty(category))
                    {
                        // Looks the category up in the application-wide size table, then reads the
                        // settings entry named by that list's SizeFormatName.
                        SizeList sizeList = Application.SizeTable.get_SizeLists(category);
                        if (sizeList != null)
                        {
                            string defStr = "";
                            unit = Application.Settings.GetString(sizeList.SizeFormatName, defStr);
                            // The unit is the text after the last "{#/Link#}" marker, which is
                            // nine characters long, so "{#/Link#}mm" gives "mm". Strings of nine
                            // characters or fewer are returned as read.
                            if (unit.Length > 9)
                            {
                                unit = unit.Substring(unit.LastIndexOf("{#/Link#}") + 9);
                            }
                        }
                    }
                }
            }
            return unit;
        }

        // ==================================================================================================================

        /// <summary>
        /// 配管が溶接を優先するか
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static bool IsPriorityWeld(
            PartsSubSetPipeInfo pipe)
        {
            // Scans in list order and stops at the first flange entry that is a weld or screw
            // type, so the answer depends on the order set by GivePriorityWeld or
            // GivePriorityNeji.
            List<PartsSubSetPipeJoiningMethodInfo> joiningMethods = pipe.JoiningMethods;

            if (joiningMethods == null)
            {
                return false;
            }
            for (int i = 0; i < joiningMethods.Count; i++)
            {
                if (ChainedItem.IsFlangeConnectType_JoiningMethod(pipe.JoiningMethods[i].Construction)) // フランジ　その１
                {
                    if (ChainedItem.IsWeldConnectType_JoiningMethod(pipe.JoiningMethods[i].PipeConstruction)) // 溶接
                    {
                        return true;
                    }
                    if (ChainedItem.IsNejiConnectType_JoiningMethod(pipe.JoiningMethods[i].PipeConstruction)) // ネジ
                    {
                        return false;
                    }
                }
            }
            // A null list, or no deciding flange entry, means no weld priority.
            return false;
        }

        // ==================================================================================================================

        /// <summary>
        /// サイズによる優先があるか
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="limitSize"></param>
        /// <returns></returns>
        public static bool IsPriorityBySize(
            PartsSubSetPipeInfo pipe,
            ref double limitSize)
        {
            // JoiningMethods must not be null here. Finds the first flange-weld entry that has a
            // GreaterOrEqual limit above zero; GivePriorityBySize creates such an entry when
            // weldSize is positive.
            for (int i = 0; i < pipe.JoiningMethods.Count; i++)
            {
                if (ChainedItem.IsFlangeConnectType_JoiningMethod(pipe.JoiningMethods[i].Construction) && // フランジ　その１
                    ChainedItem.IsWeldConnectType_JoiningMethod(pipe.JoiningMethods[i].PipeConstruction) && // 溶接
                    pipe.JoiningMethods[i].LimitType == PartsSubSetPipeJoiningMethodInfo.LimitTypes.GreaterOrEqual && 
                    pipe.JoiningMethods[i].LimitSize > 0)
                {
                    // limitSize is written only on success. When the method returns false, the
                    // caller's value is left as it was.
                    limitSize = pipe.JoiningMethods[i].LimitSize;
                    return true;
                }
            }
            return false;
        }

        // ==================================================================================================================
        #region カット長さ・肉厚
        
        public static DuctThicknessList GetCutLengthList(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            // Here each item's Thickness holds a cut length; DuctThicknessList is reused as a
            // table mapping size to value.
            DuctThicknessList ret = new DuctThicknessList();

            // デフォルト
            double cutLength = pipe.GetCutLength();
            // A positive cut length on the pipe itself wins and becomes a single entry with size
            // 0. The folder is read only when that value is zero or negative.
            if (cutLength > 0)
            {
                DuctThicknessItem defItem = new DuctThicknessItem();

                defItem.DuctSize = 0;
                defItem.Thickness = cutLength;

                ret.Add(defItem);
            }
            else
            {
                // Folder defaults apply only to ducts; any other pipe without its own cut length
                // gets an empty list.
                if (PartsSubSetPipeFunctions.IsDuct(pipe, partsSheets))
                {
                    PartsFolder partsFolder = PartsSubSetPipeFunctions.GetPartsFolder(pipe, partsSheets);
                    if (partsFolder != null)
                    {
                        // トップの部材名から取得
                        if (partsFolder.Count > 0)
                        {
                            // Only the first item in the folder is read for the standard lengths.
                            PartsItem partsItem = partsFolder.GetPartsItem(partsFolder.ItemIDs[0]);
                            if (partsItem != null)
                            {
                                // サイズ
                                string size = null;
                                string txtLength = null;
                                // Reads numbered pairs "定尺長さ_サイズ1" and "定尺長さ_長さ1", then 2 and so
                                // on up to 99. The scan stops at the first number where either
                                // property is missing, so a size without a length ends it without
                                // adding an entry.
                                for (int i = 1; i < 100; i++)
                                {
                                    size = null;
                                    if (!partsItem.TryGetPropertyValue("定尺長さ_サイズ" + i, ref size))
                                    {
                                        break;
                                    }
                                    txtLength = null;
                                    if (!partsItem.TryGetPropertyValue("定尺長さ_長さ" + i, ref txtLength))
                                    {
                                        break;
                                    }
                                    DuctThicknessItem item = new DuctThicknessItem();
                                    item.DuctSize = StringConvert.ToDouble(size);
                                    item.Thickness = StringConvert.ToDouble(txtLength);

                                    ret.Add(item);
                                }
                                
                                // 定尺長さがない場合
                                if (ret.Count == 0)
                                {
                                    // Used only when no numbered pair was found. A single "定尺長さ"
                                    // value becomes one entry with size 0, and an empty or missing
                                    // value leaves the list empty.
                                    string txtCutLength = partsItem.GetPropertyValue("定尺長さ", "");
                                    if (!string.IsNullOrEmpty(txtCutLength))
                                    {
                                        DuctThicknessItem defItem = new DuctThicknessItem();

                                        defItem.DuctSize = 0;
                                        defItem.Thickness = StringConvert.ToDouble(txtCutLength);

                                        ret.Add(defItem);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the cut-length table for rectangular metal ducts only; any other pipe gets an
        /// empty list. Values stored by SetDuctCutLengthList take precedence over the defaults from
        /// GetCutLengthList.
        /// </summary>
        public static DuctThicknessList GetDuctCutLengthList(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            DuctThicknessList ret = new DuctThicknessList();

            if (PartsSubSetPipeFunctions.IsRectMetalDuct(pipe, partsSheets) == false)
            {
                return ret;
            }

            if (pipe != null)
            {
                SettingsProvider defSetting = pipe.CustomData;
                if (defSetting != null)
                {
                    // -1 means no table was ever stored. A stored count of 0 is a real empty table
                    // and does not fall back to the defaults.
                    int cnt = defSetting.GetInt32("DuctCutLength.Count", -1);
                    if (cnt != -1)
                    {
                        for (int i = 0; i < cnt; i++)
                        {
                            DuctThicknessItem item = new DuctThicknessItem();

                            // Entries are read by index under "DuctCutLength.Size.i" and
                            // "DuctCutLength.CutLength.i", the names SetDuctCutLengthList writes.
                            // A missing index reads as 0.
                            item.DuctSize = pipe.CustomData.GetDouble("DuctCutLength.Size." + i, 0);
                            item.Thickness = pipe.CustomData.GetDouble("DuctCutLength.CutLength." + i, 0);

                            ret.Add(item);
                        }
                    }
                    else
                    {
                        ret = PartsSubSetPipeFunctions.GetCutLengthList(pipe, partsSheets);
                    }
                }
                else
                {
                    ret = PartsSubSetPipeFunctions.GetCutLengthList(pipe, partsSheets);
                }
            }

            // ソート
            ret.SortSize();

            // Whichever source supplied the list, it has been sorted by SortSize before it is
            // returned.
            return ret;
        }

        /// <summary>
        /// Stores the table in the pipe's CustomData, creating CustomData if it is missing. Entries
        /// left from a longer earlier table stay stored, but readers stop at the new count.
        /// </summary>
        public static void SetDuctCutLengthList(PartsSubSetPipeInfo pipe, DuctThicknessList ductCutLengthList)
        {
            if (pipe != null)
            {
                if (pipe.CustomData == null)
                {
                    pipe.CustomData = new SettingsProvider();
                }
                
                // The count is written even for an empty list, so a saved empty table stops
                // GetDuctCutLengthList from falling back to the defaults.
                pipe.CustomData.set_Int32("DuctCutLength.Count", ductCutLengthList.Count);

                for (int i = 0; i < ductCutLengthList.Count; i++)
                {
                    DuctThicknessItem item = ductCutLengthList[i];

                    // DuctSize
                    double ductSize = item.DuctSize;
                    pipe.CustomData.set_Double("DuctCutLength.Size." + i, ductSize);

                    // CutLength
                    double cutLength = item.Thickness;
                    pipe.CustomData.set_Double("DuctCutLength.CutLength." + i, cutLength);
                }
            }
        }

        /// <summary>
        /// Same stored-or-default pattern as GetDuctCutLengthList, but with no duct-type check and
        /// with the folder's own GetDuctThicknessList as the default. With no folder, the list is
        /// empty.
        /// </summary>
        public static DuctThicknessList GetDuctThicknessList(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            DuctThicknessList ret = new DuctThicknessList();

            if (pipe != null)
            {
                SettingsProvider defSetting = pipe.CustomData;
                if (defSetting != null)
                {
                    // -1 means nothing is stored, while a stored 0 gives an empty list.
                    int cnt = defSetting.GetInt32("DuctThickness.Count", -1);
                    if (cnt != -1)
                    {
                        for (int i = 0; i < cnt; i++)
                        {
                            DuctThicknessItem item = new DuctThicknessItem();

                            item.DuctSize = pipe.CustomData.GetDouble("DuctThickness.Size." + i, 0);
                            item.Thickness = pipe.CustomData.GetDouble("DuctThickness.Thickness." + i, 0);

                            ret.Add(item);
                        }
                    }
                    else
                    {
                        PartsFolder folder = PartsSubSetPipeFunctions.GetPartsFolder(pipe, partsSheets);
                        if (folder != null)
                        {
                            ret = folder.GetDuctThicknessList();
                        }
                    }
                }
                else
                {
                    PartsFolder folder = PartsSubSetPipeFunctions.GetPartsFolder(pipe, partsSheets);
                    if (folder != null)
                    {
                        ret = folder.GetDuctThicknessList();
                    }
                }
            }
            // ソート
            ret.SortSize();

            return ret;
        }

        /// <summary>
        /// Writes under the "DuctThickness." keys that GetDuctThicknessList reads, so the key names
        /// in the two methods must match.
        /// </summary>
        public static void SetDuctThicknessList(PartsSubSetPipeInfo pipe, DuctThicknessList ductThicknessList)
        {
            if (pipe != null)
            {
                if (pipe.CustomData == null)
                {
                    pipe.CustomData = new SettingsProvider();
                }

                // A count of 0 is saved as well, which makes the reader return an empty list
                // instead of the folder defaults.
                pipe.CustomData.set_Int32("DuctThickness.Count", ductThicknessList.Count);
                
                for (int i = 0; i < ductThicknessList.Count; i++)
                {
                    DuctThicknessItem item = ductThicknessList[i];

                    // DuctSize
                    double ductSize = item.DuctSize;
                    pipe.CustomData.set_Double("DuctThickness.Size." + i, ductSize);

                    // Thickness
                    double thickness = item.Thickness;
                    pipe.CustomData.set_Double("DuctThickness.Thickness." + i, thickness);
                }
            }
        }

        #endregion

        // ==================================================================================================================
        #region 鋼管用冷媒管：外径
        public static DuctThicknessList GetRefrigerantPipeDefaultOutSizeList(PartsSubSetPipeInfo pipe, PartsSheets partsSheets)
        {
            // Only refrigerant pipes get outer diameters; a missing or empty folder gives an empty
            // list.
            DuctThicknessList ret = new DuctThicknessList();

            if (PartsSubSetPipeFunctions.IsRefrigerantPipe(pipe, partsSheets) == false)
            {
                return ret;
            }

            PartsFolder partsFolder = PartsSubSetPipeFunctions.GetPartsFolder(pipe, partsSheets);

            if (partsFolder != null)
            {
                if (partsFolder.Count > 0)
                {
                    // Three-pipe refrigerant folders list their sizes in a property, while other
                    // refrigerant folders are walked item by item.
                    if (PartsSubSetPipeFunctions.IsRefrigerantPipe3(pipe, partsSheets))
                    {
                        // 冷媒3

                        // サイズリスト
                        string txtSizeList = partsFolder.GetPropertyValue("サイズリスト", "");

                        List<double> sizeList = new List<double>();
                        
                        string[] strSizeList = null;
                        if (!string.IsNullOrEmpty(txtSizeList))
                        {
                            // The "サイズリスト" value is split on '|', so "15|20" gives sizes 15 and
                            // 20. An empty value gives no sizes.
                            strSizeList = txtSizeList.Split('|');
                        }

                        if (strSizeList != null)
                        {
                            int strsCount = strSizeList.Length;
                            if (strsCount > 0)
                            {
                                for (int i = 0; i < strSizeList.Length; i++)
                                {
                                    sizeList.Add(StringConvert.ToDouble(strSizeList[i]));
                                }
                            }
                        }


                        foreach (double size in sizeList)
                        {
                            // 外径[15] :
                            string txtOutsize = "";
                            txtOutsize = partsFolder.GetPropertyValue("外径[" + size + @"]", txtOutsize);
                            double outSize = StringConvert.ToDouble(txtOutsize);

                            DuctThicknessItem item = new DuctThicknessItem();

                            item.DuctSize = size;
                            item.Thickness = outSize;

                            ret.Add(item);
                        }
                    }
                    else
                    {
                        // 冷媒用冷媒管

                        // サブアイテム
                        foreach (string id in partsFolder.ItemIDs)
                        {
                            // Items are taken from the start of ItemIDs while their IDs begin with
                            // "6.4". The first ID without that prefix ends the walk, so matching
                            // IDs after it are not read.
                            if (id.StartsWith(@"6.4") == false)
                            {
                                break;
                            }

                            // Each found item adds one pair from its "サイズ②" and "外径②" properties;
                            // an ID with no item adds nothing.
                            PartsItem partsItem = partsFolder.GetPartsItem(id);
                            if (partsItem != null)
                            {
                                // サイズ②
                                double size = StringConvert.ToDouble(partsItem.GetPropertyValue("サイズ②"));
                                // 外径②
                                double outSize = StringConvert.ToDouble(partsItem.GetPropertyValue("外径②"));

                                DuctThicknessItem item = new DuctThicknessItem();

                                item.DuctSize = size;
                                item.Thickness = outSize;

                                ret.Add(item);
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the stored outer-diameter table when CustomData holds one, otherwise the folder
        /// defaults. Non-refrigerant pipes get an empty list. Unlike the duct tables, this list is
        /// not sorted before it is returned.
        /// </summary>
        public static DuctThicknessList GetRefrigerantPipeOutSizeList(
            PartsSubSetPipeInfo pipe,
            PartsSheets partsSheets)
        {
            DuctThicknessList ret = new DuctThicknessList();

            if (PartsSubSetPipeFunctions.IsRefrigerantPipe(pipe, partsSheets) == false)
            {
                return ret;
            }

            if (pipe != null)
            {
                SettingsProvider defSetting = pipe.CustomData;
                if (defSetting != null)
                {
                    // -1 means nothing is stored, and ClearRefrigerantPipeOutSizeList returns a
                    // pipe to that state.
                    int cnt = defSetting.GetInt32("RefrigerantPipeOutSize.Count", -1);
                    if (cnt != -1)
                    {
                        for (int i = 0; i < cnt; i++)
                        {
                            DuctThicknessItem item = new DuctThicknessItem();

                            item.DuctSize = pipe.CustomData.GetDouble("RefrigerantPipeOutSize.Size." + i, 0);
                            item.Thickness = pipe.CustomData.GetDouble("RefrigerantPipeOutSize.OutSize." + i, 0);

                            ret.Add(item);
                        }
                    }
                    else
                    {
                        ret = PartsSubSetPipeFunctions.GetRefrigerantPipeDefaultOutSizeList(pipe, partsSheets);
                    }
                }
                else
                {
                    ret = PartsSubSetPipeFunctions.GetRefrigerantPipeDefaultOutSizeList(pipe, partsSheets);
                }
            }

            return ret;
        }

        /// <summary>
        /// Writes the table under "RefrigerantPipeOutSize." keys, storing each Thickness as the
        /// outer diameter, to match the names GetRefrigerantPipeOutSizeList reads.
        /// </summary>
        public static void SetRefrigerantPipeOutSizeList(PartsSubSetPipeInfo pipe, DuctThicknessList ductThicknessList)
        {
            if (pipe != null)
            {
                if (pipe.CustomData == null)
                {
                    pipe.CustomData = new SettingsProvider();
                }

                // The count is written even when it is 0, so a saved empty table is kept rather
                // than replaced by folder defaults.
                pipe.CustomData.set_Int32("RefrigerantPipeOutSize.Count", ductThicknessList.Count);

                for (int i = 0; i < ductThicknessList.Count; i++)
                {
                    DuctThicknessItem item = ductThicknessList[i];

                    // DuctSize
                    double ductSize = item.DuctSize;
                    pipe.CustomData.set_Double("RefrigerantPipeOutSize.Size." + i, ductSize);

                    // Thickness
                    double thickness = item.Thickness;
                    pipe.CustomData.set_Double("RefrigerantPipeOutSize.OutSize." + i, thickness);
                }
            }
        }

        /// <summary>
        /// Removes the stored table so that GetRefrigerantPipeOutSizeList falls back to the folder
        /// defaults.
        /// </summary>
        public static void ClearRefrigerantPipeOutSizeList(
            PartsSubSetPipeInfo pipe)
        {

            if (pipe != null)
            {
                SettingsProvider defSetting = pipe.CustomData;
                if (defSetting != null)
                {
                    // The stored count tells how many indexed keys to remove. With no count stored
                    // nothing is removed, and indexed keys beyond the count stay in CustomData.
                    int cnt = defSetting.GetInt32("RefrigerantPipeOutSize.Count", -1);
                    if (cnt != -1)
                    {
                        pipe.CustomData.Remove("RefrigerantPipeOutSize.Count");
                        for (int i = 0; i < cnt; i++)
                        {
                            pipe.CustomData.Remove("RefrigerantPipeOutSize.Size." + i);
                            pipe.CustomData.Remove("RefrigerantPipeOutSize.OutSize." + i);
                        }
                    }
                }
            }
        }

        #endregion

    }
}
