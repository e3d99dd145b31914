using System;
using System.IO;
using ValleLia.Shading;
using ValleLia.Tools;
using Xunit;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Shading.Tests
{
    /// <summary>
    /// Shading repairs: deleting the last viewpoint while it is current, saving scenes
    /// to a folder that does not exist, the camera's distance step when turning toward a target,
    /// and the controller's height step at a speed other than x1.
    /// </summary>
    public class ViewpointAndSceneTests
    {
        [Fact]
        public void DeletingTheCurrentLastViewpointLeavesACurrentOne()
        {
            var viewpoints = new SceneViewpoints();
            viewpoints.Add(new SceneViewpoint(), false);
            viewpoints.Add(new SceneViewpoint(), true);
            Assert.Equal(2, viewpoints.CurrentIndex);

            viewpoints.RemoveAt(2);

            Assert.Same(viewpoints[1], viewpoints.Current);
            Assert.Equal(1, viewpoints.CurrentIndex);
        }

        [Fact]
        public void SavingScenesIntoAMissingFolderReportsFailure()
        {
            string fileName = Path.Combine(Path.GetTempPath(), "ValleLia.Shading.Tests." + Guid.NewGuid().ToString("N"), "a.scene");
            Assert.False(new Scenes().Save(fileName, new NameToIdConverterDictionary()));
        }

        [Fact]
        public void TurningTowardATargetFromFarAwayStaysOnTheNearSide()
        {
            // Both views look straight down on the target at the origin, 10000 and 1000 above it.
            var view = new ShadingView();
            view.Position = new PointF(0, 0, 10000);
            view.Distance = 10000;
            var sweep = view;
            sweep.Position = new PointF(0, 0, 1000);
            sweep.Distance = 1000;

            view.RotateTargetView(sweep, new PointF(0, 0, 0), 100, 5);

            // Half the gap is made up: the camera comes down to 5500, still above the target.
            Assert.Equal(5500f, view.Position.Z, 1);
        }

        [Fact]
        public void HeightStepComesBackAsGivenAtAnySpeed()
        {
            using (var dialog = new ShadingControllerDialog())
            {
                try
                {
                    // Bar value 4 is speed x5; the height step is not scaled by the speed.
                    dialog.SetValue(4, 100, 300);
                    Assert.Equal(300, dialog.GetHeightPitch(), 3);
                }
                finally
                {
                    dialog.SetValue(0, 100, 300);
                }
            }
        }
    }
}
