/*
 * Builds the 3D primitives that the create command places with one picked point: a rubber-band
 * sphere preview, a trapezoid solid, a bent solid, a steel bracket, a tank top and a tank side,
 * plus the operation handlers for a tank bottom. Each shape follows the same call order: OnStart
 * sets the prompt and world-point mode, OnMovePoint rebuilds a preview from the cursor point into
 * the shared entity field and redraws, and OnSelectChangedPoint rebuilds from the first selected
 * point, validates, then commits or cancels. The Create methods read sizes from the panel field,
 * cast to that shape's own panel type, and pen settings from DesignPanel. They wrap the primitive
 * in a SpecialShape that is reused across mouse moves, rotate it by the dialog's matrix about the
 * picked point, and may pin its height to the picked Z.
 */
using System;
using ValleLia.Entities.General;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using Circle = ValleLia.Math.Circle;
using Point = ValleLia.Math.Point;
using RoundedRectangleSolid = ValleLia.Primitives.RoundedRectangleSolid;
using Sphere = ValleLia.Primitives.Sphere;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 「３Ｄプリミティブ作成」コマンドクラス
    /// </summary>
    public partial class Figure3DCreate : MultiPointsCommand
    {
        #region ユーザインターフェース

        /// <summary>
        /// ゴム球を追加
        /// </summary>
        /// <param name="viewport"></param>
        /// <param name="circle"></param>
        public void AddRubberSphereByCircle(Viewport viewport, Circle circle)
        {
            Sphere prim = new Sphere();
            prim.PenColor = 1000;
            prim.PenPattern = DesignPanel.Pattern;
            prim.PenWidth = DesignPanel.Width;

            // Directions go through VectorToPaper and the center through PointToPaper, because
            // vectors and positions convert differently. The radius is a length, so it is only
            // multiplied by the viewport scale: a radius of 5 at scale 0.01 becomes 0.05.
            if (viewport != null)
            {
                Point psnormal, psvector, pscenter;

                psnormal = viewport.VectorToPaper(circle.Normal);
                prim.Shape.Normal = psnormal;

                psvector = viewport.VectorToPaper(circle.Vector);
                prim.Shape.Vector = psvector;

                pscenter = viewport.PointToPaper(circle.Center);
                prim.Shape.Center = pscenter;

                prim.Shape.Radius = viewport.Scale * circle.Radius;
            }
            else
            {
                // With no viewport there is nothing to convert, so the world circle itself becomes
                // the sphere's shape.
                prim.Shape = circle;
            }

            Point z = Point.ZVector;
            // The parallel test uses the caller's circle normal, not the converted one. X and Y
            // are kept and Z becomes HeightFromZero: a center of (10, 20, 0) with a height of 3
            // becomes (10, 20, 3).
            if (circle.Normal.IsParallel(z) && HeightPanel.IsEnabledHeight)
            {
                double y1, x1;
                Point pb;
                y1 = prim.Shape.Center.Y;
                x1 = prim.Shape.Center.X;
                pb = new Point(x1, y1, HeightPanel.HeightFromZero);
                prim.Shape.Center = pb;
            }

            rubberItem.Add(prim);

            // Keeps this command object reachable until this point.
            GC.KeepAlive(this);
        }

        #endregion

        #region 台形体

        #region オペレーションを定義

        /// <summary>
        /// 操作が開始されたとき
        /// </summary>
        public void OnStartRoundedRectangleSolid()
        {
            OperationMessage = "台形体を配置する位置を指定します";
            // The point picker is switched to world mode before any point is taken, so the points
            // passed to the move and select handlers come from that mode.
            selectPoint.PointOnWorldMode = true;
        }

        /// <summary>
        /// 現在カーソルがある点が移動した時
        /// </summary>
        public void OnMovePointRoundedRectangleSolid(SelectedPoint tempItem)
        {
            CreateRoundedRectangleSolid(tempItem);
            Invalidate();
        }

        /// <summary>
        /// 右クリックで点を削除したあとなど、
        /// 選択済みの点に変更があった時
        /// </summary>
        public void OnSelectChangedPointRoundedRectangleSolid()
        {
            if (selectPoint.Count >= 1)
            {
                CreateRoundedRectangleSolid(selectPoint[0]);

                System.Collections.Specialized.StringCollection errors = new System.Collections.Specialized.StringCollection();
                if (entity.CheckParameters(errors))
                {
                    // Commits the pending entity update; CancelUpdateEntities in the other branch
                    // discards it instead.
                    FlushUpdateEntities();
                }
                else
                {
                    Application.Message.Error(errors);
                    CancelUpdateEntities();
                }
                Invalidate();
                // Cleared after the flush or cancel, so the next CreateRoundedRectangleSolid call
                // makes a new SpecialShape instead of changing the one just handled.
                entity = null;
                selectPoint.Clear();
            }
            else if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
            return;
        }

        #endregion

        #region 図形プリミティブ作成
        /// <summary>
        /// 台形体を作成する
        /// </summary>
        public void CreateRoundedRectangleSolid(SelectedPoint p1)
        {
            RoundedRectangleSolid shape;
            RoundedRectangleSolidCreatePanel panel;
            
            // Reuses the preview entity from the previous cursor move when there is one, so moves
            // replace its contents instead of creating more entities.
            SpecialShape s = entity as SpecialShape;
            panel = this.panel as RoundedRectangleSolidCreatePanel;
            
            shape = new RoundedRectangleSolid();
            shape.SolidType = RoundedRectangleSolid.SolidTypeFlag.Trapezoid;
            shape.PenColor = DesignPanel.Color;
            shape.PenWidth = DesignPanel.Width;
            shape.PenPattern = DesignPanel.Pattern;
            shape.Paint = DesignPanel.Paint;

            Point p, s1;
            // The rectangles' in-plane direction is the unit cross product of the point's normal
            // and vector. The point's vector serves as the rectangles' normal, so the solid
            // extends along the picked direction.
            Point z = Point.Cross(p1.Normal, p1.Vector);

            s1 = z.UnitVector();
            p = p1.Vector;
            shape.ShapeOfLower.Center = p1.Point;
            shape.ShapeOfLower.Normal = p;
            shape.ShapeOfLower.Vector = s1;

            shape.ShapeOfLower.Width = panel.WidthOfLower;
            shape.ShapeOfLower.Height = panel.HeightOfLower;

            // The upper rectangle starts at the same center and orientation as the lower one and
            // is only moved afterwards.
            shape.ShapeOfUpper.Center = p1.Point;
            shape.ShapeOfUpper.Normal = p;
            shape.ShapeOfUpper.Vector = s1;
            shape.ShapeOfUpper.Width = panel.WidthOfUpper;
            shape.ShapeOfUpper.Height = panel.HeightOfUpper;

            // The upper center moves Depth along the shared normal plus Offset along the upper
            // rectangle's YVector. With Depth 100 and Offset 20 it ends up 100 along p1.Vector and
            // 20 sideways from the lower center.
            Point offset = shape.ShapeOfUpper.YVector * panel.Offset;
            Point over = shape.ShapeOfUpper.Normal * panel.Depth + offset;

            shape.ShapeOfUpper.Center += over;

            shape.RoundOfLower = panel.ROfLower;
            shape.RoundOfUpper = panel.ROfUpper;

            // Only the first build of a preview creates the entity; later moves reach this point
            // with s already set.
            if (s == null)
            {
                s = (SpecialShape)CreateEntity(typeof(SpecialShape));
            }

            string floor = p1.BaseFloor;
            Viewport vp = p1.Viewport;
            Layout layout = p1.Layout;
            // Sets layout, viewport, model mode and base floor before the primitive is attached,
            // so everything that follows works on a fully placed entity.
            s.SetCommonMode(layout, vp, DesignPanel.ModelMode, floor);
            s.SetPrimitive(shape);

            // Rotates the whole entity by the dialog's rotation matrix, pivoting on the picked
            // point so that the point stays in place.
            argRotate.BasePoint = p1.Point;
            Matrix matrix = dialog.RotateMatrix;
            argRotate.RotateMatrix = matrix;
            s.Rotate(argRotate);

            Viewport viewport = p1.Viewport;
            // The height from zero is set to the picked Z only when a viewport exists, that
            // viewport revises point heights and the point has a base floor; otherwise the entity
            // keeps whatever height it already has.
            if (viewport!= null &&
                viewport.EnabledPointReviseHeight &&
                !string.IsNullOrEmpty(p1.BaseFloor))
            {
                s.HeightFromZero = p1.Point.Z;
            }

            // Storing s in the shared field is what lets the select handler check and commit it,
            // and lets the next move reuse it.
            entity = s;
        }
        #endregion
        #endregion

        #region 任意曲折体

        #region オペレーションを定義

        /// <summary>
        /// 操作が開始されたとき
        /// </summary>
        public void OnStartRoundedRectangleSolidBend()
        {
            // Prompt for the placement position of the bent solid; world mode is turned on for the
            // point picker as with the other shapes.
            OperationMessage = "任意曲折体を配置する位置を指定します";
            selectPoint.PointOnWorldMode = true;
        }

        /// <summary>
        /// 現在、カーソルがある点が移動した時
        /// </summary>
        public void OnMovePointRoundedRectangleSolidBend(SelectedPoint tempItem)
        {
            CreateRoundedRectangleSolidBend(tempItem);
            Invalidate();
        }

        /// <summary>
        /// 右クリックで点を削除したあとなど、
        /// 選択済みの点に変更があった時
        /// </summary>
        public void OnSelectChangedPointRoundedRectangleSolidBend()
        {
            if (selectPoint.Count >= 1)
            {
                // The solid is rebuilt from the first selected point, so a committed entity
                // matches the panel values at the moment of selection.
                CreateRoundedRectangleSolidBend(selectPoint[0]);

                System.Collections.Specialized.StringCollection errors = new System.Collections.Specialized.StringCollection();
                if (entity.CheckParameters(errors))
                {
                    FlushUpdateEntities();
                }
                else
                {
                    Application.Message.Error(errors);
                    CancelUpdateEntities();
                }
                Invalidate();
                entity = null;
                selectPoint.Clear();
            }
            else if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
            return;
        }

        #endregion

        #region 図形プリミティブ作成
        /// <summary>
        /// 任意曲折体を作成する
        /// </summary>
        public void CreateRoundedRectangleSolidBend(SelectedPoint p1)
        {
            RoundedRectangleSolid shape;
            RoundedRectangleSolidBendCreatePanel panel;
            
            SpecialShape s = entity as SpecialShape;
            panel = this.panel as RoundedRectangleSolidBendCreatePanel;

            shape = new RoundedRectangleSolid();
            // The bend type defaults to BendEx2 and is switched to BendInCurveEx2 only when the
            // panel's InCurve is set.
            shape.SolidType = RoundedRectangleSolid.SolidTypeFlag.BendEx2;
            if (panel.InCurve)
            {
                shape.SolidType = RoundedRectangleSolid.SolidTypeFlag.BendInCurveEx2;
            }

            shape.PenColor = DesignPanel.Color;
            shape.PenWidth = DesignPanel.Width;
            shape.PenPattern = DesignPanel.Pattern;
            shape.Paint = DesignPanel.Paint;

            Point normal, vector, deflectionV, vectorU, center, upperCenter;
            Matrix matU, matL;

            // The lower end faces the unit cross product of the point's normal and vector, and the
            // point's vector lies in its plane.
            Point z = Point.Cross(p1.Normal, p1.Vector); 

            normal = z.UnitVector();
            vector = p1.Vector;

            // Both matrices rotate by the same angle Theta about p1.Normal. One turns the lower
            // normal into the upper normal, the other turns the in-plane vector, so the upper end
            // keeps its orientation relative to its own normal.
            matL = Matrix.RotationV(p1.Normal, panel.Theta);
            deflectionV = normal * matL;

            matU = Matrix.RotationV(p1.Normal, panel.Theta);
            vectorU = vector * matU;

            center = p1.Point;

            Point f1, f2;
            // The upper center is the picked point plus Deflection along the lower normal plus
            // Deflection along the turned normal. With Theta 0 both directions are the same, so
            // the upper end sits 2 × Deflection straight ahead; for example, a Deflection of 50
            // puts it 100 away.
            f1 = deflectionV * panel.Deflection;
            f2 = normal * panel.Deflection;
            upperCenter = p1.Point + f2 + f1;

            shape.ShapeOfLower.Center = center;
            shape.ShapeOfLower.Normal = normal;
            shape.ShapeOfLower.Vector = vector;
            // Both ends take the panel's upper width and height and the same corner radius R, so
            // the cross-section is the same at both ends.
            shape.ShapeOfLower.Width = panel.WidthOfUpper;
            shape.ShapeOfLower.Height = panel.HeightOfUpper;
            shape.ShapeOfUpper.Center = upperCenter;
            shape.ShapeOfUpper.Normal = deflectionV;
            shape.ShapeOfUpper.Vector = vectorU;
            shape.ShapeOfUpper.Width = panel.WidthOfUpper;
            shape.ShapeOfUpper.Height = panel.HeightOfUpper;
            shape.RoundOfLower = panel.R;
            shape.RoundOfUpper = panel.R;

            // The straight lengths at each end come from the panel separately from the
            // cross-section size.
            shape.StraightOfLower = panel.LengthOfLower;
            shape.StraightOfUpper = panel.LengthOfUpper;

            if (s == null)
            {
                s = (SpecialShape)CreateEntity(typeof(SpecialShape));
            }

            string floor = p1.BaseFloor;
            Viewport vp = p1.Viewport;
            Layout layout = p1.Layout;
            s.SetCommonMode(layout, vp, DesignPanel.ModelMode, floor);
            s.SetPrimitive(shape);

            argRotate.BasePoint = p1.Point;
            Matrix matrix = dialog.RotateMatrix;
            argRotate.RotateMatrix = matrix;
            s.Rotate(argRotate);

            // The layer is looked up from s.BaseFloor, which is read only after SetCommonMode and
            // Rotate, so it sees the floor as those calls leave it.
            s.LayerID = GetLayerIDAndFloorCheck(s.BaseFloor);

            Viewport viewport = p1.Viewport;
            if (viewport!= null &&
                viewport.EnabledPointReviseHeight &&
                !string.IsNullOrEmpty(p1.BaseFloor))
            {
                s.HeightFromZero = p1.Point.Z;
            }

            // Publishes the built shape for the select handler and the next cursor move.
            entity = s;
        }
        #endregion
        #endregion

        #region 鋼製ブラケット

        #region オペレーションを定義

        /// <summary>
        /// 操作が開始されたとき
        /// </summary>
        public void OnStartSteelBracket()
        {
            // Prompt for the bracket placement position; the point picker is put into world mode.
            OperationMessage = "鋼製ブラケットを配置する位置を指定します";
            selectPoint.PointOnWorldMode = true;
        }

        /// <summary>
        /// 現在、カーソルがある点が移動した時
        /// </summary>
        public void OnMovePointSteelBracket(SelectedPoint tempItem)
        {
            CreateSteelBracket(tempItem);
            Invalidate();
        }

        /// <summary>
        /// 右クリックで点を削除したあとなど、
        /// 選択済みの点に変更があった時
        /// </summary>
        public void OnSelectChangedPointSteelBracket()
        {
            if (selectPoint.Count >= 1)
            {
                CreateSteelBracket(selectPoint[0]);

                System.Collections.Specialized.StringCollection errors = new System.Collections.Specialized.StringCollection();
                if (entity.CheckParameters(errors))
                {
                    FlushUpdateEntities();
                }
                else
                {
                    Application.Message.Error(errors);
                    CancelUpdateEntities();
                }
                Invalidate();
                entity = null;
                selectPoint.Clear();
            }
            else if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
            return;
        }

        #endregion

        #region 図形プリミティブ作成
        /// <summary>
        /// 鋼製ブラケットを作成する
        /// </summary>
        public void CreateSteelBracket(SelectedPoint p1)
        {
            SteelBracket shape;
            
            SpecialShape s = entity as SpecialShape;
            var panel = this.panel as SteelBracketCreatePanel;

            shape = new SteelBracket();
            shape.PenColor = DesignPanel.Color;
            shape.PenWidth = DesignPanel.Width;
            shape.PenPattern = DesignPanel.Pattern;
            shape.Paint = DesignPanel.Paint;
            shape.BasePoint = p1.Point;
            shape.Vector = p1.Vector;
            shape.Normal = p1.Normal;
            shape.Width = panel.Width;
            shape.Height = panel.Height;
            shape.SteelHeightA = panel.SteelHeightA;
            shape.SteelHeightB = panel.SteelHeightB;
            shape.SteelThicknessA = panel.SteelThicknessA;
            shape.SteelThicknessB = panel.SteelThicknessB;
            // ReverseAxis is passed through as the panel has it; whatever it does to the axes
            // happens inside SteelBracket.
            shape.ReverseAxis = panel.ReverseAxis;


            if (s == null)
            {
                s = (SpecialShape)CreateEntity(typeof(SpecialShape));
            }

            string floor = p1.BaseFloor;
            Viewport vp = p1.Viewport;
            Layout layout = p1.Layout;
            s.SetCommonMode(layout, vp, DesignPanel.ModelMode, floor);
            s.SetPrimitive(shape);

            // Rotation about the picked point and the layer lookup follow SetPrimitive, so they
            // act on the bracket just attached.
            argRotate.BasePoint = p1.Point;
            Matrix matrix = dialog.RotateMatrix;
            argRotate.RotateMatrix = matrix;
            s.Rotate(argRotate);

            s.LayerID = GetLayerIDAndFloorCheck(s.BaseFloor);

            // The picked Z is applied as the height only under the same viewport and floor
            // conditions used by the other shapes.
            Viewport viewport = p1.Viewport;
            if (viewport!= null &&
                viewport.EnabledPointReviseHeight &&
                !string.IsNullOrEmpty(p1.BaseFloor))
            {
                s.HeightFromZero = p1.Point.Z;
            }

            entity = s;
        }
        #endregion
        #endregion

        #region タンク天面

        #region オペレーションを定義

        /// <summary>
        /// 操作が開始されたとき
        /// </summary>
        public void OnStartTankTopside()
        {
            // Prompt for the tank top placement position; world mode is turned on for picking.
            OperationMessage = "タンク天面を配置する位置を指定します";
            selectPoint.PointOnWorldMode = true;
        }

        /// <summary>
        /// 現在カーソルがある点が移動した時
        /// </summary>
        public void OnMovePointTankTopside(SelectedPoint tempItem)
        {
            CreateTankTopside(tempItem);
            Invalidate();
        }

        /// <summary>
        /// 右クリックで点を削除したあとなど、
        /// 選択済みの点に変更があった時
        /// </summary>
        public void OnSelectChangedPointTankTopside()
        {
            if (selectPoint.Count >= 1)
            {
                CreateTankTopside(selectPoint[0]);

                System.Collections.Specialized.StringCollection errors = new System.Collections.Specialized.StringCollection();
                if (entity.CheckParameters(errors))
                {
                    FlushUpdateEntities();
                }
                else
                {
                    Application.Message.Error(errors);
                    CancelUpdateEntities();
                }
                Invalidate();
                entity = null;
                selectPoint.Clear();
            }
            else if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
            return;
        }

        #endregion

        #region 図形プリミティブ作成
        /// <summary>
        /// タンク天面を作成する
        /// </summary>
        public void CreateTankTopside(SelectedPoint p1)
        {
            TankTopside shape;
            TankTopsideCreatePanel panel;
            
            SpecialShape s = entity as SpecialShape;

            panel = this.panel as TankTopsideCreatePanel;
            shape = new TankTopside();

            shape.PenColor = DesignPanel.Color;
            shape.PenWidth = DesignPanel.Width;
            shape.PenPattern = DesignPanel.Pattern;
            shape.Paint = DesignPanel.Paint;

            // The picked normal and vector are used directly here; the tank side builder derives
            // its normal instead.
            shape.Normal = p1.Normal;
            shape.Vector = p1.Vector;
            shape.Width = panel.Width;
            shape.RightWidth = panel.RightWidth;
            shape.LeftWidth = panel.LeftWidth;
            shape.Radius = panel.Radius;
            shape.SlopeDen = panel.SlopeDen;
            shape.SlopeNum = panel.SlopeNum;

            // Maps groove indices 0 to 2 onto None, Triangle and HalfCut. Any other index leaves
            // Type as the new shape has it.
            switch (panel.GrooveType)
            {
            case 0:
                shape.Type = TankTopside.GrooveTypeFlag.None;
                break;
            case 1:
                shape.Type = TankTopside.GrooveTypeFlag.Triangle;
                break;
            case 2:
                shape.Type = TankTopside.GrooveTypeFlag.HalfCut;
                break;
            }

            // Maps indices 0 to 8 onto NoEdge and Edge1 to Edge8; other values leave EdgeType
            // unchanged.
            switch (panel.EdgeType)
            {
            case 0:
                shape.EdgeType = TankTopside.EdgeTypeFlag.NoEdge;
                break;
            case 1:
                shape.EdgeType = TankTopside.EdgeTypeFlag.Edge1;
                break;
            case 2:
                shape.EdgeType = TankTopside.EdgeTypeFlag.Edge2;
                break;
            case 3:
                shape.EdgeType = TankTopside.EdgeTypeFlag.Edge3;
                break;
            case 4:
                shape.EdgeType = TankTopside.EdgeTypeFlag.Edge4;
                break;
            case 5:
                shape.EdgeType = TankTopside.EdgeTypeFlag.Edge5;
                break;
            case 6:
                shape.EdgeType = TankTopside.EdgeTypeFlag.Edge6;
                break;
            case 7:
                shape.EdgeType = TankTopside.EdgeTypeFlag.Edge7;
                break;
            case 8:
                shape.EdgeType = TankTopside.EdgeTypeFlag.Edge8;
                break;
            }

            // Only indices 0 and 1 are mapped, to None and Type1.
            switch (panel.SlopeType)
            {
            case 0:
                shape.SlopeType = TankTopside.SlopeTypeFlag.None;
                break;
            case 1:
                shape.SlopeType = TankTopside.SlopeTypeFlag.Type1;
                break;
            }

            #region タンク座標系への合わせ込み
            // Index 0 uses the picked point as the base. Each other index first sets the base to
            // the picked point, reads the named reference point and then moves the base by the
            // picked point minus that reference. For example, with a picked point of (0, 0, 0) and
            // a computed TopPoint of (0, 5, 0), the base moves to (0, -5, 0). Any index outside 0
            // to 8 assigns no base point.
            switch (panel.ArrBasePosition)
            {
            // No alignment: the picked point itself is the base.
            case 0:
                shape.BasePoint = p1.Point;
                break;
            case 1:
                // The base must be set before TopPoint is read, so that the reference point is
                // computed from the picked position.
                shape.BasePoint = p1.Point;
                var vtop = shape.TopPoint;
                var vtuneTop = shape.BasePoint - vtop;
                shape.BasePoint += vtuneTop;
                break;
            case 2:
                shape.BasePoint = p1.Point;
                var vbottom = shape.BottomPoint;
                var vtuneBottom = shape.BasePoint - vbottom;
                shape.BasePoint += vtuneBottom;
                break;
            case 3:
                shape.BasePoint = p1.Point;
                var vleft = shape.LeftPoint ;
                var vtuneLeft = shape.BasePoint - vleft;
                shape.BasePoint += vtuneLeft;
                break;
            case 4:
                shape.BasePoint = p1.Point;
                var vright = shape.RightPoint;
                var vtunRight = shape.BasePoint - vright;
                shape.BasePoint += vtunRight;
                break;
            case 5:
                // Corner alignments work the same way as the edge cases, using the combined corner
                // reference points.
                shape.BasePoint = p1.Point;
                var vLeftBottom = shape.LeftBottomPoint;
                var vtuneLeftBottom = shape.BasePoint - vLeftBottom;
                shape.BasePoint += vtuneLeftBottom;
                break;
            case 6:
                shape.BasePoint = p1.Point;
                var vLeftTop = shape.LeftTopPoint;
                var vtuneLeftTop = shape.BasePoint - vLeftTop;
                shape.BasePoint += vtuneLeftTop;
                break;
            case 7:
                shape.BasePoint = p1.Point;
                var vRightBottom = shape.RightBottomPoint;
                var vtuneRightBottom = shape.BasePoint - vRightBottom;
                shape.BasePoint += vtuneRightBottom;
                break;
            case 8:
                shape.BasePoint = p1.Point;
                var vRightTop = shape.RightTopPoint;
                var vtunRightTop = shape.BasePoint - vRightTop;
                shape.BasePoint += vtunRightTop;
                break;
            }
            #endregion


            // The wrapper entity is created only when no preview exists yet, as for the other
            // shapes.
            if (s == null)
            {
                s = (SpecialShape)CreateEntity(typeof(SpecialShape));
            }

            string floor = p1.BaseFloor;
            Viewport vp = p1.Viewport;
            Layout layout = p1.Layout;
            s.SetCommonMode(layout, vp, DesignPanel.ModelMode, floor);
            s.SetPrimitive(shape);

            // Rotation pivots on the picked point, not on the adjusted base, so the dialog
            // rotation is applied about where the user clicked.
            argRotate.BasePoint = p1.Point;
            Matrix matrix = dialog.RotateMatrix;
            argRotate.RotateMatrix = matrix;
            s.Rotate(argRotate);

            // The layer comes from the entity's base floor after placement and rotation.
            s.LayerID = GetLayerIDAndFloorCheck(s.BaseFloor);

            Viewport viewport = p1.Viewport;
            if (viewport!= null &&
                viewport.EnabledPointReviseHeight &&
                !string.IsNullOrEmpty(p1.BaseFloor))
            {
                s.HeightFromZero = p1.Point.Z;
            }

            // Makes the tank top the pending entity for the select handler and the next move.
            entity = s;
        }

        #endregion

        #endregion

        #region タンク側面

        #region オペレーションを定義

        /// <summary>
        /// 操作が開始されたとき
        /// </summary>
        public void OnStartTankSide()
        {
            // Prompt for the tank side placement position; the point picker is put into world
            // mode.
            OperationMessage = "タンク側面を配置する位置を指定します";
            selectPoint.PointOnWorldMode = true;
        }

        /// <summary>
        /// 現在カーソルがある点が移動した時
        /// </summary>
        public void OnMovePointTankSide(SelectedPoint tempItem)
        {
            CreateTankSide(tempItem);
            Invalidate();
        }

        /// <summary>
        /// 右クリックで点を削除したあとなど、
        /// 選択済みの点に変更があった時
        /// </summary>
        public void OnSelectChangedPointTankSide()
        {
            if (selectPoint.Count >= 1)
            {
                CreateTankSide(selectPoint[0]);

                System.Collections.Specialized.StringCollection errors = new System.Collections.Specialized.StringCollection();
                if (entity.CheckParameters(errors))
                {
                    FlushUpdateEntities();
                }
                else
                {
                    Application.Message.Error(errors);
                    CancelUpdateEntities();
                }
                Invalidate();
                entity = null;
                selectPoint.Clear();
            }
            else if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
            return;
        }

        #endregion

        #region 図形プリミティブ作成
        /// <summary>
        /// タンク側面を作成する
        /// </summary>
        public void CreateTankSide(SelectedPoint p1)
        {
            TankSide shape;
            TankSideCreatePanel panel;
            
            SpecialShape s = entity as SpecialShape;
            panel = this.panel as TankSideCreatePanel;
            
            shape = new TankSide();

            shape.PenColor = DesignPanel.Color;
            shape.PenWidth = DesignPanel.Width;
            shape.PenPattern = DesignPanel.Pattern;
            shape.Paint = DesignPanel.Paint;


            // The cross product is Vector × Normal, the reverse of the Normal × Vector order used
            // for the rectangle solids, so for the same inputs this normal points the opposite
            // way. It is unit-length before it is stored.
            Point cross = Point.Cross(p1.Vector, p1.Normal);
            Point normalY = cross.UnitVector();

            shape.Normal = normalY;
            shape.Vector = p1.Vector;
            shape.Height = panel.Height;
            shape.RightWidth = panel.RightWidth;
            shape.LeftWidth = panel.LeftWidth;
            shape.GrooveOffset = panel.GrooveOffset;
            shape.Radius = panel.Radius;
            // The panel's BaseFlag and TopFlag switch the base plate and top ridge on the shape.
            shape.BasePlate =panel.BaseFlag;
            shape.TopRidge = panel.TopFlag;
            shape.SlopeDen = panel.SlopeDen;
            shape.SlopeNum = panel.SlopeNum;

            // The side and top grooves are mapped separately from indices 0 to 2; other values
            // leave each groove type as the new shape has it.
            switch (panel.SideGrooveType)
            {
            case 0:
                shape.SideGrooveType = TankSide.GrooveTypeFlag.None;
                break;
            case 1:
                shape.SideGrooveType = TankSide.GrooveTypeFlag.Triangle;
                break;
            case 2:
                shape.SideGrooveType = TankSide.GrooveTypeFlag.HalfCut;
                break;
            }

            switch (panel.TopGrooveType)
            {
            case 0:
                shape.TopGrooveType = TankSide.GrooveTypeFlag.None;
                break;
            case 1:
                shape.TopGrooveType = TankSide.GrooveTypeFlag.Triangle;
                break;
            case 2:
                shape.TopGrooveType = TankSide.GrooveTypeFlag.HalfCut;
                break;
            }

            // The tank side supports edge indices 0 to 4 only; higher values leave EdgeType
            // unchanged.
            switch (panel.EdgeType)
            {
            case 0:
                shape.EdgeType = TankSide.EdgeTypeFlag.NoEdge;
                break;
            case 1:
                shape.EdgeType = TankSide.EdgeTypeFlag.Edge1;
                break;
            case 2:
                shape.EdgeType = TankSide.EdgeTypeFlag.Edge2;
                break;
            case 3:
                shape.EdgeType = TankSide.EdgeTypeFlag.Edge3;
                break;
            case 4:
                shape.EdgeType = TankSide.EdgeTypeFlag.Edge4;
                break;
            }

            // Indices 1 to 3 choose a bottom-left, bottom-right or top slope; 0 means none.
            switch (panel.SlopeType)
            {
            case 0:
                shape.SlopeType = TankSide.SlopeTypeFlag.None;
                break;
            case 1:
                shape.SlopeType = TankSide.SlopeTypeFlag.BottomLeft;
                break;
            case 2:
                shape.SlopeType = TankSide.SlopeTypeFlag.BottomRight;
                break;
            case 3:
                shape.SlopeType = TankSide.SlopeTypeFlag.Top;
                break;
            }
            #region タンク座標系への合わせ込み
            // Alignment works as for the tank top: the base is set to the picked point, a
            // reference point is read, and the base moves by the picked point minus that
            // reference. Index 2 uses CenterPoint where the top builder uses a bottom point, and
            // index 9 adds the slope offset top point. An index outside 0 to 9 assigns no base
            // point.
            switch (panel.ArrBasePosition)
            {
            case 0:
                shape.BasePoint = p1.Point;
                break;
            case 1:
                shape.BasePoint = p1.Point;
                var vTop = shape.TopPoint;
                var vTuneTop = shape.BasePoint - vTop;
                shape.BasePoint += vTuneTop;
                break;
            case 2:
                shape.BasePoint = p1.Point;
                var vCenter = shape.CenterPoint;
                var vTuneCenter = shape.BasePoint - vCenter;
                shape.BasePoint += vTuneCenter;
                break;
            case 3:
                shape.BasePoint = p1.Point;
                var LeftBasePoint = shape.LeftPoint;
                var vtuneLeftBase = shape.BasePoint - LeftBasePoint;
                shape.BasePoint += vtuneLeftBase;
                break;
            case 4:
                shape.BasePoint = p1.Point;
                var RightBasePoint= shape.RightPoint;
                var vTunRight = shape.BasePoint - RightBasePoint;
                shape.BasePoint += vTunRight;
                break;

            case 5:
                shape.BasePoint = p1.Point;
                var vLeftBottom = shape.LeftBottomPoint;
                var vtuneLeftBottom = shape.BasePoint - vLeftBottom;
                shape.BasePoint += vtuneLeftBottom;
                break;
            case 6:
                shape.BasePoint = p1.Point;
                var vLeftTop = shape.LeftTopPoint;
                var vtuneLeftTop = shape.BasePoint - vLeftTop;
                shape.BasePoint += vtuneLeftTop;
                break;
            case 7:
                shape.BasePoint = p1.Point;
                var vRightBottom = shape.RightBottomPoint;
                var vtuneRightBottom = shape.BasePoint - vRightBottom;
                shape.BasePoint += vtuneRightBottom;
                break;
            case 8:
                shape.BasePoint = p1.Point;
                var vRightTop  = shape.RightTopPoint;
                var vtuneRightTop = shape.BasePoint - vRightTop;
                shape.BasePoint += vtuneRightTop;
                break;
            case 9:
                // Index 9 measures against SlopeOffsetTopPoint, which the tank top builder has no
                // counterpart for.
                shape.BasePoint = p1.Point;
                var vOffset = shape.SlopeOffsetTopPoint;
                var vtuneOffset = shape.BasePoint - vOffset;
                shape.BasePoint += vtuneOffset;
                break;
            }
            #endregion

            // A new wrapper entity is created only when there is no preview entity to reuse.
            if (s == null)
            {
                s = (SpecialShape)CreateEntity(typeof(SpecialShape));
            }

            string floor = p1.BaseFloor;
            Viewport vp = p1.Viewport;
            Layout layout = p1.Layout;
            s.SetCommonMode(layout, vp, DesignPanel.ModelMode, floor);
            s.SetPrimitive(shape);

            // The tank side is rotated by the dialog's matrix about the clicked point, not the
            // aligned base.
            argRotate.BasePoint = p1.Point;
            Matrix matrix = dialog.RotateMatrix;
            argRotate.RotateMatrix = matrix;
            s.Rotate(argRotate);

            // The layer is resolved from the base floor the entity has after placement.
            s.LayerID = GetLayerIDAndFloorCheck(s.BaseFloor);

            Viewport viewport = p1.Viewport;
            if (viewport!= null &&
                viewport.EnabledPointReviseHeight &&
                !string.IsNullOrEmpty(p1.BaseFloor))
            {
                s.HeightFromZero = p1.Point.Z;
            }
            // Stores the built side as the pending entity.
            entity = s;
        }
        #endregion
        #endregion
        #region タンク底面

        #region オペレーションを定義

        /// <summary>
        /// 操作が開始されたとき
        /// </summary>
        public void OnStartTankBottom()
        {
            // Prompt for the tank bottom placement position; world mode is turned on for picking.
            OperationMessage = "タンク底面を配置する位置を指定します";
            selectPoint.PointOnWorldMode = true;
        }

        /// <summary>
        /// 現在、カーソルがある点が移動した時
        /// </summary>
        public void OnMovePointTankBottom(SelectedPoint tempItem)
        {
            CreateTankBottom(tempItem);
            Invalidate();
        }

        /// <summary>
        /// 右クリックで点を削除したあとなど、
        /// 選択済みの点に変更があった時
        /// </summary>
        public void OnSelectChangedPointTankBottom()
        {
            if (selectPoint.Count >= 1)
            {
                CreateTankBottom(selectPoint[0]);

                System.Collections.Specialized.StringCollection errors = new System.Collections.Specialized.StringCollection();
                if (entity.CheckParameters(errors))
                {
                    FlushUpdateEntities();
                }
                else
                {
                    Application.Message.Error(errors);
                    CancelUpdateEntities();
                }
                Invalidate();
                entity = null;
                selectPoint.Clear();
            }
            else if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
            return;
        }

        #endregion

        #endregion
    }
}
