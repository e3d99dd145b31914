using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	public partial class Mask
	{
		/// <summary>
		/// Replaces the target's flags by these (the pair of Clone).
		/// </summary>
		public void CopyTo(Mask mask)
		{
			mask.m_dictionary = new Dictionary<uint, Mask.Flags>(this.m_dictionary);
		}

		/// <summary>
		/// Re-keys the layer IDs by the table (old ID -> new ID; IDs not in it are kept). Layers
		/// merged into one keep the flags of both.
		/// </summary>
		public void ReplaceIDs(Dictionary<uint, uint> table)
		{
			var replaced = new Dictionary<uint, Mask.Flags>();
			foreach (KeyValuePair<uint, Mask.Flags> item in this.m_dictionary)
			{
				uint id = table.TryGetValue(item.Key, out uint newID) ? newID : item.Key;
				replaced[id] = replaced.TryGetValue(id, out Mask.Flags flags) ? flags | item.Value : item.Value;
			}
			this.m_dictionary = replaced;
		}

		/// <summary>
		/// Same flags for the same IDs (Equals(Mask) and ExternalMask.Equals compare through it);
		/// a null mask counts as equal to an empty one, as ExternalMask.Equals has it.
		/// </summary>
		public static bool Equals(Mask mask1, Mask mask2)
		{
			if (mask1 == null || mask2 == null)
			{
				return (mask1 == null || mask1.IsEmpty) && (mask2 == null || mask2.IsEmpty);
			}
			if (mask1.m_dictionary.Count != mask2.m_dictionary.Count)
			{
				return false;
			}
			foreach (KeyValuePair<uint, Mask.Flags> item in mask1.m_dictionary)
			{
				if (!mask2.m_dictionary.TryGetValue(item.Key, out Mask.Flags flags) || flags != item.Value)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The key layout Read(SettingsProvider, key) reads: key + "Count", then key + i + "." + "ID" / "Flag".
		/// </summary>
		public void Write(SettingsProvider settings, string key)
		{
			settings.set_Int32(key + "Count", this.m_dictionary.Count);
			int i = 0;
			foreach (KeyValuePair<uint, Mask.Flags> item in this.m_dictionary)
			{
				string key1 = key + i.ToString() + ".";
				settings.set_UInt32(key1 + "ID", item.Key);
				settings.SetValue(key1 + "Flag", item.Value);
				i++;
			}
		}

		/// <summary>
		/// The key layout Read(DictionaryReader, key) reads.
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			writer.WriteInt32(key + "Count", this.m_dictionary.Count);
			int i = 0;
			foreach (KeyValuePair<uint, Mask.Flags> item in this.m_dictionary)
			{
				string key1 = key + i.ToString() + ".";
				writer.WriteID(key1 + "ID", item.Key);
				writer.WriteEnum(key1 + "Flag", item.Value);
				i++;
			}
		}
	}
}
