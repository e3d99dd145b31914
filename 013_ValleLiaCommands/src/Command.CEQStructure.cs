/*
 * Turns the architecture items of an imported CEQ file into CAD entities: pillars, beams, walls,
 * floors, ceilings, roofs, footings, base lines, sleeves and openings.
 * CEQImport_CreateItemsArchitecture makes three passes over ceqFile.ArchitectureItems. The first
 * pass sends each item to a builder chosen by BECodeL. The second pass builds openings (BECodeL 8)
 * after every other kind has been tried. The third pass gathers the entities, moves them, names
 * their floors and sets up the envelope. A builder returns true only after it has stored its
 * entity in item.Architecture.Entity and set item.IsCreate; a false return is tallied as
 * unsupported under one shared message key.
 */
using System;
using System.Windows.Forms;
using SpreadsheetGear;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Facility;
using static ValleLia.Entities.General.Chart;
using ValleLia.Shading;


namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// Each pass is wrapped in a do/while(false) that runs once, so each block can declare its
        /// own ceqItems and loop locals. Builder failures and exceptions are recorded on the item
        /// collection rather than thrown, so one bad item does not stop the import.
        /// </summary>
        private void CEQImport_CreateItemsArchitecture(CEQImportFile ceqFile)
        {
            // These success counters feed only the debug summary at the end of the method.
            int dbPillarCount = 0;
            int dbBeamCount = 0;
            int dbWallCount = 0;
            int dbFloorCount = 0;
            int dbCeilingCount = 0;
            int dbRoofCount = 0;
            int dbFootingCount = 0;
            int dbArchiBaseLineCount = 0;
            int dbSleeveCount = 0;

            do
            {
                CEQItems ceqItems = ceqFile.ArchitectureItems;
                foreach (CEQItem item in ceqItems.Values)
                {
                    bool blLayer = false;
                    try
                    {
                        // When the file asks for import layers, the callback runs for every item
                        // before its builder; the builders copy item.LayerID into the entity.
                        if (ceqFile.IsSetImportLayer) CEQImport_SetImportLayerCallback(ceqItems, item);

                        // BECodeL is the major element code. A value outside 1–10 matches no case,
                        // so blLayer stays false and the item is counted as unsupported.
                        switch (item.BECodeL)
                        {
                            case 1: // 架構 柱
                                if ((blLayer = CEQImport_CreateArchitecturePillar(ceqFile, item))) dbPillarCount++; 
                                break;
                            case 2: // 架構 梁
                                if ((blLayer = CEQImport_CreateArchitectureBeam(ceqFile, item))) dbBeamCount++;
                                break;
                            case 3: // 架構 壁
                                if ((blLayer = CEQImport_CreateArchitectureWall(ceqFile, item))) dbWallCount++;
                                break;
                            case 4: // 架構 床
                                if ((blLayer = CEQImport_CreateArchitectureFloor(ceqFile, item))) dbFloorCount++;
                                break;
                            case 5: // 架構 天井
                                if ((blLayer = CEQImport_CreateArchitectureCeiling(ceqFile, item))) dbCeilingCount++;
                                break;
                            case 6: // 架構 陸屋根
                                if ((blLayer = CEQImport_CreateArchitectureRoof(ceqFile, item))) dbRoofCount++;
                                break;
                            case 7: // 架構 フーチング
                                if ((blLayer = CEQImport_CreateArchitectureFooting(ceqFile, item))) dbFootingCount++;
                                break;
                            case 8: // 架構 開口
                                // Openings are marked as handled here so they are not counted as
                                // unsupported in this pass; they are built in the second pass.
                                blLayer = true;
                                break;
                            case 9: // 構 通り芯
                                if ((blLayer = CEQImport_CreateArchitectureArchiBaseLine(item))) dbArchiBaseLineCount++;
                                break;
                            case 10: // 架構 スリーブ
                                if ((blLayer = CEQImport_CreateArchitectureSleeve(ceqFile, item))) dbSleeveCount++;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // If a builder throws, blLayer keeps its false start value, so the item is
                        // both logged as an error and counted below as unsupported.
                        ceqItems.ExceptionMessages.Add("作成エラー:" + item.CEQNo + "[" + item.BECode + "] " + ex.Message);
                    }
                    if (!blLayer)
                    {
                        // Every unsupported item adds one to the same key. Example: three failing
                        // items leave the key at 3 and raise NoneCount by 3.
                        string key = "建築躯体に未対応のため";
                        int cnt = ceqItems.NoneMessages.GetInt32(key, 0) + 1;
                        ceqItems.NoneMessages.set_Int32(key, cnt);
                        ceqItems.NoneCount++;
                    }
                }
            } while (false);


            // The second pass builds openings only. dbOpenCount counts real openings and
            // dbDummyCount counts fallback attempts.
            int dbDummyCount = 0;
            int dbOpenCount = 0;
            do
            {
                CEQItems ceqItems = ceqFile.ArchitectureItems;
                foreach (CEQItem item in ceqItems.Values)
                {
                    if (item.BECodeL != 8) continue;
                    try
                    {
                        bool blLayer = false;
                        // Only opening subcodes 1 and 2 are tried. Any other subcode leaves
                        // blLayer false and is counted as unsupported.
                        switch (item.BECodeS)
                        {
                            case 1:
                            case 2:
                                if (ceqFile.IsSetImportLayer) CEQImport_SetImportLayerCallback(ceqItems, item);
                                blLayer = CEQImport_CreateArchitectureOpening(ceqFile, item);
                                if (!blLayer)
                                {
                                    // If the real opening cannot be built, the fallback is tried.
                                    // dbDummyCount rises whether or not the fallback succeeds, and
                                    // blLayer takes the fallback's result.
                                    blLayer = CEQImport_CreateDummyOpening(item); dbDummyCount++;
                                }
                                else
                                {
                                    dbOpenCount++;
                                }
                                break;
                        }
                        // The unsupported count sits inside the try here. An opening that throws
                        // is therefore only logged as an error and is not counted as unsupported,
                        // unlike in the first pass.
                        if (!blLayer)
                        {
                            string key = "建築躯体に未対応のため";
                            int cnt = ceqItems.NoneMessages.GetInt32(key, 0) + 1;
                            ceqItems.NoneMessages.set_Int32(key, cnt);
                            ceqItems.NoneCount++;
                        }
                    }
                    catch (Exception ex)
                    {
                        ceqItems.ExceptionMessages.Add("作成エラー:" + item.CEQNo + "[" + item.BECode + "] " + ex.Message);
                    }
                }
            } while (false);

            // The third pass runs after both creation passes, so it sees every entity either pass
            // attached to the items.
            do
            {
                // This collection receives each item's entity and is passed to SetupAutoEnvelope
                // at the end of the block.
                Databases.DbEntities cad = new Databases.DbEntities();

                CEQItems ceqItems = ceqFile.ArchitectureItems;
                foreach (CEQItem item in ceqItems.Values)
                {
                    cad.Add(item.Architecture.Entity);
                }

                // Items are moved only when the file has a non-empty base point or a base point
                // matrix. The builders themselves work in the file's own coordinates.
                if (!ceqFile.BasePoint.IsEmpty() || ceqFile.IsSetBasePointMatrix)
                {
                    foreach (CEQItem item in ceqItems.Values)
                    {
                        CEQImport_MoveItem(ceqFile, item, null);
                    }
                }
                // Floor names are assigned only when the file gives a base floor name.
                if (!String.IsNullOrEmpty(ceqFile.BaseFloorName))
                {
                    foreach (CEQItem item in ceqItems.Values)
                    {
                        ceqFile.SetFloorName(item);
                    }
                }
                // The envelope setup runs last, after the moving and floor naming steps above.
                this.SetupAutoEnvelope(false, false, cad);
            } while (false);

            // The summary is printed only in debug mode and only when this named debug switch is
            // on.
            if (Application.Debug && Application.get_Debug("BE-Bridge入出力の件数を表示"))
            {
                // This value is the sum of all success counters, including fallback openings.
                // Example: 4 pillars and 2 beams give 6, printed as the 建築部材 total with 6点.
                int cntError = dbDummyCount + dbOpenCount + dbSleeveCount + dbArchiBaseLineCount + dbFootingCount + dbRoofCount + dbCeilingCount + dbFloorCount + dbWallCount + dbBeamCount + dbPillarCount;
                if (cntError > 0)
                {
                    Application.Message.Debug("□建築部材\t" + cntError + "点");
                    if (dbPillarCount > 0) Application.Message.Debug("\u3000柱\t" + dbPillarCount + "点");
                    if (dbBeamCount > 0) Application.Message.Debug("\u3000梁\t" + dbBeamCount + "点");
                    if (dbWallCount > 0) Application.Message.Debug("\u3000壁\t" + dbWallCount + "点");
                    if (dbFloorCount > 0) Application.Message.Debug("\u3000床\t" + dbFloorCount + "点");
                    if (dbCeilingCount > 0) Application.Message.Debug("\u3000天井\t" + dbCeilingCount + "点");
                    if (dbRoofCount > 0) Application.Message.Debug("\u3000屋根\t" + dbRoofCount + "点");
                    if (dbFootingCount > 0) Application.Message.Debug("\u3000フーチング\t" + dbFootingCount + "点");
                    if (dbArchiBaseLineCount > 0) Application.Message.Debug("\u3000通り芯\t" + dbArchiBaseLineCount + "点");
                    if (dbSleeveCount > 0) Application.Message.Debug("\u3000スリーブ\t" + dbSleeveCount + "点");

                    if (dbOpenCount > 0) Application.Message.Debug("\u3000開口\t" + dbOpenCount + "点");
                    if (dbDummyCount > 0) Application.Message.Debug("\u3000開口(立方体)\t" + dbDummyCount + "点");
                }
            }
            // GC.KeepAlive keeps this command object reachable until this point in the method.
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// Accepts pillar subcodes 1 to 3 (cylinder, box, H-steel). Any other subcode returns false
        /// before an entity is created.
        /// </summary>
        private bool CEQImport_CreateArchitecturePillar(CEQImportFile ceqFile, CEQItem item)
        {
            switch (item.BECodeS)
            {
                case 1:
                case 2:
                case 3:
                    break;
                default:
                    return false;
            }
            // The entity is created before the geometry checks. If a check fails, it is never
            // attached to the item.
            APillar pillar = (APillar)this.CreateEntity(typeof(APillar));

            CEQArchitectureItem itePillar = item.Architecture;

            Point pt1 = itePillar.StandardPoint1;
            Point pt2 = itePillar.StandardPoint2;
            Point vecMinor = itePillar.MinorVector;
            Point vecMajor = itePillar.MajorVector;

            Point vecZ = Point.ZVector;
            // When pt1 lies above pt2 along Z, the ends are swapped so pt1 becomes the lower end.
            // Both axes are reversed so the frame keeps pointing from pt1 toward pt2.
            if (vecZ.ComponentsOfVector(pt1 - pt2) > 0)
            {
                Calc.Swap(ref pt1, ref pt2);
                vecMinor.Reverse();
                vecMajor.Reverse();
            }

            // The unit normal completes the frame with the major axis and the minor axis. It
            // measures how far pt2 sits off the pillar axis.
            Point vecNormal = Point.Cross(vecMajor, vecMinor);
            Point vecNormalU = vecNormal.UnitVector();

            // dbY and dbZ are pt2's offsets from pt1 across the section. Both must be near zero,
            // meaning pt2 lies on the line through pt1 along the major axis. Example: pt1 (0,0,0)
            // and pt2 (0,0,3000) with major along Z gives 0 and 0 and is accepted. Moving pt2 to
            // (100,0,3000) with minor along X gives dbY = 100, and the pillar is rejected.
            double dbY = (pt2 - pt1).ComponentsOfVector(vecMinor);
            double dbZ = (pt2 - pt1).ComponentsOfVector(vecNormalU);
            if (!Calc.IsNearZero(dbY) || !Calc.IsNearZero(dbZ))
            {
                System.GC.KeepAlive(this);
                return false;
            }

            pillar.BasePoint = pt1;
            pillar.Vector = vecMinor;
            pillar.Normal = vecMajor;
            // Because only near-zero offsets pass the check above, these two offsets are always
            // stored as values close to zero.
            pillar.OffsetOfWidth = dbY;
            pillar.OffsetOfHeight = dbZ;

            switch (item.BECodeS)
            {
                case 1: //円柱
                    pillar.Type = APillar.PillarType.Cylinder;
                    // Cylinder and H-steel sections take width and height from "W" and "H". The
                    // box case uses "D" for both, which gives a square section.
                    pillar.Width = item.Architecture.ShapeDatas.get_Double("W");
                    pillar.Height = item.Architecture.ShapeDatas.get_Double("H");
                    break;
                case 2: //角柱
                    pillar.Type = APillar.PillarType.Box;
                    pillar.Width = item.Architecture.ShapeDatas.get_Double("D");
                    pillar.Height = item.Architecture.ShapeDatas.get_Double("D");
                    break;
                case 3: //H形鋼
                    pillar.Type = APillar.PillarType.HSteel;
                    pillar.Width = item.Architecture.ShapeDatas.get_Double("W");
                    pillar.Height = item.Architecture.ShapeDatas.get_Double("H");
                    pillar.WebThickness = item.Architecture.ShapeDatas.get_Double("T1");
                    pillar.FlangeThickness = item.Architecture.ShapeDatas.get_Double("T2");
                    break;
            }

            // Depth is the distance from pt1 to pt2's projection onto the axis through pt1 along
            // the major vector. Example: pt1 (0,0,0) and pt2 (0,0,3000) give a depth of 3000.
            Point pt1e = pt1 + vecMajor;
            Line linePillarCenter = new Line(pt1, pt1e);
            Point pt2e = linePillarCenter.Project(pt2);
            pillar.Depth = pt2e.Distance(pt1);

            Point vecZd3 = Point.ZVector;
            // If the normal points downward by more than 0.001, the base moves to the far end by
            // Depth and the normal is flipped. The pillar is then stored growing upward from its
            // lower end.
            if (pillar.Normal.ComponentsOfVector(vecZd3) < -0.001)
            {
                Point vecZe3 = pillar.Normal * pillar.Depth;
                Point pt3 = pillar.BasePoint + vecZe3;
                pillar.BasePoint = pt3;
                Point vecZx3 = pillar.Normal * (-1.0);
                pillar.Normal = vecZx3;
            }

            // Paint comes from the file's pillar setting. Pen, hatch and CG fields are reset to
            // fixed defaults, as in the other builders here.
            pillar.Paint = ceqFile.PaintArchitecturePillar;
            pillar.PenColor = 0;
            pillar.PenWidth = 0;
            pillar.PenPattern = 0;
            pillar.LayerID = item.LayerID;
            pillar.HatchStyle = 0;
            pillar.HatchPitch = 0f;
            pillar.HatchWidth = 1;
            pillar.CGColor = 0;
            pillar.HaveBrokenLine = false;

            // The third pass of the driver reads the entity stored here on the item. IsCreate
            // marks the item as built.
            item.Architecture.Entity = pillar;
            item.IsCreate = true;

            System.GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Beam subcodes 1–5 share the cube builder, 6 uses the arc builder and 7 the H builder.
        /// Any other subcode leaves the result false, so the beam counts as unsupported.
        /// </summary>
        private bool CEQImport_CreateArchitectureBeam(CEQImportFile ceqFile, CEQItem item)
        {
            bool blResult = false;
            switch (item.BECodeS)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    blResult = this.CEQImport_CreateArchitectureBeamCube(ceqFile, item);
                    break;
                case 6:
                    blResult = this.CEQImport_CreateArchitectureBeamArcType(ceqFile, item);
                    break;
                case 7:
                    blResult = this.CEQImport_CreateArchitectureBeamHType(ceqFile, item);
                    break;
            }
            return blResult;
        }
        /// <summary>
        /// Builds a slab outline from either a rectangle (subcode 1) or a point list (subcode 2);
        /// any other subcode returns false. It then gives the slab a thickness taken from "H".
        /// </summary>
        private bool CEQImport_CreateArchitectureFloor(CEQImportFile ceqFile, CEQItem item)
        {
            AFloor floor = (AFloor)this.CreateEntity(typeof(AFloor));

            PointArray pts = new PointArray();

            Point vecX = Point.XVector;
            Point vecY = Point.YVector;
            Point vecZ = Point.ZVector;
            Point vecDirection;
            switch (item.BECodeS)
            {
                // The rectangle's corners come from offsetting both standard points by ±W/2 along
                // the minor vector. Example: pt1 (0,0,0), pt2 (1000,0,0), minor (0,1,0) and W =
                // 200 give (0,100), (0,-100), (1000,-100) and (1000,100).
                case 1:     // 床配置 長方形表現
                    {
                        CEQArchitectureItem itemFloor = item.Architecture;

                        Point vecMajor = itemFloor.MajorVector;
                        Point vecMinor = itemFloor.MinorVector;
                        vecDirection = vecMajor;

                        // The normal is major × (−minor). For major X and minor Y, a right-handed
                        // cross product gives −Z, which the downward check near the end of the
                        // method then flips.
                        Point vecNormal = Point.Cross(vecMajor, -vecMinor);
                        vecZ = vecNormal.UnitVector();

                        Point pt1 = itemFloor.StandardPoint1;
                        Point pt2 = itemFloor.StandardPoint2;
                        double dbWidth = itemFloor.ShapeDatas.get_Double("W");

                        pts.Add(pt1 + ((vecMinor * dbWidth) / 2));
                        pts.Add(pt1 - ((vecMinor * dbWidth) / 2));
                        pts.Add(pt2 - ((vecMinor * dbWidth) / 2));
                        pts.Add(pt2 + ((vecMinor * dbWidth) / 2));
                        break;
                    }
                case 2:     // 床配置 多点表現
                    {
                        // The first vertex is BasePoint, followed by CP1 up to CP{CPN} in order.
                        // Missing keys are skipped without error, so the outline can have fewer
                        // vertices than CPN + 1.
                        pts.Add(item.Architecture.BasePoint);

                        int pointcount = item.Architecture.ShapeDatas.get_Int32("CPN");
                        int i = 1;
                        for (i = 1; i <= pointcount; i++)
                        {
                            string key = "CP" + i;
                            if (item.Architecture.ShapeDatas.ContainsKey(key))
                            {
                                pts.Add(item.Architecture.ShapeDatas.get_Point(key));
                            }
                        }
                        // A plane needs at least three vertices; with fewer, the floor is
                        // rejected.
                        if (pts.Count < 3)
                        {
                            System.GC.KeepAlive(this);
                            return false;
                        }
                        Point pt3 = pts[2];
                        Point pt2 = pts[1];
                        Point pt1 = pts[0];
                        // The plane comes from the first three vertices. The slab direction is the
                        // unit vector from vertex 0 to vertex 1.
                        Plane planeOfFloor = Plane.MakePlaneBy3Point(pt1, pt2, pt3);
                        Point pt1d = pts[0];
                        Point pt2d = pts[1] - pt1d;
                        vecDirection = pt2d.UnitVector();

                        vecZ = planeOfFloor.Normal;

                        // 左右、表裏のあるエンティティ生成の場合は、明示的に法線を決定する
                        if (vecZ.IsVertical(Point.ZVector)) //ｚ方向（X-Y平面）
                        {
                            if (vecZ.IsVertical(vecX))
                            {
                                if (vecZ.ComponentsOfVector(vecY) < -0.001)
                                    vecZ.Reverse();
                            }
                            else
                            {
                                if (vecZ.ComponentsOfVector(vecX) < -0.001)
                                    vecZ.Reverse();
                            }
                        }
                        else
                        {
                            if (vecZ.ComponentsOfVector(Point.ZVector) < -0.001) // ｙｚ方向
                                vecZ.Reverse();
                        }

                        // Vertices from index 3 onward are projected onto the plane so the outline
                        // stays flat. This runs only for five or more vertices; with exactly four,
                        // the fourth vertex is kept as given.
                        if (pts.Count > 4)
                        {
                            i = 3;
                            if (i < pts.Count)
                            {
                                do
                                {
                                    Point ptTemp = pts[i];
                                    Point ptTemp2 = planeOfFloor.Project(ptTemp);
                                    pts[i] = ptTemp2;
                                    i++;
                                } while (i < pts.Count);
                            }
                        }

                        break;
                    }
                default:
                    {
                        System.GC.KeepAlive(this);
                        return false;
                    }
            }

            // The polyface is used only to measure the outline's range. The slab's base point is
            // the center of that range, not the vertex average.
            Polyface poly = new Polyface();
            Point ptCenter = pts.CenterPoint;
            poly.Point = ptCenter;
            poly.Vector = vecDirection;
            poly.Normal = vecZ;
            poly.SetPoints(pts);

            Rectangle recPoly = poly.GetRange();

            floor.Vector = vecDirection;
            floor.Normal = vecZ;
            floor.NormalOfUpper = vecZ;
            floor.ThicknessOfSlab = item.Architecture.ShapeDatas.get_Double("H");

            floor.BasePoint = recPoly.Center;
            floor.SetPoints(pts);


            Point vecZd0 = Point.ZVector;
            // If the normal points downward, the base moves by the thickness against the normal
            // and the normal is flipped; NormalOfUpper keeps the unflipped vector. Example: base
            // (500,0,0), normal (0,0,-1) and thickness 150 give base (500,0,150) and normal
            // (0,0,1).
            if (floor.Normal.ComponentsOfVector(vecZd0) < -0.001)
            {
                Point vecZe0 = floor.Normal * floor.ThicknessOfSlab;
                Point pt0 = floor.BasePoint - vecZe0;
                floor.BasePoint = pt0;
                Point vecZx0 = floor.Normal * (-1.0);
                floor.Normal = vecZx0;
            }

            // Paint comes from the file's floor setting; the other style fields take the same
            // fixed defaults as the pillar.
            floor.Paint = ceqFile.PaintArchitectureFloor;
            floor.PenColor = 0;
            floor.PenWidth = 0;
            floor.PenPattern = 0;
            floor.LayerID = item.LayerID;
            floor.HatchStyle = 0;
            floor.HatchPitch = 0f;
            floor.HatchWidth = 1;
            floor.CGColor = 0;

            item.Architecture.Entity = floor;
            item.IsCreate = true;

            System.GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Builds the same outline as the floor builder, but shifted by H against the normal. The
        /// ceiling outline therefore lies one thickness below the given points along the normal.
        /// </summary>
        private bool CEQImport_CreateArchitectureCeiling(CEQImportFile ceqFile, CEQItem item)
        {
            ACeiling ceiling = (ACeiling)this.CreateEntity(typeof(ACeiling));

            PointArray pts = new PointArray();

            Point vecZ = Point.ZVector;
            Point vecY = Point.YVector;
            Point vecX = Point.XVector;
            Point vecDirection;
            // H is read before the switch because it is used both to shift the outline and as the
            // ceiling thickness.
            double dbH = item.Architecture.ShapeDatas.get_Double("H");
            switch (item.BECodeS)
            {
                case 1:     // 床／天井配置 長方形表現
                    {
                        CEQArchitectureItem itemFloor = item.Architecture;

                        Point vecMajor = itemFloor.MajorVector;
                        Point vecMinor = itemFloor.MinorVector;
                        vecDirection = vecMajor;

                        Point vecNormal = Point.Cross(vecMajor, -vecMinor);
                        vecZ = vecNormal.UnitVector();

                        // In the rectangle case the shift is applied to the two standard points
                        // before the ±W/2 corners are built.
                        Point pt1 = itemFloor.StandardPoint1 - (vecZ * dbH);
                        Point pt2 = itemFloor.StandardPoint2 - (vecZ * dbH);
                        double dbWidth = itemFloor.ShapeDatas.get_Double("W");

                        pts.Add(pt1 + ((vecMinor * dbWidth) / 2));
                        pts.Add(pt1 - ((vecMinor * dbWidth) / 2));
                        pts.Add(pt2 - ((vecMinor * dbWidth) / 2));
                        pts.Add(pt2 + ((vecMinor * dbWidth) / 2));
                        break;
                    }
                case 2:     // 床／天井配置 多点表現
                    {
                        pts.Add(item.Architecture.BasePoint);

                        int pointcount = item.Architecture.ShapeDatas.get_Int32("CPN");
                        int i = 1;
                        for (i = 1; i <= pointcount; i++)
                        {
                            string key = "CP" + i;
                            if (item.Architecture.ShapeDatas.ContainsKey(key))
                            {
                                pts.Add(item.Architecture.ShapeDatas.get_Point(key));
                            }
                        }
                        if (pts.Count < 3)
                        {
                            System.GC.KeepAlive(this);
                            return false;
                        }
                        Point pt3 = pts[2];
                        Point pt2 = pts[1];
                        Point pt1 = pts[0];
                        Plane planeOfFloor = Plane.MakePlaneBy3Point(pt1, pt2, pt3);
                        Point pt1d = pts[0];
                        Point pt2d = pts[1] - pt1d;
                        vecDirection = pt2d.UnitVector();

                        vecZ = planeOfFloor.Normal;

                        // 左右、表裏のあるエンティティ生成の場合は、明示的に法線を決定する
                        if (vecZ.IsVertical(Point.ZVector)) //ｚ方向（X-Y平面）
                        {
                            if (vecZ.IsVertical(vecX))
                            {
                                if (vecZ.ComponentsOfVector(vecY) < -0.001)
                                    vecZ.Reverse();
                            }
                            else
                            {
                                if (vecZ.ComponentsOfVector(vecX) < -0.001)
                                    vecZ.Reverse();
                            }
                        }
                        else
                        {
                            if (vecZ.ComponentsOfVector(Point.ZVector) < -0.001) // ｙｚ方向
                                vecZ.Reverse();
                        }

                        if (pts.Count > 4)
                        {
                            i = 3;
                            if (i < pts.Count)
                            {
                                do
                                {
                                    Point ptTemp = pts[i];
                                    Point ptTemp2 = planeOfFloor.Project(ptTemp);
                                    pts[i] = ptTemp2;
                                    i++;
                                } while (i < pts.Count);
                            }
                        }
                        // In the point-list case every vertex is shifted by H against the normal
                        // after the plane projection. Example: normal (0,0,1) and H = 20 lower a
                        // vertex at z 2700 to z 2680.
                        int k = 0;
                        if (0 < pts.Count)
                        {
                            do
                            {
                                Point pt0e = vecZ * dbH;
                                Point pt0 = pts[k];
                                Point pt0s = pt0 - pt0e;
                                pts[k] = pt0s;
                                k++;
                            } while (k < pts.Count);
                        }
                        break;
                    }
                default:
                    {
                        System.GC.KeepAlive(this);
                        return false;
                    }
            }

            Polyface poly = new Polyface();
            Point ptCenter = pts.CenterPoint;
            poly.Point = ptCenter;
            poly.Vector = vecDirection;
            poly.Normal = vecZ;
            poly.SetPoints(pts);

            Rectangle recPoly = poly.GetRange();

            ceiling.Vector = vecDirection;
            ceiling.Normal = vecZ;
            ceiling.NormalOfUpper = vecZ;
            ceiling.Thickness = dbH;

            ceiling.BasePoint = recPoly.Center;
            ceiling.SetPoints(pts);

            Point vecZd1 = Point.ZVector;
            // Unlike the floor, a downward normal here moves the base along the normal, not
            // against it. Example: base z 0, normal (0,0,-1) and thickness 20 give base z −20 and
            // normal (0,0,1).
            if (ceiling.Normal.ComponentsOfVector(vecZd1) < -0.001)
            {
                Point vecZe1 = ceiling.Normal * ceiling.Thickness;
                Point pt1 = ceiling.BasePoint + vecZe1;
                ceiling.BasePoint = pt1;
                Point vecZx1 = ceiling.Normal * (-1.0);
                ceiling.Normal = vecZx1;
            }

            ceiling.Paint = ceqFile.PaintArchitectureCeiling;
            ceiling.PenColor = 0;
            ceiling.PenWidth = 0;
            ceiling.PenPattern = 0;
            ceiling.LayerID = item.LayerID;
            ceiling.HatchStyle = 0;
            ceiling.HatchPitch = 0f;
            ceiling.HatchWidth = 1;
            ceiling.CGColor = 0;

            item.Architecture.Entity = ceiling;
            item.IsCreate = true;

            System.GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Follows the ceiling builder step for step, including the shift by H against the normal
        /// and the downward-normal flip. It differs only in the entity type, the Thickness property
        /// it fills and the paint setting.
        /// </summary>
        private bool CEQImport_CreateArchitectureRoof(CEQImportFile ceqFile, CEQItem item)
        {
            ARoof roof = (ARoof)this.CreateEntity(typeof(ARoof));

            PointArray pts = new PointArray();

            Point vecZ = Point.ZVector;
            Point vecY = Point.YVector;
            Point vecX = Point.XVector;
            Point vecDirection;
            // H serves both as the offset applied to the outline and as the roof thickness.
            double dbH = item.Architecture.ShapeDatas.get_Double("H");
            switch (item.BECodeS)
            {
                case 1:     // 床／天井配置 長方形表現
                    {
                        CEQArchitectureItem itemFloor = item.Architecture;

                        Point vecMajor = itemFloor.MajorVector;
                        Point vecMinor = itemFloor.MinorVector;
                        vecDirection = vecMajor;

                        Point vecNormal = Point.Cross(vecMajor, -vecMinor);
                        vecZ = vecNormal.UnitVector();

                        Point pt1 = itemFloor.StandardPoint1 - (vecZ * dbH);
                        Point pt2 = itemFloor.StandardPoint2 - (vecZ * dbH);
                        double dbWidth = itemFloor.ShapeDatas.get_Double("W");

                        pts.Add(pt1 + ((vecMinor * dbWidth) / 2));
                        pts.Add(pt1 - ((vecMinor * dbWidth) / 2));
                        pts.Add(pt2 - ((vecMinor * dbWidth) / 2));
                        pts.Add(pt2 + ((vecMinor * dbWidth) / 2));
                        break;
                    }
                case 2:     // 床／天井配置 多点表現
                    {
                        pts.Add(item.Architecture.BasePoint);

                        int pointcount = item.Architecture.ShapeDatas.get_Int32("CPN");
                        int i = 1;
                        for (i = 1; i <= pointcount; i++)
                        {
                            string key = "CP" + i;
                            if (item.Architecture.ShapeDatas.ContainsKey(key))
                            {
                                pts.Add(item.Architecture.ShapeDatas.get_Point(key));
                            }
                        }
                        if (pts.Count < 3)
                        {
                            System.GC.KeepAlive(this);
                            return false;
                        }
                        Point pt3 = pts[2];
                        Point pt2 = pts[1];
                        Point pt1 = pts[0];
                        Plane planeOfFloor = Plane.MakePlaneBy3Point(pt1, pt2, pt3);
                        Point pt1d = pts[0];
                        Point pt2d = pts[1] - pt1d;
                        vecDirection = pt2d.UnitVector();

                        vecZ = planeOfFloor.Normal;

                        // 左右、表裏のあるエンティティ生成の場合は、明示的に法線を決定する
                        if (vecZ.IsVertical(Point.ZVector)) //ｚ方向（X-Y平面）
                        {
                            if (vecZ.IsVertical(vecX))
                            {
                                if (vecZ.ComponentsOfVector(vecY) < -0.001)
                                    vecZ.Reverse();
                            }
                            else
                            {
                                if (vecZ.ComponentsOfVector(vecX) < -0.001)
                                    vecZ.Reverse();
                            }
                        }
                        else
                        {
                            if (vecZ.ComponentsOfVector(Point.ZVector) < -0.001) // ｙｚ方向
                                vecZ.Reverse();
                        }

                        if (pts.Count > 4)
                        {
                            i = 3;
                            if (i < pts.Count)
                            {
                                do
                                {
                                    Point ptTemp = pts[i];
                                    Point ptTemp2 = planeOfFloor.Project(ptTemp);
                                    pts[i] = ptTemp2;
                                    i++;
                                } while (i < pts.Count);
                            }
                        }
                        // Every outline vertex is shifted by H against the normal, the same way as
                        // in the ceiling builder.
                        int k = 0;
                        if (0 < pts.Count)
                        {
                            do
                            {
                                Point pt0e = vecZ * dbH;
                                Point pt0 = pts[k];
                                Point pt0s = pt0 - pt0e;
                                pts[k] = pt0s;
                                k++;
                            } while (k < pts.Count);
                        }
                        break;
                    }
                default:
                    {
                        System.GC.KeepAlive(this);
                        return false;
                    }
            }

            Polyface poly = new Polyface();
            Point ptCenter = pts.CenterPoint;
            poly.Point = ptCenter;
            poly.Vector = vecDirection;
            poly.Normal = vecZ;
            poly.SetPoints(pts);

            Rectangle recPoly = poly.GetRange();

            roof.Vector = vecDirection;
            roof.Normal = vecZ;
            roof.NormalOfUpper = vecZ;
            roof.Thickness = dbH;

            roof.BasePoint = recPoly.Center;
            roof.SetPoints(pts);

            Point vecZd2 = Point.ZVector;
            // A downward normal moves the base by the thickness along the normal before flipping
            // it, matching the ceiling builder.
            if (roof.Normal.ComponentsOfVector(vecZd2) < -0.001)
            {
                Point vecZe2 = roof.Normal * roof.Thickness;
                Point pt2 = roof.BasePoint + vecZe2;
                roof.BasePoint = pt2;
                Point vecZx2 = roof.Normal * (-1.0);
                roof.Normal = vecZx2;
            }

            roof.Paint = ceqFile.PaintArchitectureRoof;
            roof.PenColor = 0;
            roof.PenWidth = 0;
            roof.PenPattern = 0;
            roof.LayerID = item.LayerID;
            roof.HatchStyle = 0;
            roof.HatchPitch = 0f;
            roof.HatchWidth = 1;
            roof.CGColor = 0;

            item.Architecture.Entity = roof;
            item.IsCreate = true;

            System.GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Never rejects an item by subcode. Subcode 2 becomes an H-steel footing with web and
        /// flange thickness from "T1" and "T2"; every other subcode stays Standard with zero
        /// thickness values.
        /// </summary>
        private bool CEQImport_CreateArchitectureFooting(CEQImportFile ceqFile, CEQItem item)
        {
            AFooting foot = (AFooting)this.CreateEntity(typeof(AFooting));
            foot.Type = AFooting.FootingType.Standard;

            CEQArchitectureItem itemFooting = item.Architecture;
            Point vecMinor = itemFooting.MinorVector;
            Point vecMajor = itemFooting.MajorVector;
            double dbWidth = itemFooting.ShapeDatas.get_Double("W");
            double dbHeight = item.Architecture.ShapeDatas.get_Double("H");

            double webThickness = 0.0;
            double flangeThickness = 0.0;
            switch (item.BECodeS)
            {
                case 2: //基礎梁
                    foot.Type = AFooting.FootingType.HSteel;
                    webThickness = item.Architecture.ShapeDatas.get_Double("T1");
                    flangeThickness = item.Architecture.ShapeDatas.get_Double("T2");
                    break;
            }

            Point pt1 = itemFooting.StandardPoint1;
            Point pt2 = itemFooting.StandardPoint2;
            // Depth is the straight distance between the two standard points, not a length
            // projected onto an axis as in the pillar builder.
            double dbDepth = pt1.Distance(pt2);


            foot.Vector = vecMinor;
            foot.Normal = vecMajor;
            foot.Width1 = dbWidth;
            foot.Height1 = dbHeight;
            foot.Depth1 = dbDepth;

            // The second section repeats the width and height of the first with zero depth, so the
            // footing has one uniform section.
            foot.Width2 = dbWidth;
            foot.Height2 = dbHeight;
            foot.Depth2 = 0.0;
            // The footing is anchored at the second standard point.
            foot.BasePoint = pt2;
            foot.WebThickness = webThickness;
            foot.FlangeThickness = flangeThickness;

            // Unlike the pillar builder, the broken-line flag is set to true here.
            foot.HaveBrokenLine = true;
            foot.Paint = ceqFile.PaintArchitectureFooting;
            foot.PenColor = 0;
            foot.PenWidth = 0;
            foot.PenPattern = 0;
            foot.LayerID = item.LayerID;
            foot.HatchStyle = 0;
            foot.HatchPitch = 0f;
            foot.HatchWidth = 1;
            foot.CGColor = 0;

            item.Architecture.Entity = foot;
            item.IsCreate = true;

            System.GC.KeepAlive(this);
            return true;

        }
    }
}
