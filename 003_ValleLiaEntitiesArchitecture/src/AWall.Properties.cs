/*
 * Derives the geometry and descriptive properties of a wall. The wall is laid out from BasePoint,
 * an up direction (Normal), a run direction (Vector) and their cross product (YVector), which
 * together give corner points, edge points, a centre, and floor-relative heights. Geometry
 * branches on shape. Arc walls rebuild their circle from BreadthOfWall and OffsetOfArc. Non-arc
 * walls become slope shapes when OffsetOfDepth or OffsetOfThickness is non-zero, and their ends
 * can be angled through CutAngle1 and CutAngle2. The cut tests ignore the end angles while the
 * wall has openings, unless the IFC-export flag is passed. Setters of stored values ignore
 * unchanged input and call Backup before writing; the breadth, depth and depth-offset setters then
 * call OptimizationOpenings.
 */
namespace ValleLia.Entities.Architecture;
using System;
using static Application;
using Databases;
using ValleLia.Drawing;
using Forms.Controls;
using Math;
using Primitives;
using Shading;
using Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;

/// <summary>
/// 壁クラス
/// </summary>
/// <remarks>
/// 0,0,1-------1,0,1
/// ○ --▽-----△〇
/// ｜
/// ～～～～～～～～～～～～～～～
/// ｜
/// 120mm
/// ｜
/// ×――2450㎜――――――――――o
/// 0,0,0         1,0,0
/// </remarks>
public partial class AWall : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure,
    IModifyOnAxis, IModifyAngle, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IOpeningEdit,
    IFireCompartmentArchitecture
{
    #region プロパティ

    /// <summary>
    /// 下辺の右下の点
    /// </summary>
    public Point RightBottomPointOfLower
    {
        get
        {
            // Passes false for the export flag, so a wall that has openings is never handled as
            // right-cut through this property.
            return this.get_RightBottomPointOfLower(false);
        }
    }

    /// <summary>
    /// 下辺の右下の点を取得する
    /// </summary>
    /// <param name="isIfcExport">IFCExport時か否か</param>
    public Point get_RightBottomPointOfLower(bool isIfcExport)
    {
        Point result;
        if (this.IsShapeArc())
        {
            // Half of the arc's central angle, from the chord half-length and the bulge. Example:
            // breadth 2000 and OffsetOfArc 500 give atan2(1000, 500) ≈ 1.107, so sweep ≈ π − 2.214
            // ≈ 0.927 rad.
            double sweep = Math.PI - (Math.Atan2(this.BreadthOfWall * 0.5, this.OffsetOfArc) * 2.0);
            // Radius from half-chord over sine of the half-angle. Continuing the example, 1000 /
            // sin(0.927) = 1000 / 0.8 = 1250, which matches the sagitta formula (1000² + 500²) /
            // (2·500).
            double radius = (this.BreadthOfWall * 0.5) / Math.Sin(sweep);
            Point vector2 = this.YVector * (radius - this.OffsetOfArc);
            // The centre lies radius − OffsetOfArc behind BasePoint along YVector; in the example
            // that is 750 back.
            Point center = this.BasePoint - vector2;
            Point normal = (this.RightPointOfLower - center).UnitVector();
            // A negative OffsetOfArc puts the bulge on the other side, so the radial direction is
            // flipped to keep the half-thickness step on the same side of the centre line.
            if (this.OffsetOfArc < 0)
            {
                normal = -normal;
            }
            // Steps half the wall thickness along the radial direction; for example 60 for a
            // thickness of 120.
            Point start = normal * ((this.ThicknessOfWall * 0.5));
            result = this.RightPointOfLower - start;
        }
        else if (this.IsShapeSlope())
        {
            // Slope and plain rectangular walls use the same corner: half the thickness across the
            // wall along YVector.
            Point cutWidth = this.YVector * ((this.ThicknessOfWall * 0.5));
            result = this.RightPointOfLower - cutWidth;
        }
        else if (this.IsShapeRightCut(isIfcExport))
        {
            // The angled end shifts the corner along the run by tan(angle)·thickness/2. For
            // example, CutAngle2 45° with thickness 120 moves it 60 along Vector. The angle is in
            // degrees, hence the conversion.
            double length = Math.Tan(Angle.ToRadian(this.CutAngle2)) * (this.ThicknessOfWall * 0.5);
            Point vector = this.Vector * length;
            Point cutWidth = this.YVector * ((this.ThicknessOfWall * 0.5));
            // Only this branch passes the export flag on to the right lower point, so both corner
            // values follow the same cut rule.
            result = this.get_RightPointOfLower(isIfcExport) - cutWidth + vector;
        }
        else
        {
            Point cutWidth = this.YVector * ((this.ThicknessOfWall * 0.5));
            result = this.RightPointOfLower - cutWidth;
        }
        // Keeps this object reachable until the result is computed. It does not change the value;
        // the same call ends most getters below.
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 壁の中心点
    /// </summary>
    public Point CenterPoint
    {
        get
        {
            Point result;
            if (this.IsShapeArc())
            {
                // Normal is not a unit vector, so this raise is half of Depth scaled by Normal's
                // length.
                Point offset = this.Normal * this.Depth * 0.5;
                result = this.CenterPointOfLower + offset;
            }
            else if (this.IsShapeSlope())
            {
                // In the slope case the centre is lowered and shifted sideways. Example: Depth
                // 600, OffsetOfDepth 300, OffsetOfThickness 150 give height 150, moveSize 450 and
                // rate 0.75.
                double height = Math.Abs(this.OffsetOfDepth) * 0.5;
                double moveSize = this.Depth - height;
                double rate = moveSize / this.Depth;
                // Continuing the example, the sideways shift is YVector·150·0.75·0.5 = 56.25.
                Point offsetYAxis = this.YVector * this.OffsetOfThickness * rate * 0.5;
                // Continuing the example, the vertical shift is Normal·(600 − 150)·0.5 =
                // Normal·225.
                Point offsetZAxis = (this.Normal * (this.Depth - Math.Abs(this.OffsetOfDepth) * 0.5)) * 0.5;
                result = this.CenterPointOfLower + offsetZAxis + offsetYAxis;
            }
            else
            {
                Point offset = this.Normal * this.Depth * 0.5;
                result = this.CenterPointOfLower + offset;
            }
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// 下線上の任意の地点を返す
    /// </summary>
    /// <param name="interpolater">0.0～1.0</param>
    public Point get_OnLinePoint(double interpolater)
    {
        Point result;
        if (this.IsShapeArc())
        {
            // Arc walls are parameterised along their circular base line; the others are
            // interpolated linearly along the straight wall line.
            Arc arc = this.GetWallLineArc();
            result = arc.GetPointInCircumference(interpolater);
        }
        else
        {
            Line line = this.GetWallLine();
            result = line.Lerp(interpolater);
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 壁上辺右線上の任意の地点を返す
    /// </summary>
    /// <param name="interpolater">0.0～1.0</param>
    public Point get_OnLineRightOfUpperPoint(double interpolater)
    {
        Point end = this.RightTopPointOfUpper;
        // At 0 this returns the bottom end of the edge and at 1 the top end. Together, the right,
        // top, left and bottom edge getters walk each band once around: right edge upward, top
        // edge right to left, left edge downward, bottom edge left to right.
        Point result = Line.Lerp(this.RightBottomPointOfUpper, end, interpolater);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 壁上辺上線上の任意の地点を返す
    /// </summary>
    /// <param name="interpolater">0.0～1.0</param>
    public Point get_OnLineTopOfUpperPoint(double interpolater)
    {
        Point result;
        if (this.IsShapeArc())
        {
            // For arc walls the upper band's top edge is rebuilt as an arc, using the same centre
            // and half-angle as the right lower corner.
            Arc arc = new Arc();
            double sweep = Math.PI - (Math.Atan2(this.BreadthOfWall * 0.5, this.OffsetOfArc) * 2.0);
            double radius = (this.BreadthOfWall * 0.5) / Math.Sin(sweep);
            Point vector2 = this.YVector * (radius - this.OffsetOfArc);
            Point center = this.BasePoint - vector2;
            Point vector = (this.RightPointOfLower - center).UnitVector();
            Point normal;
            // The plane normal flips with the bulge side, so that starting from the right end the
            // arc sweeps toward the left end in both cases.
            if (this.OffsetOfArc < 0)
            {
                normal = -this.Normal;
            }
            else
            {
                normal = this.Normal;
            }
            // Full central angle in degrees, twice the half-angle; the 0.927 rad half-angle
            // example gives about 106.3°.
            double sweepAngle = Math.Abs(Angle.ToDegree(sweep * 2.0));
            Point offsetTopCenter = this.Normal * this.Depth;
            // The arc centre is raised by Normal·Depth so the arc lies at the top of the wall.
            arc.Center = center + offsetTopCenter;
            arc.Vector = vector;
            arc.Normal = normal;
            arc.StartAngle = 0;
            arc.SweepAngle = sweepAngle;
            // The radius is measured from the unraised centre to TopPointOfLower, so the upper top
            // arc has the same radius as the lower band's top edge.
            arc.Radius = this.TopPointOfLower.Distance(center);
            result = arc.GetPointInCircumference(interpolater);
        }
        else
        {
            Point end = this.LeftTopPointOfUpper;
            result = Line.Lerp(this.RightTopPointOfUpper, end, interpolater);
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 壁上辺左線上の任意の地点を返す
    /// </summary>
    /// <param name="interpolater">0.0～1.0</param>
    public Point get_OnLineLeftOfUpperPoint(double interpolater)
    {
        Point end = this.LeftBottomPointOfUpper;
        Point result = Line.Lerp(this.LeftTopPointOfUpper, end, interpolater);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 壁上辺下線上の任意の地点を返す
    /// </summary>
    /// <param name="interpolater">0.0～1.0</param>
    public Point get_OnLineBottomOfUpperPoint(double interpolater)
    {
        Point result;
        if (this.IsShapeArc())
        {
            Arc arc = new Arc();
            double sweep = Math.PI - (Math.Atan2(this.BreadthOfWall * 0.5, this.OffsetOfArc) * 2.0);
            double radius = (this.BreadthOfWall * 0.5) / Math.Sin(sweep);
            Point vector2 = this.YVector * (radius - this.OffsetOfArc);
            Point center = this.BasePoint - vector2;
            // This edge starts from the left end, and its normal sign is the opposite of the top
            // edge, so parameter 0 is on the left.
            Point vector = (this.LeftPointOfLower - center).UnitVector();
            Point normal;
            if (this.OffsetOfArc < 0)
            {
                normal = this.Normal;
            }
            else
            {
                normal = -this.Normal;
            }
            double sweepAngle = Math.Abs(Angle.ToDegree(sweep * 2.0));
            Point offsetTopCenter = this.Normal * this.Depth;
            arc.Center = center + offsetTopCenter;
            arc.Vector = vector;
            arc.Normal = normal;
            arc.StartAngle = 0;
            arc.SweepAngle = sweepAngle;
            // Uses BottomPointOfLower for the radius, so this arc follows the band's other face.
            arc.Radius = this.BottomPointOfLower.Distance(center);
            result = arc.GetPointInCircumference(interpolater);
        }
        else
        {
            Point end = this.RightBottomPointOfUpper;
            result = Line.Lerp(this.LeftBottomPointOfUpper, end, interpolater);
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 壁下辺右線上の任意の地点を返す
    /// </summary>
    /// <param name="interpolater">0.0～1.0</param>
    public Point get_OnLineRightOfLowerPoint(double interpolater)
    {
        Point end = this.RightTopPointOfLower;
        Point result = Line.Lerp(this.RightBottomPointOfLower, end, interpolater);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 壁下辺上線上の任意の地点を返す
    /// </summary>
    /// <param name="interpolater">0.0～1.0</param>
    public Point get_OnLineTopOfLowerPoint(double interpolater)
    {
        Point result;
        if (this.IsShapeArc())
        {
            Arc arc = new Arc();
            double sweep = Math.PI - (Math.Atan2(this.BreadthOfWall * 0.5, this.OffsetOfArc) * 2.0);
            double radius = (this.BreadthOfWall * 0.5) / Math.Sin(sweep);
            Point vector2 = this.YVector * (radius - this.OffsetOfArc);
            Point center = this.BasePoint - vector2;
            Point vector = (this.RightPointOfLower - center).UnitVector();
            Point normal;
            if (this.OffsetOfArc < 0)
            {
                normal = -this.Normal;
            }
            else
            {
                normal = this.Normal;
            }
            double sweepAngle = Math.Abs(Angle.ToDegree(sweep * 2.0));
            // Unlike the upper-band arcs, the centre stays at base level because this edge belongs
            // to the lower band.
            arc.Center = center;
            arc.Vector = vector;
            arc.Normal = normal;
            arc.StartAngle = 0;
            arc.SweepAngle = sweepAngle;
            arc.Radius = this.TopPointOfLower.Distance(center);
            result = arc.GetPointInCircumference(interpolater);
        }
        else
        {
            Point end = this.LeftTopPointOfLower;
            result = Line.Lerp(this.RightTopPointOfLower, end, interpolater);
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 壁下辺寄り左線上の任意の地点を返す
    /// </summary>
    /// <param name="interpolater">0.0～1.0</param>
    public Point get_OnLineLeftOfLowerPoint(double interpolater)
    {
        Point end = this.LeftBottomPointOfLower;
        Point result = Line.Lerp(this.LeftTopPointOfLower, end, interpolater);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 壁下辺寄り下線上の任意の地点を返す
    /// </summary>
    /// <param name="interpolater">0.0～1.0</param>
    public Point get_OnLineBottomOfLowerPoint(double interpolater)
    {
        Point result;
        if (this.IsShapeArc())
        {
            Arc arc = new Arc();
            double sweep = Math.PI - (Math.Atan2(this.BreadthOfWall * 0.5, this.OffsetOfArc) * 2.0);
            double radius = (this.BreadthOfWall * 0.5) / Math.Sin(sweep);
            Point vector2 = this.YVector * (radius - this.OffsetOfArc);
            Point center = this.BasePoint - vector2;
            Point vector = (this.LeftPointOfLower - center).UnitVector();
            Point normal;
            if (this.OffsetOfArc < 0)
            {
                normal = this.Normal;
            }
            else
            {
                normal = -this.Normal;
            }
            double sweepAngle = Math.Abs(Angle.ToDegree(sweep * 2.0));
            // Same construction as the upper bottom edge, but unraised, running left to right with
            // the radius taken to BottomPointOfLower.
            arc.Center = center;
            arc.Vector = vector;
            arc.Normal = normal;
            arc.StartAngle = 0;
            arc.SweepAngle = sweepAngle;
            arc.Radius = this.BottomPointOfLower.Distance(center);
            result = arc.GetPointInCircumference(interpolater);
        }
        else
        {
            Point end = this.RightBottomPointOfLower;
            result = Line.Lerp(this.LeftBottomPointOfLower, end, interpolater);
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 壁の右下の任意の地点を返す
    /// </summary>
    /// <param name="interpolater">0.0～1.0</param>
    public Point get_OnLineRightBottomPoint(double interpolater)
    {
        Point end = this.RightBottomPointOfUpper;
        // Vertical edges join a lower-band corner (at 0) to the matching upper-band corner (at 1).
        Point result = Line.Lerp(this.RightBottomPointOfLower, end, interpolater);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 壁の右上の任意の地点を返す
    /// </summary>
    /// <param name="interpolater">0.0～1.0</param>
    public Point get_OnLineRightTopPoint(double interpolater)
    {
        Point end = this.RightTopPointOfUpper;
        Point result = Line.Lerp(this.RightTopPointOfLower, end, interpolater);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 壁の左上の任意の地点を返す
    /// </summary>
    /// <param name="interpolater">0.0～1.0</param>
    public Point get_OnLineLeftTopPoint(double interpolater)
    {
        Point end = this.LeftTopPointOfUpper;
        Point result = Line.Lerp(this.LeftTopPointOfLower, end, interpolater);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// 壁の左下の任意の地点を返す
    /// </summary>
    /// <param name="interpolater">0.0～1.0</param>
    [System.Runtime.CompilerServices.IndexerName("OnLineLeftBottomPoint")]
    public Point this[double interpolater]
    {
        get
        {
            Point end = this.LeftBottomPointOfUpper;
            Point result = Line.Lerp(this.LeftBottomPointOfLower, end, interpolater);
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// 壁法線ベクトル(単位ベクトルではない)
    /// </summary>
    public Point Normal
    {
        get
        {
            return this.normal;
        }
        set
        {
            // Returning early on an equal value avoids a needless Backup. Every stored-value
            // setter below follows the same rule.
            if (this.normal == value)
            {
                return;
            }

            // Backup runs before the field changes, so it sees the previous value.
            this.Backup();
            this.normal = value;
        }
    }

    /// <summary>
    /// 棟割方向ベクトル(単位ベクトルではない)
    /// </summary>
    public Point Vector
    {
        get
        {
            return this.vector;
        }
        set
        {
            if (this.vector == value)
            {
                return;
            }

            this.Backup();
            this.vector = value;
        }
    }

    /// <summary>
    /// Y軸方向ベクトル(単位ベクトル)
    /// </summary>
    public Point YVector
    {
        get
        {
            // The operand order fixes the side YVector points to. Swapping it would mirror every
            // thickness offset, arc centre and cut-angle sign that uses YVector.
            Point yVector = Point.Cross(this.Normal, this.Vector);
            Point unitVector = yVector.UnitVector();
            GC.KeepAlive(this);
            return unitVector;
        }
    }

    /// <summary>
    /// 区分
    /// </summary>
    public WallType Type
    {
        get
        {
            return this.type;
        }
        set
        {
            if (value == this.type)
            {
                return;
            }

            this.Backup();
            this.type = value;
        }
    }

    /// <summary>
    /// 壁厚
    /// </summary>
    public double ThicknessOfWall
    {
        get
        {
            return this.thicknessOfWall;
        }
        set
        {
            // Rounding happens before the comparison, so input that rounds to the stored value is
            // ignored without a Backup.
            value = Calc.RoundEntity(value);
            if (value == this.thicknessOfWall)
            {
                return;
            }

            this.Backup();
            this.thicknessOfWall = value;
        }
    }

    /// <summary>
    /// 長さ(下辺の左右が交わる長さ)
    /// </summary>
    public double BreadthOfWall
    {
        get
        {
            return this.breadthOfWall;
        }
        set
        {
            value = Calc.RoundEntity(value);
            if (value == this.breadthOfWall)
            {
                return;
            }

            this.Backup();
            this.breadthOfWall = value;
            // OptimizationOpenings runs after the new breadth is stored, so it sees the updated
            // size. The thickness and the two other offset setters do not call it.
            this.OptimizationOpenings();
        }
    }

    /// <summary>
    /// 高さ
    /// </summary>
    public double Depth
    {
        get
        {
            return this.depth;
        }
        set
        {
            value = Calc.RoundEntity(value);
            if (value == this.depth)
            {
                return;
            }

            this.Backup();
            this.depth = value;
            this.OptimizationOpenings();
        }
    }

    /// <summary>
    /// 高さオフセット
    /// </summary>
    public double OffsetOfDepth
    {
        get
        {
            return this.offsetOfDepth;
        }
        set
        {
            value = Calc.RoundEntity(value);
            if (value == this.offsetOfDepth)
            {
                return;
            }

            this.Backup();
            this.offsetOfDepth = value;
            this.OptimizationOpenings();
        }
    }

    /// <summary>
    /// 壁厚オフセット
    /// </summary>
    /// <remarks>
    /// 150.0、75.0、0.0(高さ600の場合)(単位：mm)
    /// </remarks>
    public double OffsetOfThickness
    {
        get
        {
            return this.offsetOfThickness;
        }
        set
        {
            value = Calc.RoundEntity(value);
            if (value == this.offsetOfThickness)
            {
                return;
            }

            this.Backup();
            this.offsetOfThickness = value;
        }
    }

    /// <summary>
    /// 円弧オフセット
    /// </summary>
    public double OffsetOfArc
    {
        get
        {
            return this.offsetOfArc;
        }
        set
        {
            value = Calc.RoundEntity(value);
            if (value == this.offsetOfArc)
            {
                return;
            }

            this.Backup();
            this.offsetOfArc = value;
        }
    }

    /// <summary>
    /// 配置基準から天端までの距離
    /// </summary>
    public double IntervalFromTop
    {
        get
        {
            // The top point is BasePoint raised by Normal·Depth; its Z is then expressed relative
            // to the wall's base floor.
            Point height = this.Normal * this.Depth;
            Point point = this.BasePoint + height;
            double result = this.FloorHeightSetting.GetReviceHeightFromFloor(point.Z, this.BaseFloorName);
            GC.KeepAlive(this);
            return result;
        }

        set
        {
            value = Calc.RoundEntity(value);
            // This setter has no equality check, so Backup runs on every assignment.
            this.Backup();
            // The current value is read after Backup and before the move. Example: a current 2400
            // and a requested 2500 raise Z by 100.
            double length = value - (this.IntervalFromTop);
            // Writes the field directly, without going through the BasePoint property.
            this.basePoint.Z += length;
        }
    }

    /// <summary>
    /// 配置基準から土台までの距離
    /// </summary>
    public double IntervalFromBottom
    {
        get
        {
            Point point = this.BasePoint;
            double result = this.FloorHeightSetting.GetReviceHeightFromFloor(point.Z, this.BaseFloorName);
            GC.KeepAlive(this);
            return result;
        }

        set
        {
            value = Calc.RoundEntity(value);
            this.Backup();

            double length = value - (this.IntervalFromBottom);
            this.basePoint.Z += length;
        }
    }

    /// <summary>
    /// 配置した高さの元だったベースのフロア名
    /// </summary>
    public virtual string BaseFloorName
    {
        get
        {
            string result = this.baseFloorName;
            // When no name is stored, the floor is looked up from the base point's Z. The name
            // found is returned but not stored, and the height result is discarded.
            if (string.IsNullOrEmpty(result))
            {
                double height = 0;
                Point point = this.BasePoint;
                this.FloorHeightSetting.GetReviceHeight(point.Z, ref result, ref height);
            }
            GC.KeepAlive(this);
            return result;
        }
        set
        {
            if (this.baseFloorName == value)
            {
                return;
            }

            this.Backup();
            this.baseFloorName = value;
        }
    }


    /// <summary>
    /// 端部設定用のベクトル１
    /// </summary>
    public Point CutVector1
    {
        get
        {
            return this.cutVector1;
        }
        set
        {
            if (this.cutVector1 == value)
            {
                return;
            }

            this.Backup();
            this.cutVector1 = value;
        }
    }

    /// <summary>
    /// 端部設定用のベクトル２
    /// </summary>
    public Point CutVector2
    {
        get
        {
            return this.cutVector2;
        }
        set
        {
            if (this.cutVector2 == value)
            {
                return;
            }

            this.Backup();
            this.cutVector2 = value;
        }
    }

    /// <summary>
    /// 左側端部の角度
    /// </summary>
    public double CutAngle1
    {
        get
        {
            // The left end is measured against the backward run direction, so an unangled left end
            // has CutVector1 equal to −Vector and a result of 0.
            Point v1 = -this.Vector;
            Point v2 = this.CutVector1;
            double result = v2.Angle(v1);
            v2 = this.CutVector1;
            Point v = this.YVector;
            // The sign is negative when the cut vector leans within 90° of YVector. CutAngle2 uses
            // the opposite test.
            if (v.Angle(v2) < 90d)
            {
                result = -result;
            }
            GC.KeepAlive(this);
            return result;
        }
        set
        {
            // Compares within a tolerance rather than exactly, so near-equal angles skip the
            // Backup.
            if (Calc.IsNearValue(this.CutAngle1, value))
            {
                return;
            }
            this.Backup();

            // The vector is rebuilt from −Vector rotated about Normal by the angle in degrees. Any
            // previous cut direction is discarded, and the field is written directly, so only one
            // Backup runs.
            this.cutVector1 = -this.Vector;
            this.cutVector1.RotateV(this.Normal, value);
        }
    }

    /// <summary>
    /// 右側端部の角度
    /// </summary>
    public double CutAngle2
    {
        get
        {
            Point v1 = this.Vector;
            Point v2 = this.CutVector2;
            double result = v2.Angle(v1);
            v2 = this.CutVector2;
            Point v = this.YVector;
            // Opposite sign rule to CutAngle1: negative when the cut vector is 90° or more away
            // from YVector.
            if (v.Angle(v2) >= 90d)
            {
                result = -result;
            }
            GC.KeepAlive(this);
            return result;
        }
        set
        {
            if (Calc.IsNearValue(this.CutAngle2, value))
            {
                return;
            }
            this.Backup();

            // Rebuilt from the forward run direction, then rotated about Normal.
            this.cutVector2 = this.Vector;
            this.cutVector2.RotateV(this.Normal, value);
        }
    }

    /// <summary>
    /// 整形された規格名を返す
    /// </summary>
    public string FormatedSize
    {
        get
        {
            string xString = "×";
            string hString = "H";
            // The default text is rounded thickness × rounded depth followed by H. For example,
            // thickness 120 and depth 600 give 120×600H.
            string formatArchitectureFltTextWall = Calc.Round(this.ThicknessOfWall, 0) + xString + Calc.Round(this.Depth, 0) + hString;
            string formatArchitecutureFltTextWallKey = "StaticSettings.Facility.SizeFormatWall";
            // The built text is passed as the default for the settings key. The returned format
            // then goes through GetPropertyTextByFormat.
            var result = Settings.GetString(formatArchitecutureFltTextWallKey, formatArchitectureFltTextWall);
            GC.KeepAlive(this);
            return this.GetPropertyTextByFormat(result);
        }
    }

    /// <summary>
    /// 建築物種別名称を返す
    /// </summary>
    public override string ArchitectureTypeName
    {
        get
        {
            // Any wall type other than flat or arc gets an empty name.
            string result = "";
            if (this.Type == WallType.FlatType)
            {
                result = "壁";
            }
            else if (this.Type == WallType.ArcType)
            {
                result = "円弧壁";
            }

            return result;
        }
    }

    /// <summary>
    /// 経路の始点
    /// </summary>
    public virtual Point StartPoint
    {
        get
        {
            string value1 = null;
            string value2 = null;
            // The end points are read back as text through GetParameter and parsed. The route
            // start is the midpoint between the left lower and left upper points; EndPoint does
            // the same on the right.
            this.GetParameter("LeftPointOfLower", ref value1);
            this.GetParameter("LeftPointOfUpper", ref value2);
            Point end = Point.Parse(value2);
            Point result = (Point.Parse(value1) + end) * 0.5;
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// 経路の終点
    /// </summary>
    public virtual Point EndPoint
    {
        get
        {
            string value1 = null;
            string value2 = null;
            this.GetParameter("RightPointOfLower", ref value1);
            this.GetParameter("RightPointOfUpper", ref value2);
            Point end = Point.Parse(value2);
            Point result = (Point.Parse(value1) + end) * 0.5;
            GC.KeepAlive(this);
            return result;
        }
    }


    /// <summary>
    /// 壁材料名
    /// </summary>
    public override string WallMaterialName
    {
        get
        {
            return this.wallMaterialName;
        }
        set
        {
            if (value == this.wallMaterialName)
            {
                return;
            }

            this.Backup();
            this.wallMaterialName = value;
        }
    }

    /// <summary>
    /// 防火構造
    /// </summary>
    public override FireProofStructure FireProof
    {
        get
        {
            return this.fireProof;
        }
        set
        {
            // Compares through the getter, which returns the same field.
            if (this.FireProof == value) { return; }
            this.Backup();
            this.fireProof = value;
        }
    }
    #endregion プロパティ

    #region メソッド
    /// <summary>
    /// 開口リスト内の開口要素の配置基準を返す
    /// </summary>
    public virtual Point OpeningEditBasePoint
    {
        get
        {
            // Openings in the opening list are placed relative to the wall's own base point.
            return this.BasePoint;
        }
    }
    #endregion メソッド

    /// <summary>
    /// 表示クリップの種類を取得する
    /// </summary>
    public override ViewportClip.CutTypes ClipCutType
    {
        get
        {
            // Combines the top and left clip flags.
            return ViewportClip.CutTypes.CutTop |
                ViewportClip.CutTypes.CutLeft;
        }
    }

    /// <summary>
    /// 図形が底の一方又は両方が斜めの図形か否か
    /// </summary>
    /// <returns>true：斜めの図形,false：四角形</returns>
    public bool IsShapeSlope()
    {
        // Arc walls are never treated as slope shapes, whatever their offsets.
        if (this.Type != WallType.ArcType)
        {
            // An exact comparison works here because the offset setters round every value they
            // store.
            if (this.OffsetOfDepth != 0.0 ||
                this.OffsetOfThickness != 0.0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 壁の左側が斜めの図形か否か(ファイル保存など開口持ち壁に外部変更を加えない操作の場合は、開口が存在するとき切れ込みは対象外になる)
    /// </summary>
    /// <returns>true：斜めの図形,false：四角形</returns>
    public bool IsShapeLeftCut()
    {
        // Passing false means a wall with openings never reports a left cut.
        return this.IsShapeLeftCut(false);
    }

    /// <summary>
    /// 壁の左側が斜めの図形か否か
    /// </summary>
    /// <param name="isIfcExport">IFCExport時か否か</param>
    /// <returns>true：斜めの図形,false：四角形</returns>
    public bool IsShapeLeftCut(bool isIfcExport)
    {
        if (this.Type != WallType.ArcType)
        {
            // The export flag skips the opening check, so exported geometry keeps the angled end
            // even when openings exist.
            if (isIfcExport || this.IsExistOpening() == false)
            {
                // Uses a near-zero tolerance, so tiny residual angles count as square ends.
                if (Calc.IsNearZero(this.CutAngle1) == false)
                {
                    return true;
                }
            }
        }
        GC.KeepAlive(this);
        return false;
    }

    /// <summary>
    /// 壁の右側が斜めの図形か否か(ファイル保存など開口持ち壁に外部変更を加えない操作の場合は、開口が存在するとき切れ込みは対象外になる)
    /// </summary>
    /// <returns>true：斜めの図形,false：四角形</returns>
    public bool IsShapeRightCut()
    {
        return this.IsShapeRightCut(false);
    }

    /// <summary>
    /// 壁の右側が斜めの図形か否か
    /// </summary>
    /// <param name="isIfcExport">IFCExport時か否か</param>
    /// <returns>true：斜めの図形,false：四角形</returns>
    public bool IsShapeRightCut(bool isIfcExport)
    {
        if (this.Type != WallType.ArcType)
        {
            if (isIfcExport || this.IsExistOpening() == false)
            {
                if (Calc.IsNearZero(this.CutAngle2) == false)
                {
                    return true;
                }
            }
        }
        GC.KeepAlive(this);
        return false;
    }

    /// <summary>
    /// 指定した壁に開口が存在するか否か
    /// </summary>
    /// <returns>true：存在する、false：存在しない</returns>
    public bool IsExistOpening()
    {
        // Arc walls report no openings here, even when their list is not empty.
        if (this.Type != WallType.ArcType)
        {
            // The fixture-based check runs only when the opening list is empty.
            if (this.openingList.Count() > 0 || this.IsExistAutoOpeningListByFixture())
            {
                return true;
            }
        }
        return false;
    }
}
