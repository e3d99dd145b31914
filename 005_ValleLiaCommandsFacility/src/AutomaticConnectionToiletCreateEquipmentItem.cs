/*
 * Wraps one piece of equipment (or, in the vent subclass, a route) together with one of its
 * connection points, so that automatic toilet piping can decide which items belong together.
 * Create picks a subclass from the requested use-type flags and calls Initialize repeatedly,
 * sharing a list of claimed connection numbers so each new item takes a different matching
 * connection. Initialize stores the entity, its room, the chosen connection number, the purpose
 * name and a bounding box; the later queries read that state, so it must succeed before other
 * members are used. CheckSameGrouping compares two items by floor, room, purpose group and the
 * offset between their connection points along the base or cross direction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Subclasses override Initialize and InitializeAdoptChainedItem to change which entities and
	/// connections qualify, and the GetChained methods to change where the connection point lies.
	/// </summary>
	public abstract class AutomaticConnectionToiletCreateEquipmentItem
	{
		/// <summary>
		/// Purpose name of the chosen connection, copied in Initialize and compared with other
		/// items' names in EnabledConnectGroupOfPurpose.
		/// </summary>
		protected string purposeTypeName;
		protected FacilityEntity baseMachineEntity;
		protected Zone belongZone;
		protected Box boundingBox;
		/// <summary>
		/// Number of the chosen connection on baseMachineEntity; 0 means none was found, which
		/// makes Initialize fail.
		/// </summary>
		protected short chainedNo;

		/// <summary>
		/// Immutable outcome of the two-argument CheckSameGrouping: whether AggregateGroup1
		/// matches, whether the cross vector gave the match, and the absolute distance of that
		/// match.
		/// </summary>
		public class SameGroupingResultItem
		{
			bool isEqualsAggregate;
			bool isCrossVector;
			double distanceXY;

			public SameGroupingResultItem(bool isEqualsAggregate, bool isCrossVector, double distanceXY)
			{
				this.isEqualsAggregate = isEqualsAggregate;
				this.isCrossVector = isCrossVector;
				this.distanceXY = distanceXY;
			}
			public bool IsEqualsAggregate { get { return isEqualsAggregate; } }
			public bool IsCrossVector { get { return isCrossVector; } }
			public double DistanceXY { get { return distanceXY; } }
		}

		/// <summary>用途名から用途種別を取得する</summary>
		/// <param name="purposeName">用途名</param>
		/// <returns>用途種別</returns>
		public static AutomaticConnectionToiletSettingUseType GetUseTypeByPurposeName(string purposeName)
		{
			//----- 給水系
			if (purposeName == "給水" || purposeName == "揚水" || purposeName == "雨水" || purposeName == "上水" || purposeName == "中水" || purposeName == "井水") {
				// These six supply names share one group, so EnabledConnectGroupOfPurpose lets
				// them connect to each other even when the names differ.
				return AutomaticConnectionToiletSettingUseType.WaterSupply;
			}
			//----- 給湯系
			if (purposeName == "給湯(往)" || purposeName == "給湯(還)") {
				// Both hot-water names map to Hot_Forward.
				return AutomaticConnectionToiletSettingUseType.Hot_Forward;
			}
			if (purposeName == "汚水") {
				return AutomaticConnectionToiletSettingUseType.Stw;
			}
			if (purposeName == "雑排水") {
				return AutomaticConnectionToiletSettingUseType.Wte;
			}
			if (purposeName == "通気") {
				return AutomaticConnectionToiletSettingUseType.Va;
			}
			// Unlisted names give None, which InitializeAdoptChainedItem rejects.
			return AutomaticConnectionToiletSettingUseType.None;
		}

		/// <summary>接続機器情報を初期化する</summary>
		/// <param name="attribute">接続属性</param>
		/// <param name="usedChainedNos">接続済みの設備品番Noリスト</param>
		/// <returns>成功した場合はＴＲＵＥ、失敗した場合はＦＡＬＳＥ</returns>
		protected virtual bool Initialize(FacilityEntity machineEntity, AutomaticConnectionToiletCreateAttribute attribute, Int16Collection usedChainedNos)
		{
			// Route entities are rejected here; the vent subclass overrides this method to accept
			// only routes.
			if (machineEntity.IsRoute()) {
				return false;
			}
			if (machineEntity.ChainedItems == null) {
				return false;
			}
			var chainedItemsCount = machineEntity.ChainedItems.Count;
			if ((chainedItemsCount == 0)) {
				return false;
			}
			baseMachineEntity = machineEntity;
			// The room may be null; CheckSameGrouping treats two items without a room as being in
			// the same room.
			belongZone = ((Entity)machineEntity).GetBelongRoom(true);
			// Reset so that a search finding nothing is detected after the loop.
			chainedNo = 0;
			//----- 接続設備情報
				foreach (var baseChainedItem in baseMachineEntity.ChainedItems.Values) {
					// The first connection that passes the purpose filter, is a connection end and
					// is not yet in usedChainedNos is taken; for example with connections 1 and 2
					// both matching and 1 already used, chainedNo becomes 2.
					if (!(InitializeAdoptChainedItem(baseChainedItem, attribute, usedChainedNos))) {
					} else 	if ((!(baseChainedItem.ConnectEnd))) {
				} else if (((KeyedCollection<short, short>)usedChainedNos).Contains(baseChainedItem.No)) {
				} else {
						//----- 配管情報の対象外でなければループを抜ける
							if ((baseChainedItem.ConnectEnd)) {
								chainedNo = baseChainedItem.No;
								break;
							}
						}
			}
			if ((chainedNo == 0)) {
				//----- 対象が見つからなかった
				return false;
			}
			//----- 用途種別名
			this.purposeTypeName = this.GetChainedItem().PurposeName;
			Point _wkVector = Point.ZVector;
			// The box is computed with the Z vector and the attribute's base vector and stored for
			// GetBoundingBox.
			boundingBox = baseMachineEntity.GetBoundingBox(new ShadingDrawingSurface(), _wkVector, attribute.BaseVector);
			return true;
		}

		/// <summary>接続情報を取り込むか</summary>
		/// <param name="chainedItem">接続情報</param>
		/// <param name="attribute">接続属性</param>
		/// <returns>成功した場合はＴＲＵＥ、失敗した場合はＦＡＬＳＥ</returns>
		protected virtual bool InitializeAdoptChainedItem(ChainedItem chainedItem, AutomaticConnectionToiletCreateAttribute attribute, Int16Collection usedChainedNos)
		{
			var purposeUseType = GetUseTypeByPurposeName(chainedItem.PurposeName);
			if (purposeUseType == AutomaticConnectionToiletSettingUseType.None) {
				return false;
			}
			//----- 出力対象の用途のチェック
			if (((short)attribute.UseType & (short)purposeUseType) == 0) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Packs the connection number into the upper 32 bits and the entity ID into the lower 32,
		/// giving one key per connection: chainedNo 3 with ID 100 gives (3 &lt;&lt; 32) | 100 =
		/// 12884901988. The ushort cast stops a negative number from sign-extending into the high
		/// bits.
		/// </summary>
		public long ItemID { get { return ((((long)(ushort)chainedNo) << 32) | baseMachineEntity.ID); } }
		public uint EntityID {
            get {
                return baseMachineEntity.ID;
            }
        }
        /// <summary>集計グループ1</summary>
        public string AggregateGroup1 { get { return baseMachineEntity.AggregateGroup1; } }

		private ChainedItem GetChainedItem()
		{
			// Looks up the stored connection number on the entity on every call.
			return baseMachineEntity.get_ChainedItem(chainedNo);
		}

		public Point EntityBasePoint { get { return baseMachineEntity.BasePoint; } }

		/// <summary>用途種別名</summary>
		public string PurposeTypeName { get { return purposeTypeName; } }

		/// <summary>基本となっている位置</summary>
		public virtual Point GetChainedPoint()
		{
			return this.GetChainedItem().Point;
		}

		/// <summary>基本となっているベクトル</summary>
		public virtual Point GetChainedVector()
		{
			return this.GetChainedItem().Vector;
		}

		/// <summary>基本となっている口径</summary>
		public virtual double GetChainedSize()
		{
			return this.GetChainedItem().Size.Value1;
		}

        /// <summary>設備品番Noを取得する</summary>
        public virtual short GetChainedNo()
        {

            return this.chainedNo;
        }

        /// <summary>所属する部屋を取得する</summary>
        public Zone BelongZone { get { return belongZone; } }

        /// <summary>基本となっているサイズ区分</summary>
        public virtual string GetChainedSizeCategory()
		{
			return this.GetChainedItem().Size.Category;
		}

		/// <summary>引出し線の始端位置を取得する</summary>
		public Point GetTakeoutEdgePoint(AutomaticConnectionToiletCreatePipingAttribute attribute)
		{
			var _displayPoint = GetChainedPoint();
            var _kijunVector = Point.ZVector;
			// A connection vector parallel to Z keeps its own point; any other direction moves the
			// start along the vector scaled by TakeoutDistance, so vector (1,0,0) with distance 50
			// shifts it 50 along X.
			if (!(Point.IsParallel(GetChainedVector(), _kijunVector))) {
				var _wkVector = GetChainedVector() * attribute.TakeoutDistance;
				_displayPoint += _wkVector;
			}
			return _displayPoint;
		}

        /// <summary>図形の範囲を取得する</summary>
        public Box GetBoundingBox()
        {
			return this.boundingBox;
		}
        /// <summary>品番属性のキー値をチェックする</summary>
        public bool CheckSameGrouping(AutomaticConnectionToiletCreateEquipmentItem item, AutomaticConnectionToiletCreateAttribute attribute, bool isCrossVector, ref double distance)
		{
			var _baseItem = item.baseMachineEntity;
			//----- 基準フロア名が異なれば、NG
			if ((baseMachineEntity.BaseFloorName != _baseItem.BaseFloorName)) {
				return false;
			}
			//----- 所属する部屋間で、同じグループのみ
            if (((belongZone == null)
                && (item.belongZone != null))
                || ((item.belongZone == null)
                    && (belongZone != null))
           )
            {
                // Reached when exactly one item has a room; two items without a room pass on.
                return false;
            }
            else if ((belongZone != null)
                && (item.belongZone != null))
            {
                // Both rooms must agree on ExternalID and on ID.
                if ((belongZone.ExternalID != item.belongZone.ExternalID)
               || (belongZone.ID != item.belongZone.ID))
                {
                    return false;
                }
            }
            //----- グループを取得する
            if (!this.EnabledConnectGroupOfPurpose(item.purposeTypeName, attribute)) {
				// Purpose groups that may not connect end the check before any geometry is
				// measured.
				return false;
			}

			Point _basePoint = GetChainedPoint();
			//----- 2D状態での選ばれたノードのベクトルと比較するノードのベクトルの基準点
			Point _vector = item.GetChainedPoint() - _basePoint;
			//----- 2Dにして判定する
			Point _kijunVector;
			// The offset from this item's connection point to the other's is measured against the
			// cross vector or the base vector, chosen by isCrossVector.
			if (isCrossVector) {
				_kijunVector = attribute.CrossVector;
			} else {
				_kijunVector = attribute.BaseVector;
			}
			double _angle;
			// A negative result from Point.Valvavan takes the angle from the reversed offset, so
			// offsets on either side along the reference line are treated alike.
			double _distance = Point.Valvavan(_vector, _kijunVector);
			if ((_distance < 0.0)) {
				//----- Ｘ軸|Ｙ軸の向きを反対にした場合の角度を求める
				var _reverseVector = -_vector;
				_angle = _kijunVector.AngleXY(_reverseVector);
			} else {
				_angle = _kijunVector.AngleXY(_vector);
			}
			_angle = Math.Angle.Revise(_angle);
			//----- 距離を記録しておく
			distance = System.Math.Abs(_distance);
			// The distance has already been written to the ref parameter, so callers receive it
			// even when the result is false. Both tolerances get 0.001 of slack so values exactly
			// on the limit pass.
			Double _TORELANCE_ALLOW_EQUIPMENT_ANGLE = attribute.TolerateEquipmentAngle + 0.001;
			// The revised angle is compared by absolute value: tolerance 5 accepts -5.0005 and
			// rejects 5.002.
			if ((System.Math.Abs(_angle) > _TORELANCE_ALLOW_EQUIPMENT_ANGLE)) {
				return false;
			}
			if ((distance > attribute.TolerateEquipmentDistance + 0.001)) {
				return false;
			}
			return true;
		}

		/// <summary>品番属性のキー値をチェックする</summary>
		public virtual SameGroupingResultItem CheckSameGrouping(AutomaticConnectionToiletCreateEquipmentItem item, AutomaticConnectionToiletCreateAttribute attribute)
		{
			// Aggregate equality is only recorded; it does not decide whether a result is
			// returned.
			var _isEqualsAggregate = (AggregateGroup1 == item.AggregateGroup1);

			double _distance = 0.0;
			// Runs the geometric test twice, once against the base vector and once against the
			// cross vector.
			var _isSameGrouping = this.CheckSameGrouping(item, attribute, false, ref _distance);

			double _distanceCross = 0.0;
			var _isSameGroupingCross = this.CheckSameGrouping(item, attribute, true, ref _distanceCross);

			//----- 通常と直交の結果が異なるなら
			if (_isSameGrouping != _isSameGroupingCross) {
				//----- 同一種別のグループとして扱う
				double _macthDistance;
				// When only one direction passes, that direction and its distance are reported.
				if (_isSameGroupingCross) {
					_macthDistance = _distanceCross;
				} else {
					_macthDistance = _distance;
				}
				return new SameGroupingResultItem(_isEqualsAggregate, _isSameGroupingCross, _macthDistance);
			} else if (_isSameGrouping) {
				//----- 最適な方を採用する
				bool _isCross =_distanceCross < _distance;
				double _macthDistance;
				// When both pass, the shorter distance wins; on a tie the base direction is kept
				// because the comparison is strict.
				if (_isCross) {
					_macthDistance = _distanceCross;
				} else {
					_macthDistance = _distance;
				}
				return new SameGroupingResultItem(_isEqualsAggregate, _isCross, _macthDistance);
			}
			// Neither direction passed: null tells the caller the items do not group.
			return null;
		}

		public virtual bool EnabledConnectGroupOfPurpose(string purposeTypeName, AutomaticConnectionToiletCreateAttribute attribute)
		{
			//----- グループを取得する
			var _baseGroup = AutomaticConnectionToiletCreateEquipmentItem.GetUseTypeByPurposeName(this.purposeTypeName);
			var _itemGroup = AutomaticConnectionToiletCreateEquipmentItem.GetUseTypeByPurposeName(purposeTypeName);
			// Different groups connect only when the attribute requests Stw or Wte and
			// SanitaryRoutingMethod is None; any other combination is refused.
			if (_baseGroup != _itemGroup) {
				//----- 排水系統の指定と 基準、あるいは対象が排水以外ならＯＫ
				if ((((short)attribute.UseType & ((short)AutomaticConnectionToiletSettingUseType.Stw | (short)AutomaticConnectionToiletSettingUseType.Wte)) != 0)
                    && (attribute.SanitaryRoutingMethod == AutomaticConnectionToiletSettingSanitaryRoutingMethod.None))
                {
					return true;
				}
				return false;
			}
			// Within one group an identical name connects; differing names connect only in the
			// water-supply group, so "給水" with "上水" passes but "給湯(往)" with "給湯(還)" does not.
			if (this.purposeTypeName == purposeTypeName) {
				return true;
			}
			return (_baseGroup == AutomaticConnectionToiletSettingUseType.WaterSupply);
		}

        public bool EnabledConnectGroupOfPurpose(AutomaticConnectionToiletCreateEquipmentItem item, AutomaticConnectionToiletCreateAttribute attribute)
        {
            // Compares this item's purpose name with the other item's.
            return this.EnabledConnectGroupOfPurpose(item.purposeTypeName, attribute);
        }

		public static List<AutomaticConnectionToiletCreateEquipmentItem> Create(FacilityEntity machineEntity, AutomaticConnectionToiletCreateAttribute attribute)
		{
			List<AutomaticConnectionToiletCreateEquipmentItem> _wkList = new List<AutomaticConnectionToiletCreateEquipmentItem>();
			// Shared across iterations so each new item skips connections already claimed by
			// earlier ones.
			Int16Collection _chainedNos = new Int16Collection();
			//----- 接続する用途の種類数分繰り返す
			do {
				AutomaticConnectionToiletCreateEquipmentItem _newItem = null;
				// The first matching branch wins, so a request containing any of these five
				// supply-side bits builds supply items even if drainage bits are also set.
				if (((int)((short)attribute.UseType & (short)(AutomaticConnectionToiletSettingUseType.WaterSupply | AutomaticConnectionToiletSettingUseType.Hot_Forward | AutomaticConnectionToiletSettingUseType.Hot_Backward | AutomaticConnectionToiletSettingUseType.RecycleWater | AutomaticConnectionToiletSettingUseType.ToiletFlush)) != (int)AutomaticConnectionToiletSettingUseType.None)) {
					//----- 給水系は、 設備品番機器か ユーザ作成部品ならＯＫ
					_newItem = new AutomaticConnectionToiletCreateEquipmentWaterSupplyItem();
				} else if (((int)((short)attribute.UseType & (short)(AutomaticConnectionToiletSettingUseType.Stw | AutomaticConnectionToiletSettingUseType.Wte | AutomaticConnectionToiletSettingUseType.Wtr | AutomaticConnectionToiletSettingUseType.StwService)) != (int)AutomaticConnectionToiletSettingUseType.None)) {
					_newItem = new AutomaticConnectionToiletCreateEquipmentSanitaryItem();
				} else if (attribute.UseType == AutomaticConnectionToiletSettingUseType.Va) {
					_newItem = new AutomaticConnectionToiletCreateEquipmentMainPipeItem();
				}
				if ((_newItem != null)) {
					// A failed Initialize ends the loop; for the base search this happens once
					// every matching connection has been claimed.
					if (!(_newItem.Initialize(machineEntity, attribute, _chainedNos))) {
						break;
					}
					//----- 接続済みチェックリストに登録する
					if (!(((KeyedCollection<short, short>)_chainedNos).Contains(_newItem.chainedNo))) {
						((Collection<short>)_chainedNos).Add(_newItem.chainedNo);
					}
					_wkList.Add(_newItem);
				}
			} while ((attribute.UseType != AutomaticConnectionToiletSettingUseType.Va));
			// A Va request leaves the do-while after a single pass, so its list holds at most one
			// item.
			return _wkList;
		}

		/// <summary>配管の属性リストのサイズを取得する</summary>
		public static Size GetPartsSubSetSize(SettingsProvider settingsProvider, Pipe pipeEntity, double chainedSize, string chainedSizeCategory)
		{
			// The pipe's parts subset decides which size category the result is expressed in.
			var _partsSubSet = pipeEntity.GetPartsSubSet();
			//----- 配管品番のサイズを初期化
			var _size = new Size();
			string _sizeCategory = null;
			var _size1 = chainedSize;
			// When the subset has a category and the connection's category is given, the size is
			// converted through the settings' size table into the subset's category; otherwise the
			// raw size is kept, and Category stays unset if the subset has none.
			if (_partsSubSet.GetSizeCategory(ref _sizeCategory)) {
				if (!(String.IsNullOrEmpty(chainedSizeCategory))) {
					_size1 = Size.ExchangeSizeCategory(
						Size.GetSizeTable(settingsProvider),
						chainedSize,
						chainedSizeCategory,
						_sizeCategory);
				}
				_size.Category = _sizeCategory;
			}
			_size.Set(new double[] { _size1 });
			_partsSubSet.FindPipeSize(_size);
			return _size;
		}

		/// <summary>配管の属性リストのサイズを取得する</summary>
		public static Size GetPartsSubSetSize(SettingsProvider settingsProvider, Pipe pipeEntity, double chainedSize)
		{
			// The empty category skips the conversion in the overload above, so chainedSize is
			// used as is.
			return GetPartsSubSetSize(settingsProvider, pipeEntity, chainedSize, "");
		}
	}
}
