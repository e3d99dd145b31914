/*
 * Stores property values in two levels. IfcPropertySets maps a set name to an IfcPropertySet, and
 * each IfcPropertySet maps an item name to an IfcPropertySetValue whose entry 0 is the value text.
 * Add files each value under its own PsetName and ItemName. The typed getters read only entry 0
 * and fall back to the caller's default when the item is missing or empty. GetPSetList gathers
 * matching values, with "*" as a wildcard, and records a "PsetName|||ItemName" key for each one in
 * the caller's StringCollection, so repeated calls that share that collection skip values already
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands.IFCdirect
{
    public class IfcPropertySet:Dictionary<string,IfcPropertySetValue>
    {
        public string PsetName;
        public double GetDouble( string itemName,double value)
        {
            IfcPropertySetValue pv = null;
            if (TryGetValue(itemName, out pv))
            {
                if (pv.Count > 0)
                {
                    return StringConvert.ToDouble(pv[0]);
                }
                else
                {
                    return value;
                }
            }
            return value;
            
        }
        /// <summary>
        /// Same lookup as GetDouble, but it returns entry 0 as text without conversion.
        /// </summary>
        public string GetString(string itemName, string value)
        {
            IfcPropertySetValue pv = null;
            if (TryGetValue(itemName, out pv))
            {
                if (pv.Count > 0)
                {
                    return pv[0];
                }
                else
                {
                    return value;
                }
            }
            return value;
        }
        /// <summary>
        /// Parses entry 0 with Point.Parse; the default is used only when the item is missing or
        /// has no entries.
        /// </summary>
        public Point GetPoint(string itemName, Point value)
        {
            IfcPropertySetValue pv = null;
            if (TryGetValue(itemName, out pv))
            {
                if (pv.Count > 0)
                {
                    return Point.Parse(pv[0]);
                }
                else
                {
                    return value;
                }
                
            }
            return value;
        }

        /// <summary>
        /// With itemName "*" every value in this set is considered, otherwise only the exact key.
        /// For example, if the first call returns a value with PsetName "A" and ItemName "W", it
        /// adds "A|||W" to idsSet, and a later call with the same idsSet leaves that value out.
        /// </summary>
        public IfcPropertySetList GetPSetList(StringCollection idsSet, string itemName)
        {
            IfcPropertySetValue pv = null;
            IfcPropertySetList list = new IfcPropertySetList();
            if (itemName == "*")
            {
                foreach (var p in this.Values)
                {
                    // The key is built from the value's own PsetName and ItemName fields, not from
                    // this dictionary's key or this set's PsetName.
                    string name = p.PsetName + "|||" + p.ItemName;
                    if (idsSet.Contains(name))
                    {
                        //ignore
                    }
                    else
                    {
                        name = p.PsetName + "|||" + p.ItemName;
                        idsSet.Add(name);
                        list.Add(p);
                    }
                }
            }
            else
            {
                pv = null;
                if (TryGetValue(itemName, out pv))
                {
                    string name = pv.PsetName + "|||" + pv.ItemName;
                    if (idsSet.Contains(name))
                    {
                        //ignore
                    }
                    else
                    {
                        name = pv.PsetName + "|||" + pv.ItemName;
                        idsSet.Add(name);
                        list.Add(pv);
                    }
                }
            }
            return list;
        }
    }
    public class IfcPropertySets : Dictionary<string, IfcPropertySet>
    {
        /// <summary>
        /// Returns true only when both the set and the item exist. When the set exists but the item
        /// does not, the inner TryGetValue sets value to null; when the set is missing, value is
        /// left unchanged.
        /// </summary>
        public bool TryGetValue(string psetName, string itemName, ref IfcPropertySetValue value)
        {
            IfcPropertySet pset = null;
            if (TryGetValue(psetName,out pset))
            {
                if (pset.TryGetValue(itemName, out value))
                {
                    return true;
                }
            }
            return false;
        }

        public IfcPropertySetList GetPSetList(StringCollection idsSet, string psetName, string itemName)
        {
            IfcPropertySetList list = new IfcPropertySetList();
            IfcPropertySet pset = null;
            // With "*" for the set name, every set is visited and itemName is passed on to each
            // one, so "*" with "*" returns every value whose key is not yet in idsSet, in
            // dictionary enumeration order.
            if (psetName == "*")
            {
                foreach (var pv in this.Values)
                {
                    list.AddRange(pv.GetPSetList(idsSet, itemName));
                }
            }
            else
            {
                pset = null;
                if (TryGetValue(psetName, out pset))
                {
                    list.AddRange(pset.GetPSetList(idsSet, itemName));
                }
            }
            return list;
        }

        /// <summary>
        /// Creates the inner set the first time a PsetName appears and gives it that name. A later
        /// value with the same PsetName and ItemName replaces the earlier one.
        /// </summary>
        public void Add(IfcPropertySetValue value)
        {
            IfcPropertySet set = null;
            if (!TryGetValue(value.PsetName,out set))
            {
                set = new IfcPropertySet();
                set.PsetName = value.PsetName;
                this[value.PsetName] = set;
            }
            set[value.ItemName]= value;
        }
    }
}
