/*
 * Keeps one on/off flag for each of 16 OSnapType positions and persists them through a
 * SettingsProvider. The keys have the form OSnapSettings.Flags. followed by the enum name. The
 * indexer quietly rejects types outside 0 to 15, returning false on get and ignoring set.
 */
using System;

namespace ValleLia.Tools
{
    public class OSnapSettings
    {
        private bool[] flags;

        /// <summary>
        /// Copies up to 16 flags from another instance. A null source throws
        /// NullReferenceException.
        /// </summary>
        public OSnapSettings(OSnapSettings osnapSettings)
        {
            this.flags = new bool[16];
            int index = 0;
            do
            {
                bool[] source = osnapSettings.flags;
                if (index >= source.Length)
                    break;
                this.flags[index] = source[index];
                ++index;
            }
            while (index < this.flags.Length);
        }

        public OSnapSettings() => this.flags = new bool[16];

        public bool this[OSnapType type]
        {
            // The unsigned cast turns negative values into large ones, so -1 becomes 4294967295
            // and fails the range test just as 16 does.
            get => (uint)type <= 15U && this.flags[(int)type];
            set
            {
                if ((uint)type > 15U)
                    return;
                this.flags[(int)type] = value;
            }
        }

        public void Load(SettingsProvider settingsProvider)
        {
            int index = 0;
            do
            {
                // Seeded with true, so a flag stays enabled unless GetValue overwrites the ref
                // argument.
                bool enabled = true;
                string section = "OSnapSettings.Flags." + ((OSnapType)index).ToString();
                settingsProvider.GetValue(section, ref enabled);
                this.flags[index] = enabled;
                ++index;
            }
            while (index < 16);
        }

        public void Save(SettingsProvider settingsProvider)
        {
            int index = 0;
            do
            {
                bool enabled = this.flags[index];
                string section = "OSnapSettings.Flags." + ((OSnapType)index).ToString();
                settingsProvider.SetValue<bool>(section, enabled);
                ++index;
            }
            while (index < 16);
        }
    }
}
