/*
 * Design-time filter for RGBColorComboBox, built on ValueBoxDesigner. After the base class has
 * filtered, it removes inherited value-box and combo-box properties and events from the designer's
 * dictionaries, so the property grid lists only what this control offers.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;

using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// RGBColorComboBoxのデザイナー
	/// </summary>
	public class RGBColorComboBoxDesigner : ValueBoxDesigner
	{
	    #region プロパティ初期化メソッド
		/// <summary>
		/// ゼロ色は使わないが……。
		/// </summary>
		/// <param name="properties"></param>
		protected override void PostFilterProperties(IDictionary properties)
		{
			// The base filter runs first so these removals act on its result; keys that are not
			// present are simply skipped by Remove.
			base.PostFilterProperties (properties);
			
			properties.Remove("ZeroColor");
			properties.Remove("LabelText");
			properties.Remove("HeadlineWidth");
			properties.Remove("EmptyText");
			properties.Remove("SubTexts");
			properties.Remove("DropDownStyle");
			properties.Remove("AutoUpdateDropDownWidth");
			properties.Remove("FormattingEnabled");
			properties.Remove("Style");
			properties.Remove("TextAlign");
			properties.Remove("Value");
			properties.Remove("Text");
			properties.Remove("ValueType");
			properties.Remove("FormatString");
			properties.Remove("EmptyValueDispleyText");
			properties.Remove("EmptyValueDispleyGrayText");
			properties.Remove("SelectedIndex");
			properties.Remove("OwnerDropDown");
			properties.Remove("Items");
			properties.Remove("DispleyTexts");
			properties.Remove("SuffixTexts");
			properties.Remove("ItemHeight");
			properties.Remove("OwnerDrawItem");
			GC.KeepAlive(this);
		}

		#endregion

	    #region イベントフィルタ
		/// <summary>
		/// RGBカラーコンボボッククでは使っていないイベントを削除
		/// </summary>
		/// <param name="events">イベントの辞書</param>
		protected override void PostFilterEvents(IDictionary events)
		{
			// Same order as for properties: base filtering first, then the inherited value,
			// selection, drop-down, navigation and drawing events are dropped from the events
			// list.
			base.PostFilterEvents(events);
			
			events.Remove("ValueChanged");
			events.Remove("SelectedIndexChanged");
			events.Remove("DropDown");
			events.Remove("DropDownClosed");
			events.Remove("NextItem");
			events.Remove("PrevItem");
			events.Remove("MeasureItem");
			events.Remove("DrawItem");
			events.Remove("CalculateOpening");
			events.Remove("CalculateClosed");
			events.Remove("TextChanged");
			GC.KeepAlive(this);
		}


		#endregion
	}
}
