using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
    public partial class OptionFireCompartmentTypePanel : UserControl,
        ILocalSettingFireCompartmentTypes { }
}
