using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tools;
using Application = ValleLia.Application;
using DrawingInfoTargets = ValleLia.Entities.Drawing.DocumentSettings.DrawingInfoTargets;

namespace ValleLia.Commands
{
    /// <summary>
    /// The panel of the property command: a list of the entity types selected (picking one shows
    /// that type's properties) over a grid of the properties, one row each under a row for its
    /// category. Categories can be folded; a changed value is passed to the command, which runs
    /// the parameter change. The read-only panel shows the parts of an entity picked by object
    /// snap and edits nothing.
    /// </summary>
    public class PropertyPanel : UserControl
    {
        private const string DrawingInfoParameterPrefix = "DrawingInfoProperty_";

        private readonly PropertyCommand command;
        private readonly bool readOnly;
        private readonly PropertyComboBox entityTypeComboBox;
        private readonly PropertyDataGrid grid = new PropertyDataGrid();
        private readonly HashSet<string> collapsedCategories = new HashSet<string>();
        private bool updating;
        private bool shadingLink;
        private bool customPropertyEnabled;
        private bool shadingPropertyEnabled;

        public PropertyPanel(PropertyCommand command, bool readOnly)
        {
            this.command = command;
            this.readOnly = readOnly;

            entityTypeComboBox = new PropertyComboBox(this);
            entityTypeComboBox.Dock = DockStyle.Top;
            entityTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            entityTypeComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            entityTypeComboBox.SelectedIndexChanged += EntityTypeComboBox_SelectedIndexChanged;

            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.RowHeadersVisible = false;
            grid.ColumnHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.MultiSelect = false;
            grid.BackgroundColor = System.Drawing.SystemColors.Window;
            grid.SubParameter = new SettingsProvider();
            grid.Columns.Add(new DataGridViewColumn(new PropertyDataGridViewIndentCell()) { Width = Application.DpiHelper.ToDevice(14), ReadOnly = true });
            grid.Columns.Add(new DataGridViewColumn(new PropertyDataGridViewLabelCell()) { Width = Application.DpiHelper.ToDevice(120), ReadOnly = true });
            grid.Columns.Add(new DataGridViewColumn(new PropertyDataGridViewLabelCell()) { AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
            grid.CellValueChanged += Grid_CellValueChanged;
            grid.CellClick += Grid_CellClick;
            grid.CellDoubleClick += Grid_CellDoubleClick;

            Controls.Add(grid);
            Controls.Add(entityTypeComboBox);
            Application.DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>The drawing whose values are shown (the drawing itself or a referenced one).</summary>
        public Database CurrentDatabase { get; set; }

        /// <summary>The entity whose links the link rows open: the first entity the rows belong to.</summary>
        public uint HyperLinkEntityID { get; private set; }

        public uint HyperLinkEntityExternalID { get; private set; }

        /// <summary>True while a value is being typed in the grid.</summary>
        public bool IsEditing
        {
            get { return grid.IsCurrentCellInEditMode; }
        }

        /// <summary>True when Enter on the current row moves on to the next row.</summary>
        public bool ToNextRowInEnterKey
        {
            get
            {
                PropertyDataGridViewValueCell cell = grid.CurrentRow == null ? null : grid.CurrentRow.Cells[2] as PropertyDataGridViewValueCell;
                return cell != null && cell.ToNextRowInEnterKey;
            }
        }

        /// <summary>
        /// Lists the entity types. index 0 (or more) selects that entry; -1 keeps the entry shown
        /// before when it is still in range, else the first. The command is not told of this.
        /// </summary>
        public void SetEntityTypeList(EntityTypeInfos infos, int index)
        {
            int previous = entityTypeComboBox.SelectedIndex;
            updating = true;
            try
            {
                entityTypeComboBox.Items.Clear();
                if (infos != null)
                {
                    foreach (EntityTypeInfo info in infos)
                    {
                        // The combo box draws each entry with its icon, indent and count.
                        entityTypeComboBox.Items.Add(info);
                    }
                }
                if (index < 0)
                {
                    index = previous;
                }
                if (index < 0 || index >= entityTypeComboBox.Items.Count)
                {
                    index = entityTypeComboBox.Items.Count > 0 ? 0 : -1;
                }
                entityTypeComboBox.SelectedIndex = index;
                UpdateButton();
            }
            finally
            {
                updating = false;
            }
        }

        private void EntityTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updating && !readOnly)
            {
                command.OnEntityTypeChanged(entityTypeComboBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Shows the properties, grouped by category in the order they come. With reset false the
        /// row that was current stays current; selectPropertyID, when given, becomes current.
        /// A null list empties the grid.
        /// </summary>
        public void SetPropertyData(PropertyDataList list, bool reset, string selectPropertyID)
        {
            string currentID = null;
            if (!reset && grid.CurrentRow != null && grid.CurrentRow.Cells[2] is PropertyDataGridViewValueCell current)
            {
                currentID = current.ID;
            }
            if (!string.IsNullOrEmpty(selectPropertyID))
            {
                currentID = selectPropertyID;
            }
            grid.Rows.Clear();
            HyperLinkEntityID = 0;
            HyperLinkEntityExternalID = 0;
            if (list == null)
            {
                return;
            }

            // Categories in the order their first property comes.
            List<string> categories = new List<string>();
            foreach (PropertyData data in list)
            {
                string category = data.Info.Category ?? string.Empty;
                if (!categories.Contains(category))
                {
                    categories.Add(category);
                }
                if (HyperLinkEntityID == 0 && data.PropertyInfoPerEntityKey != null)
                {
                    foreach (EntityKey key in data.PropertyInfoPerEntityKey.Keys)
                    {
                        HyperLinkEntityExternalID = key.ExternalID;
                        HyperLinkEntityID = key.EntityID;
                        break;
                    }
                }
            }

            int currentRow = -1;
            foreach (string category in categories)
            {
                List<PropertyData> rows = list.FindAll(data => (data.Info.Category ?? string.Empty) == category);
                AddCategoryRow(category, rows.Exists(data => data.Info.ParameterName != null && data.Info.ParameterName.StartsWith(DrawingInfoParameterPrefix)));
                foreach (PropertyData data in rows)
                {
                    int row = AddPropertyRow(data);
                    if (currentID != null && data.Info.ID == currentID)
                    {
                        currentRow = row;
                    }
                }
            }
            // Folding is applied once every row is in, as it hides the rows below the category.
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.Cells[1] is PropertyDataGridViewCategoryCell categoryCell && collapsedCategories.Contains(categoryCell.Text))
                {
                    ((PropertyDataGridViewIndentCell)row.Cells[0]).HideChild = true;
                }
            }
            if (currentRow >= 0 && grid.Rows[currentRow].Visible)
            {
                grid.CurrentCell = grid.Rows[currentRow].Cells[2];
                grid.DisplaySelectedRow();
            }
            UpdateButton();
        }

        private void AddCategoryRow(string category, bool drawingInfo)
        {
            DataGridViewRow row = new DataGridViewRow();
            row.Cells.Add(new PropertyDataGridViewIndentCell { Indent = 0, ShowBox = true });
            row.Cells.Add(new PropertyDataGridViewCategoryCell { Text = category });
            if (drawingInfo && !readOnly)
            {
                // The drawing-information category chooses the layouts its values apply to.
                PropertyDataGridViewDrawingInfoCategoryValueCell cell = new PropertyDataGridViewDrawingInfoCategoryValueCell();
                cell.Command = command;
                cell.DrawingInfoTarget = command.DrawingInfoTarget;
                cell.ValueList = GetDrawingInfoTargetValueList();
                row.Cells.Add(cell);
            }
            else
            {
                row.Cells.Add(new PropertyDataGridViewCategoryValueCell());
            }
            row.ReadOnly = true;
            grid.Rows.Add(row);
        }

        private static ValueList GetDrawingInfoTargetValueList()
        {
            ValueList valueList = Application.ValueLists["PropertyPanel.DrawingInfoTarget"];
            if (valueList == null)
            {
                valueList = new ValueList();
                valueList.Add(new ValueListItem("現在のレイアウト", DrawingInfoTargets.Current.ToString()));
                valueList.Add(new ValueListItem("同じグループのレイアウト", DrawingInfoTargets.Group.ToString()));
                valueList.Add(new ValueListItem("すべてのレイアウト", DrawingInfoTargets.All.ToString()));
            }
            return valueList;
        }

        private int AddPropertyRow(PropertyData data)
        {
            DataGridViewRow row = new DataGridViewRow();
            row.Cells.Add(new PropertyDataGridViewIndentCell { Indent = 1 });
            row.Cells.Add(new PropertyDataGridViewLabelCell { Text = data.Info.Name, Explanation = data.Info.Explanation, SortNo = data.Info.SortNo });
            PropertyDataGridViewValueCell valueCell = command.CreatePropertyValueCell(CurrentDatabase ?? command.Database, data.Info, null, data.Value, data.PropertyInfoPerEntityKey);
            row.Cells.Add(valueCell);
            row.ReadOnly = readOnly || data.Info.CellType == PropertyCellType.StringNoEdit;
            return grid.Rows.Add(row);
        }

        /// <summary>
        /// A changed value goes to the command with the flags of its row: whether auto envelopes
        /// and auto wiring hidden lines follow, and whether it is a point.
        /// </summary>
        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (readOnly || e.RowIndex < 0 || e.ColumnIndex != 2)
            {
                return;
            }
            if (grid.Rows[e.RowIndex].Cells[2] is PropertyDataGridViewValueCell cell)
            {
                bool point = cell is PropertyDataGridViewPointValueCell || cell is PropertyDataGridViewPointNoRoundValueCell;
                string option = cell.UpdateAutoEnvelope + "," + cell.UpdateAutoWiringHiddenLine + "," + point;
                command.OnValueChanged(cell.ParameterName, cell.Value, option, cell.PropertyInfoPerEntityKey);
            }
        }

        /// <summary>A click on a category's box folds or unfolds it.</summary>
        private void Grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != 0)
            {
                return;
            }
            DataGridViewRow row = grid.Rows[e.RowIndex];
            if (row.Cells[0] is PropertyDataGridViewIndentCell indent && indent.ShowBox && row.Cells[1] is PropertyDataGridViewCategoryCell category)
            {
                indent.HideChild = !indent.HideChild;
                if (indent.HideChild)
                {
                    collapsedCategories.Add(category.Text);
                }
                else
                {
                    collapsedCategories.Remove(category.Text);
                }
            }
        }

