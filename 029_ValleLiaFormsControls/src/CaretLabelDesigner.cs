/*
 * Designer that hides the AutoSize, image-related and ShowCaret properties from a control's
 * design-time property list.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// CaretLabelDesigner の概要の説明です。
	/// </summary>
	public class CaretLabelDesigner : System.Windows.Forms.Design.ControlDesigner
	{
		public CaretLabelDesigner()
		{
		}

		/// <summary>
		/// Removes the entries after the base filtering has run, so they stay out of the final
		/// property set.
		/// </summary>
		protected override void PostFilterProperties(IDictionary Properties)
		{
			base.PostFilterProperties(Properties);
			Properties.Remove("AutoSize");
			Properties.Remove("Image");
			Properties.Remove("ImageKey");
			Properties.Remove("ImageIndex");
			Properties.Remove("ImageList");
			Properties.Remove("ImageAlign");
			Properties.Remove("ShowCaret");
		}
	}
}
