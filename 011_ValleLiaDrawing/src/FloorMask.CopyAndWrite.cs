using System;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	public partial class FloorMask
	{
		/// <summary>
		/// Moves the older per-layer form (dictionary) into the pooled form; layers with the same
		/// names share one set.
		/// </summary>
		private void Convert ()
		{
			Dictionary<uint, List<string>> old = dictionary;
			dictionary = null;
			foreach (KeyValuePair<uint, List<string>> item in old)
			{
				StringCollection names = new StringCollection ();
				foreach (string name in item.Value)
				{
					if (!string.IsNullOrEmpty (name) && !names.Contains (name))
						names.Add (name);
				}
				SetFloorNames (item.Key, names);
			}
		}


		/// <summary>
		/// Re-keys the layer IDs by the table (old ID -> new ID; IDs not in it are kept). Of layers
		/// merged into one, the floors of the layer mapped onto it win.
		/// </summary>
		public void ReplaceIDs (Dictionary<uint, uint> table)
		{
			if (dictionary != null)
				Convert ();
			if (indexDictionary == null)
				return;
			var replaced = new Dictionary<uint, int> ();
			foreach (KeyValuePair<uint, int> item in indexDictionary)
			{
				if (!table.ContainsKey (item.Key))
					replaced[item.Key] = item.Value;
			}
			foreach (KeyValuePair<uint, int> item in indexDictionary)
			{
				if (table.TryGetValue (item.Key, out uint id))
					replaced[id] = item.Value;
			}
			indexDictionary = replaced;
		}


		/// <summary>
		/// Drops the layers that are not among ids (layers no longer in the drawing).
		/// </summary>
		public void RemoveNoExistenceID (UInt32Collection ids)
		{
			if (dictionary != null)
				Convert ();
			if (indexDictionary == null)
				return;
			foreach (uint id in new List<uint> (indexDictionary.Keys))
			{
				if (!ids.Contains (id))
					indexDictionary.Remove (id);
			}
		}


		/// <summary>
		/// Replaces the target's contents by a copy of these (the pair of Clone).
		/// </summary>
		public void CopyTo (FloorMask mask)
		{
			if (dictionary != null)
				Convert ();
			mask.Clear ();
			if (floorNamesList != null)
			{
				mask.floorNamesList = new List<StringCollection> (floorNamesList.Count);
				foreach (StringCollection names in floorNamesList)
				{
					StringCollection copy = new StringCollection ();
					foreach (string name in names)
						copy.Add (name);
					mask.floorNamesList.Add (copy);
				}
			}
			if (indexDictionary != null)
				mask.indexDictionary = new Dictionary<uint, int> (indexDictionary);
		}


		/// <summary>
		/// Writes the pooled form that Read reads: key + "Count", key + "Names" + i, key + "IDs",
		/// key + "Indices".
		/// </summary>
		public void Write (DictionaryWriter writer, string key)
		{
			if (dictionary != null)
				Convert ();
			int count = floorNamesList == null ? 0 : floorNamesList.Count;
			writer.WriteInt32 (key + "Count", count);
			for (int i = 0; i < count; i++)
			{
				string[] names = new string[floorNamesList[i].Count];
				floorNamesList[i].CopyTo (names, 0);
				writer.WriteStringArray (key + "Names" + i, names);
			}
			if (indexDictionary != null)
			{
				uint[] ids = new uint[indexDictionary.Count];
				uint[] indices = new uint[indexDictionary.Count];
				int n = 0;
				foreach (KeyValuePair<uint, int> item in indexDictionary)
				{
					ids[n] = item.Key;
					indices[n] = (uint) item.Value;
					n++;
				}
				writer.WriteUInt32Array (key + "IDs", ids);
				writer.WriteUInt32Array (key + "Indices", indices);
			}
		}


		/// <summary>
		/// Drops the names that are no floor of the height setting; a layer left with no names
		/// loses its entry (all its floors shown).
		/// </summary>
		public void RemoveNotUsedFloorName (FloorHeightSetting floorHeightSetting)
		{
			if (dictionary != null)
				Convert ();
			if (indexDictionary == null)
				return;
			HashSet<string> used = new HashSet<string> ();
			for (int i = 0; i < floorHeightSetting.FloorCount; i++)
				used.Add (floorHeightSetting.get_FloorName (i));
			foreach (uint layerID in new List<uint> (indexDictionary.Keys))
			{
				StringCollection names = new StringCollection ();
				foreach (string name in floorNamesList[indexDictionary[layerID]])
				{
					if (used.Contains (name))
						names.Add (name);
				}
				SetFloorNames (layerID, names);
			}
		}
	}
}