        /// <summary>A double click on a link row opens the link through the command.</summary>
        private void Grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            DataGridViewRow row = grid.Rows[e.RowIndex];
            if (row.Cells[2] is PropertyDataGridViewValueCell cell && cell.IsHyperLinkDisplay && row.Cells[1] is PropertyDataGridViewLabelCell label)
            {
                command.OnOpenHyperLink(label.Text, shadingLink);
            }
        }

        /// <summary>Links open through the shading view's entity.</summary>
        public void SetShadingLinkProperty()
        {
            shadingLink = true;
        }

        /// <summary>Links open through the drawing's entity.</summary>
        public void SetDataLinkProperty()
        {
            shadingLink = false;
        }

        /// <summary>
        /// Records whether custom properties and the drawing's own (document) properties are
        /// offered for the rows now shown.
        /// </summary>
        public void SetCustomPropertyButton(bool customProperty, bool shadingProperty)
        {
            customPropertyEnabled = customProperty;
            shadingPropertyEnabled = shadingProperty;
            UpdateButton();
        }

        /// <summary>
        /// Brings the controls' enabled state up to the panel's: the type list can be changed
        /// when there is more than one type, the grid while the panel is enabled.
        /// </summary>
        public void UpdateButton()
        {
            grid.Enabled = Enabled;
            entityTypeComboBox.Enabled = Enabled && entityTypeComboBox.Items.Count > 1;
        }

        /// <summary>True when drawing-information values are shown, which depend on the current layout.</summary>
        public bool IsShowDrawingInfoTarget()
        {
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.Cells[2] is PropertyDataGridViewValueCell cell && cell.ParameterName != null && cell.ParameterName.StartsWith(DrawingInfoParameterPrefix))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Ends typing in the grid, keeping what was typed.</summary>
        public void EndEditValue()
        {
            if (grid.IsCurrentCellInEditMode)
            {
                grid.EndEdit();
            }
        }

        /// <summary>Ends typing in the grid, dropping what was typed.</summary>
        public void CancelEditValue()
        {
            if (grid.IsCurrentCellInEditMode)
            {
                grid.CancelEdit();
                grid.EndEdit();
            }
        }

        /// <summary>Keeps the folded categories under the key, as one line each.</summary>
        public void SaveReadOnlyPropertyPanelCollapse(string key)
        {
            Application.Parameters.set_String(key, string.Join("\n", collapsedCategories));
        }

        /// <summary>Folds the categories kept under the key.</summary>
        public void LoadReadOnlyPropertyPanelCollapse(string key)
        {
            collapsedCategories.Clear();
            string text = Application.Parameters.GetString(key, string.Empty);
            foreach (string category in text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                collapsedCategories.Add(category);
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            grid.Enabled = Enabled;
        }
    }
}
