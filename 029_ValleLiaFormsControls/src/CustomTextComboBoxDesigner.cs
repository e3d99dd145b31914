/*
 * Designer for CustomTextComboBox; its property filtering only defers to CustomComboBoxDesigner.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	public class CustomTextComboBoxDesigner : CustomComboBoxDesigner
	{
		protected override void PostFilterProperties(IDictionary Properties)
		{
			base.PostFilterProperties(Properties);
		}
	}
}
