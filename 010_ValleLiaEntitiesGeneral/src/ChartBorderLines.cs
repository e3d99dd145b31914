/*
 * Keeps an index-addressed list of chart line styles that grows on demand. SetLineStyle pads the
 * list with null entries up to the requested slot, so the indexer and Count can report slots that
 * were never given a style.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.General
{
    public class ChartBorderLines
    {
        private List<ChartLineStyle> lineStyles;
        public ChartBorderLines()
        {
            this.lineStyles = new List<ChartLineStyle>();
        }
        public List<ChartLineStyle> LineStyles
        {
            get
            {
                return this.lineStyles;
            }
        }
        public ChartLineStyle this[int no]
        {
            get
            {
                ChartLineStyle result = this.lineStyles[no];
                GC.KeepAlive(this);
                return result;
            }
        }
        public int Count
        {
            get
            {
                int result = this.lineStyles.Count;
                GC.KeepAlive(this);
                return result;
            }
        }
        public void SetLineStyle(int no, ChartLineStyle lineStyle)
        {
            // Pads with nulls until slot no exists: with Count 1 and no 3, three nulls are added
            // and Count becomes 4.
            if (this.lineStyles.Count <= no)
            {
                do
                {
                    this.lineStyles.Add(null);
                }
                while (this.lineStyles.Count <= no);
            }
            // A null style leaves the slot as it was, so the call then only grows the list.
            if (lineStyle != null)
            {
                this.lineStyles[no] = lineStyle;
            }
            GC.KeepAlive(this);
        }
    }
}
