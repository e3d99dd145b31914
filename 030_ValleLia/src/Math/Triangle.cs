/*
 * Stores a triangle as a base corner plus a local frame (Vector, Normal and the derived YVector)
 * and the in-plane offsets of the other two corners, then rebuilds world corners on demand from
 * that frame. The SetPoint overloads fill the frame and offsets from three points. Moves,
 * rotations and scales change only the base and frame, or only the offsets, because each corner is
 * rebuilt as base + Vector*X + YVector*Y. Containment and segment-crossing tests first rebuild the
 * three corners, then work on them as plain points.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace ValleLia.Math
{
	[Serializable]
	public struct Triangle
	{
		/// <summary>
		/// Corner 0; the other two corners are stored only relative to it.
		/// </summary>
		public Point BasePoint;

		/// <summary>
		/// Local X axis of the frame; the X offsets are multiplied by it.
		/// </summary>
		public Point Vector;

		/// <summary>
		/// Plane normal; together with Vector it yields the local Y axis.
		/// </summary>
		public Point Normal;

		/// <summary>
		/// OffsetX2/OffsetY2 locate corner 1 and OffsetX3/OffsetY3 locate corner 2, as multiples of
		/// Vector and YVector from BasePoint.
		/// </summary>
		public double OffsetX2;

		public double OffsetY2;

		public double OffsetX3;

		public double OffsetY3;

		public Point YVector
		{
			get
			{
				// Computed on every read, so changing Normal or Vector changes where both other
				// corners land.
				return Point.Cross(this.Normal, this.Vector);
			}
		}

		public Point get_Item(Int32 index)
		{
			return this.get_Edge(index);
		}

		public Point get_Edge(Int32 index)
		{
			Point basePoint = this.BasePoint;
			// Any index other than 1 or 2, including 0, 3 or a negative one, falls through and
			// returns BasePoint unchanged.
			if (index != 1)
			{
				if (index == 2)
				{
					Point right = this.Vector * this.OffsetX3;
					basePoint.op_AdditionAssignment(right);
					Point right2 = this.YVector * this.OffsetY3;
					basePoint.op_AdditionAssignment(right2);
				}
			}
			else
			{
				Point right3 = this.Vector * this.OffsetX2;
				basePoint.op_AdditionAssignment(right3);
				Point right4 = this.YVector * this.OffsetY2;
				basePoint.op_AdditionAssignment(right4);
			}
			return basePoint;
		}

		public Line get_EdgeLine(int index) { return this[index]; }
		[IndexerName("EdgeLineAt")]
		public Line this[int index]
		{
			get
			{
				Line line = default(Line);
				line.S = this.get_Edge(index);
				// For index 2 this asks for corner 3, which get_Edge returns as BasePoint, so the
				// third edge closes back onto corner 0.
				line.E = this.get_Edge(index + 1);
				return line;
			}
		}

		public bool Clockwise
		{
			get
			{
				// This is the 2D cross product of the local offsets. With corner 1 at (1, 0) and
				// corner 2 at (0, 1) it gives 0*0 - 1*1 = -1, so the result is false.
				return (this.OffsetX3 * this.OffsetY2 - this.OffsetY3 * this.OffsetX2 > 0.0) ? true : false;
			}
		}

		public Boolean SetPoint(Point point1, Point point2, Point point3)
		{
			Boolean result;
			Point a = point1 - point2;
			Point a2 = a.UnitVector();
			Point a3 = point2 - point3;
			Point a4 = a3.UnitVector();
			Point point4 = Point.Cross(a2, a4);
			Point point5 = point4.UnitVector();
			// Collinear or coincident points leave a near-zero cross product; the method then
			// returns false and leaves every field as it was.
			if (!point5.IsNear(0.001))
			{
				// The X axis comes from the normal through Vertical, and YVector then follows from
				// the normal and this axis.
				Point vector = point5.Vertical();
				this.Vector = vector;
				this.Normal = point5;
				this.BasePoint = point1;
				Point point6 = point2 - point1;
				this.OffsetX2 = point6.ComponentsOfVector(this.Vector);
				Point yVector = this.YVector;
				this.OffsetY2 = point6.ComponentsOfVector(yVector);
				Point point7 = point3 - point1;
				this.OffsetX3 = point7.ComponentsOfVector(this.Vector);
				Point yVector2 = this.YVector;
				this.OffsetY3 = point7.ComponentsOfVector(yVector2);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public Boolean SetPoint(PointArray points)
		{
			Boolean result;
			if (points.Count == 3)
			{
				Point point = points[2];
				Point point2 = points[1];
				Point point3 = points[0];
				// The names run backwards, but the points are still passed in list order 0, 1, 2.
				// Lists with any count other than three are rejected.
				result = this.SetPoint(point3, point2, point);
			}
			else
			{
				result = false;
			}
			return result;
		}

		public void SetPoint(Point vector, Point normal, Point point1, Point point2, Point point3)
		{
			this.Normal = normal;
			this.Vector = vector;
			this.BasePoint = point1;
			// GetDistance is used as a magnitude; the valvavan-product checks below restore the sign
			// from the side each point lies on.
			this.OffsetX2 = Plane.GetDistance(this.BasePoint, this.Vector, point2);
			Point yVector = this.YVector;
			this.OffsetY2 = Plane.GetDistance(this.BasePoint, yVector, point2);
			this.OffsetX3 = Plane.GetDistance(this.BasePoint, this.Vector, point3);
			Point yVector2 = this.YVector;
			this.OffsetY3 = Plane.GetDistance(this.BasePoint, yVector2, point3);
			Point a = point2 - point1;
			Point a2 = a.UnitVector();
			// Points 2 and 3 each need their own direction test, since either one can lie on
			// either side of either axis.
			if (0.0 > Point.Valvavan(this.Vector, a2))
			{
				this.OffsetX2 = this.OffsetX2 * (-1.0);
			}
			Point a3 = point2 - point1;
			Point a4 = a3.UnitVector();
			Point yVector3 = this.YVector;
			if (0.0 > Point.Valvavan(yVector3, a4))
			{
				this.OffsetY2 = this.OffsetY2 * (-1.0);
			}
			Point a5 = point3 - point1;
			Point a6 = a5.UnitVector();
			if (0.0 > Point.Valvavan(this.Vector, a6))
			{
				this.OffsetX3 = this.OffsetX3 * (-1.0);
			}
			Point a7 = point3 - point1;
			Point a8 = a7.UnitVector();
			Point yVector4 = this.YVector;
			if (0.0 > Point.Valvavan(yVector4, a8))
			{
				this.OffsetY3 = this.OffsetY3 * (-1.0);
			}
		}

		/// <summary>
		/// Keeps the current Vector and Normal and rebuilds the offsets for the new corner. An
		/// index outside 0-2 replaces nothing, but the offsets are still recomputed from the
		/// current corners.
		/// </summary>
		public void SetPoint(Int32 index, Point setPoint)
		{
			Point p = this.get_Edge(0);
			Point p2 = this.get_Edge(1);
			Point p3 = this.get_Edge(2);
			if (index == 0)
			{
				p = setPoint;
			}
			else if (index == 1)
			{
				p2 = setPoint;
			}
			else if (index == 2)
			{
				p3 = setPoint;
			}
			this.SetPoint(this.Vector, this.Normal, p, p2, p3);
		}

		public void MovePoint(Int32 index, Double moveX, Double moveY)
		{
			// For corners 1 and 2, the move is just a shift of their offsets in the local frame.
			if (index != 0)
			{
				if (index == 1)
				{
					this.OffsetX2 += moveX;
					this.OffsetY2 += moveY;
				}
				else if (index == 2)
				{
					this.OffsetX3 += moveX;
					this.OffsetY3 += moveY;
				}
			}
			else
			{
				Point right = this.Vector * moveX;
				this.BasePoint.op_AdditionAssignment(right);
				Point right2 = this.YVector * moveY;
				this.BasePoint.op_AdditionAssignment(right2);
				// Moving the base by Vector*moveX and pulling both X offsets back by moveX cancel
				// out, as do the Y terms. Corners 1 and 2 therefore stay fixed while only corner 0
				// moves.
				Double backX = -moveX;
				Double backY = -moveY;
				this.MovePoint(1, backX, backY);
				this.MovePoint(2, backX, backY);
			}
		}

		public Point[] GetEdges()
		{
			Point[] array = new Point[3];
			Int32 i = 0;
			do
			{
				Point edge = this.get_Edge(i);
				array[i] = edge;
				i++;
			}
			while (i < 3);
			return array;
		}

		public PointArray GetEdgePointArray()
		{
			PointArray pointArray = new PointArray();
			Int32 i = 0;
			do
			{
				Point edge = this.get_Edge(i);
				pointArray.Add(edge);
				i++;
			}
			while (i < 3);
			return pointArray;
		}

		public System.Drawing.Point[] GetEdgeSystemPointArray()
		{
			System.Drawing.Point[] array = new System.Drawing.Point[3];
			Int32 i = 0;
			do
			{
				// Goes through PointF and then Point.Round, so each coordinate is rounded to the
				// nearest integer.
				System.Drawing.Point point = System.Drawing.Point.Round((System.Drawing.PointF)this.get_Edge(i));
				array[i] = point;
				i++;
			}
			while (i < 3);
			return array;
		}

		public void Move(Point vector)
		{
			// The offsets are relative to the base, so shifting the base alone moves the whole
			// triangle.
			this.BasePoint.op_AdditionAssignment(vector);
		}

		public void Rotate(Matrix mat)
		{
			// The offsets are local coordinates, so transforming the base and both axes carries
			// all three corners along.
			this.BasePoint.op_MultiplicationAssignment(mat);
			this.Normal.op_MultiplicationAssignment(mat);
			this.Vector.op_MultiplicationAssignment(mat);
		}

		public void Scale(Double scale)
		{
			// The base is scaled about the origin, and the offsets shrink or grow with it, while
			// the axes keep their length.
			this.BasePoint.op_MultiplicationAssignment(scale);
			this.OffsetX2 *= scale;
			this.OffsetY2 *= scale;
			this.OffsetX3 *= scale;
			this.OffsetY3 *= scale;
		}

		public void Reverse(Boolean x, Boolean y, Boolean z)
		{
			this.BasePoint.Reverse(x, y, z);
			this.Normal.Reverse(x, y, z);
			this.Vector.Reverse(x, y, z);
			// isMirrored is set when an odd number of axes is mirrored; an odd mirror flips handedness,
			// so the Y offsets change sign to keep the corners in place.
			Boolean isMirrored = false;
			if (x)
			{
				isMirrored = true;
			}
			if (y)
			{
				isMirrored = !isMirrored;
			}
			// For example, with x and y set the flag goes true and then false, so two mirrored
			// axes leave the Y offsets alone.
			if (z)
			{
				isMirrored = !isMirrored;
			}
			if (isMirrored)
			{
				this.OffsetY2 *= (-1.0);
				this.OffsetY3 *= (-1.0);
			}
		}

		public RectangleF GetBoundingRectangleF()
		{
			Box boundingBox = this.GetEdgePointArray().GetBoundingBox();
			return boundingBox.GetRangeOnXY();
		}

		public static Boolean Contains(Point p1, Point p2, Point p3, Point pt)
		{
			PointArray pointArray = new PointArray();
			pointArray.Add(p1);
			pointArray.Add(p2);
			pointArray.Add(p3);
			pointArray.RemoveNearPoint(true);
			// Near-duplicate corners leave fewer than three points, and such a degenerate triangle
			// contains nothing.
			if (pointArray.Count != 3)
			{
				return false;
			}
			Boolean result;
			// A point on any edge line counts as inside before the side test runs.
			if (Line.IsOnLine(p1, p2, pt) || Line.IsOnLine(p2, p3, pt) || Line.IsOnLine(p3, p1, pt))
			{
				result = true;
			}
			else
			{
				Point point = pt - p1;
				Point a = p2 - p1;
				Point point2 = Point.Cross(a, point);
				Point point3 = pt - p2;
				Point a2 = p3 - p2;
				Point point4 = Point.Cross(a2, point3);
				Point point5 = pt - p3;
				Point a3 = p1 - p3;
				Point point6 = Point.Cross(a3, point5);
				// A near-zero cross product here means pt is in line with an edge without passing
				// IsOnLine, and it is treated as outside.
				if (point2.IsNear(0.001) || point4.IsNear(0.001) || point6.IsNear(0.001))
				{
					result = false;
				}
				else
				{
					Boolean value = false;
					Boolean value2 = false;
					// Each cross product points along the normal on the side pt lies on. Only when
					// IsParallel accepts both pairs and leaves both flags false is the point taken
					// as inside.
					if (Point.IsParallel(point2, point4, ref value) && Point.IsParallel(point4, point6, ref value2) && !value && !value2)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}

		public Boolean Contains(Point pt)
		{
			Point p = this.get_Edge(0);
			Point p2 = this.get_Edge(1);
			Point p3 = this.get_Edge(2);
			return Triangle.Contains(p, p2, p3, pt);
		}

		public static PointArray GetCrossPointXY(Point p1, Point p2, Point p3, Point sp, Point ep)
		{
			PointArray result = new PointArray();
			Point[] array = new Point[]
			{
				p1, 
				p2, 
				p3, 
				p1
			};
			Int32 i = 0;
			if (0 < array.Length - 1)
			{
				do
				{
					Point point = default(Point);
					Int32 next = i + 1;
					if (Line.GetCrossPointOnSegmentXY(array[i], array[next], sp, ep, ref point, true))
					{
						result.Add(point);
					}
					i = next;
				}
				while (i < array.Length - 1);
			}
			if (result.Count > 0)
			{
				Point direction = ep - sp;
				// Crossings are ordered along sp to ep. Near duplicates in XY are then dropped,
				// such as the one point reported by two edges when the segment passes through a
				// corner.
				result.Sort(direction);
				result.RemoveNearPointXY(false);
			}
			return result;
		}

		public PointArray GetCrossPointXY(Point sp, Point ep)
		{
			Point p = this.get_Edge(0);
			Point p2 = this.get_Edge(1);
			Point p3 = this.get_Edge(2);
			return Triangle.GetCrossPointXY(p, p2, p3, sp, ep);
		}

		public void op_MultiplicationAssignment(Double s)
		{
			this.Scale(s);
		}

		public void op_MultiplicationAssignment(Matrix mat)
		{
			this.Rotate(mat);
		}

		public void op_AdditionAssignment(Point p)
		{
			this.Move(p);
		}

		// 演算子 (*=, += もこれで使える)
		public static Triangle operator *(Triangle t, Matrix mat) { t.op_MultiplicationAssignment(mat); return t; }
		public static Triangle operator *(Triangle t, double s) { t.op_MultiplicationAssignment(s); return t; }
		public static Triangle operator +(Triangle t, Point p) { t.op_AdditionAssignment(p); return t; }

		// 基点・向き・頂点の位置がそれぞれ epsilon 以内か
		public bool IsNear(Triangle triangle, double epsilon)
		{
			// Compares the stored form field by field, so two triangles with the same corners but
			// a different base corner or frame are not near.
			return BasePoint.IsNear(triangle.BasePoint, epsilon) && Normal.IsNear(triangle.Normal, epsilon) && Vector.IsNear(triangle.Vector, epsilon)
				&& Calc.IsNearValue(OffsetX2, triangle.OffsetX2, epsilon) && Calc.IsNearValue(OffsetY2, triangle.OffsetY2, epsilon)
				&& Calc.IsNearValue(OffsetX3, triangle.OffsetX3, epsilon) && Calc.IsNearValue(OffsetY3, triangle.OffsetY3, epsilon);
		}
	}
}
