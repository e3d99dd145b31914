/*
 * Removes the Label text-layout and image properties from the image track bar's designer property
 * grid, after the base filter has built the list.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 画像トラックバーのデザイナ。画像で描くので Label の文字と画像のプロパティを隠します。
	/// </summary>
	public class ImageTrackBarDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			base.PostFilterProperties(properties);
			properties.Remove("AutoSize");
			properties.Remove("Image");
			properties.Remove("ImageAlign");
			properties.Remove("ImageIndex");
			properties.Remove("ImageKey");
			properties.Remove("ImageList");
			properties.Remove("TextAlign");
		}
	}
}
