namespace ValleLia.Entities.Facility
{
    using System;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Forms;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Tools;
    using System.Collections.Specialized;
    using Arc = ValleLia.Math.Arc;
    using Line = ValleLia.Primitives.Line;
    using Mesh = ValleLia.Math.Mesh;
    using Point = ValleLia.Math.Point;
    using PolygonMesh = ValleLia.Math.PolygonMesh;
    using StringCollection = System.Collections.Specialized.StringCollection;

    [Serializable]
    public partial class ElRackBend : ElRackParts, IDordeNoExport
    {
        /// <summary>
        /// 曲線の形状.
        /// </summary>
        public enum CurveShapes
        {
            /// <summary>
            /// The CurveShape getter never returns None: it yields RR unless the stored text is RL
            /// or LL on a bend near 90°, so None only appears when a caller assigns it.
            /// </summary>
            None = 0,

            /// <summary>
            /// 右右
            /// </summary>
            RR = 1,

            /// <summary>
            /// 右左
            /// </summary>
            RL = 2,

            /// <summary>
            /// 左左
            /// </summary>
            LL = 3,
        }

        /// <summary>
        /// 分岐形状の曲がる方向.
        /// </summary>
        public enum ShowVectors
        {
            /// <summary>
            /// GetShowVector and the ShowVector property return only Horizontal, Upper or Down, so
            /// None never comes out of them.
            /// </summary>
            None = 0,

            /// <summary>
            /// カーブ[横]
            /// </summary>
            Horizontal = 1,

            /// <summary>
            /// 立ち上がり[縦]
            /// </summary>
            Upper = 2,

            /// <summary>
            /// 立ち下り[縦]
            /// </summary>
            Down = 3,

            // The names the Revit export gives the vertical elbows: a rising one turns at an
            // inside corner, a falling one at an outside corner.
            InsideCorner = Upper,
            OutsideCorner = Down,
        }

        /// <summary>
        /// Clone relies on this empty constructor and then copies the state across with Copy.
        /// </summary>
        public ElRackBend()
            : base()
        {
        }

        #region


        /// <summary>
        /// 角度を取得する
        /// </summary>
        public double RackAngle
        {
            // Returns the turn of the bend in degrees, which is 180 minus the angle between the
            // two outward connector vectors. Vectors 90° apart give 90, vectors 135° apart give
            // 45, and opposite vectors (a straight run) give 0.
            get
            {
                // If either connector is missing, the bend is treated as a right angle, so the 90°
                // branches elsewhere (curve shape, busduct and raceway boxes) still apply to a
                // bend that is only partly built.
                double angle = 90d;
                ChainedItem item1 = this.GetChainedItem(1);
                ChainedItem item2 = this.GetChainedItem(2);
                if ((item1 != null) && (item2 != null))
                {
                    angle = 180d - item1.Vector.Angle(item2.Vector);
                }

                // GC.KeepAlive keeps this instance reachable until the value has been computed;
                // the same call closes most members below.
                GC.KeepAlive(this);
                return angle;
            }
        }

        /// <summary>
        /// 曲がりの形状を取得または、設定する
        /// </summary>
        public CurveShapes CurveShape
        {
            get
            {
                CurveShapes value;
                // The curve shape is kept as text under the parts system data key 分岐形状 and is
                // mapped back to the enum here.
                string text = this.GetPartsSystemData("分岐形状");
                // RR is the result for missing or unknown text and for any bend whose angle is not
                // near 90°, so a 45° bend reports RR even if LL was stored earlier.
                value = CurveShapes.RR;
                if (this.RackAngle.IsNearValue(90d))
                {
                    if (text == "RR")
                    {
                        value = CurveShapes.RR;
                    }
                    else if (text == "RL")
                    {
                        value = CurveShapes.RL;
                    }
                    else if (text == "LL")
                    {
                        value = CurveShapes.LL;
                    }
                }

                GC.KeepAlive(this);
                return value;
            }

            set
            {
                // Bends that are not near 90° are forced to RR before the comparison, so assigning
                // LL to a 60° bend is handled as assigning RR.
                if (this.RackAngle.IsNearValue(90d))
                {
                }
                else
                {
                    value = CurveShapes.RR;
                }

                // The value is compared against the getter, so nothing is backed up or rewritten
                // when the effective shape already matches. Text is written only for RR, RL and
                // LL.
                if (this.CurveShape != value)
                {
                    // Backup runs before the parts data changes, so the earlier shape is saved
                    // before anything is modified.
                    this.Backup();
                    if (value == CurveShapes.RR)
                    {
                        this.SetPartsSystemData("分岐形状", "RR");
                    }
                    else if (value == CurveShapes.RL)
                    {
                        this.SetPartsSystemData("分岐形状", "RL");
                    }
                    else if (value == CurveShapes.LL)
                    {
                        this.SetPartsSystemData("分岐形状", "LL");
                    }

                    // The connectors are rebuilt after the text changes because SetChainedItem
                    // gives LL a different arm length from RR and RL, so the connector points must
                    // follow the new shape.
                    this.ReSetChainedItem();
                }
            }
        }

        /// <summary>
        /// 分岐形状にしめす進行方向
        /// </summary>
        public ShowVectors ShowVector
        {
            get
            {
                // The direction is recomputed from the live connectors on every read; if either
                // connector is missing it falls back to Horizontal.
                var item1 = this.GetChainedItem(1);
                var item2 = this.GetChainedItem(2);
                if ((item1 != null) && (item2 != null))
                {
                    return this.GetShowVector(item1, item2);
                }

                return ShowVectors.Horizontal;
            }
        }

