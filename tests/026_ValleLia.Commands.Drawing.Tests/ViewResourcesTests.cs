using Xunit;

namespace ValleLia.Commands.Drawing.Tests
{
    public class ViewResourcesTests
    {
        /// <summary>
        /// The property export's setting panel (its CSV encoding and delimiter) and the grid setting dialog (model or
        /// paper pitch) build, and each choice reads back as set: their combos take their items from the view's resources.
        /// </summary>
        [Fact]
        public void PropertyExportAndGridSettingViewsKeepTheirChoices()
        {
            using (var panel = new PropertyExportSettingPanel())
            {
                panel.IsSJis = false;
                panel.IsTab = true;
                Assert.False(panel.IsSJis);
                Assert.True(panel.IsTab);
            }
            using (var dialog = new ViewportGridSettingDialog())
            {
                dialog.PitchPaperMode = true;
                Assert.True(dialog.PitchPaperMode);
            }
        }
    }
}
