/*
 * Holds one circuit-number record: circuit symbol, name and subscript, load name, voltage, phase,
 * a load capacity kept in several string forms, a parts count and extension columns keyed by type
 * name. The text properties translate the two enums to and from Japanese display labels. A manual
 * capacity overrides an auto-summed one, and edits to the individual capacity are parked in a
 * pending field until SetLoadCapacityAutoIndividual commits them. Read and Write flatten the
 * stored fields into a dictionary under a caller-supplied key prefix, while Copy, Clone and Equals
 * also cover the pending value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>ElectricBoardManagementCircuitNumberInfo  .
	/// </summary>
	[Serializable()]
	public class ElectricBoardManagementCircuitNumberInfo_Old
	{

		/// <summary>
		/// Maps extension column type names to values; it is assigned only in the constructor, so
		/// ExtensionColumnDatas hands out this live map.
		/// </summary>
		private Dictionary<string, string> extensionColumnDatas;

		public ElectricCircuitType CircuitType;

		public string CircuitNumberName;

		public string CircuitNumberSubScript;

		public string LoadName;

		public string Voltage;

		public ElectricPhaseType PhaseType;

		/// <summary>
		/// Manual capacity entry; when non-empty, LoadCapacity returns it instead of
		/// loadCapacityAutoSum.
		/// </summary>
		private string loadCapacityManual;

		private string loadCapacityAutoSum;

		private string loadCapacityIndividual;

		private int partsCount;

		/// <summary>
		/// Pending edit of the individual capacity; NonSerialized keeps it out of binary
		/// serialization and Write does not store it, but Copy and Equals include it.
		/// </summary>
		[NonSerialized()]
		private string inputLoadCapacityIndividual;

		public ElectricBoardManagementCircuitNumberInfo_Old()
		{
			extensionColumnDatas = new Dictionary<string, string>();
		}

		public Dictionary<string, string> ExtensionColumnDatas {
			get { return extensionColumnDatas; }
		}

		/// <summary>相文字
		/// </summary>
		public string PhaseTypeText {
			get {
				// Only One and Three have labels; Unknown or any other value gives an empty
				// string, which the setter maps back to Unknown.
				switch (PhaseType) {
						case ElectricPhaseType.One:
							return "単相";
						case ElectricPhaseType.Three:
							return "三相";
				}
				return "";
			}
			set {
				if (value == "単相") {
					PhaseType = ElectricPhaseType.One;
				}
				else if (value == "三相") {
					PhaseType = ElectricPhaseType.Three;
				}
				else {
					PhaseType = ElectricPhaseType.Unknown;
				}
			}
		}
		/// <summary>回路記号文字
		/// </summary>
		public string CircuitTypeText {
			get {
				// Values outside the listed shapes, None included, read as "なし".
				switch (CircuitType) {
						case ElectricCircuitType.Circle1:
							return "円1";
						case ElectricCircuitType.Circle2:
							return "円2";
						case ElectricCircuitType.Circle3:
							return "円3";
						case ElectricCircuitType.Circle4:
							return "円4";
						case ElectricCircuitType.Circle5:
							return "円5";
						case ElectricCircuitType.Ellipse1:
							return "楕円1";
						case ElectricCircuitType.Ellipse2:
							return "楕円2";
						case ElectricCircuitType.Rectangle1:
							return "矩形1";
						case ElectricCircuitType.Rectangle2:
							return "矩形2";
						case ElectricCircuitType.Diamond1:
							return "菱形1";
						case ElectricCircuitType.Diamond2:
							return "菱形2";
						case ElectricCircuitType.Triangle1:
							return "三角1";
						case ElectricCircuitType.Triangle2:
							return "三角2";
				}
				return "なし";
			}
			set {
				// Unmatched text, including "なし" and null, sets None, so each listed shape
				// round-trips through getter and setter.
				if (value == "円1") {
					CircuitType = ElectricCircuitType.Circle1;
				}
				else if (value == "円2") {
					CircuitType = ElectricCircuitType.Circle2;
				}
				else if (value == "円3") {
					CircuitType = ElectricCircuitType.Circle3;
				}
				else if (value == "円4") {
					CircuitType = ElectricCircuitType.Circle4;
				}
				else if (value == "円5") {
					CircuitType = ElectricCircuitType.Circle5;
				}
				else if (value == "楕円1") {
					CircuitType = ElectricCircuitType.Ellipse1;
				}
				else if (value == "楕円2") {
					CircuitType = ElectricCircuitType.Ellipse2;
				}
				else if (value == "矩形1") {
					CircuitType = ElectricCircuitType.Rectangle1;
				}
				else if (value == "矩形2") {
					CircuitType = ElectricCircuitType.Rectangle2;
				}
				else if (value == "菱形1") {
					CircuitType = ElectricCircuitType.Diamond1;
				}
				else if (value == "菱形2") {
					CircuitType = ElectricCircuitType.Diamond2;
				}
				else if (value == "三角1") {
					CircuitType = ElectricCircuitType.Triangle1;
				}
				else if (value == "三角2") {
					CircuitType = ElectricCircuitType.Triangle2;
				}
				else {
					CircuitType = ElectricCircuitType.None;
				}
			}
		}
		/// <summary>負荷容量
		/// </summary>
		public string LoadCapacity {
			get {
				// A non-empty manual value wins; null or empty falls through to the auto-summed
				// one, e.g. manual "" with auto "3.2" gives "3.2". Assigning null or "" therefore
				// restores the automatic figure.
				if (!string.IsNullOrEmpty(loadCapacityManual)) {
					GC.KeepAlive(this);
					return loadCapacityManual;
				}
				return loadCapacityAutoSum;
			}
			set { loadCapacityManual = value; }
		}
		/// <summary>負荷容量(個別)
		/// </summary>
		public string LoadCapacityIndividual {
			get { return loadCapacityIndividual; }
			// Leaves the stored value unchanged: a different value is parked in
			// inputLoadCapacityIndividual until SetLoadCapacityAutoIndividual commits. Example:
			// stored "5", assigning "7" keeps the getter at "5" and makes
			// NeedUpdateLoadCapacityIndividual true. Assigning the stored value returns early and
			// leaves any earlier pending value in place.
			set {
				if (loadCapacityIndividual == value) {
					GC.KeepAlive(this);
					return;
				}
				inputLoadCapacityIndividual = value;
			}
		}
		/// <summary>部品数
		/// </summary>
		public int PartsCount {
			get { return partsCount; }
		}

		/// <summary>負荷容量(重複チェック)の更新が必要
		/// </summary>
		public bool NeedUpdateLoadCapacityIndividual {
			[return: MarshalAs(UnmanagedType.U1)]
            get {
                // True while a pending individual value is non-empty; committing resets it to "",
                // which turns this false.
                bool Tmp_0 = !string.IsNullOrEmpty(inputLoadCapacityIndividual);
                GC.KeepAlive(this);
                return (byte)(Tmp_0 ? 1 : 0) != 0;
            }
		}

		/// <summary>自動集計の負荷容量を取得
		/// </summary>
		public string GetLoadCapacityAutoSum()
		{
			return loadCapacityAutoSum;
		}

		/// <summary>手動入力の負荷容量を取得
		/// </summary>
		public string GetLoadCapacityManual()
		{
			return loadCapacityManual;
		}

		/// <summary>負荷容量(個別)のチェック用データを取得
		/// </summary>
		public string GetInputLoadCapacityIndividual()
		{
			return inputLoadCapacityIndividual;
		}

		/// <summary>自動集計の負荷容量を設定
		/// </summary>
		/// <param name="value">文字列
		/// </param>
		public void SetLoadCapacityAutoSum(string value)
		{
			loadCapacityAutoSum = value;
		}

		/// <summary>負荷容量(個別)を設定
		/// </summary>
		/// <param name="value">文字列
		/// </param>
		public void SetLoadCapacityAutoIndividual(string value)
		{
			// Commits the individual value and clears the pending one, closing the cycle opened by
			// the LoadCapacityIndividual setter.
			loadCapacityIndividual = value;
			inputLoadCapacityIndividual = "";
		}

		/// <summary>部品数を設定
		/// </summary>
		/// <param name="value">数
		/// </param>
		public void SetLoadCapacityPartsCount(int value)
		{
			partsCount = value;
		}

		/// <summary>データの復元
		/// </summary>
		/// <param name="reader">ディクショナリリーダー
		/// </param>
		/// <param name="key">ディクショナリのキー
		/// </param>
		public void Read(DictionaryReader reader, string key)
		{
			// Each call takes its target field by ref under key plus a fixed suffix, so key should
			// end in a separator, and the suffixes must match those Write uses.
			reader.ReadEnum<ElectricCircuitType>((key + "CircuitType"), ref CircuitType);
			reader.ReadString((key + "CircuitNumberName"), ref CircuitNumberName);
			reader.ReadString((key + "CircuitNumberSubScript"), ref CircuitNumberSubScript);
			reader.ReadString((key + "LoadName"), ref LoadName);
			reader.ReadString((key + "Voltage"), ref Voltage);
			reader.ReadEnum<ElectricPhaseType>((key + "PhaseType"), ref PhaseType);
			reader.ReadString((key + "LoadCapacityManual"), ref loadCapacityManual);
			reader.ReadString((key + "LoadCapacityAutoSum"), ref loadCapacityAutoSum);
			reader.ReadString((key + "LoadCapacityIndividual"), ref loadCapacityIndividual);
			reader.ReadInt32((key + "PartsCount"), ref partsCount);
			// Extension entries sit under key + "Extension.{i}." with TypeName and Value sub-keys,
			// e.g. "C.0.Extension.1.Value" for key "C.0.".
			int refValue_extCnt = 0;
			reader.ReadInt32((key + "ExtensionCount"), ref refValue_extCnt);
			int i = 0;
			if (i < refValue_extCnt) {
				do {
					string extensionKey = key + "Extension." + i.ToString() + ".";
					// typeName and value start as null, and an entry with an empty name or value
					// is not added. The dictionary is not cleared first, so entries merge with
					// existing ones and a repeated name overwrites the earlier value.
					string typeName = null;
					reader.ReadString((extensionKey + "TypeName"), ref typeName);
					if (!string.IsNullOrEmpty(typeName)) {
						string value = null;
						reader.ReadString((extensionKey + "Value"), ref value);
						if (!string.IsNullOrEmpty(value)) {
							extensionColumnDatas[typeName] = value;
						}
					}
					i++;
				} while (i < refValue_extCnt);
			}
			GC.KeepAlive(this);
		}

		/// <summary>データの保存
		/// </summary>
		/// <param name="writer">ディクショナリライター
		/// </param>
		/// <param name="key">ディクショナリのキー
		/// </param>
		public void Write(DictionaryWriter writer, string key)
		{
			string tmp_CircuitNumberName = CircuitNumberName;
			string tmp_CircuitNumberSubScript = CircuitNumberSubScript;
			string tmp_LoadName = LoadName;
			string tmp_Voltage = Voltage;
			ElectricCircuitType tmp_CircuitType = CircuitType;
			writer.WriteEnum<ElectricCircuitType>((key + "CircuitType"), tmp_CircuitType);
			writer.WriteString((key + "CircuitNumberName"), tmp_CircuitNumberName);
			writer.WriteString((key + "CircuitNumberSubScript"), tmp_CircuitNumberSubScript);
			writer.WriteString((key + "LoadName"), tmp_LoadName);
			writer.WriteString((key + "Voltage"), tmp_Voltage);
			ElectricPhaseType tmp_PhaseType = PhaseType;
			writer.WriteEnum<ElectricPhaseType>((key + "PhaseType"), tmp_PhaseType);
			string tmp_loadCapacityManual = loadCapacityManual;
			writer.WriteString((key + "LoadCapacityManual"), tmp_loadCapacityManual);
			string tmp_loadCapacityAutoSum = loadCapacityAutoSum;
			writer.WriteString((key + "LoadCapacityAutoSum"), tmp_loadCapacityAutoSum);
			string tmp_loadCapacityIndividual = loadCapacityIndividual;
			writer.WriteString((key + "LoadCapacityIndividual"), tmp_loadCapacityIndividual);
			int tmp_partsCount = partsCount;
			writer.WriteInt32((key + "PartsCount"), tmp_partsCount);
			// ExtensionCount is the whole dictionary's count, while entries are numbered by i,
			// which advances only for pairs whose name and value are both non-empty, giving
			// indices from 0 without gaps.
			int extensionCount = extensionColumnDatas.Count;
			writer.WriteInt32((key + "ExtensionCount"), extensionCount);
			int i = 0;
			{
				foreach (string text in extensionColumnDatas.Keys) {
					if (!string.IsNullOrEmpty(text)) {
						string value = extensionColumnDatas[text];
						if (!string.IsNullOrEmpty(value)) {
							writer.WriteString((key + "Extension." + i + "." + "TypeName"), text);
							writer.WriteString((key + "Extension." + i + "." + "Value"), value);
							i = i + 1;
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>複写
		/// </summary>
		/// <param name="source">元
		/// </param>
		public void Copy(ElectricBoardManagementCircuitNumberInfo_Old source)
		{
			// Copies every field, the pending individual value included; the extension map is
			// cleared and refilled entry by entry, so this object keeps its own dictionary rather
			// than sharing the source's.
			CircuitType = source.CircuitType;
			CircuitNumberName = source.CircuitNumberName;
			CircuitNumberSubScript = source.CircuitNumberSubScript;
			LoadName = source.LoadName;
			Voltage = source.Voltage;
			PhaseType = source.PhaseType;
			loadCapacityManual = source.loadCapacityManual;
			loadCapacityAutoSum = source.loadCapacityAutoSum;
			loadCapacityIndividual = source.loadCapacityIndividual;
			partsCount = source.partsCount;
			inputLoadCapacityIndividual = source.inputLoadCapacityIndividual;
			extensionColumnDatas.Clear();
			foreach (string str in source.extensionColumnDatas.Keys) {
				extensionColumnDatas[str] = source.extensionColumnDatas[str];
			}
			GC.KeepAlive(this);
		}

		/// <summary>複製
		/// </summary>
		public ElectricBoardManagementCircuitNumberInfo_Old Clone()
		{
			// Built on Copy, so the clone gets a separate extension dictionary.
			ElectricBoardManagementCircuitNumberInfo_Old result = new ElectricBoardManagementCircuitNumberInfo_Old();
			result.Copy(this);
			return result;
		}

		/// <summary>比較
		/// </summary>
		/// <param name="source">元データ
		/// </param>
		[return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object source)
        {
            // Null or any other type is unequal; every field, the pending individual value
            // included, is compared, with strings going through StringConvert.IsEqualString.
            ElectricBoardManagementCircuitNumberInfo_Old tmp_info = source as ElectricBoardManagementCircuitNumberInfo_Old;
            if ((object)tmp_info == null)
            {
                return false;
            }
            if (!StringConvert.IsEqualString(CircuitNumberName, tmp_info.CircuitNumberName))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!StringConvert.IsEqualString(CircuitNumberSubScript, tmp_info.CircuitNumberSubScript))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (CircuitType != tmp_info.CircuitType)
            {
                return false;
            }
            if (!StringConvert.IsEqualString(loadCapacityManual, tmp_info.loadCapacityManual))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!StringConvert.IsEqualString(LoadName, tmp_info.LoadName))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (PhaseType != tmp_info.PhaseType)
            {
                return false;
            }
            if (!StringConvert.IsEqualString(Voltage, tmp_info.Voltage))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!StringConvert.IsEqualString(loadCapacityAutoSum, tmp_info.loadCapacityAutoSum))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!StringConvert.IsEqualString(loadCapacityIndividual, tmp_info.loadCapacityIndividual))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (partsCount != tmp_info.partsCount)
            {
                return false;
            }
            if (!StringConvert.IsEqualString(inputLoadCapacityIndividual, tmp_info.inputLoadCapacityIndividual))
            {
                GC.KeepAlive(this);
                return false;
            }
            Dictionary<string, string> tmp_ownExtensionColumnDatas = extensionColumnDatas;
            Dictionary<string, string> tmp_extensionColumnDatas = tmp_info.extensionColumnDatas;
            // Maps match when their counts agree and each key here exists in the other with an
            // equal value; with equal counts that makes the key sets identical.
            if (tmp_ownExtensionColumnDatas.Count != tmp_extensionColumnDatas.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            foreach (string current in extensionColumnDatas.Keys)
            {
                string otherValue = null;
                if (!tmp_info.extensionColumnDatas.TryGetValue(current, out otherValue))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (!StringConvert.IsEqualString(extensionColumnDatas[current], otherValue))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }


	}
}
