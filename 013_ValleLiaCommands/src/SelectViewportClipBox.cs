/*
 * Finds the clip boxes of a layout viewport that lie under the mouse, lets the user step through
 * them, and picks one. Search turns the screen point into paper coordinates, limits the search to
 * viewport ViewportID when that is nonzero, and tests each clip box's eight projected points
 * against a small search rectangle. Hits are collected in searchItems, and the first becomes
 * tempItem. Next and Prev operations rotate searchItemPosition and set nextMode, so that small
 * pointer movements keep the chosen candidate. Changes reach the command through
 * OnMoveViewportClipBox or OnLeaveViewportClipBox, mouse up passes tempItem to
 * OnSelectViewportClipBox, and DrawLayoutRubber has the viewport draw the hovered clip.
 */
using ValleLia.Entities.Drawing;
using ValleLia.Drawing;
using System.Drawing;
using System.Runtime.InteropServices;
using ValleLia.Tools;
using System.Collections.Generic;
using ValleLia.Math;
using System;
using System.Windows.Forms;
using ValleLia.Databases;
using Point = System.Drawing.Point;
using Viewport = ValleLia.Drawing.Viewport;
using PointF = System.Drawing.PointF;
using Layout = ValleLia.Drawing.Layout;

namespace ValleLia.Commands
{
    public class SelectViewportClipBox : SelectItem
    {
        /// <summary>
        /// When nonzero, only the viewport with this ID is searched, and only while the paper point
        /// lies inside its Range; zero searches whichever viewport the layout finds at the point.
        /// </summary>
        public uint ViewportID;
        /// <summary>
        /// Name looked up in Application.Cursors by SetCursor; null or empty selects "Arrow".
        /// </summary>
        public string CursorName;
        
        private DrawingPanel activeDrawingPanel;
        private Point activeMousePoint;
        /// <summary>
        /// Search rectangle in paper coordinates from the last full search; nextMode compares its
        /// centre with the rectangle at the new pointer position.
        /// </summary>
        private RectangleF searchRange;
        /// <summary>
        /// Candidates from the last full search, in the order of the viewport's box items; each
        /// full Search and each Select empties it.
        /// </summary>
        private List<SelectedViewportClipBox> searchItems;
        /// <summary>
        /// Index of tempItem in searchItems, or -1 when there are no candidates.
        /// </summary>
        private int searchItemPosition;
        /// <summary>
        /// Candidate currently hovered and shown; null when the list is empty.
        /// </summary>
        private SelectedViewportClipBox tempItem;
        /// <summary>
        /// Set by NextSearch and PrevSearch; while it is set, Search keeps the list and the chosen
        /// candidate as long as the pointer stays near the old search position.
        /// </summary>
        private bool nextMode;

        #region 検索

