/*
 * Represents one parts search sheet, the unit the database saves and loads, holding an ordered
 * folder list plus an ID-to-index map. Like a folder over its items, it keeps the list, the map
 * and each folder's Parent link in step on Add, Remove and Clear. It rebuilds the map and links in
 * OnDeserialized. New sheets get version "1.0"; loaded sheets keep the version read from the
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValleLia.Tools {
	[DataContract(Name = "Sheet",
		Namespace = "")]
	public sealed class PartsSearchSheet : IEnumerable<PartsSearchFolder> {
		private const string CurrentVersion = "1.0";
		[DataMember(Name = "Version")]
		private string version;
		[IgnoreDataMember]
		private PartsSearchDatabase parent;
		[DataMember(Name = "ID")]
		private string id;
		[DataMember(Name = "Folders")]
		private List<PartsSearchFolder> folders;
		[IgnoreDataMember]
		private Dictionary<string, int> folderIndices;

		public PartsSearchSheet(string id) {
			if (id == null) throw new ArgumentNullException("id");
			if (id.Length == 0) throw new ArgumentException();
			this.version = CurrentVersion;
			this.id = id;
			folders = new List<PartsSearchFolder>();
			folderIndices = new Dictionary<string, int>();
		}

		public string Version {
			get { return version; }
		}
		public PartsSearchDatabase Parent {
			get { return parent; }
			internal set { parent = value; }
		}
		public string ID {
			get { return id; }
		}

		/// <summary>
		/// Returns null when either the folder or the item is missing.
		/// </summary>
		public PartsSearchItem FindItem(string folderID, string itemID) {
			var folder = FindFolder(folderID);
			if (folder == null) return null;
			var ret = folder.FindItem(itemID);
			GC.KeepAlive(this);
			return ret;
		}
		public PartsSearchFolder FindFolder(string folderID) {
			int index;
			if (folderIndices.TryGetValue(folderID, out index)) {
				var ret = folders[index];
				GC.KeepAlive(this);
				return ret;
			} else {
				GC.KeepAlive(this);
				return null;
			}
		}

		/// <summary>
		/// A duplicate folder ID throws before the list changes. Otherwise the folder is detached
		/// from its old sheet and linked here.
		/// </summary>
		public void Add(PartsSearchFolder folder) {
			var index = folders.Count;
			folderIndices.Add(folder.ID, index);
			folders.Add(folder);
			if (folder.Parent != null) folder.Parent.Remove(folder.ID);
			folder.Parent = this;
		}

		/// <summary>
		/// Later folders shift down after RemoveAt, so each one from the removal point to the end
		/// is re-indexed.
		/// </summary>
		public void Remove(string folderID) {
			int index;
			if (folderIndices.TryGetValue(folderID, out index)) {
				if (folderIndices.Remove(folderID)) {
					folders[index].Parent = null;
					folders.RemoveAt(index);
					int next = index;
					if (next < folders.Count) do {
							folderIndices[folders[next].ID] = next;
						} while (++next < folders.Count);
				}
			}
			GC.KeepAlive(this);
		}

		public void Clear() {
			for (int i = 0; i < folders.Count; ++i)
				folders[i].Parent = null;
			folders.Clear();
			folderIndices.Clear();
			GC.KeepAlive(this);
		}

		public IEnumerator<PartsSearchFolder> GetEnumerator() {
			var ret = folders.GetEnumerator();
			GC.KeepAlive(this);
			return ret;
		}
		protected System.Collections.IEnumerator GetEnumerator_() {
			return GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator_();
		}

		/// <summary>
		/// Deserialization skips the constructor and the ignored fields, so the map and the parent
		/// links are rebuilt here. The link to the database is set by the loader afterwards.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context) {
			for (int i = 0; i < folders.Count; ++i)
				folders[i].Parent = this;
			folderIndices = new Dictionary<string, int>(folders.Capacity);
			for (int i = 0; i < folders.Count; ++i)
				folderIndices[folders[i].ID] = i;
			GC.KeepAlive(this);
		}
	}
}
