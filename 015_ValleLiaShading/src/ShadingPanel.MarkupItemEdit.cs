/*
 * Drives interactive editing of the markup items drawn over the panel: rotating, command-driven
 * modifying, parameter changes, reordering, deleting a line, undo/redo and painting. Edits share
 * one backup pattern: a pending backup is flushed, the selection is backed up, each mouse update
 * restores from that backup and reapplies the whole edit, and the end step flushes the backup and
 * refreshes the undo/redo buttons. Start, Update and End must come in that order, because Update
 * uses the info object that Start creates. Most methods return false when there is no item
 * collection, and several beep when the mode or selection forbids the action.
 */
namespace ValleLia.Shading
{
    using ValleLia.Drawing;
    using ValleLia.Tools;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class ShadingPanel : UserControl, IMouseEnterPanel
    {
        public static bool IsHeightLock = false;

        /// <summary>
        /// Flushing a leftover backup first commits any unfinished edit, so the new backup holds
        /// only the state from before this rotation; it also switches to Rotate mode and clears the
        /// selected page.
        /// </summary>
        public bool StartRotateMarkupItem()
        {
            if (MarkupItems == null)
            {
                return false;
            }
            if (MarkupItems.HasBackup)
            {
                MarkupItems.FlushBackup();
                ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            }
            MarkupItems.BackupSelected();
            markupRotateInfo = new MarkupRotateInfo();
            MarkupMode = MarkupMode.Rotate;
            ShadingForm.MarkupPanel.SetSelectPage(null);
            return true;
        }
        public enum ActionTypes
        {
            None, MoviePlay, RotateTargetView,
            BtnRotate, BtnWalk, BtnMove, BtnRotateUpDown, BtnSweep,
            BtnRotateHorizon, MouseLDown, MouseLDoubleDown, MouseMDown,
            MouseRDown,MouseRDoubleDown,  MouseWheel
        };

        /// <summary>
        /// The first call after start normally only records the cursor as the base point; later
        /// calls turn the angle from centre-to-base toward centre-to-cursor into an absolute
        /// rotation.
        /// </summary>
        public bool UpdateRotateMarkupItem(Point point)
        {
            if (MarkupItems == null)
            {
                return false;
            }
            MarkupRotateInfo markupRotateInfo;
            double rotateAngle;
            Size size1 = this.Size;
            PointF pt = MarkupItem.PointToMarkup(point, size1);
            markupRotateInfo = this.markupRotateInfo;
            // While base equals centre there is no reference direction yet, so the else branch
            // stores the cursor as base with angle 0 and nothing is rotated.
            if (markupRotateInfo.CenterPoint != markupRotateInfo.BasePoint)
            {
                double y;
                float v3 = (float)((double)pt.Y - this.markupRotateInfo.CenterPoint.Y);
                y = pt.X;
                SizeF tf = new SizeF((float)(y - this.markupRotateInfo.CenterPoint.X), v3);
                y = this.markupRotateInfo.BasePoint.Y;
                y -= this.markupRotateInfo.CenterPoint.Y;
                double x = this.markupRotateInfo.BasePoint.X;
                ValleLia.Math.Point v = new ValleLia.Math.Point(x - this.markupRotateInfo.CenterPoint.X, y, 0.0);
                double width = (double)tf.Width;
                double height = tf.Height;
                ValleLia.Math.Point v2 = new ValleLia.Math.Point(width, height, 0.0);
                ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
                // Both vectors lie in the XY plane with the Z vector as the reference axis, giving
                // the turning angle from the base direction to the cursor direction.
                rotateAngle = ValleLia.Math.Point.AngleXY360(v, v2, zVector);
                rotateAngle = ValleLia.Math.Calc.Revise(rotateAngle, 5);
                // An angle of 360 or more has 360 subtracted once, so a result of exactly 360 is
                // stored as 0.
                if (rotateAngle >= 360)
                {
                    rotateAngle = rotateAngle - 360.0;
                }
                this.markupRotateInfo.Angle = (float)rotateAngle;
                // Restoring first makes the angle apply to the original items; without it every
                // mouse move would rotate the already rotated items again.
                this.MarkupItems.Restore();
                markupRotateInfo = this.markupRotateInfo;
                this.MarkupItems.Rotate(markupRotateInfo);
                this.Invalidate();
            }
            else
            {
                this.markupRotateInfo.BasePoint = pt;
                this.markupRotateInfo.Angle = 0f;
            }
            return true;
        }

        /// <summary>
        /// Applies the angle at the release point, commits it as an undo step, leaves the mode and
        /// drops the rotate info, so a new Start is needed before the next update.
        /// </summary>
        public bool EndRotateMarkupItem(Point point)
        {
            if (MarkupItems == null)
            {
                return false;
            }
            UpdateRotateMarkupItem(point);
            MarkupItems.FlushBackup();
            ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            this.Invalidate();
            CancelMarkupItem();
            markupRotateInfo = null;
            return true;
        }

        /// <summary>
        /// Unlike the rotate start, the undo/redo buttons are refreshed even when no backup was
        /// pending; the command string travels in the modify info to every later Modify call.
        /// </summary>
        public bool StartModifyMarkupItem(string cmd)
        {
            if (MarkupItems == null)
            {
                return false;
            }
            if (MarkupItems.HasBackup)
            {
                MarkupItems.FlushBackup();
            }
            MarkupItems.BackupSelected();
            ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            MarkupModifyInfo item = new MarkupModifyInfo();
            this.markupModifyInfo = item;
            item.Command = cmd;
            MarkupMode = MarkupMode.Modify;
            ShadingForm.MarkupPanel.SetSelectPage(null);
            return true;
        }

        public bool UpdateModifyMarkupItem(Point point)
        {
            if (MarkupItems == null)
            {
                return false;
            }
            Size size1 = this.Size;
            // The modify info carries the point in markup coordinates plus the panel size, since
            // Modify receives only this object.
            this.markupModifyInfo.Point = MarkupItem.PointToMarkup(point, size1);
            this.markupModifyInfo.Size = this.Size;
            // Shift sets Hold and Ctrl sets Free; these are read on each move, so pressing or
            // releasing them mid-drag changes the next result.
            this.markupModifyInfo.Hold = ValleLia.Application.ModifierKeys.Shift;
            markupModifyInfo.Free = ValleLia.Application.ModifierKeys.Ctrl;
            // Restore then Modify keeps the edit absolute from the backed-up state rather than
            // piling up per-move changes.
            MarkupItems.Restore();
            MarkupItems.Modify(markupModifyInfo);
            this.Invalidate();
            return true;
        }

        public bool EndModifyMarkupItem(Point point)
        {
            if (MarkupItems == null)
            {
                return false;
            }
            Size size1 = this.Size;
            this.markupModifyInfo.Point = MarkupItem.PointToMarkup(point, size1);
            this.markupModifyInfo.Size = this.Size;
            // Only Hold is refreshed here, so Free keeps whatever the last update set.
            this.markupModifyInfo.Hold = ValleLia.Application.ModifierKeys.Shift;
            MarkupItems.Restore();
            MarkupItems.Modify(markupModifyInfo);
            MarkupItems.FlushBackup();
            ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            this.Invalidate();
            CancelMarkupItem();
            return true;
        }

        /// <summary>
        /// A backup is taken only when none exists, so a run of parameter changes becomes one undo
        /// step until another action flushes it.
        /// </summary>
        public bool ParameterChangeMarkupItem(string name, string value)
        {
            if (MarkupItems == null)
            {
                return false;
            }
            if (!MarkupItems.HasBackup)
            {
                MarkupItems.BackupSelected();
                ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            }
            MarkupItems.SetParameter(name, value);
            this.Invalidate();
            return true;
        }

        /// <summary>
        /// Allowed only in Select mode with at least one selected item; a pending backup is flushed
        /// first so earlier edits are committed before the order changes.
        /// </summary>
        public bool SortMarkupItem(bool front)
        {
            if (markupMode != MarkupMode.Select)
            {
                System.Media.SystemSounds.Beep.Play();
                return false;
            }
            if (MarkupItems == null)
            {
                return false;
            }
            if (MarkupItems.HasBackup)
            {
                MarkupItems.FlushBackup();
                ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            }
            if (MarkupItems.SelectedCount <= 0)
            {
                System.Media.SystemSounds.Beep.Play();
                return false;
            }
            MarkupItems.SortSelected(front);
            SelectedChangedMarkupItem();
            ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            this.Invalidate();
            return true;
        }
        /// <summary>
        /// A one-shot edit with no drag: backup, the DeleteLine command and flush happen at once,
        /// so no Restore is needed.
        /// </summary>
        public bool DeleteLineOfMarkupLineTextItem()
        {
            if (markupMode != MarkupMode.Select)
            {
                System.Media.SystemSounds.Beep.Play();
                return false;
            }
            if (MarkupItems == null)
            {
                return false;
            }
            if (MarkupItems.HasBackup)
            {
                MarkupItems.FlushBackup();
                ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            }
            if (MarkupItems.SelectedCount <= 0)
            {
                System.Media.SystemSounds.Beep.Play();
                return false;
            }
            MarkupModifyInfo markupModifyInfo = new MarkupModifyInfo();
            markupModifyInfo.Command = "DeleteLine";
            MarkupItems.BackupSelected();
            MarkupItems.Modify(markupModifyInfo);
            MarkupItems.FlushBackup();
            SelectedChangedMarkupItem();
            ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            this.Invalidate();
            CancelMarkupItem();
            return true;
        }

        /// <summary>
        /// Cancelling first ends any in-progress edit so undo does not act on a half-finished
        /// state; with nothing to undo it beeps and returns false.
        /// </summary>
        public bool UndoMarkupItem()
        {
            CancelMarkupItem();
            if (MarkupItems == null)
            {
                return false;
            }
            if (MarkupItems.UndoCount <= 0)
            {
                System.Media.SystemSounds.Beep.Play();
                return false;
            }
            MarkupItems.Undo();
            ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            this.Invalidate();
            return true;
        }

        /// <summary>
        /// Mirrors undo, beeping when the redo count is zero.
        /// </summary>
        public bool RedoMarkupItem()
        {
            CancelMarkupItem();
            if (MarkupItems == null)
            {
                return false;
            }
            if (MarkupItems.RedoCount <= 0)
            {
                System.Media.SystemSounds.Beep.Play();
                return false;
            }
            MarkupItems.Redo();
            ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            this.Invalidate();
            return true;
        }

        /// <summary>
        /// Paints in layers: all items, then the temporary item if present and visible, then the
        /// rubber-band rectangle on top; trackers are shown only in Select mode.
        /// </summary>
        public void DrawMarkupItem(Graphics graphics, Size size)
        {
            MarkupGraphics markupGraphics = new MarkupGraphics();
            markupGraphics.Graphics = graphics;
            markupGraphics.Size = size;
            markupGraphics.ShowTrackers = this.MarkupMode == MarkupMode.Select;
            this.MarkupItems.Draw(markupGraphics);
            MarkupItem tempMarkupItem=this.tempMarkupItem;
            if (tempMarkupItem != null && this.visibleTempMarkupItem)
            {
                tempMarkupItem.Draw(markupGraphics);
            }
            if (this.selectMarkupItemStatus == SelectMarkupItemStatus.Range)
            {
                using (Pen pen = new Pen(ValleLia.Application.SystemColors.Rubber))
                {
                    markupGraphics.Graphics.DrawRectangle(pen, this.selectMarkupRange);
                }
            }
        }
        /// <summary>
        /// Uses the control's current size, the same size used when mouse points are converted to
        /// markup coordinates.
        /// </summary>
        public void DrawMarkupItem(Graphics graphics)
        {
            Size size=this.Size;
            DrawMarkupItem(graphics, size);
        }

        /// <summary>
        /// Managed cleanup runs only when disposing, and the finally block makes sure base disposal
        /// still happens if that cleanup throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeManagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        /// <summary>
        /// The Range state makes DrawMarkupItem outline the selection rectangle.
        /// </summary>
        public enum SelectMarkupItemStatus
        {
            None,
            Next,
            Down,
            Range
        }
    }
}
