/*
 * During import, this code turns parsed CEQ architecture items into drawing entities: cube or
 * cylinder sleeves, openings cut into walls, floors, ceilings and roofs, door or window fixtures,
 * and dummy cube or cylinder solids. During export, it builds the CEQ text rows for a facility
 * entity and records union parent and child ID links in the export file. Import methods branch on
 * item.BECodeS, where 1 takes the W/H shape data and 2 takes D. They read geometry from
 * item.Architecture (StandardPoint1/2, MajorVector, MinorVector, ShapeDatas). On success they
 * store the new entity in item.Architecture.Entity and set item.IsCreate. The opening path needs
 * the host entities of other items in ceqFile.ArchitectureItems to exist already, because it casts
 * their Architecture.Entity to the host type. Sprinkler valves take their spray radius from the
 * pipe item that has the same CEQ number.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using static ValleLia.Entities.Architecture.ArchitectureEntity;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
namespace ValleLia.Commands
{

    /// <summary>
    /// Command はCommandです。
    /// </summary>
    public abstract partial class Command
    {
        /// <summary>Creates the architecture sleeve.</summary>
        /// <param name="ceqFile">The Ceq file.</param>
        /// <param name="item">The item.</param>
        /// <returns>true if ok, false otherwise.</returns>
        private bool CEQImport_CreateArchitectureSleeve(CEQImportFile ceqFile, CEQItem item)
        {
            bool ret = false;
            // BECodeS 1 builds a cube sleeve and 2 builds a cylinder sleeve; any other code leaves
            // ret false and creates no entity.
            switch (item.BECodeS)
            {
                case 1:
                    ret = CEQImport_CreateArchitectureSleeveCube(ceqFile, item);
                    break;
                case 2:
                    ret = CEQImport_CreateArchitectureSleeveCylinder(ceqFile, item);
                    break;
            }
            return ret;
        }

        /// <summary>Creates the architecture sleeve cube.</summary>
        /// <param name="ceqFile">The Ceq file.</param>
        /// <param name="item">The item.</param>
        /// <returns>true if ok, false otherwise.</returns>
        private bool CEQImport_CreateArchitectureSleeveCube(CEQImportFile ceqFile, CEQItem item)
        {
            // CreateEntity is given the concrete type, and the result is cast back to it so the
            // sleeve-specific properties can be set.
            SleeveCube sleeve = (SleeveCube)CreateEntity(typeof(SleeveCube));

            // A major vector parallel to Z makes a vertical sleeve. Its base and direction then
            // depend on which standard point is higher, so the sleeve is anchored on the correct
            // end.
            if (Point.ZVector.IsParallel(item.Architecture.MajorVector))
            {
                CEQArchitectureItem architecture = item.Architecture;

                // When StandardPoint1 lies above StandardPoint2, the sleeve starts at BasePoint
                // and runs against MajorVector. Otherwise it starts at StandardPoint2 and runs
                // along MajorVector.
                if (architecture.StandardPoint1.Z > architecture.StandardPoint2.Z)
                {
                    sleeve.BasePoint = architecture.BasePoint;
                    // Negating the major vector reverses the sleeve's extrusion direction and
                    // leaves the minor vector as it is.
                    sleeve.Normal = -item.Architecture.MajorVector;
                    sleeve.Vector = item.Architecture.MinorVector;
                    sleeve.IsVertical = true;
                }
                else
                {
                    sleeve.BasePoint = architecture.StandardPoint2;
                    sleeve.Normal = item.Architecture.MajorVector;
                    sleeve.Vector = item.Architecture.MinorVector;
                    sleeve.IsVertical = true;
                }
            }
            else
            {
                // Any sleeve that is not vertical takes BasePoint and both vectors as given, with
                // no reordering.
                sleeve.BasePoint = item.Architecture.BasePoint;
                sleeve.Normal = item.Architecture.MajorVector;
                sleeve.Vector = item.Architecture.MinorVector;
                sleeve.IsVertical = false;
            }

            Convert.ToInt32(item.Architecture.ShapeDatas.get_String("FG"));
            // Cube sleeves are always typed RC. Unlike the cylinder path, the FG value does not
            // select the type here.
            sleeve.SleeveType = SleeveTypeCube.RC;

            // Width and height are stored as named string parameters, not as typed properties.
            // double.ToString() formats with the current culture, so the decimal separator follows
            // that culture.
            double valueWidth = item.Architecture.ShapeDatas.get_Double("W");
            string nameWidth = "SleeveNominalDiameterWidthSize";
            sleeve.SetParameter(nameWidth, valueWidth.ToString());

            double value = item.Architecture.ShapeDatas.get_Double("H");
            string name = "SleeveNominalDiameterHeightSize";
            sleeve.SetParameter(name, value.ToString());

            CEQArchitectureItem architecture2 = item.Architecture;
            // Sleeve length is the straight distance between the two standard points. For example,
            // (0,0,0) and (0,0,300) give 300.
            sleeve.Length = architecture2.StandardPoint1.Distance(architecture2.StandardPoint2);

            // Pen and CG attributes are reset to 0 and hatch style is 1. The paint setting comes
            // from the file-wide PaintArchitectureSleeve value, so every imported sleeve shares
            // it.
            sleeve.PenColor = 0;
            sleeve.PenWidth = 0;
            sleeve.PenPattern = 0;
            sleeve.CGColor = 0;
            sleeve.HatchStyle = 1;
            sleeve.Paint = ceqFile.PaintArchitectureSleeve;

            sleeve.LayerID = item.LayerID;
            sleeve.BaseFloorName = item.IfcBaseFloor;

            // The new entity is stored back on the item so later import steps can find it through
            // item.Architecture.Entity. IsCreate marks the item as handled.
            item.Architecture.Entity = sleeve;
            item.IsCreate = true;
            // GC.KeepAlive keeps this command instance reachable up to this point. It does not
            // change the result.
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>Creates the architecture sleeve cylinder.</summary>
        /// <param name="ceqFile">The Ceq file.</param>
        /// <param name="item">The item.</param>
        /// <returns>true if ok, false otherwise.</returns>
        private bool CEQImport_CreateArchitectureSleeveCylinder(CEQImportFile ceqFile, CEQItem item)
        {
            // The orientation logic below matches the cube sleeve. Only the entity type, the size
            // parameter and the FG-based type selection differ.
            SleeveCylinder sleeve = (SleeveCylinder)CreateEntity(typeof(SleeveCylinder));

            if (Point.ZVector.IsParallel(item.Architecture.MajorVector))
            {
                CEQArchitectureItem architecture = item.Architecture;
                if (architecture.StandardPoint1.Z > architecture.StandardPoint2.Z)
                {
                    sleeve.BasePoint = architecture.BasePoint;
                    sleeve.Normal = -item.Architecture.MajorVector;
                    sleeve.Vector = item.Architecture.MinorVector;
                    sleeve.IsVertical = true;
                }
                else
                {
                    sleeve.BasePoint = architecture.StandardPoint2;
                    sleeve.Normal = item.Architecture.MajorVector;
                    sleeve.Vector = item.Architecture.MinorVector;
                    sleeve.IsVertical = true;
                }
            }
            else
            {
                sleeve.BasePoint = item.Architecture.BasePoint;
                sleeve.Normal = item.Architecture.MajorVector;
                sleeve.Vector = item.Architecture.MinorVector;
                sleeve.IsVertical = false;
            }

            // FG is parsed as an integer and mapped to a cylinder sleeve type. A null string
            // converts to 0 and falls to RC, while non-numeric text makes Convert.ToInt32 throw.
            int sleeveType = Convert.ToInt32(item.Architecture.ShapeDatas.get_String("FG"));
            switch (sleeveType)
            {
                // FG 2, 4 or 6 gives SC, 3 gives SN and 5 gives PC. Any other value, such as 0, 1
                // or 7, gives RC. For example, FG "4" yields SC.
                case 2:
                case 4:
                case 6:
                    sleeve.SleeveType = SleeveTypeCylinder.SC;
                    break;
                case 3:
                    sleeve.SleeveType = SleeveTypeCylinder.SN;
                    break;
                case 5:
                    sleeve.SleeveType = SleeveTypeCylinder.PC;
                    break;
                default:
                    sleeve.SleeveType = SleeveTypeCylinder.RC;
                    break;
            }

            // The round sleeve has a single size, the D value, stored as the nominal diameter
            // parameter string.
            double value = item.Architecture.ShapeDatas.get_Double("D");
            string name = "SleeveNominalDiameterSize";
            sleeve.SetParameter(name, value.ToString());

            CEQArchitectureItem architecture2 = item.Architecture;
            // Length is again the distance between StandardPoint1 and StandardPoint2, whatever the
            // sleeve's orientation.
            sleeve.Length = architecture2.StandardPoint1.Distance(architecture2.StandardPoint2);

            sleeve.PenColor = 0;
            sleeve.PenWidth = 0;
            sleeve.PenPattern = 0;
            sleeve.CGColor = 0;
            sleeve.HatchStyle = 1;
            sleeve.Paint = ceqFile.PaintArchitectureSleeve;

            sleeve.LayerID = item.LayerID;
            sleeve.BaseFloorName = item.IfcBaseFloor;

            item.Architecture.Entity = sleeve;
            item.IsCreate = true;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>Creates the architecture openings.</summary>
        /// <param name="ceqFile">The Ceq file.</param>
        /// <param name="item">The item.</param>
        /// <returns>true if ok, false otherwise.</returns>
        private bool CEQImport_CreateArchitectureOpening(CEQImportFile ceqFile, CEQItem item)
        {
            // The opening outline is built once from the item's own geometry. It is then offered
            // to every wall, floor, ceiling and roof among the file's architecture items, and the
            // method returns true if at least one host accepted it.
            PointArray points = new PointArray();
            bool ret = false;
            double radius = 0.0;
            CEQArchitectureItem architecture = item.Architecture;
            Point openingPoint1 = architecture.StandardPoint1;
            Point openingPoint2 = architecture.StandardPoint2;
            Point openingMajorV = architecture.MajorVector;
            Point openingMinorV = architecture.MinorVector;
            // The cross product of major and minor, made unit length, gives the in-plane height
            // direction of the opening, perpendicular to the minor (width) direction.
            Point openingNormal = Point.Cross(openingMajorV, openingMinorV);
            Point openingVector = openingNormal.UnitVector();
            // Opening thickness is the distance between the two standard points. The host checks
            // later compare it with the host's own thickness.
            double thicknessOfOpening = openingPoint1.Distance(openingPoint2);
            switch (item.BECodeS)
            {
                // For a rectangular opening, four corners are placed around StandardPoint1: plus
                // or minus half the width along MinorVector and plus or minus half the height
                // along the unit normal, in the order (+w,+h), (−w,+h), (−w,−h), (+w,−h). For
                // example, W 800, H 2000, a point at the origin, minor = X and normal = Z give
                // (400,0,1000), (−400,0,1000), (−400,0,−1000) and (400,0,−1000).
                case 1:
                    double width = item.Architecture.ShapeDatas.get_Double("W");
                    double height = item.Architecture.ShapeDatas.get_Double("H");
                    Point heightOffset1 = openingVector * (height / 2.0);
                    Point widthOffset1 = openingMinorV * (width / 2.0);
                    Point p7 = openingPoint1 + widthOffset1 + heightOffset1;
                    points.Add(p7);
                    Point heightOffset2 = openingVector * (height / 2.0);
                    Point widthOffset2 = openingMinorV * (width / 2.0);
                    Point p5 = openingPoint1 - widthOffset2 + heightOffset2;
                    points.Add(p5);
                    Point heightOffset3 = openingVector * (height / 2.0);
                    Point widthOffset3 = openingMinorV * (width / 2.0);
                    Point p3 = openingPoint1 - widthOffset3 - heightOffset3;
                    points.Add(p3);
                    Point heightOffset4 = openingVector * (height / 2.0);
                    Point widthOffset4 = openingMinorV * (width / 2.0);
                    Point p1 = openingPoint1 + widthOffset4 - heightOffset4;
                    points.Add(p1);
                    break;
                case 2:
                    // A round opening keeps only its centre point, with radius equal to half of D.
                    // For example, D 150 gives a radius of 75.
                    radius = item.Architecture.ShapeDatas.get_Double("D") * 0.5;
                    points.Add(openingPoint1);
                    break;
                default:
                    // Shape codes other than 1 and 2 return false before any host is examined.
                    GC.KeepAlive(this);
                    return false;
            }

            // Hosts are chosen by their codes. BECodeL 3 with BECodeS 1 goes to the wall path, and
            // BECodeL 4, 5 or 6 with BECodeS 1 or 2 goes to the floor, ceiling or roof path. Each
            // helper casts the host's stored entity to the matching type.
            foreach (CEQItem CEQOpening in ceqFile.ArchitectureItems.Values)
            {
                if (CEQOpening.BECodeL == 3 && CEQOpening.BECodeS == 1)
                {
                    CEQOpeningType openingType = CEQOpeningType.None;
                    // Only rectangular openings can become fixtures: FG 1 means Door, FG 2 means
                    // Window, and anything else leaves None, which cuts a plain hole. Round
                    // openings always stay None.
                    if (item.BECodeS == 1)
                    {
                        double category = item.Architecture.ShapeDatas.get_UInt32("FG");
                        if (category == 1.0)
                        {
                            openingType = CEQOpeningType.Door;
                        }
                        else if (category == 2.0)
                        {
                            openingType = CEQOpeningType.Window;
                        }
                    }
                    // The same opening item can be applied to several walls. ret becomes true as
                    // soon as any of them accepts it, and a later rejection does not reset it.
                    if (CEQImport_CreateArchitectureOpeningOfWall(item, CEQOpening.Architecture.Entity, points, thicknessOfOpening, openingType, openingPoint1, openingPoint2, openingMajorV, openingMinorV, radius))
                    {
                        ret = true;
                    }
                }
                else
                {
                    if (CEQOpening.BECodeL == 4)
                    {
                        switch (CEQOpening.BECodeS)
                        {
                            case 1:
                            case 2:
                                // A rejected floor only moves the loop on to the next item; ret
                                // keeps whatever an earlier host set.
                                if (!CEQImport_CreateArchitectureOpeningOfFloor(item, CEQOpening.Architecture.Entity, points, thicknessOfOpening, openingPoint1, openingPoint2, openingMajorV, openingMinorV, radius))
                                    continue;
                                ret = true;
                                break;
                        }
                    }
                    if (CEQOpening.BECodeL == 5)
                    {
                        switch (CEQOpening.BECodeS)
                        {
                            case 1:
                            case 2:
                                if (!CEQImport_CreateArchitectureOpeningOfCeiling(item, CEQOpening.Architecture.Entity, points, thicknessOfOpening, openingPoint1, openingPoint2, openingMajorV, openingMinorV, radius))
                                    continue;
                                ret = true;
                                break;
                        }
                    }
                    if (CEQOpening.BECodeL == 6)
                    {
                        switch (CEQOpening.BECodeS)
                        {
                            case 1:
                            case 2:
                                // ORing with ret keeps an earlier success, so a roof that rejects
                                // the opening cannot clear it.
                                ret = CEQImport_CreateArchitectureOpeningOfRoof(item, CEQOpening.Architecture.Entity, points, thicknessOfOpening, openingPoint1, openingPoint2, openingMajorV, openingMinorV, radius) || ret;
                                break;
                        }
                    }
                }
            }
            // False means that no host accepted the opening.
            return ret;
        }

        /// <summary>Creates the check architecture openings.</summary>
        /// <param name="entity">The entity.</param>
        /// <param name="rectFrame">The rect frame.</param>
        /// <param name="rectDepth">The rect depth.</param>
        /// <param name="thicknessOfOpening">The thickness of opening.</param>
        /// <param name="openingPoints">The opening points.</param>
        /// <param name="openingPoint1">The opening point1.</param>
        /// <param name="openingPoint2">The opening point2.</param>
        /// <param name="openingMajorV">The opening major v.</param>
        /// <param name="openingMinorV">The opening minor v.</param>
        /// <returns>true if ok, false otherwise.</returns>
        private bool CEQImport_CheckCreateArchitectureOpening(ArchitectureEntity entity,
            Rectangle rectFrame,
            double rectDepth,
            double thicknessOfOpening,
            PointArray openingPoints,
            Point openingPoint1,
            Point openingPoint2,
            Point openingMajorV,
            Point openingMinorV)
        {
            // The opening must be at least half as thick as the host. For example, a host
            // thickness of 200 needs an opening thickness of 100 or more.
            if (thicknessOfOpening < entity.GetThicknessForOpeningCEQFormat() * 0.5)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The candidate is rejected only when both conditions hold: the frame normal is not
            // parallel to the opening's major vector, and the frame vector is not perpendicular to
            // its minor vector. If either relation holds, the check passes.
            if (rectFrame.Normal.IsParallel(openingMajorV) == false &&
                rectFrame.Vector.IsVertical(openingMinorV) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            PointArray pointOpenings = new PointArray();

            // Each outline point is projected onto the host's frame plane so containment is tested
            // in that plane. A round opening has just its centre point here.
            for (int i = 0; i < openingPoints.Count; i++)
            {
                Point p2 = openingPoints[i];
                Point pp2 = Plane.Project(rectFrame.Center, rectFrame.Normal, p2);
                pointOpenings.Add(pp2);
            }

            // Open Check Area1 開口チェック１
            if (rectFrame.Contains3D(pointOpenings) == Rectangle.ContainsRes.Outer)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Vector × Normal gives the third frame axis. Both standard points are projected onto
            // the plane through the frame centre with that axis as normal, which removes their
            // offset along it.
            Point pNDist = Point.Cross(rectFrame.Vector, rectFrame.Normal);
            Point pNVector = pNDist.UnitVector();

            Point pPdist = Plane.Project(rectFrame.Center, pNVector, openingPoint1);
            Point pPdist2 = Plane.Project(rectFrame.Center, pNVector, openingPoint2);
            // The reference point sits half the opening thickness from the centre along the frame
            // normal. Each projected point's offset from it is reduced to its component along that
            // normal.
            Point pOffset = rectFrame.Normal * thicknessOfOpening * 0.5;
            Point pPointheight = rectFrame.Center + pOffset;
            Point pVectount = pPdist - pPointheight;

            double dOut2 = pVectount.ComponentsOfVector(rectFrame.Normal);
            Point pVector = pPdist2 - pPointheight;
            double dOut22 = pVector.ComponentsOfVector(rectFrame.Normal);
            // If both components have the same sign, with a product above 0.001, both ends lie on
            // one side of the reference and the opening is rejected. With normal Z, centre z = 0
            // and thickness 200, the reference is z = 100. Ends at z = 0 and z = 200 give −100 ×
            // 100 and pass, while ends at z = 150 and z = 300 give 50 × 200 and fail.
            if (dOut22 * dOut2 > 0.001)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Enf Check Area2 開口チェック２

            return true;
        }

        /// <summary>Creates the architecture fixture.</summary>
        /// <param name="item">The item.</param>
        /// <param name="wall">The wall.</param>
        /// <param name="points">The points.</param>
        /// <param name="thicknessOfOpening">The thickness of opening.</param>
        /// <param name="openingType">Type of the opening.</param>
        /// <param name="openingPoint1">The opening point1.</param>
        /// <param name="openingPoint2">The opening point2.</param>
        /// <param name="openingMajorV">The opening major v.</param>
        /// <param name="openingMinorV">The opening minor v.</param>
        /// <returns>true if ok, false otherwise.</returns>
        private bool CEQImport_CreateArchitectureFixture(CEQItem item,
            AWall wall,
            PointArray points,
            double thicknessOfOpening,
            CEQOpeningType openingType,
            Point openingPoint1,
            Point openingPoint2,
            Point openingMajorV,
            Point openingMinorV)
        {
            // Door or window openings become a Fixture entity and do not cut a hole. Breadth is
            // read from W and depth from H.
            Fixture fixture = (Fixture)CreateEntity(typeof(Fixture));

            double breadthOfWall = item.Architecture.ShapeDatas.get_Double("W");
            double heightOfOpening = item.Architecture.ShapeDatas.get_Double("H");

            fixture.PenColor = 0;
            fixture.PenWidth = 0;
            fixture.PenPattern = 0;
            fixture.Paint = 0;

            fixture.Vector = openingMinorV;
            // Minor × Major is the reverse order of the opening's normal, so this fixture normal
            // points opposite to the height direction used for the outline.
            Point openingNormal = Point.Cross(openingMinorV, openingMajorV);
            fixture.Normal = openingNormal.UnitVector();

            // The base point is StandardPoint1, moved half the thickness along MajorVector and
            // back half the height along the fixture normal. For example, with unit vectors, H
            // 2000 and thickness 200, it is p1 + 100·major − 1000·normal.
            Point pheight = fixture.Normal * heightOfOpening / 2.0;
            Point poffset = openingMajorV * thicknessOfOpening / 2.0;
            Point pbasee = openingPoint1 + poffset - pheight;
            fixture.BasePoint = pbasee;
            fixture.Depth = heightOfOpening;
            fixture.Thickness = thicknessOfOpening;
            // Frames are switched off. Frame width 50 and lug size 10 are fixed values, not read
            // from the item.
            fixture.HaveFrame = false;
            fixture.FrameWidth = 50.0;
            fixture.FrameLugSize = 10.0;

            // The caller only passes Door or Window here, so the else branch always produces a
            // window in the DecorationParts category.
            if (openingType == CEQOpeningType.Door)
            {
                fixture.FixtureCategory = Fixture.FixtureCategoryFlags.Device; // Category 機器
                fixture.FixtureType = Fixture.FixtureTypeFlags.Door; // ％％種類有 扉
            }
            else
            {
                fixture.FixtureCategory = Fixture.FixtureCategoryFlags.DecorationParts; // Category 化粧部材
                fixture.FixtureType = Fixture.FixtureTypeFlags.Window; // ％％種類、窓
            }

            fixture.Breadth = breadthOfWall;
            fixture.LayerID = item.LayerID;

            // Check Normal 法線調整
            Point up = Point.ZVector;
            // A normal pointing downward is reversed. The base first moves by Depth along the old
            // normal, so the fixture covers the same span but its normal no longer points down.
            // For example, normal (0,0,−1), depth 2000 and base z = 1000 become base z = −1000
            // with normal +Z.
            if (fixture.Normal.ComponentsOfVector(up) < -0.001)
            {
                Point pnDist = fixture.Normal * fixture.Depth;
                Point pPoint = fixture.BasePoint + pnDist;
                fixture.BasePoint = pPoint;
                Point fixtureNormal = fixture.Normal * -1;
                fixture.Normal = fixtureNormal;
            }

            // The fixture is attached to the wall when one is given. The item then records the
            // fixture as its created entity, in place of any opening.
            wall?.AddFixture(fixture);

            item.Architecture.Entity = fixture;
            item.IsCreate = true;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>Creates the architecture opening of wall.</summary>
        /// <param name="item">The item.</param>
        /// <param name="dbentity">The dbentity.</param>
        /// <param name="points">The points.</param>
        /// <param name="thicknessOfOpening">The thickness of opening.</param>
        /// <param name="openingType">Type of the opening.</param>
        /// <param name="openingPoint1">The opening point1.</param>
        /// <param name="openingPoint2">The opening point2.</param>
        /// <param name="openingMajorV">The opening major v.</param>
        /// <param name="openingMinorV">The opening minor v.</param>
        /// <param name="radius">The radius.</param>
        /// <returns>true if ok, false otherwise.</returns>
        private bool CEQImport_CreateArchitectureOpeningOfWall(CEQItem item,
            DbEntity dbentity,
            PointArray points,
            double thicknessOfOpening,
            CEQOpeningType openingType,
            Point openingPoint1,
            Point openingPoint2,
            Point openingMajorV,
            Point openingMinorV,
            double radius)
        {
            // The test frame is the wall's face rectangle. Its centre is BasePoint moved back half
            // the wall thickness along YVector and up half the depth along Normal, and its size is
            // BreadthOfWall by Depth.
            AWall wall = (AWall)dbentity;

            Rectangle rectFrame = new Rectangle();
            Point areaOffset = wall.Normal * wall.Depth / 2.0;
            Point areaOffset2 = wall.YVector * wall.ThicknessOfWall / 2.0;
            Point area1Point = wall.BasePoint - areaOffset2 + areaOffset;
            rectFrame.Center = area1Point;
            Point areaNormal = wall.YVector;
            rectFrame.Normal = areaNormal;
            Point areaVector = wall.Vector;
            rectFrame.Vector = areaVector;
            rectFrame.Width = wall.BreadthOfWall;
            rectFrame.Height = wall.Depth;

            // Open Check Area1 開口チェック１
            if (!CEQImport_CheckCreateArchitectureOpening(wall, rectFrame, wall.ThicknessOfWall, thicknessOfOpening, points, openingPoint1, openingPoint2, openingMajorV, openingMinorV))
            {
                // The candidate wall fails when the thickness, orientation, containment or side
                // checks reject the opening.
                GC.KeepAlive(this);
                return false;
            }
            // Create Opening
            if (openingType != CEQOpeningType.None)
            {
                // Door and window types produce a fixture only. The wall's opening list is not
                // changed on this path.
                if (CEQImport_CreateArchitectureFixture(item, wall, points, thicknessOfOpening, openingType, openingPoint1, openingPoint2, openingMajorV, openingMinorV) == false)
                {
                    return false;
                }
            }
            else
            {
                // Rectangular openings are added as the four-corner polygon. Round ones are added
                // through AddOpeningEdit with the centre point and radius.
                if (item.BECodeS == 1)
                {
                    wall.AddOpening(points);
                }
                else
                {
                    Point offset = points[0];
                    wall.AddOpeningEdit(null, offset, radius);
                }
                // If the host reports an opening error after the addition, OptimizationOpenings is
                // called on it and the candidate counts as rejected.
                if (wall.IsOpeningError())
                {
                    wall.OptimizationOpenings();
                    GC.KeepAlive(this);
                    return false;
                }
            }
            // End Cherk Area2 開口チェック２
            item.IsCreate = true;
            return true;
        }

        /// <summary>Creates the architecture openings of floor.</summary>
        /// <param name="item">The item.</param>
        /// <param name="dbentity">The dbentity.</param>
        /// <param name="points">The points.</param>
        /// <param name="thicknessOfOpening">The thickness of opening.</param>
        /// <param name="openingPoint1">The opening point1.</param>
        /// <param name="openingPoint2">The opening point2.</param>
        /// <param name="openingMajorV">The opening major v.</param>
        /// <param name="openingMinorV">The opening minor v.</param>
        /// <param name="radius">The radius.</param>
        /// <returns>true if ok, false otherwise.</returns>
        private bool CEQImport_CreateArchitectureOpeningOfFloor(CEQItem item,
            DbEntity dbentity,
            PointArray points,
            double thicknessOfOpening,
            Point openingPoint1,
            Point openingPoint2,
            Point openingMajorV,
            Point openingMinorV,
            double radius)
        {
            // A floor's test frame is its own rectangle with the normal reversed. The ceiling and
            // roof versions keep their normal as it is.
            AFloor floor = (AFloor)dbentity;

            Rectangle rectFrame = new Rectangle();
            rectFrame.Center = floor.BasePoint;
            Point areaNormal = -floor.Normal;
            rectFrame.Normal = areaNormal;
            Point areaVector = floor.Vector;
            rectFrame.Vector = areaVector;
            rectFrame.Width = floor.Width;
            rectFrame.Height = floor.Height;

            // Open Check Area1 開口チェック１
            if (!CEQImport_CheckCreateArchitectureOpening(floor, rectFrame, floor.ThicknessOfSlab, thicknessOfOpening, points, openingPoint1, openingPoint2, openingMajorV, openingMinorV))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Create Opening
            if (item.BECodeS == 1)
            {
                // As with walls, the shape code chooses between a polygon opening and a
                // centre-and-radius opening.
                floor.AddOpening(points);
            }
            else
            {
                Point offset = points[0];
                floor.AddOpeningEdit(null, offset, radius);
            }
            // An opening error after the addition calls OptimizationOpenings and reports failure,
            // so the caller moves on to the next host.
            if (floor.IsOpeningError())
            {
                floor.OptimizationOpenings();
                GC.KeepAlive(this);
                return false;
            }
            // End Cherk Area2 開口チェック２

            item.IsCreate = true;
            return true;
        }

        /// <summary>Creates the architecture openings of ceiling.</summary>
        /// <param name="item">The item.</param>
        /// <param name="dbentity">The dbentity.</param>
        /// <param name="points">The points.</param>
        /// <param name="thicknessOfOpening">The thickness of opening.</param>
        /// <param name="openingPoint1">The opening point1.</param>
        /// <param name="openingPoint2">The opening point2.</param>
        /// <param name="openingMajorV">The opening major v.</param>
        /// <param name="openingMinorV">The opening minor v.</param>
        /// <param name="radius">The radius.</param>
        /// <returns>true if ok, false otherwise.</returns>
        private bool CEQImport_CreateArchitectureOpeningOfCeiling(CEQItem item,
            DbEntity dbentity,
            PointArray points,
            double thicknessOfOpening,
            Point openingPoint1,
            Point openingPoint2,
            Point openingMajorV,
            Point openingMinorV,
            double radius)
        {
            // A ceiling's test frame takes its base point, normal, vector and size directly, with
            // no flip.
            ACeiling ceiling = (ACeiling)dbentity;

            Rectangle rectFrame = new Rectangle();
            rectFrame.Center = ceiling.BasePoint;
            Point areaNormal = ceiling.Normal;
            rectFrame.Normal = areaNormal;
            Point areaVector = ceiling.Vector;
            rectFrame.Vector = areaVector;
            rectFrame.Width = ceiling.Width;
            rectFrame.Height = ceiling.Height;

            // Open Check Area1 開口チェック１
            if (!CEQImport_CheckCreateArchitectureOpening(ceiling, rectFrame, ceiling.Thickness, thicknessOfOpening, points, openingPoint1, openingPoint2, openingMajorV, openingMinorV))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Create Opening
            if (item.BECodeS == 1)
            {
                ceiling.AddOpening(points);
            }
            else
            {
                Point offset = points[0];
                ceiling.AddOpeningEdit(null, offset, radius);
            }
            // On an opening error, OptimizationOpenings runs on the ceiling and this host is
            // reported as rejected.
            if (ceiling.IsOpeningError())
            {
                ceiling.OptimizationOpenings();
                GC.KeepAlive(this);
                return false;
            }
            // End Cherk Area2 開口チェック２

            item.IsCreate = true;
            return true;
        }

        /// <summary>Creates the architecture openings of roof.</summary>
        /// <param name="item">The item.</param>
        /// <param name="dbentity">The dbentity.</param>
        /// <param name="points">The points.</param>
        /// <param name="thicknessOfOpening">The thickness of opening.</param>
        /// <param name="openingPoint1">The opening point1.</param>
        /// <param name="openingPoint2">The opening point2.</param>
        /// <param name="openingMajorV">The opening major v.</param>
        /// <param name="openingMinorV">The opening minor v.</param>
        /// <param name="radius">The radius.</param>
        /// <returns>true if ok, false otherwise.</returns>
        private bool CEQImport_CreateArchitectureOpeningOfRoof(CEQItem item,
            DbEntity dbentity,
            PointArray points,
            double thicknessOfOpening,
            Point openingPoint1,
            Point openingPoint2,
            Point openingMajorV,
            Point openingMinorV,
            double radius)
        {
            // A roof's test frame takes its base point, normal, vector and size directly, the same
            // as a ceiling.
            ARoof roof = (ARoof)dbentity;

            Rectangle rectFrame = new Rectangle();
            rectFrame.Center = roof.BasePoint;
            Point areaNormal = roof.Normal;
            rectFrame.Normal = areaNormal;
            Point areaVector = roof.Vector;
            rectFrame.Vector = areaVector;
            rectFrame.Width = roof.Width;
            rectFrame.Height = roof.Height;

            // Open Check Area1 開口チェック１
            if (!CEQImport_CheckCreateArchitectureOpening(roof, rectFrame, roof.Thickness, thicknessOfOpening, points, openingPoint1, openingPoint2, openingMajorV, openingMinorV))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Create Opening
            if (item.BECodeS == 1)
            {
                roof.AddOpening(points);
            }
            else
            {
                Point offset = points[0];
                roof.AddOpeningEdit(null, offset, radius);
            }
            // On an opening error, OptimizationOpenings runs on the roof. The caller's OR keeps
            // any earlier success.
            if (roof.IsOpeningError())
            {
                roof.OptimizationOpenings();
                GC.KeepAlive(this);
                return false;
            }
            // End Cherk Area2 開口チェック２

            item.IsCreate = true;
            return true;
        }

        /// <summary>Creates the dummy openings.</summary>
        /// <param name="item">The item.</param>
        /// <returns>true if ok, false otherwise.</returns>
        private bool CEQImport_CreateDummyOpening(CEQItem item)
        {
            bool ret = false;
            // Dummy openings become standalone solids and are not cut into any host. BECodeS 1
            // gives a cube, 2 gives a cylinder, and other codes return false.
            switch (item.BECodeS)
            {
                case 1:
                    ret = CEQImport_CreateDummyOpeningCube(item);
                    break;
                case 2:
                    ret = CEQImport_CreateDummyOpeningCylinder(item);
                    break;
            }
            return ret;
        }

        /// <summary>Creates the dummy opening cube.</summary>
        /// <param name="item">The item.</param>
        /// <returns>true if ok, false otherwise.</returns>
        private bool CEQImport_CreateDummyOpeningCube(CEQItem item)
        {
            // The cube is W wide and H high. Its depth is the distance between the standard
            // points, and it is based at StandardPoint1 with the major vector as normal and the
            // minor vector as direction.
            Cube cube = (Cube)CreateEntity(typeof(Cube));

            CEQArchitectureItem architecture = item.Architecture;

            Point p1 = architecture.StandardPoint1;
            Point p2 = architecture.StandardPoint2;
            Point majV = architecture.MajorVector;
            Point minV = architecture.MinorVector;

            Point openingNormal = Point.Cross(majV, minV);
            Point openingVector = openingNormal.UnitVector();

            double height = item.Architecture.ShapeDatas.get_Double("H");
            double width = item.Architecture.ShapeDatas.get_Double("W");
            cube.Width = width;
            cube.Height = height;

            cube.Depth = p1.Distance(p2);
            cube.Vector = minV;
            cube.Normal = majV;
            cube.BasePoint = p1;

            // Pen and CG attributes are reset to 0. The layer comes from the item, and no paint or
            // hatch is set, unlike sleeves.
            cube.PenColor = 0;
            cube.PenWidth = 0;
            cube.PenPattern = 0;
            cube.CGColor = 0;
            cube.LayerID = item.LayerID;

            item.Architecture.Entity = cube;
            item.IsCreate = true;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>Creates the dummy opening cylinder.</summary>
        /// <param name="item">The item.</param>
        /// <returns>true if ok, false otherwise.</returns>
        private bool CEQImport_CreateDummyOpeningCylinder(CEQItem item)
        {
            // The cylinder uses the same placement as the dummy cube. Its radius is half of D, so
            // D 100 gives 50.
            Cylinder cylinder = (Cylinder)CreateEntity(typeof(Cylinder));

            CEQArchitectureItem architecture = item.Architecture;

            Point p1 = architecture.StandardPoint1;
            Point p2 = architecture.StandardPoint2;
            Point majV = architecture.MajorVector;
            Point minV = architecture.MinorVector;

            Point openingNormal = Point.Cross(majV, minV);
            Point openingVector = openingNormal.UnitVector();

            double radius = item.Architecture.ShapeDatas.get_Double("D") * 0.5;
            cylinder.Radius = radius;

            cylinder.Depth = p1.Distance(p2);
            cylinder.Vector = minV;
            cylinder.Normal = majV;
            cylinder.BasePoint = p1;

            cylinder.PenColor = 0;
            cylinder.PenWidth = 0;
            cylinder.PenPattern = 0;
            cylinder.CGColor = 0;
            cylinder.LayerID = item.LayerID;

            // The solid becomes the item's created entity and IsCreate marks it handled, so the
            // result is always true.
            item.Architecture.Entity = cylinder;
            item.IsCreate = true;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>Sets the attribute to splinkler entities.</summary>
        /// <param name="ceqFile">The Ceq file.</param>
        /// <param name="dbEntity">The db entity.</param>
        private void SetAttributeToSplinklerEntities(CEQImportFile ceqFile, DbEntity dbEntity)
        {
            // Only entities whose EntityType string equals this sprinkler type are processed. An
            // entity that does not cast to Valve is left unchanged.
            string type = "Facility.Valve.Sprinkler";

            if (dbEntity.EntityType != type)
            {
                GC.KeepAlive(this);
                return;
            }

            Valve valve = dbEntity as Valve;

            if (valve != null)
            {
                string ceqNo = valve.GetCEQNo();
                // A valve with no CEQ number cannot be matched to a pipe item, so it keeps its
                // current spray radius.
                if (string.IsNullOrEmpty(ceqNo))
                {
                    GC.KeepAlive(this);
                    return;
                }

                // The first pipe item with the same CEQ number and sprinkler data supplies the
                // spray circle radius, and the method returns. If nothing matches, the valve is
                // left unchanged.
                foreach (var item in ceqFile.PipeItems.Values)
                {
                    if (item.CEQNo != ceqNo)
                        continue;

                    if (item.Facility.Sprinkler == null)
                        continue;

                    valve.SprayWaterCircleRadius = item.Facility.Sprinkler.Radius;
                    GC.KeepAlive(this);
                    return;
                }
            }
        }

        /// <summary>Ceqs the export get formats.</summary>
        /// <param name="fEntity">The f entity.</param>
        /// <param name="ceqFile">The Ceq file.</param>
        /// <param name="expItem">The exp item.</param>
        /// <returns>An array of string.</returns>
        protected string[][] CEQExport_GetFormats(FacilityEntity fEntity, ValleLia.Entities.FacilityItems.CEQExportFile ceqFile, CEQExportItem expItem)
        {
            string[][] freeTexts = null;
            // Only an entity whose exact type is Pipe can yield several rows, through
            // GetCEQFormats, when it is a flexible pipe. Subclasses and other entities go through
            // GetCEQFormat, and a non-null result is wrapped as a one-row array.
            if (fEntity.GetType() == typeof(Pipe))
            {
                bool multi = ((Pipe)fEntity).IsCEQFlexiblePipe();
                if (multi == true)
                {
                    freeTexts = ((Pipe)fEntity).GetCEQFormats(ceqFile);
                }
                else
                {
                    string[] freeText = fEntity.GetCEQFormat(ceqFile, expItem);
                    if (freeText != null)
                    {
                        freeTexts = new string[1][];
                        freeTexts[0] = freeText;
                    }
                }
            }
            else
            {
                string[] freeText = fEntity.GetCEQFormat(ceqFile, expItem);
                if (freeText != null)
                {
                    freeTexts = new string[1][];
                    freeTexts[0] = freeText;
                }
            }

            // Union links are recorded only when at least one row exists and the entity has a
            // container node. A null result is returned unchanged.
            if (freeTexts != null)
            {
                if (freeTexts.Length > 0)
                {
                    ContainerNode container = fEntity.ContainerNode;
                    if (container != null)
                    {
                        // UnionChild for this entity maps each child ID to the container ID. The
                        // ContainsKey checks add each child once, so the first container to claim
                        // an ID keeps it. unionChildIds collects only the IDs newly added in this
                        // call.
                        uint entityId = fEntity.ExternalID;

                        List<uint> unionChildIds = new List<uint>();

                        // All centre IDs of the container are registered as union children.
                        for (int i = 0; i < container.CenterIDCount; i++)
                        {
                            uint id = container[i];
                            if (ceqFile.EntityInfoDict[entityId].UnionChild.ContainsKey(id) == false)
                            {
                                ceqFile.EntityInfoDict[entityId].UnionChild.Add(id, container.ID);
                                unionChildIds.Add(id);
                            }
                        }

                        // For a route movement, every single-line ID is registered.
                        if (container.Movement.IsRoute())
                        {
                            for (int i = 0; i < container.SingleIDCount; i++)
                            {
                                uint id = container.get_SingleID(i);
                                if (ceqFile.EntityInfoDict[entityId].UnionChild.ContainsKey(id) == false)
                                {
                                    ceqFile.EntityInfoDict[entityId].UnionChild.Add(id, container.ID);
                                    unionChildIds.Add(id);
                                }
                            }
                        }
                        else
                        {
                            // Outside a route, a single line is registered only if FindEntity
                            // resolves it to a SingleLine and at least one of its on-line IDs is
                            // missing from that line's Items. The break adds it once, however many
                            // such IDs exist.
                            for (int i = 0; i < container.SingleIDCount; i++)
                            {
                                uint id = container.get_SingleID(i);
                                if (ceqFile.EntityInfoDict[entityId].UnionChild.ContainsKey(id) == false)
                                {
                                    SingleLine single = FindEntity(entityId, id) as SingleLine;

                                    if (single != null)
                                    {
                                        foreach (var sid in single.OnLineIDs)
                                        {
                                            if (ceqFile.EntityInfoDict[single.ExternalID].Items.ContainsKey(sid) == false)
                                            {
                                                ceqFile.EntityInfoDict[entityId].UnionChild.Add(id, container.ID);
                                                unionChildIds.Add(id);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // IDs the export item already lists as union children are registered as
                        // well, with the same duplicate check.
                        foreach (uint id in expItem.UnionChildIDs)
                        {
                            if (ceqFile.EntityInfoDict[entityId].UnionChild.ContainsKey(id) == false)
                            {
                                ceqFile.EntityInfoDict[entityId].UnionChild.Add(id, container.ID);
                                unionChildIds.Add(id);
                            }
                        }

                        if (unionChildIds.Count > 0)
                        {
                            // The parent entry maps the container ID to the IDs newly added in
                            // this call. It is written only when there is at least one and the
                            // container is not recorded yet. For example, centre IDs {10, 11} with
                            // 11 already present add 10 → container to UnionChild and container →
                            // [10] to UnionParent.
                            if (ceqFile.EntityInfoDict[entityId].UnionParent.ContainsKey(container.ID) == false)
                            {
                                ceqFile.EntityInfoDict[entityId].UnionParent.Add(container.ID, unionChildIds.ToArray());
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            // The rows are returned whether or not union links were written, and null means the
            // entity produced no CEQ format.
            return freeTexts;
        }
    }
}
