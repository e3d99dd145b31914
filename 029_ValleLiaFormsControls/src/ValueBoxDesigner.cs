/*
 * Designer that hides UserControl properties a value input control does not use, by deleting their
 * names from the property dictionary the designer shows.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 値入力コントロールのデザイナ。値入力で使わない UserControl のプロパティを隠します。
	/// </summary>
	public class ValueBoxDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			// The base filter runs first, so these removals act on its finished list; a name that
			// is not present leaves the dictionary unchanged.
			base.PostFilterProperties(properties);
			properties.Remove("AutoScroll");
			properties.Remove("AutoScrollMargin");
			properties.Remove("AutoScrollMinSize");
			properties.Remove("AutoSize");
			properties.Remove("AutoSizeMode");
			properties.Remove("AutoValidate");
			properties.Remove("BackgroundImage");
			properties.Remove("BackgroundImageLayout");
			properties.Remove("BorderStyle");
		}
	}
}
