using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ValleLia.Forms
{
    public partial class DumpObjectPanel
    {
        /// <summary>The object whose member the selected row shows (the first of SelectedParentObjects), else null.</summary>
        public object SelectedObject
        {
            get
            {
                object[] objects = SelectedParentObjects;
                return objects.Length > 0 ? objects[0] : null;
            }
        }

        /// <summary>
        /// Adds the object as a top-level row under the name and selects it (the result of a method
        /// called on a shown object).
        /// </summary>
        public void AddObjectWithSelect(object @object, string name)
        {
            ParameterItem item = new ParameterItem();
            item.Name = name;
            item.ReturnType = @object.GetType();
            item.Value = @object;
            item.ParentPath = "";
            item.IsEnabledExpand = ParameterItem.IsEnabledExpandByReturnType(item.ReturnType);
            object[] itemArray = new object[dataTable.Columns.Count];
            itemArray[colDisplayFullName] = new NameString(item.DisplayFullName);
            itemArray[colAttribute] = item.AttributeString;
            itemArray[colReturnType] = item.ReturnType;
            itemArray[colValue1] = item.Value;
            itemArray[colName] = item.Name;
            itemArray[colParentPath] = item.ParentPath;
            itemArray[8] = -1;
            itemArray[9] = item.DefaultStatus;
            dataTable.Rows.Add(itemArray);
            int rowIndex = bindingSource.Find("Name", name);
            if (0 <= rowIndex && rowIndex < dataGridView.RowCount)
            {
                dataGridView.CurrentCell = dataGridView.Rows[rowIndex].Cells[1];
            }
        }

        /// <summary>
        /// Lets the user pick a public method of SelectedObject that takes at most one argument;
        /// returns its name and parameter types, or null when nothing is selected or picked.
        /// </summary>
        public string GetSelectedMethod(out Type[] types)
        {
            types = null;
            object target = SelectedObject;
            if (target == null)
            {
                return null;
            }
            MethodInfo[] methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => !m.IsSpecialName && !m.ContainsGenericParameters && m.GetParameters().Length <= 1)
                .OrderBy(m => m.Name).ToArray();
            using (Form dialog = new Form())
            using (ListBox list = new ListBox())
            using (Button ok = new Button())
            {
                dialog.Text = GetTypeName(target.GetType());
                dialog.ClientSize = new System.Drawing.Size(360, 320);
                dialog.StartPosition = FormStartPosition.CenterParent;
                list.SetBounds(8, 8, 344, 270);
                list.Items.AddRange(methods.Select(m => m.Name + "(" + string.Join(", ", m.GetParameters().Select(p => GetTypeName(p.ParameterType))) + ")").ToArray());
                list.DoubleClick += (s, e) => dialog.DialogResult = DialogResult.OK;
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(277, 286, 75, 24);
                dialog.AcceptButton = ok;
                dialog.Controls.Add(list);
                dialog.Controls.Add(ok);
                if (dialog.ShowDialog(this) != DialogResult.OK || list.SelectedIndex < 0)
                {
                    return null;
                }
                MethodInfo method = methods[list.SelectedIndex];
                types = method.GetParameters().Select(p => p.ParameterType).ToArray();
                return method.Name;
            }
        }
    }
}
