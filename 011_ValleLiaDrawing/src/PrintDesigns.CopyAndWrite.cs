using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	public partial class PrintDesigns
	{
		/// <summary>
		/// Replaces the target's settings by copies of these.
		/// </summary>
		public void CopyTo(PrintDesigns printDesigns)
		{
			printDesigns.printDesigns.Clear();
			foreach (KeyValuePair<uint, PrintDesign> item in this.printDesigns)
			{
				PrintDesign pd = new PrintDesign();
				item.Value.CopyTo(pd);
				printDesigns.printDesigns[item.Key] = pd;
			}
		}

		/// <summary>
		/// Re-keys the layer IDs by the table (old ID -> new ID; IDs not in it are kept). Of layers
		/// merged into one, the setting of the layer mapped onto it wins.
		/// </summary>
		public void ReplaceIDs(Dictionary<uint, uint> table)
		{
			var replaced = new Dictionary<uint, PrintDesign>();
			foreach (KeyValuePair<uint, PrintDesign> item in this.printDesigns)
			{
				if (!table.ContainsKey(item.Key) && !replaced.ContainsKey(item.Key))
				{
					replaced[item.Key] = item.Value;
				}
			}
			foreach (KeyValuePair<uint, PrintDesign> item in this.printDesigns)
			{
				if (table.TryGetValue(item.Key, out uint id))
				{
					replaced[id] = item.Value;
				}
			}
			this.printDesigns.Clear();
			foreach (KeyValuePair<uint, PrintDesign> item in replaced)
			{
				this.printDesigns[item.Key] = item.Value;
			}
		}

		/// <summary>
		/// The key layout Read reads: key + "Count", then key + i + ".ID" and the item under key + i + ".".
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			writer.WriteInt32(key + "Count", this.printDesigns.Count);
			int i = 0;
			foreach (KeyValuePair<uint, PrintDesign> item in this.printDesigns)
			{
				string k = key + i.ToString();
				writer.WriteID(k + ".ID", item.Key);
				item.Value.Write(writer, k + ".");
				i++;
			}
		}
	}
}
