/*
 * Runs ExportPDF the way the automatic PDF export does, with a '|'-separated argument string. It
 * then opens the result with PdfPig. Each test builds layouts whose viewports cover the paper at
 * 1:100 and checks page sizes in PDF points. The first test also finds the drawn line where the
 * scale puts it on paper.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using Xunit;

namespace ValleLia.Commands.Drawing.Tests
{
    using Point = ValleLia.Math.Point;

    public class ExportPDFTests
    {
        /// <summary>
        /// PDF units are points, 72 to the inch, and an inch is 25.4 mm, so 1 mm is about 2.835
        /// points.
        /// </summary>
        private const double PointsPerMillimetre = 72 / 25.4;

        /// <summary>
        /// "Cmd.Drawing.ExportPDF|file|layout ID|options" as the PDF auto export sends it writes one page of the
        /// layout's A3 paper holding the line its viewport shows (1:100, so 1000 mm of the model are 10 mm).
        /// </summary>
        [Fact]
        public void TheNamedLayoutIsWrittenAsOnePageOfItsPaper()
        {
            IdleMainForm.Install();
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            // Layer 1 is the layer the line is put on below.
            db.Layers.AddLayer(new Layer { ID = 1, Name = "A", PenColor = 1 });
            var layoutEntity = (ValleLia.Entities.Drawing.Layout)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Layout));
            layoutEntity.Name = "平面図";
            layoutEntity.PaperSize = new SizeF(420, 297);
            var viewportEntity = (ValleLia.Entities.Drawing.Viewport)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Viewport));
            viewportEntity.LayoutID = layoutEntity.ID;
            viewportEntity.Name = "V1";
            // The viewport spans the whole 420 by 297 mm sheet, so paper millimetres and viewport
            // millimetres coincide.
            viewportEntity.Range = new RectangleF(0, 0, 420, 297);
            // At 0.01, model coordinates shrink a hundredfold: 1000 becomes 10 mm and 20000
            // becomes 200 mm.
            viewportEntity.Scale = 0.01;
            viewportEntity.View = new ValleLia.Math.View(0, 0, 0);
            var line = (ValleLia.Entities.General.Line)db.CreateEntity(typeof(ValleLia.Entities.General.Line));
            // Traced: (1000,1000) lands at (10,10) mm and (20000,10000) at (200,100) mm, which are
            // the points searched for at 648.
            line.StartPoint = new Point(1000, 1000, 0);
            line.EndPoint = new Point(20000, 10000, 0);
            line.LayerID = 1;
            // Places the line in the viewport named "V1" above.
            line.ViewportName = "V1";

            string file = Path.Combine(Path.GetTempPath(), "026-exportpdf-" + Guid.NewGuid().ToString("N") + ".pdf");
            // The first field is the command name itself, the second the output file and the third
            // the layout ID. The remaining fields are passed as the auto export sends them.
            string id = "Cmd.Drawing.ExportPDF|" + file + "|" + layoutEntity.ID + "|color,false,false|True|False|True|3|2|2|False|False||True|False|True|0|0";
            var command = new ExportPDF();
            // The dotted name is split into its parts and the argument string on '|', so args[0]
            // is the command name again.
            Assert.True(command.Initialize("Cmd.Drawing.ExportPDF".Split('.'), id.Split('|'), null, db, null));
            try
            {
                command.OnStart();
                Assert.Equal(0, command.BatchError);
                using (var pdf = UglyToad.PdfPig.PdfDocument.Open(file))
                {
                    var page = Assert.Single(pdf.GetPages());
                    // 420 mm is about 1190.55 points. A precision of 0 compares the values rounded
                    // to whole numbers.
                    Assert.Equal(420 * PointsPerMillimetre, page.Width, 0);
                    Assert.Equal(297 * PointsPerMillimetre, page.Height, 0);
                    // Searches every straight segment of every path on the page for one whose ends
                    // fall within 1 point of (10,10) mm and (200,100) mm, that is about
                    // (28.35,28.35) and (566.93,283.46) points.
                    Assert.Contains(page.ExperimentalAccess.Paths.SelectMany(p => p).SelectMany(s => s.Commands).OfType<UglyToad.PdfPig.Core.PdfSubpath.Line>(),
                        l => System.Math.Abs(l.From.X - 10 * PointsPerMillimetre) < 1 && System.Math.Abs(l.From.Y - 10 * PointsPerMillimetre) < 1
                          && System.Math.Abs(l.To.X - 200 * PointsPerMillimetre) < 1 && System.Math.Abs(l.To.Y - 100 * PointsPerMillimetre) < 1);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Several layout IDs, as the auto export's one-file mode joins them, give one page a layout, in order, each of its paper.
        /// </summary>
        [Fact]
        public void EveryNamedLayoutIsWrittenAsItsOwnPage()
        {
            IdleMainForm.Install();
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            // ToList runs the lambda once, so each layout and viewport is created once and not
            // again on a later enumeration.
            var ids = new[] { new SizeF(420, 297), new SizeF(297, 210) }.Select(paper =>
            {
                var layout = (ValleLia.Entities.Drawing.Layout)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Layout));
                layout.PaperSize = paper;
                var viewport = (ValleLia.Entities.Drawing.Viewport)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Viewport));
                viewport.LayoutID = layout.ID;
                viewport.Range = new RectangleF(PointF.Empty, paper);
                viewport.Scale = 0.01;
                viewport.View = new ValleLia.Math.View(0, 0, 0);
                return layout.ID;
            }).ToList();

            string file = Path.Combine(Path.GetTempPath(), "026-exportpdf-" + Guid.NewGuid().ToString("N") + ".pdf");
            // The layout IDs are joined with commas in the third field, and each becomes its own
            // page.
            string id = "Cmd.Drawing.ExportPDF|" + file + "|" + string.Join(",", ids) + "|color,false,false|True|False|True|3|2|2|False|False||True|False|True|0|0";
            var command = new ExportPDF();
            Assert.True(command.Initialize("Cmd.Drawing.ExportPDF".Split('.'), id.Split('|'), null, db, null));
            try
            {
                command.OnStart();
                using (var pdf = UglyToad.PdfPig.PdfDocument.Open(file))
                {
                    // Widths converted back to millimetres and rounded give the papers in the
                    // order the IDs were listed: 420 then 297.
                    Assert.Equal(new[] { 420, 297 }, pdf.GetPages().Select(p => (int)System.Math.Round(p.Width / PointsPerMillimetre)));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
