/*
 * Keeps, for each external reference ID, a FloorMask of floors to hide. Add and GetMask create a
 * new entry only for an ID not yet present. Add copies the given mask into the entry's own
 * FloorMask, while GetMask and FindMask hand out the stored instance, so edits through it change
 * this list directly. Bulk operations such as ReplaceNames, ExchangeFloor and
 * RemoveNotUsedFloorName pass the call on to every entry's mask. Read and Write store the entries
 * under keys built from a caller-supplied prefix, and GC.KeepAlive(this) keeps the instance
 * reachable up to those points in each member.
 */
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 表示しないフロアの外部参照リストクラス
	/// </summary>
	[Serializable]
	public class ExternalFloorMask : IEnumerable
	{
		#region inner class

		/// <summary>
		/// 外部参照ごとのフロアマスク
		/// </summary>
		[Serializable]
		public class Entry
		{
			/// <summary>
			/// 空のリストの作成
			/// </summary>
			public Entry ()
			{
				// Each entry owns its mask from construction, and Mask has no setter, so content
				// gets in only by copying into it or by editing the returned instance.
				mask = new FloorMask ();
			}

			private readonly FloorMask mask;

			/// <summary>
			/// 外部参照ID
			/// </summary>
			public uint ID;

			/// <summary>
			/// 表示しないフロアマスク
			/// </summary>
			public FloorMask Mask
			{
				get
				{
					return mask;
				}
			}
		}

		#endregion // inner class

		/// <summary>
		/// Entries stay in insertion order, and the indices used by the indexer and RemoveAt refer
		/// to this order.
		/// </summary>
		private List<Entry>					items;


		/// <summary>
		/// 空のリストを作成
		/// </summary>
		public ExternalFloorMask ()
		{
			items = new List<Entry> ();
		}


		/// <summary>
		/// 空かどうか
		/// </summary>
		public bool IsEmpty
		{
			[return: MarshalAs (UnmanagedType.U1)]
			get
			{
				bool isEmpty = (items.Count == 0);
				GC.KeepAlive (this);
				return isEmpty;
			}
		}


		/// <summary>
		/// 個数
		/// </summary>
		public int Count
		{
			get
			{
				int count = items.Count;
				GC.KeepAlive (this);
				return count;
			}
		}


		/// <summary>
		/// インデックス
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <returns>インデックスのところで設定されているマスク</returns>
		public Entry this[int index]
		{
			get
			{
				Entry item = items[index];
				GC.KeepAlive (this);
				return item;
			}
		}


		/// <summary>
		/// コピーを作成
		/// </summary>
		/// <returns>コピー</returns>
		public ExternalFloorMask Clone ()
		{
			ExternalFloorMask masks = new ExternalFloorMask ();
			CopyTo (masks);
			return masks;
		}


		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="masks">コピー先</param>
		public void CopyTo (ExternalFloorMask masks)
		{
			// The target is emptied first, so any entries it had under IDs absent here are dropped
			// rather than merged.
			masks.items.Clear ();
			GC.KeepAlive (masks);
			foreach (Entry item in items)
			{
				uint id = item.ID;
				// Add copies the mask content, so the target ends up with its own FloorMask
				// instances and later edits on either side do not affect the other.
				masks.Add (id, item.Mask);
			}
			GC.KeepAlive (this);
		}


		/// <summary>
		/// マスク追加
		/// </summary>
		/// <param name="id">外部参照ID</param>
		/// <param name="mask">フロアマスク</param>
		public void Add (uint id, FloorMask mask)
		{
			// A linear search; when the ID exists, its mask content is overwritten in place and
			// the entry keeps its position, so this method never adds a second entry for that ID.
			foreach (Entry item in items)
			{
				if (item.ID == id)
				{
					mask.CopyTo (item.Mask); // 既存
					GC.KeepAlive (this);
					return;
				}
			}

			Entry structure = new Entry ();
			structure.ID = id;
			mask.CopyTo (structure.Mask);
			items.Add (structure);
			GC.KeepAlive (this);
		}


		/// <summary>
		/// フロアマスクを削除
		/// </summary>
		/// <param name="id">フロアマスクのIDを指定して削除する</param>
		public void Remove (uint id)
		{
			// Every entry with the ID is removed, and i-- makes the loop recheck the slot that the
			// next entry shifted into. For IDs [5,5,7], Remove(5) removes index 0 twice and leaves
			// [7].
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].ID == id)
				{
					items.RemoveAt (i);
					i--;
				}
			}
			GC.KeepAlive (this);
		}


		/// <summary>
		/// フロアマスクを削除
		/// </summary>
		/// <param name="index">フロアマスクのインデックスで削除する</param>
		public void RemoveAt (int index)
		{
			// An index out of range is ignored instead of throwing.
			if (index >= 0 && (index < items.Count))
				items.RemoveAt (index);
			GC.KeepAlive (this);
		}

		/// <summary>
		/// マスクに指定されていない外部参照を削除する
		/// </summary>
		/// <param name="settings">外部参照で指定されているID</param>
		public void RemoveNoSettings (ExternalReferenceSetting settings)
		{
			// Keeps only the entries whose ID the setting contains, stepping back like Remove so
			// that neighbouring removals are not skipped.
			for (int i = 0; i < items.Count; i++)
			{
				if (!settings.ContainsID (items[i].ID))
				{
					items.RemoveAt (i);
					i--;
				}
			}
			GC.KeepAlive (this);
		}


		/// <summary>
		/// クリア
		/// </summary>
		public void Clear ()
		{
			items.Clear ();
			GC.KeepAlive (this);
		}


		/// <summary>
		/// 登録されているかどうか
		/// </summary>
		/// <param name="id">外部参照ID</param>
		/// <returns>判定</returns>
		[return: MarshalAs (UnmanagedType.U1)]
		public bool Contains (uint id)
		{
			// Returns on the first entry with a matching ID.
			foreach (Entry item in items)
			{
				if (item.ID == id)
				{
					GC.KeepAlive (this);
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// 登録されているフロアマスクを検索
		/// </summary>
		/// <param name="id">外部参照ID</param>
		/// <returns>登録されているならば、フロアマスク。なければ、null。</returns>
		public FloorMask FindMask (uint id)
		{
			// Returns the stored mask itself, not a copy, or null when no entry has the ID.
			foreach (Entry item in items)
			{
				if (item.ID == id)
				{
					FloorMask mask = item.Mask;
					GC.KeepAlive (this);
					return mask;
				}
			}
			GC.KeepAlive (this);
			return null;
		}


		/// <summary>
		/// フロアマスクを取得（作成）
		/// </summary>
		/// <param name="id">外部参照ID</param>
		/// <returns>登録されているならば、フロアマスク。なければ新しく作成したフロアマスク。</returns>
		public FloorMask GetMask (uint id)
		{
			// Unlike FindMask this does not return null: a missing ID gets a new entry with an
			// empty mask appended, and the caller edits that stored mask directly.
			foreach (Entry item in items)
			{
				if (item.ID == id)
				{
					FloorMask mask = item.Mask;
					GC.KeepAlive (this);
					return mask;
				}
			}
			Entry structure = new Entry ();
			structure.ID = id;
			items.Add (structure);
			FloorMask mask1 = structure.Mask;
			GC.KeepAlive (this);
			return mask1;
		}


		/// <summary>
		/// 等しいかどうか
		/// </summary>
		/// <param name="ExternalFloorMask1">判定対象</param>
		/// <param name="ExternalFloorMask2">判定対象</param>
		/// <returns>判定</returns>
		[return: MarshalAs (UnmanagedType.U1)]
		public static bool Equals (ExternalFloorMask ExternalFloorMask1, ExternalFloorMask ExternalFloorMask2)
		{
			// どちらかが null
			if (ExternalFloorMask1 == null)
			{
				// 双方がnull
				if (ExternalFloorMask2 == null)
					return true;

				// 有りと無しは一致しない。
				if (ExternalFloorMask2.Count != 0)
					return false;
				// A null list counts as equal to an empty one, so null against a list with zero
				// entries gives true.
				return true;
			}

			// 有りと無しは一致しない。
			if (ExternalFloorMask2 == null)
			{
				if (ExternalFloorMask1.Count != 0)
					return false;
				return true;
			}

			// 項目数が異なれば一致しない。
			if (ExternalFloorMask1.Count != ExternalFloorMask2.Count)
				return false;

			// With equal counts, each entry of the first list must find a mask under the same ID
			// in the second that FloorMask.Equals accepts, and entry order does not matter: [A:m1,
			// B:m2] equals [B:m2, A:m1].
			foreach (Entry item in ExternalFloorMask1)
			{
				// フロアマスク2に含まれていない→一致しない
				FloorMask mask2 = ExternalFloorMask2.FindMask (item.ID);
				if (mask2 == null)
					return false;

				// 参照ごとのフロアマスクが異なれば一致しない
				if (!FloorMask.Equals (mask2, item.Mask))
					return false;
			}

			// １つも不一致ではないので、一致
			return true;
		}


		/// <summary>
		/// 等しいかどうか
		/// </summary>
		/// <param name="ExternalFloorMask">判定対象</param>
		/// <returns>判定</returns>
		[return: MarshalAs (UnmanagedType.U1)]
		public bool Equals (ExternalFloorMask ExternalFloorMask)
		{
			return Equals (this, ExternalFloorMask);
		}


		/// <summary>
		/// 名称を置換
		/// </summary>
		/// <param name="names">置換前後の名称</param>
		public void ReplaceNames (Dictionary<string, string> names)
		{
			foreach (Entry item in items)
			{
				item.Mask.ReplaceNames (names);
			}
			GC.KeepAlive (this);
		}


		/// <summary>
		/// 高さの設定により、使用していないフロア名称を削除
		/// </summary>
		/// <param name="floorHeightSetting">高さの設定</param>
		public void RemoveNotUsedFloorName (FloorHeightSetting floorHeightSetting)
		{
			foreach (Entry item in items)
			{
				item.Mask.RemoveNotUsedFloorName (floorHeightSetting);
			}
			GC.KeepAlive (this);
		}


		/// <summary>
		/// フロア入替設定により、フロア名称を入れ替える
		/// </summary>
		/// <param name="floorExchangeSetting">フロア入替設定</param>
		public void ExchangeFloor (FloorExchangeSetting floorExchangeSetting)
		{
			foreach (Entry item in items)
			{
				item.Mask.ExchangeFloor (floorExchangeSetting);
			}
			GC.KeepAlive (this);
		}

		/// <summary>
		/// C#用
		/// </summary>
		/// <returns>整列子</returns>
		public virtual IEnumerator GetEnumerator ()
		{
			// Yields Entry objects, and because List enumerators throw when the list changes, the
			// list must not be modified while the enumerator is in use.
			IEnumerator enumerator = items.GetEnumerator ();
			GC.KeepAlive (this);
			return enumerator;
		}


		/// <summary>
		/// 復元
		/// </summary>
		/// <param name="reader">ディクショナリリーダー</param>
		/// <param name="key">キー</param>
		public void Read (DictionaryReader reader, string key)
		{
			// Existing entries are discarded before loading. With key "Ext" the reader looks up
			// "ExtCount", then "Ext0.ID" and the mask under prefix "Ext0.", then "Ext1.ID", and so
			// on.
			items.Clear ();
			int count = 0;
			reader.ReadInt32 (key + "Count", ref count);
			for (int i = 0; i < count; i++)
			{
				string bkey = key + i + ".";
				Entry structure = new Entry ();
				// Entries are appended as they are read, without checking for repeated IDs.
				reader.ReadID (bkey + "ID", ref structure.ID);
				structure.Mask.Read (reader, bkey);
				items.Add (structure);
			}
			GC.KeepAlive (this);
		}


		/// <summary>
		/// 保存
		/// </summary>
		/// <param name="writer">ディクショナリ書込</param>
		/// <param name="key">キー</param>
		public void Write (DictionaryWriter writer, string key)
		{
			// Writes the key layout Read expects: prefix+"Count", then, for entry i, the ID under
			// prefix+i+".ID" and the mask under prefix+i+".".
			writer.WriteInt32 (key + "Count", items.Count);
			for (int i = 0; i < items.Count; i++)
			{
				string bkey = key + i + ".";
				Entry structure = items[i];
				uint id = structure.ID;
				writer.WriteID (bkey + "ID", id);
				structure.Mask.Write (writer, bkey);
			}
			GC.KeepAlive (this);
		}
	}
}
