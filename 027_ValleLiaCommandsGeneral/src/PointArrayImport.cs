/*
 * Imports a list of points from a text file or the clipboard and places it in the drawing, either
 * as one polyline or as a group of point entities. OnStart reads the text through OpenText into
 * the shared points field, and ends the command if nothing could be opened. The panel's absolute
 * setting chooses the mode. In absolute mode the shapes are built once at the coordinates as read,
 * and Enter commits them. Otherwise the preview follows the cursor, and each pick commits a copy
 * whose center is moved onto the picked point. Every caller cancels the pending entities before
 * building new ones, so only one preview exists at a time.
 */
using System;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities.General;
using Polyline = ValleLia.Entities.General.Polyline;
using Clipboard = System.Windows.Forms.Clipboard;
using Layout = ValleLia.Drawing.Layout;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
    public class PointArrayImport : Command
    {
        /// <summary>
        /// Filled only by OpenText and reused unchanged by every preview and commit, so each later
        /// pick places the same shape again.
        /// </summary>
        ValleLia.Math.PointArray points;
        /// <summary>
        /// Serves as the selection item only in picked-position mode; AbsoluteChanged swaps it in
        /// or out.
        /// </summary>
        SelectPoint selectPoint;
        private PointArrayImportPanel panel;
        /// <summary>
        /// Set from the command arguments; when true, OpenText tries the clipboard before falling
        /// back to a file dialog.
        /// </summary>
        private bool fromClipboard = false;

        public PointArrayImport()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();
            // レイヤ設定　Initial設定なし
            this.AddLayerPanel(LayerPanelValueType.Editable, "図形");
            // 色、太さ、線種設定
            this.AddDesignPanel(DesignPanelValueType.ForByLayer, true, true, true, true, true);
            selectPoint = new SelectPoint();
            // Only an exact, case-sensitive "FromClipboard" in args[1] selects the clipboard; a
            // shorter args array or any other value keeps the file dialog.
            if (args.Length >= 2 && args[1] == "FromClipboard")
            {
                fromClipboard = true;
            }

            PointArrayImportPanel panel = new PointArrayImportPanel();
            this.panel = panel;
            this.AddPanel(panel, 20);
            // Both handlers are hooked before OnStart runs, because OnStart calls AbsoluteChanged
            // directly to set the first mode.
            panel.AbsoluteChanged += AbsoluteChanged;
            panel.ParamChanged += ParamChanged;

            GC.KeepAlive(this);
            return (true);
        }

        public override void OnStart()
        {
            // OpenText returns false when the dialog is cancelled or the text can't be opened, and
            // the command then ends without creating anything.
            if (!OpenText(fromClipboard))
            {
                this.CommandEnd();
            }
            else
            {
                // Calling the handler directly sets the initial selection item and message, and in
                // absolute mode the first preview, to match the panel's current state.
                AbsoluteChanged(this, null);
            }
        }

        public override void OnEnd()
        {
            selectPoint.Clear();
            GC.KeepAlive(this);
        }

        public override void OnModeChanged()
        {
            this.selectPoint.Clear();
            this.CancelUpdateEntities();
            this.Invalidate();
        }

        public override void OnEnter()
        {
            // A null SelectItem means absolute mode, where the preview stays pending until Enter.
            // In picked mode every pick has already been flushed, so Enter only ends the command
            // without flushing.
            if (this.SelectItem == null)
            {
                this.FlushUpdateEntities();
            }
            this.CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            // While anything has been flushed during this command, Back undoes; once nothing has
            // been flushed, Back leaves the command.
            if (this.FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                this.CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // The cursor preview is rebuilt from scratch on every move: the old pending entities
            // are dropped and new ones are made around tempItem's position.
            this.CancelUpdateEntities();
            this.CreateEntities(tempItem);
            this.Invalidate();
        }

        public override void OnLeavePoint()
        {
            this.CancelUpdateEntities();
            this.Invalidate();
        }

        public override void OnSelectChangedPoint()
        {
            // A pick commits one copy and then clears the selection, so the command stays active
            // and the next pick places another copy of the same list.
            if (this.selectPoint.Count >= 1)
            {
                this.CancelUpdateEntities();
                this.CreateEntities(selectPoint[0]);
                this.FlushUpdateEntities();
                this.Invalidate();
                selectPoint.Clear();
            }
            else
            {
                this.CancelUpdateEntities();
                this.Invalidate();
            }
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form gets its own panel instance, initialised from the command's panel
            // rather than sharing it.
            ValleLia.Commands.General.PointArrayImportPanel panel = new PointArrayImportPanel();
            panel.InitContextPanel(this.panel);
            contextForm.Panel = panel;
            GC.KeepAlive(this);
        }

        #region プライベート メソッド
        private bool OpenText(bool fromClipboard)
        {
            TextReader file = null;
            // If the clipboard option is set but the clipboard holds no text, control falls to the
            // file dialog branch instead of failing.
            if (fromClipboard && Clipboard.ContainsText())
            {
                try
                {
                    file = new StringReader(Clipboard.GetText());
                }
                catch (Exception)
                {
                    file = null;
                }
            }
            else
            {
                OpenFileDialog openFile = new OpenFileDialog();
                string key = "PointArrayImport.LoadFolder";
                // The folder of the last loaded file is remembered under this key and offered
                // again next time.
                openFile.InitialDirectory = Parameters.GetDirectory(key);
                openFile.Filter = "Textファイル (*.txt)|*.txt";
                openFile.RestoreDirectory = true;
                openFile.Title = "Textファイルの読み込み";
                if (ModalDialog.Show(openFile) != DialogResult.OK)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                key = "PointArrayImport.LoadFolder";
                // The folder is saved as soon as a file is chosen, even if opening that file then
                // fails.
                Parameters.set_String(key, Path.GetDirectoryName(openFile.FileName));

                try
                {
                    file = File.OpenText(openFile.FileName);
                }
                catch (Exception)
                {
                    if (file != null)
                    {
                        file.Dispose();
                        file = null;
                    }
                }
            }

            // File is null here when reading the clipboard threw or File.OpenText failed.
            if (file == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Each run starts a fresh list, so no points from an earlier import are kept.
            this.points = new ValleLia.Math.PointArray();
            string text = file.ReadLine();
            if (text != null)
            {
                do
                {
                    text = text.Trim();
                    if (!string.IsNullOrEmpty(text))
                    {
                        // Only the text between the first "{" and the first "}" on a line is
                        // parsed. For example, "P1 {10,20}" passes "10,20" to Point.Parse. Blank
                        // lines, lines without braces, and lines where "}" comes before "{" are
                        // skipped.
                        int openBrace = text.IndexOf("{");
                        int closeBrace = text.IndexOf("}");
                        if (openBrace >= 0 && openBrace < closeBrace)
                        {
                            text = text.Substring(openBrace + 1, closeBrace - openBrace - 1);
                            // Point.Parse does not throw: a field inside the braces that is not
                            // a number reads as 0.
                            ValleLia.Math.Point point = ValleLia.Math.Point.Parse(text);
                            this.points.Add(point);
                        }
                    }
                    text = file.ReadLine();
                } while (text != null);
            }

            // With zero or one point parsed, the panel is switched to its one-point mode and the
            // command still continues.
            if (this.points.Count < 2)
            {
                this.panel.SetOnePointMode();
            }

            file.Dispose();
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Callers here don't read the returned collection; they follow the call with Cancel, Flush
        /// or Invalidate.
        /// </summary>
        private DbEntities CreateEntities(SelectedPoint p1)
        {
            // The panel decides the output: one polyline through all the points in read order, or
            // one point entity for each parsed point.
            if (this.panel.IsPolyline)
            {
                DbEntities entities = new DbEntities();
                entities.Add(this.CreatePolyline(p1));
                GC.KeepAlive(this);
                return entities;
            }
            else
            {
                return this.CreatePoints(p1);
            }
        }


        private ValleLia.Entities.General.Polyline CreatePolyline(SelectedPoint p1)
        {
            Polyline polyline = (Polyline)CreateEntity(typeof(Polyline));
            // Center of the whole list, used as the anchor that lands on the picked position.
            ValleLia.Math.Point point = points.CenterPoint;
            // Without a pick (absolute mode) the current layout and viewport are used; with a
            // pick, the pick's own layout and viewport are used.
            if (p1 == null)
            {
                polyline.SetCommonMode(CurrentLayout, CurrentViewport, DesignPanel.ModelMode);
            }
            else
            {
                ValleLia.Drawing.Viewport viewport = p1.Viewport;
                ValleLia.Drawing.Layout layout = p1.Layout;
                polyline.SetCommonMode(layout, viewport, DesignPanel.ModelMode);
            }
            polyline.LayerID = GetLayerID();
            ValleLia.Math.PointArray value = points;
            polyline.Points.Add(value);
            polyline.PenColor = DesignPanel.Color;
            polyline.PenWidth = DesignPanel.Width;
            polyline.PenPattern = DesignPanel.Pattern;
            polyline.Paint = DesignPanel.Paint;
            polyline.Closed = panel.IsClosed;
            // Placement shifts the vertices by minus the center, then adds the picked position to
            // the base point, so the list's center ends up at the pick.
            if (p1 != null)
            {
                ValleLia.Math.Point value2 = -point;
                polyline.Points.Move(value2);
                ValleLia.Math.Point basePoint = polyline.BasePoint + p1.Point;
                polyline.BasePoint = basePoint;
            }
            GC.KeepAlive(this);
            return polyline;
        }

        private DbEntities CreatePoints(SelectedPoint p1)
        {
            ValleLia.Entities.General.Point point;
            DbEntities entities = new DbEntities();
            ValleLia.Math.Point value;
            ValleLia.Math.Point center = points.CenterPoint;
            // One new group ID is taken per call and shared by every point built in that call, so
            // each placement forms a single group.
            uint groupId = this.GetNewGroupID();
            foreach (ValleLia.Math.Point p in this.points)
            {
                point = (ValleLia.Entities.General.Point)this.CreateEntity(typeof(ValleLia.Entities.General.Point));
                {
                    if (p1 == null)
                    {
                        point.SetCommonMode(CurrentLayout, CurrentViewport, DesignPanel.ModelMode);
                    }
                    else
                    {
                        ValleLia.Drawing.Viewport viewport = p1.Viewport;
                        ValleLia.Drawing.Layout layout = p1.Layout;
                        point.SetCommonMode(layout, viewport, DesignPanel.ModelMode);
                    }
                    point.LayerID = GetLayerID();
                    point.BasePoint = p;
                    point.PenColor = DesignPanel.Color;
                    point.PenWidth = DesignPanel.Width;
                    point.PenPattern = DesignPanel.Pattern;
                    point.GroupID = groupId;
                    // Re-centering for each point: with center (5,5) and a pick at (100,0), a read
                    // point (10,0) first becomes (5,-5) and then (105,-5).
                    if (p1 != null)
                    {
                        ValleLia.Math.Point value2 = point.BasePoint - center;
                        point.BasePoint = value2;
                        value = point.BasePoint + p1.Point;
                        point.BasePoint = value;
                    }
                    entities.Add(point);
                }
            }
            GC.KeepAlive(this);
            return entities;
        }

        #endregion

        #region イベント処理
        void AbsoluteChanged(object sender, EventArgs e)
        {
            // Absolute mode needs no pick, so the selection item is removed and the preview is
            // built straight away at the read coordinates.
            if (panel.IsAbsolute)
            {
                this.SelectItem = null;
                this.OperationMessage = "確定で要素を貼り付けます";
                this.CancelUpdateEntities();
                CreateEntities(null);
            }
            else
            {
                // Picked mode restores the point selection; no preview is built until the cursor
                // moves.
                this.SelectItem = this.selectPoint;
                this.OperationMessage = "点リストを貼り付ける位置を指定します";
            }
        }

        void ParamChanged(object sender, EventArgs e)
        {
            if (panel.IsAbsolute)
            {
                this.CancelUpdateEntities();
                CreateEntities(null);
                this.Invalidate();
            }
            else
            {
                // In picked mode the rebuild is left to CommandOperation.RepeatTemp instead of
                // calling CreateEntities here.
                CommandOperation.RepeatTemp();
            }

            GC.KeepAlive(this);
        }

        #endregion
    }

}
