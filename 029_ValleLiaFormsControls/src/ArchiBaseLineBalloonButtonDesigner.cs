/*
 * Removes the four check-state properties from the set a designer shows for its control.
 */
#region using

using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

#endregion

namespace ValleLia.Forms.Controls
{
	public class ArchiBaseLineBalloonButtonDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(System.Collections.IDictionary properties)
		{
			properties.Remove("TopCheckState");
			properties.Remove("LeftCheckState");
			properties.Remove("BottomCheckState");
			properties.Remove("RightCheckState");
			GC.KeepAlive(this);
			// The entries are removed before the base filtering runs.
			base.PostFilterProperties(properties);
		}
	}
}
