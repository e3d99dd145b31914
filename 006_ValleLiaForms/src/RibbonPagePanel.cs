/*
 * Hosts ribbon items in two groups: the left group is placed from the left edge and the right
 * group from the right edge, and each added control is wrapped in a RibbonItem that becomes a
 * child. When all visible items fit at full width, layout places them there. Otherwise the slide
 * offset is taken out of leading items, down to their minimums, and trailing items are squeezed
 * into the remaining room. Slide animates that offset, and SlideItem picks the offset that brings
 * a covered item into view.
 */
#pragma warning disable IDE1006

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Forms
{
	//=======================================================================
	//【RibbonPagePanelクラス】
	//-----------------------------------------------------------------------
	// [variable]
	//=======================================================================
	public class RibbonPagePanel : UserControl
	{
		private RibbonPage ribbonPage;

		/// <summary>
		/// Left items are kept in left-to-right order; right items keep index 0 at the right edge,
		/// so visual order reverses them.
		/// </summary>
		private List<RibbonItem> leftItems;
		private List<RibbonItem> rightItems;

		/// <summary>
		/// Offset in pixels; LayoutItem sets it to zero when all fits, otherwise rebuilds it from
		/// the width the shrunk items gave up.
		/// </summary>
		private int slide;

		//========== constructor ==========

		public RibbonPagePanel(RibbonPage ribbonPage)
			: base()
		{
			try
			{
				// initialize variable
				this.ribbonPage = ribbonPage;

				leftItems = new List<RibbonItem>();
				rightItems = new List<RibbonItem>();

				// initialize control
				SuspendLayout();

				// this
				SizeF size = new SizeF(96, 96);
				// Declared at 96 DPI with Dpi scaling; the 210 by 87 size is only a start, since
				// Dock Fill sizes the panel to its parent.
				AutoScaleDimensions = size;
				AutoScaleMode = AutoScaleMode.Dpi;

				Size size2 = new Size(210, 87);
				Size = size2;
				Dock = DockStyle.Fill;
				Padding padding = new Padding(1);
				Padding = padding;

				ResumeLayout(false);
				PerformLayout();

				DpiHelper.SetupDefaultFont(this);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		//========== method ==========

		public void AddToLeft(Control panel, RibbonItem.VisibleMode visibleMode)
		{
			InsertToLeft(-1, panel, visibleMode);
		}

		public void AddToRight(Control panel, RibbonItem.VisibleMode visibleMode)
		{
			InsertToRight(-1, panel, visibleMode);
		}

		public void InsertToLeft(int index, Control panel, RibbonItem.VisibleMode visibleMode)
		{
			var item = new RibbonItem(ribbonPage, panel, visibleMode);
			var padding = Padding;
			// Only Top is set here; LayoutItem assigns Left.
			item.Top = padding.Top;

			// A negative or too-large index appends, e.g. index 5 with 3 items adds at position 3;
			// AddToLeft relies on this with -1.
			if ((index >= 0) && (index < leftItems.Count))
			{
				leftItems.Insert(index, item);
			}
			else
			{
				leftItems.Add(item);
			}
			Controls.Add(item);

			ResetTabOrder();
		}

		public void InsertToRight(int index, Control panel, RibbonItem.VisibleMode visibleMode)
		{
			var item = new RibbonItem(ribbonPage, panel, visibleMode);
			var padding = Padding;
			item.Top = padding.Top;

			if ((index >= 0) && (index < rightItems.Count))
			{
				rightItems.Insert(index, item);
			}
			else
			{
				rightItems.Add(item);
			}
			Controls.Add(item);

			ResetTabOrder();
		}

		public void Remove(Control panel)
		{
			int i;

			// left
			for (i = 0; i < leftItems.Count; ++i)
			{
				var item = leftItems[i];
				// Matching is by reference against the wrapped control, not the RibbonItem.
				if (ReferenceEquals(item.Panel, panel) == true)
				{
					leftItems.RemoveAt(i);
					Controls.Remove(item);
				}
			}

			// right
			for (i = 0; i < rightItems.Count; ++i)
			{
				var item = rightItems[i];
				if (ReferenceEquals(item.Panel, panel) == true)
				{
					rightItems.RemoveAt(i);
					Controls.Remove(item);
				}
			}

			GC.KeepAlive(this);
		}

		public void Clear()
		{
			leftItems.Clear();
			rightItems.Clear();

			Controls.Clear();

			GC.KeepAlive(this);
		}

		public void SetVisibleMode(Control panel, RibbonItem.VisibleMode visibleMode)
		{
			// left
			foreach (var item in leftItems)
			{
				if (ReferenceEquals(item.Panel, panel) == true)
				{
					item.SetVisibleMode(visibleMode);
				}
			}

			// right
			foreach (var item in rightItems)
			{
				if (ReferenceEquals(item.Panel, panel) == true)
				{
					item.SetVisibleMode(visibleMode);
				}
			}

			GC.KeepAlive(this);
		}

		public void UpdateState(bool receivedMouseAndKeyMessage, bool stateChanged)
		{
			// left
			foreach (var item in leftItems)
			{
				item.UpdateState(receivedMouseAndKeyMessage, stateChanged);
			}

			// right
			foreach (var item in rightItems)
			{
				item.UpdateState(receivedMouseAndKeyMessage, stateChanged);
			}

			GC.KeepAlive(this);
		}

		public void UpdateVisibleOfItem()
		{
			// left
			foreach (var item in leftItems)
			{
				item.UpdateVisible();
			}

			// right
			foreach (var item in rightItems)
			{
				item.UpdateVisible();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the wrapped controls, with right items in stored order, not reversed.
		/// </summary>
		public Control[] GetControls(bool leftOnly)
		{
			var controls = new List<Control>();

			// left
			foreach (var item in leftItems)
			{
				controls.Add(item.Panel);
			}

			// right
			if (leftOnly == false)
			{
				foreach (var item in rightItems)
				{
					controls.Add(item.Panel);
				}
			}

			var result = controls.ToArray();
			GC.KeepAlive(this);

			return result;
		}

		public Control[] GetControls()
		{
			return GetControls(false);
		}

		/// <summary>
		/// Visual left-to-right order: left items as stored, then right items from last to first.
		/// </summary>
		public List<RibbonItem> GetVisibleItemList(bool includeHide)
		{
			var result = new List<RibbonItem>();

			// left
			for (int i = 0; i < leftItems.Count; ++i)
			{
				if (leftItems[i].IsVisible(includeHide) == true)
				{
					result.Add(leftItems[i]);
				}
			}

			// right
			for (int i = rightItems.Count - 1; i >= 0; --i)
			{
				if (rightItems[i].IsVisible(includeHide) == true)
				{
					result.Add(rightItems[i]);
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		//========== protected method ==========

		internal void SlideItem(RibbonItem item)
		{
			// Captured first so that focus lost during the slide is given to the item afterward.
			bool containsFocus = ContainsFocus;

			var itemList = GetVisibleItemList(true);

			// calculate item's position from Panel.Padding
			int left = Padding.Left;

			// calculate slideMax
			int remainMaxWidth = 0;
			// For items before the target, left becomes the target's full-width left edge and
			// remainMaxWidth the sum of maximum minus minimum, e.g. two items of 150/50 give
			// 3×Padding.Left+300 and 200.
			foreach (RibbonItem item2 in itemList)
			{
				if (ReferenceEquals(item2, item) == true)
				{
					break;
				}
				int width = remainMaxWidth - item2.MinimumSize.Width;
				remainMaxWidth = item2.MaximumSize.Width + width;
				left += (Padding.Left + item2.MaximumSize.Width);
			}

			// A right-covered item is revealed by shrinking every earlier item fully; slide is
			// only raised here.
			if (item.RightCovered == true)
			{
				if (slide < remainMaxWidth)
				{
					Slide(remainMaxWidth);
				}
			}
			else if (item.LeftCovered == true)
			{
				// Unshrunk right edge minus current right edge, clamped; e.g. left 200, max 150,
				// Left 120, Width 60 give 170, cut to 100 if remainMaxWidth is 100.
				int tmpLeft = left - item.Left - item.Width;
				int tmpSlide = item.MaximumSize.Width + tmpLeft;
				if (tmpSlide < 0)
				{
					tmpSlide = 0;
				}
				else if (tmpSlide > remainMaxWidth)
				{
					tmpSlide = remainMaxWidth;
				}
				Slide(tmpSlide);
			}

			if ((containsFocus == true) && (ContainsFocus == false))
			{
				item.Focus();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Animates synchronously, laying out and repainting at each step.
		/// </summary>
		internal void Slide(int newSlide)
		{
			if (slide != newSlide)
			{
				// With minSpeed 10 from 0 to 400: first step 400/20=20, then a tenth of the rest,
				// 38 to 58, then 34 to 92, never below minSpeed.
				int minSpeed = DpiHelper.ToDevice(10);
				int speed = System.Math.Abs(slide - newSlide) / 20;
				int loopSpeed = ((minSpeed < speed) ? speed : minSpeed);

				if (slide < newSlide)
				{
					for (int tmpSlide = slide + loopSpeed; tmpSlide < newSlide; tmpSlide += loopSpeed)
					{
						slide = tmpSlide;
						PerformLayout();
						// Issue, ChildControl no draw when scrolling
						Refresh();
						int slideSpeed = (newSlide - slide) / 10;
						loopSpeed = (minSpeed < slideSpeed) ? slideSpeed : minSpeed;
					}
				}
				else
				{
					for (int tmpSlide = slide - loopSpeed; tmpSlide > newSlide; tmpSlide -= loopSpeed)
					{
						slide = tmpSlide;
						PerformLayout();
						// Issue, ChildControl no draw when scrolling
						Refresh();
						int slideSpeed = (slide - newSlide) / 10;
						loopSpeed = (minSpeed < slideSpeed) ? slideSpeed : minSpeed;
					}
				}

				// The loops stop short of the target, so this lands exactly on newSlide.
				slide = newSlide;
				PerformLayout();
				// Issue, ChildControl no draw when scrolling
				Refresh();
			}
		}

		protected void LayoutItem()
		{
			Windows.SuspendDrawing(this);
			// left
			var itemWidth = 0;
			foreach (RibbonItem item in leftItems)
			{
				if (item.IsVisible(true) == true)
				{
					itemWidth += (Padding.Left + item.MaximumSize.Width);
				}
			}

			// right
			foreach (RibbonItem item in rightItems)
			{
				if (item.IsVisible(true) == true)
				{
					itemWidth += (Padding.Left + item.MaximumSize.Width);
				}
			}

			// Fit test sums MaximumSize plus Padding.Left per visible item; when it passes, right
			// items go right to left from Width.
			if (itemWidth <= Width)
			{
				// slide−
				slide = 0;

				int itemLeft = Padding.Left;
				int scrollItemRight = Width;
				// left
				foreach (RibbonItem item in leftItems)
				{
					if (item.IsVisible(true) == true)
					{
						item.ResetCovered();
						item.Left = itemLeft;

						var padding = Padding;
						itemLeft += (item.Width + padding.Left);
					}
				}

				// right
				foreach (RibbonItem item in rightItems)
				{
					if (item.IsVisible(true) == true)
					{
						item.ResetCovered();

						scrollItemRight -= item.Width;
						item.Left = scrollItemRight;

						scrollItemRight -= Padding.Left;
					}
				}
			}
			else
			{
				var itemList = GetVisibleItemList(true);

				// slide
				int tmpSlide = slide;
				// E.g. Width 300, three items of max 150, Padding.Left 1: itemWidth 453, so slide
				// is held between 0 and 153.
				if (tmpSlide < 0)
				{
					tmpSlide = 0;
				}
				else if (tmpSlide > (itemWidth - Width))
				{
					tmpSlide = (itemWidth - Width);
				}

				// layout
				slide = 0;
				int itemLeft = Padding.Left;

				// Marks the first item not shrunk from the left; it keeps full width and later
				// items are squeezed.
				bool cleared = false;
				for (int i = 0; i < itemList.Count; i++)
				{
					RibbonItem item = itemList[i];

					if ((tmpSlide > 0) && (i < (itemList.Count - 1)))
					{
						// Each item takes what slide it can down to its minimum: max 150, tmpSlide
						// 100 gives 50; with min 60 it gives 60 and the rest carries on.
						int tmpItemWidth = item.MaximumSize.Width - tmpSlide;
						if (tmpItemWidth < item.MinimumSize.Width)
						{
							tmpItemWidth = item.MinimumSize.Width;
						}
						item.SetCovered((tmpItemWidth), false);

						slide -= item.Width;	// slide + 
						slide += item.MaximumSize.Width;

						tmpSlide -= item.MaximumSize.Width;	// tmpSlide - 
						tmpSlide += item.Width;
					}
					else if (cleared == false)
					{
						item.ResetCovered();
						cleared = true;
					}
					else
					{
						// Leaves each later item its minimum plus padding, clamped to this item's
						// range; e.g. Width 300, itemLeft 203, last item 50/150 gives 97.
						int width = Width - (Padding.Left + item.MinimumSize.Width) * (itemList.Count - i - 1) - itemLeft;
						if (width > item.MaximumSize.Width)
						{
							width = item.MaximumSize.Width;
						}
						else if (width < item.MinimumSize.Width)
						{
							width = item.MinimumSize.Width;
						}
						item.SetCovered(width, true);

					}
					item.Left = itemLeft;
					itemLeft += (item.Width + Padding.Left);
				}
			}
			Windows.ResumeDrawing(this, false);
		}

		protected void ResetTabOrder()
		{
			int tabIndex = 0;

			for (int i = 0; i < leftItems.Count; ++i)
			{
				leftItems[i].TabIndex = tabIndex++;
			}

			// Tab order matches GetVisibleItemList, but covers hidden items too.
			for (int i = rightItems.Count - 1; i >= 0; --i)
			{
				rightItems[i].TabIndex = tabIndex++;
			}

			GC.KeepAlive(this);
		}

		//========== override method ==========

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Background painting is skipped, so the client area is filled with BackColor here.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			ControlPaint.FillRectangle(e.Graphics, ClientRectangle, BackColor);
			GC.KeepAlive(this);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{

			LayoutItem();
			base.OnLayout(e);
		}

	}
}
