/*
 * A picker control that shows the selected layer as a color swatch and name, and lets the user
 * choose a layer from a drop-down or step to the next or previous one. Callers assign Layers and
 * the default layer. UpdateList then rebuilds a private display list from both. Choices made by
 * name, by the drop-down or by stepping all go through SelectedLayer. When the layer changes, it
 * rebuilds the list, repaints and raises SelectedChanged.
 */
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ValleLia.Commands;

[Designer(typeof(LayerComboBox2Designer))]
public class LayerComboBox2 : ValueBox
{
	/// <summary>
	/// Layers supplied by the caller. UpdateList only reads this list, while AddLayer appends to
	/// it.
	/// </summary>
	private List<Layer> layers;

	/// <summary>
	/// Display list built by UpdateList: the caller's layers without duplicates, with the default
	/// layer placed first when no layer of its name and without a Filename is present. The indexer,
	/// the drop-down and the stepping methods all index into this list.
	/// </summary>
	private List<Layer> list;

	private Layer selectedLayer;

	private Layer defaultLayer;

	public Colors Colors;

	public bool ReverseFolder;

	[Category("LayerComboBox2")]
	[Browsable(true)]
	[Description("選択されているレイヤーが変更された場合に発生します。")]
	public event EventHandler SelectedChanged;

	[Browsable(false)]
	public List<Layer> Layers
	{
		get
		{
			return layers;
		}
		// Assigning Layers rebuilds the display list at once, so assign it before using
		// SelectedLayerName, which searches that list.
		set
		{
			layers = value;
			UpdateList();
			Refresh();
		}
	}

	[Browsable(false)]
	public Layer SelectedLayer
	{
		get
		{
			return selectedLayer;
		}
		// Only a change of reference does anything, so assigning the same layer again raises no
		// event.
		set
		{
			if ((object)selectedLayer != value)
			{
				if (value != null)
				{
					selectedLayer = value;
				}
				else
				{
					selectedLayer = value;
				}
				UpdateList();
				Refresh();
				OnSelectedChanged(EventArgs.Empty);
			}
		}
	}

	[Description("選択されたレイヤーを設定します。")]
	[Category("LayerComboBox2")]
	[DefaultValue("")]
	[Browsable(true)]
	public string SelectedLayerName
	{
		get
		{
			if (SelectedLayer != null)
			{
				return SelectedLayer.Name;
			}
			return "";
		}
		// Looks the name up in the display list. Example: with a list of [A, B] and the value "C",
		// nothing matches, so A is selected. With an empty list the selection stays unchanged.
		set
		{
			if (SelectedLayerName != value)
			{
				foreach (Layer item in list)
				{
					if (item.Name == value)
					{
						SelectedLayer = item;
						return;
					}
				}
				if (list.Count > 0)
				{
					SelectedLayer = list[0];
				}
			}
		}
	}

	[Browsable(false)]
	public Layer DefaultLayer
	{
		get
		{
			return defaultLayer;
		}
		set
		{
			if ((object)defaultLayer != value)
			{
				defaultLayer = value;
				UpdateList();
			}
		}
	}

	[Browsable(true)]
	[Category("LayerComboBox2")]
	[DefaultValue("")]
	[Description("デフォルトのレイヤー。")]
	public string DefaultLayerName
	{
		get
		{
			Layer layer = defaultLayer;
			if (layer == null)
			{
				return "";
			}
			return layer.Name;
		}
		// Prefers a listed layer with this name and an empty Filename. If none matches, the
		// current default object itself is renamed, or a new Layer is created when there is none,
		// so anything holding that object sees the new name. In every case the default becomes the
		// selection.
		set
		{
			if (DefaultLayerName != value)
			{
				foreach (Layer item in list)
				{
					if (item.Name == value && string.IsNullOrEmpty(item.Filename))
					{
						defaultLayer = item;
						break;
					}
				}
				if (DefaultLayerName != value)
				{
					if (defaultLayer == null)
					{
						defaultLayer = new Layer();
					}
					defaultLayer.Name = value;
				}
				SelectedLayer = defaultLayer;
				UpdateList();
			}
		}
	}

	[Browsable(false)]
	public short DefaultLayerPenColor
	{
		get
		{
			if (DefaultLayer != null)
			{
				return DefaultLayer.PenColor;
			}
			return 0;
		}
		// This setter and the other default-pen setters below only change a default layer whose ID
		// is 0. Otherwise the value is ignored.
		set
		{
			if (DefaultLayer != null && DefaultLayer.ID == 0)
			{
				DefaultLayer.PenColor = value;
			}
		}
	}

