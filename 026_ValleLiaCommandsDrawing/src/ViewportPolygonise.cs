/*
 * Runs an interactive command that adds, resizes, moves and deletes rectangular hollow areas cut
 * out of one viewport entity. These areas are stored as XY rectangles in the viewport's
 * HollowRangeList. OnInitialize binds the command to the viewport whose id is passed as the second
 * argument, and builds the selectors, rubber primitives and the two panels. The edit panel's mode
 * (create, edit or delete) then decides which selector is active, which trackers are shown and
 * what a picked point does. In edit mode, a tracker click saves the current list into
 * bkHollowRangeList along with the hollow and edge indices. Each later mouse move previews a
 * change computed from that saved list, and the final pick either flushes the change or writes the
 * saved list back.
 */
#pragma warning disable 1591
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Tools;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;
using Message = ValleLia.Application.Message;
using Viewport = ValleLia.Entities.Drawing.Viewport;

namespace ValleLia.Commands.Drawing
{
    public class ViewportPolygonise : Command
    {
        /// <summary>
        /// Holds the create/edit/delete mode that nearly every handler branches on; its
        /// PanelChanged event drives EditModeChangedEvent.
        /// </summary>
        private ViewportPolygoniseEditPanel panelEdit;
        /// <summary>
        /// Supplies the approach type (two diagonal points or one placed point) plus the width,
        /// height and alignment used for the placed-point case.
        /// </summary>
        private ViewportPolygoniseApproachPanel panelApproach;

        /// <summary>
        /// The viewport being edited, resolved once in OnInitialize; every hollow list read or
        /// written belongs to it.
        /// </summary>
        private Viewport viewportEntity;
        /// <summary>
        /// Main point selector: collects the diagonal or placement points in create mode and the
        /// destination point when moving a hollow.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// Separate selector used only while the user re-picks the base point of a move; a point
        /// held here changes how MoveHollowEdge computes the offset.
        /// </summary>
        private SelectPoint baseSelectPoint;
        /// <summary>
        /// Selector constrained to one axis, used while an edge of a hollow is dragged to resize
        /// it.
        /// </summary>
        private SelectVectorOnAxis selectVectorOnAxis;

        /// <summary>
        /// Container for all rubber-band preview shapes: the single rectangle in create mode, or
        /// dashed outlines of every hollow otherwise.
        /// </summary>
        private RubberOfPrimitive rubberItem;

        /// <summary>
        /// Preview rectangle reused for every create-mode rubber; only its Shape changes between
        /// mouse moves.
        /// </summary>
        private ValleLia.Primitives.Rectangle rubberRectangle;
        /// <summary>
        /// Tracker shown at the base point during a move; it is hidden while the base point is
        /// re-picked and shown again afterwards.
        /// </summary>
        private Tracker basePointTracker;

        /// <summary>
        /// Hollow index parsed from the base-point tracker while a new base point is being picked,
        /// otherwise -1; OnBack uses it to restore the old base point.
        /// </summary>
        private int changeBasePointIndex;
        /// <summary>
        /// Snapshot of the hollow list taken when an edit tracker is clicked, and null when no edit
        /// is in progress. Previews always start from this copy, so repeated mouse moves do not
        /// build on each other.
        /// </summary>
        private List<RectangleF> bkHollowRangeList;
        /// <summary>
        /// Index into bkHollowRangeList of the hollow being moved or resized.
        /// </summary>
        private int hollowIndex;
        /// <summary>
        /// Index (0 to 3) of the edge being dragged during a resize, as used by
        /// Math.Rectangle.get_EdgeLine and MoveEdgeLine.
        /// </summary>
        private int lineIndex;

        /// <summary>
        /// All real setup is done in OnInitialize, because it needs the command arguments and the
        /// viewport entity.
        /// </summary>
        public ViewportPolygonise()
        {
        }

        private void DrawRubberRectangle(SelectedPoint tempItem)
        {
            // Visibility and layout are set again on every call, because CreateRubbers hides the
            // rubber and HideRubberRectangle may have hidden it too.
            rubberItem.Visible = true;
            rubberItem.LayoutID = tempItem.Layout.ID;
            // Any size error is ignored here; a bad size only gives a zero-size preview, and the
            // error is reported when the point is actually accepted.
            string errmsg = null;
            Math.Rectangle rangePoint2 = GetSelectedPointRange(tempItem, ref errmsg);
            rubberRectangle.Shape = rangePoint2;
            this.SetRedrawRubber();
        }

        private void DrawRubberRectangle(SelectedPoint p0, SelectedPoint tempItem)
        {
            rubberItem.Visible = true;
            rubberItem.LayoutID = p0.Layout.ID;
            // The two-point rectangle depends only on the anchor and the cursor, so the preview
            // follows the cursor diagonally.
            Math.Rectangle range = this.GetSelectedPointRange(p0, tempItem);
            rubberRectangle.Shape = range;
            this.SetRedrawRubber();
        }

        private void HideRubberRectangle()
        {
            // Redraw is requested only when the rubber was visible, so repeated mouse moves with
            // no anchor point do not trigger redraws.
            if (this.rubberItem.Visible)
            {
                this.rubberItem.Visible = false;
                this.SetRedrawRubber();
            }
        }

