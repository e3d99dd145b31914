/*
 * Keeps viewports in a dictionary keyed by ID, so Add replaces any viewport with the same ID, and
 * the indexer returns null for an unknown ID. Name lookups and GetViewportNames walk the values in
 * the dictionary's enumeration order. With duplicate names, which match is returned is not fixed
 * by this code.
 */
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Drawing
{

	public class Viewports
	{
		#region private field
		Dictionary<uint, Viewport> dictionary;
		#endregion

		#region constructor
		/// <summary>コンストラクタ</summary>
		public Viewports()
		{
			this.dictionary = new Dictionary<uint, Viewport>();
		}
		#endregion

		#region public property
		public int Count
		{
			get
			{
				int count = this.dictionary.Count;

				System.GC.KeepAlive(this);

				return count;
			}
		}
		/// <summary>
		/// Keys and Values are the dictionary's live views, so adding or removing while enumerating
		/// them throws.
		/// </summary>
		public Dictionary<uint, Viewport>.KeyCollection Keys => this.dictionary.Keys;

		public Dictionary<uint, Viewport>.ValueCollection Values
		{
			get
			{
				var result = this.dictionary.Values;

				System.GC.KeepAlive(this);

				return result;
			}
		}
		public Viewport this[uint id]
		{
			get
			{
				Viewport result = null;

				if (this.dictionary.TryGetValue(id, out result) == false)
				{
					System.GC.KeepAlive(this);
					return null;
				}

				return result;
			}
		}
		#endregion

		#region public method
		/// <summary>指定されたビューポートの ID が格納されているか調べる</summary>
		public bool Contains(uint id)
		{
			bool result = this.dictionary.ContainsKey(id);

			System.GC.KeepAlive(this);

			return result;
		}
		/// <summary>指定されたビューポートが格納されているか調べる</summary>
		public bool Contains(Viewport viewport)
		{
			bool result = this.dictionary.ContainsValue(viewport);

			System.GC.KeepAlive(this);

			return result;
		}
		/// <summary>ビューポートを追加する</summary>
		public void Add(Viewport viewport)
		{
			this.dictionary[viewport.ID] = viewport;

			System.GC.KeepAlive(this);
		}
		/// <summary>ビューポートを削除する</summary>
		public void Remove(uint id)
		{
			this.dictionary.Remove(id);

			System.GC.KeepAlive(this);
		}
		/// <summary>Clear</summary>
		public void Clear()
		{
			this.dictionary.Clear();

			System.GC.KeepAlive(this);
		}

		public Viewport Find(string name)
		{

			foreach(var v in this.dictionary.Values)
			{
				if(v.Name == name)
				{
					System.GC.KeepAlive(this);
					return v;
				}
			}

			return null;
		}

		public Viewport FindDrawViewport(string name)
		{

			foreach(var v in this.dictionary.Values)
			{
				if(! v.IsViewportBar && v.IsDrawViewportName(name, null))
				{
					System.GC.KeepAlive(this);
					return v;
				}
			}

			return null;
		}

		public StringCollection GetViewportNames()
		{
			StringCollection result = new StringCollection();

			foreach(var v in this.dictionary.Values)
			{
				// Only Name is checked for null or empty; entries from ViewportNames are added as
				// they are, skipping duplicates only.
				if(! string.IsNullOrEmpty(v.Name) && ! result.Contains(v.Name))
					result.Add(v.Name);

				if(v.ViewportNames != null)
				{
					foreach(var s in v.ViewportNames)
					{
						if(! result.Contains(s))
							result.Add(s);
					}
				}
			}

			System.GC.KeepAlive(this);

			return result;
		}

		public void RemoveDrawLayer(uint id)
		{
			foreach(var v in this.dictionary.Values)
				v.RemoveDrawLayer(id);

			System.GC.KeepAlive(this);
		}

		public Viewport GetViewportBar(int no)
		{
			// The number is OR-ed with a fixed mask to form the key. Example: no 1 gives
			// 0x80000021, while no 0 and no 32 both give 0x80000020. An unknown key returns null.
			Viewport result = this[(uint)no | 0x80000020];

			System.GC.KeepAlive(this);

			return result;
		}
		#endregion
	}
}
