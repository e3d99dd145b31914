/*
 * Models a fire or smoke compartment as an ordered point list plus a vertical depth, read by
 * FireRetardingType as an open wall polyline, a three-point arc or a closed floor polygon. Most
 * mutators call Backup before changing state, and geometry changes call
 * ReNewFireCompartmentBoundingBox to keep the matching Database.FireCompartments record in step;
 * database events create, refresh or remove that record. GetPassPoint turns the points into lower
 * and upper outlines that feed primitives, clipping, bounding boxes, hit tests, snaps and
 * penetration items. Height is BasePoint's Z and Depth the vertical extent; IntervalFromTop and
 * IntervalFromBottom restate both relative to BaseFloorName's floor.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Arc = ValleLia.Math.Arc;
using Color = System.Drawing.Color;
using Line = ValleLia.Math.Line;
using Mesh = ValleLia.Math.Mesh;
using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;
using PolygonMesh = ValleLia.Primitives.PolygonMesh;
using Polyface = ValleLia.Math.Polyface;
using Polyline = ValleLia.Primitives.Polyline;
using Rectangle = ValleLia.Math.Rectangle;

#endregion

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 竪穴区画が定義されるEntity。
    /// </summary>
    public partial class FireCompartment :
        ArchitectureEntity,
        IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyPoint, IModifyAngle, IModifyOnAxis,
        IBaseFloorName, IFireCompartment
    {
        /// <summary>
        /// 区画タイプ。
        /// </summary>
        private FireRetardingType type;
        /// <summary>
        /// 区画が定義する点の配列。
        /// </summary>
        ///
        /// <remarks>
        /// 区画が定義する点を格納します。
        /// </remarks>
        /// <since>7.0.0.0</since>
        private PointArray divisionPoints;
        /// <summary>
        /// 区画が所属する階。
        /// </summary>
        private string baseFloorName;
        /// <summary>
        /// 区画分類。
        /// </summary>
        private FireCompartmentDivisionType divisionTypeName;
        /// <summary>
        /// 区画名。
        /// </summary>
        private string divisionName;
        /// <summary>
        /// 区画高さ。
        /// </summary>
        private double depth;
        /// <summary>
        /// 塗りつぶしフラグ。
        /// </summary>
        private PaintFlags paint;
        /// <summary>
        /// ペン色。
        /// </summary>
        private short penColor;
        /// <summary>
        /// ペン線の太さ。
        /// </summary>
        private short penWidth;
        /// <summary>
        /// ペン線種。
        /// </summary>
        private short penPattern;
        /// <summary>
        /// ハッチングの種類。
        /// </summary>
        private short hatchStyle;
        /// <summary>
        /// ハッチングピッチ。
        /// </summary>
        private float hatchPitch;
        /// <summary>
        /// ハッチングの太さ。
        /// </summary>
        private short hatchWidth;
        /// <summary>
        /// キャッチピクチャ色。
        /// </summary>
        private uint cgColor;

        /// <summary>
        /// FireCompartment クラスのコンストラクタ。
        /// </summary>
        /// <since>7.0.0.0</since>
        public FireCompartment()
            : base()
        {
            // The point list is created here and afterwards only cleared and refilled, never
            // reassigned, so every member can index it without a null check. Other fields keep
            // their defaults: type is Wall (0), depth 0, and hatchWidth 0, which the HatchWidth
            // getter reports as 1.
            divisionPoints = new PointArray();
        }

        /// <summary>
        /// このEntityの区画が基準としている階名を取得または設定します。
        /// </summary>
        /// <value>階名を表す文字列</value>
        /// <since>7.0.0.0</since>
        public virtual string BaseFloorName
        {
            get
            {
                return baseFloorName;
            }
            set
            {
                // An equal name returns before Backup, so assigning the current floor does
                // nothing. A change moves no points; only IntervalFromTop and IntervalFromBottom,
                // which convert heights relative to this floor, read differently afterwards, so no
                // bounding box refresh is needed.
                if (baseFloorName == value)
                {
                    // GC.KeepAlive(this) only keeps the instance reachable up to this call; it
                    // changes no state or result, and the same call recurs before many returns
                    // below.
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                baseFloorName = value;
            }
        }

        /// <summary>
        /// ペン色を設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public override short PenColor
        {
            get
            {
                return this.penColor;
            }
            set
            {
                // The pen, paint and CG colour setters share one pattern: an equal value returns
                // before Backup, otherwise Backup runs and then the field changes. They do not
                // touch the database bounding box, because they move no point.
                if (this.PenColor == value)
                {

                    return;
                }
                this.Backup();
                this.penColor = value;
            }
        }

        /// <summary>
        /// ペン線の太さを設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public override short PenWidth
        {
            get
            {
                return this.penWidth;
            }
            set
            {
                if (this.penWidth == value)
                {

                    return;
                }
                this.Backup();
                this.penWidth = value;
            }
        }

        /// <summary>
        /// ペン線種を設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public override short PenPattern
        {
            get
            {
                return this.penPattern;
            }
            set
            {
                if (this.penPattern == value)
                {

                    return;
                }
                this.Backup();
                this.penPattern = value;
            }
        }

        /// <summary>
        /// ハッチングの種類を設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public override short HatchStyle
        {
            get
            {
                return this.hatchStyle;
            }
            set
            {
                // A new style also replaces the pitch with that style's default from
                // Application.HatchStyles, so a custom pitch set earlier is lost whenever the
                // style changes.
                if (this.hatchStyle != value)
                {
                    this.Backup();
                    this.hatchStyle = value;
                    this.hatchPitch = Application.HatchStyles.GetHatchPitch(value);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ハッチングの種類に応じたハッチングスタイルを設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public override short HatchStyleType
        {
            get
            {
                // The field holds a style id; the type is looked up from it on every read, so
                // HatchStyleType follows any later change to hatchStyle.
                short styleType = Application.HatchStyles.GetHatchStyleType(this.hatchStyle);
                GC.KeepAlive(this);
                return styleType;
            }
            set
            {
                // Converts a requested style type into an id: GetNearID picks the id of that type
                // closest to the current effective pitch, which is the HatchPitch getter's value
                // and so falls back to the style default when no pitch is stored.
                short id = Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (this.hatchStyle != id)
                {
                    this.Backup();
                    this.hatchStyle = id;
                    // A pitch is filled in only when the new id is positive and no usable pitch
                    // (0.1 or more) is stored; an existing pitch is kept as it is.
                    if (id > 0 && this.hatchPitch < 0.1f)
                    {
                        this.hatchPitch = Application.HatchStyles.GetHatchPitch(id);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ハッチングピッチを設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public override float HatchPitch
        {
            get
            {
                float result = this.hatchPitch;
                // Pitches below 0.1 count as unset, for example 0 on a fresh instance, and the
                // current style's default pitch is returned instead; the field itself stays
                // unchanged.
                if (result < 0.1f)
                {
                    result = Application.HatchStyles.GetHatchPitch(this.hatchStyle);
                }
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (this.hatchPitch == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // Values below 0.1 are dropped without Backup, matching the getter's threshold, so
                // this setter never stores an unset pitch. The equality check above runs first, so
                // an equal value returns there.
                if (value < 0.1f)
                {
                    return;
                }
                this.Backup();
                this.hatchPitch = value;
                // The pitch is stored before the style is re-chosen so that GetNearID reads the
                // new pitch through HatchPitch; the style type stays the same and only the id
                // moves to the one nearest the new pitch.
                this.hatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
            }
        }

        /// <summary>
        /// ハッチングの太さを設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public override short HatchWidth
        {
            get
            {
                short val = this.hatchWidth;
                // A stored 0, the default or a value read from file, is reported as width 1.
                return (val == 0) ? (short)1 : val;
            }
            set
            {
                // Zero is rejected along with an equal value, both without Backup.
                if (this.hatchWidth == value || value == 0)
                {

                    return;
                }
                this.Backup();
                this.hatchWidth = value;
            }
        }

        /// <summary>
        /// 塗りつぶし属性を設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public override PaintFlags Paint
        {
            get
            {
                return this.paint;
            }
            set
            {
                if (this.paint == value)
                {

                    return;
                }
                this.Backup();
                this.paint = value;
            }
        }

        /// <summary>
        /// キャッチピクチャ色を設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public override uint CGColor
        {
            get
            {
                return this.cgColor;
            }
            set
            {
                if (this.cgColor == value)
                {

                    return;
                }
                this.Backup();
                this.cgColor = value;
            }
        }

        /// <summary>
        /// FireCompartmentの基点を設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public override Point BasePoint
        {
            get
            {
                // Works on a copy from GetPoints. For an arc the base is the midpoint of points 0
                // and 1, which ModifyAngle keeps at the arc's S and E, so (0,0,0) and (10,0,0)
                // give (5,0,0); other types use PointArray.CenterPoint. An empty list gives
                // Point.Empty. Height reads this point's Z, so every height calculation depends on
                // this choice.
                PointArray points = this.GetPoints();
                if (points.Count > 0)
                {
                    if (this.Type == FireRetardingType.ArcType)
                    {
                        Point endPoint = points[1];
                        Point result = (points[0] + endPoint) / 2.0;
                        GC.KeepAlive(this);
                        return result;
                    }
                    else
                    {
                        Point result = points.CenterPoint;
                        GC.KeepAlive(this);
                        return result;
                    }
                }
                Point empty = Point.Empty;
                GC.KeepAlive(this);
                return empty;
            }
            set
            {
                // IsNear compares with a tolerance, so a target within it returns without Backup
                // or movement.
                if (this.BasePoint.IsNear(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                Point basePoint = this.BasePoint;
                // The whole shape is translated by the difference, Z included, so this also
                // changes Height; base (5,0,0) and value (5,3,100) move every point by (0,3,100).
                // Move itself also runs Backup and refreshes the bounding box.
                Point moveVector = value - basePoint;
                MoveArg arg = new MoveArg();
                arg.MoveVector = moveVector;
                this.Move(arg);
                ReNewFireCompartmentBoundingBox();
            }
        }

        /// <summary>
        /// 区画を通る点を取得します。
        /// </summary>
        /// <param name="index">区画を通る点の添字</param>
        /// <returns>区画を通る点</returns>
        /// <since>7.0.0.0</since>
        public Point get_PassPoint(int index)
        {
            Point result = new Point();
            // Fallbacks for an index outside the list: an empty list gives Point.Empty; a
            // non-negative index on a Wall or arc gives the last point; a negative index, or any
            // index on a Floor, gives the first point. With three points, index 5 gives point 2
            // for a Wall but point 0 for a Floor, and index -1 gives point 0 for both.
            if (index >= 0 && index < this.divisionPoints.Count)
            {
                result = this.divisionPoints[index];
            }
            else if (this.divisionPoints.Count <= 0)
            {
                result = Point.Empty;
            }
            else if (index >= 0 && this.Type != FireRetardingType.Floor)
            {
                int lastIndex = this.divisionPoints.Count - 1;
                result = this.divisionPoints[lastIndex];
            }
            else
            {
                result = this.divisionPoints[0];
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 区画を通る点を設定します。
        /// </summary>
        /// <param name="index">区画を通る点の添字</param>
        /// <param name="value">設定する座標</param>
        /// <since>7.0.0.0</since>
        public void set_PassPoint(int index, Point value)
        {
            // Indices outside the list are ignored without Backup; this setter never appends a
            // point.
            if (this.divisionPoints.Count > index && 0 <= index)
            {
                // The incoming Z is discarded and replaced by the current Height, so an edited
                // point keeps the level of the shape.
                Point v = new Point(value.X, value.Y, this.Height);
                // Compared after the Z replacement, so a call that differs only in Z is treated as
                // no change.
                if (this.get_PassPoint(index) == v)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                this.divisionPoints[index] = v;
                ReNewFireCompartmentBoundingBox();
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 区画の辺上の点を取得します。
        /// </summary>
        /// <param name="index">辺の添字</param>
        /// <param name="interpolater">辺上の補間値</param>
        /// <returns>辺上の点</returns>
        /// <since>7.0.0.0</since>
        public Point get_OnLinePoint(int index, double interpolater)
        {
            // Lerp interpolates along the edge from S to E, so 0 gives its start, 1 its end and
            // 0.5 its midpoint. An invalid edge index yields a zero-length line from the indexer,
            // so every interpolater then gives the same fallback point.
            Line edgeLine = this[index];
            Point result = edgeLine.Lerp(interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 区画の辺を取得します。
        /// </summary>
        /// <param name="index">辺の添字</param>
        /// <returns>区画の辺</returns>
        /// <since>7.0.0.0</since>
        [IndexerName("EdgeLine")]
        public Line this[int index]
        {
            get
            {
                Line result = new Line();
                // GetLine leaves result untouched when it fails; the fallback then builds a
                // zero-length line at the point get_PassPoint would return, so callers always get
                // a line rather than a failure. The last index of a Wall or arc lands here too,
                // because an open shape has no closing edge.
                if (!this.GetLine(index, ref result))
                {
                    if (this.divisionPoints.Count <= 0)
                    {
                        result.S = Point.Empty;
                    }
                    else if (index >= 0 && this.Type != FireRetardingType.Floor)
                    {
                        int lastIndex = this.divisionPoints.Count - 1;
                        result.S = this.divisionPoints[lastIndex];
                    }
                    else
                    {
                        result.S = this.divisionPoints[0];
                    }
                    result.E = result.S;
                }
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 区画を定義するFireRetardingTypeを設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public FireRetardingType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                // Changing the type changes how every other member reads the same points (open,
                // arc or closed) but moves none of them. The database record's RetardingType is
                // written by ReNewFireCompartmentData, not by this setter.
                if (this.Type != value)
                {
                    this.Backup();
                    this.type = value;
                }
            }
        }

        /// <summary>
        /// 区画分類を取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public FireCompartmentDivisionType DivisionTypeName
        {
            get
            {
                return this.divisionTypeName;
            }
        }

        /// <summary>
        /// 区画名を取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public string DivisionName
        {
            get
            {
                return this.divisionName;
            }
        }

        /// <summary>
        /// 天端の高さを設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public double Height
        {
            get
            {
                // Derived, not stored: the Z of BasePoint, that is of the points' centre or, for
                // an arc, of the midpoint of its two end points.
                Point p = this.BasePoint;
                return p.Z;
            }
            set
            {
                // Calc.RoundEntity runs before the comparison, so a value that rounds to the
                // current height causes no Backup.
                value = Calc.RoundEntity(value);
                if (this.Height == value)
                {

                    return;
                }
                this.Backup();
                // SetHeight rewrites every point's Z while keeping X and Y; Depth is untouched, so
                // the top moves by the same amount as the bottom.
                this.SetHeight(value);
                ReNewFireCompartmentBoundingBox();
            }
        }

        /// <summary>
        /// 区画の高さを設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public double Depth
        {
            get
            {
                return this.depth;
            }
            set
            {
                // Rounded first, as Height is. Walls and arcs cannot hold a depth of zero or less:
                // such values become 0.001 (-5 becomes 0.001), and the second comparison skips
                // Backup when the depth already is 0.001. A Floor accepts any value, including 0
                // and negatives.
                value = Calc.RoundEntity(value);
                if (this.Depth == value)
                {
                    return;
                }
                if (type != FireRetardingType.Floor)
                {
                    if (value <= 0.0)
                    {
                        value = 0.001;
                    }
                    if (this.Depth == value)
                    {
                        return;
                    }
                }
                this.Backup();
                this.depth = value;
                ReNewFireCompartmentBoundingBox();
            }
        }

        /// <summary>
        /// 天端の床高さ基準面を設定・取得します。
        /// </summary>
        /// <since>7.0.0.0</since>
        public double IntervalFromTop
        {
            get
            {
                // The absolute top is Height plus Depth, for example 3000 + 2500 = 5500;
                // FloorHeightSetting then expresses it relative to the floor named by
                // BaseFloorName.
                double height = this.Height;
                double interval = this.Depth + height;
                double result = this.FloorHeightSetting.GetReviceHeightFromFloor(interval, this.BaseFloorName);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (value == this.IntervalFromTop)
                {

                    return;
                }

                // The top must stay strictly above the bottom; a value at or below
                // IntervalFromBottom is ignored without Backup.
                if (value <= this.IntervalFromBottom)
                {

                    return;
                }
                // Only Depth changes, so the bottom (Height) stays put and only the top moves;
                // bottom 200 and new top 2700 give Depth 2500. Depth's own rounding and its 0.001
                // lower limit for walls still apply.
                this.Depth = value - this.IntervalFromBottom;
                ReNewFireCompartmentBoundingBox();
            }
        }

        /// <summary> 
        /// 床の高さ基準面を設定・取得します。
        /// 区画が床の場合、厚みはなし
        /// 区画が壁の場合、高さ基準面
        /// </summary>
        /// <since>7.0.0.0</since>
        public double IntervalFromBottom
        {
            get
            {
                // The absolute Height expressed relative to BaseFloorName's floor.
                double result = this.FloorHeightSetting.GetReviceHeightFromFloor((double)this.Height, this.BaseFloorName);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (value == this.IntervalFromBottom)
                {

                    return;
                }
                // For walls and arcs the new bottom must stay below the current top, otherwise the
                // call is ignored. Floors skip this check because their Depth is forced to 0
                // below.
                if (this.Type != FireRetardingType.Floor && value >= this.IntervalFromTop)
                {

                    return;
                }
                // GetFloorLevel fills floorLevel for the floor name, and 0.0 remains if it does
                // not; adding it turns the floor-relative input back into an absolute height.
                double floorLevel = 0.0;
                this.FloorHeightSetting.GetFloorLevel(this.BaseFloorName, ref floorLevel);
                value = floorLevel + value;
                // The current top is read now, before Height changes, because IntervalFromTop is
                // derived from Height. With floor level 3000, relative top 2500 and new bottom
                // 200, value is 3200 and topInterval 5500, so Depth becomes 2300 and Height 3200,
                // and 3200 + 2300 keeps the top at 5500.
                double topInterval = this.IntervalFromTop + floorLevel;
                if (this.Type == FireRetardingType.Floor)
                {
                    this.Depth = 0;
                }
                else
                {
                    this.Depth = topInterval - value;
                }
                // Height is set last, after Depth was computed from the old top; setting it then
                // moves every point's Z.
                this.Height = value;
                ReNewFireCompartmentBoundingBox();
            }
        }

        /// <summary> 
        /// クリッピング処理対象タイプを取得します。
        /// </summary>
        public override ViewportClip.CutTypes ClipCutType
        {
            get
            {
                // Passed to GetClipBendResult and GetClipPolyfaceResult below, so it selects which
                // clip cut type the viewport applies to this entity.
                return ViewportClip.CutTypes.FireCompartments;
            }
        }

        /// <summary>
        /// 区画を通る点を設定します。
        /// </summary>
        /// <param name="points">区画を通る点の配列</param>
        /// <since>7.0.0.0</since>
        public void SetPoints(PointArray points)
        {
            // ClearPoint also runs Backup and a bounding box refresh, so a full replacement calls
            // Backup twice before the copy. The input array is only read.
            Backup();
            ClearPoint();
            for (int pointIndex = 0; pointIndex < points.Count; ++pointIndex)
            {
                Point p = points[pointIndex];
                this.divisionPoints.Add(p);
            }
            // ZClear receives 0 here, whereas AddPoint passes the Height computed before its
            // insertion.
            this.divisionPoints.ZClear(0);
            this.ReNewFireCompartmentBoundingBox();
        }

        /// <summary>
        /// 区画を通る点を保持するリストを取得します。
        /// </summary>
        /// <returns>区画を通る点を格納したPointArrayオブジェクト</returns>
        /// <since>7.0.0.0</since>
        public PointArray GetPoints()
        {
            // Returns a new array, so callers can add, remove, reorder or replace entries (as
            // ModifyOnAxis and GetPassPoint do) without changing the stored list; edits only take
            // effect through SetPoints or the point setters.
            PointArray result = new PointArray();
            result.Add(this.divisionPoints);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 区画を通る点を追加します。
        /// </summary>
        /// <param name="point">区画を通る点</param>
        /// <since>7.0.0.0</since>
        public void AddPoint(Point point)
        {
            Backup();
            // Height is read before the Add because it is computed from the points' centre;
            // reading it afterwards would already include the new point. ZClear then receives that
            // earlier height.
            double z = this.Height;
            this.divisionPoints.Add(point);
            this.divisionPoints.ZClear(z);
            this.ReNewFireCompartmentBoundingBox();
        }

        /// <summary>
        /// 区画を通る点を削除します。
        /// </summary>
        /// <param name="index">区画を通る点を保持する添字を指定</param>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public bool RemoveAtPoint(int index)
        {
            if (index >= 0 && index < this.divisionPoints.Count)
            {
                this.Backup();
                this.divisionPoints.RemoveAt(index);
                this.ReNewFireCompartmentBoundingBox();
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 区画を通る点を指定した位置に挿入します。
        /// </summary>
        /// <param name="index">挿入する添字</param>
        /// <param name="point">挿入する座標</param>
        /// <returns>挿入処理が成功すればtrue、それ以外はfalse。</returns>
        /// <since>7.0.0.0</since>
        public bool InsertPoint(int index, Point point)
        {
            this.Backup();
            Point centerPoint = this.divisionPoints.CenterPoint;
            // The centre's Z is compared with the inserted point's Z. When the new point lies
            // lower, every existing point moves down to its Z and depth grows by the difference,
            // so the top stays where it was: centre Z 3000 and point Z 2800 put all points at 2800
            // and add 200 to depth. Otherwise the new point takes the centre's Z. The method
            // returns true whenever it reaches the end.
            double maxZ = centerPoint.Z;
            double minZ = point.Z;
            if (maxZ > minZ)
            {
                //区画の上端と下端が逆になったら
                for (int i = 0; i < this.divisionPoints.Count; ++i)
                {
                    Point p0 = this.divisionPoints[i];
                    Point p1 = this.divisionPoints[i];
                    Point p = new Point(p1.X, p0.Y, minZ);
                    this.divisionPoints[i] = p;
                }
                // The field is written directly, so Depth's rounding and 0.001 lower limit are not
                // applied here.
                this.depth = this.depth + (maxZ - minZ);
            }
            else
            {
                point.Z = maxZ;
            }
            // Insert receives the caller's index as given; the bounding box is refreshed after the
            // insertion.
            this.divisionPoints.Insert(index, point);
            this.ReNewFireCompartmentBoundingBox();
            return true;
        }

        /// <summary>
        /// 区画を通る点を全て削除します。
        /// </summary>
        public void ClearPoint()
        {
            // After clearing, GetPassPoint returns an empty array, BasePoint returns Point.Empty
            // and GetLine fails for every index.
            this.Backup();
            this.divisionPoints.Clear();
            this.ReNewFireCompartmentBoundingBox();
        }

        /// <summary>
        /// 指定したindexからラインを作成する
        /// </summary>
        /// <param name="index">指定したポイントのindex </param>
        /// <param name="line">指定したindexの次のポイントまでのline</param>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public bool GetLine(int index, ref Line line)
        {
            // Fails for a negative or too large index and for lists with fewer than two points;
            // line is then left as it was.
            if (index < 0 ||
                index >= this.divisionPoints.Count ||
                this.divisionPoints.Count <= 1)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Only the last index needs special handling: on a Floor it gives the closing edge
            // back to point 0, so index 3 of four points yields (p3, p0), while a Wall or arc has
            // no such edge and returns false.
            if (index == this.divisionPoints.Count - 1)
            {
                if (this.Type != FireRetardingType.Floor)
                {
                    //閉領域ではない場合はライン取得しない
                    return false;
                }
                //閉領域の場合、最後の点と０番目の点を結んだラインを返す
                Point sPoint = this.divisionPoints[index];
                line.S = sPoint;
                Point ePoint = this.divisionPoints[0];
                line.E = ePoint;
            }
            else
            {
                Point sPoint = this.divisionPoints[index];
                line.S = sPoint;
                Point ePoint = this.divisionPoints[index + 1];
                line.E = ePoint;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 区画を通る点同士が近い点同士を削除し、点数を減らす
        /// </summary>
        /// <since>7.0.0.0</since>
        public void RemoveNearPoint()
        {
            this.Backup();
            // The flag passed to PointArray.RemoveNearPoint is true only for a Floor and false for
            // walls and arcs.
            if (Type == FireRetardingType.Floor)
            {
                this.divisionPoints.RemoveNearPoint(true);
            }
            else
            {
                this.divisionPoints.RemoveNearPoint(false);
            }
            ReNewFireCompartmentBoundingBox();
        }

        /// <summary>
        /// FireCompartmentの領域内にあるか交点を求める
        ///（外側から触れているケース or 外側から通過するケースは領域内とみなす）
        /// </summary>
        /// <param name="startPoint">線分の始点</param>
        /// <param name="endPoint">線分の終点</param>
        /// <param name="crossPoints">交点</param>
        /// <returns>true：領域内・線分通過、false：領域外</returns>
        /// <since>7.0.0.0</since>
        public bool IsInsideEntity(Point startPoint, Point endPoint, PointArray crossPoints)
        {
            // Floors are tested as closed areas and every other type as an open chain of edges.
            // Only the non-floor branch adds to crossPoints; the floor branch reports through its
            // return value alone.
            if (Type == FireRetardingType.Floor)
            {
                // A drag whose ends coincide in XY is a single click, so the test reduces to
                // whether the clicked point is inside or on the polygon.
                if (startPoint.IsNearXY(endPoint))
                {
                    //シングルクリック選択の場合は、始点が含まれるかを判定する。
                    if (this.IsInSidePoint(startPoint))
                    {

                        return true;
                    }
                    else
                    {

                        return false;
                    }
                }
                // For a Floor, GetPassPoint returns the points counterclockwise in XY, and
                // CorrectIndex wraps the last edge back to point 0.
                Point2DArray passPoint = new Point2DArray(this.GetPassPoint(false));
                bool isCross = false;
                PointArray moveCrossPoints = new PointArray();
                PointArray startOnCrossPoints = new PointArray();
                for (int i = 0; i < passPoint.Count; ++i)
                {
                    int nextIndex = this.CorrectIndex(i + 1, passPoint.Count);
                    Point intersection = new Point();
                    // GetCrossPointXY takes the drag's two points and the edge's two points; the
                    // IsOnLineXY tests that follow decide whether the intersection lies on the
                    // edge and whether it lies on the drag segment.
                    if (Line.GetCrossPointXY(startPoint, endPoint,
                            passPoint[i].op_Implicit(),
                            passPoint[nextIndex].op_Implicit(),
                            ref intersection))
                    {
                        bool isNextIndexOnLine = Line.IsOnLineXY(
                            passPoint[i].op_Implicit(),
                            passPoint[nextIndex].op_Implicit(),
                            intersection);
                        bool isOnLine = Line.IsOnLineXY(startPoint, endPoint, intersection);
                        // Only intersections on the edge itself count. isCross records that the
                        // drag's line meets the outline, and startOnCrossPoints collects those
                        // that also lie on the drag segment, meaning the drag really crosses an
                        // edge.
                        if (isNextIndexOnLine)
                        {
                            //交点が区画の辺上にある場合
                            moveCrossPoints.Add(intersection);
                            isCross = true;
                            if (isOnLine)
                            {
                                startOnCrossPoints.Add(intersection);
                            }
                        }
                    }
                }
                // Near-duplicates are removed, so an intersection found on two edges at a shared
                // vertex counts once.
                moveCrossPoints.RemoveNearPointXY(false);
                startOnCrossPoints.RemoveNearPointXY(false);
                //線分上に交点がある場合は交差＝trueにする
                if (startOnCrossPoints.Count > 0)
                {

                    return true;
                }
                // With no real crossing, the drag still counts when both ends are inside the
                // polygon and its line meets the outline, which covers a drag made entirely within
                // the area.
                if (isCross && IsInSidePoint(startPoint) && this.IsInSidePoint(endPoint))
                {



                    return true;
                }
            }
            else
            {
                // Walls and arcs use the lower outline; an arc's outline is its divided point
                // list, so each small chord is tested as one edge.
                Point2DArray passPoint = new Point2DArray(this.GetPassPoint(false));
                Line selectLine = new Line(startPoint, endPoint);
                for (int i = 0; i < passPoint.Count - 1; ++i)
                {
                    Point2D endPoint2D = passPoint[i + 1];
                    Point end = endPoint2D.op_Implicit();
                    Point2D start2D = passPoint[i];
                    Point start = start2D.op_Implicit();
                    Line wallLine = new Line(start, end);
                    Point intersection = new Point();
                    if (wallLine.GetCrossPointXY(selectLine, ref intersection))
                    {
                        // Both segments are measured by their projection ratio: only an
                        // intersection with a ratio within [0,1] on the drag and on the wall edge
                        // is a true crossing, so 0.5 is the middle of the drag and 1.2 lies past
                        // its end.
                        double roteRatio = selectLine.GetProjectInterpolaterXY(intersection);
                        double roteRatio2 = wallLine.GetProjectInterpolaterXY(intersection);
                        if (roteRatio >= 0 && roteRatio <= 1 &&
                            roteRatio2 >= 0 && roteRatio2 <= 1)
                        {
                            // The crossing is stored as the point at that ratio on the drag
                            // segment, so its Z follows the drag rather than the wall.
                            Point roetPoint = selectLine.Lerp(roteRatio);
                            crossPoints.Add(roetPoint);
                        }
                    }
                }

                if (crossPoints.Count > 0)
                {

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// FireCompartment領域内にある点であるか判定
        ///  また、入力した座標がFireCompartment領域線上の場合はFireCompartment内とみなします。
        ///</summary>
        /// <param name="point">座標を指定</param>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public bool IsInSidePoint(Point point)
        {
            // Point-in-polygon test in XY on the outline from GetPassPoint(false). A point on a
            // vertex or an edge counts as inside at once; otherwise a probe line through the point
            // along Y is cut with every edge, the nearest cut is found, and the side of that edge
            // on which the point lies decides the result.
            Point2D targetPoint = new Point2D(point.X, point.Y);
            Point2DArray passPoints = new Point2DArray(this.GetPassPoint(false));
            //線分上の確認
            for (int i = 0; i < passPoints.Count; ++i)
            {
                Point2D passPoint = passPoints[i];//確認する点
                if (targetPoint.IsNear(passPoint))
                {//線上を最初にチェック
                    return true;
                }
                //次の通過するポイントに対して、始点と終点で判定
                int nextIndex = this.CorrectIndex(i + 1, passPoints.Count);
                // CorrectIndex makes the last edge run back to point 0, so the outline is treated
                // as closed here for every type.
                if (Line.IsOnLineXY(passPoints[i].op_Implicit(), passPoints[nextIndex].op_Implicit(), targetPoint.op_Implicit()))
                {
                    return true;
                }
            }
            //判定用の直線の方向を決める座標を取得
            Point vNormal = Point.YVector;
            // The probe passes through the target and the target plus YVector, so in XY it is the
            // vertical line x = target.X.
            Point targetPointNormal = targetPoint.op_Implicit() + vNormal;
            Point2DArray beforeLine = new Point2DArray();
            Point2DArray overLine = new Point2DArray();
            //線分、線分の延長線上と交差するかを確認
            for (int i = 0; i < passPoints.Count; ++i)
            {
                int nextIndex = this.CorrectIndex(i + 1, passPoints.Count);
                Point intersection = new Point();
                if (Line.GetCrossPointXY(targetPoint.op_Implicit(), targetPointNormal, passPoints[i].op_Implicit(), passPoints[nextIndex].op_Implicit(), ref intersection))
                {
                    // Only cuts that IsOnLineXY places on the edge are kept; the probe itself is
                    // not bounded, so cuts on both sides of the target are collected.
                    if (Line.IsOnLineXY(passPoints[i].op_Implicit(), passPoints[nextIndex].op_Implicit(), intersection))
                    {//線分上にある場合
                        // Cuts strictly inside an edge go to beforeLine; cuts at a vertex go to
                        // overLine, because a probe through a vertex needs both edges meeting
                        // there to be checked.
                        if (!intersection.IsNearXY(passPoints[i].op_Implicit()) &&
                            !intersection.IsNearXY(passPoints[nextIndex].op_Implicit()))
                        {//線分の途中で交差している
                            beforeLine.Add(new Point2D(intersection.X, intersection.Y));
                        }
                        else
                        {//頂点で交差している
                            overLine.Add(new Point2D(intersection.X, intersection.Y));
                        }
                    }
                }
            }
            //重複を削除
            beforeLine.RemoveContinueNearPoint(false);
            // RemoveContinueNearPoint drops near duplicates; a vertex cut is found once for each
            // of its two edges, and this leaves one entry.
            overLine.RemoveContinueNearPoint(false);
            //最も近い交点を求める
            Point innerPoint = Point.Empty;
            double minLength = -1;
            // Nearest cut by plain distance, on either side of the target; because of >=, a tie
            // goes to the later entry, and minLength < 0 marks that no candidate exists yet.
            if (beforeLine.Count > 0)
            {
                Point2D currentPoint = beforeLine[0];
                minLength = targetPoint.Distance(currentPoint);
                for (int i = 0; i < beforeLine.Count; ++i)
                {
                    currentPoint = beforeLine[i];
                    double distance = targetPoint.Distance(currentPoint);
                    if (minLength >= distance || minLength < 0)
                    {
                        minLength = distance;
                        innerPoint = beforeLine[i].op_Implicit();
                    }
                }
            }
            bool isOver = false;
            // Vertex cuts are compared against the best mid-edge cut, and a vertex at the same or
            // a smaller distance wins, setting isOver.
            if (overLine.Count > 0)
            {
                for (int i = 0; i < overLine.Count; ++i)
                {
                    double distance = targetPoint.Distance(overLine[i]);
                    if (minLength >= distance || minLength < 0)
                    {
                        minLength = distance;
                        innerPoint = overLine[i].op_Implicit();
                        isOver = true;
                    }
                }
            }
            //両方交点がなければ離れたところにある
            if (beforeLine.Count == 0 && overLine.Count == 0)
            {

                return false;
            }
            // The nearest cut is a vertex: find edge bp→fp ending at it and require the target to
            // be on the counterclockwise side of both that edge and the next edge fp→nfp. For a
            // counterclockwise outline that side is the interior, so both tests true means inside;
            // every other case returns false.
            if (isOver)
            {
                for (int bp = 0; bp < passPoints.Count; ++bp)
                {
                    int fp = this.CorrectIndex(bp + 1, passPoints.Count);
                    Point2D passPoint = new Point2D(innerPoint.X, innerPoint.Y);
                    if (passPoints[fp].IsNear(passPoint))
                    {
                        int nfp = this.CorrectIndex(fp + 1, passPoints.Count);
                        Point _3Point = targetPoint.op_Implicit();
                        Point sPoint = passPoints[fp].op_Implicit();
                        Point bPoint = passPoints[bp].op_Implicit();
                        bool isCounterclockwise = this.IsCounterclockwise(bPoint, sPoint, _3Point);
                        Point n_3Point = targetPoint.op_Implicit();
                        Point nsPoint = passPoints[nfp].op_Implicit();
                        Point nsPoint2 = passPoints[fp].op_Implicit();
                        bool nisCounterclockwise = this.IsCounterclockwise(nsPoint2, nsPoint, n_3Point);
                        if (isCounterclockwise && nisCounterclockwise)
                        {

                            return true;
                        }
                    }
                }

                return false;
            }
            for (int i = 0; i < passPoints.Count; ++i)
            {
                // i - 1 + 2 is i + 1 wrapped, so s is the end of edge i; only the edge carrying
                // the nearest cut matters, and the others are skipped.
                int s = this.CorrectIndex(i - 1 + 2, passPoints.Count);
                Point2D passPoint = passPoints[s];
                if (!Line.IsOnLineXY(passPoints[i].op_Implicit(), passPoint.op_Implicit(), innerPoint))
                {
                    continue;
                }
                // These branches handle a cut at an end of the edge: the target is compared with
                // the neighbouring edges on both sides of that vertex, and the same orientation on
                // both means the probe only touches the outline there, giving outside.
                if (innerPoint.IsNearXY(passPoints[i].op_Implicit()))
                {//交点が辺の始点にある
                    int a = this.CorrectIndex(i - 1, passPoints.Count);
                    bool isCounterclockwise = this.IsCounterclockwise(targetPoint.op_Implicit(), innerPoint, passPoints[a].op_Implicit());
                    bool nextIsCounterclockwise = this.IsCounterclockwise(targetPoint.op_Implicit(), innerPoint, passPoint.op_Implicit());
                    if (isCounterclockwise == nextIsCounterclockwise)
                    {
                        return false;
                    }
                }
                else if (innerPoint.IsNearXY(passPoint.op_Implicit()))
                {//交点が辺の終点にある
                    int e = this.CorrectIndex(s + 1, passPoints.Count);
                    bool isCounterclockwise = this.IsCounterclockwise(targetPoint.op_Implicit(), innerPoint, passPoints[i].op_Implicit());
                    bool nextIsCounterclockwise = this.IsCounterclockwise(targetPoint.op_Implicit(), innerPoint, passPoints[e].op_Implicit());
                    if (isCounterclockwise == nextIsCounterclockwise)
                    {
                        return false;
                    }
                }
                else if (this.IsCounterclockwise(passPoints[i].op_Implicit(), passPoint.op_Implicit(), targetPoint.op_Implicit()))
                {//辺の途中で交差している
                    // A cut inside the edge: the target is inside when it lies on the
                    // counterclockwise side of that edge, which is the interior side for a
                    // counterclockwise outline.
                    return true;
                }
            }

            // Reached when no edge passed the tests, including when the nearest cut lies on the
            // clockwise side of its edge.
            return false;
        }

        /// <summary>
        /// index位置が配列外に行かないように循環させる
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="maxCount">配列数</param>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public int CorrectIndex(int index, int maxCount)
        {
            // Wraps by one period only, so results are right for index from -maxCount to 2 *
            // maxCount - 1; callers pass i + 1 or i - 1. With maxCount 4, 4 becomes 0 and -1
            // becomes 3.
            if (index < 0)
            {
                index = index + maxCount;
            }
            else if (index >= maxCount)
            {
                index = index - maxCount;
            }
            return index;
        }

        /// <summary>
        /// 三点が反時計回りかを判断する
        /// </summary>
        /// <param name="point1">始点</param>
        /// <param name="point2">開始点（終了位置）</param>
        /// <param name="point3">終了点（判定対象点）</param>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public bool IsCounterclockwise(Point point1, Point point2, Point point3)
        {
            Point v1 = point2 - point1;
            Point v2 = point3 - point1;
            // The expression is minus the usual cross product of v1 and v2, so it is negative when
            // point3 lies to the left of point1→point2. (0,0), (1,0), (0,1) gives 0·0 - 1·1 = -1,
            // true; with (0,-1) it gives 1, false. The 0.001 limit lets nearly collinear points
            // count as counterclockwise too.
            return (v2.X * v1.Y - v1.X * v2.Y) < 0.001;
        }

        /// <summary>
        /// 線分が交差しているかを確認
        /// </summary>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public bool IsCrossArea()
        {
            // Only floors form closed areas that can cross themselves; a list of three or fewer
            // points is reported as not crossing.
            if (Type != FireRetardingType.Floor)
            {

                return false;
            }
            PointArray three_dEdgeLines = this.GetPassPoint(false);
            if (three_dEdgeLines.Count <= 3)
            {//3点以下しかない

                return false;
            }
            // Compares every ordered pair of distinct edges, wrapping the last back to point 0. A
            // cut counts only if it lies on both edges and not at an end of edge i, so
            // neighbouring edges sharing a vertex never trigger it. The bow-tie (0,0), (2,2),
            // (2,0), (0,2) crosses at (1,1) between edges 0 and 2 and returns true.
            for (int i = 0; i < three_dEdgeLines.Count; ++i)
            {//線分自体の交差確認
                for (int j = 0; j < three_dEdgeLines.Count; ++j)
                {
                    if (j != i)
                    {
                        int f = i + 1;
                        if (i + 1 >= three_dEdgeLines.Count)
                        {
                            f = 0;
                        }
                        int e = j + 1;
                        if (j + 1 >= three_dEdgeLines.Count)
                        {
                            e = 0;
                        }
                        Point cross = new Point();
                        if (Line.GetCrossPointXY(three_dEdgeLines[i], three_dEdgeLines[f], three_dEdgeLines[j], three_dEdgeLines[e], ref cross))
                        {
                            if (!cross.IsNearXY(three_dEdgeLines[i]) && !cross.IsNearXY(three_dEdgeLines[f]) && Line.IsOnLineXY(three_dEdgeLines[i], three_dEdgeLines[f], cross) && Line.IsOnLineXY(three_dEdgeLines[j], three_dEdgeLines[e], cross))
                            {

                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 領域の辺が逆向きに重なっているかを判定する
        /// </summary>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public bool IsAreaReverse()
        {
            // Looks for a floor outline where two parallel edges overlap each other.
            if (this.Type != FireRetardingType.Floor)
            {

                return false;
            }
            bool isReverse = false;
            PointArray three_dEdgeLine = this.GetPassPoint(false);
            // RemoveOnLinePoint runs on the copy first; if fewer than three points remain, the
            // result is false.
            three_dEdgeLine.RemoveOnLinePoint(true);
            if (three_dEdgeLine.Count < 3)
            {
                GC.KeepAlive(this);
                return false;
            }


            for (int i = 0; i < three_dEdgeLine.Count; ++i)
            {
                int e = this.CorrectIndex(i + 1, three_dEdgeLine.Count);
                Point lineVector = three_dEdgeLine[e] - three_dEdgeLine[i];

                for (int j = 0; j < three_dEdgeLine.Count; ++j)
                {
                    if (i != j)
                    {
                        int f = this.CorrectIndex(j - 1 + 2, three_dEdgeLine.Count);
                        Point nVector = three_dEdgeLine[f] - three_dEdgeLine[j];

                        // Only parallel edge pairs are considered; edge j runs from point j to
                        // point f, its successor.
                        if (lineVector.IsParallel(nVector))
                        {
                            Line nLine = new Line(three_dEdgeLine[j], three_dEdgeLine[f]);
                            Line vLine = new Line(three_dEdgeLine[i], three_dEdgeLine[e]);
                            // Overlapping parallel edges that share no end point count as reversed
                            // at once. If they do share one, the edges before j and after f are
                            // compared: unit directions with a negative component on each other
                            // point apart, which also counts as reversed.
                            if (vLine.IsCrossOverLine(nLine) && i != j - 1 && i != f + 1)
                            {
                                if (!three_dEdgeLine[i].IsNear(three_dEdgeLine[j]) &&
                                    !three_dEdgeLine[i].IsNear(three_dEdgeLine[f]) &&
                                    !three_dEdgeLine[e].IsNear(three_dEdgeLine[j]) &&
                                    !three_dEdgeLine[e].IsNear(three_dEdgeLine[f]))
                                {
                                    isReverse = true;
                                    break;
                                }
                                int jb = this.CorrectIndex(j - 1, three_dEdgeLine.Count);
                                int jf = this.CorrectIndex(f + 1, three_dEdgeLine.Count);
                                Point b = three_dEdgeLine[jb] - three_dEdgeLine[j];
                                Point jbv = b.UnitVector();
                                Point jb2 = three_dEdgeLine[jf] - three_dEdgeLine[f];
                                Point jbv2 = jb2.UnitVector();
                                if (jbv.ComponentsOfVector(jbv2) < 0)
                                {
                                    isReverse = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                // The inner break only leaves the j loop, so the flag is checked again to stop the
                // outer loop.
                if (isReverse)
                {
                    break;
                }
            }
            GC.KeepAlive(this);
            return isReverse;
        }

        /// <summary>
        /// 区画名を記憶、分類名を更新
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <since>7.0.0.0</since>
        public void SetDivisionTypeAndName(FireCompartmentDivisionType type, string name)
        {
            // An unchanged pair returns without Backup; the stored name is compared as it is kept,
            // which for non-User types is the empty string.
            if (this.DivisionTypeName == type && this.DivisionName == name)
            {
                GC.KeepAlive(this);
                return;
            }
            this.Backup();
            this.divisionTypeName = type;
            // Only a User division keeps the given name; every other type stores an empty string,
            // so (User, "Lobby") keeps Lobby while any other type given Lobby stores "".
            this.divisionName = (type == FireCompartmentDivisionType.User) ? name : "";
        }

        /// <summary>
        /// 抜き探索(部分一致:選択エンティティ)の判定
        /// </summary>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override bool IsExpSelItem()
        {

            // For partial-match searches the entity is left out of plain item selection and
            // included in fire-compartment selection by the next override.
            return false;
        }
        /// <summary>
        /// 抜き探索(部分一致:区画オブジェクト選択)の判定
        /// </summary>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override bool IsExpSelFireCompartment()
        {

            return true;
        }

        /// <summary>
        /// 抜き探索(部分一致:階選択)用文字列の取得
        /// </summary>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override string GetExpSelFloor()
        {

            // Floor selection matches on BaseFloorName.
            return this.BaseFloorName;
        }

        /// <summary>
        /// 抜き探索(部分一致:グループ選択)用文字列の取得
        /// </summary>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override string GetExpSelGroup()
        {
            string v2 = this.Type.ToString();
            // EntityType and the type name joined by a backslash. Wall, ArcType and Floor share
            // their values with Line, Arc and Area, and .NET does not guarantee which of the two
            // names Enum.ToString returns for a shared value.
            string str = this.EntityType + "\\" + v2;
            GC.KeepAlive(this);
            return str;
        }

        /// <summary>
        /// 抜き探索(部分一致用)文字列の取得
        /// </summary>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override string GetExpSelItem()
        {
            string v3 = this.Type.ToString();
            string v2 = this.DivisionTypeName.ToString();
            // Item and area keys add the division type and the division name; the name is empty
            // for non-User types, so such keys end with a backslash.
            string str = this.EntityType + "\\" + v3 + "\\" + v2 + "\\" + this.DivisionName;
            GC.KeepAlive(this);
            return str;
        }

        /// <summary>
        /// 抜き探索(部分一致:区画オブジェクトタイプ選択)
        /// </summary>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override string GetExpSelFireCompartmentType()
        {
            string v2 = this.Type.ToString();
            string str = this.EntityType + "\\" + v2;
            GC.KeepAlive(this);
            return str;
        }

        /// <summary>
        /// 抜き探索(部分一致:区画オブジェクト区画選択)用文字列の取得
        /// </summary>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override string GetExpSelFireCompartmentArea()
        {
            string v3 = this.Type.ToString();
            string v2 = this.DivisionTypeName.ToString();
            string str = this.EntityType + "\\" + v3 + "\\" + v2 + "\\" + this.DivisionName;
            GC.KeepAlive(this);
            return str;
        }

        /// <summary>
        /// ＩＦＣ用エンティティクラスを作成します
        /// </summary>
        /// <param name="representationType">基点設定</param>
        /// <param name="schemaVersion">export変換バージョン情報</param>
        /// <returns>ＩＦＣ用エンティティ定義</returns>
        /// <since>7.0.0.0</since>
        public override IfcEntityClass GetIfcEntityClass(
            string representationType,
            IfcSchemaVersionInfo.Versions schemaVersion)
        {
            // The base class builds the IFC class; a null result is handed straight back,
            // otherwise the FireCompartment object type label is added before returning.
            IfcEntityClass entityClass = base.GetIfcEntityClass(
                    representationType,
                    schemaVersion);

            if (entityClass == null)
            {
                return entityClass;
            }
            // ObjectTypeにFireCompartmentを加える
            entityClass.AddEntityClassKey("ObjectType.IfcLabel", "FireCompartment", true);
            GC.KeepAlive(this);
            return entityClass;
        }

        /// <summary> 
        /// ＩＦＣ用プリミティブ配列を取得します。
        /// </summary> 
        /// <returns>プリミティブ配列</returns>
        /// <since>7.0.0.0</since>
        public override PrimitiveList GetIfcPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
        {
            // The divide setting is not used: IFC export gets the same unclipped primitives as
            // GetPrimitives(drawingSurface).
            return this.GetPrimitives(drawingSurface);
        }

        /// <summary>
        /// 区画が存在する領域を表す立体図形を取得（壁用）
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="clipped"></param>
        /// <since>7.0.0.0</since>
        public PrimitiveList GetPrimitivesForWall(IDrawingSurface drawingSurface,
            ref bool clipped)
        {
            PrimitiveList primitiveList = new PrimitiveList();
            PointArray passPointArray = this.GetPassPoint(false);
            // Lower and upper outlines are each made counterclockwise. The upper is the lower
            // moved along Z, so both reverse or neither does, and index i names the same corner in
            // each.
            if (passPointArray.IsClockwiseXY())
            {
                passPointArray.Reverse();
            }
            PointArray upperPointArray = this.GetPassPoint(true);
            if (upperPointArray.IsClockwiseXY())
            {
                upperPointArray.Reverse();
            }
            Viewport viewport = drawingSurface as Viewport;
            // One face per segment of the open outline; no closing segment is made.
            for (int i = 0; i < passPointArray.Count - 1; i++)
            {
                Line wallLine = new Line(passPointArray[i], passPointArray[i + 1]);
                Line wallLine2 = new Line(upperPointArray[i], upperPointArray[i + 1]);
                //クリッピング処理
                List<Polyface> polyfaceList = this.GetPolyfaceForClipWall(drawingSurface,
                    wallLine, wallLine2);
                Point vector = wallLine.Vector;
                Matrix matrix = Matrix.FromPlane(vector.Vertical(), vector);
                for (int j = 0; j < polyfaceList.Count; ++j)
                {
                    PointArray vertex = polyfaceList[j].GetPoints();
                    // Only clipped faces with exactly four vertices are drawn and any other count
                    // is dropped; clipped is set as soon as one such face appears.
                    if (vertex.Count == 4)
                    {
                        clipped = true;
                        //平面図なら線に変換する
                        if (viewport != null && viewport.IsPlaneView)
                        {
                            // In plan view the face becomes two lines, vertex 0 to 1 and vertex 1
                            // to 2; line1 is cloned from line0 after the style is set and before
                            // the shape, so both carry the same pen, paint and CG colour.
                            ValleLia.Primitives.Line line0 = new ValleLia.Primitives.Line();
                            line0.PenColor = this.PenColor;
                            line0.PenWidth = this.PenWidth;
                            line0.PenPattern = this.PenPattern;
                            line0.Paint = this.Paint;
                            line0.SetCGColor(this.CGColor);
                            ValleLia.Primitives.Line line1 = line0.Clone() as ValleLia.Primitives.Line;
                            line0.Shape.S = vertex[0];
                            line0.Shape.E = vertex[1];
                            line1.Shape.S = vertex[1];
                            line1.Shape.E = vertex[2];
                            primitiveList.Add(line0);
                            primitiveList.Add(line1);
                            continue;
                        }
                        //立体図用にポリゴンメッシュ変換する
                        PolygonMesh polygonMesh = new PolygonMesh();
                        polygonMesh.PenColor = this.PenColor;
                        polygonMesh.PenWidth = this.PenWidth;
                        polygonMesh.PenPattern = this.PenPattern;
                        polygonMesh.Paint = this.Paint;
                        polygonMesh.SetCGColor(this.CGColor);
                        ValleLia.Math.PolygonMesh polygonMeshShape = new ValleLia.Math.PolygonMesh();
                        // Mesh vertices: 0 and 1 from vertex[0] and vertex[1], 2 and 3 from
                        // vertex[3] and vertex[2], then 4 to 7 the same pairs reversed, that is
                        // vertex[1], vertex[0], vertex[2], vertex[3].
                        PointArray bottomPointArray = new PointArray();
                        bottomPointArray.Add(vertex[0]);
                        bottomPointArray.Add(vertex[1]);
                        PointArray upperPointArray1 = new PointArray();
                        upperPointArray1.Add(vertex[3]);
                        upperPointArray1.Add(vertex[2]);
                        for (int k = 0; k < 2; k++)
                        {
                            if (k != 0)
                            {
                                bottomPointArray.Reverse();
                                upperPointArray1.Reverse();
                            }
                            for (int idx = 0; idx < bottomPointArray.Count; idx++)
                            {
                                PointF pointF = (PointF)bottomPointArray[idx];
                                polygonMeshShape.AddVertex(pointF, false);
                            }
                            for (int idx = 0; idx < upperPointArray1.Count; idx++)
                            {
                                PointF pointF = (PointF)upperPointArray1[idx];
                                polygonMeshShape.AddVertex(pointF, false);
                            }
                        }
                        //面
                        for (short cIdx = 0; cIdx < 1; cIdx++)
                        {
                            // This loop runs once with cIdx 0, adding triangles (1,0,3) and
                            // (2,3,0) over vertices 0 to 3.
                            short resultNo = 1;
                            short sIdx = (short)(cIdx + resultNo);
                            int v1 = sIdx + 2;
                            polygonMeshShape.AddFace(
                              sIdx, cIdx, v1, -1,
                              Mesh.FaceEdgeFlags.Invisible,
                              Mesh.FaceEdgeFlags.Default,
                              Mesh.FaceEdgeFlags.Invisible,
                              Mesh.FaceEdgeFlags.Default);
                            polygonMeshShape.AddFace(
                              cIdx + 2, v1, cIdx, -1,
                              Mesh.FaceEdgeFlags.Invisible,
                              Mesh.FaceEdgeFlags.Default,
                              Mesh.FaceEdgeFlags.Invisible,
                              Mesh.FaceEdgeFlags.Default);
                        }
                        //エッジ
                        for (short cIdx = 4; cIdx < 5; cIdx++)
                        {
                            // Also runs once, with cIdx 4: triangles (5,4,6) and (6,7,5) over the
                            // reversed copy, with Edge flags.
                            short sIdx = (short)(cIdx + 1);
                            int v1 = cIdx + 2;
                            polygonMeshShape.AddFace(sIdx, cIdx, v1,
                              -1,
                              Mesh.FaceEdgeFlags.Edge,
                              Mesh.FaceEdgeFlags.Edge,
                              Mesh.FaceEdgeFlags.Edge,
                              Mesh.FaceEdgeFlags.Default);
                            polygonMeshShape.AddFace(v1, sIdx + 2, sIdx, -1,
                              Mesh.FaceEdgeFlags.Edge,
                              Mesh.FaceEdgeFlags.Edge,
                              Mesh.FaceEdgeFlags.Edge,
                              Mesh.FaceEdgeFlags.Default);
                        }
                        polygonMesh.SetShape(polygonMeshShape);
                        primitiveList.Add(polygonMesh);
                    }
                }
            }
            GC.KeepAlive(this);
            return primitiveList;
        }

        /// <summary>
        /// 区画が存在する領域を表す立体図形を取得（アーク用）
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="clipped"></param>
        /// <since>7.0.0.0</since>
        public PrimitiveList GetPrimitivesForArcWall(IDrawingSurface drawingSurface,
            ref bool clipped)
        {
            PrimitiveList primitiveList = new PrimitiveList();
            // The stored points are raised by half the depth, so the arc handed to clipping lies
            // at mid-height.
            PointArray pointArray = this.GetPoints();
            Point depthVector = Point.ZVector * this.Depth * 0.5;
            pointArray.Move(depthVector);
            // Arc.GetArc reads the first three points, so an arc compartment needs at least three.
            Arc arc = Arc.GetArc(pointArray[0], pointArray[1], pointArray[2]);
            // Each clipping result carries its own arc and depth; clipped is passed on by
            // reference so the caller learns whether anything was cut.
            ViewportClipBox.ClipBendResultList clipBendResultList =
                this.GetClipBendResult(this.ClipCutType, false, arc, this.Depth, drawingSurface, true, ref clipped);
            Viewport viewport = drawingSurface as Viewport;
            for (int i = 0; i < clipBendResultList.Count; i++)
            {
                //クリッピング処理
                Arc newArc = clipBendResultList[i].Arc;
                // Each piece is divided into points and moved down by half its own depth, putting
                // them on that piece's lower edge.
                PointArray newArcPointArray = newArc.Divide();
                Point vector = Point.ZVector * -clipBendResultList[i].Depth * 0.5;
                newArcPointArray.Move(vector);
                //平面図なら線に変換する
                if (viewport != null && viewport.IsPlaneView)
                {
                    Polyline currentPl = new Polyline();
                    currentPl.PenColor = this.PenColor;
                    currentPl.PenWidth = this.PenWidth;
                    currentPl.PenPattern = this.PenPattern;
                    currentPl.Paint = this.Paint;
                    currentPl.SetCGColor(this.CGColor);
                    currentPl.Points.Add(newArcPointArray);
                    primitiveList.Add(currentPl);
                    continue;
                }
                //立体図用にポリゴンメッシュ変換する
                PolygonMesh polygonMesh = new PolygonMesh();
                polygonMesh.PenColor = this.PenColor;
                polygonMesh.PenWidth = this.PenWidth;
                polygonMesh.PenPattern = this.PenPattern;
                polygonMesh.Paint = this.Paint;
                polygonMesh.SetCGColor(this.CGColor);
                ValleLia.Math.PolygonMesh polygonMeshShape = new ValleLia.Math.PolygonMesh();

                // Lower ring pta and upper ring ptb (lower raised by the piece's depth) are each
                // made counterclockwise; since they differ only in Z they flip together and their
                // indices match.
                PointArray pta = newArcPointArray.Clone();
                if (pta.IsClockwiseXY())
                {
                    pta.Reverse();
                }
                PointArray ptb = newArcPointArray.Clone();
                Point moveVector = Point.ZVector * clipBendResultList[i].Depth;
                ptb.Move(moveVector);
                if (ptb.IsClockwiseXY())
                {
                    ptb.Reverse();
                }
                // With n divided points the mesh holds 4n vertices: lower 0 to n-1, upper n to
                // 2n-1, then the reversed lower and reversed upper rings.
                int vertexCount = newArcPointArray.Count;
                for (int idx = 0; idx < 2; idx++)
                {
                    if (idx != 0)
                    {
                        pta.Reverse();
                        ptb.Reverse();
                    }
                    for (int idx2 = 0; idx2 < pta.Count; idx2++)
                    {
                        PointF pointF = (PointF)pta[idx2];
                        polygonMeshShape.AddVertex(pointF, false);
                    }
                    for (int idx2 = 0; idx2 < ptb.Count; idx2++)
                    {
                        PointF pointF = (PointF)ptb[idx2];
                        polygonMeshShape.AddVertex(pointF, false);
                    }
                }
                //面
                for (short cIdx = 0; cIdx < vertexCount - 1; cIdx++)
                {
                    // Each step i joins lower i and i+1 to upper i and i+1 with triangles (i+1, i,
                    // i+1+n) and (i+n, i+1+n, i); for n = 3 that gives (1,0,4), (3,4,0), (2,1,5),
                    // (4,5,1). The first and last steps differ only in their edge flags.
                    short nextIdx = (short)(cIdx + 1);
                    short sIdx = nextIdx;
                    if (cIdx == 0)
                    {
                        int v = sIdx + vertexCount;
                        polygonMeshShape.AddFace(sIdx, 0, v, -1,
                          Mesh.FaceEdgeFlags.Invisible,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Default);
                        polygonMeshShape.AddFace(vertexCount, v, 0, -1,
                          Mesh.FaceEdgeFlags.Invisible,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Invisible,
                          Mesh.FaceEdgeFlags.Default);
                    }
                    else if (cIdx == vertexCount - 2)
                    {
                        int endVertexIndex = sIdx + vertexCount;

                        polygonMeshShape.AddFace(sIdx, cIdx, endVertexIndex, -1,
                          Mesh.FaceEdgeFlags.Invisible,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Invisible,
                          Mesh.FaceEdgeFlags.Default);
                        polygonMeshShape.AddFace(cIdx + vertexCount, endVertexIndex, cIdx, -1,
                          Mesh.FaceEdgeFlags.Invisible,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Default);
                    }
                    else
                    {
                        int v2 = sIdx + vertexCount;
                        polygonMeshShape.AddFace(sIdx, cIdx, v2, -1,
                          Mesh.FaceEdgeFlags.Invisible,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Default);
                        polygonMeshShape.AddFace(cIdx + vertexCount, v2, cIdx, -1,
                          Mesh.FaceEdgeFlags.Invisible,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Default);
                    }
                }
                // Edge triangles are built on the reversed copy starting at vertex 2n: for n = 3
                // the loop takes 6 and 7, giving (7,6,9), (9,10,7), (8,7,10) and (10,11,8), with
                // Edge flags.
                int twoTime = vertexCount * 2;
                //エッジ
                for (short cIdx = (short)twoTime; cIdx < vertexCount * 3 - 1; cIdx++)
                {
                    int nextIdx2 = cIdx + 1;
                    int sIdx = nextIdx2;
                    if (cIdx == 0)
                    {
                        polygonMeshShape.AddFace(sIdx, 0, vertexCount, -1,
                          Mesh.FaceEdgeFlags.Edge,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Edge,
                          Mesh.FaceEdgeFlags.Default);
                        polygonMeshShape.AddFace(vertexCount, sIdx + vertexCount, sIdx, -1,
                          Mesh.FaceEdgeFlags.Edge,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Edge,
                          Mesh.FaceEdgeFlags.Default);
                    }
                    else if (cIdx == twoTime - 2)
                    {
                        int upperIdx = cIdx + vertexCount;

                        polygonMeshShape.AddFace(sIdx, cIdx, upperIdx, -1,
                          Mesh.FaceEdgeFlags.Edge,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Edge,
                          Mesh.FaceEdgeFlags.Default);
                        polygonMeshShape.AddFace(upperIdx, sIdx + vertexCount, sIdx, -1,
                          Mesh.FaceEdgeFlags.Edge,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Edge,
                          Mesh.FaceEdgeFlags.Default);
                    }
                    else
                    {
                        int upperIdx2 = cIdx + vertexCount;
                        polygonMeshShape.AddFace(sIdx, cIdx, upperIdx2, -1,
                          Mesh.FaceEdgeFlags.Edge,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Edge,
                          Mesh.FaceEdgeFlags.Default);
                        polygonMeshShape.AddFace(upperIdx2, sIdx + vertexCount, sIdx, -1,
                          Mesh.FaceEdgeFlags.Edge,
                          Mesh.FaceEdgeFlags.Default,
                          Mesh.FaceEdgeFlags.Edge,
                          Mesh.FaceEdgeFlags.Default);
                    }
                }
                polygonMesh.SetShape(polygonMeshShape);
                primitiveList.Add(polygonMesh);
            }
            GC.KeepAlive(this);
            return primitiveList;
        }

        /// <summary>
        /// クリッピング処理された床用区画オブジェクトのプリミティブリストを取得（床用）
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="fireCompartmentFloor"></param>
        /// <param name="clipped"></param>
        /// <returns></returns>
        public PrimitiveList GetPrimitivesForClipPolyface(IDrawingSurface drawingSurface,
            FireCompartmentFloor fireCompartmentFloor, ref bool clipped)
        {
            PrimitiveList primitiveList = new PrimitiveList();
            // The floor primitive supplies its own polyface, which is clipped; each resulting
            // piece becomes a clone of that primitive holding the piece's polyface, so style,
            // height and depth carry over.
            Polyface polyface = fireCompartmentFloor.GetPolyface(false);
            //クリッピング処理
            ViewportClipBox.ClipPolyfaceResultList clipPolyfaceList =
                this.GetClipPolyfaceResult(this.ClipCutType, false, polyface, drawingSurface, true, ref clipped);
            for (int i = 0; i < clipPolyfaceList.Count; i++)
            {
                Polyface newPolyface = clipPolyfaceList[i].Polyface;
                FireCompartmentFloor clipFireCompartmentFloor =
                    fireCompartmentFloor.Clone() as FireCompartmentFloor;
                if (clipFireCompartmentFloor != null)
                {
                    clipFireCompartmentFloor.SetPolyface(newPolyface);
                }
                primitiveList.Add(clipFireCompartmentFloor);
            }
            GC.KeepAlive(this);
            return primitiveList;
        }

        /// <summary>
        /// クリッピング処理された壁用区画オブジェクトを表すPolyfaceクラスのリストを取得
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="wallLine1"></param>
        /// <param name="wallLine2"></param>
        public List<Polyface> GetPolyfaceForClipWall(IDrawingSurface drawingSurface,
            Line wallLine1, Line wallLine2)
        {
            Matrix mat = Matrix.ToPlane(wallLine1.Vector.Vertical(),
                wallLine1.Vector);
            Polyface polyface = new Polyface();
            // The quad runs lower start, lower end, upper end, upper start as a closed ring; its
            // normal is Vertical() of the wall direction and its vector the wall direction itself.
            PointArray pointArray = new PointArray();
            pointArray.Add(wallLine1.S);
            pointArray.Add(wallLine1.E);
            pointArray.Add(wallLine2.E);
            pointArray.Add(wallLine2.S);
            polyface.Point = pointArray.CenterPoint;
            polyface.Normal = wallLine1.Vector.Vertical();
            polyface.Vector = wallLine1.Vector;
            polyface.SetPoints(pointArray);

            // This overload reports no clipped flag; GetPrimitivesForWall infers it from the faces
            // it gets back.
            ViewportClipBox.ClipPolyfaceResultList clipPolyfaceList =
                this.GetClipPolyfaceResult(this.ClipCutType, false, polyface, drawingSurface, true);
            List<Polyface> list = new List<Polyface>();
            for (int i = 0; i < clipPolyfaceList.Count; i++)
            {
                list.Add(clipPolyfaceList[i].Polyface);
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Registers this compartment in the database's fire compartment records, or refreshes the
        /// record already there: its kind (the numbering of both FireRetardingType enums is the
        /// same) and its bounding box.
        /// </summary>
        public void ReNewFireCompartmentData()
        {
            // Looks the record up by ExternalID and ID; AddToDatabaseEvent and
            // RestoreToDatabaseEvent both come here.
            FireCompartments records = this.Database.FireCompartments;
            ValleLia.Drawing.FireCompartment record = records[this.ExternalID, this.ID];
            // A missing record is created with this entity's key and added before its fields are
            // set.
            if (record == null)
            {
                record = new ValleLia.Drawing.FireCompartment();
                record.EntityKey = this.EntityKey;
                records.Add(record);
            }
            record.RetardingType = (ValleLia.Drawing.FireCompartment.FireRetardingType)this.Type;
            // Must follow the record's creation, because the bounding box refresh does nothing
            // when the lookup fails.
            this.ReNewFireCompartmentBoundingBox();
        }

        /// <summary>
        /// FireCompartmentのBoundingBoxを再設定
        /// </summary>
        ///<since>7.0.0.0</since>
        private void ReNewFireCompartmentBoundingBox()
        {
            // Records are keyed by ExternalID and ID; before the entity is registered every
            // geometry edit returns here early and only the local points change.
            ValleLia.Drawing.FireCompartment shading = this.Database.FireCompartments[this.ExternalID, this.ID];
            if (shading == null)
            {
                return;
            }
            // GetBoundingBox works in the entity's own coordinates; an external entity's box
            // centre is then shifted by ExternalBasePoint into the host's coordinates.
            Box box = this.GetBoundingBox();
            shading.BoundingBox = box;
            if (this.IsExternal)
            {
                Point basePoint = this.ExternalBasePoint;
                shading.BoundingBox.Center.op_AdditionAssignment(basePoint);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定した座標が区画線上にあるかを調査します。
        /// </summary>
        /// <param name="point">確認する座標</param>
        /// <returns>区画線上かどうか</returns>
        /// <since>7.0.0.0</since>
        private bool IsOnLineFireCompartment(Point point)
        {
            // Unlike GetLine, this always includes the closing edge from the last point to the
            // first, whatever the type.
            Point2DArray asPointArray = new Point2DArray(this.divisionPoints);
            for (int i = 0; i < asPointArray.Count; ++i)
            {
                int next = i + 1;
                if (next >= asPointArray.Count)
                {
                    next = 0;
                }
                Point end = asPointArray[next].op_Implicit();
                Point2D start2D = asPointArray[i];
                if (Line.IsOnLineXY(start2D.op_Implicit(), end, point))
                {
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// EntityTypeを取得
        /// </summary>
        /// <since>7.0.0.0</since>
        public override string EntityType
        {
            get
            {

                // The same string opens the partial-match search keys built above.
                return "Architecture.FireCompartment.FireCompartment";
            }
        }

        /// <summary>
        /// ツールチップに表示するメッセージ
        /// </summary>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override string ToolTipMessage

        {
            get
            {

                // Rounded to two decimals; a non-negative value gets an explicit plus, while a
                // negative one brings its own minus, so floor "1F" with 150 gives "1F+150" and
                // with -200 gives "1F-200".
                double floorInterval = Calc.Round(this.IntervalFromBottom, 2);
                if (floorInterval >= 0)
                {
                    string message = string.Format("{0}+{1}", this.BaseFloorName, floorInterval);
                    GC.KeepAlive(this);
                    return message;
                }
                else
                {
                    string message = string.Format("{0}{1}", this.BaseFloorName, floorInterval);
                    GC.KeepAlive(this);
                    return message;
                }
            }
        }

        /// <summary>
        /// プリミティブリストを取得します。
        /// </summary>
        /// <param name="drawingSurface">描画インターフェース</param>
        /// <param name="clipCheck">クリッピングを確認するか</param>
        /// <param name="clipped">クリッピングされたか</param>
        /// <returns>プリミティブリスト</returns>
        /// <since>7.0.0.0</since>
        public PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped)
        {
            // Clipping is considered only when clipCheck is set and IsClipTarget agrees; the
            // clipped paths below also require a Viewport with a Clip.
            bool isClipTarget = false;
            if (clipCheck && this.IsClipTarget(false, drawingSurface))
            {
                isClipTarget = true;
            }
            PrimitiveList primitiveList = new PrimitiveList();
            if (Type == FireRetardingType.Floor)
            {
                // A Floor is drawn as one FireCompartmentFloor primitive carrying the entity's
                // pen, hatch, paint and CG colour.
                FireCompartmentFloor fireCompartmentFloor = new FireCompartmentFloor();
                fireCompartmentFloor.PenColor = this.PenColor;
                fireCompartmentFloor.PenWidth = this.PenWidth;
                fireCompartmentFloor.PenPattern = this.PenPattern;
                fireCompartmentFloor.Paint = this.Paint;
                fireCompartmentFloor.HatchPitch = this.HatchPitch;
                fireCompartmentFloor.HatchStyle = this.HatchStyle;
                fireCompartmentFloor.HatchWidth = this.HatchWidth;
                fireCompartmentFloor.SetCGColor(this.CGColor);
                PointArray divisionArray = this.GetPoints();
                fireCompartmentFloor.Vertexs.Clear();
                // Vertices take only X and Y from the stored points; level and thickness come from
                // Height and Depth set below.
                for (int i = 0; i < divisionArray.Count; ++i)
                {
                    Point point = divisionArray[i];
                    Point2D point2D = Point2D.Empty;
                    point2D.X = point.X;
                    point2D.Y = divisionArray[i].Y;
                    Point2D vertex = point2D;
                    fireCompartmentFloor.InsertVertex(i, vertex.op_Implicit());
                }
                fireCompartmentFloor.Height = this.Height;
                fireCompartmentFloor.Depth = this.Depth;
                // When clipping applies, only the clipped pieces are returned and the whole
                // primitive is not added.
                if (isClipTarget)
                {
                    Viewport viewport = drawingSurface as Viewport;
                    if (viewport != null && viewport.Clip != null)
                    {
                        primitiveList.AddRange(
                            GetPrimitivesForClipPolyface(drawingSurface,
                            fireCompartmentFloor, ref clipped));
                        GC.KeepAlive(this);
                        return primitiveList;
                    }
                }
                primitiveList.Add(fireCompartmentFloor);
            }
            else
            {
                // Walls and arcs: a Wall uses per-segment clipping, and every other non-floor type
                // goes to the arc path, which reads three points.
                if (isClipTarget)
                {
                    Viewport viewport = drawingSurface as Viewport;
                    if (viewport != null && viewport.Clip != null)
                    {
                        if (this.Type == FireRetardingType.Wall)
                        {
                            primitiveList.AddRange(this.GetPrimitivesForWall(
                             drawingSurface, ref clipped));
                        }
                        else
                        {
                            primitiveList.AddRange(this.GetPrimitivesForArcWall(
                             drawingSurface, ref clipped));
                        }
                        GC.KeepAlive(this);
                        return primitiveList;
                    }
                }
                //平面図の処理
                Viewport viewport2 = drawingSurface as Viewport;
                // With no Viewport, as when CreatePrimitiveList passes null, the cast gives null
                // and the mesh branch below runs.
                if (viewport2 != null && viewport2.IsPlaneView)
                {
                    Polyline pl = new Polyline();
                    pl.PenColor = this.PenColor;
                    pl.PenWidth = this.PenWidth;
                    pl.PenPattern = this.PenPattern;
                    pl.Paint = this.Paint;
                    pl.SetCGColor(this.CGColor);

                    // In plan view an arc becomes a polyline of its divided points and a wall a
                    // polyline through its stored points, without a closing segment.
                    if (this.Type == FireRetardingType.ArcType)
                    {
                        PointArray pointArray = this.GetPoints();
                        Arc arc = Arc.GetArc(pointArray[0], pointArray[1], pointArray[2]);
                        PointArray arcPointArray = arc.Divide();
                        pl.Points.Add(arcPointArray);
                    }
                    else
                    {
                        pl.Points.Add(this.GetPoints());
                    }
                    primitiveList.Add(pl);
                }
                else
                {
                    //立体図に表示用ポリゴンメッシュを作成する
                    PolygonMesh pm = new PolygonMesh();
                    pm.PenColor = this.PenColor;
                    pm.PenWidth = this.PenWidth;
                    pm.PenPattern = this.PenPattern;
                    pm.Paint = this.Paint;
                    pm.SetCGColor(this.CGColor);
                    ValleLia.Math.PolygonMesh mesh = new ValleLia.Math.PolygonMesh();
                    //プリミティブポリゴンを作成するためのパラメータ設定
                    PointArray pta = this.GetPassPoint(false);
                    // Both outlines are made counterclockwise; the upper is the lower moved along
                    // Z, so they flip together and vertex i matches in both.
                    if (pta.IsClockwiseXY())
                    {
                        pta.Reverse();
                    }
                    PointArray ptb = this.GetPassPoint(true);
                    if (ptb.IsClockwiseXY())
                    {
                        ptb.Reverse();
                    }
                    // vertexCount must equal the number of points GetPassPoint returned, so for an
                    // arc it is recomputed from the same Arc.Divide call.
                    int vertexCount = 0;
                    if (this.Type == FireRetardingType.ArcType)
                    {
                        PointArray pointArray = this.GetPoints();
                        Arc arc = Arc.GetArc(pointArray[0], pointArray[1], pointArray[2]);
                        PointArray arcPointArray = arc.Divide();
                        vertexCount = arcPointArray.Count;
                    }
                    else
                    {
                        PointArray pointArray = this.GetPoints();
                        vertexCount = pointArray.Count;
                    }
                    // Vertices are added twice, lower then upper and then both reversed, giving 4
                    // × vertexCount in the layout used by GetPrimitivesForArcWall.
                    for (int idx = 0; idx < 2; idx++)
                    {
                        if (idx != 0)
                        {
                            pta.Reverse();
                            ptb.Reverse();
                        }
                        for (int idx2 = 0; idx2 < pta.Count; idx2++)
                        {
                            PointF pointF = (PointF)pta[idx2];
                            mesh.AddVertex(pointF, false);
                        }
                        for (int idx2 = 0; idx2 < ptb.Count; idx2++)
                        {
                            PointF pointF = (PointF)ptb[idx2];
                            mesh.AddVertex(pointF, false);
                        }
                    }
                    //面
                    for (short i = 0; i < vertexCount - 1; i++)
                    {
                        short nextIndex = (short)(i + 1);
                        short s = nextIndex;
                        if (this.Type == FireRetardingType.ArcType)
                        {
                            if (i == 0)
                            {
                                int v = s + vertexCount;
                                mesh.AddFace(s, 0, v, -1,
                                            Mesh.FaceEdgeFlags.Invisible,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Default);
                                mesh.AddFace(vertexCount, v, 0, -1,
                                            Mesh.FaceEdgeFlags.Invisible,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Invisible,
                                            Mesh.FaceEdgeFlags.Default);
                            }
                            else if (i == vertexCount - 2)
                            {
                                int v = s + vertexCount;

                                mesh.AddFace(s, i, v, -1,
                                            Mesh.FaceEdgeFlags.Invisible,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Invisible,
                                            Mesh.FaceEdgeFlags.Default);
                                mesh.AddFace(i + vertexCount, v, i, -1,
                                            Mesh.FaceEdgeFlags.Invisible,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Default);
                            }
                            else
                            {
                                int v = s + vertexCount;
                                mesh.AddFace(s, i, v, -1,
                                            Mesh.FaceEdgeFlags.Invisible,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Default);
                                mesh.AddFace(i + vertexCount, v, i, -1,
                                            Mesh.FaceEdgeFlags.Invisible,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Default);
                            }
                        }
                        else
                        {
                            // A wall uses the same triangles for every segment; with 3 points they
                            // are (1,0,4), (3,4,0), (2,1,5) and (4,5,1).
                            int v = s + vertexCount;
                            mesh.AddFace(s, i, v, -1,
                                            Mesh.FaceEdgeFlags.Invisible,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Invisible,
                                            Mesh.FaceEdgeFlags.Default);
                            mesh.AddFace(i + vertexCount, v, i, -1,
                                            Mesh.FaceEdgeFlags.Invisible,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Invisible,
                                            Mesh.FaceEdgeFlags.Default);
                        }
                    }
                    // Edge triangles use the reversed copy starting at 2 × vertexCount; for walls
                    // the first three flags of each are Edge.
                    int twoTime = vertexCount * 2;
                    //エッジ
                    for (short i = (short)twoTime; i < vertexCount * 3 - 1; i++)
                    {
                        int nextIndex2 = i + 1;
                        int s = nextIndex2;
                        if (this.Type == FireRetardingType.ArcType)
                        {
                            if (i == 0)
                            {
                                mesh.AddFace(s, 0, vertexCount, -1,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default);
                                mesh.AddFace(vertexCount, s + vertexCount, s, -1,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default);
                            }
                            else if (i == twoTime - 2)
                            {
                                int v = i + vertexCount;

                                mesh.AddFace(s, i, v, -1,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default);
                                mesh.AddFace(v, s + vertexCount, s, -1,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default);
                            }
                            else
                            {
                                int v = i + vertexCount;
                                mesh.AddFace(s, i, v, -1,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default);
                                mesh.AddFace(v, s + vertexCount, s, -1,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default);
                            }
                        }
                        else
                        {
                            int v = i + vertexCount;
                            mesh.AddFace(s, i, v, -1,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default);
                            mesh.AddFace(v, s + vertexCount, s, -1,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Edge,
                                            Mesh.FaceEdgeFlags.Default);
                        }

                    }
                    pm.SetShape(mesh);
                    primitiveList.Add(pm);
                }
            }
            GC.KeepAlive(this);
            return primitiveList;
        }

        /// <summary> 
        /// プリミティブ配列を取得します。
        /// </summary> 
        /// <returns>プリミティブ配列</returns>
        /// <since>7.0.0.0</since>
        protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface,
            bool clipCheck)
        {
            bool clipped = false;
            // Discards the clipped flag; callers of this override only need the list.
            return GetPrimitives(drawingSurface, clipCheck, ref clipped);
        }

        /// <summary> 
        /// プリミティブ配列を取得します。
        /// </summary> 
        /// <returns>プリミティブ配列</returns>
        /// <since>7.0.0.0</since>
        protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
        {
            bool clipped = false;
            // No clip check: the full, unclipped primitives.
            return GetPrimitives(drawingSurface, false, ref clipped);
        }

        /// <summary>
        /// Architecture.Entityの複製を作成します。
        /// </summary>
        /// <returns>作成したArchitecture.Entity.</returns>
        /// <since>7.0.0.0</since>
        public override DbEntity Clone()
        {
            FireCompartment fireCompartment = new FireCompartment();
            // Copy fills the new instance, refilling its own point list, so the clone shares no
            // list with this one.
            fireCompartment.Copy(this);
            return fireCompartment;
        }

        /// <summary> 
        /// 指定したEntityのパラメータをコピーします。
        /// </summary> 
        /// 
        /// <param name="sourceEntity">コピー元となるオブジェクト</param>
        /// <since>7.0.0.0</since>
        public override void Copy(DbEntity sourceEntity)
        {
            // The base copies its state first. Fields are taken from the source's getters, so
            // resolved values arrive: a pitch below 0.1 becomes the style default and a width of 0
            // becomes 1. A source that is not a FireCompartment copies only base state.
            base.Copy(sourceEntity);
            FireCompartment fireCompartment = sourceEntity as FireCompartment;
            if (fireCompartment != null)
            {
                this.type = fireCompartment.Type;
                // The own list is cleared and refilled from a copy, so two entities never share a
                // list.
                this.divisionPoints.Clear();
                this.divisionPoints.Add(fireCompartment.GetPoints());
                this.baseFloorName = fireCompartment.BaseFloorName;
                this.divisionTypeName = fireCompartment.DivisionTypeName;
                this.divisionName = fireCompartment.divisionName;
                this.paint = fireCompartment.Paint;
                this.depth = fireCompartment.Depth;
                this.penColor = fireCompartment.PenColor;
                this.penWidth = fireCompartment.PenWidth;
                this.penPattern = fireCompartment.PenPattern;
                this.hatchStyle = fireCompartment.HatchStyle;
                this.hatchPitch = fireCompartment.HatchPitch;
                this.hatchWidth = fireCompartment.HatchWidth;
                this.cgColor = fireCompartment.CGColor;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 区画の情報をDictionaryReaderから読み込みます。
        /// </summary>
        /// <param name="reader"></param>
        public override void Read(DictionaryReader reader)
        {
            // Reads the keys Write emits straight into the fields, so no Backup, validation or
            // bounding box refresh happens.
            base.Read(reader);
            reader.ReadEnum("Type", ref type);
            int count;
            PointArray pointArray = new PointArray();

            #region 通過点の取得
            // count starts at -1, so a missing PointsCount skips the loop and leaves no points;
            // otherwise points come from Points.0 up to Points.(count-1).
            count = -1;
            reader.ReadInt32("PointsCount", ref count);
            for (int i = 0; i < count; ++i)
            {
                Point point = new Point();
                reader.ReadPoint("Points." + i, ref point);
                pointArray.Add(point);
            }
            #endregion
            this.divisionPoints.Clear();
            this.divisionPoints.Add(pointArray);
            reader.ReadString("BaseFloorName", ref baseFloorName);
            reader.ReadEnum("DivisionTypeName", ref divisionTypeName);
            reader.ReadString("DivisionName", ref divisionName);
            reader.ReadDouble("Depth", ref depth);
            reader.ReadInt16("PenColor", ref penColor);
            reader.ReadInt16("PenWidth", ref penWidth);
            reader.ReadInt16("PenPattern", ref penPattern);
            reader.ReadInt16("HatchStyle", ref hatchStyle);
            reader.ReadSingle("HatchPitch", ref hatchPitch);
            reader.ReadInt16("HatchWidth", ref hatchWidth);
            reader.ReadEnum("Paint", ref paint);
            // Files without CGColor derive it from the pen colour: a valid palette index gives
            // that colour's ARGB value, any other index gives 0.
            if (!reader.ReadUInt32("CGColor", ref cgColor))
            {
                int color = this.penColor;
                if (Application.Colors.IsEnableIndex(color))
                {
                    int colorIndex = this.penColor;
                    this.cgColor = (uint)Application.Colors[colorIndex].Color.ToArgb();
                }
                else
                {
                    this.cgColor = 0;
                }
            }
        }


        /// <summary>
        /// 区画の情報をDictionaryWriterに出力します。
        /// </summary>
        /// <param name="writer"></param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            writer.WriteEnum("Type", this.Type);
            // Points are written as PointsCount followed by Points.0, Points.1 and so on, the
            // layout Read expects.
            PointArray pointArray = this.GetPoints();
            writer.WriteInt32("PointsCount", pointArray.Count);
            for (int i = 0; i < pointArray.Count; ++i)
            {
                Point point = pointArray[i];
                writer.WritePoint("Points." + i, point);
            }
            writer.WriteString("BaseFloorName", this.BaseFloorName);
            writer.WriteEnum("DivisionTypeName", this.DivisionTypeName);
            writer.WriteString("DivisionName", this.DivisionName);
            writer.WriteDouble("Depth", this.Depth);
            writer.WriteInt16("PenColor", this.PenColor);
            writer.WriteInt16("PenWidth", this.PenWidth);
            writer.WriteInt16("PenPattern", this.PenPattern);
            writer.WriteInt16("HatchStyle", this.HatchStyle);
            // Pitch and width go through their getters, so the written values are already
            // resolved: a style default pitch, and a width of at least 1.
            writer.WriteSingle("HatchPitch", this.HatchPitch);
            writer.WriteInt16("HatchWidth", this.HatchWidth);
            writer.WriteEnum("Paint", this.Paint);
            writer.WriteUInt32("CGColor", this.cgColor);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したパラメータ名に基づき、パラメータ値を取得します。
        /// </summary>
        /// 
        /// <param name="name">検索するパラメータ名。</param>
        /// <param name="value">取得できたパラメータ値。</param>
        /// 
        /// <returns>指定したパラメータ名が存在したら真。</returns>
        /// <since>7.0.0.0</since>
        public override bool GetParameter(string name, ref string value)
        {
            //親クラスの確認
            if (base.GetParameter(name, ref value))
            {

                return true;
            }

            // The base class answers first. GetParameterName reduces the name, so indexed names
            // such as a pass point with its index match their plain form below.
            string parm = StringConvert.GetParameterName(name);
            if (parm == "PenColor")
            {
                value = this.PenColor.ToString();
            }
            else if (parm == "PenWidth")
            {
                value = this.PenWidth.ToString();
            }
            else if (parm == "PenPattern")
            {
                value = this.PenPattern.ToString();
            }
            else if (parm == "HatchStyleType")
            {
                value = this.HatchStyleType.ToString();
            }
            else if (parm == "HatchPitch")
            {
                value = this.HatchPitch.ToString();
            }
            else if (parm == "HatchWidth")
            {
                value = this.HatchWidth.ToString();
            }
            else if (parm == "Paint")
            {
                value = this.Paint.ToString();
            }
            else if (parm == "CGColor")
            {
                value = this.CGColor.ToString();
            }
            else if (parm == "Type")
            {
                value = this.Type.ToString();
            }
            else if (parm == "DivisionType")
            {
                // The division type list is loaded from the application value list on each call; a
                // known pair yields "Type\Name", otherwise the stored DivisionName is returned.
                FireCompartmentTypes typeList = new FireCompartmentTypes();
                typeList.Load(Application.ValueLists["FireCompartmentDivisionType"], Application.Settings);
                FireCompartmentType type = typeList.GetFireCompartmentType(this.DivisionTypeName, this.DivisionName);
                if (type != null)
                {
                    value = type.Type.ToString() + "\\" + type.Name;
                }
                else
                {

                    value = this.DivisionName;
                }
            }
            else if (name == "DivisionTypeValueName")
            {
                // This branch matches the full name, not the reduced one, and returns only the
                // type's display name, falling back to DivisionName.
                FireCompartmentTypes typeList = new FireCompartmentTypes();
                typeList.Load(Application.ValueLists["FireCompartmentDivisionType"], Application.Settings);
                FireCompartmentType type = typeList.GetFireCompartmentType(this.DivisionTypeName, this.DivisionName);
                if (type != null)
                {
                    value = type.Name;
                }
                else
                {

                    value = this.DivisionName;
                }
            }
            else if (parm == "FloorTopHeight")
            {
                value = Calc.RoundEntity(this.IntervalFromTop).ToString();
            }
            else if (parm == "FloorBottomHeight")

            {
                value = Calc.RoundEntity(this.IntervalFromBottom).ToString();
            }
            else if (parm == "Depth")
            {
                value = Calc.RoundEntity(this.Depth).ToString();
            }
            else if (parm == "Height")
            {
                value = Calc.RoundEntity(this.Height).ToString();
            }
            else if (parm == "Height_Meter")
            {
                // Meter variants scale by 0.001, so 2400 becomes 2.4; FloorHeight reports the same
                // value as FloorBottomHeight.
                value = (Calc.RoundEntity(this.Height) * 0.001).ToString();
            }
            else if (parm == "FloorTopHeight_Meter")
            {
                value = (Calc.RoundEntity(this.IntervalFromTop) * 0.001).ToString();
            }
            else if (parm == "FloorBottomHeight_Meter")
            {
                value = (Calc.RoundEntity(this.IntervalFromBottom) * 0.001).ToString();
            }
            else if (parm == "FloorHeight")
            {
                value = Calc.RoundEntity(this.IntervalFromBottom).ToString();
            }
            else if (parm == "FloorHeight_Meter")
            {
                value = (Calc.RoundEntity(this.IntervalFromBottom) * 0.001).ToString();
            }
            else if (parm == "BaseFloorName")
            {
                value = this.BaseFloorName;
            }
            else if (parm == "BasePoint")
            {
                Point point = this.BasePoint;
                value = point.ToString();
            }
            else
            {
                string p = StringConvert.GetParameterName(name);
                if (p == "PassPoint")
                {
                    // The index comes from the parentheses of the full name, and get_PassPoint's
                    // fallbacks apply to an index outside the list.
                    int index = StringConvert.GetParameterParenthesisToInt(name, 0);
                    Point point = this.get_PassPoint(index);
                    value = point.ToString();
                }
                else if (p == "OnLine")
                {
                    int index = StringConvert.GetParameterParenthesisToInt(name, 0);
                    // OnLine takes an edge index and a ratio from the name; get_OnLinePoint
                    // interpolates along that edge, so 0.5 yields its midpoint.
                    double roteRatio = StringConvert.GetParameterBracketToDouble(name, 0);
                    Point point = this.get_OnLinePoint(index, roteRatio);
                    value = point.ToString();
                }
                else
                {

                    // Unknown names return false so the caller can try elsewhere.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 指定したパラメータ名に基づき、パラメータ値を設定します。
        /// </summary>
        /// 
        /// <param name="name">設定するパラメータ名。</param>
        /// <param name="value">設定するパラメータ値。</param>
        /// 
        /// <returns>指定したパラメータ名が存在したら真。</returns>
        /// <since>7.0.0.0</since>
        public override bool SetParameter(string name, string value)
        {
            //親クラスの確認
            if (base.SetParameter(name, value))
            {

                return true;
            }

            // Names are matched exactly here, without GetParameterName. A matched name returns
            // true even when the property setter ignores the value, as the interval, pitch and
            // width setters do for values they reject.
            if (name == "PenColor")
            {
                this.PenColor = StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                this.PenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.PenPattern = StringConvert.ToInt16(value);
            }
            else if (name == "HatchStyleType")
            {
                this.HatchStyleType = StringConvert.ToInt16(value);
            }
            else if (name == "HatchPitch")
            {
                this.HatchPitch = StringConvert.ToSingle(value);
            }
            else if (name == "HatchWidth")
            {
                this.HatchWidth = StringConvert.ToInt16(value);
            }
            else if (name == "Paint")
            {
                this.Paint = StringConvert.ToEnum<PaintFlags>(value);
            }
            else if (name == "CGColor")
            {
                this.CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == "DivisionType")
            {
                FireCompartmentTypes typeList = new FireCompartmentTypes();
                typeList.Load(Application.ValueLists["FireCompartmentDivisionType"], Application.Settings);
                char[] separator = new char[2];
                separator[0] = '\\';
                separator[1] = '\u0002';
                string[] values = value.Split(separator);
                if (values.Length != 2)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // The first part is parsed as the enum and the second is the name; the pair must
                // exist in the loaded list, so an unknown pair returns false and changes nothing.
                FireCompartmentDivisionType type = StringConvert.ToEnum<FireCompartmentDivisionType>(values[0]);
                string name2 = values[1];
                FireCompartmentType typeName = typeList.GetFireCompartmentType(type, name2);
                if (typeName == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                this.SetDivisionTypeAndName(typeName.Type, typeName.Name);
            }
            else if (name == "BaseFloorName")
            {
                this.BaseFloorName = value;
            }
            //縦方向(天端)
            else if (name == "FloorTopHeight")
            {
                // Top and bottom pass through the interval setters with their rules: the top must
                // stay above the bottom, and for walls and arcs the bottom must stay below the
                // top.
                this.IntervalFromTop = StringConvert.ToDouble(value);
            }
            //縦方向(終端)
            else if (name == "FloorBottomHeight")
            {
                this.IntervalFromBottom = StringConvert.ToDouble(value);
            }
            //縦方向
            else if (name == "FloorHeight")
            {
                this.IntervalFromBottom = StringConvert.ToDouble(value);
            }
            else if (name == "Height")
            {
                this.Height = StringConvert.ToDouble(value);
            }
            else if (name == "Depth")
            {
                this.Depth = StringConvert.ToDouble(value);
            }
            else if (name == "BasePoint")
            {
                Point point = Point.Parse(value);
                this.BasePoint = point;
            }
            else
            {

                return false;
            }

            return true;
        }

        /// <summary>
        /// (共通パラメータの変更時に発生するイベント)パラメータのエラーチェック
        /// </summary>
        /// <param name="errs"></param>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override bool CheckParameters(StringCollection errs)
        {
            bool result = true;
            // Fewer than two points cannot form a compartment. Both checks run, so errs may
            // receive two messages; a null errs only drops the text.
            if (this.divisionPoints.Count < 2)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("２点未満の防火・防煙区画を作成することはできません。");
                }
            }
            // Walls and arcs need a depth of at least 1; the Depth setter only keeps depth above
            // zero (0.001), so smaller depths can exist and are caught here.
            if (this.Depth < 1 && this.Type != FireRetardingType.Floor)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("高さに1未満の数値は指定できません。");
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 表示するプロパティのID一覧
        /// </summary>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection result = base.GetPropertyIDs(arg);
            result.Add("Design.PenColor");
            result.Add("Design.PenWidth");
            result.Add("Design.PenPattern");
            result.Add("Design.Paint");
            result.Add("Design.CGColor");
            result.Add("FloorAndHeight.BaseFloorName");
            // Floors have no thickness to edit and show one height; walls and arcs show top and
            // bottom.
            if (this.Type == FireRetardingType.Floor)
                result.Add("FloorAndHeight.FloorHeight");
            else
            {
                result.Add("FloorAndHeight.FloorTopHeight");
                result.Add("FloorAndHeight.FloorBottomHeight");
            }
            result.Add("FireCompartment.Type");
            result.Add("FireCompartment.DivisionType");
            result.Add("Geometry.BasePoint");
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// プロパティの状態を取得する。
        /// </summary>
        /// <param name="propertyID">プロパティのID</param>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override PropertyState GetPropertyState(string propertyID)
        {
            PropertyState result = base.GetPropertyState(propertyID);
            // The viewport name is always hidden. The entity's own IDs are enabled only when the
            // base reported None, so a state from the base class wins; Type is shown read-only.
            if (propertyID == "Common.ViewportName")
                result = PropertyState.None;
            else if (result == PropertyState.None)
            {
                if (propertyID == "Design.PenColor")
                    result = PropertyState.Normal;
                else if (propertyID == "Design.PenWidth")
                    result = PropertyState.Normal;
                else if (propertyID == "Design.PenPattern")
                    result = PropertyState.Normal;
                else if (propertyID == "Design.Paint")
                    result = PropertyState.Normal;
                else if (propertyID == "Design.CGColor")
                    result = PropertyState.Normal;
                else if (propertyID == "FloorAndHeight.BaseFloorName")
                    result = PropertyState.Normal;
                else if (propertyID == "FloorAndHeight.FloorTopHeight")
                    result = PropertyState.Normal;
                else if (propertyID == "FloorAndHeight.FloorBottomHeight")
                    result = PropertyState.Normal;
                else if (propertyID == "FloorAndHeight.FloorHeight")
                    result = PropertyState.Normal;
                else if (propertyID == "FireCompartment.Type")
                    result = PropertyState.ReadOnly;
                else if (propertyID == "FireCompartment.DivisionType")
                    result = PropertyState.Normal;
                else if (propertyID == "Geometry.BasePoint")
                    result = PropertyState.Normal;
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary> 
        /// このオブジェクトの描画エンティティを作成します
        /// </summary> 
        /// <returns>描画エンティティ</returns>
        /// <since>7.0.0.0</since>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // Temporary-colour draws skip the clip check and so get the full shape.
            DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
            {

                return null;
            }
            bool clipped = false;
            PrimitiveList primList = this.GetPrimitives(drawingSurface,
                !drawEntity.TemporaryColor, ref clipped);
            //クリッピング下の状態
            if (clipped)
            {
                // When the shape was clipped and the view shows clipped parts, the full unclipped
                // shape is added first as clones with pen colour 1000 and HL_NoneHiddenLine set,
                // then the clipped pieces follow.
                if (this.IsShowClipped(drawingSurface))
                {
                    bool clippedAll = false;
                    foreach (Primitive p in this.GetPrimitives(drawingSurface, false, ref clippedAll))
                    {
                        Primitive prim = p.Clone();
                        prim.HL_NoneHiddenLine = true;
                        prim.SetPenColor((short)1000);
                        prim.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                    }
                }
            }
            for (int idx1 = 0; idx1 < primList.Count; idx1++)
            {
                Primitive target = primList[idx1];
                // In check mode each primitive is cloned and recoloured with the check colour,
                // leaving the built list as it is.
                if (this.CheckMode)
                {
                    Primitive pCopy = target.Clone();
                    Color displayCheckColor = this.GetDisplayCheckColor();
                    pCopy.SetPenColor(displayCheckColor);
                    pCopy.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }
                else
                {
                    target.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }
            }
            GC.KeepAlive(this);
            return drawEntity;
        }

        /// <summary>
        /// このオブジェクトのスナップポイントリストを作成します
        /// </summary>
        /// <param name="drawingSurface">描画インターフェース</param>
        /// <returns>スナップポイントリスト</returns>
        /// <since>7.0.0.0</since>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints sps = new SearchPoints();

            #region 各点
            // One vertex snap per stored point, named by PrmName.get_PassPoints.
            PointArray pointArray = this.GetPoints();//通過点の取得
            if (pointArray.Count > 0)//通過点がある場合
            {
                for (int i = 0; i < pointArray.Count; i++)
                {
                    sps.AddPoint(
                        PrmName.get_PassPoints(i),
                        pointArray[i],
                        drawingSurface);
                }
            }

            #endregion

            #region 各辺
            PointArray points = new PointArray();
            PointArray upperPoints = new PointArray();
            // Edge snaps come from the lower outline with an upper copy shifted along Z; for each
            // segment the lower edge, the upper edge and the vertical line at its start point are
            // added.
            points.Add(this.GetPassPoint(false));
            upperPoints.Add(points);
            Point upperVector = Point.ZVector * this.IntervalFromTop;
            upperPoints.Move(upperVector);
            for (int i = 0; i < points.Count - 1; i++)
            {

                Line wallLine = new Line(points[i], points[i + 1]);
                sps.AddOnLine(PrmName.get_OnLinesOfLower(i),
                    wallLine,
                    drawingSurface);
                Line wallLine2 = new Line(upperPoints[i], upperPoints[i + 1]);
                sps.AddOnLine(PrmName.get_OnLinesOfUpper(i),
                    wallLine2,
                    drawingSurface);
                Line wallLine3 = new Line(points[i], upperPoints[i]);
                sps.AddOnLine(PrmName.get_OnLines(i),
                    wallLine3,
                    drawingSurface);
            }
            //点を閉じるために線を記述
            if (this.type == FireRetardingType.Floor && points.Count > 2)
            {
                // A floor with more than two points also gets its closing segment from the last
                // point back to point 0, named with the last index.
                int a = points.Count - 1;
                Line wallLine = new Line(points[a], points[0]);
                sps.AddOnLine(PrmName.get_OnLinesOfLower(a),
                    wallLine, drawingSurface);

                Line wallLine2 = new Line(upperPoints[a], upperPoints[0]);
                sps.AddOnLine(PrmName.get_OnLinesOfUpper(a),
                    wallLine2, drawingSurface);

                Line wallLine3 = new Line(points[a], upperPoints[a]);
                sps.AddOnLine(PrmName.get_OnLines(a),
                    wallLine3, drawingSurface);
            }
            #endregion
            GC.KeepAlive(this);
            return sps;
        }

        /// <summary>
        /// このオブジェクトのトラッカーリストを作成します
        /// </summary>
        /// <param name="drawingSurface">描画インターフェース</param>
        /// <returns>トラッカーリスト</returns>
        /// <since>7.0.0.0</since>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();
            Matrix transform = drawingSurface.TransformMatrix;
            // The Z axis is transformed by the view; when it stays parallel to Z the view looks
            // straight down, and shape-editing trackers are made.
            Point sightVector = Point.ZVector * transform;
            if (sightVector.IsParallel(Point.ZVector))
            {
                //平面視の場合は形状編集用のトラッカーを作成する
                if (this.Type == FireRetardingType.ArcType)
                {
                    PointArray pointArray = this.GetPoints();
                    Arc arc = Arc.GetArc(pointArray[0], pointArray[1], pointArray[2]);
                    Matrix mat = drawingSurface.TransformMatrix;
                    Point planeNormal = arc.Normal * mat;
                    // The arc-centre tracker is added only when the arc's normal keeps a Z
                    // component in view coordinates; it moves along the negated Vertical() of the
                    // chord from point 0 to point 1, the same direction ModifyOnAxis uses for
                    // CenterPointOfArc.
                    if (!Calc.IsNearZero(planeNormal.Z))
                    {
                        Point center = arc.Middle;
                        Point tangentDirection = (pointArray[1] - pointArray[0]).UnitVector().Vertical();
                        Tracker arcCenterTracker = CreateModifyNoMenuOnAxisTracker(
                            drawingSurface, "CenterPointOfArc", center, center, -tangentDirection);
                        if (arcCenterTracker != null)
                        {
                            arcCenterTracker.ClientColorNo = SystemColorNo.EditWall;
                            arcCenterTracker.Mode = TrackerMode.CanEditTransform;
                            trackers.Add(arcCenterTracker);
                        }
                    }

                    // The tracker named StartPoint sits on arc.E and the one named EndPoint on
                    // arc.S; ModifyAngle handles StartPoint by keeping the start angle and
                    // EndPoint by keeping the end, so each tracker moves the end it sits on.
                    Tracker arcStartAngleTracker = this.CreateModifyAngleTracker(
                        drawingSurface, "StartPoint",
                        arc.E, arc.Center,
                        -arc.Normal,
                        (arc.E - arc.Center).UnitVector(), 0);
                    trackers.Add(arcStartAngleTracker);
                    Tracker arcEndAngleTracker = this.CreateModifyAngleTracker(
                        drawingSurface, "EndPoint",
                        arc.S, arc.Center,
                        -arc.Normal,
                        (arc.S - arc.Center).UnitVector(), 0);
                    trackers.Add(arcEndAngleTracker);
                }
                else
                {
                    PointArray pointArray = this.GetPoints();
                    // One edge tracker per segment; a Wall stops after index count-2, while other
                    // types continue to the last index, whose tracker wraps to point 0 as the
                    // closing edge.
                    for (int i = 0; i < pointArray.Count; ++i)
                    {
                        Tracker t = this.CreateMoveLineOfPolylineTracker
                          (drawingSurface, i);
                        trackers.Add(t);
                        if (this.Type == FireRetardingType.Wall && i == pointArray.Count - 2)
                        {

                            break;
                        }
                    }
                    // Vertex trackers for the first point, each middle point and the last point
                    // cover every index once when there are at least two points.
                    Tracker tracker1 = this.CreateMovePointOfPointTracker
                           (drawingSurface, 0);
                    trackers.Add(tracker1);
                    for (int i = 1; i < pointArray.Count - 1; ++i)
                    {
                        Tracker t = this.CreateMovePointOfPointTracker
                          (drawingSurface, i);
                        trackers.Add(t);
                    }
                    Tracker tracker2 = this.CreateMovePointOfPointTracker
                     (drawingSurface, pointArray.Count - 1);
                    trackers.Add(tracker2);
                }
                // The rotate tracker is made around BasePoint with 90 passed to
                // CreateRotateTracker.
                Point base1 = this.BasePoint;
                Tracker rotateTracker = this.CreateRotateTracker
                (drawingSurface, base1, 90);
                trackers.Add(rotateTracker);
            }
            else if (this.Type != FireRetardingType.Floor)
            {
                // In other views, walls and arcs get a top tracker at BasePoint raised by Depth
                // moving along +Z and a bottom tracker at BasePoint moving along -Z; ModifyOnAxis
                // receives their names.
                Point upperZVector = Point.ZVector * this.Depth;
                Point upperBase = this.BasePoint + upperZVector;
                Point normal = Point.ZVector;
                Tracker upperTracker = CreateModifyOnAxisTracker(
                    drawingSurface, "CenterPointOfUpper",
                    upperBase, upperBase, normal);
                trackers.Add(upperTracker);
                Point lowerZVector = Point.ZVector * -1;
                Point lowerBase = this.BasePoint;
                Point pointOnPlane = this.BasePoint;
                Tracker lowerTracker = CreateModifyOnAxisTracker(
                    drawingSurface, "CenterPointOfLower",
                    pointOnPlane, lowerBase, lowerZVector);
                trackers.Add(lowerTracker);
            }
            // Every view gets a move tracker at BasePoint.
            Point basePoint = this.BasePoint;
            Tracker moveTracker = CreateMoveTracker(drawingSurface, basePoint);
            trackers.Add(moveTracker);
            GC.KeepAlive(this);
            return trackers;
        }

        /// <summary>
        /// このオブジェクトの隠線消去用エンティティを作成します。
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="gap"></param>
        /// <returns></returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            // No hidden-line entity is produced for compartments.
            return null;
        }

        /// <summary> 
        /// シェーディング用エンティティを作成します。
        /// </summary>
        /// <param name="shadingDocument">シェーディング設定</param>
        /// <param name="viewport">ビューポート</param>
        /// <returns>シェーディング用エンティティ</returns>
        /// <since>7.0.0.0</since>
        public override ShadingEntity CreateShadingEntity(
            ShadingDocument shadingDocument,
            Viewport viewport)
        {
            ShadingEntity shae = base.CreateBasicShadingEntity(shadingDocument);
            if (shae == null)
            {

                return null;
            }
            Color cl = new Color();
            if (this.CheckMode)
            {
                cl = this.GetDisplayCheckColor();
            }
            // Primitives are built against a shading surface that carries the viewport and the CG
            // scale, using the unclipped overload.
            ShadingDrawingSurface rep = new ShadingDrawingSurface();
            rep.BaseViewport = viewport;
            rep.BaseScaleOfCG = shadingDocument.Settings.Scale;
            foreach (Primitive p in this.GetPrimitives(rep))
            {
                Primitive prim = p;
                if (this.CheckMode)
                {
                    // In check mode the returned primitives are recoloured in place; GetPrimitives
                    // builds them afresh for this call.
                    prim.SetCGColor(cl);
                }
                prim.AddShadingItemsToShadingEntity(
                    shae, shadingDocument.Settings);
            }
            GC.KeepAlive(this);
            return shae;
        }

        /// <summary> 
        /// 占有空間の複写を作成します(派生クラスでオーバーライド)
        /// </summary>
        /// <returns> 
        /// 作成した占有空間へのBoxオブジェクト
        /// </returns> 
        /// <since>7.0.0.0</since>
        public override Box GetBoundingBox()
        {
            // The box is axis-aligned (Z normal, X vector), centred on BasePoint, expanded over
            // the lower outline and given Depth as its vertical size.
            Box fireCompartmentBoundingBox = new Box();
            fireCompartmentBoundingBox.Center = this.BasePoint;
            fireCompartmentBoundingBox.Normal = Point.ZVector;
            fireCompartmentBoundingBox.Vector = Point.XVector;
            fireCompartmentBoundingBox.ExpandArea(this.GetPassPoint(false));
            fireCompartmentBoundingBox.Depth = this.Depth;
            return fireCompartmentBoundingBox;
        }

        /// <summary>
        /// エンティティのBoundingBoxがビューポートのクリップボックスと交差しているかを判定する
        /// </summary>
        /// <returns> 
        /// 交差していればtrueを返却します
        /// </returns> 
        /// <since>7.0.0.0</since>
        public override bool IntersectsViewportClipBox(Viewport viewport)
        {
            // A Floor is tested as its polygon; walls and arcs are tested segment by segment as
            // vertical faces between the lower and upper outlines.
            if (this.Type == FireRetardingType.Floor)
            {
                bool intersects = viewport.ClipBox.Intersects(this.GetPassPoint(false), true);
                GC.KeepAlive(this);
                return intersects;
            }
            //区画外形座標を取得
            PointArray passPointArray = this.GetPassPoint(false);
            if (passPointArray.IsClockwiseXY())
            {
                passPointArray.Reverse();
            }
            PointArray upperPointArray = this.GetPassPoint(true);
            if (upperPointArray.IsClockwiseXY())
            {
                upperPointArray.Reverse();
            }
            for (int j = 0; j < passPointArray.Count - 1; ++j)
            {
                //各辺を立方体化する（上下の高さを確認する為）
                PointArray pa = new PointArray();
                pa.Add(passPointArray[j]);
                pa.Add(passPointArray[j + 1]);
                pa.Add(upperPointArray[j + 1]);
                pa.Add(upperPointArray[j]);
                Box box = new Box();
                box.Center = pa.CenterPoint;
                // The box's vector follows the segment and its normal is the negated Vertical() of
                // that vector; plane 0 of the box is the face checked against the clip box.
                Point wx = (passPointArray[j + 1] - passPointArray[j]).UnitVector();
                box.Vector = wx;
                box.Normal = -box.Vector.Vertical();
                box.ExpandArea(pa);
                //立方体面の作成
                Rectangle plane = box.get_Plane(0);
                //箱と当たり判定チェック
                if (!viewport.ClipBox.Intersects(plane, true))
                {
                    continue;
                }

                GC.KeepAlive(this);
                // The first intersecting segment ends the search with true; none gives false.
                return true;
            }
            return false;
        }

        /// <summary> 
        /// エンティティがデータベースに追加された場合に発生するイベント
        /// </summary> 
        /// 
        /// <param name="arg">イベント引数。</param>
        /// <since>7.0.0.0</since>
        public override void AddToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Creates or refreshes the database record when the entity is added.
            ReNewFireCompartmentData();
        }

        /// <summary> 
        /// エンティティがデータベースから削除される場合に発生するイベント。
        /// </summary> 
        /// 
        /// <param name="arg">イベント引数。</param>
        /// <since>7.0.0.0</since>
        public override void RemoveToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Removes the record under the same ExternalID and ID key the refresh methods use.
            this.Database.FireCompartments.RemoveFireCompartment(
                    this.ExternalID,
                    this.ID);
            GC.KeepAlive(this);
        }

        /// <summary> 
        /// エンティティがリストアされた場合に発生するイベント。
        /// </summary> 
        /// <param name="arg">イベント引数。</param>
        /// 
        /// <remarks>
        /// Undo操作による削除を復帰した場合に発生するイベント。
        /// </remarks> 
        /// <since>7.0.0.0</since>
        public override void RestoreToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Re-creates the record that RemoveToDatabaseEvent deleted, the same way an add does.
            ReNewFireCompartmentData();
        }

        /// <summary> 
        /// 防火・防煙区画であるか
        /// </summary> 
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override bool IsFireCompartment()
        {

            return true;
        }

        /// <summary>
        /// チェックモード時の区画の色を取得します。
        /// </summary>
        /// <param name="color">区画分類に応じた色</param>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override bool GetCheckModeFireCompartmentColor(ref Color color)
        {
            // The division type is mapped to the check-mode enum by its name, then used as an
            // index into the configured colours; the two enums must share names and the array must
            // be long enough. The method returns true.
            ValleLia.Tools.CheckModeSetting.FireCompartmentCheckModeTypes target =
                StringConvert.ToEnum<ValleLia.Tools.CheckModeSetting.FireCompartmentCheckModeTypes>(this.divisionTypeName.ToString());

            Color[] colors =
            this.CheckModeSetting.CheckFireCompartmentColors;
            color = colors[(int)target];
            return true;
        }

        #region インターフェイス
        /// <summary> 
        /// 移動処理
        /// </summary>
        /// 
        /// <param name="arg">移動計算用パラメータ。</param>
        /// <since>7.0.0.0</since>
        public virtual void Move(MoveArg arg)
        {
            Backup();
            // Move, Rotate, Scale and Reverse all Backup first and refresh the bounding box last;
            // they act on the points only and never change Depth.
            this.divisionPoints.Move(arg.MoveVector);
            this.ReNewFireCompartmentBoundingBox();
        }

        /// <summary> 
        /// 回転処理
        /// </summary>
        /// 
        /// <param name="arg">回転計算用パラメータ。</param>
        /// <since>7.0.0.0</since>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();
            // Rotation about arg.BasePoint: shift so the base is at the origin, rotate, shift
            // back. With base (10,0,0) and a turn mapping X onto Y, (20,0,0) becomes (10,0,0),
            // then (0,10,0), then (10,10,0).
            Point negativeBasePoint = -arg.BasePoint;
            this.divisionPoints.Move(negativeBasePoint);
            this.divisionPoints.Rotate(arg.RotateMatrix);
            this.divisionPoints.Move(arg.BasePoint);
            ReNewFireCompartmentBoundingBox();
        }

        /// <summary>
        /// 拡大処理
        /// </summary>
        /// 
        /// <param name="arg">拡大計算用パラメータ。</param>
        /// <since>7.0.0.0</since>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();
            Point negativeBasePoint = -arg.BasePoint;
            this.divisionPoints.Move(negativeBasePoint);
            // Scaling uses the same shift around BasePoint; Depth is not scaled.
            this.divisionPoints.Scale(arg.Scale);
            this.divisionPoints.Move(arg.BasePoint);
            ReNewFireCompartmentBoundingBox();
        }

        /// <summary>
        /// 鏡像処理
        /// </summary> 
        /// 
        /// <param name="arg">鏡像計算用パラメータ。</param>
        /// <since>7.0.0.0</since>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();
            Point negativeBasePoint = -arg.BasePoint;
            this.divisionPoints.Move(negativeBasePoint);
            // Mirroring per axis about BasePoint; with ReverseZ the points' Z is mirrored too,
            // which changes Height.
            this.divisionPoints.Reverse(
                 arg.ReverseX,
                 arg.ReverseY,
                 arg.ReverseZ);
            this.divisionPoints.Move(arg.BasePoint);
            ReNewFireCompartmentBoundingBox();
        }

        /// <summary>
        /// プリミティブリストを作成します。
        /// </summary>
        /// <returns>作成したプリミティブリスト</returns>
        /// <since>7.0.0.0</since>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            // Null surface, so GetPrimitives builds the 3D mesh branch for walls and arcs.
            return this.GetPrimitives(null);
        }

        /// <summary>
        /// 点修正処理
        /// </summary>
        /// 
        /// <param name="arg">点修正計算用パラメータ。</param>
        /// <since>7.0.0.0</since>
        public virtual void ModifyPoint(ModifyPointArg arg)
        {
            Backup();
            // GetParameterName reduces the name; StartPoint and EndPoint move the first and last
            // points by arg.Vector, and PassPoint moves the indexed point only if that index
            // exists.
            string name = StringConvert.GetParameterName(arg.Name);
            if (name == "StartPoint")
            {
                Point startPoint = this.divisionPoints[0] + arg.Vector;
                this.divisionPoints[0] = startPoint;
            }
            else if (name == "PassPoint")
            {
                int index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
                if (index < this.divisionPoints.Count && index >= 0)
                {
                    Point passPoint = this.divisionPoints[index] + arg.Vector;
                    this.divisionPoints[index] = passPoint;
                }
            }
            else if (name == "EndPoint")
            {
                // This branch reads the last element, so it expects a non-empty list.
                int lastPoint = this.divisionPoints.Count - 1;
                Point endPoint = this.divisionPoints[lastPoint] + arg.Vector;
                this.divisionPoints[lastPoint] = endPoint;
            }
            ReNewFireCompartmentBoundingBox();
        }

        /// <summary>
        /// 軸角度修正処理
        /// </summary>
        /// 
        /// <param name="arg">軸角度修正計算用パラメータ。</param>
        /// <since>7.0.0.0</since>
        public virtual void ModifyAngle(ModifyAngleArg arg)
        {
            // Only the two arc-end trackers are handled; any other name leaves the entity
            // untouched without Backup.
            if (arg.Name != "StartPoint" && arg.Name != "EndPoint")
            {
                GC.KeepAlive(this);
                return;
            }
            Backup();
            if (arg.Name == "StartPoint")//StartPointを動かした 
            {
                Point p3 = this.divisionPoints[2];
                Point p2 = this.divisionPoints[1];
                Point p1 = this.divisionPoints[0];

                Arc arc = Arc.GetArc(p1, p2, p3);

                // StartPoint keeps the start angle and changes only the sweep: new sweep = old
                // sweep - angle. Results near 0, or at or above 359, become 359; results below 1
                // become 1. Sweep 90 with angle 30 gives 60, with 95 gives -5 and so 1, with 90
                // gives 0 and so 359.
                double sweepAngle = arc.SweepAngle - arg.Angle;
                if (!Calc.IsNearZero(sweepAngle) &&
                    !(sweepAngle > 359) &&
                    !Calc.IsNearValue(sweepAngle, 359))
                {
                    if (sweepAngle < 1)
                    {
                        sweepAngle = 1;
                    }
                }
                else
                {
                    sweepAngle = 359;
                }
                arc.SweepAngle = sweepAngle;
                // The three stored points are rewritten as start, end and middle of the new arc,
                // the layout the rest of the arc code reads.
                this.divisionPoints[0] = arc.S;
                this.divisionPoints[1] = arc.E;
                this.divisionPoints[2] = arc.Middle;
            }
            else if (arg.Name == "EndPoint")//EndPointを動かした
            {
                Point p3 = this.divisionPoints[2];
                Point p2 = this.divisionPoints[1];
                Point p1 = this.divisionPoints[0];
                Arc arc = Arc.GetArc(p1, p2, p3);

                double sweepAngle = arg.Angle;
                // EndPoint changes the sweep and moves the start angle back by the same amount, so
                // the arc's end stays fixed: start 0, sweep 90 and angle 30 give sweep 120 and
                // start -30, still ending at 90. When clamped, sa2 is recomputed so the end still
                // holds, e.g. sa 1 gives sa2 = 1 - 90 and start 89.
                double sa = arc.SweepAngle + sweepAngle;
                double sa2 = sweepAngle;
                if (!Calc.IsNearZero(sa) &&
                    !(sa > 359) &&
                    !Calc.IsNearValue(sa, 359))
                {
                    if (sa < 1)
                    {
                        sa = 1;
                        sa2 = 1 - arc.SweepAngle;
                    }
                }
                else
                {
                    sa = 359;
                    sa2 = 359 - arc.SweepAngle;
                }
                arc.StartAngle = arc.StartAngle - sa2;
                arc.SweepAngle = sa;
                this.divisionPoints[0] = arc.S;
                this.divisionPoints[1] = arc.E;
                this.divisionPoints[2] = arc.Middle;
            }
            ReNewFireCompartmentBoundingBox();
        }

        /// <summary>
        /// 軸距離修正処理
        /// </summary>
        /// 
        /// <param name="arg">軸距離修正計算用パラメータ。</param>
        /// <since>7.0.0.0</since>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // Dragging the arc's middle moves the middle point along the chord's perpendicular,
            // changing how far the arc bulges.
            if (arg.Name == "CenterPointOfArc")
            {
                //アークの真ん中をドラッグしたとき
                PointArray pa = this.GetPoints();
                if (pa.Count < 3)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Point p1 = pa[0];
                // t is the negated Vertical() of the unit chord direction from point 0 to point 1.
                Point t = -(pa[1] - p1).UnitVector().Vertical();
                Point p3 = pa[2];
                Point p2 = pa[1];
                // cPoint is Line.Project applied to points 0, 1 and 2; length is the component of
                // the middle point's offset from cPoint along t, and the new middle sits at cPoint
                // + t · (arg.Value + length), so the drag value adds to that offset.
                Point cPoint = Line.Project(pa[0], p2, p3);
                double length = (pa[2] - cPoint).ComponentsOfVector(t);
                Point moveVec = t * (arg.Value + length);
                Point newP3 = cPoint + moveVec;
                pa[2] = newP3;
                Line l = new Line(pa[0], pa[1]);
                // A middle point that ends up on the chord line turns the compartment into a Wall
                // holding only the two end points, stored through SetPoints.
                if (l.IsOnLine(pa[2]))//直線にした場合は直線にする
                {
                    this.Type = FireRetardingType.Wall;
                    PointArray newPointArray = new PointArray();
                    newPointArray.Add(pa[0]);
                    newPointArray.Add(pa[1]);
                    this.SetPoints(newPointArray);
                }
                else
                {
                    this.SetPoints(pa);
                }
            }
            else
            {
                Backup();
                // Symmetric height change about the centre: scale is limited to -Depth/2 so depth
                // cannot go below 0, depth grows by twice scale and the base moves down by scale.
                // Depth 2000 with value 100 gives 2200 and a base 100 lower; value -1500 is
                // limited to -1000, giving 0, which the Depth setter turns into 0.001 for walls.
                if (arg.basePointIsCenter)
                {
                    double halfDepth = -this.Depth * 0.5;
                    double scale = 0.0;
                    if (arg.Value < halfDepth)
                    {
                        scale = -this.Depth * 0.5;
                    }
                    else
                    {
                        scale = arg.Value;
                    }
                    this.Depth = this.Depth + (scale * 2);
                    Point topScaleMove = Point.ZVector * scale;
                    Point basePoint = this.BasePoint - topScaleMove;
                    this.BasePoint = basePoint;
                }
                else if (arg.Name == "CenterPointOfUpper")
                {
                    double depth = arg.Value;
                    // The top tracker changes only Depth, to what Calc.GetAboveMinimumValue
                    // returns for the current depth and the drag value; BasePoint stays, so the
                    // bottom does not move.
                    double aboveValue = Calc.GetAboveMinimumValue(
                        true, this.Depth, depth);
                    this.Depth = aboveValue;
                }
                else if (arg.Name == "CenterPointOfLower")
                {
                    double depth = arg.Value;
                    double aboveValue = Calc.GetAboveMinimumValue(
                        true, this.Depth, depth);
                    // The bottom tracker moves the base instead: a near-zero result puts the base
                    // at the old top, otherwise the base goes down by the drag value. BasePoint
                    // moves while Depth still holds its old value, and Depth is set last.
                    if (Calc.IsNearZero(aboveValue))
                    {
                        Point sv = Point.ZVector * this.Depth;
                        Point u = this.BasePoint + sv;
                        this.BasePoint = u;
                    }
                    else
                    {
                        Point svv = Point.ZVector * arg.Value;
                        Point u = this.BasePoint - svv;
                        this.BasePoint = u;
                    }
                    this.Depth = aboveValue;
                }
            }
        }

        /// <summary>
        /// 指定した線分と区画の交点を取得します。
        /// </summary>
        /// <param name="arg">引数</param>
        /// <param name="crossPoints">交点配列</param>
        /// <returns>成功した場合はtrue、失敗した場合はfalse。</returns>
        /// <since>7.0.0.0</since>
        public virtual bool GetFireCompartmentLines(FireCompartmentInnerLinesArg arg,
            PointArray crossPoints)
        {

            // The segment is moved into the entity's own coordinates by subtracting
            // ExternalBasePoint before testing.
            Point externalOffset = Point.Empty;
            if (this.IsExternal)
            {
                externalOffset = this.ExternalBasePoint;
            }
            Point end = arg.EndPoint - externalOffset;
            Point start = arg.StartPoint - externalOffset;
            if (this.IsInsideEntity(start, end, crossPoints))
            {
                // For a Floor the segment's line, from its start along its direction, is also cut
                // with plane 0 of the bounding box; the cut is added, and ZClear is applied to all
                // cross points with the plane centre's Z.
                if (Type == FireRetardingType.Floor)
                {

                    Point end2 = arg.EndPoint - externalOffset;
                    Point start2 = arg.StartPoint - externalOffset;
                    Line line = new Line(start2, end2);
                    Rectangle plane = this.GetBoundingBox().get_Plane(0);
                    Point interPoint = new Point();
                    Point vector0 = line.Vector;
                    Point vector1 = arg.StartPoint - externalOffset;
                    if (plane.GetCrossPoint(vector1, vector0, ref interPoint))
                    {
                        crossPoints.Add(interPoint);
                    }

                    crossPoints.ZClear(plane.Center.Z);

                }
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 区画図形の情報を区画種別ごとに取得します。
        /// </summary>
        /// <returns>区画情報</returns>
        /// <since>7.0.0.0</since>
        public virtual FireCompartmentPenetrationArgs.FireCompartmentItem[] GetFireCompartmentItems()
        {
            // Points are moved into host coordinates for external entities, unlike the hit tests
            // above.
            PointArray passPointArray = this.GetPoints();
            if (this.IsExternal)
            {
                Point offset = this.ExternalBasePoint;
                passPointArray.Move(offset);
            }
            // A Wall yields one plane item per segment.
            if (this.Type == FireRetardingType.Wall)
            {
                FireCompartmentPenetrationArgs.FireCompartmentPlaneItem[] roopResult =
                   new FireCompartmentPenetrationArgs.FireCompartmentPlaneItem[passPointArray.Count - 1];
                for (int i = 0; i < roopResult.Length; i++)
                {
                    // Plane centre: segment midpoint raised by half the depth, so (0,0,0),
                    // (10,0,0) and depth 3000 give (5,0,1500). Width is the XY length, height the
                    // depth, and the normal is Z crossed with the XY direction.
                    Point center = (passPointArray[i] + passPointArray[i + 1] +
                         Point.ZVector * this.Depth) / 2;
                    Rectangle plane = new Rectangle();
                    //壁面のPlaneを求める。

                    Point moveVector = (passPointArray[i + 1] - passPointArray[i]).UnitVectorXY();
                    plane.Normal = Point.Cross(Point.ZVector, moveVector);
                    plane.Vector = moveVector;
                    plane.Center = center;
                    plane.Width = passPointArray[i].DistanceXY(passPointArray[i + 1]);
                    plane.Height = this.Depth;
                    Point minPoint = plane.Center;
                    Point maxPoint = plane.Center;
                    // Minimum and maximum corners are gathered from the four plane edges returned
                    // by get_Edge.
                    for (int j = 0; j < 4; ++j)
                    {
                        Point p = plane.get_Edge(j);
                        minPoint.Minimize(p);
                        maxPoint.Maximize(p);
                    }

                    FireCompartmentPenetrationArgs.FireCompartmentPlaneItem fci =
                        new FireCompartmentPenetrationArgs.FireCompartmentPlaneItem();
                    fci.EntityKey = this.EntityKey;
                    fci.DivisionType = this.DivisionTypeName;
                    // These names come from GetParameter, so DivisionTypeName is "Type\Name" or
                    // the raw name, and DivisionName the type's display name or the raw name.
                    fci.DivisionTypeName = this.GetParameter("DivisionType");
                    fci.DivisionName = this.GetParameter("DivisionTypeValueName");
                    fci.ArchitectureType = FireCompartmentArchitectureType.Wall;
                    fci.FloorName = this.BaseFloorName;
                    fci.MinimumPoint = minPoint;
                    fci.MaximumPoint = maxPoint;
                    fci.Plane = plane;
                    roopResult[i] = fci;
                }
                return roopResult;
            }
            else if (this.Type == FireRetardingType.ArcType)
            {
                //アークタイプで時計回りのを反時計周りにする
                Point p3 = passPointArray[2];
                Point p2 = passPointArray[1];
                // The arc is built from the three points; when Point.Valvavan of its normal and
                // the Z vector is negative, it is rebuilt from points 1, 0 and 2.
                Arc arc = Arc.GetArc(passPointArray[0], p2, p3);
                Point upper = Point.ZVector;
                if ((Point.Valvavan(arc.Normal, upper) < 0))
                {
                    Point a = passPointArray[2];
                    Point b = passPointArray[0];
                    arc = Arc.GetArc(passPointArray[1], b, a);
                }

                // The extent collects the arc ends, the centre raised along the normal by Depth,
                // and, for each axis not parallel to the normal, the arc's projections of the
                // centre plus and minus that axis; their minimum and maximum become the item's
                // bounds.
                PointArray pa = new PointArray();
                Point start = arc.S;
                pa.Add(start);
                Point end = arc.E;
                pa.Add(end);
                //アーク上端の座標
                Point upperOffset = arc.Normal * this.Depth;
                Point upperPoint = arc.Center + upperOffset;
                pa.Add(upperPoint);
                if (!Point.IsParallel(arc.Normal, Point.XVector))
                {
                    //X方向の端点を取得
                    Point pX = arc.Center + Point.XVector;
                    Point p1 = arc.Project(pX);
                    pa.Add(p1);
                    Point pXM = arc.Center - Point.XVector;
                    Point p2M = arc.Project(pXM);
                    pa.Add(p2M);
                }
                if (!Point.IsParallel(arc.Normal, Point.YVector))
                {
                    //Y方向の端点を取得
                    Point pY = arc.Center + Point.YVector;
                    Point p1 = arc.Project(pY);
                    pa.Add(p1);
                    Point pYM = arc.Center - Point.YVector;
                    Point p2M = arc.Project(pYM);
                    pa.Add(p2M);
                }
                if (!Point.IsParallel(arc.Normal, Point.ZVector))
                {
                    //Z方向の端点を取得
                    Point pZ = arc.Center + Point.ZVector;
                    Point p2Z = arc.Project(pZ);
                    pa.Add(p2Z);
                    Point pZM = arc.Center - Point.ZVector;
                    Point p2ZM = arc.Project(pZM);
                    pa.Add(p2ZM);
                }
                FireCompartmentPenetrationArgs.FireCompartmentArcPlaneItem fci =
                    new FireCompartmentPenetrationArgs.FireCompartmentArcPlaneItem();
                fci.EntityKey = this.EntityKey;
                fci.DivisionType = this.DivisionTypeName;
                fci.DivisionTypeName = this.GetParameter("DivisionType");
                fci.DivisionName = this.GetParameter("DivisionTypeValueName");
                fci.ArchitectureType = FireCompartmentArchitectureType.ArcWall;
                fci.FloorName = this.BaseFloorName;
                Point minPoint = pa.Minimum();
                fci.MinimumPoint = minPoint;
                Point maxPoint = pa.Maximum();
                fci.MaximumPoint = maxPoint;
                fci.Arc = arc;
                fci.Depth = this.Depth;
                return new FireCompartmentPenetrationArgs.FireCompartmentItem[]
            {
            fci
            };

            }
            else if (this.Type == FireRetardingType.Floor)
            {
                // A Floor becomes one polyface with Z normal and X vector, centred on the points'
                // centre.
                Polyface p = new Polyface();
                p.Normal = Point.ZVector;
                p.Vector = Point.XVector;
                Point pt = passPointArray.CenterPoint;
                p.Point = pt;
                p.SetPoints(passPointArray);
                FireCompartmentPenetrationArgs.FireCompartmentPolyfaceItem fci =
                    new FireCompartmentPenetrationArgs.FireCompartmentPolyfaceItem();
                fci.EntityKey = this.EntityKey;
                fci.DivisionType = this.DivisionTypeName;
                fci.DivisionTypeName = this.GetParameter("DivisionType");
                fci.DivisionName = this.GetParameter("DivisionTypeValueName");
                fci.ArchitectureType = FireCompartmentArchitectureType.Floor;
                fci.FloorName = this.BaseFloorName;
                Point minPoint = passPointArray.Minimum();
                fci.MinimumPoint = minPoint;
                Point maxPoint = passPointArray.Maximum();
                fci.MaximumPoint = maxPoint;
                fci.Polyface = p;
                GC.KeepAlive(this);
                return new FireCompartmentPenetrationArgs.FireCompartmentItem[]
                {
                fci
                };

            }
            // Any other type value, such as 3, gives an empty array.
            return new FireCompartmentPenetrationArgs.FireCompartmentItem[0];
        }

        /// <summary>
        /// Entityが等しいかを判断する
        /// </summary>
        /// <param name="entity">エンティティを指定</param>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public override bool IsNearShape(Entity entity)
        {
            FireCompartment newFc = entity as FireCompartment;
            if (newFc == null)
            {

                return false;
            }
            // Base points are compared in host coordinates, each shifted by its own
            // ExternalBasePoint when external.
            Point sourceBasePoint = this.BasePoint;
            Point destBasePoint = newFc.BasePoint;
            if (this.IsExternal)
            {
                Point sourceBasePointAdd = this.ExternalBasePoint;
                sourceBasePoint += sourceBasePointAdd;
            }
            if (newFc.IsExternal)
            {
                Point destBasePointAdd = newFc.ExternalBasePoint;
                destBasePoint += destBasePointAdd;
            }
            if (!sourceBasePoint.IsNear(destBasePoint))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (this.type != newFc.type)

            {

                return false;
            }
            // Point lists are compared with PointArray.IsNear; then division type and name must
            // match exactly and depths must be near. Any mismatch returns false.
            if (!this.divisionPoints.IsNear(newFc.divisionPoints))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (this.divisionTypeName == newFc.divisionTypeName &&
                this.divisionName == newFc.divisionName)
            {
                if (!Calc.IsNearValue(this.depth, newFc.depth))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        ///<summary>
        /// 区画点に天端の高さを反映させる
        ///</summary>
        ///<param name="value">高さを記録したdouble</param>
        ///<since>7.0.0.0</since>
        public void SetHeight(double value)
        {
            // Sets every point's Z to value, keeping X and Y. No Backup and no bounding box
            // refresh here; the Height setter supplies both around this call.
            for (int i = 0; i < divisionPoints.Count; ++i)
            {
                Point centerPoint = this.divisionPoints[i];
                Point p = this.divisionPoints[i];
                Point endPoint = new Point(p.X, centerPoint.Y, value);
                this.divisionPoints[i] = endPoint;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 真理値を元に、アークであればアーク部分、直線表示であれば直線、床であれば点配列をそのまま返却する
        /// </summary>
        /// <param name="isUpper">上部座標を取得したいか</param>
        /// <returns></returns>
        /// <since>7.0.0.0</since>
        public PointArray GetPassPoint(bool isUpper)
        {
            PointArray result = new PointArray();
            // An empty list gives an empty array for every type and flag.
            if (this.divisionPoints.Count == 0)
            {
                GC.KeepAlive(this);
                return result;
            }
            PointArray pointArray;
            // Wall: the lower outline is the stored points and the upper one those points raised
            // by Depth, so (0,0,0), (10,0,0) and depth 2500 give an upper outline at Z 2500. The
            // stored order is kept.
            if (Type == FireRetardingType.Wall)
            {
                //壁の場合
                if (!isUpper)
                {
                    result.Add(this.GetPoints());
                }
                pointArray = this.GetPoints().Clone();
                Point currentWidth = Point.ZVector * this.Depth;
                pointArray.op_AdditionAssignment(currentWidth);
                if (isUpper)
                {
                    result.Add(pointArray);
                }
            }
            else if (Type == FireRetardingType.ArcType)
            {
                PointArray basePoint = this.GetPoints();
                Point passP2;
                Point passP1;
                PointArray pa1;
                // Arc: the arc through the three points is divided, and the upper outline is that
                // division raised by Depth; with two or fewer points the result stays empty.
                if (basePoint.Count > 2)
                {
                    passP2 = basePoint[2];
                    passP1 = basePoint[1];
                    Arc arc = Arc.GetArc(basePoint[0], passP1, passP2);
                    pa1 = arc.Divide();
                    if (!isUpper)
                    {
                        result.Add(pa1);
                    }
                    PointArray pa2 = pa1.Clone();
                    Point pointDepth = Point.ZVector * this.Depth;
                    pa2.op_AdditionAssignment(pointDepth);
                    if (isUpper)
                    {
                        result.Add(pa2);
                    }
                }
            }
            else
            {
                // Floor and any other type: the stored points, reversed if clockwise in XY so
                // callers see a counterclockwise polygon; isUpper is ignored.
                result.Add(this.GetPoints());
                if (result.IsClockwiseXY())
                {
                    result.Reverse();
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 折線の辺移動用トラッカーを作成します。
        /// </summary>
        /// <param name="drawingSurface">描画インターフェース</param>
        /// <param name="lineIndex">線上のインデックス</param>
        /// <returns>作成したトラッカー</returns>
        /// <since>7.0.0.0</since>
        private Tracker CreateMoveLineOfPolylineTracker(
                IDrawingSurface drawingSurface, int lineIndex)
        {
            Tracker tracker;
            // Edge lineIndex runs to the next point, and from the last point back to 0, which
            // gives a Floor its closing edge.
            PointArray passPoints = this.GetPoints();
            int next = lineIndex + 1;
            if (lineIndex >= passPoints.Count - 1)
            {
                next = 0;
            }
            Point p2 = passPoints[next];
            Point p1 = passPoints[lineIndex];
            Line wallLine = new Line(p1, p2);
            // The tracker sits at the edge midpoint and carries the MoveLine command with a
            // TrackerInfo string holding the lower pass-point name, the index and True.
            Point base1 = (wallLine.S + wallLine.E) / 2;

            Point normal = wallLine.Vector;
            if (drawingSurface != null)
            {

                Matrix matrix = drawingSurface.TransformMatrix;
                normal *= matrix;
            }
            Point normalPoint = normal.UnitVectorXY();
            normal = normalPoint.Vertical();

            if (drawingSurface != null)
            {

                Matrix matrix = drawingSurface.TransformReverseMatrix;
                normal *= matrix;
            }

            string trackerInfo = string.Format(
                "TrackerInfo|{0}|{1}|{2}", PrmName.get_PassPointsOfLower(lineIndex), lineIndex, true);
            tracker = CreateBasicTracker(
                drawingSurface, base1, "Cmd.Architecture.FireCompartmentEdit.MoveLine", trackerInfo);

            // Returns null whenever CreateBasicTracker does.
            if (tracker == null)
            {
                return null;
            }
            tracker.ClientColorNo = SystemColorNo.EditWall;
            tracker.Type = TrackerType.Hidden;
            tracker.CursorName = "ZoneMoveSide";
            tracker.Mode = TrackerMode.Normal;
            string toolTipText = tracker.ToolTipText;
            // The tracker's tooltip template is filled with the display name of the edge's pass
            // point.
            tracker.ToolTipText = string.Format(toolTipText,
                Application.get_Names(PrmName.get_PassPointsOfLower(lineIndex)));
            GC.KeepAlive(this);
            return tracker;
        }

        /// <summary>
        /// 折線頂点移動用トラッカーを作成します。
        /// </summary>
        /// <param name="drawingSurface">描画インターフェース</param>
        /// <param name="lineIndex">頂点のインデックス</param>
        /// <returns>作成したトラッカー</returns>
        /// <since>7.0.0.0</since>
        private Tracker CreateMovePointOfPointTracker(
        IDrawingSurface drawingSurface, int lineIndex)
        {
            // Built directly rather than through CreateBasicTracker, so drawingSurface must not be
            // null, as its LayoutID is read; the tracker sits on the point and carries the
            // MovePoint command with the same TrackerInfo layout as the edge tracker.
            string trackerInfo = string.Format(
                "TrackerInfo|{0}|{1}|{2}",
                PrmName.get_PassPointsOfLower(lineIndex),
                lineIndex, true);
            PointArray pointArray = this.GetPoints();
            Tracker tracker = new Tracker();
            tracker.LayoutID = drawingSurface.LayoutID;
            tracker.Viewport = drawingSurface as Viewport;
            Point p = pointArray[lineIndex];
            tracker.Point = p;
            tracker.SetCommand(
                    "Cmd.Architecture.FireCompartmentEdit.MovePoint",
                    trackerInfo);
            tracker.ClientColorNo = SystemColorNo.EditWall;
            tracker.CursorName = "MovePoint";
            tracker.Type = TrackerType.Hidden;
            tracker.Mode = TrackerMode.Normal;
            string toolTipText = tracker.ToolTipText;
            tracker.ToolTipText = string.Format(toolTipText,
                Application.get_Names(PrmName.get_PassPointsOfLower(lineIndex)));
            GC.KeepAlive(this);
            return tracker;
        }
        #endregion

        /// <summary>
        /// 区画の種類(壁・アーク・床)
        /// </summary>
        /// <since>7.0.0.0</since>
        public enum FireRetardingType
        {
            /// <summary>壁</summary>
            Wall = 0,
            /// <summary>アーク</summary>
            ArcType = 1,
            /// <summary>床</summary>
            Floor = 2,
            /// <summary>
            /// Arc, Line and Area are aliases with the same values as ArcType, Wall and Floor, so
            /// comparisons treat them as identical; for such shared values .NET does not guarantee
            /// which name Enum.ToString returns.
            /// </summary>
            Arc = ArcType,
            Line = Wall,
            Area = Floor,
            /// <summary>防火区画の出隅（別の版の種類：この版で作るものはない）</summary>
            防火区画出隅 = 3,
        }
    }
}
