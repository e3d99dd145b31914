/*
 * Event data carrying one object reference, set once by the constructor and read back through
 * Item.
 */
using System;

namespace ValleLia.Forms.Controls
{
    public class SelectedItemEventArgs : EventArgs
    {
        private object item;
        public SelectedItemEventArgs(object item)
        {
            this.item= item;
        }

        public object Item
        {
            get
            {
                return item;
            }
        }
    }
}
