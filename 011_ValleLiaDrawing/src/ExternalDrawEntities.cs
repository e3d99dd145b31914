/*
 * Pairs an external reference setting item with its patterns and draw entities, and orders such
 * groups by where each item's ID sits in the setting's external ID list.
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Drawing
{
    public class ExternalDrawEntities
    {
        public ExternalReferenceSetting.Item SettingItem;
        public PatternsEx Patterns;
        public DrawEntities DrawEntities;

        public sealed class Comparer : IComparer<ExternalDrawEntities>
        {
            /// <summary>
            /// ID list read once at construction; an ID's position in it is its sort rank.
            /// </summary>
            private IList<UInt32> externalIdOrder;

            public Comparer(ExternalReferenceSetting externalReferenceSetting)
            {
                this.externalIdOrder = externalReferenceSetting.GetExternalIDs();
                GC.KeepAlive(this); ;
            }
            public int Compare(ExternalDrawEntities x, ExternalDrawEntities y)
            {
                if (ReferenceEquals(x, y)) { return 0; }
                if (x == null) return 1;
                if (y == null) return -1;
                var xIndex = this.externalIdOrder.IndexOf(x.SettingItem.ID);
                var yIndex = this.externalIdOrder.IndexOf(y.SettingItem.ID);
                // Equal indexes, including two IDs both absent (-1), compare equal; otherwise
                // absent IDs and nulls sort last, and indexes 2 and 5 give -3, putting x first.
                if (xIndex == yIndex)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else if (xIndex < 0) { return 1; }
                else if (yIndex < 0) { return -1; }
                return xIndex - yIndex;
            }
        }
    }
}
