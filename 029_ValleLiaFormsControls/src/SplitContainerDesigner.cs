/*
 * Designer whose post-filter step is empty and skips the base call, leaving properties as earlier
 * filtering produced them.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	public class SplitContainerDesigner : ControlDesigner
	{
		#region ControlDesigner members
		protected override void PostFilterProperties(System.Collections.IDictionary Properties)
		{
		}
		#endregion
	}
}
