using System;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia
{
    /// <summary>
    /// The route information texts' local settings: for each format type, its list of formats,
    /// the text placement chosen for each format, and the placement used when no format fits.
    /// </summary>
    public class RouteInformationLocalSettings
    {
        private readonly Dictionary<string, FormatType> formats = new Dictionary<string, FormatType>();
        private readonly Dictionary<string, string> alignments = new Dictionary<string, string>();
        private readonly Dictionary<string, string> notFoundAlignments = new Dictionary<string, string>();

        /// <summary>Set once the settings have been read from the local settings.</summary>
        public bool IsRead { get; set; }

        public bool Contains(string formatType)
        {
            return formatType != null && formats.ContainsKey(formatType);
        }

        /// <summary>Adds a format type with no formats; a type already there is kept as it is.</summary>
        public void AddType(string formatType)
        {
            if (!Contains(formatType))
            {
                formats.Add(formatType, new FormatType());
            }
        }

        /// <summary>The format type's entry, an empty one for an unknown type.</summary>
        public FormatType this[string formatType]
        {
            get
            {
                AddType(formatType);
                return formats[formatType];
            }
        }

        /// <summary>A format type's entry: its formats.</summary>
        public class FormatType
        {
            public FormatList Items { get; } = new FormatList();
        }

        public class FormatList : List<string>
        {
            /// <summary>Puts newFormat in oldFormat's place, so the placement kept for that place stays with it.</summary>
            public void Replace(string oldFormat, string newFormat)
            {
                int index = IndexOf(oldFormat);
                if (index >= 0)
                {
                    this[index] = newFormat;
                }
            }
        }

        /// <summary>The formats of the type, an empty list for an unknown type.</summary>
        public List<string> GetFormatList(string formatType)
        {
            return this[formatType].Items;
        }

        private static string AlignmentKey(string formatType, int formatNo)
        {
            return formatType + "\t" + formatNo;
        }

        /// <summary>The placement kept for the format, empty when none was kept.</summary>
        public string GetAlignment(string formatType, int formatNo)
        {
            string alignment;
            return alignments.TryGetValue(AlignmentKey(formatType, formatNo), out alignment) ? alignment : string.Empty;
        }

        public void SetAlignment(string formatType, int formatNo, string alignment)
        {
            alignments[AlignmentKey(formatType, formatNo)] = alignment;
        }

        /// <summary>With all set the placement is kept for every format of the type.</summary>
        public void SetAlignment(string formatType, int formatNo, string alignment, bool all)
        {
            if (all)
            {
                int count = GetFormatList(formatType).Count;
                for (int i = 0; i < count; i++)
                {
                    SetAlignment(formatType, i, alignment);
                }
            }
            SetAlignment(formatType, formatNo, alignment);
        }

        public string GetNotFoundAlignment(string formatType)
        {
            string alignment;
            return notFoundAlignments.TryGetValue(formatType, out alignment) ? alignment : string.Empty;
        }

        public void SetNotFoundAlignment(string formatType, string alignment)
        {
            notFoundAlignments[formatType] = alignment;
        }

        // The 2022 form kept each format type's formats and placements as plain local settings
        // keys (those the settings dialog's key conversion writes): FormatCount, FormatFormat<n>
        // and the text create panel's Placement.<n>.
        private static readonly string[] FormatTypes2022 = { "Pipe", "Duct", "Electric", "Sleeve" };
        private const string FormatKey2022 = "StaticSettings.Facility.RouteInfomation";
        private const string PlacementKey2022 = "CmdPanel.RouteInfomationTextCreatePanel.";

        /// <summary>True when the local settings still hold formats in the 2022 form.</summary>
        public bool NeedtoConvertFrom2022(SettingsProvider localSettings)
        {
            foreach (string formatType in FormatTypes2022)
            {
                if (localSettings.ContainsKey(FormatKey2022 + formatType + "FormatCount"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Takes the formats of the 2022 form, each once, with the placement kept for it.</summary>
        public void ConvertFrom2022(SettingsProvider localSettings, RouteInfomationFormats routeInfomationFormats)
        {
            foreach (string formatType in FormatTypes2022)
            {
                List<string> formatList = GetFormatList(formatType);
                int count = localSettings.GetInt32(FormatKey2022 + formatType + "FormatCount", 0);
                for (int i = 0; i < count; i++)
                {
                    string format = localSettings.GetString(FormatKey2022 + formatType + "FormatFormat" + i, null);
                    if (format != null && routeInfomationFormats != null)
                    {
                        format = routeInfomationFormats.ToLegitimateFormat(formatType, format);
                    }
                    if (format == null || formatList.Contains(format))
                    {
                        continue;
                    }
                    formatList.Add(format);
                    string alignment = localSettings.GetString(PlacementKey2022 + formatType + ".Placement." + i, string.Empty);
                    if (!IsDefaultAlignment(alignment))
                    {
                        SetAlignment(formatType, formatList.Count - 1, alignment);
                    }
                }
            }
            IsRead = true;
        }

        /// <summary>Removes the keys of the 2022 form from the local settings.</summary>
        public static void Reset2022Setting(SettingsProvider localSettings)
        {
            foreach (string formatType in FormatTypes2022)
            {
                localSettings.RemoveStartsWith(FormatKey2022 + formatType + "Format");
                localSettings.RemoveStartsWith(PlacementKey2022 + formatType + ".Placement.");
            }
        }

        /// <summary>The default placement is kept as an empty string, so only other values are stored.</summary>
        public static bool IsDefaultAlignment(string alignment)
        {
            return string.IsNullOrEmpty(alignment);
        }
    }
}
