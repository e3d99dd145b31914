using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ValleLia.Tests
{
    public class NewDrawingLayersTests
    {
        /// <summary>
        /// A new drawing is made with the shipped layer set (LocalDataFiles\LayerInfos.dat): its layer
        /// bar lists the four marker shape layers.
        /// </summary>
        [Fact]
        public void ANewDrawingsLayerBarListsTheMarkerShapeLayers()
        {
            Document document = TheProgram.NewDrawing();
            TheProgram.MainForm.OnCommand("Main.LayerBar");
            document.Idle();

            object panel = document.LayersPanel;
            var grid = (DataGridView)panel.GetType().GetField("dataGridView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
            Assert.Equal(new[] { "図面マーカー(ピン)", "図面マーカー(文字)", "図面マーカー(矢印)", "図面マーカー(雲)" },
                grid.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[0].Value).OrderBy(name => name));
        }
    }
}
