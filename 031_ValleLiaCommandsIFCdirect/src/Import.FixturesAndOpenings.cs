/*
 * Imports IFC doors, windows and their openings into host walls and other architecture entities,
 * and renames imported layers. For each void relation, AddOpeningAndFixture first tries
 * SetFixtureLink, which builds a Fixture through CreateFixture and CreateFixtureEntity and keeps
 * it only if it fits. If no fixture is kept, AddOpeningAndFixture cuts each sweep outline through
 * AddOpening instead. Rejected openings are recorded in the Excel report or the log, and a failure
 * can roll back the host's openings and every fixture in the relation group. ConvLayerName and
 * ConvLayerNameForFilder run separately and rename layers using the prefix pairs in
 * IfcLayerNameExist.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Commands.DWGdirect;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Entities;

namespace ValleLia.Commands.IFCdirect
{
    public partial class Import : ValleLia.Commands.DWGdirect.Import
    {
        #region ifc開口

        /// <summary>
        /// Builds a Fixture for a door or window IFC entity, places it in the wall's frame and adds
        /// it to the wall. Returns null when there are no shape items or when the fixture's axis is
        /// too far from the wall direction. Even when it returns a fixture, the caller may still
        /// delete it if it does not fit.
        /// </summary>
        private Fixture CreateFixture(AWall wall, IfcEntity ifcEntity, IfcShapeItems items)
        {
            Fixture fixture;
            double liningDepth;
            ValleLia.Math.Point location = default(ValleLia.Math.Point);
            ValleLia.Math.Point point;
            ValleLia.Math.Point directionZ;
            ValleLia.Math.Point normal;
            double widthScale;
            double heightScale;
            ValleLia.Math.Point item;
            ValleLia.Math.Point point3;
            ValleLia.Math.Point point4;
            ValleLia.Math.Point point5;
            double frameLugSize;
            // Only the first shape item is used, for colours, floor name and layer; any further
            // items are ignored.
            IfcShapeItem item2 = null;
            if (items.Count > 0)
            {
                item2 = items[0];
            }
            if (item2 == null)
            {
                return null;
            }
            // The placement matrix maps the local axes to model space: local Z becomes the fixture
            // Normal, and local X (held in the local named normal) becomes the fixture Vector.
            ValleLia.Math.Matrix identity = ValleLia.Math.Matrix.Identity;
            ifcEntity.GetEntityPointAndMatrix(ref location, ref identity);
            directionZ = ValleLia.Math.Point.ZVector * identity;
            normal = ValleLia.Math.Point.XVector * identity;
            fixture = null;
            // The direction check is skipped only for arc walls with a non-zero OffsetOfArc. For
            // every other wall, an X axis that is neither parallel to the wall Vector nor at an
            // Angle below 45.0 to it returns null, because fixture is still null here.
            if ((wall.Type != AWall.WallType.Arc) || (wall.OffsetOfArc == 0.0))
            {
                ValleLia.Math.Point vector = wall.Vector;
                if (!vector.IsParallel(normal))
                {
                    vector = wall.Vector;
                    if (!(vector.Angle(normal) < 45.0))
                    {
                        return fixture;
                    }
                }
            }
            // liningDepth starts at 0.0 and stays there unless CreateFixtureEntity finds a lining
            // property set, which leaves the frame lug size below untouched.
            liningDepth = 0.0;
            fixture = this.CreateFixtureEntity(ifcEntity, ref liningDepth);
            fixture.Normal = directionZ;
            fixture.Vector = normal;
            // Overall sizes are scaled by UnitConvertLength; for example, an OverallWidth of 0.9
            // with a factor of 1000 gives a BreadthIncludeFrame of 900.
            widthScale = this.importSettings.UnitConvertLength;
            fixture.BreadthIncludeFrame = ifcEntity.GetDouble("OverallWidth") * widthScale;
            heightScale = this.importSettings.UnitConvertLength;
            fixture.DepthIncludeFrame = ifcEntity.GetDouble("OverallHeight") * heightScale;
            // Thickness is set to 10.0 here, after CreateFixtureEntity has run, and this value
            // feeds both the base point offset and the lug size below.
            fixture.Thickness = 10.0;
            // The base point is moved from the IFC placement point by half the breadth along
            // Vector and half the thickness along YVector. With a breadth of 900 and a thickness
            // of 10, that is 450 along Vector and 5 along YVector.
            point5 = fixture.YVector * fixture.Thickness * 0.5;
            point4 = (fixture.Vector * fixture.BreadthIncludeFrame) * 0.5;
            point3 = ((location + point4) + point5);
            fixture.BasePoint = point3;
            // Windows with a frame are pushed a further FrameWidth along Normal; doors keep the
            // base point computed above.
            if ((fixture.FixtureCategory == Fixture.FixtureCategoryFlags.Window) && fixture.HaveFrame)
            {
                item = fixture.Normal * fixture.FrameWidth;
                point = fixture.BasePoint + item;
                fixture.BasePoint = point;
            }
            fixture.PenColor = this.GetDrawColor(item2);
            fixture.CGColor = GetCGColor(item2);
            fixture.PenWidth = 0;
            fixture.PenPattern = 0;
            fixture.Paint = GetPaintFlag(ifcEntity);
            fixture.BaseFloorName = item2.BaseFloorName;
            bool changed = false;
            // Building is the default layer category; changed reports whether
            // GetCreateLayerCategory picked a different one.
            ValleLia.Drawing.Layer.LayerCategory createLayerCategory = GetCreateLayerCategory(ifcEntity, ValleLia.Drawing.Layer.LayerCategory.Building, ref changed);
            // createLayerForc is 1 only when the category stayed Building, and is passed on as a
            // bool.
            byte createLayerForc = (byte)((createLayerCategory == ValleLia.Drawing.Layer.LayerCategory.Building) ? 1 : 0);
            fixture.LayerID = GetIfcLayerID(ifcEntity, item2, false, createLayerCategory, createLayerForc != 0, changed);
            if (fixture.HaveFrame && (liningDepth > 0.0))
            {
                // The lug is half of the lining depth that the panel does not use. A depth of 120
                // with a thickness of 10 gives 55, and a depth of 6 would give -2, which is
                // clamped to 0.
                frameLugSize = (liningDepth - fixture.Thickness) * 0.5;
                if (frameLugSize < 0.0)
                {
                    frameLugSize = 0.0;
                }
                fixture.FrameLugSize = frameLugSize;
            }
            // The fixture is attached to the wall before the caller decides whether to keep it, so
            // a rejected fixture must be deleted through Fixture.Delete.
            wall.AddFixture(fixture, true);
            return fixture;
        }

        /// <summary>
        /// Creates an empty Fixture, sets its category and type from the IFC class and its type
        /// object, and reads lining and panel properties. The lining depth is returned through the
        /// ref argument for the caller's lug calculation.
        /// </summary>
        private Fixture CreateFixtureEntity(IfcEntity ifcEntity, ref double liningDepth)
        {
            IfcEntity entity2;
            string str3;
            string str;
            string str2;
            IfcEntity entity = null;
            Fixture fixture = (Fixture)base.CreateEntity(typeof(Fixture));
            string entityClass = ifcEntity.EntityClass;
            // Only IfcDoor gives a door; every other class, such as IfcWindow, is treated as a
            // fixed window by default.
            string str4 = "IfcDoor";
            if (entityClass == str4)
            {
                fixture.FixtureCategory = Fixture.FixtureCategoryFlags.Door;
                fixture.FixtureType = Fixture.FixtureTypeFlags.Door;
            }
            else
            {
                fixture.FixtureCategory = Fixture.FixtureCategoryFlags.Window;
                fixture.FixtureType = Fixture.FixtureTypeFlags.Fixed;
            }
            entity = null;
            // The type object is looked up by the occurrence's P21ID. With no entry, the default
            // category and type stay as set above, and liningDepth is left unchanged.
            if (this.importSettings.TypeClassEntity.TryGetValue(ifcEntity.P21ID, out entity))
            {
                // OperationType holds a STEP enumeration literal, dots included, so the
                // comparisons below match exact strings such as ".SINGLE_SWING_LEFT.". A value
                // that matches no branch keeps the default type.
                str3 = entity.GetString("OperationType");
                if (fixture.FixtureCategory == Fixture.FixtureCategoryFlags.Door)
                {
                    if ((str3 == ".SINGLE_SWING_LEFT.") || (str3 == ".SINGLE_SWING_RIGHT."))
                    {
                        fixture.FixtureType = Fixture.FixtureTypeFlags.DoorSingle;
                        // PartsReverse is true only for the RIGHT variant, so the left and right
                        // swings share one type and differ only in this flag.
                        fixture.PartsReverse = (str3 == ".SINGLE_SWING_RIGHT.");
                    }
                    else if (str3 == ".DOUBLE_DOOR_SINGLE_SWING.")
                    {
                        fixture.FixtureType = Fixture.FixtureTypeFlags.DoorDouble;
                    }
                    else if ((str3 == ".DOUBLE_SWING_LEFT.") || (str3 == ".DOUBLE_SWING_RIGHT."))
                    {
                        fixture.FixtureType = Fixture.FixtureTypeFlags.DoorSwing;
                        fixture.PartsReverse = (str3 == ".DOUBLE_SWING_RIGHT.");
                    }
                    else if ((str3 == ".DOUBLE_DOOR_DOUBLE_SWING.") || (str3 == ".REVOLVING.") || (str3 == ".DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_LEFT.") || (str3 == ".DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_RIGHT."))
                    {
                        fixture.FixtureType = Fixture.FixtureTypeFlags.Revolving;
                    }
                    else if ((((((str3 == ".SLIDING_TO_LEFT.") || (str3 == ".SLIDING_TO_RIGHT.")) || (str3 == ".DOUBLE_DOOR_SLIDING.")) || (str3 == ".FOLDING_TO_LEFT.")) || (str3 == ".FOLDING_TO_RIGHT.")) || (str3 == ".DOUBLE_DOOR_FOLDING."))
                    {
                        fixture.FixtureType = Fixture.FixtureTypeFlags.Sliding;
                    }
                }
                else if (str3 == ".SINGLE_PANEL.")
                {
                    // Window operation types are mapped by panel count: single panel is Fixed,
                    // double vertical is Sliding, and triple vertical is Louver.
                    fixture.FixtureType = Fixture.FixtureTypeFlags.Fixed;
                }
                else if (str3 == ".DOUBLE_PANEL_VERTICAL.")
                {
                    fixture.FixtureType = Fixture.FixtureTypeFlags.Sliding;
                }
                else if (str3 == ".TRIPLE_PANEL_VERTICAL.")
                {
                    fixture.FixtureType = Fixture.FixtureTypeFlags.Louver;
                }
                // Property sets are matched by class name built from the occurrence class; for
                // example, "IfcDoor" plus "LiningProperties" must equal "IfcDoorLiningProperties".
                // If several sets match, the last one read wins.
                using (List<IfcEntity>.Enumerator enumerator = entity.GetEntities("HasPropertySets").GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        str = (entity2 = enumerator.Current).EntityClass;
                        str4 = "LiningProperties";
                        if (str == (ifcEntity.EntityClass + str4))
                        {
                            // A LiningThickness of exactly zero means no frame, and FrameWidth is
                            // then not written.
                            double liningThickness = entity2.GetDouble("LiningThickness") * this.importSettings.UnitConvertLength;
                            byte hasFrame = (liningThickness != 0.0) ? (byte)1 : (byte)0;
                            fixture.HaveFrame = hasFrame != 0;
                            if (fixture.HaveFrame)
                            {
                                fixture.FrameWidth = liningThickness;
                            }
                            // LiningDepth is passed back in model units, even when the lining
                            // thickness is zero.
                            liningDepth = entity2.GetDouble("LiningDepth") * this.importSettings.UnitConvertLength;
                            continue;
                        }
                        str2 = entity2.EntityClass;
                        str4 = "PanelProperties";
                        // PanelDepth sets Thickness here, and CreateFixture then sets Thickness to
                        // 10.0 afterwards.
                        if (str2 == (ifcEntity.EntityClass + str4))
                        {
                            double panelDepth = entity2.GetDouble("PanelDepth") * this.importSettings.UnitConvertLength;
                            fixture.Thickness = panelDepth;
                        }
                    }
                }
            }
            return fixture;
        }

        /// <summary>
        /// Tries to satisfy an opening with a fixture. It returns true when a fixture was created
        /// and kept, or when an overall-size opening was added, and false otherwise. The caller
        /// then skips cutting the opening outline.
        /// </summary>
        private bool SetFixtureLink(IfcEntity ifcEntity, AWall wall, IfcRelVoidsItem item)
        {
            Fixture fixture;
            bool retValue = false;

            // Both filters are applied to the fixture entity; an entity that fails either is never
            // turned into a fixture.
            if (!this.ReadFile_DebugPImportSort21ID(item.ifcFixtureEntity))
            {
                return false;
            }
            if (!this.IsSortItemSelect(item.ifcFixtureEntity.P21ID))
            {
                return false;
            }
            // Without a host wall nothing is attempted, and the result stays false.
            if (wall != null)
            {
                ImportSettings importSettings = this.importSettings;
                // A fixture object is built only when fixture loading is enabled and the IFC
                // element has no ParentEntity. Otherwise the overall-size branch below may still
                // apply.
                if (importSettings.FlugLoadArchitectureFixture && (ifcEntity.ParentEntity == null))
                {
                    fixture = this.CreateFixture(wall, item.ifcFixtureEntity, item.ifcFixtureShapeItems);
                    if (fixture != null)
                    {
                        // With overall fitting on, positive overall width and height alone are
                        // enough to keep the fixture; otherwise FixtureFitOpening must succeed
                        // against the opening shapes.
                        if ((this.importSettings.FlugOverallFitFixture && (fixture.BreadthIncludeFrame > 0.0)) && (fixture.DepthIncludeFrame > 0.0))
                        {
                            retValue = true;
                        }
                        else if (this.FixtureFitOpening(wall, fixture, item.ifcOpeningEntity, item.ifcOpeningShapeItems))
                        {
                            retValue = true;
                        }
                        // A kept fixture is moved by the import offset and recorded on the
                        // relation item, so AddOpeningAndFixture can delete it later if the group
                        // fails.
                        if (retValue)
                        {
                            fixture.Move(this.importSettings.MoveArg);
                            item.FixtureEntity = fixture;
                            item.isCreateFixture = true;
                        }
                        else
                        {
                            fixture.Delete();
                        }
                    }
                }
                else if (importSettings.FlugOverallFitFixture)
                {
                    // This branch runs when fixture loading is off or the element has a parent.
                    // AddFixtureOverallOpening can only turn the result to true, never back to
                    // false.
                    retValue = this.AddFixtureOverallOpening(wall, item.ifcFixtureEntity) ? true : retValue;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Computes a box around the entities, aligned to normal and vector. The eight corners of
        /// each entity box are projected with ToPlane, and the min and max are tracked on each
        /// plane axis. With no entities, the box keeps all zero extents.
        /// </summary>
        private ValleLia.Math.Box GetBoundingBox(List<Entity> sourceEntities, ValleLia.Math.Point normal, ValleLia.Math.Point vector)
        {
            double x;
            bool hasPoint;
            double maxX = 0.0;
            double maxY = 0.0;
            double maxZ = 0.0;
            double minX = 0.0;
            double minY = 0.0;
            double minZ = 0.0;
            ValleLia.Math.Point point2;
            ValleLia.Math.Point point3;
            ValleLia.Math.Point point4;
            // point5 is the unit cross of normal and vector, and it serves as the box's second
            // in-plane axis when the centre is rebuilt.
            ValleLia.Math.Matrix tm = ValleLia.Math.Matrix.ToPlane(normal, vector);
            ValleLia.Math.Point point = ValleLia.Math.Point.Cross(normal, vector);
            ValleLia.Math.Point point5 = point.UnitVector();

            Box empty = new Box();
            hasPoint = false;
            foreach (Entity entity in sourceEntities)
            {
                Box box = new Box();
                // An exact PolygonMesh is asked for a box already aligned to normal and vector;
                // any other type, including subclasses, uses its plain bounding box.
                if (entity.GetType() == typeof(ValleLia.Entities.General.PolygonMesh))
                {
                    box = ((ValleLia.Entities.General.PolygonMesh)entity).GetBoundingBox(normal, vector);
                }
                else
                {
                    box = entity.GetBoundingBox();
                }
                Box box3 = box;
                box3.Transform(tm);
                int index = 0;
                // The first corner seen sets all six bounds, so no sentinel values are needed; the
                // else-if is enough because a value below min can never also be above max.
                do
                {
                    point2 = box3.get_Edge(index);
                    x = point2.X;
                    double y = point2.Y;
                    double z = point2.Z;
                    if (!hasPoint)
                    {
                        minX = x;
                        maxX = x;
                        minY = y;
                        maxY = y;
                        minZ = z;
                        maxZ = z;
                        hasPoint = true;
                    }
                    else
                    {
                        if (x < minX)
                        {
                            minX = x;
                        }
                        else if (x > maxX)
                        {
                            maxX = x;
                        }
                        if (y < minY)
                        {
                            minY = y;
                        }
                        else if (y > maxY)
                        {
                            maxY = y;
                        }
                        if (z < minZ)
                        {
                            minZ = z;
                        }
                        else if (z > maxZ)
                        {
                            maxZ = z;
                        }
                    }
                    index++;
                }
                while (index < 8);
            }
            // The centre is the mid-point on the plane X and Y axes but sits at minZ along normal.
            // For example, X from -450 to 450 and Y from 0 to 2000 give a centre offset of 0 along
            // vector, 1000 along point5, and minZ along normal.
            point4 = normal * minZ;
            point3 = (point5 * (maxY + minY)) * 0.5;
            point2 = (((vector * (maxX + minX)) * 0.5) + point3) + point4;
            empty.Center = point2;
            empty.Vector = vector;
            empty.Normal = normal;
            empty.Width = maxX - minX;
            empty.Height = maxY - minY;
            empty.Depth = maxZ - minZ;
            return empty;
        }

        /// <summary>
        /// Processes every void relation of one host. Each opening is either satisfied by a linked
        /// fixture or cut from its sweep shapes. Returns false when a cut failed and was not rolled
        /// back; in that case every fixture of the group is deleted and all item flags are cleared.
        /// </summary>
        private bool AddOpeningAndFixture(IfcEntity ifcEntity, ArchitectureEntity architectureEntity, IfcRelVoidsItems ifcRelVoidsItems)
        {
            bool createFixtureEntity = true;
            foreach (IfcRelVoidsItem item2 in ifcRelVoidsItems)
            {
                IfcEntity ifcOpeningEntity = item2.ifcOpeningEntity;
                // Items without an opening entity or shapes, or filtered out by sort or selection,
                // are skipped and keep their flags.
                if (((ifcOpeningEntity != null) && (item2.ifcOpeningShapeItems != null)) && (this.ReadFile_DebugPImportSort21ID(ifcOpeningEntity) && this.IsSortItemSelect(item2.ifcOpeningEntity.P21ID)))
                {
                    AWall creator = architectureEntity as AWall;
                    // Only walls can take a fixture; when the fixture link succeeds, the opening
                    // counts as created and no outline is cut.
                    if (((creator != null) && (item2.ifcFixtureEntity != null)) && (item2.ifcFixtureShapeItems != null))
                    {
                        byte fixtureLinked = (byte)(this.SetFixtureLink(ifcEntity, creator, item2) ? 1 : 0);
                        if (fixtureLinked != 0)
                        {
                            item2.isCreateOpening = true;
                            continue;
                        }
                    }
                    // The existing opening outlines are saved only when opening loading is on, so
                    // that a failed cut can be rolled back below.
                    List<ValleLia.Math.PointArray> list = new List<ValleLia.Math.PointArray>();
                    if (this.importSettings.FlugLoadArchitectureOpening)
                    {
                        int openingCount = architectureEntity.GetOpeningCount();
                        int index = 0;
                        if (0 < openingCount)
                        {
                            do
                            {
                                list.Add(architectureEntity.GetOpeningPoints(index));
                                index++;
                            }
                            while (index < openingCount);
                        }
                    }
                    // Shapes are added one by one, and the first failure stops the loop. Shapes
                    // added earlier in this item stay on the host unless the rollback below runs.
                    foreach (IfcShapeItem item4 in item2.ifcOpeningShapeItems)
                    {
                        if (!this.AddOpening(architectureEntity, item2.ifcOpeningEntity, item4))
                        {
                            createFixtureEntity = false;
                            break;
                        }
                    }
                    // When opening loading is on, a failure clears the host's openings, restores
                    // the saved outlines, and resets the result to true, so only this item is
                    // dropped. When it is off, createFixtureEntity stays false for the rest of the
                    // loop.
                    if (!createFixtureEntity && this.importSettings.FlugLoadArchitectureOpening)
                    {
                        createFixtureEntity = true;
                        item2.isCreateOpening = false;
                        architectureEntity.ClearOpening();
                        int restoreIndex = 0;
                        if (0 < list.Count)
                        {
                            do
                            {
                                architectureEntity.AddOpening(list[restoreIndex]);
                                restoreIndex++;
                            }
                            while (restoreIndex < list.Count);
                        }
                    }
                    else
                    {
                        // This is also reached after a failure when opening loading is off; the
                        // cleanup below then clears the flag again.
                        item2.isCreateOpening = true;
                    }
                }
            }
            // Cleanup runs over every item in the group, including those that succeeded, and
            // removes every fixture already created.
            if (!createFixtureEntity)
            {
                foreach (IfcRelVoidsItem item5 in ifcRelVoidsItems)
                {
                    Fixture fixtureEntity = item5.FixtureEntity;
                    if (fixtureEntity != null)
                    {
                        fixtureEntity.Delete();
                        item5.FixtureEntity = null;
                    }
                    item5.isCreateFixture = false;
                    item5.isCreateOpening = false;
                }
            }
            return createFixtureEntity;
        }

        /// <summary>
        /// Cuts one sweep opening into a host. Returns false, with an Excel report entry, when the
        /// shape or host cannot take it. Returns true without adding anything when the outline lies
        /// inside another opening, outside a line wall, or has no area, and logs the reason.
        /// </summary>
        private bool AddOpening(DbEntity dbArchitectureEntity, IfcEntity ifcOpeningEntity, IfcShapeItem ifcShapeOpeningItem)
        {
            // Only sweep shapes have a bottom outline to cut; any other shape type is reported as
            // a mesh opening.
            if (ifcShapeOpeningItem.ShapeType != IfcShapeItem.ShapeTypes.Sweep)
            {
                string strMesh = "";
                this.importSettings.ExcelReport.AddEntity(ifcOpeningEntity, ValleLia.Commands.IFCdirect.ImportExcelReport.PolygonMeshByIfcEngineReason.Opening_MeshOpening, strMesh);
                return false;
            }
            // clone keeps model coordinates and is the outline finally added; planeClone below is
            // a copy mapped into the opening plane, used only for the containment tests.
            ValleLia.Math.PointArray clone = ifcShapeOpeningItem.LinesBottom.Clone();
            ArchitectureEntity entity = dbArchitectureEntity as ArchitectureEntity;
            // Hosts that are not ArchitectureEntity are reported as a general frame when they are
            // CommonEntity, and as frame not found otherwise.
            if (entity == null)
            {
                if (dbArchitectureEntity is CommonEntity)
                {
                    string strReason = "";
                    this.importSettings.ExcelReport.AddEntity(ifcOpeningEntity, ValleLia.Commands.IFCdirect.ImportExcelReport.PolygonMeshByIfcEngineReason.Opening_FrameCanNotOpening_General, strReason);
                }
                else
                {
                    string str2 = "";
                    this.importSettings.ExcelReport.AddEntity(ifcOpeningEntity, ValleLia.Commands.IFCdirect.ImportExcelReport.PolygonMeshByIfcEngineReason.Opening_FrameNotFound, str2);
                }
                return false;
            }
            // The report reason is chosen by exact type, so subclasses of ABeam, APillar or
            // AFooting fall into the Otherwise reason.
            if (!entity.CanHaveOpening)
            {
                if (entity.GetType() == typeof(ABeam))
                {
                    string str3 = "";
                    this.importSettings.ExcelReport.AddEntity(ifcOpeningEntity, ValleLia.Commands.IFCdirect.ImportExcelReport.PolygonMeshByIfcEngineReason.Opening_FrameCanNotOpening_Beam, str3);
                }
                else if (entity.GetType() == typeof(APillar))
                {
                    string str4 = "";
                    this.importSettings.ExcelReport.AddEntity(ifcOpeningEntity, ValleLia.Commands.IFCdirect.ImportExcelReport.PolygonMeshByIfcEngineReason.Opening_FrameCanNotOpening_Pillar, str4);
                }
                else if (entity.GetType() == typeof(AFooting))
                {
                    string str5 = "";
                    this.importSettings.ExcelReport.AddEntity(ifcOpeningEntity, ValleLia.Commands.IFCdirect.ImportExcelReport.PolygonMeshByIfcEngineReason.Opening_FrameCanNotOpening_Footing, str5);
                }
                else
                {
                    string str6 = "";
                    this.importSettings.ExcelReport.AddEntity(ifcOpeningEntity, ValleLia.Commands.IFCdirect.ImportExcelReport.PolygonMeshByIfcEngineReason.Opening_FrameCanNotOpening_Otherwise, str6);
                }
                return false;
            }
            ValleLia.Math.Point openingVector = entity.OpeningVector;
            ValleLia.Math.Matrix tm = ValleLia.Math.Matrix.ToPlane(entity.OpeningNormal, openingVector);
            ValleLia.Math.PointArray planeClone = clone.Clone();
            planeClone.Transform(tm);
            // A point counts as outside only when, of these three bits, SpatialXY returns only
            // OutSide; a point on a line or edge counts as inside.
            ValleLia.Math.SpatialResult regionMask = ValleLia.Math.SpatialResult.OutSide | ValleLia.Math.SpatialResult.OnLine | ValleLia.Math.SpatialResult.OnEdge;
            // If no point of the new outline is outside an existing opening, the new one is taken
            // as already covered. It is logged and reported as success, so the caller treats it as
            // created.
            for (int index = 0; index < entity.GetOpeningCount(); index++)
            {
                ValleLia.Math.PointArray openingPoints = entity.GetOpeningPoints(index);
                openingPoints.Transform(tm);
                bool hasOutsidePoint = false;
                for (int pointIndex = 0; pointIndex < planeClone.Count; pointIndex++)
                {
                    ValleLia.Math.Point pointXY = planeClone[pointIndex];
                    if ((openingPoints.SpatialXY(pointXY) & regionMask) == ValleLia.Math.SpatialResult.OutSide)
                    {
                        hasOutsidePoint = true;
                        break;
                    }
                }
                if (!hasOutsidePoint)
                {
                    this.importSettings.WriteLog(",,,InsideOfOtherOpening");
                    return true;
                }
            }
            // The wall checks apply only when the host's exact type is AWall; other hosts go
            // straight to the no-area check.
            if (dbArchitectureEntity.GetType() == typeof(AWall))
            {
                AWall wall = dbArchitectureEntity as AWall;
                bool sweepAlongWall = false;
                // For a line wall, the sweep must be parallel to the wall's YVector; arc walls
                // never pass this check and are reported with the arc reason.
                if ((wall != null) && (wall.Type == AWall.WallType.Line))
                {
                    ValleLia.Math.Point yVector = wall.YVector;
                    sweepAlongWall = ifcShapeOpeningItem.SweepVector.IsParallel(yVector);
                }
                if (!sweepAlongWall)
                {
                    string str7 = "";
                    if (wall.Type != AWall.WallType.Line)
                    {
                        str7 = "";
                        this.importSettings.ExcelReport.AddEntity(ifcOpeningEntity, ValleLia.Commands.IFCdirect.ImportExcelReport.PolygonMeshByIfcEngineReason.Opening_FrameCanNotOpening_WallArcType, str7);
                    }
                    else
                    {
                        str7 = "";
                        this.importSettings.ExcelReport.AddEntity(ifcOpeningEntity, ValleLia.Commands.IFCdirect.ImportExcelReport.PolygonMeshByIfcEngineReason.Opening_NotVerticalVectorOfWall, str7);
                    }
                    return false;
                }
                ValleLia.Math.Point point3;
                ValleLia.Math.Point point4;
                ValleLia.Math.Point point5;
                ValleLia.Math.Point point6;
                ValleLia.Math.Point leftPointOfLower = wall.LeftPointOfLower;
                ValleLia.Math.Point rightPointOfLower = wall.RightPointOfLower;
                ValleLia.Math.Point centerPointOfLower = wall.CenterPointOfLower;
                ValleLia.Math.Point centerPointOfUpper = wall.CenterPointOfUpper;
                // Each flag stays true only while every point has the same sign of Valvavan
                // against the wall axis. An outline lying wholly before the start, after the end,
                // below the lower centre or above the upper centre misses the wall.
                bool allBeforeStart = true;
                bool allAfterEnd = true;
                bool allBelow = true;
                bool allAbove = true;
                foreach (ValleLia.Math.Point point7 in clone)
                {
                    if (allBeforeStart)
                    {
                        point3 = wall.Vector;
                        if (ValleLia.Math.Point.Valvavan(point7 - leftPointOfLower, point3) > 0.0)
                        {
                            allBeforeStart = false;
                        }
                    }
                    if (allAfterEnd)
                    {
                        point4 = wall.Vector;
                        if (ValleLia.Math.Point.Valvavan(point7 - rightPointOfLower, point4) < 0.0)
                        {
                            allAfterEnd = false;
                        }
                    }
                    if (allBelow)
                    {
                        point5 = wall.Normal;
                        if (ValleLia.Math.Point.Valvavan(point7 - centerPointOfLower, point5) > 0.0)
                        {
                            allBelow = false;
                        }
                    }
                    if (allAbove)
                    {
                        point6 = wall.Normal;
                        if (ValleLia.Math.Point.Valvavan(point7 - centerPointOfUpper, point6) < 0.0)
                        {
                            allAbove = false;
                        }
                    }
                }
                // An outline that misses the wall is treated as success without cutting, so the
                // fixture path and the rollback are not triggered.
                if (((allBeforeStart || allAfterEnd) || allBelow) || allAbove)
                {
                    this.importSettings.WriteLog(",,,OutsideOfWall");
                    return true;
                }
                // Points removed by RemoveOnLinePoint leave fewer vertices. Two or fewer remaining
                // points enclose no area, so nothing is cut, but the result is still success.
                clone.RemoveOnLinePoint(true);
                if (clone.Count <= 2)
                {
                    this.importSettings.WriteLog(",,,NoAreaOpening");
                    return true;
                }
            }
            else
            {
                clone.RemoveOnLinePoint(true);
                if (clone.Count <= 2)
                {
                    this.importSettings.WriteLog(",,,NoAreaOpening");
                    return true;
                }
            }
            // Existing openings that lie wholly inside the new outline are removed before it is
            // added. The index advances only when an opening is kept, so after a removal the same
            // index is tested again.
            int openingIndex = 0;
            while (openingIndex < entity.GetOpeningCount())
            {
                ValleLia.Math.PointArray points2 = entity.GetOpeningPoints(openingIndex);
                points2.Transform(tm);
                bool keepOpening = false;
                for (int pointIndex = 0; pointIndex < points2.Count; pointIndex++)
                {
                    ValleLia.Math.Point existingPoint = points2[pointIndex];
                    if ((planeClone.SpatialXY(existingPoint) & regionMask) == ValleLia.Math.SpatialResult.OutSide)
                    {
                        keepOpening = true;
                        break;
                    }
                }
                if (keepOpening)
                {
                    openingIndex++;
                }
                else
                {
                    entity.RemoveOpeningAt(openingIndex);
                }
            }
            // IsOpeningError is checked after the add. On error the new outline is not removed
            // here; the result is false, which lets AddOpeningAndFixture restore or clear the
            // openings.
            entity.AddOpening(clone);
            bool result = !entity.IsOpeningError();
            if (!result)
            {
                string descripiton = "";
                this.importSettings.ExcelReport.AddEntity(ifcOpeningEntity, ValleLia.Commands.IFCdirect.ImportExcelReport.PolygonMeshByIfcEngineReason.Opening_PolyfaceError, descripiton);
            }
            return result;
        }

        #endregion ifc開口

        /// <summary>
        /// Renames layers in the imported layer group. Each layer whose name starts with a
        /// non-empty mapped prefix gets that prefix replaced with the key, unless a layer named by
        /// the key already exists in the group.
        /// </summary>
        private void ConvLayerName()
        {
            string para1;
            string para2;
            // The group file name is layerGrpName plus a suffix that depends on isInfiPoints, and
            // it must match the layer Filename exactly.
            if (this.isInfiPoints)
            {
                para2 = ".RebroLinkFromInfiPoints";
            }
            else
            {
                para2 = ".ifc";
            }
            if (this.importSettings.FlagLoadLayer)
            {
                List<ValleLia.Entities.Drawing.Layer> list = new List<ValleLia.Entities.Drawing.Layer>();
                foreach (ValleLia.Drawing.Layer layer in base.Layers.LayerCollection)
                {
                    if (layer.Filename == (this.layerGrpName + para2))
                    {
                        ValleLia.Entities.Drawing.Layer item = base.FindEntity(layer.ID) as ValleLia.Entities.Drawing.Layer;
                        if (item != null)
                        {
                            list.Add(item);
                        }
                    }
                }
                // Each key in IfcLayerNameExist is a target name, and its value is the prefix to
                // look for; empty values are skipped.
                foreach (string str in this.ceqImportFile.IfcLayerNameExist.Keys)
                {
                    para1 = this.ceqImportFile.IfcLayerNameExist[str];
                    if (!string.IsNullOrEmpty(para1) && (base.Layers.FindLayer(str, this.layerGrpName + para2) == null))
                    {
                        // The list is walked backwards so that RemoveAt does not shift unvisited
                        // entries. A renamed layer leaves the list and cannot be renamed again by
                        // a later key.
                        int index = list.Count - 1;
                        if (index >= 0)
                        {
                            do
                            {
                                ValleLia.Entities.Drawing.Layer layer3 = list[index];
                                if (layer3.Name.StartsWith(para1))
                                {
                                    // Replace changes every occurrence, not only the prefix. With
                                    // the prefix "X_" and the key "Y", "X_Door" becomes "YDoor",
                                    // and "X_X_Door" becomes "YYDoor".
                                    layer3.Name = layer3.Name.Replace(para1, str);
                                    list.RemoveAt(index);
                                }
                                index--;
                            }
                            while (index >= 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same as ConvLayerName, but takes its candidate layers from every group returned
        /// by GetModelLayerGroupNameCollection instead of a single group.
        /// </summary>
        private void ConvLayerNameForFilder()
        {
            if (this.importSettings.FlagLoadLayer)
            {
                string str4;
                StringCollection modelLayerGroupNameCollection = FromFilderInfo.GetModelLayerGroupNameCollection();
                List<ValleLia.Entities.Drawing.Layer> list = new List<ValleLia.Entities.Drawing.Layer>();
                foreach (ValleLia.Drawing.Layer layer in base.Layers.LayerCollection)
                {
                    if (modelLayerGroupNameCollection.Contains(layer.Filename))
                    {
                        ValleLia.Entities.Drawing.Layer item = base.FindEntity(layer.ID) as ValleLia.Entities.Drawing.Layer;
                        if (item != null)
                        {
                            list.Add(item);
                        }
                    }
                }
                foreach (string str in this.ceqImportFile.IfcLayerNameExist.Keys)
                {
                    str4 = this.ceqImportFile.IfcLayerNameExist[str];
                    if (!string.IsNullOrEmpty(str4))
                    {
                        bool layerExists = false;
                        // A key counts as existing if a layer of that name is found in any of the
                        // groups; in that case no layer is renamed for that key.
                        foreach (string str2 in modelLayerGroupNameCollection)
                        {
                            if (base.Layers.FindLayer(str, str2) != null)
                            {
                                layerExists = true;
                                break;
                            }
                        }
                        if (!layerExists)
                        {
                            // Layers are again visited from the end and removed once renamed, so
                            // each layer is renamed by at most one key.
                            int index = list.Count - 1;
                            if (index >= 0)
                            {
                                do
                                {
                                    ValleLia.Entities.Drawing.Layer layer2 = list[index];
                                    if (layer2.Name.StartsWith(str4))
                                    {
                                        layer2.Name = layer2.Name.Replace(str4, str);
                                        list.RemoveAt(index);
                                    }
                                    index--;
                                }
                                while (index >= 0);
                            }
                        }
                    }
                }
            }
        }
    }
}
