/*
 * Holds sleeve-related settings and moves them to and from a SettingsProvider under dotted string
 * keys. SleeveCenterLineSettings reads and writes a fixed set of "SleeveSettings." keys and seeds
 * each one with a built-in default. The cylinder and cube setting classes each store a type and
 * two sizes under a key prefix chosen by the caller, and they order themselves by one of the sizes
 * with a tolerance. The two list classes store an item count plus numbered entries and re-sort on
 * every Add. The cube list also saves an UpperSize value. In every class, Load and Save must build
 * identical key names for values to round-trip.
 */
namespace ValleLia.Tools
{
    using ValleLia.Math;
    using System;

    /// <summary>
    /// Sleeve center line settings.
    /// </summary>
    public class SleeveCenterLineSettings
    {
        /// <summary>
        /// Whether to add centerline by default.
        /// </summary>
        public bool CenterLineEnabled;

        /// <summary>
        /// Pen width of sleeve centerline by default.
        /// </summary>
        public short CenterLinePenWidth;

        /// <summary>
        /// Pen pattern of sleeve centerline by default.
        /// </summary>
        public short CenterLinePenPattern;

        /// <summary>
        /// Pen color of sleeve centerline by default.
        /// </summary>
        public short CenterLinePenColor;

        /// <summary>
        /// Length of sleeve centerline by default.
        /// </summary>
        public double CenterLineLength;

        /// <summary>
        /// Output type of archi boxing line.
        /// </summary>
        public OutputType BoxingOutputType;

        /// <summary>
        /// Output type of floor boxing line.
        /// </summary>
        public OutputType FloorBoxingOutputType;

        /// <summary>
        /// 
        /// </summary>
        public void Load(SettingsProvider settingsProvider)
        {
            {
                // Each local is seeded with its default before being passed by ref: enabled,
                // length 2.0, pen width 1, pattern 5 and colour 8. GetValue receives that value,
                // and the field takes whatever the variable holds afterwards.
                bool value = true;
                settingsProvider.GetValue("SleeveSettings.CenterLineEnabled", ref value);
                this.CenterLineEnabled = value;
            }
            {
                double value = 2.0;
                settingsProvider.GetValue("SleeveSettings.CenterLineLength", ref value);
                this.CenterLineLength = value;
            }
            {
                short value = 1;
                settingsProvider.GetValue("SleeveSettings.CenterLinePenWidth", ref value);
                this.CenterLinePenWidth = value;
            }
            {
                short value = 5;
                settingsProvider.GetValue("SleeveSettings.CenterLinePenPattern", ref value);
                this.CenterLinePenPattern = value;
            }
            {
                short value = 8;
                settingsProvider.GetValue("SleeveSettings.CenterLinePenColor", ref value);
                this.CenterLinePenColor = value;
            }
            // Center is the default handed to GetEnum for both boxing output types.
            this.BoxingOutputType = settingsProvider.GetEnum<OutputType>("SleeveSettings.BoxingOutputType", OutputType.Center);
            this.FloorBoxingOutputType = settingsProvider.GetEnum<OutputType>("SleeveSettings.FloorBoxingOutputType", OutputType.Center);
        }

        /// <summary>
        /// 
        /// </summary>
        public void Save(SettingsProvider settingsProvider)
        {
            // Writes the same seven keys that Load reads, so any key added or renamed must be
            // changed in both methods.
            settingsProvider.SetValue<bool>("SleeveSettings.CenterLineEnabled", this.CenterLineEnabled);
            settingsProvider.SetValue<double>("SleeveSettings.CenterLineLength", this.CenterLineLength);
            settingsProvider.SetValue<short>("SleeveSettings.CenterLinePenWidth", this.CenterLinePenWidth);
            settingsProvider.SetValue<short>("SleeveSettings.CenterLinePenPattern", this.CenterLinePenPattern);
            settingsProvider.SetValue<short>("SleeveSettings.CenterLinePenColor", this.CenterLinePenColor);
            settingsProvider.SetValue<OutputType>("SleeveSettings.BoxingOutputType", this.BoxingOutputType);
            settingsProvider.SetValue<OutputType>("SleeveSettings.FloorBoxingOutputType", this.FloorBoxingOutputType);
        }

        /// <summary>
        /// Output type.
        /// </summary>
        public enum OutputType
        {
            /// <summary>
            /// Dock at the center of intersection of two sleeve.
            /// </summary>
            Center,

