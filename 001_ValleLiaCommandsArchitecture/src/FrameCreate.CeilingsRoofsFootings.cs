/*
 * Builds ceiling, roof and footing entities from the points the user has picked in selectPoint
 * plus a moving point, and trims a new wall against the last wall listed in keepIDs. Every Create
 * method reuses the entity already held in its field (entityCeiling, entityRoof or entityFooting)
 * or makes one through CreateEntity, then calls SetEntityCommon and copies style values from
 * panelStyle. It then sets BasePoint and either the outline or the dimensions, and ends by passing
 * a point and the entity to CreateRouteInfomationText. The variants differ in how they read the
 * picks: two opposite corners, one point with a fixed panel size and alignment, a side plus an
 * extent across it, or a polygon of all picks. Because the fields survive between calls, calling a
 * method again updates the same entity rather than adding another.
 */
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// 図形の作成パネル
    /// </summary>
    public partial class FrameCreate : Command
    {
        /// <summary>
        /// Places a ceiling of the panel's fixed Width and Height at the moving point alone; the
        /// panel's Alignment decides which corner or side of that rectangle lands on the point.
        /// Only movePoint is read here, not selectPoint.
        /// </summary>
        private void CreateCeiling2(SelectedPoint movePoint)
        {
            // The entity is created only on the first call; later calls overwrite the values of
            // the same ceiling.
            if (this.entityCeiling == null)
            {
                this.entityCeiling = (ACeiling)CreateEntity(typeof(ACeiling));
            }
            SetEntityCommon();

            this.entityCeiling.Vector = movePoint.Vector;
            this.entityCeiling.Normal = movePoint.Normal;
            this.entityCeiling.NormalOfUpper = movePoint.Normal;
            this.entityCeiling.Thickness = this.panelStyle.Thickness;

            // BasePoint starts at the picked point, and the switch below moves it to the
            // rectangle's center. The offsets read the entity's own Width, Height and YVector as
            // they stand at this moment, before SetPoints below gives it the new outline. Any
            // Alignment value without a case leaves BasePoint on the picked point, so that point
            // becomes the center.
            this.entityCeiling.BasePoint = movePoint.Point;
            {
                switch (this.panelStyle.Alignment)
                {
                    // Shifts half the width along Vector and half the height along YVector, so the
                    // picked point becomes the lower-left corner. With Vector = +X, YVector = +Y,
                    // Width 4, Height 2 and a pick at (0,0): vy = (0,1), va = (2,1), BasePoint =
                    // (2,1).
                    case Alignment.LeftBottom:
                        {
                            Point vy = this.entityCeiling.YVector * this.entityCeiling.Height * 0.5;
                            Point va = this.entityCeiling.Vector * this.entityCeiling.Width * 0.5 + vy;
                            Point vb = this.entityCeiling.BasePoint + va;

                            this.entityCeiling.BasePoint = vb;
                        }
                        break;
                    // Half the width along Vector but half the height against YVector, so the pick
                    // becomes the corner on the negative-Vector, positive-YVector side; the same
                    // example gives BasePoint (2,-1).
                    case Alignment.LeftTop:
                        {
                            Point vy = this.entityCeiling.YVector * this.entityCeiling.Height * 0.5;
                            Point va = this.entityCeiling.Vector * this.entityCeiling.Width * 0.5 - vy;
                            Point vb = this.entityCeiling.BasePoint + va;

                            this.entityCeiling.BasePoint = vb;
                        }
                        break;
                    // Against Vector and along YVector: the pick is the corner on the
                    // positive-Vector, negative-YVector side, and the same example values give
                    // BasePoint (-2,1).
                    case Alignment.RightBottom:
                        {
                            Point vy = this.entityCeiling.YVector * this.entityCeiling.Height * 0.5;
                            Point va = -this.entityCeiling.Vector * this.entityCeiling.Width * 0.5 + vy;
                            Point vb = this.entityCeiling.BasePoint + va;

                            this.entityCeiling.BasePoint = vb;
                        }
                        break;
                    // Against both axes: with the same example the center goes to (-2,-1), so the
                    // pick is the corner on the positive side of both axes.
                    case Alignment.RightTop:
                        {
                            Point vy = this.entityCeiling.YVector * this.entityCeiling.Height * 0.5;
                            Point va = -this.entityCeiling.Vector * this.entityCeiling.Width * 0.5 - vy;
                            Point vb = this.entityCeiling.BasePoint + va;

                            this.entityCeiling.BasePoint = vb;
                        }
                        break;
                    // Only the YVector offset applies, so the pick is the middle of the
                    // negative-YVector side; with Height 2 the center moves 1 along YVector.
                    case Alignment.Bottom:
                        {
                            Point vb = this.entityCeiling.YVector * this.entityCeiling.Height * 0.5;
                            Point va = this.entityCeiling.BasePoint + vb;

                            this.entityCeiling.BasePoint = va;
                        }
                        break;
                    // The center moves half the height against YVector, so the pick is the middle
                    // of the positive-YVector side.
                    case Alignment.Top:
                        {
                            Point vb = -this.entityCeiling.YVector * this.entityCeiling.Height * 0.5;
                            Point va = this.entityCeiling.BasePoint + vb;

                            this.entityCeiling.BasePoint = va;
                        }
                        break;
                    // The center moves half the width along Vector, so the pick is the middle of
                    // the negative-Vector side.
                    case Alignment.Left:
                        {
                            Point va = this.entityCeiling.Vector * this.entityCeiling.Width * 0.5;
                            Point vb = this.entityCeiling.BasePoint + va;

                            this.entityCeiling.BasePoint = vb;
                        }
                        break;
                    // The center moves half the width against Vector, so the pick is the middle of
                    // the positive-Vector side.
                    case Alignment.Right:
                        {
                            Point vb = -this.entityCeiling.Vector * this.entityCeiling.Width * 0.5;
                            Point va = this.entityCeiling.BasePoint + vb;

                            this.entityCeiling.BasePoint = va;
                        }
                        break;
                }
            }
            this.entityCeiling.IntervalFromBottom = this.panelStyle.IntervalFromBottom;
            this.entityCeiling.BaseFloorName = this.panelStyle.SelectedFloorName;

            // The outline rectangle is built around the adjusted BasePoint with panelStyle's Width
            // and Height; its four corners, read by get_Edge with indexes 0 to 3 in that order,
            // become the ceiling's points.
            Rectangle rangeRect = new Rectangle()
            {
                Center = this.entityCeiling.BasePoint,
                Vector = this.entityCeiling.Vector,
                Normal = this.entityCeiling.Normal,
                Width = this.panelStyle.Width,
                Height = this.panelStyle.Height,
            };

            var points = new PointArray();
            for (int i = 0; i < 4; ++i)
            {
                Point p = rangeRect.get_Edge(i);
                points.Add(p);
            }

            this.entityCeiling.SetPoints(points);

            CreateRouteInfomationText(movePoint, this.entityCeiling);
        }

        /// <summary>
        /// Builds a ceiling from three picks and the moving point. Picks 0 and 1 fix one side,
        /// whose length becomes the rectangle Height. Pick 2 and the moving point fix how far the
        /// ceiling reaches across that side, which becomes the Width. selectPoint must hold at
        /// least three entries.
        /// </summary>
        private void CreateCeiling3(SelectedPoint movePoint)
        {
            SelectedPoint SelectedPoint0 = this.selectPoint[0];
            SelectedPoint SelectedPoint1 = this.selectPoint[1];
            SelectedPoint selCC2 = this.selectPoint[2];

            // vV is the unit direction from pick 1 to pick 0, and v1 = vV × Normal is
            // perpendicular to it. For pick 0 = (0,0,0), pick 1 = (0,5,0) and Normal (0,0,1): v0 =
            // (0,-5,0), vV = (0,-1,0), v1 = (-1,0,0). v1, not vV, becomes the ceiling's Vector, so
            // Width runs across the picked side.
            Point v0 = SelectedPoint0.Point - SelectedPoint1.Point;
            Point vV = v0.UnitVector();
            Point vN = movePoint.Normal;
            Point v1 = Point.Cross(vV, vN);

            if (this.entityCeiling == null)
            {
                this.entityCeiling = (ACeiling)CreateEntity(typeof(ACeiling));
            }
            SetEntityCommon();

            //---値のセット
            this.entityCeiling.Vector = v1;
            this.entityCeiling.Normal = vN;
            this.entityCeiling.NormalOfUpper = vN;
            this.entityCeiling.Thickness = this.panelStyle.Thickness;

            // srcL starts at the midpoint of picks 0 and 1 and runs one unit along v1. Pick 2 and
            // the moving point are projected onto it, so only their position across the side
            // counts. Continuing the example with the midpoint at (0,2.5,0): if the projections
            // are (3,2.5,0) and (-1,2.5,0), BasePoint is (1,2.5,0), Width is 4 and Height is 5.
            Line srcL = new Line()
            {
                S = (SelectedPoint0.Point + SelectedPoint1.Point) / 2.0,
                E = ((SelectedPoint0.Point + SelectedPoint1.Point) / 2.0) + (v1 * 1.0),
            };
            Point pt1_1 = srcL.Project(selCC2.Point);
            Point pt2_1 = srcL.Project(movePoint.Point);
            this.entityCeiling.BasePoint = (pt1_1 + pt2_1) / 2.0;

            this.entityCeiling.IntervalFromBottom = this.panelStyle.IntervalFromBottom;
            this.entityCeiling.BaseFloorName = this.panelStyle.SelectedFloorName;

            // Here both Width and Height come from the picks rather than from panelStyle: Height
            // is the side's length and Width is the gap between the two projections.
            Rectangle rangeRect = new Rectangle()
            {
                Center = this.entityCeiling.BasePoint,
                Vector = this.entityCeiling.Vector,
                Normal = this.entityCeiling.Normal,
                Width = pt1_1.Distance(pt2_1),
                Height = SelectedPoint0.Point.Distance(SelectedPoint1.Point),
            };

            var points = new PointArray();
            for (int i = 0; i < 4; ++i)
            {
                Point p = rangeRect.get_Edge(i);
                points.Add(p);
            }

            this.entityCeiling.SetPoints(points);

            CreateRouteInfomationText(movePoint, this.entityCeiling);
        }

        /// <summary>
        /// Builds a polygonal ceiling whose outline is every pick in order plus, when present, the
        /// moving point. Orientation comes from pick 0's Vector and Normal, so selectPoint must
        /// hold at least one entry.
        /// </summary>
        private void CreateCeiling4(SelectedPoint movePoint)
        {

            SelectedPoint SelectedPoint0 = this.selectPoint[0];

            Point vN = SelectedPoint0.Normal;
            Point vV = SelectedPoint0.Vector;

            var points = new PointArray();
            {
                for (int i = 0; i < this.selectPoint.Count; ++i)
                {
                    Point p = this.selectPoint[i].Point;
                    points.Add(p);
                }
            }
            // With a null movePoint, only the picks form the outline.
            if (movePoint != null)
            {
                points.Add(movePoint.Point);
            }

            // The Polyface is a temporary used only to get the range of the points; only the
            // Center of that range is kept, as BasePoint.
            Polyface polyface = new Polyface()
            {
                Point = points.CenterPoint,
                Vector = vV,
                Normal = vN,
            };
            polyface.SetPoints(points);

            Rectangle range = polyface.GetRange();
            if (this.entityCeiling == null)
            {
                this.entityCeiling = (ACeiling)CreateEntity(typeof(ACeiling));
            }
            SetEntityCommon();

            //---値のセット
            this.entityCeiling.Vector = vV;
            this.entityCeiling.Normal = vN;
            this.entityCeiling.NormalOfUpper = vN;

            this.entityCeiling.Thickness = this.panelStyle.Thickness;

            this.entityCeiling.BasePoint = range.Center;

            this.entityCeiling.IntervalFromBottom = this.panelStyle.IntervalFromBottom;
            this.entityCeiling.BaseFloorName = this.panelStyle.SelectedFloorName;

            // The ceiling gets the raw point list, not the corners of the range rectangle.
            this.entityCeiling.SetPoints(points);

            // Pick 0 is passed instead of movePoint, which may be null in this method.
            CreateRouteInfomationText(SelectedPoint0, this.entityCeiling);
        }

        /// <summary>
        /// Builds a roof with pick 0 and the moving point as opposite corners of a rectangle
        /// oriented by the moving point's Vector and Normal.
        /// </summary>
        private void CreateRoof1(SelectedPoint movePoint)
        {
            SelectedPoint selPt0 = this.selectPoint[0];
            Point vV = movePoint.Vector;
            Point vN = movePoint.Normal;

            if (this.entityRoof == null)
            {
                this.entityRoof = (ARoof)CreateEntity(typeof(ARoof));
            }

            // Both corners are mapped with matZ, so their X and Y differences become the
            // rectangle's Width and Height. For mapped corners (1,1) and (5,4), Width is 4 and
            // Height is 3; Math.Abs gives the same result whichever corner was picked first.
            Matrix matZ = Matrix.ToPlane(vN, vV);

            Point selPo0Tr = selPt0.Point * matZ;
            Point movPo0Tr = movePoint.Point * matZ;
            selPo0Tr.Z = movPo0Tr.Z;

            SetEntityCommon();

            //---値のセット
            this.entityRoof.Vector = vV;
            this.entityRoof.Normal = vN;
            this.entityRoof.NormalOfUpper = vN;
            this.entityRoof.Thickness = this.panelStyle.Thickness;

            // The center is the midpoint of the two corners in their original coordinates, not the
            // mapped ones.
            this.entityRoof.BasePoint = (selPt0.Point + movePoint.Point) * 0.5;

            this.entityRoof.IntervalFromBottom = this.panelStyle.IntervalFromBottom;
            this.entityRoof.BaseFloorName = this.panelStyle.SelectedFloorName;

            //--- 矩形を描いて、それをRoofに割り当て
            Rectangle rangeRect = new Rectangle()
            {
                Center = this.entityRoof.BasePoint,
                Vector = this.entityRoof.Vector,
                Normal = this.entityRoof.Normal,
                Width = System.Math.Abs(selPo0Tr.X - movPo0Tr.X),
                Height = System.Math.Abs(selPo0Tr.Y - movPo0Tr.Y),
            };

            var points = new PointArray();
            for (int i = 0; i < 4; ++i)
            {
                Point p = rangeRect.get_Edge(i);
                points.Add(p);
            }

            this.entityRoof.SetPoints(points);

            CreateRouteInfomationText(movePoint, this.entityRoof);
        }

        /// <summary>
        /// Same fixed-size placement as CreateCeiling2, applied to the roof: BasePoint starts at
        /// the moving point and is shifted by half of the roof's Width and Height along Vector and
        /// YVector.
        /// </summary>
        private void CreateRoof2(SelectedPoint movePoint)
        {
            if (this.entityRoof == null)
            {
                this.entityRoof = (ARoof)CreateEntity(typeof(ARoof));
            }
            SetEntityCommon();

            //---値のセット
            this.entityRoof.Vector = movePoint.Vector;
            this.entityRoof.Normal = movePoint.Normal;
            this.entityRoof.NormalOfUpper = movePoint.Normal;
            this.entityRoof.Thickness = this.panelStyle.Thickness;
            this.entityRoof.BasePoint = movePoint.Point;

            {
                // The cases follow the same table as in CreateCeiling2, so the LeftBottom example
                // there (pick (0,0), Width 4, Height 2, BasePoint (2,1)) holds here too. An
                // Alignment with no case leaves the pick as the center.
                switch (this.panelStyle.Alignment)
                {
                    case Alignment.LeftBottom:
                        {
                            Point vy = this.entityRoof.YVector * this.entityRoof.Height * 0.5;
                            Point va = this.entityRoof.Vector * this.entityRoof.Width * 0.5 + vy;
                            Point vb = this.entityRoof.BasePoint + va;

                            this.entityRoof.BasePoint = vb;
                        }
                        break;
                    case Alignment.LeftTop:
                        {
                            Point vy = this.entityRoof.YVector * this.entityRoof.Height * 0.5;
                            Point va = this.entityRoof.Vector * this.entityRoof.Width * 0.5 - vy;
                            Point vb = this.entityRoof.BasePoint + va;

                            this.entityRoof.BasePoint = vb;
                        }
                        break;
                    case Alignment.RightBottom:
                        {
                            Point vy = this.entityRoof.YVector * this.entityRoof.Height * 0.5;
                            Point va = -this.entityRoof.Vector * this.entityRoof.Width * 0.5 + vy;
                            Point vb = this.entityRoof.BasePoint + va;

                            this.entityRoof.BasePoint = vb;
                        }
                        break;
                    case Alignment.RightTop:
                        {
                            Point vy = this.entityRoof.YVector * this.entityRoof.Height * 0.5;
                            Point va = -this.entityRoof.Vector * this.entityRoof.Width * 0.5 - vy;
                            Point vb = this.entityRoof.BasePoint + va;

                            this.entityRoof.BasePoint = vb;
                        }
                        break;
                    case Alignment.Bottom:
                        {
                            Point vb = this.entityRoof.YVector * this.entityRoof.Height * 0.5;
                            Point va = this.entityRoof.BasePoint + vb;

                            this.entityRoof.BasePoint = va;
                        }
                        break;
                    case Alignment.Top:
                        {
                            Point vb = -this.entityRoof.YVector * this.entityRoof.Height * 0.5;
                            Point va = this.entityRoof.BasePoint + vb;

                            this.entityRoof.BasePoint = va;
                        }
                        break;
                    case Alignment.Left:
                        {
                            Point va = this.entityRoof.Vector * this.entityRoof.Width * 0.5;
                            Point vb = this.entityRoof.BasePoint + va;

                            this.entityRoof.BasePoint = vb;
                        }
                        break;
                    case Alignment.Right:
                        {
                            Point vb = -this.entityRoof.Vector * this.entityRoof.Width * 0.5;
                            Point va = this.entityRoof.BasePoint + vb;

                            this.entityRoof.BasePoint = va;
                        }
                        break;
                }
            }

            this.entityRoof.IntervalFromBottom = this.panelStyle.IntervalFromBottom;
            this.entityRoof.BaseFloorName = this.panelStyle.SelectedFloorName;

            // The outline takes panelStyle's Width and Height, while the alignment offsets above
            // read the roof's own Width and Height before SetPoints runs.
            Rectangle rangeRect = new Rectangle()
            {
                Center = this.entityRoof.BasePoint,
                Vector = this.entityRoof.Vector,
                Normal = this.entityRoof.Normal,
                Width = this.panelStyle.Width,
                Height = this.panelStyle.Height,
            };

            var points = new PointArray();
            for (int i = 0; i < 4; ++i)
            {
                Point p = rangeRect.get_Edge(i);
                points.Add(p);
            }

            this.entityRoof.SetPoints(points);

            CreateRouteInfomationText(movePoint, this.entityRoof);
        }

        /// <summary>
        /// Side-plus-extent roof, built the same way as CreateCeiling3: picks 0 and 1 give the side
        /// and the Height, and pick 2 with the moving point give the Width across it. At least
        /// three picks are needed.
        /// </summary>
        private void CreateRoof3(SelectedPoint movePoint)
        {
            SelectedPoint SelectedPoint0 = this.selectPoint[0];
            SelectedPoint SelectedPoint1 = this.selectPoint[1];
            SelectedPoint selCC2 = this.selectPoint[2];

            Point v0 = SelectedPoint0.Point - SelectedPoint1.Point;
            Point vV = v0.UnitVector();
            Point vN = movePoint.Normal;
            // Cross(vV, vN) uses the same operand order as CreateCeiling3, so for the same picks
            // the roof's Vector points the same way as a ceiling's.
            Point v1 = Point.Cross(vV, vN);

            if (this.entityRoof == null)
            {
                this.entityRoof = (ARoof)CreateEntity(typeof(ARoof));
            }
            SetEntityCommon();

            //---値のセット
            this.entityRoof.Vector = v1;
            this.entityRoof.Normal = vN;
            this.entityRoof.NormalOfUpper = vN;
            this.entityRoof.Thickness = this.panelStyle.Thickness;

            Line srcL = new Line()
            {
                S = (SelectedPoint0.Point + SelectedPoint1.Point) / 2.0,
                E = ((SelectedPoint0.Point + SelectedPoint1.Point) / 2.0) + (v1 * 1.0),
            };
            // Projecting onto the line through the side's midpoint along v1 drops any offset along
            // the side, so Width is measured straight across it.
            Point pt1_1 = srcL.Project(selCC2.Point);
            Point pt2_1 = srcL.Project(movePoint.Point);
            this.entityRoof.BasePoint = (pt1_1 + pt2_1) / 2.0;

            this.entityRoof.IntervalFromBottom = this.panelStyle.IntervalFromBottom;
            this.entityRoof.BaseFloorName = this.panelStyle.SelectedFloorName;

            Rectangle rangeRect = new Rectangle()
            {
                Center = this.entityRoof.BasePoint,
                Vector = this.entityRoof.Vector,
                Normal = this.entityRoof.Normal,
                Width = pt1_1.Distance(pt2_1),
                Height = SelectedPoint0.Point.Distance(SelectedPoint1.Point),
            };

            var points = new PointArray();
            for (int i = 0; i < 4; ++i)
            {
                Point p = rangeRect.get_Edge(i);
                points.Add(p);
            }

            this.entityRoof.SetPoints(points);

            CreateRouteInfomationText(movePoint, this.entityRoof);
        }

        /// <summary>
        /// Polygon roof like CreateCeiling4: it uses all picks plus the moving point when that is
        /// non-null, is oriented by pick 0, and is centered on the range of the points.
        /// </summary>
        private void CreateRoof4(SelectedPoint movePoint)
        {
            SelectedPoint SelectedPoint0 = this.selectPoint[0];

            Point vN = SelectedPoint0.Normal;
            Point vV = SelectedPoint0.Vector;

            var points = new PointArray();
            {
                for (int i = 0; i < this.selectPoint.Count; ++i)
                {
                    Point p = this.selectPoint[i].Point;
                    points.Add(p);
                }
            }
            if (movePoint != null)
            {
                points.Add(movePoint.Point);
            }

            Polyface polyface = new Polyface()
            {
                Point = points.CenterPoint,
                Vector = vV,
                Normal = vN,
            };
            polyface.SetPoints(points);

            // Only range.Center is used below; the roof's outline is the raw point list.
            Rectangle range = polyface.GetRange();
            if (this.entityRoof == null)
            {
                this.entityRoof = (ARoof)CreateEntity(typeof(ARoof));
            }
            SetEntityCommon();

            //---値のセット
            this.entityRoof.Vector = vV;
            this.entityRoof.Normal = vN;
            this.entityRoof.NormalOfUpper = vN;

            this.entityRoof.Thickness = this.panelStyle.Thickness;

            this.entityRoof.BasePoint = range.Center;

            this.entityRoof.IntervalFromBottom = this.panelStyle.IntervalFromBottom;
            this.entityRoof.BaseFloorName = this.panelStyle.SelectedFloorName;

            this.entityRoof.SetPoints(points);

            // Pick 0 is used because movePoint may be null here.
            CreateRouteInfomationText(SelectedPoint0, this.entityRoof);
        }

        /// <summary>
        /// Footing sized by two opposite corners, pick 0 and the moving point, like CreateRoof1.
        /// Unlike the ceiling and roof methods it sets no outline points, only BasePoint, Vector,
        /// Normal and dimensions.
        /// </summary>
        private void CreateFooting1(SelectedPoint movePoint)
        {
            SelectedPoint selPt0 = this.selectPoint[0];

            Point vV = movePoint.Vector;
            Point vN = movePoint.Normal;

            if (this.entityFooting == null)
            {
                this.entityFooting = (AFooting)CreateEntity(typeof(AFooting));
            }
            SetEntityCommon();

            this.entityFooting.Vector = vV;
            this.entityFooting.Normal = vN;

            // In matZ's coordinates the Y difference of the two corners becomes Height1 and the X
            // difference becomes Width1; Depth1 and the whole second set of dimensions come from
            // the panel.
            Matrix matZ = Matrix.ToPlane(vN, vV);

            Point selPo0Tr = selPt0.Point * matZ;
            Point movPo0Tr = movePoint.Point * matZ;
            selPo0Tr.Z = movPo0Tr.Z;

            this.entityFooting.Height1 = System.Math.Abs(selPo0Tr.Y - movPo0Tr.Y);
            this.entityFooting.Width1 = System.Math.Abs(selPo0Tr.X - movPo0Tr.X);
            this.entityFooting.Depth1 = this.panelStyle.Depth1;

            this.entityFooting.Height2 = this.panelStyle.Height2;
            this.entityFooting.Width2 = this.panelStyle.Width2;
            this.entityFooting.Depth2 = this.panelStyle.Depth2;

            this.entityFooting.BasePoint = (selPt0.Point + movePoint.Point) * 0.5;

            this.entityFooting.IntervalFromTop = this.panelStyle.IntervalFromTop;
            this.entityFooting.BaseFloorName = this.panelStyle.SelectedFloorName;

            this.entityFooting.WebThickness = this.panelStyle.WebThickness;
            this.entityFooting.FlangeThickness = this.panelStyle.FlangeThickness;
            this.entityFooting.HaveBrokenLine = this.panelStyle.HaveBrokenLine;

            // IsRotate90 swaps Width and Height in both dimension pairs and turns Vector 90 about
            // Normal. Each length therefore stays with the direction it was measured along: with
            // Width1 4 along +X and Height1 3, the result is Width1 3 along the turned axis and
            // Height1 4. The turned vector is assigned back through the Vector property.
            if (panelStyle.IsRotate90)
            {
                double ch1 = this.entityFooting.Height1;
                double cw1 = this.entityFooting.Width1;
                double ch2 = this.entityFooting.Height2;
                double cw2 = this.entityFooting.Width2;
                this.entityFooting.Width1 = ch1;
                this.entityFooting.Height1 = cw1;
                this.entityFooting.Width2 = ch2;
                this.entityFooting.Height2 = cw2;

                Point cv = this.entityFooting.Vector;
                Point cn = this.entityFooting.Normal;
                cv.RotateV(cn, 90);
                this.entityFooting.Vector = cv;
            }

            CreateRouteInfomationText(movePoint, this.entityFooting);
        }

        /// <summary>
        /// Fixed-size footing at the moving point, with Width1 and Height1 taken from the panel and
        /// placed by the same alignment table as CreateCeiling2.
        /// </summary>
        private void CreateFooting2(SelectedPoint movePoint)
        {
            if (this.entityFooting == null)
            {
                this.entityFooting = (AFooting)CreateEntity(typeof(AFooting));
            }
            SetEntityCommon();

            this.entityFooting.Vector = movePoint.Vector;
            this.entityFooting.Normal = movePoint.Normal;

            // Height1 and Width1 must be set before the switch, because the alignment offsets read
            // them from the entity. The second pair does not affect placement.
            this.entityFooting.Height1 = this.panelStyle.Height1;
            this.entityFooting.Width1 = this.panelStyle.Width1;
            this.entityFooting.Depth1 = this.panelStyle.Depth1;

            this.entityFooting.Height2 = this.panelStyle.Height2;
            this.entityFooting.Width2 = this.panelStyle.Width2;
            this.entityFooting.Depth2 = this.panelStyle.Depth2;

            this.entityFooting.BasePoint = movePoint.Point;
            {
                // The offsets use only Height1 and Width1. With Width1 4, Height1 2, Vector +X,
                // YVector +Y and LeftBottom, a pick at (0,0) puts BasePoint at (2,1).
                switch (this.panelStyle.Alignment)
                {
                    case Alignment.LeftBottom:
                        {
                            Point vy = this.entityFooting.YVector * this.entityFooting.Height1 * 0.5;
                            Point va = this.entityFooting.Vector * this.entityFooting.Width1 * 0.5 + vy;
                            Point vb = this.entityFooting.BasePoint + va;

                            this.entityFooting.BasePoint = vb;
                        }
                        break;
                    case Alignment.LeftTop:
                        {
                            Point vy = this.entityFooting.YVector * this.entityFooting.Height1 * 0.5;
                            Point va = this.entityFooting.Vector * this.entityFooting.Width1 * 0.5 - vy;
                            Point vb = this.entityFooting.BasePoint + va;

                            this.entityFooting.BasePoint = vb;
                        }
                        break;
                    case Alignment.RightBottom:
                        {
                            Point vy = this.entityFooting.YVector * this.entityFooting.Height1 * 0.5;
                            Point va = -this.entityFooting.Vector * this.entityFooting.Width1 * 0.5 + vy;
                            Point vb = this.entityFooting.BasePoint + va;

                            this.entityFooting.BasePoint = vb;
                        }
                        break;
                    case Alignment.RightTop:
                        {
                            Point vy = this.entityFooting.YVector * this.entityFooting.Height1 * 0.5;
                            Point va = -this.entityFooting.Vector * this.entityFooting.Width1 * 0.5 - vy;
                            Point vb = this.entityFooting.BasePoint + va;

                            this.entityFooting.BasePoint = vb;
                        }
                        break;
                    case Alignment.Bottom:
                        {
                            Point vb = this.entityFooting.YVector * this.entityFooting.Height1 * 0.5;
                            Point va = this.entityFooting.BasePoint + vb;

                            this.entityFooting.BasePoint = va;
                        }
                        break;
                    case Alignment.Top:
                        {
                            Point vb = -this.entityFooting.YVector * this.entityFooting.Height1 * 0.5;
                            Point va = this.entityFooting.BasePoint + vb;

                            this.entityFooting.BasePoint = va;
                        }
                        break;
                    case Alignment.Left:
                        {
                            Point va = this.entityFooting.Vector * this.entityFooting.Width1 * 0.5;
                            Point vb = this.entityFooting.BasePoint + va;

                            this.entityFooting.BasePoint = vb;
                        }
                        break;
                    case Alignment.Right:
                        {
                            Point vb = -this.entityFooting.Vector * this.entityFooting.Width1 * 0.5;
                            Point va = this.entityFooting.BasePoint + vb;

                            this.entityFooting.BasePoint = va;
                        }
                        break;
                }
            }

            this.entityFooting.IntervalFromTop = this.panelStyle.IntervalFromTop;
            this.entityFooting.BaseFloorName = this.panelStyle.SelectedFloorName;

            this.entityFooting.WebThickness = this.panelStyle.WebThickness;
            this.entityFooting.FlangeThickness = this.panelStyle.FlangeThickness;
            this.entityFooting.HaveBrokenLine = this.panelStyle.HaveBrokenLine;

            // The rotation comes after alignment, so the offsets were computed with the unrotated
            // sizes. Swapping the sizes while turning Vector keeps the same lengths along the
            // original directions.
            if (panelStyle.IsRotate90)
            {
                double ch1 = this.entityFooting.Height1;
                double cw1 = this.entityFooting.Width1;
                double ch2 = this.entityFooting.Height2;
                double cw2 = this.entityFooting.Width2;
                this.entityFooting.Width1 = ch1;
                this.entityFooting.Height1 = cw1;
                this.entityFooting.Width2 = ch2;
                this.entityFooting.Height2 = cw2;

                Point cv = this.entityFooting.Vector;
                Point cn = this.entityFooting.Normal;
                cv.RotateV(cn, 90);
                this.entityFooting.Vector = cv;
            }

            CreateRouteInfomationText(movePoint, this.entityFooting);
        }

        /// <summary>
        /// Footing from a side and an extent, like CreateCeiling3, except that Vector is the side
        /// direction vV itself. Width1 is the side length, and Height1 is the gap between the
        /// projections of pick 2 and the moving point.
        /// </summary>
        private void CreateFooting3(SelectedPoint movePoint)
        {
            SelectedPoint SelectedPoint0 = this.selectPoint[0];
            SelectedPoint SelectedPoint1 = this.selectPoint[1];
            SelectedPoint selCC2 = this.selectPoint[2];

            Point v0 = SelectedPoint0.Point - SelectedPoint1.Point;
            Point vV = v0.UnitVector();
            Point vN = movePoint.Normal;
            // Cross(vN, vV) reverses the operand order used in CreateCeiling3, so v1 points the
            // opposite way: for vV (0,-1,0) and vN (0,0,1) it is (1,0,0). v1 only sets the line
            // for the projections; the entity's Vector is vV.
            Point v1 = Point.Cross(vN, vV);

            if (this.entityFooting == null)
            {
                this.entityFooting = (AFooting)CreateEntity(typeof(AFooting));
            }
            SetEntityCommon();

            this.entityFooting.Vector = vV;
            this.entityFooting.Normal = vN;

            this.entityFooting.Width1 = SelectedPoint0.Point.Distance(SelectedPoint1.Point);
            this.entityFooting.Depth1 = this.panelStyle.Depth1;

            Line srcL = new Line()
            {
                S = (SelectedPoint0.Point + SelectedPoint1.Point) / 2.0,
                E = ((SelectedPoint0.Point + SelectedPoint1.Point) / 2.0) + (v1 * 1.0),
            };
            Point pt1_1 = srcL.Project(selCC2.Point);
            Point pt2_1 = srcL.Project(movePoint.Point);
            this.entityFooting.Height1 = pt1_1.Distance(pt2_1);

            this.entityFooting.Height2 = this.panelStyle.Height2;
            this.entityFooting.Depth2 = this.panelStyle.Depth2;
            this.entityFooting.Width2 = this.panelStyle.Width2;

            this.entityFooting.BasePoint = (pt1_1 + pt2_1) / 2.0;

            this.entityFooting.IntervalFromTop = this.panelStyle.IntervalFromTop;
            this.entityFooting.BaseFloorName = this.panelStyle.SelectedFloorName;

            this.entityFooting.WebThickness = this.panelStyle.WebThickness;
            this.entityFooting.FlangeThickness = this.panelStyle.FlangeThickness;
            this.entityFooting.HaveBrokenLine = this.panelStyle.HaveBrokenLine;

            // ptN1 is perpendicular to both the moving point's Normal and its Vector. Each angle
            // measure compares vV with one direction and its opposite. If Angle returns an
            // unsigned angle a in degrees, the difference is |a - (180 - a)|: 0 when vV is
            // perpendicular to that direction and largest when parallel. For vV at 80 to
            // movePoint.Vector and 10 to ptN1, FootingAngle1 is 20 and FootingAngle2 is 160.
            Point ptN1 = Point.Cross(movePoint.Normal, movePoint.Vector);

            Point ptV1 = -movePoint.Vector;
            Point ptN2 = -ptN1;

            double FootingAngle1 = System.Math.Abs(vV.Angle(movePoint.Vector) - vV.Angle(ptV1));
            double FootingAngle2 = System.Math.Abs(vV.Angle(ptN1) - vV.Angle(ptN2));

            // When vV lies nearer ptN1's line than movePoint.Vector's line, the sizes are swapped
            // and Vector is turned 90 about Normal, the same steps as the IsRotate90 branch. With
            // the example values above, this branch runs.
            if (FootingAngle1 < FootingAngle2)
            {
                double ch1 = this.entityFooting.Height1;
                double cw1 = this.entityFooting.Width1;
                double ch2 = this.entityFooting.Height2;
                double cw2 = this.entityFooting.Width2;
                this.entityFooting.Width1 = ch1;
                this.entityFooting.Height1 = cw1;
                this.entityFooting.Width2 = ch2;
                this.entityFooting.Height2 = cw2;

                Point cv = this.entityFooting.Vector;
                Point cn = this.entityFooting.Normal;
                cv.RotateV(cn, 90);
                this.entityFooting.Vector = cv;
            }

            // The panel's IsRotate90 is applied on top of any automatic swap. When both run, the
            // sizes return to their first roles and Vector ends a half turn from vV.
            if (panelStyle.IsRotate90)
            {
                double ch1 = this.entityFooting.Height1;
                double cw1 = this.entityFooting.Width1;
                double ch2 = this.entityFooting.Height2;
                double cw2 = this.entityFooting.Width2;
                this.entityFooting.Width1 = ch1;
                this.entityFooting.Height1 = cw1;
                this.entityFooting.Width2 = ch2;
                this.entityFooting.Height2 = cw2;

                Point cv = this.entityFooting.Vector;
                Point cn = this.entityFooting.Normal;
                cv.RotateV(cn, 90);
                this.entityFooting.Vector = cv;
            }

            CreateRouteInfomationText(movePoint, this.entityFooting);
        }

        /// <summary>
        /// Trims entityWall1 and the wall whose ID is last in keepIDs so they meet at a shared
        /// corner. Wall 0 keeps its left lower end and ends at the corner; wall 1 starts at the
        /// corner and keeps its right lower end. Nothing changes when keepIDs is null or empty,
        /// when no wall is found, when GetWallTrimPoint returns false, or when either wall would
        /// run backwards.
        /// </summary>
        private void WallTrim(AWall entityWall1)
        {
            if (this.keepIDs != null && this.keepIDs.Count > 0)
            {
                {
                    //---1つ目の壁を取得
                    AWall entityWall0 = null;
                    {
                        int index = this.keepIDs.Count - 1;

                        // Only the most recent kept ID is used; earlier walls in keepIDs are not
                        // touched.
                        entityWall0 = (AWall)FindEntity(this.keepIDs[index]);
                    }
                    if (entityWall0 == null) { return; }

                    {
                        Point pt0 = entityWall0.LeftPointOfLower;
                        Point pt1 = entityWall0.RightPointOfLower;

                        Point pt2 = entityWall1.LeftPointOfLower;
                        Point pt3 = entityWall1.RightPointOfLower;

                        Point respt = default(Point);
                        // GetWallTrimPoint receives wall 0's right point before its left one, plus
                        // the thickness of each wall. On success respt holds the corner; a false
                        // return leaves both walls as they are.
                        if (!GetWallTrimPoint(pt1, pt0, entityWall0.ThicknessOfWall, pt2, pt3, entityWall1.ThicknessOfWall, ref respt))
                        {
                            return;
                        }

                        // The corner is projected in XY onto each wall's lower left-right line,
                        // giving the point where each wall should end.
                        Point retpt1 = Line.ProjectXY(pt0, pt1, respt);
                        Point retpt2 = Line.ProjectXY(pt2, pt3, respt);

                        // Trimming is skipped if the corner is near, in XY, wall 0's left end or
                        // wall 1's right end, either of which would leave a wall with no breadth.
                        if (!pt0.IsNearXY(retpt1) && !retpt2.IsNearXY(pt3))
                        {
                            Point wallvec1 = entityWall0.Vector;
                            Point wallvec2 = entityWall1.Vector;

                            // A negative component means the corner lies behind wall 0's left end
                            // along its Vector, so trimming would reverse the wall.
                            if (Point.ComponentsOfVector(retpt1 - pt0, wallvec1) < 0)
                            {
                                return;
                            }

                            // Likewise, a negative component here means the corner lies past wall
                            // 1's right end along its Vector.
                            if (Point.ComponentsOfVector(pt3 - retpt2, wallvec2) < 0)
                            {
                                return;
                            }

                            // Each wall's breadth becomes its new XY length, and its BasePoint
                            // becomes the midpoint of its kept end and the corner. For wall 0
                            // starting at (0,0) with the corner at (9,0), BreadthOfWall is 9 and
                            // BasePoint is (4.5,0).
                            entityWall0.BreadthOfWall = pt0.DistanceXY(retpt1);
                            Point centerpt1 = (pt0 + retpt1) * 0.5;
                            entityWall0.BasePoint = centerpt1;

                            // Wall 1 gets the same treatment, measured from the corner to its kept
                            // right end.
                            entityWall1.BreadthOfWall = retpt2.DistanceXY(pt3);
                            Point centerpt2 = (retpt2 + pt3) * 0.5;
                            entityWall1.BasePoint = centerpt2;
                        }
                    }
                }
            }
        }
    }
}
