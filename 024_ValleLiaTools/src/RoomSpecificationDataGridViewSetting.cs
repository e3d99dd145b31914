using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ValleLia.Tools
{
	/// <summary>
	/// Class to manage the setting of RoomSpecificationDataGridView.
	/// </summary>
	public class RoomSpecificationDataGridViewSetting
	{
		private Dictionary<string, int> columnWidthDict;
		private string[] sortKeys;
		private bool[] ascOrderFlags;

		/// <summary>
		/// Initialize this class.
		/// </summary>
		public RoomSpecificationDataGridViewSetting()
		{
			this.columnWidthDict = new Dictionary<string, int>();

			// ソートのキーのデフォルト値を設定しておく
			this.sortKeys = new string[5];
			this.sortKeys[0] = "フロア名";
			this.sortKeys[1] = "部屋名";
			for (int i = 2; i < this.sortKeys.Length; ++i)
			{
				// "なし" marks an unused level, and EnableKeyCount stops at the first one.
				this.sortKeys[i] = "なし";
			}
			this.ascOrderFlags = new bool[5];

			// 昇順降順の初期化
			for (int i = 0; i < this.ascOrderFlags.Length; ++i)
			{
				this.ascOrderFlags[i] = true;
			}
		}	// public RoomSpecificationDataGridViewSetting()

		/// <summary>
		/// Indicates the effective number of keys.
		/// </summary>
		public int EnableKeyCount
		{
			get
			{
				// Keys after the first "なし" are ignored. With defaults (floor, room, なし, なし, なし)
				// this gives 2.
				for (int i = 0; i < this.sortKeys.Length; ++i)
				{
					// 最初に「なし」が出て来た場所が、有効なキーの終端の次の位置になる
					if (this.sortKeys[i] == "なし")
					{
						// 実在するキーの数分戻る
						return i;
					}
				}

				// 「なし」が無いので全て有効
				return this.sortKeys.Length;
			}
		}	// public int EnableKeyCount

		/// <summary>
		/// Indicates the arraylist of sorting key.
		/// </summary>
		public string get_Key(int index)
		{
			// インデックス大丈夫？
			if (index < 0 || index >= this.sortKeys.Length)
			{
				// Out-of-range reads return null instead of throwing.
				return null;
			}

			// 大丈夫だったので設定
			return this.sortKeys[index];
		}	// public string get_Key(int index)

		/// <summary>
		/// Sets the sorting key at the index.
		/// </summary>
		public void set_Key(int index, string value)
		{
			// インデックス大丈夫？
			if (index < 0 || index >= this.sortKeys.Length)
			{
				// Out-of-range writes are silently ignored.
				return;
			}

			// 大丈夫だったので設定
			this.sortKeys[index] = value;
		}	// public void set_Key(int index, string value)

		/// <summary>
		/// Indicates the arraylist of enable ascending sorting by key.
		/// </summary>
		public bool get_AscOrder(int index) { return this[index]; }
		public void set_AscOrder(int index, bool value) { this[index] = value; }

		public bool this[int index]
		{
			get
			{
				// インデックス大丈夫？
				if (index < 0 || index >= this.ascOrderFlags.Length)
				{
					return true;
				}

				// 大丈夫だったので設定
				return this.ascOrderFlags[index];
			}	// get

			set
			{
				// インデックス大丈夫？
				if (index < 0 || index >= this.ascOrderFlags.Length)
				{
					return;
				}

				// 大丈夫だったので設定
				this.ascOrderFlags[index] = value;
			}	// set
		}	// public bool this[int index]

		/// <summary>
		/// Indicates the arraylist of columns width.
		/// </summary>
		public Dictionary<string, int> ColumnWidthDict
		{
			// The live dictionary is returned, so callers change the stored widths directly.
			get { return this.columnWidthDict; }
		}

		/// <summary>
		/// Read the setting data.
		/// </summary>
		/// <param name="baseKey">Base setting key</param>
		/// <param name="settings">Setting provider pointer.</param>
		/// <returns>true = is seccess. Others, is failure.</returns>
		public bool Load(string baseKey, SettingsProvider settings)
		{
			string key = null;
			string dummy = null;

			// カラム幅の情報を削除しておく
			this.columnWidthDict.Clear();

			int columnWidthCount = 0;
			string tempKey;
			tempKey = baseKey + ".ColumnWidthDictCount";
			// Keys are read by position; if two entries hold the same name, the later width wins.
			settings.GetValue(tempKey, ref columnWidthCount);
			for (int i = 0; i < columnWidthCount; ++i)
			{
				key = "";
				string key_key = baseKey + ".ColumnWidthDict." + i + ".Key";
				settings.GetValue(key_key, ref key);
				string tempKey2 = key;

				int width = 0;
				string width_key = baseKey + ".ColumnWidthDict." + i + ".Value";
				settings.GetValue(width_key, ref width);
				this.columnWidthDict[tempKey2] = width;
			}	// for (int i = 0; i < columnWidthCount; ++i)

			int sortKeyCount = 0;
			string tempKey3;
			tempKey3 = baseKey + ".SortKeysCount";
			settings.GetValue(tempKey3, ref sortKeyCount);

			// とりあえず今が何でもゼロからカウントするのでこの実装
			int j;
			// Reading stops at five even if the store holds more; levels not stored keep their
			// current values and are not reset.
			for (j = 0; j < sortKeyCount && j < this.sortKeys.Length; ++j)
			{
				dummy = "";
				// ソートのキーを取得しておく
				string sortkey_key = baseKey + ".SortKey." + j;
				settings.GetValue(sortkey_key, ref dummy);
				// 読み込めたら設定しておく
				this.sortKeys[j] = dummy;
			}	// for (j = 0; j < sortKeyCount && j < this.sortKeys.Length; ++j)

			// ソートの最大数を取得
            int flagCount = 0;
			tempKey3 = baseKey + ".AscOrderFlagsCount";
			settings.GetValue(tempKey3, ref flagCount);

			// とりあえず今が何でもゼロからカウントするのでこの実装
            for (j = 0; j < flagCount && j < this.ascOrderFlags.Length; ++j)
			{
				// A flag missing from the store loads as ascending.
				bool temp = true;

				// 昇順フラグを取得しておく
				string Flag_key = baseKey + ".AscOrderFlag." + j;
				settings.GetValue(Flag_key, ref temp);
				// 読み込めたら設定しておく
				this.ascOrderFlags[j] = temp;
			}	// for (j = 0; j < flagCount && j < this.ascOrderFlags.Length; ++j)

			return true;
		}	// public bool Load(string baseKey, SettingsProvider settings)

		/// <summary>
		/// Write the setting data.
		/// </summary>
		/// <param name="baseKey">Base setting key</param>
		/// <param name="settings">Setting provider pointer.</param>
		public void Save(string baseKey, SettingsProvider settings)
		{
			int columnWidthCount = this.columnWidthDict.Count;
			string tempKey;
			tempKey = baseKey + ".ColumnWidthDictCount";
			settings.SetValue(tempKey, columnWidthCount);
			// スタート地点をゼロに設定しておく（最初だけ常に０を利用）
			int i = 0;
			// Entries are numbered in dictionary enumeration order; Load only needs the Key/Value
			// pairs that share an index to line up.
			foreach (string key in this.columnWidthDict.Keys)
			{
				string key_key = baseKey + ".ColumnWidthDict." + i + ".Key";
				settings.SetValue(key_key, key);
				int width = this.columnWidthDict[key];
				string width_key = baseKey + ".ColumnWidthDict." + i + ".Value";
				settings.SetValue(width_key, width);
				++i;
			}	// foreach (string key in this.columnWidthDict.Keys)

			// フロア表示画面のソートキーの有効数を保存しておく
			int sortKeyCount = this.sortKeys.Length;
			string tempKey2;
			tempKey2 = baseKey + ".SortKeysCount";
			settings.SetValue(tempKey2, sortKeyCount);
			// スタート地点をゼロに設定しておく（最初だけ常に０を利用）
			i = 0;
			for (i = 0; i < this.sortKeys.Length; ++i)
			{
				// ソートのキーを保存しておく
				string sortkey = this.sortKeys[i];
				string sortkey_key = baseKey + ".SortKey." + i;
				settings.SetValue(sortkey_key, sortkey);
			}	// for (i = 0; i < this.sortKeys.Length; ++i)

			// フロア表示画面の昇順降順フラグのキーの有効数を保存しておく
			int flagCount = this.ascOrderFlags.Length;
			tempKey2 = baseKey + ".AscOrderFlagsCount";
			settings.SetValue(tempKey2, flagCount);
			// スタート地点をゼロに設定しておく（最初だけ常に０を利用）
			i = 0;
			for (i = 0; i < this.ascOrderFlags.Length; ++i)
			{
				// 昇順フラグを保存しておく
				bool ascending = this.ascOrderFlags[i];
				string flag_key = baseKey + ".AscOrderFlag." + i;
				settings.SetValue(flag_key, ascending);
			}	// for (i = 0; i < this.ascOrderFlags.Length; ++i)
		}	//  public void Save(string baseKey, SettingsProvider settings)

		/// <summary>
		/// Clone to this class instance.
		/// </summary>
		/// <returns>Cloned class instance.</returns>
		public RoomSpecificationDataGridViewSetting Clone()
		{
			RoomSpecificationDataGridViewSetting clone = new RoomSpecificationDataGridViewSetting();

			clone.Copy(this);

			return clone;
		}	// public RoomSpecificationDataGridViewSetting Clone()

		/// <summary>
		/// Copy to clone the member.
		/// </summary>
		/// <param name="source">Copy source instance.</param>
		public void Copy(RoomSpecificationDataGridViewSetting source)
		{
			// カラム幅の情報を削除しておく
			this.columnWidthDict.Clear();
			// Widths are ints, so copying the dictionary entries is enough for a full copy.
			foreach (string key in source.columnWidthDict.Keys)
			{
				this.columnWidthDict[key] = source.columnWidthDict[key];
			}

			// Both arrays are fixed at 5 in every instance, so indexing source with this length
			// stays in range.
			for (int i = 0; i < this.sortKeys.Length; ++i)
			{
				this.sortKeys[i] = source.sortKeys[i];
			}

			for (int i = 0; i < this.ascOrderFlags.Length; ++i)
			{
				this.ascOrderFlags[i] = source.ascOrderFlags[i];
			}
		}	// public void Copy(RoomSpecificationDataGridViewSetting source)

		/// <summary>
		/// Equals this values.
		/// </summary>
		/// <param name="source">This vectors agains by source.</param>
		/// <returns></returns>
		public bool Equals(RoomSpecificationDataGridViewSetting source)
		{
			// カラムの数が違ってたら即返し
			int count = source.columnWidthDict.Count;
			if (this.columnWidthDict.Count != count)
			{
				return false;
			}
			// Equal counts plus every source key present with the same width means the two
			// dictionaries match.
			foreach (string key1 in source.columnWidthDict.Keys)
			{
				if (!this.columnWidthDict.ContainsKey(key1))
				{
					return false;
				}
				else
				{
					int value1 = source.columnWidthDict[key1];
					if (this.columnWidthDict[key1] != value1)
					{
						return false;
					}
				}
			}	// foreach (string key1 in source.columnWidthDict.Keys)

			for (int i = 0; i < this.sortKeys.Length; ++i)
			{
				if (this.sortKeys[i] != source.sortKeys[i])
				{
					return false;
				}
			}

			int length = this.ascOrderFlags.Length;
			for (int i = 0; i < length; ++i)
			{
				if (this.ascOrderFlags[i] != source.ascOrderFlags[i])
				{
					return false;
				}
			}

			return true;
		}	// public bool Equals(RoomSpecificationDataGridViewSetting source)
	}	// public class RoomSpecificationDataGridViewSetting
}	// namespace ValleLia.Tools
