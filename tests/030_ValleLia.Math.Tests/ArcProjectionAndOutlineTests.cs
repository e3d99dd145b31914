using ValleLia.Math;
using Xunit;

namespace ValleLia.Math.Tests
{
	/// <summary>
	/// Geometry repairs: a point projected onto an arc of negative sweep, the distance
	/// from a segment to a point-like one beyond its end, the area of an outline starting at the
	/// origin, and two outlines joined at a shared edge.
	/// </summary>
	public class ArcProjectionAndOutlineTests
	{
		/// <summary>
		/// A point over the middle of an arc running clockwise from 0° to -90° lands on the arc
		/// at -45°, not at the arc's end.
		/// </summary>
		[Fact]
		public void APointProjectsOntoAClockwiseArcWhereItLies()
		{
			Arc arc = new Arc { Center = Point.Empty, Normal = Point.ZVector, Vector = Point.XVector, Radius = 10.0, StartAngle = 0.0, SweepAngle = -90.0 };

			Point projected = arc.Project(new Point(20.0, -20.0, 0.0));

			Assert.True(projected.IsNear(new Point(10.0 / System.Math.Sqrt(2.0), -10.0 / System.Math.Sqrt(2.0), 0.0)));
		}

		/// <summary>
		/// A segment shorter than 0.001 that lies 5 past the end of the other, on its line, is 5
		/// away from it.
		/// </summary>
		[Fact]
		public void APointLikeSegmentOnTheLineBeyondTheEndIsAsFarAsTheGap()
		{
			Point spot = new Point(15.0, 0.0, 0.0);

			Assert.Equal(5.0, Line.Distance(Point.Empty, new Point(10.0, 0.0, 0.0), spot, spot), 6);
		}

		/// <summary>
		/// A concave outline whose first vertex is the origin has the area the shoelace sum gives.
		/// </summary>
		[Fact]
		public void AConcaveOutlineFromTheOriginHasItsArea()
		{
			Point2DArray outline = new Point2DArray();
			outline.Add(new Point2D(0, 0), new Point2D(4, 0), new Point2D(4, 4), new Point2D(2, 1), new Point2D(0, 4));

			Assert.Equal(10.0, outline.GetArea(), 6);
		}

		/// <summary>
		/// Joining an outline on the right that shares the edge (10,0)-(10,10) puts its other
		/// points in along its own order, so the merged outline runs round without crossing.
		/// </summary>
		[Fact]
		public void JoiningAtASharedEdgeKeepsTheAddedPointsInOrder()
		{
			PointArray square = new PointArray(new Point(0, 0, 0), new Point(10, 0, 0), new Point(10, 10, 0), new Point(0, 10, 0));
			PointArray right = new PointArray(new Point(10, 10, 0), new Point(10, 0, 0), new Point(15, 0, 0), new Point(20, 5, 0), new Point(15, 10, 0));

			Assert.Equal(2, square.Join(right, 0.001));

			Point[] expected = { new Point(0, 0, 0), new Point(10, 0, 0), new Point(15, 0, 0), new Point(20, 5, 0), new Point(15, 10, 0), new Point(10, 10, 0), new Point(0, 10, 0) };
			Assert.Equal(expected.Length, square.Count);
			for (int i = 0; i < expected.Length; i++)
			{
				Assert.True(square[i].IsNear(expected[i]), "point " + i);
			}
		}
	}
}
