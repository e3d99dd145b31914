/*
 * Holds the settings for one automatic connection run whose purpose is either refrigerant or
 * drain, with the SystemPurpose text as the single switch between the two. IsRefrigerantPurpose
 * reads and writes that text, SettingType is derived from it, and
 * InitializeForRefrigerantOrDrainSetting fills the other fields with defaults for the chosen
 * purpose. Load and Save run the base class first and then read or write each field under a key
 * made of baseKey plus the field name, skipping SystemPurpose when isPreviousMode is true. Copy
 * and Clone duplicate every field, so a clone keeps the same purpose and values.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    public class AutomaticConnectionRefrigerantOrDrainSetting : AutomaticConnectionSetting
    {
        /// <summary>
        /// Ceiling and Floor take 0 and 1 by implicit numbering and the two explicit members take 2
        /// and 3, so the members cover 0 to 3 with no gap.
        /// </summary>
        public enum HeightBaseTypes
        {
            Ceiling,
            Floor
            ,
            // 呼び出し側が使う項目
            CeilingBase = 2,
            FloorBase = 3,
        }

        /// <summary>
        /// The initializer makes a new instance start as refrigerant, so IsRefrigerantPurpose is
        /// true and SettingType is Refrigerant before any initialize or load call.
        /// </summary>
        public string SystemPurpose = "冷媒";
        public string LayerName = "";
        public string MaterialName = "";
        public bool IsSingle;
        public bool IsFloorHeight;
        public double FloorHeight;
        public HeightBaseTypes HeightBaseType;
        public double OffSetHeight;
        public bool IsRoomUnit;
        public bool IsDrainUp;
        public double DrainLength1;
        public double DrainLength2;
        public double DrainHeightFromConnection;
        public double DrainHeightFromCeiling;
        public bool IsDrainUpFromCeiling;
        public bool UseDrainHose;
        public bool IsTilt;
        public double GradientValue;
        public bool IsTiltBaseShaft;

        /// <summary>
        /// The getter is true only for an exact, case-sensitive match with the refrigerant string,
        /// so null, an empty string or any other text reads as false; the setter writes one of two
        /// fixed strings, so a value set here always reads back the same.
        /// </summary>
        public bool IsRefrigerantPurpose
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result = SystemPurpose == "冷媒";
                GC.KeepAlive(this);
                return result;
            }
            [param:MarshalAs(UnmanagedType.U1)]
            set
            {
                if (value)
                {
                    SystemPurpose = "冷媒";
                }
                else
                {
                    SystemPurpose = "ドレン(空調)";
                }
            }
        }

        /// <summary>
        /// Derived on each read rather than stored, so any SystemPurpose other than the refrigerant
        /// string, for example one loaded from settings, reports Drain.
        /// </summary>
        public override AutomaticConnectionSettingType SettingType
        {
            get
            {
                AutomaticConnectionSettingType result2;
                if (IsRefrigerantPurpose)
                {
                    result2 = AutomaticConnectionSettingType.Refrigerant;
                }
                else
                {
                    result2 = AutomaticConnectionSettingType.Drain;
                }
                return result2;
            }
        }

        public override string SettingClassTypeName => "RefrigerantOrDrain";

        /// <summary>
        /// Sets the purpose first because the branch below reads it back; the setter writes exactly
        /// the string the getter tests, so the branch always follows the argument.
        /// </summary>
        public void InitializeForRefrigerantOrDrainSetting([MarshalAs(UnmanagedType.U1)] bool isRefrigerantPurpose)
        {
            IsRefrigerantPurpose = isRefrigerantPurpose;
            IsFloorHeight = true;
            HeightBaseType = HeightBaseTypes.Ceiling;
            OffSetHeight = 0.0;
            IsRoomUnit = true;
            // In the refrigerant branch MaterialName and IsSingle are not set, so they keep their
            // prior values, which are the empty string and false on a new instance.
            if (IsRefrigerantPurpose)
            {
                LayerName = "冷媒";
                IsFloorHeight = true;
                FloorHeight = 3000.0;
                IsDrainUp = false;
                DrainLength1 = 200.0;
                DrainLength2 = 200.0;
                DrainHeightFromConnection = 200.0;
                DrainHeightFromCeiling = 400.0;
                IsDrainUpFromCeiling = false;
                UseDrainHose = false;
                IsTilt = false;
                GradientValue = 0.01;
                IsTiltBaseShaft = false;
            }
            else
            {
                // Drain differs from refrigerant in FloorHeight 3500 against 3000, IsDrainUp and
                // IsTilt true, a set material name and IsSingle false; IsFloorHeight needs no
                // second assignment because it was set to true above.
                LayerName = "ドレン(空調)";
                MaterialName = "鋼管(白)＋ねじ/ドレネジ";
                IsSingle = false;
                FloorHeight = 3500.0;
                IsDrainUp = true;
                DrainLength1 = 200.0;
                DrainLength2 = 200.0;
                DrainHeightFromConnection = 200.0;
                DrainHeightFromCeiling = 400.0;
                IsDrainUpFromCeiling = false;
                UseDrainHose = false;
                IsTilt = true;
                GradientValue = 0.01;
                IsTiltBaseShaft = false;
            }
        }

        /// <summary>
        /// Returns false before reading any field of its own when the base load fails. Each key is
        /// baseKey plus the field name, so baseKey "Setting1." reads the layer from
        /// "Setting1.LayerName"; with isPreviousMode true SystemPurpose is not read and stays as it
        /// was.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Load(SettingsProvider settings, string baseKey, [MarshalAs(UnmanagedType.U1)] bool isPreviousMode)
        {
            if (!base.Load(settings, baseKey, isPreviousMode))
            {
                return false;
            }
            if (!isPreviousMode)
            {
                settings.GetValue(baseKey + "SystemPurpose", ref SystemPurpose);
            }
            settings.GetValue(baseKey + "LayerName", ref LayerName);
            settings.GetValue(baseKey + "MaterialName", ref MaterialName);
            settings.GetValue(baseKey + "IsSingle", ref IsSingle);
            settings.GetValue(baseKey + "IsFloorHeight", ref IsFloorHeight);
            settings.GetValue(baseKey + "FloorHeight", ref FloorHeight);
            // Unlike the other fields, the enum is passed in by value and replaced with what
            // GetEnum returns.
            HeightBaseType = settings.GetEnum(baseKey + "HeightBaseType", HeightBaseType);
            settings.GetValue(baseKey + "OffSetHeight", ref OffSetHeight);
            settings.GetValue(baseKey + "IsRoomUnit", ref IsRoomUnit);
            settings.GetValue(baseKey + "IsDrainUp", ref IsDrainUp);
            settings.GetValue(baseKey + "DrainLength1", ref DrainLength1);
            settings.GetValue(baseKey + "DrainLength2", ref DrainLength2);
            settings.GetValue(baseKey + "DrainHeightFromConnection", ref DrainHeightFromConnection);
            settings.GetValue(baseKey + "DrainHeightFromCeiling", ref DrainHeightFromCeiling);
            settings.GetValue(baseKey + "IsDrainUpFromCeiling", ref IsDrainUpFromCeiling);
            settings.GetValue(baseKey + "UseDrainHose", ref UseDrainHose);
            settings.GetValue(baseKey + "IsTilt", ref IsTilt);
            settings.GetValue(baseKey + "GradientValue", ref GradientValue);
            settings.GetValue(baseKey + "IsTiltBaseShaft", ref IsTiltBaseShaft);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Writes the same keys Load reads, with the same SystemPurpose skip in previous mode, so
        /// the two methods must change together; a failed base save stops before any field here is
        /// written.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Save(SettingsProvider settings, string baseKey, [MarshalAs(UnmanagedType.U1)] bool isPreviousMode)
        {
            if (!base.Save(settings, baseKey, isPreviousMode))
            {
                return false;
            }
            if (!isPreviousMode)
            {
                settings.SetValue(baseKey + "SystemPurpose", SystemPurpose);
            }
            settings.SetValue(baseKey + "LayerName", LayerName);
            settings.SetValue(baseKey + "MaterialName", MaterialName);
            settings.SetValue(baseKey + "IsSingle", IsSingle);
            settings.SetValue(baseKey + "IsFloorHeight", IsFloorHeight);
            settings.SetValue(baseKey + "FloorHeight", FloorHeight);
            settings.SetValue(baseKey + "HeightBaseType", HeightBaseType);
            settings.SetValue(baseKey + "OffSetHeight", OffSetHeight);
            settings.SetValue(baseKey + "IsRoomUnit", IsRoomUnit);
            settings.SetValue(baseKey + "IsDrainUp", IsDrainUp);
            settings.SetValue(baseKey + "DrainLength1", DrainLength1);
            settings.SetValue(baseKey + "DrainLength2", DrainLength2);
            settings.SetValue(baseKey + "DrainHeightFromConnection", DrainHeightFromConnection);
            settings.SetValue(baseKey + "DrainHeightFromCeiling", DrainHeightFromCeiling);
            settings.SetValue(baseKey + "IsDrainUpFromCeiling", IsDrainUpFromCeiling);
            settings.SetValue(baseKey + "UseDrainHose", UseDrainHose);
            settings.SetValue(baseKey + "IsTilt", IsTilt);
            settings.SetValue(baseKey + "GradientValue", GradientValue);
            settings.SetValue(baseKey + "IsTiltBaseShaft", IsTiltBaseShaft);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Base fields are copied first and the rest only when source is this same type, so copying
        /// from another setting type leaves purpose, layer and drain values unchanged.
        /// </summary>
        public override void Copy(AutomaticConnectionSetting source)
        {
            base.Copy(source);
            if (source is AutomaticConnectionRefrigerantOrDrainSetting automaticConnectionRefrigerantOrDrainSetting)
            {
                SystemPurpose = automaticConnectionRefrigerantOrDrainSetting.SystemPurpose;
                LayerName = automaticConnectionRefrigerantOrDrainSetting.LayerName;
                MaterialName = automaticConnectionRefrigerantOrDrainSetting.MaterialName;
                IsSingle = automaticConnectionRefrigerantOrDrainSetting.IsSingle;
                IsFloorHeight = automaticConnectionRefrigerantOrDrainSetting.IsFloorHeight;
                FloorHeight = automaticConnectionRefrigerantOrDrainSetting.FloorHeight;
                HeightBaseType = automaticConnectionRefrigerantOrDrainSetting.HeightBaseType;
                OffSetHeight = automaticConnectionRefrigerantOrDrainSetting.OffSetHeight;
                IsRoomUnit = automaticConnectionRefrigerantOrDrainSetting.IsRoomUnit;
                IsDrainUp = automaticConnectionRefrigerantOrDrainSetting.IsDrainUp;
                DrainLength1 = automaticConnectionRefrigerantOrDrainSetting.DrainLength1;
                DrainLength2 = automaticConnectionRefrigerantOrDrainSetting.DrainLength2;
                DrainHeightFromConnection = automaticConnectionRefrigerantOrDrainSetting.DrainHeightFromConnection;
                DrainHeightFromCeiling = automaticConnectionRefrigerantOrDrainSetting.DrainHeightFromCeiling;
                IsDrainUpFromCeiling = automaticConnectionRefrigerantOrDrainSetting.IsDrainUpFromCeiling;
                UseDrainHose = automaticConnectionRefrigerantOrDrainSetting.UseDrainHose;
                IsTilt = automaticConnectionRefrigerantOrDrainSetting.IsTilt;
                GradientValue = automaticConnectionRefrigerantOrDrainSetting.GradientValue;
                IsTiltBaseShaft = automaticConnectionRefrigerantOrDrainSetting.IsTiltBaseShaft;
            }
        }

        /// <summary>
        /// The clone is filled through Copy, so a field added to this class must also be added to
        /// Copy, Load and Save or clones and stored settings will miss it.
        /// </summary>
        public override AutomaticConnectionSetting Clone()
        {
            AutomaticConnectionRefrigerantOrDrainSetting automaticConnectionRefrigerantOrDrainSetting = new AutomaticConnectionRefrigerantOrDrainSetting();
            automaticConnectionRefrigerantOrDrainSetting.Copy(this);
            return automaticConnectionRefrigerantOrDrainSetting;
        }
    }
}
