/*
 * Converts barb primitives already built for a facility route into view-dependent replacements,
 * and builds the interactive trackers used by the route's editing commands. Each ExchangeBarb_*
 * method takes the direction from BasePoint to the barb's midpoint or center and tests it against
 * the drawing surface's view axis. Unless the barb is dropped, it appends one of three results to
 * the caller's collection under a "BarbEx_*" key: a 300° open circle when the barb is steep and
 * the view looks along a model axis, the barb itself turned 90° about that direction, or the barb
 * unchanged. The ArcToLine helpers add the radial line that goes with such a circle when the view
 * axis points against the barb direction. The tracker factories set a tracker's color, cursor,
 * mode and offsets and attach a command name with a pipe-separated "TrackerInfo|..." argument, and
 * most of them return null for a unit chart.
 */
using System;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Primitives.Line;
using Arc = ValleLia.Primitives.Arc;
using EllipseArc = ValleLia.Primitives.EllipseArc;
using Images = ValleLia.Application.Images;

#pragma warning disable CS0108

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 設備のエンティティ
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity,
        IMove, IRotate, IScale, IReverse, IDeleteRange,
        IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove,
        IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        #region 

        /// <summary>
        /// 作成済みのバーブをEX(Pipe以外は展開不要なので、Pipeクラスでオーバーライドする)
        /// </summary>
        protected void ExchangeBarb_Line(IDrawingSurface drawingSurface, Primitive prim, ref ValleLia.Primitives.Primitives prims)
        {
            // parallel is filled through the ref overload of IsParallel and only decides the
            // GC.KeepAlive call before the early return below.
            bool parallel = false;
            bool upDown;
            var line = (Line)prim;
            Point basePoint = this.BasePoint;
            // The vector in model coordinates from the entity's base point to the barb line's
            // midpoint. For example, S=(10,0,0), E=(10,4,0) and base (0,2,0) give (10,0,0).
            Point in1 = (line.Shape.S + line.Shape.E) * 0.5 - basePoint;
            // A barb centered on the base point gives a near-zero vector. Chained item 1's vector
            // replaces it when that item exists; otherwise the near-zero vector goes on to the
            // tests below.
            if (in1.IsNear())
            {
                if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1))
                {
                    in1 = this.ChainedItems[1].Vector;
                }
            }

            //Z軸と平行か
            if (in1.IsParallel(Point.ZVector * drawingSurface.TransformReverseMatrix, ref parallel))
            {
                if (parallel)
                {
                    GC.KeepAlive(this);
                }
                // The direction is parallel to the view's Z axis expressed in model coordinates,
                // so the barb is dropped and nothing is added to prims.
                return;
            }
            else
            {
                in1 *= drawingSurface.TransformMatrix;
                // Elevation above the view's XY plane in degrees, atan(|z| / XY length). A
                // view-space vector (1,0,1) gives 45°, which counts as upDown only when it exceeds
                // Calc.PartsSettingAngle.
                double x = in1.Z;
                //水平に対する角度を求める
                upDown = Angle.ToDegree(System.Math.Abs(System.Math.Atan(x / in1.LengthXY()))) > Calc.PartsSettingAngle;
            }

            //バレルが設定角度以上の場合
            if (upDown
                && (Calc.IsNearValue(System.Math.Abs((Point.ZVector * drawingSurface.TransformReverseMatrix).X), 1) ||
                    Calc.IsNearValue(System.Math.Abs((Point.ZVector * drawingSurface.TransformReverseMatrix).Y), 1) ||
                    Calc.IsNearValue(System.Math.Abs((Point.ZVector * drawingSurface.TransformReverseMatrix).Z), 1))
                )
            {
                //円弧バーブに置き換え
                var arc = new Arc();
                // Reached only when the barb is steep and the view axis is close to one model
                // axis, meaning one of its components has a magnitude near 1. The line is then
                // replaced by an open circle that copies its pen.
                arc.PenColor = line.PenColor;
                arc.PenWidth = line.PenWidth;
                arc.PenPattern = line.PenPattern;
                // The radius is the line length scaled by 0.8/1.2, so a 12-long line gives a
                // radius of 8. Starting at 30° with a 300° sweep leaves a 60° gap.
                arc.Shape.Radius = line.Shape.Length() / 1.2 * 0.8;
                Point middle = (line.Shape.S + line.Shape.E) * 0.5;
                arc.Shape.Center = middle;
                arc.Shape.StartAngle = 30;
                arc.Shape.SweepAngle = 300; //300でなくても良い

                //法線が再利用されている可能性があるので明示的にインスタンスを生成しておく
                Point vector = (basePoint - arc.Shape.Center);
                // The circle's plane faces the base point: its normal is the unit vector from the
                // midpoint toward BasePoint.
                Point normal = vector.UnitVector();
                arc.Shape.Normal = normal;

                // The next steps orient the gap. The view axis is expressed in the plane frame
                // built from the normal and the line direction. Its out-of-plane part is zeroed,
                // the rest is renormalized and mapped back, so arc.Shape.Vector becomes the view
                // axis projected into the circle's plane.
                Point referenceVector = (Point.ZVector * drawingSurface.TransformReverseMatrix);
                var tmpVector = line.Shape.Vector;
                var tmpMatrix = Matrix.ToPlane(arc.Shape.Normal, tmpVector);
                var pointVector = (referenceVector * tmpMatrix);
                pointVector.Z = 0;
                pointVector = pointVector.UnitVector();
                tmpVector = line.Shape.Vector;
                tmpMatrix = Matrix.FromPlane(arc.Shape.Normal, tmpVector);
                Point circleDir = pointVector * tmpMatrix;
                arc.Shape.Vector = circleDir;
                // The reference direction must not point toward +Z in view space, so it is
                // reversed when it does.
                var aa = (arc.Shape.Vector * drawingSurface.TransformMatrix);
                if (aa.Z > 0)
                {
                    arc.Shape.Vector *= -1;
                }

                // The pen width is set for the surface before storing. Only the circle is added in
                // this branch; the original line is not.
                this.SetJointBarbPenWidth(arc, drawingSurface);

                prims.Add("BarbEx_Arc", arc);
            }
            else
            {
                // Flat or non-axis-aligned case: the same base-to-midpoint direction, now as a
                // unit vector, with the same chained item 1 fallback.
                Point middle = (line.Shape.S + line.Shape.E) * 0.5;
                Point value3 = middle - this.BasePoint;
                Point p = value3.UnitVector();
                if (p.IsNear() )
                {
                    if (this.ChainedItems != null)
                    {
                        if (this.ChainedItems.ContainsKey(1))
                        {
                            p = this.ChainedItems[1].Vector;
                        }
                    }
                }

                // Compares p with the line direction after both are taken into view coordinates,
                // looking only at their XY parts.
                if ((p * drawingSurface.TransformMatrix).IsParallelXY((line.Shape.E - line.Shape.S) * drawingSurface.TransformMatrix))
                {
                    // 平行な水平線なので直線→直線
                    Point move = middle * (-1);
                    // The line instance itself is mutated: moved so its midpoint is at the origin,
                    // rotated a quarter turn about p, and moved back. That rotated instance is
                    // what gets added.
                    line.Move(move);
                    var b = Matrix.RotationV(p, 90);
                    line.Rotate(b);
                    line.Move(middle);
                    prims.Add("BarbEx_Line", line);
                }
                else
                {
                    // 垂直に近い円弧なので直線→直線
                    prims.Add("BarbEx_Line", line);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 作成済みのバーブをEX(Pipe以外は展開不要なので、Pipeクラスでオーバーライドする)
        /// </summary>
        protected void ExchangeBarb_Arc(IDrawingSurface drawingSurface, Primitive prim, Int16 defPenWidth, bool sewage, ref ValleLia.Primitives.Primitives prims, ref Boolean remove)
        {
            // Same tests as the line version, but the direction is measured from the arc's center.
            // A barb that should be hidden is reported through remove.
            var arc = (Arc)prim;
            Point center = arc.Shape.Center;
            Point basePoint = this.BasePoint;
            // An arc centered on the base point has no direction, so the method returns without
            // adding anything and leaves remove untouched.
            if (center.IsNear(basePoint))
            {
                GC.KeepAlive(this);
                return;
            }

            Point in1 = center - basePoint;
            Point point1 = in1.UnitVector();

            //Z軸と平行か
            if (point1.IsParallel(Point.ZVector * drawingSurface.TransformReverseMatrix))
            {
                // 非表示とする
                remove = true;
                // Only this path sets remove. The caller is told to hide the arc, and nothing is
                // added.
                GC.KeepAlive(this);
                return;
            }

            var pp = point1 * drawingSurface.TransformMatrix;
            var ppZ = pp.Z;
            // Ratio of view-space Z to XY length of the unit direction. Its arctangent in degrees
            // is the elevation tested against Calc.PartsSettingAngle below.
            double up = ppZ / pp.LengthXY();

            //水平に対する角度を求める
            if ((Angle.ToDegree(System.Math.Abs(System.Math.Atan(up))) > Calc.PartsSettingAngle)
                && (Calc.IsNearValue(System.Math.Abs((Point.ZVector * drawingSurface.TransformReverseMatrix).X), 1) ||
                    Calc.IsNearValue(System.Math.Abs((Point.ZVector * drawingSurface.TransformReverseMatrix).Y), 1) ||
                    Calc.IsNearValue(System.Math.Abs((Point.ZVector * drawingSurface.TransformReverseMatrix).Z), 1))
                )
            {
                // When ComponentsOfVector of the view axis against point1 is negative, the arc
                // gets defPenWidth. A radial line from its center to its middle point is then
                // added as "BarbEx_ArcInLine", next to the circle built below.
                if (((Point.ZVector * drawingSurface.TransformReverseMatrix).ComponentsOfVector(point1) < 0))
                {
                    //直線バーブに置き換え
                    arc.SetPenWidth((short)defPenWidth);
                    this.ExchangeBarb_ArcToLine(drawingSurface, arc, "BarbEx_ArcInLine", ref prims);
                }

                // The clone is taken after the SetPenWidth above, so in that case the circle
                // starts from defPenWidth as well. The original arc is not added in this branch.
                var arc2 = (Arc)arc.Clone();

                //直線の中点とバーブの中心の関係による処理追加
                var vector = (arc.Shape.Middle) - center;
                // The circle is centered on the arc's middle point when that point lies further
                // out along point1 than the center. Otherwise it stays on the arc's own center.
                if (vector.ComponentsOfVector(point1) > 0)
                {
                    var middle = arc.Shape.Middle;
                    arc2.Shape.Center = middle;
                }
                else
                {
                    arc2.Shape.Center = center;
                }

                // The radius is scaled by 0.8/0.65, so a radius of 6.5 becomes 8.
                arc2.Shape.Radius = arc.Shape.Radius / 0.65 * 0.8;
                arc2.Shape.StartAngle = 30;
                arc2.Shape.SweepAngle = 300; //300でなくても良い

                //法線が再利用されている可能性があるので明示的にインスタンスを生成しておく
                Point vector2 = (basePoint - arc.Shape.Center);
                // The normal still runs from the original arc center toward the base point, even
                // when the circle has moved to the middle point.
                Point normal2 = vector2.UnitVector();
                arc2.Shape.Normal = normal2;

                Point referenceVector = (Point.ZVector * drawingSurface.TransformReverseMatrix);
                // The gap is oriented as in the line version, but the plane frame is built from
                // the original arc's chord direction S−E.
                var tmpVector = arc.Shape.S - (arc.Shape.E);
                var tmpVector2 = tmpVector.UnitVector();
                var tmpMatrix = Matrix.ToPlane(arc2.Shape.Normal, tmpVector2);
                var pointVector = (referenceVector * tmpMatrix);
                pointVector.Z = 0;
                pointVector = pointVector.UnitVector();
                var tmpVector3 = arc.Shape.S - (arc.Shape.E);
                var tmpVector4 = tmpVector3.UnitVector();
                var tmpMatrix2 = Matrix.FromPlane(arc2.Shape.Normal, tmpVector4);
                Point circleDir = pointVector * tmpMatrix2;
                arc2.Shape.Vector = circleDir;
                // Reversed when it points toward +Z in view space, so the reference direction
                // never has a positive view Z component.
                var aa = (arc2.Shape.Vector * drawingSurface.TransformMatrix);
                if (aa.Z > 0)
                {
                    arc2.Shape.Vector *= -1;
                }

                this.SetJointBarbPenWidth(arc2, drawingSurface);
                prims.Add("BarbEx_Arc", arc2);
            }
            else
            {
                // Flat or non-axis-aligned case: the direction is compared in view XY with the
                // arc's YVector, and then with its Vector.
                Point arcVector = (arc.Shape.YVector * drawingSurface.TransformMatrix);
                Point pointVector = point1 * drawingSurface.TransformMatrix;

                if ( pointVector.IsParallelXY(arcVector))
                {
                    Point p = (arc.Shape.Vector * drawingSurface.TransformMatrix);
                    Point p2 = (point1 * drawingSurface.TransformMatrix);
                    if (p2.IsParallelXY(p))
                    {
                        // 垂直な水平線なので円弧90°回転→水平の水平線
                        Point move = center * (-1);
                        // Only when both comparisons are parallel is the arc rotated 90° about
                        // point1 around its center. Its width is set here with the sewage flag,
                        // and the method returns before the final call at its end.
                        arc.Move(move);
                        var b = Matrix.RotationV(point1, 90);
                        arc.Rotate(b);
                        arc.Move(center);
                        prims.Add("BarbEx_Arc", arc);
                        this.SetJointBarbPenWidth(arc, drawingSurface, sewage);
                        return;
                    }
                }

                // 垂直に近い円弧
                prims.Add("BarbEx_Arc", arc);
            }

            //多段管の場合は別の箇所でペン幅の修正処理を行なっている
            this.SetJointBarbPenWidth(arc, drawingSurface, sewage);
        }

        /// <summary>
        /// 作成済みのバーブをEX(Pipe以外は展開不要なので、Pipeクラスでオーバーライドする)
        /// </summary>
        protected void ExchangeBarb_EllipseArc(IDrawingSurface drawingSurface, Primitive prim, Int16 defPenWidth, ref ValleLia.Primitives.Primitives prims)
        {
            // Same flow as the arc version for an elliptic arc, but with no base-point check and
            // no remove flag. In the steep case the elliptic arc is replaced by a circular Arc.
            var e = (EllipseArc)prim;
            Point center = e.Shape.Center;
            Point basePoint = this.BasePoint;

            Point in1 = center - basePoint;
            Point point1 = in1.UnitVector();

            //Z軸と平行か
            if (point1.IsParallel(Point.ZVector * drawingSurface.TransformReverseMatrix))
            {
                // The direction is parallel to the view axis, so the method returns with nothing
                // added.
                GC.KeepAlive(this);
                return;
            }
            // The same elevation test as the other versions, with the view-space direction
            // computed twice inline.
            if ((Angle.ToDegree(System.Math.Abs(System.Math.Atan((((Point)(point1 * drawingSurface.TransformMatrix)).Z) / (((Point)(point1 * drawingSurface.TransformMatrix)).LengthXY())))) > Calc.PartsSettingAngle)
                && (Calc.IsNearValue(System.Math.Abs((Point.ZVector * drawingSurface.TransformReverseMatrix).X), 1) ||
                    Calc.IsNearValue(System.Math.Abs((Point.ZVector * drawingSurface.TransformReverseMatrix).Y), 1) ||
                    Calc.IsNearValue(System.Math.Abs((Point.ZVector * drawingSurface.TransformReverseMatrix).Z), 1))
                )
            {
                // The same against-view test. The elliptic arc gets defPenWidth, and its radial
                // line is added as "BarbEx_EllipseArcInLine".
                if (((Point.ZVector * drawingSurface.TransformReverseMatrix).ComponentsOfVector(point1) < 0))
                {
                    //直線バーブに置き換え
                    e.SetPenWidth((short)defPenWidth);
                    this.ExchangeBarb_EllipseArcToLine(drawingSurface, e, "BarbEx_EllipseArcInLine", ref prims);
                }

                // The circle copies the pen. Its radius is the chord S–E scaled by 0.8/1.2, so a
                // chord of 12 gives 8.
                var arc = new Arc();
                arc.PenColor = e.PenColor;
                arc.PenWidth = e.PenWidth;
                arc.PenPattern = e.PenPattern;
                // 真の最大弦にして楕円に埋もれないようにする
                arc.Shape.Radius = (e.Shape.S).Distance(e.Shape.E) / 1.2 * 0.8;
                Point middle = e.Shape.Middle;
                arc.Shape.Center = middle;
                arc.Shape.StartAngle = 30;
                arc.Shape.SweepAngle = 300; //300でなくても良い

                //法線が再利用されている可能性があるので明示的にインスタンスを生成しておく
                Point vector = (basePoint - e.Shape.Center);
                // The normal runs from the ellipse's center toward the base point, while the
                // circle sits on the ellipse's middle point.
                Point normal = vector.UnitVector();
                arc.Shape.Normal = normal;

                Point referenceVector = (Point.ZVector * drawingSurface.TransformReverseMatrix);
                // The plane frame for orienting the gap is built from the ellipse's chord
                // direction.
                var tmpVector = e.Shape.S - (e.Shape.E);
                var tmpVector2 = tmpVector.UnitVector();
                var tmpMatrix = Matrix.ToPlane(arc.Shape.Normal, tmpVector2);
                var pointVector = (referenceVector * tmpMatrix);
                pointVector.Z = 0;
                pointVector = pointVector.UnitVector();
                var tmpVector3 = e.Shape.S - (e.Shape.E);
                var tmpVector4 = tmpVector3.UnitVector();
                var tmpMatrix2 = Matrix.FromPlane(arc.Shape.Normal, tmpVector4);
                Point circleDir = pointVector * tmpMatrix2;
                arc.Shape.Vector = circleDir;
                // Reversed when it points toward +Z in view space.
                var aa = (arc.Shape.Vector * drawingSurface.TransformMatrix);
                if (aa.Z > 0)
                {
                    arc.Shape.Vector *= -1;
                }

                // Only the circle, plus the optional radial line, is added in this branch; the
                // elliptic arc itself is not.
                this.SetJointBarbPenWidth(arc, drawingSurface);

                prims.Add("BarbEx_Arc", arc);
            }
            else
            {
                // Flat case as in the arc version. No pen-width adjustment is made on these paths.
                Point arcVector = (e.Shape.YVector * drawingSurface.TransformMatrix);
                Point pointVector = (point1 * drawingSurface.TransformMatrix);
                if (pointVector.IsParallelXY(arcVector))
                {
                    Point p = (e.Shape.Vector * drawingSurface.TransformMatrix);
                    Point p2 = (point1 * drawingSurface.TransformMatrix);
                    if (p2.IsParallelXY(p))
                    {
                        // 垂直な水平線なので円弧90°回転→水平の水平線
                        Point move = center * (-1);
                        // The elliptic arc is rotated a quarter turn about point1 around its
                        // center, and that mutated instance is added.
                        e.Move(move);
                        var b = Matrix.RotationV(point1, 90);
                        e.Rotate(b);
                        e.Move(center);
                        prims.Add("BarbEx_EllipseArc", e);
                        GC.KeepAlive(this);
                        return;
                    }
                }

                // 垂直に近い円弧
                prims.Add("BarbEx_EllipseArc", e);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 円弧バーブで置き換え済みの場合
        /// </summary>
        protected void ExchangeBarb_ArcToLine(IDrawingSurface drawingSurface, Primitive prim, string primKey, ref ValleLia.Primitives.Primitives prims)
        {
            Point pointFrom;
            Point pointTo;
            var arc = (Arc)prim;
            // A radial segment from the arc's center to its middle point that copies the pen. The
            // arc itself is neither changed nor added.
            pointFrom = arc.Shape.Center;
            pointTo = arc.Shape.Middle;

            var line = new Line();
            line.PenColor = arc.PenColor;
            line.PenWidth = arc.PenWidth;
            line.PenPattern = arc.PenPattern;
            line.Shape.S = pointFrom;
            line.Shape.E = pointTo;
            prims.Add(primKey, line);

            GC.KeepAlive(this);
        }

        protected void ExchangeBarb_ArcToLine(IDrawingSurface drawingSurface, Primitive prim, ref ValleLia.Primitives.Primitives prims)
        {
            // Uses the default key "BarbEx_Line".
            this.ExchangeBarb_ArcToLine(drawingSurface, prim, "BarbEx_Line", ref prims);
        }

        /// <summary>
        /// 円弧バーブで置き換え済みの場合
        /// </summary>
        protected void ExchangeBarb_EllipseArcToLine(IDrawingSurface drawingSurface, Primitive prim, string primKey, ref ValleLia.Primitives.Primitives prims)
        {
            Point pointFrom;
            Point pointTo;
            var arc = (EllipseArc)prim;
            // A radial segment from the elliptic arc's center to its middle point, built the same
            // way as for a circular arc.
            pointFrom = arc.Shape.Center;
            pointTo = arc.Shape.Middle;

            var line = new Line();
            line.PenColor = arc.PenColor;
            line.PenWidth = arc.PenWidth;
            line.PenPattern = arc.PenPattern;
            line.Shape.S = pointFrom;
            line.Shape.E = pointTo;
            prims.Add(primKey, line);

            GC.KeepAlive(this);
        }

        protected void ExchangeBarb_EllipseArcToLine(IDrawingSurface drawingSurface, Primitive prim, ref ValleLia.Primitives.Primitives prims)
        {
            // Uses the default key "BarbEx_Line".
            this.ExchangeBarb_EllipseArcToLine(drawingSurface, prim, "BarbEx_Line", ref prims);
        }

        /// <summary>
        /// 表示終了位置「以下」を非表示とするとともに、前回表示終了位置以上を非表示解除とする
        /// </summary>
        protected void SetPrimitiveDisp(IDrawingSurface drawingSurface, Primitive prim)
        {
            // prim is changed only when HideViewportIDs exists and ContainsHideAreas reports a
            // hide area for this surface; otherwise it is left as is.
            if (this.HideViewportIDs != null)
            {
                if (this.ContainsHideAreas(drawingSurface))
                {
                    this.SetHideAreaMode(prim);
                }
            }
        }

        /// <summary>
        /// 線接続処理用トラッカーの作成
        /// </summary>
        protected Tracker CreateElectricWiringCreateTracker(IDrawingSurface drawingSurface, Point p, string key)
        {
            // The argument is "TrackerInfo|<ID>|SymbolConnectPoint(<key>)|<p>", so key "2" gives
            // "SymbolConnectPoint(2)". It is formatted before p is transformed, so it carries the
            // caller's point.
            var tracker = this.CreateBasicTracker(drawingSurface, p, "Cmd.Electric.WiringCreate", string.Format("TrackerInfo|{0}|{1}|{2}", this.ID, "SymbolConnectPoint" + "(" + key + ")", p));
            if (tracker == null)
            {
                // A null from CreateBasicTracker is passed on.
                return tracker;
            }
            tracker.ClientColorNo = SystemColorNo.Electric;
            tracker.Type = TrackerType.Point;
            tracker.CursorName = "Move";
            tracker.Mode = TrackerMode.Once;

            Point pos_value = this.BasePoint;
            // The tracker point and the base point are both taken into view coordinates and
            // rounded with Round(1) before their XY parts are compared.
            p *= drawingSurface.TransformMatrix;
            p.Round(1);
            pos_value *= drawingSurface.TransformMatrix;
            pos_value.Round(1);

            if (p.IsNearXY(pos_value))
            {

                // When the tracker point falls on the base point in the view, the tracker is
                // offset 24 units along the angle GetRotateTrackerAngle returns for the normal and
                // the reversed vector. With angle 0 the offset is width 24, height 0; the Y part
                // is negated when stored in Height.
                Point v = -this.Vector;
                Point n = this.Normal;
                double angle = base.GetRotateTrackerAngle(n, v, null);

                Point value = new Point(24, 0, 0);
                value.RotateZ(angle);
                value.Round(0);
                tracker.Offset.Width = (int)value.X;
                tracker.Offset.Height = (int)(-value.Y);
            }
            GC.KeepAlive(this);

            return tracker;
        }

        /// <summary>
        /// ルートの移動用トラッカーの作成(専用線の立上がり・立下がり)
        /// </summary>
        protected Tracker CreateRouteMoveTracker(IDrawingSurface drawingSurface, ValleLia.Math.Line line, Point point, bool startOffset, bool endOffset)
        {
            // The tracker is constrained to segment S–E and starts at point, with startOffset and
            // endOffset passed through. Unlike most factories here, it has no unit-chart check.
            var tracker = new TrackerOnLine();
            tracker.StartPoint = line.S;
            tracker.EndPoint = line.E;
            tracker.LayoutID = drawingSurface.LayoutID;
            tracker.Viewport = drawingSurface as Viewport;
            tracker.ClientColorNo = SystemColorNo.Outline;
            tracker.CursorName = "Move";
            tracker.Mode = TrackerMode.Once;
            tracker.AddPointToArg = true;
            tracker.DefaultPoint = point;
            tracker.OffsetStartPoint = startOffset;
            tracker.OffsetEndPoint = endOffset;
            // AddPointToArg is set. The Move argument carries the layout, the viewport, the
            // segment's middle and the entity ID.
            var arg = String.Format("TrackerInfo|{0}|{1}|{2}|{3}",
                        drawingSurface.LayoutID,
                        drawingSurface.ViewportID,
                        line.Middle,
                        this.ID);
            tracker.SetCommand("Cmd.Common.Move", arg);
            GC.KeepAlive(this);

            return tracker;
        }

        /// <summary>
        /// ルートの高さ変更用トラッカーの作成
        /// </summary>
        protected Trackers CreateRouteAdjustHeightTrackers(IDrawingSurface drawingSurface, Point point, double angle)
        {
            //単線図ならボタンを表示しない
            if (this.IsUnitChart())
            {
                // A unit chart, or ShowHeightSizeHandle turned off, gives null rather than an
                // empty collection.
                return null;
            }

            if (!SelectEntitySettings.ShowHeightSizeHandle)
            {
                return null;
            }

            var trackers = new Trackers();
            int idx = 0;
            // Builds exactly two 22×22 buttons sharing point and angle. Index 0 is offset (24,
            // −24) with "Up" and the HeightUp icon; index 1 is offset (−24, −24) with "Down" and
            // HeightDn.
            do
            {
                var tracker = new TrackerButton();
                tracker.LayoutID = drawingSurface.LayoutID;
                tracker.Viewport = (drawingSurface as Viewport);
                tracker.Point = point;
                int ofsX = 24;
                if (idx != 0)
                {
                    ofsX = -ofsX;
                }
                tracker.SetOffset(ofsX, -24, angle, true);

                // For example "TrackerInfo|<viewport>|<point>|<angle>|Up".
                var arg = String.Format("TrackerInfo|{0}|{1}|{2}|{3}",
                    drawingSurface.ViewportID,
                    point,
                    angle,
                    (idx == 0 ? "Up" : "Down"));
                tracker.SetCommand("Cmd.Facility.AdjustHeight", arg);

                tracker.Image = Images.GetSmallIcon((idx == 0 ? "HeightUp" : "HeightDn"));
                tracker.SetButton(22, 22, true);
                trackers.Add(tracker);
                idx++;
            }
            while (idx < 2);
            GC.KeepAlive(this);

            return trackers;
        }

        /// <summary>
        /// ルートのサイズ変更用トラッカーの作成
        /// </summary>
        protected Trackers CreateRouteSizeChangeTrackers(IDrawingSurface drawingSurface, Point point, double angle)
        {
            //単線図ならボタンを表示しない
            if (this.IsUnitChart())
            {
                return null;
            }

            if (!SelectEntitySettings.ShowHeightSizeHandle)
            {
                return null;
            }

            var trackers = new Trackers();
            // The kind checks run in order: duct, electric, then pipe for anything else. The
            // branches differ only in the command suffix .Duct, .Electric or .Pipe.
            if (this.IsDuct())
            {
                //ダクトサイズ変更
                string cmdKey = "Cmd.Facility.SizeChange" + ".Duct";
                int idx = 0;
                do
                {
                    var tracker = new TrackerButton();
                    tracker.LayoutID = drawingSurface.LayoutID;
                    tracker.Viewport = (drawingSurface as Viewport);
                    tracker.Point = point;
                    int ofsX = 24;
                    if (idx != 0)
                    {
                        ofsX = -ofsX;
                    }
                    // The Y offset is +24, the opposite side from the height buttons' −24; X is
                    // ±24 as before.
                    tracker.SetOffset(ofsX, 24, angle, true);

                    // The fourth field is empty, so the argument reads
                    // "TrackerInfo|<viewport>|<point>|<angle>||Up".
                    var arg = String.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}",
                        drawingSurface.ViewportID,
                        point,
                        angle,
                        "",
                        (idx == 0 ? "Up" : "Down"));
                    tracker.SetCommand(cmdKey, arg);

                    tracker.Image = Images.GetSmallIcon((idx == 0 ? "SizeUp" : "SizeDn"));
                    tracker.SetButton(22, 22, true);
                    trackers.Add(tracker);
                    idx++;
                }
                while (idx < 2);
                GC.KeepAlive(this);
            }
            else if (this.IsElectric())
            {
                //電気
                const string cmdKey = "Cmd.Facility.SizeChange" + ".Electric";
                // The same two buttons as the duct branch, sent to the .Electric command.
                int idx = 0;
                do
                {
                    var tracker = new TrackerButton();
                    tracker.LayoutID = drawingSurface.LayoutID;
                    tracker.Viewport = (drawingSurface as Viewport);
                    tracker.Point = point;
                    int ofsX = 24;
                    if (idx != 0)
                    {
                        ofsX = -ofsX;
                    }
                    tracker.SetOffset(ofsX, 24, angle, true);

                    var arg = String.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}",
                        drawingSurface.ViewportID,
                        point,
                        angle,
                        "",
                        (idx == 0 ? "Up" : "Down"));
                    tracker.SetCommand(cmdKey, arg);

                    tracker.Image = Images.GetSmallIcon((idx == 0 ? "SizeUp" : "SizeDn"));
                    tracker.SetButton(22, 22, true);
                    trackers.Add(tracker);
                    idx++;
                }
                while (idx < 2);
                GC.KeepAlive(this);
            }
            else
            {
                //配管
                const string cmdKey = "Cmd.Facility.SizeChange" + ".Pipe";
                // The same two buttons again, sent to the .Pipe command.
                int idx = 0;
                do
                {
                    var tracker = new TrackerButton();
                    tracker.LayoutID = drawingSurface.LayoutID;
                    tracker.Viewport = (drawingSurface as Viewport);
                    tracker.Point = point;
                    int ofsX = 24;
                    if (idx != 0)
                    {
                        ofsX = -ofsX;
                    }
                    tracker.SetOffset(ofsX, 24, angle, true);

                    var arg = String.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}",
                        drawingSurface.ViewportID,
                        point,
                        angle,
                        "",
                        (idx == 0 ? "Up" : "Down"));
                    tracker.SetCommand(cmdKey, arg);

                    tracker.Image = Images.GetSmallIcon((idx == 0 ? "SizeUp" : "SizeDn"));
                    tracker.SetButton(22, 22, true);
                    trackers.Add(tracker);
                    idx++;
                }
                while (idx < 2);
                GC.KeepAlive(this);
            }

            return trackers;
        }

        /// <summary>
        /// ルートのブロック分岐用トラッカーの作成
        /// </summary>
        protected Tracker CreateRouteAddBranchTracker(IDrawingSurface drawingSurface, string commandKey, ValleLia.Math.Line line, Point point, bool startOffset, bool endOffset)
        {
            //単線図ならボタンを表示しない
            if (this.IsUnitChart())
            {
                return null;
            }

            var tracker = new TrackerOnLine();
            tracker.StartPoint = line.S;
            tracker.EndPoint = line.E;
            tracker.LayoutID = drawingSurface.LayoutID;
            tracker.Viewport = drawingSurface as Viewport;
            tracker.ClientColorNo = SystemColorNo.Electric;
            tracker.Type = TrackerType.Point;
            tracker.CursorName = "Move";
            // Counter mode, unlike the move tracker's Once. The command is
            // "Cmd.Facility.PipingCreate." plus commandKey, with the fixed argument "Add".
            tracker.Mode = TrackerMode.Counter;
            tracker.DefaultPoint = point;
            tracker.OffsetStartPoint = startOffset;
            tracker.OffsetEndPoint = endOffset;
            var arg = "Add";
            tracker.SetCommand("Cmd.Facility.PipingCreate" + "." + commandKey, arg);
            GC.KeepAlive(this);

            return tracker;
        }

        /// <summary>
        /// ルートの回転用トラッカーの作成
        /// </summary>
        protected Tracker CreateRouteRotateTracker(IDrawingSurface drawingSurface, Point point, double angle, Point disppoint)
        {
            //単線図ならボタンを表示しない
            if (this.IsUnitChart())
            {
                return null;
            }

            Tracker tracker;
            // The argument carries point and angle, while the tracker is displayed at disppoint.
            var arg = String.Format("TrackerInfo|{0}|{1}|{2}|{3}",
                drawingSurface.LayoutID,
                drawingSurface.ViewportID,
                point,
                angle);
            tracker = this.CreateBasicTracker(drawingSurface, disppoint, "Cmd.Common.Rotate", arg);
            if (tracker == null)
            {
                // A null from CreateBasicTracker is passed on.
                return null;
            }
            tracker.ClientColorNo = SystemColorNo.Mechanical;
            tracker.Type = TrackerType.Point;
            tracker.CursorName = "Rotate";
            tracker.Mode = TrackerMode.Counter;

            return tracker;
        }

        /// <summary>
        /// ルートの回転用トラッカーの作成(設備管なのでIDを渡す)
        /// </summary>
        protected Tracker CreateRouteRotateTracker(IDrawingSurface drawingSurface, Point point, double angle, UInt32 id, Point disppoint)
        {
            //単線図ならボタンを表示しない
            if (this.IsUnitChart())
            {
                return null;
            }

            // Appends "|" and the id to the tracker's Command, so id 15 adds "|15". A null tracker
            // is returned as is.
            Tracker tracker = this.CreateRouteRotateTracker(drawingSurface, point, angle, disppoint);
            if (tracker != null)
            {
                tracker.Command += "|" + id.ToString();
            }
            GC.KeepAlive(this);

            return tracker;
        }

        /// <summary>
        /// 配管追加作成用トラッカーの作成
        /// </summary>
        protected Tracker CreatePipeCreateTracker(IDrawingSurface drawingSurface, string cmd, Int32 id, Int16 chaindItemNo, Point disppoint, Point argpoint)
        {
            //単線図ならボタンを表示しない
            if (this.IsUnitChart())
            {
                return null;
            }

            Tracker tracker;
            // The argument is "TrackerInfo|<layout>|<viewport>|<id>|<chaindItemNo>|<argpoint>",
            // while the tracker is displayed at disppoint.
            var arg = String.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}",
                drawingSurface.LayoutID,
                drawingSurface.ViewportID,
                id,
                chaindItemNo,
                argpoint);
            tracker = this.CreateBasicTracker(drawingSurface, disppoint, cmd, arg);
            if (tracker == null)
            {
                return null;
            }
            tracker.ClientColorNo = SystemColorNo.Electric;
            tracker.Type = TrackerType.Point;
            tracker.CursorName = "Move";
            tracker.Mode = TrackerMode.Once;

            // A tooltip is set only when cmd is exactly "Cmd.Facility.PipingCreate" or the entity
            // is equipment, and only if GetRootInfoToolTipText returns a non-empty text for that
            // chained item.
            if (cmd == "Cmd.Facility.PipingCreate" || this.IsEquipment())
            {
                string ttipText = this.GetRootInfoToolTipText(chaindItemNo);
                if (!String.IsNullOrEmpty(ttipText))
                {
                    tracker.ToolTipText = ttipText;
                }
            }
            GC.KeepAlive(this);

            return tracker;
        }

        /// <summary>
        /// 配管追加作成用トラッカーの作成
        /// </summary>
        protected Tracker CreatePipeCreateTracker(IDrawingSurface drawingSurface, Int16 chaindItemNo, Point disppoint)
        {
            //単線図ならボタンを表示しない
            if (this.IsUnitChart())
            {
                return null;
            }
            // Uses the entity's own ID.
            return this.CreatePipeCreateTracker(drawingSurface, this.ID, chaindItemNo, disppoint);
        }

        /// <summary>
        /// 配管追加作成用トラッカーの作成
        /// </summary>
        protected Tracker CreatePipeCreateTracker(IDrawingSurface drawingSurface, UInt32 id, Int16 chaindItemNo, Point disppoint)
        {
            //単線図ならボタンを表示しない
            if (this.IsUnitChart())
            {
                return null;
            }
            // Passes disppoint for both of the last two arguments.
            return this.CreatePipeCreateTracker(drawingSurface, id, chaindItemNo, disppoint, disppoint);
        }

        #endregion
    }
}
