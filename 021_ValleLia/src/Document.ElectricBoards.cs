/*
 * Builds and maintains the electrical data of a drawing: it turns virtual electric wire routes
 * into point lists, gives raised or lowered heights for wire symbols, keeps the electric board
 * management information in step with added, removed and changed entities, and totals equipment
 * per circuit. In UpdateBoardManagementInfo, board items are edited first, then
 * CreateElectricBoardAutoSumEquipmentInfos recomputes every circuit total, and finally both
 * management entities are written back. The totals come from
 * CreateElectricBoardConnectingMachines, which groups the entities of the host drawing and of
 * every external reference by the key that the GetElectricCircuitNumberInfo overloads build. Most
 * exits call GC.KeepAlive on the document before they return.
 */
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia
{
  /// <summary>
  /// ドキュメント
  /// </summary>
  public partial class Document : ValleLia.Databases.Document
  {
    #region メソッド

    /// <summary>
    /// Walks the odd route entries of the virtual wire and makes a line for each. A line comes from
    /// the centre line of a facility symbol if the entry resolves to one, or else from the entry's
    /// stored start and end points. The lines are oriented into a chain from the wire's start to
    /// its end, and the symbol lines are trimmed to their projections and crossings. The result is
    /// a flat point array made of the start point, then two points for each route pair, then the
    /// end point.
    /// </summary>
    ValleLia.Math.PointArray GetVirtualElectricWirePoints(uint externalID, IVirtualElectricWire virtualWire, [MarshalAs(UnmanagedType.U1)] bool revise)
    {
      Database db = Database;
      // A nonzero externalID reads routes from that external reference's database. If that
      // reference is not found, the result is an empty array.
      if (0 != externalID)
      {
        var item = Database.ExternalReferenceDatabases.Find(externalID);

        if (null == item)
        {
          // Keeps this document reachable up to the return, as most exits in this file do.
          GC.KeepAlive(this);
          return new ValleLia.Math.PointArray();
        }

        db = item.Database;
      }

      // These three lists are parallel and grow together: the line, whether it came from a
      // symbol's centre line (true) or from stored points (false), and the route pair index it
      // belongs to.
      List<ValleLia.Math.Line> lineArray = new List<ValleLia.Math.Line>();
      var firstLongArray = new List<bool>();
      var indexArray = new List<int>();
      // Only odd entries are read, and i / 2 gives the pair index, so i = 1, 3, 5 map to pairs 0,
      // 1, 2.
      for (int i = 1; i < virtualWire.RouteCount; i += 2)
      {
        var route = virtualWire[i];
        var routeKey = route.EntityKey;
        var symbol = db.FindEntity(routeKey) as FacilityEntity;

        if (null != symbol)
        {
          var lineSegment = symbol.GetRouteCenterLine();
          // This applies only when the host drawing is read and the route entry belongs to an
          // external reference. The centre line is then moved by the symbol's external base point
          // so that it lies in host coordinates.
          if (0 == externalID && 0 != route.ExternalID)
          {
            var xrefenrenceBasePoint = symbol.ExternalBasePoint;
            lineSegment.Move(xrefenrenceBasePoint);
          }

          lineArray.Add(lineSegment);
          firstLongArray.Add(true);
          indexArray.Add(i / 2);
        }
        else
        {
          // An entry with no symbol and with either stored point missing adds no line. Its pair
          // later gets two copies of the last reached point.
          var startPoint = route.StartPoint;
          var endPoint = route.EndPoint;
          if (null != startPoint && null != endPoint)
          {
            var lineSegment = new Line(startPoint.Value, endPoint.Value);
            lineArray.Add(lineSegment);
            firstLongArray.Add(false);
            indexArray.Add(i / 2);
          }
        }
      }

      // With no usable route lines, each end needs either a stored point or an entity that
      // resolves to a facility symbol, or the result is empty. When there is at least one line,
      // this check is skipped.
      if (lineArray.Count == 0)
      {
        var startPoint1 = virtualWire.StartPoint;
        if (null == startPoint1)
        {
          var startEntityKey = virtualWire.StartEntityKey;
          var startSymbol = db.FindEntity(startEntityKey) as FacilityEntity;
          if (null == startSymbol)
          {
            GC.KeepAlive(this);
            return new ValleLia.Math.PointArray();
          }
        }

        var endPoint1 = virtualWire.EndPoint;
        if (null == endPoint1)
        {
          var endEntityKey = virtualWire.EndEntityKey;
          var endSymbol = db.FindEntity(endEntityKey) as FacilityEntity;
          if (null == endSymbol)
          {
            GC.KeepAlive(this);
            return new ValleLia.Math.PointArray();
          }
        }
      }

      // These two ends are used for orientation, trimming and the first and last output points.
      var startPoint2 = GetVirtualElectricWireStartPoint(externalID, virtualWire);
      var endPoint2 = GetVirtualElectricWireEndPoint(externalID, virtualWire);

      // 近い方の配線記号の端点に繋げる
      var lastPoint = startPoint2;
      // Greedy orientation: each line is compared with its reversal, using lastPoint, the end of
      // the previous oriented line. For example, take a last line S (10,0) to E (0,0), with
      // lastPoint (0,0) and end (10,5). Normal costs 10 + 11.18 = 21.18 and reversed costs 0 + 5 =
      // 5, so the line becomes (0,0) to (10,0).
      for (int i = 0; i < lineArray.Count; ++i)
      {
        double distanceNormal;
        double distanceReversed;
        // The next line is not oriented yet, so each cost takes whichever of its ends is nearer.
        if (i + 1 != lineArray.Count)
        {
          var preLine = lineArray[i];
          var sucLine = lineArray[i + 1];
          double distance1 = lineArray[i].E.Distance(sucLine.S) + lastPoint.Distance(preLine.S);
          double distance2 = lineArray[i].E.Distance(sucLine.E) + lastPoint.Distance(preLine.S);
          double distance3 = lineArray[i].S.Distance(sucLine.S) + lastPoint.Distance(preLine.E);
          double distance4 = lineArray[i].S.Distance(sucLine.E) + lastPoint.Distance(preLine.E);
          distanceNormal = System.Math.Min(distance1, distance2);
          distanceReversed = System.Math.Min(distance3, distance4);
        }
        else
        {
          // The last line is scored against the wire's end point instead of a following line.
          var leftArray = lineArray[i];
          var rightArray1 = lineArray[i];
          distanceNormal = lastPoint.Distance(leftArray.S) + rightArray1.E.Distance(endPoint2);
          var rightArray2 = lineArray[i];
          var leftArray1 = lineArray[i];
          distanceReversed = lastPoint.Distance(rightArray2.E) + leftArray1.S.Distance(endPoint2);
        }

        // A tie keeps the stored direction.
        if (distanceNormal > distanceReversed)
        {
          var rightArray = lineArray[i];
          var leftArray = lineArray[i];
          var reversedLine = new Line(leftArray.E, rightArray.S);
          lineArray[i] = reversedLine;
        }

        var rightArray3 = lineArray[i];
        lastPoint = rightArray3.E;
      }

      // Only lines from symbol centre lines (flag true) are trimmed. Lines from stored points keep
      // their coordinates here.
      if (lineArray.Count >= 1)
      {
        // If the start point projects onto the first line within the segment, the line becomes the
        // projected point to whichever endpoint is nearer the next line's start, or nearer the
        // wire end when there is one line. On a tie, E is kept.
        if (firstLongArray[0])
        {
          var lineSegment = lineArray[0];
          var linePoint = lineSegment.Project(startPoint2);
          if (lineSegment.IsOnLine(linePoint))
          {
            var shortPoint = lineSegment.E;
            Point referencePoint;
            if (lineArray.Count >= 2)
            {
              Line leftArray = lineArray[1]; referencePoint = leftArray.S;
            }
            else
            {
              referencePoint = endPoint2;
            }

            var longPoint = lineSegment.S.Distance(referencePoint);
            var shortPoint1 = lineSegment.E;
            if (longPoint < shortPoint1.Distance(referencePoint))
            {
              shortPoint = lineSegment.S;
            }

            var projectLine = new Line(linePoint, shortPoint);
            lineArray[0] = projectLine;
          }
        }

        // This mirrors the first-line case at the end point. With a single line it works on the
        // line already trimmed above.
        if (firstLongArray[firstLongArray.Count - 1])
        {
          var lineSegment = lineArray[lineArray.Count - 1];
          var linePoint = lineSegment.Project(endPoint2);
          if (lineSegment.IsOnLine(linePoint))
          {
            var shortPoint = lineSegment.E;
            Point referencePoint;
            if (lineArray.Count >= 2)
            {
              Line leftArray = lineArray[lineArray.Count - 2]; referencePoint = leftArray.E;
            }
            else
            {
              referencePoint = startPoint2;
            }

            var longPoint = lineSegment.S.Distance(referencePoint);
            var shortPoint1 = lineSegment.E;
            if (longPoint < shortPoint1.Distance(referencePoint))
            {
              shortPoint = lineSegment.S;
            }

            var projectLine = new Line(shortPoint, linePoint);
            var index = lineArray.Count - 1;
            lineArray[index] = projectLine;
          }
        }

        // Each adjacent pair with at least one symbol line is cut to their crossing. The start of
        // line i moves to crossingPoint.S, and the end of line i - 1 moves to crossingPoint.E.
        // Each is cut only if it is a symbol line and IsOnLine accepts the point. If GetCrossPoint
        // returns false, both lines are left as they are.
        for (int i = 1; i < lineArray.Count; ++i)
        {
          if (firstLongArray[i] || firstLongArray[i - 1])
          {
            Line crossingPoint = default(Line);
            var leftArray = lineArray[i - 1];
            var rightArray = lineArray[i];
            if (rightArray.GetCrossPoint(leftArray, ref crossingPoint))
            {
              if (firstLongArray[i])
              {
                var leftArray1 = lineArray[i];
                if (leftArray1.IsOnLine(crossingPoint.S))
                {
                  var rightArray1 = lineArray[i];
                  var longLine = new Line(crossingPoint.S, rightArray1.E);
                  lineArray[i] = longLine;
                }
              }

              if (firstLongArray[i - 1])
              {
                var leftArray1 = lineArray[i - 1];
                if (leftArray1.IsOnLine(crossingPoint.E))
                {
                  var rightArray1 = lineArray[i - 1];
                  var shortLine = new Line(rightArray1.S, crossingPoint.E);
                  lineArray[i - 1] = shortLine;
                }
              }
            }
          }
        }
      }

      // 端点
      ValleLia.Math.PointArray points = new ValleLia.Math.PointArray();
      // The output always has 2 + 2 * (RouteCount / 2) points. For example, RouteCount 5 gives 2
      // pairs and 6 points, whether or not each pair produced a line.
      points.Add(startPoint2);
      var point = startPoint2;
      {
        int i = 0;
        int routeCount = virtualWire.RouteCount / 2;
        for (int j = 0; j < routeCount; ++j)
        {
          // indexArray ascends and j walks every pair, so j never passes indexArray[i]. A pair
          // with no line repeats the last reached point twice, which makes a zero-length segment.
          if (i >= lineArray.Count || j < indexArray[i])
          {
            points.Add(point);
            points.Add(point);
          }
          else
          {
            var lineSegment = lineArray[i];
            points.Add(lineSegment.S);
            var rightArray = lineArray[i];
            points.Add(rightArray.E);
            var leftArray = lineArray[i];
            // The next pair without a line continues from the end of this one.
            point = leftArray.E;
            ++i;
          }
        }
      }

      points.Add(endPoint2);
      GC.KeepAlive(this);
      return points;
    }

    /// <summary>
    /// Returns Point.Empty for null. Returns the base point for a symbol that is not a wire symbol,
    /// or for one with no machine wire data. Otherwise returns the base point raised by
    /// UpperLength in Z; for example, Z 3000 with UpperLength 200 gives 3200.
    /// </summary>
    Point GetElectricWireSymbolUpperPoint(FacilityEntity electricWireSymbol)
    {
      if (null == electricWireSymbol)
      {
        GC.KeepAlive(this);
        return Point.Empty;
      }

      if (!electricWireSymbol.IsElectricWireSymbol())
      {
        Point wirePoint = electricWireSymbol.BasePoint;
        GC.KeepAlive(this);
        return wirePoint;
      }

      // A wire symbol that is not a Machine, or a Machine with no ElectricWireSymbolData, falls
      // through to its plain base point.
      var machineSymbol = electricWireSymbol as Machine;
      if (null != machineSymbol && null != machineSymbol.ElectricWireSymbolData)
      {
        var wirePoint = machineSymbol.BasePoint;
        var newWirePoint = new Point(wirePoint.X, wirePoint.Y, wirePoint.Z + machineSymbol.ElectricWireSymbolData.UpperLength);
        GC.KeepAlive(this);
        return newWirePoint;
      }

      Point result = electricWireSymbol.BasePoint;
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// 配線記号の下部の座標を取得
    /// </summary>
    /// <param name="electricWireSymbol">配線記号</param>
    /// <returns>配線記号の下部の座標</returns>
    Point GetElectricWireSymbolLowerPoint(FacilityEntity electricWireSymbol)
    {
      // A null symbol gives Point.Empty, and a symbol that is not a wire symbol gives its
      // unchanged base point, the same as the upper-point method.
      if (null == electricWireSymbol)
      {
        GC.KeepAlive(this);
        return Point.Empty;
      }

      if (!electricWireSymbol.IsElectricWireSymbol())
      {
        Point wirePoint = electricWireSymbol.BasePoint;
        GC.KeepAlive(this);
        return wirePoint;
      }

      // Only a Machine with ElectricWireSymbolData is lowered. Any other wire symbol gives its
      // base point unchanged.
      var machineSymbol = electricWireSymbol as Machine;
      if (null != machineSymbol && null != machineSymbol.ElectricWireSymbolData)
      {
        var wirePoint = machineSymbol.BasePoint;
        // The lower point is LowerLength below Z; Z 3000 with LowerLength 200 gives 2800.
        var newWirePoint = new Point(wirePoint.X, wirePoint.Y, wirePoint.Z - machineSymbol.ElectricWireSymbolData.LowerLength);
        GC.KeepAlive(this);
        return newWirePoint;
      }

      Point result = electricWireSymbol.BasePoint;
      GC.KeepAlive(this);
      return result;
    }

    /// <summary>
    /// Syncs the board management info with three ID lists, in this order: removals, additions,
    /// then re-checks of the entities in backupEntityIDs. Any main-line management info found is
    /// updated along with it. After that, the per-circuit totals are rebuilt from the whole drawing
    /// and both infos are written back to their entities. Data link charts are refreshed when a
    /// write reports a change.
    /// </summary>
    public override void UpdateBoardManagementInfo(uint[] addEntityIDs, uint[] removeEntityIDs, uint[] backupEntityIDs)
    {
      var managementInformationSymbolEnity = database.FindEntity(typeof(ValleLia.Entities.Facility.ElectricBoardManagementInfo)) as ValleLia.Entities.Facility.ElectricBoardManagementInfo;
      // Without the board management entity or its info object, the method returns before doing
      // anything, including the chart refresh.
      if (null == managementInformationSymbolEnity)
      {
        GC.KeepAlive(this);
        return;
      }

      var managementInformation = managementInformationSymbolEnity.GetElectricBoardManagementInfo();
      if (null == managementInformation)
      {
        GC.KeepAlive(this);
        return;
      }

      // The main-line info is optional. Without it, board items are still deleted, but no main
      // lines or branches are removed.
      ValleLia.Tools.ElectricMainLineManagementInfo reference = null;
      ValleLia.Entities.Facility.ElectricMainLineManagementInfo referenceSymbolEntity;

      referenceSymbolEntity = database.FindEntity(typeof(ValleLia.Entities.Facility.ElectricMainLineManagementInfo)) as ValleLia.Entities.Facility.ElectricMainLineManagementInfo;
      if (null != referenceSymbolEntity)
      {
        reference = referenceSymbolEntity.GetElectricMainLineManagementInfo();
      }

      // Removed IDs are not looked up in the database; only their keys are passed to DeleteEntity.
      for (int i = 0; i < removeEntityIDs.Length; ++i)
      {
        var currentEntityID = removeEntityIDs[i];
        var boapelreBexKey = new EntityKey(currentEntityID);

        uint[] entityKeys16 = null;
        uint referenceEntityID = 0;
        uint baskSheetEntityID = 0;
        Int32 index = -1;

        // On success, DeleteEntity gives back the main-line key groups to drop, plus a branch
        // reference ID, sheet ID and index. A reference ID of 0 means there is no branch to
        // remove.
        if (managementInformation.DeleteEntity(boapelreBexKey, ref entityKeys16, ref referenceEntityID, ref baskSheetEntityID, ref index))
        {
          if (null != reference)
          {
            var entityKeys16s = entityKeys16;
            for (int j = 0; j < entityKeys16.Length; ++j)
            {
              var entityKeys = entityKeys16s[j];
              reference.RemoveMainLines(entityKeys);
            }

            if (referenceEntityID != 0)
            {
              reference.RemoveBranch(referenceEntityID, baskSheetEntityID, index);
            }
          }
        }
      }

      // An added entity is registered only if it is an electric board, it is not already in the
      // board items, and ConnectElParentMainLine is set. It then gets a new board item named after
      // it, linked to its key.
      for (int i = 0; i < addEntityIDs.Length; ++i)
      {
        var currentEntityID = addEntityIDs[i];
        var symbol = database.FindEntity(currentEntityID) as FacilityEntity;
        if (null != symbol && symbol.IsElBoard())
        {
          var boapelreBexKey = new EntityKey(currentEntityID);
          if (!managementInformation.ContainsBoardItems(boapelreBexKey) && symbol.ConnectElParentMainLine)
          {
            var boardID = managementInformation.AddBoardItem(symbol.ElBoardName);
            ElectricBoardManagementInfoBoardItem boardManagementInformation = null;
            if (managementInformation.TryGetBoardItem(boardID, ref boardManagementInformation))
            {
              var entityKey = new EntityKey(symbol.ID);
              boardManagementInformation.LinkEntity(entityKey);
            }
          }
        }
      }

      // Re-checks each listed entity that still exists against its current board state and
      // registration.
      var entityIDs = backupEntityIDs;
      for (int i = 0; i < entityIDs.Length; ++i)
      {
        var backupEntityID = entityIDs[i];
        var symbol = database.FindEntity(backupEntityID) as FacilityEntity;
        if (null != symbol)
        {
          var boapelreBexKey = new EntityKey(backupEntityID);
          // An entity that is no longer a board but is still registered is removed, with the same
          // main-line cleanup as the removal pass.
          if (!symbol.IsElBoard())
          {
            if (managementInformation.ContainsBoardItems(boapelreBexKey))
            {
              uint[] entityKeys16 = null;
              uint referenceEntityID = 0;
              uint baskSheetEntityID = 0;
              Int32 index = -1;
              if (managementInformation.DeleteEntity(boapelreBexKey, ref entityKeys16, ref referenceEntityID, ref baskSheetEntityID, ref index))
              {
                if (null != reference)
                {
                  var entityKeys16s = entityKeys16;
                  for (int j = 0; j < entityKeys16.Length; ++j)
                  {
                    var entityKeys = entityKeys16s[j];
                    reference.RemoveMainLines(entityKeys);
                  }

                  if (referenceEntityID != 0)
                  {
                    reference.RemoveBranch(referenceEntityID, baskSheetEntityID, index);
                  }
                }
              }
            }
          }
          else
          {
            // An unregistered board is added only if it connects to the parent main line, the same
            // rule as the additions pass.
            if (!managementInformation.ContainsBoardItems(boapelreBexKey))
            {
              if (symbol.ConnectElParentMainLine)
              {
                var boardID = managementInformation.AddBoardItem(symbol.ElBoardName);
                ElectricBoardManagementInfoBoardItem boardManagementInformation = null;
                if (managementInformation.TryGetBoardItem(boardID, ref boardManagementInformation))
                {
                  var entityKey = new EntityKey(symbol.ID);
                  boardManagementInformation.LinkEntity(entityKey);
                }
              }
            }
            else
            {
              UInt32Collection boardIDs = null;
              // For a registered board: if it is connected, every board item linked to its key
              // takes the current board name. If it is not connected, it is deleted, with the
              // main-line cleanup.
              if (managementInformation.BoardIDsOfEntityKeys.TryGetValue(boapelreBexKey, out boardIDs))
              {
                if (symbol.ConnectElParentMainLine)
                {
                  foreach (var boardID in boardIDs)
                  {
                    var boardManagementInformation = managementInformation.get_BoardItem(boardID);
                    if (null != boardManagementInformation)
                    {
                      boardManagementInformation.Name = symbol.ElBoardName;
                    }
                  }
                }
                else
                {
                  uint[] entityKeys16 = null;
                  uint referenceEntityID = 0;
                  uint baskSheetEntityID = 0;
                  Int32 referenceIndex = -1;

                  if (managementInformation.DeleteEntity(boapelreBexKey, ref entityKeys16, ref referenceEntityID, ref baskSheetEntityID, ref referenceIndex))
                  {
                    if (null != reference)
                    {
                      var entityKeys16s = entityKeys16;
                      for (int j = 0; j < entityKeys16.Length; ++j)
                      {
                        var entityKeys = entityKeys16s[j];
                        reference.RemoveMainLines(entityKeys);
                      }

                      if (referenceEntityID != 0)
                      {
                        reference.RemoveBranch(referenceEntityID, baskSheetEntityID, referenceIndex);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      // The totals are rebuilt from all circuits on every call, not only for the IDs passed in.
      managementInformation.SetAutoSumEquipmentInfos(this.CreateElectricBoardAutoSumEquipmentInfos());

      bool b1 = managementInformationSymbolEnity.SetElectricBoardManagementInfo(managementInformation);

      bool b2;
      // b2 is true when writing the main-line info succeeds or when its entity is in create or
      // edit status. It is false when there is no main-line info.
      if (null != reference)
      {
        var r = referenceSymbolEntity.SetElectricMainLineManagementInfo(reference);
        if (!r && !referenceSymbolEntity.IsStatusCreate && !referenceSymbolEntity.IsStatusEdit)
        {
          b2 = false;
        }
        else
        {
          b2 = true;
        }
      }
      else
      {
        b2 = false;
      }

      // The charts are also refreshed when the board management entity itself is among
      // backupEntityIDs, even if neither write changed anything.
      if (b1 || b2 || Array.IndexOf(backupEntityIDs, managementInformationSymbolEnity.ID) >= 0)
      {
        this.UpdateDataLinkCharts();
      }
    }

    /// <summary>
    /// 電気盤の名称一覧を取得
    /// </summary>
    /// <returns>電気盤の名称一覧</returns>
    public override List<string> GetElectricBoardNames()
    {
      // Names come from Command.GetElectricBoardNames over this document's database.
      List<string> names = Command.GetElectricBoardNames(this.database);
      GC.KeepAlive(this);
      return names;
    }

    /// <summary>
    /// 電気盤に繋がれている機器の取得
    /// </summary>
    /// <returns>機器一覧のキー・値</returns>
    public Dictionary<ElectricCircuitNumberInfo, DbEntityList> CreateElectricBoardConnectingMachines()
    {
      // 読み込み済みのシンボルから
      var connectingMachinesTable
          = new Dictionary<ElectricCircuitNumberInfo, DbEntityList>();

      // The same type array is passed to get_Entities for the host drawing and for each external
      // reference, so both are filtered alike.
      var types = new Type[] { typeof(SingleLine), typeof(Pipe), typeof(Duct), typeof(ElRack) };
      // The overload of GetElectricCircuitNumberInfo is picked by the loop variable's static type.
      // Here that is the FacilityEntity overload, with its extra board checks.
      foreach (FacilityEntity machineEntity in database.get_Entities(typeof(FacilityEntity), types))
      {
        var numberInfo = this.GetElectricCircuitNumberInfo(machineEntity);
        if (null != numberInfo)
        {
          DbEntityList list = null;
          // Entities share a list only when their ElectricCircuitNumberInfo keys are equal as
          // dictionary keys. Lists are created on first use, so no key has an empty list.
          if (!connectingMachinesTable.TryGetValue(numberInfo, out list))
          {
            list = new DbEntityList();
            connectingMachinesTable[numberInfo] = list;
          }

          list.Add(machineEntity);
        }
      }

      // Wires are collected through the ElectricWire overload, which needs only a board name and a
      // circuit number name.
      foreach (ElectricWire wireEntity in database.get_Entities(typeof(ElectricWire)))
      {
        var numberInfo = this.GetElectricCircuitNumberInfo(wireEntity);
        if (null != numberInfo)
        {
          DbEntityList list = null;
          if (!connectingMachinesTable.TryGetValue(numberInfo, out list))
          {
            list = new DbEntityList();
            connectingMachinesTable[numberInfo] = list;
          }

          list.Add(wireEntity);
        }
      }

      foreach (ElectricWireHeightSymbol electricWireHeightSymbolEntity in database.get_Entities(typeof(ElectricWireHeightSymbol)))
      {
        var numberInfo = this.GetElectricCircuitNumberInfo(electricWireHeightSymbolEntity);
        if (null != numberInfo)
        {
          DbEntityList list = null;
          if (!connectingMachinesTable.TryGetValue(numberInfo, out list))
          {
            list = new DbEntityList();
            connectingMachinesTable[numberInfo] = list;
          }

          list.Add(electricWireHeightSymbolEntity);
        }
      }

      // 外部参照から
      foreach (ValleLia.Databases.ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases)
      {
        // Each external reference is scanned with the same three queries. A key equal to a host
        // key adds to that host list after the host entities.
        foreach (FacilityEntity machinryEntity in item.Database.get_Entities(typeof(FacilityEntity), types))
        {
          var numberInfo = this.GetElectricCircuitNumberInfo(machinryEntity);
          if (null != numberInfo)
          {
            DbEntityList list = null;
            if (!connectingMachinesTable.TryGetValue(numberInfo, out list))
            {
              list = new DbEntityList();
              connectingMachinesTable[numberInfo] = list;
            }

            list.Add(machinryEntity);
          }
        }

        foreach (ElectricWire wireEntity in item.Database.get_Entities(typeof(ElectricWire)))
        {
          var numberInfo = this.GetElectricCircuitNumberInfo(wireEntity);
          if (null != numberInfo)
          {
            DbEntityList list = null;
            if (!connectingMachinesTable.TryGetValue(numberInfo, out list))
            {
              list = new DbEntityList();
              connectingMachinesTable[numberInfo] = list;
            }

            list.Add(wireEntity);
          }
        }

        foreach (ElectricWireHeightSymbol electricWireHeightSymbolEntity in item.Database.get_Entities(typeof(ElectricWireHeightSymbol)))
        {
          var numberInfo = GetElectricCircuitNumberInfo(electricWireHeightSymbolEntity);
          if (null != numberInfo)
          {
            DbEntityList list = null;
            if (!connectingMachinesTable.TryGetValue(numberInfo, out list))
            {
              list = new DbEntityList();
              connectingMachinesTable[numberInfo] = list;
            }

            list.Add(electricWireHeightSymbolEntity);
          }
        }
      }

      // The table is built fresh on each call, and its keys appear in the order they were first
      // met.
      GC.KeepAlive(this);
      return connectingMachinesTable;
    }

    /// <summary>
    /// 電気盤の回路ごとの機器集計を作成
    /// </summary>
    /// <returns>回路番号情報ごとの集計</returns>
    public override ElectricBoardManagementAutoSumEquipmentInfos CreateElectricBoardAutoSumEquipmentInfos()
    {
      // One total a circuit, over the equipment, wires and height symbols that name it (the
      // drawing's and its external references'). Only equipment carries loads; wires and height
      // symbols are listed by key.
      var infos = new ElectricBoardManagementAutoSumEquipmentInfos();
      // Each circuit gets a new info built from scratch. An existing entry for the same key in
      // infos is replaced.
      foreach (KeyValuePair<ElectricCircuitNumberInfo, DbEntityList> pair in this.CreateElectricBoardConnectingMachines())
      {
        var info = new ElectricBoardManagementAutoSumEquipmentInfo();
        foreach (DbEntity entity in pair.Value)
        {
          // The key includes ExternalID, so equal IDs from different external references stay
          // distinct.
          var key = new EntityKey(entity.ExternalID, entity.ID);
          var machine = entity as FacilityEntity;
          // ElectricWire is tested on its own, so a wire goes to the wire list even if it is also
          // a FacilityEntity. Only entities in MachineEntityList add text and numbers.
          if (machine == null || entity is ElectricWire)
          {
            info.WireAndFixtureEntityList.Add(key);
            continue;
          }
          info.MachineEntityList.Add(key);

          // The load name is the value of the machine's "名称" property.
          AddAutoSumText(info.LoadNames, machine.GetPropertyValue("名称"));
          AddAutoSumText(info.PartsCodes, machine.PartsCode);
          AddAutoSumText(info.PartsItemNames, machine.PartsItemName);
          AddAutoSumText(info.CircuitNumberSubscriptList, machine.ElCircuitNumberSubScript);
          AddAutoSumText(info.CircuitNumberSubscript2List, machine.ElCircuitNumberSubScript2);
          AddAutoSumText(info.CircuitNumberSubscript3List, machine.ElCircuitNumberSubScript3);
          AddAutoSumText(info.Phases, GetAutoSumParameter(machine, "ElPhase"));
          AddAutoSumText(info.ConstructionSections, GetAutoSumParameter(machine, "ElConstructionSection"));
          AddAutoSumText(info.StartMethods, GetAutoSumParameter(machine, "ElStartMethod"));

          // Loads of "1500" and "1500" make the dictionary {1500: 2} and add 3000 to
          // LoadCapacityVA. A missing or non-numeric value adds 0 and is not counted.
          info.LoadCapacityVA += AddAutoSumValue(info.LoadCapacityDictionaryVA, GetAutoSumParameter(machine, "ElLoadCapacityVA"));
          info.LoadCapacityW += AddAutoSumValue(info.LoadCapacityDictionaryW, GetAutoSumParameter(machine, "ElLoadCapacityW"));
          // Voltage is only counted per value. It has no running total.
          AddAutoSumValue(info.VoltageDictionary, GetAutoSumParameter(machine, "ElVoltage"));
          info.OpeRatedCurrentAllSum += AddAutoSumValue(info.OpeRatedCurrentDictionary, GetAutoSumParameter(machine, "ElOpeRatedCurrent"));
          info.OpeMaxCurrentAllSum += AddAutoSumValue(info.OpeMaxCurrentDictionary, GetAutoSumParameter(machine, "ElOpeMaxCurrent"));
        }
        infos[pair.Key] = info;
      }
      GC.KeepAlive(this);
      return infos;
    }

    /// <summary>
    /// Gives null when GetParameter reports failure. A parameter that exists but is empty comes
    /// back as it is, and the AddAutoSum helpers then skip it.
    /// </summary>
    private static string GetAutoSumParameter(FacilityEntity machine, string name)
    {
      string value = null;
      if (!machine.GetParameter(name, ref value))
      {
        return null;
      }
      return value;
    }

    /// <summary>
    /// 空でない文字列を重複なしで追加
    /// </summary>
    private static void AddAutoSumText(System.Collections.Specialized.StringCollection list, string text)
    {
      // StringCollection.Contains matches exact, case-sensitive strings, so "A" and "a" are both
      // kept.
      if (!string.IsNullOrEmpty(text) && !list.Contains(text))
      {
        list.Add(text);
      }
    }

    /// <summary>
    /// 数値を個数付きで追加し、加えた値を返す（空や数値でない文字列は 0）
    /// </summary>
    private static double AddAutoSumValue(Dictionary<double, int> counts, string text)
    {
      double value = 0;
      // Parsing uses the current culture's number format. For example, "2.2" is counted as 2.2,
      // while "" or "abc" return 0 and leave the dictionary unchanged.
      if (string.IsNullOrEmpty(text) || !double.TryParse(text, out value))
      {
        return 0;
      }
      int count = 0;
      // On a miss, TryGetValue leaves count at 0, so the first occurrence stores 1.
      counts.TryGetValue(value, out count);
      counts[value] = count + 1;
      return value;
    }

    /// <summary>
    /// 電気盤回路番号情報を取得する。
    /// </summary>
    /// <param name="electricWireHeightSymbolEntity">電気配線高さ記号</param>
    /// <returns>電気回路番号情報</returns>
    public ElectricCircuitNumberInfo GetElectricCircuitNumberInfo(ElectricWireHeightSymbol electricWireHeightSymbolEntity)
    {
      // The symbol must not be null. A missing board name or circuit number name means the symbol
      // has no circuit and is not grouped.
      var boardName = electricWireHeightSymbolEntity.BoardName;
      if (string.IsNullOrEmpty(boardName))
      {
        GC.KeepAlive(this);
        return null;
      }

      var numberName = electricWireHeightSymbolEntity.CircuitNumberName;
      if (string.IsNullOrEmpty(numberName))
      {
        GC.KeepAlive(this);
        return null;
      }

      // A null subscript is stored as "", so null and empty subscripts give equal field values.
      var numberSubScript = electricWireHeightSymbolEntity.CircuitNumberSubScript;
      if (string.IsNullOrEmpty(numberSubScript))
      {
        numberSubScript = "";
      }

      var numberInfo = new ElectricCircuitNumberInfo(boardName,
                                                      electricWireHeightSymbolEntity.CircuitType,
                                                      numberName,
                                                      numberSubScript);
      GC.KeepAlive(this);
      return numberInfo;
    }

    /// <summary>
    /// 電気盤回路番号情報を取得する。
    /// </summary>
    /// <param name="wireEntity">配線</param>
    /// <returns>電気回路番号情報</returns>
    public ElectricCircuitNumberInfo GetElectricCircuitNumberInfo(ElectricWire wireEntity)
    {
      // Same rules as the height symbol overload: board name and circuit number name are required,
      // and the subscript defaults to "".
      var boardName = wireEntity.BoardName;
      if (string.IsNullOrEmpty(boardName))
      {
        GC.KeepAlive(this);
        return null;
      }

      var numberName = wireEntity.CircuitNumberName;
      if (string.IsNullOrEmpty(numberName))
      {
        GC.KeepAlive(this);
        return null;
      }

      string numberSubScript = wireEntity.CircuitNumberSubScript;
      if (string.IsNullOrEmpty(numberSubScript))
      {
        numberSubScript = "";
      }

      var numberInfo = new ElectricCircuitNumberInfo(boardName,
                                                      wireEntity.CircuitType,
                                                      numberName,
                                                      numberSubScript);
      GC.KeepAlive(this);
      return numberInfo;
    }

    /// <summary>
    /// 電気盤回路番号情報を取得する。
    /// </summary>
    /// <param name="machineEntity">機器</param>
    /// <returns>電気回路番号情報</returns>
    public ElectricCircuitNumberInfo GetElectricCircuitNumberInfo(FacilityEntity machineEntity)
    {
      // Each of these checks must pass before the board name and number are read: circuit info
      // present, parent-board property enabled, and not a board itself.
      if (!machineEntity.HasElCircuitNumberInfo)
      {
        GC.KeepAlive(this);
        return null;
      }

      if (!machineEntity.EnablePropertyElParentBoard)
      {
        GC.KeepAlive(this);
        return null;
      }

      // Boards are excluded, so a board is never counted as a load on a circuit.
      if (machineEntity.IsElBoard())
      {
        GC.KeepAlive(this);
        return null;
      }

      // The key uses the parent board name, not the entity's own board name.
      var boardName = machineEntity.ElParentBoardName;
      if (string.IsNullOrEmpty(boardName))
      {
        GC.KeepAlive(this);
        return null;
      }

      var numberName = machineEntity.ElCircuitNumberName;
      if (string.IsNullOrEmpty(numberName))
      {
        GC.KeepAlive(this);
        return null;
      }

      // The key is built with ElCircuitType and the subscript. The "" default matches the other
      // overloads.
      var numberSubScript = machineEntity.ElCircuitNumberSubScript;
      if (string.IsNullOrEmpty(numberSubScript))
      {
        numberSubScript = "";
      }

      var numberInfo = new ElectricCircuitNumberInfo(boardName,
                                                      machineEntity.ElCircuitType,
                                                      numberName,
                                                      numberSubScript);
      GC.KeepAlive(this);
      return numberInfo;
    }

    /// <summary>
    /// 部品集計一覧を取得する。
    /// </summary>
    /// <returns>部品集計一覧</returns>
    public override string[] GetRoomSpecificationPartsCodes()
    {
      // The cache is rebuilt only when the invalid flag is set. Otherwise keys are read from the
      // existing cache.
      if (roomSpecificationCacheInvalid)
      {
        UpdateRoomSpecificationCache();
      }

      // Keys are ordered with NumericalSortComparer.Default rather than plain string order.
      string[] keys = roomSpecificationKeyedEquipmentsCache.GetSortedKeys(NumericalSortComparer.Default);
      GC.KeepAlive(this);
      return keys;
    }

    #endregion
  }
}
