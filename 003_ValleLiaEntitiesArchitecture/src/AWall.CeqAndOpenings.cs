/*
 * Adds wall openings, IFC solids, CEQ export rows and plan outlines to AWall. Openings are kept in
 * openingList as 2D vertex lists, measured along Vector and Normal from BasePoint.
 * SetOpeningPoints turns 3D points into that form, and GetOpeningPoints turns them back into 3D
 * points on a plane. Circular openings are divided into polygons against the solid from
 * CreatePolyfaceSolidBase_OpningOrOffset before they are exported or checked for containment and
 * overlap. The methods that change openings call Backup first. The CEQ methods return one
 * 37-string row for the wall itself, or one per arc half, and the straight-wall method adds one
 * row per opening.
 */
namespace ValleLia.Entities.Architecture
{
    using static ValleLia.Application;
    using ValleLia.Drawing;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using Point = ValleLia.Math.Point;
    using Arc = ValleLia.Math.Arc;
    using Rectangle = ValleLia.Math.Rectangle;

    public partial class AWall : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyAngle, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IOpeningEdit, IFireCompartmentArchitecture
    {
        /// <summary>
        /// Builds a cut box for a fixture from the fixture's opening box, then gives it this wall's
        /// pen, hatch, paint and CG colour.
        /// </summary>
        public ValleLia.Primitives.Cube GetFixtureOpening(Fixture fixture)
        {
            var fixtureOpeningBox = fixture.GetOpeningBox(true);

            //開口生成
            var opening = new ValleLia.Primitives.Cube();
            opening.ShapeOfLower.Center = fixtureOpeningBox.Center;
            opening.ShapeOfLower.Normal = fixtureOpeningBox.Normal;
            opening.ShapeOfLower.Vector = fixtureOpeningBox.Vector;
            opening.ShapeOfLower.Width = fixtureOpeningBox.Width;
            opening.ShapeOfLower.Height = fixtureOpeningBox.Height;
            var depth = fixtureOpeningBox.Depth;
            opening.Depth = depth;

            // The box takes its look from the wall, not from the fixture, so the cut is drawn like
            // the wall it passes through.
            opening.HatchStyle = this.HatchStyle;
            opening.HatchPitch = this.HatchPitch;
            opening.HatchWidth = this.HatchWidth;
            opening.PenColor = this.PenColor;
            opening.PenWidth = this.PenWidth;
            opening.PenPattern = this.PenPattern;
            opening.Paint = this.Paint;
            opening.CGColor = this.CGColor;
            // On an arc wall the box is pulled back along its normal and made twice as deep.
            // Example: with depth 200, the lower face moves 100 against the normal and the depth
            // becomes 400.
            if (this.IsShapeArc())
            {
                //xyz座標で原点にあるので、法線の反対から面の厚みの半分移動させる。
                var moveVectorForShapeArc = fixtureOpeningBox.Normal * depth * 0.5;
                opening.ShapeOfLower.Center -= moveVectorForShapeArc;
                opening.Depth = opening.Depth * 2;
            }

            return opening;
        }


        /// <summary>
        /// Takes the base class's IFC class info and overrides it for one schema and representation
        /// pair only.
        /// </summary>
        public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
        {
            IfcEntityClass infos = base.GetIfcEntityClass(representationType, schemaVersion);
            // Only IFC3 with "SweptSolid" becomes IfcWallStandardCase. InitIfcEntityInfos runs
            // after the rename, so it sees the new class name. Every other pair keeps the base
            // result unchanged.
            if ((schemaVersion == IfcSchemaVersionInfo.Versions.IFCIFC3) && (representationType == "SweptSolid"))
            {
                infos.EntityClass = "IfcWallStandardCase";
                infos.InitIfcEntityInfos();
            }
            return infos;
        }

