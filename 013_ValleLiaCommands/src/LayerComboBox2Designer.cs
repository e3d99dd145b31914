/*
 * Removes the base styling switches and the code-only layer properties, including the indexer
 * exposed under the name "Layer", from the properties the designer shows. SelectedLayerName and
 * DefaultLayerName are not removed here.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands;

public class LayerComboBox2Designer : ValueBoxDesigner
{
	protected override void PostFilterProperties(IDictionary properties)
	{
		base.PostFilterProperties(properties);
		properties.Remove("Style");
		properties.Remove("OwnerDropDown");
		properties.Remove("OwnerDrawItem");
		properties.Remove("DefaultLayerCategory");
		properties.Remove("Layers");
		properties.Remove("SelectedLayer");
		properties.Remove("DefaultLayer");
		properties.Remove("DefaultLayerPenColor");
		properties.Remove("DefaultLayerPenWidth");
		properties.Remove("DefaultLayerPenPattern");
		properties.Remove("DefaultLayerGroupName");
		properties.Remove("ActiveMask");
		properties.Remove("Layer");
		GC.KeepAlive(this);
	}
}
