/*
 * Holds a support-selection table read from a spreadsheet and answers lookups against it. Load
 * finds the range named "Header" and scans its columns. It parses each data row of the Material,
 * Anchor and Insert columns into a typed material-info object, attaches that row's selection-key
 * values, and groups the rows in materialLists under a name derived from the header.
 * FindMaterialValues and IsEnabledMaterial test input parameters against those rows in sheet
 * order. The weight and width helpers pick the nearest table value at or above a requested one.
 * Copy and Clone rebuild the rows through Clone so that the copies refer to the new owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;
using ValleLia.Math;
using System.Drawing;

namespace ValleLia.Tools
{
    public class SupportSelectionPartsInfo
    {
        /// <summary>
        /// Maps a column letter to its zero-based index (A is 0, C is 2), which is the indexing
        /// Cells[row, column] uses in Load. Only the single letters A to Z can be looked up.
        /// </summary>
        private const string alphabets = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Selection rows grouped by the name StringConvert.GetParameterName derives from each
        /// header. Each list keeps its rows in the order Load read them down the sheet, and lookups
        /// try them in that order. Header columns that give the same name share one list.
        /// </summary>
        private Dictionary<string, List<SupportSelectionPartsMaterialInfo>> materialLists;
        /// <summary>
        /// Keyed by the raw header text. It holds the part types a Material column allows, taken
        /// from its type-code row, or the single insert type for Anchor and Insert columns. Copy
        /// does not carry it over.
        /// </summary>
        private Dictionary<string, Type[]> enabledMaterialTypes;

        public string Name;

        /// <summary>
        /// Both dictionaries start empty, so FindMaterialValues reports an empty table until Load
        /// or Copy fills them.
        /// </summary>
        public SupportSelectionPartsInfo()
        {
            this.materialLists = new Dictionary<string, List<SupportSelectionPartsMaterialInfo>>();
            this.enabledMaterialTypes = new Dictionary<string, Type[]>();
        }

        /// <summary>
        /// Returns a new list of the group names, so a caller changing it leaves the table
        /// untouched. The order follows the dictionary's enumeration.
        /// </summary>
        public List<string> MaterialKeyList
        {
            get
            {
                var ret = new List<string>(this.materialLists.Keys);
                return ret;
            }
        }

        /// <summary>
        /// Reads a cell as trimmed text and turns a null value or a blank or whitespace-only string
        /// into "", so callers can treat "" as an empty cell. Row and column are zero-based. Merged
        /// cells are not resolved here; Load handles them itself.
        /// </summary>
        public static string GetCellString(IWorksheet workSheet, int row, int column)
        {
            object cell = workSheet.Cells[row, column].Value;
            if (cell == null)
            {
                return "";
            }
            string ret = cell.ToString();
            if (string.IsNullOrEmpty(ret))
            {
                return "";
            }
            ret = ret.Trim();
            if (string.IsNullOrEmpty(ret))
            {
                return "";
            }
            if (ret.Length < 1)
            {
                return "";
            }

            return ret;
        }

        /// <summary>
        /// For every material group, finds the first row whose keys accept the given parameters and
        /// returns that row's material parameters keyed as "group:parameter". A group with no
        /// accepting row adds a message to errorMaterials. If a failing parameter was identified,
        /// the values of the last row examined are still returned, so the caller gets a fallback
        /// part.
        /// </summary>
        public List<SupportSelectionParameter> FindMaterialValues(List<SupportSelectionParameter> parameters, List<string> errorMaterials)
        {
            List<SupportSelectionParameter> ret = new List<SupportSelectionParameter>();
            if (materialLists.Count == 0)
            {
                errorMaterials.Add("Selection table is empty.");
                return ret;
            }

            // -1 marks that no Weight parameter was given. Only the first Weight parameter is
            // used.
            double supportWeight = -1;

            foreach (SupportSelectionParameter para in parameters)
            {
                if (para.Key == "Weight")
                {
                    supportWeight = para.ValueDouble;
                    break;
                }
            }

            SupportSelectionParameter badSelectionParameters = null;
            foreach (string key in this.materialLists.Keys)
            {
                List<SupportSelectionPartsMaterialInfo> infoList = this.materialLists[key];

                List<SupportSelectionPartsMaterialInfo> materialInfoList = new List<SupportSelectionPartsMaterialInfo>();
                // The smallest weight above supportWeight that the group's rows report, or
                // supportWeight itself if none is higher. When supportWeight is -1 the result is
                // ignored.
                double weight = this.GetEnabledNearestWeight(supportWeight, infoList);
                // When a weight is given, the candidates are only the rows whose Weight key
                // exactly equals that nearest weight. For example, a request of 150 against rows
                // reporting 100, 200 and 300 keeps only the rows at 200.
                if (supportWeight >= 0)
                {
                    foreach (var info in infoList)
                    {
                        foreach (var materialKey in info.MaterialKeys)
                        {
                            if (materialKey.Key == "Weight" && materialKey.ValueDouble == weight)
                            {
                                materialInfoList.Add(info);
                            }
                        }
                    }
                }
                else
                {
                    // Without a weight every row of the group is a candidate. The group's own list
                    // is used here, not a copy.
                    materialInfoList = infoList;
                }

                // errorParameters records the key values that come before the failing key in the
                // first failing row. isUnknown is passed to every row's IsEnabledKey and is not
                // reset between rows, so once set it stays set for this group.
                List<SupportSelectionParameter> errorParameters = new List<SupportSelectionParameter>();
                SupportSelectionParameter badSelectionParameter = null;
                SupportSelectionPartsMaterialInfo materialInf = null;
                bool isUnknown = false;
                bool isEnabled = false;
                // Reset for each group so that a message never reports another group's failure.
                badSelectionParameters = null;
                foreach (var info in materialInfoList)
                {
                    materialInf = info;
                    badSelectionParameter = null;
                    // IsEnabledKey decides whether the row accepts the parameters. On failure it
                    // may return the offending parameter in badSelectionParameter and set
                    // isUnknown.
                    if (!info.IsEnabledKey(parameters, ref isUnknown, ref badSelectionParameter))
                    {
                        // A row that fails without naming a parameter is passed over silently and
                        // the next row is tried.
                        if (badSelectionParameter != null)
                        {
                            int index = 0;
                            bool isStopped = false;
                            // Walks the row's keys that precede the failing key. Later rows must
                            // have the same keys in the same positions, or the failure is marked
                            // unknown and the search ends. They must also have no value above the
                            // recorded one, or the search ends. Example: row 1 (Weight 100,
                            // Length_w 300) fails on Length_w and records Weight 100. Row 2
                            // (Weight 100, Length_w 500) also fails and replaces the reported
                            // parameter. Row 3, with Weight 200, stops the search, so row 2's
                            // failure is the one reported.
                            foreach (SupportSelectionParameter materialKey in info.MaterialKeys)
                            {
                                var key1 = materialKey.Key;

                                if (key1 == badSelectionParameter.Key)
                                {
                                    break;
                                }
                                // A row with more leading keys than any earlier row extends the
                                // recorded prefix instead of being compared on those extra keys.
                                if (errorParameters.Count <= index)
                                {
                                    SupportSelectionParameter errorParameter = new SupportSelectionParameter(materialKey.Key, materialKey.Value);
                                    errorParameters.Add(errorParameter);
                                }
                                else
                                {
                                    if (errorParameters[index].Key != key1)
                                    {
                                        isUnknown = true;
                                        isStopped = true;
                                        break;
                                    }
                                    if (errorParameters[index].ValueDouble < materialKey.ValueDouble)
                                    {
                                        isStopped = true;
                                        break;
                                    }
                                }
                                index++;
                            }
                            // Stopping leaves badSelectionParameters at the previous row's
                            // failure, while materialInf already points at the row that stopped
                            // the search.
                            if (isStopped)
                            {
                                break;
                            }
                            // Keeps the failure of the latest row that passed the prefix
                            // comparison.
                            badSelectionParameters = badSelectionParameter;
                        }
                    }
                    else
                    {
                        // The first accepting row wins. Its parameters are prefixed with the group
                        // name so that groups can be told apart in one result list; this is the
                        // same "group:parameter" form IsEnabledMaterial splits on.
                        List<SupportSelectionParameter> matParameters = info.GetMaterialParameters();
                        foreach (var materialParameter in matParameters)
                        {
                            var value = materialParameter.Value;
                            var key1 = materialParameter.Key;
                            var materialKey = key + ":" + key1;
                            ret.Add(new SupportSelectionParameter(materialKey, value));
                        }
                        isEnabled = true;
                        break;
                    }
                }
                // A matched group needs no message, so the loop moves on to the next group.
                if (isEnabled)
                {
                    continue;
                }
                // With a null errorMaterials, a failed group adds neither a message nor fallback
                // values.
                if (errorMaterials != null)
                {
                    string msg = "[" + key + "] ";
                    if (badSelectionParameters != null)
                    {
                        // isUnknown can come from IsEnabledKey or from a key-order mismatch in the
                        // prefix walk above.
                        if (isUnknown)
                        {
                            msg += "\"" + badSelectionParameters.Key + "\" is unknown selection parameter.";
                        }
                        else
                        {
                            msg += badSelectionParameters.Key + " > " + badSelectionParameters.Value;
                        }
                        errorMaterials.Add(msg);
                        // materialInf is the last row the loop visited, which is the row that
                        // stopped the search if it stopped. Its values are added even though the
                        // group did not match.
                        if (materialInf != null)
                        {
                            foreach (var materialParameter in materialInf.GetMaterialParameters())
                            {
                                var value = materialParameter.Value;
                                var key1 = materialParameter.Key;
                                var materialKey = key + ":" + key1;
                                ret.Add(new SupportSelectionParameter(materialKey, value));
                            }
                        }
                    }
                    else
                    {
                        // Reached when no candidate row named a failing parameter, which includes
                        // the case where the weight filter left no candidates.
                        msg += "no matching selection row.";
                        errorMaterials.Add(msg);
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Runs the same lookup with a throw-away message list. Failures are therefore silent, but
        /// the fallback values of groups with an identified failing parameter are still returned.
        /// </summary>
        public List<SupportSelectionParameter> FindMaterialValues(List<SupportSelectionParameter> parameters)
        {
            List<string> errorMaterials = new List<string>();
            return FindMaterialValues(parameters, errorMaterials);

        }
        /// <summary>
        /// Checks that every group referenced by the parameters has a row that accepts them. Only
        /// parameters whose key starts with "Material" and contains ':' count, and the text before
        /// the first ':' is the group name; "Material1:SizeA" refers to group "Material1". Names
        /// not in the table are ignored. With no such parameters the result is true.
        /// </summary>
        public bool IsEnabledMaterial(List<SupportSelectionParameter> parameters, ref bool isUnknown)
        {
            // 本体に関連付いてる主材を取得
            Dictionary<string, Tuple<SupportSelectionPartsMaterialInfo, bool>> materialInfoAndIsEnables = new Dictionary<string, Tuple<SupportSelectionPartsMaterialInfo, bool>>();
            foreach (SupportSelectionParameter para in parameters)
            {
                if (para.Key.StartsWith("Material"))
                {
                    int index = para.Key.IndexOf(':');
                    if (index >= 0)
                    {
                        string key = para.Key.Substring(0, index);
                        // Each group is evaluated only once, however many of its parameters
                        // appear.
                        if (!materialInfoAndIsEnables.ContainsKey(key))
                        {
                            List<SupportSelectionPartsMaterialInfo> infoList = null;
                            if (this.materialLists.TryGetValue(key, out infoList))
                            {
                                // The first accepting row marks the group enabled. Until one
                                // accepts, the first row that failed with an unknown parameter is
                                // stored as a not-enabled entry, and a later accepting row
                                // overrides it.
                                foreach (var info in infoList)
                                {
                                    bool isUnknow = false;
                                    if (info.IsEnabledMaterial(parameters, ref isUnknow))
                                    {
                                        materialInfoAndIsEnables[key] = new Tuple<SupportSelectionPartsMaterialInfo, bool>(info, true);
                                        break;
                                    }
                                    else if (isUnknow && !materialInfoAndIsEnables.ContainsKey(key))
                                    {
                                        materialInfoAndIsEnables[key] = new Tuple<SupportSelectionPartsMaterialInfo, bool>(info, false);
                                    }
                                }
                                // If no row accepted and none reported an unknown parameter, the
                                // group simply fails. The method returns false at once without
                                // setting isUnknown.
                                if (!materialInfoAndIsEnables.ContainsKey(key))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            // The only groups still not enabled here are those that ended with an
            // unknown-parameter failure. Any such group sets isUnknown and fails the whole check.
            foreach (var key in materialInfoAndIsEnables.Keys)
            {
                if (!materialInfoAndIsEnables[key].Item2)
                {
                    isUnknown = true;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the smallest weight above supportWeight reported by any row in any group, or
        /// supportWeight unchanged if none is higher. Each row's GetSupportWeight receives the
        /// current best value, but the comparison is always against the original request. Example:
        /// rows reporting 200, 300 and 180 for a request of 150 give 180, while a request of 400
        /// against the same rows returns 400.
        /// </summary>
        public double GetSupportWeight(double supportWeight)
        {
            double ret = supportWeight;
            bool isFirst = true;
            foreach (List<SupportSelectionPartsMaterialInfo> infoList in this.materialLists.Values)
            {
                foreach (var info in infoList)
                {
                    double weight = info.GetSupportWeight(ret);
                    if (supportWeight < weight)
                    {
                        if (isFirst)
                        {
                            ret = weight;
                            isFirst = false;
                        }
                        else if (ret > weight)
                        {
                            ret = weight;
                        }
                    }
                }

            }
            return ret;
        }
        /// <summary>
        /// The same nearest-weight search as GetSupportWeight, limited to one group's rows.
        /// FindMaterialValues uses it to choose the weight tier that filters a group.
        /// </summary>
        private double GetEnabledNearestWeight(double supportWeight, List<SupportSelectionPartsMaterialInfo> materialInfoList)
        {
            double ret = supportWeight;
            bool isFirst = true;
            foreach (var info in materialInfoList)
            {
                double weight = info.GetSupportWeight(ret);
                if (supportWeight < weight)
                {
                    if (isFirst)
                    {
                        ret = weight;
                        isFirst = false;
                    }
                    else if (ret > weight)
                    {
                        ret = weight;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Collects the widths available at the weight tier that GetSupportWeight picks. Keys are
        /// read in the row's order. Once a Weight key equal to that tier is seen, every later
        /// Length_w or Height key adds its value, so only width keys that follow the Weight key
        /// count. Values keep table order and are not deduplicated.
        /// </summary>
        public List<double> GetSupportWidthList(double supportWeight)
        {
            List<double> ret = new List<double>();
            double weight = GetSupportWeight(supportWeight);
            foreach (List<SupportSelectionPartsMaterialInfo> infoList in this.materialLists.Values)
            {
                foreach (var info in infoList)
                {
                    bool isWeight = false;
                    foreach (SupportSelectionParameter para in info.MaterialKeys)
                    {
                        if (para.Key.Equals("Weight"))
                        {
                            if (weight == para.ValueDouble)
                            {
                                isWeight = true;
                            }
                        }
                        else if (para.Key.Equals("Length_w") || para.Key.Equals("Height"))
                        {
                            if (isWeight)
                            {
                                ret.Add(para.ValueDouble);
                            }
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Picks the smallest listed width that is not below supportWidth, within a 0.001
        /// tolerance, stores it in width and returns true. Example: with widths 300, 450 and 600, a
        /// request of 400 gives 450, and a request of 299.9995 gives 300 because 299.9995 &lt;
        /// 300.001. If no width qualifies (a request of 700, or an empty list), width becomes the
        /// request rounded by Calc.RoundEntity and the method returns false.
        /// </summary>
        public bool GetSupportWidth(double supportWeight,double supportWidth,ref double width)
        {
            bool isWidth = false;
            width = supportWidth;
            bool isFirst = true;
            List<double> supportWidths = GetSupportWidthList(supportWeight);
            foreach (double w in supportWidths)
            {
                if (supportWidth < w + 0.001)
                {
                    if (isFirst)
                    {
                        width = w;
                        isFirst = false;
                        isWidth = true;
                    }
                    else if (width > w)
                    {
                        width = w;
                    }
                }
            }
            if (!isWidth)
            {
                width = Calc.RoundEntity(width);
            }
            return isWidth;
        }
        /// <summary>
        /// Returns the largest value any row reports from GetMaxSupportWidth, starting from 0. An
        /// empty table, or one whose rows report only negative values, gives 0.
        /// </summary>
        public double GetMaxSupportWidth()
        {
            double width = 0;
            foreach (List<SupportSelectionPartsMaterialInfo> infoList in this.materialLists.Values)
            {
                foreach (var info in infoList)
                {
                    var w = info.GetMaxSupportWidth();
                    if (width < w)
                    {
                        width = w;
                    }
                }
            }
            return width;
        }

        /// <summary>
        /// Fills the table from a worksheet laid out around the range named "Header". Returns false
        /// when looking up that range throws, and true once the scan ends. New rows are appended to
        /// any existing groups, so loading twice into one instance repeats the rows.
        /// </summary>
        public bool Load(IWorksheet workSheet)
        {
            IRange rng = null;
            try
            {
                rng = workSheet.Cells["Header"];
            }
            catch (Exception)
            {
                return false;
            }
            // A null range falls back to row 0.
            int row = rng != null ? rng.Row : 0;
            // Scans header cells from column 0 to the right. The first empty header cell ends the
            // scan, and headers that do not start with Material, Anchor or Insert are skipped.
            for (int col = 0; ; col++)
            {
                var value = GetCellString(workSheet, row, col);
                if (!string.IsNullOrEmpty(value))
                {
                    if (value.StartsWith("Material") || value.StartsWith("Anchor") || value.StartsWith("Insert"))
                    {
                        // The row below the header lists, separated by commas, the letters of the
                        // columns whose values become selection keys for this column's rows. An
                        // empty cell here ends the whole column scan, not just this column.
                        var select = GetCellString(workSheet, row + 1, col);
                        if (string.IsNullOrEmpty(select))
                        {
                            break;
                        }
                        var selectCells = select.Split(',');
                        var tupleSelect = new Tuple<int, string>[selectCells.Length];
                        for (int selectIndex = 0; selectIndex < selectCells.Length; selectIndex++)
                        {
                            var selectFill = selectCells[selectIndex];
                            // Only the first character of each entry is used, and the key name is
                            // that column's header text. For example, "B,D" takes keys from
                            // columns 1 and 3.
                            var columnIndex = SupportSelectionPartsInfo.alphabets.IndexOf(selectFill[0]);
                            tupleSelect[selectIndex] = new Tuple<int, string>(columnIndex, GetCellString(workSheet, row, columnIndex));
                        }
                        if (value.StartsWith("Material"))
                        {
                            // The cell two rows below the header holds a comma-separated list of
                            // type codes. As with the select row, an empty cell stops the whole
                            // scan.
                            var type = GetCellString(workSheet, row + 2, col);
                            if (string.IsNullOrEmpty(type))
                            {
                                break;
                            }
                            string[] typeCells = type.Split(',');
                            Type[] tupleType = new Type[typeCells.Length];
                            for (int typeIndex = 0; typeIndex < typeCells.Length; typeIndex++)
                            {
                                var typeFill = typeCells[typeIndex];
                                // A code other than L, [, C, H, PH or M leaves a null entry in the
                                // array.
                                if (typeFill == "L")
                                {
                                    tupleType[typeIndex] = typeof(SupportSelectionPartsMaterialSteelOfLTypeInfo);
                                }
                                else if (typeFill == "[")
                                {
                                    tupleType[typeIndex] = typeof(SupportSelectionPartsMaterialSteelOfCTypeInfo);
                                }
                                else if (typeFill == "C")
                                {
                                    tupleType[typeIndex] = typeof(SupportSelectionPartsMaterialSteelOfLipTypeInfo);
                                }
                                else if (typeFill == "H")
                                {
                                    tupleType[typeIndex] = typeof(SupportSelectionPartsMaterialSteelOfHTypeInfo);
                                }
                                else if (typeFill == "PH")
                                {
                                    tupleType[typeIndex] = typeof(SupportSelectionPartsMaterialSteelOfDactorTypeInfo);
                                }
                                else if (typeFill == "M")
                                {
                                    tupleType[typeIndex] = typeof(SupportSelectionPartsMaterialSteelOfBoltInfo);
                                }

                            }
                            this.enabledMaterialTypes[value] = tupleType;
                        }
                        else if (value.StartsWith("Anchor") || value.StartsWith("Insert"))
                        {
                            // Anchor and Insert columns always allow a single insert type.
                            var tupleType = new Type[] { typeof(SupportSelectionPartsMaterialSteelOfInsertInfo) };
                            this.enabledMaterialTypes[value] = tupleType;
                        }
                        // Data rows begin six rows below the header and are read downwards until
                        // an empty cell.
                        for (int selectRow = row + 6; ; selectRow++)
                        {
                            var selectValue = GetCellString(workSheet, selectRow, col);
                            if (string.IsNullOrEmpty(selectValue))
                            {
                                // An empty cell inside a merged area takes the first non-empty
                                // value in that area, so a value spanning several rows applies to
                                // each of them. Only an empty unmerged cell, or a merge area with
                                // no value, ends the rows.
                                var cell = workSheet.Cells[selectRow, col];
                                if (cell.MergeCells)
                                {
                                    foreach (IRange range in cell.MergeArea)
                                    {
                                        selectValue = GetCellString(workSheet, range.Row, range.Column);
                                        if (!string.IsNullOrEmpty(selectValue))
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            if (string.IsNullOrEmpty(selectValue))
                            {
                                break;
                            }

                            // The leading characters of the value choose the part type, and the
                            // text after the first '-' holds the sizes separated by '×'. A value
                            // that does not fit its pattern leaves info null, so the row is
                            // skipped without ending the scan.
                            SupportSelectionPartsMaterialInfo info = null;
                            if (value.StartsWith("Material"))
                            {
                                // "M" followed by a number gives a bolt of that diameter; "M16"
                                // gives 16. A bare "M" is skipped.
                                if (selectValue[0] == 'M')
                                {
                                    //ボルトか！？
                                    if (selectValue.Length >= 2)
                                    {
                                        var diameter = StringConvert.ToDouble(selectValue.Substring(1));
                                        var mtListInfo = new SupportSelectionPartsMaterialSteelOfBoltInfo(this);
                                        mtListInfo.Diameter = diameter;
                                        info = mtListInfo;
                                    }
                                }
                                else if (selectValue[0] == 'L')
                                {
                                    //アングルか！？
                                    var index = selectValue.IndexOf('-');
                                    if (index >= 0)
                                    {
                                        var mtListInfo = new SupportSelectionPartsMaterialSteelOfLTypeInfo(this);
                                        // An angle needs at least three sizes. A fourth size gives
                                        // a separate second thickness; otherwise both thicknesses
                                        // equal the third size, so "L-50×50×6" gives 50, 50, 6 and
                                        // 6.
                                        var values = selectValue.Substring(index + 1).Split('×');

                                        if (values.Length >= 3)
                                        {
                                            mtListInfo.SizeA = StringConvert.ToDouble(values[0]);
                                            mtListInfo.SizeB = StringConvert.ToDouble(values[1]);
                                            var t1 = StringConvert.ToDouble(values[2]);
                                            mtListInfo.SizeT1 = t1;
                                            if (values.Length >= 4)
                                            {
                                                mtListInfo.SizeT2 = StringConvert.ToDouble(values[3]);
                                            }
                                            else
                                            {
                                                mtListInfo.SizeT2 = t1;
                                            }
                                            info = mtListInfo;
                                        }
                                    }
                                }
                                else if (selectValue[0] == '[')
                                {
                                    //チャンネルか！？
                                    var index = selectValue.IndexOf('-');
                                    if (index >= 0)
                                    {
                                        var mtListInfo = new SupportSelectionPartsMaterialSteelOfCTypeInfo(this);
                                        var values = selectValue.Substring(index + 1).Split('×');
                                        // A channel needs four sizes, read in the order A, B, T1,
                                        // T2.
                                        if (values.Length >= 4)
                                        {
                                            mtListInfo.SizeA = StringConvert.ToDouble(values[0]);
                                            mtListInfo.SizeB = StringConvert.ToDouble(values[1]);
                                            mtListInfo.SizeT1 = StringConvert.ToDouble(values[2]);
                                            mtListInfo.SizeT2 = StringConvert.ToDouble(values[3]);
                                            info = mtListInfo;
                                        }
                                    }
                                }
                                else if (selectValue[0] == 'C')
                                {
                                    //Cタイプか！？
                                    var index = selectValue.IndexOf('-');
                                    if (index >= 0)
                                    {
                                        var mtListInfo = new SupportSelectionPartsMaterialSteelOfLipTypeInfo(this);
                                        var values = selectValue.Substring(index + 1).Split('×');
                                        // Lip-type sizes are read in the order H, A, C, T.
                                        if (values.Length >= 4)
                                        {
                                            mtListInfo.SizeH = StringConvert.ToDouble(values[0]);
                                            mtListInfo.SizeA = StringConvert.ToDouble(values[1]);
                                            mtListInfo.SizeC = StringConvert.ToDouble(values[2]);
                                            mtListInfo.SizeT = StringConvert.ToDouble(values[3]);
                                            info = mtListInfo;
                                        }
                                    }
                                }
                                else if (selectValue[0] == 'H')
                                {
                                    //Hタイプか？
                                    var index = selectValue.IndexOf('-');
                                    if (index >= 0)
                                    {
                                        var mtListInfo = new SupportSelectionPartsMaterialSteelOfHTypeInfo(this);
                                        var values = selectValue.Substring(index + 1).Split('×');
                                        // H-type sizes are read in the order H, B, T1, T2.
                                        if (values.Length >= 4)
                                        {
                                            mtListInfo.SizeH = StringConvert.ToDouble(values[0]);
                                            mtListInfo.SizeB = StringConvert.ToDouble(values[1]);
                                            mtListInfo.SizeT1 = StringConvert.ToDouble(values[2]);
                                            mtListInfo.SizeT2 = StringConvert.ToDouble(values[3]);
                                            info = mtListInfo;
                                        }
                                    }
                                }
                                else if (selectValue[0] == 'P' && selectValue[1] == 'H')
                                {
                                    //ドクターH鋼
                                    var index = selectValue.IndexOf('-');
                                    if (index >= 0)
                                    {
                                        var mtListInfo = new SupportSelectionPartsMaterialSteelOfDactorTypeInfo(this);
                                        var values = selectValue.Substring(index + 1).Split('×');
                                        // "PH" sizes use the same H, A, C, T layout as the lip
                                        // type.
                                        if (values.Length >= 4)
                                        {
                                            mtListInfo.SizeH = StringConvert.ToDouble(values[0]);
                                            mtListInfo.SizeA = StringConvert.ToDouble(values[1]);
                                            mtListInfo.SizeC = StringConvert.ToDouble(values[2]);
                                            mtListInfo.SizeT = StringConvert.ToDouble(values[3]);
                                            info = mtListInfo;
                                        }

                                    }
                                }
                            }
                            else if (value.StartsWith("Anchor") || value.StartsWith("Insert"))
                            {
                                var mtListInfo = new SupportSelectionPartsMaterialSteelOfInsertInfo(this);
                                // A lone "-" marks a row with no anchor or insert, and that row is
                                // skipped.
                                if (selectValue == "-")
                                {
                                    info = null;
                                }
                                else
                                {
                                    // The header prefix decides IsAnchorBolt. The text before the
                                    // first '-' is the count, which defaults to 1, and the rest is
                                    // a type prefix followed by a size. For example, "2-M12" gives
                                    // Count 2, Type "M" and Size 12, and "CM10" gives Count 1,
                                    // Type "CM" and Size 10.
                                    mtListInfo.IsAnchorBolt = value.StartsWith("Anchor");
                                    var index = selectValue.IndexOf('-');
                                    if (index >= 0)
                                    {
                                        mtListInfo.Count = StringConvert.ToInt32(selectValue.Substring(0, index));
                                        selectValue = selectValue.Substring(index + 1);
                                    }
                                    else
                                    {
                                        mtListInfo.Count = 1;
                                    }
                                    if (selectValue.StartsWith("CM"))
                                    {
                                        mtListInfo.Type = "CM";
                                    }
                                    else if (selectValue.StartsWith("M"))
                                    {
                                        mtListInfo.Type = "M";
                                    }
                                    // The size is whatever follows the type prefix, parsed as an
                                    // integer.
                                    mtListInfo.Size = StringConvert.ToInt32(selectValue.Substring(mtListInfo.Type.Length));
                                    info = mtListInfo;
                                }
                            }

                            if (info != null)
                            {

                                // Each selection column adds a key named by its header, with the
                                // value on this row, using the same merged-cell fallback. Empty
                                // cells add no key, so rows can carry different sets of keys.
                                for (int selectIndex = 0; selectIndex < tupleSelect.Length; selectIndex++)
                                {
                                    var columnIndex = tupleSelect[selectIndex].Item1;
                                    var selectKey = tupleSelect[selectIndex].Item2;
                                    var selectValueText = GetCellString(workSheet, selectRow, columnIndex);

                                    if (string.IsNullOrEmpty(selectValueText))
                                    {
                                        var cell = workSheet.Cells[selectRow, columnIndex];
                                        if (cell.MergeCells)
                                        {
                                            foreach (IRange range in cell.MergeArea)
                                            {
                                                selectValueText = GetCellString(workSheet, range.Row, range.Column);
                                                if (!string.IsNullOrEmpty(selectValueText))
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(selectValueText))
                                    {
                                        var selectValueValue = StringConvert.ToDouble(selectValueText);
                                        info.AddMaterialKey(selectKey, selectValueValue);
                                    }
                                }
                                //名前を抽出して
                                var name = StringConvert.GetParameterName(value);
                                // The row's group name comes from the header text, and the same
                                // name is the dictionary key below.
                                info.Name = name;

                                //辞書に足す 
                                List<SupportSelectionPartsMaterialInfo> materialInfoList = null;
                                // The first row with a given name creates its list. Later rows,
                                // and other columns giving the same name, append to that list.
                                if (!this.materialLists.TryGetValue(name, out materialInfoList))
                                {
                                    materialInfoList = new List<SupportSelectionPartsMaterialInfo>();
                                    this.materialLists[name] = materialInfoList;
                                }
                                materialInfoList.Add(info);
                            }
                        }
                    }
                }
                else
                {
                    break;
                }
            }

            return true;
        }
        /// <summary>
        /// Copies Name and rebuilds each source group from cloned rows, passing this as the owner
        /// so the clones refer to the new table. A group of this instance is replaced only where
        /// the source has the same name; other groups stay. enabledMaterialTypes is not copied.
        /// </summary>
        public void Copy(SupportSelectionPartsInfo source)
        {
            this.Name = source.Name;

            foreach (var key in source.materialLists.Keys)
            {
                var materialInfoList = new List<SupportSelectionPartsMaterialInfo>();
                foreach (var info in source.materialLists[key])
                {
                    materialInfoList.Add(info.Clone(this));
                }
                this.materialLists[key] = materialInfoList;

            }
        }
        /// <summary>
        /// Returns a fresh instance filled by Copy, so its rows are clones and are not shared with
        /// this one.
        /// </summary>
        public SupportSelectionPartsInfo Clone()
        {
            var ret = new SupportSelectionPartsInfo();
            ret.Copy(this);
            return ret;
        }
    }
}
