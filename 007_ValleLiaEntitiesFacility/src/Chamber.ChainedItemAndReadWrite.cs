/*
 * Handles a chamber-type duct part's connection points, drawing primitives, tooltip and
 * aggregation records, and its copy and persistence. Read resets the positional data list to
 * defaults and then overrides entries from stored keys, and Write emits the same keys from the
 * same indexes (HidePlaneSingle comes from its property). UpdateData then copies indexes 3 and 5
 * into properties. GetPrimitives chooses between a bare point marker, a single-symbol parts
 * drawing and the connecting-duct, notch or cube geometry, and then adds port spheres for
 * refrigerant headers and split controllers. Chained-item lookups go through the cube helpers,
 * except for extension in single paper plan mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Databases;
using Point = ValleLia.Math.Point;
using Box = ValleLia.Math.Box;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// チャンバー
    /// </summary>
    public partial class Chamber : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IModifyOnAxis
    {
        /// <summary>
        /// The section mark property can be used only while the part is a connecting duct.
        /// </summary>
        public override bool EnablePropertyShowSectionMark => IsConnectingDuct();

        /// <summary>
        /// A negative no refreshes every index handled here, and a non-negative no refreshes only
        /// that index; only indexes 3 and 5 are mapped. For example, no = -1 sets both properties
        /// and no = 4 sets neither. The casts rely on data[3] holding a bool and data[5] a double,
        /// as Read's defaults set them.
        /// </summary>
        protected override void UpdateData(int no)
        {
            if (no == 3 || no < 0) IsInsulation = (bool)get_Data(3);
            if (no == 5 || no < 0) InsulationThickness = (double)get_Data(5);

        }

        #region Parts
        /// <summary>
        /// A single chained-item point is offered only when a symbol parts path exists.
        /// IsRealSizeSingle below returns exactly the opposite result.
        /// </summary>
        public override bool CanSingleChainedItemPoint() => !string.IsNullOrEmpty(GetSymbolPartsPath());

        public override short GetConnectPointNo(string propertyName)
        {
            // Returns 1 only when three things hold: the part is a connecting duct, the property
            // name starts with "ConnectPoint", and the value that GetParameterParenthesis extracts
            // at index 0 converts to 1. Every other name, including null or empty, gives -1.
            if (IsConnectingDuct() && !string.IsNullOrEmpty(propertyName) && propertyName.StartsWith("ConnectPoint")
                && StringConvert.ToInt16(StringConvert.GetParameterParenthesis(propertyName, 0)) == 1) return 1;
            return -1;
        }

        public override bool IsRealSizeSingle() => string.IsNullOrEmpty(GetSymbolPartsPath());

        /// <summary>
        /// A null or empty collection leaves everything unchanged. For each item, the box extent
        /// along the item's direction is chosen: width for the alignment vector, depth for its
        /// normal, and height for its Y vector. Later checks override earlier ones, and a direction
        /// parallel to none of them leaves size at 0.
        /// </summary>
        public override void SetChainedItem(ChainedItems chains)
        {
            if (!(chains == null || chains.Count == 0))
            {
                foreach (ChainedItem item in chains.Dictionary.Values)
                {
                    Box box = GetConnectableBox(item.Vector);
                    double size = 0;
                    if (item.Vector.IsParallel(PartsAlignmentInfo.Vector)) size = box.Width;
                    if (item.Vector.IsParallel(PartsAlignmentInfo.Normal)) size = box.Depth;
                    if (item.Vector.IsParallel(PartsAlignmentInfo.YVector)) size = box.Height;
                    // An item with a negative No gets a new point: the box centre, moved half the
                    // depth along the box normal and then half the size along the item vector. An
                    // item with a non-negative No keeps its point and is shifted by that half
                    // size. For example, size 500 along a unit X vector moves the point 250 along
                    // X.
                    if (item.No < 0)
                    {
                        Point p1 = item.Vector * size * 0.5;
                        Point p2 = box.Normal * box.Depth * 0.5;
                        Point p3 = box.Center + p2 + p1;
                        item.Point = p3;
                    }
                    else
                    {
                        Point p1 = item.Vector * (size * 0.5);
                        item.Point += p1;
                    }
                }
            }
        }

        /// <summary>
        /// T16 applies only to ducts, and never to cardboard duct boxes or cardboard chambers.
        /// </summary>
        public override bool IsUseT16()
        {
            if (!IsDuct()) return false;
            if (IsCardboardDuctBox()) return false;
            if (IsCardboardChamber()) return false;
            return true;
        }

        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // When the chamber is not displayed on this surface, only a rectangular point mark at
            // the alignment point is returned, flagged HideShowPart.
            if (!IsDisplayChamber(drawingSurface))
            {
                Primitives.Primitives primitives = new Primitives.Primitives();
                primitives.Add("Point", new Primitives.Point() { Location = PartsAlignmentInfo.Point, Type = PointMark.Type.Rect, PenWidth = 1, HideShowPart = true });
                return primitives;
            }
            //シンプル表示の場合追加マスタ配置
            if (canSingleDepiction(drawingSurface))
            {
                // A hidden single depiction still returns the base primitives, plus a dummy point
                // at BasePoint.
                if (get_SingleHide(drawingSurface.ViewportID))
                {
                    Primitives.Primitives viewPrimitives = base.GetPrimitives(drawingSurface);
                    viewPrimitives.Add("DummyPoint", GetDummyPointPrimitive(BasePoint));
                    return viewPrimitives;
                }

                PartsItem singleSymbolPartsItem = GetSymbolPartsItem();
                if (singleSymbolPartsItem != null)
                {
                    get_SingleScale(drawingSurface.ViewportID);
                    double singleScale = SingleScale;
                    // The single alignment is computed from the surface's transform scale, the
                    // symbol parts draw with ValueParameter, and then the subscripts are replaced.
                    // When no symbol parts item exists, control falls through to the regular
                    // geometry below.
                    PartsAlignmentInfo singlePartsAlignmentInfo = GetSinglePartsAlignmentInfo(drawingSurface, drawingSurface.TransformScale);
                    Primitives.Primitives primitives = singleSymbolPartsItem.GetPrimitives(singlePartsAlignmentInfo, ValueParameter, drawingSurface);
                    ReplacementSymbolSubScriptPrimitives(singlePartsAlignmentInfo, drawingSurface, primitives);
                    return primitives;
                }
            }
            Primitives.Primitives p;
            // Geometry is chosen in this order: connecting duct, then notched cube, then plain
            // cube.
            if (IsConnectingDuct()) p = GetPrimitivesConnectingDuct(drawingSurface, canSingleDepiction(drawingSurface));
            else if (IsNotch) p = GetPrimitivesCubeLean(drawingSurface);
            else p = GetPrimitivesCube(drawingSurface);
            // Port spheres are left out of registration previews, connect mode and connect, icon
            // or line-type surfaces.
            if (drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.EntityRegistPreview
            && drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.Connect
            && drawingSurface.Type != DrawingSurfaceType.Connect
            && drawingSurface.Type != DrawingSurfaceType.Icon
            && drawingSurface.Type != DrawingSurfaceType.LineType)
            {
                if (IsRefrigerantHeader() || IsSplitController())
                {
                    Box box = GetConnectableBox();
                    Rectangle rZ = box.get_Plane(4);
                    // ConnectCount centre points are laid along plane 4 of the connectable box.
                    // Each point gets a sphere named ChainedItemPoint1, ChainedItemPoint2 and so
                    // on, so a count of 3 gives three spheres.
                    PointArray ptBases = rZ.GetCenterPointArray(ConnectCount);
                    if (ptBases != null && ptBases.Count > 0)
                    {
                        for (int i = 0; i < ptBases.Count; ++i)
                        {
                            Point port = ptBases[i];
                            p.Add("ChainedItemPoint" + (i + 1), GetPrimitiveSphere(port, box.Vector, box.Normal, false));
                        }
                    }
                }
            }
            return p;
        }

        #endregion

        #region ChainedItem

        /// <summary>
        /// In single paper plan mode on a single viewport, an existing chained item that reaches
        /// this point is renumbered and its purpose name is cleared, and the new number is
        /// returned. If no item with No above 0 is found, the method returns 0. Outside that mode
        /// the cube search decides.
        /// </summary>
        public override short FindAndCreateChainedItem(Point point, Point vector)
        {
            if (SinglePaperMode && Application.PlanMode && CurrentViewport != null && IsSingle(CurrentViewport.ViewportID))
            {
                ChainedItem item = GetExtendChainedItem(point, vector);
                if (item != null && item.No > 0)
                {
                    item.No = GetNewChainedItemNo();
                    item.PurposeName = "";
                    UpdateChainedItem(item);
                    return item.No;
                }
                return 0;
            }
            return FindChainedItemCube(point, vector);
        }

        public override ChainedItem GetChainedItem(Point point, Point vector, bool create)
        {
            return GetChainedItemCube(point, vector, create);
        }

        /// <summary>
        /// This overload never creates an item, in the same way as passing create = false above.
        /// </summary>
        public override ChainedItem GetChainedItem(Point point, Point vector)
        {
            return GetChainedItemCube(point, vector, false);
        }

        #endregion

        /// <summary>
        /// A point is connectable only when a chained item exists there and one of the connectable
        /// box's crossing points along the vector lies near the point. A null or empty crossing
        /// result gives false.
        /// </summary>
        public override bool IsConnectable(Point point, Point vector)
        {
            if (GetChainedItemCube(point, vector, false) == null) return false;
            Box box = GetConnectableBox();
            PointArray p1 = box.GetCrossPoints(point, vector);
            if (p1 != null && p1.Count > 0)
            {
                foreach (Point p in p1)
                {
                    if (p.IsNear(point)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 電気の属性情報のプロパティ可能条件切り替え
        /// </summary>
        public override bool EnabledPropertyElectricAttribute { get => IsDesignSymbol() && IsElBox(); }
        /// <summary>
        /// This only adjusts the base flags None and RemakeUnconditional; other flags pass through
        /// unchanged. Size properties always force an unconditional remake, and the insulation
        /// thickness or "Insulation" properties force one only when InsulationType is true. For
        /// example, "InsulationThickness" with InsulationType false and base None stays None.
        /// </summary>
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            bool isInsulationTrue = true;
            var workFlag = base.GetContainerNodeWorkFlag(name);
            switch (workFlag)
            {
                case ContainerNode.WorkFlag.RemakeUnconditional:
                case ContainerNode.WorkFlag.None:
                    if (name == nameof(WidthSize) || name == nameof(HeightSize) || name == nameof(DepthSize) || ((name == nameof(InsulationThickness) || name == "Insulation") && InsulationType == isInsulationTrue))
                        return ContainerNode.WorkFlag.RemakeUnconditional;

                    return workFlag;
            }
            return workFlag;
        }
        /// <summary>
        /// Returns an empty dictionary unless the part is an electric box placed as a design
        /// symbol.
        /// </summary>
        public override Dictionary<string, Point> GetElectricWirePort(IDrawingSurface drawingSurface)
        {
            Dictionary<string, Point> ports = new Dictionary<string, Point>();
            if (IsElBox() && IsDesignSymbol())
                ports = GetDesignSymbolPort(EntityTypeFlag.ElectricWire, drawingSurface);
            return ports;
        }
        /// <summary>
        /// 図面オブジェクト種類
        /// </summary>
        public override string EntityType { get => EntityTypeName; }
        /// <summary>
        /// 説明
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                string label = null;
                // The insulation label appears only for ordinary chambers (not electric boxes, BS
                // units, refrigerant units or cardboard parts), and in plan mode only if the part
                // is electric. It is joined to the base tooltip with "\r"; when there is no label,
                // the base tooltip is used alone.
                if (!IsElBox() && !IsBsUnit() && !IsRefrigerantHeader() && !IsSplitController() && !IsCardboardDuctBox() && !IsCardboardChamber() && (!Application.PlanMode || IsElectric()))
                    label = "保温" + GetPropertyText(Application.PropertyInfos["Insulation.Insulation"]);
                string str = base.ToolTipMessage;
                if (string.IsNullOrEmpty(label)) label = str;
                else if (!string.IsNullOrEmpty(str)) label += "\r" + str;
                return label;
            }
        }
        /// <summary>
        /// オブジェクト共用化で、共用化集計が使用できるか判定する。（使用できないのは設備アイテム配管接続と消火栓のみ）
        /// </summary>
        public override bool EnableAggregate => true;
        /// <summary>
        /// 配管、ダクト、電気集計居分けるキー
        /// </summary>
        public override string AggregateBunruiKey
        {
            get
            {
                return IsElectric() ? "Electric" : "PipeOrDuct";
            }
        }
        /// <summary>
        /// 集計区分キー名
        /// </summary>
        public override string AggregateGroupKey
        {
            get
            {
                // The first matching check wins, so refrigerant units are grouped before the
                // electric test is made.
                if (IsBsUnit() || IsRefrigerantHeader() || IsSplitController()) return "RefrigerantUnit";
                if (IsElectric()) return "ElBox";
                if (IsCardboardDuctBox() || IsCardboardChamber()) return "CardboardDuctJoint";
                return "Chamber";
            }
        }

        /// <summary>
        /// The base creation runs only when no chained items exist yet, so existing connections are
        /// kept.
        /// </summary>
        public override void CreateChainedItem()
        {
            ChainedItems chains = items;
            if (chains == null || chains.Count == 0)
                base.CreateChainedItem();
        }

        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            AggregateData[] datas = null;
            string text = null, noteText = null;

            string key = AggregateGroupKey;
            // Returns null when an aggregate file is given and does not contain this group key;
            // otherwise the result always has exactly one element. The level name stays empty when
            // the layer cannot be found.
            if (aggregateFile != null && !aggregateFile.ContainsGroupKey(key)) return null;
            Layer layer = FindLayer(LayerID);
            string levelName = "";
            if (layer != null) levelName = layer.Name;

            datas = new AggregateData[1];
            if (IsElectric())
            {
                AggregateDataElectric aggregateData = new AggregateDataElectric();
                datas[0] = aggregateData;
                aggregateData.Layer = levelName;
                aggregateData.GroupKey = key;
                aggregateData.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, key);

                if (IsElBox())
                {
                    text = "";
                    // An electric box whose "名称" parameter is present uses that parameter as its
                    // category; otherwise the translated entity type is used.
                    if (GetParameter("名称", ref text)) aggregateData.ItemCategory = text;
                    else aggregateData.ItemCategory = GetPartsIDLanguageTranslateText(EntityType);
                }
                else aggregateData.ItemCategory = GetPartsIDLanguageTranslateText(EntityType);
                // The entity category is expected to hold at least two '.'-separated segments, and
                // the second one is used as the material prefix.
                string[] vals = Application.EntityInfos[EntityType].Category.Split('.');
                aggregateData.ElectricMaterial = vals[1] + "/" + Application.EntityInfos[EntityType].Name;

                // Sizes are written height first, so height 400, width 500 and depth 300 give
                // "400H×500W×300L".
                aggregateData.SizeElectric = (HeightSize) + "H×" + (WidthSize) + "W×" + (DepthSize) + "L";
                aggregateData.Floor = BaseFloorAggregate;
                SetAggregateCustomPropertyZoneData(arg, aggregateData);
                aggregateData.Value = 1;
                AddSymbolSubScriptAggregateNotes(datas);
            }
            else
            {
                AggregateDataPipeDuct aggregateData = new AggregateDataPipeDuct();
                datas[0] = aggregateData;
                aggregateData.Layer = levelName;
                aggregateData.GroupKey = key;
                aggregateData.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);
                Purpose purpose = GetPurpose();
                // Without a purpose, the record shows "未設定", an empty purpose key and order 0.
                aggregateData.SystemPurpose = (purpose == null ? "未設定" : purpose.DisplayPurposeType);
                aggregateData.Purpose = (purpose == null ? "未設定" : purpose.Name);
                if (purpose != null) aggregateData.PurposeKey = purpose.Category + "|" + purpose.PurposeType;
                else aggregateData.PurposeKey = "";
                if (purpose != null) aggregateData.PurposeOrder = Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);
                else aggregateData.PurposeOrder = 0;
                // BS units and split controllers take PartsName and UnitName. Refrigerant headers
                // take PartsName and the connect count plus its unit.
                if (!(IsBsUnit() || IsSplitController()))
                {

                    if (IsRefrigerantHeader())
                    {
                        aggregateData.Item = PartsName;
                        aggregateData.Size = (ConnectCount).ToString() + ConnectCountUnit;
                    }
                    else
                    {
                        string thicknessT16 = "";
                        // With T16 set, the duct thickness becomes a prefix such as "t" +
                        // thickness + "・" inside the parentheses.
                        if (T16) thicknessT16 = "t" + GetDuctThicknessT16() + "・";
                        if (!IsCardboardDuctBox() && !IsCardboardChamber())
                        {
                            if (InsulationThickness > 0.0)
                            {
                                if (InsulationType)
                                {
                                    // For example, PartsName "Chamber", no T16, thickness 25,
                                    // InsulationType true and no notch give "Chamber(外貼り  25mm)",
                                    // with two spaces because the label already ends in one.
                                    aggregateData.Item = PartsName + string.Format("({0}{1} {2}mm){3}",
                                        thicknessT16, "外貼り ", InsulationThickness, IsNotch ? " " + "切り欠き" : "");
                                }
                                else
                                {
                                    aggregateData.Item = PartsName + string.Format("({0}{1} {2}mm){3}",
                                        thicknessT16, "内貼り ", InsulationThickness, IsNotch ? " " + "切り欠き" : "");
                                }
                            }
                            else
                            {
                                aggregateData.Item = PartsName + string.Format("({0}{1}){2}",
                                    thicknessT16, "保温なし", IsNotch ? " " + "切り欠き" : "");
                            }
                        }
                        else
                        {
                            // Cardboard parts use AggregateItem, with PartsName as the model
                            // number and the duct thickness filled in.
                            aggregateData.Item = AggregateItem;
                            aggregateData.ModelNumber = PartsName;
                            aggregateData.Thickness = GetDuctThickness();
                        }
                        // Duct boxes, connecting ducts and chambers report width first; the
                        // remaining parts report height first.
                        if (!IsDuctBox() && !IsConnectingDuct() && !IsChamber())
                            aggregateData.Size = (HeightSize) + "H×" + (WidthSize) + "W×" + (DepthSize) + "L";
                        else
                            aggregateData.Size = (WidthSize) + "W×" + (HeightSize) + "H×" + (DepthSize) + "L";
                    }
                }
                else
                {
                    aggregateData.Item = PartsName;
                    aggregateData.Size = UnitName;

                }
                // Design symbols replace the item text built above with DesignSymbolName,
                // whichever branch produced it.
                if (IsDesignSymbol())
                    aggregateData.Item = DesignSymbolName;

                aggregateData.Floor = BaseFloorAggregate;
                SetAggregateCustomPropertyZoneData(arg, aggregateData);
                aggregateData.FullID = PartsID.FullID;
                aggregateData.Insulation = GetAggregateInsulation();

                aggregateData.Value = 1;
                if (IsRefrigerantHeader())
                {
                    noteText = null;
                    //品番
                    if (GetParameter("REFNET品番(NORLETIA)", ref noteText)) aggregateData.Note = noteText;
                }
                // Refrigerant headers pass through both note blocks, so a "型番(DRADAVAN)" value
                // overwrites the one from "REFNET品番(NORLETIA)" when both exist.
                if (IsRefrigerantHeader() || IsSplitController())
                {
                    noteText = null;
                    //型番
                    if (GetParameter("型番(DRADAVAN)", ref noteText)) aggregateData.Note = noteText;
                }
            }
            return datas;
        }
        #region Clone/Copy/Read/Write
        public override Databases.DbEntity Clone()
        {
            // The clone starts as a fresh Chamber and receives all of its state through Copy.
            Chamber clone = new Chamber();
            clone.Copy(this);
            return clone;
        }

        public override void Copy(Databases.DbEntity sourceEntity)
        {
            // Base state is copied first. Chamber-specific fields are copied only when the source
            // is a Chamber. The horizontal ratio is cloned or set to null so that the two entities
            // never share it, while the main ratio object is filled in place.
            base.Copy(sourceEntity);
            if (sourceEntity is Chamber val)
            {
                singlePlaneDisp = val.singlePlaneDisp;
                symbolRatioByViewScale.Copy(val.symbolRatioByViewScale);
                SymbolRatioByViewScale byViewScaleH = val.symbolRatioByViewScaleH;
                if (byViewScaleH != null) SymbolRatioByViewScaleH = byViewScaleH.Clone();
                else SymbolRatioByViewScaleH = null;
            }
        }

        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            // There are sixteen positional defaults, and their indexes match the keys read below.
            // A missing key keeps its default, so older data still loads.
            data = GetDataList(new object[] { 500d, 500d, 400d, true, false, 50d, 1, "", false, InsulationTypes.None, 0d, false ,0,0,0d,0d});
            double d1 = 0;
            string value = "";
            bool boolValue = false;
            int int1 = 0;
            if (reader.ReadDouble("Width", ref d1)) data[0] = d1;
            if (reader.ReadDouble("Height", ref d1)) data[1] = d1;
            if (reader.ReadDouble("Depth", ref d1)) data[2] = d1;
            if (reader.ReadBoolean("IsInsu", ref boolValue)) data[3] = boolValue;
            if (reader.ReadBoolean("InsuType", ref boolValue)) data[4] = boolValue;
            if (reader.ReadDouble("InsuThickness", ref d1)) data[5] = d1;
            if (reader.ReadInt32("Count", ref int1)) data[6] = int1;
            if (reader.ReadString("Name", ref value)) data[7] = value;
            if (reader.ReadBoolean("HidePlaneSingle", ref boolValue)) data[8] = boolValue;
            if (reader.ReadInt32("InsuTypeN", ref int1)) data[9] = int1;
            if (reader.ReadDouble("Width2", ref d1)) data[10] = d1;
            if (reader.ReadBoolean("DivideS", ref boolValue)) data[11] = boolValue;
            if (reader.ReadInt32("NotchType", ref int1)) data[12] = int1;
            if (reader.ReadInt32("NotchDirection", ref int1)) data[13] = int1;
            // When S1 or S2 is absent, metal duct boxes get 100 and 250 and metal chambers get 200
            // and 400; all other parts keep 0.
            if (reader.ReadDouble("S1Size", ref d1)) data[14] = d1;
            else if (IsMetalDuctBox()) data[14] = 100d;
            else if (IsMetalChamber()) data[14] = 200d;
            if (reader.ReadDouble("S2Size", ref d1)) data[15] = d1;
            else if (IsMetalDuctBox()) data[15] = 250d;
            else if (IsMetalChamber()) data[15] = 400d;

            reader.ReadBoolean("SinglePlaneDisp", ref singlePlaneDisp);

            symbolRatioByViewScale.Read(reader, "SymbolRatioByViewScale.");

            // The horizontal ratio is read into a new instance and assigned only when Read reports
            // success; otherwise the existing field is kept.
            SymbolRatioByViewScale br = new SymbolRatioByViewScale();
            if (br.Read(reader, "SymbolRatioByViewScaleH."))
            {
                symbolRatioByViewScaleH = br;
            }
        }

        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            // Each entry is written only if its index exists and is not null. The casts expect the
            // same types that Read's defaults establish.
            if (data.Count > 0 && data[0] != null) writer.WriteDouble("Width", (double)data[0]);
            if (data.Count > 1 && data[1] != null) writer.WriteDouble("Height", (double)data[1]);
            if (data.Count > 2 && data[2] != null) writer.WriteDouble("Depth", (double)data[2]);
            if (data.Count > 3 && data[3] != null) writer.WriteBoolean("IsInsu", (bool)data[3]);
            if (data.Count > 4 && data[4] != null) writer.WriteBoolean("InsuType", (bool)data[4]);
            if (data.Count > 5 && data[5] != null) writer.WriteDouble("InsuThickness", (double)data[5]);
            if (data.Count > 6 && data[6] != null) writer.WriteInt32("Count", (int)data[6]);
            if (data.Count > 7 && data[7] != null) writer.WriteString("Name", (string)data[7]);
            // HidePlaneSingle is always written, taken from the property rather than from data[8].
            writer.WriteBoolean("HidePlaneSingle", HidePlaneSingle);
            if (data.Count > 9 && data[9] != null) writer.WriteInt32("InsuTypeN", (int)data[9]);
            if (data.Count > 10 && data[10] != null) writer.WriteDouble("Width2", (double)data[10]);
            if (data.Count > 11 && data[11] != null) writer.WriteBoolean("DivideS", (bool)data[11]);
            if (data.Count > 12 && data[12] != null) writer.WriteInt32("NotchType", (int)data[12]);
            if (data.Count > 13 && data[13] != null) writer.WriteInt32("NotchDirection", (int)data[13]);
            if (data.Count > 14 && data[14] != null) writer.WriteDouble("S1Size", (double)data[14]);
            if (data.Count > 15 && data[15] != null) writer.WriteDouble("S2Size", (double)data[15]);

            writer.WriteBoolean("SinglePlaneDisp", singlePlaneDisp);

            symbolRatioByViewScale.Write(writer, "SymbolRatioByViewScale.");

            SymbolRatioByViewScale sbr;
            // The horizontal ratio is written only when the single-size axis property is enabled
            // and a ratio exists. Read handles its absence.
            if (EnablePropertySingleSizeAxis && (sbr = SymbolRatioByViewScaleH) != null)
            {
                sbr.Write(writer, "SymbolRatioByViewScaleH.");
            }
        }
        #endregion Clone/Copy/Read/Write
    }
}
