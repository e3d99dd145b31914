/*
 * Finds where a route information text's lead line meets the outline of a linked route entity as
 * that entity appears on a drawing surface. Each per-shape method builds an outline in model
 * coordinates from the entity's connectors or frame shape: two edges, four corners or a circle. It
 * shifts that outline by GetExternalBasePoint, maps it into drawing coordinates with
 * TransformMatrix, and passes it with the lead line to a crossing helper. The lead line runs from
 * the linked base point toward GetLeadLineNoArrowPoint. The line and rectangle helpers intersect
 * in the drawing's XY plane and map their results back through TransformReverseMatrix. When no
 * crossing qualifies, they fall back to the base point in model coordinates.
 */
using System;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 配管系路線情報文字列エンティティ
	/// </summary>
	public partial class RouteInfomationText : CommonEntity, IMove, IRotate, IScale, IReverse,ICreatePrimitiveList,
		IModifyOnAxis, IModifyPoint, IModifyAngle, IDeleteRange, ICopyToClipboard,IBaseFloorName,ILinkExternalEntity,
		IAddPoint,
		IDeletePoint
		
	{
		#region 引き出し線(四角ダクト専用)

        /// <summary>
        /// 引き出し線の点列(四角ダクトエンティティ専用)
        /// </summary>
        /// <param name="drawingSurface">発行元図面クラス</param>
        /// <returns>指定された状態に基づく引き出し基準点列</returns>
        protected PointArray GetLeadLinePoint_RectDuct(Entity ent, IDrawingSurface drawingSurface)
        {
            // Uses connectors 1 and 2 when both have a Size, otherwise an IFrameRoute; if ent is
            // neither, the array is returned empty.
            var points = new PointArray();

			// The drawing's Z axis mapped into model space, i.e. the viewing direction, which
			// decides which pair of duct faces shows as outline edges.
			var vector = Point.ZVector * drawingSurface.TransformReverseMatrix;
			// Both lead line ends are taken into drawing coordinates so that crossings can be
			// computed in the drawing's XY plane.
			var basePoint = GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID) * drawingSurface.TransformMatrix;
			var offsetPoint = GetLeadLineNoArrowPoint() * drawingSurface.TransformMatrix;

			// The direct cast throws InvalidCastException when ent is not an IRoute, even if only
			// the connector branch uses it.
			var route   = (IRoute)ent;
			var fitting = ent as FacilityEntity;
			var frame   = ent as IFrameRoute;
			if(fitting != null && fitting[1] != null && fitting[1].Size != null && fitting[2] != null && fitting[2].Size != null)
            {
				Point a0,a1,b0,b1;

				// The connector normal lies along the view, so the width is seen across the
				// drawing. Each end is offset by half its own W along connector 1's YVector.
				// Example: W 400 at end 1 and 300 at end 2 give offsets of 200 and 150, so a
				// reducer's edges taper.
				if(fitting[1].Normal.IsParallel(vector))
				{
					a0 = fitting[1].Point + fitting[1].YVector * fitting[1].Size.W * 0.5;
					b0 = fitting[2].Point + fitting[1].YVector * fitting[2].Size.W * 0.5;
					a1 = fitting[1].Point - fitting[1].YVector * fitting[1].Size.W * 0.5;
					b1 = fitting[2].Point - fitting[1].YVector * fitting[2].Size.W * 0.5;
				}
				else if (fitting[1].YVector.IsParallel(vector))	// 図面で水平の時は上下にサイズを持たせる
				{
					// Both ends are offset along connector 1's Normal by half of each end's own H.
					a0 = fitting[1].Point + fitting[1].Normal * fitting[1].Size.H * 0.5;
					b0 = fitting[2].Point + fitting[1].Normal * fitting[2].Size.H * 0.5;
					a1 = fitting[1].Point - fitting[1].Normal * fitting[1].Size.H * 0.5;
					b1 = fitting[2].Point - fitting[1].Normal * fitting[2].Size.H * 0.5;
				}
				else
				{
					// The view lies along neither cross-section axis, so no two-edge outline is
					// built. The linked base point is returned untransformed, in model coordinates
					// like the helpers' results.
					points.Add(GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID));
					// GC.KeepAlive keeps this instance reachable up to this point on this return
					// path, as on the others.
					GC.KeepAlive(this);
					return points;
				}

				// 現象位置
				a0 += GetExternalBasePoint(fitting);
				b0 += GetExternalBasePoint(fitting);
				a1 += GetExternalBasePoint(fitting);
				b1 += GetExternalBasePoint(fitting);

				// 単独図に切り替える可能性がある
				a0 *= drawingSurface.TransformMatrix;
				// The external offset is added in model space, so the transform has to come after
				// it; in the other order the shift would use an untransformed vector.
				b0 *= drawingSurface.TransformMatrix;
				a1 *= drawingSurface.TransformMatrix;
				b1 *= drawingSurface.TransformMatrix;

				// The duct axis in drawing coordinates; the line helper tests whether the lead
				// line is perpendicular to it.
				var v = fitting[1].Vector * drawingSurface.TransformMatrix;

				// Edge 1 runs a0→b0 and edge 2 runs a1→b1, one on each side of the axis.
				points.Add(GetLeadLinePoint_LineCrossPoints(
					drawingSurface,
					basePoint,
					offsetPoint,
					a0, b0, a1, b1, v));
			}
			else if(frame != null)
			{
				// Frame routes have no connectors, so the outline comes from StartPoint, EndPoint
				// and the frame shape's width and height.
				var frameNormal = frame.GetFrameRouteNormal();
				var frameVector = frame.GetFrameRouteVector();

				Point a0,a1,b0,b1;
				// The unit width direction, perpendicular to both the frame normal and the route
				// direction.
				var normal = Point.Cross(frameNormal, frameVector).UnitVector();
				// Same choice as the connector branch: frame normal along the view shows the width
				// edges, while the width direction along the view shows the height edges.
				if(frameNormal.IsParallel(vector))
				{
					a0 = route.StartPoint + normal * frame.GetFrameShapeWidth() * 0.5;
					b0 = route.EndPoint   + normal * frame.GetFrameShapeWidth() * 0.5;
					a1 = route.StartPoint - normal * frame.GetFrameShapeWidth() * 0.5;
					b1 = route.EndPoint   - normal * frame.GetFrameShapeWidth() * 0.5;
				}
				else if (normal.IsParallel(vector))
				{
					a0 = route.StartPoint + frameNormal * frame.GetFrameShapeHeight() * 0.5;
					b0 = route.EndPoint   + frameNormal * frame.GetFrameShapeHeight() * 0.5;
					a1 = route.StartPoint - frameNormal * frame.GetFrameShapeHeight() * 0.5;
					b1 = route.EndPoint   - frameNormal * frame.GetFrameShapeHeight() * 0.5;
				}
				else
				{
					points.Add(GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID));
					GC.KeepAlive(this);
					return points;
				}

				// 現象位置
				a0 += GetExternalBasePoint(ent);
				b0 += GetExternalBasePoint(ent);
				a1 += GetExternalBasePoint(ent);
				b1 += GetExternalBasePoint(ent);

				// 単独図に切り替える可能性がある
				a0 *= drawingSurface.TransformMatrix;
				b0 *= drawingSurface.TransformMatrix;
				a1 *= drawingSurface.TransformMatrix;
				b1 *= drawingSurface.TransformMatrix;

				// Unlike the connector branch, the rectangle helper also tests the end edges a0–a1
				// and b0–b1 and keeps one crossing only.
				points.Add(GetLeadLinePoint_RectCrossPoints(
					drawingSurface,
					basePoint,
					offsetPoint,
					a0, b0, a1, b1));
			}

			GC.KeepAlive(this);
            return points;
        }
		#endregion

		#region 引き出し線(配管用)

		/// <summary>
        /// 引き出し線の点列(配管用)
        /// </summary>
        /// <param name="drawingSurface">発行元図面クラス</param>
        /// <returns>指定された状態に基づく引き出し基準点列</returns>
        protected PointArray GetLeadLinePoint_Pipe(Entity ent, IDrawingSurface drawingSurface)
        {
            var points = new PointArray();

            // Unlike the duct version, the connector branch has no view test or fallback, because
            // the edges are built across the pipe as it appears on the drawing.
            var vector = Point.ZVector * drawingSurface.TransformReverseMatrix;
			var basePoint = GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID) * drawingSurface.TransformMatrix;
			var offsetPoint = GetLeadLineNoArrowPoint() * drawingSurface.TransformMatrix;

			var route   = (IRoute)ent;
			var fitting = ent as FacilityEntity;
			var frame   = ent as IFrameRoute;
			Point a0,a1,b0,b1;

			if(fitting != null && fitting[1] != null && fitting[1].Size != null && fitting[2] != null && fitting[2].Size != null)
            {
				// フィッティング二点の方向に対して垂直になるように引き出し線を延ばす
				var v = fitting[1].Vector * drawingSurface.TransformMatrix;
				// Flattening to the drawing's XY plane and taking a perpendicular there gives the
				// across-pipe direction on paper. Which of the two perpendiculars Vertical returns
				// does not matter, since both sides are built.
				v.Z = 0;
				v = v.Vertical().UnitVector();
				// The direction is mapped back to model space so that it can offset the
				// model-space connector points.
				v *= drawingSurface.TransformReverseMatrix; // アノテーションなので戻す

                // Each end uses its own Width, so Width 50 and 40 give half offsets of 25 and 20
                // and tapered edges.
                a0 = fitting[1].Point + v * fitting[1].Size.Width * 0.5;
                b0 = fitting[2].Point + v * fitting[2].Size.Width * 0.5;
				a1 = fitting[1].Point - v * fitting[1].Size.Width * 0.5;
                b1 = fitting[2].Point - v * fitting[2].Size.Width * 0.5;

				// 現象位置
				a0 += GetExternalBasePoint(fitting);
				b0 += GetExternalBasePoint(fitting);
				a1 += GetExternalBasePoint(fitting);
				b1 += GetExternalBasePoint(fitting);

				// 単独図に切り替える可能性がある
				a0 *= drawingSurface.TransformMatrix;
				b0 *= drawingSurface.TransformMatrix;
				a1 *= drawingSurface.TransformMatrix;
				b1 *= drawingSurface.TransformMatrix;

				// v is reused for the pipe axis in drawing coordinates, which the helper needs for
				// its perpendicular test.
				v = fitting[1].Vector * drawingSurface.TransformMatrix;

				points.Add(GetLeadLinePoint_LineCrossPoints(
					drawingSurface,
					basePoint,
					offsetPoint,
					a0, b0, a1, b1, v));
            }
			else if(frame != null)
			{
				// The frame branch matches the rectangular-duct frame branch, including the
				// model-space fallback for oblique views.
				var frameNormal = frame.GetFrameRouteNormal();
				var frameVector = frame.GetFrameRouteVector();

				var normal = Point.Cross(frameNormal, frameVector).UnitVector();

				if(frameNormal.IsParallel(vector))
				{
					a0 = route.StartPoint + normal * frame.GetFrameShapeWidth() * 0.5;
					b0 = route.EndPoint   + normal * frame.GetFrameShapeWidth() * 0.5;
					a1 = route.StartPoint - normal * frame.GetFrameShapeWidth() * 0.5;
					b1 = route.EndPoint   - normal * frame.GetFrameShapeWidth() * 0.5;
				}
				else if (normal.IsParallel(vector))
				{
					a0 = route.StartPoint + frameNormal * frame.GetFrameShapeHeight() * 0.5;
					b0 = route.EndPoint   + frameNormal * frame.GetFrameShapeHeight() * 0.5;
					a1 = route.StartPoint - frameNormal * frame.GetFrameShapeHeight() * 0.5;
					b1 = route.EndPoint   - frameNormal * frame.GetFrameShapeHeight() * 0.5;
				}
				else
				{
					points.Add(GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID));
					GC.KeepAlive(this);
					return points;
				}

				// 現象位置
				a0 += GetExternalBasePoint(ent);
				b0 += GetExternalBasePoint(ent);
				a1 += GetExternalBasePoint(ent);
				b1 += GetExternalBasePoint(ent);

				// 単独図に切り替える可能性がある
				a0 *= drawingSurface.TransformMatrix;
				b0 *= drawingSurface.TransformMatrix;
				a1 *= drawingSurface.TransformMatrix;
				b1 *= drawingSurface.TransformMatrix;

				points.Add(GetLeadLinePoint_RectCrossPoints(
					drawingSurface,
					basePoint,
					offsetPoint,
					a0, b0, a1, b1));
			}

			GC.KeepAlive(this);
            return points;
        }

		#endregion

		#region 引き出し線(垂直冷媒配管用)

		/// <summary>
		/// 引き出し線の点列(垂直冷媒配管エンティティ専用)
		/// </summary>
		/// <param name="drawingSurface">発行元図面クラス</param>
		/// <returns>指定された状態に基づく引き出し基準点列</returns>
		protected PointArray GetLeadLinePoint_VerticalRefrigerantPipe(Entity ent, IDrawingSurface drawingSurface)
		{
			// Builds a rectangle around connector 1 only and passes its corners to the
			// rounded-rectangle helper.
			var points = new PointArray();

			var vector = Point.ZVector * drawingSurface.TransformReverseMatrix;
			var basePoint = GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID) * drawingSurface.TransformMatrix;
			var offsetPoint = GetLeadLineNoArrowPoint() * drawingSurface.TransformMatrix;

			var route   = (IRoute)ent;
			// The direct cast throws for a non-FacilityEntity, so the test below only guards
			// connector 1 and its Size.
			var fitting = (FacilityEntity)ent;
			if(fitting != null && fitting[1] != null && fitting[1].Size != null)
			{
                // The corners lie at ±half Width along YVector and ±half Height along Normal; p00
                // and p01 share +Height, while p10 and p11 share −Height.
                var p00 = fitting[1].Point
					+ (fitting[1].YVector * (fitting[1].Size.Width * 0.5))
					+ (fitting[1].Normal * (fitting[1].Size.Height * 0.5));
                var p01 = fitting[1].Point
					- (fitting[1].YVector * (fitting[1].Size.Width * 0.5))
					+ (fitting[1].Normal * (fitting[1].Size.Height * 0.5));
                var p10 = fitting[1].Point
					+ (fitting[1].YVector * (fitting[1].Size.Width * 0.5))
					- (fitting[1].Normal * (fitting[1].Size.Height * 0.5));
                var p11 = fitting[1].Point
					- (fitting[1].YVector * (fitting[1].Size.Width * 0.5))
					- (fitting[1].Normal * (fitting[1].Size.Height * 0.5));

				// 現象位置
				p00 += GetExternalBasePoint(fitting);
				p01 += GetExternalBasePoint(fitting);
				p10 += GetExternalBasePoint(fitting);
				p11 += GetExternalBasePoint(fitting);

				// 単独図に切り替える可能性がある
				p00 *= drawingSurface.TransformMatrix;
				p01 *= drawingSurface.TransformMatrix;
				p10 *= drawingSurface.TransformMatrix;
				p11 *= drawingSurface.TransformMatrix;

				// Taken from the entity's own Size, not connector 1's; example: MinOutsideSize 20
				// gives 9.
				var offsetValue = fitting.Size.MinOutsideSize * 0.45;
				points.Add(GetLeadLinePoint_RoundRectCrossPoints(
					drawingSurface,
					basePoint,
					offsetPoint,
					p00, p01, p10, p11, offsetValue));
			}

			GC.KeepAlive(this);
			return points;
		}

		#endregion

		#region 引き出し線(垂直四角ダクト専用)

		/// <summary>
		/// 引き出し線の点列(垂直四角ダクトエンティティ専用)
		/// </summary>
		/// <param name="drawingSurface">発行元図面クラス</param>
		/// <returns>指定された状態に基づく引き出し基準点列</returns>
		protected PointArray GetLeadLinePoint_VerticalRectDuct(Entity ent, IDrawingSurface drawingSurface)
		{
			// Builds the four cross-section corners around connector 1 or the frame's start point
			// and intersects the lead line with them as a rectangle.
			var points = new PointArray();

			var vector    = Point.ZVector * drawingSurface.TransformReverseMatrix;
			var basePoint = GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID) * drawingSurface.TransformMatrix;
			var offsetPoint = GetLeadLineNoArrowPoint() * drawingSurface.TransformMatrix;

			var route   = (IRoute)ent;
			var fitting = ent as FacilityEntity;
			var frame   = ent as IFrameRoute;
			Point p00 = new Point(), p01 = new Point(), p10 = new Point(), p11 = new Point();
			if(fitting != null && fitting[1] != null && fitting[1].Size != null)
			{
				// Half sizes; example: W 400 and H 200 give w 200 and h 100.
				double w = fitting[1].Size.W * 0.5;
				double h = fitting[1].Size.H * 0.5;

				// 垂直フランジ追加処理
				if(fitting is Duct && !fitting.canSingleDepiction(drawingSurface))
				{
					// Reached only for a Duct whose canSingleDepiction is false. Each flange
					// property found is added to the half size as it stands: a flange width of
					// "30" turns w 200 into 230.
					var parts = fitting.GetPartsItem();
					if(parts != null)
					{
						string value = null;
						if(parts.TryGetPropertyValue("フランジ幅", ref value))
						{
							w = StringConvert.ToDouble(value) + w;
						}
						if(parts.TryGetPropertyValue("フランジ高さ", ref value))
						{
							h = StringConvert.ToDouble(value) + h;
						}
					}
				}

				// p00 (+w,+h), p01 (−w,+h), p10 (+w,−h) and p11 (−w,−h). Passed in this order,
				// they make the rectangle helper test all four sides.
				p00 = fitting[1].Point
						+ (fitting[1].YVector * w)
						+ (fitting[1].Normal * h);
				p01 = fitting[1].Point
						- (fitting[1].YVector * w)
						+ (fitting[1].Normal * h);
				p10 = fitting[1].Point
						+ (fitting[1].YVector * w)
						- (fitting[1].Normal * h);
				p11 = fitting[1].Point
						- (fitting[1].YVector * w)
						- (fitting[1].Normal * h);
			}
			else if(frame != null)
			{
				var frameNormal = frame.GetFrameRouteNormal();
				var frameVector = frame.GetFrameRouteVector();

				var normal = Point.Cross(frameNormal, frameVector).UnitVector();

				// Same corner layout, with the height along frameNormal and the width along
				// normal.
				p00 = route.StartPoint + frameNormal * frame.GetFrameShapeHeight() * 0.5 + normal * frame.GetFrameShapeWidth() * 0.5;
				p01 = route.StartPoint + frameNormal * frame.GetFrameShapeHeight() * 0.5 - normal * frame.GetFrameShapeWidth() * 0.5;
				p10 = route.StartPoint - frameNormal * frame.GetFrameShapeHeight() * 0.5 + normal * frame.GetFrameShapeWidth() * 0.5;
				p11 = route.StartPoint - frameNormal * frame.GetFrameShapeHeight() * 0.5 - normal * frame.GetFrameShapeWidth() * 0.5;
			}

			// 現象位置
			p00 += GetExternalBasePoint(ent);
			p01 += GetExternalBasePoint(ent);
			p10 += GetExternalBasePoint(ent);
			p11 += GetExternalBasePoint(ent);

			// 単独図に切り替える可能性がある
			p00 *= drawingSurface.TransformMatrix;
			p01 *= drawingSurface.TransformMatrix;
			p10 *= drawingSurface.TransformMatrix;
			p11 *= drawingSurface.TransformMatrix;

			points.Add(GetLeadLinePoint_RectCrossPoints(
				drawingSurface,
				basePoint,
				offsetPoint,
				p00, p01, p10, p11));

			GC.KeepAlive(this);
			return points;
		}

		#endregion

		#region 引き出し線(垂直配管用)

		/// <summary>
		/// 引き出し線の点列(垂直配管用)
		/// </summary>
		/// <param name="drawingSurface">発行元図面クラス</param>
		/// <returns>指定された状態に基づく引き出し基準点列</returns>
		protected PointArray GetLeadLinePoint_VerticalPipe(Entity ent, IDrawingSurface drawingSurface)
		{
			// Intersects the lead line with a circle in the pipe's cross-section, using the circle
			// helper.
			var points = new PointArray();

			var vector    = Point.ZVector * drawingSurface.TransformReverseMatrix;
			var basePoint = GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID) * drawingSurface.TransformMatrix;
			var offsetPoint = GetLeadLineNoArrowPoint() * drawingSurface.TransformMatrix;

			var route   = (IRoute)ent;
			var fitting = ent as FacilityEntity;
			var frame   = ent as IFrameRoute;
			Circle c0 = new Circle();
			if(fitting != null && fitting[1] != null && fitting[1].Size != null)
			{
				// The circle's Normal is the pipe axis (the connector Vector), so the circle lies
				// in the cross-section plane.
				c0.Center = fitting[1].Point;
				c0.Vector = fitting[1].Normal;
				c0.Normal = fitting[1].Vector;

				// 単独図に切り替える可能性があるので、サイズをあらかじめ切り替えておく
				if(fitting.canSingleDepiction(drawingSurface))
				{
					// When single depiction applies, the radius comes from GetSingleLength with
					// 0.8; otherwise it is half of Size.Value2.
					c0.Radius = fitting.GetSingleLength(0.8, drawingSurface);
				}
				else
				{
					c0.Radius = fitting[1].Size.Value2 * 0.5;
				}
			}
			else if(frame != null)
			{
				var start = route.StartPoint;
				c0.Center = start;
				c0.Radius = frame.GetFrameShapeWidth() * 0.5;
				var normal = frame.GetFrameRouteNormal();
				c0.Vector = normal;
				var vec    = frame.GetFrameRouteVector();
				c0.Normal = vec;

				// チューブラ配管を考慮した半径の拡大

				string value = null;
				// The offset is added only when SleeveType reads SleeveTypesZituTuba and
				// TubaRadiusOffset exists. The second GetParameter overwrites value, so the offset
				// is what gets added: width 60 and offset "5" give radius 35.
				if(ent.GetParameter("SleeveType", ref value) && value == "SleeveTypesZituTuba" 
					&& ent.GetParameter("TubaRadiusOffset", ref value))
				{
					var tmpRadius = c0.Radius;
					c0.Radius = StringConvert.ToDouble(value) + tmpRadius;	
				}
			}

			// 現象位置
			c0.Center += GetExternalBasePoint(ent);
			// The centre is shifted in model space first; then the whole circle goes into drawing
			// coordinates.
			c0 *= drawingSurface.TransformMatrix;

			points.Add(GetLeadLinePoint_CircleCrossPoints(drawingSurface, basePoint, offsetPoint, c0));

			GC.KeepAlive(this);
			return points;
		}

		#endregion

		#region PointFunc

		/// <summary>
		/// 図面アンカー座標を基準に簡易座標行列を求める(線交点法)
		/// </summary>
		/// <param name="drawingSurface">対象図面</param>
		/// <param name="drawBase">図面形状基準点</param>
		/// <param name="drawOffset">図面形状オフセット座標</param>
		/// <param name="drawS1">形状点1</param>
		/// <param name="drawE1">形状点2</param>
		/// <param name="drawS2">形状点3</param>
		/// <param name="drawE2">形状点4</param>
		/// <param name="drawV">指定された図面点の方向</param>
		/// <returns>指定された図面アンカー座標の簡易2D座標行列</returns>
		protected PointArray GetLeadLinePoint_LineCrossPoints(IDrawingSurface drawingSurface,
			Point drawBase, Point drawOffset,
			Point drawS1, Point drawE1,
			Point drawS2, Point drawE2,
			Point drawV)
		{
			// Intersects the lead line with two edge lines in XY and filters the crossings. It
			// returns them in model coordinates, nearest to drawOffset first, or drawBase mapped
			// back when none survive.
			var points = new PointArray();

			bool bl1, bl2;
			Point cp1 = new Point(), cp2 = new Point();
			// Each edge is intersected separately; bl1 and bl2 record success, while cp1 and cp2
			// hold the points.
			bl1 = Line.GetCrossPointXY(drawBase, drawOffset, drawS1, drawE1, true, ref cp1);
			bl2 = Line.GetCrossPointXY(drawBase, drawOffset, drawS2, drawE2, true, ref cp2);

			cp1.Z = cp2.Z = drawBase.Z;

			// Vectors from drawOffset to each crossing, flattened for the direction check below.
			var v1 = cp1 - drawOffset;
			var v2 = cp2 - drawOffset;
			v1.Z = v2.Z = 0;

			if(bl1 && bl2)
			{
				if(v1.ComponentsOfVector(v2) <= 0) // マイナスで方向が交差するときはどちらも無効
				{
					bl1 = bl2 = false;
				}
				else
				{
					// Keeps only the crossing nearer drawOffset when DuctLead is Side or the lead
					// line is not perpendicular to drawV in XY. A perpendicular lead with any
					// other DuctLead keeps both edges.
					if(DuctLead == DuctLeadType.Side || !(drawOffset - drawBase).IsVerticalXY(drawV))
					{
						if(drawOffset.DistanceXY(cp1) < drawOffset.DistanceXY(cp2))
						{
							bl2 = false;
						}
						else
						{
							bl1 = false;
						}
					}
				}
			}

			// Measured here before the Z changes and transforms below.
			bool secondNearer = drawOffset.DistanceXY(cp2) < drawOffset.DistanceXY(cp1);
			if(bl1)
			{
				// cp1 takes drawOffset's Z before mapping back, while cp2 keeps drawBase's Z.
				cp1.Z = drawOffset.Z;
				cp1 *= drawingSurface.TransformReverseMatrix;
				points.Add(cp1);
			}
			if(bl2)
			{
				cp2 *= drawingSurface.TransformReverseMatrix;
				points.Add(cp2);
			}

			// Both crossings were rejected or missing, so the fallback is drawBase in model
			// coordinates.
			if(points.Count == 0)
			{
				var localPoint = drawBase * drawingSurface.TransformReverseMatrix;
				points.Add(localPoint);
				GC.KeepAlive(this);
				return points;
			}

			// Example: cp1 lies 10 from drawOffset and cp2 lies 4, so the result becomes [cp2,
			// cp1].
			if(bl1 && bl2 && secondNearer)
			{
				points.Reverse();
			}

			GC.KeepAlive(this);
			return points;
		}
        
		/// <summary>
		/// 図面アンカー座標を基準に簡易座標行列を求める(平面図用矩形版)
		/// </summary>
		/// <param name="drawingSurface">対象図面</param>
		/// <param name="drawBase">図面形状基準点</param>
		/// <param name="drawOffset">図面形状オフセット座標</param>
		/// <param name="drawS1">形状点1</param>
		/// <param name="drawE1">形状点2</param>
		/// <param name="drawS2">形状点3</param>
		/// <param name="drawE2">形状点4</param>
		/// <returns>指定された図面アンカー座標の簡易2D座標行列</returns>
		protected PointArray GetLeadLinePoint_RectCrossPoints(IDrawingSurface drawingSurface,
			Point drawBase, Point drawOffset,
			Point drawS1, Point drawE1,
			Point drawS2, Point drawE2)
		{
			var points = new PointArray();
			var crossPoints = new PointArray();

			Point cp = new Point();

			// 引き出し線の交点計算
			if(Line.GetCrossPointXY(drawBase, drawOffset, drawS1, drawE1, true, ref cp))
			{
				crossPoints.Add(cp);
			}

			if(Line.GetCrossPointXY(drawBase, drawOffset, drawS2, drawE2, true, ref cp))
			{
				crossPoints.Add(cp);
			}

			if(Line.GetCrossPointXY(drawBase, drawOffset, drawS1, drawS2, true, ref cp))
			{
				crossPoints.Add(cp);
			}

			if(Line.GetCrossPointXY(drawBase, drawOffset, drawE1, drawE2, true, ref cp))
			{
				crossPoints.Add(cp);
			}

			// 交点なし、決定不能
			if(crossPoints.Count == 0)
			{
				var localPoint = drawBase * drawingSurface.TransformReverseMatrix;
				points.Add(localPoint);
				GC.KeepAlive(this);
				return points;
			}

			bool f = false;
			double nearestDistance = 0;
			var result = new Point();
			// Keeps the crossing nearest drawBase among those whose Point.Valvavan value against
			// the lead direction is non-negative, or that lie at drawBase.
			foreach(Point point in crossPoints)
			{
				var leng = drawBase.DistanceXY(point);

				var arrowVector = (drawOffset - drawBase).UnitVectorXY();
				var crossVector = (point - drawBase).UnitVectorXY();
				var valvavanAngle = Point.Valvavan(arrowVector, crossVector);

				// 最近点＆かつ矢印方向の交点のみ残す
				if(!f || leng < nearestDistance)
				{
					if(valvavanAngle >= 0 || point.IsNearXY(drawBase))
					{
						nearestDistance = leng;
						result = point;
						f = true;
					}
				}
			}

			if(f)
			{
				// The Z comes from this text's own BasePoint in drawing coordinates rather than
				// from drawBase.
				var temp = BasePoint * drawingSurface.TransformMatrix; // 元位置
				result.Z = temp.Z; // 図面上のZ値に戻す
				result *= drawingSurface.TransformReverseMatrix;
				points.Add(result);
			}
			else
			{
				// No crossing lay in the lead direction, so the fallback is drawBase in model
				// coordinates.
				var localPoint = drawBase * drawingSurface.TransformReverseMatrix;
				points.Add(localPoint);
			}

			GC.KeepAlive(this);
			return points;
		}

		#endregion
	}
}
