/*
 * Hides the title-related properties and BoxOnly from the property grid of the unit combo box at
 * design time, on top of whatever ValueBoxDesigner already filters.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 単位付きコンボボックスのデザイナ。タイトルは表示しないので隠します。
	/// </summary>
	public class ComboBoxWithUnitDesigner : ValueBoxDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			// The base filter runs first, and the removals then drop the listed names from the
			// dictionary it returns.
			base.PostFilterProperties(properties);
			properties.Remove("Title");
			properties.Remove("TitleWidth");
			properties.Remove("TitleAlwaysEnabled");
			properties.Remove("OwnerDrawTitle");
			properties.Remove("BoxOnly");
		}
	}
}
