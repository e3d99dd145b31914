/*
 * Represents one spiral-duct tee as a numbering item. Create wraps the FacilityEntity found by
 * key. The parent side and the two branch sides then receive their connection info through
 * setters, and the matching properties read it back. Keys and key sets come from that single
 * entity. The duplicate check accepts only another tee with the same PartsID before it defers to
 * the base class.
 */
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// スパイラルダクト形状のティ1個に対しての採番情報クラス
	/// </summary>
	public class NumberingSpiralDuctTeeItem :
		NumberingSpiralDuctJointBaseItem,
		INumberingTee
	{
		/// <summary>
		/// Parent and branch infos start null and change only through their setters, so readers
		/// must allow for unset sides.
		/// </summary>
		private NumberingConnectInfo parentConnectInfo;

		private NumberingConnectInfo branchConnectInfo1;

		private NumberingConnectInfo branchConnectInfo2;

		/// <summary>
		/// インスタンスを生成する
		/// </summary>
		/// <param name="database">対象データベース</param>
		/// <param name="entityKey">基本定義情報のエンティティキー</param>
		/// <returns>生成したインスタンス</returns>
		public static NumberingSpiralDuctTeeItem Create(Database database, EntityKey entityKey)
		{
			// Create returns null when the key finds nothing or finds an entity that is not a
			// FacilityEntity.
			FacilityEntity facilityEntity = database.FindEntity(entityKey) as FacilityEntity;
			if (facilityEntity == null)
			{
				return null;
			}

			NumberingSpiralDuctTeeItem numberingElbowItem = new NumberingSpiralDuctTeeItem();
			numberingElbowItem.sourceEntity = facilityEntity;
			return numberingElbowItem;
		}

		/// <summary>
		/// 親側部材継手情報 を取得する
		/// </summary>
		public virtual NumberingConnectInfo ParentConnectInfo
		{
			get
			{
				return this.parentConnectInfo;
			}
		}

		/// <summary>
		/// 枝側部材継手情報１ を取得する
		/// </summary>
		public virtual NumberingConnectInfo BranchConnectInfo1
		{
			get
			{
				return this.branchConnectInfo1;
			}
		}

		/// <summary>
		/// 枝側部材継手情報２ を取得する
		/// </summary>
		public virtual NumberingConnectInfo BranchConnectInfo2
		{
			get
			{
				return this.branchConnectInfo2;
			}
		}

		/// <summary>
		/// 採番対象のエンティティキーを取得する
		/// </summary>
		public override EntityKey ItemKey
		{
			get
			{
				EntityKey entityKey = this.sourceEntity.EntityKey;
				return entityKey;
			}
		}

		/// <summary>
		/// 採番対象のエンティティキーのHashSetを取得する
		/// </summary>
		public override EntityKeySet EntityKeySet
		{
			get
			{
				// A new set holding only this tee's key is returned on every read.
				EntityKeySet entityKeySet = new EntityKeySet();
				EntityKey key = this.sourceEntity.EntityKey;
				entityKeySet.Add(key);
				return entityKeySet;
			}
		}

		/// <summary>
		/// 親側部材継手情報 を設定する
		/// </summary>
		/// <param name="numberingConnectInfo">親側部材継手情報</param>
		public virtual void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo)
		{
			this.parentConnectInfo = numberingConnectInfo;
		}

		/// <summary>
		/// 枝側部材継手情報１ を設定する
		/// </summary>
		/// <param name="numberingConnectInfo">枝側部材継手情報</param>
		public virtual void SetBranchConnectInfo1(NumberingConnectInfo numberingConnectInfo)
		{
			this.branchConnectInfo1 = numberingConnectInfo;
		}

		/// <summary>
		/// 枝側部材継手情報２ を設定する
		/// </summary>
		/// <param name="numberingConnectInfo">枝側部材継手情報</param>
		public virtual void SetBranchConnectInfo2(NumberingConnectInfo numberingConnectInfo)
		{
			this.branchConnectInfo2 = numberingConnectInfo;
		}

		/// <summary>
		/// 属性のみ重複しているものかどうか
		/// </summary>
		/// <param name="numberingClassification">採番の分類</param>
		/// <param name="otherNumberingItem">他の採番装置</param>
		/// <returns>属性のみ重複している場合はtrue</returns>
		public override bool IsDuplicateAttributeOnly(
			NumberingClassification numberingClassification,
			NumberingItem otherNumberingItem)
		{
			// Any item that is not a tee, or null, makes this return false.
			NumberingSpiralDuctTeeItem otherNumberingSpiralDuctTeeItem = otherNumberingItem as NumberingSpiralDuctTeeItem;
			if (otherNumberingSpiralDuctTeeItem == null)
			{
				return false;
			}

			// Tees with different PartsID are never attribute-only duplicates. Equal IDs are
			// passed on to the base check.
			if (this.sourceEntity.PartsID != otherNumberingSpiralDuctTeeItem.sourceEntity.PartsID)
			{
				return false;
			}

			return base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);
		}
	}
}
