/*
 * Holds sleeve drawing settings and moves them to and from a SettingsProvider under
 * "SleeveSettings." keys. Load seeds each local with a default, passes it by ref to GetValue, and
 * then copies it to the field. Save writes every field back under the same key with the same type,
 * so a Save followed by a Load returns the same values.
 */
using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// スリーブ共通設定
    /// </summary>
    public class SleeveSettings
    {
        public double TubaRadiusOffset;     // つば半径のオフセット
        public double TubaThickness;        // つばの厚さ
        public string NumberTopText;        // 符号１
        public string NumberButtomText;     // 符号２

        public bool IsUseNumberPrefix;      // 符号を使うかどうか(Prefix)
        public bool IsUseNumberSuffix;      // 符号を使うかどうか(suffix)

        public bool CenterLineEnabled;      // 中心線を描くかどうか
        public double CenterLineLength;     // 中心線の長さ
        public short CenterLinePenColor;    // 中心線の色
        public short CenterLinePenWidth;    // 中心線の線幅
        public short CenterLinePenPattern;  // 中心線の線種

        public SleeveSettings()
        {
        }

        /// <summary>
        /// Each local is preset just before its GetValue call because one variable is reused per
        /// type, and the preset is what the field gets whenever the provider leaves the reference
        /// unchanged. Defaults: radius offset 50, thickness 6, top text "No.", bottom text empty,
        /// both number flags true, centre line length 100.
        /// </summary>
        public void Load(SettingsProvider settingsProvider)
        {
            double dValue;
            bool bValue;
            String strValue=null;

            dValue = 50;
            settingsProvider.GetValue("SleeveSettings.TubaRadiusOffset", ref dValue);
            TubaRadiusOffset = dValue;
            dValue = 6;
            settingsProvider.GetValue("SleeveSettings.TubaThickness", ref dValue);
            TubaThickness = dValue;

            strValue = "No.";
            settingsProvider.GetValue("SleeveSettings.NumberTopText", ref strValue);
            NumberTopText = strValue;
            strValue = "";
            settingsProvider.GetValue("SleeveSettings.NumberButtomText", ref strValue);
            NumberButtomText = strValue;

            bValue = true;
            settingsProvider.GetValue("SleeveSettings.IsUseNumberPrefix", ref bValue);
            IsUseNumberPrefix = bValue;

            bValue = true;
            settingsProvider.GetValue("SleeveSettings.IsUseNumberSuffix", ref bValue);
            IsUseNumberSuffix = bValue;

            // The centre line is off by default; its pen falls back on the centre line pen of the
            // facility settings (colour 8, width 1, pattern 5).
            bValue = false;
            settingsProvider.GetValue("SleeveSettings.CenterLineEnabled", ref bValue);
            CenterLineEnabled = bValue;
            dValue = 100;
            settingsProvider.GetValue("SleeveSettings.CenterLineLength", ref dValue);
            CenterLineLength = dValue;
            // The pen values are the only short settings, so this one local is declared here and
            // reused for all three pen fields.
            short sValue = 8;
            settingsProvider.GetValue("SleeveSettings.CenterLinePenColor", ref sValue);
            CenterLinePenColor = sValue;
            sValue = 1;
            settingsProvider.GetValue("SleeveSettings.CenterLinePenWidth", ref sValue);
            CenterLinePenWidth = sValue;
            sValue = 5;
            settingsProvider.GetValue("SleeveSettings.CenterLinePenPattern", ref sValue);
            CenterLinePenPattern = sValue;
        }

        /// <summary>
        /// Writes the fields as they stand, so calling it on an instance that was never loaded
        /// stores the type defaults (0, null, false) rather than the Load defaults.
        /// </summary>
        public void Save(SettingsProvider settingsProvider)
        {
            settingsProvider.SetValue<double>("SleeveSettings.TubaRadiusOffset", TubaRadiusOffset);
            settingsProvider.SetValue<double>("SleeveSettings.TubaThickness", TubaThickness);

            settingsProvider.SetValue<string>("SleeveSettings.NumberTopText", NumberTopText);
            settingsProvider.SetValue<string>("SleeveSettings.NumberButtomText", NumberButtomText);


            settingsProvider.SetValue<bool>("SleeveSettings.IsUseNumberPrefix", IsUseNumberPrefix);
            settingsProvider.SetValue<bool>("SleeveSettings.IsUseNumberSuffix", IsUseNumberSuffix);

            settingsProvider.SetValue<bool>("SleeveSettings.CenterLineEnabled", CenterLineEnabled);
            settingsProvider.SetValue<double>("SleeveSettings.CenterLineLength", CenterLineLength);
            settingsProvider.SetValue<short>("SleeveSettings.CenterLinePenColor", CenterLinePenColor);
            settingsProvider.SetValue<short>("SleeveSettings.CenterLinePenWidth", CenterLinePenWidth);
            settingsProvider.SetValue<short>("SleeveSettings.CenterLinePenPattern", CenterLinePenPattern);

        }
    }
}
