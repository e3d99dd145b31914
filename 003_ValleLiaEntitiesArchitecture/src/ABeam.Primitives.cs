/*
 * Builds the list of drawing primitives that represent a beam on a drawing surface, splitting the
 * beam's base line into visible segments and turning each segment into solid shapes. The main
 * GetPrimitives overload picks a route by shape. Cube and H-type beams with a nonzero back offset
 * use the tilt builders, arc-shaped beams use the arc builder, and all others go to the H-type or
 * cube builder for each clipped segment. A camera direction is derived from the surface's reverse
 * transform and compared with the beam's vector or normal to decide which faces the builders hide.
 * GetPrimitives_Cube makes one CubeLean body per segment, trims it for end cuts and adds separate
 * CubeLean haunch solids at either end.
 */
using System;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;

using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using ViewportClip = ValleLia.Drawing.ViewportClip;
using ViewportClipBox=ValleLia.Drawing.ViewportClipBox;


namespace ValleLia.Entities.Architecture
{
    public partial class ABeam : ArchitectureEntity
    {
        #region GetPrimitives
        /// <summary>
        /// Main overload; the other overloads forward to it with fixed defaults. The clip routines
        /// it calls may set clipped, and the returned list can be empty when nothing of the beam is
        /// visible.
        /// </summary>
        protected PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool includeResistCover, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isHideEntity, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool clipCheck, ref bool clipped)
        {
            PrimitiveList prims = new PrimitiveList();

            // Reset first so a caller never sees a stale value when no clip routine runs or none
            // sets it.
            clipped = false;

            // Only Cube and H-type beams with a back offset take the tilt builders; a beam of any
            // other type goes to the else branch even when it has an offset.
            if (OffsetOfBack != 0 &&
                (Type == BeamType.Cube ||
                 Type == BeamType.HType))
            {
                Line line = GetClipBaseLine();
                // The base line is clipped against the surface's viewport and can come back as
                // several segments, each built on its own below.
                var clipLineResults = GetClipLineResult(ClipCutType, false, line, drawingSurface, clipCheck, ref clipped);
                // An empty result means the beam lies wholly outside the view, so the empty list
                // is returned.
                if (clipLineResults.Count == 0) return prims;
                //上下に垂らす/上へ傾けるため
                var camPoint = Point.ZVector;
                if (!(drawingSurface == null))
                {
                    var camTransform = drawingSurface.TransformReverseMatrix;
                    // The operator method changes camPoint in place, turning the Z vector into the
                    // camera direction in the beam's coordinates.
                    camPoint.op_MultiplicationAssignment(camTransform);
                }
                if (ABeam.BeamType.Cube == Type)    //□梁
                {
                    foreach (ViewportClipBox.ClipLineResult clipLineResult in clipLineResults)
                    {
                        Point vector = Vector;
                        // The flag passed on is true when the camera direction is perpendicular to
                        // the beam's vector, i.e. the view looks across the beam.
                        GetPrimitives_CubeWithTilt(prims, clipLineResult, camPoint.IsVertical(vector));
                    }
                }
                else if (ABeam.BeamType.HType == Type)       //H型梁
                {
                    foreach (ViewportClipBox.ClipLineResult clipLineResult in clipLineResults)
                    {
                        Point normal = Normal;
                        // For H-type beams the flag is instead whether the camera looks along the
                        // beam's normal.
                        GetPrimitives_HTypeWithTilt(prims, clipLineResult, camPoint.IsParallel(normal));
                        if (includeResistCover)
                        {
                            // The cover is drawn with no surface, or on a non-3D surface whose
                            // viewport entry in this entity's indexer is false.
                            if (drawingSurface == null
                             || (drawingSurface.Type != DrawingSurfaceType.ThreeDimensionView && !this[drawingSurface.ViewportID]))
                            {
                                // Added right after its segment's H-type shapes, so each segment's
                                // cover follows them in the list.
                                GetResistCoverPrimitive(prims, drawingSurface, clipLineResult, isHideEntity);
                            }

                        }
                    }
                }
            }
            else
            {
                // Arc beams are clipped and built entirely by the arc routine, which fills prims
                // and sets clipped itself.
                if (IsShapeArc())
                {
                    bool arcResult = GetPrimitives_ArcType(drawingSurface, prims, clipCheck, ref clipped);
                    // On false the list is returned as filled so far, skipping the keep-alive call
                    // below.
                    if (arcResult == false)
                    {
                        return prims;
                    }
                }
                else
                {
                    Line line = GetClipBaseLine();
                    var clipLineResults = GetClipLineResult(ClipCutType, false, line, drawingSurface, clipCheck, ref clipped);
                    if (clipLineResults.Count == 0) return prims;
                    //図面座標系のZベクトル
                    var camPoint = Point.ZVector;
                    // drawingSurface == null  の場合は、平行投影
                    if (drawingSurface != null)
                    {
                        var camTransform = drawingSurface.TransformReverseMatrix;
                        camPoint.op_MultiplicationAssignment(camTransform);
                    }
                    // Only H-type gets the flange builder here; Cube and every other type fall to
                    // the cube builder.
                    if (Type == BeamType.HType)
                    {
                        foreach (var clip in clipLineResults)
                        {
                            //ハンチを含むH型鋼
                            var normal = Normal;
                            // The hide flag follows the same camera-versus-normal rule as the tilt
                            // branch.
                            GetPrimitives_HType(prims, clip, camPoint.IsParallel(normal));
                            //これは最後に処理しないとダメ
                            if (includeResistCover)
                                if (drawingSurface == null
                                 || (drawingSurface.Type != DrawingSurfaceType.ThreeDimensionView
                                  && !this[drawingSurface.ViewportID]))
                                {
                                    // Kept after the H-type shapes of the same segment, in line
                                    // with the note above.
                                    GetResistCoverPrimitive(prims, drawingSurface, clip, isHideEntity);
                                }
                        }
                    }
                    else
                    {
                        foreach (var clip in clipLineResults)
                        {
                            var vector = Vector;
                            // The hide flag is true when the camera is perpendicular to the beam
                            // vector.
                            GetPrimitives_Cube(prims, clip, camPoint.IsVertical(vector));
                        }
                    }
                }
            }

            // Keeps this entity reachable by the garbage collector until the primitives are built.
            GC.KeepAlive(this);
            return (prims);
        }