        private bool IsRectIntersect(RectangleF rectA, RectangleF rectB)
        {
            // RectangleF.Intersect returns an empty rectangle when the inputs do not overlap.
            // Requiring both sides to be non-zero means rectangles that only touch along an edge
            // or at a corner do not count as intersecting.
            System.Drawing.RectangleF intersect = RectangleF.Intersect(rectA, rectB);
            bool result;
            if (!Math.Calc.IsNearZero(intersect.Width) && !Math.Calc.IsNearZero(intersect.Height))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        private bool IsViewportCoveredByHollowRects(List<RectangleF> rectList)
        {
            // Starts from the full viewport area and removes hollows one at a time. It returns
            // true as soon as no part of the viewport range is still visible in what remains. An
            // empty list leaves the region whole and returns false.
            System.Drawing.Region viewportRegion = new Region(this.viewportEntity.Range);
            foreach (RectangleF hollowRect in rectList)
            {
                viewportRegion.Exclude(hollowRect);
                System.Drawing.RectangleF range = this.viewportEntity.Range;
                // Region.IsVisible(RectangleF) is true if any part of the rectangle lies in the
                // region, so false here means the hollows together cover the entire viewport.
                if (!viewportRegion.IsVisible(range))
                {
                    return true;
                }
            }
            return false;
        }

        private Math.Rectangle GetSelectedPointRange(SelectedPoint p, ref string errmsg)
        {
            // errmsg ends up holding only the last problem found. If both width and height are too
            // small, the height message overwrites the width message.
            errmsg = "";
            Math.Rectangle range = default(Math.Rectangle);
            // The picked point becomes the center first. Z is forced to 0 so the rectangle lies on
            // the XY plane, with its normal along Z and its X axis as the width direction.
            ref Point center = ref range.Center;
            center = p.Point;
            range.Center.Z = 0.0;
            Point normal = Math.Point.ZVector;
            range.Normal = normal;
            Point vector = Math.Point.XVector;
            range.Vector = vector;
            // Sizes below 0.001 become 0 and set an error. The caller checks errmsg before
            // creating, and CreateHollowEdge rejects zero sizes as well.
            if (this.panelApproach.Width >= 0.001)
            {
                range.Width = this.panelApproach.Width;
            }
            else
            {
                range.Width = 0.0;
                errmsg = "横に0以下の数値は指定できません。";
            }
            if (this.panelApproach.Height >= 0.001)
            {
                range.Height = this.panelApproach.Height;
            }
            else
            {
                range.Height = 0.0;
                errmsg = "縦に0以下の数値は指定できません。";
            }
            // Each case moves the rectangle by the vector from the named edge point or corner back
            // to the center. After the move, that point sits exactly where the center was, which
            // is the picked point. Example: if Left lies 5 units left of the center, the rectangle
            // moves 5 units right, so its left side passes through the pick.
            Alignment alignment = this.panelApproach.Alignment;
            switch (alignment)
            {
                case Alignment.LeftBottom:
                    {
                        Point vec = -(range.get_Edge(2) - range.Center);
                        range.Move(vec);
                        break;
                    }
                case Alignment.Bottom:
                    {
                        Point vec = -(range.Bottom - range.Center);
                        range.Move(vec);
                        break;
                    }
                case Alignment.RightBottom:
                    {
                        Point vec = -(range.get_Edge(3) - range.Center);
                        range.Move(vec);
                        break;
                    }
                case Alignment.Left:
                    {
                        Point vec = -(range.Left - range.Center);
                        range.Move(vec);
                        break;
                    }
                // Center alignment needs no move, because the rectangle was built around the
                // picked point.
                case Alignment.Center:
                    {
                        break;
                    }
                case Alignment.Right:
                    {
                        Point vec = -(range.Right - range.Center);
                        range.Move(vec);
                        break;
                    }
                case Alignment.LeftTop:
                    {
                        Point vec = -(range.get_Edge(1) - range.Center);
                        range.Move(vec);
                        break;
                    }
                case Alignment.Top:
                    {
                        Point vec = -(range.Top - range.Center);
                        range.Move(vec);
                        break;
                    }
                case Alignment.RightTop:
                    {
                        Point vec = -(range.get_Edge(0) - range.Center);
                        range.Move(vec);
                        break;
                    }
                // Any alignment value not listed leaves the rectangle centered on the point, just
                // as Center does.
                default:
                    {
                        break;
                    }
            }
            return range;
        }

        private Math.Rectangle GetSelectedPointRange(SelectedPoint p1, SelectedPoint p2)
        {
            Math.Rectangle range = default(Math.Rectangle);
            // The midpoint and absolute differences make the result independent of pick order.
            // Example: (0,0) and (10,-4) give center (5,-2), width 10 and height 4. Two picks with
            // the same X or Y give a zero side, which CreateHollowEdge rejects.
            Point center = (p1.Point + p2.Point) / 2.0;
            range.Center = center;
            range.Center.Z = 0.0;
            Point normal = Math.Point.ZVector;
            range.Normal = normal;
            Point vector = Math.Point.XVector;
            range.Vector = vector;
            range.Width = System.Math.Abs(p2.Point.X - p1.Point.X);
            range.Height = System.Math.Abs(p2.Point.Y - p1.Point.Y);
            return range;
        }

        private bool CreateHollowEdge(Math.Rectangle range, ref string errmsg)
        {
            // Validates a new hollow and then stores it. Nothing is written to the viewport unless
            // every check passes, and on failure errmsg carries the message shown to the user.
            errmsg = "";
            if (Math.Calc.IsNearZero(range.Width))
            {
                errmsg = "横に0以下の数値は指定できません。";
                return false;
            }
            if (Math.Calc.IsNearZero(range.Height))
            {
                errmsg = "縦に0以下の数値は指定できません。";
                return false;
            }
            System.Drawing.RectangleF newHollowRect = range.GetRangeOnXY();
            System.Drawing.RectangleF viewportRange = this.viewportEntity.Range;
            // A hollow that does not overlap the viewport, or only touches its border, is
            // rejected.
            if (!this.IsRectIntersect(viewportRange, newHollowRect))
            {
                errmsg = "ビューの範囲外にワイプを作成する事はできません。";
                return false;
            }
            // This containment test between the new rectangle and the viewport range catches a
            // hollow that would cut away the whole view on its own.
            if (Math.Calc.IsRectBContainedRectA(range.GetRangeOnXY(), this.viewportEntity.Range))
            {
                errmsg = "ビューがすべて抜かれる座標は指定できません。";
                return false;
            }
            List<RectangleF> hollowRectList = this.viewportEntity.HollowRangeList;
            List<RectangleF> externalHollowRectList = new List<RectangleF>();
            // The region starts as the part of the new rectangle inside the viewport. Each
            // existing hollow is removed from it below, so whatever remains is the area the new
            // hollow would actually add.
            Region viewportRegion = new System.Drawing.Region(range.GetRangeOnXY());
            viewportRegion.Intersect(this.viewportEntity.Range);
            foreach (RectangleF hollowRect in hollowRectList)
            {
                ValleLia.Math.Rectangle rect = new Math.Rectangle(hollowRect);
                // A rectangle nearly equal to an existing hollow is rejected as a duplicate.
                if (rect.IsNear(range))
                {
                    errmsg = "ワイプの中を抜く事はできません。";
                    return false;
                }
                System.Drawing.RectangleF rangeXY = range.GetRangeOnXY();
                // A new rectangle lying inside an existing hollow is rejected.
                if (Math.Calc.IsRectBContainedRectA(hollowRect, rangeXY))
                {
                    errmsg = "ワイプの中を抜く事はできません。";
                    return false;
                }
                // Existing hollows swallowed by the new rectangle are collected here. They are
                // removed once the loop ends, so the list is not changed while it is being
                // enumerated.
                if (Math.Calc.IsRectBContainedRectA(rangeXY, hollowRect))
                {
                    externalHollowRectList.Add(hollowRect);
                }
                viewportRegion.Exclude(hollowRect);
            }
            System.Drawing.RectangleF rangeXY2 = range.GetRangeOnXY();
            // If the existing hollows together already cover all of the new rectangle's area
            // inside the view, the new hollow would add nothing and is rejected.
            if (!viewportRegion.IsVisible(rangeXY2))
            {
                errmsg = "ワイプの中を抜く事はできません。";
                return false;
            }
            // Swallowed hollows are replaced by the larger new one instead of being kept as
            // overlapping entries.
            foreach (RectangleF hollowRect2 in externalHollowRectList)
            {
                hollowRectList.Remove(hollowRect2);
            }
            System.Drawing.RectangleF rangeXY3 = range.GetRangeOnXY();
            hollowRectList.Add(rangeXY3);
            // The coverage check runs on the final list, so that several hollows that together
            // blank the view are also caught.
            if (this.IsViewportCoveredByHollowRects(hollowRectList))
            {
                errmsg = "ビューがすべて抜かれる座標は指定できません。";
                return false;
            }
            // The list is written back through HollowRangeList only after every check has passed.
            // The caller then flushes or reports the error.
            this.viewportEntity.HollowRangeList = hollowRectList;
            return true;
        }

        private bool MoveEdgeLineOnHollowEdgeOnAxis(SelectedVectorOnAxis tempItem, ref string errmsg)
        {
            // Rebuilds the dragged hollow from the snapshot each time and moves only edge
            // lineIndex by the axis distance. A preview therefore reflects the total drag, not the
            // change since the last mouse move.
            errmsg = "";
            RectangleF bkHollowRect = bkHollowRangeList[this.hollowIndex];
            Math.Rectangle rect = new Math.Rectangle(bkHollowRect);
            rect.MoveEdgeLine(this.lineIndex, tempItem.Value);
            // Dragging an edge onto the opposite edge leaves a zero side, which is rejected.
            if (Math.Calc.IsNearZero(rect.Width))
            {
                errmsg = "横に0以下の数値は指定できません。";
                return false;
            }
            if (Math.Calc.IsNearZero(rect.Height))
            {
                errmsg = "縦に0以下の数値は指定できません。";
                return false;
            }
            System.Drawing.RectangleF rangeXY = rect.GetRangeOnXY();
            System.Drawing.RectangleF viewportRange = this.viewportEntity.Range;
            if (!this.IsRectIntersect(viewportRange, rangeXY))
            {
                errmsg = "ビューの範囲外にワイプを作成する事はできません。";
                return false;
            }
            if (Math.Calc.IsRectBContainedRectA(rect.GetRangeOnXY(), this.viewportEntity.Range))
            {
                errmsg = "ワイプでビューがすべて抜かれるため、移動/編集できません。";
                return false;
            }
            // A new list is built from the snapshot, so bkHollowRangeList itself is never altered
            // and can still be restored.
            List<RectangleF> hollowRangeList = new List<RectangleF>(this.bkHollowRangeList);
            RectangleF hollowRangeByRect = rect.GetRangeOnXY();
            hollowRangeList[this.hollowIndex] = hollowRangeByRect;
            if (this.IsViewportCoveredByHollowRects(hollowRangeList))
            {
                errmsg = "ワイプでビューがすべて抜かれるため、移動/編集できません。";
                return false;
            }
            // The entity receives the candidate list even during mouse-move previews.
            // OnSelectVectorOnAxis later either flushes it or writes the snapshot back.
            this.viewportEntity.HollowRangeList = hollowRangeList;
            return true;
        }

        private bool MoveHollowEdge(SelectedPoint tempItem, ref string errmsg)
        {
            // Errors from the out-of-view check are only recorded, not returned at once. The later
            // checks still run and the list is still written. The false result then comes from the
            // final IsNullOrEmpty test.
            errmsg = "";
            RectangleF bkHollowRect = bkHollowRangeList[this.hollowIndex];
            Math.Rectangle rect = new Math.Rectangle(bkHollowRect);
            // With no base point picked, the offset moves the hollow's center onto the cursor.
            // Example: center (10,10) and cursor (15,12) give an offset of (5,2).
            Point vec = tempItem.Point - rect.Center;
            // Once a base point has been picked, the hollow moves by cursor minus base point
            // instead. Example: base (12,12) and cursor (15,12) shift the hollow 3 units right.
            if (baseSelectPoint.Count > 0)
            {
                var basePoint = baseSelectPoint[0].Point;
                vec = tempItem.Point - basePoint;
            }
            rect.Center += vec;
            RectangleF moveRect = rect.GetRangeOnXY();
            System.Drawing.RectangleF viewportRange = this.viewportEntity.Range;
            if (!IsRectIntersect(viewportRange, moveRect))
            {
                errmsg = "ビューの範囲外にワイプを作成する事はできません。";
            }
            if (Math.Calc.IsRectBContainedRectA(rect.GetRangeOnXY(), this.viewportEntity.Range))
            {
                errmsg = "ワイプでビューがすべて抜かれるため、移動/編集できません。";
                return false;
            }
            List<RectangleF> hollowRangeList = new List<RectangleF>(this.bkHollowRangeList);
            RectangleF hollowRangeByRect = rect.GetRangeOnXY();
            hollowRangeList[this.hollowIndex] = hollowRangeByRect;
            if (this.IsViewportCoveredByHollowRects(hollowRangeList))
            {
                errmsg = "ワイプでビューがすべて抜かれるため、移動/編集できません。";
                return false;
            }
            this.viewportEntity.HollowRangeList = hollowRangeList;
            // True only when no check has left a message. This covers the out-of-view case, which
            // did not return early.
            return string.IsNullOrEmpty(errmsg);
        }


        private void EditModeChangedEvent(object sender, EventArgs e)
        {
            // Switching mode drops the current trackers and discards any uncommitted preview
            // changes before the new mode sets up its own state.
            this.ClearTracker();
            this.CancelUpdateEntities();

            if (this.panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Create)
            {
                panelApproach.Enabled = true;
                // Create mode starts from an empty point selection, with the base point reset so
                // the first pick is not taken relative to an old point.
                selectPoint.Clear();
                selectPoint.SetBasePoint();
                string distance = "X,Y";
                selectPoint.Panel.AnglePitch = distance;
                SelectItem = selectPoint;
                rubberItem.Visible=false;
            }
            else
            {
                panelApproach.Enabled = false;
                SelectItem = null;
                // Edit and delete modes work through trackers on existing hollows, so no point
                // selector is active until a tracker is clicked.
                CreateTrackers();
            }
            // Rubbers are rebuilt for every mode: the preview rectangle in create mode, or
            // outlines of all hollows otherwise.
            CreateRubbers();
            SetOperationMessage();
        }

        private void ApproachTypeChangedEvent(object sender, EventArgs e)
        {
            // A half-made hollow (one diagonal point already picked) is abandoned when the
            // approach changes, because the two approaches interpret picks differently.
            this.CancelUpdateEntities();
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            SetOperationMessage();

        }

        private void ClickContextMenuItemCreate(object sender, EventArgs e)
        {
            // Each context-menu handler sets the mode on the panel and then runs the same
            // mode-change logic, so the panel and context menu stay in step.
            panelEdit.EditType = ViewportPolygoniseEditPanel.Type.Create;
            EditModeChangedEvent(sender, e);
        }

        private void ClickContextMenuItemEdit(object sender, EventArgs e)
        {
            panelEdit.EditType = ViewportPolygoniseEditPanel.Type.Edit;
            EditModeChangedEvent(sender, e);
        }

        private void ClickContextMenuItemDelete(object sender, EventArgs e)
        {
            panelEdit.EditType = ViewportPolygoniseEditPanel.Type.Delete;
            EditModeChangedEvent(sender, e);
        }

        private void CreateTrackers()
        {

            // Create mode uses no trackers, so nothing is built for it here. Callers that switch
            // to create mode clear trackers themselves.
            if (panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Edit)
            {
                CreateEditModeTrackers();
            }
            else if (panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Delete)
            {
                CreateDeleteModeTrackers();
            }
        }

        private void CreateEditModeTrackers()
        {
            Tracker tracker;

            Trackers trackers = new Trackers();
            // Each hollow gets four resize trackers at the midpoints of its edges and one move
            // tracker at its center.
            List<RectangleF> hollowRangeList = this.viewportEntity.HollowRangeList;
            int count = hollowRangeList.Count;
            for (int i = 0; i < count; i++)
            {
                RectangleF hollowRange = hollowRangeList[i];
                Math.Rectangle rect = new Math.Rectangle(hollowRange);
                for (int li = 0; li < 4; li++)
                {
                    tracker = new Tracker();
                    tracker.LayoutID = this.viewportEntity.LayoutID;
                    tracker.CursorName = "ModifyOnAxis";
                    // The hollow and edge indices are written into the tracker name. The click
                    // handlers read them back by bracket position, so the names must keep this
                    // format.
                    tracker.Name = string.Format("Hollow[{0}].Line[{1}]", i, li);
                    tracker.ToolTipText = "ワイプのサイズを変更します。";
                    tracker.ClientColorNo = (SystemColorNo)Tools.SystemColorNo.FirstTracker;

                    Math.Line line = rect.get_EdgeLine(li);
                    Point center = line.Middle;
                    tracker.Point = center;

                    tracker.Clicked += this.TrackerModifyOnAxisClickedEvent;
                    trackers.Add(tracker);
                }

                tracker = new Tracker();
                tracker.LayoutID = this.viewportEntity.LayoutID;
                tracker.CursorName = "Move";
                tracker.Name = string.Format("Hollow[{0}].Center", i);
                tracker.ToolTipText = "ワイプを移動します。";
                tracker.ClientColorNo = (SystemColorNo)Tools.SystemColorNo.SecondTracker;
                tracker.Point = rect.Center;
                tracker.Clicked += this.TrackerMoveClickedEvent;
                trackers.Add(tracker);
            }

            // Existing trackers are cleared before the new set is added, so rebuilding after a
            // change never leaves stale trackers with outdated indices.
            this.ClearTracker();
            this.AddTrackers(trackers);
        }

        private void CreateDeleteModeTrackers()
        {
            Tracker tracker;

            Trackers trackers = new Trackers();
            // Delete mode shows one tracker per hollow, at its center, named in the same format
            // that TrackerDeleteClickedEvent parses.
            List<RectangleF> hollwRangeList = this.viewportEntity.HollowRangeList;
            int count = hollwRangeList.Count;
            
            for (int i = 0; i < count; i++)
            {
                RectangleF hollowRange = hollwRangeList[i];
                Math.Rectangle rect = new Math.Rectangle(hollowRange);


                tracker = new Tracker();
                tracker.LayoutID = this.viewportEntity.LayoutID;
                tracker.Name = string.Format("Hollow[{0}].Center", i);
                tracker.ToolTipText = "ワイプを削除します。";
                tracker.ClientColorNo = (SystemColorNo)Tools.SystemColorNo.DiagonalTracker;
                tracker.Point = rect.Center;
                tracker.Clicked += this.TrackerDeleteClickedEvent;
                trackers.Add(tracker);
            }
            this.ClearTracker();
            this.AddTrackers(trackers);
        }


        private void TrackerModifyOnAxisClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // The snapshot is taken before anything changes, so the resize previews and any failed
            // commit can go back to this list.
            bkHollowRangeList = this.viewportEntity.HollowRangeList;

            this.hollowIndex = StringConvert.GetParameterBracketToInt(tracker.Name, 0);
            this.lineIndex = StringConvert.GetParameterBracketToInt(tracker.Name, 1);

            // If the tracker name gives an index outside the list or edge range, the snapshot is
            // cleared. The move and select handlers check for null and ignore input while no edit
            // is active.
            if (this.hollowIndex >= 0 && this.hollowIndex < bkHollowRangeList.Count 
                                      && this.lineIndex >= 0 && lineIndex < 4)
            {
                RectangleF bkHollowRect = bkHollowRangeList[this.hollowIndex];
                Math.Rectangle rect = new Math.Rectangle(bkHollowRect);

                Math.Line line = rect.get_EdgeLine(this.lineIndex);
                // The axis runs from the hollow's center to the clicked edge's midpoint, which
                // points straight out through that edge. Example: for the right edge it is (1,0),
                // so the drag moves that edge along X only.
                Point vector = line.Middle - rect.Center;
                Point axisVector = vector.UnitVector();

                this.ClearTracker();
                SelectItem = this.selectVectorOnAxis;
                // The axis starts at the tracker position, which is the edge midpoint, so the
                // distance reported for the drag is measured from the edge's current place.
                this.selectVectorOnAxis.SetAxis(ValleLia.Drawing.DrawingMode.OnXYPlane, tracker.Point, axisVector);
                SetOperationMessage();
            }
            else
            {
                bkHollowRangeList = null;
            }
        }

