using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ValleLia.Commands.Facility.Tests
{
    /// <summary>
    /// The scope buttons of the sizing context panels.
    /// </summary>
    public class SizingContextPanelScopeTests
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        private static RadioButton AreaButton(Control panel)
        {
            return (RadioButton)panel.GetType().GetField("radioButtonArea", Members).GetValue(panel);
        }

        /// <summary>
        /// The duct sizing context panel, built without its main panels, takes a change of scope.
        /// </summary>
        [Fact]
        public void DuctSizingContextPanelWithoutMainPanelTakesScopeChange()
        {
            using (var panel = new SizingContextPanel(null, null))
            {
                RadioButton area = AreaButton(panel);
                Assert.Null(Record.Exception(() => area.Checked = !area.Checked));
            }
        }

        /// <summary>
        /// The pipe sizing context panel, built without its main panels, takes a change of scope.
        /// </summary>
        [Fact]
        public void PipeSizingContextPanelWithoutMainPanelTakesScopeChange()
        {
            using (var panel = new SizingContextPanel2(null, null))
            {
                RadioButton area = AreaButton(panel);
                Assert.Null(Record.Exception(() => area.Checked = !area.Checked));
            }
        }
    }
}
