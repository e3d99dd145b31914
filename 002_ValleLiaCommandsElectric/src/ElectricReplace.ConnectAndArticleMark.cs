/*
 * Classifies how two drawing segments meet (arc with arc, line with arc, line with line) and reads
 * wiring mark strokes into an ArticleMarkInfo. The IsConnect overloads return a ConnectResult flag
 * set, and their ref forms also report an endpoint gap when competing endpoint pairs were flagged.
 * Each overload without a distance argument forwards to its ref form with a local zero and drops
 * the distance. GetArticleMark records the line type, then either returns early for arc or
 * ellipse-arc marks, or works through each wired primitive: it calls GetArticleMarkPrimitives to
 * claim the crossing mark lines and get a direction, groups those lines into power and earth
 * counts, appends mark positions to the caller's points list, and attaches the nearest replacement
 * text as a subscript. Claimed mark lines are removed from the shared articleMarkPrimitives list,
 * so each mark line counts against at most one wired primitive.
 */
using System.Collections.Generic;
using ValleLia.Primitives;
using ValleLia.Tools;
using Calc = ValleLia.Math.Calc;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Electric
{
	public partial class ElectricReplace : ElectricCommand
	{
        #region 接続判定

	    /// <summary>
	    /// 弧と弧の接続判定
	    /// </summary>
	    private ConnectResult IsConnect(Math.Arc arc1, Math.Arc arc2, ref double distance)
		{
			ConnectResult result = ConnectResult.None;


			//点-端点の接続か見る
			if (arc2.IsOnLineXY(arc1.S))
			{
			    // Plain assignment is correct here because this is the first flag that can be set;
			    // every later check ORs into result.
			    result = ConnectResult.StartToOnline;
			}
			//弧が接しているかを見る
			bool isOutsideContact = false;
			// Arcs count as touching when their centres coincide with equal radii (same circle) or
			// when the centre distance equals the sum of the radii. Example: radii 3 and 4 with
			// centres 7 apart.
			// When this holds, all four endpoint pairs below are entered even if the endpoints are
			// far apart.
			double distanceSub = arc1.Center.DistanceXY(arc2.Center);
			if ((Calc.IsNearZero(distanceSub) && Calc.IsNearValue(arc1.Radius, arc2.Radius)) || Calc.IsNearValue(distanceSub, arc1.Radius + arc2.Radius))
			{
				isOutsideContact = true;
			}

			//始点と始点
			var distance1 = 0.0;
			// Each of the four endpoint-pair blocks sets its pair flag. It then adds IsConnect
			// when the two points coincide in XY, or IsExtension when the block was entered only
			// because isOutsideContact is true.
			if ((arc1.S.IsNearXY(arc2.S)) || isOutsideContact)
			{
				result = result | ConnectResult.StartToStart;
			    if(arc1.S.IsNearXY(arc2.S))
                    result = result | ConnectResult.IsConnect;
			    else 
                    result = result | ConnectResult.IsExtension;

                //点-点の接続距離
				distance1 = arc1.S.DistanceXY(arc2.S); 

				//平行判定
				Point vecArc1 = Point.Cross(arc1.Normal, (arc1.S - arc1.Center));
				// The tangent at an endpoint is the arc normal crossed with the radius vector.
				// Unit tangents with a valvavan of +1 or -1 mean the directions are parallel or
				// anti-parallel there.
				Point vecNor1 = vecArc1.UnitVector();
				// The tangent of arc2 is built the same way, at arc2's start. distance1 keeps this
				// pair's gap for the tie-break at the end of the method.
				Point vecArc2 = Point.Cross(arc2.Normal, (arc2.S - arc2.Center));
				Point vecNor2 = vecArc2.UnitVector();
				// IsParallel is one shared bit, so it is set if any examined endpoint pair has
				// parallel tangents; it does not record which pair that was.
				var crossZ = Point.Valvavan(vecNor1, vecNor2);
				if (Calc.IsNearValue(System.Math.Abs(crossZ), 1.0))
					result = result | ConnectResult.IsParallel;
			}

			//始点と終点
			var distance2 = 0.0;
			// Same pattern for arc1's start against arc2's end; distance2 feeds the tie-break
			// below.
			if (arc1.S.IsNearXY(arc2.E) || isOutsideContact)
			{
				result = result | ConnectResult.StartToEnd;

			    if (arc1.S.IsNearXY(arc2.E))
			        result = result | ConnectResult.IsConnect;
			    else
			        result = result | ConnectResult.IsExtension;

                //点-点の接続距離
                distance2 = arc1.S.DistanceXY(arc2.E); 

				//平行判定
				Point vecArc1 = Point.Cross(arc1.Normal, (arc1.S - arc1.Center));
				Point vecNor1 = vecArc1.UnitVector();
				// arc2's tangent is taken at its end point, matching the pair under test.
				Point vecArc2 = Point.Cross(arc2.Normal, (arc2.E - arc2.Center));
				Point vecNor2 = vecArc2.UnitVector();
				var crossZ = Point.Valvavan(vecNor1, vecNor2);
				if (Calc.IsNearValue(System.Math.Abs(crossZ), 1.0))
					result = result | ConnectResult.IsParallel;
			}

			//点-端点の接続か見る
			if (arc2.IsOnLineXY(arc1.E))
			{
				// EndToOnline is ORed in, so it can be set together with StartToOnline when both
				// ends of arc1 lie on arc2.
				result = result | ConnectResult.EndToOnline;
			}

			//終点と始点
			var distance4 = 0.0;
			// arc1's end against arc2's start; distance4 feeds the tie-break.
			if (arc1.E.IsNearXY(arc2.S) || isOutsideContact)
			{
				result = result | ConnectResult.EndToStart;

			    if (arc1.E.IsNearXY(arc2.S))
			        result = result | ConnectResult.IsConnect;
			    else
			        result = result | ConnectResult.IsExtension;

                //点-点の接続距離
                distance4 = arc1.E.DistanceXY(arc2.S); 

				//平行判定
				Point vecArc1 = Point.Cross(arc1.Normal, (arc1.E - arc1.Center));
				Point vecNor1 = vecArc1.UnitVector();
				Point vecArc2 = Point.Cross(arc2.Normal, (arc2.S - arc2.Center));
				Point vecNor2 = vecArc2.UnitVector();
				var crossZ = Point.Valvavan(vecNor1, vecNor2);
				if (Calc.IsNearValue(System.Math.Abs(crossZ), 1.0))
					result = result | ConnectResult.IsParallel;
			}

			//終点と終点
			var distance5 = 0.0;
			// arc1's end against arc2's end; distance5 feeds the tie-break.
			if (arc1.E.IsNearXY(arc2.E) || isOutsideContact)
			{
			    result = result | ConnectResult.EndToEnd;

			    if (arc1.E.IsNearXY(arc2.E))
			        result = result | ConnectResult.IsConnect;
			    else
			        result = result | ConnectResult.IsExtension;

                //点-点の接続距離
                distance5 = arc1.E.DistanceXY(arc2.E);
				
				//平行判定
				Point vecArc1 = Point.Cross(arc1.Normal, (arc1.E - arc1.Center));
				Point vecNor1 = vecArc1.UnitVector();
				Point vecArc2 = Point.Cross(arc2.Normal, (arc2.E - arc2.Center));
				Point vecNor2 = vecArc2.UnitVector();
				var crossZ = Point.Valvavan(vecNor1, vecNor2);
				if (Calc.IsNearValue(System.Math.Abs(crossZ), 1.0))
					result = result | ConnectResult.IsParallel;
			}

		    //2つの接している接続が存在した場合は、近い情報のみ残す
			if ((result & ConnectResult.StartToStart) == ConnectResult.StartToStart && 
                (result & ConnectResult.StartToEnd) == ConnectResult.StartToEnd    && 
                (result & ConnectResult.EndToStart) == ConnectResult.EndToStart    && 
                (result & ConnectResult.EndToEnd) == ConnectResult.EndToEnd)            
            {
                // The tie-break runs only when all four pair flags are set. The four gaps are
                // sorted to find the smallest, and the flag of the pair that shares neither
                // endpoint with the closest pair is cleared. Only that one flag goes, so three
                // pair flags remain.
                var distanceList = new List<double>();
                distanceList.Add(distance1);
                distanceList.Add(distance2);
                distanceList.Add(distance4);
                distanceList.Add(distance5);      
                distanceList.Sort();     

                var min = distanceList[0];
                // distance is written only in this branch. When fewer than four pair flags are
                // set, the caller's distance keeps the value it was passed with.
                distance = min;

                // Exact equality works because min is one of these same four values; on a tie the
                // earlier branch wins. Example: gaps 2, 5, 7 and 3 sort to 2, which equals
                // distance1, so EndToEnd is cleared.
                if (min == distance1)
                    result =  result & ~ConnectResult.EndToEnd;
                else if (min == distance2)
                    result =  result & ~ConnectResult.EndToStart;
                else if (min == distance4)
                    result =  result & ~ConnectResult.StartToEnd;
                else if (min == distance5)
                    result =  result & ~ConnectResult.StartToStart;
            }

			return result;
		}

        /// <summary>
        /// 弧と弧の接続判定
        /// </summary>
        private ConnectResult IsConnect(Math.Arc arc1, Math.Arc arc2)
        {
            // Convenience overload for callers that need only the flags; the computed distance is
            // discarded.
            var distance = 0.0;
            return IsConnect(arc1, arc2, ref distance);
        }

        /// <summary>
        /// 直線と弧の接続判定
        /// </summary>
        private ConnectResult IsConnect(Math.Line line1, Math.Arc arc2, ref double distance)
        {
            var result = ConnectResult.None;
            // Unlike the arc–arc version, distance is reset to 0 first, so it stays 0 when neither
            // pair-collision block below assigns it.
            distance = 0;


            //点-端点の接続か見る
            if (arc2.IsOnLineXY(line1.S, ErrorRange))
            {
                // All tests in this overload pass ErrorRange as the tolerance, except the parallel
                // checks for the start–start, end–start and end–end pairs, which use the default
                // tolerance.
                result = ConnectResult.StartToOnline;
            }            

            //始点と始点
            var distance1 = 0.0;
            // Unlike the arc–arc case, a pair block is entered only when the points coincide
            // within ErrorRange, so IsConnect is always added with it and IsExtension never is.
            if(line1.S.IsNearXY(arc2.S, ErrorRange))
            {
                result = result | ConnectResult.StartToStart;

                //点-点の接続距離
                distance1 = line1.S.DistanceXY(arc2.S);

                //平行判定
                var vecArc2 = Point.Cross(arc2.Normal, (arc2.S - arc2.Center));
                var vecNor2 = vecArc2.UnitVector();
                // line1.Vector is used as it stands in the valvavan product against a unit tangent. The
                // ±1 test therefore holds only if that vector is already of unit length.
                var crossZ = Point.Valvavan(line1.Vector, vecNor2);
                if (Calc.IsNearValue(System.Math.Abs(crossZ), 1.0))
                    result = result | ConnectResult.IsParallel;

                result = result | ConnectResult.IsConnect;
            }

            //始点と終点
            var distance2 = 0.0;
            if (line1.S.IsNearXY(arc2.E, ErrorRange))
            {
                result = result | ConnectResult.StartToEnd;

                //点-点の接続距離
                distance2 = line1.S.DistanceXY(arc2.E); 

                //平行判定
                var vecArc2 = Point.Cross(arc2.Normal, (arc2.E - arc2.Center));
                var vecNor2 = vecArc2.UnitVector();
                var crossZ = Point.Valvavan(line1.Vector, vecNor2);
                if (Calc.IsNearValue(System.Math.Abs(crossZ), 1.0, ErrorRange))
                    result = result | ConnectResult.IsParallel;

                result = result | ConnectResult.IsConnect;
            }

            // When line1's start coincides with both ends of arc2, distance becomes the smaller of
            // the two gaps.
            if ((result & ConnectResult.StartToStart) == ConnectResult.StartToStart && 
                (result & ConnectResult.StartToEnd)   == ConnectResult.StartToEnd)
            {
                if (distance1 > distance2)
                    result = result & ~(ConnectResult.StartToStart & ConnectResult.EndToStart);
                else
                    result = result & ~(ConnectResult.StartToEnd & ConnectResult.EndToEnd);

                distance = System.Math.Min(distance1, distance2);
            }
            

            //点-端点の接続か見る
            if (arc2.IsOnLineXY(line1.E, ErrorRange))
            {
                result = result | ConnectResult.EndToOnline;
            }

            //終点と始点
            var distance4 = 0.0;
            if (line1.E.IsNearXY(arc2.S,ErrorRange))
            {
                result = result | ConnectResult.EndToStart;

                //点-点の接続距離
                distance4 = line1.E.DistanceXY(arc2.S); 

                //平行判定
                var vecArc2 = Point.Cross(arc2.Normal, (arc2.S - arc2.Center));
                var vecNor2 = vecArc2.UnitVector();
                var crossZ = Point.Valvavan(line1.Vector, vecNor2);
                if (Calc.IsNearValue(System.Math.Abs(crossZ), 1.0))
                    result = result | ConnectResult.IsParallel;

                result = result | ConnectResult.IsConnect;
            }

            //終点と終点
            var distance5 = 0.0;
            if (line1.E.IsNearXY(arc2.E,ErrorRange))
            {
                result = result | ConnectResult.EndToEnd;

                //点-点の接続距離
                distance5 = line1.E.DistanceXY(arc2.E);
                
                //平行判定
                var vecArc2 = Point.Cross(arc2.Normal, (arc2.E - arc2.Center));
                var vecNor2 = vecArc2.UnitVector();
                var crossZ = Point.Valvavan(line1.Vector, vecNor2);
                if (Calc.IsNearValue(System.Math.Abs(crossZ), 1.0))
                    result = result | ConnectResult.IsParallel;

                result = result | ConnectResult.IsConnect;
            }

            // Same for line1's end. If both blocks run, this later Min overwrites the distance set
            // on the start side.
            if ((result & ConnectResult.EndToStart) == ConnectResult.EndToStart &&
                (result & ConnectResult.EndToEnd) == ConnectResult.EndToEnd)
            {
                if (distance4 > distance5)
                    result = result & ~(ConnectResult.StartToStart & ConnectResult.EndToStart);
                else
                    result = result & ~(ConnectResult.StartToEnd & ConnectResult.EndToEnd);

                distance = System.Math.Min(distance4, distance5);
            }
            
            //直線と弧の交点を調べる
            var crosses = arc2.GetCrossPoint(line1.S, line1.E);
            if (crosses.Count > 0)
            {
                foreach (Point cross in crosses)
                {
                    if (line1.IsOnLineXY(cross, ErrorRange))
                    {
                        result = result | ConnectResult.OnlineToOnline;
                        break;                        
                    }
                }
            }

            //始点－端点の接続か見る
            if (line1.IsOnLineXY(arc2.S, ErrorRange))
            {
                // OnlineToStart and OnlineToEnd mean an arc endpoint lies on line1, the reverse of
                // StartToOnline and EndToOnline above.
                result = result | ConnectResult.OnlineToStart;
            }

            //終点－端点の接続か見る
            if (line1.IsOnLineXY(arc2.E, ErrorRange))
            {
                result = result | ConnectResult.OnlineToEnd;
            }

            return result;
        }

        /// <summary>
        /// 直線と弧の接続判定
        /// </summary>
        private ConnectResult IsConnect(Math.Line line1, Math.Arc arc2)
        {
            // Flags-only overload; the distance is discarded.
            var distance = 0.0;
            return IsConnect(line1, arc2, ref distance);
        }


        /// <summary>
        /// 直線と直線の接続判定
        /// </summary>
        private ConnectResult IsConnect(Math.Line line1, Math.Line line2, ref double distance)
        {
            var result = ConnectResult.None;

            // distance is reset so it is defined even when neither pair-collision block below
            // runs.
            distance = 0;
            
            //点-端点の接続か見る
            if (line2.IsOnLineXY(line1.S))
            {
                result = ConnectResult.StartToOnline;
            }
     

            //始点と始点
            var distance1 = 0.0;
            // Besides coincidence, the pair is entered whenever line2.S lies behind line1.S along
            // line1's direction, i.e. the valvavan product is positive. As a result this flag is set
            // for many layouts where the lines do not meet. IsConnect or IsExtension is added only
            // on coincidence or when the point is collinear.
            if (line1.S.IsNearXY(line2.S) || Point.Valvavan(line1.S - line2.S, line1.Vector) > 0)
            {
                result = result | ConnectResult.StartToStart;

                //点-点の接続距離
                distance1 = line1.S.DistanceXY(line2.S); 

                //平行判定
                var vecLine2 = line2.Vector;
                // line2.Vector is used as it stands, so this ±1 test holds only for unit-length
                // vectors.
                var crossZ = Point.Valvavan(line1.Vector, vecLine2);
                if (Calc.IsNearValue(System.Math.Abs(crossZ), 1.0))
                    result = result | ConnectResult.IsParallel;

                // The pair flag can come from the half-plane test alone. IsConnect needs the
                // points to coincide, and IsExtension needs line1.DistanceXY to line2.S to be near
                // zero; otherwise only the pair flag remains.
                if (line1.S.IsNearXY(line2.S))
                    result = result | ConnectResult.IsConnect;
                else if (Calc.IsNearZero(line1.DistanceXY(line2.S)))
                    result = result | ConnectResult.IsExtension;
            }

            //始点と終点
            var distance2 = 0.0;
            // Same half-plane test, using line2's end point.
            if (line1.S.IsNearXY(line2.E) || Point.Valvavan(line1.S - line2.E, line1.Vector) > 0)
            {
                result = result | ConnectResult.StartToEnd;

                //点-点の接続距離
                distance2 = line1.S.DistanceXY(line2.E); 

                //平行判定
                var vecLine2 = line2.Vector;
                var crossZ = Point.Valvavan(line1.Vector, vecLine2);
                if (Calc.IsNearValue(System.Math.Abs(crossZ), 1.0))
                    result = result | ConnectResult.IsParallel;

                if (line1.S.IsNearXY(line2.E))
                    result = result | ConnectResult.IsConnect;
                else if (Calc.IsNearZero(line1.DistanceXY(line2.E)))
                    result = result | ConnectResult.IsExtension;
            }


            // When both start-side pairs are flagged, distance is the smaller gap. Example:
            // distance1 = 4 and distance2 = 1.5 give 1.5.
            if ((result & ConnectResult.StartToStart) == ConnectResult.StartToStart && 
                (result & ConnectResult.StartToEnd)   == ConnectResult.StartToEnd)
            {
                if (distance1 > distance2)
                    result = result & ~(ConnectResult.StartToStart & ConnectResult.EndToStart);
                else
                    result = result & ~(ConnectResult.StartToEnd & ConnectResult.EndToEnd);

                distance = System.Math.Min(distance1, distance2);
            }
            
            //点-端点の接続か見る
            if (line2.IsOnLineXY(line1.E))
            {
                result = result | ConnectResult.EndToOnline;
            }

            //終点と始点
            var distance4 = 0.0;
            // The end-side tests flip the operand order: here line2's point minus line1.E, so a
            // positive valvavan means the point lies ahead of line1's end.
            if (line1.E.IsNearXY(line2.S) || Point.Valvavan(line2.S - line1.E, line1.Vector) > 0)
            {
                result = result | ConnectResult.EndToStart;

                //点-点の接続距離
                distance4 = line1.E.DistanceXY(line2.S); 

                //平行判定
                var vecLine2 = line2.Vector;
                var crossZ = Point.Valvavan(line1.Vector, vecLine2);
                if (Calc.IsNearValue(System.Math.Abs(crossZ), 1.0))
                    result = result | ConnectResult.IsParallel;

                if (line1.E.IsNearXY(line2.S))
                    result = result | ConnectResult.IsConnect;
                else if (Calc.IsNearZero(line1.DistanceXY(line2.S)))
                    result = result | ConnectResult.IsExtension;
            }

            //終点と終点
            var distance5 = 0.0;
            if (line1.E.IsNearXY(line2.E) || Point.Valvavan(line2.E - line1.E, line1.Vector) > 0)
            {
                result = result | ConnectResult.EndToEnd;

                //点-点の接続距離
                distance5 = line1.E.DistanceXY(line2.E); 

                //平行判定
                var vecLine2 = line2.Vector;
                var crossZ = Point.Valvavan(line1.Vector, vecLine2);
                if (Calc.IsNearValue(System.Math.Abs(crossZ), 1.0))
                    result = result | ConnectResult.IsParallel;

                if (line1.E.IsNearXY(line2.E))
                    result = result | ConnectResult.IsConnect;
                else if (Calc.IsNearZero(line1.DistanceXY(line2.E)))
                    result = result | ConnectResult.IsExtension;
            }

            // End-side counterpart; if both blocks run, this Min overwrites the start-side
            // distance.
            if ((result & ConnectResult.EndToStart) == ConnectResult.EndToStart &&
                (result & ConnectResult.EndToEnd)   == ConnectResult.EndToEnd)
            {
                if (distance4 > distance5)
                    result = result & ~(ConnectResult.StartToStart & ConnectResult.EndToStart);
                else
                    result = result & ~(ConnectResult.StartToEnd & ConnectResult.EndToEnd);

                distance = System.Math.Min(distance4, distance5);
            }
            
            //直線と直線の交点を調べる
            var  cross = new Point();
            // GetCrossPointXY fills cross and reports whether a crossing exists. OnlineToOnline
            // also requires the point to lie on line1.
            if (line2.GetCrossPointXY(line1.S,line1.E,ref cross))
            {
                if (line1.IsOnLineXY(cross))
                {
                    result = result | ConnectResult.OnlineToOnline;
                }
            }

            //始点－端点の接続か見る
            if (line1.IsOnLineXY(line2.S))
            {
                result = result | ConnectResult.OnlineToStart;
            }

            //終点－端点の接続か見る
            if (line1.IsOnLineXY(line2.E))
            {
                result = result | ConnectResult.OnlineToEnd;
            }

            return result;
        }

        /// <summary>
        /// 直線と直線の接続判定
        /// </summary>
        private ConnectResult IsConnect(Math.Line line1, Math.Line line2)
        {
            // Flags-only overload; the distance is discarded.
            var distance = 0.0;
            return IsConnect(line1, line2, ref distance);
        }
        #endregion

        #region 配管

	    /// <summary>
	    /// points is both an output and an accumulator: positions are appended to it, and the
	    /// subscript step walks every entry present so far, including those added for earlier wired
	    /// primitives. articleMarkPrimitives is consumed, because claimed mark lines are removed
	    /// from it.
	    /// </summary>
	    private ArticleMarkInfo GetArticleMark(PrimitiveList wiredPrimitiveLists, List<Primitive> articleMarkPrimitives,
	        List<GroupingEntities> replacementTextGroupingEntitiesList, List<ArticleMarkItem> points, bool isLaceway)
	    {
	        // prevDistance holds the spacing between the first two adjacent lines of the same kind
	        // in a run. It is reset for each wired primitive that has mark lines.
	        double prevDistance;
	        // startLength and endLength bound the current cluster along middle. Index 0 of each
	        // line list reinitializes them.
	        double startLength = 0;
	        double endLength = 0;

	        var ret = new ArticleMarkInfo(0);
            
            //先ずは配管配線のラインパターンを取得する
            short lineType = 1;
            // With no wired primitives, the line type falls back to 1.
            if (wiredPrimitiveLists.Count > 0)
                 lineType = wiredPrimitiveLists[0].GetPenPattern(); //線種

	        // isLaceway lifts ConstructionID above the 16-bit range. Example: pen pattern 3
	        // becomes 3 + 65536 = 65539.
	        ret.ConstructionID = (uint)lineType;
	        if (isLaceway)
	            ret.ConstructionID += 65536;
            

            //源線が存在する場合、配管記号を調べる 
            if (articleMarkPrimitives != null && articleMarkPrimitives.Count > 0)
	        {
                //要素指定する配管であるかを調べる
	            foreach (var articleMarkPrimitive in articleMarkPrimitives)
	            {
                    //カンパチ配管の指示
	                if (typeof(Arc).IsInstanceOfType(articleMarkPrimitive))
                    {
                        // Arc marks set EmptyPlumbing and add their centres as positions. Every
                        // arc and ellipse arc in the list is collected before the early return
                        // below.
                        var arc = (Arc)articleMarkPrimitive;
                        ret.EmptyPlumbing = true;
                        points.Add(new ArticleMarkItem(arc.Shape.Center));
                    }
	                else if (typeof(EllipseArc).IsInstanceOfType(articleMarkPrimitive)) //エレベーター配管
                    {
                        var ellipseArc = (EllipseArc)articleMarkPrimitive;
                        ret.EmptyPlumbing = true;
                        // Ellipse arcs also set both line-count arrays to empty.
                        ret.PowerLines = new short[0];
                        ret.EarthLines = new short[0];
                        points.Add(new ArticleMarkItem(ellipseArc.Shape.Center));
                    }
	            }

	            //指定する配管が存在すれば抜ける
	            if (ret.EmptyPlumbing)
	                return ret;

	            // isSet lets only the first wired primitive that has mark lines supply PowerLines
	            // and EarthLines. Later primitives add only positions and subscripts.
	            var isSet = false;
	            //配管配線単位で配管記号の存在を調べる
	            foreach (var wiredPrimitive in wiredPrimitiveLists)
	            {
	                var middle = new Point();
	                
                    //~8AWGと8AWG~の配線では記号が２つになるので
                    //その関連する記号群を取得する
	                var articleLines = new List<Primitive>();
	                // Moves the mark lines that cross this wired primitive into articleLines and
	                // sets middle to the wire direction at the crossing. When nothing is claimed,
	                // this primitive is skipped.
	                GetArticleMarkPrimitives(wiredPrimitive, articleMarkPrimitives, articleLines, ref middle);
                    if (articleLines.Count > 0)
	                {
                        // middle is made a unit XY vector and given a fixed sign, so the lines are
                        // ordered the same way however the wire was drawn. If its angle to the Y
                        // axis is under 5, it is turned to non-negative Y; otherwise it is turned
                        // to non-negative X.
                        middle = middle.UnitVectorXY();
	                    var baseVector = Point.YVector;
	                    if (middle.AngleXY(baseVector) < 5)
	                    {
	                        if (middle.Y < 0)
	                            middle *= -1;
	                    }
	                    else
	                    {
	                        if (middle.X < 0)
	                            middle *= -1;
	                    }

	                    var middleY = middle;
                        // middleY is middle rotated 90 about Z. Together they form the local axes
                        // for the earth test and for the subscript alignment.
                        middleY.RotateZ(90);
                        
                        var basePoint = new Point();
                        var lineList = new List<ArticleMarkLine>();
                        foreach (var articleLine in articleLines)
                        {
                            var articleMarkLine = new ArticleMarkLine();
	                        // The cast holds because GetArticleMarkPrimitives adds only Line
	                        // primitives.
	                        articleMarkLine.Line = (Line)articleLine;
                            articleMarkLine.SetEarth(middle, middleY);

                            // The first line's midpoint is the origin, and each Length is the
                            // projection of a midpoint offset onto middle. Example: midpoints 0.4
                            // and 1.2 further along middle than the first give Lengths 0.4 and
                            // 1.2.
                            if (lineList.Count == 0)
                            {
                                basePoint = articleMarkLine.Line.Shape.Middle;
                                articleMarkLine.Length = 0;
                            }
                            else
                            {
                                var vec = articleMarkLine.Line.Shape.Middle - basePoint;
                                articleMarkLine.Length = vec.ComponentsOfVector(middle);
                            }
                           
		                    lineList.Add(articleMarkLine);
                        }
                        
                        // Sorted by ArticleMarkLine's own comparison; the grouping loop below
                        // walks lineList in this order.
                        lineList.Sort();
                        prevDistance = 0;
                        var lines = new List<short>();
                        var earth = new List<short>();
                        var powerCount = 0;
                        var earthCount = 0;
                        // The lines are split in two ways. A Length more than ArticleMarkRange
                        // past the cluster start begins a new mark cluster and emits a position.
                        // Within a cluster, a same-kind gap larger than 1.1 times the first
                        // same-kind spacing closes one group of power and earth counts.
                        for (var index = 0; index < lineList.Count; index++)
	                    {
                            var articleMarkLine = lineList[index];
	                        if (index == 0)
                            {
                                // Index 0 opens the first cluster, and basePoint switches from the
                                // first line's midpoint to this line's CenterPoint.
                                startLength = articleMarkLine.Length;
                                basePoint = articleMarkLine.CenterPoint;
                                endLength = articleMarkLine.Length;
                                if (articleMarkLine.Earth)
                                    earthCount++;
                                else
                                    powerCount++;
                            }
                            else if (articleMarkLine.Length - startLength > ArticleMarkRange)
                            {
                                // The emitted position is basePoint moved half the cluster span
                                // along middle. Example: startLength 0 and endLength 2 place it 1
                                // unit along middle. This branch does not change the counts.
                                points.Add(new ArticleMarkItem(
                                    basePoint + middle * (endLength - startLength) * 0.5));
                                startLength = articleMarkLine.Length;
                                basePoint = articleMarkLine.CenterPoint;
                                endLength = articleMarkLine.Length;
                            }
                            else
                            {
                                var prevLine = lineList[index - 1];
                                // Example: a first same-kind spacing of 1.0 sets prevDistance; a
                                // later gap of 1.2 exceeds 1.1, so the current counts are pushed
                                // as one group and counting restarts with this line. endLength is
                                // not advanced on this path.
                                if (!isSet &&
                                    prevDistance != 0 &&
                                    prevLine.Earth == articleMarkLine.Earth &&
                                    articleMarkLine.Length - prevLine.Length > prevDistance * 1.1)
                                {
                                    if (powerCount != 0)
                                        lines.Add((short)powerCount);
                                    if (earthCount != 0)
                                        earth.Add((short)earthCount);
                                    powerCount = 0;
                                    earthCount = 0;
                                    if (articleMarkLine.Earth)
                                        earthCount = 1;
                                    else
                                        powerCount = 1;
                                    continue;
                                }

                                // prevDistance is taken once, from the first adjacent pair of the
                                // same kind.
                                if (prevDistance == 0 &&
                                    prevLine.Earth == articleMarkLine.Earth)
                                    prevDistance = articleMarkLine.Length - prevLine.Length;
     
                                endLength = articleMarkLine.Length;
                                // Once isSet is true, lines are no longer counted, because ret
                                // would not store their totals anyway.
                                if (!isSet)
                                {
                                    if (articleMarkLine.Earth)
                                        earthCount++;
                                    else
                                        powerCount++;
                                }
                            }
	                    }

                        // Flushes the last open group, then emits the position of the final
                        // cluster.
                        if (powerCount != 0)
                            lines.Add((short)powerCount);
                        if (earthCount != 0)
                            earth.Add((short)earthCount);

                        points.Add(new ArticleMarkItem(basePoint + middle*(endLength - startLength)*0.5));
                        
                        if(!isSet)
                        {
                            ret.PowerLines = lines.ToArray();
                            ret.EarthLines = earth.ToArray();
                            isSet = true;
                        }

                        // With no replacement texts, only the subscript step is skipped and the
                        // loop moves on to the next wired primitive.
                        if (replacementTextGroupingEntitiesList == null || replacementTextGroupingEntitiesList.Count <= 0)
                            continue;

                        // For each position, the nearest replacement-text group is found by XY
                        // distance from its BasePoint and used only when it is closer than
                        // ArticleMarkRange. ret.Subscript keeps the text from the last matched
                        // position. The item's alignment gets the offset split into components
                        // along middle and middleY.
                        foreach (var articleMarkItem in points)
                        {
                            var position = articleMarkItem.Position;
                            var smallest = new Point();
                            GroupingEntities target = null;
                            double distanceXY = 0;
                            foreach (var replacementTextGroupingEntities in replacementTextGroupingEntitiesList)
                            {

                                var distance = replacementTextGroupingEntities.BasePoint - position;
                                var d = distance.LengthXY();
                                // target == null makes the first group the starting candidate.
                                // Later groups replace it only when strictly nearer, so a tie
                                // keeps the earlier group.
                                if (target == null || d < distanceXY)
                                {
                                    target = replacementTextGroupingEntities;
                                    distanceXY = d;
                                    smallest = distance;
                                }
                            }
                            if (target == null || distanceXY >= ArticleMarkRange)
                            {
                                continue;
                            }

                            ret.Subscript = target.SymbolReplacementText;
                            articleMarkItem.SetSubscriptAlignment(smallest.ComponentsOfVector(middle), smallest.ComponentsOfVector(middleY));
                        }
	                    
	                }
	            }
	        }

	        return ret;
	    }

        /// <summary>
        /// Picks from articleMarkPrimitives the Line marks that cross wiredPrimitive, moves each
        /// into articleLines, and writes the wire direction at the crossing into baseVector. A
        /// wired primitive that is neither a Line nor an Arc leaves both lists and baseVector
        /// unchanged.
        /// </summary>
        private void GetArticleMarkPrimitives(Primitive wiredPrimitive, List<Primitive> articleMarkPrimitives, List<Primitive> articleLines, ref Point baseVector)
        {
            //~8AWGと8AWG~の配線では記号が２つになるので
            //その関連する記号群を取得する

            if (typeof(Line).IsInstanceOfType(wiredPrimitive))
            {
                var line = (Line)wiredPrimitive;
                for (var index = 0; index < articleMarkPrimitives.Count; index++)
                {
                    if (!typeof (Line).IsInstanceOfType(articleMarkPrimitives[index])) 
                        continue;

                    var markLine = (Line)articleMarkPrimitives[index];
                    var cross = new Point();
                    // A mark line qualifies only if its crossing with the wire lies on both
                    // segments.
                    if (!line.Shape.GetCrossPointXY(markLine.Shape.S, markLine.Shape.E, ref cross) ||
                        !(line.Shape.IsOnLineXY(cross) && markLine.Shape.IsOnLineXY(cross)))
                        continue;
                    
                    // A crossing at either end of the mark line is rejected, so a stroke that only
                    // touches the wire is skipped. This end test uses IsNear rather than the XY
                    // variant.
                    if (markLine.Shape.S.IsNear(cross) || markLine.Shape.E.IsNear(cross))
                        continue;

                    articleLines.Add(articleMarkPrimitives[index]);
                    // index-- after RemoveAt stops the loop from skipping the element that moves
                    // into this slot.
                    articleMarkPrimitives.RemoveAt(index);
                    index--;
                    // Every accepted line sets baseVector to the same unit direction of the wire
                    // line.
                    baseVector = line.Shape.Vector.UnitVectorXY();


                }
            }
            else if (typeof(Arc).IsInstanceOfType(wiredPrimitive))
            {
                var arc = (Arc)wiredPrimitive;
                for (var index = 0; index < articleMarkPrimitives.Count; index++)
                {
                    if (!typeof(Line).IsInstanceOfType(articleMarkPrimitives[index]))
                        continue;

                    var markLine = (Line)articleMarkPrimitives[index];
                    // Only the mark segment is checked for containing the crossing. The first
                    // crossing that lies on it claims the line, and break moves on to the next
                    // mark.
                    var crossEnumerable = arc.Shape.GetCrossPointXY(markLine.Shape.S, markLine.Shape.E);
                    foreach (Point crosses in crossEnumerable)
                    {
                        var cross = crosses;
                        if (!markLine.Shape.IsOnLineXY(cross))
                            continue;

                        articleLines.Add(articleMarkPrimitives[index]);
                        articleMarkPrimitives.RemoveAt(index);
                        index--;

                        // The radius vector to the crossing, rotated 90 about Z, gives the arc's
                        // tangent direction there. It is not normalized here; GetArticleMark
                        // normalizes it.
                        var middleVector = cross - arc.Shape.Center;
                        baseVector = middleVector;
                        baseVector.RotateZ(90);

                        break;
                    }
                }
            }
        }

		#endregion
	}
}
