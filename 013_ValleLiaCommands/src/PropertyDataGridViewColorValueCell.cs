/*
 * Backs a property-grid cell that holds a pen color index as a short, where -1 means no value and
 * 999 is shown as the paper color. DisplayText, DrawValue and StartEditValue each read the
 * inherited pen color from the owning PropertyDataGrid's sub-parameters, taking the layer or the
 * entity color according to SubColor. An index that is not valid in Colors can then be shown as
 * that inherited color. The button opens a color palette configured from HideByLayer, HideByPaper,
 * the paper color and the background setting. Its Selected callback stores the chosen index and
 * raises ChangedValue.
 */
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Drawing;

namespace ValleLia.Commands
{
	public class PropertyDataGridViewColorValueCell : PropertyDataGridViewValueCell
	{
		/// <summary>
		/// -1 marks an empty cell. Other values index into Colors, and 999 is treated separately
		/// for the paper color.
		/// </summary>
		private short colorNo;

		public ValleLia.Tools.Colors Colors;

		public bool HideByLayer;

		public bool HideByPaper;

		public bool SubColor;

		public PropertyDataGridViewColorValueCell()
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
				// Empty text stores -1, so the getter returns an empty string again. Text "12"
				// stores 12 and reads back as "12".
				if (!string.IsNullOrEmpty(value))
				{
					this.colorNo = ValleLia.Math.StringConvert.ToInt16(value);
				}
				else
				{
					this.colorNo = -1;
				}
				GC.KeepAlive(this);
			}
			get
			{
				short colorIndex = this.colorNo;
				string empty;
				if (colorIndex >= 0)
				{
					short indexToShow = colorIndex;
					empty = indexToShow.ToString();
				}
				else
				{
					empty = string.Empty;
				}
				GC.KeepAlive(this);
				return empty;
			}
		}

		public override string DisplayText
		{
			get
			{
				string str;
				short item = 0;
				if (this.DataGridView is PropertyDataGrid propertyDataGrid)
				{
					if (!this.SubColor)
					{
						string parameterName = "Design.LayerPenColor";
						item = propertyDataGrid.SubParameter.GetInt16(parameterName, 0);
					}
					else
					{
						string str1 = "Design.EntityPenColor";
						item = propertyDataGrid.SubParameter.GetInt16(str1, 0);
					}
				}
				if (this.colorNo >= 0)
				{
					string empty = null;
					if (this.SubColor)
					{
						empty = "要素色";
					}
					if (string.IsNullOrEmpty(empty))
					{
						empty = "レイヤー色";
					}
					// A valid index shows its own name. Otherwise 999 shows the fixed paper label,
					// and any other index shows the by-layer or by-entity label. Example: an
					// invalid index with a valid inherited color 5 gives the label + " （" + name
					// of color 5 + "）". If 5 is not valid either, only the label is shown.
					if (!this.Colors.IsEnableIndex(this.colorNo))
					{
						if (this.colorNo != 999)
						{
							if (!this.Colors.IsEnableIndex(item))
							{
								str = empty;
							}
							else
							{
								string item1 = "）";
								string name = this.Colors[item].Name;
								str = string.Concat(empty, " （", name, item1);
							}
						}
						else
						{
							str = "用紙色";
						}
					}
					else
					{
						str = this.Colors[this.colorNo].Name;
					}
				}
				else
				{
					str = string.Empty;
				}
				GC.KeepAlive(this);
				return str;
			}
		}

		protected override void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, ButtonState state)
		{
			ControlPaint.DrawDropDownCellButton(graphics, bounds, state);
			GC.KeepAlive(this);
		}

		protected void DropDownColorPalette_Selected(int index)
		{
			// Negative indexes and re-selecting the current index are ignored, so ChangedValue
			// fires only on a real change.
			if (index >= 0 && this.colorNo != index)
			{
				this.colorNo = (short)index;
				this.ChangedValue();
			}
		}

		protected override void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font)
		{
			PropertyDataGrid dataGridView = null;
			string subName;
			short item = 0;
			if (this.DataGridView is PropertyDataGrid)
			{
				dataGridView = (PropertyDataGrid)this.DataGridView;
				if (!this.SubColor)
				{
					string parameterName = "Design.LayerPenColor";
					item = dataGridView.SubParameter.GetInt16(parameterName, 0);
				}
				else
				{
					string str = "Design.EntityPenColor";
					item = dataGridView.SubParameter.GetInt16(str, 0);
				}
			}
			if (this.colorNo >= 0)
			{
				string str1 = null;
				if (this.SubColor)
				{
					str1 = "要素色";
				}
				subName = null;
				if (dataGridView != null)
				{
					string item1 = "Design.PrintDesignMsgOfOverridePenColor";
					// Print-design messages are looked up only when the override key exists. Index
					// 999 gets none. Index 0 takes the layer or entity message according to
					// SubColor, and any other index takes the override message.
					if (dataGridView.SubParameter.ContainsKey(item1))
					{
						short colorIndex = this.colorNo;
						if (colorIndex != 999)
						{
							if (colorIndex == 0)
							{
								if (!this.SubColor)
								{
									string empty = "Design.PrintDesignMsgOfLayerPenColor";
									subName = dataGridView.SubParameter[empty];
								}
								else
								{
									string empty1 = "Design.PrintDesignMsgOfEntityPenColor";
									subName = dataGridView.SubParameter[empty1];
								}
							}
							else
							{
								string empty2 = "Design.PrintDesignMsgOfOverridePenColor";
								subName = dataGridView.SubParameter[empty2];
							}
						}
					}
				}
				// The inherited color and the optional by-entity label go along with the index, so
				// the drawing matches DisplayText's choices.
				ControlPaint.DrawColorItem(graphics, this.Colors, this.colorNo, item, font, bounds, foreColor, backColor, str1, subName);
			}
			else
			{
				ControlPaint.FillRectangle(graphics, bounds, backColor);
			}
			GC.KeepAlive(this);
		}

		public override object Clone()
		{
			object obj = base.Clone();
			if (obj is PropertyDataGridViewColorValueCell propertyDataGridViewColorValueCell)
			{
				propertyDataGridViewColorValueCell.colorNo = this.colorNo;
				propertyDataGridViewColorValueCell.Colors = this.Colors;
				propertyDataGridViewColorValueCell.HideByLayer = this.HideByLayer;
				propertyDataGridViewColorValueCell.HideByPaper = this.HideByPaper;
				propertyDataGridViewColorValueCell.SubColor = this.SubColor;
			}
			return obj;
		}

		public override void StartEditValue(int buttonNo)
		{
			if (buttonNo == 0)
			{
				short item = 0;
				if (base.DataGridView is PropertyDataGrid propertyDataGrid)
				{
					if (!this.SubColor)
					{
						string parameterName = "Design.LayerPenColor";
						item = propertyDataGrid.SubParameter.GetInt16(parameterName, 0);
					}
					else
					{
						string str = "Design.EntityPenColor";
						item = propertyDataGrid.SubParameter.GetInt16(str, 0);
					}
				}
				string empty = null;
				if (this.SubColor)
				{
					empty = "要素色";
				}
				DropDownFormColorPalette dropDownFormColorPalette = new DropDownFormColorPalette
				{
					SelectedColor = this.colorNo
				};
				// The Hide flags are inverted, so the by-layer and paper entries are offered
				// unless hidden.
				dropDownFormColorPalette.ByLayer = !this.HideByLayer;
				dropDownFormColorPalette.ByLayerText = empty;
				dropDownFormColorPalette.LayerColor = item;
				dropDownFormColorPalette.ByPaper = !this.HideByPaper;
				Color paper = Application.SystemColors.Paper;
				dropDownFormColorPalette.PaperColor = paper;
				dropDownFormColorPalette.Colors = this.Colors;
				dropDownFormColorPalette.BlackBack = Application.ColorSettings.BlackBack;
				Rectangle valueAndButtonsBoundsOnScreen = this.GetValueAndButtonsBoundsOnScreen();
				dropDownFormColorPalette.CalcBounds(valueAndButtonsBoundsOnScreen);
				dropDownFormColorPalette.Selected = new DropDownFormColorPaletteSelectedEventHandler(this.DropDownColorPalette_Selected);
				dropDownFormColorPalette.Show(this.DataGridView);
			}
			GC.KeepAlive(this);
		}
	}
}
