/*
 * Design-time helper that lets the base designer filter properties first, then hides the cell
 * style, row template and SelectedRowIndex entries from the property list. Events go through
 * unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	public class DataGridViewDesigner : ControlDesigner
	{       
        protected override void PostFilterProperties(IDictionary properties)
        {
            base.PostFilterProperties(properties);
            // IDictionary.Remove leaves the dictionary as it was when a key is missing, so each
            // removal is harmless if the base already dropped it.
            properties.Remove("AlternatingRowsDefaultCellStyle");
            properties.Remove("ColumnHeadersDefaultCellStyle");
            properties.Remove("RowHeadersDefaultCellStyle");
            properties.Remove("RowsDefaultCellStyle");
            properties.Remove("RowTemplate");
            properties.Remove("DefaultCellStyle");
            properties.Remove("SelectedRowIndex");            
        }

        protected override void PostFilterEvents(IDictionary events)
        {
            base.PostFilterEvents(events);
        }

	}
}
