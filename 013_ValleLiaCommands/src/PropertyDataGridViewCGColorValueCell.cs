/*
 * Backs a property-grid cell that holds a CG color as an unsigned integer. A separate empty flag
 * lets 0 mean the layer's CG color instead of no value. DisplayText and DrawValue both read
 * Design.LayerCGColor from the owning PropertyDataGrid for that 0 case. The single button opens an
 * RGB palette drop-down, whose Selected callback writes the choice back through
 * DropDownRGBColorPalette_Selected.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System;
using System.Drawing;

namespace ValleLia.Commands
{
	public class PropertyDataGridViewCGColorValueCell : PropertyDataGridViewValueCell
	{
		private uint[] customColors;

		/// <summary>
		/// True when the cell holds no value. It is kept apart from cgColor because 0 is a real
		/// choice.
		/// </summary>
		private bool empty;

		private uint cgColor;

		public PropertyDataGridViewCGColorValueCell()
		{
			// If reading the custom colors throws, initialized stays false and the finally block
			// disposes the base before the exception leaves the constructor.
			bool initialized = false;
			try
			{
				this.customColors = Application.ShadingSettings.CustomColors;
				this.empty = true;
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		public override int ButtonCount
		{
			get
			{
				return 1;
			}
		}

		public override int ButtonIndexOnValue
		{
			get
			{
				return 0;
			}
		}

		public override string Value
		{
			set
			{
				// Null or empty text clears the cell. Any other text is parsed, so "0" gives a
				// non-empty cell with cgColor 0.
				if (string.IsNullOrEmpty(value))
				{
					this.empty = true;
					this.cgColor = 0;
				}
				else
				{
					this.empty = false;
					this.cgColor = ValleLia.Math.StringConvert.ToUInt32(value);
				}
				GC.KeepAlive(this);
			}
			get
			{
				if (this.empty)
				{
					return string.Empty;
				}
				else
				{
					uint colorValue = this.cgColor;
					string value = colorValue.ToString();
					GC.KeepAlive(this);
					return value;
				}
			}
		}

		public override string DisplayText
		{
			get
			{
				string empty;
				uint item = 0;
				if (this.DataGridView is PropertyDataGrid propertyDataGrid)
				{
					string parameterName = "Design.LayerCGColor";
					// This defaults to 0 when the key is absent or the grid is not a
					// PropertyDataGrid. It is only used for a stored 0.
					item = propertyDataGrid.SubParameter.GetUInt32(parameterName, 0);
				}
				if (!this.empty)
				{
					uint colorValue = this.cgColor;
					if (colorValue != 0)
					{
						empty = ControlPaint.CGColorToString(colorValue);
					}
					else
					{
						// Example: cgColor 0 with layer color 5 shows the fixed label followed by
						// the sub-name of color 5. With layer color 0, only the label is shown.
						empty = "レイヤーＣＧ色";
						if (item != 0)
						{
							empty = string.Concat(empty, Application.RGBColorNames.get_SubName(item));
						}
					}
				}
				else
				{
					empty = string.Empty;
				}
				GC.KeepAlive(this);
				return empty;
			}
		}

		protected override void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, ButtonState state)
		{
			ControlPaint.DrawDropDownCellButton(graphics, bounds, state);
			GC.KeepAlive(this);
		}

		protected override void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font)
		{
			uint colorValue;
			uint item = 0;
			if (this.DataGridView is PropertyDataGrid propertyDataGrid)
			{
				string parameterName = "Design.LayerCGColor";
				item = propertyDataGrid.SubParameter.GetUInt32(parameterName, 0);
			}
			if (!this.empty)
			{
				colorValue = this.cgColor;
				if (colorValue != 0)
				{
					ControlPaint.DrawCGColorItem(graphics, colorValue, font, bounds, foreColor, backColor);
				}
				else
				{
					ControlPaint.DrawCGColorItem(graphics, false, item, font, bounds, foreColor, backColor);
				}
			}
			else
			{
				ControlPaint.FillRectangle(graphics, bounds, backColor);
			}
			GC.KeepAlive(this);
		}

		protected void DropDownRGBColorPalette_Selected(uint color)
		{
			// Picking the same color on a filled cell does nothing. Any pick on an empty cell,
			// even 0, fills it and raises ChangedValue.
			if (this.empty || color != this.cgColor)
			{
				this.empty = false;
				this.cgColor = color;
				this.ChangedValue();
			}
		}

		public override object Clone()
		{
			object obj = base.Clone();
			if (obj is PropertyDataGridViewCGColorValueCell propertyDataGridViewCGColorValueCell)
			{
				propertyDataGridViewCGColorValueCell.customColors = this.customColors;
				propertyDataGridViewCGColorValueCell.empty = this.empty;
				propertyDataGridViewCGColorValueCell.cgColor = this.cgColor;
			}
			return obj;
		}

		public override void StartEditValue(int buttonNo)
		{
			if (buttonNo == 0)
			{
				uint item = 0;
				if (base.DataGridView is PropertyDataGrid propertyDataGrid)
				{
					string parameterName = "Design.LayerCGColor";
					item = propertyDataGrid.SubParameter.GetUInt32(parameterName, 0);
				}
				DropDownFormRGBColorPalette dropDownFormRGBColorPalette = new DropDownFormRGBColorPalette
				{
					RecentKey = "CGColor"
				};
				// An empty cell leaves the palette's own default selection instead of preselecting
				// 0.
				if (!this.empty)
				{
					dropDownFormRGBColorPalette.SelectedColor = this.cgColor;
				}
				dropDownFormRGBColorPalette.ZeroColorText = "レイヤーＣＧ色";
				// The palette's entry for color 0 carries the same fixed label and the current
				// layer color.
				dropDownFormRGBColorPalette.ZeroColor = item;
				Rectangle valueAndButtonsBoundsOnScreen = this.GetValueAndButtonsBoundsOnScreen();
				dropDownFormRGBColorPalette.CalcBounds(valueAndButtonsBoundsOnScreen);
				dropDownFormRGBColorPalette.Selected += new DropDownFormRGBColorPaletteSelectedEventHandler(this.DropDownRGBColorPalette_Selected);
				dropDownFormRGBColorPalette.Show(this.DataGridView);
			}
			GC.KeepAlive(this);
		}
	}
}
