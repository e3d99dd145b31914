/*
 * Maps font names to a replacement font name and a scale factor, with separate fallbacks for names
 * ending in ".shx" and for all other names. get_Scale, the ReplaceFontName indexer and
 * GetReplaceFontName each try the exact name in the dictionary first and only then pick a fallback
 * by the name's suffix. Load and Save move the entries and the four fallback fields to and from
 * the settings provider, writing numbered entries and a Count under a key prefix given by the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ValleLia.Tools {
    public class FontScaleSettings {
        /// <summary>
        /// Keys use the default case-sensitive comparison while the ".shx" test lowers case; a null
        /// name throws in the dictionary lookup.
        /// </summary>
        Dictionary<string, Item> dictionary;

        public double OthersScale;
        public double OthersShxScale;

        public string OthersReplaceFontName;
        public string OthersShxReplaceFontName;
        public FontScaleSettings() {
            dictionary = new Dictionary<string, Item>();
        }
        public double get_Scale(string fontName) {

                Item item = null;
                if (!(dictionary.TryGetValue(fontName, out item)))
                {
                    // Example: "abc.SHX" with no entry returns OthersShxScale, 1.3 after a Load
                    // that finds nothing stored, while "abc" returns OthersScale.
                    if (fontName.ToLower().EndsWith(".shx"))
                    {
                        return OthersShxScale;
                    }
                    else
                    {
                        return OthersScale;
                    }
                }
                else
                {
                    return item.Scale;
                }
        }


        /// <summary>
        /// IndexerName exposes this indexer as ReplaceFontName to other .NET languages; the
        /// fallback fields start null until Load, which GetReplaceFontName handles.
        /// </summary>
        [IndexerName("ReplaceFontName")]
        public string this[string replaceFontName] {
            get {
                Item item = null;
                if (!(dictionary.TryGetValue(replaceFontName, out item)))
                {
                    if (replaceFontName.ToLower().EndsWith(".shx"))
                    {
                        return OthersShxReplaceFontName;
                    }
                    else
                    {
                        return OthersReplaceFontName;
                    }
                }
                else
                {
                    return item.ReplaceFontName;
                }
            }
        }

        public static string DefaultReplaceShxFont {
            get {
                return "ＭＳ ゴシック";
            }
        }

        public bool Contains(string fontName) {
            bool result = dictionary.ContainsKey(fontName);
            return result;
        }

        public List<string> GetFontNames() {
            List<string> list = new List<string>();
            foreach (string name in dictionary.Keys)
            {
                list.Add(name);
            }
            list.Sort();
            return list;
        }


        public void Load(SettingsProvider settingsProvider, String key) {
            int index = 0;
            int count;
            string tmpName;

            string tmpReplaceFontName = null;
            string tmpOtherFontName = null;
            string tmpOtherShxFontName = null;

            dictionary.Clear();
            count = 0;
            settingsProvider.GetValue(key + ".Count", ref count);
            if (count > 0)
            {
                // The count check is needed because a do-while runs once even for 0; an entry with
                // an empty name is skipped but still advances the index.
                do
                {
                    string settingsKey = "";

                    tmpName = "";
                    settingsKey = key + ".FontName." + index.ToString();
                    settingsProvider.GetValue(settingsKey, ref tmpName);
                    if (!(string.IsNullOrEmpty(tmpName)))
                    {
                        settingsKey = key + ".Scale." + index.ToString();
                        // Each entry's scale starts at 1 and its replacement name at ""; Add
                        // overwrites an earlier entry with the same name.
                        double tmpScale = 1;
                        settingsProvider.GetValue(settingsKey, ref tmpScale);

                        tmpReplaceFontName = "";

                        settingsKey = key + ".ReplaceFontName." + index.ToString();
                        settingsProvider.GetValue(settingsKey, ref tmpReplaceFontName);
                        
                        this.Add(tmpName, tmpReplaceFontName, tmpScale);
                    }
                    index++;
                } while (index < count);
            }

            tmpOtherFontName = "";
            settingsProvider.GetValue(key + ".OthersReplaceFontName", ref tmpOtherFontName);
            this.OthersReplaceFontName = tmpOtherFontName;
                
            double tmpOtherScale = 1;
            settingsProvider.GetValue(key + ".OthersScale", ref tmpOtherScale);
            this.OthersScale = tmpOtherScale;

            // Unlike the other fallbacks, the .shx replacement starts at DefaultReplaceShxFont and
            // the .shx scale at 1.3.
            tmpOtherShxFontName = DefaultReplaceShxFont;
            settingsProvider.GetValue(key + ".OthersShxReplaceFontName", ref tmpOtherShxFontName);
            this.OthersShxReplaceFontName = tmpOtherShxFontName;

            double tmpOtherShxScale = 1.3;
            settingsProvider.GetValue(key + ".OthersShxScale", ref tmpOtherShxScale);
            this.OthersShxScale = tmpOtherShxScale;
        }

        public void Save(SettingsProvider settingsProvider, String key) {
            int index = 0;
            // Entries are renumbered from 0 in dictionary order and Count is written last as the
            // number saved, so loaded indices 0 and 2 save as 0 and 1 with Count 2; older keys
            // past Count stay stored but Load never reads them.
            foreach (string name in dictionary.Keys)
            {
                settingsProvider.SetValue(key + ".FontName." + index.ToString(), name);
                settingsProvider.SetValue(key + ".ReplaceFontName." + index.ToString(), dictionary[name].ReplaceFontName);
                settingsProvider.SetValue(key + ".Scale." + index.ToString(), dictionary[name].Scale);
                index++;
            }

            settingsProvider.SetValue(key + ".OthersReplaceFontName", OthersReplaceFontName);
            settingsProvider.SetValue(key + ".OthersScale", OthersScale);
            settingsProvider.SetValue(key + ".OthersShxReplaceFontName", OthersShxReplaceFontName);
            settingsProvider.SetValue(key + ".OthersShxScale", OthersShxScale);

            settingsProvider.SetValue(key + ".Count", index);
        }

        public void Add(string key, string replaceFontName, double scale) {
            if (string.IsNullOrEmpty(key)) return;

            Item item = new Item();
            item.ReplaceFontName = replaceFontName;
            item.Scale = scale;

            this.dictionary[key] = item;
        }

        /// <summary>
        /// An empty or null result falls back again, to DefaultReplaceShxFont for .shx names and
        /// otherwise to the name itself, so a non-empty name never gives an empty result.
        /// </summary>
        public string GetReplaceFontName(string fontName) {
            string name = this[fontName];
            if (string.IsNullOrEmpty(name)) {
                if (fontName.ToLower().EndsWith(".shx"))
                {
                    name = DefaultReplaceShxFont;
                }
                else {
                    name = fontName;
                }
            }
            return name;
        }
        public class Item {
            public string ReplaceFontName;
            public double Scale;
        }
    }
}
