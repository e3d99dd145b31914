/*
 * Builds solids interactively from clicked points: cubes, octagon prisms, and lean and bent cubes.
 * Each shape has three handlers. OnStart* sets the prompt and point mode. OnMovePoint* rebuilds a
 * preview entity from the points chosen so far plus the cursor. OnSelectChangedPoint* builds the
 * final entity, validates it with CheckParameters, then flushes or cancels it and resets the
 * selection. The handlers share the inherited `entity`, `selectPoint`, `rubberItem`, `argRotate`
 * and `dialog` state. `panel` is cast to the matching create panel, and its ProcessType picks the
 * input method.
 */
using System;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities;
using ValleLia.Math;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
    public partial class Figure3DCreate : MultiPointsCommand
    {
        /// <summary>
        /// Prepares cube input. It sets the first prompt, turns world-mode picking on only for
        /// ProcessType 2, and uses the "15" angle pitch for the four-point method (ProcessType 3)
        /// and "X,Y" for every other method.
        /// </summary>
        public void OnStartCube()
        {
            var p = panel as CubeCreatePanel;
            SetOperationMessageCube();
            selectPoint.PointOnWorldMode = p.ProcessType == 2;
            if (p.ProcessType == 3)
                selectPoint.Panel.AnglePitch = "15" ;
            else
                selectPoint.Panel.AnglePitch = "X,Y" ;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Called as the cursor moves. It updates the preview cube, or the rubber-band guides for
        /// ProcessType 3, using the committed points plus the cursor point `tempItem`.
        /// </summary>
        public void OnMovePointCube(SelectedPoint tempItem)
        {
            var p = panel as CubeCreatePanel;
            switch (p.ProcessType)
            {
                // ProcessType 0 (two diagonal corners) and ProcessType 1 (centre, then corner)
                // share one builder. The preview appears only once the first point exists, with
                // the cursor acting as the second point.
                case 0:
                case 1:
                    if (selectPoint.Count >= 1) CreateCubeTwoPoint(selectPoint[0], tempItem);
                    break;
                case 2:
                    // ProcessType 2 needs no committed point, so the cube follows the cursor as
                    // its placement point.
                    CreateCubeOnePoint(tempItem);
                    break;
                // Four-point method. The rubber band is rebuilt from scratch on every move. With
                // no committed point there is nothing to draw, and the break still reaches
                // Invalidate to clear the old guides.
                case 3:
                    rubberItem.Clear();
                    if (selectPoint.Count < 1)
                        break;
                    // Once the second point is fixed, a cursor whose normal is not parallel to
                    // that point's normal is ignored. The early return skips the redraw, so the
                    // last valid preview stays on screen.
                    if (selectPoint.Count >= 2)
                    {
                        var dir = selectPoint[1].Normal;
                        if (!tempItem.Normal.IsParallel(dir))
                            return;
                    }
                    rubberItem.LayoutID = tempItem.Layout.ID ;
                    rubberItem.Visible = true;
                    AddRubberPoint(tempItem.Viewport, selectPoint[0].Point);
                    // With only the first point, the guide is a single line from it to the cursor.
                    // Returning here skips Invalidate.
                    if (selectPoint.Count == 1)
                    {
                        AddRubberLine(tempItem.Viewport, selectPoint[0].Point, tempItem.Point);
                        return;
                    }
                    else
                    {
                        // With two points, cp is the midpoint of the first side. Line l runs from
                        // cp along the cross product of the side's unit direction and the cursor
                        // normal, which is perpendicular to the side within the cursor's plane.
                        // For example, with a side along X and a normal along Z, the cross product
                        // points along ±Y, so l is the side's perpendicular bisector.
                        var dir0 = selectPoint[1].Point;
                        var cp = (selectPoint[0].Point + dir0) / 2d;
                        Line l = default(Line);
                        l.S = cp;
                        var wl = selectPoint[1].Point - selectPoint[0].Point ;
                        var ac = Point.Cross(wl.UnitVector(), tempItem.Normal) ;
                        l.E = cp + ac;
                        // The cursor is projected onto that bisector. The projection lp marks how
                        // far the second dimension reaches, and it is drawn as a point and joined
                        // to cp.
                        var lp = l.Project(tempItem.Point);
                        AddRubberPoint(tempItem.Viewport, selectPoint[1].Point);
                        AddRubberPoint(tempItem.Viewport, lp);
                        AddRubberLine(tempItem.Viewport, selectPoint[0].Point, selectPoint[1].Point);
                        AddRubberLine(tempItem.Viewport, cp, lp);
                        // Once a third point exists, it is also projected onto the bisector. The
                        // cursor then serves as the fourth point for a full preview cube, and the
                        // code breaks to Invalidate. With exactly two points it returns without
                        // redrawing.
                        if (selectPoint.Count != 2)
                        {
                            var lastp = l.Project(selectPoint[2].Point);
                            AddRubberPoint(tempItem.Viewport, lastp);
                            AddRubberLine(tempItem.Viewport, cp, lastp);
                            CreateCubeFourPoint(selectPoint[0], selectPoint[1], selectPoint[2], tempItem);
                        }
                        else
                            return;
                    }
                    break ;
            }
            Invalidate();
        }
        /// <summary>
        /// Called after a point is added or removed. It commits the cube when enough points exist,
        /// otherwise updates the base point or discards the preview, and always refreshes the
        /// prompt at the end.
        /// </summary>
        public void OnSelectChangedPointCube()
        {
            var p = panel as CubeCreatePanel;
            switch (p.ProcessType)
            {
                case 0:
                case 1:
                    // The second point completes a two-point cube. Its final geometry is rebuilt
                    // from the two committed points, not from the last cursor position.
                    if (selectPoint.Count >= 2)
                    {
                        CreateCubeTwoPoint(selectPoint[0] ,selectPoint[1]);
                        var sc = new StringCollection() ;
                        // CheckParameters fills sc with problems. Valid cubes are flushed into the
                        // document; otherwise the messages are shown and the pending entity is
                        // cancelled.
                        if (entity.CheckParameters(sc))
                            FlushUpdateEntities();
                        else
                        {
                            Message.Error(sc);
                            CancelUpdateEntities();
                        }
                        Invalidate();
                        // Clearing entity makes the next Create* call allocate a new cube instead
                        // of modifying the committed one. The selection is emptied so the next
                        // cube starts fresh.
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    else if (selectPoint.Count == 1)
                        selectPoint.SetBasePoint(selectPoint[0].Point);
                    else
                    {
                        // No points remain, for example after an undo of the first point. Any
                        // preview still held is cancelled and the base point is cleared.
                        if (entity != null)
                        {
                            CancelUpdateEntities();
                            entity = null;
                            Invalidate();
                        }
                        selectPoint.SetBasePoint();
                    }
                    break;
                case 2:
                    // Placement needs exactly one point, so the cube is committed on the first
                    // click.
                    if (selectPoint.Count == 1)
                    {
                        CreateCubeOnePoint(selectPoint[0]);
                        var sc = new StringCollection() ;
                        if (entity.CheckParameters(sc))
                            FlushUpdateEntities();
                        else
                        {
                            Message.Error(sc);
                            CancelUpdateEntities();
                        }
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    break;
                case 3:
                    // On the third and later points, a point whose normal is not parallel to the
                    // second point's normal aborts the whole four-point input. The selection,
                    // rubber band and any preview are all dropped.
                    if (selectPoint.Count >= 3)
                    {
                        var dir = selectPoint[1].Normal ;
                        if (!selectPoint[selectPoint.Count - 1].Normal.IsParallel(dir))
                        {
                            selectPoint.Clear();
                            selectPoint.SetBasePoint();
                            rubberItem.Clear();
                            if (entity != null)
                            {
                                CancelUpdateEntities();
                                entity = null;
                            }
                            break ;
                        }
                    }
                    // Four points are enough to commit. The rubber band is also cleared here,
                    // because only this method draws one.
                    if (selectPoint.Count >= 4)
                    {
                        CreateCubeFourPoint(selectPoint[0], selectPoint[1], selectPoint[2], selectPoint[3]);
                        var sc = new StringCollection() ;
                        if (entity.CheckParameters(sc))
                            FlushUpdateEntities();
                        else
                        {
                            Message.Error(sc);
                            CancelUpdateEntities();
                        }
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                        rubberItem.Clear();
                    }
                    else if (selectPoint.Count == 1)
                        selectPoint.SetBasePoint(selectPoint[0].Point);
                    else
                    {
                        if (entity != null)
                        {
                            CancelUpdateEntities();
                            entity = null;
                        }
                        selectPoint.SetBasePoint();
                    }
                    break ;
            }
            // Runs after every branch so the prompt always matches the new point count.
            SetOperationMessageCube();
        }
        /// <summary>
        /// Picks the prompt text from ProcessType and from how many points have been chosen. For
        /// ProcessType 3 there is one message each for zero, one and two points, and a shared one
        /// for three or more. An unknown ProcessType leaves the current message unchanged.
        /// </summary>
        public void SetOperationMessageCube()
        {
            var p = panel as CubeCreatePanel;
            if (p.ProcessType == 0)
            {
                if (selectPoint.Count == 1)
                    OperationMessage = "対角にあたる､もう一方の頂点を指定します";
                else
                    OperationMessage = "矩形(直方体の下面)の頂点を指定します";
            }
            else if (p.ProcessType == 1)
            {
                if (selectPoint.Count == 1)
                    OperationMessage = "矩形(直方体の下面)の頂点を指定します";
                else
                    OperationMessage = "矩形(直方体の下面)の中心点を指定します";
            }
            else if (p.ProcessType == 2)
                OperationMessage = "直方体を配置する位置を指定します";
            else if (p.ProcessType == 3)
            {
                if (selectPoint.Count == 0)
                    OperationMessage = "直方体の四辺になる位置を４ヶ所､指定します。１点目は､直方体を描き出す位置を指定します。";
                else if (selectPoint.Count == 1)
                    OperationMessage = "２点目は､横のサイズを指定します";
                else if (selectPoint.Count == 2)
                    OperationMessage = "３点目は､縦のサイズを指定します";
                else
                    OperationMessage = "４点目で､縦のサイズを決定します。(この描き方は１､２点目で縦のサイズを､３､４点目で横のサイズを指定してもかまいません)";
            }
        }

        /// <summary>
        /// Builds or updates the cube from two points. For ProcessType 0, p1 and p2 are opposite
        /// corners; otherwise p1 is the centre and p2 a corner. The second point supplies the
        /// layout, viewport, base floor and the plane (Normal and Vector).
        /// </summary>
        public void CreateCubeTwoPoint(SelectedPoint p1, SelectedPoint p2)
        {
            var cube = entity as Cube ;
            CubeCreatePanel p = panel as CubeCreatePanel ;
            // Reusing the pending entity lets repeated mouse moves reshape one preview cube
            // instead of creating a new one each time.
            if (cube == null)
                cube = (Cube)CreateEntity(typeof(Cube)) ;
            cube.SetCommonMode(p2.Layout,p2.Viewport, DesignPanel.ModelMode, p2.BaseFloor);
            cube.PenColor = DesignPanel.Color;
            cube.PenWidth = DesignPanel.Width;
            cube.PenPattern = DesignPanel.Pattern;
            cube.Paint = DesignPanel.Paint ;
            cube.Normal = p2.Normal;
            cube.Vector = p2.Vector;
            // Both points are taken into p2's plane coordinates. Both Z values are then forced to
            // p2's Z, so only the in-plane X and Y differences set the size.
            Matrix m = Matrix.ToPlane(p2.Normal, p2.Vector);
            Matrix mInverse = Matrix.FromPlane(p2.Normal, p2.Vector);
            var pD1 = p1.Point * m;
            var pD2 = p2.Point * m;
            pD1.Z = (p2.Point * m).Z;
            pD2.Z = (p2.Point * m).Z;
            // Example with plane coordinates p1 (0,0) and p2 (3,4). Under ProcessType 0 the cube
            // is 3 wide and 4 high, with BasePoint at the world midpoint of the two points.
            if (p.ProcessType == 0)
            {
                var t = (p1.Point + p2.Point) * 0.5;
                cube.BasePoint = t;
                cube.Width = System.Math.Abs(pD1.X - pD2.X);
                cube.Height = System.Math.Abs(pD1.Y - pD2.Y);
            }
            else
            {
                // Under the centre method the same points give a width of 6 and a height of 8,
                // because p2 is measured from the centre p1 and only covers half of each
                // dimension.
                cube.BasePoint = p1.Point;
                cube.Width = System.Math.Abs(pD1.X - pD2.X) * 2;
                cube.Height = System.Math.Abs(pD1.Y - pD2.Y) * 2;
            }
            // Depth is never derived from the points. It always comes from the panel value.
            cube.Depth = p.Depth;
            cube.LayerID = GetLayerIDAndFloorCheck(cube.BaseFloor);
            var viewport = p2.Viewport;
            // HeightFromZero is set from the point's Z only when the viewport enables height
            // revision and the point has a base floor.
            if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p2.BaseFloor))
                cube.HeightFromZero = p2.Point.Z;
            entity = cube ;
        }
        /// <summary>
        /// Builds the cube for single-point placement. Size comes entirely from the panel, and
        /// ArrangeBaseID selects which part of the cube sits on the point.
        /// </summary>
        public void CreateCubeOnePoint(SelectedPoint centerPoint)
        {
            var cube = entity as Cube ;
            CubeCreatePanel p = panel as CubeCreatePanel ;
            if (cube == null)
                cube = (Cube)CreateEntity(typeof(Cube)) ;
            cube.SetCommonMode(centerPoint.Layout, centerPoint.Viewport,DesignPanel.ModelMode, centerPoint.BaseFloor);
            cube.PenColor = DesignPanel.Color;
            cube.PenWidth = DesignPanel.Width;
            cube.PenPattern = DesignPanel.Pattern;
            cube.Paint = DesignPanel.Paint ;
            cube.ArrangeBaseID = p.ArrBasePosition;
            cube.Normal = centerPoint.Normal;
            cube.Vector = centerPoint.Vector;
            cube.BasePoint = centerPoint.Point;
            cube.Height = p.Height;
            cube.Width = p.Width;
            cube.Depth = p.Depth;
            // The dialog's rotation matrix is applied about the placement point after size and
            // position are set, so the cube turns in place around that point.
            argRotate.BasePoint = centerPoint.Point;
            Matrix m = dialog.RotateMatrix;
            argRotate.RotateMatrix = m;
            cube.Rotate(argRotate);
            cube.LayerID = GetLayerIDAndFloorCheck(cube.BaseFloor);
            var viewport = centerPoint.Viewport;
            if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(centerPoint.BaseFloor))
                cube.HeightFromZero = centerPoint.Point.Z;
            entity = cube ;
        }
        /// <summary>
        /// Builds the cube from four points. p1 and p2 set one side and p3 and p4 the other. The
        /// plane normal comes from p4, and the centre lies on the bisector of the first side.
        /// </summary>
        public void CreateCubeFourPoint(SelectedPoint p1, SelectedPoint p2, SelectedPoint p3, SelectedPoint p4)
        {
            Cube cube = entity as Cube ;
            CubeCreatePanel p = panel as CubeCreatePanel ;
            var normal = p4.Normal ;
            var vec0 = p2.Point - p1.Point ;
            // vector is the unit direction perpendicular to the first side within the plane.
            // vector1 is perpendicular to both vector and the normal, so it runs back along the
            // first side.
            var vec1 = Point.Cross(normal, vec0) ;
            var vector = vec1.UnitVector();
            var vector2 = Point.Cross(vector, normal) ;
            var vector1 = vector2.UnitVector() ;
            // Line l is the bisector through the first side's midpoint. p3 and p4 are projected
            // onto it, and their midpoint becomes the cube centre.
            Line l = default(Line);
            var cp = (p1.Point + p2.Point)/2d ;
            l.S = cp;
            var cp1 = l.S + vector ;
            l.E = cp1;
            var dp3 = l.Project(p3.Point);
            var dp4 = l.Project(p4.Point);
            var centerPoint = (dp3 + dp4) /2d ;
            var vec00 = p2.Point - p1.Point;
            // height comes from p1→p2 and width from p3→p4. Each is the absolute result of
            // Point.Valvavan against the direction of its own side.
            var height = System.Math.Abs(Point.Valvavan(vector1, vec00));
            var vec10 = p4.Point - p3.Point ;
            var width = System.Math.Abs(Point.Valvavan(vector, vec10));
            // The angle test uses the side direction as seen through p4's viewport transform when
            // one exists, so orientation is judged on screen rather than in raw world axes.
            Point chkVector = vector1 ;
            var p4Viewport = p4.Viewport ;
            if (p4Viewport != null)
            {
                var m = p4Viewport.TransformMatrix ;
                chkVector *= m ;
            }
            // The angle is rounded to the nearest quarter turn. For example, 100 gives (100 + 45)
            // / 90 = 1.61, truncated to 1; 30 gives 0.83, truncated to 0.
            int rotateNumber = (int)((ValleLia.Math.Angle.Revise360(chkVector.AngleXY()) + 45) / 90);
            // vector1 is turned back by that many quarter turns about the normal. This snaps the
            // cube's Vector to the quadrant nearest the side's on-screen direction.
            vector1.RotateV(normal, rotateNumber * -90);
            if (cube == null)
                cube = (Cube)CreateEntity(typeof(Cube)) ;
            cube.SetCommonMode(p4.Layout, p4.Viewport, DesignPanel.ModelMode, p4.BaseFloor);
            cube.PenColor = DesignPanel.Color;
            cube.PenWidth = DesignPanel.Width;
            cube.PenPattern = DesignPanel.Pattern;
            cube.Paint = DesignPanel.Paint;
            cube.Normal = normal;
            cube.Vector = vector1;
            cube.BasePoint = centerPoint;
            // An even quarter-turn count keeps the first side as Width. An odd count swaps the
            // sides, so Width takes the p3→p4 extent and Height the p1→p2 extent, matching the
            // rotated Vector.
            var nsurplus = rotateNumber % 2;
            if (nsurplus == 0)
                cube.Width = height;
            else
                cube.Width = width;
            if (nsurplus == 0)
                cube.Height = width;
            else
                cube.Height = height;
            cube.Depth = p.Depth;
            cube.LayerID = GetLayerIDAndFloorCheck(cube.BaseFloor);
            var viewport = p4.Viewport;
            if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p4.BaseFloor))
                cube.HeightFromZero = p4.Point.Z;
            entity = cube ;
        }

        /// <summary>
        /// Prepares octagon prism input. World-mode picking is on only for ProcessType 2, and the
        /// angle pitch is always "X,Y".
        /// </summary>
        public void OnStartOctagonPrism()
        {
            var p = panel as OctagonPrismCreatePanel;
            SetOperationMessageOctagonPrism();
            selectPoint.PointOnWorldMode = p.ProcessType == 2;
            selectPoint.Panel.AnglePitch = "X,Y" ;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Cursor tracking for the octagon prism. It uses the same two-point and one-point split as
        /// the cube, and has no four-point method.
        /// </summary>
        public void OnMovePointOctagonPrism(SelectedPoint tempItem)
        {
            var p = panel as OctagonPrismCreatePanel;
            switch (p.ProcessType)
            {
                case 0:
                case 1:
                    if (selectPoint.Count >= 1) CreateOctagonPrismTwoPoint(selectPoint[0], tempItem);
                    break;
                case 2:
                    CreateOctagonPrismOnePoint(tempItem);
                    break;
            }
            Invalidate();
        }
        /// <summary>
        /// Same commit, validate and reset sequence as the cube's two-point and placement methods,
        /// but building an OctagonPrism.
        /// </summary>
        public void OnSelectChangedPointOctagonPrism()
        {
            var p = panel as OctagonPrismCreatePanel;
            switch (p.ProcessType)
            {
                case 0:
                case 1:
                    if (selectPoint.Count >= 2)
                    {
                        CreateOctagonPrismTwoPoint(selectPoint[0] ,selectPoint[1]);
                        var sc = new StringCollection() ;
                        if (entity.CheckParameters(sc))
                            FlushUpdateEntities();
                        else
                        {
                            Message.Error(sc);
                            CancelUpdateEntities();
                        }
                        Invalidate();
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    else if (selectPoint.Count == 1)
                        selectPoint.SetBasePoint(selectPoint[0].Point);
                    else
                    {
                        if (entity != null)
                        {
                            CancelUpdateEntities();
                            entity = null;
                            Invalidate();
                        }
                        selectPoint.SetBasePoint();
                    }
                    break;
                case 2:
                    if (selectPoint.Count == 1)
                    {
                        CreateOctagonPrismOnePoint(selectPoint[0]);
                        var sc = new StringCollection() ;
                        if (entity.CheckParameters(sc))
                            FlushUpdateEntities();
                        else
                        {
                            Message.Error(sc);
                            CancelUpdateEntities();
                        }
                        entity = null;
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                    }
                    break;
            }
            SetOperationMessageOctagonPrism();
        }
        /// <summary>
        /// The prompts repeat the cube's for ProcessType 0 to 2. Any other ProcessType leaves the
        /// message unchanged.
        /// </summary>
        public void SetOperationMessageOctagonPrism()
        {
            var p = panel as OctagonPrismCreatePanel;
            if (p.ProcessType == 0)
            {
                if (selectPoint.Count == 1)
                    OperationMessage = "対角にあたる､もう一方の頂点を指定します";
                else
                    OperationMessage = "矩形(直方体の下面)の頂点を指定します";
            }
            else if (p.ProcessType == 1)
            {
                if (selectPoint.Count == 1)
                    OperationMessage = "矩形(直方体の下面)の頂点を指定します";
                else
                    OperationMessage = "矩形(直方体の下面)の中心点を指定します";
            }
            else if (p.ProcessType == 2)
                OperationMessage = "直方体を配置する位置を指定します";
        }

        /// <summary>
        /// Builds or updates an octagon prism from two points. Before sizing, p2 is moved so the
        /// shape stays at least as large as the trimmed corners require.
        /// </summary>
        public void CreateOctagonPrismTwoPoint(SelectedPoint p1, SelectedPoint p2)
        {
            var OP = entity as OctagonPrism ;
            OctagonPrismCreatePanel p = panel as OctagonPrismCreatePanel;
            if (OP == null)
                OP = (OctagonPrism)CreateEntity(typeof(OctagonPrism)) ;
            OP.SetCommonMode(p2.Layout, p2.Viewport, DesignPanel.ModelMode, p2.BaseFloor);
            OP.PenColor = DesignPanel.Color;
            OP.PenWidth = DesignPanel.Width;
            OP.PenPattern = DesignPanel.Pattern;
            OP.Paint = DesignPanel.Paint ;
            OP.Normal = p2.Normal;
            OP.Vector = p2.Vector;
            // For diagonal corners, each world X and Y span must be at least twice TrimLength. For
            // example, with TrimLength 5, p1.X = 0 and p2.X = 6, the span 6 is less than 10, so
            // p2.X becomes 10. The push follows the side p2 was already on.
            if (p.ProcessType == 0)
            {
                if ((System.Math.Abs(p1.Point.X - p2.Point.X) - (p.TrimLength * 2.0)) < 0)
                {
                    if (p1.Point.X < p2.Point.X)
                    {
                        p2.Point.X = p1.Point.X + (p.TrimLength * 2.0);
                    }
                    else
                    {
                        p2.Point.X = p1.Point.X - (p.TrimLength * 2.0);
                    }
                }
                if ((System.Math.Abs(p1.Point.Y - p2.Point.Y) - (p.TrimLength * 2.0)) < 0)
                {
                    if (p1.Point.Y < p2.Point.Y)
                    {
                        p2.Point.Y = p1.Point.Y + (p.TrimLength * 2.0);
                    }
                    else
                    {
                        p2.Point.Y = p1.Point.Y - (p.TrimLength * 2.0);
                    }
                }
            }
            else
            {
                // For the centre method, p2 covers only half the shape, so each half-span must be
                // at least TrimLength. With TrimLength 5, p1.Y = 0 and p2.Y = -2, p2.Y becomes -5.
                if ((System.Math.Abs(p1.Point.X - p2.Point.X) - p.TrimLength )< 0)
                {
                    if (p1.Point.X < p2.Point.X)
                    {
                        p2.Point.X = p.TrimLength + p1.Point.X;
                    }
                    else
                    {
                        p2.Point.X = p1.Point.X - p.TrimLength;
                    }
                }
                if ((System.Math.Abs(p1.Point.Y - p2.Point.Y) - p.TrimLength) < 0)
                {
                    if (p1.Point.Y < p2.Point.Y)
                    {
                        p2.Point.Y = p.TrimLength + p1.Point.Y;
                    }
                    else
                    {
                        p2.Point.Y = p1.Point.Y - p.TrimLength;
                    }
                }
            }
            // The clamp above works in world X and Y, while sizing works in p2's plane
            // coordinates. The sizing then follows the cube's two-point rules: the full span for
            // corners, double the span for the centre method.
            Matrix m = Matrix.ToPlane(p2.Normal, p2.Vector);
            Matrix mInverse = Matrix.FromPlane(p2.Normal, p2.Vector);
            var pD1 = p1.Point * m;
            var pD2 = p2.Point * m;
            pD1.Z = (p2.Point * m).Z;
            pD2.Z = (p2.Point * m).Z;

            if (p.ProcessType == 0)
            {
                var t = (p1.Point + p2.Point) * 0.5;
                OP.BasePoint = t;
                OP.Width = System.Math.Abs(pD1.X - pD2.X);
                OP.Height = System.Math.Abs(pD1.Y - pD2.Y);
            }
            else
            {
                OP.BasePoint = p1.Point;
                OP.Width = System.Math.Abs(pD1.X - pD2.X) * 2;
                OP.Height = System.Math.Abs(pD1.Y - pD2.Y) * 2;
            }
            // The trim settings are copied from the panel so the entity's corner cuts match the
            // values used for the clamp.
            OP.TrimRadiusType = p.TrimRadiusType;
            OP.TrimLength = p.TrimLength;
            OP.Depth = p.Depth;
            OP.LayerID = GetLayerIDAndFloorCheck(OP.BaseFloor);
            var viewport = p2.Viewport;
            if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p2.BaseFloor))
                OP.HeightFromZero = p2.Point.Z;
            entity = OP ;
        }
        /// <summary>
        /// Builds the octagon prism for single-point placement. Size and trim come from the panel,
        /// and the dialog rotation is applied about the point.
        /// </summary>
        public void CreateOctagonPrismOnePoint(SelectedPoint centerPoint)
        {
            var OP = entity as OctagonPrism;
            OctagonPrismCreatePanel p = panel as OctagonPrismCreatePanel;
            if (OP == null)
                OP = (OctagonPrism)CreateEntity(typeof(OctagonPrism));
            OP.SetCommonMode(centerPoint.Layout, centerPoint.Viewport, DesignPanel.ModelMode, centerPoint.BaseFloor);
            OP.PenColor = DesignPanel.Color;
            OP.PenWidth = DesignPanel.Width;
            OP.PenPattern = DesignPanel.Pattern;
            OP.Paint = DesignPanel.Paint ;
            OP.ArrangeBaseID = p.ArrBasePosition;
            OP.Normal = centerPoint.Normal;
            OP.Vector = centerPoint.Vector;
            OP.BasePoint = centerPoint.Point;
            OP.Height = p.Height;
            OP.Width = p.Width;
            OP.TrimRadiusType = p.TrimRadiusType;
            OP.TrimLength = p.TrimLength;
            OP.Depth = p.Depth;
            // The rotation is applied last, after every dimension is set.
            argRotate.BasePoint = centerPoint.Point;
            Matrix m = dialog.RotateMatrix;
            argRotate.RotateMatrix = m;
            OP.Rotate(argRotate);
            OP.LayerID = GetLayerIDAndFloorCheck(OP.BaseFloor);
            var viewport = centerPoint.Viewport;
            if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(centerPoint.BaseFloor))
                OP.HeightFromZero = centerPoint.Point.Z;
            entity = OP ;
        }

        /// <summary>
        /// The lean cube has one input method: a single placement point picked in world mode.
        /// </summary>
        public void OnStartCubeLean()
        {
            OperationMessage = "台形体を配置する位置を指定します";
            selectPoint.PointOnWorldMode = true;
        }
        /// <summary>
        /// The preview lean cube follows the cursor before any point is committed.
        /// </summary>
        public void OnMovePointCubeLean(SelectedPoint tempItem)
        {
            CreateCubeLean(tempItem);
            Invalidate();
        }
        /// <summary>
        /// The first committed point places the lean cube, then the cube is validated and flushed
        /// or cancelled. With no points, only a pending preview is cancelled.
        /// </summary>
        public void OnSelectChangedPointCubeLean()
        {
            if (selectPoint.Count >= 1)
            {
                CreateCubeLean(selectPoint[0]);
                var sc = new StringCollection() ;
                if (entity.CheckParameters(sc))
                    FlushUpdateEntities();
                else
                {
                    Message.Error(sc);
                    CancelUpdateEntities();
                }
                Invalidate();
                entity = null;
                selectPoint.Clear();
            }
            else if (entity != null)
            {
                // No points remain, so a leftover preview is dropped. The selection base point is
                // left untouched.
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }
        /// <summary>
        /// Builds or updates the lean cube at one point. Upper and lower widths, heights and
        /// straight settings, plus depth, all come from the panel. Position and plane come from the
        /// point.
        /// </summary>
        public void CreateCubeLean(SelectedPoint p1)
        {
            var Cube = entity as CubeLean ;
            CubeLeanCreatePanel p = panel as CubeLeanCreatePanel ;
            if (Cube == null)
                Cube = (CubeLean)CreateEntity(typeof(CubeLean)) ;
            Cube.SetCommonMode(p1.Layout, p1.Viewport, DesignPanel.ModelMode, p1.BaseFloor);
            Cube.PenColor = DesignPanel.Color;
            Cube.PenWidth = DesignPanel.Width;
            Cube.PenPattern = DesignPanel.Pattern;
            Cube.Paint = DesignPanel.Paint ;
            Cube.ArrangeBaseID = p.ArrBasePosition;
            Cube.Normal = p1.Normal;
            Cube.Vector = p1.Vector;
            Cube.WidthOfUpper = p.WidthOfUpper;
            Cube.HeightOfUpper = p.HeightOfUpper;
            Cube.WidthOfLower = p.WidthOfLower;
            Cube.HeightOfLower = p.HeightOfLower;
            Cube.Depth = p.Depth;
            Cube.BasePoint = p1.Point;
            Cube.StraightOfUpper = p.StraightOfUpper;
            Cube.StraightOfLower = p.StraightOfLower;
            // The dialog rotation is applied about the placement point after all dimensions are
            // set.
            argRotate.BasePoint = p1.Point;
            Matrix m = dialog.RotateMatrix;
            argRotate.RotateMatrix = m;
            Cube.Rotate(argRotate);
            Cube.LayerID = GetLayerIDAndFloorCheck(Cube.BaseFloor);
            var viewport = p1.Viewport;
            if (viewport != null && viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p1.BaseFloor))
                Cube.HeightFromZero = p1.Point.Z;
            entity = Cube ;
        }

        /// <summary>
        /// The bent cube also uses one world-mode placement point.
        /// </summary>
        public void OnStartCubeBend()
        {
            OperationMessage = "折れ曲がった立方体を配置する位置を指定します";
            selectPoint.PointOnWorldMode = true;
        }
        /// <summary>
        /// The cursor point is kept in tempSelectedPoint before the preview is built, so it is
        /// available while the bent cube is shaped.
        /// </summary>
        public void OnMovePointCubeBend(SelectedPoint tempItem)
        {
            tempSelectedPoint = tempItem;
            CreateCubeBend(tempItem);
            Invalidate();
        }
        /// <summary>
        /// Commits the bent cube at the first point, validates it, and resets the state. With no
        /// points, a pending preview is cancelled.
        /// </summary>
        public void OnSelectChangedPointCubeBend()
        {
            if (selectPoint.Count >= 1)
            {
                CreateCubeBend(selectPoint[0]);
                var sc = new StringCollection() ;
                if (entity.CheckParameters(sc))
                    FlushUpdateEntities();
                else
                {
                    Message.Error(sc);
                    CancelUpdateEntities();
                }
                Invalidate();
                entity = null;
                selectPoint.Clear();
                // The stored cursor point is cleared together with the committed entity and
                // selection, ready for the next placement.
                tempSelectedPoint = null;
            }
            else if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }
    }
}
