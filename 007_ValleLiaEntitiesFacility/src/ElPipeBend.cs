/*
 * Models an electrical conduit elbow whose shape comes from two chained connection items, numbered
 * 1 and 2, and a bend radius stored as strings in the parts system data. BendAngle is derived from
 * the angle between the two chain vectors, and BendRadius and MaxBendRadius read stored values
 * with fallbacks. From these the class builds the bend arc, its length and the per-side tangent
 * length tan(angle/2)·radius. SetChainedItem uses that tangent length to place both chain points,
 * so every radius write is followed by ReSetChainedItem. The same values feed the drawing
 * primitives, the drag trackers, name-keyed parameter get/set, property dialog lists and states,
 * aggregation rows and CEQ import and export.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using System.Linq;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 電気設備配管部品のベンドクラスです。
	/// </summary>
	[Serializable]
    public class ElPipeBend : ElRackParts, IModifyRadiusOfBend, IDordeNoExport
	{
        /// <summary>
        /// クラスのインスタンスを初期化します。
        /// </summary>
        public ElPipeBend()
		    : base()
		{
		}

        /// <summary>
        /// ベンドルートの角度を取得します。
        /// </summary>
        public double BendAngle
        {
            get
            {
                // Stays at 90 degrees when either chain item is missing, which happens after
                // SetChainedItem rejects a degenerate angle and leaves the collection empty.
                double angle = 90;
                ChainedItem chain1 = this.get_ChainedItem(1);
                ChainedItem chain2 = this.get_ChainedItem(2);
                if ((chain1 != null) && (chain2 != null))
                {
                    // Chain vectors point outward from the corner, so opposite vectors (angle 180
                    // between them) give a bend of 0, perpendicular vectors give 90, and equal
                    // vectors give 180. Values are in degrees, because later code passes them
                    // through Angle.ToRadian.
                    angle = 180 - Point.Angle(chain1.Vector, chain2.Vector);
                }

                // KeepAlive only keeps this instance reachable up to here and has no effect on the
                // returned value; the same holds for every later KeepAlive call in this class.
                GC.KeepAlive(this);
                return angle;
            }
        }

        /// <summary>
        /// ベンドルートの最大曲がり半径を取得/設定します。
        /// </summary>
        public double MaxBendRadius
        {
            get
            {
                // Lookup order is "最大曲がり半径", then "曲がり半径", then the parts item's "パラメータ①", then
                // 250. A stored value that converts to 0 counts as unset and falls through to the
                // next source.
                double maxBendRadius = StringConvert.ToDouble(this.get_PartsSystemData("最大曲がり半径"));
                if (maxBendRadius == 0)
                {
                    maxBendRadius = StringConvert.ToDouble(this.get_PartsSystemData("曲がり半径"));
                    if (maxBendRadius == 0)
                    {
                        // 250 is used only when there is no parts item, no parametric values, or
                        // an empty "パラメータ①". A non-empty parametric string replaces it, even if it
                        // converts to 0.
                        maxBendRadius = 250;
                        PartsItem partsItem = this.GetPartsItem();
                        if ((partsItem != null) && (partsItem.ParametricValues != null))
                        {
                            string value;
                            string s = "パラメータ①";
                            value = partsItem.ParametricValues.GetValue(s);
                            if (!string.IsNullOrEmpty(value))
                            {
                                maxBendRadius = StringConvert.ToDouble(value);
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
                return maxBendRadius;
            }

            set
            {
                // The comparison is made against the effective maximum, fallbacks included.
                // Example: max 300 and radius 200, then setting 300 writes only "曲がり半径"=300, while
                // setting 400 writes both keys as 400. Setting 300 when the radius is already 300
                // writes nothing and skips Backup.
                if (this.MaxBendRadius == value)
                {
                    if (this.BendRadius != value)
                    {
                        // Backup runs before any store write, and only when something will
                        // actually change.
                        this.Backup();
                        double d = value;
                        string s = "曲がり半径";
                        this.set_PartsSystemData(s, d.ToString());
                        // SetChainedItem derives chain lengths from BendRadius, so the chains are
                        // reset after each radius write to keep their points consistent with the
                        // new value.
                        this.ReSetChainedItem();
                    }
                }
                else
                {
                    // A new maximum also becomes the current radius, so after this branch both
                    // keys hold the same value.
                    this.Backup();
                    double d2 = value;
                    string s2 = "最大曲がり半径";
                    this.set_PartsSystemData(s2, d2.ToString());
                    double d3 = value;
                    string s3 = "曲がり半径";
                    this.set_PartsSystemData(s3, d3.ToString());
                    this.ReSetChainedItem();
                }
            }
        }

        /// <summary>
        /// ベンドルートの曲がり半径を取得/設定します。
        /// </summary>
        public double BendRadius
        {
            get
            {
                // Same fallback chain as MaxBendRadius without the maximum key, so the current
                // radius never reads "最大曲がり半径". The two can therefore differ when only "曲がり半径" was
                // written.
                double bendRadius = StringConvert.ToDouble(this.get_PartsSystemData("曲がり半径"));
                if (bendRadius == 0)
                {
                    bendRadius = 250;
                    PartsItem partsItem = this.GetPartsItem();
                    if ((partsItem != null) && (partsItem.ParametricValues != null))
                    {
                        string value;
                        string s = "パラメータ①";
                        value = partsItem.ParametricValues.GetValue(s);
                        if (!string.IsNullOrEmpty(value))
                        {
                            bendRadius = StringConvert.ToDouble(value);
                        }
                    }
                }

                GC.KeepAlive(this);
                return bendRadius;
            }

            set
            {
                // Writes only the current radius and leaves the maximum untouched. No clamping
                // happens here; the BendLength branch of SetParameter caps the value at
                // MaxBendRadius before calling this.
                if (this.BendRadius != value)
                {
                    this.Backup();
                    double d = value;
                    string s = "曲がり半径";
                    this.set_PartsSystemData(s, d.ToString());
                    this.ReSetChainedItem();
                }
            }
        }

        /// <summary>
        /// 外形のサイズ値を取得します。
        /// </summary>
        public double OutDiameter
        {
            get
            {
                // Has no fallback, so an unset "外径サイズ" yields 0. That makes SetBendRadius's lower
                // clamp 0 and the drawn cylinder radius 0.
                double outDiameter = StringConvert.ToDouble(this.get_PartsSystemData("外径サイズ"));

                GC.KeepAlive(this);
                return outDiameter;
            }
        }

        /// <summary>
        /// 曲がり部分の円弧を取得します。
        /// </summary>
        public ValleLia.Math.Arc BendArc
        {
            get
            {
                // Requires chain item 1 to exist, because its point anchors the arc.
                ValleLia.Math.Arc arc = new ValleLia.Math.Arc();
                {
                    Point normal = this.Normal;
                    arc.Normal = normal;
                    // The start direction is -YVector and the centre is chain 1's point plus
                    // YVector·radius, so at StartAngle 0 the arc passes exactly through chain 1's
                    // point. Example: radius 250 and angle 90 give a quarter arc of radius 250
                    // that starts at chain 1.
                    Point vector = -base.YVector;
                    arc.Vector = vector;
                    Point middlePoint = base.YVector * this.BendRadius;
                    Point center = this.items[1].Point + middlePoint;
                    arc.Center = center;
                    arc.StartAngle = 0;
                    // The sweep follows the live BendAngle, so the arc shrinks to nothing for a
                    // straight joint and would approach a half circle near 180 degrees.
                    arc.SweepAngle = this.BendAngle;
                    arc.Radius = this.BendRadius;
                    return arc;
                }
            }
        }

        /// <summary>
        /// 曲がりの始点から終点までの距離を取得します。
        /// </summary>
        public double Length
        {
            get
            {
                double length;
                ValleLia.Math.Arc arc = this.BendArc;
                // Delegates to BendArc, so the result changes whenever BendRadius or BendAngle
                // changes. It is exposed through GetParameter as "BendPartLengthRealLines".
                length = arc.Length();

                GC.KeepAlive(this);
                return length;
            }
        }

        /// <summary>
        /// 配管サイズの書式を取得します。
        /// </summary>
        public string FormatedSize
        {
            get
            {
                // Stays null when the pipe is neither thin nor thick. Otherwise the "PipeSize"
                // text from GetParameter gets a "C" (thin) or "G" (thick) prefix. Example: a thin
                // pipe with chain 1 size 19 and no base override gives "C19".
                string size = null;
                if (this.IsElPipeThin())
                {
                    // GetParameter asks the base class first, so a base-class "PipeSize" value
                    // takes precedence over this class's chain-size lookup.
                    this.GetParameter("PipeSize", ref size);
                    size = "C" + size;
                }
                else if (this.IsElPipeThick())
                {
                    this.GetParameter("PipeSize", ref size);
                    size = "G" + size;
                }

                GC.KeepAlive(this);
                return size;
            }
        }

        /// <summary>
        /// プロパティダイアログの保温項目表示の有無を取得します。
        /// </summary>
        public override bool EnablePropertyInsulation
        {
            get
            {
                // These dialog flags are constants for this part: insulation, parts subset and
                // flow items are hidden, while purpose, double/single and single ID items are
                // shown.
                return false;
            }
        }

        /// <summary>
        /// プロパティダイアログの用途項目表示の有無を取得します。
        /// </summary>
        public override bool EnablePropertyPurpose
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// プロパティダイアログの部品セット項目表示の有無を取得します。
        /// </summary>
        public override bool EnablePropertyPartsSubSet
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// プロパティダイアログの両片表示の有無を取得します。
        /// </summary>
        public override bool EnablePropertyDoubleSingle
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// プロパティダイアログの単品IDの有無を取得します。
        /// </summary>
        public override bool EnablePropertySingleID
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// プロパティダイアログの流用の有無を取得します。
        /// </summary>
        public override bool EnablePropertyFlowDisp
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// コンテナのパラメータを設定します。
        /// </summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">パラメータの値</param>
        /// <returns>true:成功、false:失敗</returns>
        private bool SetContainerParameter(string name, string value)
        {
            // Only "Joint" is handled here. Without a container, "Joint" reports success and does
            // nothing, and any other name reports failure so SetParameter can return false.
            Container container = (this.FindEntity(this.ContainerID)) as Container;
            if (container == null)
            {
                if (name == "Joint")
                {
                    GC.KeepAlive(this);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            if (name == "Joint")
            {
                char[] seperator = new char[] { '|' };
                // Only the first '|'-separated segment is used, as a parts folder path. Example:
                // "folderA|extra" uses "folderA".
                string[] sub = value.Split(seperator);
                if ((sub != null) && (sub.Length > 0) && !string.IsNullOrEmpty(sub[0]))
                {
                    string shapeType = "";
                    string pa = sub[0];
                    // When no folder matches the path, shapeType stays empty, yet SetWorkPath is
                    // still called with the path and this entity's ID.
                    PartsFolder container_PartsFolder = this.GetPartsSheets().GetPartsFolder(pa);
                    if (container_PartsFolder != null)
                    {
                        shapeType = container_PartsFolder.GetPropertyValue("形状タイプ");
                    }

                    string pa2 = sub[0];
                    container.SetWorkPath(pa2, shapeType, this.ID);
                }

                // "Joint" reports success even when the first segment is empty and nothing is
                // passed to the container.
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// ベンドルートの曲がり半径を取得/設定します。
        /// </summary>
        /// <param name="value">曲がり半径の値</param>
        private void SetBendRadius(double value)
        {
            // Used for tracker drags. A request equal to the current radius is ignored; otherwise
            // the value is clamped to half the outer diameter, then limited by each neighbouring
            // connection, and finally stored through MaxBendRadius. Example: outer diameter 22
            // turns a request of 5 into 11.
            if (this.BendRadius != value)
            {
                this.Backup();
                if (value < this.OutDiameter * 0.5)
                {
                    value = this.OutDiameter * 0.5;
                }

                {
                    // Without a container node the neighbour checks are skipped, so only the
                    // half-diameter clamp applies.
                    ContainerNode ct = this.GetContainerNode();
                    if (ct != null)
                    {
                        // Node index i maps to chain number i+1, so nodes 0 and 1 are checked
                        // against chains 1 and 2.
                        for (int i = 0; i < 2; i++)
                        {
                            ContainerNode node = ct.get_Node(i);
                            if (node != null)
                            {
                                int chainNo = i + 1;
                                if (this.items[(short)chainNo] != null)
                                {
                                    Pipe pipe = (this.FindEntity(node.ID)) as Pipe;
                                    // If the neighbour is not a Pipe and this end is not a
                                    // ConnectEnd, growth is refused by returning early (after
                                    // Backup has run) and the radius is left unchanged. Shrinking
                                    // is still allowed.
                                    if (pipe == null)
                                    {
                                        if (!this.items[(short)chainNo].ConnectEnd)
                                        {
                                            if (this.BendRadius < value)
                                            {
                                                return;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // An inverted neighbour route gets the same rule: the
                                        // radius may shrink but not grow.
                                        if (pipe.IsInversionRoute())
                                        {
                                            if (this.BendRadius < value)
                                            {
                                                return;
                                            }
                                        }

                                        // l is the neighbour pipe's straight length.
                                        // NewhopeSwelLength is taken off when either of that
                                        // pipe's ends is shown.
                                        double l = pipe.LengthChainedItems;
                                        if (!pipe.IsEdgeHide(1) || !pipe.IsEdgeHide(2))
                                        {
                                            l -= pipe.NewhopeSwelLength;
                                        }

                                        // The new tangent length is tan(angle/2)·value, the same
                                        // formula as GetSingleLength. At 90 degrees tan(45°)=1, so
                                        // the tangent length equals the radius.
                                        double bend_a = this.BendAngle * 0.5;
                                        double swel_length_1 = System.Math.Tan(Angle.ToRadian(bend_a)) * value;
                                        // The tangent length the bend already takes at its current
                                        // radius is added back to l, which gives the total room
                                        // along this neighbour. Example at 90 degrees: radius 250
                                        // and l 100 give room 350, so a request of 400 exceeds it.
                                        double pipe_swel_length_1 = System.Math.Tan(Angle.ToRadian(this.BendAngle * 0.5)) * this.BendRadius;
                                        double pipe_swel_1 = pipe_swel_length_1 + l;
                                        if (swel_length_1 > pipe_swel_1)
                                        {
                                            // When the request exceeds the room, value becomes the
                                            // radius of the arc Arc.GetArc derives from the
                                            // current BendArc and that room. Because the loop
                                            // continues, the second neighbour can lower it again.
                                            ValleLia.Math.Arc newBendArc = ValleLia.Math.Arc.GetArc(this.BendArc, pipe_swel_1);
                                            value = newBendArc.Radius;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Going through MaxBendRadius stores the result as both maximum and current
                // radius, or only as current radius when it equals the existing maximum.
                this.MaxBendRadius = value;
            }
        }

        /// <summary>
        /// プロットの基準位置を取得します。
        /// </summary>
        public virtual Point DordeNoBasePoint
        {
            get
            {
                // External parts add their ExternalBasePoint offset to the base point; other parts
                // use BasePoint unchanged.
                Point basePoint1;
                if (this.IsExternal)
                {
                    Point external = this.ExternalBasePoint;
                    basePoint1 = this.BasePoint + external;
                }
                else
                {
                    basePoint1 = this.BasePoint;
                }

                return basePoint1;
            }
        }

        /// <summary>
        /// スパイダープラスのエクスポートファイルのデータを取得します。
        /// </summary>
        /// <param name="type">エクスポートタイプ</param>
        /// <param name="exportCurrentLayout">カレントレイアウト</param>
        /// <param name="exportCurrentViewport">カレントビューポート</param>
        /// <returns>エクスポートファイルの出力文字列データ</returns>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
        {
            // Only KendoExportType produces data; every other export type gets null.
            if (type != IDordeNoExport.DordeNoExportType.KendoExportType)
            {
                return null;
            }

            // Slots 0, 1, 3 and 4 are filled with GUID, appellation, purpose name and base floor
            // name. The remaining slots stay null.
            string[] lists = new string[10];
            lists[0] = this.GUID;
            lists[1] = this.Appellation;
            Purpose purpose = this.GetPurpose();
            if (purpose != null)
            {
                lists[3] = purpose.Name;
            }
            else
            {
                // A missing purpose is written as an empty string, not null, unlike the unfilled
                // slots.
                lists[3] = "";
            }

            lists[4] = this.BaseFloorName;

            return lists;
        }

        /// <summary>
        /// Only ever sets the single-hide flag for the surface's viewport and never clears it. A
        /// hidden bend later draws only a dummy point in single-line mode.
        /// </summary>
        public void ConvertSingleHide09000007(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            if (this.IsSingle(drawingSurface.ViewportID))
            {
                ChainedItem chainedItem1 = this.items[1];
                ChainedItem chainedItem2 = this.items[2];
                if ((chainedItem1 != null) && (chainedItem2 != null))
                {
                    // Parallel chain vectors mean a straight or U-shaped joint with no elbow to
                    // test, so the flag is left alone.
                    if (!chainedItem1.Vector.IsParallel(chainedItem2.Vector))
                    {
                        ChainedItem chainedItem = null;
                        bool disablePropagation = false;
                        bool back_to_next_shape = false;
                        this.GetFreeJointElbowType(drawingSurface, chainedItem1, chainedItem2, ref chainedItem, ref disablePropagation, ref back_to_next_shape);
                        if (chainedItem != null)
                        {
                            this.set_SingleHide(drawingSurface.ViewportID, true);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }


        public override bool EnableAggregate
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The single mark is always shown for this part.
        /// </summary>
        public override bool IsShowSingleMark()
        {
            return true;
        }

        /// <summary>
        /// 片側の長さを取得します。
        /// </summary>
        /// <param name="chainNo">接続+アイテムNo</param>
        /// <param name="drawingSurface">描画サーフェースインスタンス</param>
        /// <returns>片側の長さ</returns>
        public override double GetSingleLength(short chainNo, ValleLia.Drawing.IDrawingSurface drawingSurface, bool noRevVertical)
        {
            // Both sides have the same tangent length, so chainNo, the surface and noRevVertical
            // do not affect the result. Example: angle 60 and radius 250 give tan(30°)·250 ≈
            // 144.3.
            double swelLength;
            double a = this.BendAngle * 0.5;
            swelLength = System.Math.Tan(Angle.ToRadian(a)) * this.BendRadius;

            GC.KeepAlive(this);
            return swelLength;
        }

        /// <summary>
        /// 片側の長さを取得します。
        /// </summary>
        /// <param name="chainNo">接続+アイテムNo</param>
        /// <param name="drawingSurface">描画サーフェースインスタンス</param>
        /// <returns>片側の長さ</returns>
        public override double GetSingleLength(short chainNo, ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // Forwards with noRevVertical false; the result is the same either way.
            return this.GetSingleLength(chainNo, drawingSurface, false);
        }

        public override bool IsBendRouteParameter(string parameter)
        {
            // Flow display, height, both radius names and Joint return false from two branches
            // with the same outcome. Every other parameter name returns true.
            if ((parameter == "FlowDisp") || (parameter == "Height"))
            {
                GC.KeepAlive(this);
                return false;
            }
            else if ((parameter == "PropertyBendRadius") || (parameter == "BendRadius") || (parameter == "Joint"))
            {
                GC.KeepAlive(this);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// ツールチップメッセージを取得します。
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                return this.GetNearRouteToolTipMessage();
            }
        }

        /// <summary>
        /// 集計表示データを取得します。
        /// </summary>
        /// <param name="arg">集計関係の引数</param>
        /// <param name="aggregateFile">集計ファイル</param>
        /// <param name="zones">集計区画リストオブジェクト</param>
        /// <returns>集計データ</returns>
        public override ValleLia.Tools.AggregateData[] GetAggregateData(ValleLia.Tools.AggregateArg arg, ValleLia.Tools.AggregateFile aggregateFile, ValleLia.Tools.AggregateZones zones)
        {
            // When the bend belongs to a Pipe route, that pipe's aggregate rows are returned
            // instead, so the bend does not add a separate row.
            DbEntity routeEntity = this.GetRouteEntity();
            if (routeEntity != null)
            {
                Pipe pipe = routeEntity as Pipe;
                if (pipe != null)
                {
                    AggregateData[] datas = pipe.GetAggregateData(arg, aggregateFile, zones);

                    GC.KeepAlive(this);
                    return datas;
                }
            }

            // The group key depends on the conduit kind and stays null when the pipe is neither
            // thin nor thick.
            string pipeUnit = null;
            if (this.IsElPipeThin())
            {
                pipeUnit = "ElPipe.ElThin";
            }
            else if (this.IsElPipeThick())
            {
                pipeUnit = "ElPipe.ElThick";
            }

            // With an aggregate file whose group keys don't include this unit, nothing is
            // aggregated. With no file at all, a row is always produced, even with a null key.
            if ((aggregateFile != null) && !aggregateFile.ContainsGroupKey(pipeUnit))
            {
                GC.KeepAlive(this);
                return null;
            }

            AggregateData[] res = new AggregateData[1];
            AggregateDataElectric data = new AggregateDataElectric();
            res[0] = data;

            // グループキー
            data.AssortGroup = this.GetAggregateGroupName("Electric", pipeUnit);

            // レイヤー
            Layer layer = this.FindLayer(this.LayerID);
            string layerName = "";
            if (layer != null)
            {
                layerName = layer.Name;
            }

            data.Layer = layerName;
            data.GroupKey = pipeUnit;
            // The item category text is looked up through the translation key for an elbow.
            data.ItemCategory = this.GetPartsIDLanguageTranslateText("Facility.ElPipeBend.Elbow");

            data.ElectricMaterial = this.GetAggregateElectricMaterial();
            data.SizeElectric = this.FormatedSize;
            data.Floor = this.BaseFloorAggregate;

            // ゾーンフィルター処理とカスタムプロパティとそれ以外に分類する
            this.SetAggregateCustomPropertyZoneData(arg, data);

            // Each standalone bend counts as one piece.
            data.Value = 1;

            GC.KeepAlive(this);
            return res;
        }

        public override DbEntity Clone()
        {
            // Copies every member through Copy into a fresh instance, so a clone's radius and
            // chains come from this entity's stored data.
            ElPipeBend ret = new ElPipeBend();
            ret.Copy(this);
            return ret;
        }

        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // Drawing needs a parts item with parts or property data, both chain items, and
            // non-parallel chain vectors. Anything else falls back to GetQuestionPrimitives.
            PartsItem partsItem = this.GetPartsItem();
            if (partsItem != null)
            {
                if ((partsItem.Parts.Count != 0) || (!partsItem.IsEmptyPropertyDatas()))
                {
                    ChainedItem chainedItem1 = this.items[1];
                    ChainedItem chainedItem2 = this.items[2];
                    if ((chainedItem1 != null) && (chainedItem2 != null))
                    {
                        if (!chainedItem1.Vector.IsParallel(chainedItem2.Vector))
                        {
                            double bendAngel = this.BendAngle;
                            ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
                            // Full depiction draws a solid bend. The single-line branch draws an
                            // arc or a connecting line, or nothing but a dummy point when
                            // single-hidden.
                            if (!this.canSingleDepiction(drawingSurface))
                            {
                                // The lower cross-section sits at chain 1's point with radius
                                // OD/2. The bend deflects by BendRadius through Theta = BendAngle,
                                // so the solid follows the same arc as BendArc.
                                CylinderBend primitive = new CylinderBend();
                                {
                                    Point vector1 = base.Vector;
                                    primitive.ShapeOfLower.Normal = vector1;
                                    Point vector2 = -base.YVector;
                                    primitive.ShapeOfLower.Vector = vector2;
                                    primitive.Theta = bendAngel;
                                    primitive.ShapeOfLower.Center = chainedItem1.Point;
                                    primitive.ShapeOfLower.Radius = this.OutDiameter * 0.5;
                                    primitive.Deflection = this.BendRadius;
                                    // Each end cap is hidden according to IsEdgeHide for chains 1
                                    // and 2 on this surface.
                                    primitive.HideShapeOfLower = this.IsEdgeHide(1, drawingSurface);
                                    primitive.HideShapeOfUpper = this.IsEdgeHide(2, drawingSurface);
                                    primitive.HL_NoneCrossLineMesh = true;
                                    primitives.Add("cylinderBend", primitive);
                                    // Only plan, quasi-plan and quasi-outline surfaces get a
                                    // centre-line arc. It reuses the cylinder's ShapeOfTheta
                                    // circle with its normal flipped and is drawn with the
                                    // database's pipe centre-line pen.
                                    if ((drawingSurface.Type == DrawingSurfaceType.Plan) ||
                                      (drawingSurface.Type == DrawingSurfaceType.QuasiPlan) ||
                                      (drawingSurface.Type == DrawingSurfaceType.QuasiOutline))
                                    {
                                        ValleLia.Math.Circle xy1 = primitive.ShapeOfTheta;
                                        {
                                            ValleLia.Primitives.Arc arc = new ValleLia.Primitives.Arc();
                                            arc.Shape.Center = xy1.Center;
                                            arc.Shape.Radius = xy1.Radius;
                                            Point normal = -xy1.Normal;
                                            arc.Shape.Normal = normal;
                                            arc.Shape.Vector = xy1.Vector;
                                            arc.Shape.StartAngle = 0;
                                            arc.Shape.SweepAngle = bendAngel;
                                            arc.PenWidth = this.Database.PipeCenterLine.PenWidth;
                                            arc.PenPattern = this.Database.PipeCenterLine.PenPattern;
                                            arc.PenColor = this.Database.PipeCenterLine.PenColor;
                                            this.SetRouteCenterLineHLAttribute(arc);
                                            primitives.Add("centerarc", arc);
                                        }
                                    }

                                    // アウトライン矩形しか表示しないサーフェースについては上下口の表現を行わない
                                    if ((drawingSurface != null) &&
                                      (drawingSurface.Type != DrawingSurfaceType.Outline) &&
                                      (drawingSurface.Type != DrawingSurfaceType.QuasiOutline) &&
                                      (drawingSurface.Type != DrawingSurfaceType.QuasiOutline2))
                                    {
                                        // Up/down pipe markers are skipped for all outline-type
                                        // surfaces, so a quasi-outline surface gets the centre arc
                                        // but no markers.
                                        ValleLia.Math.Arc bendArc = this.BendArc;
                                        Point normal = this.Normal;
                                        Point basePoint = this.BasePoint;
                                        PipeBend.GetPrimitivesElbow_AddUpDownPipePrimitives(
                                          primitives, drawingSurface, this.items, basePoint, normal, bendArc,
                                          primitive);
                                    }

                                }
                            }
                            else
                            {
                                // A bend flagged by ConvertSingleHide09000007 returns just the
                                // dummy point and skips the BaseDummyPoint added at the end.
                                if (this.get_SingleHide(drawingSurface.ViewportID))
                                {
                                    GC.KeepAlive(this);
                                    return this.GetPrimitivesDummyPoint();
                                }

                                ChainedItem free_jointItem = null;
                                bool back_to_next_shape = false;
                                bool disablePropagation = false;
                                this.GetFreeJointElbowType(drawingSurface, chainedItem1, chainedItem2, ref free_jointItem, ref back_to_next_shape, ref disablePropagation);
                                // With no free joint, the CylinderBend is only built to compute
                                // its ShapeOfTheta circle and is never added. The single-line view
                                // shows just the arc.
                                if (free_jointItem == null)
                                {
                                    CylinderBend primitive = new CylinderBend();
                                    {
                                        Point vector1 = base.Vector;
                                        primitive.ShapeOfLower.Normal = vector1;
                                        Point vector2 = -base.YVector;
                                        primitive.ShapeOfLower.Vector = vector2;
                                        primitive.Theta = bendAngel;
                                        primitive.ShapeOfLower.Center = chainedItem1.Point;
                                        primitive.ShapeOfLower.Radius = this.OutDiameter * 0.5;
                                        primitive.Deflection = this.BendRadius;
                                        primitive.HideShapeOfLower = this.IsEdgeHide(1, drawingSurface);
                                        primitive.HideShapeOfUpper = this.IsEdgeHide(2, drawingSurface);
                                        ValleLia.Math.Circle trackerCircle = primitive.ShapeOfTheta;
                                        ValleLia.Primitives.Arc arc = new ValleLia.Primitives.Arc();
                                        {
                                            arc.Shape.Center = trackerCircle.Center;
                                            arc.Shape.Radius = trackerCircle.Radius;
                                            Point normal = -trackerCircle.Normal;
                                            arc.Shape.Normal = normal;
                                            arc.Shape.Vector = trackerCircle.Vector;
                                            arc.Shape.StartAngle = 0;
                                            arc.Shape.SweepAngle = bendAngel;
                                            primitives.Add("arc", arc);
                                        }
                                    }
                                }
                                else if (back_to_next_shape == true)
                                {
                                    // The marker radius is half the vertical pipe single size
                                    // divided by the surface scale. Example: size 10 and
                                    // TransformScale 2 give r = 2.5.
                                    double trackerScale = this.GetVerticalPipeSingleSize(drawingSurface);
                                    double size = trackerScale * 0.5;
                                    double r = size / drawingSurface.TransformScale;
                                    // The down arc is drawn at the free joint, together with a
                                    // line from the alignment point to that joint.
                                    ValleLia.Primitives.Arc arc = GetPrimitiveDnArc(drawingSurface, free_jointItem, 1);
                                    {
                                        arc.Shape.Radius = r;
                                        primitives.Add("FPipe_1", arc);
                                        ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
                                        line.Shape.S = this.PartsAlignmentInfo.Point;
                                        line.Shape.E = free_jointItem.Point;
                                        primitives.Add("line", line);
                                    }
                                }
                                else
                                {
                                    // Same radius as above, but here the line runs from the free
                                    // joint point to the alignment point pushed r along the
                                    // joint's vector.
                                    double trackerScale = this.GetVerticalPipeSingleSize(drawingSurface);
                                    double size = trackerScale * 0.5;
                                    double r = size / drawingSurface.TransformScale;
                                    ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
                                    line.Shape.S = free_jointItem.Point;
                                    Point addVector = free_jointItem.Vector * r;
                                    line.Shape.E = this.PartsAlignmentInfo.Point + addVector;
                                    Point p3 = line.Shape.S - line.Shape.E;
                                    // The line is added only when its start lies beyond its end
                                    // along the joint vector. When the free joint is closer than
                                    // r, no line is drawn.
                                    if (p3.ComponentsOfVector(free_jointItem.Vector) > 0)
                                    {
                                        primitives.Add("line", line);
                                    }
                                }
                            }
                            {
                                // Every path that reaches here, including one that added no line,
                                // ends with a BaseDummyPoint at BasePoint.
                                Point reference = this.BasePoint;
                                string dummy = "BaseDummyPoint";
                                primitives.Add(dummy, this.GetDummyPointPrimitive(reference));
                                GC.KeepAlive(this);
                                return primitives;
                            }
                        }
                        else
                        {
                            GC.KeepAlive(this);

                            // 接続口の両方の配置方向が平行な時
                            return this.GetQuestionPrimitives(drawingSurface);
                        }
                    }
                }
            }

            GC.KeepAlive(this);

            // パーツ情報に不備がある時
            return this.GetQuestionPrimitives(drawingSurface);
        }

        /// <summary>
        /// REVIT用のプリミティブを取得します。
        /// </summary>
        /// <param name="drawingSurface">描画サーフェース</param>
        /// <returns>REVIT用のプリミティブ</returns>
        /// <remarks>
        /// 配管部材のみ
        /// </remarks>
        public override ValleLia.Primitives.Primitives GetRevitPrimitives(IDrawingSurface drawingSurface)
        {
            // Same primitives as GetPrimitives, but the cylinder's radius is half of chain 1's
            // Value1 instead of half the outer diameter. Example: Value1 22 gives radius 11.
            ValleLia.Primitives.Primitives result = this.GetPrimitives(drawingSurface);
            foreach (string key in result.Keys)
            {
                CylinderBend cylinder = result[key] as CylinderBend;
                if ((cylinder != null) && (this.ChainedItems != null) && (this.ChainedItems.Count > 0))
                {
                    cylinder.ShapeOfLower.Radius = this.get_ChainedItem(1).Size.Value1 * 0.5;
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 指定したパラメータ名のパラメータ値を取得します。
        /// </summary>
        /// <param name="name">パラメータ名を格納した文字列</param>
        /// <param name="value">パラメータ値を格納した文字列</param>
        /// <returns>取得の成否</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // A value from the base class wins. Names not matched here leave value untouched and
            // return false.
            if (base.GetParameter(name, ref value) == true)
            {
                return true;
            }

            bool result = false;
            // Both the Japanese key and "BendRadius" return the current radius, not the maximum.
            if ((name == "曲がり半径") || (name == "BendRadius"))
            {
                result = true;
                double d0 = this.BendRadius;
                value = d0.ToString();
            }
            else if (name == "MaxBendRadius")
            {
                result = true;
                double d0 = this.MaxBendRadius;
                value = d0.ToString();
            }
            else if (name == "BendAngle")
            {
                result = true;
                double d = this.BendAngle;
                value = d.ToString();
            }
            else if (name == "BendLength")
            {
                result = true;
                // "BendLength" is the per-side tangent length tan(angle/2)·radius, the same value
                // GetSingleLength returns.
                double d4 = this.BendAngle * 0.5;
                double d5 = System.Math.Tan(Angle.ToRadian(d4)) * this.BendRadius;
                value = d5.ToString();
            }
            else if (name == "BendPartLengthRealLines")
            {
                result = true;
                double d = this.Length;
                value = d.ToString();
            }
            else if (name == "BendPartLengthCenterLines")
            {
                result = true;
                // The centre-line bend length is reported as a fixed "0.0".
                value = "0.0";
            }
            else if (name == "MaxBendLength")
            {
                result = true;
                double d4 = this.BendAngle * 0.5;
                // "MaxBendLength" uses the same tangent formula with MaxBendRadius. Example: angle
                // 90 and maximum 300 give 300.
                double d6 = System.Math.Tan(Angle.ToRadian(d4)) * this.MaxBendRadius;
                value = d6.ToString();
            }
            else if (name == "PartsSubSetCode")
            {
                result = true;
                value = this.get_PartsSystemData("略号");
            }
            else if ((name == "PipeSize") || (Application.SizeTable.ContainsPropertyName(name)))
            {
                // Any name the size table knows is answered with chain 1's Value1, or an empty
                // string when there are no chains.
                result = true;
                if ((this.ChainedItems != null) && (this.ChainedItems.Count > 0))
                {
                    double chainedSize = this.get_ChainedItem(1).Size.Value1;
                    value = chainedSize.ToString();
                }
                else
                {
                    value = "";
                }
            }
            else if (name == "OldFormatedSize")
            {
                result = true;
                value = this.FormatedSize;
            }
            else if (name == "FormatedSize")
            {
                result = true;
                value = this.FormatedSize;
            }
            else if (name == "Joint")
            {
                result = true;
                value = (string)this.get_PartsSystemData("名称");
            }
            else if (name == "PipePartsName")
            {
                // Prefers the route entity's "名称" and falls back to this part's own property when
                // there is no route or it has no value.
                FacilityEntity routeEntity = this.GetRouteEntity() as FacilityEntity;
                if ((routeEntity != null) && (routeEntity.GetParameter("名称", ref value) == true))
                {
                    GC.KeepAlive(this);
                    return true;
                }
                value = this.GetPropertyValue("名称");

                result = true;
            }

            return result;
        }

        /// <summary>
        /// 指定したパラメータ名のパラメータを設定します。
        /// </summary>
        /// <param name="name">パラメータ名を格納した文字列</param>
        /// <param name="value">パラメータ値を格納した文字列</param>
        /// <returns>設定の成否</returns>
        public override bool SetParameter(string name, string value)
        {
            // Radius names, including "パラメータ①", go through the MaxBendRadius setter, so the
            // maximum and current radius both take the value and no half-diameter or neighbour
            // limits apply.
            if ((name == "曲がり半径") || (name == "BendRadius") || (name == "パラメータ①"))
            {
                this.MaxBendRadius = StringConvert.ToDouble(value);
            }
            else if (name == "BendLength")
            {
                // The target length is turned into an arc through Arc.GetArc on the current
                // BendArc. The resulting radius is capped at MaxBendRadius and written as the
                // current radius only.
                this.Backup();
                ValleLia.Math.Arc arc = this.BendArc;
                double length = StringConvert.ToDouble(value);
                arc = ValleLia.Math.Arc.GetArc(arc, length);
                if (arc.Radius > this.MaxBendRadius)
                {
                    arc.Radius = this.MaxBendRadius;
                }

                this.BendRadius = arc.Radius;
            }
            else if ((name == "PipeSize") || (Application.SizeTable.ContainsPropertyName(name)))
            {
                double value0 = StringConvert.ToDouble(value);
                // A zero or near-zero size is ignored but still reported as success.
                if (Calc.IsNearZero(value0))
                {
                    GC.KeepAlive(this);
                    return true;
                }

                if ((this.ChainedItems != null) && (this.ChainedItems.Count > 0))
                {
                    if (this.ChainedItems.ContainsKey(1))
                    {
                        ChainedItem chainedItem = this.get_ChainedItem(1);
                        if (chainedItem != null)
                        {
                            Size size = chainedItem.Size;
                            if (size != null)
                            {
                                double chainedValue = size.Value1;
                                if (chainedValue != 0)
                                {
                                    // Changes are made on a copy of the chains, so this entity
                                    // keeps its chains and parts ID unless a matching part is
                                    // found.
                                    ChainedItems backupItems = new ChainedItems();
                                    backupItems.Copy(this.ChainedItems);

                                    List<short> removedNoList = new List<short>();
                                    foreach (ChainedItem item in backupItems.Dictionary.Values)
                                    {
                                        Size itemSize = item.Size;
                                        // Only items whose Value1 equals chain 1's current size
                                        // are resized, so an end with a different size keeps it.
                                        // removedNoList records each resized item number once.
                                        if ((itemSize != null) && (itemSize.Value1 == chainedValue))
                                        {
                                            if (!removedNoList.Contains(item.No))
                                            {
                                                removedNoList.Add(item.No);
                                                item.Size.Value1 = value0;
                                                Point point = this.BasePoint;
                                                // Each resized item's point is reset to
                                                // Project(BasePoint) and its length to 0, so
                                                // SetChainedItem can add the tangent length for the
                                                // current radius again.
                                                Point dummyPoint = item.Project(point);
                                                item.Point = dummyPoint;
                                                item.Length = 0;
                                            }
                                        }
                                    }

                                    // The part is looked up from the size table, the current parts
                                    // ID, the resized chains and the parts sheets. Only a result
                                    // with a non-empty ItemID replaces the parts ID and chains.
                                    PartsID partsID = PartsSubSet.FindByPath(Size.GetSizeTable(this.DocumentSettings), this.PartsID, backupItems, this.GetPartsSheets());
                                    if ((partsID != null) && !string.IsNullOrEmpty(partsID.ItemID))
                                    {
                                        this.PartsID = partsID;
                                        this.SetChainedItem(backupItems);

                                        Container container = (this.FindEntity(this.ContainerID)) as Container;
                                        if (container != null)
                                        {
                                            // The container is told which chain numbers changed
                                            // size, so it can adjust the connected route.
                                            container.ChangeRouteSizeContainer(this, name, value, removedNoList.ToArray());
                                        }

                                        GC.KeepAlive(this);
                                        return true;
                                    }
                                    else
                                    {
                                        // No matching part still reports success, leaving the
                                        // entity unchanged.
                                        GC.KeepAlive(this);
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else if (name == "PartsSubSetCode")
            {
                // The subset code is stored under "略号", the same key GetParameter reads back.
                this.SetPropertyValue("略号", value);
            }
            else
            {
                // Other names try the base class, then the container's "Joint" handling. If
                // neither accepts the name, the result is false.
                if (base.SetParameter(name, value))
                {
                    GC.KeepAlive(this);
                    return true;
                }

                if (this.SetContainerParameter(name, value) == true)
                {
                    GC.KeepAlive(this);
                    return true;
                }

                return false;
            }

            // Names handled above without an early return, including a zero chain-1 size, end up
            // reporting success.
            return true;
        }

        /// <summary>
        /// プロパティのIDをコレクションで取得します。
        /// </summary>
        /// <param name="arg">プロパティIDを取得する為に必要な引数</param>
        /// <returns>プロパティIDの一覧</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // The size entry is named after the size list for connection type "接続口種類①", with
            // "Route.PipeSize" when that type has no list.
            StringCollection ids = base.GetPropertyIDs(arg);
            SizeList sizeLists = Application.SizeTable.get_SizeLists(this.get_PartsSystemData("接続口種類①"));
            if (sizeLists != null)
            {
                string s = "Route.";
                ids.Add(s + sizeLists.PropertyName1);
            }
            else
            {
                ids.Add("Route.PipeSize");
            }

            // Bend length rows are listed only outside unit charts.
            if (this.IsUnitChart() == false)
            {
                ids.Add("Route.BendPartLengthRealLines");
                ids.Add("Route.BendPartLengthCenterLines");
            }

            ids.Add("Route.BendRadius");
            ids.Add("Route.BendAngle");
            ids.Add("PartsSubSet.Joint");
            ids.Add("PartsSubSet.PartsSubSetCode");

            // Raw parts and parametric bend keys and rack dimensions are removed, so the dialog
            // shows only the Route-level radius and angle entries added above.
            ids.Remove("Parts.曲がり半径");
            ids.Remove("Parts.曲がり角度");
            ids.Remove("Parts.最大曲がり半径");
            ids.Remove("Parametric.曲がり半径");
            ids.Remove("Parametric.曲がり角度");
            ids.Remove("Route.RackW");
            ids.Remove("Route.RackH");
            ids.Remove("Route.RackH1");
            ids.Remove("Route.RackH2");
            ids.Remove("Route.RackW1");
            ids.Remove("Route.RackW2");

            GC.KeepAlive(this);
            return this.UnionExternalPartsPropertyIDs(ids);
        }

        /// <summary>
        /// プロパティの状態を取得します。
        /// </summary>
        /// <param name="propertyID">プロパティID</param>
        /// <returns>プロパティの状態</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            // The IDs removed in GetPropertyIDs report Normal here. The size property is made
            // read-only only when the base class already reports Normal.
            PropertyState state;
            if ((propertyID == "Parts.曲がり半径")
            || (propertyID == "Parts.曲がり角度")
            || (propertyID == "Parts.最大曲がり半径")
            || (propertyID == "Parametric.曲がり半径")
            || (propertyID == "Parametric.曲がり角度")
            || (propertyID == "Route.RackW")
            || (propertyID == "Route.RackW1")
            || (propertyID == "Route.RackW2")
            || (propertyID == "Route.RackH")
            || (propertyID == "Route.RackH1")
            || (propertyID == "Route.RackH2"))
            {
                state = PropertyState.Normal;
            }
            else
            {
                state = base.GetPropertyState(propertyID);
                if (state == PropertyState.Normal)
                {
                    string attr = "Route.PipeSize";
                    SizeList sizeLists = Application.SizeTable.get_SizeLists(this.get_PartsSystemData("接続口種類①"));
                    if (sizeLists != null)
                    {
                        attr = "Route." + sizeLists.PropertyName1;
                    }

                    if (propertyID == attr)
                    {
                        state = PropertyState.ReadOnly;
                    }
                }
            }

            // Joint, subset code, both bend lengths, radius and angle are always read-only. The
            // radius is changed through trackers or parameters instead.
            if (propertyID == "PartsSubSet.PartsSubSetCode")
            {
                state = PropertyState.ReadOnly;
            }

            if (propertyID == "PartsSubSet.Joint")
            {
                state = PropertyState.ReadOnly;
            }

            if (propertyID == "Route.BendPartLengthRealLines")
            {
                state = PropertyState.ReadOnly;
            }

            if (propertyID == "Route.BendPartLengthCenterLines")
            {
                state = PropertyState.ReadOnly;
            }

            if (propertyID == "Route.BendRadius")
            {
                state = PropertyState.ReadOnly;
            }

            if (propertyID == "Route.BendAngle")
            {
                state = PropertyState.ReadOnly;
            }
            else if (state == PropertyState.ReadOnly && propertyID.StartsWith("Parts."))
            {
                state = base.GetExternalPartsPropertyState(propertyID, PropertyState.ReadOnly);
            }

            return state;
        }

        /// <summary>
        /// チェインアイテムを設定します
        /// </summary>
        /// <param name="chains">チェインアイテムコレクション</param>
        public override void SetChainedItem(ChainedItems chains)
        {
            // The item collection is replaced before validation, so a call with anything other
            // than two chains leaves the bend with no chain items and BendAngle back at its 90
            // default.
            this.Backup();
            this.items = new ChainedItems();

            if (chains.Count == 2)
            {
                ChainedItem chain1 = this.MakeChainedItem(chains, 1);
                ChainedItem chain2 = this.MakeChainedItem(chains, 2);
                chain1.ConnectTypeName = "ベンド接続";
                chain2.ConnectTypeName = "ベンド接続";

                // Chain 2 takes chain 1's size and point, so both ends start at one shared corner
                // point with the same size.
                chain2.Size.Copy(chain1.Size);
                chain2.Point = chain1.Point;

                double angle = 180 - Point.Angle(chain1.Vector, chain2.Vector);

                // Only bends strictly between 0 and 180 degrees are stored; straight or fully
                // folded input leaves the collection empty.
                if (0 < angle && angle < 180)
                {
                    // Reads the radius already in the store, so the radius must be written before
                    // the chains are set, as SetSpotPartsParameters does.
                    double bRadius = this.BendRadius;
                    // Both chains move outward from the corner by tan(angle/2)·radius. Example: 90
                    // degrees and radius 250 put each chain point 250 from the corner.
                    double middle = System.Math.Tan(Angle.ToRadian(angle * 0.5)) * bRadius;
                    chain1.Length = middle;
                    chain2.Length = middle;
                    Point v1 = chain1.Vector * middle;

                    Point v2 = chain2.Vector * middle;
                    chain1.Point.op_AdditionAssignment(v1);
                    chain2.Point.op_AdditionAssignment(v2);
                    this.items.Add(chain1);
                    this.items.Add(chain2);
                }
            }
            else
            {
                Message.Debug("ElPipeBendのチェインアイテム設定がおかしい");
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部品に固有なスポット部品情報を取得します。
        /// </summary>
        /// <returns>部品に固有なスポット部品情報</returns>
        public override SettingsProvider GetSpotPartsParameters()
        {
            SettingsProvider paramsProv = new SettingsProvider();

            // Only the radius is exported, under "パラメータ①", and only when it is non-zero. The angle
            // is not written.
            if (this.BendRadius != 0)
            {
                double bendRadius = this.BendRadius;
                string s = "パラメータ①";
                paramsProv.set_String(s, bendRadius.ToString());
            }

            GC.KeepAlive(this);
            return paramsProv;
        }

        /// <summary>
        /// 部品に固有なスポット部品情報を設定します。
        /// </summary>
        /// <param name="params">部品に固有なスポット部品情報</param>
        /// <param name="isSetSize">サイズ一覧を設定するか</param>
        public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
        {
            // Defaults are a 250 radius and a 90 degree angle when the settings lack "パラメータ①" or
            // "パラメータ②". The radius is stored before the chains are rebuilt, so SetChainedItem uses
            // it.
            base.SetSpotPartsParameters(@params, isSetSize);

            // 接続アイテムが設定されていないか角度異常時は復旧を行う
            double bendRadius = @params.GetDouble("パラメータ①", 250.0);
            double angle = @params.GetDouble("パラメータ②", 90.0);
            this.BendRadius = bendRadius;
            {
                double p = angle;
                string s = "曲がり角度";
                this.SetPropertyValue(s, p.ToString());
            }

            // Chains are rebuilt only when none exist or the current chains give an angle outside
            // 5 to 175 degrees. Existing valid chains keep their angle even if "パラメータ②" differs.
            if ((this.ChainedItems.Count == 0) || (this.BendAngle < 5) || (175 < this.BendAngle))
            {
                ChainedItems chains = new ChainedItems();
                {
                    ChainedItem chain1 = new ChainedItem();
                    chain1.Size = new Size();
                    // Chain 1 takes its size category and value from the part's first connection
                    // data.
                    chain1.Size.Category = (string)this.get_PartsSystemData("接続口種類①");
                    chain1.Size.Value1 = StringConvert.ToDouble((string)this.get_PartsSystemData("接続口①"));

                    {
                        PartsAlignmentInfo alignInf = this.PartsAlignmentInfo;
                        {
                            // Chain 1 points against the alignment vector and sits at the
                            // alignment point as a ConnectEnd.
                            Point vector = -alignInf.Vector;
                            chain1.Vector = vector;
                        }

                        alignInf = this.PartsAlignmentInfo;
                        {
                            Point normal = alignInf.Normal;
                            chain1.Normal = normal;
                        }

                        chain1.No = 1;

                        alignInf = this.PartsAlignmentInfo;
                        {
                            Point point = alignInf.Point;
                            chain1.Point = point;
                        }

                        chain1.ConnectEnd = true;

                        ChainedItem chain2 = new ChainedItem();
                        {
                            chain2.Copy(chain1);
                            // Rotating by angle-180 makes the bend angle equal the requested one.
                            // Example: 90 rotates by -90, so the vectors are perpendicular and
                            // BendAngle becomes 90. A request of 180 rotates by 0 and
                            // SetChainedItem stores nothing.
                            Matrix bendMatrix = Matrix.RotationV(chain2.Normal, angle - 180);
                            Point rotatedVector = chain2.Vector * bendMatrix;
                            chain2.Vector = rotatedVector;
                            chain2.No = 2;
                            chains.Add(chain1);
                            chains.Add(chain2);

                            this.SetChainedItem(chains);
                        }
                    }
                }
            }
        }

        public override ValleLia.Drawing.Trackers CreateTrackers(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // Without base trackers nothing is returned, and without chain 1 there is no arc, so
            // only the base trackers are returned.
            Trackers trackers = base.CreateTrackers(drawingSurface);
            if (trackers == null)
            {
                return null;
            }

            if (this.items[1] == null)
            {
                GC.KeepAlive(this);
                return trackers;
            }

            ValleLia.Math.Arc arc = this.BendArc;
            Point c2 = arc.Middle;
            // The tracker sits at the arc midpoint and moves along the unit vector from that
            // midpoint toward the centre. Its name "BendRadius" selects the proportional branch of
            // ModifyRadiusOfBend.
            Point c1 = arc.Center - c2;
            Point bendAngleVector = c1.UnitVector();
            Point trackerPos = arc.Middle;
            Point movePos = arc.Middle;

            Tracker trackerRadiusOfBend = this.CreateModifyRadiusOfBendTracker(drawingSurface, "BendRadius", movePos, trackerPos, bendAngleVector);
            trackers.Add(trackerRadiusOfBend);

            GC.KeepAlive(this);
            return trackers;
        }

        /// <summary>
        /// 引数の図形環境属性を全部含む場合にtrueを返します
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            // Two bends match only when the base comparison holds and outer diameter, bend angle
            // and radius agree within Calc.IsNearValue's tolerance.
            ElPipeBend src = entity as ElPipeBend;
            if (src == null)
            {
                return false;
            }

            if (!base.IsNearShape(entity))
            {
                return false;
            }

            if (!Calc.IsNearValue(this.OutDiameter, src.OutDiameter))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Calc.IsNearValue(this.BendAngle, src.BendAngle))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Calc.IsNearValue(this.BendRadius, src.BendRadius))
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 曲げ半径ダイナミックドラッグの半径設定
        /// </summary>
        public virtual void ModifyRadiusOfBend(ModifyRadiusOfBendArg arg)
        {
            // For a drag, arg.Value is added to the distance from BasePoint to the arc midpoint,
            // and the radius is scaled by the same ratio. Example: distance 100, drag 20 and
            // radius 250 request 300. "BendRadius_Radius" requests arg.Value directly. Both go
            // through SetBendRadius's limits.
            if (arg.Name == "BendRadius")
            {
                ValleLia.Math.Arc arc = this.BendArc;
                Point arcMiddle = arc.Middle;

                double baseLength = this.BasePoint.Distance(arcMiddle);
                double changeValue = arg.Value + baseLength;
                this.SetBendRadius(this.BendRadius * changeValue / baseLength);
            }
            else if (arg.Name == "BendRadius_Radius")
            {
                this.SetBendRadius(arg.Value);
            }
            // Runs for any argument name: the container redisplays this entity with
            // NewPartsDisplayOnly.
            if (this.ContainerID != 0)
            {
                Container container = (this.FindEntity(this.ContainerID)) as Container;
                if (container != null)
                {
                    DbEntities entities = new DbEntities();
                    entities.Add(this);
                    container.ReplaceContainer(entities, ContainerNode.WorkFlag.NewPartsDisplayOnly);
                }
            }

            GC.KeepAlive(this);
            return;
        }
        /// <summary>
        /// 端点位置が非表示か否かを取得します。
        /// </summary>
        /// <param name="no">端点No</param>
        /// <param name="drawingSurface">描画サーフェース</param>
        /// <returns>true:非表示、false:表示
        /// </returns>
        private bool IsEdgeHide(short no, IDrawingSurface drawingSurface)
        {
            // Returns true when the given end should be hidden. In unit charts an end is hidden
            // exactly when it is not a ConnectEnd.
            ChainedItem chain = this.items[no];
            if (this.IsUnitChart() && chain != null)
            {
                return !chain.ConnectEnd ? true : false;
            }

            ContainerNode node = null;
            // Only a free (non-ConnectEnd) end looks up its port node, so a ConnectEnd is never
            // hidden outside unit charts.
            if (chain != null && !chain.ConnectEnd)
            {
                node = this.GetCEQPortNode(no);
            }

            bool isFlexibleTube = false;
            {
                Pipe pipe = null;
                if (node != null)
                {
                    // A route node is resolved to its Pipe; a flexible node hides the end
                    // directly.
                    if (node.Movement.IsRoute())
                    {
                        pipe = this.FindEntity(node.ID) as Pipe;
                    }
                    else if (node.Movement.IsFlexible())
                    {
                        isFlexibleTube = true;
                    }
                }

                if (pipe != null)
                {
                    // The end is hidden when the neighbour is a non-inverted pipe longer than
                    // 0.001, or when neither of that pipe's ends is a ConnectEnd.
                    if (!pipe.IsInversionRoute() && 0.001 < pipe.LengthChainedItems)
                    {
                        isFlexibleTube = true;
                    }
                    else if (!pipe.get_ChainedItem(1).ConnectEnd && !pipe.get_ChainedItem(2).ConnectEnd)
                    {
                        isFlexibleTube = true;
                    }
                }

                // 平行天上配管に羽がかぶるような法線方向の配管が接続されている場合
                if (isFlexibleTube && (node != null) && (node.ID != 0) && (chain != null))
                {
                    bool result = false;
                    {
                        // The view's Z axis is carried into model space through the surface's
                        // reverse matrix. An end along it, with IsParallel's out flag false, stays
                        // hidden only if the neighbour entity is drawn on this surface.
                        Matrix mat = drawingSurface.TransformReverseMatrix;
                        Point p = Point.ZVector * mat;
                        if (chain.Vector.IsParallel(p, ref result))
                        {
                            if (!result)
                            {
                                DbEntity entity = this.FindEntity(node.ID);
                                if (entity != null)
                                {
                                    isFlexibleTube = entity.IsDraw(drawingSurface) ? isFlexibleTube : false;
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return isFlexibleTube;
        }

        /// <summary>
        /// 近傍ルート情報のツールチップメッセージを取得します。
        /// </summary>
        /// <returns>ツールチップメッセージ</returns>
        private string GetNearRouteToolTipMessage()
        {
            // The floor name is followed by the signed height with "mm" removed. Example: "1F"
            // with "300mm" gives "1F+300" and with "-150mm" gives "1F-150".
            string toolTipMessage = GetPropertyText(Application.PropertyInfos["Route.BaseFloorName"]);
            string layerStr = GetPropertyText(Application.PropertyInfos["Route.Height"]).Replace("mm", "");
            if (StringConvert.ToDouble(layerStr) >= 0)
            {
                toolTipMessage = toolTipMessage + "+" + layerStr;
            }
            else
            {
                toolTipMessage = toolTipMessage + layerStr;
            }

            Pipe routeEntity = this.GetRouteEntity() as Pipe;
            if (routeEntity != null)
            {
                // When the bend belongs to a Pipe route, that pipe may rewrite the message. Debug
                // text is always appended last.
                toolTipMessage = routeEntity.GetToolTipTextToPipeBend(toolTipMessage);
            }

            toolTipMessage = toolTipMessage + this.GetDebugToolTipMessage();

            GC.KeepAlive(this);
            return toolTipMessage;
        }

        /// <summary>
        /// 接続アイテムの数を取得します。
        /// </summary>
        /// <returns>2</returns>
        public override int GetElRackChainedCount()
        {
            // Matches the exactly two chain items SetChainedItem accepts.
            return 2;
        }

        /// <summary>
        /// エクスポートCEQファイル用のファイルフォーマットを取得します
        /// </summary>
        /// <returns>フォーマット文字列配列</returns>
        public override string[] GetCEQFormat(CEQExportFile ceqFile, CEQExportItem expItem)
        {
            // CEQ files below version 5 get no bend record.
            if (ceqFile.FileVersion < 5)
            {
                GC.KeepAlive(this);
                return null;
            }

            List<uint> beDataIDs = this.GetBendRouteIDs();

            int bendUnitCount = 0;
            // Any other bend of this bend route that is in this export's item set marks the item
            // as a bend union and suppresses this separate record.
            foreach (uint bendDataID in beDataIDs)
            {
                if (bendDataID != this.ID)
                {
                    if (ceqFile.EntityInfoDict[this.ExternalID].Items.ContainsKey(bendDataID))
                    {
                        bendUnitCount++;
                    }
                }
            }

            if (bendUnitCount > 0)
            {
                expItem.BendUnion = true;
                GC.KeepAlive(this);
                return null;
            }

            string[] format = this.GetCEQFormatBase(ceqFile);
            if (format == null)
            {
                return null;
            }

            CEQExportChain[] chains = this.GetCEQExportChains(ceqFile);
            // When the export item is reversed, chains 1 and 2 swap, so the diameter, point and
            // chain fields follow the reversed order.
            if (ceqFile.EntityInfoDict[this.ExternalID].Items[ID].Reverse)
            {
                var cha = chains[1];
                chains[1] = chains[2];
                chains[2] = cha;
            }

            string[] bcodes = this.GetCEQBeCode(ceqFile);
            format[4] = bcodes[0];
            format[5] = bcodes[1];

            // Diameter and radius come from the live values. Example: chain sizes 22 and 0, radius
            // 250 and angle 90 give "DA=22,0", "R=250" and "A=90".
            format[6] = "DA=" + chains[1].Item.Size.Value1 + "," + chains[1].Item.Size.Value2;

            string radius = "R=" + this.BendRadius;
            format[7] = radius;

            string numberOfSegment = "N=0";
            format[8] = numberOfSegment;

            string angle = "A=" + this.BendAngle;
            format[9] = angle;

            format[10] = "0";
            format[11] = "0";
            format[11] = "0";
            format[12] = "0";
            format[13] = "0";
            format[14] = "0";
            format[15] = "0";
            format[16] = "0";
            format[17] = "0";
            format[18] = "0";
            format[19] = "0";
            format[20] = "0";
            format[21] = "0";
            format[22] = "0";
            format[23] = "0";
            format[24] = "";
            format[25] = "0";
            format[26] = this.GetCEQPoint(ceqFile, chains[1].Item.Point);
            format[27] = this.GetCEQFormatChains(ceqFile, chains[1]);
            format[28] = this.GetCEQFormatChains(ceqFile, chains[2]);
            format[29] = "0";
            format[30] = "0";
            format[31] = this.Vector.ToCEQString();
            format[32] = this.YVector.ToCEQString();
            format[33] = this.GetCEQELWorkCode();
            format[34] = this.GetCEQMaterialCode(ceqFile);
            format[35] = "0";

            // Field 36 is "0" for versions below 7 and empty from version 7 on.
            if (ceqFile.FileVersion < 7)
            {
                format[36] = "0";
            }
            else
            {
                format[36] = "";
            }

            GC.KeepAlive(this);
            return format;
        } // end of GetCEQFormat

        /// <summary>
        /// 電気設備機器を作成します。
        /// </summary>
        /// <param name="item">CEQの単品データのひな形</param>
        /// <returns>機器が作られた場合はtrue</returns>
        public static bool CEQElectric_SetParameter(CEQItem item)
        {
            // Only electric items with BE code "A0102" or "A0202" are handled. Shape data "R"
            // (default 100) becomes the BendRadius parameter, and "A" (default 90) is the angle.
            bool result = false;
            if ((item.BECode == "A0102") || (item.BECode == "A0202"))
            {
                result = true;

                item.Electric.Parameters.set_Double("BendRadius", item.Electric.ShapeDatas.GetDouble("R", 100));
                CEQFacilityItem fitem = item.Facility;

                double angle = item.Electric.ShapeDatas.GetDouble("A", 90);
                // Connection 0 points against the major vector. Connection 1 starts along it and
                // then has RotateV applied about the normal vector by the angle.
                Point v = item.Facility.MajorVector * -1;
                item.Facility.ConnectItems[0].Vector = v;
                fitem = item.Facility;
                fitem.ConnectItems[1].Vector = fitem.MajorVector;
                fitem = item.Facility;
                fitem.ConnectItems[1].Vector.RotateV(fitem.NormalVector, angle);

                CEQConnectItem citem = item.Facility.ConnectItems[0];
                Point sp = citem.Point + citem.Vector;
                // A line is built through each connection point along its vector. The S end of the
                // line GetCrossPoint fills becomes the node base point, taken as the corner of the
                // bend.
                ValleLia.Math.Line line1 = new ValleLia.Math.Line(item.Facility.ConnectItems[0].Point, sp);

                citem = item.Facility.ConnectItems[1];
                Point ep = citem.Point + citem.Vector;
                ValleLia.Math.Line line2 = new ValleLia.Math.Line(item.Facility.ConnectItems[1].Point, ep);

                ValleLia.Math.Line line = new ValleLia.Math.Line();
                line1.GetCrossPoint(line2, ref line);
                item.Facility.NodeBasePoint = line.S;
            }

            return result;
        }
    }
}
