using System;

using ValleLia.Math;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.FacilityItems;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// The normal of a wall or beam: across the major (run) and minor (width) vectors, turned
        /// to point up, as the other architecture builders turn a downward normal.
        /// </summary>
        private static Point CEQImport_ArchitectureUpNormal(CEQArchitectureItem item)
        {
            Point vecNormal = Point.Cross(item.MajorVector, item.MinorVector).UnitVector();
            if (vecNormal.ComponentsOfVector(Point.ZVector) < -0.001) vecNormal.Reverse();
            return vecNormal;
        }

        /// <summary>
        /// A straight wall along the standard points: the base is their midpoint, W the wall
        /// thickness across the minor vector and H its height along the normal.
        /// </summary>
        private bool CEQImport_CreateArchitectureWall(CEQImportFile ceqFile, CEQItem item)
        {
            CEQArchitectureItem itemWall = item.Architecture;
            Point pt1 = itemWall.StandardPoint1;
            Point pt2 = itemWall.StandardPoint2;
            if (pt1.IsNear(pt2)) return false;

            AWall wall = (AWall)this.CreateEntity(typeof(AWall));
            wall.Type = AWall.WallType.Normal;
            wall.Normal = CEQImport_ArchitectureUpNormal(itemWall);
            wall.Vector = (pt2 - pt1).UnitVector();
            wall.BasePoint = (pt1 + pt2) * 0.5;
            wall.BreadthOfWall = pt1.Distance(pt2);
            wall.ThicknessOfWall = itemWall.ShapeDatas.get_Double("W");
            wall.Depth = itemWall.ShapeDatas.get_Double("H");

            wall.Paint = ceqFile.PaintArchitectureWall;
            wall.PenColor = 0;
            wall.PenWidth = 0;
            wall.PenPattern = 0;
            wall.LayerID = item.LayerID;
            wall.HatchStyle = 0;
            wall.HatchPitch = 0f;
            wall.HatchWidth = 1;
            wall.CGColor = 0;

            item.Architecture.Entity = wall;
            item.IsCreate = true;

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// A grid line through the two standard points, stored as the grid line commands store
        /// one: unit direction, the foot of the perpendicular from the origin as base, and the
        /// two ends as default lengths from that base.
        /// </summary>
        private bool CEQImport_CreateArchitectureArchiBaseLine(CEQItem item)
        {
            Point pt1 = item.Architecture.StandardPoint1;
            Point pt2 = item.Architecture.StandardPoint2;
            if (pt1.IsNear(pt2)) return false;

            ArchiBaseLine line = (ArchiBaseLine)this.CreateEntity(typeof(ArchiBaseLine));
            line.Vector = (pt2 - pt1).UnitVector();
            line.BasePoint = Line.ProjectXY(pt1, pt2, Point.Empty);
            line.DefaultLengthS = Point.Valvavan(line.BasePoint - pt1, line.Vector);
            line.DefaultLengthE = Point.Valvavan(pt2 - line.BasePoint, line.Vector);
            line.LayerID = item.LayerID;

            item.Architecture.Entity = line;
            item.IsCreate = true;

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Builds a beam of the given type between the standard points, which lie on the centre of
        /// its top face (the beam's base is the top centre): W is the breadth, H the depth.
        /// </summary>
        private ABeam CEQImport_CreateArchitectureBeamOfType(CEQImportFile ceqFile, CEQItem item, ABeam.BeamType type)
        {
            CEQArchitectureItem itemBeam = item.Architecture;
            Point pt1 = itemBeam.StandardPoint1;
            Point pt2 = itemBeam.StandardPoint2;
            if (pt1.IsNear(pt2)) return null;

            ABeam beam = (ABeam)this.CreateEntity(typeof(ABeam));
            beam.Type = type;
            beam.Normal = CEQImport_ArchitectureUpNormal(itemBeam);
            beam.Vector = (pt2 - pt1).UnitVector();
            beam.BasePoint = (pt1 + pt2) * 0.5;
            beam.Length = pt1.Distance(pt2);
            beam.BreadthOfBeam = itemBeam.ShapeDatas.get_Double("W");
            beam.BackOfBeam = itemBeam.ShapeDatas.get_Double("H");

            beam.HaveBrokenLine = false;
            beam.Paint = ceqFile.PaintArchitectureBeam;
            beam.PenColor = 0;
            beam.PenWidth = 0;
            beam.PenPattern = 0;
            beam.LayerID = item.LayerID;
            beam.HatchStyle = 0;
            beam.HatchPitch = 0f;
            beam.HatchWidth = 1;
            beam.CGColor = 0;

            item.Architecture.Entity = beam;
            item.IsCreate = true;
            return beam;
        }

        private bool CEQImport_CreateArchitectureBeamCube(CEQImportFile ceqFile, CEQItem item)
        {
            bool ret = CEQImport_CreateArchitectureBeamOfType(ceqFile, item, ABeam.BeamType.Cube) != null;
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// An arch beam: the third standard point lies on the arc, and its distance from the chord
        /// is the arc offset, signed by the side of the beam's Y vector it lies on.
        /// </summary>
        private bool CEQImport_CreateArchitectureBeamArcType(CEQImportFile ceqFile, CEQItem item)
        {
            ABeam beam = CEQImport_CreateArchitectureBeamOfType(ceqFile, item, ABeam.BeamType.ArcType);
            if (beam == null) return false;
            Point ptMiddle = item.Architecture.StandardPoint3;
            double offset = Line.Distance(item.Architecture.StandardPoint1, item.Architecture.StandardPoint2, ptMiddle);
            if (Point.Valvavan(beam.YVector, ptMiddle - beam.BasePoint) < 0.0) offset = -offset;
            beam.OffsetOfArc = offset;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>An H steel beam: T1 is the web and T2 the flange thickness, as for pillars.</summary>
        private bool CEQImport_CreateArchitectureBeamHType(CEQImportFile ceqFile, CEQItem item)
        {
            ABeam beam = CEQImport_CreateArchitectureBeamOfType(ceqFile, item, ABeam.BeamType.HType);
            if (beam == null) return false;
            beam.WebThickness = item.Architecture.ShapeDatas.get_Double("T1");
            beam.FlangeThickness = item.Architecture.ShapeDatas.get_Double("T2");
            GC.KeepAlive(this);
            return true;
        }
    }
}
