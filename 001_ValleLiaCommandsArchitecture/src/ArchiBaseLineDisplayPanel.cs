/*
 * Exposes one checkbox as the IncludeExternal flag and relays its changes as
 * IncludeExternalChanged with the panel as sender. AcquireParameters loads the flag from the
 * shared Parameters store, defaulting to false when unset, which overrides the designer's checked
 * default; UpdateParameters writes it back only when SaveParameters is true.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.Architecture
{
    public partial class ArchiBaseLineDisplayPanel : UserControl, ICommandChildPanel
    {
        /// <summary>
        /// Occurs when the include-external option has changed.
        /// </summary>
        public event EventHandler IncludeExternalChanged;
        public bool SaveParameters;

        /// <summary>
        /// Gets or sets a value indicating whether external objects are
        /// included.
        /// </summary>
        public bool IncludeExternal
        {
            get
            {
                return includeExternalCheckBox.Checked;
            }
            set
            {
                // Setting Checked raises CheckedChanged only when the value differs, so
                // AcquireParameters can fire IncludeExternalChanged.
                includeExternalCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Raises the IncludeExternalChanged event.
        /// </summary>
        protected void OnIncludeExternalChanged(object sender, EventArgs e)
        {
            // Copying to a local keeps the null check and the call on the same delegate if a
            // handler unsubscribes in between.
            EventHandler handler = IncludeExternalChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public virtual void AcquireParameters()
        {
            string PARAMETER = "Cmd.ArchiBaseLineDisplayPanel.IncludeExternal";

            IncludeExternal = Parameters.GetBoolean(PARAMETER,false);
        }

        public virtual void UpdateParameters()
        {
            if (this.SaveParameters)
            {
                string PARAMETER = "Cmd.ArchiBaseLineDisplayPanel.IncludeExternal";
                Parameters.set_Boolean(PARAMETER,IncludeExternal);
            }
        }

        private void IncludeExternalCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            OnIncludeExternalChanged(this, EventArgs.Empty);
        }


    }
}
