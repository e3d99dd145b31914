using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Represents a collection of TextItem objects. Provides methods for adding, clearing, drawing, exporting, and checking containment and intersection.
	/// </summary>
	public class TextItems
    {
		/// <summary>
		/// Count.
		/// </summary>
		public int Count
        {
            get
            {
				// GC.KeepAlive keeps this instance reachable until the count has been read, so a
				// finalizer cannot run while the list is still in use.
				int	result = this.list.Count;
				GC.KeepAlive(this);
                return (result);
            }
        }
		/// <summary>
		/// List.
		/// </summary>
		public List<TextItem> List
        {
            get
            {
                // Returns the live backing list, not a copy, so callers that change it skip the
                // null filtering done by Add.
                return (this.list);
            }
        }
		/// <summary>
		/// Add Range.
		/// </summary>
		public void Add(TextItems items)
        {
            if (items != null)
            {
                // Null entries in the source are skipped, so this collection never holds null
                // items even if the source list was changed directly.
                foreach (TextItem item in items.list)
                {
                    if (item != null)
                    {
                        this.list.Add(item);
                        GC.KeepAlive(this);
                    }
                }
            }
        }
		/// <summary>
		/// Add.
		/// </summary>
		public void Add(TextItem item)
        {
            // A null item is ignored rather than stored, which keeps the null-free rule that
            // Clear, Draw and Export depend on when they call members without checks.
            if (item != null)
            {
                this.list.Add(item);
                GC.KeepAlive(this);
            }
        }
		/// <summary>
		/// Clear.
		/// </summary>
		public void Clear()
        {
            // Each item is cleared before the list is emptied, so items release their own state
            // even if they are still referenced elsewhere.
            foreach (TextItem item in this.list)
            {
                item.Clear();
            }
            this.list.Clear();
            GC.KeepAlive(this);
        }
		/// <summary>
		/// Draw.
		/// </summary>
		public void Draw(DrawingResource drawingResource, [MarshalAs(UnmanagedType.U1)] bool drawHide)
        {
            foreach (TextItem item in this.list)
            {
                // Hidden items are drawn only when drawHide is true; Export has no such switch and
                // always leaves hidden items out.
                if ((drawHide == true) || ((item.Hide == false)))
                {
                    item.Draw(drawingResource);
                }
            }
            GC.KeepAlive(this);
        }
		/// <summary>
		/// Export.
		/// </summary>
		public void Export(ExportResource exportResource)
        {
            foreach (TextItem item in this.list)
            {
                if (item.Hide == false)
                {
                    item.Export(exportResource);
                }
            }
            GC.KeepAlive(this);
        }
		/// <summary>
		/// Checks if a rectangle is fully contained within all of the TextItem objects.
		/// </summary>
		/// <param name="angle">The angle to compare against the TextItem's angle.</param>
		/// <param name="range">The rectangle to check for containment.</param>
		/// <returns>True if the collection is not empty and every TextItem contains the rectangle, false otherwise.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Contains(double angle, RectangleF range)
        {
            // An empty collection returns false rather than the vacuous true an all-items test
            // would give, so an empty set never counts as containing a selection.
            if (this.list.Count > 0)
            {
                foreach (TextItem item in this.list)
                {
                    // The first item that does not contain the range ends the loop, so the result
                    // is true only when every item contains it.
                    if (item.Contains(angle, range) == false)
                    {
						GC.KeepAlive(this);
                        return (false);
                    }
                }
            }
            else
            {
                GC.KeepAlive(this);
                return (false);
            }
            return (true);
        }
		/// <summary>
		/// Checks if a rectangle is fully contained within all of the TextItem objects.
		/// </summary>
		/// <param name="range">The rectangle to check for containment.</param>
		/// <returns>True if the collection is not empty and every TextItem contains the rectangle, false otherwise.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Contains(RectangleF range)
        {
			// Same rule as the angled overload: an empty collection is false, and all items must
			// contain the range.
			if(this.list.Count > 0)
            {
                foreach (TextItem item in this.list)
                {
                    if(item.Contains(range) == false)
                    {
                        GC.KeepAlive(this);
                        return (false);
                    }
                }
            }
            else
            {
                GC.KeepAlive(this);
                return (false);
            }
            return (true);
        }
		/// <summary>
		/// Checks if the specified angle and range intersect with any of the TextItem objects.
		/// </summary>
		/// <param name="angle">The angle to check.</param>
		/// <param name="range">The range to check.</param>
		/// <returns>True if there is an intersection, false otherwise.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Intersects(double angle, RectangleF range)
        {
            if (this.list.Count > 0)
            {
                foreach (TextItem item in this.list)
                {
                    // The first item that intersects ends the search with true; an empty
                    // collection and a collection with no hits both give false.
                    if (item.Intersects(angle, range) == true)
                    {
						GC.KeepAlive(this);
                        return (true);
                    }
                }
            }
            else
            {
                GC.KeepAlive(this);
                return (false);
            }
            return (false);
        }
		/// <summary>
		/// Checks if a rectangle intersects with any of the TextItem objects.
		/// </summary>
		/// <param name="range">The rectangle to check for intersection.</param>
		/// <returns>True if the rectangle intersects with any TextItem, false otherwise.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Intersects(RectangleF range)
        {
            if (this.list.Count > 0)
            {
                foreach (TextItem item in this.list)
                {
                    if (item.Intersects(range) == true)
                    {
                        GC.KeepAlive(this);
                        return (true);
                    }
                }
            }
            else
            {
                GC.KeepAlive(this);
                return (false);
            }
            return (false);
        }
		/// <summary>
		/// Initialize.
		/// </summary>
		public TextItems()
        {
            this.list = new List<TextItem>();
        }
		/// <summary>
		/// List.
		/// </summary>
		private List<TextItem> list;
    }
}
