/*
 * Describes a chart line by three numbers for pen color, pattern and width, which can be copied,
 * compared by value and saved to or loaded from a keyed dictionary. Clone and Equals both cover
 * all three fields, so a clone compares equal to its source until either one is changed.
 */
using System;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.General
{
    [Serializable()]
    public class ChartLineStyle
    {
        private short penColorNo;
        private short penPatternNo;
        private short penWidthNo;

        public ChartLineStyle()
        {
        }

        public short PenColorNo
        {
            get { return penColorNo; }
            set { penColorNo = value; }
        }

        public short PenPatternNo
        {
            get { return penPatternNo; }
            set { penPatternNo = value; }
        }

        public short PenWidthNo
        {
            get { return penWidthNo; }
            set { penWidthNo = value; }
        }

        public ChartLineStyle Clone()
        {
            ChartLineStyle cloned = new ChartLineStyle();
            cloned.penColorNo = this.penColorNo;
            cloned.penPatternNo = this.penPatternNo;
            cloned.penWidthNo = this.penWidthNo;
            return cloned;
        }

        /// <summary>
        /// The as cast gives null both for a null argument and for any object that is not a
        /// ChartLineStyle, so both cases return false.
        /// </summary>
        public override bool Equals(object obj)
        {
            ChartLineStyle lineStyle = obj as ChartLineStyle;
            if (lineStyle == null)
            {
                return false;
            }
            if (lineStyle.penColorNo == this.penColorNo
                && lineStyle.penPatternNo == this.penPatternNo
                && lineStyle.penWidthNo == this.penWidthNo)
                return true;
            return false;
        }

        /// <summary>
        /// Keys are the prefix plus "Color", "Pattern" or "Width"; with prefix "Border" the color
        /// is read from "BorderColor", the same name Write uses.
        /// </summary>
        public void Read(string key, DictionaryReader reader)
        {
            reader.ReadInt16(key + "Color", ref penColorNo);
            reader.ReadInt16(key + "Pattern", ref penPatternNo);
            reader.ReadInt16(key + "Width", ref penWidthNo);
        }

        public void Write(string key, DictionaryWriter writer)
        {
            writer.WriteInt16(key + "Color", penColorNo);
            writer.WriteInt16(key + "Pattern", penPatternNo);
            writer.WriteInt16(key + "Width", penWidthNo);
        }
    }
}
