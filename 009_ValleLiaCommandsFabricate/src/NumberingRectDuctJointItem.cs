/*
 * Wraps facility part entities looked up in a Database as numbering items for fabricating
 * rectangular ducts and their joints. Each concrete class has a static Create that finds the
 * entity by key, returns null when the lookup fails, and otherwise stores the entity and its
 * fabricate duct unit. The shared base reads name, floor, size text, purpose and flange size from
 * that entity on every access instead of copying them. Callers then attach parent and branch
 * connection info through the setters. Each duplicate check rejects another item unless it casts
 * to the checking class and has the same PartsID, and only then defers to the inherited
 * comparison.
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
	/// 全さしフランジ付きダクトと接続金物の採番品目の基底クラス
	/// </summary>
	public abstract class NumberingRectDuctJointBaseItem : NumberingRectDuctItem
	{
		/// <summary>
		/// 品目のもとになる構成部品エンティティ
		/// </summary>
		protected FacilityEntity sourceEntity;

		/// <summary>
		/// 品目名を取得します
		/// </summary>
		public override string Name { get { return sourceEntity.EntityName; } }

		/// <summary>
		/// 基準階名を取得します
		/// </summary>
		public override string BaseFloorName { get { return sourceEntity.BaseFloorName; } }

		/// <summary>
		/// 仕様を取得します
		/// </summary>
		public override string SizeText { get { return sourceEntity.FabricateDuctUnitSizeText; } }

		/// <summary>
		/// 用途名を取得
		/// </summary>
		public override string PurposeName { get { return sourceEntity.GetPurposeName(); } }

		/// <summary>
		/// フランジサイズ(mm単位)を取得
		/// </summary>
		public override double FlangeSize { get { return sourceEntity.FablicateFlangeSize(); } }
	}

	/// <summary>
	/// 形鋼さし付き直管とさし付き直管同断面異形管の採番品目の基底クラス
	/// </summary>
	public abstract class NumberingRectDuctStraightItem : NumberingRectDuctJointBaseItem, INumberingStraight
	{
		/// <summary>
		/// 親接続情報
		/// </summary>
		protected NumberingConnectInfo parentConnectInfo;

		/// <summary>
		/// 分岐接続情報
		/// </summary>
		protected NumberingConnectInfo branchConnectInfo;

		/// <summary>
		/// 親接続情報
		/// </summary>
		public virtual NumberingConnectInfo ParentConnectInfo { get { return parentConnectInfo; } }

		/// <summary>
		/// 分岐接続情報
		/// </summary>
		public virtual NumberingConnectInfo BranchConnectInfo { get { return branchConnectInfo; } }

		/// <summary>
		/// 品目の識別キーを取得
		/// </summary>
		public override EntityKey ItemKey { get { return sourceEntity.EntityKey; } }

		/// <summary>
		/// 品目の元になったエンティティのキーセットを取得
		/// </summary>
		public override EntityKeySet EntityKeySet
		{
			get
			{
				// Builds a new set on every access holding the source entity's key, so a caller
				// that adds to or edits the returned set changes neither this item nor later
				// results.
				EntityKeySet ret = new EntityKeySet();
				EntityKey entityKey = sourceEntity.EntityKey;
				ret.Add(entityKey);
				return ret;
			}
		}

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
		/// 同じ採番分類の他の採番品目と、品目名、接続パイプ仕様、品番、弁の設置有無が同じこと以外で重複かどうか判定する
		/// </summary>
		/// <param name="numberingClassification">この採番品目と otherNumberingItem の採番分類</param>
		/// <param name="otherNumberingItem">この採番品目と重要な属性が同じかどうか判定する他の採番品目</param>
		/// <returns>同じ採番分類の他の採番品目と、品目名、品番、弁の設置有無が同じこと以外の属性から勘案して判定した結果</returns>
		public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
		{
			// The as cast gives null both when otherNumberingItem is null and when it is not a
			// straight item, and either case means not a duplicate. The cast accepts any subclass,
			// so a hopper, bump hopper, damper or gasket item can pass this step against one
			// another.
			var otherItem = otherNumberingItem as NumberingRectDuctStraightItem;
			if (otherItem == null)
				return false;

			// Entities with different PartsID values are never duplicates. This check runs first,
			// so the inherited comparison only sees pairs made from the same part.
			if(this.sourceEntity.PartsID != otherItem.sourceEntity.PartsID)
				return false;


			// Only pairs that pass both checks above reach here, and the inherited comparison
			// receives the same object that was passed in.
			return base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);
		}
	}

	/// <summary>
	/// さし付きホッパーの採番品目
	/// </summary>
	public class NumberingRectDuctHopperItem : NumberingRectDuctStraightItem
	{
		/// <summary>
		/// 新しい ValleLia.Commands.Fabricate.NumberingRectDuctHopperItem のインスタンスを作成します
		/// </summary>
		/// <param name="database">部品キーからエンティティを検索するのに使用するデータベース</param>
		/// <param name="entityKey">品目のもとになる構成部品エンティティのキー</param>
		/// <returns>作成された採番品目。対応するエンティティがなければ null</returns>
		public static NumberingRectDuctHopperItem Create(Database database, EntityKey entityKey)
		{
			// The lookup result is cast with as, so a null result and an entity that is not a
			// FacilityEntity both end in a null return rather than an exception.
			var sourceEntity = database.FindEntity(entityKey) as FacilityEntity;
			if (sourceEntity == null)
				return null;
			var ret = new NumberingRectDuctHopperItem();
			// sourceEntity is assigned only in the Create methods, and every property of the base
			// class dereferences it. An instance made with new directly has no entity, and reading
			// its properties throws a NullReferenceException.
			ret.sourceEntity = sourceEntity;
			// The fabricate duct unit is read once here and kept in the inherited field. The text
			// properties are different: they query the entity on each access, so they follow later
			// changes to the entity and this unit does not.
			ret.fabricateDuctUnit = sourceEntity.GetFabricateDuctUnit();
			// The new item has parent and branch connection info still null until
			// SetParentConnectInfo and SetBranchConnectInfo are called.
			return ret;
		}
	}

	/// <summary>
	/// さし付きバンプの採番品目
	/// </summary>
	public class NumberingRectDuctBumpHopperItem : NumberingRectDuctStraightItem 
	{
		/// <summary>
		/// 新しい ValleLia.Commands.Fabricate.NumberingRectDuctBumpHopperItem のインスタンスを作成します
		/// </summary>
		/// <param name="database">部品キーからエンティティを検索するのに使用するデータベース</param>
		/// <param name="entityKey">品目のもとになる構成部品エンティティのキー</param>
		/// <returns>作成された採番品目。対応するエンティティがなければ null</returns>
		public static NumberingRectDuctBumpHopperItem Create(Database database, EntityKey entityKey)
		{
			// Same lookup as the hopper item. A missing key or an entity of another type gives
			// null.
			var sourceEntity = database.FindEntity(entityKey) as FacilityEntity;
			if (sourceEntity == null)
				return null;
			var ret = new NumberingRectDuctBumpHopperItem();
			ret.sourceEntity = sourceEntity;
			// The unit is taken from the entity at creation time, not on each access.
			ret.fabricateDuctUnit = sourceEntity.GetFabricateDuctUnit();
			return ret;
		}
	}

	/// <summary>
	/// ダンパーの採番品目
	/// </summary>
	public class NumberingRectDuctDamperItem : NumberingRectDuctStraightItem 
	{
		/// <summary>
		/// 新しい ValleLia.Commands.Fabricate.NumberingRectDuctDamperItem のインスタンスを作成します
		/// </summary>
		/// <param name="database">部品キーからエンティティを検索するのに使用するデータベース</param>
		/// <param name="entityKey">品目のもとになる構成部品エンティティのキー</param>
		/// <returns>作成された採番品目。対応するエンティティがなければ null</returns>
		public static NumberingRectDuctDamperItem Create(Database database, EntityKey entityKey)
		{
			// A damper is built the same way. Its duplicate check comes from the straight-item
			// base, so it can match another straight-item subclass that has the same PartsID.
			var sourceEntity = database.FindEntity(entityKey) as FacilityEntity;
			if (sourceEntity == null)
				return null;
			var ret = new NumberingRectDuctDamperItem();
			ret.sourceEntity = sourceEntity;
			// Stores the unit once, as the other Create methods do.
			ret.fabricateDuctUnit = sourceEntity.GetFabricateDuctUnit();
			return ret;
		}
	}

	/// <summary>
	/// ガスケットの採番品目
	/// </summary>
	public class NumberingRectDuctGasketItem : NumberingRectDuctStraightItem, INumberingPacking
	{
		/// <summary>
		/// 新しい ValleLia.Commands.Fabricate.NumberingRectDuctGasketItem のインスタンスを作成します
		/// </summary>
		/// <param name="database">部品キーからエンティティを検索するのに使用するデータベース</param>
		/// <param name="entityKey">品目のもとになる構成部品エンティティのキー</param>
		/// <returns>作成された採番品目。対応するエンティティがなければ null</returns>
		public static NumberingRectDuctGasketItem Create(Database database, EntityKey entityKey)
		{
			// The gasket item is created like the other straight items. Its INumberingPacking role
			// adds no members in this class.
			var sourceEntity = database.FindEntity(entityKey) as FacilityEntity;
			if (sourceEntity == null)
				return null;
			var ret = new NumberingRectDuctGasketItem();
			ret.sourceEntity = sourceEntity;
			// Connection info stays null until the setters from the straight-item base are called.
			ret.fabricateDuctUnit = sourceEntity.GetFabricateDuctUnit();
			return ret;
		}
	}

	/// <summary>
	/// 縁付きフランジの採番品目
	/// </summary>
	public class NumberingRectDuctEdgeFlangeItem : NumberingRectDuctJointBaseItem, INumberingCap
	{
		/// <summary>
		/// 第一フランジかどうか
		/// </summary>
		private bool isFirstCap = false;

		/// <summary>
		/// 本体と接続の接続情報
		/// </summary>
		private NumberingConnectInfo connectInfo;

		/// <summary>
		/// 第一フランジの場合の親接続情報
		/// </summary>
		private NumberingConnectInfo parentConnectInfoForFirstCap;

		/// <summary>
		/// 新しい ValleLia.Commands.Fabricate.NumberingRectDuctEdgeFlangeItem のインスタンスを作成します
		/// </summary>
		/// <param name="database">部品キーからエンティティを検索するのに使用するデータベース</param>
		/// <param name="entityKey">品目のもとになる構成部品エンティティのキー</param>
		/// <returns>作成された採番品目。対応するエンティティがなければ null</returns>
		public static NumberingRectDuctEdgeFlangeItem Create(Database database, EntityKey entityKey)
		{
			// The lookup and null handling match the other part items.
			var sourceEntity = database.FindEntity(entityKey) as FacilityEntity;
			if (sourceEntity == null)
				return null;
			var ret = new NumberingRectDuctEdgeFlangeItem();
			ret.sourceEntity = sourceEntity;
			ret.fabricateDuctUnit = sourceEntity.GetFabricateDuctUnit();
			// The returned flange starts with IsFirstCap false and no connection info. SetFirstCap
			// can only turn the flag on. The parent info for a first flange is set by a separate
			// call, and nothing here ties the two together, so a caller must set both.
			return ret;
		}

		/// <summary>
		/// 本体と接続の接続情報
		/// </summary>
		public virtual NumberingConnectInfo ConnectInfo { get { return connectInfo; } }

		/// <summary>
		/// 第一フランジの場合の親接続情報。第一フランジではない場合は null
		/// </summary>
		public virtual NumberingConnectInfo ParentConnectInfoForFirstCap { get { return parentConnectInfoForFirstCap; } }

		/// <summary>
		/// 第一フランジ品目かどうかのフラグを返す
		/// </summary>
		public virtual bool IsFirstCap { get { return isFirstCap; } }

		/// <summary>
		/// 品目の識別キーを取得
		/// </summary>
		public override EntityKey ItemKey { get { return sourceEntity.EntityKey; } }

		/// <summary>
		/// 品目の元になったエンティティのキーセットを取得
		/// </summary>
		public override EntityKeySet EntityKeySet
		{
			get
			{
				// Returns a new single-key set on every call, as the other items do.
				EntityKeySet ret = new EntityKeySet();
				EntityKey entityKey = sourceEntity.EntityKey;
				ret.Add(entityKey);
				return ret;
			}
		}

		/// <summary>
		/// この本体と接続の接続情報を設定する
		/// </summary>
		/// <param name="numberingConnectInfo"></param>
		public virtual void SetConnectInfo(NumberingConnectInfo numberingConnectInfo) { connectInfo = numberingConnectInfo; }

		/// <summary>
		/// 第一フランジの場合の親接続情報を設定する
		/// </summary>
		/// <param name="numberingConnectInfo"></param>
		public virtual void SetParentConnectInfoForFirstCap(NumberingConnectInfo numberingConnectInfo) { parentConnectInfoForFirstCap = numberingConnectInfo; }

		/// <summary>
		/// isFirstCap フラグを設定する
		/// </summary>
		public virtual void SetFirstCap() { isFirstCap = true; }

		/// <summary>
		/// 同じ採番分類の他の採番品目と、品目名、接続パイプ仕様、品番、弁の設置有無が同じこと以外で重複かどうか判定する
		/// </summary>
		/// <param name="numberingClassification">この採番品目と otherNumberingItem の採番分類</param>
		/// <param name="otherNumberingItem">この採番品目と重要な属性が同じかどうか判定する他の採番品目</param>
		/// <returns>同じ採番分類の他の採番品目と、品目名、品番、弁の設置有無が同じこと以外の属性から勘案して判定した結果</returns>
		public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
		{
			// Only another edge flange item can match. A straight, elbow or tee item with the same
			// PartsID still returns false here.
			var otherItem = otherNumberingItem as NumberingRectDuctEdgeFlangeItem;
			if (otherItem == null)
				return false;

			// Among edge flanges, a PartsID mismatch rules out a duplicate before the first-flange
			// flag or connection info is considered. This check never compares those.
			if(this.sourceEntity.PartsID != otherItem.sourceEntity.PartsID)
				return false;


			// The inherited comparison decides the remaining attributes once type and part match.
			return base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);
		}

	}

	/// <summary>
	/// 角弾の採番品目
	/// </summary>
	public class NumberingRectDuctElbowItem : NumberingRectDuctJointBaseItem, INumberingElbow
	{
		#region private members...
		/// <summary>
		/// 親接続情報
		/// </summary>
		private NumberingConnectInfo parentConnectInfo;

		/// <summary>
		/// 分岐接続情報
		/// </summary>
		private NumberingConnectInfo branchConnectInfo;
		#endregion

		#region public methods...
		/// <summary>
		/// 新しい ValleLia.Commands.Fabricate.NumberingRectDuctElbowItem のインスタンスを作成します
		/// </summary>
		/// <param name="database">部品キーからエンティティを検索するのに使用するデータベース</param>
		/// <param name="entityKey">品目のもとになる構成部品エンティティのキー</param>
		/// <returns>作成された採番品目。対応するエンティティがなければ null</returns>
		public static NumberingRectDuctElbowItem Create(Database database, EntityKey entityKey)
		{
			// An elbow keeps one parent and one branch connection in its own private fields. These
			// are separate from the straight-item base fields of the same name.
			var sourceEntity = database.FindEntity(entityKey) as FacilityEntity;
			if (sourceEntity == null)
				return null;

			var ret = new NumberingRectDuctElbowItem();
			ret.sourceEntity = sourceEntity;
			// Caches the unit at creation. Floor, size and purpose text still come from the entity
			// on each access.
			ret.fabricateDuctUnit = sourceEntity.GetFabricateDuctUnit();

			return ret;
		}

		/// <summary>
		/// 親接続情報
		/// </summary>
		public virtual NumberingConnectInfo ParentConnectInfo { get { return parentConnectInfo; } }

		/// <summary>
		/// 分岐接続情報
		/// </summary>
		public virtual NumberingConnectInfo BranchConnectInfo { get { return branchConnectInfo; } }

		/// <summary>
		/// 品目の識別キーを取得
		/// </summary>
		public override EntityKey ItemKey { get { return sourceEntity.EntityKey; } }

		/// <summary>
		/// 品目の元になったエンティティのキーセットを取得
		/// </summary>
		public override EntityKeySet EntityKeySet
		{
			get
			{
				// A fresh set per access, containing only this elbow's entity key.
				EntityKeySet ret = new EntityKeySet();
				EntityKey entityKey = sourceEntity.EntityKey;
				ret.Add(entityKey);
				return ret;
			}
		}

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
		/// 同じ採番分類の他の採番品目と、品目名、接続パイプ仕様、品番、弁の設置有無が同じこと以外で重複かどうか判定する
		/// </summary>
		/// <param name="numberingClassification">この採番品目と otherNumberingItem の採番分類</param>
		/// <param name="otherNumberingItem">この採番品目と重要な属性が同じかどうか判定する他の採番品目</param>
		/// <returns>同じ採番分類の他の採番品目と、品目名、品番、弁の設置有無が同じこと以外の属性から勘案して判定した結果</returns>
		public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
		{
			// Elbow items match only other elbow items, because the cast fails for every other
			// class in this file.
			var otherItem = otherNumberingItem as NumberingRectDuctElbowItem;
			if (otherItem == null)
				return false;

			// Differing part IDs end the check before the inherited comparison runs.
			if (this.sourceEntity.PartsID != otherItem.sourceEntity.PartsID)
				return false;


			return base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);
		}
		#endregion
	}

	/// <summary>
	/// Tピースの採番品目
	/// </summary>
	public class NumberingRectDuctTeeItem : NumberingRectDuctJointBaseItem, INumberingTee
	{
		#region private members...
		/// <summary>
		/// 親接続情報
		/// </summary>
		private NumberingConnectInfo parentConnectInfo;

		/// <summary>
		/// 分岐接続情報1
		/// </summary>
		private NumberingConnectInfo branchConnectInfo1;

		/// <summary>
		/// 分岐接続情報2
		/// </summary>
		private NumberingConnectInfo branchConnectInfo2;
		#endregion

		#region public methods...
		/// <summary>
		/// 新しい ValleLia.Commands.Fabricate.NumberingRectDuctTeeItem のインスタンスを作成します
		/// </summary>
		/// <param name="database">部品キーからエンティティを検索するのに使用するデータベース</param>
		/// <param name="entityKey">品目のもとになる構成部品エンティティのキー</param>
		/// <returns>作成された採番品目。対応するエンティティがなければ null</returns>
		public static NumberingRectDuctTeeItem Create(Database database, EntityKey entityKey)
		{
			// The tee is created the same way, and a key that does not resolve to a FacilityEntity
			// gives null.
			var sourceEntity = database.FindEntity(entityKey) as FacilityEntity;
			if (sourceEntity == null)
				return null;
			var ret = new NumberingRectDuctTeeItem();
			ret.sourceEntity = sourceEntity;
			ret.fabricateDuctUnit = sourceEntity.GetFabricateDuctUnit();
			// A new tee has its parent and both branch slots null. Each slot is filled by its own
			// setter, in any order, and setting one again replaces the earlier value.
			return ret;
		}

		/// <summary>
		/// 親接続情報
		/// </summary>
		public virtual NumberingConnectInfo ParentConnectInfo { get { return parentConnectInfo; } }

		/// <summary>
		/// 分岐接続情報1
		/// </summary>
		public virtual NumberingConnectInfo BranchConnectInfo1 { get { return branchConnectInfo1; } }

		/// <summary>
		/// 分岐接続情報2
		/// </summary>
		public virtual NumberingConnectInfo BranchConnectInfo2 { get { return branchConnectInfo2; } }

		/// <summary>
		/// 品目の識別キーを取得
		/// </summary>
		public override EntityKey ItemKey { get { return sourceEntity.EntityKey; } }

		/// <summary>
		/// 品目の元になったエンティティのキーセットを取得
		/// </summary>
		public override EntityKeySet EntityKeySet
		{
			get
			{
				// Each call builds a separate set holding the tee's entity key.
				EntityKeySet ret = new EntityKeySet();
				EntityKey entityKey = sourceEntity.EntityKey;
				ret.Add(entityKey);
				return ret;
			}
		}

		/// <summary>
		/// 親接続情報を設定
		/// </summary>
		/// <param name="numberingConnectInfo"></param>
		public virtual void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo) { parentConnectInfo = numberingConnectInfo; }

		/// <summary>
		/// 分岐接続情報1を設定
		/// </summary>
		/// <param name="numberingConnectInfo"></param>
		public virtual void SetBranchConnectInfo1(NumberingConnectInfo numberingConnectInfo) { branchConnectInfo1 = numberingConnectInfo; }

		/// <summary>
		/// 分岐接続情報2を設定
		/// </summary>
		/// <param name="numberingConnectInfo"></param>
		public virtual void SetBranchConnectInfo2(NumberingConnectInfo numberingConnectInfo) { branchConnectInfo2 = numberingConnectInfo; }

		/// <summary>
		/// 同じ採番分類の他の採番品目と、品目名、接続パイプ仕様、品番、弁の設置有無が同じこと以外で重複かどうか判定する
		/// </summary>
		/// <param name="numberingClassification">この採番品目と otherNumberingItem の採番分類</param>
		/// <param name="otherNumberingItem">この採番品目と重要な属性が同じかどうか判定する他の採番品目</param>
		/// <returns>同じ採番分類の他の採番品目と、品目名、品番、弁の設置有無が同じこと以外の属性から勘案して判定した結果</returns>
		public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
		{
			// Only tee items pass this cast. A cross or chamber built from the same part is still
			// not a duplicate.
			var otherItem = otherNumberingItem as NumberingRectDuctTeeItem;
			if (otherItem == null)
				return false;

			// The part ID must match before branch-independent attributes are compared by the
			// inherited method.
			if(this.sourceEntity.PartsID != otherItem.sourceEntity.PartsID)
				return false;


			return base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);
		}
		#endregion
	}

	/// <summary>
	/// 十字の採番品目
	/// </summary>
	public class NumberingRectDuctCrossItem : NumberingRectDuctJointBaseItem, INumberingCross
	{
		#region private members...
		/// <summary>
		/// 親接続情報
		/// </summary>
		private NumberingConnectInfo parentConnectInfo;

		/// <summary>
		/// 分岐接続情報1
		/// </summary>
		private NumberingConnectInfo branchConnectInfo1;

		/// <summary>
		/// 分岐接続情報2
		/// </summary>
		private NumberingConnectInfo branchConnectInfo2;

		/// <summary>
		/// 分岐接続情報3
		/// </summary>
		private NumberingConnectInfo branchConnectInfo3;
		#endregion

		#region public methods...
		/// <summary>
		/// 新しい ValleLia.Commands.Fabricate.NumberingRectDuctCrossItem のインスタンスを作成します
		/// </summary>
		/// <param name="database">部品キーからエンティティを検索するのに使用するデータベース</param>
		/// <param name="entityKey">品目のもとになる構成部品エンティティのキー</param>
		/// <returns>作成された採番品目。対応するエンティティがなければ null</returns>
		public static NumberingRectDuctCrossItem Create(Database database, EntityKey entityKey)
		{
			// Cross items follow the same lookup rule as the other joints.
			var sourceEntity = database.FindEntity(entityKey) as FacilityEntity;
			if (sourceEntity == null)
				return null;
			var ret = new NumberingRectDuctCrossItem();
			ret.sourceEntity = sourceEntity;
			ret.fabricateDuctUnit = sourceEntity.GetFabricateDuctUnit(); 
			// A new cross has its parent and all three branch slots null. Unlike the chamber, its
			// branch count is fixed at three.
			return ret;
		}

		/// <summary>
		/// 親接続情報
		/// </summary>
		public virtual NumberingConnectInfo ParentConnectInfo { get { return parentConnectInfo; } }

		/// <summary>
		/// 分岐接続情報1
		/// </summary>
		public virtual NumberingConnectInfo BranchConnectInfo1 { get { return branchConnectInfo1; } }

		/// <summary>
		/// 分岐接続情報2
		/// </summary>
		public virtual NumberingConnectInfo BranchConnectInfo2 { get { return branchConnectInfo2; } }

		/// <summary>
		/// 分岐接続情報3
		/// </summary>
		public virtual NumberingConnectInfo BranchConnectInfo3 { get { return branchConnectInfo3; } }

		/// <summary>
		/// 品目の識別キーを取得
		/// </summary>
		public override EntityKey ItemKey { get { return sourceEntity.EntityKey; } }

		/// <summary>
		/// 品目の元になったエンティティのキーセットを取得
		/// </summary>
		public override EntityKeySet EntityKeySet
		{
			get
			{
				// Returns a new set containing this cross's entity key on every access.
				EntityKeySet ret = new EntityKeySet();
				EntityKey entityKey = sourceEntity.EntityKey;
				ret.Add(entityKey);
				return ret;
			}
		}

		/// <summary>
		/// 親接続情報を設定
		/// </summary>
		/// <param name="numberingConnectInfo"></param>
		public virtual void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo) { parentConnectInfo = numberingConnectInfo; }

		/// <summary>
		/// 分岐接続情報1を設定
		/// </summary>
		/// <param name="numberingConnectInfo"></param>
		public virtual void SetBranchConnectInfo1(NumberingConnectInfo numberingConnectInfo) { branchConnectInfo1 = numberingConnectInfo; }

		/// <summary>
		/// 分岐接続情報2を設定
		/// </summary>
		/// <param name="numberingConnectInfo"></param>
		public virtual void SetBranchConnectInfo2(NumberingConnectInfo numberingConnectInfo) { branchConnectInfo2 = numberingConnectInfo; }

		/// <summary>
		/// 分岐接続情報3を設定
		/// </summary>
		/// <param name="numberingConnectInfo"></param>
		public virtual void SetBranchConnectInfo3(NumberingConnectInfo numberingConnectInfo) { branchConnectInfo3 = numberingConnectInfo; }

		/// <summary>
		/// 同じ採番分類の他の採番品目と、品目名、接続パイプ仕様、品番、弁の設置有無が同じこと以外で重複かどうか判定する
		/// </summary>
		/// <param name="numberingClassification">この採番品目と otherNumberingItem の採番分類</param>
		/// <param name="otherNumberingItem">この採番品目と重要な属性が同じかどうか判定する他の採番品目</param>
		/// <returns>同じ採番分類の他の採番品目と、品目名、品番、弁の設置有無が同じこと以外の属性から勘案して判定した結果</returns>
		public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
		{
			// Restricts matches to other cross items. Any other class gives false.
			var otherItem = otherNumberingItem as NumberingRectDuctCrossItem;
			if (otherItem == null)
				return false;

			// Crosses built from different parts are never duplicates.
			if(this.sourceEntity.PartsID != otherItem.sourceEntity.PartsID)
				return false;


			return base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);
		}
		#endregion
	}

	/// <summary>
	/// 複合ジョイントのパーツの採番品目
	/// </summary>
	public class NumberingRectDuctChamberItem : NumberingRectDuctJointBaseItem, INumberingMultiJoint
	{
		#region private members...
		/// <summary>
		/// 親接続情報
		/// </summary>
		private NumberingConnectInfo parentConnectInfo;

		/// <summary>
		/// 分岐接続情報配列
		/// </summary>
		private List<NumberingConnectInfo> branchConnectInfos = new List<NumberingConnectInfo>();
		#endregion

		#region public methods...
		/// <summary>
		/// 新しい ValleLia.Commands.Fabricate.NumberingRectDuctChamberItem のインスタンスを作成します
		/// </summary>
		/// <param name="database">部品キーからエンティティを検索するのに使用するデータベース</param>
		/// <param name="entityKey">品目のもとになる構成部品エンティティのキー</param>
		/// <returns>作成された採番品目。対応するエンティティがなければ null</returns>
		public static NumberingRectDuctChamberItem Create(Database database, EntityKey entityKey)
		{
			// Chamber items use the same lookup, but their branches are kept in a growable list
			// rather than in fixed fields.
			var sourceEntity = database.FindEntity(entityKey) as FacilityEntity;
			if (sourceEntity == null)
				return null;
			// The branch list is created with the field initializer. A new chamber therefore
			// starts with an empty list and BranchConnectCount 0, never a null list.
			var ret = new NumberingRectDuctChamberItem();
			ret.sourceEntity = sourceEntity;
			ret.fabricateDuctUnit = sourceEntity.GetFabricateDuctUnit();
			return ret;
		}

		/// <summary>
		/// 親接続情報
		/// </summary>
		public virtual NumberingConnectInfo ParentConnectInfo { get { return parentConnectInfo; } }

		/// <summary>
		/// 分岐接続情報
		/// </summary>
		[IndexerName("BranchConnectInfos")]
		public virtual NumberingConnectInfo this[int index] {
			// Out-of-range indexes, including negative ones, return null instead of throwing. A
			// caller therefore cannot tell an unset padded slot from an index past the end.
			// IndexerName only changes the name that reflection and other .NET languages see for
			// this indexer.
			get {
				if (index < 0 || index >= branchConnectInfos.Count)
					return null;
				return branchConnectInfos[index];
			}
		}

		/// <summary>
		/// 分岐接続情報の個数
		/// </summary>
		public virtual int BranchConnectCount { get { return branchConnectInfos.Count; } }

		/// <summary>
		/// 品目の識別キーを取得
		/// </summary>
		public override EntityKey ItemKey { get { return sourceEntity.EntityKey; } }

		/// <summary>
		/// 品目の元になったエンティティのキーセットを取得
		/// </summary>
		public override EntityKeySet EntityKeySet
		{
			// Holds the chamber's single entity key in a newly built set.
			get
			{
				EntityKeySet ret = new EntityKeySet();
				EntityKey entityKey = sourceEntity.EntityKey;
				ret.Add(entityKey);
				return ret;
			}
		}

		/// <summary>
		/// 親接続情報を設定
		/// </summary>
		/// <param name="numberingConnectInfo"></param>
		public virtual void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo) { parentConnectInfo = numberingConnectInfo; }

		/// <summary>
		/// 分岐接続情報を設定
		/// </summary>
		/// <param name="branchIndex"></param>
		/// <param name="numberingConnectInfo"></param>
		public virtual void SetBranchConnectInfo(int branchIndex, NumberingConnectInfo numberingConnectInfo)
		{ 
			// The outer test keeps the do-while from padding when the slot already exists. Without
			// it, the loop body would append one extra null on every call. For example, with Count
			// 0 and branchIndex 2, three nulls are added, Count becomes 3, and slot 2 is then
			// assigned. Slots 0 and 1 stay null, and BranchConnectCount counts them. A negative
			// branchIndex skips the padding and makes the list indexer throw
			// ArgumentOutOfRangeException.
			if(branchIndex >= branchConnectInfos.Count){
				do{
					branchConnectInfos.Add(null);
				}while(branchIndex >= branchConnectInfos.Count);
			}
			// Setting an index that already exists replaces its entry without changing the count.
			branchConnectInfos[branchIndex] = numberingConnectInfo;
		}

		/// <summary>
		/// 同じ採番分類の他の採番品目と、品目名、接続パイプ仕様、品番、弁の設置有無が同じこと以外で重複かどうか判定する
		/// </summary>
		/// <param name="numberingClassification">この採番品目と otherNumberingItem の採番分類</param>
		/// <param name="otherNumberingItem">この採番品目と重要な属性が同じかどうか判定する他の採番品目</param>
		/// <returns>同じ採番分類の他の採番品目と、品目名、品番、弁の設置有無が同じこと以外の属性から勘案して判定した結果</returns>
		public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
		{
			// Only another chamber item can be a duplicate, and the number of branches does not
			// enter this check.
			var otherItem = otherNumberingItem as NumberingRectDuctChamberItem;
			if (otherItem == null)
				return false;

			// Chambers from different parts differ here, however their branches are set.
			if(this.sourceEntity.PartsID != otherItem.sourceEntity.PartsID)
				return false;


			return base.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem);
		}
		#endregion
	}
}
