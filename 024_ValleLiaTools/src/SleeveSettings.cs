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

        public SleeveSettings()
        {
        }

        /// <summary>
        /// Each local is set to its default just before GetValue, so that value stays when the key
        /// is not stored.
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

            // The top text defaults to "No." and the bottom text to an empty string.
            strValue = "No.";
            settingsProvider.GetValue("SleeveSettings.NumberTopText", ref strValue);
            NumberTopText = strValue;
            strValue = "";
            settingsProvider.GetValue("SleeveSettings.NumberButtomText", ref strValue);
            NumberButtomText = strValue;

            // Both prefix and suffix numbering default to on.
            bValue = true;
            settingsProvider.GetValue("SleeveSettings.IsUseNumberPrefix", ref bValue);
            IsUseNumberPrefix = bValue;

            bValue = true;
            settingsProvider.GetValue("SleeveSettings.IsUseNumberSuffix", ref bValue);
            IsUseNumberSuffix = bValue;
        }

        /// <summary>
        /// Keys must match those in Load exactly, or saved values will not be read back.
        /// </summary>
        public void Save(SettingsProvider settingsProvider)
        {
            settingsProvider.SetValue<double>("SleeveSettings.TubaRadiusOffset", TubaRadiusOffset);
            settingsProvider.SetValue<double>("SleeveSettings.TubaThickness", TubaThickness);

            settingsProvider.SetValue<string>("SleeveSettings.NumberTopText", NumberTopText);
            settingsProvider.SetValue<string>("SleeveSettings.NumberButtomText", NumberButtomText);


            settingsProvider.SetValue<bool>("SleeveSettings.IsUseNumberPrefix", IsUseNumberPrefix);
            settingsProvider.SetValue<bool>("SleeveSettings.IsUseNumberSuffix", IsUseNumberSuffix);

        }
    }
}
