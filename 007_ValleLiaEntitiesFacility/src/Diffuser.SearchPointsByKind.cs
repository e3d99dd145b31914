using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using System;
using Circle = ValleLia.Primitives.Circle;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 吹き出し口
    /// </summary>
    public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
    {
        /// <summary>
        /// ギャザリー取得支援
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool GetGallarySearchPoint(string name, ref string value)
        {
            // Stays false unless a branch below matches the name; on no match the caller's value
            // is returned unchanged.
            bool result = false;

            // Chamber width, height and length drive the whole layout below; the width also sets
            // the chamfer offset.
            double dChamberSizeW = StringConvert.ToDouble(GetPropertyValue("チャンバー幅"));
            double dChamberSizeH = StringConvert.ToDouble(GetPropertyValue("チャンバー高さ"));
            double dChamberSizeD = StringConvert.ToDouble(GetPropertyValue("チャンバー長さ"));
            // For the IsGallery2 variant, depth and height come from the plain width and height
            // properties instead, while the chamber width is still used for W.
            if (IsGallery2())
            {
                dChamberSizeD = StringConvert.ToDouble(GetPropertyValue("幅"));
                dChamberSizeH = StringConvert.ToDouble(GetPropertyValue("高さ"));
            }

            // Offset from a 15 degree slope across the chamber width, e.g. W = 100 gives
            // tan(15°)·100 ≈ 26.79.
            double dChamerSize = System.Math.Tan(Angle.ToRadian(15.0)) * dChamberSizeW;
            PointArray edgePointsFromDiffuser;
            PointArray bottomEdgePointsFromDiffuser;
            PointArray edgePointsFromFrame;

            // Its plane faces along the alignment Vector (Normal = Vector, in-plane Vector =
            // −Normal). With W = 100 and H = 200, Width = 200 − 26.79 = 173.21, and the center
            // sits 100 along Vector and (26.79 + 200)/2 ≈ 113.40 along Normal from the placement
            // point.
            Rectangle rectFromDiffuser = new Rectangle()
            {
                Height = dChamberSizeD,
                Width = dChamberSizeH - dChamerSize,
                Center = base.PartsAlignmentInfo.Point + (base.PartsAlignmentInfo.Vector * dChamberSizeW) + (base.PartsAlignmentInfo.Normal * ((dChamerSize + dChamberSizeH) * 0.5f)),
                Normal = base.PartsAlignmentInfo.Vector,
                Vector = -base.PartsAlignmentInfo.Normal
            };

            // Frame offsets: FW and FH are added on both sides of the chamber, and FD is the frame
            // thickness.
            double dGarriaOffsetWidth = StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)"));
            double dGarriaOffsetHeight = StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)"));
            double dGarriaOffsetDepth = StringConvert.ToDouble(GetPropertyValue("FD(外枠の厚み)"));
            // Frame rectangle in the same orientation, grown by the offset on each side, e.g. D =
            // 300, FW = 10 gives Height 320, and H = 200, FH = 20 gives Width 240; its center is
            // at half the height along Normal.
            Rectangle rectFromFrame = new Rectangle()
            {
                Height = dGarriaOffsetWidth * 2 + dChamberSizeD,
                Width = dGarriaOffsetHeight * 2 + dChamberSizeH,
                Center = base.PartsAlignmentInfo.Point + (base.PartsAlignmentInfo.Normal * dChamberSizeH * 0.5f),
                Normal = base.PartsAlignmentInfo.Vector,
                Vector = -base.PartsAlignmentInfo.Normal
            };
            // Starts from the frame rectangle and is then moved back by FD against the alignment
            // Vector, which is this rectangle's own normal. It gives the lower outline.
            Rectangle rectLowerFromFrame = rectFromFrame;
            rectLowerFromFrame.Center -= (base.PartsAlignmentInfo.Vector * dGarriaOffsetDepth);

            // Point half the chamber width along Vector and half the chamfer offset along Normal,
            // answered for CenterPointOfBarLower.
            Point pointPosition = base.PartsAlignmentInfo.Point + (base.PartsAlignmentInfo.Vector * dChamberSizeW * 0.5f) + (base.PartsAlignmentInfo.Normal * dChamerSize * 0.5f);

            // Corner indexes 0 to 3 are read below as right-top, left-top, left-bottom and
            // right-bottom for the face and lower names, so the names depend on GetEdgePointArray
            // keeping that order.
            edgePointsFromDiffuser = rectFromDiffuser.GetEdgePointArray();
            edgePointsFromFrame = rectFromFrame.GetEdgePointArray();
            bottomEdgePointsFromDiffuser = rectLowerFromFrame.GetEdgePointArray();
            // Interpolation parameter read from the name at index 0; only the OnLine branches use
            // it.
            double t = StringConvert.GetParameterBracketToDouble(name, 0);

            // Exact names return one corner of the frame rectangle, using the same index-to-name
            // order as the Create methods.
            if (name == "RightTopPointOfFace")
            {
                result = true;
                value = edgePointsFromFrame[0].ToString();
            }
            else if (name == "LeftTopPointOfFace")
            {
                result = true;
                value = edgePointsFromFrame[1].ToString();
            }
            else if (name == "LeftBottomPointOfFace")
            {
                result = true;
                value = edgePointsFromFrame[2].ToString();
            }
            else if (name == "RightBottomPointOfFace")
            {
                result = true;
                value = edgePointsFromFrame[3].ToString();
            }
            else if (name == "RightTopPointOfLower")
            {
                // Lower names return corners of the frame rectangle shifted back by FD, held in
                // bottomEdgePointsFromDiffuser.
                result = true;
                value = bottomEdgePointsFromDiffuser[0].ToString();
            }
            else if (name == "LeftTopPointOfLower")
            {
                result = true;
                value = bottomEdgePointsFromDiffuser[1].ToString();
            }
            else if (name == "LeftBottomPointOfLower")
            {
                result = true;
                value = bottomEdgePointsFromDiffuser[2].ToString();
            }
            else if (name == "RightBottomPointOfLower")
            {
                result = true;
                value = bottomEdgePointsFromDiffuser[3].ToString();
            }
            else if (name.StartsWith("OnLineTopOfUpper"))
            {
                // OnLine names are matched by prefix so the name can carry the parameter t after
                // it; the point is interpolated by t from p1 toward p2 along a frame edge.
                result = true;
                Point p1 = edgePointsFromFrame[0];
                Point p2 = edgePointsFromFrame[1];
                value = Line.Lerp(p1, p2, t).ToString();
            }
            else if (name.StartsWith("OnLineLeftOfUpper"))
            {
                result = true;
                Point p1 = edgePointsFromFrame[1];
                Point p2 = edgePointsFromFrame[2];
                value = Line.Lerp(p1, p2, t).ToString();
            }
            else if (name.StartsWith("OnLineBottomOfUpper"))
            {
                result = true;
                Point p1 = edgePointsFromFrame[2];
                Point p2 = edgePointsFromFrame[3];
                value = Line.Lerp(p1, p2, t).ToString();
            }
            else if (name.StartsWith("OnLineRightOfUpper"))
            {
                // The right edge runs from corner 3 back to corner 0, closing the loop of four
                // edges.
                result = true;
                Point p1 = edgePointsFromFrame[3];
                Point p2 = edgePointsFromFrame[0];
                value = Line.Lerp(p1, p2, t).ToString();
            }
            else if (name.StartsWith("OnLineTopOfLower"))
            {
                // The same four edges, taken on the lower rectangle.
                result = true;
                Point p1 = bottomEdgePointsFromDiffuser[0];
                Point p2 = bottomEdgePointsFromDiffuser[1];
                value = Line.Lerp(p1, p2, t).ToString();
            }
            else if (name.StartsWith("OnLineLeftOfLower"))
            {
                result = true;
                Point p1 = bottomEdgePointsFromDiffuser[1];
                Point p2 = bottomEdgePointsFromDiffuser[2];
                value = Line.Lerp(p1, p2, t).ToString();
            }
            else if (name.StartsWith("OnLineBottomOfLower"))
            {
                result = true;
                Point p1 = bottomEdgePointsFromDiffuser[2];
                Point p2 = bottomEdgePointsFromDiffuser[3];
                value = Line.Lerp(p1, p2, t).ToString();
            }
            else if (name.StartsWith("OnLineRightOfLower"))
            {
                result = true;
                Point p1 = bottomEdgePointsFromDiffuser[3];
                Point p2 = bottomEdgePointsFromDiffuser[0];
                value = Line.Lerp(p1, p2, t).ToString();
            }
            else if (name.StartsWith("OnLineRightTopUpperToLower"))
            {
                // These edges link each frame corner to the lower corner with the same index,
                // across the FD thickness.
                result = true;
                Point p1 = edgePointsFromFrame[0];
                Point p2 = bottomEdgePointsFromDiffuser[0];
                value = Line.Lerp(p1, p2, t).ToString();
            }
            else if (name.StartsWith("OnLineLeftTopUpperToLower"))
            {
                result = true;
                Point p1 = edgePointsFromFrame[1];
                Point p2 = bottomEdgePointsFromDiffuser[1];
                value = Line.Lerp(p1, p2, t).ToString();
            }
            else if (name.StartsWith("OnLineLeftBottomUpperToLower"))
            {
                result = true;
                Point p1 = edgePointsFromFrame[2];
                Point p2 = bottomEdgePointsFromDiffuser[2];
                value = Line.Lerp(p1, p2, t).ToString();
            }
            else if (name.StartsWith("OnLineRightBottomUpperToLower"))
            {
                result = true;
                Point p1 = edgePointsFromFrame[3];
                Point p2 = bottomEdgePointsFromDiffuser[3];
                value = Line.Lerp(p1, p2, t).ToString();
            }
            else if (IsGallery())
            {
                // Bar corners come from the chamber rectangle, and the indexes map in a different
                // order than the face names: 0 right-bottom, 1 right-top, 2 left-top, 3
                // left-bottom.
                if (name == "RightBottomPointOfBar")
                {
                    result = true;
                    value = edgePointsFromDiffuser[0].ToString();
                }
                else if (name == "RightTopPointOfBar")
                {
                    result = true;
                    value = edgePointsFromDiffuser[1].ToString();
                }
                else if (name == "LeftTopPointOfBar")
                {
                    result = true;
                    value = edgePointsFromDiffuser[2].ToString();
                }
                else if (name == "LeftBottomPointOfBar")
                {
                    result = true;
                    value = edgePointsFromDiffuser[3].ToString();
                }
                else if (name == "CenterPointOfBarUpper")
                {
                    // Center points other than the lower one are taken from planes 0, 2, 4 and 5
                    // of the connectable box; GetConnectableBox is called again for each of these
                    // names.
                    result = true;
                    value = GetConnectableBox().Plane[0].Center.ToString();
                }
                else if (name == "CenterPointOfBarLower")
                {
                    // Uses the precomputed point rather than a box plane.
                    result = true;
                    value = pointPosition.ToString();
                }
                else if (name == "CenterPointOfBarBack")
                {
                    result = true;
                    value = GetConnectableBox().Plane[2].Center.ToString();
                }
                else if (name == "CenterPointOfBarFront")
                {
                    result = true;
                    value = GetConnectableBox().Plane[4].Center.ToString();
                }
                else if (name == "CenterPointOfBarRight")
                {
                    result = true;
                    value = GetConnectableBox().Plane[5].Center.ToString();
                }
            }

            // True only when one branch above set value.
            return result;
        }

        /// <summary>
        /// アネモレジスタ取得支援
        /// </summary>
        /// <param name="points"></param>
        /// <param name="drawingSurface"></param>
        private void CreateAnemoSearchPoints(ref SearchPoints points, IDrawingSurface drawingSurface)
        {
            // Only the exact text 角型 takes the rectangular branch; any other value, including an
            // empty one, is treated as round.
            if(GetPropertyValue("種別") == "角型")
            {
                double dGarriaOffsetWidth = StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)"));
                double dGarriaOffsetHeight = StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)"));
                double dGarriaOffsetDepth = StringConvert.ToDouble(GetPropertyValue("FD(外枠の厚み)"));

                // Face rectangle at the placement point in the alignment plane, sized directly by
                // FW and FH with nothing doubled or added, unlike the register.
                Rectangle rectFromDiffuser = new Rectangle()
                {
                    Center = base.PartsAlignmentInfo.Point,
                    Normal = base.PartsAlignmentInfo.Normal,
                    Vector = base.PartsAlignmentInfo.Vector,

                    Height = dGarriaOffsetHeight,
                    Width = dGarriaOffsetWidth,
                };

                // The lower outline is the face rectangle moved back by FD against the alignment
                // Normal.
                Rectangle rectFromFrame = rectFromDiffuser;
                rectFromFrame.Center -= (base.PartsAlignmentInfo.Normal * dGarriaOffsetDepth);

                // Names are paired by index with the corners from GetEdgePointArray, so these
                // arrays must keep its corner order.
                string[] addPointNameFromDiffuserArray = new string[] 
                {
                    "RightTopPointOfFace", 
                    "LeftTopPointOfFace" ,
                    "LeftBottomPointOfFace",
                    "RightBottomPointOfFace"
                };

                string[] addPointNameFromFrameArray = new string[]
                {
                    "RightTopPointOfLower",
                    "LeftTopPointOfLower" ,
                    "LeftBottomPointOfLower",
                    "RightBottomPointOfLower"
                };

                // Face corners feed the Face names, and the shifted rectangle feeds the Lower
                // names.
                PointArray edgePointsFromFrame = rectFromFrame.GetEdgePointArray();
                PointArray edgePointsFromDiffuser = rectFromDiffuser.GetEdgePointArray();

                // Four points per rectangle, eight in all.
                for (int i = 0; i < 4; i++)
                {
                    points.AddPoint(addPointNameFromDiffuserArray[i], edgePointsFromDiffuser[i], drawingSurface);
                }
                for (int i = 0; i < 4; i++)
                {
                    points.AddPoint(addPointNameFromFrameArray[i], edgePointsFromFrame[i], drawingSurface);
                }

                // Twelve edges in all: four around the face, four around the lower outline, and
                // four linking matching corners. These are the names GetGallarySearchPoint
                // interpolates along.
                points.AddOnLine("OnLineTopOfUpper", new Line(edgePointsFromDiffuser[0], edgePointsFromDiffuser[1]), drawingSurface);
                points.AddOnLine("OnLineLeftOfUpper", new Line(edgePointsFromDiffuser[1], edgePointsFromDiffuser[2]), drawingSurface);
                points.AddOnLine("OnLineBottomOfUpper", new Line(edgePointsFromDiffuser[2], edgePointsFromDiffuser[3]), drawingSurface);
                points.AddOnLine("OnLineRightOfUpper", new Line(edgePointsFromDiffuser[3], edgePointsFromDiffuser[0]), drawingSurface);
                points.AddOnLine("OnLineTopOfLower", new Line(edgePointsFromFrame[0], edgePointsFromFrame[1]), drawingSurface);
                points.AddOnLine("OnLineLeftOfLower", new Line(edgePointsFromFrame[1], edgePointsFromFrame[2]), drawingSurface);
                points.AddOnLine("OnLineBottomOfLower", new Line(edgePointsFromFrame[2], edgePointsFromFrame[3]), drawingSurface);
                points.AddOnLine("OnLineRightOfLower", new Line(edgePointsFromFrame[3], edgePointsFromFrame[0]), drawingSurface);
                // Each linking edge joins face corner i to lower corner i, spanning the FD
                // thickness.
                points.AddOnLine("OnLineRightTopUpperToLower", new Line(edgePointsFromDiffuser[0], edgePointsFromFrame[0]), drawingSurface);
                points.AddOnLine("OnLineLeftTopUpperToLower", new Line(edgePointsFromDiffuser[1], edgePointsFromFrame[1]), drawingSurface);
                points.AddOnLine("OnLineLeftBottomUpperToLower", new Line(edgePointsFromDiffuser[2], edgePointsFromFrame[2]), drawingSurface);
                points.AddOnLine("OnLineRightBottomUpperToLower", new Line(edgePointsFromDiffuser[3], edgePointsFromFrame[3]), drawingSurface);
            }
            else
            {
                //円形
                double dGarriaOffsetDiameter = StringConvert.ToDouble(GetPropertyValue("FD(外枠の直径)"));
                // Round frame: the diameter sets the radius of both circles, and the thickness
                // sets how far the lower circle is set back.
                double dGarriaOffsetHeight = StringConvert.ToDouble(GetPropertyValue("FH(外枠の厚み)"));
                
                // The nested initializer sets members on the Shape the Circle already holds rather
                // than assigning a new one.
                Circle FromDiffuserCircle = new Circle()
                {
                    Shape =
                    {
                        Center = base.PartsAlignmentInfo.Point,
                        Normal = base.PartsAlignmentInfo.Normal,
                        Vector = base.PartsAlignmentInfo.Vector,
                    }
                };

                // Radius is half the diameter, e.g. 300 gives 150.
                FromDiffuserCircle.Shape.Radius = dGarriaOffsetDiameter * 0.5f;

                // Lower circle is set back by the thickness against the alignment Normal and has
                // the same orientation as the upper one.
                Circle FromFrameCircle = new Circle()
                {
                    Shape =
                    {
                        Center = base.PartsAlignmentInfo.Point - (base.PartsAlignmentInfo.Normal * dGarriaOffsetHeight),
                        Normal = base.PartsAlignmentInfo.Normal,
                        Vector = base.PartsAlignmentInfo.Vector,
                    }
                };

                // th repeats the radius and is the distance from each circle center to its four
                // compass points.
                double th = 0;
                FromFrameCircle.Shape.Radius = dGarriaOffsetDiameter * 0.5f;
                th = dGarriaOffsetDiameter * 0.5f;

                // Top and bottom lie along YVector and left and right along Vector, each th from
                // the center, e.g. 150 for a 300 diameter.
                points.AddPoint("TopPointOfUpperCircle", FromDiffuserCircle.Shape.Center + (base.PartsAlignmentInfo.YVector * th), drawingSurface);
                points.AddPoint("LeftPointOfUpperCircle", FromDiffuserCircle.Shape.Center - (base.PartsAlignmentInfo.Vector * th), drawingSurface);
                points.AddPoint("BottomPointOfUpperCircle", FromDiffuserCircle.Shape.Center - (base.PartsAlignmentInfo.YVector * th), drawingSurface);
                points.AddPoint("RightPointOfUpperCircle", FromDiffuserCircle.Shape.Center + (base.PartsAlignmentInfo.Vector * th), drawingSurface);
                // The whole circle is registered as a line, so positions along its circumference
                // can be picked.
                points.AddOnLine("OnLineOfUpper", FromDiffuserCircle.Shape, drawingSurface);

                // The same four points and circle, taken on the lower circle.
                points.AddPoint("TopPointOfLowerCircle", FromFrameCircle.Shape.Center + (base.PartsAlignmentInfo.YVector * th), drawingSurface);
                points.AddPoint("LeftPointOfLowerCircle", FromFrameCircle.Shape.Center - (base.PartsAlignmentInfo.Vector * th), drawingSurface);
                points.AddPoint("BottomPointOfLowerCircle", FromFrameCircle.Shape.Center - (base.PartsAlignmentInfo.YVector * th), drawingSurface);
                points.AddPoint("RightPointOfLowerCircle", FromFrameCircle.Shape.Center + (base.PartsAlignmentInfo.Vector * th), drawingSurface);
                points.AddOnLine("OnLineOfLower", FromFrameCircle.Shape, drawingSurface);
            }
        }

        /// <summary>
        /// レジスタ取得支援
        /// </summary>
        /// <param name="points"></param>
        /// <param name="drawingSurface"></param>
        private void CreateRegisterSearchPoints(ref SearchPoints points, IDrawingSurface drawingSurface)
        {
            // Horizontal and vertical sizes of the opening, which are grown by the frame offsets
            // below.
            double dSize1 = StringConvert.ToDouble(GetPropertyValue("横サイズ"));
            double dSize2 = StringConvert.ToDouble(GetPropertyValue("縦サイズ"));
            double dGarriaOffsetWidth = StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)"));
            double dGarriaOffsetHeight = StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)"));
            double dGarriaOffsetDepth = StringConvert.ToDouble(GetPropertyValue("FD(外枠の厚み)"));

            // Face rectangle at the placement point, with the offset added on both sides, e.g. FW
            // = 25 and 横サイズ = 300 give Width 350, and FH = 25 and 縦サイズ = 200 give Height 250.
            Rectangle rectFromDiffuser = new Rectangle()
            {
                Center = base.PartsAlignmentInfo.Point,
                Normal = base.PartsAlignmentInfo.Normal,
                Vector = base.PartsAlignmentInfo.Vector,

                Width = dGarriaOffsetWidth * 2 + dSize1,
                Height = dGarriaOffsetHeight * 2 + dSize2
            };

            // Lower rectangle built as a new object with the face's size and orientation, set back
            // by FD against the alignment Normal.
            Rectangle rectFromFrame = new Rectangle()
            {
                Center = rectFromDiffuser.Center - (base.PartsAlignmentInfo.Normal * dGarriaOffsetDepth),
                Normal = rectFromDiffuser.Normal,
                Vector = rectFromDiffuser.Vector,

                Width = rectFromDiffuser.Width,
                Height = rectFromDiffuser.Height
            };

            // Names pair with corner indexes in the order GetEdgePointArray returns them.
            string[] addPointNameFromDiffuserArray = new string[]
                {
                    "RightTopPointOfFace",
                    "LeftTopPointOfFace" ,
                    "LeftBottomPointOfFace",
                    "RightBottomPointOfFace"
                };

            string[] addPointNameFromFrameArray = new string[]
            {
                    "RightTopPointOfLower",
                    "LeftTopPointOfLower" ,
                    "LeftBottomPointOfLower",
                    "RightBottomPointOfLower"
            };

            // The frame rectangle supplies the Lower names and the face rectangle the Face names.
            PointArray edgePointsFromFrame = rectFromFrame.GetEdgePointArray();
            PointArray edgePointsFromDiffuser = rectFromDiffuser.GetEdgePointArray();

            // Four face corners, then four lower corners.
            for (int i = 0; i < 4; i++)
            {
                points.AddPoint(addPointNameFromDiffuserArray[i], edgePointsFromDiffuser[i], drawingSurface);
            }
            for (int i = 0; i < 4; i++)
            {
                points.AddPoint(addPointNameFromFrameArray[i], edgePointsFromFrame[i], drawingSurface);
            }

            // Same twelve edges as the rectangular anemostat: face loop, lower loop, then
            // corner-to-corner links.
            points.AddOnLine("OnLineTopOfUpper", new Line(edgePointsFromDiffuser[0], edgePointsFromDiffuser[1]), drawingSurface);
            points.AddOnLine("OnLineLeftOfUpper", new Line(edgePointsFromDiffuser[1], edgePointsFromDiffuser[2]), drawingSurface);
            points.AddOnLine("OnLineBottomOfUpper", new Line(edgePointsFromDiffuser[2], edgePointsFromDiffuser[3]), drawingSurface);
            points.AddOnLine("OnLineRightOfUpper", new Line(edgePointsFromDiffuser[3], edgePointsFromDiffuser[0]), drawingSurface);
            points.AddOnLine("OnLineTopOfLower", new Line(edgePointsFromFrame[0], edgePointsFromFrame[1]), drawingSurface);
            points.AddOnLine("OnLineLeftOfLower", new Line(edgePointsFromFrame[1], edgePointsFromFrame[2]), drawingSurface);
            points.AddOnLine("OnLineBottomOfLower", new Line(edgePointsFromFrame[2], edgePointsFromFrame[3]), drawingSurface);
            points.AddOnLine("OnLineRightOfLower", new Line(edgePointsFromFrame[3], edgePointsFromFrame[0]), drawingSurface);
            // Linking edges join face corner i to lower corner i.
            points.AddOnLine("OnLineRightTopUpperToLower", new Line(edgePointsFromDiffuser[0], edgePointsFromFrame[0]), drawingSurface);
            points.AddOnLine("OnLineLeftTopUpperToLower", new Line(edgePointsFromDiffuser[1], edgePointsFromFrame[1]), drawingSurface);
            points.AddOnLine("OnLineLeftBottomUpperToLower", new Line(edgePointsFromDiffuser[2], edgePointsFromFrame[2]), drawingSurface);
            points.AddOnLine("OnLineRightBottomUpperToLower", new Line(edgePointsFromDiffuser[3], edgePointsFromFrame[3]), drawingSurface);
        }

        /// <summary>
        /// ラインディフューザー取得支援
        /// </summary>
        /// <param name="points"></param>
        /// <param name="drawingSurface"></param>
        private void CreateLinerSearchPoints(ref SearchPoints points, IDrawingSurface drawingSurface)
        {
            // The box width property is read again below into dBoxWidth, which is the value that
            // sets the height.
            double dBoxWidth1 = StringConvert.ToDouble(GetPropertyValue("ボックスの幅"));

            // 長さ runs along the alignment Vector as the width, and 幅 is used only for the
            // IsLinear2 height.
            double dSize1 = StringConvert.ToDouble(GetPropertyValue("幅"));
            double dSize2 = StringConvert.ToDouble(GetPropertyValue("長さ"));
            double dGarriaOffsetWidth = StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)"));
            double dGarriaOffsetHeight = StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)"));
            double dGarriaOffsetDepth = StringConvert.ToDouble(GetPropertyValue("FD(外枠の厚み)"));

            double dBoxWidth = StringConvert.ToDouble(GetPropertyValue("ボックスの幅"));

            // Width adds FW on both sides of the length, e.g. FW = 20 and 長さ = 1000 give 1040.
            // Height is the box width plus 30, e.g. 150 gives 180.
            Rectangle rectFromDiffuser = new Rectangle()
            {
                Center = base.PartsAlignmentInfo.Point,
                Normal = base.PartsAlignmentInfo.Normal,
                Vector = base.PartsAlignmentInfo.Vector,

                Width = dGarriaOffsetWidth * 2 + dSize2,
                Height = dBoxWidth + 30
            };

            // For IsLinear2 the height comes from the frame and the 幅 property instead of the box,
            // e.g. FH = 20 and 幅 = 100 give 140.
            if(IsLinear2())
            {
                rectFromDiffuser.Height = dGarriaOffsetHeight * 2 + dSize1;
            }

            // Built after the IsLinear2 adjustment so it copies the final height, set back by FD
            // against the alignment Normal.
            Rectangle rectFromFrame = new Rectangle()
            {
                Center = rectFromDiffuser.Center - (base.PartsAlignmentInfo.Normal * dGarriaOffsetDepth),
                Normal = rectFromDiffuser.Normal,
                Vector = rectFromDiffuser.Vector,

                Width = rectFromDiffuser.Width,
                Height = rectFromDiffuser.Height
            };

            // Same name order as the other rectangular variants, matched to GetEdgePointArray's
            // corner order.
            string[] addPointNameFromDiffuserArray = new string[]
                {
                    "RightTopPointOfFace",
                    "LeftTopPointOfFace" ,
                    "LeftBottomPointOfFace",
                    "RightBottomPointOfFace"
                };

            string[] addPointNameFromFrameArray = new string[]
            {
                    "RightTopPointOfLower",
                    "LeftTopPointOfLower" ,
                    "LeftBottomPointOfLower",
                    "RightBottomPointOfLower"
            };

            // The frame rectangle supplies the Lower names and the face rectangle the Face names.
            PointArray edgePointsFromFrame = rectFromFrame.GetEdgePointArray();
            PointArray edgePointsFromDiffuser = rectFromDiffuser.GetEdgePointArray();

            // Four face corners, then four lower corners.
            for (int i = 0; i < 4; i++)
            {
                points.AddPoint(addPointNameFromDiffuserArray[i], edgePointsFromDiffuser[i], drawingSurface);
            }
            for (int i = 0; i < 4; i++)
            {
                points.AddPoint(addPointNameFromFrameArray[i], edgePointsFromFrame[i], drawingSurface);
            }

            // Face loop, then lower loop, each edge running from corner i to corner i+1, with the
            // last closing from corner 3 back to 0.
            points.AddOnLine("OnLineTopOfUpper", new Line(edgePointsFromDiffuser[0], edgePointsFromDiffuser[1]), drawingSurface);
            points.AddOnLine("OnLineLeftOfUpper", new Line(edgePointsFromDiffuser[1], edgePointsFromDiffuser[2]), drawingSurface);
            points.AddOnLine("OnLineBottomOfUpper", new Line(edgePointsFromDiffuser[2], edgePointsFromDiffuser[3]), drawingSurface);
            points.AddOnLine("OnLineRightOfUpper", new Line(edgePointsFromDiffuser[3], edgePointsFromDiffuser[0]), drawingSurface);
            points.AddOnLine("OnLineTopOfLower", new Line(edgePointsFromFrame[0], edgePointsFromFrame[1]), drawingSurface);
            points.AddOnLine("OnLineLeftOfLower", new Line(edgePointsFromFrame[1], edgePointsFromFrame[2]), drawingSurface);
            points.AddOnLine("OnLineBottomOfLower", new Line(edgePointsFromFrame[2], edgePointsFromFrame[3]), drawingSurface);
            points.AddOnLine("OnLineRightOfLower", new Line(edgePointsFromFrame[3], edgePointsFromFrame[0]), drawingSurface);
            // Linking edges join face corner i to lower corner i across the FD thickness.
            points.AddOnLine("OnLineRightTopUpperToLower", new Line(edgePointsFromDiffuser[0], edgePointsFromFrame[0]), drawingSurface);
            points.AddOnLine("OnLineLeftTopUpperToLower", new Line(edgePointsFromDiffuser[1], edgePointsFromFrame[1]), drawingSurface);
            points.AddOnLine("OnLineLeftBottomUpperToLower", new Line(edgePointsFromDiffuser[2], edgePointsFromFrame[2]), drawingSurface);
            points.AddOnLine("OnLineRightBottomUpperToLower", new Line(edgePointsFromDiffuser[3], edgePointsFromFrame[3]), drawingSurface);
        }
    }
}
