/*
 * A ribbon panel captioned "パネル" with five command buttons, each bound to a tool window command:
 * property, message, interference, viewport and scroll bars. The constructor builds the buttons
 * from resources, applies the default DPI font and sets the caption. If any step throws, the
 * partly built control is disposed. UpdateState asks each button to refresh itself. Painting fills
 * the client area with BackColor, and disposal releases owned components before the base class.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia
{
	/// <summary>
	/// Display コンポーネントのホームリボン上のツール ウィンドウ表示パネル
	/// </summary>
	public class RibbonViewerHomeToolWindowPanel : UserControl, ValleLia.Forms.IRibbonItemPanel
	{
		private ValleLia.Forms.Controls.CommandButton propertyButton;
		private ValleLia.Forms.Controls.CommandButton messageButton;
		private ValleLia.Forms.Controls.CommandButton interferenceButton;
		private ValleLia.Forms.Controls.CommandButton viewportButton;
		private ValleLia.Forms.Controls.CommandButton scrollBarButton;
		private System.ComponentModel.Container components;

		/// <summary>
		/// コンストラクター
		/// </summary>
		public RibbonViewerHomeToolWindowPanel()
		{
			// Stays false if InitializeComponent or font setup throws, so the finally block
			// disposes the control instead of leaving it half-built.
			bool creating = false;
			try
			{
				InitializeComponent();

				Application.DpiHelper.SetupDefaultFont(this);

				this.Text = "パネル";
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RibbonViewerHomeToolWindowPanel));
			this.propertyButton = new ValleLia.Forms.Controls.CommandButton();
			this.messageButton = new ValleLia.Forms.Controls.CommandButton();
			this.interferenceButton = new ValleLia.Forms.Controls.CommandButton();
			this.viewportButton = new ValleLia.Forms.Controls.CommandButton();
			this.scrollBarButton = new ValleLia.Forms.Controls.CommandButton();
			this.SuspendLayout();
			// 
			// propertyButton
			// 
			
			resources.ApplyResources(this.propertyButton, "propertyButton");
			this.propertyButton.Command = "Main.PropertyBar";
			this.propertyButton.Name = "propertyButton";
			this.propertyButton.ShowImage = true;
			
			
			
			// 
			// messageButton
			// 
			resources.ApplyResources(this.messageButton, "messageButton");
			this.messageButton.Command = "Main.MessageBar";
			this.messageButton.Name = "messageButton";
			this.messageButton.ShowImage = true;
			// 
			// interferenceButton
			// 
			resources.ApplyResources(this.interferenceButton, "interferenceButton");
			this.interferenceButton.Command = "Main.InterferenceBar";
			this.interferenceButton.Name = "interferenceButton";
			this.interferenceButton.ShowImage = true;
			// 
			// viewportButton
			// 
			resources.ApplyResources(this.viewportButton, "viewportButton");
			this.viewportButton.Command = "Main.ViewportBar";
			this.viewportButton.Name = "viewportButton";
			this.viewportButton.ShowImage = true;
			// 
			// scrollBarButton
			// 
			resources.ApplyResources(this.scrollBarButton, "scrollBarButton");
			this.scrollBarButton.Command = "Main.ScrollBar";
			this.scrollBarButton.Name = "scrollBarButton";
			this.scrollBarButton.ShowImage = true;
			// 
			// RibbonViewerHomeToolWindowPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.scrollBarButton);
			this.Controls.Add(this.viewportButton);
			this.Controls.Add(this.interferenceButton);
			this.Controls.Add(this.messageButton);
			this.Controls.Add(this.propertyButton);
			this.Name = "RibbonViewerHomeToolWindowPanel";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// stateChanged is not used; all five buttons are refreshed on every call.
		/// </summary>
		public virtual void UpdateState(
			[MarshalAs(UnmanagedType.U1)]
			bool stateChanged
			)
		{

			propertyButton.UpdateState();
			messageButton.UpdateState();
			interferenceButton.UpdateState();
			viewportButton.UpdateState();
			scrollBarButton.UpdateState();
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Empty so the default background erase is skipped; OnPaint fills the whole client
		/// rectangle instead.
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
			// FormDispose runs only on the disposing path, and base disposal still happens in
			// finally if it throws; the finalizer path calls only the base.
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
