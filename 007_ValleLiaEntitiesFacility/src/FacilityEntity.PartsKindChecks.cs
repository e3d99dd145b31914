/*
 * Answers "what kind of facility part is this" for a facility entity, as a set of boolean checks.
 * Most checks come in pairs: a static method compares a type-name string with one expected name,
 * and an instance method passes the entity's own EntityTypeName to it, so code holding only a name
 * gets the same answer as code holding the entity. Composite checks such as duct box, chamber and
 * rect joint OR together narrower name tests. The remaining checks look past the type name: at the
 * sizes or direction vectors of chained items 1 and 2, at the parts ID, at the container node and
 * the entity it points to, or at stored property values. No state is kept, so each call reflects
 * the entity as it is at that moment.
 */
using System;

using System.Windows.Forms;
using Tokens = ValleLia.Entities.FacilityItems;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 設備エンティティの抽象クラス
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity,
        IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove,
        IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation,
        IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript,
        ISharedViewport
    {
        #region 設備の型判別関数
        /// <summary>
        /// The static form lets a type be tested from a bare name without an entity instance. The
        /// test is an exact, case-sensitive string equality, so a name differing only in case or
        /// spacing gives false. A null name also gives false.
        /// </summary>
        public static bool IsSilentElbow(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.SilentElbow.SilentElbow; }
        /// <summary>
        /// サイレントエルボ判定
        /// </summary>
        /// <returns></returns>
        public bool IsSilentElbow() { return FacilityEntity.IsSilentElbow(EntityTypeName); }
        //
        public static bool IsSilencer(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.Silencer.Silencer; }
        /// <summary>
        /// サイレンサー判定
        /// </summary>
        /// <returns></returns>
        public bool IsSilencer() { return FacilityEntity.IsSilencer(EntityTypeName); }
        //
        public static bool IsDodgeBeam(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.DodgeBeam.DodgeBeam; }
        /// <summary>
        /// 逃げますビーム判定
        /// </summary>
        /// <returns></returns>
        public bool IsDodgeBeam() { return FacilityEntity.IsDodgeBeam(EntityTypeName); }
        //
        public static bool IsEdgeFlange(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.DuctJoint.EdgeFlange; }
        /// <summary>
        /// エッジフランジ判定
        /// </summary>
        /// <returns></returns>
        public bool IsEdgeFlange() { return FacilityEntity.IsEdgeFlange(EntityTypeName); }
        //
        public static bool IsEdgeWovenWire(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.DuctJoint.EdgeWovenWire; }
        /// <summary>
        /// 金具判定
        /// </summary>
        /// <returns></returns>
        public bool IsEdgeWovenWire() { return FacilityEntity.IsEdgeWovenWire(EntityTypeName); }
        //
        public static bool IsSeparater2(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.DuctJoint.Separater2; }
        /// <summary>
        /// 整流ユニットH割判定
        /// </summary>
        /// <returns></returns>
        public bool IsSeparater2() { return FacilityEntity.IsSeparater2(EntityTypeName); }
        //
        public static bool IsSeparater3(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.DuctJoint.Separater3; }
        /// <summary>
        /// 整流ユニットⅢ判定
        /// </summary>
        /// <returns></returns>
        public bool IsSeparater3() { return FacilityEntity.IsSeparater3(EntityTypeName); }
        //
        public static bool IsSeparater4(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.DuctJoint.Separater4; }
        /// <summary>
        /// 整流ユニットⅢ型LO判定
        /// </summary>
        /// <returns></returns>
        public bool IsSeparater4() { return FacilityEntity.IsSeparater4(EntityTypeName); }
        //
        public static bool IsSplitter2(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.DuctJoint.Splitter2; }
        /// <summary>
        /// 空気混合ユニット判定
        /// </summary>
        /// <returns></returns>
        public bool IsSplitter2() { return FacilityEntity.IsSplitter2(EntityTypeName); }
        //
        public static bool IsDuctBox(String entityTypeName) { return IsMetalDuctBox(entityTypeName) || IsCardboardDuctBox(entityTypeName); }
        /// <summary>
        /// ダクトボックス判定
        /// </summary>
        /// <returns></returns>
        public bool IsDuctBox() { return FacilityEntity.IsDuctBox(EntityTypeName); }
        //
        public static bool IsMetalDuctBox(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.Chamber.Box; }
        /// <summary>
        /// 板金ダクトボックス判定
        /// </summary>
        /// <returns></returns>
        public bool IsMetalDuctBox() { return FacilityEntity.IsMetalDuctBox(EntityTypeName); }
        //
        public static bool IsCardboardDuctBox(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.Chamber.CardboardBox; }
        /// <summary>
        /// 段ボールダクトボックス判定
        /// </summary>
        /// <returns></returns>
        public bool IsCardboardDuctBox() { return FacilityEntity.IsCardboardDuctBox(EntityTypeName); }
        //
        public static bool IsChamber(String entityTypeName) { return IsMetalChamber(entityTypeName) || IsCardboardChamber(entityTypeName); }
        /// <summary>
        /// チャンバー判定
        /// </summary>
        /// <returns></returns>
        public bool IsChamber() { return FacilityEntity.IsChamber(EntityTypeName); }
        //
        public static bool IsMetalChamber(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.Chamber.Chamber; }
        /// <summary>
        /// 板金チャンバー判定
        /// </summary>
        /// <returns></returns>
        public bool IsMetalChamber() { return FacilityEntity.IsMetalChamber(EntityTypeName); }
        //
        public static bool IsCardboardChamber(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.Chamber.CardboardChamber; }
        /// <summary>
        /// 段ボールチャンバー判定
        /// </summary>
        /// <returns></returns>
        public bool IsCardboardChamber() { return FacilityEntity.IsCardboardChamber(EntityTypeName); }
        //
        public static bool IsConnectingDuct(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.Chamber.ConnectingDuct; }
        /// <summary>
        /// 接続ダクト
        /// </summary>
        /// <returns></returns>
        public bool IsConnectingDuct() { return FacilityEntity.IsConnectingDuct(EntityTypeName); }
        //
        public static bool IsCanvas(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.Canvas.Canvas; }
        /// <summary>
        /// キャンバス判定
        /// </summary>
        /// <returns></returns>
        public bool IsCanvas() { return FacilityEntity.IsCanvas(EntityTypeName); }
        //
        public bool IsCubeCylinderCanvas()
        {
            // Both chained items 1 and 2 must exist before their sizes are read; if either is
            // missing the method returns false without checking whether the entity is a canvas.
            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null) {
                // True only for a canvas whose two ends differ in duct type. For example, item 1
                // rectangular and item 2 not gives true, while both rectangular or both
                // non-rectangular gives false. This uses IsRectDuctType, whereas the spiral checks
                // below use IsRectDuctCategory.
                if (IsCanvas() &&
                    get_ChainedItem(1).Size.IsRectDuctType() != get_ChainedItem(2).Size.IsRectDuctType())
                return true;
            }
            // Reached when an end is missing, the entity is not a canvas, or both ends share the
            // same rect-type result.
            return false;
        }
        //
        public static bool IsHood(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.Diffuser.Hood; }
        /// <summary>
        /// フード判定
        /// </summary>
        /// <returns></returns>
        public bool IsHood() { return FacilityEntity.IsHood(EntityTypeName); }
        //
        public static bool IsAirVolumeMeasurementPort(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.Joint.AirVolumeMeasurementPort; }
        /// <summary>
        /// 風量測定口判定
        /// </summary>
        /// <returns></returns>
        public bool IsAirVolumeMeasurementPort() { return FacilityEntity.IsAirVolumeMeasurementPort(EntityTypeName); }
        //
        public bool IsSpiralSilentElbow()
        {
            // As with the canvas check, both chained items 1 and 2 must be present, or the result
            // is false.
            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null) {
                // A silent elbow counts as spiral only when neither end is in the rectangular duct
                // category. If one end is rectangular, the result is false even though the type
                // name matches.
                if (IsSilentElbow() &&
                    !get_ChainedItem(1).Size.IsRectDuctCategory() && !get_ChainedItem(2).Size.IsRectDuctCategory())
                    return true;
            }
            return false;
        }
        //
        public bool IsSpiralSilencer()
        {
            // Uses the same end-presence guard and two-end category rule as IsSpiralSilentElbow,
            // applied to silencers.
            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null) {
                if (IsSilencer() &&
                    !get_ChainedItem(1).Size.IsRectDuctCategory() && !get_ChainedItem(2).Size.IsRectDuctCategory())
                    return true;
            }
            return false;
        }
        //
        public bool IsSpiralTCollar()
        {
            // Decided from the parts ID alone, not from the entity type name, so any entity whose
            // parts ID passes IsDuctTCollarFolder gives true.
            return PartsID.IsDuctTCollarFolder();
        }
        //
        public static bool IsRackElbow(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.ElRackBend.RackElbow; }
        /// <summary>
        /// エルラックエルボ
        /// </summary>
        /// <returns></returns>
        public bool IsRackElbow() { return FacilityEntity.IsRackElbow(EntityTypeName); }
        //
        public static bool IsRackFittingElbow(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.ElRackBend.RackFittingElbow; }
        /// <summary>
        /// エルラックフイテングエルボ
        /// </summary>
        /// <returns></returns>
        public bool IsRackFittingElbow() { return FacilityEntity.IsRackFittingElbow(EntityTypeName); }
        //
        public static bool IsRectJoint(String entityTypeName)
        {
            // Matches either of two names. IsRectJointBusductBox below accepts only the second, so
            // every busduct box also passes this check, but not every rect joint is a busduct box.
            return (entityTypeName == Entities.EntityTypeNames.Facility.RectJoint.BusductJoint ||
                    entityTypeName == Entities.EntityTypeNames.Facility.RectJoint.BusductBox);
        }
        /// <summary>
        /// 角ジョイント判定
        /// </summary>
        /// <returns></returns>
        public bool IsRectJoint() { return FacilityEntity.IsRectJoint(EntityTypeName); }
        //
        public static bool IsRectJointBusductBox(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.RectJoint.BusductBox; }
        /// <summary>
        /// バスダクトボックス判定
        /// </summary>
        /// <returns></returns>
        public bool IsRectJointBusductBox() { return FacilityEntity.IsRectJointBusductBox(EntityTypeName); }
        //
        public static bool IsRackSpBranch(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.ElRackSpBranch.RackSpBranch; }
        /// <summary>
        /// エルラック差出し
        /// </summary>
        /// <returns></returns>
        public bool IsRackSpBranch() { return FacilityEntity.IsRackSpBranch(EntityTypeName); }
        //
        public static bool IsCircleElbow(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.DuctJoint.CircleElbow; }
        /// <summary>
        /// サークルエルボ判定
        /// </summary>
        /// <returns></returns>
        public bool IsCircleElbow() { return FacilityEntity.IsCircleElbow(EntityTypeName); }
        //
        public static bool IsCircleBranch(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.DuctJoint.CircleBranch; }
        /// <summary>
        /// サークルブランチ判定
        /// </summary>
        /// <returns></returns>
        public bool IsCircleBranch() { return FacilityEntity.IsCircleBranch(EntityTypeName); }
        //
        public static bool IsCircleHopper(String entityTypeName) { return entityTypeName == Entities.EntityTypeNames.Facility.DuctJoint.CircleHopper; }
        /// <summary>
        /// サークルホッパー判定
        /// </summary>
        /// <returns></returns>
        public bool IsCircleHopper() { return FacilityEntity.IsCircleHopper(EntityTypeName); }
        //
        public static bool IsCardboardRectElbow(String entityTypeName) { return entityTypeName ==
            Entities.EntityTypeNames.Facility.DuctJoint.CardboardRectElbow; }
        /// <summary>
        /// 段ボール角エルボ判定
        /// </summary>
        /// <returns></returns>
        public bool IsCardboardRectElbow() { return FacilityEntity.IsCardboardRectElbow(EntityTypeName); }
        //
        public static bool IsCardboardRectSCurve(String entityTypeName) { return entityTypeName ==
            "Facility.DuctJoint.CardboardRectS-Curve"; }
        /// <summary>
        /// 段ボール角Ｓ管判定
        /// </summary>
        /// <returns></returns>
        public bool IsCardboardRectSCurve() { return  FacilityEntity.IsCardboardRectSCurve(EntityTypeName); }
        //
        public static bool IsCardboardRectBranch(String entityTypeName) { return entityTypeName ==
            Entities.EntityTypeNames.Facility.DuctJoint.CardboardRectBranch; }
        /// <summary>
        /// 段ボール角ブランチ判定
        /// </summary>
        /// <returns></returns>
        public bool IsCardboardRectBranch() { return FacilityEntity.IsCardboardRectBranch(EntityTypeName); }
        //
        public static bool IsCardboardRectHopper(String entityTypeName) { return entityTypeName ==
            Entities.EntityTypeNames.Facility.DuctJoint.CardboardRectHopper; }
        /// <summary>
        /// 段ボール角ホッパー判定
        /// </summary>
        /// <returns></returns>
        public bool IsCardboardRectHopper() { return FacilityEntity.IsCardboardRectHopper(EntityTypeName); }
        //
        public static bool IsCardboardRectEdgeFlange(String entityTypeName) { return entityTypeName ==
            Entities.EntityTypeNames.Facility.DuctJoint.CardboardRectEdgeFlange; }
        /// <summary>
        /// 段ボール角エッジフランジ判定
        /// </summary>
        /// <returns></returns>
        public bool IsCardboardRectEdgeFlange() { return FacilityEntity.IsCardboardRectEdgeFlange(EntityTypeName); }
        //
        public static bool IsCardboardRectFlange(String entityTypeName) { return entityTypeName ==
            Entities.EntityTypeNames.Facility.DuctJoint.CardboardRectFlange; }
        /// <summary>
        /// 段ボール角フランジ
        /// </summary>
        /// <returns></returns>
        public bool IsCardboardRectFlange() { return FacilityEntity.IsCardboardRectFlange(EntityTypeName); }
        //
        public static bool IsCardboardRectPolygonHopper(String entityTypeName) { return entityTypeName ==
            Entities.EntityTypeNames.Facility.DuctJoint.CardboardRectPolygonHopper; }
        /// <summary>
        /// 段ボール角多角形ホッパー判定
        /// </summary>
        /// <returns></returns>
        public bool IsCardboardRectPolygonHopper() { return FacilityEntity.IsCardboardRectPolygonHopper(EntityTypeName); }
        //
        public static bool IsCardboardCollar(String entityTypeName) { return entityTypeName ==
            Entities.EntityTypeNames.Facility.DuctJoint.CardboardCollar; }
        /// <summary>
        /// 段ボールカラー判定
        /// </summary>
        /// <returns></returns>
        public bool IsCardboardCollar() { return FacilityEntity.IsCardboardCollar(EntityTypeName); }
        //
        public static bool IsSpiralDuct(String entityTypeName) { return entityTypeName ==
            Entities.EntityTypeNames.Facility.Pipe.SpiralDuct; }
        /// <summary>
        /// スパイラルダクト判定
        /// </summary>
        /// <returns></returns>
        public bool IsSpiralDuct() { return FacilityEntity.IsSpiralDuct(EntityTypeName); }
        //
        public static bool IsSpiralDuctJoint(String entityTypeName) { return entityTypeName ==
            Entities.EntityTypeNames.Facility.Joint.SpiralDuctJoint; }
        /// <summary>
        /// スパイラルダクトジョイント判定
        /// </summary>
        /// <returns></returns>
        public bool IsSpiralDuctJoint() { return FacilityEntity.IsSpiralDuctJoint(EntityTypeName); }
        //
        public static bool IsPolyHeader(String entityTypeName)
        {
            // Compares against a string literal rather than a name constant. All four poly header
            // split checks below call this first, so a non-header always gives false for them.
            return entityTypeName == "Facility.Joint.PolyHeader";
        }
        /// <summary>
        /// ポリヘッダー判定
        /// </summary>
        /// <returns></returns>
        public bool IsPolyHeader() { return FacilityEntity.IsPolyHeader(EntityTypeName); }
        //
        public static bool IsPolyHeader_T(String entityTypeName, ChainedItems _chainedItems)
        {
            // Classifies a poly header by the number of chained items and whether items 1 and 2
            // point in parallel directions. The collection is a parameter, so the static form can
            // test a chain that is not attached to an entity.
            if (IsPolyHeader(entityTypeName)) {
                // A null collection, or one with two or fewer items, gives false. The case of
                // exactly two items belongs to the L and S checks.
                if (_chainedItems != null && _chainedItems.Count > 2) {

                    // A missing item gives false instead of a null dereference on its Vector.
                    if (_chainedItems[1] == null)
                        return false;

                    if (_chainedItems[2] == null)
                        return false;

                    // Parallel ends give the T split. For example, three items with items 1 and 2
                    // parallel gives true here and false in IsPolyHeader_C.
                    return _chainedItems[1].Vector.IsParallel(_chainedItems[2].Vector);
                }
            }
            return false;
        }
        /// <summary>
        /// ポリヘッダー T分岐割判定
        /// </summary>
        /// <returns></returns>
        public bool IsPolyHeader_T() { return FacilityEntity.IsPolyHeader_T(EntityTypeName, ChainedItems); }
        //
        public static bool IsPolyHeader_C(String entityTypeName, ChainedItems _chainedItems)
        {
            // Uses the same guards as IsPolyHeader_T. For a poly header with more than two items
            // and both ends present, exactly one of T or C is true.
            if (IsPolyHeader(entityTypeName)) {
                if (_chainedItems != null && _chainedItems.Count > 2) {

                    if (_chainedItems[1] == null)
                        return false;

                    if (_chainedItems[2] == null)
                        return false;

                    // Non-parallel ends give the C split, the negation of the T test.
                    return !_chainedItems[1].Vector.IsParallel(_chainedItems[2].Vector);
                }
            }
            return false;
        }
        /// <summary>
        /// ポリヘッダー C分岐割判定
        /// </summary>
        /// <returns></returns>
        public bool IsPolyHeader_C() { return FacilityEntity.IsPolyHeader_C(EntityTypeName, ChainedItems); }
        //
        public static bool IsPolyHeader_L(String entityTypeName, ChainedItems _chainedItems)
        {
            if (IsPolyHeader(entityTypeName)) {
                // Requires exactly two chained items. Together with the T and C checks, which
                // require more than two, the item count separates the two families.
                if (_chainedItems != null && _chainedItems.Count == 2) {
                    if (_chainedItems[1] == null)
                        return false;

                    if (_chainedItems[2] == null)
                        return false;

                    // Non-parallel ends give the L split. For example, two items at right angles
                    // gives true here and false in IsPolyHeader_S.
                    return !_chainedItems[1].Vector.IsParallel(_chainedItems[2].Vector);
                }
            }
            return false;
        }
        /// <summary>
        /// ポリヘッダー L型割判定
        /// </summary>
        /// <returns></returns>
        public bool IsPolyHeader_L() { return FacilityEntity.IsPolyHeader_L(EntityTypeName, ChainedItems); }
        //
        public static bool IsPolyHeader_S(String entityTypeName, ChainedItems _chainedItems)
        {
            if (IsPolyHeader(entityTypeName)) {
                // Uses the same count and presence guards as IsPolyHeader_L. For two present ends,
                // exactly one of L or S is true.
                if (_chainedItems != null && _chainedItems.Count == 2) {
                    if (_chainedItems[1] == null)
                        return false;

                    if (_chainedItems[2] == null)
                        return false;

                    // Parallel ends give the S split.
                    return _chainedItems[1].Vector.IsParallel(_chainedItems[2].Vector);
                }
            }
            return false;
        }
        /// <summary>
        /// ポリヘッダー S型割判定
        /// </summary>
        /// <returns></returns>
        public bool IsPolyHeader_S() { return FacilityEntity.IsPolyHeader_S(EntityTypeName, ChainedItems); }
        //
        public bool IsPolyHeaderParts()
        {
            // Compares against a different constant from IsPolyHeader, so an entity that passes
            // this check does not pass IsPolyHeader on its type name.
            return EntityTypeName == EntityTypeNames.Facility.Joint.PolyHeaderParts;
        }
        //
        public bool IsPolyHeaderNotch()
        {
            // A notch is identified through the container structure rather than the entity's own
            // type name.
            ContainerNode node = GetContainerNode();

            // Only a node whose movement is a notch qualifies. A missing container node gives
            // false.
            if (node != null && node.Movement.IsNotch()) {
                // The notch must hang off a main node that is a junction before any entity is
                // looked up.
                if (node.GetMainNode().IsJunction()) {
                    // Resolves the main node's ID to an entity. The as cast yields null when the
                    // found entity is not a facility entity, and that case falls through to false.
                    FacilityEntity jointEntity = FindEntity(node.GetMainNode().ID) as FacilityEntity;
                    if (jointEntity != null) {
                        // The result depends on the joint's type, so a notch attached to a
                        // junction of another kind gives false.
                        return jointEntity.IsPolyHeader();
                    }
                }
            }
            // Reached when there is no node, the movement is not a notch, the main node is not a
            // junction, or no facility entity is found for it.
            return false;
        }
        //
        public bool IsFerrule()
        {
            // A null parts ID gives false instead of a call on null.
            if (PartsID != null)
                return PartsID.IsFerrule();

            return false;
        }
        //
        public bool IsFerruleValve()
        {
            // Uses the same null guard as IsFerrule, with a valve check on the parts ID.
            if (PartsID != null)
                return PartsID.IsFerruleValve();

            return false;
        }
        //
        public bool IsGrowJoint()
        {
            // The short-circuit && gives the same null guard as IsFerrule in a single expression.
            return PartsID != null && PartsID.IsGrowJoint();
        }
        //
        public bool IsMutationElbow()
        {
            // 変形最大値が追加されているかどうかで判定
            for (int i = 0; i < 20; ++i) {
                // The property name is MutationMax followed by a chain-number suffix. The first of
                // the 20 numbered names with a non-empty value makes the entity a mutation elbow.
                // A value that is null or an empty string counts as absent.
                string propertyName = MutationMax + ChainNumbers[i];

                // プロパティに存在していれば真を返す
                if (!string.IsNullOrEmpty(GetPropertyValue(propertyName)))
                    return true;
            }

            // 番号なしの変形最大値が存在するかで判定
            return !string.IsNullOrEmpty(GetPropertyValue(MutationMax));
        }
        //
        public bool IsEndOfUse()
        {
            // Exact type-name match. Together with IsElectricWireSymbol, it decides which entities
            // skip the property check in IsElectricSymbolMoveWithWire.
            return EntityTypeName == Entities.EntityTypeNames.Facility.Machine.EndOfUse;
        }
        //
        public bool IsElectricWireSymbol()
        {
            // Exact type-name match, also used as one of the two fixed cases in
            // IsElectricSymbolMoveWithWire.
            return EntityTypeName == Entities.EntityTypeNames.Facility.Machine.ElectricWireSymbol;
        }
        //
        public bool IsElectricWire()
        {
            // Exact type-name match. It is not used by IsElectricSymbolMoveWithWire, so a wire
            // entity goes through the property check there.
            return EntityTypeName == Entities.EntityTypeNames.Facility.ElectricWire.ElectricWire;
        }
        //
        public bool IsElectricSymbolMoveWithWire()
        {
            // End-of-use and electric-wire-symbol entities always move with the wire and return
            // true without reading any property. Every other entity is decided by its stored
            // setting.
            if (!IsEndOfUse() && !IsElectricWireSymbol()) {
                // True only for the exact string "True". A lowercase "true", an empty value or a
                // missing property gives false.
                return GetPropertyValue("電気_移動方法") == "True";
            }
            // Reached only for the two fixed kinds above, which are treated as always moving with
            // the wire.
            return true;
        }
        #endregion
	}
}
