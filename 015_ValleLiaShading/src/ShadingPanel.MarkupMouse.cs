/*
 * Routes mouse and keyboard input on the panel into markup editing, branching on markupMode. In
 * Select mode, a press either grabs a tracker under the pointer or starts a click or rubber-band
 * selection. That selection is tracked in selectMarkupItemStatus and selectMarkupRange and is
 * committed from the pending "selecting" set on release. Move and Rotate use a two-press toggle
 * keyed on MarkupItems.HasBackup: the first press backs up the selection, moves update it, and the
 * next press ends it; a press in Modify mode likewise ends an edit whose backup exists. Drawing
 * modes share a two-click protocol through tempMarkupItem and lastMarkupPoint, and the Setup*
 * methods build each item's geometry from a start and end point and copy pen settings from the
 * matching MarkupPanel sub-panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Tools;

#region ValleLia.Shading
namespace ValleLia.Shading
{
    /// <summary>
    /// ドキュメント描画以外の機能を含むビューです。
    /// </summary>
    public partial class ShadingPanel : System.Windows.Forms.UserControl, ValleLia.Tools.IMouseEnterPanel
    {
        #region イベント ハンドラ
        /// <summary>
        /// Clears the right-press flag first, so a context menu in OnMarkupMouseUp only opens for a
        /// right button that was pressed on this panel after any earlier press. Left presses are
        /// dispatched per mode, and right presses only set the flag.
        /// </summary>
        void OnMarkupMouseDown(MouseEventArgs e)
        {
            this.markupMouseRightDown = false;

            if (e.Button == MouseButtons.Left)
            {
                switch (this.markupMode)
                {
                    case MarkupMode.Select:
                        // With no markup item collection there is nothing to hit-test or select,
                        // so the press is ignored and selection state is left as it was.
                        if (this.MarkupItems == null)
                        {
                            break;
                        }
                        // Hit-tests the trackers of the items at the pointer, first with the last
                        // argument false; a null result means no tracker was hit.
                        string name = this.MarkupItems.FindTracker(e.Location, this.Size, false);
                        if (name == null)
                        {
                            // For gesture or legacy touch events only, a second hit-test is made
                            // with the last argument true. This is the same condition that enables
                            // the box-based selection further down.
                            if (this.gestureEvent || Application.TouchWindow.IsLegacyEvent())
                            {
                                name = this.MarkupItems.FindTracker(e.Location, this.Size, true);
                            }
                        }
                        if (name != null)
                        {
                            // A tracker hit starts modification of that item and skips all
                            // range-selection setup below, so selectMarkupItemStatus is not set to
                            // Down.
                            this.StartModifyMarkupItem(name);
                        }
                        else
                        {
                            // A plain click clears the current selection before the new pick. With
                            // only Ctrl or only Shift held, the existing selection is kept.
                            if (Application.ModifierKeys.CtrlOnly == false && Application.ModifierKeys.ShiftOnly == false)
                            {
                                // Repaint and the selection-changed notification are only issued
                                // when ResetSelected reports a change, so clicking empty space
                                // with nothing selected does not raise a notification.
                                if (this.MarkupItems.ResetSelected())
                                {
                                    this.Invalidate();
                                    this.SelectedChangedMarkupItem();
                                }
                            }

                            // Runs for touch input the same hit-selection that OnMarkupMouseMove
                            // runs while hovering with no button held. The first box is 8 by 8
                            // around the press: a press at (100,50) gives X=96, Y=46, W=8, H=8.
                            if (this.gestureEvent || Application.TouchWindow.IsLegacyEvent())
                            {
                                this.selectMarkupRange.X = e.Location.X - 4;
                                this.selectMarkupRange.Y = e.Location.Y - 4;
                                this.selectMarkupRange.Width = 8;
                                this.selectMarkupRange.Height = 8;
                                // The box is converted to markup coordinates using the panel size;
                                // ShiftOnly is passed through to SetSelecting.
                                if (this.MarkupItems.SetSelecting(MarkupItem.RectangleToMarkup(this.selectMarkupRange, this.Size), Application.ModifierKeys.ShiftOnly))
                                {
                                    this.Invalidate();
                                }
                                // If the small box caught nothing, a 40 by 40 box is tried: a
                                // press at (100,50) gives X=80, Y=30, W=40, H=40. The larger box
                                // is not tried when the first pass found something.
                                if (this.MarkupItems.SelectingCount == 0)
                                {
                                    this.selectMarkupRange.X = e.Location.X - 20;
                                    this.selectMarkupRange.Y = e.Location.Y - 20;
                                    this.selectMarkupRange.Width = 40;
                                    this.selectMarkupRange.Height = 40;
                                    if (this.MarkupItems.SetSelecting(MarkupItem.RectangleToMarkup(this.selectMarkupRange, this.Size), Application.ModifierKeys.ShiftOnly))
                                    {
                                        this.Invalidate();
                                    }
                                }
                            }

                            // Down state plus selectMarkupPoint record the press.
                            // OnMarkupMouseMove turns Down into Range once the pointer leaves
                            // selectMarkupRange, and uses selectMarkupPoint as the fixed corner of
                            // the rubber band.
                            this.selectMarkupItemStatus = SelectMarkupItemStatus.Down;
                            this.selectMarkupPoint = e.Location;
                        }
                        break;
                    // HasBackup tells the two presses apart. On the first, the selection is backed
                    // up and markupMovePoint is stored in markup coordinates as the move origin.
                    // On the second, EndMoveMarkupItem finishes the move at the press location.
                    case MarkupMode.Move:
                        if (this.MarkupItems == null)
                        {
                            break;
                        }
                        if (this.MarkupItems.HasBackup)
                        {
                            this.EndMoveMarkupItem(e.Location);
                        }
                        else
                        {
                            this.markupMovePoint = MarkupItem.PointToMarkup(e.Location, this.Size);
                            this.MarkupItems.BackupSelected();
                            // Undo/redo buttons are refreshed right after the backup is taken.
                            this.ShadingForm.MarkupPanel.UpdateUndoRedoButton();
                        }
                        break;
                    // Same two-press toggle as Move. Both the center and the base point are set to
                    // the press point in markup coordinates, and UpdateRotateMarkupItem then
                    // receives each pointer position while the backup exists.
                    case MarkupMode.Rotate:
                        if (this.MarkupItems == null)
                        {
                            break;
                        }
                        if (this.MarkupItems.HasBackup)
                        {
                            this.EndRotateMarkupItem(e.Location);
                        }
                        else
                        {
                            this.markupRotateInfo.CenterPoint = MarkupItem.PointToMarkup(e.Location, this.Size);
                            this.markupRotateInfo.BasePoint = MarkupItem.PointToMarkup(e.Location, this.Size);
                            this.MarkupItems.BackupSelected();
                            this.ShadingForm.MarkupPanel.UpdateUndoRedoButton();

                        }
                        break;
                    // Nothing is started here. The press only ends an edit that already has a
                    // backup, such as one begun by StartModifyMarkupItem from a tracker hit in
                    // Select mode.
                    case MarkupMode.Modify:
                        if (this.MarkupItems == null)
                        {
                            break;
                        }
                        if (this.MarkupItems.HasBackup)
                        {
                            this.EndModifyMarkupItem(e.Location);
                        }
                        break;
                    // Spuit and Measure do nothing on a press in this handler.
                    case MarkupMode.Spuit:
                        break;
                    case MarkupMode.Measure:
                        break;
                    // Every remaining mode is a drawing mode handled by MarkupItemMouseDown, which
                    // receives the press converted to markup coordinates.
                    default:
                        if (this.MarkupItems == null)
                        {
                            break;
                        }
                        this.MarkupItemMouseDown(MarkupItem.PointToMarkup(e.Location, this.Size));
                        break;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // A right press only records the flag; the context menu is opened on release, in
                // OnMarkupMouseUp.
                this.markupMouseRightDown = true;
            }

            // Keeps the control reachable by the garbage collector until this point in the
            // handler.
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Select mode only: a left release ends any press or rubber band and commits the pending
        /// selecting set, and a right release opens a context menu that depends on whether anything
        /// is selected. In other modes, a right release opens the command context menu. Each menu
        /// needs markupMouseRightDown, i.e. a right press that started on this panel.
        /// </summary>
        void OnMarkupMouseUp(MouseEventArgs e)
        {
            if (this.markupMode == MarkupMode.Select)
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (this.MarkupItems == null)
                    {
                        return;
                    }
                    // The Invalidate here happens only when the release ends a Range drag; the
                    // state is then reset to None in every case.
                    if (this.selectMarkupItemStatus == SelectMarkupItemStatus.Range)
                    {
                        this.Invalidate();
                    }
                    this.selectMarkupItemStatus = SelectMarkupItemStatus.None;
                    // SelectingToSelected promotes the pending set to the selection; repaint and
                    // the change notification only follow when it reports a change.
                    if (this.MarkupItems.SelectingToSelected())
                    {
                        this.Invalidate();
                        this.SelectedChangedMarkupItem();
                    }
                }
                else if (e.Button == MouseButtons.Right && this.markupMouseRightDown)
                {
                    if (this.MarkupItems == null)
                    {
                        return;
                    }
                    // The menu shown depends on whether at least one item is selected at release
                    // time.
                    if (this.MarkupItems.SelectedCount > 0)
                    {
                        this.ShowMarkupContextMenuOfSelected(e.Location);
                    }
                    else
                    {
                        this.ShowMarkupContextMenuOfNoSelected(e.Location);
                    }
                }
            }
            else if (e.Button == MouseButtons.Right && this.markupMouseRightDown)
            {
                // Outside Select mode, any right release that began on this panel shows the
                // command menu at the release point.
                this.ShowMarkupContextMenuOfCommand(e.Location);
            }
            // The flag is cleared so a later right release without a new press opens no menu.
            this.markupMouseRightDown = false;

        }

        /// <summary>
        /// In Select mode the handler updates the hover tracker and cursor, advances
        /// selectMarkupItemStatus by where the pointer is, then either hover-selects with a small
        /// box or extends the rubber band. Move, Rotate and Modify forward the pointer only while a
        /// backup exists, and drawing modes reshape the temporary item.
        /// </summary>
        void OnMarkupMouseMove(MouseEventArgs e)
        {
            // Kept so OnMarkupModifierKeysChanged can replay the last move when Shift or Ctrl
            // change without the pointer moving; OnMarkupMouseLeave clears it.
            this.markupLastMouseEventArgs = e;
            switch (this.markupMode)
            {
                case MarkupMode.Select:
                    if (this.MarkupItems != null)
                    {
                        string text = this.MarkupItems.FindTracker(e.Location, this.Size, false);
                        // The cursor is only updated when the tracker under the pointer changes,
                        // not on every move.
                        if (this.markupTrackerName != text)
                        {
                            this.markupTrackerName = text;
                            this.UpdateMouseCursor();
                            // Moving onto a tracker drops any pending selecting set and returns
                            // the state to None, so a press there grabs the tracker instead of
                            // continuing a selection.
                            if (text != null)
                            {
                                this.selectMarkupItemStatus = SelectMarkupItemStatus.None;
                                if (this.MarkupItems.ResetSelecting())
                                {
                                    this.Invalidate();
                                }
                            }
                        }
                        // While the pointer is over a tracker no selection logic runs.
                        if (text != null)
                        {
                            System.GC.KeepAlive(this);
                            return;
                        }
                        switch (this.selectMarkupItemStatus)
                        {
                            // Next, set by Space in MarkupProcessKey, lasts only while the pointer
                            // stays inside selectMarkupRange; leaving it falls back to None so
                            // hover selection resumes.
                            case SelectMarkupItemStatus.Next:
                                if (this.selectMarkupRange.Contains(e.Location) == false)
                                {
                                    this.selectMarkupItemStatus = SelectMarkupItemStatus.None;
                                }
                                break;
                            // Down becomes Range only once the pointer leaves the box.
                            // Rectangle.Contains includes the left and top edges and excludes the
                            // right and bottom: with the box (96,46,8,8), x from 96 to 103 stays a
                            // click and x=104 starts a drag.
                            case SelectMarkupItemStatus.Down:
                                if (this.selectMarkupRange.Contains(e.Location) == false)
                                {
                                    this.selectMarkupItemStatus = SelectMarkupItemStatus.Range;
                                }
                                break;
                        }
                        // This second switch sees the state after the transitions above, so a Down
                        // that just became Range draws its band on the same move.
                        switch (this.selectMarkupItemStatus)
                        {
                            case SelectMarkupItemStatus.None:
                                // Hover selection runs only with no button held. It recentres the
                                // 8 by 8 box on the pointer, and that box is the one Space and a
                                // later press compare against.
                                if (e.Button == MouseButtons.None)
                                {
                                    this.selectMarkupRange.X = e.Location.X - 4;
                                    this.selectMarkupRange.Y = e.Location.Y - 4;
                                    this.selectMarkupRange.Width = 8;
                                    this.selectMarkupRange.Height = 8;
                                    if (this.MarkupItems.SetSelecting(MarkupItem.RectangleToMarkup(this.selectMarkupRange, this.Size), Application.ModifierKeys.ShiftOnly))
                                    {
                                        this.Invalidate();
                                    }
                                }
                                break;
                            // The band is normalized from the anchor to the pointer: anchor
                            // (100,50) with the pointer at (60,90) gives X=60, Y=50, W=40, H=40.
                            // It repaints on every move because the band changes each time.
                            case SelectMarkupItemStatus.Range:
                                this.selectMarkupRange.X = System.Math.Min(this.selectMarkupPoint.X, e.Location.X);
                                this.selectMarkupRange.Y = System.Math.Min(this.selectMarkupPoint.Y, e.Location.Y);
                                this.selectMarkupRange.Width = System.Math.Abs(this.selectMarkupPoint.X - e.Location.X);
                                this.selectMarkupRange.Height = System.Math.Abs(this.selectMarkupPoint.Y - e.Location.Y);
                                this.MarkupItems.SetMultiSelecting(MarkupItem.RectangleToMarkup(this.selectMarkupRange, this.Size), Application.ModifierKeys.ShiftOnly);
                                this.Invalidate();
                                break;
                        }
                    }
                    break;
                // Updates only run between the starting and ending press, when a backup exists,
                // and take the pointer in control coordinates.
                case MarkupMode.Move:
                    if (this.MarkupItems != null && this.MarkupItems.HasBackup)
                    {
                        this.UpdateMoveMarkupItem(e.Location);
                    }
                    break;
                case MarkupMode.Rotate:
                    if (this.MarkupItems != null && this.MarkupItems.HasBackup)
                    {
                        this.UpdateRotateMarkupItem(e.Location);
                    }
                    break;
                case MarkupMode.Modify:
                    if (this.MarkupItems != null && this.MarkupItems.HasBackup)
                    {
                        this.UpdateModifyMarkupItem(e.Location);
                    }
                    break;
                case MarkupMode.Spuit:
                    break;
                case MarkupMode.Measure:
                    break;
                default:
                    // Drawing modes reshape the temporary item from the converted pointer
                    // position.
                    if (this.MarkupItems != null)
                    {
                        this.MarkupItemMouseMove(MarkupItem.PointToMarkup(e.Location, this.Size));
                    }
                    break;
            }
        }

        /// <summary>
        /// Re-enables drawing of the temporary item that OnMarkupMouseLeave hides.
        /// </summary>
        void OnMarkupMouseEnter(EventArgs e)
        {
            this.visibleTempMarkupItem = true;
        }

        /// <summary>
        /// Leaving clears the right-press flag and the stored move args, so modifier changes are no
        /// longer replayed. In Select mode it drops the pending selection. In Move and Modify it
        /// restores the backup, but only while markupContextForm is null. Rotate has no case here
        /// and takes the default branch.
        /// </summary>
        void OnMarkupMouseLeave(EventArgs e)
        {
            this.markupMouseRightDown = false;
            this.markupLastMouseEventArgs = null;
            switch (this.markupMode)
            {
                case MarkupMode.Select:
                    if (this.MarkupItems != null)
                    {
                        this.selectMarkupItemStatus = SelectMarkupItemStatus.None;
                        if (this.MarkupItems.ResetSelecting())
                        {
                            this.Invalidate();
                        }
                    }
                    break;
                case MarkupMode.Move:
                    // Restore puts the items back from the backup taken on the first press,
                    // discarding the partial move.
                    if (this.MarkupItems != null && this.markupContextForm == null && this.MarkupItems.HasBackup)
                    {
                        this.MarkupItems.Restore();
                        this.Invalidate();
                    }
                    break;
                case MarkupMode.Modify:
                    if (this.MarkupItems != null && this.markupContextForm == null && this.MarkupItems.HasBackup)
                    {
                        this.MarkupItems.Restore();
                        this.Invalidate();
                    }
                    break;
                case MarkupMode.Spuit:
                    break;
                case MarkupMode.Measure:
                    break;
                default:
                    // The temporary drawing item is hidden but kept, so re-entering shows it
                    // again. A repaint is only needed when one exists.
                    if (this.MarkupItems != null && this.markupContextForm == null)
                    {
                        this.visibleTempMarkupItem = false;
                        if (this.tempMarkupItem != null)
                        {
                            this.Invalidate();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Replays the last mouse move so previews that read modifier keys (Shift/Ctrl constraints
        /// for shapes, ShiftOnly in selection) update as soon as a key changes.
        /// </summary>
        void OnMarkupModifierKeysChanged()
        {
            // The field is read once into a local, so the null check and the call use the same
            // value.
            MouseEventArgs markupLastMouseEventArgs = this.markupLastMouseEventArgs;
            if (markupLastMouseEventArgs != null)
            {
                this.OnMarkupMouseMove(markupLastMouseEventArgs);
            }
        }

        /// <summary>
        /// Returns true for the keys it consumes: Escape, Return, Back and Delete only without
        /// modifiers, because keyData is compared whole; Space with any modifiers; and Ctrl+Z,
        /// Ctrl+Y and Ctrl+Shift+Z. Every other key returns false.
        /// </summary>
        bool MarkupProcessKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                // With a pending viewpoint change, Escape sets View to the markup scene's current
                // viewpoint and rebuilds the document's cut planes. The planes come from the
                // MarkupPanel's cut plane settings, or stay empty when it has none. Without a
                // pending change, Escape ends the markup item instead.
                if (this.ShadingForm.MarkupPanel.ViewPointChange == true)
                {
                    this.View = this.ShadingForm.MarkupScene.CurrentViewpoint.View;
                    // Both branches clear the existing planes before anything else and call
                    // UpdateCutPlaneFlag last.
                    if (this.ShadingForm.MarkupPanel.CutPlanes.Count != 0)
                    {
                        this.ShadingDocument.CutPlanes.Clear();
                        SettingsProvider cutPlaneSettings = this.ShadingForm.MarkupPanel.CutPlanes.GetCutPlaneSettings();
                        this.ShadingForm.ShadingDocument.CutPlanes.SetCutPlaneSettings(cutPlaneSettings);
                        this.ShadingForm.ShadingDocument.UpdateCutPlaneFlag();
                    }
                    else
                    {
                        this.ShadingDocument.CutPlanes.Clear();
                        this.ShadingForm.ShadingDocument.UpdateCutPlaneFlag();
                    }
                    // The flag is cleared, so the next Escape reaches EndMarkupItem.
                    this.ShadingForm.MarkupPanel.ViewPointChange = false;

                }
                else
                {
                    this.EndMarkupItem();
                }
                return true;
            }
            else if (keyData == Keys.Return)
            {
                // The markup item is entered first; the viewpoint change is entered afterwards,
                // and only if one is pending.
                this.EnterMarkupItem();

                if (this.ShadingForm.MarkupPanel.ViewPointChange == true)
                {
                    this.EnterViewChangeItem();
                }
                return true;
            }
            else if (keyData == Keys.Back)
            {
                this.BackMarkupItem();
                return true;
            }
            else if (keyData == Keys.Delete)
            {
                this.DeleteMarkupItem();
                return true;
            }
            else if ((keyData & Keys.KeyCode) == Keys.Space)
            {
                switch (this.markupMode)
                {
                    case MarkupMode.Select:
                        if (this.MarkupItems != null)
                        {
                            // Stepping is refused during a press or drag (Down or Range). It
                            // reuses the current selectMarkupRange, and the Next state holds it
                            // there until the pointer leaves that box.
                            if (this.selectMarkupItemStatus == SelectMarkupItemStatus.Next || this.selectMarkupItemStatus == SelectMarkupItemStatus.None)
                            {
                                this.selectMarkupItemStatus = SelectMarkupItemStatus.Next;
                                if (this.MarkupItems.SetSelectingNext(MarkupItem.RectangleToMarkup(this.selectMarkupRange, this.Size), Application.ModifierKeys.ShiftOnly))
                                {
                                    this.Invalidate();
                                }
                            }
                        }
                        break;
                    case MarkupMode.Measure:
                        // In Measure mode, Space advances the document's measure step and redraws
                        // only when ProcessNextOfMeasure returns true.
                        if (this.shadingDocument.ProcessNextOfMeasure() == true)
                        {
                            this.InvalidateAndRedraw(true);
                        }
                        break;
                    default:
                        break;
                }
                return true;
            }
            else if (keyData == (Keys.Z | Keys.Control))
            {
                // Ctrl+Z must match exactly; Ctrl+Shift+Z is checked next as redo.
                this.UndoMarkupItem();
                return true;
            }
            else if (keyData == (Keys.Y | Keys.Control) ||
                keyData == (Keys.Z | Keys.Control | Keys.Shift))
            {
                this.RedoMarkupItem();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses a two-click protocol per drawing mode. If tempMarkupItem already holds an item of
        /// the mode's type, this click sets it from lastMarkupPoint to the click with the current
        /// modifiers, adds it and clears the temporary item. Otherwise a new item is created
        /// collapsed at the click, with modifiers off, and becomes the temporary item. A temporary
        /// item of another type fails the cast and is replaced.
        /// </summary>
        void MarkupItemMouseDown(PointF markupPoint)
        {
            switch (this.markupMode)
            {
                case MarkupMode.Line:
                    {
                        MarkupLineItem markupLineItem = this.tempMarkupItem as MarkupLineItem;
                        if (markupLineItem != null)
                        {
                            // Shift is passed as hold and Ctrl as notRevise.
                            this.SetupMarkupLineItem(markupLineItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift, Application.ModifierKeys.Ctrl);
                            this.AddMarkupItem(markupLineItem);
                            this.tempMarkupItem = null;
                            this.Invalidate();
                        }
                        else
                        {
                            MarkupLineItem markupLineItem2 = new MarkupLineItem();
                            // Start and end are the same point here, so the new line has no length
                            // until MarkupItemMouseMove or the second click moves its end.
                            this.SetupMarkupLineItem(markupLineItem2, markupPoint, markupPoint, false, false);
                            this.tempMarkupItem = markupLineItem2;
                            this.Invalidate();
                        }
                        break;
                    }
                case MarkupMode.Ellipse:
                    {
                        MarkupEllipseItem markupEllipseItem = this.tempMarkupItem as MarkupEllipseItem;
                        if (markupEllipseItem != null)
                        {
                            // Shift is passed as hold, which squares up the end point in
                            // SetupMarkupEllipseItem.
                            this.SetupMarkupEllipseItem(markupEllipseItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift);
                            this.AddMarkupItem(markupEllipseItem);
                            this.tempMarkupItem = null;
                            this.Invalidate();
                        }
                        else
                        {
                            MarkupEllipseItem markupEllipseItem2 = new MarkupEllipseItem();
                            this.SetupMarkupEllipseItem(markupEllipseItem2, markupPoint, markupPoint, false);
                            this.tempMarkupItem = markupEllipseItem2;
                            this.Invalidate();
                        }
                        break;
                    }
                case MarkupMode.Rectangle:
                    {
                        MarkupRectangleItem markupRectangleItem = this.tempMarkupItem as MarkupRectangleItem;
                        if (markupRectangleItem != null)
                        {
                            this.SetupMarkupRectangleItem(markupRectangleItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift);
                            this.AddMarkupItem(markupRectangleItem);
                            this.tempMarkupItem = null;
                            this.Invalidate();
                        }
                        else
                        {
                            MarkupRectangleItem markupRectangleItem2 = new MarkupRectangleItem();
                            this.SetupMarkupRectangleItem(markupRectangleItem2, markupPoint, markupPoint, false);
                            this.tempMarkupItem = markupRectangleItem2;
                            this.Invalidate();
                        }
                        break;
                    }
                case MarkupMode.RoundedRectangle:
                    {
                        MarkupRoundedRectangleItem markupRoundedRectangleItem = this.tempMarkupItem as MarkupRoundedRectangleItem;
                        if (markupRoundedRectangleItem != null)
                        {
                            this.SetupMarkupRoundedRectangleItem(markupRoundedRectangleItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift);
                            this.AddMarkupItem(markupRoundedRectangleItem);
                            this.tempMarkupItem = null;
                            this.Invalidate();
                        }
                        else
                        {
                            MarkupRoundedRectangleItem markupRoundedRectangleItem2 = new MarkupRoundedRectangleItem();
                            this.SetupMarkupRoundedRectangleItem(markupRoundedRectangleItem2, markupPoint, markupPoint, false);
                            this.tempMarkupItem = markupRoundedRectangleItem2;
                            this.Invalidate();
                        }
                        break;
                    }
                case MarkupMode.Arrow:
                    {
                        MarkupArrowItem markupArrowItem = this.tempMarkupItem as MarkupArrowItem;
                        if (markupArrowItem != null)
                        {
                            this.SetupMarkupArrowItem(markupArrowItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift, Application.ModifierKeys.Ctrl);
                            this.AddMarkupItem(markupArrowItem);
                            this.tempMarkupItem = null;
                            this.Invalidate();
                        }
                        else
                        {
                            MarkupArrowItem markupArrowItem2 = new MarkupArrowItem();
                            this.SetupMarkupArrowItem(markupArrowItem2, markupPoint, markupPoint, false, false);
                            this.tempMarkupItem = markupArrowItem2;
                            this.Invalidate();
                        }
                        break;
                    }
                case MarkupMode.LargeArrow:
                    {
                        MarkupLargeArrowItem markupLargeArrowItem = this.tempMarkupItem as MarkupLargeArrowItem;
                        if (markupLargeArrowItem != null)
                        {
                            this.SetupMarkupLargeArrowItem(markupLargeArrowItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift, Application.ModifierKeys.Ctrl);
                            this.AddMarkupItem(markupLargeArrowItem);
                            this.tempMarkupItem = null;
                            this.Invalidate();
                        }
                        else
                        {
                            MarkupLargeArrowItem markupLargeArrowItem2 = new MarkupLargeArrowItem();
                            this.SetupMarkupLargeArrowItem(markupLargeArrowItem2, markupPoint, markupPoint, false, false);
                            this.tempMarkupItem = markupLargeArrowItem2;
                            this.Invalidate();
                        }
                        break;
                    }
                case MarkupMode.Cloud:
                    {
                        MarkupCloudItem markupCloudItem = this.tempMarkupItem as MarkupCloudItem;

                        if (markupCloudItem != null)
                        {
                            this.SetupMarkupCloudItem(markupCloudItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift);
                            this.AddMarkupItem(markupCloudItem);
                            this.tempMarkupItem = null;
                            this.Invalidate();
                        }
                        else
                        {
                            MarkupCloudItem markupCloudItem2 = new MarkupCloudItem();
                            this.SetupMarkupCloudItem(markupCloudItem2, markupPoint, markupPoint, false);
                            this.tempMarkupItem = markupCloudItem2;
                            this.Invalidate();
                        }
                        break;
                    }
                // Text is placed with a single click: MarkupItemMouseMove creates and positions
                // the temporary text item, and a press here adds it. For gesture or legacy touch
                // input the press is ignored while isMarkupMouseDownBeforeMouseUp is false, and
                // lastMarkupPoint is then not updated.
                case MarkupMode.Text:
                    {
                        if ((this.gestureEvent || Application.TouchWindow.IsLegacyEvent()) && this.isMarkupMouseDownBeforeMouseUp == false)
                        {
                            return;
                        }

                        MarkupTextItem markupTextItem = this.tempMarkupItem as MarkupTextItem;

                        // With no temporary text item nothing is added, but lastMarkupPoint is
                        // still updated below.
                        if (markupTextItem != null)
                        {
                            this.SetupMarkupTextItem(markupTextItem, markupPoint);
                            this.AddMarkupItem(markupTextItem);
                            this.tempMarkupItem = null;
                            this.Invalidate();
                            // UpdateRouteInfoChecked is called after a text item is added, here
                            // and for LineText.
                            this.ShadingForm.MarkupPanel.UpdateRouteInfoChecked();
                        }
                        break;
                    }
                // Works like Line, but the touch guard applies only to the second, committing
                // click; the first click always creates the temporary item.
                case MarkupMode.LineText:
                    {
                        MarkupTextItem markupTextItem = this.tempMarkupItem as MarkupTextItem;

                        if (markupTextItem != null)
                        {
                            if ((this.gestureEvent || Application.TouchWindow.IsLegacyEvent()) && this.isMarkupMouseDownBeforeMouseUp == false)
                            {
                                return;
                            }

                            this.SetupMarkupLineTextItem(markupTextItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift, Application.ModifierKeys.Ctrl);
                            this.AddMarkupItem(markupTextItem);
                            this.tempMarkupItem = null;
                            this.Invalidate();
                            this.ShadingForm.MarkupPanel.UpdateRouteInfoChecked();
                        }
                        else
                        {
                            MarkupTextItem markupTextItem2 = new MarkupTextItem();
                            this.SetupMarkupLineTextItem(markupTextItem2, markupPoint, markupPoint, false, false);
                            this.tempMarkupItem = markupTextItem2;
                            this.Invalidate();
                        }
                        break;
                    }

            }
            // Recorded after every press that reaches here, so the first click becomes the anchor
            // used by both the move preview and the committing click.
            this.lastMarkupPoint = markupPoint;
        }

        /// <summary>
        /// Reshapes the temporary item from lastMarkupPoint to the pointer with the live Shift/Ctrl
        /// state. Apart from Text, nothing happens until a first click has created a temporary item
        /// of the mode's type.
        /// </summary>
        void MarkupItemMouseMove(PointF markupPoint)
        {
            switch (this.markupMode)
            {
                case MarkupMode.Line:
                    {
                        MarkupLineItem markupLineItem = this.tempMarkupItem as MarkupLineItem;
                        if (markupLineItem != null)
                        {
                            this.SetupMarkupLineItem(markupLineItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift, Application.ModifierKeys.Ctrl);
                            this.Invalidate();
                        }
                        break;
                    }
                case MarkupMode.Ellipse:
                    {
                        MarkupEllipseItem markupEllipseItem = this.tempMarkupItem as MarkupEllipseItem;
                        if (markupEllipseItem != null)
                        {
                            this.SetupMarkupEllipseItem(markupEllipseItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift);
                            this.Invalidate();
                        }
                        break;
                    }
                case MarkupMode.Rectangle:
                    {
                        MarkupRectangleItem markupRectangleItem = this.tempMarkupItem as MarkupRectangleItem;
                        if (markupRectangleItem != null)
                        {
                            this.SetupMarkupRectangleItem(markupRectangleItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift);
                            this.Invalidate();
                        }
                        break;
                    }
                case MarkupMode.RoundedRectangle:
                    {
                        MarkupRoundedRectangleItem markupRoundedRectangleItem = this.tempMarkupItem as MarkupRoundedRectangleItem;
                        if (markupRoundedRectangleItem != null)
                        {
                            this.SetupMarkupRoundedRectangleItem(markupRoundedRectangleItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift);
                            this.Invalidate();
                        }
                        break;
                    }
                case MarkupMode.Arrow:
                    {
                        MarkupArrowItem markupArrowItem = this.tempMarkupItem as MarkupArrowItem;
                        if (markupArrowItem != null)
                        {
                            this.SetupMarkupArrowItem(markupArrowItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift, Application.ModifierKeys.Ctrl);
                            this.Invalidate();
                        }
                        break;
                    }
                case MarkupMode.LargeArrow:
                    {
                        MarkupLargeArrowItem markupLargeArrowItem = this.tempMarkupItem as MarkupLargeArrowItem;
                        if (markupLargeArrowItem != null)
                        {
                            this.SetupMarkupLargeArrowItem(markupLargeArrowItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift, Application.ModifierKeys.Ctrl);
                            this.Invalidate();
                        }
                        break;
                    }
                case MarkupMode.Cloud:
                    {
                        MarkupCloudItem markupCloudItem = this.tempMarkupItem as MarkupCloudItem;
                        if (markupCloudItem != null)
                        {
                            this.SetupMarkupCloudItem(markupCloudItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift);
                            this.Invalidate();
                        }
                        break;
                    }
                // Text creates its temporary item on the first move, so a preview follows the
                // pointer before any press.
                case MarkupMode.Text:
                    {
                        MarkupTextItem markupTextItem = this.tempMarkupItem as MarkupTextItem;
                        if (markupTextItem == null)
                        {
                            markupTextItem = new MarkupTextItem();
                            this.tempMarkupItem = markupTextItem;
                        }
                        this.SetupMarkupTextItem(markupTextItem, markupPoint);
                        this.Invalidate();
                        break;
                    }
                case MarkupMode.LineText:
                    {
                        MarkupTextItem markupTextItem = this.tempMarkupItem as MarkupTextItem;
                        if (markupTextItem != null)
                        {
                            this.SetupMarkupLineTextItem(markupTextItem, this.lastMarkupPoint, markupPoint, Application.ModifierKeys.Shift, Application.ModifierKeys.Ctrl);
                            this.Invalidate();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Only the end point is revised, and only when the line panel enables revision and
        /// notRevise (Ctrl at the call sites) is false. The start point is kept as given, and hold,
        /// the revise mode and the revise angle are passed to ReviseMarkupLine.
        /// </summary>
        void SetupMarkupLineItem(MarkupLineItem item, PointF s, PointF e, bool hold, bool notRevise)
        {
            if (this.ShadingForm.MarkupPanel.LinePanel.Revise == true && notRevise == false)
            {
                e = this.ReviseMarkupLine(s, e, this.ShadingForm.MarkupPanel.LinePanel.ReviseMode, hold, this.ShadingForm.MarkupPanel.LinePanel.ReviseAngle);
            }
            // Pen colors and width are read from the line panel on every call, so changing them
            // during a preview affects the item that gets committed.
            item.Color = this.ShadingForm.MarkupPanel.LinePanel.PenColor;
            item.BackColor = this.ShadingForm.MarkupPanel.LinePanel.PenBackColor;
            item.PenWidth = this.ShadingForm.MarkupPanel.LinePanel.PenWidth;
            item.StartPoint = s;
            item.EndPoint = e;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// With hold (Shift) the end point is first replaced via ReviseMarkupRectangle. The
        /// rectangle is normalized so its width and height are never negative: s=(10,20), e=(4,30)
        /// gives X=4, Y=20, W=6, H=10. The differences are taken in double before the cast to
        /// float.
        /// </summary>
        void SetupMarkupEllipseItem(MarkupEllipseItem item, PointF s, PointF e, bool hold)
        {
            if (hold)
            {
                e = this.ReviseMarkupRectangle(s, e);
            }
            item.Color = this.ShadingForm.MarkupPanel.EllipsePanel.PenColor;
            item.BackColor = this.ShadingForm.MarkupPanel.EllipsePanel.PenBackColor;
            item.PenWidth = this.ShadingForm.MarkupPanel.EllipsePanel.PenWidth;
            item.Fill = this.ShadingForm.MarkupPanel.EllipsePanel.FillMode;
            RectangleF rect = new RectangleF(System.Math.Min(s.X, e.X), System.Math.Min(s.Y, e.Y), System.Math.Abs((float)((double)e.X - (double)s.X)), System.Math.Abs((float)((double)e.Y - (double)s.Y)));
            item.Rectangle = rect;
            // Angle is reset to zero on every setup, so the preview and the committed ellipse are
            // always unrotated.
            item.Angle = 0f;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Same as SetupMarkupEllipseItem, but reads pen, fill and color settings from the
        /// rectangle panel; the rectangle is normalized and the angle reset the same way.
        /// </summary>
        void SetupMarkupRectangleItem(MarkupRectangleItem item, PointF s, PointF e, bool hold)
        {
            if (hold)
            {
                e = this.ReviseMarkupRectangle(s, e);
            }
            item.Color = this.ShadingForm.MarkupPanel.RectanglePanel.PenColor;
            item.BackColor = this.ShadingForm.MarkupPanel.RectanglePanel.PenBackColor;
            item.PenWidth = this.ShadingForm.MarkupPanel.RectanglePanel.PenWidth;
            item.Fill = this.ShadingForm.MarkupPanel.RectanglePanel.FillMode;
            RectangleF rect = new RectangleF(System.Math.Min(s.X, e.X), System.Math.Min(s.Y, e.Y), System.Math.Abs((float)((double)e.X - (double)s.X)), System.Math.Abs((float)((double)e.Y - (double)s.Y)));
            item.Rectangle = rect;
            item.Angle = 0f;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Same geometry as the plain rectangle, plus the corner radius read from the
        /// rounded-rectangle panel on every call.
        /// </summary>
        void SetupMarkupRoundedRectangleItem(MarkupRoundedRectangleItem item, PointF s, PointF e, bool hold)
        {
            if (hold)
            {
                e = this.ReviseMarkupRectangle(s, e);
            }
            item.Color = this.ShadingForm.MarkupPanel.RoundedRectanglePanel.PenColor;
            item.BackColor = this.ShadingForm.MarkupPanel.RoundedRectanglePanel.PenBackColor;
            item.Fill = this.ShadingForm.MarkupPanel.RoundedRectanglePanel.FillMode;
            item.PenWidth = this.ShadingForm.MarkupPanel.RoundedRectanglePanel.PenWidth;
            item.Radius = this.ShadingForm.MarkupPanel.RoundedRectanglePanel.RoundedRadius;
            RectangleF rect = new RectangleF(System.Math.Min(s.X, e.X), System.Math.Min(s.Y, e.Y), System.Math.Abs((float)((double)e.X - (double)s.X)), System.Math.Abs((float)((double)e.Y - (double)s.Y)));
            item.Rectangle = rect;
            item.Angle = 0f;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Revises the end point like SetupMarkupLineItem, using the arrow panel's Revise flag,
        /// mode and angle. It then copies the pen and arrowhead settings for both ends, and sets
        /// start and end.
        /// </summary>
        void SetupMarkupArrowItem(MarkupArrowItem item, PointF s, PointF e, bool hold, bool notRevise)
        {
            if (this.ShadingForm.MarkupPanel.ArrowPanel.Revise && !notRevise)
            {
                e = this.ReviseMarkupLine(s, e, this.ShadingForm.MarkupPanel.ArrowPanel.ReviseMode, hold, this.ShadingForm.MarkupPanel.ArrowPanel.ReviseAngle);
            }
            item.Color = this.ShadingForm.MarkupPanel.ArrowPanel.PenColor;
            item.BackColor = this.ShadingForm.MarkupPanel.ArrowPanel.PenBackColor;
            item.PenWidth = this.ShadingForm.MarkupPanel.ArrowPanel.PenWidth;
            item.StartArrowIndex = this.ShadingForm.MarkupPanel.ArrowPanel.StartArrow;
            item.EndArrowIndex = this.ShadingForm.MarkupPanel.ArrowPanel.EndArrow;
            item.ArrowLength = this.ShadingForm.MarkupPanel.ArrowPanel.ArrowLength;
            item.ArrowWidth = this.ShadingForm.MarkupPanel.ArrowPanel.ArrowWidth;
            item.ArrowDiameter = this.ShadingForm.MarkupPanel.ArrowPanel.ArrowDiameter;
            item.StartPoint = s;
            item.EndPoint = e;
            System.GC.KeepAlive(this);
        }
        #endregion
    }
}
#endregion
