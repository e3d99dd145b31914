using System;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{
	/// <summary>
	/// U形ボルトサイズのグループを表す
	/// </summary>
	public class UBoltSizeGroup
	{
		/// <summary>
		/// 親のテーブル
		/// </summary>
		private UBoltSizeTable parentTable = null;
		/// <summary>
		/// U形ボルトサイズのリスト
		/// </summary>
		private List<UBoltSizeItem> items = null;
		/// <summary>
		/// 配線図のシート名
		/// </summary>
		public string SheetID = null;


		public UBoltSizeGroup(UBoltSizeTable parentTable)
		{
			this.items = new List<UBoltSizeItem>();
			this.parentTable = parentTable;
		}

		/// <summary>
		/// 親のテーブル
		/// </summary>
		internal UBoltSizeTable ParentTable
		{
			get
			{
				return this.parentTable;
			}
		}

		/// <summary>
		/// U形ボルトサイズを検索する
		/// </summary>
		/// <param name="size">配管サイズ</param>
		/// <param name="sizeType">配管サイズの単位</param>
		/// <returns>検索されたU形ボルトサイズ情報。
		/// 	見つからない場合は null
		/// </returns>
		public UBoltSizeItem Find(double size, UBoltSizeType sizeType)
		{
			// first, find exact match
			List<UBoltSizeItem> uboltItems = new List<UBoltSizeItem>();
			// An exact size match wins first; when several items share that size, the one whose
			// SizeType equals sizeType is chosen, and if none does the result is null without
			// trying the larger sizes below.
			foreach (UBoltSizeItem item in this.items)
			{
				if (item.Size == size)
				{
					uboltItems.Add(item);
				}
			}
			if (uboltItems.Count == 1)
			{
				// when only one item, return it
				return uboltItems[0];
			}
			else if (uboltItems.Count >= 2)
			{
				// when two or more items are found, return the first item that has same size type
				foreach (UBoltSizeItem item in uboltItems)
				{
					if (item.SizeType != sizeType)
						continue;
					return item;
				}
				return null;

			}

			// second, find the first item that is not smaller than the size, and the items of the same size
			foreach (UBoltSizeItem item in this.items)
			{
				// The list is walked in load order, so this takes the first item not smaller than
				// size; it is the nearest larger size only when the XML lists items in ascending
				// size.
				if (item.Size < size)
					continue;
				uboltItems.Add(item);
				break;
			}
			if (uboltItems.Count == 1)
			{
				// Collects the other items that have the same size as the one picked, so the size
				// type can choose among them.
				foreach (UBoltSizeItem item in this.items)
				{
					if (item == uboltItems[0])
						continue;
					if (item.Size != uboltItems[0].Size)
						continue;
					uboltItems.Add(item);
				}
			}
			if (uboltItems.Count == 1)
			{
				// when only one item, return it
				return uboltItems[0];
			}
			else if (uboltItems.Count >= 2)
			{
				// when two or more items are found, return the first item that has same size type
				foreach (UBoltSizeItem item in uboltItems)
				{
					if (item.SizeType != sizeType)
						continue;
					return item;
				}
				// Unlike the exact-match branch, a larger size with no matching size type falls
				// back to the first candidate instead of returning null.
				return uboltItems[0];
			}

			// Reached when the group is empty or every item is smaller than size.
			return null;
		}

		/// <summary>
		/// XML読込
		/// </summary>
		public bool Load(XmlElement groupElement)
		{
			{
				// A group without a SheetID is rejected, so the table never keys a group by an
				// empty name.
				string sheetID = groupElement.GetAttribute("SheetID");
				if (String.IsNullOrEmpty(sheetID))
				{
					return false;
				}
				this.SheetID = sheetID;
			}

			foreach (XmlNode childNode in groupElement.ChildNodes)
			{
				XmlElement itemElement = childNode as XmlElement;
				if (itemElement == null)
					continue;

				const string TagName2 = "Item";
				if (itemElement.Name == TagName2)
				{
					UBoltSizeItem item = new UBoltSizeItem(this);
					if (!item.Load(itemElement))
						continue;
					this.items.Add(item);
					// Every item is also registered in the parent table by its full ID; a later
					// item with the same ID replaces the earlier entry.
					this.parentTable.AddItem(item.ItemFullID, item);
				}
			}

			return true;
		}

		/// <summary>
		/// コピー
		/// </summary>
		public void Copy(UBoltSizeGroup source)
		{
			this.SheetID = source.SheetID;
			// Copied items are also added to the parent table's item index, so Find on the copied
			// table can reach them through that index.
			this.items.Clear();
			foreach (UBoltSizeItem sourceItem in source.items)
			{
				UBoltSizeItem item = new UBoltSizeItem(this);
				item.Copy(sourceItem);
				this.items.Add(item);
				this.parentTable.AddItem(item.ItemFullID, item);
			}
		}

		/// <summary>
		/// クローン
		/// </summary>
		/// <param name="parentTable">新しい親テーブル</param>
		public UBoltSizeGroup Clone(UBoltSizeTable parentTable)
		{
			UBoltSizeGroup newGroup = new UBoltSizeGroup(parentTable);
			newGroup.Copy(this);
			// Repeats what the constructor already set.
			newGroup.parentTable = parentTable;
			return newGroup;
		}
	}

	/// <summary>
	/// U形ボルトサイズのテーブル
	/// </summary>
	public class UBoltSizeTable
	{
		/// <summary>
		/// グループのテーブル (Key = 配線図のシート名)
		/// </summary>
		private Dictionary<string, UBoltSizeGroup> groups = null;
		/// <summary>
		/// U形ボルトサイズのテーブル (Key = PartsIDのフルID)
		/// </summary>
		private Dictionary<string, UBoltSizeItem> items = null;

		public UBoltSizeTable()
		{
			this.groups = new Dictionary<string, UBoltSizeGroup>();
			this.items = new Dictionary<string, UBoltSizeItem>();
		}

		/// <param name="partsFullID">システム部品ID</param>
		internal void AddItem(string partsFullID, UBoltSizeItem item)
		{
			this.items[partsFullID] = item;
		}

		/// <summary>
		/// U形ボルトサイズを検索する
		/// </summary>
		/// <param name="partsFullID">配管のパーツID（SystemDefs.UBoltKey情報を含むPartsID）</param>
		/// <param name="size">サイズ</param>
		/// <param name="sizeType">サイズのタイプ</param>
		/// <returns>該当するグループが見つかった場合は、検索されたU形ボルトサイズ情報。
		/// 	見つからない場合は null
		/// </returns>
		public UBoltSizeItem Find(string partsFullID, double size, UBoltSizeType sizeType)
		{
			UBoltSizeItem group = null;
			PartsID partsID = new PartsID(partsFullID);
			group = null;
			// The lookup uses the ID without its GUID, so parts that differ only by GUID share one
			// entry.
			if (!this.items.TryGetValue(partsID.FullIDWithoutGUID, out group))
			{
				return null;
			}
			// Only the group of the matched item is searched; the result may be a different item
			// of that group.
			return group.ParentGroup.Find(size, sizeType);
		}

		/// <summary>
		/// 配管パーツフォルダのIDを使用して、U形ボルトサイズを検索する
		/// </summary>
		/// <param name="partsFolderID">配管のパーツフォルダのID
		/// 
		/// 引数partsFolderIDからの完全一致する部品フォルダが見つからない場合は、
		/// 包含するフォルダで異なるID（GUIDが異なる）が登録されていないかを確認する
		/// 包含関係の検索例：パイプ¥白ガス管¥アクション¥ボールタップ
		/// </param>
		/// <param name="size">配管サイズ</param>
		/// <param name="sizeType">配管サイズの単位</param>
		/// <returns>検索されたU形ボルトサイズ情報。
		/// 	見つからない場合は null
		/// </returns>
		public UBoltSizeItem FindFolderID(string partsFolderID, double size,
			UBoltSizeType sizeType)
		{
			UBoltSizeGroup group;
			PartsID partsID = new PartsID(partsFolderID);
			// Dictionary key order is not defined, so when several keys start with the folder ID,
			// which group gets searched is not fixed.
			foreach (string key in this.items.Keys)
			{
				if (key.StartsWith(partsID.FullIDWithoutGUID))
				{
					group = this.items[key].ParentGroup;
					if (group != null)
					{
						return group.Find(size, sizeType);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// 配管パーツフォルダのIDを使用して、U形ボルトサイズを検索し、そのパーツIDを返す
		/// </summary>
		/// <param name="partsFolderID">配管のパーツフォルダのID。
		/// 
		/// 引数partsFolderIDからの完全一致する部品フォルダが見つからない場合は、
		/// 包含するフォルダで異なるID（GUIDが異なる）が登録されていないかを確認する
		/// 包含関係の検索例：パイプ¥白ガス管¥アクション¥ボールタップ
		/// </param>
		/// <param name="size">配管サイズ</param>
		/// <param name="sizeType">配管サイズの単位</param>
		/// <returns>検索された部品ID。
		/// 	見つからない場合は null
		/// </returns>
		public PartsID FindFolderIDToPartsID(string partsFolderID, double size,
			UBoltSizeType sizeType)
		{
			UBoltSizeItem foundItem = this.FindFolderID(partsFolderID, size, sizeType);
			if (foundItem != null)
				return foundItem.PartsID;
			return null;
		}

		/// <summary>
		/// XML読込
		/// </summary>
		/// <param name="fileName">XMLのファイル名</param>
		public bool Load(string fileName)
		{
			// Only the groups are cleared; item entries from an earlier load stay in the index and
			// still point at their old groups.
			this.groups.Clear();
			XmlDocument document = Xml.OpenXmlDocument(fileName);
			if (document == null)
				return false;

			XmlElement documentElement = document.DocumentElement;
			if (documentElement == null)
				return false;

			foreach (XmlNode childNode in documentElement.ChildNodes)
			{
				XmlElement groupElement = childNode as XmlElement;
				if (groupElement == null)
					continue;

				const string TagName = "Group";
				if (groupElement.Name == TagName)
				{
					UBoltSizeGroup group = new UBoltSizeGroup(this);
					// A second group with the same SheetID replaces the first in the group table,
					// but its items were already indexed.
					if (group.Load(groupElement))
						this.groups[group.SheetID] = group;
				}
			}

			return true;
		}

		/// <summary>
		/// コピー
		/// </summary>
		public void Copy(UBoltSizeTable source)
		{
			this.groups.Clear();
			this.items.Clear();
			foreach (string key in source.groups.Keys)
			{
				this.groups[key] = source.groups[key].Clone(this);
			}
		}

		/// <summary>
		/// クローン
		/// </summary>
		public UBoltSizeTable Clone()
		{
			UBoltSizeTable newTable = new UBoltSizeTable();
			newTable.Copy(this);
			return newTable;
		}
	}

}