        private void TrackerMoveClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // The same snapshot rule as a resize applies: the list is saved before the move starts
            // and cleared again if the parsed index is invalid.
            bkHollowRangeList = viewportEntity.HollowRangeList;

            int hollowIndex = StringConvert.GetParameterBracketToInt(tracker.Name, 0);
            this.hollowIndex = hollowIndex;
            if (hollowIndex >= 0 && hollowIndex < bkHollowRangeList.Count)
            {
                this.ClearTracker();
                this.baseSelectPoint.Clear();
                // A dedicated tracker marks the base point. Clicking it switches to
                // baseSelectPoint so the user can choose a different reference point for the move.
                this.basePointTracker = new Tracker();
                this.basePointTracker.LayoutID = viewportEntity.LayoutID;
                this.basePointTracker.CursorName = "MoveBasePoint";
                // The name keeps the hollow index in the first bracket, which
                // TrackerMoveBasePointClickedEvent stores in changeBasePointIndex.
                this.basePointTracker.Name = string.Format("Hollow[{0}].BasePoint", hollowIndex);
                this.basePointTracker.ToolTipText = "移動元となる基準点を変更します。";
                this.basePointTracker.ClientColorNo = (SystemColorNo)Tools.SystemColorNo.ThirdTracker;
                this.basePointTracker.Point = tracker.Point;
                this.basePointTracker.Clicked += this.TrackerMoveBasePointClickedEvent;
                this.AddTracker(this.basePointTracker);
                string distance = "15";
                selectPoint.Panel.AnglePitch = distance;
                SelectItem = this.selectPoint;
                // The move starts relative to the hollow's center, where the clicked tracker sits.
                selectPoint.SetBasePoint(tracker.Point);
                SetOperationMessage();

            }
            else
            {
                bkHollowRangeList=null;
            }
        }

