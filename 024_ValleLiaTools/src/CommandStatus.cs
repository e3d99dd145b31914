/*
 * Holds the state a command reports for its UI: whether it exists, is enabled, checked or hidden,
 * plus a text value. Setting Enabled, Checked or Value also marks the command as existing, so a
 * handler only has to set the flags that apply. Reset returns every field except IsCheckBtn to its
 * default.
 */
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    public class CommandStatus
    {
        private bool exists;
        private bool enabled;
        private bool @checked;
        private string value;
        private bool hide;

        /// <summary>
        /// Exists and Hide are the only setters that do not imply existence; the U1 attributes
        /// marshal these bools as a single byte.
        /// </summary>
        public bool Exists
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => this.exists;
            [param: MarshalAs(UnmanagedType.U1)]
            set => this.exists = value;
        }
        public bool Enabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => this.enabled;
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.enabled = value;
                this.exists = true;
            }
        }
        public bool Checked
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => this.@checked;
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.@checked = value;
                this.exists = true;
            }
        }
        public string Value
        {
            get => this.value;
            set
            {
                this.value = value;
                this.exists = true;
            }
        }
        public bool Hide
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => this.hide;
            [param: MarshalAs(UnmanagedType.U1)]
            set => this.hide = value;
        }

        /// <summary>
        /// Call before reusing the object for another command, otherwise flags from the previous
        /// query carry over.
        /// </summary>
        /// <summary>チェックボタンとして扱うかどうか</summary>
        public bool IsCheckBtn { get; set; }

        /// <summary>
        /// Goes through the Enabled property, so it also sets Exists to true.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            this.Enabled = enabled;
        }

        /// <summary>
        /// Clears the backing fields directly rather than through the properties, so exists stays
        /// false afterwards; IsCheckBtn is not touched and keeps its value.
        /// </summary>
        public void Reset()
        {
            this.exists = false;
            this.enabled = false;
            this.@checked = false;
            this.value = null;
            this.hide = false;
        }
    }  
}
