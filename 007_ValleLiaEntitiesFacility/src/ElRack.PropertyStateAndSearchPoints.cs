/*
 * Tells the editor how each property of this rack or busduct route may be edited, which measure
 * IDs it offers, and which snap points and lines it exposes on a GUI drawing surface. It also
 * supplies base points for a plan viewport and copies per-viewport hidden areas. Most of the
 * methods read the chained items at index 1 and 2 as the route's start and end. They orient the
 * geometry with those items' Vector, YVector and Normal, and with the surface transform when one
 * is given. The IDs returned by GetMeasureIDs, after their "Point." or "Line." prefix, are names
 * that CreateSearchPoints registers.
 */
using System;
using System.Collections.Specialized;
using System.Drawing.Printing;
using System.Linq;

using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Shading;
using ValleLia.Primitives;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    public partial class ElRack : ElRackParts, IModifyOnAxis
    , IRoute
    , IMeasureWHNotation
    , IDordeNoExport
    {
        /// <summary>
        /// Works through a fixed chain of property IDs, and the first branch that matches decides
        /// the result. Property IDs that no branch claims fall back to the base class.
        /// </summary>
        public override ValleLia.Databases.DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            ValleLia.Databases.DbEntity.PropertyState result;

            // Both route lengths are always reported ReadOnly, whatever the route's shape.
            if (propertyID == "Route.LengthRealLines")
            {
                result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Route.LengthCenterLines")
            {
                result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Route.Height"
                     || propertyID == "Route.TopHeight"
                     || propertyID == "Route.BottomHeight")
            {
                // The three height properties get None instead of ReadOnly only when the route is
                // flat.
                if (IsFlatRoute() == true)
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.None;
                }
                else
                {
                    result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
            }
            else if (propertyID == "Route.Height1_Flow" || propertyID == "Route.Height2_Flow")
            {
                result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                // Starts as ReadOnly and is lowered to None only on a vertical route, and only for
                // the flow end whose chained item has ConnectEnd set.
                if (IsVerticalRoute() == true)
                {
                    // Height1 is tied to chained item 1 and Height2 to item 2, so each end is
                    // unlocked on its own. A vertical route with item 1 connected but item 2 free
                    // gives Height1 None and Height2 ReadOnly.
                    if (propertyID == "Route.Height1_Flow"
                        && this.items[1].ConnectEnd == true)
                    {
                        result = ValleLia.Databases.DbEntity.PropertyState.None;
                    }
                    else if (propertyID == "Route.Height2_Flow"
                             && this.items[2].ConnectEnd == true)
                    {
                        result = ValleLia.Databases.DbEntity.PropertyState.None;
                    }

                }
            }
            else if (propertyID == "FormatedString.FormatedSize")
            {
                // The formatted size string is always ReadOnly.
                result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
            }
            else if (EntityType == "Facility.ElRack.Busduct" && IsElFixSizeBusduct() == false
                     && (propertyID == "Route.BusductSideCoverVector"
                         || propertyID == "Route.BusductSideCoverWidth"
                         || propertyID == "Route.BusductDuctCaseWidth"))
            {
                // For a busduct whose size is not fixed, the side cover vector, side cover width
                // and duct case width get None. A fixed-size busduct skips this branch, and those
                // IDs then go to the checks further down.
                result = ValleLia.Databases.DbEntity.PropertyState.None;
            }
            else if (EntityType == "Facility.ElRack.Busduct"
                     && (propertyID == "Fabricate.BusductIsTerminalFlange"))
            {
                // The terminal flange flag is None for every busduct, whatever its size type.
                result = ValleLia.Databases.DbEntity.PropertyState.None;
            }
            else if (EntityType == "Facility.ElRack.Rack"
                     && (propertyID == "Route.BothSidesRack"))
            {
                // The both-sides option gets None only when the entity type is the rack type.
                result = ValleLia.Databases.DbEntity.PropertyState.None;
            }
            else if (propertyID == "Aggregate.AggregateWiringMaterial")
            {
                // The aggregate wiring material is always ReadOnly.
                result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
            }
            else if (IsVerticalRoute() == false
                     && (propertyID == "Route.TopHeight1_Flow"
                         || propertyID == "Route.TopHeight2_Flow"
                         || propertyID == "Route.BottomHeight1_Flow"
                         || propertyID == "Route.BottomHeight2_Flow"))
            {
                // On a route that is not vertical, the top and bottom flow heights are ReadOnly.
                // On a vertical route these IDs skip this branch and the base class decides their
                // state.
                result = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
            }
            else
            {
                // The base class's answer is used as it stands unless it is None.
                result = base.GetPropertyState(propertyID);
                if (result == ValleLia.Databases.DbEntity.PropertyState.None)
                {
                    // Only when the base answers None is a "Parts." property passed to the
                    // external parts lookup, with None as the default it is given.
                    if (propertyID.StartsWith("Parts.") == true)
                    {
                        result = base.GetExternalPartsPropertyState(propertyID, ValleLia.Databases.DbEntity.PropertyState.None);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Picks the measure IDs from the route's on-screen orientation. Laceways and busducts
        /// always get the single on-line ID.
        /// </summary>
        public override StringCollection GetMeasureIDs(ValleLia.Databases.GetMeasureIDsArg arg)
        {
            StringCollection result = new StringCollection();
            if (IsElLaceway() != true && IsElBusduct() != true)
            {
                // Falls back to the entity's own axes, but chained item 1's axes replace them
                // whenever that item exists.
                ValleLia.Math.Point otherBaseVector = this.Vector;
                ValleLia.Math.Point otherBaseYVector = this.YVector;
                ValleLia.Math.Point otherBaseNormal = this.Normal;

                ChainedItem targetItem = this.items[1];
                if (targetItem != null)
                {
                    otherBaseVector = targetItem.Vector;
                    otherBaseYVector = targetItem.YVector;
                    otherBaseNormal = targetItem.Normal;
                }

                // With a drawing surface, all three axes go through the same TransformMatrix, so
                // the tests below use their on-screen direction. Without a surface the axes stay
                // in model space.
                IDrawingSurface drawingSurface = arg.DrawingSurface;
                if (drawingSurface != null)
                {
                    ValleLia.Math.Matrix matrixZ
                        = drawingSurface.TransformMatrix;
                    otherBaseVector *= matrixZ;
                    ValleLia.Math.Matrix matrixY
                        = arg.DrawingSurface.TransformMatrix;
                    otherBaseYVector *= matrixY;
                    ValleLia.Math.Matrix matrixX
                        = arg.DrawingSurface.TransformMatrix;
                    otherBaseNormal *= matrixX;

                }
                // When IsNearXY holds for the transformed route direction, the four corner points
                // are offered. Otherwise the Z component of the transformed normal chooses between
                // the top/bottom and the left/right center lines.
                if (otherBaseVector.IsNearXY() == true)
                {
                    result.Add("Point.UpperPoint1");
                    result.Add("Point.UpperPoint2");
                    result.Add("Point.UpperPoint3");
                    result.Add("Point.UpperPoint4");
                }
                else if (Calc.IsNearZero(otherBaseNormal.Z) == true)
                {
                    // These match the "OnLineTopCenter" and "OnLineBottomCenter" lines that
                    // CreateSearchPoints adds when the start normal fails IsNearXY.
                    result.Add(string.Concat("Line.", "OnLineTopCenter"));
                    result.Add(string.Concat("Line.", "OnLineBottomCenter"));
                }
                else
                {
                    result.Add(string.Concat("Line.", "OnLineLeftCenter"));
                    result.Add(string.Concat("Line.", "OnLineRightCenter"));
                }
            }
            else
            {
                // A laceway or busduct offers only the centerline that CreateSearchPoints
                // registers as "OnLine".
                result.Add(string.Concat("Line.", "OnLine"));
            }
            // Keeps this object reachable until the result is complete, on the early-exit paths as
            // well as here.
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns null on any surface that is not a GUI window, and null when chained item 1 or 2
        /// is missing. Otherwise it builds named points and lines from the two ends.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            if (drawingSurface.Type != DrawingSurfaceType.GUIWindow)
            {
                GC.KeepAlive(this);
                return null;
            }

            ChainedItem itemStart = items[1];
            ChainedItem itemEnd = items[2];
            if (itemStart != null
                && itemEnd != null)
            {
                // The flow-in point, the flow-out point and the "OnLine" centerline are added
                // first, at route parameters 0.0 and 1.0.
                SearchPoints result = new SearchPoints();
                ValleLia.Math.Point pointStart = this[0.0];
                ValleLia.Math.Point pointEnd = this[1.0];
                result.AddPoint("FlowInPoint", pointStart, drawingSurface);
                result.AddPoint("FlowOutPoint", pointEnd, drawingSurface);
                result.AddOnLine("OnLine", pointStart, pointEnd, drawingSurface);

                // The transformed start axes below only choose which branch runs. The points
                // themselves are built from the untransformed model-space axes.
                ValleLia.Math.Matrix matrix = ValleLia.Math.Matrix.Identity;
                if (drawingSurface != null)
                {
                    matrix = drawingSurface.TransformMatrix;
                }

                ValleLia.Math.Point startVector = itemStart.Vector;
                ValleLia.Math.Point startNormal = itemStart.Normal;
                ValleLia.Math.Point startYVector = itemStart.YVector;
                startVector *= matrix;
                startNormal *= matrix;
                startYVector *= matrix;

                // When neither the start normal nor the start YVector is near the XY plane after
                // transforming, the box corners at both ends are offered. Otherwise center lines
                // on the faces are offered.
                if (startNormal.IsNearXY() == false
                    && startYVector.IsNearXY() == false)
                {
                    //右上の点
                    ValleLia.Math.Point pointLowerRightTop = itemStart.Point
                                                    + itemStart.Normal * (double)Size.Value2 * 0.5
                                                    + itemStart.YVector * (double)Size.Value1 * 0.5;
                    // Each corner is the start point ± Normal × Size.Value2 / 2 ± YVector ×
                    // Size.Value1 / 2. With Value2 = 200 and Value1 = 100, this one lies 100 along
                    // Normal and 50 along YVector.
                    result.AddPoint("UpperPoint1", pointLowerRightTop, drawingSurface);

                    //右下の点
                    ValleLia.Math.Point pointLowerRightBottom = itemStart.Point
                                                    + itemStart.Normal * (double)Size.Value2 * 0.5
                                                    - itemStart.YVector * (double)Size.Value1 * 0.5;
                    result.AddPoint("UpperPoint2", pointLowerRightBottom, drawingSurface);
                    //左下の点
                    ValleLia.Math.Point pointLowerLeftBottom = itemStart.Point
                                                   - itemStart.Normal * (double)Size.Value2 * 0.5
                                                   - itemStart.YVector * (double)Size.Value1 * 0.5;
                    result.AddPoint("UpperPoint3", pointLowerLeftBottom, drawingSurface);

                    //左上の点
                    ValleLia.Math.Point pointLowerLeftTop = itemStart.Point
                                                    - itemStart.Normal * (double)Size.Value2 * 0.5
                                                    + itemStart.YVector * (double)Size.Value1 * 0.5;
                    result.AddPoint("UpperPoint4", pointLowerLeftTop, drawingSurface);

                    //右上の点
                    ValleLia.Math.Point pointUpperRightTop = itemEnd.Point
                                                    + itemStart.Normal * (double)Size.Value2 * 0.5
                                                    + itemStart.YVector * (double)Size.Value1 * 0.5;
                    // The end corners use the end point but keep the start item's Normal and
                    // YVector, so both ends share one cross-section orientation.
                    result.AddPoint("LowerPoint1", pointUpperRightTop, drawingSurface);

                    //右下の点
                    ValleLia.Math.Point pointUpperRightBottom = itemEnd.Point
                                                    + itemStart.Normal * (double)Size.Value2 * 0.5
                                                    - itemStart.YVector * (double)Size.Value1 * 0.5;
                    result.AddPoint("LowerPoint2", pointUpperRightBottom, drawingSurface);
                    //左下の点
                    ValleLia.Math.Point pointUpperLeftBottom = itemEnd.Point
                                                   - itemStart.Normal * (double)Size.Value2 * 0.5
                                                   - itemStart.YVector * (double)Size.Value1 * 0.5;
                    result.AddPoint("LowerPoint3", pointUpperLeftBottom, drawingSurface);

                    //左上の点
                    ValleLia.Math.Point pointUpperLeftTop = itemEnd.Point
                                                    - itemStart.Normal * (double)Size.Value2 * 0.5
                                                    + itemStart.YVector * (double)Size.Value1 * 0.5;
                    result.AddPoint("LowerPoint4", pointUpperLeftTop, drawingSurface);

                    // Fixed-size busducts also get the corner points of their base cube, which is
                    // placed at each end.
                    if (ShowType == ElRackParts.ShowTypes.Busduct
                         && this.IsElFixSizeBusduct() == true)
                    {
                        // When there is no base cube, the busduct points are skipped and the box
                        // corners above are kept.
                        ValleLia.Primitives.Cube cube = GetBusductBaseCube();
                        if (cube != null)
                        {
                            ValleLia.Math.Line line = GetBusductCubeLine(itemStart, cube.Depth);
                            ValleLia.Primitives.Cube cubeStart = GetCubePrimitivesBusduct(cube, line, false, false);
                            // The loop runs twice, with i = 2 and then 1. The first pass uses the
                            // cube at the start item and suffix "1". Each pass then repositions
                            // the cube at the end item and sets suffix "2" for the next pass.
                            string indexString = "1";
                            for (uint i = 2; i > 0; --i)
                            {
                                ValleLia.Math.Point pointZ = GetRightTopPointOfLower(cubeStart);
                                result.AddPoint("RightTopPointOfLower" + indexString, pointZ, drawingSurface);

                                ValleLia.Math.Point pointY = GetRightBottomPointOfLower(cubeStart);
                                result.AddPoint("RightBottomPointOfLower" + indexString, pointY, drawingSurface);

                                ValleLia.Math.Point pointX = GetLeftTopPointOfLower(cubeStart);
                                result.AddPoint("LeftTopPointOfLower" + indexString, pointX, drawingSurface);

                                ValleLia.Math.Point pointW = GetLeftBottomPointOfLower(cubeStart);
                                result.AddPoint("LeftBottomPointOfLower" + indexString, pointW, drawingSurface);

                                // The upper-face corners are added only when the transformed route
                                // direction fails IsNearXY. The lower-face corners are always
                                // added.
                                if (startVector.IsNearXY() == false)
                                {
                                    ValleLia.Math.Point pointF = GetRightTopPointOfUpper(cubeStart);
                                    result.AddPoint("RightTopPointOfUpper" + indexString, pointF, drawingSurface);

                                    ValleLia.Math.Point pointG = GetRightBottomPointOfUpper(cubeStart);
                                    result.AddPoint("RightBottomPointOfUpper" + indexString, pointG, drawingSurface);

                                    ValleLia.Math.Point pointH = GetLeftTopPointOfUpper(cubeStart);
                                    result.AddPoint("LeftTopPointOfUpper" + indexString, pointH, drawingSurface);

                                    ValleLia.Math.Point pointV = GetLeftBottomPointOfUpper(cubeStart);
                                    result.AddPoint("LeftBottomPointOfUpper" + indexString, pointV, drawingSurface);
                                }
                                ValleLia.Math.Line lineEnd = GetBusductCubeLine(itemEnd, cube.Depth);
                                cubeStart = GetCubePrimitivesBusduct(cube, lineEnd, false, false);
                                indexString = "2";
                            }
                        }
                    }
                }
                else
                {
                    // Each pair of center lines is offered only when its offset axis is not near
                    // the XY plane after transforming. When both axes are near it, only the base
                    // points and "OnLine" remain.
                    if (startNormal.IsNearXY() == false)
                    {
                        ValleLia.Math.Point pointLeftCenterTop = itemStart.Point
                                                        + itemStart.Normal * RackHeight * 0.5;
                        ValleLia.Math.Point pointLeftCenterBottom = itemEnd.Point
                                                        + itemStart.Normal * RackHeight * 0.5;
                        result.AddOnLine("OnLineTopCenter", pointLeftCenterTop, pointLeftCenterBottom, drawingSurface);

                        ValleLia.Math.Point pointRight = itemStart.Point
                                                       - itemStart.Normal * RackHeight * 0.5;
                        ValleLia.Math.Point pointCenter = itemEnd.Point
                                                       - itemStart.Normal * RackHeight * 0.5;
                        result.AddOnLine("OnLineBottomCenter", pointRight, pointCenter, drawingSurface);
                    }

                    // The same is done across the width: half of RackWidth along the start YVector
                    // gives the right line, and its negative gives the left line.
                    if (startYVector.IsNearXY() == false)
                    {
                        ValleLia.Math.Point pointRightCenterTop = itemStart.Point
                                                        + itemStart.YVector * RackWidth * 0.5;
                        ValleLia.Math.Point pointRightCenterBottom = itemEnd.Point
                                                        + itemStart.YVector * RackWidth * 0.5;
                        result.AddOnLine("OnLineRightCenter", pointRightCenterTop, pointRightCenterBottom, drawingSurface);

                        ValleLia.Math.Point pointRight = itemStart.Point
                                                       - itemStart.YVector * RackWidth * 0.5;
                        ValleLia.Math.Point pointCenter = itemEnd.Point
                                                       - itemStart.YVector * RackWidth * 0.5;
                        result.AddOnLine("OnLineLeftCenter", pointRight, pointCenter, drawingSurface);
                    }

                    if (ShowType == ElRackParts.ShowTypes.Busduct
                         && this.IsElFixSizeBusduct() == true)
                    {
                        ValleLia.Primitives.Cube cube = GetBusductBaseCube();
                        if (cube != null)
                        {
                            // The cube's lower-face direction is transformed to the screen. Its
                            // per-end center lines are added only when that direction fails
                            // IsNearXY.
                            ValleLia.Math.Point cubeVector = cube.ShapeOfLower.Vector * matrix;
                            if (cubeVector.IsNearXY() == false)
                            {
                                ValleLia.Math.Line line = GetBusductCubeLine(itemStart, cube.Depth);
                                ValleLia.Primitives.Cube cubeStart = GetCubePrimitivesBusduct(cube, line, false, false);
                                string indexString = "1";
                                // This runs two passes like the loop above. Pass one takes the
                                // start cube with suffix "1", and pass two takes the cube moved to
                                // the end item with suffix "2".
                                for (uint i = 2; i > 0; --i)
                                {
                                    ValleLia.Math.Line lineHorizon = GetOnLineRightCenter(cubeStart);
                                    result.AddOnLine("OnLineRightCenter" + indexString, lineHorizon, drawingSurface);
                                    ValleLia.Math.Line lineVertical = GetOnLineLeftCenter(cubeStart);
                                    result.AddOnLine("OnLineLeftCenter" + indexString, lineVertical, drawingSurface);
                                    ValleLia.Math.Line lineEnd = GetBusductCubeLine(itemEnd, cube.Depth);
                                    cubeStart = GetCubePrimitivesBusduct(cube, lineEnd, false, false);
                                    indexString = "2";
                                }
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
                return result;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Gives base points only when the viewport looks along Z and chained item 1 runs parallel
        /// to Z. In every other case, including a missing item 1, it returns null.
        /// </summary>
        public override ValleLia.Math.PointArray GetVerticalBasePoints(Viewport viewport)
        {
            ValleLia.Math.Point normal = ValleLia.Math.Point.ZVector;
            ValleLia.Math.Point viewportNormal = viewport.Normal;
            // IsParallel is used here, so a viewport normal of +Z and one of −Z both pass.
            if (viewportNormal.IsParallel(normal) == false)
            {
                GC.KeepAlive(this);
                return null;
            }
            ChainedItem itemStart = this.get_ChainedItem(1);
            if (itemStart != null)
            {
                ValleLia.Math.Point normalStart = ValleLia.Math.Point.ZVector;
                if (itemStart.Vector.IsParallel(normalStart) == true)
                {
                    ValleLia.Math.PointArray arrayResult = new ValleLia.Math.PointArray();

                    // After this step, startVector holds whichever cross-section axis has the
                    // larger absolute component along global Y. With YVector = (1,0,0) and Normal
                    // = (0,1,0), 0 < 1, so the two are swapped and startVector becomes the Normal.
                    ValleLia.Math.Point startVector = itemStart.YVector;
                    ValleLia.Math.Point startNormal = itemStart.Normal;
                    if (System.Math.Abs(ValleLia.Math.Point.YVector.ComponentsOfVector(startVector)) <
                         System.Math.Abs(ValleLia.Math.Point.YVector.ComponentsOfVector(startNormal)))
                    {
                        startNormal = itemStart.YVector;
                        startVector = itemStart.Normal;
                    }

                    // The array always holds nine points, in this order: the item's point; its
                    // side points along +startVector, +startNormal, −startVector and −startNormal;
                    // then edge points 0 to 3.
                    ValleLia.Math.Point startPoint = itemStart.Point;
                    arrayResult.Add(startPoint);
                    ValleLia.Math.Point startNormalPoint = itemStart.GetSidePoint(startVector);
                    arrayResult.Add(startNormalPoint);
                    ValleLia.Math.Point startVectorPoint = itemStart.GetSidePoint(startNormal);
                    arrayResult.Add(startVectorPoint);
                    ValleLia.Math.Point startNormalPointM = itemStart.GetSidePoint(-startVector);
                    arrayResult.Add(startNormalPointM);
                    ValleLia.Math.Point startVectorPointM = itemStart.GetSidePoint(-startNormal);
                    arrayResult.Add(startVectorPointM);
                    ValleLia.Math.Point endPoint = itemStart.GetEdgePoint(0);
                    arrayResult.Add(endPoint);
                    ValleLia.Math.Point upEndPointP = itemStart.GetEdgePoint(1);
                    arrayResult.Add(upEndPointP);
                    ValleLia.Math.Point endPointM = itemStart.GetEdgePoint(2);
                    arrayResult.Add(endPointM);
                    ValleLia.Math.Point upEndPointM = itemStart.GetEdgePoint(3);
                    arrayResult.Add(upEndPointM);

                    GC.KeepAlive(this);
                    return arrayResult;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// After the base copy and hidden-line backup, the copy viewport gets its own hide area
        /// taken from the source viewport.
        /// </summary>
        public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
        {
            base.CopyViewportInfo(sourceViewportID, copyViewportID);
            // The backup runs after the base copy and before hideAreas is touched.
            base.Backup(BackupHiddenLinesMode.Backup);

            if (hideAreas != null)
            {
                // Any existing entry for the copy viewport is removed first, so the Add below
                // never meets a key that is already present.
                if (hideAreas.ContainsKey(copyViewportID) == true)
                {
                    hideAreas.Remove(copyViewportID);
                }
                // If the source has no hide area, the copy is left with none, because its old
                // entry was already removed.
                if (hideAreas.ContainsKey(sourceViewportID) == true)
                {
                    // Stores a Clone of the source entry, not the source entry itself, under the
                    // copy's ID.
                    hideAreas.Add(copyViewportID, hideAreas[sourceViewportID].Clone());
                }
            }
            GC.KeepAlive(this);
        }
    }
}
