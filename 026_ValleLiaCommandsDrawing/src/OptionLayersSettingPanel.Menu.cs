/*
 * Handles the sort and save items of the layer set menu. Sorting passes the layer sets to a sort
 * dialog and rebuilds both the set list and the name combo box in the order that dialog returns.
 * Saving asks which sets to export and where, then writes them through a section file writer. Both
 * first call UpdateLayerInfos, so the panel's pending edits go into the current set before it is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    // The sort and save items of the layer set menu, as the layout set panel has them.
    public partial class OptionLayersSettingPanel
    {
        // The last two sort keys of the general and building tabs. No column of the panel sorts
        // by such keys, so they are empty slots, which the comparison skips.
        const string TypeKey_CR = "";
        const string AttachmentKey = "";

        // Reorders the layer sets; the set chosen before stays chosen.
        private void sortSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With fewer than two sets there is nothing to reorder, so the item returns before
            // edit mode is entered.
            if (this.layerCreateItems.Items.Count < 2)
            {
                return;
            }
            if (!parentDialog.EnterEditMode())
            {
                return;
            }
            UpdateLayerInfos();
            LayerCreateItem selected = CurrentLayerCreateItem;
            List<object> list = new List<object>();
            foreach (LayerCreateItem item in this.layerCreateItems.Items)
            {
                list.Add(item);
            }
            OptionSortSetNameDialog dialog = new OptionSortSetNameDialog();
            dialog.SetItems(list);
            if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
            {
                return;
            }
            // The flag stays set through clearing, refilling and reselecting, and is cleared only
            // after SelectChangedLayerSetIndex has run.
            initializing = true;
            this.layerCreateItems.Items.Clear();
            this.comboBoxWithHeadline1.Items.Clear();
            int selectedIndex = 0;
            foreach (object o in dialog.GetItems())
            {
                LayerCreateItem item = o as LayerCreateItem;
                if (item == null)
                {
                    continue;
                }
                // Sets are compared by reference, and the chosen set's new index is the count
                // before it is added. Example: sets A, B, C with B chosen and sorted to C, B, A
                // give index 1. If the chosen set is not returned, index 0 stays.
                if (item == selected)
                {
                    selectedIndex = this.layerCreateItems.Items.Count;
                }
                this.layerCreateItems.Items.Add(item);
                this.comboBoxWithHeadline1.Items.Add(item.Name);
            }
            this.comboBoxWithHeadline1.SelectedIndex = selectedIndex;
            SelectChangedLayerSetIndex();
            initializing = false;
        }

        // Writes the chosen layer sets to a layer set file (read back by the load item).
        private void SaveSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpdateLayerInfos();
            UpdateGroupNames();
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = Application.Parameters.GetDirectory("LayersSetting.SaveFolder");
            saveFileDialog.Filter = "Layer set file (*.RebroLayerSet)|*.RebroLayerSet";
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.DefaultExt = "RebroLayerSet";
            saveFileDialog.FileName = CurrentLayerCreateItem.Name;
            saveFileDialog.Title = "Saving of layer set";

            SelectLayerSetsDialog selectDialog = new SelectLayerSetsDialog(false);
            LayerCreateItems exportItems = new LayerCreateItems();
            // The current set is pre-picked in the selection dialog, and the user's final choice
            // replaces this collection.
            exportItems.Items.Add(CurrentLayerCreateItem);
            selectDialog.LayerCreateItems = this.layerCreateItems;
            selectDialog.SelectedLayerCreateItems = exportItems;
            if (Application.ModalDialog.Show(selectDialog) != DialogResult.OK)
            {
                return;
            }
            exportItems = selectDialog.SelectedLayerCreateItems;
            if (exportItems == null || exportItems.Items.Count == 0)
            {
                return;
            }
            // The file is asked for only after the sets are chosen. Cancelling either dialog, or
            // choosing no sets, writes nothing.
            if (Application.ModalDialog.Show(saveFileDialog) != DialogResult.OK)
            {
                return;
            }
            SectionFileWriter writer = new SectionFileWriter();
            try
            {
                writer.Open(saveFileDialog.FileName, "RebroLayerSet Ver1.0");
                ExportLayerSetFile(writer, exportItems);
                // This line runs only if the export threw no exception, so a failed save leaves
                // the remembered folder unchanged.
                Application.Parameters.set_String("LayersSetting.SaveFolder", System.IO.Path.GetDirectoryName(saveFileDialog.FileName));
            }
            catch (Exception)
            {
                Application.MessageBox.ShowError("An error occurred while saving the layer set.", "Saving of layer set");
            }
            finally
            {
                // Close is called only when Open got as far as creating a stream.
                if (writer.Stream != null)
                {
                    writer.Close();
                }
            }
        }
    }
}
