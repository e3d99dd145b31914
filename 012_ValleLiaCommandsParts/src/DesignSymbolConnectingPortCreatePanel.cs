/*
 * Offers three radio buttons that pick a connecting port type, exposed as PortType: pipe is 0,
 * duct is 1 and electric is 2. AcquireParameters loads that number from Application.Parameters and
 * UpdateParameters stores it there. InitContextPanel links this panel to another one. After that,
 * each radio change copies PortType to the linked panel, and only an unlinked panel raises
 * RadioChanged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using static ValleLia.Application;
using ValleLia.Commands;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// Panel for choosing the type of a connecting port.
	/// </summary>
	public class DesignSymbolConnectingPortCreatePanel : UserControl, ICommandChildPanel
	{
		private System.Windows.Forms.RadioButton radioButtonDuct;
		private System.Windows.Forms.RadioButton radioButtonPipe;
		private System.Windows.Forms.RadioButton radioButtonElectric;
		private System.ComponentModel.Container components = null;

		public DesignSymbolConnectingPortCreatePanel()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			Text = "接続口の設定";
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignSymbolConnectingPortCreatePanel));
			this.radioButtonDuct = new System.Windows.Forms.RadioButton();
			this.radioButtonPipe = new System.Windows.Forms.RadioButton();
			this.radioButtonElectric = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// radioButtonDuct
			// 
			resources.ApplyResources(this.radioButtonDuct, "radioButtonDuct");
			this.radioButtonDuct.Name = "radioButtonDuct";
			this.radioButtonDuct.TabStop = true;
			this.radioButtonDuct.UseVisualStyleBackColor = true;
			this.radioButtonDuct.CheckedChanged += new System.EventHandler(this.RadioButtonDuct_CheckedChanged);
			// 
			// radioButtonPipe
			// 
			resources.ApplyResources(this.radioButtonPipe, "radioButtonPipe");
			this.radioButtonPipe.Name = "radioButtonPipe";
			this.radioButtonPipe.TabStop = true;
			this.radioButtonPipe.UseVisualStyleBackColor = true;
			this.radioButtonPipe.CheckedChanged += new System.EventHandler(this.RadioButtonPipe_CheckedChanged);
			// 
			// radioButtonElectric
			// 
			resources.ApplyResources(this.radioButtonElectric, "radioButtonElectric");
			this.radioButtonElectric.Name = "radioButtonElectric";
			this.radioButtonElectric.TabStop = true;
			this.radioButtonElectric.UseVisualStyleBackColor = true;
			this.radioButtonElectric.CheckedChanged += new System.EventHandler(this.RadioButtonElectric_CheckedChanged);
			// 
			// DesignSymbolConnectingPortCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.radioButtonElectric);
			this.Controls.Add(this.radioButtonDuct);
			this.Controls.Add(this.radioButtonPipe);
			this.Name = "DesignSymbolConnectingPortCreatePanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		DesignSymbolConnectingPortCreatePanel contextRibbon;
		public event EventHandler RadioChanged;
      
		public bool IsPipe { get { return radioButtonPipe.Checked; } }

		public bool IsElectric { get { return radioButtonElectric.Checked; } }

		/// <summary>
		/// With no button checked the getter returns 2, and the setter treats any value other than
		/// 0 or 1 as electric, so the getter only ever returns 0, 1 or 2.
		/// </summary>
		public short PortType
		{
			get
			{
				if (radioButtonPipe.Checked)
					return 0;
				else if (radioButtonDuct.Checked)
					return 1;
				else
					return 2;
			}
			set
			{
				if (value == 0)
				{
					radioButtonPipe    .Checked = true;
					radioButtonDuct    .Checked = false;
					radioButtonElectric.Checked = false;
				}
				else if (value == 1)
				{
					radioButtonPipe    .Checked = false;
					radioButtonDuct    .Checked = true;
					radioButtonElectric.Checked = false;
				}
				else
				{
					radioButtonPipe    .Checked = false;
					radioButtonDuct    .Checked = false;
					radioButtonElectric.Checked = true;
				}
			}
		}

		public virtual void AcquireParameters()
		{
			// The value is stored as an unsigned 16-bit number with default 0, so a panel with no
			// saved setting starts on pipe.
			PortType = (short)Application.Parameters.GetUInt16("CmdPanel.Parts.DesignSymbolConnectingPortCreatePanel.PortType", (ushort)0);
		}

		public virtual void UpdateParameters()
		{
			Application.Parameters.set_UInt16("CmdPanel.Parts.DesignSymbolConnectingPortCreatePanel.PortType", (ushort)PortType);
		}
      
		public void InitContextPanel(DesignSymbolConnectingPortCreatePanel control)
		{
			// The value is copied before the link is set, so the CheckedChanged events this
			// assignment fires do not write back into the source panel.
			PortType = control.PortType;
			contextRibbon = control;
		}

		/// <summary>
		/// CheckedChanged fires for the button being cleared as well as the one being set, so one
		/// switch can run these handlers more than once. Each call reads the whole PortType rather
		/// than this button's own state.
		/// </summary>
		public void RadioButtonPipe_CheckedChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
				contextRibbon.PortType = PortType;
			else if (RadioChanged != null)
				// Raise the event.
				RadioChanged(this, null);

		}

		public void RadioButtonDuct_CheckedChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
				contextRibbon.PortType = PortType;
			else if (RadioChanged != null)
				// Raise the event.
				RadioChanged(this, null);
		}

		public void RadioButtonElectric_CheckedChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
				contextRibbon.PortType = PortType;
			else if (RadioChanged != null)
				// Raise the event.
				RadioChanged(this, null);
		}
		
	}
}
