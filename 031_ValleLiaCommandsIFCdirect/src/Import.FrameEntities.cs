/*
 * Turns IFC sweep-shaped items into native architectural entities (walls, beams, roofs, pillars,
 * floors, ceilings and footings), and adds a wall opening sized from an entity's overall width and
 * height. Each Create method first rejects items that are not sweeps, or whose non-empty sweep
 * direction is not parallel to the profile normal (circular pillars are the exception), by
 * returning null. It then creates the entity through CreateEntity and fills its axes, base point
 * and sizes from the item or from its bottom rectangle. All of them end the same way: pen and CG
 * colour, zero pen width and pattern, paint flag, base floor name, and a layer from
 * GetCreateLayerCategory and GetIfcLayerID. Walls, roofs, floors and ceilings can also take
 * openings; if that fails, the new entity is deleted and null is returned.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using static ValleLia.Drawing.Layer;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Web;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Commands.IFCdirect
{
    public partial class Import : ValleLia.Commands.DWGdirect.Import
    {
        /// <summary>
        /// Builds an AWall from an Arc, Rectangle or Trapezoid sweep and returns null for anything
        /// else. failureAdded is only ever set to true here, and only when AddOpeningAndFixture
        /// fails, so the caller can tell a rejected shape (null, flag unchanged) from a wall that
        /// was built and then discarded.
        /// </summary>
        private Entity CreateAWall(IfcEntity ifcEntity, IfcShapeItem item, IfcRelVoidsItems ifcRelVoidsItems, ref bool failureAdded)
        {
            Entity entity3;
            if (item.ShapeType != IfcShapeItem.ShapeTypes.Sweep)
            {
                return null;
            }
            // Walls, beams, roofs, floors, ceilings and footings all share this test: an oblique
            // extrusion, meaning a sweep vector that is present but not parallel to the profile
            // normal, is not converted.
            if (!item.SweepVector.IsEmpty() && !Point.IsParallel(item.SweepVector, item.Normal))
            {
                GC.KeepAlive(this);
                return null;
            }
            IfcShapeItem.SweepTypes sweepType = item.SweepType;
            if (sweepType != IfcShapeItem.SweepTypes.Arc && sweepType != IfcShapeItem.SweepTypes.Rectangle && sweepType != IfcShapeItem.SweepTypes.Trapezoid)
            {
                return null;
            }
            // From here on the entity exists in the database, so any later rejection has to call
            // Delete rather than just return null.
            AWall entity = (AWall) this.CreateEntity(typeof(AWall));
            Rectangle arrBottomRectangle = item.GetBottomPlane();
            if (item.SweepType == IfcShapeItem.SweepTypes.Arc)
            {
                entity.Type = AWall.WallType.WallOfArcType;
                entity.Normal = item.Normal;
                // An arc wall is described by its chord. For example, S=(0,0,0) and E=(4,0,0) give
                // Vector (1,0,0), BasePoint (2,0,0) and BreadthOfWall 4.
                entity.Vector = (item.Arc.E - item.Arc.S).UnitVector();
                entity.BasePoint = (item.Arc.S + item.Arc.E) * 0.5;
                entity.BreadthOfWall = item.Arc.S.Distance(item.Arc.E);
                entity.ThicknessOfWall = item.Width;
                // OffsetOfArc starts as the distance of the arc's middle point from the S–E chord
                // and is then given a sign.
                entity.OffsetOfArc = Line.Distance(item.Arc.S, item.Arc.E, item.Arc.Middle);
                Point basePoint = entity.BasePoint;
                // The sign of Point.Valvavan between YVector and the direction from the chord
                // midpoint to the arc middle decides which side the bulge is on. A negative value
                // negates OffsetOfArc, so the side is carried by the sign alone.
                double midpointSide = Point.Valvavan(entity.YVector, (item.Arc.Middle - basePoint).UnitVector());
                if (midpointSide < 0.0)
                {
                    entity.OffsetOfArc = -entity.OffsetOfArc;
                }
                entity.Depth = item.SweepDepth;
                this.importSettings.WriteLog(",,,Create WallOfArcType,");
            }
            else
            {
                // Every wall class except exactly "IfcWallStandardCase" goes through the
                // re-orientation block below. adjustAxes starts equal to it, but the trapezoid
                // branch clears it so that such walls get only the downward-normal flip.
                bool notStandardCase = ifcEntity.EntityClass != "IfcWallStandardCase";
                bool adjustAxes = notStandardCase;
                if (item.SweepType == IfcShapeItem.SweepTypes.Trapezoid)
                {
                    // These are the four trapezoid corners: the bottom edge has length Width
                    // centred on BasePoint, and the top edge, Height away along Cross(Normal,
                    // vector), has length Width2 shifted by OffsetOfXVector. With Width 4, Width2
                    // 2, offset 0.5 and Height 2, the positions along vector are -2 and 2 for
                    // point and point2, and -0.5 and 1.5 for point12 and point11.
                    Point vector = item.Vector;
                    Point point4 = (Point.Cross(item.Normal, vector).UnitVector() * item.Height) * 0.5;
                    Point point5 = (vector * item.Width) * 0.5;
                    Point point = (item.BasePoint - point5) - point4;
                    Point point6 = (Point.Cross(item.Normal, vector).UnitVector() * item.Height) * 0.5;
                    Point point3 = (vector * item.Width) * 0.5;
                    Point point2 = (item.BasePoint + point3) - point6;
                    Point point7 = (Point.Cross(item.Normal, vector).UnitVector() * item.Height) * 0.5;
                    Point point13 = (vector * ((item.Width2 * 0.5) - item.OffsetOfXVector)) * -1.0;
                    Point point12 = item.BasePoint + point13 + point7;
                    Point point8 = (Point.Cross(item.Normal, vector).UnitVector() * item.Height) * 0.5;
                    Point point14 = (vector * ((item.Width2 * 0.5) + item.OffsetOfXVector)) * 1.0;
                    Point point11 = item.BasePoint + point14 + point8;
                    // point17 is whichever left corner has the smaller Point.Valvavan value
                    // against vector, and point16 is whichever right corner has the larger one.
                    // The wall spans between these outermost corners.
                    Point point17 = (Point.Valvavan(point, vector) < Point.Valvavan(point12, vector)) ? point : point12;
                    Point point16 = (Point.Valvavan(point2, vector) > Point.Valvavan(point11, vector)) ? point2 : point11;
                    // The left side edge runs point→point12 and the right side edge runs
                    // point11→point2. Crossing each with Normal gives the unit cut vectors stored
                    // below as CutVector1 and CutVector2, which describe the slanted ends.
                    Point point15 = point12 - point;
                    Point vector2 = Point.Cross(item.Normal, point15).UnitVector();
                    Point point18 = point2 - point11;
                    Point vector3 = Point.Cross(item.Normal, point18).UnitVector();
                    entity.Type = AWall.WallType.WallNormalType;
                    entity.Normal = item.Normal;
                    entity.Vector = item.Vector;
                    Point crossVector = Point.Cross(item.Normal, vector).UnitVector();
                    // BasePoint combines the centre of the outermost corners, taken through
                    // vector, with item.BasePoint taken through crossVector and Normal (org).
                    Point org = (crossVector * Point.Valvavan(item.BasePoint, crossVector)) + (item.Normal * Point.Valvavan(item.BasePoint, item.Normal));
                    Point center = (point16 + point17) * 0.5;
                    entity.BasePoint = (vector * Point.Valvavan(center, vector)) + org;
                    Point point10 = point16 - point17;
                    // The breadth is the Point.Valvavan of the outermost-corner span against
                    // vector, and the thickness is the trapezoid's Height rather than a width.
                    entity.BreadthOfWall = Point.Valvavan(point10, vector);
                    entity.ThicknessOfWall = item.Height;
                    entity.Depth = item.SweepDepth;
                    entity.CutVector1 = vector2;
                    entity.CutVector2 = vector3;
                    // Stops the axis and dimension swaps below from touching a trapezoid wall,
                    // whose axes and cut vectors have already been set from the item.
                    adjustAxes = false;
                }
                else
                {
                    // For a Rectangle sweep, the wall's frame and sizes are copied directly from
                    // the bottom-plane rectangle, and no arc offset is used.
                    entity.Type = AWall.WallType.WallNormalType;
                    entity.Normal = arrBottomRectangle.Normal;
                    entity.Vector = arrBottomRectangle.Vector;
                    entity.BasePoint = arrBottomRectangle.Center;
                    entity.BreadthOfWall = arrBottomRectangle.Width;
                    entity.ThicknessOfWall = arrBottomRectangle.Height;
                    entity.OffsetOfArc = 0.0;
                    entity.Depth = item.SweepDepth;
                }
                // The wall's frame is copied into locals and reworked here, then written back at
                // the end. Note that yVector holds entity.Vector and point55 holds entity.YVector.
                if (notStandardCase)
                {
                    Point yVector = entity.Vector;
                    Point point55 = entity.YVector;
                    Point normal = entity.Normal;
                    Point point53 = entity.BasePoint;
                    double wallBreadth = entity.BreadthOfWall;
                    double wallThickness = entity.ThicknessOfWall;
                    double depth = entity.Depth;
                    // Each angle is the absolute value of Angle.ReviseHalf of the axis's angle to
                    // ZVector. A smaller value means that axis is closer to the Z axis.
                    double vectorAngle = System.Math.Abs(Angle.ReviseHalf(Point.ZVector.Angle(entity.Vector)));
                    double yVectorAngle = System.Math.Abs(Angle.ReviseHalf(Point.ZVector.Angle(entity.YVector)));
                    double normalAngle = System.Math.Abs(Angle.ReviseHalf(Point.ZVector.Angle(entity.Normal)));
                    if (adjustAxes)
                    {
                        // When Vector or YVector lies closer to Z than Normal does, the closer of
                        // the two is swapped into Normal, so that Normal becomes the most vertical
                        // axis. The matching dimension is swapped with Depth.
                        if ((vectorAngle < normalAngle) || (yVectorAngle < normalAngle))
                        {
                            if (vectorAngle < yVectorAngle)
                            {
                                // Normal swaps with Vector and breadth swaps with depth. YVector
                                // is rebuilt from the new pair, and the base point is moved by
                                // half the new breadth along the new Vector and half the new depth
                                // against the new Normal.
                                Calc.Swap<Point>(ref normal, ref yVector);
                                Calc.Swap<double>(ref depth, ref wallBreadth);
                                point55 = Point.Cross(normal, yVector).UnitVector();
                                Point basePoint = ((yVector * wallBreadth) * 0.5) + ((-normal * depth) * 0.5);
                                point53 += basePoint;
                            }
                            else
                            {
                                // Normal swaps with YVector and thickness swaps with depth. Vector
                                // is rebuilt as the negated cross product, and the base point is
                                // moved by half the new thickness along the new YVector and half
                                // the new depth against the new Normal.
                                Calc.Swap<Point>(ref normal, ref point55);
                                Calc.Swap<double>(ref depth, ref wallThickness);
                                yVector = -Point.Cross(normal, point55).UnitVector();
                                Point vector = ((point55 * wallThickness) * 0.5) + ((-normal * depth) * 0.5);
                                point53 += vector;
                            }
                        }
                        // Keeps breadth at least as large as thickness by turning the plan axes a
                        // quarter turn. For example, breadth 0.2 and thickness 5 become breadth 5
                        // and thickness 0.2, with Vector set to the old YVector and YVector set to
                        // minus the old Vector.
                        if (wallBreadth < wallThickness)
                        {
                            Calc.Swap<double>(ref wallBreadth, ref wallThickness);
                            Point point20 = yVector;
                            yVector = point55;
                            point55 = -point20;
                        }
                    }
                    // A downward normal is reversed and the base point is moved by depth against
                    // the flipped normal. For example, normal (0,0,-1), depth 3 and base z=10
                    // become normal (0,0,1) and base z=7.
                    if (normal.Z < 0.0)
                    {
                        normal.Reverse();
                        point55 = Point.Cross(normal, yVector).UnitVector();
                        Point point54 = normal * depth;
                        point53 -= point54;
                    }
                    // Only Normal and Vector are stored; point55 is used just to build the
                    // base-point offsets above.
                    entity.Normal = normal;
                    entity.Vector = yVector;
                    entity.BasePoint = point53;
                    entity.BreadthOfWall = wallBreadth;
                    entity.ThicknessOfWall = wallThickness;
                    entity.Depth = depth;
                }
            }
            // This styling and layer block is repeated in every Create method: colours come from
            // the item, pen width and pattern are forced to 0, and the paint flag comes from the
            // IFC entity.
            entity.PenColor = this.GetDrawColor(item);
            entity.CGColor = this.GetCGColor(item);
            entity.PenWidth = 0;
            entity.PenPattern = 0;
            entity.Paint = this.GetPaintFlag(ifcEntity);
            entity.BaseFloorName = item.BaseFloorName;
            bool boolIfcLayer = false;
            // GetCreateLayerCategory may set boolIfcLayer through its ref argument. The layer is
            // marked as a plot target only when the category stays Basic.
            LayerCategory createLayerCategory = this.GetCreateLayerCategory(ifcEntity, LayerCategory.Basic, ref boolIfcLayer);
            bool boolPlotTarget = createLayerCategory == LayerCategory.Basic;
            entity.LayerID = this.GetIfcLayerID(ifcEntity, item, false, createLayerCategory, boolPlotTarget, boolIfcLayer);
            // Openings and fixtures are only attached when void relations exist. If attaching them
            // fails, the whole wall is dropped and the failure is reported through failureAdded.
            if ((ifcRelVoidsItems != null) && !this.AddOpeningAndFixture(ifcEntity, entity, ifcRelVoidsItems))
            {
                failureAdded = true;
                entity.Delete();
                entity = null;
            }
            GC.KeepAlive(this);
            entity3 = entity;
            return entity3;
        }

        /// <summary>
        /// Builds an ABeam from an HShape or Rectangle sweep. The sweep direction becomes the
        /// beam's length axis, and no openings are handled.
        /// </summary>
        private Entity CreateABeam(IfcEntity ifcEntity, IfcShapeItem item)
        {
            if (item.ShapeType != IfcShapeItem.ShapeTypes.Sweep)
            {
                return null;
            }
            if (!item.SweepVector.IsEmpty() && !Point.IsParallel(item.SweepVector, item.Normal))
            {
                GC.KeepAlive(this);
                return null;
            }
            IfcShapeItem.SweepTypes sweepType = item.SweepType;
            if (sweepType != IfcShapeItem.SweepTypes.HShape && sweepType != IfcShapeItem.SweepTypes.Rectangle)
            {
                return null;
            }
            ABeam entity = (ABeam)this.CreateEntity(typeof(ABeam));
            Rectangle rectangle = item.GetBottomPlane();
            // For a Rectangle profile whose Vector is more vertical than its YVector, YVector
            // becomes the Vector and Width and Height are exchanged, so that the profile's Vector
            // stays the more horizontal axis.
            if ((item.SweepType == IfcShapeItem.SweepTypes.Rectangle) && (System.Math.Abs(rectangle.Vector.Z) > System.Math.Abs(rectangle.YVector.Z)))
            {
                Point vector = rectangle.YVector;
                rectangle.Vector = vector;
                double width = rectangle.Width;
                rectangle.Width = rectangle.Height;
                rectangle.Height = width;
            }
            // If the profile's YVector points downward, the profile's Vector is negated.
            if (rectangle.YVector.Z < 0.0)
            {
                Point point3 = -rectangle.Vector;
                rectangle.Vector = point3;
            }
            // The beam's Normal is the profile's YVector and its Vector is the profile's sweep
            // normal. BasePoint then moves half the Height along YVector and half the sweep depth
            // along the sweep normal. For example, centre (0,0,0), Height 0.6, depth 8, YVector
            // (0,0,1) and normal (1,0,0) give BasePoint (4,0,0.3).
            entity.Normal = rectangle.YVector;
            entity.Vector = rectangle.Normal;
            entity.BasePoint = rectangle.Center;
            Point point = rectangle.YVector * (rectangle.Height * 0.5);
            Point point2 = entity.BasePoint + point;
            entity.BasePoint = point2;
            Point point5 = rectangle.Normal * (item.SweepDepth * 0.5);
            Point point4 = entity.BasePoint + point5;
            entity.BasePoint = point4;
            // Breadth and back come from the profile's Width and Height, and Length comes from the
            // sweep depth.
            entity.BreadthOfBeam = rectangle.Width;
            entity.BackOfBeam = rectangle.Height;
            entity.Length = item.SweepDepth;
            // Only an H profile sets a beam type and its web and flange thicknesses. A rectangular
            // beam keeps whatever Type CreateEntity gave it.
            if (item.SweepType == IfcShapeItem.SweepTypes.HShape)
            {
                entity.Type = ABeam.BeamType.IBeamType;
                entity.WebThickness = item.FlangeWidth;
                entity.FlangeThickness = item.FlangeHeight;
            }
            entity.PenColor = this.GetDrawColor(item);
            entity.CGColor = this.GetCGColor(item);
            entity.PenWidth = 0;
            entity.PenPattern = 0;
            entity.Paint = this.GetPaintFlag(ifcEntity);
            entity.BaseFloorName = item.BaseFloorName;
            bool boolIfcLayer = false;
            LayerCategory createLayerCategory = this.GetCreateLayerCategory(ifcEntity, LayerCategory.Basic, ref boolIfcLayer);
            bool boolPlotTarget = createLayerCategory == LayerCategory.Basic;
            entity.LayerID = this.GetIfcLayerID(ifcEntity, item, false, createLayerCategory, boolPlotTarget, boolIfcLayer);
            GC.KeepAlive(this);
            return entity;
        }

        /// <summary>
        /// Builds an ARoof from any sweep profile, using the bottom outline as its boundary and
        /// each inner loop as an opening. Its BasePoint always ends on the bottom face.
        /// </summary>
        private Entity CreateARoof(IfcEntity ifcEntity, IfcShapeItem item, IfcRelVoidsItems ifcRelVoidsItems, ref bool failureAdded)
        {
            Entity entity2;
            if (item.ShapeType != IfcShapeItem.ShapeTypes.Sweep)
            {
                return null;
            }
            if (!item.SweepVector.IsEmpty() && !Point.IsParallel(item.SweepVector, item.Normal))
            {
                GC.KeepAlive(this);
                return null;
            }
            ARoof entity = (ARoof) this.CreateEntity(typeof(ARoof));
            item.GetBottomPlane();
            // A downward normal is flipped on the item itself, so GetIfcLayerID and any later user
            // of this item see the upward normal. The base point is then moved back by the sweep
            // depth. For example, base z=10, depth 0.3 and normal (0,0,-1) give base z=9.7 with an
            // upward normal.
            if (item.Normal.Z < 0.0)
            {
                item.Normal *= -1.0;
                Point point = item.Normal * item.SweepDepth;
                Point point3 = item.BasePoint - point;
                entity.BasePoint = point3;
            }
            else
            {
                entity.BasePoint = item.BasePoint;
            }
            entity.Normal = item.Normal;
            entity.Vector = item.Vector;
            entity.Thickness = item.SweepDepth;
            entity.NormalOfUpper = item.Normal;
            entity.Type = ARoof.RoofType.RoofNormalType;
            // The outline comes from the item's bottom lines. Thickness carries the sweep depth,
            // and the upper-face normal equals Normal.
            entity.SetPoints(item.LinesBottom);
            entity.PenColor = this.GetDrawColor(item);
            entity.CGColor = this.GetCGColor(item);
            entity.PenWidth = 0;
            entity.PenPattern = 0;
            entity.Paint = this.GetPaintFlag(ifcEntity);
            entity.BaseFloorName = item.BaseFloorName;
            bool boolIfcLayer = false;
            LayerCategory createLayerCategory = this.GetCreateLayerCategory(ifcEntity, LayerCategory.Basic, ref boolIfcLayer);
            bool boolPlotTarget = createLayerCategory == LayerCategory.Basic;
            entity.LayerID = this.GetIfcLayerID(ifcEntity, item, false, createLayerCategory, boolPlotTarget, boolIfcLayer);
            // Every inner loop of the profile is added as an opening before the opening check
            // below.
            using (IEnumerator<PointArray> enumerator = item.InnerLines.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    PointArray current = enumerator.Current;
                    entity.AddOpening(current);
                }
            }
            // An invalid opening deletes the roof without setting failureAdded. Only a failure in
            // AddOpeningAndFixture is reported to the caller through that flag.
            if (entity.IsOpeningError())
            {
                entity.Delete();
                entity = null;
            }
            else if ((ifcRelVoidsItems != null) && !this.AddOpeningAndFixture(ifcEntity, entity, ifcRelVoidsItems))
            {
                failureAdded = true;
                entity.Delete();
                entity = null;
            }
            GC.KeepAlive(this);
            entity2 = entity;
            return entity2;
        }

        /// <summary>
        /// Builds an APillar from a Circle, HShape, Rectangle or OShape sweep. It is the only
        /// builder that accepts an oblique sweep, and only for circles.
        /// </summary>
        private Entity CreateAPillar(IfcEntity ifcEntity, IfcShapeItem item)
        {
            if (item.ShapeType != IfcShapeItem.ShapeTypes.Sweep)
            {
                return null;
            }
            // Unlike the other builders, a circular profile passes even when its sweep vector is
            // not parallel to the normal. That lean is converted further down.
            if (!item.SweepVector.IsEmpty() && !Point.IsParallel(item.SweepVector, item.Normal) && item.SweepType != IfcShapeItem.SweepTypes.Circle)
            {
                GC.KeepAlive(this);
                return null;
            }
            IfcShapeItem.SweepTypes sweepType = item.SweepType;
            if (sweepType != IfcShapeItem.SweepTypes.Circle && sweepType != IfcShapeItem.SweepTypes.HShape && sweepType != IfcShapeItem.SweepTypes.Rectangle && sweepType != IfcShapeItem.SweepTypes.OShape)
            {
                return null;
            }
            APillar entity = (APillar) this.CreateEntity(typeof(APillar));
            Rectangle rectangle = item.GetBottomPlane();
            entity.Normal = rectangle.Normal;
            entity.Vector = rectangle.Vector;
            entity.BasePoint = rectangle.Center;
            entity.Width = rectangle.Width;
            entity.Height = rectangle.Height;
            entity.Depth = item.SweepDepth;
            switch (item.SweepType)
            {
                case IfcShapeItem.SweepTypes.Circle:
                    entity.Type = APillar.PillarType.CircularPillarType;
                    break;

                case IfcShapeItem.SweepTypes.HShape:
                    entity.Type = APillar.PillarType.IPillarType;
                    entity.WebThickness = item.FlangeWidth;
                    entity.FlangeThickness = item.FlangeHeight;
                    break;

                // This branch handles Rectangle and OShape. An OShape whose FlangeWidth is at
                // least 0.1 becomes RectangularPillarType with that Thickness; otherwise the Type
                // is left as created.
                default:
                    if (item.SweepType == IfcShapeItem.SweepTypes.OShape && (item.FlangeWidth >= 0.1))
                    {
                        entity.Type = APillar.PillarType.RectangularPillarType;
                        entity.Thickness = item.FlangeWidth;
                    }
                    break;
            }
            Point normal = entity.Normal;
            // A leaning circular pillar has its Vector set to the unit of
            // Plane.Project(Point.Empty, Normal, SweepVector), and its sweep length is split into
            // a vertical Depth and a sideways OffsetOfWidth.
            if (!item.SweepVector.IsEmpty() && !item.SweepVector.IsParallel(normal) && (entity.Type == APillar.PillarType.CircularPillarType))
            {
                Point point3 = entity.Normal;
                Point point2 = Plane.Project(Point.Empty, point3, item.SweepVector);
                Point point = point2.UnitVector();
                entity.Vector = point;
                Point point4 = entity.Normal;
                // The lean angle is in degrees, which is why it goes through Angle.ToRadian. For a
                // 30° lean and sweep depth 4, Depth is about 3.464 and OffsetOfWidth is 2.
                double leanAngle = point4.Angle(item.SweepVector);
                double toRadian = Angle.ToRadian(leanAngle);
                double sweepDepth = item.SweepDepth;
                entity.Depth = System.Math.Cos(toRadian) * sweepDepth;
                double num3 = item.SweepDepth;
                entity.OffsetOfWidth = System.Math.Sin(toRadian) * num3;
            }
            entity.PenColor = this.GetDrawColor(item);
            entity.CGColor = this.GetCGColor(item);
            entity.PenWidth = 0;
            entity.PenPattern = 0;
            entity.Paint = this.GetPaintFlag(ifcEntity);
            entity.BaseFloorName = item.BaseFloorName;
            bool boolIfcLayer = false;
            LayerCategory createLayerCategory = this.GetCreateLayerCategory(ifcEntity, LayerCategory.Basic, ref boolIfcLayer);
            bool boolPlotTarget = createLayerCategory == LayerCategory.Basic;
            entity.LayerID = this.GetIfcLayerID(ifcEntity, item, false, createLayerCategory, boolPlotTarget, boolIfcLayer);
            GC.KeepAlive(this);
            return entity;
        }

        /// <summary>
        /// Builds an AFloor like the roof builder, but its BasePoint always ends on the top face.
        /// It also rejects slabs whose outline and openings together reach 1000 points.
        /// </summary>
        private Entity CreateAFloor(IfcEntity ifcEntity, IfcShapeItem item, IfcRelVoidsItems ifcRelVoidsItems, ref bool failureAdded)
        {
            Entity entity2;
            if (item.ShapeType != IfcShapeItem.ShapeTypes.Sweep)
            {
                return null;
            }
            if (!item.SweepVector.IsEmpty() && !Point.IsParallel(item.SweepVector, item.Normal))
            {
                GC.KeepAlive(this);
                return null;
            }
            AFloor entity = (AFloor) this.CreateEntity(typeof(AFloor));
            item.GetBottomPlane();
            // A downward normal is flipped in place on the item and the base is kept, because the
            // sweep started at the top. With an upward normal, the base is moved up by the sweep
            // depth; for example, base z=0 and depth 0.2 give z=0.2.
            if (item.Normal.Z < 0.0)
            {
                item.Normal *= -1.0;
                entity.BasePoint = item.BasePoint;
            }
            else
            {
                Point point = item.Normal * item.SweepDepth;
                Point point2 = item.BasePoint + point;
                entity.BasePoint = point2;
            }
            entity.Normal = item.Normal;
            entity.Vector = item.Vector;
            entity.ThicknessOfSlab = item.SweepDepth;
            entity.NormalOfUpper = item.Normal;
            entity.Type = AFloor.FloorType.FloorNormalType;
            entity.SetPoints(item.LinesBottom);
            entity.PenColor = this.GetDrawColor(item);
            entity.CGColor = this.GetCGColor(item);
            entity.PenWidth = 0;
            entity.PenPattern = 0;
            entity.Paint = this.GetPaintFlag(ifcEntity);
            entity.BaseFloorName = item.BaseFloorName;
            bool boolIfcLayer = false;
            LayerCategory createLayerCategory = this.GetCreateLayerCategory(ifcEntity, LayerCategory.Basic, ref boolIfcLayer);
            bool boolPlotTarget = createLayerCategory == LayerCategory.Basic;
            entity.LayerID = this.GetIfcLayerID(ifcEntity, item, false, createLayerCategory, boolPlotTarget, boolIfcLayer);
            using (IEnumerator<PointArray> enumerator = item.InnerLines.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    PointArray current = enumerator.Current;
                    entity.AddOpening(current);
                }
            }
            // An invalid opening deletes the floor without setting failureAdded. The failures that
            // follow do set it.
            if (entity.IsOpeningError())
            {
                entity.Delete();
                entity = null;
            }
            else if ((ifcRelVoidsItems != null) && !this.AddOpeningAndFixture(ifcEntity, entity, ifcRelVoidsItems))
            {
                failureAdded = true;
                entity.Delete();
                entity = null;
            }
            else
            {
                // Counts the outline's polyface points plus the points of every opening. For
                // example, an outline of 600 points with openings of 250 and 150 points totals
                // 1000 and is rejected.
                int pointCount = entity.Polyface.GetPoints().Count;
                for (int i = 0; i < entity.GetOpeningCount(); i++)
                {
                    pointCount += entity.GetOpeningPoints(i).Count;
                }
                // 0x3e8 is 1000. Reaching it deletes the floor and reports the failure through
                // failureAdded.
                if (pointCount >= 0x3e8)
                {
                    failureAdded = true;
                    entity.Delete();
                    entity = null;
                }
            }
            GC.KeepAlive(this);
            entity2 = entity;
            return entity2;
        }

        /// <summary>
        /// Builds an ACeiling in the same way as the roof: the BasePoint ends on the bottom face,
        /// with the bottom outline and inner loops as openings.
        /// </summary>
        private Entity CreateACeiling(IfcEntity ifcEntity, IfcShapeItem item, IfcRelVoidsItems ifcRelVoidsItems, ref bool failureAdded)
        {
            Entity entity2;
            if (item.ShapeType != IfcShapeItem.ShapeTypes.Sweep)
            {
                return null;
            }
            if (!item.SweepVector.IsEmpty() && !Point.IsParallel(item.SweepVector, item.Normal))
            {
                GC.KeepAlive(this);
                return null;
            }
            ACeiling entity = (ACeiling) this.CreateEntity(typeof(ACeiling));
            item.GetBottomPlane();
            // The downward-normal handling matches the roof. Here the flipped normal is stored as
            // NormalOfLower instead of NormalOfUpper.
            if (item.Normal.Z < 0.0)
            {
                item.Normal *= -1.0;
                Point point = item.Normal * item.SweepDepth;
                Point point3 = item.BasePoint - point;
                entity.BasePoint = point3;
            }
            else
            {
                entity.BasePoint = item.BasePoint;
            }
            entity.Normal = item.Normal;
            entity.Vector = item.Vector;
            entity.Thickness = item.SweepDepth;
            entity.NormalOfLower = item.Normal;
            entity.Type = ACeiling.CeilingType.CeilingNormalType;
            entity.SetPoints(item.LinesBottom);
            entity.PenColor = this.GetDrawColor(item);
            entity.CGColor = this.GetCGColor(item);
            entity.PenWidth = 0;
            entity.PenPattern = 0;
            entity.Paint = this.GetPaintFlag(ifcEntity);
            entity.BaseFloorName = item.BaseFloorName;
            bool boolIfcLayer = false;
            LayerCategory createLayerCategory = this.GetCreateLayerCategory(ifcEntity, LayerCategory.Basic, ref boolIfcLayer);
            bool boolPlotTarget = createLayerCategory == LayerCategory.Basic;
            entity.LayerID = this.GetIfcLayerID(ifcEntity, item, false, createLayerCategory, boolPlotTarget, boolIfcLayer);
            using (IEnumerator<PointArray> enumerator = item.InnerLines.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    PointArray current = enumerator.Current;
                    entity.AddOpening(current);
                }
            }
            if (entity.IsOpeningError())
            {
                entity.Delete();
                entity = null;
            }
            else if ((ifcRelVoidsItems != null) && !this.AddOpeningAndFixture(ifcEntity, entity, ifcRelVoidsItems))
            {
                failureAdded = true;
                entity.Delete();
                entity = null;
            }
            GC.KeepAlive(this);
            entity2 = entity;
            return entity2;
        }

        /// <summary>
        /// Builds an AFooting only from a Rectangle sweep, using the bottom rectangle for its
        /// width, height and frame and the sweep depth for Depth1.
        /// </summary>
        private Entity CreateAFooting(IfcEntity ifcEntity, IfcShapeItem item)
        {
            if (item.ShapeType != IfcShapeItem.ShapeTypes.Sweep)
            {
                return null;
            }
            if (!item.SweepVector.IsEmpty() && !Point.IsParallel(item.SweepVector, item.Normal))
            {
                GC.KeepAlive(this);
                return null;
            }
            if (item.SweepType != IfcShapeItem.SweepTypes.Rectangle)
            {
                return null;
            }
            AFooting entity = (AFooting) this.CreateEntity(typeof(AFooting));
            Rectangle rectangle = item.GetBottomPlane();
            entity.Normal = rectangle.Normal;
            entity.Vector = rectangle.Vector;
            entity.BasePoint = rectangle.Center;
            entity.Width1 = rectangle.Width;
            entity.Height1 = rectangle.Height;
            entity.Depth1 = item.SweepDepth;
            entity.Type = AFooting.FootingType.FootingNormalType;
            Point normal = entity.Normal;
            // When Point.Valvavan of Normal and SweepVector is positive, the base point is moved
            // by SweepVector scaled by Depth1. Otherwise it stays at the rectangle centre.
            if (0.0 < Point.Valvavan(normal, item.SweepVector))
            {
                Point point3 = item.SweepVector * entity.Depth1;
                Point point2 = entity.BasePoint + point3;
                entity.BasePoint = point2;
            }
            entity.PenColor = this.GetDrawColor(item);
            entity.CGColor = this.GetCGColor(item);
            entity.PenWidth = 0;
            entity.PenPattern = 0;
            entity.Paint = this.GetPaintFlag(ifcEntity);
            entity.BaseFloorName = item.BaseFloorName;
            bool boolIfcLayer = false;
            LayerCategory createLayerCategory = this.GetCreateLayerCategory(ifcEntity, LayerCategory.Basic, ref boolIfcLayer);
            bool boolPlotTarget = createLayerCategory == LayerCategory.Basic;
            entity.LayerID = this.GetIfcLayerID(ifcEntity, item, false, createLayerCategory, boolPlotTarget, boolIfcLayer);
            GC.KeepAlive(this);
            return entity;
        }

        /// <summary>
        /// Cuts a rectangular opening into a normal-type wall, using the IFC entity's placement and
        /// its OverallWidth and OverallHeight. Returns false without changing the wall for an arc
        /// wall, for a misaligned placement, or when either size is not positive. The return value
        /// is marshalled as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool AddFixtureOverallOpening(AWall wall, IfcEntity ifcEntity)
        {
            double overallWidth;
            double overallHeight;
            PointArray array;
            Point point = new Point();
            Matrix matrix = Matrix.Identity;
            // The opening's origin and axes come from the entity's placement: its X axis runs
            // along the width and its Z axis along the height.
            ifcEntity.GetEntityPointAndMatrix(ref point, ref matrix);
            Point zVector = Point.ZVector * matrix;
            Point xVector = Point.XVector * matrix;
            // Only WallNormalType walls take an overall opening; any other wall type returns
            // false.
            if (wall.Type == AWall.WallType.WallNormalType)
            {
                Point vector = wall.Vector;
                if (!vector.IsParallel(xVector))
                {
                    vector = wall.Vector;
                    // The placement's X axis must be parallel to the wall's Vector or within 45
                    // degrees of it.
                    if (!(vector.Angle(xVector) < 45.0))
                    {
                        return false;
                    }
                }
                // Both sizes are converted with the import's length factor. A missing or zero
                // value makes the product non-positive, which leads to returning false.
                overallWidth = this.importSettings.UnitConvertLength * ifcEntity.GetDouble("OverallWidth");
                overallHeight = this.importSettings.UnitConvertLength * ifcEntity.GetDouble("OverallHeight");
                if ((overallWidth > 0.0) && (overallHeight > 0.0))
                {
                    // The outline is closed by repeating the origin, giving five points. For
                    // example, origin (0,0,0), width 0.9, height 2.1 and world axes give (0,0,0),
                    // (0.9,0,0), (0.9,0,2.1), (0,0,2.1), (0,0,0).
                    array = new PointArray();
                    array.Add(point);
                    Point point3 = point + (xVector * overallWidth);
                    array.Add(point3);
                    Point point4 = point + ((xVector * overallWidth) + (zVector * overallHeight));
                    array.Add(point4);
                    Point point2 = point + (zVector * overallHeight);
                    array.Add(point2);
                    array.Add(point);
                    wall.AddOpening(array);
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
