/*
 * Holds one named color entry and moves it to and from a SettingsProvider under a key prefix the
 * caller supplies. Load and Save use the same layout. The name is stored under the prefix plus
 * "Name", and the color is stored as its 32-bit ARGB value under the prefix plus "Color". For
 * example, a prefix of "0." gives the keys "0.Name" and "0.Color". Clone and Copy produce and fill
 * separate instances, and Equals compares both name and color.
 */
using ValleLia.Tools;
using System;
using System.Drawing;

namespace ValleLia.Tools
{
    [Serializable]
    public class CheckCaltaNoBIMColorData
    {
        string name;
        Color color;

        public CheckCaltaNoBIMColorData(string name, Color color)
        {
            this.name = name; this.color = color;
        }

        public CheckCaltaNoBIMColorData(string name)
        {
            this.name = name; this.color= Color.Empty;
        }

        public CheckCaltaNoBIMColorData()
        {
            this.color = Color.Empty;
        }

        public string Name { get => name; set => this.name = value; }
        public Color Color { get => color; set => this.color = value; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Two entries are equal only when both the name string and the Color value match; null or
        /// an object of another type is never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            CheckCaltaNoBIMColorData work = obj as CheckCaltaNoBIMColorData;

            if (work == null) { return false; }

            if (this.name != work.name) { return false; }
            if (this.color != work.color) { return false; }

            return true;
        }

        /// <summary>
        /// Builds an empty entry and fills it through Copy, so the result holds the same name and
        /// color but is a separate object.
        /// </summary>
        public CheckCaltaNoBIMColorData Clone()
        {
            CheckCaltaNoBIMColorData ret = new CheckCaltaNoBIMColorData();
            ret.Copy(this);

            return ret;
        }

        public void Copy(CheckCaltaNoBIMColorData source)
        {
            this.name = source.name;
            this.color = source.color;
        }

        public bool Load(string key, SettingsProvider settings)
        {
            uint icolor;
            Color color;
            string name;

            // Ref arguments must be definitely assigned, so work here and icolor below get initial
            // values before GetValue is called.
            string work = "";

            name = key + "Name";
            settings.GetValue(name, ref work);
            this.name = work;

            icolor = 0;
            name = key + "Color";
            settings.GetValue(name, ref icolor);
            // The stored unsigned value is cast back to int, keeping the same 32 bits, so
            // 4294901760 becomes -65536, the ARGB value of opaque red.
            color = Color.FromArgb((int)icolor);
            this.color = color;
            return true;
        }

        public void Save(string key, SettingsProvider settings)
        {
            uint icolor;
            string name;
            string work = this.name;

            name = key + "Name";
            settings.SetValue(name, work);

            // ToArgb gives a signed int, and the uint cast keeps its bits, so opaque red's -65536
            // is stored as 4294901760, which Load turns back into the same color.
            icolor = (uint)this.color.ToArgb();
            name = key + "Color";
            settings.SetValue(name, icolor);
        }
    }
}
