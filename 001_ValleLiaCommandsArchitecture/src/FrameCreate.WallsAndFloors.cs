/*
 * Builds the live preview of an architectural element while the user picks points. Each method
 * reads the committed picks in selectPoint plus the point or angle under the cursor, and writes
 * the derived orientation, size and base point into one of the shared fields entityWall,
 * entityFloor or entityCeiling. The entity is created through CreateEntity only while its field is
 * still null; after that the same object is overwritten on every call, so repeated cursor moves
 * update one entity. Each method follows the same order: create if needed, SetEntityCommon,
 * geometry, values copied from panelStyle, then CreateRouteInfomationText with an anchor point and
 * the entity. The wall methods cover a two-point wall, a wall from three points, and three arc
 * styles, and the floor methods cover two corners, a fixed-size placement, three points and a free
 * polygon.
 */
using System;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Drawing.Text;

namespace ValleLia.Commands.Architecture
{
	public partial class FrameCreate
	{
		/// <summary>
		/// Lays out a straight wall whose centre line runs from basePoint to the cursor. Vector is
		/// the unit direction, Normal is fixed to Point.ZVector, and BreadthOfWall is the distance
		/// between the two ends.
		/// </summary>
		private void CreateWall2( Point basePoint, SelectedPoint movePoint)
		{
			Point firstPoint = basePoint;
			Point secondPoint = movePoint.Point;
			double depth = panelStyle.Depth;
			// Giving both ends the same Z makes the direction and the breadth ignore any height
			// difference between the picks; e.g. (0,0,5) to (3,4,0) yields a breadth of 5.
			firstPoint.Z = depth;
			secondPoint.Z = depth;
			Point direction = secondPoint - firstPoint;
			Point unitVector = direction.UnitVector();
			Point preVectorY = Point.ZVector;
			Point preVectorX = Point.Cross(unitVector, preVectorY);
			// The wall entity is created once and then reused, so later calls only overwrite its
			// properties.
			if (entityWall == null)
			{
				entityWall = (Entities.Architecture.AWall)CreateEntity( typeof(Entities.Architecture.AWall));
			}
			SetEntityCommon();
			entityWall.Vector = unitVector;
			entityWall.Normal = preVectorY;
			entityWall.BreadthOfWall = firstPoint.Distance(secondPoint);
			entityWall.ThicknessOfWall = panelStyle.Thickness;
			entityWall.Depth = panelStyle.Depth;
			// The ends go back to Z = 0 so the base point is built at zero height and is raised
			// only by the floor height added below.
			firstPoint.Z = 0;
			secondPoint.Z = 0;
			// 原点位置
			//        --------------
			//1      ==============
			//       --------------
			//-------
			//                 -------
			//       --------------
			//        --------------
			//     2  ==============
			//        --------------
			if (panelStyle.Position == 0)
			{
				// Position 0 moves the base half a thickness against YVector, 1 keeps the centre
				// line, and 2 moves it half a thickness along YVector; e.g. ends (0,0) and (4,0)
				// with thickness 0.2 give the midpoint (2,0), shifted by 0.1.
				Point halfThickness = entityWall.YVector * (entityWall.ThicknessOfWall * 0.5);
				Point shiftedCenter = (firstPoint + secondPoint) / 2 - halfThickness;
				entityWall.BasePoint = shiftedCenter;
			}
			else if (panelStyle.Position == 1)
			{
				Point center = (firstPoint + secondPoint) / 2;
				entityWall.BasePoint = center;
			}
			else if (panelStyle.Position == 2)
			{
				Point halfThickness = entityWall.YVector * (entityWall.ThicknessOfWall * 0.5);
				Point shiftedCenter = (firstPoint + secondPoint) / 2 + halfThickness;
				entityWall.BasePoint = shiftedCenter;
			}

			FrameCreateStylePanel panel = panelStyle;
			// The height looked up for the selected floor name is applied along Normal, which is
			// +Z here; e.g. a height of 3 lifts a base at Z 0 to Z 3.
			double baseHeight = FloorHeightSetting.GetHeight(panel.SelectedFloorName, 0);
			Point heightOffset = entityWall.Normal * baseHeight;
			Point raisedBasePoint = entityWall.BasePoint + heightOffset; ;
			entityWall.BasePoint = raisedBasePoint;
			entityWall.IntervalFromBottom = panelStyle.IntervalFromBottom;
			entityWall.BaseFloorName = panelStyle.SelectedFloorName;
			entityWall.WallMaterialName = panelStyle.WallMaterialName;
			entityWall.FireProof = panelStyle.FireProof;
			CreateRouteInfomationText(movePoint, entityWall);
		}
		/// <summary>
		/// Overload that takes the first committed pick as the wall start, so selectPoint must hold
		/// at least one point. GC.KeepAlive keeps this instance reachable until the wall has been
		/// built.
		/// </summary>
		private void CreateWall2(SelectedPoint movePoint)
		{
			Point basePoint = selectPoint[0].Point;
			CreateWall2(basePoint, movePoint);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds a straight wall from three picks and the cursor. Picks 0 and 1 span one side, the
		/// thickness, and pick 2 and the cursor give the two ends along the perpendicular
		/// direction. selectPoint must hold at least three points.
		/// </summary>
		private void CreateWall3(SelectedPoint movePoint)
		{
			SelectedPoint selectPoint0 = selectPoint[0];
			SelectedPoint selectPoint1 = selectPoint[1];
			SelectedPoint selectPoint2 = selectPoint[2];

			if (entityWall == null)
			{
				entityWall = (Entities.Architecture.AWall)CreateEntity(typeof(Entities.Architecture.AWall));
			}
			SetEntityCommon();


			// vector runs from pick 1 to pick 0; crossing it with the cursor's normal gives
			// xVector, the in-plane direction perpendicular to that side.
			Point vector=( selectPoint0.Point - selectPoint1.Point).UnitVector();
			Point normal= movePoint.Normal;
			Point xVector = Point.Cross(vector, normal);
			entityWall.Vector= xVector;
			entityWall.Normal=normal;
			// lineBase passes through the middle of the first side along xVector, so projecting
			// pick 2 and the cursor onto it places the wall ends on that line however far they lie
			// to either side of it.
			Line lineBase = new Line();
			Point p1 = selectPoint0.Point;
			Point p2= selectPoint1.Point;
			Point centerPoint = (p1+ p2)/ 2;
			lineBase.S=centerPoint;
			Point v = (xVector) * 1;
			Point v1 = lineBase.S + v;
			lineBase.E=v1;
			Point intersectionPoint0 = lineBase.Project(selectPoint2.Point);
			Point intersectionPoint1 = lineBase.Project(movePoint.Point);
			// e.g. picks (0,0.2) and (0,0) with normal +Z give xVector (1,0,0); pick 2 at x 0 and
			// the cursor at x 5 give thickness 0.2, breadth 5 and base point (2.5,0.1).
			double thicknessOfWall =  selectPoint0.Point.Distance(selectPoint1.Point);
			double breadthOfWall =  intersectionPoint0.Distance(intersectionPoint1);
			entityWall.ThicknessOfWall= thicknessOfWall;
			entityWall.BreadthOfWall= breadthOfWall;
			// The longer measure always becomes BreadthOfWall. When the projected span is shorter
			// than the first side, the two values are swapped and Vector turns to the first side's
			// direction, so a short drag yields a wall running along picks 0 and 1.
			if (entityWall.BreadthOfWall< entityWall.ThicknessOfWall)
			{
				entityWall.Vector = vector;
				entityWall.ThicknessOfWall=breadthOfWall;
				entityWall.BreadthOfWall= thicknessOfWall;
			}


			entityWall.Depth = panelStyle.Depth;


			// The base point is the midpoint of the two projections, which lies on lineBase and so
			// halfway across the first side.
			Point basePoint=(intersectionPoint0 + intersectionPoint1)/2;			
			entityWall.BasePoint= basePoint;



			entityWall.IntervalFromBottom = panelStyle.IntervalFromBottom;
			entityWall.BaseFloorName = panelStyle.SelectedFloorName;
			entityWall.WallMaterialName = panelStyle.WallMaterialName;
			entityWall.FireProof = panelStyle.FireProof;
			CreateRouteInfomationText(movePoint, entityWall);
		}

		/// <summary>
		/// Builds an arc wall from a centre pick, a start pick and the swept angle under the
		/// cursor, so selectPoint must hold at least two points. Both picks are placed at the
		/// height FloorHeightSetting returns for the selected floor and the panel's
		/// IntervalFromBottom.
		/// </summary>
		private void CreateWallArcType1(SelectedAngleOnPlane moveAngle)
		{
			Point basePoint = selectPoint[0].Point;
			Point arcStart = selectPoint[1].Point;
			FrameCreateStylePanel panel = panelStyle;
			double baseHeight = FloorHeightSetting.GetHeight(panel.SelectedFloorName, panel.IntervalFromBottom);
			basePoint.Z = baseHeight;
			arcStart.Z = baseHeight;
			if (entityWall == null)
			{
				entityWall = (Entities.Architecture.AWall)CreateEntity( typeof(Entities.Architecture.AWall));
			}

			// arcEnd is arcStart rotated about the centre by the angle, which the later
			// Angle.ToRadian calls treat as degrees.
			double angle = moveAngle.Angle;
			Point arcEnd = arcStart;
			arcEnd -= basePoint;
			arcEnd.RotateZ(angle);
			arcEnd += basePoint;
			// A negative sweep is turned into a positive one by swapping the ends, so the formulas
			// below only see an angle of 0 or more.
			if (angle < 0)
			{
				Point tempPoint = arcEnd;
				arcEnd = arcStart;
				arcStart = tempPoint;
				angle = angle * -1;
			}
			Point normal = selectPoint[0].Normal;
			Line baseLine = new Line(basePoint, arcStart);
			Line arcLine=new Line( basePoint, arcEnd);
			Point vector1 = baseLine.Vector;
			Point vector2 = arcLine.Vector;
			// Position 0 moves both ends by half the panel thickness along the radial line
			// vectors, Position 2 moves them the opposite way, and Position 1 leaves them alone;
			// length below is measured after this shift.
			if (panelStyle.Position == 0)
			{
				Point p1 = vector1 *(panelStyle.Thickness / 2);
				arcStart += p1;
				Point p2 = vector2 * (panelStyle.Thickness / 2);
				arcEnd += p2;
			} else if (panelStyle.Position == 2)
			{
				Point m1 = vector1 * (panelStyle.Thickness / 2);
				arcStart -= m1;
				Point m2 = vector2 * (panelStyle.Thickness / 2);
				arcEnd -= m2;
			}
			SetEntityCommon();
			// With radius L and sweep θ, arcBase = 2·L·sin(θ/2) is the chord and arcHeigth =
			// L·cos(θ/2) is the distance from the centre to the chord; e.g. L 5 and θ 90 give a
			// chord of 7.07, arcHeigth 3.54 and OffsetOfArc 1.46.
			double length = arcStart.Distance(basePoint);
			double angle1 =  angle * 0.5;
			double arcBase = System.Math.Sin(Angle.ToRadian(angle1)) * length * 2;
			double arcHeigth = System.Math.Cos(Angle.ToRadian(angle1)) * length;
			// Vector runs from arcEnd to arcStart, along the chord.
			Line baseLine2 = new Line(arcEnd,arcStart);
			Point v = baseLine2.Vector;
			entityWall.Vector = v;
			entityWall.Normal = normal;
			// The chord midpoint lies along the sum of the two radial vectors. Above 180 degrees
			// arcHeigth is negative, so subtracting it moves the base the same way the addition
			// does below 180, and OffsetOfArc then exceeds the radius.
			if (angle < 180)
			{
				Point psum = vector1 + vector2;
				Point pv = psum.UnitVector()* arcHeigth;
				Point pd = basePoint + pv;
				entityWall.BasePoint = pd;
			}
			else
			{
				Point msum = vector1 + vector2;
				Point mv = msum.UnitVector() * arcHeigth;
				Point md = basePoint - mv;
				entityWall.BasePoint = md;
			}
			entityWall.BreadthOfWall = arcBase;
			entityWall.OffsetOfArc = length - arcHeigth;
			entityWall.ThicknessOfWall = panelStyle.Thickness;
			entityWall.Depth = panelStyle.Depth;
			entityWall.IntervalFromBottom = panelStyle.IntervalFromBottom;
			entityWall.BaseFloorName = panelStyle.SelectedFloorName;
			entityWall.WallMaterialName = panelStyle.WallMaterialName;
			entityWall.FireProof = panelStyle.FireProof;
			AWall entityTemp = entityWall;
			// The route text is anchored at the start pick, not at the cursor.
			CreateRouteInfomationText(selectPoint[1], entityTemp);
		}
		/// <summary>
		/// Builds an arc wall whose chord runs from the first pick to the cursor and whose bulge,
		/// OffsetOfArc, comes from the panel; a negative offset bulges to the other side of the
		/// chord.
		/// </summary>
		private void CreateWallArcType2(SelectedPoint movePoint)
		{
			Point firstPoint = selectPoint[0].Point;
			Point secondPoint = movePoint.Point;
			double depth = panelStyle.Depth;
			firstPoint.Z = depth;
			secondPoint.Z = depth;
			Point direction = secondPoint - firstPoint;
			Point unitVector = direction.UnitVector();
			Point preVectorY = Point.ZVector;
			Point preVectorX = Point.Cross(unitVector, preVectorY);
			if (entityWall == null)
			{
				entityWall = (Entities.Architecture.AWall)CreateEntity(typeof(Entities.Architecture.AWall));
			}
			SetEntityCommon();
			entityWall.Vector = unitVector;
			entityWall.Normal = preVectorY;
			entityWall.BreadthOfWall = firstPoint.Distance(secondPoint);
			entityWall.ThicknessOfWall = panelStyle.Thickness;
			entityWall.Depth = panelStyle.Depth;

			Point basePoint = (firstPoint + secondPoint) / 2;
			entityWall.BasePoint = basePoint;
			entityWall.IntervalFromBottom = panelStyle.IntervalFromBottom;
			entityWall.BaseFloorName = panelStyle.SelectedFloorName;
			entityWall.OffsetOfArc = panelStyle.OffsetOfArc;

			// reverseBulge marks a bulge toward −YVector. It flips the meaning of "outward" in the face
			// shifts below.
			bool reverseBulge = false;
			if (entityWall.OffsetOfArc < 0)
			{
				reverseBulge = true;
			}

			double breadthWall = entityWall.BreadthOfWall;
			double offsetArc = entityWall.OffsetOfArc;

			// For chord b and bulge s, angle = 2·atan2(2s, b) is half the central angle and radius
			// = b / (2·sin angle); e.g. b 8 and s 2 give angle 53.13 degrees and radius 5, and the
			// centre sits radius − s = 3 along YVector from the chord middle. A negative s makes
			// both angle and radius negative, which moves the centre to the −YVector side.
			double angle = System.Math.Atan2(offsetArc * 2, breadthWall) * 2;
			double radius = breadthWall / (System.Math.Sin(angle) * 2);
			Point v1 = entityWall.Vector * entityWall.BreadthOfWall / 2;
			Point  endPoint = entityWall.BasePoint - v1;
			Point v2 = entityWall.Vector * entityWall.BreadthOfWall / 2;
			Point  topEndPoint = entityWall.BasePoint + v2;
			Point centerOffset = entityWall.YVector*(radius - offsetArc);
			Point centerPoint = entityWall.BasePoint + centerOffset;
			// normal1 and normal2 follow the lines from the centre to each chord end, and the face
			// shifts below move the ends along them.
			Line  lineBase = new Line(centerPoint,endPoint);
			Point   normal1 = lineBase.Vector;
			Line   lineArc=new Line (centerPoint, topEndPoint);
			Point   normal2 = lineArc.Vector;
			// For a non-zero chord, a zero offset yields angle 0 and an infinite radius, so the
			// arc formulas are skipped and only the straight-wall shift at the end applies.
			if (entityWall.OffsetOfArc != 0)
			{
				double xLocate = radius;
				// Positions 2 and 0 move the ends by half the thickness along opposite signs of
				// normal1 and normal2, and reverseBulge flips that sign; xLocate becomes the
				// radius plus or minus half the thickness to match.
				if (panelStyle.Position == 2)
				{
					if (reverseBulge)
					{
						Point p1 = normal1 * entityWall.ThicknessOfWall / 2;
						endPoint += p1;
						Point p2 = normal2 * entityWall.ThicknessOfWall / 2;
						topEndPoint += p2;
					}
					else
					{
						Point p3 = -normal1 * entityWall.ThicknessOfWall / 2;
						endPoint += p3;
						Point p4 = -normal2 * entityWall.ThicknessOfWall / 2;
						topEndPoint += p4;
					}
					xLocate = entityWall.ThicknessOfWall * 0.5 + radius;
				}
				else if (panelStyle.Position == 0)
				{
					if (reverseBulge)
					{
						Point m1 = -normal1 * entityWall.ThicknessOfWall / 2;
						endPoint += m1;
						Point m2 = -normal2 * entityWall.ThicknessOfWall / 2;
						topEndPoint += m2;
					}
					else
					{
						Point p5 = normal1 * entityWall.ThicknessOfWall / 2;
						endPoint += p5;
						Point p6 = normal2 * entityWall.ThicknessOfWall / 2;
						topEndPoint += p6;
					}
					xLocate = radius - entityWall.ThicknessOfWall * 0.5;
				}
				// The chord and bulge are rebuilt for radius xLocate at the same angle; e.g.
				// radius 5, angle 53.13 degrees and Position 2 with thickness 0.2 give xLocate
				// 5.1, breadth 8.16 and OffsetOfArc 2.04.
				double downLocate = System.Math.Cos(angle) * xLocate;
				double breadth=  System.Math.Sin(angle) * xLocate * 2;
				entityWall.BreadthOfWall = breadth;
				entityWall.OffsetOfArc = xLocate - downLocate;
				// The new base point is the midpoint of the shifted ends.
				Point newBasePoint = (endPoint + topEndPoint) / 2;
				entityWall.BasePoint = newBasePoint;
			} else if (panelStyle.Position == 2)
			{
				Point m= entityWall.YVector * entityWall.ThicknessOfWall / 2;
				Point newBasePoint = entityWall.BasePoint + m;
				entityWall.BasePoint = newBasePoint;
			} else if (panelStyle.Position == 0)
			{
				Point m = - entityWall.YVector * entityWall.ThicknessOfWall / 2;
				Point newBasePoint = entityWall.BasePoint + m;
				entityWall.BasePoint = newBasePoint;
			}
			entityWall.WallMaterialName = panelStyle.WallMaterialName;
			entityWall.FireProof = panelStyle.FireProof;
			CreateRouteInfomationText(movePoint, entityWall);
		}

		/// <summary>
		/// Builds an arc wall from two end picks and a point on the bulge. With only one committed
		/// pick, the cursor is the second end and the bulge point is the chord midpoint, which
		/// gives offset 0 and a straight preview; with two or more picks, the cursor sets the
		/// bulge.
		/// </summary>
		private void CreateWallArcType3(SelectedPoint movePoint)
		{
			Point firstPoint = selectPoint[0].Point;
			Point secondPoint;
			if (selectPoint.Count >= 2)
			{
				secondPoint = selectPoint[1].Point;
			}
			else
			{
				secondPoint = movePoint.Point;
			}

			Point arcPoint;
			if (selectPoint.Count >= 2)
			{
				arcPoint = movePoint.Point;
			}
			else
			{
				arcPoint = (firstPoint + secondPoint) / 2;
			}
			double depth = panelStyle.Depth;
			firstPoint.Z = depth;
			secondPoint.Z = depth;
			arcPoint.Z = depth;
			Point direction = secondPoint - firstPoint;
			Point unitVector = direction.UnitVector();
			Point preVectorY = Point.ZVector;
			Point preVectorX = Point.Cross(unitVector, preVectorY);
			if (entityWall == null)
			{
				entityWall = (Entities.Architecture.AWall)CreateEntity(typeof(Entities.Architecture.AWall));
			}
			SetEntityCommon();
			entityWall.Vector = unitVector;
			entityWall.Normal = preVectorY;
			entityWall.BreadthOfWall = firstPoint.Distance(secondPoint);
			entityWall.ThicknessOfWall = panelStyle.Thickness;
			entityWall.Depth = panelStyle.Depth;

			Point basePoint = (firstPoint + secondPoint) / 2;
			entityWall.BasePoint = basePoint;
			entityWall.IntervalFromBottom = panelStyle.IntervalFromBottom;
			entityWall.BaseFloorName = panelStyle.SelectedFloorName;
			Line lineArc = new Line(firstPoint, secondPoint);
			// The bulge is the plan (XY) distance of the arc point from the chord line.
			double offset = lineArc.DistanceXY(arcPoint);
			// 凸部が外部
			bool reverseBulge = false;
			Point normal1 = entityWall.YVector;
			Point baseOfOffset = (firstPoint + secondPoint) / 2;
			Line line1 = new Line(baseOfOffset, arcPoint);
			Point normalOffset = line1.Vector;
			// When the direction from the chord middle to the arc point is more than 90 from
			// YVector, the bulge is on the −YVector side, so the offset becomes negative and
			// reverseBulge is set, matching the sign rule of CreateWallArcType2.
			if (normalOffset.Angle(normal1) > 90)
			{
				offset = - offset;
				reverseBulge = true;
			}

			entityWall.OffsetOfArc = offset;

			double breadthWall = entityWall.BreadthOfWall;
			double offsetArc = entityWall.OffsetOfArc;

			// From here the geometry matches CreateWallArcType2: half central angle, radius,
			// centre, face shifts by Position, and the rebuilt chord and bulge.
			double angle = System.Math.Atan2(offsetArc * 2, breadthWall) * 2;
			double radius = breadthWall / (System.Math.Sin(angle) * 2);
			Point v1 = entityWall.Vector * entityWall.BreadthOfWall / 2;
			Point endPoint = entityWall.BasePoint - v1;
			Point v2 = entityWall.Vector * entityWall.BreadthOfWall / 2;
			Point topEndPoint = entityWall.BasePoint + v2;
			Point centerOffset = entityWall.YVector * (radius - offsetArc);
			Point centerPoint = entityWall.BasePoint + centerOffset;
			Line lineBase = new Line(centerPoint, endPoint);
			Point normal1_1 = lineBase.Vector;
			Line lineArc1 = new Line(centerPoint, topEndPoint);
			Point normal2_1 = lineArc1.Vector;
			if (entityWall.OffsetOfArc != 0.0)
			{
				double xLocate = radius;
				if (panelStyle.Position == 2)
				{
					if (reverseBulge)
					{
						Point p1 = normal1_1 * entityWall.ThicknessOfWall / 2;
						endPoint += p1;
						Point p2 = normal2_1 * entityWall.ThicknessOfWall / 2;
						topEndPoint += p2;
					}
					else
					{
						Point p3 = -normal1_1 * entityWall.ThicknessOfWall / 2;
						endPoint += p3;
						Point p4 = -normal2_1 * entityWall.ThicknessOfWall / 2;
						topEndPoint += p4;
					}
					xLocate = entityWall.ThicknessOfWall * 0.5 + radius;
				}
				else if (panelStyle.Position == 0)
				{
					if (reverseBulge)
					{
						Point m1 = -normal1_1 * entityWall.ThicknessOfWall / 2;
						endPoint += m1;
						Point m2 = -normal2_1 * entityWall.ThicknessOfWall / 2;
						topEndPoint += m2;
					}
					else
					{
						Point p5 = normal1_1 * entityWall.ThicknessOfWall / 2;
						endPoint += p5;
						Point p6 = normal2_1 * entityWall.ThicknessOfWall / 2;
						topEndPoint += p6;
					}
					xLocate = radius - entityWall.ThicknessOfWall * 0.5;
				}
				double downLocate = System.Math.Cos(angle) * xLocate;
				double breadth = System.Math.Sin(angle) * xLocate * 2;
				entityWall.BreadthOfWall = breadth;
				entityWall.OffsetOfArc = xLocate - downLocate;
				Point newBasePoint = (endPoint + topEndPoint) / 2;
				entityWall.BasePoint = newBasePoint;
			}
			else if (panelStyle.Position == 2)
			{
				Point m = entityWall.YVector * entityWall.ThicknessOfWall / 2;
				Point newBasePoint = entityWall.BasePoint + m;
				entityWall.BasePoint = newBasePoint;
			}
			else if (panelStyle.Position == 0)
			{
				Point m = -entityWall.YVector * entityWall.ThicknessOfWall / 2;
				Point newBasePoint = entityWall.BasePoint + m;
				entityWall.BasePoint = newBasePoint;
			}
			entityWall.WallMaterialName = panelStyle.WallMaterialName;
			entityWall.FireProof = panelStyle.FireProof;
			CreateRouteInfomationText(movePoint, entityWall);
			
		}
	    /// <summary>
	    /// Builds a rectangular floor from the first pick and the cursor as opposite corners,
	    /// oriented by the cursor's Vector and Normal.
	    /// </summary>
	    private void CreateFloor1(SelectedPoint movePoint)
		{
			Point normalPlane = Point.Empty;
			SelectedPoint selPoint0 = selectPoint[0];
			normalPlane = movePoint.Normal;
			Point yVector = movePoint.Vector;
			Point xVector = Point.Cross(yVector, normalPlane);
			if (entityFloor == null)
			{
				entityFloor = (Entities.Architecture.AFloor)CreateEntity(typeof(Entities.Architecture.AFloor));
			}
			// Both corners are mapped into the plane's own coordinates, so the width and height
			// are the absolute X and Y differences there; e.g. plane coordinates (0,0) and (6,4)
			// give width 6 and height 4.
			Matrix m = Matrix.ToPlane(normalPlane, yVector);
			Matrix mImage = Matrix.FromPlane(normalPlane, yVector);
			Point startPoint = selPoint0.Point * m;
			Point endPoint = movePoint.Point * m;
			startPoint.Z = endPoint.Z;
			SetEntityCommon();
			entityFloor.Vector = yVector;
			entityFloor.Normal = normalPlane;
			entityFloor.NormalOfUpper = normalPlane;
			entityFloor.ThicknessOfSlab = panelStyle.Thickness;
			// The base point is the midpoint of the two world-space corners, which is also the
			// rectangle's centre.
			Point pos = (selPoint0.Point + movePoint.Point) * 0.5;
			entityFloor.BasePoint = pos;
			entityFloor.IntervalFromTop = panelStyle.IntervalFromTop;
			entityFloor.BaseFloorName = panelStyle.SelectedFloorName;
			Rectangle rect = new Rectangle();
			Point c = entityFloor.BasePoint;
			rect.Center = c;
			Point v = entityFloor.Vector;
			rect.Vector = v;
			Point n = entityFloor.Normal;
			rect.Normal = n;
			rect.Width = System.Math.Abs(startPoint.X - endPoint.X);
			rect.Height = System.Math.Abs(startPoint.Y - endPoint.Y);
			PointArray pa = new PointArray();
			// The four points rect.Edge returns for indices 0 to 3 become the floor outline passed
			// to SetPoints.
			for (int i = 0; i < 4; i++)
			{
				Point point = rect.Edge(i);
				pa.Add(point);
			}
			entityFloor.SetPoints(pa);
			entityFloor.FloorMaterialName = panelStyle.FloorMaterialName;
			entityFloor.FireProof = panelStyle.FireProof;
			CreateRouteInfomationText(movePoint, entityFloor);
		}

		/// <summary>
		/// Places a floor of the panel's Width and Height at the cursor, taking the cursor as the
		/// point named by panelStyle.Alignment; any other alignment keeps the cursor as the centre.
		/// </summary>
		private void CreateFloor2(SelectedPoint movePoint)
		{
			if (entityFloor == null)
			{
				entityFloor = (Entities.Architecture.AFloor)CreateEntity( typeof(Entities.Architecture.AFloor));
			}
			SetEntityCommon();
			entityFloor.Vector = movePoint.Vector;
			entityFloor.Normal = movePoint.Normal;
			entityFloor.NormalOfUpper = movePoint.Normal;
			entityFloor.ThicknessOfSlab = panelStyle.Thickness;
			entityFloor.BasePoint = movePoint.Point;
			// Each branch moves the base from the cursor to the centre by half the width along
			// ±Vector and half the height along ±YVector; e.g. LeftTop with width 4 and height 2
			// adds Vector·2 + YVector·1. These shifts read entityFloor.Width and Height before
			// SetPoints below writes this call's outline.
			if (panelStyle.Alignment == Drawing.Text.Alignment.LeftTop)
			{
				Point mN = entityFloor.YVector * entityFloor.Height * 0.5;
				Point mLT = entityFloor.Vector * entityFloor.Width * 0.5 + mN;
				Point mB = entityFloor.BasePoint + mLT;
				entityFloor.BasePoint = mB;
			}
			else if (panelStyle.Alignment == Drawing.Text.Alignment.LeftBottom)
			{
				Point pN = entityFloor.YVector * entityFloor.Height * 0.5;
				Point pLT = entityFloor.Vector * entityFloor.Width * 0.5 - pN;
				Point pB = entityFloor.BasePoint + pLT;
				entityFloor.BasePoint = pB;
			}
			else if (panelStyle.Alignment == Drawing.Text.Alignment.RightTop)
			{
				Point pN = entityFloor.YVector * entityFloor.Height * 0.5;
				Point pLT = -entityFloor.Vector * entityFloor.Width * 0.5 + pN;
				Point pB = entityFloor.BasePoint + pLT;
				entityFloor.BasePoint = pB;
			}
			else if (panelStyle.Alignment == Drawing.Text.Alignment.RightBottom)
			{
				Point mN = entityFloor.YVector * entityFloor.Height * 0.5;
				Point mLT = -entityFloor.Vector * entityFloor.Width * 0.5 - mN;
				Point mB = entityFloor.BasePoint + mLT;
				entityFloor.BasePoint = mB;
			}
			else if (panelStyle.Alignment == Drawing.Text.Alignment.Top)
			{
				Point m = entityFloor.YVector * entityFloor.Height * 0.5;
				Point p = entityFloor.BasePoint + m;
				entityFloor.BasePoint = p;
			}
			else if (panelStyle.Alignment == Drawing.Text.Alignment.Bottom)
			{
				Point m = - entityFloor.YVector * entityFloor.Height * 0.5;
				Point p = entityFloor.BasePoint + m;
				entityFloor.BasePoint = p;
			}
			else if (panelStyle.Alignment == Drawing.Text.Alignment.Left)
			{
				Point m = entityFloor.Vector * entityFloor.Width * 0.5;
				Point p = entityFloor.BasePoint + m;
				entityFloor.BasePoint = p;
			}
			else if (panelStyle.Alignment == Drawing.Text.Alignment.Right)
			{
				Point m = - entityFloor.Vector * entityFloor.Width * 0.5;
				Point p = entityFloor.BasePoint + m;
				entityFloor.BasePoint = p;
			}
			entityFloor.IntervalFromTop = panelStyle.IntervalFromTop;
			entityFloor.BaseFloorName = panelStyle.SelectedFloorName;
			Rectangle rect = new Rectangle();
			Point c = entityFloor.BasePoint;
			rect.Center = c;
			Point v = entityFloor.Vector;
			rect.Vector = v;
			Point n = entityFloor.Normal;
			rect.Normal = n;
			// The outline itself is sized from the panel values and centred on the shifted base
			// point.
			rect.Width = panelStyle.Width;
			rect.Height = panelStyle.Height;
			PointArray pa = new PointArray();
			for (int i = 0; i < 4; i++)
			{
				Point point = rect.Edge(i);
				pa.Add(point);
			}
			entityFloor.SetPoints(pa);
			entityFloor.FloorMaterialName = panelStyle.FloorMaterialName;
			entityFloor.FireProof = panelStyle.FireProof;
			CreateRouteInfomationText(movePoint, entityFloor);
		}

		/// <summary>
		/// Builds a floor from three picks and the cursor in the same way CreateWall3 does. Picks 0
		/// and 1 give one side, which becomes the rectangle's Height, and pick 2 and the cursor,
		/// projected on the line through that side's middle along Vector, give the Width and the
		/// centre. No swap of width and height is made here, and at least three committed picks are
		/// needed.
		/// </summary>
		private void CreateFloor3(SelectedPoint movePoint)
		{
			SelectedPoint s0 = selectPoint[0];
			SelectedPoint s1 = selectPoint[1];
			SelectedPoint s2 = selectPoint[2];
			Point v = s0.Point - s1.Point;
			Point p0 = v.UnitVector();
			Point p1 = movePoint.Normal;


			// Vector is the cross product of the side direction, from pick 1 to pick 0, and the
			// cursor's normal, which makes it perpendicular to that side within the floor plane.
			Point v2 = Point.Cross(p0, p1);
			if (entityFloor == null)
			{
				entityFloor = (Entities.Architecture.AFloor)CreateEntity(typeof(Entities.Architecture.AFloor));
			}

			SetEntityCommon();
			entityFloor.Vector = v2;
			entityFloor.Normal = p1;
			entityFloor.NormalOfUpper = p1;
			entityFloor.ThicknessOfSlab = panelStyle.Thickness;
			
			Line lineBase = new Line();
			Point p = (s0.Point + s1.Point)/ 2;
			lineBase.S = p;
			Point v11 = (v2) * 1;
			Point v12 = lineBase.S + v11;
			lineBase.E = v12;
			Point centerPoint0 = lineBase.Project(s2.Point);
			Point centerPoint1 = lineBase.Project(movePoint.Point);

			// e.g. picks (0,4) and (0,0) with normal +Z give Vector (1,0,0); pick 2 at x 0 and the
			// cursor at x 6 give width 6, height 4 and centre (3,2).
			Point p2 = (centerPoint0 + centerPoint1) / 2;
			entityFloor.BasePoint = p2;
			entityFloor.IntervalFromTop = panelStyle.IntervalFromTop;
			entityFloor.BaseFloorName = panelStyle.SelectedFloorName;
			Rectangle rect = new Rectangle();
			Point c = entityFloor.BasePoint;
			rect.Center = c;
			Point v1 = entityFloor.Vector;
			rect.Vector = v1;
			Point n = entityFloor.Normal;
			rect.Normal = n;
			rect.Width = centerPoint0.Distance(centerPoint1);
			rect.Height = s0.Point.Distance(s1.Point);
			PointArray pa = new PointArray();
			for (int i = 0; i < 4; i++)
			{
				Point point = rect.Edge(i);
				pa.Add(point);
			}
			entityFloor.SetPoints(pa);
			entityFloor.FloorMaterialName = panelStyle.FloorMaterialName;
			entityFloor.FireProof = panelStyle.FireProof;
			CreateRouteInfomationText(movePoint, entityFloor);
		}

		/// <summary>
		/// Builds a polygon floor from every committed pick plus the cursor point when movePoint is
		/// not null, oriented by the first pick's Normal and Vector; selectPoint must hold at least
		/// one point.
		/// </summary>
		private void CreateFloor4(SelectedPoint movePoint)
		{

			SelectedPoint point= selectPoint[0];
			Point normal = point.Normal;
			Point   vector = point.Vector;
			PointArray ptArry = new PointArray();
			for (int i=0; i< selectPoint.Count;i++)
			{
				Point p = selectPoint[i].Point;
				ptArry.Add(p);
			}

			if (movePoint != null)
			{
				ptArry.Add(movePoint.Point);
			}

			// A temporary Polyface holding the same points supplies the bounding Rectangle whose
			// Center becomes the floor's base point; the floor outline itself is the raw point
			// list, not that rectangle.
			Polyface polyFace=new Polyface();
			Point center=  ptArry.CenterPoint;
			polyFace.Point = center;
			polyFace.Vector = vector;
			polyFace.Normal = normal;
			polyFace.SetPoints(ptArry);
			Rectangle rect= polyFace.GetRange();
			if (entityFloor == null)
			{
				entityFloor = (Entities.Architecture.AFloor)CreateEntity(typeof(Entities.Architecture.AFloor));
			}
			SetEntityCommon();
			entityFloor.Vector = vector;
			entityFloor.Normal = normal;
			entityFloor.NormalOfUpper = normal;
			entityFloor.ThicknessOfSlab = panelStyle.Thickness;
			entityFloor.BasePoint = rect.Center;
			entityFloor.IntervalFromTop = panelStyle.IntervalFromTop;
			entityFloor.BaseFloorName = panelStyle.SelectedFloorName;
			entityFloor.SetPoints(ptArry);
			entityFloor.FloorMaterialName = panelStyle.FloorMaterialName;
			entityFloor.FireProof = panelStyle.FireProof;
			// The route text is anchored at the first pick, so it stays in place while the cursor
			// moves.
			CreateRouteInfomationText(point, entityFloor);
		}

		/// <summary>
		/// Ceiling counterpart of CreateFloor1: it builds the same two-corner rectangle in the
		/// cursor's plane, but sets Thickness and IntervalFromBottom and copies no material or fire
		/// rating.
		/// </summary>
		private void CreateCeiling1(SelectedPoint movePoint)
		{
			Point normalPlane = Point.Empty;
			SelectedPoint selPoint0 = selectPoint[0];
			normalPlane = movePoint.Normal;
			Point yVector = movePoint.Vector;
			Point xVector = Point.Cross(yVector, normalPlane);
			if (entityCeiling == null)
			{
				entityCeiling = (Entities.Architecture.ACeiling)CreateEntity(typeof(Entities.Architecture.ACeiling));
			}

			Matrix m = Matrix.ToPlane(normalPlane, yVector);
			Matrix mImage = Matrix.FromPlane(normalPlane, yVector);
			Point startPoint = selPoint0.Point * m;
			Point endPoint = movePoint.Point * m;
			startPoint.Z = endPoint.Z;
			SetEntityCommon();
			entityCeiling.Vector = yVector;
			entityCeiling.Normal = normalPlane;
			entityCeiling.NormalOfUpper = normalPlane;
			entityCeiling.Thickness = panelStyle.Thickness;
			Point pos = (selPoint0.Point + movePoint.Point) * 0.5;
			entityCeiling.BasePoint = pos;
			entityCeiling.IntervalFromBottom = panelStyle.IntervalFromBottom;
			entityCeiling.BaseFloorName = panelStyle.SelectedFloorName;
			Rectangle rect = new Rectangle();
			Point c = entityCeiling.BasePoint;
			rect.Center = c;
			Point v = entityCeiling.Vector;
			rect.Vector = v;
			Point n = entityCeiling.Normal;
			rect.Normal = n;
			rect.Width = System.Math.Abs(startPoint.X - endPoint.X);
			rect.Height = System.Math.Abs(startPoint.Y - endPoint.Y);
			PointArray pa = new PointArray();
			for (int i = 0; i < 4; i++)
			{
				Point point = rect.Edge(i);
				pa.Add(point);
			}
			entityCeiling.SetPoints(pa);
			CreateRouteInfomationText(movePoint, entityCeiling);
		}
	}
}
