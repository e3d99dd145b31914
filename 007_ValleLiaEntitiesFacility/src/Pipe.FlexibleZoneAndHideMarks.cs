/*
 * Decides how a pipe's end symbols and hide marks are drawn, picks the zone a pipe belongs to,
 * reads and writes refrigerant size text, and supplies a few classification checks and export
 * values. IsSingleEdgeSymbol looks up the entity at a node and at the branch-origin route node and
 * checks whether each is drawn or sits in a hide area. GetFlexibleZone sums zone segment lengths
 * over the container's route nodes and keeps the longest zone; its parameterless overload and
 * GetZoneInnerLinesFlex take the category from CheckModeSetting. AddPrimitivesClipMarks trims a
 * display line at clipping ends and calls the point overload of GetPrimitivesHideMarks, while the
 * area overload places marks at hide-area ends; both overloads need chained items 1 and 2 to get a
 * direction.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 配管・ダクトクラス
    /// </summary>
    public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
    {
        /// <summary>
        /// 片端の図記号の取得
        /// </summary>
        /// <param name="node">ルートノード</param>
        /// <param name="routenode">分岐元ルートノード</param>
        /// <param name="drawingSurface">対象のドローイングサーフェイス</param>
        /// <returns>図記号を片端表示する場合はtrue</returns>
        public bool IsSingleEdgeSymbol(ContainerNode node, ContainerNode routenode, ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // facility keeps the entity found at the branch-origin node so the junction test
            // further down can reuse it; it stays null when node is null or has ID 0.
            FacilityEntity facility = null;
            bool ret = false;

            //分岐元
            if (node != null && node.ID != 0)
            {
                // A lookup that returns null or a non-FacilityEntity falls to the else branch
                // below and makes the method return true.
                facility = FindEntity(node.ID) as FacilityEntity;
                // Only an entity that is drawn on this surface and lies outside every hide area
                // reaches the symbol-parts test; any other case returns true at once.
                if (facility != null && facility.IsDraw(drawingSurface) && facility.ContainsHideAreas(drawingSurface) == false)
                {
                    var parts = GetPartsItem(facility.GetSymbolPartsPath());
                    // Only the exact string "TRUE" forces a one-ended symbol here; any other
                    // value, or a missing parts item, falls through to the shared checks below
                    // with ret still false.
                    if (parts != null && parts.GetPropertyValue("竪管の円表示") == "TRUE")
                    {
                        // GC.KeepAlive keeps this instance reachable until the return; many
                        // returns in this file are preceded by the same call.
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else
                {
                    // The entity at the node is missing, not drawn, or hidden, so the symbol is
                    // shown on one end only.
                    GC.KeepAlive(this);
                    return true;
                }
            }
            //ルート側
            else if (routenode != null && routenode.ID != 0)
            {
                // This branch runs only when node is null or has ID 0, so the route-side entity
                // decides the early return.
                var rootFacility = FindEntity(routenode.ID) as FacilityEntity;
                //Vector点とパーツの座標が微妙に非同軸だったので、
                //同軸判断をパーツの座標で行ったほうがよいかもしれないという処理
                var thisVector = Vector;
                // rootFacility is null-tested before its Vector is read, so a missing entity
                // takes the early return.
                if (rootFacility == null || rootFacility.Vector.IsParallel(thisVector))
                {
                    // A missing route entity short-circuits the parallel test above. A coaxial
                    // route entity that is missing, not drawn, or inside a hide area gives true.
                    if (rootFacility == null || !rootFacility.IsDraw(drawingSurface) || rootFacility.ContainsHideAreas(drawingSurface))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            // When node has a nonzero ID, the route-side branch above was skipped. The same route
            // condition is therefore tested again here, but it only raises a flag for the node
            // test instead of returning early.
            bool noDisplay = false;

            //ルートと同軸の図が、表示する状態、かつ表示していない状態ならば本管の図記号の輪を非表示にする
            if (routenode != null && routenode.ID != 0)
            {
                var rootFacility = FindEntity(routenode.ID) as FacilityEntity;
                var thisVector = Vector;
                if (rootFacility == null || rootFacility.Vector.IsParallel(thisVector))
                {
                    if (rootFacility == null || !rootFacility.IsDraw(drawingSurface) || rootFacility.ContainsHideAreas(drawingSurface))
                    {
                        noDisplay = true;
                    }
                }
            }

            //注）途中分岐の場合はnode.Movement.IsJunction() でfalseが返ってくる
            if (node != null)
            {
                // The node qualifies when it is a terminal, a junction, or the route flag is set.
                // For example, ParentNodeCount 1 and BranchNodeCount 0 sum to 1, so the node
                // counts as a terminal.
                if (node.ParentNodeCount + node.BranchNodeCount == 1 || // 終端
                    node.Movement.IsJunction()                       || // 分岐点
                    noDisplay)//一応、分岐点のところに来るであろう可能性がある状況だけ等かするのでこれで良いはず
                {
                    // A node with ID 0 leaves ret false even when the condition above holds.
                    if (node.ID != 0)
                    {
                        ret = true;

                        // When facility is non-null here, it was drawn, outside the hide areas,
                        // and its parts property was not "TRUE". At non-junction nodes this case
                        // can clear ret again.
                        if (node.Movement.IsJunction() == false && facility != null)
                        {
                            //途中同軸分岐しているとき一部の端末では本管の図記号の輪の円を非表示にします
                            var duct = facility as DuctParts;
                            // A duct part cancels the one-ended symbol only when both its
                            // single-mark and vertical-single-display checks return true.
                            if (duct != null)
                            {
                                if (duct.IsShowSingleMark() && duct.IsVerticalSingleDisp())
                                {
                                    ret = false;
                                }
                            }
                            else
                            {
                                //金属ダクト系はここ
                                var parts = facility.GetSymbolPartsItem();
                                // Other entities are judged by their symbol primitives, built with
                                // this pipe's alignment and value parameter for the given surface.
                                if (parts != null)
                                {
                                    var alignment = PartsAlignmentInfo;
                                    var prims = parts.GetPrimitives(alignment, ValueParameter, drawingSurface);
                                    if (prims != null && prims.Count > 0)
                                    {
                                        // If any primitive key does not start with "Pipe_", ret
                                        // becomes false and the scan stops. If every key starts
                                        // with "Pipe_", ret stays true.
                                        var pKeys = prims.Keys.GetEnumerator();
                                        while (pKeys.MoveNext())
                                        {
                                            //暫定対処 [13549]現象のダクトが多い
                                            //竪系設備で仕切っているのでメタルダクト際で竪管を継いでいるの図記号がPipe_O1 で引っかかるので変更。
                                            //こちらも金属ダクトのエビ図のように Pipe_W がついている図記号を止めて固定化すればなりそうですけど。
                                            //エイリアスをすべて回収して固定接頭語として使ってはじくようにするとか
                                            if (pKeys.Current.StartsWith("Pipe_")) continue;

                                            ret = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached when no early return fired; ret is true only if the node test passed and no
            // later check cleared it.
            GC.KeepAlive(this);
            return ret;
        }



        /// <summary>
        /// 自由帳票設定からゾーン番号を取得します。
        /// 属性「フレキシブルゾーン」を有効にしている場合のみ取得できます。
        /// </summary>
        /// <param name="categoryName">取得するゾーン分類名</param>
        /// <param name="zoneName">ゾーン番号</param>
        /// <param name="color">ゾーン色</param>
        /// <returns>ゾーン番号が取得できた場合はtrueを返します。</returns>
        public bool GetFlexibleZone(string categoryName, ref string zoneName, ref Color color)
        {
            // alllines collects the zone segments found along every route node of the container.
            ZoneLines alllines = new ZoneLines();

            Container container = null;
            // A ContainerID of 0 or less leaves container null, and the method then returns false
            // without touching zoneName or color.
            if (ContainerID > 0)
            {
                container = FindEntity(ContainerID) as Container;
            }

            if (container != null)
            {
                //コンテナ配下の曲がり部を含めた全ルートノードを取得
                var bendNodes = container.GetBendRouteNodes(this);
                // The bend route nodes include bend portions, so bends add to each zone's length.
                if (bendNodes != null && bendNodes.Count > 0)
                {
                    foreach (var node in bendNodes)
                    {
                        // Non-route nodes are skipped, so only route movements add length.
                        if (node.IsRoute() == false) continue;

                        var line = node.Movement.GetLine();
                        // Each route node's movement line from S to E is split by the base zone
                        // lookup for the requested category.
                        alllines.AddRange(base.GetZoneInnerLines(categoryName, line.S, line.E, true));
                    }
                }

                // kindcount maps each zone name to its total covered length; colorList keeps the
                // color of the first segment seen for that zone.
                Dictionary<string, double> kindcount = new Dictionary<string, double>();
                Dictionary<string, Color> colorList = new Dictionary<string, Color>();

                //ゾーン番号の取り出し
                foreach (ZoneLine zone in alllines)
                {
                    // Example: segments A 0–3, B 3–5, A 5–9 give A = 3 + 4 = 7 and B = 2, and A
                    // keeps the color of its first segment.
                    if (kindcount.ContainsKey(zone.ZoneName) == true)
                    {
                        var v = zone.DistanceE - zone.DistanceS;
                        var d = kindcount[zone.ZoneName] + v;
                        kindcount[zone.ZoneName] = d;
                    }
                    else
                    {
                        kindcount[zone.ZoneName] = zone.DistanceE - zone.DistanceS;
                        colorList[zone.ZoneName] = zone.Color;
                    }
                }

                // No zone segment was found on any route node, so false is returned and the ref
                // values are left unchanged.
                if (kindcount.Count == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // With a single zone no sorting is needed. With several zones, order comes from
                // the category's zone setting when it exists, and otherwise from dictionary key
                // order.
                var keylist = new List<string>(kindcount.Keys);
                if (keylist.Count > 1)
                {
                    var zoneS = Database.ZoneSettingWithExternal[categoryName];
                    if (zoneS != null)
                    {
                        //キー情報をゾーン分類の並び順で並び替える
                        keylist.Sort(new StringListComparer(zoneS.GetUsingNames()));
                    }
                }

                //単一のZONEで配管総長に占める割合がもっとも高いZONEを採用。
                //台数制御のゾーンは長さ情報を持たないので、一番最初のゾーンが適用される。
                double maxlen = 0;
                // zoneName starts as the first sorted key, so when no zone exceeds the 0.001
                // margin (for example, zones without length), the first zone in category order
                // wins.
                zoneName = keylist[0];
                foreach (String key in keylist)
                {
                    // A zone wins only if it is longer than the current best by more than 0.001.
                    // Example: B = 5.0 sorted before A = 5.0005 keeps B, so near ties favor the
                    // earlier zone in category order.
                    if (kindcount[key] > maxlen + 0.001)
                    {
                        maxlen = kindcount[key];
                        zoneName = key;
                    }
                }

                // colorList and kindcount are filled together, so every key chosen here has a
                // color entry.
                Color c = colorList[zoneName];
                color = c;

                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }


        /// <summary>
        /// 自由帳票設定からゾーン番号を取得します。
        /// 属性「フレキシブルゾーン」を有効にしている場合のみ取得できます。
        /// ゾーン分類の判定はCheckModeSetting設定で行います。
        /// </summary>
        /// <param name="zoneName">ゾーン番号</param>
        /// <param name="color">ゾーン色</param>
        /// <returns>ゾーン番号が取得できた場合はtrueを返します。</returns>
        public bool GetFlexibleZone(ref string zoneName, ref Color color)
        {
            // The zone category comes from CheckModeSetting; result and ref values are those of
            // the category overload.
            bool ret = GetFlexibleZone(CheckModeSetting.GetZoneCategory(), ref zoneName, ref color);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 終点始点を指定して線上にある柔軟なゾーンに紐づくZONE情報を返却する。
        /// 【ざっくり処理内容】
        ///  ・配管配下をたどって可変ゾーン持っているのなら
        ///    持っていたそのゾーンを返却する
        ///  ・持っていない場合はその場のゾーン
        /// </summary>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <returns>ゾーン線情報</returns>
        public override ZoneLines GetZoneInnerLinesFlex(Math.Point s, Math.Point e)
        {
            // When a flexible zone is found, the whole s–e span is returned as one line in that
            // zone, whatever zones the span actually crosses.
            ZoneLines lines = new ZoneLines();

            string zonename = null;

            zonename = null;
            Color color = default(Color);
            // zonename and color are filled only when GetFlexibleZone succeeds; on false they keep
            // their null and default values.
            if (GetFlexibleZone(ref zonename, ref color))
            {
                ZoneLine zoneLine = new ZoneLine();
                zoneLine.CategoryName = CheckModeSetting.GetZoneCategory();
                zoneLine.ZoneName = zonename;
                zoneLine.Color = color;
                var l = new Math.Line(s, e);
                zoneLine.Line = l;

                // Distances on the line are measured from s, so s maps to distance 0.
                zoneLine.SetDistance(s);
                var categoryname = zoneLine.CategoryName;
                // SortID is copied from the zone database entry for this category and name; when
                // there is no entry, it keeps its default.
                var z = Database.Zones[categoryname, zonename];
                if (z != null)
                {
                    zoneLine.SortID = z.SortID;
                }

                lines.Add(zoneLine);
                return lines;
            }

            GC.KeepAlive(this);
            // Without a flexible zone, the zones actually found along s–e by the base lookup are
            // returned.
            return GetZoneInnerLines(s, e, true);
        }


        /// <summary>
        /// 冷媒管径文字列を取得します。
        /// </summary>
        /// <param name="value">冷媒管径文字列</param>
        /// <returns>冷媒管の場合はtrue</returns>
        public bool GetParameterForRefrigerantSize(ref string value)
        {
            // Two-pipe refrigerant category. The unfixed text takes precedence; otherwise a pair
            // listed in the size setting is written as gas size, a comma and liquid size, and an
            // unlisted pair is formatted by the setting.
            if (Size.IsRefrigerantPipe2Category())
            {
                if (UnfixedSize)
                {
                    value = UnfixedSizeText;
                }
                else if (Database.RefrigerantSizeSetting.IndexOf(Size.GasInside, Size.LiquidInside) != -1)
                {
                    // The raw sizes are joined with a comma, the same separator that
                    // SetParameterForRefrigerantSize splits on.
                    value = Size.GasInside + ",";
                    value += Size.LiquidInside;
                }
                else
                {
                    value = RefrigerantSizeSetting.GetSizeTextPair(Size.GasInside, Size.LiquidInside);
                }
                GC.KeepAlive(this);
                return true;
            }
            else if (Size.IsRefrigerantPipe3Category())
            {
                // Three-pipe category: same precedence as the two-pipe case, with the second gas
                // size placed between the gas and liquid sizes.
                if (UnfixedSize)
                {
                    value = UnfixedSizeText;
                }
                else if (Database.RefrigerantSizeSetting.IndexOf(Size.GasInside, Size.Gas2Inside, Size.LiquidInside) != -1)
                {
                    value = Size.GasInside + ",";
                    value += Size.Gas2Inside + ",";
                    value += Size.LiquidInside;
                }
                else
                {
                    value = RefrigerantSizeSetting.GetSizeTextTriple(Size.GasInside, Size.Gas2Inside, Size.LiquidInside);
                }
                GC.KeepAlive(this);
                return true;
            }

            // Not a refrigerant pipe: value is left as it was and false tells the caller no text
            // was produced.
            return false;
        }


        /// <summary>
        /// Parses comma-separated size text and applies it through the owning container's SetSize
        /// on a one-item list, using the size keys for the two-part or three-part form. In plan
        /// mode, text with another part count marks the size as unfixed instead.
        /// </summary>
        public bool SetParameterForRefrigerantSize(string value)
        {
            if (string.IsNullOrEmpty(value) == false)
            {
                var sizes = value.Split(',');
                int cnt = sizes.Length;
                // Two parts: the first is read as od and the second as id. They go to SetSize in
                // the order id, od, 0; for example, "12.7,9.52" passes 9.52, then 12.7.
                if (cnt == 2)
                {
                    var od = StringConvert.ToDouble(sizes[0]);
                    var id = StringConvert.ToDouble(sizes[1]);
                    var container = FindEntity(ContainerID) as Container;
                    if (container != null)
                    {
                        var items = new DbEntities();
                        items.Add(this);
                        var keys = GetParameterKeyForRefrigerantSize(false);
                        // CommandName is set on the container before SetSize so that the change
                        // runs under this command name.
                        container.CommandName = "SetParameterForRefrigerantSize";
                        container.SetSize(items, keys[0], keys[1], keys[2], id, od, 0, false);
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else if (cnt == 3)
                {
                    // Three parts are read as thickness, id, od and passed to SetSize in the order
                    // od, thickness, id, which differs from the two-part order.
                    var thickness = StringConvert.ToDouble(sizes[0]);
                    var id = StringConvert.ToDouble(sizes[1]);
                    var od = StringConvert.ToDouble(sizes[2]);
                    var container = FindEntity(ContainerID) as Container;
                    if (container != null)
                    {
                        var items = new DbEntities();
                        items.Add(this);
                        var keys = GetParameterKeyForRefrigerantSize(true);
                        container.CommandName = "SetParameterForRefrigerantSize";
                        container.SetSize(items, keys[0], keys[1], keys[2], od, thickness, id, false);
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else if (Application.PlanMode)
                {
                    UnfixedSize = true;
                    // Only the unfixed flag changes; stored sizes are not touched.
                    return true;
                }
            }
            // Null or empty text, a missing container, or an unmatched part count outside plan
            // mode all return false.
            return false;
        }

        /// <summary>
        /// T16アンカー対象ダクトかどうか
        /// </summary>
        /// <returns>判定結果</returns>
        public override bool IsUseT16()
        {
            //配線はだめ
            if (IsElectric()) return false;

            //ダクト系で配管チューブでない場合は今のところOK
            if (IsDuct() && !IsPipeDuct() && !IsFlexibleDuct() && !IsPolygonCardboardDuct()) return true;

            // Electric items, non-duct items, and pipe ducts, flexible ducts and polygon cardboard
            // ducts all end up here as not T16 targets.
            return false;
        }

        /// <summary>
        /// 取出管配線データ作成対象のオブジェクトか判断します。
        /// </summary>
        /// <returns>判定結果</returns>
        public bool IsNeckCreateTracker()
        {
            // Only neck items can qualify; every other item returns false without a node lookup.
            if (!IsNeck()) return false;

            //金属ダクトの取出口の場合
            ContainerNode node = GetContainerNode();
            if (node != null)
            {
                // A junction main node on the parent side that is not a box node qualifies; the
                // branch side gets the same test next.
                ContainerNode paranode = node.GetMainNodeOfParentSide();
                if (paranode != null && paranode.Movement.IsJunction() && !paranode.IsBoxNode())
                {
                    GC.KeepAlive(this);
                    return true;
                }

                ContainerNode branode = node.GetMainNodeOfBranchSide();
                if (branode != null && branode.Movement.IsJunction() && !branode.IsBoxNode())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            // False when there is no container node or when neither neighbouring main node is a
            // non-box junction.
            return false;
        }


        /// <summary>
        /// ポリゾーン配管の芯々寸法を配管端部寸法を加味した芯々寸法に補正。
        /// </summary>
        /// <param name="len">芯々寸法</param>
        /// <returns>補正後の芯々寸法</returns>
        public double GetPolyPipeCenterLengthMinusBendConnect(double len)
        {
            //ポリゾーン配管専用処理
            if (IsCenterLengthBendByRealLength())
            {
                //先端が曲がり接続部だった場合は ChainedItem(1)、基端が曲がり接続部だった場合は ChainedItem(2)
                if (get_ChainedItem(1) != null && get_ChainedItem(1).IsBendConnectType())
                {
                    // Bend-connect items at the tip and the base add their own lengths. Example:
                    // len 1000 with a 50 tip connector and a 30 base connector returns 1080.
                    len += get_ChainedItem(1).Length;
                }
                if (get_ChainedItem(2) != null && get_ChainedItem(2).IsBendConnectType())
                {
                    len += get_ChainedItem(2).Length;
                }
            }
            // Outside the poly-zone case, or when no bend connector is chained, len comes back
            // unchanged.
            return len;
        }

        /// <summary>
        /// スパイダープラス出力用の座標値を取得する。
        /// </summary>
        /// <returns>座標値</returns>
        public virtual Math.Point DordeNoBasePoint
        {
            get
            {
                // External entities are offset by ExternalBasePoint, so the exported point lies in
                // the host coordinates rather than the external file's.
                if (this.IsExternal == true)
                {
                    Math.Point exPt = ExternalBasePoint;
                    return BasePoint + exPt;
                }
                else
                {
                    return BasePoint;
                }
            }
        }

        /// <summary>
        /// スパイダープラス出力用データ配列を取得する。
        /// </summary>
        /// <param name="type">出力形式</param>
        /// <param name="exportCurrentLayout">カレントレイアウト名</param>
        /// <param name="exportCurrentViewport">カレントビューポート</param>
        /// <returns>スパイダープラス用データ配列</returns>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
        {
            // Only the TxtImport form produces data; every other export type gets null.
            if (type != IDordeNoExport.DordeNoExportType.TxtImport)
            {
                return null;
            }
            // Ten slots are allocated. GUID, appellation, purpose and base floor name fill indexes
            // 0, 1, 3 and 4, and the remaining slots stay null.
            string[] dataList = new string[10];
            dataList[0] = GUID;
            dataList[1] = Appellation;
            var pp = GetPurpose();
            if (pp != null)
            {
                dataList[3] = pp.Name; //用途
            }
            else
            {
                // A missing purpose is written as an empty string rather than null.
                dataList[3] = "";
            }
            dataList[4] = BaseFloorName; //基準階名
            return dataList;
        }

        /// <summary>
        /// 配管・ダクトはみ出し当たりマーク情報をプリミティブ情報に加える.
        /// </summary>
        /// <param name="primitives">プリミティブ</param>
        /// <param name="radius">半径</param>
        /// <param name="insulationThickness">保温材厚み</param>
        /// <param name="dispLine">表示線分</param>
        /// <param name="clipDispLine">クリッピング後の表示線分</param>
        /// <param name="item1">間に他アイテムのない座標軸上の始点アイテム</param>
        /// <param name="item2">間に他アイテムのない座標軸上の終点アイテム</param>
        /// <param name="sEdge">true: 始点にアイテムが接続し、あたりマーク非表示、false: 始点にアイテムが接続せず、あたりマーク表示</param>
        /// <param name="eEdge">true: 終点にアイテムが接続し、あたりマーク非表示、false: 終点にアイテムが接続せず、あたりマーク表示</param>
        /// <param name="clipMark">true: クリッピング領域に端部あり, false: クリッピング領域に端部なし</param>
        /// <param name="sw">クリッピング領域
        ///                                    1 : 始点にクリッピング端部あり、2 : 終点にクリッピング端部あり
        ///                                    3 : 両方にクリッピング端部あり</param>
        /// <param name="clipNo">クリッピング端部の番号(１，２，...）</param>
        /// <param name="drawingSurface">ドローイング</param>
        /// <param name="viewNormal">視線ベクトル</param>
        /// <param name="colorList">色リストを返却する</param>
        /// <param name="clipMarkVisibleList">クリッピング当たりマークの表示リスト</param>
        /// <returns>表示線分が有効な場合はtrue</returns>
        private bool AddPrimitivesClipMarks(ValleLia.Primitives.Primitives primitives, double radius, double insulationThickness, ref Math.Line dispLine, Math.Line clipDispLine,
            ChainedItem item1, ChainedItem item2, ref bool sEdge, ref bool eEdge, bool clipMark, ref int sw, int clipNo,
            IDrawingSurface drawingSurface, Math.Point viewNormal, List<Color> colorList, List<int> clipMarkVisibleList)
        {
            // sw is rebuilt as a bit set: 1 when the start was clipped and 2 when the end was
            // clipped, so 3 means both.
            sw = 0;
            // s and e begin at the display line ends and may be moved to connected items'
            // hide-mark points or to clipping ends.
            Math.Point s = dispLine.S;
            Math.Point e = dispLine.E;

            //接続部 ヘリの場合に同軸で伸ばした時にはみ出しマークが中心に向かわないように、item1,item2がnullでのみマークは表示
            if (sEdge && item1 != null)
            {
                // When an item connects at the start, the start is moved to that item's hide-mark
                // point so that a mark does not run into the connection.
                var p = dispLine.S;
                s = item1.GetHideMarkPoint(viewNormal, p, 0, false);
            }

            if (eEdge && item2 != null)
            {
                var p = dispLine.E;
                e = item2.GetHideMarkPoint(viewNormal, p, 0, false);
            }

            //クリッピング計算
            bool s_OK = false;
            bool e_OK = false;
            // ClipOnLine reports which ends of dispLine were cut by clipDispLine. When it returns
            // false, dispLine is left unchanged, sw stays 0, and false is returned.
            if (ClipOnLine(dispLine, clipDispLine, ref s_OK, ref e_OK))
            {
                if (s_OK)
                {
                    sw += 1;
                    s = clipDispLine.S;
                    // sEdge now follows clipMark, so a clipped start counts as an edge only when
                    // clipping marks are requested.
                    sEdge = clipMark;

                    //「該当領域にクリッピングによる端部線あり」のフラグを立てて、描画する
                    if (clipMark)
                    {
                        // && binds tighter than ||, so a null visibility list always draws the
                        // mark. Otherwise clipNo must be in range and bit 0x01 must be set, as
                        // with a value of 1 or 3.
                        if (clipMarkVisibleList == null || clipNo < clipMarkVisibleList.Count && (clipMarkVisibleList[clipNo] & 0x01) != 0)
                        {
                            if (item1 != null)
                            {
                                var p = clipDispLine.S;
                                s = item1.GetHideMarkPoint(viewNormal, p, 0, false);
                            }
                            // The start mark uses isLower false; sEdge is passed by ref and may be
                            // cleared when a refrigerant pipe needs a rotated mark.
                            var prim = GetPrimitivesHideMarks(radius, insulationThickness, drawingSurface, clipDispLine.S, false, ref sEdge);
                            if (prim != null)
                            {
                                foreach (var k in prim.Keys)
                                {
                                    if (colorList != null)
                                    {
                                        // colorList is indexed by clipNo, giving each clipping
                                        // region its own mark color.
                                        var c = colorList[clipNo];
                                        prim[k].SetPenColor(c);
                                        c = colorList[clipNo];
                                        prim[k].SetCGColor(c);
                                    }

                                    // Keys combine "clipS", the mark key and clipNo, so marks from
                                    // different clipping regions and ends do not overwrite each
                                    // other.
                                    primitives.Add("clipS" + k + clipNo, prim[k]);
                                }
                            }
                        }
                    }
                }

                if (e_OK)
                {
                    sw += 2;
                    e = clipDispLine.E;
                    eEdge = clipMark;

                    //「該当領域にクリッピングによる端部線あり」のフラグを立てて、描画する
                    if (clipMark)
                    {
                        // The end mark needs bit 0x02, as with a value of 2 or 3, under the same
                        // null-list rule as the start mark.
                        if (clipMarkVisibleList == null || clipNo < clipMarkVisibleList.Count && (clipMarkVisibleList[clipNo] & 0x02) != 0)
                        {
                            if (item2 != null)
                            {
                                var p = clipDispLine.E;
                                e = item2.GetHideMarkPoint(viewNormal, p, 0, false);
                            }
                            // isLower true reverses the mark direction for the end point.
                            var prim = GetPrimitivesHideMarks(radius, insulationThickness, drawingSurface, clipDispLine.E, true, ref eEdge);
                            if (prim != null)
                            {
                                foreach (var k in prim.Keys)
                                {
                                    if (colorList != null)
                                    {
                                        var c = colorList[clipNo];
                                        prim[k].SetPenColor(c);
                                        c = colorList[clipNo];
                                        prim[k].SetCGColor(c);
                                    }

                                    primitives.Add("clipE" + k + clipNo, prim[k]);
                                }
                            }
                        }
                    }
                }

                // The new ends are accepted only when s→e still points along the original line, or
                // when s and e coincide. If the moved ends crossed over, false is returned and
                // dispLine is left unchanged.
                var dir = e - s;
                var dirDispLine = dispLine.Vector;
                if (dirDispLine.ComponentsOfVector(dir) > 0 || e.IsNear(s))
                {
                    dispLine.S = s;
                    dispLine.E = e;
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 配管 - ダクトのはみ出しを作成する（単一面用）。
        /// </summary>
        /// <param name="radius">外径半径</param>
        /// <param name="insulationThickness">保温材厚み</param>
        /// <param name="drawingSurface">ドローイングサーフェイス</param>
        /// <param name="point">基準点</param>
        /// <param name="isLower">上側か下逆か</param>
        /// <param name="isHideEdge">曲がり部の接続部判定</param>
        /// <returns>Primitives</returns>
        private ValleLia.Primitives.Primitives GetPrimitivesHideMarks(double radius, double insulationThickness, IDrawingSurface drawingSurface, Math.Point point, bool isLower, ref bool isHideEdge)
        {
            // Both chained items are needed to get the pipe direction; without either, null is
            // returned.
            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
            {
                var matrix = drawingSurface.TransformReverseMatrix;
                var normal = Math.Point.ZVector * matrix; //視線ベクトル

                //引出線の方向ベクトル
                var matrix2 = drawingSurface.TransformMatrix;
                // The item1→item2 direction is taken into view space and its Z is dropped, leaving
                // only the on-screen direction. A pipe running straight along the view gives an
                // empty vector and null.
                var dir = (get_ChainedItem(2).Point - get_ChainedItem(1).Point) * matrix2;
                dir.Z = 0;

                dir = dir.UnitVector();
                if (dir.IsEmpty()) { GC.KeepAlive(this); return null; }

                matrix = drawingSurface.TransformReverseMatrix; //正射投影変換を戻す
                // The screen direction is taken back into model space so that the mark is built in
                // model coordinates.
                dir = dir * matrix; //カメラ位置から見た方面を正射投影に修正する

                bool rotateFlag = false;
                Math.Point rotateNormal = new Math.Point();
                // The default mark length is the diameter; twice the insulation thickness is added
                // below. Example: radius 50 and insulation 25 give 100 + 50 = 150.
                var adjustLen = radius * 2;
                // For refrigerant pipes viewed in parallel display, width or height is used.
                // Otherwise the length and rotation normal come from the item's apparent longer
                // side, and isHideEdge is cleared.
                if (get_ChainedItem(1).Size != null && get_ChainedItem(1).Size.IsRefrigerantPipeType())
                {
                    if (IsDispParallelHideMarksForRefrigerantPipeType(normal))
                    {
                        adjustLen = get_ChainedItem(1).Size.Width;
                        var itemYVec = get_ChainedItem(1).YVector;
                        // Height is used when the item's Y vector faces the viewer more directly
                        // than its Normal does.
                        if (System.Math.Abs(get_ChainedItem(1).Normal.ComponentsOfVector(normal)) < System.Math.Abs(itemYVec.ComponentsOfVector(normal)))
                        {
                            adjustLen = get_ChainedItem(1).Size.Height;
                        }
                    }
                    else
                    {
                        rotateFlag = true;
                        var p = GetRefrigerantPipeLongerInfoByApparence(drawingSurface);//表裏情報及びフリンジ情報がベクトル方向
                        adjustLen = p.Item1;
                        rotateNormal = p.Item2;
                        isHideEdge = false;
                    }
                }

                //方向指定
                Math.Point dir2;
                // isLower marks the end side, so the mark points in the opposite direction there.
                if (isLower)
                {
                    dir2 = -dir; //反対側の方向を計算
                }
                else
                {
                    dir2 = dir;
                }

                //はみ出しマーク線作成
                var primitives = GetPrimitivesHideMark(point, normal, dir2, insulationThickness * 2 + adjustLen);
                // The rotation for the refrigerant case is applied after the mark is built, around
                // the same point and direction.
                if (primitives != null && rotateFlag == true)
                {
                    //元々の方向リズムを調整
                    RotateHideMark(primitives, point, normal, dir2, rotateNormal);
                }

                return primitives;
            }
            return null;
        }

        /// <summary>
        /// 配管 - ダクトのクリッピング部のはみ出しを作成する。
        /// </summary>
        /// <param name="radius">外径寸法</param>
        /// <param name="insulationThickness">保温材厚み</param>
        /// <param name="drawingSurface">ドローイングサーフェイス</param>
        /// <param name="clipLineResults">クリッピング領域</param>
        /// <param name="colorList">色リスト</param>
        /// <param name="area">はみ出し領域</param>
        /// <param name="s_OK">始点にクリッピング線あり</param>
        /// <param name="e_OK">終点にクリッピング線あり</param>
        /// <param name="dispLine">クリッピング後の線</param>
        /// <returns>Primitivesを返却</returns>
        private ValleLia.Primitives.Primitives GetPrimitivesHideMarks(double radius, double insulationThickness, IDrawingSurface drawingSurface, ViewportClipBox.ClipLineResultList clipLineResults,
            List<Color> colorList, HideAreaList area, bool s_OK, bool e_OK, Math.Line dispLine)
        {
            // Marks are built only when there is at least one hide area and both chained items
            // exist; otherwise null is returned.
            if (area != null && area.Count != 0 && get_ChainedItem(1) != null && get_ChainedItem(2) != null)
            {
                var matrix = drawingSurface.TransformReverseMatrix;
                var normal = Math.Point.ZVector * matrix; //視線ベクトル

                //引出線の方向ベクトル
                var matrix2 = drawingSurface.TransformMatrix;
                var dir = (get_ChainedItem(2).Point - get_ChainedItem(1).Point) * matrix2;
                dir.Z = 0;

                dir = dir.UnitVector();
                if (dir.IsEmpty()) { GC.KeepAlive(this); return null; }

                matrix = drawingSurface.TransformReverseMatrix; //正射投影変換を戻す
                dir = dir * matrix; //カメラ位置から見た方面を正射投影に修正する

                bool rotateFlag = false;
                Math.Point rotateNormal = new Math.Point();
                // The collection is created before the loop, so a non-null, possibly empty, result
                // is returned when the preconditions hold.
                var primitives = new ValleLia.Primitives.Primitives();
                var adjustLen = radius * 2;
                if (get_ChainedItem(1).Size != null && get_ChainedItem(1).Size.IsRefrigerantPipeType())
                {
                    if (IsDispParallelHideMarksForRefrigerantPipeType(normal))
                    {
                        adjustLen = get_ChainedItem(1).Size.Width;
                        var itemYVec = get_ChainedItem(1).YVector;
                        if (System.Math.Abs(get_ChainedItem(1).Normal.ComponentsOfVector(normal)) < System.Math.Abs(itemYVec.ComponentsOfVector(normal)))
                        {
                            adjustLen = get_ChainedItem(1).Size.Height;
                        }
                    }
                    else
                    {
                        rotateFlag = true;
                        var p = GetRefrigerantPipeLongerInfoByApparence(drawingSurface);//表裏情報及びフリンジ情報がベクトル方向
                        adjustLen = p.Item1;
                        rotateNormal = p.Item2;
                    }
                }

                ValleLia.Primitives.Primitives prim;
                int i = 0;
                // i counts the hide areas, so each area gets its own key suffix.
                foreach (var hideArea in area.Areas)
                {
                    var e = hideArea.E;
                    var s = hideArea.S;
                    // A zero-length area is marked only at a pipe end: at item1 for the start or
                    // at item2 for the end, and only when that end was not already clipped.
                    if (s.IsNear(e))
                    {
                        //管に1か所に対してしかマークを付けられない場合に,
                        //対策済みのはみ出し線とかぶるなら,
                        //スキップせずに描く
                        if (s_OK == false)
                        {
                            if (get_ChainedItem(1).Point.IsNear(hideArea.S) && dispLine.IsOnLine(hideArea.S))
                            {
                                int no = 0;
                                // no receives the index of the clipping region containing the
                                // point and selects the mark color.
                                if (clipLineResults.IsOnLine(hideArea.S, ref no))
                                {
                                    // For point areas the start mark uses dir and the end mark
                                    // uses -dir, the opposite of the directions used for ranged
                                    // areas below.
                                    var ret = GetPrimitivesHideMark(hideArea.S, normal, dir, insulationThickness * 2 + adjustLen);
                                    if (ret != null)
                                    {
                                        if (rotateFlag == true)
                                        {
                                            //元々の方向リズムを調整
                                            RotateHideMark(ret, hideArea.S, normal, dir, rotateNormal);
                                        }

                                        foreach (var k in ret.Keys)
                                        {
                                            if (colorList != null)
                                            {
                                                var c = colorList[no];
                                                ret[k].SetPenColor(c);
                                                c = colorList[no];
                                                ret[k].SetCGColor(c);
                                            }

                                            // Keys combine the mark key, "S" or "E", and the area
                                            // index, so marks from different areas and ends do not
                                            // collide.
                                            primitives.Add(k + "S" + i, ret[k]);
                                        }
                                    }
                                }
                            }
                        }

                        if (e_OK == false)
                        {
                            if (get_ChainedItem(2).Point.IsNear(hideArea.E) && dispLine.IsOnLine(hideArea.E))
                            {
                                int no = 0;
                                if (clipLineResults.IsOnLine(hideArea.E, ref no))
                                {
                                    var ret = GetPrimitivesHideMark(hideArea.E, normal, -dir, insulationThickness * 2 + adjustLen);
                                    if (ret != null)
                                    {
                                        if (rotateFlag == true)
                                        {
                                            //元々の方向を調整
                                            RotateHideMark(ret, hideArea.E, normal, -dir, rotateNormal);
                                        }

                                        foreach (var k in ret.Keys)
                                        {
                                            if (colorList != null)
                                            {
                                                var c = colorList[no];
                                                ret[k].SetPenColor(c);
                                                c = colorList[no];
                                                ret[k].SetCGColor(c);
                                            }

                                            primitives.Add(k + "E" + i, ret[k]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // For a ranged area, the start is marked only when it is not at item1's
                        // point, so pipe ends get no mark from this branch.
                        if (get_ChainedItem(1).Point.IsNear(hideArea.S) == false && dispLine.IsOnLine(hideArea.S))
                        {
                            int no = 0;
                            if (clipLineResults.IsOnLine(hideArea.S, ref no))
                            {
                                //始点
                                prim = GetPrimitivesHideMark(hideArea.S, normal, -dir, insulationThickness * 2 + adjustLen);
                                if (prim != null)
                                {
                                    if (rotateFlag == true)
                                    {
                                        //元々の方向リズムを調整
                                        RotateHideMark(prim, hideArea.S, normal, -dir, rotateNormal);
                                    }

                                    foreach (var k in prim.Keys)
                                    {
                                        if (colorList != null)
                                        {
                                            var c = colorList[no];
                                            prim[k].SetPenColor(c);
                                            c = colorList[no];
                                            prim[k].SetCGColor(c);
                                        }

                                        primitives.Add(k + "S" + i, prim[k]);
                                    }
                                }
                            }
                        }

                        // The ranged end is skipped when it sits at item2's point; like the start,
                        // it must lie on dispLine and inside a clipping region.
                        if (get_ChainedItem(2).Point.IsNear(hideArea.E) == false && dispLine.IsOnLine(hideArea.E))
                        {
                            int no = 0;
                            if (clipLineResults.IsOnLine(hideArea.E, ref no))
                            {
                                //終点
                                prim = GetPrimitivesHideMark(hideArea.E, normal, dir, insulationThickness * 2 + adjustLen);
                                if (prim != null)
                                {
                                    if (rotateFlag == true)
                                    {
                                        //元々の方向リズムを調整
                                        RotateHideMark(prim, hideArea.E, normal, dir, rotateNormal);
                                    }

                                    foreach (var k in prim.Keys)
                                    {
                                        if (colorList != null)
                                        {
                                            var c = colorList[no];
                                            prim[k].SetPenColor(c);
                                            c = colorList[no];
                                            prim[k].SetCGColor(c);
                                        }

                                        primitives.Add(k + "E" + i, prim[k]);
                                    }
                                }
                            }
                        }
                    }

                    // The index advances for every area, including those that produced no mark.
                    i++;
                }
                GC.KeepAlive(this);
                return primitives;
            }

            // No hide areas or a missing chained item: null rather than an empty collection.
            return null;
        }

    }
}
