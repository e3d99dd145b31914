/*
 * Joins two facility entities through their connection ports, either by merging one into a
 * container or by building new container segments between them. ConnectFent is the entry point. It
 * sends sprinkler pipes to ConnectSprinkler, lets GetChainNo pick the ports, and hands
 * route-to-route pairs to ConnectRoute, which merges one side into the other's container with
 * UnionContainer. For other pairs it reconciles the two chained items' sizes and categories, gets
 * a polyline from GetRoutePoints, and extends the container with one or two CreateContainer calls;
 * the second call continues from the id and port number the first one returns. Most failure paths
 * call CancelUpdateEntities before returning false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Commands.Parts;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Facility
{
  public partial class Connect : FacilityCommand
  {
    /// <summary>
    /// Merges one entity into the container that holds the other and returns UnionContainer's
    /// result. The pair is first arranged so that fentity0 is the entity found as a node of the
    /// container. If neither entity has a container, it returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool ConnectRoute(FacilityEntity fentity0, FacilityEntity fentity1)
    {
      Container container = null;
      if (fentity0.IsRoute())
      {
        // A module route is moved to fentity1, so the container is looked up from the non-module
        // side. For example, module route A with plain route B is handled as (B, A).
        if (fentity0.IsModule && !fentity1.IsModule)
        {
          FacilityEntity fentity = fentity1;
          fentity1 = fentity0;
          fentity0 = fentity;
        }
        container = this.FindEntity(fentity0.ContainerID) as Container;
        // A container that does not list the entity among its nodes refuses the join at once. The
        // code does not go on to try fentity1's container.
        if (container != null && container.Nodes.Find(fentity0.ID) == null)
        {
          GC.KeepAlive((object) this);
          return false;
        }
      }
      // Reached when fentity0 is not a route or has no container. The pair is swapped here even
      // when the lookup fails, so on success fentity0 names the entity inside the container.
      if (container == null)
      {
        container = this.FindEntity(fentity1.ContainerID) as Container;
        if (container != null && container.Nodes.Find(fentity1.ID) == null)
        {
          GC.KeepAlive((object) this);
          return false;
        }
        FacilityEntity facilityEntity = fentity1;
        fentity1 = fentity0;
        fentity0 = facilityEntity;
        if (container == null)
          return false;
      }
      // The same command name is set on the container before every structural edit in this file.
      container.CommandName = "Cmd.Facility.Connect";
      uint leftoverID = 0;
      // UnionContainer can report in leftoverID an entity left over by the merge. A non-zero id is
      // deleted here, whether or not the union succeeded.
      bool united = container.UnionContainer(fentity0.ID, fentity1, ref leftoverID);
      if ((int) leftoverID != 0)
      {
        DbEntity _entity = this.FindEntity(leftoverID);
        if (_entity != null)
        {
          DbEntities _entities = new DbEntities();
          _entities.Add(_entity);
          this.DeleteEntities(_entities);
        }
      }
      // Stocked messages are flushed only when the union fails.
      if (!united)
        Message.Stock.Flush();
      GC.KeepAlive((object) this);
      return united;
    }

    /// <summary>
    /// Connects fentity0 to fentity1 and returns true on success. rev picks the argument order for
    /// the route-to-route and duct-to-route merges. It is toggled whenever the pair is swapped, so
    /// it keeps referring to the caller's original order.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool ConnectFent(
      FacilityEntity fentity0,
      FacilityEntity fentity1,
      [MarshalAs(UnmanagedType.U1)] bool rev)
    {
      FacilityEntity fentity0_1 = (FacilityEntity) null;
      string str1 = (string) null;
      short chainNo0 = 0;
      short chainNo1 = 0;
      // A sprinkler pipe is always passed to ConnectSprinkler as the first argument, whichever
      // side it arrived on.
      if (fentity0.IsPipe_Sprinkler())
      {
        GC.KeepAlive((object) this);
        return this.ConnectSprinkler(fentity0, fentity1);
      }
      if (fentity1.IsPipe_Sprinkler())
      {
        GC.KeepAlive((object) this);
        return this.ConnectSprinkler(fentity1, fentity0);
      }
      Point vector1 = fentity1.Vector;
      Point vector0 = fentity0.Vector;
      // When the two vectors are not parallel, an entity whose shape type starts with "B" cannot
      // join a route. This returns false with no message and no CancelUpdateEntities.
      if (!vector0.IsParallel(vector1))
      {
        string partsShapeType1 = fentity0.PartsShapeType;
        if (!string.IsNullOrEmpty(partsShapeType1) && partsShapeType1.StartsWith("B") && fentity1.IsRoute())
        {
          GC.KeepAlive((object) this);
          return false;
        }
        string partsShapeType0 = fentity1.PartsShapeType;
        if (!string.IsNullOrEmpty(partsShapeType0) && partsShapeType0.StartsWith("B") && fentity0.IsRoute())
        {
          GC.KeepAlive((object) this);
          return false;
        }
      }
      // GetChainNo may replace either entity and fills both port numbers. A positive number names
      // a chained item on its entity. A negative number has no item of its own, and one is derived
      // from the other side further down.
      if (!this.GetChainNo(ref fentity0, ref fentity1, ref chainNo0, ref chainNo1))
      {
        Message.Stock.Error("接続可能な接続口を見つけることができませんでした");
        GC.KeepAlive((object) this);
        return false;
      }
      // Puts a lone route into fentity0, swapping the ports with it and flipping rev. For example,
      // (fitting, route, 3, -1, rev=false) becomes (route, fitting, -1, 3, rev=true).
      if (fentity1.IsRoute() && !fentity0.IsRoute())
      {
        FacilityEntity facilityEntity = fentity0;
        fentity0 = fentity1;
        fentity1 = facilityEntity;
        Calc.Swap<short>(ref chainNo0, ref chainNo1);
        rev = !rev;
      }
      if (fentity0.IsRoute() && fentity1.IsRoute())
      {
        if (!rev)
        {
          GC.KeepAlive((object) this);
          return this.ConnectRoute(fentity0, fentity1);
        }
        GC.KeepAlive((object) this);
        return this.ConnectRoute(fentity1, fentity0);
      }
      // GetContainer chooses the container to extend and may rewrite the entities and ports. A
      // null result returns false without CancelUpdateEntities.
      Container fentCont = this.GetContainer(ref fentity0, ref fentity1, ref chainNo0, ref chainNo1);
      if (fentCont == null)
        return false;
      ChainedItem ci0 = (ChainedItem) null;
      ChainedItem ci1 = (ChainedItem) null;
      // Three port combinations are handled here. If both ports are negative or either is zero,
      // ci0 and ci1 stay null, and the final CancelUpdateEntities runs.
      if ((int) chainNo0 > 0 && (int) chainNo1 < 0)
      {
        ci0 = fentity0.GetChainedItem(chainNo0);
        if (ci0 == null)
        {
          this.CancelUpdateEntities();
          return false;
        }
        ci1 = Container.GetChainedItem_FreeChainedItemParts(fentity0, ci0, fentity1);
        // If the derived item has no size, it gets a new Size copied from the known item, plus
        // that item's normal. Because the Size is new, the two items never share one instance.
        if (ci1 != null && ci0.Size != null)
        {
          Size size2 = ci1.Size;
          if (size2 == null || size2.IsEmpty())
          {
            Size a = new Size();
            ci1.Size = a;
            a.Copy(ci0.Size);
            ci1.Normal = ci0.Normal;
          }
        }
      }
      else if ((int) chainNo0 < 0 && (int) chainNo1 > 0)
      {
        ci1 = fentity1.GetChainedItem(chainNo1);
        if (ci1 != null)
        {
          ci0 = Container.GetChainedItem_FreeChainedItemParts(fentity1, ci1, fentity0);
          if (ci0 == null)
          {
            this.CancelUpdateEntities();
            return false;
          }
          if (ci1.Size != null)
          {
            Size size2 = ci0.Size;
            if (size2 == null || size2.IsEmpty())
            {
              Size a = new Size();
              ci0.Size = a;
              a.Copy(ci1.Size);
              ci0.Normal = ci1.Normal;
            }
          }
        }
      }
      else if ((int) chainNo0 > 0 && (int) chainNo1 > 0)
      {
        ci0 = fentity0.GetChainedItem(chainNo0);
        ci1 = fentity1.GetChainedItem(chainNo1);
        // When both ports are real, ci0 needs a size. ci1 also needs one when ci0 is a refrigerant
        // pipe, because the refrigerant size is then copied onto it.
        if (ci0 == null || ci1 == null || ci0.Size == null || (ci1.Size == null && ci0.Size.IsRefrigerantPipeType()))
        {
          this.CancelUpdateEntities();
          return false;
        }
        if (ci0.Size.IsRefrigerantPipeType())
          ci1.Size.Copy(ci0.Size);
      }
      if (ci0 != null && ci1 != null)
      {
        // Snapshots taken before the category and Z adjustments below. They are copied back into
        // ci0 and ci1 before the second CreateContainer call, so the second run starts from the
        // unadjusted port data.
        ChainedItem clone1 = ci0.Clone();
        ChainedItem clone0 = ci1.Clone();
        // If the container's parts subset reports a size category, each port size in another
        // category is exchanged through the document size table and relabelled. Sprinkler-flex
        // subsets also call FindPipeSize on both sizes.
        if (this.FindEntity(fentCont.CommonAttribute.PartsSubSetID) is PartsSubSet partsSubSet2 && ci0.Size != null)
        {
          if (ci1.Size != null)
          {
            str1 = (string) null;
            if (partsSubSet2.GetSizeCategory(ref str1))
            {
              if (ci0.Size.Category != str1)
              {
                Size other = ci0.Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), str1);
                ci0.Size = other;
                other.Category = str1;
              }
              if (ci1.Size.Category != str1)
              {
                Size other = ci1.Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), str1);
                ci1.Size = other;
                other.Category = str1;
              }
              if (partsSubSet2.IsSprinklerFlex())
              {
                partsSubSet2.FindPipeSize(ci0.Size);
                partsSubSet2.FindPipeSize(ci1.Size);
              }
            }
          }
        }
        // In plan mode, ci1's Z is levelled to ci0's when ci1's vector is not parallel to the Z
        // axis. This is skipped when fentity1 has shape type "J" or matches the parts-data check.
        if (Application.PlanMode)
        {
          string str2 = "J";
          if (!(fentity1.PartsShapeType == str2) && !fentity1.IsEqualsPartsData("動作タイプ", "Junction"))
          {
            Point p = Point.ZVector;
            if (!ci1.Vector.IsParallel(p))
              ci1.Point.Z = ci0.Point.Z;
          }
        }
        bool sameOrgPoint = false;
        PointArray routePoints;
        if (ci0.Size.IsRectDuctType() && ci1.Size.IsRectDuctType())
        {
          // For rect ducts where neither side is a machine and one side is a route, the join
          // becomes a route merge with fentity0_1. That entity is found by GetContainer from the
          // other side's positive port.
          if (!fentity0.IsMachine() && !fentity1.IsMachine())
          {
            fentity0_1 = (FacilityEntity) null;
            if (fentity0.IsRoute() && ci1.No > (short) 0)
            {
              fentity0_1 = fentity1;
              if (this.GetContainer(ref fentity0_1, ci1.No, fentity0) == null || fentity0_1 == null || !fentity0_1.IsRoute())
              {
                this.CancelUpdateEntities();
                Message.Error("部材または材料サブセットがないため、結合できません");
                GC.KeepAlive((object) this);
                return false;
              }
              if (fentity1 is DuctParts ductParts && ductParts.IsReverseRouteEntity() && ci0.Vector.IsParallel(ci1.Vector))
              {
                GC.KeepAlive((object) this);
                return this.ConnectRoute(fentity0_1, fentity0);
              }
              // When the ports neither coincide nor line up with equal size, direction and
              // projection, and rev is false, fentity0 is merged first; otherwise fentity0_1 is
              // merged first.
              if (!ci0.Point.IsNear(ci1.Point) && (!ci0.IsEqualsSize(ci1, Size.GetSizeTable(this.DocumentSettings)) || !ci0.Vector.IsParallel(ci1.Vector) || !ci0.Project(ci1.Point).IsNear(ci1.Point)) && !rev)
              {
                GC.KeepAlive((object) this);
                return this.ConnectRoute(fentity0, fentity0_1);
              }
              return this.ConnectRoute(fentity0_1, fentity0);
            }
            if (fentity1.IsRoute() && ci0.No > (short) 0)
            {
              fentity0_1 = fentity0;
              if (this.GetContainer(ref fentity0_1, ci0.No, fentity1) == null || fentity0_1 == null || !fentity0_1.IsRoute())
              {
                this.CancelUpdateEntities();
                Message.Error("部材または材料サブセットがないため、結合できません");
                GC.KeepAlive((object) this);
                return false;
              }
              // Mirror of the branch above with the roles exchanged, so that fentity1 is the
              // route.
              if (fentity0 is DuctParts ductParts && ductParts.IsReverseRouteEntity() && ci1.Vector.IsParallel(ci0.Vector))
              {
                GC.KeepAlive((object) this);
                return this.ConnectRoute(fentity0_1, fentity1);
              }
              // Here rev=true selects fentity1 first. The non-coincidence test is the same as in
              // the mirrored branch above.
              if (!ci0.Point.IsNear(ci1.Point) && (!ci0.IsEqualsSize(ci1, Size.GetSizeTable(this.DocumentSettings)) || !ci0.Vector.IsParallel(ci1.Vector) || !ci0.Project(ci1.Point).IsNear(ci1.Point)) && rev)
              {
                GC.KeepAlive((object) this);
                return this.ConnectRoute(fentity1, fentity0_1);
              }
              GC.KeepAlive((object) this);
              return this.ConnectRoute(fentity0_1, fentity1);
            }
          }
          Size size = ci0.Size;
          // For rect ducts, GetRoutePoints receives ci0's duct height and ci1's duct size taken
          // along ci0's normal.
          routePoints = this.GetRoutePoints(ci0.Point, ci0.Vector, size.H, ci1.Point, ci1.Vector, ci1.GetRectDuctSize(ci0.Normal), false, false, ref sameOrgPoint);
        }
        else if ((int) chainNo0 >= 0 && (int) chainNo1 >= 0)
        {
          Point point0 = ci0.Point;
          Point point1 = ci1.Point;
          // A pipe that is not drawn as a primitive may supply a tracker point in place of its
          // port point. That point is discarded when its chain number differs from the port's.
          if (fentity0 is Pipe pipe1 && !pipe1.IsDisplayPrimitive())
          {
            short chainNo = 0;
            if (pipe1.GetPipeCreateTrackerPoint(ref chainNo, ref point0) && (int) chainNo != (int) ci0.No)
              point0 = ci0.Point;
          }
          if (fentity1 is Pipe pipe0 && !pipe0.IsDisplayPrimitive())
          {
            short chainNo = 0;
            if (pipe0.GetPipeCreateTrackerPoint(ref chainNo, ref point1) && (int) chainNo != (int) ci1.No)
              point1 = ci1.Point;
          }
          // When IsParallelAndTiltVertical holds, ci1's vector becomes the exact negation of
          // ci0's. A container-less auto-mode cell also has its port depth moved to point0.Z plus
          // the computed height change.
          if (IsParallelAndTiltVertical(fentity0, ci0, fentity1, ci1))
          {
            Point vector = -ci0.Vector;
            ci1.Vector = vector;
            if (fentity1 is Cell cell1 && cell1.CellAutoMode && cell1.ContainerID == 0U)
            {
              double partsCellDepthChangeHeight = this.GetPartsCellDepthChangeHeight(point0, point1, ci0.Vector);
              double z0 = point0.Z + partsCellDepthChangeHeight;
              point1.Z = z0;
              cell1.CellDepthByChainedItem(ci1.No, z0);
            }
          }
          // The same adjustment applied in the other direction, with ci0's vector and cell depth
          // taken from ci1.
          if (IsParallelAndTiltVertical(fentity1, ci1, fentity0, ci0))
          {
            Point vector = -ci1.Vector;
            ci0.Vector = vector;
            if (fentity0 is Cell cell && cell.CellAutoMode && cell.ContainerID == 0U)
            {
              double partsCellDepthChangeHeight = this.GetPartsCellDepthChangeHeight(point1, point0, ci1.Vector);
              double z0 = point1.Z + partsCellDepthChangeHeight;
              point0.Z = z0;
              cell.CellDepthByChainedItem(ci0.No, z0);
            }
          }
          bool nearOrgPoint = false;
          // Set only when a route meets a non-route at the same point with parallel vectors.
          if (fentity0.IsRoute() && !fentity1.IsRoute() && (ci0.Point.IsNear(ci1.Point) && ci0.Vector.IsParallel(ci1.Vector)))
            nearOrgPoint = true;
          routePoints = this.GetRoutePoints(point0, ci0.Vector, 0.0, point1, ci1.Vector, 0.0, nearOrgPoint, false, ref sameOrgPoint);
        }
        else
        {
          // At least one port is negative. Coinciding ports give the port point plus one vector
          // step, flagged by sameOrgPoint. For example, (0,0,0) with vector (1,0,0) gives
          // [(0,0,0),(1,0,0)].
          routePoints = new PointArray();
          if (ci0.Point.IsNear(ci1.Point))
          {
            routePoints.Add(ci0.Point);
            Point p = ci0.Point + ci0.Vector;
            routePoints.Add(p);
            sameOrgPoint = true;
          }
          else
          {
            routePoints.Add(ci0.Point);
            routePoints.Add(ci1.Point);
          }
        }
        // A polyline with fewer than two points cannot form a segment, so the update is cancelled.
        if (routePoints != null && routePoints.Count >= 2)
        {
          // bothFree is true when neither entity is in a container yet. In that case the parts subset
          // is switched to one that matches the part's language, and the connection fails if none
          // exists.
          bool bothFree = fentity0.ContainerID == 0U && fentity1.ContainerID == 0U;
          uint id = fentity0.ID;
          short chainNo = chainNo0;
          uint fentity1ID = 0;
          short fentity1Chn = 0;
          // With exactly two points, the first run reaches fentity1 directly, so its id and port
          // are passed. Otherwise zero leaves the run open, and the second call makes the link.
          if (routePoints.Count == 2)
          {
            fentity1ID = fentity1.ID;
            fentity1Chn = chainNo1;
          }
          CreateContainerArg containerArg1 = GetCreateContainerArg(ci0);
          containerArg1.AddDummyPoint = sameOrgPoint;
          PointArray new_points1 = new PointArray();
          PointArray new_points2 = new PointArray();
          // Splits the polyline into two runs. Six points give [p0,p1,p2] and [p3,p4,p5]. Four
          // give [p0,p1] and [p2,p3]. Three give [p0,p1] and [p1,p2]. Two leave the second run
          // empty.
          Point point4 = routePoints[0];
          new_points1.Add(point4);
          Point point5 = routePoints[1];
          new_points1.Add(point5);
          if (routePoints.Count == 6)
          {
            Point point6 = routePoints[2];
            new_points1.Add(point6);
            Point point7 = routePoints[routePoints.Count - 3];
            new_points2.Add(point7);
          }
          if (routePoints.Count > 2)
          {
            Point point6 = routePoints[routePoints.Count - 2];
            new_points2.Add(point6);
            Point point7 = routePoints[routePoints.Count - 1];
            new_points2.Add(point7);
          }
          fentCont.CommandName = "Cmd.Facility.Connect";
          List<uint> collectList1 = new List<uint>();
          if (bothFree)
          {
            uint partsSubSetId1 = fentCont.CommonAttribute.PartsSubSetID;
            // The parts subset is replaced by the one matching fentity0's parts language. If none
            // is found, the join is refused.
            uint partsSubSetByLanguage = this.FindPartsSubSetByLanguage(((PartsEntity) fentity0).PartsID.GetPartsLanguage(), partsSubSetId1);
            if ((int) partsSubSetByLanguage == 0)
            {
              this.CancelUpdateEntities();
              Message.Error("部材または材料サブセットがないため、結合できません");
              GC.KeepAlive((object) this);
              return false;
            }
            fentCont.CommonAttribute.PartsSubSetID = partsSubSetByLanguage;
          }
          // Builds the first run from fentity0's port. id and chainNo come back updated, and the
          // second call continues from them.
          if (!fentCont.CreateContainer(containerArg1, new_points1, ref id, ref chainNo, fentity1ID, fentity1Chn, collectList1))
          {
            this.CancelUpdateEntities();
            Message.Stock.Error("接続口のズレ幅が狭いため、結合できませんでした");
            GC.KeepAlive((object) this);
            return false;
          }
          // Whatever DiffuserAndBoxConnect returns for the pair is grouped.
          this.Grouping(fentCont.DiffuserAndBoxConnect(fentity0, fentity1));
          if (new_points2.Count > 0)
          {
            bool attributeSet;
            bool isStraight = false;
            // The runs count as straight when run one ends where run two begins and the segments
            // meeting there are parallel. Only then is SetContainerAttribute given the pair in the
            // original order; otherwise the entities and ports are swapped.
            if (new_points1.Count > 1 && new_points2.Count > 1)
            {
              Point point6 = new_points2[0];
              Point point7 = new_points1[new_points1.Count - 1];
              if (point7.IsNear(point6))
              {
                Point point8 = new_points2[1];
                Point point9 = new_points2[0] - point8;
                Point point10 = new_points1[new_points1.Count - 2];
                Point point11 = new_points1[new_points1.Count - 1] - point10;
                isStraight = point11.IsParallel(point9);
              }
            }
            if (isStraight)
              attributeSet = this.SetContainerAttribute(fentCont, ref fentity0, ref fentity1, ref chainNo0, ref chainNo1);
            else
              attributeSet = this.SetContainerAttribute(fentCont, ref fentity1, ref fentity0, ref chainNo1, ref chainNo0);
            if (!attributeSet)
            {
              this.CancelUpdateEntities();
              GC.KeepAlive((object) this);
              return false;
            }
            PartsSubSet partsSubSet1 = this.FindEntity(fentCont.CommonAttribute.PartsSubSetID) as PartsSubSet;
            // Restores the snapshots, so the category exchange below starts again from the
            // original sizes. This time FindPipeSize is called on each size that was exchanged.
            ci0.Copy(clone1);
            ci1.Copy(clone0);
            if (partsSubSet1 != null && ci1.Size != null)
            {
              str1 = (string) null;
              if (partsSubSet1.GetSizeCategory(ref str1))
              {
                if (ci0.Size.Category != str1)
                {
                  Size other = ci0.Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), str1);
                  ci0.Size = other;
                  other.Category = str1;
                  partsSubSet1.FindPipeSize(ci0.Size);
                }
                if (ci1.Size.Category != str1)
                {
                  Size other = ci1.Size.ExchangeSizeCategory(Size.GetSizeTable(this.DocumentSettings), str1);
                  ci1.Size = other;
                  other.Category = str1;
                  partsSubSet1.FindPipeSize(ci1.Size);
                }
                if (partsSubSet1.IsSprinklerFlex())
                {
                  partsSubSet1.FindPipeSize(ci0.Size);
                  partsSubSet1.FindPipeSize(ci1.Size);
                }
              }
            }
            // In plan mode, an unfixed fentity1 takes ci0's size. The container's UnfixedSize
            // follows fentity1 in every mode.
            if (Application.PlanMode && fentity1.UnfixedSize)
              ci1.Size.Copy(ci0.Size);
            fentCont.CommonAttribute.UnfixedSize = fentity1.UnfixedSize;
            CreateContainerArg createContainerArg = GetCreateContainerArg(ci1);
            FacilityEntity facilityEntity1 = this.FindEntity(id) as FacilityEntity;
            // If the first run left port 0, it becomes 1 or 2, depending on whether the returned
            // entity's container node has a grandparent.
            if (facilityEntity1 != null && (int) chainNo == 0)
              chainNo = facilityEntity1.GetContainerNode().Parent.Parent == null ? (short) 1 : (short) 2;
            fentCont.CommandName = "Cmd.Facility.Connect";
            List<uint> collectList4 = new List<uint>();
            if (bothFree)
            {
              // Same language-matched subset substitution as before the first run, this time using
              // fentity1's parts language.
              uint partsSubSetId2 = fentCont.CommonAttribute.PartsSubSetID;
              uint partsSubSetByLanguage = this.FindPartsSubSetByLanguage(((PartsEntity) fentity1).PartsID.GetPartsLanguage(), partsSubSetId2);
              if ((int) partsSubSetByLanguage == 0)
              {
                this.CancelUpdateEntities();
                Message.Error("部材または材料サブセットがないため、結合できません");
                GC.KeepAlive((object) this);
                return false;
              }
              fentCont.CommonAttribute.PartsSubSetID = partsSubSetByLanguage;
            }
            ContainerNode containerNode = (ContainerNode) null;
            bool normalAdjusted = false;
            List<uint> collectList5 = new List<uint>();
            // The second run goes from the first run's end to fentity1's port.
            if (!fentCont.CreateContainer(createContainerArg, new_points2, ref id, ref chainNo, fentity1.ID, chainNo1, collectList4, ref containerNode, ref normalAdjusted, collectList5))
            {
              this.CancelUpdateEntities();
              Message.Stock.Error("接続口のズレ幅が狭いため、結合できませんでした");
              GC.KeepAlive((object) this);
              return false;
            }
            // An external-reference substitute gets a connection correction instead of the branch
            // recentring below.
            if (IsExternalReferenceSubstituteEntity((DbEntity) fentity1))
            {
              fentCont.ConnectionCorrectionForExternalReferences(fentity1.ID);
            }
            else
            {
              // For a four-point route whose first and last segments are parallel, the entities
              // between the two ends are collected. They are passed to
              // Connect_MoveJoinBranchToCenter with run two's start point and unit direction.
              if (routePoints.Count == 4)
              {
                Point point6 = routePoints[3];
                Point point7 = routePoints[2] - point6;
                Point point8 = routePoints[1];
                Point point9 = routePoints[0] - point8;
                if (point9.IsParallel(point7))
                {
                  // If fentity0 is a route marked deleted, the route entity the first run returned
                  // is used as the starting point for GetRouteBetween instead.
                  if (fentity0 != null && fentity0.IsRoute() && (fentity0.IsStatusDelete && facilityEntity1 != null) && facilityEntity1.IsRoute())
                    fentity0 = facilityEntity1;
                  DbEntities _entities = (DbEntities) null;
                  if (fentity0 != null)
                    _entities = fentity0.GetRouteBetween(fentity1, (Viewport) null);
                  if (_entities != null && _entities.Count > 0)
                  {
                    List<uint> joinBranchCollect = new List<uint>();
                    foreach (DbEntity _entity in _entities)
                      joinBranchCollect.Add(_entity.ID);
                    Point point10 = new_points2[0];
                    Point point11 = new_points2[1] - point10;
                    Point unitVector = point11.UnitVector();
                    Point point12 = new_points2[0];
                    fentCont.Connect_MoveJoinBranchToCenter(joinBranchCollect, point12, unitVector);
                  }
                }
              }
            }
          }
          GC.KeepAlive((object) this);
          return true;
        }
        else
        {
          this.CancelUpdateEntities();
          GC.KeepAlive((object) this);
          return false;
        }
      }
      // Reached when either chained item is missing after the port handling above.
      this.CancelUpdateEntities();
      return false;
    }
  }
}
