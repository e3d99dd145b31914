using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Electric.Tests
{
    public class MarkDetailAndReplaceSymbolPanelTests
    {
        /// <summary>
        /// The detail a new mark detail panel starts with is picked in its line-count lists, so
        /// the drop-down opens on it.
        /// </summary>
        [Fact]
        public void StartingLineCountsArePickedInTheLists()
        {
            ArticleMarkDetail detail = new ArticleMarkDetail();
            detail.PowerLines = new short[] { 2, 2 };
            detail.EarthLines = new short[] { 1 };

            using (ArticleMarkDetailPanel panel = new ArticleMarkDetailPanel(null, "Conduit", detail))
            {
                ValueBox power = (ValueBox)panel.Controls.Find("powerLinesTextBox", true)[0];
                ValueBox earth = (ValueBox)panel.Controls.Find("earthLinesTextBox", true)[0];
                Assert.Equal(4, power.SelectedIndex);
                Assert.Equal(1, earth.SelectedIndex);
            }
        }

    }
}
