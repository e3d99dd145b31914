/*
 * Holds the display attributes of a moved entity as public serializable fields, plus a list of
 * viewport IDs that act as exceptions to the Single flag. Copy takes every field from another
 * instance. ViewIDAdd skips IDs that are already present and creates the list on first use.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.FacilityItems
{
	[Serializable]
	public class TransportAttribute
	{
		/// <summary>移動キー名</summary>
		public string MovementKeyName;
		/// <summary>エンティティの型名</summary>
		public string EntityTypeName;
		/// <summary>部材決定番号</summary>
		public uint SubSetID;
		/// <summary>AIRRAD専用配管種類名</summary>
		public string YoutoName;
		/// <summary>材質名</summary>
		public string MaterialName;
		/// <summary>参照記号名</summary>
		public string SingleSymbolName;
		/// <summary>単線、複線</summary>
		public bool Single;
		/// <summary>表示するビューポートのID配列</summary>
		public List<uint> ViewportIDs;

		/// <summary>
		/// 属性をコピーする
		/// </summary>
		/// <param name="attribute">属性</param>
		public void Copy(TransportAttribute attribute)
		{
			// SingleSymbolName is among the copied fields, so the target takes the source's value.
			this.EntityTypeName = attribute.EntityTypeName;
			this.MovementKeyName = attribute.MovementKeyName;
			this.SubSetID = attribute.SubSetID;
			this.YoutoName = attribute.YoutoName;
			this.MaterialName = attribute.MaterialName;
			this.SingleSymbolName = attribute.SingleSymbolName;
			this.Single = attribute.Single;

			//表示ビューポートIDのコピー
			this.ViewIDClear();
			if (attribute.ViewportIDs != null)
			{
				foreach (uint viewportID in attribute.ViewportIDs)
				{
					this.ViewIDAdd(viewportID);
				}
			}
		}

		/// <summary>単線、複線を判定する</summary>
		/// <returns>単線の場合は true。</returns>
		public bool IsSingle()
		{
			return this.Single;
		}

		/// <summary>指定したビューポートIDで単線、複線を判定する</summary>
		/// <returns>単線であり、指定のビューポートIDを持っていない場合は true。複線であり指定のビューポートIDを持っている場合は true。</returns>
		public bool IsSingle(uint viewportID)
		{
			// A listed viewport flips the Single flag for that viewport: with Single true and
			// ViewportIDs {5}, IsSingle(5) is false and IsSingle(7) is true.
			if (this.Single && ViewIDFind(viewportID) < 0)
			{
				return true;
			}
			if (!this.Single && ViewIDFind(viewportID) >= 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>ビューポートIDを追加する</summary>
		/// <param name="viewportID">ビューポートID</param>
		public void ViewIDAdd(uint viewportID)
		{
			if (this.ViewportIDs == null)
			{
				this.ViewportIDs = new List<uint>();
			}

			// A linear scan rejects an ID that is already present, so each ID added here appears
			// only once.
			foreach (uint id in this.ViewportIDs)
			{
				if (id == viewportID)
				{
					return;
				}
			}
			this.ViewportIDs.Add(viewportID);
		}

		/// <summary>ビューポートIDを削除する</summary>
		/// <param name="viewportID">ビューポートID</param>
		public void ViewIDRemove(uint viewportID)
		{
			if (this.ViewportIDs != null)
			{
				// List.Remove drops only the first occurrence.
				this.ViewportIDs.Remove(viewportID);
			}
		}

		/// <summary>ビューポートIDをすべて削除する</summary>
		public void ViewIDClear()
		{
			if (this.ViewportIDs != null)
			{
				this.ViewportIDs.Clear();
			}
		}

		/// <summary>ビューポートのインデックスを取得する</summary>
		/// <param name="viewportID">ビューポートID</param>
		/// <returns>指定のビューポートIDが見つかった場合はインデックスを返す。見つからない場合は -1 を返す。</returns>
		public int ViewIDFind(uint viewportID)
		{
			if (this.ViewportIDs == null)
			{
				return -1;
			}

			// Returns the position in ViewportIDs, or -1 when the list is null or does not hold
			// the ID.
			int count = 0;
			foreach (uint id in this.ViewportIDs)
			{
				if (id == viewportID)
				{
					return count;
				}

				count++;
			}

			return -1;
		}

		/// <summary>ビューポートID数を取得する</summary>
		public int ViewIDCount()
		{
			if (this.ViewportIDs == null)
			{
				return 0;
			}

			return this.ViewportIDs.Count;
		}
	}
}
