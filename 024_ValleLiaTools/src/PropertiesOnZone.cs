/*
 * Groups property rows that share one zone, described by an ordered list of category/value pairs,
 * and prepares those rows for export. AddGeometryInfoForRMCExport turns each row's model-space
 * geometry entries into paper-space entries and stores them back in the row.
 * GetCSVDataForPropertyExport flattens the zone pairs and row values into string dictionaries.
 * Copy and Clone give separate lists, with each row copied through PropertyDataOnZone.Copy.
 * IsEqualZoneName compares only the zone pairs, never the rows.
 */
using System.Collections.Generic;
using ValleLia.Math;
using System;

namespace ValleLia.Tools
{
    //
    //ゾーン情報を設定した属性情報
    //
    public class PropertiesOnZone
    {
        /// <summary>
        /// Ordered and may repeat a category; order matters because IsEqualZoneName compares pairs
        /// by position.
        /// </summary>
        private List<KeyValuePair<string, string>> zoneName;
        private List<PropertyDataOnZone> data;

        public PropertiesOnZone()
        {
            this.zoneName = new List<KeyValuePair<string, string>>();
            this.data = new List<PropertyDataOnZone>();
        }

        //
        //要素の数をを取得します
        //
        public int Count
        {
            get { return this.data.Count; }
        }

        //
        //指定したインデックス情報を取得します
        //
        public PropertyDataOnZone this[int index]
        {
            get { return this.data[index]; }
        }

        //
        //属性を保有するゾーンの情報を設定します
        //
        //category:ゾーン階層区分情報
        //name:ゾーン値情報
        //
        public void AddZoneName(string category, string name)
        {
            KeyValuePair<string, string> pair = new KeyValuePair<string, string>(category, name);
            this.zoneName.Add(pair);
        }

        //属性を保有するゾーンの情報を設定します
        public void SetZoneName(AggregateZone zone)
        {
            // Appends one pair per category in the zone's CategoryNameList order, keeping any
            // pairs already present.
            foreach (string category in zone.CategoryNameList)
            {
                string name = zone.ZoneValueList[category];
                KeyValuePair<string, string> pair = new KeyValuePair<string, string>(category, name);
                zoneName.Add(pair);
            }
        }

        //
        //同一のを情報かどうかを返します
        //
        public bool IsEqualZoneName(PropertiesOnZone propZone)
        {
            // After the counts match, pairs are compared position by position, and null and empty
            // strings count as equal, so (X, null) matches (X, ""). The same pairs in a different
            // order do not match.
            int count = propZone.zoneName.Count;
            if (this.zoneName.Count != count)
            {
                return false;
            }
            int index = 0;
            foreach (KeyValuePair<string, string> pair in this.zoneName)
            {
                string thisCategory = pair.Key;
                string thisName = pair.Value;
                KeyValuePair<string, string> sourcePair = propZone.zoneName[index];
                string sourceCategory = sourcePair.Key;
                string sourceName = sourcePair.Value;

                if ((!(string.IsNullOrEmpty(thisCategory) && string.IsNullOrEmpty(sourceCategory))) &&
                    (thisCategory != sourceCategory))
                {
                    return false;
                }
                if ((!(string.IsNullOrEmpty(thisName) && string.IsNullOrEmpty(sourceName))) &&
                    (thisName != sourceName))
                {
                    return false;
                }
                index++;
                if (index >= count)
                {
                    break;
                }
            }
            return true;
        }

        //
        //要素を追加します
        //
        public void Add(PropertyDataOnZone value)
        {
            this.data.Add(value);
        }

        //
        //インスタンスの値を指定したインスタンスの値で上書きします
        //
        public void Copy(PropertiesOnZone source)
        {
            // Pairs hold only strings and are copied as they are. Rows are copied into new
            // PropertyDataOnZone objects, so adding or replacing entries in a copied row does not
            // affect the source row.
            this.zoneName.Clear();
            foreach (KeyValuePair<string, string> pair in source.zoneName)
            {
                this.zoneName.Add(pair);
            }

            this.data.Clear();
            foreach (PropertyDataOnZone sourceData in source.data)
            {
                PropertyDataOnZone newData = new PropertyDataOnZone();
                newData.Copy(sourceData);
                data.Add(newData);
            }
        }

