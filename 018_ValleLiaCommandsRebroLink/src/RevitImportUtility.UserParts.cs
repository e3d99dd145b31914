/*
 * Converts link-file geometry and connectors into this program's parts data. Curves become open
 * polylines, planar faces become closed symbol outlines, cable tray and conduit connectors become
 * point primitives, and every connector becomes a numbered port with point, direction and sizes.
 * Extrusion primitives always come back empty. Each helper returns a fresh list and leaves its
 * inputs unchanged, except SetupUserParts_Get2DPrimitiveList, which also appends to the
 * symbolPrimitives list passed in.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Primitives;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Geometries;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.RebroLink
{
    public partial class RevitImportUtility
    {
        /// <summary>
        /// 3D primitives of the geometries' extrusion forms. The link file holds solids as polygon
        /// meshes only (CreatePolygonMesh reads those), so there are none.
        /// </summary>
        private static PrimitiveList CreateExtrusionPrimitiveList(RevitGeometries geometries, bool isEachByMatrialColor, uint defaultMatrialColor)
        {
            // Always returns an empty list, never null, and does not read its parameters.
            return new PrimitiveList();
        }

        /// <summary>
        /// The curves of the geometries as polylines; the outlines of planar faces go to
        /// symbolPrimitives (when given) as closed polylines.
        /// </summary>
        private static PrimitiveList SetupUserParts_Get2DPrimitiveList(RevitGeometries geometries, PrimitiveList symbolPrimitives)
        {
            PrimitiveList primitives = new PrimitiveList();
            // Null geometries give an empty list rather than an error.
            if (geometries == null)
                return primitives;
            foreach (RevitGeometry geometry in geometries)
            {
                RevitCurve curve = geometry as RevitCurve;
                if (curve != null)
                {
                    Polyline polyline = new Polyline();
                    // Each tessellated point becomes a vertex in the order returned, and the
                    // polyline stays open.
                    foreach (Point point in curve.Tessellate())
                    {
                        polyline.Points.Add(point);
                    }
                    primitives.Add(polyline);
                    // A curve is never also tested as a polyface.
                    continue;
                }
                RevitPolyface polyface = geometry as RevitPolyface;
                // Faces are skipped when no symbol list is given. Geometry that is neither curve
                // nor polyface is ignored either way.
                if (polyface != null && symbolPrimitives != null)
                {
                    Polyline outline = new Polyline();
                    foreach (Point point in polyface.Shape.GetPoints())
                    {
                        outline.Points.Add(point);
                    }
                    // Closed, so the outline joins back to its first point.
                    outline.Closed = true;
                    symbolPrimitives.Add(outline);
                }
            }
            return primitives;
        }

        /// <summary>A point primitive at each cable tray and conduit connector, where wires attach.</summary>
        private static PrimitiveList SetupUserParts_GetElectricWirePortPrimitiveList(RevitConnectors connectors)
        {
            PrimitiveList primitives = new PrimitiveList();
            foreach (RevitConnector connector in connectors)
            {
                // Duct and pipe connectors get no wire port.
                if (connector.Type != RevitConnectorTypes.CableTray && connector.Type != RevitConnectorTypes.Conduit)
                    continue;
                // Fully qualified because Point is aliased to the math point in this file.
                ValleLia.Primitives.Point port = new ValleLia.Primitives.Point();
                port.Location = connector.Point;
                primitives.Add(port);
            }
            return primitives;
        }

        /// <summary>A parts port for each connector: its point, direction and size.</summary>
        private static List<PartsChainedItem> SetupUserParts_GetPartsChainedItems(RevitConnectors connectors)
        {
            List<PartsChainedItem> chainedItems = new List<PartsChainedItem>();
            // Numbers start at 1 and count every connector, so ports are numbered consecutively in
            // connector order.
            int no = 1;
            foreach (RevitConnector connector in connectors)
            {
                PartsChainedItem chainedItem = new PartsChainedItem();
                chainedItem.No = no++;
                chainedItem.Point = connector.Point;
                chainedItem.Vector = connector.Vector;
                chainedItem.SizeList = new List<double>();
                chainedItem.SizeList.Add(connector.Size.Size1);
                // Rectangular ducts and cable trays add Size2 as a second size, and round ducts
                // keep one size. Any other type also keeps one size and the default SizeCategory.
                // For example, a rectangular duct of 400 by 200 gets SizeList [400, 200].
                switch (connector.Type)
                {
                    case RevitConnectorTypes.RectDuct:
                        chainedItem.SizeCategory = PartsChainedItem.SizeCategoryRectDuct;
                        chainedItem.SizeList.Add(connector.Size.Size2);
                        break;
                    case RevitConnectorTypes.CableTray:
                        chainedItem.SizeCategory = PartsChainedItem.SizeCategoryElRack;
                        chainedItem.SizeList.Add(connector.Size.Size2);
                        break;
                    case RevitConnectorTypes.CircleDuct:
                        chainedItem.SizeCategory = PartsChainedItem.SizeCategoryCircleDuct;
                        break;
                }
                chainedItems.Add(chainedItem);
            }
            return chainedItems;
        }
    }
}
