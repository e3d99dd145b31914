/*
 * Event data carrying one integer index, set by the constructor and exposed read-only through
 * Index.
 */
using System;

namespace ValleLia.Forms.Controls
{
    public class SelectedIndexEventArgs : EventArgs
    {
        private int index;
        public SelectedIndexEventArgs(int index)
        {
            this.index= index;
        }

        public int Index
        {
            get
            {
                return index;
            }
        }
    }
}
