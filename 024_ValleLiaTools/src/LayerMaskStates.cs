/*
 * Maps a pair of 32-bit IDs to a mask state, packing the pair into one 64-bit dictionary key with
 * the first ID in the high half. Load replaces the contents from a SettingsProvider. Save writes
 * them back under a caller's prefix as a Count entry plus, for each index, a key entry and a byte
 * entry.
 */
using System;
using System.Collections.Generic;
namespace ValleLia.Tools {
	public class LayerMaskStates {
		private Dictionary<UInt64, LayerMaskState> dictionary;
		public LayerMaskStates() {
			dictionary = new Dictionary<UInt64, LayerMaskState>();
		}
		public LayerMaskState this[UInt32 externalID, UInt32 layerID] {
			get {
				// The UInt64 cast must come before the shift, because C# masks a 32-bit shift
				// count, so uint << 32 leaves the value unchanged. Example: IDs 2 and 5 give
				// 0x0000000200000005. A missing pair throws KeyNotFoundException, while the setter
				// adds or overwrites.
				LayerMaskState value_ = dictionary[(UInt64)externalID << 32 | layerID];
				GC.KeepAlive(this);
				return value_;
			}
			set {
				dictionary[(UInt64)externalID << 32 | layerID] = value;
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
		public bool TryGetState(UInt32 externalID, UInt32 layerID, ref LayerMaskState state) {
			bool succeeded = dictionary.TryGetValue((UInt64)externalID << 32 | layerID, out state);
			GC.KeepAlive(this);
			return succeeded;
		}
		public bool Contains(UInt32 externalID, UInt32 layerID) {
			bool contains = dictionary.ContainsKey((UInt64)externalID << 32 | layerID);
			GC.KeepAlive(this);
			return contains;
		}
		public void Add(UInt32 externalID, UInt32 layerID, LayerMaskState state) {
			// Throws if the pair is already present; the indexer setter overwrites instead.
			dictionary.Add((UInt64)externalID << 32 | layerID, state);
			GC.KeepAlive(this);
		}
		public bool Remove(UInt32 externalID, UInt32 layerID) {
			bool removed = dictionary.Remove((UInt64)externalID << 32 | layerID);
			GC.KeepAlive(this);
			return removed;
		}
		public void Clear() {
			dictionary.Clear();
			GC.KeepAlive(this);
		}
		private UInt64 GetKey(UInt32 externalID, UInt32 layerID) {
			return (UInt64)externalID << 32 | layerID;
		}
		public void Load(string key, SettingsProvider settings) {
			dictionary.Clear();
			Int32 count = 0;
			string name = key + "Count";
			settings.GetValue(name, ref count);
			// With prefix "m" the loop reads "m0.Key" and "m0", then "m1.Key" and "m1", and so on;
			// a repeated saved key makes Dictionary.Add throw.
			for (Int32 i = 0; i < count; ++i) {
				UInt64 stateKey = 0;
				name = key + i + ".Key";
				settings.GetValue(name, ref stateKey);
				Byte stateData = 0;
				name = key + i;
				settings.GetValue(name, ref stateData);
				LayerMaskState maskState = (LayerMaskState)stateData;
				dictionary.Add(stateKey, maskState);
			}
			GC.KeepAlive(this);
		}
		public void Save(string key, SettingsProvider settings) {
			Int32 count = 0;
			foreach (KeyValuePair<UInt64, LayerMaskState> i in dictionary) {
				string name = key + count + ".Key";
				settings.SetValue(name, i.Key);
				Byte stateData = (Byte)i.Value;
				name = key + count;
				settings.SetValue(name, stateData);
				++count;
			}
			// Count is written last; index entries beyond it from an earlier, larger save stay in
			// the settings, but Load never reads them.
			string name2 = key + "Count";
			settings.SetValue(name2, count);
			GC.KeepAlive(this);
		}
	}
}// ValleLia.Tools
