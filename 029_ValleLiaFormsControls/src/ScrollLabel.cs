/*
 * A label that, while the mouse is over it, scrolls text wider than its client area to the left so
 * the hidden end comes into view, and snaps back when the mouse leaves. A 10 ms timer started on
 * mouse enter advances offset, and OnPaint draws the text shifted left by that offset. The timer
 * stops itself once the measured text width fits within the client width plus offset. The designer
 * hides AutoSize and the image properties from the property grid.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;

using ValleLia.Tools;
using SystemColors = System.Drawing.SystemColors;


namespace ValleLia.Forms.Controls
{

	public class ScrollLabelDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(System.Collections.IDictionary Properties)
		{
			base.PostFilterProperties(Properties);

			Properties.Remove("AutoSize");
			Properties.Remove("Image");
			Properties.Remove("ImageKey");
			Properties.Remove("ImageIndex");
			Properties.Remove("ImageList");
			Properties.Remove("ImageAlign");
			
		}
	}


	/// <summary> 自動でスクロールするラベルコントロールです。</summary>
	[Designer(typeof(ScrollLabelDesigner))]
	public class ScrollLabel : Label, IHelpTopic
	{

		private Timer timer;
		private string helpTopic;
		private int offset; 

		public ScrollLabel()
			: base()
		{
			try
			{
				helpTopic = "";

				this.timer = new Timer();

				timer.Interval = 10;
				
				timer.Tick += new EventHandler( Scroll);

			}
			catch
			{
				this.Dispose(true);
				throw;
			}
		}

		#region "IHelpTopicの実装"

		public virtual string GetHelpTopic()
		{
			return helpTopic;
		}

		#endregion


		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);

			timer.Start();
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);

			timer.Stop();

			this.offset = 0;

			this.Refresh();
		}

		/// <summary>
		/// Left empty because OnPaint fills the whole client area with BackColor itself.
		/// </summary>
		protected override void  OnPaintBackground(PaintEventArgs e)
		{

		}
		protected override void OnPaint(PaintEventArgs e)
		{

			Rectangle r = this.ClientRectangle;

			using (SolidBrush br = new SolidBrush(this.BackColor))
			{
				e.Graphics.FillRectangle(br, r);
			}

			// Moving the rectangle left and widening it by the same amount keeps its right edge
			// fixed; e.g. offset 30 on a 100-wide label gives X -30 and width 130, so the text
			// slides left.
			r.X -=  offset;
			r.Width += offset;
			
			Color c = new Color();

			if (!this.Enabled)
			{
				c = SystemColors.GrayText;
			}
			else
			{
				c = this.ForeColor;
			}

			TextRenderer.DrawText(e.Graphics, this.Text, this.Font, r, c,
				TextFormatFlags.VerticalCenter| TextFormatFlags.SingleLine | 
				TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform |
				TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);

		}

		private void Scroll(Object sender, EventArgs e)
		{

			Size size = TextRenderer.MeasureText(this.Text, this.Font);

			Rectangle bounds = this.ClientRectangle;

			int max = Application.DpiHelper.ToDevice(1);

			// Scrolling ends at the text's end: e.g. text 180 wide in a 100-wide label advances
			// each tick until offset reaches 80.
			int w = bounds.Width + this.offset;

			if (size.Width > w)
			{
				this.offset += max;

				this.Refresh();
			}
			else
			{
				this.timer.Stop();
			}

		}
	}
}
