using System.Reflection;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tests;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Facility.Tests
{
    /// <summary>
    /// The sleeve pipe table of the options.
    /// </summary>
    public class SleeveTableDuctCutAndRackSizeTests
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// A sleeve setting shows its option under the option header and its deducted length under
        /// the length header.
        /// </summary>
        [Fact]
        public void SleeveRowShowsTheOptionAndTheLengthUnderTheirHeaders()
        {
            TheProgram.NewDrawing();
            var folder = new PartsFolder { FolderID = "F" };
            folder.Add(new PartsItem { ItemID = "16", ItemName = "16A" });
            folder.Add(new PartsItem { ItemID = "28", ItemName = "28A" });
            folder.Add(new PartsItem { ItemID = "28×16", ItemName = "28×16A" });
            var sheet = new PartsSheet { SheetID = "S" };
            sheet.Add(folder);
            var sheets = new PartsSheets();
            sheets.Add(sheet);
            var setting = new ValleLia.Tools.SayaPipeSetting
            {
                PipeID = new PartsID("S", "F", "16"),
                SayaPipeID = new PartsID("S", "F", "28"),
                SayaOptionID = new PartsID("S", "F", "28×16"),
                Subtractions = 25.0,
            };

            using (var panel = new OptionSayaPipeSettingPanel())
            {
                typeof(OptionSayaPipeSettingPanel).GetField("sheets", Members).SetValue(panel, sheets);
                var grid = (DataGridView)typeof(OptionSayaPipeSettingPanel).GetField("dataGridViewCold", Members).GetValue(panel);
                typeof(OptionSayaPipeSettingPanel).GetMethod("AddData", Members).Invoke(panel, new object[] { grid, setting });

                DataGridViewRow row = grid.Rows[0];
                Assert.Equal("付属品", grid.Columns[2].HeaderText);
                Assert.EndsWith("28×16A", row.Cells[2].Value.ToString());
                Assert.Equal("さや管の差引長さ", grid.Columns[3].HeaderText);
                Assert.Equal(25.0, row.Cells[3].Value);
            }
        }
    }
}
