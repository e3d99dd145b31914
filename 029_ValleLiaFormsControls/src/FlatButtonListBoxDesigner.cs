/*
 * Hides the listed properties from the Properties window for any control that uses this designer,
 * after the base ControlDesigner has filtered them, so they can be set only from code.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ValleLia.Math;

namespace ValleLia.Forms.Controls
{
	public class FlatButtonListBoxDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(IDictionary Properties)
		{
			base.PostFilterProperties(Properties);
			Properties.Remove("DrawMode");
			Properties.Remove("IntegralHeight");
			Properties.Remove("BackColor");
			Properties.Remove("ItemCount");
			Properties.Remove("SelectedKey");
			Properties.Remove("HilightKey");
		}
	}	
}
