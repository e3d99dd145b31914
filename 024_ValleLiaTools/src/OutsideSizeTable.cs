/*
 * Holds a list of size pairs loaded from XML and maps a requested dimension to a table entry. Load
 * collects every valid Item under each top-level non-comment node. The lookups scan the list in
 * stored order, take the first entry within epsilon and fall back to the last. The list is created
 * only when the first item loads, so before that Count and the indexer throw
 * NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{
    public class OutsideSizeTable
    {
        private List<OutsideSizeData> sizes;

        public OutsideSizeData this[int i]
        {
            get
            {
                OutsideSizeData size = this.sizes[i];
                GC.KeepAlive((object)this);
                return size;
            }
        }

        public int Count
        {
            get
            {
                int count = this.sizes.Count;
                GC.KeepAlive((object)this);
                return count;
            }
        }

        /// <summary>
        /// Repeated calls append to the same list. The result is true whenever this or any earlier
        /// call has loaded an item.
        /// </summary>
        public bool Load(string filename)
        {
            XmlDocument xmlDocument = Xml.OpenXmlDocument(filename);
            if (xmlDocument == null)
            {
                GC.KeepAlive((object)this);
                return false;
            }
            foreach (XmlNode rootNode in xmlDocument.ChildNodes)
            {
                if (rootNode.NodeType != XmlNodeType.Comment)
                {
                    foreach (XmlNode itemNode in rootNode.ChildNodes)
                    {
                        if (!(itemNode.Name != "Item"))
                        {
                            OutsideSizeData outsideSizeData = new OutsideSizeData();
                            if (outsideSizeData.Load(itemNode))
                            {
                                if (this.sizes == null)
                                    this.sizes = new List<OutsideSizeData>();
                                this.sizes.Add(outsideSizeData);
                            }
                        }
                    }
                }
            }
            return this.sizes != null;
        }

        /// <summary>
        /// Returns the Size of the first entry whose OutsideSize plus epsilon reaches sizeValue.
        /// Take entries (20, 27.2) and (25, 34.0) as (Size, OutsideSize). GetSize(30, 0.01) skips
        /// 27.21 and returns 25, and GetSize(40, 0.01) matches nothing and returns the last Size,
        /// 25. An emptied list returns 0.0.
        /// </summary>
        public double GetSize(double sizeValue, double epsilon)
        {
            List<OutsideSizeData> sizes = this.sizes;
            if (sizes == null)
            {
                GC.KeepAlive((object)this);
                return 0.0;
            }
            double lastSize = 0.0;
            foreach (OutsideSizeData outsideSizeData in sizes)
            {
                lastSize = outsideSizeData.Size;
                if (outsideSizeData.OutsideSize + epsilon >= sizeValue)
                {
                    GC.KeepAlive((object)this);
                    return outsideSizeData.Size;
                }
            }
            GC.KeepAlive((object)this);
            return lastSize;
        }

        /// <summary>
        /// Compares against Size rather than OutsideSize. With no match it returns Count - 1, which
        /// is -1 once RemoveAt has emptied the list.
        /// </summary>
        public int GetSizeIndex(double sizeValue, double epsilon)
        {
            List<OutsideSizeData> sizes = this.sizes;
            if (sizes == null)
            {
                GC.KeepAlive((object)this);
                return -1;
            }
            for (int index = 0; index < sizes.Count; ++index)
            {
                if (this.sizes[index].Size + epsilon >= sizeValue)
                {
                    GC.KeepAlive((object)this);
                    return index;
                }
            }
            int count = this.sizes.Count - 1;
            GC.KeepAlive((object)this);
            return count;
        }

        /// <summary>
        /// Runs the same scan as GetSizeIndex but tests OutsideSize, so it gives the index of the
        /// entry that GetSize would pick.
        /// </summary>
        public int GetOutsideSizeIndex(double sizeValue, double epsilon)
        {
            List<OutsideSizeData> sizes = this.sizes;
            if (sizes == null)
            {
                GC.KeepAlive((object)this);
                return -1;
            }
            for (int index = 0; index < sizes.Count; ++index)
            {
                if (this.sizes[index].OutsideSize + epsilon >= sizeValue)
                {
                    GC.KeepAlive((object)this);
                    return index;
                }
            }
            int count = this.sizes.Count - 1;
            GC.KeepAlive((object)this);
            return count;
        }

        /// <summary>
        /// Throws if the list was never loaded or the index is out of range.
        /// </summary>
        public void RemoveAt(int index)
        {
            this.sizes.RemoveAt(index);
            GC.KeepAlive((object)this);
        }
    }
}
