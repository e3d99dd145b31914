/*
 * Keeps an ordered list of article mark groups keyed by unsigned ID, starting with a default group
 * of ID 0 that Remove and Clear keep. New IDs come from newID, which Add and Insert raise past any
 * ID already in the list. The list round-trips through two stores: Load and Save use
 * SettingsProvider keys with a "Group" prefix and no NewID entry, while Read and Write use
 * DictionaryReader and DictionaryWriter keys with the index alone plus NewID. Data must be read
 * back by the pair that wrote it. Copy and Clone duplicate every group, and Equals compares groups
 * pairwise in list order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
	/// 記事マーキンググループ。
	[Serializable]
	public class ArticleMarkGroups
	{
		/// <summary>
		/// A fresh set holds only the default group, so Count starts at 1.
		/// </summary>
		public ArticleMarkGroups()
		{
			this.list = new List<ArticleMarkGroup>();

			// デフォルトはIDが0
			var zero = new ArticleMarkGroup(0);
			zero.Name = "未分類";
			this.list.Add(zero);
			GC.KeepAlive(this);
		}

		public int Count { get { var count = this.list.Count; GC.KeepAlive(this); return count; } }
		/// <summary>
		/// Returns the first group whose DisplayName matches, or null; nothing keeps names unique,
		/// so a duplicate name hides every later group.
		/// </summary>
		public ArticleMarkGroup this[string name]
		{
			get
			{
				foreach (var item in this.list)
				{
					if (item.DisplayName == name)
					{ GC.KeepAlive(this); return item; }
				}
				return null;
			}
		}
		public ArticleMarkGroup this[uint id]
		{
			get
			{
				foreach (var item in this.list)
				{
					if (item.ID == id)
					{ GC.KeepAlive(this); return item; }
				}
				return null;
			}
		}

		internal void Remove(uint id)
		{
			// The default group is kept; otherwise only the first group with this ID is removed,
			// and an unknown ID changes nothing.
			if (id == 0) { return; }
			for (int index = 0; index < this.list.Count; ++index)
			{
				var item = this.list[index];
				if (item.ID == id)
				{
					this.list.RemoveAt(index);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Overwrites the existing group with the same ID through Copy; a group whose ID is not
		/// present is ignored, not added.
		/// </summary>
		internal void Set(ArticleMarkGroup group)
		{
			foreach (var item in this.list)
			{
				if (item.ID == group.ID)
				{
					item.Copy(group);
					GC.KeepAlive(this);
					return;
				}
			}
		}

		internal uint Add(string name)
		{
			// newID is not raised after use; the next call finds it taken and steps on. E.g. with
			// groups {0,1} and newID 1, the loop reaches 2, so group 2 is created and 2 returned.
			if (this.newID < 1)
			{
				this.newID = 1;
			}

			if (this.Contains(this.newID))
			{
				do
				{
					++this.newID;
				} while (this.Contains(this.newID));
			}
			var articleMarkGroup = new ArticleMarkGroup(this.newID);
			articleMarkGroup.Name = name;
			this.Add(articleMarkGroup);
			return this.newID;
		}

		internal void Add(ArticleMarkGroup group)
		{
			// Inserts before the current last element, or at the start of an empty list. On a set
			// holding only the default group, the new group goes ahead of it, so the default stays last.
			int index = System.Math.Max(0, this.list.Count - 1);
			this.list.Insert(index, group);
			GC.KeepAlive(this);
		}

		internal uint Insert(int index, string name)
		{
			if (this.newID < 1)
			{
				this.newID = 1;
			}

			if (this.Contains(this.newID))
			{
				do
				{
					++this.newID;
				} while (this.Contains(this.newID));
			}
			var articleMarkGroup = new ArticleMarkGroup(this.newID);
			articleMarkGroup.Name = name;
			// Unlike Add(string), this places the group at the caller's index, which List.Insert
			// requires to lie between 0 and Count.
			this.list.Insert(index, articleMarkGroup);
			GC.KeepAlive(this);
			return this.newID;
		}

		internal void Clear()
		{
			int index = 0;
			// The index advances only when a group is kept, because RemoveAt shifts the next group
			// into the current slot; every ID-0 group survives.
			while (index < this.list.Count)
			{
				var item = this.list[index];
				if (item.ID != 0)
				{
					this.list.RemoveAt(index);
				}
				else
				{
					++index;
				}
			}
			GC.KeepAlive(this);
		}

		internal List<ArticleMarkGroup> GetGroupList()
		{
			// Returns the live list, so changes the caller makes alter this set directly.
			return this.list;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Contains(uint id)
		{
			foreach (var item in this.list)
			{
				if (item.ID == id)
				{ GC.KeepAlive(this); return true; }
			}
			return false;
		}

		public uint Find(string name)
		{
			foreach (var item in this.list)
			{
				if (item.DisplayName == name)
				{
					var id = item.ID;
					GC.KeepAlive(this);
					return id;
				}
			}
			GC.KeepAlive(this);
			// No match returns 0, the same value as the default group's ID.
			return 0;
		}

		/// <summary>
		/// Moves every group whose ID is in ids to the given position, keeping their relative
		/// order. toIndex drops by one for each moved group that sat before it, and --i rechecks
		/// the slot a removal shifts into. E.g. [A,B,C,D], ids {A,C}, index 3: removals leave [B,D]
		/// with toIndex 1, then A and C go in, giving [B,A,C,D].
		/// </summary>
		public void InsertOrders(UInt32Collection ids, int index)
		{
			var moves = new List<ArticleMarkGroup>();
			var toIndex = index;
			for (int i = 0; i < this.Count; ++i)
			{
				if (ids.Contains(this.list[i].ID))
				{
					moves.Add(this.list[i]);
					if (toIndex > i) { --toIndex; }
					this.list.RemoveAt(i);
					--i;
				}
			}
			foreach (var item in moves)
			{
				this.list.Insert(toIndex, item);
				++toIndex;
			}
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Load(SettingsProvider setting, string key)
		{
			// The list is emptied before the null check, so a null setting leaves no groups at
			// all, not even the default one; newID is not touched here.
			this.list.Clear();
			if (setting == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			int listCount = 0;
			{
				var wkey = key + "Count";
				setting.GetValue(wkey, ref listCount);
				for (int listIndex = 0; listIndex < listCount; ++listIndex)
				{
					string postfix = "Group" + listIndex + ".";
					var wkey2 = key + postfix;
					uint id = 0;
					{
						var wkey3 = wkey2 + "ID";
						setting.GetValue(wkey3, ref id);
					}
					var articleMarkGroup = new ArticleMarkGroup(id);
					string name = "未分類";
					{
						var wkey4 = wkey2 + "Name";
						setting.GetValue(wkey4, ref name);
					}
					articleMarkGroup.Name = name;
					articleMarkGroup.Order.Load(setting, wkey2);
					this.list.Add(articleMarkGroup);
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Save(SettingsProvider setting, string key)
		{
			if (setting == null)
			{
				return false;
			}
			{
				// newID is not written, matching Load, which does not read it.
				int count = this.Count;
				var wkey = key + "Count";
				setting.SetValue(wkey, count);
				for (int listIndex = 0; listIndex < this.list.Count; ++listIndex)
				{
					string postfix = "Group" + listIndex + ".";
					var wkey2 = key + postfix;
					uint id = this.list[listIndex].ID;
					{
						var wkey3 = wkey2 + "ID";
						setting.SetValue(wkey3, id);
					}
					string name = this.list[listIndex].Name;
					{
						var wkey4 = wkey2 + "Name";
						setting.SetValue(wkey4, name);
					}
					this.list[listIndex].Order.Save(setting, wkey2);
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		public void Read(DictionaryReader reader, string key)
		{
			this.list.Clear();

			// Restores the counter so later Add and Insert calls continue from the saved value.
			reader.ReadUInt32(key + "NewID", ref this.newID);

			int count = 0;
			reader.ReadInt32(key + "Count", ref count);
			uint id = 0;
			for (int i = 0; i < count; ++i)
			{
				string postfix = key + i + ".";
				reader.ReadUInt32(postfix + "ID", ref id);
				var group = new ArticleMarkGroup(id);
				string name = null;
				reader.ReadString(postfix + "Name", ref name);
				group.Name = name;
				group.Order.Read(reader, postfix);
				this.list.Add(group);
			}
			GC.KeepAlive(this);
		}

		public void Write(DictionaryWriter writer, string key)
		{
			{
				var wkey = key + "NewID";
				uint value = this.newID;
				writer.WriteUInt32(wkey, value);
			}
			{
				var wkey = key + "Count";
				int value = this.Count;
				writer.WriteInt32(wkey, value);
			}
			int index = 0;
			foreach (var item in this.list)
			{
				string postfix = key + index + ".";
				{
					var wkey = postfix + "ID";
					uint value = item.ID;
					writer.WriteUInt32(wkey, value);
				}
				{
					var wkey = postfix + "Name";
					var value = item.Name;
					writer.WriteString(wkey, value);
				}
				item.Order.Write(writer, postfix);
				++index;
			}
			GC.KeepAlive(this);
		}

		public void Copy(ArticleMarkGroups source)
		{
			// newID is copied too, so the copy allocates IDs from the same point as its source.
			this.newID = source.newID;
			this.list.Clear();
			foreach (var item in source.list)
			{
				this.list.Add(item.Clone());
			}
			GC.KeepAlive(this);
		}

		public ArticleMarkGroups Clone()
		{
			// The constructor's default group is dropped when Copy clears the list before cloning
			// the source's groups.
			var instance = new ArticleMarkGroups();
			instance.Copy(this);
			return instance;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object obj)
		{
			var wobj = obj as ArticleMarkGroups;
			if (wobj == null)
			{
				return false;
			}
			int wcount, wind;
			List<ArticleMarkGroup> wlist;
			// newID is not compared, so sets with equal groups but different counters are equal.
			var wcount2 = wobj.list.Count;
			if (this.list.Count != wcount2)
			{
				GC.KeepAlive(this);
				return false;
			}
			wcount = this.list.Count;
			wind = 0;
			if (0 < wcount)
			{
				do
				{
					wlist = wobj.list;
					if (!this.list[wind].Equals(wlist[wind]))
					{
						GC.KeepAlive(this);
						return false;
					}
					++wind;
				} while (wind < wcount);
			}
			return true;
		}

		/// <summary>
		/// Next ID candidate for Add and Insert; a value below 1 is treated as 1.
		/// </summary>
		private uint newID;
		private List<ArticleMarkGroup> list;
	} // ArticleMarkGroups
} // ValleLia.Tools