	[Browsable(false)]
	public short DefaultLayerPenWidth
	{
		get
		{
			if (DefaultLayer != null)
			{
				return DefaultLayer.PenWidth;
			}
			return 0;
		}
		set
		{
			if (DefaultLayer != null && DefaultLayer.ID == 0)
			{
				DefaultLayer.PenWidth = value;
			}
		}
	}

	[Browsable(false)]
	public short DefaultLayerPenPattern
	{
		get
		{
			if (DefaultLayer != null)
			{
				return DefaultLayer.PenPattern;
			}
			return 0;
		}
		set
		{
			if (DefaultLayer != null && DefaultLayer.ID == 0)
			{
				DefaultLayer.PenPattern = value;
			}
		}
	}

	[Browsable(false)]
	public string DefaultLayerGroupName
	{
		get
		{
			if (DefaultLayer != null)
			{
				string groupName = DefaultLayer.GroupName;
				GC.KeepAlive(this);
				return groupName;
			}
			GC.KeepAlive(this);
			return "";
		}
		set
		{
			if (DefaultLayer != null && DefaultLayer.ID == 0)
			{
				DefaultLayer.GroupName = value;
			}
			GC.KeepAlive(this);
		}
	}

	[IndexerName("Layer")]
	[Browsable(false)]
	public Layer this[int index]
	{
		// Indexes the display list, not Layers. An index out of range returns null instead of
		// throwing.
		get
		{
			Layer result;
			if (index >= 0 && index < list.Count)
			{
				Layer layer = list[index];
				result = layer;
			}
			else
			{
				result = null;
			}
			GC.KeepAlive(this);
			return result;
		}
	}

	[Browsable(false)]
	public Layer.LayerCategory DefaultLayerCategory
	{
		get
		{
			if (DefaultLayer != null)
			{
				return DefaultLayer.Category;
			}
			return Layer.LayerCategory.normal;
		}
		set
		{
			if (DefaultLayer != null && DefaultLayer.ID == 0)
			{
				DefaultLayer.Category = value;
			}
		}
	}

