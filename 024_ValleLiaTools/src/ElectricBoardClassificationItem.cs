/*
 * Holds one board classification: an ID, a display name, a board-type ID and an ordered list of
 * board IDs, all tied to the ElectricBoardManagementInfo passed at construction. The order list is
 * private and changes only through AddBoardOrder, RemoveBoardOrder, SetBoardOrder, Copy and Read,
 * while BoardOrder hands out copies. Read and Write store every value as flat entries whose keys
 * start with the caller's key prefix. Copy, Clone and Equals work on the same four pieces of data
 * and never on the info reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Tools
{
	//基板区分
	[Serializable]
	public class ElectricBoardClassificationItem
	{
		/// <summary>
		/// Lookup target for BoardItems and for the existence check in AddBoardOrder; Copy leaves
		/// it unchanged, so a copied item keeps its own info.
		/// </summary>
		private ElectricBoardManagementInfo boardManagementInfo;
		/// <summary>
		/// Board IDs in display order; SetBoardOrder and Read can put duplicates in it,
		/// AddBoardOrder cannot.
		/// </summary>
		private System.Collections.Generic.List<uint> boardOrder;

		//自身の識別ID
		public System.UInt32 ID;
		//表示名
		public string Name;
		//基板種別ID
		public System.UInt32 BoardTypeID;

		public ElectricBoardClassificationItem(ElectricBoardManagementInfo boardManagementInfo)
		{
			this.boardManagementInfo = boardManagementInfo;
			boardOrder = new System.Collections.Generic.List<uint>();
		}

		/// <summary>
		/// Returns a new list on each call, so changes to the result never reach the stored order;
		/// use the Add, Remove and Set methods instead.
		/// </summary>
		public System.Collections.Generic.List<uint> BoardOrder
		{
			get
			{
				System.Collections.Generic.List<uint> result = new System.Collections.Generic.List<uint>();
				foreach (uint i in boardOrder)
				{
					result.Add(i);
				}

				GC.KeepAlive(this);
				return result;
			}
		}

		public System.Collections.Generic.IList<ElectricBoardManagementInfoBoardItem> BoardItems
		{
			get
			{
				// The list is chosen by this item's ID, so changing ID changes what this returns.
				System.Collections.Generic.IList<ElectricBoardManagementInfoBoardItem> result = boardManagementInfo.get_BoardItems(ID);
				GC.KeepAlive(this);
				return result;
			}
		}

		public void AddBoardOrder(uint id)
		{
			// IDs the info does not know are ignored. Known IDs are removed first and then
			// appended, so re-adding moves an ID to the end: with order [3, 5, 7],
			// AddBoardOrder(5) gives [3, 7, 5].
			if (!boardManagementInfo.ContainsBoardItem(id))
			{
				GC.KeepAlive(this);
				return;
			}

			boardOrder.Remove(id);
			boardOrder.Add(id);

			GC.KeepAlive(this);
		}

		public void RemoveBoardOrder(uint id)
		{
			// List.Remove drops only the first match and does nothing when the ID is absent.
			boardOrder.Remove(id);

			GC.KeepAlive(this);
		}

		public void SetBoardOrder(System.Collections.Generic.List<uint> boardIDList)
		{
			// Unlike AddBoardOrder, nothing is checked against the info and duplicates are kept as
			// given; a null list throws ArgumentNullException after the order has already been
			// cleared.
			boardOrder.Clear();
			boardOrder.AddRange(boardIDList);

			GC.KeepAlive(this);
		}

		//設定情報を読み込む
		public void Read(DictionaryReader reader, string key)
		{
			reader.ReadUInt32(key + "BoardClassificationItem.ID.", ref ID);
			reader.ReadString(key + "BoardClassificationItem.Name.", ref Name);
			reader.ReadUInt32(key + "BoardClassificationItem.BoardTypeID.", ref BoardTypeID);

			int count = 0;
			reader.ReadInt32(key + "BoardClassificationItem.BoardOrder.Count", ref count);
			int i = 0;
			uint value = 0;
			// Entries are appended after whatever the order already holds, and a count of zero or
			// less reads none. With key "A" and count 2 the keys read are
			// "ABoardClassificationItem.BoardOrder.0" and "ABoardClassificationItem.BoardOrder.1".
			if (0 < count)
			{
				do
				{
					reader.ReadUInt32(key + "BoardClassificationItem.BoardOrder." + i.ToString(), ref value);
					boardOrder.Add(value);

					i++;
				}
				while (i < count);
			}

			GC.KeepAlive(this);
		}

		//設定情報を書き込む
		public void Write(DictionaryWriter writer, string key)
		{
			uint valueID = ID;
			writer.WriteUInt32(key + "BoardClassificationItem.ID.", valueID);
			string valueName = Name;
			writer.WriteString(key + "BoardClassificationItem.Name.", valueName);
			uint valueBoardTypeID = BoardTypeID;
			writer.WriteUInt32(key + "BoardClassificationItem.BoardTypeID.", valueBoardTypeID);

			// The count and the indexed entries follow the layout Read expects; each BoardOrder
			// access builds a fresh copy.
			writer.WriteInt32(key + "BoardClassificationItem.BoardOrder.Count", BoardOrder.Count);
			int i = 0;
			foreach (uint it in BoardOrder)
			{
				writer.WriteUInt32(key + "BoardClassificationItem.BoardOrder." + i.ToString(), it);

				i++;
			}

			GC.KeepAlive(this);
		}

		//コピー
		public void Copy(ElectricBoardClassificationItem source)
		{
			ID = source.ID;
			Name = source.Name;
			BoardTypeID = source.BoardTypeID;
			// Only the values are copied into this item's own list, so later changes to source do
			// not show up here.
			boardOrder.Clear();
			boardOrder.AddRange(source.boardOrder);

			GC.KeepAlive(this);
		}

		//クローン
		public ElectricBoardClassificationItem Clone(ElectricBoardManagementInfo boardManagementInfo)
		{
			// The new item is bound to the info passed in, not to this item's info.
			ElectricBoardClassificationItem result = new ElectricBoardClassificationItem(boardManagementInfo);
			result.Copy(this);

			return result;
		}

		//等価かどうか
		public override bool Equals(object obj)
		{
			ElectricBoardClassificationItem item = obj as ElectricBoardClassificationItem;
			if (item == null) { return false; }

			// The info reference is not compared, but order is, so [1, 2] and [2, 1] differ.
			if (ID != item.ID) { return false; }
			if (Name != item.Name) { GC.KeepAlive(this); return false; }
			if (BoardTypeID != item.BoardTypeID) { return false; }

			int myBoardOrderCount = boardOrder.Count;
			int itemBoardOrderCount = item.boardOrder.Count;
			if (myBoardOrderCount != itemBoardOrderCount) { GC.KeepAlive(this); return false; }
			for (int i = 0; i < myBoardOrderCount; i++)
			{
				uint itemBoardOrder = item.boardOrder[i];
				if (boardOrder[i] != itemBoardOrder) { return false; }
			}

			GC.KeepAlive(this);
			return true;
		}

		public override string ToString()
		{
			// Returns Name as is, which is null until Name is assigned.
			return Name;
		}
	}
}
