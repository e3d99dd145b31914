/*
 * Reads an older binary file of automatic connection settings and turns each entry into a
 * refrigerant or drain setting. Load(stream) checks a header string, skips a 32-bit value,
 * deserializes the rest with BinaryFormatter through a binder that accepts only the data class,
 * its enum and a list of the data class, and calls CreateConvertedSetting on each element.
 * Load(fileName) wraps this and turns any failure into a null result.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ValleLia.Tools
{
    /// <summary>
    /// BinaryFormatter restores this class field by field by name, so renaming or removing a field
    /// changes what existing files read back.
    /// </summary>
    [Serializable]
    public class AutomaticConnectionData
    {
        public enum HeightBaseTypes
        {
            Ceiling,
            Floor
            ,
            // 呼び出し側が使う項目
            吊頂 = 2,
            板 = 3,
        }

        public string SettingName;
        public string Comment;
        public string SystemPurpose;
        public string LayerName;
        public string MaterialName;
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

        public bool IsRefrigerantPurpose
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                bool result = SystemPurpose == "冷媒";
                GC.KeepAlive(this);
                return result;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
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
        /// Copies every field straight across except HeightBaseType; SettingName and Comment land
        /// in the base setting fields.
        /// </summary>
        public AutomaticConnectionRefrigerantOrDrainSetting CreateConvertedSetting()
        {
            AutomaticConnectionRefrigerantOrDrainSetting automaticConnectionRefrigerantOrDrainSetting = new AutomaticConnectionRefrigerantOrDrainSetting();
            automaticConnectionRefrigerantOrDrainSetting.SettingName = SettingName;
            automaticConnectionRefrigerantOrDrainSetting.Comment = Comment;
            automaticConnectionRefrigerantOrDrainSetting.SystemPurpose = SystemPurpose;
            automaticConnectionRefrigerantOrDrainSetting.LayerName = LayerName;
            automaticConnectionRefrigerantOrDrainSetting.MaterialName = MaterialName;
            automaticConnectionRefrigerantOrDrainSetting.IsSingle = IsSingle;
            automaticConnectionRefrigerantOrDrainSetting.IsFloorHeight = IsFloorHeight;
            automaticConnectionRefrigerantOrDrainSetting.FloorHeight = FloorHeight;
            // Converts through the member name, so Ceiling maps to Ceiling and Floor to Floor; 吊頂
            // and 板 share the numbers 2 and 3 with CeilingBase and FloorBase but not their names,
            // so their result rests on StringConvert.ToEnum.
            automaticConnectionRefrigerantOrDrainSetting.HeightBaseType = StringConvert.ToEnum<AutomaticConnectionRefrigerantOrDrainSetting.HeightBaseTypes>(HeightBaseType.ToString());
            automaticConnectionRefrigerantOrDrainSetting.OffSetHeight = OffSetHeight;
            automaticConnectionRefrigerantOrDrainSetting.IsRoomUnit = IsRoomUnit;
            automaticConnectionRefrigerantOrDrainSetting.IsDrainUp = IsDrainUp;
            automaticConnectionRefrigerantOrDrainSetting.DrainLength1 = DrainLength1;
            automaticConnectionRefrigerantOrDrainSetting.DrainLength2 = DrainLength2;
            automaticConnectionRefrigerantOrDrainSetting.DrainHeightFromConnection = DrainHeightFromConnection;
            automaticConnectionRefrigerantOrDrainSetting.DrainHeightFromCeiling = DrainHeightFromCeiling;
            automaticConnectionRefrigerantOrDrainSetting.IsDrainUpFromCeiling = IsDrainUpFromCeiling;
            automaticConnectionRefrigerantOrDrainSetting.UseDrainHose = UseDrainHose;
            automaticConnectionRefrigerantOrDrainSetting.IsTilt = IsTilt;
            automaticConnectionRefrigerantOrDrainSetting.GradientValue = GradientValue;
            automaticConnectionRefrigerantOrDrainSetting.IsTiltBaseShaft = IsTiltBaseShaft;
            return automaticConnectionRefrigerantOrDrainSetting;
        }
    }

    public class OldAutomaticConnectionDatas
    {
        private sealed class AutomaticConnectionDataBinder : SerializationBinder
        {
            /// <summary>
            /// Only the type name is compared and the assembly name is ignored; any other type name
            /// throws SerializationException, which aborts the whole deserialization.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (string.Equals(typeName, typeof(AutomaticConnectionData).FullName, StringComparison.Ordinal))
                {
                    return typeof(AutomaticConnectionData);
                }
                if (string.Equals(typeName, typeof(AutomaticConnectionData.HeightBaseTypes).FullName, StringComparison.Ordinal))
                {
                    return typeof(AutomaticConnectionData.HeightBaseTypes);
                }
                // The list's type name embeds the element's full name followed by a comma and its
                // assembly, so only the part up to that comma is checked.
                if (typeName != null && typeName.StartsWith("System.Collections.Generic.List`1[[" + typeof(AutomaticConnectionData).FullName + ",", StringComparison.Ordinal))
                {
                    return typeof(List<AutomaticConnectionData>);
                }
                throw new SerializationException("Rebroの自動接続の設定でないファイルが指定されました。");
            }
        }

        public static List<AutomaticConnectionSetting> Load(Stream stream)
        {
            // The reader is not disposed here, so the stream stays open for the caller who owns
            // it.
            BinaryReader binaryReader = new BinaryReader(stream);
            if (binaryReader.ReadString() != "Rebro AutomaticConnectionSettings")
            {
                throw new ApplicationException("Rebroの自動接続の設定でないファイルが指定されました。");
            }
            // The 32-bit value after the header is read only to move past it and is not checked.
            _ = binaryReader.ReadUInt32();
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Binder = new AutomaticConnectionDataBinder();
            // A root of any other type, such as a single data object, is rejected with the same
            // message as a bad header.
            if (!(binaryFormatter.Deserialize(binaryReader.BaseStream) is List<AutomaticConnectionData> list))
            {
                throw new ApplicationException("Rebroの自動接続の設定でないファイルが指定されました。");
            }
            List<AutomaticConnectionSetting> settings = new List<AutomaticConnectionSetting>();
            // Elements are converted in file order; an empty list gives an empty result.
            foreach (AutomaticConnectionData item in list)
            {
                settings.Add(item.CreateConvertedSetting());
            }
            return settings;
        }

        /// <summary>
        /// Any exception, from a missing file, a wrong header, the binder or the conversion, is
        /// caught and gives null, so null means failure while an empty list means a valid file with
        /// no settings.
        /// </summary>
        public static List<AutomaticConnectionSetting> Load(string fileName)
        {
            List<AutomaticConnectionSetting> result = null;
            try
            {
                using (Stream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    result = Load(stream);
                }
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }
    }
}
