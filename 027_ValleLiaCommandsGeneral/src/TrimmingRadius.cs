/*
 * Fillets or chamfers corners, using the panel's choice of a round arc (RadioType 1, Radius) or a
 * straight cut (RadioType 2, Length). Rectangles are each replaced by a group of four corner
 * pieces and four shortened sides. Cubes are each replaced by an octagon prism that carries the
 * trim settings. A pair of line-like entities goes to the inherited TrimmingEntities, and
 * GetTrimmingOffset supplies the cut-back distance and builds the corner arc or line. OnInitialize
 * prepares the panel and newEntities before OnStart runs anything; previews are rebuilt by
 * cancelling pending updates and calling Trimming again, and OnEnter flushes the result and
 * reports rejected entities.
 */
namespace ValleLia.Commands.General
{
    using static ValleLia.Application;
    using ValleLia.Commands;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.General;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using Arc = ValleLia.Entities.General.Arc;
    using Line = ValleLia.Entities.General.Line;
    using Point = ValleLia.Math.Point;
    using Rectangle = ValleLia.Entities.General.Rectangle;

    public class TrimmingRadius : Trimming
    {
        /// <summary>
        /// Entities rejected because the size was negative or too large for them. Trimming
        /// recreates it on every run, so a discarded preview leaves no stale entries, and
        /// ShowErrorMessage empties it after reporting.
        /// </summary>
        private List<CommonEntity> errorList;
        /// <summary>
        /// Collects the entities created for the current source entity. Rectangle trimming clears
        /// it before each rectangle and groups its contents afterwards, so each group holds only
        /// that rectangle's pieces.
        /// </summary>
        private DbEntities newEntities;
        /// <summary>
        /// Created in OnInitialize. Every trimming path reads RadioType, Radius and Length from it,
        /// so it must exist before OnStart or any preview runs.
        /// </summary>
        private TrimmingRadiusPanel panel;

        public TrimmingRadius()
        {
        }

        /// <summary>
        /// Adds a 90° arc of the panel radius around center, copying the rectangle's common
        /// members, Normal and Vector so the arc lies in the rectangle's plane. startAngle,
        /// measured in that plane, picks which quadrant of the circle forms the corner.
        /// </summary>
        private void CreateArc(Point center, double startAngle, Rectangle rectangle)
        {
            Arc entity = (Arc) base.CreateEntity(typeof(Arc));
            entity.CopyCommonMember(rectangle);
            entity.Radius = this.panel.Radius;
            entity.StartAngle = startAngle;
            entity.SweepAngle = 90.0;
            entity.CenterPoint = center;
            Point normal = rectangle.Normal;
            entity.Normal = normal;
            Point vector = rectangle.Vector;
            entity.Vector = vector;
            // The database entity found by the new ID is what gets stored, so Grouping later works
            // on database entities.
            this.newEntities.Add(base.FindEntity(entity.ID));
        }

        /// <summary>
        /// Adds a straight segment from sp to ep with the rectangle's common members; used for both
        /// chamfer cuts and the shortened sides.
        /// </summary>
        private void CreateLine(Point sp, Point ep, Rectangle rectangle)
        {
            Line entity = (Line) base.CreateEntity(typeof(Line));
            entity.CopyCommonMember(rectangle);
            entity.StartPoint = sp;
            entity.EndPoint = ep;
            this.newEntities.Add(base.FindEntity(entity.ID));
        }

        /// <summary>
        /// Copies the cube's size, orientation, base point, arrangement ID, hide flags and custom
        /// properties onto a new octagon prism. The caller deletes the cube afterwards.
        /// </summary>
        private void CreateOctagonPrism(Cube cube)
        {
            OctagonPrism entity = (OctagonPrism) base.CreateEntity(typeof(OctagonPrism));
            Point normal = cube.Normal;
            entity.Normal = normal;
            Point vector = cube.Vector;
            entity.Vector = vector;
            entity.CopyCommonMember(cube);
            entity.Width = cube.Width;
            entity.Height = cube.Height;
            // Arc mode stores TrimRadiusType true with the radius; straight mode stores false with
            // the length.
            if (this.panel.RadioType == 1)
            {
                entity.TrimRadiusType = true;
                entity.TrimLength = this.panel.Radius;
            }
            else
            {
                entity.TrimRadiusType = false;
                entity.TrimLength = this.panel.Length;
            }
            entity.Depth = cube.Depth;
            entity.HideShapeOfLower = cube.HideShapeOfLower;
            entity.HideShapeOfUpper = cube.HideShapeOfUpper;
            entity.ArrangeBaseID = cube.ArrangeBaseID;
            Point basePoint = cube.BasePoint;
            entity.BasePoint = basePoint;
            entity.SetCustomProperties(cube.GetCustomProperties());
            this.newEntities.Add(base.FindEntity(entity.ID));
        }

