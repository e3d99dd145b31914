/*
 * Answers questions about a facility entity for the drawing and routing code, and supplies the
 * values those callers need. It covers what kind of part the entity is, whether it connects
 * cleanly to its neighbours, which chained item gives its direction, and how large its single-line
 * symbol and mark should be drawn. Most instance checks start from the entity's own container node
 * (GetContainerNode) and resolve neighbour nodes back to FacilityEntity objects through FindEntity
 * or FindFacilityEntity. The static helpers choose a PartsID from a list of parts folders by
 * entity type name, or for spiral duct elbows by curvature band and duct size. Overloads taking a
 * Container or ContainerNode by ref work as a cache: a cached value is reused only when its ID
 * matches, and otherwise it is fetched again and written back for the caller's next call.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Tools.HiddenStates;
using static ValleLia.Application;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete,
        IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        /// <summary>
        /// Decides from the electric wires linked to this entity whether moving it by vector suits
        /// the wire layout. With exactly one linked wire the answer is true without any direction
        /// check, and with zero or three or more it is false. With two, the wire whose ID equals
        /// electricWireID is skipped, and the other wire decides. The move is accepted when vector
        /// is parallel in XY to that wire's edge vector at the end attached to this entity.
        /// </summary>
        public Boolean IsSituationMoveWithWire(UInt32 electricWireID, Point vector)
        {
            var wires = new List<ElectricWire>();
            // Linked entities that are not ElectricWire are ignored, so only wires count toward
            // the one-or-two rule below.
            var linkedlist = GetLinkedList();
            if(linkedlist != null)
            {
                foreach (var linkedid in linkedlist)
                {
                    var wire = FindEntity(linkedid) as ElectricWire;
                    if(wire != null)
                    {
                        wires.Add(wire);
                    }
                }
            }
            if (wires.Count == 1)
                return true;
            if(wires.Count != 2)
                return false;

            foreach (var wire in wires)
            {
                // If electricWireID matches neither wire, both wires are examined and either one
                // can make the result true.
                if(electricWireID == wire.ID)
                    continue;
                foreach (var item in wire.GetLinkageItems())
                {
                    // Only linkage items that point back at this entity matter; they show which
                    // end of the wire is attached here.
                    if (item.ID != ID)
                        continue;

                    if (item.Name == "WireStartPoint")
                    {
                        // The true argument takes the edge vector at the wire's start; the
                        // end-point branch below passes false for the end.
                        var edgevector = wire.GetEdgeVector(true);
                        if (vector.IsParallelXY(edgevector))
                            return true;
                    }
                    else
                    {
                        if (item.Name == "WireEndPoint")
                        {
                            var edgevector = wire.GetEdgeVector(false);
                            if (vector.IsParallelXY(edgevector))
                                return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Checks are ordered: an end-of-use entity answers true before anything else, and wire
        /// symbols answer false. Otherwise automatic offset is on unless the "電気_自動オフセット" property
        /// reads exactly "False".
        /// </summary>
        public Boolean IsElectricSymbolIsAutoOffsetForElectricWire()
        {
            if (IsEndOfUse()) return true;
            if (IsElectricWireSymbol()) return false;
            if (GetPropertyValue("電気_自動オフセット") == "False")
                return false;
            return true;
        }

        public Boolean IsWedge()
        {
            ContainerNode node = null;
            return IsWedge(ref node);
        }
        /// <summary>
        /// node is a cache supplied by the caller. It is replaced with this entity's own container
        /// node when it is null or belongs to another ID, and the replacement flows back through
        /// ref. Without a container node the entity is not a wedge.
        /// </summary>
        public Boolean IsWedge(ref ContainerNode node)
        {
            if (node == null || node.ID != ID)
            {
                node = GetContainerNode();
            }
            if (node == null) return false;

            return node.IsWedgeNode() || node.IsShapeB();
        }
        /// <summary>
        /// Only a route that is not a display primitive can qualify, and only when its node's
        /// Movement is a route. It is true when the main node on the parent side or on the branch
        /// side belongs to an air volume measurement port. The parent side is checked first.
        /// routenode may be null, in which case this entity's own node is looked up.
        /// </summary>
        public Boolean IsAirVolumeMeasurementPortRoute(ContainerNode routenode)
        {
            if (!IsRoute())
                return false;
            if (IsDisplayPrimitive())
                return false;

            var node = routenode;
            if (routenode == null)
            {
                node = GetContainerNode();
                if (node == null)
                    return false;
            }
            if (node.Movement.IsRoute())
            {
                var parentnode = node.GetMainNodeOfParentSide();
                if (parentnode != null)
                {
                    var entity = FindEntity(parentnode.ID) as FacilityEntity;
                    if (entity != null)
                    {
                        if (entity.IsAirVolumeMeasurementPort())
                            return true;
                    }
                }

                var branchnode = node.GetMainNodeOfBranchSide();
                if (branchnode != null)
                {
                    var entity = FindEntity(branchnode.ID) as FacilityEntity;
                    if (entity != null)
                    {
                        if (entity.IsAirVolumeMeasurementPort())
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True only for a notch whose container node's main node belongs to a nipple entity. A
        /// missing node, a non-notch movement, or an unresolved main entity gives false.
        /// </summary>
        public Boolean IsNippleNotch()
        {
            var connectnode = GetContainerNode();
            if (connectnode != null)
            {
                if (connectnode.Movement.IsNotch())
                {
                    var entity = FindEntity(connectnode.GetMainNode().ID) as FacilityEntity;
                    if (entity == null) return false;
                    return entity.IsNipple();
                }
            }
            return false;
        }
        /// <summary>
        /// Either the exact entity type string or the aggregate group key is enough to count as a
        /// speaker.
        /// </summary>
        public Boolean IsSpeaker()
        {
            var entitytype = "Facility.Machine.Speaker";
            if (EntityType == entitytype)
                return true;

            var aggregateGroupKey = "Speaker";
            if (AggregateGroupKey == aggregateGroupKey)
                return true;

            return false;
        }
        /// <summary>
        /// An entity without a PartsID is never a dummy; otherwise the PartsID decides.
        /// </summary>
        public Boolean IsDummy()
        {
            if (this.PartsID == null) return false;
            return this.PartsID.IsDummy();
        }
        /// <summary>
        /// The base implementation reports no wedge.
        /// </summary>
        public virtual Boolean ContainsWedge()
        {
            return false;
        }
        /// <summary>
        /// GetType() comparisons match the listed classes exactly, so a subclass of Chamber, Cell,
        /// AirVolume or Diffuser is not caught by those terms. It still counts if one of the
        /// category or pipe checks holds.
        /// </summary>
        public virtual Boolean IsHiddenPurposeMachine()
        {
            return HiddenCategoryType == CategoryTypes.その他 ||
                   IsPipe_MetalFitting() ||
                   IsPolyHeader() ||
                   IsPolyHeaderParts() ||
                   IsPipe_Sprinkler() ||
                   GetType() == typeof(Chamber) ||
                   GetType() == typeof(Cell) ||
                   GetType() == typeof(AirVolume) ||
                   GetType() == typeof(Diffuser);
        }
        /// <summary>
        /// Hidden-purpose machines take one bounding box first. Otherwise any entity that is not a
        /// route or a free joint, and whose exact type is not Joint, DuctJoint or PipeBend, takes
        /// one box.
        /// </summary>
        public virtual Boolean IsCreateSingleBoundingBox()
        {
            if (IsHiddenPurposeMachine())
                return true;

            return (!IsRoute() && !IsFreeJoint() &&
                    GetType() != typeof(Joint) &&
                    GetType() != typeof(DuctJoint) &&
                    GetType() != typeof(PipeBend));
        }
        /// <summary>
        /// Compares the "分類③サブ階層" property with one fixed value; any other value, including an
        /// absent one, gives false.
        /// </summary>
        public Boolean IsFireresistantTwoWallPipe()
        {
            if (GetPropertyValue("分類③サブ階層") == "耐火二層管")
                return true;

            return false;
        }
        /// <summary>
        /// Same property as IsFireresistantTwoWallPipe, compared with a different fixed value.
        /// </summary>
        public Boolean IsFireresistantHardPolyvinylChloridePipe()
        {
            if (GetPropertyValue("分類③サブ階層") == "耐火性硬質塩化ビニル管")
                return true;

            return false;
        }
        /// <summary>
        /// Exact match against the two free-angle joint type names, one for pipe and one for duct.
        /// </summary>
        public Boolean IsFreeJoint()
        {
            return EntityTypeName == "Facility.FreeJoint.FreeAnglePipeJoint" ||
                EntityTypeName == "Facility.FreeJoint.FreeAngleDuctJoint";
        }
        /// <summary>
        /// Matches any type name ending in ".UnitChartShape", whatever its prefix; a null or empty
        /// name is false.
        /// </summary>
        public Boolean IsUnitChart()
        {
            if (!string.IsNullOrEmpty(EntityTypeName))
            {
                var endwith = ".UnitChartShape";
                if (EntityTypeName.EndsWith(endwith))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// The vector is first mapped through the surface's transform matrix, so the test concerns
        /// screen direction rather than model direction. A vector that becomes empty after XY
        /// normalisation gives false. Otherwise Point.IsParallel compares the vector with the X
        /// axis using a tolerance argument of 45.
        /// </summary>
        public Boolean IsHorizontalVector(Point vector, IDrawingSurface drawingSurface)
        {
            var point1 = vector * drawingSurface.TransformMatrix;
            var unitPoint = point1.UnitVectorXY();
            if (unitPoint.IsEmpty())
                return false;

            var xvector = Point.XVector;
            var result = Point.IsParallel(unitPoint, xvector, 45);
            return result;
        }
        /// <summary>
        /// This getter and the ones after it, down to the rack fitting elbow, fix one entity type
        /// name and delegate to GetEntityTypeNameFolderPartsID. Each returns null when no folder
        /// carries that name.
        /// </summary>
        public static Tools.PartsID GetDuctElbowFolderPartsID(List<PartsFolder> partsFolders)
        {
            return GetEntityTypeNameFolderPartsID(partsFolders, "Facility.DuctJoint.Elbow");
        }
        public static Tools.PartsID GetDuctHopperFolderPartsID(List<PartsFolder> partsFolders)
        {
            return GetEntityTypeNameFolderPartsID(partsFolders, "Facility.DuctJoint.Hopper");
        }
        public static Tools.PartsID GetCardboardDuctHopperFolderPartsID(List<PartsFolder> partsFolders)
        {
            return GetEntityTypeNameFolderPartsID(partsFolders, "Facility.DuctJoint.CardboardRectHopper");
        }
        public static Tools.PartsID GetCircleDuctHopperFolderPartsID(List<PartsFolder> partsFolders)
        {
            return GetEntityTypeNameFolderPartsID(partsFolders, "Facility.DuctJoint.CircleHopper");
        }
        public static Tools.PartsID GetDuctScurveFolderPartsID(List<PartsFolder> partsFolders)
        {
            var id = "Facility.DuctJoint.S-Curve";
            return GetEntityTypeNameFolderPartsID(partsFolders, id);
        }
        public static Tools.PartsID GetCardboardDuctScurveFolderPartsID(List<PartsFolder> partsFolders)
        {
            var id = "Facility.DuctJoint.CardboardRectS-Curve";
            return GetEntityTypeNameFolderPartsID(partsFolders, id);
        }
        public static Tools.PartsID GetDuctScurve2FolderPartsID(List<PartsFolder> partsFolders)
        {
            var id = "Facility.DuctJoint.S-Curve2";
            return GetEntityTypeNameFolderPartsID(partsFolders, id);
        }
        public static Tools.PartsID GetDuctBumpHopperFolderPartsID(List<PartsFolder> partsFolders)
        {
            var id = "Facility.DuctJoint.BumpHopper";
            return GetEntityTypeNameFolderPartsID(partsFolders, id);
        }
        public static Tools.PartsID GetDuctCubeCylinderBumpHopperFolderPartsID(List<PartsFolder> partsFolders)
        {
            var id = "Facility.DuctJoint.CubeCylinderBumpHopper";
            return GetEntityTypeNameFolderPartsID(partsFolders, id);
        }
        public static Tools.PartsID GetDuctBranchFolderPartsID(List<PartsFolder> partsFolders)
        {
            var id = "Facility.DuctJoint.Branch";
            return GetEntityTypeNameFolderPartsID(partsFolders, id);
        }
        public static Tools.PartsID GetDuctBranch2FolderPartsID(List<PartsFolder> partsFolders)
        {
            var id = "Facility.DuctJoint.Branch2";
            return GetEntityTypeNameFolderPartsID(partsFolders, id);
        }
        public static Tools.PartsID GetDuctBranch3FolderPartsID(List<PartsFolder> partsFolders)
        {
            var id = "Facility.DuctJoint.Branch3";
            return GetEntityTypeNameFolderPartsID(partsFolders, id);
        }
        public static Tools.PartsID GetDuctSeparaterFolderPartsID(List<PartsFolder> partsFolders)
        {
            var id = "Facility.DuctJoint.Separater";
            return GetEntityTypeNameFolderPartsID(partsFolders, id);
        }
        public static Tools.PartsID GetDuctSeparater3FolderPartsID(List<PartsFolder> partsFolders)
        {
            var id = "Facility.DuctJoint.Separater3";
            return GetEntityTypeNameFolderPartsID(partsFolders, id);
        }
        public static Tools.PartsID GetElRackElbowFolderPartsID(List<PartsFolder> partsFolders)
        {
            return GetEntityTypeNameFolderPartsID(partsFolders, "Facility.ElRackBend.RackElbow");
        }
        public static Tools.PartsID GetElRackFittingElbowFolderPartsID(List<PartsFolder> partsFolders)
        {
            return GetEntityTypeNameFolderPartsID(partsFolders, "Facility.ElRackBend.RackFittingElbow");
        }
        /// <summary>
        /// Spiral elbows are chosen by curvature band and duct size instead of by entity type name.
        /// </summary>
        public static Tools.PartsID GetSpiralDuctElbowFolderPartsID(List<PartsFolder> partsFolders,double ductSize, double curvature)
        {
            return GetEntityTypeNameFolderPartsIDForSpiralDuctElbow(partsFolders, ductSize, curvature);
        }
        /// <summary>
        /// Scans the folders in order and builds a PartsID from the first folder whose
        /// EntityTypeName equals entityTypeName exactly. When several folders share the name, later
        /// ones are never reached. A null or empty list, or no match, gives null.
        /// </summary>
        public static Tools.PartsID GetEntityTypeNameFolderPartsID(List<PartsFolder> partsFolders, string entityTypeName)
        {
            if (partsFolders != null && partsFolders.Count > 0)
            {
                foreach (PartsFolder folder in partsFolders)
                {
                    if (entityTypeName != folder.EntityTypeName)
                        continue;
                    var folderID = folder.FolderID;
                    return new Tools.PartsID(folder.SheetID, folderID);
                }
            }
            return null;
        }
        /// <summary>
        /// Curvature picks the "分岐タイプ" value to look for. Below 1.25 it is "L", from 1.25 up to but
        /// not including 1.75 it is "LL", and anything else is "LLL". For example, curvature 1.5
        /// gives "LL" and 2.0 gives "LLL". A NaN curvature fails both comparisons and lands on
        /// "LLL".
        /// </summary>
        public static Tools.PartsID GetEntityTypeNameFolderPartsIDForSpiralDuctElbow(List<PartsFolder> partsFolders, double ductSize, double curvature)
        {
            Tools.PartsID id = null;
            //半径ラジアンからフォルダタイプを求める
            var folderType = string.Empty;
            if (curvature < 1.25)
            {
                folderType = "L";
            }
            else if (1.25 <= curvature && curvature < 1.75)
            {
                folderType = "LL";
            }
            else
            {
                folderType = "LLL";
            }
            
            // The first folder that matches the band, has shape type "L-90" and lists an item name
            // converting to ductSize yields the PartsID. With no match the method returns the null
            // held in id.
            if (partsFolders != null && partsFolders.Count > 0)
            {
                foreach (var folder in partsFolders)
                {
                    var partfoldertype = folder.GetPropertyValue("分岐タイプ");
                    var shapetype = folder.GetPropertyValue("形状タイプ");
                    if (partfoldertype != folderType || shapetype != "L-90")
                        continue;

                    for (int i = 0; i < folder.ItemNames.Count; i++)
                    {
                        var folderdouble = StringConvert.ToDouble(folder.ItemNames[i]);
                        // Exact double equality is used: a folder item "200" matches ductSize
                        // 200.0, but a size that differs by rounding does not.
                        if(folderdouble ==  ductSize)
                        {
                            //要素チェック
                            var folderID = folder.FolderID;
                            return new Tools.PartsID(folder.SheetID, folderID);
                        }
                    }
                }
            }
            return id;
        }
        /// <summary>
        /// Looks at the two port nodes on either side of node. Both must exist with a nonzero ID
        /// and resolve to entities. A burring on either side counts as connected and sets
        /// isBurring, with port 1 checked before port 2. Otherwise the port numbers at which each
        /// neighbour meets node select the neighbours' chained items, and canBothConnect on those
        /// two items gives the answer. Every other path returns false with isBurring left false.
        /// </summary>
        public Boolean IsBothConnect(ContainerNode node, ref Boolean isBurring)
        {
            // Reset first so callers never see a stale true from an earlier call on a false
            // result.
            isBurring = false;
            var node1 = this.GetPortNode(1, node);
            var node2 = this.GetPortNode(2, node);
            if (node1 != null && node1.ID != 0 && node2 != null && node2.ID != 0)
            {
                var fEntity1 = FindFacilityEntity(node1.ID);
                var fEntity2 = FindFacilityEntity(node2.ID);
                if (fEntity1 != null && fEntity2 != null)
                {
                    if (IsRouteEdgeBurring(fEntity1, node1))
                    {
                        isBurring = true;
                        return true;
                    }
                    if (IsRouteEdgeBurring(fEntity2, node2))
                    {
                        isBurring = true;
                        return true;
                    }
                    var chainCode1 = node1.GetPortNo(node);
                    var chainCode2 = node2.GetPortNo(node);
                    // A port number of 0 means no chained item can be looked up, so the pair is
                    // treated as not connectable.
                    if (chainCode1 != 0 && chainCode2 != 0)
                    {
                        var ci1 = fEntity1.get_ChainedItem((short)chainCode1);
                        var ci2 = fEntity2.get_ChainedItem((short)chainCode2);
                        if (ci1 != null && ci2 != null)
                        {
                            return ci1.canBothConnect(ci2);
                        }
                    }
                }
            }
            return false;
        }
        public Boolean IsBothConnect(ContainerNode node)
        {
            var isBurring = false;
            return IsBothConnect(node, ref isBurring);
        }
        /// <summary>
        /// Runs the check around this entity's own container node; if that lookup gives null, the
        /// result depends on how GetPortNode handles a null node.
        /// </summary>
        public Boolean IsBothConnect()
        {
            return (IsBothConnect(GetContainerNode()));
        }
        /// <summary>
        /// Counts as burring when the neighbour's exact type is Burring. It also counts when the
        /// neighbour is a weld and the main node of node is a wedge node whose entity is exactly a
        /// Burring.
        /// </summary>
        public Boolean IsRouteEdgeBurring(FacilityEntity fEntity, ContainerNode node)
        {
            if (fEntity == null)
                return false;
            //相手側がバリの場合
            if (typeof(Burring) == fEntity.GetType())
                return true;

            if (fEntity.IsWeld() && node != null)
            {
                var pressnode = node.GetMainNode();
                if (pressnode != null)
                {
                    if (pressnode.IsWedgeNode())
                    {
                        var pressparts = FindFacilityEntity(pressnode.ID);
                        if (pressparts != null)
                        {
                            if (typeof(Burring) == pressparts.GetType())
                                return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Reads the "ルーツ位置" system value and turns it into a chained item number. It is the
        /// value's position in ChainNumbers plus one, so the first entry gives 1. "不定", an empty
        /// value, or a value not in ChainNumbers gives 0. A number is returned only when it lies
        /// from 1 to 20 and ChainedItems has that key.
        /// </summary>
        public short GetDirectionChainedItemNo()
        {
            var chainChar = get_PartsSystemData("ルーツ位置");
            //データチェック
            if (chainChar != "不定")
            {
                //データあり
                if (!string.IsNullOrEmpty(chainChar))
                {
                    // IndexOf returns -1 for an unknown value, so n becomes 0 and the range check
                    // below rejects it.
                    var n = ChainNumbers.IndexOf(chainChar) + 1;
                    if (n > 0 && n <= 20)
                    {
                        var tn = (short)n;
                        if (ChainedItems.ContainsKey(tn))
                        {
                            return tn;
                        }
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// In a single-line viewport the direction comes from the symbol rules, except for entities
        /// whose exact type is Separator or AirVolume. Those, and every entity outside single-line
        /// mode, use the stored "ルーツ位置" value.
        /// </summary>
        public short GetDirectionChainedItemNo(uint viewportID)
        {
            if (IsSingle(viewportID) && GetType() != typeof(Separator) && GetType() != typeof(AirVolume))
            {
                return GetSymbolDirectionChainedItemNo();
            }
            return GetDirectionChainedItemNo();
        }
        /// <summary>
        /// A null viewport is treated as viewport ID 0.
        /// </summary>
        public short GetDirectionChainedItemNo(ValleLia.Drawing.Viewport viewport)
        {
            if (viewport != null)
            {
                return GetDirectionChainedItemNo(viewport.ID);
            }
            return GetDirectionChainedItemNo(0);
        }
        /// <summary>
        /// Returns 0 unless the single mark is shown. The symbol scale key then decides. For the
        /// "排水" and spiral 1 group, shape types starting with T or X use chained item 1. For "汚水",
        /// shapes starting with Z, Y, T, X, L or S use 1. The "一般" group always ends at 0. Unknown
        /// keys give 0 for design symbols and otherwise fall back to the "ルーツ位置" value.
        /// </summary>
        public short GetSymbolDirectionChainedItemNo()
        {
            if (IsShowSingleMark())
            {
                var partsShapeType = this.PartsShapeType;
                var scaleKey = GetSymbolScaleKey();
                switch (scaleKey)
                {
                    case "排水":
                    case "排水2":
                    case "排水3":
                    case "スパイラル":
                    case "スパイラル1":
                        {
                            if (partsShapeType.StartsWith("T") ||
                                partsShapeType.StartsWith("X"))
                                return 1;
                        }
                        break;
                    case "汚水":
                        {
                            if (partsShapeType.StartsWith("Z") ||
                                partsShapeType.StartsWith("Y") ||
                                partsShapeType.StartsWith("T") ||
                                partsShapeType.StartsWith("X") ||
                                partsShapeType.StartsWith("L") ||
                                partsShapeType.StartsWith("S"))
                                return 1;
                        }
                        break;
                    case "一般":
                    case "冷媒":
                    case "スパイラル2":
                    case "スパイラル3":
                        {

                        }
                        // Keys in this group break straight out to the final return 0.
                        break;
                    default:
                        {
                            if (IsDesignSymbol())
                                return 0;
                            return GetDirectionChainedItemNo();
                        }
                }
            }
            return 0;
        }
        public virtual Boolean IsShowCenterLine() { return false; }
        public virtual Boolean IsQuestionParts()
        {
            return false;
        }
        /// <summary>
        /// Collects bend route entities around a question part, keyed 0 for the parent side and i +
        /// 1 for branch i. A parent or branch that does not resolve to an entity leaves its key
        /// out, so keys can have gaps. The base IsQuestionParts answers false, which leaves the
        /// dictionary empty.
        /// </summary>
        public ValleLia.Databases.DbEntitiesDictionary GetRoutesWithQuestionParts()
        {
            var result = new ValleLia.Databases.DbEntitiesDictionary();
            if (IsQuestionParts())
            {
                var connectnode = GetContainerNode();
                if (connectnode != null)
                {
                    //親側
                    {
                        var parentnode = connectnode.Parent;
                        if (parentnode != null)
                        {
                            var parentfentity = FindEntity(parentnode.ID) as FacilityEntity;
                            if (parentfentity != null)
                            {
                                var bwe = parentfentity.GetBendRouteEntities();
                                result.Add(0, bwe);
                            }
                        }
                    }
                    // Branch keys are offset by one so that branch 0 does not collide with the
                    // parent's key 0.
                    for (var i = 0; connectnode.BranchNodeCount > i; ++i)
                    {
                        var connectnode2 = connectnode.get_Branch(i);
                        if (connectnode2 == null)
                            continue;

                        var fentity = FindEntity(connectnode2.ID) as FacilityEntity;
                        if (fentity != null)
                        {
                            var bwe = fentity.GetBendRouteEntities();
                            result.Add((uint)(i + 1), bwe);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Builds this entity's primitives on a fresh InterferenceDrawingSurface and reports
        /// whether any Text primitive's string is exactly "×".
        /// </summary>
        public Boolean IsCrossMarkParts()
        {
            InterferenceDrawingSurface tempDrawingSurface = new InterferenceDrawingSurface();

            var primitives = GetPrimitives(tempDrawingSurface);
            if (primitives == null)
                return false;
            //"×"の文字を探す
            foreach (var prim in primitives.Values)
            {
                if (prim is Primitives.Text)
                {
                    var text = prim as Primitives.Text;
                    var setting = text.Setting;
                    if (setting.String == "×")
                        return true;
                }
            }

            return false;
        }
        public virtual void SetSingleLength() { }
        /// <summary>
        /// 指定された倍率の縮小作図の割合を返す
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public Double GetMarkInterpolater(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            Container container = null;
            ContainerNode node = null;
            return GetMarkInterpolater(drawingSurface, ref container, ref node);
        }
        /// <summary>
        /// A ratio other than 1 can come only from the container. That requires a symbol scale key
        /// that allows reduction, a non-real-size single drawing, and a symbol not hidden in this
        /// viewport. A PipeBend outside SingleRadiusMode is held at 1. container and node are
        /// refreshed only when their IDs no longer match ContainerID and ID, and the refreshed
        /// values flow back to the caller. Every path that does not reach the container returns 1.
        /// </summary>
        public Double GetMarkInterpolater(ValleLia.Drawing.IDrawingSurface drawingSurface, ref Container container, ref ContainerNode node)
        {
            var i = this.PartsShapeType;

            if (SingleLineSetting.CanReduction(GetSymbolScaleKey()) &&
                !IsRealSizeSingle(drawingSurface) &&
                !this.get_SingleHide(drawingSurface.ViewportID))
            {
                if (this is PipeBend pressurebend && !pressurebend.SingleRadiusMode)
                {
                    return 1;
                }
                if (container == null || container.ID != this.ContainerID)
                {
                    container = FindEntity(ContainerID) as Container;
                }
                if (container != null)
                {
                    if (node == null || node.ID != ID)
                    {
                        node = GetContainerNode(ref container);
                    }
                    return container.GetMarkInterpolater(node, drawingSurface);
                }
                return 1;
            }
            return 1;
        }
        /// <summary>
        /// GetMarkPoint fills container, node and the hidden flag, and the same container and node
        /// are reused so they are not looked up again. A null surface or a hidden mark gives 1.
        /// Otherwise the ratio is passed through Calc.Round with 1 before it is returned.
        /// </summary>
        public Double GetPropertyMarkInterpolater(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            if (drawingSurface != null)
            {
                Container container = null;
                ContainerNode node = null;
                var Hide = false;
                this.GetMarkPoint(drawingSurface, ref container, ref node, ref Hide);

                if (Hide == false)
                {
                    var Interpolater = this.GetMarkInterpolater(drawingSurface, ref container, ref node);
                    Interpolater = Calc.Round(Interpolater, 1);
                    return Interpolater;
                }
            }
            return 1;
        }
        /// <summary>
        /// Size is the symbol base size multiplied by SingleScale and then by the viewport's own
        /// single scale. In paper mode it is also multiplied by the view-scale ratio. For example,
        /// base 10 with SingleScale 2 and viewport scale 0.5 gives 10. A null surface gives 0.
        /// </summary>
        public virtual Double GetSingleSize(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            if (drawingSurface == null) return 0;
            var size = this.GetSymbolBaseSize();
            size = this.SingleScale * size;
            size = this.get_SingleScale(drawingSurface.ViewportID) * size;
            if (SinglePaperMode)
            {
                size = GetSymbolRatioByViewScale(drawingSurface) * size;
            }
            return size;
        }
        /// <summary>
        /// Same chain as GetSingleSize, using the W base size and the extra SingleScaleW factor.
        /// </summary>
        public Double GetSingleSizeW(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            if (drawingSurface == null) return 0;
            var size = this.GetSymbolBaseSizeW();
            size = this.SingleScale * size;
            size = this.SingleScaleW * size;
            size = this.get_SingleScale(drawingSurface.ViewportID) * size;
            if (SinglePaperMode)
            {
                size = GetSymbolRatioByViewScaleW(drawingSurface) * size;
            }
            return size;
        }
        /// <summary>
        /// Same chain as GetSingleSize, using the H base size and the extra SingleScaleH factor.
        /// </summary>
        public Double GetSingleSizeH(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            if (drawingSurface == null) return 0;
            var size = this.GetSymbolBaseSizeH();
            size = this.SingleScale * size;
            size = this.SingleScaleH * size;
            size = this.get_SingleScale(drawingSurface.ViewportID) * size;
            if (SinglePaperMode)
            {
                size = GetSymbolRatioByViewScaleH(drawingSurface) * size;
            }
            return size;
        }    
        /// <summary>
        /// A non-positive TransformScale returns 0 before the 1 / mat division. The base size comes
        /// from the "ダクトW(竪)" purpose symbol at the inverse scale, so a scale of 0.01 asks for size
        /// at 100. Unlike GetSingleSize, no paper-mode ratio is applied.
        /// </summary>
        public Double GetVerticalDuctWSingleSize(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            if (drawingSurface == null) return 0;
            var mat = drawingSurface.TransformScale;
            if (mat <= 0) return 0;

            var baseSize = SingleLineSetting.get_PurposeSymbolSize("ダクトW(竪)").GetSymbolSize(1 / mat);
            var size2 = this.SingleScaleVerticalDuctW * baseSize;
            var sizex = this.get_SingleScale(drawingSurface.ViewportID) * size2;
            return sizex;
        }

        /// <summary>
        /// Same as the W variant, using the "ダクトH(竪)" purpose symbol and SingleScaleVerticalDuctH.
        /// </summary>
        public Double GetVerticalDuctHSingleSize(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            if (drawingSurface == null) return 0;
            var mat = drawingSurface.TransformScale;
            if (mat <= 0) return 0;

            var baseSize = SingleLineSetting.get_PurposeSymbolSize("ダクトH(竪)").GetSymbolSize(1 / mat);
            var size2 = this.SingleScaleVerticalDuctH * baseSize;
            var sizex = this.get_SingleScale(drawingSurface.ViewportID) * size2;
            return sizex;
        }
        public virtual Boolean IsAutoInterpolateMark()
        {
            return false;
        }
        /// <summary>
        /// Needs a purpose with a non-empty joint mark subset; otherwise the answer is false. A
        /// route shows the square mark for every subset except "スパイラル1". A non-route shows it for
        /// "スパイラル2", or for "スパイラル3" only when it has more than two chained items, such as a
        /// branch.
        /// </summary>
        public virtual Boolean IsSquareDuctJointMark()
        {
            var purpose = GetPurpose();
            if (purpose != null && !string.IsNullOrEmpty(purpose.JointMarkSubSet))
            {
                if (IsRoute())
                {
                    var scale = "スパイラル1";
                    if (purpose.JointMarkSubSet == scale)
                        return false;

                    return true;
                }
                else
                {
                    var value = "スパイラル2";
                    if (purpose.JointMarkSubSet == value)
                        return true;

                    value = "スパイラル3";
                    if (purpose.JointMarkSubSet == value)
                    {
                        if (this.ChainedItems.Count > 2)
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Convenience overload that throws away the container, node and hidden flag produced by
        /// the full GetMarkPoint.
        /// </summary>
        public Point GetMarkPoint(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            Boolean Hide = false;
            Container container = null;
            ContainerNode node = null;
            return this.GetMarkPoint(drawingSurface, ref container, ref node, ref Hide);
        }
    }
}