        //
        //現在のインスタンスの複製を作成します
        //
        public PropertiesOnZone Clone()
        {
            PropertiesOnZone info = new PropertiesOnZone();
            info.Copy(this);
            return info;
        }

        //
        //座標値情報に排出するデータ項目を追加します
        //
        public void AddGeometryInfoForRMCExport(int zumenNumber, Matrix toPaperMatrix, double scale, Point offset, uint viewportID)
        {
            // Each row gets its own dictionary holding the drawing number, scale and viewport ID
            // plus the paper-space entries. Entries are collected there and added to the row only
            // after its loop, because adding to the row while enumerating it would break the
            // enumeration.
            foreach (PropertyDataOnZone editData in this.data)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("Geometry.DrawingNumber", zumenNumber);
                dic.Add("Geometry.Scale", scale);
                dic.Add("表示ビューID", viewportID);
                foreach (KeyValuePair<string, object> pair in editData)
                {
                    // Type checks use exact GetType() equality, so only values of exactly these
                    // types are converted; a value of another type, or one under any other key,
                    // adds nothing.
                    if (pair.Value.GetType() == typeof(Point))
                    {
                        // A model point is converted by applying toPaperMatrix, then scale, then
                        // offset, in that order. Each pass point below goes through the same
                        // steps.
                        Point pt = (Point)pair.Value;
                        pt *= toPaperMatrix;
                        pt *= scale;
                        pt += offset;

                        if (pair.Key == "Geometry.BasePointInModel")
                        {
                            dic.Add("Geometry.BasePointInPaper", pt);
                        }
                        else if (pair.Key == "Geometry.StartPointInModel")
                        {
                            dic.Add("Geometry.StartPointInPaper", pt);
                        }
                        else if (pair.Key == "Geometry.EndPointInModel")
                        {
                            dic.Add("Geometry.EndPointInPaper", pt);
                        }
                    }
                    else if (pair.Value.GetType() == typeof(PointArray))
                    {
                        PointArray sourceArray = (PointArray)pair.Value;
                        PointArray newArray = new PointArray();
                        if (pair.Key == "Geometry.PassPointInModel")
                        {
                            foreach (Point sourcePt in sourceArray)
                            {
                                Point pt = sourcePt;
                                pt *= toPaperMatrix;
                                pt *= scale;
                                pt += offset;
                                newArray.Add(pt);
                            }
                            dic.Add("Geometry.PassPointInPaper", newArray);
                        }
                    }
                    else if (pair.Value.GetType() == typeof(int))
                    {
                        // The pass-point count is copied unchanged under the paper key.
                        int count = (int)pair.Value;
                        if (pair.Key == "Geometry.CountInModel")
                        {
                            dic.Add("Geometry.CountInPaper", count);
                        }
                    }
                    else if (pair.Value.GetType() == typeof(List<double>))
                    {
                        // Radii are only scaled, not moved. Example: a model radius of 40 with
                        // scale 0.01 becomes 0.4 on paper.
                        List<double> radiusArray = (List<double>)pair.Value;
                        List<double> newRadiusArray = new List<double>();
                        if (pair.Key == "Geometry.PassPointRadiusInModel")
                        {
                            foreach (double val in radiusArray)
                            {
                                newRadiusArray.Add(val * scale);
                            }
                            dic.Add("Geometry.PassPointRadiusInPaper", newRadiusArray);
                        }
                        else if (pair.Key == "Geometry.PassPointRadiusInPaper" && !HasModelRadius(editData))
                        {
                            if (scale != 0)
                            {
                                foreach (double val in radiusArray)
                                {
                                    newRadiusArray.Add(val / scale);
                                }
                            }
                            dic.Add("Geometry.PassPointRadiusInModel", newRadiusArray);
                        }
                    }
                    else if (pair.Value.GetType() == typeof(string))
                    {
                        // Empty strings are the placeholders InitGeometryInfo sets for values a
                        // row does not have. Each such model key gets a matching empty paper key.
                        if (string.IsNullOrEmpty((string)pair.Value))
                        {
                            if (pair.Key == "Geometry.BasePointInModel")
                            {
                                dic.Add("Geometry.BasePointInPaper", string.Empty);
                            }
                            else if (pair.Key == "Geometry.StartPointInModel")
                            {
                                dic.Add("Geometry.StartPointInPaper", string.Empty);
                            }
                            else if (pair.Key == "Geometry.EndPointInModel")
                            {
                                dic.Add("Geometry.EndPointInPaper", string.Empty);
                            }
                            else if (pair.Key == "Geometry.CountInModel")
                            {
                                dic.Add("Geometry.CountInPaper", string.Empty);
                            }
                            else if (pair.Key == "Geometry.PassPointInModel")
                            {
                                dic.Add("Geometry.PassPointInPaper", string.Empty);
                            }
                            else if (pair.Key == "Geometry.PassPointRadiusInModel")
                            {
                                dic.Add("Geometry.PassPointRadiusInPaper", string.Empty);
                            }
                        }
                    }
                }
                // AddData overwrites existing keys, so calling this method again replaces the
                // paper entries instead of duplicating them.
                editData.AddData(dic);
            }
        }

