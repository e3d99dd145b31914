/*
 * Represents one spiral-duct cross fitting as a numbering item. Create looks up a FacilityEntity
 * by key and wraps it. The parent side and the three branch sides then get their connection info
 * through separate setters, and the matching properties return it. The item covers a single
 * entity, so ItemKey and EntityKeySet both come from the wrapped entity's key. The duplicate check
 * requires the other item to be a cross with the same PartsID before it hands over to the base
 * comparison.
 */
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// スパイラルダクト形状のクロス1個に対しての採番情報クラス
	/// </summary>
	public class NumberingSpiralDuctCrossItem :
		NumberingSpiralDuctJointBaseItem,
		INumberingCross
	{
		/// <summary>
		/// Parent-side connection info. It stays null until SetParentConnectInfo is called.
		/// </summary>
		private NumberingConnectInfo parentConnectInfo;

		/// <summary>
		/// The three branch infos are set independently, so any of them can stay null while the
		/// others are filled.
		/// </summary>
		private NumberingConnectInfo branchConnectInfo1;

		private NumberingConnectInfo branchConnectInfo2;

		private NumberingConnectInfo branchConnectInfo3;

		/// <summary>
		/// インスタンスを生成する
		/// </summary>
		/// <param name="database">対象データベース</param>
		/// <param name="entityKey">基本定義情報のエンティティキー</param>
		/// <returns>生成したインスタンス</returns>
		public static NumberingSpiralDuctCrossItem Create(Database database, EntityKey entityKey)
		{
			// The as-cast turns a missing entity and an entity of another type alike into null,
			// and the caller then gets null instead of an item.
			FacilityEntity facilityEntity = database.FindEntity(entityKey) as FacilityEntity;
			if (facilityEntity == null)
			{
				return null;
			}

			NumberingSpiralDuctCrossItem numberingElbowItem = new NumberingSpiralDuctCrossItem();
			// sourceEntity is assigned here, not in a constructor. ItemKey, EntityKeySet and the
			// PartsID comparison all dereference it, so they depend on this assignment.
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
		/// 枝側部材継手情報３ を取得する
		/// </summary>
		public virtual NumberingConnectInfo BranchConnectInfo3
		{
			get
			{
				return this.branchConnectInfo3;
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
				// A new set is built on every read and holds only this cross's own key. Changing
				// the returned set does not affect the item.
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
		/// 枝側部材継手情報３ を設定する
		/// </summary>
		/// <param name="numberingConnectInfo">枝側部材継手情報</param>
		public virtual void SetBranchConnectInfo3(NumberingConnectInfo numberingConnectInfo)
		{
			this.branchConnectInfo3 = numberingConnectInfo;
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
			// A null item, or one of any other type such as an elbow or tee item, yields false, so
			// only crosses are compared with each other.
			NumberingSpiralDuctCrossItem otherNumberingSpiralDuctCrossItem = otherNumberingItem as NumberingSpiralDuctCrossItem;
			if (otherNumberingSpiralDuctCrossItem == null)
			{
				return false;
			}

			// Crosses with different PartsID are never attribute-only duplicates. When the PartsID
			// values are equal, the base class makes the decision.
			if (this.sourceEntity.PartsID != otherNumberingSpiralDuctCrossItem.sourceEntity.PartsID)
			{
				return false;
			}

			return base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);
		}
	}
}
