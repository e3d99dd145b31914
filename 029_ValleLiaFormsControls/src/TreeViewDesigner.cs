/*
 * Hides the DropTreeNode property at design time, after the base designer has done its own
 * filtering.
 */
using System;
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	public class TreeViewDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			base.PostFilterProperties(properties);
			properties.Remove("DropTreeNode");
			GC.KeepAlive(this);
		}
	}
}
