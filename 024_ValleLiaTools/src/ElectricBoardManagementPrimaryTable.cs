/*
 * Keeps the per-board data of one board item as text values keyed by uint item IDs, together with
 * references to that board item and to the info. Only the dictionary takes part in serialization,
 * because both references are marked NonSerialized. Callers read and change values through the
 * indexer, SetData, RemoveData and TryGetData, persist them with Read and Write under a key
 * prefix, and duplicate them with Copy or Clone, where Clone binds the copy to the item and info
 * passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Tools
{
	//一次分表
	[Serializable]
	public class ElectricBoardManagementPrimaryTable
	{
		[NonSerialized]
		private ElectricBoardManagementInfo boardManagementInfo;
		[NonSerialized]
		private ElectricBoardManagementInfoBoardItem boardItem;
		/// <summary>
		/// Item ID to value, one entry per ID; SetData and Read overwrite the value of an ID that
		/// is already present.
		/// </summary>
		private System.Collections.Generic.Dictionary<System.UInt32, String> boardTableDatas;

		public ElectricBoardManagementPrimaryTable(ElectricBoardManagementInfo boardManagementInfo, ElectricBoardManagementInfoBoardItem boardItem)
		{
			boardTableDatas = new System.Collections.Generic.Dictionary<uint, string>();
			this.boardManagementInfo = boardManagementInfo;
			this.boardItem = boardItem;
		}

		public System.UInt32 BoardID
		{
			get
			{
				// Taken from the referenced board item, so boardItem must be set; after binary
				// deserialization that field is null.
				return boardItem.ID;
			}
		}

		public ElectricBoardManagementInfoBoardItem BoardItem
		{
			get
			{
				return boardItem;
			}
		}

		public System.Collections.Generic.List<uint> DataIds
		{
			get
			{
				// A copy of the keys in the dictionary's enumeration order, which is not sorted by
				// ID.
				System.Collections.Generic.List<uint> result = new System.Collections.Generic.List<uint>();
				foreach (uint id in boardTableDatas.Keys)
				{
					result.Add(id);
				}

				GC.KeepAlive(this);
				return result;
			}
		}


		public String get_Data(System.UInt32 itemId) { return this[itemId]; }

		public String this[System.UInt32 itemId]
		{
			get
			{
				String result = null;
				if (boardTableDatas.TryGetValue(itemId, out result)) { GC.KeepAlive(this); return result; }

				// A missing ID yields an empty string rather than null, so an absent entry and a
				// stored empty string look the same here; TryGetData tells them apart.
				return "";
			}
		}

		public void SetData(System.UInt32 itemId, String value)
		{
			// Adds the ID or replaces its value.
			boardTableDatas[itemId] = value;

			GC.KeepAlive(this);
		}

		public void RemoveData(System.UInt32 itemId)
		{
			// IDs that are not present are ignored.
			if (!boardTableDatas.ContainsKey(itemId))
			{
				GC.KeepAlive(this);
				return;
			}

			boardTableDatas.Remove(itemId);

			GC.KeepAlive(this);
		}

		public bool TryGetData(System.UInt32 itemId, ref String value)
		{
			// On a miss TryGetValue sets value to null and the method returns false.
			bool result = boardTableDatas.TryGetValue(itemId, out value);

			GC.KeepAlive(this);
			return result;
		}

		public void ClearData()
		{
			boardTableDatas.Clear();

			GC.KeepAlive(this);
		}

		//設定情報を読み込む
		public void Read(DictionaryReader reader, string key)
		{
			int count = 0;
			reader.ReadInt32(key + "DataCount", ref count);
			int i = 0;
			uint id = 0;
			string dataKey = null;
			string value = null;
			if (0 < count)
			{
				do
				{
					// With key "T" the i-th entry uses "TData.i.ID" and "TData.i.Value"; a
					// repeated ID keeps the last value read, and existing entries absent from the
					// input remain.
					dataKey = key + "Data." + i + ".";
					reader.ReadUInt32(dataKey + "ID", ref id);
					// Reset so that, whenever ReadString leaves its ref argument unchanged, one
					// entry's text does not carry over into the next entry.
					value = null;
					reader.ReadString(dataKey + "Value", ref value);
					boardTableDatas[id] = value;

					i++;
				}
				while (i < count);
			}

			GC.KeepAlive(this);
		}

		//設定情報を書き込む
		public void Write(DictionaryWriter writer, string key)
		{
			writer.WriteInt32(key + "DataCount", boardTableDatas.Count);
			int i = 0;
			string dataKey;
			foreach (uint id in boardTableDatas.Keys)
			{
				// The index is the enumeration position, not the ID: {10: "a", 42: "b"} enumerated
				// in that order is written as Data.0 = 10 with "a" and Data.1 = 42 with "b".
				dataKey = key + "Data." + i + ".";
				writer.WriteUInt32(dataKey + "ID", id);
				writer.WriteString(dataKey + "Value", boardTableDatas[id]);

				i++;
			}

			GC.KeepAlive(this);
		}

		//コピー
		public void Copy(ElectricBoardManagementPrimaryTable source)
		{
			// A new dictionary, so this table and source never share storage; boardItem and the
			// info stay as they were.
			boardTableDatas = new System.Collections.Generic.Dictionary<uint, string>();
			foreach (uint id in source.boardTableDatas.Keys)
			{
				boardTableDatas[id] = source.boardTableDatas[id];
			}

			GC.KeepAlive(this);
		}

		//クローン
		public ElectricBoardManagementPrimaryTable Clone(ElectricBoardManagementInfo boardManagementInfo, ElectricBoardManagementInfoBoardItem boardItem)
		{
			ElectricBoardManagementPrimaryTable result = new ElectricBoardManagementPrimaryTable(boardManagementInfo, boardItem);
			result.Copy(this);

			return result;
		}

		//等価かどうか
		public override bool Equals(object obj)
		{
			ElectricBoardManagementPrimaryTable table = obj as ElectricBoardManagementPrimaryTable;
			if (table == null) { return false; }

			string valueString = null;

			int tableBoardTableDatasCount = table.boardTableDatas.Count;
			// Equal counts, plus every key of table being found here with the same string, means
			// both hold exactly the same pairs; the board item is not compared.
			if (boardTableDatas.Count != tableBoardTableDatasCount) { GC.KeepAlive(this); return false; }
			foreach (uint id in table.boardTableDatas.Keys)
			{
				valueString = null;
				if (!boardTableDatas.TryGetValue(id, out valueString)) { GC.KeepAlive(this); return false; }

				string tableBoardTableData = table.boardTableDatas[id];
				if (valueString != tableBoardTableData) { GC.KeepAlive(this); return false; }
			}

			return true;
		}
	}
}
