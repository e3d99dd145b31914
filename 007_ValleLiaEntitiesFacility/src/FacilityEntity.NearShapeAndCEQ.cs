/*
 * Decides whether two facility entities count as near-duplicates, tests whether an entity's base
 * point lies on a floor that a viewport's floor mask leaves visible, and builds field values for
 * the system energy (CEQ) export and the estimate codes. The two near-shape checks are chains of
 * early-return comparisons. Each runs after the base class test, and external entities are shifted
 * by their external base point so both sides are compared in one coordinate frame. The floor-range
 * overloads all lead to one worker, which reads floor levels and heights from the entity's own
 * floor setting or from the parent database's. The CEQ helpers read purpose, property and parts
 * data when called. Several of them are virtual defaults that return null, false or the base
 * result, for subclasses to replace.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 設備図形エンティティクラス。
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity,
        IMove,
        IRotate,
        IScale,
        IReverse,
        IDeleteRange,
        IModifyPieceMove,
        IModifyPieceRotate,
        IModifyPieceDelete,
        IContainerMove,
        IRouteInfomation,
        IBaseFloorName,
        IPrivateViewport,
        IElBoard,
        ISymbolSubscript,
        ISharedViewport
    {

        /// <summary>
        /// 図形が近傍かどうかを判定する。
        /// </summary>
        /// <param name="entity">比較するエンティティインスタンス</param>
        /// <returns>判定結果（true＝近傍）</returns>
        public override bool IsNearShape(Entity entity)
        {

            // A non-facility argument is never near. The cast result is reused for every later
            // property comparison.
            FacilityEntity ent = entity as FacilityEntity;

            if (ent == null) return false;
            // The base class comparison runs first, so every check below only narrows what the
            // base already accepts as near.
            if (!base.IsNearShape(entity)) return false;
            // Design symbols match only design symbols, and two design symbols must also have an
            // identical symbol parts path.
            if (IsDesignSymbol() != ent.IsDesignSymbol()) return false;
            if (IsDesignSymbol()
                && (this.GetSymbolPartsPath() != ent.GetSymbolPartsPath())) return false;
            if (EnableSubscript() != ent.EnableSubscript()) return false;

            // Here subscripts are compared only by count and then by text, index by index.
            // Position, angle, size and magnification are compared only by the overlap check
            // further down.
            if (EnableSubscript())
            {

                int count = this.SymbolSubScriptCount;
                if (count != ent.SymbolSubScriptCount) return false;

                for (int i = 0; i < SymbolSubScriptCount; i++)
                {
                    if (this.get_SymbolSubScriptText(i) != ent.get_SymbolSubScriptText(i)) return false;
                }

            }

            if ((UnfixedSize != ent.UnfixedSize)) return false;

            // The flag is read from this entity only. When it is set, both must share the board
            // name, the circuit name and all three circuit subscripts.
            if (IsCircuitNumberEntity())
            {

                if (ElParentBoardName != ent.ElParentBoardName) return false;
                if (ElCircuitNumberName != ent.ElCircuitNumberName) return false;
                if (ElCircuitNumberSubScript != ent.ElCircuitNumberSubScript) return false;
                if (ElCircuitNumberSubScript2 != ent.ElCircuitNumberSubScript2) return false;
                if (ElCircuitNumberSubScript3 != ent.ElCircuitNumberSubScript3) return false;

            }

            // Routes are compared slot by slot, from slot number 1 up to Count. A slot that holds
            // an item on one side but is empty on the other fails.
            if (IsRoute())
            {

                if (ChainedItems.Count != ent.ChainedItems.Count) return false;

                ChainedItems items = ChainedItems;
                // For an external entity, the shift by the external base point is applied to a
                // clone rather than to the entity's ChainedItems property, so both sides are
                // compared in absolute coordinates.
                if (IsExternal)
                {
                    items = items.Clone();
                    items.Move(ExternalBasePoint);
                }

                ChainedItems entityItems = ent.ChainedItems;
                if (ent.IsExternal)
                {
                    entityItems = entityItems.Clone();
                    entityItems.Move(ent.ExternalBasePoint);
                }

                for (short no = 1; no <= items.Count; no++)
                {

                    ChainedItem item = items[no];
                    ChainedItem entityitem = entityItems[no];

                    if (item == null && entityitem != null) return false;
                    if (item != null && entityitem == null) return false;

                    if (item != null)
                    {

                        // The point, normal and vector of the same slot must all be near. For
                        // example, two otherwise equal routes drawn with their ends swapped fail
                        // here because their slot 1 points differ.
                        if (!item.Point.IsNear(entityitem.Point)) return false;
                        if (!item.Normal.IsNear(entityitem.Normal)) return false;
                        if (!item.Vector.IsNear(entityitem.Vector)) return false;

                    }

                }

            }

            // Insulation thickness is compared with a tolerance only when insulation properties
            // are enabled and the entity is neither a diffuser nor a machine.
            if (EnablePropertyInsulation && (!IsDiffuser()))
            {
                if (!IsMachine())
                {

                    if (!Calc.IsNearValue(InsulationThickness, ent.InsulationThickness)) return false;

                }
            }

            // Joints and rect joints skip this whole block, so they are accepted without any
            // alignment comparison.
            if (!(entity is Joint) && !(entity is RectJoint)) // グリッドが横断する
            {
                // Duct parts other than diffusers, chambers and cells are accepted at this point
                // without the alignment comparison.
                if (entity is DuctParts)
                {

                    if (!(entity is Diffuser) && !(entity is Chamber) && !(entity is Cell)) return true;

                }

                string defName0 = "Facility.MachineFoundation";
                // Machine foundations are also accepted before the alignment check.
                if (EntityType == defName0) return true;

                // Each alignment point is shifted by its own external base point when external, so
                // an external part and a local part at the same absolute spot can compare equal.
                PartsAlignmentInfo first = this.PartsAlignmentInfo;
                if (this.IsExternal)
                {
                    first.Point += this.ExternalBasePoint;
                }

                PartsAlignmentInfo second = ent.PartsAlignmentInfo;
                if (ent.IsExternal)
                {
                    second.Point += ent.ExternalBasePoint;
                }

                if (!first.IsNearEqual(second)) return false;

            }

            return true;
        }

        /// <summary>
        /// オーバーラップエンティティとして、近傍化を判定する。
        /// </summary>
        /// <param name="dbEntity">比較するDBエンティティインスタンス</param>
        /// <param name="drawingSurface">描画対象のインターフェース</param>
        /// <returns>判定結果（true＝近傍）</returns>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface drawingSurface)
        {
            // Only facility entities can overlap, and the same object is also needed as an Entity
            // for the base near-shape test. Anything that fails either cast or that test falls
            // through to the final false.
            FacilityEntity entity = dbEntity as FacilityEntity;
            if (entity == null) return false;

            Entity dx = dbEntity as Entity;
            if (dx != null)
            {
                if (base.IsNearShape(dx))
                {
                    if (IsDesignSymbol() != entity.IsDesignSymbol()) return false;

                    if (IsDesignSymbol())
                    {

                        // Primitives come from the drawing surface when one is given. Otherwise
                        // they come from the two symbol parts items, and both items must exist.
                        ValleLia.Primitives.Primitives primitives1 = null;
                        ValleLia.Primitives.Primitives primitives2 = null;

                        if (drawingSurface != null)
                        {

                            primitives1 = GetPrimitives(drawingSurface);
                            primitives2 = entity.GetPrimitives(drawingSurface);

                        }
                        else
                        {

                            PartsItem partsItem1 = GetSymbolPartsItem();
                            PartsItem partsItem2 = entity.GetSymbolPartsItem();
                            if (partsItem1 == null || partsItem2 == null) return false;

                            // The Symbol view is tried first. When neither side has Symbol
                            // primitives, or both have zero, the Plan view is used instead, and
                            // the chosen views must have equal counts. If only one side has Symbol
                            // primitives, the entities differ.
                            primitives1 = partsItem1.GetPrimitives(ValleLia.Databases.Part.ViewMaskFlags.Symbol);
                            primitives2 = partsItem2.GetPrimitives(ValleLia.Databases.Part.ViewMaskFlags.Symbol);

                            if (primitives1 == null)
                            {

                                if (primitives2 != null) return false;

                                primitives1 = partsItem1.GetPrimitives(ValleLia.Databases.Part.ViewMaskFlags.Plan);
                                primitives2 = partsItem2.GetPrimitives(ValleLia.Databases.Part.ViewMaskFlags.Plan);
                                if (primitives1.Count != primitives2.Count) return false;

                            }
                            else
                            {

                                if (primitives2 == null) return false;
                                if (primitives1.Count != primitives2.Count) return false;

                                if (primitives1.Count == 0)
                                {

                                    primitives1 = partsItem1.GetPrimitives(ValleLia.Databases.Part.ViewMaskFlags.Plan);
                                    primitives2 = partsItem2.GetPrimitives(ValleLia.Databases.Part.ViewMaskFlags.Plan);
                                    if (primitives1.Count != primitives2.Count) return false;

                                }

                            }

                        }

                        if (primitives1 != null && primitives2 != null)
                        {

                            // Each external set is moved by its own base point before the per-key
                            // comparison, so both sets share the same coordinates.
                            if (IsExternal)
                            {

                                primitives1.Move(ExternalBasePoint);

                            }

                            if (entity.IsExternal)
                            {

                                primitives2.Move(entity.ExternalBasePoint);

                            }

                            // The loop runs over the keys of the first set. Each key must also
                            // exist in the second set, and its primitive must pass the overlap
                            // nearness test.
                            foreach (string str in primitives1.Keys)
                            {
                                if (!primitives2.Contains(str)) return false;
                                Primitive prim1 = primitives1[str];
                                Primitive prim2 = primitives2[str];
                                if (prim1.IsNearPrimitiveForOverlapEntity(prim2) == false)
                                {
                                    return false;
                                }

                            }

                        }

                    }
                    else
                    {

                        // Without a drawing surface, nothing view-related is compared for
                        // non-symbol entities in this branch.
                        if (drawingSurface != null)
                        {

                            // Both entities must agree on single-line depiction. When they are
                            // single-line and the surface is a Viewport, their single offsets for
                            // that viewport must also be near.
                            if (canSingleDepiction(drawingSurface) != entity.canSingleDepiction(drawingSurface)) return false;

                            if (canSingleDepiction(drawingSurface))
                            {

                                Viewport viewport = drawingSurface as Viewport;
                                if (viewport != null)
                                {

                                    Point p1 = (entity).get_SingleOffset(viewport.ID);
                                    Point p2 = this.get_SingleOffset(viewport.ID);

                                    if (!p2.IsNear(p1)) return false;

                                }

                            }

                        }

                    }

                    // As in IsNearShape, subscripts must agree in count and text. Here each
                    // subscript primitive must also pass the overlap nearness test.
                    if (EnableSubscript() != entity.EnableSubscript()) return false;

                    if (EnableSubscript())
                    {

                        int count = this.SymbolSubScriptCount;
                        if (count != entity.SymbolSubScriptCount) return false;

                        for (int i = 0; i < SymbolSubScriptCount; i++)
                        {

                            if (this.get_SymbolSubScriptText(i) != entity.get_SymbolSubScriptText(i)) return false;
                            if (this.get_SymbolSubScriptPrimitive(i).IsNearPrimitiveForOverlapEntity(entity.get_SymbolSubScriptPrimitive(i)) == false)
                            {
                                return false;
                            }

                            // With a Viewport surface, the per-viewport offset must be near, and
                            // angle, size and magnification must be exactly equal. Without a
                            // Viewport, as in the one-argument overload, these are skipped.
                            Viewport viewport = drawingSurface as Viewport;
                            if (viewport != null)
                            {

                                Point p1 = entity.get_SymbolSubScriptOffset(i, viewport.ID);
                                Point p2 = this.get_SymbolSubScriptOffset(i, viewport.ID);

                                if (!p2.IsNear(p1)) return false;

                                uint id;

                                id = viewport.ID;
                                double a1 = entity.get_SymbolSubScriptAngle(i, viewport.ID);
                                if (this.get_SymbolSubScriptAngle(i, id) != a1) return false;

                                id = viewport.ID;
                                double s1 = entity.get_SymbolSubScriptSize(i, viewport.ID);
                                if (this.get_SymbolSubScriptSize(i, id) != s1) return false;

                                id = viewport.ID;
                                double m1 = entity.get_SymbolSubScriptMagnification(i, viewport.ID);
                                if (this.get_SymbolSubScriptMagnification(i, id) != m1) return false;

                            }

                        }

                    }


                    if (UnfixedSize != entity.UnfixedSize) return false;

                    if (IsCircuitNumberEntity())
                    {

                        if (ElParentBoardName != entity.ElParentBoardName) return false;
                        if (ElCircuitNumberName != entity.ElCircuitNumberName) return false;
                        if (ElCircuitNumberSubScript != entity.ElCircuitNumberSubScript) return false;
                        if (ElCircuitNumberSubScript2 != entity.ElCircuitNumberSubScript2) return false;
                        if (ElCircuitNumberSubScript3 != entity.ElCircuitNumberSubScript3) return false;

                    }

                    // matchByChainedItems is true for routes, dampers, short pipes, canvases and machine
                    // foundations. These are matched by chained-item points, and they skip the
                    // alignment check at the end.
                    bool matchByChainedItems = false;
                    if (!IsRoute())
                    {
                        string defName0 = "Facility.Damper.Damper";
                        if (EntityType != defName0)
                        {
                            string defName1 = "Facility.ShortPipe.ShortPipe";
                            if (EntityType != defName1)
                            {
                                string defName2x = "Facility.Canvas.Canvas";
                                if (EntityType != defName2x)
                                {
                                    string defName2 = "Facility.MachineFoundation";
                                    if (EntityType != defName2)
                                        matchByChainedItems = false;
                                    else
                                        matchByChainedItems = true;
                                }
                                else
                                    matchByChainedItems = true;
                            }
                            else
                                matchByChainedItems = true;
                        }
                        else
                            matchByChainedItems = true;
                    }
                    else
                        matchByChainedItems = true;

                    if (matchByChainedItems)
                    {

                        // Counts must match first. Then each item of the first set is searched for
                        // among all items of the second set, by point only, so slot order does not
                        // matter. Example: ends P,Q against Q,P both find a partner, matchCount
                        // becomes 2 and equals Count.
                        if (ChainedItems.Count != entity.ChainedItems.Count) return false;

                        ChainedItems items1 = ChainedItems;
                        if (IsExternal)
                        {
                            items1 = items1.Clone();
                            items1.Move(ExternalBasePoint);
                        }

                        ChainedItems items2 = entity.ChainedItems;
                        if (entity.IsExternal)
                        {
                            items2 = items2.Clone();
                            items2.Move(entity.ExternalBasePoint);
                        }

                        int matchCount = 0;
                        for (short no2 = 1; no2 <= items1.Count; no2++)
                        {

                            // A null item of the first set counts as matched when the second set
                            // has any null slot.
                            ChainedItem ite1 = items1[no2];
                            for (short no = 1; no <= items2.Count; no++)
                            {

                                ChainedItem ite2 = items2[no];

                                if (ite1 != null)
                                {

                                    if (ite2 != null && ite1.Point.IsNear(ite2.Point))
                                    {

                                        matchCount++;
                                        break;

                                    }

                                }
                                else if (ite2 == null)
                                {

                                    matchCount++;
                                    break;

                                }

                            }

                        }

                        if (matchCount != this.ChainedItems.Count) return false;

                    }

                    // Sizes are compared only when both are refrigerant pipes. If only this entity
                    // is one, this block adds no condition.
                    if (IsRefrigerantPipe())
                    {

                        if(IsRefrigerantPipe() == entity.IsRefrigerantPipe())
                        {

                            // Size types must be equal. For the two-part and three-part
                            // refrigerant types, the width and height values must also match
                            // exactly.
                            if (Size.Type != entity.Size.Type) return false;

                            if (Size.IsRefrigerantPipe2Type())
                            {

                                if (Size.RefrigerantPipe2W != entity.Size.RefrigerantPipe2W
                                    || Size.RefrigerantPipe2H != entity.Size.RefrigerantPipe2H) return false;

                            }
                            else if (Size.IsRefrigerantPipe3Type())
                            {

                                if(Size.RefrigerantPipe3W != entity.Size.RefrigerantPipe3W
                                    || Size.RefrigerantPipe3H != entity.Size.RefrigerantPipe3H) return false;

                            }

                        }

                    }

                    // Same insulation rule as in IsNearShape: tolerance comparison, skipped for
                    // diffusers and machines.
                    if (EnablePropertyInsulation && (!IsDiffuser()))
                    {
                        if (!IsMachine())
                        {

                            if (!Calc.IsNearValue(InsulationThickness, entity.InsulationThickness)) return false;

                        }
                    }

                    // Parts without matchByChainedItems must also have near-equal alignment info, with each
                    // external part shifted by its base point.
                    if (!matchByChainedItems) // グリッドが横断するを判定しない
                    {

                        PartsAlignmentInfo first = this.PartsAlignmentInfo;
                        if (this.IsExternal)
                        {

                            first.Point += this.ExternalBasePoint;

                        }

                        PartsAlignmentInfo second = entity.PartsAlignmentInfo;
                        if (entity.IsExternal)
                        {

                            second.Point += entity.ExternalBasePoint;

                        }

                        if (!first.IsNearEqual(second)) return false;

                    }

                    return true;

                }

            }

            return false;
        }
        /// <summary>
        /// オーバーラップエンティティとして、近傍化を判定する。
        /// </summary>
        /// <param name="dbEntity">比較するDBエンティティインスタンス</param>
        /// <returns>判定結果（true＝近傍）</returns>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            // Passing a null surface means design symbols are compared through their parts items,
            // and every viewport-dependent check is skipped.
            return IsNearShapeForOverlapEntity(dbEntity, null);
        }

        /// <summary>
        /// 指定した床フロアマスクに重なっているかを判定する。
        /// </summary>
        /// <param name="viewport">ビューポートインスタンス</param>
        /// <param name="original">オリジナルかどうか</param>
        /// <param name="basePoint">比較の基準となる座標</param>
        /// <returns>判定結果（true＝床フロアマスクに重なっている）</returns>
        public bool IntersectsFloorRange(Viewport viewport, bool original, Point basePoint)
        {
            // z and height are filled for each floor by the floor setting's ref parameters before
            // they are used.
            double z = 0;
            double height = 0;

            FloorHeightSetting floorHeightSetting = null;
            // An external entity checked against the host viewport (original false) uses the
            // parent database's floor setting. Otherwise the entity's own setting is used.
            if (IsExternal && !original)
            {

                Database extDatabase = Database.ParentDatabase;
                if (extDatabase != null)
                {

                    floorHeightSetting = extDatabase.FloorHeightSetting;

                }

            }
            else
            {

                floorHeightSetting = FloorHeightSetting;

            }

            // A missing viewport, floor setting, floor mask or mask entry for this layer each
            // count as intersecting, so this method only filters when a mask actually applies.
            if (viewport != null && floorHeightSetting != null)
            {

                FloorMask floorMask = null;
                // External entities use the mask registered for their ExternalID in the viewport's
                // external mask list. If no entry matches, floorMask stays null and the result is
                // true.
                if (IsExternal && !original)
                {

                    ExternalFloorMask externalFloorMasks = viewport.ExternalFloorMask;
                    if (externalFloorMasks != null)
                    {

                        for (int i = 0; i < externalFloorMasks.Count; i++)
                        {

                            ExternalFloorMask.Entry ite = externalFloorMasks[i];
                            if (ite != null)
                            {
                                if (ite.ID == ExternalID)
                                {

                                    floorMask = ite.Mask;
                                    break;

                                }
                            }

                        }

                    }

                }
                else
                {

                    floorMask = viewport.FloorMask;

                }

                if (floorMask != null)
                {

                    // The names list holds the floors listed for this layer. Floors in it are
                    // skipped, and only the remaining floors can make the result true.
                    List<string> names = floorMask[LayerID];
                    if (names != null)
                    {

                        for (int i = 0; i < floorHeightSetting.FloorCount; i++)
                        {

                            string name = floorHeightSetting.get_FloorName(i);
                            if (!names.Contains(name))
                            {

                                // A negative return from GetFloorLevel means the floor has no
                                // level, and that floor is skipped.
                                if (floorHeightSetting.GetFloorLevel(name, ref z) >= 0)
                                {

                                    if (IsExternal && !original)
                                    {

                                        // For an external entity viewed from its host, the level
                                        // is moved into the entity's own height frame by
                                        // subtracting the base point Z.
                                        z -= ExternalBasePoint.Z;

                                    }

                                    if (floorHeightSetting.GetFloorHeight(name, ref height))
                                    {

                                        // With a floor height, Z must lie strictly between level
                                        // minus 0.1 and level plus height plus 0.1. For example,
                                        // level 3000 with height 4000 accepts Z from just above
                                        // 2999.9 to just below 7000.1.
                                        double koa = basePoint.Z;
                                        if (koa > z - 0.1 && koa < height + z + 0.1)
                                        {
                                            return true;
                                        }

                                    }
                                    else
                                    {

                                        // Without a height the floor is open upward, so any Z
                                        // above level minus 0.1 passes.
                                        if (basePoint.Z > z - 0.1)
                                        {

                                            return true;

                                        }

                                    }
                                }

                            }

                        }

                        // Every floor left by the mask was tried without a hit, so the point lies
                        // only on masked floors or outside all of them.
                        return false;

                    }

                    return true;

                }

                return true;
            }

            return true;
        }

        /// <summary>
        /// 指定した床フロアマスクに重なっているかを判定する。
        /// </summary>
        /// <param name="viewport">ビューポートインスタンス</param>
        /// <param name="basePoint">比較の基準となる座標</param>
        /// <returns>判定結果（true＝床フロアマスクに重なっている）</returns>
        public bool IntersectsFloorRange(Viewport viewport, Point basePoint)
        {

            // An external entity, in a viewport that refers to its external base viewport's
            // layers, must first pass that base viewport's check with original true. That check
            // uses the entity's own floor setting and the base viewport's plain floor mask. Only
            // then is the given viewport checked.
            if (IsExternal)
            {

                Viewport external = viewport.ExternalBaseViewport;
                if (external != null)
                {

                    if (viewport.ExternalBaseViewportReferLayer)
                    {

                        if (!IntersectsFloorRange(external, true, basePoint)) return false;

                    }

                }

            }

            return IntersectsFloorRange(viewport, false, basePoint);
        }

        /// <summary>
        /// 指定した床フロアマスクに重なっているかを判定する。
        /// </summary>
        /// <param name="viewport">ビューポートインスタンス</param>
        /// <returns>判定結果（true＝床フロアマスクに重なっている）</returns>
        public virtual bool IntersectsFloorRange(Viewport viewport)
        {
            // The entity's base point supplies the Z tested against the floor ranges.
            Point basePoint = BasePoint;
            return IntersectsFloorRange(viewport, basePoint);
        }

        /// <summary>
        /// ビューポートで、単体で表示するかを判定する。
        /// </summary>
        /// <param name="drawingSurface">描画インターフェース</param>
        /// <returns>判定結果</returns>
        public override bool IsUseSingleByLayer(IDrawingSurface drawingSurface)
        {
            // Single-use by layer is the same decision as single-line depiction on this surface.
            return canSingleDepiction(drawingSurface);
        }

        /// <summary>
        /// システムエネルギー連携用形式の配列を取得する。
        /// </summary>
        /// <returns>システムエネルギー連携用形式の配列</returns>
        public virtual string[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // Default that returns null. Subclasses that take part in the export supply the field
            // array.
            return null;
        }

        /// <summary>
        /// システムエネルギー連携用形式の配列を取得する。
        /// </summary>
        /// <param name="ceqFile">ファイルエクスポートクラス</param>
        /// <param name="expItem">CEQExportItem</param>
        /// <returns>システムエネルギー連携用形式の配列</returns>
        public virtual string[] GetCEQFormat(CEQExportFile ceqFile, CEQExportItem expItem)
        {
            // This default ignores expItem and forwards to the single-argument overload, so
            // overriding that overload is enough for both.
            string[] vals = GetCEQFormat(ceqFile);
            return vals;
        }

        /// <summary>
        /// チェーン接続アイテムのシステムエネルギー連携用の形式を取得する。
        /// </summary>
        /// <param name="ceqFile">ファイルエクスポートクラス</param>
        /// <param name="chain">CEQExportChain</param>
        /// <returns>システムエネルギー連携用の形式の文字列</returns>
        public virtual string GetCEQFormatChains(CEQExportFile ceqFile, CEQExportChain chain)
        {
            // The result is the point text, then a comma, then the block number of the connected
            // node. The number is 0 when there is no node, or when the node is not among the items
            // registered for this entity's ExternalID.
            string strVal = GetCEQPoint(ceqFile, chain.Item.Point);

            if (chain.Node != null && ceqFile.EntityInfoDict[ExternalID].Items.ContainsKey(chain.Node.ID))
            {
                strVal += "," + ceqFile.GetItemBlockNo(ExternalID, chain.Node.ID);
            }
            else
            {
                strVal += ",0";
            }
            return strVal;
        }

        #region UnOutPutCEQParts

        /// <summary>
        /// CEQファイルのパーツ出力を行わないかを判定する。
        /// </summary>
        /// <param name="ceqFile">ファイルエクスポートクラス</param>
        /// <returns>判定結果（true=出力対象外）</returns>
        public virtual bool UnOutPutCEQParts(CEQExportFile ceqFile)
        {
            // By default every part is exported. Subclasses return true to leave themselves out of
            // the CEQ file.
            return false;
        }

        #endregion
        #region GetCEQPoint

        /// <summary>
        /// システムエネルギー連携用の座標形式の文字列を取得する。
        /// </summary>
        /// <param name="ceqFile">ファイルエクスポートクラス</param>
        /// <param name="point">座標</param>
        /// <returns>システムエネルギー連携用の座標形式の文字列</returns>
        public string GetCEQPoint(CEQExportFile ceqFile, Point point)
        {
            // For IFC-loaded export, Z is revised relative to the base floor, but only when the
            // floor setting contains that floor name.
            if (ceqFile.IsIfcLoad)
            {
                if (FloorHeightSetting.Contains(BaseFloorName))
                {
                    //階床レベル
                    double hi = point.Z;
                    point.Z = FloorHeightSetting.GetReviceHeightFromFloor(hi, BaseFloorName);
                }
            }
            // For external entities only X and Y are shifted by the external base point. Z keeps
            // the value set above.
            if (ExternalID > 0)
            {
                point.X += ExternalBasePoint.X;
                point.Y += ExternalBasePoint.Y;

            }
            return point.ToCEQString();
        }

        #endregion
        #region IsCEQJunction

        /// <summary>
        /// システムエネルギー連携で接続点を出力するかを判定する。
        /// </summary>
        /// <returns>判定結果（true＝システムエネルギー連携で接続点を出力する）</returns>
        public virtual bool IsCEQJunction()
        {
            // Default: no junction point is exported for this entity.
            return false;
        }

        #endregion
        #region GetCEQNodes
        /// <summary>
        /// システムエネルギー連携のIfcのベースノードインスタンスを取得する。
        /// </summary>
        /// <param name="node">ベースとなるノード</param>
        /// <param name="isParent">親を取るか</param>
        /// <param name="nodeBefore">CEQExport時の前ノード</param>
        /// <param name="reverse">CEQExportで出力数量情報FlgがTrueになる</param>
        /// <returns>ベースノードインスタンスの配列</returns>
        public virtual ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
        {
            // Default: no nodes, and reverse is left unchanged.
            return null;
        }
        #endregion
        #region GetCEQExportChains

        /// <summary>
        /// 配管連結、ダクト連結、ケーブル連結のシステムエネルギー連携用出力クラス配列を取得する。
        /// </summary>
        /// <param name="ceqFile">ファイルエクスポートクラス</param>
        /// <returns>配管連結、ダクト連結、ケーブル連結のシステムエネルギー連携用出力クラス配列</returns>
        public CEQExportChain[] GetCEQExportChains(CEQExportFile ceqFile)
        {
            // The array has five slots and only indexes 1 to 4 are filled, matching chained item
            // numbers; slot 0 stays null. Items with an extended chained-item number are passed on
            // as null, so their slot gets whatever GetCEQExportChain returns for null.
            CEQExportChain[] chains = new CEQExportChain[5];

            for (int no = 1; no <= 4; no++)
            {
                ChainedItem item = items[(short)no];
                if (item != null)
                {
                    if (IsExtendChainedItemNo(item.No))
                    {
                        item = null;
                    }
                }
                chains[no] = GetCEQExportChain(ceqFile, item);
            }
            return chains;
        }

        /// <summary>
        /// 配管連結、ダクト連結、ケーブル連結のシステムエネルギー連携用出力クラス配列を取得する。
        /// </summary>
        /// <param name="ceqFile">ファイルエクスポートクラス</param>
        /// <returns>配管連結、ダクト連結、ケーブル連結のシステムエネルギー連携用出力クラス配列</returns>
        public CEQExportChain[] GetCEQExportMachineChains(CEQExportFile ceqFile)
        {
            // Unlike the fixed-slot variant, this walks all chained items, skips extended numbers
            // and drops null results. The array is therefore compact, and its indexes do not
            // follow item numbers.
            List<CEQExportChain> list = new List<CEQExportChain>();

            if (ChainedItems != null && ChainedItems.Count > 0)
            {

                foreach (ChainedItem item in ChainedItems.Values)
                {
                    if (IsExtendChainedItemNo(item.No))
                    {
                        continue;
                    }
                    CEQExportChain chain = GetCEQExportChain(ceqFile, item);
                    if (chain != null)
                    {
                        list.Add(chain);
                    }
                }
            }

            return list.ToArray();
        }

        #endregion
        #region GetCEQNodeInChains
        /// <summary>
        ///  配管連結、ダクト連結、ケーブル連結のシステムエネルギー連携用出力クラス配列を取得する。
        /// </summary>
        /// <returns>配管連結、ダクト連結、ケーブル連結のシステムエネルギー連携用出力クラス配列</returns>
        public CEQExportChain[] GetCEQNodeChains()
        {
            // Slots 1 to 4 each get a chain object even when the item is missing. Only present
            // items get a port node, looked up by their item number.
            CEQExportChain[] chains = new CEQExportChain[5];

            for (int no = 1; no <= 4; no++)
            {
                ChainedItem item = items[(short)no];
                CEQExportChain chain = new CEQExportChain();
                chain.Item = item;

                if (item != null)
                {
                    chain.Node = GetCEQPortNode((int)item.No);
                }
                chains[no] = chain;
            }

            return chains;
        }
        #endregion
        /// <summary>
        /// システムエネルギー連携用の用途コードを取得する。
        /// </summary>
        /// <param name="ceqFile">出力設定</param>
        /// <returns>システムエネルギー連携用の用途コード</returns>
        public string GetCEQPurposeCode(CEQExportFile ceqFile)
        {
            // When the entity has no purpose of its own, the purpose of its layer is used.
            Purpose purpose = GetPurpose();
            if (purpose == null)
            {
                Layer layer = FindLayer(LayerID);
                if (layer != null)
                {
                    purpose = FindEntity(layer.PurposeID) as Purpose;
                }
            }

            string purposeCode = "";
            if (purpose != null)
            {
                // A duct whose purpose is not of the duct kind gets code "0" at once, regardless
                // of file version.
                if (this.IsDuct())
                {
                    string ductName = "ダクト";
                    if (purpose.Kind != ductName)
                    {
                        //ダクト以外で、ダクト用途
                        purposeCode = "0";
                        return purposeCode;
                    }
                }
                // File versions up to 4 use the numeric version 4 code as text. Later versions use
                // the version 5 code string.
                if (ceqFile.FileVersion <= 4)
                {
                    purposeCode = purpose.BeBridgeCode4.ToString();
                }
                else
                {
                    purposeCode = purpose.BeBridgeCode5;
                }
            }
            else
            {
                // Without any purpose, the default comes from the entity's category, with
                // sprinkler pipes checked before general pipes. An entity in none of these
                // categories gets an empty string.
                if (this.IsPipe_Sprinkler())
                {
                    //配管・スプリンクラー、連結管・スプリンクラー
                    purposeCode = CEQPurposeList.GetSprinklerDefaultCode(ceqFile.FileVersion);
                }
                else if (this.IsPipe())
                {
                    purposeCode = CEQPurposeList.GetPipeDefaultCode(ceqFile.FileVersion);
                }
                else if (this.IsDuct())
                {
                    purposeCode = CEQPurposeList.GetDuctDefaultCode(ceqFile.FileVersion);
                }
                else if (this.IsElectric())
                {
                    //電気配線、電気配線・水平可
                    purposeCode = CEQPurposeList.GetElectricDefaultCode(ceqFile.FileVersion);
                }
            }

            return purposeCode;
        }

        /// <summary>
        /// システムエネルギー連携用の用途コード配列を取得する。
        /// </summary>
        /// <param name="ceqFile">出力設定</param>
        /// <returns>システムエネルギー連携用の用途コード配列</returns>
        public string[] GetCEQBeCode(CEQExportFile ceqFile)
        {
            string code = null;
            // A code registered in the export file for this PartsID takes precedence. Only when
            // there is none are properties read, and from file version 5 on a non-empty version 5
            // property replaces the older one.
            if (!ceqFile.TryGetBeBridgeCode(PartsID, ref code))
            {
                code = GetPropertyValue("BE-Bridge出力コード");

                if (ceqFile.FileVersion >= 5d)
                {
                    string code5 = GetPropertyValue("BE-Bridge出力コード5");
                    if (!string.IsNullOrEmpty(code5))
                    {
                        code = code5;
                    }
                }
            }

            // Appending two separators guarantees at least three elements after the split, which
            // the B17 rule indexes. For example, "B17-03-05" becomes five elements with the last
            // two empty. A null code becomes "--" under C# string concatenation and splits into
            // three empty strings.
            code += "--";
            string[] vals = code.Split(new char[] { '-' });

            //IFCPsetバージョンが「2.1」未満で、グループIDが「B17」の場合は、階において「一般」「オーバーヘッド」のみ出力対象とする。
            #region グループIDが「B17」の場合は、階において「一般」「オーバーヘッド」のみ出力対象とする。
            if (ceqFile.IFCPsetVersion < 2.1)
            {
                if (vals[0] == "B17")
                {
                    // Both the second and third elements are reset, which is safe because the
                    // padding above always provides them.
                    vals[1] = "00";
                    vals[2] = "00";
                }
            }
            #endregion

            return vals;
        }

        /// <summary>
        /// システムエネルギー連携用の材質コードを取得する。
        /// </summary>
        /// <param name="ceqFile">出力設定</param>
        /// <returns>システムエネルギー連携用の材質コード</returns>
        public string GetCEQMaterialCode(CEQExportFile ceqFile)
        {
            // From file version 5 on, the version 5 material property is used instead whenever it
            // is not empty.
            string code = GetPropertyValue("BE-Bridge材質コード");

            if (ceqFile.FileVersion >= 5d)
            {
                string code5 = GetPropertyValue("BE-Bridge材質コード5");
                if (!string.IsNullOrEmpty(code5))
                {
                    code = code5;
                }
            }

            return code;
        }

        /// <summary>
        /// システムエネルギー連携用の単線複線属性を取得する。
        /// </summary>
        /// <param name="fileVersion">出力設定</param>
        /// <returns>システムエネルギー連携用の単線複線属性</returns>
        public string GetCEQSingleCode(double fileVersion, uint viewportID)
        {
            // Before file version 5 the attribute is always "0". From version 5 on it is "1" for
            // entities drawn single-line in the given viewport.
            if (fileVersion >= 5d)
            {
                if (IsSingle(viewportID))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            return "0";
        }

        /// <summary>
        /// システムエネルギー連携用の工事分類コードを取得する。
        /// </summary>
        /// <returns>システムエネルギー連携用の工事分類コード</returns>
        public string GetCEQELWorkCode()
        {
            // The result is "A0" unless the entity's own purpose has a non-empty version 5 code.
            // Unlike GetCEQPurposeCode, layer purposes are not consulted here.
            string rtCode = "A0";

            Purpose purpose = GetPurpose();
            if (purpose != null)
            {
                if (!string.IsNullOrEmpty(purpose.BeBridgeCode5))
                {
                    rtCode = purpose.BeBridgeCode5;
                }
            }
            return rtCode;
        }

        /// <summary>
        /// 見積でStemコードが必要なときに、STEMコードを取得する。
        /// </summary>
        /// <returns>見積用STEMコード</returns>
        public virtual string GetStemCode()
        {
            string stemCode = "";

            // The parts item's category code is first normalized through StemTable.
            PartsItem part = GetPartsItem();
            if (part != null)
            {
                stemCode = part.StemCategoryCode;
                stemCode = StemTable.GetDivideCategoryCode(stemCode);
            }

            if (string.IsNullOrEmpty(stemCode))
            {
                // Fallback when the parts code is empty: the entity type's registered stem code
                // becomes the default for the "Stemコード" property lookup. A fixed code is used only
                // when both are empty.
                EntityInfo entInfo = Application.EntityInfos[EntityType];
                if (entInfo != null)
                {
                    stemCode = entInfo.StemCode;
                }
                stemCode = GetPropertyValue("Stemコード", stemCode);
                if (string.IsNullOrEmpty(stemCode))
                {
                    stemCode = "50-90-800-0000-000";
                }
            }
            return stemCode;
        }

        /// <summary>
        /// 見積でStemコード（-で区切り無し）が必要なときに、STEMコードを取得する。
        /// </summary>
        /// <returns>見積用STEMコード</returns>
        public string GetStemCodeNoDivide()
        {
            string stemCode = GetStemCode();
            if (string.IsNullOrEmpty(stemCode))
            {
                return "";
            }
            else
            {
                // Every hyphen is removed, e.g. "12-34-5" becomes "12345".
                return stemCode.Replace("-", "");
            }
        }

        /// <summary>
        /// ステムコードが DRADAVAN の分岐コントローラの分類か（分類の名称のどれかが「分岐コントローラ」を含むか）
        /// </summary>
        public bool IsDradaVanSplitCotrollerStemCode()
        {
            string field = null;
            string large = null;
            string middle = null;
            string small = null;
            string detail = null;
            // The undivided code is looked up, and a code the stem table does not know gives
            // false.
            if (!Application.StemTable.GetCategoryNameWithCode(this.GetStemCodeNoDivide(), ref field, ref large, ref middle, ref small, ref detail))
            {
                return false;
            }
            // Only the large, middle, small and detail names are searched. The field name is not.
            foreach (string name in new string[] { large, middle, small, detail })
            {
                if (!string.IsNullOrEmpty(name) && name.Contains("分岐コントローラ"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// システムエネルギー連携用のBE BRIDGE分類コードを配列で取得する。
        /// </summary>
        /// <returns>システムエネルギー連携用のBE BRIDGE分類コードの配列</returns>
        public override string[] GetCEQNoBECode()
        {
            string ceqCodeNo = null;
            string[] array;
            // A non-empty CEQ code number on the container node takes precedence when it splits
            // into an array. Otherwise the base class result is returned.
            ContainerNode node = GetContainerNode();
            if (node != null)
            {
                ceqCodeNo = node.CEQCodeNo;
            }

            if (!string.IsNullOrEmpty(ceqCodeNo))
            {
                array = SplitCEQCodeNo(ceqCodeNo);
                if (array != null)
                {
                    return array;
                }
            }

            return base.GetCEQNoBECode();
        }
    }
}
