/*
 * Holds four lists of property-set mappings and moves them to and from a SettingsProvider under
 * key prefixes. Load and Save use the fixed DefaultKey prefix, while the per-list Load_ methods
 * and the prefixed Save overload let a caller choose another prefix. LoadList and SaveList are the
 * two halves of one key format, each given a converter between the mapping value and its string
 * form. Clone builds fresh lists through CopyList, so the copy's lists and items can change
 * without touching the original.
 */
using System;
using ValleLia.Tools;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// The architecture mappings of an IFC import: which property set item and value of an element
    /// gives a fire proof structure, a fire compartment, a wall kind or a floor material. Each list
    /// is kept in the settings as "&lt;Name&gt;.Count" and "&lt;Name&gt;.PsetName.i", ".PsetItem.i",
    /// ".PsetValue.i", ".Mapping.i".
    /// </summary>
    public class ImportSettings_ArchiInfo
    {
        /// <summary>
        /// Ends in a dot so that list names such as "FireProofStructure." append directly onto it.
        /// </summary>
        private const string DefaultKey = "Cmd.IFCdirect.ImportSettingsDialog.";

        public IfcItemList<FireProofStructure> FireProofStructureList = new IfcItemList<FireProofStructure>();
        public IfcItemList<FireCompartmentType> FireCompartmentList = new IfcItemList<FireCompartmentType>();
        public IfcItemList<string> WallInfoList = new IfcItemList<string>();
        public IfcItemList<string> FloorMaterialInfoList = new IfcItemList<string>();

        public void Load(SettingsProvider settings)
        {
            Load_FireProofStructureList(settings, DefaultKey);
            Load_FireCompartmentList(settings, DefaultKey);
            Load_WallInfoList(settings, DefaultKey);
            Load_FloorMaterialInfoList(settings, DefaultKey);
        }

        public void Save(SettingsProvider settings)
        {
            Save(settings, DefaultKey);
        }

        public void Save(SettingsProvider settings, string prefix)
        {
            // The enum is stored as its integer value; for example, a value of 2 is written as
            // "2".
            SaveList(settings, prefix + "FireProofStructure.", FireProofStructureList, v => ((int)v).ToString());
            // A compartment is written as its type's integer, a bar, then its name, so type 1
            // named X gives "1|X". A null compartment is written as an empty string.
            SaveList(settings, prefix + "FireCompartment.", FireCompartmentList, v => v == null ? "" : ((int)v.Type).ToString() + "|" + v.Name);
            SaveList(settings, prefix + "WallInfo.", WallInfoList, v => v ?? "");
            SaveList(settings, prefix + "FloorMaterialInfo.", FloorMaterialInfoList, v => v ?? "");
        }

        public void Load_FireProofStructureList(SettingsProvider settings, string prefix)
        {
            // Text that does not parse becomes 0 and is cast to the enum, so an empty or malformed
            // entry still yields an item.
            FireProofStructureList = LoadList(settings, prefix + "FireProofStructure.", s => (FireProofStructure)ToInt(s));
        }

        public void Load_FireCompartmentList(SettingsProvider settings, string prefix)
        {
            FireCompartmentList = LoadList(settings, prefix + "FireCompartment.", s =>
            {
                // Splits at the first bar only, so a name that contains further bars stays whole.
                // A string with no bar, including the empty one written for null, loads back as
                // null, which keeps the round trip intact.
                int bar = s.IndexOf('|');
                return bar < 0 ? null : new FireCompartmentType((FireCompartmentDivisionType)ToInt(s.Substring(0, bar)), s.Substring(bar + 1));
            });
        }

        public void Load_WallInfoList(SettingsProvider settings, string prefix)
        {
            WallInfoList = LoadList(settings, prefix + "WallInfo.", s => s);
        }

        public void Load_FloorMaterialInfoList(SettingsProvider settings, string prefix)
        {
            FloorMaterialInfoList = LoadList(settings, prefix + "FloorMaterialInfo.", s => s);
        }

        public ImportSettings_ArchiInfo Clone()
        {
            ImportSettings_ArchiInfo clone = new ImportSettings_ArchiInfo();
            // Enum values are copied and strings are immutable, so they can be shared; only the
            // compartment objects need their own Clone.
            clone.FireProofStructureList = CopyList(FireProofStructureList, v => v);
            clone.FireCompartmentList = CopyList(FireCompartmentList, v => v == null ? null : v.Clone());
            clone.WallInfoList = CopyList(WallInfoList, v => v);
            clone.FloorMaterialInfoList = CopyList(FloorMaterialInfoList, v => v);
            return clone;
        }

        private static int ToInt(string s)
        {
            int value;
            // Returns 0 for null, empty or non-numeric text instead of throwing.
            return int.TryParse(s, out value) ? value : 0;
        }

        private static IfcItemList<T> LoadList<T>(SettingsProvider settings, string key, Func<string, T> mapping)
        {
            IfcItemList<T> list = new IfcItemList<T>();
            // A missing Count reads as 0 and gives an empty list. Items are read at indexes 0 to
            // Count-1, with "" passed as the default for each field key.
            int count = settings.GetInt32(key + "Count", 0);
            for (int i = 0; i < count; i++)
            {
                IfcItem<T> item = new IfcItem<T>();
                item.PsetName = settings.GetString(key + "PsetName." + i, "");
                item.PsetItem = settings.GetString(key + "PsetItem." + i, "");
                item.PsetValue = settings.GetString(key + "PsetValue." + i, "");
                item.MappingValue = mapping(settings.GetString(key + "Mapping." + i, ""));
                list.Add(item);
            }
            return list;
        }

        private static void SaveList<T>(SettingsProvider settings, string key, IfcItemList<T> list, Func<T, string> mapping)
        {
            // Count is written first. Keys beyond a smaller new count are left in place, but
            // LoadList never reads past Count.
            settings.set_Int32(key + "Count", list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                // Null property-set fields are written as empty strings, so they load back as ""
                // rather than null.
                settings.set_String(key + "PsetName." + i, list[i].PsetName ?? "");
                settings.set_String(key + "PsetItem." + i, list[i].PsetItem ?? "");
                settings.set_String(key + "PsetValue." + i, list[i].PsetValue ?? "");
                settings.set_String(key + "Mapping." + i, mapping(list[i].MappingValue));
            }
        }

        private static IfcItemList<T> CopyList<T>(IfcItemList<T> list, Func<T, T> copy)
        {
            IfcItemList<T> result = new IfcItemList<T>();
            foreach (IfcItem<T> item in list)
            {
                // Each item is a new IfcItem, so editing an item in the clone leaves the source
                // item unchanged.
                result.Add(new IfcItem<T> { PsetName = item.PsetName, PsetItem = item.PsetItem, PsetValue = item.PsetValue, MappingValue = copy(item.MappingValue) });
            }
            return result;
        }
    }
}
