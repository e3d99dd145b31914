using ValleLia.Math;
using Xunit;
using Box = ValleLia.Math.Box;
using MathPoint = ValleLia.Math.Point;

namespace ValleLia.Primitives.Tests
{
	/// <summary>
	/// Primitive repairs: the overlap check of arrowed lines, the I-steel's mesh, the C-steel's
	/// lower edges, the scaling of tank bottoms and the box of an empty mesh.
	/// </summary>
	public class ArrowedLineAndSteelMeshTests
	{
		private static MathPoint P(double x, double y, double z) => new MathPoint(x, y, z);

		/// <summary>
		/// Two arrowed lines with the same marks overlap only where their ends meet: a parallel line
		/// beside the first one is a different line.
		/// </summary>
		[Fact]
		public void ArrowedLinesWithOtherEndsDoNotOverlap()
		{
			LineArrowed first = new LineArrowed();
			first.Shape = new Math.Line(P(0, 0, 0), P(10, 0, 0));
			LineArrowed beside = (LineArrowed)first.Clone();
			beside.Shape = new Math.Line(P(0, 5, 0), P(10, 5, 0));

			Assert.True(first.IsNearPrimitiveForOverlapEntity(first.Clone()));
			Assert.False(first.IsNearPrimitiveForOverlapEntity(beside));
		}

		/// <summary>
		/// The I-steel's mesh has the web thickness of its drawn outline: the lower end of the mesh
		/// runs through the points of the lower edges.
		/// </summary>
		[Fact]
		public void ISteelMeshFollowsTheLowerEdges()
		{
			SteelOfIType steel = new SteelOfIType();
			steel.BasePoint = P(0, 0, 0);
			steel.Normal = MathPoint.ZVector;
			steel.Vector = MathPoint.XVector;
			steel.HeightA = 100;
			steel.HeightB = 75;
			steel.Thickness = 10;
			steel.ThicknessB = 5;
			steel.Depth = 1000;

			PointArray edges = steel.GetLowerEdges();
			Math.Mesh mesh = steel.CreateMesh(new DivideSetting());

			for (int i = 0; i < edges.Count; i++)
			{
				MathPoint vertex = mesh.Vertexs[i].Point;
				Assert.True(edges[i].IsNear(vertex, 1e-6), $"point {i}: expected {edges[i]}, got {vertex}");
			}
		}

		/// <summary>
		/// The C-steel's lower edges come in the corner order of its mesh.
		/// </summary>
		[Fact]
		public void CSteelLowerEdgesFollowTheMeshCorners()
		{
			SteelOfCType steel = new SteelOfCType();
			steel.BasePoint = P(0, 0, 0);
			steel.Normal = MathPoint.ZVector;
			steel.Vector = MathPoint.XVector;
			steel.HeightA = 100;
			steel.HeightB = 50;
			steel.ThicknessA = 7;
			steel.ThicknessB = 5;
			steel.Depth = 1000;

			PointArray edges = steel.GetLowerEdges();
			Math.Mesh mesh = steel.CreateMesh(new DivideSetting());

			Assert.Equal(8, edges.Count);
			for (int i = 0; i < edges.Count; i++)
			{
				MathPoint vertex = mesh.Vertexs[i].Point;
				Assert.True(edges[i].IsNear(vertex, 1e-6), $"point {i}: expected {vertex}, got {edges[i]}");
			}
		}

		/// <summary>
		/// Scaling a tank bottom by 2 doubles its floor width and its height alike.
		/// </summary>
		[Fact]
		public void TankBottomScaleDoublesWidthAndHeight()
		{
			TankBottom bottom = new TankBottom();
			bottom.Normal = MathPoint.ZVector;
			bottom.Vector = MathPoint.XVector;
			bottom.Width = 100;
			bottom.Height = 80;

			bottom.Scale(2.0);

			Assert.Equal(200.0, bottom.Width, 6);
			Assert.Equal(160.0, bottom.Height, 6);
		}

		/// <summary>
		/// Scaling an arch-shaped tank bottom edge by 2 doubles its height and its radius, so the
		/// slope keeps its shape.
		/// </summary>
		[Fact]
		public void ArchedTankBottomEdgeScaleKeepsTheSlope()
		{
			TankBottomEdge edge = new TankBottomEdge();
			edge.BasePoint = P(0, 0, 0);
			edge.Normal = MathPoint.ZVector;
			edge.Vector = MathPoint.XVector;
			edge.ShapeType = true;
			edge.Width = 1000;
			edge.Height = 100;
			double radius = edge.Radius;

			edge.Scale(2.0);

			Assert.Equal(200.0, edge.Height, 3);
			Assert.Equal(radius * 2.0, edge.Radius, 3);
		}

		/// <summary>
		/// A mesh without a shape, as one opened with no points, gives an empty box.
		/// </summary>
		[Fact]
		public void EmptyMeshHasAnEmptyBox()
		{
			Mesh mesh = new Mesh();

			Box box = mesh.GetBoundingBox();

			Assert.Equal(0.0, box.Width);
			Assert.Equal(0.0, box.Height);
		}
	}
}
