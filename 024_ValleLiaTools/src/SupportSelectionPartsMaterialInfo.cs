/*
 * Holds a material entry as a name plus a list of numeric limits, and decides whether it fits a
 * request. IsEnabledKey checks each own limit against the requested value with the same key.
 * IsEnabledMaterial adds a type check on parameters whose keys carry this material's name before a
 * colon. Subclasses supply the material parameters and cloning, while GetSupportWeight and
 * GetMaxSupportWidth read limits from the same key list.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public abstract class SupportSelectionPartsMaterialInfo
    {
        private SupportSelectionPartsInfo parent;
        protected List<SupportSelectionParameter> materialKeys;
        public String Name;

        public abstract List<SupportSelectionParameter> GetMaterialParameters();
        public abstract SupportSelectionPartsMaterialInfo Clone(SupportSelectionPartsInfo parent);

        public SupportSelectionPartsMaterialInfo(SupportSelectionPartsInfo parent)
        {
            this.parent = parent;
            this.materialKeys = new List<SupportSelectionParameter>();
        }

        public List<SupportSelectionParameter> MaterialKeys
        {
            get { return this.materialKeys; }
        }
        public void AddMaterialKey(String key, double value)
        {
            this.materialKeys.Add(new SupportSelectionParameter(key, value));
        }
        public bool IsEnabledKey(List<SupportSelectionParameter> materialKeys, ref bool isUnknown, ref SupportSelectionParameter errorMaterialKey)
        {
            // Each own key must appear among the requested parameters, using the first entry with
            // that key, and its own value must not be below the requested one. Example: own Weight
            // 50 against a requested 60 fails, with errorMaterialKey set to the Weight entry. A
            // key missing from the request fails with isUnknown true. An empty own list passes.
            isUnknown = false;
            foreach (SupportSelectionParameter mk in this.materialKeys)
            {
                SupportSelectionParameter p = null;
                foreach (SupportSelectionParameter pm in materialKeys)
                {
                    if (pm.Key == mk.Key)
                    {
                        p = pm;
                        break;
                    }
                }
                if (p != null)
                {
                    if (!(mk.ValueDouble < p.ValueDouble)) continue;
                    else
                    {
                        errorMaterialKey = mk;
                        return false;
                    }
                }
                isUnknown = true;
                errorMaterialKey = mk;
                return false;
            }
            return true;
        }
        public bool IsEnabledKey(List<SupportSelectionParameter> materialKeys, ref bool isUnknown)
        {
            // The dummy takes the failing key for callers that only need the result.
            SupportSelectionParameter dummy = null;
            return IsEnabledKey(materialKeys, ref isUnknown, ref dummy);
        }
        public bool IsEnabledMaterial(List<SupportSelectionParameter> parameters, ref bool isUnknown)
        {
            isUnknown = false;

            SupportSelectionParameter dummy = null;
            if (!IsEnabledKey(parameters, ref isUnknown, ref dummy))
            {
                return false;
            }

            List<SupportSelectionParameter> materials2 = new List<SupportSelectionParameter>();
            foreach (SupportSelectionParameter p in parameters)
            {
                // Only keys of the form "Name:sub" with this material's Name as prefix are kept,
                // split at the first colon. With Name "A", "A:Type"="X" becomes "Type"="X", while
                // "B:Type" and keys without a colon are skipped.
                int index = p.Key.IndexOf(':');
                if (index < 0) continue;
                if (p.Key.Substring(0, index) != this.Name) continue;
                String v = p.Value;
                materials2.Add(new SupportSelectionParameter(p.Key.Substring(index + 1), v));
            }
            // A CompareTo result of 0 or more counts as a match; the base version returns 0 only
            // on a type-name match.
            return this.CompareTo(materials2, ref isUnknown) >= 0;
        }

        public double GetSupportWeight(double supportWeight)
        {
            bool isFirst = true;
            double sw = supportWeight;
            // Returns the smallest "Weight" limit above the given weight, or the input itself if
            // no limit is above it. Example: input 30 with limits 50, 40 and 20 gives 40.
            foreach (SupportSelectionParameter p in materialKeys)
            {
                if (p.Key.Equals("Weight") && supportWeight < p.ValueDouble)
                {
                    if(isFirst)
                    {
                        sw = p.ValueDouble;
                        isFirst = false;
                    }
                    else if(sw > p.ValueDouble)
                    {
                        sw = p.ValueDouble;
                    }
                }
            }
            return sw;
        }

        public double GetMaxSupportWidth()
        {
            double length = 0.0;
            // Returns the largest value among "Length_w" and "Height" entries, or 0.0 when there
            // are none or none is positive.
            foreach (SupportSelectionParameter p in materialKeys)
            {
                if (p.Key.Equals("Length_w") || p.Key.Equals("Height"))
                {
                    if (length < p.ValueDouble)
                    {
                        length = p.ValueDouble;
                    }
                }
            }
            return length;
        }

        /// <summary>
        /// Matches when a "Type" entry names this runtime type: Type "X" requires the full type
        /// name "ValleLia.Tools.SupportSelectionPartsMaterialXInfo". Renaming a subclass or its
        /// namespace breaks this match.
        /// </summary>
        public virtual int CompareTo(List<SupportSelectionParameter> values, ref bool isUnknown)
        {
            isUnknown = false;
            foreach (SupportSelectionParameter p in values)
            {
                if (p.Key == "Type")
                {
                    if(this.GetType().ToString() == "ValleLia.Tools.SupportSelectionPartsMaterial" + p.Value + "Info")
                    {
                        return 0;
                    }
                }
            }
            return -1;
        }

        public virtual void Copy(SupportSelectionPartsMaterialInfo source)
        {
            this.Name = source.Name;
            // Keys are rebuilt as new parameter objects, so editing the copy's list or entries
            // leaves the source unchanged. The parent is not copied and stays as set in the
            // constructor.
            this.materialKeys.Clear();
            foreach(SupportSelectionParameter p in source.materialKeys)
            {
                SupportSelectionParameter spp = new SupportSelectionParameter(p.Key, p.Value);
                this.materialKeys.Add(spp);
            }
        }
    }
}
