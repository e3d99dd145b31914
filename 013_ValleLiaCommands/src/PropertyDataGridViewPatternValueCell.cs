/*
 * Holds a line pattern number as a short, where -1 means empty and 0 means inherited. Value
 * converts between text and that number. DisplayText, DrawValue and the drop-down resolve 0
 * through GetInheritedPatternNo, which reads the owning grid's SubParameter. The button opens a
 * list; a pick stores the index as the number and raises ChangedValue.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Drawing;

namespace ValleLia.Commands
{
	/// <summary>
	/// Cell for a line pattern number, the counterpart of the width cell. A value of -1 means
	/// empty; 0 means the pattern of the layer (or, for SubPattern, of the element), which is shown
	/// with the inherited pattern's name.
	/// </summary>
	public class PropertyDataGridViewPatternValueCell : PropertyDataGridViewValueCell
	{
		private short patternNo;

		public PatternsEx Patterns;

		public bool HideByLayer;

		/// <summary>
		/// In SingleMode the inherited pattern comes from the single-pen key; 0 there falls back
		/// to the layer pattern.
		/// </summary>
		public bool SingleMode;

		public bool SubPattern;

		public PropertyDataGridViewPatternValueCell()
		{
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
				// Empty text becomes -1; other text is parsed as Int16, so "3" gives 3.
				this.patternNo = string.IsNullOrEmpty(value) ? (short)-1 : ValleLia.Math.StringConvert.ToInt16(value);
			}
			get
			{
				// Any negative number reads back as empty text, matching the setter's handling of
				// empty input.
				return this.patternNo >= 0 ? this.patternNo.ToString() : string.Empty;
			}
		}

		private string ByLayerText
		{
			get { return this.SubPattern ? "要素線種" : "レイヤー線種"; }
		}

		/// <summary>The pattern number that 0 stands for, read from the grid's design parameters.</summary>
		private short GetInheritedPatternNo()
		{
			short item = 0;
			// Outside a PropertyDataGrid the result stays 0, so a value of 0 is shown only as
			// ByLayerText.
			if (this.DataGridView is PropertyDataGrid propertyDataGrid)
			{
				if (this.SingleMode)
				{
					if (propertyDataGrid.SubParameter.ContainsKey("Design.LayerSinglePenPattern"))
					{
						item = propertyDataGrid.SubParameter.GetInt16("Design.LayerSinglePenPattern", 0);
					}
					// If the single-pen key is missing or holds 0, the layer pattern is used
					// instead.
					if (item == 0)
					{
						item = propertyDataGrid.SubParameter.GetInt16("Design.LayerPenPattern", 0);
					}
				}
				else
				{
					// SubPattern cells inherit from the entity pen pattern; other cells inherit
					// from the layer pen pattern.
					item = propertyDataGrid.SubParameter.GetInt16(this.SubPattern ? "Design.EntityPenPattern" : "Design.LayerPenPattern", 0);
				}
			}
			return item;
		}

		public override string DisplayText
		{
			get
			{
				if (this.patternNo < 0)
				{
					return string.Empty;
				}
				// A nonzero number that Patterns does not contain fails the check below as well,
				// since that check needs 0, so it falls through to plain ByLayerText.
				if (this.patternNo != 0 && this.Patterns.Contains(this.patternNo))
				{
					return this.Patterns[this.patternNo].Name;
				}
				short item = GetInheritedPatternNo();
				// For example, a value of 0 whose inherited number is 5, a pattern named "A",
				// shows ByLayerText followed by "（A）".
				if (this.patternNo == 0 && item != 0 && this.Patterns.Contains(item))
				{
					return string.Concat(this.ByLayerText, " （", this.Patterns[item].Name, "）");
				}
				return this.ByLayerText;
			}
		}

		protected override void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, ButtonState state)
		{
			ControlPaint.DrawDropDownCellButton(graphics, bounds, state);
		}

		protected void DropDownListBox_Selected(object sender, SelectedIndexEventArgs e)
		{
			// The list index is taken as the pattern number, and ChangedValue is raised only when
			// it differs from the stored number.
			if (e.Index >= 0 && this.patternNo != e.Index)
			{
				this.patternNo = (short)e.Index;
				this.ChangedValue();
			}
		}

		protected override void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font)
		{
			if (this.patternNo >= 0)
			{
				ControlPaint.DrawPatternItem(graphics, this.Patterns, this.patternNo, GetInheritedPatternNo(), font, bounds, foreColor, backColor, this.ByLayerText);
			}
			else
			{
				ControlPaint.FillRectangle(graphics, bounds, backColor);
			}
		}

		public override object Clone()
		{
			object obj = base.Clone();
			if (obj is PropertyDataGridViewPatternValueCell cell)
			{
				cell.patternNo = this.patternNo;
				cell.Patterns = this.Patterns;
				cell.HideByLayer = this.HideByLayer;
				cell.SingleMode = this.SingleMode;
				cell.SubPattern = this.SubPattern;
			}
			return obj;
		}

		public override void StartEditValue(int buttonNo)
		{
			if (buttonNo == 0)
			{
				DropDownFormListBox dropDownFormListBox = new DropDownFormListBox();
				// The by-layer row is offered unless the cell hides it.
				if (!this.HideByLayer)
				{
					dropDownFormListBox.SetDropDownItems(this.Patterns, GetInheritedPatternNo());
				}
				else
				{
					dropDownFormListBox.SetDropDownItems(this.Patterns);
				}
				dropDownFormListBox.ByLayerText = this.ByLayerText;
				// An empty cell passes -1, so no entry starts out selected.
				dropDownFormListBox.SelectedIndex = this.patternNo;
				dropDownFormListBox.CalcBounds(this.GetValueAndButtonsBoundsOnScreen());
				dropDownFormListBox.Selected += new SelectedIndexEventHandler(this.DropDownListBox_Selected);
				dropDownFormListBox.Show(this.DataGridView);
			}
		}
	}
}
