using System.IO;
using Xunit;

namespace ValleLia.Tools.Tests
{
    public class LongPathUtilsTests
    {
        /// <summary>
        /// File.Exists and Directory.Exists, which the parts sheets ask before reading (every drawn pipe in a PDF export or
        /// print reaches them): a file is a file, a folder a folder, a missing path neither.
        /// </summary>
        [Fact]
        public void ExistsTellsFilesFoldersAndMissingPathsApart()
        {
            string folder = Path.Combine(Path.GetTempPath(), "lpu_" + System.Guid.NewGuid().ToString("N"));
            string file = Path.Combine(folder, "a.PartsSheet");
            Directory.CreateDirectory(folder);
            File.WriteAllText(file, "x");
            try
            {
                Assert.True(LongPathUtils.File.Exists(file));
                Assert.False(LongPathUtils.File.Exists(folder));
                Assert.False(LongPathUtils.File.Exists(Path.Combine(folder, "b.PartsSheet")));
                Assert.True(LongPathUtils.Directory.Exists(folder));
                Assert.False(LongPathUtils.Directory.Exists(file));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
