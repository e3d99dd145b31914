/*
 * Tracks which viewport of the current layout lies under the mouse and lets the user pick it by
 * releasing the button. Mouse move and drag events go to Search, which turns the screen point into
 * paper coordinates, asks the layout for the viewport there, and tells the owning command about
 * changes through OnMoveViewport or OnLeaveViewport. Mouse up runs Select, which clears the hover
 * state and passes the last hovered item to OnSelectViewport. The fields item, activeDrawingPanel
 * and activeMousePoint hold the hover state that the status bar text, the tooltip and the window
 * rubber outline all read.
 */
using ValleLia.Entities.Drawing;
using ValleLia.Drawing;
using System.Drawing;
using System.Runtime.InteropServices;
using ValleLia.Tools;
using ValleLia.Math;
using System;
using System.Windows.Forms;
using ValleLia.Databases;
using Point = System.Drawing.Point;
using Viewport = ValleLia.Drawing.Viewport;
using Layout = ValleLia.Drawing.Layout;
using PointF = ValleLia.Math.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands
{
    public class SelectViewport : SelectItem
    {
        /// <summary>
        /// Wrapper for the hovered viewport; null while the pointer is over no viewport, and set
        /// back to null by Select.
        /// </summary>
        private SelectedViewport item;
        /// <summary>
        /// Panel from the last Search call; MouseLeave sets it to null, and then the status bar and
        /// tooltip helpers take their empty branches.
        /// </summary>
        private DrawingPanel activeDrawingPanel;
        private Point activeMousePoint;
        /// <summary>
        /// Name looked up in Application.Cursors by SetCursor; null or empty selects "Arrow".
        /// </summary>
        public string CursorName;

        #region 検索

        /// <summary>
        /// 検索を行います。
        /// </summary>
        /// <param name="drawingPanel">描画パネル。</param>
        /// <param name="point">画面上の座標。</param>
        private void Search(DrawingPanel drawingPanel, Point point)
        {
            DrawingPanel tempDrawingPanel = this.activeDrawingPanel;
            // UpdateToolTip only touches the newly active panel, so the tooltip on the panel the
            // pointer came from has to be hidden here or it would stay visible.
            if (tempDrawingPanel != null && tempDrawingPanel != drawingPanel)
            {
                tempDrawingPanel.HideToolTip();
            }

            this.activeDrawingPanel = drawingPanel;
            this.activeMousePoint = point;

            Viewport viewport = null;
            if (drawingPanel != null)
            {
                ValleLia.Math.Point paperPoint = (ValleLia.Math.Point)(drawingPanel.PointToPaper(point));

                Layout layout = Database.Layouts[drawingPanel.LayoutID];
                // Layouts flagged IsViewportBar are never searched, so the hover result stays null
                // on them.
                if (layout != null && !layout.IsViewportBar)
                {
                    viewport = layout.FindViewport((PointF)paperPoint);
                }
            }

            SelectedViewport tempItem = this.item;
            if (tempItem != null)
            {
                // The same viewport is still under the pointer (reference comparison), so the
                // command is not notified again and no rubber redraw is requested; only the
                // coordinate text and tooltip follow the pointer.
                if (tempItem.Viewport == viewport)
                {
                    UpdateStatusBarPoint();
                    UpdateToolTip();
                    return;
                }
            }
            else if (viewport == null)
            {
                // Nothing was hovered before and nothing is hovered now, so there is no change to
                // report.
                UpdateStatusBarPoint();
                UpdateToolTip();
                return;
            }

            if (viewport != null)
            {
                // A new SelectedViewport is built on every change; the entity comes from the
                // viewport's ID, and the "as" cast leaves it null when FindEntity returns nothing
                // or an entity of another type.
                SelectedViewport newItem = new SelectedViewport();
                this.item = newItem;
                newItem.Viewport = viewport;
                uint id = viewport.ID;
                DbEntity entity = Database.FindEntity(id);
                this.item.Entity = entity as ValleLia.Entities.Drawing.Viewport;

                this.Command.OnMoveViewport(this.item);
            }
            else
            {
                this.item = null;

                this.Command.OnLeaveViewport();
            }

            UpdateStatusBarPoint();
            UpdateToolTip();

            // Asks for a rubber redraw so DrawSearchViewport outlines the new viewport, or draws
            // no outline once the hover is gone.
            Database.SetRedrawRubber();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 選択します。
        /// </summary>
        private void Select()
        {
            SelectedViewport tempItem = this.item;
            if (tempItem != null)
            {
                SelectedViewport selectedItem = tempItem;
                // The item is cleared before OnSelectViewport runs, so during and after that call
                // RepeatTemp is disabled and no outline is drawn until the next Search finds a
                // viewport.
                this.item = null;

                UpdateStatusBarPoint();
                UpdateToolTip();

                Database.SetRedrawRubber();

                this.Command.OnSelectViewport(selectedItem);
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
               ValleLia.Math.Point paperPoint = (ValleLia.Math.Point)(drawingPanel.PointToPaper(this.activeMousePoint));

                // Coordinates are shown in paper mode with no viewport, even when the pointer is
                // inside one.
                SetStatusBarPointText(DrawingMode.Paper, (Viewport)null, paperPoint);
            }
            else
            {
                SetStatusBarPointText();
            }
        }

        /// <summary>
        /// Viewport情報を表示します。
        /// </summary>
        private void UpdateToolTip()
        {
            DrawingPanel drawingPanel = this.activeDrawingPanel;
            if (drawingPanel != null)
            {
                SelectedViewport item = this.item;
                if (item != null)
                {
                    // The tooltip text is the hovered viewport's name.
                    drawingPanel.ShowToolTip(item.Viewport.Name);
                }
                else
                {
                    drawingPanel.HideToolTip();
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 検索中のViewportを表示します。
        /// </summary>
        /// <param name="drawingPanel">描画パネル。</param>
        /// <param name="graphics">描画オブジェクト。</param>
        private void DrawSearchViewport(DrawingPanel drawingPanel, System.Drawing.Graphics graphics)
        {
            SelectedViewport item = this.item;
            // The outline is drawn only on the panel where the search ran, so other panels showing
            // the same drawing stay unmarked.
            if (item != null && this.activeDrawingPanel == drawingPanel)
            {
                Rectangle rectangle = drawingPanel.RectangleToWindow(item.Viewport.Range);
                Pen pen = new Pen(Application.SystemColors.Rubber, 5);

                // A rectangle with zero or negative width or height is not drawn, but the pen is
                // still disposed.
                if (rectangle.Width > 0 && rectangle.Height > 0)
                {
                    graphics.DrawRectangle(pen, rectangle);
                }

                if (pen != null)
                {
                    pen.Dispose();
                }

                GC.KeepAlive(this);
            }
        }
        #endregion

        [return: MarshalAs(UnmanagedType.U1)]
        internal override bool IsEnableDrawingModeChange()
        {
            // The drawing mode cannot be switched while this selector is running.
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
            // End hides the tooltip on the last active panel but leaves item as it is.
            DrawingPanel drawingPanel = this.activeDrawingPanel;
            if (drawingPanel != null)
            {
                drawingPanel.HideToolTip();
            }

            GC.KeepAlive(this);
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
            // Release selects whatever Search last found; the release point itself is not looked
            // at, and MouseDown does nothing.
            Select();
        }

        internal override void MouseMove(ValleLia.Drawing.DrawingPanel drawingPanel, Point point)
        {
            Search(drawingPanel, point);
        }

        internal override void MouseLeave(ValleLia.Drawing.DrawingPanel drawingPanel)
        {
            // A null panel makes Search find no viewport, so a hovered item is dropped and
            // OnLeaveViewport is raised.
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
            // RepeatTemp sends the current hover to the command again without changing any state.
            if (operation == "RepeatTemp")
            {
                SelectedViewport item = this.item;
                if (item != null)
                {
                    this.Command.OnMoveViewport(item);
                }
            }

            GC.KeepAlive(this);
        }

        internal override void OperationStatus(string operation, CommandStatus status)
        {
            if (operation == "RepeatTemp")
            {
                status.Enabled = this.item != null;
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

        internal override void DrawLayoutRubber(DrawingPanel drawingPanel, ValleLia.Drawing.DrawingResource drawingResource)
        {
        }

        internal override void DrawWindowRubber(DrawingPanel drawingPanel, System.Drawing.Graphics graphics)
        {
            // The hover outline is drawn only in the window rubber pass; DrawLayoutRubber draws
            // nothing.
            DrawSearchViewport(drawingPanel, graphics);
        }
    }
}
