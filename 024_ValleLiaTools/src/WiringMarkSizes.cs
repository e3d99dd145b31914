/*
 * Stores a base length, width and diameter, plus one scaling ratio for each band of denominator
 * values, and turns a denominator into a scaled mark size. Every lookup walks the same ladder of
 * upper bounds (10, 20, 30, 50, 60, 100, 200, 300, 400, 500, 600) and picks the ratio of the first
 * band the denominator fits. The three size getters multiply that ratio by one base dimension.
 * SetMarkRatio and GetMarkRatio use the same ladder to write and read the raw ratio, so a ratio
 * stored for one denominator is the one read back for any denominator in the same band. Copy and
 * Clone duplicate all fifteen fields.
 */
using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// Marks the type for runtime serialization; its state is only these public float fields, so
    /// nothing else needs to be included.
    /// </summary>
    [Serializable()]
    public class WiringMarkSizes
    {
        /// <summary>
        /// Base dimension that GetMarkLength scales by the band ratio; Width and Diameter play the
        /// same part for their own getters.
        /// </summary>
        public float Length;
        public float Width;
        public float Diameter;
        /// <summary>
        /// Ratio for denominators up to and including 10 other than exactly 0, so negative
        /// denominators also land here.
        /// </summary>
        public float Denominator10;
        public float Denominator20;
        public float Denominator30;
        public float Denominator50;
        public float Denominator60;
        public float Denominator100;
        public float Denominator200;
        public float Denominator300;
        public float Denominator400;
        public float Denominator500;
        public float Denominator600;
        /// <summary>
        /// Shared ratio for a denominator of exactly 0, for anything above 600, and for NaN,
        /// because NaN fails every comparison in the ladder.
        /// </summary>
        public float DenominatorOther;

        /// <summary>
        /// Parameters follow the ladder order, from the base dimensions up through the 600 band to
        /// the catch-all ratio.
        /// </summary>
        public WiringMarkSizes(float length, float width, float diameter,float denominator10,
          float denominator20,
          float denominator30,
          float denominator50,
          float denominator60,
          float denominator100,
          float denominator200,
          float denominator300,
          float denominator400,
          float denominator500,
          float denominator600,
          float denominatorOther)
        {
            this.Length = length;
            this.Width = width;
            this.Diameter = diameter;
            this.Denominator10 = denominator10;
            this.Denominator20 = denominator20;
            this.Denominator30 = denominator30;
            this.Denominator50 = denominator50;
            this.Denominator60 = denominator60;
            this.Denominator100 = denominator100;
            this.Denominator200 = denominator200;
            this.Denominator300 = denominator300;
            this.Denominator400 = denominator400;
            this.Denominator500 = denominator500;
            this.Denominator600 = denominator600;
            this.DenominatorOther = denominatorOther;
        }

        /// <summary>
        /// Leaves every field at 0, so each getter returns 0 until the fields are set; Clone builds
        /// on this before Copy fills the fields in.
        /// </summary>
        public WiringMarkSizes()
        {
        }

        /// <summary>
        /// Returns the band ratio times Length; for example, with denominator 150 the tests up to
        /// 100 fail and 200 matches, so Length 4 and Denominator200 0.5 give 2. A bound is
        /// inclusive: 50 uses Denominator50, while 50.5 moves on to Denominator60.
        /// </summary>
        public float GetMarkLength(double denominator)
        {
            // Zero is tested first because 0 <= 10 would otherwise select Denominator10 instead of
            // the catch-all ratio.
            if(denominator==0)
            {
                // Both operands are widened to double and multiplied there, so the float result is
                // rounded only once, at the final cast.
                return (float)((double)this.DenominatorOther * this.Length);
            }
            // Anything not caught above, including negative values, falls into the first band
            // here.
            if (denominator <= 10)
            {
                return (float)((double)this.Denominator10 * this.Length);
            }
            else if (denominator <= 20)
            {
                return (float)((double)this.Denominator20 * this.Length);
            }
            else if (denominator <= 30)
            {
                return (float)((double)this.Denominator30 * this.Length);
            }
            else if (denominator <= 50)
            {
                return (float)((double)this.Denominator50 * this.Length);
            }
            else if (denominator <= 60)
            {
                return (float)((double)this.Denominator60 * this.Length);
            }
            else if (denominator <= 100)
            {
                return (float)((double)this.Denominator100 * this.Length);
            }
            else if (denominator <= 200)
            {
                return (float)((double)this.Denominator200 * this.Length);
            }
            else if (denominator <= 300)
            {
                return (float)((double)this.Denominator300 * this.Length);
            }
            else if (denominator <= 400)
            {
                return (float)((double)this.Denominator400 * this.Length);
            }
            else if (denominator <= 500)
            {
                return (float)((double)this.Denominator500 * this.Length);
            }
            else if (denominator <= 600)
            {
                return (float)((double)this.Denominator600 * this.Length);
            }
            else
            {
                // Reached for denominators above 600 and for NaN.
                return (float)((double)this.DenominatorOther * this.Length);
            }
        }
        /// <summary>
        /// Same ladder and boundaries as GetMarkLength but scales Width; for example, denominator
        /// 60 matches the 60 band exactly, so Width 3 and Denominator60 2 give 6.
        /// </summary>
        public float GetMarkWidth(double denominator)
        {
            // Zero must be checked before the 10 band, as in GetMarkLength, or it would be scaled
            // by Denominator10.
            if (denominator == 0)
            {
                return (float)((double)this.DenominatorOther * this.Width);
            }
            else if (denominator <= 10)
            {
                return (float)((double)this.Denominator10 * this.Width);
            }
            else if (denominator <= 20)
            {
                return (float)((double)this.Denominator20 * this.Width);
            }
            else if (denominator <= 30)
            {
                return (float)((double)this.Denominator30 * this.Width);
            }
            else if (denominator <= 50)
            {
                return (float)((double)this.Denominator50 * this.Width);
            }
            else if (denominator <= 60)
            {
                return (float)((double)this.Denominator60 * this.Width);
            }
            else if (denominator <= 100)
            {
                return (float)((double)this.Denominator100 * this.Width);
            }
            else if (denominator <= 200)
            {
                return (float)((double)this.Denominator200 * this.Width);
            }
            else if (denominator <= 300)
            {
                return (float)((double)this.Denominator300 * this.Width);
            }
            else if (denominator <= 400)
            {
                return (float)((double)this.Denominator400 * this.Width);
            }
            else if (denominator <= 500)
            {
                return (float)((double)this.Denominator500 * this.Width);
            }
            else if (denominator <= 600)
            {
                return (float)((double)this.Denominator600 * this.Width);
            }
            else
            {
                return (float)((double)this.DenominatorOther * this.Width);
            }
        }
        /// <summary>
        /// Same ladder as the other getters but scales Diameter; for example, denominator 601
        /// passes every bound and uses DenominatorOther.
        /// </summary>
        public float GetMarkDiameter(double denominator)
        {
            if (denominator == 0)
            {
                return (float)((double)this.DenominatorOther * this.Diameter);
            }
            else if (denominator <= 10)
            {
                return (float)((double)this.Denominator10 * this.Diameter);
            }
            else if (denominator <= 20)
            {
                return (float)((double)this.Denominator20 * this.Diameter);
            }
            else if (denominator <= 30)
            {
                return (float)((double)this.Denominator30 * this.Diameter);
            }
            else if (denominator <= 50)
            {
                return (float)((double)this.Denominator50 * this.Diameter);
            }
            else if (denominator <= 60)
            {
                return (float)((double)this.Denominator60 * this.Diameter);
            }
            else if (denominator <= 100)
            {
                return (float)((double)this.Denominator100 * this.Diameter);
            }
            else if (denominator <= 200)
            {
                return (float)((double)this.Denominator200 * this.Diameter);
            }
            else if (denominator <= 300)
            {
                return (float)((double)this.Denominator300 * this.Diameter);
            }
            else if (denominator <= 400)
            {
                return (float)((double)this.Denominator400 * this.Diameter);
            }
            else if (denominator <= 500)
            {
                return (float)((double)this.Denominator500 * this.Diameter);
            }
            else if (denominator <= 600)
            {
                return (float)((double)this.Denominator600 * this.Diameter);
            }
            else
            {
                return (float)((double)this.DenominatorOther * this.Diameter);
            }
        }
        /// <summary>
        /// Writes the ratio into the one band field the denominator selects and leaves the base
        /// dimensions and all other bands unchanged. For example, SetMarkRatio(75, 2) sets
        /// Denominator100, after which GetMarkRatio(80) returns 2 and GetMarkLength(80) returns 2
        /// times Length.
        /// </summary>
        public void SetMarkRatio(double denominator,float ratio)
        {
            // A denominator of 0 and one above 600 both write DenominatorOther, so setting either
            // one overwrites the other.
            if (denominator == 0)
            {
                this.DenominatorOther = ratio;
            }
            else if (denominator <= 10)
            {
                this.Denominator10=ratio;
            }
            else if (denominator <= 20)
            {
                this.Denominator20 = ratio;
            }
            else if (denominator <= 30)
            {
                this.Denominator30 = ratio;
            }
            else if (denominator <= 50)
            {
                this.Denominator50 = ratio;
            }
            else if (denominator <= 60)
            {
                this.Denominator60 = ratio;
            }
            else if (denominator <= 100)
            {
                this.Denominator100 = ratio;
            }
            else if (denominator <= 200)
            {
                this.Denominator200 = ratio;
            }
            else if (denominator <= 300)
            {
                this.Denominator300 = ratio;
            }
            else if (denominator <= 400)
            {
                this.Denominator400 = ratio;
            }
            else if (denominator <= 500)
            {
                this.Denominator500 = ratio;
            }
            else if (denominator <= 600)
            {
                this.Denominator600 = ratio;
            }
            else
            {
                this.DenominatorOther = ratio;
            }
        }
        /// <summary>
        /// Returns the stored ratio of the selected band without multiplying it by any base
        /// dimension, which makes it the read side of SetMarkRatio.
        /// </summary>
        public float GetMarkRatio(double denominator)
        {
            if (denominator == 0)
            {
                // Zero maps to the same catch-all ratio here as in the setter and in the size
                // getters, so a value written with 0 reads back with 0 or with any value above
                // 600.
                return this.DenominatorOther;
            }
            else if (denominator <= 10)
            {
                return this.Denominator10;
            }
            else if (denominator <= 20)
            {
                return this.Denominator20;
            }
            else if (denominator <= 30)
            {
                return this.Denominator30;
            }
            else if (denominator <= 50)
            {
                return this.Denominator50;
            }
            else if (denominator <= 60)
            {
                return this.Denominator60;
            }
            else if (denominator <= 100)
            {
                return this.Denominator100;
            }
            else if (denominator <= 200)
            {
                return this.Denominator200;
            }
            else if (denominator <= 300)
            {
                return this.Denominator300;
            }
            else if (denominator <= 400)
            {
                return this.Denominator400;
            }
            else if (denominator <= 500)
            {
                return this.Denominator500;
            }
            else if (denominator <= 600)
            {
                return this.Denominator600;
            }
            else
            {
                return this.DenominatorOther;
            }
        }

        /// <summary>
        /// Overwrites every field of this instance with the matching field of source, base
        /// dimensions included; a null source throws a NullReferenceException on the first access,
        /// before any field has been changed.
        /// </summary>
        public void Copy(WiringMarkSizes source)
        {
            this.Length = source.Length;
            this.Width = source.Width;
            this.Diameter = source.Diameter;
            this.Denominator10 = source.Denominator10;
            this.Denominator20 = source.Denominator20;
            this.Denominator30 = source.Denominator30;
            this.Denominator50 = source.Denominator50;
            this.Denominator60 = source.Denominator60;
            this.Denominator100 = source.Denominator100;
            this.Denominator200 = source.Denominator200;
            this.Denominator300 = source.Denominator300;
            this.Denominator400 = source.Denominator400;
            this.Denominator500 = source.Denominator500;
            this.Denominator600 = source.Denominator600;
            this.DenominatorOther = source.DenominatorOther;
        }

        /// <summary>
        /// Builds a zeroed instance and fills it through Copy; since every field is a float, the
        /// result shares no state with this instance, and later SetMarkRatio calls on either one
        /// leave the other unchanged.
        /// </summary>
        public WiringMarkSizes Clone()
        {
            WiringMarkSizes target = new WiringMarkSizes();
            target.Copy(this);
            return target;
        }
    }
}
