/*
 * Models a four-port branch piece on an electrical route whose geometry and export depend on
 * ShowType and EntityType (rack, duct, busduct, raceway or junction box). SetChainedItem builds
 * the four chained ports from a common centre point and per-type lengths. The height properties,
 * drawing builders and exporters then read them back as items[1] to items[4], with ports 1 and 2
 * as the main run and ports 3 and 4 as the branch. Box size is kept in parts system data under two
 * keys shared by BoxWidth, BoxDepth, SetParameter and the spot-parts methods. Exporters derive a
 * branch pattern from which ports have ConnectEnd false, and the static CEQElectric_SetParameter
 * maps imported codes back into parameters and a base point.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Linq;
using System.Text;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 線路分岐クラス
    /// </summary>
    [Serializable]
    public class ElRackSplitter : ElRackParts, IDordeNoExport
    {
        #region 列挙型

        /// <summary>
        /// 「上方向表示」の列挙型
        /// </summary>
        public enum ShowVectors
        {
            /// <summary>
            /// なし
            /// </summary>
            None = 0, // なし
            /// <summary>
            /// 水平
            /// </summary>
            Horizontal = 1, // 水平
            /// <summary>
            /// 上方
            /// </summary>
            Upper = 2, // 上方
            /// <summary>
            /// 下方
            /// </summary>
            Down = 3, // 下方
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ElRackSplitter()
        {
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// レイヤーの曲げ形状反転設定が可能かどうか
        /// </summary>
        public override bool CanElRackBendInvertGirderPosition
        {
            // Only the rack presentation has girders whose bend position can be flipped, so every
            // other ShowType reports false.
            get
            {
                return ShowType == ShowTypes.Rack;
            }
        }
        /// <summary>
        /// 上端高さを取得する[mm]
        /// </summary>
        public override double TopHeight
        {
            // Starts from BasePoint.Z and only moves it when all four ports exist and port 1 has a
            // rectangular duct size. If Normal is parallel to Z, the top is half a RackHeight
            // above the base point, as for a straight duct. Otherwise the top is measured from one
            // port of the flatter pair: the pair whose direction vector has the smaller absolute
            // Z. Within that pair it takes the port with the lower point.
            get
            {
                ChainedItem mainItem = null;
                double topHeight = BasePoint.Z;

                // 4つの該当アイテムが揃っているときだけ
                ChainedItem item1 = items[1];
                ChainedItem item2 = items[2];
                ChainedItem item3 = items[3];
                ChainedItem item4 = items[4];
                if (item1 != null && item2 != null && item3 != null && item4 != null)
                {
                    if (item1.Size.IsRectDuctType())
                    {
                        var norm = Normal;
                        if (Point.IsParallel(Point.ZVector, norm))
                        {
                            // ダクトと同じ方法で高さを求める
                            topHeight += RackHeight * 0.5;
                        }
                        else
                        {
                            // メジャー軸となるポイント
                            if (System.Math.Abs(item1.Vector.Z) < System.Math.Abs(item3.Vector.Z))
                                mainItem = item1.Point.Z < item2.Point.Z ? item1 : item2;
                            else
                                mainItem = item3.Point.Z < item4.Point.Z ? item3 : item4;

                            // Chooses which half-extent reaches upward. If the port's Normal is
                            // steeper than its YVector, the rack height lies along Normal;
                            // otherwise the rack width lies along YVector.
                            var vy = mainItem.YVector;
                            var azs = System.Math.Abs(mainItem.Normal.Z);
                            if (System.Math.Abs(vy.Z) < azs)
                            {
                                // The sign makes the offset point upward whichever way Normal
                                // faces. Example: Normal (0,0,-1), RackHeight 100, port Z 500
                                // gives rot -0.5, so hn is (0,0,50) and the top is 550.
                                double rot = (mainItem.Normal.Z < 0) ? -0.5 : +0.5;
                                Point hn = mainItem.Normal * RackHeight * rot;
                                Point newPoint = mainItem.Point + hn;
                                topHeight = newPoint.Z;
                            }
                            else
                            {
                                // Same idea along YVector with half the rack width. Example:
                                // YVector Z -1, RackWidth 400 and port Z 500 give rot -0.5, so the
                                // offset Z is +200 and the top is 700.
                                double rot = (vy.Z < 0) ? -0.5 : +0.5;
                                Point hy = mainItem.YVector * RackWidth * rot;
                                Point newPoint = mainItem.Point + hy;
                                topHeight = newPoint.Z;
                            }
                        }
                    }
                }

                // GC.KeepAlive keeps this instance reachable up to this point; many members below
                // end with the same call before returning.
                GC.KeepAlive(this);
                return topHeight;
            }
        }
        /// <summary>
        /// 下端高さを取得する[mm]
        /// </summary>
        public override double BottomHeight
        {
            // Mirrors TopHeight with every sign reversed, so the same port and axis choice yields
            // the lowest point instead of the highest. The default is still BasePoint.Z when a
            // port is missing or port 1 is not a rectangular duct size.
            get
            {
                ChainedItem mainItem = null;
                double bottomHeight = BasePoint.Z;

                // 4つの該当アイテムが揃っているときだけ
                ChainedItem item1 = items[1];
                ChainedItem item2 = items[2];
                ChainedItem item3 = items[3];
                ChainedItem item4 = items[4];
                if (item1 != null && item2 != null && item3 != null && item4 != null)
                {
                    if (item1.Size.IsRectDuctType())
                    {
                        var norm = Normal;
                        // With a vertical Normal the bottom is half a RackHeight below the base
                        // point. Example: base Z 3000 and RackHeight 100 give 2950.
                        if (Point.IsParallel(Point.ZVector, norm))
                            bottomHeight -= RackHeight * 0.5;
                        else
                        {
                            // メジャー軸となるポイント
                            if (System.Math.Abs(item1.Vector.Z) < System.Math.Abs(item3.Vector.Z))
                                mainItem = item1.Point.Z < item2.Point.Z ? item1 : item2;
                            else
                                mainItem = item3.Point.Z < item4.Point.Z ? item3 : item4;

                            var vy = mainItem.YVector;
                            var azs = System.Math.Abs(mainItem.Normal.Z);
                            if (System.Math.Abs(vy.Z) < azs)
                            {
                                // Opposite sign to TopHeight, so the offset points downward.
                                // Example: Normal (0,0,-1), RackHeight 100, port Z 500 gives rot
                                // +0.5, so hn is (0,0,-50) and the bottom is 450.
                                double rot = (mainItem.Normal.Z < 0) ? +0.5 : -0.5;
                                Point hn = mainItem.Normal * RackHeight * rot;
                                Point newPoint = mainItem.Point + hn;
                                bottomHeight = newPoint.Z;
                            }
                            else
                            {
                                // Downward half-width along YVector. Example: YVector Z +1,
                                // RackWidth 400, port Z 500 gives rot -0.5, so the bottom is 300.
                                double rot = (vy.Z < 0) ? +0.5 : -0.5;
                                Point hy = mainItem.YVector * RackWidth * rot;
                                Point newPoint = mainItem.Point + hy;
                                bottomHeight = newPoint.Z;
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
                return bottomHeight;
            }
        }
        /// <summary>
        /// 配線図上のボックス幅
        /// </summary>
        double BoxWidth
        {
            get
            {
                double boxWidth = StringConvert.ToDouble(get_PartsSystemData("ボックス幅"));
                GC.KeepAlive(this);
                return boxWidth;
            }

            set
            {
                // Writes only on a real change: Backup runs first so the old value is kept, then
                // the value is stored as text. SetChainedItem derives Box port lengths from this
                // width, which is why the chained items are reset after the write.
                if (BoxWidth != value)
                {
                    Backup();

                    set_PartsSystemData("ボックス幅", value.ToString());
                    ReSetChainedItem();
                }
            }
        }
        /// <summary>
        /// 配線図上のボックス厚み
        /// </summary>
        double BoxDepth
        {
            // Stored the same way as BoxWidth, under its own parts system data key.
            get
            {
                double boxDepth = StringConvert.ToDouble(get_PartsSystemData("ボックス厚み"));
                GC.KeepAlive(this);
                return boxDepth;
            }

            set
            {
                // Same change-only pattern as BoxWidth. This depth is read by GetPrimitivesBox,
                // CreateSearchPoints, the CEQ export and the aggregate size text.
                if (BoxDepth != value)
                {
                    Backup();

                    set_PartsSystemData("ボックス厚み", value.ToString());
                    ReSetChainedItem();
                }
            }
        }
        /// <summary>
        /// 上下表示を取得する
        /// </summary>
        public ShowVectors ShowVector
        {
            // Reports whether a two-way raceway or busduct bend points up, down or stays level. A
            // missing port counts as connected (true). The result can differ from Horizontal only
            // when exactly two ports have ConnectEnd false and they form an L: one from the main
            // run (1 or 2) and one from the branch (3 or 4). None is never returned here.
            get
            {
                var item1 = get_ChainedItem(1);
                var item2 = get_ChainedItem(2);
                var item3 = get_ChainedItem(3);
                var item4 = get_ChainedItem(4);

                bool connect1 = true;
                bool connect2 = true;
                bool connect3 = true;
                bool connect4 = true;

                if (item1 != null) connect1 = item1.ConnectEnd;
                if (item2 != null) connect2 = item2.ConnectEnd;
                if (item3 != null) connect3 = item3.ConnectEnd;
                if (item4 != null) connect4 = item4.ConnectEnd;

                if (GetConnectedChainedItemCount() == 2)
                {
                    ChainedItem mostLengthItem = null;
                    ChainedItem smallLengthItem = null;

                    if (item1 != null)
                    {
                        // Pairs are tried in the order 1-3, 1-4, then 2-4, 2-3. The first pair
                        // whose two ports both have ConnectEnd false becomes the pair whose
                        // vectors are summed.
                        if (item3 != null && connect1 == false && connect3 == false)
                        { mostLengthItem = item1; smallLengthItem = item3; }
                        else if (item4 != null && connect1 == false && connect4 == false)
                        { mostLengthItem = item1; smallLengthItem = item4; }
                    }
                    if (mostLengthItem == null && item2 != null)
                    {
                        if (item4 != null && connect2 == false && connect4 == false)
                        { mostLengthItem = item2; smallLengthItem = item4; }
                        else if (item3 != null && connect2 == false && connect3 == false)
                        { mostLengthItem = item2; smallLengthItem = item3; }
                    }

                    if (mostLengthItem != null && smallLengthItem != null)
                    {
                        string LacewaySplitter = "Facility.ElRackSplitter.LacewaySplitter";
                        // The sum of the two open port directions gives the bend's net heading.
                        // Example: (1,0,0) plus (0,0,1) gives Z = 1, which later reads as Upper.
                        Point resultVector = mostLengthItem.Vector + smallLengthItem.Vector;

                        bool isUpperDown;
                        // A raceway counts as up/down when its Normal leans more than 5 degrees
                        // from Z, after the angle is normalised by Angle.ReviseHalf. Other types
                        // decide from the port sizes instead.
                        if (EntityType == LacewaySplitter)
                        {
                            var norm = Normal;
                            var normZ = Point.ZVector;
                            double angleZ = Angle.ReviseHalf(normZ.Angle(norm));
                            isUpperDown = !Angle.IsNear(0, angleZ, 5) ? true : false;
                        }
                        else
                        {
                            isUpperDown = false;
                            // For other types, either port having Value1 below Value2 (width less
                            // than height, as SetSpotPartsParameters fills them) marks the piece
                            // as standing on edge. Example: a 100 × 200 port counts as upright.
                            if (mostLengthItem.Size.Value1 < mostLengthItem.Size.Value2 ||
                                smallLengthItem.Size.Value1 < smallLengthItem.Size.Value2)
                            {
                                isUpperDown = true;
                            }
                        }

                        // Only the sign of the summed Z decides the result. A sum with Z exactly 0
                        // falls to Down.
                        if (isUpperDown)
                        {
                            // 上下を判定
                            if (resultVector.Z > 0)
                                return ShowVectors.Upper;
                            else
                                return ShowVectors.Down;
                        }
                    }
                }

                // Reached when the open-port count is not two, when no L pair is found, or when
                // the piece lies flat.
                return ShowVectors.Horizontal;
            }
        }
        /// <summary>
        /// スパイダー矢印外部参照度データの基点を取得・設定する
        /// </summary>
        public virtual Point DordeNoBasePoint
        {
            // For an external reference the stored ExternalBasePoint is added as an offset to
            // BasePoint; otherwise BasePoint is returned as is.
            get
            {
                if (IsExternal)
                {
                    Point mmp = ExternalBasePoint;
                    return BasePoint + mmp;
                }
                return BasePoint;
            }
        }
        #endregion

        #region インスタンスメソッド

        /// <summary>
        /// スパイダー矢印外部参照度ファイルの文字列データを取得する
        /// </summary>
        /// <param name="type">スパイダー矢印外部参照度ファイルの種別</param>
        /// <param name="exportCurrentLayout">スパイダー矢印外部参照度エクスポート対象の現在のレイアウト</param>
        /// <param name="exportCurrentViewport">スパイダー矢印外部参照度エクスポート対象の現在のビューポート</param>
        /// <returns>スパイダー矢印外部参照度ファイルの文字列データ</returns>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
        {
            // Only the ElFacility export kind produces data; any other kind gets null.
            if (type != IDordeNoExport.DordeNoExportType.ElFacility)
                return null;

            // Ten slots are allocated but only 0, 1, 3 and 4 are written: GUID, name, purpose name
            // ("" when there is no purpose) and base floor. The rest stay null.
            string[] data = new string[10];

            data[0] = GUID;
            data[1] = Appellation;
            Purpose purpose = GetPurpose();
            if (purpose != null)
                data[3] = purpose.Name;
            else
                data[3] = "";
            data[4] = BaseFloorName;

            return data;
        }

        /// <summary>
        /// 外形線部材レイヤの列挙型（EL線路幅屈曲呼出用）プロパティを設定可能かどうか
        /// </summary>
        public override bool EnablePropertyRackCoverType
        {
            // The cover type property is editable only where a rack cover can be drawn, that is in
            // the Rack presentation.
            get
            {
                return ShowType == ShowTypes.Rack;
            }
        }

        /// <summary>
        /// 集計に対応しているかどうか
        /// </summary>
        public override bool EnableAggregate
        {
            // Always true: every variant of this part takes part in aggregation.
            get
            {
                return true;
            }
        }
        /// <summary>
        /// 集計設定ファイルの設定値の取得
        /// </summary>
        /// <param name="arg">集計測定引数</param>
        /// <param name="aggregateFile">集計内容の設定</param>
        /// <returns>データ取得</returns>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // Maps EntityType to an aggregation group key. Junction boxes share the raceway key
            // ElLaceway, and an EntityType outside the five listed leaves groupKey null.
            string groupKey = null;

            if (EntityType == "Facility.ElRackSplitter.RackSplitter")
                groupKey = "ElRack";
            else if (EntityType == "Facility.ElRackSplitter.DuctSplitter")
                groupKey = "ElDuct";
            else if (EntityType == "Facility.ElRackSplitter.LacewaySplitter")
                groupKey = "ElLaceway";
            else if (EntityType == "Facility.ElRackSplitter.JunctionBox")
                groupKey = "ElLaceway";
            else if (EntityType == "Facility.ElRackSplitter.BusductSplitter")
                groupKey = "ElBusduct";

            // 対象となるかを確認する
            if (aggregateFile != null && aggregateFile.ContainsGroupKey(groupKey) == false)
            {
                GC.KeepAlive(this);
                return null;
            }

            // 出力用データクラスの作成
            AggregateData[] returnValue = new AggregateData[1];

            // EL総長
            returnValue[0] = new AggregateDataElectric();
            // The one record is created as AggregateDataElectric, so the cast cannot fail.
            AggregateDataElectric aggElectric = (AggregateDataElectric)returnValue[0];

            // 出力データの作成
            aggElectric.AssortGroup = GetAggregateGroupName("Electric", groupKey);
            Layer layer = FindLayer(LayerID);
            string layerName = "";
            // An unknown LayerID gives an empty layer name instead of null.
            if (layer != null)
                layerName = layer.Name;
            aggElectric.Layer = layerName;
            aggElectric.GroupKey = groupKey;
            aggElectric.WiringMaterial = GetPropertyValue("拾い集計_材料");
            aggElectric.ItemCategory = GetAggregateItemCategory();
            aggElectric.ElectricMaterial = GetAggregateElectricMaterial();
            aggElectric.SizeElectric = GetAggregateSize();
            aggElectric.Floor = BaseFloorAggregate;
            SetAggregateCustomPropertyZoneData(arg, aggElectric);

            // A splitter is counted as one piece, so the quantity is 1.0 regardless of size.
            aggElectric.Value = 1.0;

            GC.KeepAlive(this);
            return returnValue;
        }

        /// <summary>
        /// Cloneを実装する
        /// </summary>
        /// <returns>コピーされたエンティティ</returns>
        public override DbEntity Clone()
        {
            // A fresh instance is filled by Copy(this); all state transfer therefore depends on
            // Copy.
            ElRackSplitter el = new ElRackSplitter();
            el.Copy(this);

            return el;
        }
        /// <summary>
        /// 図形を取得する
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <returns>図形要素</returns>
        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // Real geometry needs a parts item that has parts or property data, plus all four
            // ports. In the Box presentation it also draws when IsQuestionParts rejects the ports.
            // Every other path ends in the question-mark placeholder from GetQuestionPrimitives.
            Primitives.Primitives primitives = null;

            PartsItem parts = GetPartsItem();
            if (parts != null && (parts.Parts.Count != 0 || parts.IsEmptyPropertyDatas() == false))
            {

                // 先にチェインアイテムがあるかどうかをはっきりさせておくこと
                ChainedItem[] citems;
                ChainedItem item1 = this.items[1];
                ChainedItem item2 = this.items[2];
                ChainedItem item3 = this.items[3];
                ChainedItem item4 = this.items[4];
                if (item1 != null && item2 != null && item3 != null && item4 != null)
                {
                    citems = new ChainedItem[4] { item1, item2, item3, item4 };
                    // The Box exception matches SetChainedItem, which zeroes port lengths for
                    // question parts in every presentation except Box.
                    if (IsQuestionParts(citems) == false ||
                        ShowType == ShowTypes.Box)
                    {
                        primitives = null;
                        switch (this.ShowType)
                        {
                            case ShowTypes.Rack:
                                {
                                    // Interference checking gets a simplified solid rack volume
                                    // instead of the beam-by-beam drawing.
                                    if (drawingSurface.Type == DrawingSurfaceType.Interference)
                                        primitives = GetPrimitivesInterferenceRack();
                                    else
                                        primitives = GetPrimitivesRack(drawingSurface);
                                }
                                break;
                            case ShowTypes.Busduct:
                                primitives = GetPrimitivesBusduct();
                                break;
                            case ShowTypes.Laceway:
                                primitives = GetPrimitivesLaceway();
                                break;
                            case ShowTypes.Duct:
                                primitives = GetPrimitivesDuct();
                                break;
                            case ShowTypes.Box:
                                primitives = GetPrimitivesBox();
                                break;
                        }

                        // A builder returns null when it cannot draw, for example
                        // GetPrimitivesRack when a port is taller than it is wide, and that falls
                        // back to the placeholder.
                        if (primitives == null)
                            return GetQuestionPrimitives(drawingSurface);

                        // エンティティを囲むポリゴン見えるようにする
                        if (Application.Debug && Application.get_Debug("テスト担当") && drawingSurface.Type != DrawingSurfaceType.Interference)
                        {
                            var interferences = GetInterferenceItem(null, false, false);
                            if (interferences != null)
                            {
                                foreach (var polygonMesh in interferences.Primitives)
                                {
                                    polygonMesh.SetPenColor(3);
                                    string key = "prim";
                                    // The key uses the current count, which grows with each Add,
                                    // so every added mesh gets a distinct key.
                                    primitives.Add(key + primitives.Count, polygonMesh);
                                }
                            }
                        }

                        GC.KeepAlive(this);
                        return primitives;
                    }
                }
            }

            GC.KeepAlive(this);
            // Placeholder shown when parts data or a port is missing or the ports are judged
            // questionable.
            return GetQuestionPrimitives(drawingSurface);
        }
        /// <summary>
        /// 隠しエリアの表示のための図形を取得する
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <returns>図形要素</returns>
        public override Primitives.Primitives GetPrimitivesHiddenEntity(IDrawingSurface drawingSurface)
        {
            // 隠しエリアに属する場合は処理しない
            if (drawingSurface != null && ContainsHideAreas(drawingSurface))
                return null;

            // Hidden-area geometry exists only for the rack presentation; other presentations and
            // surfaces inside a hide area yield null.
            if (ShowType == ShowTypes.Rack)
                return GetPrimitivesHiddenRack(drawingSurface);

            return null;
        }

        /// <summary>
        /// ElRackパーツのパラメタ設定
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="value">値</param>
        /// <returns>成功しているかどうか</returns>
        public override bool SetParameter(string name, string value)
        {
            // The two box keys are handled here through the property setters, which back up and
            // reset ports. Every other name goes to the base class, and false is returned only
            // when the base rejects it.
            if (name == "ボックス幅")
                this.BoxWidth = StringConvert.ToDouble(value);
            else if (name == "ボックス厚み")
                this.BoxDepth = StringConvert.ToDouble(value);
            else if (base.SetParameter(name, value) == false)
                return false;

            return true;
        }

        /// <summary>
        /// スナップ（座標）
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <returns>スナップ（座標）</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Snap points are offered only on the layout surface; other surfaces get null.
            if (drawingSurface.Type != DrawingSurfaceType.Layout)
            {
                GC.KeepAlive(this);
                return null;
            }

            SearchPoints sp;
            // A raceway branch offers just its base point and skips the base class points.
            if (ShowType == ShowTypes.Laceway)
            {
                sp = new SearchPoints();
                Point basePoint = BasePoint;
                sp.AddPoint("BasePoint", basePoint, drawingSurface);

            }
            else
            {
                // Other presentations start from the base class snap points. A Box adds its eight
                // corners on top of these.
                sp = base.CreateSearchPoints(drawingSurface);
                if (ShowType == ShowTypes.Box)
                {
                    Box box = new Box();
                    Point normal = Normal;
                    box.Normal = normal;
                    Point vector = Vector;
                    box.Vector = vector;
                    // The box centre sits half a depth behind the base point along -Normal, the
                    // same placement GetPrimitivesBox uses, so the snap corners match the drawn
                    // cube. Width and height both use BoxWidth because the box face is square.
                    Point normal1 = Normal * (this.BoxDepth * 0.5);
                    Point point = BasePoint - normal1;
                    box.Center = point;
                    box.Width = this.BoxWidth;
                    box.Height = this.BoxWidth;
                    box.Depth = this.BoxDepth;

                    // The names are matched to get_Edge by index 0 to 7, so this array must follow
                    // the Box edge numbering.
                    string[] pts = new string[] { "RightTopPointOfBoxLower", "LeftTopPointOfBoxLower", "LeftBottomPointOfBoxLower", "RightBottomPointOfBoxLower",
                                      "RightTopPointOfBoxUpper", "LeftTopPointOfBoxUpper", "LeftBottomPointOfBoxUpper", "RightBottomPointOfBoxUpper" };
                    for (int i = 0; i < 8; i++)
                    {
                        Point edge = box.get_Edge(i);
                        sp.AddPoint(pts[i], edge, drawingSurface);
                    }
                }
            }

            GC.KeepAlive(this);
            return sp;
        }

        /// <summary>
        /// チェインアイテムの作成
        /// </summary>
        /// <param name="chains">チェインアイテム集合</param>
        public override void SetChainedItem(ChainedItems chains)
        {
            // Backup runs before anything changes. items is replaced by a new collection in every
            // case, so a call with a count other than four leaves the part with no ports and only
            // a debug message.
            Backup();

            this.items = new ChainedItems();
            if (chains.Count == 4)
            {
                var chain1 = MakeChainedItem(chains, 1);
                var chain2 = MakeChainedItem(chains, 2);
                var chain3 = MakeChainedItem(chains, 3);
                var chain4 = MakeChainedItem(chains, 4);
                var cissc = new ChainedItem[] { chain1, chain2, chain3, chain4 };
                // Questionable parts, outside the Box presentation, keep the ports where
                // MakeChainedItem put them, with zero length.
                if (IsQuestionParts(cissc) && ShowType != ShowTypes.Box)
                {
                    chain1.Length = 0;
                    chain2.Length = 0;
                    chain3.Length = 0;
                    chain4.Length = 0;
                }
                else
                {
                    // Outside the Box presentation every port starts at port 1's point. Port 2
                    // takes port 1's size, port 3 takes port 1's height, and port 4 copies port
                    // 3's size. The main run thus shares width W1, the branch shares width W2, and
                    // all four share one height.
                    if (ShowType != ShowTypes.Box)
                    {
                        chain2.Point = chain1.Point;
                        chain3.Point = chain1.Point;
                        chain4.Point = chain1.Point;
                        chain2.Size.Copy(chain1.Size);
                        chain3.Size.Value2 = chain1.Size.Value2;
                        chain4.Size.Copy(chain3.Size);
                    }

                    // Branch width minus main width. Half of it later lengthens the main-run
                    // ports, so they reach past the wider branch.
                    double calculatedVarianceWidth = chain3.Size.Value1 - chain1.Size.Value1;

                    // 長さの取得
                    double length = chain1.Size.Value1;

                    if (ShowType == ShowTypes.Rack)
                    {
                        // A rack reaches the straight length plus the bend radius plus half the
                        // main width. Example: W1 400, radius 150, straight 100 gives 450. If any
                        // port is taller than wide, both the length and the width difference
                        // become 0.
                        if (!(chain1.Size.Value1 < chain1.Size.Value2 ||
                            chain2.Size.Value1 < chain2.Size.Value2 ||
                            chain3.Size.Value1 < chain3.Size.Value2 ||
                            chain4.Size.Value1 < chain4.Size.Value2))
                        {
                            length = RackRadius + length * 0.5;                 // 半径値取得
                            length = RackStraightLength + length;           // 直状距離値取得
                        }
                        else
                        {
                            calculatedVarianceWidth = 0;
                            length = 0;
                        }
                    }
                    else if (ShowType == ShowTypes.Duct)
                    {
                        // Duct ports reach the straight part plus half the main width. Example:
                        // straight 100, W1 400 gives 300.
                        length = RackStraightLength + length * 0.5;
                    }
                    else if (ShowType == ShowTypes.Busduct || ShowType == ShowTypes.Laceway)
                    {
                        // Busduct and raceway ports stop at half the main width from the centre,
                        // so the body is a compact block.
                        length = length * 0.5;
                    }
                    else if (ShowType == ShowTypes.Box)
                    {
                        // Box ports ignore the port size and use half the box width for all four
                        // ports.
                        length = this.BoxWidth * 0.5;
                    }
                    chain1.Length = length;
                    chain2.Length = length;
                    chain3.Length = length;
                    chain4.Length = length;

                    if (ShowType != ShowTypes.Box)
                    {
                        // 基点となるルート線が重ならないように調整
                        double variance = calculatedVarianceWidth * 0.5;
                        chain1.Length += variance;
                        chain2.Length += variance;
                    }

                    // Each port point moves from the centre along its own direction by its length.
                    // After this the items hold the port end points that the drawing builders use.
                    var vt = chain1.Vector * chain1.Length;
                    chain1.Point += vt;
                    var vt2 = chain2.Vector * chain2.Length;
                    chain2.Point += vt2;
                    var vt3 = chain3.Vector * chain3.Length;
                    chain3.Point += vt3;
                    var vt4 = chain4.Vector * chain4.Length;
                    chain4.Point += vt4;
                }

                // The ports are added in number order; other members read them back as items[1] to
                // items[4].
                items.Add(chain1);
                items.Add(chain2);
                items.Add(chain3);
                items.Add(chain4);
            }
            else
            {
                Application.Message.Debug("ElRackSplitterのチェインアイテム設定がおかしい");
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// スポットパーツ登録パラメータ取得
        /// </summary>
        /// <returns>パラメータ</returns>
        public override SettingsProvider GetSpotPartsParameters()
        {
            // The base parameters are extended with the box entries. Each entry is copied only if
            // the parts system data has it, and data is reused by ref for both reads.
            SettingsProvider spp = base.GetSpotPartsParameters();
            if (spp == null)
                spp = new SettingsProvider();

            string data = null;
            if (GetPartsSystemData("ボックス幅", ref data))
                spp.set_String("ボックス幅", data);
            if (GetPartsSystemData("ボックス厚み", ref data))
                spp.set_String("ボックス厚み", data);

            GC.KeepAlive(this);
            return spp;
        }
        /// <summary>
        /// スポットパーツ登録パラメータ設定
        /// </summary>
        /// <param name="params">パラメータ</param>
        /// <param name="isSetSize">サイズ設定するかどうか</param>
        public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
        {
            // Base parameters are applied first. The box values go through SetParameter, so they
            // get the same backup and port reset as a direct edit.
            base.SetSpotPartsParameters(@params, isSetSize);

            // パーツ固有データ設定
            if (@params.ContainsKey("ボックス幅"))
            {
                SetParameter("ボックス幅", @params.GetString("ボックス幅", "102.0"));
            }
            if (@params.ContainsKey("ボックス厚み"))
            {
                SetParameter("ボックス厚み", @params.GetString("ボックス厚み", "44.0"));
            }

            // レイアウトデフォルトを生成できるようにする
            #region
            double heigth = @params.GetDouble("H", 50);
            double width1 = @params.GetDouble("W1", 200);
            double width2 = @params.GetDouble("W2", 200);

            // チェインアイテムが無いということは、新規作成
            if (this.ChainedItems.Count == 0)
            {
                ChainedItems newItems = new ChainedItems();
                ChainedItem item1 = new ChainedItem();
                item1.Size = new Size();
                item1.Size.Category = get_PartsSystemData("接続口種類");
                item1.Size.Value1 = width1;
                item1.Size.Value2 = heigth;
                item1.Vector = -PartsAlignmentInfo.Vector;
                item1.Normal = PartsAlignmentInfo.Normal;
                item1.No = 1;
                item1.Point = PartsAlignmentInfo.Point;
                item1.ConnectEnd = true;

                var item2 = new ChainedItem();
                item2.Copy(item1);
                item2.Vector = PartsAlignmentInfo.Vector;
                item2.No = 2;
                var item3 = new ChainedItem();
                item3.Copy(item1);
                item3.Vector = PartsAlignmentInfo.YVector;
                item3.No = 3;
                item3.Size.Value1 = width2;
                item3.Size.Value2 = heigth;
                var item4 = new ChainedItem();
                item4.Copy(item3);
                item4.Vector = -PartsAlignmentInfo.YVector;
                item4.No = 4;

                newItems.Add(item1);
                newItems.Add(item2);
                newItems.Add(item3);
                newItems.Add(item4);

                SetChainedItem(newItems);
            }
            else
            {

                // An existing part is resized only when the caller asks for it. The new widths and
                // height are pushed to the neighbouring routes by SetNextRouteSize.
                if (isSetSize)
                {
                    this.RackWidth1 = width1;
                    this.RackWidth2 = width2;
                    this.RackHeight = heigth;

                    // 次ルートをサイズあわせる
                    SetNextRouteSize();
                }
            }
            #endregion
        }

        /// <summary>
        /// ＣＥＱ出力用データの作成
        /// </summary>
        /// <param name="ceqFile">エクスポートファイルデータ</param>
        /// <returns>ＣＥＱ出力</returns>
        public override string[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // Builds one CEQ record on top of GetCEQFormatBase. elems is indexed 1 to 4 like the
            // ports. The branch pattern string decides both the per-type shape code and which
            // ports are listed.
            string[] models = GetCEQFormatBase(ceqFile);
            if (models == null)
                return null;

            Purpose purpose = GetPurpose();

            var elems = GetCEQExportChains(ceqFile);

            string splitter = CEQ_GetSplitterType(elems);

            // Slots 6 to 23 are reset to "0" so a type branch only has to fill the slots it uses.
            models[6] = "0";
            models[7] = "0";
            models[8] = "0";
            models[9] = "0";
            models[10] = "0";
            models[11] = "0";
            models[11] = "0";
            models[12] = "0";
            models[13] = "0";
            models[14] = "0";
            models[15] = "0";
            models[16] = "0";
            models[17] = "0";
            models[18] = "0";
            models[19] = "0";
            models[20] = "0";
            models[21] = "0";
            models[22] = "0";
            models[23] = "0";

            // The raceway code depends on the pattern's first letter. An L pattern ending in U or
            // D marks an up/down bend, for which width and height are written swapped. Patterns
            // other than L or T are cleared, so the port listing below falls to the four-port
            // default.
            if (EntityType == "Facility.ElRackSplitter.LacewaySplitter")
            {
                models[4] = "B1";           // レースウェイ分岐表現
                bool kidousya = false;      // 幅と高さを入れ替えて出力するかどうか
                if (splitter.StartsWith("L"))
                {
                    if (splitter.EndsWith("U"))
                    {
                        models[5] = "5";
                        kidousya = true;
                    }
                    else if (splitter.EndsWith("D"))
                    {
                        models[5] = "6";
                        kidousya = true;
                    }
                    else
                    {
                        models[5] = "2";
                    }
                    models[9] = "A=90";
                }
                else if (splitter.StartsWith("T"))
                {
                    models[5] = "3";
                }
                else
                {
                    splitter = "";
                    models[5] = "4";
                }
                // When set, elems[1]'s height goes out as W and its width as H, matching an
                // upright bend.
                if (kidousya)
                {
                    models[6] = "W=" + elems[1].Item.Size.H;
                    models[7] = "H=" + elems[1].Item.Size.W;
                }
                else
                {
                    models[6] = "W=" + elems[1].Item.Size.W;
                    models[7] = "H=" + elems[1].Item.Size.H;
                }
                models[8] = "N=0";

            }
            else if (EntityType == "Facility.ElRackSplitter.JunctionBox")
            {
                // Junction boxes recognise B, S, L and T patterns; anything else is cleared to the
                // four-port default. W and H come from the box width and depth, not from the
                // ports.
                models[4] = "B1";           // ジャンクションボックス分岐表現

                if (splitter.StartsWith("B"))
                {
                    models[5] = "7";
                }
                else if (splitter.StartsWith("S"))
                {
                    models[5] = "8";
                }
                else if (splitter.StartsWith("L"))
                {
                    models[5] = "9";
                }
                else if (splitter.StartsWith("T"))
                {
                    models[5] = "10";
                }
                else
                {
                    splitter = "";
                    models[5] = "11";
                }
                models[6] = "W=" + this.BoxWidth;
                models[7] = "H=" + this.BoxDepth;
            }
            else if (EntityType == "Facility.ElRackSplitter.DuctSplitter")
            {
                // A duct branch always uses one code and the four-port default listing, with its
                // straight length written as L.
                splitter = "";
                models[4] = "B2";           // ダクト分岐表現
                models[5] = "6";
                models[6] = "W=" + elems[1].Item.Size.W;
                models[7] = "H=" + elems[1].Item.Size.H;
                models[8] = "N=0";
                models[9] = "L=" + this.RackStraightLength;
            }
            else if (EntityType == "Facility.ElRackSplitter.BusductSplitter")
            {
                // A busduct's code depends on the pattern letter and on whether it ends in U or D.
                // The U/D forms swap width and height in the output, as for raceways.
                models[4] = "C1";           // バスダクト分岐表現
                bool isSwap = false;        // 幅と高さを入れ替えて出力するかどうか
                if (splitter.StartsWith("S"))
                {
                    models[5] = "10";
                }
                else if (splitter.StartsWith("L"))
                {
                    if (!splitter.EndsWith("U") && !splitter.EndsWith("D"))
                    {
                        models[5] = "2";
                    }
                    else
                    {
                        models[5] = "3";
                        isSwap = true;
                    }
                }
                else if (splitter.StartsWith("T"))
                {
                    if (!splitter.EndsWith("U") && !splitter.EndsWith("D"))
                    {
                        models[5] = "4";
                    }
                    else
                    {
                        models[5] = "5";
                        isSwap = true;
                    }
                }
                else
                {
                    splitter = "";
                    if (!splitter.EndsWith("U") && !splitter.EndsWith("D"))
                    {
                        models[5] = "6";
                    }
                    else
                    {
                        models[5] = "7";
                        isSwap = true;
                    }
                }
                if (isSwap)
                {
                    models[6] = "W=" + elems[1].Item.Size.H;
                    models[7] = "H=" + elems[1].Item.Size.W;
                }
                else
                {
                    models[6] = "W=" + elems[1].Item.Size.W;
                    models[7] = "H=" + elems[1].Item.Size.H;
                }
            }
            else if (EntityType == "Facility.ElRackSplitter.RackSplitter")
            {
                // A rack branch writes its radius and straight length and is always listed with
                // all four ports. The V slot holds Normal or -Normal, depending on whether the
                // girder position is inverted for the current Normal.Z sign.
                splitter = "";

                models[4] = "D1";               // EL分岐ラック表現
                models[5] = "9";
                models[6] = "W=" + elems[1].Item.Size.W;
                models[7] = "H=" + elems[1].Item.Size.H;
                models[8] = "R=" + this.RackRadius;             // 内接半径
                models[9] = "N=" + this.RackStraightLength;     // 線路直長さ

                Point n = Normal;
                if (n.Z > 0)
                    models[10] = "V=" + ((InvertGirderPositionElRack(false)) ? (-Normal).ToCEQString() : Normal.ToCEQString());
                else
                    models[10] = "V=" + ((InvertGirderPositionElRack(true)) ? (-Normal).ToCEQString() : Normal.ToCEQString());
            }

            // The U/D suffix is only needed for the type codes above, so it is removed before
            // matching the port layout. Example: "L13U" becomes "L13".
            models[24] = "";         // dummy
            models[25] = "0";        // dummy
            if (splitter.Length != 0)
                splitter = splitter.Replace("U", "").Replace("D", "");

            // B patterns have one open port. That port gives the base point and the only chain
            // listing, and slots 31 and 32 give its heading and a side vector.
            if (splitter == "B1")
            {
                models[26] = GetCEQPoint(ceqFile, elems[1].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[1]);
                models[28] = "0";
                models[29] = "0";
                models[30] = "0";
                models[31] = Vector.ToCEQString();
                models[32] = YVector.ToCEQString();
            }
            else if (splitter == "B2")
            {
                models[26] = GetCEQPoint(ceqFile, elems[2].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[2]);
                models[28] = "0";
                models[29] = "0";
                models[30] = "0";
                models[31] = (Vector * -1).ToCEQString();
                models[32] = YVector.ToCEQString();
            }
            else if (splitter == "B3")
            {
                models[26] = GetCEQPoint(ceqFile, elems[3].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[3]);
                models[28] = "0";
                models[29] = "0";
                models[30] = "0";
                models[31] = (YVector * -1).ToCEQString();
                models[32] = Vector.ToCEQString();
            }
            else if (splitter == "B4")
            {
                models[26] = GetCEQPoint(ceqFile, elems[4].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[4]);
                models[28] = "0";
                models[29] = "0";
                models[30] = "0";
                models[31] = YVector.ToCEQString();
                models[32] = (Vector).ToCEQString();
            }
            else if (splitter == "S12")
            {
                models[26] = GetCEQPoint(ceqFile, elems[1].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[1]);
                models[28] = GetCEQFormatChains(ceqFile, elems[2]);
                models[29] = "0";
                models[30] = "0";
                models[31] = (Vector).ToCEQString();
                models[32] = (YVector).ToCEQString();
            }
            else if (splitter == "S34")
            {
                models[26] = GetCEQPoint(ceqFile, elems[1].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[3]);
                models[28] = GetCEQFormatChains(ceqFile, elems[4]);
                models[29] = "0";
                models[30] = "0";
                models[31] = (YVector * -1).ToCEQString();
                models[32] = (Vector).ToCEQString();
            }
            else if (splitter == "L13")
            {
                models[26] = GetCEQPoint(ceqFile, elems[1].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[1]);
                models[28] = GetCEQFormatChains(ceqFile, elems[3]);
                models[29] = "0";
                models[30] = "0";
                models[31] = (Vector).ToCEQString();
                models[32] = (YVector).ToCEQString();
            }
            else if (splitter == "L23")
            {
                models[26] = GetCEQPoint(ceqFile, elems[2].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[2]);
                models[28] = GetCEQFormatChains(ceqFile, elems[3]);
                models[29] = "0";
                models[30] = "0";
                models[31] = (Vector * -1).ToCEQString();
                models[32] = (YVector).ToCEQString();
            }
            else if (splitter == "L14")
            {
                models[26] = GetCEQPoint(ceqFile, elems[1].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[1]);
                models[28] = GetCEQFormatChains(ceqFile, elems[4]);
                models[29] = "0";
                models[30] = "0";
                models[31] = (Vector).ToCEQString();
                models[32] = (YVector * -1).ToCEQString();
            }
            else if (splitter == "L24")
            {
                models[26] = GetCEQPoint(ceqFile, elems[2].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[2]);
                models[28] = GetCEQFormatChains(ceqFile, elems[4]);
                models[29] = "0";
                models[30] = "0";
                models[31] = (Vector * -1).ToCEQString();
                models[32] = (YVector * -1).ToCEQString();
            }
            else if (splitter == "T1")
            {
                models[26] = GetCEQPoint(ceqFile, elems[4].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[4]);
                models[28] = GetCEQFormatChains(ceqFile, elems[3]);
                models[29] = GetCEQFormatChains(ceqFile, elems[1]);
                models[30] = "0";
                models[31] = (YVector).ToCEQString();
                models[32] = (Vector * -1).ToCEQString();
            }
            else if (splitter == "T2")
            {
                models[26] = GetCEQPoint(ceqFile, elems[3].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[3]);
                models[28] = GetCEQFormatChains(ceqFile, elems[4]);
                models[29] = GetCEQFormatChains(ceqFile, elems[2]);
                models[30] = "0";
                models[31] = (YVector * -1).ToCEQString();
                models[32] = (Vector).ToCEQString();
            }
            else if (splitter == "T3")
            {
                models[26] = GetCEQPoint(ceqFile, elems[1].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[1]);
                models[28] = GetCEQFormatChains(ceqFile, elems[2]);
                models[29] = GetCEQFormatChains(ceqFile, elems[3]);
                models[30] = "0";
                models[31] = (Vector).ToCEQString();
                models[32] = (YVector).ToCEQString();
            }
            else if (splitter == "T4")
            {
                models[26] = GetCEQPoint(ceqFile, elems[2].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[2]);
                models[28] = GetCEQFormatChains(ceqFile, elems[1]);
                models[29] = GetCEQFormatChains(ceqFile, elems[4]);
                models[30] = "0";
                models[31] = (Vector * -1).ToCEQString();
                models[32] = (YVector * -1).ToCEQString();
            }
            else
            {
                // Default for patterns cleared or unmatched above: all four ports in number order,
                // with the unmodified Vector and YVector.
                models[26] = GetCEQPoint(ceqFile, elems[1].Item.Point);
                models[27] = GetCEQFormatChains(ceqFile, elems[1]);
                models[28] = GetCEQFormatChains(ceqFile, elems[2]);
                models[29] = GetCEQFormatChains(ceqFile, elems[3]);
                models[30] = GetCEQFormatChains(ceqFile, elems[4]);
                models[31] = (Vector).ToCEQString();
                models[32] = (YVector).ToCEQString();
            }

            models[33] = GetCEQELWorkCode();
            models[34] = "0";           // 電線引き通し本数
            models[35] = "0";           // 発行階番号

            // Files before version 7 get "0" in the last slot; later versions get an empty string.
            if (ceqFile.FileVersion < 7)
                models[36] = "0";
            else
                models[36] = "";

            GC.KeepAlive(this);
            return models;
        }

        /// <summary>
        /// ＣＥＱのノード情報を取得する
        /// </summary>
        /// <param name="node">対象になるノード</param>
        /// <param name="isParent">親ノードかどうか（親ノードかどうかで挙動が異なることもある）</param>
        /// <param name="nodeBefore">接続先のノード（分岐なし線路で接続方向を直すために使用する）</param>
        /// <param name="reverse">接続先のノードの方向を変更する必要があればTrue</param>
        /// <returns>追加するノードの配列</returns>
        public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
        {
            // Decides whether the main run must be listed reversed to follow the previous node. If
            // the previous node is port 1's and this is the parent, or it is port 2's and this is
            // not the parent, reverse is set. reverse is never cleared here, so a true value from
            // the caller stays.
            CEQExportChain[] etExpChains = GetCEQNodeChains();
            if (nodeBefore != null)
            {
                var node1 = etExpChains[1].Node;
                if (node1 != null && node1.ID == nodeBefore.ID)
                {
                    if (isParent)
                        reverse = true;
                }
                else
                {
                    var node2 = etExpChains[2].Node;
                    if (node2 != null && node2.ID == nodeBefore.ID)
                    {
                        if (!isParent)
                            reverse = true;
                    }
                }
            }

            // Slots 0 and 1 hold the main-run nodes, swapped when reversed; slots 2 and 3 always
            // hold the branch nodes 3 and 4.
            ContainerNode[] nodes = new ContainerNode[4];
            if (!reverse)
            {
                nodes[0] = etExpChains[1].Node;
                nodes[1] = etExpChains[2].Node;
            }
            else
            {
                nodes[0] = etExpChains[2].Node;
                nodes[1] = etExpChains[1].Node;
            }
            nodes[2] = etExpChains[3].Node;
            nodes[3] = etExpChains[4].Node;

            GC.KeepAlive(this);
            return nodes;
        }

        /// <summary>
        /// 位置が接近している図形かどうか
        /// </summary>
        /// <param name="entity">比較対象の図形</param>
        /// <returns>位置が接近している図形かどうか</returns>
        public override bool IsNearShape(Entity entity)
        {
            // Only another ElRackSplitter can match, and the base shape test must pass first.
            // After that each size property that exists on this part is compared within
            // Calc.IsNearValue tolerance.
            var el = entity as ElRackSplitter;
            if (el == null)
                return false;

            if (base.IsNearShape(entity) == false)
                return false;

            var propNames = GetPropertyIDs();
            if (propNames.Contains("Route.ElRackW") ||
                propNames.Contains("Route.ElRackW1"))
            {
                // When IsSizeSwap reports an upright piece, the displayed W corresponds to the
                // stored height. The W property therefore compares RackHeight1, and the H checks
                // below compare widths.
                if (this.IsSizeSwap())
                {
                    if (Calc.IsNearValue(this.RackHeight1, el.RackHeight1) == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                else
                {
                    if (Calc.IsNearValue(this.RackWidth1, el.RackWidth1) == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            if (propNames.Contains("Route.ElRackW2"))
            {
                if (this.IsSizeSwap())
                {
                    if (Calc.IsNearValue(this.RackHeight2, el.RackHeight2) == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                else
                {
                    if (Calc.IsNearValue(this.RackWidth2, el.RackWidth2) == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            if (propNames.Contains("Route.ElRackH") ||
                propNames.Contains("Route.ElRackH1"))
            {
                if (this.IsSizeSwap())
                {
                    if (Calc.IsNearValue(this.RackWidth1, el.RackWidth1) == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                else
                {
                    if (Calc.IsNearValue(this.RackHeight1, el.RackHeight1) == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            if (propNames.Contains("Route.ElRackH2"))
            {
                if (this.IsSizeSwap())
                {
                    if (Calc.IsNearValue(this.RackWidth2, el.RackWidth2) == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                else
                {
                    if (Calc.IsNearValue(this.RackHeight2, el.RackHeight2) == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            // Straight length matters only for rack and duct branches, the types whose ports
            // extend by it in SetChainedItem.
            if (EntityType == "Facility.ElRackSplitter.RackSplitter" ||
                EntityType == "Facility.ElRackSplitter.DuctSplitter")
            {
                if (Calc.IsNearValue(RackStraightLength, el.RackStraightLength) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            if (EntityType == "Facility.ElRackSplitter.RackSplitter")
            {
                if (Calc.IsNearValue(RackRadius, el.RackRadius) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else if (EntityType == "Facility.ElRackSplitter.LacewaySplitter" ||
                      EntityType == "Facility.ElRackSplitter.BusductSplitter")
            {
                // Raceway and busduct branches of the same size still differ when one bends up and
                // the other down.
                if (this.ShowVector != el.ShowVector)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else if (EntityType == "Facility.ElRackSplitter.JunctionBox")
            {
                // Junction boxes also have to agree on box width and depth.
                if (Calc.IsNearValue(BoxWidth, el.BoxWidth) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (Calc.IsNearValue(BoxDepth, el.BoxDepth) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region 静的メソッド
        /// <summary>
        /// 分岐ごとのジオメトリから分岐タイプを取得
        /// </summary>
        /// <param name="chains">ＣＥＱ出力用チェイン</param>
        /// <returns>分岐タイプ</returns>
        string CEQ_GetSplitterType(CEQExportChain[] chains)
        {
            // Encodes which ports are open (ConnectEnd false) as a pattern code. L = one main and
            // one branch port open; T = three open; B = one open; S12 or S34 = both ports of one
            // run open; X = all or none open. L, T and X get a suffix from CEQ_GetUpDownType,
            // which GetCEQFormat tests for a U or D ending. Example: only ports 1 and 3 open gives
            // "L13" plus that suffix.
            string result;
            bool connectItem1 = chains[1].Item.ConnectEnd;

            if (!connectItem1 && chains[2].Item.ConnectEnd && !chains[3].Item.ConnectEnd && chains[4].Item.ConnectEnd)
            {
                result = "L13" + CEQ_GetUpDownType(chains, 1, 3);
            }
            else if (connectItem1 && !chains[2].Item.ConnectEnd && !chains[3].Item.ConnectEnd && chains[4].Item.ConnectEnd)
            {
                result = "L23" + CEQ_GetUpDownType(chains, 2, 3);
            }
            else if (!connectItem1 && chains[2].Item.ConnectEnd && chains[3].Item.ConnectEnd && !chains[4].Item.ConnectEnd)
            {
                result = "L14" + CEQ_GetUpDownType(chains, 1, 4);
            }
            else if (connectItem1 && !chains[2].Item.ConnectEnd && chains[3].Item.ConnectEnd && !chains[4].Item.ConnectEnd)
            {
                result = "L24" + CEQ_GetUpDownType(chains, 2, 4);
            }
            else if (!connectItem1 && chains[2].Item.ConnectEnd && !chains[3].Item.ConnectEnd && !chains[4].Item.ConnectEnd)
            {
                result = "T1" + CEQ_GetUpDownType(chains, 1, 3);
            }
            else if (connectItem1 && !chains[2].Item.ConnectEnd && !chains[3].Item.ConnectEnd && !chains[4].Item.ConnectEnd)
            {
                result = "T2" + CEQ_GetUpDownType(chains, 2, 3);
            }
            else if (!connectItem1 && !chains[2].Item.ConnectEnd && !chains[3].Item.ConnectEnd && chains[4].Item.ConnectEnd)
            {
                // T3 and T4 pass the branch port first and port 1 second, the reverse of T1 and
                // T2.
                result = "T3" + CEQ_GetUpDownType(chains, 3, 1);
            }
            else if (!connectItem1 && !chains[2].Item.ConnectEnd && chains[3].Item.ConnectEnd && !chains[4].Item.ConnectEnd)
            {
                result = "T4" + CEQ_GetUpDownType(chains, 4, 1);
            }
            else if (!connectItem1 && chains[2].Item.ConnectEnd && chains[3].Item.ConnectEnd && chains[4].Item.ConnectEnd)
            {
                result = "B1";
            }
            else if (connectItem1 && !chains[2].Item.ConnectEnd && chains[3].Item.ConnectEnd && chains[4].Item.ConnectEnd)
            {
                result = "B2";
            }
            else if (connectItem1 && chains[2].Item.ConnectEnd && !chains[3].Item.ConnectEnd && chains[4].Item.ConnectEnd)
            {
                result = "B3";
            }
            else if (connectItem1 && chains[2].Item.ConnectEnd && chains[3].Item.ConnectEnd && !chains[4].Item.ConnectEnd)
            {
                result = "B4";
            }
            else if (!connectItem1 && !chains[2].Item.ConnectEnd && chains[3].Item.ConnectEnd && chains[4].Item.ConnectEnd)
            {
                result = "S12";
            }
            else if (connectItem1 && chains[2].Item.ConnectEnd && !chains[3].Item.ConnectEnd && !chains[4].Item.ConnectEnd)
            {
                result = "S34";
            }
            else
            {
                result = "X" + CEQ_GetUpDownType(chains, 1, 3);
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ＣＥＱアイテムの分岐パラメータを設定する
        /// </summary>
        /// <param name="item">ＣＥＱアイテム</param>
        /// <returns>分岐として設定したかどうか</returns>
        public static bool CEQElectric_SetParameter(CEQItem item)
        {
            // Turns the B/C/D type, level and shape codes of an imported item into a branch
            // letter: L, T, X, or S for the box shapes. Codes not listed leave the letter empty.
            CEQElectricItem electric = item.Electric;
            CEQFacilityItem facility = item.Facility;
            string splitter = "";

            if (item.BECodeT == "B" && item.BECodeL == 1)
            {
                switch (item.BECodeS)
                {
                    case 9:
                        splitter = "L";
                        break;
                    case 3:
                    case 10:
                        splitter = "T";
                        break;
                    case 4:
                    case 11:
                        splitter = "X";
                        break;
                    case 7:
                    case 8:
                        splitter = "S";
                        break;
                }
            }

            // This chain is separate from the first if, but B with level 1 matches none of its
            // tests, so the two cannot both assign.
            if (item.BECodeT == "B" && item.BECodeL == 2)
            {
                switch (item.BECodeS)
                {
                    case 4:
                    case 5:
                    case 12:
                    case 13:
                        splitter = "T";
                        break;
                    case 6:
                    case 7:
                        splitter = "X";
                        break;
                }
            }
            else if (item.BECodeT == "C" && item.BECodeL == 1)
            {
                switch (item.BECodeS)
                {
                    case 2:
                    case 3:
                        splitter = "L";
                        break;
                    case 4:
                    case 5:
                        splitter = "T";
                        break;
                    case 6:
                    case 7:
                        splitter = "X";
                        break;
                }
            }
            else if (item.BECodeT == "D" && item.BECodeL == 1)
            {
                if (item.BECodeS == 9 || item.BECodeS == 10)
                    splitter = "X";
            }

            // An empty letter means the item is not treated as a branch and nothing is changed.
            if (string.IsNullOrEmpty(splitter))
                return false;

            // パーツ固有データ設定
            if (item.BECodeT == "B" && item.BECodeL == 1 && 7 <= item.BECodeS && item.BECodeS <= 11)
            {
                if (electric.ShapeDatas.ContainsKey("W"))
                    electric.Parameters.set_Double("ボックス幅", electric.ShapeDatas.GetDouble("W", 0));
                if (electric.ShapeDatas.ContainsKey("H"))
                    electric.Parameters.set_Double("ボックス厚み", electric.ShapeDatas.GetDouble("H", 0));
            }
            else if (item.BECodeT == "B" && item.BECodeL == 2)
            {
                if (electric.ShapeDatas.ContainsKey("L"))
                    electric.Parameters.set_Double("直部長さ", electric.ShapeDatas.GetDouble("L", 0));
            }
            else if (item.BECodeT == "D" && item.BECodeL == 1)
            {
                electric.Parameters.set_Double("直部長さ", electric.ShapeDatas.GetDouble("N", 0));
                electric.Parameters.set_Double("半径", System.Math.Max(electric.ShapeDatas.GetDouble("R", 0), electric.ShapeDatas.GetDouble("L", 0)));
            }

            // 基点を求めるための線
            Point majorEnd = facility.ConnectItems[0].Point + facility.MajorVector;
            Math.Line majorLine = new Math.Line(facility.ConnectItems[0].Point, majorEnd);
            Math.Line minorLine = majorLine;
            if (splitter == "L")
            {
                Point minorEnd = facility.ConnectItems[1].Point + facility.MinorVector;
                minorLine = new Math.Line(facility.ConnectItems[1].Point, minorEnd);
            }
            else if (splitter == "S")
            {
                // An S box has no second real port, so one is made. Its point is half the box
                // width along both the major and the minor vector from port 0. Example: box width
                // 200 gives port 0 + Major*100 + Minor*100, and the minor axis starts 100 along
                // the major axis.
                double halfWidth = electric.Parameters.get_Double("ボックス幅") * 0.5;
                Point start = facility.ConnectItems[0].Point;
                start += majorLine.Vector * halfWidth;
                minorLine = new Math.Line(start, start + facility.MinorVector);

                facility.ConnectItems[1] = new CEQConnectItem(item, 1);
                facility.ConnectItems[1].NextCEQNo = "";
                facility.ConnectItems[1].Point = facility.ConnectItems[0].Point + facility.MajorVector * halfWidth + facility.MinorVector * halfWidth;
            }
            else if (splitter == "T")
            {
                Point minorEnd = facility.ConnectItems[2].Point + facility.MinorVector;
                minorLine = new Math.Line(facility.ConnectItems[2].Point, minorEnd);
            }
            else if (splitter == "X")
            {
                Point minorEnd = facility.ConnectItems[2].Point + facility.MinorVector;
                minorLine = new Math.Line(facility.ConnectItems[2].Point, minorEnd);
            }

            // 接続方向の設定
            if (facility.ConnectItems[0] != null)
                facility.ConnectItems[0].Vector = facility.MajorVector * -1;
            if (facility.ConnectItems[1] != null)
            {
                if (splitter != "S" && splitter != "L")
                    facility.ConnectItems[1].Vector = facility.MajorVector;
                else
                    facility.ConnectItems[1].Vector = facility.MinorVector;
            }
            if (facility.ConnectItems[2] != null)
                facility.ConnectItems[2].Vector = facility.MinorVector;
            if (facility.ConnectItems[3] != null)
                facility.ConnectItems[3].Vector = facility.MinorVector * -1;

            Math.Line crossLine = new Math.Line();
            // If the two axes have no crossing point, port 0's point is used as the base point.
            if (majorLine.GetCrossPoint(minorLine, ref crossLine))
                facility.NodeBasePoint = crossLine.S;
            else
                facility.NodeBasePoint = facility.ConnectItems[0].Point;

            return true;
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// 図形を取得する（ラック分岐）
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <returns>ラック分岐の図形要素</returns>
        private Primitives.Primitives GetPrimitivesRack(IDrawingSurface drawingSurface)
        {
            // Returns null when any port is taller than it is wide, which GetPrimitives turns into
            // the placeholder. spacing is the branch width minus the main width and widens every
            // cross dimension.
            ChainedItem item = this.items[1];
            ChainedItem item2 = this.items[2];
            ChainedItem item3 = this.items[3];
            ChainedItem item4 = this.items[4];
            Size size = item.Size;
            if (!(size.Value1 < size.Value2 ||
                item2.Size.Value1 < item2.Size.Value2 ||
                item3.Size.Value1 < item3.Size.Value2 ||
                item4.Size.Value1 < item4.Size.Value2))
            {
                // 調整する幅を求める
                double spacing = item3.Size.Value1 - item.Size.Value1;
                Primitives.Primitives primitives = new Primitives.Primitives();
                FacilityEntity.DisplayLevelFlag displayLevel;
                if (drawingSurface.Type == DrawingSurfaceType.Model)
                {
                    displayLevel = FacilityEntity.DisplayLevelFlag.Normal;
                }
                else
                {
                    displayLevel = this.get_DisplayLevel(drawingSurface.ViewportID);
                }
                double width = BeamWidth;
                double childWidth = ChildBeamWidth;
                double childHeight = ChildBeamHeight;
                // Simplified display levels shrink the side beam to a hairline whose width scales
                // with the surface transform and drop the child beams. Example: TransformScale
                // 0.02 gives a width of 0.5.
                if (displayLevel != FacilityEntity.DisplayLevelFlag.Normal)
                {
                    width = 0.01 / drawingSurface.TransformScale;
                    childWidth = 0;
                    childHeight = 0;
                }

                // Half of the rack width, less one beam width plus the width difference, puts the
                // side beams on both edges. Example: RackWidth 400, beam 20, spacing 200 gives
                // 290.
                var v1 = this.Vector * ((double)(RackWidth - width + spacing) * 0.5);

                // Four quarter bends form the inner corners between the main run and the branch
                // ports 3 and 4. The one CubeBend is reused and changed between Adds, with a Clone
                // passed each time.
                CubeBend cube = new CubeBend();
                cube.ShapeOfLower.Normal = -YVector;
                cube.ShapeOfLower.Vector = -Vector;
                cube.ShapeOfLower.Center = item3.Point + v1;
                cube.StraightOfLower = RackStraightLength;
                cube.StraightOfUpper = RackStraightLength;

                cube.Deflection = RackRadius + width * 0.5;         // 幅分直線が伸びているよう見せる
                cube.Theta = 90;
                cube.ShapeOfLower.Height = RackHeight;
                cube.ShapeOfLower.Width = width;
                primitives.Add("bend1", cube.Clone());
                cube.ShapeOfLower.Vector = Vector;
                cube.ShapeOfLower.Center = item3.Point - v1;
                primitives.Add("bend2", cube.Clone());

                cube.ShapeOfLower.Normal = YVector;
                cube.ShapeOfLower.Vector = -Vector;
                cube.ShapeOfLower.Center = item4.Point + v1;
                primitives.Add("bend3", cube.Clone());
                cube.ShapeOfLower.Vector = Vector;
                cube.ShapeOfLower.Center = item4.Point - v1;
                primitives.Add("bend4", cube.Clone());

                // Reduced display levels replace the beams with four flat quarter-turn deck panels
                // that show only hatching.
                if (displayLevel != FacilityEntity.DisplayLevelFlag.Normal)
                {
                    Point deck = Normal * ((RackHeight - 0) * 0.5);
                    if (InvertGirderPositionElRack(0 < Normal.Z))
                        deck = -deck;
                    Point deck2 = this.Vector * (((RackWidth + spacing) * 0.5 - 0) * 0.5);

                    CubeVarious ang = new CubeVarious();

                    ang.ShapeOfLower.Normal = -YVector;
                    ang.ShapeOfLower.Vector = Vector;
                    ang.ShapeOfLower.Center = item3.Point - deck2 + deck;
                    ang.Theta = 90.0;
                    ang.ShapeOfLower.Width = RackWidth2 * 0.5 - 0;
                    ang.ShapeOfLower.Height = 0;
                    ang.WidthOfUpper = RackWidth1 * 0.5 - 0;
                    ang.HeightOfUpper = 0;
                    ang.StraightOfLower = RackStraightLength;
                    ang.StraightOfUpper = RackStraightLength;
                    ang.DeflectionOfLower = RackRadius + 0 + (RackWidth1 * 0.5 - 0) * 0.5;
                    ang.DeflectionOfUpper = RackRadius + 0 + (RackWidth2 * 0.5 - 0) * 0.5;
                    ang.Type = CubeVarious.TypeFlag.One;
                    ang.NoneShowPartExceptHatch = true;     // ハッチング以外は表示しない
                    ang.NoneHidePart = true;                // ハイライトエリアを表示しない
                    primitives.Add("cube1", ang.Clone());
                    ang.ShapeOfLower.Vector = -Vector;
                    ang.ShapeOfLower.Center = item3.Point + deck2 + deck;
                    primitives.Add("cube2", ang.Clone());
                    ang.ShapeOfLower.Normal = YVector;
                    ang.ShapeOfLower.Center = item4.Point + deck2 + deck;
                    primitives.Add("cube3", ang.Clone());
                    ang.ShapeOfLower.Vector = Vector;
                    ang.ShapeOfLower.Center = item4.Point - deck2 + deck;
                    primitives.Add("cube4", ang.Clone());
                }

                // Offset from the port line to the beam plane. An inverted girder sits half a
                // height on the Normal side; otherwise it sits half a height on the other side,
                // less the child beam height at the normal level. Example: height 100 and child
                // height 10 give 40.
                Point pullPoint = new Point();
                if (InvertGirderPositionElRack(0 < Normal.Z))
                    pullPoint = Normal * (RackHeight * 0.5);
                else
                    pullPoint = -(Normal * ((displayLevel == FacilityEntity.DisplayLevelFlag.Normal) ? (RackHeight * 0.5 - childHeight) : (RackHeight * 0.5)));

                // MoreSimple skips all beams and draws only the four end lines in the else branch
                // below.
                if (displayLevel != FacilityEntity.DisplayLevelFlag.MoreSimple)
                {
                    Cube barR = new Cube();

                    barR.ShapeOfLower.Normal = Normal;
                    barR.ShapeOfLower.Vector = Vector;
                    // End bars across the branch ports, placed one straight length back from the
                    // port points.
                    barR.ShapeOfLower.Center = item3.Point - YVector * RackStraightLength - pullPoint;
                    var decement = width * 2;
                    barR.ShapeOfLower.Width = RackWidth - decement + spacing;
                    barR.ShapeOfLower.Height = childWidth;
                    barR.Depth = childHeight;
                    primitives.Add("cubeR1", barR.Clone());
                    barR.ShapeOfLower.Center = item4.Point + YVector * RackStraightLength - pullPoint;
                    primitives.Add("cubeL1", ConvertDisplayLevelPrimitiveForBeam(displayLevel, barR.Clone()));

                    // At the normal level, tapered bars at the start of each bend span the rack
                    // width plus the extra reach of the bend's outer edge.
                    if (displayLevel == FacilityEntity.DisplayLevelFlag.Normal)
                    {
                        // 半径値＋幅分のところを内接半径としたい
                        var totalRadius = (RackRadius + BeamWidth);
                        var totalRadiusV = totalRadius * totalRadius;
                        // Half chord of the outer circle where it meets the inner radius line.
                        // Example: radius 150, beam 50 gives sqrt(200² − 150²) ≈ 132.3, so outPos
                        // ≈ 17.7 on each side.
                        var footRadius = System.Math.Sqrt(totalRadiusV - RackRadius * RackRadius);

                        // 半径値分の位置から横幅が分伸びている部分を結ぶ線を引く
                        var outPos = RackRadius - footRadius;

                        // 子線の高さの半径上の方が、子線の厚み分伸びている部分が狭くなるが、その部分を計算する
                        var outChildPos = -BeamWidth;
                        // Same chord at the child beam's depth. Example: radius 150, beam 50,
                        // child width 30 gives sqrt(40000 − 120²) = 160, so outChildPos = −10. A
                        // radius not above the child width falls back to −BeamWidth.
                        if (RackRadius > ChildBeamWidth)
                        {
                            var cc = RackRadius - ChildBeamWidth;
                            var inChildPos = System.Math.Sqrt(totalRadiusV - (RackRadius - ChildBeamWidth) * cc);
                            outChildPos = RackRadius - inChildPos;
                        }

                        CubeLean barLean = new CubeLean();

                        barLean.ShapeOfLower.Normal = YVector;
                        barLean.ShapeOfLower.Vector = Vector;
                        barLean.ShapeOfLower.Center = item3.Point - YVector * (RackRadius + RackStraightLength) - pullPoint;
                        barLean.ShapeOfLower.Center += Normal * (ChildBeamHeight * 0.5);        // 厚み短くして床面を表現
                        barLean.ShapeOfLower.Width = RackWidth + outPos * 2 + spacing;
                        barLean.WidthOfUpper = RackWidth + outChildPos * 2 + spacing;
                        barLean.ShapeOfLower.Height = this.ChildBeamHeight;
                        barLean.HeightOfUpper = this.ChildBeamHeight;
                        barLean.Depth = this.ChildBeamWidth;

                        primitives.Add("cubeR2", barLean.Clone());
                        barLean.ShapeOfLower.Normal = -YVector;
                        barLean.ShapeOfLower.Center = item4.Point + YVector * (RackRadius + RackStraightLength) - pullPoint;
                        barLean.ShapeOfLower.Center += Normal * (ChildBeamHeight * 0.5);        // 厚み短くして床面を表現
                        primitives.Add("cubeL2", barLean.Clone());
                    }
                    else
                    {
                        // 半径値＋値分のところを内接半径としたい
                        var rr = RackRadius;
                        var lr = ChildBeamWidth * 0.5;
                        var li = System.Math.Pow(rr - lr, 2);
                        var fi = System.Math.Sqrt(System.Math.Pow(rr, 2) - li);
                        var ri = (rr - fi) * 2;
                        var currentRackWidth = RackWidth2 + ri;

                        Primitives.Line barLean = new Primitives.Line();

                        barLean.Shape.S = BasePoint + Vector * (currentRackWidth * 0.5) + YVector * ((RackWidth + ChildBeamWidth) * 0.5) - pullPoint;
                        barLean.Shape.E = BasePoint - Vector * (currentRackWidth * 0.5) + YVector * ((RackWidth + ChildBeamWidth) * 0.5) - pullPoint;

                        primitives.Add("lineR2", barLean.Clone());

                        barLean.Shape.S -= YVector * (RackWidth + ChildBeamWidth);
                        barLean.Shape.E -= YVector * (RackWidth + ChildBeamWidth);
                        primitives.Add("lineL2", barLean.Clone());
                    }

                    // Main-run end bars one straight length back from ports 1 and 2.
                    Cube barC = new Cube();

                    barC.ShapeOfLower.Normal = Normal;
                    barC.ShapeOfLower.Vector = Vector;
                    barC.ShapeOfLower.Center = item.Point + Vector * RackStraightLength - pullPoint;
                    barC.ShapeOfLower.Width = childWidth;
                    barC.ShapeOfLower.Height = RackWidth - decement;
                    barC.Depth = childHeight;
                    primitives.Add("cubeCS1", ConvertDisplayLevelPrimitiveForBeam(displayLevel, barC.Clone()));
                    barC.ShapeOfLower.Center = item2.Point - Vector * RackStraightLength - pullPoint;
                    primitives.Add("cubeCS2", ConvertDisplayLevelPrimitiveForBeam(displayLevel, barC));
                    // Repeated child beams run out from the main-run midpoint on both sides,
                    // spaced ChildBeamSpace apart starting at half a space. They stop before
                    // radius plus half the widened rack. Example: radius 150, RackWidth 400,
                    // spacing 200, space 100 gives offsets 50, 150, 250 and 350.
                    Point defPoint = (item.Point + item2.Point) * 0.5 - pullPoint;
                    double rightWid = (RackWidth + spacing) * 0.5;
                    int checkPointCount = (int)((RackRadius + rightWid) / ChildBeamSpace);
                    for (int i = 0; i < checkPointCount; i++)
                    {
                        double ss = (double)(ChildBeamSpace * i);
                        double def = ChildBeamSpace * 0.5 + ss;
                        double def2 = (double)(RackWidth + spacing) * 0.5;
                        if ((def < RackRadius + def2) == false)
                            break;

                        Cube barCD = new Cube();    // barCは一度ConvertDisplayLevelPrimitiveForBeamで囲ってしまったので分離しなくてはならない

                        barCD.ShapeOfLower.Normal = Normal;
                        barCD.ShapeOfLower.Vector = Vector;
                        barCD.ShapeOfLower.Center = defPoint + Vector * def;
                        barCD.ShapeOfLower.Width = childWidth;
                        barCD.ShapeOfLower.Height = RackWidth;
                        // At the Simple level each cross beam is lengthened by one child beam
                        // width.
                        if (displayLevel == FacilityEntity.DisplayLevelFlag.Simple)
                        {
                            var wt = barCD.ShapeOfLower.Height;
                            barCD.ShapeOfLower.Height = ChildBeamWidth + wt;
                        }
                        barCD.Depth = childHeight;
                        primitives.Add("cubeCL" + i, ConvertDisplayLevelPrimitiveForBeam(displayLevel, barCD.Clone()));
                        barCD.ShapeOfLower.Center = defPoint - Vector * def;
                        primitives.Add("cubeCR" + i, ConvertDisplayLevelPrimitiveForBeam(displayLevel, barCD));
                    }
                }
                else
                {
                    // 基点ポイント
                    Point basePoint = BasePoint - pullPoint;
                    Primitives.Line line1 = new Primitives.Line();
                    line1.Shape.S = basePoint + YVector * (double)(RackWidth * 0.5) + Vector * (RackStraightLength + (RackWidth2 * 0.5 + RackRadius - 0.001));
                    line1.Shape.E = line1.Shape.S - YVector * RackWidth;
                    primitives.Add("lineEdge1", line1.Clone());
                    line1.Shape.S = basePoint - Vector * (RackStraightLength + (RackWidth2 * 0.5 + RackRadius - 0.001)) + YVector * (double)(RackWidth * 0.5);
                    line1.Shape.E = line1.Shape.S - YVector * RackWidth;
                    primitives.Add("lineEdge2", line1.Clone());
                    line1.Shape.S = basePoint + Vector * (RackWidth2 * 0.5) + YVector * (RackStraightLength + (RackWidth * 0.5 + RackRadius - 0.001));
                    line1.Shape.E = line1.Shape.S - Vector * RackWidth2;
                    primitives.Add("lineEdge3", line1.Clone());
                    line1.Shape.S = basePoint + Vector * (RackWidth2 * 0.5) - YVector * (RackStraightLength + (RackWidth * 0.5 + RackRadius - 0.001));
                    line1.Shape.E = line1.Shape.S - Vector * RackWidth2;
                    primitives.Add("lineEdge4", line1.Clone());
                }
                // The cover is drawn unless the view looks straight down the Z axis, and it is
                // always drawn on model and preview surfaces. Only the model surface uses the
                // shading divide setting.
                if (RackCoverType != RackCoverTypes.None)
                {
                    Matrix toPreMat = drawingSurface.TransformReverseMatrix;
                    if ((Point.ZVector * toPreMat).IsNearXY() == false || drawingSurface.Type == DrawingSurfaceType.Model || drawingSurface.Type == DrawingSurfaceType.Preview)
                    {
                        bool isShading = drawingSurface.Type == DrawingSurfaceType.Model ? true : false;
                        primitives.Add("Cover", GetPrimitiveRackCover(isShading));
                    }
                }

                GC.KeepAlive(this);
                return primitives;
            }

            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// 図形を取得する（ダクト分岐）
        /// </summary>
        /// <returns>ダクト分岐の図形要素</returns>
        Primitives.Primitives GetPrimitivesDuct()
        {
            // A duct branch is a box spanning ports 1 and 2 plus two tapered stubs to ports 3 and
            // 4. It assumes SetChainedItem has placed all four points.
            ChainedItem mainItem = this.items[1];
            ChainedItem subItem = this.items[2];
            ChainedItem leftItem = this.items[3];
            ChainedItem rightItem = this.items[4];

            Primitives.Primitives primitives = new Primitives.Primitives();

            Cube ccube = new Cube();
            ccube.ShapeOfLower.Normal = Normal;
            ccube.ShapeOfLower.Vector = Vector;
            ccube.ShapeOfLower.Center = (mainItem.Point + subItem.Point) * 0.5;
            ccube.ShapeOfLower.Width = mainItem.Point.Distance(subItem.Point);
            // The box is lowered by half the rack height so the base point lies on one face.
            ccube.ShapeOfLower.Center -= Normal * (RackHeight * 0.5);
            ccube.ShapeOfLower.Height = RackWidth;
            ccube.Depth = RackHeight;
            // The box's end faces are hidden so it stays open toward the stubs. Its end edges are
            // drawn as separate lines below.
            ccube.HideShapeOfBack = true;
            ccube.HideShapeOfFront = true;
            ccube.HL_NoneCrossLineMeshInEntity = true;
            primitives.Add("cube1", ccube);

            Primitives.Line line1 = new Primitives.Line();
            // Edges 1–2 and 0–3 of the back and front faces become lines: the two sides of each
            // open end.
            line1.Shape.S = ccube.ShapeOfBack.get_Edge(1);
            line1.Shape.E = ccube.ShapeOfBack.get_Edge(2);
            primitives.Add("line1", line1.Clone());
            line1.Shape.S = ccube.ShapeOfBack.get_Edge(0);
            line1.Shape.E = ccube.ShapeOfBack.get_Edge(3);
            primitives.Add("line2", line1.Clone());
            line1.Shape.S = ccube.ShapeOfFront.get_Edge(1);
            line1.Shape.E = ccube.ShapeOfFront.get_Edge(2);
            primitives.Add("line3", line1.Clone());
            line1.Shape.S = ccube.ShapeOfFront.get_Edge(0);
            line1.Shape.E = ccube.ShapeOfFront.get_Edge(3);
            primitives.Add("line4", line1.Clone());

            // Each stub narrows from the main run's full length at one end to the branch port's
            // width at the other, over one straight length.
            CubeLean lean = new CubeLean();
            lean.ShapeOfLower.Normal = -YVector;
            lean.ShapeOfLower.Vector = Vector;
            lean.ShapeOfLower.Center = leftItem.Point;
            lean.WidthOfUpper = mainItem.Point.Distance(subItem.Point);
            lean.Depth = RackStraightLength;
            lean.ShapeOfLower.Width = leftItem.Size.Value1;
            lean.ShapeOfLower.Height = RackHeight;
            lean.HeightOfUpper = RackHeight;
            lean.HideShapeOfUpper = true;
            lean.HL_NoneCrossLineMeshInEntity = true;
            primitives.Add("cube2", lean.Clone());

            lean.ShapeOfLower.Center = rightItem.Point;
            lean.ShapeOfLower.Normal = YVector;
            primitives.Add("cube3", lean.Clone());

            GC.KeepAlive(this);
            return primitives;
        }
        /// <summary>
        /// 図形を取得する（バスダクト分岐）
        /// </summary>
        /// <returns>バスダクト分岐の図形要素</returns>
        Primitives.Primitives GetPrimitivesBusduct()
        {
            // The busduct body is a single box as wide as the branch port (port 3's width),
            // RackWidth across and RackHeight deep, centred on the base point.
            Primitives.Primitives primitives = new Primitives.Primitives();

            // 直方体
            Cube cube = new Cube();
            cube.ShapeOfLower.Normal = Normal;
            cube.ShapeOfLower.Vector = Vector;
            cube.ShapeOfLower.Center = BasePoint - Normal * (RackHeight * 0.5);     // 高さを調整しているだけ
            cube.ShapeOfLower.Width = this.items[3].Size.Value1;
            cube.ShapeOfLower.Height = RackWidth;
            cube.Depth = RackHeight;
            primitives.Add("cube", cube);

            GC.KeepAlive(this);
            return primitives;
        }
        /// <summary>
        /// 図形を取得する（レースウェイ分岐）
        /// </summary>
        /// <returns>レースウェイ分岐の図形要素</returns>
        Primitives.Primitives GetPrimitivesLaceway()
        {
            // Same single box as the busduct branch; the two presentations draw identically here.
            Primitives.Primitives primitives = new Primitives.Primitives();

            // 直方体
            Cube cube = new Cube();
            cube.ShapeOfLower.Normal = Normal;
            cube.ShapeOfLower.Vector = Vector;
            cube.ShapeOfLower.Center = BasePoint - Normal * (RackHeight * 0.5);     // 高さを調整しているだけ
            cube.ShapeOfLower.Width = this.items[3].Size.Value1;
            cube.ShapeOfLower.Height = RackWidth;
            cube.Depth = RackHeight;
            primitives.Add("cube", cube);

            GC.KeepAlive(this);
            return primitives;
        }
        /// <summary>
        /// 図形を取得する（ジャンクションボックス）
        /// </summary>
        /// <returns>ジャンクションボックスの図形要素</returns>
        Primitives.Primitives GetPrimitivesBox()
        {
            // 直方体
            Cube cube = new Cube();

            // A square BoxWidth face and BoxDepth thickness, centred half a depth from the base
            // point like the Box snap points.
            Primitives.Primitives primitives = new Primitives.Primitives();

            cube.ShapeOfLower.Normal = Normal;
            cube.ShapeOfLower.Vector = Vector;
            cube.ShapeOfLower.Center = BasePoint - Normal * (BoxDepth * 0.5);       // 厚みを調整しているだけ
            cube.ShapeOfLower.Width = BoxWidth;
            cube.ShapeOfLower.Height = BoxWidth;
            cube.Depth = BoxDepth;
            primitives.Add("cube", cube);

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// 干渉チェック用の図形を取得する（ラック分岐）
        /// </summary>
        /// <returns>図形要素</returns>
        private Primitives.Primitives GetPrimitivesInterferenceRack()
        {
            // Interference uses four solid full-height quarter turns, each covering half of port
            // 3's or port 4's width. Example: W2 600 puts the centres 150 to either side of the
            // port point.
            ChainedItem item3 = this.items[3];
            ChainedItem item4 = this.items[4];

            Primitives.Primitives primitives = new Primitives.Primitives();

            CubeVarious ang = new CubeVarious();
            ang.ShapeOfLower.Normal = -YVector;
            ang.ShapeOfLower.Vector = Vector;
            ang.ShapeOfLower.Center = item3.Point - Vector * RackWidth2 * 0.25;
            ang.Theta = 90.0;
            ang.ShapeOfLower.Width = RackWidth2 * 0.5;
            ang.ShapeOfLower.Height = RackHeight;
            ang.WidthOfUpper = RackWidth1 * 0.5;
            ang.HeightOfUpper = RackHeight;
            ang.StraightOfLower = RackStraightLength;
            ang.StraightOfUpper = RackStraightLength;
            ang.DeflectionOfLower = RackRadius + RackWidth1 * 0.25;
            ang.DeflectionOfUpper = RackRadius + RackWidth2 * 0.25;
            ang.Type = CubeVarious.TypeFlag.One;
            primitives.Add("cube1", ang.Clone());

            ang.ShapeOfLower.Vector = -Vector;
            ang.ShapeOfLower.Center = item3.Point + Vector * RackWidth2 * 0.25;
            primitives.Add("cube2", ang.Clone());

            ang.ShapeOfLower.Normal = YVector;
            ang.ShapeOfLower.Center = item4.Point + Vector * RackWidth2 * 0.25;
            primitives.Add("cube3", ang.Clone());
            ang.ShapeOfLower.Vector = Vector;
            ang.ShapeOfLower.Center = item4.Point - Vector * RackWidth2 * 0.25;
            primitives.Add("cube4", ang.Clone());

            // The cover is added without shading and without the view-direction check used for
            // drawing.
            if (RackCoverType != RackCoverTypes.None)
                primitives.Add("Cover", GetPrimitiveRackCover(false));

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// 隠しエリアの表示のための図形を取得する（ラック分岐）
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <returns>図形要素</returns>
        Primitives.Primitives GetPrimitivesHiddenRack(IDrawingSurface drawingSurface)
        {
            // Hidden-area rack geometry matches the normal-level drawing without display levels:
            // full-width side bends plus deck panels at child beam height. Like GetPrimitivesRack,
            // it returns null when any port is taller than wide.
            ChainedItem item = this.items[1];
            ChainedItem item2 = this.items[2];
            ChainedItem item3 = this.items[3];
            ChainedItem item4 = this.items[4];
            Size size = item.Size;
            if (!(size.Value1 < size.Value2 ||
                item2.Size.Value1 < item2.Size.Value2 ||
                item3.Size.Value1 < item3.Size.Value2 ||
                item4.Size.Value1 < item4.Size.Value2))
            {
                // 調整する幅を求める
                double spacing = item3.Size.Value1 - item.Size.Value1;
                Primitives.Primitives primitives = new Primitives.Primitives();

                var v1 = this.Vector * ((double)(RackWidth - BeamWidth + spacing) * 0.5);

                CubeBend cube = new CubeBend();
                cube.ShapeOfLower.Normal = -YVector;
                cube.ShapeOfLower.Vector = -Vector;
                cube.ShapeOfLower.Center = item3.Point + v1;
                cube.StraightOfLower = RackStraightLength;
                cube.StraightOfUpper = RackStraightLength;

                cube.Deflection = RackRadius + BeamWidth * 0.5;         // 幅分直線が伸びているよう見せる
                cube.Theta = 90;
                cube.ShapeOfLower.Height = RackHeight;
                cube.ShapeOfLower.Width = BeamWidth;
                primitives.Add("bend1", cube.Clone());
                cube.ShapeOfLower.Vector = Vector;
                cube.ShapeOfLower.Center = item3.Point - v1;
                primitives.Add("bend2", cube.Clone());

                cube.ShapeOfLower.Normal = YVector;
                cube.ShapeOfLower.Vector = -Vector;
                cube.ShapeOfLower.Center = item4.Point + v1;
                primitives.Add("bend3", cube.Clone());
                cube.ShapeOfLower.Vector = Vector;
                cube.ShapeOfLower.Center = item4.Point - v1;
                primitives.Add("bend4", cube.Clone());


                // The deck is lifted by half of the rack height less the child beam height, on the
                // side chosen by the girder inversion.
                Point deck = Normal * ((RackHeight - ChildBeamHeight) * 0.5);
                if (InvertGirderPositionElRack(0 < Normal.Z))
                    deck = -deck;
                Point deck2 = this.Vector * (((RackWidth + spacing) * 0.5 - BeamWidth) * 0.5);

                CubeVarious cubeBendLean = new CubeVarious();

                cubeBendLean.ShapeOfLower.Normal = -YVector;
                cubeBendLean.ShapeOfLower.Vector = Vector;
                cubeBendLean.ShapeOfLower.Center = item3.Point - deck2 + deck;
                cubeBendLean.Theta = 90.0;
                cubeBendLean.ShapeOfLower.Width = RackWidth2 * 0.5 - BeamWidth;
                cubeBendLean.ShapeOfLower.Height = ChildBeamHeight;
                cubeBendLean.WidthOfUpper = RackWidth1 * 0.5 - BeamWidth;
                cubeBendLean.HeightOfUpper = ChildBeamHeight;
                cubeBendLean.StraightOfLower = RackStraightLength;
                cubeBendLean.StraightOfUpper = RackStraightLength;
                // The deck's bend radius runs to its own mid-width, past the side beam. Example:
                // radius 150, beam 20, W1 400 gives 150 + 20 + 90 = 260.
                cubeBendLean.DeflectionOfLower = RackRadius + BeamWidth + (RackWidth1 * 0.5 - BeamWidth) * 0.5;
                cubeBendLean.DeflectionOfUpper = RackRadius + BeamWidth + (RackWidth2 * 0.5 - BeamWidth) * 0.5;
                cubeBendLean.Type = CubeVarious.TypeFlag.One;
                primitives.Add("cube1", cubeBendLean.Clone());
                cubeBendLean.ShapeOfLower.Vector = -Vector;
                cubeBendLean.ShapeOfLower.Center = item3.Point + deck2 + deck;
                primitives.Add("cube2", cubeBendLean.Clone());
                cubeBendLean.ShapeOfLower.Normal = YVector;
                cubeBendLean.ShapeOfLower.Center = item4.Point + deck2 + deck;
                primitives.Add("cube3", cubeBendLean.Clone());
                cubeBendLean.ShapeOfLower.Vector = Vector;
                cubeBendLean.ShapeOfLower.Center = item4.Point - deck2 + deck;
                primitives.Add("cube4", cubeBendLean.Clone());

                if (RackCoverType != RackCoverTypes.None)
                {
                    // Hidden covers are added only when the view is not straight down Z.
                    Matrix toPreMat = drawingSurface.TransformReverseMatrix;
                    if ((Point.ZVector * toPreMat).IsNearXY() == false)
                        primitives.Add("Cover", GetPrimitiveRackCover(false));
                }

                GC.KeepAlive(this);
                return primitives;
            }

            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// ラック分岐のカバー図形を取得する
        /// </summary>
        /// <param name="isShading">影付き用かどうか</param>
        /// <returns>カバー図形</returns>
        private Primitives.Primitive GetPrimitiveRackCover(bool isShading)
        {
            // The cover mesh is built in place from the port points. Arc smoothness comes from the
            // shading divide setting when shading, and from the default setting otherwise.
            DivideSetting setting;
            if (isShading)
                setting = Application.ShadingSettings.DivideSetting;
            else
                setting = Calc.DefaultDivideSetting;

            int count = Calc.GetDivideCount(setting, 90.0, RackRadius);
            // An odd segment count is raised by one, so for example 5 becomes 6.
            if (count % 2 == 1)
                ++count;

            Point hn = this.Normal;
            // Inversion flips the cover to the other face of the rack; the faces are reversed at
            // the end to keep them facing outward.
            bool isInvert = InvertGirderPositionElRack(hn.Z <= 0);
            Point upperBendVector = isInvert ? -Normal : Normal;
            Point nextVector = Vector;
            Point yVector = -YVector;
            Point normal = upperBendVector * (RackHeight * 0.5);
            Point vector = yVector * (RackWidth1 * 0.5);
            Point vector2 = nextVector * (RackWidth2 * 0.5);
            Point vector3 = nextVector * RackStraightLength;
            Point vector4 = yVector * RackStraightLength;
            // Every vertex is lifted 0.001 along the cover side so the cover sits just clear of
            // the rack surface.
            Point point = upperBendVector * 0.001;

            // A roof cover rises at 7 degrees from each edge to the middle. Example: W1 400 gives
            // tan 7° × 200 ≈ 24.6.
            Point ofs1 = upperBendVector * (System.Math.Tan(Angle.ToRadian(7)) * (RackWidth1 * 0.5));
            Point ofs2 = upperBendVector * (System.Math.Tan(Angle.ToRadian(7)) * (RackWidth2 * 0.5));
            ChainedItem chain1 = this.items[1];
            ChainedItem chain2 = this.items[2];
            ChainedItem chain3 = this.items[3];
            ChainedItem chain4 = this.items[4];
            Point item = chain1.Point + normal;
            Point item2 = chain2.Point + normal;
            Point item3 = chain3.Point + normal;
            Point item4 = chain4.Point + normal;
            Math.Line cLine = new Math.Line();
            {
                Point p3 = chain3.Point + chain3.Vector;
                Point p2 = chain1.Point + chain1.Vector;
                // The main and branch axes cross at the branch centre, which becomes the centre
                // vertex of the cover.
                Math.Line.GetCrossPoint(chain1.Point, p2, chain3.Point, p3, ref cLine);
            }
            Point pCnetr = cLine.S + normal;
            Math.Arc arc = new Math.Arc();
            arc.Normal = Normal;
            arc.Vector = -YVector;
            Point wp = yVector * RackRadius;
            // Each inner corner gets a quarter arc of RackRadius centred one radius beyond the
            // corner. The four arcs start at 0, 90, 180 and 270 degrees.
            Point vector5 = item - vector + vector3 - wp;
            arc.Center = vector5;
            arc.Radius = RackRadius;
            arc.StartAngle = 0;
            arc.SweepAngle = 90;
            PointArray tops;
            {
                tops = arc.Divide(count);
                // The arc's end points are dropped because the fan loop closes each arc on
                // existing corner vertices. All four arcs share the count and radius, so
                // tops.Count serves for every array.
                tops.RemoveAt(0);
                tops.RemoveAt(tops.Count - 1);
            }
            Point wp4 = yVector * RackRadius;
            Point vector9 = item + vector + vector3 + wp4;
            arc.Center = vector9;
            PointArray rightsOfItem1;
            arc.StartAngle = 90;
            {
                rightsOfItem1 = arc.Divide(count);
                rightsOfItem1.RemoveAt(0);
                rightsOfItem1.RemoveAt(rightsOfItem1.Count - 1);
            }
            Point wp3 = yVector * RackRadius;
            Point vector8 = item2 + vector - vector3 + wp3;
            arc.Center = vector8;
            arc.StartAngle = 180;
            PointArray rightsOfItem2;
            {
                rightsOfItem2 = arc.Divide(count);
                rightsOfItem2.RemoveAt(0);
                rightsOfItem2.RemoveAt(rightsOfItem2.Count - 1);
            }
            Point wp2 = yVector * RackRadius;
            Point vector7 = item2 - vector - vector3 - wp2;
            arc.Center = vector7;
            arc.StartAngle = 270;
            PointArray lefts;
            {
                lefts = arc.Divide(count);
                lefts.RemoveAt(0);
                lefts.RemoveAt(lefts.Count - 1);
            }

            Math.PolygonMesh mesh = new Math.PolygonMesh();
            Math.Mesh.FaceEdgeFlags visible = Math.Mesh.FaceEdgeFlags.Visible;
            Math.Mesh.FaceEdgeFlags invisible = Math.Mesh.FaceEdgeFlags.Invisible;

            // 各接続口の端点
            Math.PolygonMesh.Vertex vertex1 = mesh.AddVertex((PointF)(item + vector + point), true);
            Math.PolygonMesh.Vertex vertex2 = mesh.AddVertex((PointF)(item - vector + point), true);
            Math.PolygonMesh.Vertex vertex3 = mesh.AddVertex((PointF)(item + vector + vector3 + point), true);
            Math.PolygonMesh.Vertex vertex4 = mesh.AddVertex((PointF)(item - vector + vector3 + point), true);
            Math.PolygonMesh.Vertex vertex5 = mesh.AddVertex((PointF)(item2 + vector + point), true);
            Math.PolygonMesh.Vertex vertex6 = mesh.AddVertex((PointF)(item2 - vector + point), true);
            Math.PolygonMesh.Vertex vertex7 = mesh.AddVertex((PointF)(item2 + vector - vector3 + point), true);
            Math.PolygonMesh.Vertex vertex8 = mesh.AddVertex((PointF)(item2 - vector - vector3 + point), true);
            Math.PolygonMesh.Vertex vertex9 = mesh.AddVertex((PointF)(item3 + vector2 + point), true);
            Math.PolygonMesh.Vertex vertex10 = mesh.AddVertex((PointF)(item3 - vector2 + point), true);
            Math.PolygonMesh.Vertex vertex11 = mesh.AddVertex((PointF)(item3 + vector2 + vector4 + point), true);
            Math.PolygonMesh.Vertex vertex12 = mesh.AddVertex((PointF)(item3 - vector2 + vector4 + point), true);
            Math.PolygonMesh.Vertex vertex13 = mesh.AddVertex((PointF)(item4 + vector2 + point), true);
            Math.PolygonMesh.Vertex vertex14 = mesh.AddVertex((PointF)(item4 - vector2 + point), true);
            Math.PolygonMesh.Vertex vertex15 = mesh.AddVertex((PointF)(item4 + vector2 - vector4 + point), true);
            Math.PolygonMesh.Vertex vertex16 = mesh.AddVertex((PointF)(item4 - vector2 - vector4 + point), true);

            // The Plane cover puts flat rectangles over the four straight parts and closes the
            // middle with triangles to the centre vertex. The arc points are fanned to that same
            // centre.
            if (RackCoverType == RackCoverTypes.Plane)
            {
                Math.PolygonMesh.Vertex center = mesh.AddVertex((PointF)(pCnetr + point), true);
                mesh.AddFace(vertex2, vertex1, vertex3, vertex4, visible, visible, invisible, visible);
                mesh.AddFace(vertex5, vertex6, vertex8, vertex7, visible, visible, invisible, visible);
                mesh.AddFace(vertex9, vertex10, vertex12, vertex11, visible, visible, invisible, visible);
                mesh.AddFace(vertex14, vertex13, vertex15, vertex16, visible, visible, invisible, visible);
                mesh.AddFace(vertex4, vertex3, center, null, invisible, invisible, invisible, invisible);
                mesh.AddFace(vertex7, vertex8, center, null, invisible, invisible, invisible, invisible);
                mesh.AddFace(vertex11, vertex12, center, null, invisible, invisible, invisible, invisible);
                mesh.AddFace(vertex16, vertex15, center, null, invisible, invisible, invisible, invisible);

                Math.PolygonMesh.Vertex prev1 = vertex4;
                Math.PolygonMesh.Vertex prev2 = vertex16;
                Math.PolygonMesh.Vertex prev3 = vertex7;
                Math.PolygonMesh.Vertex prev4 = vertex11;
                for (int index = 0; index <= tops.Count; index++)
                {
                    Math.PolygonMesh.Vertex next1;
                    Math.PolygonMesh.Vertex next2;
                    Math.PolygonMesh.Vertex next3;
                    Math.PolygonMesh.Vertex next4;
                    // The extra pass, when index equals tops.Count, joins the last arc point to
                    // the corner vertex on the far side.
                    if (index != tops.Count)
                    {
                        next1 = mesh.AddVertex((PointF)(tops[index] + point), true);
                        next2 = mesh.AddVertex((PointF)(rightsOfItem1[index] + point), true);
                        next3 = mesh.AddVertex((PointF)(rightsOfItem2[index] + point), true);
                        next4 = mesh.AddVertex((PointF)(lefts[index] + point), true);
                    }
                    else
                    {
                        next1 = vertex12;
                        next2 = vertex3;
                        next3 = vertex15;
                        next4 = vertex8;
                    }
                    mesh.AddFace(next1, prev1, center, null, visible, invisible, invisible, invisible);
                    mesh.AddFace(next2, prev2, center, null, visible, invisible, invisible, invisible);
                    mesh.AddFace(next3, prev3, center, null, visible, invisible, invisible, invisible);
                    mesh.AddFace(next4, prev4, center, null, visible, invisible, invisible, invisible);
                    prev1 = next1;
                    prev2 = next2;
                    prev3 = next3;
                    prev4 = next4;
                }
            }
            else if (RackCoverType == RackCoverTypes.Roof)
            {
                // The Roof cover raises a ridge point at each port midline and raises the centre
                // by the 7-degree offset. The faces slope from both port edges to that ridge.
                Math.PolygonMesh.Vertex roof1 = mesh.AddVertex((PointF)(item + ofs1 + point), true);
                Math.PolygonMesh.Vertex roof2 = mesh.AddVertex((PointF)(item2 + ofs1 + point), true);
                Math.PolygonMesh.Vertex roof3 = mesh.AddVertex((PointF)(item3 + ofs2 + point), true);
                Math.PolygonMesh.Vertex roof4 = mesh.AddVertex((PointF)(item4 + ofs2 + point), true);
                Math.PolygonMesh.Vertex top = mesh.AddVertex((PointF)(pCnetr + ofs1 + point), true);
                mesh.AddFace(vertex2, roof1, top, vertex4, visible, visible, invisible, visible);
                mesh.AddFace(roof1, vertex1, vertex3, top, visible, visible, invisible, visible);
                mesh.AddFace(vertex5, roof2, top, vertex7, visible, visible, invisible, visible);
                mesh.AddFace(roof2, vertex6, vertex8, top, visible, visible, invisible, visible);
                mesh.AddFace(vertex9, roof3, top, vertex11, visible, visible, invisible, visible);
                mesh.AddFace(roof3, vertex10, vertex12, top, visible, visible, invisible, visible);
                mesh.AddFace(vertex14, roof4, top, vertex16, visible, visible, invisible, visible);
                mesh.AddFace(roof4, vertex13, vertex15, top, visible, visible, invisible, visible);

                Math.PolygonMesh.Vertex prev1 = vertex4;
                Math.PolygonMesh.Vertex prev2 = vertex16;
                Math.PolygonMesh.Vertex prev3 = vertex7;
                Math.PolygonMesh.Vertex prev4 = vertex11;
                for (int index = 0; index <= tops.Count; index++)
                {
                    Math.PolygonMesh.Vertex next1;
                    Math.PolygonMesh.Vertex next2;
                    Math.PolygonMesh.Vertex next3;
                    Math.PolygonMesh.Vertex next4;
                    if (index != tops.Count)
                    {
                        next1 = mesh.AddVertex((PointF)(tops[index] + point), true);
                        next2 = mesh.AddVertex((PointF)(rightsOfItem1[index] + point), true);
                        next3 = mesh.AddVertex((PointF)(rightsOfItem2[index] + point), true);
                        next4 = mesh.AddVertex((PointF)(lefts[index] + point), true);
                    }
                    else
                    {
                        next1 = vertex12;
                        next2 = vertex3;
                        next3 = vertex15;
                        next4 = vertex8;
                    }
                    mesh.AddFace(next1, prev1, top, null, visible, invisible, invisible, invisible);
                    mesh.AddFace(next2, prev2, top, null, visible, invisible, invisible, invisible);
                    mesh.AddFace(next3, prev3, top, null, visible, invisible, invisible, invisible);
                    mesh.AddFace(next4, prev4, top, null, visible, invisible, invisible, invisible);
                    prev1 = next1;
                    prev2 = next2;
                    prev3 = next3;
                    prev4 = next4;
                }
            }
            // Every face is reversed for an inverted cover so its front faces the other way.
            if (isInvert)
            {
                for (int i1 = 0; i1 < mesh.FaceCount; i1++)
                {
                    mesh.ReverseAtFace(i1);
                }
            }
            Primitives.PolygonMesh prims = new Primitives.PolygonMesh();
            prims.SetShape(mesh);
            // Flat alpha shading is set on the cover mesh.
            prims.ShadingAlphaType = ShadingSettings.AlphaTypes.Flat;
            prims.HL_NoneCrossLineMeshInEntity = true;

            GC.KeepAlive(this);
            return prims;
        }

        /// <summary>
        /// 未接続の接続口の個数を取得する
        /// </summary>
        /// <returns>未接続の接続口の個数</returns>
        private int GetConnectedChainedItemCount()
        {
            // Counts ports whose ConnectEnd is false; a missing port counts as true and adds
            // nothing. The result runs from 0 to 4 and drives ShowVector and the aggregate texts.
            var chain1 = get_ChainedItem(1);
            var chain2 = get_ChainedItem(2);
            var chain3 = get_ChainedItem(3);
            var chain4 = get_ChainedItem(4);

            bool connect1 = true;
            bool connect2 = true;
            bool connect3 = true;
            bool connect4 = true;

            if (chain1 != null) connect1 = chain1.ConnectEnd;
            if (chain2 != null) connect2 = chain2.ConnectEnd;
            if (chain3 != null) connect3 = chain3.ConnectEnd;
            if (chain4 != null) connect4 = chain4.ConnectEnd;

            int count = 0;
            if (connect1 == false) count++;
            if (connect2 == false) count++;
            if (connect3 == false) count++;
            if (connect4 == false) count++;

            return count;
        }

        /// <summary>
        /// 集計用部材カテゴリ文字列を取得する
        /// </summary>
        /// <returns>集計用部材カテゴリ文字列</returns>
        string GetAggregateItemCategory()
        {
            // Builds the translated category label. A rack appends its cover type, a raceway picks
            // a variant from the open-port count and ShowVector, and a busduct picks a variant
            // from IsSizeSwap and the count. An unknown EntityType yields null.
            string itemCategory = null;

            if (EntityType == "Facility.ElRackSplitter.RackSplitter")
            {
                itemCategory = GetPartsIDLanguageTranslateText(EntityType);

                switch (this.RackCoverType)
                {
                    case RackCoverTypes.Plane:
                        itemCategory += GetPartsIDLanguageTranslateText("Facility.ElRackParts.RackCoverTypePlane");    // カバー平型
                        break;
                    case RackCoverTypes.Roof:
                        itemCategory += GetPartsIDLanguageTranslateText("Facility.ElRackParts.RackCoverTypeRoof");     // カバー山型
                        break;
                }
            }
            else if (EntityType == "Facility.ElRackSplitter.DuctSplitter")
            {
                itemCategory = GetPartsIDLanguageTranslateText(EntityType);             // ダクト分岐
            }
            else if (EntityType == "Facility.ElRackSplitter.LacewaySplitter")
            {
                int nums = GetConnectedChainedItemCount();
                if (nums == 4)
                {
                    itemCategory = GetPartsIDLanguageTranslateText(EntityType + ".4");
                }
                else if (nums == 3)
                {
                    itemCategory = GetPartsIDLanguageTranslateText(EntityType + ".3");
                }
                else if (nums == 2)
                {
                    ShowVectors showVector = ShowVector;
                    if (showVector == ShowVectors.Upper)
                        itemCategory = GetPartsIDLanguageTranslateText(EntityType + ".2.Upper");
                    else if (showVector == ShowVectors.Down)
                        itemCategory = GetPartsIDLanguageTranslateText(EntityType + ".2.Down");
                    else
                        itemCategory = GetPartsIDLanguageTranslateText(EntityType);
                }
                else
                {
                    itemCategory = GetPartsIDLanguageTranslateText(EntityType);
                }
            }
            else if (EntityType == "Facility.ElRackSplitter.JunctionBox")
            {
                itemCategory = GetPartsIDLanguageTranslateText(EntityType);             // ジャンクションボックス分岐
            }
            else if (EntityType == "Facility.ElRackSplitter.BusductSplitter")
            {
                int nums = GetConnectedChainedItemCount();
                if (IsSizeSwap())
                {
                    if (nums == 4)
                    {
                        itemCategory = GetPartsIDLanguageTranslateText(EntityType + ".Vert.4");
                    }
                    else if (nums == 3)
                    {
                        itemCategory = GetPartsIDLanguageTranslateText(EntityType + ".Vert.3");
                    }
                    else
                    {
                        itemCategory = GetPartsIDLanguageTranslateText(EntityType + ".Vert");
                    }
                }
                else
                {
                    if (nums == 4)
                    {
                        itemCategory = GetPartsIDLanguageTranslateText(EntityType + ".Horz.4");
                    }
                    else if (nums == 3)
                    {
                        itemCategory = GetPartsIDLanguageTranslateText(EntityType + ".Horz.3");
                    }
                    else
                    {
                        itemCategory = GetPartsIDLanguageTranslateText(EntityType + ".Horz");
                    }
                }
            }

            GC.KeepAlive(this);
            return itemCategory;
        }
        /// <summary>
        /// 集計用「寸法」文字列を取得する
        /// </summary>
        /// <returns>集計用「寸法」文字列</returns>
        string GetAggregateSize()
        {
            string result = null;

            // The four size parameters are read as text; a parameter that is absent leaves null,
            // which concatenates as empty.
            string width1 = null;
            GetParameter("ElRackW1", ref width1);

            string width2 = null;
            GetParameter("ElRackW2", ref width2);

            string height1 = null;
            GetParameter("ElRackH1", ref height1);

            string height2 = null;
            GetParameter("ElRackH2", ref height2);
            int nums = GetConnectedChainedItemCount();

            // Example output: "400W×100H-600W×100H" for main-run and branch sizes. Two-way raceway
            // and busduct pieces show only the first size.
            if (EntityType == "Facility.ElRackSplitter.RackSplitter")
            {
                result = width1 + "W×" + height1 + "H-" + width2 + "W×" + height2 + "H";
            }
            else if (EntityType == "Facility.ElRackSplitter.DuctSplitter")
            {
                result = width1 + "W×" + height1 + "H-" + width2 + "W×" + height2 + "H";
            }
            else if (EntityType == "Facility.ElRackSplitter.LacewaySplitter")
            {
                if (nums == 4 || nums == 3)
                {
                    result = width1 + "W×" + height1 + "H-" + width2 + "W×" + height2 + "H";
                }
                else
                {
                    result = width1 + "W×" + height1 + "H";
                }
            }
            else if (EntityType == "Facility.ElRackSplitter.JunctionBox")
            {
                // Junction boxes are described by their square box width and depth, for example
                // "□102×44H".
                result = "□" + BoxWidth + "×" + BoxDepth + "H";
            }
            else if (EntityType == "Facility.ElRackSplitter.BusductSplitter")
            {
                if (nums == 4 || nums == 3)
                {
                    result = width1 + "W×" + height1 + "H-" + width2 + "W×" + height2 + "H";
                }
                else
                {
                    result = width1 + "W×" + height1 + "H";
                }
            }

            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// EL線路機器用のチェイン数を返す
        /// </summary>
        /// <returns>チェイン数</returns>
        public override int GetElRackChainedCount()
        {
            // Fixed at four because this part always has four ports.
            return 4;
        }

        /// <summary>
        /// サイズ入れ替え表示がされているどうかを取得する
        /// </summary>
        /// <returns>サイズが入れ替わるならTrue</returns>
        public override bool IsSizeSwap()
        {
            // A Normal along Z means a flat piece, so there is no swap; a horizontal Normal means
            // an upright piece, so there is a swap. Tilted normals decide only for busducts and
            // raceways: they swap when the Normal's component along Z is smaller than its
            // horizontal component. Every other type returns false.
            var ceNorm = Point.ZVector;
            if (ceNorm.IsParallel(Normal))
            {
                GC.KeepAlive(this);
                return false;
            }
            else if (ceNorm.IsVertical(Normal))
            {
                GC.KeepAlive(this);
                return true;
            }

            if (!IsElBusduct() && !IsElLaceway())
                return false;

            var vec = Normal.UnitVectorXY();
            var unit = Point.ZVector;

            double zDic = System.Math.Abs(Normal.ComponentsOfVector(unit));
            double xyDic = System.Math.Abs(Normal.ComponentsOfVector(vec));
            GC.KeepAlive(this);
            return (zDic < xyDic) ? true : false;
        }
        #endregion
    }
}
