using System.Reflection;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tests;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Facility.Tests
{
    /// <summary>
    /// The sleeve pipe table of the options, the duct re-division command started with nothing
    /// selected, and the rack's both-sides depth of the vertical route panel.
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

        /// <summary>
        /// Started with nothing selected, as its menu state allows, the duct re-division runs and
        /// waits for the ducts to be picked.
        /// </summary>
        [Fact]
        public void DuctCutStartsWithNothingSelected()
        {
            var database = new Database((ValleLia.Databases.Document)null);
            ValleLia.Databases.Document document = IdleDocument.Create();
            SelectEntity selection = Picker.Select(database, document);
            string[] cmd = "Cmd.Facility.CutlengthDuct".Split('.');
            CutlengthDuct command = Assert.IsType<CutlengthDuct>(Command.CreateInstance(cmd));
            Assert.True(command.Initialize(cmd, new string[0], document, database, selection));
            command.Start();
            Assert.Same(selection, command.SelectItem);
            command.End();
        }

        /// <summary>
        /// Ticking the rack's both-sides box shows the both-sides depth stored under the panel's own
        /// size key, and unticking it gives back the one-side depth shown before.
        /// </summary>
        [Fact]
        public void RackBothSidesRestoresTheDepthsThePanelSaved()
        {
            TheProgram.NewDrawing();
            const string key = "CmdPanel.General.VerticalPipingCreatePanel.SizeType.ケーブルラック系";
            ValleLia.Application.Parameters.set_Double(key + ".BothSides.Size2", 200.0);

            // A rack panel of the vertical route command, not in plan mode.
            using (var panel = new PipingCreatePanel(2, 1, false, null))
            {
                typeof(PipingCreatePanel).GetField("sizeType", Members).SetValue(panel, "ケーブルラック系");
                panel.Size2 = 100.0;
                panel.RackBothSides = true;
                Assert.Equal(200.0, panel.Size2);
                panel.RackBothSides = false;
                Assert.Equal(100.0, panel.Size2);
            }
        }
    }
}
