/*
 * Builds a one-layout drawing in memory and checks what the PDF export writes for it. IdleMainForm
 * gives the drawing code a main window to measure text with: a Castle proxy whose abstract members
 * return default values, while every concrete member runs as written. The test creates a 420 x 297
 * layout, a 1:1 viewport over all of it, and a line and a text tagged with that viewport's name.
 * It then calls the command's private Export step through reflection and reads the file back with
 * PdfPig to compare the page size, the text and the line against the layout's millimetres.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Castle.DynamicProxy;
using ValleLia.Databases;
using ValleLia.Drawing;
using Xunit;

namespace ValleLia.Commands.Drawing.Tests
{
    using Point = ValleLia.Math.Point;

    /// <summary>The main window the drawing code measures text with: a form whose window-level members do nothing.</summary>
    internal sealed class IdleMainForm : IInterceptor
    {
        /// <summary>
        /// Concrete members run as written; an abstract one has no body, so the call returns
        /// default(T) for value types and leaves null for references and void.
        /// </summary>
        public void Intercept(IInvocation invocation)
        {
            if (!invocation.Method.IsAbstract)
            {
                invocation.Proceed();
                return;
            }
            Type type = invocation.Method.ReturnType;
            // Activator.CreateInstance on a value type gives its zero value, such as false, 0 or
            // an all-zero struct.
            if (type.IsValueType && type != typeof(void))
                invocation.ReturnValue = Activator.CreateInstance(type);
        }

        public static void Install()
        {
            // Installs the proxy only once, so tests that call Install again share the first main
            // form.
            if (Application.MainForm == null)
                Application.MainForm = (ValleLia.Tools.MainForm)new ProxyGenerator().CreateClassProxy(typeof(ValleLia.Tools.MainForm), new IdleMainForm());
        }
    }

    public class PdfExportTests
    {
        /// <summary>
        /// PDF user space has 72 units to the inch and an inch is 25.4 mm, so one millimetre is
        /// about 2.835 points.
        /// </summary>
        private const double PointsPerMillimetre = 72 / 25.4;

        /// <summary>
        /// A 420 x 297 layout whose viewport shows a line and a text in plan at 1:1 is saved by the
        /// PDF export as one page of that size, with the line where the layout has it and the text.
        /// </summary>
        [Fact]
        public void ALayoutsViewportBecomesOnePageOfItsSizeWithItsLineAndText()
        {
            IdleMainForm.Install();
            // The cast picks the constructor that takes a Document, and passes null for it.
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            db.Layers.AddLayer(new Layer { ID = 1, Name = "A", PenColor = 1 });
            var layoutEntity = (ValleLia.Entities.Drawing.Layout)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Layout));
            layoutEntity.Name = "L1";
            layoutEntity.PaperSize = new SizeF(420, 297);
            var viewportEntity = (ValleLia.Entities.Drawing.Viewport)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Viewport));
            viewportEntity.LayoutID = layoutEntity.ID;
            viewportEntity.Name = "V1";
            // The viewport covers the whole 420 x 297 sheet at scale 1, so model millimetres fall
            // on the same paper millimetres.
            viewportEntity.Range = new RectangleF(0, 0, 420, 297);
            viewportEntity.Scale = 1;
            viewportEntity.View = new ValleLia.Math.View(0, 0, 0);
            var line = (ValleLia.Entities.General.Line)db.CreateEntity(typeof(ValleLia.Entities.General.Line));
            line.StartPoint = new Point(10, 10, 0);
            line.EndPoint = new Point(200, 100, 0);
            line.LayerID = 1;
            line.ViewportName = "V1";
            var text = (ValleLia.Entities.General.Text)db.CreateEntity(typeof(ValleLia.Entities.General.Text));
            text.StringFormat = "ABC";
            text.FontName = "IPAGothic";
            text.Size = 5;
            text.FontRatio = 1;
            text.StandardScale = 1;
            text.BasePoint = new Point(100, 50, 0);
            text.Vector = Point.XVector;
            text.Normal = Point.ZVector;
            text.LayerID = 1;
            text.ViewportName = "V1";
            // Export works on the drawing-side Layout, which is looked up by the entity's ID.
            Layout layout = db.Layouts[layoutEntity.ID];

            string file = Path.Combine(Path.GetTempPath(), "026-layout-" + Guid.NewGuid().ToString("N") + ".pdf");
            var command = new ExportPDFFromAroundView();
            // The file name in the arguments is the same temporary path that the export parameters
            // carry.
            command.Initialize("Cmd.Drawing.ExportPDFFromAroundView".Split('.'), new[] { "", file, "0" }, null, db, null);
            var parameters = new ExportPDFFromAroundView.ExportParameters { layout = layout, fileName = file };
            // The command's own export step, as its OnStart runs it once the dialog is closed with OK.
            Type status = typeof(ExportPDFFromAroundView).GetNestedType("ExportStatus", BindingFlags.NonPublic);
            // Invoke writes the by-ref outputs back into this array, so after the call
            // arguments[1] holds the status Export finished with.
            object[] arguments = { parameters, Enum.Parse(status, "Processing"), null };
            typeof(ExportPDFFromAroundView).GetMethod("Export", BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { typeof(ExportPDFFromAroundView.ExportParameters), status.MakeByRefType(), typeof(string).MakeByRefType() }, null)
                .Invoke(command, arguments);
            try
            {
                Assert.Equal("Completed", arguments[1].ToString());
                using (var pdf = UglyToad.PdfPig.PdfDocument.Open(file))
                {
                    var page = Assert.Single(pdf.GetPages());
                    // 420 mm is about 1190.55 points and 297 mm about 841.89; a precision of 0
                    // compares the rounded values.
                    Assert.Equal(420 * PointsPerMillimetre, page.Width, 0);
                    Assert.Equal(297 * PointsPerMillimetre, page.Height, 0);
                    Assert.Equal("ABC", page.Text);
                    // The text's base point sits 100 mm from the left, so its first letter's
                    // baseline starts near 283.46 points.
                    Assert.Equal(100 * PointsPerMillimetre, page.Letters[0].StartBaseLine.X, 0);
                    // The line from (10, 10) to (200, 100) mm, the page's origin at its lower left.
                    Assert.Contains(page.ExperimentalAccess.Paths.SelectMany(p => p).SelectMany(s => s.Commands).OfType<UglyToad.PdfPig.Core.PdfSubpath.Line>(),
                        l => System.Math.Abs(l.From.X - 10 * PointsPerMillimetre) < 1 && System.Math.Abs(l.From.Y - 10 * PointsPerMillimetre) < 1
                          && System.Math.Abs(l.To.X - 200 * PointsPerMillimetre) < 1 && System.Math.Abs(l.To.Y - 100 * PointsPerMillimetre) < 1);
                }
            }
            finally
            {
                // Removes the temporary PDF whether or not the asserts pass.
                File.Delete(file);
            }
        }
    }
}