        /// <summary>
        /// ブレプ形状取得
        /// </summary>
        /// <param name="drawingSurface">表示装置</param>
        /// <param name="divide">円の分割設定</param>
        /// <returns>ブレプ形状
        /// </returns>
        public override PrimitiveList GetIfcPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
        {
            // An arc wall reuses its drawing primitives as they are. A straight wall becomes a
            // single PolyfaceSolid made from the four lower corners, with a lower and an upper
            // cutting plane.
            PrimitiveList list;
            if (this.IsShapeArc())
            {
                list = this.GetPrimitives(drawingSurface);
            }
            else
            {
                list = new PrimitiveList();

                // The corners go in the order left-bottom, right-bottom, right-top, left-top.
                // GetPolygonPoints uses a different order for the same corners.
                var polygonPoints = new PointArray();
                {
                    var temp = this.LeftBottomPointOfLower;
                    polygonPoints.Add(temp);

                    temp = this.RightBottomPointOfLower;
                    polygonPoints.Add(temp);

                    temp = this.RightTopPointOfLower;
                    polygonPoints.Add(temp);

                    temp = this.LeftTopPointOfLower;
                    polygonPoints.Add(temp);
                }
                // The lower plane passes through BasePoint. The upper plane starts at BasePoint
                // moved Depth along Normal, so with no offsets the solid is a straight extrusion.
                Plane planeOfLower;
                planeOfLower.Point = this.BasePoint;
                planeOfLower.Normal = this.Normal;

                Plane planeOfUpper;
                var moveVecotorZ = this.Normal * this.Depth;
                var positionOfUpper = this.BasePoint + moveVecotorZ;
                planeOfUpper.Point = positionOfUpper;
                planeOfUpper.Normal = this.Normal;

                // A nonzero OffsetOfDepth tilts the top face. Its normal is the unit cross of
                // (Vector*BreadthOfWall + Normal*OffsetOfDepth) with YVector, and it passes
                // through BasePoint + Normal*(Depth - |OffsetOfDepth|/2). Example: Depth 3000 and
                // offset 100 or -100 both put the plane point 2950 along Normal.
                if (this.OffsetOfDepth != 0)
                {
                    var OffsetOfDepthVector = this.Normal * this.OffsetOfDepth;
                    var vectorZ = this.Vector * this.BreadthOfWall + OffsetOfDepthVector;
                    var vectorX = this.YVector;
                    var normal = Point.Cross(vectorZ, vectorX);
                    planeOfUpper.Normal = normal.UnitVector();

                    var tempD = this.Normal;
                    var tempC = System.Math.Abs(this.OffsetOfDepth) * 0.5;
                    var tempB = tempD * (this.Depth - tempC);
                    var tempA = this.BasePoint + tempB;
                    planeOfUpper.Point = tempA;
                }

                var wall = new PolyfaceSolid();

                wall.PenColor = this.PenColor;
                wall.PenPattern = this.PenPattern;
                wall.PenWidth = this.PenWidth;
                wall.HatchStyle = this.HatchStyle;
                wall.HatchPitch = this.HatchPitch;
                wall.HatchWidth = this.HatchWidth;
                wall.Paint = this.Paint;
                wall.CGColor = this.CGColor;
                {
                    var basePoint = this.LeftPointOfLower;
                    wall.Point = basePoint;

                    //ベクトル変更対応
                    var offsetVectorX = this.Vector;
                    wall.Vector = offsetVectorX;

                    // A nonzero OffsetOfThickness leans the extrusion direction to the unit vector
                    // of YVector*OffsetOfThickness + Normal*Depth. A zero offset keeps Normal as
                    // it is.
                    if (this.OffsetOfThickness != 0)
                    {
                        var tempNormal = this.YVector * this.OffsetOfThickness + (this.Normal * this.Depth);
                        wall.Normal = tempNormal.UnitVector();
                    }
                    else
                    {
                        wall.Normal = Normal;
                    }
                }

                wall.SetPoints(polygonPoints);

                wall.PlaneOfLower = planeOfLower;
                wall.PlaneOfUpper = planeOfUpper;

                list.Add(wall);
            }
            return list;
        }

        /// <summary>
        /// ブレプ形状取得（開口/壁端部表現の端数補正用）
        /// </summary>
        /// <param name="drawingSurface">表示装置</param>
        /// <param name="divide">円の分割設定</param>
        /// <returns>ブレプ形状
        /// </returns>
        public override PrimitiveList GetIfcOpeningPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
        {
            // Returns one solid per opening, in openingList order. An empty opening list gives an
            // empty list.
            var list = new PrimitiveList();

            // A single base solid is refilled with each opening's outline, and a clone of it is
            // added on each pass.
            var basePolyfaceSolid = CreatePolyfaceSolidBase_OpningOrOffset();
            for (int i = 0; i < openingList.Count(); ++i)
            {
                // A circular opening is centred on the first point GetOpeningPoints returns for
                // it, then divided with the divide setting passed in. Other openings use their
                // projected vertices directly.
                if (openingList.IsCircle(i))
                {
                    var openingEditCircle = this.GetOpeningEditCircle(i);
                    openingEditCircle.Center = this.GetOpeningPoints(i)[0];
                    basePolyfaceSolid.SetPoints(openingEditCircle.Divide(divide));
                }
                else
                {
                    basePolyfaceSolid.SetPoints(this.GetOpeningPoints(i));
                }

                list.Add(basePolyfaceSolid.Clone());
            }
            return list;
        }

        /// <summary>
        /// 開口/端部面/オフセット対応表用の厚みを取得する。
        /// </summary>
        public override double GetThicknessForOpeningCEQFormat()
        {
            // The CEQ opening and offset tables use the plain wall thickness, without any offset
            // applied.
            return this.ThicknessOfWall;
        }

        /// <summary>
        /// Files older than version 4 get null rather than an empty list. Arc walls and straight
        /// walls are written by separate builders.
        /// </summary>
        public override System.Collections.Generic.List<string[]> GetArchitectureCEQFormatList(double fileVersion, Viewport activeViewport, bool isIfcLoad)
        {
            // Callers must handle a null result for fileVersion below 4.
            if (fileVersion < 4d)
            {
                return null;
            }

            List<string[]> rowList;
            if (this.IsShapeArc())
            {
                rowList = this.GetArchitectureArcCEQFormatList(fileVersion, activeViewport);
            }
            else
            {
                rowList = this.GetArchitectureCubeCEQFormatList(fileVersion, activeViewport);
            }
            return rowList;
        }