	public LayerComboBox2()
	{
		// The flag stays false if any setup step throws, so the finally block disposes the
		// half-built control before the exception propagates.
		bool constructed = false;
		try
		{
			base.Style = ValueBoxStyle.Picker;
			base.OwnerDropDown = true;
			base.OwnerDrawItem = true;
			selectedLayer = null;
			defaultLayer = null;
			base.ResizeRedraw = true;
			list = new List<Layer>();
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				base.Dispose(true);
			}
		}
	}

	/// <summary>
	/// Creates a default Layer when none exists. An existing default is only changed when its ID is
	/// 0. The display list is not rebuilt here.
	/// </summary>
	public void SetDefaultLayer(short defaultPenColor, short defaultPenWidth, short defaultPenPattern)
	{
		if (DefaultLayer == null || DefaultLayer.ID == 0)
		{
			if (DefaultLayer == null)
			{
				defaultLayer = new Layer();
			}
			DefaultLayer.PenColor = defaultPenColor;
			DefaultLayer.PenWidth = defaultPenWidth;
			DefaultLayer.PenPattern = defaultPenPattern;
		}
	}

	public void SetDefaultLayerSingle(short defaultPenWidth, short defaultPenPattern)
	{
		if (DefaultLayer == null || DefaultLayer.ID == 0)
		{
			if (DefaultLayer == null)
			{
				defaultLayer = new Layer();
			}
			DefaultLayer.SinglePenWidth = defaultPenWidth;
			DefaultLayer.SinglePenPattern = defaultPenPattern;
		}
	}

	/// <summary>
	/// Layers must be assigned first, because this appends to that same list object.
	/// </summary>
	public void AddLayer(Layer layer)
	{
		layers.Add(layer);
		UpdateList();
	}

	/// <summary>
	/// The source's list objects and layers are shared with this box, not duplicated. A later
	/// rebuild of either box's display list therefore changes what both boxes show. No
	/// SelectedChanged is raised.
	/// </summary>
	public void Copy(LayerComboBox2 sourceComboBox)
	{
		Colors = sourceComboBox.Colors;
		layers = sourceComboBox.layers;
		list = sourceComboBox.list;
		selectedLayer = sourceComboBox.selectedLayer;
		defaultLayer = sourceComboBox.defaultLayer;
		Invalidate();
	}

	/// <summary>
	/// A new popup is built on each opening. It gets the display list and the current index, which
	/// is -1 when nothing is selected, and is placed from the control's screen rectangle. The
	/// user's choice comes back through DropDownLayer_Selected.
	/// </summary>
	protected override void OnDropDown(EventArgs e)
	{
		DropDownLayerComboBox2 dropDownLayerComboBox = new DropDownLayerComboBox2();
		dropDownLayerComboBox.Colors = Colors;
		dropDownLayerComboBox.ReverseFolder = ReverseFolder;
		dropDownLayerComboBox.SetDropDownItems(list);
		dropDownLayerComboBox.SelectedIndex = list.IndexOf(selectedLayer);
		Rectangle rect = RectangleToScreen(base.ClientRectangle);
		dropDownLayerComboBox.CalcBounds(rect);
		dropDownLayerComboBox.Selected += DropDownLayer_Selected;
		dropDownLayerComboBox.Show(this);
	}

	/// <summary>
	/// With no listed layer selected, this moves to the first item. At the last item the index
	/// becomes list.Count, so the selection stays where it is.
	/// </summary>
	protected override void OnNextItem(EventArgs e)
	{
		int layerIndex = list.IndexOf(selectedLayer);
		if (layerIndex >= 0 && layerIndex < list.Count)
		{
			layerIndex = layerIndex + 1;
		}
		else
		{
			layerIndex = 0;
		}
		if (layerIndex >= 0 && layerIndex < list.Count)
		{
			SelectedLayer = list[layerIndex];
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Does nothing when no listed layer is selected. At index 0 the step gives -1, so the
	/// selection stays where it is.
	/// </summary>
	protected override void OnPrevItem(EventArgs e)
	{
		int layerIndex = list.IndexOf(selectedLayer);
		if (layerIndex >= 0)
		{
			if (layerIndex < list.Count)
			{
				layerIndex = layerIndex - 1;
			}
			if (layerIndex >= 0 && layerIndex < list.Count)
			{
				SelectedLayer = list[layerIndex];
			}
		}
		GC.KeepAlive(this);
	}

	protected override void OnDrawItem(DrawItemEventArgs e)
	{
		// Nothing is drawn while no layer is selected.
		Layer layer = selectedLayer;
		if (layer != null)
		{
			Color color = default(Color);
			// A pen color that Colors does not accept falls back to entry 7.
			if (Colors.IsEnableIndex(layer.PenColor))
			{
				color = Colors[layer.PenColor].Color;
			}
			else
			{
				color = Colors[7].Color;
			}
			Rectangle bounds = e.Bounds;
			Color foreColor = e.ForeColor;
			Color backColor = e.BackColor;
			ValleLia.Forms.ControlPaint.DrawColorItem(e.Graphics, color, layer.LayerNameWithFileName, false, e.Font, bounds, foreColor, backColor);
			if ((e.State & DrawItemState.Focus) != 0)
			{
				e.DrawFocusRectangle();
			}
			GC.KeepAlive(this);
		}
	}

	protected virtual void OnSelectedChanged(EventArgs e)
	{
		this.SelectedChanged?.Invoke(this, e);
	}

	private void DropDownLayer_Selected(int index)
	{
		if (list != null && index >= 0 && index < list.Count)
		{
			SelectedLayer = list[index];
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Duplicates are skipped using List.Contains. The flag becomes true only when a listed layer
	/// has the default's name and an empty Filename. Example: with default "A" and layers [A with
	/// Filename "x", B], the flag stays false, so the result is [default A, A(x), B]. A default
	/// with an empty name is never inserted.
	/// </summary>
	private void UpdateList()
	{
		list.Clear();
		string name = null;
		Layer layer = defaultLayer;
		if (layer != null)
		{
			name = layer.Name;
		}
		bool hasDefaultStandIn = false;
		List<Layer> source = layers;
		if (source != null)
		{
			foreach (Layer item in source)
			{
				if (!list.Contains(item))
				{
					list.Add(item);
					if (defaultLayer != null && item.Name == name)
					{
						hasDefaultStandIn = ((!string.IsNullOrEmpty(item.Filename)) ? hasDefaultStandIn : true);
					}
				}
			}
		}
		if (!hasDefaultStandIn)
		{
			Layer layer2 = defaultLayer;
			if (layer2 != null && !string.IsNullOrEmpty(layer2.Name))
			{
				if (list.Count == 0)
				{
					list.Add(defaultLayer);
				}
				else
				{
					list.Insert(0, defaultLayer);
				}
			}
		}
		GC.KeepAlive(this);
	}
}
