/*
 * Keeps per-item print pen settings (colour, width and pattern codes, single-line width and
 * pattern, override flags) and a table of them keyed by uint id. A value of zero means unset:
 * IsEmpty checks only the five codes. PrintDesigns stores its own copies, so callers pass and
 * receive PrintDesign objects through CopyTo. It drops an entry when an empty design is set for
 * its id. PrintDesignEx merges one design after another, taking only positive codes and noting for
 * each whether it came from the viewport. Read and Write store each field under a key prefix plus
 * the field name.
 */
namespace ValleLia.Drawing
{
    using System;
    using System.Collections.Generic;

    using Tools;

    /// <summary>
    /// Plain value holder; Clone and CopyTo copy field by field.
    /// </summary>
    [Serializable]
    public class PrintDesign
    {
        /// <summary>
        /// Code values; 0 means no setting.
        /// </summary>
        public short PenColor = 0; 
        public short PenWidth = 0; 
        public short PenPattern = 0; 
        public short SinglePenWidth = 0; 
        public short SinglePenPattern = 0; 
        /// <summary>
        /// Mark which codes are to be pushed as overrides; PrintDesignEx.Set reads them.
        /// </summary>
        public bool OverrideOfColor = false; 
        public bool OverrideOfWidth = false; 
        public bool OverrideOfPattern = false; 

        public PrintDesign()
        {
        }

        /// <summary>
        /// The override flags are ignored, so a design with only flags set still counts as empty
        /// and SetPrintDesign removes it.
        /// </summary>
        public bool IsEmpty
        {
            get { return (PenColor == 0 && PenWidth == 0 && PenPattern == 0 && SinglePenWidth == 0 && SinglePenPattern == 0); }
        }

        public PrintDesign Clone()
        {
            PrintDesign pd = new PrintDesign();

            this.CopyTo(pd);

            return pd;
        }

        public void CopyTo(PrintDesign pd)
        {
            pd.PenColor = this.PenColor;
            pd.PenWidth = this.PenWidth;
            pd.PenPattern = this.PenPattern;
            pd.SinglePenWidth = this.SinglePenWidth;
            pd.SinglePenPattern = this.SinglePenPattern;
            pd.OverrideOfColor = this.OverrideOfColor;
            pd.OverrideOfWidth = this.OverrideOfWidth;
            pd.OverrideOfPattern = this.OverrideOfPattern;
        }

        /// <summary>
        /// Virtual so that PrintDesignEx also resets its own fields when reset through a
        /// PrintDesign reference, as GetPrintDesign does.
        /// </summary>
        public virtual void Clear()
        {
            this.PenColor = 0;
            this.PenWidth = 0;
            this.PenPattern = 0;
            this.SinglePenWidth = 0;
            this.SinglePenPattern = 0;
            this.OverrideOfColor = false;
            this.OverrideOfWidth = false;
            this.OverrideOfPattern = false;
        }

        /// <summary>
        /// Field-by-field comparison; both arguments must be non-null, as the first access
        /// dereferences each.
        /// </summary>
        public static bool Equals(PrintDesign pd1, PrintDesign pd2)
        {
            if(pd1.PenColor != pd2.PenColor) { return false; }

            if(pd1.PenWidth != pd2.PenWidth) { return false; }

            if(pd1.PenPattern != pd2.PenPattern) { return false; }

            if(pd1.SinglePenWidth != pd2.SinglePenWidth) { return false; }

            if(pd1.SinglePenPattern != pd2.SinglePenPattern) { return false; }

            if(pd1.OverrideOfColor != pd2.OverrideOfColor) { return false; }

            if(pd1.OverrideOfWidth != pd2.OverrideOfWidth) { return false; }

            if(pd1.OverrideOfPattern != pd2.OverrideOfPattern) { return false; }

            return true;
        }

        public bool Equals(PrintDesign pd)
        {
            return (PrintDesign.Equals(this, pd));
        }

        /// <summary>
        /// Each field uses key plus the field name: key "Layer." reads "Layer.PenColor",
        /// "Layer.OverrideOfColor" and so on.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            reader.ReadInt16(key + "PenColor",  ref this.PenColor);
            reader.ReadInt16(key + "PenWidth",  ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern",  ref this.PenPattern);
            reader.ReadInt16(key + "SinglePenWidth",  ref this.SinglePenWidth);
            reader.ReadInt16(key + "SinglePenPattern",  ref this.SinglePenPattern);
            reader.ReadBoolean(key + "OverrideOfColor", ref this.OverrideOfColor);
            reader.ReadBoolean(key + "OverrideOfWidth", ref this.OverrideOfWidth);
            reader.ReadBoolean(key + "OverrideOfPattern", ref this.OverrideOfPattern);
        }

