/*
 * Draws a button only from images and turns mouse input into clicks. Mouse enter and leave set
 * hot, and a left press stores the hit press area in pressedIndex. OnPaint draws what GetImage
 * picks: the down image for that area, else the hover image, else the normal one. ButtonClick
 * fires on a left release only when the release lands in the area that was pressed and the control
 * is enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 画像だけで描くボタン。通常、マウスが上にある時、押された時の画像を切り替えます。
	/// 押された時の画像は範囲ごとに持てます。RectDowns[i] の中で押されると ImageDowns[i] をその範囲に描きます。
	/// </summary>
	[DefaultEvent("ButtonClick")]
	public class ImageButton : Control
	{
		/// <summary>
		/// ImageDowns[i] belongs to RectDowns[i], and both lists are read by the same index.
		/// </summary>
		private readonly List<Image> imageDowns = new List<Image>();
		private readonly List<Rectangle> rectDowns = new List<Rectangle>();
		private Image imageUp;
		private Image imageHover;
		private bool hot;

		/// <summary>
		/// 押されている範囲の番号。押されていなければ -1。
		/// </summary>
		protected int pressedIndex = -1;

		public ImageButton()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
		}

		/// <summary>
		/// ボタンがクリックされた時に発生します。
		/// </summary>
		public event EventHandler ButtonClick;

		/// <summary>
		/// 通常の画像。
		/// </summary>
		[DefaultValue(null)]
		public Image ImageUp
		{
			get { return imageUp; }
			set { imageUp = value; Invalidate(); }
		}

		/// <summary>
		/// マウスが上にある時の画像。
		/// </summary>
		[DefaultValue(null)]
		public Image ImageHover
		{
			get { return imageHover; }
			set { imageHover = value; Invalidate(); }
		}

		/// <summary>
		/// 押された時の画像。RectDowns と同じ順に並べます。
		/// </summary>
		[Browsable(false)]
		public List<Image> ImageDowns
		{
			get { return imageDowns; }
		}

		/// <summary>
		/// 押された時の画像を描く範囲。空の時はコントロール全体が一つの範囲です。
		/// </summary>
		[Browsable(false)]
		public List<Rectangle> RectDowns
		{
			get { return rectDowns; }
		}

		/// <summary>
		/// マウスの状態を忘れて描き直します。
		/// </summary>
		public void ResetRefresh()
		{
			hot = false;
			pressedIndex = -1;
			Invalidate();
		}

		/// <summary>
		/// point を含む押下範囲の番号。範囲がなければコントロール全体を 0 とします。どれにも入らなければ -1。
		/// </summary>
		public int GetDownIndex(Point point)
		{
			// With no areas the whole control is area 0, so ImageDowns[0] alone serves a plain
			// button. Otherwise the first rectangle that contains the point wins where areas
			// overlap.
			if (rectDowns.Count == 0) return ClientRectangle.Contains(point) ? 0 : -1;
			return rectDowns.FindIndex(r => r.Contains(point));
		}

		/// <summary>
		/// 今の状態で描く画像を返します。
		/// </summary>
		protected virtual Image GetImage(out Rectangle bounds)
		{
			bounds = ClientRectangle;
			// A pressed area with no down image falls back to the hover or normal image. A down
			// image with no matching entry in RectDowns covers the whole control.
			if (pressedIndex >= 0 && pressedIndex < imageDowns.Count)
			{
				if (pressedIndex < rectDowns.Count) bounds = rectDowns[pressedIndex];
				return imageDowns[pressedIndex];
			}
			return hot && imageHover != null ? imageHover : imageUp;
		}

		protected virtual void OnButtonClick(EventArgs e)
		{
			ButtonClick?.Invoke(this, e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle bounds;
			Image image = GetImage(out bounds);
			if (bounds != ClientRectangle)
			{
				// 押された画像は範囲の部分だけなので、下に通常の画像を描いておきます。
				Image back = hot && imageHover != null ? imageHover : imageUp;
				if (back != null) e.Graphics.DrawImage(back, ClientRectangle);
			}
			if (image != null) e.Graphics.DrawImage(image, bounds);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			hot = true;
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			hot = false;
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				pressedIndex = GetDownIndex(e.Location);
				Invalidate();
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			int index = pressedIndex;
			// The press is cleared before the click check, so the control repaints in its up state
			// whether or not a click follows.
			pressedIndex = -1;
			Invalidate();
			base.OnMouseUp(e);
			// Example with areas A and B: a press in B gives 1. Releasing in A gives 0, so there
			// is no click. Releasing in B raises ButtonClick. Releasing outside all areas gives
			// -1.
			if (e.Button == MouseButtons.Left && index >= 0 && GetDownIndex(e.Location) == index && Enabled)
			{
				OnButtonClick(EventArgs.Empty);
			}
		}
	}
}