            /// <summary>
            /// Dock at the closest position of arec/sbase line.
            /// </summary>
            ClosestArchiBaseLine,
            // 呼び出し側が使う項目
            RelayPoint = 2,
        }
    }

    /// <summary>
    /// Sleeve outer diameter setting for cylinder.
    /// </summary>
    public class SleeveOuterDiameterCylinderSetting : IComparable<SleeveOuterDiameterCylinderSetting>
    {

        /// <summary>
        /// Saved as text under "&lt;key&gt;.SleeveType" and parsed back with StringConvert.ToEnum.
        /// </summary>
        private SleeveTypeCylinder sleeveType;

        /// <summary>
        /// The only value CompareTo looks at, so it alone decides the order of a sorted list.
        /// </summary>
        private double sleeveNominalDiameter;

        /// <summary>
        /// Persisted and copied with the other fields, but it has no effect on ordering.
        /// </summary>
        private double sleeveOuterDiameter;


        /// <summary>
        /// Initializes a new instance of the <see cref="SleeveOuterDiameterCylinderSetting"/> class.
        /// </summary>
        public SleeveOuterDiameterCylinderSetting()
        {
        }

        /// <summary>
        /// Gets or Sets the type of the sleeve.
        /// </summary>
        /// <value>The type of the sleeve.</value>
        public SleeveTypeCylinder SleeveType
        {
            [global::System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.sleeveType;
            }

            [global::System.Diagnostics.DebuggerStepThrough]
            set
            {
                this.sleeveType = value;
            }
        }

        /// <summary>
        /// Gets or Sets the sleeve nominal diameter.
        /// </summary>
        /// <value>The sleeve nominal diameter.</value>
        public double SleeveNominalDiameter
        {
            [global::System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.sleeveNominalDiameter;
            }

            [global::System.Diagnostics.DebuggerStepThrough]
            set
            {
                this.sleeveNominalDiameter = value;
            }
        }

