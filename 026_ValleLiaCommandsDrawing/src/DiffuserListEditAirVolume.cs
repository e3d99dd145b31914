/*
 * Lets the user change the air volume of the diffusers behind a cell of a selected diffuser-list
 * chart. With one air-volume cell the edit dialog opens at once; with several, mouse moves
 * highlight the cell under the cursor and draw cell-outline rubber, and a mouse-up on an
 * air-volume cell opens the dialog. ShowEditPanel saves the cell's diffuser IDs in diffuserIDs and
 * prefills the dialog with their shared air volume. EditPanelClosed then writes the entered number
 * back, recalculates and ends the command. Once the dialog is open from a click, skipRubber stops
 * the mouse handlers from touching selection or rubber.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
namespace ValleLia.Commands.Drawing
{
    public class DiffuserListEditAirVolume : Command
    {
        /// <summary>
        /// Chart the command works on; ChartEntity and Viewport both read through it and give null
        /// when it is null.
        /// </summary>
        private SelectedEntity selectedChart;
        /// <summary>
        /// Cell-outline rubbers this command has added to the base, kept so ClearCellRubbers
        /// removes exactly these and no others.
        /// </summary>
        List<RubberOfCellLine> rubberItems;
        /// <summary>
        /// Last point whose cell was highlighted, so ClearSelectPointCell can unhighlight that same
        /// cell before the next move highlights another.
        /// </summary>
        SelectedPoint prevSelectedPoint;
        /// <summary>
        /// Diffusers behind the cell being edited, set in ShowEditPanel and read back when the
        /// dialog closes.
        /// </summary>
        uint[] diffuserIDs;
        /// <summary>
        /// Set when a click opens the dialog, so later mouse down, move and up events change
        /// neither the selection nor the rubber.
        /// </summary>
        bool skipRubber;
        /// <summary>
        /// Chooses which operation message SetOperationMessage shows.
        /// </summary>
        enum SceneFlag
        {
            SelectCell,     //表を選択セルを指定するシーン
            InputValue,     //数値入力のシーン
        }

        public DiffuserListEditAirVolume()
        {
            rubberItems = new List<RubberOfCellLine>();
        }

        /// <summary>
        /// Casts the selected entity to Chart, so a selected entity of another type throws
        /// InvalidCastException here.
        /// </summary>
        Chart ChartEntity
        {
            get
            {
                SelectedEntity selectedChart = this.selectedChart;
                if (selectedChart != null)
                {
                    return (Chart)selectedChart.Entity;
                }
                return null;
            }
        }


        /// <summary>
        /// Resolves the chart's viewport through base.Viewports by its ViewportID; null when there
        /// is no chart or it has no viewport.
        /// </summary>
        Viewport Viewport
        {
            get
            {
                SelectedEntity selectedChart = this.selectedChart;
                Viewport Viewport = (selectedChart != null) ? selectedChart.Viewport : null;
                if (Viewport != null)
                {
                    Viewport result = base.Viewports[Viewport.ViewportID];
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return null;
            }
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return false;
        }

        /// <summary>
        /// Needs ObjectStart and a chart, else the command ends at once. Zero air-volume cells also
        /// ends it; one cell opens the dialog for cells[0] directly; two or more wait for the user
        /// to pick a cell with the mouse.
        /// </summary>
        public override void OnStart()
        {
            if (base.ObjectStart && this.selectedChart != null)
            {
                ChartCellAddress[] cells = this.ChartEntity.GetDiffuserAirVolumeCells();
                int Length = cells.Length;
                if (Length > 0)
                {
                    if (Length >= 2)
                    {
                        ValleLia.Application.MainForm.RepeatMouseMoveEnterDrawingPanel(false);
                        this.SetOperationMessage(DiffuserListEditAirVolume.SceneFlag.SelectCell);
                    }
                    else
                    {
                        this.ShowEditPanel(base.CurrentDrawingPanel, cells[0]);
                    }
                    return;
                }
            }
            base.CommandEnd();
        }

        public override void OnEnd()
        {
        }

        public override void OnEnter()
        {
            base.CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// When this command has flushed at least one update, Back undoes it and the command stays
        /// active; otherwise it ends and asks for reselection.
        /// </summary>
        public override void OnBack()
        {
            if (base.FlushCount > 0)
            {
                base.Undo();
                return;
            }
            this.ReSelectOnEnd = true;
            base.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clears both selecting states before highlighting, so only the pressed cell stays
        /// highlighted.
        /// </summary>
        public override void OnMouseDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (!this.skipRubber)
            {
                this.ChartEntity.ClearSelecting();
                this.ChartEntity.ClearSelectingTmp();
                this.SelectPointCell(drawingPanel, point);
            }
        }

        public override void OnMouseDrag(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
        }

        /// <summary>
        /// Hover highlighting runs only while the chart reports no selection in progress; the
        /// previous cell is unhighlighted first so at most one stays lit.
        /// </summary>
        public override void OnMouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (!this.skipRubber && !this.ChartEntity.IsSelecting(false))
            {
                this.ClearSelectPointCell();
                this.SelectPointCell(drawingPanel, point);
            }
        }

        /// <summary>
        /// Selection and rubbers are cleared with a redraw on every release; only a release on an
        /// editable air-volume cell opens the dialog, otherwise the command keeps waiting for
        /// another click.
        /// </summary>
        public override void OnMouseUp(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            if (!this.skipRubber)
            {
                this.ChartEntity.ClearSelecting();
                this.ClearCellRubbers(true);
                SelectedPoint selectedPoint = base.CreateSelectedPoint(drawingPanel, this.Viewport, point);
                ChartCellAddress addr = default(ChartCellAddress);
                if (this.TryCastEditCellAddress(selectedPoint, ref addr))
                {
                    this.skipRubber = true;
                    this.ShowEditPanel(base.CurrentDrawingPanel, addr);
                }
            }
        }

        /// <summary>
        /// Enabled only when GetDiffuserList accepts the selection and the chart has at least one
        /// air-volume cell.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            SelectedEntity selectedEntity = DiffuserListEditAirVolume.GetDiffuserList(selectEntity);
            if (selectedEntity != null && ((Chart)selectedEntity.Entity).GetDiffuserAirVolumeCells().Length > 0)
            {
                status.Enabled = true;
            }
            else
            {
                status.Enabled = false;
            }
        }

        /// <summary>
        /// Accepts exactly one selected entity whose type is exactly DiffuserList1 or
        /// DiffuserList2, so subclasses fail the type test. It returns on the first linked item
        /// that resolves to a Diffuser allowing air-volume setting, and gives null when none does.
        /// </summary>
        private static SelectedEntity GetDiffuserList(SelectEntity selectEntity)
        {
            if (selectEntity.TotalCount == 1 && selectEntity.Count == 1)
            {
                Chart chart = selectEntity[0].Entity as Chart;
                if (chart != null)
                {
                    Type type = chart.GetType();
                    if (type == typeof(DiffuserList1) || type == typeof(DiffuserList2))
                    {
                        foreach (LinkageItem linkageItem in chart.GetLinkageItems())
                        {
                            uint id = linkageItem.ID;
                            Diffuser diffuser = chart.Database.FindEntity(id) as Diffuser;
                            if (diffuser != null && diffuser.CanSetAirVolumeDiffuser())
                            {
                                return selectEntity[0];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The cell is highlighted only if editable, but AddCellRubber runs either way, so the
        /// outline is rebuilt on every call.
        /// </summary>
        private void SelectPointCell(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            SelectedPoint selectedPoint = base.CreateSelectedPoint(drawingPanel, this.Viewport, point);
            if (this.CanEditCell(selectedPoint))
            {
                Viewport viewport = selectedPoint.Viewport;
                // Same call as in ClearSelectPointCell except the third argument, false here and
                // true there.
                this.ChartEntity.SelectPointCell(selectedPoint.Point, viewport, false, true);
                this.prevSelectedPoint = selectedPoint;
            }
            this.AddCellRubber();
        }

        private void ClearSelectPointCell()
        {
            SelectedPoint selectedPoint = this.prevSelectedPoint;
            if (selectedPoint != null)
            {
                Viewport viewport = selectedPoint.Viewport;
                this.ChartEntity.SelectPointCell(selectedPoint.Point, viewport, true, true);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Old rubbers are removed without a redraw, so the single SetRedrawRubber at the end
        /// covers both removal and the new outline.
        /// </summary>
        private void AddCellRubber()
        {
            this.ClearCellRubbers(false);
            RubberOfCellLine rubberOfCellLine = new RubberOfCellLine(this.Viewport);
            List<Point[]> pointsList = rubberOfCellLine.PointsList;
            // The chart fills the new rubber's point list with the cell lines to draw in this
            // viewport.
            this.ChartEntity.GetRubberOfCellLine(this.Viewport, ref pointsList);
            base.AddRubberItem(rubberOfCellLine);
            this.rubberItems.Add(rubberOfCellLine);
            base.SetRedrawRubber();
        }

        private void ClearCellRubbers(bool redraw)
        {
            foreach (RubberOfCellLine item in this.rubberItems)
            {
                base.RemoveRubberItem(item);
            }
            this.rubberItems.Clear();
            if (redraw)
            {
                base.SetRedrawRubber();
            }
        }

        /// <summary>
        /// Returns the AirVolume text the found diffusers share. It gives null when no ID resolves
        /// to an entity, including an empty array; missing entities are skipped. Texts are compared
        /// as strings, so "100" and "100" give "100" while "100" and "100.0" count as different.
        /// </summary>
        private string GetAirVolumeText(uint[] diffuserIDs)
        {
            string text = null;
            string sharedValue = null;
            for (int i = 0; i < diffuserIDs.Length; i++)
            {
                uint id = diffuserIDs[i];
                DbEntity dbEntity = base.FindEntity(id);
                if (dbEntity != null)
                {
                    text = null;
                    dbEntity.GetParameter("AirVolume", ref text);
                    if (sharedValue == null)
                    {
                        sharedValue = text;
                    }
                    else if (sharedValue != text)
                    {
                        // Mixed values give an empty string, so the dialog opens with no default
                        // rather than one diffuser's value.
                        return "";
                    }
                }
            }
            GC.KeepAlive(this);
            return sharedValue;
        }

        /// <summary>
        /// Hit-tests the point and accepts it only when it falls on the AirVolume side of a cell
        /// whose address is in the chart's air-volume cell list; addr is left unchanged on failure.
        /// </summary>
        private bool TryCastEditCellAddress(SelectedPoint selectedPoint, ref ChartCellAddress addr)
        {
            CellSide cellSide = CellSide.Outside;
            Viewport viewport = selectedPoint.Viewport;
            ChartCellAddress cellAddress = this.ChartEntity.GetCellAddress(selectedPoint.Point, viewport, ref cellSide);
            if (cellSide == CellSide.AirVolume)
            {
                ChartCellAddress[] cells = this.ChartEntity.GetDiffuserAirVolumeCells();
                for (int i = 0; i < cells.Length; i++)
                {
                    ChartCellAddress result = cells[i];
                    if (result == cellAddress)
                    {
                        addr = result;
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as TryCastEditCellAddress with the address thrown away.
        /// </summary>
        private bool CanEditCell(SelectedPoint selectedPoint)
        {
            ChartCellAddress chartCellAddress = default(ChartCellAddress);
            return this.TryCastEditCellAddress(selectedPoint, ref chartCellAddress);
        }

        /// <summary>
        /// Ends the command instead of showing the dialog when none of the cell's diffusers can be
        /// found, since the default text is then null.
        /// </summary>
        private void ShowEditPanel(DrawingPanel drawingPanel, ChartCellAddress address)
        {
            ChartEditDialog form = new ChartEditDialog();
            form.DisableLink = true;
            form.CalculateMode = true;
            uint[] diffuserIDs = this.ChartEntity.GetDiffuserIDs(address);
            this.diffuserIDs = diffuserIDs;
            string text = this.GetAirVolumeText(diffuserIDs);
            if (text == null)
            {
                base.CommandEnd();
                return;
            }
            form.SetDefString(text);
            // The cell area's centre is mapped to paper space and its size scaled by
            // TransformScale when there is a viewport; otherwise the raw values are used.
            Rectangle cellArea = this.ChartEntity.GetCellArea(address, this.Viewport);
            Point paper = cellArea.Center;
            double width = cellArea.Width;
            double height = cellArea.Height;
            if (this.Viewport != null)
            {
                paper = this.Viewport.PointToPaper(paper);
                width = this.Viewport.TransformScale * width;
                height = this.Viewport.TransformScale * height;
            }
            // p is the centre moved minus half the width on X and plus half the height on Y; p2 is
            // the opposite corner. Example: centre (100,50), width 40, height 10 gives p (80,55)
            // and p2 (120,45).
            Point vector = ValleLia.Math.Point.YVector * height * 0.5;
            Point vector2 = ValleLia.Math.Point.XVector * width * 0.5;
            Point p = paper - vector2 + vector;
            Point vector3 = ValleLia.Math.Point.YVector * height * 0.5;
            Point vector4 = ValleLia.Math.Point.XVector * width * 0.5;
            Point p2 = paper + vector4 - vector3;
            System.Drawing.PointF pointF = (System.Drawing.PointF)p;
            System.Drawing.Point point = drawingPanel.PointToWindow(pointF);
            System.Drawing.Point location = drawingPanel.PointToScreen(point);
            System.Drawing.PointF pointF2 = (System.Drawing.PointF)p2;
            System.Drawing.Point point2 = drawingPanel.PointToWindow(pointF2);
            System.Drawing.Point point3 = drawingPanel.PointToScreen(point2);
            form.Location = location;
            int height2 = point3.Y - location.Y;
            int width2 = point3.X - location.X;
            // Both corners go through window then screen coordinates; Abs keeps the size positive
            // whichever corner ends up lower or further right on screen.
            System.Drawing.Size size = new System.Drawing.Size(System.Math.Abs(width2), System.Math.Abs(height2));
            form.Size = size;
            int height3 = point3.Y - location.Y;
            int width3 = point3.X - location.X;
            form.SetTextBoxPos(location, System.Math.Abs(width3), System.Math.Abs(height3));
            // The close handler is attached before the modeless Show, so the command stays alive
            // waiting for it.
            form.FormClosed += new FormClosedEventHandler(this.EditPanelClosed);
            form.Show(drawingPanel);
            this.SetOperationMessage(DiffuserListEditAirVolume.SceneFlag.InputValue);
        }

        private void EditPanelClosed(object sender, FormClosedEventArgs e)
        {
            ChartEditDialog ceditdlg = sender as ChartEditDialog;
            if (ceditdlg != null)
            {
                ceditdlg.FormClosed -= new FormClosedEventHandler(this.EditPanelClosed);
                ValleLia.Application.MainForm.Focus();
                if (!ceditdlg.CancelFlag)
                {
                    double val = StringConvert.ToDouble(ceditdlg.String);
                    string newAirVolume = val.ToString();
                    if (this.diffuserIDs != null)
                    {
                        string text = "Calculation.AirVolume";
                        PropertyInfo propInfo = ValleLia.Application.PropertyInfos[text];
                        DbEntities updateEntities = new DbEntities();
                        uint[] diffuserIDs = this.diffuserIDs;
                        for (int i = 0; i < diffuserIDs.Length; i++)
                        {
                            uint id = diffuserIDs[i];
                            DbEntity dbEntity = base.FindEntity(id);
                            // Only diffusers whose Calculation.AirVolume state is Value are
                            // changed; the rest keep their current setting.
                            if (dbEntity != null && dbEntity.GetPropertyState("Calculation.AirVolume") == DbEntity.PropertyState.Value)
                            {
                                dbEntity.SetParameter(propInfo.ParameterName, newAirVolume);
                                updateEntities.Add(dbEntity);
                            }
                        }
                        // Recalculation and flushing run only when at least one diffuser changed.
                        // Volume data is updated before the flush and the simulation panel after
                        // it.
                        if (updateEntities.Count > 0)
                        {
                            base.Calc_UpdateVolumeData(1, updateEntities);
                            base.FlushUpdateEntities();
                            base.Calc_UpdateSimulationPanel(Command.CalcType.Basic);
                        }
                    }
                }
                base.CommandEnd();
            }
        }

        /// <summary>
        /// Sets the status-line prompt: choose the table cell whose air volume to change, or enter
        /// the air volume as a number.
        /// </summary>
        private void SetOperationMessage(DiffuserListEditAirVolume.SceneFlag flag)
        {
            if (flag == DiffuserListEditAirVolume.SceneFlag.SelectCell)
            {
                base.OperationMessage = "風量を変更する表のセルを指定します。";
                return;
            }
            if (flag == DiffuserListEditAirVolume.SceneFlag.InputValue)
            {
                base.OperationMessage = "風量を数値で入力してください。";
            }
        }
    }
}
