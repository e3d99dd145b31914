/*
 * Manages which command is active for a document and how the mouse interacts with viewports in its
 * drawing panels. CreateCommand swaps in a new command: it ends or stops the current one and
 * installs the new command's ribbon page. DeleteCommand unwinds a sub-command back to its parent
 * command, or any command back to the property command, which RestartPropertyCommand reinstates as
 * the idle fallback; it then runs the next queued command if queuing is on. The mouse handlers
 * keep the hot viewport button, the active tracker and the shading camera position in fields
 * shared between calls. The viewport-bar orbit methods are meant to be called as start, orbit,
 * end, because end restores settings that start saved in fields.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Commands;
using ValleLia.Entities;

namespace ValleLia
{
    public partial class Document : ValleLia.Databases.Document
    {
        /// <summary>
        /// Stores the selected ribbon page name in lastRibbonPageName so it can be reselected
        /// later. The page named "Command", which CreateCommand and DeleteCommand remove, is never
        /// stored. If no page is selected, the stored name is kept.
        /// </summary>
        protected void BackupSelectedRibbonPage()
        {
            if (this.mainForm.Ribbon.Selected != null)
            {
                string text = "Command";
                if (this.mainForm.Ribbon.Selected.Name != text) this.lastRibbonPageName = this.mainForm.Ribbon.Selected.Name;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// First, when id names a registered command whose button sits on a page other than
        /// "Command", that page becomes the page to restore. Then, if the ribbon is not minimized
        /// and nothing or "Command" is selected, lastRibbonPageName is selected. With a null id
        /// only the second step runs.
        /// </summary>
        protected void RestoreSelectedRibbonPage(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                if (Application.CommandInfos[id] != null)
                {
                    string pageByCommand = this.mainForm.Ribbon.FindPageByCommand(id);
                    if (!string.IsNullOrEmpty(pageByCommand) && pageByCommand != "Command") this.lastRibbonPageName = pageByCommand;
                }
            }
            if (!this.mainForm.Ribbon.IsMinimum)
            {
                if (this.mainForm.Ribbon.Selected == null)
                {
                    this.mainForm.Ribbon.SelectedName = this.lastRibbonPageName;
                }
                else
                {
                    string text = "Command";
                    if (this.mainForm.Ribbon.Selected.Name == text) this.mainForm.Ribbon.SelectedName = this.lastRibbonPageName;
                }
            }
            GC.KeepAlive(this);
        }

        protected void CreateCommand(string[] cmd, string[] args)
        {
            // Nothing happens when no command is active, when cmd has fewer than three entries, or
            // when the command is not allowed in viewer mode; no existing state is touched in
            // these cases.
            if (this.activeCommand == null || cmd.Length < 3 || IsInvalidCommandForViewer(cmd)) return;
            PropertyCommand propertyCommand = this.propertyCommand;
            // Commits any value the property panel is still editing before the property command is
            // stopped below.
            if (this.activeCommand == propertyCommand) propertyCommand.EndEditValue();
            if (Application.Info.ElectricOption || Application.ElectricMode)
            {
                if (InvalidCommandForElectricOption(args[0])) return;
            }
            Command command = Command.CreateInstance(cmd);
            // A command that cannot be created leaves the current command running.
            if (command == null)
            {
                GC.KeepAlive(this);
                return;
            }
            // Ribbon drawing is paused only if the ribbon is shown, and the same flag decides the
            // matching ResumeDrawing, so suspend and resume stay paired.
            bool ribbonShown = !this.mainForm.Ribbon.Minimize;
            if (ribbonShown) Application.Windows.SuspendDrawing(this.mainForm.Ribbon.RibbonPanel);
            command.IsScriptCommand = Application.Script.Start;
            // Three cases. Leaving the property command just stops it. A sub-command stops, but
            // does not end, the main command so that command can be restarted later; if a
            // sub-command is already running, that one is ended and replaced instead. A top-level
            // command ends both the sub-command and the main command and clears the property
            // command's selection.
            if (this.activeCommand == propertyCommand)
            {
                this.activeCommand = null;
                propertyCommand.Stop();
            }
            else if (command.IsSubCommand)
            {
                this.activeCommand = null;
                if (this.subCommand != null)
                {
                    this.subCommand.End();
                    this.subCommand = null;
                }
                else if (this.command != null) this.command.Stop();
            }
            else
            {
                this.activeCommand = null;
                if (this.subCommand != null)
                {
                    this.subCommand.End();
                    this.subCommand = null;
                }
                if (this.command != null)
                {
                    this.command.End();
                    this.command = null;
                }
                this.propertyCommand.SelectEntity.Clear();
                this.propertyCommand.ResetSelectEntity();
                // The normal or worksharing variant of AppendTemporary runs, depending on
                // IsWorksharing.
                if (!IsWorksharing) AppendTemporary(); else AppendTemporaryWorksharing();
            }
            string text = "Command";
            // Removes the previous command's ribbon page before the new command's page can be
            // added.
            this.mainForm.Ribbon.Remove(text);
            // The new command becomes active before Initialize and Start, so those calls already
            // see it as the document's active command.
            if (command.IsSubCommand) { this.subCommand = command; this.activeCommand = command; }
            else { this.command = command; this.activeCommand = command; }
            if (ribbonShown) Application.Windows.ResumeDrawing(this.mainForm.Ribbon.RibbonPanel, false);
            SelectEntity selectEntity;
            // A sub-command started on top of a running main command gets no selection; any other
            // command receives the property command's selection as its starting selection.
            if (command.IsSubCommand && this.command != null) selectEntity = null;
            else selectEntity = this.propertyCommand.SelectEntity;
            // A false result means the command did not start; the else branch then restores
            // whichever command should be active.
            if (command.Initialize(cmd, args, this, this.database, selectEntity))
            {
                HideRubberOfPartsSearch(true);
                HideRubberOfPickup(true);
                HideRubberOfMarker(true);
                bool nonEntityTreeFixColorClear = command.NonEntityTreeFixColorClear;
                bool nonEntityTreeBlinkOFF = command.NonEntityTreeBlinkOFF;
                // The command's flags decide whether the entity tree keeps its fixed colours and
                // blinking when the command starts.
                this.EntityTreePanel.ClearFixColorAndBlinkAndSelectedRows(nonEntityTreeFixColorClear, nonEntityTreeBlinkOFF);
                this.SmokeExhaustAreaPanel.ClearSelection();
                command.Start();
                // Start may change activeCommand, so these follow-up steps run only while this
                // command is still the active one.
                if (command == this.activeCommand)
                {
                    this.propertyCommand.ResetEntityID();
                    this.propertyCommand.Disable();
                    if (!command.NotFocusToDrawingPanel && !command.FocusToRibbon)
                    {
                        // Focus moves to the active drawing panel only if neither the zoom panel
                        // nor any viewport panel holds it; the loop stops at the first viewport
                        // panel that has focus.
                        bool noPanelFocused = !this.zoomPanel.ContainsFocus;
                        int panelIndex = 0;
                        if (0 < this.viewportPanels.Length)
                        {
                            do { if (!noPanelFocused) break; noPanelFocused = !this.viewportPanels[panelIndex].ContainsFocus; ++panelIndex; }
                            while (panelIndex < this.viewportPanels.Length);
                        }
                        if (noPanelFocused) this.ActiveChildForm.DrawingPanel.Select();
                    }
                    // If an object-start command kept the property command's selection object as
                    // its own selection, ReSelectByObjectStart is called on it.
                    if (command.ObjectStart)
                    {
                        selectEntity = this.propertyCommand.SelectEntity;
                        if (command.SelectItem == selectEntity) command.ReSelectByObjectStart();
                    }
                }
                if (command == this.activeCommand)
                {
                    command.AddPanel(null);
                    // The current page name is saved before the command page is added. The command
                    // page is selected when the ribbon is expanded, or when the command wants the
                    // ribbon focused or wants no drawing-panel focus.
                    if (command.RibbonPage != null)
                    {
                        BackupSelectedRibbonPage();
                        this.mainForm.Ribbon.Add(command.RibbonPage);
                        if (!this.mainForm.Ribbon.Minimize || command.NotFocusToDrawingPanel || command.FocusToRibbon)
                        {
                            this.mainForm.Ribbon.Selected = command.RibbonPage;
                            if (command.FocusToRibbon) this.mainForm.Ribbon.RibbonPanel.Focus();
                        }
                    }
                }
            }
            else
            {
                // When initialization fails, a sub-command falls back to restarting the stopped
                // main command and re-adding its ribbon page. If there is no main command, or the
                // failed command was itself a main command, the property command becomes active
                // again with reselect.
                if (command.IsSubCommand)
                {
                    this.subCommand = null;
                    if (this.command != null)
                    {
                        this.activeCommand = this.command;
                        this.command.Restart();
                        if (this.activeCommand.RibbonPage != null)
                        {
                            this.mainForm.Ribbon.Add(this.activeCommand.RibbonPage);
                            if (!this.mainForm.Ribbon.IsMinimum && this.mainForm.Ribbon.Selected == null) this.mainForm.Ribbon.Selected = this.activeCommand.RibbonPage;
                        }
                    }
                    else this.RestartPropertyCommand(true);
                }
                else { this.command = null; this.RestartPropertyCommand(true); }
            }
            // If no page is selected after the switch, the last remembered page is reselected.
            if (this.mainForm.Ribbon.Selected == null) this.RestoreSelectedRibbonPage(null);
            this.mainForm.UpdateStatusBar();
            this.SetRedrawRubber();
        }

        /// <summary>
        /// Ends the active command. If the property command is active it is only cleared. Otherwise
        /// the ending command's SelectPropertyID and ResetProperty are handed to the property
        /// command before anything else changes.
        /// </summary>
        protected void DeleteCommand(bool reselect)
        {
            if (this.activeCommand != null)
            {
                PropertyCommand propertyCommand = this.propertyCommand;
                if (this.activeCommand == propertyCommand) propertyCommand.Clear();
                else
                {
                    // ReSelectOnEnd is read before activeCommand is cleared, because it is needed
                    // after the command has ended.
                    bool oldReSelectOnEnd = this.activeCommand.ReSelectOnEnd;
                    propertyCommand.SelectPropertyID = this.activeCommand.SelectPropertyID;
                    this.propertyCommand.ResetProperty = this.activeCommand.ResetProperty;
                    this.activeCommand = null;
                    if (this.subCommand != null)
                    {
                        string text = "Command";
                        // While the "Command" page is showing, the page that holds this
                        // sub-command's button is remembered, so it is reselected once the command
                        // page is removed.
                        if (this.mainForm.Ribbon.SelectedName == text) this.RestoreSelectedRibbonPage(this.subCommand.ID);
                        this.subCommand.End();
                        this.subCommand = null;
                        string commandPage = "Command";
                        this.mainForm.Ribbon.Remove(commandPage);
                        if (this.command != null)
                        {
                            // With reselect, the parent command is also ended and the property
                            // command restarts without reselect. Without it, the parent command is
                            // restarted and its ribbon page is shown again.
                            if (reselect)
                            {
                                this.command.End(); this.command = null;
                                if (!IsWorksharing) AppendTemporary(); else AppendTemporaryWorksharing();
                                RestartPropertyCommand(false);
                            }
                            else
                            {
                                this.activeCommand = this.command;
                                this.command.Restart();
                                if (this.activeCommand.RibbonPage != null)
                                {
                                    this.mainForm.Ribbon.Add(this.activeCommand.RibbonPage);
                                    if (!this.mainForm.Ribbon.IsMinimum) this.mainForm.Ribbon.Selected = this.activeCommand.RibbonPage;
                                }
                            }
                        }
                        else RestartPropertyCommand(!reselect && oldReSelectOnEnd);
                    }
                    else if (this.command != null)
                    {
                        string commandPageName = "Command";
                        if (this.mainForm.Ribbon.SelectedName == commandPageName) this.RestoreSelectedRibbonPage(this.command.ID);
                        this.command.End();
                        this.command = null;
                        string commandPageToRemove = "Command";
                        this.mainForm.Ribbon.Remove(commandPageToRemove);
                        if (!IsWorksharing) AppendTemporary(); else AppendTemporaryWorksharing();
                        RestartPropertyCommand(!reselect && oldReSelectOnEnd);
                    }
                }
                // Focus returns to the drawing panel only when no docking bar is hover-shown and
                // none of these side panels has focus. The room specification panel counts only
                // when the academic option is off. No viewport panel may have focus either.
                bool restoreFocus = !this.mainForm.IsHoverShowDockingBar && 
                    !this.zoomPanel.ContainsFocus && !this.partsSearchPanel.ContainsFocus && !this.layersPanel.ContainsFocus && !this.markerPanel.ContainsFocus && 
                    !this.smokeExhaustAreaPanel.ContainsFocus;
                if (!Application.Info.AcademicOption) restoreFocus &= !this.roomSpecificationPanel.ContainsFocus;
                int panelIndex = 0;
                if (0 < this.viewportPanels.Length)
                {
                    do { if (!restoreFocus) break; restoreFocus = !this.viewportPanels[panelIndex].ContainsFocus; ++panelIndex; }
                    while (panelIndex < this.viewportPanels.Length);
                }
                if (restoreFocus)
                {
                    // If the property command moved focus to the next row of its panel, the
                    // drawing panel is not focused.
                    if (!this.propertyCommand.IsSelectNextRowOfPropertyPanel())
                    {
                        this.mainForm.FocusToActiveDrawingPanel(false);
                    }
                }
                this.mainForm.UpdateStatusBar();
                this.SetRedrawRubber();
                // While queued execution is on, each DeleteCommand hands the next queued entry to
                // OnCommand. Once the queue is empty, the flag and the stored parameters are
                // cleared.
                if (this.isQueuedCommandExecutionEnabled)
                {
                    if (commandQueue.Count > 0)
                    {
                        OnCommand(this.commandQueue.Dequeue());
                    }
                    else
                    {
                        this.isQueuedCommandExecutionEnabled = false;
                        this.commandParameters.Clear();
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Makes the property command active and enables its panel. The reselect value is passed on
        /// to its Restart.
        /// </summary>
        protected void RestartPropertyCommand(bool reselect)
        {
            PropertyCommand propertyCommand = this.propertyCommand;
            this.activeCommand = propertyCommand;
            propertyCommand.Restart(reselect);
            propertyCommand.EnabledPanel = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Tracks which viewport button is under the mouse. If the panel's layout is not found, the
        /// hover state is cleared as in ClearActiveViewport.
        /// </summary>
        protected void SetActiveViewport(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            Layout layout = this.database.Layouts[drawingPanel.LayoutID];
            if (layout == null)
            {
                if (this.activeViewport != null)
                {
                    this.activeViewport.HotDrawingPanel = null;
                    this.activeViewport.HotButton = 0;
                    this.activeViewport.PushButton = 0;
                    this.activeViewport = null;
                    drawingPanel.HideToolTip();
                    drawingPanel.Invalidate();
                }
                GC.KeepAlive(this);
                return;
            }
            bool hadViewport = (this.activeViewport != null);
            Viewport viewport = null;
            Viewport.HotButtonFlags flags = 0;
            // Viewport buttons are looked for only when no tracker is active, so a hovered tracker
            // takes priority. A candidate is dropped if its buttons are hidden, if the active
            // command disables viewport buttons, or if GetHotButton reports no button (flags 0) at
            // the point.
            if (this.activeTracker == null)
            {
                viewport = layout.FindViewportWithMarginTriangle(drawingPanel, point);
                if (viewport != null)
                {
                    if (viewport.HideButton) viewport = null;
                    else if (this.activeCommand != null && this.activeCommand.DisabledViewportButton) viewport = null;
                    if (viewport != null)
                    {
                        flags = viewport.GetHotButton(drawingPanel, point, this.database.HideViewButtonOnlyCurrentViewport);
                        if (flags == 0) viewport = null;
                    }
                }
            }
            Viewport viewport2 = this.activeViewport;
            // Same viewport as before: the panel is repainted only when the hot button changed.
            // Different viewport: the old one is unhooked, the new one is hooked to this panel,
            // and the panel is repainted.
            if (viewport == viewport2)
            {
                if (viewport2 != null && viewport2.HotButton != flags)
                {
                    viewport2.HotButton = flags;
                    drawingPanel.Invalidate();
                }
            }
            else
            {
                if (viewport2 != null)
                {
                    viewport2.HotDrawingPanel = null;
                    this.activeViewport.HotButton = 0;
                }
                this.activeViewport = viewport;
                if (viewport != null)
                {
                    viewport.HotDrawingPanel = drawingPanel;
                    this.activeViewport.HotButton = flags;
                }
                drawingPanel.Invalidate();
            }
            Viewport viewport3 = this.activeViewport;
            if (viewport3 != null)
            {
                drawingPanel.ShowToolTip(viewport3.GetToolTipText());
                // When the mouse newly enters a viewport button on a layout with a non-zero ID,
                // the active command gets MouseLeave for this panel.
                if (!hadViewport && drawingPanel.LayoutID != 0)
                {
                    if (this.activeCommand != null) this.activeCommand.MouseLeave(drawingPanel);
                }
            }
            else if (hadViewport) drawingPanel.HideToolTip();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Resets the hot viewport's panel, hot button and pushed button, then hides the tooltip
        /// and repaints. It does nothing when no viewport is hot.
        /// </summary>
        protected void ClearActiveViewport(DrawingPanel drawingPanel)
        {
            if (this.activeViewport != null)
            {
                this.activeViewport.HotDrawingPanel = null;
                this.activeViewport.HotButton = 0;
                this.activeViewport.PushButton = 0;
                this.activeViewport = null;
                drawingPanel.HideToolTip();
                drawingPanel.Invalidate();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Resets the shading-position state of the hot viewport and hides its tooltip; it does
        /// nothing when there is none.
        /// </summary>
        protected void ClearActiveShadingPosition(DrawingPanel drawingPanel)
        {
            if (this.activeShadingPositionViewport != null)
            {
                this.activeShadingPositionViewport.ShadingPositionState = 0;
                this.activeShadingPositionViewport = null;
                drawingPanel.HideToolTip();
                drawingPanel.Invalidate();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Drags the shading camera position. It returns early during a viewport-bar orbit, without
        /// a shading document, without a hot viewport, or when the panel shows a layout other than
        /// that viewport's.
        /// </summary>
        protected void MoveActiveShadingPosition(DrawingPanel drawingPanel, System.Drawing.Point point, PointF startPosition)
        {
            if (this.ViewportBarIsOrbitStart(drawingPanel)) return;
            if (database.ShadingDocument == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (this.activeShadingPositionViewport == null)
            {
                GC.KeepAlive(this);
                return;
            }
            Layout layout = database.Layouts[drawingPanel.LayoutID];
            if (layout == null || layout.ID != activeShadingPositionViewport.LayoutID)
            {
                GC.KeepAlive(this);
                return;
            }
            ShadingView view = database.ShadingDocument.View;
            // The mouse point goes window → paper → model. Plane.Project then gets the camera
            // position and the drawing-plane normal, so the new position lies in the drawing plane
            // through the current camera position.
            Point paper = (Point)drawingPanel.PointToPaper(point);
            Point model = activeShadingPositionViewport.PointToModel(paper);
            Point drawingPlaneNormal = activeShadingPositionViewport.DrawingPlaneNormal;
            Point normal = activeShadingPositionViewport.Normal;
            model = Plane.Project(view.Position, drawingPlaneNormal, model, normal);
            view.Position = (PointF)model;
            // Unless Ctrl is held, the position snaps to the drawing-plane X or Y axis through
            // startPosition. Each distance is measured through ToPaperMatrix and then multiplied
            // by the viewport scale and the panel scale. Example: panel scale 2, viewport scale
            // 0.5 and an X-axis distance of 10 give 10. That is under 16, so the position snaps to
            // X, unless Y is also under 16 and closer.
            if (!Application.ModifierKeys.Ctrl)
            {
                Point vector = startPosition + activeShadingPositionViewport.DrawingPlaneVector;
                Line line = new Line(startPosition, vector);
                Point vector2 = startPosition + activeShadingPositionViewport.DrawingPlaneYVector;
                Line line2 = new Line(startPosition, vector2);
                Point project = line.ProjectXY(view.Position, activeShadingPositionViewport.ToPaperMatrix);
                Point project2 = line2.ProjectXY(view.Position, activeShadingPositionViewport.ToPaperMatrix);
                double axisDistance = project.DistanceXY(view.Position, activeShadingPositionViewport.ToPaperMatrix);
                double distanceXY = project2.DistanceXY(view.Position, activeShadingPositionViewport.ToPaperMatrix);
                if (drawingPanel.Scale * (activeShadingPositionViewport.Scale * axisDistance) < 16.0)
                {
                    if (drawingPanel.Scale * (activeShadingPositionViewport.Scale * distanceXY) < 16.0)
                    {
                        if (axisDistance < distanceXY) view.Position = (PointF)project;
                        else view.Position = (PointF)project2;
                    }
                    else view.Position = (PointF)project;
                }
                else
                {
                    if (drawingPanel.Scale * (activeShadingPositionViewport.Scale * distanceXY) < 16.0)
                        view.Position = (PointF)project2;
                }
            }
            // The changed view is sent to the shading panel, which is updated right away instead
            // of waiting for a later repaint.
            database.ShadingDocument.ShadingPanel.SetView(view, false);
            database.ShadingDocument.ShadingPanel.Update();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Turns the shading camera about the drawing-plane normal so it faces the mouse point. It
        /// has the same early returns as MoveActiveShadingPosition.
        /// </summary>
        protected void RotateActiveShadingPosition(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (this.ViewportBarIsOrbitStart(drawingPanel)) return;
            if (database.ShadingDocument == null)
            {
                GC.KeepAlive(this);
                return;
            }
            if (this.activeShadingPositionViewport == null)
            {
                GC.KeepAlive(this);
                return;
            }
            Layout layout = database.Layouts[drawingPanel.LayoutID];
            if (layout == null || layout.ID != activeShadingPositionViewport.LayoutID)
            {
                GC.KeepAlive(this);
                return;
            }
            ShadingView view = database.ShadingDocument.View;
            Point paper = (Point)drawingPanel.PointToPaper(point);
            Point point2 = activeShadingPositionViewport.PointToModel(paper);
            Point drawingPlaneNormal = activeShadingPositionViewport.DrawingPlaneNormal;
            Point drawingPlaneVector = activeShadingPositionViewport.DrawingPlaneVector;
            // This matrix maps vectors into drawing-plane coordinates, so AngleXY measures angles
            // within that plane.
            Matrix matrix = Matrix.ToPlane(drawingPlaneNormal, drawingPlaneVector);
            Point normal = activeShadingPositionViewport.Normal;
            point2 = Plane.Project(view.Position, drawingPlaneNormal, point2, normal);
            // Unless Ctrl is held, the target snaps to the plane's X or Y axis through the camera
            // position, using the same scaled-distance test against 16 as
            // MoveActiveShadingPosition.
            if (!Application.ModifierKeys.Ctrl)
            {
                Point vector = view.Position + activeShadingPositionViewport.DrawingPlaneVector;
                Line line = new Line(view.Position, vector);
                Point vector2 = view.Position + activeShadingPositionViewport.DrawingPlaneYVector;
                Line line2 = new Line(view.Position, vector2);
                Point point3 = line.ProjectXY(point2, activeShadingPositionViewport.ToPaperMatrix);
                Point point4 = line2.ProjectXY(point2, activeShadingPositionViewport.ToPaperMatrix);
                double xAxisDistance = point3.DistanceXY(point2, activeShadingPositionViewport.ToPaperMatrix);
                double yAxisDistance = point4.DistanceXY(point2, activeShadingPositionViewport.ToPaperMatrix);
                if (drawingPanel.Scale * (activeShadingPositionViewport.Scale * xAxisDistance) < 16.0)
                {
                    if (drawingPanel.Scale * (activeShadingPositionViewport.Scale * yAxisDistance) < 16.0)
                    {
                        if (xAxisDistance < yAxisDistance) point2 = point3;
                        else point2 = point4;
                    }
                    else point2 = point3;
                }
                else
                {
                    if (drawingPanel.Scale * (activeShadingPositionViewport.Scale * yAxisDistance) < 16.0)
                        point2 = point4;
                }
            }
            Point point5 = view.Position;
            // The turn is the in-plane angle of the camera-to-target offset minus that of the
            // current view vector. Example: view vector at 30 and target at 90 gives a turn of 60.
            point2 -= point5;
            point2 *= matrix;
            double turnAngle = point2.AngleXY();
            Point point6 = view.ViewVector * matrix;
            turnAngle -= point6.AngleXY();
            PointF viewVector = view.ViewVector;
            Point point7 = viewVector;
            point7.RotateV(drawingPlaneNormal, turnAngle);
            viewVector = (PointF)point7;
            view.ViewVector = viewVector;
            database.ShadingDocument.ShadingPanel.SetView(view, false);
            database.ShadingDocument.ShadingPanel.Update();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Updates which tracker is under the mouse. Shift switches the search to length mode.
        /// During a viewport-bar orbit any active tracker is cleared instead.
        /// </summary>
        protected void SetActiveTracker(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (this.ViewportBarIsOrbitStart(drawingPanel))
            {
                this.ClearActiveTracker(drawingPanel);
                return;
            }
            TrackerMode mode;
            if (!Application.ModifierKeys.Shift) mode = TrackerMode.Normal;
            else mode = TrackerMode.SearchLength;
            Tracker tracker = this.trackers.Find(drawingPanel, point, mode);
            Tracker activeTracker = this.activeTracker;
            if (activeTracker != null)
            {
                // Leave notifications go only to a tracker still in the collection, because
                // ReCreateTracker may have removed it. The command is notified only if it owns
                // that tracker.
                if (tracker != activeTracker)
                {
                    if (this.trackers.Contains(activeTracker))
                    {
                        this.activeTracker.MouseLeave(drawingPanel);
                        if (this.activeCommand != null && this.activeCommand.ContainsTracker(this.activeTracker))
                            this.activeCommand.OnTrackerMouseLeave(this.activeTracker);
                    }
                    this.activeTracker = null;
                }
            }
            else if (tracker != null && drawingPanel.LayoutID != 0)
            {
                // When the mouse first reaches a tracker from no tracker, on a layout with a
                // non-zero ID, the active command gets MouseLeave for this panel.
                if (this.activeCommand != null) this.activeCommand.MouseLeave(drawingPanel);
            }
            // The new tracker is entered only after any previous one has been dropped. The command
            // hears about it before the tracker itself gets MouseEnter.
            if (tracker != null && this.activeTracker == null)
            {
                this.activeTracker = tracker;
                if (this.activeCommand != null && this.activeCommand.ContainsTracker(tracker))
                    this.activeCommand.OnTrackerMouseEnter(this.activeTracker);
                this.activeTracker.MouseEnter(drawingPanel);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Drops a reference to a tracker that is no longer in the collection, without sending any
        /// leave notification.
        /// </summary>
        protected void EnableActiveTracker()
        {
            Tracker activeTracker = this.activeTracker;
            if (activeTracker != null && !this.trackers.Contains(activeTracker))
                this.activeTracker = null;
        }

        /// <summary>
        /// Sends the same leave notifications as SetActiveTracker, then forgets the active tracker.
        /// </summary>
        protected void ClearActiveTracker(DrawingPanel drawingPanel)
        {
            Tracker activeTracker = this.activeTracker;
            if (activeTracker != null)
            {
                if (this.trackers.Contains(activeTracker))
                {
                    this.activeTracker.MouseLeave(drawingPanel);
                    if (this.activeCommand != null && this.activeCommand.ContainsTracker(this.activeTracker))
                        this.activeCommand.OnTrackerMouseLeave(this.activeTracker);
                }
                this.activeTracker = null;
            }
        }

        /// <summary>
        /// Removes the trackers of one layout and asks the active command to rebuild its own.
        /// activeTracker may still point at a removed tracker; the Contains checks elsewhere allow
        /// for that.
        /// </summary>
        protected void ReCreateTracker(uint layoutID)
        {
            this.trackers.Remove(layoutID);
            if (this.activeCommand != null) this.activeCommand.OnUpdateTracker();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A base entity is looked up only while the property command is active and has a
        /// selection; otherwise the result is null.
        /// </summary>
        protected DbEntity GetViewportBarOrbitBaseEntity(int no)
        {
            if (this.IsActivePropertyCommand && this.propertyCommand.SelectEntity != null)
            {
                DbEntity entity = this.propertyCommand.SelectEntity.GetViewportBarOrbitBaseEntity(no);
                GC.KeepAlive(this);
                return entity;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Returns orbitOrigin unchanged and sets isOrbitOrigin to true, unless the base entity has
        /// a "BasePoint" parameter. In that case the parsed point is returned, shifted by
        /// ExternalBasePoint for external entities, and isOrbitOrigin is set to false.
        /// </summary>
        protected Point GetOrbitRotatePoint(Point orbitOrigin, int no, ref bool isOrbitOrigin)
        {
            string text = null;
            isOrbitOrigin = true;
            DbEntity entity = this.GetViewportBarOrbitBaseEntity(no);
            if (entity != null)
            {
                text = null;
                if (entity.GetParameter("BasePoint", ref text))
                {
                    isOrbitOrigin = false;
                    orbitOrigin = Point.Parse(text);
                    if (entity.IsExternal)
                    {
                        Point externalBasePoint = entity.ExternalBasePoint;
                        orbitOrigin += externalBasePoint;
                    }
                }
            }
            GC.KeepAlive(this);
            return orbitOrigin;
        }

        /// <summary>
        /// False for panels that are not viewport bars and for bar numbers outside viewportPanels.
        /// </summary>
        protected bool ViewportBarIsOrbitStart(DrawingPanel drawingPanel)
        {
            if (!drawingPanel.IsViewportBar)
            {
                GC.KeepAlive(this);
                return false;
            }
            int no = Layout.ToViewportBarNo(drawingPanel.LayoutID);
            if (no >= 0 && no < this.viewportPanels.Length)
                return this.viewportPanels[no].OrbitStart;
            return false;
        }

        /// <summary>
        /// Saves the grid, floor-height-line and base-line settings into document fields that
        /// ViewportBarOrbitEnd restores. There is one set of fields, so each start must be matched
        /// by an end for the same bar.
        /// </summary>
        protected void ViewportBarOrbitStart(int no, System.Drawing.Point point)
        {
            ViewportPanel viewportPanel = this.viewportPanels[no];
            this.backupGridForViewportBarOrbit = viewportPanel.Viewport.EnabledGrid;
            this.backupFloorHeightLineForViewportBarOrbit = viewportPanel.Viewport.EnabledFloorHeightLine;
            this.backupArchiBaseLineForViewportBarOrbit = Application.StaticSettings.ShowViewportBarArchiBaseLine;
            viewportPanel.OrbitStart = true;
            viewportPanel.OrbitStartPoint = point;
            viewportPanel.OrbitStartView = viewportPanel.Viewport.View;
            bool isOrbitOrigin = true;
            // The rotate point's window position is stored as OrbitStartOrigin; ViewportBarOrbit
            // scrolls back to it so that point stays fixed on screen while orbiting.
            viewportPanel.OrbitRotatePoint = this.GetOrbitRotatePoint(viewportPanel.OrbitOrigin, no, ref isOrbitOrigin);
            Point point2 = viewportPanel.Viewport.PointToPaper(viewportPanel.OrbitRotatePoint);
            System.Drawing.PointF pointF = point2;
            System.Drawing.Point point3 = viewportPanel.DrawingPanel.PointToWindow(pointF);
            viewportPanel.OrbitStartOrigin = point3;
            viewportPanel.Viewport.PauseAutoHiddenLine = true;
            viewportPanel.Viewport.EnabledGrid = false;
            viewportPanel.Viewport.EnabledFloorHeightLine = false;
            Application.StaticSettings.ShowViewportBarArchiBaseLine = false;
            // For a shading bar, pending painting is cancelled and the drawn entities are cleared
            // before the orbit begins.
            if (this.ViewportBarIsShading(no))
            {
                viewportPanel.DrawingPanel.CancelPainting();
                viewportPanel.Viewport.ClearDrawEntity();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Restores the settings saved by ViewportBarOrbitStart and rebuilds the bar. Its layout's
        /// trackers are recreated so they match the new view.
        /// </summary>
        protected void ViewportBarOrbitEnd(int no)
        {
            ViewportPanel viewportPanel = this.viewportPanels[no];
            viewportPanel.Viewport.EnabledGrid = this.backupGridForViewportBarOrbit;
            viewportPanel.Viewport.EnabledFloorHeightLine = this.backupFloorHeightLineForViewportBarOrbit;
            Application.StaticSettings.ShowViewportBarArchiBaseLine = this.backupArchiBaseLineForViewportBarOrbit;
            viewportPanel.OrbitStart = false;
            viewportPanel.DrawingPanel.SetRedrawSelect();
            viewportPanel.Viewport.PauseAutoHiddenLine = false;
            this.database.UpdateViewportBar(no, false, false);
            this.ReCreateTracker(viewportPanel.Layout.ID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The new view is always computed from OrbitStartView and OrbitStartPoint, so the total
        /// mouse offset is applied once and nothing accumulates between moves. Example: start X 100
        /// and current X 140 lower Direction by 20. Direction is normalized by Angle.Revise, and
        /// Elevation is clamped to 0–180.
        /// </summary>
        protected void ViewportBarOrbit(int no, System.Drawing.Point point)
        {
            ViewportPanel viewportPanel = this.viewportPanels[no];
            View orbitStartView = viewportPanel.OrbitStartView;
            orbitStartView.Direction = (viewportPanel.OrbitStartPoint.X - (double)point.X) * 0.5 + orbitStartView.Direction;
            orbitStartView.Elevation = (viewportPanel.OrbitStartPoint.Y - (double)point.Y) * 0.5 + orbitStartView.Elevation;
            orbitStartView.Direction = Angle.Revise(orbitStartView.Direction);
            double elevation = orbitStartView.Elevation;
            if (elevation < 0.0) orbitStartView.Elevation = 0.0;
            else if (elevation > 180.0) orbitStartView.Elevation = 180.0;
            viewportPanel.Viewport.View = orbitStartView;
            // Shading bars are not rebuilt on each move; other bars are updated immediately.
            if (!this.ViewportBarIsShading(no)) this.database.UpdateViewportBar(no, false, false);
            Point point2 = viewportPanel.Viewport.PointToPaper(viewportPanel.OrbitRotatePoint);
            System.Drawing.PointF pointF = point2;
            // Scrolls the panel so the rotate point returns to the window position recorded at
            // orbit start.
            viewportPanel.DrawingPanel.Scroll(viewportPanel.OrbitStartOrigin, pointF);
            GC.KeepAlive(this);
        }
    }
}
