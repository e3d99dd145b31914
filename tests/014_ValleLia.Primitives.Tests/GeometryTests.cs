/*
 * Tests of primitive geometry: each test builds a primitive with small known sizes, calls one of
 * its mesh, hit-test, range-cut, angle, edge, reverse, copy, leader, mirror, hidden-line or
 * shading methods, and checks the result against numbers worked by hand. P, Near and Square are
 * shorthand for points, tolerant point checks and square ranges. LineItems stands in for a shading
 * entity and keeps only the line items a primitive hands it. Every test builds its own objects, so
 * no state passes between them.
 */
using System;
using ValleLia.Math;
using Xunit;
using Box = ValleLia.Math.Box;
using MathPoint = ValleLia.Math.Point;

namespace ValleLia.Primitives.Tests
{
	/// <summary>
	/// The shapes the primitives build: a cube's mesh, a line's hit test and cut by a range, an
	/// arc's angle range, the box steel's section and end cuts, a circle brought back from hidden
	/// lines, a shaded wire's bend, and the pieces other parts copy.
	/// </summary>
	public class GeometryTests
	{
		private static MathPoint P(double x, double y, double z) => new MathPoint(x, y, z);

		/// <summary>
		/// Computed coordinates carry floating error, so points are compared within 1e-6 rather
		/// than exactly, and the message shows both points on failure.
		/// </summary>
		private static void Near(MathPoint expected, MathPoint actual)
		{
			Assert.True(expected.IsNear(actual, 1e-6), $"expected {expected}, got {actual}");
		}

		/// <summary>
		/// The four corners lie in the XY plane at z 0, going round from (x0, y0) through (x1, y0),
		/// (x1, y1) and (x0, y1); DeleteRange takes this as its range.
		/// </summary>
		private static PointArray Square(double x0, double y0, double x1, double y1)
		{
			PointArray range = new PointArray();
			range.Add(P(x0, y0, 0));
			range.Add(P(x1, y0, 0));
			range.Add(P(x1, y1, 0));
			range.Add(P(x0, y1, 0));
			return range;
		}

		/// <summary>
		/// A 4 by 2 rectangle centred on the origin with depth 3 gives corners at x ±2, y ±1 and z
		/// 0 or 3, so the box's centre is (0, 0, 1.5).
		/// </summary>
		[Fact]
		public void CubeMeshClosesTheBoxWithOutwardFaces()
		{
			Cube cube = new Cube();
			cube.ShapeOfLower = new Math.Rectangle { Center = P(0, 0, 0), Normal = MathPoint.ZVector, Vector = MathPoint.XVector, Width = 4, Height = 2 };
			cube.Depth = 3;

			Math.Mesh mesh = cube.CreateMesh(new DivideSetting());

			Assert.Equal(6, mesh.Faces.Count);
			PointArray corners = new PointArray();
			foreach (Math.Mesh.Vertex v in mesh.Vertexs)
			{
				corners.Add(v.Point);
			}
			MathPoint center = P(0, 0, 1.5);
			foreach (Math.Mesh.Face face in mesh.Faces)
			{
				// Each face's normal is checked against the offset from the box centre to the
				// midpoint of its vertices 0 and 2; MathPoint.Valvavan of the two must be above
				// zero.
				MathPoint a = face.Vertexs[0].Point, b = face.Vertexs[2].Point, normal = face.Normal;
				Assert.True(MathPoint.Valvavan(normal, (a + b) * 0.5 - center) > 0, "a face of the cube points inward");
			}
			foreach (MathPoint p in corners)
			{
				Assert.Equal(2.0, System.Math.Abs(p.X), 6);
				Assert.Equal(1.0, System.Math.Abs(p.Y), 6);
				Assert.True(System.Math.Abs(p.Z) < 1e-6 || System.Math.Abs(p.Z - 3) < 1e-6);
			}
		}

		/// <summary>
		/// The segment runs from (0,0) to (10,0). A crossing line at x 5 meets it at (5,0), while
		/// one at x 12 lies past its end and gives no point, even though it would cross the
		/// infinite line.
		/// </summary>
		[Fact]
		public void LineHitTestFindsTheCrossingOnTheSegmentOnly()
		{
			Line line = new Line();
			line.Shape.S = P(0, 0, 0);
			line.Shape.E = P(10, 0, 0);

			PointArray hit = line.GetCrossPointXY(P(5, -5, 0), P(5, 5, 0));
			Assert.Equal(1, hit.Count);
			Near(P(5, 0, 0), hit[0]);

			Assert.Equal(0, line.GetCrossPointXY(P(12, -5, 0), P(12, 5, 0)).Count);

			Box box = line.GetBoundingBox();
			Assert.Equal(10.0, box.Width, 6);
			Near(P(5, 0, 0), box.Center);
		}

