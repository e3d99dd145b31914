/*
 * Holds a chart cell's four margins as doubles, which can be copied, scaled in place and persisted
 * to a keyed dictionary under names built from a caller-supplied prefix.
 */
using System;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.General
{
    [Serializable()]
    public class ChartCellMargin
    {
        private double top;
        private double bottom;
        private double left;
        private double right;

        public double Top
        {
            get { return top; }
            set { top = value; }
        }

        public double Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }

        public double Left
        {
            get { return left; }
            set { left = value; }
        }

        public double Right
        {
            get { return right; }
            set { right = value; }
        }

        /// <summary>
        /// Returns an independent copy, so later Scale or setter calls on either object leave the
        /// other unchanged.
        /// </summary>
        public ChartCellMargin Clone()
        {
            ChartCellMargin cloned = new ChartCellMargin();
            cloned.top = this.top;
            cloned.bottom = this.bottom;
            cloned.left = this.left;
            cloned.right = this.right;
            return cloned;
        }

        /// <summary>
        /// Reads each side under the prefix plus "Top", "Bottom", "Left" or "Right", the same names
        /// Write uses, so values round-trip under the same prefix.
        /// </summary>
        public void Read(string key, DictionaryReader reader)
        {
            reader.ReadDouble(key + "Top", ref top);
            reader.ReadDouble(key + "Bottom", ref bottom);
            reader.ReadDouble(key + "Left", ref left);
            reader.ReadDouble(key + "Right", ref right);
        }

        public void Write(string key, DictionaryWriter writer)
        {
            writer.WriteDouble(key + "Top", top);
            writer.WriteDouble(key + "Bottom", bottom);
            writer.WriteDouble(key + "Left", left);
            writer.WriteDouble(key + "Right", right);
        }

        /// <summary>
        /// Multiplies every side by one factor in place; a top of 2.0 scaled by 1.5 becomes 3.0.
        /// </summary>
        public void Scale(double scale)
        {
            this.top *= scale;
            this.bottom *= scale;
            this.left *= scale;
            this.right *= scale;
        }
    }
}
