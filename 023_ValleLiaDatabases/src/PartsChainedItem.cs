/*
 * Describes one connection port of a part: its position, direction axes, joint and material type
 * names, flow direction and size values. SetData fills it from a part's property data, and Read
 * and Write keep it in a key/value store. SetData looks up each property under a key plus the
 * port's circled-number character and falls back to the unnumbered key. From those values it
 * derives an orthogonal Normal, a signed Length and a SizeList whose layout SizeType chooses from
 * SizeCategory. Clone, Copy and IsNearPartsChainedItem work field by field, and
 * NormalizeForUserParts and ZeroClear reshape or reset the sizes in place.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    [Serializable()]
    public class PartsChainedItem
    {
        /// <summary>
        /// Port number given to SetData; it also selects the circled-number character appended to
        /// property keys, so SetData needs it between 0 and 20.
        /// </summary>
        public int No;
        public Point Point;
        public Point Normal;
        public Point Vector;
        public string ConnectTypeName;
        public string InsertTypeName;
        public string PipeTypeName;
        public double InsertLength;
        /// <summary>
        /// Signed distance of the port position along Vector. SetData sets it only for some entity
        /// categories; otherwise it keeps its earlier value.
        /// </summary>
        public double Length;
        /// <summary>
        /// Reset to 0 by SetData; elsewhere here it is only copied, read, written and compared.
        /// </summary>
        public double SingleLength;
        public string PurposeName;
        public string SizeCategory;
        public FlowDirections FlowDirection = FlowDirections.None;
        public ConnectScopes ConnectScope = ConnectScopes.OneWay;
        /// <summary>
        /// Size values whose count and order follow SizeType: W then H for RectDuct, gas then
        /// liquid for RefrigerantPipe, three values for RefrigerantPipe3, and one value otherwise.
        /// The list is created in the constructor and cleared and refilled in place by SetData,
        /// Copy and Read.
        /// </summary>
        public List<double> SizeList;
        public PartsChainedItem()
        {
            SizeList = new List<double>();
        }

        /// <summary>
        /// The six constants SizeCategoryRectDuct, SizeCategoryElRack, SizeCategoryElDuct,
        /// SizeCategoryElLaceway, SizeCategoryElBusduct and SizeCategoryRectCardboardDuct give
        /// RectDuct. SizeCategoryCircleDuct gives CircleDuct, and the two refrigerant constants
        /// give their own types. Anything else gives Pipe, including null and the spiral, vinyl,
        /// cable, conduit and poly constants.
        /// </summary>
        public SizeTypes SizeType
        {
            get
            {
                return (SizeCategory == SizeCategoryRectDuct ||
                    SizeCategory == SizeCategoryElRack
                    || SizeCategory == SizeCategoryElDuct
                    || SizeCategory == SizeCategoryElLaceway
                    || SizeCategory == SizeCategoryElBusduct
                    || SizeCategory == SizeCategoryRectCardboardDuct
                    ) ? SizeTypes.RectDuct
                     : (SizeCategory == SizeCategoryCircleDuct) ? SizeTypes.CircleDuct
                     : (SizeCategory == SizeCategoryRefrigerantPipe2) ? SizeTypes.RefrigerantPipe
                     : (SizeCategory == SizeCategoryRefrigerantPipe3) ? SizeTypes.RefrigerantPipe3
                     : SizeTypes.Pipe;
            }
        }

        /// <summary>
        /// Category strings compared against SizeCategory; SizeType recognises only some of them
        /// and the rest fall to Pipe.
        /// </summary>
        public const string SizeCategoryRectDuct = "矩形ダクト系";
        public const string SizeCategoryCircleDuct = "円形ダクト系";
        public const string SizeCategorySpiralDuct = "スパイラルダクト系";
        public const string SizeCategoryVinylDuct = "ビニル管（ダクト）系";
        public const string SizeCategoryRectCardboardDuct = "矩形ダンボールダクト系";
        public const string SizeCategoryRefrigerantPipe2 = "冷媒ペア管系";
        public const string SizeCategoryRefrigerantPipe3 = "冷媒トリプル管系";
        public const string SizeCategoryElRack = "ケーブルラック系";
        public const string SizeCategoryElDuct = "ケーブルダクト系";
        public const string SizeCategoryElLaceway = "レースウェイ系";
        public const string SizeCategoryElBusduct = "バスダクト系";
        public const string SizeCategoryElCablePipe = "ケーブル系";
        public const string SizeCategoryElPipeThick = "厚鋼電線管系";
        public const string SizeCategoryElPipeThin = "薄鋼電線管系";
        public const string SizeCategoryElFlexiblePipe = "電気可とう管系";
        public const string SizeCategoryPolyPipe = "ポリ管系";

        /// <summary>
        /// SetData sets this from the flow property; any text other than IN or OUT, in half-width
        /// or full-width letters, leaves None.
        /// </summary>
        public enum FlowDirections
        {
            None,
            In,
            Out,
        }

        /// <summary>
        /// The first three members take the implicit values 0 to 2, so the explicit 3 to 6 continue
        /// without a gap; SetData assigns only OneWay, Plane or Free.
        /// </summary>
        public enum ConnectScopes
        {
            OneWay,
            Plane,
            Free,
            Base = 3,
            Direction = 4,
            None = 5,
            Point = 6,
        }

        /// <summary>
        /// SizeType returns only the values 0 to 4; nothing in this class produces 5 to 10.
        /// </summary>
        public enum SizeTypes
        {
            Pipe,
            RefrigerantPipe,
            RectDuct,
            CircleDuct,
            RefrigerantPipe3,
            ChannelNO = 5,
            DiameterAssociated = 6,
            DiameterNominal = 7,
            DiameterOuter = 8,
            Length = 9,
            OuterDiameterFlare = 10,
        }

        /// <summary>
        /// Cross product of Normal and Vector, perpendicular to both, giving the third axis of the
        /// port's frame.
        /// </summary>
        public Point YVector
        {
            get
            {
                return Point.Cross(Normal, Vector);
            }
        }
        /// <summary>
        /// True when SizeCategory appears in the application's duct value list. An empty category,
        /// or a list lookup that yields null, gives false. IsPipe and IsElectric follow the same
        /// pattern with their own lists, so a category may satisfy none or several of the three.
        /// </summary>
        public bool IsDuct
        {
            get
            {
                if (string.IsNullOrEmpty(SizeCategory))
                {
                    return false;
                }
                ValueList valueList = Application.ValueLists["ChainedSizeCategory.Duct"];
                if (valueList == null)
                {
                    return false;
                }
                return valueList.ContainsValue(SizeCategory);
            }
        }
        public bool IsPipe
        {
            get
            {
                if (string.IsNullOrEmpty(SizeCategory))
                {
                    return false;
                }
                ValueList valueList = Application.ValueLists["ChainedSizeCategory.Pipe"];
                if (valueList == null)
                {
                    return false;
                }
                return valueList.ContainsValue(SizeCategory);
            }
        }
        public bool IsElectric
        {
            get
            {
                if (string.IsNullOrEmpty(SizeCategory))
                {
                    return false;
                }
                ValueList valueList = Application.ValueLists["ChainedSizeCategory.Electric"];
                if (valueList == null)
                {
                    return false;
                }
                return valueList.ContainsValue(SizeCategory);
            }
        }

        /// <summary>
        /// Looks up key1 + nos[no] + key2; for no 2 and key1 "A" the key starts "A②". If that key
        /// is absent, existData becomes false and the value under key1 + key2 is returned, so an
        /// unnumbered value is shared by every port. nos has 21 characters, so a no above 20
        /// throws.
        /// </summary>
        string GetData(PartsDatas datas, string key1, int no, string key2, ref bool existData)
        {
            string nos = "0①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";
            if (datas.Contains(key1 + nos[no] + key2))
            {
                existData = true;
                return datas.GetValue(key1 + nos[no] + key2);
            }
            existData = false;
            return datas.GetValue(key1 + key2);
        }
        /// <summary>
        /// Overload without key2 that passes the caller's flag through.
        /// </summary>
        string GetData(PartsDatas datas, string key1, int no, ref bool existData)
        {
            return GetData(datas, key1, no, "", ref existData);
        }
        /// <summary>
        /// The existence flag is local here and discarded.
        /// </summary>
        string GetData(PartsDatas datas, string key1, int no, string key2)
        {
            bool existData = true;
            return GetData(datas, key1, no, key2, ref existData);
        }
        /// <summary>
        /// Used for most properties in SetData; the flag is discarded, so a missing numbered key
        /// quietly falls back to the shared unnumbered value.
        /// </summary>
        string GetData(PartsDatas datas, string key1, int no)
        {
            bool existData = false;
            return GetData(datas, key1, no, "", ref existData);
        }

        /// <summary>
        /// Fills every field for port no of partsItem and returns whether the port's numbered data
        /// was found. It returns false early when the numbered position key is missing and the part
        /// has child Parts; otherwise the size lookups at the end decide the result.
        /// </summary>
        public Boolean SetData(int no, PartsItem partsItem)
        {
            // Property sources are added in this order: the parent folder's data, then, for a
            // parametric item, the folder's base item, then the item's own data.
            PartsDatas datas = new PartsDatas();
            datas.SetDatas(partsItem.ParentFolder.PropertyDatasReferrer);
            if (partsItem.IsParametric)
            {
                //親図形のデータを取得（タイプ選択、親専用には使用しない）
                string name = "基本図形";
                string value = partsItem.ParentFolder.ParametricDatas.GetValue(name);
                // "NONE" or the item's own ID means there is no separate base item to add.
                if (value != "NONE" && value != partsItem.ItemID)
                {
                    PartsItem baseItem = partsItem.ParentFolder.GetPartsItem(value);
                    if (baseItem != null)
                    {
                        datas.SetDatas(baseItem.PropertyDatasReferrer);
                    }
                }
            }
            datas.SetDatas(partsItem.PropertyDatasReferrer);
            bool existData = false;
            this.No = no;
            string key;
            string data;
            key = "接続口座標";
            // Only this lookup writes the shared existData flag.
            Point = Point.Parse(GetData(datas, key, no, "", ref existData));
            key = "接続口ベクトル";
            Vector = Point.Parse(GetData(datas, key, no)).UnitVector();
            key = "接続口複軸ベクトル";
            Normal = Point.Parse(GetData(datas, key, no)).UnitVector();
            // existData still reflects only the position lookup, because the two vector lookups
            // above use an overload with its own flag.
            if (existData == false && partsItem.Parts.Count > 0)
            {
                return false;
            }
            // Makes Normal perpendicular to Vector. When no normal is given, or the given one is
            // parallel to Vector, CreateNormal builds one. Otherwise the cross product of Vector
            // and the given normal is used, which is perpendicular to both.
            if (Normal.IsEmpty())
            {
                Normal = CreateNormal(Vector);
            }
            else
            {
                Point normal = Normal;
                if (Vector.IsParallel(normal) == false)
                {
                    Normal = Point.Cross(Vector, normal);
                }
                else
                {
                    Normal = CreateNormal(Vector);
                }
            }
            // Length is computed only when entity infos are loaded and the folder's entity type
            // either has no info or is not PointAndLine. The two named entity types are excluded
            // just like PointAndLine ones. In every other case Length keeps its previous value.
            if (Application.EntityInfos != null)
            {
                PartsFolder folder = partsItem.ParentFolder;
                EntityInfo info = Application.EntityInfos[folder.EntityTypeName];
                if (info == null
                    || (info.CategoryType != EntityInfo.CategoryTypes.PointAndLine
                        && partsItem.ParentFolder.EntityTypeName != "Facility.Joint.PolyHeader"
                        && partsItem.ParentFolder.EntityTypeName != "Facility.Machine.CollectingPipe"
                        ))
                {
                    // Length is the magnitude of the point Line.Project returns for the port
                    // position with Point.Empty and Vector, negated when ComponentsOfVector of
                    // Vector is below zero.
                    Point prj = Line.Project(Point.Empty, Vector, Point);
                    Length = prj.Length();
                    if (Point.ComponentsOfVector(Vector) < 0)
                    {
                        Length = Length * -1;
                    }
                }
            }
            this.SingleLength = 0;
            key = "接合工法タイプ";
            ConnectTypeName = GetData(datas, key, no);
            key = "接合凹凸タイプ";
            InsertTypeName = GetData(datas, key, no);
            key = "接合材料タイプ";
            PipeTypeName = GetData(datas, key, no);
            key = "接合用途タイプ";
            PurposeName = GetData(datas, key, no);
            key = "差込み代";
            InsertLength = StringConvert.ToDouble(GetData(datas, key, no));
            key = "接続口種類";
            SizeCategory = GetData(datas, key, no);
            FlowDirection = FlowDirections.None;
            key = "流れ方向";
            data = GetData(datas, key, no);
            // Upper-casing lets lower-case input match; both half-width and full-width spellings
            // are accepted.
            data = data.ToUpper();
            if (data == "IN" || data == "ＩＮ")
            {
                FlowDirection = FlowDirections.In;
            }
            else if (data == "OUT" || data == "ＯＵＴ")
            {
                FlowDirection = FlowDirections.Out;
            }
            ConnectScope = ConnectScopes.OneWay;
            key = "接続口方向";
            data = GetData(datas, key, no);
            // Matched exactly, without upper-casing, so only "PLANE" and "FREE" change the scope;
            // any other text keeps OneWay.
            if (data == "PLANE")
            {
                ConnectScope = ConnectScopes.Plane;
            }
            else if (data == "FREE")
            {
                ConnectScope = ConnectScopes.Free;
            }
            bool isW = false;
            bool isH = false;
            bool existSuctionGas = false;
            bool existExhaustGas = false;
            bool existLiquid = false;
            // Sizes are rebuilt from scratch. Every branch below returns, so the switch decides
            // SetData's result: true only when each numbered size key for the layout exists,
            // because unnumbered fallbacks count as missing.
            SizeList.Clear();
            switch (SizeType)
            {
                case SizeTypes.RectDuct:
                    // Rectangular types store W at index 0 and H at index 1.
                    data = GetData(datas, "接続口", no, "W", ref isW);
                    SizeList.Add(StringConvert.ToDouble(data));
                    data = GetData(datas, "接続口", no, "H", ref isH);
                    SizeList.Add(StringConvert.ToDouble(data));
                    return (isW && isH) ? true : false;
                case SizeTypes.RefrigerantPipe:
                    // Pair refrigerant pipes store the gas size, then the liquid size; the flag
                    // named existSuctionGas is reused for the gas key.
                    data = GetData(datas, "接続口", no, "ガス", ref existSuctionGas);
                    SizeList.Add(StringConvert.ToDouble(data));
                    data = GetData(datas, "接続口", no, "液", ref existLiquid);
                    SizeList.Add(StringConvert.ToDouble(data));
                    return (existSuctionGas && existLiquid) ? true : false;
                case SizeTypes.RefrigerantPipe3:
                    // Triple refrigerant pipes store three sizes in read order, and all three
                    // flags must be set for true.
                    data = GetData(datas, "接続口", no, "吸入ガス", ref existSuctionGas);
                    SizeList.Add(StringConvert.ToDouble(data));
                    data = GetData(datas, "接続口", no, "吹出ガス", ref existExhaustGas);
                    SizeList.Add(StringConvert.ToDouble(data));
                    data = GetData(datas, "接続口", no, "液", ref existLiquid);
                    SizeList.Add(StringConvert.ToDouble(data));
                    return (existSuctionGas && existExhaustGas && existLiquid) ? true : false;
                default:
					// Every other type, CircleDuct included, stores one size under the plain port
					// key; this lookup overwrites the shared existData flag.
					key = "接続口";
                    data = GetData(datas, key, no, ref existData);
                    SizeList.Add(StringConvert.ToDouble(data));
                    return existData;
            }
        }
        /// <summary>
        /// New item filled through Copy, so it has its own SizeList.
        /// </summary>
        public PartsChainedItem Clone()
        {
            PartsChainedItem result = new PartsChainedItem();
            result.Copy(this);
            return result;
        }

        public void Copy(PartsChainedItem @base)
        {
            No = @base.No;
            Point = @base.Point;
            Normal = @base.Normal;
            Vector = @base.Vector;
            ConnectTypeName = @base.ConnectTypeName;
            InsertTypeName = @base.InsertTypeName;
            PipeTypeName = @base.PipeTypeName;
            InsertLength = @base.InsertLength;
            Length = @base.Length;
            SingleLength = @base.SingleLength;
            PurposeName = @base.PurposeName;
            SizeCategory = @base.SizeCategory;
            FlowDirection = @base.FlowDirection;
            ConnectScope = @base.ConnectScope;
            SizeList.Clear();
            for (int i = 0; i < @base.SizeList.Count; i++)
            {
                SizeList.Add(@base.SizeList[i]);
            }
        }
        /// <summary>
        /// When vector IsNearXY, the X axis is returned as is. Otherwise the unit cross of the Z
        /// axis and -vector is found, and the unit cross of -vector with that gives a direction
        /// perpendicular to vector lying in the plane of vector and the Z axis.
        /// </summary>
        public static Point CreateNormal(Point vector)
        {
            Point normal = new Point();
            if (vector.IsNearXY())
            {
                normal = Point.XVector;
            }
            else
            {
                Point up = -vector;
                Point temp = Point.Cross(Point.ZVector, up);
                normal = temp.UnitVector();
                temp = Point.Cross(-vector, normal);
                normal = temp.UnitVector();
            }
            return normal;
        }
        /// <summary>
        /// Reads each field from key plus the field name, mirroring Write. With key "Ports.0." the
        /// count is under "Ports.0.SizeListCount" and the sizes are under "Ports.0.0.SizeList",
        /// "Ports.0.1.SizeList" and so on.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            reader.ReadInt32(key + "No", ref No);
            reader.ReadPoint(key + "Point", ref Point);
            reader.ReadVector(key + "Normal", ref Normal);
            reader.ReadVector(key + "Vector", ref Vector);
            reader.ReadString(key + "ConnectTypeName", ref ConnectTypeName);
            reader.ReadString(key + "InsertTypeName", ref InsertTypeName);
            reader.ReadString(key + "PipeTypeName", ref PipeTypeName);
            reader.ReadDouble(key + "InsertLength", ref InsertLength);
            reader.ReadDouble(key + "Length", ref Length);
            reader.ReadDouble(key + "SingleLength", ref SingleLength);
            reader.ReadString(key + "PurposeName", ref PurposeName);
            reader.ReadString(key + "SizeCategory", ref SizeCategory);
            reader.ReadEnum<FlowDirections>(key + "FlowDirection", ref FlowDirection);
            reader.ReadEnum<ConnectScopes>(key + "ConnectScope", ref ConnectScope);
            int count = 0;
            SizeList.Clear();
            reader.ReadInt32(key + "SizeListCount", ref count);
            // A count of 0 is retried under key minus its last character, such as
            // "Ports.0SizeListCount". Only the count uses that shortened key; the sizes are still
            // read under the full key. An empty key makes Substring throw here.
            if (count == 0)
            {
                string tempKey = key.Substring(0, key.Length - 1);
                reader.ReadInt32(tempKey + "SizeListCount", ref count);
            }
            for (int i = 0; i < count; i++)
            {
                double size = 0;
                reader.ReadDouble(key + i + ".SizeList", ref size);
                SizeList.Add(size);
            }
        }

        /// <summary>
        /// Writes under the same keys Read uses, with SizeListCount before the sizes, so Read with
        /// the same key finds every value.
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            writer.WriteInt32(key + "No", No);
            writer.WritePoint(key + "Point", Point);
            writer.WriteVector(key + "Normal", Normal);
            writer.WriteVector(key + "Vector", Vector);
            writer.WriteString(key + "ConnectTypeName", ConnectTypeName);
            writer.WriteString(key + "InsertTypeName", InsertTypeName);
            writer.WriteString(key + "PipeTypeName", PipeTypeName);
            writer.WriteDouble(key + "InsertLength", InsertLength);
            writer.WriteDouble(key + "Length", Length);
            writer.WriteDouble(key + "SingleLength", SingleLength);
            writer.WriteString(key + "PurposeName", PurposeName);
            writer.WriteString(key + "SizeCategory", SizeCategory);
            writer.WriteEnum<FlowDirections>(key + "FlowDirection", FlowDirection);
            writer.WriteEnum<ConnectScopes>(key + "ConnectScope", ConnectScope);
            writer.WriteInt32(key + "SizeListCount", SizeList.Count);
            for (int i = 0; i < SizeList.Count; i++)
            {
                writer.WriteDouble(key + i + ".SizeList", SizeList[i]);
            }
        }
        /// <summary>
        /// Zeroes the position, the three lengths and every size, but keeps the SizeList count, No,
        /// both direction vectors, the names and the enums.
        /// </summary>
        public void ZeroClear()
        {
            Point = new Point(0, 0, 0);
            InsertLength = 0;
            Length = 0;
            SingleLength = 0;
            for (int i = 0; i < SizeList.Count; i++)
            {
                SizeList[i] = 0;
            }
        }
        /// <summary>
        /// Trims SizeList, or pads it with zeros, to the length SizeType expects: 2 for RectDuct
        /// and RefrigerantPipe, 3 for RefrigerantPipe3, and 1 otherwise. A RectDuct list [300, 200,
        /// 50] becomes [300, 200], and an empty one becomes [0, 0].
        /// </summary>
        public void NormalizeForUserParts()
        {
            switch (SizeType)
            {
                case SizeTypes.RectDuct:
                case SizeTypes.RefrigerantPipe:
                    {
                        if (SizeList.Count > 2)
                        {
                            int count = SizeList.Count - 2;
                            SizeList.RemoveRange(2, count);
                        }
                        while (SizeList.Count < 2)
                        {
                            SizeList.Add(0);
                        }
                    }
                    break;
                case SizeTypes.RefrigerantPipe3:
                    {
                        if (SizeList.Count > 3)
                        {
                            int count = SizeList.Count - 3;
                            SizeList.RemoveRange(3, count);
                        }
                        while (SizeList.Count < 3)
                        {
                            SizeList.Add(0);
                        }
                    }
                    break;
                default:
                    {
                        if (SizeList.Count > 1)
                        {
                            int count = SizeList.Count - 1;
                            SizeList.RemoveRange(1, count);
                        }
                        while (SizeList.Count < 1)
                        {
                            SizeList.Add(0);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Stops at the first difference. No, the enums and the strings must match exactly, and
        /// Point, Normal and Vector are compared with Point's != operator. The three lengths and
        /// each size use Calc.IsNearValue, and SizeLists of different counts never match.
        /// </summary>
        public Boolean IsNearPartsChainedItem(PartsChainedItem item)
        {
            if (No != item.No)
            {
                return false;
            }
            if (Point != item.Point)
            {
                return false;
            }
            if (Normal != item.Normal)
            {
                return false;
            }
            if (Vector != item.Vector)
            {
                return false;
            }
            if (ConnectTypeName != item.ConnectTypeName)
            {
                return false;
            }
            if (InsertTypeName != item.InsertTypeName)
            {
                return false;
            }
            if (PipeTypeName != item.PipeTypeName)
            {
                return false;
            }
            if (!Calc.IsNearValue(InsertLength, item.InsertLength))
            {
                return false;
            }
            if (!Calc.IsNearValue(Length, item.Length))
            {
                return false;
            }
            if (!Calc.IsNearValue(SingleLength, item.SingleLength))
            {
                return false;
            }
            if (PurposeName != item.PurposeName)
            {
                return false;
            }
            if (SizeCategory != item.SizeCategory)
            {
                return false;
            }
            if (FlowDirection != item.FlowDirection)
            {
                return false;
            }
            if (ConnectScope != item.ConnectScope)
            {
                return false;
            }
            int count = item.SizeList.Count;
            if (SizeList.Count != count)
            {
                return false;
            }
            for (int i = 0; i < SizeList.Count; i++)
            {
                if (!Calc.IsNearValue(SizeList[i], item.SizeList[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
