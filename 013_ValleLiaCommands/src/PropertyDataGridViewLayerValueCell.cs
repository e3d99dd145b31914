/*
 * Backs a property-grid cell that holds a layer ID from Database, where 0 means no layer.
 * DisplayText and DrawValue look the ID up in Database.Layers and show the layer's name and pen
 * color, or a blank when it is not found. Button 0 opens a DropDownLayer list whose Selected,
 * CreateLayer and Closed events call back into the handlers here. Button 1 sends a
 * parameter-change command to the main form to pick a layer with the dropper. Database and Command
 * are dereferenced without checks, so they need to be set before the cell is shown or edited.
 */
using ValleLia.Drawing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands
{
	public class PropertyDataGridViewLayerValueCell : PropertyDataGridViewValueCell
	{
		/// <summary>
		/// 0 marks an empty cell. Both Value and CreateLayerFromDropDownLayer use this convention.
		/// </summary>
		private uint layerID;
		public PropertyCommand Command;
		public ValleLia.Databases.Database Database;

		public PropertyDataGridViewLayerValueCell()
		{
		}

		public override int ButtonCount
		{
			get
			{
				// Button 0 is the drop-down and button 1 is the dropper image, as DrawButton and
				// StartEditValue both assume.
				return 2;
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
				if (!string.IsNullOrEmpty(value))
				{
					this.layerID = ValleLia.Math.StringConvert.ToUInt32(value);
				}
				else
				{
					this.layerID = (uint)0;
				}
				GC.KeepAlive(this);
			}
			get
			{
				uint id = this.layerID;
				string empty;
				if (id != 0)
				{
					uint idToShow = id;
					empty = idToShow.ToString();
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
				ValleLia.Drawing.Layer layer;
				uint id = this.layerID;
				layer = this.Database.Layers.FindLayer(id);
				string empty;
				if (layer != null)
				{
					empty = layer.Name;
				}
				else
				{
					empty = string.Empty;
				}
				GC.KeepAlive(this);
				return empty;
			}
		}

		protected override void DrawButton(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font, int index, ValleLia.Forms.ButtonState state)
		{
			if (index == 0)
			{
				ValleLia.Forms.ControlPaint.DrawDropDownCellButton(graphics, bounds, state);
			}
			else
			{
				ValleLia.Forms.ControlPaint.DrawImageCellButton(graphics, bounds, "Dropper", state);
			}
			GC.KeepAlive(this);
		}

		protected override void DrawValue(Graphics graphics, Rectangle bounds, Color foreColor, Color backColor, Font font)
		{
			ValleLia.Drawing.Layer layer;
			Color color;
			uint id = this.layerID;
			layer = this.Database.Layers.FindLayer(id);
			if (layer != null)
			{
				color = new Color();
				int subNum = layer.PenColor;
				// A pen color index that is not valid in Database.Colors falls back to entry 7, so
				// the swatch still draws.
				if (this.Database.Colors.IsEnableIndex(subNum))
				{
					int penColor = layer.PenColor;
					color = this.Database.Colors[penColor].Color;
				}
				else
				{
					color = this.Database.Colors[7].Color;
				}
				ValleLia.Forms.ControlPaint.DrawColorItem(graphics, ValleLia.Forms.DrawColorType.Layer, color, layer.Name, font, bounds, foreColor, backColor);
			}
			else
			{
				ValleLia.Forms.ControlPaint.FillRectangle(graphics, bounds, backColor);
			}
			GC.KeepAlive(this);
		}

		protected void ClosedFromDropDownLayer()
		{
			// Only a left-button close counts. If the pointer is over button 1 at that moment, the
			// click that closed the list goes straight on to start the dropper.
			if (Control.MouseButtons != MouseButtons.Left)
			{
				GC.KeepAlive(this);
				return;
			}
			Point point = Cursor.Position;
			Point point1 = this.DataGridView.PointToClient(point);
			Rectangle buttonsBounds = base.GetButtonsBounds(1);
			if (buttonsBounds.Contains(point1))
			{
				this.StartEditValue(1);
			}
		}

		protected void CreateLayerFromDropDownLayer()
		{
			// Creating a layer from the list clears the cell to 0 and raises ChangedValue.
			this.layerID = (uint)0;
			this.ChangedValue();
		}

		public override object Clone()
		{
			object obj = base.Clone();
			if (obj is PropertyDataGridViewLayerValueCell propertyDataGridViewLayerValueCell)
			{
				propertyDataGridViewLayerValueCell.layerID = this.layerID;
				propertyDataGridViewLayerValueCell.Command = this.Command;
				propertyDataGridViewLayerValueCell.Database = this.Database;
			}
			return obj;
		}

		protected void ValueChangedFromDropDownLayer(ValleLia.Drawing.Layer value)
		{
			// A null selection and re-selecting the current layer both leave the cell unchanged.
			if (value != null)
			{
				uint id = value.ID;
				if (this.layerID != id)
				{
					this.layerID = id;
					this.ChangedValue();
				}
			}
		}

		public override void StartEditValue(int buttonNo)
		{
			ValleLia.Drawing.Layers layers;
			if (buttonNo == 0)
			{
				uint layerID = this.layerID;
				ValleLia.Drawing.Layer layer = this.Database.Layers.FindLayer(layerID);
				// With no layer, or a layer without a purpose, every layer is listed.
				if (layer == null || layer.PurposeID == 0)
				{
					layers = this.Database.Layers;
				}
				else
				{
					string purposeType = "";
					if (base.DataGridView is PropertyDataGrid propertyDataGrid)
					{
						string parameterName = "Purpose.PurposeType";
						purposeType = propertyDataGrid.SubParameter.GetString(parameterName, "");
					}
					if (string.IsNullOrEmpty(purposeType))
					{
						layers = this.Database.Layers;
					}
					else
					{
						Layers layers1 = new Layers();
						// This keeps only layers whose PurposeID resolves to a Purpose entity with
						// the same type as the grid's Purpose.PurposeType. Layers with PurposeID 0
						// are skipped.
						Dictionary<uint, ValleLia.Drawing.Layer>.ValueCollection.Enumerator enumerator = this.Database.Layers.LayerCollection.GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								ValleLia.Drawing.Layer current = enumerator.Current;
								uint purposeID = current.PurposeID;
								if (purposeID <= 0)
								{
									continue;
								}
								if (this.Database.FindEntity(purposeID) is ValleLia.Entities.Facility.Purpose purpose && purpose.GetPurposeType() == purposeType)
								{
									layers1.AddLayer(current);
								}
							}
						}
						finally
						{
							((IDisposable)enumerator).Dispose();
						}
						// If filtering matches nothing, the full layer list is used, so the filter
						// never hides every layer.
						if (layers1.LayerCollection.Count <= 0)
						{
							layers = this.Database.Layers;
						}
						else
						{
							layers = layers1;
						}
					}
				}
				DropDownLayer dropDownLayer = new DropDownLayer
				{
					Colors = this.Database.Colors
				};
				// When the command supplies comparer 3, it is given the fixed division string and
				// used to order the list.
				ValleLia.Drawing.LayerComparer outputDivisionLayerComparer = this.Command.GetLayerComparer(3);
				if (outputDivisionLayerComparer != null)
				{
					outputDivisionLayerComparer.Division = "汎用";
					dropDownLayer.Comparer = outputDivisionLayerComparer;
				}
				dropDownLayer.SetDropDownItems(layers, this.Command.GetLayerGroups());
				dropDownLayer.SelectedLayer = layer;
				Rectangle valueAndButtonsBoundsOnScreen = this.GetValueAndButtonsBoundsOnScreen();
				dropDownLayer.CalcBounds(valueAndButtonsBoundsOnScreen);
				dropDownLayer.Selected += new DropDownLayer.DropDownLayerSelectedEventHandler(this.ValueChangedFromDropDownLayer);
				dropDownLayer.CreateLayer += new DropDownLayer.DropDownLayerCreateEventHandler(this.CreateLayerFromDropDownLayer);
				dropDownLayer.Closed += new DropDownLayer.DropDownLayerClosedEventHandler(this.ClosedFromDropDownLayer);
				dropDownLayer.Show(this.DataGridView);
			}
			else if (buttonNo == 1)
			{
				string str = this.ParameterName;
				string commandArg = this.Command.CommandArg;
				// Example: with CommandArg "X" and ParameterName "P", the command text is
				// "Cmd.Common.ParameterChangeX||P|Spuit".
				string[] strArrays = new string[] { "Cmd.Common.ParameterChange", commandArg, "||", str, "|Spuit" };
				Application.MainForm.OnCommand(string.Concat(strArrays));
			}
			GC.KeepAlive(this);
		}
	}
}
