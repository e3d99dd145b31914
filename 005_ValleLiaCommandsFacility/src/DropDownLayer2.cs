using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Tools;
using Layer = ValleLia.Drawing.Layer;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Drop-down list of layers under a box (the layer list of the commands, 013's
	/// DropDownLayerComboBox2): SetLayers, SetColors and SetOwnerBounds fill and place it; picking
	/// a layer raises Selected with SelectedLayer set, then the list closes.
	/// </summary>
	public class DropDownLayer2 : DropDownLayerComboBox2
	{
		private Layer selectedLayer;

		public new event EventHandler Selected;

		/// <param name="reverseFolder">true: the layers of the referenced files before the drawing's own.</param>
		public DropDownLayer2(bool reverseFolder)
		{
			this.ReverseFolder = reverseFolder;
			base.Selected += this.OnLayerSelected;
		}

		/// <summary>The layer picked; null before a pick.</summary>
		public Layer SelectedLayer
		{
			get { return this.selectedLayer; }
		}

		public void SetColors(Colors colors)
		{
			this.Colors = colors;
		}

		public void SetLayers(List<Layer> layers)
		{
			this.SetDropDownItems(layers);
		}

		/// <summary>Places the list below (or above) the owner's box, given in screen coordinates.</summary>
		public void SetOwnerBounds(Rectangle ownerBounds)
		{
			this.CalcBounds(ownerBounds);
		}

		private void OnLayerSelected(int index)
		{
			this.selectedLayer = (index >= 0 && index < this.layers.Count) ? this.layers[index] : null;
			this.Selected?.Invoke(this, EventArgs.Empty);
		}
	}
}
