/*
 * Represents spiral-duct elbows as numbering items. It also has a subclass for a variant whose
 * displayed name can carry a duct thickness. Create looks up a FacilityEntity by key and wraps it.
 * The parent and branch connection infos are filled later through their setters and stay null
 * until then. Keys, key sets and duplicate checks all read the wrapped entity. The subclass hides
 * Create with new so that it builds its own type, and it routes Name through its own Abbreviation.
 */
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// スパイラルダクト形状のエルボ1個に対しての採番情報クラス
	/// </summary>
	public class NumberingSpiralDuctElbowItem :
		NumberingSpiralDuctJointBaseItem,
		INumberingElbow
	{
		/// <summary>
		/// Both connection infos start null and are only changed by their setters.
		/// </summary>
		private NumberingConnectInfo parentConnectInfo;

		private NumberingConnectInfo branchConnectInfo;

		/// <summary>
		/// インスタンスを生成する
		/// </summary>
		/// <param name="database">対象データベース</param>
		/// <param name="entityKey">基本定義情報のエンティティキー</param>
		/// <returns>生成したインスタンス</returns>
		public static NumberingSpiralDuctElbowItem Create(Database database, EntityKey entityKey)
		{
			// A missing entity, or one that is not a FacilityEntity, makes Create return null.
			FacilityEntity facilityEntity = database.FindEntity(entityKey) as FacilityEntity;
			if (facilityEntity == null)
			{
				return null;
			}

			NumberingSpiralDuctElbowItem numberingSpiralDuctElbowItem = new NumberingSpiralDuctElbowItem();
			numberingSpiralDuctElbowItem.sourceEntity = facilityEntity;
			return numberingSpiralDuctElbowItem;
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
		/// 枝側部材継手情報 を取得する
		/// </summary>
		public virtual NumberingConnectInfo BranchConnectInfo
		{
			get
			{
				return this.branchConnectInfo;
			}
		}

		/// <summary>
		/// 種別（短縮名）を取得する
		/// </summary>
		public override string Abbreviation
		{
			// Passes the base value through unchanged. NumberingSpiralDuctSilentElbowItem
			// overrides it again to append the thickness.
			get
			{
				return base.Abbreviation;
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
				// A new single-key set is built on every read, so callers cannot change the item
				// through it.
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
		/// 枝側部材継手情報 を設定する
		/// </summary>
		/// <param name="numberingConnectInfo">枝側部材継手情報</param>
		public virtual void SetBranchConnectInfo(NumberingConnectInfo numberingConnectInfo)
		{
			this.branchConnectInfo = numberingConnectInfo;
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
			// The silent subclass is also a NumberingSpiralDuctElbowItem, so this cast accepts it.
			// A plain elbow and a silent elbow with equal PartsID therefore both go on to the base
			// comparison.
			NumberingSpiralDuctElbowItem otherNumberingSpiralDuctElbowItem = otherNumberingItem as NumberingSpiralDuctElbowItem;
			if (otherNumberingSpiralDuctElbowItem == null)
			{
				return false;
			}

			// A PartsID mismatch rules out an attribute-only duplicate before the base comparison
			// runs.
			if (this.sourceEntity.PartsID != otherNumberingSpiralDuctElbowItem.sourceEntity.PartsID)
			{
				return false;
			}

			return base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);
		}
	}

	/// <summary>
	/// スパイラルダクト形状の曲がり（PT製）1個に対しての採番情報クラス
	/// </summary>
	public class NumberingSpiralDuctSilentElbowItem :
		NumberingSpiralDuctElbowItem
	{
		/// <summary>
		/// インスタンスを生成する
		/// </summary>
		/// <param name="database">対象データベース</param>
		/// <param name="entityKey">基本定義情報のエンティティキー</param>
		/// <returns>生成したインスタンス</returns>
		public static new NumberingSpiralDuctSilentElbowItem Create(Database database, EntityKey entityKey)
		{
			// Hides the base Create. Calling NumberingSpiralDuctElbowItem.Create still yields the
			// plain elbow type, so the caller picks the variant by the class it names.
			FacilityEntity facilityEntity = database.FindEntity(entityKey) as FacilityEntity;
			if (facilityEntity == null)
			{
				return null;
			}

			NumberingSpiralDuctSilentElbowItem numberingSpiralDuctElbowItem = new NumberingSpiralDuctSilentElbowItem();
			numberingSpiralDuctElbowItem.sourceEntity = facilityEntity;
			return numberingSpiralDuctElbowItem;
		}

		/// <summary>
		/// 名称を取得する
		/// </summary>
		public override string Name
		{
			get
			{
				// Name returns Abbreviation, so it carries the same thickness suffix when T16 is
				// set.
				return this.Abbreviation;
			}
		}

		/// <summary>
		/// 種別（短縮名）を取得する
		/// </summary>
		public override string Abbreviation
		{
			get
			{
				// When T16 is set, the value from GetDuctThicknessT16 is appended in parentheses
				// after the part item name. For example, name N with thickness 0.8 gives N(t0.8).
				// The number uses double.ToString with current-culture formatting. Otherwise the
				// part item name is returned alone.
				if (this.sourceEntity.T16)
				{
					double thicknessT16 = this.sourceEntity.GetDuctThicknessT16();
					string name = this.sourceEntity.PartsItemName + "(t" + thicknessT16.ToString() + ")";
					return name;
				}
				string abbreviation = this.sourceEntity.PartsItemName;
				return abbreviation;
			}
		}
	}
}
