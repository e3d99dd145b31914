using System.Collections.Generic;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Xunit;
using static ValleLia.Commands.Electric.ElectricReplace;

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

        /// <summary>
        /// The height of a symbol row reads back as the number the template was listed with.
        /// </summary>
        [Fact]
        public void SymbolRowHeightReadsBack()
        {
            ElectricSymbolTemplateInfo template = new ElectricSymbolTemplateInfo();
            template.EntityIDs = new UInt32Collection();
            template.Setting = new ElectricSymbolTemplateSetting();
            template.Setting.Name = "Outlet";
            template.Setting.Height = 300;

            using (ElectricReplaceSymbolPanel panel = new ElectricReplaceSymbolPanel(new ElectricReplace()))
            {
                panel.SetTemplates(null, null, new List<ElectricSymbolTemplateInfo> { template }, true);
                Assert.Equal(300.0, panel.GetTemplateHeight(0));
            }
        }
    }
}
