/*
 * Builds the drawable primitives for a machine's electric-wire symbol and for its vertical wire
 * run on a drawing surface, along with the small predicates and geometry helpers these builders
 * use. GetElectricWireSymbolPrimitives first runs a clip test on the vertical wire line. It then
 * works out a per-view scale, lays out point marks or circles around the origin, rotates them by
 * the per-view angle, and appends arrow lines built by GetElectricWireSymbol_ArrowPrimitives.
 * GetVerticalElectricWirePrimitives clips the vertical wire line, draws one or two parallel lines
 * per visible segment through GetVerticalElectricWire_LinePrimitives, colours them per zone in
 * check mode, and adds an article mark at the line's midpoint. Shape, arrow and line choices come
 * from GetElectricWireSymbolData, while the Up/Dn/UpDn/HeightChange predicates read
 * ElectricWireSymbolType for height validation and updates.
 */
#nullable enable

namespace ValleLia.Entities.Facility
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using static ValleLia.Application;
    using ValleLia.Drawing;
    using ValleLia.Drawing.Text;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Math;
    using static ValleLia.Math.View;
    using ValleLia.Primitives;
    using ValleLia.Tools;
    using Line = ValleLia.Primitives.Line;

    public partial class Machine : FacilityEntity, IModifyOnAxis, IModifyRectangleEdge, IMachineParamChange, IModifyPieceRotate, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustMachine, IDesignSymbolRotateAngle
    {
        /// <summary>
        /// Builds every part of the symbol around the origin: point marks or circles, plus arrow
        /// lines. The circles and points are rotated by this[ViewportID]. The arrow lines are
        /// rotated by that angle plus 45, or plus 225 for Dn types, so the arrow leans diagonally
        /// across the symbol.
        /// </summary>
        private Primitives GetElectricWireSymbolPrimitives(IDrawingSurface drawingSurface, double dispScale)
        {
            // The symbol is drawn only when the same clip test used for the vertical wire line
            // passes, so an empty set comes back before any sizing work.
            if (!IsSymbolClipLineResultsCountOneOrMore(drawingSurface))
                return new Primitives();

            // A default Color has IsEmpty true. Every SetPenColor call below is guarded by
            // IsEmpty, so the entity's normal colours stay unless all three check-mode conditions
            // hold.
            Color checkModeColor = default(Color);
            if (this.CheckMode && drawingSurface.ViewportID != 2147483651u && EnableSetCheckModeColor == false)
            {
                var basePoint = this.CheckModePoint;
                checkModeColor = GetDisplayCheckColor(basePoint);
            }

            double viewScale;
            var semiSymbol = GetElectricWireSymbolData();
            // A positive dispScale is used as given. Otherwise the surface scale is inverted, so a
            // TransformScale of 50 gives 0.02, and a zero scale falls back to 1.0 to avoid
            // division by zero.
            if (dispScale > 0)
                viewScale = dispScale;
            else
            {
                viewScale = drawingSurface.TransformScale;
                // These checks run in order and each overrides the one before it, so an Export3D
                // surface with a BaseViewport wins over both TransformScale and a shading scale.
                if (drawingSurface is ShadingDrawingSurface sds)
                    viewScale = sds.BaseScaleOfCG;
                if (drawingSurface is Export3DDrawingSurface exDrawingSurface)
                    if (exDrawingSurface.BaseViewport != null)
                        viewScale = exDrawingSurface.BaseViewport.Scale;

                if (viewScale != 0)
                    viewScale = 1.0 / viewScale;
                else
                    viewScale = 1.0;
            }

            // Height-change symbols take their circle diameter from a separate setting, and every
            // other type uses the electric-wire diameter.
            double diameter;
            if (semiSymbol.IsHeightChangeType())
                diameter = WiringMarkSetting.GetHeightChangeSymbolDiameter(viewScale);
            else
                diameter = WiringMarkSetting.GetElectricWireSymbolDiameter(viewScale);
            var lineLength = WiringMarkSetting.GetElectricWireSymbolLineLength(viewScale);
            var arrowSize = WiringMarkSetting.GetElectricWireSymbolArrowSize(viewScale);
            var arrowAngle = WiringMarkSetting.GetElectricWireSymbolArrowAngle();

            // The settings already received viewScale. Their results are now scaled again by the
            // viewport's single scale times viewScale. arrowAngle is an angle, so it is left
            // unscaled.
            viewScale = get_SingleScale(drawingSurface.ViewportID) * viewScale;
            diameter *= viewScale;
            lineLength *= viewScale;
            arrowSize *= viewScale;

            var primitives = new Primitives();
            // Symbols without circles become two point marks at the origin. The second one sets
            // HideShowPart and uses a different mark type.
            if (semiSymbol.IsNoneCircle())
            {
                var point1 = new ValleLia.Primitives.Point();
                point1.Location = ValleLia.Math.Point.Empty;
                point1.Type = PointMark.Type.Valvavan;
                if (checkModeColor.IsEmpty == false)
                    point1.SetPenColor(checkModeColor);
                primitives.Add(@"Point0", point1);

                var point2 = new ValleLia.Primitives.Point();
                point2.Location = ValleLia.Math.Point.Empty;
                point2.Type = PointMark.Type.InternalCross;
                point2.HideShowPart = true;
                if (checkModeColor.IsEmpty == false)
                    point2.SetPenColor(checkModeColor);
                primitives.Add(@"Point1", point2);
            }
            else
            {
                // circle0 is the inner circle, with radius diameter/2. For the two-circle types it
                // is moved left so that the pair sits symmetrically about the origin.
                var circle0 = new ValleLia.Primitives.Circle();
                circle0.Shape.Normal = ValleLia.Math.Point.ZVector;
                circle0.Shape.Vector = ValleLia.Math.Point.XVector;
                circle0.Shape.Center = ValleLia.Math.Point.Empty;
                var radius0 = diameter * 0.5;
                circle0.Shape.Radius = radius0;
                if (checkModeColor.IsEmpty == false)
                    circle0.SetPenColor(checkModeColor);
                // Example with diameter 4: a two-single symbol puts circles of radius 2 at x = -2
                // and x = +2, touching at the origin. A two-double symbol puts the inner circles
                // at x = -4 and x = +4 instead.
                if (semiSymbol.IsTwoSingleCircle())
                {
                    var directedDis = -ValleLia.Math.Point.XVector * diameter * 0.5;
                    circle0.Move(directedDis);
                }
                else if (semiSymbol.IsTwoDoubleCircle())
                {
                    var directedDis = -ValleLia.Math.Point.XVector * diameter;
                    circle0.Move(directedDis);
                }
                primitives.Add(@"ArrowCircle0(ElectricSymbolHideArea)", circle0);

                if (semiSymbol.IsTwoCircles())
                {
                    // The port point is read from circle0's centre after the move, so it has to be
                    // created after Move. Otherwise it would sit at the origin.
                    var point5 = new ValleLia.Primitives.Point();
                    point5.Location = circle0.Shape.Center;
                    primitives.Add(@"Point0(DesignSymbolConnectingPortElectric)", point5);

                    // circle2 mirrors circle0 to the right by the same offset, and point6 takes
                    // its centre after that move.
                    var circle2 = new ValleLia.Primitives.Circle();
                    circle2.Shape.Normal = ValleLia.Math.Point.ZVector;
                    circle2.Shape.Vector = ValleLia.Math.Point.XVector;
                    circle2.Shape.Center = ValleLia.Math.Point.Empty;
                    circle2.Shape.Radius = radius0;
                    if (checkModeColor.IsEmpty == false)
                        circle2.SetPenColor(checkModeColor);
                    if (semiSymbol.IsTwoSingleCircle())
                    {
                        var directedDis = ValleLia.Math.Point.XVector * diameter * 0.5;
                        circle2.Move(directedDis);
                    }
                    else if (semiSymbol.IsTwoDoubleCircle())
                    {
                        var directedDis = ValleLia.Math.Point.XVector * diameter;
                        circle2.Move(directedDis);
                    }
                    primitives.Add(@"ArrowCircle2(ElectricSymbolHideArea)", circle2);

                    var point6 = new ValleLia.Primitives.Point();
                    point6.Location = circle2.Shape.Center;
                    primitives.Add(@"Point1(DesignSymbolConnectingPortElectric)", point6);
                }

                // The outer circle has radius equal to the full diameter, twice the inner radius,
                // and shares circle0's centre. For diameter 4 that gives an inner circle of radius
                // 2 and an outer circle of radius 4.
                if (semiSymbol.IsDoubleCircle() || semiSymbol.IsTwoDoubleCircle())
                {
                    var circle1 = new ValleLia.Primitives.Circle();
                    circle1.Shape.Normal = ValleLia.Math.Point.ZVector;
                    circle1.Shape.Vector = ValleLia.Math.Point.XVector;
                    circle1.Shape.Center = ValleLia.Math.Point.Empty;
                    circle1.Shape.Radius = diameter;
                    if (checkModeColor.IsEmpty == false)
                        circle1.SetPenColor(checkModeColor);
                    if (semiSymbol.IsTwoDoubleCircle())
                    {
                        var directedDis = -ValleLia.Math.Point.XVector * diameter;
                        circle1.Move(directedDis);
                    }
                    primitives.Add(@"ArrowCircle1", circle1);

                    // With diameter 4, the second outer circle of radius 4 is centred at x = +4,
                    // so the two outer circles touch at the origin.
                    if (semiSymbol.IsTwoDoubleCircle())
                    {
                        var circle3 = new ValleLia.Primitives.Circle();
                        circle3.Shape.Normal = ValleLia.Math.Point.ZVector;
                        circle3.Shape.Vector = ValleLia.Math.Point.XVector;
                        circle3.Shape.Center = ValleLia.Math.Point.Empty;
                        circle3.Shape.Radius = diameter;
                        if (checkModeColor.IsEmpty == false)
                            circle3.SetPenColor(checkModeColor);
                        var directedDis = ValleLia.Math.Point.XVector * diameter;
                        circle3.Move(directedDis);
                        primitives.Add(@"ArrowCircle3", circle3);
                    }
                }
            }

            // This rotation covers only what has been added so far. The arrow lines are added
            // afterwards with their own matrix, and adding them earlier would rotate them twice.
            var angle = this[drawingSurface.ViewportID];
            var rotateM = ValleLia.Math.Matrix.RotationZ(angle);

            foreach (var p in primitives.Values)
                p.Rotate(rotateM);

            if (semiSymbol.IsNoneArrow() == false)
            {
                // The helper's diameter parameter receives the inner radius (diameter * 0.5), so
                // all its offsets are measured in radii.
                var plumbingLines = GetElectricWireSymbol_ArrowPrimitives(diameter * 0.5, lineLength, arrowSize, arrowAngle, semiSymbol);
                var enhancedAngle = this[drawingSurface.ViewportID];
                var directedMatrix = default(ValleLia.Math.Matrix);
                // Dn types turn the arrow by 180 degrees more than the others, which reverses its
                // direction and its offset side.
                if (semiSymbol.IsDnType())
                    directedMatrix = ValleLia.Math.Matrix.RotationZ(enhancedAngle + 225);
                else
                    directedMatrix = ValleLia.Math.Matrix.RotationZ(enhancedAngle + 45);

                var index = 0;
                foreach (var po in plumbingLines.Values)
                {
                    // The first pass rotates clones, which leaves the helper's lines unrotated for
                    // the UpDn second pass. That pass rotates the originals in place by +225 and
                    // adds them directly.
                    var p = po.Clone();
                    p.Rotate(directedMatrix);
                    if (checkModeColor.IsEmpty == false)
                        p.SetPenColor(checkModeColor);
                    // index carries on into the second pass, so an UpDn symbol gets unique keys
                    // ArrowLine0 to ArrowLine5.
                    primitives.Add(@"ArrowLine" + index, p);
                    index += 1;
                }
                if (semiSymbol.IsUpDnType())
                {
                    directedMatrix = ValleLia.Math.Matrix.RotationZ(enhancedAngle + 225);
                    foreach (var p in plumbingLines.Values)
                    {
                        p.Rotate(directedMatrix);
                        if (checkModeColor.IsEmpty == false)
                            p.SetPenColor(checkModeColor);
                        primitives.Add(@"ArrowLine" + index, p);
                        index += 1;
                    }
                }
            }
            GC.KeepAlive(this);
            return primitives;
        }


        /// <summary>
        /// Builds the arrow along the +X axis before any rotation. line2 is the shaft, and
        /// line0/line1 are the two head strokes meeting at a tip that points toward +X.
        /// </summary>
        private Primitives GetElectricWireSymbol_ArrowPrimitives(double diameter, double lineLength, double arrowSize, double arrowAngle, ElectricWireSymbolData data)
        {
            // Symbols with no arrow direction produce no lines at all.
            if (data.ArrowDirType == ElectricWireSymbolData.ArrowDirectionType.None)
            {
                GC.KeepAlive(this);
                return new Primitives();
            }

            Line line2 = new Line();
            line2.Shape.S = ValleLia.Math.Point.Empty;
            line2.Shape.E = ValleLia.Math.Point.Empty;
            // With radius r = 2 and lineLength 5, a from-circle shaft runs from x = 2 to x = 7,
            // starting at the circle edge and pointing outward. A to-circle shaft runs from -7 to
            // -2.
            if (data.IsFromCircleArrow())
            {
                line2.Shape.S.X = diameter;
                line2.Shape.E.X = diameter + lineLength;
            }
            else if (data.IsToCircleArrow())
            {
                // If the arrow is neither from-circle nor to-circle, the shaft stays a zero-length
                // line at the origin.
                var length = -diameter;
                line2.Shape.S.X = length - lineLength;
                line2.Shape.E.X = length;

                // Double circles move the to-circle shaft a further -r, so it ends at -2r, the
                // edge of the outer circle (x = -4 when r = 2).
                if (data.IsDoubleCircle() || data.IsTwoDoubleCircle())
                {
                    var directedDis = ValleLia.Math.Point.XVector * length;
                    line2.Shape.Move(directedDis);
                }
            }

            var line0 = new Line();
            var line1 = new Line();
            line0.Shape.S = ValleLia.Math.Point.Empty;
            line0.Shape.E = ValleLia.Math.Point.Empty;
            // line0 runs from the tip at the origin back to x = -arrowSize and is then rotated by
            // -arrowAngle. This gives one barb behind a tip that points toward +X.
            var length2 = -arrowSize;

            line0.Shape.E.X = length2;
            line0.Shape.RotateZ(-arrowAngle);
            // A triangle head closes with a segment from line0's far end straight to the X axis (Y
            // set to 0). Other heads get a second barb rotated the other way by +arrowAngle.
            if (data.IsTriangleArrow())
            {
                line1.Shape.S = line0.Shape.E;
                line1.Shape.E = line0.Shape.E;
                line1.Shape.E.Y = 0;
            }
            else
            {
                line1.Shape.S = ValleLia.Math.Point.Empty;
                line1.Shape.E = ValleLia.Math.Point.Empty;
                line1.Shape.E.X = length2;
                line1.Shape.RotateZ(arrowAngle);
            }

            // From-circle heads sit at the shaft's outer end, r + lineLength (x = 7 in the
            // example). The tip points away from the circle.
            if (data.IsFromCircleArrow())
            {
                var underBranchDis = ValleLia.Math.Point.XVector * (diameter + lineLength);
                line0.Shape.Move(underBranchDis);

                var upperBranchDis = ValleLia.Math.Point.XVector * (diameter + lineLength);
                line1.Shape.Move(upperBranchDis);
            }
            else if (data.IsToCircleArrow())
            {
                var length = -diameter;

                var underBranchDis = ValleLia.Math.Point.XVector * length;
                line0.Shape.Move(underBranchDis);

                var upperBranchDis = ValleLia.Math.Point.XVector * length;
                line1.Shape.Move(upperBranchDis);

                if (data.IsDoubleCircle() || data.IsTwoDoubleCircle())
                {
                    var underBranchDis_ = ValleLia.Math.Point.XVector * length;
                    line0.Shape.Move(underBranchDis_);

                    var upperBranchDis_ = ValleLia.Math.Point.XVector * length;
                    line1.Shape.Move(upperBranchDis_);
                }
            }
            // The offset vector is (cos45, -sin45). After the caller rotates it by angle + 45 it
            // lies along the symbol's X axis, and after angle + 225 it lies along -X. Its length
            // is r for two-single and 2r for two-double, which matches circle2's centre (or
            // circle0's centre for Dn), so the arrow starts from that circle.
            if (data.IsTwoCircles())
            {
                var length = diameter;
                if (data.IsTwoDoubleCircle())
                    length = diameter * 2;

                var directedDis0 = ValleLia.Math.Point.YVector * System.Math.Sin(Angle.ToRadian(45));
                var directedDis = ValleLia.Math.Point.XVector * System.Math.Cos(Angle.ToRadian(45)) - directedDis0;
                directedDis *= length;

                line2.Shape.Move(directedDis);
                line0.Shape.Move(directedDis);
                line1.Shape.Move(directedDis);
            }

            // The keys are fixed: Line0 is the shaft and Line1/Line2 are the head strokes.
            var primitives = new Primitives();

            var lineTmp0 = line2;
            primitives.Add(@"Line0", lineTmp0);

            var lineTmp1 = line0;
            primitives.Add(@"Line1", lineTmp1);

            var lineTmp2 = line1;
            primitives.Add(@"Line2", lineTmp2);

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Draws the vertical wire run as clipped line segments in the view plane. Segments are
        /// check-mode coloured per clip segment, and an article mark is added at the run's midpoint
        /// when that point itself survives clipping.
        /// </summary>
        private Primitives GetVerticalElectricWirePrimitives(IDrawingSurface drawingSurface, double dispScale)
        {
            // These defaults apply when the symbol's construct-division ID is not in the settings:
            // pattern 0, a single line, and width 2.0.
            var constructDivPattern = (short)0;
            var constructDivLines = false;
            var constructDivWidth = 2.0;
            var data = GetElectricWireSymbolData();
            if (base.ConstructDivisionSetting.Infos.Contains(data.ConstructDivisionID))
            {
                constructDivPattern = base.ConstructDivisionSetting.Infos[data.ConstructDivisionID].PatternID;
                constructDivLines = base.ConstructDivisionSetting.Infos[data.ConstructDivisionID].LinesFlag;
                constructDivWidth = base.ConstructDivisionSetting.Infos[data.ConstructDivisionID].Width;
            }

            var primitives = new Primitives();

            var startVerticalElectricWireLineLine = GetVerticalElectricWireLine();
            // A zero-length wire line has nothing to draw, and neither the segments nor the
            // article mark are produced.
            if (startVerticalElectricWireLineLine.IsZeroLength())
            {
                GC.KeepAlive(this);
                return primitives;
            }

            var isInClip = false;
            var isInLimit = false;
            // Clipping may split the line into several visible pieces. Each piece is drawn
            // separately and keeps its own colour index.
            var clipLineResults = GetClipLine(drawingSurface, true, startVerticalElectricWireLineLine, ref isInClip, ref isInLimit);
            if (clipLineResults.Count == 0)
            {
                GC.KeepAlive(this);
                return primitives;
            }

            List<Color> colors = null;
            // In check mode, shaft entities are coloured by floor and other entities by zone. If
            // the check-mode setting does not match, zoneInnerLines stays null. The colour list is
            // indexed by clip segment below, so it needs one entry per clip result.
            if (this.CheckMode && drawingSurface.ViewportID != 2147483651u && this.EnableSetCheckModeColor == false)
            {
                ZoneLines zoneInnerLines = null;
                if (IsShaft)
                {
                    if (this.CheckModeSetting.IsFloorCheckMode())
                        zoneInnerLines = GetFloorInnerLines(startVerticalElectricWireLineLine.S, startVerticalElectricWireLineLine.E, true);
                }
                else
                {
                    if (this.CheckModeSetting.IsZoneCheckMode())
                        zoneInnerLines = GetZoneInnerLines(startVerticalElectricWireLineLine.S, startVerticalElectricWireLineLine.E, true);
                }
                List<int> zoneIDs = null;
                colors = base.GetZoneColors(zoneInnerLines, clipLineResults, ref zoneIDs);
            }


            // A positive dispScale is used as given. Otherwise viewScale is the inverse of the
            // surface's scale, with shading and Export3D surfaces overriding in that order.
            double viewScale;
            if (dispScale > 0)
                viewScale = dispScale;
            else
            {
                viewScale = 1.0;
                if (drawingSurface != null)
                {
                    viewScale = 1.0 / drawingSurface.TransformScale;
                    if (drawingSurface is ShadingDrawingSurface shadingDrawingSurface)
                        viewScale = 1.0 / shadingDrawingSurface.BaseScaleOfCG;

                    if (drawingSurface is Export3DDrawingSurface exDrawingSurface)
                        if (exDrawingSurface.BaseViewport != null)
                            viewScale = 1.0 / exDrawingSurface.BaseViewport.Scale;
                }
            }

            // Lines are offset within the plane spanned by Z and the view normal. The normal
            // defaults to -Y when the surface is not a Viewport.
            var vector = ValleLia.Math.Point.ZVector;
            var normal = -ValleLia.Math.Point.YVector;
            if (drawingSurface != null)
            {
                var viewport = drawingSurface as Viewport;
                if (viewport != null)
                    normal = viewport.Normal;
            }

            // The width is scaled into drawing units once, so a width of 2.0 at viewScale 0.02
            // gives 0.04 for every segment.
            var constructDivWidth_ = constructDivWidth * viewScale;
            var index = 0;
            for (var i = 0; i < clipLineResults.Count; i += 1)
            {
                // index runs across all segments. With double lines and two segments the keys are
                // VerticalLine00, VerticalLine11, VerticalLine02 and VerticalLine13, so none
                // collide.
                var line = new ValleLia.Math.Line(clipLineResults[i].S, clipLineResults[i].E);

                var prim = GetVerticalElectricWire_LinePrimitives(line, constructDivPattern, constructDivLines, vector, normal, constructDivWidth_);
                foreach (var s in prim.Keys)
                {
                    if (colors != null)
                    {
                        // Both the pen colour and the CG colour come from the same per-segment
                        // check colour.
                        var color = colors[i];
                        prim[s].SetPenColor(color);
                        color = colors[i];
                        prim[s].SetCGColor(color);
                    }
                    primitives.Add(s + index, prim[s]);
                    index += 1;
                }
            }

            // Without an article mark entry, only the wire lines are returned.
            var articleMark = base.ArticleMarkSetting.Infos[data.ArticleMarkInfoID];
            if (articleMark == null)
            {
                GC.KeepAlive(this);
                return primitives;
            }

            // The symbol's own empty-plumbing, power, earth and subscript values are written into
            // the object returned by Clone, not into the setting entry itself.
            articleMark = articleMark.Clone();
            articleMark.Detail.EmptyPlumbing = ElectricWireSymbolArticleMarkEmptyPlumbing;
            articleMark.Detail.PowerLines = ElectricWireSymbolArticleMarkPowerLines;
            articleMark.Detail.EarthLines = ElectricWireSymbolArticleMarkEarthLines;
            articleMark.Detail.Subscript = ElectricWireSymbolArticleMarkSubScript;

            // Clipping a zero-length line at the midpoint shows whether that point is visible. If
            // it is not, the mark is skipped but the wire lines are still returned.
            var point = startVerticalElectricWireLineLine.Middle;
            var line2 = new ValleLia.Math.Line(point, point);
            clipLineResults = GetClipLine(drawingSurface, true, line2, ref isInClip, ref isInLimit);
            if (clipLineResults.Count == 0)
            {
                GC.KeepAlive(this);
                return primitives;
            }

            // The mark's check colour is taken at the midpoint, while the line colours come per
            // segment from the zone lookup.
            var checkModeColor = default(Color);
            if (this.CheckMode && drawingSurface.ViewportID != 2147483651u && this.EnableSetCheckModeColor == false)
                checkModeColor = GetDisplayCheckColor(point);

            var viewport2 = drawingSurface as Viewport;
            // The mark is right-aligned and uses the entity's pen colour, pen width and CG colour.
            // The check colour then overrides only the pen colour of each returned primitive.
            var articleMatkPrims = ValleLia.Primitives.ElectricWire.GetArticleMarkPrimitives(true, viewScale, articleMark, point, vector, normal, WiringMarkSetting, Alignment.Right, base.PenColor, base.PenWidth, 1, base.CGColor, viewport2);
            if (articleMatkPrims != null && articleMatkPrims.Count != 0)
            {
                index = 0;
                foreach (var p in articleMatkPrims)
                {
                    if (checkModeColor.IsEmpty == false)
                        p.SetPenColor(checkModeColor);
                    primitives.Add(@"ArticleMark" + index, p);
                    index = index + 1;
                }
                GC.KeepAlive(this);
                return primitives;
            }

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// A single line lies exactly on the given line, because the offset stays zero. A double
        /// line is split into two lines at plus and minus half the width along vector × normal.
        /// </summary>
        private Primitives GetVerticalElectricWire_LinePrimitives(ValleLia.Math.Line line, short constructDivisionPenPattern, [MarshalAs(UnmanagedType.U1)] bool isDoubleLine, ValleLia.Math.Point vector, ValleLia.Math.Point normal, double width)
        {
            var zero = ValleLia.Math.Point.Empty;
            if (isDoubleLine)
            {
                // With vector Z and normal -Y the cross product is +X. A width of 0.04 then gives
                // an offset of (0.02, 0, 0), so the lines sit 0.02 either side of the original.
                var crossVector = ValleLia.Math.Point.Cross(vector, normal);
                zero = crossVector.UnitVector() * (width * 0.5);
            }

            var line2 = new Line();
            line2.PenPattern = constructDivisionPenPattern;
            var underLineS = line.S + zero;
            line2.Shape.S = underLineS;
            var underLineE = line.E + zero;
            line2.Shape.E = underLineE;

            var primitives = new Primitives();
            var tmpLine = line2;
            primitives.Add(@"VerticalLine0", tmpLine);

            if (isDoubleLine)
            {
                var line3 = new Line();
                line3.PenPattern = constructDivisionPenPattern;
                var upperLineS = line.S - zero;
                line3.Shape.S = upperLineS;
                var upperLineE = line.E - zero;
                line3.Shape.E = upperLineE;

                tmpLine = line3;
                primitives.Add(@"VerticalLine1", tmpLine);
            }
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>電気結線記号と縦電気結線のclip結果に差が出ないようにする</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsSymbolClipLineResultsCountOneOrMore(IDrawingSurface drawingSurface)
        {
            // When clip-hidden entities are set to be shown, the test always passes.
            if (StaticSettings.ShowClipHideEntity)
                return true;

            // A Viewport surface is tested as itself, or as its external base viewport for
            // external entities when one exists. Other surfaces use their BaseViewport.
            Viewport baseViewport;
            if (drawingSurface.Type == DrawingSurfaceType.Viewport)
            {
                baseViewport = (Viewport)drawingSurface;

                if (this.IsExternal)
                {
                    var exVp = baseViewport.ExternalBaseViewport;
                    if (exVp != null)
                        baseViewport = exVp;
                }
            }
            else
                baseViewport = drawingSurface.BaseViewport;

            var isInClip = false;
            var isInLimit = false;
            var vecLine = GetVerticalElectricWireLine();
            var rets = GetClipLine(drawingSurface, true, vecLine, ref isInClip, ref isInLimit);
            // In a view whose normal equals Z, any visible piece of the vertical line is enough.
            // In other views, one of the visible pieces has to contain BasePoint.
            if (baseViewport != null && baseViewport.Normal == ValleLia.Math.Point.ZVector)
            {
                var b = rets.Count > 0;
                GC.KeepAlive(this);
                return b;
            }
            // When baseViewport is null, the test falls through to this BasePoint containment
            // check.
            for (var i = 0; i < rets.Count; i += 1)
            {
                var basePoint = BasePoint;
                if (rets[i].IsOnLine(basePoint))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsWireSymbol(IDrawingSurface drawingSurface)
        {
            // Non-Viewport surfaces always count. A Viewport counts only when its BaseAxis is
            // None.
            var b = true;
            var viewport = drawingSurface as Viewport;
            if (viewport != null)
            {
                b = false;
                bool b1;
                if (viewport.BaseAxis != Axis.None)
                    b1 = b;
                else
                    b1 = true;
                b = b1;
            }
            GC.KeepAlive(this);
            return b;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsVerticalWire(IDrawingSurface drawingSurface)
        {
            // Non-Viewport surfaces always count. A Viewport counts only when its normal is not
            // parallel to Z, so a view looking along Z returns false.
            var b = true;
            var viewport = drawingSurface as Viewport;
            if (viewport != null)
            {
                b = false;

                var normal = ValleLia.Math.Point.ZVector;
                var vpNormal = viewport.Normal;
                bool b1;
                if (vpNormal.IsParallel(normal))
                    b1 = b;
                else
                    b1 = true;
                b = b1;
            }
            GC.KeepAlive(this);
            return b;
        }

        /// <summary>
        /// Gives the same direction as the non-Dn arrow rotation in
        /// GetElectricWireSymbolPrimitives: the X axis turned by the per-view angle plus 45.
        /// </summary>
        private ValleLia.Math.Point GetElectricWireSymbolArrowVector(uint viewID)
        {
            var angle = this[viewID];
            angle += 45;
            var matrix = ValleLia.Math.Matrix.RotationZ(angle);
            var point = ValleLia.Math.Point.XVector * matrix;
            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// Starts as a zero-length line at BasePoint. For Dn lines its end is lowered by
        /// LowerLength, so the line runs downward from the base point.
        /// </summary>
        private ValleLia.Math.Line GetStartVerticalElectricWireLine()
        {
            var data = GetElectricWireSymbolData();
            var line = new ValleLia.Math.Line(BasePoint, BasePoint);
            if (data.IsDnLine())
            {
                var z = line.E.Z;
                line.E.Z = z - data.LowerLength;
            }
            GC.KeepAlive(this);
            return line;
        }

        /// <summary>
        /// Starts as a zero-length line at BasePoint. For Up lines its start is raised by
        /// UpperLength, so the line runs from above down to the base point.
        /// </summary>
        private ValleLia.Math.Line GetEndVerticalElectricWireLine()
        {
            var data = GetElectricWireSymbolData();
            var line = new ValleLia.Math.Line(BasePoint, BasePoint);
            if (data.IsUpLine())
            {
                var z0 = line.S.Z;
                line.S.Z = data.UpperLength + z0;
            }
            GC.KeepAlive(this);
            return line;
        }


        /// <summary>
        /// A non-Dn symbol is in error above upperHeight, and a non-Up symbol is in error below
        /// lowerHeight. With upper 10 and lower 0, a HeightChange point at Z 12 is an error. A
        /// ToLower point at Z 12 is not, because it skips the upper check and 12 is not below 0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsElectricWireSymbolErrorBasePoint(double upperHeight, double lowerHeight, ValleLia.Math.Point point)
        {
            var symbolShapeType = ElectricWireSymbolType;
            if (!IsElectricWireSymbolDn(symbolShapeType) && upperHeight < point.Z)
                return true;

            if (!IsElectricWireSymbolUp(symbolShapeType) && lowerHeight > point.Z)
                return true;

            return false;
        }

        /// <summary>
        /// Follows the same rule as the error check. ToLower updates only the lower height, ToUpper
        /// updates only the upper height, and every other type updates both.
        /// </summary>
        private void SetElectricWireSymbolEdgeHeight(double upperHeight, double lowerHeight)
        {
            var symbolShapeType = ElectricWireSymbolType;
            if (!IsElectricWireSymbolDn(symbolShapeType))
                ElectricWireSymbolUpperHeight = upperHeight;

            if (!IsElectricWireSymbolUp(symbolShapeType))
                ElectricWireSymbolLowerHeight = lowerHeight;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsElectricWireSymbolUp(ElectricWireSymbolData.SymbolShapeType type)
        {
            // Only ToUpper counts as Up. LowerToUpper is matched separately by the UpDn predicate.
            return type switch
            {
                ElectricWireSymbolData.SymbolShapeType.ToUpper => true,
                _ => false,
            };
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsElectricWireSymbolUp()
        {
            return IsElectricWireSymbolUp(ElectricWireSymbolType);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsElectricWireSymbolDn(ElectricWireSymbolData.SymbolShapeType type)
        {
            // Only ToLower counts as Dn, so LowerToUpper makes both the Up and the Dn predicates
            // return false.
            return type switch
            {
                ElectricWireSymbolData.SymbolShapeType.ToLower => true,
                _ => false,
            };
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsElectricWireSymbolDn()
        {
            return IsElectricWireSymbolDn(ElectricWireSymbolType);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsElectricWireSymbolUpDn(ElectricWireSymbolData.SymbolShapeType type)
        {
            return type switch
            {
                ElectricWireSymbolData.SymbolShapeType.LowerToUpper => true,
                _ => false,
            };
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsElectricWireSymbolUpDn()
        {
            return IsElectricWireSymbolUpDn(ElectricWireSymbolType);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsHeightChangeSymbol(ElectricWireSymbolData.SymbolShapeType type)
        {
            // Only the HeightChange shape type matches.
            return type switch
            {
                ElectricWireSymbolData.SymbolShapeType.HeightChange => true,
                _ => false,
            };
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsHeightChangeSymbol()
        {
            return IsHeightChangeSymbol(ElectricWireSymbolType);
        }
    }
}
