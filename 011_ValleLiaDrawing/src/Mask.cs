/*
 * Mask maps uint IDs to a byte of flags holding per-ID switches. Display, Search, Print and Paint
 * are stored inverted, a set bit meaning off, so an ID with no entry reads as all four on, while
 * Contains is stored directly and reads off when absent. The setters drop an ID once its bits
 * return to None, so the dictionary holds only IDs that differ from these defaults. ExternalMask
 * keeps an ordered list of ID and Mask pairs, looked up by linear scan and created on demand by
 * GetMask, and merges through Or, which unions bits per ID. Both classes load from
 * SettingsProvider or DictionaryReader using indexed keys of the form key + i + ".".
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Drawing
{
    [Serializable]
    public partial class Mask
    {
        //------------------------------
        public Mask()
        {
            m_dictionary = new Dictionary<uint, Mask.Flags>();
        }

        /// <summary>
        /// One of the per-ID switches as an indexed property (mask.Print[id] = true), over its
        /// get_X/set_X pair.
        /// </summary>
        public sealed class FlagIndexer
        {
            /// <summary>
            /// Each Display, Search, Print or Paint access builds a new FlagIndexer holding just
            /// the two delegates bound to this mask, so mask.Print[7] = false runs set_Print(7,
            /// false) and all state stays in the mask.
            /// </summary>
            private readonly Func<uint, bool> getter;
            private readonly Action<uint, bool> setter;
            internal FlagIndexer(Func<uint, bool> getter, Action<uint, bool> setter) { this.getter = getter; this.setter = setter; }
            public bool this[uint id] { get { return getter(id); } set { setter(id, value); } }
        }
        public FlagIndexer Display { get { return new FlagIndexer(get_Display, set_Display); } }
        public FlagIndexer Search { get { return new FlagIndexer(get_Search, set_Search); } }
        public FlagIndexer Print { get { return new FlagIndexer(get_Print, set_Print); } }
        public FlagIndexer Paint { get { return new FlagIndexer(get_Paint, set_Paint); } }

        #region Display
        //------------------------------
        public bool get_Display(uint id)
        {
            // A missing ID reads true; otherwise the result is true only while the Display bit is
            // clear. Flags 17 (Display and Print set) read false here.
            Mask.Flags flags = Mask.Flags.None;
            if (this.m_dictionary.TryGetValue(id, out flags) == false)
            {
                System.GC.KeepAlive(this);
                return true;
            }
            return (flags & Mask.Flags.Display) == 0;
        }

        //------------------------------
        public void set_Display(uint id, bool value)
        {
            // Only the Display bit changes. With an entry, true clears it and false sets it, and
            // an ID whose bits reach None is removed: set_Display(7, false) then set_Display(7,
            // true) leaves 7 with no entry. Without an entry, false stores Display alone and true
            // does nothing, as the ID already reads true.
            Mask.Flags flags = Mask.Flags.None;
            if (this.m_dictionary.TryGetValue(id, out flags))
            {
                if (value == true)
                {
                    flags &= ~Mask.Flags.Display;
                }
                else
                {
                    flags |= Mask.Flags.Display;
                }
                if (flags == Mask.Flags.None)
                {
                    this.m_dictionary.Remove(id);
                }
                else
                {
                    this.m_dictionary[id] = flags;
                }
            }
            else if (value == false)
            {
                this.m_dictionary[id] = Mask.Flags.Display;
            }
            System.GC.KeepAlive(this);
        }
        #endregion

        #region Search
        //------------------------------
        public bool get_Search(uint id)
        {
            // Search is 6, two bits, so this reads true only while both are clear; flags 4 alone
            // already read false.
            bool returnValue;
            Mask.Flags flags = Mask.Flags.None;
            if (this.m_dictionary.TryGetValue(id, out flags) == false)
            {
                returnValue = true;
                System.GC.KeepAlive(this);
                return returnValue;
            }
            returnValue = (flags & Mask.Flags.Search) == 0;
            return returnValue;
        }

        //------------------------------
        public void set_Search(uint id, bool value)
        {
            // Same pattern as set_Display with the whole value 6: false sets both Search bits and
            // true clears both.
            Mask.Flags flags = Mask.Flags.None;
            if (this.m_dictionary.TryGetValue(id, out flags))
            {
                if (value == true)
                {
                    flags &= ~Mask.Flags.Search;
                }
                else
                {
                    flags |= Mask.Flags.Search;
                }
                if (flags == Mask.Flags.None)
                {
                    this.m_dictionary.Remove(id);
                }
                else
                {
                    this.m_dictionary[id] = flags;
                }
            }
            else if (value == false)
            {
                this.m_dictionary[id] = Mask.Flags.Search;
            }
            System.GC.KeepAlive(this);
        }
        #endregion

        #region Print
        //------------------------------
        public bool get_Print(uint id)
        {
            // Inverted like Display, with bit 16: flags 48 (Print and Paint set) read false, while
            // flags 32 read true.
            bool returnValue;
            Mask.Flags flags = Mask.Flags.None;
            if (this.m_dictionary.TryGetValue(id, out flags) == false)
            {
                returnValue = true;
                System.GC.KeepAlive(this);
                return returnValue;
            }
            returnValue = (flags & Mask.Flags.Print) == 0;
            return returnValue;
        }

        //------------------------------
        public void set_Print(uint id, bool value)
        {
            // Same pattern as set_Display for bit 16; set_Print(2, false) on an ID holding 32
            // leaves 48.
            Mask.Flags flags = Mask.Flags.None;
            if (this.m_dictionary.TryGetValue(id, out flags))
            {
                if (value == true)
                {
                    flags &= ~Mask.Flags.Print;
                }
                else
                {
                    flags |= Mask.Flags.Print;
                }
                if (flags == Mask.Flags.None)
                {
                    this.m_dictionary.Remove(id);
                }
                else
                {
                    this.m_dictionary[id] = flags;
                }
            }
            else if (value == false)
            {
                this.m_dictionary[id] = Mask.Flags.Print;
            }
            System.GC.KeepAlive(this);
        }
        #endregion

        #region Paint
        //------------------------------
        public bool get_Paint(uint id)
        {
            // Inverted like the others with bit 32; a missing ID reads true.
            bool returnValue;
            Mask.Flags flags = Mask.Flags.None;
            if (this.m_dictionary.TryGetValue(id, out flags) == false)
            {
                returnValue = true;
                System.GC.KeepAlive(this);
                return returnValue;
            }
            returnValue = (flags & Mask.Flags.Paint) == 0;
            return returnValue;
        }

        //------------------------------
        public void set_Paint(uint id, bool value)
        {
            // Same pattern as set_Display for bit 32; set_Paint(2, true) on an ID holding only 32
            // removes the ID.
            Mask.Flags flags = Mask.Flags.None;
            if (this.m_dictionary.TryGetValue(id, out flags))
            {
                if (value == true)
                {
                    flags &= ~Mask.Flags.Paint;
                }
                else
                {
                    flags |= Mask.Flags.Paint;
                }
                if (flags == Mask.Flags.None)
                {
                    this.m_dictionary.Remove(id);
                }
                else
                {
                    this.m_dictionary[id] = flags;
                }
            }
            else if (value == false)
            {
                this.m_dictionary[id] = Mask.Flags.Paint;
            }
            System.GC.KeepAlive(this);
        }
        #endregion

        #region Contains
        //------------------------------
        public bool get_Contains(uint id)
        {
            // Reports whether the Contains bit is set. An ID with no entry reads as false.
            bool returnValue;
            Mask.Flags flags = Mask.Flags.None;
            returnValue = this.m_dictionary.TryGetValue(id, out flags) && (flags & Mask.Flags.Contains) != 0;
            System.GC.KeepAlive(this);
            return returnValue;
        }

        //------------------------------
        public void set_Contains(uint id, bool value)
        {
            // Contains is not inverted: true sets bit 128 and false clears it. So only true on a
            // missing ID creates an entry, and false on one does nothing. It can share an entry
            // with the inverted bits, as in 129: Contains set and Display off.
            Mask.Flags flags = Mask.Flags.None;
            if (this.m_dictionary.TryGetValue(id, out flags))
            {
                if (value == true)
                {
                    flags |= Mask.Flags.Contains;
                }
                else
                {
                    flags &= ~Mask.Flags.Contains;
                }
                if (flags == Mask.Flags.None)
                {
                    this.m_dictionary.Remove(id);
                }
                else
                {
                    this.m_dictionary[id] = flags;
                }
            }
            else if (value == true)
            {
                this.m_dictionary[id] = Mask.Flags.Contains;
            }
            System.GC.KeepAlive(this);
        }
        #endregion

        #region Flags
        /// <summary>
        /// Backed by a byte, so all values fit in 0..255. All is 55 = 1 + 6 + 16 + 32, the bits of
        /// Display, Search, Print and Paint; it excludes Contains (128).
        /// </summary>
        public enum Flags : byte
        {
            None = 0,
            Display = 1,
            Print = 16,
            Paint = 32,
            Search = 6,
            All = 55,
            Contains = 128
        }
        #endregion

        #region this indexer
        //------------------------------
        public Mask.Flags this[uint id]
        {
            get
            {
                // Returns the raw stored bits, None for an unknown ID; for the four inverted
                // switches None means all on.
                Mask.Flags returnValue = Mask.Flags.None;
                if (this.m_dictionary.TryGetValue(id, out returnValue) == false)
                {
                    System.GC.KeepAlive(this);
                    return Mask.Flags.None;
                }
                return returnValue;
            }
            set
            {
                // None removes the ID, keeping stored entries non-None; any other value replaces
                // every bit at once, Contains included.
                if (value == Mask.Flags.None)
                {
                    if (this.m_dictionary.ContainsKey(id))
                    {
                        this.m_dictionary.Remove(id);
                    }
                }
                else
                {
                    this.m_dictionary[id] = value;
                }
                System.GC.KeepAlive(this);
            }
        }
        #endregion


        //------------------------------
        public bool IsEmpty
        {
            get
            {
                bool returnValue;
                // True when no ID has an entry, so every ID reads all switches on and Contains
                // off.
                returnValue = this.m_dictionary.Count == 0;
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
                // Counts IDs holding an entry; an ID set back to its defaults no longer counts.
                returnValue = this.m_dictionary.Count;
                System.GC.KeepAlive(this);
                return returnValue;
            }
        }

        //------------------------------
        public Mask Clone()
        {
            // The new Mask has its own dictionary, filled through CopyTo.
            Mask mask = new Mask();
            this.CopyTo(mask);
            return mask;
        }


        //------------------------------
        public void Clear()
        {
            this.m_dictionary.Clear();
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void Remove(uint id)
        {
            // Dropping the entry returns the ID to its defaults: switches on, Contains off. An
            // unknown ID is ignored.
            this.m_dictionary.Remove(id);
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void Or(Mask mask)
        {
            // Unions bits per ID: IDs found only in mask are copied as is, and shared IDs get both
            // sets of bits. As a set bit means off for the four switches, Or can only switch them
            // off, while Contains can only be switched on. Example: this holds 16 for ID 3 and
            // mask holds 33, so ID 3 ends with 49.
            Mask.Flags flags = Mask.Flags.None;
            uint flags2;
            foreach (uint id in mask.m_dictionary.Keys)
            {
                flags = Mask.Flags.None;
                if (this.m_dictionary.TryGetValue(id, out flags) == false)
                {
                    this.m_dictionary[id] = mask.m_dictionary[id];
                }
                else
                {
                    // Both sides are bytes, so the OR fits in a byte and the cast back to Flags
                    // keeps every bit.
                    flags2 = (byte)mask.m_dictionary[id];
                    flags = (Mask.Flags)((byte)flags | flags2);
                    this.m_dictionary[id] = flags;
                }
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public uint[] GetIDs()
        {
            // A snapshot of the keys in dictionary enumeration order; later changes to the mask do
            // not alter the array.
            uint[] returnValue = new uint[this.m_dictionary.Count];
            this.m_dictionary.Keys.CopyTo(returnValue, 0);
            System.GC.KeepAlive(this);
            return returnValue;
        }

        //------------------------------
        public bool Equals(Mask mask)
        {
            bool returnValue;
            // Passes this and mask to the two-argument Equals.
            returnValue = Mask.Equals(this, mask);
            return returnValue;
        }

        //------------------------------
        public void Read(SettingsProvider settings, string key)
        {
            // Replaces the current contents. The count is read with 0 as its default, and each ID
            // and flag with 0 and None. With key "M", entry i sits under "M" + i + ".", so the
            // keys are "MCount", "M0.ID", "M0.Flag". A repeated ID keeps its last flags.
            this.m_dictionary.Clear();
            int Count = settings.GetInt32(key + "Count", 0);
            for (int i = 0; i < Count; i++)
            {
                string index = i.ToString() + ".";
                string key1 = key + index;
                uint id = settings.GetUInt32(key1 + "ID", 0);
                Mask.Flags enumeration = settings.GetEnum<Mask.Flags>(key1 + "Flag", Mask.Flags.None);
                // Stored without the None check the setters make, so a None flag still takes an
                // entry and counts in Count.
                this.m_dictionary[id] = enumeration;
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void Read(DictionaryReader reader, string key)
        {
            // Same key layout and storage as the SettingsProvider overload; id and flags start at
            // 0 and None, so those values stand whenever the reader leaves them unchanged.
            this.m_dictionary.Clear();
            int Count = 0;
            reader.ReadInt32(key + "Count", ref Count);
            for (int i = 0; i < Count; i++)
            {
                string index = i.ToString() + ".";
                string key1 = key + index;
                uint id = 0;
                Mask.Flags enumeration = Mask.Flags.None;
                reader.ReadID(key1 + "ID", ref id);
                reader.ReadEnum(key1 + "Flag", ref enumeration);
                this.m_dictionary[id] = enumeration;
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        private Dictionary<uint, Mask.Flags> m_dictionary;
    }


    [Serializable]
    public class ExternalMask : System.Collections.IEnumerable
    {
        //------------------------------
        [Serializable]
        public class Entry
        {
            /// <summary>
            /// The Mask is created with the entry and only exposed through a getter, so callers
            /// change its flags, not the reference; being a field lets Read pass ID by ref.
            /// </summary>
            private Mask mask;
            public uint ID;

            //------------------------------
            public Entry()
            {
                this.mask = new Mask();
            }

            //------------------------------
            public Mask Mask
            {
                get
                {
                    return this.mask;
                }
            }
        }



        //------------------------------
        public ExternalMask()
        {
            // Entries in insertion order. Add, GetMask, Or and CopyTo keep IDs unique; Read
            // appends without that check.
            m_items = new List<Entry>();
        }

        //------------------------------
        public bool IsEmpty
        {
            get
            {
                bool returnValue;
                returnValue = this.m_items.Count == 0;
                // GC.KeepAlive only keeps this object reachable to this point; it does not change
                // any result here or below.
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
                // Throws from the list for an index out of range, whereas RemoveAt ignores it.
                returnValue = this.m_items[index];
                System.GC.KeepAlive(this);
                return returnValue;
            }
        }



        //------------------------------
        public ExternalMask Clone()
        {
            ExternalMask externalMask = new ExternalMask();
            this.CopyTo(externalMask);
            return externalMask;
        }

        //------------------------------
        public void CopyTo(ExternalMask masks)
        {
            // Clears the target first, so copying into this collection itself empties it; Add then
            // gives each target entry its own Mask filled by Mask.CopyTo.
            masks.m_items.Clear();
            System.GC.KeepAlive(masks);
            foreach (Entry item in this.m_items)
            {
                uint id = item.ID;
                masks.Add(id, item.Mask);
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void Add(uint id, Mask mask)
        {
            // An existing ID keeps its place and gets mask's flags copied over; only an unseen ID
            // appends an entry.
            foreach (ExternalMask.Entry item in this.m_items)
            {
                if (item.ID == id)
                {
                    mask.CopyTo(item.Mask);
                    System.GC.KeepAlive(this);
                    return;
                }
            }
            ExternalMask.Entry entry = new ExternalMask.Entry();
            entry.ID = id;
            mask.CopyTo(entry.Mask);
            this.m_items.Add(entry);
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void Remove(uint id)
        {
            // Removes every entry with this ID; i-- re-checks the entry that slides into slot i,
            // so [4, 4, 9] with id 4 becomes [9].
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
            // Indexes outside 0..Count-1 are ignored.
            if (index >= 0 && index < this.m_items.Count)
            {
                this.m_items.RemoveAt(index);
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void RemoveNoSettings(ExternalReferenceSetting settings)
        {
            // Keeps only entries whose ID settings.ContainsID reports, stepping back after each
            // removal as Remove does.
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
        public void Or(ExternalMask mask)
        {
            // GetMask appends an empty entry for any ID this collection lacks, then Mask.Or merges
            // the bits into it, so an ID only in mask ends up holding mask's flags. Example: this
            // has ID 1 with 16, mask has ID 1 with 32 and ID 2 with 1; ID 1 ends with 48 and ID 2
            // is appended with 1.
            foreach (ExternalMask.Entry item in mask.m_items)
            {
                Mask mask1 = this.GetMask(item.ID);
                mask1.Or(item.Mask);
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public bool Contains(uint id)
        {
            bool returnValue;
            foreach (ExternalMask.Entry item in this.m_items)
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
        public Mask FindMask(uint id)
        {
            // Returns the live Mask of the first match, so changes to it change this collection;
            // an unknown ID gives null and adds nothing.
            Mask returnValue;
            foreach (ExternalMask.Entry item in this.m_items)
            {
                if (item.ID == id)
                {
                    returnValue = item.Mask;
                    System.GC.KeepAlive(this);
                    return returnValue;
                }
            }
            returnValue = null;
            System.GC.KeepAlive(this);
            return returnValue;
        }

        //------------------------------
        public Mask GetMask(uint id)
        {
            // Find-or-create: an unknown ID appends a new entry with an empty Mask and returns it,
            // so the result is never null.
            Mask returnValue;
            foreach (ExternalMask.Entry item in this.m_items)
            {
                if (item.ID == id)
                {
                    returnValue = item.Mask;
                    System.GC.KeepAlive(this);
                    return returnValue;
                }
            }
            ExternalMask.Entry entry = new ExternalMask.Entry();
            entry.ID = id;
            this.m_items.Add(entry);
            returnValue = entry.Mask;
            System.GC.KeepAlive(this);
            return returnValue;
        }

        //------------------------------
        public static bool Equals(ExternalMask externalMask1, ExternalMask externalMask2)
        {
            // Null equals an empty collection. Otherwise the counts must match and each ID of
            // externalMask1 must appear in externalMask2 with a mask Mask.Equals accepts; order is
            // ignored.
            if (externalMask1 == null)
            {
                if (externalMask2 == null)
                {
                    return true;
                }
                return externalMask2.Count == 0;
            }
            if (externalMask2 == null)
            {
                return externalMask1.Count == 0;
            }
            if (externalMask1.Count != externalMask2.Count)
            {
                return false;
            }
            foreach (ExternalMask.Entry item in externalMask1)
            {
                Mask mask = externalMask2.FindMask(item.ID);
                if (mask == null)
                {
                    return false;
                }
                Mask mask1 = item.Mask;
                if (Mask.Equals(mask, mask1) == false)
                {
                    return false;
                }
            }
            return true;
        }

        //------------------------------
        public bool Equals(ExternalMask externalMask)
        {
            bool returnValue;
            returnValue = ExternalMask.Equals(this, externalMask);
            return returnValue;
        }

        //------------------------------
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            System.Collections.IEnumerator returnValue;
            // Yields Entry objects in list order; changing the list meanwhile makes the enumerator
            // throw.
            returnValue = this.m_items.GetEnumerator();
            System.GC.KeepAlive(this);
            return returnValue;
        }

        //------------------------------
        public void Read(SettingsProvider settings, string key)
        {
            // Replaces the current contents. Each mask reads under its entry's prefix, so key "E"
            // gives "ECount", "E0.ID", then the mask's "E0.Count", "E0.0.ID" and "E0.0.Flag".
            this.m_items.Clear();
            int Count = settings.GetInt32(key + "Count", 0);
            for (int i = 0; i < Count; i++)
            {
                string index = i.ToString() + ".";
                string key1 = key + index;
                ExternalMask.Entry entry = new ExternalMask.Entry();
                entry.ID = settings.GetUInt32(key1 + "ID", 0);
                entry.Mask.Read(settings, key1);
                this.m_items.Add(entry);
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void Read(DictionaryReader reader, string key)
        {
            // Same nesting of keys as the SettingsProvider overload; entries are appended without
            // Add's ID check, so a repeated ID stays as two entries.
            this.m_items.Clear();
            int Count = 0;
            reader.ReadInt32(key + "Count", ref Count);
            for (int i = 0; i < Count; i++)
            {
                string index = i.ToString() + ".";
                string key1 = key + index;
                ExternalMask.Entry entry = new ExternalMask.Entry();
                reader.ReadID(key1 + "ID", ref entry.ID);
                entry.Mask.Read(reader, key1);
                this.m_items.Add(entry);
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void Write(SettingsProvider settings, string key)
        {
            // Writes the layout Read(SettingsProvider) expects, in list order, with each mask
            // written under its entry's prefix key1.
            settings.set_Int32(key + "Count", this.m_items.Count);
            for (int i = 0; i < this.m_items.Count; i++)
            {
                string index = i.ToString() + ".";
                string key1 = key + index;
                ExternalMask.Entry entry = this.m_items[i];
                uint id = entry.ID;
                settings.set_UInt32(key1 + "ID", id);
                entry.Mask.Write(settings, key1);
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        public void Write(DictionaryWriter writer, string key)
        {
            // DictionaryWriter counterpart, using the same keys as Read(DictionaryReader).
            writer.WriteInt32(key + "Count", this.m_items.Count);
            for (int i = 0; i < this.m_items.Count; i++)
            {
                string index = i.ToString() + ".";
                string key1 = key + index;
                ExternalMask.Entry entry = this.m_items[i];
                uint id = entry.ID;
                writer.WriteID(key1 + "ID", id);
                entry.Mask.Write(writer, key1);
            }
            System.GC.KeepAlive(this);
        }

        //------------------------------
        private List<Entry> m_items;
    }
}
