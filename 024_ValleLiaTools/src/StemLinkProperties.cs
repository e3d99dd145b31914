/*
 * Translates between the stem codes used for property links and this library's property keys. It
 * also converts numeric text between base units and milli- or kilo-prefixed units. Parse reads a
 * stem code string. GetLinkStemCode maps a property key to the same enum. GetSIPrefix picks a
 * prefix from a unit code, and that prefix drives GetNormalizeValue and GetMultipliedValue, which
 * scale in opposite directions.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class StemLinkProperties
    {
        /// <summary>
        /// A private constructor, so the class is used only through its static members.
        /// </summary>
        private StemLinkProperties()
        {
        }

        /// <summary>
        /// Any text from the first '@' onward is dropped, and the rest is split on '&amp;'. The
        /// first piece is the code, and any later piece exactly equal to "MAX" sets the max flag.
        /// For example, "OPE_A&amp;MAX@x" becomes ["OPE_A", "MAX"], which gives OPE_A_MAX. The flag
        /// affects only OPE_A. Codes that are not recognized return None.
        /// </summary>
        public static PropertyLinkStemCode Parse(string stemCode)
        {
            if (stemCode == "None" || string.IsNullOrEmpty(stemCode))
            {
                return PropertyLinkStemCode.None;
            }
            string[] strArrays = stemCode.Split(new char[] { '@' })[0].Split(new char[] { '&' });
            bool isMax = false;
            int index = 1;
            if (1 < strArrays.Length)
            {
                do
                {
                    if (!isMax)
                    {
                        isMax = strArrays[index] == "MAX";
                    }
                    index++;
                } while (index < strArrays.Length);
            }
            switch (strArrays[0])
            {
                case "ELECONSUM":
                {
                    return PropertyLinkStemCode.ELECONSUM;
                }
                case "MVA_IN":
                {
                    return PropertyLinkStemCode.MVA_IN;
                }
                case "PHASE":
                {
                    return PropertyLinkStemCode.PHASE;
                }
                case "VOLTAGE":
                {
                    return PropertyLinkStemCode.VOLTAGE;
                }
                case "OPE_A":
                {
                    return (!isMax ? PropertyLinkStemCode.OPE_A : PropertyLinkStemCode.OPE_A_MAX);
                }
                case "STR_TYPE":
                {
                    return PropertyLinkStemCode.STR_TYPE;
                }
            }
            return PropertyLinkStemCode.None;
        }

        /// <summary>
        /// Watt and kilowatt keys both map to ELECONSUM, and VA and kVA keys both map to MVA_IN.
        /// The prefix is not carried here; it comes from GetSIPrefix.
        /// </summary>
        public static PropertyLinkStemCode GetLinkStemCode(string propertyKey)
        {
            if (propertyKey == "ElLoadCapacityKW" || propertyKey == "ElLoadCapacityW")
            {
                return PropertyLinkStemCode.ELECONSUM;
            }
            if (propertyKey == "ElLoadCapacityKVA" || propertyKey == "ElLoadCapacityVA")
            {
                return PropertyLinkStemCode.MVA_IN;
            }
            if (propertyKey == "ElPhase")
            {
                return PropertyLinkStemCode.PHASE;
            }
            if (propertyKey == "ElVoltage")
            {
                return PropertyLinkStemCode.VOLTAGE;
            }
            if (propertyKey == "ElOpeRatedCurrent")
            {
                return PropertyLinkStemCode.OPE_A;
            }
            return (propertyKey == "ElOpeMaxCurrent" ? PropertyLinkStemCode.OPE_A_MAX : (propertyKey == "ElStartMethod" ? PropertyLinkStemCode.STR_TYPE : PropertyLinkStemCode.None));
        }

        /// <summary>
        /// "MEA" is the only milli unit. The kilo units are "EKA", "EKV", "EKVA" and "EKW". Every
        /// other string, including null, gives None.
        /// </summary>
        public static StemLinkUnit_SIPrefix GetSIPrefix(string unit)
        {
            if (unit == "EA" || unit == "EV" || unit == "EVA" || unit == "EW")
            {
                return StemLinkUnit_SIPrefix.None;
            }
            if (unit == "MEA")
            {
                return StemLinkUnit_SIPrefix.m;
            }
            return (!(unit == "EKA") && !(unit == "EKV") && !(unit == "EKVA") && !(unit == "EKW") ? StemLinkUnit_SIPrefix.None : StemLinkUnit_SIPrefix.k);
        }

        /// <summary>
        /// Converts to the base unit: milli divides by 1000 and kilo multiplies by 1000. For
        /// example, "1.5" with k gives "1500". Text that does not parse gives null. With None, the
        /// original string comes back as it was, not reformatted. Parsing and formatting both use
        /// the current culture.
        /// </summary>
        public static string GetNormalizeValue(string value, StemLinkUnit_SIPrefix prefix)
        {
            double number = 0;
            if (!double.TryParse(value, out number))
            {
                return null;
            }
            if (prefix == StemLinkUnit_SIPrefix.m)
            {
                number = number / 1000;
                double scaled = number;
                value = scaled.ToString();
            }
            else if (prefix == StemLinkUnit_SIPrefix.k)
            {
                number = number * 1000;
                double scaled = number;
                value = scaled.ToString();
            }
            return value;
        }

        /// <summary>
        /// The inverse of GetNormalizeValue. For example, "1500" with k gives "1.5". Unlike
        /// GetNormalizeValue, text that does not parse comes back unchanged instead of null.
        /// </summary>
        public static string GetMultipliedValue(string value, StemLinkUnit_SIPrefix prefix)
        {
            double number = 0;
            if (!double.TryParse(value, out number))
            {
                return value;
            }
            if (prefix == StemLinkUnit_SIPrefix.m)
            {
                number = number * 1000;
                double scaled = number;
                value = scaled.ToString();
            }
            else if (prefix == StemLinkUnit_SIPrefix.k)
            {
                number = number / 1000;
                double scaled = number;
                value = scaled.ToString();
            }
            return value;
        }

        /// <summary>
        /// Parse and GetLinkStemCode return only values 0 to 7. Values from 8 up are given explicit
        /// numbers and are not produced by any method here.
        /// </summary>
        public enum PropertyLinkStemCode
        {
            None,
            ELECONSUM,
            MVA_IN,
            PHASE,
            VOLTAGE,
            OPE_A,
            OPE_A_MAX,
            STR_TYPE
            ,
            // 呼び出し側が使う項目
            ElPartsAccountElectricPotential = 8,
            ElPartsApparentPower = 9,
            ElPartsLoadCapacityW = 10,
            ElPartsOpeMaxCurrent = 11,
            ElPartsOpeRatedCurrent = 12,
            ElPartsPowerInSelect = 13,
            ElPartsTsukaiLevel = 14,
            LoadCapacityVA = 15,
            LoadCapacityW = 16,
            Nothing = 17,
            OperatingMaximumCurrent = 18,
            OperatingRatedCurrent = 19,
            Phase = 20,
            StartMethod = 21,
            Voltage = 22,
        }

        public enum StemLinkUnit_SIPrefix
        {
            None,
            m,
            k
        }
    }
}
