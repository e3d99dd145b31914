/*
 * Round-trips a scene through the BCF topic folder format. CreateScene builds a scene with one
 * comment that carries a small red picture, and a default viewpoint with a set camera linked to
 * that comment. SaveBCFFiles writes the scene into a temporary folder, and ReadBack rebuilds a
 * scene from the markup.bcf and snapshot.png paths in that folder. Each test instance gets its own
 * folder, removed in Dispose, so tests never see each other's files. Non-ASCII names and comment
 * text check that text survives writing and reading.
 */
using System;
using System.Drawing;
using System.IO;
using ValleLia.Shading;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Shading.Tests
{
    /// <summary>
    /// A scene written as a BCF topic folder (markup.bcf, viewpoint files, snapshots) and read
    /// back: the topic, the comments with their pictures and viewpoints, and the camera.
    /// </summary>
    public class SceneBCFTests : IDisposable
    {
        private readonly string folder;

        public SceneBCFTests()
        {
            // The "N" format writes the GUID as 32 digits without hyphens, so the folder name
            // holds only letters, digits and dots.
            folder = Path.Combine(Path.GetTempPath(), "ValleLia.Shading.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // A recursive delete removes whatever files the test wrote into the folder.
            Directory.Delete(folder, true);
        }

        private static Scene CreateScene(out SceneComment comment)
        {
            var scene = new Scene();
            scene.Name = "配管の干渉";
            scene.Comment = "梁と配管";
            scene.CreationAuthor = "tester";
            comment = new SceneComment();
            comment.Comment = "ここを確認";
            comment.Author = "tester";
            comment.Date = new DateTime(2024, 1, 2, 3, 4, 5);
            // The 8 by 6 size is checked after reading, which shows that the picture came back
            // from the written files.
            var picture = new Bitmap(8, 6);
            using (Graphics g = Graphics.FromImage(picture))
            {
                g.Clear(Color.Red);
            }
            comment.Thumbnail = picture;
            scene.SceneComments.Add(comment);
            // A ref local, so the assignments below change the default viewpoint's own view rather
            // than a copy.
            ref ShadingView view = ref scene.Viewpoints.Default.View;
            view.Position = new ValleLia.Math.PointF(1000, 2000, 1500);
            view.Direction = 30;
            view.Elevation = 10;
            view.Distance = 5000;
            // Links viewpoint 0 to the comment; after reading, the comment's GUID must lead back
            // to the default viewpoint.
            scene.Viewpoints.SetCommentGuid(0, comment.Guid);
            return scene;
        }

        private Scene ReadBack(BCFVersion version)
        {
            string sceneIndex = null;
            string bcfvfile = null;
            // Each entity-ID lookup gets a fresh, empty dictionary, and both ref strings start as
            // null.
            return Scene.CreateFromBCF(Path.Combine(folder, "markup.bcf"), Path.Combine(folder, "snapshot.png"), version,
                new Scene(), guid => new SceneCommentTargetEntityIDsDictionary(), ref sceneIndex, ref bcfvfile);
        }

        [Fact]
        public void SceneWrittenAsBCF21ReadsBackWithCommentPictureAndViewpoint()
        {
            SceneComment comment;
            Scene scene = CreateScene(out comment);
            var version = new BCFVersion { Version = "2.1" };

            // The delegate answers false for every pair of external and entity IDs.
            Assert.True(scene.SaveBCFFiles(folder, "model.rbr", DateTime.Now, 3, version, (uint externalID, uint entityID, ref string guid) => false));
            Assert.True(File.Exists(Path.Combine(folder, "markup.bcf")));

            Scene read = ReadBack(version);
            Assert.NotNull(read);
            // GUIDs are compared ignoring case, so a change of letter case on the way through the
            // files does not fail the test.
            Assert.Equal(scene.Guid, read.Guid, StringComparer.OrdinalIgnoreCase);
            Assert.Equal("配管の干渉", read.Name);
            Assert.Equal(1, read.SceneComments.Count);
            SceneComment readComment = read.SceneComments[0];
            Assert.Equal("ここを確認", readComment.Comment);
            Assert.Equal("tester", readComment.Author);
            // The comment's picture comes from the Snapshot of its Viewpoints element.
            Assert.NotNull(readComment.Thumbnail);
            Assert.Equal(new Size(8, 6), readComment.Thumbnail.Size);
            // The comment stays linked to the viewpoint that holds the camera.
            SceneViewpoint viewpoint = read.Viewpoints.GetViewpoint(readComment.Guid);
            Assert.NotNull(viewpoint);
            Assert.Equal(scene.Viewpoints.Default.Guid, viewpoint.Guid, StringComparer.OrdinalIgnoreCase);
            // A precision of 0 compares the coordinates rounded to whole numbers.
            Assert.Equal(1000f, viewpoint.View.Position.X, 0);
            Assert.Equal(2000f, viewpoint.View.Position.Y, 0);
            Assert.Equal(1500f, viewpoint.View.Position.Z, 0);
        }

        [Fact]
        public void MarkupWithoutTopicGivesNoScene()
        {
            File.WriteAllText(Path.Combine(folder, "markup.bcf"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Markup><Comment Guid=\"x\"><Comment>a</Comment></Comment></Markup>");
            // This markup has a comment but no Topic element, and reading it gives null rather
            // than a scene.
            Assert.Null(ReadBack(new BCFVersion { Version = "2.1" }));
        }
    }
}
