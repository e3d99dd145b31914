/*
 * Stores the smoke exhaust setting, an insulation mode and a manual insulation thickness, on top
 * of the base setting fields. Load and Save call the base first and stop with false if it fails,
 * then handle the two fields under keys formed from the given key prefix, while Copy and Clone
 * duplicate them.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    public class AutomaticConnectionSmokeExhaustSetting : AutomaticConnectionSetting
    {
        public enum InsulationModes
        {
            None,
            Automatic,
            Manual
            ,
            // 呼び出し側が使う項目
            Inner = 3,
            Outer = 4,
        }

        public InsulationModes InsulationMode;
        public double InsulationThicknessForManual;

        public override AutomaticConnectionSettingType SettingType => AutomaticConnectionSettingType.SmokeExhaust;

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Load(SettingsProvider settings, string key, [MarshalAs(UnmanagedType.U1)] bool isPreviousMode)
        {
            if (!base.Load(settings, key, isPreviousMode))
            {
                return false;
            }
            // The current mode is handed to GetEnum as its second argument and the result replaces
            // it, while the thickness is filled by reference.
            InsulationModes insulationMode = InsulationMode;
            InsulationMode = settings.GetEnum(key + "InsulationMode", insulationMode);
            settings.GetValue(key + "InsulationThicknessForManual", ref InsulationThicknessForManual);
            GC.KeepAlive(this);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Save(SettingsProvider settings, string key, [MarshalAs(UnmanagedType.U1)] bool isPreviousMode)
        {
            if (!base.Save(settings, key, isPreviousMode))
            {
                return false;
            }
            // The mode is written under key plus "InsulationMode" and the thickness under key plus
            // "InsulationThicknessForManual", the same keys Load reads.
            InsulationModes insulationMode = InsulationMode;
            settings.SetValue(key + "InsulationMode", insulationMode);
            double insulationThicknessForManual = InsulationThicknessForManual;
            settings.SetValue(key + "InsulationThicknessForManual", insulationThicknessForManual);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Only a source of this same type supplies the mode and thickness; any other setting type
        /// updates just the base fields.
        /// </summary>
        public override void Copy(AutomaticConnectionSetting source)
        {
            base.Copy(source);
            if (source is AutomaticConnectionSmokeExhaustSetting automaticConnectionSmokeExhaustSetting)
            {
                InsulationMode = automaticConnectionSmokeExhaustSetting.InsulationMode;
                InsulationThicknessForManual = automaticConnectionSmokeExhaustSetting.InsulationThicknessForManual;
            }
        }

        /// <summary>
        /// A new instance starts with InsulationMode None, value 0, and thickness 0 until Copy
        /// overwrites both.
        /// </summary>
        public override AutomaticConnectionSetting Clone()
        {
            AutomaticConnectionSmokeExhaustSetting automaticConnectionSmokeExhaustSetting = new AutomaticConnectionSmokeExhaustSetting();
            automaticConnectionSmokeExhaustSetting.Copy(this);
            return automaticConnectionSmokeExhaustSetting;
        }
    }
}
