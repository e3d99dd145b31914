/*
 * Builds a fixed-layout settings form on IfcSettingsForm with eight option check boxes, a DWG
 * button and two checked lists, one for storeys and one for layers. LoadSettings must run first,
 * because it keeps the ImportSettings object that SaveSettings and GetExternalSettings later read
 * and write. As a result, those two act on the same instance the caller passed in. LoadSettings
 * copies the flags into the boxes and fills the lists from the SortFloor keys and the distinct
 * layer names of SortEntity. SaveSettings writes the boxes and checks back, then recomputes each
 * entity's selection flags from the check dictionaries, and GetExternalSettings flattens the
 * settings into a SettingsProvider.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using ValleLia.Tools;

using Point = System.Drawing.Point;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// The settings of an IFC import: what is read (layers, layouts, grid lines, systems,
    /// openings, the DWG overlay), how the site is placed, and which storeys and layers of the
    /// file come in. SaveSettings marks the file's elements on an unchecked storey or layer as
    /// not selected; GetExternalSettings gives the settings as an external reference keeps them
    /// (the keys Import.LoadImportSettingsExternal reads).
    /// </summary>
    public class ImportSettingsDialog : IfcSettingsForm
    {
        private readonly Command command;
        /// <summary>
        /// Set by LoadSettings. SaveSettings and GetExternalSettings dereference it, so either one
        /// needs LoadSettings to have run before it.
        /// </summary>
        private ImportSettings importSettings;
        private readonly CheckBox checkLoadLayer;
        private readonly CheckBox checkCreateLayout;
        private readonly CheckBox checkLoadBaseLine;
        private readonly CheckBox checkLoadSystem;
        private readonly CheckBox checkSiteMoveXY;
        private readonly CheckBox checkSiteMoveZAngle;
        private readonly CheckBox checkLoadOpening;
        private readonly CheckBox checkLoadDWG;
        private readonly Button buttonDWG;
        private readonly CheckedListBox listFloors;
        private readonly CheckedListBox listLayers;

        /// <summary>Raised by the DWG settings button.</summary>
        public event EventHandler DWGSetting_ButtonClick;

        /// <summary>
        /// Passes 520 and 420 to the base constructor and places every control at an absolute
        /// position in two columns, x 12 and x 260, with option rows 24 apart. The DWG button
        /// starts disabled until EnableLoadDWG turns it on.
        /// </summary>
        public ImportSettingsDialog(Command command)
            : base(520, 420)
        {
            this.command = command;
            this.Text = "IFC読み込み";
            this.checkLoadLayer = AddCheckBox("レイヤを読み込む", 12, 12);
            this.checkCreateLayout = AddCheckBox("レイアウトを作成する", 260, 12);
            this.checkLoadBaseLine = AddCheckBox("通り芯を読み込む", 12, 36);
            this.checkLoadSystem = AddCheckBox("システムを読み込む", 260, 36);
            this.checkSiteMoveXY = AddCheckBox("敷地の位置に移動する", 12, 60);
            this.checkSiteMoveZAngle = AddCheckBox("敷地の向きに回転する", 260, 60);
            this.checkLoadOpening = AddCheckBox("開口を読み込む", 12, 84);
            this.checkLoadDWG = AddCheckBox("DWGを読み込む", 260, 84);
            this.buttonDWG = new Button { Text = "DWG設定...", Location = new Point(400, 82), Enabled = false };
            // The click is raised again as DWGSetting_ButtonClick with the dialog as sender, so
            // handlers never see the button. With no subscriber, the null-conditional call does
            // nothing.
            this.buttonDWG.Click += (s, e) => this.DWGSetting_ButtonClick?.Invoke(this, e);
            this.Controls.Add(this.buttonDWG);
            this.Controls.Add(new Label { Text = "フロア", Location = new Point(12, 116), AutoSize = true });
            // CheckOnClick makes a single click toggle the check instead of first only selecting
            // the row; the layer list below is set up the same way.
            this.listFloors = new CheckedListBox { Location = new Point(12, 134), Size = new System.Drawing.Size(240, 230), CheckOnClick = true };
            this.Controls.Add(new Label { Text = "レイヤ", Location = new Point(268, 116), AutoSize = true });
            this.listLayers = new CheckedListBox { Location = new Point(268, 134), Size = new System.Drawing.Size(240, 230), CheckOnClick = true };
            this.Controls.Add(this.listFloors);
            this.Controls.Add(this.listLayers);
        }

        /// <summary>
        /// Creates an auto-sized check box at the given point and adds it to the form. It returns
        /// the box so the constructor can keep it in a readonly field.
        /// </summary>
        private CheckBox AddCheckBox(string text, int x, int y)
        {
            CheckBox checkBox = new CheckBox { Text = text, Location = new Point(x, y), AutoSize = true };
            this.Controls.Add(checkBox);
            return checkBox;
        }

        /// <summary>The DWG overlay can be set (the file came with construction equipment data).</summary>
        public bool EnableLoadDWG
        {
            // The getter reads only the button. The setter always enables or disables the button
            // and the check box together, so through this property the two stay in step.
            get { return this.buttonDWG.Enabled; }
            set { this.buttonDWG.Enabled = value; this.checkLoadDWG.Enabled = value; }
        }

        /// <summary>
        /// Shows the settings and the file's storeys and layers, each checked as the settings'
        /// tree checks say (checked when they say nothing). addSortItem: the storeys and layers
        /// were listed before, so only the checks are read again.
        /// </summary>
        public void LoadSettings(ImportSettings settings, bool addSortItem)
        {
            this.importSettings = settings;
            this.checkLoadLayer.Checked = settings.FlagLoadLayer;
            this.checkCreateLayout.Checked = settings.FlagCreateLayout;
            this.checkLoadBaseLine.Checked = settings.FlagLoadBaseLine;
            this.checkLoadSystem.Checked = settings.FlagLoadSystem;
            this.checkSiteMoveXY.Checked = settings.FlagSiteMoveXY;
            this.checkSiteMoveZAngle.Checked = settings.FlagSiteMoveZAngle;
            this.checkLoadOpening.Checked = settings.FlugLoadArchitectureOpening;
            this.checkLoadDWG.Checked = settings.FlagLoadDWG;
            // Both lists are rebuilt on every call, so items from an earlier file do not remain.
            this.listFloors.Items.Clear();
            this.listLayers.Items.Clear();
            // Layer names come from the entities themselves, in first-seen order, and null names
            // are skipped. The Contains test keeps each name once: entities on A, B, A give the
            // list A, B.
            List<string> layers = new List<string>();
            foreach (SortItem item in settings.SortEntity.Values)
            {
                if (item.LayerName != null && !layers.Contains(item.LayerName))
                {
                    layers.Add(item.LayerName);
                }
            }
            foreach (string floor in settings.SortFloor.Keys)
            {
                bool check;
                // An item is checked when the dictionary has no entry for it or its entry is true.
                // With no entry, TryGetValue returns false and the negation makes the result true.
                // With an entry of false, both sides are false and the item shows unchecked.
                this.listFloors.Items.Add(floor, !settings.TreeViewFloorCheckDic.TryGetValue(floor, out check) || check);
            }
            foreach (string layer in layers)
            {
                bool check;
                this.listLayers.Items.Add(layer, !settings.TreeViewLayerCheckDic.TryGetValue(layer, out check) || check);
            }
        }

        /// <summary>Takes the dialog into the settings and marks the elements of unchecked storeys and layers.</summary>
        public void SaveSettings()
        {
            ImportSettings settings = this.importSettings;
            settings.FlagLoadLayer = this.checkLoadLayer.Checked;
            settings.FlagCreateLayout = this.checkCreateLayout.Checked;
            settings.FlagLoadBaseLine = this.checkLoadBaseLine.Checked;
            settings.FlagLoadSystem = this.checkLoadSystem.Checked;
            settings.FlagSiteMoveXY = this.checkSiteMoveXY.Checked;
            settings.FlagSiteMoveZAngle = this.checkSiteMoveZAngle.Checked;
            settings.FlugLoadArchitectureOpening = this.checkLoadOpening.Checked;
            settings.FlagLoadDWG = this.checkLoadDWG.Checked;
            // Every listed storey and layer gets an entry, overwriting any earlier one. Names that
            // are not in the lists keep whatever entry they already had.
            for (int i = 0; i < this.listFloors.Items.Count; i++)
            {
                settings.TreeViewFloorCheckDic[(string)this.listFloors.Items[i]] = this.listFloors.GetItemChecked(i);
            }
            for (int i = 0; i < this.listLayers.Items.Count; i++)
            {
                settings.TreeViewLayerCheckDic[(string)this.listLayers.Items[i]] = this.listLayers.GetItemChecked(i);
            }
            // Selection is derived after both dictionaries are updated, so it reflects the new
            // checks. A null floor or layer name is looked up as the empty string, and it counts
            // as selected unless the dictionary holds an entry for "". SelEntity is reset to true
            // for every entity, so here only the floor and layer checks filter.
            foreach (SortItem item in settings.SortEntity.Values)
            {
                bool check;
                item.SelFloor = !settings.TreeViewFloorCheckDic.TryGetValue(item.FloorName ?? "", out check) || check;
                item.SelLayer = !settings.TreeViewLayerCheckDic.TryGetValue(item.LayerName ?? "", out check) || check;
                item.SelEntity = true;
            }
        }

        /// <summary>The settings as an external reference keeps them.</summary>
        public SettingsProvider GetExternalSettings()
        {
            // Reads the values held in the settings object, not the controls, so the dialog's
            // current state is included only after SaveSettings has run.
            ImportSettings settings = this.importSettings;
            SettingsProvider external = new SettingsProvider();
            // SiteMoveXY and SiteMoveZAngle are kept negated, as LoadImportSettings reads them.
            external.set_Boolean("SiteMoveXY", !settings.FlagSiteMoveXY);
            external.set_Boolean("SiteMoveZAngle", !settings.FlagSiteMoveZAngle);
            external.set_Boolean("LoadLayer", settings.FlagLoadLayer);
            external.set_Boolean("FlagLoadSystem", settings.FlagLoadSystem);
            external.set_Boolean("FlugLoadArchitectureOpening", settings.FlugLoadArchitectureOpening);
            // The base point is stored as three separate double keys, one per coordinate.
            external.set_Double("BasePointX", settings.BasePoint.X);
            external.set_Double("BasePointY", settings.BasePoint.Y);
            external.set_Double("BasePointZ", settings.BasePoint.Z);
            // Each check dictionary becomes one string. The class and paint dictionaries go out as
            // they are, since this dialog does not edit them.
            external.set_String("TreeViewClass", JoinChecks(settings.TreeViewClassCheckDic));
            external.set_String("TreeViewLayer", JoinChecks(settings.TreeViewLayerCheckDic));
            external.set_String("TreeViewFloor", JoinChecks(settings.TreeViewFloorCheckDic));
            external.set_String("TreeViewPaint", JoinChecks(settings.TreeViewPaintCheckDic));
            return external;
        }

        /// <summary>"name|True|name|False", as LoadImportSettingsExternal splits it.</summary>
        private static string JoinChecks(Dictionary<string, bool> checks)
        {
            // Worked example: entries {A: true, B: false} give "A|True|B|False", and an empty
            // dictionary gives an empty string. Pairs follow the dictionary's enumeration order.
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, bool> pair in checks)
            {
                // The bar goes before every pair except the first, so the text has no leading or
                // trailing bar.
                if (text.Length > 0)
                {
                    text.Append('|');
                }
                text.Append(pair.Key).Append('|').Append(pair.Value ? "True" : "False");
            }
            return text.ToString();
        }
    }
}
