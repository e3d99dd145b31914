/*
 * Holds the 3D piping items of a model, keyed by item ID, and repairs their geometry and sizes in
 * passes over the whole graph; each pass follows every item's Connections list of neighbour IDs.
 * CorrectPipe first aligns item vectors and merges connected pipes that can join. It then snaps
 * elbow angles and walks each connected system from a chosen end item, pulling neighbouring ports
 * together. CorrectSize can spread piping-info IDs and turn selected runs into spiral ducts; it
 * then sizes items, replaces in-line blocks between matching pipes with sockets, can unify sizes
 * per run, copies insulation thickness and sets tee sizes. XMpLantItemsCreator reads an XML file
 * into one such collection per model ID.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using ValleLia.Math;
using SpreadsheetGear;

namespace ValleLia.Tools
{
    /// <summary>
    /// PLANTの３D配管装置のリスト
    /// </summary>
    public class XMpLantItems : Dictionary<int, XMpLantItem>
    {
        /// <summary>
        /// 配管の形状を補正する
        /// </summary>
        public void CorrectPipe(double epsAngle, [MarshalAs(UnmanagedType.U1)]bool correctTilt, [MarshalAs(UnmanagedType.U1)]bool useMaxSize)
        {
            // Vectors are straightened first, because the merge and the elbow snapping below
            // compare directions against epsAngle.
            foreach (XMpLantItem item in Values)
            {
                item.CorrectVector(epsAngle, correctTilt);
            }
            // Merging runs before position correction, so that the later walk sees one pipe per
            // straight run rather than several short segments.
            ConnectPipes(epsAngle, correctTilt);

            // Elbow legs are re-aimed before CorrectPositions, so the port alignment that follows
            // works from the snapped directions.
            CorrectElbowAngle(epsAngle);
            CorrectPositions();
        }

        /// <summary>
        /// IDを入れ替える
        /// </summary>
        public void ReplaceID(int oldID, int newID)
        {
            // Rewrites every reference to oldID in all items' connection data, so that an absorbed
            // or replaced item is no longer pointed to by its old ID.
            foreach (XMpLantItem item in Values)
            {
                item.ReplaceID(oldID, newID);
            }
        }

        /// <summary>
        /// サイズに関して調整する
        /// </summary>
        public void CorrectSize(OutsideSizeTable outsideSizeTable, SizeTable sizeTable, [MarshalAs(UnmanagedType.U1)]bool useInsulationThickness, [MarshalAs(UnmanagedType.U1)]bool useMaxSize, double epsAngle, [MarshalAs(UnmanagedType.U1)]bool isPipingInfo, int[] spiralDuctPipingIDs)
        {
            // Piping-info IDs are unified over each connected run before the spiral-duct
            // conversion, because the conversion chooses items by their PipingInfoID.
            if (isPipingInfo)
            {
                CorrectPipingInfo();
            }
            // The conversion swaps item objects in the dictionary, so it must run before the
            // per-item sizing loop below, which then sizes the new objects.
            ConvertPipeToSpiralDuct(spiralDuctPipingIDs);

            foreach (XMpLantItem item in Values)
            {
                // Per-item sizing comes before BlockToSocket, because new sockets copy their size
                // and insulation from the adjacent pipe.
                item.CorrectSize(outsideSizeTable, sizeTable, useInsulationThickness, isPipingInfo);
            }
            // When useMaxSize is set, pipes of different sizes on either side of a block can still
            // be joined by a socket; the max-size pass below then evens out the run.
            BlockToSocket(epsAngle, useMaxSize);

            if (useMaxSize == true)
            {
                CorrectMaxSize();
            }

            // Gives each non-route, non-block item the insulation of its route neighbours. The
            // value ends up as the last route neighbour's thickness, unless a neighbour with zero
            // is met, which ends the search with zero. Example: neighbours at 25 then 30 give 30;
            // at 25 then 0 give 0.
            if (useInsulationThickness == true)
            {
                foreach (XMpLantItem item1 in Values)
                {
                    if (item1.IsRoute == false && item1.XMpLantItemType != XMpLantItemTypes.Block)
                    {
                        foreach (XMpLantItem item2 in GetConnections(item1))
                        {
                            if (item2.IsRoute == true)
                            {
                                item1.InsulationThickness = item2.InsulationThickness;
                                if (item2.InsulationThickness == 0)
                                {
                                    // A zero-thickness route neighbour wins over any other, so the
                                    // search stops here.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Tee sizes are read from the connected pipes last, after every size change above has
            // been made.
            UpdateTeeSize();
        }

        /// <summary>
        /// 最大サイズに合わせる
        /// </summary>
        public void CorrectMaxSize()
        {
            // With useMaxSize, runs are bounded by blocks and tees, and every item in a run takes
            // the largest size found in it.
            CorrectMaxSizeAndPipingInfo(true, false);
        }

        /// <summary>
        /// 配管情報に合わせる
        /// </summary>
        public void CorrectPipingInfo()
        {
            // With only isPipingInfo set, there are no type boundaries, so a run spans the whole
            // connected system and receives one PipingInfoID.
            CorrectMaxSizeAndPipingInfo(false, true);
        }

        /// <summary>
        /// 最大サイズ、配管情報に合わせる
        /// </summary>
        private void CorrectMaxSizeAndPipingInfo([MarshalAs(UnmanagedType.U1)]bool useMaxSize, [MarshalAs(UnmanagedType.U1)]bool isPipingInfo)
        {
            // Shared across all seeds, so each item joins at most one run and is never written by
            // two runs in one call.
            Int32Collection exists = new Int32Collection();

            foreach (XMpLantItem item in Values)
            {
                if (exists.Contains(item.ID) == true)
                {
                    continue;
                }
                // In max-size mode, blocks and tees split runs, so they never seed a run of their
                // own.
                if (useMaxSize == true && (item.XMpLantItemType == XMpLantItemTypes.Block || item.XMpLantItemType == XMpLantItemTypes.Tee || item.XMpLantItemType == XMpLantItemTypes.SpiralDuctTee))
                {
                    continue;
                }

                // The running winner starts as the seed and is replaced by larger items while the
                // run is collected.
                double maxSize = item.Size;
                double insulationThickness = item.InsulationThickness;
                int pipingInfoID = item.PipingInfoID;

                List<XMpLantItem> list = new List<XMpLantItem>();
                list.Add(item);
                exists.Add(item.ID);

                // Iterative depth-first walk over connection IDs; a null from GetItem, for an ID
                // not in the dictionary, is just skipped.
                Stack<int> stack = new Stack<int>();
                foreach (int id in item.Connections)
                {
                    stack.Push(id);
                }

                while (stack.Count > 0)
                {
                    XMpLantItem item2 = GetItem(stack.Pop());
                    if (item2 == null)
                    {
                        continue;
                    }
                    if (exists.Contains(item2.ID) == true)
                    {
                        continue;
                    }
                    // Boundary items are skipped without being marked as visited, so neighbouring
                    // runs can still reach them, and they are never resized here.
                    if (useMaxSize == true && (item2.XMpLantItemType == XMpLantItemTypes.Block || item2.XMpLantItemType == XMpLantItemTypes.Tee))
                    {
                        continue;
                    }
                    if (useMaxSize == true && (item2.XMpLantItemType == XMpLantItemTypes.Block || item2.XMpLantItemType == XMpLantItemTypes.Tee || item2.XMpLantItemType == XMpLantItemTypes.SpiralDuctTee))
                    {
                        continue;
                    }

                    list.Add(item2);
                    exists.Add(item2.ID);

                    if (isPipingInfo == true)
                    {
                        // While the winner has no piping info (-1), any item that has an ID takes
                        // over even if it is smaller. Example: seed size 50 with ID -1, then
                        // neighbour size 25 with ID 7: the winner becomes size 25 with ID 7.
                        if (pipingInfoID == -1)
                        {
                            if (item2.PipingInfoID != -1 || item2.Size > maxSize || (item2.Size == maxSize && item2.InsulationThickness > insulationThickness))
                            {
                                maxSize = item2.Size;
                                insulationThickness = item2.InsulationThickness;
                                pipingInfoID = item2.PipingInfoID;
                            }
                        }
                        else
                        {
                            // Once the winner has a piping-info ID, only items that also have one
                            // can replace it, and only if larger or of equal size with thicker
                            // insulation.
                            if (item2.PipingInfoID != -1 && (item2.Size > maxSize || (item2.Size == maxSize && item2.InsulationThickness > insulationThickness)))
                            {
                                maxSize = item2.Size;
                                insulationThickness = item2.InsulationThickness;
                                pipingInfoID = item2.PipingInfoID;
                            }
                        }
                    }
                    else
                    {
                        // Plain max-size rule: a larger size wins, and on equal size the thicker
                        // insulation wins.
                        if (item2.Size > maxSize || (item2.Size == maxSize && item2.InsulationThickness > insulationThickness))
                        {
                            maxSize = item2.Size;
                            insulationThickness = item2.InsulationThickness;
                        }
                    }

                    foreach (int id in item2.Connections)
                    {
                        if (exists.Contains(id) == false)
                        {
                            stack.Push(id);
                        }
                    }
                }

                foreach (XMpLantItem item3 in list)
                {
                    // Sizes below 0.001 are treated as unknown and are not spread over the run.
                    if (useMaxSize == true && maxSize > 0.001)
                    {
                        item3.Size = maxSize;
                        item3.InsulationThickness = insulationThickness;
                    }
                    if (isPipingInfo == true)
                    {
                        item3.PipingInfoID = pipingInfoID;
                    }
                }
            }
        }

        /// <summary>
        /// ID番号から装置を取得する
        /// </summary>
        public XMpLantItem GetItem(int id)
        {
            // Returns null instead of throwing when the ID is absent; callers across this class
            // rely on that for -1 and for removed IDs.
            XMpLantItem item = null;
            if (TryGetValue(id, out item) == true)
            {
                return item;
            }
            return null;
        }

        /// <summary>
        /// 接続している装置を取得する
        /// </summary>
        public List<XMpLantItem> GetConnections(XMpLantItem item)
        {
            // Neighbour IDs with no matching item are dropped, so the list can be shorter than
            // Connections.
            List<XMpLantItem> list = new List<XMpLantItem>();

            foreach (int id in item.Connections)
            {
                XMpLantItem item2 = GetItem(id);
                if (item2 != null)
                {
                    list.Add(item2);
                }
            }

            return list;
        }

        /// <summary>
        /// 弁のハンドルの向きを修正する
        /// </summary>
        public void CorrectHandleVector(double epsAngle)
        {
            foreach (XMpLantItem item in Values)
            {
                // Only valves are handled; the indexing below expects each valve to have at least
                // two connection entries.
                XMpLantValve valve = item as XMpLantValve;
                if (valve != null)
                {
                    // The valve is aligned to its two neighbours only when both exist; the handle
                    // is corrected in either case.
                    if (ContainsKey(valve.Connections[0]) == true && ContainsKey(valve.Connections[1]) == true)
                    {
                        valve.CorrectVectorByPipe(this[valve.Connections[0]], this[valve.Connections[1]], epsAngle);
                    }
                    valve.CorrectHandleVector();
                }
            }
        }

        /// <summary>
        /// 配管をスパイラルダクトに変換する
        /// </summary>
        public void ConvertPipeToSpiralDuct(int[] spiralDuctPipingIDs)
        {
            // Replacements and removals are gathered first and applied after the scan, so the
            // dictionary is not changed while its keys are being enumerated.
            XMpLantItem item2;
            Dictionary<int, XMpLantItem> dictionary = new Dictionary<int, XMpLantItem>();
            List<int> removeIDs = new List<int>();

            foreach (int key in Keys)
            {
                XMpLantItem item = this[key];
                if (item != null)
                {
                    int pipingInfoID = item.PipingInfoID;
                    // Array.IndexOf throws on a null array, so spiralDuctPipingIDs must be
                    // non-null once any item has a piping-info ID.
                    if (pipingInfoID != -1 && System.Array.IndexOf(spiralDuctPipingIDs, pipingInfoID) >= 0)
                    {
                        item2 = null;

                        if (item is XMpLantPipe)
                        {
                            item2 = new XMpLantSpiralDuct();
                        }
                        else if (item is XMpLantPipeBend)
                        {
                            item2 = new XMpLantSpiralDuctBend();
                        }
                        else if (item is XMpLantTee)
                        {
                            item2 = new XMpLantSpiralDuctTee();
                        }
                        else if (item is XMpLantReducer)
                        {
                            item2 = new XMpLantSpiralDuctReducer();
                        }
                        else if (item is XMpLantFlange)
                        {
                            // Flanges on spiral-duct runs are not converted; they are removed from
                            // the collection.
                            removeIDs.Add(item.ID);
                        }

                        if (item2 != null)
                        {
                            // The new spiral-duct object takes the old item's data and is stored
                            // under the same key, so existing connection IDs still resolve.
                            item2.Copy(item);
                            dictionary[key] = item2;
                        }
                    }
                }
            }

            foreach (int key in dictionary.Keys)
            {
                this[key] = dictionary[key];
            }

            foreach (int id in removeIDs)
            {
                Remove(id);
            }
        }

        /// <summary>
        /// パイプ同士を接続する
        /// </summary>
        private void ConnectPipes(double epsAngle, [MarshalAs(UnmanagedType.U1)]bool correctTilt)
        {
            // Snapshot of the values, because merged pipes are removed from the dictionary during
            // the loop.
            List<XMpLantItem> items = new List<XMpLantItem>();
            foreach (XMpLantItem item in Values)
            {
                items.Add(item);
            }

            for (int j = 0; j < items.Count; j++)
            {
                XMpLantItem item = items[j];
                if (item.IsRoute == false)
                {
                    continue;
                }
                // Skips snapshot entries that were absorbed into another pipe earlier in this
                // loop.
                if (ContainsKey(item.ID) == false)
                {
                    continue;
                }

                // The cast assumes every route item is an XMpLantPipe.
                XMpLantPipe pipe = item as XMpLantPipe;
                for (int i = 0; i < pipe.Connections.Count; i++)
                {
                    XMpLantItem connectItem = null;
                    if (TryGetValue(item.Connections[i], out connectItem) == false || connectItem.IsRoute == false)
                    {
                        continue;
                    }
                    XMpLantPipe connectPipe = connectItem as XMpLantPipe;

                    if (pipe.CanConnect(connectPipe, epsAngle) == true)
                    {
                        // The neighbour is absorbed into this pipe, and the merged pipe's vector
                        // is corrected again because its extent has changed.
                        pipe.Connect(connectPipe);
                        pipe.CorrectVector(epsAngle, correctTilt);

                        Remove(connectPipe.ID);

                        int oldID = connectPipe.ID;
                        int newID = pipe.ID;

                        // References to the absorbed pipe are redirected to the surviving pipe,
                        // both in the live items and in the snapshot, which still holds the
                        // removed pipe.
                        ReplaceID(oldID, newID);
                        foreach (XMpLantItem item2 in items)
                        {
                            item2.ReplaceID(oldID, newID);
                        }

                        // Tests the same connection slot again after the merge has rewritten the
                        // connections, so further pipes that can join are merged one after
                        // another.
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// 接続されている装置の位置を調整する
        /// </summary>
        private void CorrectPositions()
        {
            // Each connected system is processed once. The walk starts from its end item (see
            // GetConnectionsStart), so corrections spread outward from one fixed end.
            Int32Collection exists = new Int32Collection();
            foreach (XMpLantItem item in Values)
            {
                if (exists.Contains(item.ID) == false)
                {
                    XMpLantItem corner = GetConnectionsStart(item);
                    if (exists.Contains(corner.ID) == false)
                    {
                        exists.Add(corner.ID);
                        CorrectPosition(corner, exists);
                    }
                }
            }
        }

        /// <summary>
        /// 接続されている装置の位置を調整する
        /// </summary>
        private void CorrectPosition(XMpLantItem item, Int32Collection exists)
        {
            // Recursive depth-first walk; an item is never moved again once visited, so positions
            // spread from the start item toward the far ends.
            for (int i = 0; i < item.Connections.Count; i++)
            {
                if (exists.Contains(item.Connections[i]) == false)
                {
                    XMpLantItem item2 = GetItem(item.Connections[i]);
                    if (item2 != null)
                    {
                        // Pipe ends are stretched or trimmed to meet first, then the neighbour is
                        // moved so that the two ports coincide.
                        ExtendPipe(item, item2);
                        if (item.XMpLantItemType != XMpLantItemTypes.Block && item2.XMpLantItemType != XMpLantItemTypes.Block)
                        {
                            // Shifts are made only if the neighbour lists this item among its own
                            // connections.
                            int no = item2.GetConnetNo(item.ID);
                            if (no >= 0)
                            {
                                Point point1 = item.GetConnetPoint(item2.ID);
                                Point point2 = item2.GetConnetPoint(item.ID);
                                // Example: this item's port at (100,0,0) and the neighbour's at
                                // (98,0,0) give dif (2,0,0), so the neighbour moves +2 in X.
                                Point dif = point1 - point2;
                                if (dif.IsNear() == false)
                                {
                                    item2.Move(dif);
                                }
                            }
                        }

                        // Marked as visited before recursing, so cycles in the connection graph
                        // end the walk.
                        exists.Add(item2.ID);

                        CorrectPosition(item2, exists);
                    }
                }
            }
        }

        /// <summary>
        /// パイプを伸ばす
        /// </summary>
        private void ExtendPipe(XMpLantItem item1, XMpLantItem item2)
        {
            // Acts only when at least one side is a route item; two non-route items are left
            // alone.
            if (item1.IsRoute == true || item2.IsRoute == true)
            {
                if ((item1.XMpLantItemType == XMpLantItemTypes.Pipe && item2.XMpLantItemType == XMpLantItemTypes.Pipe) || (item1.XMpLantItemType == XMpLantItemTypes.SpiralDuct && item2.XMpLantItemType == XMpLantItemTypes.SpiralDuct))
                {
                    XMpLantPipe pipe1 = item1 as XMpLantPipe;
                    XMpLantPipe pipe2 = item2 as XMpLantPipe;

                    Line line = new Line(); ;

                    Point vector1 = pipe1.Vector;
                    Point vector2 = pipe2.Vector;
                    // Both pipes are treated as infinite lines through their start and end points
                    // to find where they meet.
                    Point p2 = pipe2.EndPoint;
                    Point p1 = pipe2.Position.Location;

                    Point p = pipe1.EndPoint;
                    Point q = pipe1.Position.Location;
                    // From the use below, line.S is the meeting point on pipe1's line and line.E
                    // is the one on pipe2's line.
                    if (Line.GetCrossPoint(q, p, p1, p2, ref line) == true)
                    {

                        Line line1 = pipe1.GetLine();
                        Line line2 = pipe2.GetLine();
                        // Connection slot 0 means the start of the pipe touches the other pipe, so
                        // the start moves; otherwise the end moves.
                        if (pipe1.GetConnetNo(pipe2.ID) == 0)
                        {
                            line1.S = line.S;
                        }
                        else
                        {
                            line1.E = line.S;
                        }
                        if (pipe2.GetConnetNo(pipe1.ID) == 0)
                        {
                            line2.S = line.E;
                        }
                        else
                        {
                            line2.E = line.E;
                        }

                        Point vec1 = line1.Vector;
                        // Applied only if neither pipe would reverse. Example: pipe1 from (0,0,0)
                        // to (10,0,0) meeting a pipe2 at X=12 gets its end moved to (12,0,0) and
                        // still points along +X; a meeting point behind a pipe's far end would
                        // flip it, and nothing changes.
                        if (vec1.ComponentsOfVector(vector1) > 0)
                        {
                            Point vec2 = line2.Vector;
                            if (vec2.ComponentsOfVector(vector2) > 0)
                            {
                                pipe1.SetLine(line1);
                                pipe2.SetLine(line2);
                            }
                        }
                    }

                }
                else
                {
                    // Swaps the two so that item1 is the route pipe whose end gets adjusted.
                    if (item2.IsRoute == true)
                    {
                        XMpLantItem temp = item1;
                        item1 = item2;
                        item2 = temp;
                    }
                    XMpLantPipe pipe1 = item1 as XMpLantPipe;
                    Point point1 = item2.GetConnetPoint(item1.ID);
                    Point p = pipe1.EndPoint;
                    // The other item's port is projected onto the pipe's axis, so the pipe changes
                    // length without changing direction.
                    Point point2 = Line.Project(pipe1.Position.Location, p, point1);
                    if (pipe1.GetConnetNo(item2.ID) == 0)
                    {
                        Point q = point2;
                        pipe1.Position.Location = q;
                    }
                    else
                    {
                        pipe1.EndPoint = point2;
                    }

                }
            }
        }

        /// <summary>
        /// 系統の一番端に当たる装置を取得する
        /// </summary>
        private XMpLantItem GetConnectionsStart(XMpLantItem checkItem)
        {
            // Breadth-first search over the connected system; negative connection IDs, such as -1
            // for an open port, are not followed.
            XMpLantItem startItem = null;
            Point startPoint = new Point();

            List<int> list = new List<int>();
            list.Add(checkItem.ID);

            Int32Collection exists = new Int32Collection();

            for (int j = 0; j < list.Count; j++)
            {
                int index = list[j];
                if (exists.Contains(index) == false)
                {
                    exists.Add(index);
                    XMpLantItem item = GetItem(index);
                    if (item == null)
                    {
                        continue;
                    }
                    if (item.IsEdgeItem() == true)
                    {
                        Point p = new Point();
                        // For an edge item with two connections, the point of its open (-1) slot
                        // is compared; for any other edge item, its position.
                        if (item.Connections.Count == 2)
                        {
                            p = item.GetConnetPoint(-1);
                        }
                        else
                        {
                            p = item.Position.Location;
                        }

                        if (startItem == null)
                        {
                            startItem = item;
                            startPoint = p;
                        }
                        else
                        {
                            // Picks the lowest edge item in Z; on near-equal Z, the one closest to
                            // the origin in XY. Example: candidates at Z 0 and Z 3000 give Z 0;
                            // two at Z 0 with XY distances 500 and 200 give the 200 one.
                            if (Calc.IsNearValue(p.Z, startPoint.Z) == true)
                            {
                                if (p.LengthXY() < startPoint.LengthXY())
                                {
                                    startItem = item;
                                    startPoint = p;
                                }
                            }
                            else
                            {
                                if (p.Z < startPoint.Z)
                                {
                                    startItem = item;
                                    startPoint = p;
                                }
                            }
                        }
                    }

                    foreach (int connectionID in item.Connections)
                    {
                        if ((exists.Contains(connectionID) == false) && (connectionID >= 0))
                        {
                            list.Add(connectionID);
                        }
                    }
                }
            }

            // With no edge item, as in a closed loop, the item passed in is used as the start.
            if (startItem == null)
            {
                return checkItem;
            }
            return startItem;
        }

        /// <summary>
        /// 配管パーツをソケットへ変換する
        /// </summary>
        private void BlockToSocket(double epsAngle, [MarshalAs(UnmanagedType.U1)]bool useMaxSize)
        {
            // New socket IDs are taken above the largest existing ID, so they never collide with
            // existing keys.
            int maxID = 0;
            foreach (XMpLantItem item in Values)
            {
                maxID = (maxID <= item.ID) ? (item.ID) : (maxID);
            }

            // Snapshot, because sockets are added to the dictionary during the loop.
            List<XMpLantItem> allList = new List<XMpLantItem>();
            foreach (XMpLantItem item in Values)
            {
                allList.Add(item);
            }

            foreach (XMpLantItem item in allList)
            {
                if (item.XMpLantItemType == XMpLantItemTypes.Block)
                {
                    List<XMpLantItem> list = GetConnections(item);
                    List<XMpLantPipe> pipes = new List<XMpLantPipe>();
                    // Only route neighbours are candidates for joining through a socket.
                    foreach (XMpLantItem item2 in list)
                    {
                        if (item2.IsRoute == true)
                        {
                            pipes.Add(item2 as XMpLantPipe);
                        }
                    }

                    for (int i = 0; i < pipes.Count - 1; i++)
                    {
                        for (int j = i + 1; j < pipes.Count; j++)
                        {
                            Point pHD_VECTOR = pipes[j].Vector;
                            // A pair qualifies when the two directions are parallel and the sizes
                            // match, or sizes may differ because max sizing follows.
                            if (Point.IsParallel(pipes[i].Vector, pHD_VECTOR, epsAngle) == true && (useMaxSize == true || Calc.IsNearValue(pipes[i].Size, pipes[j].Size) == true))
                            {
                                Point vec = pipes[i].Vector;
                                Point point1 = pipes[j].Position.Location;
                                Point dif = pipes[i].Position.Location - point1;
                                // The offset between the two start points must also run along the
                                // axis, so the pipes are collinear and not just side by side.
                                if (Point.IsParallel(dif.UnitVector(), vec, epsAngle) == true)
                                {
                                    maxID++;

                                    XMpLantSocket socket;
                                    if (pipes[i].IsSpiralDuct && pipes[j].IsSpiralDuct)
                                    {
                                        socket = new XMpLantSpiralDuctSocket();
                                    }
                                    else
                                    {
                                        socket = new XMpLantSocket();
                                    }
                                    socket.ID = maxID;
                                    int conf = item.ID;
                                    Point point2 = pipes[j].GetConnetPoint(conf);
                                    int conf2 = item.ID;
                                    // The socket sits midway between the two ports that faced the
                                    // block, and its axis runs from pipe i's center toward pipe
                                    // j's.
                                    Point q = (pipes[i].GetConnetPoint(conf2) + point2) * 0.5;
                                    socket.Position.Location = q;

                                    Point point3 = pipes[i].CenterPoint;
                                    point1 = pipes[j].CenterPoint;
                                    Point dif2 = point1 - point3;
                                    Point p = dif2.UnitVector();
                                    socket.Position.Axis = p;
                                    socket.CorrectVector(epsAngle, false);
                                    // Size, insulation and piping info are taken from pipe i.
                                    socket.Size = pipes[i].Size;
                                    socket.InsulationThickness = pipes[i].InsulationThickness;
                                    socket.PipingInfoID = pipes[i].PipingInfoID;

                                    int idN = socket.ID;
                                    int idO = item.ID;
                                    // The two pipes now point to the socket instead of the block,
                                    // and the block's slots for them become -1 (open).
                                    pipes[i].ReplaceID(idO, idN);
                                    int id = pipes[i].ID;
                                    socket.Connections.Add(id);

                                    int idN2 = socket.ID;
                                    int idO2 = item.ID;
                                    pipes[j].ReplaceID(idO2, idN2);
                                    int id2 = pipes[j].ID;
                                    socket.Connections.Add(id2);

                                    item.ReplaceID(pipes[i].ID, -1);
                                    item.ReplaceID(pipes[j].ID, -1);

                                    // j is removed first since j > i, so index i is still valid.
                                    // Then i-- together with the break makes the outer i++ test
                                    // the same index again. Example: [A,B,C,D] pairing A with C
                                    // leaves [B,D], and the next check starts at B.
                                    pipes.RemoveAt(j);
                                    pipes.RemoveAt(i);
                                    i--;
                                    j--;

                                    this[socket.ID] = socket;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// エルボの辺の接続を修正する
        /// </summary>
        private void CorrectElbowAngle(double epsAngle)
        {
            // Only elbows whose angle is near 90 or 45 are snapped; other angles are left
            // unchanged. Example: 88 with epsAngle 3 becomes 90, while 60 is skipped.
            foreach (XMpLantItem item in Values)
            {
                if (item.XMpLantItemType == XMpLantItemTypes.PipeBend || item.XMpLantItemType == XMpLantItemTypes.SpiralDuctBend)
                {
                    XMpLantPipeBend bend = item as XMpLantPipeBend;
                    XMpLantPipe pipe1 = GetItem(bend.Connections[0]) as XMpLantPipe;
                    XMpLantPipe pipe2 = GetItem(bend.Connections[1]) as XMpLantPipe;
                    if (pipe1 != null && pipe2 != null)
                    {
                        double angle = bend.Angle;
                        double angle2;
                        if (Calc.IsNearValue(angle, 90, epsAngle) == true)
                        {
                            angle2 = 90;
                        }
                        else if (Calc.IsNearValue(angle, 45, epsAngle) == true)
                        {
                            angle2 = 45;
                        }
                        else
                        {
                            continue;
                        }

                        // If the second leg is vertical or lies along X or Y, it is kept fixed and
                        // the first leg is re-aimed; otherwise the second leg is re-aimed from the
                        // bend axis.
                        Point point4 = Point.ZVector;
                        if (Point.IsParallel(pipe2.Vector, point4, epsAngle) == false)
                        {
                            Point point2 = Point.XVector;
                            if (Point.IsParallelXY(pipe2.Vector, point2, epsAngle) == false)
                            {
                                Point point3 = Point.YVector;
                                if (Point.IsParallelXY(pipe2.Vector, point3, epsAngle) == false)
                                {
                                    XMpLantItem.SetVectorAngleXY(bend.Position.Axis, angle2, ref bend.Axis2);
                                    // If no direction could be computed, nothing is changed for
                                    // this bend.
                                    if (bend.Axis2.IsEmpty() == true)
                                    {
                                        continue;
                                    }

                                    // The leg keeps its length; only its end away from the bend is
                                    // moved along the new direction.
                                    if (pipe2.GetConnetNo(bend.ID) == 0)
                                    {
                                        Point p = bend.Axis2.UnitVector() * pipe2.Length;
                                        Point q = pipe2.Position.Location + p;
                                        pipe2.EndPoint = q;
                                    }
                                    else
                                    {
                                        Point point1 = bend.Axis2.UnitVector() * pipe2.Length;
                                        Point q = pipe2.EndPoint + point1;
                                        pipe2.Position.Location = q;
                                    }
                                    continue;
                                }
                            }
                        }
                        // The bend axis is rebuilt from Axis2 at the snapped angle, and then the
                        // first leg's far end is placed along it at the leg's original length.
                        XMpLantItem.SetVectorAngleXY(bend.Axis2, angle2, ref bend.Position.Axis);
                        if (bend.Position.Axis.IsEmpty() == false)
                        {
                            if (pipe1.GetConnetNo(bend.ID) == 0)
                            {
                                Point point1 = bend.Position.Axis * pipe1.Length;
                                Point q = pipe1.Position.Location - point1;
                                pipe1.EndPoint = q;
                            }
                            else
                            {
                                Point point1 = bend.Position.Axis * pipe1.Length;
                                Point q = pipe1.EndPoint - point1;
                                pipe1.Position.Location = q;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 三方の辺の接続を修正する
        /// </summary>
        private void CorrectTeeAngle(double epsAngle)
        {
            // Snaps the branch leg (connection slot 2) of each tee whose branch angle is near 90
            // to exactly 90 from the main axis, keeping the branch pipe's length.
            foreach (XMpLantItem item in Values)
            {
                if (item.XMpLantItemType == XMpLantItemTypes.Tee || item.XMpLantItemType == XMpLantItemTypes.SpiralDuctTee)
                {
                    XMpLantTee tee = (XMpLantTee)item;
                    XMpLantPipe pipe1 = GetItem(tee.Connections[0]) as XMpLantPipe;
                    XMpLantPipe pipe2 = GetItem(tee.Connections[2]) as XMpLantPipe;
                    if (pipe1 != null && pipe2 != null)
                    {
                        double angle = (tee.Position.Axis).Angle(tee.Axis3);
                        if (Calc.IsNearValue(angle, 90, epsAngle) == true)
                        {
                            XMpLantItem.SetVectorAngleXY(tee.Position.Axis, 90, ref tee.Axis3);
                            if (pipe2.GetConnetNo(tee.ID) == 0)
                            {
                                Point p = tee.Axis3 * pipe2.Length;
                                Point q = pipe2.Position.Location + p;
                                pipe2.EndPoint = q;
                            }
                            else
                            {
                                Point p = tee.Axis3 * pipe2.Length;
                                Point q = pipe2.EndPoint + p;
                                pipe2.Position.Location = q;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 三方のサイズを修正する
        /// </summary>
        private void UpdateTeeSize()
        {
            // Main size comes from the pipe on slot 0, or on slot 1 if slot 0 has no pipe; branch
            // size comes from slot 2. A size stays as it was when no pipe is found. Each tee needs
            // three connection entries.
            foreach (XMpLantItem item in Values)
            {
                if (item.XMpLantItemType == XMpLantItemTypes.Tee || item.XMpLantItemType == XMpLantItemTypes.SpiralDuctTee)
                {
                    XMpLantTee tee = (XMpLantTee)item;
                    XMpLantPipe pipe1 = GetItem(tee.Connections[0]) as XMpLantPipe;
                    XMpLantPipe pipe2 = GetItem(tee.Connections[1]) as XMpLantPipe;
                    XMpLantPipe pipe3 = GetItem(tee.Connections[2]) as XMpLantPipe;
                    if (pipe1 != null)
                    {
                        tee.SizeM = pipe1.Size;
                    }
                    else if (pipe2 != null)
                    {
                        tee.SizeM = pipe2.Size;
                    }
                    if (pipe3 != null)
                    {
                        tee.SizeB = pipe3.Size;
                    }
                }
            }
        }

    }

    /// <summary>
    /// PLANTの３D配管装置のリストを作成する
    /// </summary>
    public class XMpLantItemsCreator
    {
        /// <summary>
        /// PLANTの３D配管装置のリストを作成する
        /// </summary>
        public static Dictionary<int, XMpLantItems> Create(string filename)
        {
            // Result maps model ID to that model's items; it is null when the file gives no
            // document or root element, and empty when no element is recognised.
            Dictionary<int, XMpLantItems> list = new Dictionary<int, XMpLantItems>();

            XmlDocument doc = Xml.OpenXmlDocument(filename);
            if (doc == null)
            {
                return null;
            }

            XmlElement root = doc.DocumentElement;
            if (root == null)
            {
                return null;
            }

            // Only direct children of the root are read; text and comment nodes are skipped.
            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element == null)
                {
                    continue;
                }

                XMpLantItem item = null;
                if (element.Name == "Pipe")
                {
                    XMpLantPipe pipe = new XMpLantPipe();
                    if (pipe.Load(element) == true)
                    {
                        item = pipe;
                    }
                }
                else if (element.Name == "PipeBend")
                {
                    XMpLantPipeBend bend = new XMpLantPipeBend();
                    if (bend.Load(element) == true)
                    {
                        item = bend;
                    }
                }
                else if (element.Name == "ComponentParameters")
                {
                    // ComponentParameters elements are typed by the Value of their
                    // GenericAttribute named ElementType; values other than the four below are
                    // ignored.
                    XmlNode node2 = element.SelectSingleNode("GenericAttributes");
                    if (node2 != null)
                    {
                        node2 = node2.SelectSingleNode("GenericAttribute[@Name='ElementType']");
                        if (node2 != null)
                        {
                            XmlElement element2 = node2 as XmlElement;
                            if (element2 != null)
                            {
                                if (element2.GetAttribute("Value") == "Tee")
                                {
                                    XMpLantTee tee = new XMpLantTee();
                                    if (tee.Load(element) == true)
                                    {
                                        item = tee;
                                    }
                                }
                                else if (element2.GetAttribute("Value") == "Flange")
                                {
                                    XMpLantFlange flange = new XMpLantFlange();
                                    if (flange.Load(element) == true)
                                    {
                                        item = flange;
                                    }
                                }
                                else if (element2.GetAttribute("Value") == "Reducer")
                                {
                                    XMpLantReducer reducer = new XMpLantReducer();
                                    if (reducer.Load(element) == true)
                                    {
                                        item = reducer;
                                    }
                                }
                                else if (element2.GetAttribute("Value") == "Valve")
                                {
                                    XMpLantValve valve = new XMpLantValve();
                                    if (valve.Load(element) == true)
                                    {
                                        item = valve;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (element.Name == "Block")
                {
                    XMpLantBlock block = new XMpLantBlock();
                    if (block.Load(element) == true)
                    {
                        item = block;
                    }
                }

                // Elements whose Load fails, or whose name is not recognised, are dropped without
                // error.
                if (item != null)
                {
                    XMpLantItems items = null;
                    if (list.ContainsKey(item.ModelID) == true)
                    {
                        items = list[item.ModelID];
                    }
                    else
                    {
                        items = new XMpLantItems();
                        list[item.ModelID] = items;
                    }
                    // Items are grouped by ModelID and keyed by ID, so a later element with the
                    // same ID in the same model replaces the earlier one.
                    items[item.ID] = item;
                }
            }

            return list;
        }
    }
}
