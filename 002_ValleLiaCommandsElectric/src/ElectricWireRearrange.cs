/*
 * Spaces the parallel segments of the selected electric wires at an even pitch, either across a
 * two-point range or around a reference wire chosen with trackers. OnStart turns the selection
 * into RearrangeItem entries and picks a base direction. It keeps only segments parallel to that
 * direction and ends the command unless at least two remain. rearrangeVector, perpendicular to the
 * base direction, is the axis that every offset is measured along. Each Rearrange overload first
 * reverts pending edits through CancelUpdateReaarange and then edits the wires again, so previews
 * can repeat. FlushUpdateEntities in OnEnter or OnSelectVector keeps the last result.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Electric
{
    //================================================================================
    // 電線レイアウト。
    //================================================================================
    public class ElectricWireRearrange : ElectricCommand
    {
        /// <summary>
        /// The command's own panel. Its mode, pitch and scale settings drive RearrangeModeChanged,
        /// PitchChanged and the parameterless Rearrange overload, and OnShownContextForm copies it
        /// into the context form.
        /// </summary>
        private ElectricWireRearrangePanel rearrangePanel;
        /// <summary>
        /// Selection handed over in OnInitialize. OnStart reads it once and clears it when the
        /// layout goes ahead.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// First point of range mode. Once one point is accepted, control passes to selectVector.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// Second point of range mode. Its base is the first point and its direction is
        /// rearrangeVector.
        /// </summary>
        private SelectVector selectVector;
        /// <summary>
        /// The segments being laid out, filled in OnStart. Order matters, because each item's list
        /// position i sets its target offset of i * pitch from the base line.
        /// </summary>
        private RearrangeItems rearrangeItems;
        /// <summary>
        /// Unit vector from Cross(base direction, Z axis), set in OnStart. Every pitch and offset
        /// is measured along it through Point.Valvavan.
        /// </summary>
        private Point rearrangeVector;
        /// <summary>
        /// -1 when no tracker is chosen. Otherwise it holds the parsed tracker name, where 0 to
        /// Count - 1 picks an item and Count picks the middle tracker.
        /// </summary>
        private int selectedTrackerIndex;
        /// <summary>
        /// Holds the two square markers and the line between the range points. It stays hidden
        /// until the first range point is picked.
        /// </summary>
        private RubberOfPrimitive rubberItem;
        private Primitives.Point rubberStartPoint;
        private Primitives.Point rubberEndPoint;
        private Primitives.Line rubberLine;

        //----------------------------------------------------------------------
        // コンストラクタです。
        //----------------------------------------------------------------------
        public ElectricWireRearrange()
        {
            // Turns on the base command's auto-wiring hidden-line updates, both in normal use and
            // while editing.
            this.EnabledUpdateAutoWiringHiddenLine = true;
            this.EnabledUpdateAutoWiringHiddenLineInEdit = true;
        }

        //----------------------------------------------------------------------
        // 初期化します。
        //----------------------------------------------------------------------
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectPoint = new SelectPoint();
            this.selectVector = new SelectVector();
            this.rearrangeItems = new RearrangeItems();
            this.selectEntity = selectEntity;
            this.rubberItem = new RubberOfPrimitive();
            ElectricWireRearrangePanel panel;
            this.rearrangePanel = panel = new ElectricWireRearrangePanel();
            this.AddPanel(panel, 10);
            // Starts with no tracker chosen, so PitchChanged does nothing until a tracker is
            // clicked.
            this.selectedTrackerIndex = -1;
            // Edits to the panel's mode and pitch re-run the layout. The handlers work on the
            // rearrangeItems list that OnStart fills.
            this.rearrangePanel.RearrangeModeChanged += new EventHandler(this.RearrangeModeChanged);
            this.rearrangePanel.PitchChanged += new EventHandler(this.PitchChanged);
            GC.KeepAlive(this);
            return true;
        }

        //----------------------------------------------------------------------
        // コマンドを開始します。
        //----------------------------------------------------------------------
        public override void OnStart()
        {
            // Single-pick segments go into this local rearrangeItems, which hides the field of the
            // same name. The filtering below copies the survivors into this.rearrangeItems.
            // Window-pick segments go into list.
            RearrangeItems rearrangeItems = new RearrangeItems();
            RearrangeItems list = new RearrangeItems();
            Viewport viewport = this.CurrentViewport;
            int i = 0;
            if (0 < selectEntity.Count)
            {
                do
                {
                    // Only entities whose runtime type is exactly ElectricWire and that carry a
                    // viewport are taken. Subclasses fail the GetType comparison.
                    if (selectEntity[i].Entity.GetType() == typeof(ElectricWire) &&
                        selectEntity[i].Viewport != null)
                    {
                        ElectricWire electricWire = (ElectricWire)selectEntity[i].Entity;
                        if (selectEntity[i].Method == SelectedEntity.SelectMethod.Single)
                        {
                            // For a single pick, the segment nearest the pick point is found in
                            // the pick's own viewport. The two values returned by reference are
                            // not used. The item itself is built for the current viewport.
                            double u = 0;
                            double v = 0;
                            Point sp = selectEntity[i].SelectPoint;
                            Viewport vp1 = selectEntity[i].Viewport;
                            int index = electricWire.GetNearLineIndex(vp1, sp, ref v, ref u);
                            RearrangeItemForGetTarget rearrangeItem = new RearrangeItemForGetTarget(electricWire, index, viewport);
                            rearrangeItems.Add(rearrangeItem);
                        }
                        else if (selectEntity[i].Method == SelectedEntity.SelectMethod.Window)
                        {
                            // The window is rebuilt from SelectPoint2 and its mirror through
                            // SelectPoint, so SelectPoint is the window's centre. Example:
                            // SelectPoint2 (0,0) and SelectPoint (5,3) give v3 = (0,0) + 2 * (5,3)
                            // = (10,6), so the corners are (0,0) and (10,6).
                            PointArray wp = new PointArray();
                            wp.Add(selectEntity[i].SelectPoint2);
                            Point v = selectEntity[i].SelectPoint2;
                            Point v2 = (selectEntity[i].SelectPoint - v) * 2;
                            Point v3 = selectEntity[i].SelectPoint2 + v2;
                            wp.Add(v3);
                            RectangleF range = wp.GetRangeOnXY();
                            ValleLia.Math.Rectangle r2 = new ValleLia.Math.Rectangle(range);
                            // Every segment of the wire that lies in or on the window becomes a
                            // candidate, so one wire can give several. Each candidate keeps the
                            // length of its part inside the window for tie-breaking.
                            for (int j = 0; j < electricWire.GetLineCount(); j++)
                            {
                                ValleLia.Math.Line line = electricWire.GetLine(viewport, j);
                                ValleLia.Math.Rectangle.ContainsRes res = r2.IntersectPlane(line, null);
                                if (res == ValleLia.Math.Rectangle.ContainsRes.In || res == ValleLia.Math.Rectangle.ContainsRes.On)
                                {
                                    RearrangeItemForGetTarget rearrangeItem = new RearrangeItemForGetTarget(electricWire, j, viewport);
                                    rearrangeItem.Length = this.GetLineLengthInsideRectangle(r2, line);
                                    list.Add(rearrangeItem);
                                }
                            }
                        }
                    }
                } while (++i < selectEntity.Count);
            }

            // If neither list has items, the default base line stays. Nothing then passes the
            // filters, and the count check below ends the command.
            ValleLia.Math.Line baseLine = new ValleLia.Math.Line();
            bool isAutoOffsetLine = false;
            bool selectedLineFlag = false;
            // With single picks, the base line is the first picked segment that has the most
            // parallel picks of its own auto-offset kind. A later item wins only with a strictly
            // larger count. selectedLineFlag later lets non-parallel window picks join through a
            // parallel segment of the same wire.
            if (rearrangeItems.Count > 0)
            {
                int maxCount = -1;
                foreach (RearrangeItem item in rearrangeItems)
                {
                    ValleLia.Math.Line line = item.ElectricWire.GetLine(viewport, item.LineIndex);
                    Point vector = line.Vector;
                    int count = this.GetParallelLineCount(vector, item.IsAutoOffsetLine(viewport), rearrangeItems);
                    if (maxCount < count)
                    {
                        maxCount = count;
                        baseLine = line;
                        isAutoOffsetLine = item.IsAutoOffsetLine(viewport);
                        selectedLineFlag = true;
                    }
                }
            }
            else if (list.Count >= 1)
            {

                // Window picks choose the base the same way, but equal counts are broken by the
                // larger total inside-window length of the parallel group. The first item always
                // takes the lead, because maxCount starts at -1. Example: two groups of 3 segments
                // with total lengths 12 and 20 pick the group of 20.
                int maxCount = -1;
                int index = list[0].LineIndex;
                Point vector = list[0].ElectricWire.GetLine(viewport, index).Vector;
                double maxLength = this.GetParallelLineAllLength(vector, list[0].IsAutoOffsetLine(viewport), list);
                foreach (RearrangeItem item in list)
                {
                    ValleLia.Math.Line line = item.ElectricWire.GetLine(viewport, item.LineIndex);
                    Point vector1 = line.Vector;
                    int count = this.GetParallelLineCount(vector1, item.IsAutoOffsetLine(viewport), list);
                    if (maxCount < count)
                    {
                        baseLine = line;
                        maxCount = count;
                        Point vector2 = line.Vector;
                        maxLength = this.GetParallelLineAllLength(vector2, item.IsAutoOffsetLine(viewport), list);
                        isAutoOffsetLine = item.IsAutoOffsetLine(viewport);
                    }
                    else if (maxCount == count)
                    {
                        Point vector2 = line.Vector;
                        double totalLength = this.GetParallelLineAllLength(vector2, item.IsAutoOffsetLine(viewport), list);
                        if (maxLength < totalLength)
                        {
                            maxLength = totalLength;
                            maxCount = count;
                            baseLine = line;
                            isAutoOffsetLine = item.IsAutoOffsetLine(viewport);
                        }
                    }
                }
            }

            // A single pick survives only if it matches the base line's auto-offset kind and is
            // parallel to it. Single picks are added without a duplicate-wire check.
            foreach (RearrangeItem item in rearrangeItems)
            {
                if (isAutoOffsetLine != item.IsAutoOffsetLine(viewport))
                {
                    continue;
                }
                ValleLia.Math.Line line = item.ElectricWire.GetLine(viewport, item.LineIndex);
                if (baseLine.Vector.IsParallel(line.Vector))
                {
                    this.rearrangeItems.Add(item);
                }
            }
            // A parallel window segment is added only when its wire is not already in the field
            // list. A wire cut several times by the window therefore adds only its first parallel
            // segment.
            foreach (RearrangeItem item in list)
            {
                if (isAutoOffsetLine != item.IsAutoOffsetLine(viewport))
                {
                    continue;
                }
                ValleLia.Math.Line line = item.ElectricWire.GetLine(viewport, item.LineIndex);
                if (baseLine.Vector.IsParallel(line.Vector) == true)
                {
                    if (this.ContainsSameElectricWire(item, this.rearrangeItems) == false)
                    {
                        this.rearrangeItems.Add(item);
                    }
                    continue;
                }
                // When there were single picks, a window-picked wire whose caught segment is not
                // parallel can still join. It joins through its parallel segment nearest in XY to
                // the base line's start, as a plain RearrangeItem with no length. The auto-offset
                // check above was made on the caught segment, not on that one.
                if (selectedLineFlag == true)
                {
                    int index = -1;
                    double minLength = 0;
                    for (int j = 0; j < item.ElectricWire.Points.Count - 1; j++)
                    {
                        ValleLia.Math.Line line2 = item.ElectricWire.GetLine(viewport, j);
                        if (baseLine.Vector.IsParallel(line2.Vector))
                        {
                            double length = line2.DistanceXY(baseLine.S);
                            if (index == -1 || length < minLength)
                            {
                                index = j;
                                minLength = length;
                            }
                        }
                    }
                    if (index != -1 && this.ContainsSameElectricWire(item, this.rearrangeItems) == false)
                    {
                        this.rearrangeItems.Add(new RearrangeItem(item.ElectricWire, index, viewport));
                    }
                }
            }

            // 同じ機器の電線が複数存在する場合、多い方に合わせる
            if (isAutoOffsetLine == true)
            {
                // Counts the auto-offset ends of the kept items per linked entity ID. The first
                // sighting stores 0, so each value is one less than the number of sightings, which
                // does not change which ID has the most.
                Dictionary<uint, int> d = new Dictionary<uint, int>();
                foreach (RearrangeItem item in this.rearrangeItems)
                {
                    if (item.IsAutoOffsetLineS(viewport))
                    {
                        DbEntity e = item.ElectricWire.GetLinkageEntity(true);
                        if (e != null)
                        {
                            uint u = e.ID;
                            if (d.ContainsKey(u))
                            {
                                d[u] = d[u] + 1;
                            }
                            else
                            {
                                d[u] = 0;
                            }
                        }
                    }
                    if (item.IsAutoOffsetLineE(viewport))
                    {
                        DbEntity e = item.ElectricWire.GetLinkageEntity(false);
                        if (e != null)
                        {
                            uint u = e.ID;
                            if (d.ContainsKey(u))
                            {
                                d[u] = d[u] + 1;
                            }
                            else
                            {
                                d[u] = 0;
                            }
                        }
                    }
                }
                // Takes the first key enumerated, then any later key with a strictly higher count.
                // On a tie, the key met first in the dictionary's enumeration stays.
                uint userID = 0;
                int maxCount = 0;
                foreach (uint u in d.Keys)
                {
                    if (userID == 0 || maxCount < d[u])
                    {
                        userID = u;
                        maxCount = d[u];
                    }
                }
                // Keeps only items that have an auto-offset end linked to the chosen entity and
                // drops the rest. Adding to r2 repoints each kept item's ParentList to r2.
                RearrangeItems r2 = new RearrangeItems();
                foreach (RearrangeItem item in this.rearrangeItems)
                {
                    if (item.IsAutoOffsetLineS(viewport))
                    {
                        DbEntity e = item.ElectricWire.GetLinkageEntity(true);
                        if (e != null && e.ID == userID)
                        {
                            r2.Add(item);
                            continue;
                        }
                    }
                    if (item.IsAutoOffsetLineE(viewport))
                    {
                        DbEntity e = item.ElectricWire.GetLinkageEntity(false);
                        if (e != null && e.ID == userID)
                        {
                            r2.Add(item);
                            continue;
                        }
                    }
                }
                this.rearrangeItems = r2;
            }
            // With fewer than two segments there is nothing to space out, so the command ends at
            // once.
            if (this.rearrangeItems.Count < 2)
            {
                base.CommandEnd();
            }
            else
            {
                // Items whose segment gives a negative Point.Valvavan with the base direction are
                // marked reversed. CompareTo and CompareToLine then swap their segments so all
                // items are compared facing one way.
                foreach (RearrangeItem item in this.rearrangeItems)
                {
                    int index = item.LineIndex;
                    ValleLia.Math.Line line = item.ElectricWire.GetLine(item.DrawingSurface, index);
                    Point v4 = line.Vector;
                    if (Point.Valvavan(baseLine.Vector, v4) < 0)
                    {
                        item.IsReversed = true;
                    }
                }
                // rearrangeVector is Cross(base direction, Z axis) made unit length. All later
                // offsets are read along it.
                Point zVector = Point.ZVector;
                Point v5 = Point.Cross(baseLine.Vector, zVector);
                Point v6 = v5.UnitVector();
                this.rearrangeVector = v6;
                // The selection is cleared only once the layout goes ahead.
                selectEntity.Clear();
                // Each item's rubber line is registered as its own always-visible rubber item.
                // UpdateRubberLine later reshapes these same line objects, so the preview follows
                // every Rearrange call.
                foreach (RearrangeItem item in this.rearrangeItems)
                {
                    Color rubberColor = ValleLia.Application.SystemColors.Rubber;
                    this.AddRubber(item.RubberLine, rubberColor);
                }
                // The range markers and the line between them are created hidden.
                // OnSelectChangedPoint and OnMoveVector place and show them.
                Primitives.Point pt2;
                this.rubberStartPoint = pt2 = new Primitives.Point();
                pt2.Type = PointMark.Type.Square;
                Primitives.Point pt1;
                this.rubberEndPoint = pt1 = new Primitives.Point();
                pt1.Type = PointMark.Type.Square;
                Primitives.Line line1;
                this.rubberLine = line1 = new Primitives.Line();
                line1.PenPattern = 2;
                this.rubberItem.Add(this.rubberStartPoint);
                this.rubberItem.Add(this.rubberEndPoint);
                this.rubberItem.Add(this.rubberLine);
                Color color = ValleLia.Application.SystemColors.Rubber;
                this.rubberItem.SetFixColor(color);
                this.rubberItem.Visible = false;
                this.AddRubberItem(this.rubberItem);
                // Sets up the starting mode from the panel. Depending on the mode, it either
                // builds trackers or waits for the first range point.
                this.RearrangeModeChanged(null, null);
            }
        }

        //----------------------------------------------------------------------
        // コマンドを終了します。
        //----------------------------------------------------------------------
        public override void OnEnd()
        {
        }

        //----------------------------------------------------------------------
        // [Enter] キーが押されたときの処理です。
        //----------------------------------------------------------------------        
        public override void OnEnter()
        {
            // Keeps the current preview edits, clears the tracker choice and ends the command.
            this.FlushUpdateEntities();
            this.selectedTrackerIndex = -1;
            this.CommandEnd();
        }

        //----------------------------------------------------------------------
        // 「元に戻す」処理です。
        //----------------------------------------------------------------------        
        public override void OnBack()
        {
            // While the second range point is awaited, Back drops the preview and returns to the
            // first point. Otherwise it undoes a committed step if any flush has happened, and
            // ends the command when there is nothing to undo.
            if (this.SelectItem == this.selectVector)
            {
                this.CancelUpdateReaarange();
                this.SelectItem = this.selectPoint;
                this.rubberItem.Visible = false;
                this.OperationMessage = "Specify the range for aligning the wire with 2 points. " +
                    "Specify the first point.";
            }
            else if (this.FlushCount != 0)
            {
                this.Undo();
            }
            else
            {
                this.CommandEnd();
            }
        }

        //----------------------------------------------------------------------
        // 「元に戻す」の有効状態の設定処理です。
        //----------------------------------------------------------------------        
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always offered, because OnBack handles every state itself.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        //----------------------------------------------------------------------
        // ダイナミック入力エリアが表示されたときの処理です。
        //----------------------------------------------------------------------        
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets a new panel initialised from the command's panel, not the
            // panel itself. This method attaches no handlers to the new panel.
            ElectricWireRearrangePanel panel;
            panel = new ElectricWireRearrangePanel();
            panel.InitContextPanel(this.rearrangePanel);
            contextForm.Panel = panel;
            GC.KeepAlive(this);
        }

        //----------------------------------------------------------------------
        // [ポインタ点の確定処理] が選択されたときの処理です。
        //----------------------------------------------------------------------        
        public override void OnSelectChangedPoint()
        {
            // After exactly one point is accepted, both markers and both ends of the marker line
            // collapse onto it. selectVector then takes over with that point as its base and
            // rearrangeVector as its direction. selectPoint is cleared so Back can start the range
            // again.
            if (this.selectPoint.Count == 1)
            {
                this.rubberStartPoint.Location = this.selectPoint[0].Point;
                this.rubberEndPoint.Location = this.selectPoint[0].Point;
                this.rubberLine.Shape.S = this.selectPoint[0].Point;
                this.rubberLine.Shape.E = this.selectPoint[0].Point;
                this.rubberItem.Visible = true;
                this.selectVector.SetBasePoint(this.DrawingMode, this.selectPoint[0].Point, this.rearrangeVector);
                string angle = "180";
                this.selectVector.Panel.AnglePitch = angle;
                this.selectPoint.Clear();
                this.SelectItem = this.selectVector;
                this.OperationMessage = "Specify the second point.";
            }
            else
            {
                this.rubberItem.Visible = false;
            }
        }

        //----------------------------------------------------------------------
        // [ポインタ点の確定処理] をチェックしています。
        //----------------------------------------------------------------------        
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            // Returns false for candidate points whose normal is vertical to the Z axis, and true
            // for all others.
            Point zv = Point.ZVector;
            if (tempItem.Normal.IsVertical(zv))
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        //----------------------------------------------------------------------
        // [ベクトルの確定処理] 確定方向を移動しています。
        //----------------------------------------------------------------------        
        public override void OnMoveVector(SelectedVector tempItem)
        {
            // Every pointer move re-runs the range layout from the base point to the pointer.
            // Rearrange reverts the previous preview first, so successive moves do not add up.
            this.rubberEndPoint.Location = tempItem.Point;
            this.rubberLine.Shape.E = tempItem.Point;
            this.rubberItem.Visible = true;
            this.Rearrange(tempItem.BasePoint, tempItem.Point);
        }

        //----------------------------------------------------------------------
        // [ベクトルの確定処理] を終了しています。
        //----------------------------------------------------------------------        
        public override void OnLeaveVector()
        {
            // Leaving vector input hides the markers and restores the wires to their state before
            // the preview.
            this.rubberItem.Visible = false;
            this.CancelUpdateReaarange();
        }

        //----------------------------------------------------------------------
        // [ベクトルの確定処理] が選択されました。
        //----------------------------------------------------------------------        
        public override void OnSelectVector(SelectedVector item)
        {
            // Applies the range layout for the chosen point, keeps the edits and ends the command.
            this.Rearrange(item.BasePoint, item.Point);
            this.FlushUpdateEntities();
            this.CommandEnd();
        }

        //----------------------------------------------------------------------
        // 指定した線の指定矩形内の線長を取得しています。
        //----------------------------------------------------------------------        
        private double GetLineLengthInsideRectangle(ValleLia.Math.Rectangle range, ValleLia.Math.Line line)
        {
            // With no crossings, the whole segment counts. With one crossing, the part from the
            // endpoint in or on the rectangle to the crossing counts. With more, the length
            // through the crossing points counts. Example, window x 0 to 10: segment (5,3)-(15,3)
            // crosses once at (10,3) with its start inside, giving 5. Segment (-5,3)-(15,3)
            // crosses at (0,3) and (10,3), giving 10.
            PointArray pts = range.GetCrossPointOnSegmentXY(line.S, line.E);
            double length;
            if (pts.Count == 0)
            {
                length = line.Length();
            }
            else if (pts.Count == 1)
            {
                ValleLia.Math.Rectangle.ContainsRes res = range.IntersectPlane(line.S, null);
                if (res == ValleLia.Math.Rectangle.ContainsRes.On || res == ValleLia.Math.Rectangle.ContainsRes.In)
                {
                    Point cp = pts[0];
                    length = line.S.Distance(cp);
                }
                else
                {
                    Point cp = pts[0];
                    length = line.E.Distance(cp);
                }
            }
            else
            {
                length = pts.GetTotalLength();
            }
            GC.KeepAlive(this);
            return length;
        }

        //----------------------------------------------------------------------
        // 指定した方向ベクトルと同じ方向の配置線の数を取得しています。
        //----------------------------------------------------------------------        
        private int GetParallelLineCount(Point vector, bool isGapLine, RearrangeItems rearrangeItems)
        {
            // Counts the items of the given auto-offset kind whose segment in the current viewport
            // is parallel to vector. An item is counted against itself, so any item taken from the
            // list gives at least 1.
            int ret = 0;
            foreach (RearrangeItem item in rearrangeItems)
            {
                if (item.IsAutoOffsetLine(this.CurrentViewport) != isGapLine)
                {
                    continue;
                }
                int index = item.LineIndex;
                ValleLia.Math.Line line = item.ElectricWire.GetLine(this.CurrentViewport, index);
                Point v = line.Vector;
                if (vector.IsParallel(v))
                {
                    ret++;
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        //----------------------------------------------------------------------
        // 指定した方向ベクトルと同じ方向の配置線の配線長の総和を取得しています。
        //----------------------------------------------------------------------        
        private double GetParallelLineAllLength(Point vector, bool isGapLine, RearrangeItems rearrangeItems)
        {
            // Sums Length over the window-picked items of the given kind whose segment is parallel
            // to vector. Plain RearrangeItem entries carry no length and are skipped.
            double ret = 0;
            foreach (RearrangeItem item in rearrangeItems)
            {
                if (!(item is RearrangeItemForGetTarget))
                {
                    continue;
                }
                RearrangeItemForGetTarget item2 = (RearrangeItemForGetTarget)item;
                if (item.IsAutoOffsetLine(this.CurrentViewport) != isGapLine)
                {
                    continue;
                }
                int index = item.LineIndex;
                ValleLia.Math.Line line = item.ElectricWire.GetLine(this.CurrentViewport, index);
                Point v = line.Vector;
                if (vector.IsParallel(v))
                {
                    ret += item2.Length;
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        //----------------------------------------------------------------------
        // 指定した対象リストに同じ電線のアイテムが存在するかどうかを取得しています。
        //----------------------------------------------------------------------        
        private bool ContainsSameElectricWire(RearrangeItem item, RearrangeItems rearrangeItems)
        {
            // Compares wires with == and ignores the segment index, so any segment of the same
            // wire counts as already present.
            foreach (RearrangeItem i in rearrangeItems)
            {
                if (i.ElectricWire == item.ElectricWire)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        //----------------------------------------------------------------------
        // 配置モードが変更されたときの処理です。
        //----------------------------------------------------------------------        
        private void RearrangeModeChanged(object sender, EventArgs e)
        {
            // Reverts the preview before switching, so the new mode starts from the wires' earlier
            // geometry.
            this.CancelUpdateReaarange();
            this.rubberItem.Visible = false;
            if (this.rearrangePanel.IsNumericMode)
            {
                // Numeric mode rebuilds the trackers from the current items. With no select item,
                // only tracker clicks and pitch edits trigger a layout.
                this.selectPoint.Clear();
                this.ClearTracker();
                this.CreateTrackers();
                this.SelectItem = null;
                this.OperationMessage = "Choose the reference wire.";
            }
            else
            {
                // Range mode sorts with swap position, which is the order Rearrange(s, e) uses for
                // offsets. It also forgets any chosen tracker, so PitchChanged stays idle.
                this.selectPoint.Clear();
                this.ClearTracker();
                this.rearrangeItems.Sort(true);
                this.selectedTrackerIndex = -1;
                this.SelectItem = this.selectPoint;
                this.OperationMessage = "Specify the range for aligning the wire with 2 points. " +
                    "Specify the first point.";
            }
        }

        //----------------------------------------------------------------------
        // ピッチが変更されたときの処理です。
        //----------------------------------------------------------------------        
        private void PitchChanged(object sender, EventArgs e)
        {
            // A pitch edit re-runs the tracker layout only after a tracker has been chosen.
            if (this.selectedTrackerIndex >= 0)
            {
                this.Rearrange();
            }
        }

        //----------------------------------------------------------------------
        // トラッカーを作成しています。
        //----------------------------------------------------------------------        
        private void CreateTrackers()
        {
            Trackers trackers = new Trackers();
            // Sorting without swap position makes each tracker name match the item's index in the
            // order Rearrange() sorts into before it reads selectedTrackerIndex.
            this.rearrangeItems.Sort(false);
            TrackerOnLine tracker;
            int i = 0;
            // Each item gets a tracker at its segment's middle, named with its list index.
            foreach (RearrangeItem item in rearrangeItems)
            {
                int index = item.LineIndex;
                ValleLia.Math.Line line = item.ElectricWire.GetLine(this.CurrentViewport, index);
                tracker = new TrackerOnLine();
                tracker.StartPoint = line.S;
                tracker.EndPoint = line.E;
                tracker.LayoutID = this.CurrentLayoutID;
                tracker.Viewport = this.CurrentViewport;
                Point point = line.Middle;
                tracker.Point = point;
                tracker.ClientColorNo = SystemColorNo.BaseLine;
                tracker.Type = TrackerType.Normal;
                tracker.Mode = TrackerMode.Bottom;
                tracker.ToolTipText = "Change the reference wire.";
                tracker.Clicked += new TrackerEventHandler(this.TrackerClicked);
                int trackerIndex = i;
                tracker.Name = trackerIndex.ToString();
                trackers.Add(tracker);
                i++;
            }
            // One extra tracker, named Count, runs midway between the first and last segments, and
            // choosing it centres the layout. At least one item must exist here, because
            // rearrangeItems[0] is read.
            tracker = new TrackerOnLine();
            int index2 = rearrangeItems[0].LineIndex;
            ValleLia.Math.Line pl1 = rearrangeItems[0].ElectricWire.GetLine(this.CurrentViewport, index2);
            int index3 = this.rearrangeItems.Count - 1;
            int index4 = rearrangeItems[index3].LineIndex;
            int index5 = this.rearrangeItems.Count - 1;
            ValleLia.Math.Line pl2 = rearrangeItems[index5].ElectricWire.GetLine(this.CurrentViewport, index4);
            Point v1 = pl2.E - pl2.S;
            Point vector2 = v1.UnitVector();
            Point v2 = pl1.E - pl1.S;
            // The last segment is swapped when its unit direction is not exactly that of the
            // first, so start is averaged with start and end with end.
            if (v2.UnitVector() != vector2)
            {
                pl2.Swap();
            }
            Point s = (pl1.S + pl2.S) * 0.5;
            tracker.StartPoint = s;
            Point e2 = (pl1.E + pl2.E) * 0.5;
            tracker.EndPoint = e2;
            tracker.LayoutID = this.CurrentLayoutID;
            tracker.Viewport = this.CurrentViewport;
            Point point2 = (tracker.StartPoint + tracker.EndPoint) * 0.5;
            tracker.Point = point2;
            tracker.ClientColorNo = SystemColorNo.BaseLine;
            tracker.Type = TrackerType.Normal;
            tracker.Mode = TrackerMode.Bottom;
            tracker.ToolTipText = "Change the reference wire.";
            tracker.Clicked += new TrackerEventHandler(this.TrackerClicked);
            int lastTrackerIndex = i;
            tracker.Name = lastTrackerIndex.ToString();
            trackers.Add(tracker);
            this.AddTrackers(trackers);
            this.Invalidate();
        }

        //----------------------------------------------------------------------
        // トラッカーがクリックされました。
        //----------------------------------------------------------------------        
        private void TrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            // The tracker name is the index assigned in CreateTrackers, so it selects either an
            // item or the middle tracker.
            this.selectedTrackerIndex = StringConvert.ToInt32(tracker.Name);
            this.Rearrange();
        }

        //----------------------------------------------------------------------
        // 配線のアップデートをキャンセルしています。
        //----------------------------------------------------------------------        
        private void CancelUpdateReaarange()
        {
            // Drops all pending wire edits and reshapes each rubber line from the wire geometry
            // again, so the preview lines match the wires.
            this.CancelUpdateEntities();
            foreach (RearrangeItem item in this.rearrangeItems)
            {
                item.UpdateRubberLine();
            }
        }

        //----------------------------------------------------------------------
        // 指定した範囲に配置し直しています。
        //----------------------------------------------------------------------        
        private void Rearrange(Point s, Point e)
        {
            this.CancelUpdateReaarange();
            Point vector;
            double pitch;
            // d is the signed Point.Valvavan of the picked span with rearrangeVector. Its sign
            // tells which side of the first point the range runs to.
            double d = Point.Valvavan(e - s, this.rearrangeVector);
            int sign;
            if (d < 0)
            {
                sign = -1;
            }
            else
            {
                sign = 1;
            }
            d = System.Math.Abs(d);
            // Count items split the range into Count + 1 equal gaps, so no item sits on either
            // range point. Example: 3 items over |d| = 8 give a pitch of 2.
            pitch = d / (this.rearrangeItems.Count + 1);
            // The base line passes through the first point, along the Vertical() of
            // rearrangeVector.
            vector = this.rearrangeVector.Vertical();
            Point p2 = s + vector;
            ValleLia.Math.Line baseLine = new ValleLia.Math.Line(s, p2);
            // The base is moved so item 0 lands on the first slot: forward one pitch for a
            // positive span, or back Count pitches for a negative one. Example: 3 items with d =
            // -8 and pitch 2 move the base to -6, so the items land at -6, -4 and -2.
            if (sign == -1)
            {
                Point diff = this.rearrangeVector * pitch * this.rearrangeItems.Count * -1;
                baseLine.Move(diff);
            }
            else
            {
                Point diff = this.rearrangeVector * pitch;
                baseLine.Move(diff);
            }
            Point p = baseLine.Vector;
            // Swaps the base line when its direction is left of rearrangeVector per
            // IsLeftVectorXY, the same check Rearrange() makes before placing.
            if (p.IsLeftVectorXY(this.rearrangeVector))
            {
                baseLine.Swap();
            }
            this.Rearrange(baseLine, pitch);
        }

        //----------------------------------------------------------------------
        // 指定した配線にそって配置し直しています。
        //----------------------------------------------------------------------        
        private void Rearrange(ValleLia.Math.Line baseLine, double pitch)
        {
            // Starts from reverted geometry so repeated previews do not compound.
            this.CancelUpdateReaarange();
            Viewport viewport = this.CurrentViewport;

            // Item i is placed at offset i * pitch from baseLine.S along rearrangeVector. f is its
            // current offset, and the shift is i * pitch - f. Example: with pitch 2, an item at
            // index 2 and current offset 1 shifts by 3.
            for (int i = 0; i < this.rearrangeItems.Count; i++)
            {
                RearrangeItem item = this.rearrangeItems[i];
                ElectricWire wire = item.ElectricWire;
                bool isAutoOffsetLine = item.IsAutoOffsetLine(viewport);
                bool isAutoOffsetS = item.IsAutoOffsetLineS(viewport);
                bool isAutoOffsetE = item.IsAutoOffsetLineE(viewport);
                // Auto-offset ends have their auto offset disabled and their gap set to 0 before
                // the segment is read below. A two-point wire has one segment that is both first
                // and last, so both of its ends are handled together.
                if (isAutoOffsetS)
                {
                    wire.DisableAutoOffsetS = true;
                    wire.SetStartGap(0, 0);
                    if (wire.Points.Count == 2)
                    {
                        wire.DisableAutoOffsetE = true;
                        wire.SetEndGap(0, 0);
                    }
                }
                if (isAutoOffsetE)
                {
                    wire.DisableAutoOffsetE = true;
                    wire.SetEndGap(0, 0);
                    if (wire.Points.Count == 2)
                    {
                        wire.DisableAutoOffsetS = true;
                        wire.SetStartGap(0, 0);
                    }
                }
                int index = item.LineIndex;
                ValleLia.Math.Line line = item.ElectricWire.GetLine(viewport, index);
                // f is read from the segment after the gap resets above, measured from the base
                // line's start.
                double f = Point.Valvavan(line.S - baseLine.S, this.rearrangeVector);
                // A segment at a linked end is not moved. Its shift goes into the gap instead,
                // multiplied by the viewport's TransformScale, and is negated when rearrangeVector
                // is right of the segment per IsRightVectorXY.
                if (isAutoOffsetLine)
                {
                    double diff = viewport.TransformScale * (i * pitch - f);
                    Point v = line.Vector;
                    if (this.rearrangeVector.IsRightVectorXY(v))
                    {
                        diff = -diff;
                    }
                    // IsReverseGapS and IsReverseGapE flip the sign again for ends where the wire
                    // bends the other way. A two-point wire gets the same gap at both ends.
                    if (isAutoOffsetS)
                    {
                        if (item.IsReverseGapS())
                        {
                            wire.SetStartGap(0, -diff);
                        }
                        else
                        {
                            wire.SetStartGap(0, diff);
                        }
                        if (wire.Points.Count == 2)
                        {
                            if (item.IsReverseGapS())
                            {
                                wire.SetEndGap(0, -diff);
                            }
                            else
                            {
                                wire.SetEndGap(0, diff);
                            }
                        }
                    }
                    if (isAutoOffsetE)
                    {
                        if (item.IsReverseGapE())
                        {
                            wire.SetEndGap(0, -diff);
                        }
                        else
                        {
                            wire.SetEndGap(0, diff);
                        }

                        if (wire.Points.Count == 2)
                        {
                            if (item.IsReverseGapE())
                            {
                                wire.SetStartGap(0, -diff);
                            }
                            else
                            {
                                wire.SetStartGap(0, diff);
                            }
                        }
                    }
                }
                else
                {
                    // Every other segment is moved directly by its shift along rearrangeVector.
                    Point diff = this.rearrangeVector * (i * pitch - f);
                    wire.MoveLine(diff, item.LineIndex, false, viewport);
                }
                // Reshapes the item's rubber line to the edited geometry.
                item.UpdateRubberLine();
            }
        }

        //----------------------------------------------------------------------
        // 指定した配線にそって配置し直しています。
        //----------------------------------------------------------------------        
        private void Rearrange()
        {
            this.CancelUpdateReaarange();
            double pitch;
            // In paper scale, the panel pitch is divided by the viewport's TransformScale to get a
            // model pitch. Example: a paper pitch of 5 with TransformScale 0.5 gives 10.
            if (this.rearrangePanel.IsPaperScale)
            {
                double d = 1 / this.CurrentViewport.TransformScale;
                pitch = this.rearrangePanel.PitchOfPaper * d;
            }
            else
            {
                pitch = this.rearrangePanel.PitchOfModel;
            }
            // Sorted without swap position, so selectedTrackerIndex matches the order in which
            // CreateTrackers named the trackers.
            this.rearrangeItems.Sort(false);
            ValleLia.Math.Line baseLine = ValleLia.Math.Line.Empty;
            int index = this.selectedTrackerIndex;
            // For an item tracker, the base is moved back selectedTrackerIndex pitches from that
            // item's segment. The chosen wire's target offset then equals its present one, so it
            // stays put while the others are spaced around it. Example: index 2 and pitch 3 move
            // the base back 6, and item 2's target is 2 * 3 = 6.
            if (this.rearrangeItems.Count > index)
            {
                int index2 = this.rearrangeItems[index].LineIndex;
                baseLine = this.rearrangeItems[this.selectedTrackerIndex].ElectricWire.GetLine(this.CurrentViewport, index2);
                Point p2 = -this.rearrangeVector * pitch * this.selectedTrackerIndex;
                baseLine.Move(p2);
            }
            else
            {
                // For the middle tracker (index Count), the base starts midway between the first
                // and last segments, averaging start with start and end with end.
                int firstLineIndex = this.rearrangeItems[0].LineIndex;
                ValleLia.Math.Line line1 = this.rearrangeItems[0].ElectricWire.GetLine(this.CurrentViewport, firstLineIndex);
                baseLine.S = line1.S;
                int index3 = this.rearrangeItems[0].LineIndex;
                ValleLia.Math.Line line2 = this.rearrangeItems[0].ElectricWire.GetLine(this.CurrentViewport, index3);
                baseLine.E = line2.E;
                int index4 = this.rearrangeItems.Count - 1;
                int lastLineIndex = this.rearrangeItems[index4].LineIndex;
                int index5 = this.rearrangeItems.Count - 1;
                ValleLia.Math.Line line3 = this.rearrangeItems[index5].ElectricWire.GetLine(this.CurrentViewport, lastLineIndex);
                baseLine.S += line3.S;
                int index6 = this.rearrangeItems.Count - 1;
                int index7 = this.rearrangeItems[index6].LineIndex;
                int index8 = this.rearrangeItems.Count - 1;
                ValleLia.Math.Line line4 = this.rearrangeItems[index8].ElectricWire.GetLine(this.CurrentViewport, index7);
                baseLine.E += line4.E;
                baseLine.S *= 0.5;
                baseLine.E *= 0.5;
                // The base then moves back half the span so the items centre on it: Count / 2 -
                // 0.5 pitches for an even count, Count / 2 in integer division for an odd one.
                // Example: 4 items sit at -1.5, -0.5, 0.5 and 1.5 pitches; 3 items sit at -1, 0
                // and 1.
                if (this.rearrangeItems.Count % 2 == 0)
                {
                    Point p2 = -this.rearrangeVector * pitch * (this.rearrangeItems.Count / 2 - 0.5);
                    baseLine.Move(p2);
                }
                else
                {
                    Point p2 = -this.rearrangeVector * pitch * (this.rearrangeItems.Count / 2);
                    baseLine.Move(p2);
                }
            }
            Point v = baseLine.Vector;
            if (v.IsLeftVectorXY(this.rearrangeVector))
            {
                baseLine.Swap();
            }
            // The list is resorted with swap position before placing. The order used for offsets
            // can therefore differ from the tracker order used above.
            this.rearrangeItems.Sort(true);
            this.Rearrange(baseLine, pitch);
        }

        //----------------------------------------------------------------------
        // ラバー線を追加しています。
        //----------------------------------------------------------------------        
        private void AddRubber(ValleLia.Primitives.Line line, Color color)
        {
            // Each rubber line gets its own visible rubber item in the given color.
            ValleLia.Drawing.RubberOfPrimitive rubber = new ValleLia.Drawing.RubberOfPrimitive();
            rubber.Visible = true;
            rubber.SetFixColor(color);
            rubber.Add(line);
            this.AddRubberItem(rubber);
        }

        //----------------------------------------------------------------------------
        // 配置対象を保持するクラスです。
        //----------------------------------------------------------------------------
        private class RearrangeItem : IComparable<RearrangeItem>
        {
            /// <summary>
            /// The list this item was last added to. CompareTo reads its IsSwapPosition, so an item
            /// must be in a list before it is compared.
            /// </summary>
            public RearrangeItems ParentList;
            public ValleLia.Entities.Facility.ElectricWire ElectricWire;
            /// <summary>
            /// Index of the wire segment this item stands for. Segment k runs from Points[k] to
            /// Points[k + 1].
            /// </summary>
            public int LineIndex;
            /// <summary>
            /// Set in OnStart when the segment runs against the base direction. Comparisons swap
            /// this item's segments so all items face one way.
            /// </summary>
            public bool IsReversed;
            /// <summary>
            /// The surface given at construction. Rubber lines and comparisons read geometry
            /// through it.
            /// </summary>
            private ValleLia.Drawing.IDrawingSurface drawingSurface;
            private ValleLia.Primitives.Line rubberLine;
            //============================================================================== 
            // コンストラクタです。
            //============================================================================== 
            public RearrangeItem(ElectricWire electricWire, int lineIndex, ValleLia.Drawing.IDrawingSurface drawingSurface)
            {
                this.ElectricWire = electricWire;
                this.LineIndex = lineIndex;
                this.drawingSurface = drawingSurface;
                // The rubber line copies the wire's pen color, width and pattern, and starts with
                // the segment's present shape.
                this.rubberLine = new ValleLia.Primitives.Line();
                this.rubberLine.PenColor = this.ElectricWire.PenColor;
                this.rubberLine.PenWidth = this.ElectricWire.PenWidth;
                this.rubberLine.PenPattern = this.ElectricWire.PenPattern;
                ValleLia.Math.Line line = electricWire.GetLine(drawingSurface, lineIndex);
                rubberLine.Shape = line;
                GC.KeepAlive(this);
            }
            //============================================================================== 
            // ラバー線を取得しています。
            //============================================================================== 
            public ValleLia.Primitives.Line RubberLine
            {
                get
                {
                    return this.rubberLine;
                }
            }
            //============================================================================== 
            // ラバー線を更新しています。
            //============================================================================== 
            public void UpdateRubberLine()
            {
                // Re-reads the segment, so the preview follows any edit or revert of the wire.
                ValleLia.Math.Line line = this.ElectricWire.GetLine(this.drawingSurface, this.LineIndex);
                this.rubberLine.Shape = line;
                GC.KeepAlive(this);
            }
            //============================================================================== 
            // 描画先を取得しています。
            //============================================================================== 
            public IDrawingSurface DrawingSurface
            {
                get
                {
                    return this.drawingSurface;
                }
            }
            //============================================================================== 
            // 自動の線間の線かどうかを取得しています。
            //============================================================================== 
            public bool IsAutoOffsetLine(ValleLia.Drawing.IDrawingSurface drawingSurface)
            {
                // True when the segment is the wire's first segment with a linked start, or its
                // last segment with a linked end.
                bool ret = (this.IsAutoOffsetLineS(drawingSurface) || this.IsAutoOffsetLineE(drawingSurface));

                return ret;
            }
            //============================================================================== 
            // 自動の線間の開始側の線かどうかを取得しています。
            //============================================================================== 
            public bool IsAutoOffsetLineS(ValleLia.Drawing.IDrawingSurface drawingSurface)
            {
                // True only for segment 0 of a wire whose start is linked to a symbol.
                bool ret = (LineIndex == 0 && this.ElectricWire.IsLinkedSymbolS == true);
                GC.KeepAlive(this);
                return ret;
            }
            //============================================================================== 
            // 自動の線間の終了側の線かどうかを取得しています。
            //============================================================================== 
            public bool IsAutoOffsetLineE(ValleLia.Drawing.IDrawingSurface drawingSurface)
            {
                // Index Points.Count - 2 is the last segment. For a two-point wire that is segment
                // 0, so both checks can be true at once.
                int p = this.ElectricWire.Points.Count - 2;
                bool ret = (LineIndex == p && this.ElectricWire.IsLinkedSymbolE == true);
                GC.KeepAlive(this);
                return ret;
            }
            //============================================================================== 
            // 開始側のギャップの向きが通常と異なるかどうかを取得しています。
            //============================================================================== 
            public bool IsReverseGapS()
            {
                // A wire with fewer than three points has no second segment to compare with, so it
                // reports false. Otherwise the result is whether the first segment is left of the
                // second per IsLeftVectorXY.
                if (this.ElectricWire.Points.Count <= 2)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                bool ret;
                Point v1 = this.ElectricWire.Points[1] - this.ElectricWire.Points[0];
                Point v2 = this.ElectricWire.Points[2] - this.ElectricWire.Points[1];
                ret = v1.IsLeftVectorXY(v2);
                GC.KeepAlive(this);
                return ret;
            }
            //============================================================================== 
            // 終了側のギャップの向きが通常と異なるかどうかを取得しています。
            //============================================================================== 
            public bool IsReverseGapE()
            {
                if (this.ElectricWire.Points.Count <= 2)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // count is the last point index, v1 is the second-to-last segment and v2 is the
                // last one. The result is whether the last segment is right of the one before it
                // per IsRightVectorXY.
                int count = this.ElectricWire.Points.Count - 1;
                int index = count - 1;
                Point v1 = this.ElectricWire.Points[index] - this.ElectricWire.Points[count - 2];
                Point v2 = this.ElectricWire.Points[count] - this.ElectricWire.Points[index];
                bool ret = v2.IsRightVectorXY(v1);
                GC.KeepAlive(this);
                return ret;
            }
            //============================================================================== 
            // このオブジェクトと指定したオブジェクトの大小を比較した結果を返します。
            //============================================================================== 
            public virtual int CompareTo(RearrangeItem obj)
            {
                // With swap position, neighbouring segments decide first: the one before this
                // segment (Top) and the one after (End). For reversed items the two are swapped so
                // both refer to the same side in the base direction.
                if (this.ParentList.IsSwapPosition == true)
                {
                    int index1 = this.LineIndex;
                    int selfTop = index1 - 1;
                    int selfEnd = index1 + 1;
                    if (this.IsReversed == true)
                    {
                        Calc.Swap(ref selfTop, ref selfEnd);
                    }
                    int index2 = obj.LineIndex;
                    int targetTop = index2 - 1;
                    int targetEnd = index2 + 1;
                    if (obj.IsReversed == true)
                    {
                        Calc.Swap(ref targetTop, ref targetEnd);
                    }
                    // A neighbour pair is compared only when both indices are real segments, from
                    // 0 to Points.Count - 2. A nonzero answer ends the comparison.
                    if (selfTop >= 0 && selfTop < this.ElectricWire.Points.Count - 1 &&
                        targetTop >= 0 && targetTop < obj.ElectricWire.Points.Count - 1)
                    {
                        int ret = this.CompareToLine(obj, selfTop, targetTop, false);
                        if (ret != 0)
                        {
                            return ret;
                        }
                    }
                    if (selfEnd >= 0 && selfEnd < this.ElectricWire.Points.Count - 1 &&
                        targetEnd >= 0 && targetEnd < obj.ElectricWire.Points.Count - 1)
                    {
                        int ret = this.CompareToLine(obj, selfEnd, targetEnd, true);
                        if (ret != 0)
                        {
                            return ret;
                        }
                    }
                }
                // The fallback, and the only test without swap position, is the signed
                // Point.Valvavan of the other start minus this start with the Vertical() of this
                // segment. Beyond 0.001 either way it decides; within that it reports equal.
                // Example: -0.5 returns 1, so this item sorts after obj.
                ValleLia.Math.Line selfLine = this.ElectricWire.GetLine(this.drawingSurface, this.LineIndex);
                if (this.IsReversed == true)
                {
                    selfLine.Swap();
                }
                ValleLia.Math.Line targetLine = obj.ElectricWire.GetLine(this.drawingSurface, obj.LineIndex);
                if (obj.IsReversed == true)
                {
                    targetLine.Swap();
                }
                Point v = selfLine.Vector;
                Point v2 = v.Vertical();
                double length = Point.Valvavan(targetLine.S - selfLine.S, v2);
                if (length < -0.001)
                {
                    GC.KeepAlive(this);
                    return 1;
                }
                else if (0.001 < length)
                {
                    return -1;
                }
                return 0;
            }
            //============================================================================== 
            // 指定した前後の線の向きと位置で大小を比較した結果を返します。
            //============================================================================== 
            private int CompareToLine(RearrangeItem obj, int index1, int index2, bool isNext)
            {
                int ret;
                // All four segments are read facing the base direction, by swapping those of
                // reversed items.
                ValleLia.Math.Line line1 = this.ElectricWire.GetLine(this.drawingSurface, this.LineIndex);
                if (this.IsReversed == true)
                {
                    line1.Swap();
                }
                ValleLia.Math.Line line2 = obj.ElectricWire.GetLine(this.drawingSurface, obj.LineIndex);
                if (obj.IsReversed == true)
                {
                    line2.Swap();
                }
                ValleLia.Math.Line line3 = this.ElectricWire.GetLine(this.drawingSurface, index1);
                if (this.IsReversed == true)
                {
                    line3.Swap();
                }
                ValleLia.Math.Line line4 = obj.ElectricWire.GetLine(this.drawingSurface, index2);
                if (obj.IsReversed == true)
                {
                    line4.Swap();
                }
                Point vector1_1 = line1.Vector;
                Point vector1_2 = line3.Vector;
                // isLeft1 and isLeft2 tell whether each item's neighbour segment lies left of its
                // own segment per IsLeftVectorXY.
                bool isLeft1 = vector1_2.IsLeftVectorXY(vector1_1);
                Point vector2_1 = line2.Vector;
                Point vector2_2 = line4.Vector;
                bool isLeft2 = vector2_2.IsLeftVectorXY(vector2_1);
                // When the two neighbours turn to different sides, the item whose neighbour is
                // left sorts after the other for the next neighbour and before it for the previous
                // one.
                if (isLeft1 != isLeft2)
                {
                    if (isLeft1 == true)
                    {
                        GC.KeepAlive(this);
                        int a = 1;
                        if (isNext == false)
                        {
                            a = -a;
                        }
                        return a;
                    }
                    int a2 = -1;
                    if (isNext == false)
                    {
                        a2 = -a2;
                    }
                    return a2;
                }
                // When they turn the same way, the neighbours' starts are compared along this
                // item's segment direction. Above 0.001 gives 1, otherwise -1, with the sign
                // flipped when both neighbours are on the right. A value within Calc.IsNearZero
                // gives 0.
                Point v1 = line1.Vector;
                double d = Point.Valvavan(line4.S - line3.S, v1);
                if (Calc.IsNearZero(d) == false)
                {
                    int a;
                    if (d > 0.001)
                    {
                        a = 1;
                    }
                    else
                    {
                        a = -1;
                    }
                    ret = a;
                    if (isLeft1 == false && isLeft2 == false)
                    {
                        ret = -a;
                    }
                    GC.KeepAlive(this);
                    return ret;
                }
                return 0;
            }
        }
        //----------------------------------------------------------------------------
        // 配置対象を保持するクラスです。
        //----------------------------------------------------------------------------
        private class RearrangeItemForGetTarget : RearrangeItem
        {
            /// <summary>
            /// Length of the segment's part inside the selection window, set only for window picks.
            /// GetParallelLineAllLength sums it to break ties.
            /// </summary>
            public double Length;
            public RearrangeItemForGetTarget(ElectricWire electricWire, int lineIndex,
                ValleLia.Drawing.IDrawingSurface drawingSurface) : base(electricWire, lineIndex, drawingSurface)
            {
            }
        }
        //----------------------------------------------------------------------------
        // RearrangeItemへの参照を保持するクラスです。
        //----------------------------------------------------------------------------
        private class RearrangeItems : IEnumerable
        {
            /// <summary>
            /// Backing list. Items keep their insertion order until Sort is called.
            /// </summary>
            private List<RearrangeItem> list;
            /// <summary>
            /// Recorded by Sort and read by every item's CompareTo during that sort.
            /// </summary>
            private bool isSwapPosition;
            //--------------------------------------------------------------------
            // コンストラクタです。
            //--------------------------------------------------------------------
            public RearrangeItems()
            {
                this.list = new List<RearrangeItem>();
            }
            //--------------------------------------------------------------------
            // 指定したインデックスから取得しています。
            //--------------------------------------------------------------------
            public RearrangeItem this[int index]
            {
                get
                {
                    // An index outside 0 to Count - 1 throws from List<T>, as with a
                    // middle-tracker index used directly.
                    RearrangeItem ret = this.list[index];
                    GC.KeepAlive(this);
                    return ret;
                }
            }
            //--------------------------------------------------------------------
            // リストの項目数を取得しています。
            //--------------------------------------------------------------------
            public int Count
            {
                get
                {
                    int ret = this.list.Count;
                    GC.KeepAlive(this);
                    return ret;
                }
            }
            public bool IsSwapPosition
            {
                get
                {
                    return this.isSwapPosition;
                }
            }
            //--------------------------------------------------------------------
            // 列挙子を取得しています。
            //--------------------------------------------------------------------
            public virtual IEnumerator GetEnumerator()
            {
                IEnumerator ret = this.list.GetEnumerator();
                GC.KeepAlive(this);
                return ret;
            }
            //--------------------------------------------------------------------
            // リストをソートしています。
            //--------------------------------------------------------------------
            public void Sort(bool isSwapPosition)
            {
                // An empty list returns before recording the flag, so IsSwapPosition keeps its
                // previous value.
                if (this.list.Count == 0)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.isSwapPosition = isSwapPosition;
                // List.Sort uses RearrangeItem.CompareTo through IComparable. It is not a stable
                // sort, so items that compare equal may trade places.
                this.list.Sort();
            }
            //--------------------------------------------------------------------
            // リストに追加しています。
            //--------------------------------------------------------------------
            public void Add(RearrangeItem item)
            {
                // Repoints the item's ParentList. An item moved between lists follows the last
                // one, and that list's flag is the one CompareTo reads.
                item.ParentList = this;
                this.list.Add(item);
            }
        }
    }
}
