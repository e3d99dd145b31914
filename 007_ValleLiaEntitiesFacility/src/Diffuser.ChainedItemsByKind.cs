/*
 * Builds drawing primitives and connection points ("chained items") for the single diffuser kinds:
 * nozzle, panker, bendcap, gallery and hood. The primitive builders place shapes at
 * PartsAlignmentInfo and size them from properties or as a fraction of
 * drawingSurface.TransformScale. Each FindChainedItem* method gets an item from its
 * GetChainedItem* partner, gives it the next free negative number from items, and stores it with
 * UpdateChainedItem. It returns that number, or 0 when no item is found. The box-based kinds all
 * go through GetChainedItemBox, which picks a face of the connectable box and derives the item's
 * point, vector and normal from that face.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
    {
        /// <summary>
        /// Draws a cylinder whose radius and depth are 1.5 divided by TransformScale, so at
        /// TransformScale 2 both are 0.75. Its lower face sits on the alignment point and faces
        /// against PartsAlignmentInfo.Vector.
        /// </summary>
        private Primitives.Primitives GetPrimitivesSingleNozzle(IDrawingSurface drawingSurface)
        {
            var primitives = new Primitives.Primitives();
            var cylinder = new Primitives.Cylinder();
            cylinder.ShapeOfLower.Center = PartsAlignmentInfo.Point;
            cylinder.ShapeOfLower.Normal = -PartsAlignmentInfo.Vector;
            cylinder.ShapeOfLower.Vector = PartsAlignmentInfo.Normal;
            cylinder.ShapeOfLower.Radius = 1.5d / drawingSurface.TransformScale;
            cylinder.Depth = 1.5d / drawingSurface.TransformScale;
            primitives.Add("Cylinder", cylinder);
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Same placement and 1.5 / TransformScale sizing as the nozzle cylinder, but drawn as a
        /// Lens.
        /// </summary>
        private Primitives.Primitives GetPrimitivesSinglePanker(IDrawingSurface drawingSurface)
        {
            var primitives = new Primitives.Primitives();
            var lens = new Primitives.Lens();
            lens.Shape.Center = PartsAlignmentInfo.Point;
            lens.Shape.Normal = -PartsAlignmentInfo.Vector;
            lens.Shape.Vector = PartsAlignmentInfo.Normal;
            lens.Shape.Radius = 1.5d / drawingSurface.TransformScale;
            lens.Depth        = 1.5d / drawingSurface.TransformScale;
            primitives.Add("Lens", lens);
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Draws a lens sized 1.2 / TransformScale and a circle of radius 2 / TransformScale, both
        /// centered on the alignment point.
        /// </summary>
        private Primitives.Primitives GetPrimitivesSingleBendcap(IDrawingSurface drawingSurface)
        {
            var primitives = new Primitives.Primitives();
            var lens = new Primitives.Lens();
            lens.Shape.Center = PartsAlignmentInfo.Point;
            // ReverseX flips the lens normal, and the circle below uses the opposite sign, so the
            // lens and circle always face opposite ways.
            if (PartsAlignmentInfo.ReverseX)
                lens.Shape.Normal = PartsAlignmentInfo.Vector;
            else
                lens.Shape.Normal = -PartsAlignmentInfo.Vector;
            lens.Shape.Vector = PartsAlignmentInfo.Normal;
            lens.Shape.Radius = 1.2d / drawingSurface.TransformScale;
            lens.Depth = 1.2d / drawingSurface.TransformScale;
            primitives.Add("Lens", lens);

            var circle = new Primitives.Circle();
            circle.Shape.Center = PartsAlignmentInfo.Point;
            if (PartsAlignmentInfo.ReverseX)
                circle.Shape.Normal = -PartsAlignmentInfo.Vector;
            else
                circle.Shape.Normal = PartsAlignmentInfo.Vector;
            circle.Shape.Vector = PartsAlignmentInfo.Normal;
            circle.Shape.Radius = 2d / drawingSurface.TransformScale;
            primitives.Add("Circle", circle);

            GC.KeepAlive(this);
            return primitives;
        }


        /// <summary>
        /// Draws a chamber (CubeLean), a face plate (Cube), or both, as chosen by the two display
        /// properties.
        /// </summary>
        private Primitives.Primitives GetPrimitivesSingleGallery(IDrawingSurface drawingSurface)
        {

            var primitives = new Primitives.Primitives();

            // パラメータ取得(OCX or js)
            var width  = StringConvert.ToDouble(GetPropertyValue("チャンバー幅"));
            var length = StringConvert.ToDouble(GetPropertyValue("チャンバー長さ"));
            var height = StringConvert.ToDouble(GetPropertyValue("チャンバー高さ"));
            var chamberDisp = StringConvert.ToBoolean(GetPropertyValue("チャンバーの表示"));
            var fanDisp = StringConvert.ToBoolean(GetPropertyValue("制気口の表示"));


            // Without a box the face is forced on and the chamber off, and length and height come
            // from 幅 and 高さ. width keeps the chamber value but is only read by the chamber branch,
            // which is then skipped.
            if (!IsEnabledHaveBox())
            {
                fanDisp = true;
                chamberDisp = false;
                length = StringConvert.ToDouble(GetPropertyValue("幅"));
                height = StringConvert.ToDouble(GetPropertyValue("高さ"));
            }


            // A SingleScale of 0 leaves the property sizes unscaled; any other value multiplies
            // all three.
            if (SingleScale != 0)     // 点検口
            {
                width = SingleScale * width;
                length = SingleScale * length;
                height = SingleScale * height;
            }



            // The chamber's lower face is centered height/2 along Normal from the alignment point,
            // and its depth along Vector is width. The upper face is narrowed by tan(15°)·width
            // and shifted by half that. For example, width 100 and height 300 give an upper width
            // of about 273.2 and an offset of about −13.4.
            if (chamberDisp)
            {
                var cubeLean = new Primitives.CubeLean();
                // The chamber's lower face is not drawn when the face cube is drawn at the same
                // center.
                if (fanDisp)
                    cubeLean.HideShapeOfLower = true;
                cubeLean.ShapeOfLower.Center = PartsAlignmentInfo.Point + PartsAlignmentInfo.Normal * height * 0.5d;
                cubeLean.ShapeOfLower.Normal = PartsAlignmentInfo.Vector;
                cubeLean.ShapeOfLower.Vector = -PartsAlignmentInfo.Normal;
                cubeLean.Depth = width;
                cubeLean.ShapeOfLower.Height = length;
                cubeLean.ShapeOfLower.Width = height;
                cubeLean.HeightOfUpper = length;
                cubeLean.WidthOfUpper = height - System.Math.Tan(Angle.ToRadian(15.0d)) * width;
                cubeLean.OffsetOfXVector = System.Math.Tan(Angle.ToRadian(15.0d)) * width * -0.5;
                primitives.Add("CubeLean", cubeLean);
            }

            // The face cube has a fixed depth of 30 and is 60 larger than height and length, 30 on
            // each side. Height 200 and length 300 give 260 × 360. These constants are not
            // multiplied by SingleScale.
            if (fanDisp)
            {
                var cube = new Primitives.Cube();
                cube.ShapeOfLower.Center = PartsAlignmentInfo.Point + PartsAlignmentInfo.Normal * height * 0.5d;
                cube.ShapeOfLower.Normal = -PartsAlignmentInfo.Vector;
                cube.ShapeOfLower.Vector = PartsAlignmentInfo.Normal;
                cube.Depth = 30;
                cube.ShapeOfLower.Width = height + 60;
                cube.ShapeOfLower.Height = length + 60;
                primitives.Add("Cube1", cube);
            }

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Draws the hood as a cube of depth gooseHeight hanging along −Normal, plus a diagonal
        /// mark line. When Taper is set, it is shifted so that the narrower W2 × H2 outlet lines up
        /// with a chosen edge.
        /// </summary>
        private Primitives.Primitives GetPrimitivesSingleHood(IDrawingSurface drawingSurface)
        {
            var primitives = new Primitives.Primitives();

            var height = StringConvert.ToDouble(GetPropertyValue("縦"));
            var width = StringConvert.ToDouble(GetPropertyValue("横"));
            double offsetX = 0;
            double offsetY = 0;

            var gooseHeight = StringConvert.ToDouble(GetPropertyValue("高さ"));

            // A missing Taper property reads as "False", so no offset is applied.
            var alignment = StringConvert.ToBoolean(GetPropertyValue("Taper", "False"));
            var taperMoveVector = Point.Empty;
            if (SingleScale != 0)     // 点検口
            {
                height = SingleScale * height;
                width = SingleScale * width;
                gooseHeight = SingleScale * gooseHeight;
            }
            if (alignment)
            {
                var W2 = StringConvert.ToDouble(GetPropertyValue("W2(横)"));
                var H2 = StringConvert.ToDouble(GetPropertyValue("H2(縦)"));
                var L1 = StringConvert.ToDouble(GetPropertyValue("L1(長さ)"));
                var L2 = StringConvert.ToDouble(GetPropertyValue("L2(長さ)"));

                // With width 600, W2 400 and OffsetX 20, 左端 gives offsetX = 300 − 200 − 20 = 80,
                // and 右端 gives −80. Any other value leaves 0.
                var sideAlignment = GetPropertyValue("揃え(横)");
                if (sideAlignment == "左端")
                {
                    offsetX = width * 0.5 - W2 * 0.5 - StringConvert.ToDouble(GetPropertyValue("OffsetX"));
                    taperMoveVector = PartsAlignmentInfo.Vector * offsetX;
                }
                else if (sideAlignment == "右端")
                {
                    offsetX = -((width * 0.5) - (W2 * 0.5) - StringConvert.ToDouble(GetPropertyValue("OffsetX")));
                    taperMoveVector = PartsAlignmentInfo.Vector * offsetX;
                }
                // The vertical alignment uses the opposite signs to the horizontal one: 左端 yields
                // a negative offsetY and 右端 a positive one.
                var longHandAlignment = GetPropertyValue("揃え(縦)");
                if (longHandAlignment == "左端")
                {
                    offsetY = -(height * 0.5 - H2 * 0.5 - StringConvert.ToDouble(GetPropertyValue("OffsetY")));
                    taperMoveVector += PartsAlignmentInfo.YVector * offsetY;
                }
                else if (longHandAlignment == "右端")
                {
                    offsetY = height * 0.5 - H2 * 0.5 - StringConvert.ToDouble(GetPropertyValue("OffsetY"));
                    taperMoveVector += PartsAlignmentInfo.YVector * offsetY;
                }
            }

            var cube = new Primitives.Cube();
            cube.ShapeOfLower.Center = taperMoveVector + PartsAlignmentInfo.Point;
            cube.ShapeOfLower.Normal = -PartsAlignmentInfo.Normal;
            cube.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
            cube.Depth = gooseHeight;
            cube.ShapeOfLower.Width = width;
            cube.ShapeOfLower.Height = height;
            primitives.Add("Cube", cube);

            // The mark line joins edge points 1 and 3 of the cube's lower face, which is a
            // diagonal across the hood opening.
            var shap = cube.ShapeOfLower;
            var ptAry = shap.GetEdgePointArray();
            var path = new Primitives.Line();  //中心用パス。

            path.Shape.S = ptAry[1];   //手前左
            path.Shape.E = ptAry[3];   //奥右

            primitives.Add("MarkLine", path);

            // The hidden pattern is applied before the center lines are added, so only the cube
            // and mark line get it.
            if ((IsBoxOrDuctVisible(drawingSurface)))
            {
                foreach (var primitive in primitives.Values)
                {
                    primitive.SetPenPattern(DiffuserHiddenPattern);
                }
            }

            // 中心線 ダイアログ→制気口作図時に入力
            if (IsCenterLineDiaplay(drawingSurface) == true
                && drawingSurface.Type != DrawingSurfaceType.Plan
                && drawingSurface.Type != DrawingSurfaceType.Logical
                && drawingSurface.Type != DrawingSurfaceType.Section)
            {
                // offsetX and offsetY are passed on so the center lines follow the taper shift
                // computed above.
                if (IsHideCenterLine(drawingSurface.ViewportID) == false)
                {
                    CreateCenterLines(width, height, primitives, offsetX, offsetY);
                }

            }

            return primitives;
        }

        /// <summary>
        /// Every FindChainedItem* method follows this pattern. GetNewChainedItemNo never returns 0,
        /// so 0 here can only mean no item was found. Some kinds, such as nozzle, panker and
        /// bendcap, always build an item.
        /// </summary>
        private short FindChainedItemAnemo(Point point, Point vector)
        {
            var item = GetChainedItemAnemo(point, vector);
            if (item != null)
            {
                item.No = GetNewChainedItemNo();
                UpdateChainedItem(item);
                return item.No;
            }
            return 0;
        }

        /// <summary> レジスタ</summary>
        private short FindChainedItemRegister(Point point, Point vector)
        {
            var item = GetChainedItemRegister(point, vector);
            if (item != null)
            {
                item.No = GetNewChainedItemNo();
                UpdateChainedItem(item);
                return item.No;
            }
            return 0;
        }

        /// <summary> ライナーレジスタ </summary>
        private short FindChainedItemLiner(Point point, Point vector)
        {
            var item = GetChainedItemLiner(point, vector);
            if (item != null)
            {
                item.No = GetNewChainedItemNo();
                UpdateChainedItem(item);
                return item.No;
            }
            return 0;
        }

        private short FindChainedItemNozzle(Point point, Point vector)
        {
            var item = GetChainedItemNozzle(point, vector);
            if (item != null)
            {
                item.No = GetNewChainedItemNo();
                UpdateChainedItem(item);
                return item.No;
            }
            return 0;
        }

        private short FindChainedItemPanker(Point point, Point vector)
        {
            var item = GetChainedItemPanker(point, vector);
            if (item != null)
            {
                item.No = GetNewChainedItemNo();
                UpdateChainedItem(item);
                return item.No;
            }
            return 0;
        }

        /// <summary>  ベンドキャップ </summary>
        private short FindChainedItemBendcap(Point point, Point vector)
        {
            var item = GetChainedItemBendcap(point, vector);
            if (item != null)
            {
                item.No = GetNewChainedItemNo();
                UpdateChainedItem(item);
                return item.No;
            }
            return 0;
        }


        private short FindChainedItemGallery(Point point, Point vector)
        {
            var item = GetChainedItemGallery(point, vector);
            if (item != null)
            {
                item.No = GetNewChainedItemNo();
                UpdateChainedItem(item);
                return item.No;
            }
            return 0;
        }

        /// <summary>
        /// Hood alone passes create = true, which lets GetChainedItemBox try the face-edge
        /// projection when no face contains the point.
        /// </summary>
        private short FindChainedItemHood(Point point, Point vector)
        {
            var item = GetChainedItemHood(point, vector, true);
            if (item != null)
            {
                item.No = GetNewChainedItemNo();
                UpdateChainedItem(item);
                return item.No;
            }
            return 0;
        }

        // 使われているナンバーはパス
        private short GetNewChainedItemNo()
        {
            short no = -1;
            int cnt = 0;

            if (0 < items.Count)
            {
                while (items.ContainsKey(no) == true)
                {
                    no--;
                    cnt++;
                    if (cnt >= items.Count)
                    {
                        break;
                    }
                }
            }

            GC.KeepAlive(this);
            return no;
        }

        /// <summary>
        /// Anemo, register, liner and gallery all use the default connectable box with create
        /// false.
        /// </summary>
        private ChainedItem GetChainedItemAnemo(Point point, Point vector)
        {
            return GetChainedItemBox(point, vector);
        }

        private ChainedItem GetChainedItemRegister(Point point, Point vector)
        {
            return GetChainedItemBox(point, vector);
        }

        private ChainedItem GetChainedItemLiner(Point point, Point vector)
        {
            return GetChainedItemBox(point, vector);
        }

        /// <summary>
        /// Nozzle, panker and bendcap ignore point and vector. Each item sits at the alignment
        /// point with the alignment axes, zero length and empty type names.
        /// </summary>
        private ChainedItem GetChainedItemNozzle(Point point, Point vector)
        {
            var item = new ChainedItem();
            item.Point = PartsAlignmentInfo.Point;
            item.Vector = PartsAlignmentInfo.Vector;
            item.Normal = PartsAlignmentInfo.Normal;

            item.ConnectTypeName = "";
            item.InsertTypeName = "";
            item.PipeTypeName = "";

            item.Length = 0d;
            return item;
        }

        private ChainedItem GetChainedItemPanker(Point point, Point vector)
        {
            var item = new ChainedItem();
            item.Point = PartsAlignmentInfo.Point;
            item.Vector = PartsAlignmentInfo.Vector;
            item.Normal = PartsAlignmentInfo.Normal;

            item.ConnectTypeName = "";
            item.InsertTypeName = "";
            item.PipeTypeName = "";

            item.Length = 0d;
            return item;
        }

        private ChainedItem GetChainedItemBendcap(Point point, Point vector)
        {
            var item = new ChainedItem();
            item.Point = PartsAlignmentInfo.Point;
            item.Vector = PartsAlignmentInfo.Vector;
            item.Normal = PartsAlignmentInfo.Normal;

            item.ConnectTypeName = "";
            item.InsertTypeName = "";
            item.PipeTypeName = "";

            item.Length = 0d;
            return item;
        }


        private ChainedItem GetChainedItemGallery(Point point, Point vector)
        {
            return GetChainedItemBox(point, vector);
        }


        /// <summary>
        /// When HoodTaper is set, the connectable box takes the W2/H2 outlet size instead of its
        /// own width and height.
        /// </summary>
        private ChainedItem GetChainedItemHood(Point point, Point vector, bool create)
        {
            Box box = GetConnectableBox();
            if (HoodTaper)
            {
                // OCXコマンドと名前が衝突するので日本語が入っている。
                box.Width = StringConvert.ToDouble(GetPropertyValue("W2(横)"));
                box.Height = StringConvert.ToDouble(GetPropertyValue("H2(縦)"));
            }

            var taperItem = GetChainedItemTaperHood(false);
            // Edge projection is turned off when the requested direction matches the taper item's
            // vector. When the result points that way, it takes the taper item's normal instead of
            // the face's.
            create = create && !taperItem.Vector.IsNear(vector);
            Rectangle rectangle = default;

            var item = GetChainedItemBox(point, vector, box, ref rectangle, create);
            if (item != null && taperItem.Vector.IsNear(item.Vector))
                item.Normal = taperItem.Normal;
            GC.KeepAlive(this);
            return item;
        }

        /// <summary>
        /// Clamps the item point to the face, keeping it at least 10 units inside each edge. With a
        /// face 100 × 40 and an offset of (48, −25), the limits are 40 and 10, giving (40, −10). A
        /// half-size under 10 snaps that axis to the center. The point is rebuilt from rect.Center
        /// using only the Vector and YVector components, so any other offset is dropped.
        /// </summary>
        private void ReviceChainedItemCube(ChainedItem item, Rectangle rect)
        {
            var center = item.Point - rect.Center;
            var xComponentsOfVector = center.ComponentsOfVector(rect.Vector);
            var yComponentsOfVector = center.ComponentsOfVector(rect.YVector);
            var width = rect.Width * 0.5;
            var upMargin = width - 10d;
            var downMargin = rect.Height * 0.5 - 10d;

            if (width < 10d) xComponentsOfVector = 0d;
            else if (System.Math.Abs(xComponentsOfVector) > upMargin)
            {
                if (xComponentsOfVector < 0) xComponentsOfVector = -upMargin;
                else xComponentsOfVector = upMargin;
            }
            
            if (rect.Height * 0.5 < 10d) yComponentsOfVector = 0d;
            else if (System.Math.Abs(yComponentsOfVector) > downMargin)
            {
                if (yComponentsOfVector < 0) yComponentsOfVector = -downMargin;
                else yComponentsOfVector = downMargin;
            }

            var yVector = rect.YVector * yComponentsOfVector;
            var xVector = rect.Vector * xComponentsOfVector;
            var crossPoint = rect.Center + xVector + yVector;
            item.Point = crossPoint;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Chooses the box face that a point and direction connect to, in up to three passes: faces
        /// containing the point, then (only with create) an edge projection, then a ray along
        /// vector. The chosen face is returned through rect, and faces whose connectArray flag is
        /// false are skipped in every pass.
        /// </summary>
        private ChainedItem GetChainedItemBox(Point point, Point vector, Box box, ref Rectangle rect, bool create)
        {
            var pointArray = new PointArray();
            const int lastPlaneNo = 6;
            var connectArray = GetBoxConnectFlag();
            if (connectArray == null)
            {
                return null;
            }
            var planes = new List<Rectangle>();

            // In this mode the search runs at the box center's height. The found points are moved
            // back to the original Z (zDiff) afterwards.
            bool plane = Application.PlanMode && !vector.IsNearXY();
            var newPoint = point;

            if (plane)
                newPoint.Z = box.Center.Z;

            // gooseIndex ends as the last enabled face whose normal is near vector, or −1 if there
            // is none.
            int gooseIndex = -1;
            double zDiff = point.Z;

            for (int i = 0; i < lastPlaneNo; i++)
            {
                if (connectArray[i] == false)
                    continue;

                rect = box.get_Plane(i);

                if (vector.IsNear(rect.Normal))
                {
                    gooseIndex = i;
                }

                Point cross = default;
                // First pass: projecting the point along the face's own normal and landing within
                // 0.01 of it means the point lies on that face.
                if (rect.GetCrossPoint(newPoint, rect.Normal, ref cross))
                {
                    if (cross.IsNear(newPoint, 0.01d))
                    {
                        // Only one candidate is kept. A later face replaces it when its normal has
                        // a larger component along vector.
                        if (planes.Count > 0)
                        {
                            var preRectangle = planes[0];
                            if (vector.ComponentsOfVector(preRectangle.Normal) <
                                vector.ComponentsOfVector(rect.Normal))
                            {
                                pointArray[0] = cross;
                                planes[0] = rect;
                            }
                        }
                        else
                        {
                            pointArray.Add(cross);
                            planes.Add(rect);
                        }
                    }
                }
            }


            if (pointArray == null || pointArray.Count == 0)
            {
                double interpolater;
                Point projectedOnPlane;
                // Second pass projects the point onto the Top–Bottom edge line, or else onto the
                // Left–Right edge line. It is accepted only strictly inside the edge (0 < t < 1)
                // and when the offset is perpendicular to the face normal. If the Top–Bottom range
                // holds but the offset is not perpendicular, Left–Right is not tried.
                if (gooseIndex >= 0 && create)
                {
                    rect = box.get_Plane(gooseIndex);

                    // グース部に接続点が設定されてしまう現象の修正
                    // ベクトルとの距離を比べて方向を決めるようにして対応
                    interpolater = Line.GetProjectInterpolater(rect.Top, rect.Bottom, newPoint);
                    if (interpolater > 0 && interpolater < 1)
                    {
                        projectedOnPlane = Line.Lerp(rect.Top, rect.Bottom, interpolater);
                        var newVector = (newPoint - projectedOnPlane).UnitVector();
                        var checkVector = rect.Normal.IsVertical(newVector);
                        if (checkVector)
                        {
                            pointArray.Add(projectedOnPlane);
                            planes.Add(rect);
                        }
                    }
                    else
                    {
                        interpolater = Line.GetProjectInterpolater(rect.Left, rect.Right, newPoint);
                        if (interpolater > 0 && interpolater < 1)
                        {
                            projectedOnPlane = Line.Lerp(rect.Left, rect.Right, interpolater);
                            var subVector = (newPoint - projectedOnPlane).UnitVector();
                            if (rect.Normal.IsVertical(subVector))
                            {
                                pointArray.Add(projectedOnPlane);
                                planes.Add(rect);
                            }
                        }
                    }
                }
            }

            // Third pass casts a ray from the point along vector. It keeps the first hit and stops
            // at the first later hit at a different spot, giving at most two candidates.
            if (pointArray == null || pointArray.Count == 0)
            {
                Point projectedOnPlane = default;
                bool found = false;
                for (int i = 0; i < lastPlaneNo; i++)
                {
                    if (connectArray[i] == false)
                        continue;

                    rect = box.get_Plane(i);

                    if (rect.GetCrossPoint(newPoint, vector, ref projectedOnPlane))
                    {
                        if (pointArray.Count == 0)
                        {
                            pointArray.Add(projectedOnPlane);
                            planes.Add(rect);
                        }
                        else
                        {
                            var pointZeroPoint = pointArray[0];
                            if (!Calc.IsNearZero(pointZeroPoint.Distance(projectedOnPlane)))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                }

                if (found)
                {
                    pointArray.Add(projectedOnPlane);
                    planes.Add(rect);
                }
            }

            if (pointArray != null && pointArray.Count > 0)
            {

                if (plane)
                {
                    // In plan mode each point keeps its X and Y but gets back the Z it had before
                    // the search.
                    for (int i = 0; i < pointArray.Count; i++)
                    {
                        var p1 = pointArray[i];
                        var newPointOnPlane = new Point(p1.X, p1.Y, zDiff);
                        pointArray[i] = newPointOnPlane;
                    }
                }

                var item = new ChainedItem();

                if (pointArray.Count == 1)
                {
                    item.Point = pointArray[0];
                    rect = planes[0];
                }
                else
                {
                    // With two candidates, the first is taken when it lies ahead of the front-face
                    // center (box center plus Normal·Depth/2) along vector; otherwise the second
                    // is taken.
                    var centerFacePoint = box.Center + box.Normal * box.Depth * 0.5;
                    if ((pointArray[0] - centerFacePoint).ComponentsOfVector(vector) > 0)
                    {
                        item.Point = pointArray[0];
                        rect = planes[0];
                    }
                    else
                    {
                        item.Point = pointArray[1];
                        rect = planes[1];
                    }
                }

                item.ConnectEnd = false;

                item.ConnectTypeName = "";
                item.InsertTypeName = "";
                item.PipeTypeName = "";

                item.Vector = rect.Normal;

                // The vector is flipped when the face center lies behind the front center along
                // the face normal. A back face with the same normal as the box gives −Depth and is
                // flipped; the front face itself gives 0 and is not.
                var centerFacePointTwo = box.Center + box.Normal * box.Depth * 0.5;
                var centerFacePointTwoComponents = (rect.Center - centerFacePointTwo).ComponentsOfVector(rect.Normal);

                if (centerFacePointTwoComponents < 0)
                {
                    item.Vector = -rect.Normal;
                }

                item.Normal = rect.Vector;

                // Clamping to the face margins is skipped in plan mode.
                if (!plane)
                    ReviceChainedItemCube(item, rect);

                SetChainedItemLength(item);
                return item;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Same as the full overload, but with create false; the chosen face is not returned.
        /// </summary>
        private ChainedItem GetChainedItemBox(Point point, Point vector, Box box)
        {

            Rectangle rect = default;
            return GetChainedItemBox(point, vector, box, ref rect, false);
        }

        /// <summary>
        /// Uses GetConnectableBox with create false; the chosen face is discarded.
        /// </summary>
        private ChainedItem GetChainedItemBox(Point point, Point vector)
        {
            Box box = GetConnectableBox();
            Rectangle rect = default;
            return GetChainedItemBox(point, vector, box, ref rect, false);
        }


        /// <summary>
        /// Returns null when a connected box exists, and when a current viewport's view Z axis is
        /// not parallel to Normal.
        /// </summary>
        private ChainedItem GetChainedItemRectangle(Point point, Point vector)
        {
            var box = GetConnectedBox();
            if (box != null)
                return null;

            bool plane = this.CurrentViewport != null && !(Point.ZVector * this.CurrentViewport.TransformReverseMatrix).IsParallel(Normal);
            if (plane)
            {
                GC.KeepAlive(this);
                return null;
            }

            var item = new ChainedItem();
            var connected = new Point(0d, 0d, 0d);
            var standard = point - vector;
            // The connection is searched from point − vector toward point. A connected direction
            // that stays empty means no connection, and null is returned.
            var connectPoint = GetConnectPoint(standard, point, false, ref connected);
            item.Point = connectPoint;

            if (connected.IsEmpty())
            {
                GC.KeepAlive(this);
                return null;
            }

            item.ConnectEnd = false;

            item.ConnectTypeName    = "";
            item.InsertTypeName     = "";
            item.PipeTypeName       = "";

            // The connected direction is moved into the part's plane, has its out-of-plane Z
            // removed, and is moved back. It is then normalized and negated, so the item vector
            // lies in the part's plane, pointing opposite the connection.
            var toPlane = Matrix.ToPlane(Normal, Vector);
            connected *= toPlane;
            connected.Z = 0d;

            var fromPlane = Matrix.FromPlane(Normal, Vector);
            connected *= fromPlane;

            connected = connected.UnitVector();
            item.Vector = -connected;
            item.Normal = Normal;

            SetChainedItemLength(item);
            return item;
        }
    }
}
