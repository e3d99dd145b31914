/*
 * Exposes one check box as a boolean option and stores it in the application parameter store under
 * a fixed key: AcquireParameters loads the box from the store, defaulting to false, and
 * UpdateParameters writes the box's current state back.
 */
using System.Windows.Forms;

namespace ValleLia.Commands.Architecture
{
	public class TerritoryDivideDebugPanel : UserControl, ICommandChildPanel
	{
		public TerritoryDivideDebugPanel() : base()
		{
			InitializeComponent();
			// This is assigned after InitializeComponent, so it replaces any caption the resource
			// step gave the control.
			Text = "デバッグ";
		}

		// Dispose implementation by generator
		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary> 
		private System.ComponentModel.Container components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary> 
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary> 
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TerritoryDivideDebugPanel));
			this.territoryLineCreateCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// territoryLineCreateCheckBox
			// 
			resources.ApplyResources(this.territoryLineCreateCheckBox, "territoryLineCreateCheckBox");
			this.territoryLineCreateCheckBox.Name = "territoryLineCreateCheckBox";
			this.territoryLineCreateCheckBox.UseVisualStyleBackColor = true;
			// 
			// TerritoryDivideDebugPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.territoryLineCreateCheckBox);
			this.Name = "TerritoryDivideDebugPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private CheckBox territoryLineCreateCheckBox;

        /// <summary>
        /// Reads and writes the check box directly, so the option always matches what the box
        /// shows.
        /// </summary>
        public bool TerritoryLineCreate
        {
            get { return territoryLineCreateCheckBox.Checked; }
            set { territoryLineCreateCheckBox.Checked = value; }
        }

		public virtual void AcquireParameters()
		{
			// This key must stay identical to the one in UpdateParameters, or a saved value would
			// never be read back.
			string paraName = "CmdPanel.Architecture.TerritoryDivideDebugPanel.TerritoryLineCreate";
			TerritoryLineCreate = ValleLia.Application.Parameters.GetBoolean(paraName, false);
		}

		public virtual void UpdateParameters()
		{
			string paraName = "CmdPanel.Architecture.TerritoryDivideDebugPanel.TerritoryLineCreate";
			ValleLia.Application.Parameters.set_Boolean(paraName, TerritoryLineCreate);
		}
    }
}
