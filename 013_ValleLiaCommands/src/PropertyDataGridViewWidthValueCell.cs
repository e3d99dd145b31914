/*
 * Backs a property-grid cell that holds a pen width index as a short, with -1 meaning no value.
 * DisplayText, DrawValue and StartEditValue each work out an inherited width from the owning
 * PropertyDataGrid's sub-parameters. In SingleMode this comes from Design.LayerSinglePenWidth with
 * a fallback to Design.LayerPenWidth; otherwise SubWidth picks the layer or entity pen width. That
 * inherited index lets an index that is not valid in Widths be shown as the layer or entity width.
 * The button opens a list box of Widths, and DropDownListBox_Selected stores the chosen index and
 * raises ChangedValue.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Drawing;

namespace ValleLia.Commands
{
	public class PropertyDataGridViewWidthValueCell : PropertyDataGridViewValueCell
	{
		/// <summary>
		/// -1 marks an empty cell, and other values index into Widths.
		/// </summary>
		private short widthNo;

		public ValleLia.Tools.Widths Widths;

		public bool HideByLayer;

		public bool SingleMode;

		public bool SubWidth;

		public PropertyDataGridViewWidthValueCell()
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
				// Empty text stores -1, which the getter turns back into an empty string. Text "3"
				// stores 3.
				if (!string.IsNullOrEmpty(value))
				{
					this.widthNo = ValleLia.Math.StringConvert.ToInt16(value);
				}
				else
				{
					this.widthNo = -1;
				}
				GC.KeepAlive(this);
			}
			get
			{
				short widthIndex = this.widthNo;
				string empty;
				if (widthIndex >= 0)
				{
					short indexToShow = widthIndex;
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
					if (!this.SingleMode)
					{
						if (!this.SubWidth)
						{
							string parameterName = "Design.LayerPenWidth";
							item = propertyDataGrid.SubParameter.GetInt16(parameterName, 0);
						}
						else
						{
							string str1 = "Design.EntityPenWidth";
							item = propertyDataGrid.SubParameter.GetInt16(str1, 0);
						}
					}
					else
					{
						// In SingleMode the inherited width stays 0 unless the single-width key
						// exists. A stored 0 there falls back to the ordinary layer pen width.
						string parameterName1 = "Design.LayerSinglePenWidth";
						if (propertyDataGrid.SubParameter.ContainsKey(parameterName1))
						{
							string str2 = "Design.LayerSinglePenWidth";
							item = propertyDataGrid.SubParameter.GetInt16(str2, 0);
							if (item == 0)
							{
								string empty = "Design.LayerPenWidth";
								item = propertyDataGrid.SubParameter.GetInt16(empty, 0);
							}
						}
					}
				}
				if (this.widthNo >= 0)
				{
					// This label defaults to the by-layer text unless SubWidth selects the
					// by-entity one.
					string empty1 = null;
					if (this.SubWidth)
					{
						empty1 = "要素太さ";
					}
					if (string.IsNullOrEmpty(empty1))
					{
						empty1 = "レイヤー太さ";
					}
					// A valid index shows its own name. Otherwise a valid inherited index gives
					// the label plus its name in full-width brackets; for example, inherited 3
					// gives the label + " （" + name of width 3 + "）". If neither index is valid,
					// index 0 shows the plain label and any other index shows a separate fixed
					// label.
					if (!this.Widths.IsEnableIndex(this.widthNo))
					{
						if (!this.Widths.IsEnableIndex(item))
						{
							if (this.widthNo != 0)
							{
								str = "ヒゲなし";
							}
							else
							{
								str = empty1;
							}
						}
						else
						{
							string item1 = "）";
							string name = this.Widths[item].Name;
							str = string.Concat(empty1, " （", name, item1);
						}
					}
					else
					{
						str = this.Widths[this.widthNo].Name;
					}
				}
				else
				{
					str = string.Empty;
				}
				return str;
			}
		}

		protected override void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, ButtonState state)
		{
			ControlPaint.DrawDropDownCellButton(graphics, bounds, state);
			GC.KeepAlive(this);
		}

		protected void DropDownListBox_Selected(object sender, SelectedIndexEventArgs e)
		{
			// Only indexes from 0 up to Widths.Count that differ from the current one are stored
			// and reported.
			if (e.Index >= 0)
			{
				int count = this.Widths.Count;
				if (e.Index <= count && this.widthNo != e.Index)
				{
					this.widthNo = (short)e.Index;
					this.ChangedValue();
				}
			}
		}

		protected override void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font)
		{
			PropertyDataGrid dataGridView = null;
			short item = 0;
			if (this.DataGridView is PropertyDataGrid)
			{
				dataGridView = (PropertyDataGrid)this.DataGridView;
				if (!this.SingleMode)
				{
					if (!this.SubWidth)
					{
						string parameterName = "Design.LayerPenWidth";
						item = dataGridView.SubParameter.GetInt16(parameterName, 0);
					}
					else
					{
						string str = "Design.EntityPenWidth";
						item = dataGridView.SubParameter.GetInt16(str, 0);
					}
				}
				else
				{
					string item1 = "Design.LayerSinglePenWidth";
					if (dataGridView.SubParameter.ContainsKey(item1))
					{
						string str1 = "Design.LayerSinglePenWidth";
						item = dataGridView.SubParameter.GetInt16(str1, 0);
						if (item == 0)
						{
							string item2 = "Design.LayerPenWidth";
							item = dataGridView.SubParameter.GetInt16(item2, 0);
						}
					}
				}
			}
			if (this.widthNo >= 0)
			{
				string str2 = null;
				if (this.SubWidth)
				{
					str2 = "要素太さ";
				}
				string empty = null;
				if (dataGridView != null)
				{
					string str3 = "Design.PrintDesignMsgOfOverrideSinglePenWidth";
					// All messages depend on the single-width override key being present. Outside
					// SingleMode, index 0 takes the layer or entity message according to SubWidth,
					// and other indexes take the override message. In SingleMode, index 0 takes
					// the layer single-width message and others the single-width override message.
					if (dataGridView.SubParameter.ContainsKey(str3))
					{
						if (!this.SingleMode)
						{
							if (this.widthNo != 0)
							{
								string subParameter = "Design.PrintDesignMsgOfOverridePenWidth";
								empty = dataGridView.SubParameter[subParameter];
							}
							else if (!this.SubWidth)
							{
								string item3 = "Design.PrintDesignMsgOfLayerPenWidth";
								empty = dataGridView.SubParameter[item3];
							}
							else
							{
								string subParameter1 = "Design.PrintDesignMsgOfEntityPenWidth";
								empty = dataGridView.SubParameter[subParameter1];
							}
						}
						else if (this.widthNo == 0)
						{
							string item4 = "Design.PrintDesignMsgOfLayerSinglePenWidth";
							empty = dataGridView.SubParameter[item4];
						}
						else
						{
							string subParameter2 = "Design.PrintDesignMsgOfOverrideSinglePenWidth";
							empty = dataGridView.SubParameter[subParameter2];
						}
					}
				}
				// The inherited width, the optional by-entity label and the message go along with
				// the index, so the drawing follows the same rules as DisplayText.
				ControlPaint.DrawWidthItem(graphics, this.Widths, this.widthNo, item, font, bounds, foreColor, backColor, str2, empty);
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
			if (obj is PropertyDataGridViewWidthValueCell propertyDataGridViewWidthValueCell)
			{
				propertyDataGridViewWidthValueCell.widthNo = this.widthNo;
				propertyDataGridViewWidthValueCell.Widths = this.Widths;
				propertyDataGridViewWidthValueCell.HideByLayer = this.HideByLayer;
				propertyDataGridViewWidthValueCell.SingleMode = this.SingleMode;
				propertyDataGridViewWidthValueCell.SubWidth = this.SubWidth;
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
					if (!this.SingleMode)
					{
						if (!this.SubWidth)
						{
							string parameterName = "Design.LayerPenWidth";
							item = propertyDataGrid.SubParameter.GetInt16(parameterName, 0);
						}
						else
						{
							string str = "Design.EntityPenWidth";
							item = propertyDataGrid.SubParameter.GetInt16(str, 0);
						}
					}
					else
					{
						string parameterName1 = "Design.LayerSinglePenWidth";
						if (propertyDataGrid.SubParameter.ContainsKey(parameterName1))
						{
							string str1 = "Design.LayerSinglePenWidth";
							item = propertyDataGrid.SubParameter.GetInt16(str1, 0);
							if (item == 0)
							{
								string empty = "Design.LayerPenWidth";
								item = propertyDataGrid.SubParameter.GetInt16(empty, 0);
							}
						}
					}
				}
				string str2 = null;
				if (this.SubWidth)
				{
					str2 = "要素太さ";
				}
				DropDownFormListBox dropDownFormListBox = new DropDownFormListBox();
				// Unless HideByLayer is set, the inherited width is passed to the list together
				// with Widths; otherwise only Widths is passed.
				if (!this.HideByLayer)
				{
					dropDownFormListBox.SetDropDownItems(this.Widths, item);
				}
				else
				{
					dropDownFormListBox.SetDropDownItems(this.Widths);
				}
				dropDownFormListBox.ByLayerText = str2;
				// An empty cell passes -1 as the selected index.
				dropDownFormListBox.SelectedIndex = this.widthNo;
				Rectangle valueAndButtonsBoundsOnScreen = this.GetValueAndButtonsBoundsOnScreen();
				dropDownFormListBox.CalcBounds(valueAndButtonsBoundsOnScreen);
				dropDownFormListBox.Selected += new SelectedIndexEventHandler(this.DropDownListBox_Selected);
				dropDownFormListBox.Show(this.DataGridView);
			}
			GC.KeepAlive(this);
		}
	}
}
