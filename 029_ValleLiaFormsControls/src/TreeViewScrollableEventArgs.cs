/*
 * Event data built around a row index that is fixed at construction. StartGroupIndex,
 * EndGroupIndex and LimitScroll start at zero and false, while Scrollable starts true. Every value
 * except Index can be written by handlers, so Scrollable stays true unless a handler clears it.
 */
using System;

namespace ValleLia.Forms.Controls
{
	public class TreeViewScrollableEventArgs : EventArgs
	{
		private int index;

		private int startGroupIndex;

		private int endGroupIndex;

		private bool limitScroll;

		private bool scrollable;

		public TreeViewScrollableEventArgs(int index)
		{
			this.index = index;
			this.scrollable = true;
		}

		public int Index
		{
			get
			{
				return this.index;
			}
		}

		public int StartGroupIndex
		{
			get
			{
				return this.startGroupIndex;
			}
			set
			{
				this.startGroupIndex = value;
			}
		}

		public int EndGroupIndex
		{
			get
			{
				return this.endGroupIndex;
			}
			set
			{
				this.endGroupIndex = value;
			}
		}

		public bool LimitScroll
		{
			get
			{
				return this.limitScroll;
			}
			set
			{
				this.limitScroll = value;
			}
		}

		public bool Scrollable
		{
			get
			{
				return this.scrollable;
			}
			set
			{
				this.scrollable = value;
			}
		}
	}
}
