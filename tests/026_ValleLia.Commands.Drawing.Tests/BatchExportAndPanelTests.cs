using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Drawing.Tests
{
    /// <summary>
    /// Plain inputs that used to crash or show a wrong result: a batch export path with a brace,
    /// an entity view list ending in an unpaired ID, a property export panel left with no
    /// settings, a print preview with no plans, and a drawings comparison whose after side gained
    /// a copy of a part.
    /// </summary>
    public class BatchExportAndPanelTests
    {
        [Fact]
        public void BatchExportCommandLineKeepsBracesInPaths()
        {
            var info = ToPropertyExportInfo.CreateInstance(new[] { "/ToPropertyExport", @"C:\plans{1}\a.reb", @"C:\s.dat", @"C:\out.csv" });

            string line = info.GetCommandLineW();

            Assert.Equal(@"C:\plans{1}\a.reb", line.Split('|')[2]);
        }

        [Fact]
        public void EntityViewIgnoresATrailingUnpairedID()
        {
            var command = new PartsSearch();

            Assert.True(command.OnInitialize(new[] { "Cmd", "Drawing", "PartsSearch", "EntityView" }, new[] { "", "1", "2", "3" }, new SelectEntity()));
        }

        private class EmptySettingPanel : PropertyExportSettingPanel
        {
            public EmptySettingPanel()
            {
                this.propertySettings = new PropertyExportSettings();
                this.ListInit();
            }
        }

        [Fact]
        public void PanelWithAllSettingsDeletedSelectsNone()
        {
            using (var panel = new EmptySettingPanel())
            {
                // What the edit dialog's OK sets when no setting is left.
                panel.SelectIndex = -1;

                Assert.Null(panel.SelectSetting);
            }
        }

        private class Preview : PrintProcessingPreview
        {
            public void PaintOn(Graphics graphics)
            {
                this.OnPaint(new PaintEventArgs(graphics, new Rectangle(Point.Empty, this.Size)));
            }
        }

        [Fact]
        public void PreviewWithoutPlansStillShowsThePrintArea()
        {
            using (var preview = new Preview())
            using (var bitmap = new Bitmap(220, 120))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                preview.Size = new Size(220, 120);
                preview.PaperSize = new SizeF(100, 50);
                preview.PrintSize = new RectangleF(0, 0, 100, 50);
                preview.ScalePer = 100;
                preview.PlanSizes = new List<RectangleF>();

                preview.PaintOn(graphics);

                // The print area fills 10..210 x 10..110.
                Assert.Equal(Color.FromArgb(220, 240, 255).ToArgb(), bitmap.GetPixel(110, 60).ToArgb());
            }
        }

        /// <summary>
        /// Comparing the drawing with a layer file that holds the same part and one more copy of it
        /// (same GUID) lists the part as changed.
        /// </summary>
        [Fact]
        public void ComparisonListsAPartWhoseAfterSideGainedACopy()
        {
            var doc = ValleLia.Tests.TheProgram.NewDrawing();
            ValleLia.Databases.Database db = doc.Database;
            db.BeginBackup("Test");
            var layer = (ValleLia.Entities.Drawing.Layer)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Layer));
            layer.Filename = "b.rlf";
            var before = (ValleLia.Entities.Entity)db.CreateEntity(typeof(ValleLia.Entities.Facility.Pipe));
            before.LayerID = db.CreateEntity(typeof(ValleLia.Entities.Drawing.Layer)).ID;
            for (int i = 0; i < 2; i++)
            {
                var after = (ValleLia.Entities.Entity)db.CreateEntity(typeof(ValleLia.Entities.Facility.Pipe));
                after.LayerID = layer.ID;
                after.GUID = before.GUID;
            }
            db.EndBackup(false, false, false);

            // "true" skips the dialog: its defaults compare the drawing with its first layer file.
            doc.OnCommand("Cmd.Drawing.DrawingsComparison|true");

            Assert.Single(db.PartsSearchPanel.GetSearchItems(true));
        }
    }
}
