/*
 * Answers whether a connection value belongs to a named set read from XML. Load takes an element
 * whose ID attribute names the set and whose direct Item children give the members through their
 * Value attribute, then adds that set to a shared dictionary. Each Is method passes a fixed set
 * name to one private lookup. Load must already have run for that name, or the dictionary indexer
 * throws KeyNotFoundException. Null or empty values are answered false without any lookup.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{
    public class JudgeConnectType
    {
        /// <summary>
        /// Maps a set ID to its members. The inner dictionary uses each value as both key and
        /// value, so only its keys matter.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> judgeDic;

        public JudgeConnectType()
        {
            this.judgeDic = new Dictionary<string, Dictionary<string, string>>();
        }

        /// <summary>
        /// Null or empty input returns false before the lookup, so it never reaches ContainsKey. An
        /// unknown key still throws rather than returning false. Matching uses the default ordinal,
        /// case-sensitive string comparison.
        /// </summary>
        private bool IsJudge(string key, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                GC.KeepAlive((object)this);
                return false;
            }
            bool contains = this.judgeDic[key].ContainsKey(value);
            GC.KeepAlive((object)this);
            return contains;
        }

        /// <summary>
        /// Each public Is method below is a one-line wrapper that names its set. For example,
        /// IsRectDuctFlangeConnectType("X") is true only if a Load call with ID
        /// RectDuctFlangeConnectType listed an Item with Value X.
        /// </summary>
        public bool IsRectDuctFlangeConnectType(string value)
        {
            return this.IsJudge("RectDuctFlangeConnectType", value);
        }

        public bool IsCircleDuctFlangeConnectType(string value)
        {
            return this.IsJudge("CircleDuctFlangeConnectType", value);
        }

        public bool IsRectNeckConnectType(string value)
        {
            return this.IsJudge("RectNeckConnectType", value);
        }

        public bool IsCircleNeckConnectType(string value)
        {
            return this.IsJudge("CircleNeckConnectType", value);
        }

        public bool IsSpiralDuctConnectType(string value)
        {
            return this.IsJudge("SpiralDuctConnectType", value);
        }

        public bool IsDuctNotchFlangeConnectType(string value)
        {
            return this.IsJudge("DuctNotchFlangeConnectType", value);
        }

        public bool IsFlangeConnectType(string value)
        {
            return this.IsJudge("FlangeConnectType", value);
        }

        public bool IsFlareConnectType(string value)
        {
            return this.IsJudge("FlareConnectType", value);
        }

        public bool IsFlangePureWaterConnectType(string value)
        {
            return this.IsJudge("FlangePureWaterConnectType", value);
        }

        public bool IsFlangeUnionConnectType(string value)
        {
            return this.IsJudge("FlangeUnionConnectType", value);
        }

        public bool IsFlangeCFConnectType(string value)
        {
            return this.IsJudge("FlangeCFConnectType", value);
        }

        public bool IsFlangeConnectType_JoiningMethod(string value)
        {
            return this.IsJudge("FlangeConnectType_JoiningMethod", value);
        }

        public bool IsWeldConnectType_JoiningMethod(string value)
        {
            return this.IsJudge("WeldConnectType_JoiningMethod", value);
        }

        public bool IsNejiConnectType_JoiningMethod(string value)
        {
            return this.IsJudge("NejiConnectType_JoiningMethod", value);
        }

        public bool IsRubberbandConnectType(string value)
        {
            return this.IsJudge("RubberbandConnectType", value);
        }

        public bool IsMechanicalConnectType(string value)
        {
            return this.IsJudge("MechanicalConnectType", value);
        }

        public bool IsMechanicalGJConnectType(string value)
        {
            return this.IsJudge("MechanicalGJConnectType", value);
        }

        public bool IsDelWeldConnectType(string value)
        {
            return this.IsJudge("DelWeldConnectType", value);
        }

        public bool IsWeldConnectType(string value)
        {
            return this.IsJudge("WeldConnectType", value);
        }

        public bool IsInnerWeldConnectType(string value)
        {
            return this.IsJudge("InnerWeldConnectType", value);
        }

        public bool IsHousingConnectType(string value)
        {
            return this.IsJudge("HousingConnectType", value);
        }

        public bool IsGBStandardClampConnectType(string value)
        {
            return this.IsJudge("GBStandardClampConnectType", value);
        }

        public bool IsClampConnectType(string value)
        {
            return this.IsJudge("ClampConnectType", value);
        }

        public bool IsConstrictionConnectType(string value)
        {
            return this.IsJudge("ConstrictionConnectType", value);
        }

        /// <summary>
        /// The set name here is SUSmateHousingConnectType, which differs from the method name, so
        /// the XML ID must use that spelling.
        /// </summary>
        public bool IsSUSmateHousingType(string value)
        {
            return this.IsJudge("SUSmateHousingConnectType", value);
        }

        public bool IsExpansionPipeConvexConnectType(string value)
        {
            return this.IsJudge("ExpansionPipeConvexConnectType", value);
        }

        public bool IsDuctileCastIronPipeTExpansionType(string value)
        {
            return this.IsJudge("DuctileCastIronPipeTExpansionType", value);
        }

        public bool IsDuctileCastIronPipeGXExpansionType(string value)
        {
            return this.IsJudge("DuctileCastIronPipeGXExpansionType", value);
        }

        public bool IsDuctileCastIronPipeNSExpansionType(string value)
        {
            return this.IsJudge("DuctileCastIronPipeNSExpansionType", value);
        }

        public bool IsElRackFittingConnectType(string value)
        {
            return this.IsJudge("ElRackFittingConnectType", value);
        }

        public bool IsDuctCanvasRelatedConnectType(string value)
        {
            return this.IsJudge("DuctCanvasRelatedConnectType", value);
        }

        public bool IsDuctCanvasNecessaryConnectType(string value)
        {
            return this.IsJudge("DuctCanvasNecessaryConnectType", value);
        }

        public bool IsDuctCanvasUnnecessaryConnectType(string value)
        {
            return this.IsJudge("DuctCanvasUnnecessaryConnectType", value);
        }

        public bool IsBusDuctSSTEdgeFlangeType(string value)
        {
            return this.IsJudge("BusDuctSSTEdgeFlangeType", value);
        }

        /// <summary>
        /// Builds the whole member set before adding it, so the shared dictionary gains nothing if
        /// reading the items throws. Only direct child elements named Item count; comments, text
        /// and other elements are skipped. It returns true whenever it finishes, and failures
        /// surface as exceptions instead.
        /// </summary>
        public bool Load(XmlElement xmlElement)
        {
            string attribute = xmlElement.GetAttribute("ID");
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (childNode is XmlElement itemElement && itemElement.Name == "Item")
                {
                    string itemValue = itemElement.GetAttribute("Value");
                    // If two Items in one element share a Value, Add throws ArgumentException and
                    // the set is never registered.
                    dictionary.Add(itemValue, itemValue);
                }
            }
            // If a set with the same ID was loaded before, Add throws ArgumentException, so each
            // ID can be loaded only once per instance.
            this.judgeDic.Add(attribute, dictionary);
            GC.KeepAlive((object)this);
            return true;
        }
    }
}