		/// <summary>
		/// The square covers x 2 to 8 of a 10-long line. With inside true the middle is cut,
		/// leaving 0..2 and 8..10 (two pieces, length 4); with false only 2..8 is kept (one piece,
		/// length 6). Each piece must keep pen colour 3.
		/// </summary>
		[Theory]
		[InlineData(true, 2)]
		[InlineData(false, 1)]
		public void LineDeleteRangeKeepsThePiecesOnTheOtherSide(bool inside, int pieces)
		{
			Line line = new Line();
			line.Shape.S = P(0, 0, 0);
			line.Shape.E = P(10, 0, 0);
			line.PenColor = 3;

			PrimitiveList kept = line.DeleteRange(Square(2, -1, 8, 1), inside);

			Assert.Equal(pieces, kept.Count);
			double length = 0;
			foreach (Primitive primitive in kept)
			{
				Line piece = Assert.IsType<Line>(primitive);
				Assert.Equal(3, piece.PenColor);
				length += piece.Shape.Length();
			}
			Assert.Equal(inside ? 4.0 : 6.0, length, 6);
		}

		/// <summary>
		/// Start 300 with sweep 90 covers 300..360 and 0..30, so 320 and 10 are in and 45 is out.
		/// Start 30 with sweep 60 ends at 90, so 100 is out. Start -60 with sweep 90 covers
		/// -60..30, which holds 330 as -30.
		/// </summary>
		[Theory]
		[InlineData(300, 90, 320, true)]
		[InlineData(300, 90, 10, true)]
		[InlineData(300, 90, 45, false)]
		[InlineData(30, 60, 100, false)]
		[InlineData(-60, 90, 330, true)]
		public void ArcAngleRangeWrapsPast360(double start, double sweep, double angle, bool inRange)
		{
			Arc arc = new Arc();
			arc.Shape.StartAngle = start;
			arc.Shape.SweepAngle = sweep;
			Assert.Equal(inRange, arc.IsRangeAngle(angle));
		}

		/// <summary>
		/// A fresh steel is built for each call, so a test that changes its cut or copy leaves the
		/// others alone. The section is 20 by 10 with wall thickness 2, and it runs 100 along
		/// Normal from z 50.
		/// </summary>
		private static SteelOfOType BoxSteel()
		{
			SteelOfOType steel = new SteelOfOType();
			steel.BasePoint = P(0, 0, 50);
			steel.Normal = MathPoint.ZVector;
			steel.Vector = MathPoint.XVector;
			steel.SizeA = 20;
			steel.SizeB = 10;
			steel.Thickness = 2;
			steel.Depth = 100;
			return steel;
		}

		[Fact]
		public void BoxSteelSectionIsAHollowRectangleAlongNormal()
		{
			SteelOfOType steel = BoxSteel();
			PointArray edges = steel.Edges;

			// The 16 edges are 8 lower-end points followed by the same 8 shifted 100 along Z.
			// Outer corners sit at half of SizeB (5) and SizeA (10); inner corners, 4 onward, sit
			// 2 closer (3 and 8).
			Assert.Equal(16, edges.Count);
			for (int i = 0; i < 8; i++)
			{
				Near(edges[i] + MathPoint.ZVector * 100, edges[i + 8]);
			}
			Assert.Equal(5.0, System.Math.Abs(edges[0].X), 6);
			Assert.Equal(10.0, System.Math.Abs(edges[0].Y), 6);
			Assert.Equal(3.0, System.Math.Abs(edges[4].X), 6);
			Assert.Equal(8.0, System.Math.Abs(edges[4].Y), 6);
			Assert.Equal(16, steel.CreateMesh(new DivideSetting()).Faces.Count);
		}

