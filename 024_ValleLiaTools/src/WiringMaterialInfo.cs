/*
 * Holds one wiring material record: an ID, a kind, a group and material name, and four
 * measurements. The record moves through three symmetric pairs of calls: Load/Save on a
 * SettingsProvider, Read/Write on a dictionary reader and writer, and SetCsv/GetCsv on an
 * eight-column row whose header row comes from GetCsvTitleArray. Every pair builds the same
 * per-field keys from the key prefix and the index. Equals compares all eight fields, while
 * IsEqualsByMaterial compares only the kind and the two names.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
namespace ValleLia.Tools
{
	[Serializable]
	public class WiringMaterialInfo
	{
		/// <summary>
		/// The underlying values 0, 1 and 2 are what Save and Write store for the kind.
		/// </summary>
		public enum KindFlags
		{
			Cable = 0,
			Conduit = 1
			,
			// 呼び出し側が使う項目
			wire = 2,
		}

		private System.UInt32 id;
		private KindFlags kindID;
		private string groupName;
		private string materialName;
		private double outSize;
		private double conductorArea;
		private double conductorOutSize;
		private double unitWeight;

        /// <summary>
        /// The ID is set to 0, so IsEmpty reports true until ID is assigned.
        /// </summary>
        public WiringMaterialInfo(KindFlags materialKindID, string group, string material, double size, double area, double conductorSize, double unitweight)
        {
            id = 0;
            kindID = materialKindID;
            groupName = group;
            materialName = material;
            outSize = size;
            conductorArea = area;
            conductorOutSize = conductorSize;
            unitWeight = unitweight;
        }
        /// <summary>
        /// The kind defaults to Cable and all four measurements to 0.0, so the pipe coefficient
        /// methods return 0.0 for this record.
        /// </summary>
        public WiringMaterialInfo(System.UInt32 materialID, string group, string material)
        {
            id = materialID;
            kindID = KindFlags.Cable;
            groupName = group;
            materialName = material;
            outSize = 0.0;
            conductorArea = 0.0;
            conductorOutSize = 0.0;
            unitWeight = 0.0;
        }
        public WiringMaterialInfo(System.UInt32 materialID, KindFlags materialKindID, string group, string material, double size, double area, double conductorSize, double unitweight)
        {
            id = materialID;
            kindID = materialKindID;
            groupName = group;
            materialName = material;
            outSize = size;
            conductorArea = area;
            conductorOutSize = conductorSize;
            unitWeight = unitweight;
        }
		/// <summary>
		/// Only the ID is set explicitly; the other fields keep their type defaults (null names,
		/// Cable kind, zero measurements) until Copy, Load, Read or SetCsv fills them.
		/// </summary>
		public WiringMaterialInfo()
		{
            id = 0;
        }
        public System.UInt32 ID
        {
			get { return id; }
			set
			{
				id = value;
			}
        }
        public KindFlags KindID
        {
            get { return kindID; }
            set
            {
                kindID = value;
            }
        }
        public string GroupName
        {
            get { return groupName; }
            set
            {
                groupName = value;
            }
        }
        public string MaterialName
        {
            get { return materialName; }
            set
            {
                materialName = value;
            }
        }
        public double OutSize
        {
            get { return outSize; }
            set
            {
                outSize = value;
            }
        }
        public double ConductorArea
        {
            get { return conductorArea; }
            set
            {
                conductorArea = value;
            }
        }
        public double ConductorOutSize
        {
            get { return conductorOutSize; }
            set
            {
                conductorOutSize = value; 
            }
        }
        public double UnitWeight
        {
            get { return unitWeight; }
            set
            {
                unitWeight = value;
            }
        }

		/// <summary>
		/// Overwrites all eight fields from source, and a null source throws a
		/// NullReferenceException.
		/// </summary>
		public void Copy(WiringMaterialInfo source)
		{
			id = source.id;
			kindID = source.kindID;
			groupName = source.groupName;
			materialName = source.materialName;
			outSize = source.outSize;
			conductorArea = source.conductorArea;
			conductorOutSize = source.conductorOutSize;
			unitWeight = source.unitWeight;
		}

        /// <summary>
        /// Builds an independent record through the parameterless constructor and Copy, so a later
        /// change to one record's fields does not touch the other.
        /// </summary>
        public WiringMaterialInfo Clone()
        {
            WiringMaterialInfo info = new WiringMaterialInfo();
            info.Copy(this);
            return info;
        }

		/// <summary>
		/// Any object that is not a WiringMaterialInfo, including null, is unequal, and the doubles
		/// are compared exactly, so 0.1+0.2 and 0.3 differ.
		/// </summary>
		public override bool Equals(object obj)
		{
			WiringMaterialInfo source = obj as WiringMaterialInfo;
			if (source == null)
			{
				return false;
			}
			if (id != source.id)
			{
				return false;
			}
			if (kindID != source.kindID)
			{
				return false;
			}
			if (groupName != source.groupName)
			{
				return false;
			}
			if (materialName != source.materialName)
			{
				return false;
			}
			if (outSize != source.outSize)
			{
				return false;
			}
			if (conductorArea != source.conductorArea)
			{
				return false;
			}
			if (conductorOutSize != source.conductorOutSize)
			{
				return false;
			}
			if (unitWeight != source.unitWeight)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Ignores the ID and the measurements, so two records with different IDs and sizes still
		/// match when their kind, group and material agree.
		/// </summary>
		public bool IsEqualsByMaterial(WiringMaterialInfo source)
		{
			if (source == null)
			{
				return false;
			}
			if (kindID != source.kindID)
			{
				return false;
			}
			if (groupName != source.groupName)
			{
				return false;
			}
			if (materialName != source.materialName)
			{
				return false;
			}
			return true;
		}

        /// <summary>
        /// A record is empty when its ID is 0 or either name is null or "", even if its
        /// measurements are set.
        /// </summary>
        public bool IsEmpty()
        {
			if (id == 0)
			{
				return true;
			}
			if (String.IsNullOrEmpty(groupName))
			{
				return true;
			}
			if (String.IsNullOrEmpty(materialName))
			{
				return true;
			}
            return false;
        }

        /// <summary>
        /// Wire and Conduit both return false.
        /// </summary>
        public bool IsKindCable()
        {
			if (kindID == KindFlags.Cable)
			{
				return true;
			}
            return false;
		}

        /// <summary>
        /// Each value is read under a key built as prefix, field name and index, so a prefix of "A"
        /// and an index of 2 give "AWiringMaterialID2". Every call returns true, and a missing kind
        /// falls back to Cable.
        /// </summary>
        public bool Load(SettingsProvider setting, string key, int i)
        {
            System.UInt32 materialID = 0;
            setting.GetValue(key + "WiringMaterialID" + i, ref materialID);
            id = materialID;
            kindID = setting.GetEnum<KindFlags>(key + "WiringKindID" + i, KindFlags.Cable);
            string group = "";
            setting.GetValue(key + "WiringGroup" + i, ref group);
            groupName = group;
            string material = "";
            setting.GetValue(key + "WiringMaterial" + i, ref material);
            materialName = material;
            double size = 0.0;
            setting.GetValue(key + "WiringOutSize" + i, ref size);
            outSize = size;
            double area = 0.0;
            setting.GetValue(key + "WiringConductorArea" + i, ref area);
            conductorArea = area;
            double conductorSize = 0.0;
            setting.GetValue(key + "WiringConductorOutSize" + i, ref conductorSize);
            conductorOutSize = conductorSize;
            double weight = 0.0;
            setting.GetValue(key + "WiringUnitWeight" + i, ref weight);
            unitWeight = weight;
            return true;
        }

        /// <summary>
        /// Uses the same key names as Load, so a record saved with a given prefix and index loads
        /// back under the same pair. Every call returns true.
        /// </summary>
        public bool Save(SettingsProvider setting, string key, int i)
        {
            setting.SetValue<System.UInt32>(key + "WiringMaterialID" + i, id);
            setting.SetValue<KindFlags>(key + "WiringKindID" + i, kindID);
            setting.SetValue(key + "WiringGroup" + i, groupName);
            setting.SetValue(key + "WiringMaterial" + i, materialName);
            setting.SetValue<double>(key + "WiringOutSize" + i, outSize);
            setting.SetValue<double>(key + "WiringConductorArea" + i, conductorArea);
            setting.SetValue<double>(key + "WiringConductorOutSize" + i, conductorOutSize);
            setting.SetValue<double>(key + "WiringUnitWeight" + i, unitWeight);
            return true;
        }

        /// <summary>
        /// Numeric fields and the kind are reset before each read, so a key that the reader does
        /// not fill leaves the value at 0 or Cable. Every call returns true.
        /// </summary>
        public bool Read(DictionaryReader reader, string key, int i)
        {
            id = 0;
            reader.ReadUInt32(key + "WiringMaterialID" + i, ref id);
            kindID = KindFlags.Cable;
            reader.ReadEnum<KindFlags>(key + "WiringKindID" + i, ref kindID);
            reader.ReadString(key + "WiringGroup" + i, ref groupName);
            reader.ReadString(key + "WiringMaterial" + i, ref materialName);
            outSize = 0.0;
            reader.ReadDouble(key + "WiringOutSize" + i, ref outSize);
            conductorArea = 0.0;
            reader.ReadDouble(key + "WiringConductorArea" + i, ref conductorArea);
            conductorOutSize = 0.0;
            reader.ReadDouble(key + "WiringConductorOutSize" + i, ref conductorOutSize);
            unitWeight = 0.0;
            reader.ReadDouble(key + "WiringUnitWeight" + i, ref unitWeight);
            return true;
        }

        /// <summary>
        /// Writes the same keys as Read in the same order.
        /// </summary>
        public void Write(DictionaryWriter writer, string key, int i)
        {
            writer.WriteUInt32(key + "WiringMaterialID" + i, id);
            writer.WriteEnum<KindFlags>(key + "WiringKindID" + i, kindID);
            writer.WriteString(key + "WiringGroup" + i, groupName);
            writer.WriteString(key + "WiringMaterial" + i, materialName);
            writer.WriteDouble(key + "WiringOutSize" + i, outSize);
            writer.WriteDouble(key + "WiringConductorArea" + i, conductorArea);
            writer.WriteDouble(key + "WiringConductorOutSize" + i, conductorOutSize);
            writer.WriteDouble(key + "WiringUnitWeight" + i, unitWeight);
        }

		/// <summary>
		/// Only a zero conductorOutSize is treated as "no size" and returns 0.0; any other value,
		/// negative ones included, yields 2.0 for metal and 1.3 otherwise.
		/// </summary>
		public double GetElPipeCoefficientByOutSize(bool isMetal)
		{
			if (conductorOutSize == 0.0)
			{
				return 0.0;
			}
			if (isMetal)
			{
				return 2.0;
			}
			return 1.3;
		}

		/// <summary>
		/// The checks run in order: zero area gives 0.0, area of 14 or more gives 1.0, an area
		/// Calc.IsNearValue puts near 14 also gives 1.0, and below that metal gives 1.2 and
		/// non-metal 1.0. For example, area 8 gives 1.2 for metal and 1.0 otherwise, and area 20
		/// gives 1.0 for both.
		/// </summary>
		public double GetElPipeCoefficientByArea(bool isMetal)
		{
			double area = this.conductorArea;
			if (area == 0.0) return 0.0;

			if (area >= 14.0)
			{
				return 1.0;
			}

			if (Calc.IsNearValue(area, 14.0))
			{
				return 1.0;
			}

			if (isMetal == true)
			{
				return 1.2;
			}

			return 1.0;
		}

		/// <summary>
		/// A zero outSize is replaced by 10.0, and any other value, including a negative one,
		/// passes through, so 0.0 gives 10.0 and 6.5 gives 6.5.
		/// </summary>
		public double GetZeroTo10OutSize()
		{
			double size = outSize;
			if (size == 0.0) return 10.0;

			return size;
		}

		/// <summary>
		/// Joins the group and the material with a backslash, so group "G" and material "M" give
		/// "G\M".
		/// </summary>
		public string GetCableValueBoxDropDownName()
		{
			string str = materialName;
			string text = groupName + "\\" + str;
			return text;
		}

		/// <summary>
		/// With group "G" and material "M" the result is "(G-M)".
		/// </summary>
		public string AddPartsSubSetName()
		{
			string ret = "(" + groupName + "-" + materialName + ")";
			return ret;
		}

        /// <summary>
        /// The display text is the same backslash-joined name used for the drop-down.
        /// </summary>
        public override string ToString()
        {
            return GetCableValueBoxDropDownName();
        }

        /// <summary>
        /// Columns are read by position and any column beyond the list's end leaves its field at 0,
        /// Cable or "". When the ID column is missing or converts to 0, newID is taken and then
        /// advanced, so newID 5 gives ID 5 and leaves newID at 6.
        /// </summary>
        public void SetCsv(List<string> texts, ref System.UInt32 newID)
        {
            id = 0;
            if (texts.Count > 0)
            {
                id = StringConvert.ToUInt32(texts[0]);
            }
            if (id == 0)
            {
                id = newID;
                newID++;
            }
            kindID = KindFlags.Cable;
            // Only an exact match with the cable label gives Cable; any other text, including an
            // empty one, gives Conduit.
            if (texts.Count > 1)
            {
                string CableKind = "ケーブル";
                if (texts[1] == CableKind)
                {
                    kindID = KindFlags.Cable;
                }
                else
                {
                    kindID = KindFlags.Conduit;
                }
            }
            groupName = "";
            if (texts.Count > 2)
            {
                groupName = texts[2];
            }
            materialName = "";
            if (texts.Count > 3)
            {
                materialName = texts[3];
            }
            outSize = 0.0;
            if (texts.Count > 4)
            {
                outSize = StringConvert.ToDouble(texts[4]);
            }
            conductorArea = 0.0;
            if (texts.Count > 5)
            {
                conductorArea = StringConvert.ToDouble(texts[5]);
            }
            conductorOutSize = 0.0;
			if (texts.Count > 6)
			{
				conductorOutSize = StringConvert.ToDouble(texts[6]);
			}
			unitWeight = 0.0;
            if (texts.Count > 7)
            {
                unitWeight = StringConvert.ToDouble(texts[7]);
            }
		}

        /// <summary>
        /// Any kind other than Cable, wire included, is written with the second label, which SetCsv
        /// reads back as Conduit. Numbers use ToString with the current culture's format.
        /// </summary>
        public string[] GetCsv()
        {
            if (kindID == KindFlags.Cable)
            {
                return new string[8]
                {
                    id.ToString(),
                    "ケーブル",
                    groupName,
                    materialName,
                    outSize.ToString(),
                    conductorArea.ToString(),
                    conductorOutSize.ToString(),
                    unitWeight.ToString()
                };
            }
            return new string[8]
            {
                id.ToString(),
                "電線管",
                groupName,
                materialName,
                outSize.ToString(),
                conductorArea.ToString(),
                conductorOutSize.ToString(),
                unitWeight.ToString()
            };
        }
        /// <summary>
        /// The eight headings follow the column order that GetCsv writes and SetCsv reads.
        /// </summary>
        public static string[] GetCsvTitleArray()
        {
            return new string[8]
            {
            "連番",
            "種類",
            "分類",
            "名称",
            "外径サイズ(φ)",
            "導体面積(mm2)",
            "導体外径(mm)",
            "単位重量(kg/m)",
            };
        }
	}
}
