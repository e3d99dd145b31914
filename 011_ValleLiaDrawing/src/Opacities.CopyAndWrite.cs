using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	public partial class Opacities
	{
		/// <summary>
		/// Replaces the target's opacities by these.
		/// </summary>
		public void CopyTo(Opacities opacities)
		{
			opacities.dictionary = new Dictionary<uint, short>(this.dictionary);
		}

		/// <summary>
		/// Same opacity for the same IDs (Equals(Opacities) compares through it); a null set
		/// counts as equal to an empty one.
		/// </summary>
		public static bool Equals(Opacities opacities1, Opacities opacities2)
		{
			if (opacities1 == null || opacities2 == null)
			{
				return (opacities1 == null || opacities1.IsEmpty) && (opacities2 == null || opacities2.IsEmpty);
			}
			if (opacities1.dictionary.Count != opacities2.dictionary.Count)
			{
				return false;
			}
			foreach (KeyValuePair<uint, short> item in opacities1.dictionary)
			{
				if (!opacities2.dictionary.TryGetValue(item.Key, out short opacity) || opacity != item.Value)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Re-keys the layer IDs by the table (IDs not in the table are kept).
		/// </summary>
		public void ReplaceIDs(Dictionary<uint, uint> tableNewToMain)
		{
			var replaced = new Dictionary<uint, short>();
			foreach (KeyValuePair<uint, short> item in this.dictionary)
			{
				uint id;
				replaced[tableNewToMain.TryGetValue(item.Key, out id) ? id : item.Key] = item.Value;
			}
			this.dictionary = replaced;
		}

		/// <summary>
		/// The key layout Read reads: key + "Count", then key + i + "." + "ID" / "Opacity".
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			writer.WriteInt32(key + "Count", this.dictionary.Count);
			int i = 0;
			foreach (KeyValuePair<uint, short> item in this.dictionary)
			{
				string arg = key + i.ToString() + ".";
				writer.WriteID(arg + "ID", item.Key);
				writer.WriteInt16(arg + "Opacity", item.Value);
				i++;
			}
		}
	}
}
