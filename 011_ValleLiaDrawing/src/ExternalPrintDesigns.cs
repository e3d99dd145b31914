/*
 * Keeps an ordered list of entries, each pairing a uint ID with its own PrintDesigns set, so
 * designs can be stored, looked up and saved per ID. Add and GetPrintDesigns scan the list for the
 * ID and either reuse the matching entry or append a new one, which keeps IDs unique while entries
 * arrive through them. The Find methods return null for an unknown ID, whereas the Get methods
 * create the entry on demand. Read and Write share one key layout, so a written collection reads
 * back in the same order.
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Drawing
{

    [Serializable]
    public class ExternalPrintDesigns : System.Collections.IEnumerable
    {
        //------------------------------
        [Serializable]
        public class Entry
        {
            /// <summary>
            /// Being a field, ID can be passed by ref to the reader in Read. The PrintDesigns
            /// instance is made in the constructor and never replaced, so callers change its
            /// contents, not the reference.
            /// </summary>
            public uint ID;

            //------------------------------
            public Entry()
            {
                m_pds = new PrintDesigns();
            }

            //------------------------------
            public PrintDesigns PrintDesigns
            {
                get
                {
                    return m_pds;
                }
            }

            //------------------------------
            private PrintDesigns m_pds;
        }


        //------------------------------
        public ExternalPrintDesigns()
        {
            // Entries stay in insertion order, and every lookup is a linear scan of this list.
            m_items = new List<Entry>();
        }

        //------------------------------
        public bool IsEmpty
        {
            get
            {
                bool returnValue;
                returnValue = this.m_items.Count == 0;
                // GC.KeepAlive only keeps this object reachable up to this point; it does not
                // affect the returned value here or in the other members.
                System.GC.KeepAlive(this);
                return returnValue;
            }
        }

        //------------------------------
        public int Count
        {
            get
            {
                int returnValue;
                returnValue = this.m_items.Count;
                System.GC.KeepAlive(this);
                return returnValue;
            }
        }

        //------------------------------
        public Entry this[int index]
        {
            get
            {
                Entry returnValue;
                // An out-of-range index throws from the list, whereas RemoveAt ignores one.
                returnValue = this.m_items[index];
                System.GC.KeepAlive(this);
                return returnValue;
            }
        }


        //------------------------------
        public ExternalPrintDesigns Clone()
        {
            ExternalPrintDesigns epds = new ExternalPrintDesigns();
            this.CopyTo(epds);
            return epds;
        }

        //------------------------------
        public void CopyTo(ExternalPrintDesigns epds)
        {
            // The target is cleared first, so passing this collection itself leaves it empty.
            epds.m_items.Clear();
            System.GC.KeepAlive(epds);
            foreach (Entry item in this.m_items)
            {
                uint id = item.ID;
                // Add gives each target entry a fresh PrintDesigns and copies into it, so the two
                // collections never share PrintDesigns objects.
                epds.Add(id, item.PrintDesigns);
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void Add(uint id, PrintDesigns pds)
        {
            // An existing ID keeps its position and has its designs overwritten through
            // pds.CopyTo; only an unseen ID appends a new entry.
            foreach (ExternalPrintDesigns.Entry item in this.m_items)
            {
                if (item.ID == id)
                {
                    pds.CopyTo(item.PrintDesigns);
                    System.GC.KeepAlive(this);
                    return;
                }
            }
            ExternalPrintDesigns.Entry entry = new ExternalPrintDesigns.Entry();
            entry.ID = id;
            pds.CopyTo(entry.PrintDesigns);
            this.m_items.Add(entry);
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void Remove(uint id)
        {
            // Removes every entry with this ID. After RemoveAt the next entry slides into slot i,
            // so i-- makes the loop check it: IDs [5, 5, 7] with id 5 become [5, 7], then [7].
            for (int i = 0; i < this.m_items.Count; i++)
            {
                if (this.m_items[i].ID == id)
                {
                    this.m_items.RemoveAt(i);
                    i--;
                }
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void RemoveAt(int index)
        {
            if (index >= 0 && index < this.m_items.Count)
            {
                this.m_items.RemoveAt(index);
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void RemoveNoSettings(ExternalReferenceSetting settings)
        {
            // Keeps only entries whose ID settings.ContainsID reports, with the same step-back
            // after each removal as Remove.
            for (int i = 0; i < this.m_items.Count; i++)
            {
                if (settings.ContainsID(this.m_items[i].ID) == false)
                {
                    this.m_items.RemoveAt(i);
                    i--;
                }
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void Clear()
        {
            this.m_items.Clear();
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public bool Contains(uint id)
        {
            bool returnValue;
            foreach (ExternalPrintDesigns.Entry item in this.m_items)
            {
                uint ID = item.ID;
                if (ID == id)
                {
                    returnValue = true;
                    System.GC.KeepAlive(this);
                    return returnValue;
                }
            }
            returnValue = false;
            System.GC.KeepAlive(this);
            return returnValue;
        }

        //------------------------------
        public PrintDesigns FindPrintDesigns(uint id)
        {
            PrintDesigns returnValue;
            // Returns the live PrintDesigns of the first match, so edits to it change this
            // collection; an unknown ID gives null and adds nothing.
            foreach (ExternalPrintDesigns.Entry item in this.m_items)
            {
                if (item.ID == id)
                {
                    returnValue = item.PrintDesigns;
                    System.GC.KeepAlive(this);
                    return returnValue;
                }
            }
            returnValue = null;
            System.GC.KeepAlive(this);
            return returnValue;
        }

        //------------------------------
        public PrintDesign FindPrintDesign(uint id, uint layerID)
        {
            PrintDesign returnValue;
            foreach (ExternalPrintDesigns.Entry item in this.m_items)
            {
                // An unknown id gives null without consulting any layer; otherwise the result is
                // whatever the PrintDesigns indexer returns for layerID.
                if (item.ID == id)
                {
                    PrintDesigns pds = item.PrintDesigns;
                    returnValue = pds[layerID];
                    System.GC.KeepAlive(this);
                    return returnValue;
                }
            }
            returnValue = null;
            System.GC.KeepAlive(this);
            return returnValue;
        }

        //------------------------------
        public PrintDesigns GetPrintDesigns(uint id)
        {
            PrintDesigns returnValue;
            // An unknown ID appends a new entry with a freshly constructed PrintDesigns and
            // returns that, so the result is never null and Count may grow by one.
            foreach (ExternalPrintDesigns.Entry item in this.m_items)
            {
                if (item.ID == id)
                {
                    returnValue = item.PrintDesigns;
                    System.GC.KeepAlive(this);
                    return returnValue;
                }
            }
            ExternalPrintDesigns.Entry entry = new ExternalPrintDesigns.Entry();
            entry.ID = id;
            this.m_items.Add(entry);
            returnValue = entry.PrintDesigns;
            System.GC.KeepAlive(this);
            return returnValue;
        }

        //------------------------------
        public void GetPrintDesign(uint id, uint layerID, PrintDesign pd)
        {
            // Fills the caller's pd rather than returning one; an unknown id clears pd and adds no
            // entry.
            PrintDesigns pds = this.FindPrintDesigns(id);
            if (pds != null)
            {
                pds.GetPrintDesign(layerID, pd);
            }
            else
            {
                pd.Clear();
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void SetPrintDesign(uint id, uint layerID, PrintDesign pd)
        {
            // GetPrintDesigns creates the entry first when id is new, so a new id gains an entry
            // before the design is stored.
            PrintDesigns pds = this.GetPrintDesigns(id);
            pds.SetPrintDesign(layerID, pd);
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public static bool Equals(ExternalPrintDesigns epds1, ExternalPrintDesigns epds2)
        {
            // Null counts as equal to an empty collection, so null against null or against Count 0
            // is true. Otherwise the counts must match and each ID of epds1 must be found in epds2
            // with designs PrintDesigns.Equals accepts; entry order is ignored.
            if (epds1 == null)
            {
                if (epds2 == null)
                {
                    return true;
                }
                return epds2.Count == 0;
            }
            if (epds2 == null)
            {
                return epds1.Count == 0;
            }
            if (epds1.Count != epds2.Count)
            {
                return false;
            }
            foreach (ExternalPrintDesigns.Entry item1 in epds1)
            {
                PrintDesigns pds = epds2.FindPrintDesigns(item1.ID);
                if (pds == null)
                {
                    return false;
                }
                PrintDesigns pds1 = item1.PrintDesigns;
                if (PrintDesigns.Equals(pds, pds1) == false)
                {
                    return false;
                }
            }
            return true;
        }

        //------------------------------
        public bool Equals(ExternalPrintDesigns epds)
        {
            bool returnValue;
            returnValue = ExternalPrintDesigns.Equals(this, epds);
            return returnValue;
        }

        //------------------------------
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            System.Collections.IEnumerator returnValue;
            // Yields Entry objects in list order; changing the list while enumerating makes the
            // list enumerator throw.
            returnValue = this.m_items.GetEnumerator();
            System.GC.KeepAlive(this);
            return returnValue;
        }

        //------------------------------
        public void Read(DictionaryReader reader, string key)
        {
            // Replaces the current contents. Count starts at 0, so no entries are read if the
            // reader leaves it as is. With key "P", entry i uses "P" + i + ".", giving "PCount",
            // "P0.ID", and PrintDesigns.Read under the prefix "P0.".
            this.m_items.Clear();
            int Count = 0;
            reader.ReadInt32(key + "Count", ref Count);
            for (int i = 0; i < Count; i++)
            {
                string index = i.ToString() + ".";
                string key1 = key + index;
                ExternalPrintDesigns.Entry entry = new ExternalPrintDesigns.Entry();
                reader.ReadID(key1 + "ID", ref entry.ID);
                entry.PrintDesigns.Read(reader, key1);
                // Appended without Add's ID check, so repeated IDs in the source become separate
                // entries and lookups find only the first.
                this.m_items.Add(entry);
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void Write(DictionaryWriter writer, string key)
        {
            // Uses the same keys Read expects, in list order, so reading back with the same key
            // restores the IDs in the same order.
            writer.WriteInt32(key + "Count", this.m_items.Count);
            for (int i = 0; i < this.m_items.Count; i++)
            {
                string index = i.ToString() + ".";
                string key1 = key + index;
                ExternalPrintDesigns.Entry entry = this.m_items[i];
                uint id = entry.ID;
                writer.WriteID(key1 + "ID", id);
                entry.PrintDesigns.Write(writer, key1);
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        private List<Entry> m_items;
    }




}
