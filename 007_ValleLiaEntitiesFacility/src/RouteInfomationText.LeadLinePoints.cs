/*
 * Works out where a route annotation's text sits, which way it reads, and where its leader line
 * starts and ends. GetDispVector gives the text direction and plane normal. GetFrameRouteBasePoint
 * uses the arc rebuilt by GetFrameRouteArc, or the straight chord, to place an anchor on a framed
 * route. GetLeadLinePoint picks a per-shape helper for the leader end on the target, and
 * GetLeadLineStartPoint finds where the leader leaves a decorated label. Points move between model
 * and display space through the surface's TransformMatrix and TransformReverseMatrix.
 */
namespace ValleLia.Entities.Facility
{
	using System.Runtime.InteropServices;
	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Math;
	using Alignment = ValleLia.Drawing.Text.Alignment;
	using DecorationType = ValleLia.Primitives.Text.DecorationType;

	public partial class RouteInfomationText
	{
		/// <summary>
		/// Without a surface both matrices stay identity, so the matrix products below leave
		/// vectors in model space.
		/// </summary>
		public virtual void GetDispVector(IDrawingSurface drawingSurface, ref Point vector, ref Point normal)
		{
			Matrix displayMatrix = Matrix.Identity;
			Matrix reverseMatrix = Matrix.Identity;
			if (drawingSurface != null)
			{
				displayMatrix = drawingSurface.TransformMatrix;
				reverseMatrix = drawingSurface.TransformReverseMatrix;
			}

			vector = Vector;
			if (drawingSurface != null && drawingSurface.Type != DrawingSurfaceType.ThreeDimension)
			{
				// On a 2D surface the normal is the screen Z axis mapped back into model
				// coordinates.
				normal = Point.ZVector * reverseMatrix;
			}
			else
			{
				normal = drawingSurface != null ? Point.ZVector : Normal;
				// When normal is not already perpendicular to Vector, its part along Vector is
				// removed and the rest is normalized; a parallel normal is first replaced by Z so
				// the subtraction does not leave a zero vector.
				if (!normal.IsVertical(Vector))
				{
					if (normal.IsParallel(Vector))
					{
						normal = Point.ZVector;
					}
					normal -= Vector * normal.ComponentsOfVector(Vector);
					normal = normal.UnitVector();
				}
			}

			// Horizon and Vertical modes ignore Vector and lock the text to screen X or screen Y.
			if (BaseAngleMode == BaseAngleModeType.Horizon)
			{
				vector = Point.XVector * reverseMatrix;
				normal = Point.ZVector * reverseMatrix;
			}
			else if (BaseAngleMode == BaseAngleModeType.Vertical)
			{
				vector = Point.YVector * reverseMatrix;
				normal = Point.ZVector * reverseMatrix;
			}
			else if (drawingSurface != null && (Vector * drawingSurface.TransformMatrix).IsParallel(Point.ZVector))
			{
				if (drawingSurface.Type != DrawingSurfaceType.ThreeDimension)
				{
					vector = Point.XVector * reverseMatrix;
					normal = Point.ZVector * reverseMatrix;
				}
				else
				{
					vector = Point.ZVector;
					normal = -Point.YVector;
				}
			}
			else
			{
				if (drawingSurface != null && drawingSurface.Type != DrawingSurfaceType.ThreeDimension)
				{
					// Vector is flattened onto the screen plane, normalized and mapped back, so
					// the direction matches what is drawn.
					vector *= displayMatrix;
					vector.Z = 0d;
					vector = vector.UnitVector() * reverseMatrix;
				}

				// side is normal × vector in display space. Together the three tests flip vector
				// when side's angle lies from 195° round through 270° to 15°, a half-plane turned
				// by 15° (tan 75° ≈ 3.73). Example: side (1, 0.2) is at about 11°, so 1 > 0.2 ×
				// 3.73 and vector flips.
				Point side = Point.Cross(normal, vector) * displayMatrix;
				double sideX = side.X;
				double sideY = side.Y;
				double tan75 = System.Math.Tan(Math.Angle.ToRadian(75d));
				if (sideX >= 0d && sideY <= 0d)
				{
					vector *= -1d;
				}
				else if (sideX > 0d && sideY > 0d && System.Math.Abs(sideX) > System.Math.Abs(sideY) * tan75)
				{
					vector *= -1d;
				}
				else if (sideX < 0d && sideY < 0d && System.Math.Abs(sideX) < System.Math.Abs(sideY) * tan75)
				{
					vector *= -1d;
				}

				// In 3D a further flip keeps normal × vector from pointing down in Z; the small
				// tolerance stops near-zero values from toggling it.
				if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.ThreeDimension && Point.Cross(normal, vector).Z < -0.001)
				{
					vector *= -1d;
				}
				// ReversePosition is applied after the orientation flips, so it always inverts the
				// final direction.
				if (ReversePosition)
				{
					vector *= -1d;
				}
			}