        //
        //全ての要素を消去します
        //
        public void Clear()
        {
            this.zoneName.Clear();
            this.data.Clear();
        }

        //
        //要素を消去します
        //
        public void ClearData()
        {
            // Keeps the zone pairs, so the same zone can be refilled with new rows.
            this.data.Clear();
        }

        //
        //指定したインデックスが有効かどうかを返します
        //
        //index:インデックス
        //
        /// <summary>
        /// プロパティ書き出し用：データ１件ごとに、ゾーン名（分類→名称）とデータ（キー→値、数値は小数２桁に丸める）を１つの辞書にする。
        /// </summary>
        public List<Dictionary<string, string>> GetCSVDataForPropertyExport()
        {
            List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
            foreach (PropertyDataOnZone item in this.data)
            {
                Dictionary<string, string> row = new Dictionary<string, string>();
                // Zone pairs are written first, so a data key with the same name as a zone
                // category replaces that zone value in the row.
                foreach (KeyValuePair<string, string> name in this.zoneName)
                {
                    row[name.Key] = name.Value;
                }
                foreach (KeyValuePair<string, object> pair in item)
                {
                    // Null stays null and Convert.ToString writes it as an empty string. Doubles
                    // are rounded to two places with halves away from zero, and points go through
                    // Point.Round(2). Example: 1.125 becomes "1.13".
                    object value = pair.Value == null ? null : RoundValue(pair.Value);
                    List<double> list = value as List<double>;
                    // A list of doubles is written as comma-separated values, each rounded the
                    // same way; e.g. [0.125, 2] gives "0.13,2". Invariant culture keeps '.' as the
                    // decimal mark whatever the system locale.
                    row[pair.Key] = list != null
                        ? string.Join(",", list.ConvertAll(v => System.Math.Round(v, 2, MidpointRounding.AwayFromZero).ToString(System.Globalization.CultureInfo.InvariantCulture)))
                        : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                }
                result.Add(row);
            }
            return result;
        }

        /// <summary>
        /// Example: with 3 rows, indexes 0 to 2 are valid, while -1 and 3 are not.
        /// </summary>
        public bool ContainsIndex(int index)
        {
            return (index >= 0) && (index < this.data.Count);
        }

        /// <summary>
        /// Scans the row's entries for the model radius key. The export uses this so a paper radius
        /// is converted back only when no model radius exists.
        /// </summary>
        private bool HasModelRadius(PropertyDataOnZone editData)
        {
            foreach (KeyValuePair<string, object> pair in editData)
            {
                if (pair.Key == "Geometry.PassPointRadiusInModel")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only exact Point and Double values are rounded. Ints, strings, lists and other values
        /// come back unchanged; the caller rounds lists separately.
        /// </summary>
        private object RoundValue(object o)
        {
            if (o.GetType() == typeof(Point))
            {
                Point pt = (Point)o;
                pt.Round(2);
                o = pt;
            }
            else if (o.GetType() == typeof(Double))
            {
                double value = ((double)o);
                o = System.Math.Round(value, 2, MidpointRounding.AwayFromZero);
            }
            return o;
        }

    }
}
