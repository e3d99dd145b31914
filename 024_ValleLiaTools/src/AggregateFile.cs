/*
 * Holds the settings of one pickup-aggregation file: an ordered list of categories
 * (AggregateFileBunrui), plus unit tables and length-pickup options per trade. The lists offered
 * to the user (materials, units, rounding) are rebuilt on every read. Queries such as
 * ContainsGroupKey scan every category. Clone and the bunrui Clone make deep copies, so an edited
 * copy leaves the saved file's objects untouched. Translation maps titles and data through a
 * dictionary and gathers the words it could not find.
 */
using System;
using System.Collections.Generic;


namespace ValleLia.Tools
{
	/// <summary>
	/// 拾い集計のファイル１件分です。分類（AggregateFileBunrui）の並びと、単位や電線の長さの
	/// 拾い方の設定を持ちます。AggregateFiles が BinaryFormatter で保存します。
	/// </summary>
	[Serializable]
	public class AggregateFile
	{
		/// <summary>電線の長さの拾い方です。</summary>
		public enum LengthType
		{
			/// <summary>
			/// BinaryFormatter saves enum fields as their numbers, so inserting or reordering
			/// members changes the meaning of saved files.
			/// </summary>
			StraightLine,
			Straight,
			Square,
			Right,
			RightAngle,
			Angle,
			Shortest,
			NormalMaxLength,
		}

		/// <summary>集約項目の値リストの名前です。</summary>
		public const string AggregateMaterial = "AggregateMaterial";

		/// <summary>電気の集約項目です。</summary>
		public static string[] ElectricMaterialList
		{
			// A new array on each read, so callers may change it without affecting other callers.
			get { return new string[] { "ケーブルラック", "ケーブルダクト", "レースウェイ", "バスダクト", "電線管", "ケーブル", "ボックス", "電気配線" }; }
		}

		/// <summary>電気の単位です。</summary>
		public static ValueList ElectricUnitList
		{
			get
			{
				ValueList list = new ValueList();
				foreach (string unit in new string[] { "長さ ( mm )", "長さ ( m )", "本数 ( 本 )" })
				{
					list.Add(new ValueListItem(unit, unit));
				}
				return list;
			}
		}

		/// <summary>値の丸め方です（桁数ごとに四捨五入・切上げ・切捨て）。</summary>
		public static ValueList ValueRoundList
		{
			get
			{
				ValueList list = new ValueList();
				// Rounding method is the outer loop, so the 15 items run in method order: "1,000
				// (四捨五入)", "1,000.1 (四捨五入)" … "1,000.0001 (切捨て)".
				foreach (string method in new string[] { "四捨五入", "切上げ", "切捨て" })
				{
					foreach (string digits in new string[] { "1,000", "1,000.1", "1,000.01", "1,000.001", "1,000.0001" })
					{
						string name = digits + " (" + method + ")";
						list.Add(new ValueListItem(name, name));
					}
				}
				return list;
			}
		}

		/// <summary>
		/// Kept private so all changes go through the members below; BinaryFormatter still saves it
		/// because it serializes private fields.
		/// </summary>
		private List<AggregateFileBunrui> bunruis = new List<AggregateFileBunrui>();

		/// <summary>ファイル名（表示名）です。</summary>
		public string FileName;
		/// <summary>配管の材料ごとの単位です。</summary>
		public Dictionary<string, string> PipeUnits = new Dictionary<string, string>();
		/// <summary>ダクトの材料ごとの単位です。</summary>
		public Dictionary<string, string> DuctUnits;
		/// <summary>電気の材料ごとの単位です。</summary>
		public Dictionary<string, string> ElectricUnits;
		/// <summary>電線の長さの拾い方です。</summary>
		public LengthType ElWireLengthType;
		/// <summary>レイヤーごとの電線の長さの拾い方です。</summary>
		public Dictionary<string, LengthType> ElectricWireSepSetting;
		/// <summary>電気の高さ分を含めます。</summary>
		public bool IsElHeight;
		/// <summary>電気の余長を含めます。</summary>
		public bool IsElExtraLength;
		/// <summary>電気の長さを芯々で拾います。</summary>
		public bool IsLengthCenterElectric;
		/// <summary>配管の長さを芯々で拾います。</summary>
		public bool IsLengthCenterPipe;
		/// <summary>スパイラルダクトの長さを芯々で拾います。</summary>
		public bool IsLengthCenterSpiral;
		/// <summary>スリーブの長さを拾います。</summary>
		public bool IsSleeveLength;
		/// <summary>支持材を部材ごとに拾います。</summary>
		public bool IsEachPrimitiveSupport;
		/// <summary>鋼材の支持材を部材ごとに拾います。</summary>
		public bool IsEachPrimitiveSupportSteel;

		/// <summary>分類の数です。</summary>
		public int Count
		{
			get { return bunruis.Count; }
		}

		/// <summary>指定したインデックスの分類です。</summary>
		public AggregateFileBunrui this[int index]
		{
			get { return bunruis[index]; }
		}

		/// <summary>分類をすべて除きます。</summary>
		public void Clear()
		{
			bunruis.Clear();
		}

		/// <summary>分類を末尾に追加します。</summary>
		public void Add(AggregateFileBunrui bunrui)
		{
			bunruis.Add(bunrui);
		}

		/// <summary>分類を指定したインデックスへ挿入します。</summary>
		public void Insert(int index, AggregateFileBunrui bunrui)
		{
			bunruis.Insert(index, bunrui);
		}

