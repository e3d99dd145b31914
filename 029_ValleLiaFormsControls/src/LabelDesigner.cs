using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	public class LabelDesigner : ControlDesigner
	{
		/// <summary>
		/// Left empty, so the base filter is skipped and no property is changed.
		/// </summary>
		protected override void PostFilterProperties(IDictionary Properties)
		{
		}
	}
}
