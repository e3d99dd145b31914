/*
 * Models a light-gauge steel runner member as an entity that wraps one SteelOfCType solid. It
 * exposes the member's size, length, floor-relative heights, pen and hatch settings, named snap
 * points and clipped drawing output. Nearly every property reads or writes that wrapped solid, and
 * every setter calls Backup before it changes anything. The entity's Vector and YVector are the
 * solid's Normal and Vector negated, and its Normal is the solid's YVector. Named points and edge
 * lines, built from fixed indexes into the solid's Edges, feed GetParameter, CreateSearchPoints
 * and MeasureMove, so their names and index pairs must stay in step. Drawing, export and
 * hidden-line output go through GetPrimitives, which trims copies of the solid to the viewport
 * clip result.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using System;
using System.Collections.Specialized;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;
using Color = System.Drawing.Color;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// ランナー型
    /// </summary>
    [Serializable]
    public class LightGaugeSteelOfRunnerType :
        CommonEntity,
        IMove,
        IRotate,
        IScale,
        IReverse,
        ICreatePrimitiveList,
        IMeasure,
        IModifyOnAxis,
        IDeleteRange,
        IRoute,
        IRouteInfomation,
        IFrameRoute,
        IBaseFloorName,
        IStretch
    {
        /// <summary>
        /// 構造物
        /// </summary>
        private SteelOfCType primitive;

        /// <summary>
        /// ルートの階名
        /// </summary>
        private string baseFloorName;

        /// <summary>
        /// アイテム名接頭語
        /// </summary>
        private const string ItemNamePrefix = "";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LightGaugeSteelOfRunnerType() : base()
        {
            // Every instance owns its own SteelOfCType. All geometry, size and pen properties read
            // and write this object, and Copy fills it in place rather than replacing it.
            primitive = new SteelOfCType();
        }

        /// <summary>
        /// 曲げ方向の法線ベクトル
        /// </summary>
        public Point Normal
        {
            get
            {
                // Normal is the solid's YVector unchanged, while Vector and YVector below are
                // negations of the solid's Normal and Vector. Keep these three mappings in mind
                // whenever code talks to the solid directly, as GetPrimitives and GetClipBaseLine
                // do.
                Point value = primitive.YVector;
                GC.KeepAlive(this);
                return value;
            }
        }

        #region オートプロパティ

        /// <summary>
        /// 立ち上がりベクトル
        /// </summary>
        public Point Vector
        {
            get
            {
                Point value = -primitive.Normal;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // Comparing with the current value first means an unchanged assignment neither
                // records an undo snapshot nor touches the solid.
                if (Vector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();

                // The solid stores the opposite direction, so the value is negated before it is
                // stored. Reading Vector negates it again and gives back exactly what was set.
                Point value2 = -value;
                primitive.Normal = value2;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 曲げ方向のベクトル
        /// </summary>
        public Point YVector
        {
            get
            {
                Point value = -primitive.Vector;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // Same pattern as Vector: an equal value returns early without a Backup, and a new
                // value is stored negated in the solid's Vector.
                if (YVector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                Point value2 = -value;
                primitive.Vector = value2;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 線色
        /// </summary>
        public override short PenColor
        {
            get
            {
                return primitive.PenColor;
            }
            set
            {
                // Like the other simple style setters, Backup runs only when the value actually
                // differs from the solid's current value.
                if (primitive.PenColor != value)
                {
                    Backup();
                    primitive.PenColor = value;
                }
            }
        }

        /// <summary>
        /// 線幅
        /// </summary>
        public override short PenWidth
        {
            get
            {
                return primitive.PenWidth;
            }
            set
            {
                if (primitive.PenWidth != value)
                {
                    Backup();
                    primitive.PenWidth = value;
                }
            }
        }

        /// <summary>
        /// 線種
        /// </summary>
        public override short PenPattern
        {
            get
            {
                return primitive.PenPattern;
            }
            set
            {
                if (primitive.PenPattern != value)
                {
                    Backup();
                    primitive.PenPattern = value;
                }
            }
        }

        /// <summary>
        /// ハッチングタイプ
        /// </summary>
        public override short HatchStyle
        {
            get
            {
                return primitive.HatchStyle;
            }
            set
            {
                if (primitive.HatchStyle != value)
                {
                    // Changing the style also resets the pitch to that style's default from
                    // Application.HatchStyles, so any custom pitch set earlier is discarded.
                    Backup();
                    primitive.HatchStyle = value;
                    primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ハッチングスタイルタイプ
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                // The type is not stored; it is derived from the stored style ID each time it is
                // read.
                short value = Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // The new style ID comes from GetNearID with the requested type and the current
                // HatchPitch. HatchPitch falls back to the style default when the stored pitch is
                // below 0.1, so the lookup always gets a usable pitch.
                short nearID = Application.HatchStyles.GetNearID(value, HatchPitch);
                if (primitive.HatchStyle != nearID)
                {
                    Backup();

                    primitive.HatchStyle = nearID;
                    SteelOfCType steelOfCType = primitive;
                    short hatchStyle = steelOfCType.HatchStyle;
                    // A stored pitch below 0.1 counts as unset. It is filled from the new style's
                    // default only when that style ID is positive.
                    if (hatchStyle > 0 && steelOfCType.HatchPitch < 0.1f)
                    {
                        primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ハッチングピッチ
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                float hatchPitch = primitive.HatchPitch;
                // A stored pitch under 0.1 is treated as unset, and the default pitch for the
                // current style is returned instead. The stored value itself is left unchanged.
                if (hatchPitch < 0.1f)
                {
                    short hatchStyle = primitive.HatchStyle;
                    hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
                }
                GC.KeepAlive(this);
                return hatchPitch;
            }
            set
            {
                // Values below 0.1 and repeats of the stored pitch are ignored, so the unset
                // marker can never be written through this property.
                if ((double)primitive.HatchPitch != (double)value && !(value < 0.1f))
                {
                    Backup();
                    primitive.HatchPitch = value;
                    // After the pitch is stored, the style ID is looked up again from the current
                    // style type and the new pitch, so the style and pitch stay paired.
                    primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ハッチング線幅
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                short hatchWidth = primitive.HatchWidth;
                int value;
                // A stored width of 0 reads back as 1, so callers never see a zero hatch width.
                if (hatchWidth == 0)
                {
                    value = 1;
                }
                else
                {
                    value = hatchWidth;
                }
                return (short)value;
            }
            set
            {
                // Zero is rejected along with unchanged values, so this path never stores a zero
                // width.
                if (primitive.HatchWidth != value && value != 0)
                {
                    Backup();
                    primitive.HatchWidth = value;
                }
            }
        }

        /// <summary>
        /// 図面への出力フラグ
        /// </summary>
        public override PaintFlags Paint
        {
            get
            {
                PaintFlags paint = primitive.Paint;
                GC.KeepAlive(this);
                return paint;
            }
            set
            {
                // An equal flag set returns early without a Backup.
                if (primitive.Paint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                primitive.Paint = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ハイパースナップカラー
        /// </summary>
        public override uint CGColor
        {
            get
            {
                return primitive.CGColor;
            }
            set
            {
                if (primitive.CGColor != value)
                {
                    Backup();
                    primitive.CGColor = value;
                }
            }
        }

        /// <summary>
        /// 長さ
        /// </summary>
        public double Depth
        {
            get
            {
                // The length is measured from the solid's bounding box, not read from its Depth
                // field, so it can differ from primitive.Depth.
                Box value = primitive.GetBoundingBox();
                GC.KeepAlive(this);
                return value.Depth;
            }
            set
            {
                // Rounding with Calc.RoundEntity happens before the comparison, so a value that
                // rounds to the current length is a no-op.
                value = Calc.RoundEntity(value);
                if (Depth != value)
                {
                    Backup();
                    primitive.Depth = value;
                    // The solid first gets the requested depth, then is corrected by the gap
                    // between the request and the bounding-box length this produces. For example,
                    // asking for 1000 when the box then reports 1010 gives a delta of -10 and a
                    // final solid depth of 990.
                    double depth = value - Depth;
                    SteelOfCType steelOfCType = primitive;
                    primitive.Depth = steelOfCType.Depth + depth;
                }
            }
        }

        /// <summary>
        /// 厚さ
        /// </summary>
        public double Thickness
        {
            get
            {
                return primitive.ThicknessA;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (primitive.ThicknessA != value)
                {
                    Backup();
                    // One value drives both ThicknessA and ThicknessB of the solid. There is no
                    // separate second thickness, which is why SizeT1 and SizeT2 both map to this
                    // property in GetParameter and SetParameter.
                    primitive.ThicknessA = value;
                    primitive.ThicknessB = value;
                }
            }
        }

        /// <summary>
        /// 高さＡ（内側）
        /// </summary>
        public double HeightA
        {
            get
            {
                return primitive.HeightA;
            }
            set
            {
                // The value is rounded first, and the comparison goes through the HeightA getter.
                // Unchanged values skip Backup.
                value = Calc.RoundEntity(value);
                if (HeightA != value)
                {
                    Backup();
                    primitive.HeightA = value;
                }
            }
        }

        /// <summary>
        /// 高さＢ（直角を含む辺）
        /// </summary>
        public double HeightB
        {
            get
            {
                return primitive.HeightB;
            }
            set
            {
                // Rounded before comparing, like the other size setters.
                value = Calc.RoundEntity(value);
                if (primitive.HeightB != value)
                {
                    Backup();
                    primitive.HeightB = value;
                }
            }
        }

        /// <summary>
        /// 天端間隔寸法
        /// </summary>
        public double Interval
        {
            get
            {
                Point point = new Point();
                point = Point.ZVector;
                // When Vector is vertical (its angle to +Z is near 0° or 180°), the height is the
                // base point's Z relative to the floor. Otherwise it is the floor-relative height
                // of the highest section corner, taken from IntervalFromTop.
                double value = Point.Angle(Vector, point);
                if (Calc.IsNearZero(value) || Calc.IsNearValue(value, 180.0))
                {
                    Point basePoint = BasePoint;
                    double value2 = FloorHeightSetting.GetReviceHeightFromFloor(basePoint.Z, BaseFloorName);
                    GC.KeepAlive(this);
                    return value2;
                }
                double intervalFromTop = IntervalFromTop;
                GC.KeepAlive(this);
                return intervalFromTop;
            }
            set
            {
                // Backup runs on every assignment, even one that leaves the height unchanged.
                Backup();
                Point z = Point.ZVector;
                double value2 = Point.Angle(Vector, z);
                // Members that are not vertical hand the value to IntervalFromTop, which rounds it
                // and moves the base by its own difference.
                if (!Calc.IsNearZero(value2) && !Calc.IsNearValue(value2, 180.0))
                {
                    IntervalFromTop = value;
                    return;
                }
                SteelOfCType steelOfCType = primitive;
                // In the vertical case the value is used as given, without rounding. The base
                // point Z shifts by the gap between the wanted and the current floor-relative
                // height: a current 300 and a wanted 450 raise Z by 150.
                double deltaZ = value - Interval;
                primitive.BasePoint.Z = steelOfCType.BasePoint.Z + deltaZ;
            }
        }

        /// <summary>
        /// 天端間隔寸法
        /// </summary>
        public double IntervalFromTop
        {
            get
            {
                // Scans the eight corners from PointArray (indexes 0 to 7) and keeps the one with
                // the greatest Z. The do-while starts at 1 because corner 0 seeds the search.
                Point point = PointArray[0];
                PointArray pointArray = this.PointArray;
                int cornerIndex = 1;
                do
                {
                    Point point2 = pointArray[cornerIndex];
                    if (point.Z < point2.Z)
                    {
                        point = pointArray[cornerIndex];
                    }
                    cornerIndex++;
                } while (cornerIndex < 8);
                // The top Z is turned into a height above the floor named by BaseFloorName, so the
                // result depends on that floor, not on absolute Z.
                double value = FloorHeightSetting.GetReviceHeightFromFloor(point.Z, BaseFloorName);
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                value = Calc.RoundEntity(value);
                Backup();
                SteelOfCType steelOfCType = primitive;
                // The difference is taken against the current top height after rounding. Setting
                // 2500 when the top reads 2400 raises the base point Z by 100, and every corner
                // moves with it.
                double deltaZ = value - IntervalFromTop;
                primitive.BasePoint.Z = steelOfCType.BasePoint.Z + deltaZ;
            }
        }

        /// <summary>
        /// 底間隔寸法
        /// </summary>
        public double IntervalFromBottom
        {
            get
            {
                // Mirror of IntervalFromTop: corner 0 seeds the search and the loop keeps
                // whichever of the eight corners has the lowest Z.
                Point point = PointArray[0];
                PointArray pointArray = this.PointArray;
                int cornerIndex = 1;
                do
                {
                    Point point2 = pointArray[cornerIndex];
                    if (point.Z > point2.Z)
                    {
                        point = pointArray[cornerIndex];
                    }
                    cornerIndex++;
                } while (cornerIndex < 8);
                double value = FloorHeightSetting.GetReviceHeightFromFloor(point.Z, BaseFloorName);
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                value = Calc.RoundEntity(value);
                Backup();
                SteelOfCType steelOfCType = primitive;
                // Works like IntervalFromTop's setter but measures from the lowest corner. Setting
                // 100 when the bottom reads 150 lowers the base point Z by 50.
                double deltaZ = value - IntervalFromBottom;
                primitive.BasePoint.Z = steelOfCType.BasePoint.Z + deltaZ;
            }
        }

        /// <summary>
        /// ルートの階名称
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                string text = baseFloorName;
                // A null or empty stored name means no floor was chosen. The name is then derived
                // from the base point Z through FloorHeightSetting.GetReviceHeight, and the floor
                // height it also returns is thrown away.
                if (string.IsNullOrEmpty(text))
                {
                    Point basePoint = BasePoint;
                    double heightFromFloor = 0.0;
                    FloorHeightSetting.GetReviceHeight(basePoint.Z, ref text, ref heightFromFloor);
                }
                GC.KeepAlive(this);
                return text;
            }
            set
            {
                if (baseFloorName == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // Storing an empty string makes the getter derive the name from Z again. Read and
                // Write keep this raw field, so that choice survives saving.
                Backup();
                baseFloorName = value;
            }
        }

        /// <summary>
        /// 軽量鉄骨サイズランナー
        /// </summary>
        public string LightGaugeSteelSize
        {
            get
            {
                // The size text is built from the current HeightA, HeightB and Thickness through
                // the size table item's ToDisplayString.
                LightGaugeSteelSizeTable.Item item = new LightGaugeSteelSizeTable.Item();
                item.H = HeightA;
                item.B = HeightB;
                item.T = Thickness;
                string value = item.ToDisplayString();
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // The parsed H, B and T go through the HeightA, HeightB and Thickness setters, so
                // each one is rounded and each change records its own Backup.
                ValleLia.Tools.LightGaugeSteelSizeTable.Item item = ValleLia.Tools.LightGaugeSteelSizeTable.Item.Parse(value);
                HeightA = item.H;
                HeightB = item.B;
                Thickness = item.T;
            }
        }

        /// <summary>
        /// 断線フラグ（不要化）
        /// </summary>
        public bool HaveBrokenLine
        {
            get
            {
                return primitive.HaveBrokenLine;
            }
            set
            {
                // Only a real change records a Backup.
                if (primitive.HaveBrokenLine != value)
                {
                    Backup();
                    primitive.HaveBrokenLine = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// 書式化された型番
        /// </summary>
        public string FormatedItemName
        {
            get
            {
                // The format string comes from the application setting under this key. If the
                // setting is absent it falls back to the default part-number link text, and
                // GetPropertyTextByFormat expands it against this entity.
                string keyName = "StaticSettings.Architecture.NameFormatRunnerLightGaugeSteel";
                string defaultValue = GetDefaultItemNameLinkText();
                string strName = Settings.GetString(keyName, defaultValue);
                GC.KeepAlive(this);
                return GetPropertyTextByFormat(strName);
            }
        }

        /// <summary>
        /// 書式化されたサイズ
        /// </summary>
        public string FormatedSize
        {
            get
            {
                string ChildClassName = "t";
                string x = "×";
                string x2 = "×";
                string c = "\u3000";
                // HeightA 65, HeightB 40 and Thickness 0.8 give "ランナー", an ideographic space, then
                // 65×40×0.8t. The numbers use the default double-to-string conversion, so
                // unrounded values show all their digits.
                string value = "ランナー" + c + HeightA + x2 + HeightB + x + Thickness + ChildClassName;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 基点
        /// </summary>
        public override Point BasePoint
        {
            get
            {
                return primitive.BasePoint;
            }
            set
            {
                // An equal point returns early without recording a Backup.
                if (primitive.BasePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                primitive.BasePoint = value;
            }
        }

        /// <summary>
        /// 断面の点群
        /// </summary>
        public PointArray PointArray
        {
            get
            {
                // The order is fixed: indexes 0 to 3 are the lower corners (left-top, left-bottom,
                // right-top, right-bottom) and 4 to 7 the upper corners in the same order.
                // IntervalFromTop and IntervalFromBottom loop over exactly these eight entries.
                PointArray pointArray = new PointArray();
                Point leftTopPointOfLower = LeftTopPointOfLower;
                pointArray.Add(leftTopPointOfLower);
                Point leftBottomPointOfLower = LeftBottomPointOfLower;
                pointArray.Add(leftBottomPointOfLower);
                Point rightTopPointOfLower = RightTopPointOfLower;
                pointArray.Add(rightTopPointOfLower);
                Point rightBottomPointOfLower = RightBottomPointOfLower;
                pointArray.Add(rightBottomPointOfLower);
                Point leftTopPointOfUpper = LeftTopPointOfUpper;
                pointArray.Add(leftTopPointOfUpper);
                Point leftBottomPointOfUpper = LeftBottomPointOfUpper;
                pointArray.Add(leftBottomPointOfUpper);
                Point rightTopPointOfUpper = RightTopPointOfUpper;
                pointArray.Add(rightTopPointOfUpper);
                Point rightBottomPointOfUpper = RightBottomPointOfUpper;
                pointArray.Add(rightBottomPointOfUpper);
                GC.KeepAlive(this);
                return pointArray;
            }
        }

        /// <summary>
        /// 左上点（下側）
        /// </summary>
        public Point LeftTopPointOfLower
        {
            get
            {
                // Each corner property is a fixed index into the solid's Edges. The eight corners
                // use indexes 0 to 3 and 8 to 11; for example, lower left-top is 10 and upper
                // right-bottom is 0.
                Point point = primitive.Edges[10];
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 左下点（下側）
        /// </summary>
        public Point LeftBottomPointOfLower
        {
            get
            {
                Point point = primitive.Edges[11];
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 右上点（下側）
        /// </summary>
        public Point RightTopPointOfLower
        {
            get
            {
                Point point = primitive.Edges[2];
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 右下点（下側）
        /// </summary>
        public Point RightBottomPointOfLower
        {
            get
            {
                Point point = primitive.Edges[3];
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 左上点（上側）
        /// </summary>
        public Point LeftTopPointOfUpper
        {
            get
            {
                Point point = primitive.Edges[9];
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 左下点（上側）
        /// </summary>
        public Point LeftBottomPointOfUpper
        {
            get
            {
                Point point = primitive.Edges[8];
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 右上点（上側）
        /// </summary>
        public Point RightTopPointOfUpper
        {
            get
            {
                Point point = primitive.Edges[1];
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 右下点（上側）
        /// </summary>
        public Point RightBottomPointOfUpper
        {
            get
            {
                Point point = primitive.Edges[0];
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// 下端の中間点（上側）
        /// </summary>
        public Point BottomPointOfUpper
        {
            get
            {
                Point point = RightBottomPointOfUpper;
                // The midpoint of the upper half's bottom side. Its name, like TopPointOfLower and
                // BottomPointOfLower, is one of the handle names ModifyOnAxis reacts to by
                // changing a height.
                Point value = (LeftBottomPointOfUpper + point) / 2.0;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 上端の中間点（下側）
        /// </summary>
        public Point TopPointOfLower
        {
            get
            {
                Point point = RightTopPointOfLower;
                // ModifyOnAxis treats a handle with this name as a change to HeightA.
                Point value = (LeftTopPointOfLower + point) / 2.0;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 下端の中間点（下側）
        /// </summary>
        public Point BottomPointOfLower
        {
            get
            {
                Point point = RightBottomPointOfLower;
                Point value = (LeftBottomPointOfLower + point) / 2.0;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 左側の中間点
        /// </summary>
        public Point LeftPoint
        {
            get
            {
                PointArray edges = primitive.Edges;
                // The midpoint of Edges 8 and 10, which are LeftBottomPointOfUpper and
                // LeftTopPointOfLower. It anchors the LeftPoint tracker, and GetParameter returns
                // it under the same name.
                Point point = edges[10];
                Point value = (edges[8] + point) * 0.5;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 右側の中間点
        /// </summary>
        public Point RightPoint
        {
            get
            {
                PointArray edges = primitive.Edges;
                // The midpoint of Edges 0 and 2 (RightBottomPointOfUpper and
                // RightTopPointOfLower). It anchors the RightPoint tracker that stretches the
                // member along Vector.
                Point point = edges[2];
                Point value = (edges[0] + point) * 0.5;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 左端の中間点（下側）
        /// </summary>
        public Point LeftMiddlePointOfLower
        {
            get
            {
                Point point = LeftBottomPointOfLower;
                // The left side of the lower half is averaged, so this point sits halfway between
                // its two left corners.
                Point value = (LeftTopPointOfLower + point) / 2.0;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 右端の中間点（下側）
        /// </summary>
        public Point RightMiddlePointOfLower
        {
            get
            {
                Point point = RightBottomPointOfLower;
                Point value = (RightTopPointOfLower + point) / 2.0;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 左端の中間点（上側）
        /// </summary>
        public Point LeftMiddlePointOfUpper
        {
            get
            {
                Point point = LeftBottomPointOfUpper;
                Point value = (LeftTopPointOfUpper + point) / 2.0;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 右端の中間点（上側）
        /// </summary>
        public Point RightMiddlePointOfUpper
        {
            get
            {
                Point point = RightBottomPointOfUpper;
                Point value = (RightTopPointOfUpper + point) / 2.0;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 上側と下側の左上点の中間点
        /// </summary>
        public Point LeftTopPointOfMiddle
        {
            get
            {
                Point point = LeftTopPointOfUpper;
                // Averages the matching left-top corners of both halves, so the point lies on the
                // line that get_OnLineLeftTopPoint interpolates along.
                Point value = (LeftTopPointOfLower + point) / 2.0;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 上側と下側の右上点の中間点
        /// </summary>
        public Point RightTopPointOfMiddle
        {
            get
            {
                Point point = RightTopPointOfUpper;
                Point value = (RightTopPointOfLower + point) / 2.0;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 内側の左上の中間点
        /// </summary>
        public Point LeftTopPointOfMiddleIn
        {
            get
            {
                PointArray edges = primitive.Edges;
                // Uses Edges 5 and 6, which are not among the eight named corners. The right-hand
                // counterpart below uses 13 and 14.
                Point point = edges[6];
                Point value = (edges[5] + point) / 2.0;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 内側の右上の中間点
        /// </summary>
        public Point RightTopPointOfMiddleIn
        {
            get
            {
                PointArray edges = primitive.Edges;
                Point point = edges[14];
                Point value = (edges[13] + point) / 2.0;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 下側の上端の線上の点
        /// </summary>
        public Point get_OnLineTopOfLowerPoint(double interpolater)
        {
            Point point = RightTopPointOfLower;
            // The left corner is the first end passed to Line.Lerp and the right corner the
            // second. This is the same order GetParameter uses for OnLineTopOfLower, so the same
            // parameter gives the same point.
            Point value = Line.Lerp(LeftTopPointOfLower, point, interpolater);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 下側の下端の線上の点
        /// </summary>
        public Point get_OnLineBottomOfLowerPoint(double interpolater)
        {
            Point point = RightBottomPointOfLower;
            // Same corners and order as GetParameter's OnLineBottomOfLower (Edges 11 to 3).
            Point value = Line.Lerp(LeftBottomPointOfLower, point, interpolater);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 下側の左端の線上の点
        /// </summary>
        public Point get_OnLineLeftOfLowerPoint(double interpolater)
        {
            Point point = LeftBottomPointOfLower;
            // Same corners and order as GetParameter's OnLineLeftOfLower (Edges 10 to 11).
            Point value = Line.Lerp(LeftTopPointOfLower, point, interpolater);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 下側の右端の線上の点
        /// </summary>
        public Point get_OnLineRightOfLowerPoint(double interpolater)
        {
            Point point = RightBottomPointOfLower;
            // Same corners and order as GetParameter's OnLineRightOfLower (Edges 2 to 3).
            Point value = Line.Lerp(RightTopPointOfLower, point, interpolater);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 上側の上端の線上の点
        /// </summary>
        public Point get_OnLineTopOfUpperPoint(double interpolater)
        {
            Point point = RightTopPointOfUpper;
            // Same corners and order as GetParameter's OnLineTopOfUpper (Edges 9 to 1).
            Point value = Line.Lerp(LeftTopPointOfUpper, point, interpolater);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 上側の下端の線上の点
        /// </summary>
        public Point get_OnLineBottomOfUpperPoint(double interpolater)
        {
            Point point = RightBottomPointOfUpper;
            // Same corners and order as GetParameter's OnLineBottomOfUpper (Edges 8 to 0).
            Point value = Line.Lerp(LeftBottomPointOfUpper, point, interpolater);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 上側の左端の線上の点
        /// </summary>
        public Point get_OnLineLeftOfUpperPoint(double interpolater)
        {
            Point point = LeftBottomPointOfUpper;
            // Same corners and order as GetParameter's OnLineLeftOfUpper (Edges 9 to 8).
            Point value = Line.Lerp(LeftTopPointOfUpper, point, interpolater);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 上側の右端の線上の点
        /// </summary>
        public Point get_OnLineRightOfUpperPoint(double interpolater)
        {
            Point point = RightBottomPointOfUpper;
            // Same corners and order as GetParameter's OnLineRightOfUpper (Edges 1 to 0).
            Point value = Line.Lerp(RightTopPointOfUpper, point, interpolater);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 上側の上左隅と下側の上左隅を通る線の上の点
        /// </summary>
        public Point get_OnLineLeftTopPoint(double interpolater)
        {
            Point point = LeftTopPointOfLower;
            // Runs from the upper half's left-top corner to the lower half's left-top corner,
            // Edges 9 to 10, the same pair as GetParameter's OnLineLeftOfMiddleTop.
            Point value = Line.Lerp(LeftTopPointOfUpper, point, interpolater);
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 上側の上右隅と下側の上右隅を通る線の上の点
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
        public Point this[double interpolater]
        {
            get
            {
                Point point = RightTopPointOfLower;
                // This indexer is exposed as OnLineRightTopPoint through IndexerName. It
                // interpolates from Edges 1 to 2, the same pair as GetParameter's
                // OnLineRightOfMiddleTop.
                Point value = Line.Lerp(RightTopPointOfUpper, point, interpolater);
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// ルート情報の始点
        /// </summary>
        public virtual Point StartPoint
        {
            get
            {
                // Starting from the base point, the start moves back half the length along Vector,
                // half of HeightB along YVector and half of HeightA along Normal. EndPoint differs
                // only in the sign of the Vector term, so the two are exactly Depth apart along
                // Vector: with the base at x 0, Vector +X and Depth 1000, the start is at x -500
                // and the end at x +500.
                Point point = Normal * HeightA * 0.5;
                Point point2 = YVector * HeightB * 0.5;
                Point point3 = Vector * Depth * 0.5;
                Point value = BasePoint - point3 - point2 - point;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// ルート情報の終点
        /// </summary>
        public virtual Point EndPoint
        {
            get
            {
                Point point = Normal * HeightA * 0.5;
                Point point2 = YVector * HeightB * 0.5;
                Point point3 = Vector * Depth * 0.5;
                // Same offsets as StartPoint except that the half length is added along Vector.
                // Stretch relies on this pair to decide the stretch axis.
                Point value = BasePoint + point3 - point2 - point;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 切断タイプ
        /// </summary>
        public override ViewportClip.CutTypes ClipCutType
        {
            get
            {
                // Always the plan-view cut type. GetPrimitives passes it to GetClipLineResult.
                return ViewportClip.CutTypes.PlanView;
            }
        }

        /// <summary>
        /// 型鋼の最小取合い寸法を取得する
        /// </summary>
        protected double GetMinSteelLength()
        {
            // These two arrays pair up: edge array[i] runs to edge endIndexes[i]. Each pair is
            // measured as a length signed by whether it points along Vector.
            int[] array = new int[16];
            array[0] = 8;
            array[1] = 9;
            array[2] = 10;
            array[3] = 11;
            array[4] = 27;
            array[5] = 24;
            array[6] = 26;
            array[7] = 25;
            array[8] = 27;
            array[9] = 24;
            array[10] = 26;
            array[11] = 25;
            array[12] = 14;
            array[13] = 18;
            array[14] = 13;
            array[15] = 19;
            int[] endIndexes = new int[16];
            endIndexes[0] = 0;
            endIndexes[1] = 1;
            endIndexes[2] = 2;
            endIndexes[3] = 3;
            endIndexes[4] = 23;
            endIndexes[5] = 20;
            endIndexes[6] = 22;
            endIndexes[7] = 21;
            endIndexes[8] = 6;
            endIndexes[9] = 16;
            endIndexes[10] = 5;
            endIndexes[11] = 17;
            endIndexes[12] = 23;
            endIndexes[13] = 20;
            endIndexes[14] = 21;
            endIndexes[15] = 22;
            // The loop keeps the smallest signed length, starting from double.MaxValue. Since
            // there are always sixteen pairs, that starting value is always replaced.
            double minLength = double.MaxValue;
            PointArray edges = primitive.Edges;
            Line line = default(Line);
            int i = 0;
            // The array is never empty, so this guard always passes and the do-while runs sixteen
            // times.
            if (i < array.Length)
            {
                do
                {
                    Point point = edges[array[i]];
                    line.S = point;
                    Point point2 = edges[endIndexes[i]];
                    line.E = point2;
                    Point vector = line.Vector;
                    Point vector2 = Vector;
                    double value = vector2.Angle(vector);
                    // A segment more than 90° away from Vector counts as negative, so a result
                    // below zero means at least one pair lies reversed along the member. For
                    // example, lengths 30 and 25 plus a reversed 12 give -12.
                    if (value > 90.0)
                    {
                        if (minLength > -line.Length())
                        {
                            minLength = -line.Length();
                        }
                    }
                    else if (minLength > line.Length())
                    {
                        minLength = line.Length();
                    }
                    i++;
                } while (i < array.Length);
            }
            GC.KeepAlive(this);
            return minLength;
        }

        /// <summary>
        /// 辺の中の取れる長さを取得する
        /// </summary>
        protected double GetEdgeLength()
        {
            // Depth minus the smallest signed pair length. With Depth 1000 and a minimum of 200
            // this gives 800, which Stretch uses as the shortest length it will accept.
            return Depth - GetMinSteelLength();
        }

        /// <summary>
        /// 切断用のベースラインを取得する
        /// </summary>
        private Line GetClipBaseLine()
        {
            SteelOfCType steelOfCType;
            SteelOfCType steelOfCType2 = primitive;
            // The line runs along the solid's Normal, which is the entity's Vector negated, so it
            // starts at the +Vector end and ends at the -Vector end. It uses the solid's stored
            // Depth, not the bounding-box length that the Depth property reads.
            Point normal = steelOfCType2.Normal * (steelOfCType2.Depth * 0.5);
            Point point = primitive.BasePoint + normal;
            steelOfCType = primitive;
            Point normal2 = steelOfCType.Normal * (steelOfCType.Depth * 0.5);
            Point point2 = primitive.BasePoint - normal2;
            Line line = new Line(point2, point);
            Line result = line;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 構造物リストを取得する
        /// </summary>
        /// <param name="drawingSurface">図面ビュー</param>
        /// <param name="clipCheck">切断チェックFLG</param>
        /// <param name="clipped">切断されたか</param>
        private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped)
        {
            // clipped starts false and is passed by reference to GetClipLineResult, which may
            // change it. It is forced true only once trimmed copies have been built.
            clipped = false;
            PrimitiveList primitiveList = new PrimitiveList();
            Line clipBaseLine = GetClipBaseLine();
            ViewportClipBox.ClipLineResultList clipLineResult = GetClipLineResult(ClipCutType, base.IsPrivateViewport, clipBaseLine, drawingSurface, clipCheck, ref clipped);
            // An empty result means no part of the member's base line survives clipping, and an
            // empty list is returned.
            if (clipLineResult.Count == 0)
            {
                GC.KeepAlive(this);
                return primitiveList;
            }
            // When any result carries SW 0, the solid itself, not a copy, is returned. Callers
            // that recolour must clone first, as GetExportPrimitives does.
            if (clipLineResult.ContainsSW(0))
            {
                primitiveList.Add(primitive);
                return primitiveList;
            }
            PointArray edges = primitive.Edges;
            // These two index sets split the solid's Edges into an upper group and a lower group
            // that share no index. The start-side and end-side trims below measure each group
            // separately.
            int[] upperIndexes = new int[]
            {
                0,
                1,
                2,
                3,
                4,
                5,
                6,
                7,
                16,
                17,
                20,
                21,
                22,
                23
            };
            int[] lowerIndexes = new int[]
            {
                8,
                9,
                10,
                11,
                12,
                13,
                14,
                15,
                18,
                19,
                24,
                25,
                26,
                27
            };
            for (int i = 0; i < clipLineResult.Count; i++)
            {
                ViewportClipBox.ClipLineResult clipLineResult2 = clipLineResult[i];
                Line line = clipLineResult2.Line;
                // Each clipped segment gets its own clone, so the cut settings cleared below never
                // reach the entity's own solid.
                SteelOfCType steelOfCType = (SteelOfCType)primitive.Clone();
                int sW = clipLineResult2.SW;
                // SW values 1 and 3 trigger trimming at the segment's start and 2 and 3 at its
                // end, so 3 trims both.
                if (sW == 1 || sW == 3)
                {
                    bool newStartCut = true;
                    // Each upper edge point is projected onto the segment and measured along
                    // Vector from line.S, which is why the solid's Normal is negated. If any point
                    // lies behind S, the search stops, S goes back to the +Vector end of the clip
                    // base line, and the clone's lower cut settings stay as they were.
                    for (int j = 0; j < upperIndexes.Length && newStartCut; j++)
                    {
                        int index = upperIndexes[j];
                        if (index >= 0 && index < edges.Count)
                        {
                            Point point = edges[index];
                            Point s = line.Project(point);
                            Point v = s - line.S;
                            // Equivalent to projecting the offset onto Vector; a negative value
                            // means the point falls before S.
                            double startOffset = -primitive.Normal.ComponentsOfVector(v);
                            if (startOffset < 0.0)
                            {
                                newStartCut = false;
                                SteelOfCType source = primitive;
                                Point normal = source.Normal * (source.Depth * 0.5);
                                line.S = primitive.BasePoint - normal;
                            }
                        }
                    }
                    if (newStartCut)
                    {
                        // Otherwise the clone's lower-end cut is cleared. S then advances along
                        // Vector to the farthest projected lower edge point, and each check
                        // compares against the S updated so far.
                        steelOfCType.CutTypeOfLower = SteelOfCType.CutTypeFlag.None;
                        steelOfCType.CutTopOfLower = 0.0;
                        steelOfCType.CutCenterOfLower = 0.0;
                        steelOfCType.CutBottomOfLower = 0.0;
                        steelOfCType.CutAngleOfLower = 0.0;
                        for (int j = 0; j < lowerIndexes.Length; j++)
                        {
                            int index = lowerIndexes[j];
                            if (index >= 0 && index < edges.Count)
                            {
                                Point point2 = edges[index];
                                Point point3 = line.Project(point2);
                                Point v2 = point3 - line.S;
                                double lowerOffset = primitive.Normal.ComponentsOfVector(v2);
                                if (lowerOffset < 0.0)
                                {
                                    line.S = point3;
                                }
                            }
                        }
                    }
                }
                int sW2 = clipLineResult2.SW;
                if (sW2 == 2 || sW2 == 3)
                {
                    bool newEndCut = true;
                    // The end side mirrors the start: lower edge points lying beyond line.E along
                    // Vector stop the search and send E back to the -Vector end of the clip base
                    // line, keeping the clone's upper cut.
                    for (int k = 0; k < lowerIndexes.Length && newEndCut; k++)
                    {
                        int index = lowerIndexes[k];
                        if (index >= 0 && index < edges.Count)
                        {
                            Point point4 = edges[index];
                            Point s2 = line.Project(point4);
                            Point v3 = s2 - line.E;
                            double endOffset = primitive.Normal.ComponentsOfVector(v3);
                            if (endOffset < 0.0)
                            {
                                newEndCut = false;
                                SteelOfCType source = primitive;
                                Point normal = source.Normal * (source.Depth * 0.5);
                                line.E = primitive.BasePoint + normal;
                            }
                        }
                    }
                    if (newEndCut)
                    {
                        // With no lower edge beyond E, the upper-end cut is cleared. E then moves
                        // back against Vector to the farthest projected upper edge point behind
                        // it.
                        steelOfCType.CutTypeOfUpper = SteelOfCType.CutTypeFlag.None;
                        steelOfCType.CutTopOfUpper = 0.0;
                        steelOfCType.CutCenterOfUpper = 0.0;
                        steelOfCType.CutBottomOfUpper = 0.0;
                        steelOfCType.CutAngleOfUpper = 0.0;
                        for (int l = 0; l < upperIndexes.Length; l++)
                        {
                            int index = upperIndexes[l];
                            if (index >= 0 && index < edges.Count)
                            {
                                Point v4 = edges[index];
                                Point v5 = line.Project(v4);
                                Point v6 = v5 - line.E;
                                double upperOffset = -primitive.Normal.ComponentsOfVector(v6);
                                if (upperOffset < 0.0)
                                {
                                    line.E = v5;
                                }
                            }
                        }
                    }
                }
                // The clone's depth becomes the trimmed segment length. Its base point comes from
                // Line.Project, given the original base point, that point plus the solid's Normal,
                // and the segment midpoint, so the copy's base is set from the member's length
                // axis through the original base.
                steelOfCType.Depth = line.Length();
                Point v7 = line.Middle;
                Point v8 = primitive.BasePoint + primitive.Normal;
                Point basePoint = Line.Project(primitive.BasePoint, v8, v7);
                steelOfCType.BasePoint = basePoint;
                primitiveList.Add(steelOfCType);
            }
            // Reached only after every result has been turned into a trimmed copy; the SW 0 and
            // empty paths return earlier.
            clipped = true;
            GC.KeepAlive(this);
            return primitiveList;
        }

        /// <summary>
        /// 構造物リストを取得する
        /// </summary>
        /// <param name="drawingSurface">図面ビュー</param>
        /// <param name="clipCheck">切断チェックFLG</param>
        private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck)
        {
            // Convenience overload for callers that don't need to know whether trimming happened;
            // the flag is discarded.
            bool wasClipped = false;
            return GetPrimitives(drawingSurface, clipCheck, ref wasClipped);
        }

        /// <summary>
        /// アイテム名を取得する
        /// </summary>
        public static string GetDefaultItemNameLinkText()
        {
            // The default name format is just the link text for the part number field with format
            // c0. FormatedItemName uses it when no setting overrides it.
            return "" + CommonEntity.GetLinkText("Parts.型番", "c0");
        }

        #region Entity 実装

        /// <summary>
        /// エンティティ種類名取得
        /// </summary>
        public override string EntityType
        {
            get
            {
                // This string is also the group returned by GetExpSelGroup and the prefix of
                // GetExpSelItem, so changing it also changes export grouping.
                return "Architecture.LightGaugeSteelOfRunnerType.LightGaugeSteelOfRunnerType";
            }
        }

        /// <summary>
        /// IGUID管理有無
        /// </summary>
        public override bool EnableGUID
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 集計情報管理有無
        /// </summary>
        public override bool EnableAggregate
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// ゾーン情報管理有無
        /// </summary>
        public override bool EnableZoneProperty
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 集計情報データを作成する
        /// </summary>
        /// <returns>集計情報データ</returns>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // A null aggregateFile skips the group check and always yields a record. A file
            // without the runner group key yields null rather than an empty array.
            if (aggregateFile != null && !aggregateFile.ContainsGroupKey("LightGaugeSteel_Wall.RunnerType"))
            {
                GC.KeepAlive(this);
                return null;
            }
            AggregateData[] array = new AggregateData[1];
            AggregateDataLightGaugeSteel aggregateDataLightGaugeSteel = new AggregateDataLightGaugeSteel();
            array[0] = aggregateDataLightGaugeSteel;
            aggregateDataLightGaugeSteel.GroupKey = "LightGaugeSteel_Wall.RunnerType";
            aggregateDataLightGaugeSteel.AssortGroup = GetAggregateGroupName("LightGaugeSteel", "LightGaugeSteel_Wall.RunnerType");
            // A missing layer gives an empty layer name rather than null.
            Layer layer = FindLayer(base.LayerID);
            string text = "";
            if (layer != null)
            {
                text = layer.Name;
            }
            aggregateDataLightGaugeSteel.Layer = text;
            aggregateDataLightGaugeSteel.Floor = BaseFloorName;
            aggregateDataLightGaugeSteel.Item = "ランナー";
            aggregateDataLightGaugeSteel.Size = LightGaugeSteelSize;
            // The length is the bounding-box Depth rounded to two decimals, and Value is set to
            // 1.0 for each runner.
            aggregateDataLightGaugeSteel.Length = Calc.Round(Depth, 2);
            base.SetAggregateCustomPropertyZoneData(arg, aggregateDataLightGaugeSteel);
            aggregateDataLightGaugeSteel.Value = 1.0;
            GC.KeepAlive(this);
            return array;
        }
        #endregion 

        #region DbEntity 実装

        /// <summary>
        /// クローンを取得する
        /// </summary>
        public override DbEntity Clone()
        {
            // A fresh instance is built and filled through Copy, so the clone gets its own
            // SteelOfCType rather than sharing this one.
            LightGaugeSteelOfRunnerType lightGaugeSteelOfRunnerType = new LightGaugeSteelOfRunnerType();
            lightGaugeSteelOfRunnerType.Copy(this);
            return lightGaugeSteelOfRunnerType;
        }

        /// <summary>
        /// コピーする
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base data is copied first. The solid and the stored floor name are copied only when
            // the source is also a runner, and the solid is copied in place through its own Copy.
            base.Copy(sourceEntity);
            LightGaugeSteelOfRunnerType lightGaugeSteelOfRunnerType = sourceEntity as LightGaugeSteelOfRunnerType;
            if (lightGaugeSteelOfRunnerType != null)
            {
                primitive.Copy(lightGaugeSteelOfRunnerType.primitive);
                baseFloorName = lightGaugeSteelOfRunnerType.baseFloorName;
            }
        }

        /// <summary>
        /// 読み込む
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            // Fields must be read in the same order Write emits them: base data, the solid under
            // an empty key prefix, then the stored floor name.
            primitive.Read(reader, "");
            // The raw field is read, possibly empty, so a floor that was derived from Z keeps
            // being derived after loading.
            reader.ReadString("BaseFloorName", ref baseFloorName);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 書き込む
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            primitive.Write(writer, "");
            // Writes the stored field rather than the BaseFloorName getter, so a derived floor
            // name is never frozen into the file.
            writer.WriteString("BaseFloorName", baseFloorName);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメータを取得する
        /// </summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">パラメータ値</param>
        /// <returns>取得できたらtrue</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // The base class answers first; only names it doesn't know reach the runner-specific
            // list.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            // Names are normalised with GetParameterName before matching. SetParameter does not do
            // this.
            string parameterName = StringConvert.GetParameterName(name);
            if (parameterName == "Normal")
            {
                Point normal = Normal;
                value = normal.ToString();
            }
            else if (parameterName == "Vector")
            {
                Point vector = Vector;
                value = vector.ToString();
            }
            else if (parameterName == "YVector")
            {
                Point yVector = YVector;
                value = yVector.ToString();
            }
            else if (parameterName == "PenColor")
            {
                value = PenColor.ToString();
            }
            else if (parameterName == "PenWidth")
            {
                value = PenWidth.ToString();
            }
            else if (parameterName == "PenPattern")
            {
                value = PenPattern.ToString();
            }
            else if (parameterName == "HatchStyleType")
            {
                value = HatchStyleType.ToString();
            }
            else if (parameterName == "HatchPitch")
            {
                value = HatchPitch.ToString();
            }
            else if (parameterName == "HatchWidth")
            {
                value = HatchWidth.ToString();
            }
            else if (parameterName == "Paint")
            {
                // The flags go through int and back to PaintFlags before being formatted with the
                // enum's ToString.
                int paintValue = (int)Paint;
                value = ((PaintFlags)paintValue).ToString();
            }
            else if (parameterName == "CGColor")
            {
                value = CGColor.ToString();
            }
            else if (parameterName == "LightGaugeSteelType")
            {
                value = "ランナー";
            }
            else if (parameterName == "Length")
            {
                value = Depth.ToString();
            }
            else if (parameterName == "SizeT1")
            {
                // SizeT1 and SizeT2 both report the single Thickness.
                value = Thickness.ToString();
            }
            else if (parameterName == "SizeT2")
            {
                value = Thickness.ToString();
            }
            else if (parameterName == "SizeA")
            {
                value = HeightA.ToString();
            }
            else if (parameterName == "SizeB")
            {
                value = HeightB.ToString();
            }
            else if (parameterName == "Height")
            {
                // Height and Height_NoCommand both return Interval rounded by Calc.RoundEntity, so
                // they follow the vertical or top-corner rule chosen there.
                double roundedHeight = Calc.RoundEntity(Interval);
                value = roundedHeight.ToString();
            }
            else if (parameterName == "Height_NoCommand")
            {
                double roundedHeight2 = Calc.RoundEntity(Interval);
                value = roundedHeight2.ToString();
            }
            else if (parameterName == "TopHeight")
            {
                double roundedTop = Calc.RoundEntity(IntervalFromTop);
                value = roundedTop.ToString();
            }
            else if (parameterName == "BottomHeight")
            {
                double roundedBottom = Calc.RoundEntity(IntervalFromBottom);
                value = roundedBottom.ToString();
            }
            else if (parameterName == "Height_Meter")
            {
                // The _Meter variants scale the rounded value by 0.001, so a rounded 2400 becomes
                // 2.4.
                double f = Calc.RoundEntity(Interval) * 0.001;
                value = f.ToString();
            }
            else if (parameterName == "TopHeight_Meter")
            {
                double f2 = Calc.RoundEntity(IntervalFromTop) * 0.001;
                value = f2.ToString();
            }
            else if (parameterName == "BottomHeight_Meter")
            {
                double f3 = Calc.RoundEntity(IntervalFromBottom) * 0.001;
                value = f3.ToString();
            }
            else if (parameterName == "BaseFloorName")
            {
                value = BaseFloorName;
            }
            else if (parameterName == "HaveBrokenLine")
            {
                bool hasBrokenLine = HaveBrokenLine;
                value = hasBrokenLine.ToString();
            }
            else if (parameterName == "OldFormatedSize")
            {
                // OldFormatedSize, FormatedSize, PartsItemName and 型番 all give FormatedSize, while
                // 名称 gives FormatedItemName.
                value = FormatedSize;
            }
            else if (parameterName == "FormatedSize")
            {
                value = FormatedSize;
            }
            else if (parameterName == "PartsItemName")
            {
                value = FormatedSize;
            }
            else if (parameterName == "LightGaugeSteelSizeRunner")
            {
                value = LightGaugeSteelSize;
            }
            else if (parameterName == "名称")
            {
                value = FormatedItemName;
            }
            else if (parameterName == "型番")
            {
                value = FormatedSize;
            }
            else if (parameterName == "BasePoint")
            {
                // These point names match the search points registered in CreateSearchPoints, so a
                // snapped point can be read back by name, as MeasureMove does.
                Point basePoint = BasePoint;
                value = basePoint.ToString();
            }
            else if (parameterName == "LeftTopPointOfLower")
            {
                Point leftTopPointOfLower = LeftTopPointOfLower;
                value = leftTopPointOfLower.ToString();
            }
            else if (parameterName == "LeftBottomPointOfLower")
            {
                Point leftBottomPointOfLower = LeftBottomPointOfLower;
                value = leftBottomPointOfLower.ToString();
            }
            else if (parameterName == "RightTopPointOfLower")
            {
                Point rightTopPointOfLower = RightTopPointOfLower;
                value = rightTopPointOfLower.ToString();
            }
            else if (parameterName == "RightBottomPointOfLower")
            {
                Point rightBottomPointOfLower = RightBottomPointOfLower;
                value = rightBottomPointOfLower.ToString();
            }
            else if (parameterName == "LeftTopPointOfUpper")
            {
                Point leftTopPointOfUpper = LeftTopPointOfUpper;
                value = leftTopPointOfUpper.ToString();
            }
            else if (parameterName == "LeftBottomPointOfUpper")
            {
                Point leftBottomPointOfUpper = LeftBottomPointOfUpper;
                value = leftBottomPointOfUpper.ToString();
            }
            else if (parameterName == "RightTopPointOfUpper")
            {
                Point rightTopPointOfUpper = RightTopPointOfUpper;
                value = rightTopPointOfUpper.ToString();
            }
            else if (parameterName == "RightBottomPointOfUpper")
            {
                Point rightBottomPointOfUpper = RightBottomPointOfUpper;
                value = rightBottomPointOfUpper.ToString();
            }
            else if (parameterName == "BottomPointOfUpper")
            {
                Point bottomPointOfUpper = BottomPointOfUpper;
                value = bottomPointOfUpper.ToString();
            }
            else if (parameterName == "TopPointOfLower")
            {
                Point topPointOfLower = TopPointOfLower;
                value = topPointOfLower.ToString();
            }
            else if (parameterName == "BottomPointOfLower")
            {
                Point bottomPointOfLower = BottomPointOfLower;
                value = bottomPointOfLower.ToString();
            }
            else if (parameterName == "LeftPoint")
            {
                Point leftPoint = LeftPoint;
                value = leftPoint.ToString();
            }
            else if (parameterName == "RightPoint")
            {
                Point rightPoint = RightPoint;
                value = rightPoint.ToString();
            }
            else
            {
                // Any other name is treated as an on-line query. The bracketed number is read with
                // GetParameterBracketToDouble before the name is matched, and it becomes the
                // interpolation parameter between two points.
                double parameterBracketToDouble = StringConvert.GetParameterBracketToDouble(name, 0);
                PointArray edges = primitive.Edges;
                Point point;
                Point point2;
                Point v;
                Point v2;
                Point v3;
                Point point3;
                Point point4;
                Point v4;
                Point v5;
                Point point5;
                Point v6;
                Point point6;
                Point v7;
                Point v8;
                Point point7;
                Point v9;
                Point point8;
                Point v10;
                if (parameterName == "OnLineLeftOfUpper")
                {
                    // Each OnLine name interpolates between two fixed Edges indexes, in the same
                    // start and end order as the line CreateSearchPoints registers under that
                    // name. A position on a snapped line therefore maps back to the same point.
                    point = edges[8];
                    Point v11 = Line.Lerp(edges[9], point, parameterBracketToDouble);
                    value = v11.ToString();
                }
                else if (parameterName == "OnLineLeftOfUpperIn")
                {
                    point2 = edges[15];
                    Point v12 = Line.Lerp(edges[18], point2, parameterBracketToDouble);
                    value = v12.ToString();
                }
                else if (parameterName == "OnLineLeftOfLower")
                {
                    v = edges[11];
                    Point v13 = Line.Lerp(edges[10], v, parameterBracketToDouble);
                    value = v13.ToString();
                }
                else if (parameterName == "OnLineLeftOfLowerIn")
                {
                    v2 = edges[12];
                    Point v14 = Line.Lerp(edges[19], v2, parameterBracketToDouble);
                    value = v14.ToString();
                }
                else if (parameterName == "OnLineRightOfUpper")
                {
                    v3 = edges[0];
                    Point v15 = Line.Lerp(edges[1], v3, parameterBracketToDouble);
                    value = v15.ToString();
                }
                else if (parameterName == "OnLineRightOfUpperIn")
                {
                    point3 = edges[7];
                    Point v16 = Line.Lerp(edges[16], point3, parameterBracketToDouble);
                    value = v16.ToString();
                }
                else if (parameterName == "OnLineRightOfLower")
                {
                    point4 = edges[3];
                    Point v17 = Line.Lerp(edges[2], point4, parameterBracketToDouble);
                    value = v17.ToString();
                }
                else if (parameterName == "OnLineRightOfLowerIn")
                {
                    v4 = edges[4];
                    Point v18 = Line.Lerp(edges[17], v4, parameterBracketToDouble);
                    value = v18.ToString();
                }
                else if (parameterName == "OnLineRightOfMiddleBottom")
                {
                    v5 = edges[3];
                    Point v19 = Line.Lerp(edges[0], v5, parameterBracketToDouble);
                    value = v19.ToString();
                }
                else if (parameterName == "OnLineRightOfMiddleCenterB")
                {
                    point5 = edges[22];
                    Point v20 = Line.Lerp(edges[23], point5, parameterBracketToDouble);
                    value = v20.ToString();
                }
                else if (parameterName == "OnLineRightOfMiddleCenterT")
                {
                    v6 = edges[21];
                    Point v21 = Line.Lerp(edges[20], v6, parameterBracketToDouble);
                    value = v21.ToString();
                }
                else if (parameterName == "OnLineRightOfMiddleTop")
                {
                    point6 = edges[2];
                    Point v22 = Line.Lerp(edges[1], point6, parameterBracketToDouble);
                    value = v22.ToString();
                }
                else if (parameterName == "OnLineLeftOfMiddleBottom")
                {
                    v7 = edges[11];
                    Point v23 = Line.Lerp(edges[8], v7, parameterBracketToDouble);
                    value = v23.ToString();
                }
                else if (parameterName == "OnLineLeftOfMiddleCenterB")
                {
                    v8 = edges[26];
                    Point v24 = Line.Lerp(edges[27], v8, parameterBracketToDouble);
                    value = v24.ToString();
                }
                else if (parameterName == "OnLineLeftOfMiddleCenterT")
                {
                    point7 = edges[25];
                    Point v25 = Line.Lerp(edges[24], point7, parameterBracketToDouble);
                    value = v25.ToString();
                }
                else if (parameterName == "OnLineLeftOfMiddleTop")
                {
                    v9 = edges[10];
                    Point v26 = Line.Lerp(edges[9], v9, parameterBracketToDouble);
                    value = v26.ToString();
                }
                else if (parameterName == "OnLineCenterOfUpperB")
                {
                    point8 = edges[23];
                    Point v27 = Line.Lerp(edges[27], point8, parameterBracketToDouble);
                    value = v27.ToString();
                }
                else if (parameterName == "OnLineCenterOfUpperT")
                {
                    v10 = edges[20];
                    Point v28 = Line.Lerp(edges[24], v10, parameterBracketToDouble);
                    value = v28.ToString();
                }
                else if (parameterName == "OnLineCenterOfLowerB")
                {
                    Point point9 = edges[22];
                    Point v29 = Line.Lerp(edges[26], point9, parameterBracketToDouble);
                    value = v29.ToString();
                }
                else if (parameterName == "OnLineCenterOfLowerT")
                {
                    Point point10 = edges[21];
                    Point v30 = Line.Lerp(edges[25], point10, parameterBracketToDouble);
                    value = v30.ToString();
                }
                else if (parameterName == "OnLineBottomOfLower")
                {
                    Point point11 = edges[3];
                    Point v31 = Line.Lerp(edges[11], point11, parameterBracketToDouble);
                    value = v31.ToString();
                }
                else if (parameterName == "OnLineBottomOfLowerIn")
                {
                    Point point12 = edges[4];
                    Point v32 = Line.Lerp(edges[12], point12, parameterBracketToDouble);
                    value = v32.ToString();
                }
                else if (parameterName == "OnLineTopOfLower")
                {
                    Point point13 = edges[2];
                    Point v33 = Line.Lerp(edges[10], point13, parameterBracketToDouble);
                    value = v33.ToString();
                }
                else if (parameterName == "OnLineTopOfLowerIn")
                {
                    Point point14 = edges[17];
                    Point v34 = Line.Lerp(edges[19], point14, parameterBracketToDouble);
                    value = v34.ToString();
                }
                else if (parameterName == "OnLineBottomOfUpper")
                {
                    Point point15 = edges[0];
                    Point v35 = Line.Lerp(edges[8], point15, parameterBracketToDouble);
                    value = v35.ToString();
                }
                else if (parameterName == "OnLineBottomOfUpperIn")
                {
                    Point point16 = edges[7];
                    Point v36 = Line.Lerp(edges[15], point16, parameterBracketToDouble);
                    value = v36.ToString();
                }
                else if (parameterName == "OnLineTopOfUpper")
                {
                    Point point17 = edges[1];
                    Point v37 = Line.Lerp(edges[9], point17, parameterBracketToDouble);
                    value = v37.ToString();
                }
                else if (parameterName == "OnLineTopOfUpperIn")
                {
                    Point point18 = edges[16];
                    Point v38 = Line.Lerp(edges[18], point18, parameterBracketToDouble);
                    value = v38.ToString();
                }
                else if (parameterName == "OnLineCenterOfLower")
                {
                    // The center-line names interpolate between computed midpoints rather than raw
                    // Edges entries, matching the center lines in CreateSearchPoints.
                    Point rightMiddlePointOfLower = RightMiddlePointOfLower;
                    Point v39 = Line.Lerp(LeftMiddlePointOfLower, rightMiddlePointOfLower, parameterBracketToDouble);
                    value = v39.ToString();
                }
                else if (parameterName == "OnLineCenterOfUpper")
                {
                    Point rightMiddlePointOfUpper = RightMiddlePointOfUpper;
                    Point v40 = Line.Lerp(LeftMiddlePointOfUpper, rightMiddlePointOfUpper, parameterBracketToDouble);
                    value = v40.ToString();
                }
                else if (parameterName == "OnLineCenterOfMiddle")
                {
                    Point rightTopPointOfMiddle = RightTopPointOfMiddle;
                    Point v41 = Line.Lerp(LeftTopPointOfMiddle, rightTopPointOfMiddle, parameterBracketToDouble);
                    value = v41.ToString();
                }
                else if (parameterName == "OnLineCenterOfMiddleIn")
                {
                    Point rightTopPointOfMiddleIn = RightTopPointOfMiddleIn;
                    Point v42 = Line.Lerp(LeftTopPointOfMiddleIn, rightTopPointOfMiddleIn, parameterBracketToDouble);
                    value = v42.ToString();
                }
                else
                {
                    // Unknown names return false and leave value as the caller passed it.
                    GC.KeepAlive(this);
                    return false;
                }
            }
            // Every matched name, in either the first chain or the on-line chain, ends here with
            // true.
            return true;
        }

        /// <summary>
        /// パラメータを設定する
        /// </summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">パラメータ値</param>
        /// <returns>設定できたらtrue</returns>
        public override bool SetParameter(string name, string value)
        {
            // The base class gets the first chance to handle the name.
            if (base.SetParameter(name, value))
            {
                return true;
            }
            Point basePoint;
            Point yVector;
            // Names are compared exactly as given, without the GetParameterName step that
            // GetParameter uses. Read-only names such as Normal, LightGaugeSteelType, FormatedSize
            // and the corner points fall through to false.
            if (name == "Vector")
            {
                // The parsed direction goes through the Vector setter, which negates it into the
                // solid and records a Backup only if it changed.
                Point point2 = Point.Parse(value);
                Vector = point2;
            }
            else if (name == "YVector")
            {
                yVector = Point.Parse(value);
                YVector = yVector;
            }
            else if (name == "PenColor")
            {
                PenColor = StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                PenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                PenPattern = StringConvert.ToInt16(value);
            }
            else if (name == "HatchStyleType")
            {
                HatchStyleType = StringConvert.ToInt16(value);
            }
            else if (name == "HatchPitch")
            {
                HatchPitch = StringConvert.ToSingle(value);
            }
            else if (name == "HatchWidth")
            {
                HatchWidth = StringConvert.ToInt16(value);
            }
            else if (name == "Paint")
            {
                Paint = StringConvert.ToEnum<PaintFlags>(value);
            }
            else if (name == "CGColor")
            {
                CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == "Length")
            {
                // Length goes through the Depth setter, so it is rounded and then corrected
                // against the bounding box.
                Depth = StringConvert.ToDouble(value);
            }
            else if (name == "SizeT1")
            {
                // SizeT1 and SizeT2 both set the one shared Thickness, so whichever is applied
                // last wins.
                Thickness = StringConvert.ToDouble(value);
            }
            else if (name == "SizeT2")
            {
                Thickness = StringConvert.ToDouble(value);
            }
            else if (name == "SizeA")
            {
                HeightA = StringConvert.ToDouble(value);
            }
            else if (name == "SizeB")
            {
                HeightB = StringConvert.ToDouble(value);
            }
            else if (name == "Height")
            {
                // Height and Height_NoCommand both go through Interval, which shifts the base
                // point Z differently for vertical and other members.
                Interval = StringConvert.ToDouble(value);
            }
            else if (name == "Height_NoCommand")
            {
                Interval = StringConvert.ToDouble(value);
            }
            else if (name == "TopHeight")
            {
                IntervalFromTop = StringConvert.ToDouble(value);
            }
            else if (name == "BottomHeight")
            {
                IntervalFromBottom = StringConvert.ToDouble(value);
            }
            else if (name == "BaseFloorName")
            {
                BaseFloorName = value;
            }
            else if (name == "LightGaugeSteelSizeRunner")
            {
                // The size string is parsed and split into HeightA, HeightB and Thickness through
                // their setters.
                LightGaugeSteelSize = value;
            }
            else if (name == "HaveBrokenLine")
            {
                HaveBrokenLine = StringConvert.ToBoolean(value);
            }
            else if (name == "BasePoint")
            {
                basePoint = Point.Parse(value);
                BasePoint = basePoint;
            }
            else
            {
                // Unhandled names return false without any Backup.
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// パラメータをチェックする
        /// </summary>
        /// <param name="errs">エラー配列</param>
        public override bool CheckParameters(StringCollection errs)
        {
            // Every rule is checked and every failing message is added, so one call can report
            // several problems. errs may be null when only the result is needed.
            bool result = true;
            if (Depth < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("長さに0以下の数値は指定できません");
                }
            }
            // The t1 and t2 checks test the same Thickness, so a thickness under 0.01 adds two
            // messages.
            if (Thickness < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("サイズt1に0以下の数値は指定できません");
                }
            }
            if (Thickness < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("サイズt2に0以下の数値は指定できません");
                }
            }
            if (HeightA < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("サイズAに0以下の数値は指定できません");
                }
            }
            if (HeightB < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("サイズBに0以下の数値は指定できません");
                }
            }
            // HeightA must be at least twice Thickness: with Thickness 0.8, a HeightA of 1.6
            // passes and 1.5 fails. ModifyOnAxis clamps to the same minimum.
            double minHeightA = Thickness * 2.0;
            if (HeightA < minHeightA)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("サイズAとサイズt2の関係は、サイズAがサイズt2の二倍以上である必要があります");
                }
            }
            // HeightB must be at least Thickness, the same minimum that ModifyOnAxis and
            // MeasureMove enforce.
            if (HeightB < Thickness)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("サイズBとサイズt1の関係は、サイズBがサイズt1以上である必要があります");
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// パラメータリンクで使用するパラメータ名一覧を取得する
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // This list carries the same category-prefixed IDs as GetPropertyIDs, except
            // Route.LightGaugeSteelType and Geometry.BasePoint.
            StringCollection stringCollection = base.GetParameterNamesOfParameterLink();
            stringCollection.Add("Design.PenColor");
            stringCollection.Add("Design.PenWidth");
            stringCollection.Add("Design.PenPattern");
            stringCollection.Add("Design.HatchStyleType");
            stringCollection.Add("Design.HatchPitch");
            stringCollection.Add("Design.HatchWidth");
            stringCollection.Add("Design.Paint");
            stringCollection.Add("Design.CGColor");
            stringCollection.Add("Route.Length");
            stringCollection.Add("Route.Height_NoCommand");
            stringCollection.Add("Route.TopHeight");
            stringCollection.Add("Route.BottomHeight");
            stringCollection.Add("Route.BaseFloorName");
            stringCollection.Add("Route.LightGaugeSteelSizeRunner");
            stringCollection.Add("Display.HaveBrokenLine");
            stringCollection.Add("FormatedString.FormatedSize");
            GC.KeepAlive(this);
            return stringCollection;
        }

        /// <summary>
        /// プロパティIDリストを取得する
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Each added ID needs a matching branch in GetPropertyState, otherwise it keeps the
            // base class's None state.
            StringCollection stringCollection = base.GetPropertyIDs(arg);
            stringCollection.Add("Design.PenColor");
            stringCollection.Add("Design.PenWidth");
            stringCollection.Add("Design.PenPattern");
            stringCollection.Add("Design.HatchStyleType");
            stringCollection.Add("Design.HatchPitch");
            stringCollection.Add("Design.HatchWidth");
            stringCollection.Add("Design.Paint");
            stringCollection.Add("Design.CGColor");
            stringCollection.Add("Route.LightGaugeSteelType");
            stringCollection.Add("Route.Length");
            stringCollection.Add("Route.Height_NoCommand");
            stringCollection.Add("Route.TopHeight");
            stringCollection.Add("Route.BottomHeight");
            stringCollection.Add("Route.BaseFloorName");
            stringCollection.Add("Route.LightGaugeSteelSizeRunner");
            stringCollection.Add("Display.HaveBrokenLine");
            stringCollection.Add("FormatedString.FormatedSize");
            stringCollection.Add("Geometry.BasePoint");
            GC.KeepAlive(this);
            return stringCollection;
        }

        /// <summary>
        /// プロパティーの状態を取得する
        /// </summary>
        /// <param name="propertyID">プロパティーID</param>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            // The base class decides first, and this class assigns a state only when the base
            // returns None.
            DbEntity.PropertyState propertyState = base.GetPropertyState(propertyID);
            if (propertyState == DbEntity.PropertyState.None)
            {
                if (propertyID == "Design.PenColor")
                {
                    propertyState = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    propertyState = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    propertyState = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchStyleType")
                {
                    propertyState = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchPitch")
                {
                    DbEntity.PropertyState propertyState2;
                    // Pitch and width are editable only while HatchStyleType is positive; at 0 or
                    // below they are read-only.
                    if (HatchStyleType <= 0)
                    {
                        propertyState2 = DbEntity.PropertyState.ReadOnly;
                    }
                    else
                    {
                        propertyState2 = DbEntity.PropertyState.Normal;
                    }
                    propertyState = propertyState2;
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    DbEntity.PropertyState propertyState3;
                    if (HatchStyleType <= 0)
                    {
                        propertyState3 = DbEntity.PropertyState.ReadOnly;
                    }
                    else
                    {
                        propertyState3 = DbEntity.PropertyState.Normal;
                    }
                    propertyState = propertyState3;
                }
                else if (propertyID == "Design.Paint")
                {
                    propertyState = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    propertyState = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Route.LightGaugeSteelType")
                {
                    // The member type is fixed for this class, so its property is read-only.
                    propertyState = DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Route.Length")
                {
                    propertyState = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Route.Height_NoCommand")
                {
                    propertyState = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Route.TopHeight")
                {
                    propertyState = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Route.BottomHeight")
                {
                    propertyState = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Route.BaseFloorName")
                {
                    propertyState = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Route.LightGaugeSteelSizeRunner")
                {
                    propertyState = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Display.HaveBrokenLine")
                {
                    propertyState = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "FormatedString.FormatedSize")
                {
                    // The formatted size is computed from the dimensions, so it cannot be edited
                    // directly.
                    propertyState = DbEntity.PropertyState.ReadOnly;
                }
                else
                {
                    DbEntity.PropertyState propertyState4;
                    // Any other ID keeps the base state, except Geometry.BasePoint, which is made
                    // editable.
                    if (!(propertyID == "Geometry.BasePoint"))
                    {
                        propertyState4 = propertyState;
                    }
                    else
                    {
                        propertyState4 = DbEntity.PropertyState.Normal;
                    }
                    propertyState = propertyState4;
                }
            }
            GC.KeepAlive(this);
            return propertyState;
        }

        /// <summary>
        /// 図面検査で検査する寸法IDを取得する
        /// </summary>
        /// <param name="arg">図面検査引数</param>
        public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
        {
            // The four IDs are the outer top and bottom lines of each half, each prefixed with
            // "Line." and named as in CreateSearchPoints and GetParameter.
            StringCollection stringCollection = new StringCollection();
            stringCollection.Add("Line." + "OnLineTopOfUpper");
            stringCollection.Add("Line." + "OnLineBottomOfUpper");
            stringCollection.Add("Line." + "OnLineTopOfLower");
            stringCollection.Add("Line." + "OnLineBottomOfLower");
            GC.KeepAlive(this);
            return stringCollection;
        }

        /// <summary>
        /// 標準描画実体を作成する
        /// </summary>
        /// <param name="drawingSurface">図面ビュー</param>
        /// <returns>標準描画実体</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // A null from the base means nothing is drawn for this surface, and null is passed on.
            DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
            {
                return null;
            }
            Color color = default(Color);
            // The check colour is computed only in CheckMode; otherwise it stays default.
            if (CheckMode)
            {
                Point basePoint = BasePoint;
                color = base.GetDisplayCheckColor(basePoint);
            }
            bool wasClipped = false;
            // Clip checking is on only when the draw entity is not using a temporary colour. The
            // flag passes through a byte on its way back to bool.
            byte b = (byte)(!drawEntity.TemporaryColor ? 1 : 0);
            PrimitiveList primitives = GetPrimitives(drawingSurface, b != 0, ref wasClipped);
            // When trimming happened and the surface shows clipped parts, the untrimmed shape is
            // added first. It is drawn from clones with pen colour 1000 and HL_NoneHiddenLine set,
            // and the trimmed primitives are added after it.
            if (wasClipped && base.IsShowClipped(drawingSurface))
            {
                foreach (Primitive primitive in GetPrimitives(drawingSurface, false))
                {
                    Primitive primitive2 = primitive.Clone();
                    primitive2.HL_NoneHiddenLine = true;
                    primitive2.SetPenColor((short)1000);
                    primitive2.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }
            }
            foreach (Primitive primitive3 in primitives)
            {
                // Each primitive goes through GetDrawingsComparisonAndCheckModePrimitive with the
                // check colour, which is still default when CheckMode is off.
                Primitive comparisonAndCheckModePrimitive = base.GetDrawingsComparisonAndCheckModePrimitive(primitive3, color);
                comparisonAndCheckModePrimitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }
            GC.KeepAlive(this);
            return drawEntity;
        }

        /// <summary>
        /// 部材リストを取得する
        /// </summary>
        /// <param name="drawingSurface">図面ビュー</param>
        /// <returns>部材リスト</returns>
        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            // A null from the base means no export for this surface.
            ExportPrimitives exportPrimitives = base.CreateBasicExportPrimitives(drawingSurface);
            if (exportPrimitives == null)
            {
                return null;
            }
            Color color = default(Color);
            if (CheckMode)
            {
                Point basePoint = BasePoint;
                color = base.GetDisplayCheckColor(basePoint);
            }
            // Export always clip-checks. Each primitive is cloned before recolouring because the
            // unclipped path returns the entity's own solid.
            foreach (Primitive primitive in GetPrimitives(drawingSurface, true))
            {
                Primitive primitive2 = primitive.Clone();
                if (CheckMode)
                {
                    primitive2.SetPenColor(color);
                }
                exportPrimitives.Add(primitive2);
            }
            GC.KeepAlive(this);
            return exportPrimitives;
        }

        /// <summary>
        /// 特徴点を作成する
        /// </summary>
        /// <param name="drawingSurface">図面ビュー</param>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // The names registered here are the same strings GetParameter answers, which lets
            // MeasureMove turn a snapped name back into coordinates. Rename both together.
            SearchPoints searchPoints = new SearchPoints();

            //端点
            Point point = RightTopPointOfLower;
            searchPoints.AddPoint("RightTopPointOfLower", point, drawingSurface);
            Point point2 = RightBottomPointOfLower;
            searchPoints.AddPoint("RightBottomPointOfLower", point2, drawingSurface);
            Point point3 = LeftTopPointOfLower;
            searchPoints.AddPoint("LeftTopPointOfLower", point3, drawingSurface);
            Point point4 = LeftBottomPointOfLower;
            searchPoints.AddPoint("LeftBottomPointOfLower", point4, drawingSurface);
            Point point5 = RightTopPointOfUpper;
            searchPoints.AddPoint("RightTopPointOfUpper", point5, drawingSurface);
            Point point6 = RightBottomPointOfUpper;
            searchPoints.AddPoint("RightBottomPointOfUpper", point6, drawingSurface);
            Point point7 = LeftTopPointOfUpper;
            searchPoints.AddPoint("LeftTopPointOfUpper", point7, drawingSurface);
            Point point8 = LeftBottomPointOfUpper;
            searchPoints.AddPoint("LeftBottomPointOfUpper", point8, drawingSurface);

            //中間点
            Point point9 = LeftPoint;
            searchPoints.AddPoint("LeftPoint", point9, drawingSurface);
            Point point10 = RightPoint;
            searchPoints.AddPoint("RightPoint", point10, drawingSurface);

            //辺線
            PointArray edges = primitive.Edges;
            // Each line is built from the same two Edges indexes, in the same order, as the
            // matching OnLine entry in GetParameter.
            Point point11 = edges[3];
            Point point12 = edges[2];
            Line line = new Line(point12, point11);
            searchPoints.AddOnLine("OnLineRightOfLower", line, drawingSurface);
            Point point13 = edges[2];
            Point point14 = edges[10];
            Line line2 = new Line(point14, point13);
            searchPoints.AddOnLine("OnLineTopOfLower", line2, drawingSurface);
            Point point15 = edges[11];
            Point point16 = edges[10];
            Line line3 = new Line(point16, point15);
            searchPoints.AddOnLine("OnLineLeftOfLower", line3, drawingSurface);
            Point point17 = edges[3];
            Point point18 = edges[11];
            Line line4 = new Line(point18, point17);
            searchPoints.AddOnLine("OnLineBottomOfLower", line4, drawingSurface);
            Point point19 = edges[0];
            Point point20 = edges[1];
            Line line5 = new Line(point20, point19);
            searchPoints.AddOnLine("OnLineRightOfUpper", line5, drawingSurface);
            Point point21 = edges[1];
            Point point22 = edges[9];
            Line line6 = new Line(point22, point21);
            searchPoints.AddOnLine("OnLineTopOfUpper", line6, drawingSurface);
            Point point23 = edges[8];
            Point point24 = edges[9];
            Line line7 = new Line(point24, point23);
            searchPoints.AddOnLine("OnLineLeftOfUpper", line7, drawingSurface);
            Point point25 = edges[0];
            Point point26 = edges[8];
            Line line8 = new Line(point26, point25);
            searchPoints.AddOnLine("OnLineBottomOfUpper", line8, drawingSurface);
            Point point27 = edges[3];
            Point point28 = edges[0];
            Line line9 = new Line(point28, point27);
            searchPoints.AddOnLine("OnLineRightOfMiddleBottom", line9, drawingSurface);
            Point point29 = edges[2];
            Point point30 = edges[1];
            Line line10 = new Line(point30, point29);
            searchPoints.AddOnLine("OnLineRightOfMiddleTop", line10, drawingSurface);
            Point point31 = edges[10];
            Point point32 = edges[9];
            Line line11 = new Line(point32, point31);
            searchPoints.AddOnLine("OnLineLeftOfMiddleTop", line11, drawingSurface);
            Point point33 = edges[11];
            Point point34 = edges[8];
            Line line12 = new Line(point34, point33);
            searchPoints.AddOnLine("OnLineLeftOfMiddleBottom", line12, drawingSurface);

            //辺の内側の線
            Point point35 = edges[4];
            // The inner lines use Edges indexes that are not among the eight corners, paired
            // exactly as the "In" and center entries in GetParameter pair them.
            Point point36 = edges[17];
            Line line13 = new Line(point36, point35);
            searchPoints.AddOnLine("OnLineRightOfLowerIn", line13, drawingSurface);
            Point point37 = edges[17];
            Point point38 = edges[19];
            Line line14 = new Line(point38, point37);
            searchPoints.AddOnLine("OnLineTopOfLowerIn", line14, drawingSurface);
            Point point39 = edges[12];
            Point point40 = edges[19];
            Line line15 = new Line(point40, point39);
            searchPoints.AddOnLine("OnLineLeftOfLowerIn", line15, drawingSurface);
            Point point41 = edges[4];
            Point point42 = edges[12];
            Line line16 = new Line(point42, point41);
            searchPoints.AddOnLine("OnLineBottomOfLowerIn", line16, drawingSurface);
            Point point43 = edges[7];
            Point point44 = edges[16];
            Line line17 = new Line(point44, point43);
            searchPoints.AddOnLine("OnLineRightOfUpperIn", line17, drawingSurface);
            Point point45 = edges[16];
            Point point46 = edges[18];
            Line line18 = new Line(point46, point45);
            searchPoints.AddOnLine("OnLineTopOfUpperIn", line18, drawingSurface);
            Point point47 = edges[15];
            Point point48 = edges[18];
            Line line19 = new Line(point48, point47);
            searchPoints.AddOnLine("OnLineLeftOfUpperIn", line19, drawingSurface);
            Point point49 = edges[7];
            Point point50 = edges[15];
            Line line20 = new Line(point50, point49);
            searchPoints.AddOnLine("OnLineBottomOfUpperIn", line20, drawingSurface);
            Point point51 = edges[23];
            Point point52 = edges[27];
            Line line21 = new Line(point52, point51);
            searchPoints.AddOnLine("OnLineCenterOfUpperB", line21, drawingSurface);
            Point point53 = edges[20];
            Point point54 = edges[24];
            Line line22 = new Line(point54, point53);
            searchPoints.AddOnLine("OnLineCenterOfUpperT", line22, drawingSurface);
            Point point55 = edges[22];
            Point point56 = edges[26];
            Line line23 = new Line(point56, point55);
            searchPoints.AddOnLine("OnLineCenterOfLowerB", line23, drawingSurface);
            Point point57 = edges[21];
            Point point58 = edges[25];
            Line line24 = new Line(point58, point57);
            searchPoints.AddOnLine("OnLineCenterOfLowerT", line24, drawingSurface);
            Point point59 = edges[22];
            Point point60 = edges[23];
            Line line25 = new Line(point60, point59);
            searchPoints.AddOnLine("OnLineRightOfMiddleCenterB", line25, drawingSurface);
            Point point61 = edges[21];
            Point point62 = edges[20];
            Line line26 = new Line(point62, point61);
            searchPoints.AddOnLine("OnLineRightOfMiddleCenterT", line26, drawingSurface);
            Point point63 = edges[26];
            Point point64 = edges[27];
            Line line27 = new Line(point64, point63);
            searchPoints.AddOnLine("OnLineLeftOfMiddleCenterB", line27, drawingSurface);
            Point point65 = edges[25];
            Point point66 = edges[24];
            Line line28 = new Line(point66, point65);
            searchPoints.AddOnLine("OnLineLeftOfMiddleCenterT", line28, drawingSurface);

            //中心線
            Point rightMiddlePointOfLower = RightMiddlePointOfLower;
            // The center lines join computed midpoints of the sides, in the same left-to-right
            // order GetParameter interpolates them.
            Point leftMiddlePointOfLower = LeftMiddlePointOfLower;
            Line line29 = new Line(leftMiddlePointOfLower, rightMiddlePointOfLower);
            searchPoints.AddOnLine("OnLineCenterOfLower", line29, drawingSurface);
            Point rightMiddlePointOfUpper = RightMiddlePointOfUpper;
            Point leftMiddlePointOfUpper = LeftMiddlePointOfUpper;
            Line line30 = new Line(leftMiddlePointOfUpper, rightMiddlePointOfUpper);
            searchPoints.AddOnLine("OnLineCenterOfUpper", line30, drawingSurface);
            Point rightTopPointOfMiddle = RightTopPointOfMiddle;
            Point leftTopPointOfMiddle = LeftTopPointOfMiddle;
            Line line31 = new Line(leftTopPointOfMiddle, rightTopPointOfMiddle);
            searchPoints.AddOnLine("OnLineCenterOfMiddle", line31, drawingSurface);
            Point rightTopPointOfMiddleIn = RightTopPointOfMiddleIn;
            Point leftTopPointOfMiddleIn = LeftTopPointOfMiddleIn;
            Line line32 = new Line(leftTopPointOfMiddleIn, rightTopPointOfMiddleIn);
            searchPoints.AddOnLine("OnLineCenterOfMiddleIn", line32, drawingSurface);
            GC.KeepAlive(this);
            return searchPoints;
        }

        /// <summary>
        /// 移動 回転 拡大 反転時に動的に動かす点を作成する
        /// </summary>
        /// <param name="drawingSurface">図面ビュー</param>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();
            // The LeftPoint tracker works along -Vector and the RightPoint tracker along Vector.
            // Their names are the ones ModifyOnAxis checks for length changes.
            Tracker t = CreateModifyOnAxisTracker(drawingSurface, "LeftPoint", LeftPoint, LeftPoint, Vector * -1.0);
            trackers.Add(t);
            Tracker t2 = CreateModifyOnAxisTracker(drawingSurface, "RightPoint", RightPoint, RightPoint, Vector);
            trackers.Add(t2);
            // Rotation and move handles both sit on the base point. The rotate angle is derived
            // from Normal and Vector.
            Tracker t3 = CreateRotateTracker(drawingSurface, BasePoint, GetRotateTrackerAngle(Normal, Vector, null));
            trackers.Add(t3);
            Tracker item = CreateMoveTracker(drawingSurface, BasePoint);
            trackers.Add(item);
            GC.KeepAlive(this);
            return trackers;
        }

        /// <summary>
        /// 隠線用実体を作成する
        /// </summary>
        /// <param name="drawingSurface">図面ビュー</param>
        /// <param name="gap">隙間</param>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            // A null from the base means no hidden-line output.
            HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, gap);
            if (hiddenEntity == null)
            {
                return null;
            }
            // Uses the clip-checked primitives, as export does, but adds them directly without
            // cloning.
            foreach (Primitive primitive in GetPrimitives(drawingSurface, true))
            {
                primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            }
            GC.KeepAlive(this);
            return hiddenEntity;
        }

        /// <summary>
        /// シェーディング用実体を作成する
        /// </summary>
        /// <param name="shadingDocument">シェーディングドキュメント</param>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null)
            {
                return null;
            }
            // Shading uses the whole solid without clipping. In CheckMode a clone receives the
            // check colour, so the stored solid's colour is not changed.
            if (CheckMode)
            {
                Primitive primitive = (Primitive)this.primitive.Clone();
                Point basePoint = BasePoint;
                Color displayCheckColor = base.GetDisplayCheckColor(basePoint);
                primitive.SetCGColor(displayCheckColor);
                primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
            }
            else
            {
                this.primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
            }
            GC.KeepAlive(this);
            return shadingEntity;
        }

        /// <summary>
        /// バウンダリボックス取得
        /// </summary>
        /// <param name="drawingSurface">ドローイングビュー</param>
        /// <returns>バウンダリボックス</returns>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            // Only Center is set, at the midpoint of LeftBottomPointOfUpper and
            // RightTopPointOfUpper; every other Box member keeps its default value.
            Box result = default(Box);
            Point point = LeftBottomPointOfUpper;
            Point center = (RightTopPointOfUpper + point) * 0.5;
            result.Center = center;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 境界ボックスを取得する
        /// </summary>
        public override Box GetBoundingBox()
        {
            // This full box from the solid is also what the Depth property measures.
            Box boundingBox = primitive.GetBoundingBox();
            GC.KeepAlive(this);
            return boundingBox;
        }

        /// <summary>
        /// エンティティがビューポートの図面範囲に交差するかどうかを返す
        /// </summary>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            // Only the center-line segment from GetClipBaseLine is tested against the clip box; it
            // is the same line GetPrimitives clips.
            Line clipBaseLine = GetClipBaseLine();
            bool result = clipBox.Intersects(clipBaseLine);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// エクスポート集計用選択対象アイテムであるか
        /// </summary>
        public override bool IsExpSelItem()
        {
            return true;
        }

        /// <summary>
        /// エクスポート集計用 フロア
        /// </summary>
        public override string GetExpSelFloor()
        {
            // The export floor is the possibly derived BaseFloorName.
            return BaseFloorName;
        }

        /// <summary>
        /// エクスポート集計用 グループ名
        /// </summary>
        public override string GetExpSelGroup()
        {
            return EntityType;
        }

        /// <summary>
        /// エクスポート集計用 アイテム名
        /// </summary>
        public override string GetExpSelItem()
        {
            // Joins EntityType, a backslash and HeightA×HeightB×Thickness, for example ending in
            // \65×40×0.8. It has neither the ランナー prefix nor the trailing t of FormatedSize.
            string childClassName = "\\";
            string x = "×";
            string x2 = "×";
            string value = EntityType + childClassName + HeightA + x2 + HeightB + x + Thickness;
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 干渉対象の法線を取得する
        /// </summary>
        public override Point GetInterferenceNormal()
        {
            // Interference checks use the same frame as the route interfaces: Normal here and
            // Vector below.
            return Normal;
        }

        /// <summary>
        /// 干渉対象のベクトルを取得する
        /// </summary>
        public override Point GetInterferenceVector()
        {
            return Vector;
        }
        #endregion

        #region IMove インターフェース実装
        /// <summary>
        /// 移動する
        /// </summary>
        /// <param name="arg">移動引数</param>
        public virtual void Move(MoveArg arg)
        {
            // The whole solid is translated by the move vector after a Backup.
            Backup();
            primitive.Move(arg.MoveVector);
            GC.KeepAlive(this);
        }
        #endregion

        #region IRotate インターフェース実装
        /// <summary>
        /// 回転する
        /// </summary>
        /// <param name="arg">回転引数</param>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();
            // Moving the solid by the negated base point, applying the matrix, then moving it back
            // makes the rotation turn about arg.BasePoint instead of the origin. The three steps
            // must stay in this order.
            Point basePoint = -arg.BasePoint;
            primitive.Move(basePoint);
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        #endregion

        #region IScale インターフェース実装
        /// <summary>
        /// 拡大縮小する
        /// </summary>
        /// <param name="arg">拡大縮小引数</param>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();
            // The same translate, apply, translate-back sequence as Rotate, so distances are
            // scaled about arg.BasePoint.
            Point basePoint = -arg.BasePoint;
            primitive.Move(basePoint);
            primitive.Scale(arg.Scale);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        #endregion

        #region IReverse インターフェース実装
        /// <summary>
        /// 反転する
        /// </summary>
        /// <param name="arg">反転引数</param>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();
            // Mirrors about arg.BasePoint on the axes flagged in the argument, using the same
            // translate, apply, translate-back sequence.
            Point basePoint = -arg.BasePoint;
            primitive.Move(basePoint);
            primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        #endregion

        #region IMeasure インターフェース実装
        /// <summary>
        /// 寸法による移動をする
        /// </summary>
        /// <param name="arg">寸法による移動引数</param>
        /// <returns>処理結果</returns>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            string value = null;
            // Measuring a point against itself is rejected before any Backup.
            if (arg.BasePointName == arg.MovePointName)
            {
                GC.KeepAlive(this);
                return false;
            }
            Backup();
            value = null;
            // Both point names are resolved through GetParameter and parsed with Point.Parse, so
            // they must be names GetParameter knows, such as the corner, midpoint and on-line
            // names.
            if (!GetParameter(arg.BasePointName, ref value))
            {
                GC.KeepAlive(this);
                return false;
            }
            Point a = Point.Parse(value);
            if (!GetParameter(arg.MovePointName, ref value))
            {
                GC.KeepAlive(this);
                return false;
            }
            Point b = Point.Parse(value);
            Point vector = Vector;
            Point normal = Normal;
            MeasureArg.AxisTypes axisType = arg.GetAxisType(normal, vector);
            // Only a measurement outside the section axes is handled; along-axis changes go
            // through ModifyOnAxis.
            // Only a measure along the member's own X or Y axis (AXIS_X, AXIS_Y) resizes it.
            if (axisType > MeasureArg.AxisTypes.AXIS_Y)
            {
                GC.KeepAlive(this);
                return false;
            }
            Rectangle rectangle = default(Rectangle);
            // The rectangle is centred half of HeightB along -YVector from the base point, with
            // Width as the length, Height as HeightB, and the member's Normal and Vector as its
            // orientation. HeightA is never changed by this path.
            rectangle.Center = BasePoint + -YVector * (HeightB * 0.5);
            rectangle.Width = Depth;
            rectangle.Height = HeightB;
            rectangle.Normal = Normal;
            rectangle.Vector = Vector;
            // If MeasureMoveRectangle can't apply the move, the member's dimensions and position
            // are left unchanged.
            if (!arg.MeasureMoveRectangle(ref rectangle, a, b))
            {
                GC.KeepAlive(this);
                return false;
            }
            double height = rectangle.Height;
            // A height below Thickness is raised to Thickness, matching the HeightB rule in
            // CheckParameters.
            if (height < Thickness)
            {
                rectangle.Height = Thickness;
            }
            // Depth and HeightB are assigned before BasePoint. The new base is the midpoint of
            // rectangle edges 0 and 1.
            Depth = rectangle.Width;
            HeightB = rectangle.Height;
            Point edge = rectangle.get_Edge(1);
            Point basePoint = (rectangle.get_Edge(0) + edge) / 2.0;
            BasePoint = basePoint;
            GC.KeepAlive(this);
            return true;
        }
        #endregion

        #region ICreatePrimitiveList インターフェース実装
        /// <summary>
        /// 構造物リストを作成する
        /// </summary>
        /// <returns>構造物リスト</returns>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            PrimitiveList primitiveList = new PrimitiveList();
            // A clone is returned so callers can change the list without touching the entity's own
            // solid.
            primitiveList.Add(primitive.Clone());
            GC.KeepAlive(this);
            return primitiveList;
        }
        #endregion

        #region IModifyOnAxis インターフェース実装
        /// <summary>
        /// 寸法をガイドに伸縮する
        /// </summary>
        /// <param name="arg">寸法をガイドに伸縮引数</param>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // Backup runs for every call, including names this method then ignores.
            Backup();
            if (!(arg.Name == "LeftPoint") && !(arg.Name == "RightPoint"))
            {
                double minHeightA;
                if (arg.Name == "TopPointOfLower")
                {
                    double value = arg.Value;
                    // GetAboveMinimumValue receives the current HeightA and the dragged amount.
                    // The result is then raised to twice Thickness if needed, so a Thickness of
                    // 0.8 keeps HeightA at least 1.6.
                    HeightA = Calc.GetAboveMinimumValue(false, HeightA, value);
                    minHeightA = Thickness * 2.0;
                    if (HeightA < minHeightA)
                    {
                        HeightA = Thickness * 2.0;
                    }
                }
                else if (arg.Name == "BottomPointOfUpper" || arg.Name == "BottomPointOfLower")
                {
                    double value = arg.Value;
                    // Both bottom handles change HeightB, which is then raised to Thickness if it
                    // falls below it.
                    HeightB = Calc.GetAboveMinimumValue(false, HeightB, value);
                    if (HeightB < Thickness)
                    {
                        HeightB = Thickness;
                    }
                }
            }
            else if (arg.basePointIsCenter)
            {
                // With the base point as centre both ends move, so the length changes by twice the
                // dragged amount: a Depth of 1000 and a drag of 50 give 1100.
                double depthChange = arg.Value * 2.0;
                double newDepth = Depth + depthChange;
                // The trial length is written straight into the solid so GetMinSteelLength
                // measures the new shape. A negative result is subtracted, lengthening the member
                // by that amount; -15 turns 1100 into 1115.
                primitive.Depth = newDepth;
                double minSteelLength = GetMinSteelLength();
                if (minSteelLength < 0.0)
                {
                    newDepth -= minSteelLength;
                }
                // The Depth setter then rounds the value and corrects it against the bounding box.
                Depth = newDepth;
            }
            else
            {
                // The old length is saved before the trial write because the Depth getter reads
                // the solid's bounding box, which changes once primitive.Depth is set.
                double depth = Depth;
                double value = arg.Value;
                double newDepth2 = Depth + value;
                primitive.Depth = newDepth2;
                double minSteelLength2 = GetMinSteelLength();
                if (minSteelLength2 < 0.0)
                {
                    newDepth2 -= minSteelLength2;
                }
                // Only the dragged end moves, because the base shifts by half the change toward
                // that end. Dragging RightPoint by 100 from 1000 gives 1100 and moves the base 50
                // along Vector, so the left end stays where it was.
                if (arg.Name == "RightPoint")
                {
                    Point v = Vector * ((depth - newDepth2) * 0.5);
                    Point basePoint = BasePoint - v;
                    BasePoint = basePoint;
                }
                else
                {
                    // For LeftPoint the shift has the opposite sign: growing from 1000 to 1100
                    // moves the base 50 along -Vector, so the right end stays put.
                    Point v = Vector * ((depth - newDepth2) * 0.5);
                    Point basePoint = BasePoint + v;
                    BasePoint = basePoint;
                }
                Depth = newDepth2;
            }
        }
        #endregion

        #region IRouteInfomation インターフェース実装
        /// <summary>
        /// ルート情報を示すための、図形上の基点を取得する
        /// </summary>
        /// <param name="connectCenter">軸方向で考えるか</param>
        /// <returns>基点</returns>
        public virtual Point GetRouteInfomationBasePoint(bool connectCenter)
        {
            // connectCenter is not used. The result is the midpoint of StartPoint and EndPoint,
            // which is the base point moved half of HeightB along -YVector and half of HeightA
            // along -Normal.
            Point endPoint = EndPoint;
            Point value = (StartPoint + endPoint) * 0.5;
            GC.KeepAlive(this);
            return value;
        }
        #endregion

        #region IFrameRoute インターフェース実装
        /// <summary>
        /// ルートベクトルを取得する
        /// </summary>
        /// <returns>ベクトル</returns>
        public virtual Point GetFrameRouteVector()
        {
            return Vector;
        }

        /// <summary>
        /// ルートの法線を取得する
        /// </summary>
        /// <returns>法線</returns>
        public virtual Point GetFrameRouteNormal()
        {
            return Normal;
        }

        /// <summary>
        /// 水平方向の幅を取得する
        /// </summary>
        /// <returns>幅</returns>
        public virtual double GetFrameShapeWidth()
        {
            // The route frame is HeightB wide and HeightA high.
            return HeightB;
        }

        /// <summary>
        /// 垂直方向の幅を取得する
        /// </summary>
        /// <returns>高さ</returns>
        public virtual double GetFrameShapeHeight()
        {
            return HeightA;
        }

        /// <summary>
        /// ルート情報の文字の配置を取得する
        /// </summary>
        /// <returns>文字の配置</returns>
        public virtual Alignment GetFrameRouteInfomationTextAlignment()
        {
            return Alignment.Center;
        }
        #endregion

        #region IStretch インターフェース実装
        /// <summary>
        /// ストレッチをする
        /// </summary>
        /// <param name="arg">ストレッチ用引数</param>
        public virtual void Stretch(StretchArg arg)
        {
            bool invertValue = false;
            Point endPoint = EndPoint;
            Point startPoint = StartPoint;
            // StretchDirection reports whether the selection range stretches this member, and it
            // sets invertValue, which flips the sign of the movement below.
            if (arg.SelectRange.StretchDirection(startPoint, endPoint, ref invertValue))
            {
                Point startPoint2 = StartPoint;
                // Only the part of the move vector that lies along StartPoint to EndPoint counts.
                Point v = EndPoint - startPoint2;
                Point point = v.UnitVector();
                double moveAlong = arg.MoveVector.ComponentsOfVector(point);
                double value;
                if (invertValue)
                {
                    value = -moveAlong;
                }
                else
                {
                    value = moveAlong;
                }
                double newDepth = Depth + value;
                // The new length is raised to at least GetEdgeLength. If it is still below 0.01,
                // the member is deleted instead of resized.
                double edgeLength = GetEdgeLength();
                if (newDepth < edgeLength)
                {
                    newDepth = edgeLength;
                }
                if (newDepth < 0.01)
                {
                    Delete();
                    return;
                }
                // Depth 1000 and +200 along the axis without inversion give 1200. v3 becomes
                // Vector×100, so the base moves 100, StartPoint stays where it was and EndPoint
                // moves 200.
                Point v2 = Vector * ((Depth - newDepth) * 0.5);
                Point v3;
                if (invertValue)
                {
                    v3 = v2;
                }
                else
                {
                    v3 = -v2;
                }
                Point basePoint = BasePoint + v3;
                BasePoint = basePoint;
                // BasePoint is moved before Depth is set, and each setter records its own Backup.
                Depth = newDepth;
            }
        }
        #endregion

        #region 類似形状比較
        /// <summary>
        /// 形状が類似しているか
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            SteelOfCType steelOfCType;
            SteelOfCType steelOfCType2;
            LightGaugeSteelOfRunnerType lightGaugeSteelOfRunnerType = entity as LightGaugeSteelOfRunnerType;
            // Only another runner can match; any other entity type gives false.
            if (lightGaugeSteelOfRunnerType == null)
            {
                return false;
            }
            steelOfCType2 = this.primitive;
            steelOfCType = lightGaugeSteelOfRunnerType.primitive;
            // External entities are compared at their placed position. The solid is cloned before
            // it is moved, so neither entity's stored solid changes.
            if (base.IsExternal)
            {
                steelOfCType2 = (SteelOfCType)steelOfCType2.Clone();
                Point externalBasePoint = base.ExternalBasePoint;
                steelOfCType2.Move(externalBasePoint);
            }
            if (entity.IsExternal)
            {
                steelOfCType = (SteelOfCType)steelOfCType.Clone();
                Point externalBasePoint = entity.ExternalBasePoint;
                steelOfCType.Move(externalBasePoint);
            }
            // The two solids are compared with SteelOfCType.IsNear at a tolerance of 0.001.
            if (!steelOfCType2.IsNear(steelOfCType, 0.001))
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        #endregion
    }
}
