/*
 * A label-based slider drawn from images. Pressing and dragging with the left mouse button maps
 * the pointer position to a value between Minimum and Maximum and stores it in BarValue, raising
 * ValueChanged when the value differs. OnPaint reads that value back to place the thumb image, and
 * the mouse overrides keep the hover and drag flags up to date so painting can pick the hover
 * images. Touch gestures are registered while the window handle exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using static ValleLia.Application;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// ImageTrackBar の概要の説明です。
	/// </summary>
	[Designer(typeof(ImageTrackBarDesigner))]
	public class ImageTrackBar : System.Windows.Forms.Label
	{
		/// <summary>
		/// isHover follows mouse enter and leave, and isDrag follows the left button. The
		/// background switches to ImageBackHover when either flag is set, but the thumb switches to
		/// ImageValHover only while dragging.
		/// </summary>
		private bool isHover = false;
		private bool isDrag = false;
		private double barValue = 0.0;

		public double Maximum;
		public double Minimum ;
		public Image ImageBack ;
		public Image ImageBackHover ;
		public Image ImageVal ;
		public Image ImageValHover ;
		/// <summary>
		/// X and Y fix the thumb on the cross axis: Y is used when horizontal and X when vertical.
		/// Width and Height give the thumb size used for drawing and for keeping it inside the
		/// control.
		/// </summary>
		public Rectangle TrackSize = new Rectangle(0,0,10,16);
		public bool IsHorizontal;
	
		public ImageTrackBar()
		{
		}

		public double BarValue
		{
			get
			{
				return this.barValue;
			}
			set
			{
				// Setting the value only stores it and repaints. It is not clamped and does not
				// raise ValueChanged; only pointer input through SetValue does.
				this.barValue = value ;
				this.Refresh() ;
			}
		}

		[Description("値の変更")]
		[Category("ImageTrackBar")]
		public event System.EventHandler ValueChanged;

		private void SetValue(Point location)
		{
			double val;
			double rate;
			if (this.IsHorizontal)
			{
				// Horizontal example: X 50 on a 200-wide bar is rate 0.25, so Minimum 0 and
				// Maximum 100 give 25.
				rate = (double)location.X / this.Size.Width;
			}
			else
			{
				// Vertical bars are inverted so the bottom edge maps to Minimum. With Height 100
				// and Y 20 the rate is 0.8, so Minimum 0 and Maximum 50 give 40.
				rate = (double)(this.Size.Height - location.Y) / this.Size.Height;
			}
			double max = this.Maximum;
			double min = this.Minimum;
			val = (max - min) * rate + min;
			// Dragging past either end gives a rate outside 0 to 1. The clamp keeps the value in
			// range, so a negative X yields Minimum.
			if (val < min) val = min;
			else if (val > max) val = max;
			if(this.BarValue != val)
			{
				this.BarValue = val;
				System.EventHandler handler = this.ValueChanged;
				if (handler != null)
				{
					handler(this,null);
				}
			}
		}
		public void ResetRefresh()
		{
			this.isDrag = false;
			this.isHover = false;
			this.Refresh();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated (e);
			// Registered once the handle exists and released in OnHandleDestroyed, so a recreated
			// handle is registered again.
			TouchWindow.RegisterGestureEvent(this,TouchWindow.GestureType.All);
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			TouchWindow.ReleaseGestureEvent(this);
			base.OnHandleDestroyed (e);
		}

		/// <summary>
		/// Left empty because OnPaint fills the whole client area with BackColor itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// 背景塗りつぶし
			Rectangle r = new Rectangle(0,0,this.Size.Width,this.Size.Height);
			Brush b = new SolidBrush(this.BackColor);
			e.Graphics.FillRectangle(b,r);
			b.Dispose();

			// バー描画位置計算
			int horPos = this.TrackSize.X ;
			int verPos = this.TrackSize.Y ;

			try
			{
				if(!this.isDrag && !this.isHover)
				{
					e.Graphics.DrawImageUnscaledAndClipped(
						this.ImageBack,
						r);
				}
				else
				{
					e.Graphics.DrawImageUnscaledAndClipped(
						this.ImageBackHover,
						r);
				}
				
				if(this.IsHorizontal)
				{
					double v = this.Minimum ;
					double ratio = ((this.BarValue - v) / (this.Maximum - v)) ;
					horPos = (int) (this.Size.Width * ratio) ;
					// Centres the thumb on the value and keeps it inside the control. With Width
					// 200, ratio 0.5 and thumb width 10 this gives 100 - 5 = 95; ratio 1 gives
					// 195, which is clamped to 190.
					horPos = horPos + (this.TrackSize.Width / -2) ;
					if(horPos < 0)
					{
						horPos = 0;
					}
					else if (horPos > this.Size.Width - this.TrackSize.Width)
					{
						horPos = this.Size.Width - this.TrackSize.Width ;
					}
				}
				else
				{
					double v = this.Minimum ;
					double ratio = ((this.BarValue - v) / (this.Maximum - v)) ;
					verPos = (int)(this.Size.Height * ratio) ;
					// Measured up from the bottom edge: Height 100, ratio 0.8 and thumb height 16
					// give 100 - 8 - 80 = 12.
					verPos = this.Size.Height - (this.TrackSize.Height / 2) - verPos ;
					if(verPos < 0)
					{
						verPos = 0;
					}
					else if (verPos > (this.Size.Height - this.TrackSize.Height))
					{
						verPos = this.Size.Height - this.TrackSize.Height ;
					}
				}

				// バー描画
				if(this.isDrag)
				{
					e.Graphics.DrawImageUnscaledAndClipped(
						this.ImageValHover,
						new Rectangle(horPos,verPos,this.TrackSize.Width,this.TrackSize.Height));
				}
				else
				{
					e.Graphics.DrawImageUnscaledAndClipped(
						this.ImageVal,
						new Rectangle(horPos,verPos,this.TrackSize.Width,this.TrackSize.Height));
				}
			}
			catch(System.Exception)
			{
				// 表示画像がなかったら白い四角を表示
				e.Graphics.DrawRectangle(SystemPens.ControlLight,r);
			}
		}

		protected override void OnMouseLeave(System.EventArgs e)
		{
			base.OnMouseLeave (e);
			this.isHover = false ;
			this.Refresh() ;
		}

		protected override void OnMouseEnter(System.EventArgs e)
		{
			base.OnMouseEnter (e);
			this.isHover = true;
			this.Refresh() ;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			if(this.isDrag)
			{
				this.SetValue(e.Location);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			if(e.Button == MouseButtons.Left)
			{
				this.isDrag = true ;
				this.SetValue(e.Location);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			if(e.Button == MouseButtons.Left)
			{
				this.isDrag = false ;
				this.Refresh();
			}
		}
	}
}
