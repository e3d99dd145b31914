/*
 * Holds one chart row's height, fixed flag and hidden flag, and stores them under keys numbered by
 * the row's position, such as Row.<no>.Height. Height reads zero while the row is hidden but keeps
 * the stored value for when the row is shown again.
 */
using System;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.General
{
    [Serializable]
    public class ChartRow
    {

        private ChartForm parent;
        private double height = 0.0;
        private bool @fixed = false;
        private bool hidden = false;

        public ChartRow(ChartForm parent)
        {
            this.parent = parent;
            // New rows start 5 high, and Fixed stays false from its initializer.
            this.height = 5.0;
            this.hidden = false;
        }

        public double Height
        {
            get
            {
                if (this.hidden)
                {
                    return 0.0;
                }
                return this.height;
            }
            set
            {
                // Heights below 1 are raised to 1, even while the row is hidden, so 0.5 is stored
                // as 1.
                if (value < 1.0)
                {
                    value = 1.0;
                }
                if (this.height != value)
                {
                    this.height = value;
                }
            }

        }
        public bool Fixed
        {
            get
            {
                return @fixed;
            }
            set
            {
                @fixed = value;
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
        /// Reads straight into the fields, so a stored height below 1 is kept as it is rather than
        /// raised to 1.
        /// </summary>
        public void Read(int no, DictionaryReader reader)
        {
            {
                var withBlock = reader;
                withBlock.ReadDouble("Row." + no + ".Height", ref this.height);
                withBlock.ReadBoolean("Row." + no + ".Fixed", ref this.@fixed);
                withBlock.ReadBoolean("Row." + no + ".Hidden", ref this.hidden);
            }
            GC.KeepAlive(this);
        }
        public void Write(int no, DictionaryWriter writer)
        {
            {
                var withBlock = writer;
                double tempV = this.height;
                withBlock.WriteDouble("Row." + no + ".Height", tempV);
                bool tempV2 = this.@fixed;
                withBlock.WriteBoolean("Row." + no + ".Fixed", tempV2);
                bool tempV3 = this.hidden;
                withBlock.WriteBoolean("Row." + no + ".Hidden", tempV3);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies the raw height, so a hidden source passes on its real height rather than the 0
        /// that Height reports, along with both flags.
        /// </summary>
        public void Copy(ChartRow sourceRow)
        {
            this.height = sourceRow.height;
            this.@fixed = sourceRow.@fixed;
            this.hidden = sourceRow.hidden;
        }
    }
}
