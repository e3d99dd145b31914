/*
 * Supplies a wall's part in automatic envelopes, its response to linkage notices and command
 * hiding, and its move, rotate, scale, mirror and measure edits. GetAutoEnvelopeData and
 * EnableAutoEnvelopeTarget choose the same shape pair: arcs, rectangles, polygons or circles. The
 * first adds envelope lines for every per-viewport shape pair, and the second tests only the
 * wall's single shape for a possible envelope line. CreateAutoEnvelopeRangeInfo gives the box used
 * to find candidates, and GetEnvelopeData adds primitive lines for walls with many openings. Every
 * edit calls Backup before it changes any field.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;
using Rectangle = ValleLia.Math.Rectangle;
using Circle = ValleLia.Math.Circle;

namespace ValleLia.Entities.Architecture
{
    public partial class AWall : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyAngle, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IOpeningEdit, IFireCompartmentArchitecture
    {
        #region OwnerDrawing

        /// <summary>
        /// Adds envelope lines between this wall and another entity, but only when this wall's
        /// normal is parallel to Z. The entity is matched by exact runtime type, so a subclass of
        /// AWall, APillar or Fixture matches no branch and adds nothing. Each branch loops over
        /// every pair of shapes, because GetArcs, GetRectangles and GetPolygonPointsList return
        /// lists for the viewport and clip setting.
        /// </summary>
        public override void GetAutoEnvelopeData(Viewport viewport, ArchitectureEntity entity, bool clipCheck, EnvelopeData envelopeData)
        {
            if (Normal.IsParallel(Point.ZVector))
            {
                // A standard wall with a nonzero thickness offset adds no lines, whatever the
                // other entity is.
                if (Type == WallType.StandardType && OffsetOfThickness != 0.0)
                {

                }
                else if (entity.GetType() == typeof(AWall))
                {
                    AWall wall = (AWall)entity;
                    if (wall.Normal.IsParallel(Point.ZVector))
                    {
                        if (wall.Type == WallType.StandardType && wall.OffsetOfThickness != 0.0)
                        {

                        }
                        else if (IsShapeArc())
                        {
                            // Arc to arc: both thicknesses go to AddLines, because an arc holds
                            // only the wall's centre curve and not its width.
                            if (wall.IsShapeArc())
                            {
                                foreach (Arc arc1 in GetArcs(viewport, clipCheck))
                                {
                                    foreach (Arc arc2 in wall.GetArcs(viewport, clipCheck))
                                    {
                                        envelopeData.AddLines(arc1, ThicknessOfWall, arc2, wall.ThicknessOfWall);
                                    }
                                }
                            }
                            else
                            {
                                foreach (Arc arc in GetArcs(viewport, clipCheck))
                                {
                                    foreach (PointArray pointArray in wall.GetPolygonPointsList(viewport, clipCheck))
                                    {
                                        envelopeData.AddLines(arc, ThicknessOfWall, pointArray);
                                    }
                                }
                            }
                        }
                        else if (wall.IsShapeArc())
                        {
                            foreach (PointArray pointArray in GetPolygonPointsList(viewport, clipCheck))
                            {
                                foreach (Arc arc in wall.GetArcs(viewport, clipCheck))
                                {
                                    envelopeData.AddLines(pointArray, arc, wall.ThicknessOfWall);
                                }
                            }
                        }
                        else if (CutAngle1 == 0.0 && CutAngle2 == 0.0 && wall.CutAngle1 == 0.0 && wall.CutAngle2 == 0.0)
                        {
                            // Rectangles are used only when neither wall has a cut angle at either
                            // end. Any cut angle makes the outline a general polygon.
                            foreach (Rectangle rectangle1 in GetRectangles(viewport, clipCheck))
                            {
                                foreach (Rectangle rectangle2 in wall.GetRectangles(viewport, clipCheck))
                                {
                                    envelopeData.AddLines(rectangle1, rectangle2);
                                }
                            }
                        }
                        else
                        {
                            foreach (PointArray pointArray1 in GetPolygonPointsList(viewport, clipCheck))
                            {
                                foreach (PointArray pointArray2 in wall.GetPolygonPointsList(viewport, clipCheck))
                                {
                                    envelopeData.AddLines(pointArray1, pointArray2);
                                }
                            }
                        }
                    }
                }
                else if (entity.GetType() == typeof(APillar))
                {
                    APillar pillar = (APillar)entity;
                    // H-type pillars, pillars whose normal is not vertical, and pillars with a
                    // width or height offset add no lines.
                    if(pillar.Type != APillar.PillarType.HType)
                    {
                        if (pillar.Normal.IsParallel(Point.ZVector))
                        {
                            if(pillar.OffsetOfWidth == 0.0 && pillar.OffsetOfHeight == 0.0)
                            {
                                if (IsShapeArc())
                                {
                                    List<Arc> arcs = GetArcs(viewport, clipCheck);
                                    // With an arc wall, a cylinder pillar is passed as its circle
                                    // and every other pillar type as its polygon.
                                    if (pillar.Type == APillar.PillarType.Cylinder)
                                    {
                                        Circle circle = pillar.GetCircle();
                                        foreach (Arc arc in arcs)
                                            envelopeData.AddLines(arc, ThicknessOfWall, circle);
                                    }
                                    else
                                    {
                                        PointArray pointArray = pillar.GetPolygonPoints();
                                        foreach (Arc arc in arcs)
                                            envelopeData.AddLines(arc, ThicknessOfWall, pointArray);
                                    }
                                }
                                else if (pillar.Type == APillar.PillarType.Cylinder)
                                {
                                    Circle circle = pillar.GetCircle();
                                    foreach (PointArray pointArray in GetPolygonPointsList(viewport, clipCheck))
                                    {
                                        envelopeData.AddLines(pointArray, circle);
                                    }
                                }
                                else if (pillar.Type == APillar.PillarType.OrthogonalType)
                                {
                                    // Only this wall's cut angles decide between rectangles and
                                    // polygons here, since the pillar is always a plain rectangle
                                    // or polygon.
                                    if (CutAngle1 == 0.0 && CutAngle2 == 0.0)
                                    {
                                        Rectangle rectangle = pillar.GetRectangle();
                                        foreach (Rectangle itemRectangle in GetRectangles(viewport, clipCheck))
                                        {
                                            envelopeData.AddLines(itemRectangle, rectangle);
                                        }
                                    }
                                    else
                                    {
                                        PointArray pointArray = pillar.GetPolygonPoints();
                                        foreach (PointArray pointArray2 in this.GetPolygonPointsList(viewport, clipCheck))
                                        {
                                            envelopeData.AddLines(pointArray2, pointArray);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (entity.GetType() == typeof(Fixture))
                {
                    Fixture fixture = (Fixture)entity;
                    if(fixture.Normal.IsParallel(Point.ZVector))
                    {
                        // Fixtures are always passed as a polygon with an arc wall. With a
                        // straight wall they are passed as a rectangle or polygon, chosen by this
                        // wall's cut angles.
                        if (IsShapeArc())
                        {
                            List<Arc> arcs = GetArcs(viewport, clipCheck);
                            PointArray pointArray = fixture.GetPolygonPoints();
                            foreach (Arc arc in arcs)
                            {
                                envelopeData.AddLines(arc, ThicknessOfWall, pointArray);
                            }
                        }
                        else
                        {
                            if (CutAngle1 == 0.0 && CutAngle2 == 0.0)
                            {
                                List<Rectangle> rectangles = GetRectangles(viewport, clipCheck);
                                Rectangle rectangle2 = fixture.GetRectangle();
                                foreach (Rectangle rectangle1 in rectangles)
                                {
                                    envelopeData.AddLines(rectangle1, rectangle2);
                                }
                            }
                            else
                            {
                                PointArray pointArray = fixture.GetPolygonPoints();
                                foreach (PointArray pointArray2 in GetPolygonPointsList(viewport, clipCheck))
                                {
                                    envelopeData.AddLines(pointArray2, pointArray);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether an envelope line can be found between this wall and the entity, using
        /// single shapes (GetArc, GetRectangle, GetPolygonPoints) and not the per-viewport lists.
        /// Its branches follow GetAutoEnvelopeData. Any case that reaches no return statement ends
        /// at the final false.
        /// </summary>
        public override Boolean EnableAutoEnvelopeTarget(ArchitectureEntity entity)
        {
            if (!Normal.IsParallel(Point.ZVector))
            {

            }
            else
            {
                // A standard wall with a thickness offset is rejected before the entity type is
                // looked at.
                if (Type == WallType.StandardType && OffsetOfThickness != 0.0)
                {
                    return false;
                }
                    
                if (entity.GetType() == typeof(AWall))
                {
                    AWall wall = (AWall)entity;
                    if (!wall.Normal.IsParallel(Point.ZVector))
                    {
                        
                    }
                    else
                    {
                        if (wall.Type == AWall.WallType.StandardType && wall.OffsetOfThickness != 0.0)
                        {
                            
                        }
                        else if (IsShapeArc())
                        {
                            if (wall.IsShapeArc())
                            {
                                return EnvelopeData.FindEnvelopeLine(GetArc(), ThicknessOfWall, wall.GetArc(), wall.ThicknessOfWall);
                            }
                            else
                            {
                                return EnvelopeData.FindEnvelopeLine(GetArc(), ThicknessOfWall, wall.GetPolygonPoints());
                            }
                        }
                        else if (wall.IsShapeArc())
                        {
                            return EnvelopeData.FindEnvelopeLine(GetPolygonPoints(), wall.GetArc(), wall.ThicknessOfWall);
                        }
                        else if (CutAngle1 == 0.0 && CutAngle2 == 0.0 && wall.CutAngle1 == 0.0 && wall.CutAngle2 == 0.0)
                        {
                            return EnvelopeData.FindEnvelopeLine(GetRectangle(), wall.GetRectangle());
                        }
                        else
                        {
                            return EnvelopeData.FindEnvelopeLine(GetPolygonPoints(), wall.GetPolygonPoints());
                        }
                    }
                }
                else if (entity.GetType() == typeof(APillar))
                {
                    APillar pillar = (APillar)entity;
                    if (pillar.Type != APillar.PillarType.HType)
                    {
                        if (!pillar.Normal.IsParallel(Point.ZVector))
                        {

                        }
                        else
                        {
                            if (pillar.OffsetOfWidth == 0.0 && pillar.OffsetOfHeight == 0.0)
                            {
                                // Same pillar choice as in GetAutoEnvelopeData: a circle for
                                // cylinders, a polygon for other types on an arc wall, and a
                                // rectangle or polygon only for orthogonal pillars on a straight
                                // wall.
                                if (IsShapeArc())
                                {
                                    if (pillar.Type == APillar.PillarType.Cylinder)
                                    {
                                        return EnvelopeData.FindEnvelopeLine(GetArc(), ThicknessOfWall, pillar.GetCircle());
                                    }
                                    else
                                    {
                                        return EnvelopeData.FindEnvelopeLine(GetArc(), ThicknessOfWall, pillar.GetPolygonPoints());
                                    }
                                }
                                else if (pillar.Type == APillar.PillarType.Cylinder)
                                {
                                    return EnvelopeData.FindEnvelopeLine(GetPolygonPoints(), pillar.GetCircle());
                                }
                                else if (pillar.Type == APillar.PillarType.OrthogonalType)
                                {
                                    if (CutAngle1 == 0.0 && CutAngle2 == 0.0)
                                    {
                                        return EnvelopeData.FindEnvelopeLine(GetRectangle(), pillar.GetRectangle());
                                    }
                                    else
                                    {
                                        return EnvelopeData.FindEnvelopeLine(GetPolygonPoints(), pillar.GetPolygonPoints());
                                    }
                                }
                            }
                        }
                    }
                }
                else if (entity.GetType() == typeof(Fixture))
                {
                    Fixture fixture = (Fixture)entity;
                    if (!fixture.Normal.IsParallel(Point.ZVector))
                    {
                        
                    }
                    else
                    {
                        if (IsShapeArc())
                        {
                            return EnvelopeData.FindEnvelopeLine(GetArc(), ThicknessOfWall, fixture.GetPolygonPoints());
                        }
                        else
                        {
                            if (CutAngle1 == 0.0 && CutAngle2 == 0.0)
                            {
                                return EnvelopeData.FindEnvelopeLine(GetRectangle(), fixture.GetRectangle());
                            }
                            else
                            {
                                return EnvelopeData.FindEnvelopeLine(GetPolygonPoints(), fixture.GetPolygonPoints());
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the search box for envelope candidates. Z is narrowed inward by epsilonEnvAuto
        /// and X and Y are widened outward by it. For example, with the lower centre at Z 0, Depth
        /// 3000 and Normal.Z positive, Z runs from eps to 3000-eps. A negative Normal.Z runs from
        /// -3000+eps to -eps.
        /// </summary>
        public override AutoEnvelopeRangeInfo CreateAutoEnvelopeRangeInfo()
        {
            AutoEnvelopeRangeInfo autoEnvelopeRangeInfo = new AutoEnvelopeRangeInfo();
            autoEnvelopeRangeInfo.Entity = this;

            if (Normal.Z < 0.0)
            {
                Point center = CenterPointOfLower;
                autoEnvelopeRangeInfo.Minimum.Z = center.Z - Depth + epsilonEnvAuto;
                autoEnvelopeRangeInfo.Maximum.Z = center.Z - epsilonEnvAuto;
            }
            else
            {
                Point center = CenterPointOfLower;
                autoEnvelopeRangeInfo.Minimum.Z = center.Z + epsilonEnvAuto;
                autoEnvelopeRangeInfo.Maximum.Z = center.Z + Depth - epsilonEnvAuto;
            }

            Point shapeCenter = new Point();
            double offsetOfX;
            double offsetOfY;
            // A standard wall lying exactly along the X or Y axis takes its half sizes straight
            // from breadth and thickness. For example, Vector equal to XVector with breadth 4000
            // and thickness 200 gives offsets 2000 in X and 100 in Y, and YVector swaps them.
            if (Type == WallType.StandardType && (Vector == Point.XVector || Vector == Point.YVector))
            {
                shapeCenter = this.CenterPointOfLower;
                if (Vector == Point.YVector)
                {
                    offsetOfX = ThicknessOfWall * 0.5;
                    offsetOfY = BreadthOfWall * 0.5;
                }
                else
                {
                    offsetOfX = BreadthOfWall * 0.5;
                    offsetOfY = ThicknessOfWall * 0.5;
                }
            }
            else if (IsShapeArc())
            {
                // An arc wall gets a square around the arc centre whose half size is the arc
                // radius plus half the thickness. For example, radius 5000 and thickness 200 give
                // 5100 in both X and Y.
                Arc arc = GetArc();
                double radius = ThicknessOfWall * 0.5 + arc.Radius;
                shapeCenter = arc.Center;
                offsetOfX = radius;
                offsetOfY = radius;
            }
            else
            {
                // Every other wall uses the axis-aligned bounding box of its outline polygon. The
                // polygon is read from index 0, so it must hold at least one point.
                PointArray pointArray = this.GetPolygonPoints();
                Point point = pointArray[0];
                double minX = point.X;
                double maxX = minX;
                double minY = point.Y;
                double maxY = minY;

                for (int i = 1; i < pointArray.Count; i++)
                {
                    Point pt = pointArray[i];
                    double x = pt.X;
                    double y = pt.Y;
                    // The else-if is enough: after the first point minX is never above maxX, so
                    // one value cannot both raise the maximum and lower the minimum.
                    if (x > maxX) maxX = x;
                    else if (x < minX) minX = x;
                    if (y > maxY) maxY = y;
                    else if (y < minY) minY = y;
                }

                shapeCenter.X = (minX + maxX) * 0.5;
                shapeCenter.Y = (minY + maxY) * 0.5;
                offsetOfX = (maxX - minX) * 0.5;
                offsetOfY = (maxY - minY) * 0.5;
            }
            
            double cx = shapeCenter.X;
            autoEnvelopeRangeInfo.Minimum.X = cx - offsetOfX - epsilonEnvAuto;
            double cy = shapeCenter.Y;
            autoEnvelopeRangeInfo.Minimum.Y = cy - offsetOfY - epsilonEnvAuto;
            autoEnvelopeRangeInfo.Maximum.X = cx + offsetOfX + epsilonEnvAuto;
            autoEnvelopeRangeInfo.Maximum.Y = cy + offsetOfY + epsilonEnvAuto;

            return autoEnvelopeRangeInfo;
        }

        /// <summary>
        /// Starts from the base envelope. When the opening count plus the fixture count is above
        /// 10, it adds each line of the wall's primitives. For example, 8 openings and 3 fixtures
        /// give 11, so the lines are added. 8 and 2 give 10, so the base result is returned
        /// unchanged.
        /// </summary>
        public override EnvelopeData GetEnvelopeData(IDrawingSurface drawingSurface)
        {
            EnvelopeData envelopeData = base.GetEnvelopeData(drawingSurface);
            int openingCount = this.GetOpeningCount();
            DbEntities fixtureEntities = this.GetFixtureEntities();
            if (fixtureEntities != null)
            {
                openingCount += fixtureEntities.Count;
            }
            if (openingCount > 10)
            {
                List<Line> lines = new List<Line>();
                GetPrimitives(drawingSurface, true, lines);
                if (lines.Count != 0)
                {
                    // The base result may be null. A new EnvelopeData is made only when there is
                    // at least one line to add.
                    if (envelopeData == null)
                    {
                        envelopeData = new EnvelopeData();
                    }
                    foreach (Line line in lines)
                    {
                        envelopeData.AddLine(line.S, line.E);
                    }
                }
            }
            return envelopeData;
        }

        #endregion

        #region DeleteObserve

        /// <summary>
        /// The base handler always runs first, and its result is returned on every path. An
        /// AutoEnvelope linkage from a Fixture only triggers Backup, so the wall's state is saved
        /// for that notice.
        /// </summary>
        public override Boolean NotifyLinkage(String linkageName, DbEntity senderEntity, String parameter1, String parameter2)
        {
            Boolean ret = base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2);
            if (linkageName.StartsWith("AutoEnvelope"))
            {
                if (!(senderEntity is Fixture))
                {
                    return ret;
                }
                base.Backup();
            }
            return ret;
        }

        /// <summary>
        /// Adds nothing to the base handling of deleted linkages.
        /// </summary>
        public override Boolean NotifyDeletedLinkage(String linkageName, DbEntity senderEntity, String parameter1, String parameter2)
        {
            return base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2);
        }

        #endregion

        #region BasicEdit

        /// <summary>
        /// Hides end points for standard walls and arc points for arc walls. Every other flag and
        /// type pair is not hidden.
        /// </summary>
        public override Boolean IsHideEntityInCommand(ValleLia.Drawing.DrawingResource.HideEntityInCommandFlags flags)
        {
            if (flags == ValleLia.Drawing.DrawingResource.HideEntityInCommandFlags.EndPoint)
            {
                if (Type == WallType.StandardType)
                {
                    return true;
                }
            }
            else if (flags == ValleLia.Drawing.DrawingResource.HideEntityInCommandFlags.ArcPoint)
            {
                if (Type == WallType.ArcType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Interference checks use the wall's own normal and direction vector unchanged.
        /// </summary>
        public override Point GetInterferenceNormal()
        {
            return Normal;
        }

        public override Point GetInterferenceVector()
        {
            return Vector;
        }

        #endregion

        #region IMove

        /// <summary>
        /// Only the base point is translated. Shape sizes, vectors and openings stay as they are,
        /// and manual envelope data is moved to match.
        /// </summary>
        public virtual void Move(MoveArg arg)
        {
            Backup();
            basePoint +=arg.MoveVector;
            MoveManualEnvelopeData(arg);
        }

        #endregion

        #region IRotate

        /// <summary>
        /// Rotates the base point about arg.BasePoint by shifting it to that origin, multiplying by
        /// the matrix and shifting back. The direction vectors are multiplied without any shift.
        /// </summary>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();
            basePoint -=arg.BasePoint;

            basePoint *=arg.RotateMatrix;
            normal *=arg.RotateMatrix;
            vector*=arg.RotateMatrix;
            cutVector1*=arg.RotateMatrix;
            cutVector2*=arg.RotateMatrix;

            basePoint +=arg.BasePoint;
            RotateManualEnvelopeData(arg);
        }

        #endregion

        #region IScale

        /// <summary>
        /// Scales the base point about arg.BasePoint and multiplies every length field and the
        /// openings by the same factor. Vectors are left alone because they give directions only.
        /// </summary>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();
            basePoint -=arg.BasePoint;
            
            basePoint *=arg.Scale;
            depth = arg.Scale * depth;
            breadthOfWall = arg.Scale * breadthOfWall;
            thicknessOfWall = arg.Scale * thicknessOfWall;
            offsetOfDepth = arg.Scale * offsetOfDepth;
            offsetOfThickness = arg.Scale * offsetOfThickness;
            offsetOfArc = arg.Scale * offsetOfArc;

            basePoint +=arg.BasePoint;

            openingList.Scale(arg.Scale);
            ScaleManualEnvelopeData(arg);
        }

        #endregion

        #region IReverse

        /// <summary>
        /// Mirrors the wall about arg.BasePoint. The opening outlines must be read before the
        /// vectors change and written back after, so the mirrored points are stored against the
        /// mirrored frame.
        /// </summary>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();
            Point point;
            basePoint -=arg.BasePoint;

            List<PointArray> openingPointArrays = new List<PointArray>();
            // Both the read and the write-back happen while basePoint is still shifted by
            // arg.BasePoint, so both use the same frame.
            for (Int32 n = 0; n < GetOpeningCount(); n++)
            {
                PointArray pointArray = GetOpeningPoints(n);
                for (Int32 m = 0; m < pointArray.Count; m++)
                {
                    Point pt = pointArray[m];
                    pt.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                    pointArray[m] = pt;
                }
                openingPointArrays.Add(pointArray);
            }

            basePoint.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            // The vector gets the no-argument Reverse first and is then mirrored per axis like the
            // other vectors. The normal and cut vectors get only the mirroring.
            vector.Reverse();
            vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            cutVector1.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            cutVector2.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            // After mirroring, the two cut vectors trade places: cutVector1 takes the mirrored
            // second one, and cutVector2 the mirrored first one.
            point = cutVector2;
            cutVector2 = cutVector1;
            cutVector1 = point;

            for (Int32 i = 0; i < openingPointArrays.Count; i++)
            {
                // A circular opening is rebuilt from the first point of its mirrored array, used
                // as the new centre, and keeps its radius. Other openings get the whole mirrored
                // point list.
                if (openingList.IsCircle(i))
                {
                    Circle circle = GetOpeningEditCircle(i);
                    Point pt = openingPointArrays[i][0];
                    SetOpeningEditCircle(null, i, pt, circle.Radius);
                }
                else
                {
                    SetOpeningPoints(i, openingPointArrays[i]);
                }
            }

            basePoint +=arg.BasePoint;
            // The depth offset changes sign along with the mirror.
            offsetOfDepth = -offsetOfDepth;
            
            ReverseManualEnvelopeData(arg);
        }

        #endregion

        #region ICreatePrimitiveList

        /// <summary>
        /// Builds primitives with no drawing surface passed.
        /// </summary>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            return GetPrimitives(null);
        }

        #endregion

        #region IMeasure

        /// <summary>
        /// Resizes the wall from a measured drag between two named points, returning false when
        /// both names are the same, either parameter is missing, or the axis is not supported.
        /// Backup runs before the parameters are read.
        /// </summary>
        public virtual Boolean MeasureMove(MeasureArg arg)
        {
            if (arg.BasePointName == arg.MovePointName)
            {
                return false;
            }
            
            Backup();
            String tmp = null;
            
            if (!GetParameter(arg.BasePointName, ref tmp))
            {
                return false;
            }
            Point basePoint = Point.Parse(tmp);
            
            if (!GetParameter(arg.MovePointName, ref tmp))
            {
                return false;
            }
            Point movePoint = Point.Parse(tmp);

            // The horizontal outline is modelled as a rectangle at BasePoint: breadth is its
            // width, thickness its height, and Vector and Normal set its orientation.
            Rectangle horizontalRectangle = new Rectangle();
            horizontalRectangle.Center = BasePoint;
            horizontalRectangle.Vector = Vector;
            horizontalRectangle.Normal = Normal;
            horizontalRectangle.Width = BreadthOfWall;
            horizontalRectangle.Height = ThicknessOfWall;

            switch (arg.GetAxisType(Normal, Vector))
            {
                case MeasureArg.AxisTypes.AXIS_X:
                case MeasureArg.AxisTypes.AXIS_Y:
                    if (!arg.MeasureMoveRectangle(ref horizontalRectangle, basePoint, movePoint))
                    {
                        return false;
                    }
                    // Width and height are written back to breadth and thickness, and the adjusted
                    // centre becomes the new base point.
                    BreadthOfWall = horizontalRectangle.Width;
                    ThicknessOfWall = horizontalRectangle.Height;
                    BasePoint = horizontalRectangle.Center;
                    break;
                case MeasureArg.AxisTypes.AXIS_Z:
                    Double depth = 0.0;
                    if (arg.MeasureMoveDepth(horizontalRectangle, ref depth, basePoint, movePoint, false))
                    {
                        // 基点か寸法点が中心点ならば、奥行きの増減分を２倍にする
                        if (arg.BasePointLabel == "CenterPoint" || arg.MovePointLabel == "CenterPoint")
                        {
                            depth = depth * 2.0;
                        }

                        // BasePoint is updated before Depth because the offset needs the old
                        // Depth. For example, with Depth 3000 and new depth 3400, the base moves
                        // 200 against the normal: B-200N+1700N equals B+1500N, so the mid-depth
                        // point stays where it was.
                        if (arg.BasePointLabel == "CenterPoint")
                        {
                            Point offsetPoint = Normal * (Depth - depth) * 0.5;
                            Point newBasePoint = BasePoint + offsetPoint;
                            BasePoint = newBasePoint;
                        }
                        else if (arg.MovePointLabel.EndsWith("OfLower"))
                        {
                            Point offsetPoint = Normal * (Depth - depth);
                            Point newBasePoint = BasePoint + offsetPoint;
                            BasePoint = newBasePoint;
                        }
                        Depth = depth;
                    }
                    break;
                default:
                    return false;
            }
            return true;

        }

        #endregion
    }
}
