/*
 * A form holding a parallel offset value, whose constructor replaces the designer's borderless
 * style with a fixed tool-window border.
 */
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
    public partial class MeasureCreatePanelStyleWholeDropDown : System.Windows.Forms.Form
    {
        public MeasureCreatePanelStyleWholeDropDown()
            : base()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        }
    }
}
