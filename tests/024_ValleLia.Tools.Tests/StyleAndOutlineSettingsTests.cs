using System.Collections.Generic;
using System.IO;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Tools.Tests
{
    /// <summary>
    /// Repairs in ValleLia.Tools: settings, tables and documents that must
    /// come back as they were saved.
    /// </summary>
    public class StyleAndOutlineSettingsTests
    {
        /// <summary>
        /// A hatch style table saved and loaded again keeps each style's type.
        /// </summary>
        [Fact]
        public void HatchStylesSaveThenLoadKeepsTheStyleType()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hs_" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string source = Path.Combine(folder, "source.xml");
                File.WriteAllText(source,
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                    "<root xmlns=\"urn:schemas-taldevia-systems-com:default.root\">\n" +
                    "  <HatchStyle ID=\"3\" Name=\"Cross\" StyleType=\"2\" PenWidth=\"1\">\n" +
                    "    <Pattern Angle=\"45\" Pitch=\"5\" />\n" +
                    "  </HatchStyle>\n" +
                    "</root>\n");
                var styles = new HatchStyles();
                Assert.True(styles.Load(source));
                Assert.Equal(2, styles.GetHatchStyleType(3));

                string saved = Path.Combine(folder, "saved.xml");
                Assert.True(styles.Save(saved));
                var loaded = new HatchStyles();
                Assert.True(loaded.Load(saved));

                Assert.Equal("Cross", loaded[3].Name);
                Assert.Equal(2, loaded.GetHatchStyleType(3));
                Assert.Equal(3, loaded.GetNearID(2, 5));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A drawing's fresh infinite-point setting (no file name chosen) is written to the
        /// temporary stream and read back.
        /// </summary>
        [Fact]
        public void InfiPointsSettingWithoutFileNameIsWrittenAndReadBack()
        {
            var setting = new InfiPointsSetting();
            setting.BasePoint = new ValleLia.Math.Point(10, 20, 30);
            var stream = new MemoryStream();

            setting.Write(stream);
            stream.Position = 0;
            var read = new InfiPointsSetting();
            read.Read(stream, 0x0B000003);

            Assert.False(read.Enabled);
            Assert.Equal("", read.FileName);
            Assert.Equal(20, read.BasePoint.Y);
            Assert.Equal(stream.Length, stream.Position);
        }

        /// <summary>
        /// Emptying the custom order of the parts outline and saving it under the drawing's key
        /// prefix leaves no custom order to load.
        /// </summary>
        [Fact]
        public void PartsOutlineEmptiedCustomOrderDoesNotComeBack()
        {
            var settings = new SettingsProvider();
            var outline = new PartsOutlineSettings(null);
            outline.CustomOrderKeyList = new List<string> { "Pump", "Fan" };
            outline.Save(settings, "PartsOutlineSettings.");

            outline.CustomOrderKeyList = new List<string>();
            outline.Save(settings, "PartsOutlineSettings.");

            var loaded = new PartsOutlineSettings(null);
            loaded.Load(settings, "PartsOutlineSettings.");
            Assert.Empty(loaded.CustomOrderKeyList);
        }

        /// <summary>
        /// A joint node built as the default nodes are (joint data only, no conditions) compares
        /// equal to its clone and unequal to a node that has conditions.
        /// </summary>
        [Fact]
        public void JointNodeWithoutConditionsCompares()
        {
            var node = new PartsSubSetJointTypeNodeInfo();
            node.JointData.JointName = "Elbow";
            node.JointData.SheetID = "2-01-01-02-002";
            node.JointData.FolderID = "100";

            Assert.True(node.IsEqualsForObjectCompare(node.Clone()));

            var other = node.Clone();
            other.Conditions = new PartsSubSetJointConditionsInfo();
            Assert.False(node.IsEqualsForObjectCompare(other));
            Assert.False(other.IsEqualsForObjectCompare(node));
        }

        /// <summary>
        /// With column headers, the header cell of a column is the one above that column: column
        /// 0 is the first name and the last column can be read.
        /// </summary>
        [Fact]
        public void PropertyCsvHeaderCellByColumn()
        {
            var doc = new PropertyCSVDocument();
            doc.AddNameHeader(new List<string> { "Name", "Size", "Maker" });
            doc.AddContents(new List<string> { "Pump", "50", "A" });

            Assert.Equal("Name", doc.get_Header("<ITEM_NAME>", 0));
            Assert.Equal("Maker", doc.get_Header("<ITEM_NAME>", 2));
            Assert.Equal("50", doc[0, 1]);
        }
    }
}
