/*
 * Keeps an ordered list of design symbol items for one folder and keeps their ItemIDs distinct
 * within it. Add and Insert stamp each item with the folder's FolderFullID and pass it through
 * SetItemID, which gives a clashing item a numbered name. Lookups by ItemID in Contains and
 * IndexOf scan the list from the start. Read and Write store the folder ID, the item count, and
 * each item under the key plus its index and a dot, and Read stamps every item read with the
 * folder ID it read.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace ValleLia.Tools {
    /// <summary>
    /// Ordered folder of symbol items of a design symbol table; ItemIDs are kept unique within the
    /// folder by Add and Insert through SetItemID.
    /// </summary>
    public class DesignSymbolFolder : IEnumerable {
        /// <summary>
        /// Add, Insert and Read copy this onto each item's FolderFullID; changing it later does not
        /// update items already in the list.
        /// </summary>
        private string folderFullID;
        private List<DesignSymbolItem> items;

        public DesignSymbolFolder() {
            items = new List<DesignSymbolItem>();
        }

        public string FolderFullID {
            get { return folderFullID; }
            set { folderFullID = value; }
        }


        public int ItemCount {
            get { return items.Count; }
        }

        public DesignSymbolItem this[int i] {
            get { return items[i]; }
        }

        public virtual IEnumerator GetEnumerator() {
            return items.GetEnumerator();
        }


        /// <summary>
        /// A null item is refused with false; otherwise the item is appended only when SetItemID
        /// finds it a free ID.
        /// </summary>
        public bool Add(DesignSymbolItem item) {
            if ( item == null ) {
                return false;
            }
            item.FolderFullID = folderFullID;
            if ( !SetItemID(item) ) {
                return false;
            }
            items.Add(item);
            return true;
        }


        public bool Contains(string name) {
            for ( int i = 0; i < items.Count; i++ ) {
                if ( items[i].ItemID == name ) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike Add, an item whose ItemID is already present is refused here rather than renamed,
        /// so SetItemID only ever sees a free ID. Index may equal ItemCount to append; anything
        /// outside 0 to ItemCount returns false.
        /// </summary>
        public bool Insert(int index, DesignSymbolItem item) {
            if ( (index >= 0) && (index <= items.Count) ) {
                if ( Contains(item.ItemID) ) {
                    return false;
                }
                item.FolderFullID = folderFullID;
                if ( !SetItemID(item) ) {
                    return false;
                }
                if ( index == items.Count ) {
                    items.Add(item);
                }
                else {
                    items.Insert(index, item);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops the item and deletes its image as well; an index outside the list returns false
        /// and changes nothing.
        /// </summary>
        public bool Remove(int index) {
            if ( (index >= 0) && (index < items.Count) ) {
                items[index].DeleteImage();
                items.RemoveAt(index);
                return true;
            }
            return false;
        }


        public int IndexOf(string name) {
            for ( int i = 0; i < items.Count; i++ ) {
                if ( items[i].ItemID == name ) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// A free ItemID is kept; on a clash it tries ItemName followed by a number in parentheses,
        /// counting up from 1. Example: ItemName Valve, with Valve and Valve(1) already present,
        /// gives Valve(2). After 99999 tries it gives up and returns false.
        /// </summary>
        public bool SetItemID(DesignSymbolItem item) {
            if ( !Contains(item.ItemID) ) {
                item.ItemID = item.ItemID;
                return true;
            }
            int i = 1;
            while ( true ) {
                string name = string.Format("{0}({1})", item.ItemName, i);
                if ( !Contains(name) ) {
                    item.ItemID = name;
                    return true;
                }
                i++;
                if ( i >= 100000 ) {
                    break;
                }
            }
            return false;
        }


        /// <summary>
        /// The count is read before the list is filled, and items sit under key plus index plus a
        /// dot, so key F. gives F.0., F.1. and so on, the same keys Write uses.
        /// </summary>
        public void Read(DictionaryReader reader, string key) {
            reader.ReadString(key + "ID", ref folderFullID);

            items.Clear();
            int itemCount = 0;
            reader.ReadInt32(key + "Count", ref itemCount);
            for ( int i = 0; i < itemCount; i++ ) {
                DesignSymbolItem item = new DesignSymbolItem();
                string delimiter = ".";
                item.Read(reader, key + i + delimiter);
                item.FolderFullID = folderFullID;
                items.Add(item);
            }
        }

        public void Write(DictionaryWriter writer, string key) {
            {
                string str = folderFullID;
                writer.WriteString(key + "ID", str);
            }

            {
                int count = items.Count;
                writer.WriteInt32(key + "Count", count);
            }
            for ( int i = 0; i < items.Count; i++ ) {
                string delimiter = ".";
                items[i].Write(writer, key + i + delimiter);
            }
        }


        /// <summary>
        /// Deletes the image of every item but keeps the items themselves in the list.
        /// </summary>
        public void DeleteImage() {
            List<DesignSymbolItem> lcItems = items;
            if ( lcItems == null || lcItems.Count == 0 ) {
                return;
            }

            foreach ( DesignSymbolItem item in items ) {
                item.DeleteImage();
            }
        }
    }
}
