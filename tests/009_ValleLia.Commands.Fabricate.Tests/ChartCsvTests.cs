using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Fabricate.Tests
{
    public class ChartCsvTests : IDisposable
    {
        private const string SystemKey = "**[系統管理][系統]";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "009chart" + Guid.NewGuid().ToString("N"));

        public ChartCsvTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// The chart attribute file as the save commands write it: two blocks (SD-2 with two rows,
        /// SD-1 with one), each row with its entity and its property values.
        /// </summary>
        private string WriteChartFile(string itemFields)
        {
            string path = Path.Combine(this.folder, "ChartAttribute.xml");
            string item = "<Item><Entities><Entity ExternalID=\"0\" ID=\"{0}\"/></Entities><Properties>{1}</Properties>" + itemFields + "</Item>";
            File.WriteAllText(path,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><root xmlns=\"urn:schemas-taldevia-systems-com:default.root\">"
                + "<DocumentInfo><Name>Drawing1</Name></DocumentInfo>"
                + "<Block Name=\"SD\" Number=\"2\">"
                + string.Format(item, 10, "<Property Key=\"" + SystemKey + "\">給気</Property>")
                + string.Format(item, 11, "")
                + "</Block><Block Name=\"SD\" Number=\"1\">"
                + string.Format(item, 12, "<Property Key=\"" + SystemKey + "\">排気</Property>")
                + "</Block></root>", Encoding.UTF8);
            return path;
        }

        /// <summary>
        /// A spiral duct fabrication chart's rows go to the CSV file under the template's header, one
        /// row per item with its block's name and number and a column per property (empty where the
        /// item has none); a second export in append mode adds the rows below without a new header.
        /// </summary>
        [Fact]
        public void SpiralDuctChartRowsAreWrittenToTheSpreadsheetAndReadBack()
        {
            var chart = new SpiralDuctFabricateChartCreateDocument();
            Assert.True(chart.LoadFromXml(this.WriteChartFile("")));
            Assert.Equal(2, chart.BlockCount);

            string csvPath = Path.Combine(this.folder, "chart.csv");
            Encoding shiftJis = Encoding.GetEncoding("shift_jis");
            var propertyKeys = new List<string> { SystemKey };
            chart.SaveToCsv(csvPath, shiftJis, propertyKeys, false, false);

            var csv = new CSVDocument();
            Assert.True(csv.Load(csvPath, false));
            Assert.Equal(4, csv.LineCount);
            Assert.Equal("系統名", csv[0][0]);
            Assert.Equal("系統", csv[0][csv[0].Count - 1]);
            var rows = new List<string>();
            for (int i = 1; i < csv.LineCount; i++)
            {
                Assert.Equal(csv[0].Count, csv[i].Count);
                rows.Add(csv[i][0] + "-" + csv[i][1] + ":" + csv[i][csv[i].Count - 1]);
            }
            Assert.Equal(new[] { "SD-2:給気", "SD-2:", "SD-1:排気" }, rows.ToArray());

            chart.SaveToCsv(csvPath, shiftJis, propertyKeys, true, false);
            csv = new CSVDocument();
            Assert.True(csv.Load(csvPath, false));
            Assert.Equal(7, csv.LineCount);
            Assert.Equal("SD", csv[4][0]);
            Assert.Equal("2", csv[4][1]);
        }

        /// <summary>
        /// The unit chart's rows (number, part, real length, count) survive the attribute file the
        /// save command writes and the load command reads.
        /// </summary>
        [Fact]
        public void SpiralDuctUnitChartRowsSurviveTheAttributeFile()
        {
            var chart = new SpiralDuctUnitChartCreateDocument();
            Assert.True(chart.LoadFromXml(this.WriteChartFile("<PartNumber>3</PartNumber><Name>SD200</Name><TotalLength>1250.5</TotalLength><PartCount>2</PartCount>")));
            string savedPath = Path.Combine(this.folder, "Saved.xml");
            chart.SaveToXml(savedPath);

            var loaded = new SpiralDuctUnitChartCreateDocument();
            Assert.True(loaded.LoadFromXml(savedPath));
            var block = loaded[new NumberingKey("SD", 2)];
            Assert.Equal(2, block.ItemCount);
            var item = (SpiralDuctUnitChartCreateItem)block[0];
            Assert.Equal(3, item.PartNumber);
            Assert.Equal("SD200", item.Name);
            Assert.Equal(1250.5, item.TotalLength);
            Assert.Equal(2, item.PartCount);
            string system = null;
            Assert.True(item.TryGetPropertyValue(SystemKey, ref system));
            Assert.Equal("給気", system);
        }
    }
}