        /// <summary>
        /// Gets or Sets the sleeve outer diameter.
        /// </summary>
        /// <value>The sleeve outer diameter.</value>
        public double SleeveOuterDiameter
        {
            [global::System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.sleeveOuterDiameter;
            }

            [global::System.Diagnostics.DebuggerStepThrough]
            set
            {
                this.sleeveOuterDiameter = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual int CompareTo(SleeveOuterDiameterCylinderSetting item)
        {
            // Only the nominal diameter decides the order; type and outer diameter are ignored.
            // Values that Calc.IsNearValue treats as near compare as equal (0); otherwise the
            // larger value sorts later, so 50 against 65 gives -1. A null item throws
            // NullReferenceException when its field is read.
            if (Calc.IsNearValue(this.sleeveNominalDiameter, item.sleeveNominalDiameter))
            {
                return 0;
            }
            if (this.sleeveNominalDiameter > item.sleeveNominalDiameter)
            {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Load(SettingsProvider settingsProvider, string key)
        {
            {
                // The empty string is what GetValue receives for the type. StringConvert.ToEnum
                // then turns the returned text into a SleeveTypeCylinder.
                string value = "";
                settingsProvider.GetValue(key + ".SleeveType", ref value);
                this.sleeveType = StringConvert.ToEnum<SleeveTypeCylinder>(value);
            }
            {
                // Both sizes start at 0 before GetValue and are read from the prefix plus a
                // suffix. For example, prefix "SleeveOuterDiameterSettings.Pipe0" reads
                // "SleeveOuterDiameterSettings.Pipe0.SleeveNominalDiameter".
                double value = 0;
                settingsProvider.GetValue(key + ".SleeveNominalDiameter", ref value);
                this.sleeveNominalDiameter = value;
            }
            {
                double value = 0;
                settingsProvider.GetValue(key + ".SleeveOuterDiameter", ref value);
                this.sleeveOuterDiameter = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void Save(SettingsProvider settingsProvider, string key)
        {
            // The type goes out as its ToString text, the same text form that Load passes to
            // StringConvert.ToEnum.
            string value = this.sleeveType.ToString();
            settingsProvider.SetValue(key + ".SleeveType", value);
            {
                var item = this.sleeveNominalDiameter;
                settingsProvider.SetValue<double>(key + ".SleeveNominalDiameter", item);
            }
            {
                var item = this.sleeveOuterDiameter;
                settingsProvider.SetValue<double>(key + ".SleeveOuterDiameter", item);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public SleeveOuterDiameterCylinderSetting Clone()
        {
            // Copy fills a separate instance with the three field values, so setting the clone's
            // properties leaves this instance unchanged.
            SleeveOuterDiameterCylinderSetting clone = new SleeveOuterDiameterCylinderSetting();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Copy(SleeveOuterDiameterCylinderSetting source)
        {
            // A null source throws NullReferenceException on this first read, before any field is
            // overwritten.
            this.sleeveType = source.sleeveType;
            this.sleeveNominalDiameter = source.sleeveNominalDiameter;
            this.sleeveOuterDiameter = source.sleeveOuterDiameter;
        }
    }
}

namespace ValleLia.Tools
{
    using ValleLia.Math;
    using System;

    /// <summary>
    /// Sleeve outer diameter setting for cube.
    /// </summary>
    public class SleeveOuterDiameterCubeSetting : IComparable<SleeveOuterDiameterCubeSetting>
    {

        /// <summary>
        /// Stored as text under "&lt;key&gt;.SleeveType", the same way the cylinder setting stores
        /// its type.
        /// </summary>
        private SleeveTypeCube sleeveType;

        /// <summary>
        /// The only value CompareTo looks at; near values compare as equal.
        /// </summary>
        private double sleeveLongSideLength;

        /// <summary>
        /// Saved and copied with the other fields, but ignored by CompareTo.
        /// </summary>
        private double sleeveThickness;


        /// <summary>
        /// Initializes a new instance of the <see cref="SleeveOuterDiameterCubeSetting"/> class.
        /// </summary>
        public SleeveOuterDiameterCubeSetting()
        {
        }

        /// <summary>
        /// Gets or Sets the type of the sleeve.
        /// </summary>
        /// <value>The type of the sleeve.</value>
        public SleeveTypeCube SleeveType
        {
            [global::System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.sleeveType;
            }

            [global::System.Diagnostics.DebuggerStepThrough]
            set
            {
                this.sleeveType = value;
            }
        }

        /// <summary>
        /// Gets or Sets the sleeve long side length.
        /// </summary>
        /// <value>The sleeve long side length.</value>
        public double SleeveLongSideLength
        {
            [global::System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.sleeveLongSideLength;
            }

            [global::System.Diagnostics.DebuggerStepThrough]
            set
            {
                this.sleeveLongSideLength = value;
            }
        }

        /// <summary>
        /// Gets or Sets the sleeve thickness.
        /// </summary>
        /// <value>The sleeve thickness.</value>
        public double SleeveThickness
        {
            [global::System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.sleeveThickness;
            }

            [global::System.Diagnostics.DebuggerStepThrough]
            set
            {
                this.sleeveThickness = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual int CompareTo(SleeveOuterDiameterCubeSetting item)
        {
            // Follows the same rule as the cylinder setting, but on the long side length. Two
            // boxes with the same long side and different thickness or type compare as 0.
            if (Calc.IsNearValue(this.sleeveLongSideLength, item.sleeveLongSideLength))
            {
                return 0;
            }
            if (this.sleeveLongSideLength > item.sleeveLongSideLength)
            {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Load(SettingsProvider settingsProvider, string key)
        {
            {
                // The type text and both lengths are read from the prefix plus a fixed suffix, and
                // the lengths start at 0 before GetValue.
                string value = "";
                settingsProvider.GetValue(key + ".SleeveType", ref value);
                this.sleeveType =
                    StringConvert.ToEnum<SleeveTypeCube>(value);
            }
            {
                double value = 0;
                settingsProvider.GetValue(key + ".SleeveLongSideLength", ref value);
                this.sleeveLongSideLength = value;
            }
            {
                double value = 0;
                settingsProvider.GetValue(key + ".SleeveThickness", ref value);
                this.sleeveThickness = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void Save(SettingsProvider settingsProvider, string key)
        {
            // Writes the same suffixes that Load reads, with the type as its ToString text.
            string value = this.sleeveType.ToString();
            settingsProvider.SetValue(key + ".SleeveType", value);
            {
                var item = this.sleeveLongSideLength;
                settingsProvider.SetValue<double>(key + ".SleeveLongSideLength", item);
            }
            {
                var item = this.sleeveThickness;
                settingsProvider.SetValue<double>(key + ".SleeveThickness", item);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public SleeveOuterDiameterCubeSetting Clone()
        {
            // A new instance is filled through Copy, so later property changes on either object do
            // not affect the other.
            SleeveOuterDiameterCubeSetting clone = new SleeveOuterDiameterCubeSetting();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Copy(SleeveOuterDiameterCubeSetting source)
        {
            // Overwrites all three fields; a null source throws before anything changes.
            this.sleeveType = source.sleeveType;
            this.sleeveLongSideLength = source.sleeveLongSideLength;
            this.sleeveThickness = source.sleeveThickness;
        }
    }
}

namespace ValleLia.Tools
{
    using ValleLia.Math;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 
    /// </summary>
    public class SleeveOuterDiameterCylinderSettingList
    {

        /// <summary>
        /// Owned by this class, but the List property also hands it out directly.
        /// </summary>
        private List<SleeveOuterDiameterCylinderSetting> list;


        /// <summary>
        /// Initializes a new instance of the <see cref="SleeveOuterDiameterCylinderSettingList"/> class.
        /// </summary>
        public SleeveOuterDiameterCylinderSettingList()
        {
            this.list = new List<SleeveOuterDiameterCylinderSetting>();
        }

        /// <summary>
        /// Gets the list.
        /// </summary>
        public List<SleeveOuterDiameterCylinderSetting> List
        {
            // Returns the live internal list, not a copy. Changes made through it bypass Add, so
            // the list is sorted again only if Sort is called afterwards.
            [global::System.Diagnostics.DebuggerStepThrough]
            get { return this.list; }
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        public int Count
        {
            [global::System.Diagnostics.DebuggerStepThrough]
            get { int count = this.list.Count; GC.KeepAlive(this); return count; }
        }

        /// <summary>
        /// 
        /// </summary>
        public void Load(SettingsProvider settingsProvider, string key)
        {
            // Existing entries are dropped first, so Load replaces the list rather than merging
            // into it.
            this.list.Clear();
            {
                int count = 0;
                // The count key has the form "SleeveOuterDiameterSettings.<key>.Count", while the
                // entries use "SleeveOuterDiameterSettings.<key><i>" with no valvavan before the index.
                settingsProvider.GetValue("SleeveOuterDiameterSettings." + key + ".Count", ref count);
                int i = 0;
                // A count of 0 or less leaves the list empty.
                if (0 < count)
                {
                    do
                    {
                        SleeveOuterDiameterCylinderSetting sleeveOuterDiameterSetting = new SleeveOuterDiameterCylinderSetting();
                        // Each entry reads its own sub-keys. With key "Steel", the first entry's
                        // type is read from "SleeveOuterDiameterSettings.Steel0.SleeveType".
                        // Entries are added in stored order without sorting, so the loaded order
                        // is the order Save wrote.
                        sleeveOuterDiameterSetting.Load(settingsProvider, "SleeveOuterDiameterSettings." + key + i.ToString());
                        this.list.Add(sleeveOuterDiameterSetting);
                        i++;
                    }
                    while (i < count);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public void Save(SettingsProvider settingsProvider, string key)
        {
            int count = this.list.Count;
            // The count is written before the entries, under the key Load reads it from. Load
            // reads only that many numbered entries, so keys with higher indexes are not read
            // back.
            settingsProvider.SetValue<int>("SleeveOuterDiameterSettings." + key + ".Count", count);
            int i = 0;
            if (0 < this.list.Count)
            {
                do
                {
                    // Entries are written in the current list order under the same
                    // prefix-plus-index names that Load builds.
                    this.list[i].Save(settingsProvider, "SleeveOuterDiameterSettings." + key + i.ToString());
                    i++;
                }
                while (i < this.list.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public void Clear()
        {
            this.list.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public void Add(SleeveOuterDiameterCylinderSetting item)
        {
            // Every Add re-sorts the whole list by nominal diameter, so the list stays ascending
            // while it is changed only through Add. List.Sort is not stable, so entries that
            // compare as equal may swap places.
            this.list.Add(item);
            this.list.Sort();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public SleeveOuterDiameterCylinderSettingList Clone()
        {
            // Built through Copy, so the clone holds the same setting objects as this list.
            SleeveOuterDiameterCylinderSettingList clone = new SleeveOuterDiameterCylinderSettingList();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Copy(SleeveOuterDiameterCylinderSettingList source)
        {
            // Only references are copied, so both lists hold the same setting objects afterwards
            // and a change to an item through one list shows through the other.
            this.list.Clear();
            foreach (SleeveOuterDiameterCylinderSetting item in source.list)
            {
                this.list.Add(item);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public void Sort()
        {
            // Sorts by the settings' CompareTo, giving ascending nominal diameter; this restores
            // the order after direct edits through the List property.
            this.list.Sort();
            GC.KeepAlive(this);
        }
    }
}

namespace ValleLia.Tools
{
    using ValleLia.Math;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 
    /// </summary>
    public class SleeveOuterDiameterCubeSettingList
    {

        /// <summary>
        /// A size saved next to the count under "SleeveOuterDiameterSettings.&lt;key&gt;.UpperSize"
        /// and carried over by Copy. Sorting does not use it.
        /// </summary>
        public double UpperSize;

        private List<SleeveOuterDiameterCubeSetting> list;


        /// <summary>
        /// Initializes a new instance of the <see cref="SleeveOuterDiameterCubeSettingList"/> class.
        /// </summary>
        public SleeveOuterDiameterCubeSettingList()
        {
            this.list = new List<SleeveOuterDiameterCubeSetting>();
        }

        /// <summary>
        /// Gets the list.
        /// </summary>
        public List<SleeveOuterDiameterCubeSetting> List
        {
            // As in the cylinder list, the live list is returned, so direct edits skip the sort
            // that Add performs.
            [global::System.Diagnostics.DebuggerStepThrough]
            get { return this.list; }
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        public int Count
        {
            [global::System.Diagnostics.DebuggerStepThrough]
            get { int count = this.list.Count; GC.KeepAlive(this); return count; }
        }

        /// <summary>
        /// 
        /// </summary>
        public void Load(SettingsProvider settingsProvider, string key)
        {
            // Clears the list first, then reads the count and the numbered entries the same way
            // the cylinder list does.
            this.list.Clear();
            {
                int count = 0;
                settingsProvider.GetValue("SleeveOuterDiameterSettings." + key + ".Count", ref count);
                int i = 0;
                if (0 < count)
                {
                    do
                    {
                        SleeveOuterDiameterCubeSetting sleeveOuterDiameterSetting = new SleeveOuterDiameterCubeSetting();
                        sleeveOuterDiameterSetting.Load(settingsProvider, "SleeveOuterDiameterSettings." + key + i.ToString());
                        this.list.Add(sleeveOuterDiameterSetting);
                        i++;
                    }
                    while (i < count);
                }
            }
            {
                // UpperSize starts at 0.0 before GetValue and is read after the entries.
                double upperSize = 0.0;
                settingsProvider.GetValue("SleeveOuterDiameterSettings." + key + ".UpperSize", ref upperSize);
                this.UpperSize = upperSize;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public void Save(SettingsProvider settingsProvider, string key)
        {
            int count = this.list.Count;
            // Writes the count first, then the entries, then UpperSize, all under the key names
            // that Load reads.
            settingsProvider.SetValue<int>("SleeveOuterDiameterSettings." + key + ".Count", count);
            int i = 0;
            if (0 < this.list.Count)
            {
                do
                {
                    this.list[i].Save(settingsProvider, "SleeveOuterDiameterSettings." + key + i.ToString());
                    i++;
                }
                while (i < this.list.Count);
            }
            {
                var item = this.UpperSize;
                settingsProvider.SetValue<double>("SleeveOuterDiameterSettings." + key + ".UpperSize", item);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public void Clear()
        {
            this.list.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public void Add(SleeveOuterDiameterCubeSetting item)
        {
            // After each Add the list is sorted ascending by long side length. Entries with equal
            // lengths may change order, because List.Sort is unstable.
            this.list.Add(item);
            this.list.Sort();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public SleeveOuterDiameterCubeSettingList Clone()
        {
            SleeveOuterDiameterCubeSettingList clone = new SleeveOuterDiameterCubeSettingList();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Copy(SleeveOuterDiameterCubeSettingList source)
        {
            // A shallow copy, as in the cylinder list: the setting objects are shared with the
            // source, and only UpperSize is copied as a value.
            this.list.Clear();
            foreach (SleeveOuterDiameterCubeSetting item in source.list)
            {
                this.list.Add(item);
            }
            this.UpperSize = source.UpperSize;
        }

        /// <summary>
        /// 
        /// </summary>
        public void Sort()
        {
            // Sorts by the settings' CompareTo, giving ascending long side length.
            this.list.Sort();
            GC.KeepAlive(this);
        }
    }
}
