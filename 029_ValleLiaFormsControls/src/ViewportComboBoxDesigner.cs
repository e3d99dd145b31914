/*
 * Runs the ValueBoxDesigner filter first, so its hidden properties stay hidden, then also removes
 * Items, DispleyTexts and SuffixTexts from the designer's property list.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// ビューポートのコンボボックスのデザイナ。項目は図面から作るので隠します。
	/// </summary>
	public class ViewportComboBoxDesigner : ValueBoxDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			base.PostFilterProperties(properties);
			properties.Remove("Items");
			properties.Remove("DispleyTexts");
			properties.Remove("SuffixTexts");
		}
	}
}
