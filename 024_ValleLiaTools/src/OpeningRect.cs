/*
 * Represents an opening as a polygon outline held in a 2D point array, with operations that move,
 * scale, rotate and mirror that outline in place. The opening can test points against the outline,
 * test overlap with another area, and compute a bounding rectangle. Its main job is cutting a
 * segment: the public Cut splits the cleaned outline into areas with DivideTwist. The private Cut
 * then triangulates each area and trims the segment against every triangle, keeping only the
 * pieces that lie outside the opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;

namespace ValleLia.Tools
{
    [Serializable]
	public class OpeningRect : Opening
	{
		/// <summary>
		/// Outline vertices owned by this opening. The constructor stores a clone, and a null input
		/// gives an empty outline, for which Contains and IsConvexOutline return false.
		/// </summary>
		protected Point2DArray points;
		internal OpeningRect(Point2DArray point2DArray)
		{
			if(point2DArray != null)
			{
				points = point2DArray.Clone();
			}
			else
			{
				points = new Point2DArray();
			}
		}

		/// <summary>
		/// Each point is read, shifted and written back, so the change reaches the array even when
		/// indexing yields a copy.
		/// </summary>
		public virtual void ModifyOpeningPoints(double xMove, double yMove)
		{
			for(int i = 0; i < points.Count; ++i)
			{
				Point2D item = points[i];
				item.X = item.X + xMove;
				item.Y = item.Y + yMove;
				points[i] = item;
			}
		}

		public virtual Opening Clone()
		{
			Point2DArray point2DArray = new Point2DArray();
			point2DArray.Copy(points);

			OpeningRect openingRect = new OpeningRect(point2DArray);

			return openingRect;
		}

		public virtual void Scale(double scaleX, double scaleY, double scaleZ, Point normal, Point vector)
		{
			// Each point is mapped into the plane's frame, scaled per axis there, mapped back, and
			// then reduced to 2D.
			Matrix matrix = Matrix.FromPlane(normal, vector);
			Matrix matrix2 = Matrix.ToPlane(normal, vector);
			for(int i = 0; i < points.Count; i++)
			{
				Point2D item = points[i];
				Point point = item;
				point *= matrix;
				point.Scale(scaleX, scaleY, scaleZ);
				point *= matrix2;
				Point2D item2 = point.ToPoint2D();
				points[i] = item2;
			}
		}

		public virtual void Scale(double scale)
		{
			points *= scale;
		}

		public virtual void Rotate(double angle)
		{
			points.Rotate(angle);
		}

		/// <summary>
		/// z is accepted but only x and y are passed on, because 2D points have no z.
		/// </summary>
		public virtual void Reverse(bool x, bool y, bool z)
		{
			for(int i = 0; i < points.Count; i++)
			{
				Point2D item = points[i];
				item.Reverse(x, y);
				points[i] = item;
			}
		}

		public virtual bool IsNear(Opening opening)
		{
			OpeningRect openingRect = opening as OpeningRect;
			if(openingRect == null)
			{
				return false;
			}
			bool result = points.IsNear(openingRect.points);
			return result;
		}

		/// <summary>
		/// The corners come from the X and Y of Minimum() and Maximum(). For example, Minimum (0,0)
		/// and Maximum (4,2) give (0,0), (0,2), (4,2), (4,0) in that order.
		/// </summary>
		public virtual Point2DArray GetBoundingRectangle()
		{
			Point2DArray point2DArray = new Point2DArray();
			Point2D point2D = points.Maximum();
			Point2D point2D2 = points.Minimum();
			point2DArray.Add(point2D2);
			Point2D item = new Point2D(point2D2.X, point2D.Y);
			point2DArray.Add(item);
			point2DArray.Add(point2D);
			Point2D item2 = new Point2D(point2D.X, point2D2.Y);
			point2DArray.Add(item2);
			return point2DArray;
		}

		public virtual bool Contains(Point2D pt)
		{
			bool result;
			if(points.Count > 0)
			{
				SpatialResult spatialResult = points.Spatial(pt);
				// Any spatial result without the Outside flag counts as contained.
				result = !spatialResult.HasFlag(SpatialResult.Outside);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The vertex tests catch overlaps where one shape has a corner inside the other. They miss
		/// two bars crossing like a plus sign, where no vertex lies inside the other shape. For
		/// that case both outlines go to Combine, and a result with fewer areas than went in means
		/// some were merged, which is taken as an overlap.
		/// </summary>
		public virtual bool IntersectWith(Point2DArray area)
		{
			for(int i = 0; i < points.Count; ++i)
			{
				Point2D point2D = points[i];
				if(area.AlternateContains(point2D))
				{
					return true;
				}
			}
			for(int i = 0; i < area.Count; i++)
			{
				Point2D pt = area[i];
				if(points.AlternateContains(pt))
				{
					return true;
				}
			}
			Point2DArrayArray point2DArrayArray = new Point2DArrayArray();
			point2DArrayArray.Add(points.DivideTwist(true, null));
			point2DArrayArray.Add(area.DivideTwist(true, null));
			int numberOfSourceArea = point2DArrayArray.Count;
			Dictionary<int, Point2DArrayArray> newAreaGroup = new Dictionary<int, Point2DArrayArray>();
			Point2DArrayArray point2DArrayArray2 = Point2DArray.Combine(point2DArrayArray, newAreaGroup);
			int count = point2DArrayArray2.Count;
			return count < numberOfSourceArea;
		}

		private Point2DArrayArray Cut(Point2DArray area, Point2D sp, Point2D ep)
		{
			Point2DArrayArray lines = new Point2DArrayArray();
			Point2DArray firstLine = new Point2DArray();
			firstLine.Add(new Point2D[] { sp, ep });
			lines.Add(firstLine);
			// The area is reversed in place when it is clockwise, which puts it in
			// counter-clockwise order before DivideTriangle.
			if(area.IsClockwise())
			{
				area.Reverse();
			}
			// Every three consecutive indices in this stream name one triangle of the area, which
			// is why xIndex advances by 3.
			List<short> cutIndexStream = area.DivideTriangle();
			int xIndex = 0;
			while(xIndex < cutIndexStream.Count)
			{
				Point2DArrayArray cutLines = new Point2DArrayArray();
				foreach(Point2DArray line in lines)
				{
					Triangle triangle = default(Triangle);
					Point corner3 = area[(int)cutIndexStream[xIndex + 2]];
					Point corner2 = area[(int)cutIndexStream[xIndex + 1]];
					Point corner1 = area[(int)cutIndexStream[xIndex]];
					triangle.SetPoint(corner1, corner2, corner3);

					Point startPoint = line[0];
					Point endPoint = line[1];
					// A piece lying wholly inside the current triangle is not carried into
					// cutLines, so it is dropped.
					if(triangle.Contains(startPoint) && triangle.Contains(endPoint))
					{
						continue;
					}

					// The crossings plus both ends are ordered along the segment's direction, and
					// near-duplicates are removed. An end that lies inside the triangle is removed
					// when at least three points remain, because the stretch from it to the exit
					// crossing is inside the opening.
					PointArray crossPoints = triangle.GetCrossPointXY(startPoint, endPoint);
					crossPoints.Add(new Point[] { startPoint, endPoint });
					Point direction = line[1] - line[0];
					crossPoints.Sort(direction);
					crossPoints.RemoveNearPointXY(false);
					if(triangle.Contains(startPoint))
					{
						if(crossPoints.Count >= 3)
						{
							crossPoints.RemovePoint(startPoint);
						}
					}
					else if(triangle.Contains(endPoint) && crossPoints.Count >= 3)
					{
						crossPoints.RemovePoint(endPoint);
					}

					// With four points the middle stretch, [1] to [2], lies within the triangle
					// and is discarded. For example, a segment passing straight through gives
					// start, c1, c2, end, and keeps start–c1 and c2–end.
					if(crossPoints.Count >= 4)
					{
						Point2DArray firstPart = new Point2DArray();
						firstPart.Add(new Point2D[] { crossPoints[0].ToPoint2D(), crossPoints[1].ToPoint2D() });
						if(!cutLines.Contains(firstPart))
						{
							cutLines.Add(firstPart);
						}
						Point2DArray secondPart = new Point2DArray();
						secondPart.Add(new Point2D[] { crossPoints[2].ToPoint2D(), crossPoints[3].ToPoint2D() });
						if(!cutLines.Contains(secondPart))
						{
							cutLines.Add(secondPart);
						}
					}
					else if(crossPoints.Count >= 2)
					{
						Point2DArray part = new Point2DArray();
						part.Add(new Point2D[] { crossPoints[0].ToPoint2D(), crossPoints.LastPoint.ToPoint2D() });
						if(!cutLines.Contains(part))
						{
							cutLines.Add(part);
						}
					}
				}
				lines = cutLines;
				xIndex += 3;
			}
			return lines;
		}

		public virtual Point2DArrayArray Cut(Point2D sp, Point2D ep)
		{
			// A segment with both ends inside a convex opening is wholly removed and yields no pieces.
			if(Contains(sp) && Contains(ep) && (sp.IsNear(ep) || IsConvexOutline()))
			{
				return new Point2DArrayArray();
			}
			Point2DArrayArray point2DArrayArray = new Point2DArrayArray();
			if(sp.IsNear(ep))
			{
				Point2DArray point2DArray = new Point2DArray();
				Point2D[] array = new Point2D[2];
				array[0] = sp;
				array[1] = ep;
				point2DArray.Add(array);
				point2DArrayArray.Add(point2DArray);
			}
			else
			{
				Point2DArray point2DArray2 = points.Clone();
				point2DArray2.RemoveContinueNearPoint(true);
				point2DArray2.RemoveOnLinePoint(true);
				if(point2DArray2.Count >= 3)
				{
					Point2DArray point2DArray3 = new Point2DArray();
					Point2D[] segment = new Point2D[2];
					segment[0] = sp;
					segment[1] = ep;
					point2DArray3.Add(segment);
					point2DArrayArray.Add(point2DArray3);
					// Each area from DivideTwist trims every piece left by the previous areas, so
					// after the loop only the parts outside every area remain.
					foreach(Point2DArray xArea in point2DArray2.DivideTwist(true, null))
					{
						Point2DArrayArray point2DArrayArray2 = new Point2DArrayArray();
						foreach(Point2DArray point2DArray4 in point2DArrayArray)
						{
							Point2DArrayArray c = Cut(xArea, point2DArray4[0], point2DArray4[1]);
							point2DArrayArray2.Add(c);
						}
						point2DArrayArray = point2DArrayArray2;
					}
				}
				else
				{
					Point2DArray point2DArray5 = new Point2DArray();
					point2DArray5.Add(sp);
					point2DArray5.Add(ep);
					point2DArrayArray.Add(point2DArray5);
				}
			}
			return point2DArrayArray;
		}

		/// <summary>
		/// Delegates to the DivideSetting overload, passing a null setting.
		/// </summary>
		public virtual Point2DArray GetClockwisePoints(int divideCount)
		{
			return GetClockwisePoints((DivideSetting)null);
		}

		public virtual Point2DArray GetClockwisePoints(DivideSetting divideSetting)
		{
			Point2DArray point2DArray = points.Clone();
			point2DArray.RemoveContinueNearPoint(true);
			if(!point2DArray.IsClockwise())
			{
				point2DArray.Reverse();
			}
			return point2DArray;
		}

		/// <summary>
		/// The index wraps to 0 on the last vertex, so the closing edge is also tested. For four
		/// points the edges are 0-1, 1-2, 2-3 and 3-0.
		/// </summary>
		public virtual bool IsOnLine(Point2D point)
		{
			for(int i = 0; i < points.Count; ++i)
			{
				int index = i + 1;
				if(i >= points.Count - 1)
				{
					index = 0;
				}
				Point2D point2D = points[index];
				Point p = point2D;
				Point2D point2D2 = points[i];
				if(Line.IsOnLineXY(point2D2, p, point))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The parameter named points is the candidate set, and this.points is the outline. The
		/// result holds each candidate lying on an outline edge once. When includeVertex is false,
		/// candidates equal to an outline vertex are skipped.
		/// </summary>
		public virtual Point2DArray PickoutCrossPoints(Point2DArray points, bool includeVertex, DivideSetting divideSetting)
		{
			Point2DArray point2DArray = new Point2DArray();
			foreach(Point2D point2D in points)
			{
				if(!includeVertex && this.points.Contains(point2D))
				{
					continue;
				}
				if(IsOnLine(point2D))
				{
					if(!point2DArray.Contains(point2D))
					{
						point2DArray.Add(point2D);
					}
				}
			}
			return point2DArray;
		}

		public Point2DArray GetPoints()
		{
			// The field is returned directly, without the Clone() taken in GetClockwisePoints.
			Point2DArray result = points;
			return result;
		}

		public Point2D GetPoint(int index)
		{
			Point2D result = points[index];
			return result;
		}

		/// <summary>
		/// Rejects the outline as soon as the turn direction changes sign, ignoring collinear
		/// corners. It also sums the turning angles, because a self-crossing star turns the same
		/// way at every corner. A square turns π/2 four times for a total of 2π, which is under 3π,
		/// so it is accepted. A five-point star turns 4π/5 five times for a total of 4π, so it is
		/// rejected.
		/// </summary>
		private bool IsConvexOutline()
		{
			int count = points.Count;
			if(count < 3)
			{
				return false;
			}
			int sign = 0;
			double turn = 0.0;
			for(int i = 0; i < count; ++i)
			{
				Point2D a = points[i];
				Point2D b = points[(i + 1) % count];
				Point2D c = points[(i + 2) % count];
				double x1 = b.X - a.X;
				double y1 = b.Y - a.Y;
				double x2 = c.X - b.X;
				double y2 = c.Y - b.Y;
				double cross = x1 * y2 - y1 * x2;
				if((cross > 0 && sign < 0) || (cross < 0 && sign > 0))
				{
					return false;
				}
				if(cross != 0)
				{
					sign = cross > 0 ? 1 : -1;
				}
				turn += System.Math.Atan2(cross, x1 * x2 + y1 * y2);
			}
			return System.Math.Abs(turn) < 3 * System.Math.PI;
		}
	}

}
