/*
 * A borderless panel that hands its size, paint and mouse events to the DockingPanel given at
 * construction. Each call passes true and this control as the first two arguments. The panel skips
 * background painting and draws nothing itself, so what appears is whatever the owner paints with
 * the Graphics handed to OnPanelPaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Docking
{
	//====================================================================================================
	//【DockingHoverクラス】
	// ドッキングエリア／ドッキングホバーのUIクラス
	//----------------------------------------------------------------------------------------------------
	// [readonly variable]
	// [static variable]
	// [variable]
	// [constructor]
	//	DockingHover(DockingPanel panel)
	// [property]
	// [event]
	//	OnPaintBackground(PaintEventArgs e)
	//	OnSizeChanged(EventArgs e)
	//	OnPaint(PaintEventArgs e)
	//	OnMouseDown(MouseEventArgs e)
	//	OnMouseUp(MouseEventArgs e)
	//	OnMouseMove(MouseEventArgs e)
	//	OnMouseLeave(EventArgs e)
	//	OnMouseDoubleClick(MouseEventArgs e)
	// [delegate]
	// [method]
	// [static method]
	//====================================================================================================
	public class DockingHover : Panel
	{
		#region override - methods

		//===== constructor =====

		public DockingHover(DockingPanel panel)
		{
			// If setup throws, the half-built control is disposed before the exception is
			// rethrown.
			try
			{
				this.panel = panel;
				BorderStyle = BorderStyle.None;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		//===== event =====

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			panel.OnPanelSizeChanged(true, this);
		}


		/// <summary>
		/// Base painting runs first, then the owner draws on the same Graphics; GC.KeepAlive keeps
		/// this control reachable until the owner call returns.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			panel.OnPanelPaint(true, this, e.Graphics);
			GC.KeepAlive(this);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			panel.OnPanelMouseDown(true, this, e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			panel.OnPanelMouseUp(true, this, e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// e.Location is in this control's client coordinates, so the owner receives a point
			// relative to the hover panel, not to itself.
			Point clientPoint = e.Location;
			panel.OnPanelMouseMove(true, this, clientPoint);
			GC.KeepAlive(this);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			panel.OnPanelMouseLeave(true, this, e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			panel.OnPanelMouseDoubleClick(true, this, e);
		}

		#endregion

		#region variable

		/// <summary>
		/// Set once in the constructor and never reassigned; every event override dereferences it,
		/// so it must not be null.
		/// </summary>
		private DockingPanel panel;
		// 乗っているDockingPanel

		#endregion
	}
}
