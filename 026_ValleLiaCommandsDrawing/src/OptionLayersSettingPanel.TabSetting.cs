/*
 * Saves and restores per-tab display settings for a layer grid. Save writes sort keys, sort
 * direction and per-column visibility, order and width into a settings store, under keys built
 * from the tab number. Set captures that column state from a live grid, and Apply pushes the
 * stored lists back onto grid columns. Both read the three column lists by position, so the lists
 * must follow the grid's column order. The predicates classify a tab and filter layers by category
 * or division.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
        {
    public partial class OptionLayersSettingPanel 
    {
        #region TabSetting
        public partial class TabSetting
        {
            public void Save(int no, DataGridViewColumnCollection columns, SettingsProvider settings)
            {
                // All-external tabs share slot 9999 whatever number is passed, so they read and
                // write one common set of keys.
                if (AllExternal) no = 9999;

                // The count goes first so a reader knows how many indexed entries follow; tab 3
                // with two keys writes its SortKeysCount as 2, then SortKeys.0 and SortKeys.1.
                settings.set_Int32($"{nameof(OptionLayersSettingPanel)}.{no}.{nameof(SortKeys)}Count", (SortKeys).Count);
                for (int i = 0; i < SortKeys.Count; i++)
                    settings[$"{nameof(OptionLayersSettingPanel)}.{no}.{nameof(SortKeys)}.{i}"] = (SortKeys)[i];

                settings.set_Boolean($"{nameof(OptionLayersSettingPanel)}.{no}.{nameof(SortReverse)}", (SortReverse));

                if (columns != null)
                {
                    int i = 0;
                    foreach (DataGridViewColumn column in columns)
                    {
                        // Saved keys use the header text, while Apply looks up hidden columns by
                        // Tag when one is set.
                        var key = column.HeaderText;

                        settings.set_Boolean($"{nameof(OptionLayersSettingPanel)}.{nameof(ColumnDisplay)}{no}.{key}", (ColumnDisplay)[i]);
                        settings.set_Int32($"{nameof(OptionLayersSettingPanel)}.{nameof(ColumnDisplayIndex)}{no}.{key}", (ColumnDisplayIndex)[i]);
                        settings.SetDots($"{nameof(OptionLayersSettingPanel)}.{nameof(ColumnWidth)}{no}.{key}",(ColumnWidth)[i]);

                        // Stops once every stored entry is written, so grid columns beyond the
                        // stored lists are skipped.
                        if (++i >= ColumnDisplay.Count) break;
                    }
                }
            }

            public void Set(DataGridViewColumnCollection columns)
            {
                ColumnDisplay.Clear();
                ColumnDisplayIndex.Clear();
                ColumnWidth.Clear();

                foreach (DataGridViewColumn column in columns)
                {
                    ColumnDisplay.Add(column.Visible);
                    ColumnDisplayIndex.Add(column.DisplayIndex);
                    ColumnWidth.Add(column.Width);
                }
            }

            public void Apply(ref DataGridViewColumnCollection columns)
            {
                for (int i = 0; i < ColumnDisplay.Count; i++)
                {
                    // Stored entries past the grid's last column are ignored.
                    if (i >= columns.Count) break;

                    var key = columns[i].HeaderText;
                    // A non-empty Tag replaces the header text as the HideColumns lookup key.
                    if (columns[i].Tag != null
                         && !string.IsNullOrEmpty(columns[i].Tag.ToString()))
                        key = columns[i].Tag.ToString();

                    // Hidden columns keep their current display index and width.
                    if (HideColumns.Contains(key))
                    {
                        columns[ i ].Visible = false;
                        continue;
                    }

                    columns[i].Visible = (ColumnDisplay)[i];
                    columns[i].DisplayIndex = (ColumnDisplayIndex)[i];
                    columns[i].Width = (ColumnWidth)[i];
                }
            }

            public bool ContainsCategory(LayerInfo.LayerCategory category)
                => Categories.Contains(category);

            public bool ContainsDivision(string division)
            {
                // With no division filter, every division matches.
                if (Divisions == null || Divisions.Count == 0) return true;
                return Divisions.Contains(division);
            }

            public bool IsExternal() 
                => !string.IsNullOrEmpty(ExternalFilename);

            public bool IsGroup()
                => FolderKey == "グループ";

            public bool IsNormal()
                => !(IsExternal() || IsGroup());

            public bool IsAllExternal()
                => AllExternal;
            public void CopySortKeys( List<string> sortKeys ) 
            { 
                // Only a list of exactly four keys is copied, into the existing SortKeys slots,
                // which must already hold four entries.
                if ( sortKeys != null && sortKeys.Count== 4)
                {
                    for (int i = 0; i < 4; i++)
                        SortKeys[i] = sortKeys[i];
                }
            }
        }
        #endregion
    }
}
