/*
 * Holds the specialised search-result items for four kinds of check: drawing comparison, steel
 * sleeve check, fire compartment penetration check and equipment connection check. It also holds
 * the fit-range helpers of the measure rubber item. The comparison and check types each have a Set
 * method that copies the shared SearchItem fields, while their own IDs, flags and rubber items are
 * filled through separate properties and Add methods. For the two check types, Comfirmed and Ng
 * feed SetFilterKey, which derives the FilterType that list filtering reads. The sleeve item's
 * IsBeam reads that FilterType back, so the order of these calls matters. The sleeve item's
 * GetPointsIncludeFitRange gathers the points of all its measure and route-text rubber items so
 * that a view can be widened to include them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Web;
using Point = ValleLia.Math.Point;

namespace ValleLia.Drawing {
    public partial class PartsSearchPanel : UserControl {
        /// <summary>
        /// ゴムラインを作成するアイテムの計測線表示情報クラス
        /// </summary>
        public partial class RubberCreateItemOfMeasure {
            /// <summary>
            /// 描画情報を呼び出し側へ返すための配列へ変換
            /// </summary>
            public PointArray ToDrawPointArray() {
                // Builds a new array from the linkPoint of each drawPoints entry, in order. A null
                // or empty drawPoints gives an empty, non-null array, and GetPointsIncludeFitRange
                // below relies on that.
                PointArray ret = new PointArray();
                if (drawPoints != null && drawPoints.Count > 0) {
                    for (int i = 0; i < drawPoints.Count; i++) {
                        Point pt = drawPoints[i].linkPoint;
                        ret.Add(pt);
                    }
                }
                // GC.KeepAlive keeps this object reachable up to this point. The same call recurs
                // before the returns throughout these types.
                GC.KeepAlive(this);
                return ret;
            }
            /// <summary>
            /// 範囲調整用に拡張した配列を返す
            /// </summary>
            public PointArray GetPointsIncludeFitRange() {
                // Starts from the draw points and appends the extra points a view fit must also
                // cover: the point that the first draw point maps to on the measure line, and the
                // anchors of the result texts. With no draw points nothing is appended and the
                // empty array is returned.
                PointArray ret = ToDrawPointArray();
                if (ret != null && ret.Count > 0) {
                    Point baseP = this.measurePoint + this.measureVector;
                    // The measure line passes through measurePoint and measurePoint +
                    // measureVector. Project maps ret[0] onto it, and the result is the
                    // representative point that the texts are placed around.
                    Line workLine = new Line(this.measurePoint, baseP);
                    Point targetPt = ret[0];
                    Point ptTemp = workLine.Project(targetPt);

                    // The projected point is added whenever there is at least one draw point,
                    // before any text anchor.
                    ret.Add(ptTemp);

                    // NG OKテキストは、代表の線の真上に表示
                    Point checkResultPosOffset = Point.ZVector * 300d;
                    Point checkResultPos = ptTemp + checkResultPosOffset;
                    ret.Add(checkResultPos);
                    // A lower anchor is added only when there is at least one NG/OK text: 600
                    // times ZVector below ptTemp for two or more texts, 300 for exactly one. For
                    // example, with two texts the array ends with ptTemp, ptTemp + 300·ZVector and
                    // ptTemp − 600·ZVector.
                    if(NGorOKTextsCount() > 0) {
                        if(NGorOKTextsCount() > 1) {
                            Point checkResultPosOffset2 = Point.ZVector * 600d;
                            Point targetPos2 = ptTemp - checkResultPosOffset2;

                            ret.Add(targetPos2);
                        } else {
                            Point checkResultPosOffset2 = Point.ZVector * 300d;
                            Point targetPos2 = ptTemp - checkResultPosOffset2;

                            ret.Add(targetPos2);
                        }
                    }
                }
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// 貫通確認 図面比較専用SearchItem
        /// </summary>
        public class SearchItemOfDrawingsComparison : SearchItem {
            /// <summary> 比較前の設計ファイルの登録物IDセット </summary>
            UInt32PairList beforeEntityIDs = new UInt32PairList();
            /// <summary> 比較後の設計ファイルの登録物IDセット </summary>
            UInt32PairList afterEntityIDs = new UInt32PairList();

            /// <summary> 図面比較で1アイテムを生成のガイド用GUID　3ファイル全体で重複しないように生成 </summary>
            string guid;
            /// <summary>
            /// The guid is stored as given; no null or uniqueness check is made here.
            /// </summary>
            public SearchItemOfDrawingsComparison(string guid) {
                this.guid = guid;
            }
            /// <summary> 図面比較で1アイテムを生成のガイド用GUID　3ファイル全体で重複しないように生成 </summary>
            public string GUID {
                get { return guid; }
            }
            /// <summary>
            /// 比較前の登録物IDセット プロパティ アクセスのみ
            /// </summary>
            public UInt32PairList BeforeEntityIDs {
                get { return beforeEntityIDs; }
            }
            /// <summary>
            /// 比較後の登録物IDセット プロパティ アクセスのみ
            /// </summary>
            public UInt32PairList AfterEntityIDs {
                get { return afterEntityIDs; }
            }
            /// <summary>
            /// 比較後を優先して1つの登録物ID返す　ダイアログから1つ登録物のIDを返すときに使用
            /// </summary>
            public UInt32PairList.Item MainEntityID {
                get {
                    // Prefers the first after-comparison entry, then the first before-comparison
                    // entry. When both lists are empty, a default-constructed Item is returned
                    // rather than null, so callers must tell that case apart by its contents.
                    if (afterEntityIDs.List.Count > 0) {
                        var item = afterEntityIDs.List[0];
                        GC.KeepAlive(this);
                        return item;
                    } else if (beforeEntityIDs.List.Count > 0) {
                        var item = beforeEntityIDs.List[0];
                        GC.KeepAlive(this);
                        return item;
                    }
                    GC.KeepAlive(this);
                    return new UInt32PairList.Item();
                }
            }
            /// <summary>
            /// 持っているリストの状態を調べて結果を返す
            /// </summary>
            public ComparisonTypes ComparisonType {
                get {
                    // Maps which lists are non-empty to the enum: both gives Both (the same value
                    // as Changed), only after gives After, only before gives Before, and neither
                    // gives None.
                    if (afterEntityIDs.List.Count > 0) {
                        if (beforeEntityIDs.List.Count > 0) {
                            GC.KeepAlive(this);
                            return ComparisonTypes.Both;
                        }
                        return ComparisonTypes.After;
                    } else if (beforeEntityIDs.List.Count > 0) {
                        GC.KeepAlive(this);
                        return ComparisonTypes.Before;
                    }
                    return ComparisonTypes.None;
                }
            }

            /// <summary>
            /// 型変換用
            /// </summary>
            /// <param name="item">型変換元</param>
            public void Set(SearchItem item) {
                // Copies only the fields inherited from SearchItem. The guid and both ID lists are
                // left as they are, so on a newly constructed item the lists stay empty and
                // ComparisonType stays None until IDs are added.
                ExternalID = item.ExternalID;
                ID = item.ID;
                Name1 = item.Name1;
                Name2 = item.Name2;
                EntityName = item.EntityName;
                LayerName = item.LayerName;
                PurposeName = item.PurposeName;
                PartsCode = item.PartsCode;
                BaseFloorName = item.BaseFloorName;
                PositionText = item.PositionText;
                Property1 = item.Property1;
                Property2 = item.Property2;
                ContentText = item.ContentText;
                BasePoint = item.BasePoint;
                Box = item.Box;
            }

            /// <summary>
            /// 比較前、比較後の登録物ID一覧を返す
            /// </summary>
            public UInt32CollectionDictionary GetAllEntityIDs() {
                // Puts the before-comparison pairs in first and the after-comparison pairs second,
                // all into one new dictionary. How a key present in both lists ends up stored
                // depends on UInt32CollectionDictionary.Add.
                UInt32CollectionDictionary ret = new UInt32CollectionDictionary();
                foreach (var item in beforeEntityIDs.List) {
                    ret.Add(item.Key, item.Value);
                }
                foreach (var item in afterEntityIDs.List) {
                    ret.Add(item.Key, item.Value);
                }
                GC.KeepAlive(this);
                return ret;
            }

            /// <summary>
            /// 図面比較の1アイデムが持っている比較前、比較後のデーターの状態
            /// </summary>
            public enum ComparisonTypes {
                /// <summary>
                /// IDなし
                /// </summary>
                None,
                /// <summary>
                /// 比較前のみ、意味ある場合は描画対象
                /// </summary>
                Before,
                /// <summary>
                /// 比較後のみ、意味ある場合は描画対象
                /// </summary>
                After,
                /// <summary>
                /// 両方持っている、大きさ変更系
                /// </summary>
                Both,
                /// <summary>
                /// 変更行(Both の別名)
                /// </summary>
                Changed = Both
            }

        }

        /// <summary>
        /// 鉄骨スリーブ チェック専用SearchItem
        /// </summary>
        public class SearchItemOfSleeveCheck : SearchItem {
            /// <summary> 梁貫通口範囲登録物ID </summary>
            List<EntityKey> beamPenetrationAreaIDs;
            /// <summary> 梁登録物ID　複数の梁とスリーブがかぶることもある </summary>
            List<EntityKey> beamIDs;
            /// <summary> 柱登録物ID </summary>
            List<EntityKey> pillarIDs;
            /// <summary> スリーブ登録物ID </summary>
            List<EntityKey> sleeveIDs;
            /// <summary> 梁位置チェック近傍判定用梁削除後近傍登録物ID</summary>
            List<EntityKey> nearEntIDs;
            /// <summary> ビューポートバーの向き</summary>
            Point viewportBarNormal;
            /// <summary> ビューポートバーの向き</summary>
            Point viewportBarVector;
            /// <summary> ルート情報テキストを作成するアイテム群</summary>
            List<RubberCreateItemOfRouteInfomationText> rubberRouteInfomationTexts;
            /// <summary> スリーブ外径線を作成するアイテム群</summary>
            List<RubberCreateItemOfMeasure> rubberMeasures;
            /// <summary> 貫通口範囲作成判定に使用する梁外形Box群</summary>
            List<Box> beamBaseBoxs;
            /// <summary> 確認結果 NG かどうか</summary>
            bool ng;
            /// <summary> リストの中から、確認済／未確認で絞り込みする際に使用する</summary>
            bool comfirmed;
            /// <summary> リストの中から、梁／柱などで絞り込みする際に使用する種別</summary>
            FilterTypes filterType;
            /// <summary> リストの中から、アイコン生成ルート情報テキストとスリーブ外径線を作成する</summary>
            bool updaterRbberCreateItemsInIdle;
            /// <summary>
            /// Only filterType is initialised here. Every ID list and rubber list stays null until
            /// it is assigned or first added to, which is why each reader below checks for null.
            /// </summary>
            public SearchItemOfSleeveCheck() {
                filterType = FilterTypes.None;
            }
            /// <summary> 表示対象の登録物ID一覧 </summary>
            public List<EntityKey> DispEntityIDs {
                get {
                    // Builds a new list on each get by joining the non-null lists in a fixed
                    // order: penetration areas, beams, pillars, sleeves, near entities. Duplicates
                    // across lists are kept, and changing the returned list does not change the
                    // fields.
                    List<EntityKey> ret = new List<EntityKey>();
                    if (beamPenetrationAreaIDs != null && beamPenetrationAreaIDs.Count > 0) {
                        ret.AddRange(beamPenetrationAreaIDs);
                    }
                    if (beamIDs != null && beamIDs.Count > 0) {
                        ret.AddRange(beamIDs);
                    }
                    if (pillarIDs != null && pillarIDs.Count > 0) {
                        ret.AddRange(pillarIDs);
                    }
                    if (sleeveIDs != null && sleeveIDs.Count > 0) {
                        ret.AddRange(sleeveIDs);
                    }
                    if (nearEntIDs != null && nearEntIDs.Count > 0) {
                        ret.AddRange(nearEntIDs);
                    }
                    GC.KeepAlive(this);
                    return ret;
                }
            }
            /// <summary> 梁貫通口範囲登録物ID </summary>
            public List<EntityKey> BeamPenetrationAreaIDs {
                // Setters here store the caller's list reference itself, so later changes to that
                // list show up through DispEntityIDs.
                get { return beamPenetrationAreaIDs; }
                set { beamPenetrationAreaIDs = value; }
            }
            /// <summary> 梁登録物ID　複数の梁とスリーブがかぶることもある </summary>
            public List<EntityKey> BeamIDs {
                get { return beamIDs; }
                set { beamIDs = value; }
            }
            /// <summary> 柱登録物ID </summary>
            public List<EntityKey> PillarIDs {
                get { return pillarIDs; }
                set { pillarIDs = value; }
            }
            /// <summary> スリーブ登録物ID </summary>
            public List<EntityKey> SleeveIDs {
                get { return sleeveIDs; }
                set { sleeveIDs = value; }
            }
            /// <summary> 梁位置チェック近傍判定用梁削除後近傍登録物ID</summary>
            public List<EntityKey> NearEntIDs {
                get { return nearEntIDs; }
                set { nearEntIDs = value; }
            }
            /// <summary> 確認結果 NG かどうか </summary>
            public bool Ng {
                get { return ng; }
                set { ng = value; }
            }
            /// <summary> リストの中から、確認済／未確認で絞り込みする際に使用する </summary>
            public bool Comfirmed {
                get { return comfirmed; }
                set { comfirmed = value; }
            }
            /// <summary> リストの中から、梁／柱などで絞り込みする際に使用する種別　</summary>
            public FilterTypes FilterType {
                get { return filterType; }
                set { filterType = value; }
            }
            /// <summary> スリーブ位置確認で繰り返し実施する必要がある判定用</summary>
            public bool IsCreate {
                get {
                    // True means the rubber items must be built. The idle-update flag forces true.
                    // Otherwise any existing route-info text or measure item means they are
                    // already built, and true comes back only when both lists are null or empty,
                    // so clearing both lists makes this true again.
                    if (updaterRbberCreateItemsInIdle) {
                        return true;
                    }
                    if (rubberRouteInfomationTexts != null && rubberRouteInfomationTexts.Count > 0) {
                        GC.KeepAlive(this);
                        return false;
                    }
                    if (rubberMeasures != null && rubberMeasures.Count > 0) {
                        GC.KeepAlive(this);
                        return false;
                    }
                    return true;
                }
            }
            public bool IsBeam {
                get {
                    // Only the four General3D values count as non-beam. None, every Beam value and
                    // AreaDivisionFloorFilter all give true, so an item whose filter key was never
                    // set is treated as a beam item.
                    switch (filterType) {
                    case FilterTypes.General3DUnconfirmed:
                    case FilterTypes.General3DComfirmed:
                    case FilterTypes.General3DUnconfirmedNg:
                    case FilterTypes.General3DComfirmedNg:
                        return false;
                    }
                    return true;
                }
            }
            /// <summary> アイコン生成ルート情報テキストとスリーブ外径線を作成する </summary>
            public bool UpdaterRbberCreateItemsInIdle {
                get { return updaterRbberCreateItemsInIdle; }
                set { updaterRbberCreateItemsInIdle = value; }
            }

            /// <summary> ビューポートバーの向き</summary>
            public Point ViewportBarNormal {
                get { return viewportBarNormal; }
                set { viewportBarNormal = value; }
            }

            /// <summary> ビューポートバーの向き</summary>
            public Point ViewportBarVector {
                get { return viewportBarVector; }
                set { viewportBarVector = value; }
            }

            /// <summary> 鉄骨引き出し線作成用の引き出し線の線分群</summary>
            public RubberCreateItemOfMeasure get_Measure(int no) {
                // Precondition: rubberMeasures has been created by AddRubberMeasures and no lies
                // in 0..MeasureCount−1; otherwise the list access throws.
                var ret = rubberMeasures[no];
                GC.KeepAlive(this);
                return ret;
            }

            public int MeasureCount {
                get {
                    // Returns 0 while the list has never been created, so callers can loop up to
                    // this count without a null check.
                    var ret = rubberMeasures == null ? 0 : rubberMeasures.Count;
                    GC.KeepAlive(this);
                    return ret;
                }
            }

            /// <summary> 鉄骨引き出し用のルート情報ラベルを作成するテキスト</summary>
            public RubberCreateItemOfRouteInfomationText get_RouteInfomationText(int no) {
                // Delegates to the indexer, so both access paths share the same index range as
                // RouteInfomationTextCount.
                return this[no];
            }

            /// <summary>
            /// IndexerName renames the indexer's underlying property to RouteInfomationTextItem in
            /// metadata; C# callers still write item[no].
            /// </summary>
            [System.Runtime.CompilerServices.IndexerName("RouteInfomationTextItem")]
            public RubberCreateItemOfRouteInfomationText this[int no] {
                get {
                    var ret = rubberRouteInfomationTexts[no];
                    GC.KeepAlive(this);
                    return ret;
                }
            }

            public int RouteInfomationTextCount {
                get {
                    // Returns 0 while rubberRouteInfomationTexts is null. The valid index range
                    // for the indexer is 0..count−1.
                    var ret = rubberRouteInfomationTexts == null ? 0 : rubberRouteInfomationTexts.Count;
                    GC.KeepAlive(this);
                    return ret;
                }
            }

            /// <summary> 梁貫通口範囲作成判定に使用する梁外形Box群 </summary>
            public List<Box> BeamBaseBoxs {
                get { return beamBaseBoxs; }
                set { beamBaseBoxs = value; }
            }
            /// <summary>
            /// 型変換用
            /// </summary>
            /// <param name="item"></param>
            public void Set(SearchItem item) {
                // Copies only the inherited SearchItem fields; ID lists, flags, filter key and
                // rubber items are untouched.
                ExternalID = item.ExternalID;
                ID = item.ID;
                Name1 = item.Name1;
                Name2 = item.Name2;
                EntityName = item.EntityName;
                LayerName = item.LayerName;
                PurposeName = item.PurposeName;
                PartsCode = item.PartsCode;
                BaseFloorName = item.BaseFloorName;
                PositionText = item.PositionText;
                Property1 = item.Property1;
                Property2 = item.Property2;
                ContentText = item.ContentText;
                BasePoint = item.BasePoint;
                Box = item.Box;
            }
            /// <summary>
            /// ルート情報テキストを作成するアイテムを追加
            /// </summary>
            public void AddRubberRouteInfomationTexts(List<RubberCreateItemOfRouteInfomationText> item) {
                // The list is created on first add. This overload appends every element of the
                // argument in order, and List.AddRange throws on a null argument.
                if (rubberRouteInfomationTexts == null) {
                    rubberRouteInfomationTexts = new List<RubberCreateItemOfRouteInfomationText>();
                }
                rubberRouteInfomationTexts.AddRange(item);
                GC.KeepAlive(this);
            }
            /// <summary>
            /// ルート情報テキストを作成するアイテムを追加
            /// </summary>
            public void AddRubberRouteInfomationTexts(RubberCreateItemOfRouteInfomationText item) {
                // Single-item overload with the same lazy creation of the list.
                if (rubberRouteInfomationTexts == null) {
                    rubberRouteInfomationTexts = new List<RubberCreateItemOfRouteInfomationText>();
                }
                rubberRouteInfomationTexts.Add(item);
                GC.KeepAlive(this);
            }
            /// <summary>
            /// ルート情報テキストを作成するアイテムを削除
            /// </summary>
            public void ClearRubberRouteInfomationTexts() {
                // Empties the list but keeps the instance, so later adds reuse it. If the measure
                // list is also empty, IsCreate turns true again.
                if (rubberRouteInfomationTexts != null) {
                    rubberRouteInfomationTexts.Clear();
                }
                GC.KeepAlive(this);
            }
            /// <summary>
            /// スリーブ外径線を作成するアイテムを追加
            /// </summary>
            public void AddRubberMeasures(List<RubberCreateItemOfMeasure> items) {
                // Lazy creation on first add, as for the route-info texts; the items are appended
                // after any already held.
                if (rubberMeasures == null) {
                    rubberMeasures = new List<RubberCreateItemOfMeasure>();
                }
                rubberMeasures.AddRange(items);
                GC.KeepAlive(this);
            }
            /// <summary>
            /// スリーブ外径線を作成するアイテムを追加
            /// </summary>
            public void AddRubberMeasures(RubberCreateItemOfMeasure item) {
                if (rubberMeasures == null) {
                    rubberMeasures = new List<RubberCreateItemOfMeasure>();
                }
                rubberMeasures.Add(item);
                GC.KeepAlive(this);
            }
            /// <summary>
            /// スリーブ外径線を作成するアイテムを削除
            /// </summary>
            public void ClearRubberMeasures() {
                // Keeps the emptied instance; together with an empty route-info list this makes
                // IsCreate true.
                if (rubberMeasures != null) {
                    rubberMeasures.Clear();
                }
                GC.KeepAlive(this);
            }
            /// <summary>
            /// 作成対象一覧にexternalIDが含まれるか
            /// </summary>
            public bool ContainsDispEntityExternalID(uint externalID) {
                // Scans a freshly built DispEntityIDs list and returns on the first entry whose
                // ExternalID equals the argument.
                var list = DispEntityIDs;
                for (int i = 0; i < list.Count; i++) {
                    if (list[i].ExternalID == externalID) {
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            /// <summary>
            /// 作成対象一覧に指定した登録物IDが含まれるか
            /// </summary>
            public bool ContainsDispEntityIDs(UInt32Collection ids) {
                if (ids != null && ids.Count > 0) {
                    // Only entries with ExternalID 0 are compared, by their EntityID against ids;
                    // entries that carry an ExternalID are skipped. A null or empty ids returns
                    // false without building the list.
                    var list = DispEntityIDs;
                    for (int i = 0; i < list.Count; i++) {
                        if (list[i].ExternalID == 0) {    // ExternalIDで判断できる場合はそちらを使用する
                            if (ids.Contains(list[i].EntityID)) {
                                return true;
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            /// <summary>
            /// カメラを引いて、対象範囲を確認できるような限界地を計算する 
            /// </summary>
            public PointArray GetPointsIncludeFitRange() {
                PointArray ret = new PointArray();

                // Appends the fit points of every measure item first and then those of every
                // route-info text item, each text item receiving viewportBarVector. Null lists are
                // skipped, so an item with no rubber items yields an empty array.
                if (rubberMeasures != null) {
                    for (int i = 0; i < rubberMeasures.Count; i++) {
                        ret.Add(this.rubberMeasures[i].GetPointsIncludeFitRange());
                    }
                }
                if (rubberRouteInfomationTexts != null) {
                    for (int i = 0; i < rubberRouteInfomationTexts.Count; i++) {
                        var pt = this.viewportBarVector;
                        ret.Add(this.rubberRouteInfomationTexts[i].GetPointsIncludeFitRange(pt));
                    }
                }
                GC.KeepAlive(this);
                return ret;
            }
            /// <summary>
            /// スリーブ位置確認関連データの種別をSetState()の値から確定して、アイテム一覧をリスト表示時のフィルタで参照する
            /// </summary>
            public void SetFilterKey(bool isBeam) {
                // Three flags select one of eight values. isBeam picks Beam or General3D,
                // comfirmed picks Comfirmed or Unconfirmed, and ng adds the Ng suffix. For
                // example, isBeam false, comfirmed true and ng false gives General3DComfirmed. The
                // key is a snapshot: it is not refreshed when Comfirmed or Ng change later.
                if (isBeam) {
                    if (comfirmed) {
                        if (ng) {
                            filterType = FilterTypes.BeamComfirmedNg;
                        } else {
                            filterType = FilterTypes.BeamComfirmed;
                        }
                    } else {
                        if (ng) {
                            filterType = FilterTypes.BeamUnconfirmedNg;
                        } else {
                            filterType = FilterTypes.BeamUnconfirmed;
                        }
                    }
                } else {
                    if (comfirmed) {
                        if (ng) {
                            filterType = FilterTypes.General3DComfirmedNg;
                        } else {
                            filterType = FilterTypes.General3DComfirmed;
                        }
                    } else {
                        if (ng) {
                            filterType = FilterTypes.General3DUnconfirmedNg;
                        } else {
                            filterType = FilterTypes.General3DUnconfirmed;
                        }
                    }
                }
            }

            /// <summary>
            /// 変換したアイテムをリスト表示時のフィルタで参照する
            /// </summary>
            public void SetFilterKey() {
                // Keeps the current beam or General3D side, read back through IsBeam from the
                // existing filterType, and refreshes only the confirmed/NG part. An item still at
                // None or AreaDivisionFloorFilter therefore ends up on the Beam side.
                SetFilterKey(this.IsBeam);
            }

            /// <summary>
            /// 状態の種類
            /// </summary>
            public enum FilterTypes {
                /// <summary>
                /// None is the value the constructor sets, and IsBeam treats it as a beam item.
                /// </summary>
                None,
                /// <summary> 梁タブ OK未確認 </summary>
                BeamUnconfirmed,
                /// <summary> 梁タブ OK確認済み </summary>
                BeamComfirmed,
                /// <summary> 一般3Dタブ OK未確認 </summary>
                General3DUnconfirmed,
                /// <summary> 一般3Dタブ OK確認済 </summary>
                General3DComfirmed,

                /// <summary> 梁タブ NG未確認 </summary>
                BeamUnconfirmedNg,
                /// <summary> 梁タブ NG確認済 </summary>
                BeamComfirmedNg,
                /// <summary> 一般3Dタブ NG未確認 </summary>
                General3DUnconfirmedNg,
                /// <summary> 一般3Dタブ NG確認済 </summary>
                General3DComfirmedNg,
                /// <summary> 地域区分・面・階のフィルタ </summary>
                AreaDivisionFloorFilter
            }
        }

        /// <summary>
        /// 防火区画貫通確認専用SearchItem
        /// </summary>
        public class SearchItemOfFireCompartmentCheck : SearchItem {
            /// <summary> 確認結果 NG かどうか</summary>
            private bool ng;
            /// <summary> リストの中から、確認済／未確認で絞り込みする際に使用する</summary>
            private bool comfirmed;
            /// <summary> リストの中から、梁／柱などで絞り込みする際に使用する種別</summary>
            private FilterTypes filterType;
            /// <summary> 貫通位置ポイント　描画アイコン表示してあれば貫通位置なので貫通調書で使用 </summary>
            private Point crossPoint;
            /// <summary> リストの中から、アイコン生成ルート情報ラベルとスリーブ外径線を作成する</summary>
            bool updaterRbberCreateItemsInIdle;
            /// <summary> 貫通位置と図面枠が繋がっているか </summary>
            bool isCreate;
            /// <summary> 外観側からのチェックかどうか </summary>
            bool isExternalCheck;

            /// <summary> 防火区画外観登録物ID </summary>
            public EntityKey FireCompartmentID;
            /// <summary> 貫通登録物ID </summary>
            public EntityKey CrossEntityID;
            /// <summary> 防火区画貫通口登録物IDプログラムで追加したもの　柱梁位置明示の貫通線が対象</summary>
            public EntityKey CrossFireCompartmentPartsID;
            /// <summary> 防火区画貫通口登録物IDプログラムで追加したもの。ただし、Routeの情報は持たない</summary>
            public EntityKey CrossEntityIDForNotRoute;
            /// <summary>
            /// Only filterType is initialised; the four EntityKey fields are public and are
            /// assigned directly by callers.
            /// </summary>
            public SearchItemOfFireCompartmentCheck() {
                filterType = FilterTypes.None;
            }

            /// <summary> 防火区画貫通確認で複数関係する登録物ID </summary>
            public List<EntityKey> DispEntityIDs {
                get {
                    // Always returns exactly three entries, in the order fire compartment,
                    // crossing entity, crossing parts, whether or not each key has been assigned.
                    // CrossEntityIDForNotRoute is not included.
                    var ret = new List<EntityKey>();
                    ret.Add(FireCompartmentID);
                    ret.Add(CrossEntityID);
                    ret.Add(CrossFireCompartmentPartsID);
                    GC.KeepAlive(this);
                    return ret;
                }
            }

            /// <summary>
            /// 確認結果 NG かどうか 
            /// </summary>
            public bool Ng {
                get { return ng; }
                set { ng = value; }
            }
            /// <summary> リストの中から、確認済／未確認で絞り込みする際に使用する </summary>
            public bool Comfirmed {
                get { return comfirmed; }
                set { comfirmed = value; }
            }
            /// <summary> リストの中から、貫通／外観などで絞り込みする際に使用する種別　</summary>
            public FilterTypes FilterType {
                get { return filterType; }
                set { filterType = value; }
            }
            /// <summary> アイコン生成ルート情報テキストとスリーブ外径線を作成する </summary>
            public bool UpdaterRbberCreateItemsInIdle {
                get { return updaterRbberCreateItemsInIdle; }
                set { updaterRbberCreateItemsInIdle = value; }
            }
            /// <summary> 貫通位置ポイント　描画アイコン表示してあれば貫通位置なので貫通調書で使用 </summary>
            public Point CrossPoint {
                get { return crossPoint; }
                set { crossPoint = value; }
            }
            /// <summary>
            /// 外観側からのチェックかどうか
            /// </summary>
            public bool IsExternalCheck {
                get { return isExternalCheck; }
                set { isExternalCheck = value; }
            }
            /// <summary>
            /// 防火区画関連表示アイテム作るか
            /// </summary>
            public bool IsCreate {
                // Unlike the sleeve item's computed IsCreate, this is a plain stored flag that
                // callers set.
                get { return isCreate; }
                set { isCreate = value; }
            }
            /// <summary>
            /// 型変換用
            /// </summary>
            /// <param name="item"></param>
            public void Set(SearchItem item) {
                // Copies only the inherited SearchItem fields; the keys, flags, cross point and
                // filter key are untouched.
                ExternalID = item.ExternalID;
                ID = item.ID;
                Name1 = item.Name1;
                Name2 = item.Name2;
                EntityName = item.EntityName;
                LayerName = item.LayerName;
                PurposeName = item.PurposeName;
                PartsCode = item.PartsCode;
                BaseFloorName = item.BaseFloorName;
                PositionText = item.PositionText;
                Property1 = item.Property1;
                Property2 = item.Property2;
                ContentText = item.ContentText;
                BasePoint = item.BasePoint;
                Box = item.Box;
            }

            /// <summary>
            /// 作成対象一覧にexternalIDが含まれるか
            /// </summary>
            public bool ContainsDispEntityExternalID(uint externalID) {
                // Same first-match scan as the sleeve version, but over the three keys of
                // DispEntityIDs.
                var list = DispEntityIDs;
                for (int i = 0; i < list.Count; i++) {
                    if (list[i].ExternalID == externalID) {
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            /// <summary>
            /// 作成対象一覧に指定した登録物IDが含まれるか
            /// </summary>
            public bool ContainsDispEntityIDs(UInt32Collection ids) {
                if (ids != null && ids.Count > 0) {
                    // As in the sleeve version, EntityID is compared only for keys whose
                    // ExternalID is 0, and a null or empty ids gives false.
                    var list = DispEntityIDs;
                    for (int i = 0; i < list.Count; i++) {
                        if (list[i].ExternalID == 0) {    // ExternalIDで判断できる場合はそちらを使用する
                            if (ids.Contains(list[i].EntityID)) {
                                return true;
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            /// <summary>
            /// スリーブ位置確認関連データの種別をSetState()の値から確定して、アイテム一覧をリスト表示時のフィルタで参照する
            /// </summary>
            public void SetFilterKey() {
                // Two flags give four values; for example, comfirmed false and ng true gives
                // PenetrationUnconfirmedNg. There is no beam/General3D split here, and Comfirmed
                // and Ng must already hold their final values.
                if (comfirmed) {
                    if (ng) {
                        filterType = FilterTypes.PenetrationComfirmedNg;
                    } else {
                        filterType = FilterTypes.PenetrationComfirmed;
                    }
                } else {
                    if (ng) {
                        filterType = FilterTypes.PenetrationUnconfirmedNg;
                    } else {
                        filterType = FilterTypes.PenetrationUnconfirmed;
                    }
                }
            }
            /// <summary>
            /// 状態の種類
            /// </summary>
            public enum FilterTypes {
                None,
                /// <summary> 貫通タブ OK未確認 </summary>
                PenetrationUnconfirmed,
                /// <summary> 貫通タブ OK確認済 </summary>
                PenetrationComfirmed,
                /// <summary> 貫通タブ NG未確認 </summary>
                PenetrationUnconfirmedNg,
                /// <summary> 貫通タブ NG確認済 </summary>
                PenetrationComfirmedNg,
                /// <summary>
                /// The explicit 5 is the value right after the four penetration states, with None
                /// at 0.
                /// </summary>
                AreaDivisionFloorFilter = 5,
            }
        }

        /// <summary>
        /// 機器コネクトチェック対象 専用SearchInfo
        /// </summary>
        public class SearchItemOfConnectInspect : SearchItem {
            /// <summary> チェック対象のポート接続先 機器外部ID </summary>
            public uint ConnectTargetExternalID;
            /// <summary> チェック対象のポート接続先 登録物ID </summary>
            public uint ConnectTargetID;
            /// <summary> チェック対象のポート番号 </summary>
            public short PortNo;
            /// <summary> チェック対象のポート接続先 ポート番号 </summary>
            public short ConnectTargetPortNo;
            /// <summary> エラー情報ビット </summary>
            public ConnectError Error;
            /// <summary>
            /// 接続ポートあるかどうか
            /// </summary>
            public bool Connected {
                get {
                    // Only ConnectTargetID decides this: any non-zero ID counts as connected, and
                    // ConnectTargetExternalID and the port numbers are not consulted.
                    return ConnectTargetID != 0U;
                }
            }

            /// <summary>
            /// 状態の種類
            /// </summary>
            [Flags]
            public enum ConnectError : ushort {
                /// <summary> エラーなし </summary>
                None = 0,
                /// <summary> 用途 </summary>
                Purpose = 0x0001,
                /// <summary> 品コードサブ </summary>
                PartsSubSet = 0x0002,
                /// <summary> 位置 </summary>
                Position = 0x0004,
                /// <summary> サイズ </summary>
                Size = 0x0008,
                /// <summary> 代用品 </summary>
                Proxy = 0x0010,
                /// <summary> 配管数違う </summary>
                CellDepth = 0x0100,
                /// <summary> その他 </summary>
                Other = 0x4000
            }
        }
    }
}
