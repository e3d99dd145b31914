/*
 * Keeps viewports in a list ordered by descending SortNo. Add first removes an entry with the same
 * ID and then inserts the new one in order. Lookups by ID, name or draw-viewport name scan from
 * the front and return the first match, or null. Sort rebuilds the same descending order by
 * repeated selection, and the bulk methods forward to each viewport in turn.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Drawing
{
	public class ViewportList
	{
		#region private field
		List<Viewport> list;
		#endregion

		#region constructor
		/// <summary>コンストラクタ</summary>
		public ViewportList()
		{
			this.list = new List<Viewport>();
		}
		#endregion

		#region public property
		public int Count
		{
			get
			{
				int count = this.list.Count;

				System.GC.KeepAlive(this);

				return count;
			}
		}
		/// <summary>
		/// Returns the live list, so changes made through it bypass Add's ordering and ID
		/// replacement.
		/// </summary>
		public List<Viewport> List
		{
			get
			{
				return this.list;
			}
		}
		public Viewport this[int index]
		{
			get
			{
				Viewport result = this.list[index];

				System.GC.KeepAlive(this);

				return result;
			}
		}
		#endregion

		#region public method
		/// <summary>指定されたビューポートの ID が格納されているか調べる</summary>
		public bool Contains(uint id)
		{
			foreach(Viewport viewport in this.list)
			{
				if(viewport.ID == id)
				{
					System.GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}
		/// <summary>指定されたビューポートが格納されているか調べる</summary>
		public bool Contains(Viewport viewport)
		{
			bool result = this.list.Contains(viewport);

			System.GC.KeepAlive(this);

			return result;
		}
		/// <summary>ビューポートを追加する</summary>
		public void Add(Viewport viewport)
		{
			// Example: SortNos [5, 3, 1], adding SortNo 3 inserts at index 1, giving [5, 3(new),
			// 3, 1], so a new viewport goes ahead of existing ones with equal SortNo.
			this.Remove(viewport.ID);

			for(int index = 0; index < this.list.Count; index++)
			{
				if(this.list[index].SortNo <= viewport.SortNo)
				{
					this.list.Insert(index, viewport);
					return;
				}
			}

			this.list.Add(viewport);

			System.GC.KeepAlive(this);
		}
		/// <summary>ビューポートを削除する</summary>
		public void Remove(uint id)
		{
			// Only the first viewport with this ID is removed; an unknown ID changes nothing.
			for(int index = 0; index < this.list.Count; index++)
			{
				if(this.list[index].ID == id)
				{
					this.list.RemoveAt(index);
					return;
				}
			}

			System.GC.KeepAlive(this);
		}
		/// <summary>Clear</summary>
		public void Clear()
		{
			this.list.Clear();
			System.GC.KeepAlive(this);
		}

		/// <summary>指定された名前に一致するビューポートを探して返す</summary>
		public Viewport Find(string name)
		{
			foreach(Viewport viewport in this.list)
			{
				if(viewport.Name == name)
				{
					System.GC.KeepAlive(this);
					return viewport;
				}
			}
			return null;
		}
		/// <summary>指定された ID に一致するビューポートを探して返す</summary>
		public Viewport Find(uint id)
		{
			foreach(Viewport viewport in this.list)
			{
				if(viewport.ID == id)
				{
					System.GC.KeepAlive(this);
					return viewport;
				}
			}
			return null;
		}

		public Viewport FindDrawViewport(string name)
		{
			foreach(Viewport viewport in this.list)
			{
				if(! viewport.IsViewportBar && viewport.IsDrawViewportName(name, null))
				{
					System.GC.KeepAlive(this);
					return viewport;
				}
			}
			return null;
		}

		/// <summary>
		/// Each pass takes the viewport with the greatest SortNo, keeping the earlier one on ties,
		/// and moves it to the new list. Example: [1, 5, 3, 5] becomes [5, 5, 3, 1], with the first
		/// 5 first.
		/// </summary>
		public void Sort()
		{
			List<Viewport> tempList = new List<Viewport>();

			if(this.list.Count > 0)
			{
				do
				{
					int result = 0;
					for(int index = 1; index < this.list.Count; index++)
					{
						result = (this.list[index].SortNo <= this.list[result].SortNo ? result : index);
					}

					tempList.Add(this.list[result]);
					this.list.RemoveAt(result);
				} while(this.list.Count > 0);
			}

			this.list = tempList;
		}

		public int GetMaximumSortNo()
		{
			// Starting from 0 means an empty list, or one with only negative SortNos, returns 0.
			int result = 0;

			foreach(var viewport in this.list)
			{
				int no = viewport.SortNo;

				result = no <= result ? result : no;
			}

			System.GC.KeepAlive(this);

			return result;
		}

		/// <summary>
		/// An empty list returns true.
		/// </summary>
		public bool IsEmptyDrawEntity()
		{
			foreach (Viewport viewport in this.list)
			{
				if (! viewport.IsEmptyDrawEntity())
				{
					System.GC.KeepAlive(this);
					return false;
				}
			}

			return true;
		}

		public void ClearDrawEntity()
		{
			foreach (Viewport viewport in this.list)
			{
				viewport.ClearDrawEntity();
			}

			System.GC.KeepAlive(this);
		}

		public void RemoveDrawLayer(uint id)
		{
			foreach(var viewport in this.list)
				viewport.RemoveDrawLayer(id);

			System.GC.KeepAlive(this);
		}
		#endregion
	}
}
