/*
 * Round-trips a map of circuit-number records to auto-sum equipment records through flat keys: a
 * count under key + "InfoCount", then each pair's value and key fields under one shared indexed
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    public class ElectricBoardManagementAutoSumEquipmentInfos : Dictionary<ElectricCircuitNumberInfo, ElectricBoardManagementAutoSumEquipmentInfo>
    {
        public void Read(DictionaryReader reader, string key)
        {
            // Read replaces the current contents rather than merging into them.
            Clear();

            int InfoCount = 0;
            reader.ReadInt32(key + "InfoCount", ref InfoCount);
            for (int i = 0; i < InfoCount; i++)
            {
                // Key "Board." and i = 0 give "Board.Info.0.", matching the prefix Write uses.
                string subKey = key + "Info." + i + ".";
                ElectricBoardManagementAutoSumEquipmentInfo info = new ElectricBoardManagementAutoSumEquipmentInfo();
                info.Read(reader, subKey);

                ElectricCircuitNumberInfo elecCircuitNumberInfo = new ElectricCircuitNumberInfo();
                elecCircuitNumberInfo.Read(reader, subKey);
                // The indexer lets a later pair with an equal key overwrite an earlier one instead
                // of throwing.
                this[elecCircuitNumberInfo] = info;
            }
        }
        public void Write(DictionaryWriter writer, string key)
        {
            writer.WriteInt32(key + "InfoCount", this.Count);

            // Indices follow the dictionary's enumeration order and run from 0 to Count - 1, the
            // range Read loops over.
            int i = 0;
            foreach (var elecCircuitNumerInfo in Keys)
            {
                string subKey = key + "Info." + i + ".";
                this[elecCircuitNumerInfo].Write(writer, subKey);
                elecCircuitNumerInfo.Write(writer, subKey);
                i++;
            }
        }
    }
}
