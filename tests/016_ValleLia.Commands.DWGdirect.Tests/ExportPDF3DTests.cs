using System;
using System.Drawing;
using System.IO;
using System.Text;
using Xunit;

namespace ValleLia.Commands.DWGdirect.Tests
{
    public class ExportPDF3DTests
    {
        private class PostProcessRunner : ExportPDF3D
        {
            public bool Run(string fileName) { return PostProcess(fileName); }
        }

        private static string Latin(byte[] b) { return Encoding.GetEncoding(28591).GetString(b); }

        /// <summary>
        /// The program reaches this part only by name: "Cmd.DWGdirect.ExportPDF3D" loads the
        /// assembly ValleLia.Commands.DWGdirect and creates its 3D PDF export.
        /// </summary>
        [Fact]
        public void ExportCommandsAreCreatedFromTheirIds()
        {
            Command pdf = Command.CreateInstance("Cmd.DWGdirect.ExportPDF3D".Split('.'));
            Assert.True(Assert.IsType<ExportPDF3D>(pdf).IsPDF3D);
            Assert.False(Assert.IsType<Export3D>(Command.CreateInstance("Cmd.DWGdirect.Export3D".Split('.'))).IsPDF3D);
        }

        /// <summary>
        /// The 3D stream header written with CRLF between its keys is joined into one line; the
        /// file loses those 6 bytes and keeps everything before and after the header.
        /// </summary>
        [Fact]
        public void PostProcessJoinsThe3DStreamHeader()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                DwgPdfWriter.Model3D model = new DwgPdfWriter.Model3D();
                DwgPdfWriter.Model3D.Mesh mesh = model.AddMesh("A", Color.Red);
                mesh.Vertices.Add(new double[] { 0, 0, 0 });
                mesh.Vertices.Add(new double[] { 1, 0, 0 });
                mesh.Vertices.Add(new double[] { 0, 1, 0 });
                mesh.Triangles.Add(new int[] { 0, 1, 2 });
                model.SavePdf(file);
                byte[] before = File.ReadAllBytes(file);

                Assert.True(new PostProcessRunner().Run(file));

                byte[] after = File.ReadAllBytes(file);
                Assert.Equal(before.Length - 6, after.Length);
                string a = Latin(after), b = Latin(before);
                Assert.Contains("/Type /3D/Subtype /PRC/Filter /FlateDecode/VA [<<", a);
                Assert.DoesNotContain("/Type /3D\r\n", a);
                Assert.Equal(b.Replace("/Type /3D\r\n/Subtype /PRC\r\n/Filter /FlateDecode\r\n/VA [<<", "/Type /3D/Subtype /PRC/Filter /FlateDecode/VA [<<"), a);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// A file without the header (or with it already joined) is left as it is, and the
        /// post-process reports failure.
        /// </summary>
        [Fact]
        public void PostProcessLeavesAFileWithoutTheHeader()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                byte[] content = Encoding.ASCII.GetBytes("%PDF-1.7\r\n<< /Type /3D/Subtype /PRC/Filter /FlateDecode/VA [<< >>] >>\r\n%%EOF\r\n");
                File.WriteAllBytes(file, content);

                Assert.False(new PostProcessRunner().Run(file));
                Assert.Equal(content, File.ReadAllBytes(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    public class LayerDataGridViewValueCellTests
    {
        /// <summary>
        /// The button strip sits at the cell's right edge and the value takes the rest; in a cell
        /// narrower than the buttons the value has no width and the strip starts at the cell.
        /// </summary>
        [Fact]
        public void ValueAndButtonsShareTheCell()
        {
            LayerDataGridViewLayerValueCell cell = new LayerDataGridViewLayerValueCell();
            System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(10, 20, 100, 22);

            System.Drawing.Rectangle value = cell.GetValueBounds(bounds);
            System.Drawing.Rectangle buttons = cell.GetButtonsBounds(bounds);
            Assert.Equal(value.Right, buttons.Left);
            Assert.Equal(bounds.Right - 1, buttons.Right);
            Assert.Equal(cell.ButtonWidth, buttons.Width);

            System.Drawing.Rectangle narrow = new System.Drawing.Rectangle(10, 20, 5, 22);
            Assert.Equal(0, cell.GetValueBounds(narrow).Width);
            Assert.Equal(narrow.Left, cell.GetButtonsBounds(narrow).Left);
        }
    }
}