        /// <summary>
        /// Same as the main overload but discards the clipped result.
        /// </summary>
        protected PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool includeResistCover, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isHideEntity, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool clipCheck)
        {
            bool dummy = false;
            return(GetPrimitives(drawingSurface, includeResistCover, isHideEntity, clipCheck, ref dummy));
        }

        /// <summary>
        /// Default used by the base class: resist cover included, entity not hidden.
        /// </summary>
        protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool clipCheck)
        {
            bool dummy = false;
            return (GetPrimitives(drawingSurface, true, false, clipCheck, ref dummy));
        }


        /// <summary>
        /// Like the overload above, and also without the clip check.
        /// </summary>
        protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
        {
            bool dummy = false;
            return (GetPrimitives(drawingSurface, true, false, false, ref dummy));
        }


        
        /// <summary>
        /// Builds the body for one clipped segment, trims it for end cuts and, for Cube beams, adds
        /// haunch solids at ends without a cut. Every path returns true.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        protected bool GetPrimitives_Cube(PrimitiveList prims, ViewportClipBox.ClipLineResult clipLineResult, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool hideFlag)
        {
            // The body box; the haunch solids stay null unless the matching end has a haunch and
            // no cut.
            CubeLean dummy = new CubeLean();

            CubeLean rightHaunch = null;
            CubeLean leftHaunch = null;
            {
                Line line = clipLineResult.Line;
                // Both ends move up half the beam back along the normal. ContainsCut,
                // ContainsHaunch and the haunch centres work from this raised line, and the body
                // centre below subtracts the same half back again.
                line.S.op_AdditionAssignment(Normal * BackOfBeam * 0.5);
                line.E.op_AdditionAssignment(Normal * BackOfBeam * 0.5);

                Line leftCutLine = default(Line), rightCutLine = default(Line);
                Line leftHaunchLine = default(Line), rightHaunchLine = default(Line);

                // Each Contains call reports whether that end has the feature and writes its
                // reference line into the ref argument.
                bool hasLeftCut = ContainsCut(true, line, ref leftCutLine);
                bool hasRightCut = ContainsCut(false, line, ref rightCutLine);
                bool hasLeftHaunch = ContainsHaunch(true, line, ref leftHaunchLine);       //左側にハンチがあるか
                bool hasRightHaunch = ContainsHaunch(false, line, ref rightHaunchLine);     //右側にハンチがあるか

                // Cut lines replace the ends only when the clip changed an end, so a clipped
                // segment that ends inside a cut still takes the whole cut wedge.
                if (!clipLineResult.IsNotChangeSE())
                {
                    if (hasLeftCut)
                    {
                        // A left cut takes its end point from the cut line. The start moves to the
                        // cut start only when the current start is at or past it along the cut
                        // direction, within a 0.001 tolerance. If the start lies 5 units before
                        // it, the component is -5 and the clipped start is kept.
                        line.E = leftCutLine.E;
                        Point startOffset = line.S - leftCutLine.S;
                        Point leftCutVector = leftCutLine.Vector;
                        if (leftCutVector.ComponentsOfVector(startOffset) >= -0.001)
                        {
                            line.S = leftCutLine.S;
                        }
                    }
                    if (hasRightCut)
                    {
                        // Mirror of the left case, measured from the end against the reversed cut
                        // direction.
                        line.S = rightCutLine.S;
                        Point endOffset = line.E - rightCutLine.E;
                        Point rightCutVector = -rightCutLine.Vector;
                        if (rightCutVector.ComponentsOfVector(endOffset) >= -0.001)
                        {
                            line.E = rightCutLine.E;
                        }
                    }
                }

                // The body copies the beam's pen, hatch, paint and colour settings so it draws in
                // the entity's style.
                dummy.PenColor = PenColor;
                dummy.PenPattern = PenPattern;
                dummy.PenWidth = PenWidth;
                dummy.HatchStyle = HatchStyle;
                dummy.HatchPitch = HatchPitch;
                dummy.HatchWidth = HatchWidth;
                ((Primitive)dummy).Paint = Paint;
                dummy.CGColor = CGColor;
                Point halfBack = Normal * BackOfBeam / 2.0;
                Point halfBreadth = YVector * BreadthOfBeam / 2.0;
                // The body centre is the segment middle moved half the breadth along YVector and
                // back down half the back. With breadth 300 and back 600 it sits 150 sideways and
                // level with the unraised base line.
                Point center = line.Middle + halfBreadth - halfBack;
                dummy.ShapeOfLower.Center = center;
                // Both faces start as long as the segment and as tall as the back, and the box
                // depth across the beam is the breadth.
                dummy.ShapeOfLower.Width = line.Length();
                dummy.ShapeOfLower.Height = BackOfBeam;
                dummy.Depth = BreadthOfBeam;
                Point beamVector = Vector;
                dummy.ShapeOfLower.Vector = beamVector;
                Point lowerNormal = -YVector;
                dummy.ShapeOfLower.Normal = lowerNormal;
                dummy.WidthOfUpper = line.Length();
                dummy.HeightOfUpper = BackOfBeam;

                // Cut trimming and haunches apply only to Cube; for other types the body stays a
                // full box over the segment.
                if (Type == BeamType.Cube)
                {
                    double cutAngle1 = CutAngle1;
                    if (hasLeftCut)
                    {
                        // The cut length is tan(angle) times the breadth, so 45 degrees on a 300
                        // breadth gives 300. A positive angle shortens the upper face and shifts
                        // it by half the cut.
                        double cutLength = System.Math.Tan(Angle.ToRadian(cutAngle1)) * BreadthOfBeam;
                        if (cutAngle1 > 0.0)
                        {
                            dummy.WidthOfUpper -= cutLength;
                            dummy.OffsetOfXVector += cutLength * 0.5;
                        }
                        else
                        {
                            // With a negative angle the tangent is negative, so the lower face
                            // shrinks instead. At -30 degrees and breadth 200, cutLength is about
                            // -115.5: the width drops by 115.5 and the centre moves about 57.7
                            // forward along the face vector.
                            dummy.ShapeOfLower.Width += cutLength;
                            Point cutShift = dummy.ShapeOfLower.Vector * cutLength / 2.0;
                            dummy.ShapeOfLower.Center -= cutShift;
                            dummy.OffsetOfXVector += cutLength * 0.5;
                        }
                    }
                    else if (hasLeftHaunch)     //左側　ハンチがあるか
                    {
                        Line haunchLine = line;
                        Point haunchStartOffset = line.S - leftHaunchLine.S;
                        Point haunchVector = leftHaunchLine.Vector;
                        // The haunch line starts at the segment start, moved back to the haunch
                        // start when the segment begins before it. Its length becomes the haunch
                        // depth.
                        if (haunchVector.ComponentsOfVector(haunchStartOffset) < -0.001)
                        {
                            haunchLine.S = leftHaunchLine.S;
                        }
                        double haunchDepth = haunchLine.Length();
                        leftHaunch = new CubeLean();
                        leftHaunch.PenColor = PenColor;
                        leftHaunch.PenPattern = PenPattern;
                        leftHaunch.PenWidth = PenWidth;
                        leftHaunch.HatchStyle = HatchStyle;
                        leftHaunch.HatchPitch = HatchPitch;
                        leftHaunch.HatchWidth = HatchWidth;
                        ((Primitive)leftHaunch).Paint = Paint;
                        leftHaunch.CGColor = CGColor;
                        // The haunch solid is turned so its face spans the breadth and its depth
                        // runs along the beam vector.
                        leftHaunch.ShapeOfLower.Width = BreadthOfBeam;
                        leftHaunch.WidthOfUpper = BreadthOfBeam;
                        leftHaunch.Depth = haunchDepth;
                        Point haunchShapeVector = -YVector;
                        leftHaunch.ShapeOfLower.Vector = haunchShapeVector;
                        Point haunchNormal = Vector;
                        leftHaunch.ShapeOfLower.Normal = haunchNormal;

                        if (HaunchStyle1 == HaunchStyle.Haunch || HaunchStyle1 == HaunchStyle.LevelHaunch)
                        {
                            double lowerDistance = leftHaunchLine.S.Distance(haunchLine.E);
                            double upperDistance = leftHaunchLine.S.Distance(haunchLine.S);
                            // Ratios give how far along the haunch length each face sits. A
                            // near-zero lower distance counts as 1, the full haunch size, and a
                            // near-zero upper distance counts as 0, the plain beam size.
                            double lowerRatio = Calc.IsNearZero(lowerDistance) ? 1.0 : lowerDistance / HaunchLength1;
                            double upperRatio = Calc.IsNearZero(upperDistance) ? 0.0 : upperDistance / HaunchLength1;
                            double breadthIncrease = (Breadth1 - BreadthOfBeam) * lowerRatio;
                            double lowerBreadth = BreadthOfBeam + breadthIncrease;
                            double backIncrease = (Back1 - BackOfBeam) * lowerRatio;
                            // The height grows linearly toward Back1: BackOfBeam 600, Back1 900
                            // and lowerRatio 0.5 give lowerBack 750.
                            double lowerBack = BackOfBeam + backIncrease;
                            Point halfLowerBack = Normal * lowerBack / 2.0;
                            Point lowerCenter = haunchLine.E - halfLowerBack;
                            leftHaunch.ShapeOfLower.Center = lowerCenter;
                            leftHaunch.ShapeOfLower.Height = lowerBack;
                            leftHaunch.Depth = haunchDepth;
                            double upperBackIncrease = (Back1 - BackOfBeam) * upperRatio;
                            double upperBack = BackOfBeam + upperBackIncrease;
                            leftHaunch.HeightOfUpper = upperBack;
                            // Half the height difference between faces shifts the upper face so
                            // both faces share a top edge. The upper face is hidden because it
                            // meets the body.
                            leftHaunch.OffsetOfYVector = (upperBack - lowerBack) * 0.5;
                            leftHaunch.HideShapeOfUpper = true;

                            // A level haunch also widens toward Breadth1 and shifts sideways by
                            // OffsetOfBreadth1, both scaled by the ratios. The upper face changes
                            // only when upperRatio is positive.
                            if (HaunchStyle1 == HaunchStyle.LevelHaunch)
                            {
                                Point breadthShift = YVector * OffsetOfBreadth1 * lowerRatio;
                                leftHaunch.ShapeOfLower.Center = leftHaunch.ShapeOfLower.Center + breadthShift;
                                leftHaunch.ShapeOfLower.Width = lowerBreadth;
                                leftHaunch.OffsetOfXVector = OffsetOfBreadth1 * lowerRatio;
                                if (upperRatio > 0.0)
                                {
                                    double upperBreadthIncrease = (Breadth1 - BreadthOfBeam) * upperRatio;
                                    leftHaunch.WidthOfUpper = BreadthOfBeam + upperBreadthIncrease;
                                    double upperOffset = OffsetOfBreadth1 * upperRatio;
                                    leftHaunch.OffsetOfXVector -= upperOffset;
                                }
                            }
                        }
                        else if (HaunchStyle1 == HaunchStyle.Drop || HaunchStyle1 == HaunchStyle.LevelDrop)
                        {
                            // A drop uses Back1 on both faces with no slope. A level drop also
                            // uses Breadth1 and the full sideways offset.
                            Point halfDropBack = Normal * Back1 / 2.0;
                            Point dropCenter = haunchLine.E - halfDropBack;
                            leftHaunch.ShapeOfLower.Center = dropCenter;
                            leftHaunch.ShapeOfLower.Height = Back1;
                            leftHaunch.HeightOfUpper = Back1;
                            if (HaunchStyle1 == HaunchStyle.LevelDrop)
                            {
                                Point dropShift = YVector * OffsetOfBreadth1;
                                leftHaunch.ShapeOfLower.Center = leftHaunch.ShapeOfLower.Center + dropShift;
                                leftHaunch.ShapeOfLower.Width = Breadth1;
                                leftHaunch.WidthOfUpper = Breadth1;
                            }
                        }
                        // The body loses the haunch depth and its centre moves forward half that
                        // depth, so it starts where the haunch ends. Its left face is hidden per
                        // the camera flag.
                        Point haunchShift = Vector * haunchDepth / 2.0;
                        dummy.ShapeOfLower.Center = dummy.ShapeOfLower.Center + haunchShift;
                        dummy.ShapeOfLower.Width = dummy.ShapeOfLower.Width - haunchDepth;
                        dummy.WidthOfUpper = dummy.WidthOfUpper - haunchDepth;
                        dummy.HideShapeOfLeft = hideFlag;
                    }
                    double cutAngle2 = CutAngle2;
                    if (hasRightCut)
                    {
                        // Right-end cut: here a positive angle shortens the lower face and a
                        // negative one the upper face, the reverse of the left end.
                        double cutLength = System.Math.Tan(Angle.ToRadian(cutAngle2)) * BreadthOfBeam;
                        if (cutAngle2 > 0.0)
                        {
                            dummy.ShapeOfLower.Width -= cutLength;
                            Point cutShift = dummy.ShapeOfLower.Vector * cutLength / 2.0;
                            dummy.ShapeOfLower.Center = dummy.ShapeOfLower.Center - cutShift;
                            dummy.OffsetOfXVector += cutLength * 0.5;
                        }
                        else
                        {
                            dummy.WidthOfUpper += cutLength;
                            dummy.OffsetOfXVector += cutLength * 0.5;
                        }
                    }
                    else if (hasRightHaunch)
                    {
                        Line haunchLine = line;
                        Point haunchEndOffset = line.E - rightHaunchLine.E;
                        Point haunchVector = rightHaunchLine.Vector;
                        // Negated because the right haunch is measured back from the segment end.
                        // Its line ends at the haunch end when the segment runs past it.
                        if (-haunchVector.ComponentsOfVector(haunchEndOffset) < -0.001)
                        {
                            haunchLine.E = rightHaunchLine.E;
                        }
                        double haunchDepth = haunchLine.Length();
                        rightHaunch = new CubeLean();
                        rightHaunch.PenColor = PenColor;
                        rightHaunch.PenPattern = PenPattern;
                        rightHaunch.PenWidth = PenWidth;
                        rightHaunch.HatchStyle = HatchStyle;
                        rightHaunch.HatchPitch = HatchPitch;
                        rightHaunch.HatchWidth = HatchWidth;
                        ((Primitive)rightHaunch).Paint = Paint;
                        rightHaunch.CGColor = CGColor;
                        rightHaunch.ShapeOfLower.Width = BreadthOfBeam;
                        rightHaunch.WidthOfUpper = BreadthOfBeam;
                        rightHaunch.Depth = haunchDepth;
                        Point haunchShapeVector = -YVector;
                        rightHaunch.ShapeOfLower.Vector = haunchShapeVector;
                        // The solid faces against the beam vector, the mirror of the left haunch.
                        Point haunchNormal = -Vector;
                        rightHaunch.ShapeOfLower.Normal = haunchNormal;
                        if (HaunchStyle2 == HaunchStyle.Haunch || HaunchStyle2 == HaunchStyle.LevelHaunch)
                        {
                            double lowerDistance = rightHaunchLine.E.Distance(haunchLine.S);
                            double upperDistance = rightHaunchLine.E.Distance(haunchLine.E);
                            double lowerRatio = Calc.IsNearZero(lowerDistance) ? 1.0 : lowerDistance / HaunchLength2;
                            double upperRatio = Calc.IsNearZero(upperDistance) ? 0.0 : upperDistance / HaunchLength2;
                            double breadthIncrease = (Breadth2 - BreadthOfBeam) * lowerRatio;
                            double lowerBreadth = BreadthOfBeam + breadthIncrease;
                            double backIncrease = (Back2 - BackOfBeam) * lowerRatio;
                            double lowerBack = BackOfBeam + backIncrease;
                            Point halfLowerBack = Normal * lowerBack / 2.0;
                            Point lowerCenter = haunchLine.S - halfLowerBack;
                            rightHaunch.ShapeOfLower.Center = lowerCenter;
                            rightHaunch.ShapeOfLower.Height = lowerBack;
                            double upperBackIncrease = (Back2 - BackOfBeam) * upperRatio;
                            double upperBack = BackOfBeam + upperBackIncrease;
                            rightHaunch.HeightOfUpper = upperBack;
                            // The offset sign is reversed from the left haunch to match the
                            // mirrored facing.
                            rightHaunch.OffsetOfYVector = -(upperBack - lowerBack) * 0.5;
                            rightHaunch.HideShapeOfUpper = true;
                            if (HaunchStyle2 == HaunchStyle.LevelHaunch)
                            {
                                Point breadthShift = YVector * OffsetOfBreadth2 * lowerRatio;
                                rightHaunch.ShapeOfLower.Center = rightHaunch.ShapeOfLower.Center + breadthShift;
                                rightHaunch.ShapeOfLower.Width = lowerBreadth;
                                rightHaunch.OffsetOfXVector = OffsetOfBreadth2 * lowerRatio;
                                if (upperRatio > 0.0)
                                {
                                    double upperBreadthIncrease = (Breadth2 - BreadthOfBeam) * upperRatio;
                                    rightHaunch.WidthOfUpper = BreadthOfBeam + upperBreadthIncrease;
                                    double upperOffset = OffsetOfBreadth2 * upperRatio;
                                    rightHaunch.OffsetOfXVector -= upperOffset;
                                }
                            }
                        }
                        else if (HaunchStyle2 == HaunchStyle.Drop || HaunchStyle2 == HaunchStyle.LevelDrop)
                        {
                            // As on the left, a drop keeps Back2 on both faces, and a level drop
                            // adds Breadth2 and the sideways offset.
                            Point halfDropBack = Normal * Back2 / 2.0;
                            Point dropCenter = haunchLine.S - halfDropBack;
                            rightHaunch.ShapeOfLower.Center = dropCenter;
                            rightHaunch.ShapeOfLower.Height = Back2;
                            rightHaunch.HeightOfUpper = Back2;
                            if (HaunchStyle2 == HaunchStyle.LevelDrop)
                            {
                                Point dropShift = YVector * OffsetOfBreadth2;
                                rightHaunch.ShapeOfLower.Center = rightHaunch.ShapeOfLower.Center + dropShift;
                                rightHaunch.ShapeOfLower.Width = Breadth2;
                                rightHaunch.WidthOfUpper = Breadth2;
                            }
                        }
                        Point haunchShift = Vector * haunchDepth / 2.0;
                        // The body's centre moves backward here, so its far end meets the right
                        // haunch.
                        dummy.ShapeOfLower.Center = dummy.ShapeOfLower.Center - haunchShift;
                        dummy.ShapeOfLower.Width = dummy.ShapeOfLower.Width - haunchDepth;
                        dummy.WidthOfUpper = dummy.WidthOfUpper - haunchDepth;
                        dummy.HideShapeOfRight = hideFlag;
                    }
                }
            }
            // A body with near-zero or negative lower width and near-zero upper width is left out.
            // A single remaining haunch then shows its upper face, which would otherwise be hidden
            // against the body; with haunches at both ends both upper faces stay hidden.
            if ((ValleLia.Math.Calc.IsNearZero(dummy.ShapeOfLower.Width) || dummy.ShapeOfLower.Width <= 0.0) && ValleLia.Math.Calc.IsNearZero(dummy.WidthOfUpper))
            {
                if (leftHaunch != null)
                {
                    if (rightHaunch == null)
                    {
                        leftHaunch.HideShapeOfUpper = false;
                    }
                }
                else if (rightHaunch != null)
                {
                    rightHaunch.HideShapeOfUpper = false;
                }
            }
            else prims.Add(dummy);

            //左ハンチ
            if (leftHaunch != null) prims.Add(leftHaunch);

            //右ハンチ
            if (rightHaunch != null) prims.Add(rightHaunch);

            // Keeps the entity reachable by the garbage collector until the shapes are built.
            GC.KeepAlive(this);

            return (true);   //基本はtrue
        }

        #endregion
    }
}
