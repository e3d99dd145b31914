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
