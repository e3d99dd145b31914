/*
 * Shows a read-only details list of parsed XMpLant items, one row per dictionary entry. Each row
 * holds the key as ID, the item's runtime type name, and its public instance fields joined by
 * commas through reflection. A null item still gets a row, with empty type and values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// Debug view of the items read from an XMpLant file (before and after correction): one row
    /// an item by its ID, its kind and the values of its fields.
    /// </summary>
    public class XMpLantImportDebugDialog : Form
    {
        private ListView listView;

        public XMpLantImportDebugDialog(XMpLantItems items)
        {
            this.Text = "XMpLant";
            this.Size = new System.Drawing.Size(900, 500);
            this.StartPosition = FormStartPosition.CenterParent;

            this.listView = new ListView();
            this.listView.Dock = DockStyle.Fill;
            this.listView.View = View.Details;
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.Columns.Add("ID", 50);
            this.listView.Columns.Add("Type", 160);
            this.listView.Columns.Add("Values", 660);
            this.Controls.Add(this.listView);

            foreach (KeyValuePair<int, XMpLantItem> pair in items)
            {
                XMpLantItem item = pair.Value;
                ListViewItem row = new ListViewItem(pair.Key.ToString());
                row.SubItems.Add(item == null ? "" : item.GetType().Name);
                row.SubItems.Add(item == null ? "" : DescribeFields(item));
                this.listView.Items.Add(row);
            }
        }

        /// <summary>
        /// Reads public instance fields only, not properties, in the order reflection returns them,
        /// which is not guaranteed. For example, fields A=1 and B="x" give "A=1, B=x", and a null
        /// field value adds nothing after '='.
        /// </summary>
        private static string DescribeFields(object item)
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            foreach (FieldInfo field in item.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // The separator goes only between entries, never before the first.
                if (text.Length != 0)
                    text.Append(", ");
                text.Append(field.Name).Append('=').Append(field.GetValue(item));
            }
            return text.ToString();
        }
    }
}
