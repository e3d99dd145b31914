/*
 * Describes a box whose four base corners are cut back by TrimLength and turns it into line
 * drawings, hidden-line data, hatch and paint meshes, shading triangles, 2D primitives and snap
 * points. The cuts are straight chamfers, giving an eight-sided outline, or quarter-circle arcs.
 * Every shape is rebuilt on demand from ShapeOfLower, Depth, TrimLength and TrimRadiusType, and
 * the top outline is always the base outline moved by Normal times Depth. GetPoints or
 * GetPointsForRadiusType supply the outline, and CreateMesh caps it and adds the walls.
 * StraightDrawItem or ArcDrawItem send lines and arcs to an IAddDrawItem, using GetDirectionFlag
 * to choose which edges are shown.
 */
using System;
using System.Collections.Generic;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
    /// <summary>
    /// 八角柱クラス
    /// </summary>
    [Serializable]
    public class OctagonPrism : Primitive
    {
        #region properties

        /// <summary>
        /// ペン色。
        /// </summary>
        public short PenColor;

        /// <summary>
        /// ペン幅を指定します。
        /// </summary>
        public short PenWidth;

        /// <summary>
        /// ペン線種を指定します。
        /// </summary>
        public short PenPattern;

        /// <summary>
        /// ハッチングパターンを指定します。
        /// </summary>
        public short HatchStyle;

        /// <summary>
        /// ハッチングの間隔を指定します。
        /// </summary>
        public float HatchPitch;

        /// <summary>
        /// ハッチングの線幅を指定します。
        /// </summary>
        public short HatchWidth;

        /// <summary>
        /// 描画カラー。
        /// </summary>
        public uint CGColor;

        /// <summary>
        /// 底面の図形を表示しないかを取得または設定します。
        /// </summary>
        public bool HideShapeOfLower;

        /// <summary>
        /// 天面の図形を表示しないかを取得または設定します。
        /// </summary>
        public bool HideShapeOfUpper;

        /// <summary>
        /// 面取りの形状指定を取得または設定する
        /// </summary>
        public bool TrimRadiusType;

        /// <summary>
        /// 面取りする距離
        /// </summary>
        public double TrimLength;

        /// <summary>
        /// 厚みを指定します。
        /// </summary>
        public double Depth;

        /// <summary>
        /// 底面の図形
        /// </summary>
        public Math.Rectangle ShapeOfLower;

        /// <summary>
        /// 天面の図形を取得します。
        /// </summary>
        public Math.Rectangle ShapeOfUpper
        {
            get
            {
                // The top face is the base rectangle with only its center moved by Normal * Depth;
                // width, height, Vector and Normal are taken from the base unchanged. Example:
                // center (0,0,0), Normal (0,0,1) and Depth 10 give a top center of (0,0,10). A
                // negative Depth puts the top on the other side of the base. The value is computed
                // again on every access.
                Math.Rectangle returnValue = ShapeOfLower;
                returnValue.Center += ShapeOfLower.Normal * Depth;

                return returnValue;
            }
        }

        /// <summary>
        /// 底面図形の左上の点
        /// </summary>
        public Math.Point LeftTopPointOfLower0
        {
            get
            {
                // Each corner-point property starts from a corner of the base rectangle (center
                // plus or minus half Width along Vector and half Height along YVector) and steps
                // TrimLength along one of the two edges that meet there. Here the step goes down
                // the left edge. Example: center at the origin, Vector (1,0,0), YVector (0,1,0),
                // Width 100, Height 60 and TrimLength 10 give (-50,20,0), the same point GetPoints
                // stores at index 3.
                return ShapeOfLower.Center - ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) + ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) - (ShapeOfLower.YVector * TrimLength);
            }
        }

        /// <summary>
        /// 底面図形の左上の点
        /// </summary>
        public Math.Point LeftTopPointOfLower1
        {
            get
            {
                // Steps TrimLength along the top edge from the top-left corner instead; with the
                // numbers above this is (-40,30,0), GetPoints index 2. Together with
                // LeftTopPointOfLower0 it bounds the top-left cut.
                return ShapeOfLower.Center - ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) + ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) + (ShapeOfLower.Vector * TrimLength);
            }
        }

        /// <summary>
        /// 底面図形の左下の点
        /// </summary>
        public Math.Point LeftBottomPointOfLower0
        {
            get
            {
                // Left edge, TrimLength above the bottom-left corner: (-50,-20,0) with the example
                // numbers, GetPoints index 4.
                return ShapeOfLower.Center - ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) - ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) + (ShapeOfLower.YVector * TrimLength);
            }
        }

        /// <summary>
        /// 底面図形の左下の点
        /// </summary>
        public Math.Point LeftBottomPointOfLower1
        {
            get
            {
                // Bottom edge, TrimLength right of the bottom-left corner: (-40,-30,0), GetPoints
                // index 5.
                return ShapeOfLower.Center - ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) - ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) + (ShapeOfLower.Vector * TrimLength);
            }
        }

        /// <summary>
        /// 底面図形の右上の点
        /// </summary>
        public Math.Point RightTopPointOfLower0
        {
            get
            {
                // Right edge, TrimLength below the top-right corner: (50,20,0), GetPoints index 0,
                // where the outline order starts.
                return ShapeOfLower.Center + ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) + ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) - (ShapeOfLower.YVector * TrimLength);
            }
        }

        /// <summary>
        /// 底面図形の右上の点
        /// </summary>
        public Math.Point RightTopPointOfLower1
        {
            get
            {
                // Top edge, TrimLength left of the top-right corner: (40,30,0), GetPoints index 1.
                return ShapeOfLower.Center + ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) + ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) - (ShapeOfLower.Vector * TrimLength);
            }
        }

        /// <summary>
        /// 底面図形の右下の点
        /// </summary>
        public Math.Point RightBottomPointOfLower0
        {
            get
            {
                // Right edge, TrimLength above the bottom-right corner: (50,-20,0), GetPoints
                // index 7.
                return ShapeOfLower.Center + ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) - ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) + (ShapeOfLower.YVector * TrimLength);
            }
        }

        /// <summary>
        /// 底面図形の右下の点
        /// </summary>
        public Math.Point RightBottomPointOfLower1
        {
            get
            {
                // Bottom edge, TrimLength left of the bottom-right corner: (40,-30,0), GetPoints
                // index 6.
                return ShapeOfLower.Center + ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) - ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) - (ShapeOfLower.Vector * TrimLength);
            }
        }

        /// <summary>
        /// 天面図形の左上の点
        /// </summary>
        public Math.Point LeftTopPointOfUpper0
        {
            get
            {
                // The upper corner points repeat the lower formulas and add Normal * Depth, so
                // each lies straight above its lower partner; with Normal (0,0,1) and Depth 10
                // this example becomes (-50,20,10). They are written out in full rather than read
                // from ShapeOfUpper, so a change to one set of formulas has to be made in the
                // other as well.
                return ShapeOfLower.Center - ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) + ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) - ShapeOfLower.YVector * TrimLength + ShapeOfLower.Normal * Depth;
            }
        }

        /// <summary>
        /// 天面図形の左上の点
        /// </summary>
        public Math.Point LeftTopPointOfUpper1
        {
            get
            {
                // (-40,30,10) in the example, above LeftTopPointOfLower1.
                return ShapeOfLower.Center - ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) + ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) + ShapeOfLower.Vector * TrimLength + ShapeOfLower.Normal * Depth;
            }
        }

        /// <summary>
        /// 天面図形の左下の点
        /// </summary>
        public Math.Point LeftBottomPointOfUpper0
        {
            get
            {
                // (-50,-20,10) in the example, above LeftBottomPointOfLower0.
                return ShapeOfLower.Center - ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) - ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) + ShapeOfLower.YVector * TrimLength + ShapeOfLower.Normal * Depth;
            }
        }

        /// <summary>
        /// 天面図形の左下の点
        /// </summary>
        public Math.Point LeftBottomPointOfUpper1
        {
            get
            {
                // (-40,-30,10) in the example, above LeftBottomPointOfLower1.
                return ShapeOfLower.Center - ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) - ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) + ShapeOfLower.Vector * TrimLength + ShapeOfLower.Normal * Depth;
            }
        }

        /// <summary>
        /// 天面図形の右上の点
        /// </summary>
        public Math.Point RightTopPointOfUpper0
        {
            get
            {
                // (50,20,10) in the example, above RightTopPointOfLower0.
                return ShapeOfLower.Center + ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) + ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) - ShapeOfLower.YVector * TrimLength + ShapeOfLower.Normal * Depth;
            }
        }

        /// <summary>
        /// 天面図形の右上の点
        /// </summary>
        public Math.Point RightTopPointOfUpper1
        {
            get
            {
                // (40,30,10) in the example, above RightTopPointOfLower1.
                return ShapeOfLower.Center + ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) + ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) - ShapeOfLower.Vector * TrimLength + ShapeOfLower.Normal * Depth;
            }
        }

        /// <summary>
        /// 天面図形の右下の点
        /// </summary>
        public Math.Point RightBottomPointOfUpper0
        {
            get
            {
                // (50,-20,10) in the example, above RightBottomPointOfLower0.
                return ShapeOfLower.Center + ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) - ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) + ShapeOfLower.YVector * TrimLength + ShapeOfLower.Normal * Depth;
            }
        }

        /// <summary>
        /// 天面図形の右下の点
        /// </summary>
        public Math.Point RightBottomPointOfUpper1
        {
            get
            {
                // (40,-30,10) in the example, above RightBottomPointOfLower1.
                return ShapeOfLower.Center + ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) - ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) - ShapeOfLower.Vector * TrimLength + ShapeOfLower.Normal * Depth;
            }
        }

        /// <summary>
        /// 底面図形の左上の面取り円弧
        /// </summary>
        public Math.Arc LeftTopArcOfLower
        {
            get
            {
                Math.Arc returnValue = new Math.Arc();

                returnValue.Radius = TrimLength;
                returnValue.StartAngle = 90.0;
                returnValue.SweepAngle = 90.0;
                // The center is the top-left corner moved TrimLength inward along both Vector and
                // YVector, (-40,20,0) in the example. The radius-TrimLength arc around it
                // therefore reaches LeftTopPointOfLower0 and LeftTopPointOfLower1, each exactly
                // TrimLength away. The four corner arcs differ only in center and StartAngle: 90
                // here, 180 bottom-left, 0 top-right and 270 bottom-right, each sweeping 90
                // degrees. Normal and Vector come from the base, so the arc lies in its plane.
                Math.Point center = ShapeOfLower.Center - ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) + ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) + ShapeOfLower.Vector * TrimLength - (ShapeOfLower.YVector * TrimLength);
                returnValue.Center = center;
                returnValue.Normal = ShapeOfLower.Normal;
                returnValue.Vector = ShapeOfLower.Vector;

                return returnValue;
            }
        }

        /// <summary>
        /// 底面図形の左下の面取り円弧
        /// </summary>
        public Math.Arc LeftBottomArcOfLower
        {
            get
            {
                Math.Arc returnValue = new Math.Arc();

                returnValue.Radius = TrimLength;
                returnValue.StartAngle = 180.0;
                returnValue.SweepAngle = 90.0;
                // Center (-40,-20,0) in the example, reaching LeftBottomPointOfLower0 and
                // LeftBottomPointOfLower1.
                Math.Point center = ShapeOfLower.Center - ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) - ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) + (ShapeOfLower.YVector * TrimLength) + (ShapeOfLower.Vector * TrimLength);
                returnValue.Center = center;
                returnValue.Normal = ShapeOfLower.Normal;
                returnValue.Vector = ShapeOfLower.Vector;

                return returnValue;
            }
        }

        /// <summary>
        /// 底面図形の右上の面取り円弧
        /// </summary>
        public Math.Arc RightTopArcOfLower
        {
            get
            {
                Math.Arc returnValue = new Math.Arc();

                returnValue.Radius = TrimLength;
                returnValue.StartAngle = 0.0;
                returnValue.SweepAngle = 90.0;
                // Center (40,20,0) in the example, reaching RightTopPointOfLower0 and
                // RightTopPointOfLower1.
                Math.Point center = ShapeOfLower.Center + ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) + ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) - (ShapeOfLower.YVector * TrimLength) - (ShapeOfLower.Vector * TrimLength);
                returnValue.Center = center;
                returnValue.Normal = ShapeOfLower.Normal;
                returnValue.Vector = ShapeOfLower.Vector;

                return returnValue;
            }
        }

        /// <summary>
        /// 底面図形の右下の面取り円弧
        /// </summary>
        public Math.Arc RightBottomArcOfLower
        {
            get
            {
                Math.Arc returnValue = new Math.Arc();

                returnValue.Radius = TrimLength;
                returnValue.StartAngle = 270.0;
                returnValue.SweepAngle = 90.0;
                // Center (40,-20,0) in the example, reaching RightBottomPointOfLower0 and
                // RightBottomPointOfLower1.
                Math.Point center = ShapeOfLower.Center + ShapeOfLower.Vector * (ShapeOfLower.Width * 0.5) - ShapeOfLower.YVector * (ShapeOfLower.Height * 0.5) - (ShapeOfLower.Vector * TrimLength) + (ShapeOfLower.YVector * TrimLength);
                returnValue.Center = center;
                returnValue.Normal = ShapeOfLower.Normal;
                returnValue.Vector = ShapeOfLower.Vector;

                return returnValue;
            }
        }

        /// <summary>
        /// 天面図形の左上の面取り円弧
        /// </summary>
        public Math.Arc LeftTopArcOfUpper
        {
            get
            {
                Math.Arc returnValue = new Math.Arc();

                returnValue.Radius = TrimLength;
                returnValue.StartAngle = 90.0;
                returnValue.SweepAngle = 90.0;
                // The upper arcs use the same construction on ShapeOfUpper, so their centers sit
                // Normal * Depth above the lower ones. ShapeOfUpper is a computed property and is
                // evaluated again for each term of this expression.
                Math.Point center = ShapeOfUpper.Center - ShapeOfUpper.Vector * (ShapeOfUpper.Width * 0.5) + ShapeOfUpper.YVector * (ShapeOfUpper.Height * 0.5) + ShapeOfUpper.Vector * TrimLength - (ShapeOfUpper.YVector * TrimLength);
                returnValue.Center = center;
                returnValue.Normal = ShapeOfUpper.Normal;
                returnValue.Vector = ShapeOfUpper.Vector;

                return returnValue;
            }
        }

        /// <summary>
        /// 天面図形の左下の面取り円弧
        /// </summary>
        public Math.Arc LeftBottomArcOfUpper
        {
            get
            {
                Math.Arc returnValue = new Math.Arc();

                returnValue.Radius = TrimLength;
                returnValue.StartAngle = 180.0;
                returnValue.SweepAngle = 90.0;
                Math.Point center = ShapeOfUpper.Center - ShapeOfUpper.Vector * (ShapeOfUpper.Width * 0.5) - ShapeOfUpper.YVector * (ShapeOfUpper.Height * 0.5) + (ShapeOfUpper.YVector * TrimLength) + (ShapeOfUpper.Vector * TrimLength);
                returnValue.Center = center;
                returnValue.Normal = ShapeOfUpper.Normal;
                returnValue.Vector = ShapeOfUpper.Vector;

                return returnValue;
            }
        }

        /// <summary>
        /// 天面図形の右上の面取り円弧
        /// </summary>
        public Math.Arc RightTopArcOfUpper
        {
            get
            {
                Math.Arc returnValue = new Math.Arc();

                returnValue.Radius = TrimLength;
                returnValue.StartAngle = 0.0;
                returnValue.SweepAngle = 90.0;
                Math.Point center = ShapeOfUpper.Center + ShapeOfUpper.Vector * (ShapeOfUpper.Width * 0.5) + ShapeOfUpper.YVector * (ShapeOfUpper.Height * 0.5) - (ShapeOfUpper.YVector * TrimLength) - (ShapeOfUpper.Vector * TrimLength);
                returnValue.Center = center;
                returnValue.Normal = ShapeOfUpper.Normal;
                returnValue.Vector = ShapeOfUpper.Vector;

                return returnValue;
            }
        }

        /// <summary>
        /// 天面図形の右下の面取り円弧
        /// </summary>
        public Math.Arc RightBottomArcOfUpper
        {
            get
            {
                Math.Arc returnValue = new Math.Arc();

                returnValue.Radius = TrimLength;
                returnValue.StartAngle = 270.0;
                returnValue.SweepAngle = 90.0;
                Math.Point center = ShapeOfUpper.Center + ShapeOfUpper.Vector * (ShapeOfUpper.Width * 0.5) - ShapeOfUpper.YVector * (ShapeOfUpper.Height * 0.5) - (ShapeOfUpper.Vector * TrimLength) + (ShapeOfUpper.YVector * TrimLength);
                returnValue.Center = center;
                returnValue.Normal = ShapeOfUpper.Normal;
                returnValue.Vector = ShapeOfUpper.Vector;

                return returnValue;
            }
        }

        /// <summary>
        /// 2次元のプリミティブかどうかを取得します。
        /// </summary>
        public override bool Is2D
        {
            get
            {
                // Reports the primitive as three-dimensional whatever its size; a Depth of zero
                // still returns false.
                return false;
            }
        }

        #endregion properties

        #region private method

        /// <summary>
        /// ドローアイテムを追加する
        /// </summary>
        /// <param name="showItem">表示用アイテム</param>
        /// <param name="hideItem">隠れ線用アイテム</param>
        /// <param name="shapeOfLower">底面図形</param>
        /// <param name="depth">押し出す厚み</param>
        /// <param name="trimLength">面取り長さ</param>
        /// <param name="trimRadiusType">面取り形状</param>
        private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Rectangle shapeOfLower, double depth, double trimLength, bool trimRadiusType)
        {
            // Dispatches on the corner style: false takes the straight eight-sided drawing and
            // true the rounded one, passing the same sinks and sizes through.
            if (trimRadiusType == false)
            {
                StraightDrawItem(showItem, hideItem, shapeOfLower, depth, trimLength);
            }
            else
            {
                ArcDrawItem(showItem, hideItem, shapeOfLower, depth, trimLength);
            }
        }

        /// <summary>
        /// 直線型の八角柱　ドローアイテム
        /// </summary>
        /// <param name="showItem">表示用アイテム</param>
        /// <param name="hideItem">隠れ線用アイテム</param>
        /// <param name="shapeOfLower">底面図形</param>
        /// <param name="depth">押し出す厚み</param>
        /// <param name="trimLength">面取り長さ</param>
        private void StraightDrawItem(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Rectangle shapeOfLower, double depth, double trimLength)
        {

            // Builds both outlines once: the eight base points come from GetPoints, and a copy
            // moved by Normal * depth gives the top, so index i of both arrays names the two ends
            // of one vertical edge. The hidden sink receives every edge, while the visible sink
            // receives only edges whose outward side has a positive Z component. The local names
            // do not follow outline positions, so the index read into each name is what counts.
            PointArray pointsOfLower = new PointArray();
            PointArray pointsOfUpper = new PointArray();
            GetPoints(shapeOfLower, depth, trimLength, pointsOfLower);

            pointsOfUpper.Copy(pointsOfLower);

            Math.Point shapeOfLowerUpperMove = shapeOfLower.Normal * depth;

            pointsOfUpper.Move(shapeOfLowerUpperMove);
       
            // Outline index map, counter-clockwise in the Vector/YVector frame: 0 right side top
            // end, 1 top side right end, 2 top side left end, 3 left side top end, 4 left side
            // bottom end, 5 bottom side left end, 6 bottom side right end, 7 right side bottom
            // end. Pairs 1-2, 3-4, 5-6 and 7-0 are the sides, and 0-1, 2-3, 4-5 and 6-7 are the
            // cuts.
            Math.Point lowerRightBottom0 = pointsOfLower[3];
            Math.Point lowerRightTop0 = pointsOfLower[2];
            Math.Point lowerRightTop = pointsOfLower[4];
            Math.Point lowerRightBottom = pointsOfLower[5];
            Math.Point lowerTop0 = pointsOfLower[0];
            Math.Point lowerTop1 = pointsOfLower[1];
            Math.Point lowerLeftTop = pointsOfLower[7];
            Math.Point lowerLeftBottom = pointsOfLower[6];

            // The upper names read the same indices as the lower ones. For example,
            // upperLeftBottom and lowerRightBottom0 are both index 3 and together form one
            // vertical edge.
            Math.Point upperLeftBottom = pointsOfUpper[3];
            Math.Point upperLeftTop = pointsOfUpper[2];
            Math.Point upperLeftTop0 = pointsOfUpper[4];
            Math.Point upperLeftBottom0 = pointsOfUpper[5];
            Math.Point upperTop0 = pointsOfUpper[0];
            Math.Point upperTop1 = pointsOfUpper[1];
            Math.Point upperLeftTop1 = pointsOfUpper[7];
            Math.Point upperLeftBottom1 = pointsOfUpper[6];

            // The one-argument overload includes the diagonal bits 0x0040 to 0x0200 that the
            // straight cuts need.
            UInt16 directionFlag = GetDirectionFlag(shapeOfLower);

            // The hidden sink receives the full closed base outline whatever the view direction or
            // HideShapeOfLower.
            if (hideItem != null)
            {
                hideItem.AddPolyline(pointsOfLower, true);
            }

            if (HideShapeOfLower == false)
            {
                // 0x0001 means Normal.Z is at most -0.001. The base face's outward side is
                // opposite Normal when Depth is positive, so that face points toward +Z and its
                // whole closed outline is shown. Otherwise only single edges are shown, each bit
                // selecting the edge whose outward side has a positive Z component.
                if ((directionFlag & 0x0001) != 0)
                {
                    if (showItem != null)
                    {
                        showItem.AddPolyline(pointsOfLower, true);
                    }
                }
                else
                {
                    // 0x0008 (YVector.Z positive) shows the top side 1-2, 0x0010 (Vector.Z
                    // negative) the left side 3-4, 0x0004 (YVector.Z negative) the bottom side
                    // 6-5, and 0x0020 (Vector.Z positive) the right side 0-7. The diagonal bits
                    // show the cuts: 0x0040 cut 4-5, 0x0100 cut 3-2, 0x0200 cut 7-6 and 0x0080 cut
                    // 0-1.
                    if ((directionFlag & 0x0008) != 0 && showItem != null)
                    {
                        showItem.AddLine(lowerTop1, lowerRightTop0);
                    }
                    if ((directionFlag & 0x0010) != 0 && showItem != null)
                    {
                        showItem.AddLine(lowerRightBottom0, lowerRightTop);
                    }
                    if ((directionFlag & 0x0004) != 0 && showItem != null)
                    {
                        showItem.AddLine(lowerLeftBottom, lowerRightBottom);
                    }
                    if ((directionFlag & 0x0020) != 0 && showItem != null)
                    {
                        showItem.AddLine(lowerTop0, lowerLeftTop);
                    }
                    if ((directionFlag & 0x0040) != 0 && showItem != null)
                    {
                        showItem.AddLine(lowerRightTop, lowerRightBottom);
                    }
                    if ((directionFlag & 0x0100) != 0 && showItem != null)
                    {
                        showItem.AddLine(lowerRightBottom0, lowerRightTop0);
                    }
                    if ((directionFlag & 0x0200) != 0 && showItem != null)
                    {
                        showItem.AddLine(lowerLeftTop, lowerLeftBottom);
                    }
                    if ((directionFlag & 0x0080) != 0 && showItem != null)
                    {
                        showItem.AddLine(lowerTop0, lowerTop1);
                    }
                }
            }

            if (hideItem != null)
            {
                hideItem.AddPolyline(pointsOfUpper, true);
            }

            if (HideShapeOfUpper == false)
            {
                // 0x0002 (Normal.Z at least 0.001) shows the whole top outline. Otherwise the same
                // bit-to-edge table as for the base picks edges at the same indices one depth
                // higher. A Normal.Z between -0.001 and 0.001 sets neither 0x0001 nor 0x0002, so
                // both faces are then drawn edge by edge.
                if ((directionFlag & 0x0002) != 0)
                {
                    if (showItem != null)
                    {
                        showItem.AddPolyline(pointsOfUpper, true);
                    }
                }
                else
                {
                    if ((directionFlag & 0x0008) != 0 && showItem != null)
                    {
                        showItem.AddLine(upperTop1, upperLeftTop);
                    }
                    if ((directionFlag & 0x0010) != 0 && showItem != null)
                    {
                        showItem.AddLine(upperLeftBottom, upperLeftTop0);
                    }
                    if ((directionFlag & 0x0004) != 0 && showItem != null)
                    {
                        showItem.AddLine(upperLeftBottom1, upperLeftBottom0);
                    }
                    if ((directionFlag & 0x0020) != 0 && showItem != null)
                    {
                        showItem.AddLine(upperTop0, upperLeftTop1);
                    }
                    if ((directionFlag & 0x0040) != 0 && showItem != null)
                    {
                        showItem.AddLine(upperLeftTop0, upperLeftBottom0);
                    }
                    if ((directionFlag & 0x0100) != 0 && showItem != null)
                    {
                        showItem.AddLine(upperLeftBottom, upperLeftTop);
                    }
                    if ((directionFlag & 0x0200) != 0 && showItem != null)
                    {
                        showItem.AddLine(upperLeftTop1, upperLeftBottom1);
                    }
                    if ((directionFlag & 0x0080) != 0 && showItem != null)
                    {
                        showItem.AddLine(upperTop0, upperTop1);
                    }
                }
            }

            // The hidden sink receives all eight vertical edges, each joining index i of the base
            // to index i of the top, in the order 6, 7, 0, 1, 5, 4, 3, 2.
            if (hideItem != null)
            {
                hideItem.AddLine(lowerLeftBottom, upperLeftBottom1);
                hideItem.AddLine(lowerLeftTop, upperLeftTop1);
                hideItem.AddLine(lowerTop0, upperTop0);
                hideItem.AddLine(lowerTop1, upperTop1);
                hideItem.AddLine(lowerRightBottom, upperLeftBottom0);
                hideItem.AddLine(lowerRightTop, upperLeftTop0);
                hideItem.AddLine(lowerRightBottom0, upperLeftBottom);
                hideItem.AddLine(lowerRightTop0, upperLeftTop);
            }

            // A vertical edge is shown when either outline edge meeting at its vertex is shown;
            // each mask is the two bits of the side and cut at that index, so 0x0204 is vertex 6
            // (bottom side 0x0004, cut 0x0200). Example: YVector (0,0,1) with Vector and Normal
            // level gives flags 0x0188. That shows side 1-2, cuts 0-1 and 2-3 on both faces, and
            // the vertical edges at vertices 0, 1, 2 and 3.
            if ((directionFlag & 0x0204) != 0 && showItem != null)
            {
                showItem.AddLine(lowerLeftBottom, upperLeftBottom1);
            }

            // Vertex 7: right side 0x0020 or cut 0x0200. These vertical edges are added whatever
            // HideShapeOfLower and HideShapeOfUpper say.
            if ((directionFlag & 0x0220) != 0 && showItem != null)
            {
                showItem.AddLine(lowerLeftTop, upperLeftTop1);
            }

            if ((directionFlag & 0x00A0) != 0 && showItem != null)
            {
                showItem.AddLine(lowerTop0, upperTop0);
            }

            if ((directionFlag & 0x0088) != 0 && showItem != null)
            {
                showItem.AddLine(lowerTop1, upperTop1);
            }

            if ((directionFlag & 0x0044) != 0 && showItem != null)
            {
                showItem.AddLine(lowerRightBottom, upperLeftBottom0);
            }

            if ((directionFlag & 0x0050) != 0 && showItem != null)
            {
                showItem.AddLine(lowerRightTop, upperLeftTop0);
            }

            if ((directionFlag & 0x0110) != 0 && showItem != null)
            {
                showItem.AddLine(lowerRightBottom0, upperLeftBottom);
            }

            if ((directionFlag & 0x0108) != 0 && showItem != null)
            {
                showItem.AddLine(lowerRightTop0, upperLeftTop);
            }
        }

        /// <summary>
        /// 上の線を追加
        /// </summary>
        private void AddShowLine(IAddDrawItem showItem, Math.Point s, Math.Point e)
        {
            // Adds the line only when a visible sink was given.
            if (showItem != null)
            {
                showItem.AddLine(s, e);
            }
        }

        /// <summary>
        /// 面取り円弧の八角柱　ドローアイテム
        /// </summary>
        /// <param name="showItem">表示用アイテム</param>
        /// <param name="hideItem">隠れ線用アイテム</param>
        /// <param name="shapeOfLower">底面図形</param>
        /// <param name="depth">押し出す厚み</param>
        /// <param name="trimLength">面取り長さ</param>
        private void ArcDrawItem(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Rectangle shapeOfLower, double depth, double trimLength)
        {
            // The rounded drawing reuses the eight outline points as side ends and arc ends, and
            // builds four corner arcs of radius trimLength for each face. Only the axis bits of
            // GetDirectionFlag are used. Which parts of the corner arcs are shown, and where the
            // vertical lines on the curved wall go, is decided from cornerAngle instead.
            PointArray pointsOfLower = new PointArray();
            PointArray pointsOfUpper = new PointArray();
            GetPoints(shapeOfLower, depth, trimLength, pointsOfLower);
            pointsOfUpper.Copy(pointsOfLower);
            Math.Point shapeOfLowerUpperMove = shapeOfLower.Normal * depth;
            pointsOfUpper.Move(shapeOfLowerUpperMove);
            
            Math.Point lowerRightBottom0 = pointsOfLower[3];
            Math.Point lowerRightTop0 = pointsOfLower[2];
            Math.Point lowerRightTop = pointsOfLower[4];
            Math.Point lowerRightBottom = pointsOfLower[5];
            Math.Point lowerTop0 = pointsOfLower[0];
            Math.Point lowerTop1 = pointsOfLower[1];
            Math.Point lowerLeftTop = pointsOfLower[7];
            Math.Point lowerLeftBottom = pointsOfLower[6];

            Math.Point upperLeftBottom = pointsOfUpper[3];
            Math.Point upperLeftTop = pointsOfUpper[2];
            Math.Point upperLeftTop0 = pointsOfUpper[4];
            Math.Point upperLeftBottom0 = pointsOfUpper[5];
            Math.Point upperTop0 = pointsOfUpper[0];
            Math.Point upperTop1 = pointsOfUpper[1];
            Math.Point upperLeftTop1 = pointsOfUpper[7];
            Math.Point upperLeftBottom1 = pointsOfUpper[6];

            // These are offsets shared by all eight arc centers: half width along Vector, half
            // height along YVector, trimLength along each axis, and the depth lift along Normal.
            Math.Point shapeOfLowerVector_x = shapeOfLower.Vector * (shapeOfLower.Width * 0.5);
            Math.Point shapeOfLowerVector_y = shapeOfLower.YVector * (shapeOfLower.Height * 0.5);
            Math.Point shapeOfLowerVector_x_trimLength = shapeOfLower.Vector * trimLength;
            Math.Point shapeOfLowerVector_y_trimLength = shapeOfLower.YVector * trimLength;
            Math.Point shapeOfLowerNormalMul = shapeOfLower.Normal * depth;

            // lowerTopLeftArc sits on the top-left corner (start 90). The other lower arcs start
            // as assignments from it and then overwrite StartAngle and Center, keeping its radius,
            // 90-degree sweep, Normal and Vector. Despite their names, lowerLeftTopArc is
            // bottom-left (180), lowerTopRightArc top-right (0) and lowerRightTopArc bottom-right
            // (270).
            Math.Arc lowerTopLeftArc = new Math.Arc();
            lowerTopLeftArc.Radius = trimLength;
            lowerTopLeftArc.StartAngle = 90.0;
            lowerTopLeftArc.SweepAngle = 90.0;
            Math.Point center = shapeOfLower.Center - shapeOfLowerVector_x + shapeOfLowerVector_y + shapeOfLowerVector_x_trimLength - shapeOfLowerVector_y_trimLength;
            lowerTopLeftArc.Center = center;
            lowerTopLeftArc.Normal = shapeOfLower.Normal;
            lowerTopLeftArc.Vector = shapeOfLower.Vector;

            Math.Arc lowerLeftTopArc = lowerTopLeftArc;
            lowerLeftTopArc.StartAngle = 180.0;
            Math.Point center2 = shapeOfLower.Center - shapeOfLowerVector_x - shapeOfLowerVector_y + shapeOfLowerVector_y_trimLength + shapeOfLowerVector_x_trimLength;
            lowerLeftTopArc.Center = center2;

            Math.Arc lowerTopRightArc = lowerTopLeftArc;
            lowerTopRightArc.StartAngle = 0.0;
            Math.Point center3 = shapeOfLower.Center + shapeOfLowerVector_x + shapeOfLowerVector_y - shapeOfLowerVector_x_trimLength - shapeOfLowerVector_y_trimLength;
            lowerTopRightArc.Center = center3;

            Math.Arc lowerRightTopArc = lowerTopLeftArc;
            lowerRightTopArc.StartAngle = 270.0;
            Math.Point center4 = shapeOfLower.Center + shapeOfLowerVector_x - shapeOfLowerVector_y - shapeOfLowerVector_x_trimLength + shapeOfLowerVector_y_trimLength;
            lowerRightTopArc.Center = center4;

            // The upper arcs add shapeOfLowerNormalMul to the same centers, lifting them by depth
            // along Normal; the start angles match their lower partners.
            Math.Arc upperTopLeftArc = lowerTopLeftArc;
            upperTopLeftArc.StartAngle = 90.0;
            upperTopLeftArc.Center = shapeOfLower.Center - shapeOfLowerVector_x + shapeOfLowerVector_y + shapeOfLowerVector_x_trimLength - shapeOfLowerVector_y_trimLength + shapeOfLowerNormalMul;

            Math.Arc upperLeftTopArc = upperTopLeftArc;
            upperLeftTopArc.StartAngle = 180.0;
            upperLeftTopArc.Center = shapeOfLower.Center - shapeOfLowerVector_x - shapeOfLowerVector_y + shapeOfLowerVector_y_trimLength + shapeOfLowerVector_x_trimLength + shapeOfLowerNormalMul;

            Math.Arc upperTopRightArc = upperTopLeftArc;
            upperTopRightArc.StartAngle = 0.0;
            upperTopRightArc.Center = shapeOfLower.Center + shapeOfLowerVector_x + shapeOfLowerVector_y - shapeOfLowerVector_x_trimLength - shapeOfLowerVector_y_trimLength + shapeOfLowerNormalMul;

            Math.Arc upperRightTopArc = upperTopLeftArc;
            upperRightTopArc.StartAngle = 270.0;
            upperRightTopArc.Center = shapeOfLower.Center + shapeOfLowerVector_x - shapeOfLowerVector_y - shapeOfLowerVector_x_trimLength + shapeOfLowerVector_y_trimLength + shapeOfLowerNormalMul;

            // The circle only supplies an angular frame in the base plane (center, Normal,
            // Vector). cornerAngle is the angle of the point found by stepping trimLength from the
            // center along Normal.Vertical(). It is passed through Angle.Revise360 before the
            // quadrant tests below.
            Math.Circle circle = new Math.Circle();
            circle.Center = shapeOfLower.Center;
            circle.Normal = shapeOfLower.Normal;
            circle.Vector = shapeOfLower.Vector;
            circle.Radius = trimLength;

            Math.Point cornerPoint = shapeOfLower.Normal.Vertical() * trimLength + circle.Center;

            double cornerAngle = circle.GetAngle(cornerPoint);
            cornerAngle = Angle.Revise360(cornerAngle);

            // Passing false leaves out the diagonal bits, so directionFlag holds at most the
            // Normal bit, one YVector bit and one Vector bit. The exact tests such as == 0x0004
            // match only when a single axis bit is set and Normal.Z lies within plus or minus
            // 0.001.
            UInt16 directionFlag = GetDirectionFlag(shapeOfLower, false);

            // The hidden sink receives the whole base: the four sides (1-2, 3-4, 6-5, 0-7) and the
            // four corner arcs that join them.
            if (hideItem != null)
            {
                hideItem.AddLine(lowerTop1, lowerRightTop0);
                hideItem.AddLine(lowerRightBottom0, lowerRightTop);
                hideItem.AddLine(lowerLeftBottom, lowerRightBottom);
                hideItem.AddLine(lowerTop0, lowerLeftTop);

                hideItem.AddArc(lowerLeftTopArc);
                hideItem.AddArc(lowerTopLeftArc);
                hideItem.AddArc(lowerRightTopArc);
                hideItem.AddArc(lowerTopRightArc);
            }

            if (HideShapeOfLower == false)
            {
                // With 0x0001 the whole base outline is shown, sides and all four arcs.
                if ((directionFlag & 0x0001) != 0)
                {
                    if (showItem != null)
                    {
                        showItem.AddLine(lowerTop1, lowerRightTop0);
                        showItem.AddLine(lowerRightBottom0, lowerRightTop);
                        showItem.AddLine(lowerLeftBottom, lowerRightBottom);
                        showItem.AddLine(lowerTop0, lowerLeftTop);

                        showItem.AddArc(lowerLeftTopArc);
                        showItem.AddArc(lowerTopLeftArc);
                        showItem.AddArc(lowerRightTopArc);
                        showItem.AddArc(lowerTopRightArc);
                    }
                }
                else
                {
                    // Otherwise each axis bit shows its side, using the same bit-to-side table as
                    // the straight drawing.
                    if ((directionFlag & 0x0008) != 0 && showItem != null)
                    {
                        showItem.AddLine(lowerTop1, lowerRightTop0);
                    }

                    if ((directionFlag & 0x0010) != 0 && showItem != null)
                    {
                        showItem.AddLine(lowerRightBottom0, lowerRightTop);
                    }

                    if ((directionFlag & 0x0004) != 0 && showItem != null)
                    {
                        showItem.AddLine(lowerLeftBottom, lowerRightBottom);
                    }

                    if ((directionFlag & 0x0020) != 0 && showItem != null)
                    {
                        showItem.AddLine(lowerTop0, lowerLeftTop);
                    }

                    // When exactly one axis bit is set, the two corner arcs at the ends of the
                    // shown side are added whole. 0x0004 (bottom side) adds the bottom-left and
                    // bottom-right arcs, and 0x0020 (right side) the two right arcs. 0x0008 (top
                    // side) adds the two top arcs, and 0x0010 (left side) the two left arcs.
                    if (directionFlag == 0x0004)
                    {
                        if (showItem != null)
                        {
                            showItem.AddArc(lowerLeftTopArc);
                            showItem.AddArc(lowerRightTopArc);
                        }
                    }
                    else if (directionFlag == 0x0020)
                    {
                        if (showItem != null)
                        {
                            showItem.AddArc(lowerRightTopArc);
                            showItem.AddArc(lowerTopRightArc);
                        }
                    }
                    else if (directionFlag == 0x0008)
                    {
                        if (showItem != null)
                        {
                            showItem.AddArc(lowerTopRightArc);
                            showItem.AddArc(lowerTopLeftArc);
                        }
                    }
                    else if (directionFlag == 0x0010)
                    {
                        if (showItem != null)
                        {
                            showItem.AddArc(lowerTopLeftArc);
                            showItem.AddArc(lowerLeftTopArc);
                        }
                    }
                    else if (cornerAngle > 0.0 && cornerAngle < 90.0)
                    {
                        // For cornerAngle between 0 and 90, the bottom-right arc (270) is shown
                        // whole. The top-right arc (0) is shown only over its first cornerAngle
                        // degrees, and the bottom-left arc (180) only from 180 + cornerAngle to
                        // 270. In every quadrant the shown parts cover the half-turn from
                        // cornerAngle + 180 round to cornerAngle + 360; for example, 30 shows 210
                        // to 270, 270 to 360 and 0 to 30. Exact multiples of 90 match none of
                        // these ranges, so no arc is added for them here.
                        if (showItem != null)
                        {
                            showItem.AddArc(lowerRightTopArc);
                        }

                        AddAngleArc(showItem, lowerTopRightArc, cornerAngle, false);
                        AddAngleArc(showItem, lowerLeftTopArc, cornerAngle, true);
                    }
                    else if (cornerAngle > 90.0 && cornerAngle < 180.0)
                    {
                        // For 90 to 180, the top-right arc is shown whole, and the angle past 90
                        // splits the top-left arc (kept from 90 for that many degrees) and the
                        // bottom-right arc (kept from 270 plus that angle to 360). Example: 120
                        // gives an angle of 30 and shows 300 to 360, 0 to 90 and 90 to 120.
                        if (showItem != null)
                        {
                            showItem.AddArc(lowerTopRightArc);
                        }

                        double angle = cornerAngle - 90.0;
                        AddAngleArc(showItem, lowerTopLeftArc, angle, false);
                        AddAngleArc(showItem, lowerRightTopArc, angle, true);
                    }
                    else if (cornerAngle > 180.0 && cornerAngle < 270.0)
                    {
                        // For 180 to 270, the top-left arc is shown whole. The bottom-left arc is
                        // kept for its first cornerAngle - 180 degrees, and the top-right arc from
                        // that angle up to 90.
                        if (showItem != null)
                        {
                            showItem.AddArc(lowerTopLeftArc);
                        }

                        double angle = cornerAngle - 180.0;
                        AddAngleArc(showItem, lowerLeftTopArc, angle, false);
                        AddAngleArc(showItem, lowerTopRightArc, angle, true);
                    }
                    else if (cornerAngle > 270.0 && cornerAngle < 360.0)
                    {
                        // For 270 to 360, the bottom-left arc is shown whole. The bottom-right arc
                        // is kept from 270 for cornerAngle - 270 degrees, and the top-left arc
                        // from 90 plus that angle up to 180.
                        if (showItem != null)
                        {
                            showItem.AddArc(lowerLeftTopArc);
                        }

                        double angle = cornerAngle - 270.0;
                        AddAngleArc(showItem, lowerRightTopArc, angle, false);
                        AddAngleArc(showItem, lowerTopLeftArc, angle, true);
                    }
                }
            }

            // As for the base, the hidden sink receives the full top outline: four sides and four
            // arcs.
            if (hideItem != null)
            {
                hideItem.AddLine(upperTop1, upperLeftTop);
                hideItem.AddLine(upperLeftBottom, upperLeftTop0);
                hideItem.AddLine(upperLeftBottom1, upperLeftBottom0);
                hideItem.AddLine(upperTop0, upperLeftTop1);

                hideItem.AddArc(upperLeftTopArc);
                hideItem.AddArc(upperTopLeftArc);
                hideItem.AddArc(upperRightTopArc);
                hideItem.AddArc(upperTopRightArc);
            }

            if (HideShapeOfUpper == false)
            {
                // The top face follows the same rules, with 0x0002 in place of 0x0001 and the
                // upper arcs in place of the lower ones.
                if ((directionFlag & 0x0002) != 0)
                {
                    if (showItem != null)
                    {
                        showItem.AddLine(upperTop1, upperLeftTop);
                        showItem.AddLine(upperLeftBottom, upperLeftTop0);
                        showItem.AddLine(upperLeftBottom1, upperLeftBottom0);
                        showItem.AddLine(upperTop0, upperLeftTop1);

                        showItem.AddArc(upperLeftTopArc);
                        showItem.AddArc(upperTopLeftArc);
                        showItem.AddArc(upperRightTopArc);
                        showItem.AddArc(upperTopRightArc);
                    }
                }
                else
                {
                    if ((directionFlag & 0x0008) != 0 && showItem != null)
                    {
                        showItem.AddLine(upperTop1, upperLeftTop);
                    }

                    if ((directionFlag & 0x0010) != 0 && showItem != null)
                    {
                        showItem.AddLine(upperLeftBottom, upperLeftTop0);
                    }

                    if ((directionFlag & 0x0004) != 0 && showItem != null)
                    {
                        showItem.AddLine(upperLeftBottom1, upperLeftBottom0);
                    }

                    if ((directionFlag & 0x0020) != 0 && showItem != null)
                    {
                        showItem.AddLine(upperTop0, upperLeftTop1);
                    }

                    if (directionFlag == 0x0004)
                    {
                        if (showItem != null)
                        {
                            showItem.AddArc(upperLeftTopArc);
                            showItem.AddArc(upperRightTopArc);
                        }
                    }
                    else if (directionFlag == 0x0020)
                    {
                        if (showItem != null)
                        {
                            showItem.AddArc(upperRightTopArc);
                            showItem.AddArc(upperTopRightArc);
                        }
                    }
                    else if (directionFlag == 0x0008)
                    {
                        if (showItem != null)
                        {
                            showItem.AddArc(upperTopRightArc);
                            showItem.AddArc(upperTopLeftArc);
                        }
                    }
                    else if (directionFlag == 0x0010)
                    {
                        if (showItem != null)
                        {
                            showItem.AddArc(upperTopLeftArc);
                            showItem.AddArc(upperLeftTopArc);
                        }
                    }
                    else if (cornerAngle > 0.0 && cornerAngle < 90.0)
                    {
                        if (showItem != null)
                        {
                            showItem.AddArc(upperRightTopArc);
                        }

                        AddAngleArc(showItem, upperTopRightArc, cornerAngle, false);
                        AddAngleArc(showItem, upperLeftTopArc, cornerAngle, true);
                    }
                    else if (cornerAngle > 90.0 && cornerAngle < 180.0)
                    {
                        if (showItem != null)
                        {
                            showItem.AddArc(upperTopRightArc);
                        }

                        double angle = cornerAngle - 90.0;
                        AddAngleArc(showItem, upperTopLeftArc, angle, false);
                        AddAngleArc(showItem, upperRightTopArc, angle, true);
                    }
                    else if (cornerAngle > 180.0 && cornerAngle < 270.0)
                    {
                        if (showItem != null)
                        {
                            showItem.AddArc(upperTopLeftArc);
                        }

                        double angle = cornerAngle - 180.0;
                        AddAngleArc(showItem, upperLeftTopArc, angle, false);
                        AddAngleArc(showItem, upperTopRightArc, angle, true);
                    }
                    else if (cornerAngle > 270.0 && cornerAngle < 360.0)
                    {
                        if (showItem != null)
                        {
                            showItem.AddArc(upperLeftTopArc);
                        }

                        double angle = cornerAngle - 270.0;
                        AddAngleArc(showItem, upperRightTopArc, angle, false);
                        AddAngleArc(showItem, upperTopLeftArc, angle, true);
                    }
                }
            }

            // The vertical lines on the curved wall sit at cornerAngle and cornerAngle + 180. At
            // exact multiples of 90 those angles fall on arc ends that coincide with outline
            // points, so lines between matching lower and upper points are used. 0 joins indices 4
            // and 7, 90 joins 1 and 6, 180 joins 0 and 3, and 270 joins 5 and 2. These lines are
            // added regardless of directionFlag and the face flags.
            if (cornerAngle == 0.0)
            {
                if (showItem != null)
                {
                    showItem.AddLine(lowerRightTop, upperLeftTop0);
                    showItem.AddLine(lowerLeftTop, upperLeftTop1);
                }
            }
            else if (cornerAngle == 90.0)
            {
                if (showItem != null)
                {
                    showItem.AddLine(lowerTop1, upperTop1);
                    showItem.AddLine(lowerLeftBottom, upperLeftBottom1);
                }
            }
            else if (cornerAngle == 180.0)
            {
                if (showItem != null)
                {
                    showItem.AddLine(lowerTop0, upperTop0);
                    showItem.AddLine(lowerRightBottom0, upperLeftBottom);
                }
            }
            else if (cornerAngle == 270.0)
            {
                if (showItem != null)
                {
                    showItem.AddLine(lowerRightBottom, upperLeftBottom0);
                    showItem.AddLine(lowerRightTop0, upperLeftTop);
                }
            }
            else if (cornerAngle > 0.0 && cornerAngle < 90.0)
            {
                // Between multiples of 90, each arc, angle and reverse pair matches an AddAngleArc
                // pair above, so each vertical line starts exactly where a shown partial arc ends
                // and rises by shapeOfLowerNormalMul.
                AddAngleRidgeLine(showItem, lowerTopRightArc, cornerAngle, shapeOfLowerNormalMul, false);
                AddAngleRidgeLine(showItem, lowerLeftTopArc, cornerAngle, shapeOfLowerNormalMul, true);
            }
            else if (cornerAngle > 90.0 && cornerAngle < 180.0)
            {
                double angle = cornerAngle - 90.0;
                AddAngleRidgeLine(showItem, lowerTopLeftArc, angle, shapeOfLowerNormalMul, false);
                AddAngleRidgeLine(showItem, lowerRightTopArc, angle, shapeOfLowerNormalMul, true);
            }
            else if (cornerAngle > 180.0 && cornerAngle < 270.0)
            {
                double angle = cornerAngle - 180.0;
                AddAngleRidgeLine(showItem, lowerLeftTopArc, angle, shapeOfLowerNormalMul, false);
                AddAngleRidgeLine(showItem, lowerTopRightArc, angle, shapeOfLowerNormalMul, true);
            }
            else if (cornerAngle > 270.0 && cornerAngle < 360.0)
            {
                double angle = cornerAngle - 270.0;
                AddAngleRidgeLine(showItem, lowerRightTopArc, angle, shapeOfLowerNormalMul, false);
                AddAngleRidgeLine(showItem, lowerTopLeftArc, angle, shapeOfLowerNormalMul, true);
            }
  
        }

        /// <summary>
        /// 上の円弧を追加
        /// </summary>
        private void AddShowArc(IAddDrawItem showItem, Math.Arc arc)
        {
            // Adds the arc only when a visible sink was given.
            if (showItem != null)
            {
                showItem.AddArc(arc);
            }
        }

        /// <summary>
        /// 円弧の一部を追加　reverseがtrueの場合は開始角度をangleだけ進め、スイープ角度を90-angleにする
        /// </summary>
        private void AddAngleArc(IAddDrawItem showItem, Math.Arc arc, double angle, bool reverse)
        {
            // Trims a corner arc to one side of the split angle. false keeps the first angle
            // degrees from its start; true keeps the rest of the quarter, from start + angle for
            // 90 - angle degrees. Example: a 180-start arc with angle 30 becomes 180 to 210
            // (false) or 210 to 270 (true). Callers pass cornerAngle reduced by whole quarters, so
            // angle is between 0 and 90.
            if (reverse == false)
            {
                arc.SweepAngle = angle;
            }
            else
            {
                arc.StartAngle += angle;
                arc.SweepAngle = 90.0 - angle;
            }

            if (showItem != null)
            {
                showItem.AddArc(arc);
            }
        }

        /// <summary>
        /// 稜線の追加
        /// </summary>
        private void AddAngleRidgeLine(IAddDrawItem showItem, Math.Arc arc, double angle, Math.Point zv, bool reverse)
        {
            // Trims the arc exactly as AddAngleArc does. It then joins the E point of the trimmed
            // arc to the E point of arc2, which is assigned from arc with its Center moved by zv
            // (false), or joins their S points (true). With zv = Normal * depth this draws the
            // vertical wall line at the split angle, on the visible sink only.
            if (reverse == false)
            {
                arc.SweepAngle = angle;
            }
            else
            {
                arc.StartAngle += angle;
                arc.SweepAngle = (90.0 - angle);
            }

            Math.Point sp;
            Math.Point ep;

            Math.Arc arc2 = arc;
            arc2.Center += zv;

            if (reverse == false)
            {
                ep = arc2.E;
                sp = arc.E;

                if (showItem != null)
                {
                    showItem.AddLine(sp, ep);
                }
            }
            else
            {
                ep = arc2.S;
                sp = arc.S;

                if (showItem != null)
                {
                    showItem.AddLine(sp, ep);
                }
            }
        }

        /// <summary>
        /// 複数の円弧の追加
        /// </summary>
        private void SetArcItem(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Arc showArc, Math.Arc halfArc1, Math.Arc halfArc2, Math.Arc hideArc, double angle, Math.Point zv)
        {
            // Splits one corner's arcs between the sinks. showArc goes whole to the visible sink.
            // halfArc1 is split at angle, its first part shown and the rest hidden; halfArc2 is
            // split the other way round, first part hidden and rest shown. hideArc goes whole to
            // the hidden sink. From each shown split point a line to the same point moved by zv is
            // added to the visible sink.
            if (showItem != null)
            {
                showItem.AddArc(showArc);
            }

            halfArc1.SweepAngle = angle;
            if (showItem != null)
            {
                showItem.AddArc(halfArc1);

                Math.Arc halfArc1Add = halfArc1;
                halfArc1Add.Center += zv;

                Math.Point ep = halfArc1Add.E;
                Math.Point sp = halfArc1.E;

                showItem.AddLine(sp, ep);
            }

            // halfArc1 is reused for the remaining part of its quarter, from start + angle for 90
            // - angle degrees, and sa keeps that sweep for halfArc2. Example: angle 30 on a
            // 0-start arc shows 0 to 30 and hides 30 to 90.
            halfArc1.StartAngle += angle;
            double sa = 90.0 - angle;
            halfArc1.SweepAngle = sa;
            if (hideItem != null)
            {
                hideItem.AddArc(halfArc1);
            }

            // halfArc2 is split the other way round: its first angle degrees go to the hidden
            // sink.
            halfArc2.SweepAngle = angle;
            if (hideItem != null)
            {
                hideItem.AddArc(halfArc2);//裏
            }

            halfArc2.StartAngle += angle;
            halfArc2.SweepAngle = sa;

            if (showItem != null)
            {
                showItem.AddArc(halfArc2);

                Math.Arc halfArc2Add = halfArc2;
                halfArc2Add.Center += zv;

                Math.Point ep2 = halfArc2Add.S;
                Math.Point sp2 = halfArc2.S;

                showItem.AddLine(sp2, ep2);
            }

            // The fourth arc is entirely hidden.
            if (hideItem != null)
            {
                hideItem.AddArc(hideArc);
            }
        }

        /// <summary>
        /// 複数の円弧の追加
        /// </summary>
        private void SetArcItem(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Arc showArc1, Math.Arc showArc2, Math.Arc hideArc1, Math.Arc hideArc2, Math.Point zv)
        {
            // Adds two whole shown arcs, each with a line from one end to the same end moved by zv
            // (the S point of showArc1, the E point of showArc2), and two whole hidden arcs.
            if (showItem != null)
            {
                showItem.AddArc(showArc1);

                Math.Arc showArc1Add = showArc1;
                showArc1Add.Center += zv;

                Math.Point ep = showArc1Add.S;
                Math.Point sp = showArc1.S;

                showItem.AddLine(sp, ep);
                showItem.AddArc(showArc2);

                Math.Arc showArc2Add = showArc2;
                showArc2Add.Center += zv;

                Math.Point ep2 = showArc2Add.E;
                Math.Point sp2 = showArc2.E;

                showItem.AddLine(sp2, ep2);
            }

            if (hideItem != null)
            {
                hideItem.AddArc(hideArc1);
                hideItem.AddArc(hideArc2);
            }
        }

        #endregion private method

        #region public method

        /// <summary>
        /// 角点
        /// </summary>
        private void GetPoints(Math.Rectangle shapeOfLower, double depth, double trimLength, PointArray pointsOfLower)
        {
            // Appends the eight straight-cut outline points to pointsOfLower without clearing it,
            // in the index order listed in StraightDrawItem. Example: Width 100, Height 60 and
            // TrimLength 10 around the origin give (50,20), (40,30), (-40,30), (-50,20),
            // (-50,-20), (-40,-30), (40,-30), (50,-20). For the outline to stay simple, trimLength
            // must not exceed half of Width or Height; larger values make the points on one side
            // pass each other.
            Math.Point shapeOfLowerVector_x_Width = shapeOfLower.Vector * (shapeOfLower.Width * 0.5);
            Math.Point shapeOfLowerVector_y_Height = shapeOfLower.YVector * (shapeOfLower.Height * 0.5);
            Math.Point shapeOfLowerVector_x_trimLength = shapeOfLower.Vector * trimLength;
            Math.Point shapeOfLowerVector_y_trimLength = shapeOfLower.YVector * trimLength;

            Math.Point lowerTop0 = shapeOfLower.Center + (shapeOfLowerVector_x_Width) + (shapeOfLowerVector_y_Height) - (shapeOfLowerVector_y_trimLength);
            pointsOfLower.Add(lowerTop0);

            Math.Point lowerTop1 = shapeOfLower.Center + (shapeOfLowerVector_x_Width) + (shapeOfLowerVector_y_Height) - (shapeOfLowerVector_x_trimLength);
            pointsOfLower.Add(lowerTop1);

            Math.Point lowerLeftTop = shapeOfLower.Center - (shapeOfLowerVector_x_Width) + (shapeOfLowerVector_y_Height) + (shapeOfLowerVector_x_trimLength);
            pointsOfLower.Add(lowerLeftTop);

            Math.Point lowerLeftBottom = shapeOfLower.Center - (shapeOfLowerVector_x_Width) + (shapeOfLowerVector_y_Height) - (shapeOfLowerVector_y_trimLength);
            pointsOfLower.Add(lowerLeftBottom);

            Math.Point lowerLeftBottom0 = shapeOfLower.Center - (shapeOfLowerVector_x_Width) - (shapeOfLowerVector_y_Height) + (shapeOfLowerVector_y_trimLength);
            pointsOfLower.Add(lowerLeftBottom0);

            Math.Point lowerLeftBottom1 = shapeOfLower.Center - (shapeOfLowerVector_x_Width) - (shapeOfLowerVector_y_Height) + (shapeOfLowerVector_x_trimLength);
            pointsOfLower.Add(lowerLeftBottom1);

            Math.Point lowerRightBottom1 = shapeOfLower.Center + (shapeOfLowerVector_x_Width) - (shapeOfLowerVector_y_Height) - (shapeOfLowerVector_x_trimLength);
            pointsOfLower.Add(lowerRightBottom1);

            Math.Point lowerRightBottom0 = shapeOfLower.Center + (shapeOfLowerVector_x_Width) - (shapeOfLowerVector_y_Height) + (shapeOfLowerVector_y_trimLength);
            pointsOfLower.Add(lowerRightBottom0);
        }

        /// <summary>
        /// 方向フラグ
        /// </summary>
        private UInt16 GetDirectionFlag(Math.Rectangle shapeOfLower, bool containsCompositeDirection)
        {
            // Packs the signs of the Z components of the base axes into bits, treating anything
            // within 0.001 of zero as level. 0x0001 and 0x0002 mark Normal.Z negative or positive,
            // 0x0004 and 0x0008 YVector.Z, and 0x0010 and 0x0020 Vector.Z. With
            // containsCompositeDirection it also tests the diagonals Vector + YVector (0x0040,
            // 0x0080) and Vector - YVector (0x0100, 0x0200).
            UInt16 returnValue = 0;

            Math.Point shapeOfLowerVector = shapeOfLower.Normal;
            double z = shapeOfLowerVector.Z;

            // The two bits of each pair exclude each other, and a component between -0.001 and
            // 0.001 sets neither.
            if (z <= -0.001)
            {
                returnValue = 0x0001;
            }
            else
            {
                if (z >= 0.001)
                {
                    returnValue = 0x0002;
                }
            }

            Math.Point shapeOfLowerVector2 = shapeOfLower.YVector;
            double y = shapeOfLowerVector2.Z;

            if (y <= -0.001)
            {
                returnValue |= 0x0004;
            }
            else
            {
                if (y >= 0.001)
                {
                    returnValue |= 0x0008;
                }
            }

            double x = shapeOfLower.Vector.Z;

            if (x <= -0.001)
            {
                returnValue |= 0x0010;
            }
            else
            {
                if (x >= 0.001)
                {
                    returnValue |= 0x0020;
                }
            }

            if (containsCompositeDirection)
            {
                Math.Point ySpVector = shapeOfLower.YVector;
                // The diagonal sums are not normalized, so the threshold applies to the raw sum.
                // Example: Vector.Z 0.0005 and YVector.Z 0.0007 set neither axis bit, but their
                // sum 0.0012 sets 0x0080. Their difference, -0.0002, sets neither 0x0100 nor
                // 0x0200.
                Math.Point lowerReturnValue = shapeOfLower.Vector + (ySpVector);

                x = lowerReturnValue.Z;

                if (x <= -0.001)
                {
                    returnValue |= 0x0040;

                }
                else if (x >= 0.001)
                {
                    returnValue |= 0x0080;
                }

                Math.Point result = shapeOfLower.YVector;
                Math.Point lowerReturnValue2 = shapeOfLower.Vector - (result);

                x = lowerReturnValue2.Z;

                if (x <= -0.001)
                {
                    returnValue |= 0x0100;
                }
                else if (x >= 0.001)
                {
                    returnValue |= 0x0200;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 方向フラグ
        /// </summary>
        private UInt16 GetDirectionFlag(Math.Rectangle shapeOfLower)
        {
            // The straight drawing always needs the diagonal bits for its cuts, so this overload
            // passes true.
            UInt16 returnValue = GetDirectionFlag(shapeOfLower, true);

            return returnValue;
        }

        /// <summary>
        /// 面とり円弧の場合の角点を求める
        /// </summary>
        private void GetPointsForRadiusType(Math.Rectangle shapeOfLower, double depth, double trimLength, DivideSetting divideSetting, ref PointArray points)
        {
            // Wraps the overload below with a normals array that is thrown away, for callers that
            // only need the points.
            PointArray normals = null;
            normals = new PointArray();
            this.GetPointsForRadiusType(shapeOfLower, depth, trimLength, divideSetting, ref points, ref normals);
        }

        /// <summary>
        /// 面とり円弧の場合の角点と法線を求める
        /// </summary>
        private void GetPointsForRadiusType(Math.Rectangle shapeOfLower, double depth, double trimLength, DivideSetting divideSetting, ref PointArray points, ref PointArray normals)
        {
            // Builds the rounded outline by dividing four corner arcs in the order top-right
            // (start 0), top-left (90), bottom-left (180), bottom-right (270). Each point is
            // appended to points and a unit normal to normals at the same step, so points[i] and
            // normals[i] always belong together. Consecutive points of different arcs close the
            // straight sides. Neither array is cleared first, and the point count depends on
            // divideSetting.
            Math.Point shapeOfLowerVector_x_Width = shapeOfLower.Vector * (shapeOfLower.Width * 0.5);
            Math.Point shapeOfLowerVector_y_Height = shapeOfLower.YVector * (shapeOfLower.Height * 0.5);
            Math.Point shapeOfLowerVector_x_trimLength = shapeOfLower.Vector * trimLength;
            Math.Point shapeOfLowerVector_y_trimLength = shapeOfLower.YVector * trimLength;

            //上の右の面とりの円弧
            Math.Arc upRight = new Math.Arc();
            upRight.Radius = trimLength;
            upRight.StartAngle = 0.0;
            upRight.SweepAngle = 90.0;
            Math.Point upRightCenter = shapeOfLower.Center + (shapeOfLowerVector_x_Width) + (shapeOfLowerVector_y_Height) - (shapeOfLowerVector_x_trimLength) - (shapeOfLowerVector_y_trimLength);
            upRight.Center = upRightCenter;

            upRight.Normal = shapeOfLower.Normal;
            upRight.Vector = shapeOfLower.Vector;

            // Divide yields objects that are cast to Math.Point. Each normal is the point minus
            // the arc center, normalized, so it lies in the base plane and points away from the
            // corner center.
            foreach (Object obj in upRight.Divide(divideSetting))
            {
                Math.Point p = (Math.Point)obj;

                points.Add(p);

                Math.Point inp = new Math.Point();
                inp = p - upRight.Center;
                inp.Normalize();
                normals.Add(inp);
            }

            //上の左の面とり円弧
            Math.Arc upLeft = new Math.Arc();
            upLeft.Radius = trimLength;
            upLeft.StartAngle = 90.0;
            upLeft.SweepAngle = 90.0;
            Math.Point upLeftCenter = shapeOfLower.Center - (shapeOfLowerVector_x_Width) + (shapeOfLowerVector_y_Height) + (shapeOfLowerVector_x_trimLength) - (shapeOfLowerVector_y_trimLength);
            upLeft.Center = upLeftCenter;
            upLeft.Normal = shapeOfLower.Normal;
            upLeft.Vector = shapeOfLower.Vector;

            foreach (Object upLeftItem in upLeft.Divide(divideSetting))
            {
                Math.Point p2 = (Math.Point)upLeftItem;
                points.Add(p2);

                Math.Point inp2 = new Math.Point();
                inp2 = p2 - upLeft.Center;
                inp2.Normalize();

                normals.Add(inp2);
            }

            //下の左の面とり円弧
            Math.Arc downLeft = new Math.Arc();
            downLeft.Radius = trimLength;
            downLeft.StartAngle = 180.0;
            downLeft.SweepAngle = 90.0;
            Math.Point leftDownCenter = shapeOfLower.Center - (shapeOfLowerVector_x_Width) - (shapeOfLowerVector_y_Height) + (shapeOfLowerVector_y_trimLength) + (shapeOfLowerVector_x_trimLength);
            downLeft.Center = leftDownCenter;

            downLeft.Normal = shapeOfLower.Normal;
            downLeft.Vector = shapeOfLower.Vector;

            foreach (Object downLeftItem in downLeft.Divide(divideSetting))
            {
                Math.Point p3 = (Math.Point)downLeftItem;

                points.Add(p3);

                Math.Point inp3 = new Math.Point();
                inp3 = p3 - downLeft.Center;
                inp3.Normalize();
                normals.Add(inp3);
            }

            //下の右の面とり円弧
            Math.Arc downRight = new Math.Arc();
            downRight.Radius = trimLength;
            downRight.StartAngle = 270.0;
            downRight.SweepAngle = 90.0;
            Math.Point rightDownCenter = shapeOfLower.Center + (shapeOfLowerVector_x_Width) - (shapeOfLowerVector_y_Height) - (shapeOfLowerVector_x_trimLength) + (shapeOfLowerVector_y_trimLength);
            downRight.Center = rightDownCenter;

            downRight.Normal = shapeOfLower.Normal;
            downRight.Vector = shapeOfLower.Vector;

            foreach (Object downRightItem in downRight.Divide(divideSetting))
            {
                Math.Point p4 = (Math.Point)downRightItem;

                points.Add(p4);

                Math.Point inp4 = new Math.Point();
                inp4 = p4 - downRight.Center;
                inp4.Normalize();
                normals.Add(inp4);
            }
        }

        /// <summary>
        /// メッシュデータの作成
        /// </summary>
        /// <param name="divideSetting">描画モードに対応したデータを作成する場合は Primitive.DefaultDivideSetting を</param>
        /// <returns></returns>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            // This public entry meshes the stored shape in its own coordinates, with no gap.
            Math.Mesh returnValue = CreateMesh(ShapeOfLower, Depth, TrimLength, 0.0, this.TrimRadiusType, divideSetting);
            return returnValue;
        }

        /// <summary>
        /// 指定した形状からメッシュデータを作成します
        /// </summary>
        private Math.Mesh CreateMesh(Math.Rectangle shapeOfLower, double depth, double trimLength, double gap, bool trimRadiusType, DivideSetting divideSetting)
        {
            // Builds a closed mesh. Vertex 0 is the base center and vertex 1 the top center; then
            // come the n base outline points from index 2 and the n top points from index n + 2.
            // Unless hidden, the caps are built around vertices 0 and 1, and AddLoopFace joins the
            // two rings for the wall. Example: straight cuts give n = 8, rings at 2 to 9 and 10 to
            // 17, and 18 vertices. Index arguments are shorts, so n must fit in a short.
            Math.Mesh mesh = null;

            if (gap != 0.0)
            {
                // A non-zero gap grows the solid by gap on every side. The base moves back by gap
                // along Normal, and width, height and depth each grow by 2 * gap, so the top ends
                // gap beyond the original. Example: 100 x 60 x 20 with gap 1 becomes 102 x 62 x
                // 22, starting 1 below the base. trimLength stays as given.
                Math.Point vGap = shapeOfLower.Normal * gap;
                shapeOfLower.Center -= vGap;

                double gapW = gap * 2.0;

                shapeOfLower.Width = shapeOfLower.Width + gapW;
                shapeOfLower.Height = shapeOfLower.Height + gapW;

                depth = gapW + depth;
            }

            PointArray pointsOfLower = new PointArray();//底面の点
            PointArray pointsOfUpper = new PointArray();//天面の点

            // Straight cuts take the eight fixed points; rounded corners take the divided arc
            // points, and their normals are not passed on to the mesh.
            if (trimRadiusType == false)
            {
                this.GetPoints(shapeOfLower, depth, trimLength, pointsOfLower);
            }
            else
            {
                Math.Rectangle shapeOfLower2 = shapeOfLower;
                PointArray normals = new PointArray();

                this.GetPointsForRadiusType(shapeOfLower2, depth, trimLength, divideSetting, ref pointsOfLower, ref normals);
            }

            // The top ring is the base ring moved by Normal * depth, so index i of both rings lies
            // on one line parallel to Normal.
            pointsOfUpper.Copy(pointsOfLower);

            Math.Point normal = shapeOfLower.Normal * depth;

            pointsOfUpper.Move(normal);

            mesh = new Math.Mesh();

            //ベースの点
            PointF shapeOfLowerCenter = (PointF)shapeOfLower.Center;
            mesh.AddVertex(shapeOfLowerCenter);

            //上部の点
            Math.Point shapeOfLowerNormal = shapeOfLower.Normal * depth;
            PointF upperBasePoint = (PointF)(shapeOfLower.Center + shapeOfLowerNormal);
            mesh.AddVertex(upperBasePoint);

            //底面の輪郭の点
            mesh.AddVertex(pointsOfLower);

            //天面の輪郭の点
            mesh.AddVertex(pointsOfUpper);
   
            //底面
            if (HideShapeOfLower == false)
            {
                mesh.AddCircleFace(0, 2, (short)pointsOfLower.Count, true, Math.Mesh.FaceEdgeFlags.ValleLiaNoneEdge);
            }

            //天面
            if (HideShapeOfUpper == false)
            {
                short pointsOfUpperCount = (short)pointsOfUpper.Count;
                mesh.AddCircleFace(1, (short)(pointsOfLower.Count + 2), pointsOfUpperCount, false, Math.Mesh.FaceEdgeFlags.ValleLiaNoneEdge);
            }

            //側面
            short pointsOfLowerCount = (short)pointsOfLower.Count;
            mesh.AddLoopFace(2, (short)(pointsOfLower.Count + 2), pointsOfLowerCount, Math.Mesh.FaceEdgeFlags.ValleLiaNoneEdge, Math.Mesh.FaceEdgeFlags.ValleLiaNoneEdge);

            return mesh;
        }

        /// <summary>
        /// 指定した形状から既定の分割設定でメッシュデータを作成します
        /// </summary>
        private Math.Mesh CreateMesh(Math.Rectangle shapeOfLower, double depth, double trimLength, double gap, bool trimRadiusType)
        {
            // Uses Calc.DefaultDivideSetting for rounded corners; GC.KeepAlive(this) keeps this
            // instance reachable until the mesh has been built.
            Math.Mesh returnValue = this.CreateMesh(shapeOfLower, depth, trimLength, gap, trimRadiusType, Calc.DefaultDivideSetting);

            GC.KeepAlive(this);

            return returnValue;
        }

        /// <summary>
        /// 複製を作成します。
        /// </summary>
        /// <returns></returns>
        public override Primitive Clone()
        {
            // The new instance is filled through Copy, so Clone duplicates exactly what Copy
            // transfers, base class data included.
            OctagonPrism clone = new OctagonPrism();

            clone.Copy(this);

            return clone;
        }

        /// <summary>
        /// プリミティブの情報をコピーします。
        /// </summary>
        /// <param name="sourcePrimitive">コピー元のプリミティブ</param>
        public override void Copy(Primitive sourcePrimitive)
        {
            // base.Copy runs first. The prism fields are taken only when the source is an
            // OctagonPrism; for any other Primitive only the base part changes.
            base.Copy(sourcePrimitive);

            OctagonPrism source = sourcePrimitive as OctagonPrism;
            if (source != null)
            {
                PenColor = source.PenColor;
                PenWidth = source.PenWidth;
                PenPattern = source.PenPattern;
                HatchStyle = source.HatchStyle;
                HatchPitch = source.HatchPitch;
                HatchWidth = source.HatchWidth;
                CGColor = source.CGColor;
                HideShapeOfLower = source.HideShapeOfLower;
                HideShapeOfUpper = source.HideShapeOfUpper;
                TrimRadiusType = source.TrimRadiusType;
                ShapeOfLower = source.ShapeOfLower;
                TrimLength = source.TrimLength;
                Depth = source.Depth;
            }
        }

        /// <summary>
        /// DictionaryReaderからプリミティブを構成するデータを読み込みます。
        /// </summary>
        /// <param name="reader">読み込みに使用する辞書</param>
        /// <param name="key">辞書に登録されている文字列</param>
        public override void Read(DictionaryReader reader, string key)
        {
            // Reads values in the same order Write writes them, each key being the given prefix
            // plus a fixed name. The three flags arrive packed in one byte: bit 0 is
            // HideShapeOfLower, bit 1 HideShapeOfUpper and bit 2 TrimRadiusType.
            base.Read(reader, key);

            byte bits = 0;

            reader.ReadInt16(key + "PenColor", ref PenColor);
            reader.ReadInt16(key + "PenWidth", ref PenWidth);
            reader.ReadInt16(key + "PenPattern", ref PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
            reader.ReadUInt32(key + "CGColor", ref CGColor);
            reader.ReadByte(key + "HideShapeBits", ref bits);
            reader.ReadDouble(key + "TrimLength", ref TrimLength);
            reader.ReadDouble(key + "Depth", ref Depth);
            // The base rectangle is read field by field straight into ShapeOfLower; YVector is not
            // among the stored values.
            reader.ReadVector(key + "Normal", ref ShapeOfLower.Normal);
            reader.ReadVector(key + "Vector", ref ShapeOfLower.Vector);
            reader.ReadPoint(key + "Center", ref ShapeOfLower.Center);
            reader.ReadDouble(key + "Width", ref ShapeOfLower.Width);
            reader.ReadDouble(key + "Height", ref ShapeOfLower.Height);

            // Example: a stored byte of 0x06 leaves the base shown, hides the top and selects
            // rounded corners.
            bool hideShapeOfLower = (bits & 0x01) != 0;
            HideShapeOfLower = hideShapeOfLower;

            bool hideShapeOfUpper = (bits & 0x02) >> 1 != 0;
            HideShapeOfUpper = hideShapeOfUpper;

            bool trimRadiusType = (bits & 0x04) >> 2 != 0;
            TrimRadiusType = trimRadiusType;
        }

        /// <summary>
        /// 描画用のアイテムをDictionaryWriterに保存します。
        /// </summary>
        /// <param name="writer">保存に使用する辞書</param>
        /// <param name="key">辞書に登録される際に使用するKEY</param>
        public override void Write(DictionaryWriter writer, string key)
        {
            // Packs the flags as Read expects them; for example, HideShapeOfLower and
            // TrimRadiusType set with the top shown give 0x05.
            base.Write(writer, key);

            byte bits = 0;
            bits = !HideShapeOfLower ? (byte)0 : (byte)0x01;

            if (HideShapeOfUpper)
            {
                bits |= 0x02;
            }

            if (TrimRadiusType)
            {
                bits |= 0x04;
            }

            short lpenColor = PenColor;
            writer.WriteInt16(key + "PenColor", lpenColor);
            short lpenWidth = PenWidth;
            writer.WriteInt16(key + "PenWidth", lpenWidth);
            short lpenPattern = PenPattern;
            writer.WriteInt16(key + "PenPattern", lpenPattern);
            short lhatchStyle = HatchStyle;
            writer.WriteInt16(key + "HatchStyle", lhatchStyle);
            float lhatchPitch = HatchPitch;
            writer.WriteSingle(key + "HatchPitch", lhatchPitch);
            short lhatchWidth = HatchWidth;
            writer.WriteInt16(key + "HatchWidth", lhatchWidth);
            uint lcgColor = CGColor;
            writer.WriteUInt32(key + "CGColor", lcgColor);
            writer.WriteByte(key + "HideShapeBits", bits);
            double ltrimLength = TrimLength;
            writer.WriteDouble(key + "TrimLength", ltrimLength);
            double ldepth = Depth;
            writer.WriteDouble(key + "Depth", ldepth);
            // Only Normal, Vector, Center, Width and Height of ShapeOfLower are written.
            writer.WriteVector(key + "Normal", ShapeOfLower.Normal);
            writer.WriteVector(key + "Vector", ShapeOfLower.Vector);
            writer.WritePoint(key + "Center", ShapeOfLower.Center);
            double lw = ShapeOfLower.Width;
            writer.WriteDouble(key + "Width", lw);
            double lh = ShapeOfLower.Height;
            writer.WriteDouble(key + "Height", lh);
        }

        /// <summary>
        /// 描画用のアイテムをDrawEntityに追加します。
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            // Works on local values. The rectangle is multiplied by the surface matrix and scale,
            // while depth and trim length, being plain lengths, are multiplied by the scale only.
            // Without a surface the stored values are used as they are.
            Math.Rectangle sh = ShapeOfLower;
            double depth = Depth;
            double tl = TrimLength;
            if (drawingSurface != null)
            {
                sh *= drawingSurface.TransformMatrix;
                sh *= drawingSurface.TransformScale;
                depth *= drawingSurface.TransformScale;
                tl *= drawingSurface.TransformScale;
            }

            // Rounded drawing falls back to the straight one when the scaled trim length is near
            // zero, so no arcs of near-zero radius are produced.
            bool trimRadiusType = TrimRadiusType && !Calc.IsNearZero(tl);

            //通常
            GdiItem showItem = null;

            //隠線
            GdiItem hideItem = null;

            // The visible item is made unless the show part is suppressed. It is also skipped once
            // hidden lines are finished for the entity, unless this primitive opts out of
            // hidden-line processing or draws its show part hidden. Its Hide flag follows
            // HideShowPart.
            if (!NoneShowPart && (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart))
            {
                showItem = new GdiItem() { Hide = HideShowPart };
                showItem.PenColor = PenColor;
                showItem.PenWidth = PenWidth;
                showItem.PenPattern = PenPattern;
            }

            // The hidden item is made whenever the hide part is not suppressed, and is always
            // marked Hide.
            if (!NoneHidePart)
            {
                hideItem = new GdiItem() { Hide = true };
                hideItem.PenColor = PenColor;
                hideItem.PenWidth = PenWidth;
                hideItem.PenPattern = PenPattern;
            }

            // Both items are filled in one pass of the chosen drawing routine, and each is added
            // to the entity only if it was created.
            if ((showItem != null) || (hideItem != null))
            {
                if (trimRadiusType == false)
                {
                    StraightDrawItem(showItem, hideItem, sh, depth, tl);
                }
                else
                {
                    ArcDrawItem(showItem, hideItem, sh, depth, tl);
                }

                if (showItem != null)
                {
                    drawEntity.AddGdiItem(showItem);
                }

                if (hideItem != null)
                {
                    drawEntity.AddGdiItem(hideItem);
                }
            }

            // Hatching uses the same visibility condition as the visible line item. A HatchStyle
            // of 0 means no hatch, and a null lookup result is skipped.
            if (!NoneShowPart)
            {
                if (HatchStyle != 0)
                {
                    if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                    {
                        float hatchPitch = HatchPitch;
                        short hatchStyle = HatchStyle;
                        HatchStyle hs = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);

                        if (hs != null)
                        {
                            GdiItem item = new GdiItem() { Hide = HideShowPart };
                            item.PenColor = PenColor;
                            // Hatch lines use the width from GetDrawingHatchPenWidth and pattern 1
                            // instead of the primitive's own pen width and pattern.
                            item.PenWidth = (short)(GetDrawingHatchPenWidth(hs, HatchWidth));
                            item.PenPattern = (short)(1);

                            // The hatch is laid on a fresh mesh of the same transformed shape,
                            // after DeleteBackFace and PurgeVertex have run on it.
                            Math.Mesh mesh = CreateMesh(sh, depth, tl, 0.0, trimRadiusType, Calc.DefaultDivideSetting);
                            GC.KeepAlive(this);

                            mesh.DeleteBackFace();
                            mesh.PurgeVertex();

                            item.AddHatch(mesh, hs);

                            drawEntity.AddGdiItem(item);
                        }
                    }
                }
            }

            // Paint is added when ShowPaint is set and the entity does not switch painting off;
            // the fill mesh is prepared like the hatch mesh, with alpha and always-paint taken
            // from the primitive.
            if (ShowPaint && !drawEntity.NonePaint)
            {
                FillItem item = new FillItem();
                item.PenColor = this.PenColor;
                item.Alpha = this.AlphaPaint;
                item.Always = this.AlwaysPaint;

                Math.Rectangle sh2 = sh;
                Math.Mesh mesh = CreateMesh(sh2, depth, tl, 0.0, trimRadiusType, Calc.DefaultDivideSetting);
                GC.KeepAlive(this);
                mesh.DeleteBackFace();
                mesh.PurgeVertex();
                item.AddMesh(mesh);

                drawEntity.AddFillItem(item);
            }
        }

        /// <summary>
        /// 隠線情報をHiddenEntityに追加します。
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            // Prepares the same transformed shape as AddDrawItemsToDrawEntity and records one
            // HiddenEntityItem for this prism. The item carries cross-line pen settings, optional
            // line data and the meshes used in hidden-line processing.
            Math.Rectangle sh = ShapeOfLower;
            double depth = Depth;
            double tl = TrimLength;
            if (drawingSurface != null)
            {
                sh *= drawingSurface.TransformMatrix;
                sh *= drawingSurface.TransformScale;
                depth *= drawingSurface.TransformScale;
                tl *= drawingSurface.TransformScale;
            }

            bool trimRadiusType = TrimRadiusType && !Calc.IsNearZero(tl);

            HiddenEntityItem hItem = new HiddenEntityItem();
            hItem.HiddenLineInEntity = !HL_NotHiddenInEntity;
            hItem.Insulation = this.InsulationMesh;
            hItem.CrossLinePenColor = PenColor;
            hItem.CrossLinePenWidth = PenWidth;
            hItem.CrossLinePenPattern = PenPattern;

            // Line data is added only for a shown, non-hidden show part that takes part in
            // hidden-line processing, and only before the entity has finished it. The drawing
            // routine gets no hidden sink, so only the edges marked by GetDirectionFlag reach the
            // HiddenLine.
            if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
            {
                HiddenLine hidasLine = new HiddenLine();
                hidasLine.PenColor = PenColor;
                hidasLine.PenWidth = PenWidth;
                hidasLine.PenPattern = PenPattern;

                if (trimRadiusType == false)
                {
                    StraightDrawItem(hidasLine, null, sh, depth, tl);
                }
                else
                {
                    ArcDrawItem(hidasLine, null, sh, depth, tl);
                }

                hItem.HiddenLines.Add(hidasLine);


                short lHatchStyle = HatchStyle;
                if (lHatchStyle != 0)
                {
                    float lHatchPitch = HatchPitch;
                    HatchStyle hs = Application.HatchStyles.GetHatchStyle(lHatchStyle, lHatchPitch);
                    if (hs != null)
                    {
                        HiddenLine hidasLine2 = new HiddenLine();
                        hidasLine2.PenColor = this.PenColor;
                        hidasLine2.PenWidth = (short)(GetDrawingHatchPenWidth(hs, HatchWidth));
                        hidasLine2.PenPattern = 1;

                        Math.Rectangle sh2 = sh;
                        Math.Mesh mesh = CreateMesh(sh2, depth, tl, 0.0, trimRadiusType, Calc.DefaultDivideSetting);
                        GC.KeepAlive(this);

                        mesh.DeleteBackFace();
                        mesh.PurgeVertex();

                        hidasLine2.AddHatch(mesh, hs);
                        hItem.HiddenLines.Add(hidasLine2);
                    }
                }
            }

            // This mesh is built whatever happened above. Mesh is a reference type, so the same
            // object goes into every list chosen below, and a change made through one list is seen
            // through all of them.
            Math.Rectangle sh3 = sh;
            Math.Mesh mesh2 = CreateMesh(sh3, depth, tl, 0.0, trimRadiusType, Calc.DefaultDivideSetting);
            GC.KeepAlive(this);

            mesh2.DeleteBackFace();
            mesh2.PurgeVertex();

            //隠線用メッシュ
            if (!HL_NoneHideMesh)
            {
                hItem.HideMeshes.Add(mesh2);

                //すき間のメッシュ
                if (!this.HL_NoneGapHideMesh)
                {
                    // The gap mesh is made only for a positive entity gap. It uses CreateMesh's
                    // gap growth, giving a solid larger by gap on every side.
                    float hiddenEntityGap = hiddenEntity.Gap;
                    if (hiddenEntityGap > 0.0)
                    {
                        double gap = hiddenEntityGap;

                        Math.Rectangle sh4 = sh;
                        Math.Mesh mesh4 = CreateMesh(sh4, depth, tl, gap, trimRadiusType, Calc.DefaultDivideSetting);
                        GC.KeepAlive(this);

                        mesh4.DeleteBackFace();
                        mesh4.PurgeVertex();

                        hItem.GapHideMeshes.Add(mesh4);
                    }
                }
            }

            //クロス用メッシュ
            if (!HL_NoneCrossLineMesh)
            {
                hItem.CrossLineMeshes.Add(mesh2);
            }

            //登録用隠線メッシュ
            if (!HL_NoneHideMeshInEntity)
            {
                hItem.HideMeshesInEntity.Add(mesh2);
            }

            //登録用クロス用メッシュ
            if (!HL_NoneCrossLineMeshInEntity)
            {
                hItem.CrossLineMeshesInEntity.Add(mesh2);
            }

            //八角柱
            hiddenEntity.Add(hItem);
        }

        /// <summary>
        /// 描画用のアイテムをShadingEntityに追加します。
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            // Uses the stored, untransformed shape. Vertices 0 and 1 are the base and top centers,
            // followed by the base ring with the reversed Normal and the top ring with the top's
            // Normal. The base cap's normals therefore point away from the top.
            if (!NoneShowPart && !HideShowPart)
            {
                ShadingItem item = new ShadingItem();

                item.Color = CGColor;
                item.AlphaType = ShadingAlphaType;

                PointArray pointsOfLower = new PointArray();//底面の点
                PointArray pointsOfUpper = new PointArray();//天面の点

                if (TrimRadiusType == false)
                {
                    GetPoints(ShapeOfLower, Depth, TrimLength, pointsOfLower);
                }
                else
                {
                    // Rounded corners here use the shading divide setting rather than the default
                    // one used for meshes elsewhere, so shading and line output can have different
                    // point counts.
                    DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;
                    double trimLength = TrimLength;
                    double depth = Depth;
                    Math.Rectangle shapeOfLower = ShapeOfLower;
                    PointArray normals = new PointArray();//法線

                    GetPointsForRadiusType(shapeOfLower, depth, trimLength, divideSetting, ref pointsOfLower, ref normals);
                }

                pointsOfUpper.Copy(pointsOfLower);

                Math.Point normal = ShapeOfLower.Normal * Depth;
                pointsOfUpper.Move(normal);

                Math.Point norMal = ShapeOfLower.Normal;
                norMal.Reverse();
                item.AddVertex(ShapeOfLower.Center, norMal);
                item.AddVertex(ShapeOfUpper.Center, ShapeOfUpper.Normal);

                item.AddVertex(pointsOfLower, norMal);
                item.AddVertex(pointsOfUpper, ShapeOfUpper.Normal);

                //底面
                if (HideShapeOfLower == false)
                {
                    item.AddTriangleCircle(0, 2, (short)pointsOfLower.Count);
                }

                //天面
                if (HideShapeOfUpper == false)
                {
                    short pointsOfUpperCount = (short)pointsOfUpper.Count;
                    item.AddTriangleCircle(1, (short)(2 + pointsOfLower.Count), pointsOfUpperCount);
                }

                // For the straight wall, each of the eight sides and cuts gets its own four
                // vertices: lower i, lower i+1, upper i+1, upper i, with the last one wrapping
                // back to index 0. These are new vertices rather than the ring vertices, so flat
                // faces do not share vertices along their common wall edges.
                if (TrimRadiusType == false)
                {
                    //側面
                    int plCount = pointsOfLower.Count;
                    PointArray pointsOfWall = new PointArray();//側面頂点

                    for (int i = 0; i < plCount; i++)
                    {
                        int nextIndex = i + 1;
                        if (nextIndex == plCount)
                        {
                            nextIndex = 0;
                        }

                        //右下
                        Math.Point p1 = pointsOfLower[i];
                        pointsOfWall.Add(p1);

                        //左下
                        Math.Point p2 = pointsOfLower[nextIndex];
                        pointsOfWall.Add(p2);

                        //左上
                        Math.Point p3 = pointsOfUpper[nextIndex];
                        pointsOfWall.Add(p3);

                        //右上
                        Math.Point p4 = pointsOfUpper[i];
                        pointsOfWall.Add(p4);
                    }

                    // The wall vertices start at the current vertex count. Example: with the two
                    // centers and two eight-point rings as the only vertices so far, this is 18,
                    // giving quads at 18 to 21, 22 to 25, and so on up to 46 to 49.
                    int vertexCount = item.VertexCount;

                    Math.Point note = Math.Point.Empty;

                    // All wall vertices are added with Math.Point.Empty as their normal.
                    item.AddVertex(pointsOfWall, note);

                    int nextWallIndex = vertexCount + 2;
                    int plWCount = pointsOfWall.Count;

                    // nextWallIndex runs two ahead of each quad's first vertex, so every
                    // AddTriangle call receives four consecutive indices. The loop stops after
                    // pointsOfWall.Count vertices (32 for eight sides), that is after eight calls.
                    for (; nextWallIndex - 2 - vertexCount < plWCount; nextWallIndex += 4)
                    {
                        item.AddTriangle((short)(nextWallIndex - 2), (short)(nextWallIndex - 1), (short)nextWallIndex, (short)(nextWallIndex + 1));
                    }
                }
                else
                {
                    // For the rounded wall, the arc points are computed again together with their
                    // radial normals. They are added once at the base and once lifted by Normal *
                    // Depth, with the same normals, and AddTriangleLoop joins the two rings.
                    PointArray pointsOfLower2 = new PointArray();//底面の点
                    PointArray normals = new PointArray();//側面の法線

                    double trimLength = TrimLength;
                    double depth = Depth;
                    Math.Rectangle shapeOfLower = ShapeOfLower;

                    GetPointsForRadiusType(shapeOfLower, depth, trimLength, Application.ShadingSettings.DivideSetting, ref pointsOfLower2, ref normals);

                    int vertexCount = item.VertexCount;
                    item.AddVertex(pointsOfLower2, normals);

                    Math.Point normal2 = ShapeOfLower.Normal * Depth;
                    pointsOfLower2.Move(normal2);

                    item.AddVertex(pointsOfLower2, normals);

                    short count2 = (short)pointsOfLower2.Count;
                    item.AddTriangleLoop((short)vertexCount, (short)(pointsOfLower2.Count + vertexCount), count2);
                }

                // Edge lines are added when the material type asks for them. Each shown cap ring
                // gets a line loop (from index 2 and from 2 + n). Straight cuts also get a
                // vertical line from ring vertex 2 + i to 2 + n + i.
                if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                {
                    //底面
                    if (HideShapeOfLower == false)
                    {
                        item.AddLineLoop(2, (short)pointsOfLower.Count);
                    }

                    //天面
                    if (HideShapeOfUpper == false)
                    {
                        short pointsOfUpperCount = (short)pointsOfUpper.Count;
                        item.AddLineLoop((short)(2 + pointsOfLower.Count), pointsOfUpperCount);
                    }

                    if (TrimRadiusType == false)
                    {
                        //側面
                        int plCount = pointsOfLower.Count;

                        for (int i = 0; i < plCount; i++)
                        {
                            item.AddLine((short)(2 + i), (short)(pointsOfLower.Count + 2 + i));
                        }
                    }
                }

                item.ReCalcNormal(true);

                shadingEntity.Add(item);
            }
        }

        /// <summary>
        /// 2次元情報に分解します
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            // Returns an empty list when the bounding box lies fully outside
            // explode2DSettings.Range. Otherwise lines, hatching and paint are generated from the
            // untransformed shape into PrimitiveCreator sinks, and each created primitive is
            // exploded in turn with no envelope, its results appended to the returned list.
            PrimitiveList returnValue = new PrimitiveList();

            Box bounds = this.GetBoundingBox();

            Math.Rectangle.ContainsRes r = explode2DSettings.Range.Contains3D(bounds);
            if (r == Math.Rectangle.ContainsRes.OutSide)
            {
                return returnValue;
            }

            Boolean trimRadiusType = this.TrimRadiusType;
            Double trimLength = this.TrimLength;
            Double depth = this.Depth;
            Math.Rectangle shapeOfLower = this.ShapeOfLower;

            //線種
            if (!this.NoneShowPart)
            {
                // Lines and hatching are produced only for a visible show part outside paint-only
                // mode. They are skipped once hidden lines are finished, unless this primitive
                // opts out of hidden-line processing, and HL_NoneHiddenLine is copied to each
                // created primitive before it is exploded.
                if (!this.HideShowPart && !explode2DSettings.PaintOnly)
                {
                    if (!(explode2DSettings.FinishedHiddenLine && !this.HL_NoneHiddenLine))
                    {
                        PrimitiveCreator pc = new PrimitiveCreator();

                        pc.PenColor = this.PenColor;
                        pc.PenWidth = this.PenWidth;
                        pc.PenPattern = this.PenPattern;

                        if (trimRadiusType == false)
                        {
                            this.StraightDrawItem(pc, null, shapeOfLower, depth, trimLength);
                        }
                        else
                        {
                            this.ArcDrawItem(pc, null, shapeOfLower, depth, trimLength);
                        }

                        foreach (Primitive p in pc.List)
                        {
                            p.HL_NoneHiddenLine = this.HL_NoneHiddenLine;

                            PrimitiveList insidePrimitiveList = p.Explode2D(explode2DSettings, (EnvelopeData)null);
                            returnValue.AddRange(insidePrimitiveList);
                        }

                        //ハッチングパターン
                        short hatchStyle = this.HatchStyle;
                        if (hatchStyle != 0)
                        {
                            float hatchPitch = this.HatchPitch;
                            HatchStyle hs = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);

                            if (hs != null)
                            {
                                PrimitiveCreator pc2 = new PrimitiveCreator();

                                Boolean tfTrimRadiusType = trimRadiusType;
                                Double tfTrimLength = trimLength;
                                Double tfDepth = depth;
                                Math.Rectangle tfShapeOfLower = shapeOfLower;

                                Math.Mesh mesh = this.CreateMesh(tfShapeOfLower, tfDepth, tfTrimLength, 0.0, tfTrimRadiusType, Calc.DefaultDivideSetting);
                                GC.KeepAlive(this);

                                mesh.DeleteBackFace();
                                mesh.PurgeVertex();

                                pc2.PenColor = this.PenColor;
                                pc2.PenWidth = (short)(GetDrawingHatchPenWidth(hs, HatchWidth));
                                pc2.PenPattern = 1;
                                pc2.AddHatch(mesh, hs);

                                foreach (Primitive p in pc2.List)
                                {
                                    p.HL_NoneHiddenLine = this.HL_NoneHiddenLine;

                                    PrimitiveList insidePrimitiveList = p.Explode2D(explode2DSettings, (EnvelopeData)null);
                                    returnValue.AddRange(insidePrimitiveList);
                                }
                            }
                        }
                    }
                }
            }

            //ペイントデータ
            if (this.ShowPaint && (!explode2DSettings.NonePaint || this.AlwaysPaint))
            {
                // Paint is produced when ShowPaint is set and painting is not switched off, or
                // when always-paint overrides that; it is skipped in paint-only mode for
                // always-paint primitives.
                if (!(explode2DSettings.PaintOnly && this.AlwaysPaint))
                {
                    PrimitiveCreator pc2 = new PrimitiveCreator();

                    pc2.PenColor = this.PenColor;
                    pc2.AlphaPaint = this.AlphaPaint;
                    pc2.AlwaysPaint = this.AlwaysPaint;

                    Boolean tfTrimRadiusType = trimRadiusType;
                    Double tfTrimLength = trimLength;
                    Double tfDepth = depth;
                    Math.Rectangle tfShapeOfLower = shapeOfLower;

                    Math.Mesh mesh = this.CreateMesh(tfShapeOfLower, tfDepth, tfTrimLength, 0.0, tfTrimRadiusType, Calc.DefaultDivideSetting);
                    GC.KeepAlive(this);

                    mesh.DeleteBackFace();
                    mesh.PurgeVertex();

                    if (mesh != null)
                    {
                        pc2.AddPaint(mesh);
                    }

                    foreach (Primitive p in pc2.List)
                    {
                        PrimitiveList insidePrimitiveList = p.Explode2D(explode2DSettings, (EnvelopeData)null);
                        returnValue.AddRange(insidePrimitiveList);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 測定点を追加する
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            // Adds the base center, the top center, their midpoint and all eight lower and upper
            // outline points. It also adds lines along each outline edge and each vertical edge.
            // With eight points this makes 19 points and 24 lines: 7 loop passes of 3 lines, plus
            // 3 closing lines through indices 7 and 0.
            PointArray pointsOfLower = new PointArray();
            PointArray pointsOfUpper = new PointArray();

            GetPoints(ShapeOfLower, Depth, TrimLength, pointsOfLower);
            pointsOfUpper.Copy(pointsOfLower);

            Math.Point upperShapeOfLowerMove = ShapeOfLower.Normal * Depth;
            pointsOfUpper.Move(upperShapeOfLowerMove);

            Math.Point sp = ShapeOfLower.Center;
            Math.Point shapeOfLowerNormalMul = ShapeOfLower.Normal * Depth;
            Math.Point ep = ShapeOfLower.Center + shapeOfLowerNormalMul;

            // The count checks keep index i + 1 and the closing segment within the array;
            // GetPoints supplies eight points.
            if (pointsOfLower.Count > 1)
            {
                searchPoints.AddPrimitivePoint(sp, drawingSurface);
                searchPoints.AddPrimitivePoint(ep, drawingSurface);

                Math.Point m = (sp + ep) * 0.5;

                searchPoints.AddPrimitivePoint(m, drawingSurface);

                //底面-天面を結ぶ直線
                for (int i = 0; i < pointsOfLower.Count; i++)
                {
                    Math.Point lowerPoint = pointsOfLower[i];
                    searchPoints.AddPrimitivePoint(lowerPoint, drawingSurface);
                    Math.Point upperPoint = pointsOfUpper[i];
                    searchPoints.AddPrimitivePoint(upperPoint, drawingSurface);
                }

                //上面と底面の直線
                for (int i = 0; i < (pointsOfLower.Count - 1); i++)
                {
                    Math.Point s = pointsOfLower[i];
                    Math.Point p = pointsOfLower[i + 1];

                    Math.Line lowerLine = new Math.Line(s, p);

                    searchPoints.AddPrimitiveLine(lowerLine, drawingSurface);

                    Math.Point s2 = pointsOfUpper[i];
                    Math.Point p2 = pointsOfUpper[i + 1];

                    Math.Line upperLine = new Math.Line(s2, p2);

                    searchPoints.AddPrimitiveLine(upperLine, drawingSurface);
                    Math.Point s3 = pointsOfLower[i];
                    Math.Point sp3 = pointsOfUpper[i];
                    Math.Line ridgeLine = new Math.Line(s3, sp3);
                    searchPoints.AddPrimitiveLine(ridgeLine, drawingSurface);
                }

                if (pointsOfLower.Count > 2)
                {
                    int lastIndex = pointsOfLower.Count - 1;
                    Math.Point s2 = pointsOfLower[0];
                    Math.Point p2 = pointsOfLower[lastIndex];

                    Math.Line lowerLine = new Math.Line(p2, s2);
                    searchPoints.AddPrimitiveLine(lowerLine, drawingSurface);

                    Math.Point s = pointsOfUpper[0];
                    Math.Point p = pointsOfUpper[lastIndex];

                    Math.Line upperLine = new Math.Line(p, s);
                    searchPoints.AddPrimitiveLine(upperLine, drawingSurface);

                    Math.Point p3 = pointsOfUpper[lastIndex];
                    Math.Point s3 = pointsOfLower[lastIndex];
                    Math.Line ridgeLine = new Math.Line(s3, p3);
                    searchPoints.AddPrimitiveLine(ridgeLine, drawingSurface);
                }
            }
        }

        /// <summary>
        /// 内部情報をXY平面へ移動
        /// </summary>
        public override void Move(Math.Point vector)
        {
            // Only the base rectangle moves; every other point is derived from it, so the whole
            // solid follows.
            ShapeOfLower.Move(vector);
        }

        /// <summary>
        /// 内部情報をmat行列で回転
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            // Rotating the base also turns its Normal, which carries the top face and the Depth
            // direction along.
            ShapeOfLower.Rotate(mat);
        }

        /// <summary>
        /// 内部情報を拡大縮小
        /// </summary>
        public override void Scale(double scale)
        {
            // Besides the rectangle, the trim length and depth are scaled too, so the cuts and the
            // height keep their proportions.
            ShapeOfLower.Scale(scale);

            TrimLength = TrimLength * scale;
            Depth = Depth * scale;
        }

        /// <summary>
        /// 内部情報をそれぞれ、反転
        /// </summary>
        public override void Reverse(bool x, bool y, bool z)
        {
            // Only the base rectangle is reversed; Depth and TrimLength keep their values.
            ShapeOfLower.Reverse(x, y, z);
        }

        /// <summary>
        /// バウンディングボックスを取得
        /// </summary>
        public override Box GetBoundingBox()
        {
            // The box uses the full rectangle size and Depth with the base frame; the corner cuts
            // only remove material, so they are not subtracted.
            Box returnValue = new Box();

            returnValue.Width = ShapeOfLower.Width;
            returnValue.Height = ShapeOfLower.Height;
            returnValue.Depth = Depth;

            returnValue.Center = ShapeOfLower.Center;
            returnValue.Normal = ShapeOfLower.Normal;
            returnValue.Vector = ShapeOfLower.Vector;

            return returnValue;
        }

        /// <summary>
        /// パラメータを取得
        /// </summary>
        /// <param name="targetName">XMLタグ名頭語</param>
        /// <param name="parameter">戻り値</param>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            //ペンカラー
            short lpenColor = this.PenColor;
            // Writes each setting under the prefix plus a fixed name, and SetParameter reads back
            // the same keys. TrimRadiusType is not part of this set; it is carried by Copy and by
            // Read and Write.
            parameter.SetValue<short>(targetName + "PenColor", lpenColor);

            //ペン幅
            short lpenWidth = this.PenWidth;
            parameter.SetValue<short>(targetName + "PenWidth", lpenWidth);

            //ペンパターン
            short lpenPattern = this.PenPattern;
            parameter.SetValue<short>(targetName + "PenPattern", lpenPattern);

            //ハッチングパターン
            short lhatchStyle = this.HatchStyle;
            parameter.SetValue<short>(targetName + "HatchStyle", lhatchStyle);

            //ハッチングピッチ
            float lhatchPitch = this.HatchPitch;
            parameter.SetValue<float>(targetName + "HatchPitch", lhatchPitch);

            //ハッチング幅
            short lhatchWidth = this.HatchWidth;
            parameter.SetValue<short>(targetName + "HatchWidth", lhatchWidth);

            //色
            uint lcgColor = this.CGColor;
            parameter.SetValue<uint>(targetName + "CGColor", lcgColor);

            //底面非表示
            bool lhideShapeOfLower = HideShapeOfLower;
            parameter.SetValue<bool>(targetName + "HideShapeOfLower", lhideShapeOfLower);

            //天面非表示
            bool lhideShapeOfUpper = HideShapeOfUpper;
            parameter.SetValue<bool>(targetName + "HideShapeOfUpper", lhideShapeOfUpper);

            //中心
            parameter.SetValue<Math.Point>(targetName + "Center", ShapeOfLower.Center);
            //法線ベクトル
            parameter.SetValue<Math.Point>(targetName + "Normal", ShapeOfLower.Normal);
            //ベクトル
            parameter.SetValue<Math.Point>(targetName + "Vector", ShapeOfLower.Vector);
            //幅
            double lw = ShapeOfLower.Width;
            parameter.SetValue<double>(targetName + "Width", lw);

            //高さ
            double lh = ShapeOfLower.Height;
            parameter.SetValue<double>(targetName + "Height", lh);

            //面取り長さ
            double ltrimLength = TrimLength;
            parameter.SetValue<double>(targetName + "TrimLength", ltrimLength);

            //押し出し長さ
            double ldepth = Depth;
            parameter.SetValue<double>(targetName + "Depth", ldepth);
        }

        /// <summary>
        /// パラメータを設定
        /// </summary>
        /// <param name="targetName">XMLタグ名頭語</param>
        /// <param name="parameter">パラメータ</param>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            //ペンカラー
            parameter.GetValue(targetName + "PenColor", ref this.PenColor);

            //ペン幅
            parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);

            //ペンパターン
            parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);

            //ハッチングパターン
            parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);

            //ハッチングピッチ
            parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);

            //ハッチング幅
            parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);

            //色
            parameter.GetValue(targetName + "CGColor", ref this.CGColor);

            //底面非表示
            parameter.GetValue(targetName + "HideShapeOfLower", ref this.HideShapeOfLower);

            //天面非表示
            parameter.GetValue(targetName + "HideShapeOfUpper", ref this.HideShapeOfUpper);

            //中心
            parameter.GetValue(targetName + "Center", ref this.ShapeOfLower.Center);

            //法線ベクトル
            parameter.GetValue(targetName + "Normal", ref this.ShapeOfLower.Normal);

            //ベクトル
            parameter.GetValue(targetName + "Vector", ref this.ShapeOfLower.Vector);

            //幅
            parameter.GetValue(targetName + "Width", ref this.ShapeOfLower.Width);

            //高さ
            parameter.GetValue(targetName + "Height", ref this.ShapeOfLower.Height);

            //面取り長さ
            parameter.GetValue(targetName + "TrimLength", ref this.TrimLength);

            //押し出し長さ
            parameter.GetValue(targetName + "Depth", ref this.Depth);
        }

        /// <summary>
        /// パラメータを取得
        /// </summary>
        /// <param name="targetName">XMLタグ名頭語</param>
        /// <param name="parameter">戻り値</param>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            //中心
            parameter.SetValue<Math.Point>(targetName + "Center", ShapeOfLower.Center);
        }

        /// <summary>
        /// UCSパラメータを取得
        /// </summary>
        /// <param name="vectorBaseAxis">ローカル座標</param>
        /// <param name="parameter">戻り値</param>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
            // The primitive's own X, Y and Z axes are Vector, YVector and Normal. GetNearAxis
            // picks the one nearest the requested axis, and only that dimension (Width, Height or
            // Depth) is written; any other result writes nothing.
            Math.Point[] primitiveAxisSet = new Math.Point[3];
            primitiveAxisSet[0] = ShapeOfLower.Vector;
            primitiveAxisSet[1] = ShapeOfLower.YVector;
            primitiveAxisSet[2] = ShapeOfLower.Normal;

            Primitive.ParameterAxis resAxis = GetNearAxis(axis, vectorBaseAxis, primitiveAxisSet);
            switch (resAxis)
            {
                case Primitive.ParameterAxis.X:
                    {
                        //幅
                        double w = ShapeOfLower.Width;
                        parameter.SetValue<double>(targetName + "Width", w);
                        break;
                    }
                case Primitive.ParameterAxis.Y:
                    {
                        //高さ
                        double h = ShapeOfLower.Height;
                        parameter.SetValue<double>(targetName + "Height", h);
                        break;
                    }
                case Primitive.ParameterAxis.Z:
                    {
                        //厚み
                        double dp = Depth;
                        parameter.SetValue<double>(targetName + "Depth", dp);
                        break;
                    }
            }
        }

        /// <summary>
        /// ペンの色を返す
        /// </summary>
        /// <returns>ペンの色</returns>
        public override short GetPenColor()
        {
            // These Get and Set accessors for pen, hatch and CG color read or write the public
            // fields directly, with no range checks.
            return PenColor;
        }

        /// <summary>
        /// ペン幅を返す
        /// </summary>
        /// <returns>ペン幅</returns>
        public override short GetPenWidth()
        {
            return PenWidth;
        }

        /// <summary>
        /// ペンパターンを返す
        /// </summary>
        /// <returns>ペンパターン</returns>
        public override short GetPenPattern()
        {
            return PenPattern;
        }

        /// <summary>
        /// ハッチスタイルを返す
        /// </summary>
        /// <returns>ハッチスタイル</returns>
        public override short GetHatchStyle()
        {
            return HatchStyle;
        }

        /// <summary>
        /// ハッチピッチを返す
        /// </summary>
        /// <returns>ハッチピッチ</returns>
        public override float GetHatchPitch()
        {
            return HatchPitch;
        }

        /// <summary>
        /// ハッチスタイルの線幅を返す
        /// </summary>
        /// <returns></returns>
        public override short GetHatchWidth()
        {
            return HatchWidth;
        }

        /// <summary>
        /// CG色を返す
        /// </summary>
        /// <returns>CG色</returns>
        public override uint GetCGColor()
        {
            return CGColor;
        }

        /// <summary>
        /// ペンの色を設定する
        /// </summary>
        /// <returns>ペンの色</returns>
        public override void SetPenColor(short penColor)
        {
            PenColor = penColor;
        }

        /// <summary>
        /// ペン幅を設定する
        /// </summary>
        /// <returns>ペン幅</returns>
        public override void SetPenWidth(short penWidth)
        {
            PenWidth = penWidth;
        }

        /// <summary>
        /// ペンパターンを設定する
        /// </summary>
        /// <returns>ペンパターン</returns>
        public override void SetPenPattern(short penPattern)
        {
            PenPattern = penPattern;
        }

        /// <summary>
        /// ハッチスタイルを設定する
        /// </summary>
        /// <returns>ハッチスタイル</returns>
        public override void SetHatchStyle(short hatchStyle)
        {
            HatchStyle = hatchStyle;
        }

        /// <summary>
        /// ハッチピッチを設定する
        /// </summary>
        /// <returns>ハッチピッチ</returns>
        public override void SetHatchPitch(float hatchPitch)
        {
            HatchPitch = hatchPitch;
        }

        /// <summary>
        /// ハッチスタイルの線幅を設定する
        /// </summary>
        /// <returns></returns>
        public override void SetHatchWidth(short hatchWidth)
        {
            HatchWidth = hatchWidth;
        }

        /// <summary>
        /// CG色を設定する
        /// </summary>
        /// <returns>CG色</returns>
        public override void SetCGColor(uint cgColor)
        {
            CGColor = cgColor;
        }

        /// <summary>
        /// そのパラメータで作成したサーフェースモデルのシェイプがIFCで定義できるものであることを示します
        /// </summary>
        /// <returns>定義できるものなら true をかえす</returns>
        public override bool IsIfcSurfaceModelShape()
        {
            // Returns true when any of width, height or depth is below 0.1, and false otherwise.
            // For example, Width 0.05 with the other sizes at 10 returns true, and a negative
            // Depth also counts as below 0.1.
            if (ShapeOfLower.Width < 0.1 || ShapeOfLower.Height < 0.1 || Depth < 0.1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// プリミティブの基準点を返す
        /// </summary>
        /// <returns>基準点</returns>
        public override Math.Point GetBasePoint()
        {
            // The base center serves as the reference point; it is the value Move shifts and
            // GetParametricPointParameter reports.
            return ShapeOfLower.Center;
        }

        /// <summary>
        /// 指定したプリミティブと形状が近いかを判定する
        /// </summary>
        /// <returns>近い場合は true</returns>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            // Compares geometry only: type, corner style, base rectangle, trim length and depth,
            // each within epsilon. Pen, hatch, color and face visibility settings are not
            // compared.
            OctagonPrism primitiveStart = primitive as OctagonPrism;
            if (primitiveStart == null)
            {
                //変換できないならfalse
                return false;
            }

            if (TrimRadiusType != primitiveStart.TrimRadiusType)
            {
                return false;
            }

            if (!ShapeOfLower.IsNear(primitiveStart.ShapeOfLower, epsilon))
            {
                return false;
            }

            if (!Calc.IsNearValue(TrimLength, primitiveStart.TrimLength, epsilon))
            {
                return false;
            }

            if (!Calc.IsNearValue(Depth, primitiveStart.Depth, epsilon))
            {
                return false;
            }

            return true;
        }
        #endregion public method
    }
}
