/*
 * Holds one folder of parts search items as a data-contract type. It keeps a list for
 * serialization and order, plus an ID-to-index map for lookup. Add, Remove and Clear keep both in
 * step and maintain each item's Parent link. OnDeserialized rebuilds the map and the links after
 * loading, since neither is serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace ValleLia.Tools {
	[DataContract(Name = "Folder",
		Namespace = "")]
	public sealed class PartsSearchFolder : IEnumerable<PartsSearchItem> {
		[IgnoreDataMember]
		private PartsSearchSheet parent;
		[DataMember(Name = "ID")]
		private string id;
		/// <summary>
		/// Bit 0 is IsUserParts, bit 1 is IsParametric and bit 31 is Hidden. With EmitDefaultValue
		/// false, a zero value is left out of the stream.
		/// </summary>
		[DataMember(Name = "Flags",
			EmitDefaultValue = false)]
		private uint flags;
		[DataMember(Name = "Items")]
		private List<PartsSearchItem> items;
		[IgnoreDataMember]
		private Dictionary<string, int> itemIndices;

		public PartsSearchFolder(string id) {
			if (id == null) throw new ArgumentNullException("id");
			if (id.Length == 0) throw new ArgumentException();
			this.id = id;
			flags = 0;
			items = new List<PartsSearchItem>();
			itemIndices = new Dictionary<string, int>();
		}

		public PartsSearchSheet Parent {
			get { return parent; }
			internal set { parent = value; }
		}
		public string ID {
			get { return id; }
		}
		public bool IsUserParts {
			[return: MarshalAs(UnmanagedType.U1)]
			get { return GetFlag(1 << 0); }
			[param: MarshalAs(UnmanagedType.U1)]
			set { SetFlag(1 << 0, value); }
		}
		public bool IsParametric {
			[return: MarshalAs(UnmanagedType.U1)]
			get { return GetFlag(1 << 1); }
			[param: MarshalAs(UnmanagedType.U1)]
			set { SetFlag(1 << 1, value); }
		}
		public bool Hidden {
			[return: MarshalAs(UnmanagedType.U1)]
			get { return GetFlag(1u << 31); }
			[param: MarshalAs(UnmanagedType.U1)]
			set { SetFlag(1u << 31, value); }
		}

		public PartsSearchItem FindItem(string itemID) {
			int index;
			if (itemIndices.TryGetValue(itemID, out index)) {
				var ret = items[index];
				GC.KeepAlive(this);
				return ret;
			} else {
				GC.KeepAlive(this);
				return null;
			}
		}

		/// <summary>
		/// The index is registered before the list grows, so a duplicate ID throws from
		/// Dictionary.Add and leaves the list unchanged. Only then is the item removed from its
		/// previous folder and linked here.
		/// </summary>
		public void Add(PartsSearchItem item) {
			var index = items.Count;
			itemIndices.Add(item.ID, index);
			items.Add(item);
			if (item.Parent != null) item.Parent.Remove(item.ID);
			item.Parent = this;
		}

		/// <summary>
		/// After RemoveAt every later item shifts down one place, so their indices are rewritten.
		/// For example, removing "a" from [a, b, c] leaves b at 0 and c at 1. Unknown IDs are
		/// ignored.
		/// </summary>
		public void Remove(string itemID) {
			int index;
			if (itemIndices.TryGetValue(itemID, out index)) {
				if (itemIndices.Remove(itemID)) {
					items[index].Parent = null;
					items.RemoveAt(index);
					int next = index;
					if (next < items.Count) do {
							itemIndices[items[next].ID] = next;
						} while (++next < items.Count);
				}
			}
			GC.KeepAlive(this);
		}

		public void Clear() {
			for (int i = 0; i < items.Count; ++i)
				items[i].Parent = null;
			items.Clear();
			itemIndices.Clear();
			GC.KeepAlive(this);
		}

		public IEnumerator<PartsSearchItem> GetEnumerator() {
			var ret = items.GetEnumerator();
			GC.KeepAlive(this);
			return ret;
		}
		protected System.Collections.IEnumerator GetEnumerator_() {
			return GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator_();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool GetFlag(uint mask) {
			return (flags & mask) != 0;
		}
		private void SetFlag(uint mask, [MarshalAs(UnmanagedType.U1)] bool value) {
			if (value) flags |= mask;
			else flags &= ~mask;
		}

		/// <summary>
		/// Runs after DataContractSerializer fills the fields without calling the constructor, so
		/// itemIndices is null until this point. If two stored items share an ID, the later index
		/// wins.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context) {
			for (int i = 0; i < items.Count; ++i)
				items[i].Parent = this;
			itemIndices = new Dictionary<string, int>(items.Capacity);
			for (int i = 0; i < items.Count; ++i)
				itemIndices[items[i].ID] = i;
			GC.KeepAlive(this);
		}
	}
}