        #region GetArchitectureCEQFormatList
        /// <summary>
        /// Writes one row for the straight wall, then one row per opening built by
        /// ArchitectureEntity.GetOpeningCEQFormat. Each row is 37 strings (0x25), and slots 0 and 1
        /// are left null.
        /// </summary>
        public List<string[]> GetArchitectureCubeCEQFormatList(double fileVersion, Viewport activeViewport)
        {
            List<string[]> list = new List<string[]>();

            var item = new string[0x25];
            //寸法
            var offsetVector_z = this.Normal * this.Depth;
            var offsetVector_x = this.Vector * (this.BreadthOfWall * 0.5);

            var temp_A1 = this.BasePoint - offsetVector_x;
            var temp_A2 = this.BasePoint + offsetVector_x;

            Point leftBottomPoint = temp_A1 + offsetVector_z;
            Point rightTopPoint = temp_A2 + offsetVector_z;

            // The row's thickness direction is -YVector unless the thickness offset below replaces
            // it.
            Point vector = this.Vector;
            Point yVector = -this.YVector;

            double thickness = this.ThicknessOfWall;
            double height = this.Depth;

            // With a thickness offset, both top points shift by YVector*OffsetOfThickness. The
            // direction is then the unit vector between them, yVector is the cross of (base minus
            // midpoint) with that direction, and height is the slanted distance from BasePoint to
            // the midpoint. Example: depth 3000 and offset 400 give a height of 3000² + 400²
            // square-rooted, about 3026.6.
            if (!Calc.IsNearZero(this.OffsetOfThickness))
            {
                var tempC = this.YVector * this.OffsetOfThickness;
                leftBottomPoint += tempC;

                var tempD = this.YVector * this.OffsetOfThickness;
                rightTopPoint += tempD;

                var middlePoint = (leftBottomPoint + rightTopPoint) / 2;

                var temp = (this.basePoint - middlePoint).UnitVector();
                vector = (rightTopPoint - leftBottomPoint).UnitVector();
                yVector = Point.Cross(temp, vector);
                height = middlePoint.Distance(this.basePoint);
            }

            // Slot 3 holds "1" for a straight wall; the arc builder writes "2" there. Slots 4 and
            // 5 carry thickness and height as "W=" and "H=" text.
            item[2] = "3";
            item[3] = "1";
            item[4] = "W=" + thickness;
            item[5] = "H=" + height;
            item[6] = "0";
            item[7] = "0";
            item[8] = "0";
            item[9] = "0";
            item[10] = "0";
            item[11] = "0";
            item[12] = "0";
            item[13] = "0";
            item[14] = "0";
            item[15] = "0";
            item[16] = "0";
            item[17] = "0";
            item[18] = "0";
            item[19] = "0";
            item[20] = "0";
            item[21] = "0";
            item[22] = "0";
            item[23] = "0";

            // Slots 24 and 25 both hold the left top point, and slot 26 holds the right top point.
            // Slots 29 and 30 hold the direction and thickness vectors.
            item[24] = leftBottomPoint.ToCEQString();
            item[25] = leftBottomPoint.ToCEQString();
            item[26] = rightTopPoint.ToCEQString();
            item[27] = "0";
            item[28] = "0";
            item[29] = vector.ToCEQString();
            item[30] = yVector.ToCEQString();
            item[31] = "0";
            item[32] = "0";
            item[33] = "0";
            item[34] = "0";
            // Slots 35 and 36 (0x23 and 0x24) are "0" below file version 7 and empty strings from
            // version 7 on. The arc builder follows the same rule.
            if (fileVersion < 7.0)
            {
                item[0x23] = "0";
                item[0x24] = "0";
            }
            else
            {
                item[0x23] = "";
                item[0x24] = "";
            }
            list.Add(item);

            // For each opening, its centre is projected onto a plane half a wall thickness along
            // YVector from BasePoint, with yVector as the plane's normal. That yVector may be the
            // recomputed one when the thickness is offset.
            for (int i = 0; i < this.openingList.Count(); i++)
            {
                var points = this.GetOpeningPoints(i);

                Plane openingPlane;
                {
                    // This offset reads the thicknessOfWall field, while the row's thickness
                    // passed below comes from the ThicknessOfWall property.
                    var offsetVector = this.YVector * thicknessOfWall * 0.5;
                    var point = this.basePoint + offsetVector;

                    openingPlane.Point = point;
                    openingPlane.Normal = yVector;
                }
                var centerPoint = points.CenterPoint;
                Point point2 = openingPlane.Project(centerPoint);
                // The normal passed to the opening row is cross(yVector, vector). It takes part of
                // the in-plane frame together with vector.
                Point normal = Point.Cross(yVector, vector);
                Point2DArray arrayOfOpening = new Point2DArray();
                // A circular opening is divided and then turned into 2D opening points by the wall
                // base solid. A polygon opening passes its stored 2D vertices unchanged.
                if (this.openingList.IsCircle(i))
                {
                    //開口が円の場合、円としての開口状態データを作成する。
                    var openingEditCircle = this.GetOpeningEditCircle(i);
                    openingEditCircle.Center = this.GetOpeningPoints(i)[0];

                    var openingPoints = this.CreatePolyfaceSolidBase_OpningOrOffset().GetPolyface().CreateOpeningPoints(openingEditCircle.Divide());

                    arrayOfOpening = openingPoints;
                }
                else
                {
                    arrayOfOpening = this.openingList.GetOpeningPoints2D(i);
                }

                list.Add(ArchitectureEntity.GetOpeningCEQFormat(fileVersion, arrayOfOpening, ArchitectureEntity.CEQOpeningType.Other, point2, vector, normal, yVector, this.ThicknessOfWall));
            }
            return list;
        }
        /// <summary>
        /// Writes one row per arc segment of a curved wall. An arc sweeping more than 180 degrees
        /// is split into two rows.
        /// </summary>
        public List<string[]> GetArchitectureArcCEQFormatList(double fileVersion, Viewport activeViewport)
        {
            List<string[]> list = new List<string[]>();
            var arcs = new List<Arc>();
            var directions = new List<Point>();

            string[] item;
            //寸法
            var thickness = this.ThicknessOfWall;
            var height = this.Depth;

            // The arc from GetArc is changed in place below: it may be reversed, raised and split
            // before it is written out.
            var arc = this.GetArc();

            Point startPoint;
            Point point2;

            //回転角度と描画向き
            bool offsetNegative;
            // An offsetOfArc below -0.001 counts as negative. The small tolerance keeps values
            // near zero from flipping the orientation.
            if (this.offsetOfArc < -0.001)
            {
                offsetNegative = true;
            }
            else
            {
                offsetNegative = false;
            }
            // isReversed is true when exactly one of these holds: the Normal points downward (Z
            // below -0.001), or the offset is negative. A downward normal with a negative offset
            // cancels out.
            bool isReversed = ((this.Normal.Z < -0.001) && !offsetNegative) || (!(this.Normal.Z < -0.001) && offsetNegative);
            if (isReversed)
            {
                // When reversed, the arc's reference vector becomes the unit vector from its
                // centre to its end point, and its normal is flipped, so the angles are measured
                // from E in the opposite sense.
                var temp1 = arc.E - arc.Center;
                var temp2 = (temp1).UnitVector();
                arc.Vector = temp2;
                arc.Normal.Reverse();
            }

            // A negative offset also flips yVector. yVector serves only to orient the start
            // direction below.
            Point yVector = this.YVector;
            if (this.offsetOfArc < -0.001)
            {
                yVector = -this.YVector;
            }

            // The first start direction is the unit cross of (Center - E) with the wall normal,
            // meaning a tangent at the end point. It is flipped if its component along yVector is
            // below -0.001.
            Point centerPoint = arc.E;
            Point temp3 = arc.Center - centerPoint;
            Point temp5 = (temp3).UnitVector();
            Point temp4 = Point.Cross(temp5, this.normal);
            startPoint = (temp4).UnitVector();

            if (startPoint.ComponentsOfVector(yVector) < -0.001)
            {
                startPoint.Reverse();
            }

            directions.Add(startPoint);

            // Unless the normal points downward, the arc centre is raised by Normal*Depth, so the
            // written points lie on the top of the wall.
            if (!(this.Normal.ComponentsOfVector(Point.ZVector) < -0.001))
            {
                var temp2 = this.Normal * this.Depth;
                arc.Center += temp2;
            }

            var sweepAngle = arc.SweepAngle;
            // An arc sweeping more than 180 degrees is written as two equal halves, each with its
            // own start direction in directions. For example, 240 degrees gives two 120-degree rows.
            if (sweepAngle > 180)
            {
                // The original arc becomes the second half, starting at half the sweep. arc2 is
                // the first half, starting at 0, and shares the centre, vector, normal and radius.
                // Example: 240 degrees gives arc at start 120 and arc2 at start 0.
                var temp = sweepAngle * 0.5;
                arc.StartAngle = temp;
                arc.SweepAngle = temp;

                var arc2 = new Arc();

                arc2.Center = arc.Center;
                arc2.Vector = arc.Vector;
                arc2.Normal = arc.Normal;
                arc2.Radius = arc.Radius;

                arc2.StartAngle = 0;
                arc2.SweepAngle = temp;

                arcs.Add(arc);
                arcs.Add(arc2);

                // The second half's start direction is the wall Vector, negated when isReversed,
                // and is added as the second entry in directions.
                startPoint = this.Vector;
                if (isReversed)
                {
                    startPoint = -this.Vector;
                }

                directions.Add(startPoint);
            }
            else
            {
                arcs.Add(arc);
            }

            // In each row, slot 3 is "2" and slot 6 holds "R=" with the radius. Slots 24 and 25
            // hold the arc end point and slot 26 its start point.
            for (int i = 0; i < arcs.Count; i++)
            {
                item = new string[0x25];
                item[2] = "3";
                item[3] = "2";
                item[4] = "W=" + thickness;
                item[5] = "H=" + height;
                item[6] = "R=" + arcs[i].Radius;
                item[7] = "0";
                item[8] = "0";
                item[9] = "0";
                item[10] = "0";
                item[11] = "0";
                item[12] = "0";
                item[13] = "0";
                item[14] = "0";
                item[15] = "0";
                item[0x10] = "0";
                item[0x11] = "0";
                item[0x12] = "0";
                item[0x13] = "0";
                item[20] = "0";
                item[0x15] = "0";
                item[0x16] = "0";
                item[0x17] = "0";

                point2 = arcs[i].E;
                item[0x18] = point2.ToCEQString();

                point2 = arcs[i].E;
                item[0x19] = point2.ToCEQString();

                point2 = arcs[i].S;
                item[0x1a] = point2.ToCEQString();
                item[0x1b] = "0";
                item[0x1c] = "0";

                // Slot 29 takes the matching entry from directions. Slot 30 is the unit vector
                // from the segment's end point toward its centre.
                point2 = arcs[i].E;
                temp3 = arcs[i].Center - point2;
                temp5 = (temp3).UnitVector();
                item[0x1d] = directions[i].ToCEQString();
                item[0x1e] = temp5.ToCEQString();
                item[0x1f] = "0";
                item[0x20] = "0";
                item[0x21] = "0";
                item[0x22] = "0";
                if (fileVersion < 7.0)
                {
                    item[0x23] = "0";
                    item[0x24] = "0";
                }
                else
                {
                    item[0x23] = "";
                    item[0x24] = "";
                }
                list.Add(item);
            }

            return list;
        }
        #endregion

