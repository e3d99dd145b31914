/*
 * Finds where a connection meets a chamber's box and builds the chained item for it. It also
 * supplies the box, notch faces and editing trackers that this work relies on.
 * GetChainedItemChamber walks the six faces of the box it is given and picks one contact point and
 * face. It then asks IsPointInsideTrapezoidalFace_BoxChamberWithNotch to accept or reject that
 * point when the chamber is notched. The notch helpers all build on GetConnectableBox and on the
 * NotchType, NotchDirection, S1Size and S2Size values, with GetPlaneNormal_BoxChamberWithNotch as
 * the shared lookup of which axis each notch side faces. Nothing is stored between calls: each
 * call rebuilds its boxes from the chamber's current sizes.
 */
namespace ValleLia.Entities.Facility;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System.Collections.Generic;
using System.Runtime.InteropServices;

    public partial class Chamber : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IModifyOnAxis
    {
        /// <summary>
        /// Chooses one face of box and one point on it for a connection at point along vector, in
        /// three passes where each runs only if the earlier ones found nothing. The first pass
        /// takes faces the point already lies on, the second (only when create is set) snaps to an
        /// edge line of the face whose normal matches vector, and the third takes faces hit by the
        /// line through point along vector. It returns null when nothing is found or the notch test
        /// rejects the point; on success rect holds the chosen face.
        /// </summary>
        private ChainedItem GetChainedItemChamber(Box box, Point point, Point vector, ref Rectangle rect, [MarshalAs(UnmanagedType.U1)] bool create, [MarshalAs(UnmanagedType.U1)] bool noCheckHeight)
        {
            PointArray array = new PointArray();
            List<Rectangle> list = new List<Rectangle>();
            double originalZ = point.Z;
            // Passing noCheckHeight as true turns the height handling on directly; otherwise it is
            // on only in plan mode for chambers that are not electric.
            bool checkHeight = noCheckHeight;
            if (!checkHeight)
            {
                checkHeight = Application.PlanMode && !this.IsElectric();
            }
            // For a vector not near the XY plane, the search point's Z is set to the chamber's
            // mid-depth height (BasePoint plus half DepthSize along Normal), so face tests run at
            // the box's middle; originalZ lets the found points get the caller's height back
            // afterwards.
            if (checkHeight && !vector.IsNearXY())
            {
                Point halfDepth = this.Normal * (this.DepthSize * 0.5);
                point.Z = (this.BasePoint + halfDepth).Z;
            }
            // matchedIndex ends as the last face whose normal is near vector, or -1 when none is;
            // only the create pass uses it.
            int matchedIndex = -1;
            int index = 0;
            do
            {
                rect = box.get_Plane(index);
                matchedIndex = vector.IsNear(rect.Normal) ? index : matchedIndex;
                Point crossPoint = new Point();
                // A face counts when projecting point along that face's normal lands within 0.01
                // of point, that is, when point already lies on the face's plane.
                if (rect.GetCrossPoint(point, rect.Normal, ref crossPoint) && crossPoint.IsNear(point, 0.01))
                {
                    // This pass keeps at most one candidate: a later face on which the point also
                    // lies replaces the kept one when vector has a larger component along its
                    // normal, as at an edge where two faces meet.
                    if (list.Count > 0)
                    {
                        Rectangle firstRect = list[0];
                        if (vector.ComponentsOfVector(firstRect.Normal) < vector.ComponentsOfVector(rect.Normal))
                        {
                            array[0] = crossPoint;
                            list[0] = rect;
                        }
                    }
                    else
                    {
                        array.Add(crossPoint);
                        list.Add(rect);
                    }
                }
                index++;
            }
            while (index < 6);
            if ((array == null) || (array.Count == 0))
            {
                // Create pass: with no face under the point, the point is snapped onto an edge
                // line of the face that faces vector, trying Top to Bottom first and then Left to
                // Right.
                if ((matchedIndex >= 0) && create)
                {
                    rect = box.get_Plane(matchedIndex);
                    double ratio = Line.GetProjectInterpolater(rect.Top, rect.Bottom, point);
                    // The ratio test is strict, so a projection at or beyond either end of the
                    // line (ratio 0.0, 1.0 or 1.2, say) gives nothing, while ratio 0.5 gives the
                    // line's midpoint.
                    if ((0.0 < ratio) && (ratio < 1.0))
                    {
                        Point linePoint = Line.Lerp(rect.Top, rect.Bottom, ratio);
                        Point offset = point - linePoint;
                        // The snapped point is kept only when rect.Normal.IsVertical holds for the
                        // unit direction from it back to point.
                        if (rect.Normal.IsVertical(offset.UnitVector()))
                        {
                            array.Add(linePoint);
                            list.Add(rect);
                        }
                    }
                    else
                    {
                        ratio = Line.GetProjectInterpolater(rect.Left, rect.Right, point);
                        if ((0.0 < ratio) && (ratio < 1.0))
                        {
                            Point linePoint = Line.Lerp(rect.Left, rect.Right, ratio);
                            Point offset = point - linePoint;
                            if (rect.Normal.IsVertical(offset.UnitVector()))
                            {
                                array.Add(linePoint);
                                list.Add(rect);
                            }
                        }
                    }
                }
            }
            // Last pass: intersect the line through point along vector with every face, keeping
            // the first hit and the next hit at a different place, then stopping. At most two
            // candidates remain, and a hit repeated on a neighbouring face at a shared edge is
            // skipped by the IsNearZero test.
            if ((array == null) || (array.Count == 0))
            {
                Point crossPoint = new Point();
                for (index = 0; index < 6; index++)
                {
                    rect = box.get_Plane(index);
                    if (!rect.GetCrossPoint(point, vector, ref crossPoint))
                    {
                        continue;
                    }
                    if (array.Count == 0)
                    {
                        array.Add(crossPoint);
                        list.Add(rect);
                    }
                    else if (!Calc.IsNearZero(array[0].Distance(crossPoint)))
                    {
                        array.Add(crossPoint);
                        list.Add(rect);
                        break;
                    }
                }
            }
            if ((array != null) && (array.Count != 0))
            {
                // Puts back the caller's height that was replaced at the start, keeping X and Y of
                // every found point.
                if (checkHeight && !vector.IsNearXY())
                {
                    for (int i = 0; i < array.Count; i++)
                    {
                        Point current = array[i];
                        array[i] = new Point(current.X, current.Y, originalZ);
                    }
                }
                Point resultPoint = new Point();
                if (array.Count == 1)
                {
                    resultPoint = array[0];
                    rect = list[0];
                }
                else
                {
                    // With several candidates, each later one replaces the choice when its
                    // Valvavan value with vector is greater than the first candidate's value.
                    resultPoint = array[0];
                    rect = list[0];
                    double firstValvavan = Point.Valvavan(vector, rect.Normal);
                    for (int i = 1; i < array.Count; i++)
                    {
                        Rectangle candidate = list[i];
                        if (firstValvavan < Point.Valvavan(vector, candidate.Normal))
                        {
                            resultPoint = array[i];
                            rect = list[i];
                        }
                    }
                }
                PointArray resultPoints = new PointArray();
                resultPoints.Add(resultPoint);
                // On a notched chamber the chosen point must also pass the trapezoidal-face test
                // with zero margin, otherwise no item is made.
                if (!this.IsPointInsideTrapezoidalFace_BoxChamberWithNotch(rect, resultPoints, 0.0))
                {
                    return null;
                }
                // Type names start empty and ConnectEnd false; Vector starts as the face normal
                // and may be reversed below.
                ChainedItem chainedItem = new ChainedItem {
                    Point = resultPoint,
                    ConnectEnd = false,
                    ConnectTypeName = "",
                    InsertTypeName = "",
                    PipeTypeName = "",
                    Vector = rect.Normal
                };
                // The box's middle is found by moving box.Center half of Depth along box.Normal.
                // If the face centre lies behind that middle along the face normal, the vector is
                // reversed so chainedItem.Vector points away from the box; for example, a face
                // centre 150 behind the middle gives a component of -150 and a flip.
                Point halfDepth = box.Normal * box.Depth * 0.5;
                Point boxCenter = box.Center + halfDepth;
                Point toPlane = rect.Center - boxCenter;
                if (toPlane.ComponentsOfVector(rect.Normal) < 0.0)
                {
                    chainedItem.Vector = -rect.Normal;
                }
                // Normal is derived from the final Vector through Vertical, and
                // SetChainedItemLength then refreshes SingleLength for that Vector.
                Point normal = chainedItem.Vector.Vertical();
                chainedItem.Normal = normal;
                this.SetChainedItemLength(chainedItem);
                return chainedItem;
            }
            return null;
        }

        /// <summary>
        /// Builds the chamber's full outer box at PartsAlignmentInfo.Point with the chamber's axes.
        /// For the old insulation type, with InsulationType set and a positive thickness, every
        /// size grows by twice the insulation thickness, and this case wins over the cardboard one.
        /// Cardboard duct boxes and chambers grow by twice the duct thickness, and all others use
        /// the bare sizes. For example, width 500 with 25 of insulation gives 550.
        /// </summary>
        private Box GetConnectableBox()
        {
            Box box = new Box();
            box.Center = this.PartsAlignmentInfo.Point;
            box.Vector = base.Vector;
            box.Normal = this.Normal;
            if (this.IsOldInsulationType() && (this.InsulationType && (this.InsulationThickness > 0.0)))
            {
                double bothSidesInsulation = this.InsulationThickness * 2.0;
                box.Width = this.WidthSize + bothSidesInsulation;
                box.Height = this.HeightSize + this.InsulationThickness * 2.0;
                box.Depth = this.DepthSize + this.InsulationThickness * 2.0;
            }
            else if (!this.IsCardboardDuctBox() && !this.IsCardboardChamber())
            {
                box.Width = this.WidthSize;
                box.Height = this.HeightSize;
                box.Depth = this.DepthSize;
            }
            else
            {
                double bothSidesWall = this.GetDuctThickness() * 2.0;
                box.Width = this.WidthSize + bothSidesWall;
                box.Height = this.HeightSize + bothSidesWall;
                box.Depth = this.DepthSize + bothSidesWall;
            }
            return box;
        }

        /// <summary>
        /// For notched chambers, narrows the full box to the notch section that a connection along
        /// vector meets. Vectors that match neither notch side's normal, and notch types other than
        /// 1, 2 and 3, get the full box unchanged.
        /// </summary>
        private Box GetConnectableBox(Point vector)
        {
            Box connectableBox = this.GetConnectableBox();
            if (!this.IsNotch)
            {
                return connectableBox;
            }
            Point planeNormal_BoxChamberWithNotch = this.GetPlaneNormal_BoxChamberWithNotch(true);
            Point normal = this.GetPlaneNormal_BoxChamberWithNotch(false);
            if ((this.NotchType != 1) && (this.NotchType != 3))
            {
                if (this.NotchType == 2)
                {
                    if (vector.IsSameDirection(planeNormal_BoxChamberWithNotch))
                    {
                        // The box moves half the size difference against the S2-side normal while
                        // its width drops to S1Size; with WidthSize 600 and S1Size 400 the move is
                        // 100 and the new width is 400.
                        Point offset = -normal * ((this.WidthSize - this.S1Size) * 0.5);
                        connectableBox.Move(offset);
                        connectableBox.Width = this.S1Size;
                    }
                    else if (vector.IsSameDirection(normal))
                    {
                        Point offset = -planeNormal_BoxChamberWithNotch * ((this.HeightSize - this.S2Size) * 0.5);
                        connectableBox.Move(offset);
                        connectableBox.Height = this.S2Size;
                    }
                }
                return connectableBox;
            }
            if (vector.IsSameDirection(planeNormal_BoxChamberWithNotch))
            {
                if ((this.NotchDirection == 0) || (this.NotchDirection == 2))
                {
                    Point offset = -normal * ((this.WidthSize - this.S1Size) * 0.5);
                    connectableBox.Move(offset);
                    connectableBox.Width = this.S1Size;
                }
                else
                {
                    Point offset = -normal * ((this.HeightSize - this.S1Size) * 0.5);
                    connectableBox.Move(offset);
                    connectableBox.Height = this.S1Size;
                }
            }
            else if (vector.IsSameDirection(normal))
            {
                Point opposite = -planeNormal_BoxChamberWithNotch;
                if (connectableBox.Normal.IsSameDirection(opposite))
                {
                    // The box is moved only when its normal faces against the S1-side normal, and
                    // then by the whole depth difference rather than half; DepthSize 300 and
                    // S2Size 200 give a move of 100 before the depth becomes 200.
                    Point offset = -planeNormal_BoxChamberWithNotch * (this.DepthSize - this.S2Size);
                    connectableBox.Move(offset);
                }
                connectableBox.Depth = this.S2Size;
            }
            return connectableBox;
        }

        /// <summary>
        /// Returns the outward axis of the S1 side (s1Side true) or the S2 side of a notch as plus
        /// or minus Vector, YVector or Normal, chosen by NotchType and NotchDirection. For example,
        /// type 1 gives -Normal for S1 and, with direction 2, +Vector for S2. Combinations outside
        /// these tables return a default-constructed Point. Every other notch helper uses this
        /// table, so changing one entry shifts faces, boxes and tests together.
        /// </summary>
        private Point GetPlaneNormal_BoxChamberWithNotch([MarshalAs(UnmanagedType.U1)] bool s1Side)
        {
            Point yVector = new Point();
            if ((this.NotchType != 1) && (this.NotchType != 3))
            {
                if (this.NotchType == 2)
                {
                    if (this.NotchDirection == 0)
                    {
                        yVector = !s1Side ? -base.Vector : -base.YVector;
                    }
                    else if (this.NotchDirection == 1)
                    {
                        yVector = s1Side ? -base.YVector : base.Vector;
                    }
                    else if (this.NotchDirection == 2)
                    {
                        yVector = s1Side ? base.YVector : base.Vector;
                    }
                    else if (this.NotchDirection == 3)
                    {
                        yVector = s1Side ? base.YVector : -base.Vector;
                    }
                }
            }
            else if (!s1Side)
            {
                if (this.NotchDirection == 0)
                {
                    yVector = -base.Vector;
                }
                else if (this.NotchDirection == 1)
                {
                    yVector = -base.YVector;
                }
                else if (this.NotchDirection == 2)
                {
                    yVector = base.Vector;
                }
                else if (this.NotchDirection == 3)
                {
                    yVector = base.YVector;
                }
            }
            else
            {
                yVector = (this.NotchType == 1) ? -base.Normal : base.Normal;
            }
            return yVector;
        }

        /// <summary>
        /// Returns the notch face for one side: the full box's face toward that side's normal, cut
        /// to S1Size or S2Size along one axis. It is then moved by half the difference between the
        /// largest notch size and that S size, in a direction set by NotchType and NotchDirection.
        /// With a largest size of 600 and S1Size 400, the face moves 100.
        /// </summary>
        private Rectangle GetPlane_BoxChamberWithNotch([MarshalAs(UnmanagedType.U1)] bool s1Side)
        {
            Box connectableBox = this.GetConnectableBox();
            Point vector = this.GetPlaneNormal_BoxChamberWithNotch(s1Side);
            Rectangle plane = connectableBox.GetRectangle(vector);
            Point direction = new Point();
            if (s1Side)
            {
                double offset = (this.GetMaxNotchSize_BoxChamberWithNotch(true) - this.S1Size) * 0.5;
                if ((this.NotchType != 1) && (this.NotchType != 3))
                {
                    direction = ((this.NotchDirection == 0) || (this.NotchDirection == 3)) ? plane.Vector : -plane.Vector;
                    plane.Width = this.S1Size;
                    plane.Move(direction * offset);
                    return plane;
                }
                if ((this.NotchDirection == 0) || (this.NotchDirection == 2))
                {
                    direction = (this.NotchDirection == 0) ? plane.Vector : -plane.Vector;
                    plane.Width = this.S1Size;
                }
                else
                {
                    direction = (this.NotchDirection == 1) ? -plane.YVector : plane.YVector;
                    plane.Height = this.S1Size;
                    // Type 3 moves the reduced face the opposite way along YVector from type 1.
                    if (this.NotchType == 3)
                    {
                        direction = -direction;
                    }
                }
                plane.Move(direction * offset);
                return plane;
            }
            double maxNotchSize_BoxChamberWithNotch = this.GetMaxNotchSize_BoxChamberWithNotch(false);
            double s2Offset = (maxNotchSize_BoxChamberWithNotch - this.S2Size) * 0.5;
            if ((this.NotchType != 1) && (this.NotchType != 3))
            {
                direction = ((this.NotchDirection == 0) || (this.NotchDirection == 1)) ? plane.Vector : -plane.Vector;
                plane.Width = this.S2Size;
                plane.Move(direction * s2Offset);
                return plane;
            }
            direction = ((this.NotchDirection == 0) || (this.NotchDirection == 3)) ? plane.YVector : -plane.YVector;
            // On the S2 side it is type 1, not type 3, whose move direction is reversed.
            if (this.NotchType == 1)
            {
                direction = -direction;
            }
            plane.Height = this.S2Size;
            plane.Move(direction * s2Offset);
            return plane;
        }

        /// <summary>
        /// Returns face index of the connectable box, but substitutes the S1 or S2 notch face when
        /// the chamber is notched and index is the face that side takes for its NotchType and
        /// NotchDirection.
        /// </summary>
        private Rectangle GetPlane_BoxChamberWithNotch(int index)
        {
            if (this.IsNotch)
            {
                if ((this.NotchType != 1) && (this.NotchType != 3))
                {
                    if (this.NotchType == 2)
                    {
                        if ((((this.NotchDirection == 0) || (this.NotchDirection == 1)) && (index == 4)) || (((this.NotchDirection == 2) || (this.NotchDirection == 3)) && (index == 2)))
                        {
                            return this.GetPlane_BoxChamberWithNotch(true);
                        }
                        if ((((this.NotchDirection == 0) || (this.NotchDirection == 3)) && (index == 3)) || (((this.NotchDirection == 1) || (this.NotchDirection == 2)) && (index == 5)))
                        {
                            return this.GetPlane_BoxChamberWithNotch(false);
                        }
                    }
                }
                else
                {
                    if (((this.NotchType == 1) && (index == 1)) || ((this.NotchType == 3) && (index == 0)))
                    {
                        return this.GetPlane_BoxChamberWithNotch(true);
                    }
                    // For types 1 and 3 the S2 face index is ((NotchDirection + 1) % 4) + 2, so
                    // directions 0, 1, 2 and 3 map to faces 3, 4, 5 and 2.
                    if ((((this.NotchDirection + 1) % 4) + 2) == index)
                    {
                        return this.GetPlane_BoxChamberWithNotch(false);
                    }
                }
            }
            return this.GetConnectableBox().get_Plane(index);
        }

        /// <summary>
        /// Builds a line on one notch face, shifted toward the other side's normal. When that
        /// normal runs along the face's Vector, the face's HeightLine moves by half the face width;
        /// otherwise its WidthLine moves by half the face height. The line's start point S is what
        /// the trapezoidal-face test projects.
        /// </summary>
        private Line GetNotchLine_BoxChamberWithNotch([MarshalAs(UnmanagedType.U1)] bool s1Side)
        {
            Line line2;
            Rectangle plane_BoxChamberWithNotch = this.GetPlane_BoxChamberWithNotch(s1Side);
            Point planeNormal_BoxChamberWithNotch = this.GetPlaneNormal_BoxChamberWithNotch(!s1Side);
            if (planeNormal_BoxChamberWithNotch.IsParallel(plane_BoxChamberWithNotch.Vector))
            {
                line2 = plane_BoxChamberWithNotch.HeightLine;
                Point yVector = planeNormal_BoxChamberWithNotch * (plane_BoxChamberWithNotch.Width * 0.5);
                line2.Move(yVector);
            }
            else
            {
                Line line = plane_BoxChamberWithNotch.WidthLine;
                Point point2 = planeNormal_BoxChamberWithNotch * (plane_BoxChamberWithNotch.Height * 0.5);
                line.Move(point2);
                return line;
            }
            return line2;
        }

        /// <summary>
        /// Gives the size against which GetPlane_BoxChamberWithNotch centres S1Size or S2Size. This
        /// is the extent of the full box's face toward that notch normal measured along sideVector:
        /// Width when the face's YVector is parallel to sideVector, otherwise Height. Notch types
        /// other than 1, 2 and 3 get the largest of the three sizes instead, such as 600 from 600,
        /// 400 and 300.
        /// </summary>
        private double GetMaxNotchSize_BoxChamberWithNotch([MarshalAs(UnmanagedType.U1)] bool s1Side)
        {
            Point sideVector = new Point();
            if ((this.NotchType == 1) || (this.NotchType == 3))
            {
                if ((this.NotchDirection == 0) || (this.NotchDirection == 2))
                {
                    sideVector = base.YVector;
                }
                else if ((this.NotchDirection == 1) || (this.NotchDirection == 3))
                {
                    sideVector = base.Vector;
                }
            }
            else if (this.NotchType == 2)
            {
                sideVector = base.Normal;
            }
            else
            {
                return System.Math.Max(this.WidthSize, System.Math.Max(this.HeightSize, this.DepthSize));
            }
            Rectangle rect = this.GetConnectableBox().GetRectangle(this.GetPlaneNormal_BoxChamberWithNotch(s1Side));
            if (rect.YVector.IsParallel(sideVector))
            {
                return rect.Width;
            }
            return rect.Height;
        }

        /// <summary>
        /// Checks whether any point in pointArray passes the slanted-edge test on a face of a
        /// notched chamber. Chambers without a notch, and faces whose normal is not parallel to the
        /// cross product of the two notch normals, pass at once; an empty pointArray fails.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsPointInsideTrapezoidalFace_BoxChamberWithNotch(Rectangle plane, PointArray pointArray, double errorMargin)
        {
            if (!this.IsNotch)
            {
                return true;
            }
            Point normal = this.GetPlaneNormal_BoxChamberWithNotch(false);
            Point yVector = Point.Cross(this.GetPlaneNormal_BoxChamberWithNotch(true), normal);
            if (!plane.Normal.IsParallel(yVector))
            {
                return true;
            }
            Line notchLine_BoxChamberWithNotch = this.GetNotchLine_BoxChamberWithNotch(true);
            Point startPoint = plane.Project(notchLine_BoxChamberWithNotch.S);
            Line line2 = this.GetNotchLine_BoxChamberWithNotch(false);
            Point endPoint = plane.Project(line2.S);
            Line line = new Line(startPoint, endPoint);
            // point is the in-plane direction across the edge line, reversed if needed so it
            // points from the projected chamber centre toward the line. Each given point's offset
            // from the line is then tested against it with Valvavan and errorMargin, and the first
            // point that passes returns true.
            Point point = Point.Cross(line.Vector, yVector);
            Point centerPoint = plane.PlaneProject(this.GetCenterPoint());
            Point offsetV = line.Project(centerPoint) - centerPoint;
            if (!offsetV.IsSameDirection(point))
            {
                point = -point;
            }
            int index = 0;
            if (0 >= pointArray.Count)
            {
                return false;
            }
            do
            {
                Point projected = plane.PlaneProject(pointArray[index]);
                Point onLine = line.Project(projected);
                Point point3 = projected - onLine;
                if (Point.Valvavan(point3, point) <= errorMargin)
                {
                    return true;
                }
                index++;
            }
            while (index < pointArray.Count);
            return false;
        }

        /// <summary>
        /// Replaces SingleLength with the value GetPaperSingleLength gives for the item's Vector
        /// and its current length.
        /// </summary>
        private void SetChainedItemLength(ChainedItem item)
        {
            item.SingleLength = this.GetPaperSingleLength(item.Vector, item.SingleLength);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool CanBoxParameterChange([MarshalAs(UnmanagedType.U1)] bool isCenter, Point xyzVector, ref Box box)
        {
            Container container = this.GetContainer();
            return ((container == null) || container.CanBoxParameterChange(this.ID, isCenter, xyzVector, ref box));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsNeck(ContainerNode node)
        {
            if ((node != null) && (node.ID != 0))
            {
                FacilityEntity segment = base.FindEntity(node.ID) as FacilityEntity;
                return ((segment != null) && segment.IsNeck());
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsConnectLiner()
        {
            DbEntity connectedDiffuser = this.GetConnectedDiffuser();
            if (connectedDiffuser == null)
            {
                return false;
            }
            Diffuser diffuser = connectedDiffuser as Diffuser;
            return (diffuser != null) && diffuser.IsLinear2();
        }

        /// <summary>
        /// Adds up to six modify trackers, one for each face of box, each running from one face
        /// centre toward the opposite face centre along plus or minus YVector, Vector or Normal.
        /// Nothing is added when trackers is null, and a tracker whose creation returns null is
        /// skipped.
        /// </summary>
        private void AddModifyOnAxisTracker(ValleLia.Drawing.IDrawingSurface drawingSurface, Box box, Trackers trackers, [MarshalAs(UnmanagedType.U1)] bool nonCenter)
        {
            if (trackers != null)
            {
                string str;
                Tracker tracker;
                Tracker tracker2;
                Tracker tracker3;
                Tracker tracker4;
                Tracker tracker5;
                Tracker tracker6;
                // Every command gets "|0.0|Def|" followed by box.Median, except the LeftPoint and
                // RightPoint trackers, which get "|0.0|Non" when nonCenter is set.
                string format = "|0.0|Def|" + box.Median.ToString();
                if (nonCenter)
                {
                    str = "|0.0|Non";
                }
                else
                {
                    str = format;
                }
                if ((tracker = this.CreateModifyOnAxisTracker(drawingSurface, "Box_" + "TopPoint", box.get_PlaneCenter(2), box.get_PlaneCenter(4), this.YVector)) != null)
                {
                    tracker.Command = tracker.Command + format;
                    tracker.Mode = TrackerMode.Modify;
                    tracker.ToolTipText = "中点の位置を変更します。";
                    trackers.Add(tracker);
                }
                if ((tracker2 = this.CreateModifyOnAxisTracker(drawingSurface, "Box_" + "BottomPoint", box.get_PlaneCenter(4), box.get_PlaneCenter(2), this.YVector * -1.0)) != null)
                {
                    tracker2.Command = tracker2.Command + format;
                    tracker2.Mode = TrackerMode.Modify;
                    tracker2.ToolTipText = "中点の位置を変更します。";
                    trackers.Add(tracker2);
                }
                if ((tracker3 = this.CreateModifyOnAxisTracker(drawingSurface, "Box_" + "LeftPoint", box.get_PlaneCenter(3), box.get_PlaneCenter(5), this.Vector * -1.0)) != null)
                {
                    tracker3.Command = tracker3.Command + str;
                    tracker3.Mode = TrackerMode.Modify;
                    tracker3.ToolTipText = "中点の位置を変更します。";
                    trackers.Add(tracker3);
                }
                if ((tracker4 = this.CreateModifyOnAxisTracker(drawingSurface, "Box_" + "RightPoint", box.get_PlaneCenter(5), box.get_PlaneCenter(3), this.Vector)) != null)
                {
                    tracker4.Command = tracker4.Command + str;
                    tracker4.Mode = TrackerMode.Modify;
                    tracker4.ToolTipText = "中点の位置を変更します。";
                    trackers.Add(tracker4);
                }
                if ((tracker5 = this.CreateModifyOnAxisTracker(drawingSurface, "Box_" + "CenterPointOfLower", box.get_PlaneCenter(1), box.get_PlaneCenter(0), this.Normal * -1.0)) != null)
                {
                    tracker5.Command = tracker5.Command + format;
                    tracker5.Mode = TrackerMode.Modify;
                    tracker5.ToolTipText = "中点の位置を変更します。";
                    trackers.Add(tracker5);
                }
                if ((tracker6 = this.CreateModifyOnAxisTracker(drawingSurface, "Box_" + "CenterPointOfUpper", box.get_PlaneCenter(0), box.get_PlaneCenter(1), this.Normal)) != null)
                {
                    tracker6.Command = tracker6.Command + format;
                    tracker6.Mode = TrackerMode.Modify;
                    tracker6.ToolTipText = "中点の位置を変更します。";
                    trackers.Add(tracker6);
                }
            }
        }

        /// <summary>
        /// Gives the box used for trackers: the connectable box, which for a connecting duct is
        /// narrowed to WidthSize2. It is then moved half the width difference along the reverse of
        /// chained item 1's Vector, or along the box Vector when that item is missing; WidthSize
        /// 600 and WidthSize2 400 give a move of 100.
        /// </summary>
        private Box GetCreateTrackerBox()
        {
            ChainedItem item;
            Box connectableBox = this.GetConnectableBox();
            if (this.IsConnectingDuct())
            {
                Point vector = connectableBox.Vector;
                item = this.get_ChainedItem(1);
                if (item != null)
                {
                    vector = -item.Vector;
                }
                Point point = vector * ((this.WidthSize - this.WidthSize2) * 0.5);
                connectableBox.Center = connectableBox.Center + point;
                connectableBox.Width = this.WidthSize2;
            }
            return connectableBox;
        }

        public enum InsulationTypes
        {
            Inside,
            Outside,
            None
        }
    }
