/*
 * A ribbon panel captioned "ＣＧ" with three command buttons and one split button, each bound to a
 * command string. After InitializeComponent, the constructor turns off caption mode on the three
 * plain buttons and adds one drop-down entry to the split button. If any step throws, the partly
 * built control is disposed. UpdateState asks all four buttons to refresh themselves. Painting
 * fills the client area with BackColor, and disposal releases owned components before the base
 * class.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms;


namespace ValleLia
{
	/// <summary>
	/// RibbonDisplayShadingPanel の概要の説明です。
	/// </summary>
	public class RibbonDisplayShadingPanel : UserControl, ValleLia.Forms.IRibbonItemPanel
	{
		private ValleLia.Forms.Controls.CommandButton viewSelectButton;
		private ValleLia.Forms.Controls.CommandButton shadingButton;
		private ValleLia.Forms.Controls.CommandButton viewportButton;
		private ValleLia.Forms.Controls.CommandSplitButton viewPositionButton;
		private System.ComponentModel.Container components;

		/// <summary>
		/// コンストラクター
		/// </summary>
		public RibbonDisplayShadingPanel()
		{
			// Set to true only after every setup step succeeds; otherwise the finally block
			// disposes the control so a failed constructor leaves nothing half-built.
			bool creating = false;
			try
			{
				InitializeComponent();

				Application.DpiHelper.SetupDefaultFont(this);

				this.Text = "ＣＧ";
				// Caption mode is switched off here, after InitializeComponent, so resource
				// settings cannot override it.
				viewportButton.CaptionButtonMode = false;
				shadingButton.CaptionButtonMode = false;
				viewSelectButton.CaptionButtonMode = false;
				// Adds a single entry, bound to a document command, to the split button's
				// drop-down list; the main button keeps its own Command.
				viewPositionButton.Add("Doc.ShadingWalkMode", "", "図面のパーンでＣＧを連動");
				GC.KeepAlive(this);
				creating = true;
			}
			finally
			{
				if (!creating)
					base.Dispose(true);
			}
		}

		private void FormDispose()
		{
			if (components != null)
				components.Dispose();
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RibbonDisplayShadingPanel));
			this.viewPositionButton = new ValleLia.Forms.Controls.CommandSplitButton();
			this.viewportButton = new ValleLia.Forms.Controls.CommandButton();
			this.shadingButton = new ValleLia.Forms.Controls.CommandButton();
			this.viewSelectButton = new ValleLia.Forms.Controls.CommandButton();
			this.SuspendLayout();
			// 
			// viewPositionButton
			// 
			resources.ApplyResources(this.viewPositionButton, "viewPositionButton");
			this.viewPositionButton.Command = "Main.ShowShadingPosition";
			this.viewPositionButton.HelpTopic = null;
			this.viewPositionButton.Name = "viewPositionButton";
			this.viewPositionButton.ShowImage = true;
			
			// 
			// viewportButton
			// 
			resources.ApplyResources(this.viewportButton, "viewportButton");
			this.viewportButton.Command = "Main.ShadingForm.Viewport";
			this.viewportButton.Name = "viewportButton";
			this.viewportButton.ShowImage = true;
			
			// 
			// shadingButton
			// 
			resources.ApplyResources(this.shadingButton, "shadingButton");
			this.shadingButton.Command = "Main.ShadingForm";
			this.shadingButton.LargeImage = true;
			this.shadingButton.Name = "shadingButton";
			this.shadingButton.ShowImage = true;
			// 
			// viewSelectButton
			// 
			resources.ApplyResources(this.viewSelectButton, "viewSelectButton");
			this.viewSelectButton.Command = "Cmd.Drawing.ShadingFormOpen";
			this.viewSelectButton.Name = "viewSelectButton";
			this.viewSelectButton.ShowImage = true;
			// 
			// RibbonDisplayShadingPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.viewPositionButton);
			this.Controls.Add(this.viewportButton);
			this.Controls.Add(this.shadingButton);
			this.Controls.Add(this.viewSelectButton);
			this.Name = "RibbonDisplayShadingPanel";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// stateChanged is ignored; each call refreshes all four buttons.
		/// </summary>
		public virtual void UpdateState(
			[MarshalAs(UnmanagedType.U1)]
			bool stateChanged
			)
		{
			shadingButton.UpdateState();
			viewportButton.UpdateState();
			viewSelectButton.UpdateState();
			viewPositionButton.UpdateState();
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Empty so the default background erase is skipped; OnPaint fills the client rectangle
		/// itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, this.ClientRectangle, this.BackColor);
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// On the disposing path, FormDispose runs first and base disposal follows in finally
			// even if it throws; the finalizer path only calls the base.
			if (disposing)
			{
				try
				{
					FormDispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
