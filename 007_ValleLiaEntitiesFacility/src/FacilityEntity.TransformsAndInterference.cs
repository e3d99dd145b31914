/*
 * Moves, rotates, scales and reverses a facility entity and its attached geometry, picks which
 * entities move with it inside its container, and supplies data for interference checks. Each
 * transform first calls Backup, then works about arg.BasePoint: it shifts by the negated pivot,
 * transforms, and shifts back, for the alignment info, hide areas, purpose mark points and private
 * cover list. GetContainerMoveEntities decides the set of entities that travel together, and
 * ContainerMove moves that set and then the container. GetInterferenceItem collects the 3D
 * primitives and asks GetClearanceBoxes for one box per clearance. IsSkipInterferenceWith and
 * IsSkipInterferenceClearanceWith decide which pairs the check ignores.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using ValleLia;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse,
                                            IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete,
                                            IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport,
                                            IElBoard, ISymbolSubscript, ISharedViewport
    {
        #region Method
        #region Graphic
        /// <summary>
        /// 回転
        /// </summary>
        public virtual void Rotate(RotateArg arg)
        {
            // The backup is taken before any field changes, so it holds the state from before the
            // rotation.
            this.Backup();

            // Holds copies of chained items that extend to a neighbor outside the rotated
            // selection. The copies are taken here, before the alignment turns, and written back
            // after it.
            ChainedItems extendItems = new ChainedItems();
            ChainedItem designSymbolItem;

            //延長線を含めた接続情報を格納する。
            //Containerが存在しない場合･NodeがRouteでない場合は作成しない。
            if (arg.Entities != null)
            {
                // Copies are gathered only when a container node exists and this entity has at
                // least one chained item.
                ContainerNode containerNode = this.GetContainerNode();
                if (containerNode != null && this.ChainedItems != null && this.ChainedItems.Count > 0)
                {
                    foreach (ChainedItem item in this.ChainedItems.Values)
                    {
                        // Only items that count as extending are kept; IsExtend is given the
                        // design-symbol state of this entity.
                        if (item.IsExtend(this.IsDesignSymbol()) == false)
                        { continue; }

                        // Items already connected at their end are not copied.
                        if (item.ConnectEnd == true)
                        { continue; }

                        // Finds the container node on the port side of this item's number; an item
                        // with no such node is skipped.
                        ContainerNode node = containerNode.GetNodeOfPortNoSide(item.No);
                        if (node == null)
                        { continue; }

                        // A neighbor that is itself in the rotated selection turns with it, so its
                        // connection item needs no copy.
                        if (arg.Entities != null && arg.Entities.Contains(node.ID) == true)
                        { continue; }

                        // When arg.RotateDesignSymbolChainedItem is set and IsInpreMachine is
                        // false, the item is left to rotate normally.
                        if ((!IsInpreMachine() && arg.RotateDesignSymbolChainedItem))
                        { continue; }

                        // The copy keeps the item's values from before the rotation; the original
                        // in ChainedItems is not changed by this loop.
                        designSymbolItem = new ChainedItem();
                        designSymbolItem.Copy(item);
                        extendItems.Add(designSymbolItem);
                    }
                }
            }

            {
                // Puts BasePoint in coordinates relative to the pivot. Example: base (10,5,0) with
                // pivot (4,1,0) gives (6,4,0).
                Point ofsPoint = this.BasePoint - arg.BasePoint;
                this.BasePoint = ofsPoint;

                PartsAlignmentInfo align = this.PartsAlignmentInfo;
                // Normal, Vector and Point are all multiplied by the matrix, so they turn about
                // the origin, which is the pivot in the shifted frame.
                align.Normal *= arg.RotateMatrix;
                align.Vector *= arg.RotateMatrix;
                align.Point *= arg.RotateMatrix;
                this.PartsAlignmentInfo = align;

                // Adds the pivot back, so BasePoint returns to drawing coordinates once the
                // alignment has been set.
                Point ofePoint = this.BasePoint + arg.BasePoint;
                this.BasePoint = ofePoint;
            }

            // Hands the copies taken before the rotation to items.Update, after the alignment has
            // already turned.
            if (extendItems.Count > 0)
            {
                foreach (ChainedItem item in extendItems.Values)
                {
                    items.Update(item);
                }
            }

            // Each hide area is moved by the negated pivot, rotated and moved back, so it turns
            // about arg.BasePoint and not the origin. If the moves were left out, it would swing
            // about the drawing origin.
            if (this.HideAreas != null)
            {
                foreach (HideAreaList hideArea in this.HideAreas.Values)
                {
                    Point ofpPoint = -arg.BasePoint;

                    hideArea.Move(ofpPoint);
                    hideArea.Rotate(arg.RotateMatrix);
                    hideArea.Move(arg.BasePoint);
                }
            }

            // Purpose mark points use the same move, rotate, move-back order, so they stay in
            // place relative to the entity.
            if (this.PurposeMarkPoints != null)
            {
                foreach (PointArray purposeMarkPoint in this.PurposeMarkPoints.Values)
                {
                    Point ofpPoint = -arg.BasePoint;

                    purposeMarkPoint.Move(ofpPoint);
                    purposeMarkPoint.Rotate(arg.RotateMatrix);
                    purposeMarkPoint.Move(arg.BasePoint);
                }
            }

            // The private cover list is one object, so it is shifted, rotated and shifted back
            // once and not per item.
            if (this.PrivateCoverList != null)
            {
                Point ofpPoint = -arg.BasePoint;

                this.PrivateCoverList.Move(ofpPoint);
                this.PrivateCoverList.Rotate(arg.RotateMatrix);
                this.PrivateCoverList.Move(arg.BasePoint);
            }

            // For a blink-partition entity, each linked BlinkPartitionText is checked in turn. A
            // text in the rotated selection is skipped, since it rotates itself.
            if (this.IsBlinkPartitionEntity() == true
                && this != null)
            {
                var selfLinkList = this.GetLinkedList();
                if (selfLinkList != null && selfLinkList.Count > 0)
                {
                    for (int i = 0; i < selfLinkList.Count; i++)
                    {
                        if (arg.Entities != null && arg.Entities.Contains(selfLinkList[i]))
                        {
                            continue;
                        }

                        var dbText = this.FindEntity(selfLinkList[i]) as BlinkPartitionText;
                        if (dbText != null && !dbText.TextPositionLocked && dbText.ColumnDisplay)
                        {
                            double offsetAngle = arg.RotateAngle;
                            dbText.OffsetAngle = dbText.OffsetAngle + offsetAngle;
                        }
                    }
                }
            }
            // GC.KeepAlive keeps this instance reachable until the method has finished.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 拡大縮小
        /// </summary>
        public virtual void Scale(ScaleArg arg)
        {
            // The backup is taken before the scale, just as in Rotate.
            this.Backup();

            {
                // Only align.Point is scaled. Normal and Vector are left untouched, so the
                // orientation stays the same while the position moves away from or toward the
                // pivot.
                Point ofsPoint = this.BasePoint - arg.BasePoint;
                this.BasePoint = ofsPoint;

                PartsAlignmentInfo align = this.PartsAlignmentInfo;
                align.Point *= arg.Scale;
                this.PartsAlignmentInfo = align;

                Point ofePoint = this.BasePoint + arg.BasePoint;
                this.BasePoint = ofePoint;
            }

            // Each hide area is scaled about the pivot. Example: a point 2 units from
            // arg.BasePoint, with Scale 3, ends 6 units from it in the same direction.
            if (this.HideAreas != null)
            {
                foreach (HideAreaList hideArea in this.HideAreas.Values)
                {
                    Point ofpPoint = -arg.BasePoint;

                    hideArea.Move(ofpPoint);
                    hideArea.Scale(arg.Scale);
                    hideArea.Move(arg.BasePoint);
                }
            }

            // Purpose mark points are scaled about the same pivot, so they keep their place
            // relative to the alignment point.
            if (this.PurposeMarkPoints != null)
            {
                foreach (PointArray purposeMarkPoint in this.PurposeMarkPoints.Values)
                {
                    Point ofpPoint = -arg.BasePoint;

                    purposeMarkPoint.Move(ofpPoint);
                    purposeMarkPoint.Scale(arg.Scale);
                    purposeMarkPoint.Move(arg.BasePoint);
                }
            }

            // The cover list follows the same shift, scale, shift-back order as the other attached
            // geometry.
            if(this.PrivateCoverList != null)
            {
                Point ofpPoint = -arg.BasePoint;
                double scale = arg.Scale;

                this.PrivateCoverList.Move(ofpPoint);
                this.PrivateCoverList.Scale(scale);
                this.PrivateCoverList.Move(arg.BasePoint);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 反転
        /// </summary>
        public virtual void Reverse(ReverseArg arg)
        {
            // The backup is taken before the reverse, just as in Rotate and Scale.
            this.Backup();

            {
                Point ofsPoint = this.BasePoint - arg.BasePoint;
                this.BasePoint = ofsPoint;

                PartsAlignmentInfo align = this.PartsAlignmentInfo;
                // Only the alignment point is reversed by the axis flags; Normal and Vector are
                // not passed to Reverse here.
                align.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                this.PartsAlignmentInfo = align;

                Point ofePoint = this.BasePoint + arg.BasePoint;
                this.BasePoint = ofePoint;
            }

            // Hide areas are reversed in the pivot-relative frame, so the reverse happens across
            // arg.BasePoint and not across the origin.
            if (this.HideAreas != null)
            {
                foreach (HideAreaList hideArea in this.HideAreas.Values)
                {
                    Point ofpPoint = -arg.BasePoint;

                    hideArea.Move(ofpPoint);
                    hideArea.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                    hideArea.Move(arg.BasePoint);
                }
            }

            // Purpose mark points get the same move, reverse, move-back order with the same three
            // axis flags.
            if (this.PurposeMarkPoints != null)
            {
                foreach (PointArray purposeMarkPoint in this.PurposeMarkPoints.Values)
                {
                    Point ofpPoint = -arg.BasePoint;

                    purposeMarkPoint.Move(ofpPoint);
                    purposeMarkPoint.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                    purposeMarkPoint.Move(arg.BasePoint);
                }
            }

            // The flags are copied to locals and passed to the cover list's Reverse between the
            // two moves.
            if(this.PrivateCoverList != null)
            {
                Point ofpPoint = -arg.BasePoint;
                bool reverseX = arg.ReverseX;
                bool reverseY = arg.ReverseY;
                bool reverseZ = arg.ReverseZ;

                this.PrivateCoverList.Move(ofpPoint);
                this.PrivateCoverList.Reverse(reverseX, reverseY, reverseZ);
                this.PrivateCoverList.Move(arg.BasePoint);
            }

            GC.KeepAlive(this);
        }


        /// <summary>
        /// コンテナ移動対象物を取得する
        /// </summary>
        public virtual DbEntities GetContainerMoveEntities(MoveArg arg, Viewport viewport, DbEntities findSleeveEntities)
        {
            // If the container cannot be found, this stays empty and is returned empty; even this
            // entity is not added.
            DbEntities findEntities = new DbEntities();

            Container container = this.FindEntity(this.containerID) as Container;
            if (container != null)
            {
                ContainerNode node = container.GetNode(this.ID);
                DbEntity startEntity = this;

                //移動ベクトルルートに垂直な場合
                if (node != null && !node.Movement.IsRoute())
                {
                    for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
                    {
                        var rNode = node.GetRouteNode(i);
                        if (rNode != null && rNode.Movement.Vector.IsVertical(arg.MoveVector.UnitVector()) && rNode.ID != 0)
                        {
                            node = rNode;
                            startEntity = this.FindEntity(rNode.ID);
                            break;
                        }
                    }
                }

                // This entity is always in the result once a container is found, whichever start
                // entity was chosen.
                findEntities.Add(this);

                var isRoute = startEntity as FacilityEntity;
                // The route branch needs a route movement on the node and a start entity that is a
                // FacilityEntity other than a neck; every other case takes the together-entities
                // path below.
                if (node != null && node.Movement.IsRoute() && startEntity != null && isRoute != null && isRoute.IsNeck() == false)
                {
                    // When the start moved to a neighbor route node, entities that the container
                    // ties to this one are added first.
                    if (node.ID != this.ID)
                    {
                        DbEntities anotherTeEntities = container.GetTogetherEntity(findEntities);
                        findEntities.Add(anotherTeEntities);
                    }

                    Point moveUnitVector = arg.MoveVector.UnitVector();
                    Point unitVector = node.Movement.Vector;

                    // A route parallel to the move just slides along its own line, so only the
                    // start entity is added.
                    if (unitVector.IsParallel(moveUnitVector))
                    {
                        findEntities.Add(startEntity);
                    }
                    else if (viewport != null)
                    {
                        List<uint> parallelMoveEntityIds = container.ParallelMove(startEntity, viewport, arg.MoveVector, true, false, findEntities);
                        for (int i = 0; i < parallelMoveEntityIds.Count; i++)
                        {
                            if (findEntities.Contains(parallelMoveEntityIds[i]) == false)
                            {
                                var anotherEntity = this.FindEntity(parallelMoveEntityIds[i]);
                                if (anotherEntity != null)
                                {
                                    findEntities.Add(anotherEntity);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var childNode in node.GetStraight())
                        {
                            var te = this.FindEntity(childNode.ID);
                            if (te != null)
                            {
                                findEntities.Add(te);
                            }
                        }
                    }
                }
                else
                {
                    // A non-route start, or a neck, takes only the entities the container groups
                    // with this one.
                    DbEntities anotherTeEntities = container.GetTogetherEntity(findEntities);
                    findEntities.Add(anotherTeEntities);
                }

                // Sleeve expansion runs only when the caller passes a sleeve set and the parameter
                // is true; it defaults to false. Found sleeves are added to findSleeveEntities,
                // not to the returned set.
                if (findSleeveEntities != null && findEntities != null && findEntities.Count > 0)
                {
                    string key = "StaticSettings.Facility.IsSleeveExpand";
                    bool isSleeveExpand = Parameters.GetBoolean(key, false);

                    if (isSleeveExpand == true)
                    {
                        List<DbEntity> sleeveEntities = new List<DbEntity>();
                        // Every sleeve in the database is gathered first, so the loop below can
                        // test each route line against all of them.
                        foreach (ISleeve sle in this.Database.get_Entities(typeof(ISleeve)))
                        {
                            sleeveEntities.Add((DbEntity)sle);
                        }

                        foreach (DbEntity de in findEntities)
                        {
                            // Only route entities with a container node give a line to test. Its
                            // start and end are passed to SleeveContainsRoute.
                            if (!(de is FacilityEntity item) || !item.IsRoute()) { continue; }

                            ContainerNode node2 = item.GetContainerNode();
                            if (node2 == null) { continue; }
                            Line line = node2.Movement.GetLine();

                            for (int i = 0; i < sleeveEntities.Count; i++)
                            {
                                // A sleeve already in the output set is skipped, so each sleeve is
                                // added at most once across all routes.
                                if (findSleeveEntities.Contains(sleeveEntities[i].ID)) { continue; }

                                if (((IMoveSleeveWithRoute)sleeveEntities[i]).SleeveContainsRoute(line.S, line.E))
                                {
                                    findSleeveEntities.Add(sleeveEntities[i]);
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            // The caller gets the moving entities; sleeves come back through the
            // findSleeveEntities argument.
            return findEntities;
        }

        /// <summary>
        /// 機器構成から呼ばれた際、ContainerModeを考慮して移動を行う。
        /// </summary>
        public virtual void ContainerMove(MoveArg arg, DbEntities moveEntities)
        {
            // An entity outside any container just moves itself, and moveEntities is not used.
            if (!(this.FindEntity(this.containerID) is Container container))
            {
                this.Move(arg);
            }
            else if (moveEntities.Count > 0)
            {
                // When the selection is part of a module, the method returns without moving
                // anything.
                if (Container.IsSelectedPartOfModule(moveEntities))
                {
                    GC.KeepAlive(this);
                    return;
                }

                // The facility entities in the set move first, and then the container moves with
                // the same vector. Non-facility entries are not moved here but are still passed to
                // MoveContainer.
                foreach (DbEntity moveEntity in moveEntities.Values)
                {
                    FacilityEntity entityBase = moveEntity as FacilityEntity;
                    if (entityBase != null)
                    {
                        entityBase.Move(arg);
                    }
                }
                container.MoveContainer(moveEntities, arg.MoveVector, false);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 干渉チェック用の図形要素リストを返す
        /// </summary>
        /// <param name="clearances">クリアランスリスト</param>
        public override InterferenceItem GetInterferenceItem(double[] clearances, bool insulation, bool resistCover)
        {
            InterferenceItem interferenceItem = null;

            // Primitives are taken through an interference drawing surface and not a display one.
            InterferenceDrawingSurface drawingSurface = new InterferenceDrawingSurface();
            Primitives.Primitives primitives = this.GetPrimitives(drawingSurface);
            if (primitives != null)
            {
                // The insulation revision is used only when it is asked for and the thickness is
                // positive; otherwise the normal revision runs. Its container node output is not
                // used afterwards.
                if (insulation && this.InsulationThickness > 0.0)
                {
                    primitives = this.ReviseInsulationPrimitives(primitives, drawingSurface);
                }
                else
                {
                    ContainerNode containerNode = null;
                    primitives = this.ReviseNormalPrimitives(primitives, drawingSurface, ref containerNode);
                }

                if (primitives != null)
                {
                    PrimitiveList copyPrimitives = new PrimitiveList();
                    foreach (var primitive in primitives.Values)
                    {
                        // 2D primitives are dropped, so only 3D solids take part in the check.
                        if (primitive.Is2D) { continue; }
                        copyPrimitives.Add(primitive);
                    }

                    // Null is returned when there are no primitives, the revision gives null, or
                    // no 3D primitive remains.
                    if (copyPrimitives.Count > 0)
                    {
                        Dictionary<double, Box> clearanceBoxes = this.GetClearanceBoxes(copyPrimitives, clearances);
                        interferenceItem = new InterferenceItem(this, copyPrimitives, clearanceBoxes);
                    }
                }
            }

            return interferenceItem;
        }

        /// <summary>
        /// Returns one box per clearance value, keyed by that value. It returns null when the
        /// primitives are null or empty, or when the clearances are null or empty. A repeated
        /// clearance value makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public virtual Dictionary<double, Box> GetClearanceBoxes(PrimitiveList primitives, double[] clearances)
        {
            if (primitives != null && primitives.Count != 0 && clearances != null)
            {
                int num = clearances.Length;
                if (0 != num)
                {
                    Dictionary<double, Box> clearanceBoxes = new Dictionary<double, Box>(num);
                    Point normal = this.GetInterferenceNormal();
                    Point vector = this.GetInterferenceVector();
                    // The outer box uses the interference normal and vector. It is centered on the
                    // first primitive's box and then grown by each box, so it encloses all of them
                    // in that frame.
                    Box outsideBox = default(Box);
                    outsideBox.Normal = normal;
                    outsideBox.Vector = vector;

                    for (int i = 0; i < primitives.Count; i++)
                    {
                        Box box = primitives[i].GetBoundingBox(normal, vector);
                        if (i == 0)
                        {
                            outsideBox.Center = box.Center;
                        }
                        outsideBox.ExpandArea(box);
                    }

                    // Routes get no growth along the first Inflate axis, and other entities get
                    // twice the clearance there.
                    double heightRatio;
                    if (this.IsRoute())
                    {
                        heightRatio = 0;
                    }
                    else
                    {
                        heightRatio = 2;
                    }

                    for (int i = 0; i < clearances.Length; i++)
                    {
                        Box clearBox = outsideBox;

                        // Example: clearance 50 gives height 100. A non-route box is inflated by
                        // (100,100,100) and a route box by (0,100,100).
                        double clear = clearances[i];
                        double height = clear * 2;
                        clearBox.Inflate(clear*heightRatio, height, height);
                        // The inflated box is then moved against its normal by the clearance. With
                        // clearance 50 it moves 50 units opposite to Normal.
                        Point ofsOffsetVector = -clearBox.Normal * (double)clearances[i];
                        clearBox.Move(ofsOffsetVector);

                        clearanceBoxes.Add(clearances[i], clearBox);
                    }

                    GC.KeepAlive(this);
                    return clearanceBoxes;
                }
                return null;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 確認対象外かどうか
        /// </summary>
        public override bool IsSkipInterferenceWith(Entity entity)
        {
            // Entities with different ExternalID values are never skipped.
            if (this.ExternalID != entity.ExternalID)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The maintenance-space rule is checked before any container test, so it applies even
            // across containers.
            if (this.IsSkipInterferenceForMaintenanceSpace(entity))
            {
                return true;
            }

            // First this is treated as the route and the other as the maintenance space. The
            // reverse roles are tried only when the other entity is a FacilityEntity.
            if (IsSkipInterferenceWith_RouteToMaintainanceSpace(this, entity))
            { 
                return true; 
            }

            if (!(entity is FacilityEntity other))
            {
                return false;
            }

            if (IsSkipInterferenceWith_RouteToMaintainanceSpace(other, this))
            {
                return true;
            }

            Container container = null;
            ContainerNode node;
            ContainerNode anotherNode;

            // The rules below need both entities in the same nonzero container with non-empty
            // PartsIDs; any other case returns false.
            if (this.ContainerID != 0u && other.ContainerID != 0u && this.ContainerID == other.ContainerID)
            {
                if (!this.PartsID.IsEmpty() && !((FacilityEntity)other).PartsID.IsEmpty())
                {
                    node = this.GetContainerNode(ref container);
                    anotherNode = other.GetContainerNode(ref container);

                    if (container != null && node != null && anotherNode != null)
                    {
                        // A pipe gauge and a non-gauge piece are skipped when the non-gauge piece
                        // is on the gauge's HL straight run. This is checked from whichever side
                        // is the gauge.
                        if (this.IsPipe_Gauge() && other.IsPipe_Gauge() == false)
                        {
                            if (this.GetHLStraightNodeIDs(node).Contains(other.ID))
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                        }
                        else if (this.IsPipe_Gauge() == false && other.IsPipe_Gauge())
                        {
                            if (other.GetHLStraightNodeIDs(anotherNode).Contains(base.ID))
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                        }

                        // Two bends or bend routes are skipped when the other is among this
                        // entity's bend route IDs.
                        if (this.IsPipeBend() || this.IsPipeBendRoute())
                        {
                            if (other.IsPipeBend() || other.IsPipeBendRoute())
                            {
                                if (this.GetBendRouteIDs().Contains(other.ID))
                                {
                                    GC.KeepAlive(this);
                                    return true;
                                }
                            }
                        }

                        // Nodes that are next to each other in display order are skipped.
                        if (container.GetNextDisplayedNodes(node, false).Contains(anotherNode))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }

                        // Two pieces are also skipped when they share a displayed neighbor that is
                        // neither a route nor a box node, for example two routes meeting at the
                        // same fitting.
                        var myDispNodeList = container.GetNextDisplayedNodes(node, true);
                        var anotherDispNodeList = container.GetNextDisplayedNodes(anotherNode, true);

                        foreach (ContainerNode dispNode in myDispNodeList)
                        {
                            if (dispNode.IsRoute())
                            {
                                continue;
                            }

                            if (dispNode.IsBoxNode())
                            {
                                continue;
                            }

                            if (anotherDispNodeList.Contains(dispNode))
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                        }


                        // Finally the route-to-machine rule is tried in both directions.
                        if (IsSkipInterferenceWith_RouteToMachineConnect(this, other) ||
                            IsSkipInterferenceWith_RouteToMachineConnect(other, this))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }

            return false;
        }

        // ルートとメンテナンススペースフォームの干渉スキップ
        private bool IsSkipInterferenceWith_RouteToMaintainanceSpace(FacilityEntity routeEntity, Entity maintenanceSpaceEntity)
        {
            // Follows the named maintenance-space linkage to its machine. A missing link, or a
            // target that is not a FacilityEntity, means no skip.
            FacilityEntity machineEntity = null;

            LinkageItem machineLink = maintenanceSpaceEntity.GetLinkageItem(MaintenanceSpaceLinkageName);
            if (machineLink != null)
            {
                machineEntity = FindEntity(machineLink.ID) as FacilityEntity;
            }

            if (machineEntity == null) 
            { 
                return false; 
            }

            bool functionResult = IsSkipInterferenceWith_RouteToMachineConnect(routeEntity, machineEntity);
            GC.KeepAlive(this);
            return functionResult;
        }

        // ルートと機器の干渉スキップ
        private static bool IsSkipInterferenceWith_RouteToMachineConnect(FacilityEntity routeEntity, FacilityEntity machineEntity)
        {
            // Only a Machine or a UserPart counts as the machine side; any other type gives false.
            if (!typeof(Machine).IsInstanceOfType(machineEntity) && !typeof(UserPart).IsInstanceOfType(machineEntity))
            {
                return false;
            }

            // The route and the machine must share a nonzero container, and both nodes must exist.
            if (routeEntity.ContainerID != 0u && machineEntity.ContainerID != 0u && routeEntity.ContainerID == machineEntity.ContainerID)
            {
                ContainerNode routeNode = routeEntity.GetContainerNode();
                ContainerNode machineNode = machineEntity.GetContainerNode();
                if (routeNode != null && machineNode != null)
                {
                    // A route node that is a junction never counts as connected to the machine.
                    if (routeNode.IsJunction()) 
                    { 
                        return false; 
                    }

                    bool linkOK = true;
                    // A null path between the two nodes gives false.
                    List<ContainerNode> betweenNodes = routeNode.GetBetweenNodes(machineNode);
                    if (betweenNodes == null) 
                    { 
                        return false; 
                    }

                    // Every node between them, other than the two ends and S- or C-shaped nodes,
                    // breaks the link. Example: route, S shape, machine gives true; any other node
                    // in between gives false.
                    foreach (ContainerNode between in betweenNodes)
                    {
                        if (between.ID == routeNode.ID || between.ID == machineNode.ID || between.IsShapeS() || between.IsShapeC()) { continue; }
                        linkOK = false;
                        break;
                    }
                    return linkOK;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// クリアランスの確認対象外かどうか
        /// </summary>
        public override bool IsSkipInterferenceClearanceWith(Entity entity)
        {
            // Only facility entities with the same ExternalID can skip the clearance check.
            if (!(entity is FacilityEntity anotherEntity))
            {
                return false;
            }

            if (this.ExternalID != entity.ExternalID)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Within the same nonzero container, the clearance is skipped only when both have
            // purpose enabled and share the same PurposeID.
            if (this.ContainerID != 0u && anotherEntity.ContainerID != 0u && this.ContainerID == anotherEntity.ContainerID)
            {
                if (this.EnablePropertyPurpose && anotherEntity.EnablePropertyPurpose && this.PurposeID == anotherEntity.PurposeID)
                {
                    GC.KeepAlive(this);
                    return true;
                }

                return false;
            }
            GC.KeepAlive(this);
            return false;
        }
        #endregion

        #region RouteInfomation
        public virtual Point GetRouteInfomationBasePoint(bool connectCenter)
        {
            // Without connectCenter the base point is returned as it is.
            if (connectCenter)
            {
                // Both connection items 1 and 2 are needed; if either is null the base point is
                // used.
                if (this.items[1] != null && this.items[2] != null)
                {
                    // When the two vectors are not parallel, a duct averages the midpoint of the
                    // two connection points with item 1's center point. Example: points (0,0,0)
                    // and (10,10,0) with center (10,0,0) give (7.5,2.5,0). Other kinds return
                    // BasePoint.
                    if (this.items[2].Vector.IsParallel(this.items[1].Vector) == false)
                    {
                        if (this.IsDuct())
                        {
                            Point ofpPoint = this.items[1].CenterPoint;
                            Point centerPoint = (((this.items[1].Point + this.items[2].Point) * 0.5) + ofpPoint) * 0.5;

                            GC.KeepAlive(this);
                            return centerPoint;
                        }

                        GC.KeepAlive(this);
                        return this.BasePoint;
                    }
                    else
                    {
                        // When the vectors are parallel, the midpoint of the two points is used.
                        // Example: (0,0,0) and (100,0,0) give (50,0,0).
                        Point centerPoint = (this.items[1].Point + this.items[2].Point) * 0.5;
                        GC.KeepAlive(this);
                        return centerPoint;
                    }
                }

                GC.KeepAlive(this);
                return this.BasePoint;
            }
            return this.BasePoint;
        }

        #endregion
        #endregion

        public Point GetMedianPoint(IDrawingSurface drawingSurface, Point normal, Point vector)
        {
            // The median of the bounding box is taken in the frame given by normal and vector, so
            // the result depends on that orientation.
            Box box = this.GetBoundingBox(drawingSurface, normal, vector);
            Point medianPoint = box.Median;
            GC.KeepAlive(this);
            return medianPoint;
        }
    }
}
