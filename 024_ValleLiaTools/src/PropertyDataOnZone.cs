/*
 * Holds one row of property values as a key-to-object map, where a value may be a string, number,
 * point, point array or list of doubles. Every add goes through AddObject, so writing an existing
 * key replaces its value. InitGeometryInfo fills the row with model-space geometry keys, using
 * empty strings for values that do not apply. PropertiesOnZone later reads these entries by
 * enumerating the row.
 */
using System.Collections;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
    //
    //ゾーン情報を設定した属性情報
    //
    public class PropertyDataOnZone : IEnumerable
    {
        private Dictionary<string, object> data;

        //
        // コンストラクター
        //
        public PropertyDataOnZone()
        {
            this.data = new Dictionary<string, object>();
        }

        //
        //このインスタンスのループ処理を実行するためのコードを含むオブジェクトコレクションへのインターフェイス
        //
        public virtual IEnumerator GetEnumerator()
        {
            // Enumerates the dictionary, so each item is a KeyValuePair<string, object>, the type
            // callers cast items to in their foreach loops.
            return this.data.GetEnumerator();
        }

        //
        //インスタンスに要素を追加します
        //
        public void AddData(string key, string value)
        {
            this.AddObject(key, value);
        }

        //
        //インスタンスに要素を追加します
        //
        public void AddData(string key, List<double> array)
        {
            this.AddObject(key, array);
        }

        //
        //インスタンスに要素を追加します
        //
        public void AddData(string key, PointArray array)
        {
            this.AddObject(key, array);
        }

        //
        //インスタンスに要素を追加します
        //
        public void AddData(string key, double value)
        {
            this.AddObject(key, value);
        }

        //
        //インスタンスに要素を追加します
        //
        public void AddData(string key, int value)
        {
            this.AddObject(key, value);
        }

        //
        //インスタンスに要素を追加します
        //
        public void AddData(string key, Point pt)
        {
            this.AddObject(key, pt);
        }

        //
        //インスタンスに要素を追加します
        //
        public void AddData(Dictionary<string, object> newData)
        {
            // Adds each entry of newData in turn: keys already present are overwritten, the rest
            // are added.
            foreach (string key in newData.Keys)
            {
                this.AddObject(key, newData[key]);
            }
        }

        //
        //指定したキー情報で空白情報を設定します
        //
        public void AddEmptyData(string key)
        {
            this.AddObject(key, string.Empty);
        }

        //
        //インスタンスに要素を追加します
        private void AddObject(string key, object value)
        {
            // Last write wins: adding a key twice keeps only the second value and never throws for
            // the duplicate.
            if (this.data.ContainsKey(key))
            {
                this.data[key] = value;
            }
            else
            {
                this.data.Add(key, value);
            }
        }


        //
        //指定したキー情報に対応する値のClone()を返します
        //
        public bool TryGetPoint(string key, ref Point pt)
        {
            // Returns false, leaving pt unchanged, when the key is absent or its value is not
            // exactly a Point, such as the empty-string placeholder.
            if (this.data.ContainsKey(key))
            {
                object value = this.data[key];
                if (value.GetType() == typeof(Point))
                {
                    pt = (Point)value;
                    return true;
                }
            }
            return false;
        }

        //
        //指定したキー情報に対応する値のClone()を返します
        //
        public bool TryGetPointArray(string key, PointArray ptArray)
        {
            if (this.data.ContainsKey(key))
            {
                object value = this.data[key];
                if (value.GetType() == typeof(PointArray))
                {
                    // With a null ptArray the call only reports whether a point array is stored
                    // under the key.
                    if (ptArray != null)
                    {
                        ptArray.Copy((PointArray)value);
                    }
                    return true;
                }
            }
            return false;
        }

        //
        //インスタンスの値を指定したインスタンスの値で上書きします
        //
        public void Copy(PropertyDataOnZone source)
        {
            this.data.Clear();
            foreach (string key in source.data.Keys)
            {
                object value = source.data[key];
                // Point arrays and double lists get new objects for the copy; other values are
                // shared as they are.
                if (value.GetType() == typeof(PointArray))
                {
                    PointArray ptArray = (PointArray)value;
                    this.data.Add(key, ptArray.Clone());
                }
                else if (value.GetType() == typeof(List<double>))
                {
                    List<double> sourceList = (List<double>)value;
                    List<double> newList = new List<double>();
                    newList.AddRange(sourceList);
                    this.data.Add(key, newList);
                }
                else
                {
                    this.data.Add(key, value);
                }
            }
        }

        //
        //現在のインスタンスの複製を作成します
        //
        public PropertyDataOnZone Clone()
        {
            PropertyDataOnZone info = new PropertyDataOnZone();
            info.Copy(this);
            return info;
        }

        //座標関連の項目を初期化します
        public void InitGeometryInfo(Point externalBasePoint, Point startPt, Point endPt, PointArray passArray, List<double> radiusArray, bool isRadiusPaper)
        {
            // Clears the row first, so afterwards it holds only the geometry keys. Pass points are
            // offset on a clone of passArray, and the start and end points get the same base-point
            // offset.
            this.data.Clear();
            PointArray tmpPointArray = passArray.Clone();
            tmpPointArray += externalBasePoint;
            int count;

            string baseKey = "Geometry.BasePointInModel";
            this.AddObject(baseKey, string.Empty);
            Point stPt = (Point)startPt + externalBasePoint;
            this.AddObject("Geometry.StartPointInModel", stPt);
            Point edPt = (Point)endPt + externalBasePoint;
            this.AddObject("Geometry.EndPointInModel", edPt);
            // The count is the number of pass points. In this variant the base point is left as an
            // empty placeholder.
            count = tmpPointArray.Count;
            this.AddObject("Geometry.CountInModel", count);
            this.AddObject("Geometry.PassPointInModel", tmpPointArray);
            // The radius list is stored as given, not copied, under the paper or model key
            // depending on isRadiusPaper. PropertiesOnZone's export derives the other key from it.
            if (isRadiusPaper)
            {
                this.AddObject("Geometry.PassPointRadiusInPaper", radiusArray);
            }
            else
            {
                this.AddObject("Geometry.PassPointRadiusInModel", radiusArray);
            }
        }

        public void InitGeometryInfo(Point externalBasePoint, Point basePoint)
        {
            // Base-point variant: only the base point is offset and stored. Every other geometry
            // key gets an empty-string placeholder, which the export maps to empty paper entries.
            this.data.Clear();
            Point pt = basePoint + externalBasePoint;
            this.AddObject("Geometry.BasePointInModel", pt);
            string key = "Geometry.StartPointInModel";
            this.AddObject(key, string.Empty);
            key = "Geometry.EndPointInModel";
            this.AddObject(key, string.Empty);
            key = "Geometry.CountInModel";
            this.AddObject(key, string.Empty);
            key = "Geometry.PassPointInModel";
            this.AddObject(key, string.Empty);
            key = "Geometry.PassPointRadiusInModel";
            this.AddObject(key, string.Empty);
        }
    }
}
