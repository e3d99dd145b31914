/*
 * Carries the index and string of an item about to be selected, plus a public Cancel flag that a
 * handler can set to true.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
    public class SelectingIndexEventArgs : EventArgs 
    {
        private int index = 0;
        private string value = "";
        public bool Cancel = false;
         
        public SelectingIndexEventArgs(int index, string value)
        {
            this.index = index;
            this.value = value;
        }


        public int Index
        {
            get
            {
                return this.index;
            }            
        }
        public string Value
        {
            get
            {
                return this.value;
            }
        }


    }

}