		/// <summary>
		/// 分類キーが bunruiKey で、グループ groupKey を持つ分類すべてに、まだ無ければ group の複製を加えます。
		/// </summary>
		public void AddGroup(string bunruiKey, string groupKey, AggregateInfosGroup group)
		{
			foreach (AggregateFileBunrui bunrui in bunruis)
			{
				// Requires the category key to match, the anchor group groupKey to be present and
				// group.Key to be absent, so a repeated call adds nothing; each category gets its
				// own clone.
				if (bunrui.Bunrui.Key == bunruiKey && bunrui.Bunrui.get_Group(groupKey) != null && bunrui.Bunrui.get_Group(group.Key) == null)
				{
					bunrui.Bunrui.AddGroup(group.Clone());
				}
			}
		}

		/// <summary>いずれかの分類がグループキーを持つかどうかです。</summary>
		public bool ContainsGroupKey(string groupKey)
		{
			foreach (AggregateFileBunrui bunrui in bunruis)
			{
				if (bunrui.Bunrui.get_Group(groupKey) != null) return true;
			}
			return false;
		}

		/// <summary>いずれかの分類の記述が項目キーを持つかどうかです。</summary>
		public bool ContainsItemKey(string itemKey)
		{
			foreach (AggregateFileBunrui bunrui in bunruis)
			{
				if (bunrui.Data.ContainsItemKey(itemKey)) return true;
			}
			return false;
		}

		/// <summary>辞書で名称を対訳に変換します。</summary>
		public void Translation(Dictionary<string, string> words, StringCollection lostWords)
		{
			foreach (AggregateFileBunrui bunrui in bunruis)
			{
				bunrui.Translation(words, lostWords);
			}
		}

		/// <summary>複製です。</summary>
		public AggregateFile Clone()
		{
			// MemberwiseClone copies FileName and the value fields, but would share the list and
			// dictionaries, so those are replaced with copies next.
			AggregateFile clone = (AggregateFile)MemberwiseClone();
			clone.bunruis = new List<AggregateFileBunrui>();
			foreach (AggregateFileBunrui bunrui in bunruis)
			{
				clone.bunruis.Add(bunrui.Clone());
			}
			clone.PipeUnits = CloneDictionary(PipeUnits);
			clone.DuctUnits = CloneDictionary(DuctUnits);
			clone.ElectricUnits = CloneDictionary(ElectricUnits);
			clone.ElectricWireSepSetting = CloneDictionary(ElectricWireSepSetting);
			return clone;
		}

		private static Dictionary<string, T> CloneDictionary<T>(Dictionary<string, T> source)
		{
			// A shallow copy is enough because the values are strings or enum values.
			return source == null ? null : new Dictionary<string, T>(source);
		}

		public override string ToString()
		{
			return FileName;
		}
	}

	/// <summary>
	/// 拾い集計のファイルの分類１件分です。集計する分類（グループ）と、記述の並び（Data）、
	/// 対象の用途を持ちます。
	/// </summary>
	[Serializable]
	public class AggregateFileBunrui
	{
		/// <summary>表題（シート名）です。</summary>
		public string Title;
		/// <summary>集計する分類とグループです。</summary>
		public AggregateInfosBunrui Bunrui = new AggregateInfosBunrui();
		/// <summary>記述の並びの根です。</summary>
		public AggregateFileData Data = new AggregateFileData();
		/// <summary>対象の用途（"分類|用途"）です。</summary>
		public Queue<string> Purpose = new Queue<string>();

		/// <summary>記述を根の下に追加します。</summary>
		public void Add(AggregateFileData data)
		{
			Data.Add(data);
		}

		/// <summary>
		/// 古い版のファイルの分類を現在の拾い集計情報に合わせます（分類とグループの名称・単位を引き直します）。
		/// </summary>
		public void ConvertFile(AggregateInfos infos, uint version)
		{
			// A category key that the current information no longer has leaves the category as
			// read.
			AggregateInfosBunrui current = infos.get_Bunrui(Bunrui.Key);
			if (current == null) return;
			Bunrui.Name = current.Name;
			for (int index = 0; index < Bunrui.GroupCount; index++)
			{
				AggregateInfosGroup group = Bunrui.get_Group(index);
				AggregateInfosGroup currentGroup = current.get_Group(group.Key);
				// Groups missing from the current information keep their old name and unit.
				if (currentGroup != null)
				{
					group.Name = currentGroup.Name;
					group.Unit = currentGroup.Unit;
				}
			}
		}

		/// <summary>辞書で名称を対訳に変換します。</summary>
		public void Translation(Dictionary<string, string> words, StringCollection lostWords)
		{
			string val;
			if (!string.IsNullOrEmpty(Title))
			{
				// A title missing from the dictionary is listed once in lostWords and marked with
				// pluses, e.g. "配管" becomes "++配管++".
				if (!words.TryGetValue(Title, out val))
				{
					if (!lostWords.Contains(Title)) lostWords.Add(Title);
					val = "++" + Title + "++";
				}
				Title = val;
			}
			// Words missing from the data are gathered separately and then merged, so lostWords
			// never gets duplicates.
			System.Collections.Specialized.StringCollection dataLostWords = new System.Collections.Specialized.StringCollection();
			Data.Translation(words, dataLostWords);
			foreach (string word in dataLostWords)
			{
				if (!lostWords.Contains(word)) lostWords.Add(word);
			}
		}

		/// <summary>複製です。</summary>
		public AggregateFileBunrui Clone()
		{
			AggregateFileBunrui clone = new AggregateFileBunrui();
			clone.Title = Title;
			clone.Bunrui = Bunrui.Clone();
			clone.Data = Data.Clone();
			// The copied queue keeps the order of the purposes.
			clone.Purpose = new Queue<string>(Purpose);
			return clone;
		}

		public override string ToString()
		{
			return Title;
		}
	}
}
