/*
 * Wraps one include-external checkbox, exposes it as IncludeExternal, and re-raises its changes as
 * IncludeExternalChanged. AcquireParameters loads the value from application parameters, and
 * UpdateParameters writes it back only while SaveParameters is true.
 */
using static ValleLia.Application;
using System;
using System.Data;
using System.Windows.Forms;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Summary description for ArchiBaseLinePrintAreaTargetPanel.
	/// </summary>
	public partial class ArchiBaseLinePrintAreaTargetPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Set true by the constructor, and a caller can set it false so that UpdateParameters
		/// leaves the stored value untouched.
		/// </summary>
		public Boolean SaveParameters;

		#region Form Variables

		private System.Windows.Forms.CheckBox includeExternalCheckBox;

		#endregion

		/// <summary>
		/// Initializes a new instance of the ArchiBaseLinePrintAreaTargetPanel class.
		/// </summary>
		public ArchiBaseLinePrintAreaTargetPanel()
		{
            // Cleared only once setup completes, so if setup throws, the base control is disposed
            // in the finally block.
            Boolean disposing = true;
            try
            {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                this.Text = "Target";

                SaveParameters = true;

                disposing = false;
            }
            finally { if (disposing) base.Dispose(true); }

		}

        #region Public Properties
        public bool IncludeExternal
        {
            get
            {
                return this.includeExternalCheckBox.Checked;
            }
            set
            {
                // A CheckBox raises CheckedChanged only when Checked actually changes, so
                // assigning a different value here also raises IncludeExternalChanged.
                this.includeExternalCheckBox.Checked = value;
            }
        }

        #endregion

        #region Events

        public event System.EventHandler IncludeExternalChanged;

        protected void OnIncludeExternalChanged(Object sender, System.EventArgs e)
        {
            {
                {
                    IncludeExternalChanged?.Invoke(sender, e);
                }
            }
        }

        #endregion

        #region ICommandReceiver Membres

        public virtual void AcquireParameters()
        {
            {
                String paramName = "Cmd.ArchiBaseLinePrintAreaTargetPanel.IncludeExternal";
                // False is passed as the default even though the designer starts the checkbox
                // checked, so loading can flip it and raise IncludeExternalChanged.
                IncludeExternal = Parameters.GetBoolean(paramName, false);
            }
        }

        public virtual void UpdateParameters()
        {
            if (this.SaveParameters)
            {
                {
                    String paramName = "Cmd.ArchiBaseLinePrintAreaTargetPanel.IncludeExternal";
                    Parameters.set_Boolean(paramName, IncludeExternal);
                }
            }
        }

        #endregion

        private void IncludeExternalCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The panel is passed as sender so that subscribers see the panel rather than the
            // inner checkbox.
            this.OnIncludeExternalChanged(this, EventArgs.Empty);
        }
    }
}
