/*
 * Keeps, for each sheet and each column, a table of board circuit connection types, and
 * deep-copies those tables. DataLinkElBoardCircuitTypes maps a sheet name to a
 * DataLinkElBoardCircuitTypeListMultiCols, and that class holds one DataLinkElBoardCircuitTypeList
 * per column. Lookups by column are linear scans that return the first match. Read and Write store
 * the column lists under indexed keys. Write also copies the first list under the bare key, which
 * is what Read falls back to when no column count is stored.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	/// <summary>
	/// 分電盤回路接続種類を列ごとに複数保持する
	/// 入力シートのマージ時に分電盤回路接続種類が異なる場合はこのクラス経由でマージを行う
	/// </summary>
	[Serializable]
	public class DataLinkElBoardCircuitTypeListMultiCols
	{
		/// <summary>
		/// Column lists in insertion order; Add(DataLinkElBoardCircuitTypeList) keeps one entry per
		/// column, Add(int) does not.
		/// </summary>
		List<DataLinkElBoardCircuitTypeList> list;
		public DataLinkElBoardCircuitTypeListMultiCols()
		{
			list = new List<DataLinkElBoardCircuitTypeList>();
		}
		public DataLinkElBoardCircuitTypeList this[int column]
		{
			get
			{
				// Linear scan returning the first list whose Column matches, or null when none
				// does.
				foreach (DataLinkElBoardCircuitTypeList typeList in list)
				{
					if (typeList.Column == column)
					{
						GC.KeepAlive(this);
						return typeList;
					}
				}
				return null;
			}
		}
		public int Count
		{
			get
			{
				int count = list.Count;
				GC.KeepAlive(this);
				return count;
			}
		}
		/// <summary>
		/// 指定した列分の電気計装記号テーブルがあるか？
		/// </summary>
		/// <param name="column"></param>
		/// <returns></returns>
		public bool Contains(int column)
		{
			return (this[column] != null) ? true : false;
		}

		/// <summary>
		/// 列を問わず、行と列の組み合わせで型を探す
		/// </summary>
		/// <param name="row"></param>
		/// <param name="column"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public bool TryGetType(int row, int column, ref ElectricCircuitType type)
		{
			// Each list is asked in insertion order and the first hit wins; when nothing matches,
			// type is left as the caller passed it.
			foreach (DataLinkElBoardCircuitTypeList typeList in list)
			{
				ElectricCircuitType newType = ElectricCircuitType.Empty;
				if (typeList.TryGetType(row, column, ref newType))
				{
					type = newType;
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// 指定した分電盤回路接続種類リストを追加する
		/// 同じ列の分電盤回路接続種類が存在したら上書きする
		/// </summary>
		/// <param name="newTypelist"></param>
		public void Add(DataLinkElBoardCircuitTypeList newTypelist)
		{
			// Empty lists are dropped. A list for a column already present is copied into the
			// existing entry, and a list for a new column is stored by reference rather than
			// copied.
			if (!newTypelist.Empty)
			{
				foreach (DataLinkElBoardCircuitTypeList typeList in list)
				{
					if (typeList.Column == newTypelist.Column)
					{
						// 上書き
						typeList.Copy(newTypelist);
						GC.KeepAlive(this);
						return;
					}
				}
				// 追加
				list.Add(newTypelist);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 指定した列の分電盤回路接続種類リストを追加する
		/// リストを作ったら中身は空なので結局何もしていないのと同じになってしまう
		/// </summary>
		/// <param name="column"></param>
		public void Add(int column)
		{
			// Appends even when the column already exists, so the indexer then returns whichever
			// entry for that column came first.
			DataLinkElBoardCircuitTypeList typeList = new DataLinkElBoardCircuitTypeList();
			typeList.Column = column;
			list.Add(typeList);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// すべての分電盤回路接続種類テーブルに指定したシート上でのずれを適用する
		/// コピー＆ペーストなどで適用される
		/// </summary>
		/// <param name="rowOffset"></param>
		/// <param name="columnOffset"></param>
		public void Offset(int rowOffset, int columnOffset)
		{
			foreach (DataLinkElBoardCircuitTypeList typeList in list)
			{
				typeList.Offset(rowOffset, columnOffset);
			}
			GC.KeepAlive(this);
		}
		public void Copy(DataLinkElBoardCircuitTypeListMultiCols source)
		{
			// Deep copy: every source list is copied into a fresh instance, so later edits to
			// source do not reach this object.
			list.Clear();
			foreach (DataLinkElBoardCircuitTypeList sourceList in source.list)
			{
				DataLinkElBoardCircuitTypeList resultList = new DataLinkElBoardCircuitTypeList();
				resultList.Copy(sourceList);
				list.Add(resultList);
			}
			GC.KeepAlive(this);
		}
		public DataLinkElBoardCircuitTypeListMultiCols Clone()
		{
			DataLinkElBoardCircuitTypeListMultiCols cloneValue = new DataLinkElBoardCircuitTypeListMultiCols();
			cloneValue.Copy(this);
			return cloneValue;
		}

		public void Read(string key, DictionaryReader reader)
		{
			list.Clear();
			// Starts at -1 so that, if the reader leaves it unchanged because the count key is
			// absent, the single-column branch below runs.
			int count = -1;
			reader.ReadInt32(key + ".MultiCols.Count", ref count);
			if (count >= 0)
			{
				// マルチカラムバージョン
				for (int i = 0; i < count; ++i)
				{
					// Example: key "K" gives "K.MultiCols0", "K.MultiCols1", …, matching what
					// Write produces.
					string tmpkey = key + ".MultiCols" + i;
					DataLinkElBoardCircuitTypeList addList = new DataLinkElBoardCircuitTypeList();
					addList.Read(tmpkey, reader);
					if (!addList.Empty)
					{
						// カウントが０だったら読み込まない
						Add(addList);
					}
				}
			}
			else
			{
				// これはシングルカラムのときだけのはず…
				DataLinkElBoardCircuitTypeList addList = new DataLinkElBoardCircuitTypeList();
				// Fallback for data that has no count key: one list is read straight from the bare
				// key.
				addList.Read(key, reader);
				if (!addList.Empty)
				{
					// カウントが０だったら読み込まない
					Add(addList);
				}
			}
		}

		public void Write(string key, DictionaryWriter writer)
		{
			int count = 0;
			for (int i = 0; i < list.Count; ++i)
			{
				string tmpkey = key + ".MultiCols" + i;
				list[i].Write(tmpkey, writer);
				++count;
			}
			// The count is written even when it is 0, so Read takes the multi-column branch and
			// ends with no lists.
			writer.WriteInt32(key + ".MultiCols.Count", count);
			if (count > 0)
			{
				// Also stores the first list under the bare key, the same location Read's
				// single-column branch reads from.
				list[0].Write(key, writer);
			}
			GC.KeepAlive(this);
		}
	}


	/// <summary>
	/// 分電盤回路接続種類
	/// すべてのシートを保持する
	/// </summary>
	[Serializable]
	public class DataLinkElBoardCircuitTypes
	{
		Dictionary<string, DataLinkElBoardCircuitTypeListMultiCols> dict;
		public DataLinkElBoardCircuitTypes()
		{
			dict = new Dictionary<string, DataLinkElBoardCircuitTypeListMultiCols>();
		}
		public DataLinkElBoardCircuitTypeListMultiCols this[string sheetname]
		{
			get
			{
				// Reading an unknown sheet registers an empty entry, so use Contains to test a
				// sheet without adding it.
				if (!dict.ContainsKey(sheetname))
				{
					//GetValueが呼ばれているのに登録されていないときは作る
					dict[sheetname] = new DataLinkElBoardCircuitTypeListMultiCols();
				}
				DataLinkElBoardCircuitTypeListMultiCols typeList = dict[sheetname];
				GC.KeepAlive(this);
				return typeList;
			}
		}
		/// <summary>
		/// 指定したシート名の分電盤回路接続情報が登録されているか
		/// </summary>
		/// <param name="sheetname"></param>
		/// <returns></returns>
		public bool Contains(string sheetname)
		{
			bool result = dict.ContainsKey(sheetname);
			GC.KeepAlive(this);
			return result;
		}

		public void Copy(DataLinkElBoardCircuitTypes source)
		{
			// Replaces every sheet with a deep copy of the source's per-sheet tables.
			dict.Clear();
			foreach (string key in source.dict.Keys)
			{
				DataLinkElBoardCircuitTypeListMultiCols sourceItem = source.dict[key];
				DataLinkElBoardCircuitTypeListMultiCols dest = new DataLinkElBoardCircuitTypeListMultiCols();
				dest.Copy(sourceItem);
				dict[key] = dest;
			}
			GC.KeepAlive(this);
		}
		public DataLinkElBoardCircuitTypes Clone()
		{
			DataLinkElBoardCircuitTypes cloneValue = new DataLinkElBoardCircuitTypes();
			cloneValue.Copy(this);
			return cloneValue;
		}
	}
}