        /// <summary>
        /// Returns how far each line is cut back from the intersection cross, and creates the arc
        /// or chamfer line that closes the corner. When a viewport is given, the points are in view
        /// space, so lengths are scaled by TransformScale and the new geometry is converted back
        /// with PointToModel and VectorToModel. The returned offset stays in view units.
        /// </summary>
        protected override double GetTrimmingOffset(Point sp1, Point ep1, Point sp2, Point ep2, Point cross, Viewport viewport, SelectEntity selectEntity)
        {
            Line line;
            Arc arc;
            double offset = 0.0;
            Point direction2 = ep2 - sp2;
            Point direction1 = ep1 - sp1;
            // The angle between the two line directions, in degrees, as AngleXY reports it.
            double angle = direction1.AngleXY(direction2);
            if (this.panel.RadioType == 1)
            {
                // Tangent length of a circle of radius r touching both lines: offset =
                // r·tan((180°−θ)/2). For example, with r = 500 and θ = 90° this gives tan 45° = 1
                // and offset 500; with θ = 60° it gives 500·1.732 ≈ 866.
                double tangent = System.Math.Tan((3.1415926535897931 - Angle.ToRadian(angle)) * 0.5);
                offset = this.panel.Radius * tangent;
                if (viewport != null)
                {
                    offset = viewport.TransformScale * offset;
                }
                // The arc takes the common members of the first selected entity only if it is one
                // of the listed types; otherwise it keeps whatever CreateEntity gave it.
                arc = (Arc) base.CreateEntity(typeof(Arc));
                if (selectEntity[0].Entity.GetType() == typeof(Line))
                {
                    Line sourceLine = selectEntity[0].Entity as Line;
                    arc.CopyCommonMember(sourceLine);
                }
                else if (selectEntity[0].Entity.GetType() == typeof(LineArrowed))
                {
                    LineArrowed sourceArrowed = selectEntity[0].Entity as LineArrowed;
                    arc.CopyCommonMember(sourceArrowed);
                }
                else if (selectEntity[0].Entity.GetType() == typeof(Polyline))
                {
                    Polyline sourcePolyline = selectEntity[0].Entity as Polyline;
                    arc.CopyCommonMember(sourcePolyline);
                }
                else if (selectEntity[0].Entity.GetType() == typeof(Xline))
                {
                    Xline sourceXline = selectEntity[0].Entity as Xline;
                    arc.CopyCommonMember(sourceXline);
                }
                else if (selectEntity[0].Entity.GetType() == typeof(InterimLine))
                {
                    InterimLine sourceInterimLine = selectEntity[0].Entity as InterimLine;
                    arc.CopyCommonMember(sourceInterimLine);
                }
                double radius = this.panel.Radius;
                if (viewport != null)
                {
                    radius = viewport.TransformScale * radius;
                }
                // Both directions are reversed, so they point from cross back toward the start
                // points. Their averaged unit vectors give the corner bisector, on which the
                // center lies.
                Point reverse2 = sp2 - ep2;
                Point unit2 = reverse2.UnitVectorXY();
                Point reverse1 = sp1 - ep1;
                Point bisector = (reverse1.UnitVectorXY() + unit2) / 2.0;
                // The center sits at the hypotenuse distance √(r² + offset²) from cross, forming a
                // right triangle with a tangency point. With r = offset = 500 that distance is
                // about 707.1.
                Point centerOffset = bisector.UnitVectorXY() * System.Math.Sqrt(System.Math.Pow(radius, 2.0) + System.Math.Pow(offset, 2.0));
                Point basePoint = cross + centerOffset;
                Point toBase = basePoint - cross;
                // The arc's reference Vector is the cross-to-center direction turned 90°, so the
                // direction from the center back to cross lies at 90° from it.
                Point vector = toBase.UnitVectorXY();
                Point zVector = Point.ZVector;
                vector.RotateZ(90.0);
                if (viewport != null)
                {
                    basePoint = viewport.PointToModel(basePoint);
                    vector = viewport.VectorToModel(vector);
                    zVector = viewport.VectorToModel(zVector);
                }
                arc.BasePoint = basePoint;
                arc.Vector = vector;
                arc.Normal = zVector;
                // Start θ/2 with sweep 180°−θ ends at 180°−θ/2, which is symmetric about that 90°
                // direction and matches the two tangency points. For θ = 90° the arc runs from 45°
                // to 135°. The radius is left unscaled because the arc is stored in model space.
                arc.StartAngle = angle * 0.5;
                arc.SweepAngle = 180.0 - angle;
                arc.Radius = this.panel.Radius;
            }
            else if (this.panel.RadioType == 2)
            {
                // A chamfer cuts back by the fixed Length, independent of the angle between the
                // lines.
                offset = this.panel.Length;
                if (viewport != null)
                {
                    offset = viewport.TransformScale * offset;
                }
                line = (Line) base.CreateEntity(typeof(Line));
                if (selectEntity[0].Entity.GetType() == typeof(Line))
                {
                    Line sourceLine = selectEntity[0].Entity as Line;
                    line.CopyCommonMember(sourceLine);
                }
                else if (selectEntity[0].Entity.GetType() == typeof(LineArrowed))
                {
                    LineArrowed sourceArrowed = selectEntity[0].Entity as LineArrowed;
                    line.CopyCommonMember(sourceArrowed);
                }
                else if (selectEntity[0].Entity.GetType() == typeof(Polyline))
                {
                    Polyline sourcePolyline = selectEntity[0].Entity as Polyline;
                    line.CopyCommonMember(sourcePolyline);
                }
                else if (selectEntity[0].Entity.GetType() == typeof(Xline))
                {
                    Xline sourceXline = selectEntity[0].Entity as Xline;
                    line.CopyCommonMember(sourceXline);
                }
                else if (selectEntity[0].Entity.GetType() == typeof(InterimLine))
                {
                    InterimLine sourceInterimLine = selectEntity[0].Entity as InterimLine;
                    line.CopyCommonMember(sourceInterimLine);
                }
                // Each endpoint steps back from cross along that line's own direction toward its
                // start point. For example, with cross (0,0), a line from (-1000,0) to (0,0) and
                // length 500, the start point is (-500,0).
                Point lineDirection1 = ep1 - sp1;
                Point shift1 = lineDirection1.UnitVectorXY() * offset;
                Point startPoint = cross - shift1;
                line.StartPoint = startPoint;
                Point lineDirection2 = ep2 - sp2;
                Point shift2 = lineDirection2.UnitVectorXY() * offset;
                Point endPoint = cross - shift2;
                line.EndPoint = endPoint;
                if (viewport != null)
                {
                    Point viewStart = line.StartPoint;
                    Point modelStart = viewport.PointToModel(viewStart);
                    line.StartPoint = modelStart;
                    Point viewEnd = line.EndPoint;
                    Point modelEnd = viewport.PointToModel(viewEnd);
                    line.EndPoint = modelEnd;
                }
            }
            return offset;
        }

