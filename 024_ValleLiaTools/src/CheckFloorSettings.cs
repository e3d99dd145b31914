/*
 * Stores one color per floor name and persists the list through a SettingsProvider under
 * "CheckFloor." keys. CheckFloorColorSetting is a name-color pair that reads and writes its own
 * two keys under a prefix it is given. CheckFloorColorSettings keeps these pairs in a list, allows
 * one per name on its Add paths, and looks them up linearly by FloorName. GetDefaultColor picks
 * the first candidate color that no floor uses yet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ValleLia.Tools
{
    /// <summary>
    /// A name-color pair for one floor. A new instance has a null name and Color.Empty.
    /// </summary>
    [Serializable]
    public class CheckFloorColorSetting
    {
        private string floorName;

        public CheckFloorColorSetting()
        {
            color = Color.Empty;
        }

        private Color color;

        // Properties
        public string FloorName
        {
            get { return floorName; }
            set { floorName = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }
        
        public override string ToString()
        {
            return floorName;
        }

        public CheckFloorColorSetting Clone()
        {
            CheckFloorColorSetting setting = new CheckFloorColorSetting();

            setting.Copy(this);

            return setting;
        }

        public void Copy(CheckFloorColorSetting source)
        {
            floorName = source.floorName;
            color = source.color;
        }

        /// <summary>
        /// Reads key+"FloorName" and key+"Color". The color is stored as an unsigned ARGB value and
        /// cast to int for Color.FromArgb, the reverse of Save. Always returns true.
        /// </summary>
        public bool Load(string key, SettingsProvider settings)
        {
            string v;

            v = key + "FloorName";

            string fName = "";

            settings.GetValue(v, ref fName);

            floorName = fName;

            uint colorInt = 0;

            v = key + "Color";

            settings.GetValue(v, ref colorInt);

            Color c = Color.FromArgb((int)colorInt);

            color = c;

            return true;
        }

        public void Save(string key, SettingsProvider settings)
        {
            string v;

            string fName = floorName;

            v = key + "FloorName";

            settings.SetValue(v, fName);

            // ToArgb puts alpha in the top byte, so opaque colors are negative as int; the uint
            // cast stores them as positive numbers. Example: opaque red 0xFFFF0000 is -65536 as
            // int and 4294901760 as uint.
            uint colorInt = (uint)color.ToArgb();

            v = key + "Color";

            settings.SetValue<uint>(v, colorInt);
        }
    }

    [Serializable]
    public class CheckFloorColorSettings : IEnumerable
    {
        public CheckFloorColorSettings()
        {
            checkFloorColorSettings = new List<CheckFloorColorSetting>();
        }

        /// <summary>
        /// The getter returns the first entry with that floor name, or null. The setter ignores
        /// null and replaces the entry matched by the floorName argument. Otherwise it falls back
        /// to Add, which checks value.FloorName and refuses names already present.
        /// </summary>
        public CheckFloorColorSetting this[string floorName]
        {
            get
            {
                foreach (CheckFloorColorSetting setting in checkFloorColorSettings)
                {
                    if (setting.FloorName == floorName) return setting;
                }

                return null;
            }

            set
            {
                if (value == null) return;

                for (int i = 0; i < checkFloorColorSettings.Count; i++)
                {
                    if (checkFloorColorSettings[i].FloorName == floorName)
                    {
                        checkFloorColorSettings[i] = value;

                        return;
                    }
                }

                this.Add(value);
            }
        }

        // CheckFloorColorSettings ----
        private List<CheckFloorColorSetting> checkFloorColorSettings;

        public int Count
        {
            get { return checkFloorColorSettings.Count; }
        }

        public virtual IEnumerator GetEnumerator()
        {
            return checkFloorColorSettings.GetEnumerator();
        }

        public CheckFloorColorSettings Clone()
        {
            CheckFloorColorSettings settings = new CheckFloorColorSettings();

            settings.Copy(this);

            return settings;
        }

        /// <summary>
        /// A null source leaves the list unchanged. Otherwise each entry is cloned, so the two
        /// collections share no entry objects.
        /// </summary>
        public void Copy(CheckFloorColorSettings source)
        {
            if (source == null) return;

            this.checkFloorColorSettings.Clear();

            foreach (CheckFloorColorSetting setting in source)
            {
                this.checkFloorColorSettings.Add(setting.Clone());
            }
        }

        public bool Contains(string floorName)
        {
            foreach (CheckFloorColorSetting setting in checkFloorColorSettings)
            {
                if (setting.FloorName == floorName) return true;
            }

            return false;
        }

        /// <summary>
        /// The duplicate check runs before anything changes, so an existing name returns false. New
        /// floors start with Color.Empty.
        /// </summary>
        public bool Add(string floorName)
        {
            CheckFloorColorSetting setting = new CheckFloorColorSetting();

            if (Contains(floorName)) return false;

            setting.FloorName = floorName;
            setting.Color = Color.Empty;

            return Add(setting);
        }

        public bool Add(CheckFloorColorSetting setting)
        {
            if (setting == null) return false;

            if (Contains(setting.FloorName)) return false;

            checkFloorColorSettings.Add(setting);

            return true;
        }

        public void Clear()
        {
            checkFloorColorSettings.Clear();
        }

        public int IndexOf(string floorName)
        {
            for (int i = 0; i < checkFloorColorSettings.Count; i++)
            {
                if (checkFloorColorSettings[i].FloorName == floorName)
                {
                    return i;
                }
            }

            return -1;
        }

        public bool Remove(string floorName)
        {
            int index = IndexOf(floorName);

            if (index >= 0)
            {
                RemoveAt(index);

                return true;
            }

            return false;
        }

        public void RemoveAt(int index)
        {
            if (index >= 0 && index < checkFloorColorSettings.Count)
            {
                checkFloorColorSettings.RemoveAt(index);
            }
        }

        /// <summary>
        /// An unknown floor returns Color.Empty, the same as a floor whose color was never set.
        /// </summary>
        public Color GetColor(string floorName)
        {
            foreach (CheckFloorColorSetting setting in checkFloorColorSettings)
            {
                if (setting.FloorName == floorName)
                {
                    return setting.Color;
                }
            }

            return Color.Empty;
        }

        /// <summary>
        /// Returns distinct colors in list order. Color.Empty appears in the result when any floor
        /// has no color.
        /// </summary>
        public List<Color> GetUsedColorList()
        {
            List<Color> r = new List<Color>();

            foreach (var c in checkFloorColorSettings)
            {
                Color c0 = c.Color;

                if (!r.Contains(c0))
                {
                    r.Add(c.Color);
                }
            }

            return r;
        }

        /// <summary>
        /// Parses each candidate's Value as hexadecimal ARGB and returns the first one no floor
        /// uses; for example, "FF00FF00" gives opaque green. Returns Color.Empty for a null or
        /// empty list, or when every candidate is already used. A Value that is not valid hex makes
        /// int.Parse throw.
        /// </summary>
        public Color GetDefaultColor(ValueList colorList)
        {
            if (colorList == null) return Color.Empty;
            if (colorList.Count == 0) return Color.Empty;

            List<Color> used = GetUsedColorList();

            foreach (ValueListItem vi in colorList)
            {
                Color c = Color.FromArgb(int.Parse(vi.Value, System.Globalization.NumberStyles.AllowHexSpecifier));

                if (!used.Contains(c)) return c;
            }

            return Color.Empty;
        }
        /// <summary>
        /// Clears the list, then reads as many entries as "CheckFloor.Count" gives, each from its
        /// "CheckFloor.{i}." prefix. Add drops any entry whose floor name repeats an earlier one.
        /// Returns true in every case.
        /// </summary>
        public bool Load(SettingsProvider settings)
        {
            checkFloorColorSettings.Clear();

            int count = 0;

            settings.GetValue("CheckFloor.Count", ref count);

            for (int i = 0; i < count; i++)
            {
                CheckFloorColorSetting value = new CheckFloorColorSetting();

                string subKey = ".";

                value.Load("CheckFloor." + i + subKey, settings);

                this.Add(value);
            }

            return true;
        }

        public void Save(SettingsProvider settings)
        {
            // Old keys are removed before writing, the Count key included, so a longer earlier
            // list leaves no stale "CheckFloor.{i}." groups.
            settings.RemoveStartsWith("CheckFloor.");

            int count = checkFloorColorSettings.Count;

            settings.SetValue<int>("CheckFloor.Count", count);

            int index = 0;

            foreach (CheckFloorColorSetting value in checkFloorColorSettings)
            {
                string subKey = ".";

                value.Save("CheckFloor." + index + subKey, settings);

                index++;
            }
        }
    }
}
