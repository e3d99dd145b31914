/*
 * Holds one circuit row of a board layout: its display fields, phase, circuit shape, several
 * load-capacity values and a dictionary of extension columns. Capacity comes from three sources.
 * One is a manual entry. Another is a sum pushed in from child loads through
 * SetLoadCapacityAutoSum. The third is an individual value set in two steps: a pending input is
 * recorded first, then applied with SetLoadCapacityAutoIndividual. Read and Write store every
 * field except the pending input, using keys built from a caller-supplied prefix. Copy, Clone and
 * Equals cover all fields, including the pending input and the extension entries.
 */
using System;
using ValleLia.Math;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	/// <summary>盤展開情報の回路情報</summary>
	[Serializable]
	public class ElectricBoardManagementCircuitNumberInfo
	{
		/// <summary>表示用回路番号 Prefix</summary>
		public ElectricCircuitType CircuitType;

		/// <summary>表示用回路番号 Number</summary>
		public string CircuitNumberName;

		/// <summary>表示用回路番号 要素外一時付与 SubScript</summary>
		public string CircuitNumberSubScript;

		/// <summary>負荷名称</summary>
		public string LoadName;

		/// <summary>電圧</summary>
		public string Voltage;

		/// <summary>相種別</summary>
		public ElectricPhaseType PhaseType;

		/// <summary>個別負荷容量[W]の手動入力値</summary>
		private string loadCapacityManual;

		/// <summary>配下の個別負荷容量を集計した値</summary>
		private string loadCapacityAutoSum;
		
		/// <summary>個別負荷容量[W]</summary>
		private string loadCapacityIndividual;

		/// <summary>配下の個別負荷部品数</summary>
		private int partsCount;
		
		/// <summary>入力された個別負荷容量[W]</summary>
		[NonSerialized]
		private string inputLoadCapacityIndividual;

		/// <summary>拡張項目のデータ </summary>
		private Dictionary<string, string> extensionColumnDatas;

		/// <summary>拡張項目のデータ </summary>
		public Dictionary<string, string> ExtensionColumnDatas
		{
			// The live dictionary is returned, so callers edit this object's own entries; Read and
			// Copy fill this same instance rather than replacing it.
			get
			{
				return this.extensionColumnDatas;
			}
		}

		/// <summary>相種別の表示文字列</summary>
		public string PhaseTypeText
		{
			get
			{
				// Only One and Three have labels; Unknown or any other value gives an empty
				// string, which the setter turns back into Unknown.
				switch(this.PhaseType)
				{
					case ElectricPhaseType.One:
						return "Single-phase";
					case ElectricPhaseType.Three:
						return "Three phase";
					default:
						return "";
				}
			}
			set
			{
				// Matching uses exact, case-sensitive string equality, so "single-phase" or null
				// falls through to Unknown.
				if(value == "Single-phase")
				{
					this.PhaseType = ElectricPhaseType.One;
					return;
				}
				if(value == "Three phase")
				{
					this.PhaseType = ElectricPhaseType.Three;
					return;
				}
				this.PhaseType = ElectricPhaseType.Unknown;
			}
		}

		/// <summary>回路種別の表示文字列</summary>
		public string CircuitTypeText
		{
			get
			{
				// None and any value without a case both display as "Nothing", and the setter
				// turns "Nothing" back into None.
				switch(this.CircuitType)
				{
				case ElectricCircuitType.None:
					return "Nothing";
				case ElectricCircuitType.Circle1:
					return "Circle 1";
				case ElectricCircuitType.Circle2:
					return "Circle 2";
				case ElectricCircuitType.Circle3:
					return "Circle 3";
				case ElectricCircuitType.Circle4:
					return "Circle 4";
				case ElectricCircuitType.Circle5:
					return "Circle 5";
				case ElectricCircuitType.Ellipse1:
					return "Oval 1";
				case ElectricCircuitType.Ellipse2:
					return "Oval 2";
				case ElectricCircuitType.Rectangle1:
					return "Rectangle 1";
				case ElectricCircuitType.Rectangle2:
					return "Rectangle 2";
				case ElectricCircuitType.Diamond1:
					return "Rhombus 1";
				case ElectricCircuitType.Diamond2:
					return "Rhombus 2";
				case ElectricCircuitType.Triangle1:
					return "Triangle 1";
				case ElectricCircuitType.Triangle2:
					return "Triangle 2";
				default:
					return "Nothing";
				}
			}
			set
			{
				// The text must match one of the getter's labels exactly; any other text,
				// including "Nothing" and null, reaches the last line and becomes None.
				if(value == "Circle 1")
				{
					this.CircuitType = ElectricCircuitType.Circle1;
					return;
				}
				if(value == "Circle 2")
				{
					this.CircuitType = ElectricCircuitType.Circle2;
					return;
				}
				if(value == "Circle 3")
				{
					this.CircuitType = ElectricCircuitType.Circle3;
					return;
				}
				if(value == "Circle 4")
				{
					this.CircuitType = ElectricCircuitType.Circle4;
					return;
				}
				if(value == "Circle 5")
				{
					this.CircuitType = ElectricCircuitType.Circle5;
					return;
				}
				if(value == "Oval 1")
				{
					this.CircuitType = ElectricCircuitType.Ellipse1;
					return;
				}
				if(value == "Oval 2")
				{
					this.CircuitType = ElectricCircuitType.Ellipse2;
					return;
				}
				if(value == "Rectangle 1")
				{
					this.CircuitType = ElectricCircuitType.Rectangle1;
					return;
				}
				if(value == "Rectangle 2")
				{
					this.CircuitType = ElectricCircuitType.Rectangle2;
					return;
				}
				if(value == "Rhombus 1")
				{
					this.CircuitType = ElectricCircuitType.Diamond1;
					return;
				}
				if(value == "Rhombus 2")
				{
					this.CircuitType = ElectricCircuitType.Diamond2;
					return;
				}
				if(value == "Triangle 1")
				{
					this.CircuitType = ElectricCircuitType.Triangle1;
					return;
				}
				if(value == "Triangle 2")
				{
					this.CircuitType = ElectricCircuitType.Triangle2;
					return;
				}
				this.CircuitType = ElectricCircuitType.None;
			}
		}

		/// <summary>回路容量[VA]</summary>
		public string LoadCapacity
		{
			get
			{
				// A non-empty manual entry wins over the summed value: with manual "1500" and sum
				// "1200" the result is "1500", and with an empty manual entry it is "1200".
				if(!string.IsNullOrEmpty(this.loadCapacityManual))
				{
					return this.loadCapacityManual;
				}
				return this.loadCapacityAutoSum;
			}
			set
			{
				// Only the manual entry is stored; setting null or an empty string hands the
				// result back to the automatic sum.
				this.loadCapacityManual = value;
			}
		}

		/// <summary>個別負荷容量[W]</summary>
		public string LoadCapacityIndividual
		{
			get
			{
				return this.loadCapacityIndividual;
			}
			set
			{
				// The current individual value is not changed here. A differing value is kept as
				// pending input, and the getter returns the old value until
				// SetLoadCapacityAutoIndividual applies one. Setting a value equal to the current
				// one leaves any earlier pending input in place.
				if(this.loadCapacityIndividual != value)
				{
					this.inputLoadCapacityIndividual = value;
				}
			}
		}

		/// <summary>個別負荷部品数</summary>
		public int PartsCount
		{
			get
			{
				return this.partsCount;
			}
		}

		/// <summary>上位負荷に配置更新が必要か</summary>
		public bool NeedUpdateLoadCapacityIndividual
		{
			// The attribute marshals the bool as a single byte to unmanaged callers.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// True while a pending input is waiting to be applied;
				// SetLoadCapacityAutoIndividual clears it to empty, which makes this false again.
				return !string.IsNullOrEmpty(this.inputLoadCapacityIndividual);
			}
		}

		/// <summary>
		/// 配下の個別負荷容量を集計した値を取得する
		/// </summary>
		/// <returns></returns>
		public string GetLoadCapacityAutoSum()
		{
			// Returns the raw sum even when a non-empty manual entry hides it in LoadCapacity.
			return this.loadCapacityAutoSum;
		}

		/// <summary>
		/// 個別負荷容量[W]の手動入力値を取得する
		/// </summary>
		/// <returns></returns>
		public string GetLoadCapacityManual()
		{
			return this.loadCapacityManual;
		}

		/// <summary>
		/// 入力された個別負荷容量[W]を取得する
		/// </summary>
		/// <returns></returns>
		public string GetInputLoadCapacityIndividual()
		{
			return this.inputLoadCapacityIndividual;
		}

		/// <summary>
		/// 配下の個別負荷容量を集計した値を設定する
		/// </summary>
		/// <param name="value"></param>
		public void SetLoadCapacityAutoSum(string value)
		{
			this.loadCapacityAutoSum = value;
		}

		/// <summary>
		/// 自身の個別負荷容量を設定する
		/// </summary>
		/// <param name="value"></param>
		public void SetLoadCapacityAutoIndividual(string value)
		{
			this.loadCapacityIndividual = value;
			// Clearing the pending input marks it as applied, so NeedUpdateLoadCapacityIndividual
			// becomes false.
			this.inputLoadCapacityIndividual = "";
		}

		/// <summary>拡張項目のデータを作成</summary>
		public ElectricBoardManagementCircuitNumberInfo()
		{
			// Each instance owns its dictionary from construction on; Read and Copy depend on it
			// being present when they fill it.
			this.extensionColumnDatas = new Dictionary<string, string>();
		}

		/// <summary>
		/// 配下の個別負荷動力数を登録する
		/// </summary>
		/// <param name="value"></param>
		public void SetLoadCapacityPartsCount(int value)
		{
			// Within this class, partsCount is changed only here, in Read and in Copy.
			this.partsCount = value;
		}

		/// <summary>
		/// 読み込み
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="key"></param>
		public void Read(DictionaryReader reader, string key)
		{
			//回路情報
			reader.ReadEnum<ElectricCircuitType>(key + "CircuitType", ref this.CircuitType);

			//表示用回路番号 Prefix
			reader.ReadString(key + "CircuitNumberName", ref this.CircuitNumberName);

			//表示用回路番号 要素外一時付与 SubScript
			reader.ReadString(key + "CircuitNumberSubScript", ref this.CircuitNumberSubScript);

			//負荷名称
			reader.ReadString(key + "LoadName", ref this.LoadName);

			//電圧
			reader.ReadString(key + "Voltage", ref this.Voltage);

			//相種別
			reader.ReadEnum<ElectricPhaseType>(key + "PhaseType", ref this.PhaseType);

			//個別負荷容量[W]の手動入力値
			reader.ReadString(key + "LoadCapacityManual", ref this.loadCapacityManual);
			
			//配下の個別負荷容量を集計した値
			reader.ReadString(key + "LoadCapacityAutoSum", ref this.loadCapacityAutoSum);

			//個別負荷容量[W]
			reader.ReadString(key + "LoadCapacityIndividual", ref this.loadCapacityIndividual);

			//配下の個別負荷部品数
			reader.ReadInt32(key + "PartsCount", ref this.partsCount);

			//NOTE:容量計算の関係でここでは読み込まない

			//拡張項目の数を読み込み
			int extensionCount = 0;
			// The count sets how many numbered groups are read; with prefix "C1." and count 2, the
			// keys run from C1.Extension.0.TypeName to C1.Extension.1.Value.
			reader.ReadInt32(key + "ExtensionCount", ref extensionCount);

			string typeName = null;
			string value = null;

			//拡張項目の読み込み
			for(int i = 0; i < extensionCount; ++i)
			{
				string lineKey = key + "Extension." + i.ToString() + ".";

				//拡張項目名の読み込み
				reader.ReadString(lineKey + "TypeName", ref typeName);

				//拡張項目名の読み込み成功
				if(!string.IsNullOrEmpty(typeName))
				{
					//拡張項目の値の読み込み
					reader.ReadString(lineKey + "Value", ref value);

					//拡張項目の値の読み込み成功
					if(!string.IsNullOrEmpty(value))
					{
						// Entries with an empty name or value are skipped. The dictionary is not
						// cleared first, so reading into a used instance overwrites entries with
						// matching names and keeps the rest.
						this.extensionColumnDatas[typeName] = value;
					}
				}
			}
		}

		/// <summary>
		/// 書き出し
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="key"></param>
		public void Write(DictionaryWriter writer, string key)
		{
			//回路情報
			writer.WriteEnum<ElectricCircuitType>(key + "CircuitType", this.CircuitType);

			//表示用回路番号 Prefix
			writer.WriteString(key + "CircuitNumberName", this.CircuitNumberName);

			//表示用回路番号 要素外一時付与 SubScript
			writer.WriteString(key + "CircuitNumberSubScript", this.CircuitNumberSubScript);

			//負荷名称
			writer.WriteString(key + "LoadName", this.LoadName);

			//電圧
			writer.WriteString(key + "Voltage", this.Voltage);

			//相種別
			writer.WriteEnum<ElectricPhaseType>(key + "PhaseType", this.PhaseType);

			//個別負荷容量[W]の手動入力値
			writer.WriteString(key + "LoadCapacityManual", this.loadCapacityManual);
			
			//配下の個別負荷容量を集計した値
			writer.WriteString(key + "LoadCapacityAutoSum", this.loadCapacityAutoSum);

			//個別負荷容量[W]
			writer.WriteString(key + "LoadCapacityIndividual", this.loadCapacityIndividual);

			//配下の個別負荷部品数
			writer.WriteInt32(key + "PartsCount", this.partsCount);

			//NOTE:容量計算の関係でここでは書き出さない

			//拡張項目の書き出し
			int count = this.extensionColumnDatas.Count;
			// The stored count is the dictionary's full Count, taken before the loop below filters
			// out empty names and values.
			writer.WriteInt32(key + "ExtensionCount", count);

			// The index advances only for entries that are written, so the written groups are
			// numbered 0, 1, 2 without gaps, the layout Read walks through.
			int index = 0;

			foreach(string columnName in this.extensionColumnDatas.Keys)
			{
				if(string.IsNullOrEmpty(columnName))
				{
					continue;
				}

				string value = this.extensionColumnDatas[columnName];
				if(string.IsNullOrEmpty(value))
				{
					continue;
				}

				string lineKey = key + "Extension." + index.ToString() + ".";

				//拡張項目名の書き出し
				writer.WriteString(lineKey + "TypeName", columnName);

				//拡張項目の値の書き出し
				writer.WriteString(lineKey + "Value", value);

				++index;
			}
		}

		/// <summary>
		/// インスタンスのコピー
		/// </summary>
		/// <param name="source"></param>
		public void Copy(ElectricBoardManagementCircuitNumberInfo source)
		{
			//個別負荷その他情報
			this.CircuitType = source.CircuitType;
			this.CircuitNumberName = source.CircuitNumberName;
			this.CircuitNumberSubScript = source.CircuitNumberSubScript;
			this.LoadName = source.LoadName;
			this.Voltage = source.Voltage;
			this.PhaseType = source.PhaseType;
			this.loadCapacityManual = source.loadCapacityManual;
			this.loadCapacityAutoSum = source.loadCapacityAutoSum;
			this.loadCapacityIndividual = source.loadCapacityIndividual;
			this.partsCount = source.partsCount;
			// The pending input is copied too, even though Read and Write do not store it.
			this.inputLoadCapacityIndividual = source.inputLoadCapacityIndividual;

			//拡張項目のコピー
			this.extensionColumnDatas.Clear();

			// This dictionary is cleared and refilled rather than replaced, so the copy never
			// shares the source's dictionary instance.
			foreach(string columnName in source.extensionColumnDatas.Keys)
			{
				this.extensionColumnDatas[columnName] = source.extensionColumnDatas[columnName];
			}
		}

		/// <summary>
		/// 複製インスタンスの作成
		/// </summary>
		/// <returns></returns>
		public ElectricBoardManagementCircuitNumberInfo Clone()
		{
			ElectricBoardManagementCircuitNumberInfo ret = new ElectricBoardManagementCircuitNumberInfo();

			// The constructor has already created an empty dictionary, which Copy then fills.
			ret.Copy(this);

			return ret;
		}
		
		
		/// <summary>
		/// 比較（記憶用）
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		[return : MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object source)
		{
			// Null or an object of any other type is unequal.
			ElectricBoardManagementCircuitNumberInfo sourceObject = source as ElectricBoardManagementCircuitNumberInfo;

			if(null == sourceObject)
			{
				return false;
			}

			// Fields are checked one at a time, returning at the first difference. The pending
			// input is compared as well, so two objects that differ only in an unapplied input are
			// unequal.
			if(!StringConvert.IsEqualString(this.CircuitNumberName, sourceObject.CircuitNumberName))
			{
				return false;
			}

			if(!StringConvert.IsEqualString(this.CircuitNumberSubScript, sourceObject.CircuitNumberSubScript))
			{
				return false;
			}

			if(this.CircuitType != sourceObject.CircuitType)
			{
				return false;
			}

			if(!StringConvert.IsEqualString(this.loadCapacityManual, sourceObject.loadCapacityManual))
			{
				return false;
			}

			if(!StringConvert.IsEqualString(this.LoadName, sourceObject.LoadName))
			{
				return false;
			}

			if(this.PhaseType != sourceObject.PhaseType)
			{
				return false;
			}

			if(!StringConvert.IsEqualString(this.Voltage, sourceObject.Voltage))
			{
				return false;
			}

			if(!StringConvert.IsEqualString(this.loadCapacityAutoSum, sourceObject.loadCapacityAutoSum))
			{
				return false;
			}

			if(!StringConvert.IsEqualString(this.loadCapacityIndividual, sourceObject.loadCapacityIndividual))
			{
				return false;
			}

			if(this.partsCount != sourceObject.partsCount)
			{
				return false;
			}

			if(!StringConvert.IsEqualString(this.inputLoadCapacityIndividual, sourceObject.inputLoadCapacityIndividual))
			{
				return false;
			}

			//拡張項目の比較
			if(this.extensionColumnDatas.Count != sourceObject.extensionColumnDatas.Count)
			{
				return false;
			}

			string sourceData = null;
			// With equal counts, it is enough that every key here exists in the source with an
			// equal value, because dictionary keys are unique.
			foreach(string columnName in this.extensionColumnDatas.Keys)
			{
				if(!sourceObject.extensionColumnDatas.TryGetValue(columnName, out sourceData))
				{
					return false;
				}

				if(!StringConvert.IsEqualString(this.extensionColumnDatas[columnName], sourceData))
				{
					return false;
				}
			}

			return true;
		}

	}
}
