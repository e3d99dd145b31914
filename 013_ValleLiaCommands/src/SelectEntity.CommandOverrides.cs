/*
 * Handles the entity-picking tool's side of the editor: mouse events, cursor choice, named
 * operations with their enabled state, drop-downs and rubber drawing. A press records the pointer
 * in screen and paper coordinates. A drag only counts once the pointer leaves the range
 * GetDragBeginRange gives around the press point, and at that moment RangeMode decides whether the
 * range selects by intersection or by containment. On release the code either sets up the tracker,
 * or clears the items (unless in append mode), searches the dragged range and calls Select. The
 * handlers share activeDrawingPanel, the active and press points, dragBegin and searchEntityIDs.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Commands
{
    public partial class SelectEntity : SelectItem
    {
        /// <summary>
        /// Modes and options for a pick. Paper and Model get the implicit values 1 and 2, so they
        /// fill the two low bits that GetSelectDrawingMode masks with Paper | Model (3).
        /// </summary>
        public enum SelectModeFlags
        {
            Auto = 0,
            Paper,
            Model,
            // Names the commands use for the same modes: picks in a view are model picks, the
            // others are left to the mode of the drawing.
            VIEWPORT = Model,
            /// <summary>
            /// Every name on these lines equals Auto, which is 0. They add no bit when ORed into a
            /// mode, and masking with any of them gives 0.
            /// </summary>
            USER = Auto, Single = Auto, Read = Auto, SELECT = Auto,
            AlwaysFirst = Auto, Basic = Auto, DbEntity = Auto, LayerSetting = Auto, MainEntity = Auto,
            Drawing = Auto, EntityOnly = Auto, Multi = Auto, Near = Auto, WindowSelect = Auto,
            AllLayers = Auto, Enable = Auto, EntitySelect = Auto, Join = Auto, LastPickEnable = Auto, MachineNumberLinked = Auto,
            OneOfChain = Auto, OnlyEntity = Auto, Part = Auto, Point = Auto, SelectNoSelect = Auto, Zone = Auto,
            // Options other commands set along with the mode, each a bit of its own.
            CallBack = 1 << 3, Entity = 1 << 4, Interactive = 1 << 5, NoAttachRoute = 1 << 6,
            /// <summary>
            /// The option bits start at 1 &lt;&lt; 3 (8), so none of them overlaps Paper (1) or
            /// Model (2). Masking with Paper | Model ignores them all.
            /// </summary>
            NoCreate = 1 << 7, Numeric = 1 << 8, Select = 1 << 9,
            // The single and the ordinary pick; the related entities come with the picked one.
            SelectOne = Single, Common = Auto, RelatedEntities = 1 << 10,
        };

        /// <summary>
        /// Pairs a SelectedEntity with an integer index and an IsExternal flag that starts false.
        /// </summary>
        private class SelectedEntityOrder
        {
            public bool IsExternal = false;
            public int Index;
            public SelectedEntity SelectedEnt;
        };

        /// <summary>
        /// Masks SelectMode down to its Paper and Model bits. For example, Model | CallBack is 2 |
        /// 8 = 10, and 10 &amp; 3 = 2, which gives Model.
        /// </summary>
        internal override DrawingMode GetSelectDrawingMode()
        {
            switch (SelectMode & (SelectModeFlags.Paper | SelectModeFlags.Model))
            {
                case SelectModeFlags.Paper:
                    {
                        return ValleLia.Drawing.DrawingMode.Paper;
                    }
                case SelectModeFlags.Model:
                    {
                        return ValleLia.Drawing.DrawingMode.Model;
                    }
            }
            // Reached when neither bit is set (0) or both are set (3); the owning command's
            // drawing mode decides then.
            return this.Command.DrawingMode;
        }

        internal override void Start()
        {
            // サブウィンドウを作成
            this.Command.Document.ShowSelectEntityPanel();
        }

        /// <summary>
        /// Clears the tracker direction and arrow and the current search, so nothing from this tool
        /// stays on screen after it ends.
        /// </summary>
        internal override void End()
        {
            ClearTrackerDirection();
            ClearTrackerArrow();
            ResetSearch();
        }

        /// <summary>
        /// Repeats what Start does, so the select panel shows again when the tool becomes active
        /// again.
        /// </summary>
        internal override void Activated()
        {
            // サブウィンドウを作成
            this.Command.Document.ShowSelectEntityPanel();
        }

        /// <summary>
        /// モードが変更したときに呼び出すメソッド
        /// </summary>
        internal override void ModeChanged()
        {
        }

        /// <summary>
        /// Records the press point in both coordinate systems and resets dragBegin, so the gesture
        /// counts as a click until MouseDrag sees the pointer leave the drag-begin range.
        /// </summary>
        internal override void MouseDown(DrawingPanel drawingPanel, Point point)
        {
            activeDrawingPanel = drawingPanel;
            activeMousePoint = point;
            activeMousePaperPoint = activeDrawingPanel.PointToPaper(activeMousePoint);
            mouseDownPoint = point;
            mouseDownPaperPoint = activeDrawingPanel.PointToPaper(mouseDownPoint);
            dragBegin = false;
        }

        internal override void MouseDrag(DrawingPanel drawingPanel, Point point)
        {
            // Drags are handled only in the panel where the press or the last move happened, and
            // only while a range may be drawn at all.
            if ((activeDrawingPanel == drawingPanel) && EnabledSelectRange)
            {
                PointF point1 = activeDrawingPanel.PointToPaper(point);
                // Before a drag has begun, each move is tested against the small rectangle around
                // the press point.
                if (!dragBegin)
                {
                    Rectangle dragRange = GetDragBeginRange(mouseDownPoint);
                    // Once the pointer leaves the rectangle, the drag begins and the range mode is
                    // chosen once from the RangeMode setting. Values other than 1, 2 or 3 leave
                    // IntersectsMode as it was.
                    if (!dragRange.Contains(point))
                    {
                        dragBegin = true;
                        if (Application.SelectEntitySettings.RangeMode == 1)
                        {
                            // 交差範囲
                            Application.SelectEntitySettings.IntersectsMode = true;
                        }
                        else if (Application.SelectEntitySettings.RangeMode == 2)
                        {
                            // 内包範囲
                            Application.SelectEntitySettings.IntersectsMode = false;
                        }
                        else if (Application.SelectEntitySettings.RangeMode == 3)
                        {
                            // 右から左は交差範囲、左から右は内包範囲
                            if (mouseDownPaperPoint.X > point1.X)
                            {
                                // Paper X smaller than at the press means the drag runs right to
                                // left. For example, a press at X = 100 and a pointer at X = 80
                                // selects by intersection.
                                Application.SelectEntitySettings.IntersectsMode = true;
                            }
                            else
                            {
                                Application.SelectEntitySettings.IntersectsMode = false;
                            }
                        }
                    }
                    else
                    {
                        // Still inside the rectangle: the active point is not updated and nothing
                        // is redrawn, so small jitter of a click never shows a range.
                        return;
                    }
                }
                else
                {
                    // In direction mode, the range type follows the pointer as it crosses back
                    // over the press X while the drag goes on.
                    if (Application.SelectEntitySettings.RangeMode == 3)
                    {
                        // Detects a crossing between the previous active paper point and the new
                        // one. For example, with the press at X = 100, a previous X of 120 and a
                        // new X of 90, the first clause holds and the mode flips to intersection.
                        if (((mouseDownPaperPoint.X > point1.X) && (mouseDownPaperPoint.X <= activeMousePaperPoint.X))
                            || ((mouseDownPaperPoint.X <= point1.X) && (mouseDownPaperPoint.X > activeMousePaperPoint.X)))
                        {
                            // The mode is toggled rather than recomputed, so a value changed
                            // otherwise during the drag stays inverted relative to the drag
                            // direction.
                            bool intersectsMode = Application.SelectEntitySettings.IntersectsMode;
                            Application.SelectEntitySettings.IntersectsMode = (intersectsMode) ? false : true;
                        }
                    }
                }
                // The active point is updated only after the crossing test, because that test
                // compares against the previous active paper point.
                activeMousePoint = point;
                activeMousePaperPoint = point1;
                // A drag passes true here, while MouseMove passes false.
                ChangedActiveMousePoint(true);
            }
            return;
        }

        internal override void MouseUp(DrawingPanel drawingPanel, Point point)
        {
            // In cancel mode the tracker and the clearing are skipped, so existing items are kept
            // and control goes straight to the range search and Select.
            if (!IsCancelMode())
            {
                bool tracker = false;
                // Only a plain click that found no entities under the pointer may try the tracker.
                if ((!dragBegin) && (searchEntityIDs.Count == 0))
                {
                    tracker = SetTrackerParam(drawingPanel, point);
                }
                // When SetTrackerParam accepts the click, the rubber is redrawn and the bar shown,
                // and the release ends here without selecting anything.
                if (tracker)
                {
                    drawingPanel.SetRedrawRubber();
                    ShowBar();
                    return;
                }
                else if (!IsAppendMode())
                {
                    // Outside append mode a new pick replaces the current items. If Command is
                    // null afterwards, the release stops before selecting.
                    ClearItem();
                    if (this.Command == null)
                    {
                        return;
                    }
                }
            }
            if (dragBegin)
            {
                // After a real drag, the entities inside the range are gathered into the search
                // results first, so Select acts on them.
                SearchEntities(true);
            }
            // dragBegin is reset before Select, so any code reached from Select no longer sees a
            // drag in progress.
            dragBegin = false;
            Select();
            OnUpdateInterferencePanel();
            OnUpdateMarkerPanel();
        }

        internal override void MouseMove(DrawingPanel drawingPanel, Point point)
        {
            // When the pointer moves into another panel, the old panel's rubber is redrawn away
            // and the search is reset, so results from one panel are never used in another.
            if (activeDrawingPanel != drawingPanel)
            {
                if (activeDrawingPanel != null)
                {
                    activeDrawingPanel.SetRedrawRubber();
                }
                ResetSearch();
            }
            activeDrawingPanel = drawingPanel;
            activeMousePoint = point;
            activeMousePaperPoint = activeDrawingPanel.PointToPaper(activeMousePoint);
            // Refreshes the search and the feedback for the new position. Plain moves pass false.
            ChangedActiveMousePoint(false);
        }

        /// <summary>
        /// Drops the drag and the search, updates the status bar, and clears activeDrawingPanel.
        /// Until a press or move sets it again, MouseDrag's panel check fails and drags are
        /// ignored.
        /// </summary>
        internal override void MouseLeave(DrawingPanel drawingPanel)
        {
            if (activeDrawingPanel != null)
            {
                activeDrawingPanel.SetRedrawRubber();
                activeDrawingPanel.HideToolTip();
            }
            dragBegin = false;
            ResetSearch();
            UpdateStatusBarPoint();
            activeDrawingPanel = null;
        }

        internal override void MouseHover(DrawingPanel drawingPanel)
        {
            ShowSearchEntity();
        }

        /// <summary>
        /// A right-button press during a drag flips intersection and containment; before the drag
        /// has begun it does nothing.
        /// </summary>
        internal override void MouseDragingRightDown(DrawingPanel drawingPanel, Point point)
        {
            if (dragBegin)
            {
                ChangeIntersectsMode();
            }
        }

        internal override void KeyDown(DrawingPanel drawingPanel, KeyEventArgs e)
        {
        }

        /// <summary>
        /// In Model mode a select cursor only appears over a viewport of the panel's layout; off
        /// any viewport, or with no layout for the panel's ID, the cursor is "No". In every other
        /// case a non-empty CursorName overrides the cursors chosen here, and cancel mode takes
        /// precedence over append mode.
        /// </summary>
        internal override void SetCursor(DrawingPanel drawingPanel, Point point)
        {
            if (GetSelectDrawingMode() == ValleLia.Drawing.DrawingMode.Model)
            {
                ValleLia.Drawing.Layout activeLayout = Database.Layouts[drawingPanel.LayoutID];
                if (activeLayout != null)
                {
                    PointF pt = drawingPanel.PointToPaper(point);
                    // The second argument is passed as true; the result is only tested against
                    // null.
                    if (activeLayout.FindViewport(pt, true) != null)
                    {
                        if (string.IsNullOrEmpty(CursorName))
                        {
                            if (IsCancelMode())
                            {
                                drawingPanel.Cursor = Application.Cursors["SelectEntitySub"];
                            }
                            else
                            {
                                if (IsAppendMode())
                                {
                                    drawingPanel.Cursor = Application.Cursors["SelectEntityAdd"];
                                }
                                else
                                {
                                    drawingPanel.Cursor = Application.Cursors["SelectEntity"];
                                }
                            }
                        }
                        else
                        {
                            drawingPanel.Cursor = Application.Cursors[CursorName];
                        }
                    }
                    else
                    {
                        drawingPanel.Cursor = Application.Cursors["No"];
                    }
                }
                else
                {
                    drawingPanel.Cursor = Application.Cursors["No"];
                }
            }
            else
            {
                if (string.IsNullOrEmpty(CursorName))
                {
                    if (IsCancelMode())
                    {
                        drawingPanel.Cursor = Application.Cursors["SelectEntitySub"];
                    }
                    else
                    {
                        if (IsAppendMode())
                        {
                            drawingPanel.Cursor = Application.Cursors["SelectEntityAdd"];
                        }
                        else
                        {
                            drawingPanel.Cursor = Application.Cursors["SelectEntity"];
                        }
                    }
                }
                else
                {
                    drawingPanel.Cursor = Application.Cursors[CursorName];
                }
            }
            return;
        }

        /// <summary>
        /// Same precedence as SetCursor, but the only requirement is Model mode with a current
        /// viewport in the database, and CursorName is not consulted. Any other case gives "No".
        /// </summary>
        internal override string GetShadingSelectCursorKey()
        {
            string key = "No";
            if ((GetSelectDrawingMode() == DrawingMode.Model) && (Database.CurrentViewport != null))
            {
                if (IsCancelMode())
                {
                    key = "SelectEntitySub";
                }
                else
                {
                    if (IsAppendMode())
                    {
                        key = "SelectEntityAdd";
                    }
                    else
                    {
                        key = "SelectEntity";
                    }
                }
            }
            return key;
        }

        /// <summary>
        /// Dispatches on the exact operation name. Names not listed fall through with no effect.
        /// Each of these names must match a branch in OperationStatus for its command to be
        /// enabled.
        /// </summary>
        internal override void Operation(string operation, string value)
        {
            if (operation == "Next")
            {
                // While a drag is in progress, Next and Prev flip the range type instead of
                // cycling the candidate under the pointer.
                if (dragBegin)
                {
                    ChangeIntersectsMode();
                }
                else
                {
                    // The bar is hidden before stepping to the next or previous temporary item.
                    HideBar();
                    NextTempItem();
                }
            }
            else if (operation == "Prev")
            {
                if (dragBegin)
                {
                    ChangeIntersectsMode();
                }
                else
                {
                    HideBar();
                    PrevTempItem();
                }
            }
            else if (operation == "All")
            {
                SelectAll();
            }
            else if (operation == "SelectID")
            {
                SelectID(value);
            }
            else if (operation == "Reverse")
            {
                SelectReverse();
            }
            else if (operation == "Last")
            {
                SelectLast();
            }
            else if (operation == "SelectFromLayersPanel")
            {
                SelectFromLayersPanel();
            }
            else if (operation == "SelectFromShadingPanel")
            {
                SelectFromShadingPanel(value);
            }
            else if (operation == "SelectEntitiesFromShadingPanel")
            {
                SelectEntitiesFromShadingPanel(value);
            }
            else if (operation == "SelectBar")
            {
                // One operation toggles the bar: it hides the bar when visible and shows it
                // otherwise.
                if (Application.MainForm.SelectBar.Visible)
                {
                    HideBar();
                }
                else
                {
                    ShowBar();
                }
            }
            else if (operation == "ChangeAppendMode")
            {
                ChangeAppendMode();
            }
            else if (operation == "ChangeCancelMode")
            {
                ChangeCancelMode();
            }
            else if (operation == "ChangeSelectGroup")
            {
                ChangeSelectGroup();
            }
            else if (operation == "NarrowDown")
            {
                NarrowDown(value);
            }
            else if (operation == "Expand")
            {
                Expand();
            }
            else if (operation == "RouteAll")
            {
                // These Route names expand with ExpandRoute; the names ending in Both further down
                // pass the same modes to ExpandRouteBoth.
                ExpandRoute(ValleLia.Entities.Facility.ExpandRouteMode.All);
            }
            else if (operation == "RouteAllNoJunction")
            {
                ExpandRoute(ValleLia.Entities.Facility.ExpandRouteMode.NoJunction);
            }
            else if (operation == "RouteStraight")
            {
                ExpandRoute(ValleLia.Entities.Facility.ExpandRouteMode.Straight);
            }
            else if (operation == "RouteNoBranch")
            {
                ExpandRoute(ValleLia.Entities.Facility.ExpandRouteMode.StraightBranch);
            }
            else if (operation == "RouteNoVertical")
            {
                ExpandRoute(ValleLia.Entities.Facility.ExpandRouteMode.Horizontal);
            }
            else if (operation == "RouteSamePurpose")
            {
                ExpandRoute(ValleLia.Entities.Facility.ExpandRouteMode.Purpose);
            }
            else if (operation == "RouteSamePurposeAcrossJunction")
            {
                ExpandRoute(ValleLia.Entities.Facility.ExpandRouteMode.PurposeAcrossJunction);
            }
            else if (operation == "RouteSameSize")
            {
                ExpandRoute(ValleLia.Entities.Facility.ExpandRouteMode.Size);
            }
            else if (operation == "RouteSameHeight")
            {
                ExpandRoute(ValleLia.Entities.Facility.ExpandRouteMode.Height);
            }
            else if (operation == "RouteSameTilt")
            {
                ExpandRoute(ValleLia.Entities.Facility.ExpandRouteMode.Tilt);
            }
            else if (operation == "SelectSystem")
            {
                // SelectSystem is the only operation that uses the Root mode, and it always goes
                // through ExpandRouteBoth.
                ExpandRouteBoth(ValleLia.Entities.Facility.ExpandRouteMode.Root);
            }
            else if (operation == "RouteAllBoth")
            {
                ExpandRouteBoth(ValleLia.Entities.Facility.ExpandRouteMode.All);
            }
            else if (operation == "RouteAllNoJunctionBoth")
            {
                ExpandRouteBoth(ValleLia.Entities.Facility.ExpandRouteMode.NoJunction);
            }
            else if (operation == "RouteStraightBoth")
            {
                ExpandRouteBoth(ValleLia.Entities.Facility.ExpandRouteMode.Straight);
            }
            else if (operation == "RouteNoBranchBoth")
            {
                ExpandRouteBoth(ValleLia.Entities.Facility.ExpandRouteMode.StraightBranch);
            }
            else if (operation == "RouteNoVerticalBoth")
            {
                ExpandRouteBoth(ValleLia.Entities.Facility.ExpandRouteMode.Horizontal);
            }
            else if (operation == "RouteSamePurposeBoth")
            {
                ExpandRouteBoth(ValleLia.Entities.Facility.ExpandRouteMode.Purpose);
            }
            else if (operation == "RouteSamePurposeAcrossJunctionBoth")
            {
                ExpandRouteBoth(ValleLia.Entities.Facility.ExpandRouteMode.PurposeAcrossJunction);
            }
            else if (operation == "RouteSameSizeBoth")
            {
                ExpandRouteBoth(ValleLia.Entities.Facility.ExpandRouteMode.Size);
            }
            else if (operation == "RouteSameHeightBoth")
            {
                ExpandRouteBoth(ValleLia.Entities.Facility.ExpandRouteMode.Height);
            }
            else if (operation == "RouteSameTiltBoth")
            {
                ExpandRouteBoth(ValleLia.Entities.Facility.ExpandRouteMode.Tilt);
            }
            else if (operation == "SameCircuitNumber")
            {
                // The flag is true only for the variant named with equipment.
                SameCircuitNumber(false);
            }
            else if (operation == "SameCircuitNumberWithEquipment")
            {
                SameCircuitNumber(true);
            }
            else if (operation == "RouteBetween")
            {
                RouteBetween();
            }
            else if (operation == "SameParts")
            {
                // The first flag is true for the two Kind names, and the second is true for the
                // two Container names.
                SameParts(false, false);
            }
            else if (operation == "SamePartsContainer")
            {
                SameParts(false, true);
            }
            else if (operation == "SamePartsKind")
            {
                SameParts(true, false);
            }
            else if (operation == "SamePartsKindContainer")
            {
                SameParts(true, true);
            }
        }

        internal override void OperationStatus(string operation, CommandStatus status)
        {
            // Next and Prev are enabled during a drag, where they flip the range type, or when the
            // search under the pointer has at least one entity to cycle through.
            if (operation == "Next")
            {
                if (dragBegin)
                {
                    status.Enabled = true;
                }
                else
                {
                    status.Enabled = (searchEntityIDs.Count > 0) ? true : false;
                }
            }
            else if (operation == "Prev")
            {
                if (dragBegin)
                {
                    status.Enabled = true;
                }
                else
                {
                    status.Enabled = (searchEntityIDs.Count > 0) ? true : false;
                }
            }
            else if (operation == "All")
            {
                // These five selection operations are disabled while cancel mode is on.
                status.Enabled = (!cancelMode) ? true : false;
            }
            else if (operation == "SelectID")
            {
                status.Enabled = (!cancelMode) ? true : false;
            }
            else if (operation == "Reverse")
            {
                status.Enabled = (!cancelMode) ? true : false;
            }
            else if (operation == "Last")
            {
                status.Enabled = (!cancelMode) ? true : false;
            }
            else if (operation == "SelectFromLayersPanel")
            {
                status.Enabled = (!cancelMode) ? true : false;
            }
            else if (operation == "SelectFromShadingPanel")
            {
                // The two shading-panel operations are always enabled, cancel mode or not.
                status.Enabled = true;
            }
            else if (operation == "SelectEntitiesFromShadingPanel")
            {
                status.Enabled = true;
            }
            else if (operation == "ShowBar")
            {
                status.Enabled = true;
            }
            else if (operation == "HideBar")
            {
                status.Enabled = true;
            }
            else if (operation == "ChangeAppendMode")
            {
                ChangeAppendModeStatus(status);
            }
            else if (operation == "ChangeCancelMode")
            {
                ChangeCancelModeStatus(status);
            }
            else if (operation == "ChangeSelectGroup")
            {
                ChangeSelectGroupStatus(status);
            }
            else if (operation == "NarrowDown")
            {
                NarrowDownStatus(status);
            }
            else if (operation == "Expand")
            {
                ExpandStatus(status);
            }
            else if (operation == "SelectSystem")
            {
                // Each Route name and its Both variant are checked with the same ExpandRouteStatus
                // mode, so the two are enabled together. Operation names not handled here leave
                // the status as it was passed in.
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.Root, status);
            }
            else if (operation == "RouteAll")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.All, status);
            }
            else if (operation == "RouteAllNoJunction")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.NoJunction, status);
            }
            else if (operation == "RouteStraight")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.Straight, status);
            }
            else if (operation == "RouteNoBranch")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.StraightBranch, status);
            }
            else if (operation == "RouteNoVertical")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.Horizontal, status);
            }
            else if (operation == "RouteSamePurpose")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.Purpose, status);
            }
            else if (operation == "RouteSamePurposeAcrossJunction")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.PurposeAcrossJunction, status);
            }
            else if (operation == "RouteSameSize")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.Size, status);
            }
            else if (operation == "RouteSameHeight")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.Height, status);
            }
            else if (operation == "RouteSameTilt")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.Tilt, status);
            }
            else if (operation == "RouteAllBoth")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.All, status);
            }
            else if (operation == "RouteAllNoJunctionBoth")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.NoJunction, status);
            }
            else if (operation == "RouteStraightBoth")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.Straight, status);
            }
            else if (operation == "RouteNoBranchBoth")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.StraightBranch, status);
            }
            else if (operation == "RouteNoVerticalBoth")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.Horizontal, status);
            }
            else if (operation == "RouteSamePurposeBoth")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.Purpose, status);
            }
            else if (operation == "RouteSamePurposeAcrossJunctionBoth")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.PurposeAcrossJunction, status);
            }
            else if (operation == "RouteSameSizeBoth")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.Size, status);
            }
            else if (operation == "RouteSameHeightBoth")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.Height, status);
            }
            else if (operation == "RouteSameTiltBoth")
            {
                ExpandRouteStatus(ValleLia.Entities.Facility.ExpandRouteMode.Tilt, status);
            }
            else if (operation == "SameCircuitNumber")
            {
                SameCircuitNumberStatus(status);
            }
            else if (operation == "SameCircuitNumberWithEquipment")
            {
                SameCircuitNumberStatus(status);
            }
            else if (operation == "RouteBetween")
            {
                RouteBetweenStatus(status);
            }
            else if ((operation == "SameParts") || (operation == "SamePartsContainer") || (operation == "SamePartsKind") || (operation == "SamePartsKindContainer"))
            {
                // All four SameParts variants share one status check, whatever flags Operation
                // would pass.
                SamePartsStatus(status);
            }
        }

        internal override void OperationDropDown(string operation, Rectangle bounds, Form owner)
        {
            // Only these four operation names open a drop-down. Any other name does nothing.
            if ((operation == "SelectSystem") || (operation == "SameCircuitNumber") || (operation == "RouteBetween") || (operation == "SameParts"))
            {
                ValleLia.Forms.SelectEntityRootDropDown dlg = new ValleLia.Forms.SelectEntityRootDropDown();
                Size size = dlg.Size;
                // The drop-down keeps its own default size and is placed by GetDropDownBounds
                // relative to the bounds of the button that opened it.
                Rectangle dropBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(bounds, size);
                dlg.Bounds = dropBounds;
                dlg.Show(owner);
            }
        }

        /// <summary>
        /// Enter has no action for this tool; EnterStatus below also returns false.
        /// </summary>
        internal override bool Enter()
        {
            return false;
        }

        internal override bool EnterStatus(CommandStatus status)
        {
            return false;
        }

        /// <summary>
        /// Back is offered when any own or external items are selected. For example, 0 items and 2
        /// external items gives a total of 2, which enables it and returns true. With none, it
        /// returns false and the status is left unchanged.
        /// </summary>
        internal override bool BackStatus(bool ctrl, CommandStatus status)
        {
            int externalItemsCount = externalItems.Count;
            if ((items.Count + externalItemsCount) > 0)
            {
                status.Enabled = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The layout rubber draws the highlight of the searched entities.
        /// </summary>
        internal override void DrawLayoutRubber(DrawingPanel drawingPanel, DrawingResource drawingResource)
        {
            DrawSearchEntity(drawingPanel, drawingResource);
        }

        /// <summary>
        /// The window rubber draws the drag range directly with the panel's Graphics.
        /// </summary>
        internal override void DrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics)
        {
            DrawSearchRange(drawingPanel, graphics);
        }
    }
}
