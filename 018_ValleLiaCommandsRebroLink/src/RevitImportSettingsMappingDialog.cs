/*
 * Edits the import's facility mappings in memory through three grid-bound tables.
 * SetMEPMappingsToDataTable fills the tables and records the keys it loaded. The dialog is then
 * shown, and the caller reads the keys and the option checkboxes. GetMEPMappingsFromDataTable
 * writes the rows that were not deleted back into a mappings object. The refrigerant size mapping
 * stays in a field between these calls, and the refrigerant button can replace it. Family rows and
 * route type rows carry their mapping object in a hidden column, so settings with no visible cell
 * survive the round trip.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tools;
using RebroLinkForRevit.Documents;
using Application = ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// The facility mapping dialog of the Revit import settings: one table each for the system
    /// mappings (host system type to purpose), the route type mappings and the family mappings
    /// (host family and type to parts), with the family mapping options. Rows deleted from a table
    /// are dropped from the mappings when the dialog is accepted. A family row opens the family
    /// settings; the refrigerant size rules have their own dialog.
    /// </summary>
    public class RevitImportSettingsMappingDialog : Form
    {
        /// <summary>
        /// Each table's first column holds the mapping's dictionary key. The grid makes it
        /// read-only, so a row always writes back under the key it was loaded with.
        /// </summary>
        private const string KeyColumn = "Key";
        /// <summary>
        /// This hidden column holds the mapping object itself. Fields with no visible cell, such as
        /// PartsInfo and PropertyKeys, travel with the row this way.
        /// </summary>
        private const string MappingColumn = "Mapping";

        private readonly DataTable systemTable = new DataTable("System");
        private readonly DataTable routeTypeTable = new DataTable("RouteType");
        private readonly DataTable familyTable = new DataTable("Family");
        /// <summary>
        /// These hold the keys as they were loaded, one per dictionary entry. They are not rows,
        /// and deleting a row in the grid never changes them.
        /// </summary>
        private readonly List<string> systemKeys = new List<string>();
        private readonly List<string> routeTypeKeys = new List<string>();
        private readonly List<string> familyKeys = new List<string>();
        private readonly Command command;
        private readonly Database database;
        private readonly LoadPartsCache partsCache;
        private readonly RevitMEPRGFMappings mepRgfMappings;
        private readonly RevitFile revitFile;
        private readonly Dictionary<string, MappingPartsPanel.PartsFolderInfo> partsFolderInfos;
        /// <summary>
        /// This is not readonly because the refrigerant button replaces it when its dialog is
        /// accepted. SetMEPMappingsToDataTable also replaces it.
        /// </summary>
        private RevitMEPRefrigerantSizeMapping refrigerantSizeMapping;
        private readonly Dictionary<string, int> elementCountOfSystems;
        private readonly Dictionary<string, Dictionary<string, int>> elementCountOfFamilies;
        /// <summary>
        /// This stays null until SetMEPRouteElementParameters is called. Until then the refrigerant
        /// dialog gets no pipe parameters.
        /// </summary>
        private Dictionary<ElementTypes, Dictionary<string, List<string>>> mepRouteElementParameters;
        private CheckBox useRgfMappingCheckBox;
        private CheckBox overwriteFamilyNameCheckBox;
        private CheckBox coarseGeometriesOnlyCheckBox;

        public RevitImportSettingsMappingDialog(bool debugEnabled, SettingsProvider debugSettings, RevitFile revitFile,
            Command command, Database database, LoadPartsCache partsCache, RevitMEPRGFMappings mepRgfMappings,
            bool useRgfMapping, bool overwriteFamilyName, bool importCoarseGeometriesOnlyFamily,
            Dictionary<string, MappingPartsPanel.PartsFolderInfo> partsFolderInfos,
            Dictionary<string, int> elementCountOfSystems,
            Dictionary<string, Dictionary<string, int>> elementCountOfFamilies,
            Dictionary<string, Dictionary<string, StringCollection>> valuesOfProperties,
            Dictionary<uint, int> detailGeometryCountOfFamilies)
        {
            this.command = command;
            this.database = database;
            this.partsCache = partsCache;
            this.mepRgfMappings = mepRgfMappings;
            this.revitFile = revitFile;
            this.partsFolderInfos = partsFolderInfos;
            this.elementCountOfSystems = elementCountOfSystems;
            this.elementCountOfFamilies = elementCountOfFamilies;

            this.Text = "設備マッピング設定";
            this.Size = new Size(900, 600);
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;

            this.systemTable.Columns.Add(KeyColumn, typeof(string));
            this.systemTable.Columns.Add("BuiltInCategory", typeof(string));
            this.systemTable.Columns.Add("SystemName", typeof(string));
            this.systemTable.Columns.Add("PurposeID", typeof(uint));
            this.systemTable.Columns.Add("Count", typeof(int));

            this.routeTypeTable.Columns.Add(KeyColumn, typeof(string));
            this.routeTypeTable.Columns.Add("BuiltInCategory", typeof(string));
            this.routeTypeTable.Columns.Add("TypeName", typeof(string));
            this.routeTypeTable.Columns.Add(MappingColumn, typeof(RevitMEPRouteTypeMapping));

            this.familyTable.Columns.Add(KeyColumn, typeof(string));
            this.familyTable.Columns.Add("BuiltInCategory", typeof(string));
            this.familyTable.Columns.Add("FamilyName", typeof(string));
            this.familyTable.Columns.Add("TypeName", typeof(string));
            this.familyTable.Columns.Add("PartsID", typeof(string));
            this.familyTable.Columns.Add("Count", typeof(int));
            this.familyTable.Columns.Add(MappingColumn, typeof(RevitMEPFamilyMapping));

            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            tabs.TabPages.Add(NewTablePage("システム", this.systemTable));
            tabs.TabPages.Add(NewTablePage("ルートタイプ", this.routeTypeTable));
            // Only the family page reacts to double-clicks. The grid is the page's first and only
            // control, as NewTablePage builds it.
            TabPage familyPage = NewTablePage("ファミリ", this.familyTable);
            ((DataGridView)familyPage.Controls[0]).CellDoubleClick += new DataGridViewCellEventHandler(this.FamilyGrid_CellDoubleClick);
            tabs.TabPages.Add(familyPage);

            FlowLayoutPanel options = new FlowLayoutPanel();
            options.Dock = DockStyle.Bottom;
            options.AutoSize = true;
            this.useRgfMappingCheckBox = NewCheck("RGFマッピングを使用する", useRgfMapping);
            this.overwriteFamilyNameCheckBox = NewCheck("ファミリ名で上書きする", overwriteFamilyName);
            this.coarseGeometriesOnlyCheckBox = NewCheck("簡略形状のみのファミリを読み込む", importCoarseGeometriesOnlyFamily);
            Button refrigerantButton = new Button();
            refrigerantButton.Text = "冷媒サイズ...";
            refrigerantButton.AutoSize = true;
            refrigerantButton.Click += new EventHandler(this.RefrigerantButton_Click);
            // The refrigerant button is added before the AddRange below, so the flow panel shows
            // it first, ahead of the checkboxes and the OK and Cancel buttons.
            options.Controls.Add(refrigerantButton);
            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            Button cancelButton = new Button();
            cancelButton.Text = "キャンセル";
            cancelButton.DialogResult = DialogResult.Cancel;
            options.Controls.AddRange(new Control[] { this.useRgfMappingCheckBox, this.overwriteFamilyNameCheckBox, this.coarseGeometriesOnlyCheckBox, okButton, cancelButton });
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;

            // The fill-docked tabs are added before the bottom-docked panel. WinForms docks the
            // later control first, so the panel claims its strip at the bottom and the tabs fill
            // the rest.
            this.Controls.Add(tabs);
            this.Controls.Add(options);
        }

        private static CheckBox NewCheck(string text, bool isChecked)
        {
            CheckBox check = new CheckBox();
            check.Text = text;
            check.AutoSize = true;
            check.Checked = isChecked;
            return check;
        }

        private static TabPage NewTablePage(string text, DataTable table)
        {
            TabPage page = new TabPage(text);
            DataGridView grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            // Columns exist only once the table is bound. This is why the read-only and hidden
            // settings are applied here and not when the grid is built.
            grid.DataBindingComplete += delegate
            {
                foreach (DataGridViewColumn column in grid.Columns)
                {
                    // Count comes from the element counts of the file, not from the mapping.
                    // GetMEPMappingsFromDataTable never reads it back.
                    if (column.DataPropertyName == KeyColumn || column.DataPropertyName == "Count")
                        column.ReadOnly = true;
                    if (column.DataPropertyName == MappingColumn)
                        column.Visible = false;
                }
            };
            grid.DataSource = table;
            page.Controls.Add(grid);
            return page;
        }

        /// <summary>
        /// This reads the checkbox live. It reflects the user's choice only while the form's
        /// controls still exist, typically right after the dialog closes.
        /// </summary>
        public bool UseRGFMapping
        {
            get { return this.useRgfMappingCheckBox.Checked; }
        }

        public bool OverwriteFamilyName
        {
            get { return this.overwriteFamilyNameCheckBox.Checked; }
        }

        public bool ImportCoarseGeometriesOnlyFamily
        {
            get { return this.coarseGeometriesOnlyCheckBox.Checked; }
        }

        /// <summary>The parameters of the route elements by element kind (offered for the refrigerant size rules).</summary>
        public void SetMEPRouteElementParameters(Dictionary<ElementTypes, Dictionary<string, List<string>>> parameters)
        {
            this.mepRouteElementParameters = parameters;
        }

        /// <summary>
        /// A family row opens the family settings for the host family it names: the parts chosen
        /// there become the row's parts.
        /// </summary>
        private void FamilyGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index is a click on a column header, which has no mapping.
            if (e.RowIndex < 0)
                return;
            DataRowView view = ((DataGridView)sender).Rows[e.RowIndex].DataBoundItem as DataRowView;
            if (view == null)
                return;
            // This is the same object that SetMEPMappingsToDataTable took from the caller's
            // mappings. Setting PartsInfo below therefore changes that object directly, whether or
            // not this dialog is later accepted.
            RevitMEPFamilyMapping mapping = (RevitMEPFamilyMapping)view.Row[MappingColumn];
            RevitMEPFamily mepFamily = this.FindFamily(mapping);
            if (mepFamily == null)
                return;
            RevitImportSettingsFamilyDialog dialog = new RevitImportSettingsFamilyDialog(this.command, this.database, this.partsCache,
                this.mepRgfMappings, this.useRgfMappingCheckBox.Checked, this.revitFile, mepFamily, this.partsFolderInfos);
            dialog.SetFamilySqueeze(mapping.TypeName, mapping.PropertyKeys);
            if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
                return;
            mapping.PartsInfo = dialog.PartsInfo;
            // Only the PartsID cell is refreshed. It is read from the mapping after PartsInfo has
            // been set, so the grid shows whatever ID the mapping now reports.
            view.Row["PartsID"] = mapping.PartsID;
        }

        /// <summary>The family of the file that a mapping names (same name and category).</summary>
        private RevitMEPFamily FindFamily(RevitMEPFamilyMapping mapping)
        {
            if (this.revitFile == null)
                return null;
            // The first family whose name and built-in category both match wins, searched across
            // every contents item of the file. Two families with the same name in different
            // categories are told apart by the category.
            foreach (RevitContents contents in this.revitFile.Values)
            {
                foreach (RevitMEPFamily family in contents.MEPFamilies.Values)
                {
                    RevitCategory category = null;
                    if (family.Name == mapping.FamilyName && contents.Categories.TryGetValue(family.CategoryID, out category)
                        && category.BuiltInCategory == mapping.BuiltInCategory)
                        return family;
                }
            }
            return null;
        }

        /// <summary>The refrigerant size rules of the pipes, edited with the pipe parameters of the file.</summary>
        private void RefrigerantButton_Click(object sender, EventArgs e)
        {
            Dictionary<string, List<string>> pipeParameters = null;
            if (this.mepRouteElementParameters != null)
                this.mepRouteElementParameters.TryGetValue(ElementTypes.Pipe, out pipeParameters);
            // GasLiquid is the view used when the command, or its refrigerant setting, is null.
            RefrigerantSizeSetting.SizeViewTypeFlags sizeViewType = RefrigerantSizeSetting.SizeViewTypeFlags.GasLiquid;
            if (this.command != null && this.command.RefrigerantSizeSetting != null)
                sizeViewType = this.command.RefrigerantSizeSetting.SizeViewType;
            RevitImportSettingsMappingRefrigerantSizeSettingDialog dialog =
                new RevitImportSettingsMappingRefrigerantSizeSettingDialog(this.refrigerantSizeMapping, pipeParameters, sizeViewType);
            // On Cancel the field keeps its previous mapping. On OK the dialog's result replaces
            // it whole.
            if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
                this.refrigerantSizeMapping = dialog.GetRefrigerantSizeMapping();
        }

        /// <summary>Fills the tables from the mappings.</summary>
        public void SetMEPMappingsToDataTable(RevitMEPMappings mappings)
        {
            this.refrigerantSizeMapping = mappings.RevitRefrigerantSizeMapping;

            // Every table is cleared together with its key list, so calling this again reloads
            // rather than appends.
            this.systemTable.Rows.Clear();
            this.systemKeys.Clear();
            foreach (KeyValuePair<string, RevitMEPSystemMapping> pair in mappings.SystemMappings)
            {
                int count = 0;
                // A system missing from the counts, or having no count dictionary at all, shows a
                // count of 0.
                if (this.elementCountOfSystems != null)
                    this.elementCountOfSystems.TryGetValue(pair.Key, out count);
                this.systemTable.Rows.Add(pair.Key, pair.Value.BuiltInCategory, pair.Value.SystemName, pair.Value.PurposeID, count);
                this.systemKeys.Add(pair.Key);
            }

            this.routeTypeTable.Rows.Clear();
            this.routeTypeKeys.Clear();
            foreach (KeyValuePair<string, RevitMEPRouteTypeMapping> pair in mappings.RouteTypeMappings)
            {
                this.routeTypeTable.Rows.Add(pair.Key, pair.Value.BuiltInCategory, pair.Value.TypeName, pair.Value);
                this.routeTypeKeys.Add(pair.Key);
            }

            this.familyTable.Rows.Clear();
            this.familyKeys.Clear();
            // One family key can map to several mappings, one per type. For example, a key with
            // two mappings gives two rows but only one entry in familyKeys, and that entry is
            // added even when the list is empty.
            foreach (KeyValuePair<string, List<RevitMEPFamilyMapping>> pair in mappings.FamilyMappings)
            {
                foreach (RevitMEPFamilyMapping mapping in pair.Value)
                {
                    int count = 0;
                    Dictionary<string, int> counts = null;
                    // Counts are looked up first by family key, then by the mapping's type name. A
                    // mapping with a null type name shows 0.
                    if (this.elementCountOfFamilies != null && this.elementCountOfFamilies.TryGetValue(pair.Key, out counts) && mapping.TypeName != null)
                        counts.TryGetValue(mapping.TypeName, out count);
                    this.familyTable.Rows.Add(pair.Key, mapping.BuiltInCategory, mapping.FamilyName, mapping.TypeName, mapping.PartsID, count, mapping);
                }
                this.familyKeys.Add(pair.Key);
            }
        }

        public List<string> GetSystemMappingKeys()
        {
            // This returns a copy, so the caller can remove these keys from the mappings without
            // touching the dialog's own list.
            return new List<string>(this.systemKeys);
        }

        public List<string> GetRouteTypeMappingKeys()
        {
            return new List<string>(this.routeTypeKeys);
        }

        public List<string> GetFamilyMappingKeys()
        {
            return new List<string>(this.familyKeys);
        }

        /// <summary>Writes the rows of the tables back as mappings (after the caller removed the old keys).</summary>
        public void GetMEPMappingsFromDataTable(RevitMEPMappings mappings)
        {
            // The mapping is replaced only when the refrigerant dialog produced a different
            // object. If the field is null, or still the object that was loaded, the caller's
            // mapping is left alone.
            if (this.refrigerantSizeMapping != null && !object.ReferenceEquals(this.refrigerantSizeMapping, mappings.RevitRefrigerantSizeMapping))
                mappings.RevitRefrigerantSizeMapping = this.refrigerantSizeMapping;
            foreach (DataRow row in this.systemTable.Rows)
            {
                // Deleted rows are skipped. Their keys are still in the key lists, so the caller
                // can remove them from the mappings, and nothing here brings them back.
                if (row.RowState == DataRowState.Deleted)
                    continue;
                RevitMEPSystemMapping mapping = new RevitMEPSystemMapping();
                mapping.BuiltInCategory = row["BuiltInCategory"] as string;
                mapping.SystemName = row["SystemName"] as string;
                // A cleared PurposeID cell holds DBNull rather than a uint, so it writes back as
                // 0.
                mapping.PurposeID = row["PurposeID"] is uint ? (uint)row["PurposeID"] : 0u;
                mappings.SystemMappings[(string)row[KeyColumn]] = mapping;
            }
            foreach (DataRow row in this.routeTypeTable.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                // The route type mapping is cloned, so the object that was loaded is never edited.
                // Only category and type name are taken from the cells; everything else comes from
                // the clone.
                RevitMEPRouteTypeMapping mapping = ((RevitMEPRouteTypeMapping)row[MappingColumn]).Clone();
                mapping.BuiltInCategory = row["BuiltInCategory"] as string;
                mapping.TypeName = row["TypeName"] as string;
                mappings.RouteTypeMappings[(string)row[KeyColumn]] = mapping;
            }
            foreach (DataRow row in this.familyTable.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                // Family mappings are not cloned. The row's own object is edited and stored, so
                // the same instance ends up in the new list.
                RevitMEPFamilyMapping mapping = (RevitMEPFamilyMapping)row[MappingColumn];
                mapping.BuiltInCategory = row["BuiltInCategory"] as string;
                mapping.FamilyName = row["FamilyName"] as string;
                mapping.TypeName = row["TypeName"] as string;
                mapping.PartsID = row["PartsID"] as string;
                string key = (string)row[KeyColumn];
                List<RevitMEPFamilyMapping> list = null;
                // Family mappings are appended, not assigned. If a key's old list was not removed
                // first, its rows are added again after the earlier entries. For example, with two
                // rows under one key and no earlier list, the key gets a new list of two.
                if (!mappings.FamilyMappings.TryGetValue(key, out list))
                {
                    list = new List<RevitMEPFamilyMapping>();
                    mappings.FamilyMappings[key] = list;
                }
                list.Add(mapping);
            }
        }
    }
}
