/*
 * Keeps an ordered list of tags for its owning TagEdit and keeps that control in step with every
 * change. Each insert, replace, remove, clear or sort also updates the control's per-tag width
 * cache, then lays the control out again and repaints it. The cache has to stay aligned by index
 * with the items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ValleLia.Forms.Controls
{
	public sealed class TagCollection : Collection<ITag>
	{
		private TagEdit parent;

		internal TagCollection(TagEdit parent)
			: base(new List<ITag>())
		{
			this.parent = parent;
		}

		/// <summary>
		/// Each tag goes through Add, so each one causes its own cache insert and layout pass.
		/// </summary>
		public void AddRange(IEnumerable<ITag> tags) {
			foreach (var tag in tags)
				Add(tag);
		}
		public void Sort(Comparison<ITag> comparison) {
			Sort(Comparer<ITag>.Create(comparison));
		}
		/// <summary>
		/// Sorting moves items to new indexes, so every cached width is marked for remeasuring
		/// rather than reordered.
		/// </summary>
		public void Sort(IComparer<ITag> comparer) {
			((List<ITag>)Items).Sort(comparer);
			parent.ResetSizeCache();
			parent.UpdateLayout();
			parent.Invalidate();
		}
		public void Sort() {
			Sort(Compare);
		}

		protected sealed override void SetItem(int index, ITag item) {
			base.SetItem(index, item);
			parent.ResetSizeCache(index);
			parent.UpdateLayout();
			parent.Invalidate();
		}
		protected sealed override void InsertItem(int index, ITag item) {
			base.InsertItem(index, item);
			parent.InsertSizeCache(index);
			parent.UpdateLayout();
			parent.Invalidate();
		}
		protected sealed override void RemoveItem(int index) {
			base.RemoveItem(index);
			parent.RemoveSizeCache(index);
			parent.UpdateLayout();
			parent.Invalidate();
		}
		protected sealed override void ClearItems() {
			base.ClearItems();
			parent.ClearSizeCache();
			parent.UpdateLayout();
			parent.Invalidate();
		}

		/// <summary>
		/// Sorts null tags first, then orders the rest by ordinal text. For example, (null, "a")
		/// gives -1 and ("b", "a") gives a positive value.
		/// </summary>
		private static int Compare(ITag x, ITag y) {
			if (x == null)
				return y == null ? 0 : -1;
			else if (y == null)
				return +1;
			else
				return String.CompareOrdinal(x.Text, y.Text);
		}
	}
}
