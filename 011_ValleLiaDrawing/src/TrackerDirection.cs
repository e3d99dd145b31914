/*
 * Draws a row of two arrow cells, or three with a middle cell when Both is set, centred on the
 * tracker's location and turned to follow Vector, and reports which cell the mouse pressed.
 * MouseMove asks GetIndex for the cell under the pointer and stores it in hotIndex. Draw turns
 * that index into an image name, and ShowToolTip turns it into a tooltip; MouseDown hands it to
 * Selected and clears it. Hit test and drawing share one layout: each cell is ToDevice(32) wide,
 * and the middle cell spans ToDevice(16) on either side of the centre.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ValleLia.Drawing
{
	public class TrackerDirection : Tracker	//方向ボタン(矢印子/横 Horizontal)
	{
		/// <summary>
		/// Cell under the pointer: -1 for none, 0 and 1 for the two arrows, and 2 for the middle
		/// cell, which exists only when Both is set.
		/// </summary>
		protected int hotIndex;
		public ValleLia.Math.Point Vector;
		public bool Both;
		public string ToolTipText0;
		public string ToolTipText1;
		public string ToolTipText2;
		/// <summary>
		/// When set, the next Draw moves the mouse cursor onto the tracker's centre and clears the
		/// flag, so this happens once.
		/// </summary>
		public bool FirstDrawMouseMove;

		public event TrackerDirectionEventHandler Selected;

		public TrackerDirection()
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
		/// Hit testing only runs on the panel whose layout matches this tracker; on any other panel
		/// the index falls to -1, which clears the highlight. The panel is repainted only when the
		/// cell changes.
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
		/// The index is read before hotIndex is reset, so Selected gets the pressed cell while the
		/// tooltip is hidden through the -1 path of ShowToolTip. A press with no hot cell, such as
		/// one right after MouseLeave, passes -1.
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
			Size size = GetSize(drawingPanel);
			Point location = GetLocation(drawingPanel);
			System.Drawing.PointF[] destPoints;
			double y;
			string imageName;
			int index;
			if (Both)
			{
				imageName = "TrackerDirection3";
			}
			else
			{
				imageName = "TrackerDirection2";
			}
			// The image number is the hot index plus one, so 0 names the picture with nothing
			// highlighted. For example, hotIndex 1 in the horizontal branch without Both ends as
			// TrackerDirection2H2 unless a swap below applies.
			index = this.hotIndex+1;
			
			y = -size.Height/2.0;
			// Three corners of the image around its centre: top-left, top-right and bottom-left
			// (held in middleLocal), the order Graphics.DrawImage expects for a parallelogram
			// destination.
			ValleLia.Math.Point leftLocal = new ValleLia.Math.Point(-(double)size.Width/2.0, y,0);
			
			y = -size.Height/2.0;
			ValleLia.Math.Point rightLocal = new ValleLia.Math.Point((double)size.Width/2.0, y, 0);

			y = size.Height/2.0;
			ValleLia.Math.Point middleLocal = new ValleLia.Math.Point(-(double)size.Width/2.0, y, 0);
						
			if (Vector.IsNearXY())
			{
				if (Viewport != null)
				{
					ValleLia.Math.Point normal = Viewport.Normal;
					if (!normal.IsNearXY())
					{
						imageName += "D";
					}
					else
					{
						imageName += "V";
					}
				}
				else
				{
					imageName += "V";
				}
				
				// Image numbers 1 and 2 trade places when Z is positive, matching GetIndex, which
				// also flips which side is cell 0 on the sign of Z.
				if (Vector.Z > 0)
				{
					if (index == 1)
					{
						index = 2;
					}
					else if (index==2)
					{
						index = 1;
					}
				}
			}
			else
			{
				imageName += "H";
			
				// Rotation that lays the row along Vector. When it is 90 or more, or below -90, a
				// half turn is added and cells 1 and 2 swap, so the picture is never drawn upside
				// down. For example, 120 becomes 300, the same as -60, and the highlight moves to
				// the other end.
				double angle = -Vector.AngleXY();
				if (angle >= 90 || angle < -90)
				{
					if (index == 1)
					{
						index = 2;
					}
					else if (index == 2)
					{
						index = 1;
					}
					angle = angle + 180;
				}
				
				// The corners are turned about the centre before being offset to the panel
				// location.
				leftLocal.RotateZ(angle);
				rightLocal.RotateZ(angle);
				middleLocal.RotateZ(angle);
			}
			
			imageName += index.ToString();

			Image image = Application.Images.GetOther(imageName);
			if (image != null)
			{
				destPoints = new System.Drawing.PointF[3];
				var leftPoint = new System.Drawing.PointF((float)(leftLocal.X + location.X), (float)(leftLocal.Y + location.Y));
				destPoints[0] = leftPoint;
				var rightPoint = new System.Drawing.PointF((float)(rightLocal.X + location.X), (float)(rightLocal.Y + location.Y));
				destPoints[1] = rightPoint;
				var middlePoint = new System.Drawing.PointF((float)(middleLocal.X + location.X), (float)(middleLocal.Y + location.Y));
				destPoints[2] = middlePoint;
			
				
				graphics.DrawImage(image, destPoints);
			}

			if (FirstDrawMouseMove)
			{
				FirstDrawMouseMove = false;
				// Cursor.Position takes screen coordinates, hence PointToScreen.
				Cursor.Position = drawingPanel.PointToScreen(location);
			}
		}

		/// <summary>
		/// The width holds one square cell per arrow: with ToDevice(32) returning 40, Both gives
		/// 120 by 40 and otherwise 80 by 40.
		/// </summary>
		public override Size GetSize(DrawingPanel drawingPanel)
		{
			int w = Application.DpiHelper.ToDevice(32);
			int w2 ;
			if (Both)
			{
				w2 = w * 3;
			}
			else
			{
				w2 = w * 2;
			}
			Size size;
			size = new System.Drawing.Size(w2, w);
			return size;
		}

		/// <summary>
		/// Returns the panel's whole client area rather than the size from GetSize.
		/// </summary>
		public override Rectangle GetRectangle(DrawingPanel drawingPanel)
		{
			Rectangle rectangle;
			rectangle = drawingPanel.ClientRectangle;
			
			return rectangle;
		}

		/// <summary>
		/// Shows the text for the hot cell. An empty text for that cell leaves the current tooltip
		/// as it is; only an index outside 0 to 2 hides it.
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
			else if (index == 2)
			{
				if (!String.IsNullOrEmpty(ToolTipText2))
				{
					drawingPanel.ShowToolTip(ToolTipText2);
				}
			}
			else
			{
				drawingPanel.HideToolTip();
			}
		}

		/// <summary>
		/// Left empty; hiding is done by ShowToolTip when hotIndex is -1.
		/// </summary>
		protected override void HideToolTip(DrawingPanel drawingPanel)
		{
		}

		protected virtual void OnSelected(int index)
		{
			TrackerDirectionEventArgs e = new TrackerDirectionEventArgs(index);
			if (Selected!=null) Selected(this, e);
		}

		/// <summary>
		/// Maps a panel point to a cell relative to the tracker's location. When IsNearXY is true,
		/// only the horizontal offset counts, and the sign of Vector.Z picks which side is cell 0.
		/// Otherwise the offset is rotated by AngleXY, undoing Draw's -AngleXY turn, and its local
		/// X decides. Draw's extra half turn is not undone here, because Draw swaps the image
		/// numbers instead.
		/// </summary>
		int GetIndex(DrawingPanel drawingPanel, Point mousePoint)
		{
			int index;
			double x;
			double y;
			double angle;
			
			Point location = GetLocation(drawingPanel);
			
			if (Vector.IsNearXY())
			{
				if (Both)
				{
					// Middle cell: within ToDevice(16), half a cell width, on either side of the
					// centre. Taking ToDevice(16) as 16, a point 10 px right gives 2, and 20 px
					// right gives 0 or 1 by the sign of Z.
					if (System.Math.Abs(location.X - mousePoint.X) < Application.DpiHelper.ToDevice(16))
					{
						index = 2;
					}
					else if (mousePoint.X > location.X)
					{
						if (Vector.Z>0)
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
			}
			else
			{
				angle = Vector.AngleXY();
				y = mousePoint.Y - location.Y;
				var localPoint = new ValleLia.Math.Point(mousePoint.X - (double)location.X, y, 0);
				localPoint.RotateZ(angle);
				if (Both)
				{
					// Same middle-cell test as above, made on the rotated local X.
					x = System.Math.Abs(localPoint.X);
					if (x<Application.DpiHelper.ToDevice(16))
					{
						index = 2;
						
					}
					else
					{
						if (localPoint.X>0)
						{
							index = 0;
						}
						else
						{
							index = 1;
						}
					}
				}
				else
				{
					if (localPoint.X > 0)
					{
						index = 0;
					}
					else
					{
						index = 1;
					}
				}
			}
			return index;
		}
	}
}
