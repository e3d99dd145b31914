/*
 * A design-time designer that applies ValueBoxDesigner's property filtering and then hides eight
 * more entries from the property grid, including the title settings, Style, BoxOnly, ImageList and
 * OwnerDrawItem.
 */
using System.Collections;
using System.Windows.Forms.Design;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	public class JointMarkComboBoxDesigner : ValueBoxDesigner
	{
		protected override void PostFilterProperties(IDictionary Properties)
		{
			base.PostFilterProperties(Properties);
			Properties.Remove("Title");
			Properties.Remove("TitleWidth");
			Properties.Remove("TitleAlwaysEnabled");
			Properties.Remove("OwnerDrawTitle");
			Properties.Remove("Style");
			Properties.Remove("BoxOnly");
			Properties.Remove("ImageList");
			Properties.Remove("OwnerDrawItem");
		}
	}
}
