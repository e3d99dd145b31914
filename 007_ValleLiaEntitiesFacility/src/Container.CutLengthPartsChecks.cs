/*
 * Answers yes/no questions about the nodes and facility entities of a container, and in one case
 * trims a Box to fit around the route. The static checks take a database and a ContainerNode. They
 * treat a null node, or a node with ID 0 (a work node with no stored entity), as no match, and
 * otherwise look up the FacilityEntity by ID and test its PartsID, its connectors or its chained
 * items. IsCutLengthNode_Spiral builds on the spiral parts check. The instance methods walk the
 * container's own node graph (GetAllNodes, GetNode, parent and branch route nodes). Several of
 * them call GC.KeepAlive(this) before returning, which keeps the container reachable until the
 * result is ready.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
  public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
  {
    /// <summary>
    /// Returns the T16 flag for a node. A work node (ID 0) reads the "T16" boolean from its
    /// WorkDuctParameter, with a default of false. Any other node reads T16 from its stored
    /// FacilityEntity. A null node, or an ID that finds no FacilityEntity, gives false.
    /// </summary>
    private static bool IsT16(ValleLia.Databases.Database database, ContainerNode node)
    {
      if (node == null) return false;
      if (node.ID == 0)//ワークのコンテナか判断する
      {
        // A null or empty parameter set returns false without reading the key.
        if ((node.WorkDuctParameter != null) && (node.WorkDuctParameter.Count > 0)) return node.WorkDuctParameter.GetBoolean("T16", false);
        return false;
      }
      FacilityEntity fentity = database.FindEntity(node.ID) as FacilityEntity;
      if (fentity == null) return false;
      return fentity.T16;
    }
    /// <summary>
    /// True only for a stored facility entity whose PartsID is one of the two busduct joint kinds
    /// tested below. Work nodes are excluded because they have no database entity to look up.
    /// </summary>
    public static bool IsBusductCutLengthParts(ValleLia.Databases.Database database, ContainerNode node)
    {
      if (node == null) return false;
      if (node.ID == 0) return false;
      var fentity = database.FindEntity(node.ID) as FacilityEntity;
      if (fentity == null) return false;
      return ((fentity.PartsID.IsElBusDuctJoinerKyodoKyTecPluginJoiner())
              || (fentity.PartsID.IsElBusDuctJointSType()));
    }
    /// <summary>
    /// Same lookup pattern as the busduct check, but with a single rack joint kind.
    /// </summary>
    public static bool IsElRackCutLengthParts(ValleLia.Databases.Database database, ContainerNode node)
    {
      if (node == null) return false;
      if (node.ID == 0) return false;
      var fentity = database.FindEntity(node.ID) as FacilityEntity;
      if (fentity == null) return false;
      return fentity.PartsID.IsElRackJointNoDrawSType();
    }
    /// <summary>
    /// Besides the duct joint kind, the joint must have zero length: connectors 1 and 2 must lie at
    /// nearly the same point. Its chained items must also be straight and of one size, judged
    /// against the size table from the document settings. A missing connector gives false.
    /// </summary>
    public static bool IsElDuctCutLengthParts(ValleLia.Databases.Database database, ContainerNode node)
    {
      if (node == null) return false;
      if (node.ID == 0) return false;
      var fentity = database.FindEntity(node.ID) as FacilityEntity;
      if (fentity != null && fentity.PartsID.IsElDuctJointSType())
      {
        var ci = fentity.get_ChainedItem(1);
        var cj = fentity.get_ChainedItem(2);
        if (ci != null && cj != null)
        {
          // Connectors that lie apart mean the joint has real length, so it is not a cut-length
          // part.
          if (ci.Point.IsNear(cj.Point) == false) return false;
          return (fentity.ChainedItems != null) && fentity.ChainedItems.IsStraightSameSize(ValleLia.Entities.FacilityItems.Size.GetSizeTable(database.DocumentSettings), false);
        }
        return false;
      }
      return false;
    }
    /// <summary>
    /// Same zero-length and straight-same-size test as IsElDuctCutLengthParts, applied to raceway
    /// joints.
    /// </summary>
    public static bool IsElRacewayCutLengthParts(ValleLia.Databases.Database database, ContainerNode node)
    {
      if (node == null) return false;
      if (node.ID == 0) return false;
      var fentity = database.FindEntity(node.ID) as FacilityEntity;
      if (fentity != null && fentity.PartsID.IsElRacewayJointSType())
      {
        var ci = fentity.get_ChainedItem(1);
        var cj = fentity.get_ChainedItem(2);
        if (ci != null && cj != null)
        {
          if (ci.Point.IsNear(cj.Point) == false) return false;
          return (fentity.ChainedItems != null) && fentity.ChainedItems.IsStraightSameSize(ValleLia.Entities.FacilityItems.Size.GetSizeTable(database.DocumentSettings), false);
        }
        return false;
      }
      return false;
    }
    public static bool IsSpiralDuctCutLengthParts(ValleLia.Databases.Database database, ContainerNode node)
    {
      if (node == null) return false;
      if (node.ID == 0) return false;
      var fentity = database.FindEntity(node.ID) as FacilityEntity;
      if (fentity == null) return false;
      return (fentity.PartsID.IsSpiralDuctJointNippleFolder());
    }
    /// <summary>
    /// Checks are applied in order. A node that fails IsAvailableCutLengthNode is rejected
    /// outright. A node that can move on its route qualifies at once. Otherwise only a spiral
    /// nipple part qualifies, and when checkPartsSubSetID is set it must also pass
    /// IsCutLengthNodeSameAttribute.
    /// </summary>
    public static bool IsCutLengthNode_Spiral(ValleLia.Databases.Database database, ContainerNode node, bool checkPartsSubSetID)
    {
      if (node.IsAvailableCutLengthNode() == false) return false;
      else if (node.Movement.CanMoveOnRoute()) return true;
      else if (IsSpiralDuctCutLengthParts(database, node))
      {
        if (checkPartsSubSetID) return IsCutLengthNodeSameAttribute(database, node);
        return true;
      }
      return false;
    }
    /// <summary>
    /// Detects a C joint and an L45 joint that share one point, which GetNodeOfZeroLength reports
    /// as a zero-length group. Either joint may be passed as targetNode. rev is reset to false
    /// first, so every exit leaves it defined.
    /// </summary>
    public static bool IsCToL45OfZeroLength(ContainerNode targetNode, ValleLia.Databases.Database database, ref bool rev)
    {
      rev = false;
      if (targetNode == null) return false;
      if (targetNode.ID == 0) return false;
      if (targetNode.IsJointC())
      {
        var nodes = Container.GetNodeOfZeroLength(targetNode, database);
        if ((nodes != null) && (nodes.Count > 1) && (nodes[0].ID != 0) && nodes[0].IsJointL45())
        {
          // Example: the target is C, and nodes[0] is an L45 that is parent of nodes[1]. That
          // gives rev true, and the L45's ReverseFlag, if set, flips it to false.
          rev = nodes[0].IsParent(nodes[1]);
          if (nodes[0].Movement.ReverseFlag) rev = !rev;
          return true;
        }
      }
      if (targetNode.IsJointL45())
      {
        var nodes = Container.GetNodeOfZeroLength(targetNode, database);
        if ((nodes != null) && (nodes.Count > 1) && (nodes[0].ID != 0) && nodes[0].IsJointC())
        {
          // Here the target itself is the L45, so parenthood and ReverseFlag are read from
          // targetNode rather than from nodes[0].
          rev = targetNode.IsParent(nodes[1]);
          if (targetNode.Movement.ReverseFlag) rev = !rev;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Trims box so that it stops at the far origin of each neighbouring cut-length run that points
    /// along xyzVector. The box is changed through ref. The method returns false when the box was
    /// trimmed, or when a run has fewer than three nodes. It returns true when the entity has no
    /// chained items or nothing was trimmed, and false when the entity is missing.
    /// </summary>
    public bool CanBoxParameterChange(uint id, bool isCenter, Point xyzVector, ref Box box)
    {
      FacilityEntity fentity = FindFacilityEntity(id);
      if (fentity == null) return false;
      if (fentity.ChainedItems == null || fentity.ChainedItems.Count == 0) return true;
      bool isRectMove = false;
      var node = GetNode(id);
      if (node != null)
      {
        // Indices cover the parent nodes first and then the branch nodes, matching GetRouteNode.
        for (int yp = 0; yp < node.ParentNodeCount + node.BranchNodeCount; yp++)
        {
          var yNode = node.GetRouteNode(yp);
          if (yNode != null)
          {
            Point yv = node.GetVectorOfRouteNodeSide(yNode);
            if (isCenter)
            {
              // A centre-based resize grows in both directions, so a parallel neighbour counts. A
              // one-sided resize needs the same direction.
              if (xyzVector.IsParallel(yv) == false) continue;
            }
            else if (xyzVector.IsSameDirection(yv) == false) continue;
            var nodes = this.GetNodes_ToCutLengthNode(yNode);
            // A short run ends the whole check with false, even if an earlier neighbour already
            // trimmed the box.
            if ((nodes == null) || (nodes.Count < 3)) return false;
            // After this step the list runs outward from this node, so the last element is the far
            // end whose origin is used.
            if (object.ReferenceEquals(node, nodes[nodes.Count - 1])) nodes.Reverse();//向きを正す
            Point yOrign = nodes[nodes.Count - 1].Movement.OrignPoint;
            {
              var yPrevIndex = nodes.Count - 2;
              var lastIndex = nodes.Count - 1;
              var ci = GetChainedItem(nodes[lastIndex], nodes[yPrevIndex]);
              if (ci != null) yOrign = ci.Point;//接続部分にズレがあるのでその場合はChainedItemのPointを優先する
            }
            Point yp0 = box.Median + yv;
            // The origin is projected onto the line through the box median along yv, so the
            // containment and crossing tests work along that axis.
            yOrign = Line.Project(box.Median, yp0, yOrign);
            bool ycontains = box.Contains(yOrign);
            if (ycontains)
            {
              var crosspoints = box.GetCrossPoints(yOrign, yv);
              if (crosspoints != null)
              {
                bool isNear = false;
                for (int q = 0; q < crosspoints.Count; q++)
                {
                  Point p = crosspoints[q];
                  if (p.IsNear(yOrign) == true)
                  {
                    isNear = true;
                    break;
                  }
                }
                // If the origin already sits on a crossing of the box boundary, the box already
                // ends there and this neighbour is skipped.
                if (isNear) continue;
              }
              if ((crosspoints != null) && (crosspoints.Count > 1))
              {
                if (box.Vector.IsParallel(yv))
                {
                  if (isCenter)
                  {
                    // This keeps the centre fixed. Example: crossings at 0 and 100 with the origin
                    // at 80 give a midpoint of 50, a distance of 30 and a width of 60.
                    box.Width = (((crosspoints[0] + crosspoints[1]) / 2.0d).Distance(yOrign)) * 2;
                  }
                  else
                  {
                    // The crossing that lies behind along yv is kept and the box is shortened to
                    // end at the origin. Example: width 100, centre 50, yv pointing +x, crossings
                    // at 100 and 0, origin 80. Then d = 80, the centre becomes 50 − 10 = 40 and
                    // the width becomes 80, so the box spans 0 to 80.
                    if ((crosspoints[0] - crosspoints[1]).ComponentsOfVector(yv) > 0)
                    {
                      double d = crosspoints[1].Distance(yOrign);
                      box.Center = box.Center - yv * ((box.Width - d) / 2);
                      box.Width = d;
                    }
                    else
                    {
                      double d = crosspoints[0].Distance(yOrign);
                      box.Center = box.Center - yv * ((box.Width - d) / 2);
                      box.Width = d;
                    }
                  }
                }
                else if (box.YVector.IsParallel(yv))
                {
                  // The same trimming is applied to Height when yv runs along the box's Y axis.
                  if (isCenter)
                  {
                    box.Height = (((crosspoints[0] + crosspoints[1]) / 2.0d).Distance(yOrign)) * 2;
                  }
                  else
                  {
                    if ((crosspoints[0] - crosspoints[1]).ComponentsOfVector(yv) > 0)
                    {
                      double d = crosspoints[1].Distance(yOrign);
                      box.Center = box.Center - yv * ((box.Height - d) / 2);
                      box.Height = d;
                    }
                    else
                    {
                      double d = crosspoints[0].Distance(yOrign);
                      box.Center = box.Center - yv * ((box.Height - d) / 2);
                      box.Height = d;
                    }
                  }
                }
                else if (box.Normal.IsParallel(yv))
                {
                  // Depth is set to twice the distance from the crossing midpoint to the origin.
                  // The centre is then moved to the point half a depth back along Normal from that
                  // midpoint, projected onto the box's normal axis.
                  if (isCenter)
                  {
                    double d;
                    d = (((crosspoints[0] + crosspoints[1]) / 2.0d).Distance(yOrign)) * 2;
                    box.Depth = d;
                    Point norm = box.Normal * (d / 2);
                    Point yn = (crosspoints[0] + crosspoints[1]) / 2.0d - norm;
                    Point yb = box.Center + box.Normal;
                    Point yi = Line.Project(box.Center, yb, yn);
                    box.Center = yi;
                  }
                  else
                  {
                    // Depth is measured from the rear crossing. The centre moves only when Normal
                    // points against yv, and then by the offset from the forward crossing to the
                    // origin.
                    if ((crosspoints[0] - crosspoints[1]).ComponentsOfVector(yv) > 0)
                    {
                      box.Depth = crosspoints[1].Distance(yOrign);
                      if (box.Normal.ComponentsOfVector(yv) < 0)
                      {
                        box.Center += yOrign - crosspoints[0];
                      }
                    }
                    else
                    {
                      box.Depth = crosspoints[0].Distance(yOrign);
                      if (box.Normal.ComponentsOfVector(yv) < 0)
                      {
                        box.Center += yOrign - crosspoints[1];
                      }
                    }
                  }
                }
                // This is set whenever two crossings exist, even if yv matched none of the three
                // box axes.
                isRectMove = true;
              }
            }
          }
        }
        if (isRectMove)
        {
          // After trimming, each dimension is rounded down to zero decimal places.
          box.Width = Calc.RoundDown(box.Width, 0);
          box.Height = Calc.RoundDown(box.Height, 0);
          box.Depth = Calc.RoundDown(box.Depth, 0);
          // KeepAlive holds this container reachable until the result is returned.
          GC.KeepAlive(this);
          return false;
        }
      }
      GC.KeepAlive(this);
      return true;
    }
    /// <summary>
    /// True when every non-work node's ID is in entities. A null node list also counts as true. One
    /// ID that is not found is enough to return false.
    /// </summary>
    public bool IsExistsContainerAllEntity(DbEntities entities)
    {
      var nodes = this.GetAllNodes();
      if (nodes == null) return true;
      foreach (ContainerNode node in nodes) //走行中でも削除されている可能性がある。
      {
        if (node.ID == 0) continue;//ワークのコンテナか判断する
        if (entities.Contains(node.ID) == false)
        {
          GC.KeepAlive(this);
          return false;
        }
      }
      GC.KeepAlive(this);
      return true;
    }
    /// <summary>
    /// Only route nodes whose direction is parallel to vector are tested. For an entity on
    /// floorName, only the XY distance to the node's line counts. Any other node, including one
    /// with no entity, needs a 3D distance near zero.
    /// </summary>
    public bool IsOnLineRoutePoint(Point point, Point vector, string floorName)
    {
      var nodes = this.GetAllNodes();
      if (nodes == null) return false;
      foreach (ContainerNode node in nodes) //走行中でも削除されている可能性がある。
      {
        if (node.IsRoute() == false) continue;

        Point nodeVector = node.Movement.Vector;
        if (nodeVector.IsParallel(vector) == false) continue;
        FacilityEntity nodeEntity = this.FindFacilityEntity(node);
        if ((nodeEntity != null) && (nodeEntity.BaseFloorName == floorName))//grid配管の場合
        {
          Line mline = node.Movement.GetLine();
          Point project = mline.Project(point);
          // This continue also skips the 3D test below, so an entity on the same floor is judged
          // only in plan.
          if (Calc.IsNearZero(project.DistanceXY(point)) == false) continue;
          GC.KeepAlive(this);
          return true;
        }
        {//grid無し配管の場合
          Line nodeline = node.Movement.GetLine();
          Point project = nodeline.Project(point);
          if (Calc.IsNearZero(project.Distance(point)))
          {
            GC.KeepAlive(this);
            return true;
          }
        }
      }
      GC.KeepAlive(this);
      return false;
    }
    /// <summary>
    /// Only route nodes parallel to line are tested for overlap. Before testing, the line is
    /// stretched at each end by 0.002 times its Vector.
    /// </summary>
    public bool IsCrossOverRoute(Line line)
    {
      var nodes = this.GetAllNodes();
      if (nodes == null) return false;
      var ag = line.Vector;
      var aplus = ag * 0.002;
      Point ap1 = line.E + aplus;//始点終点を伸ばすのは誤差対策
      Point ap0 = line.S - aplus;//始点終点を伸ばすのは誤差対策
      Line l0 = new Line(ap0, ap1);
      foreach (ContainerNode node in nodes) //走行中でも削除されている可能性がある。
      {
        if (node.IsRoute() == false) continue;
        Point nodevector = node.Movement.Vector;
        if (nodevector.IsParallel(ag) == false) continue;
        Line nodeline = node.Movement.GetLine();
        if (l0.IsCrossOverLine(nodeline))
        {
          GC.KeepAlive(this);
          return true;
        }
      }
      GC.KeepAlive(this);
      return false;
    }


    #region util
    /// <summary>
    /// Plan mode always gives false. Otherwise the gasket flag is read from DrawingSettings, with a
    /// default of false.
    /// </summary>
    public bool IsUseGasket()
    {
      if (Application.PlanMode == true)
      {
        GC.KeepAlive(this);
        return false;
      }
      string settingName = "StaticSettings.Facility.Gasket";
      bool b = DrawingSettings.GetBoolean(settingName, false);
      GC.KeepAlive(this);
      return b;
    }
    /// <summary>
    /// Same rule as IsUseGasket, but static, reading the weld flag from Application.Settings.
    /// </summary>
    public static bool IsUseWeld()
    {
      if (Application.PlanMode == true)
        return false;

      string settingName = "StaticSettings.Facility.Weld";
      return Application.Settings.GetBoolean(settingName, false);
    }
    /// <summary>
    /// Decides whether addfentity can attach at connector no of fentity by comparing size types. An
    /// added Chamber or Cell always passes. For the other kinds, the added size type is first
    /// normalised, then compared with the size type of fentity, or with the size type of its
    /// connector.
    /// </summary>
    public static bool IsConnectSizeType(FacilityEntity fentity, short no, FacilityEntity addfentity)
    {
      var type = fentity.GetSizeType();
      var sizeType = addfentity.GetSizeType();
      if ((typeof(Chamber) != addfentity.GetType()) && (typeof(Cell) != addfentity.GetType()))
      {
        // Circle-duct parts are compared as Pipe. The fitting kinds listed below, and hopper,
        // woven-wire and flange edges, fall to the else branch and are compared as CircleDuct.
        if (addfentity.IsCircleDuctParts()) sizeType = ValleLia.Entities.FacilityItems.SizeType.Pipe;
        else if (
          (typeof(Canvas) != addfentity.GetType()) &&
          (typeof(ShortPipe) != addfentity.GetType()) &&
          (typeof(Damper) != addfentity.GetType()) &&
          (typeof(AirVolume) != addfentity.GetType()) &&
          (addfentity.IsCubeCylinderHopper() == false) &&
          (addfentity.IsEdgeWovenWire() == false) &&
          (addfentity.IsEdgeFlange() == false)
          )
        {
          // SilentElbow defaults to RectDuct, but follows the category of fentity's connector 1
          // when that connector exists.
          if (typeof(SilentElbow) == addfentity.GetType())
          {
            sizeType = ValleLia.Entities.FacilityItems.SizeType.RectDuct;
            if (fentity.ChainedItems[1] != null)
              sizeType = fentity.ChainedItems[1].Size.IsRectDuctCategory() ? ValleLia.Entities.FacilityItems.SizeType.RectDuct : ValleLia.Entities.FacilityItems.SizeType.CircleDuct;
          }
        }
        else sizeType = ValleLia.Entities.FacilityItems.SizeType.CircleDuct;
        // A plain Duct accepts anything except circle-duct parts. Question parts accept anything.
        if (typeof(Duct) == fentity.GetType()) return addfentity.IsCircleDuctParts() == false;
        if (fentity.IsQuestionParts()) return true;
        else if (fentity.IsDuct())
        {
          var chainedItem = fentity.get_ChainedItem(no);
          if (chainedItem != null) type = chainedItem.Size.Type;
        }
        else if (fentity.IsMachine())
        {
          var chainedItem = fentity.get_ChainedItem(no);
          if (chainedItem == null) return false;
          // A machine needs an existing connector whose size type matches. A pipe-category
          // connector then needs a pipe, and a duct-category connector needs a duct. A connector
          // in neither category rejects both.
          if (ValleLia.Entities.FacilityItems.ChainedItems.IsConnectSizeType(chainedItem.Size.Type, sizeType))
          {
            var a1 = addfentity.IsPipe();
            var a2 = addfentity.IsDuct();
            if (chainedItem.Size.IsPipeCategory())
            {
              if (a1 == false) return false;
            }
            else if (chainedItem.Size.IsDuctCategory())
            {
              if (a2 == false) return false;
            }
            else if (a1 || a2) return false;
            return true;
          }
          return false;
        }
        return ValleLia.Entities.FacilityItems.ChainedItems.IsConnectSizeType(type, sizeType);
      }
      return true;
    }


    /// <summary>
    /// Returns true when any input or connector is missing, or when either run is vertical.
    /// Otherwise it builds a box spanning the main run's connectors 1 and 2 and expands box2 with
    /// the four side points of the branch connector placed at branchPoint. The result is true when
    /// box and box2 report different Heights.
    /// </summary>
    public static bool IsNecessaryVerticalPipe(FacilityEntity mainRouteEntity, FacilityEntity branchRouteEntity, Point branchPoint)
    {
        if ((mainRouteEntity != null) && (branchRouteEntity != null))
        {
            var chainedItem = mainRouteEntity.GetChainedItem(1);
            var chainedItem2 = mainRouteEntity.GetChainedItem(2);
            if (chainedItem != null && chainedItem2 != null)
            {
                Box box = new Box
                {
                    Center = (chainedItem.Point + chainedItem2.Point) * 0.5
                };
                box.Vector = chainedItem.Vector;
                box.Width = chainedItem.Point.Distance(chainedItem2.Point);

                if (Point.ZVector.IsParallel(chainedItem.Vector))
                    return true;

                // Picks the cross-section axis that is perpendicular to Z, and takes the matching
                // size dimension as the box Height.
                if (Point.ZVector.IsVertical(chainedItem.YVector))
                {
                    box.Normal = chainedItem.YVector;
                    box.Height = chainedItem.Size.Height;
                }
                else if (Point.ZVector.IsVertical(chainedItem.Normal))
                {
                    box.Normal = chainedItem.Normal;
                    box.Height = chainedItem.Size.Width;
                }

                var chainedItem3 = branchRouteEntity.GetChainedItem(1);
                if (chainedItem3 == null)
                    return true;

                if (Point.ZVector.IsParallel(chainedItem3.Vector))
                    return true;

                Box box2 = box;
                chainedItem3.Point = branchPoint;
                Point sidePoint = chainedItem3.GetSidePoint(chainedItem3.Normal);
                box2.ExpandArea(sidePoint);
                Point sidePoint2 = chainedItem3.GetSidePoint(-chainedItem3.Normal);
                box2.ExpandArea(sidePoint2);
                Point sidePoint3 = chainedItem3.GetSidePoint(chainedItem3.YVector);
                box2.ExpandArea(sidePoint3);
                Point sidePoint4 = chainedItem3.GetSidePoint(-chainedItem3.YVector);
                box2.ExpandArea(sidePoint4);

                return Calc.IsNearValue(box.Height, box2.Height) == false;
            }
            return true;
        }
        return true;
    }

    /// <summary>
    /// Counts refrigerant pipe bends on the parent node and on the first branch node, giving 0 to
    /// 2. Example: both are bends, so the result is 2. Work nodes and entities that are not found
    /// add nothing.
    /// </summary>
    public int IsPipeBendForRefrigerantPipe(ContainerNode routenode)
    {
      int bendCount = 0;
      if (routenode.Parent != null && routenode.Parent.ID != 0U)
      {
        FacilityEntity facilityEntity = base.FindEntity(routenode.Parent.ID) as FacilityEntity;
        if (facilityEntity != null)
          bendCount = facilityEntity.IsPipeBend_RefrigerantPipe() ? 1 : bendCount;
      }
      if (routenode.BranchNodeCount > 0 && (routenode.get_Branch(0) != null && routenode.get_Branch(0).ID != 0U))
      {
        FacilityEntity facilityEntity = base.FindEntity(routenode.get_Branch(0).ID) as FacilityEntity;
        if (facilityEntity != null && facilityEntity.IsPipeBend_RefrigerantPipe())
          bendCount += 1;
      }
      GC.KeepAlive(this);
      return bendCount;
    }

    /// <summary>
    /// Takes the parts ID from the top of WorkFullPath, or from the top of WorkPath if that is
    /// empty. With no path, the node itself decides: a work node with a fixed-size busduct subset,
    /// a turnable remake node with that subset, a real RectJoint entity, or question-display parts
    /// with that subset. With a path, the item name resolved from the parts ID must equal
    /// "RectJoint".
    /// </summary>
    public bool IsRectJointEntity(ContainerNode node, PartsSubSet subset)
    {
      string str = null;
      if (node.WorkFullPath != null && node.WorkFullPath.Count > 0)
        str = node.WorkFullPath.Peek();
      if (string.IsNullOrEmpty(str) && node.WorkPath != null && node.WorkPath.Count > 0)
        str = node.WorkPath.Peek();
      if (string.IsNullOrEmpty(str))
      {
        if (node.ID == 0U && subset.IsElFixSizeBusduct())
        {
          GC.KeepAlive(this);
          return true;
        }
        if (node.IsOnRemakeAttribute() && node.Movement.CanTurn())
        {
          bool isFixSizeBusduct = subset.IsElFixSizeBusduct();
          GC.KeepAlive(this);
          return isFixSizeBusduct;
        }
        FacilityEntity facilityEntity = this.FindFacilityEntity(node);
        if (facilityEntity != null)
        {
          if (typeof (RectJoint) == facilityEntity.GetType())
          {
            GC.KeepAlive(this);
            return true;
          }
          if (facilityEntity.PartsID.IsQuestionDispPartsID() && subset.IsElFixSizeBusduct())
          {
            GC.KeepAlive(this);
            return true;
          }
        }
        return false;
      }
      ValleLia.Databases.PartsItem partsItem = null;
      string partsTypeName = null;
      string itemName = null;
      string footItemWork = null;
      this.CreateJoint_GetPartsItemAndNames(new PartsID(str), ref partsItem, ref partsTypeName, ref itemName, ref footItemWork);
      if (itemName == "RectJoint")
      {
        GC.KeepAlive(this);
        return true;
      }
      return false;
    }
    /// <summary>
    /// True when GetNearDuctJoint returns more than two nodes. The nearID it updates is discarded.
    /// </summary>
    public bool IsNearDuctJointContainer(ValleLia.Databases.DbEntities entities, uint trackerID)
    {
      uint nearID = trackerID;
      List<ContainerNode> nodes = this.GetNearDuctJoint(entities, true, ref nearID);
      return ((nodes != null) && (nodes.Count > 2));
    }

    /// <summary>
    /// Route nodes 0 and 1 must both exist and carry a PartsSubSet that is a rectangular duct. A
    /// failure on either one gives false.
    /// </summary>
    public bool IsRectDuctBetweenElbowContainer(uint elbowID)
    {
      var node = this.GetNode(elbowID);
      if (node == null) return false;
      for (int i = 0; i < 2; ++i)
      {
        if (node.GetRouteNode(i) == null) return false;
        var pss = base.FindEntity(node.GetRouteNode(i).PartsSubSetID) as PartsSubSet;
        if ((pss == null) || (pss.IsDuct() == false) || (pss.IsRectDuct() == false)) return false;
      }
      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// Passes panelSizeFix through unless the program is in plan mode or the entity is DuctParts or
    /// ElRackParts. A "Wedge" value under the parts data key checked below also clears it.
    /// </summary>
    public bool EntityToAddSpotSizeFix(FacilityEntity facilityEntity, bool panelSizeFix)
    {
      bool sizeFix = panelSizeFix;
      if (ValleLia.Application.PlanMode)
        sizeFix = false;
      else if (facilityEntity is DuctParts)
        sizeFix = false;
      else if (facilityEntity is ElRackParts)
        sizeFix = false;
      // This check runs regardless of which earlier branch was taken.
      if (facilityEntity.IsEqualsPartsData("動作タイプ", "Wedge"))
        sizeFix = false;
      GC.KeepAlive(this);
      return sizeFix;
    }
    /// <summary>
    /// Returns true when entity is null or when point0 and point1 coincide. A non-module route
    /// entity returns true. A module route entity returns true only if connector 1 or 2 lies on
    /// point0 in XY and is a connect end. Other entities that are modules, or modules by their
    /// surrounding route, need connectNo parallel to the move and a connect-end connector facing
    /// point1.
    /// </summary>
    public static bool IsAddProhibitionByModule(FacilityEntity entity, short connectNo, Point point0, Point point1)
    {
      if (entity != null)
      {
        if (point0.IsNear(point1) == false)//零距離の場合は何もしない
        {
          ValleLia.Entities.FacilityItems.ChainedItem chainedItem;
          short s;

          if (entity.IsRoute())//AddEntityでの接続終了位置は、前のroute配管の終端、新しいroute配管の始点となる。
          {
            // The braced block that follows runs only for module route entities.
            if (((Entity)entity).IsModule == false) return true;
            {
              var ci1 = entity.GetChainedItem(1);
              if (ci1 != null)
              {
                if (ci1.Point.IsNearXY(point0) && ci1.ConnectEnd)
                {
                  return true;
                }
              }
              var ci2 = entity.GetChainedItem(2);
              if (ci2 != null)
              {
                if (ci2.Point.IsNearXY(point0) && ci2.ConnectEnd)
                {
                  return true;
                }
              }
            }
            return false;
          }
          else if ((((Entity)entity).IsModule == false) && (entity.IsModuleByAroundRoute() == false)) return true;
          chainedItem = entity.GetChainedItem(connectNo);
          if (chainedItem != null)
          {
            var pv = point0 - point1;
            if (chainedItem.Vector.IsParallel(pv) == false) return false;
          }
          // Finds the connector whose direction matches the unit vector from point0 to point1. If
          // none exists, or that connector is not a connect end, the result is false.
          s = entity.ChainedItems.FindVector((point1 - point0).UnitVector());
          chainedItem = entity.GetChainedItem(s);
          if (chainedItem == null || (chainedItem.ConnectEnd == false)) return false;
        }
      }
      return true;
    }
    /// <summary>
    /// For each neighbour of the node, gathers the nodes reachable beyond it, away from this node.
    /// True as soon as one such group passes IsModuleNodes.
    /// </summary>
    public bool IsModuleContainerToJunction(uint id)
    {
      ContainerNode node = this.GetNode(id);
      for (int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; ++i)
      {
        var nodeList = node.get_Node(i).GetNodes_OmnidirectionalOfOtherNodeSide(node, false);
        if (IsModuleNodes(nodeList))
        {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Looks up the node by ID and delegates the whole test to IsModuleNodeAndRouteNode.
    /// </summary>
    public bool IsModuleAroundEntity(uint id)
    {
      var node = this.GetNode(id);
      return IsModuleNodeAndRouteNode(node);
    }
    #endregion
  }
}
