using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	public class LabelDesigner : ControlDesigner
	{
		/// <summary>
		/// Only the base filtering runs; no property is removed.
		/// </summary>
		protected override void PostFilterProperties(IDictionary Properties)
		{
			base.PostFilterProperties(Properties);
		}
	}
}
