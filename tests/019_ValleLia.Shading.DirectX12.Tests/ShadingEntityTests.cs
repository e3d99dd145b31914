/*
 * Checks the DirectX 12 renderer's ShadingEntity on a simple scene. Square builds a unit square of
 * two upward-facing triangles, and TwoFloors adds two grey squares at z 0 and z 10 to one entity.
 * Rays cast straight down from z 20 over the squares exercise the hit tests, cut planes, the near
 * limit, same-plane triangle lookup and the range. A drill square tests when perforation is drawn.
 */
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Shading.DirectX12;
using Xunit;
using ShadingEntity = ValleLia.Shading.DirectX12.ShadingEntity;

namespace ValleLia.Shading.DirectX12.Tests
{
    /// <summary>
    /// The renderer's own entity: items of one colour merge into one batch, and the view ray picks
    /// triangles from it (nearest and farthest, cut planes, the same plane).
    /// </summary>
    public class ShadingEntityTests
    {
        /// <summary>A unit square at height z, two triangles, facing up.</summary>
        private static ShadingItem Square(double z, uint color)
        {
            ShadingItem item = new ShadingItem();
            item.Color = color;
            item.AddVertex(new Point(0, 0, z), Point.ZVector);
            item.AddVertex(new Point(1, 0, z), Point.ZVector);
            item.AddVertex(new Point(1, 1, z), Point.ZVector);
            item.AddVertex(new Point(0, 1, z), Point.ZVector);
            item.AddTriangle(0, 1, 2, 3);
            return item;
        }

        private static ShadingEntity TwoFloors()
        {
            ShadingEntity entity = new ShadingEntity(new Device());
            entity.Opacity = 100;
            entity.Add(Square(0, 0xFF808080));
            entity.Add(Square(10, 0xFF808080));
            return entity;
        }

        [Fact]
        public void ItemsOfOneColourMergeAndTheRayFindsNearAndFarFaces()
        {
            ShadingEntity entity = TwoFloors();
            // Sharing a colour puts both squares in one item, with 4 + 4 vertices and 2 + 2
            // triangles.
            Assert.Single(entity.Items);
            Assert.Equal(8, entity.Items[0].VertexCount);
            Assert.Equal(4, entity.Items[0].TriangleCount);

            PointF eye = new PointF(0.25f, 0.5f, 20), down = new PointF(0, 0, -1);
            Assert.True(entity.SimpleHitTest(eye, down, 0));
            HitTestInfo info = new HitTestInfo();
            entity.HitTest(eye, down, 0, null, false, info);
            Assert.True(info.NearHit && info.FarHit);
            // From z 20 looking down, the upper square is 10 away and the floor 20 away; the
            // nearest face's normal points up.
            Assert.Equal(10f, info.NearDist, 3);
            Assert.Equal(20f, info.FarDist, 3);
            // The upper square came second, so its triangles follow the first two in the batch.
            Assert.True(info.NearTriangleIndex >= 2);
            Assert.Equal(1f, info.NearNormal.Z, 3);

            // Looking away from the squares, or beside them, hits nothing.
            entity.HitTest(eye, new PointF(0, 0, 1), 0, null, false, info);
            Assert.False(info.NearHit);
            // Point (5, 5) lies outside both unit squares.
            Assert.False(entity.SimpleHitTest(new PointF(5, 5, 20), down, 0));
        }

        [Fact]
        public void ACutPlaneHidesTheFacesOnItsSideAndZNearSkipsCloseOnes()
        {
            ShadingEntity entity = TwoFloors();
            CutPlanes cutPlanes = new CutPlanes();
            cutPlanes.Add(new PointF(0, 0, 5), new PointF(0, 0, 1));
            // With the entity's flag set, the plane through z 5 with its normal up hides the
            // square at z 10, so the nearest hit is the floor at distance 20.
            entity.CutPlaneFlag = 1;
            PointF eye = new PointF(0.25f, 0.5f, 20), down = new PointF(0, 0, -1);
            HitTestInfo info = new HitTestInfo();
            entity.HitTest(eye, down, 0, cutPlanes, false, info);
            Assert.True(info.NearHit);
            Assert.Equal(20f, info.NearDist, 3);

            // A near limit of 15 skips the hit at distance 10, leaving the floor at 20 as the
            // nearest.
            entity.HitTest(eye, down, 15, null, false, info);
            Assert.Equal(20f, info.NearDist, 3);
        }

        [Fact]
        public void SamePlaneTrianglesAreOnlyThoseOfTheHitSquare()
        {
            ShadingEntity entity = TwoFloors();
            // Triangle 3 lies in the upper square. The result is that square's two triangles as
            // six points, all at z 10, none from the floor.
            PointFArray faces = entity.GetSamePlaneTriangle(0, 3);
            Assert.Equal(6, faces.Count);
            for (int i = 0; i < faces.Count; i++)
                Assert.Equal(10f, faces[i].Z, 3);

            // The range spans both squares, from z 0 to z 10.
            RangeF range = entity.GetRange();
            Assert.Equal(0f, range.Min.Z, 3);
            Assert.Equal(10f, range.Max.Z, 3);
        }

        [Fact]
        public void PerforationIsDrawnOnlyForADrillAheadWithinTheDistance()
        {
            ShadingEntity entity = new ShadingEntity(new Device());
            Assert.False(entity.HasDrillItem);
            entity.AddDrill(Square(0, 0xFF000000), new Point(0, 0, 0));
            Assert.True(entity.HasDrillItem);
            Point eye = new Point(0, 0, 100), down = new Point(0, 0, -1);
            // The eye is 100 above the drill, looking down. A limit of 150 reaches the drill, 50
            // does not, and 0 sets no limit; looking up never finds it.
            Assert.True(entity.IsRenderPerforated(Point.Empty, eye, down, 150));
            Assert.False(entity.IsRenderPerforated(Point.Empty, eye, down, 50));
            Assert.True(entity.IsRenderPerforated(Point.Empty, eye, down, 0));
            Assert.False(entity.IsRenderPerforated(Point.Empty, eye, new Point(0, 0, 1), 0));
        }
    }
}
