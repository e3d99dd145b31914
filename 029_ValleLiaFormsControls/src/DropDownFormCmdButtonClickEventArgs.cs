/*
 * Event data that carries the CommandItem behind a clicked drop-down command button, exposed
 * read-only through CmdItem.
 */
using System;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ドロップダウンメニューのクリックイベントのデータ
    /// </summary>
    public class DropDownFormCmdButtonClickEventArgs : EventArgs
    {
        private CommandItem item;
        public DropDownFormCmdButtonClickEventArgs(CommandItem item)
        {
            this.item = item;
        }

        public CommandItem CmdItem { get { return this.item; } }
    }
}