		[Fact]
		public void BoxSteelEndCutPullsTheNamedSideBack()
		{
			SteelOfOType steel = BoxSteel();
			steel.CutTypeOfLower = SteelOfOType.CutTypeFlag.Top;
			steel.CutAngleOfLower = 45;
			PointArray edges = steel.Edges;

			// Corners on the +Vector side move in by the width, those on the -Vector side stay.
			for (int i = 0; i < 4; i++)
			{
				// At a 45 degree cut the pull-back equals the section width SizeB, 10.
				double expected = edges[i].X > 0 ? 10 : 0;
				Assert.Equal(expected, edges[i].Z, 6);
			}
			// The cut end does not change the overall depth, which stays 100.
			Box box = steel.GetBoundingBox();
			Assert.Equal(100.0, box.Depth, 6);

			// Reversing along the third axis moves the lower end's cut to the upper end, keeping
			// its type and its 45 degree angle, and leaves the lower end uncut.
			steel.Reverse(false, false, true);
			Assert.Equal(SteelOfOType.CutTypeFlag.None, steel.CutTypeOfLower);
			Assert.Equal(SteelOfOType.CutTypeFlag.Top, steel.CutTypeOfUpper);
			Assert.Equal(45.0, steel.CutAngleOfUpper);
		}

		[Fact]
		public void BoxSteelCopyIsNearAndCutAngleCountsOnlyWithACut()
		{
			SteelOfOType steel = BoxSteel();
			SteelOfOType copy = (SteelOfOType)steel.Clone();
			Assert.True(steel.IsNear(copy, 1e-6));

			// Changing only the upper cut angle still leaves the copy near; once the upper cut
			// type is set as well, the copy is no longer near.
			copy.CutAngleOfUpper = 30;
			Assert.True(steel.IsNear(copy, 1e-6));
			copy.CutTypeOfUpper = SteelOfOType.CutTypeFlag.Lower;
			Assert.False(steel.IsNear(copy, 1e-6));
		}

		[Fact]
		public void TextLeaderRunsFromTheBasePointThroughEachOffset()
		{
			Text text = new Text();
			text.Point = P(1, 1, 0);
			PointArray offsets = new PointArray();
			offsets.Add(P(10, 0, 0));
			offsets.Add(P(0, 5, 0));
			text.SetOffsets(offsets);

			// Without HaveLine the text gives no leader points even though offsets are set.
			Assert.Equal(0, text.GetLinePoints(null).Count);

			text.HaveLine = true;
			// The offsets add up from the base point: (1,1), then +(10,0) gives (11,1), then
			// +(0,5) gives (11,6).
			PointArray leader = text.GetLinePoints(null);
			Assert.Equal(3, leader.Count);
			Near(P(1, 1, 0), leader[0]);
			Near(P(11, 1, 0), leader[1]);
			Near(P(11, 6, 0), leader[2]);
		}

		[Fact]
		public void MirroredTextKeepsItsReadingDirection()
		{
			Text text = new Text();
			text.TypeOfText = Text.DrawingType.Plane;
			text.Point = P(3, 2, 0);
			text.Normal = MathPoint.ZVector;
			text.Vector = MathPoint.XVector;

			// Mirroring only in X moves the point from (3,2) to (-3,2) while Vector and Normal
			// stay as they were, so the text still reads left to right.
			text.ReversePosition(true, false, false);

			Near(P(-3, 2, 0), text.Point);
			Near(MathPoint.XVector, text.Vector);
			Near(MathPoint.ZVector, text.Normal);
		}

		[Fact]
		public void FullyVisibleHiddenCircleComesBackAsACircle()
		{
			Math.Circle shape = new Math.Circle { Center = P(0, 0, 0), Normal = MathPoint.ZVector, Vector = MathPoint.XVector, Radius = 5 };
			ValleLia.Drawing.HiddenLine hiddenLine = new ValleLia.Drawing.HiddenLine();
			// One curve of radius 5, divided into 12 points and passed with the flag true, is the
			// only hidden line.
			hiddenLine.AddCurve(new ValleLia.Drawing.CurveInfo { Center = shape.Center, Normal = shape.Normal, Vector = shape.Vector, XRadius = 5, YRadius = 5 }, shape.Divide(12), true);
			ValleLia.Drawing.HiddenLines hiddenLines = new ValleLia.Drawing.HiddenLines();
			hiddenLines.Add(hiddenLine);

			PrimitiveList primitives = Primitive.CreatePrimitives(hiddenLines);

			// The hidden line must come back as exactly one Circle, not as a chain of 12 segments.
			Circle circle = Assert.IsType<Circle>(Assert.Single(primitives));
			Assert.Equal(5.0, circle.Shape.Radius, 6);
		}

