/*
 * Maps a Revit parameter, given as a name and value pair, to refrigerant pipe sizes. The sizes are
 * either a gas and liquid pair or two gas sizes and a liquid size. The mapping is an ordered list
 * of key and value tuples rather than a dictionary, so entries stay in insertion order and a key
 * may appear more than once. Lookups scan the list in order. Keys, size values and tuples expose
 * only getters, which lets Clone share them between copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace ValleLia.Commands.RebroLink
{
    [DefaultMember("Item")]
    public class RevitMEPRefrigerantSizeKey : Tuple<string, string>
    {
        public RevitMEPRefrigerantSizeKey(string s1, string s2) : base(s1, s2) { }
        public string ParamName { get { return Item1; } }
        public string ParamValue { get { return Item2; } }
    }
    /// <summary>
    /// Base type only; callers check whether a value is the pair or triple form to read its sizes.
    /// </summary>
    public abstract class RevitMEPRefrigerantSizeValue
    {
        public RevitMEPRefrigerantSizeValue() { }
    }
    public class RefrigerantPairSizeValue : RevitMEPRefrigerantSizeValue
    {
        private double gasSize;
        private double liquidSize;
        public RefrigerantPairSizeValue(double gasSize, double liquidSize)
        {
            this.gasSize = gasSize;
            this.liquidSize = liquidSize;
        }
        public double GasSize { get { return gasSize; } }
        public double LiquidSize { get { return liquidSize; } }
    }
    public class RefrigerantTripleSizeValue : RevitMEPRefrigerantSizeValue
    {
        private double gasSize;
        private double gasSize2;
        private double liquidSize;
        public RefrigerantTripleSizeValue(double gasSize, double gasSize2, double liquidSize)
        {
            this.gasSize = gasSize;
            this.gasSize2 = gasSize2;
            this.liquidSize = liquidSize;
        }
        public double GasSize { get { return gasSize; } }
        public double GasSize2 { get { return gasSize2; } }
        public double LiquidSize { get { return liquidSize; } }
    }
    public class RevitMEPRefrigerantSizeMapping : IEnumerable
    {
        private List<Tuple<RevitMEPRefrigerantSizeKey, RevitMEPRefrigerantSizeValue>> refrigerantSizeMapping;
        public RevitMEPRefrigerantSizeMapping()
        {
            this.refrigerantSizeMapping = new List<Tuple<RevitMEPRefrigerantSizeKey, RevitMEPRefrigerantSizeValue>>();
        }

        /// <summary>
        /// A null assignment is ignored and keeps the current entries; otherwise the list is
        /// cleared and refilled, so the getter returns the same list instance before and after.
        /// </summary>
        public List<Tuple<RevitMEPRefrigerantSizeKey, RevitMEPRefrigerantSizeValue>> RefrigerantSizeMapping
        {
            set
            {
                if (value != null)
                {
                    this.refrigerantSizeMapping.Clear();
                    foreach (Tuple<RevitMEPRefrigerantSizeKey, RevitMEPRefrigerantSizeValue> tup in value)
                    {
                        this.refrigerantSizeMapping.Add(tup);
                    }
                }
            }
            get
            {
                return this.refrigerantSizeMapping;
            }
        }
        public int Count
        {
            get
            {
                return this.refrigerantSizeMapping.Count;
            }
        }
        #region IEnumerable
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return this.refrigerantSizeMapping.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// Appends without checking for an existing equal key; ContainsRefrigerantSizeMapping can
        /// be used beforehand to avoid duplicates.
        /// </summary>
        public void Add(Tuple<RevitMEPRefrigerantSizeKey, RevitMEPRefrigerantSizeValue> tuple)
        {
            this.refrigerantSizeMapping.Add(tuple);
        }
        public void Clear()
        {
            this.refrigerantSizeMapping.Clear();
        }

        /// <summary>
        /// Only the list is new; the key and value tuples are shared with the original.
        /// </summary>
        public RevitMEPRefrigerantSizeMapping Clone()
        {
            RevitMEPRefrigerantSizeMapping ret = new RevitMEPRefrigerantSizeMapping();
            foreach (Tuple<RevitMEPRefrigerantSizeKey, RevitMEPRefrigerantSizeValue> tup in this.refrigerantSizeMapping)
            {
                ret.refrigerantSizeMapping.Add(tup);
            }
            return ret;
        }

        public bool ContainsRefrigerantSizeMapping(RevitMEPRefrigerantSizeKey key)
        {
            foreach (var kvp in this.refrigerantSizeMapping)
            {
                // Keys are compared by value, so an equal but separate key instance is found.
                if (object.Equals(kvp.Item1, key))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
