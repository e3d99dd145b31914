/*
 * Gives a beam its point-sampling helpers and its geometry and dimension properties. Each
 * get_OnLine…Point method picks two corner points of one outline edge and interpolates between
 * them; the arc-shaped bottom edge is rebuilt from a circle. The …IgnoreCut properties rebuild the
 * end points as if the end cuts were absent, and other code builds on them: the lower end points
 * and the upper and lower top heights. Setters round with Calc.RoundEntity, compare with the
 * stored value and call Backup before writing. An unchanged value therefore causes no Backup. Left
 * and right haunch data live in the nullable haunch1 and haunch2 objects; their getters return 0
 * or HaunchStyle.None while a haunch is absent.
 */
using System;
using ValleLia.Math;
using ValleLia.Tools;
namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 梁
    /// </summary>
    public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyAngle, IModifyTilt,
        IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IBeamPenetrationAreaTarget, IBeamNumber, IBeamUnderDistance, IFireCompartmentArchitecture
    {
        /// <summary>
        /// Returns a point on the bottom edge of the lower part. An arc-shaped beam rebuilds its
        /// circle from the chord (Length) and the rise (OffsetOfArc), lowers it by BackOfBeam along
        /// Normal and samples it there. Any other shape interpolates the straight bottom line of
        /// the bend, the same line that get_OnLineBottomOfBendPoint uses.
        /// </summary>
        public Point get_OnLineBottomOfLowerPoint(double interpolater)
        {
            if (this.IsShapeArc())
            {
                // al is half the chord.
                double al = this.Length * 0.5;

                // ag is half the central angle, found as π − 2·atan2(halfChord, rise). Example:
                // Length 6 and OffsetOfArc 1 give atan2(3, 1) ≈ 71.57°, so ag ≈ 36.87°.
                double ag = System.Math.PI - System.Math.Atan2(al, this.OffsetOfArc) * 2;

                double ah = this.Length * 0.5;

                // ci is the circle radius, halfChord / sin(ag). For the example that is 3 / 0.6 =
                // 5.
                double ci = ah / System.Math.Sin(ag);

                // The center sits radius minus rise from BasePoint, against YVector, so BasePoint
                // acts as the chord midpoint. For the example the center lies 5 − 1 = 4 units
                // along −YVector.
                var cb = this.YVector * (ci - this.OffsetOfArc);

                var cd = this.BasePoint - cb;

                var bb = this.RightPointOfUpper - cd;

                var ba = bb.UnitVector();

                var aa = this.LeftPointOfUpper - cd;

                // ca is the unit direction from the center to LeftPointOfUpper, so the arc starts
                // at the left end at angle 0.
                var ca = aa.UnitVector();

                // A negative rise uses Normal as the arc normal; a zero or positive rise uses
                // −Normal.
                var cc = this.OffsetOfArc < 0 ? this.Normal : -this.Normal;

                // The sweep is the full central angle 2·ag in degrees, made positive; for the
                // example it is about 73.74°.
                var bc = System.Math.Abs(Angle.ToDegree(ag * 2));

                var cf = this.Normal * this.BackOfBeam;

                // The center is lowered by the beam depth along Normal so that the circle lies at
                // the bottom level.
                var ce = cd - cf;

                var arc_2 = new Arc();

                arc_2.Center = ce;

                arc_2.Vector = ca;

                arc_2.Normal = cc;

                arc_2.StartAngle = 0;

                arc_2.SweepAngle = bc;

                // The radius is measured from BottomPointOfUpper to the upper-level center cd, not
                // to the lowered center ce.
                arc_2.Radius = this.BottomPointOfUpper.Distance(cd);

                // interpolater goes to GetPointInCircumference unchanged.
                var pt = arc_2.GetPointInCircumference(interpolater);

                // GC.KeepAlive(this) keeps this instance reachable up to this call; the accessors
                // in this file end with the same call before returning.
                GC.KeepAlive(this);

                return pt;
            }
            else
            {
                // Non-arc shapes use the bend's lower corners of the Bend2 set.
                var LeftBottomPoint = this.LeftBottomPointOfBend2;

                var RightBottomPoint = this.RightBottomPointOfBend2;

                // Runs from LeftBottomPointOfBend2 (first argument) toward
                // RightBottomPointOfBend2.
                var p = Line.Lerp(LeftBottomPoint, RightBottomPoint, interpolater);

                GC.KeepAlive(this);

                return p;
            }
        }
        /// <summary>
        /// Right side of the bend, from RightBottomPointOfBend toward RightTopPointOfBend. Together
        /// with the next three methods the directions go round one loop: the right side upward, the
        /// top from right to left, the left side downward and the bottom from left to right.
        /// </summary>
        public Point get_OnLineRightOfBendPoint(double interpolater)
        {
            var RightBottomPoint = this.RightBottomPointOfBend;

            var RightTopPoint = this.RightTopPointOfBend;

            var p = Line.Lerp(RightBottomPoint, RightTopPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// The top edge uses the Bend2 corners and runs from right to left.
        /// </summary>
        public Point get_OnLineTopOfBendPoint(double interpolater)
        {
            var RightTopPoint = this.RightTopPointOfBend2;

            var LeftTopPoint = this.LeftTopPointOfBend2;

            var p = Line.Lerp(RightTopPoint, LeftTopPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// The left side uses the Bend corners and runs from top to bottom.
        /// </summary>
        public Point get_OnLineLeftOfBendPoint(double interpolater)
        {
            var LeftTopPoint = this.LeftTopPointOfBend;

            var LeftBottomPoint = this.LeftBottomPointOfBend;

            var p = Line.Lerp(LeftTopPoint, LeftBottomPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// Same line and direction as the straight branch of get_OnLineBottomOfLowerPoint.
        /// </summary>
        public Point get_OnLineBottomOfBendPoint(double interpolater)
        {
            var LeftBottomPoint = this.LeftBottomPointOfBend2;

            var RightBottomPoint = this.RightBottomPointOfBend2;

            var p = Line.Lerp(LeftBottomPoint, RightBottomPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// The left top line runs from the lower part's top-left corner toward the bend's top-left
        /// corner. The locals are named Bottom/Top only for the two ends.
        /// </summary>
        public Point get_OnLineTop1Point(double interpolater)
        {
            var LeftBottomPoint = this.LeftTopPointOfLower;

            var LeftTopPoint = this.LeftTopPointOfBend;

            var p = Line.Lerp(LeftBottomPoint, LeftTopPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// Right counterpart of Top1: from RightTopPointOfLower toward RightTopPointOfBend.
        /// </summary>
        public Point get_OnLineTop2Point(double interpolater)
        {
            var RightBottomPoint = this.RightTopPointOfLower;

            var RightTopPoint = this.RightTopPointOfBend;

            var p = Line.Lerp(RightBottomPoint, RightTopPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// The left bottom line runs from LeftBottomPointOfLower toward LeftBottomPointOfBend.
        /// </summary>
        public Point get_OnLineBottom1Point(double interpolater)
        {
            var LeftBottomPoint = this.LeftBottomPointOfLower;

            var LeftTopPoint = this.LeftBottomPointOfBend;

            var p = Line.Lerp(LeftBottomPoint, LeftTopPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// Right counterpart: from RightBottomPointOfLower toward RightBottomPointOfBend.
        /// </summary>
        public Point get_OnLineBottom2Point(double interpolater)
        {
            var RightBottomPoint = this.RightBottomPointOfLower;

            var RightTopPoint = this.RightBottomPointOfBend;

            var p = Line.Lerp(RightBottomPoint, RightTopPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// Upper-part version of Top1: from LeftTopPointOfUpper toward LeftTopPointOfBendOfUpper.
        /// </summary>
        public Point get_OnLineTop1OfUpperPoint(double interpolater)
        {
            var LeftBottomPoint = this.LeftTopPointOfUpper;

            var LeftTopPoint = this.LeftTopPointOfBendOfUpper;

            var p = Line.Lerp(LeftBottomPoint, LeftTopPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// From RightTopPointOfUpper toward RightTopPointOfBendOfUpper.
        /// </summary>
        public Point get_OnLineTop2OfUpperPoint(double interpolater)
        {
            var RightBottomPoint = this.RightTopPointOfUpper;

            var RightTopPoint = this.RightTopPointOfBendOfUpper;

            var p = Line.Lerp(RightBottomPoint, RightTopPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// From LeftBottomPointOfUpper toward LeftBottomPointOfBendOfUpper.
        /// </summary>
        public Point get_OnLineBottom1OfUpperPoint(double interpolater)
        {
            var LeftBottomPoint = this.LeftBottomPointOfUpper;

            var LeftTopPoint = this.LeftBottomPointOfBendOfUpper;

            var p = Line.Lerp(LeftBottomPoint, LeftTopPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// From RightBottomPointOfUpper toward RightBottomPointOfBendOfUpper.
        /// </summary>
        public Point get_OnLineBottom2OfUpperPoint(double interpolater)
        {
            var RightBottomPoint = this.RightBottomPointOfUpper;

            var RightTopPoint = this.RightBottomPointOfBendOfUpper;

            var p = Line.Lerp(RightBottomPoint, RightTopPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// The second local is passed first, so this line runs from RightBottomPointOfLower toward
        /// RightBottomPointOfUpper, from the lower part to the upper one.
        /// </summary>
        public Point get_OnLineRightBottomPoint(double interpolater)
        {
            var RightBottomPoint = this.RightBottomPointOfUpper;

            var RightTopPoint = this.RightBottomPointOfLower;

            var p = Line.Lerp(RightTopPoint, RightBottomPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// Runs from RightTopPointOfLower toward RightTopPointOfUpper.
        /// </summary>
        public Point get_OnLineRightTopPoint(double interpolater)
        {
            var RightBottomPoint = this.RightTopPointOfUpper;

            var RightTopPoint = this.RightTopPointOfLower;

            var p = Line.Lerp(RightTopPoint, RightBottomPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// Runs from LeftTopPointOfLower toward LeftTopPointOfUpper.
        /// </summary>
        public Point get_OnLineLeftTopPoint(double interpolater)
        {
            var LeftBottomPoint = this.LeftTopPointOfUpper;

            var LeftTopPoint = this.LeftTopPointOfLower;

            var p = Line.Lerp(LeftTopPoint, LeftBottomPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// Runs from LeftBottomPointOfLower toward LeftBottomPointOfUpper.
        /// </summary>
        public Point get_OnLineLeftBottomPoint(double interpolater)
        {
            var LeftBottomPoint = this.LeftBottomPointOfUpper;

            var LeftTopPoint = this.LeftBottomPointOfLower;

            var p = Line.Lerp(LeftTopPoint, LeftBottomPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// The local named RightTopPoint holds the left point, so the upper center line runs from
        /// LeftPointOfUpper to RightPointOfUpper.
        /// </summary>
        public Point get_OnLineCenterOfUpperPoint(double interpolater)
        {
            var RightBottomPoint = this.RightPointOfUpper;

            var RightTopPoint = this.LeftPointOfUpper;

            var p = Line.Lerp(RightTopPoint, RightBottomPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>
        /// The lower center line runs from LeftPointOfLower to RightPointOfLower, in the same
        /// left-to-right order.
        /// </summary>
        public Point get_OnLineCenterOfLowerPoint(double interpolater)
        {
            var RightBottomPoint = this.RightPointOfLower;

            var RightTopPoint = this.LeftPointOfLower;

            var p = Line.Lerp(RightTopPoint, RightBottomPoint, interpolater);

            GC.KeepAlive(this);

            return p;
        }
        /// <summary>左端の切欠きを無視した梁天端左の座標を返す</summary>
        public Point LeftPointOfUpperIgnoreCut
        {
            get
            {
                // Arc and back-offset shapes return the stored left point whether or not a cut is
                // set.
                if (this.IsShapeArc() || this.IsShapeOffsetOfBack())
                {
                    return this.LeftPointOfUpper;
                }
                else
                {
                    // With a left cut, the end is rebuilt as BasePoint − Vector·Length/2. Example:
                    // BasePoint (0,0,3000), Vector (1,0,0) and Length 6000 give (−3000,0,3000).
                    if (this.IsShapeLeftCut())
                    {
                        Point p = this.Vector * this.Length * 0.5;

                        Point pt = this.BasePoint - p;

                        GC.KeepAlive(this);

                        return pt;
                    }
                    else
                    {
                        GC.KeepAlive(this);

                        return this.LeftPointOfUpper;
                    }
                }
            }
        }
        /// <summary>右端の切欠きを無視した梁天端右の座標を返す</summary>
        public Point RightPointOfUpperIgnoreCut
        {
            get
            {
                // Same rules as LeftPointOfUpperIgnoreCut, mirrored to the right end.
                if (this.IsShapeArc() || this.IsShapeOffsetOfBack())
                {
                    return this.RightPointOfUpper;
                }
                else
                {
                    // A right cut rebuilds the end as BasePoint + Vector·Length/2, the mirror of
                    // the left case.
                    if (this.IsShapeRightCut())
                    {
                        Point p = this.Vector * this.Length * 0.5;

                        Point pt = this.BasePoint + p;

                        GC.KeepAlive(this);

                        return pt;
                    }
                    else
                    {
                        GC.KeepAlive(this);

                        return this.RightPointOfUpper;
                    }
                }
            }
        }
        /// <summary>円弧部材及びオフセット・ハンチ有りでの梁底左の座標を返す</summary>
        public Point LeftPointOfLowerIgnoreCut
        {
            // Drops LeftPointOfUpperIgnoreCut along −Normal by a depth chosen from the shape, so
            // the lower point also ignores the cut.
            get
            {
                if (this.IsShapeArc())
                {
                    var p2 = this.Normal * this.BackOfBeam;

                    var p1 = this.LeftPointOfUpperIgnoreCut - p2;

                    GC.KeepAlive(this);

                    return p1;
                }
                else if (this.IsShapeOffsetOfBack())
                {
                    // For a back offset the depth comes from a …WithOffsetOfBack value:
                    // Back1WithOffsetOfBack with a left haunch, BackOfBeamWithOffsetOfBack without
                    // one. Both are already stretched by 1/cos of the slope.
                    if (this.IsShapeLeftHaunch())
                    {
                        // 左端ハンチがある場合
                        Point n2 = this.Normal * this.Back1WithOffsetOfBack;

                        Point pt2 = this.LeftPointOfUpperIgnoreCut - n2;

                        GC.KeepAlive(this);

                        return pt2;
                    }
                    else
                    {
                        Point n1 = this.Normal * this.BackOfBeamWithOffsetOfBack;

                        Point pt1 = this.LeftPointOfUpperIgnoreCut - n1;

                        GC.KeepAlive(this);

                        return pt1;
                    }
                }
                else
                {
                    // The cut is tested before the haunch, so a cut left end uses plain BackOfBeam
                    // even when a left haunch exists. Example: BackOfBeam 600, Back1 750 and no
                    // cut put the point 750 below; with a cut it is 600 below.
                    if (this.IsShapeLeftCut())
                    {
                        Point n2 = this.Normal * this.BackOfBeam;

                        Point pt2 = this.LeftPointOfUpperIgnoreCut - n2;

                        GC.KeepAlive(this);

                        return pt2;
                    }
                    else if (this.IsShapeLeftHaunch())
                    {
                        // 左端ハンチがある場合
                        Point n2 = this.Normal * this.Back1;

                        Point pt2 = this.LeftPointOfUpperIgnoreCut - n2;

                        GC.KeepAlive(this);

                        return pt2;
                    }
                    else
                    {
                        Point n1 = this.Normal * this.BackOfBeam;

                        Point pt1 = this.LeftPointOfUpperIgnoreCut - n1;

                        GC.KeepAlive(this);

                        return pt1;
                    }
                }
            }
        }
        /// <summary>円弧部材及びオフセット・ハンチ有りでの梁底右の座標を返す</summary>
        public Point RightPointOfLowerIgnoreCut
        {
            get
            {
                // Mirrors LeftPointOfLowerIgnoreCut for the right end, using Back2 and
                // Back2WithOffsetOfBack for the haunch cases.
                if (this.IsShapeArc())
                {
                    var p2 = this.Normal * this.BackOfBeam;

                    var p1 = this.RightPointOfUpperIgnoreCut - p2;

                    GC.KeepAlive(this);

                    return p1;
                }
                else if (this.IsShapeOffsetOfBack())
                {
                    if (this.IsShapeRightHaunch())
                    {
                        // 右端ハンチがある場合
                        Point n2 = this.Normal * this.Back2WithOffsetOfBack;

                        Point pt2 = this.RightPointOfUpperIgnoreCut - n2;

                        GC.KeepAlive(this);

                        return pt2;
                    }
                    else
                    {
                        Point n1 = this.Normal * this.BackOfBeamWithOffsetOfBack;

                        Point pt1 = this.RightPointOfUpperIgnoreCut - n1;

                        GC.KeepAlive(this);

                        return pt1;
                    }
                }
                else
                {
                    // As on the left, a right cut takes precedence over a right haunch.
                    if (this.IsShapeRightCut())
                    {
                        Point n2 = this.Normal * this.BackOfBeam;

                        Point pt2 = this.RightPointOfUpperIgnoreCut - n2;

                        GC.KeepAlive(this);

                        return pt2;
                    }
                    else if (this.IsShapeRightHaunch())
                    {
                        // 右端ハンチがある場合
                        Point n2 = this.Normal * this.Back2;

                        Point pt2 = this.RightPointOfUpperIgnoreCut - n2;

                        GC.KeepAlive(this);

                        return pt2;
                    }
                    else
                    {
                        Point n1 = this.Normal * this.BackOfBeam;

                        Point pt1 = this.RightPointOfUpperIgnoreCut - n1;

                        GC.KeepAlive(this);

                        return pt1;
                    }
                }
            }
        }
        /// <summary>法線ベクトルの取得及び設定</summary>
        public Point Normal
        {
            get { return normal; }
            set
            {
                // The value is compared with the stored normal so that reassigning the same vector
                // does not call Backup.
                if (value != normal)
                {
                    this.Backup();
                    this.normal = value;
                }
            }
        }
        /// <summary>移動方向ベクトルの取得及び設定</summary>
        public Point Vector
        {
            get { return vector; }
            set
            {
                // Same compare-then-Backup rule as Normal.
                if (value != vector)
                {
                    this.Backup();
                    this.vector = value;
                }
            }
        }
        /// <summary>Y方向ベクトルの取得</summary>
        public Point YVector
        {
            get
            {
                var nor = this.Normal;
                var ver = this.Vector;

                // Normal × Vector, normalized. Swapping the operands would flip YVector and put
                // the arc center in get_OnLineBottomOfLowerPoint on the other side of BasePoint.
                var crossvector = Point.Cross(nor, ver);

                var yver = crossvector.UnitVector();

                GC.KeepAlive(this);

                return yver;
            }
        }
        /// <summary>タイプの取得及び設定</summary>
        public BeamType Type
        {
            get { return type; }
            set
            {
                if (value != type)
                {
                    this.Backup();
                    // Switching to ArcType drops both haunch objects.
                    if (value == BeamType.ArcType)
                    {
                        this.haunch1 = null;
                        this.haunch2 = null;
                    }
                    else if (value == BeamType.HType)
                    {
                        // Thickness defaults are written only when the current value is zero, so
                        // values already set survive the switch.
                        if (this.WebThickness == 0)
                        {
                            this.WebThickness = 19;
                        }
                        if (this.FlangeThickness == 0)
                        {
                            this.FlangeThickness = 37;
                        }
                        // Each existing haunch gets its level length reset to its full length.
                        if (haunch1 != null)
                        {
                            haunch1.levelLength = haunch1.length;
                        }
                        if (haunch2 != null)
                        {
                            haunch2.levelLength = haunch2.length;
                        }
                    }
                    // The new type is stored before LinkedBeamPenetrationAreaOptimization runs.
                    this.type = value;
                    this.LinkedBeamPenetrationAreaOptimization();
                }
            }
        }
        /// <summary>H断面寸法の取得及び設定</summary>
        public string BeamHTypeSize
        {
            get
            {
                // Builds a size item from depth (H), breadth (B), web (T1) and flange (T2), then
                // formats it with ToRoundString(false).
                SteelSizeTable.Item l1 = new SteelSizeTable.Item();
                l1.H = this.BackOfBeam;
                l1.B = this.BreadthOfBeam;
                l1.T1 = this.WebThickness;
                l1.T2 = this.FlangeThickness;

                var value = l1.ToRoundString(false);

                GC.KeepAlive(this);

                return value;
            }
            set
            {
                // The parsed values go through the property setters. BreadthOfBeam and BackOfBeam
                // therefore round and compare on their own, each with its own possible Backup, in
                // the order breadth, depth, web, flange.
                var p = SteelSizeTable.Item.Parse(value);
                this.BreadthOfBeam = p.B;
                this.BackOfBeam = p.H;
                this.WebThickness = p.T1;
                this.FlangeThickness = p.T2;
            }
        }
        /// <summary>梁幅(奥行)の取得及び設定</summary>
        public double BreadthOfBeam
        {
            get { return breadthOfBeam; }
            set
            {
                // Rounding comes before the comparison, so a value that rounds to the stored one
                // changes nothing and calls no Backup. BackOfBeam, Length and OffsetOfBack follow
                // the same pattern.
                value = Calc.RoundEntity(value);
                if (value != breadthOfBeam)
                {
                    this.Backup();
                    this.breadthOfBeam = value;
                }
            }
        }
        /// <summary>梁背(高さ)の取得及び設定</summary>
        public double BackOfBeam
        {
            get { return backOfBeam; }
            set
            {
                value = Calc.RoundEntity(value);
                if (value != backOfBeam)
                {
                    this.Backup();
                    this.backOfBeam = value;
                }
            }
        }
        /// <summary>梁の背のオフセット寸法を考慮した梁の背寸法を返す</summary>
        public double BackOfBeamWithOffsetOfBack
        {
            get
            {
                if (this.IsShapeOffsetOfBack())
                {
                    // oa is the slope angle from the back offset over the length,
                    // atan(OffsetOfBack / Length), so a nonzero Length is needed. The getter
                    // returns depth / cos(oa). Example: OffsetOfBack 300 and Length 4000 give
                    // cos(oa) ≈ 0.99720, so a depth of 600 reads as about 601.68.
                    var oa = System.Math.Atan(OffsetOfBack / Length);

                    var nl = this.backOfBeam;

                    var nl_2 = nl / System.Math.Cos(oa);

                    return nl_2;
                }
                else
                {
                    return this.backOfBeam;
                }

            }
            set
            {
                var value2 = value;
                if (this.IsShapeOffsetOfBack())
                {

                    var oa = System.Math.Atan(OffsetOfBack / Length);

                    // The setter applies the inverse, value·cos(oa), so writing 601.68 in the
                    // example stores about 600.
                    value2 = System.Math.Cos(oa) * value;
                }


                // Rounding is done after the scaling, on the stored value rather than on the
                // input.
                value2 = Calc.RoundEntity(value2);
                if (value2 != backOfBeam)
                {

                    this.Backup();
                    this.backOfBeam = (value2);
                }
            }
        }
        /// <summary>梁の長さの取得及び設定</summary>
        public double Length
        {
            get { return this.length; }
            set
            {
                value = Calc.RoundEntity(value);
                if (value != length)
                {
                    this.Backup();
                    this.length = value;
                }
            }
        }
        /// <summary>背のオフセット寸法の取得及び設定</summary>
        public double OffsetOfBack
        {
            get { return this.offsetOfBack; }
            set
            {
                value = Calc.RoundEntity(value);
                if (value != this.offsetOfBack)
                {
                    this.Backup();
                    this.offsetOfBack = (value);
                }
            }
        }
        /// <summary>円弧オフセット寸法の取得及び設定</summary>
        public double OffsetOfArc
        {
            get { return offsetOfArc; }
            set
            {
                value = Calc.RoundEntity(value);
                if (value != offsetOfArc)
                {
                    this.Backup();
                    this.offsetOfArc = value;
                    // After the rise changes, LinkedBeamPenetrationAreaOptimization runs. The sign
                    // of the rise also picks the arc normal in get_OnLineBottomOfLowerPoint.
                    this.LinkedBeamPenetrationAreaOptimization();
                }
            }
        }
        /// <summary>左端ハンチタイプの取得及び設定</summary>
        public HaunchStyle HaunchStyle1
        {
            get
            {
                var haunch = this.haunch1;
                if (haunch == null)
                {
                    return HaunchStyle.None;
                }
                else
                {
                    return haunch.style;
                }
            }
            set
            {
                // Setting None disposes the left haunch if it implements IDisposable and clears
                // it; with no haunch present nothing happens and Backup is not called.
                if (value == HaunchStyle.None)
                {
                    if (this.haunch1 != null)
                    {
                        this.Backup();
                        (this.haunch1 as IDisposable)?.Dispose();
                        this.haunch1 = null;
                    }
                }
                else if (this.haunch1 == null || this.haunch1.style != value)
                {
                    this.Backup();
                    // A new haunch gets defaults from the beam: length Length/6, the beam breadth,
                    // depth 1.25·BackOfBeam and breadth offset 0. Example: Length 6000 and
                    // BackOfBeam 600 give length 1000 and depth 750.
                    if (this.haunch1 == null)
                    {
                        this.haunch1 = new HaunchValues();
                        var length = this.Length / 6;

                        this.haunch1.length = length;

                        this.haunch1.breadth = this.BreadthOfBeam;

                        var blength = this.BackOfBeam * 1.25;

                        this.haunch1.back = blength;
                        this.haunch1.offsetOfBreadth = 0;
                    }
                    else if (value == HaunchStyle.Haunch || value == HaunchStyle.Drop)
                    {
                        haunch1.levelLength = haunch1.length;
                        this.haunch1.breadth = this.BreadthOfBeam;
                        this.haunch1.offsetOfBreadth = 0;
                    }
                    // The style is written last, after the defaults or resets.
                    haunch1.style = value;
                }
            }
        }
        /// <summary>左端ハンチ長さの取得及び設定</summary>
        public double HaunchLength1
        {
            get
            {
                var haunch = this.haunch1;
                if (haunch != null)
                {
                    return haunch.length;
                }
                return 0;
            }
            set
            {
                // The value is rounded first; with no left haunch the value is dropped and Backup
                // is not called.
                value = Calc.RoundEntity(value);
                var haunch = this.haunch1;
                if (haunch != null && haunch.length != value)
                {
                    this.Backup();
                    this.haunch1.length = value;
                }
            }
        }
        /// <summary>左端ハンチ長さ(背のオフセット考慮済み)の取得</summary>
        public double HaunchLength1WithOffsetOfBack
        {
            get
            {
                if (this.haunch1 == null)
                {
                    return 0;
                }
                // Uses the same 1/cos(atan(OffsetOfBack / Length)) stretch as
                // BackOfBeamWithOffsetOfBack, applied to the haunch length.
                if (this.IsShapeOffsetOfBack())
                {
                    var oa = System.Math.Atan(OffsetOfBack / Length);

                    var nl = this.haunch1.length;

                    var nl_2 = nl / System.Math.Cos(oa);

                    return nl_2;
                }
                else
                {
                    return this.haunch1.length;
                }

            }
        }
        /// <summary>左端ハンチの直線部分長さの取得及び設定</summary>
        public double HaunchStraightLength1
        {
            get
            {
                var haunch = this.haunch1;
                if (haunch != null)
                {
                    return haunch.straightLength;
                }
                return 0;
            }
            set
            {
                // The straight length is stored only for HType beams; other types ignore the
                // value.
                if (this.type == BeamType.HType)
                {
                    value = Calc.RoundEntity(value);
                    var haunch = this.haunch1;
                    if (haunch != null && haunch.straightLength != value)
                    {
                        this.Backup();
                        this.haunch1.straightLength = value;
                    }
                }
            }
        }
        /// <summary>左端ハンチ位置での梁幅(奥行)の取得及び設定</summary>
        public double Breadth1
        {
            get
            {
                var haunch = this.haunch1;
                if (haunch != null)
                {
                    return haunch.breadth;
                }
                return 0;
            }
            set
            {
                value = Calc.RoundEntity(value);
                var haunch = this.haunch1;
                if (haunch != null && haunch.breadth != value)
                {
                    this.Backup();
                    this.haunch1.breadth = value;
                }
            }
        }
        /// <summary>左端ハンチ位置での梁幅(奥行)オフセット寸法の取得及び設定</summary>
        public double OffsetOfBreadth1
        {
            get
            {
                var haunch = this.haunch1;
                if (haunch != null)
                {
                    return haunch.offsetOfBreadth;
                }
                return 0;
            }
            set
            {
                value = Calc.RoundEntity(value);
                var haunch = this.haunch1;
                if (haunch != null && haunch.offsetOfBreadth != value)
                {
                    this.Backup();
                    this.haunch1.offsetOfBreadth = value;
                }
            }
        }
        /// <summary>左端段勾配の水平長さの取得及び設定</summary>
        public double LevelHaunchLength1
        {
            get
            {
                var haunch = this.haunch1;
                if (haunch != null)
                {
                    // For LevelHaunch the level length is capped at the haunch length. Example:
                    // length 1000 and levelLength 1200 read as 1000. Other styles return the full
                    // length.
                    if (haunch.style == HaunchStyle.LevelHaunch)
                    {
                        var value = haunch.levelLength;
                        if (haunch.length >= value)
                        {
                            return value;
                        }
                        else
                        {
                            return haunch.length;
                        }
                    }
                    else
                    {
                        return haunch.length;
                    }
                }
                return 0;
            }
            set
            {
                // HType only. The rounded value is stored without capping; the getter applies the
                // cap when reading.
                if (this.type == BeamType.HType)
                {
                    value = Calc.RoundEntity(value);
                    var haunch = this.haunch1;
                    if (haunch != null && haunch.levelLength != value)
                    {
                        this.Backup();
                        this.haunch1.levelLength = value;
                    }
                }
            }
        }
        /// <summary>左端ハンチ終点での梁背の取得及び設定</summary>
        public double Back1
        {
            get
            {
                var haunch = this.haunch1;
                if (haunch != null)
                {
                    return haunch.back;
                }
                return 0;
            }
            set
            {
                value = Calc.RoundEntity(value);
                var haunch = this.haunch1;
                if (haunch != null && haunch.back != value)
                {
                    this.Backup();
                    this.haunch1.back = value;
                }
            }
        }
        /// <summary>左端ハンチ終点での梁背（背のオフセット考慮済み）を返す</summary>
        public double Back1WithOffsetOfBack
        {
            get
            {
                if (this.haunch1 == null)
                {
                    return 0;
                }
                // The stored left haunch depth is stretched by 1/cos of the slope angle, as in
                // BackOfBeamWithOffsetOfBack.
                if (this.IsShapeOffsetOfBack())
                {
                    var oa = System.Math.Atan(OffsetOfBack / Length);

                    var nl = this.haunch1.back;

                    var nl_2 = nl / System.Math.Cos(oa);

                    return nl_2;
                }
                else
                {
                    return this.haunch1.back;
                }
            }
            set
            {
                var value2 = value;
                // Inverse of the getter: the value is multiplied by cos(oa), then rounded, and
                // stored only when a left haunch exists.
                if (this.IsShapeOffsetOfBack())
                {
                    var oa = System.Math.Atan(OffsetOfBack / Length);

                    value2 = System.Math.Cos(oa) * value;
                }

                value2 = Calc.RoundEntity(value2);
                var haunch = this.haunch1;
                if (haunch != null && haunch.back != value2)
                {
                    this.Backup();
                    this.haunch1.back = value2;
                }
            }
        }
        /// <summary>右端ハンチタイプの取得及び設定</summary>
        public HaunchStyle HaunchStyle2
        {
            get
            {
                var haunch = this.haunch2;
                if (haunch == null)
                {
                    return HaunchStyle.None;
                }
                else
                {
                    return haunch.style;
                }
            }
            set
            {
                // Mirrors HaunchStyle1 for haunch2, including the creation defaults (Length/6,
                // beam breadth, 1.25·BackOfBeam) and the reset for Haunch or Drop.
                if (value == HaunchStyle.None)
                {
                    if (this.haunch2 != null)
                    {
                        this.Backup();
                        (this.haunch2 as IDisposable)?.Dispose();
                        this.haunch2 = null;
                    }
                }
                else if (this.haunch2 == null || this.haunch2.style != value)
                {
                    this.Backup();
                    if (this.haunch2 == null)
                    {
                        this.haunch2 = new HaunchValues();
                        var length = this.Length / 6;

                        this.haunch2.length = length;



                        this.haunch2.breadth = this.BreadthOfBeam;

                        var blength = this.BackOfBeam * 1.25;

                        this.haunch2.back = blength;
                        this.haunch2.offsetOfBreadth = 0;
                    }
                    else if (value == HaunchStyle.Haunch || value == HaunchStyle.Drop)
                    {
                        haunch2.levelLength = haunch2.length;
                        this.haunch2.breadth = this.BreadthOfBeam;
                        this.haunch2.offsetOfBreadth = 0;
                    }
                    haunch2.style = value;
                }
            }
        }
        /// <summary>右端ハンチ長さの取得及び設定</summary>
        public double HaunchLength2
        {
            get
            {
                var haunch = this.haunch2;
                if (haunch != null)
                {
                    return haunch.length;
                }
                return 0;
            }
            set
            {
                // Right-end haunch length; the value is ignored when no right haunch exists.
                value = Calc.RoundEntity(value);
                var haunch = this.haunch2;
                if (haunch != null && haunch.length != value)
                {
                    this.Backup();
                    this.haunch2.length = value;
                }
            }
        }
        /// <summary>右端ハンチ長さ(背のオフセット考慮済み)の取得</summary>
        public double HaunchLength2WithOffsetOfBack
        {
            get
            {
                if (this.haunch2 == null)
                {
                    return 0;
                }
                // Same slope stretch as HaunchLength1WithOffsetOfBack, applied to the right
                // haunch.
                if (this.IsShapeOffsetOfBack())
                {
                    var oa = System.Math.Atan(OffsetOfBack / Length);

                    var nl = this.haunch2.length;

                    var nl_2 = nl / System.Math.Cos(oa);

                    return nl_2;
                }
                else
                {
                    return this.haunch2.length;
                }

            }
        }
        /// <summary>右端ハンチの直線部分長さの取得及び設定</summary>
        public double HaunchStraightLength2
        {
            get
            {
                var haunch = this.haunch2;
                if (haunch != null)
                {
                    return haunch.straightLength;
                }
                return 0;
            }
            set
            {
                // Like the left end, the value is stored only for HType beams.
                if (this.type == BeamType.HType)
                {
                    value = Calc.RoundEntity(value);
                    var haunch = this.haunch2;
                    if (haunch != null && haunch.straightLength != value)
                    {
                        this.Backup();
                        this.haunch2.straightLength = value;
                    }
                }
            }
        }
        /// <summary>右端ハンチ位置での梁幅(奥行)の取得及び設定</summary>
        public double Breadth2
        {
            get
            {
                var haunch = this.haunch2;
                if (haunch != null)
                {
                    return haunch.breadth;
                }
                return 0;
            }
            set
            {
                value = Calc.RoundEntity(value);
                var haunch = this.haunch2;
                if (haunch != null && haunch.breadth != value)
                {
                    this.Backup();
                    this.haunch2.breadth = value;
                }
            }
        }
        /// <summary>右端ハンチ位置での梁幅(奥行)オフセット寸法の取得及び設定</summary>
        public double OffsetOfBreadth2
        {
            get
            {
                var haunch = this.haunch2;
                if (haunch != null)
                {
                    return haunch.offsetOfBreadth;
                }
                return 0;
            }
            set
            {
                value = Calc.RoundEntity(value);
                var haunch = this.haunch2;
                if (haunch != null && haunch.offsetOfBreadth != value)
                {
                    this.Backup();
                    this.haunch2.offsetOfBreadth = value;
                }
            }
        }
        /// <summary>右端段勾配の水平長さの取得及び設定</summary>
        public double LevelHaunchLength2
        {
            get
            {
                var haunch = this.haunch2;
                if (haunch != null)
                {
                    // Same cap as LevelHaunchLength1: for LevelHaunch the level length is limited
                    // to the haunch length.
                    if (haunch.style == HaunchStyle.LevelHaunch)
                    {
                        var value = haunch.levelLength;
                        if (haunch.length >= value)
                        {
                            return value;
                        }
                        else
                        {
                            return haunch.length;
                        }
                    }
                    else
                    {
                        return haunch.length;
                    }
                }
                return 0;
            }
            set
            {
                // HType only and not capped when stored.
                if (this.type == BeamType.HType)
                {
                    value = Calc.RoundEntity(value);
                    var haunch = this.haunch2;
                    if (haunch != null && haunch.levelLength != value)
                    {
                        this.Backup();
                        this.haunch2.levelLength = value;
                    }
                }
            }
        }
        /// <summary>右端ハンチ終点での梁背の取得及び設定</summary>
        public double Back2
        {
            get
            {
                var haunch = this.haunch2;
                if (haunch != null)
                {
                    return haunch.back;
                }
                return 0;
            }
            set
            {
                value = Calc.RoundEntity(value);
                var haunch = this.haunch2;
                if (haunch != null && haunch.back != value)
                {
                    this.Backup();
                    this.haunch2.back = value;
                }
            }
        }
        /// <summary>右端ハンチ終点での梁背(背のオフセット考慮済み)の取得及び設定</summary>
        public double Back2WithOffsetOfBack
        {
            get
            {
                if (this.haunch2 == null)
                {
                    return 0;
                }
                // Right-end depth stretched by 1/cos of the slope angle.
                if (this.IsShapeOffsetOfBack())
                {
                    var oa = System.Math.Atan(OffsetOfBack / Length);

                    var nl = this.haunch2.back;

                    var nl_2 = nl / System.Math.Cos(oa);

                    return nl_2;
                }
                else
                {
                    return this.haunch2.back;
                }
            }
            set
            {
                var value2 = value;
                // Multiplies by cos(oa), then rounds, and stores only when a right haunch exists.
                if (this.IsShapeOffsetOfBack())
                {
                    var oa = System.Math.Atan(OffsetOfBack / Length);

                    value2 = System.Math.Cos(oa) * value;
                }

                value2 = Calc.RoundEntity(value2);
                var haunch = this.haunch2;
                if (haunch != null && haunch.back != value2)
                {
                    this.Backup();
                    this.haunch2.back = value2;
                }
            }
        }
        /// <summary>FL=0を基準とした梁天端部のFLからの高さの取得及び設定</summary>
        public double IntervalFromTop
        {
            get
            {
                var p = this.basePoint;

                // The height comes from basePoint's Z, converted through FloorHeightSetting for
                // BaseFloorName.
                var height = this.FloorHeightSetting.GetReviceHeightFromFloor(p.Z, this.BaseFloorName);

                return height;
            }
            set
            {
                value = Calc.RoundEntity(value);
                // Backup is called even when the requested height equals the current one.
                this.Backup();

                // Only the difference is applied to basePoint.Z. Example: a current height of 2800
                // and a request for 3000 add 200 to Z.
                var t = value - this.IntervalFromTop;

                this.basePoint.Z += t;
            }
        }
        /// <summary>FL=0を基準とした上部の梁天端部のFLからの高さを返す</summary>
        public double IntervalFromUpperTop
        {
            get
            {
                if (!this.IsShapeArc())
                {
                    // A straight beam uses the higher Z of its two ignore-cut top end points, so
                    // the cuts do not affect the result. An arc beam falls back to
                    // IntervalFromTop.
                    var p1 = this.RightPointOfUpperIgnoreCut;

                    var p2 = this.LeftPointOfUpperIgnoreCut;

                    var pz = System.Math.Max(p2.Z, p1.Z);

                    var height = this.FloorHeightSetting.GetReviceHeightFromFloor(pz, this.BaseFloorName);

                    return height;
                }
                else
                {
                    return this.IntervalFromTop;
                }
            }
        }
        /// <summary>FL=0を基準とした下部の梁天端部のFLからの高さを返す</summary>
        public double IntervalFromLowerTop
        {
            get
            {
                if (!this.IsShapeArc())
                {
                    var p1 = this.RightPointOfUpperIgnoreCut;

                    var p2 = this.LeftPointOfUpperIgnoreCut;

                    // The same as IntervalFromUpperTop but with the lower of the two end Z values.
                    var pz = System.Math.Min(p2.Z, p1.Z);

                    var height = this.FloorHeightSetting.GetReviceHeightFromFloor(pz, this.BaseFloorName);

                    return height;
                }
                else
                {
                    return this.IntervalFromTop;
                }
            }
        }
        /// <summary>FL=0を基準とした梁底部のFLからの高さの取得及び設定</summary>
        public double IntervalFromBottom
        {
            get
            {
                // The bottom height is read at CenterPointOfLower.
                var p = this.CenterPointOfLower;

                var height = this.FloorHeightSetting.GetReviceHeightFromFloor(p.Z, this.BaseFloorName);

                return height;
            }
            set
            {
                value = Calc.RoundEntity(value);
                this.Backup();

                // Setting the bottom height moves basePoint.Z by the difference in bottom height;
                // the depth does not change.
                var t = value - this.IntervalFromBottom;

                this.basePoint.Z += t;
            }
        }
    }
}
