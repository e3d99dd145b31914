/*
 * Edits the selected row of the ribbon group grid. The kind of object in the first cell chooses
 * the dialog that opens. The chosen dialog copies its values back into the same object, and the
 * row's text cells are then refreshed. After that, the separator size column and the preview are
 * updated. Cancelling, or picking a row with nothing to edit, changes nothing.
 */
using System;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms
{
    public partial class CustomRibbonGroupDialog
    {
        /// <summary>
        /// Edits the selected row with the dialog that added it: a button without a command is a
        /// menu button, a button with one a command button, a menu item a sub-menu. Separators
        /// have nothing to edit.
        /// </summary>
        protected void EditButton_ButtonClick(object sender, EventArgs e)
        {
            // A negative index means no row is selected.
            int index = this.dataGridView.SelectedRowIndex;
            if (index < 0)
            {
                return;
            }
            DataGridViewRow row = this.dataGridView.Rows[index];
            // The cast gives null for anything that is not of that type, so at most one of button
            // and menuItem is set.
            RibbonInfo.Button button = row.Cells[0].Value as RibbonInfo.Button;
            RibbonInfo.MenuItem menuItem = row.Cells[0].Value as RibbonInfo.MenuItem;
            // The check for an empty ID must come before the plain button branch, or menu buttons
            // would open as command buttons.
            if (button != null && string.IsNullOrEmpty(button.ID))
            {
                CustomRibbonMenuButtonDialog dialog = new CustomRibbonMenuButtonDialog();
                dialog.Text = "メニューボタンの変更";
                dialog.SetValue(button);
                if (ValleLia.Application.ModalDialog.Show(dialog, "Form.CustomRibbonSettingPanel.CustomRibbonMenuButtonDialog") != DialogResult.OK)
                {
                    return;
                }
                // GetValue writes into the object that is already in the cell, so the cell itself
                // does not need to be replaced.
                dialog.GetValue(button);
            }
            else if (button != null)
            {
                CustomRibbonButtonDialog dialog = new CustomRibbonButtonDialog(this.electricMode);
                dialog.Text = "コマンドボタンの変更";
                dialog.SetValue(button);
                if (ValleLia.Application.ModalDialog.Show(dialog, "Form.CustomRibbonSettingPanel.CustomRibbonButtonDialog") != DialogResult.OK)
                {
                    return;
                }
                dialog.GetValue(button);
            }
            else if (menuItem != null)
            {
                CustomRibbonMenuItemDialog dialog = new CustomRibbonMenuItemDialog(this.electricMode);
                dialog.Text = "サブメニューの変更";
                dialog.SetValue(menuItem);
                if (ValleLia.Application.ModalDialog.Show(dialog, "Form.CustomRibbonSettingPanel.CustomRibbonMenuItemDialog") != DialogResult.OK)
                {
                    return;
                }
                dialog.GetValue(menuItem);
            }
            else
            {
                return;
            }
            // Only buttons have a size column. For a menu item, only the command text is
            // refreshed.
            if (button != null)
            {
                row.Cells[1].Value = this.GetSizeText(button.Size);
                row.Cells[2].Value = this.GetCommandText(button.ID);
            }
            else
            {
                row.Cells[2].Value = this.GetCommandText(menuItem.ID);
            }
            this.dataGridView.InvalidateRow(index);
            this.UpdateSizeColumnOfSeparator();
            this.UpdatePreview();
        }
    }
}