        /// <summary>
        /// Used to confirm whether the opening exists.
        /// </summary> 
        /// <returns>Confirmation result: Opening available → True, openingnot available → False</returns>
        public override bool CanHaveOpening { get { return true; } }

        /// <summary>
        /// Adds the specified opening.
        /// </summary>
        /// <param name="points">To add to the list points group.</param>
        public override void AddOpening(PointArray points)
        {
            // Adds a null slot first so that SetOpeningPoints can fill the new last index. Backup
            // therefore runs twice: once here and once inside SetOpeningPoints.
            this.Backup();
            this.openingList.Add(null);
            this.SetOpeningPoints(this.openingList.Count() - 1, points);
        }

        /// <summary>
        /// Set the coordinates is a 3D environment of opening points from spec.
        /// </summary>
        /// <param name="index">Changing of openinglist index.</param>
        /// <param name="points">new opening points.</param>
        public override void SetOpeningPoints(int index, PointArray points)
        {
            // Each point is made relative to BasePoint. X comes from Point.Valvavan with Vector
            // and Y from Point.Valvavan with Normal, giving the wall-plane coordinates stored in
            // openingList.
            this.Backup();
            var array = new Point2DArray();
            Point item = this.Vector;
            Point normal = this.Normal;
            for (int i = 0; i < points.Count; i++)
            {
                var temp2 = this.BasePoint;
                var temp = points[i] - temp2;
                Point2D ed2 = new Point2D();
                ed2.X = Point.Valvavan(item, temp);
                ed2.Y = Point.Valvavan(normal, temp);
                array.Add(ed2);
            }

            // Repeated near-identical neighbours are removed, and a clockwise outline is reversed,
            // so stored outlines never keep clockwise order.
            array.RemoveContinueNearPoint(true);
            if (array.IsClockwise())
            {
                array.Reverse();
            }
            this.openingList.SetOpeningPoints(index, array);
        }

