/*
 * Keeps, for one property key, an ordered list of name-and-color entries, with names matched
 * exactly by linear search, and offers lookup, add, remove, merge and clone over that list. Add
 * rejects a second entry with the same non-empty name, but the constructors, the setter of the
 * string indexer and Load add entries without that check. Settings are stored through a
 * SettingsProvider: the key-based Save writes the property key, the entry count and each entry
 * under an index prefix, and the key-based Load reads the same layout back. The file-based Load
 * and Save wrap these with an empty prefix.
 */
namespace ValleLia.Tools
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Collections.Generic;

	/// <summary>
	/// 色付きで属性情報のリストを表示させるための、色セットリスト
	/// </summary>
	[Serializable]
	public class CheckCustomPropertyColorSetting : IEnumerable
	{
		private String propertyID;
		private List<CheckCustomPropertyColorData> colorDatas;

		/// <summary>
		/// クローン生成のためのコンストラクタ
		/// </summary>
		/// <param name="source">複製元</param>
		public CheckCustomPropertyColorSetting(CheckCustomPropertyColorSetting source)
		{
			// Each entry is cloned, so editing a color in the copy leaves the source unchanged;
			// clones are added directly, so duplicate names in the source are kept, unlike Clone,
			// which goes through Add.
			this.propertyID = source.propertyID;
			this.colorDatas = new List<CheckCustomPropertyColorData>();
			foreach (CheckCustomPropertyColorData data in source.colorDatas)
			{
				this.colorDatas.Add(data.Clone());
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="propertySetting">属性設定</param>
		public CheckCustomPropertyColorSetting(CustomPropertySetting propertySetting)
		{
			// Only the key is taken from the property setting; the entry list starts empty.
			this.propertyID = propertySetting.UniqueKey;
			this.colorDatas = new List<CheckCustomPropertyColorData>();
		}


		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="propertyID">属性キー</param>
		/// <param name="candidateList">属性キーに対するプロパティのリスト</param>
		public CheckCustomPropertyColorSetting(String propertyID, List<String> candidateList)
		{
			this.propertyID = propertyID;
			this.colorDatas = new List<CheckCustomPropertyColorData>();
			CheckCustomPropertyColorData data;
			// Makes one entry per candidate, each with Color.Empty, in list order; duplicate
			// candidates give duplicate entries.
			foreach (String element in candidateList)
			{
				data 
					= new CheckCustomPropertyColorData(element);
				this.colorDatas.Add(data);
			}
		}
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="propertyID">属性キー</param>
		/// <param name="candidate">属性キーに対する単一プロパティ</param>
		public CheckCustomPropertyColorSetting(String propertyID, String candidate)
		{
			this.propertyID = propertyID;
			this.colorDatas = new List<CheckCustomPropertyColorData>();
			CheckCustomPropertyColorData data
				= new CheckCustomPropertyColorData(candidate);
			this.colorDatas.Add(data);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="propertyID">属性キー</param>
		public CheckCustomPropertyColorSetting(String propertyID)
		{
			this.propertyID = propertyID;
			this.colorDatas = new List<CheckCustomPropertyColorData>();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public CheckCustomPropertyColorSetting()
		{
			this.colorDatas = new List<CheckCustomPropertyColorData>();
		}

		/// <summary>
		/// 属性キー
		/// </summary>
		public String PropertyID
		{
			get { return this.propertyID; }
			set { this.propertyID = value; }
		}

		/// <summary>
		/// インデックスの添え字アクセス
		/// </summary>
		public CheckCustomPropertyColorData this[int index]
		{
			get
			{
				// An index out of range returns null instead of throwing, so callers must check
				// the result.
				if (index >= 0 && index < this.colorDatas.Count)
				{
					return this.colorDatas[index];
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// 名称の添え字アクセス
		/// </summary>
		public CheckCustomPropertyColorData this[String dataName]
		{
			get
			{
				// Returns the first entry whose name equals dataName exactly (ordinal and
				// case-sensitive), or null if none does.
				foreach (CheckCustomPropertyColorData data in this.colorDatas)
				{
					if (data.Name == dataName)
					{
						return data;
					}
				}
				return null;
			}
			set
			{
				// The setter replaces the first entry with that name in place, keeping its
				// position, or appends the value; it does not check the value for null or for a
				// name that differs from dataName.
				for (int index = 0; index < this.colorDatas.Count; ++index)
				{
					if (this.colorDatas[index].Name == dataName)
					{
						this.colorDatas[index] = value;
						return;
					}
				}
				this.colorDatas.Add(value);
			}
		}

		/// <summary>個数</summary>
		public int Count
		{
			get { return this.colorDatas.Count; }
		}

		/// <summary>
		/// IEnumerableのインターフェース
		/// </summary>
		/// <returns>変更を受けるイテレータ</returns>
		public virtual IEnumerator GetEnumerator()
		{
			// The enumerator yields the stored entries themselves, so changing their colors during
			// a loop is fine, but adding or removing entries during enumeration makes the list
			// enumerator throw InvalidOperationException.
			return this.colorDatas.GetEnumerator();
		}

		/// <summary>
		/// 文字列変換
		/// </summary>
		/// <returns>文字列</returns>
		public override String ToString()
		{
			return this.propertyID;
		}

		/// <summary>
		/// 名称が入っているかどうか
		/// </summary>
		/// <param name="name">名称</param>
		/// <returns>入っているならtrue</returns>
		public Boolean Contains(String name)
		{
			foreach (CheckCustomPropertyColorData data in this.colorDatas)
			{
				if (data.Name == name)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>追加</summary>
		/// <param name="data">色データ</param>
		/// <returns>成功したらtrue。失敗したらfalse。</returns>
		public Boolean Add(CheckCustomPropertyColorData data)
		{
			if (data == null)
			{
				return false;
			}
			// Entries with null or empty names skip the duplicate check, so any number of unnamed
			// entries can be added.
			if (!String.IsNullOrEmpty(data.Name))
			{
				if (this.Contains(data.Name))
				{//既に同じ者があったらダメ
					return false;
				}
			}
			this.colorDatas.Add(data);
			return true;
		}

		/// <summary>
		/// クリア
		/// </summary>
		public void Clear()
		{
			this.colorDatas.Clear();
		}

		/// <summary>
		/// 削除
		/// </summary>
		/// <param name="name">名称</param>
		/// <returns>削除できたらtrue</returns>
		public Boolean Remove(String name)
		{
			// Only the first entry with the given name is removed; later duplicates stay.
			int index = this.IndexOf(name);
			if (index >= 0)
			{
				this.RemoveAt(index);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 添え字を返す
		/// </summary>
		/// <param name="name">名称</param>
		/// <returns>見つからなければ-1</returns>
		public int IndexOf(String name)
		{
			for (int index = 0; index < this.colorDatas.Count; ++index)
			{
				if (this.colorDatas[index].Name == name)
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// 添え字指定で削除
		/// </summary>
		/// <param name="index">添え字</param>
		public void RemoveAt(int index)
		{
			// An out-of-range index leaves the list unchanged and raises no error.
			if (index >= 0 && index < this.colorDatas.Count)
			{
				this.colorDatas.RemoveAt(index);
			}
			return;
		}

		/// <summary>
		/// 結合
		/// </summary>
		/// <param name="setting">目標</param>
		/// <param name="overWrite">目標の内容を上書きするならtrue。原設定を優先するならfalse。</param>
		public void Marge(CheckCustomPropertyColorSetting setting, Boolean overWrite)
		{
			// Matching is by name: an existing entry keeps its name and position and takes the
			// incoming color only when overWrite is true, and new names are appended as clones, so
			// later edits to setting do not reach this one. For example, if this holds A red and
			// setting holds A blue and B green, overWrite false gives A red, B green, and true
			// gives A blue, B green.
			foreach (CheckCustomPropertyColorData data in setting)
			{
				if (this.Contains(data.Name))
				{//同名のものがあったら、
					if (overWrite)
					{
						this[data.Name].Color = data.Color;
					}
				}
				else
				{
					this.Add(data.Clone());
				}
			}
		}

		/// <summary>
		/// クローンを作る
		/// </summary>
		public virtual CheckCustomPropertyColorSetting Clone()
		{
			// Unlike the copy constructor, entries go through Add, so a second entry with a
			// non-empty name already in use is left out of the clone.
			CheckCustomPropertyColorSetting setting
				= new CheckCustomPropertyColorSetting();

			setting.propertyID = this.propertyID;
			foreach (CheckCustomPropertyColorData data in this.colorDatas)
			{
				setting.Add(data.Clone());
			}
			return setting;
		}

		/// <summary>
		/// 利用される値を得る
		/// </summary>
		public StringCollection GetUsingNames()
		{
			StringCollection list = new StringCollection();
			// Null or empty names are left out; duplicates and order are kept.
			foreach (CheckCustomPropertyColorData data in this.colorDatas)
			{
				if (!String.IsNullOrEmpty(data.Name))
				{
					list.Add(data.Name);
				}
			}
			return list;
		}

		/// <summary>
		/// データを追加または更新する
		/// </summary>
		/// <param name="data">値</param>
		/// <param name="addFlag">値に該当する設定がなくても追加するならtrue</param>
		public void SetCheckCustomPropertyColorData(
			CheckCustomPropertyColorData data, Boolean addFlag)
		{
			// Every entry with the matching name gets the new color, not only the first; if none
			// matched, the passed object itself is added, not a clone, so later changes to it show
			// in this setting.
			if (addFlag)
			{
				Boolean found = false;
				foreach (CheckCustomPropertyColorData data1 in this)
				{
					if (data1.Name == data.Name)
					{
						data1.Color = data.Color;
						found = true;
					}
				}
				if (!found)
				{
					this.Add(data);
				}
			}
			else
			{
				// Without addFlag an unknown name changes nothing.
				foreach (CheckCustomPropertyColorData data1 in this)
				{
					if (data1.Name == data.Name)
					{
						data1.Color = data.Color;
					}
				}
			}
		}

		/// <summary>
		/// ローディング
		/// </summary>
		/// <param name="filename">ファイル名</param>
		public Boolean Load(String filename)
		{
			// Any failure, from opening the file to reading or loading the settings, returns
			// false; the finally block closes the stream in every case.
			System.IO.FileStream stream = null;
			try
			{
				stream = System.IO.File.Open(
					filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);

				Boolean rc;
				SettingsProvider settings = new SettingsProvider();
				settings.Read(stream);
				// With an empty prefix the file's keys are "Name", "Count", "0.Name", "0.Color"
				// and so on, the layout Save(filename) writes.
				rc = this.Load("", settings);
				return rc;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				if (null != stream)
				{
					stream.Close();
				}
			}
		}
		/// <summary>
		/// ローディング
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="settings">設定群</param>
		public Boolean Load(string key, SettingsProvider settings)
		{
			const String suffixName = "Name";
			const String suffixCount = "Count";
			const String delimiter = "__";
			const String uncategorizedCategory = "UnCategorizedKey";
			Int32 count;
			String value, value2;

			value = "";
			String key2 = key + suffixName;
			settings.GetValue(key2, ref value);
			this.propertyID = value;
			//属性名がカテゴリ付でない場合、カテゴリを付ける。
			if (!String.IsNullOrEmpty(value))
			{
				// For example "Material" becomes "UnCategorizedKey__Material", while "Size__Width"
				// stays as it is; an empty key stays empty.
				if (!this.propertyID.Contains(delimiter))
				{
					String oldID = this.propertyID;
					this.propertyID 
						= uncategorizedCategory +
						delimiter + oldID;
				}
			}

			// A count of 0 loads no entries; entries are appended after any already in the list
			// and skip the duplicate check of Add, so a fresh load needs an empty setting.
			count = 0;
			value2 = key + suffixCount;
			settings.GetValue(value2, ref count);
			for (int i = 0; i < count; ++i)
			{
				CheckCustomPropertyColorData data
					= new CheckCustomPropertyColorData();
				value = ".";
				string defaultKey = key + i + value;
				data.Load(defaultKey, settings);
				this.colorDatas.Add(data);
			}
			return true;
		}


		/// <summary>
		/// セーブ
		/// </summary>
		/// <param name="filename">ファイル名</param>
		public Boolean Save(String filename)
		{
			System.IO.FileStream stream = null;
			try
			{
				// FileMode.Create replaces any existing file; all values are collected in the
				// provider first and then written in one Write call.
				stream = System.IO.File.Open(
					filename, System.IO.FileMode.Create, System.IO.FileAccess.Write);

				SettingsProvider settings = new SettingsProvider();
				this.Save("", settings);
				settings.Write(stream);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				if (null != stream)
				{
					stream.Close();
				}
			}
		}
		/// <summary>
		/// セーブ
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="settings">設定群</param>
		public void Save(string key, SettingsProvider settings)
		{
			const string suffixName = "Name";
			const string suffixCount = "Count";
			int count;
			String value, value2;

			// The property key is written as held, including any "UnCategorizedKey__" prefix that
			// Load added.
			value = this.propertyID;
			String key2 = key + suffixName;
			settings.SetValue(key2, value);

			// Load reads this count to know how many index prefixes to read; it equals the number
			// of entries saved below.
			count = this.colorDatas.Count;
			value2 = key + suffixCount;
			settings.SetValue(value2, count);

			int i = 0;
			foreach (CheckCustomPropertyColorData data in this.colorDatas)
			{
				value = ".";
				// Entry keys are the prefix plus index plus a valvavan, e.g. prefix "" and index 2 give
				// "2.Name"; Load rebuilds the same keys, so the order is preserved.
				string defaultKey = key + i + value;
				data.Save(defaultKey, settings);
				i += 1;
			}
		}

		/// <summary>
		/// 色定義全体を得る
		/// </summary>
		public List<CheckCustomPropertyColorData> GetColorDatas()
		{
			// The new list holds the same entry objects, so adding to it leaves this setting
			// unchanged, but color changes on its entries do not.
			List<CheckCustomPropertyColorData> list = new List<CheckCustomPropertyColorData>();
			foreach (CheckCustomPropertyColorData data in this)
			{
				list.Add(data);
			}
			return list;
		}
	}
}