        /// <summary>
        /// 検索を行います。
        /// </summary>
        /// <param name="drawingPanel">描画パネル。</param>
        /// <param name="point">画面上の座標。</param>
        private void Search(DrawingPanel drawingPanel, Point point)
        {
            DrawingPanel tempDrawingPanel = this.activeDrawingPanel;
            if (tempDrawingPanel != null && tempDrawingPanel != drawingPanel)
            {
                tempDrawingPanel.HideToolTip();
            }

            // In next mode, a move on the same panel with a candidate present is first checked
            // against the old position before a fresh search is allowed to throw the cycled choice
            // away.
            if (this.nextMode)
            {
                DrawingPanel newDrawingPanel = this.activeDrawingPanel;
                if (newDrawingPanel != null && newDrawingPanel == drawingPanel)
                {
                    SelectedViewportClipBox item = this.tempItem;
                    if (item != null)
                    {
                        RectangleF newSearchRange = SelectItem.GetSearchRange(newDrawingPanel, point, item.Viewport);
                        RectangleF oldSearchRange = newSearchRange;
                        // The old rectangle is rebuilt with the new size, centred on the old
                        // rectangle's centre. For example, an old range X=100 with Width=10 has
                        // its centre at 105, so the copy spans 100 to 110. A new range at X=108
                        // spans 108 to 118 and overlaps it, so the pointer can drift by less than
                        // one rectangle width.
                        oldSearchRange.X = (float)(this.searchRange.X + this.searchRange.Width * 0.5 - oldSearchRange.Width * 0.5);
                        oldSearchRange.Y = (float)(this.searchRange.Y + this.searchRange.Height * 0.5 - oldSearchRange.Height * 0.5);
                        if (oldSearchRange.IntersectsWith(newSearchRange))
                        {
                            // Only the pointer position changes; the panel, the list, the position
                            // and tempItem are kept, and the command is not notified.
                            this.activeMousePoint = point;

                            UpdateStatusBarPoint();
                            UpdateToolTip();

                            return;
                        }
                    }
                }
            }

            // The previous candidate is kept so that, after the fresh search, the command is told
            // only about a real change.
            SelectedViewportClipBox oldItem = this.tempItem;

            this.activeDrawingPanel = drawingPanel;
            this.activeMousePoint = point;

            this.tempItem = null;

            this.searchItems.Clear();
            this.searchItemPosition = -1;
            this.nextMode = false;

            // The loop body runs once; the break at its end is the only exit, and the continue
            // further down belongs to the inner loop over box items.
            while (true)
            {
                DrawingPanel drawingPanel2 = this.activeDrawingPanel;
                if (drawingPanel2 != null)
                {
                    Layout layout = Database.Layouts[drawingPanel2.LayoutID];
                    if (layout != null && !layout.IsViewportBar)
                    {
                        ValleLia.Math.Point paperPoint = (ValleLia.Math.Point)(this.activeDrawingPanel.PointToPaper(this.activeMousePoint));

                        Viewport viewport;
                        uint id = this.ViewportID;
                        if (id != 0)
                        {
                            // Only the fixed viewport is looked at; it is ignored when it is
                            // missing or the paper point lies outside its Range.
                            viewport = layout.ViewportList.Find(id);
                            if (viewport == null || !viewport.Range.Contains((PointF)paperPoint))
                            {
                                viewport = null;
                            }
                        }
                        else
                        {
                            viewport = layout.FindViewport((PointF)paperPoint);
                        }

                        // Viewports without a Clip produce no candidates.
                        if (viewport != null && viewport.Clip != null)
                        {
                            RectangleF newSearchRange = SelectItem.GetSearchRange(this.activeDrawingPanel, this.activeMousePoint, viewport);
                            this.searchRange = newSearchRange;

                            // Index is the box item's position in this list, and it is stored on
                            // each candidate for the tooltip number and DrawClipRubber.
                            List<ViewportClip.BoxItem> boxItems = viewport.Clip.GetBoxItems();
                            for (int index = 0; index < boxItems.Count; index++)
                            {
                                ViewportClip.BoxItem boxItem = boxItems[index];
                                PointArray points = boxItem.Box.GetEdges();

                                PointF[] pointFs = new PointF[8];
                                ValleLia.Math.Point point3 = new ValleLia.Math.Point();
                                // Each of the eight points from GetEdges goes through
                                // VectorToPaper, is multiplied by viewport.Scale, and is stored as
                                // a float point for the intersection tests.
                                for (int i = 0; i < 8; i++)
                                {
                                    ValleLia.Math.Point point2 = points[i];
                                    point3 = viewport.VectorToPaper(point2) * viewport.Scale;
                                    pointFs[i] = new PointF((float)(point3.X), (float)(point3.Y));
                                }

                                bool flag = false;
                                // Points 0–3 and 4–7 form two closed loops: index i is joined to
                                // i+1, except that 3 closes back to 0 and 7 closes back to 4
                                // (i-3). The loop stops at the first segment that meets
                                // searchRange.
                                for (int i = 0; i < 8; i++)
                                {
                                    if (flag)
                                    {
                                        break;
                                    }

                                    switch (i)
                                    {
                                        case 3:
                                        case 7:
                                            flag |= Calc.Intersects(this.searchRange, pointFs[i], pointFs[i - 3]);
                                            break;

                                        default:
                                            flag |= Calc.Intersects(this.searchRange, pointFs[i], pointFs[i + 1]);
                                            break;
                                    }
                                }

                                if (!flag)
                                {
                                    // A box with positive depth is also tested along its four
                                    // connecting segments, 0–4, 1–5, 2–6 and 3–7.
                                    if (boxItem.Box.Depth > 0)
                                    {
                                        for (int i = 0; i < 4; i++)
                                        {
                                            if (flag)
                                            {
                                                break;
                                            }

                                            flag |= Calc.Intersects(this.searchRange, pointFs[i], pointFs[i + 4]);
                                        }
                                    }
                                    else
                                    {
                                        // A box with no depth has its Normal turned into a paper
                                        // vector. Unless IsNearXY holds for that vector, an
                                        // unbounded line through each of the first four points
                                        // along it is tested with IntersectsXline.
                                        ValleLia.Math.Point vector = viewport.VectorToPaper(boxItem.Box.Normal);

                                        if (!vector.IsNearXY())
                                        {
                                            for (int i = 0; i < 4; i++)
                                            {
                                                if (flag)
                                                {
                                                    break;
                                                }

                                                flag |= Calc.IntersectsXline(this.searchRange, pointFs[i], (PointF)vector);
                                            }
                                        }
                                    }

                                    // No outline was hit, so the pointer is tested against the box
                                    // body: a line through the pointer's model point along the
                                    // viewport normal must cross the box, or the box is skipped.
                                    if (!flag)
                                    {
                                        Box box = boxItem.Box;
                                        if (box.Depth <= 0)
                                        {
                                            // A box with no depth is given a depth of 10000000 and
                                            // moved back by 5000000 along its normal, giving it
                                            // thickness along the normal before the crossing test.
                                            box.Depth = 10000000;
                                            box.Center -= box.Normal * 5000000;
                                        }

                                        ValleLia.Math.Point point4 = (ValleLia.Math.Point)(this.activeDrawingPanel.PointToPaper(this.activeMousePoint));
                                        ValleLia.Math.Point point5 = viewport.PointToModel(point4);
                                        ValleLia.Math.Point normal = viewport.Normal;

                                        if (box.GetCrossPoints(point5, normal).Count <= 0)
                                        {
                                            continue;
                                        }
                                    }
                                }

                                // Candidates are added only when the viewport's ID resolves to a
                                // drawing Viewport entity; a failed cast leaves entity null and
                                // the box is dropped.
                                SelectedViewportClipBox item = new SelectedViewportClipBox();
                                uint id2 = viewport.ID;
                                ValleLia.Entities.Drawing.Viewport entity = Database.FindEntity(id2) as ValleLia.Entities.Drawing.Viewport;
                                item.Entity = entity;
                                item.Viewport = viewport;
                                item.BoxItem = boxItem;
                                item.Index = index;

                                if (entity != null)
                                {
                                    this.searchItems.Add(item);
                                }
                            }
                        }
                    }
                }

                break;
            }

            if (this.searchItems.Count > 0)
            {
                // The first hit becomes the current candidate at position 0.
                this.tempItem = this.searchItems[0];
                this.searchItemPosition = 0;
            }

            SelectedViewportClipBox newItem = this.tempItem;
            if (newItem == null && oldItem == null)
            {
                UpdateStatusBarPoint();
                UpdateToolTip();
            }
            else if (newItem != null && oldItem != null && newItem.Viewport == oldItem.Viewport && newItem.Index == oldItem.Index)
            {
                UpdateStatusBarPoint();
                UpdateToolTip();
            }
            else
            {
                if (newItem != null)
                {
                    this.Command.OnMoveViewportClipBox(newItem);
                }
                else
                {
                    this.Command.OnLeaveViewportClipBox();
                }

                UpdateStatusBarPoint();
                UpdateToolTip();

                Database.SetRedrawRubber();

                // When no change is reported, no rubber redraw is requested.
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 次の検索をします。
        /// </summary>
        private void NextSearch()
        {
            // With fewer than two candidates there is nothing to cycle, and nextMode is left as it
            // was.
            if (this.searchItems.Count < 2)
            {
                GC.KeepAlive(this);
                return;
            }

            this.nextMode = true;
            this.searchItemPosition++;
            // The position wraps forward; with 3 candidates, position 2 steps to 3, which becomes
            // 0.
            if (this.searchItemPosition >= this.searchItems.Count)
            {
                this.searchItemPosition = 0;
            }

            SelectedViewportClipBox newItem = this.searchItems[this.searchItemPosition];
            this.tempItem = newItem;

            this.Command.OnMoveViewportClipBox(newItem);

            UpdateStatusBarPoint();
            UpdateToolTip();

            Database.SetRedrawRubber();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 前の検索をします。
        /// </summary>
        private void PrevSearch()
        {
            if (this.searchItems.Count < 2)
            {
                GC.KeepAlive(this);
                return;
            }

            this.nextMode = true;
            this.searchItemPosition--;
            // The position wraps backward; position 0 steps to -1, which becomes Count-1.
            if (this.searchItemPosition < 0)
            {
                this.searchItemPosition = this.searchItems.Count - 1;
            }

            SelectedViewportClipBox newItem = this.searchItems[this.searchItemPosition];
            this.tempItem = newItem;

            this.Command.OnMoveViewportClipBox(newItem);

            UpdateStatusBarPoint();
            UpdateToolTip();

            Database.SetRedrawRubber();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択します。
        /// </summary>
        private void Select()
        {
            SelectedViewportClipBox newItem = this.tempItem;
            if (newItem != null)
            {
                SelectedViewportClipBox oldItem = newItem;

                // All search state is cleared before OnSelectViewportClipBox runs, so the next
                // move starts a fresh search with nextMode off.
                this.tempItem = null;
                this.searchItems.Clear();
                this.searchItemPosition = -1;
                this.nextMode = false;

                UpdateStatusBarPoint();
                UpdateToolTip();

                Database.SetRedrawRubber();

                this.Command.OnSelectViewportClipBox(oldItem);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ステータスバーの座標点を更新します。
        /// </summary>
        private void UpdateStatusBarPoint()
        {
            DrawingPanel drawingPanel = this.activeDrawingPanel;
            if (drawingPanel != null)
            {
                // The status bar shows model coordinates of the viewport that the layout finds at
                // the pointer, independent of tempItem and ViewportID; outside any viewport the
                // text is cleared.
                Layout layout = Database.Layouts[drawingPanel.LayoutID];
                if (layout != null)
                {
                    PointF paperPoint = this.activeDrawingPanel.PointToPaper(this.activeMousePoint);
                    Viewport viewport = layout.FindViewport(paperPoint);
                    if (viewport != null)
                    {
                        ValleLia.Math.Point point = viewport.PointToModel((ValleLia.Math.Point)paperPoint);
                        SetStatusBarPointText(DrawingMode.Model, viewport, point);
                    }
                    else
                    {
                        SetStatusBarPointText();
                    }
                }
                else
                {
                    SetStatusBarPointText();
                }
            }
            else
            {
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// 検索情報を表示します。
        /// </summary>
        private void UpdateToolTip()
        {
            DrawingPanel drawingPanel = this.activeDrawingPanel;
            if (drawingPanel != null)
            {
                SelectedViewportClipBox item = this.tempItem;
                if (item != null)
                {
                    // For a viewport named "A" with Index 0 and searchItemPosition 1 of 3, the
                    // tooltip reads "Aのクリップ(1)" followed by "2/3" and the key hint, both shown
                    // 1-based.
                    string info = string.Format("{0}のクリップ({1})", item.Viewport.Name, item.Index + 1);
                    info += string.Format("\n{0}/{1} (Space=次候補, Ctrl+Space=前候補)", this.searchItemPosition + 1, this.searchItems.Count);
                    drawingPanel.ShowToolTip(info);
                }
                else
                {
                    drawingPanel.HideToolTip();
                }
            }

            GC.KeepAlive(this);
        }
        #endregion

        [return: MarshalAs(UnmanagedType.U1)]
        internal override bool IsEnableDrawingModeChange()
        {
            return false;
        }

        internal override DrawingMode GetSelectDrawingMode()
        {
            DrawingMode result = this.Command.DrawingMode;

            GC.KeepAlive(this);
            return result;
        }

        internal override void Start()
        {
        }

        internal override void End()
        {
        }

        internal override void Activated()
        {
        }

        internal override void ModeChanged()
        {
        }

        internal override void MouseDown(DrawingPanel drawingPanel, Point point)
        {
        }

        internal override void MouseDrag(DrawingPanel drawingPanel, Point point)
        {
            Search(drawingPanel, point);
        }

        internal override void MouseUp(DrawingPanel drawingPanel, Point point)
        {
            Select();
        }

        internal override void MouseMove(ValleLia.Drawing.DrawingPanel drawingPanel, Point point)
        {
            Search(drawingPanel, point);
        }

        internal override void MouseLeave(ValleLia.Drawing.DrawingPanel drawingPanel)
        {
            Search(null, Point.Empty);
        }

        internal override void MouseDragingRightDown(DrawingPanel drawingPanel, Point point)
        {
        }

        internal override void KeyDown(ValleLia.Drawing.DrawingPanel drawingPanel, System.Windows.Forms.KeyEventArgs e)
        {
        }

        internal override void SetCursor(ValleLia.Drawing.DrawingPanel drawingPanel, Point point)
        {
            if (string.IsNullOrEmpty(this.CursorName))
            {
                const string cursorName = "Arrow";
                drawingPanel.Cursor = Application.Cursors[cursorName];
            }
            else
            {
                string cursorName = this.CursorName;
                drawingPanel.Cursor = Application.Cursors[cursorName];
            }

            GC.KeepAlive(this);
        }

        internal override void Operation(string operation, string value)
        {
            // Next and Prev step through the candidates; RepeatTemp sends the current candidate to
            // the command again without changing state.
            if (operation == "Next")
            {
                NextSearch();
            }
            else if (operation == "Prev")
            {
                PrevSearch();
            }
            else if (operation == "RepeatTemp")
            {
                SelectedViewportClipBox item = this.tempItem;
                if (item != null)
                {
                    this.Command.OnMoveViewportClipBox(item);
                }
            }

            GC.KeepAlive(this);
        }

        internal override void OperationStatus(string operation, CommandStatus status)
        {
            if (operation == "Next")
            {
                // Next and Prev are enabled only when there are at least two candidates to cycle
                // through.
                status.Enabled = this.searchItems.Count > 1;
            }
            else if (operation == "Prev")
            {
                status.Enabled = this.searchItems.Count > 1;
            }
            else if (operation == "RepeatTemp")
            {
                // RepeatTemp is enabled only while a candidate is hovered.
                status.Enabled = this.tempItem != null;
            }

            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal override bool Enter()
        {
            // Enter, EnterStatus, Back and BackStatus do nothing here and each returns false.
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal override bool EnterStatus(CommandStatus status)
        {
            return false;
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        internal override bool Back([MarshalAs(UnmanagedType.U1)] bool ctrl)
        {
            return false;
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        internal override bool BackStatus([MarshalAs(UnmanagedType.U1)] bool ctrl, CommandStatus status)
        {
            return false;
        }
        
        internal override void DrawLayoutRubber(DrawingPanel drawingPanel, DrawingResource drawingResource)
        {
            SelectedViewportClipBox item = this.tempItem;
            if (item != null)
            {
                uint layoutID = item.Viewport.LayoutID;
                // The clip is drawn only on panels showing the layout that owns the hovered
                // viewport, using the stored box index.
                if (drawingPanel.LayoutID == layoutID)
                {
                    SelectedViewportClipBox item2 = this.tempItem;
                    item2.Viewport.DrawClipRubber(drawingResource, item2.Index);
                }
            }

            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Nothing is drawn in the window pass; the highlight comes from DrawLayoutRubber.
        /// </summary>
        internal override void DrawWindowRubber(DrawingPanel drawingPanel, System.Drawing.Graphics graphics)
        {
        }
    }
}
