/*
 * Computes geometry and display output for a pipe, based on its container node in the route tree
 * and the chained items on its two ports. GetJointToJointLine builds the pipe's end-to-end line.
 * It starts from the route node's own line, then overwrites each end in a fixed order: wedge
 * projection, then an adjacent valve's port, then its own flange port, then a neighbour's flange
 * port. GetCoverAreaSidePoint places one CoverList entry as a segment along the pipe's Vector.
 * When an end falls in a bend zone, it walks the bend-route ID chain with GetCoverPipePoint to
 * carry the leftover length onto neighbouring pipes and bends. GetPrimitivesSingle draws the
 * flange symbols at both ends in single-line screen mode.
 */
namespace ValleLia.Entities.Facility
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows.Forms;

  using static ValleLia.Application;
  using ValleLia.Databases;
  using ValleLia.Drawing;
  using ValleLia.Entities.FacilityItems;
  using ValleLia.Forms;
  using ValleLia.Math;
  using ValleLia.Primitives;
  using ValleLia.Tools;
  using Line = ValleLia.Math.Line;
  using Point = ValleLia.Math.Point;

  public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
  {
    /// <summary>
    /// 正味・入れ寸を切り替えするかどうか
    /// </summary>
    public override bool EnablePropertyPurpose
    {
      get
      {
        // Returns true unconditionally, so every pipe offers the switch whatever its ports or
        // route.
        return true;
      }
    }

    /// <summary>
    /// 流向切り替えが可能かどうか
    /// </summary>
    public override bool EnablePropertyFlowDisp
    {
      get
      {
        // Electric pipes get no flow-direction switch; every other pipe does.
        return !this.IsElectric();
      }
    }

    /// <summary>
    /// 折損使用(入れ寸)が可能かどうか
    /// </summary>
    public bool EnablePropertyFakedLength
    {
      get
      {
        // The answer comes from the application-wide Info.PolykanOption setting, not from any
        // state of this pipe.
        bool result = Info.PolykanOption;
        GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// ジョイント間の線の取得
    /// </summary>
    /// <returns>Line</returns>
    public Line GetJointToJointLine()
    {
      // Stays a default Line only if a route node exists but every rule below is skipped;
      // otherwise each end is filled in below.
      var line = new Line();
      var route = this.GetContainerNode();
      if (route != null)
      {
        // Base line from the route node's movement. Each later block can overwrite S or E, so a
        // block that matches later wins over an earlier one.
        line        = route.Movement.GetLine();
        
        // When the parent node is a wedge, the start is moved to the point on the wedge's parent
        // route line that corresponds to the wedge origin.
        if ((route.Parent != null) && route.Parent.IsWedgeNode())
        {
          var routeNode = route.Parent.GetWedgeParentRouteNode();
          if (routeNode != null)
          {
            var ptLine = routeNode.Movement.GetOnLinePoint(route.Parent.Movement.OrignPoint);
            line.S = ptLine;
          }
        }

        // Branch 0 plays the parent's role for the end point, with the same wedge projection.
        if ((route.GetBranch(0) != null) && route.GetBranch(0).IsWedgeNode())
        {
          var routeNode = route.GetBranch(0).GetWedgeParentRouteNode();
          if (routeNode != null)
          {
            var ptLine = routeNode.Movement.GetOnLinePoint(route.GetBranch(0).Movement.OrignPoint);
            line.E = ptLine;
          }
        }

        // A nonzero main-node ID on the parent is looked up as an entity. Only a Valve changes the
        // start point.
        if ((route.Parent != null) && (route.Parent.GetMainNode().ID != 0))
        {
          var        backConnectNodes = new Dictionary<ContainerNode, ContainerNode>();
          var        beforeValve      = this.FindEntity(route.Parent.GetMainNode().ID) as Valve;
          PortNumber portNo           = 0;
          if (beforeValve != null)
          {
            ContainerNode node       = route;
            ContainerNode mainNode   = route.Parent;
            // If the parent is not itself the main node, the walk steps outward with
            // GetNodeToBranchingNodeOfOtherNodeSide until it reaches the main node. The node
            // variable trails one step behind, so at the end it is the neighbour that touches the
            // main node.
            if (mainNode != route.Parent.GetMainNode())
            {
              // backConnectNodes records visited nodes, so a loop in the tree ends the walk
              // instead of cycling forever.
              while ((mainNode != null) && (backConnectNodes.ContainsKey(mainNode) == false))
              {
                backConnectNodes.Add(mainNode, mainNode);
                ContainerNode backNode = mainNode;
                mainNode = mainNode.GetNodeToBranchingNodeOfOtherNodeSide(node);
                node = backNode;
                if (mainNode == route.Parent.GetMainNode())
                {
                  break;
                }
              }
            }

            // Only a walk that reached the main node moves S. If the walk stopped at null or at a
            // revisited node, S keeps its earlier value.
            if (mainNode == route.Parent.GetMainNode())
            {
              // The trailing node's port number on the valve's main node selects which valve port
              // supplies the start point.
              portNo = (PortNumber)mainNode.GetPortNo(node);
              if (beforeValve.GetChainedItem(portNo) != null)
              {
                line.S = beforeValve.GetChainedItem(portNo).Point;
              }
            }
          }
        }

        // Same valve walk for the end side, starting from branch 0.
        if ((route.GetBranch(0) != null) && (route.GetBranch(0).GetMainNode().ID != 0))
        {
          var        backConnectNodes = new Dictionary<ContainerNode, ContainerNode>();
          var        nextValve        = this.FindEntity(route.GetBranch(0).GetMainNode().ID) as Valve;
          PortNumber portNo           = 0;
          if (nextValve != null)
          {
            ContainerNode node       = route;
            ContainerNode mainNode   = route.GetBranch(0);
            if (mainNode != route.GetBranch(0).GetMainNode())
            {
              while ((mainNode != null) && (backConnectNodes.ContainsKey(mainNode) == false))
              {
                backConnectNodes.Add(mainNode, mainNode);
                ContainerNode backNode = mainNode;
                mainNode = mainNode.GetNodeToBranchingNodeOfOtherNodeSide(node);
                node = backNode;
                if (mainNode == route.GetBranch(0).GetMainNode())
                {
                  break;
                }
              }
            }

            if (mainNode == route.GetBranch(0).GetMainNode())
            {
              portNo = (PortNumber)mainNode.GetPortNo(node);
              if (nextValve.GetChainedItem(portNo) != null)
              {
                line.E = nextValve.GetChainedItem(portNo).Point;
              }
            }
          }
        }

        // These flags record that this pipe's own port already fixed an end, so the neighbour
        // flange checks below cannot override it.
        bool isFixBeforeFacing = false;
        bool isFixNextFacing   = false;

        // フランジ接続なら向きを利用
        if ((this.GetChainedItem(PortNumber.Port1) != null) && this.GetChainedItem(PortNumber.Port1).IsFlangeConnectType())
        {
          line.S         = this.GetChainedItem(PortNumber.Port1).Point;
          isFixBeforeFacing = true;
        }

        if ((this.GetChainedItem(PortNumber.Port2) != null) && this.GetChainedItem(PortNumber.Port2).IsFlangeConnectType())
        {
          line.E        = this.GetChainedItem(PortNumber.Port2).Point;
          isFixNextFacing = true;
        }

        // Junction parents are skipped. A chip parent is stepped over to the node on its far side
        // before its entity is looked up.
        if (!isFixBeforeFacing && (route.Parent != null) && !route.Parent.IsJunction())
        {
          var parentNode = route.Parent;
          if (parentNode.Movement.IsChip())
          {
            parentNode = parentNode.GetNodeToBranchingNodeOfOtherNodeSide(route);
          }

          if (parentNode != null)
          {
            if (this.FindEntity(parentNode.ID) is FacilityEntity beforeEnt)
            {
              // The start is taken from the neighbour's Port2 item when that item is
              // flange-connected.
              if ((beforeEnt.GetChainedItem(PortNumber.Port2) != null) &&
                  beforeEnt.GetChainedItem(PortNumber.Port2).IsFlangeConnectType())
              {
                line.S = beforeEnt.GetChainedItem(PortNumber.Port2).Point;
              }
            }
          }
        }

        // Mirrors the start-side check for branch 0; only applies when Port2 of this pipe did not
        // fix the end.
        if (!isFixNextFacing && (route.GetBranch(0) != null) && !route.GetBranch(0).IsJunction())
        {
          var mainNode = route.GetBranch(0);
          if (mainNode.Movement.IsChip())
          {
            mainNode = mainNode.GetNodeToBranchingNodeOfOtherNodeSide(route);
          }

          if (mainNode != null)
          {
            if (this.FindEntity(mainNode.ID) is FacilityEntity nextEnt)
            {
              // As on the start side, the neighbour's Port2 item is the one checked.
              if ((nextEnt.GetChainedItem(PortNumber.Port2) != null) &&
                  nextEnt.GetChainedItem(PortNumber.Port2).IsFlangeConnectType())
              {
                line.E = nextEnt.GetChainedItem(PortNumber.Port2).Point;
              }
            }
          }
        }
      }
      else
      {
        // Without a container node, the pipe's own StartPoint and EndPoint are used directly.
        Point s1 = this.StartPoint;
        line.S = s1;
        Point s2 = this.EndPoint;
        line.E = s2;
      }

      return line;
    }

    /// <summary>
    /// 指定管種で切った線を除いたカバーエリアの端部上の座標を取得
    /// </summary>
    /// <param name="coverNo">指定種番号</param>
    /// <param name="s">カバー管始点</param>
    /// <param name="e">カバー管終点</param>
    /// <param name="realLength">カバーエリアで使用する長さ</param>
    /// <returns>結果</returns>
    public bool GetCoverAreaSidePoint(int coverNo, ref Point s, ref Point e, ref double realLength)
    {
      // Returns false for a missing or empty list or a coverNo past the end; s, e and realLength
      // are then untouched.
      if (this.CoverList == null || this.CoverList.Count == 0 || coverNo >= this.CoverList.Count)
      {
        GC.KeepAlive(this);
        return false;
      }

      // Ceiling caps have no side points.
      if (this.CoverList[coverNo].type == CoverArea.CoverAreaType.CeilingCap)
      {
        GC.KeepAlive(this);
        return false;
      }

      // no is this pipe's position in the bend-route chain. The entries at no-1 and no+1 are the
      // neighbours that the extension loops walk to.
      List<uint> IDs = this.GetBendRouteIDs();
      int        no  = IDs.IndexOf(this.ID);

      // realLength starts as the cover's own length and only grows later, by any overshoot into
      // bends. It has already been overwritten if a port check below returns false.
      realLength = this.CoverList[coverNo].Length;
      Point p1 = new Point();
      Point p2 = new Point();

      // Both ports are required; p1 and p2 are the pipe's segment ends that every later test is
      // measured against.
      if (this.GetChainedItem(PortNumber.Port1) == null)
      {
        return false;
      }

      p1 = this.GetChainedItem(PortNumber.Port1).Point;

      if (this.GetChainedItem(PortNumber.Port2) == null)
      {
        return false;
      }

      p2 = this.GetChainedItem(PortNumber.Port2).Point;

      // all is passed to GetCoverPipePoint as its radius argument.
      double all      = this.GetDrawOutSize() * 2;
      Point  xyCenter = this.CoverList[coverNo].Point;

      // A cover shorter than 0.001 collapses to its centre point at both ends.
      if (this.CoverList[coverNo].Length < 0.001)
      {
        s = xyCenter;
        e = xyCenter;
        GC.KeepAlive(this);
        return true;
      }

      // room shifts the whole cover backward along Vector. It is nonzero only when the centre
      // itself lies in a bend zone.
      double room = 0;

      if (this.IsBendCover(xyCenter, p1, p2) != 0)
      {
        var axis   = xyCenter - p1;
        var vector = this.Vector;
        // The sign of the centre's offset from p1 along Vector decides whether the next route
        // (no+1) or the previous one (no-1) is measured. There is no neighbour at either end of
        // the chain.
        if (vector.ComponentsOfVector(axis) > 0)
        {
          if (no < IDs.Count - 1)
          {
            room = this.GetBendLength(p2, xyCenter, IDs[no + 1]);
            // room is the distance from p2 to the centre minus the length GetBendLength returns.
            room = p2.Distance(xyCenter) - room;
          }
        }
        else
        {
          if (no > 0)
          {
            room = this.GetBendLength(p1, xyCenter, IDs[no - 1]);
            // On the previous side the subtraction is reversed: bend length minus the distance
            // from p1 to the centre.
            room = room - p1.Distance(xyCenter);
          }
        }
      }

      bool isFlun1 = false;
      bool isFlun2 = false;

      // Both ends are shifted by room in the same direction. With Length 100 and room 10, s =
      // centre − 60·Vector and e = centre + 40·Vector, so the cover stays 100 long, only moved
      // back 10.
      double HalfLength = this.CoverList[coverNo].Length * 0.5;
      Point  w          = this.Vector * (HalfLength + room);
      s = xyCenter - w;
      e = xyCenter + this.Vector * (HalfLength - room);

      // fakedS and fakedE keep the unclamped ends, because s and e may be clamped to p1 or p2
      // below while the bend tests still need the original positions.
      var        fakedS              = s;
      var        fakedE              = e;
      int        bIsBendCover1       = 0;
      var        startIsBendAreaFlag = false;
      int        bIsBendCover2       = 0;

      bIsBendCover1 = this.IsBendCover(fakedS, p1, p2);
      bIsBendCover2 = this.IsBendCover(fakedE, p1, p2);

      // A start in a bend zone that lies off the p1–p2 segment and behind p1 is clamped to p1 and
      // flagged for backward extension. The first route in the chain (no == 0) keeps its unclamped
      // s.
      if ((bIsBendCover1 != 0) && !Line.IsOnLine(p1, p2, s))
      {
        // 始点が曲がり上のときに始点を少し戻して曲がりを含めない
        Point axis = this.Vector;
        var   r    = fakedS - p1;
        if (r.ComponentsOfVector(axis) <= 0)
        {
          if (no != 0)
          {
            s = p1;
          }

          isFlun1 = true;
        }
      }

      // Mirror case for the end: clamped to p2 unless this is the last route, and flagged for
      // forward extension.
      if ((bIsBendCover2 != 0) && !Line.IsOnLine(p1, p2, e))
      {
        // 終点が曲がり上のとき終点を少し戻して曲がりを含めない
        Point axis = this.Vector;
        var   r    = fakedE - p2;
        if (r.ComponentsOfVector(axis) >= 0)
        {
          if (no != IDs.Count - 1)
          {
            e = p2;
          }

          isFlun2 = true;
        }
      }

      // Both ends sit in bend zones off the segment, and p1 is not between them. The cover is
      // anchored at p1 and extended the other way, and startIsBendAreaFlag lets the first
      // GetCoverPipePoint call also reset the opposite end.
      if ((bIsBendCover1 != 0) && (bIsBendCover2 != 0) &&
          !Line.IsOnLine(p1, p2, fakedS) && !Line.IsOnLine(p1, p2, fakedE) &&
          !Line.IsOnLine(fakedS, fakedE, p1))
      {
        // 始点終点とも乗っていた場合(RTなどのRになっている所に乗った時)、カバー管を前または後ろに伸ばす
        startIsBendAreaFlag = true;
        var axis = this.Vector;
        var r    = s - p1;
        if (r.ComponentsOfVector(axis) > 0)
        {
          s      = p1;
          isFlun2 = true;
        }
        else
        {
          e = p1;
          isFlun1 = true;
        }
      }

      // Walks backward through the chain, moving s onto each earlier entity until the leftover
      // length is used up.
      if (isFlun1)
      {
        FacilityEntity includingPipe = this;
        var            axis1         = this.Vector;
        var            axis2         = s - xyCenter;
        // Leftover = projection of (s − centre) on Vector + half length + room. Unclamped, that
        // projection is −(half + room), giving 0. Clamped to p1 20 behind the centre, with half 50
        // and room 0, it is −20 + 50 = 30.
        double backExtension = axis2.ComponentsOfVector(axis1) + this.CoverList[coverNo].Length * 0.5 + room;
        int runIndex = no - 1;
        while (runIndex >= 0 && backExtension > 0.0)
        {
          var beforeEnt = this.FindEntity(IDs[runIndex]) as FacilityEntity;
          if (beforeEnt != null)
          {
            // The first route of the chain is the last stop. GetCoverPipePoint then places the
            // whole remainder on it, even past its far end.
            bool isLast = runIndex == 0;

            // includingPipe is the entity just passed, so GetCoverPipePoint can tell which port of
            // beforeEnt it is entered from.
            s                       = this.GetCoverPipePoint(includingPipe, beforeEnt, all, ref backExtension, isLast, startIsBendAreaFlag, ref e);
            startIsBendAreaFlag = false;
            includingPipe           = beforeEnt;
          }

          --runIndex;
        }

        // Bends subtract their full arc length, so the leftover can go negative. With 10 left and
        // a 25-long arc it becomes −15, and realLength grows by 15.
        if (backExtension < 0.0)
        {
          realLength = realLength - backExtension;
        }
      }

      // Forward counterpart: moves e across later entities in the chain.
      if (isFlun2)
      {
        FacilityEntity includingPipe2 = this;
        var            axis4          = this.Vector;
        var            axis5          = e - xyCenter;
        // Leftover = half length − projection of (e − centre) − room. Clamped to p2 30 ahead of
        // the centre, with half 50 and room 0, this gives 20.
        double nextExtension = HalfLength - axis5.ComponentsOfVector(axis4) - room;
        int j = no + 1;
        while (j < IDs.Count && nextExtension > 0.0)
        {
          var nextEnt = this.FindEntity(IDs[j]) as FacilityEntity;
          if (nextEnt != null)
          {
            bool isLast2 = j == IDs.Count - 1;

            e                       = this.GetCoverPipePoint(includingPipe2, nextEnt, all, ref nextExtension, isLast2, startIsBendAreaFlag, ref s);
            startIsBendAreaFlag = false;
            includingPipe2          = nextEnt;
          }

          ++j;
        }

        if (nextExtension < 0.0)
        {
          // Negative leftover from a bend arc again lengthens realLength by the overshoot.
          realLength = realLength - nextExtension;
        }
      }

      GC.KeepAlive(this);
      return true;
    }

    public double FakedLengthLines
    {
      set
      {
        // The property is rewritten only when no faked length exists yet or the new value differs
        // from the stored one beyond Calc.IsNearValue.
        if (this.HaveFakedLength() && Calc.IsNearValue(this.FakedLengthLines, value))
        {
          GC.KeepAlive(this);
        }
        else
        {
          // Stored as text under the "入れ寸" property key.
          this.SetPropertyValue("入れ寸", value.ToString());
          GC.KeepAlive(this);
        }
      }
      get
      {
        string fakedLength = null;
        // Returns 0 when the "入れ寸" property is absent.
        if (this.TryGetPropertyValue("入れ寸", ref fakedLength))
        {
          double result = StringConvert.ToDouble(fakedLength);
          GC.KeepAlive(this);
          return result;
        }

        GC.KeepAlive(this);
        return 0;
      }
    }

    private bool IsHalfFlangeNode(ContainerNode node)
    {
      // Only notch nodes can qualify.
      if (!node.Movement.IsNotch())
      {
        GC.KeepAlive(this);
        return false;
      }

      ContainerNode mainNode = node.GetMainNode();
      if (mainNode == null)
      {
        GC.KeepAlive(this);
        return false;
      }

      // A notch that is its own main node, or whose main node has ID 0, counts as a half flange. A
      // notch under any other main node does not.
      if (ReferenceEquals(mainNode, node))
      {
        GC.KeepAlive(this);
        return true;
      }

      if (mainNode.ID == 0)
      {
        GC.KeepAlive(this);
        return true;
      }

      return false;
    }

    private bool IsRouteEdgeMove(PortNumber no)
    {
      // This returns false when either port is empty. With one port empty, the member calls
      // below would fail.
      if ((this.GetChainedItem(PortNumber.Port1) == null) || (this.GetChainedItem(PortNumber.Port2) == null))
      {
        return false;
      }

      // Neither port is cell-connected.
      if (!this.GetChainedItem(PortNumber.Port1).IsCellConnectType() && !this.GetChainedItem(PortNumber.Port2).IsCellConnectType())
      {
        // cell以外
        GC.KeepAlive(this);
        return false;
      }

      // Both ports are cell-connected.
      if (this.GetChainedItem(PortNumber.Port1).IsCellConnectType() && this.GetChainedItem(PortNumber.Port2).IsCellConnectType())
      {
        GC.KeepAlive(this);
        return true;
      }

      // Exactly one port is cell-connected. The move is allowed when the other port is that cell
      // port and the asked port is a connect end.
      if (no == PortNumber.Port1)
      {
        if (this.GetChainedItem(PortNumber.Port2).IsCellConnectType() && this.GetChainedItem(PortNumber.Port1).ConnectEnd)
        {
          return true;
        }
      }
      else if (this.GetChainedItem(PortNumber.Port1).IsCellConnectType() && this.GetChainedItem(PortNumber.Port2).ConnectEnd)
      {
        return true;
      }

      // Otherwise the decision falls to the neighbouring route node: branch 0 for Port1, the
      // parent for Port2.
      ContainerNode route = this.GetContainerNode();
      if ((route != null) && route.Movement.IsRoute())
      {
        ContainerNode mainNode;
        if (no == PortNumber.Port1)
        {
          mainNode = route.GetBranch(0);
        }
        else
        {
          mainNode = route.Parent;
        }

        if (mainNode != null)
        {
          mainNode = mainNode.GetMainNode();
          // That neighbour's main node must allow both a parts change and a turn.
          if (mainNode.Movement.CanChangeParts() && mainNode.Movement.CanTurn())
          {
            GC.KeepAlive(this);
            return true;
          }
        }
      }

      return false;
    }

    private Point GetCoverPipePoint(
      FacilityEntity beforeEnt,
      FacilityEntity nextEnt,
      double         radius,
      ref double     length,
      bool           isLast,
      bool           isFirst,
      ref Point      s)
    {
      // Straight route: the return value is the new cover end on nextEnt, and length is reduced by
      // what nextEnt absorbed.
      if (nextEnt.IsRoute())
      {
        // 管
        var ptemp = nextEnt as Pipe;
        if ((ptemp != null) && (ptemp.GetChainedItem(PortNumber.Port1) != null) &&
            (ptemp.GetChainedItem(PortNumber.Port2) != null))
        {
          // When GetPortNo gives 1, nextEnt is entered at Port1 and walked toward Port2. Any other
          // value walks from Port2 back toward Port1.
          int p1ToNo = nextEnt.ContainerNode.GetPortNo(beforeEnt.ContainerNode);

          var ptemp2 = ptemp.GetChainedItem(PortNumber.Port2).Point;
          var pipeLen = ptemp.GetChainedItem(PortNumber.Port1).Point.Distance(ptemp2);
          // A remainder equal to the pipe length is consumed exactly: length becomes 0 and the far
          // port is returned.
          if (Calc.IsNearValue(pipeLen, length))
          {
            length = 0;
            if (p1ToNo == 1)
            {
              // With isFirst set, the opposite cover end s is reset to the entering port.
              if (isFirst)
              {
                s = ptemp.GetChainedItem(PortNumber.Port1).Point;
              }

              var result1 = ptemp.GetChainedItem(PortNumber.Port2).Point;
              GC.KeepAlive(this);
              return result1;
            }

            if (isFirst)
            {
              s = ptemp.GetChainedItem(PortNumber.Port2).Point;
            }

            var result2 = ptemp.GetChainedItem(PortNumber.Port1).Point;
            GC.KeepAlive(this);
            return result2;
          }

          // On an entity that is not the last, a longer remainder passes the pipe whole. Its
          // length is subtracted and the walk continues from the far port.
          if (!isLast)
          {
            double fat = length;
            if (fat > pipeLen)
            {
              length = fat - pipeLen;
              if (p1ToNo == 1)
              {
                if (isFirst)
                {
                  s = ptemp.GetChainedItem(PortNumber.Port1).Point;
                }

                var result1 = ptemp.GetChainedItem(PortNumber.Port2).Point;
                GC.KeepAlive(this);
                return result1;
              }

              if (isFirst)
              {
                s = ptemp.GetChainedItem(PortNumber.Port2).Point;
              }

              var result2 = ptemp.GetChainedItem(PortNumber.Port1).Point;
              GC.KeepAlive(this);
              return result2;
            }
          }

          // Otherwise the remainder is placed along the pipe from the entering port. With 30 left
          // on an 80-long pipe entered at Port1, the result is Port1 + 30·Vector. On the last
          // entity this can land beyond the pipe.
          double  length2 = length;
          length = 0;
          Point bssss;
          Point d;
          if (p1ToNo == 1)
          {
            if (isFirst)
            {
              s = ptemp.GetChainedItem(PortNumber.Port1).Point;
            }

            bssss = ptemp.Vector * length2;
            d     = ptemp.GetChainedItem(PortNumber.Port1).Point + bssss;
            GC.KeepAlive(this);
            return d;
          }

          if (isFirst)
          {
            s = ptemp.GetChainedItem(PortNumber.Port2).Point;
          }

          bssss = ptemp.Vector * length2;
          // Entered at Port2, the same distance is measured against Vector.
          d     = ptemp.GetChainedItem(PortNumber.Port2).Point - bssss;
          GC.KeepAlive(this);
          return d;
        }

        // A route that is not a Pipe, or lacks a port, returns Point.Empty with length unchanged,
        // so the caller's loop moves on to the next ID.
        Point result = Point.Empty;
        GC.KeepAlive(this);
        return result;
      }

      // 曲がり管
      var ptemp2_ = nextEnt as PipeBend;
      if (ptemp2_ == null)
      {
        Point result = Point.Empty;
        GC.KeepAlive(this);
        return result;
      }
      else
      {
        // A bend always consumes its whole arc length, which can drive length negative; the far
        // port of the bend is returned.
        int p1ToNo = nextEnt.ContainerNode.GetPortNo(beforeEnt.ContainerNode);
        var arc    = ptemp2_.BendArc;
        double roundLength  = arc.Length();
        length -= roundLength;
        if (p1ToNo == 1)
        {
          if (isFirst)
          {
            s = ptemp2_.GetChainedItem(PortNumber.Port1).Point;
          }

          var result1 = ptemp2_.GetChainedItem(PortNumber.Port2).Point;
          GC.KeepAlive(this);
          return result1;
        }

        if (isFirst)
        {
          s = ptemp2_.GetChainedItem(PortNumber.Port2).Point;
        }

        var result2 = ptemp2_.GetChainedItem(PortNumber.Port1).Point;
        GC.KeepAlive(this);
        return result2;
      }
    }

    // 一本線モード
    // 短管のシングル表示
    public Primitives GetPrimitivesSingle(IDrawingSurface drawingSurface)
    {
      // The same empty collection is returned whenever nothing is drawn.
      Primitives  prims     = new Primitives();
      PartsItem? partsItem = GetPartsItem();
      if (partsItem != null)
      {
        // Requires a parts item with parts or property data.
        if (partsItem.Parts.Count != 0 || !partsItem.IsEmptyPropertyDatas())
        {
          // items is indexed by port number, so these are the Port1 and Port2 chained items.
          ChainedItem startChainItem = items[(int)PortNumber.Port1];
          ChainedItem endChainItem   = items[(int)PortNumber.Port2];
          if (startChainItem != null && endChainItem != null)
          {
            var line = new Line();
            line.S = startChainItem.Point;
            line.E = endChainItem.Point;

            // 入れ寸管路からX軸が反転してる時は、表示しない。
            bool isInversion = false;

            // 線分距離が0かフリップ管路の場合は表示しない
            if (Calc.IsNearZero(line.Length()) || (this.IsInversionRoute(startChainItem, endChainItem) && startChainItem.ConnectEnd != endChainItem.ConnectEnd))
            {
              isInversion = true;
            }

            // Marks appear only on screen surfaces that allow single depiction, and never on a
            // neck.
            if ((drawingSurface.Type == DrawingSurfaceType.Screen && this.canSingleDepiction(drawingSurface)) &&
                !this.IsNeck())
            {
              // 一本線モードだけ

              // 管路が上向きではない場合のみ始点と終点に記号を表示する
              bool isParallelV = false;
              // The view Z axis is brought into model space with the reverse matrix. A pipe whose
              // end vector is parallel to it points along the view direction and gets no marks.
              var tMat = drawingSurface.TransformReverseMatrix;
              var axis = Point.ZVector * tMat;
              if (!endChainItem.Vector.IsParallel(axis, ref isParallelV))
              {
                if (!isInversion)
                {
                  if (this.SingleLineSetting.FlangeDisplay)
                  {
                    // フランジ表示

                    string markSymbol1  = partsItem.GetPropertyValue("管端記号①");
                    string markSymbol2 = partsItem.GetPropertyValue("管端記号②");

                    HideAreaList? hideAreaList = this.GetHideAreaList(drawingSurface);

                    PartsItem? markPartsItem = null;

                    if (!string.IsNullOrEmpty(markSymbol1))
                    {
                      if (markPartsItem == null)
                      {
                        // Symbols are looked up in the default joint symbol folder, unless the
                        // purpose names its own subset folder.
                        string folderPartsID = PartsID.GetJoint0SymbolFolderPartsID().FolderFullID + @"\";
                        
                        var  purpose = this.GetPurpose();
                        if (purpose != null)
                        {
                          if (!string.IsNullOrEmpty(purpose.JointMarkSubSetFolderFullID))
                          {
                            folderPartsID = purpose.JointMarkSubSetFolderFullID + @"\";
                          }
                        }

                        markPartsItem = this.GetPartsItem(folderPartsID + markSymbol1);
                      }

                      if (markPartsItem != null)
                      {
                        PartsAlignmentInfo parts = new PartsAlignmentInfo();
                        parts.Vector = this.PartsAlignmentInfo.Vector;
                        parts.Normal = this.PartsAlignmentInfo.Normal;
                        double devideScale = 1 / drawingSurface.TransformScale;
                        parts.Scale = GetMarkScale(drawingSurface) * devideScale;

                        // The mark is placed at the flange mark point computed for the start
                        // chained item.
                        var po = GetFlangeMarkPoint(drawingSurface, startChainItem);

                        parts.Point = po;
                        Primitives prims2 = markPartsItem.GetPrimitives(parts, ValueParameter, drawingSurface);

                        if (prims2 != null && prims2.Count > 0)
                        {
                          // If the surface contains hide areas, the whole mark is drawn in hide
                          // mode. Otherwise it is hidden only when the start point lies on one of
                          // this pipe's hide areas of nonzero length.
                          if (this.ContainsHideAreas(drawingSurface))
                          {
                            this.SetHideAreaMode(prims2);
                          }
                          else if (hideAreaList != null)
                          {
                            foreach (HideArea area in hideAreaList.Areas)
                            {
                              po = area.E;
                              var s = area.S;
                              if (!s.IsNear(po))
                              {
                                if (area.IsOnLine(startChainItem.Point))
                                {
                                  this.SetHideAreaMode(prims2);
                                  break;
                                }
                              }
                            }
                          }

                          // Keys are prefixed "S" or "E" plus an index, so the two end marks never
                          // collide in prims.
                          int no = 0;
                          foreach (Primitive pm in prims2.Values)
                          {
                            prims.Add("S" + no.ToString(), pm);
                            ++no;
                          }
                        }
                      }
                    }

                    if (!string.IsNullOrEmpty(markSymbol2))
                    {
                      // The start's parts item is reused when both symbols match. It is reloaded
                      // when they differ or when the start did not load one.
                      if (markPartsItem == null || markSymbol1 != markSymbol2)
                      {
                        string folderPartsID = PartsID.GetJoint0SymbolFolderPartsID().FolderFullID + @"\";
                        var  purpose = this.GetPurpose();
                        if (purpose != null)
                        {
                          if (!string.IsNullOrEmpty(purpose.JointMarkSubSetFolderFullID))
                          {
                            folderPartsID = purpose.JointMarkSubSetFolderFullID + @"\";
                          }
                        }

                        markPartsItem = this.GetPartsItem(folderPartsID + markSymbol2);
                      }

                      if (markPartsItem != null)
                      {
                        PartsAlignmentInfo parts = new PartsAlignmentInfo();
                        parts.Vector = this.PartsAlignmentInfo.Vector;
                        parts.Normal = this.PartsAlignmentInfo.Normal;
                        double devideScale = 1 / drawingSurface.TransformScale;
                        parts.Scale = GetMarkScale(drawingSurface) * devideScale;
                        var po = GetFlangeMarkPoint(drawingSurface, endChainItem);
                        parts.Point = po;
                        Primitives prims2 = markPartsItem.GetPrimitives(parts, ValueParameter, drawingSurface);

                        if (prims2 != null && prims2.Count > 0)
                        {
                          if (this.ContainsHideAreas(drawingSurface))
                          {
                            this.SetHideAreaMode(prims2);
                          }
                          else if (hideAreaList != null)
                          {
                            foreach (HideArea area in hideAreaList.Areas)
                            {
                              po = area.E;
                              var s = area.S;
                              if (!s.IsNear(po))
                              {
                                if (area.IsOnLine(endChainItem.Point))
                                {
                                  this.SetHideAreaMode(prims2);
                                  break;
                                }
                              }
                            }
                          }

                          // End-mark primitives are added under "E" keys, after any "S" entries.
                          int no = 0;
                          foreach (Primitive pm in prims2.Values)
                          {
                            prims.Add("E" + no.ToString(), pm);
                            ++no;
                          }
                        }
                      }
                    }
                  }
                }
              }
            }

            // The mark primitives, if any, are returned; later paths return the empty collection.
            GC.KeepAlive(this);
            return prims;
          }

          GC.KeepAlive(this);
          return prims;
        }
      }

      GC.KeepAlive(this);
      return prims;
    }
  }
}
