/*
 * Holds one key/value pair whose value is always kept as a string. The int, bool and double
 * constructors format with ToString, and the typed getters parse back through StringConvert on
 * every read.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class SupportSelectionParameter
    {
        public SupportSelectionParameter(String key, int value)
        {
            Key = key;
            Value = value.ToString();
        }
        public SupportSelectionParameter(String key, bool value)
        {
            Key = key;
            Value = value.ToString();
        }
        public SupportSelectionParameter(String key, double value)
        {
            Key = key;
            // double.ToString without a format uses the current culture, so the stored text can
            // differ from machine to machine.
            Value = value.ToString();
        }
        public SupportSelectionParameter(String key, String value)
        {
            Key = key;
            Value = value;
        }
        public double ValueDouble
        {
            get { return StringConvert.ToDouble(Value); }
        }
        public int ValueToInt32
        {
            get { return StringConvert.ToInt32(Value); }
        }
        public bool ValueToBoolean
        {
            get { return StringConvert.ToBoolean(Value); }
        }

        public String Key;
        public String Value;

        public SupportSelectionParameter Clone()
        {
            // Clone goes through the string constructor, copying the text without reformatting it.
            return new SupportSelectionParameter(this.Key, this.Value);
        }
    }
}
