/*
 * Event data holding the DrawingPanel given at construction, exposed through a read-only property.
 */
using System;

namespace ValleLia.Drawing
{
	public class TrackerEventArgs : EventArgs
	{
		private DrawingPanel drawingPanel;

		// Constructor.
		public TrackerEventArgs(DrawingPanel drawingPanel) : base()
		{
			this.drawingPanel = drawingPanel;
		}
		public DrawingPanel DrawingPanel
		{
			get
			{
				return drawingPanel;
			}
		}
	}
}