			// OffsetAngle is applied in every branch, including the fixed Horizon and Vertical
			// directions.
			vector.RotateV(normal, OffsetAngle);
		}

		/// <summary>
		/// Intersects the segment from BasePoint to BasePoint + Offset with the six faces of box in
		/// display XY and returns the hits in model coordinates. drawingSurface must not be null.
		/// </summary>
		protected PointArray GetCrossPointXY(Box box, IDrawingSurface drawingSurface)
		{
			box.Rotate(drawingSurface.TransformMatrix);
			Point startPoint = BasePoint * drawingSurface.TransformMatrix;
			Point endPoint = (BasePoint + Offset) * drawingSurface.TransformMatrix;

			PointArray crossPoints = new PointArray();
			for (int i = 0; i < 6; i++)
			{
				PointArray points = box.get_Plane(i).GetCrossPointOnSegmentXY(startPoint, endPoint);
				if (points != null && points.Count > 0)
				{
					crossPoints.Add(points);
				}
			}

			for (int i = 0; i < crossPoints.Count; i++)
			{
				crossPoints[i] = crossPoints[i] * drawingSurface.TransformReverseMatrix;
			}
			return crossPoints;
		}

		/// <summary>
		/// Places point at fraction interpolater along the route of ent and sets vector to the
		/// route direction there. Returns false when ent has no route, or when it is neither an
		/// arched nor a straight frame route.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool GetFrameRouteBasePoint(DbEntity ent, double interpolater, ref Point point, ref Point vector)
		{
			Point normal = Normal;
			IRoute route = GetIRoute(ent);
			IFrameRoute frameRoute = ent as IFrameRoute;
			if (route == null)
			{
				return false;
			}

			IRouteInfomation routeInfomation = ent as IRouteInfomation;
			// basePoint only fixes the plane, with the text's Normal, onto which the route points
			// are projected.
			Point basePoint = routeInfomation != null ? routeInfomation.GetRouteInfomationBasePoint(UseConnectCenter) : BasePoint;
			basePoint += GetExternalBasePoint(ent);

			Arc arc = default(Arc);
			if (GetFrameRouteArc(ent, ref arc))
			{
				// The arc is sampled by angle, so interpolater 0.5 on a 60° sweep gives the point
				// at 30°.
				point = Plane.Project(basePoint, normal, arc.GetPointInCircumference(arc.SweepAngle * interpolater));
				if (arc.Normal.IsParallel(normal))
				{
					Circle circle = default(Circle);
					circle.Center = arc.Center;
					circle.Radius = arc.Radius;
					circle.Vector = arc.Vector;
					circle.Normal = arc.Normal;

					Point textPoint = point + Offset;
					// When the arc lies in the text plane, the line from the circle centre toward
					// the text position (point + Offset) is cut with the circle, and the hit
					// nearer the text is kept; with no hit, point is used.
					PointArray crossPoints = circle.GetCrossPoint(circle.Center, textPoint);
					Point crossPoint = default(Point);
					if (crossPoints.Count == 0)
					{
						crossPoint = point;
					}
					else if (crossPoints.Count == 1)
					{
						crossPoint = crossPoints[0];
					}
					else if (crossPoints.Count == 2)
					{
						if (textPoint.Distance(crossPoints[0]) < textPoint.Distance(crossPoints[1]))
						{
							crossPoint = crossPoints[0];
						}
						else
						{
							crossPoint = crossPoints[1];
						}
					}

					// Turning the radial direction by 90° about the normal gives the tangent at
					// that point.
					Point tangent = Plane.Project(Point.Empty, normal, crossPoint - circle.Center).UnitVector();
					tangent.RotateV(normal, 90d);
					vector = tangent;
				}
				else
				{
					// An arc seen edge-on uses the projected chord direction instead; a chord of
					// near-zero length falls back to Vector.
					Point startPoint = Plane.Project(basePoint, normal, route.StartPoint + GetExternalBasePoint(ent));
					Point endPoint = Plane.Project(basePoint, normal, route.EndPoint + GetExternalBasePoint(ent));
					if (startPoint.IsNear(endPoint))
					{
						vector = Vector;
					}
					else
					{
						vector = (endPoint - startPoint).UnitVector();
					}
				}
				return true;
			}

			if (frameRoute != null)
			{
				Point startPoint = route.StartPoint + GetExternalBasePoint(ent);
				Point endPoint = route.EndPoint + GetExternalBasePoint(ent);
				if (startPoint.IsNear(endPoint))
				{
					vector = Vector;
					point = startPoint;
				}
				else
				{
					vector = (endPoint - startPoint).UnitVector();
					point = Line.Lerp(startPoint, endPoint, interpolater);
				}
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected bool GetFrameRouteArc(DbEntity ent, ref Arc arc)
		{
			IRoute route = GetIRoute(ent);
			IFrameRoute frameRoute = ent as IFrameRoute;
			IFrameArcRoute frameArcRoute = ent as IFrameArcRoute;
			if (route == null || frameRoute == null || frameArcRoute == null || frameArcRoute.GetFrameRouteOffsetOfArc() == 0d)
			{
				return false;
			}

			Point routeVector = frameRoute.GetFrameRouteVector();
			Point routeNormal = frameRoute.GetFrameRouteNormal();
			Point side = Point.Cross(routeNormal, routeVector);
			Point midPoint = (route.StartPoint + route.EndPoint) * 0.5;
			double halfChord = route.StartPoint.Distance(route.EndPoint) * 0.5;
			double halfAngle = System.Math.PI - System.Math.Atan2(halfChord, frameArcRoute.GetFrameRouteOffsetOfArc()) * 2d;
			double radius = halfChord / System.Math.Sin(halfAngle);
			Point center = midPoint - side * (radius - frameArcRoute.GetFrameRouteOffsetOfArc());
			Point startVector = (route.StartPoint - center).UnitVector();
			Point arcNormal = -routeNormal;
			// A negative offset makes halfAngle and so radius negative; both the radius sign and
			// the arc normal are flipped here, and the sweep takes Abs.
			if (frameArcRoute.GetFrameRouteOffsetOfArc() < 0d)
			{
				arcNormal = -arcNormal;
				radius = -radius;
			}
			double sweepAngle = System.Math.Abs(Math.Angle.ToDegree(halfAngle * 2d));

			// Only the centre takes the external base point; startVector is a direction and is
			// unaffected by the shift.
			arc.Center = center + GetExternalBasePoint(ent);
			arc.Vector = startVector;
			arc.Normal = arcNormal;
			arc.StartAngle = 0d;
			arc.SweepAngle = sweepAngle;
			arc.Radius = radius;
			return true;
		}

		/// <summary>
		/// Returns where the leader leaves the label. For circle decorations it is the circle point
		/// nearest the leader's far end, for a left- or right-aligned capsule it is pushed along
		/// the text direction, and otherwise, or when no crossing is found, it is BasePoint +
		/// Offset.
		/// </summary>
		protected Point GetLeadLineStartPoint(IDrawingSurface drawingSurface)
		{
			if (Decoration == DecorationType.Circle)
			{
				Point[] edges;
				if (IsCellNumberText())
				{
					edges = GetCellNumberTextPrimitive(primitive, drawingSurface).GetEdge(drawingSurface);
				}
				else
				{
					edges = GetDispTextEdges(drawingSurface);
				}

				Circle circle = default(Circle);
				// Opposite corners edges[0] and edges[2] give the circle's diameter. Example: a 4
				// × 3 text box has a 5 diagonal and so radius 2.5.
				circle.Center = (edges[0] + edges[2]) * 0.5;
				circle.Vector = (edges[1] - edges[0]).UnitVector();
				circle.Normal = Point.Cross(circle.Vector, (edges[3] - edges[0]).UnitVector());
				circle.Radius = (edges[0] - edges[2]).Length() * 0.5;

				Point leadLinePoint = Polyline ? leadLinePoints.LastPoint : BasePoint + LeadLineOffset;
				Point crossPoint = default(Point);
				if (TryGetCircleCrossPoint(circle, leadLinePoint, ref crossPoint))
				{
					return crossPoint;
				}
			}
			else if (Decoration == DecorationType.SizedCircle)
			{
				Point[] edges = GetDispTextEdges(drawingSurface);
				double scale = 1d;
				if (primitive.Setting.Scaling && drawingSurface != null)
				{
					// With scaling on, a zero StandardScale means the size is divided by the
					// surface scale so the circle keeps its screen size.
					scale = StandardScale == 0d ? 1d / drawingSurface.TransformScale : StandardScale;
				}

				Circle circle = default(Circle);
				circle.Center = (edges[0] + edges[2]) * 0.5;
				circle.Vector = (edges[1] - edges[0]).UnitVector();
				circle.Normal = Point.Cross(circle.Vector, (edges[3] - edges[0]).UnitVector());
				circle.Radius = DecorationSize * 0.5 * scale;

				Point leadLinePoint = Polyline ? leadLinePoints.LastPoint : BasePoint + LeadLineOffset;
				Point crossPoint = default(Point);
				if (TryGetCircleCrossPoint(circle, leadLinePoint, ref crossPoint))
				{
					return crossPoint;
				}
			}
			else if (Decoration == DecorationType.Capsule && (BaseAlignment == Alignment.Left || BaseAlignment == Alignment.Right))
			{
				// This branch dereferences drawingSurface, so it needs a surface. The unscaled
				// edge height is converted the same way as the circle size above.
				Point[] edges = primitive.GetEdge(1d);
				double halfHeight = (edges[0] - edges[3]).Length() * 0.5;
				if (StandardScale == 0d)
				{
					halfHeight /= drawingSurface.TransformScale;
				}
				else
				{
					halfHeight = StandardScale * halfHeight;
				}

				Point direction = default(Point);
				if (BaseAngleMode == 0)
				{
					direction = Vector * drawingSurface.TransformMatrix;
					direction.Z = 0d;
					direction.Normalize();
					direction *= drawingSurface.TransformReverseMatrix;
				}
				else if (BaseAngleMode == BaseAngleModeType.Horizon)
				{
					direction = Point.XVector * drawingSurface.TransformReverseMatrix;
				}
				else if (BaseAngleMode == BaseAngleModeType.Vertical)
				{
					direction = Point.YVector * drawingSurface.TransformReverseMatrix;
				}

				// Left alignment moves half the height back along the text direction; Right moves
				// it forward.
				if (BaseAlignment == Alignment.Left)
				{
					return Offset + BasePoint - direction * halfHeight;
				}
				return Offset + BasePoint + direction * halfHeight;
			}

			return Offset + BasePoint;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected bool TryGetCircleCrossPoint(Circle circle, Point sp, ref Point crossPoint)
		{
			PointArray crossPoints = circle.GetCrossPoint(circle.Center, sp);
			if (crossPoints == null || crossPoints.Count <= 0)
			{
				return false;
			}

			Point nearestPoint = crossPoints[0];
			for (int i = 1; i < crossPoints.Count; i++)
			{
				if (sp.Distance(nearestPoint) > sp.Distance(crossPoints[i]))
				{
					nearestPoint = crossPoints[i];
				}
			}
			crossPoint = nearestPoint;
			return true;
		}

		protected Point GetBaseLinkEntityLeadLinePoint(IDrawingSurface drawingSurface)
		{
			DbEntity baseLinkEntity = GetBaseLinkEntity();
			if (baseLinkEntity != null)
			{
				PointArray points = GetLeadLinePoint(GetExternalIDOnDrawing(baseLinkEntity), baseLinkEntity.ID, drawingSurface);
				if (points.Count > 0)
				{
					return points[0];
				}
			}
			// Used when there is no base link entity or no lead point can be found for it.
			return BasePoint + LeadLineOffset;
		}

		/// <summary>
		/// Returns at most one point. A missing target gives BasePoint; no route, or a moved leader
		/// position, gives BasePoint + LeadLineOffset only when a line is drawn and Offset is
		/// non-empty, and otherwise an empty array.
		/// </summary>
		protected PointArray GetLeadLinePoint(uint targetExternalID, uint targetID, IDrawingSurface drawingSurface)
		{
			PointArray points = new PointArray();
			Entity target = base.FindEntity(targetExternalID, targetID) as Entity;
			if (target == null)
			{
				points.Add(BasePoint);
				return points;
			}

			IRoute route = IsMovedLeadLinePosition() ? null : GetIRoute(target);
			if (route == null)
			{
				if (HaveLine && !Offset.IsEmpty())
				{
					points.Add(BasePoint + LeadLineOffset);
				}
				return points;
			}

			IFrameRoute frameRoute = target as IFrameRoute;
			FacilityEntity facilityEntity = target as FacilityEntity;
			Point routeVector = (route.EndPoint - route.StartPoint).UnitVector() * drawingSurface.TransformMatrix;
			// Centre-led ducts and non-frame entities drawn as one line (routeVector not near XY)
			// attach to the linked base point itself.
			if ((DuctLead == DuctLeadType.Center || facilityEntity != null && facilityEntity.canSingleDepiction(drawingSurface) && !routeVector.IsNearXY()) && frameRoute == null)
			{
				points.Add(GetLinkedBasePoint(drawingSurface, targetExternalID, targetID) + MovedLeadLineVector);
				return points;
			}

			// Offset and the first polyline point are shifted back by MovedLeadLineVector while
			// the helpers run. Each result adds the vector back, and both values are restored
			// below; skipping the restore would let them drift on every call.
			Point offset = Offset;
			SetOffsetNoBackup(Offset - MovedLeadLineVector);
			Point firstLeadLinePoint = default(Point);
			if (Polyline)
			{
				firstLeadLinePoint = leadLinePoints[0];
				leadLinePoints[0] = leadLinePoints[0] - MovedLeadLineVector;
			}

			IFrameArcRoute frameArcRoute = target as IFrameArcRoute;
			// Arched frame routes are checked before the straight-route cases.
			if (frameRoute != null && frameArcRoute != null && !Calc.IsNearZero(frameArcRoute.GetFrameRouteOffsetOfArc()))
			{
				points.Add(GetLeadLinePoint_FrameOfArcType(target, drawingSurface) + MovedLeadLineVector);
			}
			else if (routeVector.IsNearXY())
			{
				ISleeve sleeve = target as ISleeve;
				// In each orientation the same order applies: refrigerant pipe, then rect duct or
				// a non-cylinder frame route, then pipe. In the conditions, && binds before ||.
				if (facilityEntity != null && facilityEntity.get_ChainedItem(1) != null && facilityEntity.get_ChainedItem(1).Size != null
					&& facilityEntity.get_ChainedItem(1).Size.IsRefrigerantPipeType() && !facilityEntity.canSingleDepiction(drawingSurface))
				{
					points.Add(GetLeadLinePoint_VerticalRefrigerantPipe(target, drawingSurface) + MovedLeadLineVector);
				}
				else if (facilityEntity != null && facilityEntity.get_ChainedItem(1) != null && facilityEntity.get_ChainedItem(1).Size != null
					&& facilityEntity.get_ChainedItem(1).Size.IsRectDuctType()
					|| frameRoute != null && !(sleeve != null && sleeve.IsCylinder))
				{
					points.Add(GetLeadLinePoint_VerticalRectDuct(target, drawingSurface) + MovedLeadLineVector);
				}
				else
				{
					points.Add(GetLeadLinePoint_VerticalPipe(target, drawingSurface) + MovedLeadLineVector);
				}
			}
			else
			{
				ISleeve sleeve = target as ISleeve;
				if (facilityEntity != null && facilityEntity.get_ChainedItem(1) != null && facilityEntity.get_ChainedItem(1).Size != null
					&& facilityEntity.get_ChainedItem(1).Size.IsRefrigerantPipeType())
				{
					points.Add(GetLeadLinePoint_RefrigerantPipe(target, drawingSurface) + MovedLeadLineVector);
				}
				else if (facilityEntity != null && facilityEntity.get_ChainedItem(1) != null && facilityEntity.get_ChainedItem(1).Size != null
					&& facilityEntity.get_ChainedItem(1).Size.IsRectDuctType()
					|| frameRoute != null && !(sleeve != null && sleeve.IsCylinder))
				{
					points.Add(GetLeadLinePoint_RectDuct(target, drawingSurface) + MovedLeadLineVector);
				}
				else
				{
					points.Add(GetLeadLinePoint_Pipe(target, drawingSurface) + MovedLeadLineVector);
				}
			}

			SetOffsetNoBackup(offset);
			if (Polyline)
			{
				leadLinePoints[0] = firstLeadLinePoint;
			}
			return points;
		}

		/// <summary>
		/// Builds the pipe's left and right edge segments from the widths of the two chained end
		/// items in display space and passes them on to find the leader end. Any end item without a
		/// usable orientation falls back to the linked base point.
		/// </summary>
		protected PointArray GetLeadLinePoint_RefrigerantPipe(Entity ent, IDrawingSurface drawingSurface)
		{
			PointArray points = new PointArray();
			Point zVector = Point.ZVector * drawingSurface.TransformReverseMatrix;
			Point linkedBasePoint = GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID) * drawingSurface.TransformMatrix;
			Point noArrowPoint = GetLeadLineNoArrowPoint() * drawingSurface.TransformMatrix;

			FacilityEntity facilityEntity = ent as FacilityEntity;
			if (facilityEntity == null)
			{
				points.Add(GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID));
				return points;
			}

			var startItem = facilityEntity.get_ChainedItem(1);
			var endItem = facilityEntity.get_ChainedItem(2);
			Point startLeft = default(Point);
			Point endLeft = default(Point);
			Point startRight = default(Point);
			Point endRight = default(Point);

			// Width is used when the item normal lies along view Z; height is used when its
			// YVector does.
			if (startItem != null && startItem.Size != null && startItem.Normal.IsParallel(zVector))
			{
				startLeft = startItem.Point + startItem.YVector * startItem.Size.Width * 0.5;
				startRight = startItem.Point - startItem.YVector * startItem.Size.Width * 0.5;
			}
			else if (startItem != null && startItem.Size != null && startItem.YVector.IsParallel(zVector))
			{
				startLeft = startItem.Point + startItem.Normal * startItem.Size.Height * 0.5;
				startRight = startItem.Point - startItem.Normal * startItem.Size.Height * 0.5;
			}
			else
			{
				points.Add(GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID));
				return points;
			}

			if (endItem != null && endItem.Size != null && endItem.Normal.IsParallel(zVector))
			{
				endLeft = endItem.Point + endItem.YVector * endItem.Size.Width * 0.5;
				endRight = endItem.Point - endItem.YVector * endItem.Size.Width * 0.5;
			}
			else if (endItem != null && endItem.Size != null && endItem.YVector.IsParallel(zVector))
			{
				endLeft = endItem.Point + endItem.Normal * endItem.Size.Height * 0.5;
				endRight = endItem.Point - endItem.Normal * endItem.Size.Height * 0.5;
			}
			else
			{
				points.Add(GetLinkedBasePoint(drawingSurface, GetExternalIDOnDrawing(ent), ent.ID));
				return points;
			}

			startLeft += GetExternalBasePoint(facilityEntity);
			endLeft += GetExternalBasePoint(facilityEntity);
			startRight += GetExternalBasePoint(facilityEntity);
			endRight += GetExternalBasePoint(facilityEntity);
			startLeft *= drawingSurface.TransformMatrix;
			endLeft *= drawingSurface.TransformMatrix;
			startRight *= drawingSurface.TransformMatrix;
			endRight *= drawingSurface.TransformMatrix;

			Point crossPoint = default(Point);
			// If the left and right edges cross within the left segment (interpolater 0 to 1, for
			// example 0.5), the ends were paired crosswise, so the end points are swapped.
			if (Line.GetCrossPointXY(startLeft, endLeft, startRight, endRight, true, ref crossPoint))
			{
				double interpolater = Line.GetProjectInterpolaterXY(startLeft, endLeft, crossPoint);
				if (interpolater >= 0d && interpolater <= 1d)
				{
					Point swap = endRight;
					endRight = endLeft;
					endLeft = swap;
				}
			}

			Point routeVector = startItem.Vector * drawingSurface.TransformMatrix;
			points.Add(GetLeadLinePoint_LineCrossPoints(drawingSurface, linkedBasePoint, noArrowPoint, startLeft, endLeft, startRight, endRight, routeVector));
			return points;
		}
	}
}
