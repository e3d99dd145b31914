/*
 * Keeps two toggle buttons as a pair in which at most one is checked at a time, because each Check
 * property setter clears the other button before it checks its own. A click on either button flips
 * its property. Each button's CheckedChange handler then raises a public event of its own for the
 * host. Nothing is loaded from or saved to stored parameters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
namespace ValleLia.Commands.Parts
{
	public class DesignSymbolCreateNotRotatePanel : UserControl, ICommandChildPanel
	{
		private FlatButton notRotateSelectButton;
		private FlatButton electricHiddenAreaButton;
		private Container components = null;
		public event EventHandler ElectricHideAreaButtonClicked;
		public event EventHandler NotRotateSelectButtonClicked;
		/// <summary>
		/// Setting true first unchecks notRotateSelectButton. Setting false changes only this
		/// button.
		/// </summary>
		public bool CheckElectricHideArea
		{
			get
			{
				return this.electricHiddenAreaButton.Checked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (value && this.notRotateSelectButton.Checked)
				{
					this.notRotateSelectButton.Checked = false;
				}
				this.electricHiddenAreaButton.Checked = value;
			}
		}
		public bool CheckNotRotate
		{
			get
			{
				return this.notRotateSelectButton.Checked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (value && this.electricHiddenAreaButton.Checked)
				{
					this.electricHiddenAreaButton.Checked = false;
				}
				this.notRotateSelectButton.Checked = value;
			}
		}
		public DesignSymbolCreateNotRotatePanel()
		{
			// If InitializeComponent or the font setup throws, the finally block disposes the
			// half-built control before the exception leaves the constructor.
			bool constructed = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				base.Text = "形状の登録";
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}
		protected void raise_ElectricHideAreaButtonClicked(object sender, EventArgs e)
		{
			// Copying the delegate to a local stops a handler removed between the null check and
			// the call from causing a null invocation.
			EventHandler handler = this.ElectricHideAreaButtonClicked;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
		protected void raise_NotRotateSelectButtonClicked(object sender, EventArgs e)
		{
			EventHandler handler = this.NotRotateSelectButtonClicked;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
		/// <summary>
		/// Both ICommandChildPanel hooks are empty, so neither check state is read from or written
		/// to stored parameters.
		/// </summary>
		public virtual void AcquireParameters()
		{
		}
		public virtual void UpdateParameters()
		{
		}
		private void ElectricHiddenAreaButton_ButtonClick(object sender, EventArgs e)
		{
			// The toggle goes through the property rather than the button, so checking this one
			// also clears notRotateSelectButton.
			this.CheckElectricHideArea = !this.CheckElectricHideArea;
		}
		private void NotRotateSelectButton_ButtonClick(object sender, EventArgs e)
		{
			this.CheckNotRotate = !this.CheckNotRotate;
		}
		private void ElectricHiddenAreaButton_CheckedChange(object sender, EventArgs e)
		{
			// The sender is this panel rather than the button, and the arguments are null rather
			// than an EventArgs instance, so subscribers must not use e.
			this.raise_ElectricHideAreaButtonClicked(this, null);
		}
		private void NotRotateSelectButton_CheckedChange(object sender, EventArgs e)
		{
			this.raise_NotRotateSelectButtonClicked(this, null);
		}
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (this.components != null)
					{
						this.components.Dispose();
					}
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(DesignSymbolCreateNotRotatePanel));
			this.notRotateSelectButton = new FlatButton();
			this.electricHiddenAreaButton = new FlatButton();
			base.SuspendLayout();
			this.notRotateSelectButton.BackColor = SystemColors.Control;
			componentResourceManager.ApplyResources(this.notRotateSelectButton, "notRotateSelectButton");
			this.notRotateSelectButton.FlatStyle = false;
			this.notRotateSelectButton.Name = "notRotateSelectButton";
			this.notRotateSelectButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.notRotateSelectButton.CheckedChange += new EventHandler(this.NotRotateSelectButton_CheckedChange);
			this.notRotateSelectButton.ButtonClick += new EventHandler(this.NotRotateSelectButton_ButtonClick);
			this.electricHiddenAreaButton.BackColor = SystemColors.Control;
			componentResourceManager.ApplyResources(this.electricHiddenAreaButton, "electricHiddenAreaButton");
			this.electricHiddenAreaButton.FlatStyle = false;
			this.electricHiddenAreaButton.Name = "electricHiddenAreaButton";
			this.electricHiddenAreaButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.electricHiddenAreaButton.CheckedChange += new EventHandler(this.ElectricHiddenAreaButton_CheckedChange);
			this.electricHiddenAreaButton.ButtonClick += new EventHandler(this.ElectricHiddenAreaButton_ButtonClick);
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.electricHiddenAreaButton);
			this.Controls.Add(this.notRotateSelectButton);
			this.Name = "DesignSymbolCreateNotRotatePanel";
			base.ResumeLayout(false);
		}
	}
}
