/*
 * Provides a ValueBox-based combo box with a fixed list of five names, plus a designer that hides
 * its inherited list, value and text members. The constructor fills the list,
 * SelectedEndOfUseTypeName maps between item text and SelectedIndex, and the owner-draw overrides
 * paint each entry through ControlPaint.DrawEndOfUseItem instead of as plain text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ValleLia.Math;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Forms.Controls
{
	public class EndOfUseComboBoxDesigner : ValueBoxDesigner
	{
		/// <summary>
		/// The base filtering runs first so these removals are final; otherwise the designer would
		/// show the style, list and value members that the constructor sets in code.
		/// </summary>
		protected override void PostFilterProperties(IDictionary properties)
		{
			base.PostFilterProperties(properties);
			properties.Remove("SelectedEndOfUseTypeName");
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
		}
		/// <summary>
		/// Likewise hides the inherited value, list and drawing events from the designer's event
		/// list.
		/// </summary>
		protected override void PostFilterEvents(IDictionary events)
		{
			base.PostFilterEvents(events);
			events.Remove("ValueChanged");
			events.Remove("DropDown");
			events.Remove("DropDownClosed");
			events.Remove("NextItem");
			events.Remove("PrevItem");
			events.Remove("MeasureItem");
			events.Remove("DrawItem");
			events.Remove("CalculateOpening");
			events.Remove("CalculateClosed");
			events.Remove("TextChanged");
		}
		public EndOfUseComboBoxDesigner()
		{
		}
	}

	[Designer(typeof(EndOfUseComboBoxDesigner))]
	public class EndOfUseComboBox : ValueBox
	{
		public EndOfUseComboBox()
		{
			// If any step throws, the finally block disposes the half-built control before the
			// exception propagates.
			bool constructSucceed = false;
			try
			{
				Style = ValueBoxStyle.ListComboBox;
				Size = new Size(120, 20);
				string[] endOfUseTypeNames = { "Circle", "Rect", "CircleReverse", "RectReverse", "None" };
				Items.AddRange(endOfUseTypeNames);
				constructSucceed = true;
			}
			finally
			{
				if (!constructSucceed)
				{
					base.Dispose(true);
				}
			}
		}

		public string SelectedEndOfUseTypeName
		{
			get
			{
				// An index of -1 or one past the end returns an empty string rather than throwing.
				int selectedIndex = SelectedIndex;
				if ((selectedIndex >= 0) && (selectedIndex < Items.Count))
				{
					return Items[selectedIndex].ToString();
				}
				return string.Empty;
			}
			set
			{
				int selectedIndex = -1;
				// The match is on exact, case-sensitive item text, and the first match wins; an
				// unknown name leaves -1, which clears the selection. For example, "Rect" selects
				// index 1.
				for (int i = 0; i < Items.Count; ++i)
				{
					if (Items[i].ToString() == value)
					{
						selectedIndex = i;
						break;
					}
				}
				SelectedIndex = selectedIndex;
			}
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			// Base is not called; valid items get a zero width and keep the height they arrive
			// with.
			if ((e.Index >= 0) && (e.Index < Items.Count))
			{
				e.ItemWidth = 0;
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if ((e.Index >= 0) && (e.Index < Items.Count))
			{
				string endOfUseTypeName = Items[e.Index].ToString();
				Color backColor = e.BackColor;
				Color foreColor = e.ForeColor;
				Rectangle bounds = e.Bounds;
				// Base drawing is skipped; the painter gets the item name, the font height, the
				// item bounds and the state colors.
				ControlPaint.DrawEndOfUseItem(e.Graphics, endOfUseTypeName, e.Font.Height, 
					bounds, foreColor, backColor);
			}
			else
			{
				e.DrawBackground();
			}
			// The focus rectangle is drawn only for the edit portion of the combo box, not for
			// rows in the open list.
			if (e.State.HasFlag(DrawItemState.ComboBoxEdit))
			{
				e.DrawFocusRectangle();
			}
		}

		private Container components;
	}
}
