using System.Collections.Generic;
using ValleLia.Math;
using Xunit;
using MathPoint = ValleLia.Math.Point;

namespace ValleLia.Primitives.Tests
{
	/// <summary>
	/// Primitive repairs: an arc drawn clockwise and the gap mesh of a leaning
	/// cylinder.
	/// </summary>
	public class ArcAndCylinderMeshTests
	{
		/// <summary>
		/// An arc with a negative sweep covers the angles from its end up to its start: start 30,
		/// sweep -90 covers 300..360 and 0..30, not 30..300.
		/// </summary>
		[Fact]
		public void ArcWithANegativeSweepCoversTheAnglesItRunsThrough()
		{
			Arc arc = new Arc();
			arc.Shape.StartAngle = 30;
			arc.Shape.SweepAngle = -90;

			Assert.True(arc.IsRangeAngle(0));
			Assert.True(arc.IsRangeAngle(320));
			Assert.False(arc.IsRangeAngle(90));
		}

		/// <summary>
		/// The gap mesh of a leaning cylinder joins every ring to the next, so its side surface
		/// runs from the lower gap ring through the body to the upper gap ring.
		/// </summary>
		[Fact]
		public void LeaningCylinderGapMeshUsesEveryRing()
		{
			Math.Circle lower = new Math.Circle { Center = new MathPoint(0, 0, 0), Normal = MathPoint.ZVector, Vector = MathPoint.XVector, Radius = 10 };
			Math.Circle upper = new Math.Circle { Center = new MathPoint(5, 0, 50), Normal = MathPoint.ZVector, Vector = MathPoint.XVector, Radius = 10 };

			Math.Mesh mesh = CylinderLean.CreateMesh(new DivideSetting { Epsilon = 0.1, AnglePitchMaximum = 30, Minimum = 12, Maximum = 12 }, lower, upper, lower, upper,
				false, false, false, false, 0, 0, 2);

			List<MathPoint> used = new List<MathPoint>();
			foreach (Math.Mesh.Face face in mesh.Faces)
			{
				foreach (Math.Mesh.Vertex vertex in face.Vertexs)
				{
					used.Add(vertex.Point);
				}
			}
			foreach (Math.Mesh.Vertex vertex in mesh.Vertexs)
			{
				Assert.True(used.Exists(p => p.IsNear(vertex.Point, 1e-6)), $"no face uses the vertex at {vertex.Point}");
			}
		}
	}
}
