/*
 * Models a pipe packing or a weld bead as a short cylinder sitting between two chained pipe ends,
 * centred on the parts alignment point. Its only own state is the data list, whose first entry is
 * the width along the pipe axis; the entity type name decides whether the piece behaves as a
 * packing or a weld. SetChainedItem places the two ends half a width on either side of the
 * alignment point, and GetPrimitives, the indexer and CreateSearchPoints then read items[1] for
 * axis, radius and circumferential positions. GetParameter, SetParameter, Read, Write and
 * GetAggregateData expose the width, size and name to property grids, files and quantity reports.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Primitives.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// パッキンのクラスです
    /// </summary>
    [Serializable]
    public class Packing : DuctParts
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Packing()
            : base()
        {
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 図形リストの要素を取得する。
        /// 範囲外の場合は null を返します
        /// </summary>
        public override object get_Data(int no)
        {
            // Bounds check so callers such as Width get null instead of an exception for a
            // negative index or an empty list.
            if ((no >= 0) && (no < data.Count))
            {
                return data[no];
            }

            return null;
        }

        /// <summary>
        /// 図形リストの要素を設定する
        /// </summary>
        public override void set_Data(int no, object value)
        {
            // An out-of-range index is ignored silently, so nothing is backed up and the list
            // length never grows here.
            if ((no >= 0) && (no < data.Count))
            {
                //値が違う場合のみ、図形リストが変更できる
                if (data[no] != value)
                {
                    // Both operands are typed object, so the inequality above compares references;
                    // a newly boxed double equal in value still counts as different and causes a
                    // backup and replacement.
                    Backup();
                    data[no] = value;
                }
            }
        }


        /// <summary>
        /// 図形リストへのアクセサ
        /// </summary>
        public List<object> Data
        {
            get
            {
                return data;
            }
            set
            {
                // Backup runs before the whole list is swapped, so the previous list is saved even
                // when the new one holds the same values.
                Backup();
                data = value;
            }
        }

        /// <summary>
        /// 幅
        /// </summary>
        public double Width
        {
            get
            {
                // Returns 0.0 when the list is null or empty; a non-double first entry would make
                // the cast throw.
                if ((data != null) && (data.Count > 0))
                {
                    return (double)get_Data(0);
                }

                return 0.0;
            }
        }

        /// <summary>
        /// 半径
        /// </summary>
        public double Radius
        {
            get
            {
                // Default diameter of 100 is used when the 外径 property is absent or empty.
                double size = 100;

                //外径を取得
                string param = GetPropertyValue("外径");
                if (string.IsNullOrEmpty(param) == false)
                {
                    // A value such as "60.5" becomes 60.5 here, giving a radius of 30.25.
                    size = StringConvert.ToDouble(param);
                }

                // If the property parses to about zero, the first chained end's Value1 size is
                // used as the diameter instead.
                if (Calc.IsNearZero(size) && (items.Count > 0))
                {
                    size = items[1].Size.Value1;
                }

                // Diameter is halved: the default of 100 gives a radius of 50.
                return size * 0.5;
            }
        }


        /// <summary>
        /// 円周上の位置を取得する。
        /// 0度位置が基準点。
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OnLineCircumOfCenter")]
        public Point this[double onLineCircumOfCenter]
        {
            get
            {
                // Both chained ends must exist, because the axis and the reference direction come
                // from items[1].
                if ((items[1] != null) && (items[2] != null))
                {
                    // 円周上の位置を取得する。
                    double radius = Radius;
                    // Rotation about the pipe axis (items[1].Vector) by the requested angle; angle
                    // 0 leaves YVector unrotated, so that direction is the reference position.
                    Matrix mat = Matrix.RotationV(items[1].Vector, onLineCircumOfCenter);
                    // The rotated reference direction, scaled to the radius, gives an offset from
                    // the axis to the rim.
                    Point ret = items[1].YVector * mat * radius;
                    return BasePoint + ret;
                }
                // Without both ends, the plain base point is returned, so callers still get a
                // usable point.
                return base.BasePoint;
            }

        }

        /// <summary>
        /// 共通名称を取得する
        /// </summary>
        public string CommonName
        {
            get
            {
                // Unit-chart entities translate their origin type name, so they show the same name
                // as the real packing or weld.
                if (IsUnitChart())
                {
                    return GetPartsIDLanguageTranslateText(OriginEntityTypeName);
                }
                return GetPartsIDLanguageTranslateText(EntityTypeName);
            }
        }

        /// <summary>
        /// 内面パッキンの部材であるかを判定
        /// </summary>
        /// <returns>true:内面パッキンである false:内面パッキンでない</returns>
        public bool IsInnerPacking()
        {
            // 部材識別IDが設定されている場合は、部材識別IDより判定
            if ((PartsID != null) && PartsID.IsInnerPacking())
            {
                return true;
            }
            return false;
        }

        #region 形状定義

        /// <summary>
        /// 配管芯線のプリミティブを取得する。
        /// </summary>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <param name="extendS">延長距離(始点側)</param>
        /// <param name="extendE">延長距離(終点側)</param>
        /// <returns>配管芯線プリミティブ</returns>
        private Primitive GetPrimitivesPipeCenterline(Point s, Point e, double extendS, double extendE, short centerPenColor, short centerPenWidth, short centerPenPattern)
        {
            // Draws a line from s to e, stretched outward along its own direction by the two
            // extension distances.
            Line line = new Line();
            Point vector = (e - s).UnitVector();
            Point vectorS = vector * extendS;
            Point vectorE = vector * extendE;
            // For s=(0,0,0), e=(100,0,0) and extendS=10, the start moves to (-10,0,0); the end
            // moves the same way by extendE.
            line.Shape.S = s - vectorS;
            line.Shape.E = e + vectorE;
            line.PenColor = centerPenColor;
            line.PenWidth = centerPenWidth;
            line.PenPattern = centerPenPattern;

            // 流体中心線
            SetRouteCenterLineHLAttribute(line);
            return line;
        }


        #region 作図処理

        /// <summary>
        /// プリミティブ構造を出す為のメソッド
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <returns>図形プリミティブリストを返す</returns>
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // Both chained ends are needed for geometry; otherwise the question-mark primitives at
            // the end are returned.
            if (((get_ChainedItem(1) != null) && (get_ChainedItem(2) != null)))
            {
                //描画不要かの判定
                if (canSingleDepiction(drawingSurface))
                {
                    // A null result here means the single-line representation applies and this
                    // entity draws nothing itself.
                    return null;
                }

                //ローカル変数宣言
                short centerPenColor;
                short centerPenWidth;
                short centerPenPattern;
                ValleLia.Primitives.Primitives primitives = new ValleLia.Primitives.Primitives();
                // The width stored in data[0] becomes the cylinder depth; it must be a boxed
                // double or the cast throws.
                double length = (double)data[0];
                Cylinder cylinder = new Cylinder();
                cylinder.Depth = length;

                // Checks the item count before items[1] is read; without items, the parts
                // alignment info below supplies the orientation instead.
                if (items.Count > 0)
                {
                    //配置基準点から始点側へ半分戻した位置を中心にする
                    Point plus = items[1].Vector * (length * 0.5);

                    // The lower face is moved half the width back along the axis, so the cylinder
                    // straddles the alignment point: a width of 2 puts the lower face 1 behind and
                    // the upper face 1 ahead.
                    cylinder.ShapeOfLower.Center = PartsAlignmentInfo.Point - plus;
                    cylinder.ShapeOfLower.Normal = items[1].Vector;
                    cylinder.ShapeOfLower.Vector = items[1].Normal;
                }
                else
                {
                    //接続アイテムが無い場合

                    Point vector = PartsAlignmentInfo.Vector * (length * 0.5);
                    // Same centring rule as above, using the alignment vector and normal when no
                    // chained items exist.
                    cylinder.ShapeOfLower.Center = PartsAlignmentInfo.Point - vector;
                    cylinder.ShapeOfLower.Normal = PartsAlignmentInfo.Vector;
                    cylinder.ShapeOfLower.Vector = PartsAlignmentInfo.Normal;
                }

                // Radius comes from the 外径 property or the pipe size, as computed by the Radius
                // property.
                cylinder.ShapeOfLower.Radius = Radius;

                if (IsPacking())
                {
                    // Fill colour is applied only when the PaintPacking setting is on; the colour
                    // setting falls back to 1.
                    if (ValleLia.Application.Settings.GetBoolean("StaticSettings.Facility.PaintPacking", false))
                    {
                        cylinder.PenColor = ValleLia.Application.Settings.GetInt16("StaticSettings.Facility.PackingColor", 1);
                        cylinder.Paint = PaintFlags.ByPlanPaint;
                    }
                    // The key "Packing" is also what GetInsulationPrimitive checks before it
                    // recolours insulation.
                    primitives.Add("Packing", cylinder);
                }
                else
                {
                    // Every non-packing type, including welds and any other type name, is stored
                    // under the key "Weld".
                    primitives.Add("Weld", cylinder);
                }

                if (canSingleDepiction(drawingSurface) == false)
                {
                    // 配管作図時は、芯線を表記(直線設備の場合)
                    if ((drawingSurface.Type == DrawingSurfaceType.Plan) ||
                        (drawingSurface.Type == DrawingSurfaceType.Scheme))
                    {
                        // Centre-line pen attributes come from the database's pipe centre-line
                        // definition and are used only on plan and scheme surfaces.
                        centerPenWidth = this.Database.PipeCenterLine.PenWidth;
                        centerPenPattern = this.Database.PipeCenterLine.PenPattern;
                        centerPenColor = this.Database.PipeCenterLine.PenColor;
                        // The centre line runs exactly between the two chained end points, with no
                        // extension at either side.
                        primitives.Add("centerline", this.GetPrimitivesPipeCenterline(
                            get_ChainedItem(1).Point, // 配管始点
                            get_ChainedItem(2).Point, // 配管終点
                            0.0, // 始点側延長距離
                            0.0, // 終点側延長距離
                            centerPenColor, // 芯線色
                            centerPenWidth, // 芯線幅
                            centerPenPattern));// 芯線線種
                    }
                }

                // プリミティブリストを返す
                return primitives;
            }

            // Reached only when a chained end is missing; shows a placeholder shape instead of the
            // cylinder.
            return GetQuestionPrimitives(drawingSurface);
        }


        /// <summary>
        /// 断熱被覆のプリミティブを取得する
        /// </summary>
        /// <param name="key">プリミティブキー</param>
        /// <param name="prim">設備のプリミティブ</param>
        /// <param name="drawingSurface">描画面</param>
        /// <returns>プリミティブ</returns>
        public override Primitive GetInsulationPrimitive(string key, Primitive prim, IDrawingSurface drawingSurface)
        {
            // The base builds the insulation shape; after this, only the "Packing" primitive, with
            // PaintPacking enabled and a non-null result, is recoloured and filled to match this
            // entity, and AlwaysPaint is cleared.
            Primitive insulationPrimitive = base.GetInsulationPrimitive(key, prim, drawingSurface);

            // パッキンの場合のみ、色を変える
            if ((ValleLia.Application.Settings.GetBoolean("StaticSettings.Facility.PaintPacking", false) == true) &&
                (key == "Packing") &&
                (insulationPrimitive != null))
            {
                // 設備の色
                insulationPrimitive.SetPenColor(this.PenColor);

                // 塗り分け
                insulationPrimitive.Paint = this.Paint;

                // 常に塗り分けするかの設定(無効)
                insulationPrimitive.AlwaysPaint = false;
            }

            return insulationPrimitive;
        }
        #endregion

        /// <summary>
        /// チェインアイテム群を設定する
        /// </summary>
        /// <param name="chains">チェインアイテム群</param>
        public override void SetChainedItem(ChainedItems chains)
        {
            // Backup comes first because the chained item collection is replaced outright on the
            // next line.
            Backup();

            // 接続アイテム群を新規生成
            items = new ChainedItems();

            // 接続端点No.1のアイテムを生成する - 配管X方向
            ChainedItem item1 = MakeChainedItem(1, chains[1]);

            // 接続端点No.2のアイテムを生成する - 配管-X方向
            ChainedItem item2 = MakeChainedItem(2, chains[2]);

            // パッキンの接続アイテムが2個設定されている場合
            if ((item1 != null) && (item2 != null))
            {
                // For packings, flange connection types are made consistent across both ends
                // before the property values override the names.
                if (IsPacking())
                {
                    // パッキンの場合は
                    // 始点側のみフランジの場合、工法を合わせる
                    if (item1.IsFlangeConnectType() && (item2.IsFlangeConnectType() == false))
                    {
                        // Only the start end is flanged, so the end side takes over its connection
                        // type.
                        item2.SetConnectType(item1);
                    }

                    // 終点側のみフランジの場合、工法を合わせる
                    if ((item1.IsFlangeConnectType() == false) && item2.IsFlangeConnectType())
                    {
                        // The mirror case: only the end side is flanged, so the start side copies
                        // it.
                        item1.SetConnectType(item2);
                    }

                    // パッキンについている接合工法を反映
                    item1.ConnectTypeName = GetPropertyValue("接合工法タイプ①");
                    // The 接合工法タイプ① and ② property values replace the connection type names on the
                    // two ends, even after the alignment above.
                    item2.ConnectTypeName = GetPropertyValue("接合工法タイプ②");

                    // 法線方向が垂直である場合、変更する。
                    if (this.Normal.IsVertical(item1.Vector))
                    {
                        // Whenever the entity normal is perpendicular to an end's axis, that end's
                        // normal is replaced by the entity normal.
                        item1.Normal = this.Normal;
                    }
                    if (this.Normal.IsVertical(item2.Vector))
                    {
                        item2.Normal = this.Normal;
                    }
                }
                else if (IsWeld())
                {
                    // 溶接の場合は
                    // 始点側のみ溶接の場合、工法を合わせる
                    if (item1.IsWeldConnectType() && (item2.IsWeldConnectType() == false))
                    {
                        // Welds use the same one-sided propagation as packings, but test the weld
                        // connection type and leave names and normals unchanged.
                        item2.SetConnectType(item1);
                    }

                    // 終点側のみ溶接の場合、工法を合わせる
                    if ((item1.IsWeldConnectType() == false) && item2.IsWeldConnectType())
                    {
                        item1.SetConnectType(item2);
                    }
                }

                // 接続口種類を取得する   
                string sizeCategory = null;

                // 接続口種類1
                if (GetPartsSystemData("接続口種類" + ChainNumbers[0], ref sizeCategory) == false)
                {
                    // 無ければ、部材共通の接続口種類
                    sizeCategory = get_PartsSystemData("接続口種類");
                }

                // 接続口種類が配管系の場合
                if (string.IsNullOrEmpty(sizeCategory) == false)
                {
                    // Conversion happens only for pipe-type categories; a non-pipe category leaves
                    // both end sizes as they are.
                    if (Size.GetSizeType(sizeCategory) == SizeType.Pipe)
                    {
                        if ((item1.Size.Category != sizeCategory) && item1.Size.IsPipeType())
                        {
                            // The size is converted through the document size table into the
                            // target category, and then the category is relabelled to match.
                            item1.Size.Copy(item1.Size.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), sizeCategory));
                            item1.Size.Category = sizeCategory;
                        }

                        if ((item2.Size.Category != sizeCategory) && item2.Size.IsPipeType())
                        {

                            item2.Size.Copy(item2.Size.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), sizeCategory));
                            item2.Size.Category = sizeCategory;
                        }
                    }
                }

                // Forces both ends to the same Value1 size, so the packing never joins two
                // different diameters.
                item2.Size.Value1 = item1.Size.Value1;

                // 再設定
                item2.Point = item1.Point;

                // Each end is projected from the alignment point onto its own line, then pushed
                // half the width outward along its incoming chain vector.
                item1.Point = item1.Project(this.PartsAlignmentInfo.Point);
                // With a width of 2.0, each end ends up 1.0 from the alignment point and gets
                // Length 1.0.
                double l = (double)data[0] * 0.5;
                item1.Length = l;
                Point po = chains[1].Vector * l;
                item1.Point += po;
                items.Add(item1);

                // item2 first takes item1's position above; then its point becomes the projection
                // of the alignment point computed by item2.Project.
                item2.Point = item2.Project(this.PartsAlignmentInfo.Point);
                double le = (double)data[0] * 0.5;
                item2.Length = le;
                Point pos = chains[2].Vector * le;
                item2.Point += pos;
                // Items are added in chain order 1 then 2, which the items[1] lookups elsewhere
                // depend on.
                items.Add(item2);
            }
            else
            {
                // When either end can't be made, only a debug message is logged, and items stays
                // empty.
                ValleLia.Application.Message.Debug("Yamada", "パッキンのチェインアイテム設定がおかしい");
            }

        }


        /// <summary>
        /// 図形を算出した際のデータリストのデータの初期化
        /// </summary>
        public override void InitializeData()
        {
            // Only non-packing types get a default length; packings keep whatever width they
            // already have.
            if (IsPacking() == false)
            {
                // 溶接ビードの長さ
                double length = ValleLia.Application.Settings.GetDouble("StaticSettings.Facility.WeldLength", 2.0);

                // The Data setter calls Backup before the new list with the weld bead length
                // (default 2.0) replaces the old one.
                this.Data = GetDataList(new object[] { length });
            }
        }

        /// <summary>
        /// 単線表示の印を表示するかを判定する
        /// </summary>
        /// <returns>単線表示の印表示時 true を返す</returns>
        public override bool IsShowSingleMark()
        {
            return false;
        }

        /// <summary>
        /// 対象ﾃﾞｰﾀ初期化判定を行なう
        /// </summary>
        /// <param name="partsID">部材ID</param>
        /// <returns>true:初期化する false:初期化しない</returns>
        protected override bool IsInitializeData(PartsID partsID)
        {
            // Mirrors InitializeData: data is reinitialised only for non-packing types.
            if (IsPacking() == false)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 芯線表記するか判定
        /// </summary>
        /// <returns>true:直線部材設備芯線表記あり false:直線部材設備芯線表記なし</returns>
        public override bool IsShowCenterLine()
        {
            return true;
        }

        /// <summary>
        /// ﾀﾞｸﾄ用途設備かを判定する
        /// </summary>
        /// <returns>true:ﾀﾞｸﾄ用途設備 false:ﾀﾞｸﾄ用途設備ではない</returns>
        public override bool IsDuctPurpose()
        {
            return false;
        }

        /// <summary>
        /// 配管系用途設備かを判定する
        /// </summary>
        /// <returns>true:配管系用途設備 false:配管系用途設備ではない</returns>
        public override bool IsPipePurpose()
        {
            return true;
        }

        /// <summary>
        /// 口径記号を取得する
        /// </summary>
        /// <returns>口径に付ける記号（Aなど）</returns>
        public override string FormatedSizeUnit
        {
            get
            {
                return "A";
            }
        }

        /// <summary>
        /// プロパティ名から接続口番号を取得
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        /// <returns>接続口番号</returns>
        public override short GetConnectPointNo(string propertyName)
        {
            if (propertyName == "ChipConnectPoint1")
            {
                return 1;
            }

            if (propertyName == "ChipConnectPoint2")
            {
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// ツリー構造への更新指示フラグを判定する
        /// </summary>
        /// <param name="name">プロパティ名称</param>
        /// <returns>ツリー構造への更新指示フラグ</returns>
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            // ツリー構造への更新指示フラグ
            ContainerNode.WorkFlag flags = base.GetContainerNodeWorkFlag(name);

            // Any base flag other than unconditional remake is passed through unchanged.
            if (flags != ContainerNode.WorkFlag.RemakeUnconditional)
            {
                return flags;
            }

            // 関連情報の編集時
            if (name == "Width")
            {
                // 無条件で再作成
                flags = ContainerNode.WorkFlag.RemakeUnconditional;

            }
            else if (name == "PackingWidth")
            {
                // リビルド不要
                flags = ContainerNode.WorkFlag.None;

            }

            return flags;
        }

        /// <summary>
        /// プロパティ定義IDを設定する
        /// </summary>
        public override string EntityTypeName
        {
            set
            {
                // 既設定値を取得する
                string oldValue = EntityTypeName;

                // 既設定値と異なる場合
                base.EntityTypeName = value;
                // InitializeData runs only on a real change, and then only when there was no
                // previous type or the packing/non-packing kind flips; Packing to Weld resets the
                // width to the weld default.
                if (oldValue != EntityTypeName)
                {
                    // パッキン→溶接またはその逆の場合
                    if (string.IsNullOrEmpty(oldValue)
                        || (this.IsPacking(oldValue) != this.IsPacking(value)))
                    {
                        // Whether data is written depends on the new type: a change to a packing
                        // type writes nothing.
                        InitializeData();
                    }
                }
            }
        }

        /// <summary>
        /// 設備名を返す
        /// </summary>
        public override string EntityType
        {
            get { return EntityTypeName; }
        }

        /// <summary>
        /// ツールチップメッセージを取得する
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                return base.ToolTipMessage;
            }
        }

        /// <summary>
        /// ツールチップテキスト表示
        /// 操作クオートモードは名称を隠す
        /// </summary>
        public override bool HideAppellationInToolTipText
        {
            get
            {
                // The name is hidden in tooltips whenever the application is in plan mode.
                return ValleLia.Application.PlanMode;
            }
        }

        /// <summary>
        /// 仕様名称を返す
        /// </summary>
        public override string Appellation
        {
            get
            {
                // 口径不定設備かを判定
                if (UnfixedSize)
                {
                    // クオート作図時
                    return CommonName + " [" + UnfixedSizeText + "] " + Width + " mm";
                }
                // With a fixed size, the appellation built by the base class is used.
                return base.Appellation;
            }
        }

        /// <summary>
        /// ﾃﾞｰﾀﾍﾟｰｼﾞ情報ﾘｽﾄを取得するか判定
        /// </summary>
        public override bool EnableAggregate
        {
            get { return true; }
        }

        /// <summary>
        /// 集計ﾃﾞｰﾀを取得する。
        /// 設備単位の専用ﾃﾞｰﾀを返す際に 一つの設備で複数のﾃﾞｰﾀが必要な場合はｵｰﾊﾞｰﾗｲﾄﾞして下さい。
        /// </summary>
        /// <param name="arg">引数</param>
        /// <param name="aggregateFile">集計ファイル</param>
        /// <returns>集計用の専用ﾃﾞｰﾀ</returns>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            string groupKey = null;
            // Only the exact Packing and Weld type names map to a group key; other types such as
            // the unit-chart shape leave it null.
            if (EntityType == "Facility.Packing.Packing")
            {
                groupKey = "Packing";
            }
            else if (EntityType == "Facility.Packing.Weld")
            {
                groupKey = "Weld";
            }

            // Returns null when a report file is given that has no group for this type; a null
            // file means every group is accepted.
            if ((aggregateFile != null) && (aggregateFile.ContainsGroupKey(groupKey) == false))
            {
                return null;
            }

            // Each piece yields exactly one aggregate row.
            AggregateData[] dataList = new AggregateData[1];
            AggregateDataPipeDuct data = new AggregateDataPipeDuct();
            dataList[0] = data;

            data.GroupKey = groupKey;
            data.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);
            Layer layer = FindLayer(LayerID);
            string layerName = "";

            if (layer != null)
            {
                layerName = layer.Name;
            }

            data.Layer = layerName;

            if (EntityType == "Facility.Packing.Packing")
            {
                // Packings list their width in the item text; welds list only the name, and other
                // types leave Item unset.
                data.Item = CommonName + " " + Width + " mm";
            }
            else if (EntityType == "Facility.Packing.Weld")
            {
                data.Item = CommonName;
            }

            data.Floor = BaseFloorAggregate;

            Purpose purpose = GetPurpose();

            // A missing purpose fills the text columns with 未設定, the key with an empty string and
            // the order with 0.
            if (purpose == null)
            {
                data.SystemPurpose = "未設定";
            }
            else
            {

                data.SystemPurpose = purpose.DisplayPurposeType;
            }

            if (purpose == null)
            {
                data.Purpose = "未設定";
            }
            else
            {

                data.Purpose = purpose.Name;
            }

            if (purpose == null)
            {
                data.PurposeKey = "";
            }
            else
            {
                // The purpose key joins category and purpose type with a pipe character, for
                // example "Cat|Type".
                data.PurposeKey = purpose.Category + "|" + purpose.PurposeType;
            }

            if (purpose == null)
            {
                data.PurposeOrder = 0;
            }
            else
            {
                // The sort order comes from the application-wide purpose list, looked up by
                // category and purpose type.
                data.PurposeOrder = ValleLia.Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);
            }

            // 口径不定設備かを判定
            if (UnfixedSize)
            {
                data.Size = "[" + UnfixedSizeText + "]";
            }
            else
            {
                // The size text appends the "A" unit suffix to the parts item name.
                data.Size = PartsItemName + FormatedSizeUnit;
            }

            this.SetAggregateCustomPropertyZoneData(arg, data);

            data.FullID = this.PartsID.FullID;
            data.Insulation = this.GetAggregateInsulation();
            // Value is 1.0, so each packing or weld counts as one piece in the totals.
            data.Value = 1.0;

            return dataList;
        }

        /// <summary>
        /// クローン作成メソッド
        /// </summary>
        /// <returns>新規複製された設備が返される。</returns>
        public override DbEntity Clone()
        {
            Packing pack = new Packing();

            // Copy carries over the base state and gives the clone its own data list.
            pack.Copy(this);

            return pack;
        }

        /// <summary>
        /// 同じ設備の全プロパティをコピー
        /// </summary>
        /// <param name="sourceEntity">コピー対象の設備</param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);

            // パッキンの場合
            Packing source = sourceEntity as Packing;
            // Only for Packing sources: a fresh list holds the same element references, so later
            // set_Data calls on one copy don't touch the other.
            if (source != null)
            {
                // 参照しているのは、別のインスタンスにする
                data = new List<object>();
                foreach (object myData in source.data)
                {
                    data.Add(myData);
                }
            }
        }

        /// <summary>
        /// 属性定義の読込みメソッド
        /// </summary>
        /// <param name="reader">Dictionaryﾘｰﾀﾞｰ</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            // 初期化
            data = GetDataList(new object[] { 2.0 });

            double width = 0;
            // The stored Width replaces the default only when the reader finds it.
            if (reader.ReadDouble("Width", ref width)) // 幅
            {
                // 存在すれば上書きをする
                data[0] = width;
            }
        }

        /// <summary>
        /// 属性定義の書込みメソッド
        /// </summary>
        /// <param name="writer">Dictionaryﾗｲﾀｰ</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            // Nothing is written for an empty list or a null first entry, so Read falls back to
            // 2.0 on reload.
            if (data.Count > 0)
            {
                if (data[0] != null)
                {
                    double width = (double)data[0];
                    writer.WriteDouble("Width", width);
                }
            }
        }

        /// <summary>
        /// 指定した属性名のﾃﾞｰﾀを取得する
        /// </summary>
        /// <param name="name">属性名</param>
        /// <param name="value">属性値</param>
        /// <returns>属性のﾃﾞｰﾀが返される。取得されない場合は空白が返される</returns>
        public override bool GetParameter(string name, ref string value)
        {
            bool result;

            // FormatedSize is answered here, before the base class, but only when a PipeSize value
            // can be found.
            if (name == "FormatedSize")
            {
                string pipeSize = null;
                // This recursive call does not match FormatedSize or CommonName; it reaches the
                // PipeSize branch below unless the base class answers first.
                if (GetParameter("PipeSize", ref pipeSize))
                {
                    if (this.UnfixedSize)
                    {
                        // クオート作図時
                        value = CommonName + " [" + UnfixedSizeText + "] " + Width + " mm";
                    }
                    else
                    {
                        // With pipe size 50 and width 2, this gives "CommonName 50A 2 mm".
                        value = CommonName + " " + pipeSize + "A " + Width + " mm";
                    }
                    return true;
                }
            }

            if (name == "CommonName")
            {
                value = CommonName;
                return true;
            }

            // Every other name is offered to the base class first, so base properties take
            // priority over the width and size names below.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            result = false;

            if ((name == "Width") || (name == "PackingWidth") || (name == "WeldWidth"))
            {
                result = true;
                // All three width names read the same first data entry, formatted with the default
                // double ToString.
                value = ((double)get_Data(0)).ToString();
            }
            else if ((name == "PipeSize") || ValleLia.Application.SizeTable.ContainsPropertyName(name))
            {
                // Size-table property names and PipeSize are answered from connection ① unless the
                // size is unfixed.
                if (UnfixedSize)
                {
                    // クオート作図時
                    value = UnfixedSizeText;
                    return true;
                }

                // 接続口①から取得する。
                return GetParameter("接続口①", ref value);
            }
            else if (StringConvert.GetParameterName(name) == "MiddlePoint")
            {
                // 接続口間中間点
                double parameter = StringConvert.GetParameterBracketToDouble(name, 0);
                value = this[parameter].ToString();
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 指定した属性名に対して属性を設定する
        /// </summary>
        /// <param name="name">属性名</param>
        /// <param name="value">設定する属性値</param>
        /// <returns>属性が存在して、更新された時はtrueが返される。</returns>
        public override bool SetParameter(string name, string value)
        {
            // 基底クラスから
            if (base.SetParameter(name, value) == true)
            {
                // Base properties win; the width names are handled only when the base rejects the
                // name.
                return true;
            }

            bool result = false;

            if ((name == "Width") || (name == "WeldWidth"))
            {
                result = true;
                // Width and WeldWidth write the first data entry directly, through the
                // backup-aware set_Data.
                set_Data(0, StringConvert.ToDouble(value));
            }
            else if (name == "PackingWidth")
            {
                result = true;

                // PackingWidth is parsed once; how it is applied depends on whether a container
                // exists.
                double width = StringConvert.ToDouble(value);

                // パッキン設定から
                Container container = GetContainer();
                if (container != null)
                {
                    // Settings are set temporarily so PackingUpdateSingle applies this width to
                    // this packing alone; the two temporary flags are reset afterwards.
                    Settings.set_Double("Facility.CutlengthM.PackingWidth", width);
                    Settings.set_Boolean("Facility.CutlengthM.PackingIndependentPurpose", true);
                    Settings.set_Boolean("Facility.CutlengthM.UsePacking", true);
                    Settings.set_Boolean("Facility.CutlengthM.PackingFoeceWidth", true);
                    container.PackingUpdateSingle(this, false);
                    // Only the independent-purpose and force-width flags are turned off here; the
                    // width value and UsePacking stay as set.
                    Settings.set_Boolean("Facility.CutlengthM.PackingIndependentPurpose", false);
                    Settings.set_Boolean("Facility.CutlengthM.PackingFoeceWidth", false);
                }
                else
                {
                    // Without a container, the width is written directly to the data list.
                    set_Data(0, width);
                }
            }

            return result;
        }


        /// <summary>
        /// 指定したﾌﾟﾛﾊﾟﾃｨIDのﾌﾟﾛﾊﾟﾃｨﾘｽﾄを取得
        /// </summary>
        /// <param name="arg">ﾌﾟﾛﾊﾟﾃｨIDﾘｽﾄ取得引数</param>
        /// <returns>GetPropertyIDsArgに指定したﾌﾟﾛﾊﾟﾃｨIDに該当したﾌﾟﾛﾊﾟﾃｨIDﾘｽﾄ</returns>
        /// <remarks>
        /// 独自のプロパティを使用する設備は本メソッドを上書きしてください。
        /// </remarks>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Exactly one width property is added, chosen by packing, weld or other type; pipe
            // size is always added.
            StringCollection propertyList = base.GetPropertyIDs(arg);

            if (IsPacking())
            {
                propertyList.Add("Facility.PackingWidth");
            }
            else if (IsWeld())
            {
                propertyList.Add("Facility.WeldWidth");
            }
            else
            {
                propertyList.Add("Facility.Width");
            }

            propertyList.Add("Route.PipeSize");

            // External parts properties are merged into the list before it is returned.
            return UnionExternalPartsPropertyIDs(propertyList);
        }

        /// <summary>
        /// プロパティID別の設定値の状態判定を行う
        /// </summary>
        /// <param name="propertyID">プロパティID</param>
        /// <returns>設定値の状態</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            // The listed IDs change state only when the base reports None.
            PropertyState state = base.GetPropertyState(propertyID);

            // 基本プロパティ以外は、状態の判定を行って返す
            if (state == PropertyState.None)
            {
                //口径
                if (propertyID == "Route.PipeSize")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Facility.PackingWidth")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Facility.WeldWidth")
                {
                    state = PropertyState.Normal;
                }
                //製品用ナンバリング名称
                else if (propertyID == "Fabricate.NumberingUnitName")
                {
                    state = PropertyState.Normal;
                }
                //製品用ナンバリング番号
                else if (propertyID == "Fabricate.NumberingUnitNumber")
                {
                    state = PropertyState.Normal;
                }
                //製品用ナンバリングの一連名称
                else if (propertyID == "Fabricate.NumberingFabricateName")
                {
                    state = PropertyState.Normal;
                }
                //製品用ナンバリングの一連番号
                else if (propertyID == "Fabricate.NumberingFabricateNumber")
                {
                    state = PropertyState.Normal;
                }
                //部材用ナンバリング名称
                else if (propertyID == "Fabricate.NumberingIndividualName")
                {
                    state = PropertyState.Normal;
                }
                //部材用ナンバリング番号
                else if (propertyID == "Fabricate.NumberingIndividualNumber")
                {
                    state = PropertyState.Normal;
                }
            }

            // 外部部材の場合
            if ((state == PropertyState.Normal) && propertyID.StartsWith("Parts."))
            {
                // 外部部材プロパティの状態を取得
                state = GetExternalPartsPropertyState(propertyID, PropertyState.Normal);
            }

            // A Normal state on a "Parts." ID is refined through the external parts lookup before
            // it is returned.
            return state;
        }


        /// <summary>
        /// 検索ポイントコレクションを生成する。
        /// </summary>
        /// <param name="drawingSurface">対象の描画面</param>
        /// <returns>
        /// 検索ポイントコレクション
        /// </returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Snap points exist only on plan surfaces; every other surface gets null.
            if (drawingSurface.Type != DrawingSurfaceType.Plan)
            {
                return null;
            }
            SearchPoints sPoints = new SearchPoints();
            uint fluidKind = 0;
            short nodeNo = 0;

            // 属性 - 接続口①②
            foreach (ChainedItem item in items.Dictionary.Values)
            {
                // 検索ポイントコレクションを生成
                if (item.ConnectEnd == true)
                {
                    // Connected ends always get a snap point; open ends get one only when
                    // GetReplaceRouteEntity returns true.
                    sPoints.AddPoint("ChipConnectPoint" + item.No, item.Point, drawingSurface);
                }
                else
                {
                    // 配管系の場合
                    Point midPoint = default(Point);
                    if (GetReplaceRouteEntity(item.No, ref fluidKind, ref nodeNo, ref midPoint) == true)
                    {
                        sPoints.AddPoint("ChipConnectPoint" + item.No, item.Point, drawingSurface);
                    }
                }
            }

            // Packings also get two opposite rim points and the base point.
            if (IsPacking())
            {
                // 周方向の中間点の検索ポイントを生成
                double angle1;
                double angle2;
                // YVector is only the fallback; the non-null check below replaces it with a
                // screen-perpendicular direction.
                Point vertical = items[1].YVector;
                if (drawingSurface != null)
                {
                    // 芯線方向のベクトルを画面上の座標系に変換する
                    Point plus = items[1].Vector;

                    // The axis goes into screen space, where Vertical gives the on-screen
                    // perpendicular, which is mapped back to model space, so the rim points sit at
                    // the visible edges.
                    plus *= drawingSurface.TransformMatrix;

                    // 画面上で垂直な基準ベクトル
                    vertical = plus.Vertical();

                    // 本来の図形上のベクトルになるように戻す
                    vertical *= drawingSurface.TransformReverseMatrix;
                }

                Point vectorYp = items[1].YVector;
                // Measures, about the pipe axis, the angle from YVector to that
                // screen-perpendicular direction.
                angle1 = Plane.GetAngle(Point.Empty, items[1].Vector, vectorYp, vertical);
                angle1 = Angle.Revise360(angle1); // 0～359.99999999999994度で表示
                // The second point is opposite the first: an angle1 of 10 gives an angle2 of 190,
                // and 350 wraps to 170.
                angle2 = Angle.Revise360(angle1 + 180.0);

                // 周方向の角度を丸める
                angle1 = Calc.Round(angle1);
                // Both angles are rounded before use, so snap point names and positions come from
                // the same rounded values.
                angle2 = Calc.Round(angle2);

                // 円周上の位置
                Point p1 = this[angle1];
                // Each rim point's name encodes its angle, so the two points get distinct names.
                sPoints.AddPoint(PrmName.get_RidgeMiddlePoints(angle1), p1, drawingSurface);
                Point p2 = this[angle2];
                sPoints.AddPoint(PrmName.get_RidgeMiddlePoints(angle2), p2, drawingSurface);

                // 始点
                Point bp = BasePoint;
                // The base point is added as a third snap point for packings only.
                sPoints.AddPoint("BasePoint", bp, drawingSurface);
            }

            return sPoints;
        }

        #endregion 形状定義
        #endregion メソッド

        #region ToString
        /// <summary>
        /// 文字列変換
        /// </summary>
        /// <returns>設備名称</returns>
        public override string ToString()
        {
            // Returns the property definition ID, not the translated name.
            return EntityTypeName;
        }
        #endregion

        /// <summary>
        /// IFC要素クラスを取得する
        /// </summary>
        /// <param name="representationType">表現タイプ</param>
        /// <param name="schemaVersion">IFCバージョン</param>
        /// <returns>IFC要素クラス</returns>
        public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
        {
            // 単位表の場合
            if (this.IsUnitChart())
            {
                // Unit-chart entities export IFC as their origin type, so they map like the real
                // part.
                return base.GetIfcEntityClass(this.OriginEntityTypeName, representationType, schemaVersion);
            }

            // 実体ごとにIFCプロパティを出力
            return base.GetIfcEntityClass(representationType, schemaVersion);
        }

        #region エンティティのユーティリティメソッド

        /// <summary>
        /// パッキン設備かを判定する
        /// </summary>
        /// <param name="entityTypeName">プロパティ定義ID</param>
        /// <returns>true:パッキン設備 false:パッキン設備でない</returns>
        private bool IsPacking(string entityTypeName)
        {
            // Unlike the parameterless overload, the unit-chart shape name also counts as a
            // packing here; EntityTypeName uses this to detect a kind change.
            if ((entityTypeName == "Facility.Packing.Packing") ||
                (entityTypeName == "Facility.Packing.UnitChartShape"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// パッキン設備かを判定する
        /// </summary>
        /// <returns>true:パッキン設備 false:パッキン設備でない</returns>
        public bool IsPacking()
        {
            // 単位表の場合
            if (this.IsUnitChart())
            {
                // Unit charts compare their origin type, so a unit chart made from a packing
                // answers true.
                return OriginEntityTypeName == "Facility.Packing.Packing";
            }

            return EntityTypeName == "Facility.Packing.Packing";
        }

        /// <summary>
        /// 溶接設備かを判定する
        /// </summary>
        /// <returns>true:溶接設備 false:溶接設備でない</returns>
        public bool IsWeld()
        {
            // 単位表の場合
            if (this.IsUnitChart())
            {
                // Same unit-chart rule as IsPacking, applied to the weld type.
                return OriginEntityTypeName == "Facility.Packing.Weld";
            }

            return EntityTypeName == "Facility.Packing.Weld";
        }

        /// <summary>
        /// 組立サイズ伝票の文言作成
        /// </summary>
        /// <returns>組立サイズ伝票フォーマットの文言</returns>
        public override string GetFabricateSizeText()
        {
            string sizePP = "";
            GetParameter("接続口①", ref sizePP);
            // The suffix is always appended, so a failed lookup returns just "A".
            sizePP = sizePP + "A";
            return sizePP;
        }

        /// <summary>
        /// 接続している配管系設備のサイズ種類を取得する
        /// </summary>
        /// <returns>サイズ種類</returns>
        private string GetNearRouteSizeKind()
        {
            // 自分のコンテナを取得する
            ContainerNode ourNode = GetContainerNode();
            // Returns null when this entity has no container node.
            if (ourNode != null)
            {
                // 親側または枝側の配管系つなぎ設備を取得する
                ContainerNode connectNode = ourNode.GetRouteNodeOfParentSide();
                // The parent-side route node is preferred; branch 0 is tried only when there is
                // none.
                if (connectNode == null)
                {
                    connectNode = ourNode.GetRouteNodeOfBranchSide(0);
                    if (connectNode == null)
                    {
                        return null;
                    }
                }

                // 親側または枝側の配管系つなぎ設備の実体設備を取得する
                FacilityEntity entity = FindEntity(connectNode.ID) as FacilityEntity;
                if (entity != null)
                {
                    // サイズ種類
                    string sizeKind = entity.GetPropertyValue("サイズ種類");
                    // The connected entity's サイズ種類 property is returned as is, and may be empty.
                    return sizeKind;
                }
            }

            // Also reached when the node's ID resolves to no FacilityEntity.
            return null;
        }

        #endregion エンティティのユーティリティメソッド
    }
}
