/*
 * Groups LayerMaskStates objects under a second packed key, with the layout ID in the high 32 bits
 * and the viewport ID in the low 32 bits. Persistence nests: each entry's states are saved and
 * loaded under the prefix key + index + ".", so their own names sit below the collection's. The
 * static Contains checks the saved settings for a pair without loading anything.
 */
using System;
using System.Collections.Generic;
namespace ValleLia.Tools {
	public class LayerMaskStatesCollection {
		private Dictionary<UInt64, LayerMaskStates> dictionary;
		public LayerMaskStatesCollection() {
			dictionary = new Dictionary<UInt64, LayerMaskStates>();
		}
		public LayerMaskStates this[UInt32 layoutID, UInt32 viewportID] {
			get {
				LayerMaskStates value_ = dictionary[(UInt64)layoutID << 32 | viewportID];
				GC.KeepAlive(this);
				return value_;
			}
			set {
				dictionary[(UInt64)layoutID << 32 | viewportID] = value;
				GC.KeepAlive(this);
			}
		}
		public int Count {
			get {
				int count = dictionary.Count;
				GC.KeepAlive(this);
				return count;
			}
		}
		public bool TryGetStates(UInt32 layoutID, UInt32 viewportID, ref LayerMaskStates states) {
			bool succeeded = dictionary.TryGetValue((UInt64)layoutID << 32 | viewportID, out states);
			GC.KeepAlive(this);
			return succeeded;
		}
		/// <summary>
		/// Scans only the saved ".Key" entries up to the stored Count, so it reflects what was last
		/// saved, not any collection in memory.
		/// </summary>
		public static bool Contains(string key, SettingsProvider settings, UInt32 layoutID, UInt32 viewportID) {
			UInt64 key_ = (UInt64)layoutID << 32 | viewportID;
			Int32 count = 0;
			string name = key + "Count";
			settings.GetValue(name, ref count);
			for (Int32 i = 0; i < count; ++i) {
				UInt64 itemKey = 0;
				name = key + i + ".Key";
				settings.GetValue(name, ref itemKey);
				if (key_ == itemKey) {
					return true;
				}
			}
			return false;
		}
		public bool Contains(UInt32 layoutID, UInt32 viewportID) {
			bool contains = dictionary.ContainsKey((UInt64)layoutID << 32 | viewportID);
			GC.KeepAlive(this);
			return contains;
		}
		/// <summary>
		/// Throws if the pair is already present; the indexer setter overwrites instead.
		/// </summary>
		public void Add(UInt32 layoutID, UInt32 viewportID, LayerMaskStates states) {
			dictionary.Add((UInt64)layoutID << 32 | viewportID, states);
			GC.KeepAlive(this);
		}
		public bool Remove(UInt32 layoutID, UInt32 viewportID) {
			bool removed = dictionary.Remove((UInt64)layoutID << 32 | viewportID);
			GC.KeepAlive(this);
			return removed;
		}
		public bool RemoveLayout(UInt32 layoutID) {
			// Keys are copied first because removing from a dictionary while enumerating its Keys
			// throws InvalidOperationException.
			UInt64[] keys = new UInt64[dictionary.Count];
			dictionary.Keys.CopyTo(keys, 0);
			bool removed = false;
			for (Int32 i = 0; i < keys.Length; ++i) {
				UInt64 key_ = keys[i];
				// Shifting right by 32 keeps the layout half: key 0x0000000100000002 gives layout
				// 1, and its viewport 2 is what the UInt32 cast in RemoveViewport reads.
				if (key_ >> 32 == layoutID) {
					dictionary.Remove(key_);
					removed = true;
				}
			}
			GC.KeepAlive(this);
			return removed;
		}
		public bool RemoveViewport(UInt32 viewportID) {
			UInt64[] keys = new UInt64[dictionary.Count];
			dictionary.Keys.CopyTo(keys, 0);
			bool removed = false;
			for (Int32 i = 0; i < keys.Length; ++i) {
				UInt64 key_ = keys[i];
				if ((UInt32)key_ == viewportID) {
					dictionary.Remove(key_);
					removed = true;
				}
			}
			GC.KeepAlive(this);
			return removed;
		}
		public void Clear() {
			dictionary.Clear();
			GC.KeepAlive(this);
		}
		private static UInt64 GetKey(UInt32 layoutID, UInt32 viewportID) {
			return (UInt64)layoutID << 32 | viewportID;
		}
		public void Load(string key, SettingsProvider settings) {
			dictionary.Clear();
			Int32 count = 0;
			string name = key + "Count";
			settings.GetValue(name, ref count);
			for (Int32 i = 0; i < count; ++i) {
				UInt64 itemKey = 0;
				name = key + i + ".Key";
				settings.GetValue(name, ref itemKey);
				LayerMaskStates states = new LayerMaskStates();
				// With prefix "c", entry 0 stores its key at "c0.Key" and its states under "c0.",
				// that is "c0.Count", "c0.0.Key", "c0.0" and so on.
				states.Load(key + i + ".", settings);
				dictionary.Add(itemKey, states);
			}
			GC.KeepAlive(this);
		}
		public void Save(string key, SettingsProvider settings) {
			Int32 count = 0;
			foreach (KeyValuePair<UInt64, LayerMaskStates> i in dictionary) {
				string name = key + count + ".Key";
				settings.SetValue(name, i.Key);
				i.Value.Save(key + count + ".", settings);
				++count;
			}
			string name2 = key + "Count";
			settings.SetValue(name2, count);
			GC.KeepAlive(this);
		}
	}
}// ValleLia.Tools
