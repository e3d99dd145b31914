/*
 * Extends the layout tree dialog to preload check marks and to remember the user's choice in a
 * settings provider, under one key, as a comma-separated list of layout IDs. The constructor reads
 * that list, and OnShown applies it or, unless SaveOption is Selected, checks everything.
 * OnFormClosed writes the current selection back only after OK. SaveOption should be set before
 * the dialog is shown.
 */
namespace ValleLia.Commands.Drawing
{
    using ValleLia.Drawing;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// Chooses the layouts written to the estimate-link (.rmc) file: the layout tree of
    /// LayoutDownConvertDialog, titled with the file name. With SaveOption All or Current every
    /// layout offered is checked; with Selected the layouts chosen last time (kept in the
    /// drawing's settings) are checked again, and the choice is kept when the dialog closes with OK.
    /// </summary>
    public class RmcLayoutDialog : LayoutDownConvertDialog
    {
        private const string SelectLayoutsKey = "RmcExport.SelectLayouts";

        private readonly SettingsProvider settings;
        private readonly List<uint> lastLayoutIDs = new List<uint>();

        public RmcLayoutDialog(SettingsProvider settings)
        {
            this.settings = settings;
            string ids = settings != null ? settings.GetString(SelectLayoutsKey, "") : "";
            // Empty and non-numeric entries are skipped, so "3,,x,7" yields 3 and 7. A null
            // settings provider leaves the list empty.
            foreach (string id in ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                uint value;
                if (uint.TryParse(id, out value))
                {
                    this.lastLayoutIDs.Add(value);
                }
            }
        }

        /// <summary>保存対象（全て・現在・選択）です。</summary>
        public RmcExportPanel.SaveOptions SaveOption { get; set; }

        /// <summary>出力するファイル名をタイトルに表示します。</summary>
        public void SetFileName(string fileName)
        {
            // Each call appends to the current title, so two calls add the name twice.
            this.Text = this.Text + " - " + fileName;
        }

        protected override void OnShown(EventArgs e)
        {
            // The tree is located by its type among nested child controls.
            ThreeStateCheckTreeView tree = this.FindTree(this.Controls);
            if (tree != null)
            {
                foreach (TreeNode group in tree.Nodes)
                {
                    // Only the second level is visited: top nodes are treated as groups and their
                    // children as layouts.
                    foreach (TreeNode node in group.Nodes)
                    {
                        Layout layout = node.Tag as Layout;
                        bool check = this.SaveOption != RmcExportPanel.SaveOptions.Selected
                            || (layout != null && this.lastLayoutIDs.Contains(layout.ID));
                        if (check)
                        {
                            tree.SetCheckBoxState(node, CheckState.Checked);
                            // Refreshes the group's three-state box after each child is checked.
                            tree.UpdateCheckBoxOfParentNode(node);
                        }
                    }
                }
            }

            base.OnShown(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK && this.settings != null)
            {
                // Nothing is stored when the dialog closes without OK or has no settings provider.
                this.settings.set_String(SelectLayoutsKey, string.Join(",", this.GetSelectLayouts()));
            }

            base.OnFormClosed(e);
        }

        private ThreeStateCheckTreeView FindTree(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                ThreeStateCheckTreeView tree = control as ThreeStateCheckTreeView;
                if (tree == null)
                {
                    // The search is depth-first, and the first ThreeStateCheckTreeView found is
                    // returned.
                    tree = this.FindTree(control.Controls);
                }

                if (tree != null)
                {
                    return tree;
                }
            }

            return null;
        }
    }
}
