/*
 * Holds one chart column's width and hidden flag, and stores them under keys numbered by the
 * column's position, such as Column.<no>.Width. Width reads zero while the column is hidden but
 * keeps the stored value, so unhiding brings the old width back.
 */
using System;
using ValleLia.Math;
using ValleLia.Tools;
using SpreadsheetGear;

namespace ValleLia.Entities.General
{
    [Serializable]
    public class ChartColumn
    {

        private ChartForm parent;
        private double width = 0.0;
        private bool hidden = false;

        public ChartColumn(ChartForm parent)
        {
            this.parent = parent;
            // This is the default width for a column that nothing has copied or read into.
            this.width = 20.0;
            this.hidden = false;
        }


        public double Width
        {
            get
            {
                if (hidden)
                {
                    return 0.0;
                }
                return this.width;
            }
            set
            {
                // Widths below 1 are raised to 1, so 0.4 or a negative value is stored as 1; this
                // also applies while the column is hidden.
                if (value < 1.0)
                {
                    value = 1.0;
                }
                if (width != value)
                {
                    width = value;
                }
            }

        }

        public bool Hidden
        {
            get
            {
                return hidden;
            }
            set
            {
                if (hidden != value)
                {
                    hidden = value;
                }
            }
        }


        /// <summary>
        /// Reads straight into the fields, so a stored width below 1 is not raised to 1 as the
        /// Width setter would do.
        /// </summary>
        public void Read(int no, DictionaryReader reader)
        {
            {
                var withBlock = reader;
                withBlock.ReadDouble("Column." + no + ".Width", ref this.width);
                withBlock.ReadBoolean("Column." + no + ".Hidden", ref this.hidden);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Writes the raw stored width rather than Width, so a hidden column keeps its real width
        /// in the output.
        /// </summary>
        public void Write(int no, DictionaryWriter writer)
        {
            {
                var withBlock = writer;
                double tempV = width;
                withBlock.WriteDouble("Column." + no + ".Width", tempV);
                bool tempV2 = hidden;
                withBlock.WriteBoolean("Column." + no + ".Hidden", tempV2);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A hidden source passes on its stored width, so the copy keeps that width when it is
        /// later unhidden and read through Width.
        /// </summary>
        public void Copy(ChartColumn sourceCol)
        {
            width = sourceCol.width;
            hidden = sourceCol.hidden;
        }
    }
}
