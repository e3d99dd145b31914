/*
 * Builds the IFC instances for an element's geometry and for the model's spatial tree, all through
 * CreateInstance. GetProductDefinitionShape takes the element's primitives and fixes a local frame
 * from its export data with SetLocalFrame. It then turns each primitive into a polyline curve set
 * or a faceted solid, with every point passed through ToLocal. The local* fields are the frame
 * shared by these methods, so SetLocalFrame must run before any point is written. Colours become
 * cached surface styles attached through styled items. CreateSpatialStructure writes units,
 * project, site, building and storeys with their aggregation and containment relations, while the
 * opening, fill and group helpers join walls, fixtures and zones.
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PolygonMesh = ValleLia.Math.PolygonMesh;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// The shapes of the exported elements, their classes and the file's spatial structure
    /// (project, site, building, storeys) with the relations that join the elements to it.
    /// Solids are written as the faceted boundary of the primitive's mesh (IfcFacetedBrep),
    /// in the element's own placement.
    /// </summary>
    public partial class IfcFileExport
    {
        /// <summary>
        /// This is the frame ToLocal projects onto. It starts as the world frame, and SetLocalFrame
        /// replaces it for each shape, so between calls it holds the last element's frame.
        /// </summary>
        private Point localOrigin = Point.Empty;
        private Point localX = Point.XVector;
        private Point localY = Point.YVector;
        private Point localZ = Point.ZVector;

        /// <summary>The element's class (the entity info's), with its type when the class names one.</summary>
        private IfcEntity CreateIfcEntityClass(Entity entity, string ifcTypeClass)
        {
            // The class comes from the entity for the requested type class and the schema version
            // in ExportSettings.
            IfcEntityClass ifcEntityClass = entity.GetIfcEntityClass(ifcTypeClass, ExportSettings.IFCSchemaVersion);
            IfcEntity ifcEntity = CreateIfcEntityClassKeyValue(IfcEntityInfo.EntityTypes.Entity, entity, ifcEntityClass);
            // A type instance is made only when the class names a type class. It is joined to the
            // element by an IfcRelDefinesByType, and the element itself is what gets returned.
            if (!string.IsNullOrEmpty(ifcEntityClass.TypeClass))
            {
                IfcEntity type = CreateIfcEntityClassKeyValue(IfcEntityInfo.EntityTypes.Type, entity, ifcEntityClass);
                IfcEntity relation = CreateInstance("IfcRelDefinesByType");
                relation.AddString("GlobalId", IfcEntity.GetUID(guids));
                relation.AddEntity("OwnerHistory", GetOwnerHistory());
                relation.AddEntityArr("RelatedObjects", ifcEntity);
                relation.AddEntity("RelatingType", type);
            }
            return ifcEntity;
        }

        /// <summary>
        /// The model context is created once, on first use: 3D, precision 1e-5, with a world system
        /// at the origin that has no explicit axes. Later calls return the same instance, so the
        /// project and every shape representation share one context.
        /// </summary>
        private IfcEntity GetRepresentationContext()
        {
            if (ifcGeometricRepresentationContext == null)
            {
                IfcEntity origin = CreateInstance("IfcCartesianPoint");
                origin.AddDoubleArr("Coordinates", 0.0, 0.0, 0.0);
                IfcEntity axis2 = CreateInstance("IfcAxis2Placement3D");
                axis2.AddEntity("Location", origin);
                ifcGeometricRepresentationContext = CreateInstance("IfcGeometricRepresentationContext");
                ifcGeometricRepresentationContext.AddString("ContextType", "Model");
                ifcGeometricRepresentationContext.AddInteger("CoordinateSpaceDimension", 3);
                ifcGeometricRepresentationContext.AddDouble("Precision", 1.0E-5);
                ifcGeometricRepresentationContext.AddEntity("WorldCoordinateSystem", axis2);
            }
            return ifcGeometricRepresentationContext;
        }

        /// <summary>
        /// The element's body: its IFC primitives (2D ones as curve sets, solids as faceted
        /// boundaries), in the placement of expData. ifcTypeClass gets the representation type.
        /// Null when the element has no shape.
        /// </summary>
        private IfcEntity GetProductDefinitionShape(Entity entity, IfcExportData expData, bool isUnion, bool isInsulationReplaceDiameter, ref string ifcTypeClass)
        {
            // Primitives already in expData are reused. Otherwise they are fetched from the entity
            // with the current drawing surface and divide, then stored back below, so a later call
            // with the same data skips the fetch.
            PrimitiveList prims = expData.PrimList ?? entity.GetIfcPrimitiveList(DrawingSurface, Divide);
            // This is set before the empty check, so callers always get a value: "Default"
            // whenever no shape is produced.
            ifcTypeClass = "Default";
            if (prims == null || prims.Count == 0)
            {
                return null;
            }
            expData.PrimList = prims;
            // A divide is filled in only when none was set, so a value the caller chose is kept.
            if (expData.Divide == null)
            {
                expData.Divide = Divide;
            }
            // This must come before any item is built, because every point written below goes
            // through ToLocal and the local frame.
            SetLocalFrame(expData);
            // The style is built only when colours are exported. A null style means no styled
            // items are added to the solids.
            IfcEntity style = ExportSettings.EnableCGColor ? GetSurfaceStyle(entity.CGColor) : null;
            IfcEntities items = new IfcEntities();
            bool is2D = true;
            foreach (Primitive prim in prims)
            {
                // 2D primitives always become curve sets. Solids follow the swept setting: swept
                // items when it is on, faceted boundaries otherwise.
                IfcEntity item = prim.Is2D ? GetShapeRepresentationItem2D(expData, prim, style)
                    : ExportSettings.ShapeTypeSwept ? GetShapeRepresentationItemSwept(expData, prim, style)
                    : GetShapeRepresentationItemBrep(expData, prim, style);
                // A solid whose item came back null is tried as a faceted boundary. A 2D primitive
                // with no curve set is simply dropped.
                if (item == null && !prim.Is2D)
                {
                    item = GetShapeRepresentationItemBrep(expData, prim, style);
                }
                if (item != null)
                {
                    // is2D stays true only while every kept item came from a 2D primitive, so one
                    // solid turns the whole representation into a Brep body. Skipped primitives do
                    // not count either way.
                    is2D &= prim.Is2D;
                    items.Add(item);
                }
            }
            // When every primitive was skipped, the element has no shape and the type class stays
            // "Default".
            if (items.Count == 0)
            {
                return null;
            }
            // For example, two lines and a box give "Brep" with the Body identifier and a Brep
            // type. Lines alone give "Curve2D" with the Annotation identifier and a
            // GeometricCurveSet type.
            ifcTypeClass = is2D ? "Curve2D" : "Brep";
            IfcEntity representation = CreateInstance("IfcShapeRepresentation");
            representation.AddEntity("ContextOfItems", GetRepresentationContext());
            representation.AddString("RepresentationIdentifier", is2D ? "Annotation" : "Body");
            representation.AddString("RepresentationType", is2D ? "GeometricCurveSet" : "Brep");
            representation.AddEntityArr("Items", items);
            IfcEntity shape = CreateInstance("IfcProductDefinitionShape");
            shape.AddEntityArr("Representations", representation);
            return shape;
        }

        /// <summary>The frame points are written in: the element's base point and axes (Vector, Normal).</summary>
        private void SetLocalFrame(IfcExportData expData)
        {
            // The origin is the base point shifted by the external base point. For example, base
            // (100,0,0) plus external (0,50,0) gives an origin of (100,50,0).
            localOrigin = expData.BasePoint + expData.ExternalBasePoint;
            localZ = expData.Normal.UnitVector();
            localX = expData.Vector.UnitVector();
            // Y is Z × X, so the frame is right-handed. X is not made orthogonal to Z here, so the
            // frame is orthonormal only when Vector is perpendicular to Normal.
            localY = Point.Cross(localZ, localX).UnitVector();
        }

        private Point ToLocal(Point p)
        {
            // The offset from the origin is projected onto each axis. With origin (100,50,0) and
            // world axes, the point (110,50,5) becomes (10,0,5).
            Point d = p - localOrigin;
            return new Point(Point.Dot(d, localX), Point.Dot(d, localY), Point.Dot(d, localZ));
        }

        private IfcEntity CreateCartesianPoint(Point p)
        {
            IfcEntity point = CreateInstance("IfcCartesianPoint");
            point.AddDoubleArr("Coordinates", p.X, p.Y, p.Z);
            return point;
        }

        /// <summary>A surface style of the colour (ARGB), one a colour.</summary>
        private IfcEntity GetSurfaceStyle(uint argb)
        {
            IfcEntity style;
            // The ARGB bits are reinterpreted as int and used both as the cache key and for
            // Color.FromArgb, so a set alpha in the top byte is carried over unchanged. The same
            // colour always returns the same style instance.
            int key = (int)argb;
            if (!cacheColors.TryGetValue(key, out style))
            {
                System.Drawing.Color color = System.Drawing.Color.FromArgb(key);
                IfcEntity rgb = CreateInstance("IfcColourRgb");
                // Each channel is scaled to 0..1: 255 gives 1.0 and 128 gives about 0.502.
                rgb.AddDouble("Red", color.R / 255.0);
                rgb.AddDouble("Green", color.G / 255.0);
                rgb.AddDouble("Blue", color.B / 255.0);
                IfcEntity rendering = CreateInstance("IfcSurfaceStyleRendering");
                rendering.AddEntity("SurfaceColour", rgb);
                // Transparency is the inverse of alpha: alpha 255 gives 0 (opaque) and alpha 0
                // gives 1.
                rendering.AddDouble("Transparency", 1.0 - color.A / 255.0);
                rendering.AddEnum("ReflectanceMethod", "NOTDEFINED");
                style = CreateInstance("IfcSurfaceStyle");
                style.AddEnum("Side", "BOTH");
                style.AddEntityArr("Styles", rendering);
                cacheColors[key] = style;
            }
            return style;
        }

        /// <summary>Paints the item with the style.</summary>
        private void AddStyledItem(IfcEntity item, IfcEntity ifcStyle)
        {
            IfcEntity styledItem = CreateInstance("IfcStyledItem");
            styledItem.AddEntity("Item", item);
            // IFC2x3 needs the style wrapped in an IfcPresentationStyleAssignment. Every other
            // schema version takes the style directly.
            if (ExportSettings.IFCSchemaVersion == IfcSchemaVersionInfo.Versions.V2x3)
            {
                IfcEntity assignment = CreateInstance("IfcPresentationStyleAssignment");
                assignment.AddEntityArr("Styles", ifcStyle);
                styledItem.AddEntityArr("Styles", assignment);
            }
            else
            {
                styledItem.AddEntityArr("Styles", ifcStyle);
            }
        }

        /// <summary>The points of a 2D primitive as a polyline in a curve set.</summary>
        private IfcEntity GetGeometricCurveSet(PointArray points)
        {
            // A polyline needs at least two points. A null or shorter list gives no item, and
            // GetProductDefinitionShape then skips that primitive.
            if (points == null || points.Count < 2)
            {
                return null;
            }
            IfcEntities ifcPoints = new IfcEntities();
            foreach (Point p in points)
            {
                ifcPoints.Add(CreateCartesianPoint(ToLocal(p)));
            }
            IfcEntity polyline = CreateInstance("IfcPolyline");
            polyline.AddEntityArr("Points", ifcPoints);
            IfcEntity curveSet = CreateInstance("IfcGeometricCurveSet");
            curveSet.AddEntityArr("Elements", polyline);
            return curveSet;
        }

        /// <summary>
        /// Writes each mesh vertex once as a local point, then builds each face as a poly loop of
        /// those shared points, picked by vertex index. Faces with fewer than three vertices are
        /// skipped. hasFace reports whether any face was written, because the shell instance is
        /// created even when empty.
        /// </summary>
        private IfcEntity GetClosedShell(PolygonMesh mesh, out bool hasFace)
        {
            IfcEntities ifcPoints = new IfcEntities();
            foreach (PolygonMesh.Vertex vertex in mesh.Vertexs)
            {
                ifcPoints.Add(CreateCartesianPoint(ToLocal(new Point(vertex.Point.X, vertex.Point.Y, vertex.Point.Z))));
            }
            IfcEntities faces = new IfcEntities();
            foreach (PolygonMesh.Face face in mesh.Faces)
            {
                if (face.Vertexs == null || face.Vertexs.Length < 3)
                {
                    continue;
                }
                IfcEntities polygon = new IfcEntities();
                foreach (PolygonMesh.Vertex vertex in face.Vertexs)
                {
                    // a triangle is a face of four vertices, one repeated: a loop lists each point once
                    if (!polygon.Contains(ifcPoints[vertex.Index]))
                    {
                        polygon.Add(ifcPoints[vertex.Index]);
                    }
                }
                IfcEntity loop = CreateInstance("IfcPolyLoop");
                loop.AddEntityArr("Polygon", polygon);
                IfcEntity bound = CreateInstance("IfcFaceOuterBound");
                bound.AddEntity("Bound", loop);
                // Orientation true keeps the mesh's vertex order as the face's winding.
                bound.AddBoolean("Orientation", true);
                IfcEntity ifcFace = CreateInstance("IfcFace");
                ifcFace.AddEntityArr("Bounds", bound);
                faces.Add(ifcFace);
            }
            // hasFace is what lets GetFacetedBrep and GetShellBasedSurfaceModel drop a mesh that
            // produced no faces.
            hasFace = faces.Count > 0;
            IfcEntity shell = CreateInstance("IfcClosedShell");
            shell.AddEntityArr("CfsFaces", faces);
            return shell;
        }

        /// <summary>The mesh as the faceted boundary of a solid, painted with the style.</summary>
        private IfcEntity GetFacetedBrep(IfcEntity ifcStyle, PolygonMesh mesh)
        {
            bool hasFace;
            IfcEntity shell = GetClosedShell(mesh, out hasFace);
            // A mesh with no usable faces yields null rather than an empty solid. This lets
            // GetProductDefinitionShape fall back or skip the primitive.
            if (!hasFace)
            {
                return null;
            }
            IfcEntity brep = CreateInstance("IfcFacetedBrep");
            brep.AddEntity("Outer", shell);
            if (ifcStyle != null)
            {
                AddStyledItem(brep, ifcStyle);
            }
            return brep;
        }

        /// <summary>The mesh as a surface model (faces that need not close a solid), painted with the style.</summary>
        private IfcEntity GetShellBasedSurfaceModel(IfcEntity ifcStyle, PolygonMesh mesh)
        {
            bool hasFace;
            IfcEntity shell = GetClosedShell(mesh, out hasFace);
            if (!hasFace)
            {
                return null;
            }
            IfcEntity model = CreateInstance("IfcShellBasedSurfaceModel");
            model.AddEntityArr("SbsmBoundary", shell);
            if (ifcStyle != null)
            {
                AddStyledItem(model, ifcStyle);
            }
            return model;
        }

        /// <summary>A solid primitive as the faceted boundary of its mesh.</summary>
        private IfcEntity GetPrimitiveSolid(Primitive prim)
        {
            // The primitive is meshed with the export's current Divide and passed with a null
            // style, so no styled item is attached here.
            PolygonMesh mesh = new PolygonMesh();
            mesh.Add(prim.CreateMesh(Divide));
            return GetFacetedBrep(null, mesh);
        }

        /// <summary>
        /// Each of these shape-specific entry points writes the same faceted boundary through
        /// GetPrimitiveSolid, whatever the primitive's kind.
        /// </summary>
        private IfcEntity GetExtrudedAreaSolid_Cube(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_CubeLean(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_Cylinder(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_CylinderLean(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_CylinderPenne(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_PolyfaceSolid(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_Steel_C(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_Steel_Lip(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_Steel_F(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_Steel_H(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_Steel_I(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_Steel_L(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_Steel_O(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_Steel_T(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_Steel_Dactor(Primitive prim) { return GetPrimitiveSolid(prim); }
        private IfcEntity GetExtrudedAreaSolid_Space(Primitive prim) { return GetPrimitiveSolid(prim); }

        /// <summary>The opening a fixture makes in its wall: the opening element, voiding the wall.</summary>
        private IfcEntity CreateOpeningInstance(AWall wall, IfcExportData fixtureData, IfcEntity wallIfcEntity)
        {
            IfcEntity opening = CreateInstance("IfcOpeningElement");
            opening.AddString("GlobalId", IfcEntity.GetUID(guids));
            opening.AddEntity("OwnerHistory", GetOwnerHistory());
            opening.AddString("Name", "Opening");
            string typeClass = null;
            // The opening's shape uses fixtureData's primitives when it has them, otherwise the
            // wall's own, placed in the fixture's frame. The type class it reports is not used.
            IfcEntity shape = GetProductDefinitionShape(wall, fixtureData, false, false, ref typeClass);
            if (shape != null)
            {
                opening.AddEntity("Representation", shape);
            }
            opening.AddEntity("ObjectPlacement", GetEntityInstancePlacement(fixtureData));
            // The void relation ties the opening to the wall. AddRelFillsElement then ties the
            // fixture to the opening returned here.
            IfcEntity relation = CreateInstance("IfcRelVoidsElement");
            relation.AddString("GlobalId", IfcEntity.GetUID(guids));
            relation.AddEntity("OwnerHistory", GetOwnerHistory());
            relation.AddEntity("RelatingBuildingElement", wallIfcEntity);
            relation.AddEntity("RelatedOpeningElement", opening);
            return opening;
        }

        /// <summary>The fixture fills the opening.</summary>
        private void AddRelFillsElement(IfcEntity opening, IfcEntity fixtureIfcEntity)
        {
            IfcEntity relation = CreateInstance("IfcRelFillsElement");
            relation.AddString("GlobalId", IfcEntity.GetUID(guids));
            relation.AddEntity("OwnerHistory", GetOwnerHistory());
            relation.AddEntity("RelatingOpeningElement", opening);
            relation.AddEntity("RelatedBuildingElement", fixtureIfcEntity);
        }

        /// <summary>The zone groups the elements of the zone entity.</summary>
        private void AddRelAssignsToGroupElementsOfZone(ValleLia.Entities.General.Zone entity, IfcEntity zone, IfcEntity[] elements)
        {
            IfcEntity relation = CreateInstance("IfcRelAssignsToGroup");
            relation.AddString("GlobalId", IfcEntity.GetUID(guids));
            relation.AddEntity("OwnerHistory", GetOwnerHistory());
            relation.AddString("Name", entity.ZoneName);
            relation.AddEntityArr("RelatedObjects", elements);
            relation.AddEntity("RelatingGroup", zone);
        }

        /// <summary>A number property, as a length (the heights of chambers and joints).</summary>
        private IfcEntity CreateIFCPropertySingleValue(string name, string description, double value)
        {
            IfcEntity property = CreateInstance("IfcPropertySingleValue");
            property.AddString("Name", name);
            property.AddString("Description", description);
            // The value is typed as IfcLengthMeasure, so it is read in the project's length unit,
            // millimetres.
            property.AddTypedValue("NominalValue", "IfcLengthMeasure", value);
            return property;
        }

        /// <summary>
        /// The project (millimetres and radians, the model context), site, building and one
        /// storey a floor of the floor setting (and a floor the elements name that it lacks),
        /// with the aggregations and the elements each storey holds.
        /// </summary>
        public void CreateSpatialStructure()
        {
            // All seven dimensional exponents are written as zero.
            ifcDimensionalExponents = CreateInstance("IfcDimensionalExponents");
            foreach (string key in new string[] { "LengthExponent", "MassExponent", "TimeExponent", "ElectricCurrentExponent", "ThermodynamicTemperatureExponent", "AmountOfSubstanceExponent", "LuminousIntensityExponent" })
            {
                ifcDimensionalExponents.AddInteger(key, 0);
            }
            // Lengths are in millimetres and plane angles in radians. Every coordinate and length
            // written by the export is in these units.
            IfcEntity length = CreateInstance("IfcSIUnit");
            length.AddEnum("UnitType", "LENGTHUNIT");
            length.AddEnum("Prefix", "MILLI");
            length.AddEnum("Name", "METRE");
            IfcEntity angle = CreateInstance("IfcSIUnit");
            angle.AddEnum("UnitType", "PLANEANGLEUNIT");
            angle.AddEnum("Name", "RADIAN");
            ifcUnitAssignment = CreateInstance("IfcUnitAssignment");
            ifcUnitAssignment.AddEntityArr("Units", length, angle);

            ifcProject = CreateInstance("IfcProject");
            ifcProject.AddString("GlobalId", IfcEntity.GetUID(guids));
            ifcProject.AddEntity("OwnerHistory", GetOwnerHistory());
            // The project is named after the output file without its extension. It shares the
            // single representation context.
            ifcProject.AddString("Name", System.IO.Path.GetFileNameWithoutExtension(fileName));
            ifcProject.AddEntityArr("RepresentationContexts", GetRepresentationContext());
            ifcProject.AddEntity("UnitsInContext", ifcUnitAssignment);

            ifcSite = CreateInstance("IfcSite");
            ifcSite.AddString("GlobalId", IfcEntity.GetUID(guids));
            ifcSite.AddEntity("OwnerHistory", GetOwnerHistory());
            ifcSite.AddString("Name", "Site");
            ifcSite.AddEntity("ObjectPlacement", GetSitePlacement());
            ifcSite.AddEnum("CompositionType", "ELEMENT");

            ifcBuilding = CreateInstance("IfcBuilding");
            ifcBuilding.AddString("GlobalId", IfcEntity.GetUID(guids));
            ifcBuilding.AddEntity("OwnerHistory", GetOwnerHistory());
            ifcBuilding.AddString("Name", "Building");
            ifcBuilding.AddEntity("ObjectPlacement", GetBuildingPlacement());
            ifcBuilding.AddEnum("CompositionType", "ELEMENT");

            // Project to site to building is a fixed chain of aggregations. The storeys are
            // aggregated under the building after the loop.
            AddRelAggregates(ifcProject, ifcSite);
            AddRelAggregates(ifcSite, ifcBuilding);

            List<string> floorNames = new List<string>();
            foreach (FloorHeightSetting.FloorData floor in FloorHeightSetting)
            {
                floorNames.Add(floor.Name);
            }
            // Floors from the floor setting come first, in its order, followed by the floor names
            // that elements use but the setting lacks. This way every element's floor gets a
            // storey.
            floorNames.AddRange(GetUndefinedFloorNames());
            IfcEntities storeys = new IfcEntities();
            foreach (string floorName in floorNames)
            {
                // level starts at 0 and keeps that value if GetFloorLevel does not set it.
                double level = 0;
                FloorHeightSetting.GetFloorLevel(floorName, ref level);
                IfcEntity storey = CreateInstance("IfcBuildingStorey");
                storey.AddString("GlobalId", IfcEntity.GetUID(guids));
                storey.AddEntity("OwnerHistory", GetOwnerHistory());
                storey.AddString("Name", floorName);
                storey.AddEntity("ObjectPlacement", GetBuildingStoreyPlacement(level));
                storey.AddEnum("CompositionType", "ELEMENT");
                storey.AddDouble("Elevation", level);
                // Storeys are cached by floor name for later lookups. A repeated name overwrites
                // the cache entry, but both storeys are still written and aggregated.
                cacheBuildingStorey[floorName] = storey;
                storeys.Add(storey);
                IfcEntities elements = GetFloorRelEntities(floorName);
                // A storey with no elements gets no containment relation, so no empty
                // RelatedElements set is written.
                if (elements.Count > 0)
                {
                    IfcEntity relation = CreateInstance("IfcRelContainedInSpatialStructure");
                    relation.AddString("GlobalId", IfcEntity.GetUID(guids));
                    relation.AddEntity("OwnerHistory", GetOwnerHistory());
                    relation.AddEntityArr("RelatedElements", elements);
                    relation.AddEntity("RelatingStructure", storey);
                }
            }
            // The aggregation is written only when there is at least one storey. With no floor
            // names, the building has no storeys.
            if (storeys.Count > 0)
            {
                AddRelAggregates(ifcBuilding, storeys.ToArray());
            }
        }

        /// <summary>
        /// Takes one child (site, building) or many (storeys) through params, always as a
        /// RelatedObjects set.
        /// </summary>
        private void AddRelAggregates(IfcEntity parent, params IfcEntity[] children)
        {
            IfcEntity relation = CreateInstance("IfcRelAggregates");
            relation.AddString("GlobalId", IfcEntity.GetUID(guids));
            relation.AddEntity("OwnerHistory", GetOwnerHistory());
            relation.AddEntity("RelatingObject", parent);
            relation.AddEntityArr("RelatedObjects", children);
        }
    }
}