        /// <summary>
        /// Set the vertexs is a 2D environment of opening from spec.
        /// </summary>
        /// <param name="index">Changing of openinglist index.</param>
        /// <param name="points">new opening points.</param>
        public override void SetOpeningVertexs(int index, Point2DArray points)
        {
            // Stores the 2D vertices exactly as given, with no duplicate removal and no change of
            // winding order.
            this.Backup();
            this.openingList.SetOpeningPoints(index, points);
        }

        /// <summary>
        /// Get the opening of points from vertexs array.
        /// </summary>
        /// <param name="index">Gettingopening index.</param>
        /// <returns>Gettingopening.</returns>
        public override PointArray GetOpeningPoints(int index)
        {
            // Uses a plane through BasePoint with normal YVector, which is the wall's own plane
            // for the default projection.
            Plane plane;
            var temp = this.BasePoint;
            plane.Point = temp;
            var temp2 = this.YVector;
            plane.Normal = temp2;
            return this.GetOpeningPoints(index, plane);
        }

        /// <summary>
        /// Get the opening of points from vertexs array.
        /// </summary>
        /// <param name="index">Gettingopening index.</param>
        /// <param name="plane">Projection plane</param>
        /// <returns>Gettingopening.</returns>
        public override PointArray GetOpeningPoints(int index, Plane plane)
        {
            // Rebuilds each vertex as plane.Point + Vector*X + Normal*Y, then moves it along
            // YVector onto the plane. The 2D coordinates are measured from plane.Point here, not
            // from BasePoint.
            var array = this.openingList.GetOpeningPoints2D(index);

            var projected = new PointArray(array.Count);
            Point vector = this.Vector;
            Point normal = this.Normal;
            Point item;
            var yVector = this.YVector;
            var cosine = Point.Valvavan(plane.Normal, yVector);

            // A cosine near zero means the plane runs along YVector, where the division below
            // cannot be done. An empty array is returned in that case.
            if (Calc.IsNearZero(cosine))
            {
                return projected;
            }

            for (int i = 0; i < array.Count; i++)
            {
                var item2 = array[i];
                var temp = normal * item2.Y;
                var temp2 = vector * item2.X;
                item = plane.Point + temp2 + temp;
                // Projects each stored 2D vertex onto the plane along YVector: planeOffset/cosine is the
                // distance along YVector from the in-wall point to the plane. Example: plane
                // normal equal to YVector (cosine = 1) and the point 50 behind the plane give a shift
                // of 50 along YVector.
                var temp3 = plane.Point - item;
                var planeOffset = Point.Valvavan(plane.Normal, temp3);
                var temp4 = yVector * (planeOffset / cosine) + item;
                projected.Add(temp4);
            }
            return projected;
        }

