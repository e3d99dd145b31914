/*
 * Draws two arrow images, one pointing each way, at the ends of a segment of the given Length that
 * is centred on the tracker's Point and lies along Vector. Selected reports which arrow was
 * pressed. LocationS and LocationE compute the end points in paper coordinates, and Draw clips and
 * paints each end on its own. MouseMove keeps hotIndex, the arrow under the pointer, which decides
 * which image goes to which end and which tooltip shows. MouseDown passes the stored index to
 * Selected and resets it to -1.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Event data holding the arrow index: 0 or 1, or -1 when nothing was hot at the press.
	/// </summary>
	public class TrackerDirection2EventArgs : EventArgs
	{
		public int Index;

		public TrackerDirection2EventArgs(int index)
		{
			this.Index = index;
		}
	}


	public class TrackerDirection2 : Tracker	//方向ボタン(矢印子/横 Horizontal)
	{
		protected int hotIndex;
		
		/// <summary>
		/// Direction of the segment; with a viewport it is converted with VectorToModel before use.
		/// </summary>
		public ValleLia.Math.Point Vector;
		/// <summary>
		/// Full distance between the two ends; each end sits Length / 2 from Point.
		/// </summary>
		public double Length;
		public string ToolTipText0;
		public string ToolTipText1;
		public bool FirstDrawMouseMove;

		public event TrackerDirection2EventHandler Selected;

		public TrackerDirection2()
		{
			EnabledHiddenBySpaceKey = false;
			hotIndex = -1;
		}

		public override bool FullSize
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// Start end: Point minus half of Vector * Length, so Point (10, 0), Vector (1, 0) and
		/// Length 4 give (8, 0). With a viewport, the vector is first turned into model space and
		/// the result mapped to paper; without one, the model point is returned directly.
		/// </summary>
		public System.Drawing.PointF LocationS
		{
			get
			{
				Viewport viewport;
	
				ValleLia.Math.Point location;
				
				viewport = Viewport;
				if (viewport != null)
				{
					var modelVector = viewport.VectorToModel(Vector);
					location = (modelVector*Length)/2.0;
					var modelPoint = Point - location;
					var paperPoint = this.Viewport.PointToPaper(modelPoint);
					return paperPoint.op_Implicit();
				}
				else
				{
					location = (Vector * Length) / 2.0;
					var modelPoint = Point - location;
					return modelPoint.op_Implicit();
				}
			}
		}
		
		/// <summary>
		/// Mirror of LocationS: Point plus half the scaled vector, which gives (12, 0) in the same
		/// example.
		/// </summary>
		public System.Drawing.PointF LocationE
		{
			get
			{
				Viewport viewport;
	
				ValleLia.Math.Point location;
				
				viewport = Viewport;
				if (viewport != null)
				{
					var modelVector = viewport.VectorToModel(Vector);
					location = (modelVector*Length)/2.0;
					var modelPoint = Point + location;
					var paperPoint = this.Viewport.PointToPaper(modelPoint);
					return paperPoint.op_Implicit();
				}
				else
				{
					location = (Vector * Length) / 2.0;
					var modelPoint = Point + location;
					return modelPoint.op_Implicit();
				}
			}
		}

		/// <summary>
		/// The hot arrow is only computed on the panel with this layout; elsewhere it drops to -1.
		/// The panel is repainted only when the value changes.
		/// </summary>
		public override void MouseMove(DrawingPanel drawingPanel, System.Drawing.Point mousePoint)
		{
			int index = -1;
			if (drawingPanel.LayoutID==LayoutID)
			{
				index = GetIndex(drawingPanel, mousePoint);
			}
			if (index != hotIndex)
			{
				hotIndex = index;
				drawingPanel.Invalidate();
			}
			ShowToolTip(drawingPanel);
		}

		/// <summary>
		/// Reads hotIndex before clearing it, so Selected gets the pressed arrow while the tooltip
		/// is hidden by the -1 path.
		/// </summary>
		public override void MouseDown(DrawingPanel drawingPanel, System.Drawing.Point mousePoint)
		{
			int index = hotIndex;
			hotIndex = -1;
			ShowToolTip(drawingPanel);
			OnSelected(index);
		}

		public override void MouseUp(DrawingPanel drawingPanel, System.Drawing.Point mousePoint)
		{
		}

		public override void MouseEnter(DrawingPanel drawingPanel)
		{
		}

		/// <summary>
		/// Clears the hot arrow once, hiding the tooltip and repainting; nothing happens if no
		/// arrow was hot.
		/// </summary>
		public override void MouseLeave(DrawingPanel drawingPanel)
		{
			if (hotIndex != -1)
			{
				hotIndex = -1;
				ShowToolTip(drawingPanel);
				drawingPanel.Invalidate();
			}
		}

		public override void Draw(DrawingPanel drawingPanel, Graphics graphics)
		{
			if (drawingPanel.LayoutID == 0)
			{
				return;
			}
			if (drawingPanel.LayoutID!=LayoutID)
			{
				return;
			}
			if (!this.Visible)
			{
				return;
			}
			
			// Without a viewport nothing is clipped, so both ends count as visible.
			bool startVisible = this.Viewport == null;
			bool endVisible = this.Viewport == null;
			// Each end is clipped by the viewport on its own; drawing stops only if both ends are
			// outside. Without a viewport both flags are true, so both arrows are drawn.
			if (this.Viewport!=null)
			{
				if (this.Viewport.ContainsClipRange(LocationS))
				{
					startVisible = true;
				}
				if (this.Viewport.ContainsClipRange(LocationE))
				{
					endVisible = true;
				}
				if (!startVisible && !endVisible)
				{
					return;
				}
			}
			
			// Both ends in panel pixel coordinates; each arrow image is centred on its end.
			Point pointS = drawingPanel.PointToWindow(LocationS);
			Point pointE = drawingPanel.PointToWindow(LocationE);
			
			Size size = GetSize(drawingPanel);
			Point location = GetLocation(drawingPanel);
			System.Drawing.PointF[] destPoints0;
			System.Drawing.PointF[] destPoints1;
			double y;
			string imageName0 = "TrackerDirection0";
			string imageName1 = "TrackerDirection1";
			// With arrow 1 hot, the two images trade ends. With 0 or -1, the start shows
			// TrackerDirection0 and the end shows TrackerDirection1.
			if (hotIndex==1)
			{
				string s;
				s = imageName0;
				imageName0 = imageName1;
				imageName1 = s;
			}
			
			// Corners of one arrow image about its centre: top-left, top-right and bottom-left
			// (middleLocal), the three points Graphics.DrawImage takes.
			y = -size.Height/2.0;
			ValleLia.Math.Point leftLocal = new ValleLia.Math.Point(-(double)size.Width/2.0, y,0);
			
			y = -size.Height/2.0;
			ValleLia.Math.Point rightLocal = new ValleLia.Math.Point((double)size.Width/2.0, y, 0);

			y = size.Height/2.0;
			ValleLia.Math.Point middleLocal = new ValleLia.Math.Point(-(double)size.Width/2.0, y, 0);
			
			
			// When IsNearXY is true the arrows stay unrotated; otherwise they turn by -AngleXY
			// plus a half turn.
			double angle = 0;
			if (!Vector.IsNearXY())
			{
				angle = -Vector.AngleXY()+180;
			}
				
			leftLocal.RotateZ(angle);
			rightLocal.RotateZ(angle);
			middleLocal.RotateZ(angle);
			if (startVisible)
			{
				Image image = Application.Images.GetOther(imageName0);
				if (image != null)
				{
					System.Drawing.PointF leftPoint = new System.Drawing.PointF((float)(leftLocal.X + pointS.X), (float)(leftLocal.Y + pointS.Y));
					destPoints0 = new System.Drawing.PointF[3];
					destPoints0[0] = leftPoint;
					System.Drawing.PointF rightPoint = new System.Drawing.PointF((float)(rightLocal.X + pointS.X), (float)(rightLocal.Y + pointS.Y));
					destPoints0[1] = rightPoint;
					System.Drawing.PointF middlePoint = new System.Drawing.PointF((float)(middleLocal.X + pointS.X), (float)(middleLocal.Y + pointS.Y));
					destPoints0[2] = middlePoint;
			
					graphics.DrawImage(image, destPoints0);
				}
			}

			{
				// A further half turn makes the end arrow face the opposite way from the start
				// arrow. RotateZ changes the points in place, so this must come after the start
				// arrow is drawn.
				leftLocal.RotateZ(180);
				rightLocal.RotateZ(180);
				middleLocal.RotateZ(180);
			}
			
			if (endVisible)
			{
				Image image = Application.Images.GetOther(imageName1);
				if (image != null)
				{
					var leftPoint = new System.Drawing.PointF((float)(leftLocal.X + pointE.X), (float)(leftLocal.Y + pointE.Y));
					destPoints1 = new System.Drawing.PointF[3];
					destPoints1[0] = leftPoint;
					var rightPoint = new System.Drawing.PointF((float)(rightLocal.X + pointE.X), (float)(rightLocal.Y + pointE.Y));
					destPoints1[1] = rightPoint;
					var middlePoint = new System.Drawing.PointF((float)(middleLocal.X + pointE.X), (float)(middleLocal.Y + pointE.Y));
					destPoints1[2] = middlePoint;

			
					graphics.DrawImage(image, destPoints1);
				}
			}

			if (FirstDrawMouseMove)
			{
				FirstDrawMouseMove = false;
				// Cursor.Position takes screen coordinates. The cursor goes to GetLocation once,
				// after which the flag stays cleared.
				Cursor.Position = drawingPanel.PointToScreen(location);
			}
		}

		/// <summary>
		/// One square cell of ToDevice(32) per side; Draw uses it to size each arrow.
		/// </summary>
		public override Size GetSize(DrawingPanel drawingPanel)
		{
			Size size;
			int w = Application.DpiHelper.ToDevice(32);
			size = new System.Drawing.Size(w, w);
			return size;
		}

		/// <summary>
		/// The whole client area, not the size of one arrow.
		/// </summary>
		public override Rectangle GetRectangle(DrawingPanel drawingPanel)
		{
			Rectangle rectangle;
			rectangle = drawingPanel.ClientRectangle;
			
			return rectangle;
		}

		/// <summary>
		/// An empty text for the hot arrow leaves the current tooltip in place; only an index other
		/// than 0 or 1 hides it.
		/// </summary>
		protected override void ShowToolTip(DrawingPanel drawingPanel)
		{
			int index = hotIndex;
			if (index == 0)
			{
				if (!String.IsNullOrEmpty(ToolTipText0))
				{
					drawingPanel.ShowToolTip(ToolTipText0);
				}
			}
			else if (index == 1)
			{
				if (!String.IsNullOrEmpty(ToolTipText1))
				{
					drawingPanel.ShowToolTip(ToolTipText1);
				}
			}
			else
			{
				drawingPanel.HideToolTip();
			}
		}

		protected override void HideToolTip(DrawingPanel drawingPanel)
		{
		}

		protected virtual void OnSelected(int index)
		{
			TrackerDirection2EventArgs e = new TrackerDirection2EventArgs(index);
			if (Selected!=null) Selected(this, e);
		}

		/// <summary>
		/// Splits the panel at GetLocation, not at either end. When IsNearXY is true, the pointer's
		/// side and the sign of Vector.Z choose the arrow. Otherwise the offset is rotated by
		/// AngleXY into the vector's frame and the sign of its local X decides, so a point exactly
		/// on the dividing line gives 1.
		/// </summary>
		int GetIndex(DrawingPanel drawingPanel, Point mousePoint)
		{
			int index;
			double y;
			double angle;
			
			Point location = GetLocation(drawingPanel);
			
			if (Vector.IsNearXY())
			{
				if (mousePoint.X > location.X)
				{
					if (Vector.Z > 0)
					{
						index = 0;
					}
					else
					{
						index = 1;
					}
				}
				else
				{
					if (Vector.Z>0)
					{
						index = 1;
					}
					else
					{
						index = 0;
					}
				}
			}
			else
			{
				angle = Vector.AngleXY();
				y = mousePoint.Y - location.Y;
				var localPoint = new ValleLia.Math.Point(mousePoint.X - (double)location.X, y, 0);
				localPoint.RotateZ(angle);
				if (localPoint.X > 0)
				{
					index = 0;
				}
				else
				{
					index = 1;
				}
			}
			return index;
		}
	}
}
