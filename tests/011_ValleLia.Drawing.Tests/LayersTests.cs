/*
 * Checks how a layer path splits into its folder and its name, and how Layers finds a layer by
 * name and file or by ID.
 */
using ValleLia.Drawing;
using Xunit;

namespace ValleLia.Drawing.Tests
{
    /// <summary>
    /// Layer paths: folders end in a backslash, the layer name is the last part.
    /// </summary>
    public class LayersTests
    {
        [Theory]
        [InlineData(@"設備\空調\ダクト", "ダクト", @"設備\空調\", false)]
        [InlineData("ダクト", "ダクト", @"\", false)]
        [InlineData(@"設備\空調\", "", @"設備\空調\", true)]
        public void LayerPathSplitsIntoFolderAndName(string fullname, string name, string folder, bool isFolder)
        {
            Assert.Equal(name, Layers.GetLayerName(fullname));
            Assert.Equal(folder, Layers.GetLayerFolderName(fullname));
            Assert.Equal(isFolder, Layers.IsLayerFolder(fullname));
        }

        [Fact]
        public void LayerIsFoundByNameAndFileWithNullAndEmptyFileAlike()
        {
            var layers = new Layers();
            layers.AddLayer(new Layer { ID = 1, Name = "配管", Filename = "a.reb" });
            layers.AddLayer(new Layer { ID = 2, Name = "配管", Filename = "" });

            // Two layers share a name and differ only in file. A null file matches the layer whose
            // Filename is empty, and a file that no layer has gives null. FindLayer(3) looks up by
            // ID, and no layer has ID 3.
            Assert.Equal(1u, layers.FindLayer("配管", "a.reb").ID);
            Assert.Equal(2u, layers.FindLayer("配管", null).ID);
            Assert.Null(layers.FindLayer("配管", "b.reb"));
            Assert.Null(layers.FindLayer(3));
        }
    }
}
