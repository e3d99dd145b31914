/*
 * Builds the side surface of a duct transition between a lower rectangle (shapeOfLower) and an
 * upper rectangle given by centre, width and height, either with bent S-curve corners or with
 * straight or sharp-cornered lines. GetScurveParametersArcs supplies an upper and a lower arc for
 * each of the four corners, and its ref flag together with the overlap checks decides
 * resultScurve. Each side's corner polyline is then built from those arcs or from the split
 * diagonals, capped by the lower and upper rectangle corners, and sheared back when the upper
 * centre was shifted. With a mesh, the four polylines become vertices in TL, BL, BR, TR order plus
 * four strips of quad faces; with a null mesh only resultScurve is worked out.
 */
using ValleLia.Math;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives
{
    public partial class DuctPartsCreator
    {
       
        /// <summary>
        /// Returns resultScurve. The four ref ints are written only when mesh is not null.
        /// pointsLeftCount and pointsRightCount are the point counts of arrayBR and arrayTR, and
        /// the two base indices are relative to the mesh's vertex count before the call. The U1
        /// attributes marshal the return value and the three bool parameters as one-byte values
        /// when the method is called through interop.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool AddMeshScurve(Math.Mesh mesh, DivideSetting divideSetting, Math.Rectangle shapeOfLower, Math.Point centerOfUpper, double widthOfUpper,
            double heightOfUpper, double curvature, double straight1, double straight2, [MarshalAs(UnmanagedType.U1)] bool fakeMode, ref int baseVertexBottomIndex,
            ref int baseVertexTopIndex, ref int pointsLeftCount, ref int pointsRightCount, [MarshalAs(UnmanagedType.U1)] bool nonCurvature, [MarshalAs(UnmanagedType.U1)] bool isScurve)
        {
            // Negative straight lengths are treated as no straight section. The later checks
            // against 0.0 rely on this clamp to choose between inserting a raised point and
            // adjusting for the ridge line.
            if (straight1 < 0.0)
            {
                straight1 = 0.0;
            }

            // straight2 gets the same clamp. Later, a non-zero straight2 appends the true upper
            // corner after the pulled-back one, while zero sends the upper end through
            // AdjustPointsForRidgeline first. It also decides whether the shear leaves the last
            // point for a separate full move.
            if (straight2 < 0.0)
            {
                straight2 = 0.0;
            }

            // All three axes come from the lower rectangle. The upper opening's corners are always
            // built with these same vector and yVector directions, so its sides are always
            // parallel to the lower ones. The corner builders, the shear and the edge flags all
            // reuse this one frame.
            Math.Point vector = shapeOfLower.Vector;

            Math.Point yVector = shapeOfLower.YVector;


            Math.Point normal = shapeOfLower.Normal;


            // Starts true. GetScurveParametersArcs receives it by ref for each corner, and each
            // overlap check below may assign it, so its final value depends on the order of the
            // four corner steps.
            bool resultScurve = true;

            // First assigned only after the arc list is built. The null-mesh return comes before
            // that, so a validity-only call never computes it.
            int maxDivideCount;


            // centerOfUpper may be moved for the S-curve case, and everything up to the shear is
            // built from the moved value: arcs, diagonal ends and the appended upper corners.
            Math.Point stackCenter = centerOfUpper;

            


            // zoffset is the upper centre's offset along yVector and xoffset its offset along
            // vector, both measured from the lower centre in the lower rectangle's plane.
            double zoffset = ValleLia.Math.Point.Valvavan(centerOfUpper - shapeOfLower.Center, yVector);

            // xoffset is used again at the end, where the shear multiplies vector by xoffset times
            // a fraction, so the upper end of each corner polyline gets the whole offset back. For
            // example, zoffset 0 with xoffset 50 leaves zero false, so there is no shift and no
            // shear, and the arc helper gets the unshifted centre.
            double xoffset = ValleLia.Math.Point.Valvavan(centerOfUpper - shapeOfLower.Center, vector);

           

            
            // True only when the upper centre is offset from the lower centre on both in-plane
            // axes. Together with isScurve, this decides whether the vector-axis offset is taken
            // out before building arcs and sheared back in afterwards.
            bool zero = !ValleLia.Math.Calc.IsNearZero(zoffset) && !ValleLia.Math.Calc.IsNearZero(xoffset);

            if (isScurve && zero)
            {
                // For example, xoffset 40 gives a move of 40 along vector, and the upper centre
                // used from here on has no vector-axis offset from the lower centre.
                // valvavanYOffset, computed later, is then near zero.
                var move = vector * xoffset;

                // With an offset on both axes, the upper centre is moved back by its vector-axis
                // offset, so the arcs only have to bend along yVector. stackCenter keeps the
                // original. The removed offset is added back to the points as a shear near the
                // end.
                centerOfUpper -= (move);
            }


            // The LS pair belongs to the corner flagged isScurveTR, RS to isScurveBR, RE to
            // isScurveTL and LE to isScurveBL. A pair left at its default because its flag is
            // false is never read later, since every use of a pair sits under its own corner's
            // flag.
            Math.Arc arcLS_Upper = default(Math.Arc);
            Math.Arc arcLS_Lower = default(Math.Arc);

            // Each call builds the upper and lower bend arcs for one corner. The two booleans
            // select the corner, and resultScurve is passed by ref so the helper can also clear
            // it.
            bool isScurveTR = GetScurveParametersArcs(false, false, shapeOfLower,
                                                 centerOfUpper, widthOfUpper, heightOfUpper,
                                                  curvature, straight1, straight2, ref arcLS_Upper, ref arcLS_Lower, ref resultScurve, nonCurvature);

            // Skipped when the helper reports no arc for this corner; the default arcs are then
            // not checked.
            if (isScurveTR)
            {
                Math.Point valvavan4p = arcLS_Upper.E;

                // The lower arc must start at or above the end of the upper arc along the normal.
                // A gap below -0.001 means the two bends overlap, and the shape is then reported
                // as not a valid S-curve.
                var valvavan4 = Math.Point.Valvavan(arcLS_Lower.S - valvavan4p, shapeOfLower.Normal);
                if (valvavan4 < (-0.001))
                {
                    // In nonCurvature mode the overlap is tolerated, because isScurveTR is always
                    // true inside this branch. Otherwise the whole result becomes false.
                    resultScurve = nonCurvature ? isScurveTR : false;
                }
            }



            Math.Arc arcRS_Upper = default(Math.Arc);
            Math.Arc arcRS_Lower = default(Math.Arc);

            // Same call for the corner stored in the RS pair. resultScurve is handed over again by
            // ref and carries whatever the first corner and its overlap check left in it.
            bool isScurveBR = GetScurveParametersArcs(false, true, shapeOfLower,
                                                centerOfUpper, widthOfUpper, heightOfUpper,
                                                 curvature, straight1, straight2, ref arcRS_Upper, ref arcRS_Lower, ref resultScurve, nonCurvature);

            if (isScurveBR)
            {
                Math.Point valvavan3p = arcRS_Upper.E;

                var valvavan3 = Math.Point.Valvavan(arcRS_Lower.S - valvavan3p, shapeOfLower.Normal);
                if (valvavan3 < (-0.001))
                {
                    // Same overlap rule as the first corner. With nonCurvature this writes true
                    // even when an earlier corner or the helper had set resultScurve to false.
                    resultScurve = nonCurvature ? isScurveBR : false;
                }
            }

            Math.Arc arcRE_Upper = default(Math.Arc);

            Math.Arc arcRE_Lower = default(Math.Arc);

            // Third corner, stored in the RE pair. Its two corner booleans are the reverse of the
            // RS call's.
            bool isScurveTL = GetScurveParametersArcs(true, false, shapeOfLower,
                                                 centerOfUpper, widthOfUpper, heightOfUpper,
                                                  curvature, straight1, straight2, ref arcRE_Upper, ref arcRE_Lower, ref resultScurve, nonCurvature);

            if (isScurveTL)
            {
                Math.Point valvavan2p = arcRE_Upper.E;

                var valvavan2 = Math.Point.Valvavan(arcRE_Lower.S - valvavan2p, shapeOfLower.Normal);
                if (valvavan2 < (-0.001))
                {
                    resultScurve = nonCurvature ? isScurveTL : false;
                }
            }


            Math.Arc arcLE_Upper = default(Math.Arc);

            Math.Arc arcLE_Lower = default(Math.Arc);

            // Fourth corner, stored in the LE pair. After this call all four flags and arc pairs
            // are fixed, and nothing later computes them again.
            bool isScurveBL = GetScurveParametersArcs(true, true, shapeOfLower,
                                               centerOfUpper, widthOfUpper, heightOfUpper,
                                                curvature, straight1, straight2, ref arcLE_Upper, ref arcLE_Lower, ref resultScurve, nonCurvature);
            if (isScurveBL)
            {
                Math.Point valvavan1p = arcLE_Upper.E;

                var valvavan1 = Math.Point.Valvavan(arcLE_Lower.S - valvavan1p, shapeOfLower.Normal);
                if (valvavan1 < (-0.001))
                {
                    resultScurve = nonCurvature ? isScurveBL : false;
                }
            }
            #region [makemesh]

            // With no mesh the call only answers whether the S-curve is valid. The ref outputs are
            // left untouched on this path.
            if (mesh == null) return resultScurve;

            #region [정리]

            // Once the shape is invalid, every corner falls back to straight divided lines below
            // instead of arcs.
            if (!resultScurve)
            {
                isScurveTR = false;
                isScurveBR = false;
                isScurveTL = false;
                isScurveBL = false;
            }

            // Only flagged corners contribute arcs, two per corner, in TR, BR, TL, BL order. When
            // every flag is false, the list handed to GetMaxDivideCount is empty.
            List<Math.Arc> arcs = new List<Math.Arc>();

            if (isScurveTR)
            {
                arcs.Add(arcLS_Upper);
                arcs.Add(arcLS_Lower);
            }

            if (isScurveBR)
            {
                arcs.Add(arcRS_Upper);
                arcs.Add(arcRS_Lower);
            }


            if (isScurveTL)
            {
                arcs.Add(arcRE_Upper);
                arcs.Add(arcRE_Lower);
            }


            if (isScurveBL)
            {
                arcs.Add(arcLE_Upper);
                arcs.Add(arcLE_Lower);
            }


            // The division count is shared by every corner, so all four polylines get the same
            // number of points. The face loops below depend on that equal length.
            maxDivideCount = GetMaxDivideCount(divideSetting, arcs);

            // nonCurvature uses a single division, so each bend is replaced by a sharp corner.
            maxDivideCount = nonCurvature ? 1 : maxDivideCount;

           
            #endregion
            #region[shapeOfLower  Edge]




            #region [shapeOfLower  Edge lt]

            // The upper corner is pulled back along the normal by straight2, and the lower
            // rectangle edge is raised by straight1. Each diagonal line joins the two ends of the
            // bent part only.
            Math.Point stackOfUpper = shapeOfLower.Normal * straight2;

            Math.Point yOfUpper = shapeOfLower.YVector * heightOfUpper * .5;

            Math.Point xOfUpper = shapeOfLower.Vector * widthOfUpper * .5;

            // lt is the +vector, +yVector corner of the upper opening, and it pairs with lower
            // edge 0.
            Math.Point lt = centerOfUpper + xOfUpper + yOfUpper - stackOfUpper;

            Math.Point stackOfLower = shapeOfLower.Normal * straight1;

            Math.Point ltEdge = shapeOfLower.get_Edge(0) + stackOfLower;

            // For example, straight1 20 raises lower edge 0 by 20 along the normal. With straight2
            // 30, widthOfUpper 200 and heightOfUpper 100, lt is centerOfUpper plus 100 along
            // vector and 50 along yVector, less 30 along the normal. iltEdge runs between those
            // two points.
            Math.Line iltEdge = new Math.Line(ltEdge, lt);

            #endregion

            #region [shapeOfLower  Edge rt]

            // The rt block repeats the lt offsets exactly, and only the sign of the vector offset
            // changes. The same holds for lb and rb, so a change to one offset must be made in all
            // four blocks and in the upper corners appended later.
            Math.Point stackOfUpper1 = shapeOfLower.Normal * straight2;

            Math.Point yOfUpper1 = shapeOfLower.YVector * heightOfUpper * .5;

            Math.Point xOfUpper1 = shapeOfLower.Vector * widthOfUpper * .5;

            // rt is the -vector, +yVector upper corner, and it pairs with lower edge 1.
            Math.Point rt = centerOfUpper - xOfUpper1 + yOfUpper1 - stackOfUpper1;

            Math.Point stackOfLower1 = shapeOfLower.Normal * straight1;

            Math.Point rtEdge = shapeOfLower.get_Edge(1) + stackOfLower1;

            Math.Line irtEdge = new Math.Line(rtEdge, rt);


            #endregion


            #region [shapeOfLower  Edge lb]

            Math.Point stackOfUpper2 = shapeOfLower.Normal * straight2;

            Math.Point yOfUpper2 = shapeOfLower.YVector * heightOfUpper * .5;

            Math.Point xOfUpper2 = shapeOfLower.Vector * widthOfUpper * .5;

            // lb is the -vector, -yVector upper corner, and it pairs with lower edge 2.
            Math.Point lb = centerOfUpper - xOfUpper2 - yOfUpper2 - stackOfUpper2;

            Math.Point stackOfLower2 = shapeOfLower.Normal * straight1;

            Math.Point lbEdge = shapeOfLower.get_Edge(2) + stackOfLower2;

            Math.Line ilbEdge = new Math.Line(lbEdge, lb);

            #endregion




            #region [shapeOfLower  Edge rb]

            Math.Point stackOfUpper3 = shapeOfLower.Normal * straight2;

            Math.Point yOfUpper3 = shapeOfLower.YVector * heightOfUpper * .5;

            Math.Point xOfUpper3 = shapeOfLower.Vector * widthOfUpper * .5;

            // rb is the +vector, -yVector upper corner, and it pairs with lower edge 3.
            Math.Point rb = centerOfUpper + xOfUpper3 - yOfUpper3 - stackOfUpper3;

            Math.Point stackOfLower3 = shapeOfLower.Normal * straight1;

            Math.Point rbEdge = shapeOfLower.get_Edge(3) + stackOfLower3;

            Math.Line irbEdge = new Math.Line(rbEdge, rb);

            #endregion


            // Each diagonal is split at its middle. The *L_l lines run from the raised lower edge
            // to the middle and pair with the upper arc of that corner; lines 289-300 take the
            // other half.
            Math.Point cl_TRL = iltEdge.Middle;
            Math.Line TRL_l = new Math.Line(iltEdge.S, cl_TRL);


            Math.Point cl_BRL = irtEdge.Middle;
            Math.Line BRL_l = new Math.Line(irtEdge.S, cl_BRL);

            // TRL_l and TR_l split edge 0's diagonal and feed arrayTR. BRL_l and BR_l come from
            // edge 1 for arrayBR, TLL_l and TL_l from edge 2 for arrayTL, and BLL_l and BL_l from
            // edge 3 for arrayBL.
            Math.Point cl_TLL = ilbEdge.Middle;
            Math.Line TLL_l = new Math.Line(ilbEdge.S, cl_TLL);



            Math.Point cl_BLL = irbEdge.Middle;
            Math.Line BLL_l = new Math.Line(irbEdge.S, cl_BLL);




            // The second halves run from the middle to the pulled-back upper corner and pair with
            // the lower arc.
            Math.Point cl_TR = iltEdge.Middle;
            // Both halves meet at the same middle point, so for a diagonal 100 long each half is
            // 50 long and the lower half's end is the upper half's start. The two results for a
            // side are appended one after the other.
            Math.Line TR_l = new Math.Line(cl_TR, iltEdge.E);


            Math.Point cl_BR = irtEdge.Middle;
            Math.Line BR_l = new Math.Line(cl_BR, irtEdge.E);

            Math.Point cl_TL = ilbEdge.Middle;
            Math.Line TL_l = new Math.Line(cl_TL, ilbEdge.E);

            Math.Point cl_BL = irbEdge.Middle;
            Math.Line BL_l = new Math.Line(cl_BL, irbEdge.E);




            #endregion

            // arrayTR collects edge 0's corner polyline, arrayBR edge 1, arrayTL edge 2 and
            // arrayBL edge 3. Each runs from the lower opening to the upper one.
            PointArray arrayTR, arrayBR, arrayTL, arrayBL, arrayTemp;

            // Each array is filled in two steps, lower half then upper half, and the rectangle
            // corners are added around them later. arrayTemp is only scratch for the sharp-corner
            // cases, and its points reach the mesh only through the crossings computed from it.
            arrayTR = new PointArray();
            arrayBR = new PointArray();
            arrayTL = new PointArray();
            arrayBL = new PointArray();




            // valvavanXOffset is measured along yVector and valvavanYOffset along vector, the reverse of the
            // earlier zoffset and xoffset pair. When the shift at line 60 has run, valvavanYOffset is
            // near zero here.
            double valvavanXOffset = Math.Point.Valvavan(centerOfUpper - shapeOfLower.Center, yVector);
            double valvavanYOffset = Math.Point.Valvavan(centerOfUpper - shapeOfLower.Center, vector);

            // Each polyline is taken from the arcs of the two corners that share that side. If
            // only one side's arcs exist, that side's arcs are used. If neither exists, the plain
            // diagonal halves are divided instead.
            if (isScurveBR)
            {
                // With BR and TL both flagged, arrayBL uses both arc pairs. fakeMode matters only
                // on these both-flagged paths and nowhere else in the side builders.
                if (isScurveTL)
                {
                    // fakeMode with an axis parallel to Z uses just one corner's arc pair, chosen
                    // by which axis is vertical. Otherwise the four-arc overload builds the points
                    // from both adjacent corners.
                    if (fakeMode)
                    {
                        if (yVector.IsParallel(Math.Point.ZVector))
                        {
                            // yVector is vertical, so only the RS pair is used, on edge 3's
                            // diagonal halves, with the lower half first as in every other branch.
                            arrayBL.Add(DividePoints(arcRS_Upper, BLL_l, normal, vector, maxDivideCount));
                            arrayBL.Add(DividePoints(arcRS_Lower, BL_l, normal, vector, maxDivideCount));

                        }
                        else if (vector.IsParallel(Math.Point.ZVector))
                        {
                            // vector is vertical, so the RE pair replaces the RS pair on the same
                            // diagonal halves.
                            arrayBL.Add(DividePoints(arcRE_Upper, BLL_l, normal, vector, maxDivideCount));
                            arrayBL.Add(DividePoints(arcRE_Lower, BL_l, normal, vector, maxDivideCount));
                        }
                        else
                        {
                            // Neither axis is vertical: this is the same four-arc call as the
                            // non-fake path below, and it takes no diagonal line.
                            arrayBL.Add(DividePoints(arcRS_Upper, arcRE_Upper, arcRS_Lower, arcRE_Lower, normal, vector, maxDivideCount));

                        }

                    }
                    else
                    {
                        arrayBL.Add(DividePoints(arcRS_Upper, arcRE_Upper, arcRS_Lower, arcRE_Lower, normal, vector, maxDivideCount));
                    }
                }
                else if (nonCurvature
                    )
                {
                    // True when the offset is positive on exactly one in-plane axis and near zero
                    // on the other. Each side picks, by this test and the arc's StartAngle,
                    // whether to take the sharp-corner point.
                    if (
                        (valvavanYOffset > 0 &&
                        !ValleLia.Math.Calc.IsNearZero(valvavanYOffset)) &&
                        ValleLia.Math.Calc.IsNearZero(valvavanXOffset) ||
                        ((valvavanXOffset > 0 &&
                        !ValleLia.Math.Calc.IsNearZero(valvavanXOffset)) &&
                        ValleLia.Math.Calc.IsNearZero(valvavanYOffset))

                        )


                    {
                        // Only the first and last divided points of the arc are used here. They
                        // give the tangent directions whose crossing becomes the single corner
                        // point.
                        arrayTemp = DividePoints(arcRS_Upper, BLL_l, normal, vector, maxDivideCount);

                        // Sharp-corner case with the one-axis offset: the corner point for the RS
                        // upper arc is computed only when its StartAngle is not near zero. On both
                        // paths BLL_l.S is added first, so the side always starts at the raised
                        // lower end.
                        if (!ValleLia.Math.Calc.IsNearZero(arcRS_Upper.StartAngle))
                        {

                            arrayBL.Add(BLL_l.S);

                            Math.Line lx = new Math.Line();

                            // The tangent at an arc point is the arc normal crossed with the unit
                            // radius toward that point. This is done at the arc's start and at its
                            // end.
                            var vRay2 = arcRS_Upper.S - arcRS_Upper.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcRS_Upper.Normal, uRay2);


                            var vRay1 = arcRS_Upper.E - arcRS_Upper.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcRS_Upper.Normal, uRay1);

                            // pt2 and pt1 lie on the end tangent through the last divided point,
                            // and arrayTemp[0] and pt3 on the start tangent through the first. For
                            // example, with Center at the origin, S at (10,0,0) and Normal
                            // (0,0,1), uRay2 is (1,0,0), the cross product gives (0,1,0), and pt3
                            // is one unit along Y from the first point.
                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            // The corner point is where the start tangent through the first point
                            // meets the end tangent through the last point. If GetCrossPoint finds
                            // no crossing, no corner point is added for this arc.
                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                // lx.E is taken as the crossing. When GetCrossPoint reports false,
                                // this half contributes only BLL_l.S.
                                arrayBL.Add(lx.E);

                            }
                        }
                        else
                        {
                            // StartAngle is near zero here, so there is no corner point, only the
                            // raised lower end.
                            arrayBL.Add(BLL_l.S);
                        }



                        // The lower arc half follows the same steps and then adds the far end of
                        // the diagonal. Each side thus ends at the pulled-back upper corner in
                        // nonCurvature mode.
                        arrayTemp = DividePoints(arcRS_Lower, BL_l, normal, vector, maxDivideCount);

                        // The lower arc uses the same StartAngle test as the upper one in this
                        // branch. Its corner point, when found, comes before BL_l.E, the
                        // pulled-back upper corner that closes the side.
                        if (!ValleLia.Math.Calc.IsNearZero(arcRS_Lower.StartAngle))
                        {

                            Math.Line lx = new Math.Line();

                            var vRay2 = arcRS_Lower.S - arcRS_Lower.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcRS_Lower.Normal, uRay2);


                            var vRay1 = arcRS_Lower.E - arcRS_Lower.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcRS_Lower.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayBL.Add(lx.E);

                            }
                            // BL_l.E is added whether or not a crossing was found. With both
                            // crossings this side holds four points (raised start, two corners,
                            // pulled-back end); with none it holds just the two ends.
                            arrayBL.Add(BL_l.E);


                        }
                        else
                        {
                            // No corner point from the lower arc, so only the end is added.
                            arrayBL.Add(BL_l.E);
                        }

                    }
                    else
                    {

                        // Any other offset, on both axes, on neither or negative on the single
                        // offset axis, reverses the StartAngle test: the corner point is computed
                        // when StartAngle is near zero.
                        arrayTemp = DividePoints(arcRS_Upper, BLL_l, normal, vector, maxDivideCount);

                        if (ValleLia.Math.Calc.IsNearZero(arcRS_Upper.StartAngle))
                        {

                            // BLL_l.S comes first on both paths, as in the one-axis branch.
                            arrayBL.Add(BLL_l.S);

                            Math.Line lx = new Math.Line();

                            var vRay2 = arcRS_Upper.S - arcRS_Upper.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcRS_Upper.Normal, uRay2);


                            var vRay1 = arcRS_Upper.E - arcRS_Upper.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcRS_Upper.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayBL.Add(lx.E);

                            }
                        }
                        else
                        {
                            arrayBL.Add(BLL_l.S);
                        }

                        // Lower arc with the same reversed test. When it passes, the crossing and
                        // then BL_l.E are added; otherwise BL_l.E alone.
                        arrayTemp = DividePoints(arcRS_Lower, BL_l, normal, vector, maxDivideCount);

                        if (ValleLia.Math.Calc.IsNearZero(arcRS_Lower.StartAngle))
                        {

                            Math.Line lx = new Math.Line();

                            var vRay2 = arcRS_Lower.S - arcRS_Lower.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcRS_Lower.Normal, uRay2);


                            var vRay1 = arcRS_Lower.E - arcRS_Lower.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcRS_Lower.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayBL.Add(lx.E);

                            }
                            arrayBL.Add(BL_l.E);

                        }
                        else
                        {
                            arrayBL.Add(BL_l.E);
                        }





                    }


                }
                else
                {
                    // When curved, both halves are divided along their arc, and each DividePoints
                    // call appends its points in order from the lower end to the upper end.
                    arrayBL.Add(DividePoints(arcRS_Upper, BLL_l, normal, vector, maxDivideCount));
                    // The lower arc is paired with BL_l, the half that ends at the pulled-back
                    // upper corner, and it is appended after the first half.
                    arrayBL.Add(DividePoints(arcRS_Lower, BL_l, normal, vector, maxDivideCount));
                }

                // arrayTR, edge 0's side, is built next inside the same isScurveBR branch. Its
                // partner corner is the one flagged isScurveBL, so the LE pair joins RS here.
                if (isScurveBL)
                {


                    if (fakeMode)
                    {
                        // yVector vertical takes the RS pair alone for edge 0's halves, the same
                        // choice as for arrayBL above.
                        if (yVector.IsParallel(Math.Point.ZVector))
                        {

                            arrayTR.Add(DividePoints(arcRS_Upper, TRL_l, normal, vector, maxDivideCount));
                            arrayTR.Add(DividePoints(arcRS_Lower, TR_l, normal, vector, maxDivideCount));

                        }
                        else if (vector.IsParallel(Math.Point.ZVector))
                        {

                            // vector vertical takes the LE pair alone.
                            arrayTR.Add(DividePoints(arcLE_Upper, TRL_l, normal, vector, maxDivideCount));
                            arrayTR.Add(DividePoints(arcLE_Lower, TR_l, normal, vector, maxDivideCount));
                        }
                        else
                        {
                            // Four-arc call with RS and LE. No diagonal line is passed, so TRL_l
                            // and TR_l are not used on this path.
                            arrayTR.Add(DividePoints(arcRS_Upper, arcLE_Upper, arcRS_Lower, arcLE_Lower, normal, vector, maxDivideCount));
                        }
                    }
                    else
                    {
                        arrayTR.Add(DividePoints(arcRS_Upper, arcLE_Upper, arcRS_Lower, arcLE_Lower, normal, vector, maxDivideCount));

                    }
                }
                else if (nonCurvature)
                {
                    // Only BR is flagged for this side, so the RS pair is used on edge 0's
                    // diagonal. With the one-axis offset the test has the same sense as for
                    // arrayBL: the corner point is computed when StartAngle is not near zero.
                    if (
                        (valvavanYOffset > 0 &&
                        !ValleLia.Math.Calc.IsNearZero(valvavanYOffset)) &&
                        ValleLia.Math.Calc.IsNearZero(valvavanXOffset) ||
                        ((valvavanXOffset > 0 &&
                        !ValleLia.Math.Calc.IsNearZero(valvavanXOffset)) &&
                        ValleLia.Math.Calc.IsNearZero(valvavanYOffset))

                        )
                    {
                        arrayTemp = DividePoints(arcRS_Upper, TRL_l, normal, vector, maxDivideCount);

                        if (!ValleLia.Math.Calc.IsNearZero(arcRS_Upper.StartAngle))
                        {

                            // TRL_l.S, the raised lower end of edge 0's diagonal, is always the
                            // first point of this side in this mode.
                            arrayTR.Add(TRL_l.S);


                            Math.Line lx = new Math.Line();

                            var vRay2 = arcRS_Upper.S - arcRS_Upper.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcRS_Upper.Normal, uRay2);


                            var vRay1 = arcRS_Upper.E - arcRS_Upper.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcRS_Upper.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayTR.Add(lx.E);

                            }
                        }
                        else
                        {
                            arrayTR.Add(TRL_l.S);
                        }


                        // Lower arc of the RS pair on TR_l. Its crossing, if any, comes before
                        // TR_l.E.
                        arrayTemp = DividePoints(arcRS_Lower, TR_l, normal, vector, maxDivideCount);


                        if (!ValleLia.Math.Calc.IsNearZero(arcRS_Lower.StartAngle))
                        {

                            Math.Line lx = new Math.Line();

                            var vRay2 = arcRS_Lower.S - arcRS_Lower.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcRS_Lower.Normal, uRay2);


                            var vRay1 = arcRS_Lower.E - arcRS_Lower.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcRS_Lower.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayTR.Add(lx.E);

                            }

                            // TR_l.E closes the side at the pulled-back upper corner.
                            arrayTR.Add(TR_l.E);

                        }
                        else
                        {
                            arrayTR.Add(TR_l.E);
                        }



                    }

                    else
                    {

                        // Other offsets use the same reversed sense as for arrayBL, so the corner
                        // is computed when StartAngle is near zero.
                        arrayTemp = DividePoints(arcRS_Upper, TRL_l, normal, vector, maxDivideCount);

                        if (ValleLia.Math.Calc.IsNearZero(arcRS_Upper.StartAngle))
                        {

                            arrayTR.Add(TRL_l.S);


                            Math.Line lx = new Math.Line();

                            var vRay2 = arcRS_Upper.S - arcRS_Upper.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcRS_Upper.Normal, uRay2);


                            var vRay1 = arcRS_Upper.E - arcRS_Upper.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcRS_Upper.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayTR.Add(lx.E);

                            }

                        }
                        else
                        {
                            arrayTR.Add(TRL_l.S);
                        }

                        // Lower half with the reversed test. TR_l.E is appended on both paths.
                        arrayTemp = DividePoints(arcRS_Lower, TR_l, normal, vector, maxDivideCount);


                        if (ValleLia.Math.Calc.IsNearZero(arcRS_Lower.StartAngle))
                        {

                            Math.Line lx = new Math.Line();

                            var vRay2 = arcRS_Lower.S - arcRS_Lower.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcRS_Lower.Normal, uRay2);


                            var vRay1 = arcRS_Lower.E - arcRS_Lower.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcRS_Lower.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayTR.Add(lx.E);

                            }

                            arrayTR.Add(TR_l.E);

                        }
                        else
                        {
                            arrayTR.Add(TR_l.E);
                        }
                    }

                }
                else
                {
                    // Curved mode with BR alone: edge 0's side follows the RS arcs on its own
                    // diagonal halves.
                    arrayTR.Add(DividePoints(arcRS_Upper, TRL_l, normal, vector, maxDivideCount));
                    arrayTR.Add(DividePoints(arcRS_Lower, TR_l, normal, vector, maxDivideCount));
                }

            }
            else
            {
                // isScurveBR is false here, so arrayBL can only come from the TL corner's RE pair.
                // fakeMode is not consulted because only one corner of this side is flagged.
                if (isScurveTL)
                {


                    if (nonCurvature
                        )
                    {
                        // Here the senses are the other way round from the BR-flagged path: with
                        // the one-axis offset, the RE corner point is computed when StartAngle is
                        // near zero.
                        if (
     (valvavanYOffset > 0 &&
     !ValleLia.Math.Calc.IsNearZero(valvavanYOffset)) &&
     ValleLia.Math.Calc.IsNearZero(valvavanXOffset) ||
     ((valvavanXOffset > 0 &&
     !ValleLia.Math.Calc.IsNearZero(valvavanXOffset)) &&
     ValleLia.Math.Calc.IsNearZero(valvavanYOffset))
     )
                        {
                            arrayTemp = DividePoints(arcRE_Upper, BLL_l, normal, vector, maxDivideCount);

                            if (ValleLia.Math.Calc.IsNearZero(arcRE_Upper.StartAngle))
                            {

                                arrayBL.Add(BLL_l.S);


                                Math.Line lx = new Math.Line();

                                var vRay2 = arcRE_Upper.S - arcRE_Upper.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcRE_Upper.Normal, uRay2);


                                var vRay1 = arcRE_Upper.E - arcRE_Upper.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcRE_Upper.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayBL.Add(lx.E);

                                }
                            }
                            else
                            {
                                arrayBL.Add(BLL_l.S);
                            }


                            // The lower RE arc uses the same near-zero test, and BL_l.E is added
                            // on both paths.
                            arrayTemp = DividePoints(arcRE_Lower, BL_l, normal, vector, maxDivideCount);

                            if (ValleLia.Math.Calc.IsNearZero(arcRE_Lower.StartAngle))
                            {

                                Math.Line lx = new Math.Line();

                                var vRay2 = arcRE_Lower.S - arcRE_Lower.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcRE_Lower.Normal, uRay2);


                                var vRay1 = arcRE_Lower.E - arcRE_Lower.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcRE_Lower.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayBL.Add(lx.E);

                                }

                                arrayBL.Add(BL_l.E);

                            }
                            else
                            {
                                arrayBL.Add(BL_l.E);
                            }





                        }

                        else
                        {

                            // Other offsets: the corner is computed when StartAngle is not near
                            // zero.
                            arrayTemp = DividePoints(arcRE_Upper, BLL_l, normal, vector, maxDivideCount);

                            if (!ValleLia.Math.Calc.IsNearZero(arcRE_Upper.StartAngle))
                            {
                                arrayBL.Add(BLL_l.S);


                                Math.Line lx = new Math.Line();

                                var vRay2 = arcRE_Upper.S - arcRE_Upper.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcRE_Upper.Normal, uRay2);


                                var vRay1 = arcRE_Upper.E - arcRE_Upper.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcRE_Upper.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayBL.Add(lx.E);

                                }
                            }
                            else
                            {
                                arrayBL.Add(BLL_l.S);
                            }


                            // Same not-near-zero test for the lower RE arc before BL_l.E.
                            arrayTemp = DividePoints(arcRE_Lower, BL_l, normal, vector, maxDivideCount);

                            if (!ValleLia.Math.Calc.IsNearZero(arcRE_Lower.StartAngle))
                            {

                                Math.Line lx = new Math.Line();

                                var vRay2 = arcRE_Lower.S - arcRE_Lower.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcRE_Lower.Normal, uRay2);


                                var vRay1 = arcRE_Lower.E - arcRE_Lower.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcRE_Lower.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayBL.Add(lx.E);

                                }

                                arrayBL.Add(BL_l.E);

                            }
                            else
                            {
                                arrayBL.Add(BL_l.E);
                            }

                        }

                    }
                    else
                    {
                        // Curved mode: the RE pair alone on edge 3's halves.
                        arrayBL.Add(DividePoints(arcRE_Upper, BLL_l, normal, vector, maxDivideCount));
                        arrayBL.Add(DividePoints(arcRE_Lower, BL_l, normal, vector, maxDivideCount));
                    }

                }
                else
                {

                    // With no arc on either adjacent corner, the straight diagonal halves are
                    // divided with the same count, so this side still matches the others in
                    // length.
                    arrayBL.Add(DividePoints(BLL_l, maxDivideCount));
                    arrayBL.Add(DividePoints(BL_l, maxDivideCount));
                }

                // In this branch arrayTR depends on the BL corner alone, through the LE pair.
                if (isScurveBL)
                {
                    if (nonCurvature)
                    {
                        // With the one-axis offset the LE corner point is computed when StartAngle
                        // is not near zero, the same sense as on the BR-flagged path.
                        if (
                            (valvavanYOffset > 0 &&
                            !ValleLia.Math.Calc.IsNearZero(valvavanYOffset)) &&
                            ValleLia.Math.Calc.IsNearZero(valvavanXOffset) ||
                            ((valvavanXOffset > 0 &&
                            !ValleLia.Math.Calc.IsNearZero(valvavanXOffset)) &&
                            ValleLia.Math.Calc.IsNearZero(valvavanYOffset))
                            )
                        {
                            arrayTemp = DividePoints(arcLE_Upper, TRL_l, normal, vector, maxDivideCount);

                            if (!ValleLia.Math.Calc.IsNearZero(arcLE_Upper.StartAngle))
                            {

                                arrayTR.Add(TRL_l.S);


                                Math.Line lx = new Math.Line();

                                var vRay2 = arcLE_Upper.S - arcLE_Upper.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcLE_Upper.Normal, uRay2);


                                var vRay1 = arcLE_Upper.E - arcLE_Upper.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcLE_Upper.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayTR.Add(lx.E);

                                }
                            }
                            else
                            {
                                arrayTR.Add(TRL_l.S);
                            }


                            // Lower LE arc on TR_l with the same test, and TR_l.E last.
                            arrayTemp = DividePoints(arcLE_Lower, TR_l, normal, vector, maxDivideCount);

                            if (!ValleLia.Math.Calc.IsNearZero(arcLE_Lower.StartAngle))
                            {

                                Math.Line lx = new Math.Line();

                                var vRay2 = arcLE_Lower.S - arcLE_Lower.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcLE_Lower.Normal, uRay2);


                                var vRay1 = arcLE_Lower.E - arcLE_Lower.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcLE_Lower.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayTR.Add(lx.E);

                                }

                                arrayTR.Add(TR_l.E);

                            }
                            else
                            {
                                arrayTR.Add(TR_l.E);
                            }
                        }
                        else
                        {
                            // Other offsets: the corner is computed when StartAngle is near zero.
                            arrayTemp = DividePoints(arcLE_Upper, TRL_l, normal, vector, maxDivideCount);

                            if (ValleLia.Math.Calc.IsNearZero(arcLE_Upper.StartAngle))
                            {

                                arrayTR.Add(TRL_l.S);


                                Math.Line lx = new Math.Line();

                                var vRay2 = arcLE_Upper.S - arcLE_Upper.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcLE_Upper.Normal, uRay2);


                                var vRay1 = arcLE_Upper.E - arcLE_Upper.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcLE_Upper.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayTR.Add(lx.E);

                                }
                            }
                            else
                            {
                                arrayTR.Add(TRL_l.S);
                            }


                            arrayTemp = DividePoints(arcLE_Lower, TR_l, normal, vector, maxDivideCount);

                            if (ValleLia.Math.Calc.IsNearZero(arcLE_Lower.StartAngle))
                            {

                                Math.Line lx = new Math.Line();

                                var vRay2 = arcLE_Lower.S - arcLE_Lower.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcLE_Lower.Normal, uRay2);


                                var vRay1 = arcLE_Lower.E - arcLE_Lower.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcLE_Lower.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayTR.Add(lx.E);

                                }

                                arrayTR.Add(TR_l.E);

                            }
                            else
                            {
                                arrayTR.Add(TR_l.E);
                            }
                        }
                    }
                    else
                    {
                        // Curved mode: the LE pair alone on edge 0's halves.
                        arrayTR.Add(DividePoints(arcLE_Upper, TRL_l, normal, vector, maxDivideCount));
                        arrayTR.Add(DividePoints(arcLE_Lower, TR_l, normal, vector, maxDivideCount));
                    }
                }
                else
                {
                    // No arc on either corner of edge 0, so the plain halves are divided.
                    arrayTR.Add(DividePoints(TRL_l, maxDivideCount));
                    arrayTR.Add(DividePoints(TR_l, maxDivideCount));
                }
            }


            // The second pass builds arrayTL (edge 2) and arrayBR (edge 1) the same way, keyed on
            // the TR corner instead of BR. It runs after both first-pass arrays are complete and
            // does not read them.
            if (
                isScurveTR)
            {
                // TR and TL both flagged: arrayTL combines the LS and RE pairs, with the same
                // fakeMode choices as in the first pass.
                if (isScurveTL)
                {

                    if (fakeMode)
                    {
                        if (yVector.IsParallel(Math.Point.ZVector))
                        {

                            // yVector vertical: the LS pair alone on edge 2's halves.
                            arrayTL.Add(DividePoints(arcLS_Upper, TLL_l, normal, vector, maxDivideCount));
                            arrayTL.Add(DividePoints(arcLS_Lower, TL_l, normal, vector, maxDivideCount));


                        }
                        else if (vector.IsParallel(Math.Point.ZVector))
                        {

                            // vector vertical: the RE pair alone.
                            arrayTL.Add(DividePoints(arcRE_Upper, TLL_l, normal, vector, maxDivideCount));
                            arrayTL.Add(DividePoints(arcRE_Lower, TL_l, normal, vector, maxDivideCount));
                        }
                        else
                        {
                            // Four-arc call, LS with RE.
                            arrayTL.Add(DividePoints(arcLS_Upper, arcRE_Upper, arcLS_Lower, arcRE_Lower, normal, vector, maxDivideCount));

                        }

                    }
                    else
                    {
                        arrayTL.Add(DividePoints(arcLS_Upper, arcRE_Upper, arcLS_Lower, arcRE_Lower, normal, vector, maxDivideCount));
                    }
                }
                else if (nonCurvature
                     )
                {
                    // Only TR is flagged for edge 2's side, so the LS pair is used. With the
                    // one-axis offset the corner point is computed when StartAngle is near zero.
                    if (
                        (valvavanYOffset > 0 &&
                        !ValleLia.Math.Calc.IsNearZero(valvavanYOffset)) &&
                        ValleLia.Math.Calc.IsNearZero(valvavanXOffset) ||
                        ((valvavanXOffset > 0 &&
                        !ValleLia.Math.Calc.IsNearZero(valvavanXOffset)) &&
                        ValleLia.Math.Calc.IsNearZero(valvavanYOffset))

                        )
                    {
                        arrayTemp = DividePoints(arcLS_Upper, TLL_l, normal, vector, maxDivideCount);

                        if (ValleLia.Math.Calc.IsNearZero(arcLS_Upper.StartAngle))
                        {

                            // TLL_l.S, edge 2's raised lower end, always leads the side.
                            arrayTL.Add(TLL_l.S);


                            Math.Line lx = new Math.Line();

                            var vRay2 = arcLS_Upper.S - arcLS_Upper.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcLS_Upper.Normal, uRay2);


                            var vRay1 = arcLS_Upper.E - arcLS_Upper.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcLS_Upper.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayTL.Add(lx.E);

                            }
                        }
                        else
                        {
                            arrayTL.Add(TLL_l.S);
                        }


                        // Lower LS arc on TL_l with the near-zero test. TL_l.E closes the side on
                        // both paths.
                        arrayTemp = DividePoints(arcLS_Lower, TL_l, normal, vector, maxDivideCount);


                        if (ValleLia.Math.Calc.IsNearZero(arcLS_Lower.StartAngle))
                        {

                            Math.Line lx = new Math.Line();

                            var vRay2 = arcLS_Lower.S - arcLS_Lower.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcLS_Lower.Normal, uRay2);


                            var vRay1 = arcLS_Lower.E - arcLS_Lower.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcLS_Lower.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayTL.Add(lx.E);

                            }

                            arrayTL.Add(TL_l.E);

                        }
                        else
                        {
                            arrayTL.Add(TL_l.E);
                        }
                    }
                    else
                    {
                        // Other offsets: the corner is computed when StartAngle is not near zero.
                        arrayTemp = DividePoints(arcLS_Upper, TLL_l, normal, vector, maxDivideCount);

                        if (!ValleLia.Math.Calc.IsNearZero(arcLS_Upper.StartAngle))
                        {

                            arrayTL.Add(TLL_l.S);

                            Math.Line lx = new Math.Line();

                            var vRay2 = arcLS_Upper.S - arcLS_Upper.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcLS_Upper.Normal, uRay2);


                            var vRay1 = arcLS_Upper.E - arcLS_Upper.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcLS_Upper.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayTL.Add(lx.E);

                            }
                        }
                        else
                        {
                            arrayTL.Add(TLL_l.S);
                        }

                        // Lower half with the same not-near-zero test.
                        arrayTemp = DividePoints(arcLS_Lower, TL_l, normal, vector, maxDivideCount);

                        if (!ValleLia.Math.Calc.IsNearZero(arcLS_Lower.StartAngle))
                        {

                            Math.Line lx = new Math.Line();

                            var vRay2 = arcLS_Lower.S - arcLS_Lower.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcLS_Lower.Normal, uRay2);


                            var vRay1 = arcLS_Lower.E - arcLS_Lower.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcLS_Lower.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayTL.Add(lx.E);

                            }
                            arrayTL.Add(TL_l.E);


                        }
                        else
                        {
                            arrayTL.Add(TL_l.E);
                        }
                    }
                }
                else
                {
                    // Curved mode: the LS pair alone on edge 2's halves.
                    arrayTL.Add(DividePoints(arcLS_Upper, TLL_l, normal, vector, maxDivideCount));
                    arrayTL.Add(DividePoints(arcLS_Lower, TL_l, normal, vector, maxDivideCount));
                }

                // arrayBR, edge 1's side, pairs the TR corner with BL, so the LS and LE pairs are
                // used here.
                if (isScurveBL)
                {

                    if (fakeMode)
                    {
                        if (yVector.IsParallel(Math.Point.ZVector))
                        {

                            // yVector vertical: the LS pair alone on edge 1's halves BRL_l and
                            // BR_l.
                            arrayBR.Add(DividePoints(arcLS_Upper, BRL_l, normal, vector, maxDivideCount));
                            arrayBR.Add(DividePoints(arcLS_Lower, BR_l, normal, vector, maxDivideCount));

                        }
                        else if (vector.IsParallel(Math.Point.ZVector))
                        {

                            // vector vertical: the LE pair alone.
                            arrayBR.Add(DividePoints(arcLE_Upper, BRL_l, normal, vector, maxDivideCount));
                            arrayBR.Add(DividePoints(arcLE_Lower, BR_l, normal, vector, maxDivideCount));
                        }
                        else
                        {
                            // Four-arc call, LS with LE.
                            arrayBR.Add(DividePoints(arcLS_Upper, arcLE_Upper, arcLS_Lower, arcLE_Lower, normal, vector, maxDivideCount));

                        }

                    }
                    else
                    {
                        arrayBR.Add(DividePoints(arcLS_Upper, arcLE_Upper, arcLS_Lower, arcLE_Lower, normal, vector, maxDivideCount));

                    }

                }
                else if (nonCurvature
                    )
                {

                    // TR alone for edge 1's side, so the LS pair is used. With the one-axis offset
                    // the corner point is computed when StartAngle is near zero, as for arrayTL.
                    if (
                        (valvavanYOffset > 0 &&
                        !ValleLia.Math.Calc.IsNearZero(valvavanYOffset)) &&
                        ValleLia.Math.Calc.IsNearZero(valvavanXOffset) ||
                        ((valvavanXOffset > 0 &&
                        !ValleLia.Math.Calc.IsNearZero(valvavanXOffset)) &&
                        ValleLia.Math.Calc.IsNearZero(valvavanYOffset))

                        )
                    {
                        arrayTemp = DividePoints(arcLS_Upper, BRL_l, normal, vector, maxDivideCount);

                        if (ValleLia.Math.Calc.IsNearZero(arcLS_Upper.StartAngle))
                        {

                            arrayBR.Add(BRL_l.S);


                            Math.Line lx = new Math.Line();

                            var vRay2 = arcLS_Upper.S - arcLS_Upper.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcLS_Upper.Normal, uRay2);


                            var vRay1 = arcLS_Upper.E - arcLS_Upper.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcLS_Upper.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayBR.Add(lx.E);

                            }
                        }
                        else
                        {
                            arrayBR.Add(BRL_l.S);
                        }


                        // Lower LS arc on BR_l with the same test. BR_l.E ends the side.
                        arrayTemp = DividePoints(arcLS_Lower, BR_l, normal, vector, maxDivideCount);


                        if (ValleLia.Math.Calc.IsNearZero(arcLS_Lower.StartAngle))
                        {

                            Math.Line lx = new Math.Line();

                            var vRay2 = arcLS_Lower.S - arcLS_Lower.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcLS_Lower.Normal, uRay2);


                            var vRay1 = arcLS_Lower.E - arcLS_Lower.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcLS_Lower.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayBR.Add(lx.E);

                            }

                            arrayBR.Add(BR_l.E);


                        }
                        else
                        {
                            arrayBR.Add(BR_l.E);
                        }



                    }

                    else
                    {
                        // Other offsets: the corner is computed when StartAngle is not near zero.
                        arrayTemp = DividePoints(arcLS_Upper, BRL_l, normal, vector, maxDivideCount);

                        if (!ValleLia.Math.Calc.IsNearZero(arcLS_Upper.StartAngle))
                        {

                            arrayBR.Add(BRL_l.S);


                            Math.Line lx = new Math.Line();

                            var vRay2 = arcLS_Upper.S - arcLS_Upper.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcLS_Upper.Normal, uRay2);


                            var vRay1 = arcLS_Upper.E - arcLS_Upper.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcLS_Upper.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayBR.Add(lx.E);

                            }

                        }
                        else
                        {
                            arrayBR.Add(BRL_l.S);
                        }


                        // Lower half with the same not-near-zero test.
                        arrayTemp = DividePoints(arcLS_Lower, BR_l, normal, vector, maxDivideCount);


                        if (!ValleLia.Math.Calc.IsNearZero(arcLS_Lower.StartAngle))
                        {

                            Math.Line lx = new Math.Line();

                            var vRay2 = arcLS_Lower.S - arcLS_Lower.Center;
                            Math.Point uRay2 = vRay2.UnitVector();
                            Math.Point vRay22 = Math.Point.Cross(arcLS_Lower.Normal, uRay2);


                            var vRay1 = arcLS_Lower.E - arcLS_Lower.Center;
                            Math.Point uRay1 = vRay1.UnitVector();
                            Math.Point vRay11 = Math.Point.Cross(arcLS_Lower.Normal, uRay1);

                            Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                            Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                            Math.Point pt3 = arrayTemp[0] + vRay22;



                            if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                            {
                                arrayBR.Add(lx.E);
                            }

                            arrayBR.Add(BR_l.E);
                        }
                        else
                        {
                            arrayBR.Add(BR_l.E);
                        }
                    }

                }
                else
                {
                    // Curved mode: the LS pair alone on edge 1's halves.
                    arrayBR.Add(DividePoints(arcLS_Upper, BRL_l, normal, vector, maxDivideCount));
                    arrayBR.Add(DividePoints(arcLS_Lower, BR_l, normal, vector, maxDivideCount));
                }

            }
            else
            {
                // TR is not flagged, so arrayTL depends on TL alone, through the RE pair.
                if (isScurveTL)
                {
                    if (nonCurvature)
                    {
                        // With the one-axis offset the RE corner point is computed when StartAngle
                        // is near zero, the same sense as the RE side in the first pass.
                        if (
                            (valvavanYOffset > 0 &&
                            !ValleLia.Math.Calc.IsNearZero(valvavanYOffset)) &&
                            ValleLia.Math.Calc.IsNearZero(valvavanXOffset) ||
                            ((valvavanXOffset > 0 &&
                            !ValleLia.Math.Calc.IsNearZero(valvavanXOffset)) &&
                            ValleLia.Math.Calc.IsNearZero(valvavanYOffset))
                            )
                        {
                            arrayTemp = DividePoints(arcRE_Upper, TLL_l, normal, vector, maxDivideCount);

                            if (ValleLia.Math.Calc.IsNearZero(arcRE_Upper.StartAngle))
                            {

                                arrayTL.Add(TLL_l.S);


                                Math.Line lx = new Math.Line();

                                var vRay2 = arcRE_Upper.S - arcRE_Upper.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcRE_Upper.Normal, uRay2);


                                var vRay1 = arcRE_Upper.E - arcRE_Upper.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcRE_Upper.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayTL.Add(lx.E);

                                }
                            }
                            else
                            {
                                arrayTL.Add(TLL_l.S);
                            }


                            // Lower RE arc on TL_l: the crossing if any, then TL_l.E.
                            arrayTemp = DividePoints(arcRE_Lower, TL_l, normal, vector, maxDivideCount);

                            if (ValleLia.Math.Calc.IsNearZero(arcRE_Lower.StartAngle))
                            {

                                Math.Line lx = new Math.Line();

                                var vRay2 = arcRE_Lower.S - arcRE_Lower.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcRE_Lower.Normal, uRay2);


                                var vRay1 = arcRE_Lower.E - arcRE_Lower.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcRE_Lower.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayTL.Add(lx.E);

                                }

                                arrayTL.Add(TL_l.E);

                            }
                            else
                            {
                                arrayTL.Add(TL_l.E);
                            }
                        }
                        else
                        {
                            // Other offsets: the corner is computed when StartAngle is not near
                            // zero.
                            arrayTemp = DividePoints(arcRE_Upper, TLL_l, normal, vector, maxDivideCount);

                            if (!ValleLia.Math.Calc.IsNearZero(arcRE_Upper.StartAngle))
                            {

                                arrayTL.Add(TLL_l.S);


                                Math.Line lx = new Math.Line();

                                var vRay2 = arcRE_Upper.S - arcRE_Upper.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcRE_Upper.Normal, uRay2);


                                var vRay1 = arcRE_Upper.E - arcRE_Upper.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcRE_Upper.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayTL.Add(lx.E);

                                }
                            }
                            else
                            {
                                arrayTL.Add(TLL_l.S);
                            }


                            arrayTemp = DividePoints(arcRE_Lower, TL_l, normal, vector, maxDivideCount);

                            if (!ValleLia.Math.Calc.IsNearZero(arcRE_Lower.StartAngle))
                            {

                                Math.Line lx = new Math.Line();

                                var vRay2 = arcRE_Lower.S - arcRE_Lower.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcRE_Lower.Normal, uRay2);


                                var vRay1 = arcRE_Lower.E - arcRE_Lower.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcRE_Lower.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayTL.Add(lx.E);

                                }

                                arrayTL.Add(TL_l.E);

                            }
                            else
                            {
                                arrayTL.Add(TL_l.E);
                            }
                        }
                    }
                    else
                    {
                        // Curved mode: the RE pair alone on edge 2's halves.
                        arrayTL.Add(DividePoints(arcRE_Upper, TLL_l, normal, vector, maxDivideCount));
                        arrayTL.Add(DividePoints(arcRE_Lower, TL_l, normal, vector, maxDivideCount));
                    }
                }
                else
                {
                    // Neither TR nor TL has arcs, so edge 2's plain halves are divided.
                    arrayTL.Add(DividePoints(TLL_l, maxDivideCount));
                    arrayTL.Add(DividePoints(TL_l, maxDivideCount));
                }

                // arrayBR then depends on BL alone, through the LE pair.
                if (isScurveBL)
                {
                    if (nonCurvature)
                    {
                        // With the one-axis offset the LE corner point is computed when StartAngle
                        // is not near zero, matching the LE side in the first pass.
                        if (
                            (valvavanYOffset > 0 &&
                            !ValleLia.Math.Calc.IsNearZero(valvavanYOffset)) &&
                            ValleLia.Math.Calc.IsNearZero(valvavanXOffset) ||
                            ((valvavanXOffset > 0 &&
                            !ValleLia.Math.Calc.IsNearZero(valvavanXOffset)) &&
                            ValleLia.Math.Calc.IsNearZero(valvavanYOffset))
                            )
                        {
                            arrayTemp = DividePoints(arcLE_Upper, BRL_l, normal, vector, maxDivideCount);

                            if (!ValleLia.Math.Calc.IsNearZero(arcLE_Upper.StartAngle))
                            {

                                arrayBR.Add(BRL_l.S);


                                Math.Line lx = new Math.Line();

                                var vRay2 = arcLE_Upper.S - arcLE_Upper.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcLE_Upper.Normal, uRay2);


                                var vRay1 = arcLE_Upper.E - arcLE_Upper.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcLE_Upper.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayBR.Add(lx.E);

                                }
                            }
                            else
                            {
                                arrayBR.Add(BRL_l.S);
                            }


                            // Lower LE arc on BR_l. BR_l.E is appended on both paths.
                            arrayTemp = DividePoints(arcLE_Lower, BR_l, normal, vector, maxDivideCount);

                            if (!ValleLia.Math.Calc.IsNearZero(arcLE_Lower.StartAngle))
                            {

                                Math.Line lx = new Math.Line();

                                var vRay2 = arcLE_Lower.S - arcLE_Lower.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcLE_Lower.Normal, uRay2);


                                var vRay1 = arcLE_Lower.E - arcLE_Lower.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcLE_Lower.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayBR.Add(lx.E);

                                }

                                arrayBR.Add(BR_l.E);

                            }
                            else
                            {
                                arrayBR.Add(BR_l.E);
                            }
                        }
                        else
                        {
                            // Other offsets: the corner is computed when StartAngle is near zero.
                            arrayTemp = DividePoints(arcLE_Upper, BRL_l, normal, vector, maxDivideCount);

                            if (ValleLia.Math.Calc.IsNearZero(arcLE_Upper.StartAngle))
                            {

                                arrayBR.Add(BRL_l.S);


                                Math.Line lx = new Math.Line();

                                var vRay2 = arcLE_Upper.S - arcLE_Upper.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcLE_Upper.Normal, uRay2);


                                var vRay1 = arcLE_Upper.E - arcLE_Upper.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcLE_Upper.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayBR.Add(lx.E);

                                }
                            }
                            else
                            {
                                arrayBR.Add(BRL_l.S);
                            }


                            arrayTemp = DividePoints(arcLE_Lower, BR_l, normal, vector, maxDivideCount);

                            if (ValleLia.Math.Calc.IsNearZero(arcLE_Lower.StartAngle))
                            {

                                Math.Line lx = new Math.Line();

                                var vRay2 = arcLE_Lower.S - arcLE_Lower.Center;
                                Math.Point uRay2 = vRay2.UnitVector();
                                Math.Point vRay22 = Math.Point.Cross(arcLE_Lower.Normal, uRay2);


                                var vRay1 = arcLE_Lower.E - arcLE_Lower.Center;
                                Math.Point uRay1 = vRay1.UnitVector();
                                Math.Point vRay11 = Math.Point.Cross(arcLE_Lower.Normal, uRay1);

                                Math.Point pt1 = arrayTemp[arrayTemp.Count - 1] + vRay11;
                                Math.Point pt2 = arrayTemp[arrayTemp.Count - 1];
                                Math.Point pt3 = arrayTemp[0] + vRay22;



                                if (Math.Line.GetCrossPoint(arrayTemp[0], pt3, pt2, pt1, ref lx))
                                {
                                    arrayBR.Add(lx.E);

                                }

                                arrayBR.Add(BR_l.E);

                            }
                            else
                            {
                                arrayBR.Add(BR_l.E);
                            }
                        }
                    }
                    else
                    {
                        // Curved mode: the LE pair alone on edge 1's halves.
                        arrayBR.Add(DividePoints(arcLE_Upper, BRL_l, normal, vector, maxDivideCount));
                        arrayBR.Add(DividePoints(arcLE_Lower, BR_l, normal, vector, maxDivideCount));
                    }
                }
                else
                {
                    // No arcs at either corner of edge 1, so the plain halves are divided.
                    arrayBR.Add(DividePoints(BRL_l, maxDivideCount));
                    arrayBR.Add(DividePoints(BR_l, maxDivideCount));
                }
            }

            #endregion

            #region [makemesh]

            // The lower rectangle corner is put first, so with straight1 the first segment is the
            // straight run up to the raised start point. Without straight1, the polyline is first
            // adjusted for the ridge line along the normal.
            if (
                straight1 != 0.0)
            {
                // Each array gets its own rectangle corner, edges 0 to 3 matching its diagonal.
                // For example, with straight1 20 the polyline now begins at edge 0 itself, and the
                // raised start of its diagonal sits 20 along the normal above it.
                Math.Point point1 = shapeOfLower.get_Edge(0);
                arrayTR.Insert(0, point1);

                Math.Point point2 = shapeOfLower.get_Edge(1);
                arrayBR.Insert(0, point2);

                Math.Point point3 = shapeOfLower.get_Edge(2);
                arrayTL.Insert(0, point3);

                Math.Point point4 = shapeOfLower.get_Edge(3);
                arrayBL.Insert(0, point4);
            }
            else
            {
                // AdjustPointsForRidgeline runs before the corner insert, so it sees only the
                // points built from the arcs or diagonals. With straight1 zero the diagonals
                // already start at the rectangle corners themselves.
                AdjustPointsForRidgeline(true, arrayTR, shapeOfLower.Normal);
                AdjustPointsForRidgeline(true, arrayBR, shapeOfLower.Normal);
                AdjustPointsForRidgeline(true, arrayTL, shapeOfLower.Normal);
                AdjustPointsForRidgeline(true, arrayBL, shapeOfLower.Normal);

                Math.Point point1 = shapeOfLower.get_Edge(0);
                arrayTR.Insert(0, point1);

                Math.Point point2 = shapeOfLower.get_Edge(1);
                arrayBR.Insert(0, point2);

                Math.Point point3 = shapeOfLower.get_Edge(2);
                arrayTL.Insert(0, point3);

                Math.Point point4 = shapeOfLower.get_Edge(3);
                arrayBL.Insert(0, point4);
            }

            // The upper opening corner is appended last. It is built from centerOfUpper, which is
            // still the shifted centre during the S-curve shear, and is then moved by the full
            // xoffset.
            if (
                straight2 != 0.0)
            {
                // These corners leave out the straight2 pull-back, so they are the true upper
                // rectangle corners. For example, with straight2 30 each side's last segment runs
                // 30 along the normal from the diagonal's end to this point.
                Math.Point valvavan = shapeOfLower.YVector * heightOfUpper * .5;
                Math.Point point1 = shapeOfLower.Vector * widthOfUpper * .5;
                Math.Point centerOfUpperLT1 = centerOfUpper + point1 + valvavan;

                arrayTR.Add(centerOfUpperLT1);

                Math.Point valvavan1 = shapeOfLower.YVector * heightOfUpper * .5;
                Math.Point point2 = shapeOfLower.Vector * widthOfUpper * .5;
                Math.Point centerOfUpperRT1 = centerOfUpper - point2 + valvavan1;
                arrayBR.Add(centerOfUpperRT1);

                Math.Point valvavan2 = shapeOfLower.YVector * heightOfUpper * .5;
                Math.Point point3 = shapeOfLower.Vector * widthOfUpper * .5;
                Math.Point centerOfUpperLB1 = centerOfUpper - point3 - valvavan2;
                arrayTL.Add(centerOfUpperLB1);

                Math.Point valvavan3 = shapeOfLower.YVector * heightOfUpper * .5;
                Math.Point point4 = shapeOfLower.Vector * widthOfUpper * .5;

                Math.Point centerOfUpperRB1 = centerOfUpper + point4 - valvavan3;
                arrayBL.Add(centerOfUpperRB1);
            }
            else
            {
                // Without straight2, the upper end is adjusted for the ridge line, looking back
                // along the negated normal.
                AdjustPointsForRidgeline(false, arrayTR, -shapeOfLower.Normal);
                // The ridge-line step sees each array before its upper corner is appended,
                // mirroring the lower end.
                AdjustPointsForRidgeline(false, arrayBR, -shapeOfLower.Normal);
                AdjustPointsForRidgeline(false, arrayTL, -shapeOfLower.Normal);
                AdjustPointsForRidgeline(false, arrayBL, -shapeOfLower.Normal);
                Math.Point valvavan = shapeOfLower.YVector * heightOfUpper * .5;
                Math.Point point1 = shapeOfLower.Vector * widthOfUpper * .5;
                Math.Point centerOfUpperLT1 = centerOfUpper + point1 + valvavan;

                arrayTR.Add(centerOfUpperLT1);

                Math.Point valvavan1 = shapeOfLower.YVector * heightOfUpper * .5;
                Math.Point point2 = shapeOfLower.Vector * widthOfUpper * .5;
                Math.Point centerOfUpperRT1 = centerOfUpper - point2 + valvavan1;
                arrayBR.Add(centerOfUpperRT1);

                Math.Point valvavan2 = shapeOfLower.YVector * heightOfUpper * .5;
                Math.Point point3 = shapeOfLower.Vector * widthOfUpper * .5;
                Math.Point centerOfUpperLB1 = centerOfUpper - point3 - valvavan2;
                arrayTL.Add(centerOfUpperLB1);

                Math.Point valvavan3 = shapeOfLower.YVector * heightOfUpper * .5;
                Math.Point point4 = shapeOfLower.Vector * widthOfUpper * .5;

                Math.Point centerOfUpperRB1 = centerOfUpper + point4 - valvavan3;
                arrayBL.Add(centerOfUpperRB1);
            }

            //scurve
            if (isScurve && zero)
            {

                // The arcs were built with the upper centre pulled back onto the lower centre's
                // vector axis. This step puts the sideways offset back by shearing each corner
                // polyline along vector. The order must match the arrays filled above.
                PointArray[] pointArrays = new PointArray[4];

                pointArrays[0] = arrayTR;
                pointArrays[1] = arrayBR;
                pointArrays[2] = arrayTL;
                pointArrays[3] = arrayBL;

                for (int idx = 0; idx < pointArrays.Length; idx++)
                {
                    PointArray pointArray = pointArrays[idx];

                    // The first one or two entries are not moved: the lower rectangle corner, plus
                    // the point raised by straight1 when straight1 is non-zero. lastIndex stops
                    // before the upper corner appended for straight2, which is moved in full
                    // below.
                    int baseIndex = straight1 != 0 ? 2 : 1;
                    // For example, with straight1 20, straight2 30 and 8 points, baseIndex 2 makes
                    // the raised start at index 1 the base point. lastIndex 7 limits the loop to
                    // indices 2 to 6, and index 7, the upper corner, is moved separately. With
                    // both straights zero, baseIndex is 1 and the loop runs to the last point.
                    int lastIndex = straight2 != 0 ? pointArray.Count - 1 : pointArray.Count;


                    var basePoint = pointArray[baseIndex - 1];
                    var lastVec = pointArray[lastIndex - 1] - basePoint;
                    // The reference for every fraction: the base-to-last-point measure along the
                    // normal. It is computed once per array, before any point moves.
                    var lastVecValvavan = Math.Point.Valvavan(normal, lastVec);

                    for (int index = baseIndex; index < lastIndex; index++)
                    {
                        // The base point is read on every pass but never moved, since the loop
                        // starts after it.
                        var tempPoint = pointArray[baseIndex - 1];
                        var tempVec = pointArray[index] - tempPoint;
                        // The shear grows with progress along the normal, measured from the base
                        // point. For example, with the base at 0, the last curve point at 100 and
                        // this point at 25, the fraction is 0.25. With xoffset 40 the point then
                        // moves 10 along vector. The point at lastIndex-1 gets fraction 1 and so
                        // the full xoffset.
                        var valvavanDistAdjust = Math.Point.Valvavan(normal, tempVec) / lastVecValvavan;
                        var move = vector * xoffset * valvavanDistAdjust;

                        pointArray[index] = pointArray[index] + move;



                    }

                    // The upper corner appended for straight2 lies past the loop, so it gets the
                    // plain full xoffset rather than a fraction.
                    if (straight2 != 0)
                    {
                        var lastMove = vector * xoffset;
                        pointArray[lastIndex] = pointArray[lastIndex] + lastMove;
                    }


                }
                // Restores the caller's upper centre after the shear. The edge flags below compare
                // the real upper opening against the lower one, not the shifted centre used for
                // the arcs.
                centerOfUpper = stackCenter;
            }

            // vertexBase is the vertex count before this part is added. All face indices below are
            // offsets from it, so this mesh can be appended after existing geometry.
            int vertexBase = mesh.Vertexs.Count;
            // The face loops assume each corner polyline has pointsLeftCount points; the right
            // side uses pointsRightCount (the arrayTR count).
            pointsLeftCount = arrayBR.Count;
            pointsRightCount = arrayTR.Count;
            // Always 0, because TL's vertices come first; the value is still written for the
            // caller.
            baseVertexBottomIndex = 0;
            // Vertex order is TL, BL, BR, TR. baseVertexBottomIndex is 0 (TL) and
            // baseVertexTopIndex is TL plus BL, which is where BR starts. Both are relative to
            // vertexBase.
            for (int i = 0; i < arrayTL.Count; i++)
            {
                PointF po = (PointF)arrayTL[i];
                mesh.AddVertex(po);
            }
            for (int j = 0; j < arrayBL.Count; j++)
            {
                PointF po = (PointF)arrayBL[j];
                mesh.AddVertex(po);
            }

            // For example, with vertexBase 100 and six points in every array, TL takes 100 to 105,
            // BL 106 to 111, BR 112 to 117 and TR 118 to 123, and baseVertexTopIndex is 12.
            baseVertexTopIndex = mesh.Vertexs.Count - vertexBase;
            for (int k = 0; k < arrayBR.Count; k++)
            {
                PointF po = (PointF)arrayBR[k];
                mesh.AddVertex(po);
            }

            for (int l = 0; l < arrayTR.Count; l++)
            {
                PointF po = (PointF)arrayTR[l];
                mesh.AddVertex(po);
            }

            // Bottom, Top, Left and Right of the lower rectangle are each compared with the upper
            // opening's matching edge, built from centerOfUpper and half the upper height or
            // width.
            Math.Point leftPoint = shapeOfLower.Bottom;
            // leftFlag1 is set when the upper opening's bottom edge sits above the lower one's by
            // more than 0.001 along yVector. leftFlag2 is set when it sits below.
            bool leftFlag1 = (Math.Point.Valvavan(centerOfUpper - (yVector * heightOfUpper * .5) - leftPoint, yVector) > 0.001);

            Math.Point leftPoint1 = shapeOfLower.Bottom;
            bool leftFlag2 = (Math.Point.Valvavan(centerOfUpper - (yVector * heightOfUpper * .5) - leftPoint1, yVector) < -(0.001));

            // One face per pair of neighbouring rows. With six points per side there are five
            // faces, and strip 4 is the last one, where e2Flags can apply.
            for (int leftStripNo = 0; leftStripNo < pointsLeftCount - 1; leftStripNo++)
            {
                // Flag 16 is put on the first or last edge strip only when the axis is level (Z
                // near zero) and the upper opening sticks out past the lower one on that side. The
                // tolerance is 0.001.
                Math.Mesh.FaceEdgeFlags e1Flags = (Math.Mesh.FaceEdgeFlags)(leftStripNo == 0 && ValleLia.Math.Calc.IsNearZero(yVector.Z) && leftFlag1 ? 16 : 0); //엣지의 최상단,최하단 그래픽 설정을 해당 보이게 하는 옵션.

                Math.Mesh.FaceEdgeFlags e2Flags = (Math.Mesh.FaceEdgeFlags)(leftStripNo == pointsLeftCount - 2 && ValleLia.Math.Calc.IsNearZero(yVector.Z) && leftFlag2 ? 16 : 0);


                int bottomBase = baseVertexBottomIndex;
                // This face joins TL row leftStripNo to the BL row pointsLeftCount entries later. Indices
                // are cast to short, so the mesh must stay below 32768 vertices.
                int tlVertex = leftStripNo + bottomBase + vertexBase;
                // In the six-point example, strip 0 uses TL vertices 100 and 101 and BL vertices
                // 106 and 107.
                int blVertex = pointsLeftCount + leftStripNo + bottomBase + vertexBase;

                // The two other edges always get flag value 1. Only the first and last strips can
                // carry 16, on the e1 or e2 edge.
                mesh.AddFace((short)tlVertex, (short)blVertex, (short)(blVertex + 1), (short)(tlVertex + 1), e1Flags, (Math.Mesh.FaceEdgeFlags)1, e2Flags, (Math.Mesh.FaceEdgeFlags)1);
            }

            Math.Point rightPoint = shapeOfLower.Top;
            // rightFlag1 and rightFlag2 compare the upper opening's top edge with the lower one's
            // along yVector, with the same 0.001 tolerance.
            bool rightFlag1 = (Math.Point.Valvavan(centerOfUpper + (yVector * heightOfUpper * .5) - rightPoint, yVector) > 0.001);

            Math.Point rightPoint1 = shapeOfLower.Top;
            bool rightFlag2 = (Math.Point.Valvavan(centerOfUpper + (yVector * heightOfUpper * .5) - rightPoint1, yVector) < -(0.001));

            for (int stripNo = 0; stripNo < pointsLeftCount - 1; stripNo++)
            {
                // In this loop the below-case flag goes on strip 0 and the above-case flag on the
                // last strip, the opposite of the first loop.
                Math.Mesh.FaceEdgeFlags e1Flags = (Math.Mesh.FaceEdgeFlags)(stripNo == 0 && ValleLia.Math.Calc.IsNearZero(yVector.Z) && rightFlag2 ? 16 : 0); //엣지의 최상단,최하단 그래픽 설정을 해당 보이게 하는 옵션

                Math.Mesh.FaceEdgeFlags e2Flags = (Math.Mesh.FaceEdgeFlags)(stripNo == pointsLeftCount - 2 && ValleLia.Math.Calc.IsNearZero(yVector.Z) && rightFlag1 ? 16 : 0);

                int topBase = baseVertexTopIndex;
                // In the six-point example, brVertex starts at 112 and trVertex at 118, so strip
                // 0's face uses 113, 119, 118 and 112.
                int brVertex = stripNo + topBase + vertexBase;
                int trVertex = pointsLeftCount + stripNo + topBase + vertexBase;

                // The second side joins BR to TR. The vertex order is reversed compared with the
                // first loop, and the edge flags are swapped to match.
                mesh.AddFace((short)(brVertex + 1), (short)(trVertex + 1), (short)trVertex, (short)brVertex, e2Flags, (Math.Mesh.FaceEdgeFlags)1, e1Flags, (Math.Mesh.FaceEdgeFlags)1);
            }

            Math.Point leftPoint2 = shapeOfLower.Left;
            // leftFlag3 and leftFlag4 compare the two openings' left edges along vector. These
            // last two loops test vector.Z instead of yVector.Z.
            bool leftFlag3 = (Math.Point.Valvavan(centerOfUpper - (vector * widthOfUpper * .5) - leftPoint2, vector) > 0.001);

            Math.Point leftPoint3 = shapeOfLower.Left;
            bool leftFlag4 = (Math.Point.Valvavan(centerOfUpper - (vector * widthOfUpper * .5) - leftPoint3, vector) < -(0.001));


            for (int stripNo = 0; stripNo < pointsLeftCount - 1; stripNo++)
            {
                Math.Mesh.FaceEdgeFlags e1Flags = (Math.Mesh.FaceEdgeFlags)(stripNo == 0 && ValleLia.Math.Calc.IsNearZero(vector.Z) && leftFlag3 ? 16 : 0); //엣지의 최상단,최하단 그래픽 설정을 해당 보이게 하는 옵션

                Math.Mesh.FaceEdgeFlags e2Flags = (Math.Mesh.FaceEdgeFlags)(stripNo == pointsLeftCount - 2 && ValleLia.Math.Calc.IsNearZero(vector.Z) && leftFlag4 ? 16 : 0);

                // This face spans TL (bottom base) and BR (top base) on the vector-axis side,
                // using the widthOfUpper comparison for its flags.
                int sideTopVertex = baseVertexTopIndex + stripNo + vertexBase;
                // sideTopVertex walks the BR row and sideBottomVertex the TL row, so this strip
                // joins TL to BR. In the example, strip 0 uses 112, 100, 101 and 113.
                int sideBottomVertex = baseVertexBottomIndex + stripNo + vertexBase;


                mesh.AddFace((short)sideTopVertex, (short)sideBottomVertex, (short)(sideBottomVertex + 1), (short)(sideTopVertex + 1), e1Flags, (Math.Mesh.FaceEdgeFlags)1, e2Flags, (Math.Mesh.FaceEdgeFlags)1);
            }

            Math.Point rightPoint2 = shapeOfLower.Right;
            // rightFlag3 and rightFlag4 compare the two openings' right edges along vector.
            bool rightFlag3 = (Math.Point.Valvavan(centerOfUpper + (vector * widthOfUpper * .5) - rightPoint2, vector) > 0.001);

            Math.Point rightPoint3 = shapeOfLower.Right;
            bool rightFlag4 = (Math.Point.Valvavan(centerOfUpper + (vector * widthOfUpper * .5) - rightPoint3, vector) < -(0.001));


            // The only loop bounded by pointsRightCount, the TR count.
            for (int rightStripNo = 0; rightStripNo < pointsRightCount - 1; rightStripNo++)
            {
                Math.Mesh.FaceEdgeFlags e1Flags = (Math.Mesh.FaceEdgeFlags)(rightStripNo == 0 && ValleLia.Math.Calc.IsNearZero(vector.Z) && rightFlag4 ? 16 : 0); //엣지의 최상단,최하단 그래픽 설정을 해당 보이게 하는 옵션

                Math.Mesh.FaceEdgeFlags e2Flags = (Math.Mesh.FaceEdgeFlags)(rightStripNo == pointsRightCount - 2 && ValleLia.Math.Calc.IsNearZero(vector.Z) && rightFlag3 ? 16 : 0);

                // The last side pairs BL with TR by adding pointsLeftCount to both bases. Its
                // count is pointsRightCount, the length of arrayTR.
                int leftCount = pointsLeftCount;
                int trSideVertex = baseVertexTopIndex + rightStripNo + vertexBase + leftCount;
                // In the example, strip 0 gives trSideVertex 118 and blSideVertex 106, so the face
                // uses 119, 107, 106 and 118.
                int blSideVertex = baseVertexBottomIndex + rightStripNo + vertexBase + leftCount;
                mesh.AddFace((short)(trSideVertex + 1), (short)(blSideVertex + 1), (short)blSideVertex, (short)trSideVertex, e2Flags, (Math.Mesh.FaceEdgeFlags)1, e1Flags, (Math.Mesh.FaceEdgeFlags)1);
            }

            #endregion

            // In S-curve mode centerOfUpper has already been restored. The return value reflects
            // only the overlap checks and the arc helper, not whether any faces were built.
            return resultScurve;
        }


    }

}