        private void TrackerMoveBasePointClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // A fresh base-point pick replaces any earlier one. After it is accepted,
            // MoveHollowEdge uses cursor minus this point as the offset.
            baseSelectPoint.Clear();
            SelectItem = baseSelectPoint;

            changeBasePointIndex = StringConvert.GetParameterBracketToInt(tracker.Name, 0);

            selectPoint.Clear();
            // Any preview from the move so far is discarded, so the hollow returns to its saved
            // place while the new base point is chosen.
            this.CancelUpdateEntities();
            // The tracker is hidden only while the new base point is picked. OnSelectChangedPoint
            // and OnBack show it again.
            tracker.Visible = false;
            SetOperationMessage();

        }

        private void TrackerDeleteClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            List<RectangleF> hollowRangeList = this.viewportEntity.HollowRangeList;
            var hollowIndex = StringConvert.GetParameterBracketToInt(tracker.Name, 0);

            if (hollowIndex >= 0 && hollowIndex < hollowRangeList.Count)
            {
                // Deletion is committed at once, with no preview stage. Trackers are rebuilt
                // afterwards, because removing an entry shifts the indices of every later hollow
                // and the names must match the new positions.
                hollowRangeList.RemoveAt(hollowIndex);
                this.viewportEntity.HollowRangeList = hollowRangeList;
                FlushUpdateEntities();
                CreateTrackers();
                CreateRubbers();
            }

        }


        private void CreateRubbers()
        {
            // The rubber always starts hidden and empty. In create mode the rectangle stays hidden
            // until OnMovePoint has a position to draw it at.
            rubberItem.Visible = false;
            rubberItem.Clear();
            if (this.panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Create)
            {
                rubberItem.Add(this.rubberRectangle);
            }
            else
            {
                ValleLia.Primitives.Line rubberLine;
                foreach (RectangleF range in this.viewportEntity.HollowRangeList)
                {
                    var rect = new ValleLia.Math.Rectangle(range);
                    // Outlines are rebuilt from the entity's current list, so during a preview
                    // they show the candidate shapes rather than the snapshot.
                    var pointArray = rect.GetEdgePointArray();
                    int length = pointArray.Count;
                    for (int i = 0; i < length; i++)
                    {

                        int numof;
                        // Each point is joined to the next one, and the last point wraps back to
                        // index 0 to close the outline. With four points the segments are 0-1,
                        // 1-2, 2-3 and 3-0.
                        if (i < length - 1)
                        {
                            numof = (i + 1);
 
                        }
                        else
                        {
                            numof = 0;
                        }

                        rubberLine = new ValleLia.Primitives.Line();
                        var pointStart = pointArray[i];
                        rubberLine.Shape.S = pointStart;
                        var pointEnd = pointArray[numof];
                        rubberLine.Shape.E = pointEnd;
                        rubberLine.PenColor = (int)ValleLia.Drawing.PenColor.BrightWhite;
                        // Dashed outlines (pattern 2) set the existing hollows apart from the
                        // create-mode rectangle, which uses pattern 1.
                        rubberLine.PenPattern = 2;
                        rubberLine.PenWidth = 1;
                        rubberItem.Add(rubberLine);
                    }
                }

                rubberItem.LayoutID = viewportEntity.LayoutID;
                rubberItem.Visible = true;
                SetRedrawRubber();
            }

        }


        private void SetOperationMessage()
        {
            // The prompt depends on the mode. In create mode it also depends on how many points
            // are picked; in edit mode it depends on which selector is active.
            if (this.panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Create)
            {
                if (panelApproach.ApproachType == ViewportPolygoniseApproachPanel.Type.Size)
                {
                    if (selectPoint.Count == 0)
                    {
                        this.OperationMessage = "ワイプの頂点を指定します";
                    }
                    else
                    {
                        this.OperationMessage = "対角にあたる､もう一方の頂点を指定します";
                    }
                }
                else if (panelApproach.ApproachType == ViewportPolygoniseApproachPanel.Type.Center)
                {
                    this.OperationMessage = "ワイプを配置する位置を指定します。リボンの[基準位置]で指定した位置が基準になります";
                }
            }
            else if(this.panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Edit)
            {
                // The active selector shows which step of an edit is in progress. With no selector
                // active, the user still has to click a tracker.
                if (SelectItem == selectPoint)
                {
                    this.OperationMessage = "移動先を指定します";
                }
                else if (SelectItem == baseSelectPoint)
                {
                    this.OperationMessage = "移動元となる基準点を指定します";
                }
                else if (SelectItem == selectVectorOnAxis)
                {
                    this.OperationMessage = "変更先の位置を指定します";
                }
                else
                {
                    this.OperationMessage = "移動やサイズ変更をするワイプを指定します";
                }

            }
            else if (this.panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Delete)
            {
                this.OperationMessage = "削除するワイプを指定します";
            }
        }

        /// <summary>コマンドの初期化を行います。</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Fails when the second argument is missing, parses to 0, or does not name a Viewport
            // entity. Otherwise it builds all selectors, rubbers and panels before any other
            // handler runs.
            selectEntity.Clear();
            uint entityId;
            if (args.Length >= 2 && (entityId = StringConvert.ToUInt32(args[1])) != 0u)
            {
                this.viewportEntity = (this.FindEntity(entityId) as Viewport);
                if (this.viewportEntity == null)
                {
                    return false;
                }

                selectPoint = new SelectPoint();
                // Relative mode lets the second diagonal point and move destinations be given
                // relative to the base point set with SetBasePoint.
                selectPoint.SelectMode = SelectPoint.SelectModeFlags.Relative;
                // Points for the main selector are limited to the viewport's own layout, matching
                // the check in OnSelectingPoint.
                selectPoint.OnlyLayoutID = this.viewportEntity.LayoutID;

                selectVectorOnAxis = new SelectVectorOnAxis();
                string distance = "X,Y";
                selectVectorOnAxis.Panel.AnglePitch = distance;

                baseSelectPoint = new SelectPoint();
                baseSelectPoint.CursorName = "SelectPointMoveBasePoint";
                baseSelectPoint.SelectMode = SelectPoint.SelectModeFlags.Relative;

                // No base-point tracker exists yet, and -1 marks that no base point is being
                // re-picked.
                this.basePointTracker = null;
                this.changeBasePointIndex = -1;

                this.rubberRectangle = new Primitives.Rectangle();
                this.rubberRectangle.PenColor = (int)ValleLia.Drawing.PenColor.BrightWhite;
                this.rubberRectangle.PenWidth=1;
                this.rubberRectangle.PenPattern=1;
                Point normal = ValleLia.Math.Point.ZVector;
                this.rubberRectangle.Shape.Normal = normal;
                Point vector = ValleLia.Math.Point.XVector;
                this.rubberRectangle.Shape.Vector = vector;

                rubberItem = new RubberOfPrimitive();
                Color rubberColor = ValleLia.Application.SystemColors.Rubber;
                rubberItem.SetFixColor(rubberColor);
                AddRubberItem(rubberItem);

                this.panelEdit = new ViewportPolygoniseEditPanel();
                // Panel events are hooked here, so mode and approach changes reset selection and
                // previews from the start.
                this.panelEdit.PanelChanged += this.EditModeChangedEvent;

                this.panelApproach = new ViewportPolygoniseApproachPanel();
                this.panelApproach.TypeChanged += this.ApproachTypeChangedEvent;
                return true;
            }
            return false;
        }


        /// <summary>コマンドが開始したときに呼び出されます。</summary>
        public override void OnStart()
        {
            // Both panels are shown together. The approach panel is disabled outside create mode
            // by EditModeChangedEvent.
            this.AddPanel(panelEdit, 10);
            this.AddPanel(panelApproach, 10);

            // The current viewport is locked while the command runs, and OnEnd releases the lock.
            DisableChangeCurrentViewport = true;

            if (this.panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Create)
            {
                string distance = "X,Y";
                selectPoint.Panel.AnglePitch = distance;
                SelectItem = this.selectPoint;
            }
            else
            {
                SelectItem = null;
            }
            SetOperationMessage();
        }

        /// <summary>コマンドが終了したときに呼び出されます。</summary>
        public override void OnEnd()
        {
            DisableChangeCurrentViewport = false;
        }

        /// <summary>入力(改行)操作が行われたときに呼び出されます。</summary>
        public override void OnEnter()
        {
            // Confirming with Enter ends the command. Each hollow change has already been flushed
            // when it was accepted.
            base.CommandEnd();
        }

        /// <summary>入力(改行)操作を行うことができるかどうかを調べるときに呼び出されます。</summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>戻る操作が行われたときに呼び出されます。</summary>
        public override void OnBack()
        {
            // In create mode, Back undoes the most recent flushed change. When nothing has been
            // flushed yet, it ends the command.
            if (this.panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Create)
            {
                if (base.FlushCount == 0)
                {
                    base.CommandEnd();
                }
                else
                {
                    base.Undo();
                }
            }
            else
            {
                // Partway through a move or resize, Back discards the preview and goes back to
                // choosing a tracker without undoing earlier work.
                if (SelectItem == selectPoint || SelectItem == selectVectorOnAxis)
                {
                    this.CancelUpdateEntities();
                    CreateTrackers();
                    CreateRubbers();
                    this.SelectItem = null;
                }
                else if (SelectItem == this.baseSelectPoint)
                {
                        // While a new base point is being picked, Back restores the base point to
                        // the center of the hollow, taken from the snapshot. The index is checked
                        // against the snapshot first.
                        if (this.bkHollowRangeList != null && this.changeBasePointIndex >= 0)
                        {
                            int changeBasePoint = changeBasePointIndex;

                            if (changeBasePoint < bkHollowRangeList.Count)
                            {
                                RectangleF bkHollowRect = bkHollowRangeList[changeBasePoint];
                                Math.Rectangle rect = new Math.Rectangle(bkHollowRect);
                                selectPoint.SetBasePoint(rect.Center);
                            }
                        }

                        SelectItem = selectPoint;
                        changeBasePointIndex = -1;

                        if (this.basePointTracker != null)
                        {
                            this.basePointTracker.Visible = true;
                        }
                }
                else
                {
                    // With no edit step in progress, Back works as in create mode. It also
                    // rebuilds trackers and outlines, because an undo can change the hollow list.
                    if (base.FlushCount == 0)
                    {
                        base.CommandEnd();
                    }
                    else
                    {
                        base.Undo();
                        CreateTrackers();
                        CreateRubbers();
                    }
                }
            }
            SetOperationMessage();
        }

        /// <summary>戻る操作を行うことができるかどうかを調べるときに呼び出されます。</summary>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }



        /// <summary>参照点の移動を行ったときに呼び出されます。</summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Handles only previews; accepted points are handled in OnSelectChangedPoint.
            if (this.panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Create)
            {
                if (this.panelApproach.ApproachType == ViewportPolygoniseApproachPanel.Type.Size)
                {
                    // In the two-point approach, a preview appears only after the first corner is
                    // picked. With no corner picked, the rubber is hidden.
                    if(selectPoint.Count==1)
                    {
                        this.DrawRubberRectangle(selectPoint[0], tempItem);
                    }
                    else
                    {
                        this.HideRubberRectangle();
                    }
                }
                else if (this.panelApproach.ApproachType == ViewportPolygoniseApproachPanel.Type.Center && selectPoint.Count==0)
                {
                    this.DrawRubberRectangle(tempItem);
                }

            }
            else if(this.panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Edit)
            {
                // While the base point is being re-picked, only the outlines are refreshed. The
                // hollow is not moved.
                if (SelectItem == baseSelectPoint)
                {
                    CreateRubbers();
                }
                else if (this.bkHollowRangeList != null)
                {
                    string errmsg = null;
                    // Errors are ignored during a preview. The entity takes whatever
                    // MoveHollowEdge wrote, and the user sees the error only if that point is
                    // accepted.
                    MoveHollowEdge(tempItem, ref errmsg);
                    CreateRubbers();
                }
            }
        }

        /// <summary>参照点の移動が終了したときに呼び出されます。</summary>
        public override void OnLeavePoint()
        {
        }

        /// <summary>「OnMovePoint」でセットした参照点が受け入れ可能かどうかを調べるときに呼び出されます。</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            // Points without a layout, or on another layout than the viewport, are refused for
            // every point selection in this command.
            if (tempItem.Layout != null)
            {
                uint layoutID = tempItem.Layout.ID;
                if (this.viewportEntity.LayoutID == layoutID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>参照点が受け入れられたときに呼び出されます。</summary>
        public override void OnSelectChangedPoint()
        {
            string errmsg = null;
            string errmsg1 = null;
            string errmsg2 = null;

            // p1 and p2 are checked for null below to tell how many points have been picked so
            // far.
            SelectedPoint p1 = selectPoint[0];
            SelectedPoint p2 = selectPoint[1];
            if (this.panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Create)
            {
                if (p1 != null )
                {
                    // Two picks complete a diagonal rectangle. Whether it succeeds or fails, the
                    // selection is cleared so the next hollow starts fresh.
                    if (p2 != null)
                    {
                        var range = GetSelectedPointRange(p1,p2);
                        errmsg1 = "";
                        if (true == CreateHollowEdge(range, ref errmsg1))
                        {
                            this.FlushUpdateEntities();
                        }
                        else
                        {
                            Message.Error(errmsg1);
                        }
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    else  if (this.panelApproach.ApproachType == ViewportPolygoniseApproachPanel.Type.Size)
                    {
                        // After the first diagonal pick, that point becomes the base, so the
                        // second pick can be entered relative to it.
                        selectPoint.SetBasePoint(p1.Point);
                    }
                    else if (this.panelApproach.ApproachType == ViewportPolygoniseApproachPanel.Type.Center)
                    {
                        errmsg = "";
                        var range = GetSelectedPointRange(p1, ref errmsg);
                        // The placed-point approach creates a hollow from a single pick. A size
                        // error from the approach panel blocks creation before CreateHollowEdge
                        // runs.
                        if (string.IsNullOrEmpty(errmsg) && true == CreateHollowEdge(range, ref errmsg))
                        {
                            this.FlushUpdateEntities();
                        }
                        else
                        {
                            Message.Error(errmsg);
                        }
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                }
                else
                {
                    selectPoint.SetBasePoint();
                }
                
            }
            else if(this.panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Edit)
            {
                // Accepting a new base point only updates the reference for the move. The hollow
                // stays where the snapshot had it until a destination is picked.
                if (this.SelectItem == baseSelectPoint)
                {
                    var basePoint = baseSelectPoint[0];
                    selectPoint.SetBasePoint(basePoint.Point);
                    SelectItem = selectPoint;
                    changeBasePointIndex = -1;
                    if (this.basePointTracker != null)
                    {
                        this.basePointTracker.Visible = true;
                        // The base-point tracker moves to the newly chosen point, so clicking it
                        // again starts from there.
                        this.basePointTracker.Point =basePoint.Point;
                    }
                    SetOperationMessage();
                    return;
                }
                // A destination pick commits the move. On failure the snapshot is written back, so
                // the entity never keeps a rejected preview.
                if (this.bkHollowRangeList != null)
                {


                    errmsg2 = "";
                    if (MoveHollowEdge(p1, ref errmsg2))
                    {
                        this.FlushUpdateEntities();
                    }
                    else
                    {
                        this.viewportEntity.HollowRangeList = this.bkHollowRangeList;
                        Message.Error(errmsg2);
                    }
                    // Clearing the snapshot ends the edit, and trackers are rebuilt from the list
                    // as it now stands.
                    this.bkHollowRangeList = null;
                    SelectItem = null;
                    selectPoint.Clear();
                    selectPoint.SetBasePoint();
                    CreateTrackers();
                    CreateRubbers();
                }
                else
                {
                    // With no edit in progress, the pick is ignored and the prompt is left as it
                    // is.
                    return;
                }
            }
            SetOperationMessage();
        }

        /// <summary>移動する線を指定しているときに呼び出されます。</summary>
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            // Previews the resize from the snapshot while the edge is dragged. Any error only
            // blocks the candidate and is not shown.
            if (this.bkHollowRangeList != null)
            {
                string errmsg = null;
                this.MoveEdgeLineOnHollowEdgeOnAxis(tempItem, ref errmsg);
                CreateRubbers();
            }
        }

        /// <summary>移動する線が選択されたときに呼び出されます。</summary>
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
        {
            // Commits the resize when the drag is accepted. If validation fails, the snapshot is
            // restored and the error is shown. The edit ends either way.
            if (this.bkHollowRangeList != null)
            {
                string errmsg = "";
                if (true == this.MoveEdgeLineOnHollowEdgeOnAxis(item, ref errmsg))
                {
                    this.FlushUpdateEntities();
                }
                else
                {
                    this.viewportEntity.HollowRangeList = this.bkHollowRangeList;
                    Message.Error(errmsg);
                }
                this.bkHollowRangeList = null;
                SelectItem = null;
                CreateTrackers();
                CreateRubbers();
                SetOperationMessage();
            }
        }

        /// <summary>プロパティーボタンが押されたときに呼び出されます。</summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // Builds the context menu with one checked button for the current mode, followed by
            // the approach options.
            ContextPanel contextPanel = new ContextPanel();

            string button1Name = "ワイプの作図";
            uint createModeChecked = (panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Create) ? (uint)1 : 0;
            contextPanel.AddButton(button1Name, null, null, true, createModeChecked != 0u, this.ClickContextMenuItemCreate);

            string button2Name = "ワイプの編集";
            uint editModeChecked = (panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Edit) ? (uint)1 : 0;
            contextPanel.AddButton(button2Name, null, null, true, editModeChecked != 0u, this.ClickContextMenuItemEdit);

            string button3Name = "ワイプの削除";
            uint deleteModeChecked = (panelEdit.EditType == ViewportPolygoniseEditPanel.Type.Delete) ? (uint)1 : 0;
            contextPanel.AddButton(button3Name, null, null, true, deleteModeChecked != 0u, this.ClickContextMenuItemDelete);

            contextPanel.AddSeparator();

            var panelContextApproach = new ViewportPolygoniseContextPanel(panelApproach);
            // Approach options matter only when creating, so the wrapped panel is disabled in edit
            // and delete modes.
            if (this.panelEdit.EditType != ViewportPolygoniseEditPanel.Type.Create)
            {
                panelContextApproach.Enabled = false;
            }
            contextPanel.AddControl(panelContextApproach);

            contextForm.Panel = contextPanel;
        }

    }
}
