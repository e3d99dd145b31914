/*
 * Panel holding the Closed checkbox for polyline drawing, used both as the command's main panel
 * and as a context-menu copy. A copy set up through InitContextPanel pushes its checkbox changes
 * into the main panel, whose own handler then raises PanelChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
	public class PolylineCreatePanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// If InitializeComponent or the font setup throws, the partly built control is disposed
		/// before the exception leaves the constructor.
		/// </summary>
		public PolylineCreatePanel()
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.Text = "作図方法";
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		public event EventHandler PanelChanged;

		public bool Closed
		{
			get
			{
				return this.checkBoxClosed.Checked;
			}
			set
			{
				this.checkBoxClosed.Checked = value;
			}
		}

		public void InitContextPanel(PolylineCreatePanel control)
		{
			this.Closed = control.Closed;
			this.SuspendLayout();
			this.Height = DpiHelper.ToDevice(22);
			this.ResumeLayout(false);
			this.contextRibbon = control;
		}

		/// <summary>
		/// closedBackup is static, so the Closed value saved by UpdateParameters is shared by every
		/// instance and is restored here.
		/// </summary>
		public virtual void AcquireParameters()
		{
			this.Closed = closedBackup;
		}

		public virtual void UpdateParameters()
		{
			closedBackup = this.Closed;
		}

		/// <summary>
		/// Only a panel without contextRibbon raises PanelChanged; a context copy instead sets the
		/// main panel's Closed, which runs this handler on the main panel.
		/// </summary>
		private void checkBoxClosed_CheckedChanged(object sender, EventArgs e)
		{
			if (this.contextRibbon != null)
			{
				this.contextRibbon.Closed = this.Closed;
			}
			else if (this.PanelChanged != null)
			{
				this.PanelChanged(this, null);
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolylineCreatePanel));
			this.checkBoxClosed = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxClosed
			// 
			resources.ApplyResources(this.checkBoxClosed, "checkBoxClosed");
			this.checkBoxClosed.Name = "checkBoxClosed";
			this.checkBoxClosed.UseVisualStyleBackColor = true;
			this.checkBoxClosed.CheckedChanged += new System.EventHandler(this.checkBoxClosed_CheckedChanged);
			// 
			// PolylineCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxClosed);
			this.Name = "PolylineCreatePanel";
			this.ResumeLayout(false);
		}

		private void DisposeComponents()
		{
			System.ComponentModel.Container container = this.components;
			if (container != null)
			{
				container.Dispose();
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

		private System.Windows.Forms.CheckBox checkBoxClosed;
		private System.ComponentModel.Container components = null;
		private static bool closedBackup = false;

		private PolylineCreatePanel contextRibbon;
	}
}
