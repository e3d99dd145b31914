/*
 * Derives the bend parameters of a fixed-size elbow from its shape data, and answers several
 * type-dependent questions about a duct joint's connections. CEQDuct_SetParameterElbow is the
 * entry point. It lays the two connect vectors out at the elbow angle and turns leg lengths into
 * wall-side lengths through CEQDuct_SetParameterElbow_CenterLengthToSideLen and
 * OffSetCrossPointToSideLen. It then fits a radius into those lengths, snaps it through a
 * curvature round trip, and measures center lengths with
 * CEQDuct_SetParameterElbow_RadiusToCenterLength before writing the straight edge lengths. The
 * geometry helpers read ConnectItems[0] and [1] of the item's facility, so those vectors must be
 * set before they are called. The overrides test the joint's kind with predicates such as IsElbow
 * or IsHopper and return per-kind flags; IsKinkChainedItem also checks the angles between the
 * connect vectors passed in.
 */
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    using Line = ValleLia.Math.Line;
    using Point = ValleLia.Math.Point;

    public partial class DuctJoint : DuctParts, IMeasure, IModifyOnAxis, IDordeNoExport, ISmokeExhaustDiffuser, IIFCExportInsulationThickness
    {
        /// <summary>
        /// Fills duct.Parameters with ElbowType, Angle, Curvature and EdgeLength1/2, plus the
        /// inside or outside curve radius in some branches, then moves NodeBasePoint to where the
        /// two connect axes cross. BECodeS picks both the ElbowType letters and which radius branch
        /// runs. Codes 2, 4 and 8 take the radius from RI; code 10 and every other code fit it into
        /// the side lengths.
        /// </summary>
        public static void CEQDuct_SetParameterElbow(CEQItem item) //断面形状・直線長さが固定されているエルボ
        {
            CEQDuctItem duct=item.Duct;

            //<!-- 予めエルボタイプのパラメータを設定 -->
            switch (item.BECodeS)
            {
                // Codes missing from this switch, such as 7, leave ElbowType as it was. The radius
                // switch below still sends them to its default branch.
                case 1: duct.Parameters["ElbowType"]="RR"; break;
                case 2: duct.Parameters["ElbowType"]="RR"; break;
                case 3: duct.Parameters["ElbowType"]="RL"; break;
                case 4: duct.Parameters["ElbowType"]="RL"; break;
                case 5: duct.Parameters["ElbowType"]="LR"; break;
                case 6: duct.Parameters["ElbowType"]="LL"; break;
                case 8: duct.Parameters["ElbowType"]="RR"; break;
                case 9: duct.Parameters["ElbowType"]="SR"; break;
                case 10: duct.Parameters["ElbowType"]="SR"; break;
                case 11: duct.Parameters["ElbowType"]="SL"; break;
                case 12: duct.Parameters["ElbowType"]="SL"; break;
            }

            double wa = duct.ShapeDatas.get_Double("WA");
            double wb = duct.ShapeDatas.get_Double("WB");
            double ha = duct.ShapeDatas.get_Double("HA");
            double hb = duct.ShapeDatas.get_Double("HB");
            double la = duct.ShapeDatas.get_Double("LA");
            double lb = duct.ShapeDatas.get_Double("LB");
            // When either straight length is zero or negative, both fall back crosswise: LA takes
            // WB and LB takes WA. For example, WA 400 and WB 300 give LA 300 and LB 400.
            if(la<=0||lb<=0){
                la = wb;
                lb = wa;
            }
            // RA is the bend angle in degrees, read with 90 passed as the default value.
            double ra = duct.ShapeDatas.GetDouble("RA",90);

            //コネクトアイテムを90度のコネクトベクトルにする
            Point vector0 = item.Facility.MajorVector * -1.0;
            // Connect 0 points opposite the major direction and connect 1 along it. The helpers
            // further down read these two vectors, so they must be set before those calls.
            item.Facility.ConnectItems[0].Vector = vector0;

            Point vector1 = item.Facility.MajorVector;
            item.Facility.ConnectItems[1].Vector = vector1;

            //角度セット
            item.Facility.ConnectItems[1].Vector.RotateV(item.Facility.NormalVector,ra);
            // Angle stores RA as given, in degrees.
            item.Duct.Parameters.set_Double("Angle",ra);//角度セット

            //寸法を設定する
            double ri = System.Math.Max(wa,wb);
            // ri is the larger width and dx the smaller. ri goes into the radius/curvature
            // conversions, and dx is added to an inside radius to give the outside radius. For
            // example, WA 400 and WB 300 give ri 400 and dx 300.
            double dx = System.Math.Min(wa,wb);

            // The center lengths come back from RadiusToCenterLength and the side lengths from
            // CenterLengthToSideLen through ref arguments; both pairs start at 0.
            double centerLeng0 = 0, centerLeng1 = 0, sideLeng0 = 0, sideLeng1 = 0;

            switch (item.BECodeS)
            {
                case 2:
                case 4:
                case 8:
                    {
                        // Only code 8 seeds CurveRadiusOfOutside from RO here. The cap at the
                        // ContainsKey check below also applies to codes 2 and 4 whenever that key
                        // is already in Parameters.
                        if (item.BECodeS == 8)
                        {
                            duct.Parameters.set_Double("CurveRadiusOfOutside", duct.ShapeDatas.get_Double("RO"));
                        }

                        double outRadius;
                        double inRadius = duct.ShapeDatas.get_Double("RI");
                        // The RI radius is converted to a curvature, rounded, and converted back.
                        // From here on the inside radius is the one matching the rounded
                        // curvature, not the raw RI.
                        double curvature = Calc.Round(GetElbowInsIdeRadiusToCurve(ri,inRadius));

                        inRadius = GetElbowCurveToInsIdeRadius(ri,curvature);
                        // The outside radius is the snapped inside radius plus the narrower width,
                        // e.g. 200 + 300 = 500.
                        outRadius = inRadius + dx;

                        if((duct.Parameters.ContainsKey("CurveRadiusOfOutside"))){
                            double tmpOutRadius = duct.Parameters.get_Double("CurveRadiusOfOutside");
                            // The outside radius is only ever lowered to CurveRadiusOfOutside,
                            // never raised: with 500 computed and 450 stored, the result is 450.
                            if (outRadius > tmpOutRadius)
                            {
                                outRadius = tmpOutRadius;
                            }
                        }

                        // innerOnly is false here. The returned center lengths are what the bend
                        // takes out of LA and LB; the edge lengths below subtract them.
                        CEQDuct_SetParameterElbow_RadiusToCenterLength(
                            item,
                            false,
                            inRadius,
                            outRadius,
                            wa,
                            wb,
                            la,
                            lb,
                            ref centerLeng0,
                            ref centerLeng1);

                        // Curvature and CurveRadiusOfInside store the snapped values, not the raw
                        // RI read above.
                        duct.Parameters.set_Double("Curvature",curvature);
                        duct.Parameters.set_Double("CurveRadiusOfInside",inRadius);
                        // Whatever part of LA the bend does not use becomes the straight edge. For
                        // example, LA 600 and center length 450 give EdgeLength1 150, while a
                        // center length above LA gives 0.
                        double d0 = la - centerLeng0;
                        double temp0;

                        if(d0>0){
                            temp0 = d0;//寸法１の長さは０以上。
                        }else{
                            temp0 = 0;
                        }

                        duct.Parameters.set_Double("EdgeLength1",Calc.Round(temp0));

                        double d1 = lb - centerLeng1;
                        double temp1;

                        if(d1>0){
                            temp1 = d1;//寸法２の長さは０以上。
                        }else{
                            temp1 = 0;
                        }

                        duct.Parameters.set_Double("EdgeLength2",Calc.Round(temp1));
                    }

                    break;

                case 10:
                    {
                        // NA and NB are subtracted from LA and LB before the side lengths are
                        // measured, so the fitted radius leaves that much straight on each leg.
                        // The edge lengths below still use the full LA and LB.
                        double na = duct.ShapeDatas.get_Double("NA");
                        double nb = duct.ShapeDatas.get_Double("NB");

                        CEQDuct_SetParameterElbow_CenterLengthToSideLen(
                            item,
                            true,
                            wa,
                            wb,
                            la - na,
                            lb - nb,
                            ref sideLeng0,
                            ref sideLeng1);

                        // This is the radius whose tangent length at half of RA equals the shorter
                        // side. At RA 90, tan 45° is 1, so radius equals min(sideLeng0,
                        // sideLeng1). At RA 60, tan 30° ≈ 0.577, so sides 300 and 400 give about
                        // 520.
                        double radius = System.Math.Min(sideLeng0,sideLeng1)/System.Math.Tan( Angle.ToRadian( ra/2 ) );
                        double curvature = Calc.Round(GetElbowInsIdeRadiusToCurve(ri,radius));
                        // Same curvature round trip as in the RI branch, snapping the fitted
                        // radius to the rounded curvature.
                        radius = GetElbowCurveToInsIdeRadius(ri,curvature);
                        double outRadius = radius + dx;
                        CEQDuct_SetParameterElbow_RadiusToCenterLength(item,false,radius,outRadius,wa,wb,la,lb,ref centerLeng0,ref centerLeng1);
                        // Unlike the 2/4/8 branch, this branch sets no CurveRadiusOfInside and
                        // does not cap the outside radius.
                        duct.Parameters.set_Double("Curvature",curvature);
                        double d0 = la - centerLeng0;
                        double temp0;
                        if(d0>0){
                            temp0 = d0;//寸法１の長さは０以上。
                        }else{
                            temp0 = 0;
                        }
                        duct.Parameters.set_Double("EdgeLength1",Calc.Round(temp0));
                        double d1 = lb - centerLeng1;
                        double temp1;
                        if(d1>0){
                            temp1 = d1;//寸法２の長さは０以上。
                        }else{
                            temp1 = 0;
                        }

                        duct.Parameters.set_Double("EdgeLength2",Calc.Round(temp1));
                    }

                    break;

                default:
                    {
                        // Code 5 seeds CurveRadiusOfOutside from RO. The checks below may
                        // overwrite it when the fitted bend outruns a leg.
                        if (item.BECodeS == 5)
                        {
                            duct.Parameters.set_Double("CurveRadiusOfOutside", duct.ShapeDatas.get_Double("RO"));
                        }

                        double na = 0;
                        double nb = 0;
                        // Only code 12 reserves NA and NB; the other default codes fit the radius
                        // to the full LA and LB.
                        if (item.BECodeS == 12)
                        {
                            na = duct.ShapeDatas.get_Double("NA");
                            nb = duct.ShapeDatas.get_Double("NB");
                        }

                        CEQDuct_SetParameterElbow_CenterLengthToSideLen(
                            item,
                            true,
                            wa,
                            wb,
                            la - na,
                            lb - nb,
                            ref sideLeng0,
                            ref sideLeng1);

                        // halfAngle is kept because the outer-wall refit below divides by its
                        // tangent again.
                        double halfAngle = ra / 2;
                        double radius = System.Math.Min(sideLeng0,sideLeng1)/System.Math.Tan( Angle.ToRadian( halfAngle ) );
                        double curvature = Calc.Round(GetElbowInsIdeRadiusToCurve(ri,radius));
                        radius = GetElbowCurveToInsIdeRadius(ri,curvature);
                        // The outside radius passed is radius + dx, the same rule as in the other
                        // branches.
                        CEQDuct_SetParameterElbow_RadiusToCenterLength(item,false,radius,radius + dx,wa,wb,la,lb,ref centerLeng0,ref centerLeng1);
                        duct.Parameters.set_Double("Curvature",curvature);

                        // An edge length is written only when LA is clearly longer than the center
                        // length. When the two are near equal, nothing is written for EdgeLength1.
                        if(!Calc.IsNearValue(la, centerLeng0)){
                            if(la>centerLeng0){
                                double d0 = la - centerLeng0;
                                duct.Parameters.set_Double("EdgeLength1",Calc.Round(d0));
                            }else{
                                // When the bend needs more than LA, the side lengths are measured
                                // again on the outer walls (inner false) with the full LA and LB.
                                // The radius fitting those becomes the outside radius if the inner
                                // radius plus the narrower width exceeds it.
                                CEQDuct_SetParameterElbow_CenterLengthToSideLen(item,false,wa,wb,la,lb,ref sideLeng0,ref sideLeng1);
                                double retRadius = System.Math.Min(sideLeng0,sideLeng1) / System.Math.Tan(Angle.ToRadian(halfAngle));
                                // For example, a narrower width of 300 and radius 200 give 500. If
                                // the outer sides fit only 450, CurveRadiusOfOutside becomes 450;
                                // otherwise it is left alone.
                                if(System.Math.Min(wa,wb)+radius>retRadius)	//かぶったとき
                                {
                                    duct.Parameters.set_Double("CurveRadiusOfOutside",retRadius);
                                }
                            }
                        }

                        // The same test runs for the second leg against LB and EdgeLength2. It can
                        // overwrite a CurveRadiusOfOutside already written for the first leg.
                        if(!Calc.IsNearValue(lb, centerLeng1)){
                            if(lb>centerLeng1){
                                double d1 = lb - centerLeng1;
                                duct.Parameters.set_Double("EdgeLength2",Calc.Round(d1));
                            }else{
                                CEQDuct_SetParameterElbow_CenterLengthToSideLen(item,false,wa,wb,la,lb,ref sideLeng0,ref sideLeng1);
                                double retRadius = System.Math.Min(sideLeng0,sideLeng1) / System.Math.Tan(Angle.ToRadian(halfAngle));
                                if(System.Math.Min(wa,wb)+radius>retRadius)		//かぶったとき
                                {
                                    duct.Parameters.set_Double("CurveRadiusOfOutside",retRadius);
                                }
                            }
                        }
                    }

                    break;
            }

            // Each connect point plus its vector gives a second point, so each line runs along
            // that connect's axis.
            Point endPoint0 = item.Facility.ConnectItems[0].Point + item.Facility.ConnectItems[0].Vector;
            Line axisLine0 = new Line(item.Facility.ConnectItems[0].Point,endPoint0);
            Point endPoint1 = item.Facility.ConnectItems[1].Point + item.Facility.ConnectItems[1].Vector;
            Line axisLine1 = new Line(item.Facility.ConnectItems[1].Point,endPoint1);
            Line crossLine = default;
            // GetCrossPoint fills crossLine for the two axes, and its S end becomes the node base
            // point, tying the elbow's node to where its legs meet.
            axisLine0.GetCrossPoint(axisLine1, ref crossLine);
            item.Facility.NodeBasePoint = crossLine.S;
        }


        /// <summary>
        /// Turns an inside and an outside bend radius into the center length each leg spends on the
        /// bend, by passing wall directions, base points and tangent lengths to
        /// GetElbowChainedItemLength. The bend angle is read from the connect vectors rather than
        /// from RA, so the caller must have laid those vectors out first.
        /// </summary>
        public static void CEQDuct_SetParameterElbow_RadiusToCenterLength(CEQItem item, bool innerOnly, double inRadius, double outRadius, double wa, double wb, double la, double lb, ref double retCenterLena, ref double retCenterLenb)
        {
            double tanHalf;
            CEQFacilityItem facility = item.Facility;
            Point outVector0 = facility.ConnectItems[0].Vector;
            // Each side vector is the connect vector turned 90° about the facility normal. It is
            // flipped if needed so that its component along the other connect vector is not
            // negative.
            outVector0.RotateV(facility.NormalVector, 90.0);//回転させて外を向くベクトル作り
            if (outVector0.ComponentsOfVector(item.Facility.ConnectItems[1].Vector) < 0.0)
            {
                outVector0.op_MultiplicationAssignment(-1.0);
            }

            Point outVector1 = facility.ConnectItems[1].Vector;
            outVector1.RotateV(facility.NormalVector, 90.0);
            if (outVector1.ComponentsOfVector(item.Facility.ConnectItems[0].Vector) < 0.0)
            {
                outVector1.op_MultiplicationAssignment(-1.0);
            }

            CEQFacilityItem facility2 = item.Facility;
            CEQConnectItem[] connectItems = facility2.ConnectItems;
            // angle is the unsigned rotation from connect 0's vector to connect 1's, measured
            // about the facility normal.
            double angle = System.Math.Abs(Plane.GetRotateAngle(facility2.NormalVector, connectItems[0].Vector, connectItems[1].Vector));
            double halfRadian = Angle.ToRadian(angle / 2.0);
            tanHalf = System.Math.Tan(halfRadian);
            // The tangent length is r / tan(angle/2). At 90°, tan 45° is 1, so inRadius 200 gives
            // inLength 200; at 60° the same radius gives about 346.
            double inLength = System.Math.Abs(inRadius / tanHalf);
            double outLength = System.Math.Abs(outRadius / tanHalf);
            Point offset0 = item.Facility.ConnectItems[0].Vector * la;
            // Base points sit LA and LB back from each connect point, against its vector. For
            // example, LA 600 moves connect 0's point 600 units opposite its vector.
            Point basePoint0 = item.Facility.ConnectItems[0].Point - offset0;
            Point offset1 = item.Facility.ConnectItems[1].Vector * lb;
            Point basePoint1 = item.Facility.ConnectItems[1].Point - offset1;
            // Both results are zeroed first, so any length GetElbowChainedItemLength does not
            // write reads 0 for the caller.
            retCenterLena = 0.0;
            retCenterLenb = 0.0;
            connectItems = item.Facility.ConnectItems;

            // innerOnly and both tangent lengths are passed through unchanged, and the results
            // land directly in the caller's ref arguments.
            GetElbowChainedItemLength(basePoint0, connectItems[0].Vector, outVector0, wa, basePoint1, connectItems[1].Vector, outVector1, wb, inLength, outLength, innerOnly, ref retCenterLena, ref retCenterLenb);
        }


        /// <summary>
        /// Reads the two connect points, their vectors and the facility normal, and passes them
        /// unchanged to OffSetCrossPointToSideLen. It returns that method's side lengths for this
        /// item.
        /// </summary>
        public static void CEQDuct_SetParameterElbow_CenterLengthToSideLen(CEQItem item,bool inner,double wa,double wb,double la,double lb,ref double retSideLena,ref double retSideLenb)
        {
            CEQFacilityItem facility = item.Facility;
            CEQConnectItem[] connectItems = facility.ConnectItems;
            CEQConnectItem connect1 = connectItems[1];
            CEQConnectItem connect0 = connectItems[0];
            OffSetCrossPointToSideLen(connect0.Point, connect0.Vector, connect1.Point, connect1.Vector, facility.NormalVector, inner, wa, wb, la, lb, ref retSideLena, ref retSideLenb);
        }


        /// <summary>
        /// On each wall line of the bend, measures the distance from where the two wall lines cross
        /// to the point lying LA (or LB) beyond the axes' crossing. The walls are offset half a
        /// width from each axis: towards the other leg when inner is true, away from it when false.
        /// With unit, perpendicular vectors this comes to LA - WB/2 on the inner wall and LA + WB/2
        /// on the outer; LA 500 with WB 300 gives 350 or 650.
        /// </summary>
        public static void OffSetCrossPointToSideLen(Point point0,Point vector0,Point point1,Point vector1,Point normal,bool inner,double wa,double wb,double la,double lb,ref double retSideLena,ref double retSideLenb)
        {
            Point side0 = vector0;
            side0.RotateV(normal, 90.0);
            if (side0.ComponentsOfVector(vector1) < 0.0)
            {
                side0.op_MultiplicationAssignment(-1.0);
            }
            Point side1 = vector1;
            side1.RotateV(normal, 90.0);
            if (side1.ComponentsOfVector(vector0) < 0.0)
            {
                side1.op_MultiplicationAssignment(-1.0);
            }
            // When inner is false, both side vectors are flipped, so the offsets move to the outer
            // walls.
            if (!inner)
            {
                side0.op_MultiplicationAssignment(-1.0);
                side1.op_MultiplicationAssignment(-1.0);
            }
            Line centerLine = default;
            Point ahead1 = point1 + vector1;
            Point ahead0 = point0 + vector0;
            // centerLine is filled for the two connect axes. Its S end is then pushed LA along
            // vector0 and its E end LB along vector1.
            Line.GetCrossPoint(point0, ahead0, point1, ahead1, ref centerLine);
            Point shift0 = vector0 * la;
            centerLine.S.op_AdditionAssignment(shift0);
            Point shift1 = vector1 * lb;
            centerLine.E.op_AdditionAssignment(shift1);
            Point axisEnd0 = point0 + vector0;
            Line axis0 = new Line(point0, axisEnd0);
            // Projecting back onto each axis keeps the shifted ends on their own axes before they
            // are moved onto the walls.
            Point projected0 = axis0.Project(centerLine.S);
            centerLine.S = projected0;
            Point axisEnd1 = point1 + vector1;
            Line axis1 = new Line(point1, axisEnd1);
            Point projected1 = axis1.Project(centerLine.E);
            centerLine.E = projected1;
            Point sideOffset0 = side0 * (wa / 2.0);
            Point sidePoint0 = point0 + sideOffset0;
            Point sideOffset1 = side1 * (wb / 2.0);
            Point sidePoint1 = point1 + sideOffset1;
            Line sideLine = default;
            Point sideAhead1 = sidePoint1 + vector1;
            Point sideAhead0 = sidePoint0 + vector0;
            // sideLine holds where the two wall lines meet: its S end is the reference on wall 0
            // and its E end the reference on wall 1.
            Line.GetCrossPoint(sidePoint0, sideAhead0, sidePoint1, sideAhead1, ref sideLine);
            Point sideAxisEnd0 = sidePoint0 + vector0;
            Line sideAxis0 = new Line(sidePoint0, sideAxisEnd0);
            // Projecting the axis points onto the walls moves them sideways by half a width while
            // keeping their position along the leg.
            Point projected2 = sideAxis0.Project(centerLine.S);
            centerLine.S = projected2;
            Point sideAxisEnd1 = sidePoint1 + vector1;
            Line sideAxis1 = new Line(sidePoint1, sideAxisEnd1);
            Point projected3 = sideAxis1.Project(centerLine.E);
            centerLine.E = projected3;
            // Distances are unsigned, so a point lying before the wall crossing still gives a
            // positive length.
            retSideLena = sideLine.S.Distance(centerLine.S);
            retSideLenb = sideLine.E.Distance(centerLine.E);
        }

        /// <summary>
        /// True unless the joint is edge woven wire, canvas, cube-cylinder canvas or a cardboard
        /// duct. Every check only returns false, so their order does not change the result.
        /// </summary>
        public override bool IsUseT16()
        {
            if (this.IsEdgeWovenWire())
            {
                return false;
            }
            if (this.IsCanvas())
            {
                return false;
            }
            if (IsCubeCylinderCanvas())
            {
                return false;
            }

            if (IsCardboardDuct())
            {
                return false;
            }

            return true;
        }

        public override string GetSymbolScaleKey()
        {
            // Flange-edged and woven-wire joints share one fixed scale key; every other joint uses
            // the base key.
            if(this.IsEdgeFlange() || this.IsEdgeWovenWire())
            {
                return "フランジ止め・金網 (サイズ)";
            }

            return base.GetSymbolScaleKey();
        }
        public override bool SinglePaperMode
        {
            get
            {
                // Only flange-edged or woven-wire joints read this setting, with true passed as
                // its default.
                if (this.IsEdgeFlange() || this.IsEdgeWovenWire())
                {
                    const string key = "StaticSettings.Facility.IsEdgeFlangeSinglePaperScale";
                    bool result = this.Settings.GetBoolean(key, true);
                    // GC.KeepAlive keeps this joint reachable until the setting has been read. The
                    // same call appears before several returns further down.
                    GC.KeepAlive(this);
                    return result;
                }
                return base.SinglePaperMode;
            }
        }

        /// <summary>
        /// False for the hopper kinds, cardboard rectangular flanges and three-way branches; true
        /// for every other joint.
        /// </summary>
        protected override bool IsReviceChainedItemNormal()
        {
            if (this.IsHopper())
            {
                return false;
            }
            if (this.IsCubeCylinderHopper())
            {
                return false;
            }
            if (this.IsBumpHopper())
            {
                return false;
            }
            if (this.IsCubeCylinderBumpHopper())
            {
                return false;
            }
            if (this.IsCardboardRectHopper())
            {
                return false;
            }
            if (this.IsCardboardRectPolygonHopper())
            {
                return false;
            }
            if (this.IsCardboardRectFlange())
            {
                return false;
            }
            if (this.IsBranch3())
            {
                return false; //フランジと重なるときライン延長しない。
            }
            return true;
        }
        /// <summary>
        /// False for cube-cylinder hoppers, cube-cylinder bump hoppers, cardboard rectangular
        /// polygon hoppers and woven-wire edges; true otherwise.
        /// </summary>
        protected override bool IsReviceConnctType()
        {
            if (this.IsCubeCylinderHopper())
            {
                return false;
            }
            if (this.IsCubeCylinderBumpHopper())
            {
                return false;
            }
            if (IsCardboardRectPolygonHopper())
            {
                return false;
            }
            if(this.IsEdgeWovenWire())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs in two stages. First, a type-specific pass through the base check returns at once
        /// if it is true. Then angle and count checks run per joint kind, tested in order so that
        /// only the first matching branch runs. Each branch returns true when the connect count is
        /// wrong or the angles fall outside its range; anything that passes reaches the final
        /// false.
        /// </summary>
        protected override bool IsKinkChainedItem(params ChainedItem[] arrayItem)
        {
            bool ret = false;

            //基本の処理
            if (arrayItem == null)
            {
                // A null array returns false before any check.
                return false;
            }

            if(IsSeparater2())//仕切二
            {
                // This is the index of the first branch-port item. If none is found, it ends equal
                // to the array length and ret stays false.
                int indexBranch = 0;
                int arrayCount0 = arrayItem.Length;
                for (; indexBranch < arrayCount0; indexBranch++)
                {
                    if (arrayItem[indexBranch].No == (int)MemberID.DuctJointNo.分岐口)
                    {//分岐口
                        break;
                    }
                }

                if (indexBranch < arrayCount0)
                {
                    // Each non-branch item is paired with the branch port and run through the base
                    // check, stopping at the first pair that reports true.
                    for (int indexLine = 0; indexLine < arrayItem.Length; indexLine++)
                    {
                        if (ret)
                            break;
                        if (arrayItem[indexLine].No != (int)MemberID.DuctJointNo.分岐口)
                        {//分岐口以外
                            ChainedItem[] chainedItems = new ChainedItem[2];
                            chainedItems[0] = arrayItem[indexBranch];//分岐口
                            chainedItems[1] = arrayItem[indexLine];//直線
                            ret = base.IsKinkChainedItem(chainedItems);
                        }
                    }
                }
            }
            else if (IsBumpHopper() || IsCubeCylinderBumpHopper())
            {
                // Bump hoppers first take the base result over all items. Only when it is false
                // are the 平行 items tested against the 墜イース items.
                ret = base.IsKinkChainedItem(arrayItem);
                if (ret)
                    return ret;
                for (int indexLine = 0; indexLine < arrayItem.Length; indexLine++)
                {
                    if (arrayItem[indexLine].No == (int)MemberID.DuctJointNo.平行)
                    {//平行
                        int indexDrop = 0;
                        int arrayCount1 = arrayItem.Length;
                        for (; indexDrop < arrayCount1; indexDrop++)
                        {
                            if (ret)
                                break;
                            ChainedItem item = arrayItem[indexDrop];
                            if (item.No == (int)MemberID.DuctJointNo.墜イース)
                            {//墜イース
                                // ret becomes true when a 平行 item's normal is not perpendicular to
                                // a 墜イース item's vector. The inner loop stops at the first such
                                // pair, but the outer loop keeps running with ret already true.
                                ret |= !arrayItem[indexLine].Normal.IsVertical(item.Vector);
                            }
                        }
                    }
                }
            }
            else
            {
                ret = base.IsKinkChainedItem(arrayItem);
            }

            if (ret)
                return ret;

            //基本処理
            if (IsElbow() || IsCircleElbow())
            {
                //エルボとベンド：要素数が2個以外は曲げていない。
                int arrayCount = arrayItem.Length;
                // Elbows and circle elbows need exactly two connects; any other count returns
                // true.
                if (arrayCount != 2)
                {
                    return true;
                }

                //２本のコネクトベクトルの角度を解析。
                PartsAlignmentInfo p0 = this.PartsAlignmentInfo;
                Point normal = p0.Normal;
                Point vector0 = arrayItem[0].Vector;
                Point vector1 = arrayItem[1].Vector;
                // The unsigned rotation from the first vector to the second decides the result.
                // Near 0, 180 or 360 returns true, below 44.999 returns true, and anything else,
                // such as 90, falls through to the final false.
                double rotateAngle = Plane.GetRotateAngle(normal, vector0, vector1);
                double val = System.Math.Abs(rotateAngle);

                if(Angle.IsNear(val,0)||Angle.IsNear(val,360)||Angle.IsNear(val,180)){
                    //曲げていないとする
                    GC.KeepAlive(this);
                    return true;
                }else{
                    if( val < 44.999 ) return true;	//45度以下は箱の接続なので、ビットマップは省く
                }
            }
            else if (IsCircleBranch())//丸分岐
            {
                // A circle branch needs three connects, two of them about 180° apart as the
                // straight run.
                int arrayCount = arrayItem.Length;
                if (arrayCount != 3)
                {
                    return true;
                }
                PartsAlignmentInfo p0 = this.PartsAlignmentInfo;
                Point normal = p0.Normal;
                Point vector0 = arrayItem[0].Vector;
                Point vector1 = arrayItem[1].Vector;
                Point vector2 = arrayItem[2].Vector;

                // The pairs (1,0), (2,0) and (2,1) are tried in turn as the straight run. The
                // angle used is that of the remaining connect against the run; when no pair is
                // near 180°, the method returns true.
                double rotateAngle = Plane.GetRotateAngle(normal, vector1, vector0);
                double angle;
                if (Angle.IsNear(rotateAngle, 180))
                {
                    angle = Plane.GetRotateAngle(normal, vector2, vector0);
                }
                else
                {
                    rotateAngle = Plane.GetRotateAngle(normal, vector2, vector0);
                    if (Angle.IsNear(rotateAngle, 180))//１と3で180度
                    {
                        angle = Plane.GetRotateAngle(normal, vector1, vector0);
                    }
                    else
                    {
                        rotateAngle = Plane.GetRotateAngle(normal, vector2, vector1);
                        if (!Angle.IsNear(rotateAngle, 180))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                        angle = Plane.GetRotateAngle(normal, vector0, vector1);
                    }
                }

                //曲げていればビットマップ表示。
                if (angle != 0)
                {
                    // An exact zero angle returns true. Otherwise the angle after ReviseHalf,
                    // taken unsigned, must reach 29.999 or the method returns true.
                    double revisedAngle = System.Math.Abs(Angle.ReviseHalf(angle));
                    if (revisedAngle < 29.999)
                    {
                        //ビットマップ省く。
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else if (IsBranch())//分岐
            {

                int arrayCount = arrayItem.Length;
                if (arrayCount != 3)
                {
                    return true;
                }
                // For a plain branch, only connect 2 against connect 0 is measured, and connect 1
                // is never checked. An unsigned ReviseHalf result below 29.999 returns true.
                PartsAlignmentInfo p2 = this.PartsAlignmentInfo;
                Point normal = p2.Normal;
                Point vector0 = arrayItem[2].Vector;
                Point vector1 = arrayItem[0].Vector;
                double rotateAngle = Plane.GetRotateAngle(normal, vector0, vector1);
                double revisedAngle = System.Math.Abs(Angle.ReviseHalf(rotateAngle));
                if (revisedAngle < 29.999)
                {
                    //ビットマップ省く。
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else if (IsSeparater())//仕切
            {
                int arrayCount = arrayItem.Length;
                if (arrayCount != 3)
                {
                    return true;
                }
                PartsAlignmentInfo p2 = this.PartsAlignmentInfo;
                Point normal = p2.Normal;
                Point vector0 = arrayItem[2].Vector;
                Point vector1 = arrayItem[0].Vector;
                double rotateAngle = Plane.GetRotateAngle(normal, vector0, vector1);
                // The opening is 180 minus the unsigned rotation. A rotation of 135° gives 45 and
                // 100° gives 80, both inside the accepted 29.999 to 90.001 range; 170° gives 10,
                // which returns true.
                double openAngle0 = 180.0 - System.Math.Abs(rotateAngle);
                if (openAngle0 >= 29.999 && openAngle0 <= 90.001)
                {
                    Point vector3 = arrayItem[1].Vector;
                    rotateAngle = Plane.GetRotateAngle(normal, vector0, vector3);
                    double openAngle1 = 180.0 - System.Math.Abs(rotateAngle);
                    if (openAngle1 >= 29.999 && openAngle1 <= 90.001)
                    {
                        Point vector5 = arrayItem[0].Vector;
                        Point vector6 = arrayItem[1].Vector;
                        bool reverse = false;
                        // Even with both openings in range, the method returns true when connects
                        // 0 and 1 are parallel and point the same way; reverse must be false for
                        // this to count.
                        if (vector5.IsParallel(vector6, ref reverse) && !reverse)
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                    else
                    {
                        //ビットマップ省く。
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else
                {
                    //ビットマップ省く。
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else if (IsSplitter())//分別
            {
                int arrayCount = arrayItem.Length;
                if (arrayCount != 4)
                {
                    return true;
                }
                PartsAlignmentInfo alignment = this.PartsAlignmentInfo;
                Point normal = alignment.Normal;
                Point vector0 = arrayItem[0].Vector;
                Point vector1 = arrayItem[2].Vector;
                // A splitter needs four connects. Connect 0 is measured against connect 2 and then
                // connect 3, and each opening needs the same 29.999 to 90.001 range as the
                // separator.
                double rotateAngle = Plane.GetRotateAngle(normal, vector0, vector1);
                double openAngle0 = 180.0 - System.Math.Abs(rotateAngle);
                if (openAngle0 >= 29.999 && openAngle0 <= 90.001)
                {
                    Point vector3 = arrayItem[3].Vector;
                    rotateAngle = Plane.GetRotateAngle(normal, vector0, vector3);
                    double openAngle1 = 180.0 - System.Math.Abs(rotateAngle);
                    if (openAngle1 >= 29.999 && openAngle1 <= 90.001)
                    {
                        Point yVector = alignment.YVector;
                        // The product of the YVector components of connects 3 and 2 is positive
                        // when both lie on the same side of YVector, and that case returns true.
                        // Opposite sides fall through to false.
                        double product = yVector.ComponentsOfVector(vector3);
                        product *= yVector.ComponentsOfVector(vector1);
                        if (product > 0.0)
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                    else
                    {
                        //ビットマップ省く。
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else
                {
                    //ビットマップ省く。
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else if (IsBumpHopper()) //墜イース
            {
                //墜の毬の部分とダクトがかぶっているときはビットマップを毬との差を調整して表示
                double outWa = 0;
                double outWc = 0;
                double outWd = 0;
                // Only the first flange size of chained items 1 and 2 is used. The method returns
                // true when Data(0) is less than their sum, e.g. flange widths 50 and 60 with
                // Data(0) 100.
                GetFlangeSize(this.get_ChainedItem(1), ref outWa, ref outWc, ref outWd);
                double outWa2 = 0;
                double outWc2 = 0;
                double outWd2 = 0;
                GetFlangeSize(this.get_ChainedItem(2), ref outWa2, ref outWc2, ref outWd2);
                if ((double)this.get_Data(0) < outWa2 + outWa)
                {
                    return true;
                }
            }
            else if (IsCubeCylinderBumpHopper()) //墜イース
            {
                //墜の毬の部分とダクトがかぶっているときはビットマップを毬との差を調整して表示
                double outWa = 0;
                double outWc = 0;
                double outWd = 0;
                // Same flange-width test as the bump hopper branch, applied to cube-cylinder bump
                // hoppers.
                GetFlangeSize(this.get_ChainedItem(1), ref outWa, ref outWc, ref outWd);
                double outWa2 = 0;
                double outWc2 = 0;
                double outWd2 = 0;
                GetFlangeSize(this.get_ChainedItem(2), ref outWa2, ref outWc2, ref outWd2);

                if ((double)this.get_Data(0) < outWa2 + outWa)
                {
                    return true;
                }
            }
            else if (IsCubeCylinderHopper()) //角丸毬
            {
                //要素数が2個以外は曲げていない。
                int arrayCount = arrayItem.Length;
                if (arrayCount != 2)
                {
                    return true;
                }
                // If both ends are rectangular, or both are not, the method returns true; only a
                // mixed pair reaches false.
                byte secondIsRect = (arrayItem[1].Size.IsRectDuctCategory() ? (byte)1 : (byte)0);
                byte firstIsRect = (arrayItem[0].Size.IsRectDuctCategory() ? (byte)1 : (byte)0);
                if (firstIsRect == secondIsRect)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            else if (IsCardboardRectBranch())
            {
                //要素数が3個以外は表示無し
                int arrayCount = arrayItem.Length;
                if (arrayCount != 3)
                {
                    return true;
                }
                // rotateAngle starts at 0. When no pair is near 180°, it stays 0, is not near 90,
                // and the method returns true.
                double rotateAngle = 0.0;
                PartsAlignmentInfo p2 = this.PartsAlignmentInfo;
                Point normal = p2.Normal;
                Point vector0 = arrayItem[0].Vector;
                Point vector1 = arrayItem[1].Vector;
                Point vector2 = arrayItem[2].Vector;
                double checkAngle = Plane.GetRotateAngle(normal, vector1, vector0);
                if (Angle.IsNear(checkAngle, 180.0))
                {
                    rotateAngle = Plane.GetRotateAngle(normal, vector2, vector0);
                }
                else
                {
                    checkAngle = Plane.GetRotateAngle(normal, vector2, vector0);
                    if (Angle.IsNear(checkAngle, 180.0))
                    {
                        rotateAngle = Plane.GetRotateAngle(normal, vector1, vector0);
                    }
                    else
                    {
                        checkAngle = Plane.GetRotateAngle(normal, vector2, vector1);
                        if (Angle.IsNear(checkAngle, 180.0))
                        {
                            rotateAngle = Plane.GetRotateAngle(normal, vector0, vector1);
                        }
                    }
                }
                // The side connect must sit at about 90° to the run, in either direction; any
                // other angle returns true.
                if (!Calc.IsNearValue(System.Math.Abs(rotateAngle), 90.0))
                {
                    return true;
                }
            }
            else if (IsCardboardRectElbow())
            {

                //要素数が2個以外は曲げていない。
                int arrayCount = arrayItem.Length;
                if (arrayCount != 2)
                {
                    return true;
                }

                //２本のコネクトベクトルの角度を解析。
                PartsAlignmentInfo p2 = this.PartsAlignmentInfo;
                Point normal = p2.Normal;
                Point vector0 = arrayItem[0].Vector;
                Point vector1 = arrayItem[1].Vector;
                // A cardboard rectangular elbow passes only when its unsigned bend is about 90°.
                double rotateAngle = System.Math.Abs(Plane.GetRotateAngle(normal, vector0, vector1));
                if (!Calc.IsNearValue(rotateAngle, 90.0))
                {
                    return true;
                }
            }
            else if (IsCardboardRectPolygonHopper())
            {
                // Every path in this branch returns false, whatever the count or duct types.
                int arrayCount = arrayItem.Length;
                if (arrayCount != 2)
                {
                    return false;
                }
                byte secondIsRect = (arrayItem[1].Size.IsRectDuctType() ? (byte)1 : (byte)0);
                byte firstIsRect = (arrayItem[0].Size.IsRectDuctType() ? (byte)1 : (byte)0);
                if (firstIsRect != secondIsRect)
                {
                    return false;
                }
                GC.KeepAlive(this);
                return false;
            }

            // Kinds that no branch matches, and checks that pass, end here with false.
            return false;
        }

    }

}