        /// <summary>
        /// Get the vertexs of opening from vertexs array.
        /// </summary>
        /// <param name="index">Gettingopening index.</param>
        /// <returns>Gettingopening.</returns>
        public override Point2DArray GetOpeningVertexs(int index)
        {
            // Returns the stored 2D vertices for the index, the same data that SetOpeningVertexs
            // writes.
            return this.openingList.GetOpeningPoints2D(index);
        }

        /// <summary>
        /// Delete opening from specified index.
        /// </summary>
        /// <param name="index">deleting openinglist.</param>
        public override void RemoveOpeningAt(int index)
        {
            // Linked items are updated while the index still points at the opening, before it is
            // removed from the list.
            this.Backup();
            this.DeleteOpeningChangeLinkedItem(index);
            this.openingList.RemoveAt(index);
        }

        /// <summary>
        /// Clear openings.
        /// </summary>
        public override void ClearOpening()
        {
            // Removes every opening at once. Unlike RemoveOpeningAt, it does not call
            // DeleteOpeningChangeLinkedItem.
            this.Backup();
            this.openingList.Clear();
        }

        /// <summary>
        /// Acquire opening count.
        /// </summary>
        /// <returns>Openings count.</returns>
        public override int GetOpeningCount()
        {
            // Counts every entry in openingList, including any slot still null between AddOpening
            // and SetOpeningPoints.
            return this.openingList.Count();
        }

        /// <summary>
        /// Delete openings that are not within the wall.
        /// </summary>
        public override void OptimizationOpenings()
        {
            // Drops every opening that is not contained in the wall outline and does not contain
            // it either, according to Spatial, which is checked both ways.
            List<int> list = new List<int>();
            var shaperPolyface = this.CreatePolyfaceSolidBase_OpningOrOffset();

            // The indices are gathered from last to first, so list holds them in descending order.
            for (int i = this.openingList.Count() - 1; i >= 0; i--)
            {
                if (this.openingList.IsCircle(i))
                {
                    var openingEditCircle = this.GetOpeningEditCircle(i);
                    openingEditCircle.Center = this.GetOpeningPoints(i)[0];

                    // Circular openings are divided with DivideLevel set to 5, and the previous
                    // level is put back right after the division.
                    var divideLevel = Application.DrawingSettings.DivideLevel;
                    Application.DrawingSettings.DivideLevel = 5;
                    var openingPoints = shaperPolyface.GetPolyface().CreateOpeningPoints(openingEditCircle.Divide(Calc.DefaultDivideSetting));

                    Application.DrawingSettings.DivideLevel = divideLevel;

                    if ((shaperPolyface.GetVertexs().Spatial(openingPoints) & SpatialResult.Inside) == 0 &&
                        (openingPoints.Spatial(shaperPolyface.GetVertexs()) & SpatialResult.Inside) == 0)
                    {
                        list.Add(i);
                    }
                }
                else if ((shaperPolyface.GetVertexs().Spatial(this.openingList.GetOpeningPoints2D(i)) &
                    SpatialResult.Inside) == 0 &&
                    (this.openingList.GetOpeningPoints2D(i).Spatial(shaperPolyface.GetVertexs()) &
                    SpatialResult.Inside) == 0)
                {
                    list.Add(i);
                }
            }

            // Linked items are deleted for every marked index first, while all indices are still
            // valid. The marked entries are then nulled instead of removed, so no index shifts
            // during either pass.
            for (int i = 0; i < list.Count; i++)
            {
                this.DeleteOpeningChangeLinkedItem(list[i]);
            }

            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                this.openingList.SetOpeningPoints(item, null);
            }

