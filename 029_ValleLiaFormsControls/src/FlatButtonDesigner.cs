/*
 * Hides the Label properties that the flat button does not use from the designer's property grid,
 * removing them after the base filter has built the property list.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// フラットボタンのデザイナ。ボタンで使わない Label のプロパティを隠します。
	/// </summary>
	public class FlatButtonDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			// The base call must run first so that the entries to remove are already in the
			// dictionary.
			base.PostFilterProperties(properties);
			properties.Remove("AutoSize");
			properties.Remove("AutoEllipsis");
			properties.Remove("Image");
			properties.Remove("ImageAlign");
			properties.Remove("ImageIndex");
			properties.Remove("ImageKey");
			properties.Remove("ImageList");
			properties.Remove("TextAlign");
			properties.Remove("UseMnemonic");
		}
	}
}