        /// <summary>
        /// 桁の上下反転が可能かどうかを取得する
        /// </summary>
        public override bool CanElRackBendInvertGirderPosition
        {
            get
            {
                // Only Rack and Clamp bends that turn sideways allow the girder to be flipped;
                // vertical bends and every other show type return false.
                if ((this.ShowType == ShowTypes.Rack) || (this.ShowType == ShowTypes.Clamp))
                {
                    if (this.ShowVector == ShowVectors.Horizontal)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// 桁段差設定を考慮してベース位置の高さを変更した場合の基準高さ(上)
        /// 機器配線ルート自動配置で障害物とみなす高さの計算などに使う
        /// </summary>
        public override double TopHeight
        {
            get
            {
                // Starts from BasePoint.Z and refines it only when both connectors exist and
                // connector 1's size is a rectangular duct type; otherwise the base height is
                // returned unchanged.
                var basePoint = this.BasePoint;
                double topHeight = basePoint.Z;

                // エラーをフォローしておく
                var item1 = this.items[1];
                var item2 = this.items[2];
                if ((item1 != null) && (item2 != null) && (item1.Size.IsRectDuctType()))
                {
                    var normal = this.Normal;
                    // A bend lying flat (Normal parallel to Z) has its top half the rack height
                    // above the base point; base Z 3000 and RackHeight 70 give 3035.
                    if (Point.IsParallel(Point.ZVector, normal))
                    {
                        topHeight = (this.RackHeight * 0.5) + basePoint.Z;
                    }
                    else
                    {
                        var z1 = Math.Abs(item1.Vector.Z);
                        var z2 = Math.Abs(item2.Vector.Z);
                        // For a tilted bend, the connector whose outward vector is closer to
                        // horizontal (smaller absolute Z, with ties going to connector 2) supplies
                        // the cross-section frame.
                        var item = z1 < z2 ? item1 : item2;
                        var xVector = item.YVector;
                        var absNz = Math.Abs(item.Normal.Z);
                        // When that connector's Normal is steeper than its YVector, the top is
                        // found along Normal using the height; otherwise it is found along YVector
                        // using the width.
                        if (Math.Abs(xVector.Z) < absNz)
                        {
                            // The sign makes the half-height offset point upward. With Normal.Z =
                            // -0.8 the factor is -0.5, so the offset adds 0.4 times RackHeight to
                            // the connector point's Z.
                            var a = item.Normal.Z < 0 ? -0.5 : 0.5;
                            var offset = item.Normal * this.RackHeight * a;
                            var p = item.Point + offset;
                            topHeight = p.Z;
                        }
                        else
                        {
                            var yVector = item.YVector;
                            // The same rule along YVector uses half of RackWidth and picks
                            // whichever sign gives the higher edge.
                            var a = yVector.Z < 0 ? -0.5 : 0.5;
                            var offset = item.YVector * this.RackWidth * a;
                            var p = item.Point + offset;
                            topHeight = p.Z;
                        }
                    }
                }

                GC.KeepAlive(this);
                return topHeight;
            }
        }

        /// <summary>
        /// 桁段差設定を考慮してベース位置の高さを変更した場合の基準高さ(下)
        /// 機器配線ルート自動配置、ケーブル敷設支障チェック、で使う
        /// </summary>
        public override double BottomHeight
        {
            get
            {
                // Mirrors TopHeight with every sign reversed, so it returns the lowest edge of the
                // same cross-section. The base height is kept when a connector is missing or the
                // size is not a rectangular duct type.
                var basePoint = this.BasePoint;
                double bottomHeight = basePoint.Z;

                // エラーをフォローしておく
                var item1 = this.items[1];
                var item2 = this.items[2];
                if ((item1 != null) && (item2 != null) && (item1.Size.IsRectDuctType()))
                {
                    var normal = this.Normal;
                    if (Point.IsParallel(Point.ZVector, normal))
                    {
                        // A flat bend's bottom is half the height below the base; base Z 3000 and
                        // RackHeight 70 give 2965.
                        bottomHeight = basePoint.Z - (this.RackHeight * 0.5);
                    }
                    else
                    {
                        var z1 = Math.Abs(item1.Vector.Z);
                        var z2 = Math.Abs(item2.Vector.Z);
                        var item = z1 < z2 ? item1 : item2;
                        var xVector = item.YVector;
                        var absNz = Math.Abs(item.Normal.Z);
                        if (Math.Abs(xVector.Z) < absNz)
                        {
                            // The factor signs are the reverse of TopHeight's, so the offset
                            // points downward whichever way the connector's Normal faces.
                            var a = item.Normal.Z < 0 ? 0.5 : -0.5;
                            var offset = item.Normal * this.RackHeight * a;
                            var p = item.Point + offset;
                            bottomHeight = p.Z;
                        }
                        else
                        {
                            var yVector = item.YVector;
                            var a = yVector.Z < 0 ? 0.5 : -0.5;
                            var offset = item.YVector * this.RackWidth * a;
                            var p = item.Point + offset;
                            bottomHeight = p.Z;
                        }
                    }
                }

                GC.KeepAlive(this);
                return bottomHeight;
            }
        }

        /// <summary>
        /// 桁カバータイプを設定/取得する。
        /// </summary>
        public override RackCoverTypes RackCoverType
        {
            get
            {
                return base.RackCoverType;
            }

            set
            {
                // A Roof cover is turned into Plane on Rack bends that turn vertically; Clamp
                // bends and horizontal racks keep whatever type is requested.
                if ((value == RackCoverTypes.Roof) && (this.ShowType == ShowTypes.Rack))
                {
                    if (this.ShowVector == ShowVectors.Horizontal)
                    {
                    }
                    else
                    {
                        value = RackCoverTypes.Plane;
                    }
                }

                base.RackCoverType = value;
            }
        }

        public virtual Point DordeNoBasePoint
        {
            get
            {
                // When IsExternal is set, ExternalBasePoint is added to BasePoint; otherwise
                // BasePoint is returned as is.
                Point basePoint;
                if (this.IsExternal)
                {
                    var external = this.ExternalBasePoint;
                    basePoint = this.BasePoint + external;
                }
                else
                {
                    basePoint = this.BasePoint;
                }

                return basePoint;
            }
        }
        #endregion


        /// <summary>
        /// DordeNoに情報出力を指定する。
        /// </summary>
        /// <param name="type">出力形式Type</param>
        /// <param name="exportCurrentLayout">エクスポートカレントレイアウト</param>
        /// <param name="exportCurrentViewport">エクスポートカレントビューポート</param>
        /// <returns>出力対象文字配列(1件分)</returns>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
        {
            // Only ExportObjectData produces a row; every other export type gets null.
            switch (type)
            {
                case IDordeNoExport.DordeNoExportType.ExportObjectData:
                    // The row has ten slots. Only slot 0 (GUID), slot 1 (Appellation), slot 3
                    // (purpose name, empty without a purpose) and slot 4 (floor name) are
                    // assigned; the rest stay null.
                    string[] values = new string[10];
                    values[0] = this.GUID;
                    values[1] = this.Appellation;
                    var purpose = this.GetPurpose();
                    if (purpose != null)
                    {
                        values[3] = purpose.Name;
                    }
                    else
                    {
                        values[3] = string.Empty;
                    }

                    values[4] = this.BaseFloorName;

                    return values;
            }

            return null;
        }

        /// <summary>
        /// プロパティの桁カバータイプの利用を取得する。
        /// </summary>
        public override bool EnablePropertyRackCoverType
        {
            get
            {
                // Cover type is offered as a property only for Rack and Clamp show types, which
                // are also the types whose builders draw covers.
                var use = false;
                if ((this.ShowType == ShowTypes.Rack) || (this.ShowType == ShowTypes.Clamp))
                {
                    use = true;
                }

                return use;
            }
        }
        #region 集計関連
        /// <summary>
        /// 集計関連情報を有効にするかどうかを取得する
        /// </summary>
        public override bool EnableAggregate
        {
            get
            {
                // Every bend takes part in aggregation; filtering by group happens in
                // GetAggregateData.
                return true;
            }
        }

        /// <summary>
        /// 集計情報の取得
        /// </summary>
        /// <returns>集計情報</returns>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // Each bend counts as one piece, so the aggregate value is always 1.0 whatever its
            // size or angle.
            var value1 = 1.0;
            // The group key comes from the entity type. RackElbow and RackFittingElbow share
            // ElRack; any type not listed leaves the key null.
            string groupKey = null;

            // 未特定は拾わない
            if (this.EntityType == "Facility.ElRackBend.RackElbow")
            {
                groupKey = "ElRack";
            }
            else if (this.EntityType == "Facility.ElRackBend.RackFittingElbow")
            {
                groupKey = "ElRack";
            }
            else if (this.EntityType == "Facility.ElRackBend.DuctElbow")
            {
                groupKey = "ElDuct";
            }
            else if (this.EntityType == "Facility.ElRackBend.LacewayElbow")
            {
                groupKey = "ElLaceway";
            }

            // When an aggregate file is given, a bend whose group key the file does not list
            // produces no row. With no file, every bend produces a row.
            if (aggregateFile != null)
            {
                if (!aggregateFile.ContainsGroupKey(groupKey))
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }

            // Returns a one-element array holding an electric row, filled from layer, material,
            // category, size, floor and zone data.
            var builder = new AggregateData[1];
            var electric = new AggregateDataElectric();
            builder[0] = electric;
            electric.AssortGroup = this.GetAggregateGroupName("Electric", groupKey);
            // A missing layer gives an empty layer name, and the row is still produced.
            var layer = this.FindLayer(this.LayerID);
            var layerName = string.Empty;
            if (layer != null)
            {
                layerName = layer.Name;
            }

            electric.Layer = layerName;
            electric.GroupKey = groupKey;
            electric.WiringMaterial = this.GetPropertyValue("拾い集計_材料");
            electric.ItemCategory = this.GetAggregateItemCategory();
            electric.ElectricMaterial = this.GetAggregateElectricMaterial();
            electric.SizeElectric = this.FormatedSize;
            electric.Floor = this.BaseFloorAggregate;

            // Zone custom properties are written into the same row before the count is set.
            this.SetAggregateCustomPropertyZoneData(arg, electric);

            electric.Value = value1;
            GC.KeepAlive(this);
            return builder;
        }

        #endregion

        #region 入り隠れ線関連
        /// <summary>
        /// 自身を他のオブジェクトにコピーする。
        /// </summary>
        /// <returns>複製されたオブジェクト</returns>
        public override DbEntity Clone()
        {
            // Creates a new bend and copies this one's state into it through Copy.
            var result = new ElRackBend();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// エンティティを表すプリミティブ群(エンティティの形状を特定するための品名部品情報、中心線、配線情報、ノード情報などは含まない)
        /// </summary>
        /// <returns>プリミティブ群</returns>
        public override Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // Real geometry is built only when the parts item has parts or property data, both
            // connectors exist and IsQuestionParts does not flag them. Every other case falls
            // through to the question-mark placeholder at the end.
            var partsitem = this.GetPartsItem();
            if (partsitem != null)
            {
                if (partsitem.Parts.Count != 0 || !partsitem.IsEmptyPropertyDatas())
                {
                    var item1 = this.items[1];
                    var item2 = this.items[2];
                    if ((item1 != null) && (item2 != null))
                    {
                        var chains = new ChainedItem[2]
                        {
                                item1,
                                item2
                        };

                        // IsQuestionParts also flags bends that turn more than 100°, so those are
                        // drawn as placeholders rather than as shapes.
                        if (this.IsQuestionParts(chains))
                        {
                            return this.GetQuestionPrimitives(drawingSurface);
                        }
                        else
                        {
                            Primitives primitives = null;
                            // On interference surfaces, Rack and Clamp use the simplified solids
                            // from the interference builders. Busduct, Duct and Laceway use the
                            // same solid on every surface.
                            switch (this.ShowType)
                            {
                                case ShowTypes.Rack:
                                    if (drawingSurface.Type == DrawingSurfaceType.Interference)
                                    {
                                        primitives = this.GetPrimitivesInterferenceRack();
                                    }
                                    else
                                    {
                                        primitives = this.GetPrimitivesRack(drawingSurface, false);
                                    }

                                    break;
                                case ShowTypes.Clamp:
                                    if (drawingSurface.Type == DrawingSurfaceType.Interference)
                                    {
                                        primitives = this.GetPrimitivesInterferenceClamp();
                                    }
                                    else
                                    {
                                        primitives = this.GetPrimitivesClamp(drawingSurface, false);
                                    }

                                    break;
                                case ShowTypes.Busduct:
                                    primitives = this.GetPrimitivesBusduct();
                                    break;
                                case ShowTypes.Duct:
                                    primitives = this.GetPrimitivesDuct();
                                    break;
                                case ShowTypes.Laceway:
                                    primitives = this.GetPrimitivesLaceway();
                                    break;
                            }

                            // If a builder returns null (for example the busduct builder for a
                            // bend not near 90°), the placeholder is drawn as well.
                            if (primitives == null)
                            {
                                return this.GetQuestionPrimitives(drawingSurface);
                            }

                            // デバッグ用に干渉領域を表示しておく。
                            if (Application.Debug && Application.GetDebug("DebugUser"))
                            {
                                // In debug mode with the DebugUser flag, the interference solids
                                // are added to ordinary views in pen colour 3, so the clearance
                                // volume can be compared with the drawn shape.
                                if (drawingSurface.Type != DrawingSurfaceType.Interference)
                                {
                                    var interfItem = this.GetInterferenceItem(null, false, false);
                                    if (interfItem != null)
                                    {
                                        foreach (var pry in interfItem.Primitives)
                                        {
                                            pry.SetPenColor(3); // 緑（PenColor は要素の色番号のプロパティなので番号で指定）
                                            // Keys are built from the current count, for example
                                            // prim12 when 12 primitives already exist, so each
                                            // added solid gets its own key.
                                            var key = "prim" + primitives.Count;
                                            primitives.Add(key, pry);
                                        }
                                    }
                                }
                            }

                            GC.KeepAlive(this);
                            return primitives;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return this.GetQuestionPrimitives(drawingSurface);
        }

        /// <summary>
        /// 非表示エンティティ用プリミティブを取得する。
        /// </summary>
        /// <param name="drawingSurface">描画対象IDrawingSurface</param>
        /// <returns>プリミティブ群</returns>
        public override Primitives GetPrimitivesHiddenEntity(IDrawingSurface drawingSurface)
        {
            // A null surface skips the hide-area test; inside a hide area nothing is drawn at all.
            if (drawingSurface != null)
            {
                // 隠蔽図面の場合は、隠蔽範囲内では何も表示しない。
                if (this.ContainsHideAreas(drawingSurface))
                {
                    return null;
                }
            }

            // Hidden forms exist only for Rack and Clamp and are built with isHidden set to true.
            // Placeholders and every other show type return null here instead of question-mark
            // primitives.
            var partsItem = this.GetPartsItem();
            if (partsItem != null)
            {
                if (partsItem.Parts.Count != 0 || !partsItem.IsEmptyPropertyDatas())
                {
                    var item1 = this.items[1];
                    var item2 = this.items[2];
                    if ((item1 != null) && (item2 != null))
                    {
                        var chains = new ChainedItem[2]
                        {
                            item1,
                            item2
                        };

                        if (this.IsQuestionParts(chains))
                        {
                            return null;
                        }
                        else
                        {
                            switch (this.ShowType)
                            {
                                case ShowTypes.Rack:
                                    return this.GetPrimitivesRack(drawingSurface, true);
                                case ShowTypes.Clamp:
                                    return this.GetPrimitivesClamp(drawingSurface, true);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return null;
        }
        #endregion

        #region エレメントのパラメータ

        /// <summary>
        /// チェインアイテムの点情報から表示の向きを取得する
        /// </summary>
        private ShowVectors GetShowVector(ChainedItem item1, ChainedItem item2)
        {
            // A bend counts as vertical when either connector's size has Value1 smaller than
            // Value2. SetSpotPartsParameters stores the width in Value1 and the height in Value2,
            // so the default 300 by 70 section turns sideways.
            if (item1 != null && item2 != null)
            {
                if (item1.Size.Value1 < item1.Size.Value2 || item2.Size.Value1 < item2.Size.Value2)
                {
                    // The sum of the two outward vectors points to the outside of the turn, and
                    // the sign of its Z picks the direction. For example (1,0,0) + (0,0,1) has Z =
                    // 1 and gives Upper; a sum whose Z is zero or negative gives Down.
                    var normal = item1.Vector + item2.Vector;
                    if (normal.Z > 0)
                    {
                        GC.KeepAlive(this);
                        return ShowVectors.Upper;
                    }

                    return ShowVectors.Down;
                }
            }

            return ShowVectors.Horizontal;
        }

        public override bool SetParameter(string name, string value)
        {
            // 分岐形状 goes through the CurveShape setter, so the 90° rule and the connector rebuild
            // apply. Any value other than RR, RL or LL is ignored but still returns true.
            if (name == "分岐形状")
            {
                if (value == "RR")
                {
                    this.CurveShape = CurveShapes.RR;
                }
                else if (value == "RL")
                {
                    this.CurveShape = CurveShapes.RL;
                }
                else if (value == "LL")
                {
                    this.CurveShape = CurveShapes.LL;
                }
            }
            else
            {
                // Every other parameter is passed to the base class, and a false result from it is
                // returned as false.
                if (!base.SetParameter(name, value))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// プロパティID一覧を取得する
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Starts from the base list and removes the properties that have no effect on this
            // bend's shape.
            var ret = base.GetPropertyIDs(arg);

            if (this.ShowType == ShowTypes.Rack)
            {
                // LL bends have no straight part, so the straight-length property is removed.
                if (this.CurveShape == CurveShapes.LL)
                {
                    ret.Remove("Parts.直部長さ");
                }

                // Horizontal racks not near 90° always use RR, so the shape choice is hidden;
                // vertical racks keep it in the list.
                if (!this.RackAngle.IsNearValue(90d))
                {
                    if (this.ShowVector == ShowVectors.Horizontal)
                    {
                        ret.Remove("Parts.分岐形状");
                    }
                }
            }
            else if (this.ShowType == ShowTypes.Clamp)
            {
                // Clamp bends use none of radius, straight length or curve shape, so all three are
                // removed.
                ret.Remove("Parts.半径");
                ret.Remove("Parts.直部長さ");
                ret.Remove("Parts.分岐形状");
            }

            GC.KeepAlive(this);
            // External parts properties are merged in last, after the removals, so the removals do
            // not apply to them.
            return this.UnionExternalPartsPropertyIDs(ret);
        }

        /// <summary>
        /// プロパティの状態情報を取得
        /// </summary>
        /// <param name="propertyID">プロパティ</param>
        /// <returns>プロパティの状態情報</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            var state = base.GetPropertyState(propertyID);

            if (state == PropertyState.Normal)
            {
                if (this.ShowType == ShowTypes.Rack)
                {
                    if (propertyID == "Parts.直部長さ")
                    {
                        if (this.CurveShape == CurveShapes.LL)
                        {
                            state = PropertyState.Normal;
                        }
                    }

                    if (propertyID == "Parts.分岐形状")
                    {
                        if (this.RackAngle.IsNearValue(90d))
                        {
                        }
                        else
                        {
                            if (this.ShowVector == ShowVectors.Horizontal)
                            {
                                state = PropertyState.Normal;
                            }
                        }
                    }
                }
                else if (this.ShowType == ShowTypes.Clamp)
                {
                    if (propertyID == "Parts.半径" || propertyID == "Parts.直部長さ" || propertyID == "Parts.分岐形状")
                    {
                        state = PropertyState.Normal;
                    }
                }
            }
            else if (state == PropertyState.ReadOnly)
            {
                // Parts. properties that the base marks read-only take their state from the
                // external parts data, with ReadOnly passed as the fallback.
                if (propertyID.StartsWith("Parts."))
                {
                    state = this.GetExternalPartsPropertyState(propertyID, PropertyState.ReadOnly);
                }
            }

            return state;
        }

        /// <summary>
        /// 接続口アイテムをいったん削除し、設定する。
        /// </summary>
        /// <param name="chains">接続口アイテム</param>
        public override void SetChainedItem(ChainedItems chains)
        {
            // Backs up the bend and then drops the current connectors. If the incoming list does
            // not hold exactly two, the bend is left with no connectors and only a debug message
            // is logged.
            this.Backup();
            this.items = new ChainedItems();

            if (chains.Count == 2)
            {
                double length;
                // MakeChainedItem builds local connectors 1 and 2 from the incoming list.
                var chain1 = this.MakeChainedItem(chains, 1);
                var chain2 = this.MakeChainedItem(chains, 2);

                // Placeholder bends keep their incoming points and get an arm length of zero.
                if (IsQuestionParts(chain1, chain2))
                {
                    chain1.Length = 0;
                    chain2.Length = 0;
                }
                else
                {
                    // Both connectors start at connector 1's point (the corner) and take connector
                    // 1's size, so the two arms always have the same section.
                    chain2.Point = chain1.Point;
                    chain2.Size.Copy(chain1.Size);

                    // theta is the bend angle, worked out as in RackAngle; outward vectors 90°
                    // apart give theta = 90.
                    var radTheta = chain1.Vector.Angle(chain2.Vector);
                    double theta = 180.0d - radTheta;

                    var calcVector = this.GetShowVector(chain1, chain2);
                    // length starts as the section width (Value1) and is then replaced, per show
                    // type, by the arm length from the corner to each connector.
                    length = chain1.Size.Value1;

                    switch (this.ShowType)
                    {
                        case ShowTypes.Rack:
                            // Vertical racks, and horizontal racks not near 90°, are forced to RR,
                            // so only right-angle horizontal racks can keep RL or LL.
                            if (calcVector != ShowVectors.Horizontal)
                            {
                                this.CurveShape = CurveShapes.RR;
                            }
                            else
                            {
                                if (!theta.IsNearValue(90.0d))
                                {
                                    this.CurveShape = CurveShapes.RR;
                                }
                            }

                            if (this.CurveShape == CurveShapes.LL)
                            {
                                // An LL arm runs from the corner to the far side: the radius plus
                                // half the width, so radius 300 and width 300 give 450.
                                length = this.RackRadius + (length * 0.5);
                            }
                            else
                            {
                                // RR and RL arms are (radius + half the width) times tan(theta/2),
                                // plus the straight length. With radius 300, width 300, theta 90
                                // and straight length 100: 450 × tan 45° = 450, plus 100 gives
                                // 550. At theta 60 it is 450 × 0.577 + 100, about 360.
                                length = this.RackRadius + (length * 0.5);
                                length = Math.Tan(Angle.ToRadian(theta * 0.5)) * length;
                                length = this.RackStraightLength + length;
                            }

                            break;
                        case ShowTypes.Clamp:
                            if (calcVector == ShowVectors.Horizontal)
                            {
                                // A horizontal clamp arm works out to BeamWidth/2 + ((width −
                                // BeamWidth)/2)·tan(theta/2), reached through eat =
                                // (BeamWidth/2)/tan(theta/2). With BeamWidth 20 and width 300,
                                // theta 90 gives 150 and theta 60 gives about 90.8.
                                var planeLen = this.BeamWidth * 0.5;
                                var rad = planeLen / Math.Tan(Angle.ToRadian(theta * 0.5));
                                var rate = (((length - this.BeamWidth) * 0.5) + rad) / rad;
                                length = (this.BeamWidth * 0.5) * rate;
                            }
                            else
                            {
                                // Vertical clamps, busducts and raceways use half the width as the
                                // arm.
                                length = length * 0.5;
                            }

                            break;
                        case ShowTypes.Busduct:
                        case ShowTypes.Laceway:
                            length = length * 0.5;
                            break;
                        case ShowTypes.Duct:
                            // A duct arm is the straight length plus half the width times
                            // tan(theta/2); width 300, theta 90 and straight length 100 give 250.
                            var subLen = Math.Tan(Angle.ToRadian(theta * 0.5)) * (length * 0.5);
                            length = this.RackStraightLength + subLen;
                            break;
                    }

                    // Each connector is moved out from the corner along its own outward vector by
                    // the arm length, for example 550 along +X and 550 along +Y in the RR example.
                    chain1.Length = length;
                    chain2.Length = length;

                    var vector1 = chain1.Vector * length;
                    chain1.Point += vector1;

                    var vector2 = chain2.Vector * length;
                    chain2.Point += vector2;
                }

                this.items.Add(chain1);
                this.items.Add(chain2);
            }
            else
            {
                Application.Message.Debug("ElRackBendのチェインアイテム設定がおかしい");
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 基準点などの検知点を作成する
        /// </summary>
        /// <param name="drawingSurface">描画環境</param>
        /// <returns>検索用の点情報</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Snap points exist only on 3D surfaces; every other surface type returns null.
            switch (drawingSurface.Type)
            {
                case DrawingSurfaceType.ThreeDimension:
                    break;
                default:
                    GC.KeepAlive(this);
                    return null;
            }

            // The base points come first; the focal points below are added only when both
            // connectors exist.
            var searchPoints = base.CreateSearchPoints(drawingSurface);

            if (this.ChainedItems.ContainsKey(1) && this.ChainedItems.ContainsKey(2))
            {
                // Each side direction starts as its connector's YVector.
                var vector1 = this.GetChainedItem(1).YVector;
                var vector2 = this.GetChainedItem(2).YVector;

                {
                    var line = ValleLia.Math.Line.Empty;
                    // If the YVector lines through the two connector points meet, each side
                    // direction is replaced by the unit vector from the crossing (S for connector
                    // 1, E for connector 2) toward its connector. Both directions then point away
                    // from the same corner.
                    if (ValleLia.Math.Line.GetCrossPoint(this.GetChainedItem(1).Point, this.GetChainedItem(1).Point + this.GetChainedItem(1).YVector, this.GetChainedItem(2).Point, this.GetChainedItem(2).Point + this.GetChainedItem(2).YVector, ref line))
                    {
                        vector1 = this.GetChainedItem(1).Point - line.S;
                        vector1 = vector1.UnitVector();

                        vector2 = this.GetChainedItem(2).Point - line.E;
                        vector2 = vector2.UnitVector();
                    }
                }

                var startPoints = new PointArray();
                var endPoints = new PointArray();
                // Each connector gets two corner points on that side: Point + side·(Value1/2),
                // minus and then plus Normal·(Value2/2). Index 0 is the corner on the −Normal side
                // and index 1 the one on the +Normal side.
                var pos = vector1 * this.GetChainedItem(1).Size.Value1 * (0.5);
                var normalWork = this.Normal * this.GetChainedItem(1).Size.Value2 * (0.5);
                var point = (this.GetChainedItem(1).Point - normalWork) + pos;
                startPoints.Add(point);

                pos = vector1 * this.GetChainedItem(1).Size.Value1 * (0.5);
                normalWork = this.Normal * this.GetChainedItem(1).Size.Value2 * (0.5);
                point = this.GetChainedItem(1).Point + normalWork + pos;
                startPoints.Add(point);

                pos = vector2 * this.GetChainedItem(2).Size.Value1 * (0.5);
                normalWork = this.Normal * this.GetChainedItem(2).Size.Value2 * (0.5);
                point = (this.GetChainedItem(2).Point - normalWork) + pos;
                endPoints.Add(point);

                pos = vector2 * this.GetChainedItem(2).Size.Value1 * (0.5);
                normalWork = this.Normal * this.GetChainedItem(2).Size.Value2 * (0.5);
                point = this.GetChainedItem(2).Point + normalWork + pos;
                endPoints.Add(point);

                // For each matching pair of corners, lines along the connectors' YVector are
                // intersected, and then lines along their outward Vector.
                for (var i = 0; i < 2; ++i)
                {
                    // 交点
                    var p1 = startPoints[i];
                    var p2 = startPoints[i] + this.GetChainedItem(1).YVector;
                    var e1 = endPoints[i];
                    var e2 = endPoints[i] + this.GetChainedItem(2).YVector;

                    var line = ValleLia.Math.Line.Empty;
                    if (ValleLia.Math.Line.GetCrossPoint(p1, p2, e1, e2, ref line))
                    {
                        // A point is added only when the crossing result's length is below 0.001,
                        // meaning the lines really meet; lines that pass without meeting add
                        // nothing.
                        if (line.Length() < 0.001)
                        {
                            // FocalPoint0 and FocalPoint1 are where the side-direction lines
                            // cross.
                            searchPoints.AddPoint("FocalPoint" + i, line.S, drawingSurface);
                        }
                    }

                    p1 = startPoints[i];
                    p2 = startPoints[i] + this.GetChainedItem(1).Vector;
                    e1 = endPoints[i];
                    e2 = endPoints[i] + this.GetChainedItem(2).Vector;

                    if (ValleLia.Math.Line.GetCrossPoint(p1, p2, e1, e2, ref line))
                    {
                        if (line.Length() < 0.001)
                        {
                            // OutFocalPoint0 and OutFocalPoint1 are where the outward-vector lines
                            // from the same corners cross.
                            searchPoints.AddPoint("OutFocalPoint" + i, line.S, drawingSurface);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return searchPoints;
        }

        /// <summary>
        /// パーツタイプの設計部材デフォルトデータをセットする。
        /// </summary>
        /// <param name="params"></param>
        /// <param name="isSetSize">サイズの設定も行うかどうか</param>
        public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
        {
            // The base defaults are applied first; then H, W and 角度 default to 70, 300 and 90.
            base.SetSpotPartsParameters(@params, isSetSize);

            var h = @params.GetDouble("H", 70.0f);
            var w = @params.GetDouble("W", 300.0f);
            // A bend with no connectors gets a new pair built from PartsAlignmentInfo. An existing
            // bend is only resized when isSetSize is true, and its angle is left as it is.
            if (this.ChainedItems.Count == 0)
            {
                var chainedItems = new ChainedItems();
                var degree = @params.GetDouble("角度", 90.0f);

                var item1 = new ChainedItem();
                item1.Size = new Size();
                item1.Size.Category = this.GetPartsSystemData("接続口種類");
                item1.Size.Value1 = w;
                item1.Size.Value2 = h;
                // Connector 1 points against the alignment vector and sits at the alignment point,
                // with width in Value1 and height in Value2.
                item1.Vector = -this.PartsAlignmentInfo.Vector;
                item1.Normal = this.PartsAlignmentInfo.Normal;
                item1.No = 1;
                item1.Point = this.PartsAlignmentInfo.Point;
                item1.ConnectEnd = true;
                var item2 = new ChainedItem();
                // Connector 2 starts as a copy of connector 1 and is turned about its normal by 角度
                // − 180. The outward vectors end up 180 − 角度 apart, so RackAngle equals 角度: 90
                // gives a −90° turn and a right-angle bend, and 60 gives −120° and a 60° bend.
                item2.Copy(item1);

                var matrix1 = Matrix.RotationV(item2.Normal, degree - 180.0d);
                var vector1 = item2.Vector * matrix1;
                item2.Vector = vector1;
                item2.No = 2;
                chainedItems.Add(item1);
                chainedItems.Add(item2);

                // SetChainedItem then moves both connectors out from the corner to their arm
                // lengths.
                this.SetChainedItem(chainedItems);
            }
            else
            {
                if (isSetSize)
                {
                    // An existing bend keeps its geometry and only takes the new width and height,
                    // followed by SetNextRouteSize.
                    this.RackWidth = w;
                    this.RackHeight = h;
                    this.SetNextRouteSize();
                }
            }
        }

        #region 集計
        public override int GetElRackChainedCount()
        {
            // A bend always reports two chained connectors for aggregation.
            return 2;
        }
        #endregion

        public override bool IsNearShape(Entity entity)
        {
            // Two bends match only when the other entity is also an ElRackBend, the base
            // comparison passes, and width, height, direction and angle all agree within
            // tolerance.
            var bend = entity as ElRackBend;
            if (bend == null)
            {
                return false;
            }

            if (!base.IsNearShape(entity))
            {
                return false;
            }

            if (!this.RackWidth.IsNearValue(bend.RackWidth))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!this.RackHeight.IsNearValue(bend.RackHeight))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (ShowVector != bend.ShowVector)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!this.RackAngle.IsNearValue(bend.RackAngle))
            {
                GC.KeepAlive(this);
                return false;
            }

            // Rack elbows also compare the radius. LL elbows compare the curve shape but not the
            // straight length, because LL has no straight part.
            if (this.EntityType == "Facility.ElRackBend.RackElbow")
            {
                if (this.CurveShape == CurveShapes.LL)
                {
                    if (this.CurveShape != bend.CurveShape)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                else
                {
                    // Other rack elbows compare the shape only at 90° or when vertical; horizontal
                    // ones not near 90° always read RR, so the check would add nothing.
                    if (RackAngle.IsNearValue(90) || ShowVector != ShowVectors.Horizontal)
                    {
                        if (this.CurveShape != bend.CurveShape)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }

                    if (!this.RackStraightLength.IsNearValue(bend.RackStraightLength))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }

                if (!this.RackRadius.IsNearValue(bend.RackRadius))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else
            {
                // Other entity types compare the straight length, except fitting elbows, which
                // have no checks beyond the common ones.
                if (EntityType != "Facility.ElRackBend.RackFittingElbow")
                {
                    if (!this.RackStraightLength.IsNearValue(bend.RackStraightLength))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }

            return true;
        }


        #region プリミティブ関連
        /// <summary>
        /// このビューポートでの詳細表示レベルを取得する。
        /// </summary>
        private FacilityEntity.DisplayLevelFlag GetDisplayLevel(uint viewportID)
        {
            // Thin wrapper that returns get_DisplayLevel for the viewport.
            return this.get_DisplayLevel(viewportID);
        }

        /// <summary>
        /// Isometric views always use the Normal level; other views use the viewport's display
        /// level. Horizontal racks pick a builder by CurveShape, and vertical ones share a single
        /// builder.
        /// </summary>
        private Primitives GetPrimitivesRack(IDrawingSurface drawingSurface, bool isHidden)
        {
            FacilityEntity.DisplayLevelFlag level;
            Primitives primitives = null;
            ShowVectors vector = this.ShowVector;

            if (drawingSurface.Type == DrawingSurfaceType.IsometricView)
            {
                level = FacilityEntity.DisplayLevelFlag.Normal;
            }
            else
            {
                level = this.GetDisplayLevel(drawingSurface.ViewportID);
            }

            if (vector == ShowVectors.Horizontal)
            {
                if (this.CurveShape == CurveShapes.RR)
                {
                    primitives = this.GetPrimitivesRackHorizontalRR(drawingSurface, level, isHidden);
                }
                else if (this.CurveShape == CurveShapes.LL)
                {
                    primitives = this.GetPrimitivesRackHorizontalLL(drawingSurface, level, isHidden);
                }
                else if (this.CurveShape == CurveShapes.RL)
                {
                    primitives = this.GetPrimitivesRackHorizontalRL(drawingSurface, level, isHidden);
                }
            }
            else
            {
                primitives = this.GetPrimitivesRackVertical(drawingSurface, level, isHidden);
            }

            return primitives;
        }

        /// <summary>
        /// Builds the RR rack: two side beams swept through RackAngle with a straight run of
        /// RackStraightLength at both ends, a filler plate for hidden or simplified forms, child
        /// beams across the width, and a cover when one is set.
        /// </summary>
        private Primitives GetPrimitivesRackHorizontalRR(IDrawingSurface drawingSurface, DisplayLevelFlag displayLevel, bool isHidden)
        {
            // cube2 is connector 1; the sweep starts there, and Vector, YVector and Normal give
            // its frame.
            var cube2 = this.items[1];
            var cube3 = this.items[2];

            var primitives = new Primitives();

            var beamWidth = this.BeamWidth;
            // Below the Normal level the side beams have zero width and so become surfaces.
            if (displayLevel != DisplayLevelFlag.Normal)
            {
                beamWidth = 0.0d;
            }

            {
                // 曲がり部位
                var bend1 = new CubeBend();
                bend1.ShapeOfLower.Center = cube2.Point;
                bend1.ShapeOfLower.Normal = this.Vector;
                bend1.ShapeOfLower.Vector = -this.YVector;
                // The beams sit ±(RackWidth − beamWidth)/2 from the centreline. bendL on −YVector
                // is the outer beam, with deflection RackRadius + RackWidth − beamWidth/2; bendR
                // on +YVector is the inner one, with RackRadius + beamWidth/2. Radius 300, width
                // 300 and beam 20 give 590 and 310.
                bend1.ShapeOfLower.Center -= this.YVector * ((this.RackWidth - beamWidth) * 0.5);
                bend1.StraightOfLower = this.RackStraightLength;
                bend1.StraightOfUpper = this.RackStraightLength;
                var defw1 = beamWidth * 0.5;
                bend1.Deflection = this.RackRadius + (this.RackWidth - defw1);
                bend1.Theta = this.RackAngle;
                bend1.ShapeOfLower.Height = this.RackHeight;
                bend1.ShapeOfLower.Width = beamWidth;
                primitives.Add("bendL", bend1);

                var bend2 = new CubeBend();
                bend2.ShapeOfLower.Center = cube2.Point;
                bend2.ShapeOfLower.Normal = this.Vector;
                bend2.ShapeOfLower.Vector = -this.YVector;
                bend2.ShapeOfLower.Center += this.YVector * ((this.RackWidth - beamWidth) * 0.5);
                bend2.StraightOfLower = this.RackStraightLength;
                bend2.StraightOfUpper = this.RackStraightLength;
                bend2.Deflection = this.RackRadius + defw1;
                bend2.Theta = this.RackAngle;
                bend2.ShapeOfLower.Height = this.RackHeight;
                bend2.ShapeOfLower.Width = beamWidth;
                primitives.Add("bendR", bend2);
            }

            // invert, which comes from the girder setting and from whether Normal points up, moves
            // the child beams and the filler to the −Normal face.
            var invert = this.InvertGirderPositionElRack((this.Normal.Z > 0.0d) ? true : false);
            // Hidden forms and simplified levels add bendC, a full-width plate on the child-beam
            // face. It is ChildBeamHeight thick when hidden at the Normal level and zero thick
            // otherwise.
            if (isHidden || displayLevel != DisplayLevelFlag.Normal)
            {
                var height1 = 0.0d;
                if (isHidden && displayLevel == DisplayLevelFlag.Normal)
                {
                    height1 = this.ChildBeamHeight;
                }

                var bend3 = new CubeBend();
                bend3.ShapeOfLower.Center = cube2.Point;
                if (invert)
                {
                    // The plate centre sits RackHeight/2 − thickness/2 from the centreline, so its
                    // outer face lines up with the rack edge.
                    bend3.ShapeOfLower.Center -= this.Normal * ((this.RackHeight * 0.5) - (height1 * 0.5));
                }
                else
                {
                    bend3.ShapeOfLower.Center += this.Normal * ((this.RackHeight * 0.5) - (height1 * 0.5));
                }

                bend3.ShapeOfLower.Normal = this.Vector;
                bend3.ShapeOfLower.Vector = -this.YVector;
                bend3.StraightOfLower = this.RackStraightLength;
                bend3.StraightOfUpper = this.RackStraightLength;
                var defw2 = this.RackWidth * 0.5;
                bend3.Deflection = this.RackRadius + defw2;
                bend3.Theta = this.RackAngle;
                bend3.ShapeOfLower.Height = height1;
                bend3.ShapeOfLower.Width = this.RackWidth;
                primitives.Add("bendC", bend3);

                if (displayLevel != DisplayLevelFlag.Normal)
                {
                    beamWidth = 0.0d;
                }
            }

            // Unless the level is MoreSimple, child beams are placed around the bend; MoreSimple
            // draws two edge lines instead.
            if (displayLevel != DisplayLevelFlag.MoreSimple)
            {
                var cube6 = new Cube();
                cube6.ShapeOfLower.Normal = this.Normal;
                cube6.ShapeOfLower.Vector = this.YVector;
                // cube6 is the first child beam, at the end of the straight run from connector 1,
                // spanning the width between the side beams.
                var position = (this.Vector * this.RackStraightLength) + cube2.Point;
                cube6.ShapeOfLower.Center = position;
                cube6.ShapeOfLower.Width = this.RackWidth - (beamWidth * 2);
                if (displayLevel == DisplayLevelFlag.Normal)
                {
                    cube6.ShapeOfLower.Height = this.ChildBeamWidth;
                    cube6.Depth = this.ChildBeamHeight;
                }
                else
                {
                    cube6.ShapeOfLower.Height = 0.0d;
                    cube6.Depth = 0.0d;
                }

                // center is the bend axis, RackRadius + RackWidth/2 to the +YVector side of the
                // beam centre.
                var center = cube6.ShapeOfLower.Center + (this.YVector * (this.RackRadius + (this.RackWidth * 0.5)));
                if (invert)
                {
                    // Inverted racks put the child beams on the bottom face. Otherwise their lower
                    // face is ChildBeamHeight below the top at the Normal level, or on the top
                    // face at simplified levels.
                    cube6.ShapeOfLower.Center -= this.Normal * (this.RackHeight * 0.5);
                }
                else
                {
                    if (displayLevel == DisplayLevelFlag.Normal)
                    {
                        cube6.ShapeOfLower.Center += this.Normal * ((this.RackHeight * 0.5) - this.ChildBeamHeight);
                    }
                    else
                    {
                        cube6.ShapeOfLower.Center += this.Normal * (this.RackHeight * 0.5);
                    }
                }

                // count = ChildBeamCount + 1 steps, and both end positions are included, so
                // ChildBeamCount + 2 beams are placed. ChildBeamCount 3 on a 90° bend gives 22.5°
                // steps and five beams, at 0, 22.5, 45, 67.5 and 90°.
                var count = this.ChildBeamCount + 1;
                for (var i = 0; i <= count; ++i)
                {
                    var angle = (this.RackAngle / (double)(count)) * i;
                    var turnMatrix = Matrix.RotationV(this.Normal, angle);
                    var cube7 = (Cube)cube6.Clone();
                    var negative = -center;
                    // Each copy is moved so the axis is at the origin, rotated about Normal, and
                    // moved back, which turns it about the bend axis rather than about its own
                    // centre.
                    cube7.Move(negative);
                    cube7.Rotate(turnMatrix);
                    cube7.Move(center);
                    primitives.Add("cubeC" + i, this.ConvertDisplayLevelPrimitiveForBeam(displayLevel, cube7));
                }
            }
            else
            {
                this.AddPrimitivesRackEdgeLines(primitives, DisplayLevelFlag.MoreSimple, cube2.Point, true, invert);
            }

            // The cover is skipped when ZVector, mapped through the surface's reverse transform,
            // is near the XY plane, except in isometric and perspective views. Isometric views
            // also ask the cover for the shading subdivision.
            if (this.RackCoverType != RackCoverTypes.None)
            {
                var viewMatrix = drawingSurface.TransformReverseMatrix;
                var point = Point.ZVector * viewMatrix;
                if ((point.IsNearXY() == false) || (drawingSurface.Type == DrawingSurfaceType.IsometricView) || (drawingSurface.Type == DrawingSurfaceType.PerspectiveView))
                {
                    primitives.Add("Cover", this.GetPrimitiveRackCoverHorizontalRR(drawingSurface.Type == DrawingSurfaceType.IsometricView ? true : false));
                }
            }

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Builds the LL rack: two side members meeting at a corner with no straight runs, a filler
        /// for hidden or simplified forms, child beams stepped in from connector 1, and a cover
        /// when one is set.
        /// </summary>
        private Primitives GetPrimitivesRackHorizontalLL(IDrawingSurface drawingSurface, DisplayLevelFlag displayLevel, bool isHidden)
        {
            var cube1 = this.items[1];
            var cube2 = this.items[2];

            var primitives = new Primitives();

            var beamWidth = this.BeamWidth;
            if (displayLevel != DisplayLevelFlag.Normal)
            {
                beamWidth = 0.0d;
            }

            {
                // 曲がり部位
                var cube4 = new CubeVarious();
                cube4.ShapeOfLower.Normal = this.Vector;
                cube4.ShapeOfLower.Vector = -this.YVector;
                // Each side member's centre is pulled in by beamWidth/2 from its edge. The
                // +YVector member has deflection RackRadius + beamWidth/2 and the −YVector member
                // RackRadius + RackWidth − beamWidth/2.
                var def = beamWidth * 0.5;
                cube4.DeflectionOfLower = this.RackRadius + def;
                cube4.DeflectionOfUpper = this.RackRadius + def;
                cube4.Theta = this.RackAngle;
                cube4.Type = CubeVarious.TypeFlag.SideType1 | CubeVarious.TypeFlag.SideType2;
                cube4.ShapeOfLower.Center = cube1.Point + (this.YVector * ((this.RackWidth * 0.5) - def));
                cube4.ShapeOfLower.Width = beamWidth;
                cube4.ShapeOfLower.Height = this.RackHeight;
                cube4.WidthOfUpper = beamWidth;
                cube4.HeightOfUpper = this.RackHeight;
                // cube4 is cloned into the collection and then reused for the second member, so
                // each added shape is a separate copy.
                primitives.Add("cube1", cube4.Clone());

                cube4.DeflectionOfLower = this.RackRadius + this.RackWidth - def;
                cube4.DeflectionOfUpper = this.RackRadius + this.RackWidth - def;
                cube4.ShapeOfLower.Center = cube1.Point - (this.YVector * ((this.RackWidth * 0.5) - def));
                primitives.Add("cube2", cube4.Clone());
            }

            var invert = this.InvertGirderPositionElRack((this.Normal.Z > 0.0d) ? true : false);
            // The cubeGap filler uses the same thickness rule as bendC in the RR builder:
            // ChildBeamHeight only when hidden at the Normal level.
            if (isHidden || displayLevel != DisplayLevelFlag.Normal)
            {
                var height1 = 0.0d;
                if (isHidden && displayLevel == DisplayLevelFlag.Normal)
                {
                    height1 = this.ChildBeamHeight;
                }

                var cube5 = new CubeVarious();
                cube5.ShapeOfLower.Normal = this.Vector;
                cube5.ShapeOfLower.Vector = -this.YVector;
                var defw = this.RackWidth * 0.5;
                cube5.DeflectionOfLower = this.RackRadius + defw;
                cube5.DeflectionOfUpper = this.RackRadius + (this.RackWidth * 0.5);
                cube5.Theta = this.RackAngle;
                cube5.Type = CubeVarious.TypeFlag.SideType1 | CubeVarious.TypeFlag.SideType2;
                if (invert)
                {
                    cube5.ShapeOfLower.Center = cube1.Point - (this.Normal * ((this.RackHeight * 0.5) - (height1 * 0.5)));
                }
                else
                {
                    cube5.ShapeOfLower.Center = cube1.Point + (this.Normal * ((this.RackHeight * 0.5) - (height1 * 0.5)));
                }

                cube5.ShapeOfLower.Width = this.RackWidth;
                cube5.ShapeOfLower.Height = height1;
                cube5.WidthOfUpper = this.RackWidth;
                cube5.HeightOfUpper = height1;

                primitives.Add("cubeGap", cube5.Clone());
            }

            if (displayLevel != DisplayLevelFlag.MoreSimple)
            {
                var height1 = this.ChildBeamHeight;
                var width1 = this.ChildBeamWidth;
                if (displayLevel != DisplayLevelFlag.Normal)
                {
                    height1 = 0.0d;
                    width1 = 0.0d;
                    beamWidth = 0.0d;
                }

                // offset1 puts the child beams on the bottom face when inverted, and otherwise
                // ChildBeamHeight below the top (that height is zero at simplified levels).
                var offset1 = Point.Empty;
                if (invert)
                {
                    offset1 = -this.Normal * (this.RackHeight * 0.5);
                }
                else
                {
                    offset1 = this.Normal * ((this.RackHeight * 0.5) - height1);
                }

                var cube6 = new Cube();
                cube6.ShapeOfLower.Normal = this.Normal;
                cube6.ShapeOfLower.Vector = this.YVector;
                // cube3 and cube4 sit RackRadius/2 in from connectors 1 and 2; cube4 is turned to
                // run along Vector so it lies across connector 2's end.
                var p1 = cube1.Point + offset1 - (cube1.Vector * this.RackRadius * 0.5);
                cube6.ShapeOfLower.Center = p1;
                cube6.ShapeOfLower.Width = this.RackWidth - (beamWidth * 2.0d);
                cube6.ShapeOfLower.Height = width1;
                cube6.Depth = height1;
                primitives.Add("cube3", this.ConvertDisplayLevelPrimitiveForBeam(displayLevel, cube6.Clone()));

                var p2 = cube2.Point + offset1 - (cube2.Vector * this.RackRadius * 0.5);
                cube6.ShapeOfLower.Center = p2;
                cube6.ShapeOfLower.Vector = this.Vector;
                primitives.Add("cube4", this.ConvertDisplayLevelPrimitiveForBeam(displayLevel, cube6.Clone()));

                // The middle beams are stepped inward from connector 1 by ChildBeamSpace. count =
                // (int)((RackWidth + RackRadius)/ChildBeamSpace) and j runs from 1 to count − 1,
                // so width 300, radius 300 and spacing 150 give count 4 and beams j = 1, 2, 3.
                var beam1Width = this.RackWidth - (beamWidth * 2.0d);
                var beam2Width = this.RackWidth + this.RackRadius;
                beam2Width -= (this.RackRadius * 0.5) + (width1 * 0.5) + beamWidth;
                var cube7 = new Cube();
                cube7.ShapeOfLower.Normal = this.Normal;
                cube7.ShapeOfLower.Vector = this.YVector;
                cube7.ShapeOfLower.Height = width1;
                cube7.Depth = height1;
                var length = this.RackWidth + this.RackRadius;
                var count = (int)(length / ChildBeamSpace);
                for (var j = 1; j < count; ++j)
                {
                    var p3 = cube1.Point + offset1 - (cube1.Vector * this.RackRadius * 0.5);
                    cube7.ShapeOfLower.Center = p3;
                    var math1 = (cube1.Vector * j * this.ChildBeamSpace);
                    cube7.ShapeOfLower.Center -= math1;
                    // Beams near connector 1 (nowLenght below RackRadius + BeamWidth) span only
                    // between the side members; further ones use beam2Width and shift by half the
                    // extra along connector 2's vector. With radius 300, spacing 150,
                    // ChildBeamWidth 40 and BeamWidth 20, j = 1 gives 280 and width 260, while j =
                    // 2 gives 430, width 410 and a shift of 75.
                    var nowLenght = ((this.RackRadius * 0.5) + (this.ChildBeamSpace * j)) - (this.ChildBeamWidth * 0.5);
                    if (nowLenght < (this.RackRadius + this.BeamWidth))
                    {
                        cube7.ShapeOfLower.Width = beam1Width;
                    }
                    else
                    {
                        cube7.ShapeOfLower.Width = beam2Width;
                        var subWidthMath = cube2.Vector * ((beam2Width - beam1Width) * 0.5);
                        cube7.ShapeOfLower.Center += subWidthMath;
                    }

                    primitives.Add("cubeC" + j, this.ConvertDisplayLevelPrimitiveForBeam(displayLevel, cube7.Clone()));
                }
            }
            else
            {
                this.AddPrimitivesRackEdgeLines(primitives, DisplayLevelFlag.MoreSimple, cube1.Point, false, invert);
            }

            if (this.RackCoverType != RackCoverTypes.None)
            {
                var viewMatrix = drawingSurface.TransformReverseMatrix;
                var point = Point.ZVector * viewMatrix;
                if ((point.IsNearXY() == false) || (drawingSurface.Type == DrawingSurfaceType.IsometricView) || (drawingSurface.Type == DrawingSurfaceType.PerspectiveView))
                {
                    primitives.Add("Cover", this.GetPrimitiveRackCoverHorizontalLL(drawingSurface.Type == DrawingSurfaceType.IsometricView ? true : false));
                }
            }

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Builds the RL rack: a straight-sided mitred member on the −YVector side and a bent
        /// member with straight runs on the +YVector side, plus the filler, a slanted cross member,
        /// child beams and a cover when one is set.
        /// </summary>
        private Primitives GetPrimitivesRackHorizontalRL(IDrawingSurface drawingSurface, DisplayLevelFlag displayLevel, bool isHidden)
        {
            var cube1 = this.items[1];
            var cube2 = this.items[2];

            var primitives = new Primitives();

            var beamWidth = this.BeamWidth;
            if (displayLevel != DisplayLevelFlag.Normal)
            {
                beamWidth = 0.0d;
            }

            {
                // 曲がり部位
                var cube4 = new CubeVarious();
                cube4.ShapeOfLower.Normal = this.Vector;
                cube4.ShapeOfLower.Vector = -this.YVector;
                // The mitred member's deflection is RackWidth + RackStraightLength + RackRadius −
                // beamWidth/2, for example 300 + 100 + 300 − 10 = 690.
                var deflection = (this.RackStraightLength + this.RackRadius) - (beamWidth * 0.5);
                cube4.Theta = this.RackAngle;
                cube4.DeflectionOfLower = this.RackWidth + deflection;
                cube4.DeflectionOfUpper = this.RackWidth + deflection;
                cube4.Type = CubeVarious.TypeFlag.SideType1 | CubeVarious.TypeFlag.SideType2;
                cube4.ShapeOfLower.Center = cube1.Point - (this.YVector * ((this.RackWidth * 0.5) - (beamWidth * 0.5)));
                cube4.ShapeOfLower.Width = beamWidth;
                cube4.ShapeOfLower.Height = this.RackHeight;
                cube4.WidthOfUpper = beamWidth;
                cube4.HeightOfUpper = this.RackHeight;
                primitives.Add("cube1", cube4.Clone());

                var bend1 = new CubeBend();
                bend1.ShapeOfLower.Center = cube1.Point;
                bend1.ShapeOfLower.Normal = this.Vector;
                bend1.ShapeOfLower.Vector = -this.YVector;
                bend1.ShapeOfLower.Center += this.YVector * ((this.RackWidth - beamWidth) * 0.5);
                bend1.StraightOfLower = this.RackStraightLength;
                bend1.StraightOfUpper = this.RackStraightLength;
                var beamWidth1 = beamWidth * 0.5;
                // The bent member follows the inner radius, RackRadius + beamWidth/2.
                bend1.Deflection = this.RackRadius + beamWidth1;
                bend1.Theta = this.RackAngle;
                bend1.ShapeOfLower.Height = this.RackHeight;
                bend1.ShapeOfLower.Width = beamWidth;
                primitives.Add("bendR", bend1);
            }

            var invert = this.InvertGirderPositionElRack((this.Normal.Z > 0.0d) ? true : false);
            if (isHidden || displayLevel != DisplayLevelFlag.Normal)
            {
                var height1 = 0.0d;
                if (isHidden && displayLevel == DisplayLevelFlag.Normal)
                {
                    height1 = this.ChildBeamHeight;
                }

                var cube5 = new CubeVarious();
                cube5.ShapeOfLower.Normal = this.Vector;
                cube5.ShapeOfLower.Vector = -this.YVector;
                var defw = this.RackWidth * 0.5;
                cube5.DeflectionOfLower = this.RackRadius + defw;
                cube5.DeflectionOfUpper = this.RackRadius + (this.RackWidth * 0.5);
                cube5.Theta = this.RackAngle;
                // This filler uses the Straight type with straight runs at both ends, unlike the
                // LL filler.
                cube5.Type = CubeVarious.TypeFlag.Straight;
                if (invert)
                {
                    cube5.ShapeOfLower.Center = cube1.Point - (this.Normal * ((this.RackHeight * 0.5) - (height1 * 0.5)));
                }
                else
                {
                    cube5.ShapeOfLower.Center = cube1.Point + (this.Normal * ((this.RackHeight * 0.5) - (height1 * 0.5)));
                }

                cube5.ShapeOfLower.Width = this.RackWidth;
                cube5.ShapeOfLower.Height = height1;
                cube5.WidthOfUpper = this.RackWidth;
                cube5.HeightOfUpper = height1;
                cube5.StraightOfLower = this.RackStraightLength;
                cube5.StraightOfUpper = this.RackStraightLength;

                primitives.Add("cubeGap", cube5.Clone());

                // At simplified levels, four lines join the lower and upper ends of the filler to
                // its pass shapes so its outline stays visible.
                if (displayLevel != DisplayLevelFlag.Normal)
                {
                    var gapLine1 = new Line();
                    gapLine1.Shape.S = cube5.ShapeOfLower.Left;
                    gapLine1.Shape.E = cube5.ShapeOfPassLower.Left;
                    primitives.Add("lineGap1", gapLine1);

                    var gapLine2 = new Line();
                    gapLine2.Shape.S = cube5.ShapeOfLower.Right;
                    gapLine2.Shape.E = cube5.ShapeOfPassLower.Right;
                    primitives.Add("lineGap2", gapLine2);

                    var gapLine3 = new Line();
                    gapLine3.Shape.S = cube5.ShapeOfUpper.Left;
                    gapLine3.Shape.E = cube5.ShapeOfPassUpper.Left;
                    primitives.Add("lineGap3", gapLine3);

                    var gapLine4 = new Line();
                    gapLine4.Shape.S = cube5.ShapeOfUpper.Right;
                    gapLine4.Shape.E = cube5.ShapeOfPassUpper.Right;
                    primitives.Add("lineGap4", gapLine4);
                }
            }

            // offset1 is shared by all the child beams below: on the bottom face when inverted,
            // and otherwise ChildBeamHeight below the top at the Normal level or on the top face
            // at simplified levels.
            var offset1 = Point.Empty;
            if (invert)
            {
                offset1 = -this.Normal * (this.RackHeight * 0.5);
            }
            else
            {
                if (displayLevel == DisplayLevelFlag.Normal)
                {
                    offset1 = this.Normal * ((this.RackHeight * 0.5) - this.ChildBeamHeight);
                }
                else
                {
                    offset1 = this.Normal * (this.RackHeight * 0.5);
                }
            }

            if (displayLevel != DisplayLevelFlag.MoreSimple)
            {
                if (displayLevel == DisplayLevelFlag.Normal)
                {
                    // halfEatLength = RackRadius − √((RackRadius + BeamWidth)² − RackRadius²).
                    // Radius 300 and BeamWidth 20 give 300 − √12400, about 188.6.
                    var defw = Math.Sqrt(((this.RackRadius + this.BeamWidth) * (this.RackRadius + this.BeamWidth)) - (this.RackRadius * this.RackRadius));
                    var halfEatLength = this.RackRadius - defw;
                    var doubleWidth = -this.BeamWidth;
                    // When RackRadius is larger than ChildBeamWidth, doubleWidth = RackRadius −
                    // √((RackRadius + BeamWidth)² − (RackRadius − ChildBeamWidth)²). With
                    // ChildBeamWidth 40 that is 300 − √34800, about 113.5; otherwise it stays at
                    // −BeamWidth.
                    if (this.RackRadius > this.ChildBeamWidth)
                    {
                        var oneBeamDef1 = this.RackRadius - this.ChildBeamWidth;
                        var toDef = (this.RackRadius - this.ChildBeamWidth) * oneBeamDef1;
                        var defw1 = Math.Sqrt((this.RackRadius + this.BeamWidth) * (this.RackRadius + this.BeamWidth) - toDef);
                        doubleWidth = this.RackRadius - defw1;
                    }

                    // The slanted member's lower width is RackWidth − beamWidth + halfEatLength
                    // and its upper width uses doubleWidth instead. OffsetOfXVector is half the
                    // difference between them, about 37.6 in the example.
                    var cube7 = new CubeLean();
                    cube7.ShapeOfLower.Normal = this.YVector;
                    cube7.ShapeOfLower.Vector = this.Vector;
                    // It is centred back from connector 2 by the straight length plus the radius,
                    // then shifted along connector 1's vector by (BeamWidth + halfEatLength)/2 and
                    // lifted half a child-beam height.
                    var endPoint = (cube2.Vector * (this.RackStraightLength + this.RackRadius));
                    var endPointPlus = (cube2.Point + offset1) - endPoint;
                    cube7.ShapeOfLower.Center = endPointPlus;
                    var endPointPlus2 = (cube1.Vector * (this.BeamWidth + halfEatLength) * 0.5);
                    cube7.ShapeOfLower.Center += endPointPlus2;

                    cube7.OffsetOfXVector = (halfEatLength - doubleWidth) * 0.5;
                    cube7.ShapeOfLower.Width = this.RackWidth - beamWidth + halfEatLength;
                    cube7.WidthOfUpper = this.RackWidth - beamWidth + doubleWidth;

                    var beamPointPlus1 = this.Normal * this.ChildBeamHeight * 0.5;
                    cube7.ShapeOfLower.Center += beamPointPlus1;

                    cube7.ShapeOfLower.Height = this.ChildBeamHeight;
                    cube7.HeightOfUpper = this.ChildBeamHeight;
                    cube7.Depth = this.ChildBeamWidth;
                    primitives.Add("cube2", cube7.Clone());
                }
                else
                {
                    // Simplified levels replace the slanted member with a single line along
                    // Vector, offset (ChildBeamWidth + RackWidth)/2 to the side of BasePoint. Its
                    // length uses halfEatLength = RackRadius − √(RackRadius² − (RackRadius −
                    // ChildBeamWidth/2)²).
                    var line2 = new Line();
                    var cWidth = this.ChildBeamWidth * 0.5;
                    var defw = Math.Pow(this.RackRadius - cWidth, 2.0d);
                    var defw2 = Math.Pow(this.RackRadius, 2.0d);
                    var defw3 = Math.Sqrt(defw2 - defw);
                    var halfEatLength = this.RackRadius - defw3;
                    var depth = this.RackWidth + halfEatLength;
                    var side = this.YVector * ((this.ChildBeamWidth * 0.5) + (this.RackWidth * 0.5));
                    var point1 = side + (this.Vector * (this.RackWidth * 0.5));
                    var point3 = this.Vector * (depth - (this.RackWidth * 0.5));
                    var startPoint = this.BasePoint + offset1 + point1;
                    var endPoint = this.BasePoint + offset1 - point3 + side;
                    line2.Shape.S = startPoint;
                    line2.Shape.E = endPoint;
                    primitives.Add("line2", line2.Clone());
                }

                var height1 = this.ChildBeamHeight;
                var width1 = this.ChildBeamWidth;
                if (displayLevel != DisplayLevelFlag.Normal)
                {
                    height1 = 0.0d;
                    width1 = 0.0d;
                    beamWidth = 0.0d;
                }

                var cube3 = new Cube();
                cube3.ShapeOfLower.Normal = this.Normal;
                cube3.ShapeOfLower.Vector = this.YVector;
                // cube3 and cube4 are the end beams, each set back from its connector by the
                // straight length.
                var linePoint1 = (cube1.Vector * this.RackStraightLength);
                var lineStart1 = (cube1.Point + offset1) - linePoint1;
                cube3.ShapeOfLower.Center = lineStart1;
                cube3.ShapeOfLower.Width = this.RackWidth - (beamWidth * 2.0d);
                cube3.ShapeOfLower.Height = width1;
                cube3.Depth = height1;
                primitives.Add("cube3", this.ConvertDisplayLevelPrimitiveForBeam(displayLevel, cube3.Clone()));

                var linePoint2 = (cube2.Vector * this.RackStraightLength);
                var lineStart2 = (cube2.Point + offset1) - linePoint2;
                cube3.ShapeOfLower.Center = lineStart2;
                cube3.ShapeOfLower.Vector = this.Vector;
                primitives.Add("cube4", this.ConvertDisplayLevelPrimitiveForBeam(displayLevel, cube3.Clone()));

                var cube5 = new Cube();
                cube5.ShapeOfLower.Normal = this.Normal;
                cube5.ShapeOfLower.Vector = this.YVector;
                if (displayLevel == DisplayLevelFlag.Normal)
                {
                    cube5.ShapeOfLower.Width = this.RackWidth - this.BeamWidth;
                }
                else
                {
                    var half = this.ChildBeamWidth * 0.5;
                    cube5.ShapeOfLower.Width = this.RackWidth + half;
                }

                cube5.ShapeOfLower.Height = width1;
                cube5.Depth = height1;
                // sabun = (int)((RackWidth + RackRadius − RackStraightLength)/ChildBeamSpace)
                // beams follow at ChildBeamSpace steps from the first end beam; width 300, radius
                // 300, straight length 100 and spacing 150 give 3.
                var vector = this.RackWidth + this.RackRadius;
                var width2 = vector - this.RackStraightLength;
                var sabun = (int)(width2 / ChildBeamSpace);
                for (var j = 1; j <= sabun; ++j)
                {
                    var linePoint3 = (cube1.Vector * this.RackStraightLength);
                    var lineStart3 = (cube1.Point + offset1) - linePoint3;
                    cube5.ShapeOfLower.Center = lineStart3;
                    var linePoitn4 = (cube1.Vector * (double)(j) * (double)(this.ChildBeamSpace));
                    cube5.ShapeOfLower.Center -= linePoitn4;
                    // At the Normal level each beam moves BeamWidth/2 along connector 2's vector
                    // and spans RackWidth − BeamWidth. At simplified levels beams span RackWidth +
                    // ChildBeamWidth/2 and move ChildBeamWidth/4.
                    if (displayLevel == DisplayLevelFlag.Normal)
                    {
                        var linePoint5 = cube2.Vector * this.BeamWidth * 0.5;
                        cube5.ShapeOfLower.Center += linePoint5;
                    }
                    else
                    {
                        var vector12 = this.ChildBeamWidth * 0.25;
                        var linePoint5 = cube2.Vector * vector12;
                        cube5.ShapeOfLower.Center += linePoint5;
                    }

                    primitives.Add("cubeC" + j, this.ConvertDisplayLevelPrimitiveForBeam(displayLevel, cube5.Clone()));
                }
            }
            else
            {
                this.AddPrimitivesRackEdgeLines(primitives, DisplayLevelFlag.MoreSimple, cube1.Point, true, invert);
            }

            if (this.RackCoverType != RackCoverTypes.None)
            {
                var viewMatrix = drawingSurface.TransformReverseMatrix;
                var point = Point.ZVector * viewMatrix;
                if ((point.IsNearXY() == false) || (drawingSurface.Type == DrawingSurfaceType.IsometricView) || (drawingSurface.Type == DrawingSurfaceType.PerspectiveView))
                {
                    primitives.Add("Cover", this.GetPrimitiveRackCoverHorizontalRL(drawingSurface.Type == DrawingSurfaceType.IsometricView ? true : false));
                }
            }

            GC.KeepAlive(this);
            return primitives;
        }


        /// <summary>
        /// Builds vertical racks, whose top and bottom plates sweep in the plane of the section.
        /// bendL and bendR sit at ±(RackHeight − beamWidth)/2 along Normal, with deflection
        /// RackRadius + RackWidth/2 and the full RackWidth.
        /// </summary>
        private Primitives GetPrimitivesRackVertical(IDrawingSurface drawingSurface, DisplayLevelFlag displayLevel, bool isHidden)
        {
            var cube1 = this.items[1];
            var cube3 = this.items[2];

            var beamWidth = this.BeamWidth;
            if (displayLevel != DisplayLevelFlag.Normal)
            {
                // At simplified levels the plate thickness is 0.01 divided by the surface's
                // TransformScale, so it depends on drawing scale; a scale of 10 gives 0.001.
                beamWidth = 0.01 / drawingSurface.TransformScale;
            }

            var primitives = new Primitives();

            {
                var cube5 = new CubeBend();
                cube5.ShapeOfLower.Normal = this.Vector;
                cube5.ShapeOfLower.Vector = -this.YVector;
                cube5.ShapeOfLower.Center = cube1.Point + (this.Normal * ((this.RackHeight * 0.5) - (beamWidth * 0.5)));
                cube5.StraightOfLower = this.RackStraightLength;
                cube5.StraightOfUpper = this.RackStraightLength;
                cube5.Deflection = this.RackRadius + (this.RackWidth * 0.5);
                cube5.Theta = this.RackAngle;
                cube5.ShapeOfLower.Height = beamWidth;
                cube5.ShapeOfLower.Width = this.RackWidth;
                primitives.Add("bendL", cube5);
            }

            {
                var cube71 = new CubeBend();
                cube71.ShapeOfLower.Normal = this.Vector;
                cube71.ShapeOfLower.Vector = -this.YVector;
                cube71.ShapeOfLower.Center = cube1.Point - (this.Normal * ((this.RackHeight * 0.5) - (beamWidth * 0.5)));
                cube71.StraightOfLower = this.RackStraightLength;
                cube71.StraightOfUpper = this.RackStraightLength;
                cube71.Deflection = this.RackRadius + (this.RackWidth * 0.5);
                cube71.Theta = this.RackAngle;
                cube71.ShapeOfLower.Height = beamWidth;
                cube71.ShapeOfLower.Width = this.RackWidth;
                primitives.Add("bendR", cube71);
            }

            if (isHidden || displayLevel != DisplayLevelFlag.Normal)
            {
                var cube9 = new CubeBend();
                cube9.ShapeOfLower.Normal = this.Vector;
                cube9.ShapeOfLower.Vector = -this.YVector;

                var height = this.ChildBeamHeight;
                if (!isHidden)
                {
                    height = 0;
                }

                // The bendC filler wall is on the −YVector side at deflection RackRadius +
                // RackWidth − h/2 for Upper bends, and on the +YVector side at RackRadius + h/2
                // for Down bends. h is ChildBeamHeight when hidden and zero otherwise.
                if (this.ShowVector == ShowVectors.Upper)
                {
                    var offset = (this.YVector * ((this.RackWidth * 0.5) - (height * 0.5)));
                    cube9.ShapeOfLower.Center = cube1.Point - offset;
                    cube9.Deflection = this.RackRadius + this.RackWidth - (height * 0.5);
                }
                else
                {
                    var offset = (this.YVector * ((this.RackWidth * 0.5) - (height * 0.5)));
                    cube9.ShapeOfLower.Center = cube1.Point + offset;
                    cube9.Deflection = this.RackRadius + (height * 0.5);
                }

                cube9.StraightOfLower = this.RackStraightLength;
                cube9.StraightOfUpper = this.RackStraightLength;
                cube9.Theta = this.RackAngle;
                // A visible filler spans the whole height; a hidden filler leaves out two beam
                // widths, for example 70 − 2·20 = 30.
                if (!isHidden)
                {
                    cube9.ShapeOfLower.Height = this.RackHeight;
                }
                else
                {
                    var height2 = this.BeamWidth * 2.0d;
                    cube9.ShapeOfLower.Height = this.RackHeight - height2;
                }

                cube9.ShapeOfLower.Width = height;
                primitives.Add("bendC", cube9);
            }

            if (displayLevel != DisplayLevelFlag.MoreSimple)
            {
                // Child beams stand across the height (depth RackHeight − 2·beamWidth) and turn
                // about the bend axis as in the RR builder, but without
                // ConvertDisplayLevelPrimitiveForBeam.
                var cube6 = new Cube();
                cube6.ShapeOfLower.Normal = this.Normal;
                cube6.ShapeOfLower.Vector = this.Vector;
                var position = (this.Vector * this.RackStraightLength) + cube1.Point;
                cube6.ShapeOfLower.Center = position;
                cube6.ShapeOfLower.Center -= this.Normal * ((this.RackHeight * 0.5) - beamWidth);
                if (displayLevel == DisplayLevelFlag.Normal)
                {
                    cube6.ShapeOfLower.Width = this.ChildBeamWidth;
                    cube6.ShapeOfLower.Height = this.ChildBeamHeight;
                }
                else
                {
                    cube6.ShapeOfLower.Width = 0.0d;
                    cube6.ShapeOfLower.Height = 0.0d;
                }

                cube6.Depth = this.RackHeight - (beamWidth * 2);
                var centPos = cube6.ShapeOfLower.Center + (this.YVector * (this.RackRadius + (this.RackWidth * 0.5)));
                var centPlus = Point.Empty;
                if (displayLevel == DisplayLevelFlag.Normal)
                {
                    centPlus = this.YVector * ((this.RackWidth * 0.5) - (this.ChildBeamHeight * 0.5));
                }
                else
                {
                    centPlus = this.YVector * (this.RackWidth * 0.5);
                }

                // Upper bends put the beams toward −YVector and Down bends toward +YVector, on the
                // same side as the filler wall.
                if (this.ShowVector == ShowVectors.Upper)
                {
                    cube6.ShapeOfLower.Center -= centPlus;
                }
                else
                {
                    cube6.ShapeOfLower.Center += centPlus;
                }

                var count = this.ChildBeamCount + 1;
                for (var i = 0; i <= count; ++i)
                {
                    var angle = (this.RackAngle / (double)(count)) * i;
                    var turnMatrix = Matrix.RotationV(this.Normal, angle);
                    var cube7 = (Cube)cube6.Clone();
                    var negative = -centPos;
                    cube7.Move(negative);
                    cube7.Rotate(turnMatrix);
                    cube7.Move(centPos);
                    primitives.Add("cubeC" + i, cube7);
                }
            }
            else
            {
                // MoreSimple draws a line across the height at each end. The side offset is
                // flipped for Upper bends and turned by RackAngle about Normal for the connector 2
                // line.
                var gapRight = this.YVector * (this.RackWidth * 0.5);
                if (this.ShowVector == ShowVectors.Upper)
                {
                    gapRight *= -1.0d;
                }

                var line1 = new Line();
                var start1 = cube1.Point + (this.Normal * (this.RackHeight * 0.5)) + gapRight;
                line1.Shape.S = start1;
                var end1 = cube1.Point - (this.Normal * (this.RackHeight * 0.5)) + gapRight;
                line1.Shape.E = end1;
                primitives.Add("LineS", line1);

                var rotate = this.Normal;
                gapRight.RotateV(rotate, this.RackAngle);

                var line2 = new Line();
                var start2 = cube3.Point + (this.Normal * (this.RackHeight * 0.5)) + gapRight;
                line2.Shape.S = start2;
                var end2 = cube3.Point - (this.Normal * (this.RackHeight * 0.5)) + gapRight;
                line2.Shape.E = end2;
                primitives.Add("LineE", line2);
            }

            if (this.RackCoverType != RackCoverTypes.None)
            {
                var viewMatrix = drawingSurface.TransformReverseMatrix;
                var point = Point.ZVector * viewMatrix;
                if ((point.IsNearXY() == false) || (drawingSurface.Type == DrawingSurfaceType.IsometricView) || (drawingSurface.Type == DrawingSurfaceType.PerspectiveView))
                {
                    primitives.Add("Cover", this.GetPrimitiveRackCoverVertical(drawingSurface.Type == DrawingSurfaceType.IsometricView ? true : false));
                }
            }

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Adds two width-spanning lines on the top face (the bottom face when invertGirder is set)
        /// at the start and end of the sweep. The end line is the start line turned by RackAngle
        /// about an axis RackRadius beyond its +YVector end.
        /// </summary>
        private void AddPrimitivesRackEdgeLines(Primitives primitives, DisplayLevelFlag displayLevel, Point item1P, bool addStraightLen, bool invertGirder)
        {
            var basepoint1 = item1P;

            if (invertGirder)
            {
                basepoint1 -= this.Normal * this.RackHeight * 0.5;
            }
            else
            {
                basepoint1 += this.Normal * this.RackHeight * 0.5;
            }

            var line1 = new Line();
            var startPoint1 = basepoint1 + (this.YVector * (this.RackWidth * 0.5));
            line1.Shape.S = startPoint1;
            var endPoint1 = basepoint1 - (this.YVector * (this.RackWidth * 0.5));
            line1.Shape.E = endPoint1;

            var shape1 = line1.Shape;
            // With addStraightLen the lines are moved along their run directions by the straight
            // length; the LL builder passes false because LL has no straight runs.
            if (addStraightLen)
            {
                shape1.S += this.Vector * this.RackStraightLength;
                shape1.E += this.Vector * this.RackStraightLength;
            }

            // basepoint2, the axis point for the turn, is taken from the shifted shape's start.
            var basepoint2 = shape1.S + (this.YVector * this.RackRadius);
            primitives.Add("lineS", line1);

            var line2 = new Line();
            var endPoint2 = shape1.S - basepoint2;
            var rotate = this.Normal;
            // Each endpoint is turned relative to the axis point and then moved back onto it.
            endPoint2.RotateV(rotate, this.RackAngle);
            endPoint2 += basepoint2;
            var startPoint2 = shape1.E - basepoint2;
            var rotate2 = this.Normal;
            startPoint2.RotateV(rotate2, this.RackAngle);
            startPoint2 += basepoint2;
            line2.Shape.S = endPoint2;
            line2.Shape.E = startPoint2;
            if (addStraightLen)
            {
                var vec = this.Vector;
                var normal = this.Normal;
                vec.RotateV(normal, this.RackAngle);
                var add1 = vec * this.RackStraightLength;
                line2.Shape.S += add1;
                var add = vec * this.RackStraightLength;
                line2.Shape.E += add;
            }

            primitives.Add("lineE", line2);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// バスダクトのプリミティブを取得する。
        /// </summary>
        /// <returns>プリミティブ群</returns>
        private Primitives GetPrimitivesBusduct()
        {
            // Busduct bends are drawn only near 90°. Any other angle returns null, which
            // GetPrimitives turns into the placeholder.
            if (this.RackAngle.IsNearValue(90.0d) == false)
            {
                GC.KeepAlive(this);
                return null;
            }

            var cube1 = this.items[1];
            var cube2 = this.items[2];

            var primitives = new Primitives();

            // A single box, RackWidth square in plan and RackHeight deep, with its lower face half
            // the height below BasePoint along Normal.
            var cube3 = new Cube();
            cube3.ShapeOfLower.Normal = this.Normal;
            cube3.ShapeOfLower.Vector = this.Vector;
            cube3.ShapeOfLower.Width = this.RackWidth;
            cube3.ShapeOfLower.Height = this.RackWidth;
            cube3.Depth = this.RackHeight;
            var position = this.Normal * (this.RackHeight * 0.5);
            var point = this.BasePoint - position;
            cube3.ShapeOfLower.Center = point;
            primitives.Add("cube", cube3);

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// ダクトのプリミティブを取得する。
        /// </summary>
        /// <returns>プリミティブ群</returns>
        private Primitives GetPrimitivesDuct()
        {
            var cube1 = this.items[1];
            var cube2 = this.items[2];

            var primitives = new Primitives();

            var cube3 = new CubeVarious();
            cube3.ShapeOfLower.Center = cube1.Point;
            cube3.ShapeOfLower.Normal = this.Vector;
            cube3.ShapeOfLower.Vector = -this.YVector;
            cube3.ShapeOfLower.Width = this.RackWidth;
            cube3.ShapeOfLower.Height = this.RackHeight;
            cube3.WidthOfUpper = this.RackWidth;
            cube3.HeightOfUpper = this.RackHeight;

            // The deflection is the straight length plus tan(theta/2) times half the width; width
            // 300 and straight length 100 give 250 at 90° and about 186.6 at 60°.
            var theta = this.RackAngle;
            cube3.Theta = theta;
            var width = this.RackWidth * 0.5;
            var addDef = Math.Tan(Angle.ToRadian(theta * 0.5)) * width;
            var deflection = this.RackStraightLength + addDef;
            cube3.DeflectionOfLower = deflection;
            cube3.DeflectionOfUpper = deflection;
            // A right-angle duct uses only SideType1; other angles use both side types.
            if (cube3.Theta.IsNearValue(90.0d))
            {
                cube3.Type = CubeVarious.TypeFlag.SideType1;
            }
            else
            {
                cube3.Type = CubeVarious.TypeFlag.SideType1 | CubeVarious.TypeFlag.SideType2;
            }

            primitives.Add("cube", cube3);

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// レースウェイのプリミティブを取得する。
        /// </summary>
        /// <returns>プリミティブ群</returns>
        private Primitives GetPrimitivesLaceway()
        {
            var cube1 = this.items[1];
            var cube2 = this.items[2];

            var primitives = new Primitives();

            // Raceways near 90° are drawn as a box like the busduct. Other angles use a swept
            // section with deflection RackWidth/2 and both side types.
            if (this.RackAngle.IsNearValue(90.0d))
            {
                var cube3 = new Cube();
                cube3.ShapeOfLower.Normal = this.Normal;
                cube3.ShapeOfLower.Vector = this.Vector;
                var position = this.Normal * (this.RackHeight * 0.5);
                var point = this.BasePoint - position;
                cube3.ShapeOfLower.Center = point;
                cube3.ShapeOfLower.Width = this.RackWidth;
                cube3.ShapeOfLower.Height = this.RackWidth;
                cube3.Depth = this.RackHeight;
                primitives.Add("cube", cube3);
            }
            else
            {
                var cube3 = new CubeVarious();
                cube3.ShapeOfLower.Center = cube1.Point;
                cube3.ShapeOfLower.Normal = this.Vector;
                cube3.ShapeOfLower.Vector = -this.YVector;
                cube3.ShapeOfLower.Width = this.RackWidth;
                cube3.ShapeOfLower.Height = this.RackHeight;
                cube3.WidthOfUpper = this.RackWidth;
                cube3.HeightOfUpper = this.RackHeight;
                cube3.DeflectionOfLower = this.RackWidth * 0.5;
                cube3.DeflectionOfUpper = this.RackWidth * 0.5;

                var theta = this.RackAngle;
                cube3.Theta = theta;
                cube3.Type = CubeVarious.TypeFlag.SideType1 | CubeVarious.TypeFlag.SideType2;

                primitives.Add("cube", cube3);
            }

            GC.KeepAlive(this);
            return primitives;
        }


        /// <summary>
        /// クランプのプリミティブ群を取得する。
        /// </summary>
        /// <returns>プリミティブ群</returns>
        private Primitives GetPrimitivesClamp(IDrawingSurface drawingSurface, bool isHidden)
        {
            // Builds clamp bends from two side members meeting at the corner, a filler for hidden
            // or simplified forms, one cross member and a cover when one is set. Horizontal and
            // vertical clamps differ in which axis the members lie along.
            var cube1 = this.items[1];
            var cube3 = this.items[2];

            var primitives = new Primitives();

            var level = DisplayLevelFlag.Normal;
            if (drawingSurface.Type == DrawingSurfaceType.IsometricView)
            {
                level = DisplayLevelFlag.Normal;
            }
            else
            {
                level = this.GetDisplayLevel(drawingSurface.ViewportID);
            }

            // Simplified levels use a scale-dependent member width of 0.01/TransformScale, as the
            // vertical rack builder does.
            var width = this.BeamWidth;
            if (level != DisplayLevelFlag.Normal)
            {
                width = 0.01 / drawingSurface.TransformScale;
            }

            ShowVectors vector = this.ShowVector;

            var cube4 = new CubeVarious();
            cube4.ShapeOfLower.Normal = this.Vector;
            cube4.ShapeOfLower.Vector = -this.YVector;
            var deflection = width * 0.5;
            cube4.DeflectionOfLower = deflection;
            cube4.DeflectionOfUpper = deflection;
            cube4.Theta = this.RackAngle;
            cube4.Type = CubeVarious.TypeFlag.SideType1 | CubeVarious.TypeFlag.SideType2;
            // For a horizontal clamp the first member is on the +YVector edge, width by
            // RackHeight. For a vertical one it lies on the +Normal face, RackWidth by width, with
            // deflection RackWidth/2.
            if (vector == ShowVectors.Horizontal)
            {
                cube4.ShapeOfLower.Center = cube1.Point + (this.YVector * ((this.RackWidth * 0.5) - deflection));
                cube4.ShapeOfLower.Width = width;
                cube4.ShapeOfLower.Height = this.RackHeight;
                cube4.WidthOfUpper = width;
                cube4.HeightOfUpper = this.RackHeight;
            }
            else
            {
                cube4.ShapeOfLower.Center = cube1.Point + (this.Normal * ((this.RackHeight * 0.5) - deflection));
                cube4.ShapeOfLower.Width = this.RackWidth;
                cube4.ShapeOfLower.Height = width;
                cube4.WidthOfUpper = this.RackWidth;
                cube4.HeightOfUpper = width;
                cube4.DeflectionOfLower = this.RackWidth * 0.5;
                cube4.DeflectionOfUpper = this.RackWidth * 0.5;
            }

            // A simplified horizontal clamp whose RackAngle is exactly 90 draws a vertical line
            // spanning RackHeight in place of the first member.
            if ((level != DisplayLevelFlag.Normal) && (vector == ShowVectors.Horizontal) && (this.RackAngle == 90))
            {
                var line2 = new Line();
                var start1 = cube1.Point + (this.YVector * ((this.RackWidth * 0.5) - deflection)) - (this.Normal * (this.RackHeight * 0.5));
                line2.Shape.S = start1;
                var end1 = line2.Shape.S + (this.Normal * this.RackHeight);
                line2.Shape.E = end1;
                primitives.Add("line1", line2.Clone());
            }
            else
            {
                primitives.Add("cube1", cube4.Clone());
            }

            // addPoint, the bend centre of the first member, is the start of the cross member
            // built later.
            var bendShape = cube4.ShapeOfBend;
            var addPoint = bendShape.Center;
            var invert = this.InvertGirderPositionElRack((this.Normal.Z > 0.0d) ? true : false);

            var cube7 = (CubeVarious)cube4.Clone();

            // Hidden or simplified forms add a cubeGap filler, which is ChildBeamHeight thick only
            // when hidden.
            if (isHidden || level != DisplayLevelFlag.Normal)
            {
                cube7.ShapeOfLower.Normal = this.Vector;
                cube7.ShapeOfLower.Vector = -this.YVector;
                cube7.Theta = this.RackAngle;
                cube7.Type = CubeVarious.TypeFlag.SideType1 | CubeVarious.TypeFlag.SideType2;
                cube7.ShapeOfLower.Center = cube1.Point;

                var height1 = 0.0d;
                if (isHidden)
                {
                    height1 = this.ChildBeamHeight;
                }

                if (vector == ShowVectors.Horizontal)
                {
                    if (invert)
                    {
                        cube7.ShapeOfLower.Center -= this.Normal * ((this.RackHeight * 0.5) - (height1 * 0.5));
                    }
                    else
                    {
                        cube7.ShapeOfLower.Center += this.Normal * ((this.RackHeight * 0.5) - (height1 * 0.5));
                    }

                    // The horizontal filler's deflection is BeamWidth/2 + ((RackWidth −
                    // BeamWidth)/2)·tan(RackAngle/2), the same arm length SetChainedItem gives
                    // clamps: 150 for width 300 and beam 20 at 90°.
                    var oneBeamHalfLen = this.BeamWidth * 0.5;
                    var eatLength = oneBeamHalfLen / Math.Tan(Angle.ToRadian(this.RackAngle * 0.5));
                    var rate = (((this.RackWidth - this.BeamWidth) * 0.5) + eatLength) / eatLength;
                    eatLength = (this.BeamWidth * 0.5) * rate;
                    cube7.DeflectionOfLower = eatLength;
                    cube7.DeflectionOfUpper = eatLength;
                    cube7.ShapeOfLower.Width = this.RackWidth;
                    cube7.ShapeOfLower.Height = height1;
                    cube7.WidthOfUpper = this.RackWidth;
                    cube7.HeightOfUpper = height1;
                }
                else
                {
                    cube7.ShapeOfLower.Width = height1;
                    cube7.ShapeOfLower.Height = this.RackHeight;
                    cube7.WidthOfUpper = height1;
                    cube7.HeightOfUpper = this.RackHeight;
                    // The vertical filler's deflection is RackWidth/2 plus (Upper) or minus (Down)
                    // tan(RackAngle/2)·(RackWidth − thickness)/2. Width 300, thickness 0 and 90°
                    // give 300 for Upper and 0 for Down.
                    var eatLength = this.RackWidth * 0.5;
                    if (vector == ShowVectors.Upper)
                    {
                        var eatPointOffset = this.RackWidth * 0.5 - height1 * 0.5;
                        var eatPoint = cube7.ShapeOfLower.Vector * eatPointOffset;
                        cube7.ShapeOfLower.Center += eatPoint;

                        var beamAngle = this.RackAngle * 0.5;
                        var eatLength2 = (this.RackWidth - height1) * 0.5;
                        eatLength += Math.Tan(Angle.ToRadian(beamAngle)) * eatLength2;
                    }
                    else
                    {
                        var eatPointOffset = this.RackWidth * 0.5 - height1 * 0.5;
                        var eatPoint = cube7.ShapeOfLower.Vector * eatPointOffset;
                        cube7.ShapeOfLower.Center -= eatPoint;
                        var beamAngle = this.RackAngle * 0.5;
                        var eatLength2 = (this.RackWidth - height1) * 0.5;
                        eatLength -= Math.Tan(Angle.ToRadian(beamAngle)) * eatLength2;
                    }

                    cube7.DeflectionOfLower = eatLength;
                    cube7.DeflectionOfUpper = eatLength;
                }

                primitives.Add("cubeGap", cube7.Clone());
            }

            if (vector == ShowVectors.Horizontal)
            {
                // For the second member, eatLength = (BeamWidth/2)/tan(RackAngle/2), and the
                // deflection is (BeamWidth/2)·(RackWidth + eatLength − BeamWidth)/eatLength. Beam
                // 20, width 300 and 90° give eat 10 and deflection 290, with BeamWidth/2 more
                // (300) at simplified levels.
                var oneBeamHalfLen = this.BeamWidth * 0.5;
                var eatLength = oneBeamHalfLen / Math.Tan(Angle.ToRadian(this.RackAngle * 0.5));
                var rate = (((this.RackWidth) + eatLength) - this.BeamWidth) / eatLength;
                eatLength = (this.BeamWidth * 0.5) * rate;
                cube4.DeflectionOfLower = eatLength;
                cube4.DeflectionOfUpper = eatLength;
                if (level != DisplayLevelFlag.Normal)
                {
                    eatLength += (this.BeamWidth * 0.5);
                    cube4.DeflectionOfLower = eatLength;
                    cube4.DeflectionOfUpper = eatLength;
                }

                // It is placed on the −YVector edge, facing the first member.
                cube4.ShapeOfLower.Center = (cube1.Point) - (this.YVector * ((this.RackWidth * 0.5) - deflection));
                if (level == DisplayLevelFlag.Normal)
                {
                    primitives.Add("cube2", cube4.Clone());
                }
                else
                {
                    // Simplified horizontal clamps draw two flat faces, cubeO1 and cubeO2, between
                    // the filler's end edges and its bend shape in place of the second member. t
                    // picks their side from the girder setting applied to the sign of
                    // Point.Valvavan of the transformed Normal and ZVector.
                    var m = drawingSurface.TransformMatrix;
                    var t = this.Normal * m;
                    if (this.InvertGirderPositionElRack((Point.Valvavan(t, Point.ZVector) > 0.0d) ? true : false))
                    {
                        t = -this.Normal;
                    }
                    else
                    {
                        t = this.Normal;
                    }

                    var cube16 = new Cube();
                    cube16.ShapeOfLower.Normal = this.YVector;
                    cube16.ShapeOfLower.Vector = this.Normal;
                    var vector1 = t * this.RackHeight * 0.5;
                    var cube17 = cube7.ShapeOfBend;
                    var bendPoint1 = (cube7.ShapeOfLower.get_Edge(0) + cube17.get_Edge(3)) * 0.5 - vector1;
                    cube16.ShapeOfLower.Center = bendPoint1;
                    var cube18 = cube7.ShapeOfBend;
                    var vector2 = cube7.ShapeOfLower.get_Edge(0) - cube18.get_Edge(0);
                    cube16.ShapeOfLower.Height = vector2.Length();
                    cube16.ShapeOfLower.Width = this.RackHeight;
                    cube16.Depth = 0;
                    primitives.Add("cubeO1", cube16);

                    var cube19 = new Cube();
                    cube19.ShapeOfLower.Normal = cube3.YVector;
                    cube19.ShapeOfLower.Vector = this.Normal;
                    var vector5 = t * this.RackHeight * 0.5;
                    var cube20 = cube7.ShapeOfBend;
                    var bendPoint2 = (cube7.ShapeOfUpper.get_Edge(0) + cube20.get_Edge(3)) * 0.5 - vector5;
                    cube19.ShapeOfLower.Center = bendPoint2;
                    var cube21 = cube7.ShapeOfBend;
                    var vector6 = cube7.ShapeOfUpper.get_Edge(0) - cube21.get_Edge(0);
                    cube19.ShapeOfLower.Height = vector6.Length();
                    cube19.ShapeOfLower.Width = this.RackHeight;
                    cube19.Depth = 0;
                    primitives.Add("cubeO2", cube19);
                }
            }
            else
            {
                // Vertical clamps place the second member on the −Normal face.
                var offset = this.Normal * ((this.RackHeight * 0.5) - deflection);
                cube4.ShapeOfLower.Center = (cube1.Point) - offset;
                primitives.Add("cube2", cube4.Clone());
            }

            // The cross member runs from addPoint to the second member's bend centre, read after
            // that member has been moved into place.
            var cube1ShapeBendPoint = cube4.ShapeOfBend.Center;
            if (level != DisplayLevelFlag.MoreSimple)
            {
                if (vector == ShowVectors.Horizontal)
                {
                    // The horizontal cross member's depth is the full distance between the two
                    // bend centres. It is lifted to the top face (the bottom when inverted), less
                    // half of ChildBeamHeight at the Normal level.
                    var cube12 = new Cube();
                    var tVector = cube1ShapeBendPoint - addPoint;
                    cube12.ShapeOfLower.Normal = tVector.UnitVector();
                    cube12.ShapeOfLower.Vector = this.Normal;
                    cube12.ShapeOfLower.Center = addPoint;
                    if (invert)
                    {
                        if (level == DisplayLevelFlag.Normal)
                        {
                            cube12.ShapeOfLower.Center -= this.Normal * ((this.RackHeight * 0.5) - (this.ChildBeamHeight * 0.5));
                        }
                        else
                        {
                            cube12.ShapeOfLower.Center -= this.Normal * (this.RackHeight * 0.5);
                        }
                    }
                    else
                    {
                        if (level == DisplayLevelFlag.Normal)
                        {
                            cube12.ShapeOfLower.Center += this.Normal * ((this.RackHeight * 0.5) - (this.ChildBeamHeight * 0.5));
                        }
                        else
                        {
                            cube12.ShapeOfLower.Center += this.Normal * (this.RackHeight * 0.5);
                        }
                    }

                    if (level == DisplayLevelFlag.Normal)
                    {
                        cube12.ShapeOfLower.Width = this.ChildBeamHeight;
                        cube12.ShapeOfLower.Height = this.ChildBeamWidth;
                    }
                    else
                    {
                        cube12.ShapeOfLower.Width = 0.0d;
                        cube12.ShapeOfLower.Height = 0.0d;
                    }

                    cube12.Depth = addPoint.Distance(cube1ShapeBendPoint);
                    primitives.Add("cubeC", this.ConvertDisplayLevelPrimitiveForBeam(level, cube12));
                }
                else
                {
                    // The vertical cross member is shortened by one member width and aligned with
                    // the bisector of the two outward vectors. It slides along the bisector by
                    // sLen = (RackWidth/2)/cos(RackAngle/2), less ChildBeamHeight/2 at the Normal
                    // level; width 300, 90° and ChildBeamHeight 40 give about 212.1 − 20 = 192.1.
                    var cube13 = new Cube();
                    var tVector = cube1ShapeBendPoint - addPoint;
                    cube13.ShapeOfLower.Normal = tVector.UnitVector();
                    var tVector2 = cube1.Vector + cube3.Vector;
                    cube13.ShapeOfLower.Vector = tVector2.UnitVector();
                    cube13.ShapeOfLower.Center = addPoint + (cube13.ShapeOfLower.Normal * width * 0.5);
                    cube13.Depth = addPoint.Distance(cube1ShapeBendPoint) - width;
                    if (level == DisplayLevelFlag.Normal)
                    {
                        cube13.ShapeOfLower.Width = this.ChildBeamHeight;
                        cube13.ShapeOfLower.Height = this.ChildBeamWidth;
                    }
                    else
                    {
                        cube13.ShapeOfLower.Width = 0.0d;
                        cube13.ShapeOfLower.Height = 0.0d;
                    }

                    var oneLen = Math.Cos(Angle.ToRadian(this.RackAngle * 0.5));
                    var sLen = (this.RackWidth * 0.5) / oneLen;
                    if (level == DisplayLevelFlag.Normal)
                    {
                        sLen = sLen - (this.ChildBeamHeight * 0.5);
                    }

                    // Upper clamps also subtract (ChildBeamWidth/2)·tan(RackAngle/2), slide the
                    // other way, and show the beam only at the Normal level. Down clamps slide
                    // forward and show it at every level except MoreSimple.
                    if (vector == ShowVectors.Upper)
                    {
                        var tLen = Math.Tan(Angle.ToRadian(this.RackAngle * 0.5));
                        sLen = sLen - ((this.ChildBeamWidth * 0.5) * tLen);
                        var eat = cube13.ShapeOfLower.Vector * sLen;
                        cube13.ShapeOfLower.Center -= eat;
                        if (level == DisplayLevelFlag.Normal)
                        {
                            primitives.Add("cubeC", this.ConvertDisplayLevelPrimitiveForBeam(level, cube13));
                        }
                    }
                    else
                    {
                        var eat = cube13.ShapeOfLower.Vector * sLen;
                        cube13.ShapeOfLower.Center += eat;
                        primitives.Add("cubeC", this.ConvertDisplayLevelPrimitiveForBeam(level, cube13));
                    }
                }
            }
            else
            {
                // MoreSimple horizontal clamps get one width-spanning line at each connector, on
                // the child-beam face (−Normal when inverted), pulled back 0.001 along the outward
                // vector.
                if (vector == ShowVectors.Horizontal)
                {
                    var negative = 1.0d;
                    if (!invert)
                    {
                        negative = -1.0d;
                    }

                    var lineS1 = new Line();
                    var vector1 = cube1.Vector * 0.001;
                    var vector2 = cube1.Normal * negative * this.RackHeight * 0.5;
                    var vector3 = cube1.YVector * this.RackWidth * 0.5;
                    var start1 = cube1.Point + vector3 - vector2 - vector1;
                    lineS1.Shape.S = start1;
                    var vector4 = cube1.Vector * 0.001;
                    var vector5 = cube1.Normal * negative * this.RackHeight * 0.5;
                    var vector6 = cube1.YVector * this.RackWidth * 0.5;
                    var end1 = cube1.Point - vector6 - vector5 - vector4;
                    lineS1.Shape.E = end1;
                    primitives.Add("lineS", lineS1);

                    var lineE2 = new Line();
                    var vector7 = cube3.Vector * 0.001;
                    var vector8 = cube3.Normal * negative * this.RackHeight * 0.5;
                    var vector9 = cube3.YVector * this.RackWidth * 0.5;
                    var start2 = cube3.Point + vector9 - vector8 - vector7;
                    lineE2.Shape.S = start2;
                    var vector10 = cube3.Vector * 0.001;
                    var vector11 = cube3.Normal * negative * this.RackHeight * 0.5;
                    var vector12 = cube3.YVector * this.RackWidth * 0.5;
                    var end2 = cube3.Point - vector12 - vector11 - vector10;
                    lineE2.Shape.E = end2;
                    primitives.Add("lineE", lineE2);
                }
            }

            // The same view test as in the rack builders decides whether the clamp cover is drawn.
            if (this.RackCoverType != RackCoverTypes.None)
            {
                var viewMatrix = drawingSurface.TransformReverseMatrix;
                var point = Point.ZVector * viewMatrix;
                if ((point.IsNearXY() == false) || (drawingSurface.Type == DrawingSurfaceType.IsometricView) || (drawingSurface.Type == DrawingSurfaceType.PerspectiveView))
                {
                    primitives.Add("Cover", this.GetPrimitiveRackCoverClamp(drawingSurface.Type == DrawingSurfaceType.IsometricView ? true : false));
                }
            }

            GC.KeepAlive(this);
            return primitives;
        }


        /// <summary>
        /// 干渉チェック用のプリミティブ群を取得する。
        /// </summary>
        /// <returns>プリミティブ群</returns>
        private Primitives GetPrimitivesInterferenceRack()
        {
            // Interference checks use one solid covering the full section swept through the bend
            // instead of separate beams, shaped by CurveShape, plus the cover when one is set.
            var cube1 = this.items[1];

            var primitives = new Primitives();

            var cube2 = new CubeVarious();
            cube2.ShapeOfLower.Normal = this.Vector;
            cube2.ShapeOfLower.Vector = -this.YVector;
            cube2.Theta = this.RackAngle;
            cube2.ShapeOfLower.Center = cube1.Point;
            cube2.ShapeOfLower.Width = this.RackWidth;
            cube2.ShapeOfLower.Height = this.RackHeight;
            cube2.WidthOfUpper = this.RackWidth;
            cube2.HeightOfUpper = this.RackHeight;

            var eatLength = Math.Tan(Angle.ToRadian(this.RackAngle * 0.5));

            switch (this.CurveShape)
            {
                case CurveShapes.RR:
                    cube2.StraightOfLower = this.RackStraightLength;
                    cube2.StraightOfUpper = this.RackStraightLength;
                    // RR deflection is (RackRadius + RackWidth/2)·tan(RackAngle/2), which gives
                    // 450 at 90° with radius 300 and width 300. RL and LL use RackRadius +
                    // RackWidth/2 directly.
                    cube2.DeflectionOfLower = (this.RackRadius + (this.RackWidth * 0.5)) * eatLength;
                    cube2.DeflectionOfUpper = (this.RackRadius + (this.RackWidth * 0.5)) * eatLength;
                    cube2.Type = CubeVarious.TypeFlag.None;
                    break;
                case CurveShapes.RL:
                    cube2.StraightOfLower = this.RackStraightLength;
                    cube2.StraightOfUpper = this.RackStraightLength;
                    cube2.DeflectionOfLower = this.RackRadius + (this.RackWidth * 0.5);
                    cube2.DeflectionOfUpper = this.RackRadius + (this.RackWidth * 0.5);
                    cube2.Type = CubeVarious.TypeFlag.Straight;
                    break;
                case CurveShapes.LL:
                    cube2.DeflectionOfLower = this.RackRadius + (this.RackWidth * 0.5);
                    cube2.DeflectionOfUpper = this.RackRadius + (this.RackWidth * 0.5);
                    cube2.Type = CubeVarious.TypeFlag.SideType1 | CubeVarious.TypeFlag.SideType2;
                    break;
            }

            primitives.Add("cube1", cube2.Clone());
            if (this.RackCoverType != RackCoverTypes.None)
            {
                // The cover is chosen as in the drawing builders: the horizontal cover for the
                // current shape, or the vertical cover.
                if (this.ShowVector == ShowVectors.Horizontal)
                {
                    switch (this.CurveShape)
                    {
                        case CurveShapes.RR:
                            primitives.Add("Cover", this.GetPrimitiveRackCoverHorizontalRR(false));
                            break;
                        case CurveShapes.RL:
                            primitives.Add("Cover", this.GetPrimitiveRackCoverHorizontalRL(false));
                            break;
                        case CurveShapes.LL:
                            primitives.Add("Cover", this.GetPrimitiveRackCoverHorizontalLL(false));
                            break;
                    }
                }
                else
                {
                    primitives.Add("Cover", this.GetPrimitiveRackCoverVertical(false));
                }
            }

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// 干渉チェック用のプリミティブ群を取得する。
        /// </summary>
        /// <returns>プリミティブ群</returns>
        private Primitives GetPrimitivesInterferenceClamp()
        {
            var cube1 = this.items[1];

            var primitives = new Primitives();

            var cube2 = new CubeVarious();
            cube2.Type = CubeVarious.TypeFlag.SideType1 | CubeVarious.TypeFlag.SideType2;
            cube2.ShapeOfLower.Normal = this.Vector;
            cube2.ShapeOfLower.Vector = -this.YVector;
            cube2.Theta = this.RackAngle;
            cube2.ShapeOfLower.Center = cube1.Point;
            cube2.ShapeOfLower.Width = this.RackWidth;
            cube2.ShapeOfLower.Height = this.RackHeight;
            cube2.WidthOfUpper = this.RackWidth;
            cube2.HeightOfUpper = this.RackHeight;

            double aypoint = 0.0d;
            // For horizontal clamps the deflection equals the clamp arm length from
            // SetChainedItem; for vertical ones it is RackWidth/2.
            if (this.ShowVector == ShowVectors.Horizontal)
            {
                var oneBeamHalfLen = this.BeamWidth * 0.5;
                var eatLength = oneBeamHalfLen / Math.Tan(Angle.ToRadian(this.RackAngle * 0.5));
                var rate = (((this.RackWidth - this.BeamWidth) * 0.5) + eatLength) / eatLength;
                aypoint = (this.BeamWidth * 0.5) * rate;
            }
            else
            {
                aypoint = (this.RackWidth * 0.5);
            }

            cube2.DeflectionOfLower = aypoint;
            cube2.DeflectionOfUpper = aypoint;

            primitives.Add("cube1", cube2.Clone());

            if (this.RackCoverType != RackCoverTypes.None)
            {
                primitives.Add("Cover", this.GetPrimitiveRackCoverClamp(false));
            }

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// カバーのプリミティブを取得する
        /// </summary>
        /// <param name="isShading">影付きかどうか</param>
        /// <returns>プリミティブ</returns>
        private Primitive GetPrimitiveRackCoverHorizontalRR(bool isShading)
        {
            // Builds the RR cover as a polygon mesh on the face opposite the child beams: a
            // rectangle over each straight run and a band of quads around the arc, flat for Plane
            // or ridged for Roof.
            var item1 = this.items[1];
            var item2 = this.items[2];

            // Isometric callers ask for the shading subdivision; all other callers use the
            // default.
            DivideSetting setting;
            if (isShading)
            {
                setting = Application.ShadingSettings.DivideSetting;
            }
            else
            {
                setting = Calc.DefaultDivideSetting;
            }

            var radius = this.RackRadius + this.RackWidth;
            // The arc subdivision is based on the outer radius, RackRadius + RackWidth.
            var divideCount = Calc.GetDivideCount(setting, this.RackAngle, radius);
            // The cover goes on the face opposite the child beams, so invert is the negation of
            // the girder flag that the beam builders use.
            var invert = !this.InvertGirderPositionElRack((this.Normal.Z > 0.0d) ? true : false);
            Point baseNormal;
            if (invert)
            {
                baseNormal = -this.Normal;
            }
            else
            {
                baseNormal = this.Normal;
            }

            // roundPointM is half the width across connector 2's end, perpendicular to its outward
            // vector.
            var cross = Point.Cross(item2.Vector, this.Normal);
            var headM = baseNormal * (this.RackHeight * 0.5);
            var widthM = -this.YVector * (this.RackWidth * 0.5);
            var roundPointM = cross * (this.RackWidth * 0.5);
            var straightLenM = this.Vector * this.RackStraightLength;
            var invertStraightLenM = -item2.Vector * this.RackStraightLength;
            var offset = baseNormal * 0.001;
            // lead raises the ridge line of a Roof cover by tan 7° times half the width; width 300
            // gives about 18.4.
            var lead = baseNormal * (Math.Tan(Angle.ToRadian(7.0d)) * (this.RackWidth * 0.5));

            var startPointBeam1 = item1.Point + headM;
            var endPointBeam1 = item2.Point + headM;

            var arc = default(Arc);
            arc.Normal = this.Normal;
            arc.Vector = -this.YVector;
            // The arc centre is RackRadius beyond the +YVector edge at the end of the first
            // straight run, so radius RackRadius traces the inner edge and RackRadius + RackWidth
            // the outer edge.
            arc.Center = startPointBeam1 - widthM + straightLenM + (this.YVector * this.RackRadius);
            arc.Radius = this.RackRadius;
            arc.StartAngle = 0.0d;
            arc.SweepAngle = this.RackAngle;
            var sPoints = arc.Divide(divideCount);
            // The first and last division points are dropped because vert3/vert4 and vert7/vert8
            // already close the band at the arc ends.
            sPoints.RemoveAt(0);
            sPoints.RemoveAt(sPoints.Count - 1);

            arc.Radius = this.RackRadius + this.RackWidth;
            var ePoints = arc.Divide(divideCount);
            ePoints.RemoveAt(0);
            ePoints.RemoveAt(ePoints.Count - 1);

            var mesh = new PolygonMesh();

            var vert1 = mesh.AddVertex((PointF)(startPointBeam1 - widthM + offset), true);
            var vert2 = mesh.AddVertex((PointF)(startPointBeam1 + widthM + offset), true);

            var vert3 = mesh.AddVertex((PointF)(startPointBeam1 - widthM + straightLenM + offset), true);
            var vert4 = mesh.AddVertex((PointF)(startPointBeam1 + widthM + straightLenM + offset), true);

            var vert5 = mesh.AddVertex((PointF)(endPointBeam1 - roundPointM + offset), true);
            var vert6 = mesh.AddVertex((PointF)(endPointBeam1 + roundPointM + offset), true);

            var vert7 = mesh.AddVertex((PointF)(endPointBeam1 - roundPointM + invertStraightLenM + offset), true);
            var vert8 = mesh.AddVertex((PointF)(endPointBeam1 + roundPointM + invertStraightLenM + offset), true);

            // Plane: two straight-run rectangles, then one quad per arc segment, with the last one
            // closing onto vert7 and vert8.
            if (this.RackCoverType == RackCoverTypes.Plane)
            {
                mesh.AddFace(vert1, vert2, vert4, vert3, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                mesh.AddFace(vert6, vert5, vert7, vert8, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
            Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                var beforeStorke1 = vert3;
                var beforeStorke2 = vert4;
                // The loop runs sPoints.Count + 1 times, so the last face reaches the end
                // vertices.
                for (var i = 0; i <= sPoints.Count; ++i)
                {
                    PolygonMesh.Vertex v1;
                    PolygonMesh.Vertex v2;
                    if (i != sPoints.Count)
                    {
                        v1 = mesh.AddVertex((PointF)sPoints[i], true);
                        v2 = mesh.AddVertex((PointF)ePoints[i], true);
                    }
                    else
                    {
                        v1 = vert7;
                        v2 = vert8;
                    }

                    mesh.AddFace(beforeStorke1, beforeStorke2, v2, v1, Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                    beforeStorke1 = v1;
                    beforeStorke2 = v2;
                }
            }
            else if (this.RackCoverType == RackCoverTypes.Roof)
            {
                // Roof: the ridge arc runs at RackRadius + RackWidth/2 and is raised by lead, and
                // each segment gets a front quad and a back quad that meet at the ridge.
                arc.Center = startPointBeam1 - widthM + straightLenM + lead + (this.YVector * this.RackRadius);
                arc.Radius = this.RackRadius + (this.RackWidth * 0.5);
                var sPoints2 = arc.Divide(divideCount);
                sPoints2.RemoveAt(0);
                sPoints2.RemoveAt(sPoints2.Count - 1);

                var vert9 = mesh.AddVertex((PointF)(startPointBeam1 + lead + offset), true);
                var vert10 = mesh.AddVertex((PointF)(startPointBeam1 + lead + straightLenM + offset), true);

                var vert11 = mesh.AddVertex((PointF)(endPointBeam1 + lead + offset), true);
                var vert12 = mesh.AddVertex((PointF)(endPointBeam1 + lead + invertStraightLenM + offset), true);

                mesh.AddFace(vert1, vert9, vert10, vert3, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                mesh.AddFace(vert9, vert2, vert4, vert10, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                mesh.AddFace(vert6, vert11, vert12, vert8, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                mesh.AddFace(vert11, vert5, vert7, vert12, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                var beforeStorke1 = vert3;
                var beforeStorke2 = vert4;
                var beforeBStorke1 = vert10;
                for (var i = 0; i <= sPoints.Count; ++i)
                {
                    PolygonMesh.Vertex v1;
                    PolygonMesh.Vertex v2;
                    PolygonMesh.Vertex v3;
                    if (i != sPoints.Count)
                    {
                        v1 = mesh.AddVertex((PointF)sPoints[i], true);
                        v2 = mesh.AddVertex((PointF)ePoints[i], true);
                        v3 = mesh.AddVertex((PointF)sPoints2[i], true);
                    }
                    else
                    {
                        v1 = vert7;
                        v2 = vert8;
                        v3 = vert12;
                    }

                    mesh.AddFace(beforeStorke1, beforeBStorke1, v3, v1, Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
                   Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);  //手前

                    mesh.AddFace(beforeBStorke1, beforeStorke2, v2, v3, Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
                      Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth); //奥

                    beforeStorke1 = v1;
                    beforeStorke2 = v2;
                    beforeBStorke1 = v3;
                }
            }

            // Faces are reversed when the cover is on the −Normal face, so their orientation
            // follows the side the cover is on.
            if (invert)
            {
                for (var i = 0; i < mesh.FaceCount; ++i)
                {
                    mesh.ReverseAtFace(i);
                }
            }

            // The mesh is wrapped in a primitive with border-only shading alpha and
            // HL_NoneCrossLineMeshInEntity set, as in every cover builder here.
            var device = new ValleLia.Primitives.PolygonMesh();
            device.SetShape(mesh);
            device.ShadingAlphaType = ShadingSettings.AlphaTypes.OnlyBorder;
            device.HL_NoneCrossLineMeshInEntity = true;
            GC.KeepAlive(this);
            return device;
        }

        /// <summary>
        /// Builds the LL cover around the corner where the connector centrelines cross: two quads
        /// for Plane, or four for Roof with a ridge raised by lead.
        /// </summary>
        private Primitive GetPrimitiveRackCoverHorizontalLL(bool isShading)
        {
            var start1 = this.items[1];
            var end1 = this.items[2];

            var invert = !this.InvertGirderPositionElRack((this.Normal.Z > 0.0d) ? true : false);
            var baseNormal = Point.Empty;
            if (invert)
            {
                baseNormal = -this.Normal;
            }
            else
            {
                baseNormal = this.Normal;
            }

            var v = baseNormal;
            var v3 = -this.YVector;
            var v6 = Point.Cross(end1.Vector, this.Normal);
            var headM = v * (this.RackHeight * 0.5);
            var widthM = v3 * (this.RackWidth * 0.5);
            var roundPointM = v6 * (this.RackWidth * 0.5);
            var offset = v * 0.001;
            var length = this.RackWidth * 0.5;
            var lead = v * (Math.Tan(Angle.ToRadian(7.0)) * length);

            var startPointBeam1 = start1.Point + headM;
            var endPointBeam1 = end1.Point + headM;
            var line = ValleLia.Math.Line.Empty;
            // The crossing point S of the two connector centrelines, lifted to the cover face,
            // becomes the outer corner of the cover.
            ValleLia.Math.Line.GetCrossPoint(start1.Point, start1.Point + start1.Vector, end1.Point, end1.Point + end1.Vector, ref line);
            var endPointBeam2 = line.S + headM;

            var mesh = new PolygonMesh();

            var vert1 = mesh.AddVertex((PointF)(startPointBeam1 - widthM + offset), true);
            var vert2 = mesh.AddVertex((PointF)(startPointBeam1 + widthM + offset), true);

            // vert3 and vert6 are the corner offset by both half-widths; vert4 and vert5 are the
            // edges at connector 2.
            var vert3 = mesh.AddVertex((PointF)(endPointBeam2 + widthM + roundPointM + offset), true);
            var vert4 = mesh.AddVertex((PointF)(endPointBeam1 + roundPointM + offset), true);
            var vert5 = mesh.AddVertex((PointF)(endPointBeam1 - roundPointM + offset), true);
            var vert6 = mesh.AddVertex((PointF)(endPointBeam2 - widthM - roundPointM + offset), true);

            if (this.RackCoverType == RackCoverTypes.Plane)
            {
                mesh.AddFace(vert1, vert2, vert3, vert6, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
                Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                mesh.AddFace(vert4, vert5, vert6, vert3, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);
            }
            else if (this.RackCoverType == RackCoverTypes.Roof)
            {
                var vert7 = mesh.AddVertex((PointF)(startPointBeam1 + lead + offset), true);
                var vert8 = mesh.AddVertex((PointF)(endPointBeam2 + lead + offset), true);
                var vert9 = mesh.AddVertex((PointF)(endPointBeam1 + lead + offset), true);

                mesh.AddFace(vert1, vert7, vert8, vert6, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);  //左面

                mesh.AddFace(vert7, vert2, vert3, vert8, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);  //右面

                mesh.AddFace(vert4, vert9, vert8, vert3, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);  //前斜面

                mesh.AddFace(vert9, vert5, vert6, vert8, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);  //後面斜面
            }

            if (invert)
            {
                for (var i = 0; i < mesh.FaceCount; ++i)
                {
                    mesh.ReverseAtFace(i);
                }
            }

            var device = new ValleLia.Primitives.PolygonMesh();
            device.SetShape(mesh);
            device.ShadingAlphaType = ShadingSettings.AlphaTypes.OnlyBorder;
            device.HL_NoneCrossLineMeshInEntity = true;
            GC.KeepAlive(this);
            return device;
        }

        /// <summary>
        /// Builds the RL cover: triangles fanned from a point across from the inner arc cover the
        /// bent side, with quads over the straight runs at each end.
        /// </summary>
        private Primitive GetPrimitiveRackCoverHorizontalRL(bool isShading)
        {
            var item1 = this.items[1];
            var item2 = this.items[2];

            DivideSetting setting;
            if (isShading)
            {
                setting = Application.ShadingSettings.DivideSetting;
            }
            else
            {
                setting = Calc.DefaultDivideSetting;
            }

            var divedeCount = Calc.GetDivideCount(setting, this.RackAngle, this.RackRadius);
            // The division count is rounded up to an even number, so 7 becomes 8.
            if (divedeCount % 2 == 1)
            {
                // 分割数は偶数にそろえる
                divedeCount += 1;
            }

            var invert = !this.InvertGirderPositionElRack(this.Normal.Z > 0.0d ? true : false);
            Point baseNormal;
            if (invert)
            {
                baseNormal = -this.Normal;
            }
            else
            {
                baseNormal = this.Normal;
            }

            var cross = Point.Cross(item2.Vector, this.Normal);
            var headM = baseNormal * (this.RackHeight * 0.5);
            var widthM = -this.YVector * (this.RackWidth * 0.5);
            var roundPointM = cross * (this.RackWidth * 0.5);
            var straightLenM = this.Vector * this.RackStraightLength;
            var invertStraightLenM = -item2.Vector * this.RackStraightLength;
            var offset = baseNormal * 0.001;
            var lead = baseNormal * (Math.Tan(Angle.ToRadian(7.0d)) * (this.RackWidth * 0.5));

            var startPointBeam1 = item1.Point + headM;
            var endPointBeam1 = item2.Point + headM;

            // beam2ToproCut projects connector 2's cover point onto the run line of connector 1;
            // the fan of triangles meets there.
            var beam2ToproCut = ValleLia.Math.Line.Project(startPointBeam1, startPointBeam1 + this.Vector, endPointBeam1);

            var arc = default(Arc);
            arc.Normal = this.Normal;
            arc.Vector = -this.YVector;
            arc.Center = startPointBeam1 - widthM + straightLenM + (this.YVector * this.RackRadius);
            arc.Radius = this.RackRadius;
            arc.StartAngle = 0.0d;
            arc.SweepAngle = this.RackAngle;
            // Only the inner arc (radius RackRadius) is divided; the mitred side is a single
            // straight edge.
            var sPoints = arc.Divide(divedeCount);
            sPoints.RemoveAt(0);
            sPoints.RemoveAt(sPoints.Count - 1);

            var mesh = new PolygonMesh();

            var vert1 = mesh.AddVertex((PointF)(startPointBeam1 + widthM + offset), true);
            var vert2 = mesh.AddVertex((PointF)(startPointBeam1 - widthM + offset), true);
            var vert3 = mesh.AddVertex((PointF)(endPointBeam1 + roundPointM + offset), true);
            var vert4 = mesh.AddVertex((PointF)(endPointBeam1 - roundPointM + offset), true);

            var vert5 = mesh.AddVertex((PointF)(startPointBeam1 - widthM + straightLenM + offset), true);
            var vert6 = mesh.AddVertex((PointF)(endPointBeam1 - roundPointM + invertStraightLenM + offset), true);
            var vert7 = mesh.AddVertex((PointF)(beam2ToproCut + widthM + roundPointM + offset), true);

            if (this.RackCoverType == RackCoverTypes.Plane)
            {
                mesh.AddFace(vert2, vert1, vert7, vert5, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
                 Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                mesh.AddFace(vert3, vert4, vert6, vert7, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
            Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                var beforeVert = vert5;
                for (var i = 0; i <= sPoints.Count; ++i)
                {
                    PolygonMesh.Vertex storkeVert;
                    if (i != sPoints.Count)
                    {
                        storkeVert = mesh.AddVertex((PointF)(sPoints[i] + offset), true);
                    }
                    else
                    {
                        storkeVert = vert6;
                    }

                    // Each face joins the next arc vertex, the previous one and the fan point,
                    // with null passed as the fourth vertex.
                    mesh.AddFace(storkeVert, beforeVert, vert7, null, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShown,
                Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShown);

                    beforeVert = storkeVert;
                }
            }
            else if (this.RackCoverType == RackCoverTypes.Roof)
            {
                var vert8 = mesh.AddVertex((PointF)(startPointBeam1 + lead + offset), true);
                var vert9 = mesh.AddVertex((PointF)(endPointBeam1 + lead + offset), true);
                var vert10 = mesh.AddVertex((PointF)(beam2ToproCut + lead + offset), true);

                // Roof adds a ridge through vert8, vert9 and vert10 and fans from vert10 instead
                // of vert7.
                mesh.AddFace(vert8, vert1, vert7, vert10, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
                 Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                mesh.AddFace(vert2, vert8, vert10, vert5, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                mesh.AddFace(vert3, vert9, vert10, vert7, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                mesh.AddFace(vert9, vert4, vert6, vert10, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                var beforeVert = vert5;
                for (var i = 0; i <= sPoints.Count; ++i)
                {
                    PolygonMesh.Vertex storkeVert;
                    if (i != sPoints.Count)
                    {
                        storkeVert = mesh.AddVertex((PointF)(sPoints[i] + offset), true);
                    }
                    else
                    {
                        storkeVert = vert6;
                    }

                    mesh.AddFace(storkeVert, beforeVert, vert10, null, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShown,
                   Mesh.FaceEdgeFlags.LEdgeShown, Mesh.FaceEdgeFlags.LEdgeShown);

                    beforeVert = storkeVert;
                }
            }

            if (invert)
            {
                for (var i = 0; i < mesh.FaceCount; ++i)
                {
                    mesh.ReverseAtFace(i);
                }
            }

            var device = new ValleLia.Primitives.PolygonMesh();
            device.SetShape(mesh);
            device.ShadingAlphaType = ShadingSettings.AlphaTypes.OnlyBorder;
            device.HL_NoneCrossLineMeshInEntity = true;
            GC.KeepAlive(this);
            return device;
        }

        /// <summary>
        /// 縦曲がりのカバーのプリミティブを取得する。
        /// カバーは床（子桁）の反対の面に付き、直部・曲がり部・直部に沿って帯状に張る。
        /// 上向きの曲がりでは曲がりの内側（YVector 側、半径 RackRadius）、
        /// 下向きでは外側（半径 RackRadius + RackWidth）の面になる。
        /// </summary>
        /// <param name="isShading">影付きかどうか</param>
        /// <returns>プリミティブ</returns>
        private Primitive GetPrimitiveRackCoverVertical(bool isShading)
        {
            var item1 = this.items[1];

            DivideSetting setting;
            if (isShading)
            {
                setting = Application.ShadingSettings.DivideSetting;
            }
            else
            {
                setting = Calc.DefaultDivideSetting;
            }

            // カバー面の外向き（クランプのカバーと同じ向き）と、その面の曲がり半径
            Point viewDir;
            double radius;
            if (this.ShowVector == ShowVectors.Upper)
            {
                viewDir = this.YVector;
                radius = this.RackRadius;
            }
            else
            {
                viewDir = -this.YVector;
                radius = this.RackRadius + this.RackWidth;
            }

            var headM = this.Normal * (this.RackHeight * 0.5);
            // A 0.001 lift keeps cover faces from z-fighting with the beams.
            var offset = viewDir * 0.001;
            // Roof ridges rise tan 7° times half the height above the face centreline, about 4.3
            // for height 70.
            var lead = viewDir * (Math.Tan(Angle.ToRadian(7.0d)) * (this.RackHeight * 0.5));
            var straightLenM = this.Vector * this.RackStraightLength;

            // 曲がりの中心（子桁を回す中心と同じ）
            var center = item1.Point + straightLenM + (this.YVector * (this.RackRadius + (this.RackWidth * 0.5)));

            // カバー面の中心線：始端、直部の終わり、曲がり部の分割点、終端
            var path = new System.Collections.Generic.List<Point>();
            // The path starts at connector 1 on the cover face, runs the straight length, and then
            // follows the arc.
            var start = item1.Point + (viewDir * (this.RackWidth * 0.5));
            path.Add(start);
            var arcStart = start + straightLenM;
            path.Add(arcStart);
            var divideCount = Calc.GetDivideCount(setting, this.RackAngle, radius);
            // At least one arc segment is used, even if the subdivision count comes back below
            // one.
            if (divideCount < 1)
            {
                divideCount = 1;
            }
            // Arc points are arcStart turned about center in equal steps of RackAngle/divideCount;
            // four divisions of 90° give steps of 22.5°.
            for (var i = 1; i <= divideCount; ++i)
            {
                var turnMatrix = Matrix.RotationV(this.Normal, (this.RackAngle / divideCount) * i);
                path.Add(((arcStart - center) * turnMatrix) + center);
            }
            // The last point adds the straight run along Vector turned by RackAngle, so the path
            // has divideCount + 3 points: four divisions give 7 points and 6 bands.
            var endVector = this.Vector * Matrix.RotationV(this.Normal, this.RackAngle);
            path.Add(path[path.Count - 1] + (endVector * this.RackStraightLength));

            var mesh = new PolygonMesh();
            PolygonMesh.Vertex beforeUpper = null;
            PolygonMesh.Vertex beforeLower = null;
            PolygonMesh.Vertex beforeMiddle = null;
            for (var i = 0; i < path.Count; ++i)
            {
                // Each path point gives an upper and a lower edge vertex (±RackHeight/2 along
                // Normal) and, for Roof, a ridge vertex at lead.
                var upper = mesh.AddVertex((PointF)(path[i] + headM + offset), true);
                var lower = mesh.AddVertex((PointF)(path[i] - headM + offset), true);
                PolygonMesh.Vertex middle = null;
                if (this.RackCoverType == RackCoverTypes.Roof)
                {
                    middle = mesh.AddVertex((PointF)(path[i] + lead + offset), true);
                }

                if (i > 0)
                {
                    // Only the two end edges of the band are drawn; the edges between arc pieces
                    // are smooth.
                    var beforeFlags = (i == 1) ? Mesh.FaceEdgeFlags.LEdgeShown : Mesh.FaceEdgeFlags.LEdgeShownSmooth;
                    var afterFlags = (i == path.Count - 1) ? Mesh.FaceEdgeFlags.LEdgeShown : Mesh.FaceEdgeFlags.LEdgeShownSmooth;
                    if (this.RackCoverType == RackCoverTypes.Roof)
                    {
                        // Roof bands are split at the ridge into two quads, and the ridge edge
                        // between them is smooth.
                        mesh.AddFace(beforeUpper, beforeMiddle, middle, upper, beforeFlags, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
                            afterFlags, Mesh.FaceEdgeFlags.LEdgeShown);
                        mesh.AddFace(beforeMiddle, beforeLower, lower, middle, beforeFlags, Mesh.FaceEdgeFlags.LEdgeShown,
                            afterFlags, Mesh.FaceEdgeFlags.LEdgeShownSmooth);
                    }
                    else
                    {
                        mesh.AddFace(beforeUpper, beforeLower, lower, upper, beforeFlags, Mesh.FaceEdgeFlags.LEdgeShown,
                            afterFlags, Mesh.FaceEdgeFlags.LEdgeShown);
                    }
                }

                beforeUpper = upper;
                beforeLower = lower;
                beforeMiddle = middle;
            }

            var device = new ValleLia.Primitives.PolygonMesh();
            device.SetShape(mesh);
            device.ShadingAlphaType = ShadingSettings.AlphaTypes.OnlyBorder;
            device.HL_NoneCrossLineMeshInEntity = true;
            GC.KeepAlive(this);
            return device;
        }

        /// <summary>
        /// Builds the clamp cover from two quads meeting on a mitre line at the corner, or four for
        /// Roof. Horizontal clamps cover the face opposite the child beams; vertical ones cover
        /// −YVector for Down and +YVector otherwise.
        /// </summary>
        private Primitive GetPrimitiveRackCoverClamp(bool isShading)
        {
            var item1 = this.items[1];
            var item2 = this.items[2];

            var showVec = this.ShowVector;

            var invertMatrix = Matrix.RotationV(this.Normal, this.RackAngle);
            // cosHalf is sin((180 − RackAngle)/2), which equals cos(RackAngle/2): 0.7071 at 90°.
            var cosHalf = Math.Sin(Angle.ToRadian((180 - this.RackAngle) * 0.5));

            double coverWidth;
            double coverHeight;
            Point sDirection;
            Point tDirection;
            Point mDirection;
            Point sSide;
            Point tSide;
            Point mSide;
            if (showVec == ShowVectors.Horizontal)
            {
                coverWidth = this.RackWidth;
                coverHeight = this.RackHeight;

                Point viewDir;
                if (!this.InvertGirderPositionElRack((this.Normal.Z > 0.0d) ? true : false))
                {
                    viewDir = -this.Normal;
                }
                else
                {
                    viewDir = this.Normal;
                }

                sDirection = viewDir;
                tDirection = viewDir;
                mDirection = viewDir;

                sSide = Point.Cross(viewDir, this.Vector);
                tSide = sSide * invertMatrix;
                // mSide, the mitre direction, is scaled by 1/cosHalf so the cover keeps its full
                // width across the mitre; at 90°, half of width 300 becomes about 212.1 along the
                // mitre.
                mSide = (sSide + tSide).UnitVector() / cosHalf;
            }
            else
            {
                // Vertical clamps swap the roles: the cover spans RackHeight across and RackWidth
                // deep, and the face direction itself turns by RackAngle.
                coverWidth = this.RackHeight;
                coverHeight = this.RackWidth;

                Point viewDir;
                if (showVec == ShowVectors.Down)
                {
                    viewDir = -this.YVector;
                }
                else
                {
                    viewDir = this.YVector;
                }

                sDirection = viewDir;
                tDirection = viewDir * invertMatrix;
                var vector = sDirection + tDirection;
                // The mitre face direction gets the same 1/cosHalf scaling, so the depth offsets
                // at the mitre line up with both ends.
                mDirection = vector.UnitVector() / cosHalf;

                sSide = Point.Cross(viewDir, this.Vector);
                tSide = sSide;
                mSide = sSide;
            }

            var tan7 = Math.Tan(Angle.ToRadian(7.0d));
            var halfHeight = coverHeight * 0.5;
            var sHead = sDirection * halfHeight;
            var tHead = tDirection * halfHeight;
            var mHead = mDirection * halfHeight;
            var halfWidth = coverWidth * 0.5;
            var sWidth = sSide * halfWidth;
            var tWidth = tSide * halfWidth;
            var mWidth = mSide * halfWidth;
            var sOffset = sDirection * 0.001;
            var tOffset = tDirection * 0.001;
            var mOffset = mDirection * 0.001;
            var leadLength = halfWidth * tan7;
            var sLead = sDirection * leadLength;
            var tLead = tDirection * leadLength;
            var mLead = mDirection * leadLength;

            var startPoint = item1.Point + sHead;
            var endPoint = item2.Point + tHead;

            var beam1ToProCutLine = ValleLia.Math.Line.Empty;
            var end2 = item2.Point + item2.Vector;
            var start2 = item1.Point + item1.Vector;
            // The mitre point is the middle of the closest-approach segment between the two
            // connector centrelines, lifted by mHead.
            ValleLia.Math.Line.GetCrossPoint(item1.Point, start2, item2.Point, end2, ref beam1ToProCutLine);
            var beam1ToproCut = beam1ToProCutLine.Middle + mHead;

            var mesh = new PolygonMesh();

            var upPointFaceFlags = Mesh.FaceEdgeFlags.LEdgeShown;
            // Shaded vertical clamps smooth the third edge flag of every face; in other cases that
            // edge is drawn.
            if (showVec != ShowVectors.Horizontal)
            {
                if (isShading)
                {
                    upPointFaceFlags = Mesh.FaceEdgeFlags.LEdgeShownSmooth;
                }
            }

            var vert1 = mesh.AddVertex((PointF)(startPoint + sWidth + sOffset), true);
            var vert2 = mesh.AddVertex((PointF)(startPoint - sWidth + sOffset), true);
            var vert3 = mesh.AddVertex((PointF)(beam1ToproCut - mWidth + mOffset), true);
            var vert4 = mesh.AddVertex((PointF)(endPoint - tWidth + tOffset), true);
            var vert5 = mesh.AddVertex((PointF)(endPoint + tWidth + tOffset), true);
            var vert6 = mesh.AddVertex((PointF)(beam1ToproCut + mWidth + mOffset), true);

            if (this.RackCoverType == RackCoverTypes.Plane)
            {
                mesh.AddFace(vert1, vert2, vert3, vert6, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               upPointFaceFlags, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                mesh.AddFace(vert4, vert5, vert6, vert3, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
            upPointFaceFlags, Mesh.FaceEdgeFlags.LEdgeShownSmooth);
            }
            else if (this.RackCoverType == RackCoverTypes.Roof)
            {
                var vert7 = mesh.AddVertex((PointF)(startPoint + sLead + sOffset), true);
                var vert8 = mesh.AddVertex((PointF)(beam1ToproCut + mLead + mOffset), true);
                var vert9 = mesh.AddVertex((PointF)(endPoint + tLead + tOffset), true);

                mesh.AddFace(vert1, vert7, vert8, vert6, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               upPointFaceFlags, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                mesh.AddFace(vert9, vert5, vert6, vert8, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               upPointFaceFlags, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                mesh.AddFace(vert7, vert2, vert3, vert8, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               upPointFaceFlags, Mesh.FaceEdgeFlags.LEdgeShownSmooth);

                mesh.AddFace(vert4, vert9, vert8, vert3, Mesh.FaceEdgeFlags.LEdgeShownSmooth, Mesh.FaceEdgeFlags.LEdgeShownSmooth,
               upPointFaceFlags, Mesh.FaceEdgeFlags.LEdgeShownSmooth);
            }

            var device = new ValleLia.Primitives.PolygonMesh();
            device.SetShape(mesh);
            device.ShadingAlphaType = ShadingSettings.AlphaTypes.OnlyBorder;
            device.HL_NoneCrossLineMeshInEntity = true;
            GC.KeepAlive(this);
            return device;
        }
        #endregion

        #region 集計関連
        /// <summary>
        /// 集計用の品目区分を取得する
        /// </summary>
        /// <returns>品目区分</returns>
        private string GetAggregateItemCategory()
        {
            // Builds the item label from translated text chosen by entity type, direction, angle
            // and shape. Angles not near 90° are appended rounded to whole degrees with " °", so
            // 44.6 gives "45 °".
            string category = null;
            var vector = this.ShowVector;

            // For rack elbows, Upper and Down use the inside-bend and outside-bend labels,
            // horizontal right angles choose a label by CurveShape, and other angles use the
            // horizontal-bend label.
            if (this.EntityType == "Facility.ElRackBend.RackElbow")
            {
                if (vector == ShowVectors.Upper)
                {
                    if (this.RackAngle.IsNearValue(90d))
                    {
                        category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.InsideBend");
                    }
                    else
                    {
                        category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.InsideBend") + Calc.Round(this.RackAngle, 0) + " °";
                    }
                }
                else if (vector == ShowVectors.Down)
                {
                    if (this.RackAngle.IsNearValue(90d))
                    {
                        category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.OutsideBend");
                    }
                    else
                    {
                        category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.OutsideBend") + Calc.Round(this.RackAngle, 0) + " °";
                    }
                }
                else if (this.RackAngle.IsNearValue(90d))
                {
                    var shape = this.CurveShape;
                    if (shape == CurveShapes.RR)
                    {
                        category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.LBendRack");
                    }
                    else if (shape == CurveShapes.RL)
                    {
                        category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.OutALBendRack");
                    }
                    else if (shape == CurveShapes.LL)
                    {
                        category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.InALBendRack");
                    }
                }
                else
                {
                    category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.HBendRack") + Calc.Round(this.RackAngle, 0) + " °";
                }

                // Rack and fitting elbows append the Plane or Roof cover label; a bend without a
                // cover adds nothing.
                if (this.RackCoverType == RackCoverTypes.Plane)
                {
                    category += this.GetPartsIDLanguageTranslateText("Facility.ElRackParts.RackCoverTypePlane");
                }
                else if (this.RackCoverType == RackCoverTypes.Roof)
                {
                    category += this.GetPartsIDLanguageTranslateText("Facility.ElRackParts.RackCoverTypeRoof");
                }
            }
            else if (this.EntityType == "Facility.ElRackBend.RackFittingElbow")
            {
                if (vector == ShowVectors.Upper || vector == ShowVectors.Down)
                {
                    category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.VFlexible");
                }
                else
                {
                    category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.HFlexible");
                }

                if (this.RackCoverType == RackCoverTypes.Plane)
                {
                    category += this.GetPartsIDLanguageTranslateText("Facility.ElRackParts.RackCoverTypePlane");
                }
                else if (this.RackCoverType == RackCoverTypes.Roof)
                {
                    category += this.GetPartsIDLanguageTranslateText("Facility.ElRackParts.RackCoverTypeRoof");
                }
            }
            else if (this.EntityType == "Facility.ElRackBend.DuctElbow")
            {
                // Vertical duct elbows always include the angle, even at 90°.
                if (vector == ShowVectors.Upper)
                {
                    category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.InsideBend") + Calc.Round(this.RackAngle, 0) + " °";
                }
                else if (vector == ShowVectors.Down)
                {
                    category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.OutsideBend") + Calc.Round(this.RackAngle, 0) + " °";
                }
                else if (this.RackAngle.IsNearValue(90d))
                {
                    category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.OutALJoint");
                }
                else
                {
                    category = this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.HBend");
                }
            }
            else if (this.EntityType == "Facility.ElRackBend.LacewayElbow")
            {
                // Raceway labels put the rounded angle before the curve text.
                category = Calc.Round(this.RackAngle, 0) + " °" + this.GetPartsIDLanguageTranslateText("Facility.ElRackBend.Curve");
            }

            // Entity types not handled above return null.
            GC.KeepAlive(this);
            return category;
        }
        #endregion

        #region CEQ出力
        /// <summary>
        /// CEQに出力するデータをそろえる
        /// </summary>
        /// <returns>出力データ</returns>
        public override string[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // ベース部分の出力
            var returnValue = this.GetCEQFormatBase(ceqFile);
            // Nothing is exported when the base row is null.
            if (returnValue == null)
            {
                return null;
            }

            this.GetPurpose();

            // チェインアイテム2つを検索し、その方向(上下左右)で分類を作る
            var chains = this.GetCEQExportChains(ceqFile);
            // Both CEQ export chains must have items; otherwise the method returns null at the
            // end.
            if (chains[1].Item != null && chains[2].Item != null)
            {
                // CEQ_GetUpDownType classifies the connector pair. The values U and D are tested
                // below, and any other value takes the remaining branch.
                string chainDirection = this.CEQ_GetUpDownType(chains, 1, 2);

                // 出力項目をすべて初期化し、必要な出力に直す
                returnValue[8] = "0";
                // Slots 8 to 23 are all set to "0" first, so any slot a branch does not fill still
                // holds "0".
                returnValue[9] = "0";
                returnValue[10] = "0";
                returnValue[11] = "0";
                returnValue[12] = "0";
                returnValue[13] = "0";
                returnValue[14] = "0";
                returnValue[15] = "0";
                returnValue[16] = "0";
                returnValue[17] = "0";
                returnValue[18] = "0";
                returnValue[19] = "0";
                returnValue[20] = "0";
                returnValue[21] = "0";
                returnValue[22] = "0";
                returnValue[23] = "0";

                // Raceway elbows write code B1, a sub-code for each direction, W and H (swapped
                // for U and D), N=0 and the bend angle.
                if (this.EntityType == "Facility.ElRackBend.LacewayElbow")
                {
                    returnValue[4] = "B1";
                    if (chainDirection == "U")
                    {
                        returnValue[5] = "5";
                    }
                    else if (chainDirection == "D")
                    {
                        returnValue[5] = "6";
                    }
                    else
                    {
                        returnValue[5] = "2";
                    }

                    if (chainDirection != "U" && chainDirection != "D")
                    {
                        returnValue[6] = "W=" + chains[1].Item.Size.W;
                        returnValue[7] = "H=" + chains[1].Item.Size.H;
                    }
                    else
                    {
                        returnValue[6] = "W=" + chains[1].Item.Size.H;
                        returnValue[7] = "H=" + chains[1].Item.Size.W;
                    }

                    returnValue[8] = "N=0";
                    // The angle between connector 1 reversed and connector 2 equals RackAngle:
                    // outward vectors 120° apart give A=60.
                    var reverseVector = this.items[1].Vector * -1d;
                    var itemVector = this.items[2].Vector;
                    returnValue[9] = "A=" + Point.Angle(reverseVector, itemVector);
                }
                else if (this.EntityType == "Facility.ElRackBend.DuctElbow")
                {
                    var angle = this.RackAngle;
                    // Duct elbows use one set of sub-codes for 90° bends that have a straight
                    // part, and another set, which also writes A=, for all other bends.
                    if (angle.IsNearValue(90d) && (this.RackStraightLength > 0.0d))
                    {
                        returnValue[4] = "B2";
                        if (chainDirection == "U")
                        {
                            returnValue[5] = "8";
                        }
                        else if (chainDirection == "D")
                        {
                            returnValue[5] = "9";
                        }
                        else
                        {
                            returnValue[5] = "2";
                        }

                        if (chainDirection != "U" && chainDirection != "D")
                        {
                            returnValue[6] = "W=" + chains[1].Item.Size.W;
                            returnValue[7] = "H=" + chains[1].Item.Size.H;
                        }
                        else
                        {
                            returnValue[6] = "W=" + chains[1].Item.Size.H;
                            returnValue[7] = "H=" + chains[1].Item.Size.W;
                        }

                        returnValue[8] = "N=0";
                        returnValue[9] = "L=" + this.RackStraightLength;
                    }
                    else
                    {
                        returnValue[4] = "B2";
                        if (chainDirection == "U")
                        {
                            returnValue[5] = "10";
                        }
                        else if (chainDirection == "D")
                        {
                            returnValue[5] = "11";
                        }
                        else
                        {
                            returnValue[5] = "3";
                        }

                        if (chainDirection != "U" && chainDirection != "D")
                        {
                            returnValue[6] = "W=" + chains[1].Item.Size.W;
                            returnValue[7] = "H=" + chains[1].Item.Size.H;
                        }
                        else
                        {
                            returnValue[6] = "W=" + chains[1].Item.Size.H;
                            returnValue[7] = "H=" + chains[1].Item.Size.W;
                        }

                        returnValue[8] = "N=0";
                        returnValue[9] = "L=" + this.RackStraightLength;
                        returnValue[10] = "A=" + angle;
                    }
                }
                else if (this.EntityType == "Facility.ElRackBend.RackElbow")
                {
                    var showVector = this.ShowVector;
                    // For horizontal rack elbows, V= is −Normal unless the girder is inverted, in
                    // which case it is Normal, the face opposite the child beams. The sub-code
                    // depends on CurveShape, and LL writes the radius as L= with N=0.
                    if (showVector == ShowVectors.Horizontal)
                    {
                        // 水平方向
                        string upDownStr = null;
                        if (!this.InvertGirderPositionElRack((this.Normal.Z > 0.0d) ? true : false))
                        {
                            var invertVector = -this.Normal;
                            upDownStr = "V=" + invertVector.ToCEQString();
                        }
                        else
                        {
                            var normalVector = this.Normal;
                            upDownStr = "V=" + normalVector.ToCEQString();
                        }

                        if (this.CurveShape == CurveShapes.LL)
                        {
                            returnValue[4] = "D1";
                            returnValue[5] = "4";
                            returnValue[6] = "W=" + chains[1].Item.Size.W;
                            returnValue[7] = "H=" + chains[1].Item.Size.H;
                            returnValue[8] = "N=0";
                            returnValue[9] = "L=" + this.RackRadius;
                            returnValue[10] = upDownStr;
                        }
                        else if (this.CurveShape == CurveShapes.RR)
                        {
                            returnValue[4] = "D1";
                            returnValue[5] = "5";
                            returnValue[6] = "W=" + chains[1].Item.Size.W;
                            returnValue[7] = "H=" + chains[1].Item.Size.H;
                            returnValue[8] = "N=" + this.RackStraightLength;
                            returnValue[9] = "R=" + this.RackRadius;
                            returnValue[10] = "A=" + this.RackAngle;
                            returnValue[11] = upDownStr;
                        }
                        else if (this.CurveShape == CurveShapes.RL)
                        {
                            returnValue[4] = "D1";
                            returnValue[5] = "2";
                            returnValue[6] = "W=" + chains[1].Item.Size.W;
                            returnValue[7] = "H=" + chains[1].Item.Size.H;
                            returnValue[8] = "N=" + this.RackStraightLength;
                            returnValue[9] = "R=" + this.RackRadius;
                            returnValue[10] = "A=" + this.RackAngle;
                            returnValue[11] = upDownStr;
                        }
                    }
                    else
                    {
                        // 垂直方向
                        string upDownType = null;
                        // Vertical rack elbows write V= as −YVector for Down and YVector for
                        // Upper, swap W and H, and choose a sub-code for bends not near 90° or for
                        // each direction at 90°.
                        if (showVector == ShowVectors.Down)
                        {
                            var invertVector = -this.YVector;
                            upDownType = "V=" + invertVector.ToCEQString();
                        }
                        else
                        {
                            var yVector = this.YVector;
                            upDownType = "V=" + yVector.ToCEQString();
                        }

                        if (!this.RackAngle.IsNearValue(90d))
                        {
                            returnValue[4] = "D1";
                            returnValue[5] = "16";
                            returnValue[6] = "W=" + chains[1].Item.Size.H;
                            returnValue[7] = "H=" + chains[1].Item.Size.W;
                            returnValue[8] = "N=" + this.RackStraightLength;
                            returnValue[9] = "A=" + this.RackAngle;
                            returnValue[10] = upDownType;
                        }
                        else if (showVector == ShowVectors.Down)
                        {
                            returnValue[4] = "D1";
                            returnValue[5] = "12";
                            returnValue[6] = "W=" + chains[1].Item.Size.H;
                            returnValue[7] = "H=" + chains[1].Item.Size.W;
                            returnValue[8] = "R=" + this.RackRadius;
                            returnValue[9] = "N=" + this.RackStraightLength;
                            returnValue[10] = upDownType;
                        }
                        else if (showVector == ShowVectors.Upper)
                        {
                            returnValue[4] = "D1";
                            returnValue[5] = "11";
                            returnValue[6] = "W=" + chains[1].Item.Size.H;
                            returnValue[7] = "H=" + chains[1].Item.Size.W;
                            returnValue[8] = "R=" + this.RackRadius;
                            returnValue[9] = "N=" + this.RackStraightLength;
                            returnValue[10] = upDownType;
                        }
                    }
                }
                else if (this.EntityType == "Facility.ElRackBend.RackFittingElbow")
                {
                    // Fitting elbows use one sub-code for each orientation, with the same V= rules
                    // as rack elbows.
                    var showVector = this.ShowVector;
                    if (showVector == ShowVectors.Horizontal)
                    {
                        string upDownStr = null;
                        if (!this.InvertGirderPositionElRack((this.Normal.Z > 0.0d) ? true : false))
                        {
                            var invertVector = -this.Normal;
                            upDownStr = "V=" + invertVector.ToCEQString();
                        }
                        else
                        {
                            var normalVector = this.Normal;
                            upDownStr = "V=" + normalVector.ToCEQString();
                        }

                        returnValue[4] = "D1";
                        returnValue[5] = "15";
                        returnValue[6] = "W=" + chains[1].Item.Size.W;
                        returnValue[7] = "H=" + chains[1].Item.Size.H;
                        returnValue[8] = "L=" + this.RackRadius;
                        returnValue[9] = "N=0";
                        returnValue[10] = "A=" + this.RackAngle;
                        returnValue[11] = upDownStr;
                    }
                    else
                    {
                        string upDownStr = null;
                        if (showVector == ShowVectors.Down)
                        {
                            var invertVector = -this.YVector;
                            upDownStr = "V=" + invertVector.ToCEQString();
                        }
                        else
                        {
                            var yVector = this.YVector;
                            upDownStr = "V=" + yVector.ToCEQString();
                        }

                        returnValue[4] = "D1";
                        returnValue[5] = "16";
                        returnValue[6] = "W=" + chains[1].Item.Size.H;
                        returnValue[7] = "H=" + chains[1].Item.Size.W;
                        returnValue[8] = "N=0";
                        returnValue[9] = "A=" + this.RackAngle;
                        returnValue[10] = upDownStr;
                    }
                }

                // The common tail holds the start point, both chain descriptions, Vector, YVector
                // and the work code. Slot 36 is "0" for file versions below 7.0 and empty from 7.0
                // on.
                returnValue[24] = string.Empty;
                returnValue[25] = "0";
                returnValue[26] = this.GetCEQPoint(ceqFile, chains[1].Item.Point);
                returnValue[27] = this.GetCEQFormatChains(ceqFile, chains[1]);
                returnValue[28] = this.GetCEQFormatChains(ceqFile, chains[2]);
                returnValue[29] = "0";
                returnValue[30] = "0";
                var vector5 = this.Vector;
                returnValue[31] = vector5.ToCEQString();
                var vector6 = this.YVector;
                returnValue[32] = vector6.ToCEQString();
                returnValue[33] = this.GetCEQELWorkCode();
                returnValue[34] = "0";
                returnValue[35] = "0";
                if (ceqFile.FileVersion < 7.0)
                {
                    returnValue[36] = "0";
                }
                else
                {
                    returnValue[36] = string.Empty;
                }

                GC.KeepAlive(this);
                return returnValue;
            }

            return null;
        }
        #endregion

        #region CEQ関連
        /// <summary>
        /// CEQエクスポート用のノードを取得する
        /// </summary>
        /// <returns>エクスポート用のノードを取得する</returns>
        /// <remarks>ノードが前の構成物のノードによっては出力するノードを入れ替える必要がある。</remarks>
        public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
        {
            // Returns the two nodes in connector order unless reverse is set. reverse comes in by
            // ref, and this method only ever sets it to true.
            var items = this.GetCEQNodeChains();

            // 前の構成物のノードによっては出力するノードを入れ替える
            if (nodeBefore != null)
            {
                // The order is flipped for a parent whose previous node is connector 1's node, or
                // for a child whose previous node is connector 2's node.
                var node1 = items[1].Node;
                if (node1 != null && (nodeBefore.ID == node1.ID))
                {
                    if (isParent == true)
                    {
                        reverse = true;
                    }
                }
                else
                {
                    var node2 = items[2].Node;
                    if (node2 != null && (nodeBefore.ID == node2.ID))
                    {
                        if (isParent == false)
                        {
                            reverse = true;
                        }
                    }
                }
            }

            ContainerNode[] nodes = new ContainerNode[2];
            if (!reverse)
            {
                nodes[0] = items[1].Node;
                nodes[1] = items[2].Node;
            }
            else
            {
                nodes[0] = items[2].Node;
                nodes[1] = items[1].Node;
            }

            System.GC.KeepAlive(this);
            return nodes;
        }
        #endregion

        #region 固定部材
        /// <summary>
        /// 固定部材配線のCEQファイルの取込処理を行う
        /// </summary>
        public static bool CEQElectric_SetParameter(CEQItem item)
        {
            // Handles CEQ import items by BE code. For codes not listed, ret stays false and the
            // method returns before any connector is changed.
            bool ret = false;
            var electric = item.Electric;
            switch (item.BECodeT)
            {
                case "B":
                    switch (item.BECodeL)
                    {
                        case 1:
                            switch (item.BECodeS)
                            {
                                case 2: // L型
                                case 5: // コーナー
                                case 6: // 逆L
                                    {
                                        ret = true;
                                        // A missing or zero A value is treated as 90°. Right-angle
                                        // B/1 items are rewritten to B0104 with sub-code 4, and
                                        // the old code is kept in BECodeBefore.
                                        var angle = electric.ShapeDatas.GetDouble("A", 90.0d);
                                        if (angle.IsNearZero())
                                        {
                                            angle = 90.0d;
                                        }

                                        if (angle.IsNearValue(90.0d))
                                        {
                                            item.BECodeBefore = item.BECode;
                                            item.BECode = "B0104";
                                            item.BECodeS = 4;
                                        }
                                    }

                                    break;
                            }

                            break;

                        case 2:
                            switch (item.BECodeS)
                            {
                                case 2: // Z型
                                case 3: // 逆Z型
                                case 8: // 上がりL型
                                case 9: // 下がりL型
                                case 10: // 上がり逆L型
                                case 11: // 下がり逆L型
                                    ret = true;
                                    // B/2 items copy L into the straight length 直部長さ.
                                    electric.Parameters.SetDouble("直部長さ", electric.ShapeDatas.GetDouble("L", 0.0d));
                                    break;
                            }

                            break;
                    }

                    break;
                case "D":
                    if (item.BECodeL == 1)
                    {
                        switch (item.BECodeS)
                        {
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                            case 11:
                            case 12:
                            case 13:
                            case 14:
                            case 15:
                            case 16:
                                ret = true;
                                // D/1 items take the larger of R and L as 半径 and N as 直部長さ, then
                                // set 分岐形状 according to the sub-code; sub-codes 15 and 16 set no
                                // shape.
                                electric.Parameters.SetDouble("半径", Math.Max(electric.ShapeDatas.GetDouble("R", 0.0d), electric.ShapeDatas.GetDouble("L", 0.0d)));
                                electric.Parameters.SetDouble("直部長さ", electric.ShapeDatas.GetDouble("N", 0.0d));

                                switch (item.BECodeS)
                                {
                                    case 2:
                                    case 3:
                                        electric.Parameters.SetString("分岐形状", "RL");
                                        break;
                                    case 4:
                                        {
                                            // Sub-code 4 (LL) adds the straight length to the
                                            // radius: R 300 and N 100 give 半径 400.
                                            var radius = electric.Parameters.GetDouble("半径");
                                            var straightLen = electric.Parameters.GetDouble("直部長さ");
                                            var bendRadius = straightLen + radius;

                                            electric.Parameters.SetDouble("半径", bendRadius);
                                            electric.Parameters.SetString("分岐形状", "LL");
                                            break;
                                        }

                                    case 5:
                                    case 11:
                                    case 12:
                                    case 13:
                                    case 14:
                                        electric.Parameters.SetString("分岐形状", "RR");
                                        break;
                                }

                                break;
                        }
                    }

                    break;
            }

            if (!ret)
            {
                return false;
            }

            // The angle is read again, with the same zero-to-90 rule, to orient the connectors.
            var angle2 = electric.ShapeDatas.GetDouble("A", 90.0d);
            if (angle2.IsNearZero())
            {
                angle2 = 90.0d;
            }

            // Connector 0 points against MajorVector; connector 1 starts along MajorVector, and
            // RotateV is applied to it with NormalVector and the angle.
            var normal = item.Facility.MajorVector * -1.0d;
            item.Facility.ConnectItems[0].Vector = normal;
            item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
            item.Facility.ConnectItems[1].Vector.RotateV(item.Facility.NormalVector, angle2);

            var connect2 = item.Facility.ConnectItems[0];
            var point2 = connect2.Point + connect2.Vector;
            var line1 = new ValleLia.Math.Line(item.Facility.ConnectItems[0].Point, point2);

            var connect3 = item.Facility.ConnectItems[1];
            var point3 = connect3.Point + connect3.Vector;
            var line2 = new ValleLia.Math.Line(item.Facility.ConnectItems[1].Point, point3);
            var line3 = ValleLia.Math.Line.Empty;
            // NodeBasePoint is set where the two connector lines cross, or to connector 0's point
            // when they do not cross.
            if (line1.GetCrossPoint(line2, ref line3))
            {
                item.Facility.NodeBasePoint = line3.S;
            }
            else
            {
                var connectItem1 = item.Facility.ConnectItems[0];
                item.Facility.NodeBasePoint = connectItem1.Point;
            }

            return ret;
        }
        #endregion

        #region コピー情報の調整

        public override void ReviseRackCoverType()
        {
            // After the base revision, a Roof cover on a vertical Rack bend is turned into Plane,
            // the same rule the RackCoverType setter applies.
            base.ReviseRackCoverType();
            if (this.RackCoverType == RackCoverTypes.Roof)
            {
                if (this.ShowType == ShowTypes.Rack)
                {
                    if (this.ShowVector != ShowVectors.Horizontal)
                    {
                        this.RackCoverType = RackCoverTypes.Plane;
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// 懸垂部材アイテムの角度によって、桁縦型の内半径を変更する
        /// </summary>
        /// <remarks>
        /// 上がり、下がり、水平でそれぞれ別々の内半径の既定値を設定する。
        /// </remarks>
        public void SetRackVerticalByDefRadiusIn()
        {
            // Rack bends only: the default inner radius comes from the application parameters (600
            // for Upper and Down, 300 for horizontal when the parameter is unset) and is applied
            // as text through SetParameter.
            if (ShowType == ShowTypes.Rack)
            {
                if (ShowVector == ShowVectors.Upper)
                {
                    var radius = Application.Parameters.GetDouble("ElRackBendUpRadiusIn", 600);
                    SetParameter("半径", radius.ToString());
                }
                else if (ShowVector == ShowVectors.Down)
                {
                    var radius = Application.Parameters.GetDouble("ElRackBendDownRadiusIn", 600);
                    SetParameter("半径", radius.ToString());
                }
                else if (ShowVector == ShowVectors.Horizontal)
                {
                    var radius = Application.Parameters.GetDouble("ElRackBendRadiusIn", 300);
                    SetParameter("半径", radius.ToString());
                }
            }

            GC.KeepAlive(this);
        }


        public bool IsElRackBendEntity()
        {
            // ShowVector only returns Horizontal, Upper or Down, so this is true for every Rack
            // bend and false for every other show type.
            if (ShowType == ShowTypes.Rack)
            {
                if (ShowVector == ShowVectors.Upper)
                {
                    return true;
                }
                else if (ShowVector == ShowVectors.Down)
                {
                    return true;
                }
                else if (ShowVector == ShowVectors.Horizontal)
                {
                    return true;
                }
            }

            return false;
        }

        public bool NeedSubKeyBySpotPartsEdit()
        {
            // Any bend not near 90° needs a sub-key, and so do vertical Rack bends at 90°.
            if (90d.IsNearValue(RackAngle) == false)
            {
                GC.KeepAlive(this);
                return true;
            }

            if (ShowType == ShowTypes.Rack)
            {
                if (ShowVector == ShowVectors.Upper || ShowVector == ShowVectors.Down)
                {
                    return true;
                }
            }

            return false;
        }

        public override bool IsSizeSwap()
        {
            // A size swap is refused when Normal lies along Z, allowed when Normal is horizontal,
            // and otherwise allowed only when RackWidth is less than RackHeight.
            if (this.Normal.IsParallel(Point.ZVector))
            {
                // Z方向はダメ
                GC.KeepAlive(this);
                return false;
            }

            if (this.Normal.IsVertical(Point.ZVector))
            {
                // Normalが横になっているときはOK
                GC.KeepAlive(this);
                return true;
            }

            // ZとNormalが平行ではなく、Zに垂直ではない場合
            if (this.RackWidth < this.RackHeight)
            {
                return true;
            }

            return false;
        }

        public override bool IsQuestionParts(params ChainedItem[] itemChecks)
        {
            // Expects at least two connectors. After the base test, a bend whose angle, worked out
            // as in RackAngle, is more than 100° is treated as a placeholder; outward vectors 70°
            // apart give 110.
            if (base.IsQuestionParts(itemChecks))
            {
                return true;
            }

            var angle = (180.0d - itemChecks[0].Vector.Angle(itemChecks[1].Vector));
            GC.KeepAlive(this);
            if (angle > 100)
            {
                return true;
            }

            return false;
        }
    }
}
