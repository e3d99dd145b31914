/*
 * Event data carrying one string, stored by the constructor without checks, so the read-only Value
 * may be null.
 */
using System;

namespace ValleLia.Forms.Controls
{
    public class SelectedValueEventArgs : EventArgs
    {
        private string value;
        public SelectedValueEventArgs(string value)
        {
            this.value= value;
        }

        public string Value
        {
            get
            {
                return value;
            }
        }
    }
}
