/*
 * A Windows Forms user control that serves as a design dialog sub panel and holds one checkbox.
 * When the dialog loads, the checkbox shows whether the attached DesignPanel's Paint value is
 * nonzero. The other interface callbacks are empty virtual methods that subclasses can override.
 * DesignPanel has to be assigned before DialogLoad runs, or the checkbox keeps its designer
 * default.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// Summary description for SpotPartsCreateElBoardSubDesignPanel.
	/// </summary>
	public class SpotPartsCreateElBoardSubDesignPanel : UserControl, ICommandChildPanel, IDesignDialogSubPanel
	{
        private CheckBox paintCheckBox;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Public field set by the owner of this panel, and only read in DialogLoad.
        /// </summary>
        public DesignPanel DesignPanel;

		public SpotPartsCreateElBoardSubDesignPanel()
		{
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
		}
		
        /// <summary>
        /// Text, location and size come from the resource file through ApplyResources, and
        /// SuspendLayout and ResumeLayout batch the layout while this happens.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCreateElBoardSubDesignPanel));
            this.paintCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // paintCheckBox
            // 
            resources.ApplyResources(this.paintCheckBox, "paintCheckBox");
            this.paintCheckBox.Name = "paintCheckBox";
            this.paintCheckBox.UseVisualStyleBackColor = true;
            // 
            // this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.paintCheckBox);
            this.Name = "SpotPartsCreateElBoardSubDesignPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		#region ICommandChildPanel
        public virtual void AcquireParameters() { }
        public virtual void UpdateParameters() { }
		#endregion
        #region IDesignDialogSubPanel

        public virtual void DialogLoad(DesignDialog dialog)
        {
            // Any nonzero Paint counts as checked, so 0 leaves the box unchecked and 1 or 5 both
            // check it.
            if (this.DesignPanel != null) paintCheckBox.Checked = (this.DesignPanel.Paint != 0);
        }

        public virtual void DialogClosed(DesignDialog dialog) { }
        public virtual void ColorSelectedChanged(DesignDialog dialog) { }
        public virtual void WidthSelectedChanged(DesignDialog dialog) { }
        public virtual void PatternSelectedChanged(DesignDialog dialog) { }
        public virtual void SpuitedEntity(DesignPanel designPanel, Databases.DbEntity entity) { }
        public virtual void ResetButtonClicked(DesignDialog dialog) { }
        #endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

	}
}