            // Compacts the list by removing the null entries. Lowering i recheck the same position
            // after a removal, and lowering count keeps the loop within the shrinking list.
            var count = this.openingList.Count();
            //Leave only opening not null.
            for (int i = 0; i < count; i++)
            {
                if (null == this.openingList.GetOpeningPoints2D(i))
                {
                    this.openingList.RemoveAt(i);
                    count--;
                    i--;
                }
            }
        }

        /// <summary>
        /// Provides opening plane vector.
        /// </summary>
        /// <returns>openingplane vector.</returns>
        public override Point OpeningVector
        {
            // The opening plane's in-plane direction is the wall Vector.
            get
            {
                Point point = this.Vector;
                return point;
            }
        }

        /// <summary>
        /// Provides opening plane normal.
        /// </summary>
        /// <returns>openingplane normal.</returns>
        public override Point OpeningNormal
        {
            // The opening plane's normal is -YVector, which matches the default thickness
            // direction in the straight-wall CEQ row.
            get
            {
                Point point = -this.YVector;
                return point;
            }
        }

        /// <summary>
        /// Gets confirmation result whether there is invalidity among openings. Ture means that invalidity exists.
        /// </summary> 
        public override bool IsOpeningError()
        {
            // A wall with no openings never reports an error, and any other wall type with
            // openings always does.
            if (this.openingList.Count() <= 0)
            {
                return false;
            }

            if (this.type != WallType.Normal)
            {
                return true;
            }

            // Errors if any opening neither lies inside the wall outline nor contains it, using
            // the same two-way Spatial test as OptimizationOpenings.
            var shaperPolyface = this.CreatePolyfaceSolidBase_OpningOrOffset();

            for (int i = 0; i < this.openingList.Count(); i++)
            {
                if (this.openingList.IsCircle(i))
                {
                    var openingEditCircle = this.GetOpeningEditCircle(i);

                    openingEditCircle.Center = this.GetOpeningPoints(i)[0];

                    var divideLevel = Application.DrawingSettings.DivideLevel;
                    Application.DrawingSettings.DivideLevel = 5;

                    var openingPoints = shaperPolyface.GetPolyface().CreateOpeningPoints(openingEditCircle.Divide(Calc.DefaultDivideSetting));

                    Application.DrawingSettings.DivideLevel = divideLevel;

                    if ((shaperPolyface.GetVertexs().Spatial(openingPoints) & SpatialResult.Inside) == 0 &&
                        (openingPoints.Spatial(shaperPolyface.GetVertexs()) & SpatialResult.Inside) == 0)
                    {
                        return true;
                    }
                }
                else if ((shaperPolyface.GetVertexs().Spatial(this.openingList.GetOpeningPoints2D(i)) &
                    SpatialResult.Inside) == 0 &&
                    (this.openingList.GetOpeningPoints2D(i).Spatial(shaperPolyface.GetVertexs()) &
                    SpatialResult.Inside) == 0)
                {
                    return true;
                }
            }

            // Every ordered pair i and j is tested, so each pair is checked in both directions.
            // The pair is an error when i's set gives no Outside against j, and j's set gives no
            // Inside against i.
            for (int i = 0; i < this.openingList.Count(); i++)
            {
                for (int j = 0; j < this.openingList.Count(); j++)
                {
                    if (i == j)
                    {
                        continue;
                    }

                    // For a circular opening i, the left set comes from circle i and the right set
                    // from opening j, divided as a circle when j is circular.
                    if (this.openingList.IsCircle(i))
                    {
                        var openingEditCircle = this.GetOpeningEditCircle(i);

                        openingEditCircle.Center = this.GetOpeningPoints(i)[0];

                        // DivideLevel stays at 5 while both circles are divided, and is restored
                        // before the comparison.
                        var divideLevel = Application.DrawingSettings.DivideLevel;
                        Application.DrawingSettings.DivideLevel = 5;

                        var openingPointsLeft = shaperPolyface.GetPolyface().CreateOpeningPoints(openingEditCircle.Divide(Calc.DefaultDivideSetting));

                        Point2DArray openingPointsRight;
                        if (this.openingList.IsCircle(j))
                        {
                            var openingEditCircleRight = this.GetOpeningEditCircle(j);
                            openingEditCircleRight.Center = this.GetOpeningPoints(j)[0];
                            openingPointsRight = shaperPolyface.GetPolyface().CreateOpeningPoints(openingEditCircleRight.Divide(Calc.DefaultDivideSetting));
                        }
                        else
                        {
                            openingPointsRight = this.openingList.GetOpeningPoints2D(j);
                        }

                        Application.DrawingSettings.DivideLevel = divideLevel;

                        if ((openingPointsLeft.Spatial(openingPointsRight) & SpatialResult.Outside) == 0 &&
                            (openingPointsRight.Spatial(openingPointsLeft) & SpatialResult.Inside) == 0)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // When opening i is not circular, both sets are the stored 2D vertices,
                        // even if j is circular.
                        var leftArr = this.openingList.GetOpeningPoints2D(i);
                        var rightArr = this.openingList.GetOpeningPoints2D(j);

                        if ((leftArr.Spatial(rightArr) & SpatialResult.Outside) == 0 &&
                            (rightArr.Spatial(leftArr) & SpatialResult.Inside) == 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 四隅の座標を算出
        /// </summary>
        /// <returns>矩形配列</returns>
        public Rectangle GetRectangle()
        {
            // Builds one rectangle centred on BasePoint, with width BreadthOfWall along Vector and
            // height ThicknessOfWall.
            var axisZ = Point.ZVector;

            var check = false;
            // IsParallel reports through check. When the normal is parallel to Z, the rectangle's
            // normal is flipped.
            this.Normal.IsParallel(axisZ, ref check);

            var recotangle = new Rectangle();
            recotangle.Center = this.BasePoint;
            recotangle.Width = this.BreadthOfWall;
            recotangle.Height = this.ThicknessOfWall;
            recotangle.Vector = this.Vector;
            //下記で正負反転の有無を判断する。
            if (check)
            {
                recotangle.Normal = -this.Normal;
            }
            else
            {
                recotangle.Normal = this.Normal;
            }

            return recotangle;
        }

        /// <summary>
        /// 四隅の座標を算出
        /// </summary>
        /// <returns>矩形配列</returns>
        public List<Rectangle> GetRectangles(Viewport viewport, bool clipCheck)
        {
            // Clipping runs only when a viewport is given, the wall is a clip-cut target, and
            // clipCheck is true.
            var rectangleList = new List<Rectangle>();

            bool bClipRun;
            if (viewport != null)
            {
                bClipRun = (this.IsClipCutTarget(this.ClipCutType, false, viewport) && clipCheck);
            }
            else
            {
                bClipRun = false;
            }

            // Without clipping and without openings, the result is the single GetRectangle
            // rectangle. Otherwise one rectangle is built per line of the clipped or unclipped
            // base primitives.
            if (!bClipRun && !this.IsExistOpening())
            {
                var rectangle = this.GetRectangle();
                rectangleList.Add(rectangle);
            }
            else
            {
                PrimitiveList baseforclip;
                if (bClipRun)
                {
                    baseforclip = this.GetBasePrimitivesForClip_TypeNormal(viewport, null);
                }
                else
                {
                    baseforclip = this.GetBasePrimitivesForNoClip_TypeNormal(viewport, null);
                }

                var primsLineList = this.GetPrimsLineList(baseforclip);
                foreach (var temp in primsLineList)
                {
                    var rectangle = new Rectangle();

                    // A line's S.X and E.X are positions along Vector from BasePoint. Example: S.X
                    // -500 and E.X 200 give a centre 150 behind BasePoint along Vector and a width
                    // of 700. Unlike GetRectangle, these rectangles keep Normal unflipped.
                    var centerPoint = (this.Vector * (temp.S.X + temp.E.X) * 0.5) + this.BasePoint;
                    rectangle.Center = centerPoint;
                    rectangle.Width = temp.E.X - temp.S.X;
                    rectangle.Height = this.ThicknessOfWall;
                    rectangle.Vector = this.Vector;
                    rectangle.Normal = this.Normal;

                    rectangleList.Add(rectangle);
                }
            }

            return rectangleList;
        }

        /// <summary>
        /// LeftBottomPoint,RightBottomPoint,RightTopPoint,LeftTopPointに対応した４角形ポリゴンデータを作成する。
        /// </summary>
        /// <returns></returns>
        public PointArray GetPolygonPoints()
        {
            // Orders the four lower corners for the outline polygon. The order depends on whether
            // IsParallel sets check for the normal against Z.
            var points = new PointArray();

            var axisZ = Point.ZVector;

            var check = false;
            this.Normal.IsParallel(axisZ, ref check);

            //左向きの場合
            if (check)
            {
                var temp = this.LeftTopPointOfLower;
                points.Add(temp);

                var temp2 = this.RightTopPointOfLower;
                points.Add(temp2);

                var temp3 = this.RightBottomPointOfLower;
                points.Add(temp3);

                var temp4 = this.LeftBottomPointOfLower;
                points.Add(temp4);
            }
            else
            {
                var temp = this.RightTopPointOfLower;
                points.Add(temp);

                var temp2 = this.LeftTopPointOfLower;
                points.Add(temp2);

                var temp3 = this.LeftBottomPointOfLower;
                points.Add(temp3);

                var temp4 = this.RightBottomPointOfLower;
                points.Add(temp4);
            }
            return points;
        }
    }
}
