/*
 * Stores pairs of strings under a three-level path of string keys. SetValue creates any missing
 * inner levels before it writes, and the getters walk the same path. When part of a path is
 * missing, the getters return an empty list or null instead of throwing, so callers can list
 * first-level keys, then the second and third levels, and read each value.
 */
using System.Collections.Generic;

namespace ValleLia.Commands.Parts
{

    public class SupportSelectionClassList
    {
        // Declare the Dictionary as a class field
        private Dictionary<string, Dictionary<string, Dictionary<string, System.Tuple<string, string>>>> supportClassList;

        public SupportSelectionClassList()
        {
            supportClassList = new Dictionary<string, Dictionary<string, Dictionary<string, System.Tuple<string, string>>>>();
        }

        public List<string> GetKeys1()
        {
            // Copies the keys into a new list, so changes made to the lookup later don't alter a
            // list already returned. Dictionary key order isn't guaranteed to be sorted.
            List<string> keys1 = new List<string>(this.supportClassList.Keys);
            return keys1;
        }

        public List<string> GetKeys2(string key1)
        {
            // An unknown first key gives an empty list, but a null key makes ContainsKey throw.
            if (!supportClassList.ContainsKey(key1)) return new List<string>();

            List<string> keys1 = new List<string>(this.supportClassList[key1].Keys);
            return keys1;
        }

        public List<string> GetKeys3(string key1, string key2)
        {
            if (!supportClassList.ContainsKey(key1)) return new List<string>();

            Dictionary<string, Dictionary<string, System.Tuple<string, string>>> subSubDirSupports = this.supportClassList[key1];
            if (!subSubDirSupports.ContainsKey(key2)) return new List<string>();

            List<string> keys2 = new List<string>(subSubDirSupports[key2].Keys);
            return keys2;
        }

        public System.Tuple<string, string> GetValue(string key1, string key2, string key3)
        {
            // Checks each level in turn and returns null at the first key that is missing.
            if (!supportClassList.ContainsKey(key1)) return null;

            Dictionary<string, Dictionary<string, System.Tuple<string, string>>> subDirSupports = this.supportClassList[key1];
            if (!subDirSupports.ContainsKey(key2)) return null;

            Dictionary<string, System.Tuple<string, string>> subSubDirSupports = subDirSupports[key2];
            if (!subSubDirSupports.ContainsKey(key3)) return null;

            System.Tuple<string, string> supports = subSubDirSupports[key3];
            return supports;
        }

        public void SetValue(string key1, string key2, string key3, System.Tuple<string, string> value)
        {
            // Builds any missing levels so the final write can't fail on a lookup.
            if (!supportClassList.ContainsKey(key1))
            {
                supportClassList[key1] = new Dictionary<string, Dictionary<string, System.Tuple<string, string>>>();
            }
            Dictionary<string, Dictionary<string, System.Tuple<string, string>>> subDirSupports = supportClassList[key1];

            if (!subDirSupports.ContainsKey(key2))
            {
                subDirSupports[key2] = new Dictionary<string, System.Tuple<string, string>>();
            }

            // Using the indexer replaces an existing pair at the same path.
            subDirSupports[key2][key3] = value;
        }


    }
}
