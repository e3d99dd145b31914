/*
 * Holds the chosen check mode and what each mode needs: which kind of check is active, the zone
 * category and property names being checked, a per-category memory of external property names, and
 * colour settings per mode. Each Is…CheckMode method combines the on/off flag with the mode type,
 * so all of them return false while CheckMode is off. Load and Save move every field except
 * CheckMode through one SettingsProvider under keys starting "CheckModeSetting.". Copying through
 * SetCheckModeSetting and Clone is built on a Save-then-Load round trip. The external-property
 * methods use the remembered names to pick a category and name from whatever names are currently
 * loaded.
 */
namespace ValleLia.Tools
{
    using ValleLia.Math;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Serializable]
    public class CheckModeSetting
    {
        /// <summary>
        /// Master switch: while false, every Is…CheckMode method returns false whatever
        /// CheckModeType holds. Save does not write it, so Load leaves it as it was.
        /// </summary>
        public bool CheckMode;
        public CheckModeTypes CheckModeType;
        /// <summary>
        /// Used only when CheckModeType is Zone (see GetZoneCategory). Room and BoardTerritory map
        /// to fixed marker strings instead.
        /// </summary>
        public string CheckZoneCategory;
        public string CheckCustomProperty;
        public string CheckExternalProperty;
        public string CheckCaltaNoBIMProperty;
        /// <summary>
        /// Maps an external property category to the name last chosen in it.
        /// SetCheckExternalProperty fills it and GetCheckExternalProperty reads it. It stays null
        /// until something is stored or loaded, and both of those methods handle null.
        /// </summary>
        public Dictionary<string, string> PreviousCheckExternalPropertyNames;
        public CheckCustomPropertyColorSettings CheckCustomPropertyColorSettings;
        public CheckCustomPropertyColorSettings CheckExternalPropertyColorSettings;
        public CheckFloorColorSettings CheckFloorColorSettings;
        /// <summary>
        /// One colour per FireCompartmentCheckModeTypes member, indexed by the member's value. The
        /// length 13 equals FireCompartmentCheckModeTypes.Count.
        /// </summary>
        public Color[] CheckFireCompartmentColors;
        public CheckProgressManagementColorSettings CheckProgressManagementColorSettings;
        public CheckCaltaNoBIMColorSettings CheckCaltaNoBIMColorSettings;

        /// <summary>
        /// Starts with CheckMode off, the CustomProperty mode, the default zone category and fresh
        /// colour-settings objects. The property-name fields and the remembered-name map stay null,
        /// and the fire compartment colours are default Color values until Load fills them.
        /// </summary>
        public CheckModeSetting()
        {
            this.CheckModeType = CheckModeTypes.CustomProperty;
            this.CheckZoneCategory = "施工区分";
            this.CheckCustomPropertyColorSettings = new CheckCustomPropertyColorSettings();
            this.CheckExternalPropertyColorSettings = new CheckCustomPropertyColorSettings();
            this.CheckFloorColorSettings = new CheckFloorColorSettings();
            this.CheckFireCompartmentColors = new Color[13];
            this.CheckProgressManagementColorSettings = new CheckProgressManagementColorSettings();
            this.CheckCaltaNoBIMColorSettings = new CheckCaltaNoBIMColorSettings();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCustomPropertyCheckMode()
        {
            return (this.CheckMode && (this.CheckModeType == CheckModeTypes.CustomProperty));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsExternalPropertyCheckMode()
        {
            return (this.CheckMode && (this.CheckModeType == CheckModeTypes.ExternalProperty));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsZoneCheckMode()
        {
            // Room and Zone both count as zone checking; GetZoneCategory tells them apart.
            return (this.CheckMode && ((this.CheckModeType == CheckModeTypes.Room) || (this.CheckModeType == CheckModeTypes.Zone)));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFloorCheckMode()
        {
            return (this.CheckMode && (this.CheckModeType == CheckModeTypes.Floor));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEntityTreeCheckMode()
        {
            return (this.CheckMode && (this.CheckModeType == CheckModeTypes.EntityTree));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBoardTerritoryCheckMode()
        {
            return (this.CheckMode && (this.CheckModeType == CheckModeTypes.BoardTerritory));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFireCompartmentCheckMode()
        {
            return (this.CheckMode && (this.CheckModeType == CheckModeTypes.FireCompartment));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsProgressManagementCheckMode()
        {
            return (this.CheckMode && (this.CheckModeType == CheckModeTypes.ProgressManagement));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCaltaNoBIMCheckMode()
        {
            return (this.CheckMode && (this.CheckModeType == CheckModeTypes.CaltaNoBIM));
        }

        /// <summary>
        /// Returns fixed marker strings for Room and BoardTerritory, the configurable
        /// CheckZoneCategory for Zone, and an empty string for every other mode. Unlike the
        /// Is…CheckMode methods it ignores CheckMode, and unlike IsZoneCheckMode it also covers
        /// BoardTerritory.
        /// </summary>
        public string GetZoneCategory()
        {
            switch (this.CheckModeType)
            {
                case CheckModeTypes.Room:
                    return "___ROOM___";

                case CheckModeTypes.BoardTerritory:
                    return "___BOARDTERRITORY___";

                case CheckModeTypes.Zone:
                    return this.CheckZoneCategory;
            }
            return "";
        }

        /// <summary>
        /// Reads every field except CheckMode. Each string is preset before it is passed by ref, so
        /// if the provider leaves the variable unchanged, the preset is stored instead of null. The
        /// preset is the default category or an empty string.
        /// </summary>
        public void Load(SettingsProvider settings)
        {
            int colorIndex;
            int index;
            int count;
            string category = null;
            string name = null;
            string externalProperty = null;
            string caltanoBimProperty = null;
            string categoryValue = null;
            string nameValue = null;
            this.CheckModeType = settings.GetEnum<CheckModeTypes>("CheckModeSetting.CheckModeType", CheckModeTypes.CustomProperty);
            category = "施工区分";
            settings.GetValue("CheckModeSetting.CheckZoneCategory", ref category);
            this.CheckZoneCategory = category;
            name = "";
            settings.GetValue("CheckModeSetting.CheckCustomProperty", ref name);
            this.CheckCustomProperty = name;
            externalProperty = "";
            settings.GetValue("CheckModeSetting.CheckExternalProperty", ref externalProperty);
            this.CheckExternalProperty = externalProperty;
            caltanoBimProperty = "";
            settings.GetValue("CheckModeSetting.CheckCaltaNoBIMProperty", ref caltanoBimProperty);
            this.CheckCaltaNoBIMProperty = caltanoBimProperty;
            // Reset first, so a stored count of zero or less leaves the map null instead of
            // keeping entries from before the load.
            this.PreviousCheckExternalPropertyNames = null;
            count = 0;
            settings.GetValue("CheckModeSetting.PreviousCheckExternalPropertyNames.Count", ref count);
            if (count > 0)
            {
                this.PreviousCheckExternalPropertyNames = new Dictionary<string, string>();
                index = 0;
                if (0 < count)
                {
                    do
                    {
                        categoryValue = "";
                        // Pairs are stored under numbered keys: index 0 reads "…Category0" and
                        // "…Name0". Pairs with an empty category or name are skipped, and when a
                        // category repeats, the name with the higher index wins.
                        settings.GetValue("CheckModeSetting.PreviousCheckExternalPropertyNames.Category" + index, ref categoryValue);
                        category = categoryValue;
                        nameValue = "";
                        settings.GetValue("CheckModeSetting.PreviousCheckExternalPropertyNames.Name" + index, ref nameValue);
                        name = nameValue;
                        if (!string.IsNullOrEmpty(category) && !string.IsNullOrEmpty(name))
                        {
                            this.PreviousCheckExternalPropertyNames[category] = name;
                        }
                        index++;
                    }
                    while (index < count);
                }
            }
            // Both property colour settings share one type, so the prefix ("" or "External.")
            // keeps their keys apart. Save passes the same prefixes.
            this.CheckCustomPropertyColorSettings.Load("", settings);
            this.CheckExternalPropertyColorSettings.Load("External.", settings);
            this.CheckFloorColorSettings.Load(settings);
            this.CheckProgressManagementColorSettings.Load(settings);
            this.CheckCaltaNoBIMColorSettings.Load(settings);
            colorIndex = 0;
            do
            {
                Color white = Color.White;
                // The key ends with the enum member's name, so index 0 gives
                // "CheckModeSetting.FireCompartmentCheckModeTypesArea". A colour the provider
                // leaves unchanged stays White.
                string keyName = "CheckModeSetting.FireCompartmentCheckModeTypes" + ((FireCompartmentCheckModeTypes) colorIndex);
                settings.GetValue(keyName, ref white);
                Color color = white;
                this.CheckFireCompartmentColors[colorIndex] = color;
                colorIndex++;
            }
            while (colorIndex < 13);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes every field that Load reads, under the same keys.
        /// </summary>
        public void Save(SettingsProvider settings)
        {
            settings.SetValue("CheckModeSetting.CheckModeType", this.CheckModeType);
            settings.SetValue("CheckModeSetting.CheckZoneCategory", this.CheckZoneCategory);
            settings.SetValue("CheckModeSetting.CheckCustomProperty", this.CheckCustomProperty);
            settings.SetValue("CheckModeSetting.CheckExternalProperty", this.CheckExternalProperty);
            settings.SetValue("CheckModeSetting.CheckCaltaNoBIMProperty", this.CheckCaltaNoBIMProperty);
            // index counts the pairs actually written, so the Count key matches the numbered keys.
            // A null map is saved as a count of 0, which Load reads back as null.
            int index = 0;
            if (this.PreviousCheckExternalPropertyNames != null)
            {
                foreach (KeyValuePair<string, string> pair in this.PreviousCheckExternalPropertyNames)
                {
                    settings.SetValue("CheckModeSetting.PreviousCheckExternalPropertyNames.Category" + index, pair.Key);
                    settings.SetValue("CheckModeSetting.PreviousCheckExternalPropertyNames.Name" + index, pair.Value);
                    index++;
                }
            }
            settings.SetValue("CheckModeSetting.PreviousCheckExternalPropertyNames.Count", index);
            this.CheckCustomPropertyColorSettings.Save("", settings);
            this.CheckExternalPropertyColorSettings.Save("External.", settings);
            this.CheckFloorColorSettings.Save(settings);
            this.CheckProgressManagementColorSettings.Save(settings);
            this.CheckCaltaNoBIMColorSettings.Save(settings);
            for (int colorIndex = 0; colorIndex < 13; colorIndex++)
            {
                settings.SetValue("CheckModeSetting.FireCompartmentCheckModeTypes" + ((FireCompartmentCheckModeTypes) colorIndex), this.CheckFireCompartmentColors[colorIndex]);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Makes this a copy of source: every field that Save writes goes through a scratch settings
        /// provider into Load (so the colour settings are copied, not shared), and CheckMode, which
        /// Save leaves out, is taken over as it is.
        /// </summary>
        public void SetCheckModeSetting(CheckModeSetting source)
        {
            SettingsProvider settings = new SettingsProvider();
            source.Save(settings);
            this.Load(settings);
            this.CheckMode = source.CheckMode;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a default instance and overwrites it through SetCheckModeSetting. The clone
        /// therefore gets its own colour-settings objects and its own remembered-name map.
        /// </summary>
        public CheckModeSetting Clone()
        {
            CheckModeSetting result = new CheckModeSetting();
            result.SetCheckModeSetting(this);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Besides setting the current external property, stores its name under its category,
        /// replacing any earlier name there. GetCheckExternalProperty can then restore that name
        /// when this category is chosen again.
        /// </summary>
        public void SetCheckExternalProperty(string checkExternalProperty)
        {
            this.CheckExternalProperty = checkExternalProperty;
            if (this.PreviousCheckExternalPropertyNames == null)
            {
                this.PreviousCheckExternalPropertyNames = new Dictionary<string, string>();
            }
            this.PreviousCheckExternalPropertyNames[ExternalProperties.ToCategory(checkExternalProperty)] = ExternalProperties.ToName(checkExternalProperty);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Picks the category of the current CheckExternalProperty if loadedExternalPropertyNames
        /// has it. Otherwise it takes the first key the dictionary enumerates, or an empty string
        /// when nothing is loaded. An empty CheckExternalProperty is looked up as category "" and
        /// usually falls through to the first key.
        /// </summary>
        public string GetCheckExternalProperty(LoadedExternalPropertyNames loadedExternalPropertyNames)
        {
            Dictionary<string, StringCollection>.KeyCollection.Enumerator enumerator;
            string category = "";
            if (!string.IsNullOrEmpty(this.CheckExternalProperty))
            {
                category = ExternalProperties.ToCategory(this.CheckExternalProperty);
            }
            if (!loadedExternalPropertyNames.ContainsKey(category))
            {
                category = "";
                enumerator = loadedExternalPropertyNames.Keys.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    category = enumerator.Current;
                }
            }
            GC.KeepAlive(this);
            return this.GetCheckExternalProperty(loadedExternalPropertyNames, category);
        }

        /// <summary>
        /// Within category, uses the remembered name if it is still among the loaded names, else
        /// the first loaded name. The name stays empty when the category is not loaded or its list
        /// is empty. Example: remembered {A: Width} with loaded A = [Height, Width] gives Width,
        /// and with A = [Height] gives Height. ExternalProperties.ToParameter then joins category
        /// and name.
        /// </summary>
        public string GetCheckExternalProperty(LoadedExternalPropertyNames loadedExternalPropertyNames, string category)
        {
            string name = "";
            StringCollection strings = null;
            if (loadedExternalPropertyNames.TryGetValue(category, out strings))
            {
                if ((this.PreviousCheckExternalPropertyNames != null) && (this.PreviousCheckExternalPropertyNames.ContainsKey(category) && strings.Contains(this.PreviousCheckExternalPropertyNames[category])))
                {
                    name = this.PreviousCheckExternalPropertyNames[category];
                }
                if (string.IsNullOrEmpty(name) && (strings.Count > 0))
                {
                    name = strings[0];
                }
            }
            string info = ExternalProperties.ToParameter(category, name);
            GC.KeepAlive(this);
            return info;
        }

        /// <summary>
        /// Members up to CaltaNoBIM take implicit values 0 to 9; the later members carry explicit
        /// values that continue the sequence from 10 to 25.
        /// </summary>
        public enum CheckModeTypes
        {
            CustomProperty,
            Room,
            Zone,
            Floor,
            EntityTree,
            BoardTerritory,
            FireCompartment,
            ExternalProperty,
            ProgressManagement,
            CaltaNoBIM
            ,
            // 呼び出し側が使う項目
            CaltaNoBIMNubmerNotMatched = 10,
            CaltaNoBIMWithWarning = 11,
            CustomPropertyExternal = 12,
            CustomPropertyWithWarning = 13,
            EntityTreePanel = 14,
            ExternalPropertyWithWarning = 15,
            S_BIM属性チェック = 16,
            ZoneWithWarning = 17,
            ゾーン名称照合 = 18,
            ツリー図 = 19,
            外部属性チェック = 20,
            属性チェック = 21,
            床下端高さ = 22,
            盤回路名称照合 = 23,
            部屋名称照合 = 24,
            防火区画チェック = 25,
        }

        /// <summary>
        /// Members 0 to 12 index CheckFireCompartmentColors. Count is 13, the same as the array
        /// length and the loop bound used in Load and Save.
        /// </summary>
        public enum FireCompartmentCheckModeTypes
        {
            Area,
            Article114,
            Shaft,
            FireSpreadArea,
            ExoticUsage,
            HighRise,
            MainPartition,
            SmokeProof,
            Exemption31,
            Other,
            Route,
            Damper,
            FireCompartmentParts,
            Count
        }
    }
}
