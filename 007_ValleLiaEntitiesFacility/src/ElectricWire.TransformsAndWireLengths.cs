/*
 * Represents an electric wire entity and provides its 2D export areas, geometry checks,
 * near-identity comparisons with another wire, extended-selection and script parameters, geometric
 * edits, a route-info point and several length measures. The edit methods (move, rotate, scale,
 * reverse, point edit) call Backup before changing pointArray and apply the same transform to each
 * manual hidden-line range, so those ranges stay aligned with the wire. The length methods start
 * from the array returned by GetLinkedFacilities, which adjusts both ends toward the facilities
 * linked to the wire. When zones are given, GetElectricWireDivideData fills them before the length
 * is read, and the shortest-length method then rescales the zone sums it produced. Many methods
 * end with GC.KeepAlive(this), which keeps the instance reachable until that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
    {
        #region オーバーライド メソッド(Entity)

        /// <summary> ２Ｄ出力用の配線敷きならし領域を作成します。 </summary>
        /// <param name="drawingSurface"> 元となる図面 </param>
        /// <returns> 作成した配線敷きならし領域 </returns>
        public override CuttingSpacesForExport2D CreateCuttingSpacesForExport2D(IDrawingSurface drawingSurface, Export2DSettings export2DSettings)
        {
            // When ArticleMarkBackground is false, the caller receives null rather than an empty
            // area collection, so callers must handle both cases.
            if (!this.ArticleMarkBackground)
            {
                return null;
            }
            CuttingSpacesForExport2D areas = new CuttingSpacesForExport2D();
            // Only PaintArea primitives become export areas. Every other primitive kind in the
            // list is skipped, and a null list yields an empty collection.
            PrimitiveList primitives = GetPrimitives(drawingSurface, false);
            if (null != primitives)
            {
                foreach (Primitive pri in primitives)
                {
                    if (pri is PaintArea)
                    {
                        PaintArea pa = pri as PaintArea;
                        PointArray points = pa.Points.Clone();
                        // The order of steps is fixed: first the export settings' external base
                        // point is added, then the surface matrix, then the scale, then the
                        // offset. With an identity matrix, point (10,0), external base (5,0),
                        // scale 2 and offset (1,1) give (31,1).
                        points += export2DSettings.ExternalBasePoint;
                        // Without a drawing surface, the area is only shifted by the external base
                        // point and stays otherwise untransformed.
                        if (null != drawingSurface)
                        {
                            var mat = drawingSurface.TransformMatrix;
                            points *= mat;
                            points *= drawingSurface.TransformScale;
                            var offset = drawingSurface.TransformOffset;
                            points += offset;
                        }
                        areas.Add(points);
                    }
                }
            }
            GC.KeepAlive(this);
            return areas;
        }

        /// <summary> 図形データを検証します </summary>
        /// <param name="errs">エラー文字列を受領するためのリスト</param>
        public override void DebugValidate(System.Collections.Specialized.StringCollection errs) 
        {
            // Null or empty Points produce no messages at all, and the Normal check below is
            // skipped too.
            if (null != Points && Points.Count > 0) 
            {
                int i = 1;
                // Each failed point check adds one message and breaks out of the loop. So at most
                // one point message is reported per call, plus the separate Normal message.
                while (i < Points.Count) 
                {
                    // Every point must share the Z of the first point. For example, Z values 0, 0,
                    // 100 report the height mismatch at i = 2.
                    if (Points[0].Z != Points[i].Z) 
                    {
                        errs.Add("配線の座標高さが段違いになっています");
                        break;
                    }
                    Point P = Points[i];
                    int i2 = i - 1;
                    Point P2 = Points[i2];
                    // Two consecutive points that are IsNear each other count as a duplicate
                    // point.
                    if (P2.IsNear(P)) 
                    {
                        errs.Add("同一点が存在します");
                        break;
                    }
                    // For interior points, i2 + 2 equals i + 1, so the vectors to the next and
                    // previous points are compared. For points (0,0), (5,0), (10,0), at i = 1
                    // these are (5,0) and (-5,0), which are parallel and are reported.
                    if (i < Points.Count - 1) 
                    {
                        Point P7 = Points[i];
                        Point P2_2 = Points[i2 + 2] - P7;
                        Point P8 = Points[i];
                        Point P2_3 = Points[i2] - P8;
                        if (P2_3.IsParallel(P2_2)) 
                        {
                            errs.Add("平行な辺が連続しています");
                            break;
                        }
                    }
                    i++;
                }
                // This check sits outside the loop, so it runs even after a point check has broken
                // out.
                Point NormalInstance = this.Normal;
                if (!Point.ZVector.IsNear(NormalInstance))
                {
                    errs.Add("配線のNormalがZVectorと異なります");
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定した図形とほとんど一緒であるかどうかを返します
        /// </summary>
        /// <param name="entity">対象図形</param>
        /// <returns>ほとんど一緒であればTrueになります</returns>
        public override bool IsNearShape(Entity entity)
        {
            //クラスチェックを行う
            ElectricWire ew = entity as ElectricWire;
            // Entities that are not ElectricWire, including null, never match.
            if (null == ew)
            {
                return false;
            }

            //基準点を比較する
            Point basePointBase = this.BasePoint;
            // External wires add ExternalBasePoint so both wires are compared in placed
            // coordinates. A base (0,0,0) with external base (100,0,0) matches a non-external wire
            // based at (100,0,0).
            if (this.IsExternal)
            {
                var externalBasePointBase = this.ExternalBasePoint;
                basePointBase += externalBasePointBase;
            }
            var basePointOlayed = ew.BasePoint;
            if (ew.IsExternal)
            {
                var externalBasePointOlayed = ew.ExternalBasePoint;
                basePointOlayed += externalBasePointOlayed;
            }

            if (!basePointBase.IsNear(basePointOlayed))
            {
                GC.KeepAlive(this);
                return false;
            }

            //階高を比較する
            double intervalBase = this.Interval;
            double floor = 0;
            // A GetFloorLevel result of zero or more adds the returned floor level to Interval.
            // Both lookups here use this wire's FloorHeightSetting, so the other wire's floor name
            // is resolved against this wire's settings. Interval 300 on a floor at 3000 gives
            // 3300, which matches Interval 1300 on a floor at 2000.
            if (0 <= this.FloorHeightSetting.GetFloorLevel(this.BaseFloorName, ref floor))
            {
                intervalBase = floor + intervalBase;
            }
            double intervalOlayed = ew.Interval;
            floor = 0;
            if (0 <= this.FloorHeightSetting.GetFloorLevel(ew.BaseFloorName, ref floor))
            {
                intervalOlayed = floor + intervalOlayed;
            }
            if (!Calc.IsNearValue(intervalBase, intervalOlayed))
            {
                GC.KeepAlive(this);
                return false;
            }

            //材工記号をチェックする
            if (this.ArticleMarkInfoID != ew.ArticleMarkInfoID)
            {
                // The checks from here to IsCurve use plain inequality and return false at the
                // first difference. The name and subscript values are strings, as their use in
                // string tuples below shows, so their text is compared.
                GC.KeepAlive(this);
                return false;
            }

            //工事区分記号をチェックする
            if (this.ConstructDivisionID != ew.ConstructDivisionID)
            {
                GC.KeepAlive(this);
                return false;
            }

            //設置盤をチェックする
            if (this.BoardName != ew.BoardName)
            {
                GC.KeepAlive(this);
                return false;
            }

            //回路名記号をチェックする
            if (this.CircuitNumberName != ew.CircuitNumberName)
            {
                GC.KeepAlive(this);
                return false;
            }

            //回路番号１の添え字をチェックする
            if (this.CircuitNumberSubScript != ew.CircuitNumberSubScript)
            {
                GC.KeepAlive(this);
                return false;
            }

            //回路番号２の添え字をチェックする
            if (this.CircuitNumberSubScript2 != ew.CircuitNumberSubScript2)
            {
                GC.KeepAlive(this);
                return false;
            }

            //回路番号３の添え字をチェックする
            if (this.CircuitNumberSubScript3 != ew.CircuitNumberSubScript3)
            {
                GC.KeepAlive(this);
                return false;
            }

            //始点のマーク、余長の自動オフセット無効をチェックする
            if (this.DisableAutoOffsetS != ew.DisableAutoOffsetS)
            {
                GC.KeepAlive(this);
                return false;
            }

            //終点のマーク、余長の自動オフセット無効をチェックする
            if (this.DisableAutoOffsetE != ew.DisableAutoOffsetE)
            {
                GC.KeepAlive(this);
                return false;
            }

            //終始点マークの省略をチェックする(始点)
            if (this.OmitMarkTypeS != ew.OmitMarkTypeS)
            {
                GC.KeepAlive(this);
                return false;
            }

            //終始点マークの省略をチェックする(終点)
            if (this.OmitMarkTypeE != ew.OmitMarkTypeE)
            {
                GC.KeepAlive(this);
                return false;
            }

            //曲線フラグをチェックする
            if (this.IsCurve != ew.IsCurve)
            {
                GC.KeepAlive(this);
                return false;
            }

            //座標配列を比較する
            PointArray pointsBase = this.Points;
            // Points are shifted by ExternalBasePoint under the same rule as the base point, and
            // only for the wire that is external.
            if (this.IsExternal)
            {
                pointsBase = pointsBase.Clone();
                var externalBasePointBase = this.ExternalBasePoint;
                pointsBase += externalBasePointBase;
            }
            PointArray pointsOlayed = ew.Points;
            if (ew.IsExternal)
            {
                pointsOlayed = pointsOlayed.Clone();
                var externalBasePointOlayed = ew.ExternalBasePoint;
                pointsOlayed += externalBasePointOlayed;
            }

            // The point arrays decide the result only after every earlier attribute check has
            // passed.
            if (!pointsBase.IsNear(pointsOlayed))
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// ＯＬＡＹモードで比較するかどうかを判定して返します。
        /// </summary>
        /// <param name="dbEntity">対象となる図形</param>
        /// <returns>沿わす比較を行うならtrueを、行わないならfalseを返します</returns>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            //クラスチェックを行う
             ElectricWire ew = dbEntity as ElectricWire;
            // Unlike IsNearShape, this variant resolves each wire's floor with that wire's own
            // FloorHeightSetting.
            if (null == ew)
            {
                return false;
            }

            //基準点を比較する
            Point basePointBase = this.BasePoint;
            if (this.IsExternal)
            {
                var externalBasePointBase = this.ExternalBasePoint;
                basePointBase += externalBasePointBase;
            }
            var basePointOlayed = ew.BasePoint;
            if (ew.IsExternal)
            {
                var externalBasePointOlayed = ew.ExternalBasePoint;
                basePointOlayed += externalBasePointOlayed;
            }

            if (!basePointBase.IsNear(basePointOlayed))
            {
                GC.KeepAlive(this);
                return false;
            }

            //階高を比較する
            var intervalBase = this.Interval;
            double floor = 0;
            // For external wires, ExternalBasePoint.Z is also added, but only inside the
            // successful floor lookup. For example, Interval 300, floor 3000 and external Z 500
            // give 3800.
            if (0 <= this.FloorHeightSetting.GetFloorLevel(this.BaseFloorName, ref floor))
            {
                intervalBase = floor + intervalBase;
                if (this.IsExternal)
                {
                    Point ExternalBasePointBase = this.ExternalBasePoint;
                    intervalBase = ExternalBasePointBase.Z + intervalBase;
                }
            }
            var intervalOlayed = ew.Interval;
            floor = 0;
            if (0 <= ew.FloorHeightSetting.GetFloorLevel(ew.BaseFloorName, ref floor))
            {
                intervalOlayed = floor + intervalOlayed;
                if (ew.IsExternal)
                {
                    Point ExternalBasePointOlayed = ew.ExternalBasePoint;
                    intervalOlayed = ExternalBasePointOlayed.Z + intervalOlayed;
                }
            }

            if (!Calc.IsNearValue(intervalBase, intervalOlayed))
            {
                GC.KeepAlive(this);
                return false;
            }

            //設置盤をチェックする
            if (this.BoardName != ew.BoardName)
            {
                // This variant skips the article mark, construct division and auto-offset checks,
                // so wires that differ only in those still count as overlapping.
                GC.KeepAlive(this);
                return false;
            }

            //回路名記号をチェックする
            if (this.CircuitNumberName != ew.CircuitNumberName)
            {
                GC.KeepAlive(this);
                return false;
            }

            //回路番号１の添え字をチェックする
            if (this.CircuitNumberSubScript != ew.CircuitNumberSubScript)
            {
                GC.KeepAlive(this);
                return false;
            }

            //回路番号２の添え字をチェックする
            if (this.CircuitNumberSubScript2 != ew.CircuitNumberSubScript2)
            {
                GC.KeepAlive(this);
                return false;
            }

            //回路番号３の添え字をチェックする
            if (this.CircuitNumberSubScript3 != ew.CircuitNumberSubScript3)
            {
                GC.KeepAlive(this);
                return false;
            }

            //終始点マークの省略をチェックする(始点)
            if (this.OmitMarkTypeS != ew.OmitMarkTypeS)
            {
                GC.KeepAlive(this);
                return false;
            }

            //終始点マークの省略をチェックする(終点)
            if (this.OmitMarkTypeE != ew.OmitMarkTypeE)
            {
                GC.KeepAlive(this);
                return false;
            }

            //曲線フラグをチェックする
            if (this.IsCurve != ew.IsCurve)
            {
                GC.KeepAlive(this);
                return false;
            }

            //座標配列を比較する
            PointArray pointsBase = this.Points;
            if (this.IsExternal)
            {
                pointsBase = pointsBase.Clone();
                var externalBasePointBase = this.ExternalBasePoint;
                pointsBase += externalBasePointBase;
            }
            PointArray pointsOlayed = ew.Points;
            if (ew.IsExternal)
            {
                pointsOlayed = pointsOlayed.Clone();
                var externalBasePointOlayed = ew.ExternalBasePoint;
                pointsOlayed += externalBasePointOlayed;
            }

            if (!pointsBase.IsNear(pointsOlayed))
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 拡張選択に対応する配線であるかを返します。
        /// </summary>
        public override bool IsExpSelElectricWire()
        {
            // Returns true regardless of state, which makes every wire of this class a candidate
            // for extended selection.
            return true;
        }
        /// <summary>
        /// 拡張選択条件-別名の対象となる材工ＩＤを返します。
        /// </summary>
        /// <returns>材工ＩＤ</returns>
        public override uint GetExpSelArticleMarkMaterial()
        {
            return this.ArticleMarkInfoID;
        }
        /// <summary>
        /// 拡張選択条件-別名の対象となる材工情報を返します。
        /// </summary>
        /// <returns>材工情報</returns>
        public override ArticleMarkDetail GetExpSelArticleMark()
        {
            return this.ArticleMarkDetail;
        }
        /// <summary>
        /// 拡張選択条件-別名の対象となる工事区分を返します。
        /// </summary>
        /// <returns>工事区分</returns>
        public override uint GetExpSelConstruct()
        {
            return this.ConstructDivisionID;
        }

        /// <summary>
        /// 図形のレブロスクリプトからのパラメータを返す
        /// </summary>
        /// <param name="params">パラメータリスト</param>
        /// <param name="viewportID">ビューポートID</param>
        public override void GetParameterForRebroScript(List<Tuple<string, string>> @params, uint viewportID)
        {
            // The pairs are appended in a fixed order under literal keys. Layer, Boardname, the
            // five Circuitnum keys, Height and Floor are always present.
            var t1 = new Tuple<string, string>("Layer", LayerName);
            @params.Add(t1);

            var t2 = new Tuple<string, string>("Boardname", BoardName);
            @params.Add(t2);

            var ws = "ExtendedDecoration";
            // A new circuit type setting is built from the "ExtendedDecoration" value list and
            // loaded from the document settings on each call. Its name for CircuitType becomes
            // Circuitnum1.
            var c1 = new ElectricCircuitTypeSetting(ValleLia.Application.ValueLists[ws]);
            var section = "ElectricCircuitTypeSetting.";
            c1.Load(Database.DocumentSettings, section);
            var name = c1.get_Name(CircuitType);
            var t13 = new Tuple<string, string>("Circuitnum1", name);
            @params.Add(t13);

            var t3 = new Tuple<string, string>("Circuitnum2", CircuitNumberName);
            @params.Add(t3);

            var t4 = new Tuple<string, string>("Circuitnum3", CircuitNumberSubScript);
            @params.Add(t4);

            var t5 = new Tuple<string, string>("Circuitnum4", CircuitNumberSubScript2);
            @params.Add(t5);

            var t6 = new Tuple<string, string>("Circuitnum5", CircuitNumberSubScript3);
            @params.Add(t6);

            // Wiringcategory and Wiringmark are added only when both the article mark info and its
            // group are found; otherwise both keys are absent. Installway likewise depends on the
            // construct division info being found.
            var info = ArticleMarkSetting.Infos[ArticleMarkInfoID];
            if (null != info)
            {
                var g = ArticleMarkSetting.Groups[info.GroupID];
                if (null != g)
                {
                    var t7 = new Tuple<string, string>("Wiringcategory", g.Name);
                    @params.Add(t7);

                    var t10 = new Tuple<string, string>("Wiringmark", info.Name);
                    @params.Add(t10);
                }
            }
            var info2 = ConstructDivisionSetting.Infos[ConstructDivisionID];
            if (null != info2)
            {
                var t7 = new Tuple<string, string>("Installway", info2.Name);
                @params.Add(t7);
            }

            // Height is written with the default ToString of HeightFromBaseFloor, with no explicit
            // format.
            var h = this.HeightFromBaseFloor;
            var t8 = new Tuple<string, string>("Height", h.ToString());
            @params.Add(t8);

            var t9 = new Tuple<string, string>("Floor", BaseFloorName);
            @params.Add(t9);

            GC.KeepAlive(this);
        }

        #endregion

        #region 入力

        /// <summary> 移動を行います。※IMove用 </summary>
        /// <param name="arg">移動を行うために必要な情報</param>
        public virtual void Move(MoveArg arg)
        {
            // Backup is called before the first change to pointArray. Every point then receives
            // the same MoveVector.
            this.Backup();
            for (int i = 0; i < this.pointArray.Count; i++)
            {
                Point p = this.pointArray[i] + arg.MoveVector;
                this.pointArray[i] = p;
            }
            // The manual hidden-line ranges are shifted by the same vector so they keep covering
            // the same stretch of wire.
            foreach (var p in this.manualHiddenLineRanges.Values)
            {
                p.Range += arg.MoveVector;
            }

            GC.KeepAlive(this);
        }
        /// <summary> 回転を行います。※IRotate用 </summary>
        /// <param name="arg">回転を行うために必要な情報</param>
        public virtual void Rotate(RotateArg arg)
        {
            // The matrix is not applied to the points directly. Its effect on the X and Y unit
            // axes is reduced to a single rotation about Z, so points keep their Z.
            Point vect1 = Point.XVector * arg.RotateMatrix;
            Point vect2 = Point.YVector * arg.RotateMatrix;

            {
                vect1 = vect1.UnitVector();
                vect2 = vect2.UnitVector();
                // Near-zero components are snapped to exactly 0 so later XY tests do not see
                // rounding noise, such as the tiny cosine left by a 90-degree rotation.
                if (Calc.IsNearZero(vect1.X))
                {
                    vect1.X = 0;
                }
                if (Calc.IsNearZero(vect1.Y))
                {
                    vect1.Y = 0;
                }
                if (Calc.IsNearZero(vect1.Z))
                {
                    vect1.Z = 0;
                }
                if (Calc.IsNearZero(vect2.X))
                {
                    vect2.X = 0;
                }
                if (Calc.IsNearZero(vect2.Y))
                {
                    vect2.Y = 0;
                }
                if (Calc.IsNearZero(vect2.Z))
                {
                    vect2.Z = 0;
                }
            }

            Point vectXY1 = vect1.UnitVectorXY();
            Point vectXY2 = vect2.UnitVectorXY();

            // When the rotated X axis IsNearXY, the rotated Y axis turned by -90 degrees stands in
            // for it. If that is also IsNearXY, the method returns before Backup and leaves the
            // wire untouched.
            if (vectXY1.IsNearXY())
            {
                if (vectXY2.IsNearXY())
                {
                    GC.KeepAlive(this);
                    return;
                }

                Matrix revMat = Matrix.RotationZ(-90);
                vectXY1 = vectXY2 * revMat;
                if (vectXY1.IsNearXY())
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            Point Xv = Point.XVector;

            // AngleXY gives the magnitude of the angle. The angle is negated when rotating the X
            // axis by it fails the IsParallel test against vectXY1, or when that test sets its ref
            // flag.
            double angle = Point.AngleXY(vectXY1, Xv);
            Matrix revrot = Matrix.RotationZ(angle);
            Point rotVectX = Point.XVector * revrot;
            bool isParallel = false;
            if (!vectXY1.IsParallel(rotVectX, ref isParallel) || isParallel)
            {
                angle = -angle;
            }
            // vectXY1 turned by 90 degrees is projected onto the rotated Y axis. A negative
            // component, as happens when the matrix reverses handedness, flips the angle once
            // more.
            var rotVect90 = Matrix.RotationZ(90);
            var rot90VectX = vectXY1 * rotVect90;
            var rot90VectY = rot90VectX.ComponentsOfVector(vectXY2);
            if (rot90VectY < 0)
            {
                angle = -angle;
            }
            var translate = Matrix.RotationZ(angle);

            // Backup is placed after the early returns, so a rotation that changes nothing calls
            // no Backup.
            this.Backup();
            for (int i = 0; i < this.pointArray.Count; i++)
            {
                // Each point is made relative to BasePoint, rotated about Z, and moved back.
                // BasePoint itself therefore stays fixed, and every point keeps its distance from
                // it.
                var p = this.pointArray[i] - arg.BasePoint;
                this.pointArray[i] = p;

                var p2 = this.pointArray[i] * translate;
                this.pointArray[i] = p2;

                var p3 = this.pointArray[i] + arg.BasePoint;
                this.pointArray[i] = p3;
            }
            // The hidden-line ranges go through the same three steps with Range.Move and
            // Range.Rotate, using the final angle.
            foreach (var p in this.manualHiddenLineRanges.Values)
            {
                var p1 = -arg.BasePoint;
                p.Range.Move(p1);
                p.Range.Rotate(translate);
                p.Range.Move(arg.BasePoint);
            }

            GC.KeepAlive(this);
        }
        /// <summary> スケール変更を行います。※IScale用 </summary>
        /// <param name="arg">スケール変更を行うために必要な情報</param>
        public virtual void Scale(ScaleArg arg)
        {
            // Subtracting BasePoint before scaling keeps BasePoint fixed. With a uniform factor of
            // 2, base (10,0) and point (20,0) become (30,0).
            this.Backup();
            for (int i = 0; i < this.pointArray.Count; i++)
            {
                var p = this.pointArray[i] - arg.BasePoint;
                this.pointArray[i] = p;

                var p2 = this.pointArray[i] * arg.Scale;
                this.pointArray[i] = p2;

                var p3 = this.pointArray[i] + arg.BasePoint;
                this.pointArray[i] = p3;
            }
            foreach (var p in this.manualHiddenLineRanges.Values)
            {
                var p1 = -arg.BasePoint;
                p.Range.Move(p1);
                p.Range.Scale(arg.Scale);
                p.Range.Move(arg.BasePoint);
            }
            GC.KeepAlive(this);
        }
        /// <summary> 図形の反転を行います ※IReverse用</summary>
        /// <param name="arg">反転を行うために必要な情報</param>
        public virtual void Reverse(ReverseArg arg)
        {
            // Each point is mirrored by Point.Reverse relative to BasePoint, using the arg's X and
            // Y flags and false as the third flag. The hidden-line ranges receive the identical
            // steps.
            this.Backup();
            for (int i = 0; i < this.pointArray.Count; i++)
            {
                var p = this.pointArray[i] - arg.BasePoint;
                this.pointArray[i] = p;

                var p2 = this.pointArray[i];
                p2.Reverse(arg.ReverseX, arg.ReverseY, false);
                this.pointArray[i] = p2;

                var p3 = this.pointArray[i] + arg.BasePoint;
                this.pointArray[i] = p3;
            }
            foreach (var p in this.manualHiddenLineRanges.Values)
            {
                var p1 = -arg.BasePoint;
                p.Range.Move(p1);
                p.Range.Reverse(arg.ReverseX, arg.ReverseY, false);
                p.Range.Move(arg.BasePoint);
            }

            GC.KeepAlive(this);
        }
        /// <summary> 指定された序数の座標点を変更する。※IModifyPoint用 </summary>
        /// <param name="arg">入力修正に必要な情報</param>
        public virtual void ModifyPoint(ModifyPointArg arg)
        {
            int index;
            DbEntity link;
            LinkageItem li = null;

            // PassPoint names carry their index, read by GetParameterParenthesisToInt. StartPoint
            // maps to index 0 and EndPoint to the last index. Any other name leaves index at -1,
            // which skips the edit. The end linkage is deleted here, before the vector check, so
            // it is removed even when no point moves.
            string parameterName = ValleLia.Math.StringConvert.GetParameterName(arg.Name);
            index = -1;
            if (parameterName == "PassPoint")
            {
                index = ValleLia.Math.StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
            }
            else if (parameterName == "StartPoint")
            {
                index = 0;
                this.DeleteLinkageItem(this.GetLinkageName(true));
            }
            else if (parameterName == "EndPoint")
            {
                index = this.pointArray.Count - 1;
                this.DeleteLinkageItem(this.GetLinkageName(false));
            }

            // The component of arg.Vector along Normal is removed, so the point moves only within
            // the wire's plane. With Normal along Z, vector (5,0,7) becomes (5,0,0).
            var n = this.Normal;
            var v = this.Normal * arg.Vector.ComponentsOfVector(n);
            Point p_vectorXY = arg.Vector - v;

            // The edit applies only for an index inside the array and an in-plane vector that is
            // not near zero.
            if (index < this.pointArray.Count && !p_vectorXY.IsNear() && index >= 0)
            {
                li = null;
                // Moving index 1, or the last point of a two-point wire, rewrites the entity
                // linked at the start.
                if (this.pointArray.Count > 1 && 
                    (index == 1 || (index == (this.pointArray.Count - 1) && this.pointArray.Count == 2)))
                {
                    link = GetLinkageEntity(true, ref li);
                    if (link != null && li != null)
                    {
                        this.RewriteLinkedElectricWireEntity(link, li.Parameter1);
                    }
                }
                // Moving index Count-2, or index 0 of a two-point wire, rewrites the entity linked
                // at the end. In a three-point wire, index 1 satisfies both conditions, so both
                // ends are rewritten.
                if (this.pointArray.Count > 1 && 
                    (index == (this.pointArray.Count - 2) || (index == 0 && this.pointArray.Count == 2)))
                {
                    link = GetLinkageEntity(false, ref li);
                    if (link != null && li != null)
                    {
                        this.RewriteLinkedElectricWireEntity(link, li.Parameter1);
                    }
                }
                this.Backup();
                var p = this.pointArray[index] + p_vectorXY;
                this.pointArray[index] = p;

                DummyEditOfElectricWireHeightSymbol(); //ダミー編集が配線記号を更新
            }
            else
            {
                // On the skipped path nothing is backed up or changed. A StartPoint or EndPoint
                // linkage deleted above stays deleted.
                GC.KeepAlive(this);
            }
        }
      

        /// <summary>
        /// 座標名のベース部分を返します。
        /// </summary>
        /// <returns>座標名ベース部分</returns>
        public virtual string GetPointBaseName()
        {
            return "PassPoint";
        }
        /// <summary>
        /// 指定した図形が閉じているかを返します。
        /// </summary>
        /// <returns>閉じているか</returns>
        public virtual bool IsClosed()
        {
            // Returns false regardless of the points, even if the first and last points coincide.
            return false;
        }
        /// <summary>
        /// 座標点数を返します
        /// </summary>
        /// <returns>座標点数</returns>
        public virtual int GetPointCount()
        {
            int count = this.pointArray.Count;
            GC.KeepAlive(this);
            return count;
        }
        #endregion

        #region IRouteInfomation

        /// <summary>
        /// 図形情報抽出で出力する座標を返します。
        /// </summary>
        /// <param name="connectCenter">配管及び配線の場合、中心線を結んで出力を行うかどうか</param>
        /// <returns>出力を行う座標</returns>
        public virtual Point GetRouteInfomationBasePoint(bool connectCenter)
        {
            Box b = this.GetBoundingBox();
            var e = GetEndGapVector(this.OwnerDrawingSurface);
            var s = GetStartGapVector(this.OwnerDrawingSurface);
            var p = GetLinkPoints(this.OwnerDrawingSurface, s, e);
            // Despite its name, min ends up holding the longest segment of the linked points. A
            // segment replaces it when strictly longer, or when the lengths are near equal and its
            // midpoint lies closer in XY to the bounding-box centre.
            Line min = new Line();

            // For segment lengths 100, 300 and 300, the later 300 wins only if its midpoint is
            // nearer the box centre. With fewer than two points, the loop does not run and the
            // initial Line's midpoint is returned.
            for (int i = 0; i < p.Count-1; i++)
            {
                Point n2 = p[i + 1];
                Point n1 = p[i];
                Line cur = new Line(n1, n2);

                bool result;
                if(Calc.IsNearValue(min.Length(),cur.Length()))
                {
                    Point minMiddle = min.Middle;
                    Point curMiddle = cur.Middle;
                    result = minMiddle.DistanceXY(b.Center) > curMiddle.DistanceXY(b.Center) ? true : false;
                }
                else
                {
                    result = min.Length() < cur.Length() ? true : false;
                }
                if (result)
                {
                    min = cur;
                }
            }
            Point midPoint = min.Middle;
            GC.KeepAlive(this);
            return midPoint;
        }

        #endregion

        #region 電線情報系

        /// <summary>材工記号情報から配線の材料を配列で返す</summary>
        /// <returns>配線の材料</returns>
        protected string[] GetWiringMaterials()
        {
            return base.GetWiringMaterials(this.ArticleMarkInfoID);
        }

        /// <summary> 配線の総距離を返す </summary>
        /// <param name="zones">建築ゾーン</param>
        /// <returns>配線の総距離</returns>
        protected double GetWireTotalLength(AggregateZones zones, bool isElHeight, bool isElExtraLength, bool isContainExternal)
        {
            FacilityEntity f1 = null;
            FacilityEntity f2 = null;
            // Lengths are measured on the end-adjusted copy from GetLinkedFacilities. The facility
            // outputs f1 and f2 are not used further here.
            var ptarr = this.GetLinkedFacilities(ref f1, ref f2);

            // With zones, the wire is split with DivideType.Straight into the given zones. The
            // returned total is read from ptarr whether or not zones were given.
            if (zones != null && zones.Count > 0)
            {
                GetElectricWireDivideData(zones, ptarr, isElHeight, isElExtraLength, DivideType.Straight, isContainExternal);
            }

            double ret = ptarr.GetTotalLength();
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary> 配線の直交距離を返す </summary>
        /// <param name="zones">建築ゾーン</param>
        /// <returns>配線の直交距離</returns>
        protected double GetWireRightAngleLength(AggregateZones zones, bool isElHeight, bool isElExtraLength, bool isContainExternal)
        {
            FacilityEntity f1 = null; //始点に繋がる設備
            FacilityEntity f2 = null; //終点に繋がる設備
            var ptarr = this.GetLinkedFacilities(ref f1, ref f2);

            if (zones != null && zones.Count > 0)
            {
                // Same flow as the total length, but split with DivideType.RightAngle and measured
                // with GetRightAngleTotalLengthXY.
                GetElectricWireDivideData(zones, ptarr, isElHeight, isElExtraLength, DivideType.RightAngle, isContainExternal);
            }

            double ret = ptarr.GetRightAngleTotalLengthXY();
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary> 配線の直短離を返す </summary>
        /// <param name="zones">建築ゾーン</param>
        /// <returns>配線の直短離</returns>
        protected double GetWireShortestLength(AggregateZones zones, bool isElHeight, bool isElExtraLength, bool isContainExternal)
        {
            FacilityEntity f1 = null; //始点に繋がる設備
            FacilityEntity f2 = null; //終点に繋がる設備
            // The returned value is the XY shortest length of the end-adjusted points. Changes to
            // the zones below are side effects and do not alter it.
            double shortest_len = this.GetLinkedFacilities(ref f1, ref f2).GetShortestLengthXY();

            if (zones != null && zones.Count > 0)
            {
                // The zones are first filled by a straight split, which also yields total_len.
                // Each zone's share is then rescaled by shortest_len / total_len. With total 1000,
                // shortest 600 and zone sum 250, the sum becomes 150.
                var total_len = GetWireTotalLength(zones, isElHeight, isElExtraLength, isContainExternal);
                // The type of the first zone selects the branch for all zones. In this branch
                // every zone is cast to PropertySaveZone. Each entry's StraightLength is scaled
                // into ShortestLength, and the zone's Sum becomes their total. Zones with no
                // entries keep their Sum.
                if (zones.ZoneList[0] is PropertySaveZone)
                {
                    int j;
                    foreach (AggregateZone z1 in zones)
                    {
                        PropertySaveZone z2 = (PropertySaveZone)z1;
                        j = z2.Count;
                        if (0 == j)
                        {
                            continue;
                        }
                        double sum_sht_len = 0;
                        for (int i = 0; i < j; ++i)
                        {
                            var sht_len = z2[i].StraightLength * shortest_len / total_len;
                            z2[i].ShortestLength = sht_len;
                            sum_sht_len += z2[i].ShortestLength;
                        }
                        z1.Sum = sum_sht_len;
                    }
                }
                else
                {
                    AggregateZones clone = null;
                    // When height or extra length is included, a clone of the zones is split again
                    // without them. The clone's Sum then holds only the routed part of each zone.
                    if (isElHeight || isElExtraLength)
                    {
                        clone = new AggregateZones();
                        foreach (AggregateZone az in zones)
                        {
                            clone.Add(az.Clone());
                        }
                        GetWireTotalLength(clone, false, false, isContainExternal);
                    }

                    int i = 0;
                    if (i < zones.Count)
                    {
                        do
                        {
                            var z = zones.ZoneList[i];
                            // Zones whose Sum is near zero are left untouched, including their
                            // ElectricWireInfo.
                            if (!Calc.IsNearZero(z.Sum))
                            {
                                if (null != clone)
                                {
                                    // Clones were added in zone order, so ZoneList[i] of the clone
                                    // corresponds to zone i.
                                    var z_clone = clone.ZoneList[i];
                                    var sum_clone = z_clone.Sum;
                                    var sum = z.Sum;
                                    // Only the routed part is scaled, and the height and
                                    // extra-length difference is kept as is. With Sum 400, clone
                                    // Sum 300, shortest 600 and total 1000: 300 × 0.6 + 100 = 280.
                                    if (sum != sum_clone)
                                    {
                                        z.Sum = ((sum_clone * shortest_len) / total_len) + (sum - sum_clone); //高さと余長の分は加算する
                                    }
                                    else
                                    {
                                        z.Sum = (z.Sum * shortest_len) / total_len;
                                    }
                                }
                                else
                                {
                                    z.Sum = (z.Sum * shortest_len) / total_len;
                                }
                                // LengthOfPlane is scaled from the clone's value when the clone
                                // has wire info, and ElectricWireInfo is created on the zone if it
                                // is missing. Otherwise, the zone's own value is scaled.
                                if (null != clone)
                                {
                                    var z_clone = clone.ZoneList[i];
                                    if (null != z_clone.ElectricWireInfo)
                                    {
                                        if (null == z.ElectricWireInfo)
                                        {
                                            z.ElectricWireInfo = new AggregateZoneElectricWireInfo();
                                        }
                                        z.ElectricWireInfo.LengthOfPlane = (z_clone.ElectricWireInfo.LengthOfPlane * shortest_len) / total_len; 
                                    }
                                    else
                                    {
                                        if (null != z.ElectricWireInfo)
                                        {
                                            z.ElectricWireInfo.LengthOfPlane = (z.ElectricWireInfo.LengthOfPlane * shortest_len) / total_len;
                                        }
                                    }
                                }
                                else
                                {
                                    if (null != z.ElectricWireInfo)
                                    {
                                        z.ElectricWireInfo.LengthOfPlane = (z.ElectricWireInfo.LengthOfPlane * shortest_len) / total_len;
                                    }
                                }
                            }
                            ++i;
                        }
                        while (i < zones.Count);
                    }
                }
            }
            GC.KeepAlive(this);
            // The zone sums are now scaled, but the caller receives the unscaled shortest length.
            return shortest_len;
        }

        /// <summary> 配線の配線距を返す </summary>
        /// <returns>配線の配線距</returns>
        protected double GetWireSectionDistanceLength()
        {
            // Absolute values are summed, so start and end distances of -200 and 300 give 500.
            double ret = System.Math.Abs(GetWireStartSectionDistanceLength()) + System.Math.Abs(GetWireEndSectionDistanceLength());
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary> 配線の始端配線距を返す </summary>
        /// <returns>配線の始端配線距</returns>
        protected double GetWireStartSectionDistanceLength()
        {
            // Each end looks up its linked facility on a fresh copy of Points (true selects the
            // start), then reads that facility's distance.
            var t = this.Points.Clone();
            FacilityEntity f = GetLinkedFacility(true, t);
            return GetDistanceZ(f);
        }

        /// <summary> 配線の終端配線距を返す </summary>
        /// <returns>配線の終端配線距</returns>
        protected double GetWireEndSectionDistanceLength()
        {
            var t = this.Points.Clone();
            FacilityEntity f = GetLinkedFacility(false, t);
            return GetDistanceZ(f);
        }

        /// <summary> 機器の余長を返す </summary>
        /// <returns>機器の余長</returns>
        protected double GetLinkedFacilityExtraLength()
        {
            return this.GetLinkedFacilityStartExtraLength() + this.GetLinkedFacilityEndExtraLength();
        }

        /// <summary> 機器の始端余長を返す </summary>
        /// <returns>機器の始端余長</returns>
        protected double GetLinkedFacilityStartExtraLength()
        {
            // The start and end extra lengths follow the same pattern, each resolved from the
            // facility linked at that end.
            var t = this.Points.Clone();
            FacilityEntity f = GetLinkedFacility(true, t);
            return GetExtraLength(f);
        }

        /// <summary> 機器の終端余長を返す </summary>
        /// <returns>機器の終端余長</returns>
        protected double GetLinkedFacilityEndExtraLength()
        {
            var t = this.Points.Clone();
            FacilityEntity f = GetLinkedFacility(false, t);
            return GetExtraLength(f);
        }

        /// <summary> リンクした機器を返す </summary>
        /// <param name="fent_begin">始端のリンク情報機器</param>
        /// <param name="fent_end">終端のリンク情報機器</param>
        /// <returns>配線の座標配列のコピー</returns>
        protected ValleLia.Math.PointArray GetLinkedFacilities(ref FacilityEntity fent_begin, ref FacilityEntity fent_end)
        {
            // Both facilities are looked up on pa before either end is adjusted, so both lookups
            // see the unadjusted points.
            var pa = this.Points.Clone();

            fent_begin = this.GetLinkedFacility(true, pa);
            fent_end = this.GetLinkedFacility(false, pa);

            // UpdateStartPoint adjusts only index 0. Reversing lets the same routine adjust the
            // end for the end facility, and the second Reverse restores the original order so
            // index 0 is again the start.
            this.UpdateStartPoint(fent_begin, pa);
            pa.Reverse();
            this.UpdateStartPoint(fent_end, pa);
            pa.Reverse();

            GC.KeepAlive(this);
            return pa;
        }

        #endregion
    }
}
