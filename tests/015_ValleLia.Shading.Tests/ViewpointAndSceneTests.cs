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
        public void AnOldFormatSceneFileStillLoads()
        {
            // The old format: version, format 2, then the scenes and the name table as the binary
            // formatter wrote them.
            var scene = new Scene { Name = "S1", Thumbnail = new System.Drawing.Bitmap(2, 2), CutPlaneSettings = new SettingsProvider() };
            scene.CutPlaneSettings.set_String("a", "b");
            var viewpoint = new SceneViewpoint { MarkupItems = new MarkupItems(), CutPlaneSettings = new SettingsProvider() };
            viewpoint.MarkupItems.Add(new MarkupLineItem());
            scene.Viewpoints.Add(viewpoint, true);
            var scenes = new Scenes();
            scenes.AddByTabForInterference(scene);
            scenes.FilterSetting.TopicType.InactiveTypeSet = new System.Collections.Generic.HashSet<SceneComment.TopicTypes>(new SceneComment.TopicTypesComparer()) { SceneComment.TopicTypes.Unknown };
            var names = new NameToIdConverterDictionary();
            names[0] = new NameToIdConverter();
            names[0]["L1"] = 1;
            string fileName = Path.GetTempFileName();
            using (var stream = File.Create(fileName))
            {
                var writer = new BinaryWriter(stream);
                writer.Write(1);
                writer.Write(2);
                writer.Flush();
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(stream, scenes);
                formatter.Serialize(stream, names);
            }

            var loaded = new Scenes();
            Assert.True(loaded.Load(fileName, new NameToIdConverterDictionary()));
            Assert.Equal("S1", loaded[0].Name);
        }

        /// <summary>A type that no scene file holds; it notes when a formatter makes one.</summary>
        [Serializable]
        public class NotOfAScene
        {
            public static bool Made;

            [System.Runtime.Serialization.OnDeserialized]
            private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
            {
                Made = true;
            }
        }

        [Fact]
        public void AnOldFormatSceneFileMakesNoTypeThatScenesDoNotHold()
        {
            string fileName = Path.GetTempFileName();
            using (var stream = File.Create(fileName))
            {
                var writer = new BinaryWriter(stream);
                writer.Write(1);
                writer.Write(1);
                writer.Flush();
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, new NotOfAScene());
            }
            NotOfAScene.Made = false;

            Assert.False(new Scenes().Load(fileName, new NameToIdConverterDictionary()));
            Assert.False(NotOfAScene.Made);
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
