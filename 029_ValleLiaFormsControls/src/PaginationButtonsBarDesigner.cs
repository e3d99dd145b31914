/*
 * Removes the auto-scroll properties from the pagination bar's designer property grid, after the
 * base filter has built the list.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// ページ操作ボタンバーのデザイナ。ボタンを自分で並べるので Panel のスクロールのプロパティを隠します。
	/// </summary>
	public class PaginationButtonsBarDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			base.PostFilterProperties(properties);
			properties.Remove("AutoScroll");
			properties.Remove("AutoScrollMargin");
			properties.Remove("AutoScrollMinSize");
		}
	}
}
