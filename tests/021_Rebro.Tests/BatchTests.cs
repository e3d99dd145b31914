using System.IO;
using Xunit;

namespace ValleLia.Tests
{
    public class BatchTests
    {
        /// <summary>
        /// A batch switch on the command line runs its export on the drawing and ends the program
        /// with the export's code (MainForm.RunBatch): -1 for a drawing that is not there, 0 and
        /// the PDF written for a drawing the program saved.
        /// </summary>
        [Fact]
        public void ABatchSwitchExportsTheDrawingAndEndsWithItsCode()
        {
            string folder = Path.Combine(Path.GetTempPath(), "rebro021batch");
            Directory.CreateDirectory(folder);
            string drawing = Path.Combine(folder, "plan.reb"), pdf = Path.Combine(folder, "plan.pdf");
            File.Delete(pdf);
            TheProgram.NewDrawing();
            TheProgram.MainForm.OnCommand("Doc.SaveCopyAsDocument|" + drawing);

            Assert.Equal(-1, Program.Main(new[] { "/ToPDF", Path.Combine(folder, "none.reb"), pdf }));
            Assert.Equal(0, Program.Main(new[] { "/ToPDF", drawing, pdf }));
            Application.MainForm = TheProgram.MainForm;
            Assert.StartsWith("%PDF", File.ReadAllText(pdf).Substring(0, 4));
        }
    }
}
