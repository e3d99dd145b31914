/*
 * Builds the 3D display primitives for the rack family of ElRack, chiefly busducts and ducts, and
 * answers WH dimension queries. GetPrimitivesBusduct and GetPrimitivesDuct both call
 * GetPrimitivesRouteBox. That method clips the straight run from items[1] to items[2] against the
 * viewport and passes each remaining piece through AddPrimitivesClipMarks to trim its ends and add
 * cut marks. It then emits one RackWidth by RackHeight cube per piece. The busduct path adds
 * connection cover cubes at connected ends, sized by GetBusductBaseCube and placed along
 * GetBusductCubeLine. GetWHLength checks two linked points against planes set half a section size
 * either side of items[1].
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Shading;
using static ValleLia.Application;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// ラック、ダクトのクラスです。
    /// </summary>
    public partial class ElRack
        : ElRackParts
            , IModifyOnAxis
            , IRoute
            , IMeasureWHNotation
            , IDordeNoExport
    {
        #region IMeasureWHNotation メンバ

        /// <summary>
        /// WH寸法情報を取得します。
        /// </summary>
        /// <param name="linkedPointName0">リンク要素のポイント名0</param>
        /// <param name="linkedPointName1">リンク要素のポイント名1</param>
        /// <param name="vector">方向ベクトル</param>
        /// <param name="wLength">W寸法</param>
        /// <param name="hLength">H寸法</param>
        /// <returns>取得結果</returns>
        public virtual bool GetWHLength(string linkedPointName0, string linkedPointName1, Point vector, ref double wLength,
            ref double hLength)
        {
            // Reused as the text buffer for both parameter lookups; each successful GetParameter
            // overwrites it before Point.Parse reads it.
            string uid;

            // Only these four entity types take part; any other type returns false and leaves
            // wLength and hLength unchanged.
            if (this.EntityType == "Facility.ElRack.Rack" ||
                this.EntityType == "Facility.ElRack.Duct" ||
                this.EntityType == "Facility.ElRack.Laceway" ||
                this.EntityType == "Facility.ElRack.Busduct")
            {
            }
            else
            {
                return false;
            }

            // 垂直方向
            if (vector.IsParallel(this.YVector))
            {
                // Along YVector the reported W is RackWidth and H is RackHeight. The two planes
                // sit half the width either side of items[1].Point, e.g. RackWidth 300 puts them
                // 150 above and 150 below.
                double w = this.RackWidth;
                double h = this.RackHeight;

                double topLength = w * 0.5;

                Plane topPlane = new Plane();
                topPlane.Normal = this.YVector;
                var topPoint = topPlane.Normal * topLength;
                topPlane.Point = this.items[1].Point + topPoint;

                Plane bottomPlane = new Plane();
                bottomPlane.Normal = -this.YVector;
                var bottomPoint = bottomPlane.Normal * topLength;
                bottomPlane.Point = this.items[1].Point + bottomPoint;

                uid = null;
                // Either linked point name that GetParameter cannot resolve ends the query with
                // false before any plane test.
                if (!GetParameter(linkedPointName0, ref uid))
                {
                    return false;
                }
                Point ret0 = Point.Parse(uid);
                if (!GetParameter(linkedPointName1, ref uid))
                {
                    return false;
                }
                Point ret1 = Point.Parse(uid);

                // The two points must lie one on each plane, in either order. Only then are the
                // ref outputs written; otherwise they keep the caller's values.
                if (( topPlane.Contains(ret0) && bottomPlane.Contains(ret1)) ||
                    ( topPlane.Contains(ret1) && bottomPlane.Contains(ret0)))
                {
                    wLength = w;
                    hLength = h;
                    return true;
                }

                return false;

            }
            else if (vector.IsParallel(this.Normal))
            {
                // Along Normal the roles swap. The planes are offset by half of RackHeight, e.g.
                // 200 gives ±100, and the reported W is RackHeight while H is RackWidth.
                double w = this.RackHeight;
                double h = this.RackWidth;

                double topLength = w * 0.5;
                Plane topPlane = new Plane();
                topPlane.Normal = this.Normal;
                var topPoint = topPlane.Normal * topLength;
                topPlane.Point = this.items[1].Point + topPoint;

                Plane bottomPlane = new Plane();
                bottomPlane.Normal = -this.Normal;
                var bottomPoint = bottomPlane.Normal * topLength;
                bottomPlane.Point = this.items[1].Point + bottomPoint;

                uid = null;
                if (!GetParameter(linkedPointName0, ref uid))
                {
                    return false;
                }
                Point ret0 = Point.Parse(uid);
                if (!GetParameter(linkedPointName1, ref uid))
                {
                    return false;
                }
                Point ret1 = Point.Parse(uid);

                if ((topPlane.Contains(ret0) && bottomPlane.Contains(ret1)) ||
                    (topPlane.Contains(ret1) && bottomPlane.Contains(ret0)))
                {
                    wLength = w;
                    hLength = h;
                    return true;
                }

                return false;
            }

            // A vector parallel to neither YVector nor Normal gives no measurement.
            return false;
        }
        #endregion


        #region 表示線分の抽出

        /// <summary>
        /// 表示線分のクリップリストを基にプリミティブリストを作成します。
        /// </summary>
        /// <param name="primitives">プリミティブリスト</param>
        /// <param name="busductWidth">幅</param>
        /// <param name="rev">反転表示フラグ</param>
        /// <param name="dispLine">表示線分</param>
        /// <param name="clipDispLine">クリップ線分</param>
        /// <param name="item1">アイテム1</param>
        /// <param name="item2">アイテム2</param>
        /// <param name="sEdge">始点のエッジ状態</param>
        /// <param name="eEdge">終点のエッジ状態</param>
        /// <param name="clipMark">クリップマーク表示フラグ</param>
        /// <param name="clipNo">クリップ番号</param>
        /// <param name="drawingSurface">描画サーフェス</param>
        /// <param name="viewNormal">ビュー位置法線ベクトル</param>
        /// <param name="colorList">色のリスト</param>
        /// <param name="clipMarkVisibleList">クリップマーク表示リスト</param>
        /// <returns>
        /// true : クリップ成功
        /// false : クリップ失敗
        /// </returns>
        private bool AddPrimitivesClipMarks(Primitives.Primitives primitives, double busductWidth, bool rev,
            ref Line dispLine, Line clipDispLine, ChainedItem item1, ChainedItem item2, ref bool sEdge, ref bool eEdge,
            bool clipMark, int clipNo, IDrawingSurface drawingSurface,
            Point viewNormal, List<System.Drawing.Color> colorList, List<int> clipMarkVisibleList)
        {
            // The cut points start at the display line's own ends. An end already flagged as an
            // edge is first pulled in to the hide-mark point that the matching item computes for
            // the view direction.
            Point cutPoint0 = dispLine.S;
            Point cutPoint1 = dispLine.E;

            if (sEdge && item1 != null)
            {
                cutPoint0 = item1.GetHideMarkPoint(viewNormal, dispLine.S, busductWidth, rev);
            }

            if (eEdge && item2 != null)
            {
                cutPoint1 = item2.GetHideMarkPoint(viewNormal, dispLine.E, busductWidth, rev);
            }

            // 線分クリップ
            bool isClipS = false;
            // ClipOnLine reports whether clipDispLine overlaps dispLine and which ends it cut.
            // When it reports no overlap, dispLine and the edge flags stay unchanged and the
            // method returns false.
            bool isClipE = false;
            if (this.ClipOnLine(dispLine, clipDispLine, ref isClipS, ref isClipE))
            {
                // A cut start moves to the clip piece's start. sEdge is set to clipMark, so the
                // caller learns whether that end carries a mark.
                if (isClipS)
                {
                    cutPoint0 = clipDispLine.S;
                    sEdge = clipMark;

                    if (clipMark)
                    {
                        // The visibility list holds one bit mask per clip index, with 0x01 for the
                        // start mark and 0x02 for the end mark. A null list shows every mark, and
                        // an index at or past the list's count shows none.
                        if (clipMarkVisibleList == null ||
                            (clipNo < clipMarkVisibleList.Count && (clipMarkVisibleList[clipNo] & 0x01) == 0x01))
                        {
                            if (item1 != null)
                            {
                                // With a mark shown, the start is pulled back again from the clip
                                // point to item1's hide-mark point, leaving room for the mark
                                // shape.
                                cutPoint0 = item1.GetHideMarkPoint(viewNormal, clipDispLine.S, busductWidth, rev);
                            }

                            // Mark shapes are built at the clip point. When a color list is given
                            // it is indexed by clipNo, so it needs at least one entry per clip
                            // piece.
                            Primitives.Primitives shapePrimitives = this.GetPrimitivesDuctHideMarks(drawingSurface,
                                clipDispLine.S, false);
                            if (shapePrimitives != null)
                            {
                                foreach (string key in shapePrimitives.Keys)
                                {
                                    if (colorList != null)
                                    {
                                        shapePrimitives[key]
                                            .SetPenColor(colorList[clipNo]);
                                        shapePrimitives[key]
                                            .SetCGColor(colorList[clipNo]);
                                    }

                                    // Keys combine "clipS", the shape key and the clip number, so
                                    // marks from different pieces of the same run do not share a
                                    // key.
                                    primitives.Add(string.Format("clipS{0}{1}", key, clipNo),
                                        shapePrimitives[key]);
                                }
                            }
                        }
                    }
                }

                if (isClipE)
                {
                    // The end side mirrors the start side, with clipDispLine.E, item2, bit 0x02
                    // and "clipE" keys.
                    cutPoint1 = clipDispLine.E;
                    eEdge = clipMark;

                    if (clipMark)
                    {
                        if (clipMarkVisibleList == null ||
                            (clipNo < clipMarkVisibleList.Count && ((clipMarkVisibleList[clipNo] & 0x02) == 0x02)))
                        {
                            if (item2 != null)
                            {
                                cutPoint1 = item2.GetHideMarkPoint(viewNormal, clipDispLine.E, busductWidth, rev);
                            }

                            Primitives.Primitives shapePrimitives = this.GetPrimitivesDuctHideMarks(drawingSurface,
                                clipDispLine.E, false);
                            if (shapePrimitives != null)
                            {
                                foreach (string key in shapePrimitives.Keys)
                                {
                                    if (colorList != null)
                                    {
                                        shapePrimitives[key]
                                            .SetPenColor(colorList[clipNo]);
                                        shapePrimitives[key]
                                            .SetCGColor(colorList[clipNo]);
                                    }

                                    primitives.Add(string.Format("clipE{0}{1}", key, clipNo),
                                        shapePrimitives[key]);
                                }
                            }
                        }
                    }
                }

                // The trimmed piece is kept only if it still points along dispLine or has shrunk
                // to a point. For example, if hide-mark pull-ins pass each other so that cutPoint1
                // lies before cutPoint0, the component along the line is negative and the piece is
                // rejected without changing dispLine.
                Point d = cutPoint1 - cutPoint0;
                if (dispLine.Vector.ComponentsOfVector(d) > 0.0 || cutPoint1.IsNear(cutPoint0))
                {
                    dispLine.S = cutPoint0;
                    dispLine.E = cutPoint1;

                    return true;
                }
            }

            return false;
        }
        #endregion

        #region バスダクト用メソッド

        /// <summary>
        /// バスダクトの隠蔽ブロックを描画する為のキューブを生成します。
        /// </summary>
        private Cube GetBusductBaseCube()
        {
            // Both cover properties default to "0", so a missing or non-positive value returns
            // null and no connection cover is drawn.
            Cube result = null;
            double w = StringConvert.ToDouble(this.GetPropertyValue("接続部カバーの奥行", "0"));
            double h = StringConvert.ToDouble(this.GetPropertyValue("接続部カバーの幅", "0"));
            if (w > 0 && h > 0)
            {
                result = new Cube();
                // The cover depth property becomes the lower face's Width and the cover width
                // property becomes the cube Depth, which GetBusductCubeLine uses as the cover's
                // length along the run.
                result.ShapeOfLower.Width = w;
                result.Depth = h;

                // When the side cover size (default "100") exactly equals RackWidth, the face
                // height is RackHeight along YVector. Otherwise it is RackWidth along Normal. The
                // comparison is exact double equality.
                double sideSize = StringConvert.ToDouble(this.GetPropertyValue("サイドカバーサイズ", "100"));
                if (sideSize == this.RackWidth)
                {
                    result.ShapeOfLower.Height = this.RackHeight;
                    result.ShapeOfLower.Vector = this.YVector;
                }
                else
                {
                    result.ShapeOfLower.Height = this.RackWidth;
                    result.ShapeOfLower.Vector = this.Normal;
                }
            }

            return result;
        }
        /// <summary>
        /// 描画線分を生成します。
        /// </summary>
        /// <returns>線分</returns>
        private Line GetBusductCubeLine(ChainedItem item, double depth)
        {
            Line cubeline;

            // Flange-type edges get zero depth, which yields a zero-length line that
            // GetPrimitivesBusduct skips.
            if (item.IsBusDuctSSTEdgeFlangeType())
            {
                depth = 0;
            }

            // The line runs from the item point backwards against item.Vector by depth. For
            // example, a point at (0,0,0) with vector (1,0,0) and depth 50 gives a line to
            // (-50,0,0).
            Point endPoint = item.Vector * depth;
            Point basePoint = item.Point - endPoint;
            cubeline = new Line(item.Point, basePoint);
            return cubeline;
        }
        /// <summary>
        /// シェイプエリア(Edge)と上下限線からアイテムの接続関係を定義します。
        /// </summary>
        /// <param name="line1">ラインアイテム1</param>
        /// <param name="line2">ラインアイテム2</param>
        /// <param name="line">ラインアイテム(エッジ)</param>
        /// <param name="cubeline1">アイテム</param>
        /// <param name="cubeline2">比較アイテム</param>
        /// <param name="isSteelOfHTypeShapeOfLower">H型鋼の表示フラグ(下)</param>
        /// <param name="isSteelOfHTypeShapeOfUpper">H型鋼の表示フラグ(上)</param>
        /// <param name="isCube1ShapeOfUpper">Cubeの上側の表示フラグ</param>
        /// <param name="isCube2ShapeOfLower">Cubeの下側の表示フラグ</param>
        private void GetBusductAreaLines(Line line1, Line line2, ref Line line, ref Line cubeline1, ref Line cubeline2,
            ref bool isSteelOfHTypeShapeOfLower, ref bool isSteelOfHTypeShapeOfUpper, ref bool isCube1ShapeOfUpper, ref bool isCube2ShapeOfLower)
        {
            // ラインの向きを反対に
            Point a0 = line.Vector;
            // All three lines are turned to face the same way as line1, so the on-line tests below
            // compare ends in one direction. a0 keeps that reference direction for the final
            // check.
            if (!line1.Vector.IsSameDirection(a0))
            {
                line.Swap();
                line1.Swap();
                line2.Swap();
                a0 = line.Vector;
            }

            // 線分推定
            cubeline1 = Line.Empty;
            // Both outputs start empty and stay empty for any end that does not overlap its
            // straight segment.
            cubeline2 = Line.Empty;

            // STRAIGHTの始点が線上にある場合
            if (line1.IsOnLine(line.S))
            {
                // 終点も線上にあるから、線分はその線分上にある
                if (line1.IsOnLine(line.E))
                {
                    // When the whole line lies on line1, all of it goes to cubeline1 and nothing
                    // remains for the middle section.
                    cubeline1 = line;
                    line = Line.Empty;
                }
                else
                {
                    // 始点は線上にあるが、終点は線上にない
                    // 始点同士は線上にあるため、線分は終点同士を結ぶ線分にあることが確定する。
                    cubeline1.S = line.S;
                    // A partial overlap gives cubeline1 the span from line.S to line1.E, and the
                    // remainder starts at line1.E. The upper cube face and the lower H-steel flag
                    // for that side are cleared.
                    cubeline1.E = line1.E;
                    line.S = line1.E;
                    
                    // Cubeは下のみ
                    isCube1ShapeOfUpper = false;
                    isSteelOfHTypeShapeOfLower = false;
                }
            }

            // STRAIGHTの終点が線上にある場合
            if (line2.IsOnLine(line.S))
            {
                // This test uses line as already trimmed above. If line2 holds its start, the rest
                // goes to cubeline2.
                cubeline2 = line;
                line = Line.Empty;
            }
            else if (line2.IsOnLine(line.E))
            {
                // 終点は線上にあるが、始点は線上にない
                cubeline2.S = line2.E;
                // Otherwise line2 holds the end: cubeline2 spans line2.E to line.E and the
                // remainder ends at line2.E. The lower cube face and the upper H-steel flag are
                // cleared.
                cubeline2.E = line.E;
                line.E = line2.E;

                // Cubeは上のみ
                isCube2ShapeOfLower = false;
                isSteelOfHTypeShapeOfUpper = false;
            }

            // ラインの向きを調整
            Point a1 = line.Vector;
            // When both trims cross over so the remainder points backwards, nothing is left for
            // the middle section.
            if (!a1.IsSameDirection(a0))
            {
                line = Line.Empty;
            }
        }
        /// <summary>
        /// HTYPE型鋼のプリミティブを生成します。
        /// </summary>
        /// <remarks>
        /// バスダクトに接続された場合の表示処理を行います。
        /// </remarks>
        /// <param name="shapeBase">形鋼基本クラス</param>
        /// <param name="line">線分</param>
        /// <param name="isSteelOfHTypeShapeOfLower">H型鋼の表示フラグ(下)</param>
        /// <param name="isSteelOfHTypeShapeOfUpper">H型鋼の表示フラグ(上)</param>
        /// <returns>HTYPE型鋼のプリミティブ</returns>
        private SteelOfHType GetSteelOfHTypePrimitivesBusduct(SteelOfHType shapeBase, Line line, bool isSteelOfHTypeShapeOfLower, bool isSteelOfHTypeShapeOfUpper)
        {
            // Works on a clone, so the shared base shape keeps its settings across calls.
            SteelOfHType shape = shapeBase.Clone() as SteelOfHType;

            Point point;
            Point midPoint = line.Middle;
            // The base point is the line's midpoint raised by half of HeightA along the shape's
            // YVector, and the depth spans the whole line.
            shape.BasePoint = midPoint;
            point = shape.YVector * (shape.HeightA * 0.5);
            shape.BasePoint += point;
            shape.Depth = line.Length();
            shape.HideShapeOfLower = isSteelOfHTypeShapeOfLower;
            shape.HideShapeOfUpper = isSteelOfHTypeShapeOfUpper;

            return shape;
        }
        /// <summary>
        /// Cubeのプリミティブを生成します。
        /// </summary>
        /// <remarks>
        /// バスダクトに接続された場合の表示処理を行います。
        /// </remarks>
        /// <param name="cubeBase">直方体基本クラス</param>
        /// <param name="cubeline">分析用線</param>
        /// <param name="isCubeShapeOfLower">Cubeの下側の表示フラグ</param>
        /// <param name="isCubeShapeOfUpper">Cubeの上側の表示フラグ</param>
        /// <returns>ダクト用のCubeのプリミティブ</returns>
        private Cube GetCubePrimitivesBusduct(Primitives.Cube cubeBase,
            Line cubeline, bool isCubeShapeOfLower, bool isCubeShapeOfUpper)
        {
            // Cloned so the shared base cube from GetBusductBaseCube can be reused for both ends.
            Cube cube = cubeBase.Clone() as Cube;

            // The lower face is centred on the line start and faces along the line. With Depth set
            // to the line length, the cube covers exactly that line. The flags go straight into
            // the Hide properties, so false shows both faces.
            cube.ShapeOfLower.Center = cubeline.S;
            Point vectorV = cubeline.Vector;
            cube.ShapeOfLower.Normal = vectorV;
            cube.Depth = cubeline.Length();
            cube.HideShapeOfLower = isCubeShapeOfLower;
            cube.HideShapeOfUpper = isCubeShapeOfUpper;

            return cube;
        }

        /// <summary>
        /// プリミティブから下側左下エッジを求めます。
        /// </summary>
        /// <param name="primitive">プリミティブ</param>
        /// <returns>下側左下エッジ</returns>
        private Point GetLeftBottomPointOfLower(Cube primitive)
        {
            // Edge indices map the same way on both faces: 0 is right-top, 1 left-top, 2
            // left-bottom and 3 right-bottom.
            return primitive.ShapeOfLower.get_Edge(2);
        }

        /// <summary>
        /// プリミティブから下側左上エッジを求めます。
        /// </summary>
        /// <param name="primitive">プリミティブ</param>
        /// <returns>下側左上エッジ</returns>
        private Point GetLeftTopPointOfLower(Cube primitive)
        {
            return primitive.ShapeOfLower.get_Edge(1);
        }

        /// <summary>
        /// プリミティブから下側右下エッジを求めます。
        /// </summary>
        /// <param name="primitive">プリミティブ</param>
        /// <returns>下側右下エッジ</returns>
        private Point GetRightBottomPointOfLower(Cube primitive)
        {
            return primitive.ShapeOfLower.get_Edge(3);
        }

        /// <summary>
        /// プリミティブから下側右上エッジを求めます。
        /// </summary>
        /// <param name="primitive">プリミティブ</param>
        /// <returns>下側右上エッジ</returns>
        private Point GetRightTopPointOfLower(Cube primitive)
        {
            return primitive.ShapeOfLower.get_Edge(0);
        }

        /// <summary>
        /// プリミティブから上側左下エッジを求めます。
        /// </summary>
        /// <param name="primitive">プリミティブ</param>
        /// <returns>上側左下エッジ</returns>
        private Point GetLeftBottomPointOfUpper(Cube primitive)
        {
            Rectangle upRec = primitive.ShapeOfUpper;
            return upRec.get_Edge(2);
        }

        /// <summary>
        /// プリミティブから上側左上エッジを求めます。
        /// </summary>
        /// <param name="primitive">プリミティブ</param>
        /// <returns>上側左上エッジ</returns>
        private Point GetLeftTopPointOfUpper(Cube primitive)
        {
            Rectangle upRec = primitive.ShapeOfUpper;
            return upRec.get_Edge(1);
        }

        /// <summary>
        /// プリミティブから上側右下エッジを求めます。
        /// </summary>
        /// <param name="primitive">プリミティブ</param>
        /// <returns>上側右下エッジ</returns>
        private Point GetRightBottomPointOfUpper(Cube primitive)
        {
            Rectangle upRec = primitive.ShapeOfUpper;
            return upRec.get_Edge(3);
        }

        /// <summary>
        /// プリミティブから上側右上エッジを求めます。
        /// </summary>
        /// <param name="primitive">プリミティブ</param>
        /// <returns>上側右上エッジ</returns>
        private Point GetRightTopPointOfUpper(Cube primitive)
        {
            Rectangle upRec = primitive.ShapeOfUpper;
            return upRec.get_Edge(0);
        }

        /// <summary>
        /// プリミティブから右側中央ライン線を求めます。
        /// </summary>
        /// <param name="primitive">プリミティブ</param>
        /// <returns>ライン</returns>
        private Line GetOnLineRightCenter(Cube primitive)
        {
            Line lineMR;
            // Averages the right-top and right-bottom corners of each face. The result runs from
            // the lower face's right midpoint to the upper face's.
            Point upCenterR = (this.GetRightTopPointOfUpper(primitive) +
                               this.GetRightBottomPointOfUpper(primitive)) * 0.5;
            Point underCenterR = (this.GetRightTopPointOfLower(primitive) +
                                  this.GetRightBottomPointOfLower(primitive)) * 0.5;
            lineMR = new Line(underCenterR, upCenterR);
            return lineMR;
        }

        /// <summary>
        /// プリミティブから左側中央ライン線を求めます。
        /// </summary>
        /// <param name="primitive">プリミティブ</param>
        /// <returns>ライン</returns>
        private Line GetOnLineLeftCenter(Cube primitive)
        {
            Line lineMR;
            // Same as the right-side line, but built from the left corners (indices 1 and 2).
            Point upCenterR = (this.GetLeftTopPointOfUpper(primitive) +
                               this.GetLeftBottomPointOfUpper(primitive)) * 0.5;
            Point underCenterR = (this.GetLeftTopPointOfLower(primitive) +
                                  this.GetLeftBottomPointOfLower(primitive)) * 0.5;
            lineMR = new Line(underCenterR, upCenterR);
            return lineMR;
        }
        #endregion

        #region バスダクト・ダクトの形状

        /// <summary>
        /// 干渉チェック用のプリミティブ群を取得する（始点から終点までの断面の直方体）。
        /// </summary>
        private Primitives.Primitives GetPrimitivesInterference()
        {
            // Unlike the display path, this uses the whole run with no viewport clipping, so
            // interference checks see the full extent in one cube named "cube".
            ChainedItem item1 = this.items[1];
            ChainedItem item2 = this.items[2];
            Primitives.Primitives primitives = new Primitives.Primitives();
            Line line = new Line(item1.Point, item2.Point);

            Cube cube = new Cube();
            cube.ShapeOfLower.Normal = line.Vector;
            cube.ShapeOfLower.Vector = this.YVector;
            cube.ShapeOfLower.Center = item1.Point;
            cube.ShapeOfLower.Width = this.RackWidth;
            cube.ShapeOfLower.Height = this.RackHeight;
            cube.Depth = line.Length();
            primitives.Add("cube", cube);

            // Keeps this object reachable until the primitives are built and returned.
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// バスダクトのプリミティブ群を取得する。
        /// 見える区間ごとに断面の直方体を置き、接続した端には接続部カバーのブロックを置く。
        /// </summary>
        private Primitives.Primitives GetPrimitivesBusduct(IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped)
        {
            // The side cover width is passed on as the width used to place cut marks.
            Primitives.Primitives primitives = this.GetPrimitivesRouteBox(drawingSurface, clipCheck, ref clipped, this.BusductSideCoverWidth);
            Cube baseCube = this.GetBusductBaseCube();
            // When no piece is visible or the cover properties give no size, the result is just
            // the route box pieces.
            if (primitives.Count == 0 || baseCube == null)
            {
                return primitives;
            }

            // Items 1 and 2 are the two ends of the run. Only ends with ConnectEnd set get a
            // cover, keyed "cover1" or "cover2".
            for (short no = 1; no <= 2; no++)
            {
                ChainedItem item = this.items[no];
                if (item == null || !item.ConnectEnd)
                {
                    continue;
                }
                Line cubeline = this.GetBusductCubeLine(item, baseCube.Depth);
                // Flange-type ends give zero-length lines and are skipped here.
                if (Calc.IsNearZero(cubeline.Length()))
                {
                    continue;
                }
                primitives.Add("cover" + no, this.GetCubePrimitivesBusduct(baseCube, cubeline, false, false));
            }

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// ダクト（レースウェイ）のプリミティブ群を取得する。見える区間ごとに断面の直方体を置く。
        /// </summary>
        private Primitives.Primitives GetPrimitivesDuct(IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped)
        {
            // A duct has no side cover, so cut marks are placed with zero width.
            return this.GetPrimitivesRouteBox(drawingSurface, clipCheck, ref clipped, 0);
        }

        /// <summary>
        /// 始点から終点までを、ビューポートのクリップで残る区間ごとに断面（幅×高さ）の直方体にする。
        /// クリップで切れた端にはクリップマークを付け、その端の面は閉じない。
        /// </summary>
        /// <param name="sideCoverWidth">バスダクトのサイドカバーの幅（切れ目マークの位置に使う。ダクトは 0）</param>
        private Primitives.Primitives GetPrimitivesRouteBox(IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped, double sideCoverWidth)
        {
            ChainedItem sStart = this.items[1];
            ChainedItem eEnd = this.items[2];
            Primitives.Primitives primitives = new Primitives.Primitives();

            // GetClipLine splits the full run into the pieces left inside the viewport and sets
            // clipped. It also sets clipVectorChanged, which is then used as the flag for drawing
            // clip marks.
            Line line = new Line(sStart.Point, eEnd.Point);
            bool clipVectorChanged = false;
            ViewportClipBox.ClipLineResultList lineList = this.GetClipLine(drawingSurface, clipCheck, line, ref clipVectorChanged, ref clipped);
            if (lineList.Count == 0)
            {
                GC.KeepAlive(this);
                // Nothing visible gives an empty collection, not null.
                return primitives;
            }

            // 視線方向。切れ目マークを描けない向きでは、クリップで切れてもマークを付けない。
            Point idealNormal = Point.ZVector * drawingSurface.TransformReverseMatrix;
            if (!sStart.canDispHideMark(idealNormal))
            {
                clipVectorChanged = false;
            }

            for (int ix = 0; ix < lineList.Count; ix++)
            {
                ViewportClipBox.ClipLineResult lr = lineList[ix];
                // Each piece starts from the full run line, and AddPrimitivesClipMarks trims it to
                // lr.Line.
                Line dispLine = line;
                // Both flags start false so ends are not pulled in before clipping. The color and
                // visibility lists are null, so every mark is shown in its default color.
                bool divS = false;
                bool divE = false;
                if (!this.AddPrimitivesClipMarks(primitives, sideCoverWidth, true, ref dispLine, lr.Line, sStart, eEnd,
                        ref divS, ref divE, clipVectorChanged, ix, drawingSurface, idealNormal, null, null))
                {
                    continue;
                }
                // Pieces trimmed to nothing get no cube.
                if (Calc.IsNearZero(dispLine.Length()))
                {
                    continue;
                }

                Cube cube = new Cube();
                cube.ShapeOfLower.Normal = dispLine.Vector;
                cube.ShapeOfLower.Vector = this.YVector;
                cube.ShapeOfLower.Center = dispLine.S;
                cube.ShapeOfLower.Width = this.RackWidth;
                cube.ShapeOfLower.Height = this.RackHeight;
                cube.Depth = dispLine.Length();
                // A face is left open at an end that carries a clip mark or that the clip result
                // marks as divided. The key "cube" plus the piece index keeps pieces apart.
                cube.HideShapeOfLower = (divS || lr.DivS);
                cube.HideShapeOfUpper = (divE || lr.DivE);
                primitives.Add("cube" + ix, cube);
            }

            GC.KeepAlive(this);
            return primitives;
        }
        #endregion
    }
}