        /// <summary>
        /// Writes under the same key names that Read looks up, so a written design reads back under
        /// the same prefix.
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            short penColor = this.PenColor;
            writer.WriteInt16(key + "PenColor",  penColor);
            short penWidth = this.PenWidth;
            writer.WriteInt16(key + "PenWidth",  penWidth);
            short penPattern = this.PenPattern;
            writer.WriteInt16(key + "PenPattern",  penPattern);
            short singlePenWidth = this.SinglePenWidth;
            writer.WriteInt16(key + "SinglePenWidth",  singlePenWidth);
            short singlePenPattern = this.SinglePenPattern;
            writer.WriteInt16(key + "SinglePenPattern",  singlePenPattern);

            bool overrideOfColor = OverrideOfColor;
            writer.WriteBoolean(key + "OverrideOfColor", overrideOfColor);
            bool overrideOfWidth = OverrideOfWidth;
            writer.WriteBoolean(key + "OverrideOfWidth", overrideOfWidth);
            bool overrideOfPattern = OverrideOfPattern;
            writer.WriteBoolean(key + "OverrideOfPattern", overrideOfPattern);
        }
    }

    /// <summary>
    /// Merges designs from several sources into one, keeping per value whether the viewport
    /// supplied it.
    /// </summary>
    public class PrintDesignEx : PrintDesign
    {
        /// <summary>
        /// Values copied when the matching override flag was set on the merged design.
        /// </summary>
        public short OverridePenColor = 0; 
        public short OverridePenWidth = 0; 
        public short OverridePenPattern = 0;
        public short OverrideSinglePenWidth = 0;
        public short OverrideSinglePenPattern = 0;

        /// <summary>
        /// Source flags: true when the value in the matching field came from a Set call with
        /// viewport true.
        /// </summary>
        public bool PenColorOfViewport = false; 
        public bool PenWidthOfViewport = false; 
        public bool PenPatternOfViewport = false; 
        public bool SinglePenWidthOfViewport = false; 
        public bool SinglePenPatternOfViewport = false; 
        public bool OverridePenColorOfViewport = false; 
        public bool OverridePenWidthOfViewport = false;
        public bool OverridePenPatternOfViewport = false; 
        public bool OverrideSinglePenWidthOfViewport = false;
        public bool OverrideSinglePenPatternOfViewport = false;

        public override void Clear()
        {
            base.Clear();

            this.OverridePenColor = 0; 
            this.OverridePenWidth = 0;
            this.OverridePenPattern = 0;
            this.OverrideSinglePenWidth = 0;
            this.OverrideSinglePenPattern = 0;

            this.PenColorOfViewport = false; 
            this.PenWidthOfViewport = false; 
            this.PenPatternOfViewport = false; 
            this.SinglePenWidthOfViewport = false; 
            this.SinglePenPatternOfViewport = false; 
            this.OverridePenColorOfViewport = false; 
            this.OverridePenWidthOfViewport = false;
            this.OverridePenPatternOfViewport = false; 
            this.OverrideSinglePenWidthOfViewport = false;
            this.OverrideSinglePenPatternOfViewport = false;
        }

        /// <summary>
        /// Only positive codes are taken, so each later call overwrites earlier values it sets and
        /// leaves the rest. Example: PenWidth 3 with OverrideOfWidth and viewport true sets
        /// PenWidth and OverridePenWidth to 3 and both their viewport flags.
        /// </summary>
        public void Set(PrintDesign pd, bool viewport)
        {
            short penColor = pd.PenColor;
            if(penColor > 0)
            {
                this.PenColor = penColor;
                this.PenColorOfViewport = viewport;

                // The override copy is made only inside the positive-value branch, so a flag with
                // a zero code copies nothing.
                if(pd.OverrideOfColor)
                {
                    this.OverridePenColor = pd.PenColor;
                    this.OverridePenColorOfViewport = viewport;
                }
            }

            short penPattern = pd.PenWidth;
            if(penPattern > 0)
            {
                this.PenWidth = penPattern;
                this.PenWidthOfViewport = viewport;

                if(pd.OverrideOfWidth)
                {
                    this.OverridePenWidth = pd.PenWidth;
                    this.OverridePenWidthOfViewport = viewport;
                }
            }

            short penLineWidthPd = pd.PenPattern;
            if(penLineWidthPd > 0)
            {
                this.PenPattern = penLineWidthPd;
                this.PenPatternOfViewport = viewport;

                if(pd.OverrideOfPattern)
                {
                    this.OverridePenPattern = pd.PenPattern;
                    this.OverridePenPatternOfViewport = viewport;
                }
            }

            short singlePenWidth = pd.SinglePenWidth;
            if(singlePenWidth > 0)
            {
                this.SinglePenWidth = singlePenWidth;
                this.SinglePenWidthOfViewport = viewport;

                // Single-line width follows OverrideOfWidth and single-line pattern follows
                // OverrideOfPattern; there are no separate flags for them.
                if(pd.OverrideOfWidth)
                {
                    this.OverrideSinglePenWidth = pd.SinglePenWidth;
                    this.OverrideSinglePenWidthOfViewport = viewport;
                }
            }

            short singlePenPattern = pd.SinglePenPattern;
            if(singlePenPattern > 0)
            {
                this.SinglePenPattern = singlePenPattern;
                this.SinglePenPatternOfViewport = viewport;

                if(pd.OverrideOfPattern)
                {
                    this.OverrideSinglePenPattern = pd.SinglePenPattern;
                    this.OverrideSinglePenPatternOfViewport = viewport;
                }
            }
                
        }
    }

    [Serializable]
    public partial class PrintDesigns
    {
        /// <summary>
        /// Maps item id to a design instance owned by this table.
        /// </summary>
        Dictionary<uint, PrintDesign> printDesigns;
        
        public PrintDesigns()
        {
            this.printDesigns = new Dictionary<uint, PrintDesign>();
        }

        public int Count
        {
            get 
            {
                int count = this.printDesigns.Count;

                GC.KeepAlive(this);

                return count; 
            }
        }

        /// <summary>
        /// Returns the stored instance, not a copy, so edits through it change the table; unknown
        /// ids give null.
        /// </summary>
        public PrintDesign this[uint id]
        {
            get 
            {
                PrintDesign pd = null;

                var success = this.printDesigns.TryGetValue(id, out pd);

                if(!success)
                {
                    GC.KeepAlive(this);

                    return null;
                }

                return pd;
            }
        }

        public PrintDesigns Clone()
        {
            PrintDesigns pds = new PrintDesigns();

            this.CopyTo(pds);

            return pds;
        }

        public bool Contains(uint id)
        {
            bool ret = this.printDesigns.ContainsKey(id);

            GC.KeepAlive(this);

            return ret;
        }

        /// <summary>
        /// Dictionary.Add throws on an id already present; SetPrintDesign replaces instead.
        /// </summary>
        public void Add(uint id, PrintDesign pd)
        {
            this.printDesigns.Add(id, pd);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removing an absent id does nothing.
        /// </summary>
        public void Remove(uint id)
        {
            this.printDesigns.Remove(id);

            GC.KeepAlive(this);
        }

        public void Clear()
        {
            this.printDesigns.Clear();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies into the caller's object; for an unknown id the object is cleared, so it never
        /// keeps stale values.
        /// </summary>
        public void GetPrintDesign(uint id, PrintDesign pd)
        {
            if(this.printDesigns.ContainsKey(id))
            {          
                this.printDesigns[id].CopyTo(pd);
            }
            else
            {
                pd.Clear();
            }

            GC.KeepAlive(this);
        }

        public void SetPrintDesign(uint id, PrintDesign pd)
        {
            // An empty design removes the id instead of storing zeros, so empty entries never take
            // up room or count in Count.
            if(pd.IsEmpty)
            {
                if(this.printDesigns.ContainsKey(id))
                {
                    this.printDesigns.Remove(id);
                }
            }
            else
            {
                // Stores a fresh copy so later changes to the caller's pd leave the table
                // unchanged.
                PrintDesign newpd = new PrintDesign();

                pd.CopyTo(newpd);

                this.printDesigns[id] = newpd;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// A null table equals any table with no entries: null against Count 0 returns true.
        /// </summary>
        public static bool Equals(PrintDesigns pds1, PrintDesigns pds2)
        {
            if(pds1 == null) 
            {
                return (pds2 == null ? true : pds2.Count == 0);
            }

            if(pds2 == null) 
            {
                return (pds1 == null ? true : pds1.Count == 0);
            }

            // After counts match, every id of pds1 must exist in pds2 with equal fields; equal
            // counts make the reverse check unnecessary.
            if(pds1.Count != pds2.Count) { return false; }

            foreach(uint id in pds1.printDesigns.Keys)
            {
                bool hasKey = pds2.printDesigns.ContainsKey(id);
                GC.KeepAlive(pds2);
                if(!hasKey) { return false; }
                
                var pd = pds2[id];
                if(!PrintDesign.Equals(pds1[id], pd)) { return false; }
            }
            return true;
        }

        public bool Equals(PrintDesigns pds)
        {
            return (PrintDesigns.Equals(this, pds));
        }

        /// <summary>
        /// Replaces the whole table with entries read under prefixes key + index: key "PD" reads
        /// "PDCount", then "PD0.ID", "PD0.PenColor" and so on.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            this.printDesigns.Clear();

            int count = 0;
            reader.ReadInt32(key + "Count",  ref count);
            PrintDesign pd = new PrintDesign();
            for(int i = 0; i < count; i++)
            {
                string k = key + i.ToString();

                uint id = 0;

                // The scratch design is reset before each entry, so a field absent for one entry
                // does not carry the previous entry's value.
                pd.Clear();                
                reader.ReadID(k + ".ID",  ref id);
                pd.Read(reader, k + ".");
                // Each entry gets its own copy; storing the reused scratch object would make all
                // ids share one instance.
                PrintDesign newPd = new PrintDesign();
                pd.CopyTo(newPd);

                // Indexer assignment lets a repeated id overwrite the earlier entry instead of
                // throwing.
                this.printDesigns[id] = newPd;
            }

            GC.KeepAlive(this);
        }
    }                
}
