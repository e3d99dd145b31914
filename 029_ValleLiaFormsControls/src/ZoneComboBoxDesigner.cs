/*
 * Designer that removes a fixed set of image, text, item, button and flat-style properties from
 * the design-time property list of the control it is attached to.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// ComboBoxコントロールのデザイナ クラスです。
	/// </summary>
	public class ZoneComboBoxDesigner : System.Windows.Forms.Design.ControlDesigner
	{
		/// <summary>
		/// 設計時フォームからコントロールの直列化を解除するプロパティを構成します。
		/// </summary>
		protected override void
		  PostFilterProperties( System.Collections.IDictionary Properties )
		{
			// IDictionary.Remove leaves the dictionary unchanged for an absent key. Names the
			// designed control lacks therefore do nothing, and neither does the second FlatStyle
			// removal.
			Properties.Remove( "AutoSize" );
			Properties.Remove( "Image" );
			Properties.Remove( "ImageKey" );
			Properties.Remove( "ImageIndex" );
			Properties.Remove( "ImageList" );
			Properties.Remove( "ImageAlign" );
			Properties.Remove( "Text" );
			Properties.Remove( "TextAlign" );
			Properties.Remove( "RightToLeft" );
			Properties.Remove( "ButtonText" );
			Properties.Remove( "ButtonImageKey" );
			Properties.Remove( "DropDownButton" );
			Properties.Remove( "DropDownButtonFlatStyle" );
			Properties.Remove( "Checked" );
			Properties.Remove( "Items" );
			Properties.Remove( "ItemImageKeys" );
			Properties.Remove( "SelectedText" );
			Properties.Remove( "ShowColorIcon" );
			Properties.Remove( "ShowImage" );
			Properties.Remove( "Count" );
			Properties.Remove( "DropDownMarkAlignmentBottom" );
			Properties.Remove( "FlatStyle" );
			Properties.Remove( "IconColor" );
			Properties.Remove( "Selected" );
			Properties.Remove( "FlatStyle" );
		}
	}
}
