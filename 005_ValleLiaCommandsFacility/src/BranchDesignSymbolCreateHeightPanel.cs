using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;

namespace ValleLia.Commands.Facility
{
	partial class BranchDesignSymbolCreateHeightPanel
	{
	}
}
