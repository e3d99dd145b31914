/*
 * Presents a Duct entity found in a Database as a straight-pipe numbering item. It reads key,
 * direction vector, floor, size text, purpose, flange size and drawn length from the duct on each
 * access, while the item name is a fixed string. Instances come from Create, which returns null
 * when the key does not lead to a Duct. A new parent or branch connection replaces the old one.
 * Wedge branch connections accumulate in call order and are read back through an indexer that
 * returns null out of range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using ValleLia.Databases;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// 全さしフランジ付きダクトと接続金物の採番品目
	/// </summary>
	public class NumberingRectDuctRouteItem : NumberingRectDuctRouteBaseItem, INumberingRouteWithWedge
	{
		#region private members...

		/// <summary>
		/// 金属ダクトのエンティティ
		/// </summary>
		private Duct ductEntity;

		/// <summary>
		/// 親接続情報
		/// </summary>
		private NumberingConnectInfo parentConnectInfo;

		/// <summary>
		/// 分岐接続情報
		/// </summary>
		private NumberingConnectInfo branchConnectInfo;

		/// <summary>
		/// Append-only: entries keep the order of AddBranchWedgeConnectInfo calls, and duplicates
		/// or nulls are stored as given.
		/// </summary>
		private List<NumberingConnectInfo> branchWedgeConnectInfos = new List<NumberingConnectInfo>();
		#endregion

		/// <summary>
		/// 新しい NumberingRectDuctRouteItem のインスタンスを作成します
		/// </summary>
		/// <returns></returns>
		public static NumberingRectDuctRouteItem Create(Database database, EntityKey entityKey)
		{
			// Only a Duct qualifies. Any other entity type, or no entity, gives null.
			var ductEntity = database.FindEntity(entityKey) as Duct;
			if (ductEntity == null)
				return null;

			var ret = new NumberingRectDuctRouteItem();
			ret.ductEntity = ductEntity;
			// The unit is captured once, while the other properties read the duct again on each
			// access.
			ret.fabricateDuctUnit = ductEntity.GetFabricateDuctUnit();
			return ret;
		}

		#region public properties...
		/// <summary>
		/// 親接続情報
		/// </summary>
		public virtual NumberingConnectInfo ParentConnectInfo { get { return parentConnectInfo; } }

		/// <summary>
		/// 分岐接続情報
		/// </summary>
		public virtual NumberingConnectInfo BranchConnectInfo { get { return branchConnectInfo; } }

		/// <summary>
		/// 補強分岐接続情報
		/// </summary>
		[IndexerName("BranchWedgeConnectInfo")]
		public virtual NumberingConnectInfo this[int index] {
			get {
				// Negative or too-large indexes give null, so callers should bound loops by
				// BranchWedgeConnectCount.
				if (index < 0 || index >= branchWedgeConnectInfos.Count)
					return null;
				return branchWedgeConnectInfos[index];
			}
		}

		/// <summary>
		/// 補強分岐接続情報の個数
		/// </summary>
		public virtual int BranchWedgeConnectCount { get { return branchWedgeConnectInfos.Count; } }

		/// <summary>
		/// 品目の識別キーを取得
		/// </summary>
		public override EntityKey ItemKey { get { return ductEntity.EntityKey; } }

		/// <summary>
		/// 品目の元になったエンティティのキーセットを取得
		/// </summary>
		public override EntityKeySet EntityKeySet
		{
			get
			{
				// Builds a new set holding only the duct's key on every access.
				EntityKeySet ret = new EntityKeySet();
				EntityKey entityKey = ductEntity.EntityKey;
				ret.Add(entityKey);
				return ret;
			}
		}

		/// <summary>
		/// 金属ダクトのベクトル(取付方向)
		/// </summary>
		public Point Vector { get { return ductEntity.Vector; } }

		/// <summary>
		/// 品目名を取得します
		/// </summary>
		public override string Name { get { return "直管"; } }

		/// <summary>
		/// 基準階名を取得します
		/// </summary>
		public override string BaseFloorName { get { return ductEntity.BaseFloorName; } }

		/// <summary>
		/// 仕様を取得します
		/// </summary>
		public override string SizeText { get { return ductEntity.FabricateDuctUnitSizeText; } }

		/// <summary>
		/// 用途名を取得
		/// </summary>
		public override string PurposeName { get { return ductEntity.GetPurposeName(); } }

		/// <summary>
		/// フランジサイズ(mm単位)を取得
		/// </summary>
		public override double FlangeSize { get { return ductEntity.FablicateFlangeSize(); } }

		/// <summary>
		/// 作図値の長さ(2次元線分長さの合計)
		/// </summary>
		public override double LengthRealLines { get { return ductEntity.LengthRealLines; } }
		#endregion

		#region public methods...
		/// <summary>
		/// 親接続情報を設定
		/// </summary>
		/// <param name="numberingConnectInfo"></param>
		public virtual void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo) { parentConnectInfo = numberingConnectInfo; }

		/// <summary>
		/// 分岐接続情報を設定
		/// </summary>
		/// <param name="numberingConnectInfo"></param>
		public virtual void SetBranchConnectInfo(NumberingConnectInfo numberingConnectInfo) { branchConnectInfo = numberingConnectInfo; }

		/// <summary>
		/// 補強分岐接続情報を設定
		/// </summary>
		/// <param name="numberingConnectInfo"></param>
		public virtual void AddBranchWedgeConnectInfo(NumberingConnectInfo numberingConnectInfo) { branchWedgeConnectInfos.Add(numberingConnectInfo); }
		#endregion
	}
}
