/*
 * A text property cell whose edit button, whatever its number, passes the cell's Command to the
 * main form's OnCommand.
 */
using ValleLia.Forms.Controls;

namespace ValleLia.Commands
{
    public class PropertyDataGridViewSharedViewportNamesPropertyCell : PropertyDataGridViewTextValueCell
    {
        public override void StartEditValue(int buttonNo)
        {
            var command = Command;
            Application.MainForm.OnCommand(command);
        }
    }
}
