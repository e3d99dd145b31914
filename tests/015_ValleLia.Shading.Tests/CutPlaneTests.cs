using ValleLia.Shading;
using ValleLia.Tools;
using Xunit;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Shading.Tests
{
    /// <summary>
    /// Cut planes as a scene's viewpoint keeps them (the settings of GetCutPlaneSettings): the
    /// planes, their order and the layers exempt from cutting come back.
    /// </summary>
    public class CutPlaneTests
    {
        [Fact]
        public void CutPlanesSurviveTheirSettings()
        {
            var planes = new CutPlanes();
            planes.Add(new PointF(1000, 2000, 3000), new PointF(0, 0, 1));
            planes.Add(new PointF(-500, 0, 0), new PointF(1, 0, 0));
            var mask = new UInt32CollectionDictionary();
            mask.Add(0, 5);
            mask.Add(3, 7);
            mask.Add(3, 8);
            planes[1].SetLayerMask(mask);

            var copy = new CutPlanes();
            copy.SetCutPlaneSettings(planes.GetCutPlaneSettings());

            Assert.Equal(2, copy.Count);
            Assert.Equal(1000f, copy[0].Point.X);
            Assert.Equal(3000f, copy[0].Point.Z);
            Assert.Equal(1f, copy[0].Normal.Z);
            Assert.Equal(-500f, copy[1].Point.X);
            Assert.Equal(1f, copy[1].Normal.X);
            // Exempt (external ID, layer ID) pairs are not cut; every other pair is.
            Assert.False(copy[1][0, 5]);
            Assert.False(copy[1][3, 8]);
            Assert.True(copy[1][3, 9]);
            Assert.True(copy[0][0, 5]);
        }

        [Fact]
        public void NoSettingsGiveNoPlanes()
        {
            var planes = new CutPlanes();
            planes.Add(new PointF(0, 0, 0), new PointF(0, 0, 1));
            planes.SetCutPlaneSettings(null);
            Assert.Equal(0, planes.Count);
        }
    }
}
