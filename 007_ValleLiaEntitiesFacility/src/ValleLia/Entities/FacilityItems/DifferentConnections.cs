/*
 * Keeps an ordered list of DifferentConnection objects and two DiameterType settings, and stores
 * them in a SettingsProvider. Save writes each connection's formatted string under numbered keys
 * from 1, plus a Count key. Load reads them back through the DifferentConnection string
 * constructor. Import copies those raw entries from one provider to another without parsing them.
 * Find and RemoveAt(string, int) pick connections by joint type, and SheetIDByLanguage passes the
 * language conversion on to every connection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.FacilityItems
{
	/// <summary>異種材継手のコレクション</summary>
	public class DifferentConnections : IEnumerable
	{
		/// <summary>ステンレス設定ルートセット</summary>
		private const string SettingPath = "StaticSettings.Facility.DifferentMaterial";
		/// <summary>異種材継手セット</summary>
		private List<DifferentConnection> connections;
		/// <summary>ステンレス管部材変更の符号</summary>
		private DiameterType susPartsChangeType;
		/// <summary>異種材継手のステンレス管径変更の符号</summary>
		private DiameterType susDifferentConnectionType;

		/// <summary>ステンレス管部材数値変更の符号タイプ</summary>
		public enum DiameterType
		{
			/// <summary>公称</summary>
			Nominal,
			/// <summary>外径</summary>
			Outer
		};

		/// <summary>コンストラクタ</summary>
		public DifferentConnections()
		{
			// Both diameter settings start as Nominal, and Load changes them only when the
			// settings hold the matching keys.
			this.connections = new List<DifferentConnection>();
			this.susPartsChangeType = DiameterType.Nominal;
			this.susDifferentConnectionType = DiameterType.Nominal;
		}

		/// <summary>Count</summary>
		public int Count
		{
			get
			{
				if (this.connections == null)
				{
					return 0;
				}

				return this.connections.Count;
			}
		}

		/// <summary>Connection</summary>
		/// <param name="index">インデックス</param>
		/// <returns>異種材継手</returns>
		[System.Runtime.CompilerServices.IndexerName("Connection")]
		public DifferentConnection this[int index]
		{
			// Out-of-range reads return null and out-of-range writes are ignored, so the setter
			// never grows the list.
			get { return this.connections.Count > index ? this.connections[index] : null; }
			set { if (this.connections.Count > index) { this.connections[index] = value; } }
		}

		/// <summary>ステンレス管部材変更の符号</summary>
		public DiameterType SusPartsChangeType
		{
			get { return this.susPartsChangeType; }
			set { this.susPartsChangeType = value; }
		}

		/// <summary>異種材継手のステンレス管径変更の符号</summary>
		public DiameterType SusDifferentConnectionType
		{
			set { this.susDifferentConnectionType = value; }

			get { return this.susDifferentConnectionType; }
		}

		/// <summary>IEnumerator を取得する</summary>
		/// <returns>列挙型</returns>
		public virtual IEnumerator GetEnumerator()
		{
			return this.connections.GetEnumerator();
		}

		/// <summary>継手を追加する</summary>
		/// <param name="connection">異種材継手</param>
		public void Add(DifferentConnection connection)
		{
			if (this.connections == null)
			{
				this.connections = new List<DifferentConnection>();
			}
			this.connections.Add(connection);
		}

		/// <summary>継手を追加する</summary>
		/// <param name="formatedString">文字列</param>
		public void Add(string formatedString)
		{
			if (this.connections == null)
			{
				this.connections = new List<DifferentConnection>();
			}
			// The string is parsed by the DifferentConnection constructor, and a string that Set
			// rejects still adds an empty connection.
			this.connections.Add(new DifferentConnection(formatedString));
		}

		/// <summary>継手を挿入する</summary>
		/// <param name="index">インデックス</param>
		/// <param name="connection">異種材継手</param>
		public void Insert(int index, DifferentConnection connection)
		{
			if (this.connections == null)
			{
				this.connections = new List<DifferentConnection>();
			}
			this.connections.Insert(index, connection);
		}

		/// <summary>継手を挿入する</summary>
		/// <param name="index">インデックス</param>
		/// <param name="formatedString">文字列</param>
		public void Insert(int index, string formatedString)
		{
			if (this.connections == null)
			{
				this.connections = new List<DifferentConnection>();
			}
			this.connections.Insert(index, new DifferentConnection(formatedString));
		}

		/// <summary>継手を削除する</summary>
		/// <param name="jointType">継手種類</param>
		/// <param name="index">インデックス</param>
		public void RemoveAt(string jointType, int index)
		{
			// index counts only connections of the given type: with types A, B, A, RemoveAt("A",
			// 1) removes the third entry. Nothing is removed when there are fewer matches.
			int count = 0;
			for (int i = 0; i < this.connections.Count; i++)
			{
				if (this.connections[i].JointType == jointType)
				{
					if (count == index)
					{
						this.connections.RemoveAt(i);
						break;
					}

					count++;
				}
			}
		}

		/// <summary>継手を削除する</summary>
		/// <param name="index">インデックス</param>
		public void RemoveAt(int index)
		{
			this.connections.RemoveAt(index);
		}

		/// <summary>クリアする</summary>
		public void Clear()
		{
			this.connections.Clear();
		}

		/// <summary>読込設定の異種材継手を出力設定に取り込む</summary>
		/// <param name="settingsImp">出力設定</param>
		/// <param name="settingsExp">読込設定</param>
		/// <returns>常に true</returns>
		public bool Import(SettingsProvider settingsImp, SettingsProvider settingsExp)
		{
			int entryCount = 0;
			// Keys are the setting path with the number or "Count" appended directly, e.g.
			// "...DifferentMaterial1". Without a Count key, the number of entries is found by
			// probing keys 1, 2, 3 and so on until the first empty one.
			if (settingsExp.ContainsKey(SettingPath + "Count"))
			{
				entryCount = settingsExp.get_Int32(SettingPath + "Count");
			}
			else
			{
				if( !string.IsNullOrEmpty(settingsExp.GetString(SettingPath + 1, "")) )
				{
					do
					{
						entryCount ++;
					}
					while (!string.IsNullOrEmpty(settingsExp.GetString(SettingPath + (entryCount + 1), "")));
				}
			}

			// Empty slots inside the counted range are skipped, yet Count is written as entryCount, so
			// the target may hold gaps.
			for(int i = 1; i <= entryCount; i ++)
			{
				string text = settingsExp.GetString(SettingPath + i, "");
				if (string.IsNullOrEmpty(text) == false)
				{
					settingsImp.set_String(SettingPath + i, text);
				}
			}

			// Count is written even when it is zero, so the target always gets a Count key after
			// an import.
			settingsImp.set_Int32(SettingPath + "Count", entryCount);
			return true;
		}

		/// <summary>読込む</summary>
		/// <param name="settings">設定</param>
		public void Load(SettingsProvider settings)
		{
			// nextNo starts at 1 and only advances on non-empty entries; in the Count branch it is
			// not used after the loop.
			int nextNo = 1;
			// Loaded connections are added to the end of the current list, and nothing is cleared
			// first. With a Count key, empty slots in the range are skipped; without one, reading
			// stops at the first empty key.
			if (settings.ContainsKey(SettingPath + "Count"))
			{
				int count = settings.get_Int32(SettingPath + "Count");
				for (int i = 1; i <= count; i++)
				{
					string s = settings.GetString(SettingPath + i, "");
					if (string.IsNullOrEmpty(s) == false)
					{
						this.Add(s);
						nextNo++;
					}
				}
			}
			else
			{
				string s = settings.GetString(SettingPath + 1, "");
				while (string.IsNullOrEmpty(s) == false)
				{
					this.Add(s);
					nextNo++;

					s = settings.GetString(SettingPath + nextNo, "");
				}
			}

			// Each diameter setting is read only when its key exists, so a missing key keeps the
			// current value.
			if (settings.ContainsKey("StaticSettings.Facility.SusPartsChangeType"))
			{
				this.susPartsChangeType = settings.GetEnum<DiameterType>("StaticSettings.Facility.SusPartsChangeType", DiameterType.Nominal);
			}
			if (settings.ContainsKey("StaticSettings.Facility.SusDifferentConnectionType"))
			{
				this.susDifferentConnectionType = settings.GetEnum<DiameterType>("StaticSettings.Facility.SusDifferentConnectionType", DiameterType.Nominal);
			}
		}

		/// <summary>保存する</summary>
		/// <param name="settings">設定</param>
		public void Save(SettingsProvider settings)
		{
			int keyNo = 1;

			// Connections whose formatted string is empty, such as those with no joint type or
			// fewer than two nodes, are not written, and the numbers stay consecutive over the
			// ones that are.
			foreach (DifferentConnection item in this.connections)
			{
				string formatedString = item.GetFormatedString();
				if (string.IsNullOrEmpty(formatedString) == false)
				{
					settings.set_String(SettingPath + keyNo, formatedString);
					keyNo++;
				}
			}

			// keyNo - 1 is the number of entries written; e.g. three written entries leave keyNo at 4
			// and store 3.
			settings.set_Int32(SettingPath + "Count", keyNo - 1);
			// Entries left from an earlier, longer save are deleted from the first unused number
			// upward until a number is missing: writing 3 entries over a former 5 removes keys 4
			// and 5.
			if (settings.ContainsKey(SettingPath + keyNo))
			{
				while (settings.ContainsKey(SettingPath + keyNo))
				{
					settings.Remove(SettingPath + keyNo);
					keyNo ++;
				}
			}

			settings.SetValue("StaticSettings.Facility.SusPartsChangeType", this.susPartsChangeType);
			settings.SetValue("StaticSettings.Facility.SusDifferentConnectionType", this.susDifferentConnectionType);
		}

		/// <summary>コピーを行う</summary>
		/// <param name="source">異種材継手セット</param>
		public void Copy(DifferentConnections source)
		{
			this.connections.Clear();
			// Each entry is copied, so the copy does not share DifferentConnection objects with
			// the source.
			foreach (DifferentConnection item in source.connections)
			{
				// Null entries stay null rather than being copied.
				this.connections.Add(item == null ? null : new DifferentConnection(item));
			}

			this.susPartsChangeType = source.susPartsChangeType;
			this.susDifferentConnectionType = source.susDifferentConnectionType;
		}

		/// <summary>コピーを行う</summary>
		/// <returns>クローン</returns>
		public DifferentConnections Clone()
		{
			// The clone gets its own copies of the connections and the same two diameter settings.
			DifferentConnections clone = new DifferentConnections();
			clone.Copy(this);

			return clone;
		}

		/// <summary>異種材継手ノードを検索する</summary>
		/// <param name="jointType">継手種類</param>
		/// <param name="materials">材質配列</param>
		/// <returns>異種材継手配列</returns>
		public List<DifferentConnection> Find(string jointType, params string[] materials)
		{
			List<DifferentConnection> finds = new List<DifferentConnection>();
			// The matched objects themselves are returned, not copies, in list order, so changes
			// to them change this collection.
			foreach (DifferentConnection item in this.connections)
			{
				if (item.IsMatch(jointType, materials))
				{
					finds.Add(item);
				}
			}

			return finds;
		}

		/// <summary>言語によって図番を変換する</summary>
		public void SheetIDByLanguage()
		{
			for (int i = 0; i < this.connections.Count; i++)
			{
				this.connections[i].SheetIDByLanguage();
			}
		}
	}
}
