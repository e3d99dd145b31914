/*
 * Reads and edits a parts subset (PartsSubSetInfo) mostly through its first pipe and the parts
 * sheets. Naming helpers build backslash keys from the first pipe's default folder, mapped through
 * the "PartsSubSetOrder.GroupName" value list. Most type checks either hand the first pipe to
 * PartsSubSetPipeFunctions or test the size type against Size categories. The list getters for cut
 * length, duct thickness and refrigerant outer size read an override stored in the first pipe's
 * CustomData. They fall back to parts-folder data only when the stored count is absent, and each
 * setter writes the same key layout its getter reads. Joint helpers add joints from folder joint
 * IDs and never add two joints with the same path.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Commands;

namespace ValleLia.Commands
{
    /// <summary>
    /// Stateless static helpers; every method takes the subset and the sheets it should consult, so
    /// callers choose which PartsSheets collection answers.
    /// </summary>
    public class PartsSubSetFunctions
    {
        /// <summary>
        /// Builds the grouping key from the first pipe's default folder. Example: folder "A\B\C"
        /// splits into ["A","B","C"]. B is mapped to its value-list name NB and C is passed to the
        /// busduct short-key lookup. A result other than "C" gives "\NB\&lt;short&gt;". Otherwise C
        /// is also mapped, giving "\NB\NC\&lt;subset name&gt;". The first segment is never used. A
        /// subset with no pipes, an empty folder, or fewer than three segments gets "\&lt;subset
        /// name&gt;".
        /// </summary>
        public static string GetSubsetKey(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if (subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                if (!string.IsNullOrEmpty(subSet.Pipes[0].PipeDefaultFolder))
                {
                    string[] strs = subSet.Pipes[0].PipeDefaultFolder.Split('\\');
                    if (strs.Length > 2)
                    {
                        var valueList = Application.ValueLists["PartsSubSetOrder.GroupName"];
                        strs[1] = valueList.NameOfValue(strs[1]);
                        string busductKey = strs[2];
                        string shortKey = PartsSubSetPipeFunctions.GetBusductShortKey(subSet.Pipes[0], partsSheets, busductKey);
                        // A short key equal to the raw segment means no separate short key exists,
                        // so the subset name is appended only on this fallback path.
                        if (shortKey != strs[2])
                        {
                            return $@"\{strs[1]}\{shortKey}";
                        }
                        strs[2] = valueList.NameOfValue(strs[2]);
                        return $@"\{strs[1]}\{strs[2]}\{subSet.Name}";
                    }
                }
                return $@"\{subSet.Name}";
            }
            else
            {
                return $@"\{subSet.Name}";
            }
        }

        /// <summary>
        /// Same derivation as GetSubsetKey but without the group segment. With folder "A\B\C" it
        /// returns "\&lt;short&gt;" when a distinct short key exists, else "\NC\&lt;subset
        /// name&gt;". It falls back to "\&lt;subset name&gt;" when NC comes back empty.
        /// </summary>
        public static string GetSubsetShortKey(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if (subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                if (!string.IsNullOrEmpty(subSet.Pipes[0].PipeDefaultFolder))
                {
                    string[] strs = subSet.Pipes[0].PipeDefaultFolder.Split('\\');
                    if (strs.Length > 2)
                    {
                        string busductKey = strs[2];
                        string shortKey = PartsSubSetPipeFunctions.GetBusductShortKey(subSet.Pipes[0], partsSheets, busductKey);
                        if (shortKey != strs[2])
                        {
                            return $@"\{shortKey}";
                        }
                        // The value list is looked up only after the short-key check, so it is
                        // needed only when there is no distinct short key.
                        var valueList = Application.ValueLists["PartsSubSetOrder.GroupName"];
                        strs[2] = valueList.NameOfValue(strs[2]);
                        if (!string.IsNullOrEmpty(strs[2]))
                        {
                            return $@"\{strs[2]}\{subSet.Name}";
                        }
                    }
                }
                return $@"\{subSet.Name}";
            }
            else
            {
                return $@"\{subSet.Name}";
            }
        }

        /// <summary>
        /// Only the first pipe is configured; extra pipes in the subset are left as they are.
        /// </summary>
        public static void SetDefaultFolderAndSizeCategory(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if ((subSet.Pipes != null) && (subSet.Pipes.Count > 0))
            {
                PartsSubSetPipeFunctions.SetDefaultFolderAndSizeCategory(subSet.Pipes[0], partsSheets);
            }
        }

        /// <summary>
        /// Unlike most helpers here, this visits every pipe. It offers each pipe folder's
        /// default-joint ID to AddPartsSubSetJoint, which skips paths already present, so pipes
        /// sharing a joint group yield one joint.
        /// </summary>
        public static void SetPipesDefaultJoint(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if (subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                for (int i = 0; i < subSet.Pipes.Count; i++)
                {
                    PartsFolder folder = PartsSubSetPipeFunctions.GetPartsFolder(subSet.Pipes[i], partsSheets, false);
                    if (folder != null)
                    {
                        // An empty property value is passed on as is and ignored by
                        // AddPartsSubSetJoint's empty check.
                        AddPartsSubSetJoint(subSet, partsSheets, folder.GetPropertyValue("デフォルト継手"));
                    }
                }
            }
        }

        /// <summary>
        /// Adds the joint group named by a backslash-separated folder ID, or refreshes the one
        /// already there. Null or empty IDs, and IDs with no matching folder, change nothing. The
        /// joint path is the folder's JointGroupName. The language comes from the sheet key, which
        /// is the first ID segment, or the second when the first is "GUID" ("GUID\X\..." gives
        /// sheet key "X").
        /// </summary>
        public static void AddPartsSubSetJoint(PartsSubSetInfo subSet, PartsSheets partsSheets, string fullID)
        {
            if (!string.IsNullOrEmpty(fullID))
            {
                PartsFolder folder = partsSheets.GetPartsFolder(fullID);
                if (folder != null)
                {
                    string path = folder.JointGroupName;

                    string[] ids = fullID.Split('\\');
                    string sheetKey = ids[0];
                    if (ids.Length > 1 && ids[0] == "GUID")
                    {
                        sheetKey = ids[1];
                    }
                    SpotPartsTreeLanguage language = PartsSheet.GetLanguage(sheetKey);

                    // Joints match on Path alone, so an existing joint keeps its name and nodes
                    // and only gets its language brought in line before the method returns.
                    if (subSet.Joints != null && subSet.Joints.Count > 0)
                    {
                        for (int j = 0; j < subSet.Joints.Count; j++)
                        {
                            if (subSet.Joints[j].Path == path)
                            {
                                if (subSet.Joints[j].Language != language)
                                {
                                    subSet.Joints[j].Language = language;
                                }
                                return;
                            }
                        }
                    }

                    string name = folder.GetPropertyValue("通称");

                    // A folder lacking either a joint group name or the property read into name
                    // adds nothing.
                    if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(name))
                    {
                        PartsSubSetJointInfo jointInfo = new PartsSubSetJointInfo();
                        jointInfo.Language = language;
                        jointInfo.Path = path;
                        // Language and Path are already set when SetNodesDefault receives the
                        // joint, and Name is assigned only afterwards.
                        PartsSubSetJointFunctions.SetNodesDefault(jointInfo, partsSheets, false);
                        jointInfo.Name = name;
                        subSet.Joints.Add(jointInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Returns "" when there are no pipes or the first pipe slot is null, so IsPipe, IsDuct and
        /// IsPipeDuct all see an empty size type in those cases.
        /// </summary>
        public static string GetSizeType(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if (subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                if (subSet.Pipes[0] == null)
                {
                    return "";
                }
                return PartsSubSetPipeFunctions.GetSizeType(subSet.Pipes[0], partsSheets);
            }
            return "";
        }

        /// <summary>
        /// The answer comes entirely from the first pipe's size type mapped through Size's category
        /// test.
        /// </summary>
        public static bool IsPipe(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            return Size.IsPipeCategory(GetSizeType(subSet, partsSheets));
        }

        public static bool IsDuct(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            return Size.IsDuctCategory(GetSizeType(subSet, partsSheets));
        }

        /// <summary>
        /// Like the Is* checks that follow, this asks only about the first pipe. A subset with a
        /// null or empty pipe list gets false without the sheets being consulted.
        /// </summary>
        public static bool IsRectDuct(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if (subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                return PartsSubSetPipeFunctions.IsRectDuct(subSet.Pipes[0], partsSheets);
            }
            return false;
        }

        public static bool IsRectMetalDuct(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if (subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                return PartsSubSetPipeFunctions.IsRectMetalDuct(subSet.Pipes[0], partsSheets);
            }
            return false;
        }

        public static bool IsRefrigerantPipe(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if (subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                return PartsSubSetPipeFunctions.IsRefrigerantPipe(subSet.Pipes[0], partsSheets);
            }
            return false;
        }

        public static bool IsRefrigerantPipe3(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if (subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                return PartsSubSetPipeFunctions.IsRefrigerantPipe3(subSet.Pipes[0], partsSheets);
            }
            return false;
        }

        public static bool IsElectric(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if (subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                return PartsSubSetPipeFunctions.IsElectric(subSet.Pipes[0], partsSheets);
            }
            return false;
        }

        public static bool IsElPipe(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if (subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                return PartsSubSetPipeFunctions.IsElPipe(subSet.Pipes[0], partsSheets);
            }
            return false;
        }

        public static bool IsElCablePipe(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if (subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                return PartsSubSetPipeFunctions.IsElCablePipe(subSet.Pipes[0], partsSheets);
            }
            return false;
        }

        public static bool IsElBusduct(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if (subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                return PartsSubSetPipeFunctions.IsElBusduct(subSet.Pipes[0], partsSheets);
            }
            return false;
        }

        public static bool IsElRack(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            if (subSet.Pipes != null && subSet.Pipes.Count > 0)
            {
                return PartsSubSetPipeFunctions.IsElRack(subSet.Pipes[0], partsSheets);
            }
            return false;
        }

        /// <summary>
        /// Despite its name, this tests the size type against the vinyl-duct category rather than
        /// the pipe or duct categories.
        /// </summary>
        public static bool IsPipeDuct(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            return Size.IsVinylDuctCategory(GetSizeType(subSet, partsSheets));
        }

        /// <summary>
        /// Reads Pipes.Count without a null check, so callers must give a subset whose pipe list
        /// exists. The result is true only when the first pipe's folder property equals "S(F)"
        /// exactly; any other value, or a missing folder, gives false.
        /// </summary>
        public static bool IsShapeFlexible(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            PartsFolder folder = null;
            if (subSet.Pipes.Count > 0)
            {
                if (subSet.Pipes[0] != null)
                {
                    folder = PartsSubSetPipeFunctions.GetPartsFolder(subSet.Pipes[0], partsSheets, false);
                }
            }

            if (folder != null)
            {
                string shapeType = folder.GetPropertyValue("形状タイプ");
                if (!string.IsNullOrEmpty(shapeType) && shapeType == "S(F)")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the cut lengths in order of preference. First comes the first pipe's own
        /// GetCutLength when it is positive, as a single entry with DuctSize 0.0. Next, for duct
        /// size types only, come numbered size/length property pairs on the folder's first item.
        /// Last comes that item's single-length property, again with size 0.0. Non-duct subsets
        /// without a pipe cut length get an empty list.
        /// </summary>
        public static DuctThicknessList GetCutLengthList(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            DuctThicknessList range = new DuctThicknessList();
            string str = null;
            string str1 = null;
            // Pipes[0] is read unguarded, so the subset must have a first pipe before this is
            // called.
            double fix_DuctHeight = subSet.Pipes[0].GetCutLength();

            if (fix_DuctHeight > 0.0)
            {
                DuctThicknessItem item = new DuctThicknessItem();
                item.DuctSize = 0.0;
                item.Thickness = fix_DuctHeight;
                range.Add(item);
            }
            else
            {
                if (Size.IsDuctCategory(GetSizeType(subSet, partsSheets)))
                {
                    PartsFolder folder = PartsSubSetPipeFunctions.GetPartsFolder(subSet.Pipes[0], partsSheets, false);
                    ValleLia.Databases.PartsItem partsItem;
                    if (folder != null && folder.Count > 0)
                    {
                        // Only the first item of the folder is consulted; a missing item returns
                        // the still-empty list.
                        partsItem = folder.GetPartsItem(folder.ItemIDs[0]);
                        if (partsItem == null)
                        {
                            return range;
                        }
                        // Property suffixes run from 1 to 99. The loop stops at the first index
                        // where either half of the pair is missing. If pairs 1 and 2 exist but 3
                        // lacks its length, the list holds two entries and later pairs are never
                        // read.
                        for (int i = 1; i < 100; i++)
                        {
                            str = null;
                            str1 = null;
                            if (!partsItem.TryGetPropertyValue("定尺長さ_サイズ" + i, ref str)
                                || !partsItem.TryGetPropertyValue("定尺長さ_長さ" + i, ref str1))
                            {
                                break;
                            }
                            DuctThicknessItem item = new DuctThicknessItem();
                            item.DuctSize = StringConvert.ToDouble(str);
                            item.Thickness = StringConvert.ToDouble(str1);
                            range.Add(item);
                        }
                        // The single-value property is read only when no numbered pair was found,
                        // so numbered pairs always win over it.
                        if (range.Count == 0)
                        {
                            string str2 = partsItem.GetPropertyValue("定尺長さ", "");
                            if (!string.IsNullOrEmpty(str2))
                            {
                                var item = new DuctThicknessItem();
                                item.DuctSize = 0.0;
                                item.Thickness = StringConvert.ToDouble(str2);
                                range.Add(item);
                            }
                        }
                    }
                }
            }

            return range;
        }

        /// <summary>
        /// Returns an empty list for anything that is not a rectangular metal duct. Otherwise it
        /// reads the override from the first pipe's CustomData: "DuctCutLength.Count" = 2 leads to
        /// reading Size.0/CutLength.0 and Size.1/CutLength.1. The folder-derived list from
        /// GetCutLengthList is used only when no count is stored. Either way the result is sorted
        /// by size.
        /// </summary>
        public static DuctThicknessList GetDuctCutLengthList(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            DuctThicknessList range = new DuctThicknessList();
            if (!IsRectMetalDuct(subSet, partsSheets))
            {
                return range;
            }

            if (subSet != null)
            {
                if (subSet.Pipes.Count > 0)
                {
                    if (subSet.Pipes[0] != null)
                    {
                        int itemCount = -1;
                        if (subSet.Pipes[0].CustomData != null)
                        {
                            itemCount = subSet.Pipes[0].CustomData.GetInt32("DuctCutLength.Count", -1);
                        }
                        // -1 is the "never stored" default. A stored count of 0 therefore means an
                        // explicitly empty list and does not fall back to the folder.
                        if (itemCount != -1)
                        {
                            for (int i = 0; i < itemCount; i++)
                            {
                                var item = new DuctThicknessItem();
                                item.DuctSize = subSet.Pipes[0].CustomData.GetDouble("DuctCutLength.Size." + i, 0.0);
                                item.Thickness = subSet.Pipes[0].CustomData.GetDouble("DuctCutLength.CutLength." + i, 0.0);
                                range.Add(item);
                            }
                        }
                        else
                        {
                            range = GetCutLengthList(subSet, partsSheets);
                        }
                    }
                }
            }
            // Sorting happens after both branches, so stored entries may be saved in any order.
            range.SortSize();
            return range;
        }

        /// <summary>
        /// Stores the list in the layout GetDuctCutLengthList reads, creating CustomData on first
        /// use. Keys from a longer earlier list stay behind, but readers stop at the new Count, so
        /// they are never seen. No pipe or a null first pipe means nothing is stored.
        /// </summary>
        public static void SetDuctCutLengthList(PartsSubSetInfo subSet, DuctThicknessList ductCutLengthList)
        {
            if (subSet != null)
            {
                if (subSet.Pipes.Count > 0)
                {
                    if (subSet.Pipes[0] != null)
                    {
                        if (subSet.Pipes[0].CustomData == null)
                        {
                            subSet.Pipes[0].CustomData = new SettingsProvider();
                        }
                        // Count is written before the entries. Storing an empty list still writes
                        // 0, which turns off the folder fallback afterwards.
                        subSet.Pipes[0].CustomData.SetInt32("DuctCutLength.Count", ductCutLengthList.Count);
                        for (int i = 0; i < ductCutLengthList.Count; i++)
                        {
                            var item = ductCutLengthList[i];
                            double num = item.DuctSize;

                            subSet.Pipes[0].CustomData.SetDouble("DuctCutLength.Size." + i, num);
                            num = item.Thickness;
                            subSet.Pipes[0].CustomData.SetDouble("DuctCutLength.CutLength." + i, num);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same stored-or-default pattern as the cut-length list, under "DuctThickness.*" keys.
        /// There is no duct-type gate here, and the fallback is the first pipe folder's own
        /// thickness list. An empty result is returned when no folder is found.
        /// </summary>
        public static DuctThicknessList GetDuctThicknessList(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            DuctThicknessList range = new DuctThicknessList();

            if (subSet != null)
            {
                if (subSet.Pipes.Count > 0)
                {
                    if (subSet.Pipes[0] != null)
                    {
                        int itemCount = -1;
                        if (subSet.Pipes[0].CustomData != null)
                        {
                            itemCount = subSet.Pipes[0].CustomData.GetInt32("DuctThickness.Count", -1);
                        }
                        if (itemCount != -1)
                        {
                            for (int i = 0; i < itemCount; i++)
                            {
                                var item = new DuctThicknessItem();
                                item.DuctSize = subSet.Pipes[0].CustomData.GetDouble("DuctThickness.Size." + i, 0.0);
                                item.Thickness = subSet.Pipes[0].CustomData.GetDouble("DuctThickness.Thickness." + i, 0.0);
                                range.Add(item);
                            }
                        }
                        else
                        {
                            PartsFolder folder = PartsSubSetPipeFunctions.GetPartsFolder(subSet.Pipes[0], partsSheets, false);
                            if (folder != null)
                            {
                                // This replaces the locally created list, so the SortSize call
                                // below acts on the folder's returned list object.
                                range = folder.GetDuctThicknessList();
                            }
                        }
                    }
                }
            }
            range.SortSize();
            return range;
        }

        /// <summary>
        /// Mirror of GetDuctThicknessList's key layout: a count and then indexed Size/Thickness
        /// doubles on the first pipe's CustomData.
        /// </summary>
        public static void SetDuctThicknessList(PartsSubSetInfo subSet, DuctThicknessList ductThicknessList)
        {
            if (subSet != null)
            {
                if (subSet.Pipes.Count > 0)
                {
                    if (subSet.Pipes[0] != null)
                    {
                        if (subSet.Pipes[0].CustomData == null)
                        {
                            subSet.Pipes[0].CustomData = new SettingsProvider();
                        }
                        subSet.Pipes[0].CustomData.SetInt32("DuctThickness.Count", ductThicknessList.Count);
                        for (int i = 0; i < ductThicknessList.Count; i++)
                        {
                            var item = ductThicknessList[i];
                            double num = item.DuctSize;

                            subSet.Pipes[0].CustomData.SetDouble("DuctThickness.Size." + i, num);
                            num = item.Thickness;
                            subSet.Pipes[0].CustomData.SetDouble("DuctThickness.Thickness." + i, num);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds default outer sizes from parts data, and only for refrigerant pipes with a
        /// non-empty folder. The "3" kind takes sizes from a '|'-separated folder property and
        /// looks up one outer-size property per size. Other refrigerant pipes read two properties
        /// from each leading item. In both cases DuctSize holds the size and Thickness holds the
        /// outer size.
        /// </summary>
        public static DuctThicknessList GetRefrigerantPipeDefaultOutSizeList(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            DuctThicknessList range = new DuctThicknessList();

            if (IsRefrigerantPipe(subSet, partsSheets))
            {
                PartsFolder folder = PartsSubSetPipeFunctions.GetPartsFolder(subSet.Pipes[0], partsSheets, false);
                if (folder != null)
                {
                    if (folder.Count > 0)
                    {
                        if (IsRefrigerantPipe3(subSet, partsSheets))
                        {
                            string surface = folder.GetPropertyValue("サイズリスト", "");
                            List<double> list = new List<double>();
                            string[] sizeList = null;
                            if (!string.IsNullOrEmpty(surface))
                            {
                                // "6.35|9.52" becomes [6.35, 9.52]. An empty property leaves
                                // sizeList null and the resulting list empty.
                                sizeList = surface.Split(new char[] { '|' });
                            }
                            if (sizeList != null)
                            {
                                int count = sizeList.Length;
                                if (count > 0)
                                {
                                    for (int i = 0; i < count; i++)
                                    {
                                        list.Add(StringConvert.ToDouble(sizeList[i]));
                                    }
                                }
                            }

                            foreach (double size in list)
                            {
                                string drawingSize = "";
                                // The key embeds the double's default string form, so 9.52 gives
                                // "外径[9.52]" and 10.0 gives "外径[10]". Property names must match
                                // that formatting.
                                string key = "外径[" + size + "]";
                                double thickness = StringConvert.ToDouble(folder.GetPropertyValue(key, drawingSize));
                                var item = new DuctThicknessItem();
                                item.DuctSize = size;
                                item.Thickness = thickness;
                                range.Add(item);
                            }
                        }
                        else
                        {
                            foreach (var itemId in folder.ItemIDs)
                            {
                                // break, not continue: items are read in ItemIDs order until the
                                // first ID without the "6.4" prefix, so IDs after it are skipped
                                // even if they match.
                                if (!itemId.StartsWith("6.4"))
                                {
                                    break;
                                }
                                ValleLia.Databases.PartsItem item = folder.GetPartsItem(itemId);
                                if (item != null)
                                {
                                    double drawSize = StringConvert.ToDouble(item.GetPropertyValue("サイズ②"));
                                    double drawOutSize = StringConvert.ToDouble(item.GetPropertyValue("外径②"));

                                    var newItem = new DuctThicknessItem();
                                    newItem.DuctSize = drawSize;
                                    newItem.Thickness = drawOutSize;
                                    range.Add(newItem);
                                }
                            }
                        }
                    }
                }
            }
            return range;
        }

        /// <summary>
        /// Refrigerant counterpart of the duct getters. A stored "RefrigerantPipeOutSize.Count"
        /// wins, including 0. Otherwise the defaults above are used. Non-refrigerant subsets get an
        /// empty list. Unlike the duct lists, the result is returned unsorted.
        /// </summary>
        public static DuctThicknessList GetRefrigerantPipeOutSizeList(PartsSubSetInfo subSet, PartsSheets partsSheets)
        {
            DuctThicknessList range = new DuctThicknessList();

            if (!IsRefrigerantPipe(subSet, partsSheets))
            {
                return range;
            }

            if (subSet != null)
            {
                if (subSet.Pipes.Count > 0)
                {
                    if (subSet.Pipes[0] != null)
                    {
                        int itemCount = -1;
                        if (subSet.Pipes[0].CustomData != null)
                        {
                            itemCount = subSet.Pipes[0].CustomData.GetInt32("RefrigerantPipeOutSize.Count", -1);
                        }
                        if (itemCount != -1)
                        {
                            for (int i = 0; i < itemCount; i++)
                            {
                                var item = new DuctThicknessItem();
                                item.DuctSize = subSet.Pipes[0].CustomData.GetDouble("RefrigerantPipeOutSize.Size." + i, 0.0);
                                item.Thickness = subSet.Pipes[0].CustomData.GetDouble("RefrigerantPipeOutSize.OutSize." + i, 0.0);
                                range.Add(item);
                            }
                        }
                        else
                        {
                            range = GetRefrigerantPipeDefaultOutSizeList(subSet, partsSheets);
                        }
                    }
                }
            }

            return range;
        }

        /// <summary>
        /// Writes the layout GetRefrigerantPipeOutSizeList reads. Each item's DuctSize goes under
        /// ".Size.i" and its Thickness under ".OutSize.i", creating CustomData if the first pipe
        /// has none.
        /// </summary>
        public static void SetRefrigerantPipeOutSizeList(PartsSubSetInfo subSet, DuctThicknessList ductThicknessList)
        {
            if (subSet != null)
            {
                if (subSet.Pipes.Count > 0)
                {
                    if (subSet.Pipes[0] != null)
                    {
                        if (subSet.Pipes[0].CustomData == null)
                        {
                            subSet.Pipes[0].CustomData = new SettingsProvider();
                        }
                        subSet.Pipes[0].CustomData.SetInt32("RefrigerantPipeOutSize.Count", ductThicknessList.Count);
                        for (int i = 0; i < ductThicknessList.Count; i++)
                        {
                            var item = ductThicknessList[i];
                            double num = item.DuctSize;

                            subSet.Pipes[0].CustomData.SetDouble("RefrigerantPipeOutSize.Size." + i, num);
                            num = item.Thickness;
                            subSet.Pipes[0].CustomData.SetDouble("RefrigerantPipeOutSize.OutSize." + i, num);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the electric subset value list; the result is null or the Japanese, Chinese and
        /// English names, in that order.
        /// </summary>
        public static List<string> GetElectricSubSetNames(string keySubSetName)
        {
            return GetLanguageNames("PartsSubSetElectricName", keySubSetName);
        }

        /// <summary>
        /// Resolves a name given in any of three languages to its shared value, trying the Japanese
        /// list first, then Chinese, then English. It then maps that value back to a name in all
        /// three lists. If the English name "X" has value "v", the result is the names of "v" in
        /// JP, CN and EN. It returns null when any list is missing, no list knows the name, or any
        /// translation is empty.
        /// </summary>
        public static List<string> GetLanguageNames(string valueListKey, string keySubSetName)
        {
            var valueList_JP = Application.ValueLists_JP[valueListKey];
            var valueList_CN = Application.ValueLists_CN[valueListKey];
            var valueList_EN = Application.ValueLists_EN[valueListKey];
            if (valueList_JP != null && valueList_CN != null && valueList_EN != null)
            {
                string value = valueList_JP.ValueOfName(keySubSetName);
                if (string.IsNullOrEmpty(value))
                {
                    value = valueList_CN.ValueOfName(keySubSetName);
                }
                if (string.IsNullOrEmpty(value))
                {
                    value = valueList_EN.ValueOfName(keySubSetName);
                }

                // A name found in several lists resolves through the first list that knows it, so
                // Japanese entries take precedence.
                if (!string.IsNullOrEmpty(value))
                {
                    string jp = valueList_JP.NameOfValue(value);
                    string cn = valueList_CN.NameOfValue(value);
                    string en = valueList_EN.NameOfValue(value);
                    if (!string.IsNullOrEmpty(jp) && !string.IsNullOrEmpty(cn) && !string.IsNullOrEmpty(en))
                    {
                        var returnValue = new List<string>();
                        returnValue.Add(jp);
                        returnValue.Add(cn);
                        returnValue.Add(en);
                        return returnValue;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A null pipe counts as having no sheet file; otherwise the check is made on the pipe's
        /// SheetID.
        /// </summary>
        public static bool IsPipeSheetFileExist(PartsSubSetPipeInfo pipe, PartsSheets partsSheets)
        {
            if (pipe == null)
            {
                return false;
            }

            return IsSheetFileExist(pipe.SheetID, partsSheets);
        }

        /// <summary>
        /// Needs every joint group's sheet to have a file, and stops at the first that lacks one. A
        /// null group list gives false, but an empty list gives true because there is nothing to
        /// fail.
        /// </summary>
        public static bool IsJointSheetFileExist(PartsSubSetJointInfo joint, PartsSheets partsSheets)
        {
            var groups = PartsSubSetJointFunctions.GetJointGroup(joint, partsSheets, joint.Language);
            if (groups == null)
            {
                return false;
            }
            foreach (var group in groups)
            {
                if (!IsSheetFileExist(group.SheetID, partsSheets))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True only when the sheets collection is present, the ID resolves to a sheet, and that
        /// sheet's SheetFilePath is non-empty. The file itself is not checked on disk here.
        /// </summary>
        public static bool IsSheetFileExist(string sheetID, PartsSheets partsSheets)
        {
            if (partsSheets == null)
            {
                return false;
            }

            var sheet = partsSheets.GetPartsSheet(sheetID);
            if (sheet == null)
            {
                return false;
            }

            return !string.IsNullOrEmpty(sheet.SheetFilePath);
        }
    }
}
