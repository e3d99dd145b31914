using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing.Tests
{
    /// <summary>
    /// Results of the fabrication commands that a user meets: the product CSV row of a pipe under
    /// a thickness column, identical bent pipes counted together, the CSV columns of a duct chart
    /// template, the layer purposes a spiral-duct unit chart file carries, the systems a duct chart
    /// added to a drawing leaves out, the export dialog opening for the modes the commands pass.
    /// </summary>
    public class DuctChartAndPipeRowTests
    {
        private static Database NewDatabase()
        {
            IdleMainForm.Install();
            Database database = new Database((ValleLia.Databases.Document)null);
            database.BeginBackup("Test");
            return database;
        }

        /// <summary>The command working on the drawing, as its start gives it one.</summary>
        private static T On<T>(T command, Database database) where T : Command
        {
            typeof(Command).GetField("database", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, database);
            return command;
        }

        private static object Invoke(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>
        /// A duct chart template with eleven slots has the texts of slot 1 and of slot 11; only the
        /// unnumbered ones and slot 1's become CSV columns, so no column comes twice.
        /// </summary>
        [Fact]
        public void DuctChartCsvColumnsTakeSlotOneButNotSlotEleven()
        {
            Database db = NewDatabase();
            var layout = (ValleLia.Entities.Drawing.Layout)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Layout));
            foreach (string format in new[] { "**日付", "**材料1", "**板厚1", "**材料11", "**板厚11" })
            {
                var text = (ValleLia.Entities.General.Text)db.CreateEntity(typeof(ValleLia.Entities.General.Text));
                text.LayoutID = layout.ID;
                text.StringFormat = format;
            }

            var keywords = (List<string>)Invoke(On(new YFabricateDuctChartLoad(), db), "CreateCsvKeywordList", layout.ID);

            Assert.Equal(new[] { "**日付", "**材料1", "**板厚1" }, keywords.OrderBy(k => k.Length).ThenBy(k => k));
        }

        /// <summary>
        /// An entity copied into the spiral-duct unit chart file brings its layer, and the layer's
        /// purpose goes along with the facility entities.
        /// </summary>
        [Fact]
        public void SpiralDuctUnitChartFileCarriesTheLayersPurpose()
        {
            Database db = NewDatabase();
            var purpose = (Purpose)db.CreateEntity(typeof(Purpose));
            var layer = (ValleLia.Entities.Drawing.Layer)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Layer));
            layer.PurposeID = purpose.ID;
            var line = (ValleLia.Entities.General.Line)db.CreateEntity(typeof(ValleLia.Entities.General.Line));
            line.LayerID = layer.ID;
            var entities = new DbEntities();
            var facilityEntities = new DbEntities();

            Invoke(On(new YUnitChartSpiralDuctSave(), db), "AddLayerEntity", line, entities, facilityEntities);

            Assert.True(entities.Contains(layer.ID));
            Assert.True(facilityEntities.Contains(purpose.ID));
        }

        /// <summary>
        /// A CSV header with the front-joint thickness column gives a pipe whose joint is not a
        /// spiral-duct joint an empty field there, so the system name stays under its own column.
        /// </summary>
        [Fact]
        public void PipeRowKeepsAFieldUnderTheThicknessColumn()
        {
            var header = new List<string> { "前継手板厚", "系統名" };

            List<string> row = new YFabricateCommand().ExportCSVCommon(header, "A", new YSystematicPipe());

            Assert.Equal(new[] { "", "A" }, row);
        }

        /// <summary>
        /// A copy of a bent pipe's record is the same pipe: it keeps the bend and its key
        /// dimensions, so two identical bent pipes are counted as one kind.
        /// </summary>
        [Fact]
        public void CopyOfABentPipeEqualsIt()
        {
            var pipe = new YFabricatePipe
            {
                Name = "SGP",
                Bend = true,
                BendVectors = new List<Point> { new Point(0, 0, 0), new Point(500, 0, 0), new Point(500, 500, 0) },
                BendRadii = new List<double> { 150 },
            };

            Assert.True(pipe.Clone().Equals(pipe));
        }

        /// <summary>
        /// The duct chart export opened to add to an existing drawing hides the systems that the
        /// drawing already holds.
        /// </summary>
        [Fact]
        public void ChartDialogAddingToADrawingHidesItsSystems()
        {
            ValleLia.Tests.TheProgram.NewDrawing(); // the program's value lists fill the dialog's combos
            ValleLia.Application.Parameters.set_Boolean("Cmd.Drawing.FabricateDuctExportDialog." + ValleLia.Tools.FabricateDuctExportSettings.ExportModes.FabricateDuctChart + ".CreateNew", false);
            var systematics = new SystematicsDuct();
            systematics.SystematicsDic["S1"] = new SystematicDuct("S1");
            var files = new Dictionary<string, List<string>> { ["/d/a.reb"] = new List<string>() };
            var names = new Dictionary<string, Dictionary<string, string>> { ["/d/a.reb"] = new Dictionary<string, string> { ["S1"] = "" } };

            using (var dialog = new FabricateDuctExportDialog(systematics, files, names, ValleLia.Tools.FabricateDuctExportSettings.ExportModes.FabricateDuctChart))
            {
                var grid = (System.Windows.Forms.DataGridView)typeof(FabricateDuctExportDialog).GetField("dataGridViewSystematics", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                Assert.False(grid.Rows[0].Visible);
            }
        }

        /// <summary>
        /// The export dialog opens for the modes that the duct chart and link file commands hand
        /// in by name.
        /// </summary>
        [Fact]
        public void ExportDialogOpensForTheModesTheCommandsPass()
        {
            ValleLia.Tests.TheProgram.NewDrawing();
            foreach (var mode in new[] { FabricateDuctCommonCommand.ExportModes.Chart, FabricateDuctCommonCommand.ExportModes.LinkFile })
            {
                var exportMode = ValleLia.Math.StringConvert.ToEnum<ValleLia.Tools.FabricateDuctExportSettings.ExportModes>(mode.ToString());
                Assert.Null(Record.Exception(() => new FabricateDuctExportDialog(new SystematicsDuct(), new Dictionary<string, List<string>>(), new Dictionary<string, Dictionary<string, string>>(), exportMode).Dispose()));
            }
        }
    }
}
