using System.IO;
using System.Windows.Forms;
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
            Program.Initialize();
            MainForm form = new MainForm();
            Application.MainForm = form;
            form.SplashDialog = new Form();
            form.Initialize(0, false);
            form.Show();
            form.OnCommand("Main.NewDocument");
            form.OnCommand("Doc.SaveCopyAsDocument|" + drawing);
            form.Close();

            Assert.Equal(-1, Program.Main(new[] { "/ToPDF", Path.Combine(folder, "none.reb"), pdf }));
            Assert.Equal(0, Program.Main(new[] { "/ToPDF", drawing, pdf }));
            Assert.StartsWith("%PDF", File.ReadAllText(pdf).Substring(0, 4));
        }
    }
}
