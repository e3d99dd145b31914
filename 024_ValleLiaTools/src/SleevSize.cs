/*
 * Holds one row of a sleeve size table: one or two key sizes that select the row, and the sleeve
 * Size that the row yields. A row is built from numbers, or parsed from a "key1|key2" string plus
 * a size string. Rows are compared by key, and are copied or swapped field by field. ToString
 * writes the row as text with a comma before the size.
 */
using System;
using System.Xml.Serialization;

using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Tools
{
    public class SleevSize
    {
        public double KeySize1;
        public double KeySize2;
        public double Size;

        /// <summary>
        /// Size is not set by these two constructors, so it stays 0.0 and IsEmpty reports true
        /// until Size is assigned or Set is called.
        /// </summary>
        public SleevSize(double size1, double size2)
        {
            this.KeySize1 = size1;
            this.KeySize2 = size2;
        }
        public SleevSize(double size1)
        {
            this.KeySize1 = size1;
            this.KeySize2 = 0.0;
        }
        /// <summary>
        /// Example: strSize "25|40" with strSleevSize "100" gives KeySize1 25, KeySize2 40 and Size
        /// 100. Parts after the second are ignored.
        /// </summary>
        public SleevSize(string strSize, string strSleevSize)
        {
            KeySize1 = 0.0;
            KeySize2 = 0.0;
            Size  = 0.0;

            if (String.IsNullOrEmpty(strSize) || String.IsNullOrEmpty(strSize))
            {
                return;
            }
            char[] splitChar = { '|' };
            string[] strings = strSize.Split(splitChar);
            if(strings != null && strings.Length > 0)
            {
                KeySize1 = StringConvert.ToDouble(strings[0]);
                if(strings.Length > 1)
                {
                    KeySize2 = StringConvert.ToDouble(strings[1]);
                }
            }
            Size  = StringConvert.ToDouble(strSleevSize);
        }
        public SleevSize()
        {
        }


        /// <summary>
        /// A zero KeySize2 still counts as filled, even when size2 is true; only a negative value
        /// makes the row empty.
        /// </summary>
        public bool IsEmpty(bool size2)
        {
            if (this.KeySize1 <= 0.0 || this.Size <= 0.0) return true;
            if (size2 && this.KeySize2 < 0.0) return true;
            return false;
        }

        /// <summary>
        /// Returns true only when this row sorts strictly after key by KeySize1 and then KeySize2.
        /// For example, (25,10) against (25,5) gives true, and equal keys give false.
        /// </summary>
        public bool IsMinSize(SleevSize key)
        {
            if (this.KeySize1 > key.KeySize1) return true;
            if (this.KeySize1 < key.KeySize1) return false;
            if (this.KeySize2 > key.KeySize2) return true;
            return false;
        }

        public void Swap(SleevSize key)
        {
            // The copy is needed because Set overwrites this row before key is updated.
            SleevSize tmp = new SleevSize();
            tmp.Set(this);
            this.Set(key);
            key.Set(tmp);
        }
        public void Set(SleevSize key)
        {
            this.KeySize1 = key.KeySize1;
            this.KeySize2 = key.KeySize2;
            this.Size = key.Size;
        }

        public override string ToString()
        {
            // A single-key row prints as "25,100", and a two-key row as "25|40,100".
            if (this.KeySize2 == 0.0)
            {
                return this.KeySize1.ToString() + "," + this.Size.ToString();
            }
            else
            {
                return this.KeySize1.ToString() + "|" + this.KeySize2.ToString()
                     + "," + this.Size.ToString();
            }
        }
        
    }
}
