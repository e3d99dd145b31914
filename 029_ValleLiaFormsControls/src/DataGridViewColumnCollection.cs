/*
 * Keeps its own ordered list of columns tied to one grid, separate from that grid's column set.
 * Add admits only columns the parent grid already holds in its Columns, and every other member
 * forwards to the inner list. Each forwarding member calls GC.KeepAlive on the collection after
 * using the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	public class DataGridViewColumnCollection : ICollection<DataGridViewColumn>
	{
		private DataGridView parent;

		private List<DataGridViewColumn> columns;

		public DataGridView DataGridView
		{
			
			get
			{
				return this.parent;
			}
		}

		/// <summary>
		/// Read-only indexer over the inner list, so an index outside 0 to Count - 1 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public DataGridViewColumn this[int index]
		{
			
			get
			{
				DataGridViewColumn result = this.columns[index];
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual int Count
		{
			
			get
			{
				int count = this.columns.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

		public virtual bool IsReadOnly
		{
			
			get
			{
				return false;
			}
		}

		/// <summary>
		/// A null parent throws, so a collection built here always has a grid to check Add against.
		/// </summary>
		public DataGridViewColumnCollection(DataGridView parent)
		{
			if (parent == null)
			{
				throw new ArgumentNullException();
			}
			this.parent = parent;
			columns = new List<DataGridViewColumn>();
		}

		private DataGridViewColumnCollection()
		{
		}

		/// <summary>
		/// The parent's Columns check only guards membership in the grid, so adding the same column
		/// twice stores it twice.
		/// </summary>
		public virtual void Add(DataGridViewColumn column)
		{
			if (!parent.Columns.Contains(column))
			{
				throw new ArgumentException();
			}
			columns.Add(column);
			GC.KeepAlive(this);
		}

		public virtual bool Remove(DataGridViewColumn column)
		{
			// Removes only the first matching entry and returns false when the column is absent.
			bool result = columns.Remove(column);
			GC.KeepAlive(this);
			return result;
		}

		public virtual void Clear()
		{
			columns.Clear();
			GC.KeepAlive(this);
		}

		public virtual bool Contains(DataGridViewColumn column)
		{
			bool result = columns.Contains(column);
			GC.KeepAlive(this);
			return result;
		}

		public virtual void CopyTo(DataGridViewColumn[] dist, int index)
		{
			columns.CopyTo(dist, index);
			GC.KeepAlive(this);
		}

		public virtual IEnumerator<DataGridViewColumn> GetEnumerator()
		{
			// Enumerates the live list, so adding or removing columns mid-loop makes the
			// enumerator throw.
			IEnumerator<DataGridViewColumn> result = ((IEnumerable<DataGridViewColumn>)(object)columns).GetEnumerator();
			GC.KeepAlive(this);
			return result;
		}

		protected virtual IEnumerator GetObjectEnumerator()
		{
			IEnumerator result = ((IEnumerable)(object)columns).GetEnumerator();
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// The non-generic path goes through the virtual GetObjectEnumerator, so a subclass can
		/// replace it.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetObjectEnumerator();
		}
	}
}
