/*
 * Interactive creation of several cylinder-like solids (swell, penne, elliptic, bend, various and
 * half cylinders) inside a multi-point drawing command. Each shape has start, move and select
 * handlers. Start handlers set the prompt and the point-picking mode. Move handlers rebuild a
 * preview entity from the cursor point. Select handlers rebuild it from the committed clicks once
 * enough points exist, then validate it with CheckParameters and either flush or cancel the
 * pending update. The handlers share the `entity` preview, the `selectPoint` list, the
 * shape-specific `panel`, `dialog.RotateMatrix` and the pen settings in DesignPanel; clearing
 * `entity` after a commit makes the next move start a new object.
 */
using System;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using Matrix = ValleLia.Math.Matrix;
using CylinderVarious = ValleLia.Entities.General.CylinderVarious;
using CylinderBend = ValleLia.Entities.General.CylinderBend;
using CylinderPenne = ValleLia.Entities.General.CylinderPenne;
using CylinderSwell = ValleLia.Entities.General.CylinderSwell;
using EllipticCylinder = ValleLia.Entities.General.EllipticCylinder;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
    public partial class Figure3DCreate : MultiPointsCommand
    {
        #region 円柱拡張
        /// <summary>
        /// Select 握り - 円柱拡張の作図
        /// </summary>
        public void OnSelectChangedPointCylinderSwell()
        {
            // One click is enough to commit this shape because its size comes from the panel, not
            // from further picks; a count of zero with a live preview falls to the else branch,
            // which discards it.
            if (selectPoint.Count >= 1)
            {
                // Rebuilding from the clicked point, not the last move position, makes the
                // committed solid sit exactly where the user clicked.
                CreateCylinderSwell(selectPoint[0]);

                var messageCollection = new System.Collections.Specialized.StringCollection();
                // CheckParameters fills messageCollection with the reasons a parameter set is
                // rejected; on true the pending entity is kept by FlushUpdateEntities, on false
                // the reasons are shown and the pending change is dropped.
                if (entity.CheckParameters(messageCollection)) FlushUpdateEntities();
                else
                {
                    Message.Error(messageCollection);
                    CancelUpdateEntities();
                }

                Invalidate();
                // Nulling entity after commit or cancel forces the next move to allocate a fresh
                // object through CreateEntity instead of editing the one just stored.
                entity = null;
                selectPoint.Clear();
            }
            else if(!(entity is null))
            {
                // The selection can empty while a preview still exists; cancelling here removes
                // the leftover preview from the pending updates.
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary> Move - 円柱拡張の作成 </summary>
        public void CreateCylinderSwell(SelectedPoint p1)
        {
            // The `as` cast gives null both on the first call and when entity holds another shape
            // type, so a CylinderSwell is created once and then reused by every following move.
            var cylinder = entity as CylinderSwell;
            // Requires panel to be a CylinderSwellCreatePanel while this shape is active; the
            // as-cast yields null otherwise and the property reads below would fail.
            var cylinderPage = panel as CylinderSwellCreatePanel;

            if (cylinder is null) cylinder = (CylinderSwell)CreateEntity(typeof(CylinderSwell));
            // SetCommonMode runs first so BaseFloor is already set when the layer is resolved
            // further down.
            cylinder.SetCommonMode(p1.Layout, p1.Viewport, DesignPanel.ModelMode, p1.BaseFloor);
            cylinder.PenColor = DesignPanel.Color;
            cylinder.PenWidth = DesignPanel.Width;
            cylinder.PenPattern = DesignPanel.Pattern;
            cylinder.Paint = DesignPanel.Paint;

            cylinder.Normal = p1.Normal;
            cylinder.Vector = p1.Vector;
            cylinder.ArrangeBaseID = cylinderPage.ArrBasePosition;
            cylinder.RadiusOfUpper = cylinderPage.RadiusOfUpper;
            cylinder.RadiusOfLower = cylinderPage.RadiusOfLower;
            cylinder.Depth = cylinderPage.Depth;
            // BasePoint is assigned before Rotate, and the rotation pivots on the same point, so
            // the picked point stays fixed while the dialog rotation turns the solid around it.
            cylinder.BasePoint = p1.Point;

            var rotateArg = new RotateArg
            {
                BasePoint = p1.Point,
                RotateMatrix = dialog.RotateMatrix
            };
            cylinder.Rotate(rotateArg);

            // The layer is looked up from the BaseFloor that SetCommonMode stored, not from the
            // panel.
            cylinder.LayerID = GetLayerIDAndFloorCheck(cylinder.BaseFloor);

            var viewport = p1.Viewport;
            // Height correction applies only when there is a viewport, it enables point height
            // revision, and the point carries a non-empty floor name; then the picked Z becomes
            // HeightFromZero.
            if (!(viewport is null) && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
                cylinder.HeightFromZero = p1.Point.Z;

            // Storing the object back into entity is what lets the next move or the select handler
            // reuse it.
            entity = cylinder;
        }
        #endregion
        #region ペン先円柱
        /// <summary>
        /// ペン先円柱の始動時
        /// </summary>
        public void OnStartCylinderPenne()
        {
            OperationMessage = "ペン先円柱を配置する位置を指定します";
            // World-mode picking is also switched on for bend and various cylinders, and for the
            // angle-based modes of the elliptic and half cylinders.
            selectPoint.PointOnWorldMode = true;
        }

        /// <summary>
        /// ペン先円柱のMove - 作図
        /// </summary>
        public void OnMovePointCylinderPenne(SelectedPoint tempItem)
        {
            // Every mouse move rebuilds the same preview object from the cursor point and then
            // repaints.
            CreateCylinderPenne(tempItem);
            Invalidate();
        }

        /// <summary>
        /// ペン先円柱 Select - 作図
        /// </summary>
        public void OnSelectChangedPointCylinderPenne()
        {
            // Same single-click commit flow as the swell cylinder: rebuild from the click,
            // validate, flush or cancel, then reset entity and selection.
            if (selectPoint.Count >= 1)
            {
                CreateCylinderPenne(selectPoint[0]);

                var messageCollection = new System.Collections.Specialized.StringCollection();
                if (entity.CheckParameters(messageCollection)) FlushUpdateEntities();
                else
                {
                    Message.Error(messageCollection);
                    CancelUpdateEntities();
                }

                Invalidate();
                entity = null;
                selectPoint.Clear();
            }
            else if(!(entity is null))
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary> Move - 円柱ペン先の作成 </summary>
        public void CreateCylinderPenne(SelectedPoint p1)
        {
            // Reuses an existing CylinderPenne preview or creates one; panel must be a
            // CylinderPenneCreatePanel.
            var cylinder = entity as CylinderPenne;
            var cylinderPage = panel as CylinderPenneCreatePanel;

            if (cylinder is null) cylinder = (CylinderPenne)CreateEntity(typeof(CylinderPenne));
            cylinder.SetCommonMode(p1.Layout, p1.Viewport, DesignPanel.ModelMode, p1.BaseFloor);
            cylinder.ArrangeBaseID = cylinderPage.ArrBasePosition;
            cylinder.PenColor = DesignPanel.Color;
            cylinder.PenWidth = DesignPanel.Width;
            cylinder.PenPattern = DesignPanel.Pattern;
            cylinder.Paint = DesignPanel.Paint;
            cylinder.Radius = cylinderPage.Radius;
            // The panel's Height value feeds the entity's Depth.
            cylinder.Depth = cylinderPage.Height;
            cylinder.AngleOfUpper = cylinderPage.AngleOfUpper;
            cylinder.AngleOfLower = cylinderPage.AngleOfLower;

            cylinder.Normal = p1.Normal;
            cylinder.Vector = p1.Vector;
            // Base point is set before the rotation below, which pivots on the same point.
            cylinder.BasePoint = p1.Point;

            var rotateArg = new RotateArg
            {
                BasePoint = p1.Point,
                RotateMatrix = dialog.RotateMatrix
            };
            cylinder.Rotate(rotateArg);

            cylinder.LayerID = GetLayerIDAndFloorCheck(cylinder.BaseFloor);

            var viewport = p1.Viewport;
            if (!(viewport is null) && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
                cylinder.HeightFromZero = p1.Point.Z;

            // Kept for reuse by the next move or commit.
            entity = cylinder;
        }
        #endregion

        #region 楕円柱
        /// <summary>
        /// 楕円柱の始動の時 - 初回の入力操作
        /// </summary>
        public void OnStartEllipticCylinder()
        {
            var createPanel = panel as EllipticCylinderCreatePanel;

            SetOperationMessageEllipticCylinder();

            // Only RadioType 1, where a single center is picked and the size comes from the panel,
            // picks in world mode.
            selectPoint.PointOnWorldMode = createPanel.RadioType == 1;
            // Modes 0 and 1 get an angle pitch of "15"; the rectangle-corner modes 2 and 3 get
            // "X,Y".
            if (createPanel.RadioType != 2 && createPanel.RadioType != 3) // center and dirPoint / XY / 3点(方向)
                selectPoint.Panel.AnglePitch = "15";
            else // 矩形作成の2点
                selectPoint.Panel.AnglePitch = "X,Y";

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 楕円柱のMove - 作図
        /// </summary>
        public void OnMovePointEllipticCylinder(SelectedPoint tempItem)
        {
            var createPanel = panel as EllipticCylinderCreatePanel;
            // The preview is built only at the point counts where the current mode still expects
            // another pick.
            switch (createPanel.RadioType)
            {
                // Mode 0 previews after the center (count 1) and after the horizontal-radius point
                // (count 2); count 3 is handled by the select handler.
                case 0: // 中心を指定して半径1、 中心から半径 2
                    if (0 < selectPoint.Count && selectPoint.Count < 3)
                        CreateEllipticCylinderThreePoint(tempItem);
                    break;
                case 1: // 角度 と半径
                    // Mode 1 previews only before the single click; after it the select handler
                    // commits at once.
                    if (selectPoint.Count == 0)
                    {
                        CreateEllipticCylinderOnePoint(tempItem);
                    }

                    break;
                case 2: // 矩形作成の順序で指定　 外側の矩形
                case 3: // 矩形作成の順序で指定　 内側の矩形
                    // Modes 2 and 3 preview only between the first and the second corner.
                    if (selectPoint.Count == 1)
                        CreateEllipticCylinderTwoPoint(tempItem);
                    break;
            }
            // Repaints even when no branch rebuilt the preview.
            Invalidate();
        }

        /// <summary>
        /// 楕円柱 Select - 作図
        /// </summary>
        public void OnSelectChangedPointEllipticCylinder()
        {
            var createPanel = panel as EllipticCylinderCreatePanel;
            // Each mode reacts to the current number of picks: anchoring the next pick,
            // committing, or cancelling.
            switch (createPanel.RadioType)
            {
                case 0: // 中心を指定して半径1、 中心から半径 2
                    // Mode 0 sequence: count 1 anchors at the center, count 2 anchors at the
                    // center with a perpendicular guide, count 3 commits.
                    if (selectPoint.Count == 3)
                    {
                        // Passing null makes the builder use the last selected point, here the
                        // third pick, as the reference for view and floor.
                        CreateEllipticCylinderThreePoint(null);

                        var messageCollection = new System.Collections.Specialized.StringCollection();
                        if (entity.CheckParameters(messageCollection)) FlushUpdateEntities();
                        else
                        {
                            Message.Error(messageCollection);
                            CancelUpdateEntities();
                        }

                        entity = null;
                        selectPoint.Clear();
                        // The argument-less SetBasePoint clears the anchor so the next ellipse
                        // starts free.
                        selectPoint.SetBasePoint();
                    }
                    else if (selectPoint.Count == 1)
                    {
                        // The center becomes the anchor for picking the horizontal-radius point.
                        selectPoint.SetBasePoint(selectPoint[0].Point);
                    }
                    else if (selectPoint.Count == 2)
                    {
                        // 垂直な補助線をひくための格子点操作

                        var dirPoint = (selectPoint[0].Point - selectPoint[1].Point).UnitVector();
                        // dirPoint is the unit vector from the second pick toward the center;
                        // rotating it 90 degrees about the view normal (or the world Z axis
                        // without a viewport) gives the in-plane perpendicular, e.g. center
                        // (0,0,0) and pick (10,0,0) give dirPoint (-1,0,0) and a perpendicular
                        // along Y.
                        var normal = new Point();
                        if (!(selectPoint[1].Viewport is null))
                        {
                            var m1 = Matrix.RotationV(selectPoint[1].Viewport.Normal, 90);
                            normal = dirPoint * m1;
                        }
                        else
                        {
                            var m1 = Matrix.RotationV(Point.ZVector, 90);
                            normal = dirPoint * m1;
                        }

                        // Anchoring at the center with the perpendicular direction guides the
                        // third pick along the vertical radius.
                        selectPoint.SetBasePoint(selectPoint[0].Point, normal);
                    }
                    else
                    {
                        // With no picks left, any preview is cancelled and the anchor reset.
                        if (!(entity is null))
                        {
                            CancelUpdateEntities();
                            entity = null;
                            Invalidate();
                        }

                        selectPoint.SetBasePoint();
                    }

                    break;
                case 1: // 角度 と半径
                    // Mode 1 commits on the first click; radii, slope and height all come from the
                    // panel.
                    if (selectPoint.Count == 1)
                    {
                        CreateEllipticCylinderOnePoint(selectPoint[0]);

                        var messageCollection = new System.Collections.Specialized.StringCollection();
                        if (entity.CheckParameters(messageCollection)) FlushUpdateEntities();
                        else
                        {
                            Message.Error(messageCollection);
                            CancelUpdateEntities();
                        }

                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }

                    break;
                case 2: // 矩形作成の順序で指定　 外側の矩形
                case 3: // 矩形作成の順序で指定　 内側の矩形
                    if (selectPoint.Count == 2)
                    {
                        // The preview is rebuilt from the two picked corners, so the committed
                        // shape matches the clicks, not the last mouse position.
                        CreateEllipticCylinderTwoPoint(selectPoint[1]);
                        var messageCollection = new System.Collections.Specialized.StringCollection();
                        // Same validate-then-flush-or-cancel step as the other commits.
                        if (entity.CheckParameters(messageCollection))
                        {
                            FlushUpdateEntities();
                        }
                        else
                        {
                            Message.Error(messageCollection);
                            CancelUpdateEntities();
                        }

                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    else if (selectPoint.Count == 1)
                    {
                        // The first corner becomes the anchor for picking the opposite corner.
                        selectPoint.SetBasePoint(selectPoint[0].Point);
                    }
                    else
                    {
                        // Count 0 cancels a leftover preview and resets the anchor.
                        if (!(entity is null))
                        {
                            CancelUpdateEntities();
                            entity = null;
                            Invalidate();
                        }

                        selectPoint.SetBasePoint();
                    }

                    break;
            }
            // The prompt depends on the pick count, so it is refreshed after every selection
            // change.
            SetOperationMessageEllipticCylinder();
        }
        /// <summary>
        /// 楕円柱の作図時のオペレーションメッセージ
        /// </summary>
        public void SetOperationMessageEllipticCylinder()
        {
            var cylinderPage = panel as EllipticCylinderCreatePanel;
            // Chooses the prompt from RadioType and the pick count; any RadioType other than 0, 1
            // or 2 gets the inner-rectangle texts.
            if (cylinderPage.RadioType == 0) // center and dirPoint
            {
                if (selectPoint.Count == 1)
                    OperationMessage = "楕円の円周上の位置を指定します。これは横半径になります";
                else if (selectPoint.Count == 2)
                    OperationMessage = "90ﾟ直交する方向で､楕円の円周上の位置をもう１ヶ所､指定します。これは縦半径になります";
                else
                    OperationMessage = "楕円の中心点を指定します";
            }
            else if (cylinderPage.RadioType == 1) // XY
            {
                OperationMessage = "楕円の中心点を指定します";
            }
            else if (cylinderPage.RadioType == 2) // 矩形　外側
            {
                if (selectPoint.Count == 1)
                    OperationMessage = "楕円の外側に長方形があると考えて､その対角点を２ヶ所､指定します。２点目を指定します";
                else
                    OperationMessage = "楕円の外側に長方形があると考えて､その対角点を２ヶ所､指定します。１点目を指定します";
            }
            else
            {
                if (selectPoint.Count == 1)
                    OperationMessage = "楕円の内側に長方形があると考えて､その対角点を２ヶ所､指定します。２点目を指定します";
                else
                    OperationMessage = "楕円の内側に長方形があると考えて､その対角点を２ヶ所､指定します。１点目を指定します";
            }
        }
        /// <summary>
        /// 座標点３点楕円柱の作成
        /// </summary>
        public void CreateEllipticCylinderThreePoint(SelectedPoint passPoint)
        {
            var cylinder = entity as EllipticCylinder;
            var cylinderPage = panel as EllipticCylinderCreatePanel;
            // Reuses an EllipticCylinder preview or creates one.
            if (cylinder is null) cylinder = (EllipticCylinder)CreateEntity(typeof(EllipticCylinder));
            // During a select call passPoint is null, so the last committed pick stands in for the
            // cursor.
            if (passPoint is null) passPoint = selectPoint[selectPoint.Count - 1];
            cylinder.SetCommonMode(passPoint.Layout, passPoint.Viewport, DesignPanel.ModelMode, passPoint.BaseFloor);
            cylinder.PenColor = DesignPanel.Color;
            cylinder.PenWidth = DesignPanel.Width;
            cylinder.PenPattern = DesignPanel.Pattern;
            cylinder.Paint = DesignPanel.Paint;
            SelectedPoint p4 = null;
            // e, the last selected point, supplies the working plane; while only the center is
            // picked, e is the center itself.
            var e = selectPoint[selectPoint.Count - 1];
            // s is the horizontal-radius point: the second pick once it exists, otherwise the
            // cursor.
            var s = selectPoint.Count > 1 ? selectPoint[1] : passPoint; // dirPoint
            // p4 is the vertical-radius point: the third pick when committed, the cursor when two
            // points exist, and null with one point, which leaves a circle preview with RadiusY
            // equal to RadiusX.
            if (selectPoint.Count > 2) p4 = selectPoint[2];
            else if (selectPoint.Count == 2) p4 = passPoint;

            //  計算し易いよう、一時的に平面上に再配置する。	
            var mtoz = Matrix.ToPlane(e.Normal, e.Vector);
            // zToM undoes mtoz so results computed in plane coordinates can be taken back to model
            // space.
            var zToM = Matrix.FromPlane(e.Normal, e.Vector);
            var p3 = selectPoint[0].Point * mtoz; // 中心点
            var p2 = s.Point * mtoz; // 水平方向の点
            // Forcing the center and s onto e's plane height makes the radius a purely in-plane
            // distance.
            p3.Z = (e.Point * mtoz).Z;
            p2.Z = (e.Point * mtoz).Z;

            // cylinder
            cylinder.Normal = e.Normal;
            // The axis direction and RadiusX come from center to s, e.g. p3 (0,0) and p2 (30,0)
            // give Vector (1,0,0) and RadiusX 30.
            var delta = (p2 - p3);
            var dirPoint = delta.UnitVector();
            cylinder.Vector = dirPoint;
            cylinder.BasePoint = p3;
            cylinder.RadiusX = p3.Distance(p2);
            cylinder.RadiusY = p3.Distance(p2); // 念のため代入

            //  衛星点の垂直位置を調整
            if (!(p4 is null))
            {
                // The vertical point is flattened onto the same plane height as the others.
                var p45 = p4.Point * mtoz;
                p45.Z = (e.Point * mtoz).Z;
                // RadiusY is measured from p4 to the axis line through the center and s, so p4
                // need not be picked exactly at 90 degrees.
                cylinder.RadiusY = Math.Line.Distance(p3, p2, p45);
            }

            // Matrix回転前に戻す
            cylinder.BasePoint = cylinder.BasePoint * zToM;
            cylinder.Vector = cylinder.Vector * zToM;
            // p3 goes through the same round trip as BasePoint so the two can be compared below.
            p3 *= zToM;

            // The round trip moved the center onto e's plane; adding the difference back restores
            // the picked center, e.g. a center 5 units off that plane along its normal gives a
            // 5-unit offset.
            var offsetPos = selectPoint[0].Point - p3;
            cylinder.BasePoint = cylinder.BasePoint + offsetPos;
            // Depth comes from the panel's Height.
            cylinder.Depth = cylinderPage.Height;

            cylinder.LayerID = GetLayerIDAndFloorCheck(cylinder.BaseFloor);

            // View and floor height revision use passPoint, the cursor or last pick, not the
            // center.
            var viewport = passPoint.Viewport;
            if (!(viewport is null) && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(passPoint.BaseFloor))
                cylinder.HeightFromZero = passPoint.Point.Z;

            entity = cylinder;
        }
        /// <summary>
        /// 片方座標点楕円柱のみの作成
        /// </summary>
        public void CreateEllipticCylinderOnePoint(SelectedPoint centerPoint)
        {
            var cylinder = entity as EllipticCylinder;
            var cylinderPage = panel as EllipticCylinderCreatePanel;
            // Reuses an EllipticCylinder preview or creates one.
            if (cylinder is null) cylinder = (EllipticCylinder)CreateEntity(typeof(EllipticCylinder));
            cylinder.SetCommonMode(centerPoint.Layout, centerPoint.Viewport, DesignPanel.ModelMode,
                centerPoint.BaseFloor);
            cylinder.PenColor = DesignPanel.Color;
            cylinder.PenWidth = DesignPanel.Width;
            cylinder.PenPattern = DesignPanel.Pattern;
            cylinder.Paint = DesignPanel.Paint;
            // cylinder
            cylinder.ArrangeBaseID = cylinderPage.ArrBasePosition;
            cylinder.Normal = centerPoint.Normal;
            cylinder.Vector = centerPoint.Vector;

            //角度を指定の場合は文字数値指定の中心線回転
            var matrix = Matrix.RotationV(cylinder.Normal, cylinderPage.Slope);

            var cylinderChangedVector = cylinder.Vector * matrix;
            cylinder.Vector = cylinderChangedVector;
            cylinder.RadiusX = cylinderPage.RadiusX;
            cylinder.RadiusY = cylinderPage.RadiusY;
            cylinder.Depth = cylinderPage.Height;
            cylinder.BasePoint = centerPoint.Point;

            // The dialog rotation is then applied about the center point, after the slope
            // rotation.
            var rotateArg = new RotateArg
            {
                BasePoint = centerPoint.Point,
                RotateMatrix = dialog.RotateMatrix
            };
            cylinder.Rotate(rotateArg);

            // Layer resolution uses the floor set by SetCommonMode.
            cylinder.LayerID = GetLayerIDAndFloorCheck(cylinder.BaseFloor);

            var viewport = centerPoint.Viewport;
            if (!(viewport is null) && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(centerPoint.BaseFloor))
                cylinder.HeightFromZero = centerPoint.Point.Z;

            entity = cylinder;
        }

        /// <summary>
        /// 矩形作成の内側と外側に外接する楕円
        /// </summary>
        public void CreateEllipticCylinderTwoPoint(SelectedPoint passPoint)
        {
            var cylinder = entity as EllipticCylinder;
            var cylinderPage = panel as EllipticCylinderCreatePanel;
            // Reuses an EllipticCylinder preview or creates one.
            if (cylinder is null) cylinder = (EllipticCylinder)CreateEntity(typeof(EllipticCylinder));
            cylinder.SetCommonMode(passPoint.Layout, passPoint.Viewport, DesignPanel.ModelMode, passPoint.BaseFloor);
            cylinder.PenColor = DesignPanel.Color;
            cylinder.PenWidth = DesignPanel.Width;
            cylinder.PenPattern = DesignPanel.Pattern;
            cylinder.Paint = DesignPanel.Paint;

            // The plane and axes come from passPoint, the cursor during moves or the second corner
            // on commit; the axes are not rotated afterwards.
            var normal = passPoint.Normal;
            var vector = passPoint.Vector;

            //  計算し易いよう、一時的に平面上に再配置する。	
            var mtoz = Matrix.ToPlane(normal, vector);
            var zToM = Matrix.FromPlane(normal, vector);
            // Both corners go into plane coordinates and onto passPoint's plane height, so their X
            // and Y differences are the rectangle sides.
            var pp2 = selectPoint[0].Point * mtoz;
            var pp1 = passPoint.Point * mtoz;
            pp2.Z = (passPoint.Point * mtoz).Z;
            pp1.Z = (passPoint.Point * mtoz).Z;

            // cylinder
            cylinder.Normal = normal;
            cylinder.Vector = vector;

            // The ellipse center is the midpoint of the two corners.
            var ppc = (pp2 + pp1) / 2;
            cylinder.BasePoint = ppc;

            // Outer mode: the ellipse fits inside the rectangle, so the radii are half the sides,
            // e.g. corners (0,0) and (40,20) give RadiusX 20 and RadiusY 10.
            if (cylinderPage.RadioType == 2)
            {
                cylinder.RadiusX = System.Math.Abs(pp2.X - pp1.X) * 0.5;
                cylinder.RadiusY = System.Math.Abs(pp2.Y - pp1.Y) * 0.5;
            }
            else
            {
                // Inner mode: the rectangle fits inside the ellipse, so the half-sides are scaled
                // by 1/sin 45 and the ratio is kept, e.g. half-sides 20 and 10 give about 28.28
                // and 14.14, which puts the corners on the ellipse.
                var px = System.Math.Abs(pp2.X - pp1.X) * 0.5;
                var py = System.Math.Abs(pp2.Y - pp1.Y) * 0.5;
                double radianCon = 45;

                cylinder.RadiusX = px / System.Math.Sin(radianCon * System.Math.PI / 180);
                cylinder.RadiusY = cylinder.RadiusX * py / px;
            }

            // Matrix回転前に戻す
            cylinder.BasePoint = cylinder.BasePoint * zToM;
            pp2 *= zToM;

            var offsetPos = selectPoint[0].Point - pp2;
            cylinder.BasePoint = cylinder.BasePoint + offsetPos;
            // Depth comes from the panel's Height.
            cylinder.Depth = cylinderPage.Height;

            cylinder.LayerID = GetLayerIDAndFloorCheck(cylinder.BaseFloor);

            var viewport = passPoint.Viewport;
            if (!(viewport is null) && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(passPoint.BaseFloor))
                cylinder.HeightFromZero = passPoint.Point.Z;

            entity = cylinder;
        }
        #endregion

        #region 折れ円柱
        /// <summary>
        /// 折れ円柱の始動時
        /// </summary>
        public void OnStartCylinderBend()
        {
            OperationMessage = "折れ曲がった円柱を配置する位置を指定します";
            selectPoint.PointOnWorldMode = true;
        }

        /// <summary>
        /// 折れ円柱のMove - 作図
        /// </summary>
        public void OnMovePointCylinderBend(SelectedPoint tempItem)
        {
            // Each move rebuilds the bend preview at the cursor and repaints.
            CreateCylinderBend(tempItem);
            Invalidate();
        }

        /// <summary>
        /// 折れ円柱Select - 作図
        /// </summary>
        public void OnSelectChangedPointCylinderBend()
        {
            // Single-click commit flow, as for the other panel-sized cylinders.
            if (selectPoint.Count >= 1)
            {
                CreateCylinderBend(selectPoint[0]);

                var messageCollection = new System.Collections.Specialized.StringCollection();
                if (entity.CheckParameters(messageCollection)) FlushUpdateEntities();
                else
                {
                    Message.Error(messageCollection);
                    CancelUpdateEntities();
                }

                Invalidate();
                entity = null;
                selectPoint.Clear();
            }
            else if(!(entity is null))
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary> Move - 折れ円柱の作成 </summary>
        public void CreateCylinderBend(SelectedPoint p1)
        {
            var cylinder = entity as CylinderBend;
            var cylinderPage = panel as CylinderBendCreatePanel;

            // Reuses a CylinderBend preview or creates one; panel must be a
            // CylinderBendCreatePanel.
            if (cylinder is null) cylinder = (CylinderBend)CreateEntity(typeof(CylinderBend));
            cylinder.SetCommonMode(p1.Layout, p1.Viewport, DesignPanel.ModelMode, p1.BaseFloor);
            cylinder.ArrangeBaseID = cylinderPage.ArrBasePosition;
            cylinder.PenColor = DesignPanel.Color;
            cylinder.PenWidth = DesignPanel.Width;
            cylinder.PenPattern = DesignPanel.Pattern;
            cylinder.Paint = DesignPanel.Paint;

            cylinder.Normal = p1.Normal;
            cylinder.Vector = p1.Vector;
            // Radius, deflection and theta are copied straight from the panel.
            cylinder.Radius = cylinderPage.Radius;
            cylinder.Deflection = cylinderPage.Deflection;
            cylinder.Theta = cylinderPage.Theta;
            cylinder.BasePoint = p1.Point;

            // Unlike the swell, penne and elliptic builders, the rotation combines the dialog
            // matrix with a -90 degree turn about X, pivoting on the base point; the
            // multiplication order fixes which turn is applied first.
            var rotateArg = new RotateArg
            {
                BasePoint = p1.Point,
                RotateMatrix = dialog.RotateMatrix * Matrix.RotationX(-90.0)
            };
            cylinder.Rotate(rotateArg);

            // Layer follows the base floor set by SetCommonMode.
            cylinder.LayerID = GetLayerIDAndFloorCheck(cylinder.BaseFloor);

            var viewport = p1.Viewport;
            if (!(viewport is null) && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
                cylinder.HeightFromZero = p1.Point.Z;

            entity = cylinder;
        }
        #endregion

        #region 任意の円柱（継承を使用した)
        /// <summary>
        ///任意の円柱の始動時
        /// </summary>
        public void OnStartCylinderVarious()
        {
            OperationMessage = "任意曲折円柱を配置する位置を指定します";
            selectPoint.PointOnWorldMode = true;
        }

        /// <summary>
        /// 任意の円柱のMove - 作図
        /// </summary>
        public void OnMovePointCylinderVarious(SelectedPoint tempItem)
        {
            // Each move rebuilds the various-cylinder preview at the cursor and repaints.
            CreateCylinderVarious(tempItem);
            Invalidate();
        }

        /// <summary>
        /// 任意の円柱 Select - 作図
        /// </summary>
        public void OnSelectChangedPointCylinderVarious()
        {
            // Single-click commit flow, as for the other panel-sized cylinders.
            if (selectPoint.Count >= 1)
            {
                CreateCylinderVarious(selectPoint[0]);

                var messageCollection = new System.Collections.Specialized.StringCollection();
                if (entity.CheckParameters(messageCollection)) FlushUpdateEntities();
                else
                {
                    Message.Error(messageCollection);
                    CancelUpdateEntities();
                }

                Invalidate();
                entity = null;
                selectPoint.Clear();
            }
            else if(!(entity is null))
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        /// <summary> Move - 任意の円柱の作成 </summary>
        public void CreateCylinderVarious(SelectedPoint p1)
        {
            var cylinder = entity as CylinderVarious;
            var cylinderPage = panel as CylinderVariousCreatePanel;

            // Reuses a CylinderVarious preview or creates one; panel must be a
            // CylinderVariousCreatePanel.
            if (cylinder is null) cylinder = (CylinderVarious)CreateEntity(typeof(CylinderVarious));
            cylinder.SetCommonMode(p1.Layout, p1.Viewport, DesignPanel.ModelMode, p1.BaseFloor);
            cylinder.Normal = p1.Normal;
            cylinder.Vector = p1.Vector;
            cylinder.PenColor = DesignPanel.Color;
            cylinder.PenWidth = DesignPanel.Width;
            cylinder.PenPattern = DesignPanel.Pattern;
            cylinder.Paint = DesignPanel.Paint;

            cylinder.ArrangeBaseID = cylinderPage.ArrBasePosition;
            cylinder.RadiusOfUpper = cylinderPage.RadiusOfUpper;
            cylinder.RadiusOfLower = cylinderPage.RadiusOfLower;
            cylinder.Theta = cylinderPage.Theta;
            // The single panel Deflection value is used for both the upper and the lower
            // deflection.
            cylinder.DeflectionOfUpper = cylinderPage.Deflection;
            cylinder.DeflectionOfLower = cylinderPage.Deflection;
            // Panel types 0 to 6 map to segment layouts; any other value leaves Type as it was,
            // the previous preview's value or the new entity's default.
            switch (cylinderPage.Type)
            {
                case 0: cylinder.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.Straight_Bend_Straight; break;
                case 1: cylinder.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.Straight_Straight_Straight; break;
                case 2: cylinder.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.Straight_Bend; break;
                case 3: cylinder.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.Bend_Straight; break;
                case 4: cylinder.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.Bend_Straight_Bend; break;
                case 5: cylinder.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.Bend_Straight_Straight; break;
                case 6: cylinder.Type = ValleLia.Primitives.CylinderVarious.TypeFlag.Bend_Bend; break;
            }
            cylinder.BasePoint = p1.Point;

            // Same combined rotation as the bend cylinder: dialog matrix times a -90 degree turn
            // about X, pivoting on the base point.
            var rotateArg = new RotateArg
            {
                BasePoint = p1.Point,
                RotateMatrix = dialog.RotateMatrix * Matrix.RotationX(-90.0)
            };
            cylinder.Rotate(rotateArg);

            cylinder.LayerID = GetLayerIDAndFloorCheck(cylinder.BaseFloor);

            var viewport = p1.Viewport;
            if (!(viewport is null) && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
                cylinder.HeightFromZero = p1.Point.Z;

            entity = cylinder;
        }
        #endregion
        #region 半円柱拡張
        /// <summary>
        /// 半円柱の作成の始動の時 - 初回の入力操作
        /// </summary>
        public void OnStartCylinderHalf()
        {
            var createPanel = panel as CylinderHalfCreatePanel;

            SetOperationMessageCylinderHalf();

            // Only RadioType 1 picks in world mode; the angle pitch is "15" in both modes.
            selectPoint.PointOnWorldMode = createPanel.RadioType == 1;
            selectPoint.Panel.AnglePitch = "15";

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 半円柱のMove - 作図
        /// </summary>
        public void OnMovePointCylinderHalf(SelectedPoint tempItem)
        {
            var createPanel = panel as CylinderHalfCreatePanel;
            switch (createPanel.RadioType)
            {
                case 0: // 円の中心の指定の仕方
                    // Mode 0 previews from the picked center to the cursor; with no center yet, a
                    // leftover preview is cancelled.
                    if (selectPoint.Count >= 1)
                    {
                        CreateCylinderHalfTwoPoint(selectPoint[0], tempItem);
                        Invalidate();
                    }
                    else if(!(entity is null))
                    {
                        CancelUpdateEntities();
                        entity = null;
                        Invalidate();
                    }

                    break;
                case 1: // 角度を指定した原点XY
                    // Mode 1 previews only before the single click.
                    if (selectPoint.Count == 0) // 始点を保存しているかで分岐する
                    {
                        CreateCylinderHalfOnePoint(tempItem);
                        Invalidate();
                    }
                    else if(!(entity is null))
                    {
                        CancelUpdateEntities();
                        entity = null;
                        Invalidate();
                    }

                    break;
            }
        }

        /// <summary>
        /// 半円柱 Select - 作図
        /// </summary>
        public void OnSelectChangedPointCylinderHalf()
        {
            var createPanel = panel as CylinderHalfCreatePanel;
            switch (createPanel.RadioType)
            {
                case 0: // 円の中心の指定の仕方
                    // Mode 0 commits with the center and a second point; one pick anchors at the
                    // center, zero picks cancel and reset.
                    if (selectPoint.Count >= 2)
                    {
                        CreateCylinderHalfTwoPoint(selectPoint[0], selectPoint[1]);

                        var messageCollection = new System.Collections.Specialized.StringCollection();
                        if (entity.CheckParameters(messageCollection)) FlushUpdateEntities();
                        else
                        {
                            Message.Error(messageCollection);
                            CancelUpdateEntities();
                        }

                        Invalidate();
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    else if (selectPoint.Count == 1)
                    {
                        selectPoint.SetBasePoint(selectPoint[0].Point);
                    }
                    else
                    {
                        if (!(entity is null))
                        {
                            CancelUpdateEntities();
                            entity = null;
                            Invalidate();
                        }

                        selectPoint.SetBasePoint();
                    }

                    break;
                case 1: // 角度を指定した原点XY
                    // Mode 1 commits on the first click.
                    if (selectPoint.Count == 1)
                    {
                        CreateCylinderHalfOnePoint(selectPoint[0]);

                        var messageCollection = new System.Collections.Specialized.StringCollection();
                        if (entity.CheckParameters(messageCollection)) FlushUpdateEntities();
                        else
                        {
                            Message.Error(messageCollection);
                            CancelUpdateEntities();
                        }

                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }

                    break;
            }
            // Refreshes the prompt for the new pick count.
            SetOperationMessageCylinderHalf();
        }

        /// <summary>
        /// 半円柱の作図時のオペレーションメッセージ
        /// </summary>
        public void SetOperationMessageCylinderHalf()
        {
            var cylinderPage = panel as CylinderHalfCreatePanel;
            // Mode 0 asks for the center and then a second point on the bottom face; any other
            // mode asks for a placement point.
            if (cylinderPage.RadioType == 0)
            {
                // 円の中心の指定の仕方
                if (selectPoint.Count == 1)
                    OperationMessage = "半円柱の下面の頂点を指定します";
                else
                    OperationMessage = "半円柱の下面の中心点を指定します";
            }
            else
            {
                // 角度を指定した原点XY
                OperationMessage = "半円柱を配置する位置を指定します";
            }
        }

        #endregion
    }
}
