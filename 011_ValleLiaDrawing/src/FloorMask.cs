/*
 * Records, for each layer ID, the floor names to hide, and IsDisplay answers false only for a name
 * listed for that layer. Each name set is stored once in floorNamesList, and indexDictionary maps
 * a layer ID to its set's index, so layers with equal sets share one StringCollection. That
 * sharing is why changes build a new collection and store it through SetFloorNames instead of
 * editing a set in place. When the older version 1 dictionary is present, most members first pass
 * it to Convert and then work on the indexed form. A mask with no mappings shows every floor.
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 表示するフロアをマスク
	/// </summary>
	[Serializable]
	public partial class FloorMask
	{
		/// <summary>
		/// version 1：ディクショナリ（クローンしやすい）
		/// version 2：インデックスディクショナリ（保存しやすい）(version2の期間は、数回だけ)
		/// </summary>
		private Dictionary<uint, List<string>>			dictionary;
		/// <summary>
		/// Pool of distinct hidden-name sets; GetFloorsIndex reuses a set when an equal one already
		/// exists, and a set stays here even after no layer refers to it.
		/// </summary>
		private List<StringCollection>					floorNamesList;
		/// <summary>
		/// Maps a layer ID to an index in floorNamesList, and a layer without a key hides nothing.
		/// Count reports the number of keys.
		/// </summary>
		private Dictionary<uint, int>					indexDictionary;

		/// <summary>
		/// インスタンスを初期化
		/// </summary>
		public FloorMask ()
		{
			// 自動的に初期化
		}


		/// <summary>
		/// 空かどうか
		/// </summary>
		public bool IsEmpty
		{
			[return: MarshalAs (UnmanagedType.U1)]
			get
			{
				return (Count == 0);
			}
		}


		/// <summary>
		/// 項目数
		/// </summary>
		public int Count
		{
			get
			{
				if (dictionary != null)
					Convert ();
				// This is null before the first layer is set or loaded, and after Clear, and null
				// counts as zero layers.
				if (indexDictionary == null)
					return 0;
				int count = indexDictionary.Count;
				GC.KeepAlive (this);
				return count;
			}
		}


		/// <summary>
		/// 項目
		/// </summary>
		/// <param name="layerID">レイヤーID</param>
		/// <returns>フロア名称一覧（表示するフロア名称一覧）</returns>
		public List<string> this[uint layerID]
		{
			get
			{
				if (dictionary != null)
					Convert ();
				// The getter returns a fresh list copied from the pooled set, so editing it does
				// not change the mask, and it returns null rather than an empty list for a layer
				// that hides nothing.
				List<string> floorNamesList = CreateFloorList (layerID);
				if (floorNamesList.Count == 0)
				{
					GC.KeepAlive (this);
					return null;
				}
				return floorNamesList;
			}
			set
			{
				if (dictionary != null)
					Convert ();
				// Null and empty names are dropped, and if nothing remains, SetFloorNames removes
				// the layer's mapping.
				StringCollection names = new StringCollection ();
				if (value != null)
				{
					foreach (string name in value)
					{
						if (!string.IsNullOrEmpty (name))
							names.Add (name);
					}
				}
				SetFloorNames (layerID, names);
			}
		}


		/// <summary>
		/// フロア名称を表示するかどうか
		/// </summary>
		/// <param name="layerID">レイヤーID</param>
		/// <param name="floorName">フロア名称</param>
		/// <returns>判定結果</returns>
		[return: MarshalAs (UnmanagedType.U1)]
		public bool IsDisplay (uint layerID, string floorName)
		{
			if (dictionary != null)
				Convert ();
			// A null or empty name is reported as shown.
			if (string.IsNullOrEmpty (floorName))
			{
				GC.KeepAlive (this);
				return true;
			}

			StringCollection floorNames = FindFloorNames (layerID);
			if ((floorNames != null) && floorNames.Contains (floorName))
				return false;
			GC.KeepAlive (this);
			return true;
		}


		/// <summary>
		/// フロアを表示、非表示
		/// </summary>
		/// <param name="layerIDs">レイヤーIDs</param>
		/// <param name="floorName">フロア名称</param>
		/// <param name="isDisplay">表示するかどうか</param>
		public void SetDisplay (UInt32Collection layerIDs, string floorName, [MarshalAs (UnmanagedType.U1)] bool isDisplay)
		{
			// Applies the single-layer overload to each ID; a null or empty ID list, or an empty
			// name, does nothing.
			if (layerIDs != null && (layerIDs.Count != 0) && !string.IsNullOrEmpty (floorName))
			{
				foreach (uint layerID in layerIDs)
				{
					SetDisplay (layerID, floorName, isDisplay);
				}
				GC.KeepAlive (this);
				return;
			}

			GC.KeepAlive (this);
		}


		/// <summary>
		/// フロアを表示、非表示
		/// </summary>
		/// <param name="layerID">レイヤーID</param>
		/// <param name="floorName">フロア名称</param>
		/// <param name="isDisplay">表示するかどうか</param>
		public void SetDisplay (uint layerID, string floorName, [MarshalAs (UnmanagedType.U1)] bool isDisplay)
		{
			if (dictionary != null)
				Convert ();

			if (string.IsNullOrEmpty (floorName))
			{
				GC.KeepAlive (this);
				return;
			}

			StringCollection names;
			if (isDisplay)
			{
				// 表示
				StringCollection level = FindFloorNames (layerID);
				// Showing a floor changes something only when it is currently hidden. The set is
				// cloned before removal because the pooled instance may be shared with other
				// layers, and removing the last name makes SetFloorNames drop the layer's mapping.
				if (level != null && (level.Contains (floorName)))
				{
					names = level.Clone ();
					names.Remove (floorName);
					SetFloorNames (layerID, names);
					return;
				}

				GC.KeepAlive (this);
				return;
			}
			else
			{
				// 非表示
				StringCollection level = FindFloorNames (layerID);
				if (level != null)
				{
					// Hiding an already hidden floor returns without change; otherwise the name
					// goes into a clone, or into a new set when the layer had none. If layers 1
					// and 2 share {"2F"}, hiding "3F" on layer 1 maps layer 1 to {"2F","3F"} and
					// leaves layer 2 on {"2F"}.
					if (!level.Contains (floorName))
						names = level.Clone ();
					else
					{
						GC.KeepAlive (this);
						return;
					}
				}
				else
					names = new StringCollection ();

				names.Add (floorName);
				SetFloorNames (layerID, names);
				return;
			}
		}


		/// <summary>
		/// クローン
		/// </summary>
		/// <returns>作成したクローン</returns>
		public FloorMask Clone ()
		{
			FloorMask mask = new FloorMask ();
			CopyTo (mask);
			return mask;
		}


		/// <summary>
		/// 全て表示
		/// </summary>
		public void Clear ()
		{
			// version 1
			dictionary = null;

			// version 2
			floorNamesList = null;
			// With all three fields null, every query treats the mask as empty.
			indexDictionary = null;
		}


		/// <summary>
		/// レイヤーIDを削除
		/// </summary>
		/// <param name="layerID">削除するレイヤーID</param>
		public void Remove (uint layerID)
		{
			if (dictionary != null)
				Convert ();

			// Only the layer's mapping is dropped, and its name set stays in floorNamesList.
			if (indexDictionary != null)
				indexDictionary.Remove (layerID);
			GC.KeepAlive (this);
		}


		/// <summary>
		/// 名称を置換
		/// </summary>
		/// <param name="names">置換前後の名称</param>
		public void ReplaceNames (Dictionary<string, string> names)
		{
			if (dictionary != null)
				Convert ();

			if (floorNamesList != null)
			{
				// Rewrites each pooled set once, so every layer sharing it sees the new names.
				// Names without a replacement stay, and replacements that are empty or already
				// present are dropped: {"1F","2F"} with 2F→1F becomes {"1F"}.
				for (int i = 0; i < floorNamesList.Count; i++)
				{
					StringCollection newNames = new StringCollection ();
					foreach (string name in floorNamesList[i])
					{
						string newName = name;
						if (names.ContainsKey (name))
							newName = names[name];

						if (!string.IsNullOrEmpty (newName) && !newNames.Contains (newName))
							newNames.Add (newName);
					}
					floorNamesList[i] = newNames;
				}
				GC.KeepAlive (this);
			}
		}


		/// <summary>
		/// フロア入替設定により、フロア名称を入れ替える
		/// </summary>
		/// <param name="floorExchangeSetting">フロア入替設定</param>
		public void ExchangeFloor (FloorExchangeSetting floorExchangeSetting)
		{
			if (dictionary != null)
				Convert ();

			if (floorNamesList != null)
			{
				for (int i = 0; i < floorNamesList.Count; i++)
				{
					StringCollection newNames = new StringCollection ();
					// Each name is mapped through the exchange setting; a null or empty result
					// drops that name, and repeated results collapse to one.
					foreach (string name in floorNamesList[i])
					{
						string newName = floorExchangeSetting[name];
						if (!string.IsNullOrEmpty (newName) && !newNames.Contains (newName))
							newNames.Add (newName);
					}
					floorNamesList[i] = newNames;
				}
				GC.KeepAlive (this);
			}
		}


		/// <summary>
		/// 等しいかどうか
		/// </summary>
		/// <param name="floorMask">判定対象</param>
		/// <returns>判定</returns>
		[return: MarshalAs (UnmanagedType.U1)]
		public bool Equals (FloorMask floorMask)
		{
			return Equals (this, floorMask);
		}


		/// <summary>
		/// 読み込む
		/// </summary>
		/// <param name="reader">読込オブジェクト</param>
		/// <param name="key">キー</param>
		public void Read (DictionaryReader reader, string key)
		{
			StringCollection floorNames;
			string[] names;

			// Loading replaces the whole state, in both forms.
			Clear ();

			// 新しく追加した：levelNames リスト化したもの
			if (reader.Format > 0)
			{
				// Format above 0 reads the indexed form: prefix+"Count" pooled sets under
				// prefix+"Names"+i, then the parallel arrays prefix+"IDs" and prefix+"Indices".
				int count = 0;
				reader.ReadInt32 (key + "Count", ref count);
				if (count > 0)
				{
					floorNamesList = new List<StringCollection> (count);
					for (int i = 0; i < count; i++)
					{
						floorNames = new StringCollection ();
						names = null;
						reader.ReadStringArray (key + "Names" + i, ref names);
						if (names != null)
							floorNames.AddRange (names);
						floorNamesList.Add (floorNames);
					}
				}

				uint[] ids = null;
				uint[] indices = null;
				reader.ReadUInt32Array (key + "IDs", ref ids);
				reader.ReadUInt32Array (key + "Indices", ref indices);
				// The mappings load only when both arrays exist and have equal lengths; otherwise
				// indexDictionary stays null and the mask shows every floor. A repeated ID makes
				// Dictionary.Add throw ArgumentException.
				if ((ids != null) && (indices != null))
				{
					int length = ids.Length;
					if (length == indices.Length)
					{
						indexDictionary = new Dictionary<uint, int> (length);
						for (int i = 0; i < ids.Length; i++)
							indexDictionary.Add (ids[i], (int) indices[i]);
					}
				}
			}

			// 古い nLevelsを変換する（期間の中途で古いものを入れてしまったことがあり）
			else
			{
				// The older layout stores, under prefix+i+".", a layer ID, a name count and each
				// name under prefix+i+"."+j. Layers with no names are skipped, and the result is
				// handed to Convert.
				dictionary = new Dictionary<uint, List<string>> ();
				int count = 0;
				reader.ReadInt32 (key + "Count", ref count);
				for (int i = 0; i < count; i++)
				{
					string bkey = key + i + ".";
					uint layerID = 0;
					List<string> layerFloorNames = new List<string> ();
					reader.ReadID (bkey + "ID", ref layerID);
					int floorCount = 0;
					reader.ReadInt32 (bkey + "Count", ref floorCount);
					for (int j = 0; j < floorCount; j++)
					{
						string floorName = null;
						reader.ReadString (bkey + j, ref floorName);
						layerFloorNames.Add (floorName);
					}
					if (layerFloorNames.Count > 0)
						dictionary[layerID] = layerFloorNames;
				}
				Convert ();
			}
		}


		/// <summary>
		/// レイヤーのフロアー名称一覧を検索
		/// </summary>
		/// <param name="layerID">レイヤーID</param>
		/// <returns>フロア名称一覧</returns>
		private StringCollection FindFloorNames (uint layerID)
		{
			if (indexDictionary != null && indexDictionary.ContainsKey (layerID))
			{
				// Returns the pooled instance itself, which other layers may share, so callers
				// clone it before changing it.
				StringCollection floorNames = floorNamesList[indexDictionary[layerID]];
				GC.KeepAlive (this);
				return floorNames;
			}

			GC.KeepAlive (this);
			return null;
		}


		/// <summary>
		/// レイヤーのフロアー名称一覧を設定
		/// </summary>
		/// <param name="layerID">レイヤーID</param>
		/// <param name="names">フロア名称</param>
		private void SetFloorNames (uint layerID, StringCollection names)
		{
			if (indexDictionary == null)
				indexDictionary = new Dictionary<uint, int> ();
			// An empty or null set removes the layer's mapping instead of storing an empty set,
			// which keeps IsDisplay and the indexer on their no-mask path.
			if (names != null && (names.Count != 0))
				indexDictionary[layerID] = GetFloorsIndex (names);
			else
				indexDictionary.Remove (layerID);
			GC.KeepAlive (this);
		}


		/// <summary>
		/// フロアのインデックスを取得（なければ新しく作成）
		/// </summary>
		/// <param name="names">フロア名称</param>
		/// <returns>インデックス</returns>
		private int GetFloorsIndex (StringCollection names)
		{
			if (floorNamesList == null)
				floorNamesList = new List<StringCollection> ();

			// A linear scan with IsEqual; when an equal set exists, its index is reused and the
			// passed collection is not stored.
			for (int i = 0; i < floorNamesList.Count; i++)
			{
				if (floorNamesList[i].IsEqual (names))
				{
					return i;
				}
			}

			// The passed collection itself goes into the pool, not a copy, so callers hand over a
			// collection they no longer change.
			floorNamesList.Add (names);
			int index = floorNamesList.Count - 1;
			GC.KeepAlive (this);
			return index;
		}


		/// <summary>
		/// マスクしているフロアリストの作成
		/// </summary>
		/// <param name="layerID">レイヤーID</param>
		/// <returns>フロアーリスト</returns>
		private List<string> CreateFloorList (uint layerID)
		{
			List<string> floorNames = new List<string> ();
			StringCollection names = FindFloorNames (layerID);
			if (names != null)
				floorNames.AddRange (names);
			GC.KeepAlive (this);
			return floorNames;
		}


		/// <summary>
		/// ディクショナリの作成
		/// </summary>
		/// <returns>作成したディクショナリ</returns>
		private Dictionary<uint, List<string>> CreateDictionary ()
		{
			// Builds the version 1 shape, layer ID to name list, from the indexed form. Each layer
			// gets its own list copy even when sets are shared, and a null indexDictionary yields
			// an empty dictionary.
			Dictionary<uint, List<string>> dictionary = new Dictionary<uint, List<string>> ();
			if (indexDictionary != null)
			{
				foreach (uint layerID in indexDictionary.Keys)
					dictionary[layerID] = CreateFloorList (layerID);
			}
			GC.KeepAlive (this);
			return dictionary;
		}
	}
}