        /// <summary>
        /// Confirming with Enter from the panel works only when exactly two entities are selected,
        /// which is the line-pair case.
        /// </summary>
        public void Panel_Enter(object sender, EventArgs e)
        {
            if (base.selectEntity.Count == 2)
            {
                this.OnEnter();
            }
        }

        /// <summary>
        /// Enabled when the selection is empty, all rectangles, all cubes, or exactly two of Line,
        /// LineArrowed, Polyline or Xline. A mixed rectangle/cube selection, or any other count of
        /// lines, returns early with the status still disabled.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                if (selectEntity[0].Entity.GetType() == typeof(ValleLia.Entities.General.Rectangle))
                {
                    for (int index = 1; index < selectEntity.Count; index++)
                    {
                        if (selectEntity[index].Entity.GetType() != typeof(ValleLia.Entities.General.Rectangle))
                        {
                            return;
                        }
                    }
                }
                else if (selectEntity[0].Entity.GetType() == typeof(Cube))
                {
                    for (int index = 1; index < selectEntity.Count; index++)
                    {
                        if (selectEntity[index].Entity.GetType() != typeof(Cube))
                        {
                            return;
                        }
                    }
                }
                else if ((selectEntity.Count != 2)
                    || ((selectEntity[0].Entity.GetType() != typeof(Line)) && (selectEntity[0].Entity.GetType() != typeof(LineArrowed)) && (selectEntity[0].Entity.GetType() != typeof(Polyline)) && (selectEntity[0].Entity.GetType() != typeof(Xline)))
                    || ((selectEntity[1].Entity.GetType() != typeof(Line)) && (selectEntity[1].Entity.GetType() != typeof(LineArrowed)) && (selectEntity[1].Entity.GetType() != typeof(Polyline)) && (selectEntity[1].Entity.GetType() != typeof(Xline))))
                {
                    return;
                }
            }
            status.Enabled = true;
        }

        /// <summary>
        /// Without preselection the selection is simply dropped. With preselection it is handed
        /// back as the current SelectItem.
        /// </summary>
        public override void OnEnd()
        {
            if (!base.ObjectStart)
            {
                base.selectEntity.Clear();
            }
            else
            {
                base.SelectItem = (SelectItem) base.selectEntity;
            }
        }

        /// <summary>
        /// Pending preview updates are cancelled first so that only this final run is flushed as a
        /// real change. With preselection the command ends after one commit; otherwise it stays
        /// open for the next pair.
        /// </summary>
        public override void OnEnter()
        {
            if (base.selectEntity.Count == 0)
            {
                base.CommandEnd();
            }
            else
            {
                base.CancelUpdateEntities();
                this.Trimming();
                base.FlushUpdateEntities();
                this.ShowErrorMessage();
                base.selectEntity.Clear();
                if (base.ObjectStart)
                {
                    base.CommandEnd();
                }
            }
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            // Disabled only when the count is neither 0 nor 2 and the first entity is neither a
            // rectangle nor a cube. For example, three lines disable it, while three rectangles or
            // one cube leave it enabled.
            if (((base.selectEntity.Count != 0) && (base.selectEntity.Count != 2)) && ((base.selectEntity[0].Entity.GetType() != typeof(ValleLia.Entities.General.Rectangle)) && (base.selectEntity[0].Entity.GetType() != typeof(Cube))))
            {
                status.Enabled = false;
            }
            else
            {
                status.Enabled = true;
            }
        }

        public override void OnModeChanged()
        {
            // A mode change discards the selection so stale entities are not trimmed.
            base.selectEntity.Clear();
        }

        /// <summary>
        /// ObjectStart records whether entities were already selected when the command began, and
        /// later decides between previewing at once and asking for a selection. cmd must have at
        /// least four items; cmd[3] "Arc" or "Line" forces the mode, and any other value keeps the
        /// panel's current choice.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            base.ObjectStart = selectEntity.Count > 0;
            base.EnterByObjectStart = false;
            TrimmingRadiusPanel panel = new TrimmingRadiusPanel();
            this.panel = panel;
            base.AddPanel(panel, 20);
            if (cmd[3] == "Arc")
            {
                this.panel.RadioType = 1;
            }
            else if (cmd[3] == "Line")
            {
                this.panel.RadioType = 2;
            }
            this.panel.SetEnabled();
            base.selectEntity = selectEntity;
            // Created here because every Trimming run adds to it.
            this.newEntities = new DbEntities();
            return true;
        }

        /// <summary>
        /// The panel's Enter and ValueReseted events are hooked here, so panel edits rebuild the
        /// preview from now on. With preselection the trim is shown at once and only needs
        /// confirming.
        /// </summary>
        public override void OnStart()
        {
            this.panel.Enter += new EventHandler(this.Panel_Enter);
            this.panel.ValueReseted += new EventHandler(this.ValueReseted);
            if (base.ObjectStart)
            {
                this.Trimming();
                base.OperationMessage = "右クリックの｢確定（Enter）｣を選択します";
            }
            else
            {
                base.SelectItem = (SelectItem) base.selectEntity;
                base.OperationMessage = "フィレットする直線を２本選択して、右クリックの｢確定（Enter）｣を選択します";
            }
        }

        /// <summary>
        /// Back undoes the most recent flushed trim when one exists. Otherwise it ends the command,
        /// asking for the original selection to be restored when the command started with one.
        /// </summary>
        public override void OnBack()
        {
            if (base.FlushCount > 0)
            {
                base.Undo();
            }
            else
            {
                if (base.ObjectStart)
                {
                    base.ReSelectOnEnd = true;
                }
                base.CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnSelectChangedEntity()
        {
            // Any change of selection rebuilds the preview the same way a panel edit does.
            this.ValueReseted(null, null);
        }

        /// <summary>
        /// Only these six entity types can be picked while the command runs.
        /// </summary>
        public override bool OnSelectingEntity(ValleLia.Databases.DbEntity entity)
        {
            return (((entity.GetType() == typeof(Line)) || (entity.GetType() == typeof(LineArrowed))) || ((entity.GetType() == typeof(Polyline)) || (entity.GetType() == typeof(Xline)))) || ((entity.GetType() == typeof(ValleLia.Entities.General.Rectangle)) || (entity.GetType() == typeof(Cube)));
        }

        /// <summary>
        /// The context menu gets a separate panel linked to this.panel through InitContextPanel, so
        /// edits made there are passed to the main panel.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            TrimmingRadiusPanel panel = new TrimmingRadiusPanel();
            panel.InitContextPanel(this.panel);
            contextForm.Panel = panel;
        }

        /// <summary>
        /// Entities of other types in errorList are not counted, so they produce no message.
        /// </summary>
        private void ShowErrorMessage()
        {
            if (this.errorList != null)
            {
                int count = 0;
                int rectangleCount = 0;
                foreach (CommonEntity entity in this.errorList)
                {
                    if (entity is Cube)
                    {
                        count++;
                    }
                    else if (entity is ValleLia.Entities.General.Rectangle)
                    {
                        rectangleCount++;
                    }
                }
                if (rectangleCount > 0)
                {
                    ValleLia.Application.Message.Error(string.Format("{0}個の長方形をフィレットできませんでした。", rectangleCount.ToString()));
                }
                if (count > 0)
                {
                    // Cubes and rectangles are counted and reported separately.
                    ValleLia.Application.Message.Error(string.Format("{0}個の直方体をフィレットできませんでした。", count.ToString()));
                }
                this.errorList.Clear();
            }
        }

        /// <summary>
        /// The type of the first selected entity decides the path for the whole selection. Other
        /// entries that do not match are skipped by the as casts in the rectangle and cube loops.
        /// Line trimming needs at least two entities.
        /// </summary>
        private void Trimming()
        {
            this.errorList = new List<CommonEntity>();
            if (base.selectEntity.Count != 0)
            {
                if (base.selectEntity[0].Entity.GetType() == typeof(ValleLia.Entities.General.Rectangle))
                {
                    this.TrimmingRectangle();
                }
                else if (base.selectEntity[0].Entity.GetType() == typeof(Cube))
                {
                    this.TrimmingCube();
                }
                else if (base.selectEntity.Count > 1)
                {
                    this.TrimmingEntities();
                }
            }
        }

        /// <summary>
        /// Each cube is checked on its own. A negative size, or a diameter 2·size reaching the
        /// width or height, rejects that cube while the others proceed. For example, with width
        /// 1000 a size of 500 is rejected (1000 ≥ 1000) and a size of 499 is accepted.
        /// </summary>
        private void TrimmingCube()
        {
            for (int index = 0; index < base.selectEntity.Count; index++)
            {
                Cube entity = base.selectEntity[index].Entity as Cube;
                if (entity != null)
                {
                    double radius;
                    if (this.panel.RadioType == 1)
                    {
                        radius = this.panel.Radius;
                    }
                    else
                    {
                        radius = this.panel.Length;
                    }
                    if (radius < 0.0)
                    {
                        this.errorList.Add(entity);
                    }
                    else
                    {
                        double diameter = radius * 2.0;
                        if ((diameter >= entity.Width) || (diameter >= entity.Height))
                        {
                            this.errorList.Add(entity);
                        }
                        else
                        {
                            this.newEntities.Clear();
                            this.CreateOctagonPrism(entity);
                            entity.Delete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Vector and YVector are the rectangle's own axes. Each X point lies offset in from a
        /// corner along the width, and each Y point lies offset in from it along the height, so the
        /// pieces follow a rotated rectangle correctly. Negative or oversized offsets add the
        /// rectangle to errorList and skip it.
        /// </summary>
        private void TrimmingRectangle()
        {
            for (int index = 0; index < base.selectEntity.Count; index++)
            {
                ValleLia.Entities.General.Rectangle entity = base.selectEntity[index].Entity as ValleLia.Entities.General.Rectangle;
                if (entity != null)
                {
                    Point vector = entity.Vector;
                    Point yVector = entity.YVector;
                    double offset = (this.panel.RadioType == 1) ? this.panel.Radius : this.panel.Length;
                    if ((offset < 0.0) || ((offset * 2.0) >= entity.Width) || ((offset * 2.0) >= entity.Height))
                    {
                        this.errorList.Add(entity);
                        continue;
                    }
                    Point topRightX = entity.RightTopPoint - (vector * offset);
                    Point topLeftX = entity.LeftTopPoint + (vector * offset);
                    Point bottomLeftX = entity.LeftBottomPoint + (vector * offset);
                    Point bottomRightX = entity.RightBottomPoint - (vector * offset);
                    Point topRightY = entity.RightTopPoint - (yVector * offset);
                    Point topLeftY = entity.LeftTopPoint - (yVector * offset);
                    Point bottomLeftY = entity.LeftBottomPoint + (yVector * offset);
                    Point bottomRightY = entity.RightBottomPoint + (yVector * offset);
                    this.newEntities.Clear();
                    if (this.panel.RadioType == 1)
                    {
                        // Each arc center is the X point moved inward by offset along Y, placing
                        // it offset from both adjacent sides. Start angles 0, 90, 180 and 270 give
                        // the top-right, top-left, bottom-left and bottom-right quadrants.
                        Point topRightCenter = topRightX - (yVector * offset);
                        this.CreateArc(topRightCenter, 0.0, entity);
                        Point topLeftCenter = topLeftX - (yVector * offset);
                        this.CreateArc(topLeftCenter, 90.0, entity);
                        Point bottomLeftCenter = bottomLeftX + (yVector * offset);
                        this.CreateArc(bottomLeftCenter, 180.0, entity);
                        Point bottomRightCenter = bottomRightX + (yVector * offset);
                        this.CreateArc(bottomRightCenter, 270.0, entity);
                    }
                    else
                    {
                        // Each chamfer joins a corner's X point to its Y point, cutting the corner
                        // at 45° in the rectangle's axes.
                        this.CreateLine(topRightX, topRightY, entity);
                        this.CreateLine(topLeftX, topLeftY, entity);
                        this.CreateLine(bottomLeftX, bottomLeftY, entity);
                        this.CreateLine(bottomRightX, bottomRightY, entity);
                    }
                    // The four straight sides run between the trimmed points. The check above keeps
                    // 2·offset inside the rectangle.
                    this.CreateLine(topRightX, topLeftX, entity);
                    this.CreateLine(topLeftY, bottomLeftY, entity);
                    this.CreateLine(bottomLeftX, bottomRightX, entity);
                    this.CreateLine(bottomRightY, topRightY, entity);
                    // The four corners and four sides become one group, and the source rectangle
                    // is deleted only after its replacement exists.
                    base.Grouping(this.newEntities);
                    entity.Delete();
                }
            }
        }

        /// <summary>
        /// The previous preview is discarded before recomputing, so changing a value does not stack
        /// results.
        /// </summary>
        private void ValueReseted(object sender, EventArgs e)
        {
            base.CancelUpdateEntities();
            this.Trimming();
        }
    }
}
