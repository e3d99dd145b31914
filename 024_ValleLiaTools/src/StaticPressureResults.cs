/*
 * Holds the ordered calculation results for one object, together with its ID, object type, parts
 * ID, bounding box and the start and end points where results are shown, and stores them under
 * flat keys through a SettingsProvider. Add and AddRange keep two stored points in step with the
 * first and last result, while the public point properties read from the list when it has items
 * and fall back to the stored points when it is empty. GetAllPressure sums the item pressures.
 * Copy and Clone build new item instances, and KeepUserInput carries per-item input over to a
 * freshly calculated set. Save and Load use the same key layout, and Load has a branch for version
 * 1 data.
 */
using ValleLia.Math;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public class StaticPressureResults: IEnumerable
    {
        /// <summary>
        /// The first seven members are numbered implicitly from None = 0 to ContainsDivide = 6, so
        /// Facility = 7 follows on with no gap. Save stores the type as an int, so reordering or
        /// renumbering members changes what saved data reads back as.
        /// </summary>
        public enum ObjectTypes
        {
            None,           // 設定なし
            Duct,           // ダクト
            Joint,          // 継手
            Machine,        // 送風機
            Box,            // 箱
            Etc,            // その他       
            ContainsDivide, // 継手内に継手境界を含む
            // 呼び出し側が使う項目
            Facility = 7,
            Fitting = 8,
            HPipe = 9,
            HPipesWedged = 10,
            Louver = 11,
            OTHER = 12,
            Parts = 13,
            Route = 14,
            Single = 15,
        }
        /// <summary>
        /// Load treats an ID of zero as meaning nothing was saved and returns false.
        /// </summary>
        uint id = 0;
        ObjectTypes objectType = ObjectTypes.None;

        // 継手などのPartsID
        private PartsID partsID = null;
        // Shapeが無い時のRubber表示場所
        private Point rubberStartPoint = Point.Empty;
        private Point rubberEndPoint = Point.Empty;
        /// <summary>
        /// Clear does not reset this field, and Equals does not compare it.
        /// </summary>
        private Box boundingBox;

        // 計算結果
        List<StaticPressureResult> resultList;

        public StaticPressureResults()
        {
            resultList = new List<StaticPressureResult>();
        }

        public uint ID { get { return id; } set { id = value; } }
        public PartsID CalcdPartsID { get => partsID; set => partsID = value; }
        public ObjectTypes ObjectType { get => objectType; set => objectType = value; }
        public Point RubberStartPoint
        {
            get
            {
                // When the list has items, the first result's RubberS is returned and the stored
                // field is ignored. The stored field is used only while the list is empty.
                if(Count == 0)
                {
                    return rubberStartPoint;
                }
                return resultList[0].RubberS;
            }
        }
        public Point RubberEndPoint
        {
            get
            {
                // As with the start point, the last result's RubberE is used whenever the list is
                // non-empty.
                if (Count == 0)
                {
                    return rubberEndPoint;
                }
                int end = Count - 1;
                return resultList[end].RubberE;
            }
        }
        public Box BoundingBox { get => boundingBox; set => boundingBox = value; }
        /// <summary>
        /// Items added directly through this list skip Add, so the stored start and end fields are
        /// not updated. Equals compares those stored fields, not these properties.
        /// </summary>
        public List<StaticPressureResult> ResultList { get => resultList; }
        public int Count { get => resultList.Count; }

        /// <summary>
        /// Enumerates the results in list order. The foreach loops in GetAllPressure and
        /// ClearOverwrite depend on this.
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            return resultList.GetEnumerator();
        }
        /// <summary>
        /// Compares the ID, the type, the parts ID (with the != operator), the stored rubber points
        /// (within IsNear tolerance), the count and then each result in order. The bounding box is
        /// not part of the comparison.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var result = obj as StaticPressureResults;
            if (result == null)
            {
                return false;
            }
            if(id != result.id)
            {
                return false;
            }
            if(objectType != result.objectType)
            {
                return false;
            }
            if(partsID != result.partsID)
            {
                return false;
            }
            if(!rubberStartPoint.IsNear(result.rubberStartPoint))
            {
                return false;
            }
            if (!rubberEndPoint.IsNear(result.rubberEndPoint))
            {
                return false;
            }
            if(resultList.Count != result.Count)
            {
                return false;
            }
            for(int i = 0; i < result.Count; ++i)
            {
                var compare = result.resultList;
                if(!resultList[i].Equals(compare[i]))
                {
                    return false;
                }
            }
            return true;
        }
        public void Add(StaticPressureResult result)
        {
            resultList.Add(result);
            // The start point is taken only from the item that brings the count to one. The end
            // point always follows the most recently added item, so after adding A, B and C the
            // points are A.RubberS and C.RubberE.
            if(Count == 1)
            {
                rubberStartPoint = result.RubberS;
            }
            rubberEndPoint = result.RubberE;
        }
        /// <summary>
        /// The start point is set only when exactly one item is held after adding. Passing an empty
        /// list to an empty collection leaves both points as they were.
        /// </summary>
        public void AddRange(List<StaticPressureResult> list)
        {
            resultList.AddRange(list);
            if (Count == 0)
            {
                return;
            }
            // If the collection already held items, the count here is above one and the stored
            // start point is left as it was.
            if (Count == 1)
            {
                rubberStartPoint = resultList[0].RubberS;
            }
            int last = Count - 1;
            rubberEndPoint = resultList[last].RubberE;
        }
        public void Clear()
        {
            resultList.Clear();
            rubberStartPoint = Point.Empty;
            rubberEndPoint = Point.Empty;
        }
        public bool IsDuct()
        {
            // ContainsDivide counts as a duct here, although IsContainsDivide can still tell the
            // two types apart.
            return objectType == ObjectTypes.Duct || objectType == ObjectTypes.ContainsDivide;
        }
        public bool IsContainsDivide()
        {
            return objectType == ObjectTypes.ContainsDivide;
        }
        public bool IsJoint()
        {
            return objectType == ObjectTypes.Joint;
        }
        public bool IsMachine()
        {
            return objectType == ObjectTypes.Machine;
        }
        public bool IsBox()
        {
            return objectType == ObjectTypes.Box;
        }
        public bool IsEtc()
        {
            return objectType == ObjectTypes.Etc;
        }

        // 全圧を計算し、その値を返す
        public double GetAllPressure()
        {
            // Returns 0.0 for an empty list. The loop would give the same result.
            if (Count == 0)
            {
                return 0.0;
            }
            double val = 0.0;
            foreach (StaticPressureResult item in this)
            {
                // Duct items add GetDuctPressure and all other items add GetPressure. For example,
                // a duct at 12.5 and a joint at 3.0 total 15.5.
                if (item.IsDuct())
                {
                    val = item.GetDuctPressure() + val;
                }
                else
                {
                    val = item.GetPressure() + val;
                }
            }
            return val;
        }
        // 計算結果を計算前に戻します
        public void ClearOverwrite()
        {
            // Each result undoes its own overwrite. The collection's own fields are not touched.
            foreach (StaticPressureResult item in this)
            {
                item.ClearOverwrite();
            }
        }
        public void KeepUserInput(StaticPressureResults oldResult)
        {
            // Input is carried over only when both sets have the same number of results, and items
            // are paired by index. If the counts differ, nothing is copied.
            if (oldResult.Count == this.Count)
            {
                for (int i = 0; i < this.Count; ++i)
                {
                    var compare = oldResult.resultList;
                    this.resultList[i].KeepUserInput(compare[i]);
                }
            }
        }
        // Shapeが関連しない計算を行った時に結果を表示する場所の更新
        public void SetRubberPointForNoResult(Point s, Point e)
        {
            // These stored points are returned by the properties only while the list is empty.
            // They are overwritten by the next Add or AddRange.
            rubberStartPoint = s;
            rubberEndPoint = e;
        }
        // 参照を切ったコピーを作ります
        public StaticPressureResults Clone()
        {
            StaticPressureResults clone = new StaticPressureResults();
            clone.Copy(this);
            return clone;
        }
        // 参照を切ったコピーを作ります / 結果リストはクリアする
        public StaticPressureResults CloneClearList()
        {
            StaticPressureResults clone = new StaticPressureResults();
            clone.Copy(this);
            // Clear removes the copied results and resets both rubber points to Point.Empty. The
            // clone keeps the ID, type, parts ID and bounding box.
            clone.Clear();
            return clone;
        }
        // 計算結果をコピーします
        public void Copy(StaticPressureResults source)
        {
            // A null source leaves this instance unchanged.
            if(source != null)
            {
                // Clearing first makes the copied items replace the current ones rather than being
                // appended to them.
                this.Clear();
                this.id = source.id;
                this.objectType = source.objectType;
                this.partsID = source.partsID;
                this.rubberStartPoint = source.rubberStartPoint;
                this.rubberEndPoint = source.rubberEndPoint;
                this.boundingBox = source.boundingBox;

                for (int i = 0; i < source.Count; ++i)
                {
                    var item = source.resultList[i];
                    // Each result is copied into a new StaticPressureResult instance, so the two
                    // lists do not share items. The parts ID and bounding box are assigned
                    // directly.
                    var copy = new StaticPressureResult();
                    copy.Copy(item);
                    this.resultList.Add(copy);
                }
            }
        }
        public bool Load(string baseKey, SettingsProvider setting, int version)
        {
            uint val_ID = 0;
            string val_PartsID = null;
            Point val_Point = Point.Empty;
            Point val_RubberStartPoint = Point.Empty;
            Point val_RubberEndPoint = Point.Empty;
            Point val_Center = Point.Empty;
            Point val_Normal = Point.Empty;
            Point val_Vector = Point.Empty;
            double val_Width = 0.0;
            double val_Height = 0.0;
            double val_Depth = 0.0;
            int val_Count = 0;
            string key;

            key = baseKey + "ID";
            setting.GetValue(key, ref val_ID);
            this.id = val_ID;
            // A zero ID returns false straight away. By then the id field has already been set to
            // zero, but the other fields are left unchanged.
            if(val_ID == 0)
            {
                return false;
            }
            key = baseKey + "PartsID";
            setting.GetValue(key, ref val_PartsID);
            string strPartsID = val_PartsID;
            // A missing or empty parts ID string loads as null, which matches Save writing no
            // PartsID key when the value is null.
            if (!string.IsNullOrEmpty(strPartsID))
            {
                this.partsID = new PartsID(strPartsID);
            }
            else
            {
                this.partsID = null;
            }
            this.objectType = setting.GetEnum(baseKey + "Type", StaticPressureResults.ObjectTypes.None);
            // For version 1 or earlier data that has a Point key, both rubber points are set to
            // that single point. Save always writes Point as a midpoint, so such data loaded with
            // version 1 or earlier gets the midpoint for both ends.
            if (setting.ContainsKey(baseKey + "Point") && version <= 1)
            {
                key = baseKey + "Point";
                setting.GetValue(key, ref val_Point);
                var point = val_Point;
                this.rubberStartPoint = point;
                this.rubberEndPoint = point;
            }
            else
            {
                key = baseKey + "StartPoint";
                setting.GetValue(key, ref val_RubberStartPoint);
                var point = val_RubberStartPoint;
                this.rubberStartPoint = point;
                key = baseKey + "EndPoint";
                setting.GetValue(key, ref val_RubberEndPoint);
                var endPoint = val_RubberEndPoint;
                this.rubberEndPoint = endPoint;
            }
            key = baseKey + "BoundingBox.Center";
            setting.GetValue(key, ref val_Center);
            var center = val_Center;
            this.boundingBox.Center = center;
            key = baseKey + "BoundingBox.Normal";
            setting.GetValue(key, ref val_Normal);
            var normal = val_Normal;
            this.boundingBox.Normal = normal;
            key = baseKey + "BoundingBox.Vector";
            setting.GetValue(key, ref val_Vector);
            var vector = val_Vector;
            this.boundingBox.Vector = vector;

            key = baseKey + "BoundingBox.Width";
            setting.GetValue(key, ref val_Width);
            double width = val_Width;
            this.boundingBox.Width = width;
            key = baseKey + "BoundingBox.Height";
            setting.GetValue(key, ref val_Height);
            double height = val_Height;
            this.boundingBox.Height = height;
            key = baseKey + "BoundingBox.Depth";
            setting.GetValue(key, ref val_Depth);
            double depth = val_Depth;
            this.boundingBox.Depth = depth;

            key = baseKey + "Count";
            setting.GetValue(key, ref val_Count);
            int evalCnt = val_Count;
            // The list is not cleared first, so loading into a non-empty instance appends to it.
            // Each item goes through Add, which overwrites the stored start and end points loaded
            // above. For example, a base key of "R." and i = 2 gives the item key "R.Res.2.".
            for (int i = 0; i < evalCnt; ++i)
            {
                var item = new StaticPressureResult();
                string eval_key = string.Format(baseKey + "Res.{0}.", i);
                item.Load(eval_key, setting);
                this.Add(item);
            }

            return true;
        }
        public bool Save(string baseKey, SettingsProvider setting)
        {
            setting.SetValue<uint>(baseKey + "ID", id);
            // Nothing is written for a null parts ID, so Load reads it back as null.
            if (partsID != null)
            {
                string strPartsID = partsID.FullID;
                setting.SetValue(baseKey + "PartsID", strPartsID);
            }
            setting.SetValue<int>(baseKey + "Type", (int)objectType);
 
            // Point holds the midpoint of the two rubber points, so start coordinates 0 and 4 give
            // 2. It is read back only on the version 1 branch of Load.
            setting.SetValue<Point>(baseKey + "Point", (rubberStartPoint + rubberEndPoint) / 2.0);
            setting.SetValue<Point>(baseKey + "StartPoint", rubberStartPoint);
            setting.SetValue<Point>(baseKey + "EndPoint", rubberEndPoint);
            setting.SetValue<Point>(baseKey + "BoundingBox.Center", boundingBox.Center);
            setting.SetValue<Point>(baseKey + "BoundingBox.Normal", boundingBox.Normal);
            setting.SetValue<Point>(baseKey + "BoundingBox.Vector", boundingBox.Vector);
            setting.SetValue<double>(baseKey + "BoundingBox.Width", boundingBox.Width);
            setting.SetValue<double>(baseKey + "BoundingBox.Height", boundingBox.Height);
            setting.SetValue<double>(baseKey + "BoundingBox.Depth", boundingBox.Depth);

            int cnt = Count;
            setting.SetValue<int>(baseKey + "Count", cnt);
            // Result keys follow the same "Res.{index}." pattern that Load reads, and Count is
            // written first so that Load knows how many to read.
            for (int i = 0; i < Count; ++i)
            {
                var result = resultList[i];
                string save_key = string.Format(baseKey + "Res.{0}.", i);
                result.Save(save_key, setting);
            }
            return true;
        }

        public override string ToString()
        {
            uint val = id;
            // Gives the type name followed by the ID in parentheses; for example, a Duct with ID 5
            // prints as "Duct(5)".
            return string.Format("{0}({1})", objectType.ToString(), val);
        }
    }
}
