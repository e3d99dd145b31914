/*
 * Builds the drawing primitives for single-line views of facility parts. GetPrimitivesSingleVMark
 * sizes a rectangle (rectangular ducts) or circle (other sizes) at a chain point from the chain
 * size and the single-line settings. With drop angles, it then draws the rectangle as four edge
 * lines from GetPrimitivesSingleLine, which can split a line with a gap; without them, it uses one
 * Rectangle. It also merges in section-mark primitives restyled by SetSectionMarkDesign. Smaller
 * helpers return a line, a sphere, chain outlines, and the line and barbs of an elbow free joint.
 * Every builder returns new primitives, keyed by string names inside a Primitives collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using SizeType = ValleLia.Entities.FacilityItems.SizeType;

//****************************************************************

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity : PartsEntity,
                                           IMove,
                                           IRotate,
                                           IScale,
                                           IReverse,
                                           IDeleteRange,
                                           IModifyPieceMove,
                                           IModifyPieceRotate,
                                           IModifyPieceDelete,
                                           IContainerMove,
                                           IRouteInfomation,
                                           IBaseFloorName,
                                           IPrivateViewport,
                                           IElBoard,
                                           ISymbolSubscript,
                                           ISharedViewport
    {
        /// <summary>
        /// 単線Vマークのプリミティブ取得
        /// </summary>
        protected ValleLia.Primitives.Primitives GetPrimitivesSingleVMark(ValleLia.Entities.FacilityItems.ChainedItem chain, bool showSectionMark, IDrawingSurface drawingSurface, params double[] dropAngles)
        {
            // Locals are declared up front; solidLines is reused for the edge lines in the
            // rectangle branch and for the section mark in the pipe branch.
            ValleLia.Primitives.Primitives solidLines;
            ValleLia.Primitives.Rectangle rectangle2;
            var points = new Point[4];
            double h;
            double w;
            ValleLia.Primitives.Primitives primitives2;
            // vector is the chain direction and becomes the marker's normal, point2 is the chain's
            // Y axis and in-plane width axis, and point3 is the marker's center.
            var vector = chain.Vector;
            var point2 = chain.YVector;
            var point3 = chain.Point;
            var zVector = Point.ZVector;
            // The view Z axis is mapped into model space by the surface's reverse matrix, so the
            // chain direction can later be tested against it to choose the pen pattern.
            var transformMatrix = drawingSurface.TransformReverseMatrix;
            zVector *= transformMatrix;

            // swapSize exchanges the width and height paper-size lookups below; it starts true
            // only for a DuctParts whose IsSizeSwap returns true.
            var swapSize = false;
            DuctParts ductParts = this as DuctParts;
            if (ductParts != null)
            {
                if (ductParts.IsSizeSwap())
                    swapSize = true;
            }

            // In paper-size mode the chain's orientation on the surface replaces the duct's own
            // flag: a Y vector that is not horizontal on screen swaps the sizes.
            if (this.SingleLineSetting.VertialDuctPaperSize)
            {
                swapSize = !this.IsHorizontalVector(point2, drawingSurface);
            }

            // hscale is the inverse of the surface scale, with 100 used when the scale is zero so
            // the division is skipped; a scale of 0.02 gives 50.
            double hscale = 100.0;
            if (drawingSurface.TransformScale != 0.0)
                hscale = 1.0 / drawingSurface.TransformScale;
            // The barb pen width derived here styles the outline, the face and the circle, and the
            // edges whenever the section mark is not shown.
            var jointBarbPenWidth = this.SingleLineSetting.PurposeSymbolPenWidthGeneralR.GetPenWidth(hscale);
            var primitives = new ValleLia.Primitives.Primitives();
            // Only the RectDuct size type gets the rectangular marker; every other size type goes
            // to the circle branch below.
            if (chain.Size.Type == SizeType.RectDuct)
            {
                // w starts as the model width Value1; in paper-size mode it is a paper length
                // divided by the transform scale, for example 5 at scale 0.01 gives 500 model
                // units.
                w = chain.Size.Value1;
                if (this.SingleLineSetting.VertialDuctPaperSize)
                {
                    if (!swapSize)
                    {
                        w = GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
                    }
                    else
                    {
                        w = GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;
                    }
                }
                        
                // A near-zero width becomes twice the chain's single length converted for this
                // surface, so the marker keeps a size; a model width is multiplied by the
                // viewport's single scale, while a paper-size width is already converted and is
                // left alone.
                if (ValleLia.Math.Calc.IsNearZero(w))
                {
                    w = this.GetSingleLength(chain.SingleLength * 2.0, drawingSurface);
                }
                else
                {
                    if (!this.SingleLineSetting.VertialDuctPaperSize)
                        w = this.get_SingleScale(drawingSurface.ViewportID) * w;
                }
                // h repeats the width steps from Value2, with the width and height paper lookups
                // exchanged, so swapSize gives each axis the other's paper size.
                h = chain.Size.Value2;
                if (this.SingleLineSetting.VertialDuctPaperSize)
                {
                    if (!swapSize)
                    {
                        h = GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;
                    }
                    else
                    {
                        h = GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
                    }
                }

                if (ValleLia.Math.Calc.IsNearZero(h))
                {
                    h = this.GetSingleLength(chain.SingleLength * 2.0, drawingSurface);
                }
                else
                {
                    if (!this.SingleLineSetting.VertialDuctPaperSize)
                        h = this.get_SingleScale(drawingSurface.ViewportID) * h;
                }
                
                // When IsHideMarkScale returns true at this scale, both sizes drop to zero, so the
                // corners, face, rectangles and section mark built below all collapse onto the
                // center point.
                if (this.IsHideMarkScale(drawingSurface, 1.0))
                {
                    w = 0.0;
                    h = 0.0;
                }

                // point4, the cross product of the direction and the Y axis, is the rectangle's
                // second in-plane axis: each corner is the center plus or minus half of w along
                // point2 and plus or minus half of h along point4.
                var point4 = ValleLia.Math.Point.Cross(vector, point2);
                var point5 = point2 * w * 0.5;
                var point6 = point4 * h * 0.5;
                // The corner order is (-w,-h), (-w,+h), (+w,+h), (+w,-h) in half-size steps, so
                // consecutive points form the edges in a loop; w=200, h=100 gives offsets
                // (-100,-50), (-100,50), (100,50), (100,-50).
                var point7 = point3 - point5 - point6;
                points[0] = point7;
                var point8 = point4 * h * 0.5;
                var point9 = point2 * w * 0.5;
                var point10 = point3 - point9 + point8;
                points[1] = point10;
                var point11 = point4 * h * 0.5;
                var point12 = point2 * w * 0.5;
                var point13 = point3 + point12 + point11;
                points[2] = point13;
                var point14 = point4 * h * 0.5;
                var point15 = point2 * w * 0.5;
                var point16 = point3 + point15 - point14;
                points[3] = point16;
                // When drop angles are given, the rectangle is drawn edge by edge so that single
                // edges can be split with a gap; without them a single Rectangle primitive is
                // used.
                if (dropAngles.Length > 0)
                {
                    // なんちゃってトンネル
                    Queue<int> queue = new Queue<int>();
                    // Each angle is reduced to 0–360, shifted by 45, divided by 90 and wrapped
                    // modulo 4 into a quarter index: 30 gives 0, 100 gives 1, 200 gives 2, 300
                    // gives 3, and 320 (365/90 = 4.05, which wraps) gives 0. Repeats are stored
                    // once, and the queue is only read through Contains.
                    for (int index = 0; index < dropAngles.Length; ++index)
                    {
                        var hAngle2 = dropAngles[index];
                        int quarterTurn = (int)((ValleLia.Math.Angle.Revise360(hAngle2) + 45.0) / 90.0) % 4;
                        if (!queue.Contains(quarterTurn))
                            queue.Enqueue(quarterTurn);
                    }

                    var penWidth = this.GetSectionMarkPenWidth();
                    // The loop runs two passes. Pass 0 draws the edges with the section-mark pen
                    // width and then sets their hidden-line flags and pattern. Pass 1 draws them
                    // again with the barb width. Without a section mark, pass 0 only switches to
                    // the barb width and adds nothing.
                    for (var index = 0; index < 2; ++index)
                    {
                        if (index == 0 && !showSectionMark)
                        {
                            penWidth = jointBarbPenWidth;
                        }
                        else
                        {
                            // Each edge is split when a particular quarter is present: edge 0→1
                            // for quarter 2, 1→2 for 3, 2→3 for 0 and 3→0 for 1.
                            solidLines = this.GetPrimitivesSingleLine(points[0], points[1], queue.Contains(2), drawingSurface.TransformScale);
                            foreach (var key in solidLines.Keys.ToArray())
                            {
                                if (this.SingleLineSetting.UseSolidLineJointBarb)
                                {
                                    solidLines[key].SetPenPattern(1);
                                }
                                solidLines[key].SetPenWidth(penWidth);
                                // The edge name and pass index are appended to each segment key,
                                // for example "line1frame10", so segments from both passes and all
                                // four edges stay distinct.
                                primitives.Add(key + "frame1" + index, solidLines[key]);
                            }

                            solidLines = this.GetPrimitivesSingleLine(points[1], points[2], queue.Contains(3), drawingSurface.TransformScale);
                            foreach (var key in solidLines.Keys.ToArray())
                            {
                                if (this.SingleLineSetting.UseSolidLineJointBarb)
                                {
                                    solidLines[key].SetPenPattern(1);
                                }
                                solidLines[key].SetPenWidth(penWidth);
                                primitives.Add(key + "frame2" + index, solidLines[key]);
                            }

                            solidLines = this.GetPrimitivesSingleLine(points[2], points[3], queue.Contains(0), drawingSurface.TransformScale);
                            foreach (var key in solidLines.Keys.ToArray())
                            {
                                if (this.SingleLineSetting.UseSolidLineJointBarb)
                                {
                                    solidLines[key].SetPenPattern(1);
                                }
                                solidLines[key].SetPenWidth(penWidth);
                                primitives.Add(key + "frame3" + index, solidLines[key]);
                            }

                            solidLines = this.GetPrimitivesSingleLine(points[3], points[0], queue.Contains(1), drawingSurface.TransformScale);
                            foreach (var key in solidLines.Keys.ToArray())
                            {
                                if (this.SingleLineSetting.UseSolidLineJointBarb)
                                {
                                    solidLines[key].SetPenPattern(1);
                                }
                                solidLines[key].SetPenWidth(penWidth);
                                primitives.Add(key + "frame4" + index, solidLines[key]);
                            }

                            // After pass 0 the collection holds only pass-0 edges. Each of them
                            // gets the hidden-line flags and a pen pattern that replaces the solid
                            // pattern set above: solid (1) unless the direction has a negative
                            // component along the view Z axis, in which case the section-mark
                            // pattern is used.
                            if (index == 0)
                            {
                                short penPattern = 1;
                                if (vector.ComponentsOfVector(zVector) < 0.0)
                                    penPattern = this.GetSectionMarkPenPattern();
                                foreach (var primitive in primitives.Values)
                                {
                                    primitive.NoneShowPart = false;
                                    primitive.NoneHidePart = true;
                                    primitive.HideShowPart = false;
                                    primitive.HL_NoneHiddenLine = true;
                                    primitive.HL_NoneHideMesh = false;
                                    primitive.HL_NoneGapHideMesh = false;
                                    primitive.HL_NoneCrossLineMesh = false;
                                    primitive.HL_NoneHideMeshInEntity = true;
                                    primitive.HL_NoneCrossLineMeshInEntity = true;
                                    primitive.HL_NotHiddenInEntity = true;

                                    primitive.SetPenPattern(penPattern);
                                }
                            }

                            // The switch to the barb width happens after pass 0 has drawn, so only
                            // pass 1 uses it when the section mark is shown.
                            penWidth = jointBarbPenWidth;
                        }
                    }

                    // A face over the same four corners, with all its edge lines hidden, covers
                    // the rectangle's area without adding a second outline to the edge lines.
                    var face1 = new ValleLia.Primitives.Face();

                    face1.Point0 = points[0];

                    face1.Point1 = points[1];

                    face1.Point2 = points[2];

                    face1.Point3 = points[3];

                    face1.HideLine0 = true;
                    face1.HideLine1 = true;
                    face1.HideLine2 = true;
                    face1.HideLine3 = true;
                    primitives.Add("face", face1);
                    // The section mark is built from the same w, h, center and axes; its pattern
                    // depends on the same Z-component sign test as the edges, and its width is
                    // always the section-mark width.
                    if (showSectionMark)
                    {
                        var point17 = ValleLia.Math.Point.Cross(vector, point2);
                        var primitives3 = this.GetPrimitivesSectionMark(this.GetSectionMarkType(), w, h, point3, point17, point2, drawingSurface);
                        if (primitives3 != null)
                        {
                            if (vector.ComponentsOfVector(zVector) < 0.0)
                                this.SetSectionMarkDesign(primitives3, this.GetSectionMarkPenPattern(), this.GetSectionMarkPenWidth());
                            else
                                this.SetSectionMarkDesign(primitives3, 1, this.GetSectionMarkPenWidth());
                            // Mark keys are added unchanged, so they share a key space with "face"
                            // and the suffixed edge keys.
                            foreach (var key in primitives3.Keys.ToArray())
                                primitives.Add(key, primitives3[key]);
                        }
                    }
                }
                else
                {
                    // Without drop angles, a shown section mark also adds a "rect2" outline in the
                    // mark's pen, with the same hidden-line flags the edge path sets.
                    if (showSectionMark)
                    {
                        var point18 = ValleLia.Math.Point.Cross(vector, point2);
                        primitives2 = this.GetPrimitivesSectionMark(this.GetSectionMarkType(), w, h, point3, point18, point2, drawingSurface);
                        if (primitives2 != null)
                        {
                            var markPenWidth = this.GetSectionMarkPenWidth();
                            short markPenPattern = 1;
                            if (vector.ComponentsOfVector(zVector) < 0.0)
                                markPenPattern = this.GetSectionMarkPenPattern();
                            this.SetSectionMarkDesign(primitives2, markPenPattern, markPenWidth);
                            foreach (var key in primitives2.Keys.ToArray())
                                primitives.Add(key, primitives2[key]);
                            rectangle2 = new ValleLia.Primitives.Rectangle();
                            rectangle2.Shape.Center = point3;
                            rectangle2.Shape.Width = w;
                            rectangle2.Shape.Height = h;
                            rectangle2.Shape.Normal = vector;
                            rectangle2.Shape.Vector = point2;

                            rectangle2.SetPenPattern(markPenPattern);
                            rectangle2.SetPenWidth(markPenWidth);
                            rectangle2.NoneShowPart = false;
                            rectangle2.NoneHidePart = true;
                            rectangle2.HideShowPart = false;
                            rectangle2.HL_NoneHiddenLine = true;
                            rectangle2.HL_NoneHideMesh = false;
                            rectangle2.HL_NoneGapHideMesh = false;
                            rectangle2.HL_NoneCrossLineMesh = false;
                            rectangle2.HL_NoneHideMeshInEntity = true;
                            rectangle2.HL_NoneCrossLineMeshInEntity = true;
                            rectangle2.HL_NotHiddenInEntity = true;
                            primitives.Add("rect2", rectangle2);
                        }
                    }
                    // The main outline "rect" always follows, in the barb pen width, with the
                    // chain direction as its normal and the Y axis as its width direction.
                    var rectangle3 = new ValleLia.Primitives.Rectangle();
                    rectangle3.Shape.Center = point3;
                    rectangle3.Shape.Width = w;
                    rectangle3.Shape.Height = h;
                    rectangle3.Shape.Normal = vector;
                    rectangle3.Shape.Vector = point2;
                    if (this.SingleLineSetting.UseSolidLineJointBarb)
                    {
                        rectangle3.SetPenPattern(1);
                    }
                    rectangle3.SetPenWidth(jointBarbPenWidth);
                    primitives.Add("rect", rectangle3);
                    // The face takes its corners from the rectangle's own edge points 0–3, so it
                    // covers exactly the outline drawn as "rect".
                    var face2 = new ValleLia.Primitives.Face();
                    var point19 = rectangle3.Shape.get_Edge(0);
                    face2.Point0 = point19;
                    var point20 = rectangle3.Shape.get_Edge(1);
                    face2.Point1 = point20;
                    var point21 = rectangle3.Shape.get_Edge(2);
                    face2.Point2 = point21;
                    var point22 = rectangle3.Shape.get_Edge(3);
                    face2.Point3 = point22;
                    face2.HideLine0 = true;
                    face2.HideLine1 = true;
                    face2.HideLine2 = true;
                    face2.HideLine3 = true;
                    if (this.SingleLineSetting.UseSolidLineJointBarb)
                    {
                        face2.SetPenPattern(1);
                    }
                    face2.SetPenWidth(jointBarbPenWidth);
                    primitives.Add("face", face2);
                }
            }
            else
            {
                // For non-rectangular sizes Value1 is treated as a diameter. In paper-size mode
                // the radius comes from the vertical pipe paper size converted to model units, and
                // that branch never draws the section mark, even when showSectionMark is true.
                var pipeRadius = chain.Size.Value1 * 0.5;
                if (this.SingleLineSetting.VertialDuctPaperSize)
                {
                    pipeRadius = GetVerticalPipeSingleSize(drawingSurface) / drawingSurface.TransformScale * 0.5;
                }
                else if (showSectionMark)
                {
                    solidLines = this.GetPrimitivesSectionMark(this.GetSectionMarkType(), pipeRadius, point3, drawingSurface);
                    if (solidLines != null)
                    {
                        // Here the pattern test differs from the rectangle branch: the pattern is
                        // solid only when the direction is near the view Z axis, and the
                        // section-mark pattern is used otherwise.
                        if (!vector.IsNear(zVector))
                            this.SetSectionMarkDesign(solidLines, this.GetSectionMarkPenPattern(), this.GetSectionMarkPenWidth());
                        else
                            this.SetSectionMarkDesign(solidLines, 1, this.GetSectionMarkPenWidth());
                        foreach (var key in solidLines.Keys.ToArray())
                            primitives.Add(key, solidLines[key]);
                    }
                }

                // The circle "circle" is always added in the barb pen width, whether or not a
                // section mark was drawn.
                var circle = new ValleLia.Primitives.Circle();
                circle.Shape.Center = point3;
                circle.Shape.Radius = pipeRadius;
                circle.Shape.Normal = vector;
                circle.Shape.Vector = point2;
                if (this.SingleLineSetting.UseSolidLineJointBarb)
                {
                    circle.SetPenPattern(1);
                }
                circle.SetPenWidth(jointBarbPenWidth);
                primitives.Add("circle", circle);
            }

            // GC.KeepAlive keeps this entity reachable until the primitives are complete; each
            // builder below ends the same way.
            GC.KeepAlive(this);
            return primitives;
        }
        /// <summary>
        /// セクションマークの属性変更
        /// </summary>
        protected void SetSectionMarkDesign(ValleLia.Primitives.Primitives primitives, Int16 penPattern, Int16 penWidth)
        {
            // Only Line and Circle primitives take the given pattern and width; primitives of any
            // other type in the collection keep their current style.
            foreach (var primitive in primitives.Values)
            {
                var line = primitive as ValleLia.Primitives.Line;
                if (line != null)
                {
                    line.PenPattern = penPattern;
                    line.PenWidth = penWidth;
                }
                else
                {
                    var circle = primitive as ValleLia.Primitives.Circle;
                    if (circle != null)
                    {
                        circle.PenPattern = penPattern;
                        circle.PenWidth = penWidth;
                    }
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 始点と終点からプリミティブを描画
        /// </summary>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <param name="bDiv">段落ち継手バーブを切る場合</param>
        protected ValleLia.Primitives.Primitives GetPrimitivesSingleLine(ValleLia.Math.Point s, ValleLia.Math.Point e, bool bDiv, double scale)
        {
            ValleLia.Primitives.Line line;
            var primitives = new ValleLia.Primitives.Primitives();
            ValleLia.Primitives.Line line2;
            // halfGap is 0.8 divided by the scale, half the width of the break in model units; at
            // scale 0.01 it is 80, which makes a gap of 160.
            var halfGap = 0.8 / scale;
            var point3 = new Point();
            line = new ValleLia.Primitives.Line();
            line.Shape.S = s;
            if (bDiv)
            {
                // point3 is half the edge vector, and the first segment stops halfGap short of the
                // midpoint: for s=(0,0), e=(1000,0) and halfGap 80, line1 runs from 0 to 420 and
                // line2 from 580 to 1000.
                point3 = (e - s) * 0.5;
                var point4 = point3.UnitVector() * halfGap;
                var point5 = s + point3 - point4;
                line.Shape.E = point5;
                // Both segments are added only when IsOnLine accepts the shortened end point;
                // otherwise the returned collection is empty and the edge is not drawn at all.
                if (ValleLia.Math.Line.IsOnLine(s, e, line.Shape.E))
                {
                    primitives.Add("line1", line);
                    line2 = new ValleLia.Primitives.Line();
                    // The second segment starts a full gap (twice halfGap) past the end of line1,
                    // so the break is centered on the midpoint.
                    var point6 = point3.UnitVector() * (halfGap * 2.0);
                    var point7 = line.Shape.E + point6;
                    line2.Shape.S = point7;
                    line2.Shape.E = e;
                    primitives.Add("line2", line2);
                }
            }
            else
            {
                // Without a break the edge is a single "line" from s to e.
                line.Shape.E = e;
                primitives.Add("line", line);
            }

            GC.KeepAlive(this);
            return primitives;
        }
        /// <summary>
        /// 指定した始点終点で直線のプリミティブを返す
        /// </summary>
        protected ValleLia.Primitives.Primitive GetPrimitiveLine(ValleLia.Math.Point s, ValleLia.Math.Point e)
        {
            // Returns a bare line with the primitive's default pen and hidden-line settings.
            var line = new ValleLia.Primitives.Line();
            line.Shape.S = s;
            line.Shape.E = e;

            return line;
        }
        /// <summary>
        /// 指定した中心点で球体のプリミティブを返す
        /// </summary>
        protected ValleLia.Primitives.Primitive GetPrimitiveSphere(ValleLia.Math.Point center, ValleLia.Math.Point vector, ValleLia.Math.Point normal, bool notHidden)
        {
            // The sphere has a fixed radius of 15 model units at every scale and is painted as a
            // surface; of the hidden-line flags, only HL_NotHiddenInEntity is set by the caller.
            var sphere = new ValleLia.Primitives.Sphere();
            sphere.Shape.Center = center;
            sphere.Shape.Normal = normal;
            sphere.Shape.Vector = vector;
            sphere.Shape.Radius = 15.0;
            sphere.Paint = PaintFlags.SURFACE;
            sphere.HL_NoneHideMesh = true;
            sphere.HL_NoneGapHideMesh = true;
            sphere.HL_NoneCrossLineMesh = true;
            sphere.HL_NoneHideMeshInEntity = true;
            sphere.HL_NoneCrossLineMeshInEntity = true;
            sphere.HL_NotHiddenInEntity = notHidden;

            sphere.PenWidth = 1;
            GC.KeepAlive(this);
            return sphere;
        }

        /// <summary>
        /// Builds an outline of the chain's rectangular cross-section from Size.W and Size.H, not
        /// from Value1 and Value2. It is painted in hidden-line mode with pen pattern 21 and width
        /// 1.
        /// </summary>
        protected ValleLia.Primitives.Primitive GetPrimitiveChainRectangle(ValleLia.Entities.FacilityItems.ChainedItem chain)
        {
            var rectangle = new ValleLia.Primitives.Rectangle();
            rectangle.Shape.Center = chain.Point;

            rectangle.Shape.Normal = chain.Vector;

            var point3 = chain.YVector;
            rectangle.Shape.Vector = point3;
            rectangle.Shape.Width = chain.Size.W;
            rectangle.Shape.Height = chain.Size.H;
            rectangle.Paint = PaintFlags.HIDDENLINE;
            rectangle.HL_NoneHideMesh = true;
            rectangle.HL_NoneGapHideMesh = true;
            rectangle.HL_NoneCrossLineMesh = true;
            rectangle.HL_NoneHideMeshInEntity = true;
            rectangle.HL_NoneCrossLineMeshInEntity = true;

            rectangle.PenPattern = 21;
            rectangle.PenWidth = 1;
            GC.KeepAlive(this);
            return rectangle;
        }
        /// <summary>
        /// Builds the round counterpart of the chain rectangle, with Value1 halved as the radius
        /// and the same hidden-line paint, pattern 21 and width 1.
        /// </summary>
        protected ValleLia.Primitives.Primitive GetPrimitiveChainCircle(ValleLia.Entities.FacilityItems.ChainedItem chain)
        {
            var circle = new ValleLia.Primitives.Circle();
            circle.Shape.Center = chain.Point;

            circle.Shape.Normal = chain.Vector;

            var point3 = chain.YVector;
            circle.Shape.Vector = point3;
            circle.Shape.Radius = chain.Size.Value1 * 0.5;
            circle.Paint = PaintFlags.HIDDENLINE;
            circle.HL_NoneHideMesh = true;
            circle.HL_NoneGapHideMesh = true;
            circle.HL_NoneCrossLineMesh = true;
            circle.HL_NoneHideMeshInEntity = true;
            circle.HL_NoneCrossLineMeshInEntity = true;

            circle.PenPattern = 21;
            circle.PenWidth = 1;
            GC.KeepAlive(this);
            return circle;
        }
        /// <summary>
        /// 定割フリー継ぎ手のプリミティブを返す
        /// </summary>
        protected ValleLia.Primitives.Primitives GetFreeJointUpElbowSinglePrimitives(IDrawingSurface drawingSurface, ChainedItem lineItem, bool barbArc, bool noBarbType, bool delBarb, double intr)
        {
            // GetUpDnAndSingleLength fills hLength by reference and returns showBarbType, which
            // selects between the barb branches below (zero or non-zero).
            double hLength = 0.0;
            var drawingMatrix = drawingSurface.TransformMatrix;
            // The chain direction is taken into surface space, so its XY length shows how long one
            // model unit along the chain appears on screen.
            var vector = lineItem.Vector * drawingMatrix;

            double point2;
            var primitives = new ValleLia.Primitives.Primitives();
            var showBarbType = this.GetUpDnAndSingleLength(drawingSurface, lineItem, barbArc, intr, ref hLength);
            // fSingle is the single length of 0.8 for this surface, scaled by intr; it is the
            // visible length held back at the start of the line.
            var single1 = this.GetSingleLength(0.8, drawingSurface);
            var fSingle = intr * single1;
            // Dividing by the projected length turns that visible length into a distance along the
            // chain: fSingle 40 with a direction foreshortened to 0.5 gives 80. A direction
            // straight into the screen has an XY length of zero, the result is infinite or NaN,
            // and the line below is skipped.
            point2 = (1.0 / vector.LengthXY()) * fSingle;
            // The line runs along the chain from point2 to hLength, measured from the alignment
            // point, and is drawn only when that start lies before hLength.
            if(point2 < hLength)
            {
                var vector1 = lineItem.Vector * point2;
                var partsAlignmentInfo1 = this.PartsAlignmentInfo;
                var point3 = partsAlignmentInfo1.Point + vector1;
                ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
                line.Shape.S = point3;
                var vectorl = lineItem.Vector * hLength;
                partsAlignmentInfo1 = this.PartsAlignmentInfo;
                var hpoint = partsAlignmentInfo1.Point + vectorl;
                line.Shape.E = hpoint;
                primitives.Add("line", line);
            }

            // Barbs are skipped entirely when noBarbType is set. delBarb suppresses them too,
            // except in the arc case (barbArc with showBarbType 0). The barb branches place barbs
            // from BasePoint, while the line above starts from the alignment point.
            if(!noBarbType && (!delBarb || (barbArc && showBarbType == 0)))
            {
                // The arc radius is the single length of 0.65 times intr. Chain No 1 places it at
                // hLength, facing back along the chain. Any other chain moves it one radius
                // further out and faces it forward, under a separate key.
                if(barbArc && showBarbType == 0)
                {
                    double single2 = this.GetSingleLength(0.65, drawingSurface);
                    var fBarbR = intr * single2;
                    if (lineItem.No == 1)
                    {
                        var hPoints = lineItem.Vector * hLength;
                        var sPoints = this.BasePoint + hPoints;
                        var hNormal = this.Normal;
                        var hVector = -lineItem.Vector;
                        primitives.Add("Barb2_Chained1", this.GetPrimitiveBarbArc(fBarbR, hVector, hNormal, sPoints));
                    }
                    else
                    {
                        var single3 = lineItem.Vector * (fBarbR + hLength);
                        var singlePoints = this.BasePoint + single3;
                        var hNormal = this.Normal;
                        var v1 = lineItem.Vector;
                        primitives.Add("Barb2_Chained2", this.GetPrimitiveBarbArc(fBarbR, v1, hNormal, singlePoints));
                    }
                }
                else
                {
                    // Straight barbs use 0.6 as their length factor and are laid perpendicular to
                    // the chain, along the cross product of its direction and the entity normal,
                    // at hLength. A non-zero showBarbType gives the key "Barb_1"; otherwise the
                    // key carries the chain number.
                    var single2 = this.GetSingleLength(0.6, drawingSurface);
                    var fBarbR = intr * single2;
                    if(showBarbType != 0)
                    {
                        var vectorL = lineItem.Vector * hLength;
                        var sPoint = this.BasePoint + vectorL;
                        var hNormal = this.Normal;
                        var point5 = ValleLia.Math.Point.Cross(lineItem.Vector, hNormal);
                        primitives.Add("Barb_1", this.GetPrimitiveBarbLine(fBarbR, point5, sPoint));
                    }
                    else
                    {
                        var point6 = lineItem.Vector * hLength;
                        var point7 = this.BasePoint + point6;
                        var hNormal = this.Normal;
                        var vectorR = ValleLia.Math.Point.Cross(lineItem.Vector, hNormal);
                        short no = lineItem.No;
                        primitives.Add("Barb_Chained" + no, this.GetPrimitiveBarbLine(fBarbR, vectorR, point7));
                    }
                }
            }
            else if(showBarbType != 0)
            {
                var single2 = this.GetSingleLength(0.6, drawingSurface);
                var fBarbR = intr * single2;
                var vectorL = lineItem.Vector * hLength;
                var sPoint = this.BasePoint + vectorL;
                var hNormal = this.Normal;
                var vectorR = ValleLia.Math.Point.Cross(lineItem.Vector, hNormal);
                primitives.Add("Barb_UpDn", this.GetPrimitiveBarbLine(fBarbR, vectorR, sPoint));
            }

            GC.KeepAlive(this);
            return primitives;
        }
    }
}
