using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ValleLia.Commands.Architecture.Tests
{
    public class SleeveSettingPanelTests
    {
        /// <summary>
        /// The two-wall pipe size list: a size is accepted while another row has only its second
        /// cell filled (the user fills a row's cells one at a time).
        /// </summary>
        [Fact]
        public void SizeIsAcceptedBesideAHalfFilledRow()
        {
            using (var panel = new SleeveSettingPanel())
            {
                BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance;
                var grid = (DataGridView)typeof(SleeveSettingPanel).GetField("dataGridViewTwoWallPipe", own).GetValue(panel);
                grid.Rows.Clear();
                grid.Rows.Add("100", "200");
                grid.Rows.Add(null, "200");
                grid.Rows.Add("Over, more than", "+50");
                var e = (DataGridViewCellValidatingEventArgs)typeof(DataGridViewCellValidatingEventArgs).GetConstructors(own)[0].Invoke(new object[] { 0, 0, "100" });

                typeof(SleeveSettingPanel).GetMethod("dataGridViewTwoWallPipe_CellValidating", own).Invoke(panel, new object[] { grid, e });

                Assert.False(e.Cancel);
            }
        }
    }
}
