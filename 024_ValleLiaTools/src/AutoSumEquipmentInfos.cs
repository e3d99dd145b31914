/*
 * Stores automatic-sum equipment settings keyed by circuit-number info. The settings are written
 * to and read from dictionary storage as a count plus one numbered key prefix per entry, and Read
 * and Write use the same key scheme.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ValleLia.Tools
{
	[DefaultMember("Item")]
	public class AutoSumEquipmentInfos :
		Dictionary<ElectricCircuitNumberInfo, AutoSumEquipmentInfo>
	{
		public void Read(DictionaryReader reader, string key)
		{
			// Clearing first makes a read replace the current contents. A key read later that
			// equals an earlier one overwrites that entry through the indexer.
			base.Clear();
			int count = 0;
			reader.ReadInt32(string.Concat(key, "InfoCount"), ref count);
			for (int i = 0; i < count; i++)
			{
				// For key "A" and i = 0 the prefix is "AInfo.0.", and both the value and its key
				// object are stored under it.
				string str = string.Concat(key, "Info.", i, ".");
				AutoSumEquipmentInfo autoSumEquipmentInfo = new AutoSumEquipmentInfo();
				autoSumEquipmentInfo.Read(reader, str);
				ElectricCircuitNumberInfo electricCircuitNumberInfo = new ElectricCircuitNumberInfo();
				electricCircuitNumberInfo.Read(reader, str);
				this[electricCircuitNumberInfo] = autoSumEquipmentInfo;
			}
		}

		public void Write(DictionaryWriter writer, string key)
		{
			writer.WriteInt32(string.Concat(key, "InfoCount"), base.Count);
			int index = 0;
			foreach (ElectricCircuitNumberInfo key1 in base.Keys)
			{
				string str = string.Concat(key, "Info.", index, ".");
				this[key1].Write(writer, str);
				key1.Write(writer, str);
				index++;
			}
		}
	}
}
