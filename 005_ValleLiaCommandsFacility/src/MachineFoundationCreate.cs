/*
 * Drives an interactive command that places a machine-foundation entity in one of four input modes
 * chosen by the ribbon panel's RadioType: 0 takes two opposite corners, 1 takes one placement
 * point with sizes from the panel, 2 takes four points that give two sides, and 3 takes any number
 * of outline points finished with Enter. As the cursor moves, OnMovePoint draws rubber-band guides
 * and calls the mode's Create method to refresh a preview entity held in the entity field.
 * OnSelectChangedPoint calls the same method once enough points are picked, and
 * CheckParametersOfMachineFoundation then commits or cancels it. The entity is created by the
 * first Create call and set back to null after each commit, cancel or mode reset, so the next
 * preview starts a fresh one. Only one-point placement applies rotateMatrix, which the
 * context-form rotation control, the rotate parameter or a picked line can change.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Primitives;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using Angle = ValleLia.Math.Angle;
using Calc = ValleLia.Math.Calc;
using Line = ValleLia.Math.Line;
using Matrix = ValleLia.Math.Matrix;
using Point = ValleLia.Math.Point;
using PointArray = ValleLia.Math.PointArray;
using Polyface = ValleLia.Math.Polyface;
using Rectangle = ValleLia.Math.Rectangle;
using StringConvert = ValleLia.Math.StringConvert;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// Holds the per-run state of the command: the point and angle selectors, the pending entity,
    /// the ribbon panel that supplies sizes, floor and alignment, and the rubber primitive that
    /// shows guides.
    /// </summary>
    public class MachineFoundationCreate : Command
    {
        /// <summary>
        /// Layer key passed both to the layer panel in OnInitialize and to SetLayerInitial when the
        /// command starts.
        /// </summary>
        const string LayerInitialKey = @"機器器具\機械基礎\";


        /// <summary>
        /// Collects clicked points; its Count decides which step of the current mode is active, and
        /// it is cleared after each commit, reset or mode switch.
        /// </summary>
        SelectPoint? selectPoint;
        SelectAngleOnPlane? selectAngleOnPlane;
        /// <summary>
        /// Entity being previewed. It is non-null only between the first Create call and a commit,
        /// cancel or reset, and each Create method reuses it instead of creating another.
        /// </summary>
        ValleLia.Entities.Facility.MachineFoundation? entity;
        MachineFoundationCreatePanel? panel;
        /// <summary>
        /// Rubber primitive that receives the cross marks and dashed guide lines built by
        /// AddRubberPoint and AddRubberLine.
        /// </summary>
        RubberOfPrimitive? rubberItem;
        List<ValleLia.Primitives.Point> rubberPoints;
        List<ValleLia.Primitives.Line> rubberLines;
        int startedRibbonSelectedIndex;
        /// <summary>
        /// Rotation applied about the picked point in one-point mode. It starts as identity and is
        /// replaced by the rotation control, the rotate parameter or a picked line.
        /// </summary>
        Matrix rotateMatrix;
        /// <summary>
        /// Copy of the last hovered point. RotateButtonClickEvent uses it to replay OnMovePoint,
        /// and the rotation control takes its viewport's vector and normal.
        /// </summary>
        SelectedPoint? tempSelectedPoint;
        /// <summary>
        /// Rotation control created each time the context form is shown; it stays null until then.
        /// </summary>
        SpotPartsRotateControlPlane? rotateContext;

        public MachineFoundationCreate()
        {
        }

        /// <summary>
        /// Builds the panels, selectors and rubber before the command starts. The ribbon panel must
        /// exist here because OnStart subscribes to its RadioChanged event and reads its RadioType.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();
            AddLayerPanel(LayerPanelValueType.SingleKeyInitial, LayerInitialKey);
            AddDesignPanel(DesignPanelValueType.NoTypePenWidth, true, true, true, true, false);
            panel = new MachineFoundationCreatePanel();
            panel.FloorHeightSetting = FloorHeightSetting;
            panel.DocumentSettings = Settings;
            AddPanel(panel, 20);
            selectPoint = new SelectPoint();
            // Points are picked on the viewport; OnStart and RadioChanged then switch world-point
            // picking on for one-point mode only.
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.OnViewport;
            selectAngleOnPlane = new SelectAngleOnPlane();
            rubberItem = new RubberOfPrimitive();
            System.Drawing.Color rubberColor = SystemColors.Rubber;
            rubberItem.SetFixColor(rubberColor);
            rubberPoints = new List<ValleLia.Primitives.Point>();
            rubberLines = new List<ValleLia.Primitives.Line>();
            rotateMatrix = ValleLia.Math.Matrix.Identity;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Subscribes to the panel's mode radio, registers the rubber item and makes point picking
        /// the active selector. World-point mode is on only when RadioType is 1.
        /// </summary>
        public override void OnStart()
        {
            SetLayerInitial(LayerInitialKey);
            panel.RadioChanged += RadioChanged;
            AddRubberItem(rubberItem);
            SelectItem = selectPoint;
            int v;
            v = panel.RadioType == 1 ? 1 : 0;
            selectPoint.PointOnWorldMode = v != 0;
            SetOperationMessage();
        }

        public override void OnEnd()
        {
            selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// With no point picked, Enter ends the command. With three or more points in multi-point
        /// mode, Enter commits the outline, unless the layer/floor check returns non-zero, in which
        /// case nothing changes. With one or two points, or with any count in the other modes,
        /// Enter does nothing.
        /// </summary>
        public override void OnEnter()
        {
            if (selectPoint.Count == 0)
            {
                CommandEnd();
                return;
            }
            else if (3 <= selectPoint.Count)
            {
                if (panel.RadioType == 3)
                {
                    if (CheckLayerIDAndFloor(panel.SelectedFloorName) != 0)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    // Passing null builds the outline from the picked points only, with no cursor
                    // point appended.
                    CreateMultiPointMode(null);
                    CheckParametersOfMachineFoundation();
                    rubberItem.Clear();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirrors OnEnter: Enter is enabled only for the two cases that act, an empty selection or
        /// a multi-point outline of at least three points.
        /// </summary>
        public override void OnEnterStatus(Tools.CommandStatus status)
        {
            bool enabled = selectPoint.Count == 0 || (3 <= selectPoint.Count && panel.RadioType == 3);
            status.Enabled = enabled;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Steps back in three tiers. From angle picking, it returns to point picking and drops the
        /// last point. Otherwise, if this command has flushed entities, it calls Undo. With nothing
        /// flushed, it ends the command.
        /// </summary>
        public override void OnBack()
        {
            if (SelectItem == selectAngleOnPlane)
            {
                rubberItem.Clear();
                SelectItem = selectPoint;
                selectPoint.Back();
                // Re-running the point-change handler rebuilds the base point, pitch and preview
                // for the reduced count.
                OnSelectChangedPoint();
                return;
            }
            else if (this.FlushCount > 0)
            {
                Undo();
                // The undone entity must not be reused by the next Create call, so the reference
                // is dropped and the guides are hidden.
                entity = null;
                rubberItem.Visible = false;
            }
            else
            {
                CommandEnd();
            }
        }

        public override void OnBackStatus(Tools.CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A mode change discards picked points, clears the base point and cancels the pending
        /// preview, so no half-built entity survives it.
        /// </summary>
        public override void OnModeChanged()
        {
            SelectItem = selectPoint;
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            SetEntityNullptr();
        }

        /// <summary>
        /// Runs on each cursor move. It stores a copy of the point, sets the tooltip and draws the
        /// four-side guides. It then refreshes the preview for the mode whose finishing click this
        /// move stands for.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // The copy outlives this call, because RotateButtonClickEvent and OnShownContextForm
            // read it later.
            tempSelectedPoint = new SelectedPoint();
            tempSelectedPoint.Copy(tempItem);
            if (tempItem != null && selectPoint != null)
            {
                Point normal = Point.ZVector;
                // The floor-height text appears only when the surface under the cursor has a
                // normal parallel to the Z axis; any other normal gets an empty tooltip.
                if (tempItem.Normal.IsParallel(normal))
                {
                    selectPoint.ToolTipText = panel.GetFloorHeightText();
                }
                else
                {
                    selectPoint.ToolTipText = "";
                }
            }
            else
            {
                selectPoint.ToolTipText = "";
            }
            // Corner and four-side modes reject surfaces whose normal is near 90 degrees from Z,
            // such as a vertical section plane. The guides are cleared and no preview is built.
            if (IsFourSideMode() || IsOpposingCornerMode())
            {
                Point z = Point.ZVector;
                double angleNormal = Point.Angle(tempItem.Normal, z);
                if (Angle.IsNear(angleNormal, 90))
                {
                    rubberItem.Clear();
                    GC.KeepAlive(this);
                    return;
                }
            }
            // Guides are rebuilt from scratch on each move. After one point, a line runs from it
            // to the cursor. After two points, the base side is drawn plus a line from its
            // midpoint to the cursor projected onto the side's perpendicular. After three points,
            // the third point's projection is added too.
            if (IsFourSideMode())
            {
                rubberItem.Clear();
                if (selectPoint.Count == 1)
                {
                    AddRubberPoint(tempItem, selectPoint[0].Point);
                    AddRubberLine(tempItem, selectPoint[0].Point, tempItem.Point);
                }
                if (selectPoint.Count == 2)
                {
                    Point projectPoint = GetProjectPoint(tempItem, tempItem.Point);
                    AddRubberPoint(tempItem, selectPoint[0].Point);
                    AddRubberPoint(tempItem, selectPoint[1].Point);
                    AddRubberPoint(tempItem, projectPoint);
                    AddRubberLine(tempItem, selectPoint[0].Point, selectPoint[1].Point);
                    // Example: picks at (0,0) and (0,1000) give a midpoint of (0,500), where the
                    // guide to the projected cursor starts.
                    Point center = (selectPoint[0].Point + selectPoint[1].Point) / 2.0;
                    AddRubberLine(tempItem, center, projectPoint);
                }
                if (selectPoint.Count == 3)
                {
                    Point projectPoint = GetProjectPoint(tempItem, selectPoint[2].Point);
                    Point thirstProjectPoint = GetProjectPoint(tempItem, tempItem.Point);
                    AddRubberPoint(tempItem, selectPoint[0].Point);
                    AddRubberPoint(tempItem, selectPoint[1].Point);
                    AddRubberPoint(tempItem, projectPoint);
                    AddRubberPoint(tempItem, thirstProjectPoint);
                    AddRubberLine(tempItem, selectPoint[0].Point, selectPoint[1].Point);
                    Point center = (selectPoint[0].Point + selectPoint[1].Point) / 2.0;
                    AddRubberLine(tempItem, center, projectPoint);
                    // Same value as center, so both guide lines start at the middle of the first
                    // side.
                    Point thirstCenter = (selectPoint[0].Point + selectPoint[1].Point) / 2.0;
                    AddRubberLine(tempItem, thirstCenter, thirstProjectPoint);
                }
                // The rubber is tied to the hovered point's layout, so the guides draw there.
                if (0 < selectPoint.Count)
                {
                    rubberItem.LayoutID = tempItem.Layout.ID;
                    rubberItem.Visible = true;
                }
            }
            // The preview is built only on the move that would finish the shape: the second
            // corner, the single placement point, or the fourth side point. In multi-point mode it
            // is built on any move after the first point, with the cursor appended as a trial
            // vertex.
            if (panel.RadioType == 0 && selectPoint.Count == 1)
            {
                CreateOpposingCornerMode(tempItem);
                SetRedrawRubber();
            }
            else if (panel.RadioType == 1 && selectPoint.Count == 0)
            {
                CreateOnePointMode(tempItem);
                SetRedrawRubber();
            }
            else if (panel.RadioType == 2 && selectPoint.Count == 3)
            {
                CreateFourSideMode(tempItem);
                SetRedrawRubber();
            }
            else if (panel.RadioType == 3 && selectPoint.Count >= 1)
            {
                CreateMultiPointMode(tempItem);
                SetRedrawRubber();
            }
        }

        /// <summary>
        /// Rejects a click when the floor chosen on the panel fails the layer check (a non-zero
        /// result), so no point is added.
        /// </summary>
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            if (CheckLayerIDAndFloor(panel.SelectedFloorName) != 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// When point picking is left, the preview is cancelled so it does not linger.
        /// </summary>
        public override void OnLeavePoint()
        {
            SetEntityNullptr();
        }

        /// <summary>
        /// Previews a turn of the first side, so at least two points must be picked. The second
        /// point is moved relative to the first, rotated about Z by the chosen angle and moved
        /// back; then both points and both lines are drawn. Example: (0,0) and (100,0) turned a
        /// quarter turn end at (0,100).
        /// </summary>
        public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
        {
            rubberItem.Clear();
            Line form = new Line(selectPoint[0].Point, selectPoint[1].Point);
            Point v0 = form.Vector;
            double angle = tempItem.Angle;
            Point toEndPoint = selectPoint[1].Point;
            toEndPoint -= selectPoint[0].Point;
            toEndPoint.RotateZ(angle);
            toEndPoint += selectPoint[0].Point;
            AddRubberPoint(selectPoint[0], selectPoint[0].Point);
            AddRubberPoint(selectPoint[0], selectPoint[1].Point);
            AddRubberPoint(selectPoint[0], toEndPoint);
            AddRubberLine(selectPoint[0], selectPoint[0].Point, selectPoint[1].Point);
            AddRubberLine(selectPoint[0], selectPoint[0].Point, toEndPoint);
            ValleLia.Drawing.Layout layout = selectPoint[0].Layout;
            rubberItem.LayoutID = layout.ID;
            rubberItem.Visible = true;
        }

        public override void OnLeaveAngleOnPlane()
        {
            SetEntityNullptr();
        }

        /// <summary>
        /// Picking an angle builds no entity here. It resets the point selection and base point and
        /// returns to point picking.
        /// </summary>
        public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
        {
            rubberItem.Clear();
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            SelectItem = selectPoint;
            SetOperationMessage();
        }

        /// <summary>
        /// Runs after each point is added or removed. In corner and four-side modes it first drops
        /// all points if the newest lies on a surface near 90 degrees from Z. Then, per mode, it
        /// either finishes the entity or sets the base point and angle pitch for the next click.
        /// Finally it refreshes the instructions.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (IsFourSideMode() || IsOpposingCornerMode())
            {
                if (0 < selectPoint.Count)
                {
                    Point z = Point.ZVector;
                    int n = selectPoint.Count - 1;
                    double angleNormal = Point.Angle(selectPoint[n].Normal, z);
                    if (Angle.IsNear(angleNormal, 90))
                    {
                        // Clearing all points, not just the last, restarts the shape from the
                        // first pick.
                        selectPoint.Clear();
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
            if (IsOpposingCornerMode())
            {
                // Two points finish the rectangle: the second pick acts as the moving corner, and
                // the entity is then checked and committed.
                if (selectPoint.Count >= 2)
                {
                    CreateOpposingCornerMode(selectPoint[1]);
                    CheckParametersOfMachineFoundation();
                }
                else if (selectPoint.Count == 1)
                {
                    // With one corner placed, it becomes the base point for the next pick, with
                    // the X,Y angle pitch and length pitch model 0.
                    Point basePoint = selectPoint[0].Point;
                    selectPoint.SetBasePoint(basePoint);
                    string angleString = "X,Y";
                    selectPoint.Panel.AnglePitch = angleString;
                    selectPoint.Panel.LengthPitchModel = 0;
                }
                else
                {
                    // With no point left, the preview is cancelled and the base point is cleared.
                    SetEntityNullptr();
                    selectPoint.SetBasePoint();
                }
            }
            else if (IsOnePointMode())
            {
                // In one-point mode the first click places the foundation and commits it at once.
                if (selectPoint.Count >= 1)
                {
                    CreateOnePointMode(selectPoint[0]);
                    CheckParametersOfMachineFoundation();
                }
                else
                {
                    SetEntityNullptr();
                    selectPoint.SetBasePoint();
                }
            }
            else if (IsFourSideMode())
            {
                // The fourth point finishes the shape. It is passed as the moving point, so its
                // projection, together with the third point's, sets the width.
                if (selectPoint.Count >= 4)
                {
                    CreateFourSideMode(selectPoint[3]);
                    CheckParametersOfMachineFoundation();
                    rubberItem.Clear();
                }
                else if (selectPoint.Count == 1)
                {
                    // After the first point, the next pick uses it as base with a 45 pitch. After
                    // the second or third point, the else branch below cancels the preview and
                    // clears the base point.
                    Point basePoint = selectPoint[0].Point;
                    selectPoint.SetBasePoint(basePoint);
                    string angleString = "45";
                    selectPoint.Panel.AnglePitch = angleString;
                    selectPoint.Panel.LengthPitchModel = 0;
                }
                else
                {
                    SetEntityNullptr();
                    selectPoint.SetBasePoint();
                }
            }
            else if (IsMultiPointMode())
            {
                // Each click rebuilds the preview from the picked points alone and moves the base
                // point to the newest one. The outline is committed only by Enter.
                if (selectPoint.Count >= 1)
                {
                    CreateMultiPointMode(null);
                    int n = selectPoint.Count - 1;
                    Point basePoint = selectPoint[n].Point;
                    selectPoint.SetBasePoint(basePoint);
                    // The 15 pitch is set once, right after the first point.
                    if (selectPoint.Count == 1)
                    {
                        string angleString = "15";
                        selectPoint.Panel.AnglePitch = angleString;
                        selectPoint.Panel.LengthPitchModel = 0;
                    }
                }
                else
                {
                    SetEntityNullptr();
                    selectPoint.SetBasePoint();
                }
            }
            SetOperationMessage();
        }

        /// <summary>
        /// Builds the context panel from the size panel, which is bound to the ribbon panel, and a
        /// fresh rotation control. The local panel shadows the field, so this.panel refers to the
        /// ribbon panel.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            ContextPanel panel = new ContextPanel();
            MachineFoundationCreateContextPanel contextPanel = new MachineFoundationCreateContextPanel(this.panel);
            panel.AddControl(contextPanel);
            rotateContext = new SpotPartsRotateControlPlane();
            // When a point has been hovered, the control starts from that viewport's vector and
            // normal and the current rotateMatrix; otherwise it keeps its own starting state.
            if (tempSelectedPoint != null)
            {
                Point normal = tempSelectedPoint.Viewport.Normal;
                Point vector = tempSelectedPoint.Viewport.Vector;
                rotateContext.SetMatrix(vector, normal, rotateMatrix);
            }
            rotateContext.ButtonClickEvent += RotateButtonClickEvent;
            rotateContext.ButtonRotateByLineClickEvent += ContextRotateByLineClick;
            // Rotation is enabled only in one-point mode, the only mode whose Create method
            // applies rotateMatrix.
            if (this.panel.RadioType != 1)
            {
                rotateContext.Enabled = false;
            }
            panel.AddControl(rotateContext);
            contextForm.Panel = panel;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Each parameter first switches to one-point mode, then sets one panel value by its id.
        /// Empty values are skipped for every id except rotate. Example: id w with value 1200 sets
        /// the panel width to 1200. An unknown id changes only the mode.
        /// </summary>
        public override void OnSetParameter(string paramID, string value)
        {
            panel.RadioType = 1;
            if (paramID == "layer")
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    // A layer value goes through SetLayerInConsiderationOfKubun rather than
                    // straight onto the panel.
                    SetLayerInConsiderationOfKubun(value);
                }
            }
            else if (paramID == "height")
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    panel.IntervalFromBottom = StringConvert.ToDouble(value);
                }
            }
            else if (paramID == "floor")
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    panel.SelectedFloorName = value;
                }
            }
            else if (paramID == "w")
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    panel.Width = StringConvert.ToDouble(value);
                }
            }
            else if (paramID == "h")
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    panel.Height = StringConvert.ToDouble(value);
                }
            }
            else if (paramID == "d")
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    panel.Thickness = StringConvert.ToDouble(value);
                }
            }
            else if (paramID == "rotate")
            {
                Matrix identity = Matrix.Identity;
                // The rotate value is rounded to two decimals and replaces the current rotation
                // rather than adding to it.
                Matrix m = Matrix.RotationZ(Calc.Round(StringConvert.ToDouble(value), 2));
                rotateMatrix = m;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Aligns the foundation to a picked line. The pick is ignored unless the viewport's
        /// base-plane normal passes IsNearXY, and also when the computed angle is exactly zero.
        /// Otherwise the rotation control's matrix is multiplied by a Z rotation of that angle and
        /// applied through the rotate button handler, which refreshes the preview.
        /// </summary>
        public override void OnSpuitedLine(string key, SelectedLine item)
        {
            Point n = item.Viewport.BasePlaneNormal;
            if (!n.IsNearXY())
            {
                GC.KeepAlive(this);
                return;
            }
            Line temp = item.Line;
            // The angle is measured between the current preview entity and the picked line in that
            // line's viewport.
            double rotateAngle = GetRotateAngleWithEntityToLine(entity, temp, item.Viewport);
            if (rotateAngle == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            Matrix m = Matrix.RotationZ(rotateAngle);
            rotateContext.MultipleMatrix(m);
            RotateButtonClickEvent(this, null);
        }

        public override void OnCancelSpuitLine(string key)
        {
            // 何もしない
        }

        /// <summary>
        /// Sets the instruction text from the mode and the number of picked points. Four-side mode
        /// has one text per step up to the third point, corner mode has texts for zero and one
        /// point, and the other two modes have one text each. Counts with no matching branch keep
        /// the previous text.
        /// </summary>
        public void SetOperationMessage()
        {
            string entityName = "機械基礎";
            string nagaiMessage = "機械基礎の横幅";
            string tateMessage = "機械基礎の縦幅";
            if (IsFourSideMode())
            {
                if (selectPoint.Count == 0)
                {
                    // The text notes that a section view cannot be used, matching the normal
                    // checks in OnMovePoint and OnSelectChangedPoint.
                    OperationMessage = $"{entityName}の四辺になる位置を４ヶ所､指定します。１点目は{entityName}を描き出す位置を指定します。(断面ビューからの指定はできません)";
                }
                else if (selectPoint.Count == 1)
                {
                    OperationMessage = $"２点目は､{nagaiMessage}を指定します";
                }
                else if (selectPoint.Count == 2)
                {
                    OperationMessage = $"３点目は､{tateMessage}を指定します";
                }
                else if (selectPoint.Count == 3)
                {
                    // The last-step text also allows the two sizes to be given in the other order.
                    OperationMessage = $"４点目で､{tateMessage}を決定します。(この描き方は１､２点目で{tateMessage}を､３､４点目で{nagaiMessage}を指定してもかまいません)";
                }
            }
            else if (IsOpposingCornerMode())
            {
                if (selectPoint.Count == 0)
                {
                    OperationMessage = $"{entityName}の対角点になる位置を２ヶ所､指定します。平面から見た矩形の頂点を指定します。(断面ビューからの指定はできません)";
                }
                else if (selectPoint.Count == 1)
                {
                    OperationMessage = $"対角にあたる､もう一方の頂点を指定します";
                }
            }
            else if (IsOnePointMode())
            {
                OperationMessage = $"{entityName}を配置する位置を指定します。リボンの[基準位置]で指定した位置が基準になります";
            }
            else if (IsMultiPointMode())
            {
                OperationMessage = $"{entityName}の端点になる位置を指定します。";
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// These four tests map RadioType values 0 to 3 onto the input methods; the rest of the
        /// class uses them or the same raw numbers.
        /// </summary>
        public bool IsOpposingCornerMode()
        {
            return panel.RadioType == 0;
        }

        public bool IsOnePointMode()
        {
            return panel.RadioType == 1;
        }

        public bool IsFourSideMode()
        {
            return panel.RadioType == 2;
        }

        public bool IsMultiPointMode()
        {
            return panel.RadioType == 3;
        }

        /// <summary>
        /// Switching modes throws away all input in progress: points, base point, guides and
        /// preview. It then updates the instructions, world-point picking and whether the rotation
        /// control is usable.
        /// </summary>
        void RadioChanged(object sender, EventArgs e)
        {
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            SelectItem = selectPoint;
            rubberItem.Clear();
            SetEntityNullptr();
            SetOperationMessage();
            int v;
            v = panel.RadioType == 1 ? 1 : 0;
            selectPoint.PointOnWorldMode = v != 0;
            if (rotateContext != null)
            {
                if (panel.RadioType == 1)
                {
                    rotateContext.Enabled = true;
                }
                else
                {
                    rotateContext.Enabled = false;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies layer and pen settings onto the pending entity, so it must not be null. The layer
        /// comes from GetLayerIDAndFloorCheck for the panel's floor, and each Create method calls
        /// this after the entity exists.
        /// </summary>
        void SetEntityCommon()
        {
            entity.LayerID = GetLayerIDAndFloorCheck(panel.SelectedFloorName);
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Paint = DesignPanel.Paint;
        }

        /// <summary>
        /// Builds a rectangle aligned to the frame of the moving point's vector and normal. Both
        /// corners are passed through m, and the rounded absolute X and Y differences there give
        /// the width and height. Example: mapped corners (0,0) and (1200,-800) give width 1200 and
        /// height 800.
        /// </summary>
        void CreateOpposingCornerMode(SelectedPoint movePoint)
        {
            SelectedPoint sp0 = selectPoint[0];
            Point movePointNormal = movePoint.Vector;
            Point normal = movePoint.Normal;
            Point unitVector = Point.Cross(movePointNormal, normal);
            if (entity == null)
            {
                entity = (ValleLia.Entities.Facility.MachineFoundation)CreateEntity(typeof(ValleLia.Entities.Facility.MachineFoundation));
            }
            Matrix m = Matrix.ToPlane(normal, movePointNormal);
            Matrix mot = Matrix.FromPlane(normal, movePointNormal);
            Point pt0 = sp0.Point * m;
            Point pt1 = movePoint.Point * m;
            // Giving both mapped points the same Z keeps any height difference out of them; only X
            // and Y are used below.
            pt0.Z = pt1.Z;
            entity.PartsID = Tools.PartsID.GetMachineFoundationPartsID();
            SetEntityCommon();
            entity.Vector = movePointNormal;
            entity.Normal = normal;
            entity.NormalOfUpper = normal;
            entity.Thickness = panel.Thickness;
            // The base point is the midpoint of the two picks, so the rectangle is centred between
            // them.
            Point bp = (sp0.Point + movePoint.Point) * 0.5;
            entity.BasePoint = bp;
            entity.IntervalFromBottom = panel.IntervalFromBottom;
            entity.BaseFloorName = panel.SelectedFloorName;
            // The alignment info repeats the base point and orientation, with unit scale and no X
            // mirroring; the other Create methods fill it the same way.
            var pa = new Databases.PartsAlignmentInfo();
            Point pt = entity.BasePoint;
            pa.Point = pt;
            pa.Scale = 1.0;
            pa.ReverseX = false;
            pa.Vector = movePointNormal;
            pa.Normal = normal;
            entity.PartsAlignmentInfo = pa;
            var rect = new Rectangle();
            rect.Center = entity.BasePoint;
            rect.Vector = entity.Vector;
            rect.Normal = entity.Normal;
            rect.Width = Calc.Round(System.Math.Abs(pt0.X - pt1.X));
            rect.Height = Calc.Round(System.Math.Abs(pt0.Y - pt1.Y));
            var pts = new PointArray();
            // The rectangle's four corners, in get_Edge order 0 to 3, become the entity outline.
            for (int i = 0; i < 4; i++)
            {
                var pe = rect.get_Edge(i);
                pts.Add(pe);
            }
            entity.SetPoints(pts);

            // The size text from FormatedSize is stored as the 型番 property, and 備考 is set to
            // empty.
            var sizeValue = entity.FormatedSize;
            string sizeName = "型番";
            string comment = "";
            entity.SetPropertyValue(sizeName, sizeValue, comment, Databases.PartsDataTypes.NormalText);

            entity.SetPropertyValue("備考", "", true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Places a panel-sized rectangle relative to the picked point. The base point starts at
        /// the pick and is shifted by half the entity's Width along Vector and half its HeightSize
        /// along YVector, depending on the panel's Position. Example: Width 1000 and HeightSize 600
        /// with Left shift it 500 along Vector; with RightBottom, 500 against Vector and 300
        /// against YVector.
        /// </summary>
        void CreateOnePointMode(SelectedPoint movePoint)
        {
            if (entity == null)
            {
                entity = (ValleLia.Entities.Facility.MachineFoundation)CreateEntity(typeof(ValleLia.Entities.Facility.MachineFoundation));
            }
            entity.PartsID = Tools.PartsID.GetMachineFoundationPartsID();
            SetEntityCommon();
            entity.Vector = movePoint.Vector;
            entity.Normal = movePoint.Normal;
            entity.NormalOfUpper = movePoint.Normal;
            entity.Thickness = panel.Thickness;
            entity.BasePoint = movePoint.Point;
            if (panel.Position == Alignment.RightTop)
            {
                Point pt = -entity.Vector * entity.Width * 0.5 + entity.YVector * entity.HeightSize * 0.5;
                Point pt2 = entity.BasePoint + pt;
                entity.BasePoint = pt2;
            }
            else if (panel.Position == Alignment.LeftTop)
            {
                Point pt = entity.Vector * entity.Width * 0.5 + entity.YVector * entity.HeightSize * 0.5;
                Point pt2 = entity.BasePoint + pt;
                entity.BasePoint = pt2;
            }
            else if (panel.Position == Alignment.LeftBottom)
            {
                Point pt = entity.Vector * entity.Width * 0.5 - entity.YVector * entity.HeightSize * 0.5;
                Point pt2 = entity.BasePoint + pt;
                entity.BasePoint = pt2;
            }
            else if (panel.Position == Alignment.RightBottom)
            {
                Point pt = -entity.Vector * entity.Width * 0.5 - entity.YVector * entity.HeightSize * 0.5;
                Point pt2 = entity.BasePoint + pt;
                entity.BasePoint = pt2;
            }
            else if (panel.Position == Alignment.Top)
            {
                Point pt = entity.YVector * entity.HeightSize * 0.5;
                Point pt2 = entity.BasePoint + pt;
                entity.BasePoint = pt2;
            }
            else if (panel.Position == Alignment.Bottom)
            {
                Point pt = -entity.YVector * entity.HeightSize * 0.5;
                Point pt2 = entity.BasePoint + pt;
                entity.BasePoint = pt2;
            }
            else if (panel.Position == Alignment.Left)
            {
                Point pt = entity.Vector * entity.Width * 0.5;
                Point pt2 = entity.BasePoint + pt;
                entity.BasePoint = pt2;
            }
            else if (panel.Position == Alignment.Right)
            {
                Point pt = -entity.Vector * entity.Width * 0.5;
                Point pt2 = entity.BasePoint + pt;
                entity.BasePoint = pt2;
            }
            // Positions not listed above leave the base point at the pick.
            entity.IntervalFromBottom = panel.IntervalFromBottom;
            entity.BaseFloorName = panel.SelectedFloorName;
            var pa = new Databases.PartsAlignmentInfo();
            Point pt3 = entity.BasePoint;
            pa.Point = pt3;
            pa.Scale = 1.0;
            pa.ReverseX = false;
            ref Point r = ref pa.Vector;
            r = movePoint.Vector;
            ref Point r2 = ref pa.Normal;
            r2 = movePoint.Normal;
            entity.PartsAlignmentInfo = pa;
            var rect = new Rectangle();
            rect.Center = entity.BasePoint;
            rect.Vector = entity.Vector;
            rect.Normal = entity.Normal;
            // Unlike the other modes, the size comes from the panel's Width and Height, rounded
            // with Calc.Round.
            rect.Width = Calc.Round(panel.Width);
            rect.Height = Calc.Round(panel.Height);
            var pts = new PointArray();
            for (int i = 0; i < 4; i++)
            {
                var pe = rect.get_Edge(i);
                pts.Add(pe);
            }
            entity.SetPoints(pts);
            string sizeName = "型番";
            string comment = "";
            var sizeValue = entity.FormatedSize;
            entity.SetPropertyValue(sizeName, sizeValue, comment, Databases.PartsDataTypes.NormalText);
            entity.SetPropertyValue("備考", "", true);
            // Rotation is applied last and about the picked point, so that point stays fixed while
            // the outline turns by rotateMatrix.
            var rmArg = new RotateArg();
            ref Point pt4 = ref rmArg.BasePoint;
            pt4 = movePoint.Point;
            ref Matrix rm1 = ref rmArg.RotateMatrix;
            rm1 = rotateMatrix;
            entity.Rotate(rmArg);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the rectangle from four picks. The first two picks define one side and its length
        /// becomes the height. The third pick and the moving point are projected across that side,
        /// and the distance between the projections becomes the width. The base point is centred
        /// between the projections.
        /// </summary>
        void CreateFourSideMode(SelectedPoint movePoint)
        {
            SelectedPoint sp0 = selectPoint[0];
            SelectedPoint sp1 = selectPoint[1];
            SelectedPoint sp2 = selectPoint[2];
            Point sp0sp1 = sp0.Point - sp1.Point;
            Point meew = sp0sp1.UnitVector();
            Point mmNormal = movePoint.Normal;
            // unitVector is perpendicular both to the first side and to the normal. It becomes the
            // entity's Vector, so width runs across the first side and height along it.
            Point unitVector = Point.Cross(meew, mmNormal);
            if (entity == null)
            {
                entity = (ValleLia.Entities.Facility.MachineFoundation)CreateEntity(typeof(ValleLia.Entities.Facility.MachineFoundation));
            }
            entity.PartsID = Tools.PartsID.GetMachineFoundationPartsID();
            SetEntityCommon();
            entity.Vector = unitVector;
            entity.Normal = mmNormal;
            entity.NormalOfUpper = mmNormal;
            entity.Thickness = panel.Thickness;
            var resultLine = new Line();
            Point sdc = (sp0.Point + sp1.Point) / 2.0;
            resultLine.S = sdc;
            Point ee = unitVector * 1.0;
            Point se = resultLine.S + ee;
            resultLine.E = se;
            // Projects both points onto the line through the side's midpoint along unitVector.
            // Example: side (0,0)-(0,1000), third point (300,200) and moving point (-500,900)
            // project to (300,500) and (-500,500). That gives width 800, height 1000 and base
            // (-100,500).
            Point t0 = resultLine.Project(sp2.Point);
            Point t1 = resultLine.Project(movePoint.Point);

            Point resultPoint = (t0 + t1) / 2.0;
            entity.BasePoint = resultPoint;
            entity.IntervalFromBottom = panel.IntervalFromBottom;
            entity.BaseFloorName = panel.SelectedFloorName;

            var pa = new Databases.PartsAlignmentInfo();
            Point resultPoint2 = entity.BasePoint;
            pa.Point = resultPoint2;
            pa.Scale = 1.0;
            pa.ReverseX = false;
            pa.Vector = unitVector;
            pa.Normal = mmNormal;
            entity.PartsAlignmentInfo = pa;
            var rect = new Rectangle();
            var resultPoint3 = entity.BasePoint;
            rect.Center = resultPoint3;
            var resultPoint2_2 = entity.Vector;
            rect.Vector = resultPoint2_2;
            var normal = entity.Normal;
            rect.Normal = normal;
            rect.Width = Calc.Round(t0.Distance(t1));
            rect.Height = Calc.Round(sp0.Point.Distance(sp1.Point));
            var pts = new PointArray();
            for (int i = 0; i < 4; i++)
            {
                var pe = rect.get_Edge(i);
                pts.Add(pe);
            }
            entity.SetPoints(pts);

            var sizeValue = entity.FormatedSize;
            string sizeName = "型番";
            string comment = "";
            entity.SetPropertyValue(sizeName, sizeValue, comment, Databases.PartsDataTypes.NormalText);

            entity.SetPropertyValue("備考", "", true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a free outline and needs at least one picked point. The picked points, plus the
        /// cursor point when one is given, become the outline in pick order. The orientation comes
        /// from the first pick, and the base point is the centre of the range rectangle that the
        /// Polyface reports for those points.
        /// </summary>
        void CreateMultiPointMode(SelectedPoint movePoint)
        {
            SelectedPoint sp0 = selectPoint[0];
            Point mmNormal = sp0.Normal;
            Point mmVector = sp0.Vector;
            Point cp;
            var pts = new PointArray();
            for (int i = 0; i < selectPoint.Count; i++)
            {
                var p = selectPoint[i].Point;
                pts.Add(p);
            }
            if (movePoint != null)
            {
                pts.Add(movePoint.Point);
            }
            for (int i = 0; i < pts.Count; i++)
            {
                var pe = pts[i];
                pe.Round();
            }
            var pl = new Polyface();
            cp = pts.CenterPoint;
            pl.Point = cp;
            pl.Vector = mmVector;
            pl.Normal = mmNormal;
            pl.SetPoints(pts);
            // The Polyface is used only to get this range; its own Point comes from CenterPoint,
            // but the entity's base point uses the range centre.
            Rectangle prect = pl.GetRange();
            if (entity == null)
            {
                entity = (ValleLia.Entities.Facility.MachineFoundation)CreateEntity(typeof(ValleLia.Entities.Facility.MachineFoundation));
            }
            entity.PartsID = Tools.PartsID.GetMachineFoundationPartsID();
            SetEntityCommon();
            entity.Vector = mmVector;
            entity.Normal = mmNormal;
            entity.NormalOfUpper = mmNormal;
            entity.Thickness = panel.Thickness;
            entity.BasePoint = prect.Center;
            entity.IntervalFromBottom = panel.IntervalFromBottom;
            entity.BaseFloorName = panel.SelectedFloorName;

            var pa = new Databases.PartsAlignmentInfo();
            Point basePoint = entity.BasePoint;
            pa.Point = basePoint;
            pa.Scale = 1.0;
            pa.ReverseX = false;
            pa.Vector = mmVector;
            pa.Normal = mmNormal;
            entity.PartsAlignmentInfo = pa;
            entity.SetPoints(pts);

            var sizeValue = entity.FormatedSize;
            string sizeName = "型番";
            string comment = "";
            entity.SetPropertyValue(sizeName, sizeValue, comment, Databases.PartsDataTypes.NormalText);
            entity.SetPropertyValue("備考", "", true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Repeats CreateFourSideMode's construction for the guides and needs two picked points. It
        /// projects point onto the line through the midpoint of the first two picks, perpendicular
        /// to them and to movePoint's normal.
        /// </summary>
        Point GetProjectPoint(SelectedPoint movePoint, Point point)
        {
            SelectedPoint sp0 = selectPoint[0];
            SelectedPoint sp1 = selectPoint[1];
            Point sp0sp1 = sp0.Point - sp1.Point;
            Point meew = sp0sp1.UnitVector();
            Point mmNormal = movePoint.Normal;
            Point unitVector = Point.Cross(meew, mmNormal);
            var resultLine = new Line();
            Point sdc = (sp0.Point + sp1.Point) / 2.0;
            resultLine.S = sdc;
            Point ee = unitVector * 1.0;
            Point se = resultLine.S + ee;
            resultLine.E = se;
            var projectPoint = resultLine.Project(point);
            GC.KeepAlive(this);
            return projectPoint;
        }

        /// <summary>
        /// Adds a cross mark. With a viewport, the model point is converted to paper coordinates by
        /// PointToPaper; otherwise the location is taken from sp.Point.
        /// </summary>
        void AddRubberPoint(SelectedPoint sp, Point p)
        {
            var point = new ValleLia.Primitives.Point();
            point.PenColor = 7;
            point.PenPattern = 1;
            point.PenWidth = 1;
            point.Type = ValleLia.Drawing.PointMark.Type.Cross;
            ValleLia.Drawing.Viewport viewport = sp.Viewport;
            if (viewport != null)
            {
                var np = viewport.PointToPaper(p);
                point.Location = np;
            }
            else
            {
                ref Point r = ref point.Location;
                r = sp.Point;
            }
            rubberItem.Add(point);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds a guide line with pen pattern 2, where the marks use 1. The endpoints are converted
        /// to paper coordinates when the point has a viewport and are used as given otherwise.
        /// </summary>
        void AddRubberLine(SelectedPoint sp, Point p1, Point p2)
        {
            var line = new ValleLia.Primitives.Line();
            line.PenColor = 7;
            line.PenPattern = 2;
            line.PenWidth = 1;
            ValleLia.Drawing.Viewport viewport = sp.Viewport;
            if (viewport != null)
            {
                var sp1 = viewport.PointToPaper(p1);
                line.Shape.S = sp1;
                var sp2 = sp.Viewport.PointToPaper(p2);
                line.Shape.E = sp2;
            }
            else
            {
                line.Shape.S = p1;
                line.Shape.E = p2;
            }
            rubberItem.Add(line);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Commits or rejects the pending entity, which must not be null. An outline whose sides
        /// cross is rejected with a message; otherwise CheckParameters runs, and a true result
        /// flushes the entity. Any collected message is shown as an error and pending updates are
        /// cancelled. In every case the entity reference and picked points are then reset.
        /// </summary>
        void CheckParametersOfMachineFoundation()
        {
            var temp = new StringCollection();
            if (entity.IsCrossArea())
            {
                temp.Add("他の辺と交差した機械基礎を作成することはできません。");
            }
            else if (entity.CheckParameters(temp))
            {
                FlushUpdateEntities();
            }
            if (temp.Count > 0)
            {
                ValleLia.Application.Message.Error(temp);
                CancelUpdateEntities();
            }
            SetRedrawRubber();
            entity = null;
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cancels pending updates only when a preview exists, so calling it again with no entity
        /// does nothing.
        /// </summary>
        void SetEntityNullptr()
        {
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                SetRedrawRubber();
            }
        }

        /// <summary>
        /// Copies the rotation control's matrix into rotateMatrix and replays the last hovered
        /// point, so the preview shows the new rotation at once. It does nothing before the context
        /// form has created the control.
        /// </summary>
        void RotateButtonClickEvent(object sender, EventArgs e)
        {
            if (rotateContext != null)
            {
                Matrix r = rotateContext.PlaneMatrix;
                rotateMatrix = r;
                SelectedPoint tempItem = tempSelectedPoint;
                if (tempItem != null)
                {
                    OnMovePoint(tempItem);
                    return;
                }
            }
        }

        /// <summary>
        /// Starts a line pick under this key; the chosen line comes back through OnSpuitedLine,
        /// where the rotation is applied.
        /// </summary>
        void ContextRotateByLineClick(object sender, EventArgs e)
        {
            StartSpuitLine("Command.MachineFoundationCreate.SpuitLine");
        }
    }
}
