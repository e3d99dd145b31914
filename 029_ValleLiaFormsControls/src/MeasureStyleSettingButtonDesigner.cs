/*
 * Designer that removes the measure-style, text-format, scale, paper and visibility properties
 * from the Properties window of its control, leaving them to be set in code.
 */
using System.Collections;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	public class MeasureStyleSettingButtonDesigner : ControlDesigner
	{
		/// <summary>
		/// The base call comes first so the full property set exists before these names are
		/// removed; removing a name that is absent has no effect.
		/// </summary>
		protected override void PostFilterProperties(IDictionary properties)
		{
			base.PostFilterProperties(properties);
			properties.Remove("MeasureStyles");
			properties.Remove("MeasureStyle");
			properties.Remove("TextFormats");
			properties.Remove("TextFormat");
			properties.Remove("StandardScale");
			properties.Remove("Billboard");
			properties.Remove("Background");
			properties.Remove("PaperMode");
			properties.Remove("VisibleBasePosition");
			properties.Remove("VisiblenNoZeroInDecimalPart");
			properties.Remove("VisibleCommaSeparated");
			properties.Remove("VisibleVMargin");
			properties.Remove("VisibleHMargin");
		}
	}
}
