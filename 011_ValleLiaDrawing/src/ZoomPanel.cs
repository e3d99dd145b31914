/*
 * Hosts a zoom-bar DrawingPanel that fills this control and shows a document's current layout.
 * Initialize must run before SetDrawRange, because the panel field stays null until then. The
 * control starts disabled, and disposing it also disposes the panel and clears the field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	public class ZoomPanel : UserControl
	{
		private IContainer components;

		private DrawingPanel drawingPanel;

		public DrawingPanel DrawingPanel
		{
			get
			{
				return drawingPanel;
			}
		}

		public ZoomPanel()
		{
			bool succeeded = false;
			try
			{
				InitializeComponent();
				succeeded = true;
			}
			finally
			{
				if (!succeeded)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Disposes the container and then the panel. Setting the field to null afterwards means a
		/// later dispose skips the panel.
		/// </summary>
		private void DisposeComponents()
		{
			IContainer container = components;
			if (container != null)
			{
				container.Dispose();
			}
			DrawingPanel drawingPanel = this.drawingPanel;
			if (drawingPanel != null)
			{
				drawingPanel.Dispose();
				this.drawingPanel = null;
			}
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			Enabled = false;
			Name = "ZoomPanel";
			Size = new Size(412, 300);
			ResumeLayout(false);
		}

		/// <summary>
		/// The panel takes the document's layout ID at this moment, so a later change to
		/// CurrentLayoutID does not reach it. SetChildIndex 0 moves the panel to the front of the
		/// z-order.
		/// </summary>
		public void Initialize(Document document)
		{
			DrawingPanel drawingPanel = new DrawingPanel(ValleLia.Drawing.DrawingPanel.PanelType.ZoomBar);
			this.drawingPanel = drawingPanel;
			drawingPanel.Dock = DockStyle.Fill;
			drawingPanel.Document = document;
			drawingPanel.LayoutID = document.CurrentLayoutID;
			drawingPanel.TabIndex = 0;
			Control control = this.drawingPanel;
			Controls.Add(control);
			control = this.drawingPanel;
			Controls.SetChildIndex(control, 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Scrolls to centerPoint first and then applies the zoom factor.
		/// </summary>
		public void SetDrawRange(PointF centerPoint, float zoom)
		{
			drawingPanel.Scroll(centerPoint);
			drawingPanel.Zoom(zoom);
			GC.KeepAlive(this);
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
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