		/// <summary>Keeps the line items a primitive hands to shading.</summary>
		private class LineItems : Shading.ShadingEntity
		{
			/// <summary>
			/// Only line items are kept and face items are ignored; every other member throws
			/// NotSupportedException, so a test fails at once if shading calls anything else.
			/// </summary>
			public readonly System.Collections.Generic.List<Shading.ShadingLineItem> Items = new System.Collections.Generic.List<Shading.ShadingLineItem>();
			public override void Add(Shading.ShadingLineItem shadingLineItem) => Items.Add(shadingLineItem);
			public override void Add(Shading.ShadingFaceItem shadingFaceItem) { }
			public override Shading.ShadingPanel ShadingPanel => throw new NotSupportedException();
			public override bool HasItem => throw new NotSupportedException();
			public override bool HasTextureItem => throw new NotSupportedException();
			public override bool HasDrillItem => throw new NotSupportedException();
			public override void Add(Shading.ShadingTextureItem shadingTextureItem) => throw new NotSupportedException();
			public override void Add(Shading.ShadingTextItem shadingTextItem) => throw new NotSupportedException();
			public override void Add(Shading.ShadingItem shadingItem) => throw new NotSupportedException();
			public override void AddBillboard(Shading.ShadingTextItem item, MathPoint point, System.Collections.Generic.List<Shading.BillboardPlane> planes) => throw new NotSupportedException();
			public override void AddBillboard(Shading.ShadingTextItem item, MathPoint point) => throw new NotSupportedException();
			public override void AddBillboard(Shading.ShadingFaceItem item, MathPoint point, System.Collections.Generic.List<Shading.BillboardPlane> planes) => throw new NotSupportedException();
			public override void AddBillboard(Shading.ShadingFaceItem item, MathPoint point) => throw new NotSupportedException();
			public override void AddBillboard(Shading.ShadingLineItem item, MathPoint point, System.Collections.Generic.List<Shading.BillboardPlane> planes) => throw new NotSupportedException();
			public override void AddBillboard(Shading.ShadingLineItem item, MathPoint point) => throw new NotSupportedException();
			public override void AddDrill(Shading.ShadingItem shadingItem, MathPoint centerPoint) => throw new NotSupportedException();
			public override bool SimpleHitTest(PointF point, PointF vector, float zNear) => throw new NotSupportedException();
			public override void HitTest(PointF point, PointF vector, float zNear, Shading.CutPlanes cutPlanes, bool gap, Shading.HitTestInfo info) => throw new NotSupportedException();
			public override PointFArray GetSamePlaneTriangle(int itemIndex, int triangleIndex) => throw new NotSupportedException();
			public override PointArray GetPoints() => throw new NotSupportedException();
			public override RangeF GetRange() => throw new NotSupportedException();
			public override Box GetBoundingBox(PointF normal, PointF vector) => throw new NotSupportedException();
			public override Tools.VizitMesh[] GetVizitMeshs() => throw new NotSupportedException();
			public override void WriteGLTF(Tools.GLTFDocument gltf, System.IO.BinaryWriter binaryWriter, MathPoint offset) => throw new NotSupportedException();
			public override bool IsRenderPerforated(MathPoint basePoint, MathPoint position, MathPoint vector, double distance) => throw new NotSupportedException();
		}

		/// <summary>
		/// The bend radius of a wire is a model length: shaded at a scale of 1/2, a corner with radius
		/// 10 still leaves its legs 10 from the corner.
		/// </summary>
		[Fact]
		public void ShadedWireBendKeepsItsModelRadius()
		{
			// The path turns at (100,0). With bend radius 10 the arc meets the legs at (90,0) and
			// (100,10), and these points are expected even at scale 0.5.
			ElectricWire wire = new ElectricWire { Normal = MathPoint.ZVector, BendRadius = 10 };
			wire.Points.Add(P(0, 0, 0));
			wire.Points.Add(P(100, 0, 0));
			wire.Points.Add(P(100, 100, 0));
			LineItems shading = new LineItems();

			wire.AddShadingItemsToShadingEntity(shading, new Tools.ShadingCreateSettings { Scale = 0.5 });

			System.Collections.Generic.List<MathPoint> vertices = new System.Collections.Generic.List<MathPoint>();
			// The whole wire, bend included, must come as a single line item.
			foreach (Shading.POSITION_ONLY v in Assert.Single(shading.Items).Vertices)
			{
				vertices.Add(P(v.x, v.y, v.z));
			}
			Assert.Contains(vertices, v => v.IsNear(P(90, 0, 0), 1e-3));
			Assert.Contains(vertices, v => v.IsNear(P(100, 10, 0), 1e-3));
		}

		[Fact]
		public void NewPolyfaceSolidCanBeCopied()
		{
			// A new solid with nothing set must still clone and give a non-null copy.
			PolyfaceSolid solid = new PolyfaceSolid();
			PolyfaceSolid copy = (PolyfaceSolid)solid.Clone();
			Assert.NotNull(copy);
		}
	}
}
