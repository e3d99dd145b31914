/*
 * A user control with two radio buttons that choose how a perpendicular is drawn, exposed as
 * ProcessType: 0 for the one-point button, 1 otherwise. The value is loaded and saved through
 * Parameters under a single key. A panel linked by InitContextPanel copies each radio change to
 * the linked panel instead of raising RadioChanged; only an unlinked panel raises the event.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
	public class PerpendicularCreatePanel: System.Windows.Forms.UserControl, ICommandChildPanel
	{
        private System.Windows.Forms.RadioButton radioButtonOnePoint;
        private System.Windows.Forms.RadioButton radioButtonTwoPoint;
        private Container components;
        /// <summary>
        /// When set, radio changes are forwarded to this panel and RadioChanged is not raised.
        /// </summary>
        private PerpendicularCreatePanel contextRibbon;

        public event EventHandler RadioChanged;
		
        public PerpendicularCreatePanel()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont((ContainerControl)this);
            Text = "作図方法";
		}
		
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PerpendicularCreatePanel));
            this.radioButtonOnePoint = new System.Windows.Forms.RadioButton();
            this.radioButtonTwoPoint = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // radioButtonOnePoint
            // 
            resources.ApplyResources(this.radioButtonOnePoint, "radioButtonOnePoint");
            this.radioButtonOnePoint.Name = "radioButtonOnePoint";
            this.radioButtonOnePoint.UseVisualStyleBackColor = true;
            this.radioButtonOnePoint.CheckedChanged += new System.EventHandler(this.radioButtonOnePoint_CheckedChanged);
            // 
            // radioButtonTwoPoint
            // 
            resources.ApplyResources(this.radioButtonTwoPoint, "radioButtonTwoPoint");
            this.radioButtonTwoPoint.Name = "radioButtonTwoPoint";
            this.radioButtonTwoPoint.UseVisualStyleBackColor = true;
            this.radioButtonTwoPoint.CheckedChanged += new System.EventHandler(this.radioButtonTwoPoint_CheckedChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonOnePoint);
            this.Controls.Add(this.radioButtonTwoPoint);
            this.Name = "PerpendicularCreatePanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot leave a null delegate.
        /// </summary>
        protected void raise_RadioChanged(object value0, EventArgs value1)
        {
            EventHandler handler = RadioChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }
		
        /// <summary>
        /// The getter returns 1 whenever the one-point button is unchecked, even if neither is
        /// checked; the setter treats any nonzero value as two-point, so setting 5 reads back as 1.
        /// </summary>
        public int ProcessType {
            get {
                if (radioButtonOnePoint.Checked) {
                    return 0;
                }
                return 1;
            }
			set {
				if (value == 0) {
					radioButtonOnePoint.Checked = true;
					radioButtonTwoPoint.Checked = false;
				} else {
					radioButtonOnePoint.Checked = false;
					radioButtonTwoPoint.Checked = true;
				}
			}
		}
		
        public virtual void AcquireParameters()
        {
            string clsName = "CmdPanel.General.PerpendicularCreatePanel.ProcessType";
            // The same key is written by UpdateParameters, so a saved choice is restored on the
            // next load.
            ProcessType = Parameters.GetInt32(clsName, 0);
        }
		
        public virtual void UpdateParameters()
        {
            string clsName = "CmdPanel.General.PerpendicularCreatePanel.ProcessType";
            Parameters.set_Int32(clsName, ProcessType);
        }

        public void InitContextPanel(PerpendicularCreatePanel control)
        {
            ProcessType = control.ProcessType;
            // ProcessType is copied before contextRibbon is set, so the CheckedChanged events this
            // triggers raise RadioChanged instead of writing back to control.
            contextRibbon = control;
        }

        /// <summary>
        /// Checking one radio unchecks the other, so a single click runs both handlers; each reads
        /// ProcessType, which may already reflect the new button.
        /// </summary>
        private void radioButtonOnePoint_CheckedChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
            {
                contextRibbon.ProcessType = ProcessType;
            }
            else
            {
                raise_RadioChanged(this, e);
            }
        }

        private void radioButtonTwoPoint_CheckedChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
            {
                contextRibbon.ProcessType = ProcessType;
            }
            else
            {
                raise_RadioChanged(this, e);
            }
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
	}
}
